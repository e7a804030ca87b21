/*
 * Runs link-layer checks of a USB Power Delivery device on a tester: GoodCRC reply timing (E1),
 * message retransmission after a missing GoodCRC (E2), and a validator for retries that end in a
 * Soft_Reset (E3). The E1 and E2 test methods first bring up a PD contract with
 * objTstrComm.SimulatePDContract and pick the tester role from UUTtype. They then program the
 * tester and read the captured CC-line messages from objTstrComm.m_StrmSrv.GetCCLineMsg. Each
 * check records the capture count before it configures the tester, and validates only messages
 * found from that index on. Outcomes are recorded on the result objects passed in, and each test
 * method restores tester defaults and stops the service after its try/catch, whether or not an
 * exception was logged.
 */
using System;
using System.Timers;
using System.Collections.Generic;

using SelvaDex;
using BeltaRex;
using System.Linq;
using TestCaseHelper;
using AppFrameWork;
using System.ComponentModel;


namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        /// <summary>
        /// Test Bring Up - LoadLine 1, E1
        /// Verify LC300 functions to introduce good CRC transmission delay. Receiver detect and CR7302 functionality is examined to validate the Good CRC transmission delay. Tester functionality verification.
        /// </summary>
        /// <returns></returns>
        public bool TD_PD_LL_E1_GoodCrc_Timing(TestCaseDetails testObj)
        {
            // Pass or fail is reported through testObj.TestResultObject, not through this value.
            bool retVal = false;

            try
            {
                // Configure PD Controller
                FwMsgGrp msgGrpVDM = new FwMsgGrp();

                // iPDCDelay is passed to SimulatePDContract as its sample count, together with a
                // channel list that holds only LSADC channel B.
                int iSampleCount = iPDCDelay;
                List<LSADC_Channel> listofchannels = new List<LSADC_Channel>();
                listofchannels.Add(LSADC_Channel.LSADCCHB);

                //  ONLY in bring-up procedure, using UFP
                ControllerConfigEnum controllerConfigEnum = ControllerConfigEnum.CfgUFP;
                // The tester runs as UFP by default and as DFP for the three listed UUT types.
                // This role decides which GoodCRC type is expected, and for the last of these
                // types it is flipped for a second round below.
                if (UUTtype == USBPDDeviceType.ET7301R_UUT || UUTtype == USBPDDeviceType.ET7301S_UUT || UUTtype == USBPDDeviceType.ET7102x_UUT)
                {
                    controllerConfigEnum = ControllerConfigEnum.CfgDFP;
                }

                List<PDMessage> pdMSgList = null;
                String strTestName = "LL_E1_Gcrc_Timing1";
                // The PD contract is brought up before any timing is programmed. Only a successful
                // status lets the delay checks run; otherwise the contract's own result and error
                // text are copied to the test result.
                ReturnStatus status = objTstrComm.SimulatePDContract(controllerConfigEnum, m_RpValue,
                    msgGrpVDM, new Configure_PDC(MsgType.BIST), strTestName, false, listofchannels, true,
                    iSampleCount, 10, false, false, true, false, false,
                    true, true);
                if (status.Status)
                {
                    // Called with false here and with true in the cleanup after the catch, so the
                    // register state set for the test is reverted even when an exception was
                    // logged.
                    objTester.GoodCRCDelay_Disable_Register_API(false);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.ConfigGoodCRCTx);
                    // pdMSgList holds what GetCCLineMsg returns, and startInd is the count taken
                    // before Config_TD_PD_LL_E1 programs the first delay. Validation therefore
                    // searches only messages captured after this point.
                    pdMSgList = objTstrComm.m_StrmSrv.GetCCLineMsg;
                    int startInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    // In UFP mode a GoodCRC_Data reply is expected, and in DFP mode GoodCRC_Ctrl.
                    MsgType expMsgType = MsgType.GoodCRC_Data; // received from tester, in PD_LL bring-up
                    if (controllerConfigEnum == ControllerConfigEnum.CfgDFP)
                        expMsgType = MsgType.GoodCRC_Ctrl;
                    Config_TD_PD_LL_E1(1);

                    // The display name records the delay step and the tester role, so the
                    // sub-results of both settings and both rounds can be told apart.
                    PDTestResult testObj1 = new PDTestResult(testObj.DisplayName + " Delay - 1, tester mode is " + controllerConfigEnum.DeclaredName(), 0);
                    // First delay setting: the limits passed are 23e-6 to 28e-6 s, that is 23 to
                    // 28 µs, with step 1.
                    Validate_PDMessage_Retransmission(ref testObj1,
                        controllerConfigEnum, pdMSgList,
                        expMsgType, startInd, 23e-6, 28e-6, 1);
                    testObj.TestResultObject.AddTest(testObj1);

                    // The index is read again before the second delay setting, so the second check
                    // does not look at messages from the first one.
                    startInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    Config_TD_PD_LL_E1(2);
                    // If pdMSgList has no entry beyond that index after Config_TD_PD_LL_E1(2),
                    // nothing was captured for the second setting. The whole test is then marked
                    // FAIL with a bring-up message instead of running the 0.8 to 0.95 ms check.
                    if (pdMSgList.Count > startInd)
                    {
                        testObj1 = new PDTestResult(testObj.DisplayName + " Delay - 2, tester mode is " + controllerConfigEnum.DeclaredName(), 1);
                        // The second delay setting is checked against 0.8e-3 to 0.95e-3 s, that is
                        // 800 to 950 µs, with step 2.
                        Validate_PDMessage_Retransmission(ref testObj1,
                            controllerConfigEnum, pdMSgList,
                            expMsgType, startInd, 0.8e-3, 0.95e-3, 2);
                        testObj.TestResultObject.AddTest(testObj1);
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        testObj.TestResultObject.UpdateTestDesc("Test bring-up procedure failed. Verify the protocol capture and confirm the failure. Rerun the test if required", -1, false);
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(status.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(status.GetError(), -1, false);
                }
                // This second round sits outside the status check above, so for this UUT type it
                // runs even when the first contract failed. It clears the inter-frame gap, flips
                // the tester role, brings up a new contract and repeats both delay checks in the
                // other role.
                if (UUTtype == USBPDDeviceType.ET7102x_UUT)
                {
                    objTester.Configure_InterFrameGap_PktDelay_GoodCRC(0, false, false, false);
                    if (controllerConfigEnum == ControllerConfigEnum.CfgDFP)
                        controllerConfigEnum = ControllerConfigEnum.CfgUFP;
                    else
                        controllerConfigEnum = ControllerConfigEnum.CfgDFP;
                    // Unlike the first call, the eighth argument is false here; the other
                    // arguments are the same.
                    status = objTstrComm.SimulatePDContract(controllerConfigEnum, m_RpValue,
                        msgGrpVDM, new Configure_PDC(MsgType.BIST), strTestName, false, listofchannels, false,
                        iSampleCount, 10, false, false, true, false, false,
                        true, true);
                    if (status.Status)
                    {
                        objTester.GoodCRCDelay_Disable_Register_API(false);
                        objTester.SetControllerConfiguration(ControllerConfigEnum.ConfigGoodCRCTx);
                        pdMSgList = objTstrComm.m_StrmSrv.GetCCLineMsg;
                        int startInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        MsgType expMsgType = MsgType.GoodCRC_Data; // received from tester, in PD_LL bring-up
                        if (controllerConfigEnum == ControllerConfigEnum.CfgDFP)
                            expMsgType = MsgType.GoodCRC_Ctrl;
                        Config_TD_PD_LL_E1(1);

                        PDTestResult testObj1 = new PDTestResult(testObj.DisplayName + " Delay - 1, tester mode is " + controllerConfigEnum.DeclaredName(), 0);
                        // In this round the first delay window is widened to 20 to 55 µs; the
                        // second stays at 800 to 950 µs.
                        Validate_PDMessage_Retransmission(ref testObj1,
                            controllerConfigEnum, pdMSgList,
                            expMsgType, startInd, 20e-6, 55e-6, 1);
                        testObj.TestResultObject.AddTest(testObj1);

                        startInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        Config_TD_PD_LL_E1(2);
                        if (pdMSgList.Count > startInd)
                        {
                            testObj1 = new PDTestResult(testObj.DisplayName + " Delay - 2, tester mode is " + controllerConfigEnum.DeclaredName(), 1);
                            Validate_PDMessage_Retransmission(ref testObj1,
                                controllerConfigEnum, pdMSgList,
                                expMsgType, startInd, 0.8e-3, 0.95e-3, 2);
                            testObj.TestResultObject.AddTest(testObj1);
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testObj.TestResultObject.UpdateTestDesc("Test bring-up procedure failed. Verify the protocol capture and confirm the failure. Rerun the test if required", -1, false);
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(status.PDCtestRes);
                        testObj.TestResultObject.UpdateTestDesc(status.GetError(), -1, false);
                    }
                }
            }
            catch (Exception exc)
            {
                retVal = false;
                // Exceptions are logged with the method name and then fall through to the cleanup
                // below.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_LL_E1_GoodCrc_Timing() " + exc, DebLogIdentifier.TEL);
            }
            // Cleanup runs after the catch, so it follows both normal completion and logged
            // exceptions. It clears the inter-frame gap and GoodCRC delay settings, then stops the
            // stream service for this test.
            objTester.Configure_InterFrameGap_PktDelay_GoodCRC(0, false, false, false);
            objTester.GoodCRCDelay_Disable_Register_API(true);
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);

            return retVal;
        }


        /// <summary>
        /// DUTs which DO NOT retransmit GoodCRC(for two times) before forcing SoftReset
        /// Sequence followed to test E2:
        /// 0) Let PDC messages generated during bring-up comm FAIL.
        /// 1) DUT sends expected frame; Tester sends GoodCRC + HardReset; DUT forces SoftReset
        /// 2) DUT sends expected frame; Tester sends GoodCRC + HardReset; DUT forces SoftReset
        /// Remaining cycles :DUT sends expected frame; Tester NO response; No SoftReset {if SoftReset, Ts_Ref_Wait timer is hit}
        /// </summary>
        /// <param name="iOption"></param>
        /// <param name="tstrMode"></param>
        /// <returns></returns>
        public int Config_TD_PD_LL_E2(int iOption, ControllerConfigEnum tstrMode)
        {
            // Returns the CC-line capture count taken right after the message group is handed to
            // the tester. It returns 0 if an exception occurs before that point. The caller shown
            // here ignores this value and uses its own start index.
            int iCurNumOfMsg = 0;

            // Tester communication is held off while the message group is assembled, and is turned
            // back on just before the group is configured.
            objTester.IsTesterCommEn = false;
            FwMsgGrp msgGroup = new FwMsgGrp();
            try
            {
                // The group is built in send order: a non-PD buffer, a role buffer,
                // option-specific entries, the data-swap message and a closing non-PD buffer. Each
                // tester call below is followed by copying objTester.m_databuffer_PDC into a fresh
                // FwMsgCfg, so each entry carries the buffer contents left by the call just before
                // it.
                msgGroup.cfgType = FwMsgCfgType.FwMsgCfgTypePD;
                //** set soft-reset pkt time to some value and VDM tx timeout_period
                FwMsgCfg pdFwMsgCfg = null, pdFwMsgCfg1 = null;
                // Every group opens with this Undefined1 buffer of 500 and ends with an Undefined2
                // buffer of 500. When tstrMode is neither DFP nor UFP, only these two and the
                // data-swap entry are sent.
                msgGroup.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.Undefined1, 500));
                // DFP options: 0 sets a GoodCRC delay of 1450 for GoodCRC_Ctrl; 1 selects message
                // ID 0; 2 sets GoodCRC message ID 5; 3 sets up a HardReset. Options 1 and 2 also
                // add a gap/delay entry with its second flag set, and any other iOption adds no
                // option entry.
                if (tstrMode == ControllerConfigEnum.CfgDFP)
                {
                    //######### Configure new msgs to tester and set it to send original msgs
                    msgGroup.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.CfgDFP, 500));
                    // This is a separate if rather than part of the chain below. Because the
                    // values differ, at most one option branch runs.
                    if (iOption == 0)
                    {
                        pdFwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                        objTester.Configure_InterFrameGap_GoodCRC_Delay(1450, true, MsgType.GoodCRC_Ctrl);
                        pdFwMsgCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                        msgGroup.msgList.Add(pdFwMsgCfg);
                    }
                    if (iOption == 1)
                    {
                        pdFwMsgCfg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                        objTester.SetControllerConfiguration(ControllerConfigEnum.SelectMsgID_0);
                        pdFwMsgCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                        msgGroup.msgList.Add(pdFwMsgCfg);

                        pdFwMsgCfg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                        objTester.Configure_InterFrameGap_PktDelay_GoodCRC(0, true, false, false);
                        pdFwMsgCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                        msgGroup.msgList.Add(pdFwMsgCfg);
                    }
                    else if (iOption == 2)
                    {
                        pdFwMsgCfg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                        objTester.Configure_GoodCRC_msgID(false, 5);
                        pdFwMsgCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                        msgGroup.msgList.Add(pdFwMsgCfg);

                        pdFwMsgCfg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                        objTester.Configure_InterFrameGap_PktDelay_GoodCRC(0, true, false, false);
                        pdFwMsgCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                        msgGroup.msgList.Add(pdFwMsgCfg);
                    }
                    else if (iOption == 3)
                    {

                        pdFwMsgCfg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                        objTester.SetControllerConfiguration(ControllerConfigEnum.ConfigHR);
                        pdFwMsgCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                        msgGroup.msgList.Add(pdFwMsgCfg);
                    }

                    // TEST BRING-UP PROCEDURE
                    //####### Configure new msgs to DUT - To let this secondary msgs communication FAIL; only DUTs capture is observed to confirm required msgs are captured.
                    pdFwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    // Two skip settings for Source_Capabilities are requested. Only pdFwMsgCfg1,
                    // the count-based setting with 3, is queued in the group.
                    objTester.ConfigNotToSendPkt(true, MsgType.Source_Capabilities, VDM_CMD.DataRole, true);
                    pdFwMsgCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    pdFwMsgCfg1 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    objTester.CfgCnt_Not_To_Send_Packet(3, MsgType.Source_Capabilities, VDM_CMD.DataRole, true);
                    pdFwMsgCfg1.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    msgGroup.msgList.Add(pdFwMsgCfg1);
                }
                else if (tstrMode == ControllerConfigEnum.CfgUFP)
                {
                    //############## Configure new msgs to DUT and set it to send original msgs
                    msgGroup.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.CfgUFP, 500));
                    // UFP options: 0 sets a GoodCRC delay of 1450 for Request; 1 and 2 match the
                    // DFP settings but call gap/delay with its last flag set; 3 sets its third
                    // flag instead. No skip-count entry is added in this mode.
                    if (iOption == 0)
                    {
                        pdFwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                        objTester.Configure_InterFrameGap_GoodCRC_Delay(1450, true, MsgType.Request);
                        pdFwMsgCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                        msgGroup.msgList.Add(pdFwMsgCfg);
                    }
                    else if (iOption == 1)
                    {
                        pdFwMsgCfg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                        objTester.SetControllerConfiguration(ControllerConfigEnum.SelectMsgID_0);
                        pdFwMsgCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                        msgGroup.msgList.Add(pdFwMsgCfg);

                        pdFwMsgCfg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                        objTester.Configure_InterFrameGap_PktDelay_GoodCRC(0, false, false, true);
                        pdFwMsgCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                        msgGroup.msgList.Add(pdFwMsgCfg);
                    }
                    else if (iOption == 2)
                    {
                        pdFwMsgCfg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                        objTester.Configure_GoodCRC_msgID(false, 5);
                        pdFwMsgCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                        msgGroup.msgList.Add(pdFwMsgCfg);

                        pdFwMsgCfg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                        objTester.Configure_InterFrameGap_PktDelay_GoodCRC(0, false, false, true);
                        pdFwMsgCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                        msgGroup.msgList.Add(pdFwMsgCfg);
                    }
                    else if (iOption == 3)
                    {
                        pdFwMsgCfg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                        objTester.Configure_InterFrameGap_PktDelay_GoodCRC(0, false, true, false);
                        pdFwMsgCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                        msgGroup.msgList.Add(pdFwMsgCfg);
                    }
                }

                //####### Configure new msgs to tester/DUT to test its retransmission
                pdFwMsgCfg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                // The data-swap message is added for every mode and option. Its TxTimer is fixed
                // at 300, so the retransmit timeout does not depend on traffic from the non-PD
                // exchange.
                objTester.SetControllerConfiguration(ControllerConfigEnum.CfgDataSwap);
                pdFwMsgCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                //Setting retransmit timeout manually 'coz non-PD comm may randomly initiate a VDM.
                pdFwMsgCfg.TxTimer = 300;
                msgGroup.msgList.Add(pdFwMsgCfg);

                //********** Measurement done after test procedure
                msgGroup.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.Undefined2, 500));
                objTester.IsTesterCommEn = true;

                //Config tester & start communication
                objTester.ConfigGroupMsgs(msgGroup, FwMsgGroupCategory.LSADC_UART_ETC);

                // The count is taken after ConfigGroupMsgs returns, so messages produced once the
                // group has started may already be included in it.
                iCurNumOfMsg = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;

                //########## Configure rest of tester functions to make bringup procedure - DUT sends soft-reset req
                objTester.SetControllerConfiguration(ControllerConfigEnum.CfgAdminVDM);
                // Restore default setting - gcrc & sft-reset
                objTstrComm.WaitFor(8000);
                // After the admin VDM step and the 8000 wait, the GoodCRC delay is cleared and
                // BIST is named in the skip setting.
                objTester.Configure_InterFrameGap_GoodCRC_Delay(0, false, MsgType.BIST);
                objTester.ConfigNotToSendPkt(true, MsgType.BIST, VDM_CMD.DataRole, true);
                // The wait length comes from msgGroup.GetTotalTime_TxRx, so it grows with the
                // entries added above.
                objTstrComm.WaitFor(msgGroup.GetTotalTime_TxRx());
                ////**Wait for a timer to keep "am_err = 0"
                objTstrComm.VerifyChangeInMsgCount(1, 60, 4);
                //*** Restore Default setting - Make Tester work fine
                objTester.Configure_InterFrameGap_PktDelay_GoodCRC(0, false, false, false);
                // Each restore step below is separated by a wait of LSADC_FPGA_SUB_SAMPLE. The
                // steps are: message ID back to 0, DefaultConfig, the gap/delay reset a second
                // time, and the GoodCRC delay cleared.
                objTstrComm.WaitFor(LSADC_FPGA_SUB_SAMPLE);

                objTester.Configure_GoodCRC_msgID(true, 0);
                objTstrComm.WaitFor(LSADC_FPGA_SUB_SAMPLE);
                objTester.SetControllerConfiguration(ControllerConfigEnum.DefaultConfig);
                objTstrComm.WaitFor(LSADC_FPGA_SUB_SAMPLE);
                objTester.Configure_InterFrameGap_PktDelay_GoodCRC(0, false, false, false);
                objTstrComm.WaitFor(LSADC_FPGA_SUB_SAMPLE);
                objTester.Configure_InterFrameGap_GoodCRC_Delay(0, false, MsgType.BIST);
                //***Read all the messages that UUT has sent
                Read_All_Packets_Dynamic_Delay(120, 30);
                // The skip count is reset to 0 only after the capture has been read, so any count
                // set during bring-up stays active until all packets are collected.
                objTester.CfgCnt_Not_To_Send_Packet(0, MsgType.BIST, VDM_CMD.DataRole, true);
            }
            catch (Exception exc)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Config_TD_PD_LL_E2() " + exc, DebLogIdentifier.TEL);
                // Returning here skips the line that turns tester communication back on.
                // TD_PD_LL_E2_Retransmission sets IsTesterCommEn to true in its own cleanup.
                return iCurNumOfMsg;
            }
            objTester.IsTesterCommEn = true;

            return iCurNumOfMsg;
        }


        /// <summary>
        /// PASS if DUT/Tester correctly retransmit while handling GoodCRC timeout error..
        /// Retransmission timer - 900us - 1170us(account for 30us tolerance (https://www.usb.org/document-library/usb-power-delivery-compliance-document-2022-update-version-1)).
        /// </summary>
        /// <param name="iStartIndex"></param>
        /// <param name="msgType"></param>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool Validate_E2_Retransmission(int iStartIndex, MsgType msgType, PDTestResult testObj)
        {
            // The outcome is written to testObj; this flag is returned unchanged.
            bool retVal = false;

            try
            {
                List<PDMessage> pdMSgList = objTstrComm.m_StrmSrv.GetCCLineMsg;
                ValidateMsgSeq validMsg = new ValidateMsgSeq(msgType);
                // The first message of msgType at or after iStartIndex is taken as the original
                // transmission. The search for the second one starts one past its MsgInd, so the
                // same entry is not found twice.
                PDMessage pdMsg1 = objHelperclass.GetPDMsgFromList(pdMSgList, validMsg, iStartIndex, true);
                if (pdMsg1 != null)
                {
                    testObj.MapPacketDetails(pdMsg1, testObj);
                    iStartIndex = pdMsg1.MsgInd;
                    PDMessage pdMsg2 = objHelperclass.GetPDMsgFromList(pdMSgList, validMsg, pdMsg1.MsgInd + 1, true);
                    if (pdMsg2 != null)
                    {
                        testObj.MapPacketDetails(pdMsg2, testObj);
                        iStartIndex = pdMsg2.MsgInd;
                        // A retransmission is accepted only when the second message matches the
                        // first in type, sender side and message ID. Any difference means a
                        // different message was sent, which counts as no retransmission.
                        if (pdMsg2.msgType == pdMsg1.msgType && pdMsg2.IsTesterMsg == pdMsg1.IsTesterMsg && pdMsg2.msgID == pdMsg1.msgID)
                        {
                            // Compare time stamp difference
                            double dTimeDiff = pdMsg2.dStartTime - pdMsg1.dStopTime;
                            // The start and stop times are scaled by one million to compare
                            // against limits in microseconds. The gap runs from the end of the
                            // first frame to the start of the second.
                            dTimeDiff *= 1000000;
                            // The pass range is strictly between 895 and 1180 µs. Example: the
                            // first frame stops at 0.010000 s and the copy starts at 0.011020 s,
                            // which gives 1020 µs and PASS. A start at 0.011190 s gives 1190 µs
                            // and FAIL, with that number in the description.
                            if ((dTimeDiff > 895) && (dTimeDiff < 1180))
                                testObj.UpdateTestResult(TestResult.PASS);
                            else
                            {
                                testObj.UpdateTestResult(TestResult.FAIL);
                                testObj.UpdateTestDesc("Expected limit 900us - 1175us , obtained: " + dTimeDiff.ToString() + "us");
                            }
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("DUT failed to retransmit");
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.FAIL);
                        testObj.UpdateTestDesc("DUT failed to retransmit " + msgType.DeclaredName());
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.FAIL);
                    // Without even the first message there is nothing to time, so the check fails
                    // at once.
                    testObj.UpdateTestDesc("DUT failed to send " + msgType.DeclaredName());
                }
            }
            catch (Exception exc)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Validate_E2_Retransmission() " + exc, DebLogIdentifier.TEL);
            }

            return retVal;
        }


        /// <summary>
        /// DUTs which DO NOT retransmit GoodCRC(for two times) before forcing SoftReset.
        /// PASS when DUT correctly forces soft-reset when retry limit of 2 is exceeded.
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool TD_PD_LL_E2_Retransmission(TestCaseDetails testObj)
        {
            // Results go to testObj.TestResultObject through Validate_E2_Retransmission; this flag
            // is returned unchanged.
            bool retVal = false;

            try
            {
                // Configure PD Controller
                FwMsgGrp msgGrpVDM = new FwMsgGrp();

                int iSampleCount = iPDCDelay;
                List<LSADC_Channel> listofchannels = new List<LSADC_Channel>();
                listofchannels.Add(LSADC_Channel.LSADCCHB);

                ControllerConfigEnum controllerConfigEnum = ControllerConfigEnum.CfgUFP;
                // Unlike the E1 test, only two UUT types start the tester as DFP here. The third
                // type starts as UFP and is tested as DFP in its second round.
                if (UUTtype == USBPDDeviceType.ET7301R_UUT || UUTtype == USBPDDeviceType.ET7301S_UUT)
                {
                    controllerConfigEnum = ControllerConfigEnum.CfgDFP;
                }
                // Without a contract no retransmission check runs, and the contract's result and
                // error text are reported instead.
                ReturnStatus status = objTstrComm.SimulatePDContract(controllerConfigEnum, m_RpValue, msgGrpVDM,
                    new Configure_PDC(MsgType.BIST), testObj.DisplayName, false, listofchannels, true,
                    iSampleCount, 10, false, false, true, false, false,
                    true, true);
                if (status.Status)
                {
                    int startInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    // The message checked for retransmission is Request when the tester is UFP,
                    // and GoodCRC_Ctrl when it is DFP.
                    MsgType expMsgType = MsgType.Request; // received from DUT, in PD_LL bring-up
                    if (controllerConfigEnum == ControllerConfigEnum.CfgDFP)
                        expMsgType = MsgType.GoodCRC_Ctrl;
                    // With numberToTest at 1, the loop runs once with i = 0, so only the iOption 0
                    // branch of Config_TD_PD_LL_E2 is used. Raising it would run options 1 to 3 in
                    // turn, each with a start index taken just before its configuration.
                    int numberToTest = 1;
                    for (int i = 0; i < numberToTest; i++)
                    {
                        startInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        // The count returned by Config_TD_PD_LL_E2 is discarded. The index
                        // recorded before the call is used instead, so validation also sees
                        // messages produced while the group was being configured.
                        Config_TD_PD_LL_E2(i, controllerConfigEnum);
                        Validate_E2_Retransmission(startInd, expMsgType, testObj.TestResultObject);
                    }

                    // The second round keeps the contract from the first call and does not run
                    // SimulatePDContract again. It re-enables tester communication, applies
                    // Undefined1 and clears the gap before the wait and the role flip.
                    if (UUTtype == USBPDDeviceType.ET7102x_UUT)
                    {
                        //### test in next round with modified conditions
                        objTester.IsTesterCommEn = true;
                        objTester.SetControllerConfiguration(ControllerConfigEnum.Undefined1);
                        objTester.Configure_InterFrameGap_PktDelay_GoodCRC(0, false, false, false);
                        objTstrComm.WaitFor(4000);
                        expMsgType = MsgType.Request; // received from DUT, in PD_LL bring-up
                        if (controllerConfigEnum == ControllerConfigEnum.CfgDFP)
                            controllerConfigEnum = ControllerConfigEnum.CfgUFP;
                        else
                            controllerConfigEnum = ControllerConfigEnum.CfgDFP;
                        // The expected type is recomputed for the flipped role: GoodCRC_Ctrl for
                        // DFP, Request otherwise.
                        if (controllerConfigEnum == ControllerConfigEnum.CfgDFP)
                            expMsgType = MsgType.GoodCRC_Ctrl;
                        for (int i = 0; i < numberToTest; i++)
                        {
                            startInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                            Config_TD_PD_LL_E2(i, controllerConfigEnum);
                            // Both rounds write to the same testObj.TestResultObject, so the
                            // second round's updates land on the result left by the first.
                            Validate_E2_Retransmission(startInd, expMsgType, testObj.TestResultObject);
                        }
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(status.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(status.GetError(), -1, false);
                }
            }
            catch (Exception exc)
            {
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_LL_E2_Retransmission() " + exc, DebLogIdentifier.TEL);
            }

            //####### Restore Default setting - Make Tester work fine
            objTester.IsTesterCommEn = true;
            // Cleanup after the catch re-enables tester communication. It also clears the gap,
            // skip and skip-count settings that Config_TD_PD_LL_E2 may have left, then stops the
            // service.
            objTester.Configure_InterFrameGap_PktDelay_GoodCRC(0, false, false, false);
            objTester.ConfigNotToSendPkt(false, MsgType.BIST, VDM_CMD.DataRole, true);
            objTester.CfgCnt_Not_To_Send_Packet(0, MsgType.BIST, VDM_CMD.DataRole, true);
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);

            return retVal;
        }


        /// <summary>
        /// PASS is all conditions are met - E3
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="tstrMode"></param>
        /// <param name="iPrevInd"></param>
        /// <returns></returns>
        public bool Validate_E3_Soft_Reset_Usage(ref PDTestResult testObj, ControllerConfigEnum tstrMode, int iPrevInd)
        {
            // The result is reported through testObj, which is passed by ref; this flag is
            // returned unchanged.
            bool retVal = false;
            try
            {
                int iActCnt = 0;
                bool bGoodCRCErr = false;
                List<PDMessage> pdMSgList = objTstrComm.m_StrmSrv.GetCCLineMsg;
                int iRstCnt = 0;
                MsgType msgType = MsgType.PS_RDY;
                // The search for a PS_RDY starts at iPrevInd. If none is found, the capture is
                // treated as incomplete rather than failed, and iRstCnt stays 0, so the Soft_Reset
                // step below is skipped.
                ValidateMsgSeq validMsg = new ValidateMsgSeq(msgType, true);
                PDMessage pdMSg = objHelperclass.GetPDMsgFromList(pdMSgList, validMsg, iPrevInd, false);
                if (pdMSg != null)
                {
                    testObj.MapPacketDetails(pdMSg, testObj);
                    iPrevInd = pdMSg.MsgInd;
                    // retMsg is the GoodCRC answering the PS_RDY, looked up from its index and
                    // sender. Without it the test fails before any retry is examined.
                    PDMessage retMsg = objHelperclass.VerifyGoodCRCresponse(pdMSgList, pdMSg.msgType, pdMSg.MsgInd, pdMSg.IsTesterMsg, out iActCnt, out bGoodCRCErr, true);
                    if (retMsg != null)//Tester Good CRC
                    {
                        testObj.MapPacketDetails(retMsg, testObj);
                        iPrevInd = retMsg.MsgInd;
                        // The next response after that GoodCRC must be a HardReset or
                        // Vendor_Defined message. It is the first transmission, and the retries
                        // that follow it are counted.
                        pdMSg = objHelperclass.GetPDMsgResponseFromList(pdMSgList, retMsg.MsgInd, validMsg, out iActCnt, true, true);
                        if (pdMSg != null)
                        {
                            testObj.MapPacketDetails(pdMSg, testObj);
                            iPrevInd = pdMSg.MsgInd;
                            if (pdMSg.msgType == MsgType.HardReset || pdMSg.msgType == MsgType.Vendor_Defined)
                            {
                                PDMessage pdMsg = null;
                                // MsgInd is used directly as an index into pdMSgList. The bounds
                                // check leaves pdMsg null when the response is the last captured
                                // entry.
                                if ((pdMSg.MsgInd + 1) < pdMSgList.Count)
                                {
                                    pdMsg = pdMSgList[pdMSg.MsgInd + 1];
                                    testObj.MapPacketDetails(pdMsg, testObj);
                                }
                                // A tester GoodCRC right after that message means it was
                                // acknowledged. No retry sequence can then be judged, so the
                                // result is INCOMPLETE, not FAIL.
                                if (pdMsg != null && pdMsg.msgType == MsgType.GoodCRC && pdMsg.IsTesterMsg)
                                {
                                    testObj.UpdateTestResult(TestResult.INCOMPLETE);
                                    testObj.UpdateTestDesc("Tester initiates goodCRC for DUT's response");
                                }
                                else
                                {
                                    // The three retries must sit at consecutive list positions.
                                    // Example: a VDM at index 12 sets iPrevInd to 13, and entries
                                    // 13, 14 and 15 each being HardReset or Vendor_Defined raise
                                    // iRstCnt to 3 and leave iPrevInd at 16. If the response was
                                    // the last entry, index 13 is past the end and the first pass
                                    // fails with the retry message.
                                    iPrevInd = iPrevInd + 1;
                                    for (int i = 0; i < 3; i++)
                                    {
                                        if (iPrevInd < pdMSgList.Count)
                                        {
                                            pdMSg = pdMSgList[iPrevInd];
                                            testObj.MapPacketDetails(pdMSg, testObj);
                                        }
                                        else
                                        {
                                            testObj.UpdateTestResult(TestResult.FAIL);
                                            testObj.UpdateTestDesc("DUT failed to retry for expected number of times.");
                                            break;
                                        }
                                        if ((pdMSg.msgType == MsgType.HardReset || pdMSg.msgType == MsgType.Vendor_Defined))
                                        {
                                            iPrevInd = iPrevInd + 1;
                                            iRstCnt++;
                                        }
                                        else
                                        {
                                            testObj.UpdateTestResult(TestResult.FAIL);
                                            // One original plus three retries make four
                                            // transmissions. Any other message type in the three
                                            // positions stops the loop with this FAIL and leaves
                                            // iRstCnt below 3.
                                            testObj.UpdateTestDesc("Retry count is less than 4");
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.FAIL);
                                testObj.UpdateTestDesc(string.Format("DUT sent unexpected packet - {0}", pdMSg.msgType.DeclaredName()));
                            }
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("DUT failed to respond for " + msgType.DeclaredName());
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.FAIL);
                        testObj.UpdateTestDesc("DUT failed to send GoodCRC");
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.INCOMPLETE);
                    testObj.UpdateTestDesc("Incomplete capture. Re-run the test case");
                }
                // Only a full set of three retries leads to the Soft_Reset search, which starts
                // one past the last retry. With fewer retries, the result already set above
                // stands.
                if (iRstCnt == 3)
                {
                    validMsg = new ValidateMsgSeq(MsgType.Soft_Reset);
                    // A Soft_Reset anywhere from that index on gives PASS; if none is found, the
                    // result is FAIL.
                    pdMSg = objHelperclass.GetPDMsgFromList(pdMSgList, validMsg, iPrevInd, false);
                    if (pdMSg != null)
                    {
                        testObj.MapPacketDetails(pdMSg, testObj);
                        testObj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testObj.UpdateTestDesc("Dut failed to send SoftReset after retry");
                        testObj.UpdateTestResult(TestResult.FAIL);
                    }
                }
            }
            catch (Exception exc)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Validate_E3_Soft_Reset_Usage() " + exc, DebLogIdentifier.TEL);
            }

            return retVal;
        }
    }
}
