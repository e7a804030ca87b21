/*
 * Runs a USB PD vendor-info check: does the unit under test answer Discover Identity requests on
 * each SOP type as its Vendor Info File (VIF) says? TD_PD_VNDI_E4_SOP_Handling needs a loaded VIF.
 * It builds one message group, then either sets up cable-tester mode or simulates a PD contract in
 * a data role chosen from UUTtype. It then disables BIST, loads the group, enables Tx/Rx and calls
 * Val_TD_PD_VNDI_E4 to check the captured CC-line traffic. A UFPCon unit gets a second contract in
 * the opposite role and a second check. Config_TD_PD_VNDI_E5_Source_Capabilities separately sends
 * a soft reset, queues three SOP messages and starts a DR swap.
 */
namespace USB_PDModule
{
    using AppFrameWork;
    using CalibLibrary;
    using LSADC_Channel = AppFrameWork.LSADC_Channel;
    using NorveVo;
    using BeltaRex;
    using SelvaDex;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using TestCaseHelper;

    public partial class DeterministicTestEngine
    {
        /// <summary>
        /// Writes its verdicts into testObj; iOccurance tells the first pass (0) from the
        /// role-swapped pass (1) and is passed to every check.
        /// </summary>
        public void Val_TD_PD_VNDI_E4(PDTestResult testObj, int iOccurance, bool bIsUUT_DFP)
        {
            try
            {
                // The CC-line messages captured by the stream service are fetched once, and this
                // same list is handed to every SOP check below.
                List<PDMessage> lstRxGoodCRC = objTstrComm.m_StrmSrv.GetCCLineMsg;
                // Each flag stays false unless the VIF marks its SOP type Enable, and it is passed
                // as the last argument of VerifyVDMGoodCRCresponse.
                bool bDFP_SOP = false, bCheckSOP1 = false, bCheckSOP2 = false, bCheckSOPDebug = false, bCheckSOPDebug2 = false;

                // Each lookup reads one CTS static port element from the VIF model; a null result
                // means that field is absent.
                Status? sopstatussop = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS_SOP);
                Status? sopstatussop1 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS_SOP1);
                Status? sopstatussop2 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS_SOP2);
                Status? sopstatussopdebug = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS_SOP_DEBUG);
                Status? sopstatussopdebug2 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS_SOP_DEBUG2);

                // All five fields must be present; if any is missing, no SOP check runs and the
                // test fails outright.
                if (sopstatussop.HasValue && sopstatussop1.HasValue && sopstatussop2.HasValue && sopstatussopdebug.HasValue &&  sopstatussopdebug2.HasValue)
                {
                    // Comparing a Status? with an enum value is false for any other status, so the
                    // flag then keeps its false default.
                    if (sopstatussop == Status.Enable) bDFP_SOP = true;
                    if (sopstatussop1 == Status.Enable) bCheckSOP1 = true;
                    if (sopstatussop2 == Status.Enable) bCheckSOP2 = true;
                    if (sopstatussopdebug == Status.Enable) bCheckSOPDebug = true;
                    if (sopstatussopdebug2 == Status.Enable) bCheckSOPDebug2 = true;
                    testObj.UpdateTestDesc("Soptype: SOP", -1, false);

                    // SOP is always checked, whatever its VIF status.
                    objHelperclass.VerifyVDMGoodCRCresponse(testObj, lstRxGoodCRC, VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.VDM_AS_REQ_init, SOP_TYPE.SOP, iOccurance, true, bDFP_SOP);

                    // SOP1 and SOP2 are checked only when the VIF marks them Disable; when they
                    // are Enable, no check runs for them.
                    if (sopstatussop1 == Status.Disable)
                    {
                        testObj.UpdateTestDesc("Soptype: SOP1", -1, false);
                        objHelperclass.VerifyVDMGoodCRCresponse(testObj, lstRxGoodCRC, VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.VDM_AS_REQ_init, SOP_TYPE.SOP1, iOccurance, true, bCheckSOP1);
                    }
                    if (sopstatussop2 == Status.Disable)
                    {
                        testObj.UpdateTestDesc("Soptype: SOP2", -1, false);
                        objHelperclass.VerifyVDMGoodCRCresponse(testObj, lstRxGoodCRC, VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.VDM_AS_REQ_init, SOP_TYPE.SOP2, iOccurance, true, bCheckSOP2);
                    }

                    // Both debug SOP types are checked on every pass, whether their VIF status is
                    // Enable or not.
                    testObj.UpdateTestDesc("Soptype: SOP_Debug", -1, false);
                    objHelperclass.VerifyVDMGoodCRCresponse(testObj, lstRxGoodCRC, VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.VDM_AS_REQ_init, SOP_TYPE.SOP_Debug, iOccurance, true, bCheckSOPDebug);

                    testObj.UpdateTestDesc("Soptype: SOP_Debug2", -1, false);
                    objHelperclass.VerifyVDMGoodCRCresponse(testObj, lstRxGoodCRC, VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.VDM_AS_REQ_init, SOP_TYPE.SOP_Debug2, iOccurance, true, bCheckSOPDebug2);
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.FAIL);
                    testObj.UpdateTestDesc("Expected VIF fields is missing", -1, false);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so the result holds whatever the checks recorded
                // before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Config_Consistancy_Tests4() " + ex?.ToString());
            }
        }

        public bool TD_PD_VNDI_E4_SOP_Handling(TestCaseDetails testObj)
        {
            bool bResult = false;
            try
            {
                bool bIsUUT_DFP = false;
                // A VIF is required because Val_TD_PD_VNDI_E4 reads the SOP statuses from it;
                // without one the test is marked EXCEPTION and the service is stopped before
                // returning.
                if (!ModuleHelper.IsVIFLoaded)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.EXCEPTION);
                    testObj.TestResultObject.UpdateTestDesc("Could not find Vendor Info file, please load Vendor info file and try again", -1, false);
                    objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }

                // The message group is built once and reused for both role passes and for the
                // cable-tester path.
                FwMsgGrp Call_fwGrp_02 = Config_Consistency_Tests4();
                int iTimeout = iPDCDelay;
                // This list stays empty and is passed to both SimulatePDContract calls.
                List<LSADC_Channel> lsadctLst = new List<LSADC_Channel>();
                ControllerConfigEnum cDirection;

                // In cable-tester mode the tester is prepared with m_dVConn and the service is
                // started on lsadcChCable. Execution then continues in the else block at the end,
                // because the next test is the exact complement of this one.
                if ( UUTtype == USBPDDeviceType.Devtype_CableTester)
                {
                    objTester.PrepareCableTesterMode(m_dVConn, false, true, true);
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable, false, false);
                    Config_Cable_PreRequisites();
                }

                if (!(UUTtype == USBPDDeviceType.Devtype_CableTester))
                {
                    // DRP_UFP and UFP units give Cfg_as_UFP; every other non-cable type gives
                    // Cfg_as_DFP.
                    if (UUTtype == USBPDDeviceType.Devtype_DRP_UFP || UUTtype == USBPDDeviceType.Devtype_UFP)
                    {
                        cDirection = ControllerConfigEnum.Cfg_as_UFP;
                    }
                    else
                    {
                        cDirection = ControllerConfigEnum.Cfg_as_DFP;
                    }

                    ReturnStatus objResult = objTstrComm.SimulatePDContract(cDirection, m_RpValue, null, 
                        new Configure_PDC(MsgType.POLICY_INFO_REQ), testObj.DisplayName, false, lsadctLst, true, iTimeout);

                    // On a failed contract the result takes the contract's own test status and
                    // error text, and the service is stopped.
                    if (!objResult.Status)
                    {
                        testObj.TestResultObject.UpdateTestResult(objResult.PDCtestRes);
                        testObj.TestResultObject.UpdateTestDesc(objResult.GetError(), -1, false);
                        objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                        return false;
                    }

                    // Comms are enabled and BIST is disabled, then after a 2000 wait the group is
                    // loaded and Tx/Rx is enabled; all three paths use this same order.
                    objTester.IsTesterCommEn = true;
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Disable_BiST_Mode); //Disable BIST Mode
                    objTstrComm.WaitFor(2000);

                    objTester.ConfigGroupMsgs(Call_fwGrp_02);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Enable_Tx_Rx_Msgs); // Enable all the tx rx msgs

                    // On this first pass, traffic is collected with a dynamic delay; the other two
                    // paths instead call VerifyChangeInMsgCount(3, 40, 3).
                    Read_All_Packets_Dynamic_Delay();

                    // bIsUUT_DFP is still false on this first pass.
                    Val_TD_PD_VNDI_E4(testObj.TestResultObject, 0, bIsUUT_DFP);

                    // Only a UFPCon unit gets the second, role-swapped pass.
                    if (UUTtype == USBPDDeviceType.Devtype_UFPCon)
                    {
                        //CHANGE THE ROLE

                        if (cDirection == ControllerConfigEnum.Cfg_as_UFP)
                        {
                            cDirection = ControllerConfigEnum.Cfg_as_DFP;
                            bIsUUT_DFP = true;
                        }
                        else
                        {
                            cDirection = ControllerConfigEnum.Cfg_as_UFP;
                            bIsUUT_DFP = false;
                        }

                        objResult = objTstrComm.SimulatePDContract(cDirection, m_RpValue, null,
                            new Configure_PDC(MsgType.POLICY_INFO_REQ ), testObj.DisplayName, false, lsadctLst, false, iTimeout);

                        // A failure here is reported through UpdatePDC_Fail under TD_PD_5_10 with
                        // status EXCEPTION, instead of through testObj.
                        if (!objResult.Status)
                        {
                            objResult.UpdateTestStat(TestResult.EXCEPTION, false);
                            objResult.UpdateError("Initial PD_Contract fails");
                            UpdatePDC_Fail(ComplianceTestEnum.TD_PD_5_10, objResult);
                            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                            return false;
                        }

                        objTester.IsTesterCommEn = true;
                        objTester.SetControllerConfiguration(ControllerConfigEnum.Disable_BiST_Mode); //Disable BIST Mode
                        objTstrComm.WaitFor(2000);

                        objTester.ConfigGroupMsgs(Call_fwGrp_02);
                        objTester.SetControllerConfiguration(ControllerConfigEnum.Enable_Tx_Rx_Msgs); // Enable all the tx rx msgs

                        objTstrComm.VerifyChangeInMsgCount(3, 40, 3);

                        // Occurrence 1 marks the checks of the swapped-role pass.
                        Val_TD_PD_VNDI_E4(testObj.TestResultObject, 1, bIsUUT_DFP);
                    }
                }
                else
                {
                    objTester.IsTesterCommEn = true;
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Disable_BiST_Mode); //Disable BIST Mode
                    objTstrComm.WaitFor(2000);

                    objTester.ConfigGroupMsgs(Call_fwGrp_02);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Enable_Tx_Rx_Msgs); // Enable all the tx rx msgs

                    objTstrComm.VerifyChangeInMsgCount(3, 40, 3);

                    // The cable path validates only once, as occurrence 0 with bIsUUT_DFP false.
                    bIsUUT_DFP = false;
                    Val_TD_PD_VNDI_E4(testObj.TestResultObject, 0, bIsUUT_DFP);
                }

            }
            catch (Exception ex)
            {
                // The exception is logged and execution falls through, so the service is still
                // stopped below.
                bResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_VNDI_E4_SOP_Handling() " + ex?.ToString());
            }

            // Reached after the normal path and after any caught exception; the early returns stop
            // the service themselves.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return bResult;
        }

        public void Config_TD_PD_VNDI_E5_Source_Capabilities()
        {

            try
            {

                // A soft reset on SOP is sent before the message group is rebuilt.
                PDCommandParameter o = new PDCommandParameter(SelvaDex.MsgType.SOFT_RST, SelvaDex.SOP_TYPE.SOP, SelvaDex.VDM_CMD.INVALID);
                objTester.SendCommand(o);

                // Comms stay disabled while the three messages are assembled and are re-enabled
                // just before the group is loaded.
                objTester.IsTesterCommEn = false;

                FwMsgGrp fwMsgGrp = new FwMsgGrp();
                fwMsgGrp.cfgType = FwMsgCfgType.cfText;

                // Each message copies objTester.m_databuffer_PDC as it stands right after the
                // preceding SetControllerConfiguration call, so each call must come before its
                // AddRange. The queued order is invalid GoodCRC, then DFP, then valid GoodCRC,
                // each with TxTimer 1000.
                FwMsgCfg G1C3_NonCompliant = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                objTester.SetControllerConfiguration(ControllerConfigEnum.Config_with_invalid_GCRC);
                G1C3_NonCompliant.TxTimer = 1000;

                G1C3_NonCompliant.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                fwMsgGrp.msgList.Add(G1C3_NonCompliant);

                FwMsgCfg G1C4_GCRC = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                objTester.SetControllerConfiguration(ControllerConfigEnum.Cfg_as_DFP);
                G1C4_GCRC.TxTimer = 1000;
                G1C4_GCRC.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                fwMsgGrp.msgList.Add(G1C4_GCRC);

                FwMsgCfg G1C3_Compliant = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                objTester.SetControllerConfiguration(ControllerConfigEnum.Config_with_valid_GCRC);
                G1C3_Compliant.TxTimer = 1000;

                G1C3_Compliant.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                fwMsgGrp.msgList.Add(G1C3_Compliant);

                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(fwMsgGrp);

                objTester.SetControllerConfiguration(ControllerConfigEnum.Enable_Tx_Rx_Msgs); // Enable Tx Rx

                // The wait covers the group's total Tx/Rx time plus 3000, then the DR swap is
                // initiated, followed by another 3000 wait.
                objTstrComm.WaitFor(fwMsgGrp.GetTotalTime_TxRx());
                objTstrComm.WaitFor(3000);
                objTester.SendDRSwap(DR_SWAP_ENUM.DRSWAP_INITIATE);
                objTstrComm.WaitFor(3000);

            }
            catch (Exception ex)
            {
                // Failures are only logged; this method has no result object to update.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Config_TD_PD_VNDI_E5_Source_Capabilities() " + ex?.ToString());
            }
        }
    }


}
