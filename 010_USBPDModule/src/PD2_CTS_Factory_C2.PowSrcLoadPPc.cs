/*
 * Runs a USB PD power-source load test against the device under test. It initialises the
 * controller, simulates a contract, reads the latest Source_Capabilities, and for each advertised
 * PDO that is not VAR_SUPPLY requests it and steps an electronic load through a fixed current
 * profile. Each PDO's captured messages are stored in a Loadparams entry, and the entries are only
 * validated after a tester Hard Reset. The validation covers request timing, transition checks and
 * VBUS/IBUS limits. A final request for 0.01 A above the last PDO's maximum must be rejected.
 * IsPDOsMatchWithVIF compares the VIF's source PDOs with the advertised list when a VIF is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using BeltaRex;
using AppFrameWork;
using NorveVo;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class PD2_CTS_Factory_C2
    {
        #region CTS Power Source Validation - Power Rule Check_1_1_10_1

        /// <summary>
        /// Results are written into testObj.TestResultObject and its sub-results rather than into
        /// the return value. Every exit path that leaves through the normal flow or the catch calls
        /// Stop_Service. The early returns for missing capabilities and user abort call
        /// Stop_Service themselves before returning.
        /// </summary>
        bool POWER_SOURCE_POW_SRC_LOAD_P_PC(TestCaseDetails testObj)
        {
            bool bresult = false;
            try
            {
                // Becomes true only when port A capability mismatch is enabled. It is then passed
                // to every load-loop and over-current request setting, so those requests carry the
                // mismatch flag.
                bool isVbusMismatch = false;
                //Initialize the PDSTAck configuration

                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.PDStack_Init);

                // The power-role, data-role and VCONN swaps are issued in this order right after
                // the stack init and before the contract is simulated.
                DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.SOURCE, false, false);
                DevPdCtrl.SendDRSwap(DR_SWAP_ENUM.DFP);
                DevPdCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.EnableVCONN, false, false);

                // The same four ADC channels go to the contract simulation here and to the
                // waveform capture at the end of the test.
                List<LSADC_Channel> adcchls = new List<LSADC_Channel>() { LSADC_Channel.A1_5V, LSADC_Channel.A1_12V, LSADC_Channel.A2_5V, LSADC_Channel.A2_12V };
                // setCapMismatchbit is set on this object only when port A mismatch is enabled;
                // the constructor arguments are passed through unchanged.
                Configure_PDC configObj = new Configure_PDC(1, 0.1, 0.1, 5);
                // dMvar is MisMatch on both paths. It is used only for the PDTestMisc1 request in
                // the load loop, while the PDTestMsg2 request always uses the Usb type.
                Request_Cfg_Type dMvar = Request_Cfg_Type.MisMatch;
                if (ModuleHelper.EnableCapMismatchPortA)
                {
                    configObj.setCapMismatchbit = ModuleHelper.EnableCapMismatchPortA;
                    isVbusMismatch = true;
                    dMvar = Request_Cfg_Type.MisMatch;
                }
                // If this contract simulation fails, control goes to the else branch near the end.
                // That branch records the returned status and error, and no PDO, hard reset or
                // reject checks run.
                ReturnStatus retObj = objHelper.SimulatePDContract(ControllerConfigEnum.PDS_ACK, m_testerRpval, null, configObj, testObj.DisplayName, false, adcchls, true, 2, 8, true, false, true, false, false, true, true);
                // Holds the VIF match and power-rule results. It is added to the test object only
                // when a VIF is loaded.
                PDTestResult testResultObj = new PDTestResult(testObj.TestCaseEnum, "Power Rules Check");
                if (retObj.Status == true)
                {
                    // The base wait is 7 s. Custom mode or port A mismatch adds another 7 s and
                    // sets exirm to 1, which is handed to the Source_Capabilities search below.
                    objHelper.WaitFor(7000);
                    int exirm = 0;
                    if (ModuleHelper.EnCustomMode_Evnenor || ModuleHelper.EnableCapMismatchPortA)
                    {
                        objHelper.WaitFor(7000); exirm = 1;
                    }
                    ValidateMsgSeq valObj = new ValidateMsgSeq(MsgType.Source_Capabilities, false, exirm);
                    // The search runs from the end of the CC-line message list, so the most recent
                    // Source_Capabilities is the one used to build the PDO list.
                    PDMessage srcCapmesg = objHelper.objHelper.GetPDMessage_From_Lastindex(objHelper.m_StrmSrv.GetCCLineMsg, valObj, SOP_TYPE.SOP, null);
                    // Without capabilities there is nothing to test. The test is marked ERROR, the
                    // service is stopped and the method returns immediately.
                    if (srcCapmesg == null)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.ERROR);
                        testObj.TestResultObject.UpdateTestDesc("Could not find source cap messages, verify setup and re-run.", -1, false);
                        objHelper.Stop_Service(testObj.DisplayName, true, testObj, false, null);
                        return bresult;
                    }
                    // Each entry's PsIndex + 1 is used as the PDO number in every request below.
                    // Entries are tested in list order.
                    List<PsTestSelection> onlyPDOs = ModuleHelper.GetOnlyPDOs(srcCapmesg, true, false);
                    if (ModuleHelper.IsVIFLoaded)
                    {
                        IsPDOsMatchWithVIF(testResultObj, onlyPDOs);
                        Execute_PowerRuleSourceTest(testResultObj, onlyPDOs);
                        testResultObj.MapPacketDetails(srcCapmesg, testResultObj);
                        testObj.TestResultObject.AddTest(testResultObj);
                    }
                    // llst collects one Loadparams per tested PDO. Phase one only captures
                    // messages into it; phase two, after the Hard Reset, validates them.
                    List<Loadparams> llst = new List<Loadparams>();
                    // With an empty PDO list, the load, Hard Reset and over-current reject tests
                    // are all skipped. Only the waveform capture and stop remain.
                    if (onlyPDOs.Count > 0)
                    {
                        // testResultObj1 is declared here and reused in the validation loop for
                        // transition and zero-load sub-results.
                        PDTestResult testResultObj1 = null;
                        Loadparams prevPDO = null;
                        double lastVoltage = 5;

                        for (int indr = 0; indr < onlyPDOs.Count; indr++)
                        {
                            // VAR_SUPPLY PDOs are skipped here, so no Loadparams entry is created
                            // for them.
                            if (onlyPDOs[indr].supplytype == PowerSupplyType.VAR_SUPPLY)
                                continue;

                            List<double> ccCurrInc = new List<double>();

                            // For indr 1 with a 9 V, 3 A PDO, the name reads "Power Source Load
                            // test - PDO#2, " followed by the voltage with one decimal and the
                            // current with two.
                            string test_name = "Power Source Load test - PDO#" + (indr + 1) + ", " + GetFormattedDecimalNumber(onlyPDOs[indr].Voltage, 1) + "V" + " @ " + GetFormattedDecimalNumber(onlyPDOs[indr].Current, 2) + "A";
                            prevPDO = new Loadparams(test_name, indr + 1);

                            // Each capture window follows the same pattern: GetMsgCount(1), then
                            // the stimulus, then a wait, then GetUpdatedMsgs(0). m_msgList is read
                            // only after GetUpdatedMsgs.
                            objHelper.GetMsgCount(1);
                            //Set current for 1st request message
                            DevPdCtrl.RequestPacketSetting(USbRegCode.PDTestMisc1, (uint)(onlyPDOs[indr].PsIndex + 1), onlyPDOs[indr].Current, onlyPDOs[indr].Current, false, isVbusMismatch, true, false, dMvar, true, false, false, false);
                            DevPdCtrl.RequestPacketSetting(USbRegCode.PDTestMsg2, (uint)(onlyPDOs[indr].PsIndex + 1), onlyPDOs[indr].Current, onlyPDOs[indr].Current, false, isVbusMismatch, true, false, Request_Cfg_Type.Usb, true, false, false, false);
                            prevPDO.dCurrent = onlyPDOs[indr].Current;
                            // For a VARIABLE PDO, only the min and max voltages are stored and
                            // dVoltage is left unassigned. Later code uses psind to decide which
                            // of the two fields applies.
                            if (onlyPDOs[indr].supplytype == PowerSupplyType.VARIABLE)
                            {
                                prevPDO.dMinvoltVS = onlyPDOs[indr].MinVoltage;
                                prevPDO.dMaxvoltVS = onlyPDOs[indr].Voltage;
                            }
                            else
                                prevPDO.dVoltage = onlyPDOs[indr].Voltage;

                            prevPDO.PDOInd = (onlyPDOs[indr].PsIndex + 1);
                            // A user abort is checked here, before the 15 s wait, and again after
                            // the load sequence. Either check ends the whole test with ERROR.
                            if (objHelper.IsuserStopped())
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.ERROR);
                                testObj.TestResultObject.UpdateTestDesc("Test was aborted by User.", -1, false);
                                objHelper.Stop_Service(testObj.DisplayName, true, testObj, false, null);
                                return false;
                            }
                            objHelper.WaitFor(15000);
                            // The messages captured since the request setting are copied into
                            // Reqmsgs. Both the load steps and the later transition validation
                            // search this list.
                            GetUpdatedMsgs(0);
                            //Add request messages to prevPDO
                            prevPDO.Reqmsgs.AddRange(m_msgList);

                            PDMessage Reqpackmsg = null; PDMessage prevmsg = null; PDMessage nextmsg = null;
                            // Looks up the Request for this PDO number at full current inside
                            // Reqmsgs. It returns the request and its neighbouring messages
                            // through the out parameters.
                            ReturnStatus retobj = objHelper.objHelper.GetRequestPacket(prevPDO.Reqmsgs, (onlyPDOs[indr].PsIndex + 1), onlyPDOs[indr].Current, 0, out Reqpackmsg, out prevmsg, out nextmsg);
                            if (retobj.Status == true)
                            {
                                //Verify GoodCRC
                                ValidateMsgSeq valobj = new ValidateMsgSeq(MsgType.GoodCRC, true);
                                ValidateMsgSeq valobj1 = new ValidateMsgSeq(MsgType.Request);
                                // Two sequence checks must pass before the load is applied: first
                                // GoodCRC against Request, then Request followed by Accept. If
                                // either fails, the PDO is still added with no load messages.
                                if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(prevPDO.PDOTestresult, m_msgList, valobj, valobj1, false, false, false, false) == true)
                                {
                                    valobj = new ValidateMsgSeq(MsgType.Request);
                                    valobj1 = new ValidateMsgSeq(MsgType.Accept);
                                    if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(prevPDO.PDOTestresult, m_msgList, valobj, valobj1, false, false, false, false) == true)
                                    {
                                        //Initialize all DUTMsgcaptureObj, with Request message details
                                        prevPDO.PDOTestresult.ProtCaptureIndex = Reqpackmsg.ActualGlobalIndex;
                                        // The PDO result's capture window starts at the accepted
                                        // Request, so the report points at the negotiation that
                                        // began this PDO.
                                        prevPDO.PDOTestresult.dStartCapTime = Reqpackmsg.dStartTime;
                                        prevPDO.PDOTestresult.dStopCapTime = Reqpackmsg.dStopTime;
                                        //Add current increment portions
                                        ccCurrInc.Add(0); ccCurrInc.Add(25); ccCurrInc.Add(50); ccCurrInc.Add(75); ccCurrInc.Add(100);
                                        ccCurrInc.Add(75); ccCurrInc.Add(50); ccCurrInc.Add(25); ccCurrInc.Add(0);
                                        prevPDO.CurrentIncLst.AddRange(ccCurrInc);
                                        objHelper.GetMsgCount(1);
                                        // The load is switched on here (third argument true)
                                        // before the message group runs. The matching call after
                                        // the capture switches it off again.
                                        DevPdCtrl.ConfigEload(1, 0, true, 0, false, 100, VCONNLoading.NONE, true);
                                        // Configure_Current builds the firmware message group from
                                        // the PDO and the percentage list. Set_Tester_PDC then
                                        // starts it, and the wait is the group's total Tx/Rx time
                                        // plus 8 s.
                                        FwMsgGrp grp1 = Configure_Current(onlyPDOs[indr], ccCurrInc);
                                        grp1.cfgType = FwMsgCfgType.Normal;
                                        DevPdCtrl.ConfigGroupMsgs(grp1, FwMsgGroupCategory.UNSOPECIFIED);
                                        DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.Set_Tester_PDC);
                                        objHelper.WaitFor(grp1.GetTotalTime_TxRx() + 8000);
                                        GetUpdatedMsgs(0);
                                        // incLoadmsgs keeps the messages captured during the load
                                        // steps. Both the loop below and the validation phase
                                        // search it.
                                        prevPDO.incLoadmsgs.AddRange(m_msgList);

                                        DevPdCtrl.ConfigEload(1, 0, false, 0, false, 100, VCONNLoading.NONE, true);
                                        if (objHelper.IsuserStopped())
                                        {
                                            prevPDO.PDOTestresult.UpdateTestResult(TestResult.ERROR);
                                            prevPDO.PDOTestresult.UpdateTestDesc("This test was aborted by User.", -1, false);
                                            objHelper.Stop_Service(testObj.DisplayName, true, testObj, false, null);
                                            return false;
                                        }
                                        int inpref = 0;
                                        int inpref2 = 0;
                                        // Starts at index 1 because step 0 is the unloaded start.
                                        // inpref2 is moved past each found request, so every
                                        // search begins after the previous match and the steps
                                        // must appear in order.
                                        for (int prind = 1; prind < ccCurrInc.Count; prind++)
                                        {
                                            // The expected request current is the PDO current
                                            // times percent / 100. For a 3 A PDO at prind 2, this
                                            // gives 3 * 50 / 100 = 1.5 A.
                                            retobj = objHelper.objHelper.GetRequestPacket(prevPDO.incLoadmsgs, (onlyPDOs[indr].PsIndex + 1), onlyPDOs[indr].Current * (ccCurrInc[prind] / 100), 0, out Reqpackmsg, out prevmsg, out nextmsg, inpref, inpref2);
                                            inpref2 = (retobj.iPrevmsgInd + 1);
                                            // A missing step is recorded on the PDO result, but
                                            // the loop carries on with the remaining steps.
                                            if (retobj.Status == false)
                                            {
                                                prevPDO.PDOTestresult.UpdateTestResult(retobj.PDCtestRes);
                                                prevPDO.PDOTestresult.UpdateTestDesc(retobj.GetError(), -1, false);
                                            }
                                        }
                                    }

                                }
                            }
                            else
                            {
                                // The full-current request was not found, so its status and error
                                // go to the PDO result. The PDO is still added to llst below.
                                prevPDO.PDOTestresult.UpdateTestResult(retobj.PDCtestRes);
                                prevPDO.PDOTestresult.UpdateTestDesc(retobj.GetError(), -1, false);
                            }
                            // Reached for every non-VAR_SUPPLY PDO whatever the outcome, so phase
                            // two reports each one.
                            llst.Add(prevPDO);
                        }
                        //Validate PDO Test on hardreset

                        string testname_hr = "Tester sends HardReset message and expects DUT to recover PD negotiation";
                        PDTestResult testobj = new PDTestResult(testname_hr, 0);

                        objHelper.GetMsgCount(1);
                        objHelper.WaitFor(5000);
                        // The CC-line count before the Hard Reset is used below as the starting
                        // point when searching for the Hard_Reset message.
                        int lastmsgcnt = objHelper.m_StrmSrv.GetCCLineMsg.Count;
                        //Request first pdo to recover DUT to normal mode after load test.
                        DevPdCtrl.RequestPacketSetting(USbRegCode.PDTestMisc1, (uint)(onlyPDOs[0].PsIndex + 1), onlyPDOs[0].Current, onlyPDOs[0].Current, false, false, true, false, Request_Cfg_Type.Usb, true, false, false, false);
                        DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.Transmit_Hardreset_Only);
                        FWAppObj.FWHost.UpdateStatusDelegate(new AppFrameWork.StatusObject("Tester Initiated Hardreset Message...", 0));
                        // 12 s lets the reset and the renegotiation complete before the messages
                        // are gathered.
                        objHelper.WaitFor(12000);
                        GetUpdatedMsgs(0);

                        // psind is compared with PDOInd, which is PsIndex + 1. The PDO whose
                        // number equals psind is treated as the variable supply in the checks
                        // below.
                        int psind = Check_SrcPDO_Contains_VaribleSupply(onlyPDOs);

                        //Proc_Sink_PwrReq_SeqTest Validation
                        objHelper.objHelper.Validate_PDC_Tester(testobj, m_msgList, ControllerConfigEnum.PDS_ACK, 0, objHelper.m_StrmSrv.GetCCLineMsg.Count, false);
                        // If validating the post-reset negotiation fails, the contract is
                        // simulated again without ADC channels, and the validation is repeated
                        // into the same result object.
                        if (testobj.TestResult != TestResult.PASS)
                        {
                            retObj = objHelper.SimulatePDContract(ControllerConfigEnum.PDS_ACK, m_testerRpval, null, new Configure_PDC(1, 0.1, 0.1, 5), testObj.DisplayName, false, null, false, 2, 8, false, false, true, false, false, true, true);
                            if (retObj.Status == true)
                            {
                                GetUpdatedMsgs(0);
                                objHelper.objHelper.Validate_PDC_Tester(testobj, m_msgList, ControllerConfigEnum.PDS_ACK, 0, objHelper.m_StrmSrv.GetCCLineMsg.Count, false);
                            }
                        }
                        // last_msgTime holds the previous PDO's request stop time and dDelta the
                        // current request's start time. Both start at -1, so the timing check is
                        // skipped for the first PDO.
                        double last_msgTime = -1;
                        double dDelta = -1;
                        string str = "";
                        // varstr holds this PDO's voltage text and str the previous one. With 5 V
                        // then 9 V, the second name ends "from 5.0V to 9.0V".
                        string varstr = "";
                        int prevmsgind = 0;                       
                        for (int indr = 0; indr < llst.Count; indr++)
                        {
                            varstr = GetFormattedDecimalNumber(llst[indr].dVoltage, 1);
                            // For the variable supply, the transition name shows the minimum
                            // voltage instead of dVoltage.
                            if (llst[indr].PDOInd == psind)
                                varstr = GetFormattedDecimalNumber(llst[indr].dMinvoltVS, 1);

                            PDMessage Reqpackmsg = null; PDMessage prevmsgpack = null; PDMessage nextmsg = null;
                            // prevmsgind from the previous PDO's search is passed as the start
                            // position, then updated from this search's result.
                            ReturnStatus retobj = objHelper.objHelper.GetRequestPacket(llst[indr].Reqmsgs, (llst[indr].PDOInd), llst[indr].dCurrent, 0, out Reqpackmsg, out prevmsgpack, out nextmsg, 0, prevmsgind);
                            // Reqpackmsg can be null when the lookup fails. dDelta then stays at
                            // -1 and the timing check below is skipped.
                            dDelta = Reqpackmsg != null ? Reqpackmsg.dStartTime : -1;
                            prevmsgind = retobj.iPrevmsgInd;

                            FWAppObj.FWHost.UpdateStatusDelegate(new AppFrameWork.StatusObject("Validating PDO#" + llst[indr].PDOInd + " ...", 0));
                            string tname = "Tester sends Request message for PDO#" + (indr + 1) + " transition";
                            if (indr > 0)
                            {
                                tname = tname + " from " + str + "V to " + varstr + "V";
                            }
                            testResultObj1 = new PDTestResult(tname, 1);
                            str = varstr;
                            // ValidateReqMsgVolt receives this request's start time and the
                            // previous request's stop time. It runs only when both are positive.
                            if (last_msgTime > 0 && dDelta > 0)
                            {
                                objHelper.objHelper.ValidateReqMsgVolt(dDelta, last_msgTime, testResultObj1);
                            }
                            // Each transition is checked from the previous PDO's voltage to this
                            // one; the first PDO goes from its own voltage to itself. VARIABLE
                            // PDOs also pass their min and max voltages.
                            if (retobj.Status == true)
                            {
                                if (indr > 0)
                                {
                                    if (onlyPDOs[indr].supplytype == PowerSupplyType.VARIABLE)
                                    {
                                        PROT_PROC_REQ_TSTR(llst[indr].Reqmsgs, testResultObj1, true, onlyPDOs[indr - 1].Voltage, onlyPDOs[indr].Voltage, 0, true, onlyPDOs[indr].MinVoltage, onlyPDOs[indr].Voltage, false, 0, 0);
                                    }
                                    else
                                        PROT_PROC_REQ_TSTR(llst[indr].Reqmsgs, testResultObj1, true, onlyPDOs[indr - 1].Voltage, onlyPDOs[indr].Voltage);
                                }
                                else
                                    PROT_PROC_REQ_TSTR(llst[indr].Reqmsgs, testResultObj1, true, onlyPDOs[indr].Voltage, onlyPDOs[indr].Voltage);

                                // The transition capture window spans from the request's start to
                                // the stop of the message after it.
                                testResultObj1.ProtCaptureIndex = Reqpackmsg.ActualGlobalIndex;
                                testResultObj1.dStartCapTime = Reqpackmsg.dStartTime;
                                testResultObj1.dStopCapTime = nextmsg.dStopTime;

                                llst[indr].PDOTestresult.AddTest(testResultObj1);
                            }
                            else
                            {
                                if (Reqpackmsg != null)
                                {
                                    testResultObj1.ProtCaptureIndex = Reqpackmsg.ActualGlobalIndex;
                                    testResultObj1.dStartCapTime = Reqpackmsg.dStartTime;
                                    testResultObj1.dStopCapTime = Reqpackmsg.dStopTime;
                                }
                                testObj.TestResultObject.UpdateTestResult(retobj.PDCtestRes);
                                testObj.TestResultObject.UpdateTestDesc(retobj.GetError(), -1, false);
                            }


                            // prevind stays 0 while prevmsgind1 advances after each found step.
                            // The load-step requests are therefore searched in order within
                            // incLoadmsgs.
                            int prevind = 0;
                            double dprevVoltMeas = 0;
                            double dCurrVoltMeas = 0;
                            int prevmsgind1 = 0;
                            //Verify Vbus, Load current tests
                            for (int currind = 0; currind < llst[indr].CurrentIncLst.Count; currind++)
                            {
                                if (currind == 0)
                                {
                                    dprevVoltMeas = llst[indr].CurrentIncLst[currind];
                                }
                                // Each step's expected current is dCurrent times percent / 100.
                                // For a 3 A PDO at the 75% step, that is 2.25 A.
                                retobj = objHelper.objHelper.GetRequestPacket(llst[indr].incLoadmsgs, llst[indr].PDOInd, llst[indr].dCurrent * (llst[indr].CurrentIncLst[currind] / 100), 0, out Reqpackmsg, out prevmsgpack, out nextmsg, prevind, prevmsgind1);

                                // A missing step is recorded on the PDO result and skipped.
                                // prevmsgind1 is left unchanged, so the next search starts from
                                // the same point.
                                if (retobj.Status == false)
                                {
                                    llst[indr].PDOTestresult.UpdateTestResult(retobj.PDCtestRes);
                                    llst[indr].PDOTestresult.UpdateTestDesc(retobj.GetError(), -1, false);
                                    continue;
                                }
                                prevmsgind1 = retobj.iPrevmsgInd;
                                double dStartvar = 0.0, dStopvar = 0.0;
                                // VBUS is averaged over a 0.01 s window at the request's start,
                                // then again at the start of the message after it. These give the
                                // before and after voltages.
                                double dPresentLoadVoltMeas = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ChannelNames.VBUS, Reqpackmsg.dStartTime, 0.01, out dStartvar, out dStopvar);
                                double dupdatedVBUS = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ChannelNames.VBUS, nextmsg.dStartTime, 0.01, out dStartvar, out dStopvar);
                                dCurrVoltMeas = 0;
                                double dPrevCurVoltMeas = 0;
                                // Nonzero steps average IBUS over 0.02 s, 0.2 s before the request
                                // and 0.2 s after the next message. The profile starts with 0, so
                                // currind is at least 1 here and currind - 1 stays in range.
                                if (llst[indr].CurrentIncLst[currind] != 0)
                                {
                                    dPrevCurVoltMeas = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ChannelNames.IBUS, Reqpackmsg.dStartTime - 0.2, 0.02, out dStartvar, out dStopvar);
                                    dCurrVoltMeas = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ChannelNames.IBUS, nextmsg.dStopTime + 0.2, 0.02, out dStartvar, out dStopvar);
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "POWER_SOURCE_POW_SRC_LOAD_P_PC: Prev_Curr:" + dPrevCurVoltMeas.ToString("#0.####") + "A at Present_Curr:" + dCurrVoltMeas.ToString("#0.###") + "A.");
                                    if (psind == llst[indr].PDOInd)
                                    {
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("VS PDO ind = {0}, val {1} ,{2}", psind, llst[indr].dMinvoltVS, llst[indr].dMaxvoltVS));
                                        // The variable supply is checked against its min/max
                                        // range. The previous and present step currents are passed
                                        // in; at the 25% step of a 3 A PDO, those are 0 A and 0.75
                                        // A.
                                        Verify_VBUSlimits(ref llst[indr].PDOTestresult, llst[indr].dVoltage, llst[indr].dCurrent * (llst[indr].CurrentIncLst[currind - 1] / 100), llst[indr].dCurrent * (llst[indr].CurrentIncLst[currind] / 100), dPresentLoadVoltMeas, dupdatedVBUS, dPrevCurVoltMeas, dCurrVoltMeas, nextmsg, true, llst[indr].dMinvoltVS, llst[indr].dMaxvoltVS, llst[indr].dCurrent);
                                    }
                                    else
                                    {
                                        Verify_VBUSlimits(ref llst[indr].PDOTestresult, llst[indr].dVoltage, llst[indr].dCurrent * (llst[indr].CurrentIncLst[currind - 1] / 100), llst[indr].dCurrent * (llst[indr].CurrentIncLst[currind] / 100), dPresentLoadVoltMeas, dupdatedVBUS, dPrevCurVoltMeas, dCurrVoltMeas, nextmsg, false, 0, 0, llst[indr].dCurrent);
                                    }
                                }
                                else
                                {
                                    testResultObj1 = null;
                                    if (psind == llst[indr].PDOInd)
                                    {
                                        // For the variable supply the window widens to min - 5%
                                        // through max + 5%. For example, 5 to 12 V gives 4.75 to
                                        // 12.6 V.
                                        dPrevCurVoltMeas = llst[indr].dMinvoltVS - ((llst[indr].dMinvoltVS) * 0.05);
                                        dCurrVoltMeas = llst[indr].dMaxvoltVS + ((llst[indr].dMaxvoltVS) * 0.05);
                                    }
                                    else
                                    {
                                        // A 9 V PDO gives limits of 8.55 to 9.45 V.
                                        dPrevCurVoltMeas = llst[indr].dVoltage - ((llst[indr].dVoltage) * 0.05);
                                        dCurrVoltMeas = llst[indr].dVoltage + ((llst[indr].dVoltage) * 0.05);
                                    }
                                    testResultObj1 = new PDTestResult(TestValidationPriority.PROTOCOL);
                                    // A 5 V PDO keeps its 4.75 V lower limit, but its upper limit
                                    // is replaced with 5.5 V.
                                    if (llst[indr].dVoltage == 5)
                                        dCurrVoltMeas = 5.5;
                                    if (dPresentLoadVoltMeas >= dPrevCurVoltMeas && dPresentLoadVoltMeas <= dCurrVoltMeas)
                                        testResultObj1.TestResult = TestResult.PASS;
                                    else
                                        testResultObj1.TestResult = TestResult.FAIL;

                                    string strdesc = testResultObj1.TestResult.DeclaredName();
                                    // The reported protocol index is the message's global index
                                    // offset by ProtCapStartInd. The same sum is stored as the
                                    // capture index below.
                                    string tstname = "Load set to " + GetFormattedDecimalNumber(0, 2) + "A: " + strdesc + " Vbus voltage before load " + GetFormattedDecimalNumber(dPresentLoadVoltMeas, 3) + "V, and after Load: " + GetFormattedDecimalNumber(dupdatedVBUS, 3) + "V , Limit:[" + GetFormattedDecimalNumber(dPrevCurVoltMeas, 3) + "-" + GetFormattedDecimalNumber(dCurrVoltMeas, 3) + "V] at Protocol index #" + (objHelper.ProtCapStartInd + nextmsg.ActualGlobalIndex) + "[ Measurement after timestamp" + ModuleHelper.FormatTime(nextmsg.dStartTime, Units.SecondsTime) + "]";
                                    testResultObj1.TestName = tstname;
                                    testResultObj1.ProtCaptureIndex = (nextmsg.ActualGlobalIndex + objHelper.ProtCapStartInd);
                                    testResultObj1.dStartCapTime = nextmsg.dStartTime;
                                    testResultObj1.dStopCapTime = nextmsg.dStopTime;
                                    llst[indr].PDOTestresult.AddTest(testResultObj1);
                                }
                            }
                            // When load messages exist, the PDO result spans from the first to the
                            // last load message. Its capture index points at the first captured
                            // request message.
                            if (llst[indr].incLoadmsgs.Count > 0)
                            {
                                double dstarttime = llst[indr].incLoadmsgs[0].dStartTime;
                                double dstoptime = llst[indr].incLoadmsgs[llst[indr].incLoadmsgs.Count - 1].dStopTime;
                                llst[indr].PDOTestresult.MapPacketDetails(dstarttime, dstoptime, null);
                                llst[indr].PDOTestresult.ProtCaptureIndex = llst[indr].Reqmsgs[0].ActualGlobalIndex;
                            }
                            testObj.TestResultObject.AddTest(llst[indr].PDOTestresult);
                            // This request's stop time is saved for the next PDO's timing check. A
                            // failed lookup sets it to -1, which disables that check.
                            last_msgTime = Reqpackmsg != null ? Reqpackmsg.dStopTime : -1;
                        }
                        // The Hard Reset check uses the last advertised PDO's voltage as the level
                        // before the reset. VARIABLE also passes its min and max voltages.
                        if (onlyPDOs[onlyPDOs.Count - 1].supplytype == PowerSupplyType.VARIABLE)
                        {
                            PROT_PROC_HR_TSTR(testobj, m_msgList, true, false, onlyPDOs[onlyPDOs.Count - 1].Voltage, true, onlyPDOs[onlyPDOs.Count - 1].MinVoltage, onlyPDOs[onlyPDOs.Count - 1].Voltage);
                        }
                        else
                            PROT_PROC_HR_TSTR(testobj, m_msgList, true, false, onlyPDOs[onlyPDOs.Count - 1].Voltage);

                        // The search starts at the count taken before the Hard Reset, so an
                        // earlier Hard_Reset in the list is not picked up.
                        PDMessage objHR = objHelper.objHelper.GetPDMsgFromList(objHelper.m_StrmSrv.GetCCLineMsg, new ValidateMsgSeq(MsgType.Hard_Reset, true), lastmsgcnt, false);
                        if (objHR != null)
                            testobj.MapPacketDetails(objHR, testobj);
                        testObj.TestResultObject.AddTest(testobj);

                        //Verify DUT is rejecting if tester sends 0.01A greater than DUT's max supported current for the last PDO.
                        string sTestToSendAndRequest = "Tester sends Request message with current higher than DUT's max supported current and expects Reject response from DUT";
                        PDTestResult testResultObj2 = new PDTestResult(sTestToSendAndRequest, 0);
                        objHelper.GetMsgCount(1);
                        int lastmsgcnt2 = objHelper.m_StrmSrv.GetCCLineMsg.Count;
                        //Set last PDOs current value with 0.01A more than Max supported current, and make DUT receive internal message by tester and expects DUT to respond with Reject.
                        DevPdCtrl.RequestPacketSetting(USbRegCode.PDTestMisc1, (uint)(onlyPDOs[onlyPDOs.Count - 1].PsIndex + 1), (onlyPDOs[onlyPDOs.Count - 1].CurrentAmp + 0.01), (onlyPDOs[onlyPDOs.Count - 1].CurrentAmp + 0.01), false, isVbusMismatch, false, false, Request_Cfg_Type.Usb, false, false, false, false);
                        DevPdCtrl.RequestPacketSetting(USbRegCode.PDTestMsg2, (uint)(onlyPDOs[onlyPDOs.Count - 1].PsIndex + 1), (onlyPDOs[onlyPDOs.Count - 1].CurrentAmp + 0.01), (onlyPDOs[onlyPDOs.Count - 1].CurrentAmp + 0.01), false, isVbusMismatch, false, false, Request_Cfg_Type.Usb, false, false, false, false);
                        objHelper.WaitFor(5000);
                        GetUpdatedMsgs(0);

                        ValidateMsgSeq valobj2 = new ValidateMsgSeq(MsgType.Request, true);
                        ValidateMsgSeq valobj3 = new ValidateMsgSeq(MsgType.Reject, false);
                        // The Request must be followed by Reject. The outcome goes into
                        // testResultObj2 and is copied to the descriptive sub-result below.
                        objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(testResultObj2, m_msgList, valobj2, valobj3, false, false, false, false);
                        // The capture is searched from the count taken before the over-current
                        // request, so the Request found is the one sent for this check.
                        PDMessage Reqpackmsg2 = objHelper.objHelper.GetPDMsgFromList(objHelper.m_StrmSrv.GetCCLineMsg, valobj2, lastmsgcnt2, false);
                        testResultObj2.ProtCaptureIndex = Reqpackmsg2.ActualGlobalIndex;
                        testResultObj2.dStartCapTime = Reqpackmsg2.dStartTime;
                        testResultObj2.dStopCapTime = Reqpackmsg2.dStopTime;
                        //TestResultSub test
                        PDTestResult testsubobj = new PDTestResult(TestValidationPriority.PROTOCOL);
                        string specTstname = "PDO#" + (onlyPDOs[onlyPDOs.Count - 1].PsIndex + 1) + ": Max supported current " + GetFormattedDecimalNumber((onlyPDOs[onlyPDOs.Count - 1].CurrentAmp), 2) + "A, but tester sends " + GetFormattedDecimalNumber(onlyPDOs[onlyPDOs.Count - 1].CurrentAmp + 0.01, 2) + "A and expects Reject message";
                        testsubobj.TestName = specTstname;
                        testsubobj.TestResult = testResultObj2.TestResult;
                        testResultObj2.AddTest(testsubobj);
                        testObj.TestResultObject.AddTest(testResultObj2);
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(retObj.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(retObj.GetError(), -1, false);

                }
                // Runs on both the contract success and failure paths, but is skipped when an
                // exception is thrown.
                wvfrmCap.Capture_WaveformImg(testObj, false, 0, 0, 0, 0, adcchls);
            }
            catch (Exception ex)
            {
                // After logging, execution continues to the Stop_Service call below the catch as
                // well.
                bresult = false;
                objHelper.Stop_Service(testObj.DisplayName, true, testObj, false, null);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "PD2_CTS_Factory_C1-> POWER_SOURCE_POW_SRC_LOAD_P_PC()" + ex);
            }
            objHelper.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            return bresult;
        }


        /// <summary>
        /// Each VIF source PDO that has a supply type, voltage and max current must appear in
        /// pdoLst with an exactly equal type, current and voltage. If any one is missing, the
        /// result is FAIL. Advertised PDOs absent from the VIF do not affect it. When no VIF model
        /// is returned, nothing is recorded and true is returned. An exception is logged, and the
        /// result reached so far is returned.
        /// </summary>
        bool IsPDOsMatchWithVIF(PDTestResult testResultObj, List<PsTestSelection> pdoLst)
        {
            bool result = true;
            try
            {
                VIFComponentModel vifmodel = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false);
                if (vifmodel != null)
                {
                    Dictionary<int, VIFComplexType> complexItems = vifmodel.SourcePDOs;
                    foreach (KeyValuePair<int, VIFComplexType> item in complexItems)
                    {
                        // Entries without a supply type are skipped entirely. Entries without a
                        // voltage or max current are skipped by the check below, so neither kind
                        // can cause a FAIL.
                        PowerSupplyType? dSupplyType = (PowerSupplyType?)item.Value.GetVifElement(USB_PD_Module_C2_Enums.Supply);
                        if (dSupplyType != null)
                        {
                            VIFElementClass voltage = (VIFElementClass)item.Value.GetVifElement(USB_PD_Module_C2_Enums.Voltage);
                            VIFElementClass maxcurrent = (VIFElementClass)item.Value.GetVifElement(USB_PD_Module_C2_Enums.Max_Current);

                            if (voltage != null && maxcurrent != null)
                            {
                                bool isPdoFound = false;
                                for (int ind = 0; ind < pdoLst.Count; ind++)
                                {
                                    PsTestSelection psobj = pdoLst[ind];
                                    // The comparison uses == with no tolerance. A VIF entry of 9
                                    // V, 3 A matches only an advertised PDO whose Current and
                                    // Voltage equal those values exactly.
                                    if (psobj.supplytype == (PowerSupplyType)dSupplyType && psobj.Current == maxcurrent.DecodedVal && psobj.Voltage == voltage.DecodedVal)
                                    {
                                        isPdoFound = true;
                                        break;
                                    }
                                }
                                if (isPdoFound == false)
                                    result = false;
                            }
                        }
                    }
                    // A single pass or fail update is made only after every VIF entry has been
                    // checked.
                    if (result == true)
                    {
                        testResultObj.UpdateTestResult(TestResult.PASS);
                        testResultObj.UpdateTestDesc("PDOs matched with VIF", -1, false);
                    }
                    else
                    {
                        testResultObj.UpdateTestResult(TestResult.FAIL);
                        testResultObj.UpdateTestDesc("PDOs not matched with VIF", -1, false);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + ex);
            }
            return result;
        }

        #endregion
    }
}
