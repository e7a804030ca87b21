/*
 * Runs the QC4 TID-11 device removal check. After a PD contract on CC1 with VBUS voltage capture,
 * the tester sends a DR_Swap, switches to tray detach, and records whether the DUT accepted the
 * DR_Swap. It then scans the captured CC-line messages for the first UNKNOWN-type message after a
 * DUT PS_RDY, uses it as the time reference, and measures the ADC tick crossings of 4.75 V, 4.2 V
 * and 0.8 V from 0.2 s before it. The discharge intervals are checked against 650 ms and 275 ms,
 * and exceptions from Validate are recorded through the QC4 factory.
 */
using System;
using System.Collections.Generic;
using USB_PDModule;
using SelvaDex;
using TestCaseHelper;
using BeltaRex;
using AppFrameWork;

namespace USB_PDModule.QCTestCases
{
    //QC40 Device Remaoval Test
    /// <summary>
    /// [Class is used for Applying Device Removal in the specifided sequence of QC standard T-11]
    /// </summary>
    class QC4_TID_11_Device_removal_Test : TestCase
    {
        private QC_PPS_Helper objQC_PPS_Hlpr = null;
        QC4_0_Factory ObjQC4 = null;
        /// <summary>
        /// [Called when an instance of Test is initialized, Associate helper objects]
        /// </summary>
        public QC4_TID_11_Device_removal_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi) : base(objTestCaseDetails, objCommonConfi)
        {
            // The helper is used only for the dynamic 500 ms packet read after detach.
            objQC_PPS_Hlpr = new QC_PPS_Helper();
            ObjQC4 = new QC4_0_Factory(ObjCommonConfi);
        }

        #region Methods

        /// <summary>
        /// [Called to do any pre-test configuration for the current test]
        /// </summary>
        public override bool Configure()
        {
            bool bRes = true;
            try
            {               
                // No setup is needed; false is returned only if an exception reaches the catch,
                // which logs through ObjQC4.
                bRes = true;
            }
            catch (Exception Ex)
            {
                bRes = false;
                ObjQC4.ExceptionHandle(Ex.Message, ObjTestCaseDetails, MethodCategory.Configure);
            }
            return bRes;
        }

        /// <summary>
        /// [This method is used validate the QC test TID-11: Device Removal Test using Line capturing method]       
        /// </summary> 
        /// <returns> Test case results</returns>
        public override PDTestResult Validate()
        {
            bool bRes = false;
            try
            {                
                //Port ready
                ReturnStatus objRetPortReady = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.CC1,
                                                                                 RpValue.Rp1_5A,
                                                                                null,
                                                                                new Configure_PDC(MsgType.SOP_Source_Capabilities),
                                                                                ObjTestCaseDetails.DisplayName,
                                                                                true,
                                                                                new List<LSADC_Channel>() { LSADC_Channel.VBUS_Voltage }, true, 2, 8, false);

                // When the contract fails, this method sets no result or description and returns
                // TestResultObject as it is.
                if (objRetPortReady.Status)
                {
                    //Send DR_Swap to force cable plug detach
                    ObjCommonConfi.objTester.SendDRSwap(DR_SWAP_ENUM.DR_SWAP_ROLE_TEST1);

                    //Device detach
                    ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.TrayDetach);
                    // Becomes true at the first PS_RDY not sent by the tester; only messages after
                    // that point can be chosen as the timing reference.
                    bool dr_swap_flag = false;
                    PDMessage GoodCRCpkt = null;

                    // Detach is set before the capture is read, so the DR_Swap exchange and the
                    // detach traffic are searched in one pass.
                    objQC_PPS_Hlpr.Read_All_Packets_Dynamic_Delay(500);

                    PDTestResult drSwapTest = new PDTestResult("DR_Swap check", "");
                    ValidateMsgSeq PRswapMsgSeq = new ValidateMsgSeq(MsgType.SOP_DR_SWAP, true);
                    // The tester's DR_Swap is searched from index 0, and the DUT Accept is then
                    // searched from the DR_Swap's MsgInd.
                    PDMessage PRswapMsg = ObjCommonConfi.objHelper.GetPDMsgFromList(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, PRswapMsgSeq, 0, false);
                    if (PRswapMsg != null)
                    {
                        drSwapTest.MapPacketDetails(PRswapMsg, null);
                        ValidateMsgSeq dutResponseMsgSeq = new ValidateMsgSeq(MsgType.SOP_Accept, false);
                        PDMessage dutResponsePkt = ObjCommonConfi.objHelper.GetPDMsgFromList(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, dutResponseMsgSeq, PRswapMsg.MsgInd, false);
                        if (dutResponsePkt != null)
                        {
                            drSwapTest.UpdateTestResult(TestResult.Pass);
                            drSwapTest.UpdateTestDesc("DUT sent Accept message for DR_Swap message initiated by Tester");
                        }
                        else
                        {
                            drSwapTest.UpdateTestResult(TestResult.Fail);
                            drSwapTest.UpdateTestDesc("DUT failed to respond for DR_Swap");
                        }
                    }
                    else
                    {
                        drSwapTest.UpdateTestResult(TestResult.Inconclusive);
                        drSwapTest.UpdateTestDesc("Tester failed to send DR_Swap");
                    }
                    // The DR_Swap sub-result is recorded separately, and the timing checks below
                    // still run whatever its outcome was.
                    ObjTestCaseDetails.TestResultObject.AddTest(drSwapTest);
                    // Walks the capture in order, so the reference packet is the first
                    // UNKNOWN-type message that follows a DUT PS_RDY.
                    for (int index = 0; index < ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count; index++)
                    {
                        //Tester detached
                        if (ObjCommonConfi.m_StrmSrv.GetCCLineMsg[index].msgType == MsgType.SOP_PS_RDY && !ObjCommonConfi.m_StrmSrv.GetCCLineMsg[index].IsTesterMsg) dr_swap_flag = true;

                        //Validate Vbus till 5.00 V
                        if (dr_swap_flag && ObjCommonConfi.m_StrmSrv.GetCCLineMsg[index].msgType == MsgType.UNKNOWN)
                        {
                            // The first match is kept and the scan stops; if none exists,
                            // GoodCRCpkt stays null and the result is Inconclusive.
                            GoodCRCpkt = ObjCommonConfi.m_StrmSrv.GetCCLineMsg[index];
                            break;
                        }
                    }
                    if (GoodCRCpkt != null)
                    {
                        // ADC data up to 0.5 s after the reference packet is checked as read
                        // before the threshold crossings are looked up.
                        FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(GoodCRCpkt.dStartTime + 0.5);
                        // All three crossings are searched from the same start 0.2 s before the
                        // reference packet, so their tick differences give the time between
                        // thresholds.
                        long uiTicksVal5V1 = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.VBUS_Voltage, GoodCRCpkt.dStartTime - 0.2, 0, 4.75);
                        long uiTicksVal_Safe0V = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.VBUS_Voltage, GoodCRCpkt.dStartTime - 0.2, 0, 0.8);
                        long uiTicksVal5V2 = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.VBUS_Voltage, GoodCRCpkt.dStartTime - 0.2, 0, 4.2);

                        //Measure Vsafe0 Time
                        ObjTestCaseDetails.TestResultObject.MapPacketDetails(GoodCRCpkt.dStartTime - 0.2, GoodCRCpkt.dStartTime - 0.2, ObjTestCaseDetails.TestResultObject);
                        // The absolute tick difference is used, so the order of the 0.8 V and 4.75
                        // V crossings does not change the comparison with 650 ms converted to
                        // ticks.
                        if (Math.Abs(uiTicksVal_Safe0V - uiTicksVal5V1) > FWAppObj.FWHost.RTDataManager.GetTicksForTime(0.65))
                        {
                            // Both timing checks write to the same TestResultObject, and the 275
                            // ms check runs afterwards.
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                        }
                        else ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Pass);

                        //Measure Vsafe5V Time
                        ObjTestCaseDetails.TestResultObject.MapPacketDetails(GoodCRCpkt.dStartTime - 0.2, GoodCRCpkt.dStartTime - 0.2, ObjTestCaseDetails.TestResultObject);
                        // A 275 ms tick limit is applied to the time between the 4.75 V and
                        // 4.2 V crossings. This result is recorded after the first one.
                        if (Math.Abs((uiTicksVal5V2 - uiTicksVal5V1)) > FWAppObj.FWHost.RTDataManager.GetTicksForTime(0.275))
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                        }
                        else ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Pass);

                        //Updating Other Test Results
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Time take to reach Vsafe0V, Tsafe0V : " + FWAppObj.FWHost.RTDataManager.GetTimeForTicks(Math.Abs(uiTicksVal_Safe0V - uiTicksVal5V1)) + " ms (Max Limit = 650ms)");
                        // Both measured times are added to the description whether or not their
                        // check passed.
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Time take to reach Vsafe5V, Tv_unplug_c : " + FWAppObj.FWHost.RTDataManager.GetTimeForTicks(Math.Abs((uiTicksVal5V2 - uiTicksVal5V1))) + " ms (Max Limit = 275ms)");

                    }
                    else
                    {
                        // With no reference packet there is no timing point to measure from, so
                        // the test is Inconclusive rather than Fail.
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Inconclusive);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Tester unable to detach , verify capture and re-run if required.");
                    }
                }
            }
            catch (Exception Ex)
            {
                bRes = false;
                ObjQC4.ExceptionHandle(Ex.Message, ObjTestCaseDetails, MethodCategory.Validate);
            }
            // bRes is not returned; the caller gets only the shared TestResultObject, including
            // when an exception was caught.
            return ObjTestCaseDetails.TestResultObject;
        }
        #endregion
    }
}
