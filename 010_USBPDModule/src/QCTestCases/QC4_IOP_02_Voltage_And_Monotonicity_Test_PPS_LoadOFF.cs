/*
 * Steps each PPS APDO through a list of requested voltages with the load off, checking that each
 * measured VBus is inside the PPS limits. Validate checks the VIF global test status, then handles
 * each PPS APDO in the shared source PDO list. For each APDO it asks QC4_IOP_Helper for the
 * voltage steps and sends one PPS request per step on both ports. It then finds the request
 * sequence with QC_PPS_Helper and averages VBus after the stable message. Each step gets a
 * sub-result nested in a per-APDO result, and each in-range reading goes to MonotonictyCheck along
 * with the previous in-range reading. A user abort returns at once; otherwise the tester is reset
 * to a default fixed request at the end.
 */
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Timers;
using AppFrameWork;

namespace USB_PDModule.QCTestCases
{
    /// <summary>
    /// Results form a tree: the case result holds one result per APDO, and each of those holds one
    /// result per requested voltage.
    /// </summary>
    class QC4_IOP_02_Voltage_And_Monotonicity_Test_PPS_LoadOFF : TestCase
    {
        #region Constructors

        public QC4_IOP_02_Voltage_And_Monotonicity_Test_PPS_LoadOFF(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            this.PpsHelper = new QC_PPS_Helper();
            objHelper = new Rev3Helper();
            this.ObjQC4 = new QC4_0_Factory(ObjCommonConfi);
            this.m_qC4_IOP_Helper = new QC4_IOP_Helper(ObjCommonConfi);
        }

        #endregion 'Constructors

        #region Variables
                QC_PPS_Helper PpsHelper = null;
                Rev3Helper objHelper = null;
                QC4_0_Factory ObjQC4 = null;
                QC4_IOP_Helper m_qC4_IOP_Helper = null;
        #endregion
        /// <summary>
        /// It has no set-up of its own and returns true; the catch reports through ObjQC4 under
        /// Configure and returns false.
        /// </summary>
        public override bool Configure()
        {
            bool CfgResult = true;
            try
            {
                
                CfgResult = true;
            }
            catch (Exception ex)
            {
                CfgResult = false;
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, AppFrameWork.MethodCategory.Configure);
            }
            return CfgResult;
        }

        public override TestCaseHelper.PDTestResult Validate()
        {
            try
            {
                // A false status from TryGetVIFElementStatus_New skips the whole test; a SpecVal
                // of zero or less ends it as Incomplete, since dividing by 1000 keeps the sign.
                VIFElementClass VIFElement = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.GlobalTestStatus_Name);
                bool result = ModuleHelper.TryGetVIFElementStatus_New(VIFElement, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.GlobalTestStatus_Name, true);
                if (result)
                {
                    double value = VIFElement.SpecVal;
                    value = value / 1000;

                    if (value <= 0)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Vendor info file was incorrect or not loaded", -1, false);
                        ObjCommonConfi.WaitFor(1000);
                        return ObjTestCaseDetails.TestResultObject;
                    }

                    TestCaseHelper.ReturnStatus retStatus_ReqMsg = null;
                    ValidateMsgSeq validMsgObjSnk = new ValidateMsgSeq(MsgType.DataEMarker, false, 0, SOP_TYPE.SOP_TYPE_1, 0, MsgTypeSec.Normal_MSG_Type);
                    List<TestCaseHelper.PsTestSelection> objPDO_List = QC4_IOP_Helper.SrcPDOList;
                    TestCaseHelper.PDTestResult objPDResult = null;
                    // Set when any entry is a PPS APDO; a non-empty list with no APDO ends
                    // NotApplicable, while an empty list ends Fail.
                    bool testCasePDO = false;
                    if (objPDO_List.Count > 0)
                    {
                        for (int i = 0; i < objPDO_List.Count; i++)
                        {
                            // Both conditions must hold: the entry must be a programmable supply
                            // and its PPS type must be APDO.
                            if (objPDO_List[i].supplytype == PowerSupplyType.ProgrammablePowerSupply && objPDO_List[i].ppsSupplytype == ProgrammablePowerSupplyType.PPSAPDO)
                            {
                                testCasePDO = true;
                                FWAppObj.FWHost.UpdateStatusDelegate(new AppFrameWork.StatusObject("Running test on PDO#" + (i + 1), 0));
                                List<double> sinkvoltCur = new List<double>();
                                objPDResult = new TestCaseHelper.PDTestResult(ObjTestCaseDetails.DisplayName + "_" + objPDO_List[i].supplytype.DeclaredName() + "_" + (i + 1), (i + 1));
                                double objLoad = objPDO_List[i].Current;
                                // This one-based position is used in every PPS request for this
                                // APDO.
                                int psIndex = objPDO_List[i].PsIndex + 1;

                                // The load is turned off once per APDO, before its voltage steps,
                                // and is not changed again during them.
                                ObjCommonConfi.objTester.ConfigEload(1, 0.0, false, 0, false, 100, VCONNLoading.VCONN_Current_A_0_No_Change);
                                ObjCommonConfi.WaitFor(1000);

                                // VoltageList fills sinkvoltCur from the APDO's advertised
                                // voltage, and the steps are requested in list order; an empty
                                // list adds an APDO result with no steps.
                                m_qC4_IOP_Helper.VoltageList(objPDO_List[i].Voltage, ref sinkvoltCur);
                                TestCaseHelper.PDTestResult objMonoPDResult = null;
                                // The -1 values mean no step has run yet; prevVolt and prevVbuspps
                                // carry the previous step into MonotonictyCheck.
                                double prevVolt = -1;
                                double prevVbuspps = -1;
                                double varMin = -1;
                                double pvarMin = -1;
                                double varMax = -1;

                                foreach (double volt in sinkvoltCur)
                                {
                                    objMonoPDResult = new TestCaseHelper.PDTestResult("APDO Voltage change request " + volt.ToString("#0.###") + " V @ " + objLoad.ToString("#0.###") + " A");
                                    // Each step records the CC message count from before its own
                                    // request and hands it to the sequence lookup.
                                    int lastgoodCcmsg = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                                    // The PPS request carries the step voltage and the APDO
                                    // current on both ports.
                                    ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.REQUESTPORT_1, (uint)psIndex, volt, objLoad);
                                    ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.REQUESTPORT_2, (uint)psIndex, volt, objLoad);

                                   
                                    // The packet read here is given 20, while the final reset
                                    // reads with no argument.
                                    PpsHelper.Read_All_Packets_Dynamic_Delay(20);

                                    // A user stop marks the case Incomplete and returns at once,
                                    // so the current step and APDO results are not added and the
                                    // reset below does not run.
                                    if (FWAppObj.FWHost.StopRunSequence)
                                    {
                                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Test was aborted by User.", -1, false);
                                        return ObjTestCaseDetails.TestResultObject;

                                    }

                                    #region :: FindRequestMessages ::

                                    PDMessage objReqSent = null;
                                    PDMessage objAccepted = null;
                                    PDMessage objStableMsg = null;

                                    // Unlike the fixed tests, the step voltage is passed here, so
                                    // the sequence matched belongs to this PPS request.
                                    retStatus_ReqMsg = PpsHelper.GetRequestPacketSequence(psIndex, objLoad, volt, out objReqSent, out objAccepted, out objStableMsg, 0, lastgoodCcmsg);

                                    if (retStatus_ReqMsg.Status)
                                    {

                                        double voltMeasured = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)DataNameEnum.VBus, (objStableMsg.dStartTime + 0.150), 0.300);
                                        varMin = 0;
                                        varMax = 0;

                                        // The limits depend on the step voltage, and both ends of
                                        // the range are included.
                                        m_qC4_IOP_Helper.GetVbusVoltageLimit_QC4_IOP_PPS(volt, out varMin, out varMax);
                                        

                                        if (voltMeasured >= varMin && voltMeasured <= varMax)
                                        {
                                            objMonoPDResult.UpdateTestResult(TestResult.Pass);
                                            // pvarMin is set to the reading, so MonotonictyCheck
                                            // receives the same value twice, and prevVbuspps then
                                            // keeps it for the next step. For steps 5.0 then 5.1
                                            // reading 5.02 then 5.11, the first call gets -1 for
                                            // both previous values, and the second gets 5.11,
                                            // 5.11, 5.02, 5.1 and 5.0.
                                            pvarMin = voltMeasured;
                                            m_qC4_IOP_Helper.MonotonictyCheck(voltMeasured, pvarMin, prevVbuspps,  volt,  prevVolt,  objMonoPDResult);
                                            prevVbuspps = pvarMin;
                                        }
                                        else
                                        {
                                            // An out-of-range reading skips the monotonicity check
                                            // and leaves prevVbuspps unchanged, so the next check
                                            // compares with the last in-range reading while
                                            // prevVolt still moves on.
                                            objMonoPDResult.UpdateTestResult(TestResult.Fail);
                                        }
                                        objMonoPDResult.UpdateTestDesc("Requested Voltage: " + volt + "V - Observed Voltage: " + voltMeasured.ToString("#0.###V") + " ; Limit: " + varMin.ToString("#0.###") + "V ~ " + varMax.ToString("#0.###V"), -1, false);
                                        objMonoPDResult.MapPacketDetails(objReqSent, objMonoPDResult, null);
                                    }
                                    else
                                    {
                                        objMonoPDResult.UpdateTestResult(TestResult.Incomplete);
                                        objMonoPDResult.UpdateTestDesc("Request message inititated by Tester missing. Please re-run the test", -1, false);
                                        // The lookup's error text goes to the debug log, while the
                                        // sub-result gets only the fixed message.
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Request Message Error :: IOP-->>02 ::" + retStatus_ReqMsg.GetError());
                                    }

                                    #endregion

                                    objPDResult.AddTest(objMonoPDResult);
                                    // prevVolt advances after every step, whatever its outcome.
                                    prevVolt = volt;

                                }
                                

                                ObjCommonConfi.WaitFor(1000);
                                // The APDO result is added to the case only after all of its steps
                                // have run.
                                ObjTestCaseDetails.TestResultObject.AddTest(objPDResult);
                            }

                        }
                        if (!testCasePDO)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("DUT does not advertise any PPS APDO's in its source capability.", -1, false);
                        }
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("DUT does not advertise any PPS APDO's in its source capability.", -1, false);
                    }

                    // Reset after the loop: the load is turned off, both ports go back to position
                    // 1 with 3.0 current, and then packets are read.
                    ObjCommonConfi.objTester.ConfigEload(1, 0.0, false, 0, false, 100, VCONNLoading.VCONN_Current_A_0_No_Change);
                    ObjCommonConfi.WaitFor(1000);
                    ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.REQUESTPORT_1, 1, 3.0, 3.0);
                    ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.REQUESTPORT_2, 1, 3.0, 3.0);
                    PpsHelper.Read_All_Packets_Dynamic_Delay();


                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported through ObjQC4 under Validate, and the result object is
                // still returned after the final wait.
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.Validate);
            }
            
            ObjCommonConfi.WaitFor(1000);
            return ObjTestCaseDetails.TestResultObject;
         
        }
    }
}
