/*
 * Runs a USB PD source test that steps an APDO's voltage up and down and checks both the source's
 * replies and the VBUS level. Configure sets up a contract and reads the last Source Capabilities
 * message. For each APDO found there and for each of three load levels, it builds batches of
 * Request and PPS Status messages plus electronic-load commands. It hands each batch to the tester
 * through Exe_PPS_VoltageStep, which then matches the captured CC-line messages to the planned
 * entries. The class-level PacketConfiguration list and the cursors m_LastValidatedPktIndex,
 * LastConfiguredRequestIndex and m_PPS_Status_Occr carry that matching from batch to batch, so
 * entries must be appended in the order their messages are sent. After each APDO,
 * Validate_APDO_RequestMsg_VBUS_Checks turns the matched entries into sub-results, and Validate
 * later attaches the aggregate result and stops the streamer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Diagnostics;

using AppFrameWork;

using TestCaseHelper;

using BeltaRex;
using SelvaDex;

namespace USB_PDModule.SourcePowerTests
{
    /// <summary>
    /// One instance holds all state for a run; its planned-message list and matching cursors keep
    /// growing across every APDO and load level of one Configure call.
    /// </summary>
    internal class SPT_6_PPS_Voltage_Step_Test : TestCase
    {
        /// <summary>
        /// Settling time in seconds, used to build the 1050 ms (1000 + 0.05 * 1000) timeout of the
        /// load-off message that comes before each power-limit ramp.
        /// </summary>
        public static double tPpsTransient = 0.05;
        /// <summary>
        /// Used here to report a failed contract setup through UpdatePDC_Fail.
        /// </summary>
        PD3_PPS_Factory PD3_PPS_Obj;
        /// <summary>
        /// Power objects parsed from the last Source Capabilities message in the capture; filled in
        /// Configure.
        /// </summary>
        List<TestCaseHelper.PsTestSelection> PDOList = null;
        private int iEloadInd = 1;// [1 or 2 for Eload A / Eload B]
        /// <summary>
        /// Collects one PDTestResult per validated APDO; Validate attaches it to the test case
        /// result.
        /// </summary>
        private PDTestResult m_AggregatedTestResult;
        /// <summary>
        /// Count of PPS Status messages already matched; it is passed to the lookup in
        /// ValidatePPSStatus_OMFFlag_Check and goes up by one each time a status message is found
        /// there.
        /// </summary>
        private int m_PPS_Status_Occr = 0;
        /// <summary>
        /// Capture index of the most recently matched request; later searches for requests and
        /// status replies start from here, so matches move forward through the capture.
        /// </summary>
        private int m_LastValidatedPktIndex = 0;
        /// <summary>
        /// Index into PacketConfiguration of the first entry not yet matched;
        /// Validate_APDO_RequestMsg_Checks starts there and then sets it to the list's length.
        /// </summary>
        private int LastConfiguredRequestIndex = 0;
        /// <summary>
        /// Planned messages in send order, each later tagged with the capture index of its matching
        /// message; it links what was sent to what is checked.
        /// </summary>
        List<PPS_Packet_Configuration> PacketConfiguration;
        /// <summary>
        /// Time in seconds after the end of Accept at which VBUS must already be at the requested
        /// level in the point check, unless the PDO-to-APDO case raises it to 0.45 s.
        /// </summary>
        double tPpsSrcTransition = 0.025;//25ms

        /// <summary>
        /// Creates the helper objects and an aggregate result named from the test case enum's
        /// description and numbered by its integer value.
        /// </summary>
        public SPT_6_PPS_Voltage_Step_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            PD3_PPS_Obj = new PD3_PPS_Factory(objCommonConfi);
            PDOList = new List<TestCaseHelper.PsTestSelection>();
            PacketConfiguration = new List<PPS_Packet_Configuration>();
            m_AggregatedTestResult = new PDTestResult(AppFrameWork.EnumHelper.GetEnumDescription(objTestCaseDetails.TestCaseEnum), (int)objTestCaseDetails.TestCaseEnum);
        }

        /// <summary>
        /// Configures the tester for the test case.
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            bool bStatus = true;
            try
            {
                // Reads the VIF element for the port's source power; without it Configure returns
                // false before any contract is set up, though the finally block still runs.
                VIFElementClass vifSrcPdp = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PD_Power_As_Source);
                if (vifSrcPdp == null)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SPT_6 -->> Configure() -->> dSrcPDP_XML", DebLogIdentifier.None);
                    return false;
                }

                double dSrcPDP = vifSrcPdp.SpecVal;
                // The VIF value is divided by 1000 before use, e.g. a stored 27000 becomes 27,
                // which the power-limited load later divides by the APDO maximum voltage.
                dSrcPDP /= 1000;

                // A zero or negative value is treated as an unloaded vendor file: the result is
                // set to error and no tester step runs, but bStatus stays true.
                if (dSrcPDP <= 0)
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Test_ERROR);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Vendor info file was not loaded, Please make sure VIF file is uploaded before running test case !");
                }
                else
                {
                    int iIndex = 0;
                    // Message group shared across batches; Exe_PPS_VoltageStep replaces it with a
                    // fresh CFG_ONLY group after each run, so messages added here before a call go
                    // out with that call's batch.
                    FwMsgGrp m_Msggrp = new FwMsgGrp();
                    m_Msggrp.cfgType = FwMsgCfgType.CFG_ONLY;
                    TestCaseHelper.ReturnStatus objReturn = new TestCaseHelper.ReturnStatus(false);
                    // Lookup key for the last Source Capabilities message on SOP.
                    ValidateMsgSeq validateMsgObj_Last_SrCpMsg = new ValidateMsgSeq(MsgType.PD_SOURCE_CAPAB, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.PWRObject_FixedSupply);

                    // Sets the ADC sub-sampling before the contract is set up, so the VBUS samples
                    // read by the later checks are captured at this ratio.
                    ObjCommonConfi.LSADC_FPGA_SUB_SAMPLE = ModuleHelper.SetSamplingRatio(100);

                    // Sets up a contract with Rp at 1.5 A, answering with Sink Capabilities and
                    // recording the CCA and VBUS channels; the capabilities are read from the
                    // capture right after, before the returned status is checked.
                    objReturn = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.Cfg_ContractSetup, RpValue.Rp_1_5_A, null, new Configure_PDC(MsgType.PD_SINK_CAPAB), ObjTestCaseDetails.DisplayName, true, new List<LSADC_Channel>() { LSADC_Channel.CCA, LSADC_Channel.VBUS });
                    PDMessage m_Msg = ObjCommonConfi.objHelper.Get_PDMessage(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, validateMsgObj_Last_SrCpMsg); // Get the Src Cap Message
                    // PsIndex of each entry, plus one, becomes the object position used in
                    // requests below.
                    PDOList = ObjCommonConfi.objHelper.GetPDOListFromLastSrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg);


                    if (objReturn.Status)
                    {
                        bool bPPSFound = false;
                        List<Configure_PDC> reqconfigList = new List<Configure_PDC>();
                        double dPreviousVoltage = 0;

                        // An empty list means no capabilities were captured; the description is
                        // set but the result is not changed here.
                        if (PDOList.Count > 0)
                        {
                            int StatusQueryInterval = 0;
                            int.TryParse(FWAppObj.FWHost.PropertyBag.GetValue(PropertyItem.PPSStatusQueryIntervalMilliSec.DeclaredName()), out StatusQueryInterval);
                            if (StatusQueryInterval == 0) StatusQueryInterval = 500;

                            // voltStep is passed as the voltage of the opening request of each
                            // load level, 5 V here, not as an increment.
                            double voltStep = 5; // Configure the voltage Step manually for now

                            for (int pdoIndex = 0; pdoIndex < PDOList.Count; pdoIndex++)
                            {
                                // Only APDO entries are exercised; fixed and other supplies are
                                // passed over without a result.
                                if (PDOList[pdoIndex].supplytype == PowerSupplyType.APDO_SUPPLY)
                                {
                                    bPPSFound = true;

                                    // Each APDO gets its own result, named with its supply type
                                    // and one-based list position.
                                    PDTestResult objTestPDO = new PDTestResult("Validating " + PDOList[pdoIndex].supplytype.DeclaredName().ToLower() + " PDO# " + (pdoIndex + 1).ToString(), 0);

                                    // APDOs advertising under 1 A are marked failed and skipped,
                                    // so none of the voltage steps below run for them.
                                    if (PDOList[pdoIndex].CurrentAmp < 1)
                                    {
                                        objTestPDO.UpdateTestResult(TestResult.Test_FAIL);
                                        objTestPDO.UpdateTestDesc("APDO current level is less than minimum current range(1A)");
                                        continue;
                                    }

                                    // The sweep floor is the advertised minimum rounded to two
                                    // decimals but not below 3.3 V; e.g. 3.0 gives 3.3 and 3.35
                                    // stays 3.35.
                                    double dApdoMin = Math.Max(Math.Round(PDOList[pdoIndex].MinVoltage, 2), 3.3);
                                    // Voltage holds the APDO maximum and CurrentAmp its maximum
                                    // current; dApdoMaxLoad is reused below as the current load
                                    // level.
                                    double dApdoMax = PDOList[pdoIndex].Voltage;
                                    double dApdoMaxLoad = PDOList[pdoIndex].CurrentAmp;


                                    // Three load levels: 1 A, half the maximum plus 0.5 A, and the
                                    // maximum, so a 3 A APDO gives 1, 2 and 3 A. At each level the
                                    // voltage increments are 20 mV, 100 mV and 500 mV.
                                    List<double> LoadSteps = new List<double>() { 1, dApdoMaxLoad / 2 + 0.5, dApdoMaxLoad };
                                    List<double> VoltageSteps = new List<double>() { 0.02, 0.1, 0.5 };

                                    // PsIndex is zero-based; the request carries the one-based
                                    // object position.
                                    int iPDOIndex = PDOList[pdoIndex].PsIndex + 1;
                                    string strTestStepApdo = ObjTestCaseDetails.DisplayName.ToString() + "_APDO#" + iPDOIndex.ToString() + " (" + dApdoMin.ToString("##.0###") + " - " + dApdoMax.ToString("##.0###") + "V @ " + dApdoMaxLoad.ToString("##.0###") + "A)";
                                    // The load starts off, so the first request of each APDO is
                                    // made unloaded.
                                    ObjCommonConfi.objTester.ConfigEload(iEloadInd, 0, false, 0);

                                    for (int iLoadSteps = 0; iLoadSteps < LoadSteps.Count; iLoadSteps++)
                                    {
                                        // From here dApdoMaxLoad is the current load level; the
                                        // power-limit block below relies on it holding the last
                                        // level when iLoadSteps is the final index.
                                        dApdoMaxLoad = LoadSteps[iLoadSteps];

                                        // Sends an opening request at voltStep with the new
                                        // current. After 100 ms it turns the load on at 80% of
                                        // that current, then allows 250 ms to settle; e.g. at 2 A
                                        // the load is set to 1.6 A.
                                        ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.CFG_REQ_RDO, (uint)iPDOIndex, voltStep, dApdoMaxLoad);
                                        ObjCommonConfi.WaitFor(100);
                                        ObjCommonConfi.objTester.ConfigEload(iEloadInd, dApdoMaxLoad * 0.8, true, 0, true, 100);
                                        ObjCommonConfi.WaitFor(250);

                                        dPreviousVoltage = dApdoMin;
                                        bool bEnablePPSstatusTransition = false;

                                        // Records that opening request with a load factor of 1.
                                        // For the first APDO this is entry 0, which the VBUS pass
                                        // skips but uses as the previous voltage of the first
                                        // request it checks.
                                        PacketConfiguration.Add(new PPS_Packet_Configuration(MsgType.PD_SOURCE_REQ, PD_Controller_Helper.ParameteriseCurrentValue(dApdoMaxLoad),
                                                          PD_Controller_Helper.ParameteriseVoltageValue(voltStep), iPDOIndex, 1));

                                        // For each increment, one batch sweeps up from the floor
                                        // to the maximum and back down, then is sent and matched.
                                        for (int iTrVoltages = 0; iTrVoltages < VoltageSteps.Count; iTrVoltages++)
                                        {
                                            double dTransitionValue = VoltageSteps[iTrVoltages];

                                            PDTestResult objTransitionValue = new PDTestResult("Running voltage step - " + dTransitionValue.ToString() + "V", 0);

                                            // An abort returns false at once; the finally block
                                            // still waits and switches the load off.
                                            if (IsTestAborted(ObjTestCaseDetails.TestResultObject)) return false;
                                            string str_update = strTestStepApdo + ";\nRunning step : " + dTransitionValue.ToString("##.0###") + "V @ " + dApdoMaxLoad.ToString("##.0###") + "A";
                                            // The status text shows the APDO label, the voltage
                                            // increment and the current level; the on-screen label
                                            // also adds the current time.
                                            FWAppObj.FWHost.StatusMessage = str_update;
                                            ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel(str_update + "\n" + DateTime.Now.ToString());


                                            Configure_PDC reqPkt;
                                            // Upward sweep. The next voltage is computed in units
                                            // of 0.1 mV and truncated, holding each value to four
                                            // decimals. E.g. floor 3.3, maximum 5.9 and step 0.5
                                            // give 3.3, 3.8, 4.3, 4.8, 5.3 and 5.8, and 6.3 ends
                                            // the loop, so the maximum is requested only when it
                                            // lies on that grid.
                                            for (double voltage = dApdoMin; voltage <= dApdoMax; voltage = (int)(dTransitionValue * 10000 + voltage * 10000) / 10000.0)
                                            {
                                                // Each upward request is recorded with a load factor
                                                // of 0.8 and both flags true; the downward ones
                                                // below differ only in the last flag.
                                                PacketConfiguration.Add(new PPS_Packet_Configuration(MsgType.PD_SOURCE_REQ, PD_Controller_Helper.ParameteriseCurrentValue(dApdoMaxLoad),
                                                           PD_Controller_Helper.ParameteriseVoltageValue(voltage), iPDOIndex, 0.8, true, true));

                                                bEnablePPSstatusTransition = true;
                                                // The batch list carries the current level, the
                                                // largest load level and the voltage for each
                                                // request.
                                                reqconfigList.Add(new Configure_PDC((uint)iPDOIndex, dApdoMaxLoad, LoadSteps.Last(), voltage));

                                                // A PPS Status query follows the first request of
                                                // the sweep, the one at the floor voltage.
                                                if (voltage == dApdoMin)
                                                {
                                                    reqPkt = new Configure_PDC(MsgType.PD_PPS_STATUS);
                                                    reqconfigList.Add(reqPkt);
                                                }
                                                if (IsTestAborted(ObjTestCaseDetails.TestResultObject)) return false;

                                            }

                                            // Downward sweep from the maximum while still at or
                                            // above the floor, with the same truncation; e.g. 5.9
                                            // with step 0.5 gives 5.9, 5.4, 4.9, 4.4, 3.9 and 3.4,
                                            // and 2.9 ends it.
                                            double voltageTest = dApdoMax;
                                            while (voltageTest >= dApdoMin)
                                            {
                                                PacketConfiguration.Add(new PPS_Packet_Configuration(MsgType.PD_SOURCE_REQ, PD_Controller_Helper.ParameteriseCurrentValue(dApdoMaxLoad),
                                                           PD_Controller_Helper.ParameteriseVoltageValue(voltageTest), iPDOIndex, 0.8, true, false));
                                                reqconfigList.Add(new Configure_PDC((uint)iPDOIndex, dApdoMaxLoad, LoadSteps.Last(), voltageTest));

                                                voltageTest = (int)(voltageTest * 10000 - dTransitionValue * 10000) / 10000.0;

                                                if (IsTestAborted(ObjTestCaseDetails.TestResultObject)) return false;
                                            }
                                            // Sends the batch with 100 ms intervals, appends a
                                            // trailing PPS Status query and matches the capture;
                                            // on return reqconfigList is empty and m_Msggrp is a
                                            // new group.
                                            Exe_PPS_VoltageStep(ref reqconfigList, ref m_Msggrp, true, 100, PacketConfiguration);

                                        }

                                        // run OMF and decrement current level
                                        if (iLoadSteps == LoadSteps.Count - 1)
                                        {
                                            // Power-limit ramp, run only after the last load
                                            // level. For a power-limited APDO the factor makes the
                                            // load PDP / Vmax minus 0.15 A: PDP 27, Vmax 11 V and
                                            // 3 A give 27 / 11 / 3 ≈ 0.818, so the load is 3 ×
                                            // 0.818 − 0.15 ≈ 2.30 A. Otherwise the load is the
                                            // maximum less 0.15 A, e.g. 2.85 A.
                                            double dPDOCurCorrFactor = 1;
                                            if (PDOList[pdoIndex].m_PPS_PowerLimited)
                                            {
                                                dPDOCurCorrFactor = (dSrcPDP / dApdoMax) / dApdoMaxLoad;
                                            }

                                            if (IsTestAborted(ObjTestCaseDetails.TestResultObject)) return false;
                                            dApdoMaxLoad = dApdoMaxLoad * dPDOCurCorrFactor - 0.15;

                                            iIndex = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;

                                            // Queues a status query, a load-off message with a
                                            // 1050 ms timeout, a four-step ramp up to the reduced
                                            // load, and a second status query. Exe_PPS_VoltageStep
                                            // sends these ahead of the request for the maximum
                                            // voltage.
                                            AddGetPPSMsg(ref m_Msggrp, 100, PacketConfiguration);
                                            AddEloadConfigMsg(ref m_Msggrp, 0, true, 0, 1000 + tPpsTransient * 1000);
                                            ApplyLoadInSteps(m_Msggrp, dApdoMaxLoad);

                                            // Both validation passes act only on Request and PPS
                                            // Status entries, so they pass over this PPS_ENABLE
                                            // entry.
                                            PacketConfiguration.Add(new PPS_Packet_Configuration(MsgType.PD_PPS_ENABLE, PD_Controller_Helper.ParameteriseCurrentValue(dApdoMaxLoad),
                                                 0, 0, 0.8, true, true));

                                            AddGetPPSMsg(ref m_Msggrp, 100, PacketConfiguration);

                                            // Request at the maximum voltage, with the reduced
                                            // current as both the operating and the maximum value;
                                            // its record uses dPDOCurCorrFactor as the load
                                            // factor.
                                            reqconfigList.Add(new Configure_PDC((uint)iPDOIndex, dApdoMaxLoad, dApdoMaxLoad, dApdoMax));

                                            PacketConfiguration.Add(new PPS_Packet_Configuration(MsgType.PD_SOURCE_REQ, PD_Controller_Helper.ParameteriseCurrentValue(dApdoMaxLoad),
                                                         PD_Controller_Helper.ParameteriseVoltageValue(dApdoMax), iPDOIndex, dPDOCurCorrFactor, true, true));


                                            // Sent without a trailing status query and with 500 ms
                                            // intervals, followed by 1 s of settling before the
                                            // second ramp.
                                            Exe_PPS_VoltageStep(ref reqconfigList, ref m_Msggrp, false, 500, PacketConfiguration);
                                            ObjCommonConfi.WaitFor(1000);

                                            iIndex = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;

                                            // The same sequence again, this time ending with a
                                            // request back at the floor voltage, so the reduced
                                            // load is applied at both ends of the range.
                                            AddGetPPSMsg(ref m_Msggrp, 100, PacketConfiguration);
                                            AddEloadConfigMsg(ref m_Msggrp, 0, true, 0, 1000 + tPpsTransient * 1000);
                                            ApplyLoadInSteps(m_Msggrp, dApdoMaxLoad);

                                            PacketConfiguration.Add(new PPS_Packet_Configuration(MsgType.PD_PPS_ENABLE, PD_Controller_Helper.ParameteriseCurrentValue(dApdoMaxLoad),
                                                0, 0, 0.8, true, true));

                                            AddGetPPSMsg(ref m_Msggrp, 100, PacketConfiguration);

                                            reqconfigList.Add(new Configure_PDC((uint)iPDOIndex, dApdoMaxLoad, dApdoMaxLoad, dApdoMin));

                                            PacketConfiguration.Add(new PPS_Packet_Configuration(MsgType.PD_SOURCE_REQ,
                                                 PD_Controller_Helper.ParameteriseCurrentValue(dApdoMaxLoad),
                                                 PD_Controller_Helper.ParameteriseVoltageValue(dApdoMin), iPDOIndex, dPDOCurCorrFactor, true, true));

                                            Exe_PPS_VoltageStep(ref reqconfigList, ref m_Msggrp, false, 500, PacketConfiguration);
                                            ObjCommonConfi.WaitFor(1000);

                                        }
                                    }

                                    // After all load levels the load is switched off and the
                                    // planned list is checked against the capture.
                                    ObjCommonConfi.objTester.ConfigEload(iEloadInd, 0, false, 0);
                                    ObjCommonConfi.WaitFor(1000);
                                    // The result for this APDO is added to the aggregate whatever
                                    // its sub-checks report.
                                    Validate_APDO_RequestMsg_VBUS_Checks(objTestPDO, PacketConfiguration);
                                    m_AggregatedTestResult.AddTest(objTestPDO);


                                }
                            }
                        }
                        else
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Could not find the Source Capability messages. Please verify the test setup and re-run the test if required");
                        }

                        // bPPSFound stays false when no APDO was seen, including when the list is
                        // empty, so both descriptions may be written.
                        if (!bPPSFound)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("No APDO found in DUT");
                        }
                    }
                    else
                    {
                        // A failed contract setup is reported through the factory with the
                        // returned status.
                        PD3_PPS_Obj.UpdatePDC_Fail(ComplianceTestEnum.SPT_TEST_6, objReturn);
                    }
                }


            }
            catch (Exception exc)
            {
                bStatus = false;
                // An exception sets bStatus false; results already added to the aggregate stay
                // there.
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(exc);
            }
            finally
            {
                // This delay and the load shutdown run on every exit, including an exception, a
                // user abort and a missing VIF element.
                ObjCommonConfi.WaitFor(2500);
                ObjCommonConfi.objTester.ConfigEload(iEloadInd, 0, false, 0);
            }
            return bStatus;
        }

        /// <summary>
        /// Checks the host's stop flag; on a stop it marks the given result as error with an abort
        /// description and returns true, and Configure then returns at once.
        /// </summary>
        private bool IsTestAborted(PDTestResult testObj)
        {

            bool bStatus = false;
            if (FWAppObj.FWHost.StopRunSequence)
            {
                testObj.UpdateTestResult(TestResult.Test_ERROR);
                testObj.UpdateTestDesc("This test was aborted by user.");
                bStatus = true;
            }
            return bStatus;
        }
        /// <summary>
        /// Configures the tester to send a packet with the requested voltage.
        /// </summary>
        /// <param name="reqconfig"></param>
        public void AddPdoConfigMsg(List<Configure_PDC> reqconfig, ref FwMsgGrp msgGrp, double interPktTimeInterval, List<PPS_Packet_Configuration> packetConfiguration)
        {
            try
            {

                ObjCommonConfi.objTester.IsTesterCommEn = false;// Disable Rx and Tx thread operations in the testeer.
                FwMsgCfg m_Cfgobj = null;
                // Builds one tester message per Request entry and delegates PPS Status entries to
                // AddGetPPSMsg; entries of other categories add nothing.
                for (int i = 0; i < reqconfig.Count; i++)
                {

                    if (reqconfig[i].msgCategory == MsgType.PD_PPS_STATUS)
                    {
                        AddGetPPSMsg(ref msgGrp, 100, packetConfiguration);
                        // AddGetPPSMsg turns tester communication back on when it finishes, so it
                        // is switched off again before the next message is built.
                        ObjCommonConfi.objTester.IsTesterCommEn = false;

                    }
                    else if (reqconfig[i].msgCategory == MsgType.PD_SOURCE_REQ)
                    {
                        // Request message on SOP. The third header argument is 1 here and 0 for
                        // the status query, matching the single payload word added below.
                        m_Cfgobj = new FwMsgCfg(true, true, SelvaDex.SOP_TYPE.SOP, false);
                        m_Cfgobj.UpdateHeader(MsgType.PD_SOURCE_REQ, 2, 1);
                        // TxTimer takes the inter-packet interval, truncated to a whole number by
                        // the uint cast.
                        m_Cfgobj.TxTimer = (uint)interPktTimeInterval;

                        // With a debugger attached, each request is logged through the exception
                        // logger with its list index, object position, voltage and current.
                        if (Debugger.IsAttached) PD3_PPS_Factory.LogExceptionIntoDebugLogger(new Exception(string.Format("{0}> Request : PDO# :{1} , Voltage :{2}V, Current :{3}", i, reqconfig[i].PDOIndex, reqconfig[i].dVoltage, reqconfig[i].OperCurrent)));
                        // This call fills m_databuffer_PDC with the request encoding; only its
                        // last four bytes are used below.
                        ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.CFG_REQ_RDO, reqconfig[i].PDOIndex, reqconfig[i].dVoltage, reqconfig[i].OperCurrent, reqconfig[i].setCapMismatchbit,
                            reqconfig[i].SetUnchunkedExtnSupp);
                        byte[] msgdata = ObjCommonConfi.objTester.m_databuffer_PDC;
                        // Assembles the last four buffer bytes, lowest first, into one word; a
                        // buffer ending 0x11, 0x22, 0x33, 0x44 gives 0x44332211.
                        uint data = ((uint)msgdata[msgdata.Length - 1] << 24) | ((uint)msgdata[msgdata.Length - 2] << 16) | ((uint)msgdata[msgdata.Length - 3] << 8) | msgdata[msgdata.Length - 4];
                        m_Cfgobj.UpdatePayload(new List<uint>() { data });
                        msgGrp.msgList.Add(m_Cfgobj);
                    }
                }
            }
            catch (Exception exc)
            {
                // Errors are logged, and messages built before the error stay in the group.
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(exc);
            }
            ObjCommonConfi.objTester.IsTesterCommEn = true;// Enable Rx and Tx thread operations in the testeer.
        }
        /// <summary>
        /// Configures the tester to send a request PPS Status message
        /// </summary>
        /// <param name="msgGrp"></param>
        public void AddGetPPSMsg(ref FwMsgGrp msgGrp, double deltaTime, List<PPS_Packet_Configuration> pktConfig)
        {
            FwMsgCfg m_Cfgobj = null;
            try
            {
                ObjCommonConfi.objTester.IsTesterCommEn = false;// Disable Rx and Tx thread operations in the testeer.
                m_Cfgobj = new FwMsgCfg(true, true, SelvaDex.SOP_TYPE.SOP, false);// create a empty message.
                // Status query with no payload, so the third header argument is 0.
                m_Cfgobj.UpdateHeader(MsgType.PD_PPS_STATUS, 2, 0);
                m_Cfgobj.TxTimer = (uint)deltaTime;
                msgGrp.msgList.Add(m_Cfgobj);
                // Each status query queued here also appends a PPS Status entry to the planned
                // list, so each query sent has an entry for the matching step.
                pktConfig.Add(new PPS_Packet_Configuration(MsgType.PD_PPS_STATUS, 0, 0, 0, 0.8, true, true));
            }
            catch (Exception exc)
            {
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(exc);
            }
            // Re-enables communication even after an exception.
            ObjCommonConfi.objTester.IsTesterCommEn = true;
        }

        /// <summary>
        /// Raises the load in four messages to 25%, 50%, 74% and 100% of dCrnt, each with a 500 ms
        /// timeout; e.g. 2.3 A gives about 0.58, 1.15, 1.70 and 2.3 A.
        /// </summary>
        private void ApplyLoadInSteps(FwMsgGrp fwMsgGrp, double dCrnt)
        {
            AddEloadConfigMsg(ref fwMsgGrp, dCrnt * 0.25, true, 100, 500);
            AddEloadConfigMsg(ref fwMsgGrp, dCrnt * 0.50, true, 100, 500);
            AddEloadConfigMsg(ref fwMsgGrp, dCrnt * 0.74, true, 100, 500);
            AddEloadConfigMsg(ref fwMsgGrp, dCrnt * 1.00, true, 100, 500);
        }

        /// <summary>
        /// Matches entries added since the previous call to captured messages. A request is looked
        /// up from the last matched capture index by voltage, object position and current; a match
        /// stores its capture index on the entry and advances the cursor. A status entry takes the
        /// index of the reply found by ValidatePPSStatus_OMFFlag_Check. Unmatched entries are left
        /// without an index.
        /// </summary>
        public void Validate_APDO_RequestMsg_Checks(List<PPS_Packet_Configuration> packetConfiguration)
        {
            try
            {
                List<PDMessage> ccLineMsgList = ObjCommonConfi.m_StrmSrv.GetCCLineMsg;
                //For the requests send from tester
                for (int iPktsfgCnt = LastConfiguredRequestIndex; iPktsfgCnt < packetConfiguration.Count; iPktsfgCnt++)
                {
                    if (packetConfiguration[iPktsfgCnt].MsgType == MsgType.PD_SOURCE_REQ)
                    {
                        int indReq = ObjCommonConfi.objHelper.GetApdoRequestPacket(ccLineMsgList, m_LastValidatedPktIndex,
                          packetConfiguration[iPktsfgCnt].ConfiguredVoltage, packetConfiguration[iPktsfgCnt].PdoIndex, packetConfiguration[iPktsfgCnt].ConfiguredCurrent);
                        if (indReq != -1)
                        {
                            packetConfiguration[iPktsfgCnt].SetCCLinePacketIndex = indReq;
                            m_LastValidatedPktIndex = indReq;
                        }
                    }
                    else if (packetConfiguration[iPktsfgCnt].MsgType == MsgType.PD_PPS_STATUS)
                    {
                        int statusIndex = ValidatePPSStatus_OMFFlag_Check(ccLineMsgList);
                        // Only a positive index is stored, so a reply at capture index 0 is
                        // handled like no reply.
                        if (statusIndex > 0) packetConfiguration[iPktsfgCnt].SetCCLinePacketIndex = statusIndex;
                    }
                }
            }
            catch (Exception e)
            {
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(e);
            }
            // Set after the loop even on an exception, so the same entries are not matched again.
            LastConfiguredRequestIndex = packetConfiguration.Count;
        }

        /// <summary>
        /// Looks up a PPS Status message using the occurrence counter and the last matched index.
        /// If it is found, the counter is advanced and the reply after it is searched for. Returns
        /// the reply's capture index, or -1 if either message is not found.
        /// </summary>
        private int ValidatePPSStatus_OMFFlag_Check(List<PDMessage> ccLineMsgList)
        {
            int result = -1;
            ValidateMsgSeq ppsStatusMessage_1 = new ValidateMsgSeq(MsgType.PD_PPS_STATUS, true, m_PPS_Status_Occr, SOP_TYPE.SOP, m_LastValidatedPktIndex, MsgTypeSec.PWRObject_FixedSupply);
            PDMessage ppsMessage = ObjCommonConfi.objHelper.Get_PDMessage(ccLineMsgList, ppsStatusMessage_1);

            if (ppsMessage == null)
            {
                result = -1;
            }
            else
            {

                // Counted as soon as the status message is found, even if no reply follows.
                m_PPS_Status_Occr++;

                int treqNextIndex = 0;
                // The reply search starts at the message after the status request.
                PDMessage srcRdyMsg = ObjCommonConfi.objHelper.GetPDMsgResponseFromList(ccLineMsgList, ppsMessage.MsgInd + 1,
                                ppsStatusMessage_1, out treqNextIndex, true, true);
                if (srcRdyMsg != null)
                {
                    PDOElement pdoEle = null;
                    UsbPDHelper.TryGetPayloadMsgElement(srcRdyMsg.PdoList, PDOEnum.OMF_PPSStatusFlags, out pdoEle);

                    // The returned index is the reply's; Validate_APDO_RequestMsg_VBUS_Checks
                    // reads the flags from that message.
                    result = srcRdyMsg.MsgInd;
                }
                else
                {
                    result = -1;
                }
            }
            return result;
        }


        /// <summary>
        /// Configure the tester to send a message to eload and configure the eload sink profile.
        /// </summary>
        /// <param name="msgGrp"></param>
        /// <param name="dLoadCurr_A"></param>
        /// <param name="turnOnOffLoad"></param>
        private void AddEloadConfigMsg(ref FwMsgGrp msgGrp, double dLoadCurr_A, bool turnOnOffLoad, int iPercentSnkCrnt = 100, double iTimeoutMilliSec = 500)
        {
            // Builds a group message that replays an electronic-load setting.
            try
            {
                ObjCommonConfi.objTester.IsTesterCommEn = false;// Disable Rx and Tx thread operations in the testeer.
                FwMsgCfg m_Cfgobj = null;
                m_Cfgobj = new FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                // ConfigEload, called with its fifth argument false, leaves its command bytes in
                // m_databuffer_PDC; they become the message content, and RxExpTimer takes the
                // timeout, e.g. 1050 ms for the load-off step.
                ObjCommonConfi.objTester.ConfigEload(iEloadInd, dLoadCurr_A, turnOnOffLoad, 0, false, iPercentSnkCrnt);
                m_Cfgobj.MsgHdrPld = ObjCommonConfi.objTester.m_databuffer_PDC.ToList();
                m_Cfgobj.RxExpTimer = (uint)iTimeoutMilliSec;
                msgGrp.msgList.Add(m_Cfgobj);
            }
            catch (Exception exc)
            {
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(exc);
            }
            ObjCommonConfi.objTester.IsTesterCommEn = true;// Enable Rx and Tx thread operations in the testeer.
        }


        /// <summary>
        /// Runs one batch. It clears the tester's group messages and adds Request messages from
        /// reqconfig after anything already queued in msgGrp, plus an optional status query. It
        /// then loads the group, sets the controller configuration to CFIG_VDM, calls
        /// VerifyIfFwConfigurationExecuted(10) and matches the capture. Afterwards the caller's
        /// list is cleared and msgGrp is replaced with a fresh CFG_ONLY group, even after an
        /// exception.
        /// </summary>
        private void Exe_PPS_VoltageStep(ref List<Configure_PDC> reqconfig, ref FwMsgGrp msgGrp, bool appendPPSStatusMsg, double interPktTimeInterval, List<PPS_Packet_Configuration> packetConfiguration)
        {
            try
            {
                ObjCommonConfi.ClearConfigGroupMsgs();
                ObjCommonConfi.objTester.IsTesterCommEn = false;
                // Configure the tester.
                AddPdoConfigMsg(reqconfig, ref msgGrp, interPktTimeInterval, packetConfiguration);

                if (appendPPSStatusMsg)
                {
                    Configure_PDC reqPktStatus = new Configure_PDC(MsgType.PD_PPS_STATUS);
                    // This status entry is added to reqconfig after its messages were built and is
                    // cleared at the end, so only AddGetPPSMsg's group message and planned entry
                    // take effect.
                    reqconfig.Add(reqPktStatus);
                    AddGetPPSMsg(ref msgGrp, interPktTimeInterval, packetConfiguration);
                }

                ObjCommonConfi.objTester.IsTesterCommEn = true;

                // The group reaches the tester only here, after communication is re-enabled; the
                // 100 ms wait comes before the controller configuration is set.
                ObjCommonConfi.objTester.ConfigGroupMsgs(msgGrp);
                ObjCommonConfi.WaitFor(100);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.CFIG_VDM);
                ObjCommonConfi.VerifyIfFwConfigurationExecuted(10);
                // Matching runs right after execution, so it sees the capture as it stands at this
                // point.
                Validate_APDO_RequestMsg_Checks(packetConfiguration);

            }
            catch (Exception exc)
            {
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(exc);
            }

            reqconfig.Clear();
            msgGrp = new FwMsgGrp();
            msgGrp.cfgType = FwMsgCfgType.CFG_ONLY;
            ObjCommonConfi.objTester.IsTesterCommEn = true;

        }

        /// <summary>
        /// Walks the capture after a request, collecting in order: the source's GoodCRC (skipping
        /// retransmitted tester requests), its Accept, the tester's GoodCRC (skipping repeated
        /// Accepts), its PS_RDY, and the tester's GoodCRC (skipping repeated PS_RDY). After that,
        /// Accept, PS_RDY and GoodCRC are passed over until another message ends the walk. Any
        /// unexpected message ends it early. The ref outputs must start null, because the checks
        /// below test them for null.
        /// </summary>
        private ReturnStatus GetRequestSequenceMsgs(int msgReqInd, ref PDMessage msgAcc, ref PDMessage msgPsRdy, ref PDMessage msgReqGc, ref PDMessage msgAccGc, ref PDMessage msgPSRdyGc, bool IsPpsTransitionLarge)
        {
            ReturnStatus objStatus = new ReturnStatus(false);
            try
            {
                bool bIsAcceptRcvd = false;
                bool bIsPsRdyRcvd = false;
                bool bIsGoodCrcFound = false;
                bool bIsAccGCRcvd = false;
                bool bIsPSRdyGCRcvd = false;
                for (int iMsgInd = msgReqInd + 1; iMsgInd < ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count; iMsgInd++)
                {
                    PDMessage pdMsg = ObjCommonConfi.m_StrmSrv.GetCCLineMsg[iMsgInd];

                    if (!bIsGoodCrcFound)
                    {
                        if (pdMsg.msgType == MsgType.PD_GOOD_CRC && !pdMsg.IsTesterMsg)
                        {
                            msgReqGc = pdMsg;
                            bIsGoodCrcFound = true;
                            continue;
                        }
                        else if (pdMsg.msgType == MsgType.PD_SOURCE_REQ && pdMsg.IsTesterMsg)
                        {
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else if (!bIsAcceptRcvd)
                    {
                        if (pdMsg.msgType == MsgType.PD_REQ_ACCEPT && !pdMsg.IsTesterMsg)
                        {
                            msgAcc = pdMsg;
                            bIsAcceptRcvd = true;
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else if (!bIsAccGCRcvd)
                    {
                        if (pdMsg.msgType == MsgType.PD_GOOD_CRC && pdMsg.IsTesterMsg)
                        {
                            msgAccGc = pdMsg;
                            bIsAccGCRcvd = true;
                            continue;
                        }
                        else if (pdMsg.msgType == MsgType.PD_REQ_ACCEPT && !pdMsg.IsTesterMsg)
                        {
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else if (!bIsPsRdyRcvd)
                    {
                        if (pdMsg.msgType == MsgType.PD_SOURCE_READY && !pdMsg.IsTesterMsg)
                        {
                            msgPsRdy = pdMsg;
                            bIsPsRdyRcvd = true;
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else if (!bIsPSRdyGCRcvd)
                    {
                        if (pdMsg.msgType == MsgType.PD_GOOD_CRC && pdMsg.IsTesterMsg)
                        {
                            msgPSRdyGc = pdMsg;
                            bIsPSRdyGCRcvd = true;
                            continue;
                        }
                        else if (pdMsg.msgType == MsgType.PD_SOURCE_READY && !pdMsg.IsTesterMsg)
                        {
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        if (bIsGoodCrcFound)
                        {
                            if (pdMsg.msgType == MsgType.PD_SOURCE_REQ)
                                break;
                            else if (pdMsg.msgType == MsgType.PD_REQ_ACCEPT ||
                                pdMsg.msgType == MsgType.PD_SOURCE_READY ||
                                pdMsg.msgType == MsgType.PD_GOOD_CRC)
                                continue;
                            else
                                break;
                        }
                        else
                            break;
                    }
                }

                // If a source message is absent the step fails; if a tester GoodCRC is absent it
                // is marked as error.
                if ((msgReqGc == null || msgAcc == null || msgPsRdy == null))
                {
                    objStatus.PDCtestRes = TestResult.Test_FAIL;
                    objStatus.Status = false;
                    objStatus.UpdateError("DUT message response missing. Verify protocol capture and confirm the failure");
                    return objStatus;
                }
                else if (msgAccGc == null || msgPSRdyGc == null)
                {
                    objStatus.PDCtestRes = TestResult.Test_ERROR;
                    objStatus.Status = false;
                    objStatus.UpdateError("Tester message response missing. Verify protocol capture and confirm the failure");
                    return objStatus;
                }
                else
                {
                    objStatus.PDCtestRes = TestResult.Test_PASS;

                    // The time from the end of Accept to the start of PS_RDY must not exceed 25
                    // ms, or 275 ms for a large step. E.g. Accept ending at 1.000 s and PS_RDY
                    // starting at 1.030 s gives 30 ms: a fail for a small step, a pass for a large
                    // one.
                    double tPpsSrcTransition = 0.025;

                    if (IsPpsTransitionLarge)
                        tPpsSrcTransition = 0.275; // 250ms  + 25 ms extra

                    double tMsgTransition = msgPsRdy.dStartTime - msgAcc.dStopTime;

                    if (tMsgTransition > tPpsSrcTransition)
                    {
                        objStatus.PDCtestRes = TestResult.Test_FAIL;
                        objStatus.Status = false;
                        objStatus.UpdateError("DUT took longer than tPpsSrcTrans [" + tPpsSrcTransition.ToString() + "s] to transition between requested voltages :" + tMsgTransition.ToString() + "s at time :" + msgPsRdy.dStartTime.ToString() + "s");

                        return objStatus;
                    }

                    objStatus.Status = true;
                }
            }
            catch (Exception exc)
            {
                objStatus.Status = false;
                objStatus.UpdateError("Unknwon error occured. Verify protocol capture and confirm the failure");
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(exc);
            }
            return objStatus;

        }

        /// <summary>
        /// Checks one matched request: its reply sequence and timing, VBUS before and after against
        /// limits around the previous and requested voltages, the VBUS level a set time after
        /// Accept, and, for steps over 0.5 V with CheckSlewRate set, the slew rate. Verdicts go to
        /// secTest; the returned status turns false only on an exception.
        /// </summary>
        private ReturnStatus VerifyAPDO_ReqSeq_VBUSRange(ref PDSecTest secTest, int msgReqInd, double dVoltPrevInput, bool isPDOtoAPDO = false, bool CheckSlewRate = false, bool CheckCrt = true, double CurrentLoad = 0)
        {
            ReturnStatus objSts = new ReturnStatus(true);
            try
            {
                bool bIsLargeTransition = false;

                PDMessage msgReq = ObjCommonConfi.m_StrmSrv.GetCCLineMsg[msgReqInd];
                PDOElement pdoEle = null, opCurVal = null;
                // The requested voltage and current come from the captured request's payload, not
                // from the planned entry.
                UsbPDHelper.TryGetPayloadMsgElement(msgReq.PdoList, PDOEnum.OutputVoltage_Req, out pdoEle);
                UsbPDHelper.TryGetPayloadMsgElement(msgReq.PdoList, PDOEnum.OpCurrent_Req, out opCurVal);

                // A change of more than 0.5 V counts as large and relaxes the Accept to PS_RDY
                // limit; e.g. 5.0 to 5.5 V is not large, while 5.0 to 5.6 V is.
                double transAmt = Math.Abs(dVoltPrevInput - pdoEle.DecValue);
                if (transAmt > 0.5) bIsLargeTransition = true;

                PDMessage msgAcc = null, msgPsRdy = null, msgReqGc = null, msgAccGc = null, msgPSRdyGc = null;
                ReturnStatus objSeqSts = GetRequestSequenceMsgs(msgReqInd, ref msgAcc, ref msgPsRdy, ref msgReqGc, ref msgAccGc, ref msgPSRdyGc, bIsLargeTransition);
                if (!objSeqSts.Status)
                {
                    // A broken or late sequence records its verdict and stops further checks for
                    // this request.
                    secTest.UpdateTestDesc(objSeqSts.GetError(), msgReqInd + 1);
                    secTest.UpdateTestResult(objSeqSts.PDCtestRes);
                    return objSts;
                }
                else
                {
                    double dStart = 0, dStop = 0, dTixStart = 0, dTixStop = 0, dFinStart = 0, dFinStop = 0, dIniLoLim = 0, dInhiLim = 0, dFinLoLim = 0, dFinhiLim = 0,
                        dLoadLoLim = 0, dLoadHiLim = 0;



                    // CheckIfADCDataRead is given a time one second past the final GoodCRC before
                    // any average is read.
                    FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(msgPSRdyGc.dStopTime + 1);
                    // Averages a 50 ms VBUS window ending at the request and a 50 ms window
                    // starting 10 ms after the final GoodCRC; the first out value is compared with
                    // the lower limit and the second with the upper limit.
                    dTixStart = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, msgReq.dStartTime - 0.05, 0.05, out dStart, out dStop);
                    dTixStop = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS, msgPSRdyGc.dStopTime + 0.01, 0.05, out dFinStart, out dFinStop);
                    // Limits use argument 5 around the previous and requested voltages; when a
                    // reading falls outside them, a second pair computed with 10 decides between
                    // fail and invalid.
                    ModuleHelper.GetValueLimits(dVoltPrevInput, 5, out dIniLoLim, out dInhiLim);
                    ModuleHelper.GetValueLimits(pdoEle.DecValue, 5, out dFinLoLim, out dFinhiLim);
                    ModuleHelper.GetValueLimits(CurrentLoad, 10, out dLoadLoLim, out dLoadHiLim);
                    dLoadLoLim -= 0.15;
                    dLoadHiLim += 0.15;

                    // The before and after averages, rounded to 1 mV, must differ by at least 5
                    // mV, and a difference under 7 mV is marked invalid; e.g. 5.000 V and 5.006 V
                    // differ by 6 mV and are marked invalid.
                    double dDiff = Math.Round(Math.Abs(dTixStart - dTixStop), 3);
                    double maxDrop = 0.007;
                    double minDrop = 0.005;
                    string strDrop = "Voltage did not change by atleast 8mv after request message, Previous Voltage before request at :" + dTixStart.ToString("##.0###") + "V at time " + (msgReq.dStartTime - 0.05).ToString() + "s, Voltage level after PsRdy message :" + dTixStop.ToString("##.0###") + "V at time" + msgPSRdyGc.dStopTime.ToString() + "s";

                    if (dDiff < minDrop)
                    {

                        secTest.UpdateTestResult(TestResult.Test_FAIL);
                        secTest.UpdateTestDesc(strDrop, msgReq.MsgInd + 1);

                    }
                    else if (dDiff < maxDrop)
                    {
                        secTest.UpdateTestResult(TestResult.Test_INVALID);
                        secTest.UpdateTestDesc(strDrop, msgReq.MsgInd + 1);                       
                    }
                    string str_update = "";
                    TestResult t_Res = TestResult.Test_ERROR;


                    double dInRngLoLim = 0, dInRngHiLim = 0, InRngLimLo = 0, InRngLimHi = 0;

                    ModuleHelper.GetValueLimits(dVoltPrevInput, 10, out dInRngLoLim, out dInRngHiLim);
                    ModuleHelper.GetValueLimits(pdoEle.DecValue, 10, out InRngLimLo, out InRngLimHi);

                    str_update = "";
                    t_Res = TestResult.Test_ERROR;

                    // Any out value outside the first limit pair gives fail if it is also outside
                    // the second pair and invalid otherwise; all values inside give pass.
                    if ((dStart < dIniLoLim) || (dStop > dInhiLim) || (dFinStart < dFinLoLim) || (dFinStop > dFinhiLim))
                    {
                        if ((dStart < dInRngLoLim) || (dStop > dInRngHiLim) || (dFinStart < InRngLimLo) || (dFinStop > InRngLimHi))
                            t_Res = TestResult.Test_FAIL;
                        else
                            t_Res = TestResult.Test_INVALID;
                    }
                    else
                        t_Res = TestResult.Test_PASS;

                    str_update = "Requested ( " + pdoEle.DecValue.ToString("#0.0###") + " V - " + opCurVal.DecValue.ToString("#0.0###") + " A)";

                    string strTempPacket = dStart.ToString("##.0###") + "~" + dStop.ToString("##.0###") + "V, ";
                    string strTempTicks = dFinStart.ToString("##.0###") + "~" + dFinStop.ToString("##.0###") + "V, ";

                    str_update += ",Initial VBUS voltage level = " + strTempPacket + " Limit: (" + dIniLoLim.ToString("##.0###") + "V ~ " + dInhiLim.ToString("##.0###") + "V )";
                    str_update += ",Final VBUS voltage level = " + strTempTicks + " Limit: (" + dFinLoLim.ToString("##.0###") + "V ~ " + dFinhiLim.ToString("##.0###") + "V )";
                    str_update += ",REQ message index = " + msgReqInd.ToString() + "at time " + msgPSRdyGc.dStopTime.ToString("##.0####") + "s";

                    secTest.UpdateTestDesc(str_update, msgReq.MsgInd + 1);
                    secTest.UpdateTestResult(t_Res);
                    // Later checks run only while the sub-test result is still pass.
                    if (secTest.GetTestResult() != TestResult.Test_PASS)
                        return objSts;

                    double dSrcRdyMsgVolt = 0;
                    // VBUS is sampled once at the end of Accept plus 25 ms, or plus 450 ms when
                    // isPDOtoAPDO is set.
                    double tTransition = tPpsSrcTransition;

                    if (isPDOtoAPDO) tTransition = 0.45;

                    dSrcRdyMsgVolt = FWAppObj.FWHost.RTDataManager.GetValueAtTime((int)LSADC_Channel.VBUS, msgAcc.dStopTime + tTransition);

                    // A reading outside the final limits counts only when PS_RDY started before
                    // that sample time; otherwise the step passes.
                    if ((dSrcRdyMsgVolt < dFinLoLim || dSrcRdyMsgVolt > dFinhiLim) &&
                        (msgPsRdy.dStartTime - msgAcc.dStopTime) < tTransition)
                    {
                        if (dSrcRdyMsgVolt < InRngLimLo || dSrcRdyMsgVolt > InRngLimHi)
                            t_Res = TestResult.Test_FAIL;
                        else
                            t_Res = TestResult.Test_INVALID;

                        string strMsg = "Vbus Voltage After PPS-Transition time of accept message (" + ModuleHelper.FormatTime(tTransition, Units.mS) + "):" + dSrcRdyMsgVolt.ToString("##.0###") + " Limit: (" + dFinLoLim.ToString("##.0###") + "V ~ " + dFinhiLim.ToString("##.0###") + "V )";
                        strMsg += " Time interval between Accept and PsRdy measure at " + ModuleHelper.FormatTime(msgPsRdy.dStartTime - msgAcc.dStopTime, Units.mS);
                        secTest.UpdateTestDesc(strMsg);
                        secTest.UpdateTestResult(t_Res);
                    }
                    else
                        secTest.UpdateTestResult(TestResult.Test_PASS);

                    if (secTest.GetTestResult() != TestResult.Test_PASS)
                        return objSts;

                    // The slew check uses the measured VBUS change, not the requested one, and
                    // runs only when that change exceeds 0.5 V.
                    transAmt = Math.Abs(dTixStart - dTixStop);
                    if (transAmt > 0.5 && CheckSlewRate)
                    {
                        double Me1_Slw = 0, f1_Slw = 0;
                        double tTrSt = msgPsRdy.dStartTime - msgReq.dStartTime;

                        // The rate is taken from the request start to the PS_RDY start. A value of
                        // zero or less is reported as an error, and a value above 30 mV/µs as a
                        // fail.
                        ModuleHelper.Get_Avg_SlewRate(LSADC_Channel.VBUS, msgReq.dStartTime, tTrSt, 0, ref f1_Slw, ref Me1_Slw);

                        if (Me1_Slw <= 0)
                        {
                            secTest.UpdateTestResult(TestResult.Test_ERROR);
                            secTest.UpdateTestDesc("Unable to compute slew rate between " + (msgReq.dStartTime - 1).ToString() + " s ~" + (msgReq.dStartTime + 1).ToString() + "s, please rerun test case !");
                        }
                        else
                        {
                            if (Me1_Slw > 30)
                                secTest.UpdateTestResult(TestResult.Test_FAIL);
                            else
                                secTest.UpdateTestResult(TestResult.Test_PASS);

                            secTest.UpdateTestDesc("Vbus max measured slew rate for " + msgReq.MsgDesc + " is " + Me1_Slw.ToString("##.##") + "mv/μs expected to be < 30 mv/μs");
                        }


                    }

                }
            }
            catch (Exception exc)
            {
                objSts.Status = false;
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(exc);
            }

            return objSts;
        }

        /// <summary>
        /// Turns the planned list into sub-tests under PdoTestResutls, one for each Request and PPS
        /// Status entry, starting at index 1 and including entries from earlier APDOs on each call.
        /// A request's previous voltage is the voltage of the last matched request entry or, for
        /// the first matched one, of the entry just before it.
        /// </summary>
        public void Validate_APDO_RequestMsg_VBUS_Checks(PDTestResult PdoTestResutls, List<PPS_Packet_Configuration> packetConfiguration, string testStepID = "")
        {
            try
            {
                List<PDMessage> ccLineMsgList = ObjCommonConfi.m_StrmSrv.GetCCLineMsg;
                int initialReqIndex = -1;
                // True only while index 1 is processed, since it is cleared at the end of every
                // iteration; it is passed as isPDOtoAPDO, widening the VBUS sample time to 450 ms
                // for that entry alone.
                bool bIsLargeTransition = true;
                for (int iPktsfgCnt = 1; iPktsfgCnt < packetConfiguration.Count; iPktsfgCnt++)
                {
                    if (packetConfiguration[iPktsfgCnt].MsgType == MsgType.PD_SOURCE_REQ)
                    {
                        // Planned voltage and current are converted back through
                        // PD_Controller_Helper for the sub-test name.
                        double requestedVoltage = PD_Controller_Helper.GetVoltageValue(packetConfiguration[iPktsfgCnt].ConfiguredVoltage);
                        double requestedCurrent = PD_Controller_Helper.GetCurentValue(packetConfiguration[iPktsfgCnt].ConfiguredCurrent);
                        PDSecTest pdoTest = new PDSecTest(testStepID + "Validate request message and vbus voltage range [" +
                            requestedVoltage.ToString("0.##") + "V and " + requestedCurrent.ToString("0.##") + "A]", "", TestResult.Test_NOT_DONE);
                        if (packetConfiguration[iPktsfgCnt].IsProtocolIndexFound)
                        {
                            int indReq = packetConfiguration[iPktsfgCnt].PacketIndex;
                            // An index past the capture's end, or one that does not point at a
                            // request, leaves the sub-test as not done.
                            if (indReq < ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count)
                            {
                                PDMessage reqMsgLine = ObjCommonConfi.m_StrmSrv.GetCCLineMsg[indReq];
                                if (reqMsgLine.msgType == MsgType.PD_SOURCE_REQ)
                                {
                                    if (initialReqIndex == -1)
                                    {
                                        initialReqIndex = iPktsfgCnt - 1;
                                    }
                                    // Slew checking is requested for every request; the load
                                    // argument is the requested current times the entry's load
                                    // factor, e.g. 2 A at 0.8 gives 1.6 A.
                                    VerifyAPDO_ReqSeq_VBUSRange(ref pdoTest, indReq, PD_Controller_Helper.GetVoltageValue(packetConfiguration[initialReqIndex].ConfiguredVoltage),
                                       bIsLargeTransition, true, packetConfiguration[iPktsfgCnt].IsLoadValidationRequried, requestedCurrent * packetConfiguration[iPktsfgCnt].LoadPercentage);
                                    initialReqIndex = iPktsfgCnt;
                                    PDOElement opCurVal = null;
                                    UsbPDHelper.TryGetPayloadMsgElement(reqMsgLine.PdoList, PDOEnum.OutputVoltage_Req, out opCurVal);
                                }
                            }

                        }
                        else
                        {
                            pdoTest.UpdateTestResult(TestResult.Test_FAIL);
                            pdoTest.UpdateTestDesc("Request message for voltage " + PD_Controller_Helper.GetVoltageValue(packetConfiguration[iPktsfgCnt].ConfiguredVoltage).ToString() +
                                "V and Current" + PD_Controller_Helper.GetCurentValue(packetConfiguration[iPktsfgCnt].ConfiguredCurrent).ToString() + "A missing for PDO#" +
                                packetConfiguration[iPktsfgCnt].PdoIndex.ToString() + ". Verify the protocol capture to confirm the failure");
                        }
                        PdoTestResutls.AddSecTest(pdoTest);
                    }
                    else if (packetConfiguration[iPktsfgCnt].MsgType == MsgType.PD_PPS_STATUS)
                    {
                        PDSecTest objTest = new PDSecTest("Validate OMF flag in PPS Status message", "", TestResult.Test_NOT_DONE);
                        if (packetConfiguration[iPktsfgCnt].IsProtocolIndexFound)
                        {
                            PDMessage srcRdyMsg = ObjCommonConfi.m_StrmSrv.GetCCLineMsg[packetConfiguration[iPktsfgCnt].PacketIndex];
                            PDOElement pdoEle = null;
                            UsbPDHelper.TryGetPayloadMsgElement(srcRdyMsg.PdoList, PDOEnum.OMF_PPSStatusFlags, out pdoEle);

                            // Passes when the bit selected by mask 0x08 in the status flags value
                            // is clear and fails when it is set.
                            if ((pdoEle.ParamValue & 0x08u) == 0)
                            {
                                objTest.UpdateTestResult(TestResult.Test_PASS);
                                objTest.UpdateTestDesc("PPS Status contains valid value for OMF Flag #" + srcRdyMsg.MsgInd.ToString(), srcRdyMsg.MsgInd + 1);
                            }
                            else
                            {
                                objTest.UpdateTestResult(TestResult.Test_FAIL);
                                objTest.UpdateTestDesc("PPS Status contains invalid value for OMF Flag #" + srcRdyMsg.MsgInd.ToString(), srcRdyMsg.MsgInd + 1);
                            }
                            // Only positive capture indices are added to the message references.
                            if (srcRdyMsg.MsgInd > 0)
                            {
                                objTest.MsgRefList.Add(srcRdyMsg.MsgInd);
                            }
                        }
                        else
                        {
                            // A status entry with no matched reply fails.
                            objTest.UpdateTestResult(TestResult.Test_FAIL);
                            objTest.UpdateTestDesc("DUT did not repond with a PPS status message");
                        }
                        PdoTestResutls.AddSecTest(objTest);
                    }

                    bIsLargeTransition = false;
                }
            }
            catch (Exception exc)
            {
                // An exception marks the whole APDO result as failed; sub-tests added before it
                // remain.
                PdoTestResutls.UpdateTestResult(TestResult.Test_FAIL);
                PdoTestResutls.UpdateTestDesc("Unrecoverable error occurred while executing test case. Please report this error to Northwind (support@northwind.example) along with the log file (C:\\Northwind\\AppData\\DebugLogger.log)");
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(exc);
            }
        }

        /// <summary>
        /// Validates the test case response with the stored data in the protocol file.
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {

            // No protocol checking happens here: the per-APDO results were built during Configure,
            // so only the aggregate is attached.
            try
            {
                ObjTestCaseDetails.TestResultObject.AddTest(m_AggregatedTestResult);

            }
            catch (Exception exc)
            {
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(exc);
            }

            // The streamer is stopped even if attaching the result throws, because that exception
            // is caught above.
            base.StopStreamer();
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
