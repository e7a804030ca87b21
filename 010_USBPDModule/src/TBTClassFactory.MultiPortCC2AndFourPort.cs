/*
 * Runs Thunderbolt power-capacity tests across more than one tester port, using port state held in
 * static ModuleHelper lists. The CC2 multiport routine attaches port B, then walks port A's source
 * PDOs while port B holds its first PDO under load, and nests each pass's request and load results
 * under one parent PDTestResult before resetting loads and controller mode after its try block.
 * The four-port entry checks calibration, device type, test case and port count, and asks the
 * operator before running the four-port routine. That routine prechecks for two distinct tester
 * addresses, starts an external helper program and exchanges JSON lines with it over a named pipe.
 * A separate routine disposes the Ethernet link and reinitialises it for controller indexes 0 and
 * 1.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;


using TestCaseHelper;
using TestCases = TestCaseHelper.ComplianceTestEnum;
using SelvaDex;
using AppFrameWork;
using System.Reflection;
using BeltaRex;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.IO.Pipes;
using USB_PDModule.TBT;
using Newtonsoft.Json;
using System.IO;
using AppFrameWork.WebAppModels.Thunderbolt;

namespace USB_PDModule
{
    public partial class TBTClassFactory
    {
        /// <summary>
        /// Runs only when at least two TBT ports are configured. Port B is attached and its PDOs
        /// read first. Each loop pass requests and loads port B's first PDO, then requests, loads
        /// and reads one port A PDO, adding both per-PDO results to cc1Result, which is finally
        /// added to cc2MainHostTestResult. Example: with three port A PDOs the passes use A indexes
        /// 0, 1 and 2, each paired with port B index 0. Loads and controller mode are reset after
        /// the try block even when it threw.
        /// </summary>
        private void TBT_2_9_Power_Capacity_Host_with_MultiPort_CC2_Execution(PDTestResult cc2MainHostTestResult, string testCaseEnum, string displayName, bool isCCLineFlip)
        {
            // Passed to the port B grid update; the port A grid update is given 0.3 instead.
            double finalcond = 0.2;

            try
            {
                PDMessage pdMsg_PortA_Request = null;
                PDMessage pdMsg_PortB_Request = null;
                PDMessage pdMsg_PortA_Accept = null;
                PDTestResult testResults_ForPortA = null;
                PDTestResult testResults_ForPortB = null;
                // Gathers the whole run: the port A attach verdict, the max-PDO check, errors, and
                // each pass's port A and port B results.
                PDTestResult cc1Result = new PDTestResult(displayName + "_CCLineFlip_TBT_PortA_And_Non_TBT_PortB", "");

                // portBPDOIndex is reset to 0 after every pass and never advanced;
                // sourcePDOIndex_A counts completed port A passes and drives the loop;
                // portAPDOIndex and sourcePDOIndex_B are returned and passed back by the
                // ReadLoadOnHost calls; the grid indexes carry the next grid row between grid
                // updates.
                int portAPDOIndex = 0;
                int portBPDOIndex = 0;
                int portAGridIndex = 0;
                int portBGridIndex = 0;
                int sourcePDOIndex_A = 0;
                int sourcePDOIndex_B = 0;

                bool enableALO = true;




                // With fewer than two ports nothing is tested and only the cleanup after the try
                // block runs.
                if ((int)ModuleHelper.TbtPortNo >= 2)
                {
                    // Empties the static CC-flip data lists of both ports so earlier contents are
                    // not mixed with this run.
                    ModuleHelper.objportAdatalst_CClineFlip.Clear();
                    ModuleHelper.objportBdatalst_CClineFlip.Clear();

                    // Thunderbolt mode is set and port B detached with the communication side set
                    // to true; the side is then switched to false before port B is attached again.
                    SetPort_Communication(true);
                    objComm.objTester.SetControllerConfiguration(ControllerConfigEnum.ThunderboltMode);
                    objComm.WaitFor(500);
                    m_multiPortHelper.SimulateDetach_PortB();
                    objComm.WaitFor(500);
                    SetPort_Communication(false);
                    AttachPortB(displayName, isCCLineFlip);

                    // Port number 2 here and 1 below select port B and port A in the helper calls.
                    // If port B's attach fails, the loop is skipped and cc1Result is never added
                    // to the parent result.
                    if (m_multiPortHelper.Validate_DUT_Attach(cc1Result, 2))
                    {
                        //Get Port_B PDO
                        m_multiPortHelper.UpdatePDOFromLatestCapabilities(2, true);

                        // && binds tighter than ||, so the loop runs while port B has PDOs and
                        // either port A's index is still inside its list or port A's list is
                        // empty. The empty case lets the first pass run before port A has been
                        // attached and read.
                        while (ModuleHelper.SourcePDOs_PortB.Count > 0 && sourcePDOIndex_A < ModuleHelper.SourcePDOs_PortA.Count ||
                               ModuleHelper.SourcePDOs_PortB.Count > 0 && ModuleHelper.SourcePDOs_PortA.Count == 0)
                        {
                            //Fill PDOs in Grid
                            portBGridIndex = m_multiPortHelper.Update_Host_And_Device_MainPortB_PDOstoGrid(portBGridIndex, portBPDOIndex, isCCLineFlip, finalcond, enableALO);
                            SetPort_Communication(false);
                            // Example: PsIndex 0 at 5 V and 3 A gives "..._Port_B_PDO#1_5V_3A";
                            // the "#0.##" format keeps up to two decimals and drops trailing
                            // zeros, so 3.25 stays "3.25".
                            testResults_ForPortB = new PDTestResult(testCaseEnum + "_Port_B_PDO#" + (ModuleHelper.SourcePDOs_PortB[portBPDOIndex].PsIndex + 1).ToString() + "_" + ModuleHelper.SourcePDOs_PortB[portBPDOIndex].Voltage.ToString("#0.##") + "V_" + ModuleHelper.SourcePDOs_PortB[portBPDOIndex].Current.ToString("#0.##") + "A", "");

                            // Because portBPDOIndex is always 0 here, port B requests its first
                            // listed PDO on every pass.
                            SendPortBRequest(portBPDOIndex, false);

                            List<PDMessage> msglist_B = m_multiPortHelper.GetUpdatedMsgList(2);
                            // The PDO number looked for is the 1-based PsIndex + 1. The out
                            // messages are assigned again by the port A request parsing later in
                            // the pass.
                            var status_for_RequestB = m_multiPortHelper.GetRequestPacket_PortBWithoutCurrentValidation(msglist_B, ModuleHelper.SourcePDOs_PortB[portBPDOIndex].PsIndex + 1, out pdMsg_PortB_Request, out pdMsg_PortA_Request);

                            if (status_for_RequestB.Status)
                            {

                                // Passed as the vconnPwr argument of ApplyLoadOnHost_NonTBT_PortB,
                                // replacing its 1.5 default; the load current itself is the PDO's
                                // current.
                                double portBCur = 1.0;
                                double Cur_IndexB;
                                Cur_IndexB = Cur_IndexB = ModuleHelper.SourcePDOs_PortB[portBPDOIndex].Current;
                                ApplyLoadOnHost_NonTBT_PortB(Cur_IndexB, isCCLineFlip, portBCur);

                                // Only the first pass attaches port A, checks its attach and reads
                                // its PDOs; later passes reuse that list and go straight to the
                                // port A request.
                                if (sourcePDOIndex_A == 0)
                                {
                                    AttachPortA(displayName, true, isCCLineFlip);

                                    PDTestResult cc2resultA = new PDTestResult("TBT PortA and Non TBT PortB", "");

                                    if (m_multiPortHelper.Validate_DUT_Attach(cc2resultA, 1))
                                    {
                                        // Copies the port A attach verdict and description into
                                        // cc1Result unless the verdict was left NOT_CHECKED.
                                        if (cc2resultA != null && cc2resultA.TestResult != TestResult.NOT_CHECKED)
                                        {
                                            cc1Result.UpdateTestResult(cc2resultA.TestResult);
                                            cc1Result.UpdateTestDesc(cc2resultA.TestDesc);
                                        }

                                        //Get Port_A PDO
                                        m_multiPortHelper.UpdatePDOFromLatestCapabilities(1, true);

                                        // If port A reports no PDOs, only an error is recorded and
                                        // sourcePDOIndex_A stays 0, which ends the loop once the
                                        // results of this pass are added.
                                        if (ModuleHelper.SourcePDOs_PortA.Count > 0)
                                        {


                                            // Inside the first-pass branch this condition holds,
                                            // so the max-PDO check against both ports' lists runs
                                            // once per run.
                                            if (sourcePDOIndex_A == 0)
                                            {
                                                ModuleHelper.Validate_Thunderbolt_MaxPDO(true, ModuleHelper.SourcePDOs_PortA, ModuleHelper.SourcePDOs_PortB, cc1Result, "");
                                            }

                                            // Switches the communication side to true before the
                                            // port A grid update and request, mirroring false
                                            // before the port B steps.
                                            SetPort_Communication(true);
                                            //Fill PDOs in Grid
                                            portAGridIndex = m_multiPortHelper.Update_Host_And_Device_SidePortA_PDOstoGrid(portAGridIndex, sourcePDOIndex_A, isCCLineFlip, 0.3);

                                            // Named the same way as the port B result, using port
                                            // A's PDO number, voltage and current.
                                            testResults_ForPortA = new PDTestResult(testCaseEnum + "_Port_A_PDO#" + (ModuleHelper.SourcePDOs_PortA[sourcePDOIndex_A].PsIndex + 1).ToString() + "_" + ModuleHelper.SourcePDOs_PortA[sourcePDOIndex_A].Voltage.ToString("#0.##") + "V_" + ModuleHelper.SourcePDOs_PortA[sourcePDOIndex_A].Current.ToString("#0.##") + "A", "");

                                            SendPortARequest(sourcePDOIndex_A);
                                            // The port B message-list variable is reused for port
                                            // A's messages (port number 1).
                                            msglist_B = m_multiPortHelper.GetUpdatedMsgList(1);
                                            var status_for_RequestA = m_multiPortHelper.GetRequestPacket_PortAWithoutCurrentValidation(msglist_B, ModuleHelper.SourcePDOs_PortA[sourcePDOIndex_A].PsIndex + 1, out pdMsg_PortA_Request, out pdMsg_PortB_Request, out pdMsg_PortA_Accept);

                                            if (status_for_RequestA.Status)
                                            {
                                                // The port A load is set to 0 first and then to the
                                                // PDO's current before the loaded reading is taken.
                                                double Cur_At_IndexA = 0.0;
                                                ApplyLoadOnHostPortA(Cur_At_IndexA, isCCLineFlip);

                                                Cur_At_IndexA = ModuleHelper.SourcePDOs_PortA[sourcePDOIndex_A].Current;
                                                ApplyLoadOnHostPortA(Cur_At_IndexA, isCCLineFlip);

                                                // Returns the next portAPDOIndex, which the later
                                                // ReadLoadOnHostPortA call in this pass receives.
                                                portAPDOIndex = ReadLoadOnHostPortA(testResults_ForPortA, portAPDOIndex, sourcePDOIndex_A, Cur_At_IndexA, isCCLineFlip, true);

                                            }
                                            else
                                                ValidateRequestAMS(msglist_B, testResults_ForPortA, ModuleHelper.SourcePDOs_PortA[sourcePDOIndex_A].PsIndex + 1);

                                            // Port B is read twice while port A is still loaded,
                                            // with sourcePDOIndex_B passed from the first call
                                            // into the second.
                                            sourcePDOIndex_B = ReadLoadOnHostPortB(testResults_ForPortB, sourcePDOIndex_B, portBPDOIndex, Cur_IndexB, isCCLineFlip, true);
                                            sourcePDOIndex_B = ReadLoadOnHostPortB(testResults_ForPortB, sourcePDOIndex_B, portBPDOIndex, Cur_IndexB, isCCLineFlip, true);

                                            // After both loads are disabled, port A is read once
                                            // more with 0 current and PDO index 0.
                                            DisableLoadInPortB_PortA();
                                            portAPDOIndex = ReadLoadOnHostPortA(testResults_ForPortA, portAPDOIndex, 0, 0.0, isCCLineFlip, true);

                                            // Advancing sourcePDOIndex_A moves the loop to the
                                            // next port A PDO; resetting portBPDOIndex keeps port
                                            // B on its first PDO.
                                            sourcePDOIndex_A++;
                                            portBPDOIndex = 0;

                                        }
                                        else
                                        {
                                            cc1Result.UpdateTestResult(TestResult.ERROR);
                                            cc1Result.UpdateTestDesc("PortA: PD-Contract not negotiated");
                                        }
                                    }
                                    else
                                    {
                                        // Reached when port A's attach check fails: the port B
                                        // message list is checked into the port B result, and
                                        // sourcePDOIndex_A stays 0, so the loop ends after this
                                        // pass.
                                        ValidateRequestAMS(msglist_B, testResults_ForPortB, ModuleHelper.SourcePDOs_PortB[portBPDOIndex].PsIndex + 1);
                                    }

                                }
                                else
                                {
                                    // Later passes repeat the port A sequence of the first pass,
                                    // without the attach, attach check or max-PDO check.
                                    SetPort_Communication(true);
                                    //Fill PDOs in Grid
                                    portAGridIndex = m_multiPortHelper.Update_Host_And_Device_SidePortA_PDOstoGrid(portAGridIndex, sourcePDOIndex_A, isCCLineFlip, 0.3);

                                    testResults_ForPortA = new PDTestResult(testCaseEnum + "_Port_A_PDO#" + (ModuleHelper.SourcePDOs_PortA[sourcePDOIndex_A].PsIndex + 1).ToString() + "_" + ModuleHelper.SourcePDOs_PortA[sourcePDOIndex_A].Voltage.ToString("#0.##") + "V_" + ModuleHelper.SourcePDOs_PortA[sourcePDOIndex_A].Current.ToString("#0.##") + "A", "");

                                    SendPortARequest(sourcePDOIndex_A);
                                    msglist_B = m_multiPortHelper.GetUpdatedMsgList(1);
                                    var status_for_RequestA = m_multiPortHelper.GetRequestPacket_PortAWithoutCurrentValidation(msglist_B, ModuleHelper.SourcePDOs_PortA[sourcePDOIndex_A].PsIndex + 1, out pdMsg_PortA_Request, out pdMsg_PortB_Request, out pdMsg_PortA_Accept);

                                    if (status_for_RequestA.Status)
                                    {
                                        double Cur_At_IndexA = 0.0;
                                        ApplyLoadOnHostPortA(Cur_At_IndexA, isCCLineFlip);

                                        Cur_At_IndexA = ModuleHelper.SourcePDOs_PortA[sourcePDOIndex_A].Current;
                                        ApplyLoadOnHostPortA(Cur_At_IndexA, isCCLineFlip);

                                        portAPDOIndex = ReadLoadOnHostPortA(testResults_ForPortA, portAPDOIndex, sourcePDOIndex_A, Cur_At_IndexA, isCCLineFlip, true);
                                    }
                                    else
                                        ValidateRequestAMS(msglist_B, testResults_ForPortA, ModuleHelper.SourcePDOs_PortA[sourcePDOIndex_A].PsIndex + 1);

                                    sourcePDOIndex_B = ReadLoadOnHostPortB(testResults_ForPortB, sourcePDOIndex_B, portBPDOIndex, Cur_IndexB, isCCLineFlip, true);
                                    sourcePDOIndex_B = ReadLoadOnHostPortB(testResults_ForPortB, sourcePDOIndex_B, portBPDOIndex, Cur_IndexB, isCCLineFlip, true);
                                    DisableLoadInPortB_PortA();
                                    portAPDOIndex = ReadLoadOnHostPortA(testResults_ForPortA, portAPDOIndex, 0, 0.0, isCCLineFlip, true);
                                    sourcePDOIndex_A++;
                                    portBPDOIndex = 0;
                                }

                                // Both of this pass's per-port results are added under cc1Result
                                // before the loop decides whether to continue.
                                AddTestResult(cc1Result, testResults_ForPortA);
                                AddTestResult(cc1Result, testResults_ForPortB);

                                // A first pass that did not complete leaves sourcePDOIndex_A at 0.
                                if (sourcePDOIndex_A == 0)
                                    break;
                            }
                            else
                            {
                                // A failed port B request stops the loop; results from earlier
                                // passes stay in cc1Result, but none from this pass are added.
                                cc1Result.UpdateTestDesc("Port B PDO list not updated. Please check capture");
                                cc1Result.UpdateTestResult(TestResult.ERROR);
                                break;
                            }
                        }

                        // Reached only when port B's attach check passed, so the parent result
                        // gets cc1Result only in that case.
                        AddTestResult(cc2MainHostTestResult, cc1Result);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception ends the test and is only logged; Ra on CC1 is turned off here and
                // again in the cleanup below.
                objComm.EnableRa_CC1 = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "TBTPwrtesting-> TBT_5_2_Power_Capacity_for_Device_CC1Vconn()" + e, DebLogIdentifier.DEBUGLOG);
            }

            // Cleanup after the try/catch runs whether or not an exception was caught; eloads 1
            // and 3 are reconfigured with zero settings on the current port.
            objtester.ConfigEload(1, 0, false, 0, false, 100, VCONNLoading.EXT_RES, true);
            objtester.ConfigEload(3, 0, false, 0, false, 100, VCONNLoading.EXT_RES, true);
            if ((int)ModuleHelper.TbtPortNo >= 2)
            {
                // Eloads 4 and 2 are configured through PORT2, then the port is set back to PORT1
                // for the remaining steps.
                PD_Controller.CommPORT = CommunicationPORT.PORT2;
                objtester.ConfigEload(4, 0, false, 0, false, 100, VCONNLoading.EXT_RES, true);
                objtester.ConfigEload(2, 0, false, 0, false, 100, VCONNLoading.EXT_RES, true);
                PD_Controller.CommPORT = CommunicationPORT.PORT1;
            }
            objComm.EnableRa_CC1 = false;
            // Port B is detached, PORT1 and Thunderbolt mode are restored, and ConfigEload(false)
            // is the final step.
            m_multiPortHelper.SimulateDetach_PortB();
            PD_Controller.CommPORT = CommunicationPORT.PORT1;
            objtester.SetControllerConfiguration(ControllerConfigEnum.ThunderboltMode);
            objtester.ConfigEload(false);
        }
        /// <summary>
        /// Switches the communication side to false, as the main routine does before its port B
        /// steps, configures the non-TBT port B load with portBCur, the given VCONN power and CC
        /// orientation, then waits 500 ms before returning. Exceptions are only logged, so a caller
        /// cannot tell whether the load was applied.
        /// </summary>
        private void ApplyLoadOnHost_NonTBT_PortB(double portBCur, bool isCCLineFlip = false, double vconnPwr = 1.5)
        {
            try
            {
                SetPort_Communication(false);

                int shortTime = 500;
                m_multiPortHelper.EloadConfigurationIn_NonTBT_PortB(true, portBCur, true, false, vconnPwr, isCCLineFlip);
                objComm.WaitFor(shortTime);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, e + "", DebLogIdentifier.DEBUGLOG);
            }
        }

        /// <summary>
        /// Chooses the four-port test to run from the device type and test case. On a C2 controller
        /// a non-positive calibration entry fails the test before anything runs. Host or Device
        /// capacity tests need FourPort and the operator's OK on a setup image; mismatched type and
        /// test pairs, other port counts and Cancel record DRYRUN. Being async void, the method
        /// returns to its caller at the first unfinished await and cannot be awaited; exceptions
        /// are only logged here.
        /// </summary>
        public async void TBT_Power_Capacity_Host_And_Device_Four_Port_Execution(TestCaseDetails testObj)
        {
            try
            {
                if (FWAppObj.FWHost.ApplicationType == AppType.C2)
                {
                    // Dividing by 20.0 keeps the sign, so the check fails for any stored value at
                    // or below zero.
                    if ((PD_Helper.BoardCaliData.NoiseCalData.NoiseCalData[18] / 20.0) <= 0)
                    {
                        DialogResult dialogres = FWAppObj.FWHost.ShowMessage("C2 Controller requires calibration to run Thunderbolt test cases, contact Fabrikam support (" + FWAppObj.FWHost.SupportEmailID + ") for further details.", null, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, ResponseButton.NONE, 15);
                        testObj.TestResultObject.UpdateTestResult(TestResult.FAILED);
                        testObj.TestResultObject.UpdateTestDesc("C2 Controller requires calibration  to run Thunderbolt test cases, contact Fabrikam support (" + FWAppObj.FWHost.SupportEmailID + ") for further details.");
                        return;
                    }
                }
                // The host and device blocks are separate if statements rather than one else-if
                // chain, so each condition is checked in turn.
                if (ModuleHelper.TbtDevicetyp == TBTDeviceType.Host && (int)testObj.TestCaseEnum == (int)TestCases.TBT_4Port_HostPowerCapacity)
                {
                    if (ModuleHelper.TbtPortNo == PortCount.FourPort)
                    {
                        string tbtSetupImage = string.Empty;
                        tbtSetupImage = m_multiPortHelper.GetTBTPortImage(ModuleHelper.TbtPortNo);
                        // Only an OK reply starts the test; any other reply records DRYRUN.
                        WebUIMessageReply response = FWAppObj.FWHost.ShowMessage(string.Format("Please connect {0} to Controller as per image. Click OK to proceed or Cancel to skip the test execution.", OriginType.PDO.DeclaredName()), tbtSetupImage, ModuleHelper.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, true, ResponseButton.CANCEL, 400);
                        if (response.ResponseButton == ResponseButton.OK)
                        {
                            // Task.WhenAll over a single task behaves like awaiting that task
                            // directly.
                            Task tbtHostExecution = TBT_2_11_Power_Capacity_Host_Or_Device_Four_Port_Test(testObj);
                            await Task.WhenAll(tbtHostExecution);
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "User clicked Cancel in the UUT selection", DebLogIdentifier.DEBUGLOG);
                            testObj.TestResultObject.UpdateTestResult(TestResult.DRYRUN);
                            testObj.TestResultObject.UpdateTestDesc("User clicked Cancel in the UUT selection");
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.DRYRUN);
                        testObj.TestResultObject.UpdateTestDesc(string.Format("This test case is not applicable for {0}.", ModuleHelper.TbtPortNo.DeclaredName()));
                    }
                }
                else if (ModuleHelper.TbtDevicetyp == TBTDeviceType.Host && (int)testObj.TestCaseEnum == (int)TestCases.TBT_4Port_DevicePowerCapacity)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.DRYRUN);
                    testObj.TestResultObject.UpdateTestDesc("Device test cases is not applicable for Host TBT type.");
                }

                if (ModuleHelper.TbtDevicetyp == TBTDeviceType.Device && (int)testObj.TestCaseEnum == (int)TestCases.TBT_4Port_DevicePowerCapacity)
                {
                    if (ModuleHelper.TbtPortNo == PortCount.FourPort)
                    {
                        string tbtSetupImage = string.Empty;
                        tbtSetupImage = m_multiPortHelper.GetTBTPortImage(ModuleHelper.TbtPortNo);
                        WebUIMessageReply response = FWAppObj.FWHost.ShowMessage(string.Format("Please connect {0} to Controller as per image. Click OK to proceed or Cancel to skip the test execution.", OriginType.PDO.DeclaredName()), tbtSetupImage, ModuleHelper.AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, true, ResponseButton.CANCEL, 400);
                        if (response.ResponseButton == ResponseButton.OK)
                        {
                            Task tbtDeviceExecution = TBT_2_11_Power_Capacity_Host_Or_Device_Four_Port_Test(testObj);
                            await Task.WhenAll(tbtDeviceExecution);
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "User clicked Cancel in the UUT selection", DebLogIdentifier.DEBUGLOG);
                            testObj.TestResultObject.UpdateTestResult(TestResult.DRYRUN);
                            testObj.TestResultObject.UpdateTestDesc("User clicked Cancel in the UUT selection");
                        }

                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.DRYRUN);
                        testObj.TestResultObject.UpdateTestDesc(string.Format("This test case is not applicable for {0}.", ModuleHelper.TbtPortNo.DeclaredName()));
                    }
                }
                else if (ModuleHelper.TbtDevicetyp == TBTDeviceType.Device && (int)testObj.TestCaseEnum == (int)TestCases.TBT_4Port_HostPowerCapacity)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.DRYRUN);
                    testObj.TestResultObject.UpdateTestDesc("Host test cases is not applicable for Device TBT type.");
                }

                if (ModuleHelper.TbtDevicetyp == TBTDeviceType.Host && (int)testObj.TestCaseEnum == (int)TestCases.TBT_4Port_Host_Sleep_Mode_Pwr_Capability)
                {
                    // The sleep-mode capability test runs with no operator prompt and no
                    // port-count check; the four-port precheck still applies inside the test
                    // routine.
                    Task tbtHostExecution = TBT_2_11_Power_Capacity_Host_Or_Device_Four_Port_Test(testObj);
                    await Task.WhenAll(tbtHostExecution);
                }


                if (ModuleHelper.TbtDevicetyp == TBTDeviceType.Host && (int)testObj.TestCaseEnum == (int)TestCases.TBT_4Port_Host_PwrCapacity_In_Sleep_Mode)
                {
                    string tbtSetupImage = string.Empty;
                    tbtSetupImage = m_multiPortHelper.GetTBTPortImage(ModuleHelper.TbtPortNo);
                    string sleepmodeInfo = "Please switch the Host DUT to sleep mode.Click OK to proceed or Cancel to skip the test execution";

                    // Asks the operator to put the host into sleep first; only DialogResult.OK
                    // starts the test.
                    DialogResult result = FWAppObj.FWHost.ShowMessage(sleepmodeInfo, string.Format("{0}", testObj.TestCaseEnum.DeclaredName()), MessageBoxButtons.OKCancel, MessageBoxIcon.Information, MessageBoxDefaultButton.Button3, MessageBoxOptions.DefaultDesktopOnly, true, null, true, ResponseButton.NONE, 400);
                    if (result == DialogResult.OK)
                    {
                        Task tbtHostExecution = TBT_2_11_Power_Capacity_Host_Or_Device_Four_Port_Test(testObj);
                        await Task.WhenAll(tbtHostExecution);
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "User clicked Cancel in the UUT selection", DebLogIdentifier.DEBUGLOG);
                        testObj.TestResultObject.UpdateTestResult(TestResult.DRYRUN);
                        testObj.TestResultObject.UpdateTestDesc("User clicked Cancel in the UUT selection");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "TBT_5_2_Power_Capacity_Host_And_Device_Execution()" + ex, DebLogIdentifier.DEBUGLOG);
            }
        }

        /// <summary>
        /// Returns false and records DRYRUN when fewer than two tester addresses are stored or the
        /// first two are equal; otherwise it returns true. Only entries 0 and 1 are compared, so
        /// ["x","y","x"] passes. An exception is logged and leaves the result true.
        /// </summary>
        private bool TBTFourPortconnectionPreCheck(TestCaseDetails testDetails)
        {
            bool status = true;

            try
            {
                if (ModuleHelper.IpAddsStore.Count > 1)
                {
                    if (ModuleHelper.IpAddsStore[0] == ModuleHelper.IpAddsStore[1])
                    {
                        FWAppObj.FWHost.ShowMessage("Tester 1 and Tester 2 are both connected with same IP address", null, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, ResponseButton.NONE, 15);
                        testDetails.TestResultObject.UpdateTestResult(TestResult.DRYRUN);
                        testDetails.TestResultObject.UpdateTestDesc("Tester 1 and Tester 2 are both connected with same IP address\"");
                        status = false;
                        return status;
                    }
                }
                else
                {
                    FWAppObj.FWHost.ShowMessage($"TBT Four Port Testcase require two C2-EPR, contact Fabrikam support ({FWAppObj.FWHost.SupportEmailID}) for further details.", null, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, ResponseButton.NONE, 15);
                    testDetails.TestResultObject.UpdateTestResult(TestResult.DRYRUN);
                    testDetails.TestResultObject.UpdateTestDesc("TBT Four Port Testcase require two C2-EPR Unit connected");
                    status = false;
                    return status;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{MethodBase.GetCurrentMethod().Name }{ex}", DebLogIdentifier.DEBUGLOG);
            }

            return status;
        }

        /// <summary>
        /// Runs the four-port test in an external helper program and collects its verdicts over a
        /// named pipe. The method contains no await, so the whole exchange runs synchronously on
        /// the caller's thread before the returned task completes. One JSON request line goes out;
        /// each JSON result line that comes back updates the result and is answered with "Execution
        /// done". "exit", end of stream or a dropped connection ends the exchange. Nothing happens
        /// if the precheck fails or the process does not start.
        /// </summary>
        private async Task TBT_2_11_Power_Capacity_Host_Or_Device_Four_Port_Test(TestCaseDetails testDetails)
        {
            try
            {


                bool prechecks = TBTFourPortconnectionPreCheck(testDetails);

                if (prechecks == true)
                {
                    Process apiScriptProcess = new Process();
                    // The path is written with backslashes and converted to the platform's
                    // directory separator.
                    apiScriptProcess.StartInfo.FileName = (FWAppObj.FWHost.AppDataFolder + @"API\Tbt_Libraries\C2APIScript.exe").Replace('\\', Path.DirectorySeparatorChar);
                    // Started directly (no shell): Mono finds no shell handler for a program file.
                    apiScriptProcess.StartInfo.UseShellExecute = false;
                    bool processStarted = apiScriptProcess.Start();

                    if (processStarted)
                    {
                        string clientPipeConnectionString = "FourPortPipe";

                        using (NamedPipeServerStream server = new NamedPipeServerStream(clientPipeConnectionString))
                        {
                            Console.WriteLine("Waiting for client connection...");
                            // Blocks with no timeout until a client opens this pipe name, so the
                            // helper started above must connect or this call never returns.
                            server.WaitForConnection();

                            Console.WriteLine("Client connected.");
                            bool isSendAllReqObj = false;

                            using (StreamWriter writer = new StreamWriter(server))
                            using (StreamReader reader = new StreamReader(server))
                            {
                                while (true)
                                {
                                    // The request is sent only on the first loop pass; it carries
                                    // the test details and a report path set from the current test
                                    // ID.
                                    if (!isSendAllReqObj)
                                    {
                                        TBTObjectService tbtObjectService = new TBTObjectService(true, testDetails);
                                        tbtObjectService.SetReportPath(objComm.m_testID);
                                        // Json.NET's default formatting adds no line breaks, so
                                        // the whole object goes out as one line, matching the
                                        // line-based reads below.
                                        string jsonObj = JsonConvert.SerializeObject(tbtObjectService);
                                        writer.WriteLine(jsonObj);
                                        writer.Flush();
                                        isSendAllReqObj = true;
                                    }

                                    if (server.IsConnected)
                                    {
                                        // ReadLine blocks until the helper writes. An empty line
                                        // is skipped; null, the end of the pipe (a closed pipe can
                                        // still report connected), ends the loop as "exit" does.
                                        string jsonString = reader.ReadLine();

                                        if (jsonString == string.Empty)
                                        {
                                            continue;
                                        }

                                        if (jsonString == null || jsonString == "exit")
                                        {
                                            writer.Close();
                                            reader.Close();
                                            break; // Exit the loop
                                        }

                                        // Checked again because the client can disconnect while
                                        // the line is read; such a line is dropped, and the next
                                        // pass leaves through the else branch below.
                                        if (server.IsConnected)
                                        {
                                            // Process the received message
                                            TBTTestData resultData = JsonConvert.DeserializeObject<TBTTestData>(jsonString);

                                            // A line that deserializes to null, such as the JSON
                                            // text null, leaves the result unchanged but is still
                                            // acknowledged. Malformed JSON throws, which ends the
                                            // exchange through the outer catch.
                                            if (resultData != null)
                                            {
                                                testDetails.TestResultObject.UpdateTestResult(resultData.TestResult);
                                                testDetails.TestResultObject.UpdateTestDesc(resultData.TestDesc);
                                            }

                                            // Sent after every processed line, whether or not it
                                            // carried a result.
                                            jsonString = "Execution done";
                                            writer.WriteLine(jsonString);
                                            writer.Flush();
                                        }

                                    }
                                    else
                                    {
                                        writer.Close();
                                        reader.Close();
                                        break; // Exit the loop
                                    }
                                }

                                // The writer and reader have already been closed by the time the
                                // loop exits.
                                server.Close();
                            }

                            Console.WriteLine("Connection closed.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, $"{MethodBase.GetCurrentMethod().Name}{ex}", DebLogIdentifier.DEBUGLOG);
            }
        }

        /// <summary>
        /// Closes and reopens the Ethernet link for both controller indexes, leaving index 0
        /// selected on success. Exceptions are logged and can leave either index selected.
        /// </summary>
        private void ReconnectHardware()
        {
            try
            {

                // Dispose runs once under the current index and again after the index is flipped
                // between 0 and 1; for any other index only this first call runs.
                PD_Controller.EthernetCommunication.Dispose();

                if (FWAppObj.FWHost.Controller_Index == 0)
                {
                    FWAppObj.FWHost.Controller_Index = 1;
                    PD_Controller.EthernetCommunication.Dispose();
                }
                else if (FWAppObj.FWHost.Controller_Index == 1)
                {
                    FWAppObj.FWHost.Controller_Index = 0;
                    PD_Controller.EthernetCommunication.Dispose();
                }




                // Both controllers are then set up in the same order, index 0 then 1: select the
                // index, call SetHardwareInfo with it, InitilizePort, and set streamer buffers for
                // all ports.
                FWAppObj.FWHost.Controller_Index = 0;
                PD_Helper.SetHardwareInfo(0);
                PD_Controller.EthernetCommunication.InitilizePort();
                objtester.SetStreamerBufferSize(STREAMER_BUFFER_SIZE.PORT_ALL);

                FWAppObj.FWHost.Controller_Index = 1;
                PD_Helper.SetHardwareInfo(1);
                PD_Controller.EthernetCommunication.InitilizePort();
                objtester.SetStreamerBufferSize(STREAMER_BUFFER_SIZE.PORT_ALL);

                // Index 0 is selected again whatever it was on entry, so later calls go to the
                // first controller.
                FWAppObj.FWHost.Controller_Index = 0;
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, $"{MethodBase.GetCurrentMethod().Name}{e}", DebLogIdentifier.DEBUGLOG);
            }
        }

    }
}
