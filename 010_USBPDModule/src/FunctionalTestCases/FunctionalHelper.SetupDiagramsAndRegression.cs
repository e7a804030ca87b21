/*
 * Helper routines for a USB Type-C functional test sequence. They show operator prompts and setup
 * diagrams, request a device permission over HTTP with retries, and search the captured port A PD
 * message list. They also log calibration data and check captured analog channels against limits.
 * The checks write into PDTestResult objects: ValidateSignalLevel is the shared level check, and
 * ValidateVbusVoltageDuringRegression calls it for the start indication and for each regression
 * step. In this code an in-range measurement is marked NotApplicable, while an out-of-range one
 * becomes Fail for a tester run and Pass otherwise. Most methods catch and log exceptions, so
 * callers get default or partly filled results instead of exceptions.
 */
using System;
using System.Linq;
using SelvaDex;
using System.Threading.Tasks;
using System.Windows.Forms;
using AppFrameWork;
using TestCaseHelper;
using static AppFrameWork.FWAppObj;

namespace USB_PDModule.FunctionalTestCases
{
    internal partial class FunctionalHelper
    {
        #region Helper_methods

        /// <summary>
        /// Builds the URL
        /// "&lt;scheme&gt;://&lt;host&gt;:&lt;port&gt;/setpermission?devid=&lt;DeviceName&gt;" from
        /// m_HttpServerPath and opens an HTTP client for it. It then repeatedly starts
        /// UpdateEnumerationStatusAsync and polls it until the operator confirms the permission
        /// prompt on the golden device. It returns the URL, which is null when no server path is
        /// set.
        /// </summary>
        private Uri SetPermission(SetConfigurationresults cfgRes, PDTestResult tstObj, int dTimeOutSec, int iNumberOfRetry)
        {
            Uri tstURL = null;
            try
            {
                if (m_HttpServerPath != null)
                {
                    string httpPath =
                        $" {m_HttpServerPath.Scheme}://{m_HttpServerPath.Host}:{m_HttpServerPath.Port}/";
                    string httpValidation = "setpermission?devid=" + cfgRes.DeviceName;
                    tstURL = new Uri(httpPath + httpValidation);
                }

                // A false return from client creation skips all requests and marks tstObj as Fail
                // with a hint about the setup inputs.
                var initClient = CreateHttpClient(tstURL);
                if (initClient)
                {
                    Task<string> task;
                    WebUIMessageReply msgReply;
                    // count is the attempt limit and counter the number of requests made. For
                    // example, with iNumberOfRetry = 3, a task that never completes and replies
                    // that are neither OK nor Cancel, three requests are sent before the loop
                    // ends.
                    int count = iNumberOfRetry;
                    int counter = 0;
                    do
                    {
                        // Each pass of the loop starts a fresh request, so a retry does not wait
                        // on an earlier task.
                        task = UpdateEnumerationStatusAsync(tstURL);
                        int delay = 0;
                        // Each poll waits 500 ms, so two polls make one second. The check delay <=
                        // loopCounts allows one extra poll: dTimeOutSec = 5 gives loopCounts = 10
                        // and up to 11 waits, about 5.5 s.
                        int loopCounts = dTimeOutSec * 2;
                        FWHost.WriteToDebugLogger(DebugModeType.Info,
                            "#Auto data enum val " + DateTime.Now.ToString() + " Set configuration",
                            DebLogIdentifier.DefaultMsg);
                        while (task.Status != TaskStatus.RanToCompletion && delay <= loopCounts)
                        {
                            m_ObjCommonConfi.WaitFor(500);
                            delay++;
                        }

                        FWHost.WriteToDebugLogger(DebugModeType.Info,
                            $"#Auto data enum val {DateTime.Now.ToString()} Set configuration data read completed. Task status {task.Status}",
                            DebLogIdentifier.DefaultMsg);
                        // task.Result is read only when the task ran to completion; otherwise the
                        // status name is logged, so an unfinished task is never waited on here.
                        FWHost.WriteToDebugLogger(DebugModeType.Info,
                            "#Auto data enum val " + DateTime.Now.ToString() + " Set configuration data " +
                            (task.Status == TaskStatus.RanToCompletion ? task.Result : task.Status.ToString()),
                            DebLogIdentifier.DefaultMsg);
                        counter++;
                        msgReply = FWHost.ShowMessage(
                            "Click OK in USBViewer Android app opened in Golden Device(Pixel phone) and click OK to proceed" +
                            "\nClick Cancel if the option is missing", "FunctionalAppDevicePermission.png",
                            "USB-C Functional Test\nTD 4.10.2 Sink Power Precedence Test\nStep-4B/11B/15D - SetConfiguration",
                            MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, true,
                            ResponseButton.No, 100);
                        // Cancel ends the retry loop at once. OK or a completed task ends it
                        // through the while condition below.
                        if (msgReply.ResponseButton == ResponseButton.Cancel)
                            break;
                    } while (task.Status != TaskStatus.RanToCompletion && counter < count &&
                             msgReply.ResponseButton != ResponseButton.OK);
                }
                else
                {
                    tstObj.UpdateTestResult(TestResult.Fail);
                    tstObj.UpdateTestDesc(
                        "Please verify all required inputs fields are satisfied when functional test setup popup is displayed");
                }
            }
            catch (Exception exp)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(exp);
            }
            finally
            {
                // The HTTP client is closed on every exit path, including after an exception or a
                // failed client creation.
                CloseHttpClient();
            }

            return tstURL;
        }

        /// <summary>
        /// Linear search of the port A message list from iSearchStIndex (inclusive) to
        /// iSearchSpIndex (exclusive) for the first message matching the type, secondary type and
        /// both FSM states, whose defaults are None. bIsPacketFound is only ever set to true, so
        /// the caller must initialise it. The result is null when nothing matches or when a bad
        /// start index throws and the exception is logged.
        /// </summary>
        public PDMessage Get_AssertionMsg_InParticularIndex(int iSearchStIndex, int iSearchSpIndex,
            ref bool bIsPacketFound, MsgTypeSec msgTySecState, MsgType msgTy, MsgTypeSec fsmPrev = MsgTypeSec.None,
            MsgTypeSec fsmPres = MsgTypeSec.None)
        {
            PDMessage resMsg = null;
            try
            {
                // Clamps the stop index to the list length. A stop of 500 on a 120-message list
                // scans indices up to 119.
                if (iSearchSpIndex > m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count)
                    iSearchSpIndex = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count;

                MsgTypeSec fsmState = msgTySecState;

                for (int i = iSearchStIndex; i < iSearchSpIndex; i++)
                {
                    PDMessage msg = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[i];

                    // All four fields must match exactly. A caller that leaves fsmPrev or fsmPres
                    // at None only finds messages whose FSM states are also None.
                    if (msg.msgType == msgTy && msg.msgTypeSec == fsmState &&
                        msg.fsmState_Previous == fsmPrev && msg.fsmState_Present == fsmPres)
                    {
                        bIsPacketFound = true;
                        resMsg = msg;
                        break;
                    }
                }
            }
            catch (Exception exp)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(exp);
            }

            return resMsg;
        }

        public PDMessage ReadAssertionPacketWithTimeout(int iStartMsgInd, int iFreqTime_ms, int iReadTime_Sec,
            int iMaxTimeout_Sec, MsgTypeSec msgTySecState, MsgType msgTy, MsgTypeSec msgFsmPrev = MsgTypeSec.None,
            MsgTypeSec msgFsmPres = MsgTypeSec.None)
        {
            PDMessage resMsg = null;
            try
            {
                //calculate iteration count
                double iIterCount = (iReadTime_Sec * 1000) / iFreqTime_ms;
                // Both divisions are integer arithmetic before the widening to double. For
                // example, 2 s at 300 ms gives 2000 / 300 = 6, not 6.67, and an iFreqTime_ms of 0
                // throws DivideByZeroException, which is caught and logged.
                double iMaxIterCount = (iMaxTimeout_Sec * 1000) / iFreqTime_ms;

                int iPrevReadIndx = iStartMsgInd;
                int iFreqVal = iFreqTime_ms;
                bool bPktFound = false;
            }
            catch (Exception exp)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(exp);
            }

            return resMsg;
        }

        /// <summary>
        /// Wraps the DUT Type-C state machine setting from ModuleHelper, as an int, in a new
        /// VIFElement. If reading it throws, the element is returned with its default value.
        /// </summary>
        public VIFElement GetType_C_State_Machine()
        {
            VIFElement iType_C_State = new VIFElement();
            try
            {
                iType_C_State.VIFSpecValue = (int)ModuleHelper.DUT_Type_C_State_Machine;
            }
            catch (Exception exp)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(exp);
            }

            return iType_C_State;
        }

        /// <summary>
        /// Print current calibration data in debug log
        /// </summary>
        public void PrintCalibrationData()
        {
            try
            {
                // C2Gen2 hardware reads the CH3_HV_PMON channel. Other application types log only
                // when bIsChIndex_3_For_Func_Vbus_Ctrl is set, and then read DUT_13V_PMON_P1.
                // Nothing is logged when the calibration table is null.
                if (FWHost.ApplicationType == AppType.C2Gen2)
                {
                    if (FWHost.RTDataManager.ChannelCalibrationInfo != null)
                    {
                        double dGradient =
                            FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.CH3_HV_PMON].Gradient;
                        double dConst = FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.CH3_HV_PMON]
                            .ConstantOffset;
                        FWHost.WriteToDebugLogger(DebugModeType.Error,
                            string.Format(
                                "Gradient {0}, constant offset {1}",
                                dGradient, dConst));
                    }
                }
                else
                {
                    if (FWHost.RTDataManager.bIsChIndex_3_For_Func_Vbus_Ctrl)
                    {
                        if (FWHost.RTDataManager.ChannelCalibrationInfo != null)
                        {
                            double dGradient =
                                FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.DUT_13V_PMON_P1].Gradient;
                            double dConst =
                                FWHost.RTDataManager.ChannelCalibrationInfo[LSADC_Channel.DUT_13V_PMON_P1].ConstantOffset;
                            FWHost.WriteToDebugLogger(DebugModeType.Error,
                                string.Format(
                                    "Gradient {0}, constant offset {1}",
                                    dGradient, dConst));
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(exp);
            }
        }

        /// <summary>
        /// The prompt appears only when currEnum equals CVToolFirst and HS validation is enabled.
        /// There is no try/catch here, so exceptions from ShowMessage reach the caller.
        /// </summary>
        public void ShowCVToolTestSetupDiagram(ComplianceTestEnum currEnum)
        {
            if (currEnum == CVToolFirst && ModuleHelper.P_Func_EnableHSValidation)
            {
                FWHost.ShowMessage(
                    "Please ensure that DUT and Golden device(Host PC) are connected to C2 Controller as shown in the setup diagram" +
                    "\nOpen USB 3 Gen X CV tool in Golden Device(Host PC)",
                    "CVTool_Setup.png",
                    "USB Type-C functional");
            }
        }

        /// <summary>
        /// Show diagram before starting regression test (used in cases in which usb-c receptacle is not connected
        /// a TC and does not require any specific default setup) on gen 1 and gen 2
        /// </summary>
        public void ShowDefaultSetupDiagram(ComplianceTestEnum currEnum)
        {
            try
            {
                // At CVToolLast with HS validation enabled, an automated run shows the Pixel setup
                // diagram and a manual run asks the operator to close the CV application.
                if (currEnum == CVToolLast)
                {
                    if (ModuleHelper.P_Func_EnableHSValidation)
                    {
                        if (ModuleHelper.P_Func_IsValidationAutomated)
                            FWHost.ShowMessage(
                                "Please ensure that DUT and Golden device(Pixel 3) are connected to C2 Controller as shown in the setup diagram",
                                "Functional_HS_Automated_TestSetup.png",
                                "USB Type-C Functional");
                        else
                            FWHost.ShowMessage(
                                "Please close the USB 3 Gen X CV Application in Golden Device(Host PC)",
                                "", "USB Type-C Functional");
                    }
                }
                else if (currEnum == ComplianceTestEnum.TD_4_1_1_Initial_Voltage)
                {
                    // For TD_4_1_1 the HS-EXT prompt needs HS validation plus a Pass status for
                    // either the Gen2 board or the cable. Application type C2 gets the C2 image
                    // and any other type gets the C2Gen2 image.
                    if (ModuleHelper.P_Func_EnableHSValidation &&
                        (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                             .GetStaticPortElement(USB_PD_Module_C2_Enums.C2_Gen2_Board_Connected) == Status.Pass ||
                         ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                             .GetStaticPortElement(USB_PD_Module_C2_Enums.C2_Cable_Connected) == Status.Pass))
                    {
                        if (FWHost.ApplicationType == AppType.C2)
                        {
                            FWHost.ShowMessage(
                                "Please connect DUT to C2 controller through HS-EXT Fixture and continue testing",
                                "USB_C_Manual_Functional_Test_Setup_C2.png",
                                "Type-C Functional - TD_4_1_1_Initial_Voltage_Test Setup Diagram");
                        }
                        else
                        {
                            FWHost.ShowMessage(
                                "Please connect DUT to C2 controller through HS-EXT Fixture and continue testing",
                                "USB_C_Manual_Functional_Test_Setup_C2Gen2.png",
                                "Type-C Functional - TD_4_1_1_Initial_Voltage_Test Setup Diagram");
                        }
                    }
                }
                else if (currEnum == ComplianceTestEnum.TD_4_5_2_Try_Sink_Test ||
                         currEnum == ComplianceTestEnum.TD_4_2_1_Source_PowerRole_Reversal ||
                         currEnum == ComplianceTestEnum.TD_4_2_6_Source_PowerRole_Reversal_True_Dr_Swap ||
                         currEnum == ComplianceTestEnum.TD_4_11_1_Sink_Cold_Socket_Test)
                {
                    // These four tests prompt for removal of the functional board only on C2
                    // hardware. The reply is stored but not examined.
                    if (FWHost.ApplicationType == AppType.C2)
                    {
                        WebUIMessageReply msg = FWHost.ShowMessage(
                            "Please remove only the C2-Functional-BRD board from existing setup and proceed testing.",
                            "",
                            string.Format("USB Type - C Functional - {0}", currEnum.DeclaredName()),
                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, false,
                            ResponseButton.OK);
                    }
                }
                else if (currEnum == ComplianceTestEnum.TD_4_11_2_Sink_Dead_Battery)
                {
                    // The dead battery and unpowered CC prompts are shown on any application type.
                    FWHost.ShowMessage(
                        "Step-11: Disconnect the dead battery and connect a charged battery to continue testing",
                        "USB Type-C Functional - TD_4_11_2 Sink dead battery test", MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly,
                        true, null, false, ResponseButton.No, 15, false);
                }
                else if (currEnum == ComplianceTestEnum.TD_4_1_2_UnPowered_CC)
                {
                    FWHost.ShowMessage("Step-14: Replug external power to the UUT",
                        "USB Type-C Functional - TD_4_1_2 Unpowered CC Voltage Test", MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly,
                        true, null, false, ResponseButton.No, 15, false);
                }
            }
            catch (Exception exp)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(exp);
            }
        }

        /// <summary>
        /// Get setup diagram for non-data regression test
        /// </summary>
        public string GetRegressionSetupDiagram()
        {
            // The non-data image is the default. It is replaced only when the cable or Gen2 board
            // reports Pass and HS validation is enabled. An exception is logged and the name
            // chosen so far is returned.
            string setupImgName = "Functional_Non_Data_Regression.JPEG";
            try
            {
                if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                        .GetStaticPortElement(USB_PD_Module_C2_Enums.C2_Cable_Connected) == Status.Pass ||
                    ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                        .GetStaticPortElement(USB_PD_Module_C2_Enums.C2_Gen2_Board_Connected) == Status.Pass)
                {
                    if (ModuleHelper.P_Func_EnableHSValidation)
                    {
                        setupImgName = "Functional_Vbus_Regression_Setup.png";
                    }
                }
            }
            catch (Exception exp)
            {
                FWHost.WriteToDebugLogger(DebugModeType.Error, "GetRegressionSetupDiagram -> " + exp.ToString());
            }

            return setupImgName;
        }

        /// <summary>
        /// validates Rp,Rd state state after removing source,cable
        /// </summary>
        /// <param name="dTimeInterval_Sec_Max">maximum time to check if state changes after removing source or cable</param>
        /// <param name="bIsRaising">true for Rp validation and false for Rd validation</param>
        /// <param name="dTimeInterval_Sec_Min">lower bound of validation time,step time, minimum timing requirement</param>
        public void ValidateRp_Rd_DisabledState(PDMessage msgDisabled, double dTimeInterval_Sec_Max, bool bIsRaising,
            PDTestResult rprdTestRes, double dTimeInterval_Sec_Min = -1)
        {
            try
            {
                if (msgDisabled != null)
                {
                    // A falling edge (Rd) is detected at 0.1 V above vRd_Default_Min, and a rising
                    // edge (Rp) at vOPEN_Default.
                    double threashold = PDSpecLimits.vRd_Default_Min + 0.1;
                    if (bIsRaising)
                        threashold = PDSpecLimits.vOPEN_Default;

                    var activeCC = GetVconn_or_ActiveCC_Line();
                    // Searches the active CC line from the disabled packet's start time, within
                    // dTimeInterval_Sec_Max, for the threshold crossing in the given direction. A
                    // tick count of zero or less means no crossing was found.
                    long Ticks = FWHost.RTDataManager.GetClockTickForValue((int)activeCC, msgDisabled.dStartTime,
                        dTimeInterval_Sec_Max, threashold, bIsRaising);
                    if (Ticks > 0)
                    {
                        double targetTime = FWHost.RTDataManager.GetTimeForTicks(Ticks);
                        // The difference in ms is used only for logging, and the difference in
                        // seconds is compared with the minimum. Example: start 1.200 s and
                        // crossing 1.245 s give 45 ms and 0.045 s.
                        double actDiff = (targetTime - msgDisabled.dStartTime) * 1000;
                        double actDiffInSec = targetTime - msgDisabled.dStartTime;

                        if (rprdTestRes != null)
                        {
                            // Only a result that is currently Pass is changed. It becomes
                            // NotApplicable, gets an empty description and takes the crossing time
                            // as its capture start, provided the minimum is negative (default -1,
                            // meaning no minimum) or the elapsed time reaches it.
                            if (rprdTestRes.TestResult == TestResult.Pass)
                            {
                                if (dTimeInterval_Sec_Min >= 0)
                                {
                                    if (actDiffInSec >= dTimeInterval_Sec_Min)
                                    {
                                        rprdTestRes.TestResult = TestResult.NotApplicable;
                                        rprdTestRes.TestDesc = "";
                                        rprdTestRes.dStartCapTime = targetTime;
                                    }
                                    else
                                    {
                                        // The crossing came before dTimeInterval_Sec_Min, for
                                        // example 0.045 s against a 0.05 s minimum. Only "-" is
                                        // logged and the result keeps its Pass state.
                                        FWHost.WriteToDebugLogger(DebugModeType.Error, "-",
                                            DebLogIdentifier.DefaultMsg);
                                    }
                                }
                                else
                                {
                                    rprdTestRes.TestResult = TestResult.NotApplicable;
                                    rprdTestRes.TestDesc = "";
                                    rprdTestRes.dStartCapTime = targetTime;
                                }
                            }


                            FWHost.WriteToDebugLogger(DebugModeType.Error,
                                "Diff : " + actDiff.ToString("#0.###") + "ms", DebLogIdentifier.DefaultMsg);
                        }
                    }
                    else
                    {
                        // When no crossing is found, the result is left untouched and only a
                        // placeholder difference is logged.
                        FWHost.WriteToDebugLogger(DebugModeType.Error, "Diff : -", DebLogIdentifier.DefaultMsg);
                    }
                }
                else
                {
                    FWHost.WriteToDebugLogger(DebugModeType.Error, "RpRdDetDisPacket : Null packet");
                }
            }
            catch (Exception exp)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(exp);
            }
        }

        /// <summary>
        /// Core level check shared by the validation methods. bIsVoltage only switches the unit
        /// letter in the text between V and A. The outcome goes into res, along with a capture
        /// window from dStTime to dStTime + dInterval.
        /// </summary>
        public void ValidateSignalLevel(double dMinVolt, double dMaxVolt, double dobtvoltage, PDTestResult res,
            double dStTime, double dInterval, bool bIsTstr = true, bool bIsVoltage = true, string strDesc = "",
            bool bGenericDesc = true)
        {
            try
            {
                if (res != null)
                {
                    string strerr = "V";
                    if (!bIsVoltage)
                        strerr = "A";
                    string strvalidationrange =
                        "Validation Range : " + dStTime.ToString("#0.###") + "sec to " +
                        (dStTime + dInterval).ToString("#0.###") + "sec";

                    string strexpectedvolt = "Expected voltage : Min = " + dMinVolt.ToString("#0.###") +
                                             strerr + " and Max = " + dMaxVolt.ToString("#0.###") + strerr;

                    // Negative readings are reported and compared as 0. A reading of -0.02
                    // therefore shows as 0 V and falls below any positive minimum.
                    if (dobtvoltage < 0)
                        dobtvoltage = 0;
                    strexpectedvolt += " . Obtained voltage = " + dobtvoltage.ToString("#0.###") + strerr;

                    // The minimum is also stored in the shared MinVoltValidation field, which the
                    // comparison below reads.
                    MinVoltValidation = dMinVolt;

                    // Both limits are inclusive. With limits 3.5 to 3.8, a reading of 3.62 gives
                    // NotApplicable, while 3.9 gives Fail when bIsTstr is true and Pass when it is
                    // false.
                    if (dobtvoltage >= MinVoltValidation && dobtvoltage <= dMaxVolt)
                        res.UpdateTestResult(TestResult.NotApplicable);
                    else
                    {
                        if (bIsTstr)
                            res.UpdateTestResult(TestResult.Fail);
                        else
                            res.UpdateTestResult(TestResult.Pass);
                    }

                    // The generic form adds the optional caller text, the time range and the
                    // expected-versus-obtained line to the result. The other form adds only the
                    // applied Vbus line to the result and sends the expected-versus-obtained line
                    // to the debug log.
                    if (bGenericDesc)
                    {
                        if (!string.IsNullOrEmpty(strDesc))
                            res.UpdateTestDesc(strDesc);
                        res.UpdateTestDesc(strvalidationrange);
                        res.UpdateTestDesc(strexpectedvolt);
                    }
                    else
                    {
                        string strappliedvoltage = "Applied Vbus Voltage : " + dobtvoltage.ToString("#0.###")
                                                                             + "V from " + dStTime.ToString("#0.###") +
                                                                             "S to " +
                                                                             (dStTime + dInterval).ToString(
                                                                                 "#0.###") + "S";
                        res.UpdateTestDesc(strappliedvoltage);
                        FWHost.WriteToDebugLogger(DebugModeType.Error, strexpectedvolt);
                    }

                    res.dStartCapTime = dStTime;
                    res.dStopCapTime = dStTime + dInterval;
                }
            }
            catch (Exception exp)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(exp);
            }
        }

        /// <summary>
        /// Validate max vbus voltage of 3.7V for suspend/resume of USB-C regression
        /// </summary>
        public PDTestResult ValidateVbusVoltageDuringRegression(PDMessage msgTstPt1,
            PDTestResult resRegStart, int msgStop, int globalStart = -1, bool isTester = false)
        {
            // MainRes collects one child result per regression step and is returned even when an
            // exception stops the analysis partway.
            var MainRes = new PDTestResult("Regression Sequence", "");
            try
            {
                // The 3.7 V indication is checked only while resRegStart is NotApplicable. The
                // CH3_HV_PMON channel is averaged over 10 ms starting 50 ms after msgTstPt1 and
                // must lie within 3.5 to 3.8 V. For example, a packet at 2.000 s is measured from
                // 2.050 s to 2.060 s.
                if (resRegStart != null && resRegStart.TestResult == TestResult.NotApplicable)
                {
                    if (msgTstPt1 != null)
                    {
                        //validate vbus control
                        double measureStartTime = msgTstPt1.dStartTime + 0.05;
                        double averageVolt = FWHost.RTDataManager.GetAverageValue(
                            (int)LSADC_Channel.CH3_HV_PMON, measureStartTime,
                            0.01, true);
                        ValidateSignalLevel(3.5, 3.8, averageVolt, resRegStart, measureStartTime, 0.01,
                            isTester);
                    }
                    else
                    {
                        resRegStart.UpdateTestResult(TestResult.Fail);
                        resRegStart.UpdateTestDesc("Vbus voltage to 3.7V indication is misisng");
                    }
                }

                // A stop index of zero or less means the end of the sequence was not found.
                // resRegStart is failed and no steps are analysed.
                if (msgStop <= 0)
                {
                    resRegStart.UpdateTestResult(TestResult.Fail);
                    resRegStart.UpdateTestDesc("End of sequence is missing");
                }
                else
                {
                    // Regression steps are Disabled-type messages whose ActualGlobalIndex lies
                    // strictly between globalStart and msgStop, with msgID above 7 and not 37. The
                    // default globalStart of -1 lets the range begin at index 0.
                    var RegMsgList = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.FindAll(x =>
                        x.msgTypeSec == MsgTypeSec.Disabled && x.ActualGlobalIndex < msgStop &&
                        x.ActualGlobalIndex > globalStart && x.msgID != 37 &&
                        x.msgID > 7);

                    if (RegMsgList != null)
                    {
                        // More than 30 matching steps fails the whole sequence with the count in
                        // the description. Zero steps gives NotApplicable.
                        if (RegMsgList.Count > 30)
                        {
                            MainRes.UpdateTestResult(TestResult.Fail);
                            MainRes.UpdateTestDesc(string.Format("Number of regression steps {0}", RegMsgList.Count));
                        }
                        else if (RegMsgList.Count == 0)
                        {
                            MainRes.UpdateTestResult(TestResult.NotApplicable);
                        }
                        else
                        {
                            // The expected msgID starts at 36, shown as 3.6 V after division by
                            // 10, and drops by one per message. With no gaps the i-th message must
                            // carry msgID 36 - i.
                            double uVoltStep = 36;
                            for (int i = 0; i < RegMsgList.Count; i++)
                            {
                                var res = new PDTestResult("Regression step :  " + (uVoltStep / 10).ToString("#0.###") + "V",
                                    "");
                                // The port two details are mapped onto each step's result together
                                // with the step message.
                                PDMessage stubPkt = m_ObjCommonConfi.UpdatePort_Two_Details_And_MapProtIndex(
                                    RegMsgList[i], null);
                                res.MapPacketDetails(RegMsgList[i], null, stubPkt, isTesterReq: false);

                                // A mismatching msgID fails the step as missing and skips its
                                // voltage checks. The expected value is lowered here and again at
                                // the end of the iteration, so expecting 34 and finding 33 makes
                                // the next expected value 32.
                                if (uVoltStep != RegMsgList[i].msgID)
                                {
                                    res.UpdateTestResult(TestResult.Fail);
                                    res.UpdateTestDesc("Regression step " + (uVoltStep / 10).ToString("#0.###") +
                                                       "V is missing");
                                    uVoltStep--;
                                }
                                else
                                {
                                    // The expected voltage is msgID in tenths of a volt, so msgID
                                    // 33 means 3.3 V. It is measured as a 10 ms average starting 5
                                    // ms after the step message.
                                    double uVoltExp = RegMsgList[i].msgID / (double)10;
                                    double averageVolt = FWHost.RTDataManager.GetAverageValue(
                                        (int)LSADC_Channel.CH3_HV_PMON, RegMsgList[i].dStartTime + 0.005,
                                        0.01, true);
                                    double dac_Step = uVoltExp / 10;
                                    dac_Step = 0.2;
                                    // The window is uVoltExp plus or minus dac_Step, fixed at 0.2
                                    // V. For msgID 33 that gives 3.1 to 3.5 V, and the non-generic
                                    // description is written to the step result.
                                    double dExpectedMin = uVoltExp - dac_Step;
                                    double dExpectedMax = uVoltExp + dac_Step;
                                    ValidateSignalLevel(dExpectedMin, dExpectedMax, averageVolt,
                                        res, RegMsgList[i].dStartTime + 0.005, 0.01, isTester, true, "", false);

                                    // Every step except the last is compared with the next
                                    // message. Both levels are 3 ms averages taken 3 ms after each
                                    // message start.
                                    double duration = 0.003;
                                    if (i + 1 < RegMsgList.Count)
                                    {
                                        double steptime = RegMsgList[i + 1].dStartTime - RegMsgList[i].dStartTime;
                                        double voltval1 = FWHost.RTDataManager.GetAverageValue(
                                            (int)LSADC_Channel.CH3_HV_PMON,
                                            RegMsgList[i].dStartTime + duration, duration, true);
                                        double voltval2 = FWHost.RTDataManager.GetAverageValue(
                                            (int)LSADC_Channel.CH3_HV_PMON,
                                            RegMsgList[i + 1].dStartTime + duration, duration, true);
                                        double voltdiff = Math.Abs(voltval1 - voltval2);
                                        FWHost.WriteToDebugLogger(DebugModeType.Error,
                                            $"Step: {uVoltStep} and delta {voltdiff.ToString("#0.###")}V \n" +
                                            $"{RegMsgList[i + 1].dStartTime} and {RegMsgList[i].dStartTime}");
                                        double minStep = 0.01;
                                        // The level change must lie between 0.01 V and dac_Step
                                        // (0.2 V), both inclusive. For example, 3.30 V to 3.20 V
                                        // gives 0.1 V and passes, while 0.005 V or 0.25 V fails.
                                        if (voltdiff < minStep || voltdiff > dac_Step)
                                        {
                                            res.UpdateTestResult(TestResult.Fail);
                                            res.UpdateTestDesc("Voltage step difference " + voltdiff.ToString("#0.###") +
                                                               "V");
                                        }

                                        // Step spacing must lie between 90 and 110 ms, both
                                        // inclusive. Messages at 1.000 s and 1.105 s give 105 ms
                                        // and pass, while 1.000 s and 1.120 s give 120 ms and
                                        // fail.
                                        if (steptime < 0.09 || steptime > 0.11)
                                        {
                                            res.UpdateTestResult(TestResult.Fail);
                                            res.UpdateTestDesc("Unexpected time difference between regression steps " +
                                                               (steptime * 1000).ToString("#0.###") + "ms");
                                        }
                                    }
                                }

                                uVoltStep--;
                                // Each step result is added to MainRes whatever its outcome, so
                                // the report lists every detected step.
                                MainRes.AddTest(res);
                            }
                        }
                    }
                    else
                    {
                        //dont flag fail in this case
                        MainRes.UpdateTestResult(TestResult.NotApplicable);
                    }
                }
            }
            catch (Exception exp)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(exp);
            }

            return MainRes;
        }

        #endregion
    }
}
