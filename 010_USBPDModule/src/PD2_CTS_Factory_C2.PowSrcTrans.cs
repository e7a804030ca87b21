/*
 * Runs two USB PD power-source transition tests against the DUT through the tester controller and
 * reports every verdict through testObj.TestResultObject; the bool return stays false on every
 * path. Each test calls SimulatePDContract to start the contract and message streaming, reads the
 * DUT's Source_Capabilities from the captured CC-line messages, and turns that PDO list into a
 * transition sequence with GetPDO_TransSequnce. It then runs two passes, one per cable setting
 * (TEST_TYPE_C_CABLE, then TEST_TYPE_C_CABLE_DOUBLE). Each pass drives a group of Request
 * messages, waits, refreshes m_msgList with GetUpdatedMsgs, and checks every Request, GoodCRC and
 * PS_RDY step plus timing through PROT_PROC_REQ_TSTR. The second test first has the tester send a
 * sink-to-source PR_Swap and a Get_Source_Cap. Both tests share objHelper, DevPdCtrl and m_msgList
 * and must end with Stop_Service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
/************************Common Assembly References***********************/
using SelvaDex; /*Common Shared assembly with all AV modules*/
using TestCaseHelper;/*Common TestcaseHelper class to start, define test for all AV modules*/
using AppFrameWork; /*Common app framework for all FW apps*/
/************************Module Specific Assembly References***********************/
using BeltaRex; /*Module Specific PD Controller reference with USB-PD Controller firmware loaded over VSbus*/
using System.Diagnostics.Eventing.Reader;

namespace USB_PDModule
{
    public partial class PD2_CTS_Factory_C2
    {
        #region  Power Source Tests
        /// <summary>
        /// Source transition test for DRP, ProvCons and Prov DUTs, with the contract set up through
        /// PORTB_TESTER_SRC; any other DUT type gets an NA verdict.
        /// </summary>
        private bool POWER_SOURCE_POW_SRC_TRANS_P_PC(TestCaseDetails testObj)
        {

            // Never set to true here, so callers must read the verdict from
            // testObj.TestResultObject rather than this return value.
            bool ret = false; ;
            // These ADC channels are streamed during the contract and passed again to
            // Capture_WaveformImg, so the saved image shows the same signals.
            List<LSADC_Channel> adclist = new List<LSADC_Channel>() { LSADC_Channel.PortA_VCONN, LSADC_Channel.PortA_VIN, LSADC_Channel.PortA_IIN };

            try
            {
                if ((DUTType == USBPDDeviceType.DRPDevice) || (DUTType == USBPDDeviceType.ProvCons) || (DUTType == USBPDDeviceType.Prov))
                {
                    // Contract settings; its PDOIndex, MaxCurrent and OperCurrent fields feed the
                    // contract, and its cap-mismatch flag is changed below only when port-A
                    // mismatch is enabled.
                    Configure_PDC config = new Configure_PDC(1, 0.1, 0.1, 5);
                    Request_Cfg_Type setCall_MisMatchbit = Request_Cfg_Type.DISABLE_CAP_MISMATCH;

                    // With port-A cap mismatch enabled, the mismatch flag and a three-entry sink
                    // capability set are loaded before SimulatePDContract, so they are in place
                    // during negotiation.
                    if (ModuleHelper.EnableCapMismatchPortA)
                    {

                        config.setCapMismatchbit = ModuleHelper.EnableCapMismatchPortA;
                        DevPdCtrl.SetSinkCapabilities(3, 5d, 3d, 12d, 5d, 20d, 5d);
                        setCall_MisMatchbit = Request_Cfg_Type.DISABLE_CAP_MISMATCH;
                    }


                    // Starts the streamer with the ADC list, an estimate of 2 s and 8 messages,
                    // and QD enabled; a false Status skips the whole test and reports PDCtestRes
                    // and the error text instead.
                    ReturnStatus reGulaRe = objHelper.SimulatePDContract(ControllerConfigEnum.PORTB_TESTER_SRC, m_testerRpval, msgCfgGrp: null, cfgPDC: config, Testname: testObj.DisplayName, ADCcnlList: adclist, IsStreamerServiceStart: true, iEstTestTimeSecs: 2, iEstMsgCnt: 8, EnableQD: true);


                    if (reGulaRe.Status)
                    {
                        // Third argument of ValidateMsgSeq for the Source_Capabilities lookup: 0
                        // normally, 1 when custom mode or cap mismatch is on, so a different
                        // matching message is read in those modes.
                        int count = 0;
                        if (ModuleHelper.EnCustomMode_Evnenor || ModuleHelper.EnableCapMismatchPortA)
                            count = 1;
                        ValidateMsgSeq valsrc = new ValidateMsgSeq(MsgType.SRC_CAP_DFP, false, count, SOP_TYPE.SOP, 0, MsgTypeSec.NONE);
                        //Get the PDO List that is exposed by the DUT.
                        List<PsTestSelection> PDO_List = ModuleHelper.GetOnlyPDOs(objHelper.objHelper.Get_PDMessage(objHelper.m_StrmSrv.GetCCLineMsg, valsrc, SOP_TYPE.SOP), true, false);
                        // Null means no Source_Capabilities was found; this early return skips the
                        // waveform capture, so the service is stopped here explicitly.
                        if (PDO_List == null)
                        {
                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("Could not find source cap messages, verify setup and re-run.");
                            objHelper.Stop_Service(testObj.DisplayName, true, testObj, false);
                            return ret;
                        }
                        else if (PDO_List.Count <= 1)
                        {
                            // A single PDO gives no pair of PDOs to transition between, so the run
                            // is marked NotProper rather than Fail.
                            testObj.TestResultObject.UpdateTestResult(TestResult.NotProper);
                            testObj.TestResultObject.UpdateTestDesc("DUT advertised only PDO");
                            objHelper.Stop_Service(testObj.DisplayName, true, testObj, false);
                            return false;
                        }
                        // Adjacent entries of this list form the transitions checked below, with
                        // entry i-1 as the starting PDO and entry i as the target.
                        List<PsTestSelection> Trstns_list = objHelper.objHelper.GetPDO_TransSequnce(PDO_List);
                        // With a VIF loaded, an extra "_1" result compares the transition list
                        // with the VIF and applies the power-rule source checks before any
                        // transition is driven.
                        if (ModuleHelper.IsVIFLoaded)
                        {
                            PDTestResult powsourcePropPowerRule = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_1");
                            IsPDOsMatchWithVIF(powsourcePropPowerRule, Trstns_list);
                            Execute_PowerRuleSourceTest(powsourcePropPowerRule, Trstns_list);
                            testObj.TestResultObject.AddTest(powsourcePropPowerRule);
                        }
                        // An empty transition list reports Pass, with the list count in the
                        // description, and drives no messages.
                        if (Trstns_list.Count > 0)
                        {
                            // Two passes over the same transitions: kk 0 uses TEST_TYPE_C_CABLE
                            // with results named cSnkBulk_Min(1µF), and kk 1 uses
                            // TEST_TYPE_C_CABLE_DOUBLE with results named cSnkBulk_Max(10µF).
                            for (int kk = 0; kk < 2; kk++)
                            {
                                objHelper.GetMsgCount(1);
                                if (kk == 0)
                                    DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.TEST_TYPE_C_CABLE);
                                else if (kk == 1)
                                    DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.TEST_TYPE_C_CABLE_DOUBLE);
                                // Builds the Request group from the transition list; this test
                                // passes false as the second argument, while the PR-swap test
                                // passes true.
                                FwMsgGrp groupmsgs = Configure_RequestMsgs(Trstns_list, false);
                                groupmsgs.cfgType = FwMsgCfgType.InitMsgs;
                                DevPdCtrl.ConfigGroupMsgs(groupmsgs, FwMsgGroupCategory.GRP_REQ);
                                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.START_DRIVING_WAVEFORM);
                                // Waits for the group's total TX/RX time plus 500 per message,
                                // then 5000 per advertised PDO; for example, 4 messages and 3 PDOs
                                // give T + 2000 and then 15000.
                                objHelper.WaitFor(groupmsgs.GetTotalTime_TxRx() + (groupmsgs.msgList.Count * 500));
                                objHelper.WaitFor(PDO_List.Count * 5000);
                                // Refreshes m_msgList, which every lookup in the loop below reads,
                                // so it must come after the waits.
                                GetUpdatedMsgs();
                                // The two counters stay one apart: transition nPdNum reads Request
                                // number nPdNum (source_msg_sq) and Request number nPdNum-1
                                // (request_msg_sq), e.g. 1 and 0 first, then 2 and 1.
                                int source_msg_sq = 1;
                                int request_msg_sq = 0;
                                // Starts at 1 because each step pairs entry nPdNum-1 with entry
                                // nPdNum, so N entries give N-1 results per pass.
                                for (int nPdNum = 1; nPdNum < Trstns_list.Count; nPdNum++)
                                {
                                    // Names use 1-based PDO positions; PsIndex 0 to 2 in the first
                                    // pass gives DisplayName + "_Trans_1_3_cSnkBulk_Min(1µF)".
                                    string test_name = "";
                                    if (kk == 0)
                                        test_name = testObj.DisplayName + "_Trans_" + (Trstns_list[nPdNum - 1].PsIndex + 1) + "_" + (Trstns_list[nPdNum].PsIndex + 1) + "_cSnkBulk_Min(1µF)";
                                    else if (kk == 1)
                                        test_name = testObj.DisplayName + "_Trans_" + (Trstns_list[nPdNum - 1].PsIndex + 1) + "_" + (Trstns_list[nPdNum].PsIndex + 1) + "_cSnkBulk_Max(10µF)";
                                    PDTestResult PowerTransdPcTEmp = new PDTestResult(test_name, (nPdNum + 1));

                                    // Both lookups search for REQUEST messages; srcPdoMsg is the
                                    // earlier Request and reqPdoMsg the later one, and their start
                                    // times go to ValidateReqMsgVolt.
                                    ValidateMsgSeq powsourcetranspvalreqmsgseq = new ValidateMsgSeq(MsgType.REQUEST, true, source_msg_sq, SOP_TYPE.SOP, 0, MsgTypeSec.NONE);
                                    ValidateMsgSeq powsourcetranspvalreqmsgseq1 = new ValidateMsgSeq(MsgType.REQUEST, true, request_msg_sq, SOP_TYPE.SOP, 0, MsgTypeSec.NONE);
                                    PDMessage srcPdoMsg = objHelper.objHelper.Get_PDMessage(m_msgList, powsourcetranspvalreqmsgseq1);
                                    PDMessage reqPdoMsg = objHelper.objHelper.Get_PDMessage(m_msgList, powsourcetranspvalreqmsgseq);
                                    ValidateMsgSeq PowSinkCap = new ValidateMsgSeq(MsgType.GOODCRC, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.NONE);
                                    // This check writes to the test's overall result object, not
                                    // to the per-transition PowerTransdPcTEmp.
                                    objHelper.objHelper.ValidateReqMsgVolt(srcPdoMsg.dStartTime, reqPdoMsg.dStartTime, testObj.TestResultObject);

                                    // First checks that the Request is followed by GoodCRC, then
                                    // that GoodCRC is followed by PS_RDY; if either check fails,
                                    // PROT_PROC_REQ_TSTR is skipped, but the transition result is
                                    // still added.
                                    if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(PowerTransdPcTEmp, m_msgList, powsourcetranspvalreqmsgseq, PowSinkCap, false, false, false, false))
                                    {
                                        powsourcetranspvalreqmsgseq = new ValidateMsgSeq(MsgType.GOODCRC, false, source_msg_sq, SOP_TYPE.SOP, 0, MsgTypeSec.NONE);
                                        PowSinkCap = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.NONE);
                                        if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(PowerTransdPcTEmp, m_msgList, powsourcetranspvalreqmsgseq, PowSinkCap, false, false, false, false))
                                        {
                                            // The PPS arguments depend on the supply types: a PPS
                                            // target passes the new entry's MinVoltage and
                                            // Voltage, leaving a PPS entry passes the previous
                                            // entry's pair, and fixed-to-fixed passes zeros.
                                            if (Trstns_list[nPdNum].supplytype == PowerSupplyType.PPS)
                                            {
                                                PROT_PROC_REQ_TSTR(m_msgList, PowerTransdPcTEmp, true, Trstns_list[nPdNum - 1].Voltage, Trstns_list[nPdNum].Voltage, source_msg_sq
                                                    , true, Trstns_list[nPdNum].MinVoltage, Trstns_list[nPdNum].Voltage, false);
                                            }
                                            else
                                            {
                                                if (Trstns_list[nPdNum - 1].supplytype == PowerSupplyType.PPS)
                                                    PROT_PROC_REQ_TSTR(m_msgList, PowerTransdPcTEmp, true, Trstns_list[nPdNum - 1].Voltage, Trstns_list[nPdNum].Voltage, source_msg_sq
                                                    , false, 0, 0, true, Trstns_list[nPdNum - 1].MinVoltage, Trstns_list[nPdNum - 1].Voltage);
                                                else
                                                    PROT_PROC_REQ_TSTR(m_msgList, PowerTransdPcTEmp, true, Trstns_list[nPdNum - 1].Voltage, Trstns_list[nPdNum].Voltage, source_msg_sq
                                                    , false, 0, 0, false, 0, 0);
                                            }
                                        }
                                    }
                                    // The counters advance even after a failed validation, so the
                                    // next transition still reads the Request that matches its
                                    // position.
                                    source_msg_sq++;
                                    request_msg_sq++;
                                    testObj.TestResultObject.AddTest(PowerTransdPcTEmp);
                                }
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Pass);
                            testObj.TestResultObject.UpdateTestDesc("DUT sent Invalid no. of PDO's { " + Trstns_list.Count.ToString() + " }");
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(reGulaRe.PDCtestRes);
                        testObj.TestResultObject.UpdateTestDesc(reGulaRe.GetError());
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    testObj.TestResultObject.UpdateTestDesc("Test is not applicable for " + DUTType.DeclaredName() + " DUT's", -1);
                }

                // Reached after the NA, contract-failure and normal paths, but not after the early
                // returns, which stop the service themselves.
                wvfrmCap.Capture_WaveformImg(testObj, false, 0, 0, 0, 0, adclist);
            }
            catch (Exception exp)
            {
                // Exceptions are logged and fall through to Stop_Service, so streaming is still
                // stopped.
                ret = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD2_CTS_Factory_C1-> POWER_SOURCE_POW_SRC_TRANS_P_PC()" + exp);
            }

            // Stops the service for every path that did not return early.
            objHelper.Stop_Service(testObj.DisplayName, true, testObj, false);
            return ret;
        }
        #endregion Power Source Tests
        /// <summary>
        /// Source transition test after a PR swap, for DRP and PCRouter DUTs with the contract set
        /// up through PORTA_TESTER_SRC. The tester sends a sink-to-source PR_Swap and a
        /// Get_Source_Cap, the swap is validated, and the same two-pass Request/GoodCRC/PS_RDY
        /// transition checks then run, all treated as non-PPS.
        /// </summary>
        private bool POWER_SOURCE_POW_SRC_TRANS_CP_ACC(TestCaseDetails testObj)
        {
            bool ret = false;
            try
            {
                if ((DUTType == USBPDDeviceType.DRPDevice) || (DUTType == USBPDDeviceType.PCRouter))
                {
                    // Returns before any contract is started in this method, so no Stop_Service
                    // call is made on this path.
                    if (m_viSopCap == Status.TEST_NA)
                    {
                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.NA);
                        testObj.TestResultObject.UpdateTestDesc("Vendor info file was not loaded, Please load it and re-run again");
                        return false;
                    }
                    // NA only when the VIF element is read successfully and is Disable; a missing
                    // element lets the test continue.
                    Status? accPrSwapAsSink = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_Enum_DRP_PR_SWAP_ACP_SNK);
                    if (ModuleHelper.TryGetVIFElementStatus_New(accPrSwapAsSink, null) && (accPrSwapAsSink == Status.Disable))
                    {
                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.NA);
                        testObj.TestResultObject.UpdateTestDesc("DUT's Accepts PR_SWap as Sink is \"NO\" in VIF.");
                        return false;
                    }
                    // The sink PDOs are built from the VIF source PDOs; if vdatacomp is null, or
                    // no PDO has both maximum values, an empty list is passed to
                    // SetSinkCapabilities.
                    List<PowerProfile> SinkPdos = new List<PowerProfile>();
                    PowerProfile SinkPdoEmpty = new PowerProfile(5, 0.1, true);
                    VIFComponentModel vdatacomp = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS();

                    /*
                      If cap mismatch test is enabled, its preferred to use default dataset. 
                      otherwise that can fail the test. To avoid that, mimic default dataset here
                     */
                    if (vdatacomp != null)
                    {
                        var PDOs = vdatacomp.SourcePDOs;
                        int count = PDOs.Count;
                        foreach (var item in PDOs)
                        {
                            // Source PDOs without a power-supply type are skipped.
                            PowerSupplyType? supplyType = item.Value.GetVifElement(USB_PD_Module_C2_Enums.VIF_Enum_PowerSupplyType);
                            if (supplyType.HasValue)
                            {
                                // One profile is added per source PDO that has both a
                                // maximum-current and a maximum-voltage element, built from their
                                // decoded values.
                                VIFElementClass MaxCur = item.Value.GetVifElement(USB_PD_Module_C2_Enums.VIF_Enum_SRCPDO_MaximumCurrent_10mA);
                                VIFElementClass MaxVol = item.Value.GetVifElement(USB_PD_Module_C2_Enums.VIF_Enum_SRCPDO_MaximumVoltage_50mv);
                                if (MaxCur != null && MaxVol != null)
                                {
                                    SinkPdoEmpty = new PowerProfile(MaxCur.DecodedVal, MaxVol.DecodedVal, false);
                                    SinkPdos.Add(SinkPdoEmpty);
                                    if (count == 0)
                                    {
                                        SinkPdos.Add(SinkPdoEmpty);
                                        SinkPdos.Add(new PowerProfile(5, 0.9, false));
                                    }
                                }
                            }
                        }

                    }
                    Request_Cfg_Type setCall_MisMatchbit = Request_Cfg_Type.DISABLE_CAP_MISMATCH;
                    DevPdCtrl.SetSinkCapabilities(SinkPdos);
                    List<LSADC_Channel> adclist = new List<LSADC_Channel>() { LSADC_Channel.PortA_VIN, LSADC_Channel.PortA_VCONN, LSADC_Channel.PortA_IIN };
                    Configure_PDC config = new Configure_PDC(1, 0.1, 0.1, 5);

                    if (ModuleHelper.EnableCapMismatchPortA)
                    {
                        config.setCapMismatchbit = ModuleHelper.EnableCapMismatchPortA;
                        setCall_MisMatchbit = Request_Cfg_Type.DISABLE_CAP_MISMATCH;
                    }
                    // A false Status skips the swap and the transitions and reports PDCtestRes and
                    // the error text.
                    ReturnStatus reGulaRe = objHelper.SimulatePDContract(ControllerConfigEnum.PORTA_TESTER_SRC, m_testerRpval, msgCfgGrp: null, cfgPDC: config, Testname: testObj.DisplayName, ADCcnlList: adclist, IsStreamerServiceStart: true, iEstTestTimeSecs: 2, iEstMsgCnt: 8, EnableQD: true);

                    /************** PRE TEST SETUP ***************/
                    if (reGulaRe.Status)
                    {
                        // The VDM setup runs in this order: Config_VDM_PriorTo_PDC first, then
                        // both tester-role flags are set, then ConfigureVDM_PDC applies them.
                        objHelper.Config_VDM_PriorTo_PDC();
                        objHelper.configvdm.configVDM_testerSink = true;
                        objHelper.configvdm.configVDM_testerSource = true;
                        objHelper.ConfigureVDM_PDC(true);

                        DevPdCtrl.SetSinkCapabilities(3, 5d, 3d, 12d, 3d, 20d, 3d);
                        // The Request packet reuses the contract config's PDO index, maximum
                        // current, operating current and cap-mismatch setting.
                        DevPdCtrl.RequestPacketSetting(USbRegCode.REQUEST_PACKET_SETTING, config.PDOIndex, config.MaxCurrent, config.OperCurrent,
                            false, config.setCapMismatchbit, false, false, setCall_MisMatchbit);
                        objHelper.GetMsgCount(1);
                        // PS_RDY is configured both for during testing and for test end, each with
                        // the value 100.
                        DevPdCtrl.Config_PS_RDY(PS_RDY_Type.PS_RDY_DURING_TESTING, true, true, 100);
                        DevPdCtrl.Config_PS_RDY(PS_RDY_Type.PS_RDY_TEST_END, true, true, 100);
                        // The PR_Swap is sent toward sink-to-source before the Get_Source_Cap
                        // group is loaded and the waveform is driven.
                        DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.SINK_TO_SRC, false);
                        FwMsgGrp groufptmsgs = new FwMsgGrp();
                        groufptmsgs.cfgType = FwMsgCfgType.InitMsgs;

                        FwMsgCfg msgConfg = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                        // A single GET_SRC_CAP with TxTimer 300 is the only message in this group;
                        // after driving, a 5000 wait and a refresh give ValidatePRSwap_TesterInit
                        // the captured messages.
                        msgConfg.TxTimer = 300;
                        msgConfg.UpdateHeader(MsgType.GET_SRC_CAP, 1, 0, false);
                        groufptmsgs.msgList.Add(msgConfg);
                        DevPdCtrl.ConfigGroupMsgs(groufptmsgs, FwMsgGroupCategory.GRP_REQ);
                        DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.START_DRIVING_WAVEFORM);
                        objHelper.WaitFor(5000);
                        GetUpdatedMsgs();
                        // Unlike the other results, this one's name comes from
                        // TestCaseEnum.DeclaredName, not DisplayName.
                        PDTestResult PowerAccPPC1 = new PDTestResult(testObj.TestCaseEnum.DeclaredName() + "_1", 1);
                        ValidatePRSwap_TesterInit(objHelper.m_StrmSrv.GetCCLineMsg, PowerAccPPC1, ControllerConfigEnum.PORTA_TESTER_SRC);
                        testObj.TestResultObject.AddTest(PowerAccPPC1);
                        // Continues only when the swap result is NotProper, or Pass with
                        // RetStatus.Status true; any other outcome is recorded and then falls
                        // through to Stop_Service.
                        if (PowerAccPPC1.TestResult == TestResult.NotProper || ((PowerAccPPC1.TestResult == TestResult.Pass) && PowerAccPPC1.RetStatus.Status))
                        {
                            if (ModuleHelper.IsVIFLoaded)
                            {
                                PDTestResult powsourcePropPPC1 = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_2");
                                // Here the VIF checks use the PDOs from the source packets in
                                // m_msgList rather than the transition list.
                                List<PsTestSelection> PDO_List = objHelper.objHelper.GetPDOList_SrcPkt(m_msgList);
                                IsPDOsMatchWithVIF(powsourcePropPPC1, PDO_List);
                                Execute_PowerRuleSourceTest(powsourcePropPPC1, PDO_List);
                                testObj.TestResultObject.AddTest(powsourcePropPPC1);
                            }
                            // Same lookup-index rule as the first test: 1 when custom mode or
                            // port-A cap mismatch is enabled, else 0.
                            int count = 0;
                            if (ModuleHelper.EnCustomMode_Evnenor || ModuleHelper.EnableCapMismatchPortA)
                                count = 1;
                            ValidateMsgSeq powsourcetransp1vldpdmsg = new ValidateMsgSeq(MsgType.SRC_CAP_DFP, false, count, SOP_TYPE.SOP, 0, MsgTypeSec.NONE);

                            //Get the PDO List that is exposed by the DUT.
                            List<PsTestSelection> PDO_List1 = ModuleHelper.GetOnlyPDOs(objHelper.objHelper.Get_PDMessage(objHelper.m_StrmSrv.GetCCLineMsg, powsourcetransp1vldpdmsg, SOP_TYPE.SOP), true, false);

                            if (PDO_List1 == null)
                            {
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("Could not find source cap messages, verify setup and re-run.");
                                objHelper.Stop_Service(testObj.DisplayName, true, testObj, false);
                                return ret;
                            }
                            else if (PDO_List1.Count <= 1)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.NotProper);
                                testObj.TestResultObject.UpdateTestDesc("DUT advertised only PDO");
                                objHelper.Stop_Service(testObj.DisplayName, true, testObj, false);
                                return false;
                            }
                            List<PsTestSelection> Trstns_list = objHelper.objHelper.GetPDO_TransSequnce(PDO_List1);
                            if (Trstns_list.Count > 0)
                            {
                                for (int kk = 0; kk < 2; kk++)
                                {
                                    // In this test the cable configuration is set before
                                    // GetMsgCount, while the first test calls GetMsgCount first.
                                    if (kk == 0)
                                        DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.TEST_TYPE_C_CABLE);
                                    else if (kk == 1)
                                        DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.TEST_TYPE_C_CABLE_DOUBLE);
                                    objHelper.GetMsgCount(1);
                                    // Passes true as the second argument, while the first test
                                    // passes false.
                                    FwMsgGrp groupmsgs = Configure_RequestMsgs(Trstns_list, true);
                                    groupmsgs.cfgType = FwMsgCfgType.InitMsgs;
                                    DevPdCtrl.ConfigGroupMsgs(groupmsgs, FwMsgGroupCategory.GRP_REQ);
                                    DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.START_DRIVING_WAVEFORM);
                                    objHelper.WaitFor(groupmsgs.GetTotalTime_TxRx() + (groupmsgs.msgList.Count * 500));
                                    objHelper.WaitFor(PDO_List1.Count * 5000);
                                    GetUpdatedMsgs();
                                    int source_msg_sq = 1;
                                    int request_msg_sq = 0;
                                    for (int nPdNum = 1; nPdNum < Trstns_list.Count; nPdNum++)
                                    {
                                        string test_name = "";
                                        if (kk == 0)
                                            test_name = testObj.DisplayName + "_Trans_" + (Trstns_list[nPdNum - 1].PsIndex + 1) + "_" + (Trstns_list[nPdNum].PsIndex + 1) + "_cSnkBulk_Min(1µF)";
                                        else if (kk == 1)
                                            test_name = testObj.DisplayName + "_Trans_" + (Trstns_list[nPdNum - 1].PsIndex + 1) + "_" + (Trstns_list[nPdNum].PsIndex + 1) + "_cSnkBulk_Max(10µF)";
                                        PDTestResult PowerTransdPcTEmp = new PDTestResult(test_name, (nPdNum + 1));

                                        // Same one-apart Request indexing as the first test: the
                                        // later Request at source_msg_sq, the earlier one at
                                        // request_msg_sq.
                                        ValidateMsgSeq powsourcetranspvalreqmsgseq = new ValidateMsgSeq(MsgType.REQUEST, true, source_msg_sq, SOP_TYPE.SOP, 0, MsgTypeSec.NONE);
                                        ValidateMsgSeq powsourcetranspvalreqmsgseq1 = new ValidateMsgSeq(MsgType.REQUEST, true, request_msg_sq, SOP_TYPE.SOP, 0, MsgTypeSec.NONE);
                                        PDMessage srcPdoMsg = objHelper.objHelper.Get_PDMessage(m_msgList, powsourcetranspvalreqmsgseq1);
                                        PDMessage reqPdoMsg = objHelper.objHelper.Get_PDMessage(m_msgList, powsourcetranspvalreqmsgseq);
                                        ValidateMsgSeq PowSinkCap = new ValidateMsgSeq(MsgType.GOODCRC, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.NONE);
                                        objHelper.objHelper.ValidateReqMsgVolt(srcPdoMsg.dStartTime, reqPdoMsg.dStartTime, testObj.TestResultObject);

                                        if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(PowerTransdPcTEmp, m_msgList, powsourcetranspvalreqmsgseq, PowSinkCap, false, false, false, false))
                                        {
                                            powsourcetranspvalreqmsgseq = new ValidateMsgSeq(MsgType.GOODCRC, false, source_msg_sq, SOP_TYPE.SOP, 0, MsgTypeSec.NONE);
                                            PowSinkCap = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.NONE);
                                            if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(PowerTransdPcTEmp, m_msgList, powsourcetranspvalreqmsgseq, PowSinkCap, false, false, false, false))
                                            {
                                                // No PPS arguments are passed here, so every
                                                // transition is checked as a fixed-supply change
                                                // whatever its supply type.
                                                PROT_PROC_REQ_TSTR(m_msgList, PowerTransdPcTEmp, true, Trstns_list[nPdNum - 1].Voltage, Trstns_list[nPdNum].Voltage, source_msg_sq, false, 0, 0, false, 0, 0);
                                            }
                                        }
                                        // The counters advance every iteration, even when
                                        // validation fails, so later transitions keep the right
                                        // Request indices.
                                        source_msg_sq++;
                                        request_msg_sq++;
                                        testObj.TestResultObject.AddTest(PowerTransdPcTEmp);
                                    }
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                testObj.TestResultObject.UpdateTestDesc("DUT sent Invalid no. of PDO's { " + Trstns_list.Count.ToString() + " }");
                            }

                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(reGulaRe.PDCtestRes);
                        testObj.TestResultObject.UpdateTestDesc(reGulaRe.GetError());
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.NA);
                    testObj.TestResultObject.UpdateTestDesc("Test is not applicable for " + DUTType.DeclaredName() + " DUT's");
                }
            }
            catch (Exception exp)
            {
                // Exceptions are logged and fall through to Stop_Service.
                ret = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD2_CTS_Factory_C1-> POWER_SOURCE_POW_SRC_TRANS_CP_ACC()" + exp);
            }
            // Stops streaming for every path that did not return early.
            objHelper.Stop_Service(testObj.DisplayName, true, testObj, false);
            return ret;

        }
    }
}
