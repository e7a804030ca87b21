/*
 * Runs an over-current protection check on a USB PD source. Configure negotiates a contract with
 * message revision 2. Validate then requests each PDO parsed from the captured Source_Capabilities
 * and ramps an electronic load while sampling VBUS current and voltage. Per-PDO OCP current (OC)
 * and undervoltage (UV) thresholds come from the VIF source PDO list through
 * Update_SourcePDOList_Validate and Get_VIF_Elements. That list is indexed by the same 1-based PDO
 * number as the advertised list, so the two must line up. A PDO passes once measured current rises
 * above the OC threshold or voltage falls below the UV threshold, and all outcomes are added under
 * ObjTestCaseDetails.TestResultObject.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using static SelvaDex.VIFComplexType;

namespace USB_PDModule.CBChargerTest
{
    class CB_TID_11_Over_Current_Protection : CBChargerTests
    {
        /// <summary>
        /// Test name handed to SimulatePDContract in Configure.
        /// </summary>
        string strTestname = "CB_TID_12_Over_Current_Protection";
        /// <summary>
        /// Filled in Validate from the captured CC line messages; entry i is requested as PDO
        /// number i + 1.
        /// </summary>
        List<TestCaseHelper.PsTestSelection> PDOList = new List<TestCaseHelper.PsTestSelection>();

        public CB_TID_11_Over_Current_Protection(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, CBHelper objHelper) : base(objTestCaseDetails, objCommonConfi, objHelper)
        {
        }

        /// <summary>
        /// Copies the VIF source PDO values into a new list in the dictionary's enumeration order.
        /// Callers read entry pdoIndex - 1, so that order must match the advertised PDO order. On
        /// an exception the error is only logged and the list keeps whatever was added, possibly
        /// nothing.
        /// </summary>
        public void Update_SourcePDOList_Validate(out List<VIFComplexType> TempSourcePDO_To_Iterate)
        {
            TempSourcePDO_To_Iterate = new List<VIFComplexType>();
            try
            {
                Dictionary<int, VIFComplexType> SourcePDO = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetSourcePDO();
                foreach (var item in SourcePDO)
                {
                    TempSourcePDO_To_Iterate.Add(item.Value);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Get_Src_PD_OCP_OC_Threshold() -->> {ex}");
            }
        }
        /// <summary>
        /// Raises dSrc_PD_OCP_Value to the largest Src_PD_OCP_OC_Threshold across all VIF source
        /// PDOs, so the caller's starting value acts as a floor. For example, thresholds 3.5 and
        /// 5.5 with a start of 0 give 5.5. A PDO lacking the element marks Objtestcase failed and
        /// makes the method return false, but the scan still continues over the rest.
        /// </summary>
        public bool Get_Src_PD_OCP_OC_Threshold(TestCaseHelper.PDTestResult Objtestcase,ref double dSrc_PD_OCP_Value)
        {
            bool retVal = true;
            try
            {
                Dictionary<int, VIFComplexType> SourcePDO = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetSourcePDO();

                foreach (var item in SourcePDO)
                {
                   VIFElementClass objSec = item.Value.GetVifElement(USB_PD_Module_C2_Enums.Src_PD_OCP_OC_Threshold);
                    if (objSec != null)
                    {
                        if(objSec.DecodedVal > dSrc_PD_OCP_Value)
                            dSrc_PD_OCP_Value = objSec.DecodedVal;
                    }
                    else
                    {
                        Objtestcase.UpdateTestDesc("Check the Src_PD_OCP_OC_Threshold value in the VIF and try agin", -1);
                        Objtestcase.UpdateTestResult(TestResult.Failed);
                        retVal = false;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Get_Src_PD_OCP_OC_Threshold() -->> {ex}");
                retVal = false;
            }
            return retVal;
        }
        /// <summary>
        /// Sets message revision 2 before negotiating, then simulates a contract advertising Type-C
        /// 1.5 A with role swap enabled and waits for PS_RDY. On failure, the returned status's
        /// error text and result are copied to the overall result, and false is returned.
        /// </summary>
        public override bool Configure()
        {
            bool retVal = false;
            try
            {
                ObjCommonConfi.objTester.SetTesterMsgRevNum(2);
                TestCaseHelper.ReturnStatus ConfigurePDStatus = ObjCommonConfi.SimulatePDContract(Configurations.TypeC_Current_1_5A, Configurations.RoleSwap_Enable, null,
                    new Configure_PDC(MsgType.PS_RDY), strTestname, false, ChannelList);
                if (ConfigurePDStatus.Status)
                {
                    retVal = true;
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ConfigurePDStatus.GetError());
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(ConfigurePDStatus.PDCtestRes);
                    retVal = false;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"CB_TID_12_Over_Current_Protection -->> Exception :: Configuration :: {ex}");
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// pdoIndex is 1-based, so PDO 1 reads list entry 0. An out-of-range index throws inside
        /// the try and yields false. A missing element also yields false and leaves decodedValue as
        /// the caller set it.
        /// </summary>
        public bool Get_VIF_Elements(int pdoIndex, USB_PD_Module_C2_Enums objEnum, ref double decodedValue, List<VIFComplexType> SourceCaps_From_VIF)
        {
            bool bRetVal = true;
            try
            {
                VIFElementClass src_OCP_UV_Debounce_ms_1 = SourceCaps_From_VIF[pdoIndex - 1].GetVifElement(objEnum);
                if (src_OCP_UV_Debounce_ms_1 != null)
                {
                    decodedValue = src_OCP_UV_Debounce_ms_1.DecodedVal;
                }
                else
                {
                    bRetVal = false;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Get_Src_PD_OCP_OC_Threshold() -->> {ex}");
                bRetVal = false;
            }
            return bRetVal;
        }
        /// <summary>
        /// Records the PD3.0 revision step as passed, then handles each advertised PDO in turn. For
        /// each one it requests the PDO, checks the request sequence, runs a load sweep and then
        /// scans the eload packets for the protection trip. Missing VIF values or a failed request
        /// mark that PDO and move on. A failed sweep or a PDO count mismatch returns at once,
        /// skipping the remaining PDOs.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            try
            {
                TestCaseHelper.PDTestResult testResultObj1 = new TestCaseHelper.PDTestResult("Step [1-2] : PD specification revision check - Tester as PD3.0 Sink", 1);
                testResultObj1.UpdateTestDesc("[PASS] : DUT established PD contract negotiation in PD3.0 mode");
                testResultObj1.UpdateTestResult(TestResult.Passed);

                ObjTestCaseDetails.TestResultObject.AddTest(testResultObj1);

                // PDOs are parsed from the messages captured during Configure's contract.
                PDOList = ObjCommonConfi.objHelper.GetPDOList_SrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg);

                for (int i = 0; i < PDOList.Count; i++)
                {
                    TestCaseHelper.PDTestResult ObjtestCase_SrcPDO = new TestCaseHelper.PDTestResult("Tester sends request for PDO :" + (i + 1).ToString() + "(" + PDOList[i].Current.ToString() + "A @ " + PDOList[i].Voltage.ToString() + "V)", "");

                    int PDOIndex_100pc = i + 1;
                    double OperatingCurrent = PDOList[i].Current;
                    double RequestedVoltage = PDOList[i].Voltage;
                    // requestedCur is passed as the sweep's requested-current argument. The 90%
                    // figure is the current expected in the request check, e.g. a 3 A PDO gives
                    // 2.7 A.
                    double requestedCur = 0.025;
                    double OperatingCurrent_90pc = OperatingCurrent * 0.90;

                    // Count taken before SendRequest so the sequence search starts at the first
                    // message produced by this request.
                    int GetCCLineMsgsIndex = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count();
                    ObjCBHelper.SendRequest(PDOList, PDOIndex_100pc);

                    PDMessage ReReq = null, Accept = null, PSRDYMsg = null;

                    // For PPS PDOs the expected voltage handed to the request check is 0 instead
                    // of the advertised voltage.
                    double vsrc_newVoltage = RequestedVoltage;
                    if (PDOList[i].supplytype == PowerSupplyType.PPS)
                    {
                        vsrc_newVoltage = 0;
                    }

                    TestCaseHelper.ReturnStatus RequestPkt = ObjCBHelper.GetRequestPacketSequence(PDOIndex_100pc, OperatingCurrent_90pc,
                         vsrc_newVoltage,
                        out ReReq, out Accept, out PSRDYMsg, 0, GetCCLineMsgsIndex);
                    if (RequestPkt.Status)
                    {
                        TestCaseHelper.PDTestResult ObjtestCase1 = new TestCaseHelper.PDTestResult("Step [6]:Over current protection check", "");

                        List<VIFComplexType> TempSourcePDO = null;
                        // The VIF list is rebuilt on every PDO iteration.
                        Update_SourcePDOList_Validate(out TempSourcePDO);

                        double dSrc_PD_OCP_Value = 0 ;

                        // Only the OC threshold's presence gates the sweep; the value is read
                        // again below together with the UV threshold.
                        var Bret = Get_VIF_Elements(PDOIndex_100pc, USB_PD_Module_C2_Enums.Src_PD_OCP_OC_Threshold, ref dSrc_PD_OCP_Value, TempSourcePDO);

                        if (Bret)
                        {
                            // Sweep ceiling is one amp above the PDO current, e.g. up to 4 A for a
                            // 3 A PDO.
                            double currentLimit = PDOList[i].Current + 1;
                            TestCaseHelper.PDTestResult ObjtestCase_LoadIncrement = new TestCaseHelper.PDTestResult("Step [3-5]:Load current increment check", "");

                            ObjCBHelper.ConfigureLoadSweep_FwContol(ObjtestCase_LoadIncrement, PDOList, PDOIndex_100pc, RequestedVoltage, OperatingCurrent, requestedCur, null, 0.0, currentLimit, EloadMode.Fixed);

                            // The sweep runs for 2 s before the load is switched off with
                            // ConfigEload(0, 0.0, false), followed by a 3 s settle. The eload
                            // packets scanned below come from this period.
                            ObjCommonConfi.WaitFor(2000);

                            ObjCommonConfi.objTester.ConfigEload(0, 0.0, false);

                            ObjCommonConfi.WaitFor(3000);

                            ObjtestCase_SrcPDO.AddTest(ObjtestCase_LoadIncrement);

                            // A failed sweep ends the whole Validate here, so later PDOs are not
                            // tested.
                            if (ObjtestCase_LoadIncrement.TestResult == TestResult.Failed)
                            {
                                ObjtestCase_SrcPDO.UpdateTestDesc("DUT sent reject message for the request initiated by the tester, Please verify the protocol capture and confirm the failure ");
                                ObjTestCaseDetails.TestResultObject.AddTest(ObjtestCase_SrcPDO);
                                return ObjTestCaseDetails.TestResultObject;
                            }

                            double dataSrc_PD_OCP_OC_Threshold = 0;
                            double dataSrc_PD_OCP_UV_Threshold = 0;
                            // Both offsets stay 0, so samples are taken at each eload packet's own
                            // start time.
                            double dataStart_Time_OCP_OC = 0;
                            double dataStart_Time_OCP_UV = 0;

                            // A count mismatch would pair a PDO with another PDO's VIF thresholds,
                            // so the result is Inconclusive and Validate returns.
                            if (TempSourcePDO.Count != PDOList.Count)
                            {
                                ObjtestCase_SrcPDO.UpdateTestDesc("Source PDO count mismatch between VIF and DUT");
                                ObjtestCase_SrcPDO.UpdateTestResult(TestResult.Inconclusive);
                                ObjTestCaseDetails.TestResultObject.AddTest(ObjtestCase_SrcPDO);
                                return ObjTestCaseDetails.TestResultObject;
                            }

                            bool bRetVal_Src_PD_OCP_OC_Threshold = Get_VIF_Elements(PDOIndex_100pc, USB_PD_Module_C2_Enums.Src_PD_OCP_OC_Threshold, ref dataSrc_PD_OCP_OC_Threshold, TempSourcePDO);// get from VIF based on PDO index
                            bool bRetVal_Src_PD_OCP_UV_Threshold = Get_VIF_Elements(PDOIndex_100pc, USB_PD_Module_C2_Enums.Src_PD_OCP_UV_Threshold, ref dataSrc_PD_OCP_UV_Threshold, TempSourcePDO);// get from VIF based on PDO index

                            if (bRetVal_Src_PD_OCP_OC_Threshold && bRetVal_Src_PD_OCP_UV_Threshold)
                            {
                                bool bFail = false;
                                double incementLoadCurr = 0.25;
                                // Starting load is the PDO current minus 0.25, rounded in decimal
                                // to 3 places, e.g. 3 A gives 2.75. The decimal step avoids binary
                                // float results such as 2.7499999.
                                decimal loadCurrent_add = Math.Round((decimal)PDOList[i].Current - (decimal)incementLoadCurr, 3);
                                double tempCheckCur = 0.0;

                                int startIncrIndex = 0;
                                double eloadConfiguredLoad = (double)loadCurrent_add;
                                // Each pass finds the next eload assertion packet after
                                // startIncrIndex. It averages channel 0, treated as VBUS current,
                                // and channel 3, treated as VBUS voltage, over a 0.1 window at
                                // that packet's time. The loop ends on a trip, on a zero-load
                                // packet or when no packet is found.
                                while (!bFail)
                                {
                                    // tempCheckCur stays 0.0 throughout, and the same value is
                                    // also the zero-load test below.
                                    int IncrIndex = ObjCBHelper.GetELoadPacketIndex_CB(startIncrIndex, (decimal)tempCheckCur, eloadConfiguredLoad);

                                    if (IncrIndex >= 0)
                                    {
                                        PDMessage  _objGetEload = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[IncrIndex];

                                        double dStartTime_OCP_OC = _objGetEload.dStartTime + dataStart_Time_OCP_OC;
                                        double dataVbusCurrent = FWAppObj.FWHost.RTDataManager.GetAverageValue(0, dStartTime_OCP_OC, 0.1);

                                        double dStartTime_OCP_UV = _objGetEload.dStartTime + dataStart_Time_OCP_UV;
                                        double dataVbusVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, dStartTime_OCP_UV, 0.1);

                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Start_Time_OCP_OC : {dStartTime_OCP_OC} ,VbusCurrent : {dataVbusCurrent} ,Start_Time_OCP_UV : {dStartTime_OCP_UV} ,VbusVoltage : {dataVbusVoltage}");

                                        // The OC and UV checks are independent; if both hit in one
                                        // pass, the UV description replaces the OC one.
                                        if (dataVbusCurrent > dataSrc_PD_OCP_OC_Threshold)
                                        {
                                            bFail = true;
                                            ObjtestCase1.UpdateTestResult(TestResult.Passed);
                                            ObjtestCase1.UpdateTestDesc($"Vbus current {dataVbusCurrent}A, increases beyond “Src_PD_OCP_OC_Threshold” value in VIF after “Src_PD_OCP_OC_Debounce” time limit given in VIF file");
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Vbus load current {dataVbusCurrent}A, increases beyond “Src_PD_OCP_OC_Threshold” value in VIF after “Src_PD_OCP_OC_Debounce” time limit given in VIF file at Time :{dStartTime_OCP_OC}");
                                        }

                                        if (dataVbusVoltage < dataSrc_PD_OCP_UV_Threshold)
                                        {
                                            bFail = true;
                                            ObjtestCase1.UpdateTestResult(TestResult.Passed);
                                            ObjtestCase1.UpdateTestDesc($"Vbus voltage {dataVbusVoltage}V, reduces below “Src_PD_OCP_UV_Threshold” values in VIF after “Src_PD_OCP_UV_Debounce” time limit given in VIF file");
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Vbus voltage  {dataVbusVoltage}V reduces below “Src_PD_OCP_UV_Threshold” values in VIF after “Src_PD_OCP_UV_Debounce” time limit given in VIF file at Time : {dStartTime_OCP_UV}");
                                        }

                                        // Since tempCheckCur is 0.0, this fires on a packet
                                        // configuring zero load, such as the switch-off after the
                                        // sweep. It runs after the trip checks, so it overrides a
                                        // Passed set in the same pass.
                                        if (_objGetEload.EloadConfiguredLoad == tempCheckCur)
                                        {
                                            bFail = true;
                                            ObjtestCase1.UpdateTestResult(TestResult.Failed);
                                            ObjtestCase1.UpdateTestDesc("DUT failed to trigger the OCP");
                                        }

                                        // The next search continues from this packet's index and
                                        // load.
                                        eloadConfiguredLoad = _objGetEload.EloadConfiguredLoad;

                                        startIncrIndex = IncrIndex;
                                    }
                                    else
                                    {
                                        // No further eload packet found ends the loop as
                                        // Inconclusive.
                                        ObjtestCase1.UpdateTestResult(TestResult.Inconclusive);
                                        ObjtestCase1.UpdateTestDesc($"Tester did not detect the eload configuration");
                                        bFail = true;
                                    }
                                }

                                ObjtestCase_SrcPDO.AddTest(ObjtestCase1);
                                ObjTestCaseDetails.TestResultObject.AddTest(ObjtestCase_SrcPDO);
                            }
                            else
                            {
                                // Missing thresholds fail the overall result; no per-PDO entry is
                                // added and the loop continues with the next PDO.
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Check the Src_PD_OCP_OC_Threshold and Src_PD_OCP_UV_Threshold values in VIF and try again");
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Failed);
                            }
                        }
                        else
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Check the 'Src_PD_OCP_OC_Threshold' in VIF and re-run if required");
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Failed);
                        }
                    }
                    else
                    {
                        // A rejected or incomplete request sequence is recorded for this PDO, and
                        // the next PDO is tried.
                        ObjtestCase_SrcPDO.UpdateTestDesc(RequestPkt.GetError());
                        ObjtestCase_SrcPDO.UpdateTestResult(TestResult.Failed);
                        ObjTestCaseDetails.TestResultObject.AddTest(ObjtestCase_SrcPDO);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception fails the overall result, with its message in the description.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"CB_TID_12_Over_Current_Protection  -->> Exception :: Validate:: {ex}");
                ObjTestCaseDetails.TestResultObject.UpdateTestDesc($"Exception during validation: {ex.Message}");
                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Failed);
            }

            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
