/*
 * Checks how a source responds to a hard reset on port A. Configure sets up a simulated PD3/PPS
 * contract, picks a fixed-supply PDO to request and checks the request, GoodCRC and PS_RDY
 * exchange. It then steps the eload up, makes the tester send a hard reset and times the VBUS drop
 * on the port B VBUS ADC channel against the captured reset message. ValidateVbusDropTiming grades
 * the vSafe5V and vSafe0V crossings, and the VBUS level 0.7 s after the reset gives a recovery
 * check. All results are built during Configure under one aggregated result, and Validate only
 * attaches that result and stops the streamer. The VBUS drop interrupt is on only while Configure
 * runs.
 */
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using AppFrameWork;
using BeltaRex;

namespace USB_PDModule.SourcePowerTests
{
    class SPT_3_Hard_Reset_Test : TestCase
    {
        private PD3_PPS_Factory PD3_PPS_Object;
        private List<TestCaseHelper.PsTestSelection> PDOList = null;
        /// <summary>
        /// The eload channel used for loading and unloading; 1 selects port A.
        /// </summary>
        int iEloadInd = 1; // Port - A

        /// <summary>
        /// The captured hard reset message; its start time is the reference point for every VBUS
        /// timing below.
        /// </summary>
        private SelvaDex.PDMessage PDhardreset = null;
        PDTestResult vSafe0vTest = null;
        PDTestResult VbusAftertHRTest = null;
        PDTestResult vSafe5vTest = null;
        PDTestResult m_AggregatedTestResult = null;

        public SPT_3_Hard_Reset_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi) : base(objTestCaseDetails, objCommonConfi)
        {
            PD3_PPS_Object = new PD3_PPS_Factory(objCommonConfi);
            m_AggregatedTestResult = new PDTestResult(EnumHelper.GetEnumDescription(objTestCaseDetails.TestCaseEnum), (int)objTestCaseDetails.TestCaseEnum);
        }

        public override bool Configure()
        {
            bool bStatus = true;
            try
            {
                // Switched off again after the try/catch, so it is reset even if Configure throws.
                ObjCommonConfi.objTester.SptVbusDropInterupt(true);

                ReturnStatus rtnResult;
                var adcChMsgList = new List<LSADC_Channel> {
                    LSADC_Channel.VBUS_OverVoltage_VBUS_IN_P1,
                    LSADC_Channel.VBUS_OverVoltage_VBUS_IN_P2 };

                rtnResult = ObjCommonConfi.SimulatePDContract(tstrMode: ControllerConfigEnum.PD3_A_nd_PD3_PPS_Test, tstrRP: RpValue.Minus500mVMinus150mA, msgCfgGrp: null,
                        cfgPDC: new Configure_PDC(MsgType.Source_Capabilities), Testname: ObjTestCaseDetails.DisplayName, ADCcnlList: adcChMsgList);

                // Read before the status check, so it runs even when the contract fails; it must
                // come after SimulatePDContract so the latest source capabilities are on the
                // stream.
                PDOList = ObjCommonConfi.objHelper.GetPDOListFromLastSrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg);

                if (rtnResult.Status)
                {
                    if (PDOList.Count > 0)
                    {
                        int iPDOIndexToTest = 0;

                        // Requesting max voltage to test hard reset
                        for (int iPDOItr = 1; iPDOItr < PDOList.Count; iPDOItr++)
                        {
                            if (PDOList[iPDOItr].Voltage > PDOList[iPDOItr - 1].Voltage &&
                                PDOList[iPDOItr].supplytype != PowerSupplyType.ProgrammablePowerSupplyBatteryAPDO)
                                iPDOIndexToTest = iPDOItr;
                        }

                        // Name and id use the 1-based PDO position, so index 2 shows as "_PDO_3"
                        // with id 3.
                        PDTestResult DebugOutputPOffset = new PDTestResult(ObjTestCaseDetails.DisplayName + "_PDO Type_" +
                            PDOList[iPDOIndexToTest].supplytype.DeclaredName() + "_PDO_" + (iPDOIndexToTest + 1).ToString(), (iPDOIndexToTest + 1));


                        double dRRequestVol = PDOList[iPDOIndexToTest].Voltage;
                        double dRRequestCurr = PDOList[iPDOIndexToTest].CurrentAmp;
                        // The same request is written to two registers; ReqIndex is the PDO's
                        // PsIndex plus one.
                        ObjCommonConfi.objTester.RequestPacketSetting(reg_code: USbRegCode.PDC_PDUT_REGU_1, ReqIndex: (uint)PDOList[iPDOIndexToTest].PsIndex + 1,
                            dRequestVoltage: PDOList[iPDOIndexToTest].Current, dRequestCurrent: PDOList[iPDOIndexToTest].Current, isSinglePort: false,
                            RetUnsupExBitVal: false, IsIgnorePdSpec: true);
                        ObjCommonConfi.objTester.RequestPacketSetting(reg_code: USbRegCode.PDC_PDUT1_REGV_6, ReqIndex: (uint)PDOList[iPDOIndexToTest].PsIndex + 1,
                            dRequestVoltage: PDOList[iPDOIndexToTest].Current, dRequestCurrent: PDOList[iPDOIndexToTest].Current, isSinglePort: false,
                            RetUnsupExBitVal: false, IsIgnorePdSpec: true);
                        // Gives the DUT time to answer so the request exchange is on the CC-line
                        // stream before the sequence checks read it.
                        ObjCommonConfi.Read_All_Packets_Dynamic_Delay(DelaySourceCapabilitiesTimout: 360, DelaySink_Source_Responses: 30);


                        // Validate SNK REQ message has been sent by DUT and accepted by tester then validate pd packet sequence
                        ValidateMsgSeq msgInit = new ValidateMsgSeq(MsgType.PKT_MATCH, true, D2: 0, SopType: SOP_TYPE.SOP_PACKET,
                            Preamble: 0, ptttCheck: MsgTypeSec.Ignore);
                        ValidateMsgSeq vMsgResp = new ValidateMsgSeq(MsgType.BrivatraGoodCrc, false, D2: 0, SopType: SOP_TYPE.SOP_PACKET,
                            Preamble: 0, ptttCheck: MsgTypeSec.Ignore);
                        // PS_RDY is checked only when the request and GoodCRC pair matched; both
                        // checks write into DebugOutputPOffset.
                        if (ObjCommonConfi.objHelper.ValidatePDmsg_VDMmsgSeq(DebugOutputPOffset, ObjCommonConfi.m_StrmSrv.GetCCLineMsg, msgInit, vMsgResp))
                        {
                            // Validate Tester has sent a PS_RDY in response to DUTs GOOD_CRC ; Here stored on BrivatraGoodCrc ID;..
                            msgInit = new ValidateMsgSeq(MsgType.BrivatraGoodCrc, false, D2: 0, SopType: SOP_TYPE.SOP_PACKET,
                                Preamble: 0, ptttCheck: MsgTypeSec.Ignore);
                            vMsgResp = new ValidateMsgSeq(MsgType.PS_RDY, false, D2: 0, SopType: SOP_TYPE.SOP_PACKET,
                                Preamble: 0, ptttCheck: MsgTypeSec.Ignore);
                            ObjCommonConfi.objHelper.ValidatePDmsg_VDMmsgSeq(DebugOutputPOffset, ObjCommonConfi.m_StrmSrv.GetCCLineMsg, msgInit, vMsgResp);
                        }
                        // Runs four times, with 25, 50, 75 and 100 as the stepped eload argument,
                        // waiting 150 ms after each, so about 600 ms of loading comes before the
                        // hard reset.
                        int iTempTime = 25;  // Tested in steps of 25 ; 25, 50, 75, 100
                        while (iTempTime <= 100)
                        {
                            ObjCommonConfi.objTester.ConfigEload(iEloadInd, PDOList[iPDOIndexToTest].Current, true, 0, false, iTempTime, VCONNLoading.VCONNOff, true);
                            iTempTime += 25;
                            ObjCommonConfi.WaitFor(150);
                        }
                        // Verify eload is testing with current power capability under test
                        ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.PD3_RS3_TestHardReset);

                        ObjCommonConfi.Read_All_Packets_Dynamic_Delay(DelaySourceCapabilitiesTimout: 360, DelaySink_Source_Responses: 30);
                        // Sets the eload to zero current once the reset has been sent.
                        ObjCommonConfi.objTester.ConfigEload(iEloadInd, 0, true, 0, true, 0, VCONNLoading.VCONNOff, true);          //eloadFM use 0 current

                        vSafe5vTest = new PDTestResult("vSafe5V Test", 0);
                        vSafe0vTest = new PDTestResult("vSafe0V Test", 1);
                        VbusAftertHRTest = new PDTestResult("VBUS Recovery Test", 2);

                        // Matches a hard reset ordered set on the hard-reset SOP type; a null
                        // result means no reset was seen and the whole group is marked Failed.
                        ValidateMsgSeq PDhardresetMsg = new ValidateMsgSeq(MsgType.PhyHr, true, 0, SOP_TYPE.SOP_Hard_Reset, 0, MsgTypeSec.Ignore);

                        //gets the PD_Hardreset message from Stream get PDMessage
                        PDhardreset = ObjCommonConfi.objHelper.Get_PDMessage(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, PDhardresetMsg, SOP_TYPE.SOP_Hard_Reset);

                        if (PDhardreset != null)
                        {

                            // Get vbus at 0.7 seconds after hard reset message
                            double dTimeToMeasure = 0.7;
                            // Makes sure ADC data is read up to the reset start time plus 1 before
                            // it is searched.
                            FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(PDhardreset.dStartTime + 1);
                            double dMeasuredVolatge = 0.0;
                            double dMeasuredTime = 0.0;
                            // Finds the first tick within 0.7 after the reset where port B VBUS
                            // reaches vSafe0V_Max. Only a positive tick is used; otherwise voltage
                            // and time stay 0, which leads to Warning.
                            var clockIndex = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.VBUS_OverVoltage_VBUS_IN_P2,
                                 PDhardreset.dStartTime, dTimeToMeasure, PDSpecLimits.vSafe0V_Max);
                            if (clockIndex > 0)
                            {
                                dMeasuredTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clockIndex);
                                // Averages VBUS over a 0.05 span at the found time.
                                dMeasuredVolatge = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_OverVoltage_VBUS_IN_P2,
                                dMeasuredTime, .05);
                            }
                            VbusAftertHRTest.MapPacketDetails(PDhardreset);
                            // Passes when the averaged VBUS is above 1.0 V; anything at or below
                            // 1.0 V, including the 0 used when no tick was found, gives Warning.
                            // Both branches record the same text.
                            if (dMeasuredVolatge > 1.0)
                            {
                                VbusAftertHRTest.UpdateTestResult(TestResult.Passed);
                                VbusAftertHRTest.TestDesc += "VBUS measured :" + dMeasuredVolatge.ToString("0.####") + "V, at " + dMeasuredTime.ToString("0.#####") + "s";
                            }
                            else
                            {
                                VbusAftertHRTest.UpdateTestResult(TestResult.Warning);
                                VbusAftertHRTest.TestDesc += "VBUS measured :" + dMeasuredVolatge.ToString("0.####") + "V, at " + dMeasuredTime.ToString("0.#####") + "s";
                            }
                            ValidateVbusDropTiming(vSafe5vTest, vSafe0vTest, PDhardreset.dStartTime);
                        }
                        else
                        {
                            DebugOutputPOffset.UpdateTestResult(TestResult.Failed);
                            DebugOutputPOffset.UpdateTestDesc("Tester unable to initiate hard reset!");
                        }
                        // These three results are added even when no reset was found, and then
                        // they hold only their initial state.
                        DebugOutputPOffset.AddTest(vSafe5vTest);
                        DebugOutputPOffset.AddTest(vSafe0vTest);
                        DebugOutputPOffset.AddTest(VbusAftertHRTest);
                        m_AggregatedTestResult.AddTest(DebugOutputPOffset);
                    }
                }
                else
                {
                    // A failed contract is reported through the factory under the PPS hard reset
                    // enum, and no PDO steps run.
                    PD3_PPS_Object.UpdatePDC_Fail(ComplianceTestEnum.PPS_Hard_Reset, rtnResult);
                }
            }
            catch (Exception ex)
            {
                bStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DiagLog, "PD3_PPS_Factory-> Configure_PPS_Hard_Reset_Test()" + ex);
            }
            ObjCommonConfi.objTester.SptVbusDropInterupt(false);
            ObjCommonConfi.objTester.ConfigEload(0, 0, false, 0, false, 0, VCONNLoading.VCONNOff, true);
            return bStatus;
        }

        /// <summary>
        /// Grades the VBUS drop around the reset time. The search window starts 0.25 before the
        /// reset and lasts 0.65; for example, a reset at 2.0 searches 1.75 to 2.40. Within it, the
        /// code finds the times VBUS on port B reaches 1 V and 5.5 V. Each result passes only when
        /// its crossing time is further from the reset time than its limit (0.275 for vSafe5V, 0.65
        /// for vSafe0V); otherwise it gets Warning. An exception is logged and leaves both results
        /// as they were.
        /// </summary>
        private void ValidateVbusDropTiming(PDTestResult vSafe5vTest, PDTestResult vSafe0vTest, double eloadPktTime)
        {
            try
            {
                double dTimeToMeasure = 0.65;
                double vsafe5in275ms = 0.275;
                double adcTime = 0.25;
                double eloadTimeToMeasure = eloadPktTime - adcTime;
                double vSafe0vTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.VBUS_OverVoltage_VBUS_IN_P2,
                                 eloadTimeToMeasure, dTimeToMeasure, 1));
                double vSafe5vTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.VBUS_OverVoltage_VBUS_IN_P2,
                                 eloadTimeToMeasure, dTimeToMeasure, 5.5));

                // The packet windows are 0.65 for vSafe0V and 0.275 for vSafe5V, both starting at
                // the window start.
                vSafe0vTest.MapPacketDetails(eloadTimeToMeasure, eloadTimeToMeasure + dTimeToMeasure);
                vSafe5vTest.MapPacketDetails(eloadTimeToMeasure, eloadTimeToMeasure + vsafe5in275ms);


                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DiagLog, $"eloadPktTime : {eloadPktTime}, eloadTimeToMeasure : {eloadTimeToMeasure} , vSafe5vTime : {vSafe5vTime} , vSafe0vTime : {vSafe0vTime}");
                if (Math.Abs(vSafe5vTime - eloadPktTime) > vsafe5in275ms)
                {
                    vSafe5vTest.UpdateTestResult(TestResult.Passed);
                    vSafe5vTest.TestDesc += "VBUS measure over vSafe5v [4.75v] range within 275ms after " + eloadPktTime.ToString("0.###") + "s";
                }
                else
                {
                    vSafe5vTest.UpdateTestResult(TestResult.Warning);
                    vSafe5vTest.TestDesc += "VBUS measure over vSafe5v [4.75v] range within 275ms after " + eloadPktTime.ToString("0.###") + "s";
                }

                if (Math.Abs(vSafe0vTime - eloadPktTime) > dTimeToMeasure)
                {
                    vSafe0vTest.UpdateTestResult(TestResult.Passed);
                    vSafe0vTest.TestDesc += "VBUS measure over vSafe0v [0.8v] range within 750ms after " + eloadPktTime.ToString("0.###") + "s";
                }
                else
                {
                    vSafe0vTest.UpdateTestResult(TestResult.Warning);
                    vSafe0vTest.TestDesc += "VBUS measure over vSafe0v [0.8v] range within 750ms after " + eloadPktTime.ToString("0.###") + "s";
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DiagLog, "SPT_3 -->> ValidateVbusDropTiming() -->> " + e);
            }
        }

        public override PDTestResult Validate()
        {
            try
            {
                  // Only attaches what Configure built; if Configure failed early, the aggregated
                  // result is added with no sub-results.
                  ObjTestCaseDetails.TestResultObject.AddTest(m_AggregatedTestResult);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DiagLog, "SPT_3_HardReset -->> Validate() -->>" + ex);
            }
            base.StopStreamer();
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
