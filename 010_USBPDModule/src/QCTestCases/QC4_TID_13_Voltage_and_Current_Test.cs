/*
 * Runs a QC 4.0 voltage-and-current check against a source under test. It takes a limit value from
 * VIF or GetCaps data and sets up a PD contract. Then, for each advertised PDO, it sends a Request
 * at 90% of the PDO current, confirms the DUT accepts it, builds a list of set points, and has
 * ObjQC4 configure the tester with them and validate the result. Each PDO gets its own child
 * result, which is added to ObjTestCaseDetails.TestResultObject. The CC-line message list in
 * ObjCommonConfi.m_StrmSrv is shared state: counts taken before each step mark where the new
 * traffic for that step begins. Load cleanup runs after the try/catch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;

namespace USB_PDModule.QCTestCases
{
    class QC4_TID_13_Voltage_and_Current_Test : TestCase
    {
        QC_PPS_Helper PpsHelper = null;
        Rev3Helper objHelper = null;
        /// <summary>
        /// A new PD_Controller created by this test. It is not ObjCommonConfi.objTester, which the
        /// hard reset test uses instead. All request, group-message and controller-reset calls in
        /// Validate go through this instance.
        /// </summary>
        BeltaRex.PD_Controller objTester = null;
        QC4_0_Factory ObjQC4 = null;

        public QC4_TID_13_Voltage_and_Current_Test(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi) : base(objTestCaseDetails, objCommonConfi)
        {
            PpsHelper = new QC_PPS_Helper();
            objHelper = new Rev3Helper();
            objTester = new BeltaRex.PD_Controller();
            // ObjQC4 is built from ObjCommonConfi, which the base constructor stores, so it has to
            // be created after base(...) has run.
            ObjQC4 = new QC4_0_Factory(ObjCommonConfi);
        }


        /// <summary>
        /// Has no setup of its own and always reports success. Validate does all the bus and tester
        /// work.
        /// </summary>
        public override bool Configure()
        {
            bool ret = true;
            try
            {
                ret = true;
            }
            catch (Exception ex)
            {
                ret = false;
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, AppFrameWork.MethodCategory.Configure);
            }

            return ret;
        }

        /// <summary>
        /// Always hands back ObjTestCaseDetails.TestResultObject, including on the user-abort path.
        /// Per-PDO outcomes are child results added to that object; test-wide problems update the
        /// object itself.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            bool ret = false;
            double wattsValue = 0;
            try
            {
                // The test enum decides whether the limit comes from the VIF or from GetCaps. When
                // TryGetVIFElementStatus_New reports the element unusable, the whole test ends as
                // Incomplete in the outer else branch.
                SelvaDex.VIFElementClass ObjVifItem = ObjQC4.Decide_VIF_or_GetCaps(ObjTestCaseDetails.TestCaseEnum);
                bool blIsLoadedCorrect = ModuleHelper.TryGetVIFElementStatus_New(ObjVifItem, ObjTestCaseDetails.TestResultObject, SelvaDex.USB_PD_Module_C2_Enums.CUSTOM_MIN);
                if (blIsLoadedCorrect)
                {
                    //Could get VIF or Caps Values
                    wattsValue = ObjVifItem.SpecVal;
                    // SpecVal is divided by 1000 before it is compared with PDO current times
                    // voltage, so 45000 becomes 45. A result of zero or below means no usable
                    // limit, and the test stops as Incomplete before any bus traffic.
                    wattsValue = wattsValue / 1000;
                    if (wattsValue <= 0)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                        // The error text follows the enum: QC40_ALT_VIF reports a missing VIF, and
                        // every other enum reports missing GetCaps.
                        if (ObjTestCaseDetails.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.QC40_ALT_VIF) ObjTestCaseDetails.TestResultObject.UpdateTestDesc(CTS_Error_Description.VIF_NOT_LOADED_OR_INCORRECT);
                        else ObjTestCaseDetails.TestResultObject.UpdateTestDesc(CTS_Error_Description.GETCAPS_NOT_LOADED_OR_INCORRECT);
                    }
                    else
                    {
                        int iExistingMsgCnt = 0;
                        // Sets up the contract before any PDO is tested. The channel list makes
                        // VBUS and VIN the captured ADC channels. The returned status is only
                        // checked after the spec revision has been read.
                        TestCaseHelper.ReturnStatus stat = ObjCommonConfi.SimulatePDContract(SelvaDex.ControllerConfigEnum.DEV_LST_CONSUMER, SelvaDex.RpValue.ValidPDOOnly, null,
                            new Configure_PDC(SelvaDex.MsgType.NONE), ObjTestCaseDetails.DisplayName, false,
                            new List<AppFrameWork.LSADC_Channel>() { AppFrameWork.LSADC_Channel.VBUS, AppFrameWork.LSADC_Channel.VIN },
                            true, 2, 8, false, false, true, false, false, true, true);
                        SelvaDex.PDMessage specRevMsg = null;
                        // Reads the spec revision from the captured CC-line traffic. specRevMsg is
                        // the message attached to the Not Applicable results below.
                        double pdSpecRev = ObjQC4.ValidtePDSpecRev(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, out specRevMsg);
                        if (stat.Status)
                        {
                            // A revision below 2 makes the whole test Not Applicable, and no PDO
                            // is exercised.
                            if (pdSpecRev < 2)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("PD3 test cases Not_Applicable to PD Rev2.0 DUT");
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.NotApplicable);
                                ObjTestCaseDetails.TestResultObject.MapPacketDetails(specRevMsg, null);
                            }
                            else
                            {
                                // The PDO list is rebuilt from the source capabilities in the
                                // captured traffic. Its order sets the child numbering.
                                List<TestCaseHelper.PsTestSelection> PDOList = objHelper.GetPDOList_SrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg);
                                bool bIsApplicable = true;
                                bool bIsPpsSupported = ObjQC4.CheckSourceCapSupportedByDUT(PDOList, SelvaDex.PowerSupplyType.ProgrammablePowerSuppply);
                                // Only QC40_PPS_MAIN needs a PPS APDO; the other enums go on to
                                // run every PDO. An empty list skips the loop and leaves the
                                // result as it is.
                                if (ObjTestCaseDetails.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.QC40_PPS_MAIN && !bIsPpsSupported)
                                {
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("DUT does not advertise any PPS APDO's in its source capability.");
                                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.NotApplicable);
                                    ObjTestCaseDetails.TestResultObject.MapPacketDetails(specRevMsg, null);
                                    bIsApplicable = false;
                                }

                                if (PDOList.Count > 0 && bIsApplicable)
                                {
                                    int iVoltage_Iteration, iNoOfIterationsToRun;
                                    TestCaseHelper.PDTestResult child;

                                    // For QC40_ALT_VIF, a DR_Swap check result is added ahead of
                                    // the per-PDO results.
                                    if (ObjTestCaseDetails.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.QC40_ALT_VIF)
                                    {
                                        TestCaseHelper.PDTestResult drSwapResult = new TestCaseHelper.PDTestResult("Valdiate DR_Swap Check", "");
                                        ObjQC4.DR_SwapConfig_Validate(drSwapResult);
                                        ObjTestCaseDetails.TestResultObject.AddTest(drSwapResult);
                                    }

                                    iVoltage_Iteration = 0;
                                    // A missing, non-numeric or zero property leaves the step at
                                    // 500. The value is divided by 1000 when the PPS set points
                                    // are stepped, so 500 gives a step of 0.5.
                                    int.TryParse(AppFrameWork.FWAppObj.FWHost.PropertyBag.GetValue(AppFrameWork.PropertyItem.VOLTAGE_ITERATION.DeclaredName()), out iVoltage_Iteration);
                                    if (iVoltage_Iteration == 0) iVoltage_Iteration = 500;

                                    child = null;
                                    // Timestamp assertion packets are enabled once, before any PDO
                                    // is requested.
                                    objTester.EnableDisable_TimeStampAssertionPacket(true);

                                    for (int pdoIndex = 0; pdoIndex < PDOList.Count; pdoIndex++)//Iteratimg for all Non Variable and APDO's on Source capabilities
                                    {
                                        // The inner loop runs once per PDO. In QC40_PPS_MAIN, the
                                        // continue below skips non-PPS entries, so those entries
                                        // get no child result.
                                        iNoOfIterationsToRun = 1;
                                        for (int iteration = 0; iteration < iNoOfIterationsToRun; iteration++)
                                        {
                                            if (ObjTestCaseDetails.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.QC40_PPS_MAIN)
                                            {
                                                if (PDOList[pdoIndex].supplytype != SelvaDex.PowerSupplyType.ProgrammablePowerSuppply) continue;
                                            }
                                            // Marks the message count before this PDO's traffic.
                                            // The attach check after the result uses this count as
                                            // its lower bound.
                                            iExistingMsgCnt = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                                            AppFrameWork.FWAppObj.FWHost.UpdateStatusDelegate.Invoke(new AppFrameWork.StatusObject("Running test on PDO#" + (pdoIndex + 1), 0));
                                            List<double> VolCol = new List<double>();

                                            // The child name joins the display name, the supply
                                            // type and the 1-based PDO number, for example
                                            // "<name>_<type>_3" for the third PDO.
                                            child = new TestCaseHelper.PDTestResult(ObjTestCaseDetails.DisplayName + "_" + PDOList[pdoIndex].supplytype.DeclaredName() + "_" + (pdoIndex + 1), pdoIndex + 1);

                                            ObjCommonConfi.WaitFor(1000); //Allowing Source to discharge
                                            // Fixed PDOs request their minimum voltage. A PPS
                                            // entry replaces it below with the FRAM-validated
                                            // minimum.
                                            double reqVolValue = PDOList[pdoIndex].MinVoltage;
                                            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.CommConfiDebugger, "Voltage and Current test case -->> Voltage :" + reqVolValue.ToString());
                                            // Requests 90% of the advertised current, so 3 A
                                            // becomes 2.7 A.
                                            double reqCurrValue = PDOList[pdoIndex].Current * 0.9;
                                            // PsIndex plus one is the object position sent in the
                                            // Request.
                                            int reqPdoIndex = PDOList[pdoIndex].PsIndex + 1;
                                            // Only messages after this count are searched for this
                                            // PDO's Request and Accept.
                                            int iCCLineCnt = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;

                                            if (PDOList[pdoIndex].supplytype == SelvaDex.PowerSupplyType.ProgrammablePowerSuppply)
                                            {
                                                reqVolValue = ModuleHelper.ValidateMinVoltage_BasedOnFRAM(PDOList[pdoIndex].MinVoltage);
                                                BeltaRex.FwMsgGrp PDO_BraodCast_Commands = new BeltaRex.FwMsgGrp();
                                                PDO_BraodCast_Commands.cfgType = BeltaRex.FwMsgCfgType.DFP_Spec_Rev3;

                                                // Tester communication is off while the two request
                                                // packets are prepared. Each m_databuffer_PDC result
                                                // is copied into its group message right after the
                                                // call that filled it, before the next call runs.
                                                // Communication is turned back on before the group
                                                // is sent as a LongBroadCast, and the log is reset
                                                // after that.
                                                objTester.IsTesterCommEn = false;

                                                BeltaRex.FwMsgCfg regGrpCode_213 = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP_PKT, true);
                                                objTester.RequestPacketSetting_PPS(BeltaRex.USbRegCode.PD_PROT_PD_TX_HDR_RSPT_RX_HDR, (uint)reqPdoIndex,
                                                   reqVolValue, reqCurrValue, false, false, BeltaRex.Request_Cfg_Type.GoodCRC);
                                                regGrpCode_213.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                                                PDO_BraodCast_Commands.msgList.Add(regGrpCode_213);

                                                // The second packet uses the retry-counter register
                                                // code and the second constructor flag set to true.
                                                // Otherwise it matches the first packet.
                                                BeltaRex.FwMsgCfg regGrpCode_220 = new BeltaRex.FwMsgCfg(false, true, SelvaDex.SOP_TYPE.SOP_PKT, true);
                                                objTester.RequestPacketSetting_PPS(BeltaRex.USbRegCode.PD_PROT_PD_TX_HDR_RSPT_RX_HDR_RETRY_COUNTER, (uint)reqPdoIndex,
                                                    reqVolValue, reqCurrValue, false, false, BeltaRex.Request_Cfg_Type.GoodCRC);
                                                regGrpCode_220.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                                                PDO_BraodCast_Commands.msgList.Add(regGrpCode_220);
                                                objTester.IsTesterCommEn = true;

                                                objTester.ConfigGroupMsgs(PDO_BraodCast_Commands, BeltaRex.FwMsgGroupCategory.LongBroadCast);
                                                objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.RESET_LOG);
                                            }
                                            else
                                            {
                                                // Same two-packet structure as the PPS branch, but
                                                // built with RequestPacketSetting. It takes the PDO
                                                // current and the 90% current in place of a voltage.
                                                BeltaRex.FwMsgGrp PDO_BraodCast_Commands = new BeltaRex.FwMsgGrp();
                                                PDO_BraodCast_Commands.cfgType = BeltaRex.FwMsgCfgType.DFP_Spec_Rev3;

                                                objTester.IsTesterCommEn = false;

                                                BeltaRex.FwMsgCfg regGrpCode_213 = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP_PKT, true);
                                                objTester.RequestPacketSetting(BeltaRex.USbRegCode.PD_PROT_PD_TX_HDR_RSPT_RX_HDR, (uint)reqPdoIndex,
                                                    PDOList[pdoIndex].Current, reqCurrValue, false, false, false, false, BeltaRex.Request_Cfg_Type.GoodCRC);
                                                regGrpCode_213.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                                                PDO_BraodCast_Commands.msgList.Add(regGrpCode_213);

                                                BeltaRex.FwMsgCfg regGrpCode_220 = new BeltaRex.FwMsgCfg(false, true, SelvaDex.SOP_TYPE.SOP_PKT, true);
                                                objTester.RequestPacketSetting(BeltaRex.USbRegCode.PD_PROT_PD_TX_HDR_RSPT_RX_HDR_RETRY_COUNTER, (uint)reqPdoIndex,
                                                    PDOList[pdoIndex].Current, reqCurrValue, false, false, false, false, BeltaRex.Request_Cfg_Type.GoodCRC);
                                                regGrpCode_220.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                                                PDO_BraodCast_Commands.msgList.Add(regGrpCode_220);
                                                objTester.IsTesterCommEn = true;

                                                objTester.ConfigGroupMsgs(PDO_BraodCast_Commands, BeltaRex.FwMsgGroupCategory.LongBroadCast);
                                                objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.RESET_LOG);
                                            }

                                            // Checks for a user stop after the request is
                                            // configured. The early return skips the load reset at
                                            // the end of Validate.
                                            if (AppFrameWork.FWAppObj.FWHost.StopRunSequence)
                                            {
                                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Test was aborted by User.");
                                                return ObjTestCaseDetails.TestResultObject;
                                            }

                                            PpsHelper.Read_All_Packets_Dynamic_Delay(20, 6, 1);

                                            int nCCLineCnt = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;

                                            SelvaDex.PDMessage responseMsg = null;
                                            bool bIsRequestMsg = false;

                                            bool BIsAccepted = false;
                                            int rejectMsgIndex = 0;
                                            // Scans only the new messages. Each Request found is
                                            // mapped onto the child, and the last one found sets
                                            // the index where the Accept search starts.
                                            for (int portMsg = iCCLineCnt; portMsg < nCCLineCnt; portMsg++)
                                            {
                                                if (ObjCommonConfi.m_StrmSrv.GetCCLineMsg[portMsg].msgType == SelvaDex.MsgType.REQUEST)
                                                {
                                                    responseMsg = ObjCommonConfi.m_StrmSrv.GetCCLineMsg[portMsg];
                                                    if (responseMsg != null)
                                                    {
                                                        child.MapPacketDetails(responseMsg, child);
                                                    }
                                                    bIsRequestMsg = true;
                                                    rejectMsgIndex = portMsg;
                                                }
                                            }

                                            if (bIsRequestMsg)
                                            {
                                                // Any Accept between that Request and the end of the
                                                // new messages counts, so this loop checks only that
                                                // an Accept occurred.
                                                for (int ccCount = rejectMsgIndex; ccCount < nCCLineCnt; ccCount++)
                                                {
                                                    if (ObjCommonConfi.m_StrmSrv.GetCCLineMsg[ccCount].msgType == SelvaDex.MsgType.ACCEPT)
                                                    {
                                                        BIsAccepted = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // With no Request seen, the attach check is applied
                                                // to the overall result. BIsAccepted stays false, so
                                                // the child is still failed below.
                                                PpsHelper.CheckIfDUTAttached(ObjTestCaseDetails.TestResultObject, new List<SelvaDex.MsgType>() { SelvaDex.MsgType.GOODCRC }, iCCLineCnt, ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count);
                                            }

                                            if (BIsAccepted)
                                            {
                                                SelvaDex.PDMessage realMsg = null, expectMsg = null, resMessage = null;
                                                // Checks the captured Request sequence against the
                                                // requested object position, current and voltage. On
                                                // failure, realMsg is the packet that is reported.
                                                TestCaseHelper.ReturnStatus retStatus = PpsHelper.GetRequestPacketSequence(reqPdoIndex, reqCurrValue, reqVolValue, out realMsg, out expectMsg, out resMessage);
                                                if (retStatus.Status)
                                                {
                                                    Dictionary<double, VoltageAndCurrentConfig> VolAndCurList = new Dictionary<double, VoltageAndCurrentConfig>();
                                                    if (PDOList[pdoIndex].supplytype != SelvaDex.PowerSupplyType.ProgrammablePowerSuppply)
                                                    {
                                                        // The fixed-PDO set points rise from 0 to 100 in
                                                        // steps of 25, then fall back. The falling values
                                                        // are offset by 0.01, so no value appears twice in
                                                        // VolCol.
                                                        VolCol.Add(0);
                                                        VolCol.Add(25);
                                                        VolCol.Add(50);
                                                        VolCol.Add(75);
                                                        VolCol.Add(100);
                                                        VolCol.Add(75.01);
                                                        VolCol.Add(50.01);
                                                        VolCol.Add(25.01);
                                                        VolCol.Add(0.01);
                                                    }
                                                    else
                                                    {
                                                        // Records the APDO's power-limited flag as 1 or 0
                                                        // for the child description.
                                                        int onFlagValue = PDOList[pdoIndex].m_PPS_PowerLimited ? 1 : 0;
                                                        double voltageValue = ModuleHelper.ValidateMinVoltage_BasedOnFRAM(PDOList[pdoIndex].MinVoltage);
                                                        AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.CommConfiDebugger, "Voltage and Current test case -->> voltageValue :" + voltageValue.ToString());
                                                        // Stepping starts at the rounded validated minimum,
                                                        // but never below 4.00. For example, a minimum of
                                                        // 3.3 starts at 4.00, and a minimum of 5.0 starts at
                                                        // 5.0.
                                                        double volCutValue = Math.Max(Math.Round(voltageValue, 2), 4.00);

                                                        while (volCutValue <= PDOList[pdoIndex].Voltage)
                                                        {
                                                            // When a power-limited APDO can exceed the limit at
                                                            // full voltage, only the steps whose voltage times
                                                            // current stays within the limit are added. For
                                                            // example, with a limit of 45, a current of 3 and a
                                                            // voltage of 21 (63 ≥ 45), steps up to 15.0 are kept
                                                            // because 15 × 3 = 45. Other APDOs keep every step
                                                            // up to Voltage.
                                                            if (PDOList[pdoIndex].m_PPS_PowerLimited && (PDOList[pdoIndex].Current * PDOList[pdoIndex].Voltage) >= wattsValue)
                                                            {
                                                                if (wattsValue >= volCutValue * PDOList[pdoIndex].Current)
                                                                    VolCol.Add(volCutValue);
                                                            }
                                                            else
                                                            {
                                                                VolCol.Add(volCutValue);
                                                            }

                                                            volCutValue += (iVoltage_Iteration / 1000.0); // Default iteration is 0.5V but its User value dependent
                                                        }
                                                        // For example, with a step of 0.5, a Voltage of 5.9
                                                        // leaves a remainder of 0.4, so 5.9 is appended
                                                        // under the same power rule. A Voltage of 11 leaves
                                                        // no remainder and was already reached by the loop.
                                                        if ((PDOList[pdoIndex].Voltage % (iVoltage_Iteration / 1000.0)) != 0)
                                                        {// here we are checking for last voltage validation is required as per logic, volCutValue is increamenting by 0.5 everytime, end of the loop we wont have the pdoIndex Voltage value in list
                                                            if (PDOList[pdoIndex].m_PPS_PowerLimited && (PDOList[pdoIndex].Current * PDOList[pdoIndex].Voltage) >= wattsValue)
                                                            {
                                                                if (wattsValue >= PDOList[pdoIndex].Voltage * PDOList[pdoIndex].Current)
                                                                {
                                                                    VolCol.Add((PDOList[pdoIndex].Voltage));
                                                                }
                                                            }
                                                            else
                                                            {
                                                                VolCol.Add((PDOList[pdoIndex].Voltage));
                                                            }
                                                        }
                                                        // The PPS child is set to Pass here before
                                                        // Validate_All_Configurations, which receives this
                                                        // same child.
                                                        child.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                                        child.UpdateTestDesc("PPS Power Limit flag value for APDO is : " + onFlagValue);
                                                    }

                                                    ObjCommonConfi.WaitFor(1000);

                                                    VolAndCurList = new Dictionary<double, VoltageAndCurrentConfig>();
                                                    // Turns the PDO and VolCol into one group message
                                                    // and fills VolAndCurList through ref. That
                                                    // dictionary then drives
                                                    // Validate_All_Configurations.
                                                    BeltaRex.FwMsgGrp grp = ObjQC4.Configure_VoltorCurrentAndConfigureLoad(PDOList[pdoIndex], VolCol, ref VolAndCurList);
                                                    grp.cfgType = BeltaRex.FwMsgCfgType.DFP_Spec_Rev3;

                                                    objTester.ConfigGroupMsgs(grp, BeltaRex.FwMsgGroupCategory.LongBroadCast);//Alert! DUT will detach
                                                    // After the set points are sent, packets are read
                                                    // twice: once before the log reset, and once after
                                                    // VerifyIfFwConfigurationExecuted(1). There is then
                                                    // a 3 s wait before validation.
                                                    ObjCommonConfi.WaitFor(150);
                                                    ObjCommonConfi.Read_All_Packets_Dynamic_Delay(360, 30);
                                                    objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.RESET_LOG);

                                                    ObjCommonConfi.VerifyIfFwConfigurationExecuted(1);
                                                    ObjCommonConfi.Read_All_Packets_Dynamic_Delay(360, 30);
                                                    ObjCommonConfi.WaitFor(3000);

                                                    ObjQC4.Validate_All_Configurations(VolAndCurList, PDOList[pdoIndex].supplytype, child, PDOList[pdoIndex]);
                                                }
                                                else
                                                {
                                                    child.UpdateTestResult(retStatus.PDCtestRes);
                                                    child.UpdateTestDesc("Request packet sequence error, Check the protocol trace and confirm the failure");
                                                    string packetIndex = "";
                                                    // Appends realMsg's global packet index to the
                                                    // description so the failing Request can be found in
                                                    // the capture.
                                                    packetIndex = " Packet Index : " + realMsg.ActualGlobalIndex;
                                                    child.MapPacketDetails(realMsg, null);

                                                    child.UpdateTestDesc(" Request message for PDO Index : " + (reqPdoIndex) + " Voltage : " + reqVolValue + " Current : " + reqCurrValue + packetIndex);
                                                }
                                                // The attach check covers everything from before
                                                // this PDO's Request up to the current message
                                                // count.
                                                ObjQC4.CheckIfDUTAttached(child, new List<SelvaDex.MsgType>() { SelvaDex.MsgType.GOODCRC }, iExistingMsgCnt, ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count);
                                                ObjTestCaseDetails.TestResultObject.AddTest(child);
                                            }
                                            else
                                            {
                                                // Also reached when no Request was captured at all,
                                                // which gives the same failure text.
                                                child.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                                child.UpdateTestDesc("DUT sent reject message for the tester request, Please verify the protocol capture and confirm the failure");
                                                ObjTestCaseDetails.TestResultObject.AddTest(child);
                                            }

                                            // Walks back from the newest message and stops at the
                                            // first one that directly follows a SOFTRESET. That
                                            // message's stop time becomes the child's stop-capture
                                            // time. Index 0 is only ever read as a predecessor,
                                            // and with no SOFTRESET, dStopCapTime stays unchanged.
                                            for (int portMsg = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count - 1; portMsg > 0; portMsg--)
                                            {
                                                if (ObjCommonConfi.m_StrmSrv.GetCCLineMsg[portMsg - 1].msgType == SelvaDex.MsgType.SOFTRESET)
                                                {
                                                    child.dStopCapTime = ObjCommonConfi.m_StrmSrv.GetCCLineMsg[portMsg].dStopTime;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A contract failure is reported with the status's own result and
                            // error text.
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(stat.PDCtestRes);
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc(stat.GetError());
                        }
                    }
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Incomplete);
                    if (ObjTestCaseDetails.TestCaseEnum == TestCaseHelper.ComplianceTestEnum.QC40_ALT_VIF) ObjTestCaseDetails.TestResultObject.UpdateTestDesc(CTS_Error_Description.VIF_NOT_LOADED_OR_INCORRECT);
                    else ObjTestCaseDetails.TestResultObject.UpdateTestDesc(CTS_Error_Description.GETCAPS_NOT_LOADED_OR_INCORRECT);
                }
            }
            catch (Exception e)
            {
                ret = false;
                ObjQC4.ExceptionHandle(e.Message, ObjTestCaseDetails, AppFrameWork.MethodCategory.Validate);
            }
            // Reached after normal completion or after a caught exception: waits 2 s, then resets
            // the load controller configuration and calls ConfigEload(1, 0, false).
            ObjCommonConfi.WaitFor(2000);
            objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.ELOAD_RESET2);
            objTester.ConfigEload(1, 0, false);
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
