/*
 * Runs a USB PD power-source load test: the tester first negotiates as sink, swaps power roles,
 * requests each PDO from the device's Source_Capabilities, and steps a load through
 * 0-25-50-75-100-75-50-25-0 percent of that PDO's current. The main test method works in two
 * phases. The live phase records each PDO's request capture and step capture into a Loadparams
 * entry, and then a tester hard reset is issued. The post-processing phase walks those stored
 * captures to check request sequences, contract-to-contract voltage transitions and VBUS limits,
 * using Verify_VBUSlimits for each load step. Verify_VBUSlimits and the other helpers write their
 * verdict text through GetFormattedDecimalNumber, which briefly changes ModuleHelper's shared
 * decimal-digits setting. Configure_RequestMsgs and Check_SrcPDO_Contains_VaribleSupply are list
 * helpers over PsTestSelection PDOs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BeltaRex;
using TestCaseHelper;
using ConstClsPDModule = USB_PDModule.PD_TesterCommCfg;
using System.Security.Cryptography.X509Certificates;
using AppFrameWork;
using SelvaDex;
using System.Runtime.InteropServices.WindowsRuntime;
using Atlas = Flir.Atlas.Image;
using System.Runtime.Remoting.Messaging;
using System.Runtime.CompilerServices;
namespace USB_PDModule
{
    public partial class PD2_CTS_Factory_C2
    {
        #region POW_SRC_Functions
        /// <summary>
        /// Scans the whole list and returns PsIndex + 1 of the last entry whose supply type is
        /// Variable, or -1 when there is none; e.g. Variable entries at PsIndex 1 and 3 give 4. An
        /// exception, such as one from a null list, is logged and -1 is returned.
        /// </summary>
        private int Check_SrcPDO_Contains_VaribleSupply(List<PsTestSelection> PDOlst)
        {
            int iVarPDOInd = -1;

            try
            {
                for (int i = 0; i < PDOlst.Count; i++)
                {
                    if (PDOlst[i].supplytype == PowerSupplyType.Variable)
                    {
                        iVarPDOInd = PDOlst[i].PsIndex + 1;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, "PD2_CTS_Factory_C1-> CheckVaribleSupplyPresents()" + ex);
            }

            return iVarPDOInd;
        }

        /// <summary>
        /// Formats a value to the requested number of decimals by swapping
        /// ModuleHelper.NO_DECIMAL_DIGITS, which FormatNumber is handed through that shared
        /// setting, and then putting the old setting back so other formatting keeps its own
        /// precision. Units.Volt is always passed, whatever the value stands for.
        /// </summary>
        private string GetFormattedDecimalNumber(double val, int iDecimalDigits)
        {
            int NoDecimals = ModuleHelper.NO_DECIMAL_DIGITS;

            ModuleHelper.NO_DECIMAL_DIGITS = iDecimalDigits;

            string strDecimalVal = ModuleHelper.FormatNumber(val, Units.Volt);

            ModuleHelper.NO_DECIMAL_DIGITS = NoDecimals;

            return strDecimalVal;
        }

        /// <summary>
        /// Judges one load step. The commanded currents (PrevCurrent, presentCrnt) define windows
        /// that the measured currents (previsousCurrent, presentCurrent) must fall inside, and the
        /// VBUS averages before and after the step (beforeInc_V, AfterInc_V) must sit within the
        /// voltage limits. The verdict goes into testobj as a child PDTestResult. The returned
        /// status is created with false and is not changed afterwards.
        /// </summary>
        private ReturnStatus Verify_VBUSlimits(ref PDTestResult testobj, double Volt, double PrevCurrent, double presentCrnt, double beforeInc_V, double AfterInc_V, double previsousCurrent, double presentCurrent, PDMessage psrdymsg = null, bool isVSPDO = false, double dVSminVolt = 0, double dVSmaxVolt = 0, double actualCur = 0)
        {
            ReturnStatus retVal = new ReturnStatus(false);

            try
            {
                PDTestResult pdResult = new PDTestResult(TestValidationPriority.Normal);

                double dLimitsTolerance = 0.05; // 5% tolerance for calculating limits

                //Tester cannot load if the present/previous current are almost same or equal to each other,
                //so steps smaller than 0.2A are not checked.
                if (Math.Abs(presentCrnt - PrevCurrent) < 0.2)
                {
                    // Such a step is marked as a pass on testobj itself, with no child result;
                    // e.g. for a 0.5A PDO each 25% step is 0.125A, so every step of that PDO ends
                    // here.
                    testobj.UpdateTestResult(TestResult.Pass);
                    return retVal;
                }

                #region CalculateLimits

                double lowerLimit = 0;
                double upperLimit = 0;

                // For a Variable-supply PDO the band is the PDO's minimum and maximum voltage,
                // each widened by 5%. Otherwise it is the nominal voltage ±5%, e.g. 9V gives 8.55V
                // to 9.45V and 20V gives 19V to 21V.
                if (isVSPDO)
                {
                    lowerLimit = dVSminVolt - (dVSminVolt * dLimitsTolerance);
                    upperLimit = dVSmaxVolt + (dVSmaxVolt * dLimitsTolerance);

                }
                else
                {
                    lowerLimit = Volt - (Volt * dLimitsTolerance);
                    upperLimit = Volt + (Volt * dLimitsTolerance);

                }
                // Rounding applies both to the comparison below and to the Limit text built from
                // these values.
                lowerLimit = Math.Round(lowerLimit, 3);
                upperLimit = Math.Round(upperLimit, 3);

                // When isCaptiveCab has no value, testobj is marked failed with the VIF message,
                // but the voltage check below still runs and adds its own child result.
                if (isCaptiveCab.HasValue == false)
                {
                    testobj.UpdateTestResult(TestResult.Fail);
                    testobj.UpdateTestDesc("Expected VIF fields is missing");
                }
                else
                    if (isCaptiveCab.Value)
                {
                    // With a captive cable the lower limit drops by presentCrnt / 5 * 0.75 when
                    // the PDO current is above 3A, and by presentCrnt / 3 * 0.75 otherwise. For
                    // example, 5V stepped to 3A gives 4.75 - 0.75 = 4.0V, and 20V stepped to 5A
                    // gives 19 - 0.75 = 18.25V. actualCur is the PDO's full current, so the
                    // divisor depends on the PDO and not on the step.
                    if (actualCur > 3)
                        lowerLimit -= presentCrnt / 5 * 0.75;
                    else
                        lowerLimit -= presentCrnt / 3 * 0.75;
                }

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, string.Format("Actual current:{0}", actualCur));

                // A 5V PDO gets a fixed upper limit of 5.5V in place of 5.25V; this is an exact
                // double comparison, so only a voltage of exactly 5 matches.
                if (Volt == 5)
                    upperLimit = 5.5;

                // Each measured current must lie strictly between its commanded value ±5% ±0.15A;
                // e.g. 1.5A gives 1.275A to 1.725A, and 0A gives -0.15A to 0.15A.
                double dPreviousCrntLowerLimit = (PrevCurrent - PrevCurrent * dLimitsTolerance) - 0.15; //table tolerance  0.15A added for PrevCurrent
                double dPreviousCrntUpperLimit = (PrevCurrent + PrevCurrent * dLimitsTolerance) + 0.15; ;
                // The 0.2A replacement applies only when the computed upper bound is zero or
                // below, which requires a negative PrevCurrent.
                if (dPreviousCrntUpperLimit <= 0)
                    dPreviousCrntUpperLimit = 0.2;

                double dPresentCrntlowerLimit = (presentCrnt - presentCrnt * dLimitsTolerance) - 0.15; //table tolerance  0.15A added for presentCrnt
                double dPresentCrntUpperLimit = (presentCrnt + presentCrnt * dLimitsTolerance) + 0.15;

                #endregion
                string timestmp = "";

                // The protocol index and timestamp suffix is added only when a PS_RDY message is
                // given; the calls in this class pass null, so the text ends after the limit.
                if (psrdymsg != null)
                {
                    timestmp = " at Protocol index #" + (objHelper.ProtCapStartInd + psrdymsg.ActualGlobalIndex) + " [Measurement after timestamp :" + ModuleHelper.FormatTime(psrdymsg.dStartTime) + "]";
                }

                string result = "Load set to " + GetFormattedDecimalNumber(presentCrnt, 2) + "A: ";
                string detail = "";
                string overallResult = "";
                string currentCheck = "";

                // If either measured current falls outside its window, the step counts as a load
                // that never changed. It fails with a hint to inspect the capture instead of
                // reporting voltage values.
                if (previsousCurrent > dPreviousCrntLowerLimit && previsousCurrent < dPreviousCrntUpperLimit
                    && presentCurrent > dPresentCrntlowerLimit && presentCurrent < dPresentCrntUpperLimit)
                {
                    // Both the before and after voltages must lie within [lowerLimit, upperLimit];
                    // a value equal to a limit passes.
                    if (!(beforeInc_V < lowerLimit || beforeInc_V > upperLimit) && !(AfterInc_V < lowerLimit || (AfterInc_V > upperLimit)))
                    {
                        pdResult.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        pdResult.UpdateTestResult(TestResult.Fail);

                    }
                    overallResult = pdResult.TestResult.DeclaredName();

                    currentCheck = " Vbus voltage before load " + GetFormattedDecimalNumber(beforeInc_V, 3) + "V, and after load " + GetFormattedDecimalNumber(AfterInc_V, 3) +
                                                   "V, Limit:[" + lowerLimit + "-" + upperLimit + "V]" + timestmp;

                    detail = result + overallResult + currentCheck;

                }
                else
                {
                    pdResult.UpdateTestResult(TestResult.Fail);

                    detail = "Tester could not increase the load current, Please check the UUT VBUS voltage behaviour in the capture";
                }
                // The full detail line is stored as the test name, so that is where the report
                // shows it.
                pdResult.TestName = detail;

                // Capture index and start/stop times tie the result to the given PS_RDY in the
                // capture view.
                if (psrdymsg != null)
                {
                    pdResult.ProtCaptureIndex = objHelper.ProtCapStartInd + psrdymsg.ActualGlobalIndex;
                    pdResult.dStartCapTime = psrdymsg.dStartTime;
                    pdResult.dStopCapTime = psrdymsg.dStopTime;
                }

                testobj.AddTest(pdResult);

            }
            catch (Exception in_ex)
            { }

            return retVal;
        }

        /// <summary>
        /// Runs the whole test and returns bRetVal, which starts false and is set false again on
        /// exception. Once a contract has been attempted, each early exit calls Stop_Service
        /// itself. The VIF-based exits return before anything is configured on the tester.
        /// </summary>
        private bool POWER_SOURCE_POW_SRC_LOAD_CP_ACC(TestCaseDetails testObj)
        {
            bool bRetVal = false;
            try
            {

                bool bCapMismatchbit = false;

                // Without a loaded VIF, both checks are skipped and the test runs on.
                if (ModuleHelper.IsVIFLoaded)
                {
                    if (m_viSopPCap == Status.Open)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.UnKnown);
                        testObj.TestResultObject.UpdateTestDesc("Vendor info file was not loaded, Please load it and re-run again");
                        return false;
                    }

                    Status? PortAccepts_PRswap_Sink = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.SNK);

                    // When the VIF says the port does not accept PR_Swap as sink (Closed), the
                    // test is marked not applicable and stops before the tester is configured.
                    if (ModuleHelper.TryGetVIFElementStatus_New(PortAccepts_PRswap_Sink, null, default(USB_PD_Module_C2_Enums), true) && PortAccepts_PRswap_Sink == Status.Closed)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                        testObj.TestResultObject.UpdateTestDesc("DUT's Accepts PR_SWap as Sink is \"NO\" in VIF.");
                        return false;
                    }
                }

                // Controller as presink port
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.PRSNK);

                // Disable PR Swap from Sender
                DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.DISABLE, false, false);

                // Disable DR SWAP
                DevPdCtrl.SendDRSwap(DR_SWAP_ENUM.AUTO_ACCEPT);

                // Disable VCONN swap
                DevPdCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.DISABLE);

                // 2) Negotiate a contract at some Power Level ex: 5V 0.5A and operate at that level”

                ControllerConfigEnum enConfig = ControllerConfigEnum.PRSNK3;

                // The first contract uses a single sink PowerProfile(5, 0.9, false); wider sink
                // capabilities are set only after this contract.
                PowerProfile prProfile = new PowerProfile(5, 0.9, false);

                List<PowerProfile> lstProfile = new List<PowerProfile>();
                lstProfile.Add(prProfile);

                DevPdCtrl.SetSinkCapabilities(lstProfile);

                // The same four channels are passed again to the waveform capture at the end, so
                // the image shows the signals captured during the contract.
                List<LSADC_Channel> lstlsAdcChannels = new List<LSADC_Channel>() { LSADC_Channel.VBUS, LSADC_Channel.PORTA_CCA, LSADC_Channel.PORTA_CCB, LSADC_Channel.ILOAD };

                // PDO Source Message configuration
                Configure_PDC operateInPdsrc = new Configure_PDC(1, 0.1, 0.1, 5);

                Request_Cfg_Type con = Request_Cfg_Type.GiveBack_Specified;

                // con is GiveBack_Specified on both paths. bCapMismatchbit carries the mismatch
                // setting into every per-PDO request built later.
                if (ModuleHelper.EnableCapMismatchPortA)
                {
                    operateInPdsrc.setCapMismatchbit = ModuleHelper.EnableCapMismatchPortA;
                    bCapMismatchbit = true;
                    con = Request_Cfg_Type.GiveBack_Specified;
                }

                // Negotiates the first contract in PRSNK3 configuration; failure fails the test,
                // stops the service and returns false.
                ReturnStatus SimulationReturnStatus = objHelper.SimulatePDContract(enConfig, m_testerRpval,
                    null, operateInPdsrc, testObj.DisplayName, false, lstlsAdcChannels, true, 2, 8, true, false, true);

                if (!SimulationReturnStatus.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                    testObj.TestResultObject.UpdateTestDesc("PD Contract is not negotiated");
                    objHelper.Stop_Service(testObj.DisplayName, true, testObj);
                    return SimulationReturnStatus.Status;
                }
                // VDM and PS_RDY settings are applied after the first contract and before the role
                // swap is triggered.
                objHelper.Config_VDM_PriorTo_PDC();
                objHelper.configvdm.configVDM_testerSink = true;
                objHelper.configvdm.configVDM_testerSource = true;
                objHelper.ConfigureVDM_PDC(true);
                DevPdCtrl.Config_PS_RDY(PS_RDY_Type.AvailableSinking, true, true, 100);
                DevPdCtrl.Config_PS_RDY(PS_RDY_Type.AvailableSourcing, true, true, 100);

                List<PsTestSelection> lstControllerPDO = new List<PsTestSelection>();

                DevPdCtrl.SetSinkCapabilities(3, 5, 3, 12, 5, 20, 5);//5V,3A, 12V,5A, 20V/5A

                DevPdCtrl.RequestPacketSetting(USbRegCode.REQUEST_PKT_1_REG, operateInPdsrc.PDOIndex, operateInPdsrc.MaxCurrent,
                    operateInPdsrc.OperCurrent, false, operateInPdsrc.setCapMismatchbit, false, false, con, true);

                Loadparams loadPrList = null;
                // Each capture window here follows the same order: GetMsgCount, trigger, WaitFor,
                // then GetUpdatedMsgs(0), after which m_msgList is read.
                objHelper.GetMsgCount();
                // The PR_Swap request is armed first. A group holding one Soft_Reset control
                // message with TxTimer 300 is loaded, and the SREQTSTR configuration then starts
                // the tester-initiated sequence.
                DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.REQ_PLUG_AS_PDSRC, false, false);
                FwMsgGrp DummyMsgs = new FwMsgGrp();
                DummyMsgs.cfgType = FwMsgCfgType.TesterInit_Initator;
                FwMsgCfg DummyMsgTest = new FwMsgCfg(true, true, SOP_TYPE.SOP);
                DummyMsgTest.TxTimer = 300;
                DummyMsgTest.UpdateHeader(MsgType.CTRL_Soft_Reset, 1, 0, false);
                DummyMsgs.msgList.Add(DummyMsgTest);
                DevPdCtrl.ConfigGroupMsgs(DummyMsgs, FwMsgGroupCategory.EPR);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SREQTSTR);
                objHelper.WaitFor(6000);
                GetUpdatedMsgs(0);
                PDTestResult testResult = new PDTestResult(testObj.TestCaseEnum.DeclaredName() + "_1", 1);
                // The swap result is named after the test case enum with an "_1" suffix and is
                // judged on the whole CC line capture.
                ValidatePRSwap_TesterInit(objHelper.m_StrmSrv.GetCCLineMsg, testResult, enConfig);

                testObj.TestResultObject.AddTest(testResult);

                PDTestResult PDOvalidationTestResult = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_2");

                List<Loadparams> listLoadParams = new List<Loadparams>();

                // The PDO phase also runs when the swap result failed but its RetStatus.Status is
                // true. Otherwise listLoadParams stays empty, and only the hard reset part runs.
                if ((testResult.TestResult == TestResult.Pass) ||
                    (testResult.TestResult == TestResult.Fail && testResult.RetStatus.Status))
                {
                    lstControllerPDO.Clear();
                    int bbit = 0;

                    // Source_Capabilities is first searched with the bbit value 1 when custom mode
                    // or cap mismatch is on, and with 0 as a fallback when nothing is found.
                    if (ModuleHelper.EnCustomMode_Evnenor || ModuleHelper.EnableCapMismatchPortA)
                        bbit = 1;

                    ValidateMsgSeq vmSrcCap = new ValidateMsgSeq(MsgType.CTRL_SRC_Capability, false, bbit);

                    PDMessage srccap = objHelper.objHelper.Get_PDMessage(objHelper.m_StrmSrv.GetCCLineMsg, vmSrcCap);

                    if (srccap == null)
                    {
                        vmSrcCap = new ValidateMsgSeq(MsgType.CTRL_SRC_Capability, false, 0);
                        srccap = objHelper.objHelper.Get_PDMessage(objHelper.m_StrmSrv.GetCCLineMsg, vmSrcCap);
                    }
                    // lstControllerPDO keeps this order; post-processing indexes it with the same
                    // p it uses for listLoadParams.
                    lstControllerPDO.AddRange(ModuleHelper.GetOnlyPDOs(srccap, true, false));
                    PDTestResult validatePDOlist = null;

                    if (ModuleHelper.IsVIFLoaded)
                    {
                        // With a VIF loaded, the DUT's PDO list is checked against the VIF and
                        // against the source power rules, into one separate result.
                        List<PsTestSelection> dutlist = objHelper.objHelper.GetPDOList_SrcPkt(objHelper.m_StrmSrv.GetCCLineMsg);

                        IsPDOsMatchWithVIF(PDOvalidationTestResult, dutlist);
                        Execute_PowerRuleSourceTest(PDOvalidationTestResult, dutlist);

                        testObj.TestResultObject.AddTest(PDOvalidationTestResult);
                    }

                    for (int i = 0; i < lstControllerPDO.Count; i++)
                    {
                        List<double> CurrList = new List<double>();

                        string TestName = testObj.DisplayName + "_PDO_" + (i + 1);
                        validatePDOlist = new PDTestResult(TestName, (i + 1));
                        loadPrList = new Loadparams(TestName, (i + 1));
                        objHelper.GetMsgCount();
                        // Registers 1 and 8 both get a request for this PDO at its full offered
                        // current, with PsIndex + 1 as the object position; register 8 uses the
                        // Specified type.
                        DevPdCtrl.RequestPacketSetting(USbRegCode.REQUEST_PKT_1_REG, (uint)lstControllerPDO[i].PsIndex + 1, lstControllerPDO[i].Current,
                            lstControllerPDO[i].Current, false, bCapMismatchbit, true, false, con, true);

                        DevPdCtrl.RequestPacketSetting(USbRegCode.REQUEST_PKT_8_REG, (uint)lstControllerPDO[i].PsIndex + 1, lstControllerPDO[i].Current,
                            lstControllerPDO[i].Current, false, bCapMismatchbit, true, false, Request_Cfg_Type.Specified, true);

                        // These stored values are what the post-processing loop uses to re-find
                        // the request and to scale each load step.
                        loadPrList.dCurrent = lstControllerPDO[i].Current;
                        loadPrList.dVoltage = lstControllerPDO[i].Voltage;
                        loadPrList.PDOInd = lstControllerPDO[i].PsIndex + 1;

                        if (objHelper.IsuserStopped())
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.UnKnown);
                            testObj.TestResultObject.UpdateTestDesc("Test was aborted by User.");
                            objHelper.Stop_Service(testObj.DisplayName, true, testObj);
                            return false;
                        }
                        // After 20000 the capture is copied into Reqmsgs, so it can be searched
                        // again after the hard reset.
                        objHelper.WaitFor(20000);
                        GetUpdatedMsgs(0);
                        loadPrList.Reqmsgs.AddRange(m_msgList);
                        PDMessage contract = null;
                        PDMessage PSRDY = null;
                        PDMessage ReqMsgstoSkip = null;

                        // Finds this PDO's Request at full current; the out messages are not used
                        // in this phase.
                        ReturnStatus retStatus = objHelper.objHelper.GetRequestPacket(loadPrList.Reqmsgs, lstControllerPDO[i].PsIndex + 1, lstControllerPDO[i].Current, 0,
                                                                                  out contract, out PSRDY, out ReqMsgstoSkip);

                        if (retStatus.Status)
                        {
                            //PassCriteria 
                            //validate tester sent(send) request after soucre send(rec) accept
                            //validate ps-rdy after request
                            //validate source StmRt
                            ValidateMsgSeq validate = new ValidateMsgSeq(MsgType.DATA_Request, true);

                            ValidateMsgSeq psReady = new ValidateMsgSeq(MsgType.CTRL_PS_RDY, false);
                            if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(
                                validatePDOlist, m_msgList, validate, psReady, false, false, false))
                            {
                                validate = new ValidateMsgSeq(MsgType.CTRL_PS_RDY, false);
                                psReady = new ValidateMsgSeq(MsgType.CTRL_GET_Source_Cap, false);
                                // The second check expects Get_Source_Cap after the PS_RDY. Only
                                // when both sequences pass does the load ramp run; otherwise the
                                // PDO has an empty step list and post-processing checks only its
                                // request.
                                if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(
                                                        validatePDOlist, m_msgList, validate, psReady, false,
                                                        false, false))
                                {
                                    // Percent steps of the PDO current. A 3A PDO gives 0, 0.75,
                                    // 1.5, 2.25 and 3A, then the same values back down, so each
                                    // level is checked both rising and falling.
                                    CurrList.Add(0);
                                    CurrList.Add(25);
                                    CurrList.Add(50);
                                    CurrList.Add(75);
                                    CurrList.Add(100);
                                    CurrList.Add(75);
                                    CurrList.Add(50);
                                    CurrList.Add(25);
                                    CurrList.Add(0);
                                    loadPrList.CurrentIncLst.AddRange(CurrList);
                                    objHelper.GetMsgCount();
                                    // The load is set with the true flag before the request group
                                    // is sent and with false after its capture is read.
                                    DevPdCtrl.ConfigEload(1, 0, true, 0);
                                    FwMsgGrp RequestMessagesObj = Configure_Current(lstControllerPDO[i], CurrList);
                                    RequestMessagesObj.cfgType = FwMsgCfgType.TesterInit_Initator;
                                    DevPdCtrl.ConfigGroupMsgs(RequestMessagesObj, FwMsgGroupCategory.EPR);
                                    DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SREQTSTR);
                                    // Waits for the group's total TxRx time plus 5000, then a
                                    // further 7000, before reading the step capture into
                                    // incLoadmsgs.
                                    objHelper.WaitFor(RequestMessagesObj.GetTotalTime_TxRx() + 5000);
                                    objHelper.WaitFor(7000);
                                    GetUpdatedMsgs(0);
                                    loadPrList.incLoadmsgs.AddRange(m_msgList);
                                    DevPdCtrl.ConfigEload(1, 0, false, 0);

                                    if (objHelper.IsuserStopped())
                                    {
                                        validatePDOlist.UpdateTestResult(TestResult.UnKnown);
                                        validatePDOlist.UpdateTestDesc("This test was aborted by User.");
                                        objHelper.Stop_Service(testObj.DisplayName, true, testObj);
                                        return false;
                                    }

                                    // prWaitInd stays 0. The iPrevmsgInd returned by each lookup
                                    // is passed into the next one, so the steps are searched in
                                    // sequence.
                                    int prWaitInd = 0;
                                    int prPrevInd = 0;

                                    // Step 0 is not looked up. From step 1 on, each percentage
                                    // times the PDO current is the current the Request must carry,
                                    // e.g. 50% of 3A = 1.5A.
                                    for (int curr = 1; curr < CurrList.Count; curr++)
                                    {
                                        retStatus = objHelper.objHelper.GetRequestPacket(m_msgList, lstControllerPDO[i].PsIndex + 1,
                                            lstControllerPDO[i].Current * (CurrList[curr] / 100),
                                            0, out contract, out PSRDY, out ReqMsgstoSkip, prWaitInd, prPrevInd);

                                        prPrevInd = retStatus.iPrevmsgInd;

                                        // A missing step updates the PDO's own result, but the
                                        // remaining steps are still searched.
                                        if (!retStatus.Status)
                                        {
                                            loadPrList.PDOTestresult.UpdateTestResult(retStatus.PDCtestRes);
                                            loadPrList.PDOTestresult.UpdateTestDesc(retStatus.GetError());
                                        }
                                    }
                                }
                            }

                        }
                        else
                        {
                            loadPrList.PDOTestresult.UpdateTestResult(retStatus.PDCtestRes);
                            loadPrList.PDOTestresult.UpdateTestDesc(retStatus.GetError());
                        }

                        // Exactly one Loadparams is added per PDO, whatever the checks gave, which
                        // keeps it aligned with lstControllerPDO.
                        listLoadParams.Add(loadPrList);
                    }
                }

                // Dots in the display name are replaced with underscores to form the hard reset
                // result name.
                string detail1 = "PT_" + testObj.DisplayName.Replace(".", "_") + "_PROT_PROC_HR_TSTR";
                PDTestResult validateHardReset = new PDTestResult(detail1, 0);
                objHelper.GetMsgCount();
                objHelper.WaitFor(5000);
                // HRESET is sent after a 5000 wait and read after 10000. It is validated as
                // PRSRCHRESET over the whole CC line message count.
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.HRESET);
                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject("Tester Initiated Hardreset Message...", 0));
                objHelper.WaitFor(10000);
                GetUpdatedMsgs(0);
                objHelper.objHelper.Validate_PDC_Tester(validateHardReset, m_msgList, ControllerConfigEnum.PRSRCHRESET, 0, objHelper.m_StrmSrv.GetCCLineMsg.Count);
                // If the hard reset did not pass, a contract is renegotiated in PRSRCHRESET
                // configuration with no ADC channels, and the same result object is validated
                // again.
                if (validateHardReset.TestResult != TestResult.Pass)
                {
                    objHelper.GetMsgCount();
                    objHelper.WaitFor(5000);

                    SimulationReturnStatus = objHelper.SimulatePDContract(ControllerConfigEnum.PRSRCHRESET, m_testerRpval,
                        null, new Configure_PDC(1, 0.1, 0.1, 5), testObj.DisplayName, false, null, false, 2, 8, false, false, true);

                    if (!SimulationReturnStatus.Status)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                        testObj.TestResultObject.UpdateTestDesc("PD Contract is not negotiated");
                        objHelper.Stop_Service(testObj.DisplayName, true, testObj);
                        return SimulationReturnStatus.Status;
                    }
                    objHelper.WaitFor(10000);
                    GetUpdatedMsgs(0);
                    objHelper.objHelper.Validate_PDC_Tester(validateHardReset, m_msgList, ControllerConfigEnum.PRSRCHRESET, 0, objHelper.m_StrmSrv.GetCCLineMsg.Count);
                }

                // -1 means no time is known. The transition check runs only when both times are
                // positive, so the first PDO, and any PDO whose request is not found, skip it.
                double prevContractTime = -1;
                double presentContractTime = -1;
                for (int p = 0; p < listLoadParams.Count; p++)
                {
                    PDMessage contract = null;
                    PDMessage PSRDY = null;
                    PDMessage ReqMsgstoSkip = null;
                    ReturnStatus retStatus = objHelper.objHelper.GetRequestPacket(listLoadParams[p].Reqmsgs, listLoadParams[p].PDOInd, listLoadParams[p].dCurrent,
                      0, out contract, out PSRDY, out ReqMsgstoSkip);

                    // contract is null when the stored request lookup found no message, and the
                    // present contract time is then left unset.
                    presentContractTime = contract != null ? contract.dStartTime : -1;

                    FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject("Validating PDO#" + listLoadParams[p].PDOInd.ToString() + " ...", 0));
                    PDTestResult evalVbusTrans = new PDTestResult(listLoadParams[p].PDOTestresult.TestName.ToString() + "(3)", 1);
                    if (prevContractTime > 0 && presentContractTime > 0)
                    {
                        objHelper.objHelper.ValidateReqMsgVolt(presentContractTime, prevContractTime, evalVbusTrans);
                    }

                    // PROT_PROC_REQ_TSTR gets the previous PDO's voltage and this PDO's voltage;
                    // the first PDO gets its own voltage twice.
                    if (retStatus.Status)
                    {
                        if (p > 0)
                            PROT_PROC_REQ_TSTR(listLoadParams[p].Reqmsgs, evalVbusTrans, true, lstControllerPDO[p - 1].Voltage, lstControllerPDO[p].Voltage, 0);
                        else
                            PROT_PROC_REQ_TSTR(listLoadParams[p].Reqmsgs, evalVbusTrans, true, lstControllerPDO[p].Voltage, lstControllerPDO[p].Voltage, 0);
                        listLoadParams[p].PDOTestresult.AddTest(evalVbusTrans);
                    }
                    else
                    {
                        // A request that is not found in the stored capture is reported on the
                        // top-level result, not on the PDO's result.
                        testObj.TestResultObject.UpdateTestResult(retStatus.PDCtestRes);
                        testObj.TestResultObject.UpdateTestDesc(retStatus.GetError());
                    }
                    int retWaitind = 0;
                    int prevMsgInd = 0;
                    // Repeats the live step lookup over the stored incLoadmsgs, this time
                    // measuring VBUS for each found step.
                    for (int curr = 1; curr < listLoadParams[p].CurrentIncLst.Count; curr++)
                    {
                        retStatus = objHelper.objHelper.GetRequestPacket(listLoadParams[p].incLoadmsgs, listLoadParams[p].PDOInd,
                                   listLoadParams[p].dCurrent * (listLoadParams[p].CurrentIncLst[curr] / 100),
                                    0, out contract, out PSRDY, out ReqMsgstoSkip, retWaitind, prevMsgInd);

                        prevMsgInd = retStatus.iPrevmsgInd;

                        if (!retStatus.Status)
                        {
                            listLoadParams[p].PDOTestresult.UpdateTestResult(retStatus.PDCtestRes);
                            listLoadParams[p].PDOTestresult.UpdateTestDesc(retStatus.GetError());
                        }
                        else
                        {
                            double dbeforeCRvmean, dbeforeInc_V_Crvrmean = 0, dbeforeInc_C_Crvrmean = 0;
                            double dafterCRvmean, dAfterInc_V_Crvrmean = 0, dAfterInc_C_Crvrmean = 0;
                            double dCurrbeforeCRvmean, dCurrAfterCRvmean;

                            // VBUS voltage is averaged over 0.02 from the start of contract and
                            // from the start of PSRDY. The debug log below labels these the
                            // Request and Accept, and labels ReqMsgstoSkip the PS_RDY. Only the
                            // return values are used; the out averages are overwritten.
                            dbeforeCRvmean = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_VBUS_VOLTAGE, contract.dStartTime, 0.02, out dbeforeInc_V_Crvrmean, out dbeforeInc_C_Crvrmean);
                            dafterCRvmean = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_VBUS_VOLTAGE, PSRDY.dStartTime, 0.02, out dAfterInc_V_Crvrmean, out dAfterInc_C_Crvrmean);

                            // Steps whose target is 0% are not checked, e.g. 25%→0%. The 0%→25%
                            // step is checked because its target is 25%.
                            if (listLoadParams[p].CurrentIncLst[curr] != 0)
                            {
                                // Current is averaged over 0.01, taken 0.2 before the request
                                // starts and 0.2 after ReqMsgstoSkip stops.
                                dCurrbeforeCRvmean = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_VBUS_CURRENT, contract.dStartTime - 0.2, 0.01, out dbeforeInc_V_Crvrmean, out dbeforeInc_C_Crvrmean);
                                dCurrAfterCRvmean = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PORTA_VBUS_CURRENT, ReqMsgstoSkip.dStopTime + 0.2, 0.01, out dbeforeInc_V_Crvrmean, out dbeforeInc_C_Crvrmean);
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, "POWER_SOURCE_POW_SRC_LOAD_P_PC: Prev_Curr:" + dCurrbeforeCRvmean.ToString("#0.####") + "A at Present_Curr:" + dCurrAfterCRvmean.ToString("#0.###") + "A.");
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, "POWER_SOURCE_POW_SRC_LOAD_P_PC: Req.Msg Start:" + contract.dStartTime + " Accept.Msg Start:" + PSRDY.dStartTime + " PSRDY.Msg Start:" + ReqMsgstoSkip.dStartTime + " PSRDY.Msg Stop:" + ReqMsgstoSkip.dStopTime);
                                // The previous and present step percentages of the PDO current
                                // become PrevCurrent and presentCrnt, e.g. 50%→75% of 3A gives
                                // 1.5A and 2.25A. isVSPDO is false, so the nominal-voltage band
                                // applies, and the full PDO current is passed as actualCur for the
                                // captive-cable divisor.
                                if (retWaitind == 0)
                                    Verify_VBUSlimits(ref listLoadParams[p].PDOTestresult, listLoadParams[p].dVoltage, listLoadParams[p].dCurrent * (listLoadParams[p].CurrentIncLst[curr - 1] / 100), listLoadParams[p].dCurrent * (listLoadParams[p].CurrentIncLst[curr] / 100), dbeforeCRvmean, dafterCRvmean, dCurrbeforeCRvmean, dCurrAfterCRvmean,null,false,0,0, listLoadParams[p].dCurrent);
                                else
                                    Verify_VBUSlimits(ref listLoadParams[p].PDOTestresult, listLoadParams[p].dVoltage, listLoadParams[p].dCurrent * (listLoadParams[p].CurrentIncLst[curr - 1] / 100), listLoadParams[p].dCurrent * (listLoadParams[p].CurrentIncLst[curr] / 100), dbeforeCRvmean, dafterCRvmean, dCurrbeforeCRvmean, dCurrAfterCRvmean, null, false, 0, 0, listLoadParams[p].dCurrent);

                            }
                            else
                            {
                                // For IL=0, do not check for the VBUS limits 
                            }

                        }
                    }
                    testObj.TestResultObject.AddTest(listLoadParams[p].PDOTestresult);
                    // Holds the stop time of the last message matched for this PDO, so the next
                    // PDO's transition check measures from it.
                    prevContractTime = contract != null ? contract.dStopTime : -1;
                }

                if (lstControllerPDO.Count > 0)
                {
                    // m_msgList still holds the hard reset capture at this point; the last PDO's
                    // voltage is the level being left.
                    PROT_PROC_HR_TSTR(validateHardReset, m_msgList, true, false, lstControllerPDO[lstControllerPDO.Count - 1].Voltage, false, 0, 0);
                }

                testObj.TestResultObject.AddTest(validateHardReset);
                // Captures the waveform image for the same four ADC channels negotiated at the
                // start.
                wvfrmCap.Capture_WaveformImg(testObj, false, 0, 0, 0, 0, lstlsAdcChannels);
            }
            catch (Exception ex)
            {
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, "PD2_CTS_Factory_C1-> POWER_SOURCE_POW_SRC_LOAD_CP_ACC()" + ex);
            }
            // Runs after both normal completion and a caught exception; the early returns call it
            // themselves.
            objHelper.Stop_Service(testObj.DisplayName, true, testObj);

            return bRetVal;


        }

        /// <summary>
        /// Builds one Request message per PDO, each with TxTimer 300, requesting the PDO's offered
        /// current or 0.1A when isMaxOfferedCur is false. IsTesterCommEn is off while the
        /// controller settings are written and is switched back on at the end on both the normal
        /// and the exception path.
        /// </summary>
        private FwMsgGrp Configure_RequestMsgs(List<PsTestSelection> PDOlst, bool isMaxOfferedCur = true)
        {
            FwMsgGrp RequestMessages = new FwMsgGrp();

            try
            {
                bool bCapMismatchbit = false;
                if (ModuleHelper.EnableCapMismatchPortA)
                    bCapMismatchbit = true;

                DevPdCtrl.IsTesterCommEn = false;
                for (int pdidx = 0; pdidx < PDOlst.Count; pdidx++)
                {
                    FwMsgCfg RequestMessObj = new FwMsgCfg(true, true, SOP_TYPE.SOP);
                    RequestMessObj.UpdateHeader(MsgType.DATA_Request, 1, 1, false);

                    //Default delay#5
                    RequestMessObj.TxTimer = 300;
                    double curr = 0;
                    if (isMaxOfferedCur)
                        curr = PDOlst[pdidx].Current;
                    else
                        curr = 0.1;

                    // PPS entries use the PPS request setting, which also takes the PDO voltage;
                    // all other supply types use the plain setting on register 8.
                    if (PDOlst[pdidx].supplytype != PowerSupplyType.PPS)
                        DevPdCtrl.RequestPacketSetting(USbRegCode.REQUEST_PKT_8_REG, (uint)PDOlst[pdidx].PsIndex + 1, curr, curr, false, bCapMismatchbit,
                                           false, false, Request_Cfg_Type.Specified, true);
                    else
                        DevPdCtrl.RequestPacketSetting_PPS(USbRegCode.REQUEST_PKT_8_REG, (uint)PDOlst[pdidx].PsIndex + 1,
                            PDOlst[pdidx].Voltage, curr, bCapMismatchbit,
                                       true, Request_Cfg_Type.Specified, true, 1);

                    //clone the Last DO field of config and update the payload
                    byte[] buffer = DevPdCtrl.m_databuffer_PDC;
                    uint packet = 0x0000;
                    // Reads the last four bytes of the controller buffer little-endian; e.g. bytes
                    // ending 0x11, 0x22, 0x33, 0x44 give 0x44332211. This runs right after the
                    // setting call in the same iteration, so each message takes what that call
                    // left in the buffer.
                    packet |= (uint)(buffer[buffer.Length - 1]) << 24 | (uint)(buffer[buffer.Length - 2]) << 16 | (uint)(buffer[buffer.Length - 3]) << 8 | buffer[buffer.Length - 4];
                    RequestMessObj.UpdatePayload(new List<uint> { packet });

                    RequestMessages.msgList.Add(RequestMessObj);
                }
            }
            catch (Exception ex)
            {
                DevPdCtrl.IsTesterCommEn = true;
                // On any failure the partly built group is discarded and an empty group is
                // returned.
                RequestMessages = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, "ComplianceTest : Configure_RequestMsgs() -> ", ex);
            }
            DevPdCtrl.IsTesterCommEn = true;
            return RequestMessages;
        }
        #endregion //POW_SRC_Functions
    }
}
