/*
 * Runs USB Power Delivery protocol-procedure compliance checks. PROT_PROC_HR_TSTR works on an
 * already captured message list: it finds the tester's Hard Reset and Source Capabilities
 * messages, samples VBUS through FWAppObj.FWHost.RTDataManager at fixed offsets from the Hard
 * Reset start, and adds one PDSecTest per check to the caller's PDTestResult. The TestCaseDetails
 * methods drive the tester live through DevPdCtrl and objHelper. Most set the PR_Swap response,
 * establish a contract with SimulatePDContract, and then trigger a swap, command or reset, wait,
 * and inspect objHelper.m_StrmSrv.GetCCLineMsg. Each one ends by calling objHelper.Stop_Service on
 * every return path, including after a logged exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using TestCaseHelper;
using NorveVo;
using System.Threading;
using CalibLibrary;
using System.Windows.Forms;
namespace USB_PDModule
{
    public partial class PD2_CTS_Factory_C2
    {
        #region Protocol Procedure Tests
        /// <summary>
        /// PROT_PROC_HR_TSTR
        /// </summary>
        /// <returns></returns>
        public bool PROT_PROC_HR_TSTR(
            PDTestResult testobj,
            List<PDMessage> msglist,
            bool Istesterhardreset,
            bool IstesterSource,
            double dVoltage, bool bIsVariablesupply = false, double dVSminVolt = 0, double dVSmaxVolt = 0)
        {
            bool Value = false;
            // Any exception in the checks below is logged as a fatal error and swallowed. Section
            // tests already added to testobj before the throw stay attached to it.
            try
            {
                //Locate tester HardReset
                ValidateMsgSeq Val_HardReset = new ValidateMsgSeq(MsgType.CtrlMsgHR, Istesterhardreset, 0, SOP_TYPE.ALL);
                //Locate tester source message
                ValidateMsgSeq Val_Source = new ValidateMsgSeq(MsgType.DataMsgSrcCap, IstesterSource);

                #region Results Tests Index creation

                // Each PDSecTest holds the result and description for one numbered check until
                // AddSecTest attaches it to testobj. A check's result is only changed where a
                // limit is broken or where it is set explicitly below.
                PDSecTest Res_Volt = new PDSecTest("PROT_PROC_HR_TSTR_1");
                PDSecTest Res_tPSHardReset = new PDSecTest("PROT_PROC_HR_TSTR_2");
                PDSecTest Res_vOLT_VSafe0V = new PDSecTest("PROT_PROC_HR_TSTR_3");
                PDSecTest Res_Volt_600 = new PDSecTest("PROT_PROC_HR_TSTR_4");
                PDSecTest Res_SinkRestart = new PDSecTest("PROT_PROC_HR_TSTR_5");
                PDSecTest Res_VBUS_200_800 = new PDSecTest("PROT_PROC_HR_TSTR_6");
                PDSecTest Res_VBUS_200mV = new PDSecTest("PROT_PROC_HR_TSTR_7");
                PDSecTest Res_vOLT_VSafe0V_650 = new PDSecTest("PROT_PROC_HR_TSTR_8");
             
                #endregion

                //Locate tester source
                PDMessage List_HardReset = objHelper.objHelper.Get_PDMessage(msglist, Val_HardReset, SOP_TYPE.ALL);
                // Val_HardReset is passed in as a further argument to the Source Capabilities
                // lookup, so that search is tied to the hard-reset criteria as well as to its own.
                PDMessage List_Source = objHelper.objHelper.Get_PDMessage(msglist, Val_Source, SOP_TYPE.ALL, Val_HardReset);
                // Both messages must be found. If either is missing, no section test is added,
                // testobj is left untouched and the method returns Value.
                if (List_HardReset != null && List_Source != null)
                {

                    #region VBUS Voltage

                    // GetAverageValue fills these out parameters. The VBUS-at-Hard-Reset check
                    // uses the minimum, minV, not the returned average.
                    double minV = 0, maxV = 0;

                    // Samples VBUS over a 0.02 s span from the Hard Reset start time. dvalue is
                    // reused later as a scratch value for elapsed times.
                    double dvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AnalogChannels.VBUS, List_HardReset.dStartTime, 0.02, out minV, out maxV, true);

                    if (bIsVariablesupply)
                    {
                        // With a variable supply, the window is the supply range widened by 5% on
                        // each side. For example, dVSminVolt 5 and dVSmaxVolt 20 give a window of
                        // 4.75 V to 21 V.
                        double min = dVSminVolt - (dVSminVolt * 0.05);
                        double max = dVSmaxVolt + (dVSmaxVolt * 0.05);
                        // Only the minimum sample is compared, so a brief dip below the widened
                        // range fails the check even if the average is in range.
                        if (minV < min || minV > max)
                        {
                            Res_Volt.UpdateTestDesc(string.Format("VBUS was out of range at Hardreset. Measured VBUS voltage: {0}V. Limit[{1}V ~ {2}V.", minV,min,max));
                            Res_Volt.UpdateTestResult(TestResult.Failed);
                        }
                    }
                    else
                    {
                        // A fixed supply has only a lower limit, 5% under the nominal voltage. For
                        // example, dVoltage 5 gives 4.75 V and dVoltage 20 gives 19 V; there is no
                        // upper bound.
                        if (minV < (dVoltage - (dVoltage * 0.05)))
                        {
                            Res_Volt.UpdateTestDesc(string.Format("VBUS was out of range at Hardreset. Measured VBUS voltage: {0}V. Limit[>{1}V.", minV, dVoltage - (dVoltage * 0.05)));
                            Res_Volt.UpdateTestResult(TestResult.Failed);
                        }
                    }
                    // A passing fixed-supply check records the measured minimum and its limit. A
                    // passing variable-supply check keeps no description.
                    if (Res_Volt.GetTestResult() == TestResult.Passed && !bIsVariablesupply)
                        Res_Volt.UpdateTestDesc(string.Format("Measured VBUS voltage: {0}V. Limit[>{1}V.", minV, dVoltage - (dVoltage * 0.05)));
                    testobj.AddSecTest(Res_Volt);
                    #endregion

                    #region tPSHardReset Test
                    // Measures VBUS once, 20 ms after the Hard Reset start, to see whether the DUT
                    // still holds VBUS at that point.
                    double dValCurRange = List_HardReset.dStartTime + 0.02;
                    double dVal1 = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)AnalogChannels.VBUS, dValCurRange);
                    long lCTk = 0;
                    double dTMS = 0;
                    string Value_Desc = "";
                    double dVal1Raw = dVal1;
                    // Rounds to a whole volt for the reported value, using Math.Round's default
                    // round-half-to-even; the compares below use the unrounded dVal1Raw.
                    dVal1 = System.Math.Round(dVal1);
                    if(bIsVariablesupply)
                    {
                        // The variable-supply limit is 10% under the lowest supply voltage. For
                        // example, dVSminVolt 5 gives 4.5 V.
                        double minlimit = dVSminVolt - (dVSminVolt * 0.1);
                        string PerResDesc = "";
                        // The raw reading is compared and the rounded one is reported. For
                        // example, a raw 4.4 V fails against 4.5 V and is printed from dVal1 = 4.
                        if (dVal1Raw < minlimit)
                        {
                            Res_tPSHardReset.UpdateTestResult(TestResult.Failed);
                            PerResDesc = "tPSHardReset timing check: Time from last bit of HardReset message till the condition when VBUS voltage level falls below vSafeNew range\n";
                            // The protocol index in the text is ProtCapStartInd plus the message's
                            // ActualGlobalIndex, the same sum stored in ProtCaptureIndex below.
                            PerResDesc += "\nDUT could not hold VBUS for minimum tPSHardReset(25ms). Measured voltage value is = " + ModuleHelper.FormatVolt(dVal1) + string.Format(" expected limit[>{0}V] at protocol index #",minlimit) + (objHelper.ProtCapStartInd + List_HardReset.ActualGlobalIndex) + " [Measurement Timestamp:" + ModuleHelper.FormatTime(dValCurRange, Units.Sec) + "]";
                        }
                        // On a pass, PerResDesc is still empty when it is handed to
                        // UpdateTestDesc.
                        Res_tPSHardReset.UpdateTestDesc(PerResDesc);
                    }
                    else
                    {
                        

                    string PerResDesc = "";
                    // The fixed-supply limit is 10% under nominal. For example, dVoltage 5 gives
                    // 4.5 V and dVoltage 9 gives 8.1 V.
                    if (dVal1Raw < (dVoltage - (dVoltage * 0.1)))
                    {
                        Res_tPSHardReset.UpdateTestResult(TestResult.Failed);
                        PerResDesc = "tPSHardReset timing check: Time from last bit of HardReset message till the condition when VBUS voltage level falls below vSafeNew range\n";
                        PerResDesc += "\nDUT could not hold VBUS for minimum tPSHardReset(25ms). Measured voltage value is = " + ModuleHelper.FormatVolt(dVal1) + string.Format(" expected limit[>{0}V] at protocol index #",dVoltage - (dVoltage * 0.1)) + (objHelper.ProtCapStartInd + List_HardReset.ActualGlobalIndex) + " [Measurement Timestamp:" + ModuleHelper.FormatTime(dValCurRange, Units.Sec) + "]";
                    }
                    Res_tPSHardReset.UpdateTestDesc(PerResDesc);
                    }
                    
                    Res_tPSHardReset.UpdateTestDesc(Value_Desc);
                    // This check stores the offset capture index ProtCapStartInd +
                    // ActualGlobalIndex. The 600 ms and restart checks below store
                    // ActualGlobalIndex alone.
                    Res_tPSHardReset.ProtCaptureIndex = objHelper.ProtCapStartInd + List_HardReset.ActualGlobalIndex;
                    // The check's time span is the Hard Reset message's own start and stop time.
                    Res_tPSHardReset.StartTime = List_HardReset.dStartTime;
                    Res_tPSHardReset.StopTime = List_HardReset.dStopTime;
                    // Only a Failed check is set here; an undecided one is added without updating
                    // testobj, so it cannot replace a Fail found earlier.
                    testobj.AddSecTest(Res_tPSHardReset, Res_tPSHardReset.GetTestResult() != TestResult.NotDecided);
                    #endregion

                    #region VBUS to0 V Test
                    // Searches VBUS from the Hard Reset start using the 0.7 and 0.8 arguments. A
                    // returned tick of zero or less is treated as VBUS never reaching vSafe0V.
                    lCTk = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)AnalogChannels.VBUS, List_HardReset.dStartTime, 0.7, 0.8);
                    if (lCTk <= 0)
                    {
                        Res_vOLT_VSafe0V.UpdateTestResult(TestResult.Failed);
                        Res_vOLT_VSafe0V.UpdateTestDesc("UUT failed to reach vSafe0V within tSafe0v max(650)ms");
                    }
                    else
                    {
                        // Converts the tick to capture time. Subtracting the Hard Reset start
                        // gives the elapsed seconds; for example, a tick at start + 0.412 s gives
                        // 0.412, reported as 412 ms.
                        double dtime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(lCTk);
                        dvalue = dtime - List_HardReset.dStartTime;

                        Value_Desc = "";
                        // The comparison is strict, so an elapsed time of exactly 0.65 s still
                        // passes.
                        if ((dvalue > 0.65))
                        {
                            Res_vOLT_VSafe0V.UpdateTestResult(TestResult.Failed);
                            Value_Desc = "Vbus reached to Vsafe0V at : " + ModuleHelper.FormatTime(dvalue, Units.MilliSec);
                        }
                        else
                            Value_Desc = "Vbus reached to Vsafe0V at :" + ModuleHelper.FormatTime(dvalue, Units.MilliSec) + ", Limit [<=650mS]";
                        Res_vOLT_VSafe0V.UpdateTestDesc(Value_Desc);
                    }
                    testobj.AddSecTest(Res_vOLT_VSafe0V);
                    #endregion

                    #region VBUS Voltage 600mS
                    double dVValue;
                    // Reads VBUS once at 0.6 s after the Hard Reset start. The check below passes
                    // at or below 2.0 V, so exactly 2.0 V passes.
                    dVValue = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)AnalogChannels.VBUS, List_HardReset.dStartTime + 0.6);
                    lCTk = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)AnalogChannels.VBUS, dvalue + List_HardReset.dStartTime + 0.5, 1, 1, true);
                    dvalue = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(lCTk);
                    dvalue = dvalue - List_HardReset.dStartTime;
                    Value_Desc = "Vbus Voltage after 660ms is :" + dVValue.ToString("#0.#####") + string.Format("V. Measured at {0}s. Expected limit[<2V].",List_HardReset.dStartTime + 0.6);
                    // Both branches set the result explicitly, so this check always ends Passed or
                    // Failed, unlike the earlier checks that only mark failures.
                    if (dVValue > 2.0)
                    {
                        Res_Volt_600.UpdateTestResult(TestResult.Failed);
                    }
                    else
                        Res_Volt_600.UpdateTestResult(TestResult.Passed);
                    Res_Volt_600.UpdateTestDesc(Value_Desc);
                    Res_Volt_600.StartTime = List_HardReset.dStartTime;
                    // The reported span runs from the Hard Reset start to 1.8 s after it, which
                    // also covers the later restart check.
                    Res_Volt_600.StopTime = List_HardReset.dStartTime + 1.8;
                    Res_Volt_600.ProtCaptureIndex = List_HardReset.ActualGlobalIndex;
                    testobj.AddSecTest(Res_Volt_600);
                    #endregion

                    #region Voltage check on 1sec after HardReset

                    // Reads VBUS once at 1.8 s after the Hard Reset start to confirm the source
                    // has restored VBUS.
                    dVValue = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)AnalogChannels.VBUS, List_HardReset.dStartTime + 1.8);
                    Value_Desc = "Vbus voltage at >1s after HardReset is:" + dVValue.ToString("#0.#####") + "V";
                    // The threshold is 4.75 V, which is 5 V less 5%. A reading of exactly 4.75 V
                    // passes, and 4.74 V fails.
                    if (dVValue < 4.75)
                    {
                        Res_SinkRestart.UpdateTestResult(TestResult.Failed);

                    }
                    else
                        Res_SinkRestart.UpdateTestResult(TestResult.Passed);
                    Res_SinkRestart.UpdateTestDesc(Value_Desc);
                    Res_SinkRestart.StartTime = List_HardReset.dStartTime;
                    Res_SinkRestart.StopTime = List_HardReset.dStartTime + 1.8;
                    Res_SinkRestart.ProtCaptureIndex = List_HardReset.ActualGlobalIndex;
                    testobj.AddSecTest(Res_SinkRestart);
                    #endregion

                    //goodcrc
                    testobj.ProtCaptureIndex = List_HardReset.ActualGlobalIndex;

                    //Fetching goodcrc on DUT hardreset
                    PDSecTest SecTestgoodCRC = new PDSecTest("PROT_PROC_GCRC_UUT_1", "", TestResult.NotTested);
                    // Evaluates the GoodCRC check on the same message list into SecTestgoodCRC.
                    // That section starts as NotTested and is added whether or not the call
                    // updates it.
                    ProtocolTest_12_10_21_PROT_GCRC_UUT(msglist, SecTestgoodCRC);
         
                    testobj.AddSecTest(SecTestgoodCRC);
                }
            }

            catch (Exception ele)
            {
                // The method's return value stays false. Failures are reported through the section
                // tests added to testobj.
                Value = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FatalError, "ComplianceTest : PROT_PROC_HR_TSTR() -> ", ele);
            }

            return Value;




        }




        /// <summary>
        /// Execute all protocol procedure tests
        /// </summary>
        public void ExeProtocolProcedureTests()
        {
        }

        #region Source

        /// <summary>
        /// PROT_PROC_AMS
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool PROT_PROC_AMS(TestCaseDetails testObj)
        {
            bool bRetVal = false;
            try
            {
                // The tester becomes the source for DRD and Sink DUTs. Every other DUT type,
                // including DRP, is set up as the source.
                ControllerConfigEnum ctrlcfg = ControllerConfigEnum.SRC_UUT;
                if (DUTType == USBPDDeviceType.DRD || DUTType == USBPDDeviceType.Sink)
                {
                    ctrlcfg = ControllerConfigEnum.SRC_TSTR;
                }
                // The result depends only on whether this contract is established. On failure, the
                // result code and error text are copied from the returned ReturnStatus.
                ReturnStatus ret = objHelper.SimulatePDContract(ctrlcfg, m_testerRpval, null, new Configure_PDC(1, 0.1, 0.1, 5), testObj.DisplayName, false, null, true, 2, 8);
                if (ret.Status)
                    testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                else
                {
                    testObj.TestResultObject.UpdateTestResult(ret.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(ret.GetError());
                }
            }

            catch (Exception ele)
            {
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FatalError,
                    "PD2_CTS_Factory_C1-> PROT_PROC_AMS()" + ele);
            }
            // Runs after the try/catch, so the capture service is stopped on success, on contract
            // failure and after an exception.
            objHelper.Stop_Service(testObj.TestResultObject.TestName, true, testObj);
            return bRetVal;
        }
        #endregion

        #region GOODCRC test
        /// <summary>
        /// PROT_PROC_GOODCRC_TSTR
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool PROT_PROC_GOODCRC_TSTR(TestCaseDetails testObj)
        {
            bool bRetVal = false;
            try
            {
                // Uses the same role choice as PROT_PROC_AMS: the tester is the source for DRD and
                // Sink DUTs, and the UUT is the source otherwise.
                ControllerConfigEnum ctrlcfg = ControllerConfigEnum.SRC_UUT;
                if (DUTType == USBPDDeviceType.DRD || DUTType == USBPDDeviceType.Sink)
                {
                    ctrlcfg = ControllerConfigEnum.SRC_TSTR;
                }
                // The test passes or fails only on whether the contract is established. No
                // captured messages are inspected here.
                ReturnStatus ret = objHelper.SimulatePDContract(ctrlcfg, m_testerRpval, null, new Configure_PDC(1, 0.1, 0.1, 5), testObj.DisplayName, false, null, true, 2, 8);
                if (ret.Status)
                    testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                else
                {
                    testObj.TestResultObject.UpdateTestResult(ret.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(ret.GetError());
                }
            }

            catch (Exception ele)
            {
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FatalError,
                    "PD2_CTS_Factory_C1-> PROT_PROC_GOODCRC_TSTR()" + ele);
            }
            // Stop_Service is reached on every path, including after a logged exception.
            objHelper.Stop_Service(testObj.TestResultObject.TestName, true, testObj);
            return bRetVal;
        }
        #endregion

        #region Power Role Swap Test
        /// <summary>
        /// PROT_PROC_SWAP_TSTR_SNK
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool PROT_PROC_SWAP_TSTR_SNK(TestCaseDetails testObj)
        {
            bool bRetVal = false;
            try
            {
                // The tester takes the source role for DRD and Sink DUTs. For other types, the UUT
                // is set up as the source.
                ControllerConfigEnum ctrlcfg = ControllerConfigEnum.SRC_UUT;
                if (DUTType == USBPDDeviceType.DRD || DUTType == USBPDDeviceType.Sink)
                {
                    ctrlcfg = ControllerConfigEnum.SRC_TSTR;
                }

                // Sets the tester's PR_Swap response to Accept before the contract is built. The
                // swap request is sent only after the contract succeeds.
                DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.Accept);
                ReturnStatus ret = objHelper.SimulatePDContract(ctrlcfg, m_testerRpval, null, new Configure_PDC(1, 0.1, 0.1, 5), testObj.DisplayName, false,null,true,2,8);
                if (ret.Status)
                {
                    // Once the contract holds, the tester initiates the power role swap itself.
                    DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.Send);
                    // Waits so the swap exchange is captured before the CC-line message list is
                    // validated.
                    objHelper.WaitFor(5000);
                    // Every non-DRP type, including DRD and Sink, goes to the DUT-source
                    // validator. Only a DRP uses the tester-initiated validator, which also takes
                    // the controller configuration.
                    if (DUTType != USBPDDeviceType.DRP)
                        ValidatePRSwap_DUTSource_TesterInit(
                                                                objHelper.m_StrmSrv.GetCCLineMsg,
                                                                testObj.TestResultObject
                                                            );
                    else
                        ValidatePRSwap_TesterInit(
                                                        objHelper.m_StrmSrv.GetCCLineMsg,
                                                        testObj.TestResultObject,
                                                        ctrlcfg
                                                     );
                }
                else
                {
                    // Without a contract no swap is attempted, and the test takes the contract's
                    // result code and error text.
                    testObj.TestResultObject.UpdateTestResult(ret.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(ret.GetError());
                }
            }

            catch (Exception ele)
            {
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FatalError,
                    "PD2_CTS_Factory_C1-> PROT_PROC_GOODCRC_TSTR()" + ele);
            }
            // Runs on every path, including after a logged exception.
            objHelper.Stop_Service(testObj.TestResultObject.TestName, true, testObj);
            return bRetVal;
        }
        #endregion

        #region Power Role Swap Test
        /// <summary>
        /// PROT_PROC_SWAP_UUT_SNK
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool PROT_PROC_SWAP_UUT_SNK(TestCaseDetails testObj)
        {
            bool bRetVal = true;
            try
            {
                // The Accept response is set up before the contract so that a swap during or after
                // it is accepted.
                DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.Accept);

                // The UUT is always configured as the source here, whatever the DUT type.
                ControllerConfigEnum ctrlcfg = ControllerConfigEnum.SRC_UUT;
                ReturnStatus ret = objHelper.SimulatePDContract(ctrlcfg, m_testerRpval, null, new Configure_PDC(1, 0.1, 0.1, 5), testObj.DisplayName, false,null,true,2,8);
                if (ret.Status)
                {
                    DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.Send);
                    objHelper.WaitFor(5000);
                    // Only a Sink DUT is validated with the DUT-source validator. Every other type
                    // uses the tester-initiated validator with ctrlcfg.
                    if (DUTType == USBPDDeviceType.Sink)
                            ValidatePRSwap_DUTSource_TesterInit(
                                                                    objHelper.m_StrmSrv.GetCCLineMsg,
                                                                    testObj.TestResultObject
                                                                );
                    else
                            ValidatePRSwap_TesterInit(
                                                            objHelper.m_StrmSrv.GetCCLineMsg,
                                                            testObj.TestResultObject,
                                                            ctrlcfg
                                                         );
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(ret.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(ret.GetError());
                }
            }

            catch (Exception ele)
            {
                bRetVal = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FatalError,
                    "PD2_CTS_Factory_C1-> _PROT_PROC_SWAP_UUT_SNK()" + ele);
            }
            // Stops capture whether the swap was validated, the contract failed, or an exception
            // was logged.
            objHelper.Stop_Service(testObj.TestResultObject.TestName, true, testObj);
            return bRetVal;
        }
        #endregion

        #region Power Role Swap Test
        /// <summary>
        /// PROT_PROC_SWAP_UUT_SRC
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool PROT_PROC_SWAP_UUT_SRC(TestCaseDetails testObj)
        {
            bool bRetVal = true;
            try
            {
                DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.Accept);
                // The same sequence as PROT_PROC_SWAP_UUT_SNK, except that the tester is always
                // configured as the source.
                ControllerConfigEnum ctrlcfg = ControllerConfigEnum.SRC_TSTR;
                ReturnStatus ret = objHelper.SimulatePDContract(ctrlcfg, m_testerRpval, null, new Configure_PDC(1, 0.1, 0.1, 5), testObj.DisplayName, false,null,true,2,8);
                if (ret.Status)
                {
                    DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.Send);
                    objHelper.WaitFor(5000);
                    // Only a Sink DUT goes to the DUT-source validator. Every other type uses the
                    // tester-initiated validator with ctrlcfg.
                    if (DUTType == USBPDDeviceType.Sink)
                            ValidatePRSwap_DUTSource_TesterInit(
                                                                    objHelper.m_StrmSrv.GetCCLineMsg,
                                                                    testObj.TestResultObject
                                                                );
                    else
                            ValidatePRSwap_TesterInit(
                                                            objHelper.m_StrmSrv.GetCCLineMsg,
                                                            testObj.TestResultObject,
                                                            ctrlcfg
                                                         );
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(ret.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(ret.GetError());
                }
            }
            catch (Exception ele)
            {
                bRetVal = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FatalError,
                    "PD2_CTS_Factory_C1-> _PROT_PROC_SWAP_UUT_SNK()" + ele);
            }
            // Runs on every path, including after a logged exception.
            objHelper.Stop_Service(testObj.TestResultObject.TestName, true, testObj);
            return bRetVal;
        }
        #endregion

        #region PsSourceOffTimer
        /// <summary>
        /// PROT_PROC_PSSOURCEOFFTIMER
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool PROT_PROC_PSSOURCEOFFTIMER(TestCaseDetails testObj)
        {
            bool bRetVal = true;

            try
            {
                // The PR_Swap response is set to Accept before the contract and set again before
                // the swap below.
                DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.Accept);

                ControllerConfigEnum ctrlcfg = ControllerConfigEnum.SRC_UUT;
                // Only a Sink DUT makes the tester the source. All other types are configured with
                // the UUT as the source.
                if (DUTType == USBPDDeviceType.Sink)
                {
                    ctrlcfg = ControllerConfigEnum.SRC_TSTR;
                }
                ReturnStatus ret = objHelper.SimulatePDContract(ctrlcfg, m_testerRpval, null, new Configure_PDC(1, 0.1, 0.1, 5), testObj.DisplayName, false,null,true,2,8);
                // On contract failure, the method stops the service and returns false without
                // writing a result or description to testObj.
                if (ret.Status == false)
                {
                    objHelper.Stop_Service(testObj.TestResultObject.TestName, true, testObj);
                    return ret.Status;
                }

                // send PS_RDY
                

                DevPdCtrl.Config_PS_RDY(PS_RDY_Type.UUTSource,false,false,0, true, true);
                // Both PS_RDY directions are configured with identical arguments before the swap
                // is triggered.
                DevPdCtrl.Config_PS_RDY(PS_RDY_Type.UUTSink, false,false, 0, true, true);


                // The Accept response is set and then the tester sends its own PR_Swap, so the
                // swap is initiated from the tester side.
                DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.Accept);
                DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.Send);

                // wait for PS_RDY generated at the time of PR_SWAP_ACCEPT
                objHelper.WaitFor(5000);

                // The pass or fail decision comes only from looking for a Hard Reset from the DUT
                // in the captured CC-line messages.
                CheckHardResetFromDUT(
                                        objHelper.m_StrmSrv.GetCCLineMsg,
                                        testObj.TestResultObject
                                     );

                // The NAK configuration is applied only after the check has read the capture, so
                // it does not affect what was validated.
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SRC_TSTR_NAK);
            }
            catch (Exception e)
            {
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FatalError, "ComplianceTest : " +
                    "ProtocolTest_12_10_25_PROT_PROC_PSSOURCEOFFTIMER() -> ", e);
            }
            // Stops capture after the check or after a logged exception. The early return above
            // stops it separately.
            objHelper.Stop_Service(testObj.TestResultObject.TestName, true, testObj);
            return bRetVal;
        }
        #endregion

        #region PS READY ON Test
        /// <summary>
        /// PROT_PROC_PSSOURCEONTIMER
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool PROT_PROC_PSSOURCEONTIMER(TestCaseDetails testObj)
        {
            bool bRetVal = true;
            try
            {
                // for the test to fail, NO SOP PS_RDY message should reach UUT from TSTR
                // so send PR_SWAP to Send and NAK to block all messages

                DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.Accept);

                // The default is the opposite of PROT_PROC_PSSOURCEOFFTIMER: the tester is the
                // source unless the DUT is DRP.
                ControllerConfigEnum ctrlcfg = ControllerConfigEnum.SRC_TSTR;
                if (DUTType == USBPDDeviceType.DRP)
                {
                    ctrlcfg = ControllerConfigEnum.SRC_UUT;
                }
                ReturnStatus ret = objHelper.SimulatePDContract(ctrlcfg, m_testerRpval, null, new Configure_PDC(1, 0.1, 0.1, 5), testObj.DisplayName, false,null,true,2,8);

                // On contract failure, the method returns false after stopping the service, with
                // no result or description written to testObj.
                if (ret.Status == false)
                {
                    objHelper.Stop_Service(testObj.TestResultObject.TestName, true, testObj);
                    return ret.Status;
                }

                // configure DUT to send PS_RDY

                DevPdCtrl.Config_PS_RDY(PS_RDY_Type.UUTSink, false,false, 0, true, true);
                // Configures the same pair of PS_RDY settings as the off-timer test, in reverse
                // order.
                DevPdCtrl.Config_PS_RDY(PS_RDY_Type.UUTSource,false,false, 0, true, true);
               
                DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.Accept);
                DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.Send);

                // wait for PS_RDY generated at the time of PR_SWAP_ACCEPT
                objHelper.WaitFor(5000);

                // As in the off-timer test, the result is decided by whether a Hard Reset from the
                // DUT appears in the capture.
                CheckHardResetFromDUT(
                                            objHelper.m_StrmSrv.GetCCLineMsg,
                                            testObj.TestResultObject
                                      );

                // Applied after the capture has been checked, so it does not affect this test's
                // result.
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SRC_TSTR_NAK);
            }
            catch (Exception e)
            {
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FatalError, "ComplianceTest : " +
                    "ProtocolTest_12_10_25_PROT_PROC_PSSOURCEOFFTIMER() -> ", e);
            }
            objHelper.Stop_Service(testObj.TestResultObject.TestName, true, testObj);
            return bRetVal;
        }
        #endregion


        #region gotomin test
        /// <summary>
        /// PROT_PROC_GOTOMIN_TSTR
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool PROT_PROC_GOTOMIN_TSTR(TestCaseDetails testObj)
        {
            bool bRetVal = true;
            try
            {
                // The Accept response is set even when the DUT type makes the rest of the test
                // skip.
                DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.Accept);
                // for LP and IC protocol tests, GotoMin is not applicable
                // for PE state transitions
                if ((DUTType != USBPDDeviceType.Source &&
                    DUTType != USBPDDeviceType.DRP) ||
                    DUTType == USBPDDeviceType.IC)
                {
                    // The UUT is configured as the source for every DUT type that reaches this
                    // branch.
                    ControllerConfigEnum ctrlCfg = ControllerConfigEnum.SRC_UUT;

                    ReturnStatus ret = objHelper.SimulatePDContract(ctrlCfg, m_testerRpval, null, new Configure_PDC(1, 0.1, 0.1, 5), testObj.DisplayName, false,null,true,2,8);
                    // On contract failure, the error text is written to the description but the
                    // result is not updated before returning.
                    if (ret.Status == false)
                    {
                        testObj.TestResultObject.UpdateTestDesc(ret.GetError());
                        objHelper.Stop_Service(testObj.TestResultObject.TestName, true, testObj);
                        return ret.Status;
                    }

                    byte[] arrICAddrGetStatus = new byte[3];
                    byte[] arrTempCntrlADDR = new byte[3];
                    byte[] arrICAddrActiveMode = new byte[3];

                    arrICAddrGetStatus[0] = 0;
                    arrICAddrGetStatus[1] = 0x42;
                    arrICAddrGetStatus[2] = 0;

                    arrTempCntrlADDR[0] = 0;
                    arrTempCntrlADDR[1] = 0x46;
                    arrTempCntrlADDR[2] = 0;

                    arrICAddrActiveMode[0] = 0;
                    arrICAddrActiveMode[1] = 0x49;
                    arrICAddrActiveMode[2] = 0;

                    // send GotoMin
                    DevPdCtrl.SendCommand(new PDCommandParameter(
                                                        MsgType.GotoMin,
                                                        SOP_TYPE.SOP,
                                                        VDM_CMD.INIT,
                                                        0
                                                    ));

                    // wait for state machine to get restored
                    Thread.Sleep(40);

                    // send sink stanby
                    DevPdCtrl.SendCommand(new PDCommandParameter(
                                                        MsgType.CtrlMsgPS_RDY,
                                                        SOP_TYPE.SOP,
                                                        VDM_CMD.INIT,
                                                        0
                                                    ));
                    // wait for gotomin
                    objHelper.WaitFor(5000);

                    // Passes if any GotoMin on SOP appears in the captured CC-line messages.
                    // Otherwise the result is Incomplete, not Failed.
                    ValidateMsgSeq Val_GotoMin = new ValidateMsgSeq(MsgType.GotoMin, true);
                    PDMessage temp_GotoMin = objHelper.objHelper.Get_PDMessage(objHelper.m_StrmSrv.GetCCLineMsg, Val_GotoMin, SOP_TYPE.SOP);
                    if (temp_GotoMin != null)
                    {
                        // The result is assigned directly to TestResult here, while the other
                        // tests call UpdateTestResult.
                        testObj.TestResultObject.TestResult = TestResult.Passed;
                    }
                    else
                    {
                        testObj.TestResultObject.TestResult = TestResult.Incomplete;
                        testObj.TestResultObject.UpdateTestDesc("Tester could not send GotoMin message");
                    }
                }
            }
            catch (Exception e)
            {
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FatalError, "ComplianceTest : " +
                    "ProtocolTest_12_10_39_PROT_PROC_GOTOMIN_TSTR() -> ", e);
            }
            // Reached also when the DUT type skips the test. In that case no result is set and the
            // method returns true.
            objHelper.Stop_Service(testObj.TestResultObject.TestName, true, testObj);
            return bRetVal;
        }
        #endregion
        #region GOTOMin Test - 3.5.3
        /// <summary>
        /// PROT_PROC_GOTOMIN_UUT
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool PROT_PROC_GOTOMIN_UUT(TestCaseDetails testObj)
        {
            bool bRetVal = true;

            try
            {
                DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.Accept);
                // The tester is always the source. As with the other short tests, the result
                // depends only on whether the contract is established.
                ControllerConfigEnum ctrlCfg = ControllerConfigEnum.SRC_TSTR;

                ReturnStatus ret = objHelper.SimulatePDContract(ctrlCfg, m_testerRpval, null, new Configure_PDC(1, 0.1, 0.1, 5), testObj.DisplayName, false,null,true,2,8);
                if (ret.Status)
                    testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                else
                {
                    testObj.TestResultObject.UpdateTestResult(ret.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(ret.GetError());
                }
            }
            catch (Exception e)
            {
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FatalError, "ComplianceTest : " +
                    "ProtocolTest_12_10_40_PROT_PROC_GOTOMIN_UUT() -> ", e);
            }
            // Runs on every path, including after a logged exception.
            objHelper.Stop_Service(testObj.TestResultObject.TestName, true, testObj);
            return bRetVal;
        }
        #endregion
        #region 4.2.3 UUT Responds to Soft Reset Message

        /// <summary>
        /// Runs the soft-reset procedure in this order. It starts capture, has the tester request
        /// Source Capabilities, and NAKs all messages. It then sends a Soft Reset, restores the
        /// role-specific configuration with ACK, waits, and checks the capture for the DUT's
        /// soft-reset response.
        /// </summary>
        public bool PROT_PROC_SR_UUT(TestCaseDetails testObj)
        {
            bool bRetVal = true;
            try
            {
                // to prevent capture of previous provisioning messages
                objHelper.Start_Service(testObj.TestResultObject.TestName, null, false);

                DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.Accept);

                // NACK all messages, to stop all provisioning after 1st message - Source capabilities
                ControllerConfigEnum ctrlcfg = ControllerConfigEnum.SRC_TSTR;
                // ctrlcfg is not applied until after the Soft Reset has been sent. Source and DRP
                // DUTs get the UUT-source configuration, and all other types get the tester-source
                // configuration.
                if (DUTType == USBPDDeviceType.Source || DUTType == USBPDDeviceType.DRP)
                {
                    ctrlcfg = ControllerConfigEnum.SRC_UUT;
                }

                // The Source Capabilities request and the NAK filter are applied in this order, so
                // provisioning stops after that first exchange.
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SRC_TSTR_GET_SRCCP);

                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SRC_TSTR_NAK);

                // let previous NAK message get relayed through driver,lower layer
                Thread.Sleep(100);

                // The Soft Reset is sent while the NAK configuration is still in place.
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SRC_TSTR_SEND_SR);

                // wait for hard reset msg
                Thread.Sleep(2000);

                // reset all filters
                DevPdCtrl.SetControllerConfiguration(ctrlcfg);

                // ACK is enabled after the role configuration is restored, so later messages can
                // complete normally.
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SRC_TSTR_ACK);

                objHelper.WaitFor(5000);
                // The pass or fail decision comes from the captured CC-line messages after the 5 s
                // wait.
                CheckSoftResetFromDUT(
                                        objHelper.m_StrmSrv.GetCCLineMsg,
                                        testObj.TestResultObject
                                      );

                // clear message filters to not interefere with time stamp verifications in post procesing
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SRC_TSTR_HR_SNK_TEST);
            }
            catch (Exception e)
            {
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FatalError, "ComplianceTest : " +
                    "ProtocolTest_12_10_42_PROT_PROC_SR_UUT() -> ", e);
            }

            // Stops the capture started at the top of the method, including after a logged
            // exception.
            objHelper.Stop_Service(testObj.TestResultObject.TestName, true, testObj);
            return bRetVal;
        }
        #endregion
        #endregion
    }
}
