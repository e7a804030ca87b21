/*
 * Checks a port under test that runs a Source-only Type-C state machine against a tester acting as
 * Sink. Configure lets the test go ahead only for such devices. Validate builds an ordered list of
 * expected tester state transitions, plus one bare result, and hands the list to
 * ObjFuncHelper.VerifyTestCase. It then reads the messages each entry matched to decide three
 * things: whether any IDEN_PHY event falls between the Unattached.Accessory and Unattached.SNK
 * steps, whether the CC line voltage over that span is in range, and how VBUS behaves between
 * AttachWait.SNK and Attached.SNK. Every step and secondary result is finally rolled into
 * ObjTestCaseDetails.TestResultObject.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TestCaseHelper;


namespace USB_PDModule.FunctionalTestCases
{
    /* USBPD 2.0 - 4.5.2.1.2  SRC.E3 Connect SNK.AS.1 */
    /// <summary>
    /// 4.2.2.	Source Connect SNK.AS.1
    /// Check to determine that the Source provides a resistive Rp pull up on the CC line when connected.
    /// </summary>
    class TD_4_2_2_Source_Connect_SNKAS_Test : FunctionalTests
    {
        /// <summary>
        /// Runs the shared FunctionalTests set-up first, then fixes the tester's power role and the
        /// sampling ratio for this test.
        /// </summary>
        public TD_4_2_2_Source_Connect_SNKAS_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // m_TesterPowerRole is reached through the type name, so it is static: this setting is
            // shared beyond this instance and stays until something else assigns it.
            FunctionalHelper.m_TesterPowerRole = ControllerConfigEnum.PDC_SOURCE;
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500);
        }

        /// <summary>
        /// Configure the NI.
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            bool bRetValue = true;
            try
            {
                // Only a Source-only state machine runs the base configuration; DRP and Sink
                // devices fall to the else branch and return false.
                Type_C_State_Machine objDUTTypeCStateMachine = ModuleHelper.DUT_Type_C_State_Machine;

                if (objDUTTypeCStateMachine == Type_C_State_Machine.TYPE_C_STATE_MACHINE_SOURCE)
                {
                    // On this branch the method returns true whatever base.Configure returns,
                    // because its result is not assigned to bRetValue.
                    base.Configure();
                }
                else
                {
                    // The false return goes with a result that says why: TST_INCOMPLETE with the
                    // VIF error text when no VIF is loaded, otherwise NA.
                    bRetValue = false;
                    /* Update test result */
                    if (ModuleHelper.IsVIFLoaded == false)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.TST_INCOMPLETE);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NA);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State_Machine is not Source");
                    }
                }
            }
            catch (Exception)
            {
                bRetValue = false;
                throw;
            }
            return bRetValue;
        }

        /// <summary>
        /// Validate.
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            // Declared outside the try, so the roll-up after the catch still sees every entry
            // added before an exception.
            List<ValidationParameters> lstValParam = new List<ValidationParameters>();
            try
            {
                /* - 
                  TD 4.2.2 , Check SNK stays in Unattachwait.SNK
                - */

                ProtocolParameters tstrUnattacWaitSNK = new ProtocolParameters(MsgType.FSM, MsgTypeSec.FSM_DISABLED, MsgTypeSec.FSM_UNATTACHED_SNK, -1, -1, false);
                // Step 1 expects the tester's state machine to go from Disabled to Unattached.SNK;
                // true sets bIsTstrMsg on the entry.
                lstValParam.Add(new ValidationParameters(tstrUnattacWaitSNK, new List<VoltageParameters>(), true, "Step - 1"));

                /* - 
                  TD 4.2.2 , Check SNK transitions to Attachwait.SNK
                - */

                ProtocolParameters tstrAttachWaitSNK = new ProtocolParameters(MsgType.FSM, MsgTypeSec.FSM_UNATTACHED_SNK, MsgTypeSec.FSM_UNATTACHED_ACCESSORY, 4, 6, false);
                // Step 2 expects Unattached.SNK to Unattached.Accessory, with 4 and 6 passed as
                // the timing arguments of ProtocolParameters.
                lstValParam.Add(new ValidationParameters(tstrAttachWaitSNK, new List<VoltageParameters>(), true, "Step - 2"));

                /* - 
               TD 4.2.2 , Check SRC permanently attaches Rd and removes pullups, When transitioning to Attached.SRC
               - */

                int iUnattAccIndex = lstValParam.Count - 1;
                // iUnattAccIndex, taken just above as Count - 1, is 1 and points at the Step 2
                // entry; iRdIndex is overwritten once the Step 3 entry is added.
                int iRdIndex = 0;
                // Step 3 is not matched against the capture: it is a bare result that this method
                // fills in itself after verification.
                PDTestResult objUSB_PD_TestResult = new PDTestResult(TestValidationPriority.TEST_COMPLETION_PRIORITY)
                {
                    TestName = "Step-3 : PUT should advertise Rp"
                };
                // The result-only constructor puts the empty step number and " : " in front of the
                // existing name, so the shown name becomes " : Step-3 : PUT should advertise Rp".
                lstValParam.Add(new ValidationParameters(objUSB_PD_TestResult));
                // With entries at 0, 1 and 2, iRdIndex is 2.
                iRdIndex = lstValParam.Count - 1;

                /* 
                Step - 4 - SRC to Attachwait.SNK
                 */
                double dExpTimeInterval_Sec = PDSpecLimits.dcSRC_DRP_Max * PDSpecLimits.tDRP_Max;

                // Step 4 expects Unattached.Accessory back to Unattached.SNK in a window from
                // dExpTimeInterval_Sec - 2 to dExpTimeInterval_Sec + 2; that centre is
                // dcSRC_DRP_Max multiplied by tDRP_Max.
                ProtocolParameters tstrAttchWaitSNKMsg = new ProtocolParameters(MsgType.FSM, MsgTypeSec.FSM_UNATTACHED_ACCESSORY, MsgTypeSec.FSM_UNATTACHED_SNK, (dExpTimeInterval_Sec - 2), (dExpTimeInterval_Sec + 2), false);
                lstValParam.Add(new ValidationParameters(tstrAttchWaitSNKMsg, new List<VoltageParameters>(), true, "Step - 4"));
                // Index 3; the message matched here ends the span used for the IDEN_PHY search and
                // the CC-line measurement.
                int iAttchWaitSNKIndex = lstValParam.Count - 1;

                /* 
                Step - 5 - SRC should terminate SNK detection by transitioning to check vbus 5V
                 */

                /* - Terminate check vbus5v - */
                List<VoltageParameters> lstVoltParam = new List<VoltageParameters>();
                ProtocolParameters tstrPresFSM_vbus5V = new ProtocolParameters(MsgType.FSM, MsgTypeSec.FSM_UNATTACHED_SNK, MsgTypeSec.FSM_ATTACHWAIT_SNK, -1, -1, false);
                // Step 5, Unattached.SNK to AttachWait.SNK, is flagged as not a tester message and
                // carries an empty voltage list; its index 4 anchors the VBUS checks below.
                lstValParam.Add(new ValidationParameters(tstrPresFSM_vbus5V, lstVoltParam, false, "Step - 5"));
                int iPresFSM_vbus5V = lstValParam.Count - 1;

                /* 
                Step - 6 - Check attach surces VBus after 5mS to 50mS
                 */
                ProtocolParameters vbus5Volt = new ProtocolParameters(MsgType.FSM, MsgTypeSec.FSM_ATTACHWAIT_SNK, MsgTypeSec.FSM_ATTACHED_SNK, -1, -1, false);
                // Step 6 is given no step number, so its generated name starts with ": ".
                lstValParam.Add(new ValidationParameters(vbus5Volt, new List<VoltageParameters>(), true));


                // Everything after this call reads each entry's validatedMsg and treats null as a
                // step that was not found in the capture.
                ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, lstValParam);

                // Picks the channel that the Step-3A voltage check measures.
                LSADC_Channel eActiveLSADCLine = ObjFuncHelper.GetVconn_or_ActiveCC_Line(false);

                PDMessage UnattAccMsg = lstValParam[iUnattAccIndex].validatedMsg;
                PDMessage UnattSnkMsg = lstValParam[iAttchWaitSNKIndex].validatedMsg;

                // Both matched messages are needed to bound the search; if either is missing, Step
                // 3 becomes TST_INCOMPLETE instead of a pass or fail.
                if (UnattAccMsg != null && UnattSnkMsg != null)
                {
                    // List.Find returns the first IDEN_PHY message on the port A stream whose
                    // start lies between the Step 2 and Step 4 start times, inclusive, or null if
                    // there is none.
                    PDMessage RdMsg = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Find(
                                       x => x.msgType == MsgType.IDEN_PHY && x.dStartTime >= UnattAccMsg.dStartTime &&
                                            x.dStartTime <= UnattSnkMsg.dStartTime);

                    // No such event in the span passes Step 3; any event fails it with "PUT
                    // provides Rd".
                    if (RdMsg == null)
                    {
                        lstValParam[iRdIndex].objTestResult.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        lstValParam[iRdIndex].objTestResult.UpdateTestResult(TestResult.FAIL);
                        lstValParam[iRdIndex].objTestResult.UpdateTestDesc("PUT provides Rd");
                    }
                }
                else
                {
                    lstValParam[iRdIndex].objTestResult.UpdateTestResult(TestResult.TST_INCOMPLETE);
                    lstValParam[iRdIndex].objTestResult.UpdateTestDesc("Incomplete capture, please re-run the test case");
                }

                // The CC-line voltage check runs only when IsPut_C is NO.
                if (IsPut_C == Status.NO)
                {
                    PDSecTest objSecTestRes = new PDSecTest("Step-3A:PUT's Rp Validation", "", TestResult.NOT_STARTED);

                    if (UnattAccMsg != null && UnattSnkMsg != null)
                    {
                        List<VoltageParameters> lstVoltParam1 = new List<VoltageParameters>();

                        /* - Validate VconnRD Disconnect - */
                        double dStTime_OffSet_Sec = (UnattSnkMsg.dStopTime - UnattAccMsg.dStartTime);
                        // Averages the active CC line from an offset of 0 over dStTime_OffSet_Sec,
                        // the time from the Step 2 start to the Step 4 end, and expects a value
                        // between 2.2 and vCCLine_Max_Voltage; for example, a start at 1.0 s and
                        // an end at 1.8 s give a 0.8 s window.
                        VoltageParameters objVconnRDDisconVoltParam = new VoltageParameters(eActiveLSADCLine, objSecTestRes,
                                                                        0,
                                                                        dStTime_OffSet_Sec,
                                                                        2.2,
                                                                        PDSpecLimits.vCCLine_Max_Voltage,
                                                                        true,
                                                                        Functional_Volt_Validation.AVG);
                        // The Step 2 start time is passed as the reference time for the
                        // measurement.
                        ObjFuncHelper.ValidateLSADCVoltage(objVconnRDDisconVoltParam, false, lstValParam[iUnattAccIndex].validatedMsg.dStartTime);
                    }
                    else
                    {
                        objSecTestRes.UpdateTestResult(TestResult.TST_INCOMPLETE);
                        objSecTestRes.UpdateTestDesc("Incomplete capture, please re-run the test case");
                    }
                    // Step-3A is attached under the Step 2 entry whether it was measured or marked
                    // incomplete.
                    lstValParam[iUnattAccIndex].objTestResult.AddSecTest(objSecTestRes, true);
                }

                // Secondary result for VBUS around the attach; it is attached under the Step 5
                // entry at the end.
                PDSecTest objSecTestResvbus10Volts = new PDSecTest("PUT's Vbus range during attached.SRC", "", TestResult.NOT_STARTED);

                if (lstValParam[iPresFSM_vbus5V].validatedMsg != null)
                {
                    PDMessage AttachWaitMsg = lstValParam[iPresFSM_vbus5V].validatedMsg;
                    PDMessage AttachedmsgSRCMsg = null;

                    // Looks for an Attached.SNK FSM assertion from the Step 5 message's global
                    // index onward, with Disabled passed as the last state argument; null means
                    // none was found.
                    AttachedmsgSRCMsg = ObjFuncHelper.Get_Assertion_Message(AttachWaitMsg.ActualGlobalIndex, MsgType.FSM,
                                            MsgTypeSec.NONE_VAL, MsgTypeSec.FSM_ATTACHED_SNK, MsgTypeSec.FSM_DISABLED);

                    if (AttachedmsgSRCMsg != null)
                    {
                        // Seconds between entering AttachWait.SNK and reaching Attached.SNK.
                        var dStoptime = AttachedmsgSRCMsg.dStartTime - AttachWaitMsg.dStartTime;
                        // The limit is tCCDebounce_Max plus tVBUSON_Max divided by 1000d, so the
                        // division is done in floating point.
                        var dmaxtime = (PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tVBUSON_Max) / 1000d;

                        // The VBUS checks run only when the measured delay is larger than that
                        // limit; otherwise the result is TST_INCOMPLETE with the text below.
                        if (dStoptime > dmaxtime)
                        {
                            VoltageParameters tstrVplus_VoltParam = new VoltageParameters(LSADC_Channel.LSADC_VBUS_SENS, objSecTestResvbus10Volts,
                                                                        0,
                                                                        PDSpecLimits.tCCDebounce_Min / 1000,
                                                                        PDSpecLimits.vSafe0V_Min,        //IN VOLTS
                                                                        PDSpecLimits.vSafe0V_Max,        //IN VOLTS
                                                                        true, Functional_Volt_Validation.AVG);
                            // First, VBUS_SENS must average within vSafe0V over
                            // tCCDebounce_Min/1000 seconds, starting at AttachWait.SNK.
                            ObjFuncHelper.ValidateAverageValue(tstrVplus_VoltParam, AttachWaitMsg.dStartTime, PDSpecLimits.tCCDebounce_Min / 1000, false);

                            /* - Main vbus Check - */
                            if (objSecTestResvbus10Volts.GetTestResult() == TestResult.PASS)
                            {
                                // Runs only after the 0 V check passes: asks the real-time data
                                // manager for the clock tick at which VBUS_SENS reaches
                                // vSafe5V_Min, searching from the end of the minimum debounce over
                                // dStoptime seconds.
                                long ulonsClockTickofvbus = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(
                                                           (int)LSADC_Channel.LSADC_VBUS_SENS,
                                                           (AttachWaitMsg.dStartTime + (PDSpecLimits.tCCDebounce_Min / 1000)),
                                                           dStoptime, PDSpecLimits.vSafe5V_Min,
                                                           true);

                                // Turns that tick into a time value, which is then compared with
                                // message start times.
                                double dModtime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(ulonsClockTickofvbus);

                                double dstarttimedata = AttachWaitMsg.dStartTime;

                                // A time later than the AttachWait.SNK start counts as VBUS having
                                // risen; any other value fails the check as VBUS not sourced in
                                // time.
                                if (dModtime > dstarttimedata)
                                {
                                    // The 5 V average then runs from that rise to the Attached.SNK
                                    // start; for example, a rise at 2.10 s and Attached.SNK at
                                    // 2.15 s give dActDuration = 0.05 s.
                                    dstarttimedata = dModtime;
                                    double dstop = AttachedmsgSRCMsg.dStartTime;
                                    double dActDuration = dstop - dstarttimedata;

                                    /* - Validate Vbus to transit 5mS to 50mS - */
                                    VoltageParameters objtestR_Vplus5_VoltParam = new VoltageParameters(LSADC_Channel.LSADC_VBUS_SENS, objSecTestResvbus10Volts,
                                                                                        0,
                                                                                        (dActDuration),
                                                                                        PDSpecLimits.vSafe5V_Min,
                                                                                        PDSpecLimits.vSafe5V_Max,
                                                                                        true, Functional_Volt_Validation.AVG);

                                    ObjFuncHelper.ValidateAverageValue(objtestR_Vplus5_VoltParam, dstarttimedata, dActDuration, false);
                                }
                                else
                                {
                                    objSecTestResvbus10Volts.UpdateTestResult(TestResult.FAIL);
                                    objSecTestResvbus10Volts.UpdateTestDesc("PUT failed to source vbus within the expected time");
                                }
                            }
                        }
                        else
                        {
                            objSecTestResvbus10Volts.UpdateTestResult(TestResult.TST_INCOMPLETE);
                            objSecTestResvbus10Volts.UpdateTestDesc("Time delay between attachwait.SNK to disabled is minimum");
                        }
                    }
                    else
                    {
                        objSecTestResvbus10Volts.UpdateTestResult(TestResult.TST_INCOMPLETE);
                        objSecTestResvbus10Volts.UpdateTestDesc("Incomplete capture, rerun the test case");
                    }
                }
                else
                {
                    objSecTestResvbus10Volts.UpdateTestResult(TestResult.TST_INCOMPLETE);
                    objSecTestResvbus10Volts.UpdateTestDesc("Incomplete capture, rerun the test case");
                }
                // Added on every path that gets this far, so the Step 5 entry carries the VBUS
                // outcome even when it is incomplete.
                lstValParam[iPresFSM_vbus5V].objTestResult.AddSecTest(objSecTestResvbus10Volts, true);


            }
            catch (Exception Ex)
            {
                // Exceptions are logged and not rethrown, so the roll-up below still runs over
                // whatever entries were built.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(Ex);
            }

            // Rolls the entries' results into ObjTestCaseDetails.TestResultObject, which is
            // returned as the outcome.
            ObjFuncHelper.UpdateTestResult(ObjTestCaseDetails.TestResultObject, lstValParam, true);
            return ObjTestCaseDetails.TestResultObject;
        }


    }
}
