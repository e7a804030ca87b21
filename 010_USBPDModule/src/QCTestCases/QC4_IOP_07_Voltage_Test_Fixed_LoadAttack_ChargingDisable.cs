/*
 * Runs a load-attack check on each Fixed supply entry the source advertises. It first requires a
 * positive FRAM timeout value from the vendor info file. Then each Fixed entry in
 * QC4_IOP_Helper.SrcPDOList is requested on both tester ports and the captured request sequence is
 * checked. An electronic load is then applied and removed, and QC4_IOP_Helper judges the voltage
 * during each step. Every entry gets its own child result under the test case result. Once the
 * loop has run, or if anything throws, the load is set to 0 A and both ports go back to requesting
 * object position 1 with 3, 3.
 */
using System;
using AppFrameWork;
using BeltaRex;
using TestCaseHelper;
using System.Collections.Generic;
using System.Windows.Forms;
using SelvaDex;



namespace USB_PDModule.QCTestCases
{
    class QC4_IOP_07_Voltage_Test_Fixed_LoadAttack_ChargingDisable : TestCase
    {
        QC_PPS_Helper PpsHelper = null;
        Rev3Helper objHelper = null;
        QC4_0_Factory ObjQC4 = null;
        QC4_IOP_Helper m_qC4_IOP_Helper = null;

        public QC4_IOP_07_Voltage_Test_Fixed_LoadAttack_ChargingDisable(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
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
                VIFElementClass objAVStimeoutElement = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.QC4_USBPD3_PPS_timeout_FRAM);
                // The status call receives the test case result object to report against. When it
                // returns false, the rest of Validate is skipped, including the final restore of
                // load and request settings.
                bool AVStimeoutStatus = ModuleHelper.TryGetVIFElementStatus_New(objAVStimeoutElement, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.QC4_USBPD3_PPS_timeout_FRAM, true);

                if (AVStimeoutStatus)
                {
                    double dbAVS_timeout_ValInFRAM = objAVStimeoutElement.SpecVal;
                    // The spec value is divided by 1000 and only checked for being positive. For
                    // example, 2000 becomes 2 and the test proceeds, while 0 or any negative value
                    // marks the case Unavailable and nothing is sent to the tester.
                    dbAVS_timeout_ValInFRAM = dbAVS_timeout_ValInFRAM / 1000;

                    if (dbAVS_timeout_ValInFRAM <= 0)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Unavailable);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Vendor info file was incorrect or not loaded", -1, false);
                    }
                    else
                    {

                        ReturnStatus objreturnStatus = null;

                        List<PsTestSelection> objSrcPDO = QC4_IOP_Helper.SrcPDOList;
                        // An empty list fails the whole case without running any per-entry test.
                        // Entries that are not Fixed are skipped, so a list with no Fixed entries
                        // adds no child results but still reaches the restore after the loop.
                        if (objSrcPDO.Count > 0)
                        {
                            PDTestResult PdoTestResult = null;

                            for (int Sno_PDO = 0; Sno_PDO < objSrcPDO.Count; Sno_PDO++)
                            {
                                if (objSrcPDO[Sno_PDO].supplytype == PowerSupplyType.Fixed)
                                {
                                    // The status text and the child result number use the list
                                    // position Sno_PDO + 1, not PsIndex.
                                    FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject("Running test on PDO#" + (Sno_PDO + 1).ToString()));

                                    PdoTestResult = new PDTestResult(ObjTestCaseDetails.DisplayName + "_" + objSrcPDO[Sno_PDO].supplytype.DeclaredName() + "_" + (Sno_PDO + 1), Sno_PDO + 1);


                                    double RequestVoltage = objSrcPDO[Sno_PDO].Voltage;
                                    double RequestCurrent = objSrcPDO[Sno_PDO].Current;
                                    // The load current is the entry's advertised current scaled by
                                    // QC4_IOP_LOAD_CURRENT_OFFSET, so a 3 A entry loads at 3 ×
                                    // that factor amps.
                                    double EnConstLoadCurrent = objSrcPDO[Sno_PDO].Current * QC4_IOP_Helper.QC4_IOP_LOAD_CURRENT_OFFSET;
                                    // PsIndex + 1 gives the object position written into the
                                    // request, so PsIndex 0 requests position 1.
                                    int RequestPdoPosition = objSrcPDO[Sno_PDO].PsIndex + 1;
                                    // This is the CC line message count taken before the request
                                    // is sent. It is passed to GetRequestPacketSequence so the
                                    // sequence is looked for among the messages that follow, not
                                    // those left over from earlier entries.
                                    int start = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;

                                    #region Fixed Request Packet 

                                    // The source-side and sink-side ports are set to request the
                                    // same object position, with the entry's current in both
                                    // current fields.
                                    ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.SRC_PORT, (UInt32)RequestPdoPosition, RequestCurrent, RequestCurrent, false, false, false, false, Request_Cfg_Type.Critical, true, false, false, false);
                                    ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.SNK_PORT, (UInt32)RequestPdoPosition, RequestCurrent, RequestCurrent, false, false, false, false, Request_Cfg_Type.Critical, true, false, false, false);

                                    #endregion

                                    // Gives the new contract time to be negotiated and captured
                                    // before the sequence is inspected.
                                    PpsHelper.Read_All_Packets_Dynamic_Delay(500, 6, 1);

                                    #region Get Request packet message 

                                    PDMessage SourceCapMsg = null;
                                    PDMessage RequestMsg = null;
                                    PDMessage GoodCrc = null;
                                    objreturnStatus = PpsHelper.GetRequestPacketSequence(objSrcPDO[Sno_PDO].PsIndex + 1, RequestCurrent, 0, out SourceCapMsg, out RequestMsg, out GoodCrc, 0, start, 1);

                                    #endregion

                                    if (objreturnStatus.Status == true)
                                    {
                                        // This is the assertion message count before the load is
                                        // applied. It goes to the attack step, while
                                        // SetStopMsg_count, taken just before the release, goes to
                                        // the release step.
                                        int SetStartMsg_count = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count;
                                        int data = ObjCommonConfi.objTester.ConfigEload(1, EnConstLoadCurrent, true, 0, false, 100, VCONNLoading.NO_LOAD, true);
                                        // The two 500 ms waits hold the load for about one second
                                        // before the release is configured. The release is held
                                        // just as long before either step is judged.
                                        ObjCommonConfi.WaitFor(500);

                                        ObjCommonConfi.WaitFor(500);

                                        int SetStopMsg_count = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count;


                                        int release = ObjCommonConfi.objTester.ConfigEload(1, 0, false, 0, false, 100, VCONNLoading.NO_LOAD, true);
                                        ObjCommonConfi.WaitFor(500);

                                        ObjCommonConfi.WaitFor(500);

                                        // Both steps are judged only after the release, using the
                                        // ConfigEload return values and the saved counts. Changing
                                        // the waits above changes what is captured between those
                                        // counts.
                                        m_qC4_IOP_Helper.Voltage_Attack_Release_Test(data, EnConstLoadCurrent, RequestVoltage, PdoTestResult, QC4_IOPAttackRelease.Attack, SetStartMsg_count, false);
                                        m_qC4_IOP_Helper.Voltage_Attack_Release_Test(release, 0, RequestVoltage, PdoTestResult, QC4_IOPAttackRelease.Release, SetStopMsg_count, false);

                                    }
                                    else
                                    {
                                        // A bad sequence fails only this entry's result, and the
                                        // loop moves on to the next Fixed entry.
                                        PdoTestResult.UpdateTestResult(TestResult.Failed);
                                        PdoTestResult.UpdateTestDesc("Request message sequence error. Verify protocol capture", -1, false);
                                    }

                                    ObjTestCaseDetails.TestResultObject.AddTest(PdoTestResult);
                                    // Five seconds pass between entries before the next request is
                                    // sent.
                                    ObjCommonConfi.WaitFor(5000);
                                }

                            }

                        }
                        else
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Failed);
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("DUT does not advertise any PPS APDO's in its source capability.", -1, false);
                        }
                        // Restores the tester: the load goes to 0 A, both ports go back to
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
                // The same restore runs when anything above throws, but without the final packet
                // read, so the load is not left applied after a failure.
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
