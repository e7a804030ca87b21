/*
 * Runs a USB PD sink power test on a consumer or provider-consumer device under test, and builds
 * the tester message groups it sends. The test first averages the bus channels to get a voltage
 * baseline and simulates a PD contract. It then pings to capture the device's Sink_Capabilities
 * and checks the PDO count against the VIF. Next it advertises a profile built from those PDOs and
 * checks which object position the device requests. Finally it re-advertises the same profile with
 * zero current and checks the power drawn after PS_RDY. Each group is built by pairing a DevPdCtrl
 * configuration call with a copy of m_databuffer_PDC, and every lookup reads m_msgList after
 * GetUpdatedMsgs refreshes it.
 */
#define C3
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using MigraDocCore.DocumentObjectModel;
using System;
using System.Collections.Generic;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class PD2_CTS_Factory_C2
    {
        #region C2_CTS_Codes_2.5.1_SourceLoad
        /// <summary>
        /// The bool return is always false, because sTest is never set to true on any path.
        /// Outcomes are reported only through testObj.TestResultObject and the sub-results added to
        /// it.
        /// </summary>
        private bool POWER_SOURCE_POW_SNK_TRANS_C_CP(TestCaseHelper.TestCaseDetails testObj)
        {
            bool sTest = false;
            try
            {
                // Any other device type is marked NA with its declared name, and no service or
                // contract is started.
                if (DUTType == USBPDDeviceType.CONSUMER || DUTType == USBPDDeviceType.PROV_CONSUMER)
                {
                    // These four channels are both sampled by Start_Service and filtered later.
                    // The same list is reused after PS_RDY, so both readings come from the same
                    // channel set.
                    List<LSADC_Channel> m_Channel = new List<LSADC_Channel> { LSADC_Channel.AVBUS_PROT_PWR_SRC_CURRENT, LSADC_Channel.AVBUS_PROT_PWR_SRC_VOLTAGE,
                        LSADC_Channel.AVBUS_PROT_CNTRL_CURRENT, LSADC_Channel.AVBUS_PROT_CNTRL_VOLTAGE};
                    objHelper.Start_Service(testObj.DisplayName, m_Channel, false, false, false);
                    // This moving average uses a 50-sample window and returns one entry per
                    // channel. The voltage-channel entry taken here is the baseline that is
                    // subtracted from the post-PS_RDY reading.
                    List<LSADC_DataRead> m_liAvgData = objHelper.MovingAvgFilter_withoutABS(m_Channel, 50);
                    // This stays 0 if the filter returns no entry for the source-voltage channel.
                    // The compensation below then subtracts only the fixed 0.010 offset.
                    double m_CompValue = 0;
                    // If the list has several source-voltage entries, the last one wins.
                    for (int i = 0; i < m_liAvgData.Count; i++)
                    {
                        if (m_liAvgData[i].m_Channel == LSADC_Channel.AVBUS_PROT_PWR_SRC_VOLTAGE)
                            m_CompValue = m_liAvgData[i].dValue;
                    }
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEVICE, "POWER_SOURCE_POW_SNK_TRANS_C_CP- > Compensation Value :  " + m_CompValue.ToString("#0.########"), DebLogIdentifier.Product);

                    // The contract must succeed before any PD traffic is configured. On failure,
                    // the else branch copies rStatus.PDCtestRes and its error text onto the test
                    // result and skips everything else.
                    ReturnStatus rStatus = objHelper.SimulatePDContract(ControllerConfigEnum.PD_REV_C_CONFIG, m_testerRpval, null,
                        new Configure_PDC(1, 0.100, 0.100, 5), testObj.DisplayName, false, new List<LSADC_Channel> { LSADC_Channel.AVBUS_PROT_PWR_SRC_VOLTAGE });
                    if (rStatus.Status)
                    {
                        // This burst group holds a single Ping with an SOP header. The group is
                        // configured first, and then Enter_Charger_Test_Mode is set; the same
                        // order is used for every group below.
                        FwMsgGrp fwMsg = new FwMsgGrp();
                        fwMsg.cfgType = FwMsgCfgType.BURST_MODE;
                        int msgsIdx = objHelper.GetMsgCount(1);
                        FwMsgCfg fwMsgCfg = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                        fwMsgCfg.UpdateHeader(MsgType.Ping, 1, 0, false);
                        fwMsg.msgList.Add(fwMsgCfg);

                        DevPdCtrl.ConfigGroupMsgs(fwMsg, FwMsgGroupCategory.MSG_CNSTR_1);
                        DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.Enter_Charger_Test_Mode);
                        // The wait is the group's total transmit/receive time plus a 7000 margin,
                        // so the device's reply is inside the capture before the messages are
                        // read.
                        objHelper.WaitFor(fwMsg.GetTotalTime_TxRx() + 7000);
                        // This refreshes m_msgList. Every Get_PDMessage and
                        // ValidatePDmsg_VDMmsgSeq call after it searches that list from the given
                        // index.
                        GetUpdatedMsgs(0);
                        // The Ping descriptor is passed alongside the Sink_Capabilities
                        // descriptor, and the search starts at message index 0.
                        ValidateMsgSeq objVMS = new ValidateMsgSeq(MsgType.Ping, true, 0,
                                            SOP_TYPE.SOP, loopCount: 0, MsgTypeSec.Test10Sec | MsgTypeSec.PD_Version);
                        ValidateMsgSeq objVMSReq = new ValidateMsgSeq(MsgType.Sink_Capabilities, false, 0,
                                            SOP_TYPE.SOP, loopCount: 0, MsgTypeSec.Test10Sec | MsgTypeSec.PD_Version);
                        PDMessage objPdMsg = objHelper.objHelper.Get_PDMessage(m_msgList, objVMSReq, SOP_TYPE.SOP, objVMS, 0);
                        List<PsTestSelection> m_profList = null;

                        // The named sub-result starts as Ignore and becomes Passed once a
                        // Sink_Capabilities message is found.
                        PDSecTest objPdTest = new PDSecTest(testObj.TestCaseEnum.DeclaredName() + "_1", "", TestResult.Ignore);
                        // Without a Sink_Capabilities message, the whole test is marked Incomplete
                        // and none of the three sub-results is added.
                        if (objPdMsg != null)
                        {
                            objPdTest.UpdateTestResult(TestResult.Passed);
                            // This turns the Sink_Capabilities payload into PsTestSelection
                            // entries, whose Voltage, Current, supplytype, MinVoltage and PsIndex
                            // drive the configuration below.
                            m_profList = ModuleHelper.GetOnlyPDOs(objPdMsg, false, true);
                            if (m_profList != null)
                            {
                                // Each sink PDO is mirrored as a tester source profile with the
                                // same voltage and current. The list keeps the PDO order.
                                List<SelvaDex.PowerProfile> m_Profs = new List<SelvaDex.PowerProfile>();
                                for (int i = 0; i < m_profList.Count; i++)
                                {
                                    SelvaDex.PowerProfile objPf = new SelvaDex.PowerProfile(m_profList[i].Voltage,
                                        m_profList[i].Current, false);
                                    m_Profs.Add(objPf);
                                }

                                DevPdCtrl.SetSourceCapabilities(m_Profs);
                            }
                            else
                            {
                                // A null PDO list marks the test Incomplete, but execution
                                // continues into the steps below.
                                testObj.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                                testObj.TestResultObject.UpdateTestDesc("DUT's Sink PDO's are not updated properly", -1);
                            }

                            // The object names and the result names do not follow the same order.
                            // objPDT_2 is result "_1" (index 1) and records the requested
                            // position. objPDT_1 is result "_2" (index 2) and records the
                            // zero-current message sequence. objPDT_3 is "_3" and records the
                            // drawn-power check.
                            PDTestResult objPDT_2 = new PDTestResult(testObj.DisplayName + "_1", 1);
                            PDTestResult objPDT_1 = new PDTestResult(testObj.DisplayName + "_2", 2);
                            PDTestResult objPDT_3 = new PDTestResult(testObj.DisplayName + "_3", 3);
                            if (ModuleHelper.IsVIFLoaded)
                            {
                                // If no component model is returned, the VIF count check is
                                // skipped silently and the result is left unchanged.
                                SelvaDex.VIFComponentModel objVif = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false);
                                if (objVif != null)
                                {
                                    Dictionary<int, VIFComplexType> dicComponents = objVif.SinkPDOs;
                                    int m_Count = 0;
                                    // Only VIF sink PDOs that have a supply type other than
                                    // Unconstrainted are counted. Entries with no supply type are
                                    // not counted. For example, Fixed, Variable and Unconstrainted
                                    // entries give a count of 2.
                                    foreach (KeyValuePair<int, VIFComplexType> kvp in dicComponents)
                                    {
                                        PowerSupplyType? m_type = (PowerSupplyType?)kvp.Value.GetVifElement(USB_PD_Module_C2_Enums.SINK_SUPPLY_TYPE);
                                        if (m_type != null)
                                        {
                                            if (m_type != PowerSupplyType.Unconstrainted) m_Count++;
                                        }
                                    }

                                    // A mismatch fails the whole test but does not stop it. For
                                    // example, a VIF count of 2 against 3 PDOs in
                                    // Sink_Capabilities is reported with both numbers in the
                                    // description.
                                    if (objPdMsg.PdoList.Count != m_Count)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                        testObj.TestResultObject.UpdateTestDesc("DUT's Sink PDO's are not matched  with VI-file, VI-File PDO's{" + m_Count.ToString() +
                                            "}, DUT's PDO's {" + objPdMsg.PdoList.Count.ToString() + "}", -1);
                                    }
                                }
                            }
                            else
                            {
                                // Without a VIF the test is marked NA, yet the request and power
                                // checks below still run and add their sub-results.
                                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                                testObj.TestResultObject.UpdateTestDesc("VIF file was not loaded.", -1);
                            }


                            #region first PDO config
                            //if more than one entry is avaialble then consider 
                            fwMsg = new FwMsgGrp();
                            // The configured group is rebuilt below from the captured PDOs. If the
                            // PDO list is empty, this empty group is what gets configured.
                            fwMsg.cfgType = FwMsgCfgType.BURST_MODE;
                            msgsIdx = objHelper.GetMsgCount(1);
                            // The expected request position, current, voltage and supply type
                            // passed to GetDUTRequestPacket are all set by the branches below.
                            // With zero PDOs they stay 0, 0, 0 and Fixed.
                            int m_ProfileIndexMeasured = 0;
                            double m_MxCurrentMeasure = 0;
                            double m_MxVoltageMeasure = 0;
                            PowerSupplyType m_supplytype = PowerSupplyType.Fixed;
                            PsTestSelection m_secPdo = null;
                            double m_tempVolt = 0;
                            // The loop keeps the last entry whose voltage is higher than the entry
                            // before it, because m_tempVolt holds the previous entry's voltage,
                            // not a running maximum. For voltages 5, 9, 15 it picks the 15 V
                            // entry. For 5, 20, 9 it picks the 20 V entry.
                            if (m_profList.Count > 1)
                            {
                                for (int i = 0; i < m_profList.Count; i++)
                                {
                                    if (m_profList[i].Voltage > m_tempVolt)
                                        m_secPdo = m_profList[i];
                                    m_tempVolt = m_profList[i].Voltage;
                                }
                                // The tester then advertises two profiles, a 5 V profile first and
                                // one built from m_secPdo second. That is why the expected request
                                // position is 2.
                                fwMsg = Configure_Sink_Trans_1(m_profList[0], m_secPdo);
                                m_ProfileIndexMeasured = 2;
                                m_MxVoltageMeasure = m_secPdo.Voltage;
                                // For a Variable PDO, the expected current value becomes voltage
                                // times current. For example, 9 V at 3 A gives 27.
                                if (m_secPdo.supplytype != PowerSupplyType.Variable)
                                    m_MxCurrentMeasure = m_secPdo.Current;
                                else
                                    m_MxCurrentMeasure = m_secPdo.Voltage * m_secPdo.Current;
                                m_supplytype = m_secPdo.supplytype;
                            }
                            else if (m_profList.Count == 1)
                            {
                                fwMsg = Configure_Sink_Trans_1(m_profList[0], null);

                                // With one PDO, the expected position is PsIndex plus one, so a
                                // PsIndex of 0 expects position 1. The supply type stays Fixed.
                                m_ProfileIndexMeasured = m_profList[0].PsIndex + 1;
                                m_MxVoltageMeasure = m_profList[0].Voltage;
                                m_MxCurrentMeasure = m_profList[0].Current;
                            }
                            DevPdCtrl.ConfigGroupMsgs(fwMsg, FwMsgGroupCategory.MSG_CNSTR_1);
                            DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.Enter_Charger_Test_Mode);
                            objHelper.WaitFor(fwMsg.GetTotalTime_TxRx() + 5000);
                            // The CC data wait follows the group's own wait, before the messages
                            // are refreshed and the request is searched.
                            WaitForCCData(10);
                            GetUpdatedMsgs(0);
                            PDMessage objMsg_SnkCap = null;
                            PDMessage objMsg_SrcReq = null;
                            PDMessage objPdMsg_Request = null;
                            // This returns the device's Request together with the related
                            // sink-capability and source messages. Its status reports whether the
                            // request matched the expected position, current, voltage and supply
                            // type.
                            rStatus = GetDUTRequestPacket(
                                    m_msgList, m_ProfileIndexMeasured, m_MxCurrentMeasure, m_MxVoltageMeasure, out objPdMsg_Request, out objMsg_SnkCap, out objMsg_SrcReq, 0, m_supplytype);
                            if (rStatus.Status)
                            {
                                objPDT_2.UpdateTestResult(TestResult.Passed);
                            }
                            else
                            {
                                //checking re-quested PDO with expected PDO
                                PDOElement objPDO = new PDOElement();
                                // If no Request was captured, the position check is skipped and
                                // the else branch reports rStatus's own result and error.
                                if (objPdMsg_Request != null)
                                    UsbPDHelper.TryGetPayloadMsgElement(
                                        objPdMsg_Request.PdoList, PDOEnum.RequestObjectPosition, out objPDO);
                                // A captured Request whose RequestObjectPosition differs from the
                                // expected position is reported as a plain failure, instead of
                                // using rStatus's result.
                                if (objPdMsg_Request != null && (long)(ulong)objPDO.ParamValue != m_ProfileIndexMeasured)
                                {
                                    objPDT_2.UpdateTestResult(TestResult.Failed);
                                    objPDT_2.UpdateTestDesc("DUT requested different PDO, please verify capture.", -1);
                                }
                                else
                                {
                                    objPDT_2.UpdateTestResult(rStatus.PDCtestRes);
                                    objPDT_2.UpdateTestDesc(rStatus.GetError(), -1);
                                }
                            }
                            testObj.TestResultObject.AddTest(objPDT_2);
                            #endregion first PDO config
                            #region Sink POst check
                            // The second pass advertises the same profile choice, but with its
                            // current or power zeroed through Is0AEnable.
                            msgsIdx = objHelper.GetMsgCount(1);
                            fwMsg = new FwMsgGrp();
                            fwMsg.cfgType = FwMsgCfgType.BURST_MODE;
                            // m_tempVolt is not reset, so the first comparison uses the last
                            // voltage from the first pass. For 5, 9, 15 the pick is again the 15 V
                            // entry.
                            if (m_profList.Count > 1)
                            {
                                for (int i = 0; i < m_profList.Count; i++)
                                {
                                    if (m_profList[i].Voltage > m_tempVolt)
                                        m_secPdo = m_profList[i];
                                    m_tempVolt = m_profList[i].Voltage;
                                }
                                fwMsg = Configure_Sink_Trans_1(m_profList[0], m_secPdo, true);
                            }
                            else if (m_profList.Count == 1)
                            {
                                fwMsg = Configure_Sink_Trans_1(m_profList[0], null, true);
                            }
                            DevPdCtrl.ConfigGroupMsgs(fwMsg, FwMsgGroupCategory.MSG_CNSTR_1);
                            DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.Enter_Charger_Test_Mode);
                            objHelper.WaitFor(fwMsg.GetTotalTime_TxRx() + 5000);
                            GetUpdatedMsgs(0);
                            // This checks that Source_Capabilities is followed by a Request, and
                            // records the outcome in objPDT_1.
                            ValidateMsgSeq objmsg2 = new ValidateMsgSeq(MsgType.Source_Capabilities, false, 0,
                                                                SOP_TYPE.SOP, loopCount: 0, MsgTypeSec.Test10Sec | MsgTypeSec.PD_Version);
                            ValidateMsgSeq objVMSReq2 = new ValidateMsgSeq(MsgType.Request, true, 0,
                                                                SOP_TYPE.SOP, loopCount: 0, MsgTypeSec.Test10Sec | MsgTypeSec.PD_Version);
                            if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(objPDT_1, m_msgList, objmsg2, objVMSReq2))
                            {
                                PDOElement objPDO = null;
                                // Source_Capabilities is located from index 0. Its MsgInd is then
                                // the starting point for the PS_RDY search below.
                                PDMessage objMsg_Src = objHelper.objHelper.Get_PDMessage(m_msgList, objmsg2, SOP_TYPE.SOP, null, 0);
                                UsbPDHelper.TryGetPayloadMsgElement(objMsg_Src.PdoList, PDOEnum.Voltage, out objPDO);

                                // The descriptors are reassigned to check the next step, a Request
                                // followed by PS_RDY, before the drawn power is measured.
                                objmsg2 = new ValidateMsgSeq(MsgType.Request, true, 0,
                                                                    SOP_TYPE.SOP, loopCount: 0, MsgTypeSec.Test10Sec | MsgTypeSec.PD_Version);
                                objVMSReq2 = new ValidateMsgSeq(MsgType.PS_RDY, true, 0,
                                                                    SOP_TYPE.SOP, loopCount: 0, MsgTypeSec.Test10Sec | MsgTypeSec.PD_Version);
                                ValidateMsgSeq objmsg3 = new ValidateMsgSeq(MsgType.PS_RDY, true, 0,
                                                                   SOP_TYPE.SOP, loopCount: 0, MsgTypeSec.Test10Sec | MsgTypeSec.PD_Version);
                                // This PS_RDY message supplies the timestamp for the current
                                // average. When it is null, dAvg stays 0.
                                PDMessage objMsg_2 = objHelper.objHelper.Get_PDMessage(m_msgList, objmsg3, SOP_TYPE.SOP, null, objMsg_Src.MsgInd);
                                double dMin = 0;
                                double dHigh = 0;
                                double dAvg = 0;
                                //Testing for 0 mA
                                if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(objPDT_1, m_msgList, objmsg2, objVMSReq2))
                                {
                                    // The same 50-sample filter is run again after PS_RDY. The
                                    // source-voltage entry is compared with the pre-contract
                                    // baseline.
                                    m_liAvgData = objHelper.MovingAvgFilter_withoutABS(m_Channel, 50);
                                    double m_curr = 0;
                                    for (int i = 0; i < m_liAvgData.Count; i++)
                                    {
                                        if (m_liAvgData[i].m_Channel == LSADC_Channel.AVBUS_PROT_PWR_SRC_VOLTAGE)
                                            m_curr = m_liAvgData[i].dValue;
                                    }
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEVICE, "POWER_SOURCE_POW_SNK_TRANS_C_CP- > VbuspsRDY (MAvgF) :  " + m_curr.ToString("#0.########"), DebLogIdentifier.Product);

                                    // Subtracting the baseline taken before the contract from the
                                    // reading after PS_RDY gives the compensated value on this
                                    // channel, less a fixed 0.010 offset. A negative result is
                                    // clamped to zero. For example, a reading of 0.050 and a
                                    // baseline of 0.020 give 0.050 - 0.020 - 0.010 = 0.020. A
                                    // reading at or below the baseline gives 0.
                                    if (m_curr > m_CompValue)
                                    {
                                        double m_diff = m_curr - m_CompValue - 0.010;
                                        if (m_diff > 0)
                                        {
                                            m_curr = m_diff;
                                        }
                                        else
                                            m_curr = 0;
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEVICE, "POWER_SOURCE_POW_SNK_TRANS_C_CP- > before PDC Value :  " + m_CompValue.ToString("#0.########"), DebLogIdentifier.Product);
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEVICE, "POWER_SOURCE_POW_SNK_TRANS_C_CP- > temp Value :  " + m_diff.ToString("#0.########"), DebLogIdentifier.Product);
                                    }
                                    else
                                    {
                                        m_curr = 0;
                                    }
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEVICE, "POWER_SOURCE_POW_SNK_TRANS_C_CP- > after PS RDy Value :  " + m_curr.ToString("#0.########"), DebLogIdentifier.Product);

                                    // The average of the source-current channel starts 0.01 after
                                    // PS_RDY's stop time, with 0.01 passed as the next argument.
                                    // dMin and dHigh are returned but not used.
                                    if (objMsg_2 != null)
                                        dAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppFrameWork.LSADC_Channel.AVBUS_PROT_PWR_SRC_CURRENT, objMsg_2.dStopTime + 0.01, 0.01, out dMin, out dHigh, true);
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEVICE, "POWER_SOURCE_POW_SNK_TRANS_C_CP- > voltage :  " + dAvg.ToString("#0.########"), DebLogIdentifier.Product);

                                    // This product is compared against 25/1000 and 100/1000. For
                                    // example, dAvg 0.5 and m_curr 0.02 give 0.01, which passes.
                                    // dAvg 2 and m_curr 0.03 give 0.06, which is a marginal
                                    // failure. Any value of 0.1 or more is a full failure.
                                    double m_testMax = dAvg * m_curr;
                                    if (m_testMax <= 25.0 / 1000.0)
                                    {
                                        objPDT_3.UpdateTestResult(TestResult.Passed);
                                    }
                                    else if (m_testMax > 25.0 / 1000.0 && m_testMax < 100 / 1000.0)
                                    {
                                        objPDT_3.UpdateTestResult(TestResult.Failed);
                                        objPDT_3.UpdateTestDesc("Marginal failure observed in power measurement. please verify power with external equipment", -1);
                                    }
                                    else
                                    {
                                        objPDT_3.UpdateTestResult(TestResult.Failed);
                                        // The value is multiplied by 1000 and reported in mW,
                                        // along with the PS_RDY-based timestamp and the 25 mW
                                        // limit.
                                        objPDT_3.UpdateTestDesc("DUT Request 0mA and Drawn current " + (dAvg * m_curr * 1000).ToString("0#.####") +
                                            String.Format("mW at timestamp {0}. Limit [ <= 25mW]", objMsg_2.dStopTime + 0.01), -1);
                                    }
                                    // objPDT_3 is added only when the Request to PS_RDY sequence
                                    // was validated. Otherwise the power check leaves no
                                    // sub-result.
                                    testObj.TestResultObject.AddTest(objPDT_3);
                                }
                            }
                            #endregion Sink Post Check
                            // objPDT_1 is added whether or not either sequence validation passed.
                            // Its outcome was written by ValidatePDmsg_VDMmsgSeq.
                            testObj.TestResultObject.AddTest(objPDT_1);
                        }
                        else
                        {
                            // This branch is reached only when no Sink_Capabilities message was
                            // found after the Ping.
                            testObj.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                            testObj.TestResultObject.UpdateTestDesc("Could not find expected messages, verify protocol capture and re-run if required.", -1);
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(rStatus.PDCtestRes);
                        testObj.TestResultObject.UpdateTestDesc(rStatus.GetError(), -1);
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    testObj.TestResultObject.UpdateTestDesc("Test is not applicable for " + DUTType.DeclaredName() + " DUT's", -1);
                }
            }
            catch (Exception ex)
            {
                // Only the inner exception is logged. After the catch, execution still reaches
                // Stop_Service.
                sTest = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Product, "PD2_CTS_Factory_C1-> POWER_SOURCE_POW_SNK_TRANS_C_CP()" + ex.InnerException, DebLogIdentifier.Product);
            }

            // Stop_Service runs on every path, including after an exception and on the NA path
            // where Start_Service was never called.
            objHelper.Stop_Service(testObj.DisplayName, true, testObj);
            return sTest;
        }
        #endregion C2_CTS_Codes_2.5.1_SourceLoad
        #region Functionality
        /// <summary>
        /// Builds the message group that configures the tester's source capabilities
        /// </summary>
        /// <param name="PDO1">First PDO</param>
        /// <param name="PDO2">Second PDO, may be null</param>
        /// <returns></returns>
        private FwMsgGrp Configure_Sink_Trans_1(PsTestSelection PDO1, PsTestSelection PDO2, bool Is0AEnable = false)
        {
            // The group holds four burst messages in a fixed order: the default PDO setting, FRS
            // sink disable, the source capabilities, and FRS sink enable. On an exception, an
            // empty group is returned instead.
            FwMsgGrp fwMsg = new FwMsgGrp();
            fwMsg.cfgType = FwMsgCfgType.BURST_MODE;
            try
            {
                // Tester communication stays disabled while the buffers are built. It is turned
                // back on in the catch and again before returning, so both paths leave it enabled.
                DevPdCtrl.IsTesterCommEn = false;
                FwMsgCfg fwMsgCfg = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                // Each configuration call fills m_databuffer_PDC, and the copy that follows
                // captures that content. Every call must be paired with its copy before the next
                // call overwrites the buffer.
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.Default_PDO_Setting);
                fwMsgCfg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                fwMsg.msgList.Add(fwMsgCfg); //Power Source Configuration

                fwMsgCfg = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.FRS_Sink_Disable);
                fwMsgCfg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                fwMsg.msgList.Add(fwMsgCfg);//FRS Sink disable

                #region Power_Source_Capabilities_PDOs
                // Only one of the two branches below adds this message, carrying the buffer left
                // by SetSourceCapabilities.
                fwMsgCfg = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                double vMaxCurr = PDO1.Voltage;
                double dLoad = -1;
                double dpower = 0;
                double m_Cur = 0;
                PowerProfile objPwr = null;
                PowerProfile objPwr1 = null;
                List<PowerProfile> m_profiles = new List<PowerProfile>();
                // With a second PDO, two profiles are advertised: a 5 V profile with zero second
                // argument, followed by one derived from PDO2. Any supply type other than Fixed,
                // Variable or PPS keeps both placeholder profiles built as (5, 0.1, true).
                if (PDO2 != null)
                {
                    objPwr = new PowerProfile(5, 0.1, true);
                    objPwr1 = new PowerProfile(5, 0.1, true);
                    dpower = 0;
                    if (PDO2.supplytype == PowerSupplyType.Fixed)
                    {
                        dLoad = PDO2.Voltage;
                        m_Cur = PDO2.Current;
                        if (Is0AEnable)
                            m_Cur = 0;
                        // For a Fixed PDO2, the second profile uses PDO2's voltage and its
                        // current, or 0 when Is0AEnable is set. For example, 9 V at 3 A becomes 9
                        // V at 0 A on the zero-current pass.
                        objPwr = new PowerProfile(5, dpower, false);
                        objPwr1 = new PowerProfile(dLoad, m_Cur, false);
                    }
                    else if (PDO2.supplytype == PowerSupplyType.Variable)
                    {
                        objPwr = new PowerProfile(5, dpower, false);
                        objPwr1 = new PowerProfile(5, 0.1, true);
                        objPwr1.Voltage = PDO2.Voltage;
                        objPwr1.MinVoltage = PDO2.MinVoltage;
                        // For a Variable PDO2, the second profile carries voltage times current as
                        // dpower. For example, 9 V at 2 A gives 18, or 0 when Is0AEnable is set.
                        objPwr1.dpower = PDO2.Voltage * PDO2.Current;
                        if (Is0AEnable)
                            objPwr1.dpower = 0;
                    }
                    else if (PDO2.supplytype == PowerSupplyType.PPS)
                    {
                        objPwr = new PowerProfile(5, dpower, false);
                        objPwr1 = new PowerProfile(5, 0.1, true);
                        objPwr1.Voltage = PDO2.Voltage;
                        objPwr1.MinVoltage = PDO2.MinVoltage;
                        // For a PPS PDO2, the voltage, minimum voltage and current are copied.
                        // Only the current is zeroed when Is0AEnable is set.
                        objPwr1.Current = PDO2.Current;
                        if (Is0AEnable)
                            objPwr1.Current = 0;
                    }
                    m_profiles.Add(objPwr);
                    m_profiles.Add(objPwr1);
                    DevPdCtrl.SetSourceCapabilities(m_profiles);// PDO Configurations updating
                    fwMsgCfg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                    fwMsg.msgList.Add(fwMsgCfg);
                }
                else
                {
                    // With no second PDO, a single 5 V profile is advertised whatever PDO1's
                    // voltage is. Its second argument is PDO1's current, or 0 when Is0AEnable is
                    // set.
                    dpower = PDO1.Current;
                    if (Is0AEnable)
                        dpower = 0;
                    objPwr = new PowerProfile(5, dpower, false);
                    m_profiles.Add(objPwr);
                    DevPdCtrl.SetSourceCapabilities(m_profiles);// PDO Configurations updating
                    fwMsgCfg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                    fwMsg.msgList.Add(fwMsgCfg);
                }
                #endregion Power_Source_Capabilities_PDOs
                fwMsgCfg = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.FRS_Sink_Enable);
                fwMsgCfg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                fwMsg.msgList.Add(fwMsgCfg); //FRS Sink enable
            }
            catch (Exception ex)
            {
                // After a failure the caller receives an empty burst group and still configures
                // it, so no PD messages from this method are sent.
                DevPdCtrl.IsTesterCommEn = true;
                fwMsg = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Product, "ComplianceTest : Configure_Sink_Trans_1() -> ", ex);
            }
            DevPdCtrl.IsTesterCommEn = true;
            return fwMsg;
        }

        /// <summary>
        /// This builds a group with two burst messages: the source capabilities derived from PDO1
        /// and PDO2, as in Configure_Sink_Trans_1, then the provider-consumer configuration. No
        /// default PDO or FRS messages are added. Tester communication is disabled while the group
        /// is built and re-enabled on both the normal and the exception path.
        /// </summary>
        private FwMsgGrp Configure_Sink_Trans_Prov_Cons(PsTestSelection PDO1, PsTestSelection PDO2, bool Is0AEnable = false)
        {
            FwMsgGrp fwMsg = new FwMsgGrp();
            fwMsg.cfgType = FwMsgCfgType.BURST_MODE;
            try
            {
                DevPdCtrl.IsTesterCommEn = false;
                FwMsgCfg fwMsgCfg = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                #region Power_Source_Capabilities_PDOs
                double vMaxCurr = PDO1.Voltage;
                double dLoad = -1;
                double dpower = 0;
                double m_Cur = 0;
                PowerProfile objPwr = null;
                PowerProfile objPwr1 = null;
                List<PowerProfile> m_profiles = new List<PowerProfile>();
                if (PDO2 != null)
                {
                    objPwr = new PowerProfile(5, 0.1, true);
                    objPwr1 = new PowerProfile(5, 0.1, true);
                    dpower = 0;
                    if (PDO2.supplytype == PowerSupplyType.Fixed)
                    {
                        dLoad = PDO2.Voltage;
                        m_Cur = PDO2.Current;
                        if (Is0AEnable)
                            m_Cur = 0;
                        objPwr = new PowerProfile(5, dpower, false);
                        objPwr1 = new PowerProfile(dLoad, m_Cur, false);
                    }
                    else if (PDO2.supplytype == PowerSupplyType.Variable)
                    {
                        objPwr = new PowerProfile(5, dpower, false);
                        objPwr1 = new PowerProfile(5, 0.1, true);
                        objPwr1.Voltage = PDO2.Voltage;
                        objPwr1.MinVoltage = PDO2.MinVoltage;
                        objPwr1.dpower = PDO2.Voltage * PDO2.Current;
                        if (Is0AEnable)
                            objPwr1.dpower = 0;
                    }
                    else if (PDO2.supplytype == PowerSupplyType.PPS)
                    {
                        objPwr = new PowerProfile(5, dpower, false);
                        objPwr1 = new PowerProfile(5, 0.1, true);
                        objPwr1.Voltage = PDO2.Voltage;
                        objPwr1.MinVoltage = PDO2.MinVoltage;
                        objPwr1.Current = PDO2.Current;
                        if (Is0AEnable)
                            objPwr1.Current = 0;
                    }
                    m_profiles.Add(objPwr);
                    m_profiles.Add(objPwr1);
                    DevPdCtrl.SetSourceCapabilities(m_profiles);// PDO Configurations updating
                    fwMsgCfg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                    fwMsg.msgList.Add(fwMsgCfg);
                }
                else
                {
                    dpower = PDO1.Current;
                    if (Is0AEnable)
                        dpower = 0;
                    objPwr = new PowerProfile(5, dpower, false);
                    m_profiles.Add(objPwr);
                    DevPdCtrl.SetSourceCapabilities(m_profiles);// PDO Configurations updating
                    // Only the single-PDO message gets explicit 100 transmit and receive timers.
                    // The two-profile message keeps the defaults set by FwMsgCfg's constructor.
                    fwMsgCfg.TxTimer = 100;
                    fwMsgCfg.RxExpTimer = 100;
                    fwMsgCfg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                    fwMsg.msgList.Add(fwMsgCfg);
                }
                #endregion Power_Source_Capabilities_PDOs
                #region Is_Provider_Consumer
                fwMsgCfg = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                // The provider-consumer configuration is captured last, with a 4000 transmit timer
                // and a 2000 expected-receive timer, so it follows the capabilities message in the
                // burst.
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.Compliance_CTS_PD2_Provider_Consumer_TC_2_5_1);
                fwMsgCfg.TxTimer = 4000;
                fwMsgCfg.RxExpTimer = 2000;
                fwMsgCfg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                fwMsg.msgList.Add(fwMsgCfg);
                #endregion Is_Provider_Consumer
            }
            catch (Exception ex)
            {
                // As in Configure_Sink_Trans_1, a failure returns an empty burst group with tester
                // communication re-enabled.
                DevPdCtrl.IsTesterCommEn = true;
                fwMsg = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Product, "ComplianceTest : Configure_Sink_Trans_1() -> ", ex);
            }
            DevPdCtrl.IsTesterCommEn = true;
            return fwMsg;
        }


        #endregion
    }

}
