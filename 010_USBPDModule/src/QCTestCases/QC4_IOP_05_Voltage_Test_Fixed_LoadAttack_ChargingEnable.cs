/*
 * Checks fixed-supply PDOs under a load release followed by a load attack. For each FixedSupply
 * entry in the shared source PDO list, it requests that PDO with the load off and confirms the
 * request sequence. It then sets the load to zero and later to a raised current, waiting 3500
 * after each change. Voltage_Attack_Release_Test writes both outcomes into one result per PDO. An
 * assertion count is taken before each load change so each check gets its own starting count. The
 * end of Validate and the exception path both remove the load and request object position 1.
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
    /// Test case whose Configure only reports success; all hardware steps run in Validate.
    /// </summary>
    class QC4_IOP_05_Voltage_Test_Fixed_LoadAttack_ChargingEnable : TestCase
    {
        QC_PPS_Helper PpsHelper = null;
        Rev3Helper objHelper = null;
        QC4_0_Factory ObjQC4 = null;
        QC4_IOP_Helper m_qC4_IOP_Helper = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objTestCaseDetails">Test case ID</param>
        /// <param name="objCommonConfi">Test configurations</param>
        public QC4_IOP_05_Voltage_Test_Fixed_LoadAttack_ChargingEnable(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi) : base(objTestCaseDetails, objCommonConfi)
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
                // If the VIF element check fails, nothing is requested or loaded, and the method
                // returns after the final wait.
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
                        double dAttackrCurrent = 0, dCurrVal = 0;
                        ReturnStatus objRetStats;

                        // SrcPDOList is static on QC4_IOP_Helper, and an empty list sets the case
                        // to Fail. With a non-empty list that has no FixedSupply entry, no PDO
                        // result is added.
                        List<PsTestSelection> piTestSelcetion = QC4_IOP_Helper.SrcPDOList;
                        if (piTestSelcetion.Count > 0)
                        {
                            PDTestResult objTestResult = null;
                            for (int j = 0; j < piTestSelcetion.Count; j++)
                            {
                                // Only FixedSupply entries are tested; PPS and other entries are
                                // passed over.
                                if (piTestSelcetion[j].supplytype == PowerSupplyType.FixedSupply)
                                {
                                    FWAppObj.FWHost.UpdateStatusDelegate.Invoke(new StatusObject("Running test on PDO#" + (j + 1).ToString(), 0));
                                    List<double> pintVoltageList = new List<double>();
                                    objTestResult = new PDTestResult(ObjTestCaseDetails.DisplayName + "_" + piTestSelcetion[j].supplytype.DeclaredName() + "_" + (j + 1).ToString(), (j + 1));
                                    double dblVoltage = piTestSelcetion[j].Voltage;
                                    double idblCurrent = piTestSelcetion[j].Current;
                                    // The attack current is the PDO current multiplied by
                                    // QC4_IOP_LOAD_CURRENT_OFFSET.
                                    dAttackrCurrent = piTestSelcetion[j].Current * QC4_IOP_Helper.QC4_IOP_LOAD_CURRENT_OFFSET;
                                    int iPDOIndex = piTestSelcetion[j].PsIndex + 1;

                                    // j == 0 means the first list entry, not the first fixed
                                    // entry. If the list starts with another supply type, this
                                    // extra request is skipped.
                                    if (j == 0)
                                    {
                                        // Serial movement from first to last PDO is very important to get the RDOs match with source start of message
                                        ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.Request_Data_Object_Position, (uint)iPDOIndex, idblCurrent, idblCurrent);
                                        ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.Request_Data_Object_New_Position, (uint)iPDOIndex, idblCurrent, idblCurrent);
                                        PpsHelper.Read_All_Packets_Dynamic_Delay(500, 6);
                                    }
                                    // The load is switched off before every request, so each PDO
                                    // is requested unloaded.
                                    ObjCommonConfi.objTester.ConfigEload(1, 0, false);
                                    // The CC-line count is taken before the request, so the lookup
                                    // receives the count that preceded it.
                                    int iPrevCCMsgsCount = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                                    ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.Request_Data_Object_Position, (uint)iPDOIndex, idblCurrent, idblCurrent);
                                    ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.Request_Data_Object_New_Position, (uint)iPDOIndex, idblCurrent, idblCurrent);
                                    m_qC4_IOP_Helper.WaitForREQMessageCapture();

                                    PDMessage objReqCapure = null;
                                    PDMessage objReqAcptCapure = null;
                                    PDMessage objPsRDYCapture = null;
                                    // A voltage of 0 is passed because a fixed PDO request carries
                                    // no requested voltage.
                                    objRetStats = PpsHelper.GetRequestPacketSequence(piTestSelcetion[j].PsIndex + 1, idblCurrent, 0, out objReqCapure, out objReqAcptCapure, out objPsRDYCapture, 0, iPrevCCMsgsCount, 1);
                                    if (objRetStats.Status)
                                    {
                                        int iPrevAssMsgsCount = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count;
                                        // The release step is measured first, with the load at 0
                                        // and a 3500 wait before the check.
                                        int iResFound = ObjCommonConfi.objTester.ConfigEload(1, 0);
                                        ObjCommonConfi.WaitFor(3500); //measurement period after transition
                                        m_qC4_IOP_Helper.Voltage_Attack_Release_Test(iResFound, 0, dblVoltage, objTestResult, QC4_IOPAttackRelease.Release, iPrevAssMsgsCount);
                                        // The count is taken again so that the attack check
                                        // receives the count from just before the attack load
                                        // change.
                                        iPrevAssMsgsCount = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count;
                                        int iResNew = ObjCommonConfi.objTester.ConfigEload(1, dAttackrCurrent);
                                        ObjCommonConfi.WaitFor(3500);
                                        // The attack check gets the raised current and the same
                                        // PDO voltage, and writes into the same per-PDO result.
                                        m_qC4_IOP_Helper.Voltage_Attack_Release_Test(iResNew, dAttackrCurrent, dblVoltage, objTestResult, QC4_IOPAttackRelease.Attack, iPrevAssMsgsCount);
                                    }
                                    else
                                    {
                                        // On a sequence error, the PDO is failed, no load steps
                                        // run, and the load is turned off.
                                        objTestResult.UpdateTestResult(TestResult.Fail);
                                        objTestResult.UpdateTestDesc("Request message sequence error. Verify protocol capture", -1, false);
                                        ObjCommonConfi.objTester.ConfigEload(1, 0, false);
                                    }
                                    // The PDO result is added whether the sequence was found or
                                    // not.
                                    ObjTestCaseDetails.TestResultObject.AddTest(objTestResult);
                                }
                            }
                        }
                        else
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("DUT does not advertise any PPS APDO's in its source capability.", -1, false);
                        }
                        // Final reset: the load is turned off, and position 1 is requested with 3,
                        // 3, then packets are read.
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
                // After logging, the exception path repeats the same load-off and position-1
                // requests as the normal end.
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
