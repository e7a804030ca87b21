/*
 * Runs USB PD physical-layer compliance checks and a sink power rule check, working through
 * ModuleHelper.TestCaseList, the DevPdCtrl controller and the objHelper tester helper.
 * ExePhy_LayertestCases first runs the BMC_PHY_TX_EYE and BMC_PHY_TX_BIT checks together on one
 * captured BIST carrier. It then goes through the selected cases in list order and dispatches the
 * BMC_PHY_RX_BUSIDL, BMC_PHY_RX_INT_REJ, BMC_PHY_TERM and BMC_PHY_MSG tests. The bus-idle test
 * runs three sub-tests in a fixed order: no noise, forward noise, then differential noise with an
 * HSADC capture. The validators further down grade those sub-tests. Results are written to each
 * case's TestResultObject, and most methods catch and log exceptions instead of throwing them.
 */
using System;
using AppFrameWork;
using System.Windows.Forms;
using System.Collections.Generic;
using SelvaDex;
using System.Threading;
using BeltaRex;
using System.Linq;
using TestCaseHelper;


namespace USB_PDModule
{
    public partial class PD2_CTS_Factory_C2
    {
        #region Execute PD3.1 Series
        /// <summary>
        /// Checks each sink PDO the DUT reported against the sink capability value read from the
        /// VIF. The capability is taken only when TryGetVIFElementStatus_New reports success. If it
        /// is zero, negative or unavailable, no result is recorded at all. An empty PDO list gives
        /// SKIP. Otherwise every PDO writes PASS or FAIL to the same TestResultObject, one update
        /// per PDO, in list order.
        /// </summary>
        public void Execute_PowerRuleSinkTest(TestCaseDetails testInfo, List<PsTestSelection> PDOlist)
        {
            try
            {
                double dSnkcapbility = 0;
                VIFElementClass vifsnkele = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_SNK_CAPABILITY);
                bool bnyway = ModuleHelper.TryGetVIFElementStatus_New(vifsnkele, testInfo.TestResultObject, USB_PD_Module_C2_Enums.VIF_SNK_CAPABILITY, true);
                if(bnyway) dSnkcapbility = vifsnkele.DecodedVal;
                if (dSnkcapbility > 0)
                {
                    #region Test
                    if (PDOlist.Count > 0)
                    {
                        for (int i = 0; i < PDOlist.Count; i++)
                        {
                            PsTestSelection PdContract = PDOlist[i];
                            double iReqPower = 0;
                            // Both branches compute the same product, so the supply type does not
                            // change the compared power.
                            if (PdContract.supplytype == PowerSupplyType.kPower_Fixed)
                            {
                                iReqPower = PdContract.Voltage * PdContract.Current;
                            }
                            else
                            {
                                iReqPower = PdContract.Voltage * PdContract.Current;
                            }
                            // Cuts the product to three decimals by truncating toward zero, not by
                            // rounding. For example, Voltage 5 and Current 3.0001 give 15.0005,
                            // which becomes 15000 and then 15.0. Against a capability of 15 that
                            // PDO passes, so an excess smaller than 0.001 is not counted.
                            int iPower = (int)(iReqPower * 1000);
                            iReqPower = iPower / 1000.0;
                            // Equal power passes; only a value strictly above the capability
                            // fails.
                            if (iReqPower <= dSnkcapbility)
                            {
                                testInfo.TestResultObject.UpdateTestResult(TestResult.PASS);
                            }
                            else if (iReqPower > dSnkcapbility)
                            {
                                testInfo.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                testInfo.TestResultObject.UpdateTestDesc("DUT sent sink power profile higher than the provided sink power");
                            }
                        }//for (int i = 0; i < PDOlist.Count; i++)
                    }
                    else
                    {
                        testInfo.TestResultObject.UpdateTestResult(TestResult.SKIP);
                        testInfo.TestResultObject.UpdateTestDesc("Could not capture DUT Sink Capabilities. Try Get_Capabilities and re-run the test");
                    }//if (PDOlist.Count > 0)

                    #endregion //Test
                }//if(dSnkcapbility > 0)
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.kDebug, "ComplianceTest : Execute_PowerRuleSinkTest() -> ", ex);
            }
        }
        #endregion //Execute PD3.1 Series

        /// <summary>
        /// Runs the transmit BIST checks first, then every selected receive and PHY case in list
        /// order. Each dispatched case is wrapped in DebugLogging calls, with true at the start and
        /// false at the end. A user stop is checked after the BIST run and again before each
        /// selected case, and it returns false at once. The finally block clears the report's noise
        /// group index on every exit, including those early returns.
        /// </summary>
        public bool ExePhy_LayertestCases()
        {
            bool bRetVal = false;
            try
            {
                // The switch below has no branch for BMC_PHY_TX_EYE or BMC_PHY_TX_BIT, so this
                // call is the only place those two cases run.
                Exe_BMC_PHY_TX_Testcases();
                objHelper.WaitFor(100);
                if (objHelper.IsuserStopped()) return false;
                for (int iCount = 0; iCount < ModuleHelper.TestCaseList.Count; iCount++)
                {
                    TestCaseDetails testObj = ModuleHelper.TestCaseList[iCount];
                    if (testObj.IsSelected)
                    {
                        if (objHelper.IsuserStopped()) return false;
                        switch (testObj.TestCaseEnum)
                        {
                            case ComplianceTestEnum.BMC_PHY_RX_BUSIDL:
                                objHelper.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj,false);
                                Phy_RX_BMC_PHY_RX_BUSIDL(testObj);
                                objHelper.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj, false);
                                break;
                            case ComplianceTestEnum.BMC_PHY_RX_INT_REJ:
                                objHelper.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj, false);
                                // Only this case resets the controller to its default state,
                                // without a power cycle, and then waits one second before the test
                                // starts.
                                DevPdCtrl.Reset_Controller_DefaultState_WithoutPowerCycle();
                                objHelper.WaitFor(1000);
                                Phy_RX_BMC_PHY_RX_INT_REJ(testObj);
                                objHelper.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj, false);
                                break;
                            case ComplianceTestEnum.BMC_PHY_TERM:
                                objHelper.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj, false);
                                PHYTest_PT_13_9_1_BMC_PHY_TERM(testObj);
                                objHelper.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj, false);
                                break;
                            case ComplianceTestEnum.BMC_PHY_MSG:
                                objHelper.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj, false);
                                PHY_MSG_PT_13_9_2_BMC_PHY_MSG(testObj);
                                objHelper.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj, false);
                                break;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.kDebug, "PD2_CTS_Factory_C1-> ExePhy_LayertestCases()" + ex, DebLogIdentifier.kNoLog);
            }
            finally
            {
                // Clears the noise group indices gathered during this run so they do not stay in
                // the report after the method returns, whether it finished, stopped early or
                // caught an exception.
                if(objHelper.objReport.NoiseTestGrpMsgIndex != null) objHelper.objReport.NoiseTestGrpMsgIndex.Clear();
            }
            return bRetVal;
        }

        
        #region BIST Testcases
        /// <summary>
        /// Collects a ConfigTestSelection for the selected BMC_PHY_TX_EYE and BMC_PHY_TX_BIT cases.
        /// The out list is created before the try block, so the caller always gets a non-null list.
        /// It stays empty when neither case is selected, and Exe_BMC_PHY_TX_Testcases only checks
        /// whether it is empty.
        /// </summary>
        private void Get_BISTtestCasesCount(out List<ConfigTestSelection> bSlctlst)
        {
            bSlctlst = new List<ConfigTestSelection>();
            try
            {
                List<TestCaseDetails> tVlst = ModuleHelper.TestCaseList;
                ConfigTestSelection tConfig = null;
                for (int iCount = 0; iCount < tVlst.Count; iCount++)
                {
                    if (tVlst[iCount].IsSelected)
                    {
                        if (tVlst[iCount].TestCaseEnum == ComplianceTestEnum.BMC_PHY_TX_EYE) tConfig = new ConfigTestSelection(ComplianceTestEnum.BMC_PHY_TX_EYE, true);
                        if (tVlst[iCount].TestCaseEnum == ComplianceTestEnum.BMC_PHY_TX_BIT) tConfig = new ConfigTestSelection(ComplianceTestEnum.BMC_PHY_TX_BIT, true);

                        if (tConfig != null) bSlctlst.Add(tConfig);
                    }
                }
            }
            catch (Exception fex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.kDebug, "PD2_CTS_Factory_C1-> Get_BISTtestCasesCount()" + fex, DebLogIdentifier.kNoLog);
            }
        }

        /// <summary>
        /// Runs the selected BMC_PHY_TX_EYE and BMC_PHY_TX_BIT checks from a single capture. The
        /// steps are: find both cases, restore the HSADC offset calibration, negotiate one PD
        /// contract, capture and decode the BIST carrier once, then hand that same capture to both
        /// checks. Whichever of the two cases comes first in the list supplies the name used for
        /// logging and for the capture. If the contract fails, each selected case is marked FAIL
        /// and no capture is taken.
        /// </summary>
        public void Exe_BMC_PHY_TX_Testcases()
        {
            TestCaseDetails tEyeTest = null; TestCaseDetails tBitTest = null;
            TestCaseDetails tProtocolCaption = null;

            try
            {
                List<ConfigTestSelection> bistTests = null;
                Get_BISTtestCasesCount(out bistTests);
                if (bistTests.Count > 0)
                {
                    for (int iCount = 0; iCount < ModuleHelper.TestCaseList.Count; iCount++)
                    {
                        TestCaseDetails testObj = ModuleHelper.TestCaseList[iCount];
                        if (testObj.IsSelected)
                        {
                            switch (testObj.TestCaseEnum)
                            {
                                // tProtocolCaption is set only on the first match, so the earlier
                                // of the two cases in the list names the capture.
                                case ComplianceTestEnum.BMC_PHY_TX_EYE: tEyeTest = testObj; if(tProtocolCaption == null) tProtocolCaption = testObj; break;
                                case ComplianceTestEnum.BMC_PHY_TX_BIT: tBitTest = testObj; if (tProtocolCaption == null) tProtocolCaption = testObj; break;
                            }
                        }
                    }

                    // The contract is simulated in the SOURCE configuration when the DUT is a
                    // source or a provider-consumer, and in SINK for every other DUT type.
                    ControllerConfigEnum captureConfig = ControllerConfigEnum.SINK;
                    if (DUTType == USBPDDeviceType.kSource || DUTType == USBPDDeviceType.kProviderConsumer)
                        captureConfig = ControllerConfigEnum.SOURCE;

                    #region Revert back the calib constants to existing value
                    // Restores the plain backed-up offset of the etADCHDRST channel first. For a
                    // SINK configuration it is then replaced by the backup plus an offset count.
                    // The ContainsKey checks leave everything unchanged when the channel has no
                    // calibration entry.
                    if (FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo.ContainsKey(LSADC_Channel.etADCHDRST))
                        FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.etADCHDRST].ConstantOffset = PD_Helper.m_HSADCoffsetbackup;
                    if(captureConfig == ControllerConfigEnum.SINK)
                    {
                        if (FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo.ContainsKey(LSADC_Channel.etADCHDRST))
                        {
                            double dgradient = FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.etADCHDRST].Gradient;
                            // kUsbdc20 uses m_Gen2HSADCOffsetCount; every other application type
                            // uses m_HSADCoffsetCount with the same formula.
                            if (FWAppObj.FWHost.ApplicationType == AppType.kUsbdc20)
                            {
                                // The offset count is added in raw units and then converted back
                                // through the gradient. For example, a backup of 0.01 with
                                // gradient 2 and a count of 4 gives (0.02 + 4) / 2 = 2.01. A zero
                                // gradient divides by zero.
                                FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.etADCHDRST]
                                .ConstantOffset = ((PD_Helper.m_HSADCoffsetbackup * dgradient) + PD_Helper.m_Gen2HSADCOffsetCount) / dgradient;
                            }
                            else
                                FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.etADCHDRST]
                                    .ConstantOffset = ((PD_Helper.m_HSADCoffsetbackup * dgradient) + PD_Helper.m_HSADCoffsetCount) / dgradient;
                        }
                    }
                    if (FWAppObj.FWHost.ApplicationType == AppType.kUsbdc20)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.kDebug, $"PD_Helper.m_Gen2HSADCOffsetCount value :{PD_Helper.m_Gen2HSADCOffsetCount}", DebLogIdentifier.kNoLog);
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.kDebug, $"PD_Helper.m_HSADCoffsetCount value :{PD_Helper.m_HSADCoffsetCount}", DebLogIdentifier.kNoLog);
                    }
                    if (FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo.ContainsKey(LSADC_Channel.etADCHDRST))
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.kDebug, "HSADC Offset value: " + FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.etADCHDRST].ConstantOffset.ToString("#0.######"), DebLogIdentifier.kNoLog);
                    #endregion

                    // Selects the valid HSADC channel and lets it settle for 100 ms before the
                    // contract and the capture.
                    DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SET_VALID_HSADC_CHANNEL);
                    objHelper.WaitFor(100);
                    ReturnStatus rStatus = null;
                    
                    // tProtocolCaption cannot be null here. A non-empty bistTests list means at
                    // least one BMC_PHY_TX_EYE or BMC_PHY_TX_BIT case is selected, and the loop
                    // above stores the first one.
                    objHelper.DebugLogging(tProtocolCaption.DisplayName, true, DateTime.Now.ToLongTimeString(), tProtocolCaption,false);
                    rStatus = objHelper.SimulatePDContract(captureConfig, RpValue.kRp1_5, null, new Configure_PDC(1, 0.1, 0.1, 5), tProtocolCaption.DisplayName);
                    if (rStatus.Status)
                    {
                        if (FWAppObj.FWHost.ApplicationType == AppType.kUsbdc20)
                        {
                            // On kUsbdc20 the CC capacitive load is switched on only for this
                            // capture. It is switched off again after both checks and once more in
                            // the finally block.
                            objHelper.objTesterGen2.SetCCCapLoad(true);
                        }

                        #region Protocol capture
                        // One SOP carrier capture serves both checks. Orientation 0, cast to
                        // EyeCrossPoint, is passed both to the decoder and to the eye check.
                        string tTestCardata = objHelper.Capture_BIST_Carrier_Mode(SOP_TYPE.kSOP, tProtocolCaption, tProtocolCaption.DisplayName);
                        int iOrientation = 0;
                        PDProtocolDecode protDecode = new PDProtocolDecode(PD_PORT_Type.kPortB, true);
                        protDecode.Init_Msg(tTestCardata, false, false, (EyeCrossPoint)iOrientation);
                        ModuleHelper.Calculategen2_grpnoise_pk_pk("Eye diagram");
                        #endregion //

                        BistTestModule bistModule = new BistTestModule(protDecode, tTestCardata);
                        ReturnStatus bistRetStatus = null;
                        
                        if (tEyeTest != null)
                        {
                            bistRetStatus = bistModule.ExecuteBIST_Test_TX_EYE(DUTType, SOP_TYPE.kSOP, DUTPowerRole.DUT_Power_Neutral,
                            (EyeCrossPoint)iOrientation, tEyeTest.TestResultObject, tTestCardata, objHelper.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList,
                            true);
                            // The last DebugLogging flag is true when the bit check still follows
                            // on the same capture, and false when the eye check is the only one.
                            if (tEyeTest != null && tBitTest != null)
                                objHelper.DebugLogging(tEyeTest.DisplayName, false, DateTime.Now.ToLongTimeString(), tEyeTest, true);
                            else
                                objHelper.DebugLogging(tEyeTest.DisplayName, false, DateTime.Now.ToLongTimeString(), tEyeTest, false);
                        }
                        if (tBitTest != null)
                        {
                            bistRetStatus = bistModule.ExecuteBIST_Test_TX_BIT(DUTType, SOP_TYPE.kSOP, DUTPowerRole.DUT_Power_Neutral,
                            tBitTest.TestResultObject, tTestCardata, objHelper.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList,0);
                            objHelper.DebugLogging(tBitTest.DisplayName, false, DateTime.Now.ToLongTimeString(), tBitTest, false);
                        }
                        if (FWAppObj.FWHost.ApplicationType == AppType.kUsbdc20)
                        {
                            objHelper.objTesterGen2.SetCCCapLoad(false);
                        }
                    }
                    else
                    {
                        // Without a contract, both selected cases fail with the same description.
                        // Stop_Service is called once: for the eye case if it is selected,
                        // otherwise for the bit case.
                        if (tEyeTest != null)
                        {
                            tEyeTest.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            tEyeTest.TestResultObject.UpdateTestDesc("Initial PD contract fails");
                            objHelper.Stop_Service(tEyeTest.DisplayName, true, tEyeTest);
                            objHelper.DebugLogging(tEyeTest.DisplayName, false, DateTime.Now.ToLongTimeString(), tEyeTest, false);
                        }
                        if (tBitTest != null)
                        {
                            tBitTest.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            tBitTest.TestResultObject.UpdateTestDesc("Initial PD contract fails");
                            if (tEyeTest == null) objHelper.Stop_Service(tBitTest.DisplayName, true, tBitTest);
                            objHelper.DebugLogging(tBitTest.DisplayName, false, DateTime.Now.ToLongTimeString(), tBitTest, false);
                        }
                    }
                }//if (bistTests.Count > 0)
            }
            catch (Exception fex)
            {
                objHelper.WaitFor(100);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.kDebug, "PD2_CTS_Factory_C2 : Exe_BMC_PHY_TX_Testcases() -> ", fex);
            }
            finally
            {
                // Runs after success, after a failed contract and after a caught exception, so on
                // kUsbdc20 the CC capacitive load is switched off on every exit.
                if (FWAppObj.FWHost.ApplicationType == AppType.kUsbdc20)
                {
                    objHelper.objTesterGen2.SetCCCapLoad(false);
                }
                objHelper.WaitFor(100);
            }
        }

        public void Validate_TDA_2_1_1_BMC_PHY_TX(TestCaseDetails testObj, bool bIsTx_Eye)
        {
            try
            {
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.kDebug, "PD2_CTS_Factory_C2 : Validate_TDA_2_1_1_BMC_PHY_TX_EYE() -> ", ex);
            }
        }
        #endregion //BIST Testcases

        /// <summary>
        /// Runs the three bus-idle receive sub-tests on one PD contract and adds their results to
        /// testObj in order. provres has no noise, provres1 follows forward bus-idle noise, and
        /// provres2 uses differential noise with an HSADC capture. Before the contract, the
        /// controller is set to accept power-role, data-role and VCONN swaps and to send a soft
        /// reset. The early exits (failed contract, rejected orientation, stop request) set CConFF
        /// and return without the HSADC cleanup at the end.
        /// </summary>
        public bool Phy_RX_BMC_PHY_RX_BUSIDL(TestCaseDetails testObj)
        {
            bool bRetVal = false;
            try
            {
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.HRST_DISABLE_300MS);
                DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.ACCEPT, false, false);
                DevPdCtrl.SendDRSwap(DR_SWAP_ENUM.ACCEPT);
                DevPdCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.ACCEPT, false, false);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.CONFIG_SEND_SOFT_RESET);
                Thread.Sleep(20);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.CONFIGURE_CHANNELS);
                ControllerConfigEnum ContllConfig = ControllerConfigEnum.SOURCE;
                // SINK is used when the DUT is a sink or a DRP, and SOURCE for every other type.
                // The name of this configuration is also built into each sub-result name.
                if (DUTType == USBPDDeviceType.kSink || DUTType == USBPDDeviceType.kDRP) ContllConfig = ControllerConfigEnum.SINK;
                objHelper.WaitFor(100);
                // ADC channels passed as the last argument of SimulatePDContract for capture
                // during the contract.
                List<LSADC_Channel> capture_ADs = new List<LSADC_Channel>() {LSADC_Channel.etADC_CC2_OP, LSADC_Channel.etADC_VFMON_MIPP,LSADC_Channel.etADC_IBUS, LSADC_Channel.etADC_VPWR_AVG,
                                                    LSADC_Channel.etADC_CC1_OP, LSADC_Channel.etADC_OFFSET_INVALID};
                ReturnStatus rStatus = objHelper.SimulatePDContract(ContllConfig, RpValue.kRp3_0, null, new Configure_PDC(1, 0.1, 0.1, 5), testObj.DisplayName,false,capture_ADs);
                if (rStatus.Status == false)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testObj.TestResultObject.UpdateTestDesc("PD Contract is not negotiated");
                    objHelper.Stop_Service(testObj.DisplayName, true, testObj);
                    DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.CConFF);
                    objHelper.WaitFor(100);
                    // rStatus.Status is false at this point, so the method reports failure.
                    return rStatus.Status;
                }
                int iCCline = DevPdCtrl.GetCCLineActive();
                // When the active CC line is 2, the cable orientation is checked before any noise
                // is injected. A rejected orientation marks the case SKIP with the reason from
                // eMsg. That path returns rStatus.Status, which is true because the contract
                // succeeded.
                if (iCCline == 2)
                {
                    string eMsg = string.Empty;
                    bool bCCOrientation = Get_CableOrientationStatus_ToRunNoiseTest(out eMsg);
                    if (!bCCOrientation)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.SKIP);
                        testObj.TestResultObject.UpdateTestDesc(eMsg);
                        objHelper.Stop_Service(testObj.DisplayName, true, testObj);
                        DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.CConFF);
                        objHelper.WaitFor(100);
                        return rStatus.Status;
                    }
                    DevPdCtrl.config_CCline_Orientation();
                }
                // The three sub-results are named from the case name, a suffix 1, 2 or 3 and the
                // configuration name, and are created with indexes 0, 1 and 2.
                PDTestResult provres = new PDTestResult(testObj.DisplayName + "1_Tstr" + ContllConfig.DeclaredName(), 0);
                PDTestResult provres1 = new PDTestResult(testObj.DisplayName + "2_Tstr" + ContllConfig.DeclaredName(), 1);
                PDTestResult provres2 = new PDTestResult(testObj.DisplayName + "3_Tstr" + ContllConfig.DeclaredName(), 2);

                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.REMOVE_NOISE);

                // Sub-test 1 sends one BIST test data message with no noise and grades it from the
                // CC line message list through Validate_BIST_testData.
                objHelper.Send_BIST_TestData(RxTestEnum.BusIdleTest_NoNoise, 1); //1 indicates number of BIST test messages to be sent from Tester
                Validate_BIST_testData(provres,objHelper.m_StrmSrv.GetCCLineMsg,false);
                testObj.TestResultObject.AddTest(provres);
                // Between sub-tests 1 and 2 a stop is detected through StopRunSequence; the later
                // check uses IsuserStopped instead.
                if (FWAppObj.FWHost.StopRunSequence)
                {
                    objHelper.Stop_Service(testObj.DisplayName, true, testObj);
                    DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.CConFF);
                    objHelper.WaitFor(100);
                    return false;
                }
                // Sub-test 2 selects forward bus-idle noise and sends one BIST message. It waits
                // 560 ms after sending, then grades m_msgList after GetUpdatedMsgs(0) with
                // ValidateBIST_BusIdle2, which fails if the DUT answered.
                objHelper.GetMsgCount(1);
                objHelper.GetMsgCount(1);
                DevPdCtrl.Set_NoiseBusIdle(NoiseEnum.kBusIdle_Forward_Noise);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.REMOVE_NOISE);
                Thread.Sleep(500);
                objHelper.Send_BIST_TestData(RxTestEnum.BusIdleTest_NoNoise, 1); //1 indicates number of BIST test messages to be sent from Tester
                Thread.Sleep(60);
                Thread.Sleep(500);
                GetUpdatedMsgs(0);
                ValidateBIST_BusIdle2(provres1, m_msgList);
                testObj.TestResultObject.AddTest(provres1);
                // CConF6, CConFD and CConFF are applied in this order, and bus-idle noise is
                // disabled before sub-test 3.
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.CConF6);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.CConFD);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.CConFF);
                Thread.Sleep(20);
                DevPdCtrl.DisableBusIdleNoise(false);
                Thread.Sleep(100);
                if (objHelper.IsuserStopped())
                {
                    objHelper.Stop_Service(testObj.DisplayName, true, testObj);
                    DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.CConFF);
                    objHelper.WaitFor(100);
                    return false;
                }
                objHelper.GetMsgCount(1);               
                // Sub-test 3 uses differential bus-idle noise with both DAC values at
                // NOISE_REF_VOLT and sends a 600KHz BIST message. The HSADC read is stopped after
                // about 2 s, saved under the label "BUS_IDLE-3" and pushed as a trace, and only
                // then is the service stopped.
                DevPdCtrl.Set_NoiseBusIdle(NoiseEnum.kBusIdle_Diff_Noise);
                DevPdCtrl.Set_NoiseDACData(ModuleHelper.NOISE_REF_VOLT, ModuleHelper.NOISE_REF_VOLT,NoiseEnum.kBusIdle_Diff_Noise);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.REMOVE_NOISE);
                DevPdCtrl.ConfigHsadc(10, 8);
                Thread.Sleep(60);
                objHelper.Send_BIST_TestData(RxTestEnum.BusIdleTest_600KHz, 1); //1 indicates number of BIST test messages to be sent from Tester
                Thread.Sleep(60);
                objHelper.m_StrmSrv.StartHsadcRead(10000000);
                objHelper.WaitFor(2000);
                objHelper.m_StrmSrv.StopHsadcRead(true, "BUS_IDLE-3", LSADC_Channel.etADC_HSADC);
                objHelper.WaitFor(2000);
                objHelper.PushHSADC_Trace(ModuleHelper.DirSignalFolder, "BUS_IDLE_3_HSADC");
                objHelper.WaitFor(500);
                objHelper.Stop_Service(testObj.DisplayName, true, testObj);
                objHelper.WaitFor(2000);

                // The capture file is taken from the etADCHDRST entry of the signal dictionary and
                // decoded on port A with an UNKNOWN crossing point.
                PDProtocolDecode busIdle3_protDecode = new PDProtocolDecode(PD_PORT_Type.kPortA,false);
                string busIdle3_tstrCapture = objHelper.m_StrmSrv.dictBrivatraWmfSignalData[(int)LSADC_Channel.etADCHDRST].FileName;
                busIdle3_protDecode.Init_Msg(busIdle3_tstrCapture, false, false, EyeCrossPoint.UNKNOWN);
                ValidateBIST_BusIdle3(provres2, busIdle3_protDecode,SOP_TYPE.kSOP);
                ModuleHelper.Calculategen2_grpnoise_pk_pk("BUS idle - 3");
                
                // Searches the CC line messages for the tester's SOP BIST test data message, using
                // m_PrevMsgind. If none is found, provres2 is set to SKIP after
                // ValidateBIST_BusIdle3 has already graded it, so SKIP replaces that grade.
                ValidateMsgSeq validateMsgSeq = new ValidateMsgSeq(MsgType.kBIST,true,0,SOP_TYPE.kSOP,0,MsgTypeSec.kBIST_TestData);
                PDMessage BistTestData = objHelper.objHelper.Get_PDMessage(objHelper.m_StrmSrv.GetCCLineMsg, validateMsgSeq, validateMsgSeq.soptype,null,objHelper.m_PrevMsgind);
                if (BistTestData == null)
                {
                    provres2.UpdateTestResult(TestResult.SKIP);
                    provres2.UpdateTestDesc("Tester does not initiated BIST message. Verify the protocol capture and rerun the test if required");
                }
                testObj.TestResultObject.AddTest(provres2);
                DevPdCtrl.Set_NoiseParameters(NoiseControlEnum.NoiseEnable, false);
            }
            catch (Exception fex)
            {
                objHelper.WaitFor(100);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.kDebug, "ComplianceTest : Phy_RX_BMC_PHY_RX_BUSIDL() -> ", fex);
            }
            // Reached after normal completion or a caught exception: the HSADC is disabled and CC
            // is set to CConFF. The early returns above do not reach these lines.
            DevPdCtrl.DisableHsadc();
            DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.CConFF);
            Thread.Sleep(20);
            objHelper.WaitFor(100);
            return bRetVal;
        }


        /// <summary>
        /// Grades whether the DUT sent GoodCRC after the given message by measuring the voltage
        /// spread on channels 5 and 4 of the run-time data. A null message gives SKIP. The result
        /// passes when either channel's spread exceeds 0.9, where the spread is the second out
        /// value minus the first.
        /// </summary>
        public bool Validate_BUSIDLE3(ref PDTestResult testobj, PDMessage pdmsg)
        {
            bool bRetVal = false;
            try
            {
                if(pdmsg == null)
                {
                    testobj.UpdateTestResult(TestResult.SKIP);
                    testobj.UpdateTestDesc("Could not find expected messages, verify capture and re-run if required.");
                    return bRetVal;
                }
                double lcCC1, minCC1, tOn, tOff;
                lcCC1 = 0; minCC1 = 0; tOn = 0; tOff = 0;
                double dStrtPW1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(5, pdmsg.dStopTime + 0.001, 0.005, out minCC1, out lcCC1, true);
                double dStrtPW2 = FWAppObj.FWHost.RTDataManager.GetAverageValue(4, pdmsg.dStopTime + 0.001, 0.005, out tOff, out tOn, true);
                double dGoodCRCStart = pdmsg.dStopTime + 0.050; //Need to add 50ms to stop time of checking to capture good CRC initiated by DUT
                lcCC1 = 0; minCC1 = 0; tOn = 0; tOff = 0;
                 // The window that decides the result starts 60 ms after the message stop time
                 // (the 50 ms offset plus 10 ms) and lasts 8 ms.
                 dStrtPW1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(5, dGoodCRCStart + 0.010, 0.008, out minCC1, out lcCC1, true);
                dStrtPW2 = FWAppObj.FWHost.RTDataManager.GetAverageValue(4, dGoodCRCStart + 0.010, 0.008, out tOff, out tOn, true);

                // For example, out values 0.3 and 1.5 on channel 5 give a spread of 1.2, which
                // passes. Values 0.5 and 1.1 on both channels give 0.6 each, which fails.
                double dCheckCCLine1 = lcCC1 - minCC1;
                double dCheckCCLine2 = tOn - tOff;
                if (dCheckCCLine1 > 0.9 || dCheckCCLine2 > 0.9) //if DUT does not initiate GoodCRC, then valtage willl be present for entire time. Voltage level may not be 3.9, but it will never drop to middle line.
                {
                    testobj.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("DUT failed to initiate GoodCRC.");
                }
            }
            catch (Exception fex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.kDebug, "ComplianceTest : Validate_BUSIDLE2() -> ", fex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Grades sub-test 2 from a message list. It passes only when the list holds a BIST message
        /// and the message classified after each BIST is neither GoodCRC nor other traffic. GoodCRC
        /// is tested before other traffic, so its reason wins when both occur. A list with no BIST
        /// gives SKIP, and an empty list gives SKIP with its own reason.
        /// </summary>
        public void ValidateBIST_BusIdle2(PDTestResult testObj,List<PDMessage> pdmsgslst)
        {
            try
            {
                if(pdmsgslst.Count > 0)
                {
                    bool bIsBIST = false; bool bIsGoodCRC = false; bool bIsAnyOtherTraffic = false;
                    // Trace for [BIST, BIST, Request]: i=0 is a BIST, i=1 is also a BIST so i
                    // drops back to 0, and the loop moves to 1. That BIST then looks at i=2, a
                    // Request, which marks other traffic. By contrast, [GoodCRC, BIST] passes,
                    // because the GoodCRC comes before the BIST and nothing follows the last BIST.
                    for (int i = 0; i < pdmsgslst.Count; i++)
                    {
                        if(pdmsgslst[i].msgType == MsgType.kBIST)
                        {
                            bIsBIST = true;
                            // The index is advanced by hand to look at the message right after
                            // each BIST. When that message is another BIST, the index is stepped
                            // back so the loop's own i++ examines it in turn as a BIST start.
                            // Only the message immediately following a BIST is classified.
                            // A GoodCRC anywhere else in the list does not set bIsGoodCRC.
                            i = i + 1;
                            if(i < pdmsgslst.Count)
                            {
                                if (pdmsgslst[i].msgType == MsgType.kGoodCRC) bIsGoodCRC = true;
                                else if (pdmsgslst[i].msgType == MsgType.kBIST) i--;
                                else bIsAnyOtherTraffic = true;
                            }
                        }
                    }//for (int i = 0; i < pdmsgslst.Count; i++)
                    string sReason = "";
                    if (bIsBIST)
                    {
                        if (bIsGoodCRC)
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            sReason = "DUT sent GoodCRC when CCLine is not idle, Verify Protocol Capture and confirm Failure.";
                        }
                        else if (bIsAnyOtherTraffic)
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            sReason = "DUT sent message when CCLine is not idle, Verify Protocol Capture and confirm Failure.";
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.PASS);
                        }
                    }else
                    {
                        testObj.UpdateTestResult(TestResult.SKIP);
                        sReason = "BIST Test Data message from Tester is not captured. Re-run the test";
                    }
                    // On PASS, sReason is still empty, so the description is set to an empty
                    // string.
                    testObj.UpdateTestDesc(sReason);

                }else
                {
                    testObj.UpdateTestResult(TestResult.SKIP);
                    testObj.UpdateTestDesc("Could not capture the message, Re-run the test.");
                }
            }
            catch (Exception fex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.kDebug, "ComplianceTest : CheckBistTestData_BusIdle() -> ", fex);
            }
        }

        /// <summary>
        /// Check for the Data bits, if any data bits present, then DUT has initiated GoodCRC
        /// </summary>
        public void Validate_BUSIDLE_2_After_BIST(PDTestResult testObj,PDProtocolDecode protDec)
        {
            try
            {
                // Reads the CC line waveform behind the decoder and uses the last BIST message in
                // MsgList as the reference point. With no messages, or no BIST among them, no
                // result is recorded. Exceptions are swallowed without logging.
                BRIVATRAWfm wfData = (BRIVATRAWfm)protDec.m_CCLine.Signal;
                wfData.ReadWaveform();
                if(protDec.MsgList.Count > 0)
                {
                    PDMessage BISTmsg = null;
                    for (int icount = 0; icount < protDec.MsgList.Count; icount++)
                    {
                        if (protDec.MsgList[icount].msgType == MsgType.kBIST)
                        {
                            BISTmsg = protDec.MsgList[icount];
                        }
                    }
                    if(BISTmsg != null)
                    {
                        double iStrt = BISTmsg.dStopIndex;
                        // Both values are a time divided by SampleRate and are used as sample
                        // counts below. The scan starts iStrtPosition before the BIST stop index
                        // and runs for iEndPosition samples.
                        double iStrtPosition = 30e-6 * (1/wfData.SampleRate); // Offset before the stop time of BISTmsg, i.e., point where preamble starts
                        double iEndPosition = 10e-6 * (1 / wfData.SampleRate); // Capture window length, i.e., point where preamble Ends
                        // min and max are seeded with the first sample of the window, so an empty
                        // window leaves both at that sample.
                        double max = wfData.GetSafeData((long)(iStrt - iStrtPosition)), min = wfData.GetSafeData((long)(iStrt - iStrtPosition));
                        for (long i = (long)(iStrt - iStrtPosition); i < (iStrt - iStrtPosition) + iEndPosition; i++)
                        {
                            min = Math.Min(min, wfData.GetSafeData(i)); max = Math.Max(max, wfData.GetSafeData(i));
                        }
                        // Fails only when every sample in the window lies strictly between 0.1 and
                        // 0.9. Samples from 0.3 to 0.7 fail, while a single sample at 0.05 or at
                        // 0.95 is enough to pass.
                        if(min > 0.1 && max < 0.9)
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("DUT was not idle while Tester was trasmitting BUSIDLE2, verify signal capture and confirm Failure.");
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.PASS);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
