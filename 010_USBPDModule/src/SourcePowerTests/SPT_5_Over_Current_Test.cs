/*
 * Runs a USB Power Delivery source over-current test. Configure first checks that the VIF declares
 * over-current protection. It then negotiates a contract while the tester records the VBUS voltage
 * and current ADC channels. For each fixed or variable source PDO, it raises the electronic load
 * in 0.1 A steps until the readings show the trip required by the declared PD_OCP_Method. After a
 * trip, Validate_VSafe_5_0V drops the load and ValidateVbusDropTiming measures when VBUS reaches
 * 4.75 V and 1 V. Per-PDO results collect under m_AggregatedTestResult, which Validate attaches to
 * the test result object before stopping the streamer.
 */
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TestCaseHelper;

namespace USB_PDModule.SourcePowerTests
{
    /// <summary>
    /// Holds the state that Configure and Validate share: the PDO list read from the device, the
    /// factory used for VIF lookups and eload packet searches, and the aggregated result tree.
    /// </summary>
    class SPT_5_Over_Current_Test : TestCase
    {
        /// <summary>
        /// Aggregated test result that contains all sub results into one test, and its user interface interpretation is tree view.
        /// This object is held by the base class.
        /// </summary>
        PDTestResult m_AggregatedTestResult;
        /// <summary>
        /// Source PDOs parsed from the last source packet on the CC line. Positions here are
        /// zero-based, while the pdoIndex passed to VIF lookups is one-based.
        /// </summary>
        List<PsTestSelection> PDOList = null;
        /// <summary>
        /// Start time of the eload packet used as the reference for VBUS drop timing. It is written
        /// in Validate_VSafe_5_0V immediately before being passed on to ValidateVbusDropTiming.
        /// </summary>
        double eloadPktTime = 0.00;
        /// <summary>
        /// Helper used for spec-revision checks, VIF element reads, load stepping, eload packet
        /// searches and contract-failure reporting.
        /// </summary>
        PD3_PPS_Factory PD3_PPS_Object = null;
        public SPT_5_Over_Current_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            // Starts empty so PDOList is never null, even if the contract step later fails before
            // the list is read.
            PDOList = new List<PsTestSelection>();
            PD3_PPS_Object = new PD3_PPS_Factory(objCommonConfi);
            /// instantiate the aggregated test result objct.
            m_AggregatedTestResult = new PDTestResult(EnumHelper.GetEnumDescription(objTestCaseDetails.TestCaseEnum), (int)objTestCaseDetails.TestCaseEnum);
        }


        #region Configure

        /// <summary>
        /// Returns false on a caught exception, when PD_OC_Protection is NO, or when the VIF and
        /// DUT PDO counts differ. Other VIF problems mark the overall result FAIL but let the test
        /// continue.
        /// </summary>
        public override bool Configure()
        {

            // Only the catch block clears this flag, so test failures recorded in results still
            // return true.
            bool blnPass = true;

            try
            {

               
                PD_OCP_Mthd? pdPD_OCP_Method = null;

                // To Be visible in the 'Tester Task Status Window' PD_OC_Protection[86]
                Status? pdProtectPdOC = (Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PD_OC_Protection);

                // If the status cannot be read, FAIL is recorded but execution continues with
                // pdPD_OCP_Method still null. None of the method branches in the load loop then
                // match, so the loop can only stop at the 5.5 A limit or when no eload packet is
                // found.
                if (!ModuleHelper.TryGetVIFElementStatus_New(pdProtectPdOC))
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Check the 'PD_OC_Protection' value in VIF and re-run", -1);
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                }
                else
                {
                    // This return happens before the tester interrupt and eload-index handling are
                    // enabled, so nothing has to be undone here.
                    if (pdProtectPdOC == Status.NO)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Check the 'PD_OC_Protection' value in VIF  is NO ", -1);
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        return false;
                    }

                       // The declared method decides which thresholds the load loop compares and
                       // which VIF values GetVIFValue_SRC_PD_OCP requires.
                       pdPD_OCP_Method = (PD_OCP_Mthd?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PD_OCP_Method);
                    // To Be visible in the 'Tester Task Status Window' PD_OCP_Method[87]

                    if (!pdPD_OCP_Method.HasValue)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Check the 'PD_OCP_Method' value in VIF and re-run", -1);
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    }
                }

                // Both tester features stay enabled through every PDO's load ramp. All later exit
                // paths switch them off again.
                ObjCommonConfi.objTester.SptVbusDropInterupt(true);
                ObjCommonConfi.objTester.SetEloadIndexToFwHandel(true);

                // Limits the streamer's message capture to the PDO and PDR categories before the
                // contract is simulated.
                ObjCommonConfi.m_StrmSrv.ConfigureMessageFilter(new List<MsgCatagory>() { MsgCatagory.PDO, MsgCatagory.PDR });

                // Asks for ILMON and VBUSSNS ADC capture during the contract. The averaging and
                // threshold-crossing searches later read these two channels.
                TestCaseHelper.ReturnStatus rtnValue = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.ConfigProDutyCycle, RpValue.Default_3A, null, new Configure_PDC(MsgType.Pra), ObjTestCaseDetails.DisplayName, false, new List<LSADC_Channel>() { LSADC_Channel.LSADC_ILMON,LSADC_Channel.LSADC_VBUSSNS}, true);

                // The list is read even if the contract failed, but it is only used when
                // rtnValue.Status is true.
                PDOList = ObjCommonConfi.objHelper.GetPDOListFromLastSrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg);

                // Carries the last found eload packet index across PDOs and ramp steps, so each
                // search continues from where the previous one ended.
                int eloadInd = 0;
                if (rtnValue.Status)
                {
                    PDTestResult specRevSubTC = new PDTestResult("Validate specification revision", string.Empty);
                    double specRevValue = PD3_PPS_Object.ValidtePDSpecRev(ObjCommonConfi.m_StrmSrv.GetCCLineMsg,
                                                                          specRevSubTC,
                                                                          MsgType.SrcCap);
                    // For a reported revision below 2, the tester is switched to message revision
                    // 1 before any PDO is exercised.
                    if (specRevValue < 2)
                    {
                        ObjCommonConfi.objTester.SetTesterMsgRevNum(1);
                    }

                    if (PDOList.Count > 0)
                    {

                        for (int i = 0; i < PDOList.Count; i++)
                        {
                            // Only fixed and variable PDOs are exercised. Other supply types
                            // produce no sub-result at all.
                            if (PDOList[i].supplytype == PowerSupplyType.Fixed || PDOList[i].supplytype == PowerSupplyType.Variable)
                            {
                                PDTestResult subTestCase = new PDTestResult($"Validating {PDOList[i].supplytype.DeclaredName().ToLower()} PDO# {i + 1}", 0);
                                PDTestResult reachVSafe5V = new PDTestResult("vSafe5V Test", 0);
                                PDTestResult reachVSafe0V = new PDTestResult("vSafe0V Test", 0);
                                double aSnkOperatingCurrent = PDOList[i].Current;
                                double vOperatingVoltage = PDOList[i].Voltage;
                                // The same 0.1 A step is passed to LoadCurrent and used as the
                                // ramp increment in the load loop.
                                double stepCurr = 0.1;

                                List<VIFComplexType> Programmable_SRC_PDOs = null;
                                // The VIF PDO list is fetched again on every qualifying PDO. Its
                                // count must equal the DUT's because pdoIndex indexes both lists.
                                PD3_PPS_Object.Update_SourcePDOList_Validate(out Programmable_SRC_PDOs);
                                // This path returns directly and so skips the shared cleanup at
                                // the end of Configure. The tester reset is therefore repeated
                                // here.
                                if (Programmable_SRC_PDOs.Count != PDOList.Count)
                                {
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Source PDO count mismatch between VIF and DUT", -1);
                                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                                    ObjCommonConfi.objTester.SptVbusDropInterupt(false);
                                    ObjCommonConfi.objTester.SetEloadIndexToFwHandel(false);
                                    ObjCommonConfi.objTester.ConfigEload(1, 0, false, 0, false, 0, VCONNLoading.None, true);
                                    return false;
                                }

                                // Each value stays 0 when the VIF lookup fails. For example, a
                                // debounce of 0 makes the ADC average start at the eload packet
                                // time itself.
                                double Src_PD_OCP_OC_Debounce = 0.00;
                                double Src_PD_OCP_OC_Threshold = 0.00;
                                double Src_PD_OCP_UV_Debounce = 0.00;
                                double Src_PD_OCP_UV_Threshold = 0.00;

                                int pdoIndex = i + 1;

                                bool GetVIFValue_SRC_PD_OCP_UV_Threshold = false;
                                // Src_PD_OCP_UV_Threshold become -----Voltage limit

                                SRC_PD_OCP_UV_TRESHOLD_TYPE? _Src_PD_OCP_UV_Threshold = Programmable_SRC_PDOs[pdoIndex - 1].GetVifElement(USB_PD_Module_C2_Enums.Src_PD_OCP_UV_Threshold_Type);
                                // If the threshold type is absent, the flag stays false and the UV
                                // threshold stays 0.
                                if (_Src_PD_OCP_UV_Threshold != null)
                                {

                                    // In offset mode the decoded VIF value is used directly as the
                                    // voltage limit. The flag is set even if the element is
                                    // missing, in which case the threshold remains 0.
                                    if (_Src_PD_OCP_UV_Threshold == SRC_PD_OCP_UV_TRESHOLD_TYPE.SRC_PD_OCP_UV_OFFSET)
                                    {
                                        VIFElementClass ocpUvThresholdElement = Programmable_SRC_PDOs[pdoIndex - 1].GetVifElement(USB_PD_Module_C2_Enums.Src_PD_OCP_UV_Threshold);

                                        if (ocpUvThresholdElement != null)
                                        {
                                            Src_PD_OCP_UV_Threshold = ocpUvThresholdElement.DecodedVal;
                                        }
                                        GetVIFValue_SRC_PD_OCP_UV_Threshold = true;

                                    }

                                    else if (_Src_PD_OCP_UV_Threshold == SRC_PD_OCP_UV_TRESHOLD_TYPE.SRC_PD_OCP_UV_PERCENTAGE)
                                    {
                                        // In percentage mode the limit scales with the PDO
                                        // voltage. For example, SpecVal 80 on a 9 V PDO gives 0.80
                                        // × 9 = 7.2 V.
                                        GetVIFValue_SRC_PD_OCP_UV_Threshold = true;
                                        VIFElementClass ocpUvThresholdElement = Programmable_SRC_PDOs[pdoIndex - 1].GetVifElement(USB_PD_Module_C2_Enums.Src_PD_OCP_UV_Threshold);

                                        if (ocpUvThresholdElement != null)
                                        {
                                            uint Src_PD_OCP_UV_Threshold_Percentage = ocpUvThresholdElement.SpecVal;
                                            // Dividing by 100.0 forces floating-point division.
                                            // With integer division, a uint of 80 would give 0
                                            // instead of 0.8.
                                            double Src_PD_OCP_UV_Threshold_Percentage_value = Src_PD_OCP_UV_Threshold_Percentage / 100.0;
                                            Src_PD_OCP_UV_Threshold = vOperatingVoltage * Src_PD_OCP_UV_Threshold_Percentage_value;
                                        }
                                    }
                                    else
                                    {
                                        GetVIFValue_SRC_PD_OCP_UV_Threshold = false;
                                    }
                                }

                                // Get_VIF_Elements writes the value through the ref argument and
                                // returns whether it was found. That result feeds the per-method
                                // check below.
                                bool GetVIFValue_SRC_PD_OCP_OC_Threshold = PD3_PPS_Object.Get_VIF_Elements(pdoIndex, USB_PD_Module_C2_Enums.Src_PD_OCP_OC_Threshold, ref Src_PD_OCP_OC_Threshold, Programmable_SRC_PDOs);

                                bool GetVIFValue_SRC_PD_OCP_OC_Debounce = PD3_PPS_Object.Get_VIF_Elements(pdoIndex,
                                                                                            USB_PD_Module_C2_Enums.Src_PD_OCP_OC_Debounce,
                                                                                            ref Src_PD_OCP_OC_Debounce,
                                                                                            Programmable_SRC_PDOs);

                                bool GetVIFValue_SRC_PD_OCP_UV_Debounce = PD3_PPS_Object.Get_VIF_Elements(pdoIndex,
                                                                                            USB_PD_Module_C2_Enums.Src_PD_OCP_UV_Debounce,
                                                                                            ref Src_PD_OCP_UV_Debounce,
                                                                                            Programmable_SRC_PDOs);

                                // Reports missing VIF values only for the declared method. It
                                // never stops the ramp, which then runs with the 0 defaults.
                                GetVIFValue_SRC_PD_OCP(pdPD_OCP_Method, GetVIFValue_SRC_PD_OCP_OC_Threshold, GetVIFValue_SRC_PD_OCP_OC_Debounce, GetVIFValue_SRC_PD_OCP_UV_Threshold, GetVIFValue_SRC_PD_OCP_UV_Debounce);

                                //Set Eload loaded at ({dOperatingVoltage} V,{dOperatingCurrent}A).
                                PD3_PPS_Object.LoadCurrent(PDOList, i, vOperatingVoltage, aSnkOperatingCurrent, stepCurr);
                                // Packets read after setting the operating load are not examined.
                                // The second read after ConfigEload refreshes the CC-line messages
                                // checked by the sequence validation.
                                ObjCommonConfi.Read_All_Packets_Dynamic_Delay(360, 30);
                                //Ignore the above packets - PDo message, Eload PDO Processed, Start by Eload, GetSinkSourceCap, src Cap
                                //Step 2 - Select snk PDO

                                ObjCommonConfi.objTester.ConfigEload(0, 0, false, 0, false, 0, VCONNLoading.None, true);
                                ObjCommonConfi.Read_All_Packets_Dynamic_Delay(360, 30);

                                ValidateMsgSeq msg1 = new ValidateMsgSeq(MsgType.Accpt, true);

                                ValidateMsgSeq msg2 = new ValidateMsgSeq(MsgType.Rqst, false);


                                // The Request-then-PS_RDY sequence is checked only when the first
                                // sequence check passes. Both checks record into subTestCase.
                                if (ObjCommonConfi.objHelper.ValidatePDmsg_VDMmsgSeq(subTestCase, ObjCommonConfi.m_StrmSrv.GetCCLineMsg, msg1, msg2))
                                {
                                    //Request followed by Accept
                                    msg1 = new ValidateMsgSeq(MsgType.Rqst, false);
                                    msg2 = new ValidateMsgSeq(MsgType.PS_RDY, false);

                                    ObjCommonConfi.objHelper.ValidatePDmsg_VDMmsgSeq(subTestCase, ObjCommonConfi.m_StrmSrv.GetCCLineMsg, msg1, msg2);

                                }

                                // Set by a trip, by reaching the 5.5 A limit, or by a failed
                                // packet search. Any of these ends the ramp for this PDO.
                                bool ocpFlag = false;
                                //Step 4 - Increase Load
                                {
                                    double step = 0.25;
                                    // The ramp starts 0.25 A below the PDO current and rises by
                                    // stepCurr each pass. For a 3 A PDO it goes 2.750, 2.850,
                                    // 2.950 and so on. Decimal rounding to three places keeps the
                                    // steps free of binary drift.
                                    decimal dCurrentUnderTest = Math.Round((decimal)aSnkOperatingCurrent - (decimal)step, 3);
                                    // Starts at -1 for the first pass and is set to 0 after every
                                    // found packet. The search and the no-trip comparison further
                                    // down both see this value.
                                    double eloadConfiguredLoad = -1;
                                    int lastEloadIndex = 0;
                                    // 0 on the first pass and 1 on every later pass, so the search
                                    // can tell the first lookup for a PDO from the follow-ups.
                                    int eloadLoopCount = 0;
                                    PDMessage prevEloadPkt = null;
                                    while (!ocpFlag)
                                    {

                                        // A negative result means no eload packet matching
                                        // dCurrentUnderTest was found. That ends the ramp as
                                        // INCOMPLETE.
                                        int currIndex = PD3_PPS_Object.GetEloadPacketIndex(eloadInd, dCurrentUnderTest, (decimal)eloadConfiguredLoad, eloadLoopCount, lastEloadIndex);

                                        if (currIndex >= 0)
                                        {
                                            eloadInd = currIndex;
                                            PDMessage eloadPktBeforeVbusDrop = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[eloadInd];
                                            // Makes sure ADC samples up to 0.3 s past the packet
                                            // start are available before any averages are taken.
                                            AppFrameWork.FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(eloadPktBeforeVbusDrop.dStartTime + 0.3); // take 0.3sec buffer time. 


                                            double VBUGMinTime;
                                            double VBUGMaxTime;
                                            double ILMONMinTime;
                                            double ILMONMaxTime;

                                            // Each channel is sampled one debounce period after
                                            // the packet start. For example, a packet at 12.000 s
                                            // with a UV debounce of 0.010 s samples VBUS at 12.010
                                            // s, averaged over a 0.1 s window.
                                            double VBUS = eloadPktBeforeVbusDrop.dStartTime + Src_PD_OCP_UV_Debounce;
                                            double ILMONC = eloadPktBeforeVbusDrop.dStartTime + Src_PD_OCP_OC_Debounce;



                                            double CALCVBUS_AVRG = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.LSADC_VBUSSNS,
                                                                                                VBUS,
                                                                                                0.1,
                                                                                                out VBUGMinTime,
                                                                                                out VBUGMaxTime);
                                            double CALCILMONC_AVRG = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.LSADC_ILMON,
                                                                               ILMONC,
                                                                               0.1,
                                                                               out ILMONMinTime,
                                                                               out ILMONMaxTime);


                                            // Upper load limit: at 5.5 A or more the PDO is failed
                                            // and the ramp stops after this pass. The method
                                            // checks below still run on this same pass.
                                            if (eloadPktBeforeVbusDrop.EloadConfiguredLoad >= 5.5)
                                            {
                                                ocpFlag = true;
                                                subTestCase.UpdateTestResult(TestResult.FAIL);
                                                subTestCase.UpdateTestDesc("DUT did not trigger over current condition, Max load applied is 5.5A", -1);

                                            }


                                            // Threshold_Both counts as a trip only when the
                                            // current average exceeds the OC threshold and the
                                            // VBUS average is below the UV threshold at the same
                                            // step.
                                            if (pdPD_OCP_Method == PD_OCP_Mthd.Threshold_Both)  // 2
                                            {

                                                if ((CALCILMONC_AVRG) > Src_PD_OCP_OC_Threshold && (CALCVBUS_AVRG) < Src_PD_OCP_UV_Threshold)
                                                {
                                                    ocpFlag = true;

                                                    // Timing is measured from the preceding step's eload
                                                    // packet when there is one, and from the current
                                                    // packet on the first pass.
                                                    Validate_VSafe_5_0V(reachVSafe5V, reachVSafe0V, Src_PD_OCP_OC_Debounce, Src_PD_OCP_UV_Debounce, prevEloadPkt ?? eloadPktBeforeVbusDrop);
                                                }
                                            }
                                            else if (pdPD_OCP_Method == PD_OCP_Mthd.Threshold)        // 0
                                            {
                                                // The Threshold method looks only at the ILMON
                                                // average against the OC threshold. The result is
                                                // marked OPTIONAL rather than PASS.
                                                if ((CALCILMONC_AVRG) > Src_PD_OCP_OC_Threshold)
                                                {
                                                    subTestCase.UpdateTestResult(TestResult.OPTIONAL);
                                                    subTestCase.UpdateTestDesc($"Vbus current {(CALCILMONC_AVRG).ToString()}A, increases beyond “Src_PD_OCP_OC_Threshold” value in VIF after “Src_PD_OCP_OC_Debounce” time limit given in VIF file", -1);
                                                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorCondition,
                                                    "Vbus load current " + (CALCILMONC_AVRG).ToString() + "A, increases beyond “Src_PD_OCP_OC_Threshold” value in VIF after “Src_PD_OCP_OC_Debounce” time limit given in VIF file at Time :" + ILMONC.ToString()
                                                    );

                                                    ocpFlag = true;
                                                    Validate_VSafe_5_0V(reachVSafe5V, reachVSafe0V, Src_PD_OCP_OC_Debounce, Src_PD_OCP_UV_Debounce, prevEloadPkt ?? eloadPktBeforeVbusDrop);

                                                }
                                            }
                                            else if (pdPD_OCP_Method == PD_OCP_Mthd.Debounce)       // 1
                                            {
                                                // The Debounce method looks only at the VBUS
                                                // average, sampled UV debounce seconds after the
                                                // packet, against the UV threshold.
                                                if ((CALCVBUS_AVRG) < Src_PD_OCP_UV_Threshold)
                                                {
                                                    subTestCase.UpdateTestResult(TestResult.OPTIONAL);
                                                    subTestCase.UpdateTestDesc($"Vbus voltage {(CALCVBUS_AVRG).ToString()}V, reduces below “Src_PD_OCP_UV_Threshold” values in VIF after “Src_PD_OCP_UV_Debounce” time limit given in VIF file", -1);

                                                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorCondition,
                                                   "Vbus voltage  " + (CALCVBUS_AVRG).ToString() + "V reduces below “Src_PD_OCP_UV_Threshold” values in VIF after “Src_PD_OCP_UV_Debounce” time limit given in VIF file at Time : " + VBUS.ToString()
                                                   );
                                                    ocpFlag = true;

                                                    Validate_VSafe_5_0V(reachVSafe5V, reachVSafe0V, Src_PD_OCP_OC_Debounce, Src_PD_OCP_UV_Debounce, prevEloadPkt ?? eloadPktBeforeVbusDrop);

                                                }
                                            }
                                            // Compares the packet's configured load with the
                                            // tracked value: -1 on the first pass and 0 on later
                                            // ones. When they match, the overall result is marked
                                            // FAIL.
                                            if (eloadPktBeforeVbusDrop.EloadConfiguredLoad == eloadConfiguredLoad)
                                            {
                                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("DUT did not trigger over current condition", -1);
                                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                            }
                                            eloadConfiguredLoad = 0;
                                            dCurrentUnderTest = Math.Round(dCurrentUnderTest + (decimal)stepCurr, 3);
                                            // The index of the packet just used is passed to the
                                            // next search.
                                            lastEloadIndex = eloadPktBeforeVbusDrop.MsgInd;
                                            prevEloadPkt = eloadPktBeforeVbusDrop;
                                        }
                                        else
                                        {
                                            // The missing packet is reported as INCOMPLETE with
                                            // the current under test, for example "2.95A", and the
                                            // ramp ends.
                                            subTestCase.UpdateTestResult(TestResult.INCOMPLETE);
                                            subTestCase.UpdateTestDesc($"Tester did not detect eload configuration data for load current " +
                                               $"{dCurrentUnderTest.ToString("0.###")}A.", -1);
                                            ocpFlag = true;
                                        }
                                        // Every pass after the first reports loop count 1 to the
                                        // packet search.
                                        eloadLoopCount = 1;

                                    }
                                }

                                // The vSafe results are attached even when no trip occurred, in
                                // which case they carry no timing result.
                                subTestCase.AddTest(reachVSafe5V);
                                subTestCase.AddTest(reachVSafe0V);
                                m_AggregatedTestResult.AddTest(subTestCase);
                            }
                        }
                    }
                }
                else
                {
                    // A failed contract skips every PDO. The factory records the failure, and the
                    // tester cleanup below still runs.
                    PD3_PPS_Object.UpdatePDC_Fail(ComplianceTestEnum.TEST_SPT_5_Over_Current, rtnValue);
                }
            }
            catch (Exception ex)
            {
                blnPass = false;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ErrorCondition, "PD3_PPS_Factory-> Configure_PPS_Over_Current_Test()" + ex);
            }
            // Runs after normal completion and after a caught exception, restoring the tester and
            // sending load configuration 1.
            ObjCommonConfi.objTester.SptVbusDropInterupt(false);
            ObjCommonConfi.objTester.SetEloadIndexToFwHandel(false);
            ObjCommonConfi.objTester.ConfigEload(1, 0, false, 0, false, 0, VCONNLoading.None, true);
            return blnPass;
        }


        /// <summary>
        /// Waits 1000, sends a load configuration of 0 A, stores the reference packet time in
        /// eloadPktTime, makes sure ADC data up to that time is read, and then delegates the timing
        /// checks.
        /// </summary>
        private void Validate_VSafe_5_0V(PDTestResult vSafe5vTest, PDTestResult vSafe0vTest, double dSrc_PD_OCP_OC_Debounce, double dSrc_PD_OCP_UV_Debounce, PDMessage eloadPktBeforeVbusDrop)
        {
            ObjCommonConfi.WaitFor(1000);

            ObjCommonConfi.objTester.ConfigEload(0, 0.0, false, 0, false, 0, VCONNLoading.None, true);

            //Only that packet area needs to be mapped to streamer packets. 
            eloadPktTime = eloadPktBeforeVbusDrop.dStartTime;
            AppFrameWork.FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(eloadPktTime);

            //Time taken to reach vSafe5V voltage after lowering of load

            //Time taken to reach vSafe0V voltage after lowering of load

            //Validate vSafe5V should reach below 275ms and
            //Validate vSafe0V should reach below 650ms
            ValidateVbusDropTiming(vSafe5vTest, vSafe0vTest, eloadPktTime, dSrc_PD_OCP_UV_Debounce, dSrc_PD_OCP_OC_Debounce);
        }
        /// <summary>
        /// Get the VIF value and PD_OCP_Method for over current
        /// </summary>
        private void GetVIFValue_SRC_PD_OCP(PD_OCP_Mthd? pdPD_OCP_Method, bool Src_PD_OCP_OC_Threshold,
                                            bool Src_PD_OCP_OC_Debounce,
                                            bool Src_PD_OCP_UV_Threshold,
                                            bool Src_PD_OCP_UV_Debounce)
        {
            // Threshold_Both needs all four VIF values, Threshold needs the OC pair, and Debounce
            // needs the UV pair. A null method checks nothing. Each missing value adds its own
            // FAIL description.
            if (pdPD_OCP_Method == PD_OCP_Mthd.Threshold_Both)
            {
                if (!Src_PD_OCP_OC_Threshold)
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("[FAIL] : Check the VIF value 'Src_PD_OCP_OC_Threshold'", -1);
                }
                if (!Src_PD_OCP_OC_Debounce)
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("[FAIL] : Check the VIF value 'Src_PD_OCP_OC_Debounce'", -1);
                }
                if (!Src_PD_OCP_UV_Threshold)
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("[FAIL] : Check the VIF value 'Src_PD_OCP_UV_Threshold'", -1);
                }
                if (!Src_PD_OCP_UV_Debounce)
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("[FAIL] : Check the VIF value 'Src_PD_OCP_UV_Debounce'", -1);
                }

            }
            else if (pdPD_OCP_Method == PD_OCP_Mthd.Threshold)
            {
                if (!Src_PD_OCP_OC_Threshold)
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("[FAIL] : Check the VIF value 'Src_PD_OCP_OC_Threshold'", -1);
                }
                if (!Src_PD_OCP_OC_Debounce)
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("[FAIL] : Check the VIF value 'Src_PD_OCP_OC_Debounce'", -1);
                }

            }
            else if (pdPD_OCP_Method == PD_OCP_Mthd.Debounce)
            {
                if (!Src_PD_OCP_UV_Threshold)
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("[FAIL] : Check the VIF value 'Src_PD_OCP_UV_Threshold'", -1);
                }
                if (!Src_PD_OCP_UV_Debounce)
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("[FAIL] : Check the VIF value 'Src_PD_OCP_UV_Debounce'", -1);
                }
            }

        }

        /// <summary>
        /// Validate that DUT is responding within tSafe0V and tSafe5V timings once PDO is transitioned to 100mA
        /// </summary>
        public void ValidateVbusDropTiming(PDTestResult vSafe5vTest, PDTestResult vSafe0vTest, double eloadPktTime, double tOCP_UVdebounce, double tOCP_OCdebounce)
        {
            // Both limits are in seconds and are compared with the distance between each VBUS
            // crossing time and the eload packet time.
            double VbusReachTimeVSafe0V = 0.65; //time taken to reach VSafe0V from Eload packet
            double VbusReachTimeVSafe5V = 0.275;//time taken to reach vSafe5V from the Eload packet
            // The search begins 0.25 s before the packet, so a VBUS crossing slightly before the
            // reference time can still be found.
            double eloadPacktTimingToMeasure = eloadPktTime - 0.25;
            // Finds the first VBUSSNS sample reaching 1 V within a 0.65 s window from the search
            // start, converted from clock ticks to seconds.
            double vSafe0vTime = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.LSADC_VBUSSNS, eloadPacktTimingToMeasure, VbusReachTimeVSafe0V, 1, false));
            // The 4.75 V crossing is searched over the same 0.65 s window, while its limit below
            // is 0.275 s.
            double vSafe5vTime = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetTimeForTicks(AppFrameWork.FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.LSADC_VBUSSNS, eloadPacktTimingToMeasure, VbusReachTimeVSafe0V, 4.75, false));

            // display packet time in the test result to get pulse accurately in wave form
            vSafe5vTest.MapPacketDetails(eloadPacktTimingToMeasure, eloadPacktTimingToMeasure + VbusReachTimeVSafe5V);
            // The mapped windows span 0.275 s and 0.65 s from the search start, matching the two
            // limits.
            vSafe0vTest.MapPacketDetails(eloadPacktTimingToMeasure, eloadPacktTimingToMeasure + VbusReachTimeVSafe0V);

            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorCondition,
            string.Format("vSafe0vTime {0},  vSafe5vTime {1},", vSafe0vTime, vSafe5vTime) +
            string.Format("eloadPktTime {0},  eloadPacktTimingToMeasure {1}  ", eloadPktTime, eloadPacktTimingToMeasure));

            //validate percentage of time completion
            if (Math.Abs(vSafe5vTime - eloadPktTime) > VbusReachTimeVSafe5V)//275
            {
                // The distance is absolute, so crossings before or after the packet count alike.
                // For example, with a packet at 12.000 s, a crossing at 12.200 s (0.2 s) is
                // OPTIONAL and one at 12.300 s (0.3 s) is FAIL.
                vSafe5vTest.UpdateTestResult(TestResult.FAIL);
                vSafe5vTest.UpdateTestDesc("[FAIL] : DUT enters vSafe5V [4.75V] within tSafe5V after voltage dropped below SrcNewMin, Expected range 275ms after " + eloadPktTime.ToString("0.###") + "s", -1);
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorCondition, "OverCurent - Vbus measure over vSafe5v [4.75v] range within 275ms after " + eloadPktTime.ToString("0.###") + "s");
            }
            else
            {
                vSafe5vTest.UpdateTestResult(TestResult.OPTIONAL);
            }

            // Same rule with the 0.65 s limit. For example, a 1 V crossing at 12.600 s after a
            // 12.000 s packet passes, and one at 12.700 s fails.
            if (Math.Abs(vSafe0vTime - eloadPktTime) > VbusReachTimeVSafe0V)
            {
                vSafe0vTest.UpdateTestResult(TestResult.FAIL);
                vSafe0vTest.UpdateTestDesc("[FAIL] : DUT enters vSafe0V within tSafe0V after voltage dropped below SrcNewMin, Expected range 650ms after " + eloadPktTime.ToString("0.###") + "s", -1);
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorCondition, "OverCurent - Vbus measure over vSafe0v [0.8v] range within 650ms after " + eloadPktTime.ToString("0.###") + "s");

            }
            else
            {
                vSafe0vTest.UpdateTestResult(TestResult.OPTIONAL);
            }


        }

        #endregion Configure


        #region Validate

        /// <summary>
        /// Attaches the per-PDO results gathered by Configure to the test result object, stops the
        /// streamer, and returns that object.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {
                // A failure to attach is only logged. The streamer is still stopped and the result
                // object is still returned.
                ObjTestCaseDetails.TestResultObject.AddTest(m_AggregatedTestResult);
            }
            catch (Exception ex)
            {
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(ex);
            }

            // Stopped here rather than in Configure, so capture continues until validation has
            // finished.
            base.StopStreamer();
            return ObjTestCaseDetails.TestResultObject;

        }
        #endregion Validate
    }
}
