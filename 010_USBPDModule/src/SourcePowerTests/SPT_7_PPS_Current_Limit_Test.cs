/*
 * Runs a PPS current-limit test against the source under test. Configure builds a PD contract and,
 * for each selected APDO and each configured voltage, current and load step size, drives stepped
 * electronic-load ramps, voltage sweeps and current-changing request sequences. Validate then
 * walks the same nested loops over the captured CC-line and eload packets, pairs each stimulus
 * with its packets and VBUS/IBUS ADC samples, and grades them against PDSpecLimits bands into
 * nested PDTestResult objects. The packet cursors (prevPktIndex, pktIndex, m_lastCcLinePktIndex)
 * only move forward, so validation must visit the stimuli in the order Configure issued them.
 */
extern alias DpAux;
extern alias USBLib;
using AppFrameWork;
using SelvaDex;
using NorveVo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TestCaseHelper;
using USBLib::BeltaRex;
using DpAux::DPAuxDecoder;
using USB_PDModule.QCTestCases;
using TestResult = AppFrameWork.TestResult;

namespace USB_PDModule.SourcePowerTests
{
    /// <summary>
    /// Overrides TestCase's Configure and Validate. Configure fills PdoConfigInfo and PDOList and
    /// Validate reads them back, so Validate depends on Configure having run first on the same
    /// instance.
    /// </summary>
    class SPT_7_PPS_Current_Limit_Test : TestCase
    {
        /// <summary>
        /// ADC channel index passed to RTDataManager for bus current; every IBUS average, maximum
        /// and settled value in this class reads this channel.
        /// </summary>
        private const int IBUS_ADC_CHANNEL = 0;
        /// <summary>
        /// ADC channel index for VBUS samples. It is used for the step-5 range check, the transient
        /// voltage checks and the request-sequence voltage bands.
        /// </summary>
        private const int VBUS_ADC_CHANNEL = 3;

        /// <summary>
        /// Created from the shared tester configuration in the constructor. It supplies the step-5
        /// load ramps (LoadCurrent), the search through captured eload packets
        /// (GetEloadPacketIndex) and the PPS status flag lookup (CheckifOmfFlagSet).
        /// </summary>
        PD3_PPS_Factory pd3_pps_obj;

        /// <summary>
        /// Electronic-load index handed to ConfigEload when Configure switches the load off between
        /// steps and again at the end.
        /// </summary>
        int iEloadInd = 0;
        /// <summary>
        /// Source PDO list decoded from the last source-capabilities packet during Configure. Both
        /// Configure and validation index it by each configuration's PdoIndex, so it is null until
        /// Configure has reached that point.
        /// </summary>
        List<PsTestSelection> PDOList = null;
        /// <summary>
        /// Per-PDO lists of voltages, currents and load step sizes, taken from
        /// ModuleHelper.PDOConfiguration. Configure and validation iterate them in the same nested
        /// order, and that shared order keeps stimuli and captured packets lined up.
        /// </summary>
        List<PPS_CL_Configuration> PdoConfigInfo;
        /// <summary>
        /// Packet index shared by the step-5 eload search and the step-6h request search. The
        /// step-6 loop declares a local with the same name, so it leaves this field alone.
        /// </summary>
        int pktIndex;
        /// <summary>
        /// Voltage (V) that triggers the step-6f voltage sweep for a configured voltage level, in
        /// addition to the APDO's own minimum.
        /// </summary>
        double m_CLMinimumVoltage = 3.5;
        /// <summary>
        /// Multiplied by the current in A × 1000 to give the stop point of the step-6 load ramp;
        /// for 3 A this is 3000 × 0.8 = 2400.
        /// </summary>
        double m_CL_LoadDecrementStop = 0.8; //stop load decrement at 80% of configured current
        /// <summary>
        /// Default delay in seconds after the Accept message at which VerifyAPDO_ReqSeq_VBUSRange
        /// samples VBUS once. A PDO-to-APDO sequence replaces it with 0.450 s.
        /// </summary>
        double tPpsSrcTransition = 0.025;
        /// <summary>
        /// Warning percentage passed to every PDSpecLimits band lookup, which returns pass limits
        /// and warning limits for the value given.
        /// </summary>
        int m_WarningLevelPerc = 10;
        /// <summary>
        /// Forward-only cursor into the CC-line message list. ValidateRequestMessage searches after
        /// it and moves it to each request it finds, so those calls must follow the order in which
        /// the requests were sent.
        /// </summary>
        int m_lastCcLinePktIndex = 0;
        /// <summary>
        /// Collects one result per validated PDO; Validate attaches it to the test case result once
        /// the validation walk has finished.
        /// </summary>
        PDTestResult m_AggregatedTestResult = null;
        /// <summary>
        /// Locates Request/Accept/PS_RDY sequences in the capture for a given PDO number, current
        /// and voltage. Both step-5 grading and ValidateRequestMessage use it.
        /// </summary>
        QC_PPS_Helper PpsHelper = null;

        /// <summary>
        /// Builds the helpers and the aggregated result. The result is named from the test enum's
        /// description and numbered with the enum's integer value.
        /// </summary>
        public SPT_7_PPS_Current_Limit_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            pd3_pps_obj = new PD3_PPS_Factory(objCommonConfi);
            PpsHelper = new QC_PPS_Helper();
            m_AggregatedTestResult = new PDTestResult(EnumHelper.GetEnumDescription(objTestCaseDetails.TestCaseEnum), (int)objTestCaseDetails.TestCaseEnum);
        }

        /// <summary>
        /// Runs the stimulus for all selected APDOs. It returns false only when an exception
        /// escapes; a failed contract or a missing configuration is written into result objects
        /// instead. The cleanup after the try block runs on every path.
        /// </summary>
        public override bool Configure()
        {
            bool retVal = true;
            try
            {
                //Configure PD Tester
                ObjCommonConfi.objTester.SptVbusDropInterupt(true);
                // Both tester switches set here, the VBUS drop interrupt and the eload index
                // setting, are reverted after the try block whether or not an exception occurred.
                ObjCommonConfi.objTester.SetEloadIndexToFwHandel(true);
                // Only the PD and STATUS message categories are configured for CC1 capture, and
                // this happens before the contract is simulated.
                ObjCommonConfi.m_StrmSrv.ConfigureMessageFilter(new List<SelvaDex.MsgCatagory>()
               { MsgCatagory.PD, MsgCatagory.STATUS }, CommunicationPORT.CC1);

                //Check if any APDO is selected.
                if (ModuleHelper.PDOConfiguration != null)
                {
                    // A null configuration means no APDO was chosen. That case takes the else
                    // branch below and ends in an NA result, not an exception.
                    PdoConfigInfo = ModuleHelper.PDOConfiguration;
                    //Send capability message and wait for SrcRdy/PPS status packet. 
                    ReturnStatus ret = ObjCommonConfi.SimulatePDContract(SelvaDex.ControllerConfigEnum.CC1, SelvaDex.RpValue.rp1_5A, null, new Configure_PDC(SelvaDex.MsgType.Src_Cap), ObjTestCaseDetails.DisplayName, true,
                    new List<AppFrameWork.LSADC_Channel>() { AppFrameWork.LSADC_Channel.LSADC_IBUS, AppFrameWork.LSADC_Channel.LSADC_VBUS },
                    true, 2, 8);
                    // Stays false when the contract fails or when no configured PdoIndex points at
                    // an APDO. In either case the test description reports that no APDO was found.
                    bool isAPDO = false;
                    //Fetch the PD object list from last 
                    PDOList = ObjCommonConfi.objHelper.GetPDOListFromLastSrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg);
                    // PDOList is read before this check, so it holds the last source-capabilities
                    // packet's list even when the contract failed. The stimuli themselves only run
                    // after a successful contract.
                    if (ret.Status)
                    {
                        for (int pdoInd = 0; pdoInd < PdoConfigInfo.Count; pdoInd++)
                        {
                            // PdoIndex is used directly as an index into PDOList. An index past
                            // the advertised list throws, and Configure's handler catches it, so
                            // no further stimuli are sent.
                            int pdoIndex = PdoConfigInfo[pdoInd].PdoIndex;
                            //Check if the selected PS is APDO
                            if (PDOList[pdoIndex].supplytype == SelvaDex.PowerSupplyType.Apdo)
                            {
                                // Only APDO entries get stimuli; other configured entries are
                                // passed over here without a result.
                                isAPDO = true;
                                var listCrnt = PdoConfigInfo[pdoInd].ListCrnt;
                                var listVolt = PdoConfigInfo[pdoInd].ListVolt;
                                var listCrntStep = PdoConfigInfo[pdoInd].ListCrntStep;
                                // Passed to each step-5 LoadCurrent call and then read by the
                                // position of a step size in steps 6 and 6h. It therefore needs an
                                // entry for each step size before the second loop runs, and it is
                                // cleared after each current level.
                                List<byte> loopcount = new List<byte>();

                                foreach (var volt in listVolt)
                                {
                                    foreach (var crnt in listCrnt)
                                    {
                                        // Step 5: for each step size, LoadCurrent applies a
                                        // step-up/step-down load profile at this voltage and
                                        // current. After 3 s the load is switched off, so each
                                        // profile starts from no load.
                                        foreach (var crntStep in listCrntStep)
                                        {
                                            // The arguments -1 and 6.5 are passed through
                                            // unchanged. The PDO is identified by its index into
                                            // PDOList, not by its PDO number.
                                            pd3_pps_obj.LoadCurrent(PDOList, pdoIndex, volt, crnt, crntStep, loopcount, -1, 6.5, EloadMode.STEP_UP_STEP_DOWN);
                                            ObjCommonConfi.WaitFor(3000);
                                            ObjCommonConfi.objTester.ConfigEload(iEloadInd, 0, true);
                                        }
                                        // Step 6 runs after all step-5 profiles for this current,
                                        // in the same step-size order, which is the order
                                        // validation expects.
                                        foreach (var crntStep in listCrntStep)
                                        {
                                            // Uses the byte recorded for the same step size.
                                            // IndexOf returns the first match, so a repeated step
                                            // size reuses the first entry.
                                            ExecuteStep6(PDOList, pdoIndex, volt, crnt, crntStep, loopcount[listCrntStep.IndexOf(crntStep)]);
                                            ObjCommonConfi.WaitFor(3000);
                                            ObjCommonConfi.objTester.ConfigEload(iEloadInd, 0, true);
                                        }
                                        // Exact double comparison: the configured voltage must
                                        // equal the APDO minimum rounded to three decimals, or 3.5
                                        // V. For example, a minimum stored as 3.29999 rounds to
                                        // 3.3 and matches a configured 3.3.
                                        if ((volt == Math.Round(PDOList[pdoIndex].MinVoltage, 3)) |
                                                volt == m_CLMinimumVoltage)
                                        {
                                            // Passes the configured voltage as the sweep's lower
                                            // end and the APDO maximum as the upper end.
                                            ExecuteStep6f(pdoIndex, crnt, volt, PDOList[pdoIndex].Voltage);
                                            ObjCommonConfi.WaitFor(3000);
                                        }
                                        // Exact comparison with the PDO's CurrentAmp, so step 6h
                                        // runs only for the current level equal to the advertised
                                        // current.
                                        if (crnt == PDOList[pdoIndex].CurrentAmp)
                                        {
                                            // Uses the first step size's loop byte, whatever step
                                            // sizes are configured.
                                            ExecuteStep6h(pdoIndex, crnt, loopcount[0], PDOList[pdoIndex].Voltage);
                                            ObjCommonConfi.WaitFor(3000);
                                        }
                                        // Clearing here lets the next current level refill the
                                        // list from index 0.
                                        loopcount.Clear();
                                    }
                                }
                            }
                        }
                        // Called once, after every APDO has been exercised, and only on a
                        // successful contract.
                        ObjCommonConfi.objTester.InsertAssertionMessageListTimestamp(1, 1);
                    }
                    else
                    {
                        // A failed contract is recorded on the TC_PD30_UFCS_START_CL test case
                        // entry through UpdatePDC_Fail, not on this test's own result.
                        UpdatePDC_Fail(TestCaseHelper.ComplianceTestEnum.TC_PD30_UFCS_START_CL, ret);
                    }
                    if (!isAPDO)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("No APDO found in DUT");
                    }
                }
                else
                {
                    // With no configuration at all the test is marked NA and the contract is never
                    // attempted; Configure still returns true.
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NA);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Please select the required APDOs to execute this test case.");
                }
            }
            catch (Exception ex)
            {
                // Only an exception makes Configure return false; the cleanup below still runs.
                retVal = false;
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(ex);
            }
            ObjCommonConfi.objTester.SptVbusDropInterupt(false);
            // Runs on every path, including NA and exceptions, so each call to Configure spends at
            // least 30 s here.
            ObjCommonConfi.WaitFor(30000);//wait for Vbus to stablize
            ObjCommonConfi.objTester.SetEloadIndexToFwHandel(false);
            // The load at iEloadInd is switched off last, after the firmware eload setting has
            // been reverted.
            ObjCommonConfi.objTester.ConfigEload(iEloadInd, 0, false);//disable load
            return retVal;
        }

        /// <summary>
        /// Copies a status onto the first selected test case whose enum matches testEnum.
        /// Unselected entries are ignored, nothing changes when there is no match, and exceptions
        /// are only logged.
        /// </summary>
        private void UpdatePDC_Fail(TestCaseHelper.ComplianceTestEnum testEnum, ReturnStatus stat)
        {
            try
            {
                for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                {
                    TestCaseDetails objTestcase = ModuleHelper.TestCaseList[i];
                    if (objTestcase.IsSelected)
                    {
                        if (objTestcase.TestCaseEnum == testEnum)
                        {
                            objTestcase.TestResultObject.UpdateTestResult(stat.PDCtestRes);
                            objTestcase.TestResultObject.UpdateTestDesc(stat.GetError());
                            // Stops at the first match, so a duplicate entry further down the list
                            // is left unchanged.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Replays Configure's loops over the capture. For each PDO, voltage and current it grades
        /// step 5 and step 6 per step size, then 6f and 6h under the same conditions Configure
        /// used, building a PDO → voltage → current result tree inside m_AggregatedTestResult. Any
        /// exception ends the rest of the walk and is only logged, so later PDOs get no result.
        /// </summary>
        public void Validate_CL_TestCase(List<PPS_CL_Configuration> PdoConfigInfo, TestCaseDetails objTestCaseDetails)
        {
            try
            {
                // Cursor into the assertion (eload) message list. It is incremented before each
                // step, so a search starts past the packet the previous step consumed.
                int prevPktIndex = -1;
                ObjCommonConfi.m_StrmSrv.GetNextPacket(-1, CommunicationPORT.CC1);
                foreach (var item in PdoConfigInfo)
                {
                    var listCrnt = item.ListCrnt;
                    var listVolt = item.ListVolt;
                    var listCrntStep = item.ListCrntStep;
                    // PdoIndex must be valid in the PDOList that Configure filled; an invalid
                    // index throws and ends the walk.
                    PsTestSelection pdos = PDOList[item.PdoIndex];

                    // PsIndex + 1 turns the zero-based supply index into the PDO number shown in
                    // results and requests.
                    PDTestResult pdoResult = new PDTestResult(String.Format("Validating {0} PDO# {1}",
                        pdos.supplytype.DeclaredName().ToLower(),
                        (pdos.PsIndex + 1)), 0);
                    foreach (var volt in listVolt)
                    {
                        PDTestResult voltResult = new PDTestResult("Voltage level " + volt.ToString() + "V", 0);
                        foreach (var crnt in listCrnt)
                        {
                            PDTestResult currResult = new PDTestResult("Current level " + crnt.ToString() + "A", 0);
                            // Maps each step size to the load level reached in step 5, and step 6
                            // for a step size runs only if this map has its entry. Adding the same
                            // step size twice throws, which ends the whole walk through the outer
                            // handler.
                            Dictionary<double, double> DicVbusLimit = new Dictionary<double, double>();
                            //Validations for step : 5
                            foreach (var crntStep in listCrntStep)
                            {
                                // Moves the search past the packet that ended the previous step
                                // size.
                                prevPktIndex++;
                                PDTestResult step5Result = new PDTestResult(string.Format("Step 5 - Current step size {0}A", crntStep), 0);

                                bool IsValid = false;
                                // Starting offset below the target current: 0.250 A normally and
                                // 0.350 A for a 0.500 A step, the same offsets ExecuteStep6 uses.
                                double currOffset = 0.250;
                                if (crntStep == 0.500)
                                    currOffset = 0.350;
                                // Decimal arithmetic keeps the expected load levels exact.
                                // Example: crnt 3.0 A with a 0.1 A step starts at 2.750 A and then
                                // expects 2.850, 2.950 and so on until the load returns to 0.
                                decimal nextCrntLimit = Math.Round(((decimal)crnt - (decimal)currOffset), 3);
                                // Value of the closing eload packet; a packet configured with this
                                // load (0) marks the end of the step-5 ramp.
                                double prevEloadCrnt = 0.0;
                                int prevMsgInd = 0;
                                int prevMsgType = 0;
                                // Loops once per eload packet of the ramp. It leaves by break
                                // either when no further packet is found (Incomplete) or when the
                                // zero-load packet is reached.
                                while (!IsValid)
                                {
                                    PDMessage ReqMsg = null, psRdyMsg = null, accMsg = null;
                                    //Validate Request sequence msg's.
                                    ReturnStatus retStatus = PpsHelper.GetRequestPacketSequence(pdos.PsIndex + 1, crnt, volt, out ReqMsg, out psRdyMsg, out accMsg);
                                    // The request sequence is looked up again on every pass and
                                    // rewrites this step's result and description each time, so
                                    // the VBUS check further down can replace the Pass written
                                    // here.
                                    if (retStatus.Status)
                                    {

                                        step5Result.UpdateTestResult(TestResult.Pass);
                                        step5Result.UpdateTestDesc(" Request message for PDO Index :" + (pdos.PsIndex + 1).ToString() +
                                            " Voltage:" + volt.ToString() + " Current:" + crnt.ToString());
                                    }
                                    else
                                    {
                                        step5Result.UpdateTestResult(retStatus.PDCtestRes);
                                        step5Result.UpdateTestDesc(retStatus.GetError() + " Request message for PDO Index :" + (pdos.PsIndex + 1).ToString() +
                                            " Voltage:" + volt.ToString() + " Current:" + crnt.ToString());
                                    }
                                    // Finds the next eload packet after prevPktIndex with the
                                    // expected load. prevMsgType changes from 0 to 1 after the
                                    // first pass, and prevMsgInd carries the last packet's message
                                    // index into the next search.
                                    pktIndex = pd3_pps_obj.GetEloadPacketIndex(prevPktIndex, nextCrntLimit, (decimal)prevEloadCrnt, prevMsgType, prevMsgInd);
                                    // A negative index means the ramp packet was not found. The
                                    // step becomes Incomplete and no limit is recorded, which
                                    // later fails step 6 for this step size.
                                    if (pktIndex < 0)
                                    {
                                        step5Result.UpdateTestResult(TestResult.Incomplete);
                                        step5Result.UpdateTestDesc(String.Format("Eload packet for load {0}A not detected after eload packet index #{1}",
                                            nextCrntLimit, prevPktIndex));
                                        break;
                                    }
                                    prevPktIndex = pktIndex; //update pkt index so far processed
                                    // The found index addresses the assertion message list, not
                                    // the CC-line list.
                                    PDMessage elMsgs1 = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[prevPktIndex];
                                    prevMsgInd = elMsgs1.MsgInd;
                                    //Check if the load value is the final one (ie 0)
                                    if (elMsgs1.EloadConfiguredLoad == prevEloadCrnt)
                                    {
                                        // Records the last level reached before the load returned
                                        // to zero as one step below the next expected level.
                                        // Example: if 3.050 A was expected when the zero packet
                                        // arrived, with a 0.1 A step, 2.950 A is stored.
                                        DicVbusLimit.Add(crntStep, Math.Round((double)nextCrntLimit - crntStep, 3));
                                        IsValid = true;
                                        break;
                                    }
                                    // Advances the expected load by one step before VBUS is
                                    // checked for the packet just found.
                                    nextCrntLimit = Math.Round(nextCrntLimit + (decimal)crntStep, 3);
                                    //Check if vbus is the set value as per fw logs @ ~5% tolerance
                                    double vbusMeasuredAvg, vbusMeasuredMax;
                                    // Samples VBUS for 50 ms starting 50 ms after the eload packet
                                    // starts, giving an average and a maximum.
                                    FWAppObj.FWHost.RTDataManager.GetAverageValue(VBUS_ADC_CHANNEL, elMsgs1.dStartTime + 0.050, 0.050, out vbusMeasuredAvg, out vbusMeasuredMax);
                                    double minVoltage, maxVoltage, minWarningVoltage, maxWarningVoltage;
                                    minVoltage = pdos.MinVoltage;
                                    maxVoltage = pdos.Voltage;
                                    // The pass band is the APDO's own range [MinVoltage, Voltage],
                                    // and the warning band widens it by 5 % each side. Example: a
                                    // 3.3–11 V APDO warns between 3.135 and 3.3 V or between 11
                                    // and 11.55 V, and fails beyond.
                                    minWarningVoltage = minVoltage * 0.95;
                                    maxWarningVoltage = maxVoltage * 1.05;
                                    // Compares the average against the lower limit and the maximum
                                    // against the upper one, so a brief dip that leaves the
                                    // average above the minimum still passes.
                                    if (vbusMeasuredAvg < minVoltage || vbusMeasuredMax > maxVoltage)
                                    {
                                        if (vbusMeasuredAvg < minWarningVoltage || vbusMeasuredMax > maxWarningVoltage)
                                        {
                                            step5Result.UpdateTestResult(TestResult.Fail);
                                        }
                                        else
                                        {
                                            step5Result.UpdateTestResult(TestResult.Warning);
                                        }
                                        step5Result.UpdateTestDesc(String.Format("5.h Measured vbus voltage range :{0} ~ {1}V, APDO valid voltage rage [{2} ~ {3}V]",
                                            Math.Round(vbusMeasuredAvg, 3), Math.Round(vbusMeasuredMax, 3),
                                            Math.Round(minVoltage, 3), Math.Round(maxVoltage, 3)), elMsgs1.ActualGlobalIndex);
                                    }
                                    else
                                    {
                                        step5Result.UpdateTestResult(TestResult.Pass);
                                    }
                                    // Every search after the first uses mode 1 together with the
                                    // last packet's message index.
                                    prevMsgType = 1;
                                }
                                // The pass text is added only when the step's final state is Pass.
                                if (step5Result.TestResult == TestResult.Pass)
                                    step5Result.UpdateTestDesc("Step 5 validation pass");
                                currResult.AddTest(step5Result);
                            }
                            //Validations for step : 6
                            foreach (var crntStep in listCrntStep)
                            {
                                // Moves the search past the packet consumed by the previous step
                                // size or by step 5.
                                prevPktIndex++;
                                PDTestResult step6Result = new PDTestResult(string.Format("Step 6.b - Current step size {0}A", crntStep), 0);
                                // Step 6 walks the ramp in two phases: rising (IncreaseCrnt true)
                                // until no further rising packet is found, then falling until a 0
                                // A packet appears or no packet is found.
                                bool IncreaseCrnt = true;
                                double currOffset = 0.250;
                                if (crntStep == 0.500)
                                    currOffset = 0.350;
                                // Same start level as step 5 and as ExecuteStep6: crnt minus 0.250
                                // A, or minus 0.350 A for a 0.500 A step.
                                decimal eCrnt = Math.Round(((decimal)crnt - (decimal)currOffset), 3);

                                double eCrntTemp;
                                // eCrntTemp is the load value that ends a phase: -1.0 while rising
                                // and 0.0 while falling. Without a step-5 limit for this step
                                // size, step 6 fails at once and the next step size is taken.
                                if (DicVbusLimit.ContainsKey(crntStep))
                                    eCrntTemp = -1.0;
                                else
                                {
                                    step6Result.UpdateTestResult(TestResult.Fail);
                                    step6Result.UpdateTestDesc("DUT did not behave as expected during Step5 execution, please rerun test case.");
                                    continue;
                                }


                                bool secondCycleVariationDone = false;
                                int prevMsgType = 0;
                                int prevMsgInd = 0;
                                // Each pass consumes one eload packet. The loop ends only through
                                // the break in the falling phase, when a 0 A packet is found or no
                                // packet is left.
                                while (!secondCycleVariationDone)
                                {
                                    // The local pktIndex shadows the field, so step 6 does not
                                    // change the index that steps 5 and 6h use.
                                    int pktIndex = pd3_pps_obj.GetEloadPacketIndex(prevPktIndex, eCrnt, (decimal)eCrntTemp, prevMsgType, prevMsgInd);
                                    // A found packet whose load is not the phase's end value is a
                                    // ramp step. The cursor moves to it, and the expected load
                                    // moves one step in the current direction before grading.
                                    if (pktIndex >= 0 && !(ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[pktIndex].EloadConfiguredLoad == eCrntTemp))
                                    {
                                        prevPktIndex = pktIndex; //update pkt index so far processed
                                        PDMessage elMsgs1 = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[prevPktIndex];
                                        prevMsgInd = elMsgs1.MsgInd;

                                        if (IncreaseCrnt)
                                            eCrnt = Math.Round(eCrnt + (decimal)crntStep, 3);
                                        else
                                            eCrnt = Math.Round(eCrnt - (decimal)crntStep, 3);
                                        // Grades the packet against the updated expected load.
                                        // This call rethrows exceptions, and any exception ends
                                        // the whole walk through the outer handler.
                                        ValidateLoadVariation_CL(volt, IncreaseCrnt, (double)eCrnt, elMsgs1, step6Result);
                                    }
                                    else if (pktIndex < 0 || (ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[pktIndex].EloadConfiguredLoad == eCrntTemp))
                                    {
                                        //Prev pkt index has been already updated to find messages.
                                        if (pktIndex >= 0)
                                        {
                                            // When the end packet was found, the next search
                                            // starts just after it; when no packet was found, the
                                            // cursor moves on by one.
                                            PDMessage elMsgs1 = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[pktIndex];
                                            prevMsgInd = elMsgs1.MsgInd;
                                            prevPktIndex = pktIndex + 1;
                                        }
                                        else
                                        {
                                            prevPktIndex++;
                                        }
                                        //Now the load has decremented to 0 in this step, need to decrement the load amount to 80% of the target current after this so drop load suddenly.
                                        if (!IncreaseCrnt)
                                        {
                                            // In the falling phase, reaching the end value
                                            // finishes step 6 for this step size.
                                            secondCycleVariationDone = true;
                                            break;
                                        }
                                        else
                                        {
                                            // Switching phase: the end value becomes 0 A and the
                                            // expected load goes back one step, because the last
                                            // increment was never matched by a packet. Example:
                                            // expecting 3.150 A with a 0.1 A step when rising
                                            // stops gives 3.050 A as the first falling level.
                                            IncreaseCrnt = false;
                                            eCrntTemp = 0.0;
                                            eCrnt = Math.Round(eCrnt - (decimal)(crntStep), 3); //Decrement the load by one step as its done by the DUT
                                        }
                                    }
                                    else
                                    {
                                        step6Result.UpdateTestResult(TestResult.Incomplete);
                                        step6Result.UpdateTestDesc("Eload Packet for : " + eCrnt.ToString() + "A not detected after eload packet index #" + prevPktIndex.ToString());
                                    }
                                    prevMsgType = 1;
                                }
                                // As in step 5, the pass text is added only when the final state
                                // is Pass.
                                if (step6Result.TestResult == TestResult.Pass)
                                    step6Result.UpdateTestDesc("Step 6 validation pass");
                                currResult.AddTest(step6Result);
                            }
                            //Validate Min Voltage step :6
                            if ((volt == Math.Round(pdos.MinVoltage, 3))
                                | volt == m_CLMinimumVoltage)
                            {
                                // Uses the same condition as Configure's step 6f, so the sweep
                                // requests sent there are matched here in the same order through
                                // m_lastCcLinePktIndex.
                                PDTestResult step6fResult = new PDTestResult(string.Format("Step 6.f - APDO Minimum Voltage {0}V Validation", volt), 0);
                                // The opening request at the APDO maximum is only located
                                // (validateOnlyReqt true), which moves the cursor. It matches the
                                // first SendRequestMsg in ExecuteStep6f.
                                ValidateRequestMessage(step6fResult, pdos.PsIndex + 1, crnt, pdos.Voltage, true, "6.f", true);
                                // Rising sweep in 0.5 V steps from the minimum up to, but not
                                // including, the maximum, in the order ExecuteStep6f sent it.
                                // Example: 3.3 to 5.9 V visits 3.3, 3.8, 4.3, 4.8, 5.3 and 5.8.
                                for (double tmpVol = pdos.MinVoltage; tmpVol < pdos.Voltage; tmpVol += 0.500)
                                {
                                    // Each rising request is graded with voltageIncrement true
                                    // under step label 6.f.
                                    ValidateRequestMessage(step6fResult, pdos.PsIndex + 1, crnt, Math.Abs(tmpVol), true, "6.f");
                                }
                                // The request at the maximum closes the rising sweep.
                                ValidateRequestMessage(step6fResult, pdos.PsIndex + 1, crnt, pdos.Voltage, true, "6.f");
                                // Falling sweep from 0.5 V below the maximum down to, but not
                                // including, the minimum, graded with voltageIncrement false under
                                // 6.g.
                                for (double tmpVol = (pdos.Voltage - 0.500); tmpVol > pdos.MinVoltage; tmpVol -= 0.500)
                                {
                                    ValidateRequestMessage(step6fResult, pdos.PsIndex + 1, crnt, tmpVol, false, "6.g");
                                }
                                // The final request at the minimum closes the falling sweep,
                                // matching the last SendRequestMsg in ExecuteStep6f.
                                ValidateRequestMessage(step6fResult, pdos.PsIndex + 1, crnt, pdos.MinVoltage, false, "6.g");
                                currResult.AddTest(step6fResult);
                            }
                            //Validate max current step :6
                            if (crnt == pdos.CurrentAmp)
                            {
                                // Step 6h for the level equal to the PDO's CurrentAmp, the same
                                // condition Configure used.
                                PDTestResult step6hResult = new PDTestResult(string.Format("Step 6.h - APDO Maximum Current {0}A Validation", crnt), 0);
                                // The opening request at this current and the maximum voltage is
                                // only located, not graded.
                                ValidateRequestMessage(step6hResult, pdos.PsIndex + 1, crnt, Math.Abs(pdos.Voltage), true, "6.j", true);

                                // Walks the current down in 0.5 A steps from 0.5 A below the PDO
                                // current while each request is found, then back up. Example: 3.0
                                // A gives 2.5, 2.0, 1.5, 1.0, 0.5 down, then 0.5 to 2.5 up; a
                                // request missing at 1.5 A stops the descent, and the ascent then
                                // restarts at 2.0 A.
                                double ntmpCrnt = pdos.Current - 0.5;
                                //start from Imax to 0, accept messages using 0.5a steps
                                for (; ntmpCrnt > 0.0; ntmpCrnt -= 0.5)
                                {
                                    // With validateOnlyReqt false, ValidateRequestMessage returns
                                    // the request's message index. A return of 0 means the request
                                    // was not found, and that ends the descent.
                                    pktIndex = ValidateRequestMessage(step6hResult, pdos.PsIndex + 1, ntmpCrnt, pdos.Voltage, false, "6.j", false);
                                    if (pktIndex > 0)
                                    {
                                        PDMessage prMsg1 = ObjCommonConfi.m_StrmSrv.GetCCLineMsg[pktIndex];
                                        double vbusMeasuredAvg, vbusMeasuredMax;
                                        FWAppObj.FWHost.RTDataManager.GetAverageValue(VBUS_ADC_CHANNEL, prMsg1.dStartTime + 0.100, 0.100, out vbusMeasuredAvg, out vbusMeasuredMax);
                                        // The found request is also graded as a falling load
                                        // variation at the maximum voltage with the same current.
                                        ValidateLoadVariation_CL(pdos.Voltage, false, ntmpCrnt, prMsg1, step6hResult);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                // Steps back up past the last value tried, so the ascent starts
                                // one step above it.
                                ntmpCrnt += 0.5;
                                for (; ntmpCrnt < pdos.Current; ntmpCrnt += 0.5)
                                {
                                    pktIndex = ValidateRequestMessage(step6hResult, pdos.PsIndex + 1, ntmpCrnt, pdos.Voltage, false, "6.k", false);
                                    if (pktIndex > 0)
                                    {
                                        PDMessage prMsg1 = ObjCommonConfi.m_StrmSrv.GetCCLineMsg[pktIndex];
                                        ValidateLoadVariation_CL(pdos.Voltage, false, ntmpCrnt, prMsg1, step6hResult);
                                    }
                                    else
                                    {
                                        // During the ascent, a missing request marks the step
                                        // Incomplete but the loop continues with the next current.
                                        step6hResult.UpdateTestResult(TestResult.Incomplete);
                                        step6hResult.UpdateTestDesc("Request message for PDO# " + (pdos.PsIndex + 1).ToString() + " Voltage :" + pdos.Voltage.ToString() + "V, Current :" + ntmpCrnt.ToString() + "A, not detected");
                                    }
                                }
                                currResult.AddTest(step6hResult);
                            }
                            voltResult.AddTest(currResult);
                        }
                        pdoResult.AddTest(voltResult);
                    }
                    // A PDO's result is attached only after all its voltages finish, so an
                    // exception part-way leaves that PDO out.
                    m_AggregatedTestResult.AddTest(pdoResult);
                }
            }
            catch (Exception ex)
            {
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Programs one step-6 stimulus. It sets the tester's PPS request (response packet and load
        /// profile) to the PDO number, voltage and current, waits 1 s, configures the stepped load
        /// and waits for firmware confirmation. Example: 3 A with 0.1 A steps gives start 2750,
        /// step 100 and stop 2400 (A × 1000). Exceptions are only logged.
        /// </summary>
        private void ExecuteStep6(List<PsTestSelection> PDOList, int pdoIndex, double voltage, double current, double currentStep, byte LoopCount)
        {
            try
            {
                double currOffset = 0.250;
                if (currentStep == 0.500)
                    currOffset = 0.350;

                // PDO number is PsIndex + 1; the last constructor argument is 0.
                VoltageAndCurrentConfig volCrnt = new VoltageAndCurrentConfig(PDOList[pdoIndex].PsIndex + 1, voltage, current, 0);
                // The same voltage, current and PDO number go into both the response packet and
                // the load profile settings.
                ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.RespPacket, (uint)volCrnt.PDOIndex, volCrnt.RequestedVoltage, volCrnt.RequestedCurrent, false, true, Request_Cfg_Type.RequestMsg);

                ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.LoadProfile, (uint)volCrnt.PDOIndex, volCrnt.RequestedVoltage, volCrnt.RequestedCurrent, false, true, Request_Cfg_Type.RequestMsg);

                ObjCommonConfi.WaitFor(1000);
                // Start is the current minus the step-size offset, step is the step size and stop
                // is 80 % of the current, all × 1000. The next two values are 2700 (written as
                // 2000 + 700) and 1000, and LoopCount is the byte step 5 recorded for this step
                // size.
                ObjCommonConfi.objTester.ConfigLoadUptoCurrentFoldback(
                    (current - currOffset) * 1000, (int)((currentStep * 1000)), (current * 1000) * m_CL_LoadDecrementStop,
                    2000.0f + 700.0f, 1000, EloadMode.TURN_ON_OFF_VARIABLE_STEP, LoopCount, true);
                // Waits on firmware confirmation with argument 2, before the caller's 3 s wait and
                // load-off.
                ObjCommonConfi.VerifyIfFwConfigurationExecuted(2);
            }
            catch (Exception ex)
            {
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Issues one PPS request. It optionally turns Eload1 on at loadValue, sends
        /// Get_Source_Cap, programs the tester's request packet and load profile, then sends
        /// Get_Source_Cap again, with waits of 250, 250 and 1000 ms. pdoIndex indexes PDOList, so
        /// Configure must already have filled it.
        /// </summary>
        private void SendRequestMsg(int pdoIndex, double current, double voltage, bool applyLoad = false, double loadValue = 0.0)
        {
            // The same command object is sent twice, once before the new request settings and once
            // after them.
            PDCommandParameter prPacket = new PDCommandParameter(MsgType.GetSrc_Cap);
            if (applyLoad)
            {
                List<EloadConfig> lstELoadConfig = new List<EloadConfig>();
                // Eload1 in step-up/step-down mode at loadValue; the remaining arguments are
                // passed unchanged.
                EloadConfig elConfig = new EloadConfig(C2EloadInd.Eload1, EloadMode.STEP_UP_STEP_DOWN, loadValue, false, 100, true);
                lstELoadConfig.Add(elConfig);
                ObjCommonConfi.objTester.ConfigEload(true, lstELoadConfig);
            }
            ObjCommonConfi.objTester.SendCommand(prPacket);
            ObjCommonConfi.WaitFor(250);
            // The request values are converted through VoltageAndCurrentConfig with PDO number
            // PsIndex + 1, as in ExecuteStep6.
            VoltageAndCurrentConfig volCrnt = new VoltageAndCurrentConfig(PDOList[pdoIndex].PsIndex + 1, voltage, current, 0);
            ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.RespPacket, (uint)volCrnt.PDOIndex, volCrnt.RequestedVoltage, volCrnt.RequestedCurrent, false, true, Request_Cfg_Type.RequestMsg);
            ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.LoadProfile, (uint)volCrnt.PDOIndex, volCrnt.RequestedVoltage, volCrnt.RequestedCurrent, false, true, Request_Cfg_Type.RequestMsg);
            ObjCommonConfi.WaitFor(250);
            ObjCommonConfi.objTester.SendCommand(prPacket);
            // The closing 1 s wait means a sweep of n requests takes at least n × 1.5 s.
            ObjCommonConfi.WaitFor(1000);
        }

        /// <summary>
        /// Requests this current at the maximum voltage, then has the tester send a request
        /// sequence that changes the current, using the first step size's loop byte. The inline
        /// comment explains the 20 % step; for 3 A it is 0.6 A. Exceptions are only logged.
        /// </summary>
        private void ExecuteStep6h(int pdoIndex, double current, byte LoopCount, double maxVoltage)
        {
            try
            {
                double DecrementStepSize = current * 0.2;//decrment up to 80% of the required current i.e. 20% of actual current required
                SendRequestMsg(pdoIndex, current, maxVoltage, false);
                ObjCommonConfi.WaitFor(500);
                // The values 500, 1000 and 3500 are passed through unchanged, and
                // VerifyIfFwConfigurationExecuted then waits for firmware confirmation as in
                // ExecuteStep6.
                ObjCommonConfi.objTester.ChangeMaxCurrentInRequestMsgSequence(current, 500, 1000, LoopCount, 3500, DecrementStepSize);
                ObjCommonConfi.VerifyIfFwConfigurationExecuted(2);
            }
            catch (Exception ex)
            {
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Sets this current at the maximum voltage, turns Eload1 on at 80 % of the current in
        /// TURN_ON_OFF mode and switches to CR mode. It then sends requests that sweep the voltage
        /// up from minVoltage in 0.5 V steps, at the maximum, down in 0.5 V steps and finally at
        /// minVoltage. The 6f block in Validate_CL_TestCase expects exactly this order of requests.
        /// </summary>
        private void ExecuteStep6f(int pdoIndex, double current, double minVoltage, double maxVoltage)
        {
            try
            {
                SendRequestMsg(pdoIndex, current, maxVoltage, false);
                ObjCommonConfi.WaitFor(500);
                List<EloadConfig> lstELoadConfig = new List<EloadConfig>();
                // Example: a 3 A current gives a 2.4 A load.
                EloadConfig loadConfig = new EloadConfig(C2EloadInd.Eload1, EloadMode.TURN_ON_OFF, current * 0.8, false, 100, true);
                lstELoadConfig.Add(loadConfig);
                ObjCommonConfi.objTester.ConfigEload(true, lstELoadConfig);
                ObjCommonConfi.WaitFor(500);
                // CR mode is switched on after the load is configured, with a 500 ms wait on each
                // side.
                ObjCommonConfi.objTester.SwitchtoCRMode(enable: true, LoadPower: 1);
                ObjCommonConfi.WaitFor(500);

                // Example: minVoltage 3.3 and maxVoltage 5.9 send 3.3, 3.8, 4.3, 4.8, 5.3 and 5.8
                // V before the request at 5.9 V.
                for (double tmpVol = minVoltage; tmpVol < maxVoltage; tmpVol += 0.500)
                {
                    SendRequestMsg(pdoIndex, current, tmpVol, false);
                }
                SendRequestMsg(pdoIndex, current, maxVoltage, false);
                // Starts 0.5 V below the maximum and stops above minVoltage, because the closing
                // request below covers minVoltage itself.
                for (double tmpVol = (maxVoltage - 0.500); tmpVol > minVoltage; tmpVol -= 0.500)
                {
                    SendRequestMsg(pdoIndex, current, tmpVol, false);
                }
                SendRequestMsg(pdoIndex, current, minVoltage, false);
            }
            catch (Exception ex)
            {
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(ex);
            }
        }

       /// <summary>
       /// Grades VBUS after a PPS change at startTime. The min/max over tPpsTransient must lie
       /// within vPpsValid for the requested voltage, and the 100 ms average just after
       /// tPpsTransient must lie within vPpsNew. The sub-test is attached to testResultObj only
       /// when it ends Fail or Warning, so a passing check leaves no trace.
       /// </summary>
       private void vPpsNewRageValdiation(TestCaseHelper.PDTestResult testResultObj, double startTime, double requestedVoltage, string testStepID)
        {
            TestCaseHelper.PDSecTest objSecTest = new TestCaseHelper.PDSecTest(testResultObj.TestName, "", TestResult.NA);
            try
            {
                double measuredMin, measuredMax;

                // The first output is compared with the lower limit and the second with the upper
                // limit.
                FWAppObj.FWHost.RTDataManager.GetAverageValue(VBUS_ADC_CHANNEL, startTime, PDSpecLimits.tPpsTransient, out measuredMin, out measuredMax);
                double vPpsValidMinLimit, vPpsValidMaxLimit, vPpsValidMinWarningLimit, vPpsValidMaxWarningLimit;
                // Outside the pass limits but inside the warning limits gives Warning; beyond the
                // warning limits gives Fail.
                PDSpecLimits.vPpsValid(requestedVoltage, out vPpsValidMinLimit,
                    out vPpsValidMaxLimit, out vPpsValidMinWarningLimit,
                    out vPpsValidMaxWarningLimit, m_WarningLevelPerc);
                /////check whether the DUT voltage is in the required limit
                if (measuredMin < vPpsValidMinLimit || measuredMax > vPpsValidMaxLimit)
                {
                    if (measuredMin < vPpsValidMinWarningLimit || measuredMax > vPpsValidMaxWarningLimit)
                        objSecTest.UpdateTestResult(TestResult.Fail);
                    else
                        objSecTest.UpdateTestResult(TestResult.Warning);

                    objSecTest.UpdateTestDesc(testStepID + " DUT voltage out of range of vPpsValid[" +
                        vPpsValidMinLimit.ToString("0.##") + "~" +
                        vPpsValidMaxLimit.ToString("0.##") + "V], Measured Vbus levels " +
                        measuredMin.ToString("0.##") + "~" +
                        measuredMax.ToString("0.##") + "V, at Time " + startTime.ToString(), startTime,
                        startTime + PDSpecLimits.tPpsTransient);

                }

                /////Check whether the voltage has been settled to vpps new range at the end of the transient time
                double vbusAfterTPpsTran = FWAppObj.FWHost.RTDataManager.GetAverageValue(
                    VBUS_ADC_CHANNEL, startTime + PDSpecLimits.tPpsTransient, 0.100, true); //avg over 100 mS
                double vppsNewMin, vppsNewMax, vppsNewMinWarning, vppsNewMaxWarning;
                PDSpecLimits.vPpsNew(requestedVoltage, out vppsNewMin, out vppsNewMax, out vppsNewMinWarning,
                    out vppsNewMaxWarning, m_WarningLevelPerc);

                // Here the outer test uses the warning limits and the inner test the pass limits,
                // the reverse of the first check's nesting.
                if ((vbusAfterTPpsTran > vppsNewMaxWarning) || (vbusAfterTPpsTran < vppsNewMinWarning))
                {
                    if ((vbusAfterTPpsTran > vppsNewMax) || (vbusAfterTPpsTran < vppsNewMin))
                        objSecTest.UpdateTestResult(TestResult.Fail);
                    else
                        objSecTest.UpdateTestResult(TestResult.Warning);
                    objSecTest.UpdateTestDesc(testStepID + "DUT did not return to vPpsNew [" +
                        vppsNewMin.ToString("0.##") + "~" +
                        vppsNewMax.ToString("0.##") + "V] within tPpsTransient, Measured Vbus levels " +
                        vbusAfterTPpsTran.ToString("0.##") + "V, at Time " + startTime.ToString(),
                        (int)(startTime + PDSpecLimits.tPpsTransient));

                }

                if (objSecTest.GetTestResult() == TestResult.Fail || objSecTest.GetTestResult() == TestResult.Warning)
                    testResultObj.AddSecTest(objSecTest, true);
            }
            catch (Exception ex)
            {
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Checks IBUS around a CV-to-CL transition. Samples over the allowed time from
        /// tPpsCVCLTransient, starting at startTime, are compared with the iOperatingCurrent band
        /// for loadApplied, and so is the 100 ms average after that window. The sub-test is
        /// attached only when it is not passing.
        /// </summary>
        private void PpsCVCLTrasientValidation(TestCaseHelper.PDTestResult testResultObj, double startTime, double loadApplied, string testStepID)
        {
            TestCaseHelper.PDSecTest objSecTest = new TestCaseHelper.PDSecTest(testResultObj.TestName, "", TestResult.NA);
            try
            {
                double measuredMin, measuredMax;
                double tPpsCvCLTran, allowedTrasientTime;

                PDSpecLimits.tPpsCVCLTransient(out tPpsCvCLTran, out allowedTrasientTime);
                // Only the second output of tPpsCVCLTransient, the allowed time, sets the window
                // length.
                FWAppObj.FWHost.RTDataManager.GetAverageValue(IBUS_ADC_CHANNEL, startTime, allowedTrasientTime, out measuredMin, out measuredMax);
                double operatingCurMin, operatingCurMax, operatingCurMinWarning, operatingCurMaxWarning;
                PDSpecLimits.iOperatingCurrent(loadApplied, out operatingCurMin,
                    out operatingCurMax, out operatingCurMinWarning,
                    out operatingCurMaxWarning, m_WarningLevelPerc);
                //check whether the DUT voltage is in the required limit
                if (measuredMin < operatingCurMin || measuredMax > operatingCurMax)
                {
                    if (measuredMin < operatingCurMinWarning || measuredMax > operatingCurMaxWarning)
                        objSecTest.UpdateTestResult(TestResult.Fail);
                    else
                        objSecTest.UpdateTestResult(TestResult.Warning);
                    objSecTest.UpdateTestDesc(testStepID + "DUT vbus current out of range of operating current[" +
                        operatingCurMin.ToString("0.##") + "~" +
                        operatingCurMax.ToString("0.##") + "A], Measured Vbus current levels " +
                        measuredMin.ToString("0.##") + "~" +
                        measuredMax.ToString("0.##") + "A, at Time " + startTime.ToString(), startTime,
                        startTime + allowedTrasientTime);

                }

                // Check whether the voltage has been settled to vpps new range at the end of the transient time
                double ibusAfterTPpsTran = FWAppObj.FWHost.RTDataManager.GetAverageValue(
                    IBUS_ADC_CHANNEL, startTime + allowedTrasientTime, 0.100, true); //avg over 100 mS


                //check whether the DUT voltage is in the required limit
                if (ibusAfterTPpsTran > operatingCurMax || ibusAfterTPpsTran < operatingCurMin)
                {
                    if (ibusAfterTPpsTran > operatingCurMaxWarning || ibusAfterTPpsTran < operatingCurMinWarning)
                        objSecTest.UpdateTestResult(TestResult.Fail);
                    else
                        objSecTest.UpdateTestResult(TestResult.Warning);
                    objSecTest.UpdateTestDesc(testStepID + "DUT did not settle to operating current [" +
                        operatingCurMin.ToString("0.##") + "~" +
                        operatingCurMax.ToString("0.##") + "A] within tPpsCVCLTransient, Measured Vbus current levels " +
                        ibusAfterTPpsTran.ToString("0.##") + "A, at Time " + startTime.ToString(),
                        (int)(startTime + allowedTrasientTime));

                }

                if (objSecTest.GetTestResult() == TestResult.Fail || objSecTest.GetTestResult() == TestResult.Warning)
                    testResultObj.AddSecTest(objSecTest, true);
            }
            catch (Exception ex)
            {
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Same two-stage IBUS check, but the window length comes from tPpsCLSettle. The transient
        /// samples are compared with iPpsCLTransient for loadApplied, and the settled average with
        /// iOperatingCurrent.
        /// </summary>
        private void iPpsCLTranientValdation(TestCaseHelper.PDTestResult testResultObj, double startTime, double loadApplied, string testStepID)
        {
            TestCaseHelper.PDSecTest objSecTest = new TestCaseHelper.PDSecTest(testResultObj.TestName, "", TestResult.NA);
            try
            {
                double measuredMin, measuredMax;
                double tPpsCLSettle, allowedTrasientTime;

                PDSpecLimits.tPpsCLSettle(out tPpsCLSettle, out allowedTrasientTime);
                FWAppObj.FWHost.RTDataManager.GetAverageValue(IBUS_ADC_CHANNEL, startTime, allowedTrasientTime, out measuredMin, out measuredMax);
                double iPpsCLTranMin, iPpsCLTranMax, iPpsCLTranMinWarning, iPpsCLTranMaxWarning;
                PDSpecLimits.iPpsCLTransient(loadApplied, out iPpsCLTranMin,
                    out iPpsCLTranMax, out iPpsCLTranMinWarning,
                    out iPpsCLTranMaxWarning, m_WarningLevelPerc);
                //check whether the DUT voltage is in the required limit
                if (measuredMin < iPpsCLTranMin || measuredMax > iPpsCLTranMax)
                {
                    if (measuredMin < iPpsCLTranMinWarning || measuredMax > iPpsCLTranMaxWarning)
                        objSecTest.UpdateTestResult(TestResult.Fail);
                    else
                        objSecTest.UpdateTestResult(TestResult.Warning);
                    objSecTest.UpdateTestDesc(testStepID + "DUT vbus voltage out of iPpsCLTransient range[" +
                        iPpsCLTranMin.ToString("0.##") + "~" +
                        iPpsCLTranMax.ToString("0.##") + "A], Measured Vbus current levels " +
                        measuredMin.ToString("0.##") + "~" +
                        measuredMax.ToString("0.##") + "A, at Time " + startTime.ToString(), startTime,
                        startTime + allowedTrasientTime);

                }

                // Check whether the voltage has been settled to vpps new range at the end of the transient time
                double ibusAfterTPpsTran = FWAppObj.FWHost.RTDataManager.GetAverageValue(
                    IBUS_ADC_CHANNEL, startTime + allowedTrasientTime, 0.100, true); //avg over 100 mS

                // The settled value is judged against the operating-current band, not the
                // transient band used above.
                double operatingCurMin, operatingCurMax, operatingCurMinWarning, operatingCurMaxWarning;
                PDSpecLimits.iOperatingCurrent(loadApplied, out operatingCurMin,
                    out operatingCurMax, out operatingCurMinWarning,
                    out operatingCurMaxWarning, m_WarningLevelPerc);
                //check whether the DUT voltage is in the required limit
                if (ibusAfterTPpsTran > operatingCurMax || ibusAfterTPpsTran < operatingCurMin)
                {
                    if (ibusAfterTPpsTran > operatingCurMaxWarning || ibusAfterTPpsTran < operatingCurMinWarning)
                        objSecTest.UpdateTestResult(TestResult.Fail);
                    else
                        objSecTest.UpdateTestResult(TestResult.Warning);
                    objSecTest.UpdateTestDesc(testStepID + "DUT did not settle to operating current [" +
                        operatingCurMin.ToString("0.##") + "~" +
                        operatingCurMax.ToString("0.##") + "A] within tPpsCLSettle, Measured Vbus current levels " +
                        ibusAfterTPpsTran.ToString("0.##") + "A, at Time " + startTime.ToString(),
                        (int)(startTime + allowedTrasientTime));
                }

                if (objSecTest.GetTestResult() == TestResult.Fail || objSecTest.GetTestResult() == TestResult.Warning)
                    testResultObj.AddSecTest(objSecTest, true);
            }
            catch (Exception ex)
            {
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Runs four checks into one sub-test: VBUS min/max over tPpsCLCVTransient against
        /// vPpsCLCVTransient, the 50 ms VBUS average after it against iOperatingVolt, IBUS over the
        /// tPpsCVCLTransient allowed time against iPpsCVCLTransient, and the 100 ms IBUS average
        /// after that against iOperatingCurrent. Each breach writes its own description, and the
        /// sub-test is attached when its final state is Fail or Warning.
        /// </summary>
        private void PpsCLCVTransientValidation(TestCaseHelper.PDTestResult testResultObj, double startTime,
            double loadApplied, double requestedVoltage, string testStepID, bool isVoltageValidation = false)
        {
            TestCaseHelper.PDSecTest objSecTest = new TestCaseHelper.PDSecTest(testResultObj.TestName, "", TestResult.NA);
            try
            {
                double measuredMin, measuredMax;

                FWAppObj.FWHost.RTDataManager.GetAverageValue(VBUS_ADC_CHANNEL, startTime, PDSpecLimits.tPpsCLCVTransient, out measuredMin, out measuredMax);
                double vPpsCLCVMin, vPpsCLCVMax, vPpsCLCVMinWarning, vPpsCLCVMaxWarning;
                PDSpecLimits.vPpsCLCVTransient(requestedVoltage, out vPpsCLCVMin,
                    out vPpsCLCVMax, out vPpsCLCVMinWarning,
                    out vPpsCLCVMaxWarning, m_WarningLevelPerc);
                /////Check whether the DUT voltage is in the required limit
                if (measuredMin < vPpsCLCVMin || measuredMax > vPpsCLCVMax)
                {
                    if (measuredMin < vPpsCLCVMinWarning || measuredMax > vPpsCLCVMaxWarning)
                        objSecTest.UpdateTestResult(TestResult.Fail);
                    else
                        objSecTest.UpdateTestResult(TestResult.Warning);

                    objSecTest.UpdateTestDesc(testStepID + "DUT voltage out of vPpsCLCVTransient range[" +
                        vPpsCLCVMin.ToString("0.##") + "~" +
                        vPpsCLCVMax.ToString("0.##") + "V], Measured Vbus levels " +
                        measuredMin.ToString("0.##") + "~" +
                        measuredMax.ToString("0.##") + "V, at Time " + startTime.ToString(), startTime,
                        startTime + PDSpecLimits.tPpsCLCVTransient);
                }
                ////Check whether the voltage has been settled to vppsvalid range at the end of the transient time
                double vppsAfterCVCL = FWAppObj.FWHost.RTDataManager.GetAverageValue(
                    VBUS_ADC_CHANNEL, startTime + PDSpecLimits.tPpsCLCVTransient, 0.050, true); //avg over 50 mS
                
                double operatingVoltageMin, operatingVoltageMax, operatingVoltageMinWarning, operatingVoltageMaxWarning;
                // The settled VBUS is judged against the band iOperatingVolt returns for the
                // requested voltage.
                PDSpecLimits.iOperatingVolt(requestedVoltage, out operatingVoltageMin,
                    out operatingVoltageMax, out operatingVoltageMinWarning,
                    out operatingVoltageMaxWarning, m_WarningLevelPerc);
                //check whether the DUT voltage is in the required limit
                if (vppsAfterCVCL > operatingVoltageMax || vppsAfterCVCL < operatingVoltageMin)
                {
                    if (vppsAfterCVCL > operatingVoltageMaxWarning || vppsAfterCVCL < operatingVoltageMinWarning)
                        objSecTest.UpdateTestResult(TestResult.Fail);
                    else
                        objSecTest.UpdateTestResult(TestResult.Warning);
                    objSecTest.UpdateTestDesc(testStepID + "DUT did not return to operation voltage range[" +
                        operatingVoltageMin.ToString("0.##") + "~" +
                        operatingVoltageMax.ToString("0.##") + "V] within tPpsCLCVTransient, Measured Vbus levels " +
                        vppsAfterCVCL.ToString("0.##") + "V, at Time " + startTime.ToString(),
                        (int)(startTime + PDSpecLimits.tPpsCLCVTransient));
                }

                double tPpsCvCLTran, allowedTrasientTime;
                PDSpecLimits.tPpsCVCLTransient(out tPpsCvCLTran, out allowedTrasientTime);
                // measuredMin and measuredMax are reused for the IBUS window and replace the VBUS
                // values.
                FWAppObj.FWHost.RTDataManager.GetAverageValue(IBUS_ADC_CHANNEL, startTime, allowedTrasientTime, out measuredMin, out measuredMax);
                double iPpsCVCLMin, iPpsCVCLMax, iPpsCVCLMinWarning, iPpsCVCLMaxWarning;
                PDSpecLimits.iPpsCVCLTransient(loadApplied, out iPpsCVCLMin,
                    out iPpsCVCLMax, out iPpsCVCLMinWarning,
                    out iPpsCVCLMaxWarning, m_WarningLevelPerc);
                //check whether the DUT voltage is in the required limit
                if (measuredMin < iPpsCVCLMin || measuredMax > iPpsCVCLMax)
                {
                    if (measuredMin < iPpsCVCLMinWarning || measuredMax > iPpsCVCLMaxWarning)
                        objSecTest.UpdateTestResult(TestResult.Fail);
                    else
                        objSecTest.UpdateTestResult(TestResult.Warning);
                    objSecTest.UpdateTestDesc(testStepID + "DUT vbus current out of iPpsCVCLTransient range[" +
                        iPpsCVCLMin.ToString("0.##") + "~" +
                        iPpsCVCLMax.ToString("0.##") + "A], Measured Vbus current levels " +
                        measuredMin.ToString("0.##") + "~" +
                        measuredMax.ToString("0.##") + "A, at Time " + startTime.ToString(), startTime,
                        startTime + allowedTrasientTime);

                }

                double ibusAfterTPpsTran = FWAppObj.FWHost.RTDataManager.GetAverageValue(
                    IBUS_ADC_CHANNEL, startTime + allowedTrasientTime, 0.100, true); //avg over 100 mS

                double operatingCurMin, operatingCurMax, operatingCurMinWarning, operatingCurMaxWarning;
                PDSpecLimits.iOperatingCurrent(loadApplied, out operatingCurMin,
                    out operatingCurMax, out operatingCurMinWarning,
                    out operatingCurMaxWarning, m_WarningLevelPerc);
                //check whether the DUT voltage is in the required limit
                if (ibusAfterTPpsTran > operatingCurMax || ibusAfterTPpsTran < operatingCurMin)
                {
                    if (ibusAfterTPpsTran > operatingCurMaxWarning || ibusAfterTPpsTran < operatingCurMinWarning)
                        objSecTest.UpdateTestResult(TestResult.Fail);
                    else
                        objSecTest.UpdateTestResult(TestResult.Warning);
                    objSecTest.UpdateTestDesc(testStepID + "DUT did not settle to operating current [" +
                        operatingCurMin.ToString("0.##") + "~" +
                        operatingCurMax.ToString("0.##") + "A] within tPpsCLSettle, Measured Vbus current levels " +
                        ibusAfterTPpsTran.ToString("0.##") + "A, at Time " + startTime.ToString(),
                        (int)(startTime + allowedTrasientTime));
                }

                if (objSecTest.GetTestResult() == TestResult.Fail || objSecTest.GetTestResult() == TestResult.Warning)
                    testResultObj.AddSecTest(objSecTest, true);
            }
            catch (Exception ex)
            {
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Compares 100 ms IBUS averages taken at two times and fails, attaching the sub-test, when
        /// they differ by more than 0.25 A in either direction. Callers pass times 0.3 s before and
        /// after a packet. Example: 2.1 A before and 2.4 A after differ by 0.3 A and fail; nothing
        /// is attached otherwise.
        /// </summary>
        private void LcurrValidation(TestCaseHelper.PDTestResult testResultObj, double prevPPSStatusTime, double currentPPSStatusTime, string testStepID)
        {
            TestCaseHelper.PDSecTest objSecTest = new TestCaseHelper.PDSecTest(testResultObj.TestName, "", TestResult.NA);
            try
            {
                double prevLcurr = FWAppObj.FWHost.RTDataManager.GetAverageValue(IBUS_ADC_CHANNEL,
                    prevPPSStatusTime, 0.100, true);
                double currentLcurr = FWAppObj.FWHost.RTDataManager.GetAverageValue(IBUS_ADC_CHANNEL,
                    currentPPSStatusTime, 0.100, true);

                if (Math.Abs(currentLcurr - prevLcurr) > 0.25)
                {
                    objSecTest.UpdateTestResult(TestResult.Fail);
                    objSecTest.UpdateTestDesc(testStepID + "Lcurr has not increased since last iteration, Previous Lcurr value:" +
                        prevLcurr.ToString("0.##") + "A, Current Lcurr value:" + currentLcurr.ToString("0.##") + "A", prevPPSStatusTime, currentPPSStatusTime);
                    testResultObj.AddSecTest(objSecTest, true);
                }
            }
            catch (Exception ex)
            {
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Wraps Validate_APDO_RequestMsg_VBUS_Checks with its own exception logging.
        /// </summary>
        private void ApdoMaxVoltageValidation(TestCaseHelper.PDTestResult PdoTestResutls,
            List<PPS_Packet_Configuration> packetConfiguration, string testStepID)
        {
            try
            {
                Validate_APDO_RequestMsg_VBUS_Checks(PdoTestResutls, packetConfiguration);
            }
            catch (Exception ex)
            {
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Walks a packet configuration list from its second entry. Request entries are graded
        /// through VerifyAPDO_ReqSeq_VBUSRange, using the previous request's configured voltage as
        /// the starting level. GetSrc_Cap entries are read as PPS status messages whose bit 0x08
        /// must be clear. One sub-test per such entry is attached, whatever its result.
        /// </summary>
        private void Validate_APDO_RequestMsg_VBUS_Checks(TestCaseHelper.PDTestResult PdoTestResutls,
            List<PPS_Packet_Configuration> packetConfiguration, string testStepID = "")
        {
            try
            {
                List<PDMessage> lsRedMsgs = ObjCommonConfi.m_StrmSrv.GetCCLineMsg;
                // Starts at -1, so the first request found uses the entry just before it as the
                // previous-voltage reference.
                int prevReqIndex = -1;
                bool IsFirstPacket=true;

                // Entry 0 is never graded itself; it serves only as the first previous-voltage
                // reference.
                for (int index = 1; index < packetConfiguration.Count; index++)
                {
                    if (packetConfiguration[index].MsgType == SelvaDex.MsgType.Request)
                    {
                        // prevVoltage is this entry's configured voltage converted to volts; it
                        // appears only in the sub-test title.
                        double prevVoltage = BeltaRex.PD_Controller_Helper.GetVoltageValue(packetConfiguration[index].ConfiguredVoltage);

                        double reqCurrent = BeltaRex.PD_Controller_Helper.GetCurentValue(packetConfiguration[index].ConfiguredCurrent);

                        TestCaseHelper.PDSecTest objSecTest = new TestCaseHelper.PDSecTest(
                            testStepID + "Validate request message and vbus voltage range [" +
                            prevVoltage.ToString("0.##") + "V and " + reqCurrent.ToString("0.##") + "A]", "", TestResult.NA);
                        if (packetConfiguration[index].IsProtocolIndexFound)
                        {
                            //Get the REQMSG Index
                            int reqMsgIndex = packetConfiguration[index].PacketIndex;
                            // A packet index beyond the captured CC-line list, or a message there
                            // that is not a request, leaves the sub-test at NA with no
                            // description.
                            if (reqMsgIndex < ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count)
                            {
                                SelvaDex.PDMessage prMsg = ObjCommonConfi.m_StrmSrv.GetCCLineMsg[reqMsgIndex];
                                if (prMsg.msgType == SelvaDex.MsgType.Request)
                                {
                                    if (prevReqIndex==-1)
                                    {
                                        prevReqIndex = index - 1;
                                    }
                                    // Passes IsFirstPacket as the PDO-to-APDO flag, so only the
                                    // entry at index 1 gets the 0.450 s sampling delay. Slew-rate
                                    // checking is on, and the expected current is the configured
                                    // current times LoadPercentage.
                                    VerifyAPDO_ReqSeq_VBUSRange(ref objSecTest, reqMsgIndex,
                                        BeltaRex.PD_Controller_Helper.GetVoltageValue(packetConfiguration[prevReqIndex].ConfiguredVoltage),
                                         IsFirstPacket, true, packetConfiguration[index].IsLoadValidationRequried, reqCurrent * packetConfiguration[index].LoadPercentage);
                                    // The next request compares against this entry's configured
                                    // voltage.
                                    prevReqIndex = index;
                                    PDOElement ops = null;
                                    UsbPDHelper.TryGetPayloadMsgElement(prMsg.PdoList, SelvaDex.PDOEnum.ReqVoltage, out ops);
                                }
                            }
                        }
                        else
                        {
                            // When no protocol index was found for the entry, the sub-test is
                            // Incomplete and names the missing voltage, current and PDO number.
                            objSecTest.UpdateTestResult(TestResult.Incomplete);
                            objSecTest.UpdateTestDesc("Request message for voltage " + BeltaRex.PD_Controller_Helper.GetVoltageValue(packetConfiguration[index].ConfiguredVoltage).ToString() +
                                "V and Current" + BeltaRex.PD_Controller_Helper.GetCurentValue(packetConfiguration[index].ConfiguredCurrent).ToString() + "A missing for PDO#" + packetConfiguration[index].PdoIndex.ToString() +
                                ". Verify the protocol capture to confirm the failure");
                        }
                        PdoTestResutls.AddSecTest(objSecTest, true);
                    }
                    else if (packetConfiguration[index].MsgType == SelvaDex.MsgType.GetSrc_Cap)
                    {
                        TestCaseHelper.PDSecTest objSecTest = new TestCaseHelper.PDSecTest("Validate OMF flag in PPS Status message", "", TestResult.NA);
                        if (packetConfiguration[index].IsProtocolIndexFound)
                        {
                            SelvaDex.PDMessage ppsStatusMsg = ObjCommonConfi.m_StrmSrv.GetCCLineMsg[packetConfiguration[index].PacketIndex];
                            PDOElement pdoOMFFlag = null;
                            UsbPDHelper.TryGetPayloadMsgElement(ppsStatusMsg.PdoList, SelvaDex.PDOEnum.AdjSrcPDO, out pdoOMFFlag);

                            // Bit 0x08 of the status element's value decides the result, clear
                            // passing and set failing; the messages call it the OMF flag.
                            if ((pdoOMFFlag.ParamValue & 0x08) == 0)
                            {
                                objSecTest.UpdateTestResult(TestResult.Pass);
                                objSecTest.UpdateTestDesc("PPS Status contains valid value for OMF Flag #" + ppsStatusMsg.MsgInd.ToString(), ppsStatusMsg.MsgInd + 1);
                            }
                            else
                            {
                                objSecTest.UpdateTestResult(TestResult.Fail);
                                objSecTest.UpdateTestDesc("PPS Status contains invalid value for OMF Flag #" + ppsStatusMsg.MsgInd.ToString(), ppsStatusMsg.MsgInd + 1);
                            }
                            // Only a positive message index is added as a reference.
                            if (ppsStatusMsg.MsgInd > 0)
                            {
                                objSecTest.MsgRefList.Add(ppsStatusMsg.MsgInd);
                            }
                        }
                        else
                        {
                            objSecTest.UpdateTestResult(TestResult.Fail);
                            objSecTest.UpdateTestDesc("DUT did not repond with a PPS status message");
                        }
                        PdoTestResutls.AddSecTest(objSecTest, true);
                    }
                    
                        // Cleared after every entry, request or not, so IsFirstPacket is true only
                        // while index 1 is handled.
                        IsFirstPacket = false;
                    
                }
            }
            catch (Exception ex)
            {
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Scans CC-line messages after the request at msgReqInd and fills the ref arguments in a
        /// fixed order: DUT GoodCRC, DUT Accept, tester GoodCRC, DUT PS_RDY, tester GoodCRC. Each
        /// stage applies only once the earlier ones are found, and an unexpected message at any
        /// stage stops the scan. Missing DUT messages give Fail and missing tester GoodCRCs give
        /// Incomplete; otherwise the gap from Accept to PS_RDY is timed. The null checks at the end
        /// rely on callers passing null refs.
        /// </summary>
        private ReturnStatus GetRequestSequenceMsgs(int msgReqInd, ref PDMessage msgAcc, ref PDMessage msgPsRdy,
            ref PDMessage msgReqGc, ref PDMessage msgAccGc, ref PDMessage msgPSRdyGc, bool IsPpsTransitionLarge)
        {
            ReturnStatus Status = new ReturnStatus(false);
            try
            {
                bool msgAccFound = false;
                bool msgPsRdyFound = false;
                bool msgReqGCFound = false;
                bool msgAccGCFound = false;
                bool msgPsRdyGCFound = false;

                // Suppose if the given index is Request_Cap then request message is already found
                int tempMsgReqIndex = msgReqInd + 1;
                // Scanning begins at the message after the request itself.
                while (tempMsgReqIndex < ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count)
                {
                    PDMessage tmpMsg = ObjCommonConfi.m_StrmSrv.GetCCLineMsg[tempMsgReqIndex];

                    // Check if request msg is found
                    if (!msgReqGCFound && tmpMsg.msgType == MsgType.GoodCRC && !tmpMsg.IsTesterMsg)
                    {
                        // A GoodCRC from the DUT acknowledges the request. A repeated tester
                        // Request before it is skipped, and any other message ends the scan.
                        msgReqGc = tmpMsg;
                        msgReqGCFound = true;
                    }
                    else if (!msgReqGCFound && tmpMsg.msgType == MsgType.Request && tmpMsg.IsTesterMsg)
                    {
                        // Tester not required to capture good crc for request message
                    }
                    else if (!msgReqGCFound)
                    {
                        // May be soft reset, break the loop with missing status
                        break;
                    }

                    // Check if accept message is found
                    else if (!msgAccFound && tmpMsg.msgType == MsgType.Accept && !tmpMsg.IsTesterMsg)
                    {
                        // Accept must come from the DUT as the first message after the request's
                        // GoodCRC stage.
                        msgAcc = tmpMsg;
                        msgAccFound = true;
                    }
                    else if ( !msgAccFound)
                    {
                        // May be another message, break the loop with missing status
                        break;
                    }

                    // if accept is found then look for the accept good crc
                    else if (!msgAccGCFound && tmpMsg.msgType == MsgType.GoodCRC && tmpMsg.IsTesterMsg)
                    {
                        // Tester GoodCRC for the Accept; a second DUT Accept is tolerated while
                        // waiting for it.
                        msgAccGc = tmpMsg;
                        msgAccGCFound = true;
                    }
                    else if (!msgAccGCFound && tmpMsg.msgType == MsgType.Accept && !tmpMsg.IsTesterMsg)
                    {
                        // Tester not required to capture good crc for accept message
                    }
                    else if ( !msgAccGCFound)
                    {
                        // May be another message, break the loop with missing status
                        break;
                    }

                    // if accept good crc found then look for ps ready message.
                    else if (!msgPsRdyFound && tmpMsg.msgType == MsgType.PsRdy && !tmpMsg.IsTesterMsg)
                    {
                        // PS_RDY must come from the DUT right after the Accept's GoodCRC stage.
                        msgPsRdy = tmpMsg;
                        msgPsRdyFound = true;
                    }
                    else if (!msgPsRdyFound)
                    {
                        break;
                    }

                    // if ps ready found then look for ps ready good crc.
                    else if (!msgPsRdyGCFound && tmpMsg.msgType == MsgType.GoodCRC && tmpMsg.IsTesterMsg)
                    {
                        // Tester GoodCRC for PS_RDY; a repeated DUT PS_RDY is tolerated while
                        // waiting for it.
                        msgPSRdyGc = tmpMsg;
                        msgPsRdyGCFound = true;
                    }
                    else if (!msgPsRdyGCFound && tmpMsg.msgType == MsgType.PsRdy && !tmpMsg.IsTesterMsg)
                    {
                        // Tester not required to capture good crc for ps ready message
                    }
                    else if (!msgPsRdyGCFound)
                    {
                        break;
                    }

                    // For Ps irrespective of any message we should break out
                    else if (msgReqGCFound)
                    {
                        // Once all five messages are found, further GoodCRC, Accept or PS_RDY
                        // messages are passed over, and a new Request or any other type ends the
                        // scan.
                        if (tmpMsg.msgType == MsgType.Request)
                        {
                            break;
                        }
                        else if (tmpMsg.msgType != MsgType.Accept && tmpMsg.msgType != MsgType.PsRdy && tmpMsg.msgType != MsgType.GoodCRC)
                        {
                            break;
                        }
                    }
                    tempMsgReqIndex++;
                }
                // A missing DUT message is reported as a Fail of the source.
                if (msgReqGc == null || msgAcc == null || msgPsRdy == null)
                {
                    Status.PDCtestRes = TestResult.Fail;
                    Status.Status = false;
                    Status.UpdateError("DUT message response missing. Verify protocol capture and confirm the failure");
                }
                else if (msgAccGc == null || msgPSRdyGc == null)
                {
                    // A missing tester GoodCRC is reported as Incomplete rather than Fail.
                    Status.PDCtestRes = TestResult.Incomplete;
                    Status.Status = false;
                    Status.UpdateError("Tester message response missing. Verify protocol capture and confirm the failure");
                }
                else
                {
                    Status.PDCtestRes = TestResult.Pass;
                    // Allowed gap from Accept to PS_RDY: 0.025 s, or 0.275 s for a large
                    // transition. Example: a 0.040 s gap fails a small step but passes a large
                    // one.
                    double value = 0.025;
                    if (IsPpsTransitionLarge)
                        value = 0.275;
                    double TimeToPsRdyMsg = msgPsRdy.dStartTime - msgAcc.dStopTime;
                    if (TimeToPsRdyMsg > value)
                    {
                        Status.PDCtestRes = TestResult.Fail;
                        Status.Status = false;
                        Status.UpdateError("DUT took longer than tPpsSrcTrans [" + value.ToString() + "s] to transition between requested voltages :" + TimeToPsRdyMsg.ToString() +
                                         "s at time :" + msgPsRdy.dStartTime.ToString() + "s");
                        // Don't exit go ahead with other test validation
                    }
                    // Status ends true even after a timing failure, so callers that test only
                    // Status go on with their checks; the failure is carried in PDCtestRes and the
                    // error text.
                    Status.Status = true;
                }
            }
            catch (Exception ex)
            {
                // An exception leaves PDCtestRes as set so far and reports a generic error.
                Status.Status = false;
                Status.UpdateError("Unknwon error occured. Verify protocol capture and confirm the failure");
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(ex);
            }
            return Status;
        }
        /// <summary>
        /// Grades one APDO request into secTest in stages: the request sequence, a minimum VBUS
        /// change, the VBUS bands before the request and after PS_RDY, VBUS at a fixed delay after
        /// Accept, and the slew rate for large steps. From the band stage on, a non-passing result
        /// returns early. The returned status is true unless an exception occurs, because the
        /// grading is carried by secTest.
        /// </summary>
        private ReturnStatus VerifyAPDO_ReqSeq_VBUSRange(ref TestCaseHelper.PDSecTest secTest, int msgReqInd,
            double dVoltPrevInput, bool isPDOtoAPDO = false, bool CheckSlewRate=false, bool CheckCrt = true, double CurrentLoad = 0.0)
        {
            ReturnStatus Status = new ReturnStatus(true);
            try
            {
                bool bIsPpsTransitionLarge = false;
                PDMessage prReq = ObjCommonConfi.m_StrmSrv.GetCCLineMsg[msgReqInd];
                PDOElement pdoVoltReq = null;
                PDOElement pdoCurrReq = null;
                UsbPDHelper.TryGetPayloadMsgElement(prReq.PdoList, PDOEnum.ReqVoltage, out pdoVoltReq);
                UsbPDHelper.TryGetPayloadMsgElement(prReq.PdoList, PDOEnum.ReqCurrent, out pdoCurrReq);
                // A step larger than 0.5 V between the previous and the requested voltage counts
                // as large and allows 0.275 s to PS_RDY. Example: 5.0 V to 5.6 V is large; 5.0 V
                // to 5.4 V is not.
                double voltageDifference = Math.Abs(dVoltPrevInput - pdoVoltReq.DecValue);
                if (voltageDifference > 0.500)
                    bIsPpsTransitionLarge = true;

                PDMessage prReqGc = null;
                PDMessage prAcc = null;
                PDMessage prPsRdy = null;
                PDMessage prAccGc = null;
                PDMessage prPsRdyGc = null;

                //Get Request_Sequence messages. Returns true, If all the message (ie, request, accept & PSRdy including good CRC) are present.
                ReturnStatus retStatus = GetRequestSequenceMsgs(msgReqInd, ref prAcc, ref prPsRdy, ref prReqGc, ref prAccGc, ref prPsRdyGc, bIsPpsTransitionLarge);

                // A broken or incomplete sequence records its result and skips every VBUS check.
                if (!retStatus.Status)
                {
                    secTest.UpdateTestDesc(retStatus.GetError(), msgReqInd + 1);
                    secTest.UpdateTestResult(retStatus.PDCtestRes);
                }
                else
                {
                    // VBUS is averaged over the 50 ms before the request and over 50 ms starting
                    // 10 ms after the tester's GoodCRC for PS_RDY ends. The min and max from both
                    // windows feed the band checks below.
                    double measuredVbusInitMin = 0, measuredVbusInitMax = 0;
                    double measuredVbusInitState = 0;
                    double initMinStnThreshold = 0, initMaxStnThreshold = 0;
                    double measuredVbusFinalMin = 0, measuredVbusFinalMax = 0;
                    double measuredVbusFinalState = 0;
                    double setMinStnThreshold = 0, setMaxStnThreshold = 0;
                    double minModdedOcpVal = 0, maxModdedOcpVal = 0;

                    //1.req seq VBUS measure
                    measuredVbusInitState = FWAppObj.FWHost.RTDataManager.GetAverageValue(VBUS_ADC_CHANNEL, prReq.dStartTime - 0.050, 0.050, out measuredVbusInitMin, out measuredVbusInitMax);
                    //measured vbus(Ps Rdy)
                    measuredVbusFinalState = FWAppObj.FWHost.RTDataManager.GetAverageValue(VBUS_ADC_CHANNEL, prPsRdyGc.dStopTime + 0.010, 0.050, out measuredVbusFinalMin, out measuredVbusFinalMax);


                    //if the initial voltage is 3000mV +/- 5%, available limit to 3150mV | 3, 0.15
                    ModuleHelper.GetValueLimits(dVoltPrevInput, 5, out initMinStnThreshold, out initMaxStnThreshold);
                    //if set voltage is 3000mV +/- 5%, available limit to 3150mV | 3, 0.15
                    ModuleHelper.GetValueLimits(pdoVoltReq.DecValue, 5, out setMinStnThreshold, out setMaxStnThreshold);
                    // The current band is taken with percentage 20 around the expected load.
                    // Example: 2.4 A gives 1.92–2.88 A.
                    ModuleHelper.GetValueLimits(CurrentLoad, 20, out minModdedOcpVal, out maxModdedOcpVal);

                    // Example: 5.000 V before and 5.006 V after give a 0.006 V change, which is
                    // below 0.007 and so a Warning; a change under 0.005 V is a Fail.
                    var usr_DeltaInitStnFinalStn = Math.Round(Math.Abs(measuredVbusInitState - measuredVbusFinalState), 3);                    
                    var usr_DeltaVoltMin = 0.007;
                    var usr_DeltaVoltWarning = 0.005;
                    string sDesc = "Voltage did not change by atleast 8mv after request message, Previous Voltage before request at :" +
                                        measuredVbusInitState.ToString("##.0###") + "V at time " + (prReq.dStartTime - 0.050).ToString() + "s, Voltage level after PsRdy message :" +
                                        measuredVbusFinalState.ToString("##.0###") + "V at time" + prPsRdyGc.dStopTime.ToString() + "s";

                    //check whether the voltage is increased or decreased in dpm Request
                    if (usr_DeltaInitStnFinalStn < usr_DeltaVoltWarning)
                    {
                        secTest.UpdateTestResult(TestResult.Fail);
                        secTest.UpdateTestDesc(sDesc, prReq.MsgInd + 1);
                    }
                    else if (usr_DeltaInitStnFinalStn < usr_DeltaVoltMin)
                    {
                        secTest.UpdateTestResult(TestResult.Warning);
                        secTest.UpdateTestDesc(sDesc, prReq.MsgInd + 1);
                    }
                    //2. Load vbus
                    string sTestMsg = "";
                    TestResult Tmp_TestResult = TestResult.Incomplete;

                    if (CheckCrt)
                    {
                        // The current check runs only when the IBUS average over 100 ms, starting
                        // 150 ms after the PS_RDY GoodCRC starts, is at least 1.0 A. Outside the
                        // band it writes a description with the measured and limit values.
                        var ibustmpPPsStPPrM_a = FWAppObj.FWHost.RTDataManager.GetAverageValue(IBUS_ADC_CHANNEL, prPsRdyGc.dStartTime + 0.15, 0.100, true);
                        //avg over 100 mS
                        if (ibustmpPPsStPPrM_a >= 1.0)
                        {
                            if (ibustmpPPsStPPrM_a < minModdedOcpVal || ibustmpPPsStPPrM_a > maxModdedOcpVal)
                            {
                                Tmp_TestResult = TestResult.Incomplete;
                                sTestMsg = sTestMsg + "Requested (" + pdoVoltReq.DecValue.ToString("##.0###") + " V - " + pdoCurrReq.DecValue.ToString("##.0###") + " A)";
                                sTestMsg = sTestMsg + ",VBUS Current level:" + ibustmpPPsStPPrM_a.ToString("##.0###") + " A, Limit: ("
                                    + minModdedOcpVal.ToString("##.0###") + "A ~ " + maxModdedOcpVal.ToString("##.0###") + "A) at time "
                                    + (prPsRdyGc.dStartTime + 0.15).ToString() + "s";
                                secTest.UpdateTestDesc(sTestMsg, prPsRdyGc.MsgInd + 1);
                            }
                            else
                                Tmp_TestResult = TestResult.Pass;
                        }
                    }

                    double minVbusFinal = 0.0, maxVbusFinal = 0.0, minVbusInit = 0.0, maxVbusInit = 0.0;
                    // The 10 % bands are the failure bounds. A reading outside the 5 % band but
                    // inside the 10 % band is a Warning, and beyond it a Fail. Example: 5 V passes
                    // within 4.75–5.25 V and fails outside 4.5–5.5 V.
                    ModuleHelper.GetValueLimits(dVoltPrevInput, 10, out minVbusInit, out maxVbusInit);
                    ModuleHelper.GetValueLimits(pdoVoltReq.DecValue, 10, out minVbusFinal, out maxVbusFinal);

                    //check step voltage is within regulation.
                    sTestMsg = "";
                    Tmp_TestResult = TestResult.Incomplete;
                    if (measuredVbusInitMin < initMinStnThreshold || measuredVbusInitMax > initMaxStnThreshold ||
                            measuredVbusFinalMin < setMinStnThreshold || measuredVbusFinalMax > setMaxStnThreshold)
                    {
                        if (measuredVbusInitMin < minVbusInit || measuredVbusInitMax > maxVbusInit ||
                            measuredVbusFinalMin < minVbusFinal || measuredVbusFinalMax > maxVbusFinal)
                        {
                            Tmp_TestResult = TestResult.Fail;
                        }
                        else
                            Tmp_TestResult = TestResult.Warning;
                    }
                    else
                        Tmp_TestResult = TestResult.Pass;

                    string initValsMeasured = measuredVbusInitMin.ToString("##.0###") + 
                        "~" + measuredVbusInitMax.ToString("##.0###") + "V, ";
                    string finValsMeasured = measuredVbusFinalMin.ToString("##.0###") + 
                        "~" + measuredVbusFinalMax.ToString("##.0###") + "V, ";
                    sTestMsg = sTestMsg + "Requested ( " + pdoVoltReq.DecValue.ToString("#0.0###")
                                        + " V - " + pdoCurrReq.DecValue.ToString("#0.0###") + " A";
                    sTestMsg = sTestMsg + ",Initial VBUS voltage level = " + initValsMeasured + " Limit: (" + initMinStnThreshold.ToString("##.0###") + "V ~ " + initMaxStnThreshold.ToString("##.0###") + "V )";
                    sTestMsg = sTestMsg + ",Final VBUS voltage level = " + finValsMeasured + " Limit: (" + setMinStnThreshold.ToString("##.0###") + "V ~ " + setMaxStnThreshold.ToString("##.0###") + "V )";
                    sTestMsg = sTestMsg + ",REQ message index = " + msgReqInd.ToString();
                    // The description lists the requested values, both measured ranges with their
                    // 5 % limits, and the request's index.
                    secTest.UpdateTestDesc(sTestMsg, prReq.MsgInd + 1);

                    if (CheckCrt)
                    {
                        secTest.UpdateTestResult(Tmp_TestResult);

                        if (secTest.GetTestResult() != TestResult.Pass)
                            return Status;
                    }
                    secTest.UpdateTestResult(Tmp_TestResult);

                    if (secTest.GetTestResult() != TestResult.Pass)
                        return Status;

                    double vbusAfterTransition = 0;
                    // VBUS is sampled once, at the end of Accept plus this delay: 25 ms normally
                    // and 450 ms for a PDO-to-APDO sequence.
                    double ts = tPpsSrcTransition;
                    //When the protocol message sequence is intended for PDO-APDO or APDO-APDO transition
                    if (isPDOtoAPDO)
                        ts = 0.450;

                    // A value outside the 5 % band counts only if PS_RDY arrived before the delay
                    // elapsed; when PS_RDY came at or after it, the stage passes.
                    vbusAfterTransition = FWAppObj.FWHost.RTDataManager.GetValueAtTime(VBUS_ADC_CHANNEL, prAcc.dStopTime + ts);

                    //###If Vbus after txd is with in limit then update to test result object
                    if ((vbusAfterTransition < setMinStnThreshold || vbusAfterTransition > setMaxStnThreshold) && (prPsRdy.dStartTime - prAcc.dStopTime) < ts)
                    {
                        if (vbusAfterTransition < minVbusFinal || vbusAfterTransition > maxVbusFinal)
                            Tmp_TestResult = TestResult.Fail;
                        else
                            Tmp_TestResult = TestResult.Warning;

                        string sDesc1 = "Vbus Voltage After PPS-Transition time of accept message (" + ModuleHelper.FormatTime(ts, Units.Seconds) +
                            "):" + vbusAfterTransition.ToString("##.0###") + " Limit: (" + setMinStnThreshold.ToString("##.0###")
                            + "V ~ " + setMaxStnThreshold.ToString("##.0###") + "V )";
                        sDesc1 = sDesc1 + " Time interval between Accept and PsRdy measure at " + ModuleHelper.FormatTime(prPsRdy.dStartTime - prAcc.dStopTime,
                            Units.Seconds);
                        secTest.UpdateTestDesc(sDesc1);
                        secTest.UpdateTestResult(Tmp_TestResult);
                    }
                    else
                        secTest.UpdateTestResult(TestResult.Pass);
                    if (secTest.GetTestResult() != TestResult.Pass)
                        return Status;

                    //check whether 2 points to ensure the vbus meter is working or not
                    voltageDifference = Math.Abs(measuredVbusInitState - measuredVbusFinalState);
                    // The slew-rate stage uses the measured change, not the requested one, and
                    // runs only for changes above 0.5 V when CheckSlewRate is set.
                    if (voltageDifference > 0.500 && CheckSlewRate)
                    {
                        double avgSlewRate = 0;
                        double maxSlewRate = 0;
                        // The slew rate is computed on VBUS starting 1 s before the request, with
                        // arguments 5 and 0. A non-positive average means it could not be
                        // computed, and the sub-test becomes Incomplete.
                        ModuleHelper.Get_Avg_SlewRate(AppFrameWork.LSADC_Channel.LSADC_VBUS, prReq.dStartTime - 1, 5, 0, ref maxSlewRate, ref avgSlewRate);

                        if (avgSlewRate <= 0)
                        {
                            secTest.UpdateTestResult(TestResult.Incomplete);
                            secTest.UpdateTestDesc("Unable to compute slew rate between " + (prReq.dStartTime - 1).ToString() + " s ~" +
                                (prReq.dStartTime + 1).ToString() + "s, please rerun test case !");
                        }
                        else
                        {
                            // An average above 30 fails; the description gives the unit as mV/µs.
                            if (avgSlewRate > 30)
                                secTest.UpdateTestResult(TestResult.Fail);
                            else
                                secTest.UpdateTestResult(TestResult.Pass);

                            secTest.UpdateTestDesc("Vbus max measured slew rate for " + prReq.MsgDesc + " is " + avgSlewRate.ToString("##.##") + "mv/μs expected to be < 30 mv/μs");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Status.Status = false;
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(ex);
            }
            return Status;
        }

        /// <summary>
        /// Finds the next request sequence for the PDO number, current and voltage after
        /// m_lastCcLinePktIndex. Unless validateOnlyReqt is set, it grades the response by IBUS and
        /// VBUS measured after PS_RDY and by the PPS status flags. It returns the request's message
        /// index only on the graded path. The validateOnlyReqt path and a missing sequence return
        /// 0, and the cursor moves only when a sequence is found.
        /// </summary>
        private int ValidateRequestMessage(TestCaseHelper.PDTestResult testResultObj, int pdoIndex,
            double current, double voltageReq, bool voltageIncrement, string testStepID, bool validateOnlyReqt = false)
        {
            try
            {
                PDMessage prReqMsg = null, prAccMsg = null, prPpsReady = null;
                bool ocp, cvCl;

                ReturnStatus retStat = PpsHelper.GetRequestPacketSequence(pdoIndex, current, voltageReq, out prReqMsg, out prAccMsg, out prPpsReady, 0, m_lastCcLinePktIndex);
                if (retStat.Status && (!validateOnlyReqt))
                {
                    // Moving the cursor to this request keeps the next search from matching the
                    // same or earlier packets.
                    m_lastCcLinePktIndex = prReqMsg.MsgInd;//update to lastccline index
                    double minDeltaStepCurr, maxDeltaStepCurr;
                    // The minimum of each band is the threshold for the branches below: IBUS
                    // against iPpsCLNew's minimum and the VBUS average against vPpsNew's minimum.
                    PDSpecLimits.iPpsCLNew(current, out minDeltaStepCurr, out maxDeltaStepCurr);
                    double vPpsNewMin, vPpsNewMax, vPpsNewMinWarning, vPpsNewMaxWarning;
                    PDSpecLimits.vPpsNew(voltageReq, out vPpsNewMin,
            out vPpsNewMax, out vPpsNewMinWarning,
            out vPpsNewMaxWarning, m_WarningLevelPerc);

                    // Waits until ADC data up to 1 s after PS_RDY is available, then averages the
                    // 50 ms window that starts 10 ms after PS_RDY ends.
                    FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(prPpsReady.dStopTime + 1.0);
                    double IbusMeasuredAvg, IbusMeasurdMax;
                    FWAppObj.FWHost.RTDataManager.GetAverageValue(IBUS_ADC_CHANNEL,
                        prPpsReady.dStopTime + 0.01, 0.050, out IbusMeasuredAvg, out IbusMeasurdMax);
                    double VbusMeasuredAvg, VbusMeasurdMax;
                    FWAppObj.FWHost.RTDataManager.GetAverageValue(VBUS_ADC_CHANNEL,
                        prPpsReady.dStopTime + 0.01, 0.050, out VbusMeasuredAvg, out VbusMeasurdMax);
                    // Rising voltage steps test the IBUS maximum, and falling steps test the IBUS
                    // average. Readings that meet none of the three conditions, such as IBUS equal
                    // to the threshold with VBUS at or above its minimum, add no checks.
                    if (voltageIncrement)
                    {
                        // Low current: the request is graded again through the APDO request
                        // checks, and the result fails if the status message reports ocp.
                        if (IbusMeasurdMax < minDeltaStepCurr)
                        {
                            PPS_Packet_Configuration item = new PPS_Packet_Configuration(MsgType.Request,
                            BeltaRex.PD_Controller_Helper.ParameteriseCurrentValue(current),
                            BeltaRex.PD_Controller_Helper.ParameteriseVoltageValue(voltageReq),
                            pdoIndex, 0.80, true, true);
                            ApdoMaxVoltageValidation(testResultObj, new List<PPS_Packet_Configuration> { item }, testStepID + ".5.a");
                            // A positive return is the PPS status message reference; zero or less
                            // skips the flag-based checks. ocp and cvCl come from that message.
                            int refMsg = pd3_pps_obj.CheckifOmfFlagSet(prReqMsg, testResultObj, out ocp, out cvCl);
                            if (refMsg > 0)
                            {
                                if(ocp)
                                {
                                    testResultObj.UpdateTestResult(TestResult.Fail);
                                    testResultObj.UpdateTestDesc("6.f.5.c OMF Flag set in PPS status message #" + refMsg.ToString());
                                }
                            }
                        }
                        else if (IbusMeasurdMax > minDeltaStepCurr && VbusMeasuredAvg > vPpsNewMin)
                        {
                            // The flags choose the transient check: both set gives the CL
                            // transient check, ocp only the CV-to-CL check, cvCl only the CL-to-CV
                            // check, and neither the APDO request checks.
                            if (pd3_pps_obj.CheckifOmfFlagSet(prReqMsg, testResultObj, out ocp, out cvCl) > 0)
                            {
                                if (ocp & cvCl)
                                {
                                    iPpsCLTranientValdation(testResultObj, prReqMsg.dStartTime, current, testStepID + ".6.e");
                                }
                                else if (ocp)
                                {
                                    PpsCVCLTrasientValidation(testResultObj, prReqMsg.dStartTime, current, testStepID + ".6.d");
                                }
                                else if (cvCl)
                                {
                                    PpsCLCVTransientValidation(testResultObj, prReqMsg.dStartTime, current, voltageReq, testStepID + ".6.f");
                                }
                                else
                                {
                                    PPS_Packet_Configuration item = new PPS_Packet_Configuration(MsgType.Request,
                                        BeltaRex.PD_Controller_Helper.ParameteriseCurrentValue(current),
                                        BeltaRex.PD_Controller_Helper.ParameteriseVoltageValue(voltageReq),
                                         pdoIndex, 0.80, true, true);
                                    ApdoMaxVoltageValidation(testResultObj, new List<PPS_Packet_Configuration> { item }, testStepID + ".6.c");
                                }//end if loop of policies 
                            }
                        }
                        else if (VbusMeasuredAvg < vPpsNewMin)
                        {
                            // VBUS sagged: without cvCl the CV-to-CL current check runs, and with
                            // it the CL transient check.
                            if (pd3_pps_obj.CheckifOmfFlagSet(prReqMsg, testResultObj, out ocp, out cvCl) > 0)
                            {
                                if (!cvCl)
                                {
                                    PpsCVCLTrasientValidation(testResultObj, prReqMsg.dStartTime, current, testStepID + ".7.a");
                                }
                                else
                                {
                                    iPpsCLTranientValdation(testResultObj, prReqMsg.dStartTime, current, testStepID + ".7.b");
                                }//end if loop of policies 
                            }
                        }
                    }
                    else
                    {
                        // Falling steps compare the IBUS average instead of the maximum, and here
                        // a status message without ocp fails the result.
                        if (IbusMeasuredAvg < minDeltaStepCurr)
                        {
                            iPpsCLTranientValdation(testResultObj, prReqMsg.dStartTime, current, testStepID + ".5");
                            int refMsg = pd3_pps_obj.CheckifOmfFlagSet(prReqMsg, testResultObj, out ocp, out cvCl);
                            if (refMsg > 0)
                            {
                                if (!ocp)
                                {
                                    testResultObj.UpdateTestResult(TestResult.Fail);
                                    testResultObj.UpdateTestDesc("6.f.5.c OMF Flag set in PPS status message #" + refMsg.ToString());
                                }
                            }
                        }
                        else if (IbusMeasuredAvg > minDeltaStepCurr && VbusMeasuredAvg > vPpsNewMin)
                        {
                            if (pd3_pps_obj.CheckifOmfFlagSet(prReqMsg, testResultObj, out ocp, out cvCl) > 0)
                            {
                                // Both flags on a falling step add the vPpsNew range check after
                                // the CL transient check.
                                if (ocp & cvCl)
                                {
                                    iPpsCLTranientValdation(testResultObj, prReqMsg.dStartTime, current, testStepID + ".6.c.i");
                                    vPpsNewRageValdiation(testResultObj, prReqMsg.dStartTime, voltageReq, testStepID + ".6.c.iii");
                                }
                                else if (ocp)
                                {
                                    PpsCVCLTrasientValidation(testResultObj, prReqMsg.dStartTime, current, testStepID + ".6.e");
                                }
                                else if (cvCl)
                                {
                                    PpsCLCVTransientValidation(testResultObj, prReqMsg.dStartTime, current, voltageReq, testStepID + ".6.d");
                                }
                                else
                                {
                                    PPS_Packet_Configuration item = new PPS_Packet_Configuration(MsgType.Request,
                                        BeltaRex.PD_Controller_Helper.ParameteriseCurrentValue(current),
                                        BeltaRex.PD_Controller_Helper.ParameteriseVoltageValue(voltageReq),
                                         pdoIndex, 0.80, true, true);
                                    ApdoMaxVoltageValidation(testResultObj, new List<PPS_Packet_Configuration> { item }, testStepID + ".6.f");
                                }//end if loop of policies 
                            }
                        }
                        else if (VbusMeasuredAvg < vPpsNewMin)
                        {
                            // Sagging VBUS on a falling step: without cvCl the APDO request checks
                            // run, and with it the CV-to-CL check.
                            if (pd3_pps_obj.CheckifOmfFlagSet(prReqMsg, testResultObj, out ocp, out cvCl) > 0)
                            {
                                if (!cvCl)
                                {
                                    PPS_Packet_Configuration item = new PPS_Packet_Configuration(MsgType.Request,
                                        BeltaRex.PD_Controller_Helper.ParameteriseCurrentValue(current),
                                        BeltaRex.PD_Controller_Helper.ParameteriseVoltageValue(voltageReq),
                                         pdoIndex, 0.80, true, true);
                                    ApdoMaxVoltageValidation(testResultObj, new List<PPS_Packet_Configuration> { item }, testStepID + ".7.a");
                                }
                                else
                                {
                                    PpsCVCLTrasientValidation(testResultObj, prReqMsg.dStartTime, current, testStepID + ".7.b");
                                }//end if loop of policies 
                            }
                        }
                    }
                    return prReqMsg.MsgInd;
                }
                else if (retStat.Status)
                {
                    // Locate-only path: the cursor moves and the result is marked Pass with a
                    // "Validated" description, but the method still returns 0.
                    m_lastCcLinePktIndex = prReqMsg.MsgInd;//update to lastccline index
                    testResultObj.UpdateTestResult(TestResult.Pass);
                    testResultObj.UpdateTestDesc(testStepID + " Request message for PDO# " + pdoIndex.ToString() + " Voltage : " + voltageReq.ToString() +
                        "V, Current : " + current.ToString() + "A Validated");
                }
            }
            catch (Exception ex)
            {
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(ex);
            }
            return 0;
        }

        /// <summary>
        /// Grades one load change, either an eload packet or a request, at the given voltage and
        /// expected load. It waits for ADC data covering tPpsTransient after the packet, samples
        /// IBUS and VBUS over that window, and branches on the same thresholds and PPS status flags
        /// as ValidateRequestMessage. Exceptions are rethrown to the caller.
        /// </summary>
        private void ValidateLoadVariation_CL(double voltage, bool loadIncrement, double loadValue, PDMessage pdPacket,
            TestCaseHelper.PDTestResult testStepResults)
        {
            try
            {
                double minDeltaStepCurr, maxDeltaStepCurr;
                PDSpecLimits.iPpsCLNew(loadValue, out minDeltaStepCurr, out maxDeltaStepCurr);
                double vPpsNewMin, vPpsNewMax, vPpsNewMinWarning, vPpsNewMaxWarning;
                PDSpecLimits.vPpsNew(voltage, out vPpsNewMin,
                    out vPpsNewMax, out vPpsNewMinWarning,
                    out vPpsNewMaxWarning, m_WarningLevelPerc);

                // The data check covers exactly the window averaged below, which starts at the
                // packet's start time.
                FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(pdPacket.dStartTime + PDSpecLimits.tPpsTransient);
                //give some time for logger to be fully populated.                
                ObjCommonConfi.WaitFor(500);
                // Current decisions use the second output of GetAverageValue and voltage decisions
                // use the first.
                double IbusMeasuredAvg, IbusMeasurdAvg;
                FWAppObj.FWHost.RTDataManager.GetAverageValue(IBUS_ADC_CHANNEL,
                    pdPacket.dStartTime, PDSpecLimits.tPpsTransient, out IbusMeasuredAvg, out IbusMeasurdAvg);
                double VbusMeasuredAvg, VbusMeasurdAvg;
                FWAppObj.FWHost.RTDataManager.GetAverageValue(VBUS_ADC_CHANNEL,
                    pdPacket.dStartTime, PDSpecLimits.tPpsTransient, out VbusMeasuredAvg, out VbusMeasurdAvg);
                //When the load variation is due to increment in eload
                if (loadIncrement)
                {
                    // Rising load with IBUS under the threshold: VBUS settling is checked, then
                    // the status flags, where ocp fails the step and no ocp passes it. The
                    // description names the request or the load, depending on the packet type.
                    if (IbusMeasurdAvg < minDeltaStepCurr)
                    {
                        vPpsNewRageValdiation(testStepResults, pdPacket.dStartTime, voltage, "6.b.4.a/6.h.5.a");
                        bool ocp, cvcl;
                        int refMsg = pd3_pps_obj.CheckifOmfFlagSet(pdPacket, testStepResults, out ocp, out cvcl);
                        if (refMsg > 0)
                        {
                            if (ocp)
                            {
                                testStepResults.UpdateTestResult(TestResult.Fail);
                                if (pdPacket.msgType == MsgType.Request)
                                    testStepResults.UpdateTestDesc(string.Format("6.b.4.c/6.h.5.c OMF Flag in PPS Status message after request packet #{0} set", pdPacket.MsgInd),
                                        pdPacket.ActualGlobalIndex);
                                else if (pdPacket.msgType == MsgType.EloadConfigured)
                                    testStepResults.UpdateTestDesc(string.Format("6.b.4.c/6.h.5.c OMF Flag in PPS Status message after applying load {0}A, set",
                                       pdPacket.EloadConfiguredLoad), pdPacket.ActualGlobalIndex);
                            }
                            else
                            {
                                testStepResults.UpdateTestResult(TestResult.Pass);
                            }
                        }
                    }
                    else if (IbusMeasurdAvg > minDeltaStepCurr && VbusMeasuredAvg > vPpsNewMin)
                    {
                        bool ocp, cvCl;
                        // The flags choose the check as in ValidateRequestMessage, except that the
                        // no-flag case runs the vPpsNew range check.
                        if (pd3_pps_obj.CheckifOmfFlagSet(pdPacket, testStepResults, out ocp, out cvCl) > 0)
                        {
                            if (ocp & cvCl)
                            {
                                iPpsCLTranientValdation(testStepResults, pdPacket.dStartTime, loadValue, "6.b.5.e/6.h.6.e");
                            }
                            else if (ocp)
                            {
                                PpsCVCLTrasientValidation(testStepResults, pdPacket.dStartTime, loadValue, "6.b.5.d/6.h.6.d");
                            }
                            else if (cvCl)
                            {
                                PpsCLCVTransientValidation(testStepResults, pdPacket.dStartTime, loadValue, voltage, "6.b.5.f/6.h.6.f");
                            }
                            else
                            {
                                vPpsNewRageValdiation(testStepResults, pdPacket.dStartTime, voltage, "6.b.5.c/6.h.6.c");
                            }//end if loop of policies 
                        }
                    }
                    else if (VbusMeasuredAvg < vPpsNewMin)
                    {
                        bool ocp, cvCl;
                        // VBUS below its minimum on a rising load: without cvCl the CV-to-CL check
                        // runs; with it, the CL transient check plus an IBUS comparison 0.3 s on
                        // either side of the packet.
                        if (pd3_pps_obj.CheckifOmfFlagSet(pdPacket, testStepResults, out ocp, out cvCl) > 0)
                        {
                            if (!cvCl)
                            {
                                PpsCVCLTrasientValidation(testStepResults, pdPacket.dStartTime, loadValue, "6.b.6.a/6.h.7.a");
                            }
                            else
                            {
                                iPpsCLTranientValdation(testStepResults, pdPacket.dStartTime, loadValue, "6.b.6.b/6.h.7.b");
                                LcurrValidation(testStepResults, pdPacket.dStartTime - 0.3, pdPacket.dStartTime + 0.3, "6.b.6.e/6.h.7.e");
                            }//end if loop of policies 
                        }
                    }

                }
                //When the load variation is due to decline in load by sop to set load level
                else
                {
                    // Falling load with IBUS under the threshold: cvCl selects the CV-to-CL check
                    // instead of the VBUS range check.
                    if (IbusMeasurdAvg < minDeltaStepCurr)
                    {
                        bool ocp, cvCl;
                        if (pd3_pps_obj.CheckifOmfFlagSet(pdPacket, testStepResults, out ocp, out cvCl) > 0)
                        {
                            if (!cvCl)
                                vPpsNewRageValdiation(testStepResults, pdPacket.dStartTime, voltage, "6.c.6.a/6.k.7.a");
                            else
                                PpsCVCLTrasientValidation(testStepResults, pdPacket.dStartTime, loadValue, "6.c.6.b/6.k.7.a");
                        }
                    }
                    else if (IbusMeasurdAvg > minDeltaStepCurr && VbusMeasuredAvg > vPpsNewMin)
                    {
                        bool ocp, cvCl;
                        // Same flag dispatch as for a rising load, with the falling-step labels.
                        if (pd3_pps_obj.CheckifOmfFlagSet(pdPacket, testStepResults, out ocp, out cvCl) > 0)
                        {
                            if (ocp & cvCl)
                            {
                                iPpsCLTranientValdation(testStepResults, pdPacket.dStartTime, loadValue, "6.c.5.c/6.k.6.c");
                            }
                            else if (ocp)
                            {
                                PpsCVCLTrasientValidation(testStepResults, pdPacket.dStartTime, loadValue, "6.c.5.e/6.k.6.e");
                            }
                            else if (cvCl)
                            {
                                PpsCLCVTransientValidation(testStepResults, pdPacket.dStartTime, loadValue, voltage, "6.c.5.d/6.k.6.d");
                            }
                            else
                            {
                                vPpsNewRageValdiation(testStepResults, pdPacket.dStartTime, voltage, "6.c.5.f/6.k.6.f");
                            }//end if loop of policies 
                        }
                    }
                    else if (VbusMeasuredAvg < vPpsNewMin)
                    {
                        bool ocp, cvCl;
                        // Sagging VBUS on a falling load always runs the CL transient check once a
                        // status message is found, and adds the IBUS comparison when cvCl is set.
                        if (pd3_pps_obj.CheckifOmfFlagSet(pdPacket, testStepResults, out ocp, out cvCl) > 0)
                        {
                            iPpsCLTranientValdation(testStepResults, pdPacket.dStartTime, loadValue, "6.c.4.a/6.k.5.a");
                            if (cvCl)
                                LcurrValidation(testStepResults, pdPacket.dStartTime - 0.3, pdPacket.dStartTime + 0.3, "6.c.4.d/6.c.5.d");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Rethrowing hands the exception to Validate_CL_TestCase, whose handler stops the
                // entire walk.
                throw ex;
            }
        }
        /// <summary>
        /// Grades the capture using the state Configure left behind, attaches the aggregated PDO
        /// results to the test case result, stops the streamer and returns the test case result
        /// object.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {
                // Validate_CL_TestCase catches its own exceptions, so the aggregated result is
                // attached even after a partial walk.
                Validate_CL_TestCase(PdoConfigInfo, ObjTestCaseDetails);

                ObjTestCaseDetails.TestResultObject.AddTest(m_AggregatedTestResult);
            }
            catch (Exception ex)
            {
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(ex);
            }
            // The streamer is stopped after all packet reads, whether or not an exception was
            // logged.
            base.StopStreamer();
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
