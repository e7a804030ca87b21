/*
 * Runs USB PD structured VDM test steps against a DUT through a tester controller: it loads groups
 * of VDM messages into the tester, switches the controller into a receive mode, and grades the
 * DUT's replies into sub-results. TD_PD_VDMD_E4_Applicability first sets up a PD contract, then
 * calls Config_TD_PD_VDMD_E4 to send five initiator messages, then calls
 * Validate_TD_PD_VDMD_E4_Applicability once per command, adding one PDTestResult each time.
 * ExecuteConsistencyTests walks the shared ModuleHelper.TestCaseList and runs the selected
 * TD_PD_VNDI tests in list order, with E4 SOP handling kept to a later pass. Exceptions in the
 * main bodies are caught and written to the debug logger instead of reaching callers.
 */
namespace USB_PDModule
{
    using System;
    using System.Collections.Generic;
    using System.Timers;
    using AppFrameWork;
    using CalibLibrary;
    using LSADC_Channel = AppFrameWork.LSADC_Channel;
    using SelvaDex;
    using BeltaRex;
    using TestCaseHelper;

    public partial class DeterministicTestEngine
    {
        /// <summary>
        /// Configure The controlller for Receiving Different VDM_E4 Messages for one VDM C1 Message
        /// </summary>
        public void Config_TD_PD_VDMD_E4()
        {
            // Communication stays off while the group is built and is turned back on just before
            // the group and controller mode are sent to the tester.
            objTester.IsTesterCommEn = false;
            try
            {
                // The five entries below share the same construction arguments, header value and
                // 200 TxTimer; only the single payload word differs, so they are added to msgList
                // in the order they are built.
                var msgGrp = new FwMsgGrp();
                msgGrp.cfgType = FwMsgCfgType.DefaultMessages;
                var SopType = SOP_TYPE.SOP;

                var CmdConfig = new FwMsgCfg(true, false, SopType, false);
                CmdConfig.TxTimer = 200;
                CmdConfig.UpdateHeader(0x104F, 1, 1, false);
                CmdConfig.UpdatePayload(new List<UInt32>() { 0xFF008001 });

                msgGrp.msgList.Add(CmdConfig);

                CmdConfig = new FwMsgCfg(true, false, SopType, false);
                CmdConfig.TxTimer = 200;
                CmdConfig.UpdateHeader(0x104F, 1, 1, false);
                CmdConfig.UpdatePayload(new List<UInt32>() { 0xFF008002 });
                msgGrp.msgList.Add(CmdConfig);

                CmdConfig = new FwMsgCfg(true, false, SopType, false);
                CmdConfig.TxTimer = 200;
                CmdConfig.UpdateHeader(0x104F, 1, 1, false);
                CmdConfig.UpdatePayload(new List<UInt32>() { 0xFF018003 });
                msgGrp.msgList.Add(CmdConfig);

                CmdConfig = new FwMsgCfg(true, false, SopType, false);
                CmdConfig.TxTimer = 200;
                CmdConfig.UpdateHeader(0x104F, 1, 1, false);
                CmdConfig.UpdatePayload(new List<UInt32>() { 0xFF018004 });
                msgGrp.msgList.Add(CmdConfig);

                CmdConfig = new FwMsgCfg(true, false, SopType, false);
                CmdConfig.TxTimer = 200;
                CmdConfig.UpdateHeader(0x104F, 1, 1, false);
                CmdConfig.UpdatePayload(new List<UInt32>() { 0xFF018005 });
                msgGrp.msgList.Add(CmdConfig);

                // The group is loaded before the receive mode is selected, and packets are read
                // only after both are in place.
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(msgGrp, FwMsgGroupCategory.Default);
                // This mode replaces the AutoRespondRandtomGoodCRC_RxVDM_E4 mode that
                // TD_PD_VDMD_E4_Applicability sets just before calling this method, so this is the
                // mode in effect while packets are read.
                objTester.SetControllerConfiguration(ControllerConfigEnum.CFG_VIP_802_TxVDM_RespondSingleNAK_RxVDM_E4);
                // Reading packets is the last step; the validation that follows works on the
                // message list taken from the stream server.
                Read_All_Packets_Dynamic_Delay(360, 30);
            }
            catch (Exception ex)
            {
                // A failure is only logged; the caller gets no signal and goes on to validate
                // whatever was captured.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXTENDED, "DeterministicTestEngine->Config_TD_PD_VDMD_E4() " + ex);
            }
        }
        /// <summary>
        /// Validates the Applicability of the Test.
        /// </summary>
        /// <returns>Returns True or False</returns>
        public bool Validate_TD_PD_VDMD_E4_Applicability(PDTestResult sectest, VDM_CMD_Type vdmCmdTy, VDM_CMD vdmCmd)
        {
            // Stat is never changed, so the method returns false on every path; the grading is
            // carried only in sectest.
            var Stat = false;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NORMAL, "#VDM_E4: Start of Validate_TD_PD_VDMD_E4_Applicability");

            try
            {
                bool testSkip = false;
                // The list is read from the stream server on each call instead of being passed in
                // by the caller.
                List<PDMessage> pdMessages = objTstrComm.m_StrmSrv.GetCCLineMsg;
                int cnt;
                PDMessage UsbdidRes;
                PDMessage pdGdCrc, resVDM;
                ValidateMsgSeq validMsg;
                // The descriptor holds the command under test, its command type, the SOP type and
                // DISCOVER_IDENTITY; the same descriptor is used again below to match the DUT's
                // reply.
                validMsg = new ValidateMsgSeq(vdmCmd, vdmCmdTy, true, 0, SOP_TYPE.SOP, 0, MsgType.DISCOVER_IDENTITY);
                UsbdidRes = objHelperclass.Get_VDM_Message(pdMessages, validMsg, SOP_TYPE.SOP, null, 0);
                // A null here means the tester's own request was not found, which is graded
                // TESTER_DUT_COMM_ERROR rather than counted against the DUT.
                if (UsbdidRes != null)
                {
                    sectest.MapPacketDetails(UsbdidRes, sectest);
                    // The GoodCRC is looked up by the request's message type, index and tester
                    // flag, so it is tied to this one request.
                    pdGdCrc = objHelperclass.VerifyGoodCRCresponse(pdMessages, UsbdidRes.msgType, UsbdidRes.MsgInd, UsbdidRes.IsTesterMsg, out cnt, out testSkip);
                    // A missing GoodCRC is graded FAIL: a DUT that ignores the request entirely
                    // is not accepted.
                    if (pdGdCrc != null)
                    {
                        sectest.MapPacketDetails(pdGdCrc, sectest);
                        // The reply search is anchored at the GoodCRC's index, so it is tied to
                        // traffic around that acknowledgement instead of any earlier reply in the
                        // list.
                        resVDM = objHelperclass.GetPDMsgResponseFromList(pdMessages, pdGdCrc.MsgInd, validMsg, out cnt, true);
                        // A missing reply after a good GoodCRC is graded NON_BRIVATRA, not FAIL;
                        // only the missing GoodCRC fails the step.
                        if (resVDM != null)
                        {
                            sectest.MapPacketDetails(resVDM, sectest);
                            // ACK passes, a Reserved command type is NON_BRIVATRA, and any other reply
                            // passes only when its message type has no enum description.
                            if (resVDM.vdmCmdType == VDM_CMD_Type.ACK)
                            {
                                sectest.UpdateTestResult(TestResult.PASS);
                                sectest.UpdateTestDesc("DUT responded with ack for " + vdmCmd.DeclaredName());
                            }
                            else if (resVDM.vdmCmdType == VDM_CMD_Type.Reserved)
                                sectest.UpdateTestResult(TestResult.NON_BRIVATRA);
                            else
                            {
                                // The check uses msgType, not vdmCmdType; a null and an empty
                                // description both lead to PASS.
                                if (!string.IsNullOrEmpty(EnumHelper.GetEnumDescription(resVDM.msgType)))
                                    sectest.UpdateTestResult(TestResult.NON_BRIVATRA);
                                else
                                {
                                    sectest.UpdateTestResult(TestResult.PASS);
                                    // The description names the actual reply type, so this pass
                                    // can be told apart from an ACK pass in the report.
                                    sectest.UpdateTestDesc(string.Format("DUT responds with {0} for {1}", resVDM.msgType.DeclaredName(), vdmCmd.DeclaredName()));
                                }

                            }
                        }
                        else
                            sectest.UpdateTestResult(TestResult.NON_BRIVATRA);

                    }
                    else
                    {
                        sectest.UpdateTestResult(TestResult.FAIL);
                        sectest.UpdateTestDesc("DUT failed to send GoodCRC for " + vdmCmd.DeclaredName());
                    }
                }
                else
                {
                    sectest.UpdateTestResult(TestResult.TESTER_DUT_COMM_ERROR);
                    sectest.UpdateTestDesc("Tester failed to send " + vdmCmd.DeclaredName());
                }
            }
            catch (Exception ex)
            {
                // After an exception sectest keeps whatever result was set before it, and the
                // caller still adds it to the test object.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXTENDED, "DeterministicTestEngine->Validate_TD_PD_VDMD_E4_Applicability() " + ex);
            }

            return Stat;
        }

        /// <summary>
        /// Initiates the test which will validate whether the DUT sends the response if the Content structure of the 
        /// Structed VDM message is abnormal in PD3.0
        /// </summary>
        /// <param name="testObj">The TestcaseDetails object which provides all the details of the test.</param>
        /// <returns>Returns True or False</returns>
        public bool TD_PD_VDMD_E4_Applicability(TestCaseDetails testObj)
        {
            // stat stays false on every path, including a full run, so callers cannot use the
            // return value to tell success from failure.
            var stat = false;
            try
            {
                int testDuration = iPDCDelay;
                List<LSADC_Channel> measureChna = new List<LSADC_Channel>();
                // The contract uses an undefined controller configuration, the current Rp value, a
                // DISCOVER_IDENTITY Configure_PDC and iPDCDelay as its duration; the measurement
                // channel list is passed empty.
                ReturnStatus retStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.CFG_UNDEFINED, m_RpValue, null, new Configure_PDC(MsgType.DISCOVER_IDENTITY), testObj.DisplayName, false, measureChna, true, testDuration);
                // On failure the contract's own result and error text are copied into the test
                // result and the service is stopped here, so this return skips the controller
                // reset at the end of the method.
                if (!retStatus.Status)
                {

                    testObj.TestResultObject.UpdateTestResult(retStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(retStatus.GetError());
                    objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }
                objTester.IsTesterCommEn = true;
                // Config_TD_PD_VDMD_E4 overrides this with the RespondSingleNAK_RxVDM_E4 mode
                // after loading its message group.
                objTester.SetControllerConfiguration(ControllerConfigEnum.CFG_VIP_802_TxVDM_AutoRespondRandtomGoodCRC_RxVDM_E4);
                Config_TD_PD_VDMD_E4();
                var PDMessages = objTstrComm.m_StrmSrv.GetCCLineMsg;
                PDTestResult sectest = null;
                // The order of this list sets the index passed to each PDTestResult and the order
                // the sub-results are added to testObj.
                List<VDM_CMD> VDM_Cmd = new List<VDM_CMD>();
                VDM_Cmd.Add(VDM_CMD.DISCOVER_IDENTITY);
                VDM_Cmd.Add(VDM_CMD.DISCOVER_SVIDS);
                VDM_Cmd.Add(VDM_CMD.DISCOVER_MODE);
                VDM_Cmd.Add(VDM_CMD.ENTER_MODE);
                VDM_Cmd.Add(VDM_CMD.EXIT_MODE);

                // The bound of 5 is fixed and must match the number of commands added above; a
                // sixth command would not be validated, and a shorter list would throw inside the
                // loop, which the catch below ends.
                for (int i = 0; i < 5; i++){
                    sectest = new PDTestResult(VDM_Cmd[i].DeclaredName(), i);
                    // The boolean result is ignored; the sub-result is added regardless, since
                    // Validate_TD_PD_VDMD_E4_Applicability catches its own exceptions.
                    Validate_TD_PD_VDMD_E4_Applicability(sectest, VDM_CMD_Type.InitiatorCmd, VDM_Cmd[i]);
                    testObj.TestResultObject.AddTest(sectest);
                }

            }
            catch (Exception ex)
            {
                stat = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXTENDED, "DeterministicTestEngine->TD_PD_VDMD_E4_Applicability() " + ex);
            }
            // This cleanup runs after a full loop and after a caught exception alike: the
            // controller returns to the AutoRespondRandtomGoodCRC mode without the E4 receive part
            // and the service is stopped.
            objTester.IsTesterCommEn = true;
            objTester.SetControllerConfiguration(ControllerConfigEnum.CFG_VIP_802_TxVDM_AutoRespondRandtomGoodCRC);
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

            return stat;
        }

        /// <summary>
        /// This Method Excutes the Deterministic TestCases
        /// </summary>
        /// <returns></returns>
        public bool ExecuteConsistencyTests()
        {
            // Stat is never set to true, so the method returns false; each test's outcome is kept
            // in its own TestCaseDetails.
            var Stat = false;
            try
            {
                List<ConfigTestSelection> ConsistancyTestCountList = null;
                // The out list is created before its scan can throw, so it is not null here; Count
                // is above zero when at least one selected test is one of the eleven VNDI cases,
                // E4 included.
                Get_Deterministic_ConsistencyTestcasesCount(out  ConsistancyTestCountList);
                if (ConsistancyTestCountList.Count > 0)
                {
                    // The controller mode is set once before the batch; nothing here restores it
                    // between tests.
                    objTester.SetControllerConfiguration(ControllerConfigEnum.CFG_VIP_802_TxVDM_AutoRespondMltplGoodCRC_RxVDM);
                    // Tests run in TestCaseList order, not in the order of the count list; each
                    // run is bracketed by start and end DebugLogging calls stamped with the local
                    // time.
                    for (int j = 0; j < ModuleHelper.TestCaseList.Count; j++)
                    {
                        TestCaseDetails _test = ModuleHelper.TestCaseList[j];
                        if (_test.IsSelected)
                        {
                            if (_test.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.TD_PD_VNDI_E1_VDM_Identity)
                            {
                                objTstrComm.DebugLogging(_test.DisplayName, true, DateTime.Now.ToLongTimeString(), _test);
                                TD_PD_VNDI_E1_VDM_Identity(_test);
                                objTstrComm.DebugLogging(_test.DisplayName, false, DateTime.Now.ToLongTimeString(), _test);
                            }
                            if (_test.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.TD_PD_VNDI_E2_VDM_SVIDs)
                            {
                                objTstrComm.DebugLogging(_test.DisplayName, true, DateTime.Now.ToLongTimeString(), _test);
                                TD_PD_VNDI_E2_VDM_SVIDs(_test);
                                objTstrComm.DebugLogging(_test.DisplayName, false, DateTime.Now.ToLongTimeString(), _test);
                            }
                            if (_test.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.TD_PD_VNDI_E3_VDM_Modes)
                            {
                                objTstrComm.DebugLogging(_test.DisplayName, true, DateTime.Now.ToLongTimeString(), _test);
                                TD_PD_VNDI_E3_VDM_Modes(_test);
                                objTstrComm.DebugLogging(_test.DisplayName, false, DateTime.Now.ToLongTimeString(), _test);
                            }
                            if (_test.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.TD_PD_VNDI_E5_Source_Capabilities)
                            {
                                objTstrComm.DebugLogging(_test.DisplayName, true, DateTime.Now.ToLongTimeString(), _test);
                                TD_PD_VNDI_E5_Source_Capabilities(_test);
                                objTstrComm.DebugLogging(_test.DisplayName, false, DateTime.Now.ToLongTimeString(), _test);
                            }
                            if (_test.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.TD_PD_VNDI_E6_Sink_Capabilities)
                            {
                                objTstrComm.DebugLogging(_test.DisplayName, true, DateTime.Now.ToLongTimeString(), _test);
                                TD_PD_VNDI_E6_Sink_Capabilities(_test);
                                objTstrComm.DebugLogging(_test.DisplayName, false, DateTime.Now.ToLongTimeString(), _test);
                            }
                            if (_test.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.TD_PD_VNDI_E7_Dual_Role_Devices_Accepts_PR_Swap_as_Source)
                            {
                                objTstrComm.DebugLogging(_test.DisplayName, true, DateTime.Now.ToLongTimeString(), _test);
                                TD_PD_VNDI_E7_Dual_Role_Devices_Accepts_PR_Swap_as_Source(_test);
                                objTstrComm.DebugLogging(_test.DisplayName, false, DateTime.Now.ToLongTimeString(), _test);
                            }
                            if (_test.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.TD_PD_VNDI_E8_Dual_Role_Devices_Accepts_PR_Swap_as_Sink)
                            {
                                objTstrComm.DebugLogging(_test.DisplayName, true, DateTime.Now.ToLongTimeString(), _test);
                                TD_PD_VNDI_E8_Dual_Role_Devices_Accepts_PR_Swap_as_Sink(_test);
                                objTstrComm.DebugLogging(_test.DisplayName, false, DateTime.Now.ToLongTimeString(), _test);
                            }
                            if (_test.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.TD_PD_VNDI_E9_Dual_Role_Devices_Requests_PR_Swap_as_Source)
                            {
                                objTstrComm.DebugLogging(_test.DisplayName, true, DateTime.Now.ToLongTimeString(), _test);
                                TD_PD_VNDI_E9_Dual_Role_Devices_Requests_PR_Swap_as_Source(_test);
                                objTstrComm.DebugLogging(_test.DisplayName, false, DateTime.Now.ToLongTimeString(), _test);
                            }
                            if (_test.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.TD_PD_VNDI_E10_Dual_Role_Devices_Requests_PR_Swap_as_Sink)
                            {
                                objTstrComm.DebugLogging(_test.DisplayName, true, DateTime.Now.ToLongTimeString(), _test);
                                TD_PD_VNDI_E10_Dual_Role_Devices_Requests_PR_Swap_as_Sink(_test);
                                objTstrComm.DebugLogging(_test.DisplayName, false, DateTime.Now.ToLongTimeString(), _test);
                            }
                            if (_test.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.TD_PD_VNDI_E11_DisplayPort_Alt_Mode_Modes)
                            {
                                objTstrComm.DebugLogging(_test.DisplayName, true, DateTime.Now.ToLongTimeString(), _test);
                                TD_PD_VNDI_E11_DisplayPort_Alt_Mode_Modes(_test);
                                objTstrComm.DebugLogging(_test.DisplayName, false, DateTime.Now.ToLongTimeString(), _test);
                            }
                        }
                    }
                }
                // E4 SOP handling is kept to this separate pass so it runs only after every other
                // selected consistency test; because selecting E4 also makes the count above
                // nonzero, the controller mode is set before it runs.
                for (int j=0; j < ModuleHelper.TestCaseList.Count;j++)
                {
                    TestCaseDetails _test = ModuleHelper.TestCaseList[j];
                    if (_test.IsSelected)
                    {
                        if (_test.IsSelected)
                        {
                            if (_test.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.TD_PD_VNDI_E4_SOP_Handling)
                            {
                                objTstrComm.DebugLogging(_test.DisplayName, true, DateTime.Now.ToLongTimeString(), _test);
                                TD_PD_VNDI_E4_SOP_Handling(_test);
                                objTstrComm.DebugLogging(_test.DisplayName, false, DateTime.Now.ToLongTimeString(), _test);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception that reaches here stops every remaining test in both passes, E4
                // included.
                Stat = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXTENDED, "DeterministicTestEngine->ExecuteConsistancyTests() " + ex);
            }
            return Stat;
        }
        /// <summary>
        /// This Method get the Consistancy selected Testcases list
        /// </summary>
        /// <param name="bSlctlst"></param>
        public void Get_Deterministic_ConsistencyTestcasesCount(out List<ConfigTestSelection> bSlctlst)
        {
            // The list is created before the try so the out parameter is assigned on every path,
            // including when the scan throws.
            bSlctlst = new List<ConfigTestSelection>();
            try
            {
                List<TestCaseDetails> lstTestDetails = ModuleHelper.TestCaseList;
                ConfigTestSelection seltc = null;
                for (int i = 0; i < lstTestDetails.Count; i++)
                {

                    // Unselected entries are skipped, so only tests chosen in TestCaseList can add
                    // an entry.
                    if (lstTestDetails[i].IsSelected)
                    {
                        if (lstTestDetails[i].TestCaseEnum == ComplianceTestEnum.TD_PD_VNDI_E1_VDM_Identity)                                                      //1 
                            seltc = new ConfigTestSelection(ComplianceTestEnum.TD_PD_VNDI_E1_VDM_Identity, true);
                        if (lstTestDetails[i].TestCaseEnum == ComplianceTestEnum.TD_PD_VNDI_E2_VDM_SVIDs)                                                         //2
                            seltc = new ConfigTestSelection(ComplianceTestEnum.TD_PD_VNDI_E2_VDM_SVIDs, true);
                        if (lstTestDetails[i].TestCaseEnum == ComplianceTestEnum.TD_PD_VNDI_E3_VDM_Modes)                                                        //3
                            seltc = new ConfigTestSelection(ComplianceTestEnum.TD_PD_VNDI_E3_VDM_Modes, true);
                        if (lstTestDetails[i].TestCaseEnum == ComplianceTestEnum.TD_PD_VNDI_E4_SOP_Handling)                                                    //4
                            seltc = new ConfigTestSelection(ComplianceTestEnum.TD_PD_VNDI_E4_SOP_Handling, true);
                        if (lstTestDetails[i].TestCaseEnum == ComplianceTestEnum.TD_PD_VNDI_E5_Source_Capabilities)                                              //5
                            seltc = new ConfigTestSelection(ComplianceTestEnum.TD_PD_VNDI_E5_Source_Capabilities, true);
                        if (lstTestDetails[i].TestCaseEnum == ComplianceTestEnum.TD_PD_VNDI_E6_Sink_Capabilities)                                                //6
                            seltc = new ConfigTestSelection(ComplianceTestEnum.TD_PD_VNDI_E6_Sink_Capabilities, true);
                        if (lstTestDetails[i].TestCaseEnum == ComplianceTestEnum.TD_PD_VNDI_E7_Dual_Role_Devices_Accepts_PR_Swap_as_Source)                      //7
                            seltc = new ConfigTestSelection(ComplianceTestEnum.TD_PD_VNDI_E7_Dual_Role_Devices_Accepts_PR_Swap_as_Source, true);
                        if (lstTestDetails[i].TestCaseEnum == ComplianceTestEnum.TD_PD_VNDI_E8_Dual_Role_Devices_Accepts_PR_Swap_as_Sink)                        //8
                            seltc = new ConfigTestSelection(ComplianceTestEnum.TD_PD_VNDI_E8_Dual_Role_Devices_Accepts_PR_Swap_as_Sink, true);
                        if (lstTestDetails[i].TestCaseEnum == ComplianceTestEnum.TD_PD_VNDI_E9_Dual_Role_Devices_Requests_PR_Swap_as_Source)                     //9
                            seltc = new ConfigTestSelection(ComplianceTestEnum.TD_PD_VNDI_E9_Dual_Role_Devices_Requests_PR_Swap_as_Source, true);
                        if (lstTestDetails[i].TestCaseEnum == ComplianceTestEnum.TD_PD_VNDI_E10_Dual_Role_Devices_Requests_PR_Swap_as_Sink)                     //10
                            seltc = new ConfigTestSelection(ComplianceTestEnum.TD_PD_VNDI_E10_Dual_Role_Devices_Requests_PR_Swap_as_Sink, true);
                        if (lstTestDetails[i].TestCaseEnum == ComplianceTestEnum.TD_PD_VNDI_E11_DisplayPort_Alt_Mode_Modes)                                      //11
                            seltc = new ConfigTestSelection(ComplianceTestEnum.TD_PD_VNDI_E11_DisplayPort_Alt_Mode_Modes, true); 

                        if (seltc != null)
                            bSlctlst.Add(seltc);
                    }
                }
            }
            catch (Exception ex)
            {
                // After an exception the entries already added stay in the list the caller
                // receives.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXTENDED, "ComplianceFactoryRev3-> Get_Deterministic_ConsistancyTestcasesCount()" + ex);
            }
        }
        /// <summary>
        /// Configure The controlller for Receiving Different VDM_E1 Messages
        /// </summary>
        public bool Config_TD_PD_VNDI_E1_VDM_Identity(SOP_TYPE soptype)
        {
            // stat is never set to true, so the method returns false whatever happens on the line.
            var stat = false;
            objTester.IsTesterCommEn = false;
            FwMsgGrp msgGrp = null;
            try
            {
                msgGrp = new FwMsgGrp();
                msgGrp.cfgType = FwMsgCfgType.DefaultMessages;
                // Unlike the E4 group, the second constructor argument is true here and the SOP
                // type comes from the caller instead of being fixed to SOP.
                var CmdConfig = new FwMsgCfg(true, true, soptype, false);
                CmdConfig.TxTimer = 200;
                CmdConfig.UpdateHeader(0x104F, 1, 1, false);
                CmdConfig.UpdatePayload(new List<UInt32>() { 0xFF008001 });
                // A single message is sent, built with the same header value, TxTimer and payload
                // word as the first entry of the E4 group.
                msgGrp.msgList.Add(CmdConfig);

                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(msgGrp, FwMsgGroupCategory.Default);
                // The same RespondSingleNAK_RxVDM_E4 mode used by the E4 configuration is selected
                // after the group is loaded.
                objTester.SetControllerConfiguration(ControllerConfigEnum.CFG_VIP_802_TxVDM_RespondSingleNAK_RxVDM_E4);

                // The wait is taken from the group's own GetTotalTime_TxRx, so adding messages to
                // the group changes how long this step waits.
                objTstrComm.WaitFor(msgGrp.GetTotalTime_TxRx());
                // The result of this check is not read, so the method goes on the same way whether
                // or not the expected change in message count was seen.
                objTstrComm.VerifyChangeInMsgCount(1, 30, 2);
            }
            catch (Exception ex)
            {
                stat = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXTENDED, "DeterministicTestEngine->TD_PD_VNDI_E1_VDM_Identity() " + ex);
            }
            return stat;
        }
    }
}
