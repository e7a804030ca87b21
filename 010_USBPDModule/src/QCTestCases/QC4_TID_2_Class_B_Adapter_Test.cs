/*
 * Checks a USB PD source against power-class expectations: Configure sets up a simulated contract
 * on the tester, then checks the captured source capabilities, and Validate works out the power
 * those capabilities advertise. Configure fills the shared fields dSrcPDP, PDOlist and
 * Src_Cap_Msg, and it may clear bStatus, so Validate depends on Configure having run first. The
 * PDP is read from the VIF and must be above 27 W before any capability check runs. Each check
 * records Warning or Pass on a PDTestResult, and that result is added to the test case's result
 * object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using BeltaRex;
using AppFrameWork;
using SelvaDex;

namespace USB_PDModule.QCTestCases
{
    class QC4_TID_2_Class_B_Adapter_Test : TestCase
    {
        /// <summary>
        /// Source PDP from the VIF MAX_SRC_PDP element after dividing by 1000, so it is read as
        /// watts; it stays 0 until ClassB_AdaptorTst reads it, and Validate compares the advertised
        /// power against it.
        /// </summary>
        double dSrcPDP;
        int onlyAPDOs;
        private int iEloadInd = 1;
        /// <summary>
        /// Starts true and is cleared when the PDP is 27 W or less; once false, the capability
        /// checks in ClassB_AdaptorTst and the power checks in Validate are both skipped.
        /// </summary>
        private bool bStatus = true;
        private Rev3Helper objHelper = null;
        private QC4_0_Factory ObjQC4;
        /// <summary>
        /// PDOs parsed from the captured source capability packets; Validate walks this list, so it
        /// stays empty when the contract simulation in Configure fails.
        /// </summary>
        private List<PsTestSelection> PDOlist = null;

        /// <summary>
        /// These volt values are compared with exact equality against each PDO's Voltage.
        /// </summary>
        uint vSafe = 5;     // 5V in Volts
        uint vSafe9 = 9;   // 9V in Volts
        uint vSafe15 = 15;  // 15V in Volts

        /// <summary>
        /// First SOP Source_Capabilities data message in the captured list; both result entries map
        /// their packet details from it.
        /// </summary>
        private PDMessage Src_Cap_Msg = null;

        public QC4_TID_2_Class_B_Adapter_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            ObjQC4 = new QC4_0_Factory(ObjCommonConfi);
            objHelper = new Rev3Helper();
            PDOlist = new List<PsTestSelection>();
        }

        public override bool Configure()
        {
            bool Result = false;

            string Purpose = "QC_TD_2_Adapter_B_Test";

            try
            {
                List<LSADC_Channel> usedportlist;
                usedportlist = new List<LSADC_Channel>();
                usedportlist.Add(LSADC_Channel.VCONN_IN_MON);

                // The ADC channel list holds only VCONN_IN_MON, and the returned Status decides
                // whether any capability analysis happens at all.
                var PD_Sim_stat = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.TD_1_1_AMS, RpValue.RpRd, null, new Configure_PDC(MsgType.PRSWAP), Purpose, ADCcnlList: usedportlist);

                if (PD_Sim_stat.Status)
                {
                    ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.ClearFRSwap);
                    // Checks the CC-line messages captured by the stream server, passing false for
                    // IsClassB so the 15V check is included; its return value is ignored, and
                    // Result becomes true whenever the call completes.
                    ClassB_AdaptorTst(ObjTestCaseDetails, ObjCommonConfi.m_StrmSrv.GetCCLineMsg,false);
                    Result = true;
                }
                else
                {
                    // Records the simulation failure under QC_TD_1_1_AMS and leaves PDOlist and
                    // Src_Cap_Msg unset for Validate.
                    ObjQC4.UpdateQCPDC_Fail(ComplianceTestEnum.QC_TD_1_1_AMS, PD_Sim_stat);
                }
            }
            catch (Exception ex)
            {
                Result = false;
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.Configure);
            }
            return Result;
        }

        private bool ClassB_AdaptorTst(TestCaseDetails testObj, List<PDMessage> msglist,bool IsClassB)
        {
            bool result = false;

            try
            {
                VIFElementClass _Vifelement = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.MAX_SRC_PDP);
                // When the helper reports the element as not usable, this method records nothing
                // further itself.
                bool _handle = ModuleHelper.TryGetVIFElementStatus_New(_Vifelement, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.MAX_SRC_PDP, true);

                if (_handle)
                {
                    dSrcPDP = _Vifelement.SpecVal;
                    // For example, a SpecVal of 45000 gives 45.0 and passes the check below, while
                    // 27000 gives exactly 27.0 and fails it.
                    dSrcPDP /= 1000.0;
                    // A zero or negative PDP is treated as a VIF that was not loaded, so the
                    // result is Incomplete rather than Fail.
                    if (dSrcPDP <= 0.0)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                        testObj.TestResultObject.UpdateTestDesc("Vendor info file was not loaded",-1);
                    }
                    else
                    {
                        if (dSrcPDP <= 27.0)
                        {
                            testObj.TestResultObject.UpdateTestDesc("Source PDP is out of Class B Adaptor range", -1);
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            bStatus = false;
                        }
                        else
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.HexMode, "ComplianceTest : The Value of the dSRCPDP is > 27.0");

                        if (bStatus)
                        {
                            PDOlist = objHelper.GetPDOList_SrcPkt(msglist);
                            onlyAPDOs = ModuleHelper.GetOnlyAPDOs(PDOlist);
                           
                            // An empty list means no source capabilities were seen; returning here
                            // keeps the code from indexing PDOlist[0].
                            if (PDOlist.Count <= 0)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                                testObj.TestResultObject.UpdateTestDesc("Could not able to capture signal, please re-run again",-1);
                                return false;
                            }

                            PDTestResult TRes = new PDTestResult((testObj.DisplayName + "_1"), 1);
                            // Match criteria for a Data message of type SrcCap sent on SOP.
                            ValidateMsgSeq ValObj = new ValidateMsgSeq(MsgType.Data, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.SrcCap);
                            Src_Cap_Msg = ObjCommonConfi.objHelper.GetPDMsgFromList(msglist, ValObj);

                            TRes.MapPacketDetails(Src_Cap_Msg, TRes);

                            // Each check below calls UpdateTestResult on the same TRes with
                            // Warning or Pass, and it adds a description only when it warns.
                            if (PDOlist[0].supplytype != PowerSupplyType.FIXED)
                            {
                                TRes.UpdateTestResult(TestResult.Warning);
                                TRes.UpdateTestDesc("First PDO is not Fixed PDO");
                            }
                            else
                                TRes.UpdateTestResult(TestResult.Pass);

                            if (PDOlist[0].Voltage != vSafe)
                            {
                                TRes.UpdateTestResult(TestResult.Warning);
                                TRes.UpdateTestDesc("First PDO was not in vSafe5V range");
                            }
                            else
                                TRes.UpdateTestResult(TestResult.Pass);

                            bool _9Vflg = false;
                            bool _15Vflag = false;

                            // Every PDO is scanned whatever its supply type, and a hit needs an
                            // exact 9 or 15 volt match.
                            for (int _cnt = 0; _cnt < PDOlist.Count; _cnt++)
                            {
                                if (PDOlist[_cnt].Voltage == vSafe9)
                                    _9Vflg = true;

                                if (PDOlist[_cnt].Voltage == vSafe15)
                                    _15Vflag = true;
                            }

                            if (!_9Vflg)
                            {
                                TRes.UpdateTestResult(TestResult.Warning);
                                TRes.UpdateTestDesc("DUT does not offer 9V fixed supply");
                            }
                            else
                                TRes.UpdateTestResult(TestResult.Pass);

                            // The 15V offer is checked only when IsClassB is false, which is the
                            // case for the call from Configure.
                            if (!IsClassB)
                            {
                                if (!_15Vflag)
                                {
                                    TRes.UpdateTestResult(TestResult.Warning);
                                    TRes.UpdateTestDesc("DUT does not offer 15V fixed supply");
                                }
                                else
                                    TRes.UpdateTestResult(TestResult.Pass);
                            }
                            
                            testObj.TestResultObject.AddTest(TRes);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.Configure);
            }
            return result;
        }

        public override PDTestResult Validate() 
        {
            // Sub-result index 2, which sets it apart from the "_1" entry added during Configure.
            PDTestResult _validateTestRes = new PDTestResult(ObjTestCaseDetails.DisplayName + "_2", 2);

            try
            {
                _validateTestRes.MapPacketDetails(Src_Cap_Msg, _validateTestRes);

                // Repeats the PDP bound so that Validate records its own Fail entry; in that case
                // this result is returned but never added to the result object.
                if (dSrcPDP <= 27.0)
                {
                    _validateTestRes.UpdateTestDesc("Source PDP is out of Class B Adaptor range");
                    _validateTestRes.UpdateTestResult(TestResult.Fail);
                    bStatus = false;
                }

                if (bStatus)
                {
                    double max_Pdp_VMax = 0.0;
                    double _maxTheoPDP = 0.0;
                    double min_cur_APDO = 20.0;
                    bool onlyPPS_flag = true;
                    

                    uint vSafe_15 = 15;     // 15V in volts to be used for class b
                    uint vSafe_20 = 20;     // 20V in volts to be used for class b

                    for (int _cnt = 0; _cnt < PDOlist.Count; _cnt++)
                    {
                        // Fixed-style PDOs contribute voltage times current, e.g. 9 V at 3 A gives
                        // 27 W.
                        if (PDOlist[_cnt].supplytype != PowerSupplyType.AUGMENTED)
                        {
                            double _curphw = PDOlist[_cnt].Voltage * PDOlist[_cnt].Current;
                            _maxTheoPDP = Math.Max(_maxTheoPDP, _curphw);
                        }
                        else
                        {
                            // For an augmented PDO, its maximum voltage is mapped down to a fixed
                            // level before the power is computed, e.g. 11 V maps to 9 V and 21 V
                            // maps to 20 V; at 3 A these give 27 W and 60 W.
                            double requested_vsafe = 0.0;

                            if (PDOlist[_cnt].Voltage < vSafe9)
                                requested_vsafe = vSafe;

                            else if (PDOlist[_cnt].Voltage < vSafe15)
                                requested_vsafe = vSafe9;

                            else if (PDOlist[_cnt].Voltage < vSafe_20)
                                requested_vsafe = vSafe_15;

                            else if (PDOlist[_cnt].Voltage > vSafe_20)
                                requested_vsafe = vSafe_20;

                            double _curphw = requested_vsafe * PDOlist[_cnt].Current;

                            _maxTheoPDP = Math.Max(_maxTheoPDP, _curphw);
                            // Tracks the highest APDO maximum voltage; it stays 0 when the list
                            // has no augmented PDO, which then triggers the voltage warning below.
                            max_Pdp_VMax = Math.Max(max_Pdp_VMax, PDOlist[_cnt].Voltage);
                            min_cur_APDO = Math.Min(min_cur_APDO, ModuleHelper.ValidateMinVoltage_BasedOnFRAM(PDOlist[_cnt].MinVoltage));
                        }
                    }
                    // Warns when any single PDO's computed power is above the VIF PDP, e.g. 60 W
                    // against a PDP of 45 W.
                    if (_maxTheoPDP > dSrcPDP)
                    {
                        _validateTestRes.UpdateTestResult(TestResult.Warning);
                        _validateTestRes.UpdateTestDesc("Maximum power(" + _maxTheoPDP.ToString() + "W) advertised by DUT exceeds Source PDP(" + dSrcPDP.ToString() + "W) in VIF");
                    }
                    else
                        _validateTestRes.UpdateTestResult(TestResult.Pass);

                    // onlyPPS_flag is set true above and is not changed in the loop, so the 11V
                    // threshold branch is the one taken.
                    if (onlyPPS_flag)
                    {
                        if (max_Pdp_VMax < 11.0)
                        {
                            _validateTestRes.UpdateTestResult(TestResult.Warning);
                            _validateTestRes.UpdateTestDesc("PPS APDO maximum voltage(" + max_Pdp_VMax.ToString() + "V) advertised by DUT was less than the expected range(11V)");
                        }
                        else
                            _validateTestRes.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        if (max_Pdp_VMax < 16.0)
                        {
                            _validateTestRes.UpdateTestResult(TestResult.Warning);
                            _validateTestRes.UpdateTestDesc("PPS APDO maximum voltage(" + max_Pdp_VMax.ToString() + "V) advertised by DUT was less than the expected range(16V)");
                        }
                        else
                            _validateTestRes.UpdateTestResult(TestResult.Pass);
                    }
                    ObjTestCaseDetails.TestResultObject.AddTest(_validateTestRes);
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged, and the partly filled result is still returned.
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.Validate);
            }
            return _validateTestRes;
        }
    }
}
