/*
 * Runs a charger check that drives the tester's D+/D- lines through a scripted sequence and then
 * grades the DUT's VBUS response from sampled ADC data. Validate first sets the controller up and
 * turns tester communication off. While it is off, it builds one message group: each
 * GetDpDnConfiguredMessageGroup call issues one tester command and copies the tester's
 * m_databuffer_PDC into a timed FwMsgCfg entry. Communication is then turned back on, the group is
 * sent, a capture service is started, and GetDpDnAssertionPacketTime finds when each scripted step
 * was reported so VBUS, D+ and D- can be averaged around those times. Validate always ends by
 * restoring the tester, unless its opening setup throws.
 */
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TestCaseHelper;

namespace USB_PDModule.CBChargerTest
{
    /// <summary>
    /// Charger test case whose checks are filled into the inherited
    /// ObjTestCaseDetails.TestResultObject, which Validate returns.
    /// </summary>
    internal class CBC_TID_13_Proprietary_Implementation_Test : CBChargerTests
    {
        public CBC_TID_13_Proprietary_Implementation_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, CBHelper objHelper) : base(objTestCaseDetails, objCommonConfi, objHelper)
        {
        }
        /// <summary>
        /// Needs only the shared PreConfig to succeed. It returns false when PreConfig fails or
        /// throws; an exception is logged as a stack trace.
        /// </summary>
        public override bool Configure()
        {
            bool bStatus = false;

            try
            {
                if (PreConfig() == false)
                {
                    return bStatus;
                }
                bStatus = true;
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMsg, ex.StackTrace);
            }

            return bStatus;
        }

        public override PDTestResult Validate()
        {
            // The outer result only ever receives QC_Proprietary_CheckLegacy. The checks graded
            // below are attached to QC_Proprietary_CheckLegacy.
            PDTestResult USB_PD_Proprietary_ImplementationRes = new TestCaseHelper.PDTestResult("USB PD Proprietary Implementation Test", "");
            PDTestResult QC_Proprietary_CheckLegacy = new TestCaseHelper.PDTestResult("Legacy #3: QC Proprietary Check", "");
            try
            {
                // Controller setup runs in this fixed order, with short pauses after legacy mode
                // is enabled and after the D+/D- capacitors are added, before the half-wire mode
                // and message filtering are applied.
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DisableVbusDischarge);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.EnableQCLegacyMode);
                ObjCommonConfi.WaitFor(100);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.FloatDpDn);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.AddCapOnDnForLegacyMode);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.AddCapOnDpForLegacyMode);
                ObjCommonConfi.WaitFor(200);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.EnableHalfIWireMode);
                // Turns off four kinds of tester messages so they are not mixed into the traffic
                // that is captured later.
                ObjCommonConfi.objTester.ConfigureTesterDisableMessages(new List<TesterDisableMessages>() { TesterDisableMessages.DISABLE_GSCOPE_AND_USBPDM_DATA_STREAMING_TERMINATION, TesterDisableMessages.DISABLE_CMD_REPLY_FROM_TESTER_TO_PDM_FLAG, TesterDisableMessages.DISABLE_WAVEFORM_MESSAGE, TesterDisableMessages.DISABLE_TESTER_REG_ACCESS_MESSAGE }, false, true);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.AddCapOnDnForLegacyMode);
                ObjCommonConfi.WaitFor(200);
                ObjCommonConfi.objTester.QC_Legacy_start_Cmd(true, false);
                // While this flag is false, the tester calls made by GetDpDnConfiguredMessageGroup
                // are captured into group entries. The flag is set back to true just before
                // ConfigGroupMsgs sends the group.
                ObjCommonConfi.objTester.IsTesterCommEn = false;
                try
                {
                    // The entries run in the order they are added, and the checks below depend on
                    // that order. The last argument of each entry becomes both its TxTimer and its
                    // RxExpTimer.
                    FwMsgGrp objCfgGrp = new FwMsgGrp();
                    objCfgGrp.cfgType = FwMsgCfgType.Trans;
                    objCfgGrp.msgList.Add(GetDpDnConfiguredMessageGroup(QCTrans_Cfg_Commands.ExecuteQCLegacyMode, true, DpDnExtSwitch.FloatDpDnPresentMode, 0, ControllerConfigEnum.ApplyCCLineFix, 100));

                    ObjCommonConfi.WaitFor(2000);

                    // Two float steps, first the Dp-only float and then the Dn-only float. Their
                    // status reports are what GetDpDnAssertionPacketTime searches for later.
                    objCfgGrp.msgList.Add(GetDpDnConfiguredMessageGroup(QCTrans_Cfg_Commands.Apply_Float_on_DpDn, true, DpDnExtSwitch.FloatDpOnly, 0, ControllerConfigEnum.ApplyCCLineFix, 500));
                    ObjCommonConfi.WaitFor(5000);
                    objCfgGrp.msgList.Add(GetDpDnConfiguredMessageGroup(QCTrans_Cfg_Commands.Apply_Float_on_DpDn, true, DpDnExtSwitch.FloatDnOnly, 0, ControllerConfigEnum.ApplyCCLineFix, 500));
                    ObjCommonConfi.WaitFor(5000);
                    objCfgGrp.msgList.Add(GetDpDnConfiguredMessageGroup(QCTrans_Cfg_Commands.FW_SWITCH_CONFIG, true, DpDnExtSwitch.FloatDpDnPresentMode, 0, ControllerConfigEnum.NonQCLegacyMessage, 500));

                    // 0.6 on D+ and then 3.3 on D+. These become the "Applying 0.6V on Dp" and
                    // "Applying 3.3V on Dp" checks, which are skipped as not applicable if the
                    // measured D+ stays below 0.45 or 3.1.
                    objCfgGrp.msgList.Add(GetDpDnConfiguredMessageGroup(QCTrans_Cfg_Commands.Apply_Dp_Voltage, true, DpDnExtSwitch.FloatDpOnly, 0.6, ControllerConfigEnum.ApplyCCLineFix, 1000));
                    ObjCommonConfi.WaitFor(2000);
                    objCfgGrp.msgList.Add(GetDpDnConfiguredMessageGroup(QCTrans_Cfg_Commands.Apply_Dp_Voltage, true, DpDnExtSwitch.FloatDpOnly, 3.3, ControllerConfigEnum.ApplyCCLineFix, 4000));
                    ObjCommonConfi.WaitFor(2000);

                    // 0.6 on D-, graded by the "Applying 0.6V on Dn" check. The D+ 0.6 and D- 0.6
                    // pair that follows repeats the pattern, so later lookups ask for the second
                    // occurrence of some events.
                    objCfgGrp.msgList.Add(GetDpDnConfiguredMessageGroup(QCTrans_Cfg_Commands.Apply_Dp_Voltage, true, DpDnExtSwitch.FloatDnOnly, 0.6, ControllerConfigEnum.ApplyCCLineFix, 100));
                    ObjCommonConfi.WaitFor(2000);

                    objCfgGrp.msgList.Add(GetDpDnConfiguredMessageGroup(QCTrans_Cfg_Commands.Apply_Dp_Voltage, true, DpDnExtSwitch.FloatDpOnly, 0.6, ControllerConfigEnum.ApplyCCLineFix, 4000));
                    ObjCommonConfi.WaitFor(2000);
                    objCfgGrp.msgList.Add(GetDpDnConfiguredMessageGroup(QCTrans_Cfg_Commands.Apply_Dp_Voltage, true, DpDnExtSwitch.FloatDnOnly, 0.6, ControllerConfigEnum.ApplyCCLineFix, 100));
                    ObjCommonConfi.WaitFor(2000);
                    // The same three controller configurations are queued here and also sent
                    // directly in the teardown after the inner try.
                    objCfgGrp.msgList.Add(GetDpDnConfiguredMessageGroup(QCTrans_Cfg_Commands.FW_SWITCH_CONFIG, true, DpDnExtSwitch.FloatDpDnPresentMode, 0, ControllerConfigEnum.SendDPContractPkt, 4000));
                    objCfgGrp.msgList.Add(GetDpDnConfiguredMessageGroup(QCTrans_Cfg_Commands.FW_SWITCH_CONFIG, true, DpDnExtSwitch.FloatDpDnPresentMode, 0, ControllerConfigEnum.SetControllerinQCPassthroughDelayed, 10));
                    objCfgGrp.msgList.Add(GetDpDnConfiguredMessageGroup(QCTrans_Cfg_Commands.FW_SWITCH_CONFIG, true, DpDnExtSwitch.FloatDpDnPresentMode, 0, ControllerConfigEnum.ControllerIdle, 10));
                    objCfgGrp.msgList.Add(GetDpDnConfiguredMessageGroup(QCTrans_Cfg_Commands.FW_SWITCH_CONFIG, true, DpDnExtSwitch.FloatDpDnPresentMode, 0, ControllerConfigEnum.ResetDpDnVoltage, 200));
                    objCfgGrp.msgList.Add(GetDpDnConfiguredMessageGroup(QCTrans_Cfg_Commands.Apply_Float_on_DpDn, true, DpDnExtSwitch.FloatDpOnly, 0, ControllerConfigEnum.ApplyCCLineFix, 4000));
                    ObjCommonConfi.WaitFor(5000);
                    objCfgGrp.msgList.Add(GetDpDnConfiguredMessageGroup(QCTrans_Cfg_Commands.Apply_Float_on_DpDn, true, DpDnExtSwitch.FloatDnOnly, 0, ControllerConfigEnum.ApplyCCLineFix, 1000));
                    ObjCommonConfi.WaitFor(5000);

                    // For ExecuteQCLegacyMode only intSwitch is used, so false here disables
                    // legacy mode and the combined extSwitch flags have no effect.
                    objCfgGrp.msgList.Add(GetDpDnConfiguredMessageGroup(QCTrans_Cfg_Commands.ExecuteQCLegacyMode, false, DpDnExtSwitch.FloatDpOnly | DpDnExtSwitch.FloatDnOnly, 0, ControllerConfigEnum.ApplyCCLineFix, 2000));
                    ObjCommonConfi.WaitFor(5000);
                    ObjCommonConfi.objTester.IsTesterCommEn = true;
                    ObjCommonConfi.objTester.ConfigGroupMsgs(objCfgGrp, FwMsgGroupCategory.ConfigTrans);

                    // Applied directly after the group has been sent, not as part of it.
                    ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.ConfigUsbQc3ConstantMode);

                    // These four channels are the only ones the averages below read from, so each
                    // added channel needs a matching GetAverageValue call to be graded.
                    List<LSADC_Channel> tmpChannelList = new List<LSADC_Channel>() { LSADC_Channel.VBUS_VCON, LSADC_Channel.Dp_IDENT_TRIM, LSADC_Channel.Dn_IDENT_TRIM, LSADC_Channel.CC1_IDENT_TRIM };
                    ObjCommonConfi.Start_Service(ComplianceTestEnum.QC_PROPRIETARY_IMP_IDENT_CLEAN_ATTACH_VBUS_VALID.DeclaredName(), tmpChannelList, false, false, false);
                    ObjCommonConfi.WaitFor(500);
                    // Triggers the sent sequence, waits for confirmation that the firmware
                    // configuration ran, and then reads the captured packets.
                    ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.NonQCLegacyMessage);
                    ObjCommonConfi.VerifyIfFwConfigurationExecuted(300);
                    ObjCommonConfi.Read_All_Packets_Dynamic_Delay(360, 30);
                    ObjCommonConfi.objTester.IsTesterCommEn = false;
                    // With fewer than five assertion messages no check is graded, and
                    // QC_Proprietary_CheckLegacy is not added to the returned TestResultObject.
                    if (ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count >= 5)
                    {
                        // Occurrence is zero-based. These are the first ChgInstVolt report and the
                        // first Dp float report on D+, the second dynamic-voltage report on D+,
                        // and the second Dn float report on D-. A step that was never reported
                        // gives time 0, so its window is measured near the start of the capture.
                        double AssertPktTimeOfDpDnOnlyFloatPresentmode = GetDpDnAssertionPacketTime(Datachannelmsg.Wire_Status_Msg_Dp, ChanelOpermsg.ChgInstVolt, 0);
                        double AssertPktTimeOfDpDnOnlyFloat = GetDpDnAssertionPacketTime(Datachannelmsg.Wire_Status_Msg_Dp, ChanelOpermsg.FloatOn_Dp_Only, 0);
                        double AssertPktTimeOfDpLow = GetDpDnAssertionPacketTime(Datachannelmsg.Wire_Status_Msg_Dp, ChanelOpermsg.D_plus_Dynamic_Voltage, 1);
                        double AssertPktTimeOfDpDnOnlyFloatDn = GetDpDnAssertionPacketTime(Datachannelmsg.Wire_Status_Msg_Dn, ChanelOpermsg.FloatOn_Dn_Only, 1);
                        // A point 12 s after the second Dn float report, used as the start of the
                        // long VBUS window below.
                        double AstPktTimOfDynVoltOnDn = AssertPktTimeOfDpDnOnlyFloatDn + 12;
                        // VBUS is averaged starting 2 s after each event time with a window
                        // argument of 0.1. The baseline before the CC fix starts 0.1 s after its
                        // event with 0.01. D+ and D- are averaged right at their event times with
                        // 0.5, which shows whether the tester actually drove the line.
                        double VbusAvgOalueAtFloatDp_Present_mode = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_VCON, AssertPktTimeOfDpDnOnlyFloat + 2, 1 * 0.1, true);
                        double VbusAvgOalueAtFloatDpnOnly = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_VCON, AssertPktTimeOfDpLow + 2, 1 * 0.1, true);
                        double VbusAvgOalueAtFloatDnOnly = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_VCON, AssertPktTimeOfDpDnOnlyFloatDn + 2, 1 * 0.1, true);
                        double VbusBeforeCCFix = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_VCON, AssertPktTimeOfDpDnOnlyFloatPresentmode + 0.1, 1 * 0.01, true);
                        double DpAvgValueAtFloatDpDnModeOff1 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Dp_IDENT_TRIM, AssertPktTimeOfDpDnOnlyFloat, 50 * 0.01, true);
                        double DpAvgValueAtFloatDpDnModeOff2 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Dp_IDENT_TRIM, AssertPktTimeOfDpLow, 50 * 0.01, true);
                        double DnAvgValueAtFloatDpDnModeOff1 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Dn_IDENT_TRIM, AssertPktTimeOfDpDnOnlyFloatDn, 50 * 0.01, true);
                        double mvdStartTime;
                        double mvdStartEndTime;

                        double VbusAvgOalueAtFloatDnDpNonFloat = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_VCON, AstPktTimOfDynVoltOnDn + 2, 0.1 * 50, out mvdStartTime, out mvdStartEndTime, true);

                        // VBUS must lie in the inclusive range 4.75 to 5.5 V for the three drive
                        // checks. Before the CC pull-down it must be at most 0.8 V.
                        Double ChgInstVolt = 5.5;
                        Double ChgInstVolt1 = 4.75;
                        Double VbusChkVolt = 0.8;

                        PDSecTest VbusValidationResult1 = new PDSecTest("Vbus Measurement before applying CCline pull down", "", TestResult.Info);
                        // The baseline passes when it is 0.8 or less. For example, 0.5 passes and
                        // 0.9 fails.
                        if (VbusBeforeCCFix > VbusChkVolt)
                        {
                            VbusValidationResult1.UpdateTestResult(TestResult.Fail);
                        }
                        else
                        {
                            VbusValidationResult1.UpdateTestResult(TestResult.Pass);
                        }
                        VbusValidationResult1.UpdateTestDesc("DUT Vbus voltage measured before applying CCline pull down " + Math.Round(VbusBeforeCCFix, 3).ToString() + " V, valid limit [" + 0.ToString() + "~" + VbusChkVolt.ToString() + " V], at time " + (AssertPktTimeOfDpDnOnlyFloatPresentmode + 0.1).ToString("##.####") + "s");
                        QC_Proprietary_CheckLegacy.AddSecTest(VbusValidationResult1);

                        PDSecTest VbusValidationResult2 = new PDSecTest("Applying 0.6V on Dp", "", TestResult.Info);
                        // A D+ average below 0.45 means the tester could not apply 0.6 V, so the
                        // check is marked not applicable and VBUS is not graded.
                        if (DpAvgValueAtFloatDpDnModeOff1 < 0.45d)
                        {
                            VbusValidationResult2.UpdateTestResult(TestResult.NotApplicable);
                            VbusValidationResult2.UpdateTestDesc("Tester unable to apply 0.6V at Dp, Dp at  " + (DpAvgValueAtFloatDpDnModeOff1).ToString("##.##") + "V], at time " + AssertPktTimeOfDpDnOnlyFloat.ToString("##.####") + "s");
                        }
                        else
                        {
                            // VBUS sampled 2 s after the Dp-float report is compared with the
                            // limits. For example, 5.0 passes, while 4.6 or 5.6 fails.
                            if (VbusAvgOalueAtFloatDp_Present_mode < ChgInstVolt1 || VbusAvgOalueAtFloatDp_Present_mode > ChgInstVolt)
                            {
                                VbusValidationResult2.UpdateTestResult(TestResult.Fail);
                            }
                            else
                            {
                                VbusValidationResult2.UpdateTestResult(TestResult.Pass);
                            }
                        }
                        // This description is written in every branch and uses the Dp-float report
                        // time, while VBUS itself was sampled 2 s later.
                        VbusValidationResult2.UpdateTestDesc("DUT Vbus voltage measured at [D+ at 0.6V]" + (VbusAvgOalueAtFloatDp_Present_mode).ToString("##.##") + " V, valid limit [" + ChgInstVolt1.ToString() + "~" + ChgInstVolt.ToString() + " V], at time " + AssertPktTimeOfDpDnOnlyFloat.ToString("##.####") + "s");
                        QC_Proprietary_CheckLegacy.AddSecTest(VbusValidationResult2);

                        PDSecTest VbusValidationResult4LowD1 = new PDSecTest("Applying 3.3V on Dp", "", TestResult.Info);
                        // For the 3.3 V step the D+ line must read at least 3.1. VBUS is taken 2 s
                        // after the second dynamic-voltage report on D+.
                        if (DpAvgValueAtFloatDpDnModeOff2 < 3.1)
                        {
                            VbusValidationResult4LowD1.UpdateTestResult(TestResult.NotApplicable);
                            VbusValidationResult4LowD1.UpdateTestDesc("Tester unable to apply 3.3v on Dp, Dp at  " + (DpAvgValueAtFloatDpDnModeOff2).ToString("##.##") + "V], at time " + AssertPktTimeOfDpLow.ToString("##.####") + "s");
                        }
                        else
                        {
                            if (VbusAvgOalueAtFloatDpnOnly < ChgInstVolt1 || VbusAvgOalueAtFloatDpnOnly > ChgInstVolt)
                            {
                                VbusValidationResult4LowD1.UpdateTestResult(TestResult.Fail);
                            }
                            else
                            {
                                VbusValidationResult4LowD1.UpdateTestResult(TestResult.Pass);
                            }
                        }
                        VbusValidationResult4LowD1.UpdateTestDesc("DUT Vbus voltage measured at [D+ at 3.3 and D- at 0.6V]" + (VbusAvgOalueAtFloatDpnOnly).ToString("##.##") + " V, valid limit [" + ChgInstVolt1.ToString() + "~" + ChgInstVolt.ToString() + " V], at time " + AssertPktTimeOfDpLow.ToString("##.####") + "s");
                        QC_Proprietary_CheckLegacy.AddSecTest(VbusValidationResult4LowD1);

                        PDSecTest VbusValidationResult5LowD1 = new PDSecTest("Applying 0.6V on Dn", "", TestResult.Info);
                        // The D- check mirrors the D+ checks: below 0.45 on D- it is not
                        // applicable. Otherwise VBUS sampled 2 s after the second Dn float report
                        // must lie in the same 4.75 to 5.5 range.
                        if (DnAvgValueAtFloatDpDnModeOff1 < 0.45d)
                        {
                            VbusValidationResult5LowD1.UpdateTestResult(TestResult.NotApplicable);
                            VbusValidationResult5LowD1.UpdateTestDesc("Tester unable to apply 0.6V at Dn, Dn at  " + (DnAvgValueAtFloatDpDnModeOff1).ToString("##.##") + "V], at time " + AssertPktTimeOfDpDnOnlyFloatDn.ToString("##.####") + "s");
                        }
                        else
                        {
                            if (VbusAvgOalueAtFloatDnOnly < ChgInstVolt1 || VbusAvgOalueAtFloatDnOnly > ChgInstVolt)
                            {
                                VbusValidationResult5LowD1.UpdateTestResult(TestResult.Fail);
                            }
                            else
                            {
                                VbusValidationResult5LowD1.UpdateTestResult(TestResult.Pass);
                            }
                        }
                        VbusValidationResult5LowD1.UpdateTestDesc("DUT Vbus voltage measured at [D+ at 0.6 and D- at 0.6V]" + (VbusAvgOalueAtFloatDnOnly).ToString("##.##") + " V, valid limit [" + ChgInstVolt1.ToString() + "~" + ChgInstVolt.ToString() + " V], at time " + AssertPktTimeOfDpDnOnlyFloatDn.ToString("##.####") + "s");
                        QC_Proprietary_CheckLegacy.AddSecTest(VbusValidationResult5LowD1);
                        // This is the only place the graded checks reach the returned result, and
                        // it happens only when enough assertions were captured.
                        ObjTestCaseDetails.TestResultObject.AddTest(QC_Proprietary_CheckLegacy);
                    }
                    USB_PD_Proprietary_ImplementationRes.AddTest(QC_Proprietary_CheckLegacy);
                }
                catch (System.Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMsg, ex.StackTrace);
                }

                // Teardown runs after the inner try even if capture or grading threw, because
                // those errors are caught and logged above. It stops legacy mode, restores tester
                // communication and resends the final three configurations.
                ObjCommonConfi.objTester.QC_Legacy_start_Cmd(false, false);
                ObjCommonConfi.objTester.IsTesterCommEn = true;
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.SendDPContractPkt);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.SetControllerinQCPassthroughDelayed);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.ControllerIdle);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMsg, ex.StackTrace);
            }

            return ObjTestCaseDetails.TestResultObject;
        }
        /// <summary>
        /// Scans the captured assertion messages in order and skips anything that is not a DpDn
        /// status message. It counts messages matching both the line and the operation, and returns
        /// the start time of the match whose zero-based count equals Occurrence. For example,
        /// Occurrence 1 skips the first match and returns the second. It returns 0 when there are
        /// fewer matches or no messages.
        /// </summary>
        public double GetDpDnAssertionPacketTime(Datachannelmsg datachannelmsg, ChanelOpermsg chanelOpermsg, int Occurrence = 0)
        {
            int Iocc = 0;
            double retValue = 0;
            List<PDMessage> AssertMsgList = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs;
            PDMessage pDMessage = null;

            for (int index = 0; index < AssertMsgList.Count; index++)
            {
                pDMessage = AssertMsgList[index];
                if (pDMessage.msgTypeSec == MsgTypeSec.DpDn_Status_Msg)
                {
                    if (pDMessage.QCField.D_plusor_minus == datachannelmsg && pDMessage.QCField.Channel_oper == chanelOpermsg)
                    {
                        if (Occurrence == Iocc)
                        {
                            retValue = pDMessage.dStartTime;
                            break;
                        }
                        Iocc++;
                    }
                }

            }

            return retValue;
        }

        /// <summary>
        /// Converts one scripted step into a group entry by issuing the matching tester call and
        /// then copying the bytes the tester left in m_databuffer_PDC. Both timers take
        /// delayInMillSec. If a call throws, the error is logged and the entry is returned without
        /// the copy.
        /// </summary>
        public FwMsgCfg GetDpDnConfiguredMessageGroup(QCTrans_Cfg_Commands iAPIInd, bool intSwitch, DpDnExtSwitch extSwitch, double dVolt, ControllerConfigEnum cfg, uint delayInMillSec = 1000)
        {
            FwMsgCfg objCfgInput = new FwMsgCfg(false, true);
            try
            {
                objCfgInput.TxTimer = delayInMillSec;
                objCfgInput.RxExpTimer = delayInMillSec;
                if (iAPIInd == QCTrans_Cfg_Commands.ExecuteQCLegacyMode)
                {
                    ObjCommonConfi.objTester.EnableQcLegacyMode(intSwitch);
                }
                else if (iAPIInd == QCTrans_Cfg_Commands.Apply_Float_on_DpDn)
                {
                    // FloatDpOnly calls FloatDpDn(false) and FloatDnOnly calls FloatDpDn(true).
                    // Any other extSwitch value issues no call, but the buffer is still copied.
                    if (extSwitch == DpDnExtSwitch.FloatDpOnly)
                        ObjCommonConfi.objTester.FloatDpDn(false);
                    else if (extSwitch == DpDnExtSwitch.FloatDnOnly)
                        ObjCommonConfi.objTester.FloatDpDn(true);
                }
                else if (iAPIInd == QCTrans_Cfg_Commands.Apply_Dp_Voltage)
                {
                    // dVolt goes to D+ for FloatDpOnly (first argument true) and to D- for
                    // FloatDnOnly (first argument false). Other extSwitch values apply nothing.
                    if (extSwitch == DpDnExtSwitch.FloatDpOnly)
                        ObjCommonConfi.objTester.Config_DpDn_VoltageLevel(true, dVolt);
                    else if (extSwitch == DpDnExtSwitch.FloatDnOnly)
                        ObjCommonConfi.objTester.Config_DpDn_VoltageLevel(false, dVolt);
                }
                else if (iAPIInd == QCTrans_Cfg_Commands.FW_SWITCH_CONFIG)
                {
                    // Only FW_SWITCH_CONFIG uses cfg. The other commands ignore it even when it is
                    // passed in.
                    ObjCommonConfi.objTester.SetControllerConfiguration(cfg);

                }
                objCfgInput.MsgHdrPld.AddRange(ObjCommonConfi.objTester.m_databuffer_PDC);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMsg, ex.StackTrace);
            }

            return objCfgInput;
        }


    }
}
