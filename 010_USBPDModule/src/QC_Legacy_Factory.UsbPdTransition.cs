/*
 * Runs a compliance case that checks a device under test switching between QC legacy voltage
 * requests and a USB PD contract, along with the capture-search and voltage-check helpers it uses.
 * The main test starts the capture service and configures the tester's QC sequence. It then
 * searches the captured assertion messages for D+/D- request messages and averages VBUS on ADC
 * channel 2_3 just after each one, checking the 5, 9, 12 and, optionally, 20 V levels. Next it
 * inspects the PD source capabilities and whether an Accept followed a Request while in QC mode.
 * It then forms a PD contract and drives the same D+/D- steps directly, reading ADC registers to
 * confirm that VBUS stays near 5 V. Results go into PDTestResult objects added to the test case,
 * and the load and capture service are stopped after the try block, including when it throws.
 */
using System;
using System.Collections.Generic;
using BeltaRex;
using NorveVo;
using SelvaDex;
using AppFrameWork;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class QC_Legacy_Factory
    {
        /// <summary>
        /// Entry point for the QC-to-PD transition case: a QC-mode part, then a PD-mode part, each
        /// recorded as its own PDTestResult.
        /// </summary>
        public bool TC_43_QC_and_USB_PD_transition_test(TestCaseDetails testObj)
        {
            // No statement in this method sets this to true, so the return value does not report
            // the test outcome; callers should read the results attached to testObj.
            bool bRet = false;
            // The same channel list goes to Start_Service, SimulatePDContract and the PD-mode
            // register reads. The code below reads 2_3 as VBUS, 5_6 as D+ and 6_7 as D-.
            List<LSADC_Channel> listch = new List<LSADC_Channel> { LSADC_Channel.LSADC_Channel_2_3, LSADC_Channel.LSADC_Channel_5_6, LSADC_Channel.LSADC_Channel_6_7, LSADC_Channel.LSADC_Channel_4_5 };

            try
            {

                // Only devices reporting both QC legacy and PD support run the test; any other
                // value records NotApplicable in the else branch.
                if (ModuleHelper.QCDeviceSupports == QCDUTSuppots.QC_Legacy_and_PD)
                {
                    
                        objtesterComm.WaitFor(2000);
                        objtesterComm.WaitFor(1000);
                        // The capture service must be started before the QC sequence is
                        // configured, because every later lookup searches the message lists this
                        // service gathers.
                        objtesterComm.Start_Service(ComplianceTestEnum.TC_43_QC_and_USB_PD_transition_test.DeclaredName(), listch, false, false, false);
                        objtesterComm.WaitFor(2000);
                    
                    // Result object for the QC-mode half; its name gets the "_DUT_in_QC_Mode"
                    // suffix so it is kept apart from the PD-mode result created later.
                    PDTestResult objtest = new PDTestResult(testObj.TestCaseEnum.DeclaredName() + "_DUT_in_QC_Mode", "");

                    // Loads the tester's QC legacy sequence selected by this case's QC test ID;
                    // the D+/D- messages searched for below come from running this sequence.
                    objTester.QC_Legacy_Test_Configuration(ModuleHelper.getQCTestID(ComplianceTestEnum.TC_43_QC_and_USB_PD_transition_test));

                    // Waits on QC messages for D- set to 0.6 V, with the count argument 2 and the
                    // configured data-line delay. It is followed by a fixed 10 s wait before the
                    // assertion list is read.
                    WaitforQCMessages(m_DatalineDelay, Datachannelmsg.D_minus_CH1, ChanelOpermsg.Set_0_6, 2);
                     objtesterComm.WaitFor(10000);
                    PDMessage dataline;

                    // An empty assertion list means nothing was captured, so the else branch
                    // records ManualCheckFailed and skips every QC voltage check. The
                    // PD-capabilities and Accept checks below still run.
                    if (objtesterComm.m_StrmSrv.GetAssertionMsgs.Count > 0)
                    {

                            /* Verify messages received with Test Procedure for only Tx/Rx of QC messages.*/

                            /* Validate D+,D- data lines at 0.6v messages*/
                            dataline = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.D_plus_CH0, ChanelOpermsg.Set_0_6);
                            // With no D+ set-to-0.6 V message in the capture, the QC voltage
                            // checks are skipped and ManualCheckFailed is recorded.
                            if (dataline != null)
                            {
                                // ValidateDatalines records its own ManualCheckFailed when the
                                // measured D+ level is outside 0.4–1.0 V, so a false result here
                                // adds no further description.
                                if (ValidateDatalines(objtest, dataline, ChanelOpermsg.Set_0_6, Datachannelmsg.D_plus_CH0))
                                {
                                    // The D- float check looks at the first occurrence (index 0)
                                    // before any VBUS reading is taken for the 5 V step.
                                    if(validateFloat(objtest, objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.D_minus_CH1, 0))
                                    {
                                        #region Validate ' VBUS = Vsafe5V' by setting D+ @ 0.6v and D- float
                                        /* Tester read VBUS voltage at D+ is 0.6v and D- float. Tester measured Vbus voltage shall be.*/
                                        dataline = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.D_minus_CH1, ChanelOpermsg.Float, 0,1);
                                        // Receive the extra outputs of GetAverageValue; only its
                                        // return value is compared against the limits.
                                        double rAvgVoltage =0, Stddev = 0;
                                        // Averages VBUS on channel 2_3 from 0.2 s after the second
                                        // D- float message, found with iOccur 1. That message is
                                        // dereferenced without a null test, so an exception here
                                        // ends in the catch block.
                                        double avgVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.LSADC_Channel_2_3, dataline.dStartTime + 0.2, 0.01, out rAvgVoltage, out Stddev, true);
                                        // The 5 V window is 4.5–6.0 V here, wider than the
                                        // 4.75–5.5 V used in the PD-mode step. For example, 5.2 V
                                        // is recorded as Info and 6.3 V as Fail.
                                        if ((avgVoltage < 4.5) || (avgVoltage > 6.0))
                                        {
                                            objtest.UpdateTestResult(TestResult.Fail);
                                            objtest.UpdateTestDesc("DUT was not in 5V tolerance range, Measured VBUS voltage is:" + ModuleHelper.FormatVolt(avgVoltage), -1, false);
                                        }
                                        else
                                        {
                                            objtest.UpdateTestResult(TestResult.Info);
                                            objtest.UpdateTestDesc("Measured VBUS voltage when D+ to 0.6v and D- float is:" + ModuleHelper.FormatVolt(avgVoltage) +
                                                                    string.Format(", Measured at : {0}s.", dataline.dStartTime + 0.2), -1, false);
                                        }
                                        
                                        #endregion Validate ' VBUS = Vsafe5V' by setting D+ @ 0.6v and D- float

                                        #region Validate ' VBUS = Vsafe9V' by setting D+,D- to 3.3v, 0.6v
                                        // The 9 V step uses the first D+ 3.3 V message. If it is
                                        // missing, ValidateDatalines returns false without
                                        // recording anything, so the step is skipped silently.
                                        dataline = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.D_plus_CH0, ChanelOpermsg.Set_3_3);
                                        if (ValidateDatalines(objtest, dataline, ChanelOpermsg.Set_3_3, Datachannelmsg.D_plus_CH0))
                                        {
                                            // Takes the first D- 0.6 V message (iOccur 0). VBUS is
                                            // then sampled relative to this message's start time,
                                            // not the D+ message's.
                                            dataline = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.D_minus_CH1, ChanelOpermsg.Set_0_6);
                                            if (ValidateDatalines(objtest, dataline, ChanelOpermsg.Set_0_6, Datachannelmsg.D_minus_CH1))
                                            {
                                                /* Tester read VBUS voltage at D+ is 3.3v and D- @ 0.6v. Tester measured Vbus voltage shall be.*/
                                                
                                                 avgVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.LSADC_Channel_2_3, dataline.dStartTime + 0.2, 0.01, out rAvgVoltage, out Stddev, true);
                                                // 9 V ±10%: a reading between 8.1 and 9.9 V is Info,
                                                // and anything outside is Fail.
                                                if ((avgVoltage < 8.1) || (avgVoltage > 9.9))
                                                {
                                                    objtest.UpdateTestResult(TestResult.Fail);
                                                    objtest.UpdateTestDesc("DUT was not in 9V tolerance range, Measured VBUS voltage is:" + ModuleHelper.FormatVolt(avgVoltage), -1, false);

                                                }
                                                else
                                                {
                                                    objtest.UpdateTestResult(TestResult.Info);
                                                    objtest.UpdateTestDesc("Measured VBUS voltage when D+ to 3.3V and D- to 0.6V is:" + ModuleHelper.FormatVolt(avgVoltage) +
                                                        string.Format(", Measured at : {0}s.", dataline.dStartTime + 0.2), -1, false);
                                                }
                                            }
                                        }
                                        #endregion Validate ' VBUS = Vsafe9V' by setting D+,D- to 3.3v, 0.6v

                                        #region Validate VBUS = Va by setting D+,D- to 0.6v,0.6v
                                        // The 12 V step asks for the second occurrence (iOccur 1)
                                        // of D+ 0.6 V, because the first one belongs to the
                                        // earlier 5 V step.
                                        dataline = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.D_plus_CH0, ChanelOpermsg.Set_0_6,0,1);
                                        if (ValidateDatalines(objtest, dataline, ChanelOpermsg.Set_0_6, Datachannelmsg.D_plus_CH0))
                                        {
                                            // Second occurrence of D- 0.6 V, since the first was
                                            // used for the 9 V step; VBUS is timed from this
                                            // message.
                                            dataline = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.D_minus_CH1, ChanelOpermsg.Set_0_6,0,1);
                                            if (ValidateDatalines(objtest, dataline, ChanelOpermsg.Set_0_6, Datachannelmsg.D_minus_CH1))
                                            {
                                                /* Tester read VBUS voltage at D+ is 0.6v and D- @ 0.6v. Tester measured Vbus voltage shall be.*/
                                                avgVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.LSADC_Channel_2_3, dataline.dStartTime + 0.2, 0.01, out rAvgVoltage, out Stddev, true); 
                                                // 12 V ±10%: the window is 10.8–13.2 V, so 12.5 V
                                                // passes as Info and 10.5 V fails.
                                                if ((avgVoltage < 10.8) || (avgVoltage > 13.2))
                                                {
                                                    objtest.UpdateTestResult(TestResult.Fail);
                                                    objtest.UpdateTestDesc("DUT was not in 12V tolerance range, Measured VBUS voltage is:" + ModuleHelper.FormatVolt(avgVoltage), -1, false);

                                                }
                                                else
                                                {
                                                    objtest.UpdateTestResult(TestResult.Info);
                                                    objtest.UpdateTestDesc("Measured VBUS voltage when D+ to 0.6V and D- to 0.6V is: " + ModuleHelper.FormatVolt(avgVoltage) +
                                                                          string.Format(", Measured at : {0}s.", dataline.dStartTime + 0.2), -1, false);
                                                }
                                            }
                                        }
                                        #endregion Validate VBUS = Va by setting D+,D- to 0.6v,0.6v

                                        #region If 20v is supported
                                            // Logs the 20 V support flag before it decides whether
                                            // the 20 V step runs, so a skipped step can be traced
                                            // in the debug log.
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, string.Format("ModuleHelper.IsUUTsupports20V - {0}", ModuleHelper.IsUUTsupports20V), DebLogIdentifier.DPMLog);
                                        if (ModuleHelper.IsUUTsupports20V)
                                        {
                                            // The 20 V step takes the first D+ 3.3 V occurrence
                                            // again, the same message the 9 V step used, and pairs
                                            // it with the first D- 3.3 V message.
                                            dataline = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.D_plus_CH0, ChanelOpermsg.Set_3_3);
                                            if (ValidateDatalines(objtest, dataline, ChanelOpermsg.Set_3_3, Datachannelmsg.D_plus_CH0))
                                            {
                                                dataline = getQCLegacyMsg(objtesterComm.m_StrmSrv.GetAssertionMsgs, Datachannelmsg.D_minus_CH1, ChanelOpermsg.Set_3_3);
                                                if (ValidateDatalines(objtest, dataline, ChanelOpermsg.Set_3_3, Datachannelmsg.D_minus_CH1))
                                                {
                                                    /* Tester read VBUS voltage at D+ is 3.3v and D- @ 3.3v. Tester measured Vbus voltage shall be.*/
                                                    avgVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.LSADC_Channel_2_3, dataline.dStartTime + 0.2, 0.01, out rAvgVoltage, out Stddev, true);
                                                    // 20 V ±10%: the window is 18.0–22.0 V.
                                                    if ((avgVoltage < 18.0) || (avgVoltage > 22.0))
                                                    {
                                                        objtest.UpdateTestResult(TestResult.Fail);
                                                        objtest.UpdateTestDesc("DUT was not in 20V tolerance range, Measured VBUS voltage is:" + ModuleHelper.FormatVolt(avgVoltage), -1, false);

                                                    }
                                                    else
                                                    {
                                                        objtest.UpdateTestResult(TestResult.Info);
                                                        objtest.UpdateTestDesc("Measured VBUS voltage when D+ to 3.3V and D- to 3.3V is: " + ModuleHelper.FormatVolt(avgVoltage) +
                                                                              string.Format(", Measured at : {0}s.", dataline.dStartTime + 0.2), -1, false);
                                                    }

                                                }
                                            }

                                        }
                                        #endregion If 20v is supported
                                    }
                                }
                



                            }
                            else
                            {
                                objtest.UpdateTestResult(TestResult.ManualCheckFailed);
                                objtest.UpdateTestDesc("could not able to set D+ line to 0.6V, verify capture and re-run if required.", -1, false);
                            }
                        }
                    else
                    {
                        objtest.UpdateTestResult(TestResult.ManualCheckFailed);
                        objtest.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1, false);
                    }
                    /* Check whether DUT source capabilities hold more than one data object*/
                    ValidateMsgSeq SrcCapsSeq = new ValidateMsgSeq(MsgType.Source_Capabilities, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Default);
                    // Looks for a Source_Capabilities message on SOP in the CC-line capture; no
                    // predecessor sequence is given.
                    PDMessage srcCapsMsg = objtesterComm.objHelper.Get_PDMessage(objtesterComm.m_StrmSrv.GetCCLineMsg, SrcCapsSeq, SOP_TYPE.SOP, null);
                    // Defaults to true, so when no Source_Capabilities message is captured the PD
                    // contract is still simulated with multiple data objects.
                    bool bMultipleDataObjects = true;
                    if (srcCapsMsg != null)
                    {
                        PDOData headerData = UsbPDHelper.GetHeaderDetails(srcCapsMsg.Header, srcCapsMsg.sopType, srcCapsMsg.msgType);
                        PDOElement dataObjCount = headerData.GetPDOElement(PDOEnum.Number_of_Data_Objects, "");
                        // The data-object count is compared as unsigned: a count of 0 or 1 sets
                        // the flag to false, and 2 or more keeps it true.
                        if (!(dataObjCount.ParamValue > 1u))
                            bMultipleDataObjects = false;
                    }
                    //Confirm if DUT responds to tester requested PDReq with Accept
                    ValidateMsgSeq RevAccptSeq = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Default);
                    // Built with the flag set to true, unlike the Accept sequence; it is passed as
                    // the preceding sequence in the Accept lookup below.
                    ValidateMsgSeq SentPDRequestSeq = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Default);
                    // Any Accept tied to a Request is treated as a failure, because the device is
                    // still expected to be in QC mode at this point.
                    PDMessage accptmsg = objtesterComm.objHelper.Get_PDMessage(objtesterComm.m_StrmSrv.GetCCLineMsg, RevAccptSeq, SOP_TYPE.SOP, SentPDRequestSeq);
                    if (accptmsg != null)
                    {
                        objtest.UpdateTestResult(TestResult.Fail);
                        objtest.UpdateTestDesc("DUT responded accept message for Tester Request packet while in QC mode.", -1, false);
                    }
                    else
                    {
                        objtest.UpdateTestResult(TestResult.Info);
                    }
                    // The QC-mode result is added here, after the capture checks, so the PD-mode
                    // steps below cannot change it.
                    testObj.TestResultObject.AddTest(objtest);
                    #region Switching to PD mode to test transitions back and forth between current profiles

                    #region Configure interrup masks for PD contract
                    // Separate result for the PD-mode half, named with the "_DUT_in_PD_Mode"
                    // suffix.
                    PDTestResult objtestDatLineVoltageIncDec = new PDTestResult(testObj.TestCaseEnum.DeclaredName() + "_DUT_in_PD_Mode", "");
                    // PD interrupts are enabled first and given 5 s to settle before the
                    // controller is reconfigured for the contract.
                    objTester.ConfigurePDInterrupts(true);
                    objtesterComm.WaitFor(5000);
                    #endregion

                    #region VBUS plus Rp
                    // Applies the VBUS plus Rp 5.1 controller setting, followed by a 1 s wait,
                    // before the publish-to-VBUS setting is applied.
                    objTester.SetControllerConfiguration(ControllerConfigEnum.VBUS_PLUS_RP5_1);
                    objtesterComm.WaitFor(1000);
                    #endregion

                    #region Enable TXN/TXP published as VBUS 
                    // Enables the TXN/TXP publishing of the contract to VBUS, which is the last
                    // configuration step before the contract is simulated.
                    objTester.SetControllerConfiguration(ControllerConfigEnum.To_enable_TXN_TXP_for_publish_contract_to_VBUS);
                    objtesterComm.WaitFor(1000);
                    #endregion

                    // Forms the PD contract with an Rp of 1.5 A and the DRP undefined-cable
                    // setting. It passes the source-capabilities flag computed above and the same
                    // channel list; the other literal flags are handed through unchanged.
                    ReturnStatus pdContractStatus = objtesterComm.SimulatePDContract(ControllerConfigEnum.DRP_Undefined_Cable, RpValue.Rp_1_5A, null, new Configure_PDC(MsgType.PD_Contract), objtestDatLineVoltageIncDec.TestName, bMultipleDataObjects, listch, false, 2, 8, false, false, true, false, false, true, true);
                    // The D+/D- transitions run only when a contract is formed; otherwise the
                    // PD-mode result is a single Fail.
                    if (pdContractStatus.Status)
                    {
                        /* Sink 0.5A*/
                        objTester.ConfigEload(1, 0.5, true, 0, false, 100, VCONNLoading.VCONN0_0A, true);

                        /* Execute DataLine increment and decrement validation*/
                        ExecuteInc_Dec_DataLineTransitions(objtestDatLineVoltageIncDec, listch, false);
                    }
                    else
                    {
                        objtestDatLineVoltageIncDec.UpdateTestResult(TestResult.Fail);
                        objtestDatLineVoltageIncDec.UpdateTestDesc("PD Contract Failed.", -1, false);
                    }

                    // The PD-mode result is added even when the contract fails, so the case always
                    // reports both halves unless an exception occurs first.
                    testObj.TestResultObject.AddTest(objtestDatLineVoltageIncDec);
                    #endregion Switching to PD mode to test transitions back and forth between current profiles
                }
                else
                {
                    // Unsupported devices get NotApplicable on the test case's own result object;
                    // no capture is started, but the cleanup below still runs.
                    testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                    testObj.TestResultObject.UpdateTestDesc("DUT not supported PD mode.", -1, false);
                    bRet = false;
                }

            }
            catch (Exception ex)
            {
                bRet = false;
                // An exception skips any AddTest calls not yet reached, so results built so far
                // may be missing from the case.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "QC_Legacy_Factory : TC_43_QC_and_USB_PD_transition_test() -> ", ex);
            }
            // Runs after the try/catch on every path, turning the electronic load off and stopping
            // the capture service started above.
            objTester.ConfigEload(1, 0.0, false, 0, false, 100, VCONNLoading.VCONN0_0A, true);
            objtesterComm.Stop_Service(testObj.DisplayName, true, testObj, false, objQcStopService);
            return bRet;
        }

     

        /// <summary>
        /// Applys D+/D- transitions and validates VBUS voltage measured after each transition.
        /// </summary>
        /// <param name="objtest">Test result to be updated</param>
        /// <param name="listCh">Channels to be read</param>
        /// <param name="IsrespondsPass">True when DUT responding to the transitions is expected</param>
        private void ExecuteInc_Dec_DataLineTransitions(PDTestResult objtest,  List<LSADC_Channel> listCh , bool IsrespondsPass)
        {
            /*
             5.20.11.2.3.5. TEST: QC_and_USBPD_transition Part_1
             Step_1.1: Set D+ = 0.6 [V]
             WAIT for [1.6 sec]
             ***NOTE*** For LPM to exit legacy and see the broadcasted PD message, it needs to detect no activity 
             on the datalines for 1 second and then set D+ = 0.6 [V] for at least 5 seconds. 
             Step_1.2.2: READ D+ voltage.
             V [D+] shall be at 0.6V
             Step_1.2.3.1: MEASURE VBus Voltge
             VBUS = Vsafe5V(4.75V- 5.5V)
            */
            objTester.Config_DpDn_VoltageLevel(true, 0.6);
            // The 1.6 s wait and the following 8 s wait add up to 9.6 s at D+ 0.6 V. That covers
            // the 1 s of quiet and at least 5 s at 0.6 V that the note above asks for.
            objtesterComm.WaitFor(1600);
            objtesterComm.WaitFor(8000);


            // Set per step to 9 and then 12; it is used only in the IsrespondsPass tolerance
            // checks.
            double expectedVbus = -1;
            // Start at -1, the value GetRegistervalues returns when a channel is missing from the
            // read.
            double D_Vol = -1, D_plus = -1, D_minus = -1;
            // One register read per step provides the VBUS, D+ and D- values, so they are sampled
            // at the same moment.
            List<LSADC_DataRead> readreg = objTester.ReadLSADCregisters(listCh);
            D_Vol = GetRegistervalues(readreg, LSADC_Channel.LSADC_Channel_2_3);
            D_plus = GetRegistervalues(readreg, LSADC_Channel.LSADC_Channel_5_6);
            // For HVDCP 3.0 devices the D+ level check is skipped. Otherwise D+ must read 0.4–0.8
            // V, or the step is ManualCheckFailed and VBUS is not judged.
            if ((ModuleHelper.QCDutType == QCLegacy_DUT_Type.HVDCP_3_0) || ((D_plus >= 0.4) && (D_plus <= 0.8)))
            {
                if (IsrespondsPass)
                {
                    // Only when a response is expected does VBUS have to be within Vsafe5V,
                    // 4.75–5.5 V; otherwise the reading is just logged as Info.
                    if (D_Vol < 4.75 || D_Vol > 5.5)
                    {
                        objtest.UpdateTestResult(TestResult.Fail);
                        objtest.UpdateTestDesc("VBUS voltage was not in Vsafe5V when tester sets D+ to 0.6V amd D- float.", -1, false);
                    }
                    else
                    {
                        objtest.UpdateTestResult(TestResult.Info);
                        objtest.UpdateTestDesc("Measured VBUS voltage when tester sets D+ to 0.6V and D- float is:" + ModuleHelper.FormatVolt(D_Vol), -1, false);
                    }
                }
                else
                {
                    objtest.UpdateTestResult(TestResult.Info);
                    objtest.UpdateTestDesc("Measured VBUS voltage when tester sets D+ to 0.6V and D- float is:" + ModuleHelper.FormatVolt(D_Vol), -1, false);
                }
            }
            else
            {
                objtest.UpdateTestResult(TestResult.ManualCheckFailed);
                objtest.UpdateTestDesc("Tester could not set D+ data line to 0.6V.", -1, false);
            }

            // The 9 V target for the next step; the tolerance below is ±0.9 V around it.
            expectedVbus = 9.0;
            /* Note: Bat-670*/
            /* Step_1.3: Remove 0.6 volts setting
             Step_1.3.1.1: Set D+ = 3.3 [V]
             Step_1.3.2.1 WAIT for [5000] msec
             Step_1.3.2.2 Set D- = 0.6 [V]

             */

            objTester.Config_DpDn_VoltageLevel(true, 3.3);
            // D+ is raised to 3.3 V and held 5 s before D- is set to 0.6 V. The 10 s that follows
            // lets VBUS settle before the registers are read.
            objtesterComm.WaitFor(5000);
            objTester.Config_DpDn_VoltageLevel(false, 0.6);
            objtesterComm.WaitFor(10000);


            /*Step_1.4.1:READ D+ & D- voltage
             V [D+] shall be at 3.3V
             V [D-] shall be at 0.6V
             Step_1.4.2: Measure VBUS
             VBUS = Vsafe9V(8.1V - 9.9V)*/
            readreg = objTester.ReadLSADCregisters(listCh);
            D_Vol = GetRegistervalues(readreg, LSADC_Channel.LSADC_Channel_2_3);
            D_plus = GetRegistervalues(readreg, LSADC_Channel.LSADC_Channel_5_6);
            D_minus = GetRegistervalues(readreg, LSADC_Channel.LSADC_Channel_6_7);

            //5.20.11.2.3.5, Part_1_-_5V,_9V_-__and_12V, Step_1.4 /Step_1.5
            if ((ModuleHelper.QCDutType == QCLegacy_DUT_Type.HVDCP_3_0) || ((D_plus >= 1) && (D_plus <= 3.8)))
            {
                // D- must read 0.2–2 V for the 0.6 V setting, or the step is ManualCheckFailed.
                if ((ModuleHelper.QCDutType == QCLegacy_DUT_Type.HVDCP_3_0) || ((D_minus >= 0.2) && (D_minus <= 2)))
                {
                    if (IsrespondsPass)
                    {
                        // With expectedVbus 9 the pass range is 8.1–9.9 V. For example, 9.3 V is
                        // Info and 7.8 V is Fail.
                        if (D_Vol < (expectedVbus - 0.9) || D_Vol > (expectedVbus + 0.9))
                        {
                            objtest.UpdateTestResult(TestResult.Fail);
                            objtest.UpdateTestDesc($"VBUS voltage was not in 9V transition when tester sets D+ to 3.3V and D- to 0.6V.", -1, false);
                        }
                        else
                        {
                            objtest.UpdateTestResult(TestResult.Info);
                            objtest.UpdateTestDesc($"Measured VBUS voltage when tester sets D+ to 3.3V and D- to 0.6V is:" + ModuleHelper.FormatVolt(D_Vol), -1, false);
                        }
                    }
                    else
                    {
                        // When no response is expected, VBUS above 6 V means the device moved off
                        // 5 V. For example, 8.9 V is Fail and 5.1 V is Info.
                        if (D_Vol > 6)
                        {
                            objtest.UpdateTestResult(TestResult.Fail);
                            objtest.UpdateTestDesc("DUT responded D+/D- request transitions VBUS voltage after D+ 3.3V and D- 0.6V is: " + ModuleHelper.FormatVolt(D_Vol), -1, false);
                        }
                        else
                        {
                            objtest.UpdateTestResult(TestResult.Info);
                            objtest.UpdateTestDesc("Measured VBUS voltage when tester sets D+ to 3.3V and D- to 0.6V is:" + ModuleHelper.FormatVolt(D_Vol), -1, false);
                        }
                    }
                }
                else
                {
                    objtest.UpdateTestResult(TestResult.ManualCheckFailed);
                    objtest.UpdateTestDesc($"Tester could not set D- data line to 0.6V.", -1, false);
                }
            }
            else
            {
                objtest.UpdateTestResult(TestResult.ManualCheckFailed);
                objtest.UpdateTestDesc($"Tester could not set D+ data line to 3.3V.", -1, false);

            }

            /* Step_1.5: Remove 3.3 volts setting
             Step_1.5.1.1: Set D+ = 0.6 [V]
             Step_1.5.2.1 WAIT for [5000] msec
             Step_1.5.2.2 Set D- = 0.6 [V]
             */

            expectedVbus = 12;
            // Same order as before: D+ first, a 5 s hold, then D-, and a 10 s settle before the
            // read.
            objTester.Config_DpDn_VoltageLevel(true, 0.6);
            objtesterComm.WaitFor(5000);
            objTester.Config_DpDn_VoltageLevel(false, 0.6);
            objtesterComm.WaitFor(10000);

            /* Step_1.4.1:READ D+ & D- voltage, expeced 0.6v
             V [D+] shall be at 0.6V
             V [D-] shall be at 0.6V
             Step_1.4.2: Measure VBUS
             VBUS = Vb(10.8V - 13.2V)*/

            readreg = objTester.ReadLSADCregisters(listCh);
            D_Vol = GetRegistervalues(readreg, LSADC_Channel.LSADC_Channel_2_3);
            D_plus = GetRegistervalues(readreg, LSADC_Channel.LSADC_Channel_5_6);
            D_minus = GetRegistervalues(readreg, LSADC_Channel.LSADC_Channel_6_7);

            //5.20.11.2.3.5, Part_1_-_5V,_9V_-__and_12V, Step_1.6 /Step_1.7
            if ((ModuleHelper.QCDutType == QCLegacy_DUT_Type.HVDCP_3_0) || ((D_plus >= 0.4) && (D_plus <= 0.8)))
            {
                if ((ModuleHelper.QCDutType == QCLegacy_DUT_Type.HVDCP_3_0) || ((D_minus >= 0.4) && (D_minus <= 0.8)))
                {
                    if (IsrespondsPass)
                    {
                        // With expectedVbus 12 the pass range is 10.8–13.2 V, matching the Vb
                        // window in the note above.
                        if (D_Vol < (expectedVbus - 1.2) || D_Vol > (expectedVbus + 1.2))
                        {
                            objtest.UpdateTestResult(TestResult.Fail);
                            objtest.UpdateTestDesc($"VBUS voltage was not in 12V transition when tester sets D+ to 0.6V and D- to 0.6V.", -1, false);

                        }
                        else
                        {
                            objtest.UpdateTestResult(TestResult.Info);
                            objtest.UpdateTestDesc($"Measured VBUS voltage when tester sets D+ to 0.6V and D- to 0.6V is:" + ModuleHelper.FormatVolt(D_Vol), -1, false);
                        }
                    }
                    else
                    {
                        // The same 6 V limit as in the 9 V step decides whether the device
                        // followed the request.
                        if (D_Vol > 6)
                        {
                            objtest.UpdateTestResult(TestResult.Fail);
                            objtest.UpdateTestDesc("DUT responded D+/D- request transitions VBUS voltage after D+ 0.6V and D- 0.6V is: " + ModuleHelper.FormatVolt(D_Vol), -1, false);
                        }
                        else
                        {
                            objtest.UpdateTestResult(TestResult.Info);
                            objtest.UpdateTestDesc("Measured VBUS voltage when tester sets D+ to 0.6V and D- to 0.6V is:" + ModuleHelper.FormatVolt(D_Vol), -1, false);
                        }
                    }
                }
                else
                {
                    objtest.UpdateTestResult(TestResult.ManualCheckFailed);
                    objtest.UpdateTestDesc($"Tester could not set D- data line to 0.6V.", -1, false);
                }
            }
            else
            {
                objtest.UpdateTestResult(TestResult.ManualCheckFailed);
                objtest.UpdateTestDesc($"Tester could not set D+ data line to 0.6V.", -1, false);
            }

        }

        /// <summary>
        /// Validate ' Vbus Shall be = Vsafe 0V
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="listCh"></param>
        private void ValidateVSafe0V(PDTestResult testObj,  List<LSADC_Channel> listCh)
        {
            // Stays -1 when channel 2_3 is absent from the read, and the check below then records
            // nothing.
            double vbus = -1;
            /* Measured VBUS */
            List<LSADC_DataRead> readreg = objTester.ReadLSADCregisters(listCh);
            vbus = GetRegistervalues(readreg, LSADC_Channel.LSADC_Channel_2_3);
            // Negative readings, including the -1 not-found value, are skipped without any result
            // update.
            if (vbus >= 0)
            {
                // Anything above 0.8 V counts as not at Vsafe0V. For example, 0.3 V is recorded as
                // Info and 1.2 V as Fail.
                if (vbus > 0.8)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc($"VBUS voltage is not Vsafe0V when tester removes Rd.", -1, false);
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Info);
                    testObj.UpdateTestDesc($"Measured VBUS voltage is:" + ModuleHelper.FormatVolt(vbus), -1, false);
                }
            }
        }

        /// <summary>
        /// Get readings
        /// </summary>
        /// <param name="readreg"></param>
        /// <param name="mchnl"></param>
        /// <returns></returns>
        private double GetRegistervalues(List<LSADC_DataRead> readreg, LSADC_Channel mchnl)
        {
            // Returned unchanged as -1 when no entry matches the channel; callers test for this
            // value.
            double volt = -1;
            for (int index = 0; index < readreg.Count; index++)
            {
                // The first entry for the channel wins; later duplicates in the list are ignored.
                if (readreg[index].m_Channel == mchnl)
                {
                    volt = readreg[index].dValue;
                    break;
                }
            }
            return volt;
        }
        /// <summary>
        /// Validate ' ValidateTimeInterval ' is Given time interval.
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="expectedtime"></param>
        /// <param name="Starttime"></param>
        /// <param name="Stoptime"></param>
        /// <param name="IsLessPass"></param>
        private bool ValidateTimeInterval(PDTestResult testObj, double expectedtime, double Starttime, double Stoptime, bool IsLessPass)
        {
            bool bRet = false;
            try
            {
                // -1 marks a timestamp that could not be captured, which is reported as
                // ManualCheckFailed instead of a timing failure.
                if (Starttime == -1 || Stoptime == -1)
                {
                    testObj.UpdateTestResult(TestResult.ManualCheckFailed);
                    testObj.UpdateTestDesc("could not able to capture messages, verify capture and re-run if required.", -1, false);
                    return false;
                }

                // Widens the limit by the dtolerance fraction in both modes. For example,
                // expectedtime 0.25 with dtolerance 0.1 gives 0.275.
                expectedtime = expectedtime + (expectedtime * dtolerance);
                /* Measured BUS interval */
                if (IsLessPass)
                {
                    // IsLessPass true passes durations at or under the widened limit. Starting at
                    // 1.00 and stopping at 1.30 gives 0.30, which fails against 0.275.
                    if ((Stoptime - Starttime) <= expectedtime)
                        testObj.UpdateTestResult(TestResult.Info);
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc($"DUT failed to maintain time {{" + ModuleHelper.FormatTime(Stoptime - Starttime) + $"}}, expected time " + ModuleHelper.FormatTime(expectedtime), -1, false);
                    }
                }
                else
                {
                    // IsLessPass false passes durations at or above the widened limit, so the same
                    // 0.30 against 0.275 is recorded as Info.
                    if ((Stoptime - Starttime) >= expectedtime)
                        testObj.UpdateTestResult(TestResult.Info);
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc($"DUT failed to maintain time {{" + ModuleHelper.FormatTime(Stoptime - Starttime) + $"}}, expected time " + ModuleHelper.FormatTime(expectedtime), -1, false);
                    }

                }

            }
            catch (Exception ex)
            {
                bRet = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "QC_Legacy_Factory : ValidateTimeInterval() -> ", ex);
            }
            return bRet;
        }
        /// <summary>
        /// Returns the QC DP/DN 2.0 message for the given line and operation, scanning from
        /// startind and skipping the first iOccur matches; null when none is found.
        /// </summary>
        public PDMessage getQCLegacyMsg(List<PDMessage> msglist, Datachannelmsg datamsg, ChanelOpermsg chnldata, int startind = 0, int iOccur = 0)
        {
            PDMessage retmsg = null;
            try
            {
                int currOccurence = 0;
                for (int index = startind; index < msglist.Count; index++)
                {
                    if (msglist[index].msgType == MsgType.QC_Msg)
                    {
                        if (msglist[index].msgTypeSec == MsgTypeSec.DP_DN_2_0)
                        {
                            if (msglist[index].QCField.D_plusor_minus == datamsg)
                            {
                                if (msglist[index].QCField.Channel_oper == chnldata)
                                {
                                    // Each earlier match only raises the count. With matches at
                                    // positions 3, 7 and 9 and iOccur 1, position 3 is skipped and
                                    // 7 is returned.
                                    if (iOccur > currOccurence)
                                    {
                                        currOccurence++;
                                        continue;
                                    }
                                    retmsg = msglist[index];
                                    break;
                                }

                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during the scan is logged and reported as not found.
                retmsg = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "QC_Legacy_Factory : getQCLegacyMsg() -> ", ex);
            }
            return retmsg;

        }
        /// <summary>
        /// Same filter as getQCLegacyMsg, but the loop never breaks, so it returns the last match
        /// after skipping the first iOccur matches.
        /// </summary>
        public PDMessage getLastpulses(List<PDMessage> msglist, Datachannelmsg datamsg, ChanelOpermsg chnldata, int startind = 0, int iOccur = 0)
        {
            PDMessage retmsg = null;
            try
            {
                int currOccurence = 0;
                for (int index = startind; index < msglist.Count; index++)
                {
                    if (msglist[index].msgType == MsgType.QC_Msg)
                    {
                        if (msglist[index].msgTypeSec == MsgTypeSec.DP_DN_2_0)
                        {
                            if (msglist[index].QCField.D_plusor_minus == datamsg)
                            {
                                if (msglist[index].QCField.Channel_oper == chnldata)
                                {
                                    if (iOccur > currOccurence)
                                    {
                                        currOccurence++;
                                        continue;
                                    }
                                    // Each later match overwrites the earlier one. With matches at
                                    // 3, 7 and 9 and iOccur 1, the 3 is skipped and 9 is returned.
                                    retmsg = msglist[index];
                                }

                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                retmsg = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "QC_Legacy_Factory : getLastpulses() -> ", ex);
            }
            return retmsg;

        }

        /// <summary>
        /// GetResistance for another operation on the line: the same search as getQCLegacyMsg.
        /// </summary>
        public PDMessage GetResistance(List<PDMessage> msglist, Datachannelmsg datamsg, ChanelOpermsg chnldata, int startind = 0, int iOccur = 0) => getQCLegacyMsg(msglist, datamsg, chnldata, startind, iOccur);

        /// <summary>
        /// Same occurrence search with the line operation fixed to GetResistance, so callers give
        /// only the line, start index and occurrence.
        /// </summary>
        public PDMessage GetResistance(List<PDMessage> msglist, Datachannelmsg datamsg, int startind = 0, int iOccur = 0)
        {
            PDMessage retmsg = null;
            try
            {
                int currOccurence = 0;
                for (int index = startind; index < msglist.Count; index++)
                {
                    if (msglist[index].msgType == MsgType.QC_Msg)
                    {
                        if (msglist[index].msgTypeSec == MsgTypeSec.DP_DN_2_0)
                        {
                            if (msglist[index].QCField.D_plusor_minus == datamsg)
                            {
                                if (msglist[index].QCField.Channel_oper == ChanelOpermsg.GetResistance)
                                {
                                    if (iOccur > currOccurence)
                                    {
                                        currOccurence++;
                                        continue;
                                    }
                                    retmsg = msglist[index];
                                    break;
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                retmsg = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "QC_Legacy_Factory : getQCLegacyMsg() -> ", ex);
            }
            return retmsg;

        }

        /// <summary>
        /// Finds QC messages whose line and operation fields are both ALL_, with no DP/DN 2.0
        /// subtype filter. It starts at startind and honours iOccur the same way as the other
        /// searches.
        /// </summary>
        public PDMessage getEloadCurrrent(List<PDMessage> msglist, double deloadCurent, int startind, int iOccur = 0)
        {
            PDMessage retmsg = null;
            try
            {
                int currOccurence = 0;
                for (int index = startind; index < msglist.Count; index++)
                {
                    if (msglist[index].msgType == MsgType.QC_Msg)
                    {
                        {
                            // The line and operation fields are compared only after the message
                            // type test, so non-QC entries are never examined here.
                            if (msglist[index].QCField.D_plusor_minus == Datachannelmsg.ALL_)
                            {
                                if (msglist[index].QCField.Channel_oper == ChanelOpermsg.ALL_)
                                {
                                    if (iOccur > currOccurence)
                                    {
                                        currOccurence++;
                                        continue;
                                    }
                                    retmsg = msglist[index];
                                    break;
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                retmsg = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "QC_Legacy_Factory : getEloadCurrrent() -> ", ex);
            }
            return retmsg;

        }

        /// <summary>
        /// Scans the whole list and keeps overwriting, so it returns the last Attached message, or
        /// null for an empty list or no match.
        /// </summary>
        public PDMessage getAttachMsg(List<PDMessage> msglist)
        {
            PDMessage retmsg = null;
            try
            {
                for (int index = 0; index < msglist.Count; index++)
                {
                    if (msglist[index].msgType == MsgType.Attached)
                    {
                        retmsg = msglist[index];
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "QC_Legacy_Factory : getAttachMsg() -> ", ex);
            }
            return retmsg;

        }

        /// <summary>
        /// Checks that the tester really drove a data line to the requested level by averaging the
        /// matching ADC channel from 0.1 s after the request message. It returns true only on an
        /// in-range reading.
        /// </summary>
        public bool ValidateDatalines(PDTestResult testObj, PDMessage datamsg, ChanelOpermsg chnldata, Datachannelmsg dataline)
        {
            bool rsult = false;
            try
            {
                // A null message returns false with no result update. This is why missing capture
                // messages leave the callers' steps silently unreported.
                if (datamsg != null)
                {
                    double gAvgVoltage = 0;
                    double stddev = 0;
                    if (chnldata == ChanelOpermsg.Set_0_6)
                    {
                        if (dataline == Datachannelmsg.D_plus_CH0)
                        {
                            // D+ is averaged on channel 5_6, with 0.005 passed as the averaging
                            // argument.
                            double avgVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.LSADC_Channel_5_6, datamsg.dStartTime + 0.1, 0.005, out gAvgVoltage, out stddev, true);
                            /* Bat-667*/
                            if (avgVoltage < 0.4 || avgVoltage > 1.0)
                            {
                                testObj.UpdateTestResult(TestResult.ManualCheckFailed);
                                testObj.UpdateTestDesc($"Tester could not able to set data Line [D+] to 0.6v, verify setup and re-run if required.", -1, false);
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.Info);
                                rsult = true;
                            }
                        }
                        else if (dataline == Datachannelmsg.D_minus_CH1)
                        {
                            // D- is read on channel 6_7, and its 0.6 V window starts at 0.5 V,
                            // higher than the 0.4 V lower limit used for D+.
                            double avgVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.LSADC_Channel_6_7, datamsg.dStartTime + 0.1, 0.005, out gAvgVoltage, out stddev, true);
                            if (avgVoltage < 0.5 || avgVoltage > 1.0)
                            {
                                testObj.UpdateTestResult(TestResult.ManualCheckFailed);
                                testObj.UpdateTestDesc($"Tester could not able to set data Line [D-] to 0.6v, verify setup and re-run if required.", -1, false);
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.Info);
                                rsult = true;
                            }
                        }
                    }
                    else if (chnldata == ChanelOpermsg.Set_3_3)
                    {
                        if (dataline == Datachannelmsg.D_plus_CH0)
                        {
                            double avgVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.LSADC_Channel_5_6, datamsg.dStartTime + 0.1, 0.005, out gAvgVoltage, out stddev, true);
                            // Both lines accept 3.0–3.9 V for a 3.3 V request.
                            if (avgVoltage < 3.0 || avgVoltage > 3.9)
                            {
                                testObj.UpdateTestResult(TestResult.ManualCheckFailed);
                                testObj.UpdateTestDesc($"Tester could not able to set data Line [D+] to 3.3v, verify setup and re-run if required.", -1, false);
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.Info);
                                rsult = true;
                            }
                        }
                        else if (dataline == Datachannelmsg.D_minus_CH1)
                        {
                            double avgVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.LSADC_Channel_6_7, datamsg.dStartTime + 0.1, 0.005, out gAvgVoltage, out stddev, true);
                            if (avgVoltage < 3.0 || avgVoltage > 3.9)
                            {
                                testObj.UpdateTestResult(TestResult.ManualCheckFailed);
                                testObj.UpdateTestDesc($"Tester could not able to set data Line [D-] to 3.3v, verify setup and re-run if required.", -1, false);
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.Info);
                                rsult = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the result stays false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "QC_Legacy_Factory : ValidateDatalines() -> ", ex);
            }
            return rsult;
        }
    }
}
