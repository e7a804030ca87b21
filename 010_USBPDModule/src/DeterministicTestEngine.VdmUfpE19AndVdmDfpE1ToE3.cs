/*
 * Runs USB Power Delivery VDM deterministic tests: one UFP check of the VDM version in a Discover
 * Identity response, and DFP tests of Discover Identity response timing and of malformed fields.
 * Each test has the tester (objTester, objTstrComm) set up a PD contract. It then reads the
 * captured CC-line messages from objTstrComm.m_StrmSrv.GetCCLineMsg, finds VDM messages and
 * GoodCRC replies through objHelperclass, and writes its verdict and description into the test
 * case's TestResultObject. ExecuteVDM_DFPTests gates on the count of selected DFP cases, sets the
 * controller to Discover_Identity, then runs each selected case between two DebugLogging calls.
 * The Config_VDM_DFP_* methods build FwMsgGrp message groups with IsTesterCommEn set false, set it
 * back to true before returning, and return an empty group if building fails.
 */
using System;
using System.Collections.Generic;
using SelvaDex;
using AppFrameWork;
using TestCaseHelper;
using BeltaRex;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        #region Deterministic Test-Cases

        #region VDM  Rev3.0 VDM Version UFP Test-Cases 

        /// <summary>
        /// Runs the UFP exchange through Exe_TD_VDM_UFP_Test19, which reports through bResult
        /// whether it ran and returns a start index for the message search. It then validates the
        /// captured Discover Identity sequence and finds the response. The value of that response's
        /// DFP_UFP_Pwr element is compared with the VIF spec revision minus one.
        /// </summary>
        public bool TD_PD_VDMU_E19_Version(TestCaseDetails testObj)
        {
            bool result = false;
            // These flags are passed as the last two arguments of ValidatePDmsg_VDMmsgSeq; they
            // stay true for every UUT type except Query_58.
            bool bInterGap = true;
            bool bHardReset = true;
            SOP_TYPE sop = SOP_TYPE.SOP;
            try
            {
                List<PDMessage> lstPDmsg = objTstrComm.m_StrmSrv.GetCCLineMsg;
                // For a Query_58 UUT the exchange is looked for on SOP' instead of SOP, and both
                // validator flags are turned off.
                if (UUTtype == USBPDDeviceType.Query_58)
                {
                    sop = SOP_TYPE.SOP_P;
                    bInterGap = false;
                    bHardReset = false;
                }
                else
                {
                    sop = SOP_TYPE.SOP;
                }
                 
                // Responder descriptor (flag true) and initiator descriptor (flag false) for
                // Discover Identity on the chosen SOP type; both go to the sequence validator and
                // to Get_VDM_Message.
                ValidateMsgSeq lstSeqSinkAttach_VDM = new ValidateMsgSeq(VDM_CMD.Discover_Identity, VDM_CMD_Type.Responder, true, 0, sop, 0, MsgType.Discover_Identity);
                ValidateMsgSeq lstSeqSinkAttach_NoVDM = new ValidateMsgSeq(VDM_CMD.Discover_Identity, VDM_CMD_Type.Initiator, false, 0, sop, 0, MsgType.Discover_Identity);
                bool bResult = false;
                // The returned iPRev is the index from which Get_VDM_Message starts its search
                // below; bResult is set through the ref argument.
                int iPRev = Exe_TD_VDM_UFP_Test19(testObj, ref bResult);
                
                if (bResult)
                {
                    // If the exchange did not run or the sequence does not validate, no verdict is
                    // written here, and whatever the validator recorded in the result object
                    // stands.
                    if (objHelperclass.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, lstPDmsg, lstSeqSinkAttach_VDM, lstSeqSinkAttach_NoVDM, true, bInterGap, bHardReset))
                    {
                        PDMessage pdResp = objHelperclass.Get_VDM_Message(lstPDmsg, lstSeqSinkAttach_NoVDM, sop, lstSeqSinkAttach_VDM, iPRev);
                        if (pdResp != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(pdResp, testObj.TestResultObject);

                            if (ModuleHelper.IsVIFLoaded)
                            {
                                // Reads the supported spec revision from the VIF static port
                                // element; the nullable result is empty when the VIF has no value.
                                SpecRevision? specRev = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.USBPD_SpecRevSupport);
                                int iSpecRev = -1;
                                if (specRev.HasValue)
                                {
                                    // Turns the enum value into the highest allowed version
                                    // number; for example an enum value of 3 gives 2. With no
                                    // value, iSpecRev stays -1, so any non-negative sent value
                                    // fails the comparison below.
                                    iSpecRev = (int)specRev - 1;

                                }
                                // Only the first entry of the response's PdoList is examined; an
                                // empty list throws and ends in the catch block without a verdict.
                                PDOData pSrc = pdResp.PdoList[0];
                                PDOElement pSrcElmt = pSrc.GetPDOElement(PDOEnum.DFP_UFP_Pwr, "");
                                // Passes when the sent value is at or below the expected one. Sent
                                // 1 with expected 2 passes; sent 2 with expected 1 fails, with the
                                // description "[Sent:2 - Expected:1]".
                                if (pSrcElmt.ParamValue <= iSpecRev)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                    testObj.TestResultObject.UpdateTestDesc("VDM version mismatch, [Sent:" + pSrcElmt.ParamValue.ToString() + " - Expected:" + iSpecRev.ToString() + "]", -1, false);
                                }
                            }
                            else
                            {
                                // Without a loaded VIF there is no reference value, so the result
                                // is Incomplete rather than Failed.
                                testObj.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                                testObj.TestResultObject.UpdateTestDesc("VIF file is not loaded. Load the VIF and run the test case");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Crash, "DeterministicTestEngine->TD_PD_VDMU_E19_Version() " + ex.ToString());
            }
            // These three calls run after both the normal and the exception path: stop the stream
            // service, re-enable tester communication, and restore the VDM revision number held in
            // m_VDMRevNumber_Deter.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            objTester.IsTesterCommEn = true;
            objTester.SetVDMRevNum(objTstrComm.m_VDMRevNumber_Deter);
            return result;
        }
        #endregion VDM  Rev3.0 VDM Version UFP Test-Cases

        #region Rev3.0 VDM DFP Deterministic Test-Cases

        #region VDM Rev3.0 DFP Validations

        /// <summary>
        /// To Execute All Rev3.0 VDM DFP Deterministic Test-Cases.
        /// </summary>
        public bool ExecuteVDM_DFPTests()
        {
            bool bResult = false;
            try
            {
                List<ConfigTestSelection> lstCfgSlct = null;

                // The list is used only as a gate; if no DFP case is selected, the controller is
                // not reconfigured and no test runs.
                Get_Deterministic_VDM_DFPTestsCasesCount(out lstCfgSlct);
                if (lstCfgSlct.Count > 0)
                {
                    // Sets the Discover_Identity controller configuration once, before any of the
                    // DFP cases run.
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Discover_Identity);
                    // Walks the full ModuleHelper.TestCaseList rather than the counted list, so
                    // cases run in test-list order.
                    for (int itr = 0; itr < ModuleHelper.TestCaseList.Count; itr++)
                    {
                        TestCaseDetails testObj = ModuleHelper.TestCaseList[itr];
                        if (testObj.IsSelected)
                        {
                            // Each check is an independent if, but a case has one TestCaseEnum, so
                            // at most one branch runs per case. Each branch logs its start (true)
                            // and end (false) with the local time.
                            if (testObj.TestCaseEnum == ComplianceTestEnum.tVDMSenderResponse_Deadline_Discover_Identity)
                            {
                                objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                TD_PD_VDMD_E1_tVDMSenderResponse_Deadline_Discover_Identity(testObj);
                                objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            if (testObj.TestCaseEnum == ComplianceTestEnum.tVDMSenderResponse_Timeout_Discover_Identity)
                            {
                                objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                TD_PD_VDMD_E2_tVDMSenderResponse_Timeout_Discover_Identity(testObj);
                                objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            if (testObj.TestCaseEnum == ComplianceTestEnum.Incorrect_Fields_Discover_Identity)
                            {
                                objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                TD_PD_VDMD_E3_Incorrect_Fields_Discover_Identity(testObj);
                                objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }

                            // The applicability case E4 is dispatched here like the E1 to E3
                            // cases.
                            if (testObj.TestCaseEnum == ComplianceTestEnum.Invalid_VDM_DFP_Applicability)
                            {
                                objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                TD_PD_VDMD_E4_Applicability(testObj);
                                objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Crash, "DeterministicTestEngine->ExecuteVDM_DFPTests() " + ex.ToString());
            }
            return bResult;
        }

        /// <summary>
        /// To check how many Rev3.0 VDM DFP Deterministic Test-Cases Planned to Run.
        /// </summary>
        /// <param name="bSlctlst">Out by Test-Cases List </param>
        public void Get_Deterministic_VDM_DFPTestsCasesCount(out List<ConfigTestSelection> bSlctlst)
        {
            // The list is created before the try block, so the out parameter is non-null even if
            // the scan throws, and the caller can read Count.
            bSlctlst = new List<ConfigTestSelection>();
            try
            {
                List<TestCaseDetails> lstTestCases = ModuleHelper.TestCaseList;
                ConfigTestSelection cts = null;
                for (int iTestItr = 0; iTestItr < lstTestCases.Count; iTestItr++)
                {
                    if (lstTestCases[iTestItr].IsSelected)
                    {
                        // cts is reset for every selected case, so a case whose enum is not one of
                        // the four DFP cases adds nothing.
                        cts = null;
                        if (lstTestCases[iTestItr].TestCaseEnum == ComplianceTestEnum.tVDMSenderResponse_Deadline_Discover_Identity)
                            cts = new ConfigTestSelection(ComplianceTestEnum.tVDMSenderResponse_Deadline_Discover_Identity, true);
                        if (lstTestCases[iTestItr].TestCaseEnum == ComplianceTestEnum.tVDMSenderResponse_Timeout_Discover_Identity)
                            cts = new ConfigTestSelection(ComplianceTestEnum.tVDMSenderResponse_Timeout_Discover_Identity, true);
                        if (lstTestCases[iTestItr].TestCaseEnum == ComplianceTestEnum.Incorrect_Fields_Discover_Identity)
                            cts = new ConfigTestSelection(ComplianceTestEnum.Incorrect_Fields_Discover_Identity, true);


                        if (lstTestCases[iTestItr].TestCaseEnum == ComplianceTestEnum.Invalid_VDM_DFP_Applicability)
                            cts = new ConfigTestSelection(ComplianceTestEnum.Invalid_VDM_DFP_Applicability, true);

                        // Only matching selected cases are added, one entry per case, in list
                        // order.
                        if (cts != null)
                            bSlctlst.Add(cts);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Crash, "ComplianceFactoryRev3-> Get_Deterministic_VDM_DFPTestsCasesCount()" + ex.ToString());
            }
        }


        /// <summary>
        /// Configuration for the Rev 3.0 DFP E1 VDM Test-Cases.
        /// </summary>
        /// <returns>FwMsgGrp will be return to configure the PD Controller.</returns>
        public FwMsgGrp Config_VDM_DFP_E1()
        {
            FwMsgGrp myGrp = new FwMsgGrp();
            try
            {
                // Tester communication is disabled while the group is assembled and enabled again
                // just before ConfigGroupMsgs pushes it.
                objTester.IsTesterCommEn = false;
                // ConfigThenTxRx marks the group to be configured first and then transmitted and
                // received.
                myGrp.cfgType = FwMsgCfgType.ConfigThenTxRx;
                // The group starts with a non-PD Send_GoodCRC step, argument 500.
                myGrp.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.Send_GoodCRC, 500));

                // Sets the Discover Identity delay to 22 before m_databuffer_PDC is copied into
                // the message below.
                objTester.Config_VDM_Delay(VDM_CMD.Discover_Identity, 22);
                FwMsgCfg fMsg = new FwMsgCfg(true, true, SOP_TYPE.SOP, true); // TxRxPDMsg 

                // The PD message header and payload are taken from the tester's m_databuffer_PDC
                // buffer as it stands at this point.
                fMsg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                myGrp.msgList.Add(fMsg);
                // A non-PD Backup_Settings step, argument 500, closes the group after the PD
                // message.
                myGrp.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.Backup_Settings, 500));
                objTester.IsTesterCommEn = true;
                // The assembled group is sent to the tester under category VDM_Dpl1, and then the
                // tester is switched to Tester_Source.
                objTester.ConfigGroupMsgs(myGrp, FwMsgGroupCategory.VDM_Dpl1);
                objTester.SetControllerConfiguration(ControllerConfigEnum.Tester_Source);
                objTstrComm.VerifyChangeInMsgCount(2, 20, 2);
            }
            catch (Exception ex)
            {
                // On failure an empty group is returned instead of a partly built one.
                objTester.IsTesterCommEn = true;
                myGrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Crash, "DeterministicTestEngine->Config_VDM_DFP_E1() " + ex.ToString());
            }
            objTester.IsTesterCommEn = true;
            return myGrp;
        }


        /// <summary>
        /// VDM DFP E1 Deadline Test.
        /// To verify DUT  will be able to process the Discover Identify message 
        /// with VDMSenderResponse (30msec) Deadline time.
        /// </summary>
        /// <param name="testObj">Test-Cases</param>
        public bool TD_PD_VDMD_E1_tVDMSenderResponse_Deadline_Discover_Identity(TestCaseDetails testObj)
        {
            bool result = false;
            try
            {

                objTester.IsTesterCommEn = true;
                // Sets the PD 3.0 hard-reset/soft-reset controller configuration and tester sink
                // mode before the VDM delay is set.
                objTester.SetControllerConfiguration(ControllerConfigEnum.PDSpec30_HR_SR);
                objTester.ConfigureDpAltModeVDM_TesterSinkMode(true, true, true, true);
                // The tester's Discover Identity reply is delayed by one less than
                // tVDMSenderResponse_Min, so it answers before the minimum response limit.
                objTester.Config_VDM_Delay(VDM_CMD.Discover_Identity, PDSpecLimits.tVDMSenderResponse_Min - 1);

                int iOldItrNum = iPDCDelay;
                List<LSADC_Channel> listSummaryMeasurement = new List<LSADC_Channel>();
                // Sets up the PD contract with a Discover Identity configuration. On failure the
                // contract's result and error text are copied into the test result, and the method
                // returns early. That early return skips the Stop_Service call at the end, so the
                // service is stopped here.
                ReturnStatus PDCRetStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.NoControllerConfig, m_RpValue,
                null, new Configure_PDC(MsgType.Discover_Identity), testObj.DisplayName, false, listSummaryMeasurement,
                true, iOldItrNum, 10, false, false, true, false, false, true, true);
                if (!PDCRetStatus.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(PDCRetStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(PDCRetStatus.GetError(), -1, false);
                    objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }

                // The search for the Discover Identity message starts at captured message index 6.
                int PrvInd = 6;
                List<PDMessage> lstPDmsg = objTstrComm.m_StrmSrv.GetCCLineMsg;
                // obj1_VDM describes the responder side of Discover Identity and obj2_VDM the
                // initiator side, with flag true.
                ValidateMsgSeq obj1_VDM = new ValidateMsgSeq(VDM_CMD.Discover_Identity, VDM_CMD_Type.Responder);
                ValidateMsgSeq obj2_VDM = new ValidateMsgSeq(VDM_CMD.Discover_Identity, VDM_CMD_Type.Initiator, true);
                PDMessage pdResp = objHelperclass.Get_VDM_Message(lstPDmsg, obj1_VDM, SOP_TYPE.SOP, null, PrvInd);
                if (pdResp != null)
                {
                    testObj.TestResultObject.MapPacketDetails(pdResp, testObj.TestResultObject);
                    // The GoodCRC check runs only when the responder/initiator sequence validates;
                    // otherwise the validator's own result in the result object stands.
                    if (objHelperclass.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, lstPDmsg, obj1_VDM, obj2_VDM, true, false, false))
                    {
                        PDMessage msgGoodCRC = objHelperclass.VerifyVDMGoodCRCresponse(testObj.TestResultObject, lstPDmsg, VDM_CMD.Discover_Identity, VDM_CMD_Type.Initiator, SOP_TYPE.SOP, 0, true, true);
                        if (msgGoodCRC == null)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to respond GoodCRC for Discovery-ID Ack message", -1, false);
                        }
                        else
                        {
                            testObj.TestResultObject.MapPacketDetails(msgGoodCRC, testObj.TestResultObject);
                            testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                        }
                    }
                }
                else
                {
                    // If no Discover Identity message is found, the DUT never started the
                    // exchange; this is reported as Passed_With_Warning rather than Failed.
                    testObj.TestResultObject.UpdateTestResult(TestResult.Passed_With_Warning);
                    testObj.TestResultObject.UpdateTestDesc("DUT could not initiated Discovery-ID message", -1, false);
                }
                // Sets the initiator response delay back to 25000 on the normal path and again in
                // the catch block.
                objTester.ConfigureResponseDelay(MsgType.Discover_Identity, VDM_CMD.Discover_Identity, VDM_CMD_Type.Initiator, true, 25000);
            }
            catch (Exception ex)
            {
                objTester.ConfigureResponseDelay(MsgType.Discover_Identity, VDM_CMD.Discover_Identity, VDM_CMD_Type.Initiator, true, 25000);
                result = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Crash, "DeterministicTestEngine->TD_PD_VDMD_E1_tVDMSenderResponse_Deadline_Discover_Identity() " + ex.ToString());
            }
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return result;
        }


        /// <summary>
        /// Configuration for the Rev 3.0 DFP E2 VDM Test-Cases.
        /// </summary>
        /// <returns>FwMsgGrp will be return to configure the PD Controller.</returns>
        public FwMsgGrp Config_VDM_DFP_E2()
        {
            FwMsgGrp myGrp = new FwMsgGrp();
            try
            {
                objTester.IsTesterCommEn = false;
                // The first message is built with both leading flags false, unlike the E1 message.
                FwMsgCfg msg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);

                int iTimeout = 30000 + 1000; // 30msec for the PD3.0 spec ad 1000msec for the Analog capturing. 
                // The initiator response delay is set to 31000 before m_databuffer_PDC is copied
                // into the first message.
                objTester.ConfigureResponseDelay(MsgType.Discover_Identity, VDM_CMD.Discover_Identity, VDM_CMD_Type.Initiator, false, iTimeout);

                msg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                myGrp.msgList.Add(msg);
                // The second message carries a Discover Identity Ack built here with header values
                // 4175, 1, 1 and the five data objects below, in that order.
                FwMsgCfg fGID_Ack_VDM = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                fGID_Ack_VDM.UpdateHeader(4175, 1, 1, false);
                List<uint> origDO = new List<uint>();

                origDO.Add(0xFF008041);
                origDO.Add(0x58000000);
                origDO.Add(0x0);
                origDO.Add(0x10130029);
                origDO.Add(0x51000039);

                // UpdatePayload is given all five data objects as one list.
                fGID_Ack_VDM.UpdatePayload(origDO);

                // This group is only returned; unlike E1 and E3, it is not pushed to the tester
                // here.
                myGrp.msgList.Add(fGID_Ack_VDM);


            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                myGrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Crash, "DeterministicTestEngine->Config_VDM_DFP_E2() " + ex.ToString());
            }
            objTester.IsTesterCommEn = true;
            return myGrp;
        }


        /// <summary>
        /// VDM DFP E2 Timeout Test.
        /// To verify DUT  will be able to fail the Discover Identify message 
        /// which won't sent any response after VDMSenderResponse (30msec) Deadline time.
        /// </summary>
        /// <param name="testObj">Test-Cases</param>
        public bool TD_PD_VDMD_E2_tVDMSenderResponse_Timeout_Discover_Identity(TestCaseDetails testObj)
        {
            bool result = false;
            try
            {
                objTester.IsTesterCommEn = true;
                objTester.SetControllerConfiguration(ControllerConfigEnum.PDSpec30_HR_SR);
                objTester.ConfigureDpAltModeVDM_TesterSinkMode(true, true, true, true);
                // The tester's Discover Identity reply is delayed by 27.8 for this timeout case.
                objTester.Config_VDM_Delay(VDM_CMD.Discover_Identity, 27.8);

                int iOldItrNum = iPDCDelay;
                List<LSADC_Channel> listSummaryMeasurement = new List<LSADC_Channel>();
                ReturnStatus PDCRetStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.NoControllerConfig, m_RpValue,
                null, new Configure_PDC(MsgType.Discover_Identity), testObj.DisplayName, false, listSummaryMeasurement,
                true, iOldItrNum, 10, false, false, true, false, false, true, true);
                if (!PDCRetStatus.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(PDCRetStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(PDCRetStatus.GetError(), -1, false);
                    objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }

                // The search for the Discover Identity message starts at captured message index 6,
                // as in E1.
                int PrvInd = 6;
                List<PDMessage> lstPDmsg = objTstrComm.m_StrmSrv.GetCCLineMsg;
                ValidateMsgSeq obj1_VDM = new ValidateMsgSeq(VDM_CMD.Discover_Identity, VDM_CMD_Type.Responder);
                ValidateMsgSeq obj2_VDM = new ValidateMsgSeq(VDM_CMD.Discover_Identity, VDM_CMD_Type.Initiator, true);
                PDMessage pdResp = objHelperclass.Get_VDM_Message(lstPDmsg, obj1_VDM, SOP_TYPE.SOP, null, PrvInd);
                if (pdResp != null)
                {
                    testObj.TestResultObject.MapPacketDetails(pdResp, testObj.TestResultObject);

                    if (objHelperclass.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, lstPDmsg, obj1_VDM, obj2_VDM, true, false, false))
                    {
                        PDMessage msgGoodCRC = objHelperclass.VerifyVDMGoodCRCresponse(testObj.TestResultObject, lstPDmsg, VDM_CMD.Discover_Identity, VDM_CMD_Type.Initiator, SOP_TYPE.SOP, 0, true, true);

                        if (msgGoodCRC == null)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                            testObj.TestResultObject.UpdateTestDesc("DUT doesnot responded with GoodCRC for Discovery-ID Ack message", -1, false);
                        }
                        else
                        {
                            testObj.TestResultObject.MapPacketDetails(msgGoodCRC, testObj.TestResultObject);
                            testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                        }
                    }
                    else
                    {
                        // Runs only when sequence validation left the result Incomplete. It then
                        // looks at the next message after the found one to check whether the DUT
                        // started a new one too early.
                        if (testObj.TestResultObject.TestResult == TestResult.Incomplete)
                        {
                            PDMessage msgNextItr = null;
                            int iIndex = 0;
                            // The search starts just past the found message (MsgInd + 1); iIndex
                            // is -1 when nothing is found.
                            msgNextItr = objTstrComm.objHelper.GetPDMsgResponseFromList(lstPDmsg, pdResp.MsgInd + 1, obj1_VDM, out iIndex, false, true);

                            if ((msgNextItr != null) && (iIndex != -1))
                            {
                                // Hard and soft resets are not counted as an early re-initiation.
                                if ((msgNextItr.msgType != MsgType.Hard_Reset) && (msgNextItr.msgType != MsgType.Soft_Reset))
                                {
                                    // Converts the gap between the next message's start and the
                                    // found message's stop from seconds to milliseconds. For
                                    // example, a start of 1.025 and a stop of 1.000 give 25 ms,
                                    // which is under 30 and fails the test.
                                    double dTimediff = (msgNextItr.dStartTime - pdResp.dStopTime) * 1000;
                                    if (dTimediff < 30)
                                    {

                                        // The result is assigned directly rather than through
                                        // UpdateTestResult, overriding the Incomplete state.
                                        testObj.TestResultObject.TestResult = TestResult.Failed;
                                        testObj.TestResultObject.TestDesc = "DUT initiates " + msgNextItr.ToString() + " within tVDMSenderResponse";
                                    }

                                }
                            }


                        }


                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Passed_With_Warning);
                    testObj.TestResultObject.UpdateTestDesc("DUT could not initiated Discovery-ID message", -1, false);
                }
            }
            catch (Exception ex)
            {
                result = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Crash, "DeterministicTestEngine->TD_PD_VDMD_E2_tVDMSenderResponse_Timeout_Discover_Identity() " + ex.ToString());
            }
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return result;
        }


        /// <summary>
        /// Configuration for the Rev 3.0 DFP E3 VDM Test-Cases.
        /// </summary>
        /// <returns>FwMsgGrp will be return to configure the PD Controller.</returns>
        public FwMsgGrp Config_VDM_DFP_E3()
        {
            // In this method communication is disabled before the try block; it is enabled again
            // before ConfigGroupMsgs and once more at the end.
            objTester.IsTesterCommEn = false;
            FwMsgGrp myGrp = new FwMsgGrp();
            try
            {
                // Each entry in this list becomes one message in the group; with one entry, one
                // message is built.
                List<uint> err_DO_2 = new List<uint>();
                err_DO_2.Add(0xFF01E141);

                myGrp.cfgType = FwMsgCfgType.ConfigThenTxRx;
                for (int iItrCntddm = 0; iItrCntddm < err_DO_2.Count; iItrCntddm++)
                {

                    FwMsgCfg fMsg = new FwMsgCfg(true, false, SOP_TYPE.SOP, false);  //TxRxPDMsg 
                    // Same header values as the E2 Ack message: 4175, 1, 1, false.
                    fMsg.UpdateHeader(4175, 1, 1, false);
                    if ((iItrCntddm == 5) || (iItrCntddm == 6))
                        fMsg.UpdatePayload(new List<uint>() { 0xFF008141 });


                    // The payload is the one-element range at the loop index, so message i carries
                    // err_DO_2[i].
                    fMsg.UpdatePayload(err_DO_2.GetRange(iItrCntddm, 1));
                    // Each message is given a TxTimer of 1000; the group's total TxRx time below
                    // is used for the wait.
                    fMsg.TxTimer = 1000;
                    myGrp.msgList.Add(fMsg);
                }


                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(myGrp, FwMsgGroupCategory.VDM_Dpl1);
                objTester.SetControllerConfiguration(ControllerConfigEnum.Tester_Source);
                // Waits for the whole group's TxRx time, then checks for a change in captured
                // message count, so validation sees the tester's messages.
                objTstrComm.WaitFor(myGrp.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(1, 20, 2);
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                myGrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Crash, "DeterministicTestEngine->Config_VDM_DFP_E3() " + ex.ToString());
            }
            objTester.IsTesterCommEn = true;
            return myGrp;
        }


        /// <summary>
        /// validate the Rev 3.0 DFP E3 VDM Test-Cases.
        /// </summary>
        public void Validate_TD_PD_VDMD_E3_Incorrect_Fields_Discover_Identity(PDTestResult testObj, int iPrevInd, int iItr)
        {
            try
            {
                // iItr picks what is looked for: 0 looks for Discover SVIDs, 2 looks for a
                // responder message, and any other value keeps the Discover Identity initiator.
                int iVdm = 0;
                bool nks_nps = false;
                VDM_CMD cmdid = VDM_CMD.Discover_Identity;
                VDM_CMD_Type cmdType = VDM_CMD_Type.Initiator;
                if (iItr == 0) cmdid = VDM_CMD.Discover_SVIDS;
                if (iItr == 2) cmdType = VDM_CMD_Type.Responder;
                testObj.UpdateTestDesc("Start of iteration :" + iItr.ToString());
                // The descriptor uses MsgType.Not_SOP with flag true on SOP; the search starts at
                // iPrevInd, the capture count before the E3 group was sent.
                ValidateMsgSeq pdMsgFlg_VDM = new ValidateMsgSeq(cmdid, cmdType, true, 0, SOP_TYPE.SOP, 0, MsgType.Not_SOP);
                PDMessage pdResp = objHelperclass.Get_VDM_Message(objTstrComm.m_StrmSrv.GetCCLineMsg, pdMsgFlg_VDM, SOP_TYPE.SOP, null, iPrevInd);
                if (pdResp != null)
                {
                    testObj.MapPacketDetails(pdResp, testObj);
                    // iPrevInd moves to each message found, so the next search starts after it.
                    iPrevInd = pdResp.MsgInd;
                    // The reply is found through the overload keyed by the found message's
                    // command, command type, index and tester flag.
                    PDMessage pdMsgResp = objHelperclass.VerifyVDMGoodCRCresponse(objTstrComm.m_StrmSrv.GetCCLineMsg, pdResp.vdmCmd, pdResp.vdmCmdType, pdResp.MsgInd, pdResp.IsTesterMsg, out iVdm, out nks_nps);
                    if (pdMsgResp != null)
                    {
                        testObj.MapPacketDetails(pdMsgResp, testObj);
                        iPrevInd = pdMsgResp.MsgInd;
                        // A reply that is not GoodCRC fails the same way as no reply at all.
                        if (pdMsgResp.msgType == MsgType.Good_CRC)
                        {
                            // After GoodCRC, any later VDM is looked for from iPrevInd, the
                            // GoodCRC index; finding none passes the test.
                            pdMsgFlg_VDM = new ValidateMsgSeq(VDM_CMD.Not_Defined, false, 0, SOP_TYPE.SOP);
                            pdResp = objHelperclass.Get_VDM_Message(objTstrComm.m_StrmSrv.GetCCLineMsg, pdMsgFlg_VDM, SOP_TYPE.SOP, null, iPrevInd);
                            if (pdResp != null)
                            {

                                testObj.MapPacketDetails(pdResp, testObj);
                                iPrevInd = pdResp.MsgInd;
                                double dTimediff = 0;
                                // Multiplying by 1000 converts the start-minus-stop difference
                                // from seconds to ms before Validate_Time_Diff checks it against 100.
                                dTimediff = ((pdResp.dStartTime - pdMsgResp.dStopTime) * 1000);

                                // Example: a stop of 2.000 and a start of 2.050 give 50 ms, which
                                // Validate_Time_Diff checks against the limit of 100.
                                objTstrComm.Validate_Time_Diff(testObj, dTimediff, 100);
                            }
                            else
                                testObj.UpdateTestResult(TestResult.Passed);
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.Failed);
                            testObj.UpdateTestDesc("DUT failed to send Good CRC for Discover ID");
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Failed);
                        testObj.UpdateTestDesc("DUT failed to send Good CRC for Discover ID");
                    }
                }
                else
                {
                    // If the defective message is not found in the capture, the tester did not
                    // send it, so the result is Incomplete, not Failed.
                    testObj.UpdateTestResult(TestResult.Incomplete);
                    testObj.UpdateTestDesc("Tester failed to send Discover-Id Ack with defects");
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Crash, "DeterministicTestEngine->Validate_TD_PD_VDMD_E3_Incorrect_Fields_Discover_Identity() " + ex.ToString());
            }
        }

        /// <summary>
        /// Rev 3.0 DFP E3 Incorrect Field Test.
        /// To verify DUT will be able to process the Defected Discover Identify message.
        /// </summary>
        /// <param name="testObj">Test-Cases</param>
        public bool TD_PD_VDMD_E3_Incorrect_Fields_Discover_Identity(TestCaseDetails testObj)
        {
            bool result = false;
            try
            {
                int iOldItrNum = iPDCDelay;
                List<LSADC_Channel> listSummaryMeasurement = new List<LSADC_Channel>();
                // Uses the same PD contract setup and early-return handling as E1 and E2, but
                // without setting a controller configuration or VDM delay first.
                ReturnStatus PDCRetStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.NoControllerConfig, m_RpValue,
                null, new Configure_PDC(MsgType.Discover_Identity), testObj.DisplayName, false, listSummaryMeasurement,
                true, iOldItrNum, 10, false, false, true, false, false, true, true);
                if (!PDCRetStatus.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(PDCRetStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(PDCRetStatus.GetError(), -1, false);
                    objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }
                // The capture count taken after the contract is the start index for validation, so
                // only messages captured after the E3 group is sent are searched.
                int iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                // Config_VDM_DFP_E3 sends the defective group and waits for it to complete before
                // validation reads the capture.
                Config_VDM_DFP_E3();
                // The loop runs once with iItr 1, so validation looks for the Discover Identity
                // initiator message.
                for (int iItr = 1; iItr < 1 + 1; iItr++)
                    Validate_TD_PD_VDMD_E3_Incorrect_Fields_Discover_Identity(testObj.TestResultObject, iPrevInd, iItr);
            }
            catch (Exception ex)
            {
                result = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Crash, "DeterministicTestEngine->TD_PD_VDMD_E3_Incorrect_Fields_Discover_Identity() " + ex.ToString());
            }
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return result;
        }


          
        #endregion VDM DFP Test-Cases

        #endregion Rev3.0 VDM DFP Deterministic Test-Cases

        #endregion

    }
}
