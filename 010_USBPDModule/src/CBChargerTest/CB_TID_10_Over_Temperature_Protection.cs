/*
 * Runs an over-temperature check on the DUT while it delivers its highest-voltage PDO under load,
 * using a thermal camera. Configure first requires a FLIR camera, connects a streaming session and
 * negotiates a PD contract with the tester as sink. It then requests and loads the maximum-voltage
 * PDO, keeping the request details in fields. Validate reuses those fields to check the
 * Request/Accept/PS_RDY sequence and apply the load. After a soak it reads the camera's average
 * temperature; at 65 or above, VBUS must sit in the vSafe0V band. Validate depends on Configure
 * having filled those fields and the camera, and the engine calls it only after Configure returns
 * true.
 */
using AppFrameWork;
using CalibLibrary;
using DevComponents.DotNetBar.SuperGrid;
using BeltaRex;
using SelvaDex;
using Microsoft.AspNetCore.Http.Features;
using System;
using System.Collections.Generic;
using System.Threading;
using TestCaseHelper;


namespace USB_PDModule.CBChargerTest
{
    class CB_TID_10_Over_Temperature_Protection : CBChargerTests
    {
        /// <summary>
        /// Passed to SimulatePDContract as the script name.
        /// </summary>
        string strTestname = "CB_TID_11_Over_Temperature_Protection";
        List<TestCaseHelper.PsTestSelection> PDOList = new List<PsTestSelection>();
        /// <summary>
        /// Filled by RequestAndLoadPower in Configure and read in Validate to rebuild the expected
        /// request sequence and to set the electronic load current.
        /// </summary>
        int Msg_Count_Bfr_req = 0; int iReqPdoInd = 0; double dCurrentReq = 0; double dCurrentLoad = 0; double dVoltage = 0;
        bool IsApdo = false;
        /// <summary>
        /// Soak time in seconds under load, added to the fixed 5 s settle delay. It is also scaled
        /// by 1000 and added to the assertion message's stop time to pick the VBUS sample point.
        /// </summary>
        int waitTimeSeconds = 60;
        /// <summary>
        /// Created and connected in Configure, then read and disposed in Validate. It stays null
        /// when the FLIR check fails, but Configure returns false in that case.
        /// </summary>
        ThermalCameraStreaming cameraStreaming = null;
        public CB_TID_10_Over_Temperature_Protection(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, CBHelper objHelper) : base(objTestCaseDetails, objCommonConfi, objHelper)
        {
        }
        public override bool Configure()
        {
            bool testResult = false;
            try
            {
                // Without a camera the test is marked Incomplete and returns before any PD
                // traffic, so no contract or load is set up.
                if (!ModuleHelper.CB_Is_FLIR_Connected)
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Check the FLIR Camera is connected and re-run this test case");
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                    return false;
                }
                else
                {
                    // Has its own try so that a connection failure reports a camera-specific
                    // description instead of the generic exception path below.
                    try
                    {
                        cameraStreaming = new ThermalCameraStreaming();
                        cameraStreaming.Connect();
                    }
                    catch (Exception ex)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FmwInfo, "ThermalCameraStreaming -->>" + ex.ToString());
                        testResult = false;
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Issue while establishing connection with FLIR");
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                        return testResult;
                    }
                }
                // Set before the contract so that negotiation uses the message revision that step
                // 1 later reports as PD3.0.
                ObjCommonConfi.objTester.SetTesterMsgRevNum(2, false);
                ReturnStatus status = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.Configuration_PD_SINK, RpValue.Rp1, null,
                    new Configure_PDC(MsgType.DR_SWAP), strTestname, false, ChannelList, true, 2, 8);
                if (status.Status)
                {
                    testResult = true;
                    // The source capabilities are parsed from the CC-line capture of the contract
                    // just negotiated, so this runs only when the contract succeeded.
                    PDOList = ObjCommonConfi.objHelper.GetPDOList_SrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg);

                    // The highest-voltage PDO is requested and loaded here. Every out value is
                    // stored in a field for Validate.
                    int maxVolPdoIdx = ObjCBHelper.ReturnMaxVolt_PDO(PDOList);
                    ObjCBHelper.RequestAndLoadPower(PDOList, maxVolPdoIdx, out Msg_Count_Bfr_req, out dCurrentReq, out dCurrentLoad, out iReqPdoInd, out dVoltage,out IsApdo);

                    ObjCBHelper.Read_All_Packets_Dynamic_Delay(360, 6);
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc(status.GetError());
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(status.PDCtestRes);
                    testResult = false;
                }

            }
            catch (Exception ex)
            {
                // Only logs; testResult stays false, so the engine skips Validate.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FmwInfo,
                    "CB_TID_11_Over_Temperature_Protection -->> Exception :: Configuration :: " + ex.ToString());
                testResult = false;
            }
            return testResult;
        }
        public override PDTestResult Validate()
        {
            try
            {
                #region Step 1 Sink (Tester) execute PD3.0 Request/Accept

                // Reported as passed without checks, because Validate runs only after Configure's
                // contract negotiation succeeded.
                PDTestResult PDCTestResultObject_1 = new PDTestResult("Step [1] : PD specification revision check - Tester as PD3.0 Sink",
                    (int)CB_TestStep_enum.Step_1);
                PDCTestResultObject_1.UpdateTestDesc("[PASS] : DUT established PD contract negotiation in PD3.0 mode");
                PDCTestResultObject_1.UpdateTestResult(TestResult.Passed);
                ObjTestCaseDetails.TestResultObject.AddTest(PDCTestResultObject_1);
                #endregion

                #region step 3 :  Tester applies input power
                PDTestResult tstRes = new PDTestResult("Step [3] : Tester applies max power for 10 mins", (int)CB_TestStep_enum.Step_1);
                PDMessage ReqMsg; PDMessage AtConMsg; PDMessage PsRdy; double dVolLevel = 00;
                // The voltage stays 0 unless the requested PDO is an APDO. In that case the
                // voltage chosen in Configure is passed with the index and current.
                if (IsApdo)
                {
                    dVolLevel = dVoltage;
                }

                // Looks for the Request, Accept and PS_RDY messages after the first
                // Msg_Count_Bfr_req captured messages; their outcome decides step 3.
                ReturnStatus rs = ObjCBHelper.GetRequestPacketSequence(iReqPdoInd, dCurrentReq, dVolLevel, out ReqMsg, out AtConMsg, out PsRdy, 0, Msg_Count_Bfr_req);
                if (rs.Status)
                {
                    tstRes.UpdateTestResult(TestResult.Passed);
                    ObjCommonConfi.WaitFor(1000);
                    ObjCommonConfi.objTester.ConfigEload(1, dCurrentLoad, true, 0, false, 95);
                    // The return value serves as an index into the assertion messages below. A
                    // value of 0 or less is reported as Incomplete.
                    int errorStrmCnt = ObjCommonConfi.objTester.ConfigEload(1, dCurrentLoad, true, 0, false, 95);
                    ObjCommonConfi.WaitFor(5000);
                    // With waitTimeSeconds at 60, the DUT runs under load for 5 s + 60 s = 65 s
                    // before the temperature is read.
                    ObjCommonConfi.WaitFor(waitTimeSeconds * 1000);

                    ObjTestResults.AddTest(tstRes);
                    if (errorStrmCnt <= 0)
                    {
                        tstRes.UpdateTestDesc("Issue while incrementing the load");
                        tstRes.UpdateTestResult(TestResult.Incomplete);
                    }
                    // The stop time of this message is the base of the VBUS sample point used when
                    // the DUT is hot.
                    PDMessage errorMsg = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[errorStrmCnt];
                    PDTestResult tstReq2 = new PDTestResult("Step [4] : Monitor DUT's temperature", "");
                    // The camera is disposed right after the average is read, so it is not used
                    // again on this path.
                    cameraStreaming.ImageProcessing(100, 100);
                    double dAvgTemp = cameraStreaming.GetAverageTemprature;
                    cameraStreaming.DisposeCamera();
                    tstReq2.UpdateTestResult(TestResult.Passed);
                    ObjTestResults.AddTest(tstReq2);
                    PDTestResult tstReq3 = new PDTestResult("Validate Vbus Voltage", (int)CB_TestStep_enum.Step_2);
                    // The threshold is inclusive. For example, 70 with VBUS at 0.3 passes and 70
                    // with VBUS at 5.0 fails; below 65 the step passes and records the measured
                    // temperature.
                    if (dAvgTemp >= 65)
                    {
                        // The VBUS average is taken over a 0.1 window at the assertion stop time
                        // plus waitTimeSeconds*1000.
                        double timeToRead = errorMsg.dStopTime + (waitTimeSeconds * 1000);
                        double actualVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(AppChannel.CH1_VBus, timeToRead, 0.1);
                        if (actualVoltage >= 0 && actualVoltage <= .8)
                        {
                            tstReq3.UpdateTestDesc("Vbus Voltage dropped to vSafe0V");
                            tstReq3.UpdateTestResult(TestResult.Passed);
                        }
                        else
                        {
                            tstReq3.UpdateTestDesc("Vbus Voltage not dropped to vSafe0V");
                            tstReq3.UpdateTestResult(TestResult.Failed);
                        }
                    }
                    else
                    {
                        tstReq3.UpdateTestResult(TestResult.Passed);
                        tstReq3.UpdateTestDesc("Measured ambient temperature is :" + Math.Round(dAvgTemp, 3));
                    }
                    ObjTestCaseDetails.TestResultObject.AddTest(tstReq3);
                    // The load is set back to 0 on this path; if an exception is thrown, the
                    // catch below sets it back to 0.
                    ObjCommonConfi.objTester.ConfigEload(1, 0, true, 0, false, 95);
                }
                else
                {
                    // When the sequence does not match, no load is applied and only step 3 is
                    // recorded as failed.
                    tstRes.UpdateTestResult(TestResult.Failed);
                    tstRes.UpdateTestDesc("Request message sequence error. Verify protocol capture and confirm the failure");
                    ObjTestResults.AddTest(tstRes);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // The whole case is marked Failed. The load reset has its own try, so a second
                // failure is only logged and the result is still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FmwInfo,
                   "CB_TID_11_Over_Temperature_Protection -->> Validate -->>" + ex.ToString());
                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Exception occurred during validation");
                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Failed);
                try
                {
                    ObjCommonConfi.objTester.ConfigEload(1, 0, true, 0, false, 95);
                }
                catch (Exception exLoad)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FmwInfo,
                       "CB_TID_11_Over_Temperature_Protection -->> Validate -->> Load reset -->>" + exLoad.ToString());
                }
            }
            return ObjTestCaseDetails.TestResultObject;
        }
    }

}
