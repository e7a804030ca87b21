/*
 * Runs a QC4 PPS current-limit check entirely inside Configure. It reads the source PDP from VIF
 * or GetCaps and sets up a PD contract with the tester as sink. Then, for each PPS APDO in the
 * DUT's captured Source_Capabilities, it ramps the electronic load in constant-current mode and
 * walks the captured eload packets one step at a time. At each step it measures VBUS voltage and
 * current and grades over-current, current limit and VBUS recovery. CheckifOmfFlagSet_QC4 is
 * called for each step to grade the OMF bit of the next PPS_Status message. Validate only returns
 * the result that Configure built.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo;
using BeltaRex;
using System;
using System.Collections.Generic;
using TestCaseHelper;

namespace USB_PDModule.QCTestCases
{
    /// <summary>
    /// PDOList is replaced on each Configure call, and the helpers are created once in the
    /// constructor and reused across all APDOs.
    /// </summary>
    class QC4_TID_3_Current_Limit_Test : TestCase
    {
        /// <summary>
        /// Eload channel index passed to ConfigEload, both when the load is removed after each APDO
        /// and in the final cleanup.
        /// </summary>
        private int iEloadInd = 1;
        /// <summary>
        /// Drives the eload current-mode setup, the wait timer and the search for eload packets in
        /// the assertion list.
        /// </summary>
        QC_PPS_Helper PpsHelper = null;
        /// <summary>
        /// Parses the PDO list from captured CC messages and checks
        /// HardReset/Accept/Source_Capabilities message sequences.
        /// </summary>
        Rev3Helper objHelper = null;
        /// <summary>
        /// Supplies the PDP source, the spec revision, the PPS support check and exception
        /// reporting.
        /// </summary>
        QC4_0_Factory ObjQC4 = null;
        /// <summary>
        /// A PD_Controller created here rather than taken from ObjCommonConfi; it carries the
        /// VBUS-drop interrupt, eload-index, CR-mode and eload commands.
        /// </summary>
        BeltaRex.PD_Controller objTester = null;
        /// <summary>
        /// Holds every PDO from the DUT's Source_Capabilities, not only PPS ones, so jj + 1 is the
        /// PDO's position in the full list.
        /// </summary>
        List<PsTestSelection> PDOList = null;
        TestResult result = TestResult.Pass;

        public QC4_TID_3_Current_Limit_Test(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg ObjCommonConfi)
            : base(objTestCaseDetails, ObjCommonConfi)
        {
            PpsHelper = new QC_PPS_Helper();
            objHelper = new Rev3Helper();
            ObjQC4 = new QC4_0_Factory(ObjCommonConfi);
            objTester = new BeltaRex.PD_Controller();
            PDOList = new List<PsTestSelection>();
        }
        /// <summary>
        /// Runs the whole test; the outcome goes into ObjTestCaseDetails.TestResultObject, and the
        /// returned flag stays false on every path.
        /// </summary>
        public override bool Configure()
        {
            bool ret = false;
            try
            {
                // The test case enum picks whether the PDP comes from VIF or from GetCaps; if its
                // status cannot be read, the outer else marks the case Incomplete.
                VIFElementClass objVif = ObjQC4.Decide_VIF_or_GetCaps(ObjTestCaseDetails.TestCaseEnum);
                bool gotStatus = ModuleHelper.TryGetVIFElementStatus_New(objVif, ObjTestCaseDetails.TestResultObject, SelvaDex.USB_PD_Module_C2_Enums.TestCase);
                if (gotStatus)
                {
                    double PDP = objVif.SpecVal;
                    // For example, a SpecVal of 45000 gives a PDP of 45, which is later compared
                    // with volts times amps.
                    PDP = PDP / 1000;//To convert w to W
                    // A zero or negative PDP leaves nothing to cap power-limited APDOs with, so
                    // the case is Incomplete; only TID_23 reports a VIF error, and every other
                    // enum reports a GetCaps error.
                    if (PDP <= 0)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                        if (ObjTestCaseDetails.TestCaseEnum == ComplianceTestEnum.TSQC_4_TID_23_PD3_SPR_DUTMaxV_vSafe5V)
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc(CTS_Error_Description.VIF_NOT_LOADED_OR_INCORRECT);
                        else
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc(CTS_Error_Description.GETCAPS_NOT_LOADED_OR_INCORRECT);
                    }
                    else
                    {
                        // Both tester flags set here are cleared again on every exit: by the early
                        // NA return itself, and by the cleanup after the try block for all other
                        // paths, including exceptions.
                        objTester.SptVbusDropInterupt(true);
                        //Vbus drop in Over current state, Tester will go to unattach state and detached with dut
                        objTester.SetEloadIndexToFwHandel(true);
                        // Load Current capbility for specific voltage will be calculated in runtime.
                        ReturnStatus ObjRetStus = ObjCommonConfi.
                        SimulatePDContract(ControllerConfigEnum.USBPD_ProtocolLayerTester
                        , SelvaDex.RpValue.Rp1A5, null,
                        new Configure_PDC(MsgType.DATA_SRC_CAP),
                        ObjTestCaseDetails.DisplayName
                        , true, new List<LSADC_Channel>() { LSADC_Channel.VOUT_ISNS, LSADC_Channel.VBUS_PLUS },
                       true, 2, 8, true, false, true, false, false, true, true);

                        PDMessage RetErrMsg = null;
                        // RetErrMsg is the packet that gets mapped into the result when the case
                        // is marked NA on revision or PPS grounds.
                        double SpecRev = ObjQC4.ValidtePDSpecRev(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, out RetErrMsg);
                        PDOList = objHelper.GetPDOList_SrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg);

                        // Starts at -1 and is incremented for each PPS APDO. After a packet is
                        // found it takes that packet's assertion index, so the next APDO's search
                        // starts one past the last match. For example, the first APDO searches
                        // from 0; if its last packet was at index 12, the next APDO searches from
                        // 13.
                        int tempcnt = -1;
                        // The per-APDO work runs only when the simulated contract succeeded;
                        // otherwise the status and error come from ObjRetStus.
                        if (ObjRetStus.Status)
                        {
                            // A revision value below 2 marks the whole case NA without testing any
                            // APDO.
                            if (SpecRev < 2)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("PD3 test cases Not_Applicable to PD Rev2.0 DUT");
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NA);
                                ObjTestCaseDetails.TestResultObject.MapPacketDetails(RetErrMsg);
                            }
                            else
                            {
                                bool PPSsupportedbyDUT = ObjQC4.CheckSourceCapSupportedByDUT(PDOList, PowerSupplyType.PPS);
                                // Only the PPS_CurrentAdjustmentDecrease enum returns NA when no
                                // PPS APDO is offered; other enums carry on, and with no PPS
                                // entries the loop adds no per-PDO result.
                                if (ObjTestCaseDetails.TestCaseEnum == ComplianceTestEnum.TSQC_4_TID_3_PD3_SPR_PPS_CurrentAdjustmentDecrease
                                && !PPSsupportedbyDUT)
                                {
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("DUT does not advertise any PPS APDO's in its source capability.");
                                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NA);
                                    ObjTestCaseDetails.TestResultObject.MapPacketDetails(RetErrMsg);
                                    objTester.SptVbusDropInterupt(false);
                                    objTester.SetEloadIndexToFwHandel(false);
                                    // This return skips the cleanup after the try block, so it
                                    // clears the two tester flags itself, but it does not issue
                                    // the final ConfigEload that removes the load.
                                    return ret;
                                }
                                if (PDOList.Count > 0)
                                {
                                    for (int jj = 0; jj < PDOList.Count; jj++)
                                    {
                                        // Fixed and other non-PPS entries are skipped, but jj
                                        // still counts them. A PPS APDO in third place is
                                        // therefore named "<DisplayName>_<type>_3" and numbered 3.
                                        if (PDOList[jj].supplytype == PowerSupplyType.PPS)
                                        {
                                            tempcnt++;
                                            PDTestResult objCurrentResult = new PDTestResult(ObjTestCaseDetails.DisplayName + "_" + PDOList[jj].supplytype.DeclaredName() 
                                            + "_" + (jj + 1).ToString()
                                                , (jj + 1));
                                            // All three section tests start as Pass and are only
                                            // lowered by later checks; CurrentLimitTest collects
                                            // one subTest for each load step.
                                            PDSecTest OverCurrentSubtest = new PDSecTest("Over Current Check ", "Check the Vbus range is within the limit", TestResult.Pass);
                                            PDSecTest VbusRecoveryTest = new PDSecTest("Vbus Recovery Test", "Check if DUT recovered after removing load", TestResult.Pass);
                                            PDSecTest CurrentLimitTest = new PDSecTest("Validate Current Limit", "", TestResult.Pass);
                                            PDSecTest subTest = null;
                                            // The setpoint starts at the APDO's advertised current
                                            // and may be capped below by the PDP.
                                            double SetpointCurrent = PDOList[jj].Current;
                                            double NegotiatedVbusMin = ModuleHelper.ValidateMinVoltage_BasedOnFRAM(PDOList[jj].MinVoltage);
                                            double setPtVoltage = PDOList[jj].Voltage;

                                            string PdoInfo = "PDO#" + (jj + 1).ToString() + ": ";
                                            // For a power-limited APDO the current is capped to
                                            // PDP / voltage whenever voltage times current reaches
                                            // the PDP. For example, with a PDP of 45 and a 21 V, 3
                                            // A APDO, 63 >= 45 gives 45 / 21 ≈ 2.143 A. The check
                                            // after that keeps the result no higher than the
                                            // advertised current.
                                            if (PDOList[jj].m_PPS_PowerLimited)
                                            {
                                                if (setPtVoltage * SetpointCurrent >= PDP)
                                                    SetpointCurrent = PDP / setPtVoltage;
                                                PdoInfo = PdoInfo + "PPS_PowerLimited was set to 1 and calculated max supported current for this APDO is "
                                                    + SetpointCurrent.ToString() + " A, source PDP : " + PDP.ToString();
                                                if (SetpointCurrent > PDOList[jj].Current)
                                                {
                                                    SetpointCurrent = PDOList[jj].Current;
                                                }
                                            }
                                            else
                                                PdoInfo += "PPS_PowerLimited was set to 0";

                                                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(
                                                     AppFrameWork.DebugModeType.Debug,
                                                     PdoInfo
                                                  );
                                            // The same 0.05 A step goes to the eload setup and to
                                            // the NextSetCurrent increments, so the expected
                                            // packet loads follow the eload's own ramp.
                                            double incrLoadStep = 0.05;

                                            objTester.SendCommand(new PDCommandParameter(MsgType.VDM, SOP_TYPE.SOP, SelvaDex.VDM_CMD.VDM_RSP_Ack, 0));
                                            ObjCommonConfi.WaitFor(150);
                                            //upon receiving acknowledgment msg(vdm_rsp_ack) from dut, dp_m will trigger port discovery.
                                            //tester should wait until it complete dp_d discovery
                                            ObjCommonConfi.WaitFor(5000);

                                            // The returned flag matters only if no eload packet is
                                            // found later: true leads to Incomplete, false to Fail
                                            // on every section. The value 5.5 matches the maximum
                                            // load that ends the walk.
                                            bool IsPktEloadProtocolAccepted = PpsHelper.Configure_ELoadCurrentMode(objCurrentResult,PDOList,jj,setPtVoltage,SetpointCurrent, incrLoadStep, null, 4.2, 
                                                EloadMode.ConstantCurrentMode,5.5);

                                            double WaitForVbusMorethanVsafe5V = 1000;
                                            PpsHelper.QC4WaitTimer((int)WaitForVbusMorethanVsafe5V, 10);

                                            // The load is stopped and removed, and a RemoveEload
                                            // event is recorded in the assertion list, before the
                                            // captured data is analysed.
                                            objTester.StopLoadCurrentInCRMode();
                                            //removing the load
                                            objTester.ConfigEload(iEloadInd, 0, true, 0, false);
                                            objTester.InsertAssertionMessageListTimestamp((byte)(EventTriggered.RemoveEload), 1);

                                            // After the 5 s wait, a HardReset followed by Accept
                                            // is looked for in the CC log; only if it is found is
                                            // Accept followed by Source_Capabilities checked as
                                            // well. Both calls write into objCurrentResult.
                                            ObjCommonConfi.WaitFor(5000);
                                            //wait for vbus recovery from OCP
                                            ValidateMsgSeq objValidateMsgSeq0 = new ValidateMsgSeq(SelvaDex.MsgType.HardReset,
                                                                               true, 0, SOP_TYPE.SOP, 0/* NO EXTRA DATA*/);
                                            ValidateMsgSeq objValidateMsgSeq1 = new ValidateMsgSeq(SelvaDex.MsgType.Accept,
                                                                               false, 0, SOP_TYPE.SOP, 0/* NO EXTRA DATA*/);
                                            if (objHelper.ValidatePDmsg_VDMmsgSeq(objCurrentResult, ObjCommonConfi.
                                                m_StrmSrv.GetCCLineMsg, objValidateMsgSeq0, objValidateMsgSeq1, false, false, false))
                                            {
                                                objValidateMsgSeq0 = new ValidateMsgSeq(SelvaDex.MsgType.Accept,
                                                                               false, 0, SOP_TYPE.SOP, 0/* NO EXTRA DATA*/);
                                                objValidateMsgSeq1 = new ValidateMsgSeq(SelvaDex.MsgType.SourceCapabilities,
                                                                            false, 0, SOP_TYPE.SOP, 0/* NO EXTRA DATA*/);
                                                objHelper.ValidatePDmsg_VDMmsgSeq(objCurrentResult, ObjCommonConfi.
                                                m_StrmSrv.GetCCLineMsg, objValidateMsgSeq0, objValidateMsgSeq1, false, false, false);
                                            }
                                            // The walk starts 0.25 A below the setpoint and rises
                                            // by 0.05 A per found packet. For example, a 3 A
                                            // setpoint expects loads of 2.75, 2.8, 2.85 and so on.
                                            // It ends on a load of 5.5 A or more, on a load at or
                                            // below PrevSetCurrent, or when no packet is found.
                                            bool CompareAplyLoad = false;
                                            double avgload = 0.25;
                                            double NextSetCurrent = System.Math.Round((SetpointCurrent - avgload), 3);
                                            // It is -1 on the first round so the stop check cannot
                                            // fire there, and it is set to 0.025 after the first
                                            // found packet.
                                            double PrevSetCurrent = -1;
                                            int nextMsgIdx = 0;
                                            int interPktIndexGap = 0;
                                            PDMessage prevPktInIterList = null;
                                            while (CompareAplyLoad==false)
                                            {
                                                int HasOmfFlagBeenVerified = 0;
                                                // Over-current ceiling: 10 % above the setpoint plus
                                                // 0.1 A. For example, 3 A gives 3.4 A.
                                                double EloadCurrentMax =
                                                SetpointCurrent + (SetpointCurrent * 0.1) + 0.1;
                                                double EloadCurrentMaxOnLoss = 
                                                SetpointCurrent + (SetpointCurrent * 0.1);

                                                // A fresh subTest is made each round and added to
                                                // CurrentLimitTest at the end of the round, even
                                                // when no packet was found.
                                                subTest = new PDSecTest("Current Limit Check", "", TestResult.Pass);

                                                // interPktIndexGap is 0 only on the first round, and nextMsgIdx
                                                // carries over the message index of the last packet,
                                                // so each search continues past the previous match.
                                                int nextSeqIndx = PpsHelper.GetEloadPacketIndex(tempcnt, NextSetCurrent, PrevSetCurrent, interPktIndexGap, nextMsgIdx);
                                                if (nextSeqIndx >= 0)
                                                {
                                                    // tempcnt takes the index of the found packet, which
                                                    // both selects the packet from GetAssertionMsgs and
                                                    // sets where the next APDO's search starts.
                                                    tempcnt = nextSeqIndx;
                                                    int ToBeValidated_PktIndx = nextSeqIndx;
                                                    PDMessage ToBeValidated_Pkt = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[tempcnt];

                                                    String FunctionInfo = "QC4:TID3: EloadPkt - " + 
                                                        ToBeValidated_Pkt.EloadConfiguredLoad.ToString() + " A - Time " + 
                                                        ToBeValidated_Pkt.dStartTime.ToString() + " sec ";
                                                    FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Debug, FunctionInfo);

                                                    //get average current cnsumed by DUT w.r.t to EloadPkt
                                                    FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(ToBeValidated_Pkt.dStartTime + 0.5);
                                                    // Channel 3 is averaged as the VBUS voltage and
                                                    // channel 0 as the current, both starting 1 ms after
                                                    // the eload packet's start time.
                                                    double VbusV_Min,VbusV_Max,
                                                    TmpVbusVoltReading = FWAppObj.FWHost.RTDataManager.
                                                        GetAverageValue(3, ToBeValidated_Pkt.dStartTime + 0.001,
                                                        0.001, out VbusV_Min, out VbusV_Max);
                                                    double VbusCurrentReading = FWAppObj.FWHost.RTDataManager.
                                                        GetAverageValue(0, ToBeValidated_Pkt.dStartTime + 0.001, 0.001);
                                                    // ±5 % around the measured voltage itself. For
                                                    // example, 9.0 V gives 8.55 to 9.45 V. These limits
                                                    // are later passed as the vPpsNew window to the OMF
                                                    // check.
                                                    double VbusV_MmaxLimit = TmpVbusVoltReading + 
                                                        TmpVbusVoltReading * 0.05;
                                                    double VbusV_MinLimit = TmpVbusVoltReading -
                                                        TmpVbusVoltReading * 0.05;
                                                    // A zero-load packet keeps the default name "Current
                                                    // Limit Check".
                                                    if (ToBeValidated_Pkt.EloadConfiguredLoad != 0)
                                                    {
                                                        subTest.TestName = "Load: " +                                                            
                                                            System.Math.Round(ToBeValidated_Pkt.EloadConfiguredLoad, 3).ToString()
                                                            + "A, Vbus Voltage: " + 
                                                            ((System.Math.Round( TmpVbusVoltReading, 3))).ToString() +
                                                            " V, Vbus Limit is [ " +
                                                            System.Math.Round(VbusV_MinLimit, 3).ToString() + " ~ " +
                                                            System.Math.Round(VbusV_MmaxLimit, 3).ToString() + " ]V Vbus Current: " +
                                                            System.Math.Round(VbusCurrentReading, 3).ToString() +
                                                            " A, Time : " +  ToBeValidated_Pkt.dStartTime.ToString() + "s";
                                                    }
                                                    // Reaching 5.5 A ends the walk but does not skip the
                                                    // checks below, so that packet still goes through
                                                    // the stop check or the over-current and OMF checks
                                                    // in the same round.
                                                    if (ToBeValidated_Pkt.EloadConfiguredLoad >= 5.5)
                                                    {
                                                        subTest.UpdateTestDesc("DUT did not trigger over current condition till applied max load(5.5A)");
                                                        subTest.MapPacketDetails(ToBeValidated_Pkt, subTest);
                                                        CompareAplyLoad = true;
                                                        FunctionInfo = "QC4:TID3: EloadPkt - " +
                                                            ToBeValidated_Pkt.EloadConfiguredLoad.ToString() 
                                                            + " A - Time " + ToBeValidated_Pkt.dStartTime.ToString() + " sec " +
                                                            "- Reached 5.5A max load condition";

                                                        FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Debug, FunctionInfo);
                                                    }
                                                     //we are going to check no.of times DUT is asked
                                                     //for new current from lower to higher .
                                                     //There are chances that DUT can request for lower current
                                                     //(Load is dropped to less than pps current).
                                                     //In this case, no need to keep the load and again tries to raise the lload
                                                     //Because it may leads to Dut may disconnect from Vbus
                                                    if (ToBeValidated_Pkt.EloadConfiguredLoad <= PrevSetCurrent)
                                                    {
                                                        FunctionInfo = "QC4:TID3: EloadPkt - " + ToBeValidated_Pkt.EloadConfiguredLoad.ToString()
                                                            + " A - Time " + ToBeValidated_Pkt.dStartTime.ToString() + " sec "
                                                            + "- Reached stop condition (Vbus drop)";
                                                        FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Debug, FunctionInfo);

                                                        // VBUS is averaged over 0.25, starting
                                                        // tErrorRecovey_OCP after the packet that showed the
                                                        // drop.
                                                        double FindVbusRecTime = PDSpecLimits.tErrorRecovey_OCP + ToBeValidated_Pkt.dStartTime;
                                                        TmpVbusVoltReading = FWAppObj.FWHost.RTDataManager.
                                                            GetAverageValue(3, FindVbusRecTime, 0.25);

                                                        // The recovered VBUS must be within ±10 % of the
                                                        // APDO voltage. For example, 9 V gives 8.1 to 9.9 V.
                                                        double MinLimitVoltage = setPtVoltage * 0.9;
                                                        double MaxLimitVoltage = setPtVoltage * 1.1;

                                                            FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Debug, $"EloadPktTime : {ToBeValidated_Pkt.dStartTime} and " +
                                                               $"tErrorRecovey_OCP : {PDSpecLimits.tErrorRecovey_OCP} -> dTimeVoltRec : {FindVbusRecTime} -> VbusVoltageReading : {TmpVbusVoltReading}"
                                                                );
                                                            string DescriptionInfo = "";
                                                        if ((TmpVbusVoltReading < MinLimitVoltage) ||
                                                                (TmpVbusVoltReading > MaxLimitVoltage))
                                                            {
                                                            VbusRecoveryTest.UpdateTestResult(TestResult.Fail);
                                                            DescriptionInfo = "[FAIL]";
                                                        }
                                                        else
                                                            {

                                                            VbusRecoveryTest.UpdateTestResult(TestResult.Pass);
                                                            DescriptionInfo = "[PASS]";
                                                        }
                                                        VbusRecoveryTest.UpdateTestDesc(DescriptionInfo +  " :  Vbus levels after removal of applied load : " + System.Math.Round(TmpVbusVoltReading, 3).ToString() + "V valid range [ " 
                                                            + System.Math.Round(MinLimitVoltage, 3).ToString() + "~" + System.Math.Round(MaxLimitVoltage, 3).ToString() 
                                                            + " ]V, Time :" + FindVbusRecTime.ToString() + "s");
                                                        VbusRecoveryTest.MapPacketDetails(FindVbusRecTime, VbusRecoveryTest);

                                                        // The trip point reported is the load of the
                                                        // previous packet, the last step before the drop.
                                                        // For example, steps of 2.75, 2.8, 2.85 and then 0
                                                        // report 2.85 A.
                                                        subTest.UpdateTestDesc("DUT triggered current limit at: " + prevPktInIterList.EloadConfiguredLoad.ToString("0.####") + "A");
                                                        subTest.MapPacketDetails(ToBeValidated_Pkt, subTest);
                                                        CompareAplyLoad = true;
                                                    }
                                                    else
                                                    {
                                                        // This value is replaced for any NextSetCurrent
                                                        // other than exactly 1 A: below 1 A it becomes 60 %
                                                        // of NextSetCurrent, above 1 A it becomes 80 %. For
                                                        // example, 2.75 A gives 2.2 A.
                                                        double VbusCurentMinThrushLimit = SetpointCurrent - SetpointCurrent * 0.05;
                                                        double VbusCurrMinLimit = SetpointCurrent - avgload;
                                                        ///IEC Formula
                                                        double VbusCurrMinLimitIec = SetpointCurrent * 0.8;
                                                        double Iplim = SetpointCurrent - SetpointCurrent * 0.05;

                                                        // Once any step fails the over-current check, later
                                                        // steps do not reset it to Pass.
                                                        if (VbusCurrentReading > EloadCurrentMax)
                                                        {
                                                            // The reading is compared with EloadCurrentMax, the
                                                            // 110 % + 0.1 A ceiling computed at the top of the
                                                            // round.
                                                            OverCurrentSubtest.UpdateTestResult(TestResult.Fail);
                                                            OverCurrentSubtest.UpdateTestDesc("DUT allowed to draw more current [ " + 
                                                                System.Math.Round(VbusCurrentReading, 3).ToString() +
                                                                " A], than advertised max current at" + ToBeValidated_Pkt.dStartTime.ToString() + ".");
                                                        }
                                                        else
                                                        {
                                                            OverCurrentSubtest.UpdateTestResult(TestResult.Pass);
                                                        }
                                                        OverCurrentSubtest.MapPacketDetails(ToBeValidated_Pkt, OverCurrentSubtest);

                                                        double TmpCL, iPpsCLNew;
                                                        PDSpecLimits.iPpsCLNew(SetpointCurrent,
                                                            out iPpsCLNew, out TmpCL);
                                                        // Tester Load shall be regulated above 1A for requested min threashhold limit is greater than 1A in order to avoid Sink shut down
                                                        if (NextSetCurrent < 1)
                                                            VbusCurentMinThrushLimit = NextSetCurrent - NextSetCurrent * 0.4;
                                                        else if (NextSetCurrent > 1)
                                                            VbusCurentMinThrushLimit = NextSetCurrent - NextSetCurrent * 0.2;

                                                        // The low-draw check applies only while the
                                                        // requested step is still at or below the setpoint;
                                                        // steps above it are not flagged when the tester
                                                        // draws less.
                                                        if (NextSetCurrent <= SetpointCurrent)
                                                        {

                                                            // A reading below the threshold is treated as a
                                                            // tester problem, so it gives Incomplete rather than
                                                            // Fail.
                                                            if (VbusCurrentReading < VbusCurentMinThrushLimit)
                                                            {
                                                                subTest.UpdateTestResult(TestResult.Incomplete);
                                                                subTest.UpdateTestDesc("Tester did not draw expected load current, please power reset the Tester and try again");
                                                                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Debug,
                                                                   "Qc4.TID.3 -SetCurrent: " + NextSetCurrent.ToString() + " A Load Current :"
                                                                   + VbusCurrentReading.ToString() + " A Vbus Current Min Limit "
                                                                   + VbusCurentMinThrushLimit.ToString() + " A - Diff :" +
                                                                   (NextSetCurrent - VbusCurrentReading).ToString()
                                                                    + " A Eload Packet Start Time : " + ToBeValidated_Pkt.dStartTime.ToString()
                                                                     );
                                                            }
                                                        }
                                                        

                                                            double vbusI = SetpointCurrent;
                                                            double VbusCurr_VppsNewMax = 0, VbusCurr_VppsNewMin = 0;
                                                        // The current window is ±0.15 A up to 3 A and ±5 %
                                                        // above it. For example, 3 A gives 2.85 A and 5 A
                                                        // gives 4.75 A. Only the lower bound is passed on,
                                                        // as CurrMinLimit.
                                                        if (SetpointCurrent <= 3)
                                                        {
                                                            VbusCurr_VppsNewMin = vbusI - 0.15;
                                                            VbusCurr_VppsNewMax = vbusI + 0.15;
                                                        }
                                                        else
                                                        {
                                                            VbusCurr_VppsNewMin = vbusI - vbusI * 0.05;
                                                            VbusCurr_VppsNewMax = vbusI + vbusI * 0.05;
                                                        }
                                                        // The arguments map in order onto the method's
                                                        // parameters: the measured voltage, the ±5 % voltage
                                                        // limits as VppsNewMax and VppsNewMin, the measured
                                                        // current as vbusI, and the current lower bound as
                                                        // CurrMinLimit.
                                                        HasOmfFlagBeenVerified = CheckifOmfFlagSet_QC4(ToBeValidated_Pkt, subTest,
                                                            TmpVbusVoltReading, VbusV_MmaxLimit, VbusV_MinLimit, VbusCurrentReading,
                                                            VbusCurr_VppsNewMin);

                                                        
                                                    }

                                                    // From now on the stop check fires only for loads at
                                                    // or below 25 mA, such as a packet configured to 0
                                                    // A.
                                                    PrevSetCurrent = 0.025;
                                                    // Rounding to 3 decimals stops repeated 0.05
                                                    // additions from drifting, for example to
                                                    // 2.8000000000000003.
                                                    NextSetCurrent = System.Math.Round((NextSetCurrent + incrLoadStep), 3);

                                                    // prevPktInIterList supplies the trip-point load
                                                    // when the next round hits the stop condition.
                                                    nextMsgIdx = ToBeValidated_Pkt.MsgInd;
                                                    prevPktInIterList = ToBeValidated_Pkt;
                                                }
                                                else
                                                {
                                                    //If packet not found in redex, we should treat this as test error
                                                    String FunctionInfo = "QC4:TID3: EloadPkt not found";
                                                    FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Debug, FunctionInfo);

                                                    // A missing packet always ends the walk, and the
                                                    // result depends on whether the eload request was
                                                    // accepted.
                                                    CompareAplyLoad = true;

                                                    if (IsPktEloadProtocolAccepted)
                                                    {
                                                        objCurrentResult.UpdateTestResult(TestResult.Incomplete);
                                                        objCurrentResult.UpdateTestDesc("Tester did not detect eload configuration data for load current " +
                                                            System.Math.Round(NextSetCurrent, 3).ToString() + "A.");
                                                    }
                                                    else if (!IsPktEloadProtocolAccepted)
                                                    {
                                                        // A rejected eload request fails the APDO result and
                                                        // all four section results.
                                                        objCurrentResult.UpdateTestResult(TestResult.Fail);
                                                        objCurrentResult.UpdateTestDesc("DUT sent reject message for the request sent by the tester, Please verify the protocol capture and confirm the failure");

                                                        OverCurrentSubtest.UpdateTestResult(TestResult.Fail);
                                                        VbusRecoveryTest.UpdateTestResult(TestResult.Fail);
                                                        CurrentLimitTest.UpdateTestResult(TestResult.Fail);
                                                        subTest.UpdateTestResult(TestResult.Fail);
                                                    }
                                                }
                                                interPktIndexGap = 1;
                                                CurrentLimitTest.AddTest(subTest);
                                            }
                                            // One PDTestResult per PPS APDO, holding the
                                            // over-current, recovery and current-limit sections,
                                            // is added to the case result.
                                            objCurrentResult.AddSecTest(OverCurrentSubtest);
                                            objCurrentResult.AddSecTest(VbusRecoveryTest);
                                            objCurrentResult.AddSecTest(CurrentLimitTest);
                                            ObjTestCaseDetails.TestResultObject.AddTest(objCurrentResult);
                                        }
                                    }// Pdo - for Loop
                                }//PDO Count Check
                            }//Pd3,0 check
                        }//Unattached.SNK, for Test case message check status
                        else
                        {
                            // If the contract simulation failed, its own result and error text
                            // become the case result.
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(ObjRetStus.PDCtestRes);
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjRetStus.GetError());
                        }


                    }
                }//Power datta object check
                else
                {
                    // Reached when the VIF or GetCaps status lookup fails; the text is chosen by
                    // test case enum as in the zero-PDP branch.
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                    if (ObjTestCaseDetails.TestCaseEnum == ComplianceTestEnum.TSQC_4_TID_23_PD3_SPR_DUTMaxV_vSafe5V)
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(CTS_Error_Description.VIF_NOT_LOADED_OR_INCORRECT);
                    else
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(CTS_Error_Description.GETCAPS_NOT_LOADED_OR_INCORRECT);
                }
            }
            catch (Exception objEx)
            {
                ret = false;
                // The exception is recorded through ExceptionHandle, and the cleanup below still
                // runs because it sits outside the try.
                ObjQC4.ExceptionHandle(objEx.Message, ObjTestCaseDetails,
                  MethodCategory.Configure);
            }

            // The two tester flags are cleared and the load is removed on every path except the
            // early NA return.
            objTester.SptVbusDropInterupt(false);
            objTester.SetEloadIndexToFwHandel(false);
            //Removing load before moving ahead..
            objTester.ConfigEload(iEloadInd, 0, false, 0, false);

            return ret;
        }
        #region OMF flag validation
        /// <summary>
        /// Scans forward from the eload packet for the first PPS_Status message and grades its OMF
        /// bit (mask 8) into testObj. Only that first PPS_Status is considered: if it is more than
        /// 5.5 from the packet, the result is Fail. The method returns that packet's global index,
        /// or -1 when the voltage is out of window, no PPS_Status was found in time, or an
        /// exception came before the index was set.
        /// </summary>
        public int CheckifOmfFlagSet_QC4(PDMessage pktUnderValidation,
            PDSecTest testObj, double VbusVolatge,
            double VppsNewMax, double VppsNewMin, double vbusI, double CurrMinLimit)
        {
            int common_PPs_Status_Pkts_Index = -1;
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Debug,
                    $"QC4.3 -->> OMF Flag -->> VbusI - {vbusI} and CurrMinLimit - {CurrMinLimit}"
                     );
                // The first call positions the scan after the eload packet, and later calls pass
                // -1 to step on from there.
                PDMessage PktCompareWith = ObjCommonConfi.m_StrmSrv.
                      GetNextPacket(pktUnderValidation.ActualGlobalIndex);
                // Both bounds are strict. With the caller's limits at ±5 % of the reading itself,
                // 9 V lies inside (8.55, 9.45), while a reading of 0 V gives Fail.
                if ((VbusVolatge < VppsNewMax && VbusVolatge > VppsNewMin))
                {
                    while (PktCompareWith != null)
                    {
                        if (PktCompareWith.msgType == MsgType.PPS_Status)
                        {
                            PDOElement objPayloadCtrlMessage = null;
                            // The time difference is taken as an absolute value, in the units of
                            // dStartTime, which the logs label seconds.
                            double TimeDiff = System.Math.Abs(pktUnderValidation.dStartTime - PktCompareWith.dStartTime);
                            double tOk_CurrentIinc = 5.5;
                            if (TimeDiff <= tOk_CurrentIinc)
                            {
                                common_PPs_Status_Pkts_Index = PktCompareWith.ActualGlobalIndex;
                                UsbPDHelper.
                                    TryGetPayloadMsgElement(PktCompareWith.PdoList, SelvaDex.PDOEnum.PPS_Status, out objPayloadCtrlMessage);
                                bool bOmfFlagSet = false;
                                int flagvalue = 0;
                                // Bit value 8 of the PPS_Status parameter is read as the OMF flag;
                                // flagvalue only records it for the description text.
                                if ((objPayloadCtrlMessage.ParamValue & 8) != 0)
                                {
                                    bOmfFlagSet = true;
                                    flagvalue = 1;
                                }
                                double tolerance = 0.01;
                                double tolerance1 = 0.02;
                                double VppsNewNearMin = VppsNewMin - tolerance;      //0.01v
                                double VppsNewAlmostMin = VppsNewNearMin + tolerance;//0.01v

                                #region OMF Flag
                                // Inside the window, down to 0.01 below the minimum, the result is
                                // left as it was. From 0.01 to 0.02 below the minimum, a set OMF
                                // gives Pass and a clear one gives Warning. Anything else gives
                                // Fail.
                                if (VbusVolatge <= VppsNewMax && VbusVolatge >= VppsNewMin - tolerance)
                                {
                                }
                                else if (VbusVolatge < VppsNewMin - tolerance
                                    && VbusVolatge >= VppsNewMin - tolerance1)
                                {
                                    if (bOmfFlagSet == true)
                                    {
                                        testObj.UpdateTestResult(TestResult.Pass);
                                    }
                                    else
                                    {
                                        testObj.UpdateTestResult(TestResult.Warning);
                                    }
                                }
                                else
                                {
                                    testObj.UpdateTestResult(TestResult.Fail);
                                }

                                // The description follows whatever result testObj holds at this
                                // point, including results set before this call.
                                if (testObj.GetTestResult() == TestResult.Fail)
                                    testObj.UpdateTestDesc("[FAIL] OMF FLAG CHECK : PPS Status message contains invalid value for OMF Flag as "
                                      + flagvalue.ToString() + " at index : " + PktCompareWith.ActualGlobalIndex.ToString());
                                else if (testObj.GetTestResult() == TestResult.Warning)
                                    testObj.UpdateTestDesc("[WARNING] OMF FLAG CHECK : PPS Status message contains invalid value for OMF Flag as "
                                       + flagvalue.ToString() + " when voltage falls slightly out of vPpsNew range at index : " + PktCompareWith.ActualGlobalIndex.ToString());
                                else
                                    testObj.UpdateTestDesc("[PASS] OMF FLAG CHECK :  OMF Flag set to " + flagvalue.ToString());
                                #endregion
                                // When the measured current is below CurrMinLimit, OMF must be
                                // clear. For example, with a 3 A setpoint the limit is 2.85 A, so
                                // 2.6 A with OMF set fails. On failure the text is assigned
                                // directly to TestDesc instead of through UpdateTestDesc.
                                if (vbusI < CurrMinLimit)
                                {
                                    if (bOmfFlagSet == true)
                                    {
                                        testObj.UpdateTestResult(TestResult.Fail);
                                        testObj.TestDesc =
                                               "OMF FLAG CHECK : [FAIL] - OMF Flag is not cleared when Lcurr < iPpsCLNew";
                                        FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Debug,
                                            $"FAIL :: OMF Flag check :: OMF Flag Set :: {vbusI} and {CurrMinLimit} ");
                                    }
                                    else
                                    {
                                        testObj.UpdateTestResult(TestResult.Pass);
                                    }
                                }

                                break;
                            }
                            else
                            {
                                // A first PPS_Status that is more than 5.5 away fails and ends the
                                // scan without reading its OMF bit.
                                testObj.UpdateTestResult(TestResult.Fail);
                                testObj.UpdateTestDesc("OMF FLAG CHECK : [FAIL] - PPS Status after messege index " +
                                    pktUnderValidation.ActualGlobalIndex.ToString() + " not detected at time " + pktUnderValidation.dStartTime.ToString());
                                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Debug,
                                    "OMF FLAG CHECK : [FAIL]--Time gap between Eload Get_PPS_Packet: " + TimeDiff.ToString());
                                break;
                            }
                        }

                        // Packets other than PPS_Status are skipped.
                        PktCompareWith = ObjCommonConfi.m_StrmSrv.GetNextPacket(-1);
                    }
                    PktCompareWith = ObjCommonConfi.m_StrmSrv.
                        GetPreviousPacket(pktUnderValidation.ActualGlobalIndex);
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("The Vbus : " + VbusVolatge.ToString()
                       + " V Range is not within the limit, it should be lesser than vPpsNewMax "
                       + VppsNewMax.ToString() +
                         " V and greater than vPpsNewMin " + VppsNewMin.ToString() + " V.");
                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged; testObj keeps its result, and the index is returned
                // if it had already been set.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Debug,
                "PD3_PPS_Factory-> CheckifOmfFlagSet()" + (e == null ? null : e.ToString()));
            }
            return common_PPs_Status_Pkts_Index;
        } 
        #endregion //OMF flag validation

        /// <summary>
        /// All measurement and grading happen in Configure, so this only returns the result built
        /// there.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {

            }
            catch (Exception objEx)
            {
                ObjQC4.ExceptionHandle(objEx.Message, ObjTestCaseDetails,
                  MethodCategory.Validate);
            }
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
