/*
 * Drives a power-role-swap scenario against a consumer device under test and grades it in up to
 * six sub-results: contract setup, the PR_Swap sent by the tester, a Sink_Capabilities count check
 * against the vendor info file, the DUT's Request, the Source_Capabilities/Request/Accept/PS_RDY
 * sequence, and the power measured after PS_RDY. Control runs strictly in order. Each stage
 * configures a cyclic message group on DevPdCtrl, triggers sending, waits, refreshes the captured
 * messages and validates them. Later stages run only when earlier ones pass or a reply is
 * captured. The DUT's Sink_Capabilities PDOs, read before the swap and possibly again after it,
 * feed the tester's source capabilities, the RDO configuration choice and the expected request
 * values. A VBUS baseline taken before the contract is kept for the final power calculation.
 */
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using TestCaseHelper;


namespace USB_PDModule
{
    public partial class PD2_CTS_Factory_C2
    {
        /// <summary>
        /// Returns false on every path, because operationResult is never set to true. Pass or fail
        /// is carried by sub-results 1 to 6 and the overall status on testObj.TestResultObject.
        /// Sub-results are created up front but added only as each stage is reached, so an early
        /// stop leaves the later ones out of the report.
        /// </summary>
        private bool POWER_SOURCE_POW_SNK_TRANS_PC(TestCaseDetails testObj)
        { 
            bool operationResult = false;
            try
            {
                // Each sub-result is named DisplayName plus a suffix matching its number, so a
                // test named X yields X_1 through X_6.
                PDTestResult testResult1 = new PDTestResult(testObj.DisplayName + "_1", 1);
                PDTestResult testResult2 = new PDTestResult(testObj.DisplayName + "_2", 2);
               
                PDTestResult testResult3 = new PDTestResult(testObj.DisplayName + "_3", 3);
                PDTestResult testResult4 = new PDTestResult(testObj.DisplayName + "_4", 4);
                PDTestResult testResult5 = new PDTestResult(testObj.DisplayName + "_5", 5);
                PDTestResult testResult6 = new PDTestResult(testObj.DisplayName + "_6", 6);
                // Only the two listed device types run the test; any other type is marked not
                // applicable in the final else branch. The single | evaluates both comparisons but
                // gives the same result as ||.
                if (DUTType == USBPDDeviceType.CONS_ONLY | DUTType == USBPDDeviceType.CMB_CONS_N_PROV_DRD_RESET)
                {
                    if (ModuleHelper.IsVIFLoaded)
                    {
                        // When the VIF model comes back null, the PDO count check is skipped and
                        // the test goes on.
                        VIFComponentModel compModel = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false);
                        if (compModel != null)
                        {
                            Dictionary<int, VIFComplexType> sinkpdos = compModel.SinkPDOs;
                            int vifsinkpdocount = 0;
                            // The value read for each entry is treated as its supply type; entries
                            // that are programmable or have no value are not counted. For example,
                            // a fixed, a battery and a programmable entry give a count of 2.
                            foreach (KeyValuePair<int, VIFComplexType> oval in sinkpdos)
                            {
                                PowerSupplyType? supplyType = oval.Value.GetVifElement(USB_PD_Module_C2_Enums.MINIMUM_CURRENT);
                                if (supplyType == PowerSupplyType.PROGRAMMABLE_SUPPLY || !supplyType.HasValue)
                                    continue;
                                vifsinkpdocount++;
                            }

                            // With no countable sink PDO the test ends here as not applicable;
                            // nothing has been started yet, so this return needs no Stop_Service.
                            if (vifsinkpdocount == 0)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                                testObj.TestResultObject.UpdateTestDesc("Could not find Vendor info file with Sink PDO's.", -1);
                                return false;
                            }
                        }


                        // The PR swap element is read from a fresh call to the VIF model rather
                        // than from compModel. The test stops only when TryGetVIFElementStatus_New
                        // succeeds and the status is NO, so a missing element lets the test
                        // continue.
                        Status? PRswap_VIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CORD_ACCEPT_PRSWAP_AS_SINK_VIF);
                        if (ModuleHelper.TryGetVIFElementStatus_New(PRswap_VIF, null) && PRswap_VIF == Status.NO)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                            testObj.TestResultObject.UpdateTestDesc("DUT's Accepts PR_Swap as Source is \"NO\" in VIF.", -1);
                            return false;

                        }
                    }
                    // Timers, collision detection and CC mode are combined with | and set in one
                    // call before any contract is simulated.
                    DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.E_CONFIG_PDM_TIMERS |
                    ControllerConfigEnum.E_CONFIG_COLLD_DETECT | ControllerConfigEnum.E_CONFIG_CC_MODE);

                    Configure_PDC dpStatus = new Configure_PDC(1, 0.1, 0.1);

                    // The cap-mismatch bit is assigned only when it is enabled for port A;
                    // otherwise it keeps whatever default Configure_PDC gives it.
                    if(ModuleHelper.EnableCapMismatchPortA)
                    {
                        dpStatus.setCapMismatchbit = ModuleHelper.EnableCapMismatchPortA;
                    }


                    List<LSADC_Channel> lstAllChannel = new List<LSADC_Channel>() { LSADC_Channel.CC1, LSADC_Channel.VBUS, LSADC_Channel.CC2, LSADC_Channel.VBUS_DOWNSTREAM };
                    // From here on every exit must reach Stop_Service, either at the
                    // contract-failure return or at the end of the method.
                    objHelper.Start_Service(testObj.DisplayName, lstAllChannel);
                    //Check DUT GSSBY current
                    List<LSADC_DataRead> lstAllChannels = objHelper.MovingAvgFilter_withoutABS(lstAllChannel);
                    // The VBUS moving average taken before the contract becomes gSSBYCurrent, the
                    // baseline later compared with the reading after PS_RDY. It stays 0 if no VBUS
                    // entry is returned, and the last VBUS entry wins if several appear.
                    double gSSBYCurrent = 0;
                    for (int i = 0; i < lstAllChannels.Count; i++)
                    {
                        if (lstAllChannels[i].m_Channel == LSADC_Channel.VBUS)
                            gSSBYCurrent = lstAllChannels[i].dValue;
                    }

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "POWER_SOURCE_POW_SNK_TRANS_PC - > Compensation Value :  " + gSSBYCurrent.ToString("#0.########"));

                    // Only Status, PDCtestRes and the error text of the returned status are used.
                    // A failed contract copies them onto the overall result and stops the service
                    // before returning.
                    TestCaseHelper.ReturnStatus CadStatus = objHelper.SimulatePDContract(0, m_testerRpval, null, dpStatus, testObj.DisplayName, false, new List<LSADC_Channel>() { LSADC_Channel.VBUS }, false, 2, 8, false, false, true, false, false, true, true);

                    if (!CadStatus.Status)
                    {
                        testObj.TestResultObject.UpdateTestResult(CadStatus.PDCtestRes);
                        testObj.TestResultObject.UpdateTestDesc(CadStatus.GetError());
                        objHelper.Stop_Service(testObj.DisplayName, true, testObj);
                        return false;  
                    }

                    // Sub-result 1 passes simply because the contract was established.
                    testResult1.UpdateTestResult(TestResult.PASS);
                    testObj.TestResultObject.AddTest(testResult1);
                    // A cyclic group with a single Get_Sink_Cap message reads the DUT's sink
                    // capabilities before any role swap. The wait is the group's own
                    // transmit/receive time plus 2000.
                    FwMsgGrp grp = new FwMsgGrp();
                    grp.cfgType = FwMsgCfgType.E_GROUP_MODE_REPEAT_CYCLIC;
                    FwMsgCfg msg = new FwMsgCfg(true, true, SOP_TYPE.E_SOP);
                    msg.UpdateHeader(MsgType.E_CTRL_GET_SINK_CAP, 1);
                    grp.msgList.Add(msg);
                    DevPdCtrl.ConfigGroupMsgs(grp, FwMsgGroupCategory.MISC_MESSAGE);
                    DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.E_CONFIG_SEND_SOP);
                    objHelper.WaitFor(grp.GetTotalTime_TxRx() + 2000);

                    ValidateMsgSeq captureMsgTypeCap = new ValidateMsgSeq(MsgType.E_CTRL_GET_SINK_CAP, true, 0, SOP_TYPE.E_SOP, 0, MsgTypeSec.E__VDM_AND_UVDM_DRS_VCONN);
                    ValidateMsgSeq captureMsgTypeCfg = new ValidateMsgSeq(MsgType.E_DATA_SINK_CAP, false, 0, SOP_TYPE.E_SOP, 0, MsgTypeSec.E__VDM_AND_UVDM_DRS_VCONN);
                    // The pair of sequences asks for the Sink_Capabilities message that answers
                    // Get_Sink_Cap. It is read from the live CC-line stream, while later captures
                    // read m_msgList after GetUpdatedMsgs.
                    PDMessage rxmessage = objHelper.objHelper.Get_PDMessage(objHelper.m_StrmSrv.GetCCLineMsg, captureMsgTypeCfg, SOP_TYPE.E_SOP, captureMsgTypeCap, 0);// capture the message from src send and rx 


                    List<PsTestSelection> lstPsTestSelect = null;
                    bool isPowerDrawn = false;
                    if (rxmessage != null)
                    {
                        // lstPsTestSelect stays null if no Sink_Capabilities reply was captured
                        // here. The later block is reached only when a second reply is captured,
                        // and it then fills this list from that reply.
                        lstPsTestSelect = ModuleHelper.GetOnlyPDOs(rxmessage, false, true);
                        // Each DUT sink PDO becomes a fixed-supply profile with the same voltage
                        // and current, and the list goes to SetSourceCapabilities. Any PDO with a
                        // current of 3 or more sets isPowerDrawn. For example, 5 V/3 A plus 9 V/2
                        // A sets it, but 5 V/1.5 A alone does not.
                        List<PowerProfile> pwrprofile = new List<PowerProfile>();
                        for (int i = 0; i < lstPsTestSelect.Count; i++)
                        {
                            if (lstPsTestSelect[i].Current >= 3)
                                isPowerDrawn = true;
                            PowerProfile pwr = new PowerProfile(lstPsTestSelect[i].Voltage, lstPsTestSelect[i].Current, true, PowerSupplyType.FIXED_SUPPLY, 0, ProgrammablePowerSupplyType.NONE_Event);
                            pwrprofile.Add(pwr);
                        }
                       
                        DevPdCtrl.SetSourceCapabilities(pwrprofile, 5.0, 0.1, 5.0, 2.0, 5.0, 3.0);
                    }
                    objHelper.GetMsgCount();
                    // PS_RDY handling is configured for both PDR and PSR types before the swap is
                    // requested.
                    DevPdCtrl.Config_PS_RDY(PS_RDY_Type.PDR, true, true, 100, true, true);
                    DevPdCtrl.Config_PS_RDY(PS_RDY_Type.PSR, true, true, 100, true, true);
                    // After the swap direction is set, a cyclic group with one PR_Swap header and
                    // TxTimer 300 is configured and sent.
                    DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.SINK_TO_SRC, false, false);
                    grp = new FwMsgGrp();
                    grp.cfgType = FwMsgCfgType.E_GROUP_MODE_REPEAT_CYCLIC;
                    msg = new FwMsgCfg(true, true, SOP_TYPE.E_SOP);
                    msg.TxTimer = 300;
                    msg.UpdateHeader(MsgType.E_PR_SWAP, 1);
                    grp.msgList.Add(msg);
                    DevPdCtrl.ConfigGroupMsgs(grp, FwMsgGroupCategory.MISC_MESSAGE);
                    DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.E_CONFIG_SEND_SOP);
                    // The wait scales with the group: transmit/receive time, plus 500 per message,
                    // plus 3000. For this one-message group that is the group time plus 3500.
                    objHelper.WaitFor(grp.GetTotalTime_TxRx() + (grp.msgList.Count * 500) + 3000);
                    // GetUpdatedMsgs(0) refreshes the captured messages that later validations
                    // read. ValidatePRSwap_TesterInit then grades the swap into sub-result 2 from
                    // the CC-line stream.
                    GetUpdatedMsgs(0);
                    ValidatePRSwap_TesterInit(objHelper.m_StrmSrv.GetCCLineMsg, testResult2, ControllerConfigEnum.Sink);
                    // Every remaining stage depends on a passing swap.
                    if (testResult2.TestResult == TestResult.PASS)
                    {
                        testObj.TestResultObject.AddTest(testResult2);

                        grp = new FwMsgGrp();
                        grp.cfgType = FwMsgCfgType.E_GROUP_MODE_REPEAT_CYCLIC;

                        objHelper.GetMsgCount();
                        // Both branches add the same message and differ only in controller
                        // configuration. The 5V variant is chosen when no DUT sink PDO reached 3,
                        // or when no Sink_Capabilities reply was captured before the swap.
                        if (isPowerDrawn)
                        {
                            msg = new FwMsgCfg(true, true, SOP_TYPE.E_SOP, true);
                            DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.E_CONFIG_SINK_RDO_PR_SWAP);
                            grp.msgList.Add(msg);
                        }
                        else
                        {
                            msg = new FwMsgCfg(true, true, SOP_TYPE.E_SOP, true);
                            DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.E_CONFIG_SINK_RDO_PR_SWAP_5V);
                            grp.msgList.Add(msg);
                        }

                        // Get_Sink_Cap follows in the same group, so the DUT's sink capabilities
                        // are read again after the swap. With two messages, the wait becomes the
                        // group time plus 4000.
                        msg = new FwMsgCfg(true, true, SOP_TYPE.E_SOP, false);
                        msg.UpdateHeader(MsgType.E_CTRL_GET_SINK_CAP, 1);
                        grp.msgList.Add(msg);
                        DevPdCtrl.ConfigGroupMsgs(grp, FwMsgGroupCategory.MISC_MESSAGE);
                        DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.E_CONFIG_SEND_SOP);
                        objHelper.WaitFor(grp.GetTotalTime_TxRx() + (grp.msgList.Count * 500) + 3000);
                        GetUpdatedMsgs(0);
                        captureMsgTypeCap = new ValidateMsgSeq(MsgType.E_CTRL_GET_SINK_CAP, true, 0, SOP_TYPE.E_SOP, 0, MsgTypeSec.E__VDM_AND_UVDM_DRS_VCONN);
                        captureMsgTypeCfg = new ValidateMsgSeq(MsgType.E_DATA_SINK_CAP, false, 0, SOP_TYPE.E_SOP, 0, MsgTypeSec.E__VDM_AND_UVDM_DRS_VCONN);
                        // This capture reads m_msgList rather than the live stream, and its result
                        // replaces the earlier reply.
                        rxmessage = objHelper.objHelper.Get_PDMessage(m_msgList, captureMsgTypeCfg, SOP_TYPE.E_SOP, captureMsgTypeCap, 0);// capture the message from src send and rx 
                        // Sub-result 3 is graded only here. With a VIF loaded, it compares PDO
                        // counts or fails for a missing reply; without a VIF, it fails with a
                        // request to load one.
                        if (ModuleHelper.IsVIFLoaded)
                        {
                            if (rxmessage != null)
                            {
                                VIFComponentModel compModel = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false);
                                // The VIF count is recomputed with the same filter used at the
                                // start. If compModel is null it stays 0, so any reply carrying
                                // PDOs fails the comparison.
                                int vifsinkpdocount = 0;
                                if (compModel != null)
                                {
                                    Dictionary<int, VIFComplexType> sinkpdos = compModel.SinkPDOs;
                                    foreach (KeyValuePair<int, VIFComplexType> oval in sinkpdos)
                                    {
                                        PowerSupplyType? supplyType = oval.Value.GetVifElement(USB_PD_Module_C2_Enums.MINIMUM_CURRENT);
                                        if (supplyType == PowerSupplyType.PROGRAMMABLE_SUPPLY || !supplyType.HasValue)
                                            continue;
                                        vifsinkpdocount++;
                                    }
                                }
                                // The reply's PdoList count is compared directly with the filtered
                                // VIF count. For example, a VIF with two fixed and one
                                // programmable sink PDO counts 2, so a reply listing three PDOs
                                // fails.
                                if (rxmessage != null && vifsinkpdocount != rxmessage.PdoList.Count)
                                {
                                    testResult3.UpdateTestResult(TestResult.FAIL);
                                    testResult3.UpdateTestDesc("DUT's SInk PDO's are not matched  with VI-file, VI-File PDO's{" + vifsinkpdocount + "} DUT's PDO's {" + rxmessage.PdoList.Count + "}");
                                }
                                else
                                {
                                    testResult3.UpdateTestResult(TestResult.PASS);
                                }
                                testObj.TestResultObject.AddTest(testResult3);
                            }
                            else if (ModuleHelper.IsVIFLoaded && rxmessage == null)
                            {
                                testResult3.UpdateTestDesc("DUT not respond to Get_Sink_Cap message");
                                testResult3.UpdateTestResult(TestResult.FAIL);
                                testObj.TestResultObject.AddTest(testResult3);
                            }
                        }
                        else if (!ModuleHelper.IsVIFLoaded)
                        {
                            testResult3.UpdateTestDesc("VI File is not loaded.Please load VI File and try again");
                            testResult3.UpdateTestResult(TestResult.FAIL);
                            testObj.TestResultObject.AddTest(testResult3);
                        }



                        // Sub-results 4 to 6 need a post-swap Sink_Capabilities reply; without
                        // one, control goes straight to Stop_Service. If the pre-swap capture was
                        // missing, the PDO list is taken from this reply.
                        if (rxmessage != null)
                        {
                            if (lstPsTestSelect == null)
                                lstPsTestSelect = ModuleHelper.GetOnlyPDOs(rxmessage, false, true);
                            objHelper.GetMsgCount();
                            grp = new FwMsgGrp();
                            grp.cfgType = FwMsgCfgType.E_GROUP_MODE_REPEAT_CYCLIC;
                            PsTestSelection maxPsPower = null;
                            double maxVoltage = 0;
                            int psIndex = 0;
                            double expectedCurrent = 0;
                            double expvalue = 0;
                            PowerSupplyType psP = 0;
                            // With several PDOs, the expected request targets the entry picked by
                            // the voltage loop; with one PDO, it targets that PDO.
                            if (lstPsTestSelect.Count > 1)
                            {
                                for (int i = 0; i < lstPsTestSelect.Count; i++)
                                {
                                    // maxVoltage takes each PDO's voltage in turn, so each entry
                                    // is compared with the one before it. For PDOs of 5, 9 and 15
                                    // V, the 15 V entry ends up in maxPsPower.
                                    if (lstPsTestSelect[i].Voltage > maxVoltage)
                                        maxPsPower = lstPsTestSelect[i];

                                    maxVoltage = lstPsTestSelect[i].Voltage;

                                }

                                // The group is built from the first PDO and the chosen one, and
                                // the expected object position is fixed at 2.
                                grp = Configure_Sink_Trans_1(lstPsTestSelect[0], maxPsPower);
                                expvalue = maxPsPower.Voltage;
                                // For a battery PDO the expected value is voltage times current,
                                // so 20 and 3 give 60; other supply types use the current as it
                                // is.
                                if (maxPsPower.supplytype != PowerSupplyType.BATTERY)
                                    expectedCurrent = maxPsPower.Current;
                                else
                                    expectedCurrent = maxPsPower.Voltage * maxPsPower.Current;
                                psIndex = 2;
                                psP = maxPsPower.supplytype;
                            }
                            else if (lstPsTestSelect.Count == 1)
                            {
                                grp = Configure_Sink_Trans_1(lstPsTestSelect[0], null);
                                // A single PDO's expected position is its PsIndex plus 1, so
                                // PsIndex 0 gives 1. psP stays at the enum's zero value in this
                                // branch.
                                psIndex = lstPsTestSelect[0].PsIndex + 1;
                                expvalue = lstPsTestSelect[0].Voltage;
                                expectedCurrent = lstPsTestSelect[0].Current;
                            }
                            DevPdCtrl.ConfigGroupMsgs(grp, FwMsgGroupCategory.MISC_MESSAGE);
                            DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.E_CONFIG_SEND_SOP);
                            objHelper.WaitFor(grp.GetTotalTime_TxRx() + (grp.msgList.Count * 500) + 3000);
                            GetUpdatedMsgs(0);
                            rxmessage = null;
                            PDMessage dutrequestedMsg = null;
                            PDMessage capabilitiesMsg = null;


                            // GetDUTRequestPacket checks the DUT's Request against psIndex,
                            // expectedCurrent, expvalue and psP. It returns the Request, a
                            // received message and the capabilities message through out
                            // parameters. rxmessage is cleared first, so it holds only what this
                            // call returns.
                            ReturnStatus ReqStats = GetDUTRequestPacket(m_msgList, psIndex, expectedCurrent, expvalue, out dutrequestedMsg, out rxmessage, out capabilitiesMsg, 0, psP);
                            if (ReqStats.Status)
                            {
                                testResult4.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                PDOElement pdoele = new PDOElement();

                                // The failure text names a different PDO only when the Request
                                // carries an object position that differs from psIndex, such as
                                // position 1 when psIndex is 2. Any other failure copies the
                                // status and error from GetDUTRequestPacket.
                                if (dutrequestedMsg != null && UsbPDHelper.TryGetPayloadMsgElement(dutrequestedMsg.PdoList, PDOEnum._ENUM_PDO_POS, out pdoele) && (long)(ulong)pdoele.ParamValue != psIndex)
                                {
                                    testResult4.UpdateTestResult(TestResult.FAIL);
                                    testResult4.UpdateTestDesc("DUT requested different PDO, please verify capture.");
                                }
                                else
                                {
                                    testResult4.UpdateTestResult(ReqStats.PDCtestRes);
                                    testResult4.UpdateTestDesc(ReqStats.GetError());
                                }
                            }

                            testObj.TestResultObject.AddTest(testResult4);

                            objHelper.GetMsgCount();
                            grp = new FwMsgGrp();
                            grp.cfgType = FwMsgCfgType.E_GROUP_MODE_REPEAT_CYCLIC;
                            // Configure_Sink_Trans_1 is called again with true as its third
                            // argument. Its messages are copied one by one into a fresh group
                            // whose cyclic mode is set here, rather than using the returned group
                            // itself.
                            BindingList<FwMsgCfg> grpB = null;

                            if (lstPsTestSelect.Count > 1)
                            {
                                // The same selection loop runs again, so for the same list
                                // maxPsPower lands on the same entry as before.
                                maxVoltage = 0;
                                for (int i = 0; i < lstPsTestSelect.Count; i++)
                                {
                                    if (lstPsTestSelect[i].Voltage > maxVoltage)
                                        maxPsPower = lstPsTestSelect[i];

                                    maxVoltage = lstPsTestSelect[i].Voltage;
                                }
                                grpB = Configure_Sink_Trans_1(lstPsTestSelect[0], maxPsPower, true).msgList;

                                for (int i = 0; i < grpB.Count; i++)
                                {
                                    grp.msgList.Add(grpB[i]);
                                }
                            }
                            else
                            {
                                grpB = Configure_Sink_Trans_1(lstPsTestSelect[0], null, true).msgList;
                                for (int i = 0; i < grpB.Count; i++)
                                {
                                    grp.msgList.Add(grpB[i]);
                                }
                            }

                            DevPdCtrl.ConfigGroupMsgs(grp, FwMsgGroupCategory.MISC_MESSAGE);
                            DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.E_CONFIG_SEND_SOP);
                            // This wait uses 2000 rather than 3000 as its fixed margin.
                            objHelper.WaitFor(grp.GetTotalTime_TxRx() + (grp.msgList.Count * 500) + 2000);
                            GetUpdatedMsgs(0);

                            // Sub-result 5 is built from three checks in order:
                            // Source_Capabilities then Request, Request then Accept, and Accept
                            // then PS_RDY. Each check runs only if the one before it passed, and
                            // sub-result 5 is added whichever way they end.
                            ValidateMsgSeq ValMsgRx_1 = new ValidateMsgSeq(MsgType.E_DATA_SOURCE_CAP, true, 0, SOP_TYPE.E_SOP, 0, MsgTypeSec.E__VDM_AND_UVDM_DRS_VCONN);
                            ValidateMsgSeq ValMsgTx_1 = new ValidateMsgSeq(MsgType.E_REQUEST, false, 0, SOP_TYPE.E_SOP, 0, MsgTypeSec.E__VDM_AND_UVDM_DRS_VCONN);

                            if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(testResult5, m_msgList, ValMsgRx_1, ValMsgTx_1, false))
                            {
                                ValMsgRx_1 = new ValidateMsgSeq(MsgType.E_REQUEST, false, 0, SOP_TYPE.E_SOP, 0, MsgTypeSec.E__VDM_AND_UVDM_DRS_VCONN);
                                ValMsgTx_1 = new ValidateMsgSeq(MsgType.E_CTRL_ACCEPT, true, 0, SOP_TYPE.E_SOP, 0, MsgTypeSec.E__VDM_AND_UVDM_DRS_VCONN);

                                if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(testResult5, m_msgList, ValMsgRx_1, ValMsgTx_1, false))
                                {
                                    // The Request found here supplies the message index from which
                                    // PS_RDY is searched. GetSnkCap, despite its name, holds that
                                    // PS_RDY message.
                                    PDMessage msg_VActual = objHelper.objHelper.Get_PDMessage(m_msgList, ValMsgRx_1, SOP_TYPE.E_SOP);
                                    ValMsgRx_1 = new ValidateMsgSeq(MsgType.E_CTRL_ACCEPT, true, 0, SOP_TYPE.E_SOP, 0, MsgTypeSec.E__VDM_AND_UVDM_DRS_VCONN);
                                    ValMsgTx_1 = new ValidateMsgSeq(MsgType.E_CTRL_PS_RDY, true, 0, SOP_TYPE.E_SOP, 0, MsgTypeSec.E__VDM_AND_UVDM_DRS_VCONN);
                                    ValidateMsgSeq ValidateGetSnkCap = new ValidateMsgSeq(MsgType.E_CTRL_PS_RDY, true, 0, SOP_TYPE.E_SOP, 0, MsgTypeSec.E__VDM_AND_UVDM_DRS_VCONN);
                                    PDMessage GetSnkCap = objHelper.objHelper.Get_PDMessage(m_msgList, ValidateGetSnkCap, SOP_TYPE.E_SOP, null, msg_VActual.MsgInd);

                                    double avgCurrent = 0;
                                    // Sub-result 6 is graded and added only when the Accept/PS_RDY
                                    // sequence passes.
                                    if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(testResult5, m_msgList, ValMsgRx_1, ValMsgTx_1, false))
                                    {

                                        // The VBUS moving average after PS_RDY is read on the same
                                        // channels as the baseline; it stays 0 if no VBUS entry
                                        // comes back.
                                        List<LSADC_DataRead> lstAllChannels1 = objHelper.MovingAvgFilter_withoutABS(lstAllChannel);
                                        double Min = 0, Max = 0, vbusPdrVoltage = 0;
                                        for (int i = 0; i < lstAllChannels1.Count; i++)
                                        {
                                            if (lstAllChannels1[i].m_Channel == LSADC_Channel.VBUS)
                                                vbusPdrVoltage = lstAllChannels1[i].dValue;
                                        }
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "POWER_SOURCE_POW_SNK_TRANS_PC - > VbuspsRDY (MAvgF) :  " + vbusPdrVoltage.ToString("#0.########"));
                                        // The factor used for power is the baseline minus this
                                        // reading minus 0.01, floored at 0, and it is 0 whenever
                                        // the baseline is not above the reading. For example,
                                        // baseline 0.05 with reading 0.02 gives 0.02, and baseline
                                        // 0.025 with reading 0.02 gives 0.
                                        if (gSSBYCurrent > vbusPdrVoltage)
                                        {
                                            double reducedVoltage = gSSBYCurrent - vbusPdrVoltage - 0.01;
                                            if (reducedVoltage > 0)
                                                vbusPdrVoltage = reducedVoltage;
                                            else
                                                vbusPdrVoltage = 0;
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "POWER_SOURCE_POW_SNK_TRANS_PC - > before PDC Value :  " + gSSBYCurrent.ToString("#0.########"));
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "POWER_SOURCE_POW_SNK_TRANS_PC - > temp Value :  " + reducedVoltage.ToString("#0.########"));
                                        }
                                        else
                                        {
                                            vbusPdrVoltage = 0;
                                        }
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "POWER_SOURCE_POW_SNK_TRANS_PC - > after PS RDy Value :  " + vbusPdrVoltage.ToString("#0.########"));

                                        // avgCurrent is read from the real-time data at the PS_RDY
                                        // stop time plus 0.01. Without a PS_RDY it stays 0, which
                                        // makes the power 0 and the check pass.
                                        if (GetSnkCap != null)
                                            avgCurrent = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, GetSnkCap.dStopTime + 0.01, 0.01, out Min, out Max);

                                        // Power is graded in watts against 0.025: at or below it
                                        // passes, above 0.025 and below 0.1 is a marginal fail,
                                        // and 0.1 or more fails. For example, 0.5 × 0.04 = 0.02
                                        // passes, while 2 × 0.03 = 0.06 is marginal.
                                        double powerafterPDR = avgCurrent * vbusPdrVoltage;
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PreDebug, string.Format("Calculated power {0}", powerafterPDR));
                                        if (powerafterPDR <= 0.025)
                                        {
                                            testResult6.UpdateTestResult(TestResult.PASS);
                                        }
                                       
                                        else if (powerafterPDR > 0.025 && powerafterPDR < 0.1)
                                        {
                                            testResult6.UpdateTestResult(TestResult.FAIL);
                                            testResult6.UpdateTestDesc("Marginal failure observed in power measurement. please verify power with external equipment");
                                        }
                                        
                                        else
                                        {
                                            testResult6.UpdateTestResult(TestResult.FAIL);
                                            // The reported figure is the same product scaled to
                                            // mW, so 0.15 shows as 150. GetSnkCap is non-null
                                            // here, because a null one leaves the power at 0.
                                            testResult6.UpdateTestDesc("DUT Request 0mA and Drawn current " + (avgCurrent * vbusPdrVoltage * 1000).ToString("0#.####") + string.Format("mW at timestamp {0}. Limit [ <= 25mW]", GetSnkCap.dStopTime + 0.01));
                                        }
                                        testObj.TestResultObject.AddTest(testResult6);
                                    }
                                }
                            }
                            testObj.TestResultObject.AddTest(testResult5);
                        }
                    }
                    else
                    {
                        // After a failed swap, a missing VIF also marks the overall status
                        // incomplete; either way, sub-result 2 is added with its failure.
                        if (!ModuleHelper.IsVIFLoaded)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                            testObj.TestResultObject.UpdateTestDesc("Vendor info file is not loaded ");
                        }
                        testObj.TestResultObject.AddTest(testResult2);
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                    testObj.TestResultObject.UpdateTestDesc("Test is not applicable for " + DUTType.DeclaredName() + " DUT's");
                }
            }
            catch (Exception ex)
            {
                operationResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PreDebug, "PD2_CTS_Factory_C1-> POWER_SOURCE_POW_SNK_TRANS_PC()" + ex);
            }
            // Runs after normal completion or a caught exception. The early returns before
            // Start_Service skip it, and the contract-failure return calls it itself.
            objHelper.Stop_Service(testObj.DisplayName, true, testObj);
            return operationResult;
        }
      
    }
}
