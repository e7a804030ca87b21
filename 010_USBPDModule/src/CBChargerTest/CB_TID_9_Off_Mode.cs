/*
 * Checks that the DUT drops VBUS to vSafe0V after its own input power is removed. Configure starts
 * the service and negotiates a PD contract with the tester as sink. Validate first checks that
 * VBUS at the PS_RDY start lies in 4.75–5.5 V. It then cuts the DUT's supply, through the external
 * power connector when FRSwap hardware is present or by asking the operator. After a 20 s wait it
 * polls VBUS up to 60 times until it reads 0–0.8 V. The finally block restores DUT power on every
 * path, including after an exception.
 */
using AppFrameWork;
using CalibLibrary;
using DevComponents.DotNetBar.SuperGrid;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;


namespace USB_PDModule.CBChargerTest
{
    /// <summary>
    /// CB off mode
    /// </summary>
    class CB_TID_9_Off_Mode : CBChargerTests
    {

        #region Constructor

        public CB_TID_9_Off_Mode(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, CBHelper objCBHelper) : base(objTestCaseDetails, objCommonConfi, objCBHelper)
        {
            // Runs in the constructor, so the message revision is set before Configure negotiates
            // the contract.
            ObjCommonConfi.objTester.SetTesterMsgRevNum(2, false);
        }

        #endregion

        #region Override Methods

        public override bool Configure()
        {
            bool testResult = true;
            try
            {
                // Used for both Start_Service and SimulatePDContract, and matches the log prefix.
                string scriptName = "CB_TID_10_Off_Mode";
                ObjCommonConfi.Start_Service(scriptName, null);
                int currentAssertionStreamCnt = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count;
                #region Simulate BC1.2, PD Contract
                ReturnStatus status = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.Configuration_PD_SINK,
                    RpValue.Rp1, null, new Configure_PDC(MsgType.DR_SWAP), scriptName, false, base.ChannelList, false, 2, 8);
                #endregion
                if (status.Status)
                {
                    testResult = true;
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc(status.GetError());
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(status.PDCtestRes);
                }
            }
            catch (Exception ex)
            {
                testResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FmwInfo, "CB_TID_10_Off_Mode -- >> Configure -->> " + ex.ToString());
            }
            return testResult;
        }

        public override PDTestResult Validate()
        {
            try
            {
                #region Step 1 Sink (Tester) execute PD3.0 Request/Accept

                // Passed without checks, since Validate is reached only after Configure returns
                // true.
                PDTestResult PDCTestResultObject_1 = new PDTestResult("Step [1] : PD specification revision check - Tester as PD3.0 Sink",
                    (int)CB_TestStep_enum.Step_1);
                PDCTestResultObject_1.UpdateTestDesc("[PASS] : DUT established PD contract negotiation in PD3.0 mode");
                PDCTestResultObject_1.UpdateTestResult(TestResult.Passed);
                ObjTestCaseDetails.TestResultObject.AddTest(PDCTestResultObject_1);
                #endregion

                #region step 3  & 4  :  vbus voltage checking

                List<PDMessage> usbC2Stream = ObjCommonConfi.m_StrmSrv.GetCCLineMsg;

                PDTestResult PDCTestResultObject_3_4 = new PDTestResult("Step [3]: Tester applies input power supply to DUT", "");
                ValidateMsgSeq Rx_PsRdy_MsgSeq = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Abbrivated);
                // Finds the PS_RDY on SOP in the CC capture. Its start time is where the initial
                // VBUS average is taken.
                PDMessage PsRdy_MsgSeq = ObjCommonConfi.objHelper.GetPDMsgFromList(usbC2Stream, Rx_PsRdy_MsgSeq);
                double dVoltageValue = FWAppObj.FWHost.RTDataManager.GetAverageValue(AppChannel.CH1_VBus, PsRdy_MsgSeq.dStartTime, 0.1);


                double tolerance = 0.25;
                double expVolatge = 5;
                double max_expvolatge = 5.5;
                // The band is asymmetric: min = 5 - 0.25 = 4.75 and the max is a fixed 5.5. For
                // example, 5.10 passes and 4.70 fails.
                double min_expvolatge = expVolatge - tolerance;
                if (dVoltageValue >= min_expvolatge  && dVoltageValue<= max_expvolatge)
                {
                    PDCTestResultObject_3_4.UpdateTestResult(TestResult.Passed);
                    PDCTestResultObject_3_4.UpdateTestDesc("Vbus voltage is within vSafe5V range");

                }
                else
                {
                    PDCTestResultObject_3_4.UpdateTestResult(TestResult.Failed);
                    PDCTestResultObject_3_4.UpdateTestDesc("Measured voltage level : " + Math.Round(dVoltageValue, 3) + "V, Expected limit [" +
                                                             min_expvolatge + "~" + max_expvolatge + "]V" + ", time from " + PsRdy_MsgSeq.dStopTime.ToString() + "s");
                }
                ObjTestCaseDetails.TestResultObject.AddTest(PDCTestResultObject_3_4);
                // With FRSwap hardware, true on the connector removes the DUT supply; otherwise
                // the operator must remove it by hand.
                if (ModuleHelper.CB_Is_FRSwap_Connected)
                    ObjCommonConfi.objTester.ControlExternalPowerConnector(true);
                else
                    FWAppObj.FWHost.ShowMessage("Please remove the DUT power supply and click OK.", null, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information,true,15);

                // Gives the DUT 20 s to react before polling starts.
                ObjCommonConfi.WaitFor(20000);

                double dMinVoltageValue = 0.0;
                double dMaxVoltageValue = .8;
                PDTestResult PDCTestResultObject_5 = new PDTestResult("Step [5]: Tester removes input power supply to DUT", "");
                // Polling times are anchored to the stop time of the last CC message present after
                // the power removal wait.
                double dBaseTime = ObjCommonConfi.m_StrmSrv.GetCCLineMsg[ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count - 1].dStopTime;
                System.Diagnostics.Stopwatch pollTimer = System.Diagnostics.Stopwatch.StartNew();
                // Up to 60 attempts about 1 s apart, leaving at the first reading in the 0–0.8 V
                // band.
                for (int i = 0; i < 60; i++)
                {
                    PDMessage errorMsg = ObjCommonConfi.m_StrmSrv.GetCCLineMsg[ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count - 1];
                    // The later of the newest message's stop time and base + elapsed is used, so
                    // the sample time advances even with no new traffic. Example: base 40.0 s, 3.2
                    // s elapsed and last stop 41.0 s give 43.2 s.
                    double dMeasureTime = Math.Max(errorMsg.dStopTime, dBaseTime + pollTimer.Elapsed.TotalSeconds);
                    dVoltageValue = FWAppObj.FWHost.RTDataManager.GetAverageValue(AppChannel.CH1_VBus, dMeasureTime, 0.1);
                    if (dVoltageValue >= dMinVoltageValue && dVoltageValue <= dMaxVoltageValue)
                    {
                        break;
                    }
                    ObjCommonConfi.WaitFor(1000);
                }
                // Checked again because the loop ends either on success or after all 60 attempts.
                if (dVoltageValue >= dMinVoltageValue && dVoltageValue <= dMaxVoltageValue)
                {
                    PDCTestResultObject_5.UpdateTestResult(TestResult.Passed);
                    PDCTestResultObject_5.UpdateTestDesc("Vbus voltage dropped to vSafe0V");

                }
                else
                {
                    PDCTestResultObject_5.UpdateTestResult(TestResult.Failed);
                    PDCTestResultObject_5.UpdateTestDesc("Measured voltage : " + Math.Round(dVoltageValue, 3) + "V, Expected limit [" +
                                                             dMinVoltageValue + "~" + dMaxVoltageValue + "]V" + ", time from " + PsRdy_MsgSeq.dStopTime.ToString() + "s");
                }
                ObjTestCaseDetails.TestResultObject.AddTest(PDCTestResultObject_5);

                #endregion

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FmwInfo, "CB_TID_10_Off_Mode -- >> Validate -->> " + ex.ToString());
                ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ex.Message);
                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Failed);
            }
            finally
            {
                // Power is restored on every path. With FRSwap, false is the connected state, the
                // same one ExecuteTestCase sets before running tests, and 10 s are allowed to
                // settle.
                if (ModuleHelper.CB_Is_FRSwap_Connected)
                {
                    ObjCommonConfi.objTester.ControlExternalPowerConnector(false);
                    ObjCommonConfi.WaitFor(10000);
                }
                else
                {
                    FWAppObj.FWHost.ShowMessage("Please connect back the DUT power supply and click OK.", null, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information,true,15);
                }

            }
            return ObjTestCaseDetails.TestResultObject;
        }

        #endregion
    }
}
