/*
 * Runs a QC 4.0 hard reset timing check on each PDO a source advertises. For each PDO, it sends a
 * raw Request through ObjCommonConfi.objTester and confirms that the tester's Request was
 * captured. It then finds the hard reset that follows an Accept from that point and measures three
 * VIN intervals on ADC data: the start of the drop, the fall toward zero, and the return. After
 * that, it looks for a Source_Capabilities message that follows the hard reset. Each PDO gets a
 * child result. DR swap, which is disabled before each request, is re-enabled after the try/catch
 * along with the load and output resets.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace USB_PDModule.QCTestCases
{
    class QC4_TID_14_Hard_reset_test : TestCase
    {
        QC_PPS_Helper PpsHelper = null;
        Rev3Helper objHelper = null;
        QC4_0_Factory ObjQC4 = null;
        /// <summary>
        /// ObjQC4 depends on ObjCommonConfi, which base(...) stores, so it is created after the
        /// base constructor.
        /// </summary>
        public QC4_TID_14_Hard_reset_test(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi) : base(objTestCaseDetails, objCommonConfi)
        {
            PpsHelper = new QC_PPS_Helper();
            objHelper = new Rev3Helper();
            ObjQC4 = new QC4_0_Factory(ObjCommonConfi);
        }

        /// <summary>
        /// Has no setup of its own and always reports success.
        /// </summary>
        public override bool Configure()
        {
            bool ret = true;
            try
            {
                ret = true;
            }
            catch (Exception e)
            {
                ret = false;
                ObjQC4.ExceptionHandle(e.Message, ObjTestCaseDetails, AppFrameWork.MethodCategory.Configure);
            }

            return ret;
        }

        /// <summary>
        /// Always returns ObjTestCaseDetails.TestResultObject, with one child per PDO when the
        /// contract and PDO list are available.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            bool ret = false;
            try
            {
                // Uses the same contract arguments as the voltage-and-current test, except that
                // the sixth argument is true here.
                TestCaseHelper.ReturnStatus stat = ObjCommonConfi.SimulatePDContract(SelvaDex.ControllerConfigEnum.DEV_LST_CONSUMER, SelvaDex.RpValue.ValidPDOOnly, null,
                    new Configure_PDC(SelvaDex.MsgType.NONE), ObjTestCaseDetails.DisplayName, true,
                    new List<AppFrameWork.LSADC_Channel>() { AppFrameWork.LSADC_Channel.VBUS, AppFrameWork.LSADC_Channel.VIN },
                    true, 2, 8, false, false, true, false, false, true, true);
                if (stat.Status)
                {
                    // The PDO list comes from the source capabilities in the captured traffic.
                    // Every entry is tested, both fixed PDOs and APDOs.
                    List<TestCaseHelper.PsTestSelection> PDOList = objHelper.GetPDOList_SrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg);
                    TestCaseHelper.PDTestResult child = null;

                    if (PDOList.Count > 0)
                    {
                        for (int i = 0; i < PDOList.Count; i++)
                        {
                            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.CommConfiDebugger, string.Format("Iteration : {0}", i));

                            child = new TestCaseHelper.PDTestResult(ObjTestCaseDetails.DisplayName + "_" + (i + 1), (i + 1));

                            // Before each request, DR swap is disabled and Discover Identity is
                            // enabled, followed by a 1.5 s wait. DR swap stays disabled until the
                            // cleanup after the try/catch.
                            ObjCommonConfi.objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.DRSWAP_DISABLE);
                            ObjCommonConfi.objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.DISCOVER_ID_EN);
                            ObjCommonConfi.WaitFor(1500);

                            double reqVolValue = 0, reqCurrValue = 0; int reqPdoIndex = 0;

                            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.CommConfiDebugger, string.Format("Before Request Packet Count :{0}", ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count));

                            if (PDOList[i].supplytype != SelvaDex.PowerSupplyType.ProgrammablePowerSuppply) // Non-APDO
                            {
                                reqPdoIndex = PDOList[i].PsIndex + 1;
                                // Fixed PDOs keep a voltage of 0 for the sequence check and pass
                                // the full PDO current into both value slots of the request.
                                reqVolValue = 0;
                                reqCurrValue = PDOList[i].Current;
                                ObjCommonConfi.objTester.RequestPacketSetting(BeltaRex.USbRegCode.PD_PROT_PD_TX_HDR_RSPT_RX_HDR, (uint)reqPdoIndex,
                                    reqCurrValue, reqCurrValue, false, false, true, false, BeltaRex.Request_Cfg_Type.RawPkt);
                                ObjCommonConfi.objTester.RequestPacketSetting(BeltaRex.USbRegCode.PD_PROT_PD_TX_HDR_RSPT_RX_HDR_RETRY_COUNTER, (uint)reqPdoIndex,
                                    reqCurrValue, reqCurrValue, false, false, true, false, BeltaRex.Request_Cfg_Type.RawPkt);
                                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Crucial, string.Format("ReqPdoIndex {0} ReqVolt {1} ReqCurr {2}", reqPdoIndex, reqVolValue, reqCurrValue));
                            }
                            else // APDO
                            {
                                // thrownAlert is true when any SPR PPS APDO appears in the list,
                                // not only when the entry being tested is one.
                                var programmableSupply = PDOList.Find(x => x.supplytype == SelvaDex.PowerSupplyType.ProgrammablePowerSuppply && x.ppsSupplytype == SelvaDex.ProgrammablePowerSupplyType.SPRProgrammablePowerSupply);
                                bool thrownAlert = programmableSupply == null ? false : true;

                                reqPdoIndex = PDOList[i].PsIndex + 1;
                                // APDOs are requested at the PDO's Voltage value with the full PDO
                                // current.
                                reqVolValue = PDOList[i].Voltage;
                                reqCurrValue = PDOList[i].Current;
                                ObjCommonConfi.objTester.RequestPacketSetting_PPS(BeltaRex.USbRegCode.PD_PROT_PD_TX_HDR_RSPT_RX_HDR, (uint)reqPdoIndex,
                                    reqVolValue, reqCurrValue, false, true, BeltaRex.Request_Cfg_Type.RawPkt, true, 1, false, thrownAlert);
                                ObjCommonConfi.objTester.RequestPacketSetting_PPS(BeltaRex.USbRegCode.PD_PROT_PD_TX_HDR_RSPT_RX_HDR_RETRY_COUNTER, (uint)reqPdoIndex,
                                    reqVolValue, reqCurrValue, false, true, BeltaRex.Request_Cfg_Type.RawPkt, true, 1, false, thrownAlert);
                                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Crucial, string.Format("ReqPdoIndex {0} ReqVolt {1} ReqCurr {2}", reqPdoIndex, reqVolValue, reqCurrValue));
                            }
                            // Waits 2 s so the request exchange and any hard reset are captured
                            // before the sequence is read.
                            ObjCommonConfi.WaitFor(2000);
                            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.CommConfiDebugger, string.Format("After Request Packet Count :{0}", ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count));

                            SelvaDex.PDMessage actMessage = null, expectMsg = null, resMessage = null;
                            // stat is reused, but only actMessage decides the branch. A null
                            // message and a non-REQUEST message both end as Incomplete.
                            stat = PpsHelper.GetRequestPacketSequence(reqPdoIndex, reqCurrValue, reqVolValue, out actMessage, out expectMsg, out resMessage);
                            if (actMessage == null)
                            {
                                child.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                                child.UpdateTestDesc("Tester Failed to inititate request message PDO Index #" + (PDOList[i].PsIndex + 1));
                            }
                            else
                            {
                                if (actMessage.msgType == SelvaDex.MsgType.REQUEST)
                                {
                                    ValidateMsgSeq ms2 = new ValidateMsgSeq(SelvaDex.MsgType.ACCEPT, false, 0, SelvaDex.SOP_TYPE.SOP_PKT, 0, SelvaDex.MsgTypeSec.PORTCOM_PCI_MSG);
                                    ValidateMsgSeq ms1 = new ValidateMsgSeq(SelvaDex.MsgType.HARDRESET, false, 0, SelvaDex.SOP_TYPE.HARD_RESET, 0, SelvaDex.MsgTypeSec.PORTCOM_PCI_MSG);

                                    // Searches from the request's message index for a hard reset,
                                    // using the Accept and HardReset patterns in ms2 and ms1.
                                    SelvaDex.PDMessage hrMsg = objHelper.Get_PDMessage(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, ms1, SelvaDex.SOP_TYPE.HARD_RESET, ms2, actMessage.MsgInd);
                                    if (hrMsg != null)
                                    {
                                        double timeIndex = 0.0;
                                        // CheckIfADCDataRead is called with the hard reset start
                                        // plus 0.5 s ahead of the VIN searches.
                                        AppFrameWork.FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(hrMsg.dStartTime + 0.5);
                                        timeIndex = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppFrameWork.LSADC_Channel.VIN, hrMsg.dStopTime, 0.01);

                                        // Finds the tick where VIN crosses 4.75 after the hard
                                        // reset starts. The tick difference from the hard reset's
                                        // stop tick is converted to seconds, so 0.030 s passes and
                                        // 0.015 s fails the 0.022 s minimum.
                                        long hardRestClkPos = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)AppFrameWork.LSADC_Channel.VIN, hrMsg.dStartTime, 0.0, 4.75, false);
                                        timeIndex = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(hardRestClkPos - hrMsg.StopTickIndex);
                                        child.MapPacketDetails((hardRestClkPos - hrMsg.StopTickIndex), child);
                                        if (timeIndex < 0.022)
                                        {
                                            child.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            child.UpdateTestDesc("DUT's Vbus removed at" + timeIndex + "s, Limit[25ms~35ms].");
                                        }
                                        else
                                        {
                                            child.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                        }

                                        AppFrameWork.FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(hrMsg.dStartTime + 0.5);
                                        // Second interval: from the hard reset's stop tick to VIN
                                        // reaching 0.8. Anything above 0.72 s fails.
                                        long hardRestClkZeroPos = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)AppFrameWork.LSADC_Channel.VIN, hrMsg.dStartTime, 0.0, 0.8, false);
                                        timeIndex = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(hardRestClkZeroPos - hrMsg.StopTickIndex);
                                        child.MapPacketDetails((hardRestClkZeroPos - hrMsg.StopTickIndex), child);
                                        if (timeIndex > (0.660 + 0.06) /*0.72*/)
                                        {
                                            child.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            child.UpdateTestDesc("DUT's Vbus to Vsafe0V at" + timeIndex + "s, Limit[<650mS].");
                                        }
                                        else
                                        {
                                            child.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                        }


                                        AppFrameWork.FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(hrMsg.dStopTime + 2.000);
                                        AppFrameWork.FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(hardRestClkZeroPos) + 0.5);
                                        // Third interval: from the 0.8 crossing tick to VIN rising
                                        // back past 4.75, where the final true flag selects the
                                        // rising search. For example, 0.5 s fails the 0.660 s
                                        // minimum.
                                        long hardRestClk5VPos = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)AppFrameWork.LSADC_Channel.VIN, hardRestClkZeroPos, 0, 4.75, true);
                                        timeIndex = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(hardRestClk5VPos - hardRestClkZeroPos);
                                        // Each of the three tick differences is also attached to
                                        // the child through MapPacketDetails.
                                        child.MapPacketDetails((hardRestClk5VPos - hardRestClkZeroPos), child);
                                        if (timeIndex < 0.660)
                                        {
                                            child.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            child.UpdateTestDesc("DUT's Vbus from Vsafe0V to Vsafe5V at" + timeIndex + "s, Limit[>660mS~1s].");
                                        }
                                        else
                                        {
                                            child.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                        }

                                        ms2 = new ValidateMsgSeq(SelvaDex.MsgType.HARDRESET, false, 0, SelvaDex.SOP_TYPE.HARD_RESET, 0, SelvaDex.MsgTypeSec.PORTCOM_PCI_MSG);
                                        ms1 = new ValidateMsgSeq(SelvaDex.MsgType.SRC_CAP, false, 0, SelvaDex.SOP_TYPE.SOP_PKT, 0, SelvaDex.MsgTypeSec.PORTCOM_PCI_MSG);

                                        // Looks for the Source_Capabilities that follow the hard
                                        // reset, searching from the request's message index. A missing
                                        // one fails the PDO.
                                        var srcCapsPkt = objHelper.Get_PDMessage(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, ms1, SelvaDex.SOP_TYPE.SOP_PKT, ms2, actMessage.MsgInd);
                                        if (srcCapsPkt != null)
                                            timeIndex = srcCapsPkt.dStartTime - hardRestClk5VPos;
                                        else
                                        {
                                            child.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            child.UpdateTestDesc("Dut Failed to inititate Source capabilitties message.");
                                        }
                                    }
                                    else
                                    {
                                        child.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        child.UpdateTestDesc("Dut Failed to inititate hardReset message.");
                                    }
                                }
                                else
                                {
                                    child.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                                    child.UpdateTestDesc("Tester Failed to inititate request message PDO Index #" + (PDOList[i].PsIndex + 1));
                                }
                            }

                            // The child is added on every branch, including the Incomplete and
                            // Fail branches.
                            ObjTestCaseDetails.TestResultObject.AddTest(child);
                        }

                    }
                    else // PDOs count
                    {
                        // An empty PDO list marks the whole test Incomplete with no child results.
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Could not find expected PDOs, verify protcol capture and re-run if required.");
                    }
                }
                else
                    ObjQC4.UpdateQCPDC_Fail(TestCaseHelper.ComplianceTestEnum.QC40_HARD_RESET, stat);
            }
            catch (Exception e)
            {
                ret = false;
                ObjQC4.ExceptionHandle(e.Message, ObjTestCaseDetails, AppFrameWork.MethodCategory.Validate);
            }

            // Runs after normal completion or a caught exception. It resets the load and output,
            // then re-enables the DR swap that each iteration disabled.
            ObjCommonConfi.objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.ELOAD_RESET);
            ObjCommonConfi.objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.VOUT_RESET);
            ObjCommonConfi.objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.DRSWAP_ENABLE);
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
