/*
 * Runs a release-then-attack load check at each PPS voltage step. For each entry that is both
 * ProgrammableSupply and ProgrammablePowerSupply, it builds a voltage list and requests each
 * voltage in turn. After each confirmed request it measures with the load at 0, then at a current
 * computed for that step from the source PDP and the constant-power cap. The cap is kept in the
 * static QC4_IOP_Helper.m_EnConstMode, which is reset for each PDO. Step results collect in one
 * result per PDO. The end of Validate and the exception path both remove the load and request
 * object position 1.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Windows;
using TestCaseHelper;

namespace USB_PDModule.QCTestCases
{
    /// <summary>
    /// Test case whose Configure only reports success; Validate holds the whole sequence.
    /// </summary>
    class QC4_IOP_06_Voltage_Test_PPS_LoadAttack_ChargingEnable : TestCase
    {
        QC_PPS_Helper PpsHelper = null;
        Rev3Helper objHelper = null;
        QC4_0_Factory ObjQC4 = null;
        QC4_IOP_Helper m_qC4_IOP_Helper = null;
        /// <summary>
        /// When false, m_EnConstMode is forced to 0 before each PDO's steps, and that 0 is passed
        /// into the per-step current calculation.
        /// </summary>
        bool m_IsCPMode = true;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objTestCaseDetails">Test case ID</param>
        /// <param name="objCommonConfi">Test configurations</param>
        public QC4_IOP_06_Voltage_Test_PPS_LoadAttack_ChargingEnable(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi) : base(objTestCaseDetails, objCommonConfi)
        {
            PpsHelper = new QC_PPS_Helper();
            objHelper = new Rev3Helper();
            ObjQC4 = new QC4_0_Factory(this.ObjCommonConfi);
            m_qC4_IOP_Helper = new QC4_IOP_Helper(objCommonConfi);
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
                // If the VIF element check fails, Validate does nothing further and returns after
                // the final wait.
                if (ModuleHelper.TryGetVIFElementStatus_New(objVIFMaxVoltageClass, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.MAX_VOLTAGE_VAL))
                {
                    double ulnMaxSupplyVoltage = objVIFMaxVoltageClass.SpecVal;
                    // The scaled value is only tested for being positive, and 0 or below gives
                    // Incomplete.
                    ulnMaxSupplyVoltage = ulnMaxSupplyVoltage / 1000;
                    if (ulnMaxSupplyVoltage <= 0)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Vendor info file was incorrect or not loaded", -1, false);
                    }
                    else
                    {
                        ReturnStatus objRetStats = null;
                        // SrcPDOList is static on QC4_IOP_Helper. An empty list gives Fail, and a
                        // list with no matching PPS entry gives NotApplicable.
                        List<PsTestSelection> piTestSelcetion = QC4_IOP_Helper.SrcPDOList;
                        if (piTestSelcetion.Count > 0)
                        {
                            PDTestResult objPPSPDOResult = null;
                            bool bPPSFound = false;
                            for (int j = 0; j < piTestSelcetion.Count; j++)
                            {
                                // The load is cleared with a 2000 wait at the start of every list
                                // entry, including entries that are then skipped.
                                ObjCommonConfi.objTester.ConfigEload(1, 0);
                                ObjCommonConfi.WaitFor(2000);
                                // Both conditions must hold, so a ProgrammableSupply entry with
                                // any other ppsSupplytype is skipped without a result.
                                if (piTestSelcetion[j].supplytype == PowerSupplyType.ProgrammableSupply && piTestSelcetion[j].ppsSupplytype == ProgrammablePowerSupplyType.ProgrammablePowerSupply)
                                {
                                    // Start PPS Test                                
                                    bPPSFound = true;
                                    FWAppObj.FWHost.UpdateStatusDelegate.Invoke(new StatusObject("Running test on PDO#" + (j + 1).ToString(), 0));
                                    List<double> pintVoltageList = new List<double>();
                                    objPPSPDOResult = new PDTestResult(ObjTestCaseDetails.DisplayName + "_" + piTestSelcetion[j].supplytype.DeclaredName() + "_" + (j + 1).ToString(), (j + 1));
                                    int iPDOIndex = piTestSelcetion[j].PsIndex + 1;
                                    double idblCurrent = piTestSelcetion[j].Current;
                                    double dAttackrCurrent = piTestSelcetion[j].Current * QC4_IOP_Helper.QC4_IOP_LOAD_CURRENT_OFFSET;
                                    double dblVoltage = piTestSelcetion[j].Voltage;
                                    double dblMinVoltage = ModuleHelper.ValidateMinVoltage_BasedOnFRAM(piTestSelcetion[j].MinVoltage);                                
                                    // The value returned by ValidateMinVoltage_BasedOnFRAM is
                                    // raised to at least 5, so a 3.3 minimum is requested as 5.
                                    if (dblMinVoltage < 5) dblMinVoltage = 5;
                                    // Only the first list entry (j == 0) gets this minimum-voltage
                                    // request, and only if it is a matching PPS entry.
                                    if (j == 0)
                                    {
                                        ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.Request_Data_Object_Position, (uint)iPDOIndex, dblMinVoltage, idblCurrent);
                                        ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.Request_Data_Object_New_Position, (uint)iPDOIndex, dblMinVoltage, idblCurrent);
                                        m_qC4_IOP_Helper.WaitForREQMessageCapture();
                                    }
                                    // VoltageList fills the step list with 200 as its last
                                    // argument. An empty list makes pintVoltageList[0] throw into
                                    // the outer catch.
                                    m_qC4_IOP_Helper.VoltageList(piTestSelcetion[j].Voltage, ref pintVoltageList, 200);
                                    PDTestResult objTestResult = null;
                                    // The cap is the first step voltage times the APDO current.
                                    // For example, 3.3 V × 3 A = 9.9 replaces 15, while 5 V × 3 A
                                    // = 15 keeps 15.
                                    double dblActualPower = pintVoltageList[0] * idblCurrent;
                                    QC4_IOP_Helper.m_EnConstMode = 15;
                                    if (dblActualPower < QC4_IOP_Helper.m_EnConstMode) QC4_IOP_Helper.m_EnConstMode = dblActualPower;
                                    if (!m_IsCPMode) QC4_IOP_Helper.m_EnConstMode = 0;                               
                                    foreach (double dVoltage in pintVoltageList)
                                    {
                                        objTestResult = new PDTestResult("APDO Voltage change request " + dVoltage.ToString("#0.###") + " V @ " + idblCurrent.ToString("#0.###") + " A", string.Empty);
                                        // The attack current is computed from this step's voltage,
                                        // so it changes as the voltage steps change.
                                        double dblCurrentValToBeSet = m_qC4_IOP_Helper.GetMaxSupporedCurrent_FromSourcePDP(idblCurrent, dVoltage, m_qC4_IOP_Helper.m_SrcPDP, piTestSelcetion[j].m_PPS_PowerLimited, QC4_IOP_Helper.m_EnConstMode);
                                        // The CC-line count is taken before the request, so the
                                        // lookup receives the count that preceded it.
                                        int iPrevCCMsgsCount = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                                        ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.Request_Data_Object_Position, (uint)iPDOIndex, dVoltage, idblCurrent);
                                        ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.Request_Data_Object_New_Position, (uint)iPDOIndex, dVoltage, idblCurrent);
                                        // Serial movement from first to last PDO is very important to get the RDOs match with source start of message
                                        m_qC4_IOP_Helper.WaitForREQMessageCapture();
                                        m_qC4_IOP_Helper.WaitForREQMessageCapture();
                                        PDMessage objReqCapure = null;
                                        PDMessage objReqAcptCapure = null;
                                        PDMessage objPsRDYCapture = null;
                                        // The lookup is given the object position and APDO current
                                        // with a voltage of 0, not the step voltage.
                                        objRetStats = PpsHelper.GetRequestPacketSequence(piTestSelcetion[j].PsIndex + 1, idblCurrent, 0, out objReqCapure, out objReqAcptCapure, out objPsRDYCapture, 0, iPrevCCMsgsCount, 1);
                                        if (objRetStats.Status)
                                        {
                                            // Release is evaluated before the attack is applied.
                                            // Separate assertion snapshots keep the release and
                                            // attack messages apart.
                                            int iPrevAssMsgsCount = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count;
                                            // The load is set to 0 for the release check, followed
                                            // by two 500 waits that total 1000 before measuring.
                                            int iResFound = ObjCommonConfi.objTester.ConfigEload(1, 0);
                                            // measurement period after transition
                                            ObjCommonConfi.WaitFor(500);
                                            ObjCommonConfi.WaitFor(500); //extra time give it time to settle 
                                            // Only the release call passes the extra true
                                            // argument.
                                            m_qC4_IOP_Helper.Voltage_Attack_Release_Test(iResFound, 0, dVoltage, objTestResult, QC4_IOPAttackRelease.Release, iPrevAssMsgsCount, true);
                                            int iPrevAssMsgsCount1 = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count;
                                            // The attack load uses the per-step current from
                                            // GetMaxSupporedCurrent_FromSourcePDP, again followed
                                            // by 1000 of waits.
                                            int iResNew = ObjCommonConfi.objTester.ConfigEload(1, dblCurrentValToBeSet);
                                            // measurement period after transition
                                            ObjCommonConfi.WaitFor(500);
                                            ObjCommonConfi.WaitFor(500); //extra time give it time to settle 
                                            
                                            
                                            m_qC4_IOP_Helper.Voltage_Attack_Release_Test(iResNew, dblCurrentValToBeSet, dVoltage, objTestResult, QC4_IOPAttackRelease.Attack, iPrevAssMsgsCount1);
                                            // A step result is added only when the request
                                            // sequence was found.
                                            objPPSPDOResult.AddTest(objTestResult);                                        
                                        }
                                        else
                                        {
                                            // On a sequence error, the whole PDO result is marked
                                            // Fail and this step's result is not added. The loop
                                            // then continues with the next voltage.
                                            objPPSPDOResult.UpdateTestResult(TestResult.Fail);
                                            objPPSPDOResult.UpdateTestDesc("Request message sequence error. Verify protocol capture", -1, false);
                                        }
                                    }
                                    // The PDO result is added once, after all of its voltage
                                    // steps.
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
                        // Final reset: the load is turned off, position 1 is requested with 3, 3,
                        // and packets are read.
                        ObjCommonConfi.objTester.ConfigEload(1, 0, false);
                        ObjCommonConfi.WaitFor(1000);
                        ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.Request_Data_Object_Position, 1, 3, 3);
                        ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.Request_Data_Object_New_Position, 1, 3, 3);
                        // Serial movement from first to last PDO is very important to get the RDOs match with source start of message
                        PpsHelper.Read_All_Packets_Dynamic_Delay(500, 6);
                    }
                }
            }
            catch (Exception ex)
            {
                // After logging, the exception path turns off the load and requests position 1, as
                // the normal end does.
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails);
                ObjCommonConfi.objTester.ConfigEload(1, 0, false);
                ObjCommonConfi.WaitFor(1000);
                ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.Request_Data_Object_Position, 1, 3, 3);
                ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.Request_Data_Object_New_Position, 1, 3, 3);
            }
            // Both paths wait 1000 and return the shared result object.
            ObjCommonConfi.WaitFor(1000);
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
