/*
 * Runs USB PD cable compliance checks. Each test simulates cable attach and detach, sets up the
 * tester (objHelper.objTester) and the device controller (DevPdCtrl), sends queued firmware
 * message groups or commands, and then checks the traffic captured on the CC line. Each top-level
 * test clears its result list, starts the stream service, and records every sub-check as a
 * PDTestResult in testInfo.TestResultObject. It ends with Stop_Service whether or not an exception
 * was caught. PHY_MSG_Cab_PT_13_5_2_BMC_PHY_MSG calls its sub-test methods in a fixed order and
 * reattaches the cable before each one. Those sub-tests fold their PDSecTest checks into the
 * PDTestResult they are given.
 */
using System;
using System.Collections.Generic;
using TestCaseHelper;
using AppFrameWork;
using NorveVo;
using BeltaRex;
using SelvaDex;
using PelvoTec;
using System.Linq;

namespace USB_PDModule {
  /// <summary>
  /// Compliance test class
  /// </summary>
  public partial class PD2_CTS_Factory_C2 {

    #region PD_20E2E_CABLE_TEST_6_5_4
    /// <summary>
    /// PHY_Test_6_5_2_CAB_PHY_VALIDATION
    /// </summary>
    /// <param name="testInfo">TestCaseDetails object which holds information about test id,test results and failure reason</param>
    /// <returns>returns true if testcase ran successfully, false on testcaserun failure </returns>
    public bool PHYTest_PT_13_5_1_CAB_PHY_TERM(TestCaseDetails testInfo, SOP_TYPE sopType = SOP_TYPE.SOP_PRIME) {
      // Only a caught exception sets this to false. Failed or unexecuted sub-checks are recorded
      // in the result objects, not in the return value.
      bool ret = true;
      try {
        //0. Test case Init        
        testInfo.TestResultObject.TestList.Clear();
        // The cable must be attached before the tester is configured, because the following
        // configuration calls act on the attached link.
        CableTesterModeSimulate_Attach();

        objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.VDM_INIT);
        // The power role, data role and V-CONN swap responses are each set to their WAIT variant
        // before the VDM data roles and LSADC settings are applied.
        objHelper.objTester.SendPRSwap(PR_SWAP_ENUM.PR_WAIT, false, false);
        objHelper.objTester.SendDRSwap(DR_SWAP_ENUM.DR_WAIT);
        objHelper.objTester.SendVCONNSwap(VCONN_SWAP_ENUM.VCSWAP_WAIT, false, false);
        objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.SET_VDM_DATA_ROLES);
        objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.SET_VDM_LSADC);

        // Both Type-C LSADC channels are sampled. The same list is later passed to
        // ReadLSADCregisters, and only the first reading ([0]) is reported.
        List<LSADC_Channel> lADCchannel = new List<LSADC_Channel>() { LSADC_Channel.LSADC_CH1_FOR_TYPE_C, LSADC_Channel.LSADC_CH2_FOR_TYPE_C };
        objHelper.Start_Service(testInfo.DisplayName, lADCchannel, false, false, false);

        PDTestResult subT1_CHK = new PDTestResult(testInfo.DisplayName + "_1", 0);
        PDTestResult subT2_CHK = new PDTestResult(testInfo.DisplayName + "_2", 1);
        PDTestResult subT3_CHK = new PDTestResult(testInfo.DisplayName + "_3", 1);
        PDTestResult subT4_CHK = new PDTestResult(testInfo.DisplayName + "_4", 1);

        // A TX-only group holding one GoodCRC on SOP'. Sending it starts traffic so that sub-check
        // 1 has captured messages to verify.
        FwMsgGrp txGrp_1 = new FwMsgGrp();
        txGrp_1.cfgType = FwMsgCfgType.TXONLY;
        int uMsg_1 = objHelper.GetMsgCount(1);

        FwMsgCfg msgCfg_1 = new FwMsgCfg(true, false, SOP_TYPE.SOP_PRIME, false);
        msgCfg_1.UpdateHeader(MsgType.GOOD_CRC, 1, 1);
        msgCfg_1.UpdatePayload(new List<uint>() { 0x80000000 });
        txGrp_1.msgList.Add(msgCfg_1);

        DevPdCtrl.ConfigGroupMsgs(txGrp_1, FwMsgGroupCategory.COMPLIANCE);
        // Transmission starts here. The fixed 4000 ms wait gives the stream service time to
        // capture the cable's replies before they are read.
        DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.TX_RX_START_PPS);//Start Transmitting Messages
        objHelper.WaitFor(4000);
        // Verification uses the sopType parameter, which defaults to SOP_PRIME. The message itself
        // is always sent on SOP_PRIME, so a different sopType checks a different SOP than the one
        // transmitted.
        objHelper.objHelper.VerifyGoodCRCresponse(subT1_CHK, objHelper.m_StrmSrv.GetCCLineMsg, MsgType.GOOD_CRC, sopType, 0, true);
        testInfo.TestResultObject.AddTest(subT1_CHK);


        // sInfo starts empty. If nothing was captured, sub-check 2 is marked NOT_EXECUTED with
        // this empty description.
        string sInfo = "";
        // The Rp assertion check only runs when at least one CC-line message was captured. With an
        // empty capture it would have no link to measure.
        if (objHelper.m_StrmSrv.GetCCLineMsg.Count > 0) {
          GetRpAssertionValue(subT2_CHK, ControllerConfigEnum.TXCD_TRIGGER_VCONN_VAL_PASSIVE, SOP_TYPE.SOP_PRIME);

        }
        else {
          subT2_CHK.UpdateTestDesc(sInfo, -1); subT2_CHK.UpdateTestResult(TestResult.NOT_EXECUTED);
        }
        testInfo.TestResultObject.AddTest(subT2_CHK);


        // remove and reconnect cable, so softreset from source propagates
        CableTesterModeSimulate_Detach();
        // Sub-check 3 reads the CC line after a fresh attach followed by the
        // TXCD_TERMINATE_VCONN_PASSIVE configuration.
        CableTesterModeSimulate_Attach();
        //7. TXCD TERMINATE V-Conn Power-Supplied Active Cable
        DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.TXCD_TERMINATE_VCONN_PASSIVE);//Terminate V-conn sequence ie change from seperate V-conn to ganged V-conn

        //8. Read CC line Voltage
        System.Threading.Thread.Sleep(2000);
        // Read after a 2000 ms settle. An empty result list means the LSADC value was not updated.
        var readLsadcReg = DevPdCtrl.ReadLSADCregisters(lADCchannel);
        // The preset 3 is always overwritten before it is formatted, so it never appears in a
        // description.
        double ccLineVoltage = 3;
        if (readLsadcReg.Count > 0) {
          // Any reading marks the sub-check POSITIVE, because the voltage is only reported and is
          // not compared with a limit. The "#0.###" format turns 0.41234 into "0.412" and 5 into
          // "5".
          subT3_CHK.UpdateTestResult(TestResult.POSITIVE);
          ccLineVoltage = readLsadcReg[0].dValue;
          sInfo = "CC-line voltage = " + ccLineVoltage.ToString("#0.###") + "V ";
          subT3_CHK.UpdateTestDesc(sInfo, -1);

        }
        else {
          subT3_CHK.UpdateTestResult(TestResult.NOT_EXECUTED);
          subT3_CHK.UpdateTestDesc("CC line voltage measurement was not updated. Rerun the test", -1);
        }
        testInfo.TestResultObject.AddTest(subT3_CHK);



        // remove and reconnect cable, so softreset from source propagates
        CableTesterModeSimulate_Detach();
        // Sub-check 4 repeats the reading after a plain detach and attach, without the terminate
        // step, so it records the CC voltage in the reattached state.
        CableTesterModeSimulate_Attach();

        //9. Read CC line Voltage
        System.Threading.Thread.Sleep(2000);
        readLsadcReg = DevPdCtrl.ReadLSADCregisters(lADCchannel);
        ccLineVoltage = 3;
        if (readLsadcReg.Count > 0) {
          subT4_CHK.UpdateTestResult(TestResult.POSITIVE);
          ccLineVoltage = readLsadcReg[0].dValue;
          sInfo = "CC-line voltage = " + ccLineVoltage.ToString("#0.###") + "V ";
          subT4_CHK.UpdateTestDesc(sInfo, -1);

        }
        else {
          subT4_CHK.UpdateTestResult(TestResult.NOT_EXECUTED);
          subT4_CHK.UpdateTestDesc("CC line voltage measurement was not updated. Rerun the test", -1);
        }
        testInfo.TestResultObject.AddTest(subT4_CHK);

      }
      catch (Exception ex) {
        // Sub-checks that finished before the exception stay in TestList. Only the return value
        // marks the failure.
        ret = false;
        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "ComplianceTest : PHYTest_PT_13_5_1_CAB_PHY_TERM() -> ", ex);
      }

      // This cleanup runs on both the normal and the exception path: detach the cable, stop
      // transmitting, then stop the service.
      CableTesterModeSimulate_Detach();
      objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.STOP_TRANSMIT);
      objHelper.Stop_Service(testInfo.TestResultObject.TestName, true, testInfo);
      return ret;
    }
    #endregion

    #region PD_20E2E_CABLE_TEST_6_5_5

    /// <summary>
    /// PD_20E2E_CABLE_TEST_6_5_5
    /// </summary>
    /// <param name="testInfo">TestCaseDetails object which holds information about test id,test results and failure reason</param>
    /// <returns>returns true if testcase ran successfully, false on testcaserun failure </returns>
    public bool PHY_MSG_Cab_PT_13_5_2_BMC_PHY_MSG(TestCaseDetails testInfo) {
      bool ret = true;
      try {
        //0. Test case Init
        if (!ModuleHelper.IsVIFLoaded) {
          testInfo.TestResultObject.UpdateTestResult(TestResult.ERR_UNKNOWN);
          testInfo.TestResultObject.UpdateTestDesc("Could not find Vendor Info File.", -1);
          return false;
        }

        testInfo.TestResultObject.TestList.Clear();
        // No LSADC channel list is passed here, unlike the termination test, which passes both
        // Type-C channels.
        objHelper.Start_Service(testInfo.DisplayName, null, false, false, false);

        //1. Resetting UUT
        CableTesterModeSimulate_Attach();

        //2. Sub Test-1-SOPs_BIST     
        string idStr = testInfo.DisplayName + "_SOPs_BIST_1";
        // The second constructor argument differs per sub-test: 0, 1, 2 and 4 in order.
        PDTestResult subT1 = new PDTestResult(idStr, 0);
        objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.SET_VDM_LSADC);

        PHY_MSG_Cab_PT_13_5_2_BMC_PHY_MSG_SOPs_BIST_1(subT1);

        testInfo.TestResultObject.AddTest(subT1);
        // After each sub-test a user stop ends the run. Stop_Service must be called here because
        // the return skips the call at the end of the method.
        if (objHelper.IsuserStopped()) {
          testInfo.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
          testInfo.TestResultObject.UpdateTestDesc("Test skipped by user", -1);
          objHelper.Stop_Service(testInfo.TestResultObject.TestName, true, testInfo);
          return false;
        }

        //3. Sub Test-1-PHY_ERR_2
        idStr = testInfo.DisplayName + "_PHY_ERR_2";
        CableTesterModeSimulate_Attach();
        // The 200 ms pause after reattaching gives the link time to settle before the PHY-error
        // group is built.
        System.Threading.Thread.Sleep(200);
        PDTestResult subT2 = new PDTestResult(idStr, 1);
        PHY_MSG_Cab_PT_13_5_2_BMC_PHY_MSG_Phy_Error_2(subT2, VDM_CMD.DISCOVER_SVID);

        testInfo.TestResultObject.AddTest(subT2);
        if (objHelper.IsuserStopped()) {
          testInfo.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
          testInfo.TestResultObject.UpdateTestDesc("Test skipped by user", -1);
          objHelper.Stop_Service(testInfo.TestResultObject.TestName, true, testInfo);
          return false;
        }


        //4. Sub Test-Unexpected Message ID 3
        idStr = testInfo.DisplayName + "CableRst_3";
        CableTesterModeSimulate_Attach();
        // TXCD_INIT_PASSIVE is applied only before sub-test 3.
        DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.TXCD_INIT_PASSIVE);
        PDTestResult subT3 = new PDTestResult(idStr, 2);
        PHY_MSG_Cab_PT_13_5_2_BMC_PHY_MSG_MsgID_CableRst_3(subT3, VDM_CMD.DISCOVER_SVID);

        testInfo.TestResultObject.AddTest(subT3);
        if (objHelper.IsuserStopped()) {
          testInfo.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
          testInfo.TestResultObject.UpdateTestDesc("Test skipped by user", -1);
          objHelper.Stop_Service(testInfo.TestResultObject.TestName, true, testInfo);
          return false;
        }

        //5. Sub Test-CRC_Verify_4
        idStr = testInfo.DisplayName + "CRC_Verify_4";
        CableTesterModeSimulate_Attach();
        System.Threading.Thread.Sleep(200);
        PDTestResult subT4 = new PDTestResult(idStr, 4);
        PHY_MSG_Cab_PT_13_5_2_BMC_PHY_MSG_CRC_Verify_4(subT4, VDM_CMD.DISCOVER_SVID);

        testInfo.TestResultObject.AddTest(subT4);
        // Transmission is stopped after the last sub-test and before the stop check, so the tester
        // is idle whichever path follows.
        objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.STOP_TRANSMIT);
        if (objHelper.IsuserStopped()) {
          testInfo.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
          testInfo.TestResultObject.UpdateTestDesc("Test skipped by user", -1);
          objHelper.Stop_Service(testInfo.TestResultObject.TestName, true, testInfo);
          return false;
        }
        //15. Removing Cable
        CableTesterModeSimulate_Detach();

      }
      catch (Exception ex) {
        // On an exception the streamer is stopped with a 60000 argument before the normal
        // Stop_Service call below, which still runs.
        objHelper.m_StrmSrv.StopStreamer(60000, false);
        ret = false;
        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "ComplianceTest : PHY_MSG_Cab_PT_13_5_2_BMC_PHY_MSG() -> ", ex);
      }

      objHelper.Stop_Service(testInfo.TestResultObject.TestName, true, testInfo);

      return ret;
    }


    /// <summary>
    /// Compliance test : PD_20E2E_CABLE_TEST_6_5_5 : Sub test: 1 
    /// </summary>
    /// <param name="testInfo"></param>
    /// <returns>returns true if subtestcase ran successfully, false on testcaserun failure</returns>
    public bool PHY_MSG_Cab_PT_13_5_2_BMC_PHY_MSG_SOPs_BIST_1(PDTestResult testInfo) {
      // An exception is swallowed and only turns ret false. testInfo keeps whatever was written
      // before the throw.
      bool ret = true;
      try {
        objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.SET_VDM_DATA_ROLES);
        objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.SET_VDM_LSADC);

        // Five BIST commands are sent, one per SOP type in the order SOP, SOP', SOP'', SOP'_Debug,
        // SOP''_Debug. They are 5 ms apart so each goes out separately.
        DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.TXCD_TERMINATE_PASSIVE);
        DevPdCtrl.SendCommand(new PDCommandParameter(MsgType.BIST, SOP_TYPE.SOP, VDM_CMD.EXIT_MODE));
        System.Threading.Thread.Sleep(5);
        DevPdCtrl.SendCommand(new PDCommandParameter(MsgType.BIST, SOP_TYPE.SOP_PRIME, VDM_CMD.EXIT_MODE));
        System.Threading.Thread.Sleep(5);
        DevPdCtrl.SendCommand(new PDCommandParameter(MsgType.BIST, SOP_TYPE.SOP_DOUBLE_PRIME, VDM_CMD.EXIT_MODE));
        System.Threading.Thread.Sleep(5);
        DevPdCtrl.SendCommand(new PDCommandParameter(MsgType.BIST, SOP_TYPE.SOP_PRIME_DEBUG, VDM_CMD.EXIT_MODE));
        System.Threading.Thread.Sleep(5);
        DevPdCtrl.SendCommand(new PDCommandParameter(MsgType.BIST, SOP_TYPE.SOP_DOUBLE_PRIME_DEBUG, VDM_CMD.EXIT_MODE));

        // The single 8000 ms wait covers the replies to all five commands before transmission
        // stops.
        System.Threading.Thread.Sleep(8000);//Wait for command to complete

        objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.STOP_TRANSMIT);

        // With an empty capture the method returns at this point. The cable is not detached and
        // the V-CONN steps below are skipped.
        if (objHelper.m_StrmSrv.GetCCLineMsg.Count <= 0) {
          testInfo.UpdateTestResult(TestResult.NOT_EXECUTED);
          testInfo.UpdateTestDesc("Could not capture messages. Please verify the test setup and try again", -1);
          return false;
        }

        // Each check starts as INCONCLUSIVE_NEED_CHECK and keeps that result if its verification
        // never updates it.
        PDSecTest subT1 = new PDSecTest("CAB_PHY_MSG_1", "", TestResult.INCONCLUSIVE_NEED_CHECK);
        PDSecTest subT2 = new PDSecTest("CAB_PHY_MSG_2", "", TestResult.INCONCLUSIVE_NEED_CHECK);
        PDSecTest subT3 = new PDSecTest("CAB_PHY_MSG_3", "", TestResult.INCONCLUSIVE_NEED_CHECK);
        PDSecTest subT4 = new PDSecTest("CAB_PHY_MSG_4", "", TestResult.INCONCLUSIVE_NEED_CHECK);
        PDSecTest subT5 = new PDSecTest("CAB_PHY_MSG_5", "", TestResult.INCONCLUSIVE_NEED_CHECK);

        // Expected GoodCRC status by SOP type: SOP must be CHECK_OK, and SOP' must be CHECK_WAIT.
        // The three remaining SOP types take their expected status from the m_viSop* fields, so
        // those expectations depend on how those fields are set.
        VerifyGoodCRCResponse_CABLE(objHelper.m_StrmSrv.GetCCLineMsg, MsgType.GOOD_CRC, SOP_TYPE.SOP, Status.CHECK_OK, subT1, 0);
        VerifyGoodCRCResponse_CABLE(objHelper.m_StrmSrv.GetCCLineMsg, MsgType.GOOD_CRC, SOP_TYPE.SOP_PRIME, Status.CHECK_WAIT, subT2, 0);
        VerifyGoodCRCResponse_CABLE(objHelper.m_StrmSrv.GetCCLineMsg, MsgType.GOOD_CRC, SOP_TYPE.SOP_DOUBLE_PRIME, m_viSopDPCap, subT3, 0);
        VerifyGoodCRCResponse_CABLE(objHelper.m_StrmSrv.GetCCLineMsg, MsgType.GOOD_CRC, SOP_TYPE.SOP_PRIME_DEBUG, m_viSopDebPCap, subT4, 0);
        VerifyGoodCRCResponse_CABLE(objHelper.m_StrmSrv.GetCCLineMsg, MsgType.GOOD_CRC, SOP_TYPE.SOP_DOUBLE_PRIME_DEBUG, m_viSopDebDPCap, subT5, 0);

        // The parent result is updated with each check's result in turn, in the same order as the
        // verifications.
        testInfo.UpdateTestResult(subT1.GetTestResult());
        testInfo.UpdateTestResult(subT2.GetTestResult());
        testInfo.UpdateTestResult(subT3.GetTestResult());
        testInfo.UpdateTestResult(subT4.GetTestResult());
        testInfo.UpdateTestResult(subT5.GetTestResult());

        testInfo.AddSecTest(subT1, true);
        testInfo.AddSecTest(subT2, true);
        testInfo.AddSecTest(subT3, true);
        testInfo.AddSecTest(subT4, true);
        testInfo.AddSecTest(subT5, true);

        // only for passive cable...not remote source.....probably somewhere else it's expected to be V-CONN off
        if (!m_ExtVconnEn) {
          objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.TXCD_VCONN_OFF_PASSIVE);
          objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.TXCD_TERMINATE_VCONN_PASSIVE);
        }
        CableTesterModeSimulate_Detach();
      }
      catch (Exception) {
        ret = false;
      }

      return ret;
    }


    /// <summary>
    /// Compliance test : PD_20E2E_CABLE_TEST_6_5_5 : Sub test: 2 
    /// </summary>
    /// <param name="testInfo"></param>
    /// <returns>returns true if subtestcase ran successfully, false on testcaserun failure</returns>
    public bool PHY_MSG_Cab_PT_13_5_2_BMC_PHY_MSG_Phy_Error_2(PDTestResult testInfo, VDM_CMD vdmcmd) {

      bool ret = true;
      try {
        objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.SET_VDM_LSADC);
        // The tester is put into TXCD_PHY_ERR_PASSIVE before the message group is built.
        objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.TXCD_PHY_ERR_PASSIVE);

        int failCount = 1;
        // Tester communication stays disabled while the group is built and is re-enabled just
        // before ConfigGroupMsgs.
        DevPdCtrl.IsTesterCommEn = false;
        FwMsgGrp txGrp_1 = new FwMsgGrp();
        txGrp_1.cfgType = FwMsgCfgType.TXONLY;

        FwMsgCfg msgCfg_1 = new FwMsgCfg(true, false, SOP_TYPE.SOP_PRIME, false);
        msgCfg_1.UpdateHeader(0x104F, 1, 1); //Message header Construction for .MsgType.VENDOR_DEFINED message
        // The same payload array backs every VDM transmit entry. Each entry gets its own List
        // copy, so changing one entry's payload leaves the others unchanged.
        uint[] PD2p0Payload = new uint[] { 0x99998104 };
        msgCfg_1.UpdatePayload(new List<uint>(PD2p0Payload));
        txGrp_1.msgList.Add(msgCfg_1);

        FwMsgCfg msgCfg_2_rx = new FwMsgCfg(false, false, SOP_TYPE.SOP_PRIME, true);
        // Each receive entry is filled from DevPdCtrl.m_databuffer_PDC right after a
        // TXCD_TERMINATE_* configuration. Order matters: AddRange takes the buffer's contents at
        // that moment, so moving a configuration call changes which data that entry gets.
        objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.TXCD_TERMINATE_SOP_DPRIME_DEBUG);

        msgCfg_2_rx.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
        txGrp_1.msgList.Add(msgCfg_2_rx);

        FwMsgCfg msgCfg_3_tx = new FwMsgCfg(true, false, SOP_TYPE.SOP_PRIME, false);
        msgCfg_3_tx.UpdateHeader(0x104F, 1, 1); //Message header Construction for .MsgType.VENDOR_DEFINED message
        msgCfg_3_tx.UpdatePayload(new List<uint>(PD2p0Payload));
        txGrp_1.msgList.Add(msgCfg_3_tx);


        FwMsgCfg msgCfg_4_rx = new FwMsgCfg(false, false, SOP_TYPE.SOP_PRIME, true);
        objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.TXCD_TERMINATE_SOP_PRIME_DEBUG);
        msgCfg_4_rx.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
        txGrp_1.msgList.Add(msgCfg_4_rx);

        FwMsgCfg msgCfg_5_tx = new FwMsgCfg(true, false, SOP_TYPE.SOP_PRIME, false);
        msgCfg_5_tx.UpdateHeader(0x104F, 1, 1); //Message header Construction for .MsgType.VENDOR_DEFINED message
        msgCfg_5_tx.UpdatePayload(new List<uint>(PD2p0Payload));
        txGrp_1.msgList.Add(msgCfg_5_tx);

        FwMsgCfg msgCfg_6_rx = new FwMsgCfg(false, false, SOP_TYPE.SOP_PRIME, true);
        objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.TXCD_TERMINATE_SOP_DBGPRIME_DBGDPRIME_DEBUG);
        msgCfg_6_rx.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
        txGrp_1.msgList.Add(msgCfg_6_rx);

        // The group has eleven entries: six transmits (four VDMs, then two GoodCRCs ahead of the
        // last VDM) and five receive entries interleaved between them.
        FwMsgCfg msgCfg_6_tx = new FwMsgCfg(true, false, SOP_TYPE.SOP_PRIME, false);
        msgCfg_6_tx.UpdateHeader(MsgType.GOOD_CRC, 1, 1);
        msgCfg_6_tx.UpdatePayload(new List<uint>() { 0x80000000 });
        txGrp_1.msgList.Add(msgCfg_6_tx);

        FwMsgCfg msgCfg_7_rx = new FwMsgCfg(false, false, SOP_TYPE.SOP_PRIME, true);
        objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.TXCD_TERMINATE_SOP_PRIME_DPRIME_DEBUG);
        msgCfg_7_rx.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
        txGrp_1.msgList.Add(msgCfg_7_rx);

        FwMsgCfg msgCfg_8_tx = new FwMsgCfg(true, false, SOP_TYPE.SOP_PRIME, false);
        msgCfg_8_tx.UpdateHeader(MsgType.GOOD_CRC, 1, 1);
        msgCfg_8_tx.UpdatePayload(new List<uint>() { 0x80000000 });
        txGrp_1.msgList.Add(msgCfg_8_tx);

        FwMsgCfg msgCfg_9_rx = new FwMsgCfg(false, false, SOP_TYPE.SOP_PRIME, true);
        objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.TXCD_TERMINATE_SOP_ALL_DEBUG);
        msgCfg_9_rx.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
        txGrp_1.msgList.Add(msgCfg_9_rx);

        FwMsgCfg msgCfg_10_tx = new FwMsgCfg(true, false, SOP_TYPE.SOP_PRIME, false);
        msgCfg_10_tx.UpdateHeader(0x104F, 1, 1); //Message header Construction for .MsgType.VENDOR_DEFINED message
        msgCfg_10_tx.UpdatePayload(new List<uint>(PD2p0Payload));
        txGrp_1.msgList.Add(msgCfg_10_tx);

        DevPdCtrl.IsTesterCommEn = true;
        DevPdCtrl.ConfigGroupMsgs(txGrp_1, FwMsgGroupCategory.COMPLIANCE);

        // failCount is 1 and is passed to GetMsgCount.
        int uCount = objHelper.GetMsgCount(failCount);
        DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.TX_RX_START_PPS);//Start Transmitting Messages
        // The wait scales with the group: if GetTotalTime_TxRx() returns 1200, the wait is 6200
        // ms.
        objHelper.WaitFor(txGrp_1.GetTotalTime_TxRx() + 5000);

        // The checks below read m_msgList, but the empty-capture test further down reads the raw
        // GetCCLineMsg.
        GetUpdatedMsgs(0);

        // The port control buffer is cleared before transmission stops. The 1000 ms pause then
        // lets the capture settle before it is counted.
        objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.CLEAR_PORTCTRL_BUFF);
        objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.STOP_TRANSMIT);
        System.Threading.Thread.Sleep(1000);
        if (objHelper.m_StrmSrv.GetCCLineMsg.Count <= 0) {
          testInfo.UpdateTestResult(TestResult.NOT_EXECUTED);
          testInfo.UpdateTestDesc("Could not capture messages. Please verify the test setup and try again", -1);
          return false;
        }

        PDSecTest subT1 = new PDSecTest("CAB_PHY_MSG_6", "", TestResult.INCONCLUSIVE_NEED_CHECK);
        PDSecTest subT2 = new PDSecTest("CAB_PHY_MSG_7", "", TestResult.INCONCLUSIVE_NEED_CHECK);
        PDSecTest subT3 = new PDSecTest("CAB_PHY_MSG_8", "", TestResult.INCONCLUSIVE_NEED_CHECK);
        PDSecTest subT4 = new PDSecTest("CAB_PHY_MSG_9", "", TestResult.INCONCLUSIVE_NEED_CHECK);
        PDSecTest subT5 = new PDSecTest("CAB_PHY_MSG_10", "", TestResult.INCONCLUSIVE_NEED_CHECK);
        PDSecTest subT6 = new PDSecTest("CAB_PHY_MSG_11", "", TestResult.INCONCLUSIVE_NEED_CHECK);
        // The indices follow the transmit order of each type. The four VDMs are indices 0 to 3:
        // index 0 must be answered with an ACK, and indices 1 to 3 are checked for GoodCRC. The
        // two GoodCRC transmits are indices 0 and 1.
        VerifyMsgResponse_CABLE(m_msgList, MsgType.VDM, SOP_TYPE.SOP_PRIME, SelectStatus.COMMAND_RESPONDED, subT1, 0, VDM_CMD_Type.RESP_ACK);
        VerifyGoodCRCResponse_CABLE(m_msgList, MsgType.VDM, SOP_TYPE.SOP_PRIME, Status.CHECK_OK, subT2, 1);
        VerifyGoodCRCResponse_CABLE(m_msgList, MsgType.VDM, SOP_TYPE.SOP_PRIME, Status.CHECK_OK, subT3, 2);
        VerifyGoodCRCResponse_CABLE(m_msgList, MsgType.GOOD_CRC, SOP_TYPE.SOP_PRIME, Status.CHECK_OK, subT4, 0);
        VerifyGoodCRCResponse_CABLE(m_msgList, MsgType.GOOD_CRC, SOP_TYPE.SOP_PRIME, Status.CHECK_OK, subT5, 1);
        VerifyGoodCRCResponse_CABLE(m_msgList, MsgType.VDM, SOP_TYPE.SOP_PRIME, Status.CHECK_OK, subT6, 3);

        // As in the BIST sub-test, the parent result receives all six check results in order.
        testInfo.UpdateTestResult(subT1.GetTestResult());
        testInfo.UpdateTestResult(subT2.GetTestResult());
        testInfo.UpdateTestResult(subT3.GetTestResult());
        testInfo.UpdateTestResult(subT4.GetTestResult());
        testInfo.UpdateTestResult(subT5.GetTestResult());
        testInfo.UpdateTestResult(subT6.GetTestResult());


        testInfo.AddSecTest(subT1, true);
        testInfo.AddSecTest(subT2, true);
        testInfo.AddSecTest(subT3, true);
        testInfo.AddSecTest(subT4, true);
        testInfo.AddSecTest(subT5, true);
        testInfo.AddSecTest(subT6, true);

        // only for passive cable...not remote source.....probably somewhere else it's expected to be V-CONN off
        if (!m_ExtVconnEn) {
          // The 50 ms pauses separate V-CONN off from the terminate step. As above, both steps run
          // only when m_ExtVconnEn is false.
          objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.TXCD_VCONN_OFF_PASSIVE);
          System.Threading.Thread.Sleep(50);
          objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.TXCD_TERMINATE_VCONN_PASSIVE);
          System.Threading.Thread.Sleep(50);
        }
        // The cable is detached only on this success path. An early return or an exception leaves
        // it attached for the caller, which reattaches before the next sub-test.
        CableTesterModeSimulate_Detach();
      }
      catch (Exception) {
        // The exception is dropped without logging, and only the false return shows that it
        // happened.
        ret = false;
      }
      return ret;
    }

    #endregion

  }//class
}//namespace
