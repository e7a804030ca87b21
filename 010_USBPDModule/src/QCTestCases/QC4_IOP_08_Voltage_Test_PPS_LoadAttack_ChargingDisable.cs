/*
 * Runs the load-attack check across a sweep of voltages for each PPS entry of the SPS kind that
 * the source advertises. It first requires a positive FRAM timeout value. Each matching entry in
 * QC4_IOP_Helper.SrcPDOList then gets a voltage list from QC4_IOP_Helper.VoltageList. For each
 * voltage, a PPS request is set on both tester ports and the request sequence is checked. An
 * electronic load sized by GetMaxSupporedCurrent_FromSourcePDP is then applied and released while
 * the helper judges the voltage. Results nest three deep: the test case, one per entry, and one
 * per voltage. Afterwards, or on an exception, the load goes to 0 A and both ports return to
 * requesting position 1 with 3, 3.
 */
using System;
using AppFrameWork;
using TestCaseHelper;
using USB_PDModule;
using BeltaRex;

using System.Collections.Generic;
using SelvaDex;



namespace USB_PDModule.QCTestCases
{

    class QC4_IOP_08_Voltage_Test_PPS_LoadAttack_ChargingDisable : TestCase
    {
        QC_PPS_Helper PpsHelper = null;
        Rev3Helper objHelper = null;
        QC4_0_Factory ObjQC4 = null;
        QC4_IOP_Helper m_qC4_IOP_Helper = null;
        /// <summary>
        /// This field is only read below. While it is false, the constant-power value passed to
        /// GetMaxSupporedCurrent_FromSourcePDP is 0.
        /// </summary>
        bool m_IsCPMode = false;

        public QC4_IOP_08_Voltage_Test_PPS_LoadAttack_ChargingDisable(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            PpsHelper = new QC_PPS_Helper();
            objHelper = new Rev3Helper();
            ObjQC4 = new QC4_0_Factory(ObjCommonConfi);
            m_qC4_IOP_Helper = new QC4_IOP_Helper(objCommonConfi);
        }


        public override bool Configure()
        {
            bool bRetVal = true;
            try
            {

                bRetVal = true;

            }
            catch (Exception ex)
            {
                bRetVal = false;
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.Configure);
            }
            return bRetVal;

        }

        public override PDTestResult Validate()
        {

            try
            {
                //Validate PPS timeout value from FRAM
                VIFElementClass objPPStimeoutElement = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.QC4_USBPD3_PPS_timeout_FRAM);
                bool PPStimeoutStatus = ModuleHelper.TryGetVIFElementStatus_New(objPPStimeoutElement, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.QC4_USBPD3_PPS_timeout_FRAM, true);

                if (PPStimeoutStatus)
                {
                    double dbPPS_timeout_ValInFRAM = objPPStimeoutElement.SpecVal;
                    // The spec value is divided by 1000 and only checked for being positive. For
                    // example, 5000 gives 5 and the sweep runs, while 0 or less marks the case
                    // Unavailable.
                    dbPPS_timeout_ValInFRAM = dbPPS_timeout_ValInFRAM / 1000;

                    if (dbPPS_timeout_ValInFRAM <= 0)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Unavailable);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Vendor info file was incorrect or not loaded", -1, false);
                    }
                    else
                    {
                        ReturnStatus objreturnStatus = null;

                        List<PsTestSelection> objSrcPDO = QC4_IOP_Helper.SrcPDOList;
                        // An empty list fails the case outright. A non-empty list with no matching
                        // entry is handled after the loop instead.
                        if (objSrcPDO.Count > 0)
                        {
                            PDTestResult PpsTestResult = null;

                            bool IsPPSFound = false;
                            for (int Sno_PDO = 0; Sno_PDO < objSrcPDO.Count; Sno_PDO++)
                            {
                                // Only PPS entries of the SPS kind are swept, and every other
                                // entry is skipped.
                                if (objSrcPDO[Sno_PDO].supplytype == PowerSupplyType.PPS && objSrcPDO[Sno_PDO].ppsSupplytype == ProgrammablePowerSupplyType.SPS)
                                {
                                    IsPPSFound = true;

                                    FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject("Running test on PDO#" + (Sno_PDO + 1).ToString()));

                                    List<double> PpsPpsRList = new List<double>();

                                    PpsTestResult = new PDTestResult(ObjTestCaseDetails.DisplayName + "_" + objSrcPDO[Sno_PDO].supplytype.DeclaredName() + "_" + (Sno_PDO + 1), Sno_PDO + 1);

                                    // PsIndex + 1 is the object position put into the PPS request,
                                    // so PsIndex 0 requests position 1.
                                    int RequestPdoPosition = objSrcPDO[Sno_PDO].PsIndex + 1;
                                    double RequestCurrent = objSrcPDO[Sno_PDO].Current;

                                    double RequestVoltage = objSrcPDO[Sno_PDO].Voltage;
                                    double MinVoltge = ModuleHelper.ValidateMinVoltage_BasedOnFRAM(objSrcPDO[Sno_PDO].MinVoltage);

                                    if (MinVoltge < 5)
                                    {
                                        MinVoltge = 5;
                                    }

                                    // VoltageList fills PpsPpsRList from the entry's voltage, with
                                    // 200 as its last argument. The first element feeds the power
                                    // cap below, so an empty list throws there and lands in the
                                    // catch, which reports the error and restores the tester.
                                    m_qC4_IOP_Helper.VoltageList(objSrcPDO[Sno_PDO].Voltage, ref PpsPpsRList, 200);

                                    PDTestResult TestResultRequestV = null;
                                    // For example, with PpsPpsRList[0] = 3.3 and 3 A, dbMaxPower
                                    // is 9.9, which is below 15, so m_EnConstMode becomes 9.9. At
                                    // 5 and 3 A, dbMaxPower is 15 and the value stays 15.
                                    // m_EnConstMode is a static field on QC4_IOP_Helper, so the
                                    // value is shared with every other user of that class.
                                    double dbMaxPower = (PpsPpsRList[0] * RequestCurrent);

                                    //for PPS if Max power is less than 15, then request max power
                                    QC4_IOP_Helper.m_EnConstMode = 15;
                                    if (dbMaxPower < QC4_IOP_Helper.m_EnConstMode)
                                        QC4_IOP_Helper.m_EnConstMode = dbMaxPower;

                                    // With m_IsCPMode false, this overrides the cap, so
                                    // m_EnConstMode is 0 for every voltage of this entry.
                                    if (m_IsCPMode == false)
                                        QC4_IOP_Helper.m_EnConstMode = 0;

                                    // Each voltage gets its own request and load cycle at the
                                    // entry's advertised current. The load current is recomputed
                                    // for each voltage because GetMaxSupporedCurrent_FromSourcePDP
                                    // takes RV, the helper's source PDP, the entry's power-limited
                                    // flag and m_EnConstMode.
                                    foreach (double RV in PpsPpsRList)
                                    {
                                        // The format #0.### keeps up to three decimals, so 3.3 at
                                        // 3 A is named APDO Voltage change request 3.3 V @ 3 A.
                                        TestResultRequestV = new PDTestResult("APDO Voltage change request " + RV.ToString("#0.###") + " V @ " + RequestCurrent.ToString("#0.###") + " A", "");

                                        #region Supported Current as per PPS Power limit and battery power
                                        //Calculate the supportes current for voltage entered 
                                        double EnConstLoadCurrent = m_qC4_IOP_Helper.GetMaxSupporedCurrent_FromSourcePDP(RequestCurrent, RV, m_qC4_IOP_Helper.m_SrcPDP, objSrcPDO[Sno_PDO].m_PPS_PowerLimited, QC4_IOP_Helper.m_EnConstMode);
                                        #endregion

                                        // This is the CC line message count before this voltage's
                                        // request. It is handed to GetRequestPacketSequence so
                                        // each voltage step is checked against the messages that
                                        // follow its own request.
                                        int start = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;

                                        #region PPS Src and Snk Request Packets
                                        // The PPS request carries the voltage RV and the entry's
                                        // current, and it is set identically on the source and
                                        // sink ports.
                                        ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.SRC_PORT, (UInt32)RequestPdoPosition, RV, RequestCurrent, false, false, Request_Cfg_Type.Critical, true, 1, false, false);
                                        ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.SNK_PORT, (UInt32)RequestPdoPosition, RV, RequestCurrent, false, false, Request_Cfg_Type.Critical, true, 1, false, false);

                                        #endregion

                                        // The packet read after each voltage request passes 20 as
                                        // its first argument, where the read after the loop passes
                                        // 500.
                                        PpsHelper.Read_All_Packets_Dynamic_Delay(20, 6, 1);

                                        #region Get Request packet message 

                                        PDMessage SourceCapMsg1 = null;
                                        PDMessage RequestMsg1 = null;
                                        PDMessage GoodCrc1 = null;
                                        // The sequence check receives the object position and
                                        // current but not RV. RV reaches only the attack and
                                        // release steps below.
                                        objreturnStatus = PpsHelper.GetRequestPacketSequence(objSrcPDO[Sno_PDO].PsIndex + 1, RequestCurrent, 0, out SourceCapMsg1, out RequestMsg1, out GoodCrc1, 0, start, 1);

                                        #endregion

                                        if (objreturnStatus.Status == true)
                                        {
                                            // The assertion counts are taken before the load is
                                            // applied and before it is released. Each count is
                                            // handed to the matching step, so both steps are
                                            // judged after a second of load and a second of
                                            // release.
                                            int SetStartMsg_count = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count;
                                            int data = ObjCommonConfi.objTester.ConfigEload(1, EnConstLoadCurrent, true, 0, false, 100, VCONNLoading.NO_LOAD, true);
                                            ObjCommonConfi.WaitFor(500);
                                            ObjCommonConfi.WaitFor(500);

                                            int SetStopMsg_count = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count;


                                            // The release sets the load to 0 A. Only the release
                                            // step below passes true as its final argument.
                                            int release = ObjCommonConfi.objTester.ConfigEload(1, 0, true, 0, false, 100, VCONNLoading.NO_LOAD, true);
                                            ObjCommonConfi.WaitFor(500);

                                            ObjCommonConfi.WaitFor(500);

                                            m_qC4_IOP_Helper.Voltage_Attack_Release_Test(data, EnConstLoadCurrent, RV, TestResultRequestV, QC4_IOPAttackRelease.Attack, SetStartMsg_count, false);
                                            m_qC4_IOP_Helper.Voltage_Attack_Release_Test(release, 0, RV, TestResultRequestV, QC4_IOPAttackRelease.Release, SetStopMsg_count, true);

                                            // A voltage's result is attached only when its
                                            // sequence check passes. On failure, the entry result
                                            // is marked Failed with a description, and the sweep
                                            // continues with the next voltage.
                                            PpsTestResult.AddTest(TestResultRequestV);
                                        }
                                        else
                                        {
                                            PpsTestResult.UpdateTestResult(TestResult.Failed);
                                            PpsTestResult.UpdateTestDesc("Request message sequence error. Verify protocol capture and confirm the failure", -1, false);
                                        }
                                    }

                                    // The entry's result is added to the test case once every
                                    // voltage in its list has been tried.
                                    ObjTestCaseDetails.TestResultObject.AddTest(PpsTestResult);
                                }
                            }
                            // The list held entries, but none was a PPS entry of the SPS kind, so
                            // the case is NotApplicable rather than Failed.
                            if (!IsPPSFound)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("DUT does not advertise any PPS APDO's in its source capability.", -1, false);
                            }
                        }
                        else
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Failed);
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("DUT does not advertise any PPS APDO's in its source capability.", -1, false);
                        }
                        // Restores the tester: the load goes to 0 A, both ports return to
                        // requesting object position 1 with 3, 3, and a packet read captures that
                        // contract.
                        ObjCommonConfi.objTester.ConfigEload(1, 0, false, 0, false, 100, VCONNLoading.NO_LOAD, true);
                        ObjCommonConfi.WaitFor(1000);
                        ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.SRC_PORT, 1, 3, 3, false, false, false, false, Request_Cfg_Type.Critical, true, false, false, false);
                        ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.SNK_PORT, 1, 3, 3, false, false, false, false, Request_Cfg_Type.Critical, true, false, false, false);
                        PpsHelper.Read_All_Packets_Dynamic_Delay(500, 6, 1);
                    }
                }
            }
            catch (Exception ex)
            {
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.Validate);
                // The same restore runs when anything above throws, without the final packet read.
                ObjCommonConfi.objTester.ConfigEload(1, 0, false, 0, false, 100, VCONNLoading.NO_LOAD, true);
                ObjCommonConfi.WaitFor(1000);
                ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.SRC_PORT, 1, 3, 3, false, false, false, false, Request_Cfg_Type.Critical, true, false, false, false);
                ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.SNK_PORT, 1, 3, 3, false, false, false, false, Request_Cfg_Type.Critical, true, false, false, false);
            }

            ObjCommonConfi.WaitFor(1000);
            return ObjTestCaseDetails.TestResultObject;
        }

    }
}
