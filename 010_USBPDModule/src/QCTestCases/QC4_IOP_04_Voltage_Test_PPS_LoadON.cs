/*
 * Runs a PPS voltage-stepping check while the load set through ConfigEload draws current. For each
 * programmable entry in the shared source PDO list, it requests the clamped minimum voltage, sets
 * the load and runs a cable compensation check. It then requests each voltage from a helper-built
 * list, averages a captured channel after each power-ready message, and scores that value against
 * limits for the requested voltage. Per-PDO constant-power state lives in the static
 * QC4_IOP_Helper.m_EnConstMode, which is reset before each PDO and read by both the current
 * calculation and the step loop. Both the normal path and the exception path end by removing the
 * load and requesting object position 1.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using TestCaseHelper;

namespace USB_PDModule.QCTestCases
{
    /// <summary>
    /// Test case whose Configure only reports success; the whole measurement sequence runs in
    /// Validate.
    /// </summary>
    class QC4_IOP_04_Voltage_Test_PPS_LoadON : TestCase
    {
        QC_PPS_Helper PpsHelper = null;
        Rev3Helper objHelper = null;
        QC4_0_Factory ObjQC4 = null;
        QC4_IOP_Helper m_qC4_IOP_Helper = null;
        /// <summary>
        /// When false, m_EnConstMode is forced to 0 for each PDO, which skips the per-step load
        /// change and passes 0 into GetMaxSupporedCurrent_FromSourcePDP.
        /// </summary>
        bool m_IsCPMode = true;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objTestCaseDetails">Test case ID</param>
        /// <param name="objCommonConfi">Test configurations</param>
        public QC4_IOP_04_Voltage_Test_PPS_LoadON(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi) : base(objTestCaseDetails, objCommonConfi)
        {
            PpsHelper = new QC_PPS_Helper();
            objHelper = new Rev3Helper();
            // In this class ObjQC4 is used only to report exceptions through ExceptionHandle.
            ObjQC4 = new QC4_0_Factory(this.ObjCommonConfi);
            m_qC4_IOP_Helper = new QC4_IOP_Helper(ObjCommonConfi);
        }
        /// <summary>
        /// Configure the DUT for the test
        /// </summary>
        /// <returns>Configure result pass or fail</returns>
        public override bool Configure()
        {
            bool bResult = true;
            try
            {
                // The try body only assigns true, so Configure returns true.
                bResult = true;
            }
            catch (Exception ex)
            {
                bResult = false;
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.Configure);
            }
            return bResult;
        }

        /// <summary>
        /// Execute the test case
        /// </summary>
        /// <returns>Test case result object</returns>
        public override PDTestResult Validate()
        {
            try
            {
                VIFElementClass objVIFMaxVoltageClass = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.MAX_VOLTAGE_VAL); // updating result in function
                // If the VIF element check fails, Validate skips to the final 1000 wait and
                // returns the result object without further changes here.
                if (ModuleHelper.TryGetVIFElementStatus_New(objVIFMaxVoltageClass, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.MAX_VOLTAGE_VAL))
                {
                    double ulnMaxSupplyVoltage = objVIFMaxVoltageClass.SpecVal;
                    // The scaled value is only tested for being positive: 0 or a negative value
                    // gives Incomplete, and it is not used anywhere else in the test.
                    ulnMaxSupplyVoltage = ulnMaxSupplyVoltage / 1000;
                    if (ulnMaxSupplyVoltage <= 0)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Vendor info file was incorrect or not loaded", -1, false);
                    }
                    else
                    {
                        PDTestResult objTestResult = null;
                        ReturnStatus objRetStats = null;
                        // SrcPDOList is read through the type, so it is static state shared with
                        // other cases. An empty list ends in Fail, and a list with no PPS entries
                        // ends in NotApplicable.
                        List<PsTestSelection> piTestSelcetion = QC4_IOP_Helper.SrcPDOList;
                        if (piTestSelcetion.Count > 0)
                        {
                            PDTestResult objPPSPDOResult = null;
                            bool bPPSFound = false;

                            for (int j = 0; j < piTestSelcetion.Count; j++)
                            {
                                // Only ProgrammableSupply entries are tested. Other supply types
                                // are skipped and add no result.
                                if (piTestSelcetion[j].supplytype == PowerSupplyType.ProgrammableSupply)
                                {
                                    bPPSFound = true;
                                    FWAppObj.FWHost.UpdateStatusDelegate.Invoke(new StatusObject("Running test on PDO#" + (j + 1).ToString(), 0));
                                    List<double> pintVoltageList = new List<double>();
                                    // The PDO result name joins the display name, the supply type
                                    // name and the one-based list position, so entry j = 2 gets
                                    // the suffix "_3" and index 3.
                                    objPPSPDOResult = new PDTestResult(ObjTestCaseDetails.DisplayName + "_" + piTestSelcetion[j].supplytype.DeclaredName() + "_" + (j + 1).ToString(), (j + 1));
                                    double idblCurrent = piTestSelcetion[j].Current;
                                    double dblVoltage = piTestSelcetion[j].Voltage;
                                    double dblMinVoltage = ModuleHelper.ValidateMinVoltage_BasedOnFRAM(piTestSelcetion[j].MinVoltage);                              
                                    // Whatever ValidateMinVoltage_BasedOnFRAM returns is raised to
                                    // at least 5. An APDO minimum of 3.3 is therefore requested as
                                    // 5.
                                    if (dblMinVoltage < 5) dblMinVoltage = 5;
                                    // PsIndex plus one is the object position passed to both
                                    // request registers and to the sequence lookup.
                                    int iPDOIndex = piTestSelcetion[j].PsIndex + 1;
                                    // The PDO is first requested at the clamped minimum voltage,
                                    // before any load is applied. Position and New_Position get
                                    // identical values.
                                    ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.Request_Data_Object_Position, (uint)iPDOIndex, dblMinVoltage, idblCurrent);
                                    ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.Request_Data_Object_New_Position, (uint)iPDOIndex, dblMinVoltage, idblCurrent);
                                    PpsHelper.Read_All_Packets_Dynamic_Delay(20, 6);
                                    // VoltageList fills pintVoltageList from the APDO voltage,
                                    // with 200 as its last argument. An empty list makes
                                    // pintVoltageList[0] throw, which lands in the outer catch and
                                    // its cleanup.
                                    m_qC4_IOP_Helper.VoltageList(piTestSelcetion[j].Voltage, ref pintVoltageList, 200);
                                    // The cap is the first list voltage times the APDO current.
                                    // For example, 3.3 V × 3 A = 9.9, which is below 15, so
                                    // m_EnConstMode becomes 9.9. With 5 V × 3 A = 15 it is not
                                    // below 15, so it stays 15.
                                    double dblActualPower = pintVoltageList[0] * idblCurrent;
                                    QC4_IOP_Helper.m_EnConstMode = 15;
                                    if (dblActualPower < QC4_IOP_Helper.m_EnConstMode) QC4_IOP_Helper.m_EnConstMode = dblActualPower;
                                    if (!m_IsCPMode) QC4_IOP_Helper.m_EnConstMode = 0;
                                    // The starting load current uses the APDO voltage rather than
                                    // a step voltage, together with the source PDP, the
                                    // power-limited flag and the cap.
                                    double dblCurrentValToBeSet = m_qC4_IOP_Helper.GetMaxSupporedCurrent_FromSourcePDP(idblCurrent, dblVoltage, m_qC4_IOP_Helper.m_SrcPDP, piTestSelcetion[j].m_PPS_PowerLimited, QC4_IOP_Helper.m_EnConstMode);

                                    // Start of Enabling Cable Resitance                             
                                    int iPrevAssMsgsCount = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count;
                                    // The assertion count is taken before the load change, so
                                    // CableCompensationCheck receives the count that came before
                                    // it. ConfigEload's return value is passed through as the
                                    // first argument.
                                    int iResFoundAt = ObjCommonConfi.objTester.ConfigEload(1, dblCurrentValToBeSet);
                                    m_qC4_IOP_Helper.WaitForREQMessageCapture();
                                    PDTestResult objCableCheckResult = new PDTestResult("Cable Compensation Check", "");
                                    // The check is given the clamped minimum voltage because that
                                    // is the voltage currently requested.
                                    m_qC4_IOP_Helper.CableCompensationCheck(iResFoundAt, dblCurrentValToBeSet, dblMinVoltage, objCableCheckResult, false, iPrevAssMsgsCount);
                                    // End of Enabling Cable Resitance

                                    double dblMaxVoltageLimit = -1, dblMinVoltageLimit = -1, observedVoltage = -1, prevVoltage = -1;

                                    // prevVoltage starts at -1, so the first passing step has no
                                    // earlier value for MonotonictyCheck.
                                    foreach (double dVoltage in pintVoltageList)
                                    {
                                        objTestResult = new PDTestResult("APDO Voltage change request " + dVoltage.ToString("#0.###") + " V @ " + idblCurrent.ToString("#0.###") + " A", string.Empty);

                                        // With a positive cap, the load is reset before each
                                        // request to the current computed for that step voltage,
                                        // followed by a 500 wait.
                                        if (QC4_IOP_Helper.m_EnConstMode > 0)
                                        {
                                            double dblCurr = m_qC4_IOP_Helper.GetMaxSupporedCurrent_FromSourcePDP(idblCurrent, dVoltage, m_qC4_IOP_Helper.m_SrcPDP, piTestSelcetion[j].m_PPS_PowerLimited, QC4_IOP_Helper.m_EnConstMode);
                                            int iResFound = ObjCommonConfi.objTester.ConfigEload(1, dblCurr);
                                            ObjCommonConfi.WaitFor(500);                                        
                                        }

                                        // The CC-line count is taken before the request is sent,
                                        // so the sequence lookup receives the count that preceded
                                        // this request.
                                        int iPrevCCMsgsCount = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                                        ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.Request_Data_Object_Position, (uint)iPDOIndex, dVoltage, idblCurrent);
                                        ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.Request_Data_Object_New_Position, (uint)iPDOIndex, dVoltage, idblCurrent);
                                        m_qC4_IOP_Helper.WaitForREQMessageCapture();
                                        PpsHelper.Read_All_Packets_Dynamic_Delay(20, 6);
                                        PDMessage objReqCapure = null;
                                        PDMessage objReqAcptCapure = null;
                                        PDMessage objPsRDYCapture = null;
                                        // The lookup uses the same object position, the APDO
                                        // current and the step voltage that were just requested.
                                        objRetStats = PpsHelper.GetRequestPacketSequence(piTestSelcetion[j].PsIndex + 1, idblCurrent, dVoltage, out objReqCapure, out objReqAcptCapure, out objPsRDYCapture, 0, iPrevCCMsgsCount, 1);
                                        if (objRetStats.Status)
                                        {
                                            // Channel 3 is averaged starting 0.15 after the
                                            // power-ready message start, over a 0.3 window, in the
                                            // time units of dStartTime.
                                            double observedvoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, objPsRDYCapture.dStartTime + 0.15, 0.3, true);
                                            double dblMinLimit = 0;
                                            double dblMaxLimit = 0;
                                            m_qC4_IOP_Helper.GetVbusVoltageLimit_QC4_IOP_PPS(dVoltage, out dblMinLimit, out dblMaxLimit);
                                            // Both limits come from
                                            // GetVbusVoltageLimit_QC4_IOP_PPS for the requested
                                            // voltage, and the range is inclusive at both ends.
                                            if (observedvoltage >= dblMinLimit && observedvoltage <= dblMaxLimit)
                                            {
                                                objTestResult.UpdateTestResult(TestResult.Pass);
                                                observedVoltage = observedvoltage;
                                                m_qC4_IOP_Helper.MonotonictyCheck(observedvoltage, observedVoltage, prevVoltage, dblMinVoltageLimit, dblMaxVoltageLimit, objTestResult);
                                                // prevVoltage advances only on passing steps, so a
                                                // failed step is left out of later monotonicity
                                                // comparisons.
                                                prevVoltage = observedVoltage;
                                            }
                                            else
                                            {
                                                objTestResult.UpdateTestResult(TestResult.Fail);
                                            }
                                            // The description is written for both pass and fail,
                                            // so out-of-range readings still show the observed
                                            // value and the limits.
                                            objTestResult.UpdateTestDesc("Requested Volatge: " + dVoltage.ToString() + "V - Observed Voltage: " + observedvoltage.ToString("#0.###V") + " ; Limit: " + dblMinLimit.ToString("#0.###") + "V ~ " + dblMaxLimit.ToString("#0.###V"), -1, false);
                                            objTestResult.MapPacketDetails(objReqCapure, objTestResult);
                                        }
                                        else
                                        {
                                            // A missing request sequence marks only this step
                                            // Incomplete, and the loop moves on to the next
                                            // voltage.
                                            objTestResult.UpdateTestResult(TestResult.Incomplete);
                                            objTestResult.UpdateTestDesc("Request message inititated by Tester missing. Please re-run the test", -1, false);
                                        }
                                        // Every step result is added to the PDO result, whatever
                                        // its outcome.
                                        objPPSPDOResult.AddTest(objTestResult);
                                        dblMaxVoltageLimit = dblMinVoltageLimit;
                                    }

                                    //Remove Load
                                    ObjCommonConfi.objTester.ConfigEload(1, 0);
                                    // The load is removed and the code waits 1000 after each PPS
                                    // PDO, so the next PDO's minimum-voltage request starts
                                    // unloaded.
                                    ObjCommonConfi.WaitFor(1000);
                                    ObjTestCaseDetails.TestResultObject.AddTest(objPPSPDOResult);
                                }

                            }
                            if (!bPPSFound)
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
                        // Final reset: the load is turned off with the false flag, and position 1
                        // is requested with 3, 3 through the non-PPS RequestPacketSetting.
                        ObjCommonConfi.objTester.ConfigEload(1, 0, false);
                        ObjCommonConfi.WaitFor(1000);
                        ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.Request_Data_Object_Position, 1, 3, 3);
                        ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.Request_Data_Object_New_Position, 1, 3, 3);
                        ObjCommonConfi.WaitFor(1000);
                    }
                }
            }
            catch (Exception ex)
            {
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails);
                // Cleanup has its own try, so a failure during cleanup is also reported through
                // ExceptionHandle instead of leaving Validate.
                try
                {
                    ObjCommonConfi.objTester.ConfigEload(1, 0, false);
                    ObjCommonConfi.WaitFor(1000);
                    ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.Request_Data_Object_Position, 1, 3, 3);
                    ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.Request_Data_Object_New_Position, 1, 3, 3);
                }
                catch (Exception exCleanup)
                {
                    ObjQC4.ExceptionHandle(exCleanup.Message, ObjTestCaseDetails);
                }
            }
            // Every path waits 1000 and then returns the case's shared result object.
            ObjCommonConfi.WaitFor(1000);
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
