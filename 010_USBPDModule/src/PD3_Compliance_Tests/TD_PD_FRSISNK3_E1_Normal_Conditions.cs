/*
 * Runs a Fast Role Swap compliance check against a device that starts as the sink, then grades the
 * captured traffic and bus measurements. ExecuteTestcase sets up the tester as source and makes a
 * PD contract. It then has the tester send Get_Source_Cap, parses the returned PDOs into
 * sourcecaps, triggers the FRS signal and stores the CC-line captures in captureMsglist.
 * ValidateTest runs afterwards and reads those same captures and sourcecaps to check FR_Swap
 * timing, Vbus voltage, power and current through RTDataManager averages. ObjComm and testCase
 * must be assigned before either method runs, and ExecuteTestcase must come before ValidateTest.
 */
using AppFrameWork;
using CalibLibrary;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TestCaseHelper;
using Formatting = Newtonsoft.Json.Formatting;
using Newtonsoft.Json;
using Brivatra.Report.SignLib;


namespace USB_PDModule.PD3_Compliance_Tests
{
    /// <summary>
    /// Fast Role Swap test with the DUT as initial sink under normal conditions.
    ///    Step 1: Set the tester source capabilities (5V, 3A)
    ///    Step 2: Establish a PD contract with sink standby capabilities (5V, 0.5A)
    ///    Step 3: Send Get_Source_Cap and read the DUT source capabilities
    ///    Step 4: Trigger the FR_Swap signal and capture the messages
    ///    Step 5: Restore the sink capabilities with the highest DUT voltage
    /// App needs to be running with VIF
    /// </summary>
    class TD_PD_FRSISNK3_E1_Normal_Conditions : ITestCase
    {

        #region property

        //Tstcase execution config comm class
        private PD_TesterCommCfg m_ObjComm = null;

        //Global handle for handling PD Tester
        PD_Controller objTester = null;

        //Global handle for TestCase Details Obj
        TestCaseDetails testObj = null;

        //Hold captured messages for all measurements
        Dictionary<int, List<PDMessage>> captureMsglist = new Dictionary<int, List<PDMessage>>();

        //Hold parsed sourcecaps
        List<PsTestSelection> sourcecaps = new List<PsTestSelection>();
      
        /// <summary>
        /// Get/Set testCase Property
        /// </summary>
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }

        /// <summary>
        /// Must be set before ExecuteTestcase, which reads its objTester, stream server, helper and
        /// message index without a null check.
        /// </summary>
        public PD_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        #endregion
        /// <summary>
        /// Builds a one-message Tx_Rx group whose header is a Get_Source_Cap on SOP, which
        /// ExecuteTestcase queues on the tester.
        /// </summary>
        public FwMsgGrp ConfigureGetSourceCap()
        {
            FwMsgGrp Sequence = new FwMsgGrp();
            // If building the header throws, the error is logged and the group is still returned,
            // possibly with an empty msgList.
            try
            {
                //Get Source Capabilities                                                       
                Sequence.cfgType = FwMsgCfgType.Tx_Rx;
                FwMsgCfg headercfg = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                headercfg.UpdateHeader(MsgType.Get_Source_Cap, 2, 0, false);
                Sequence.msgList.Add(headercfg);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, "TD_PD_FRSISNK3_E1_Normal_Conditions-> ConfigureGetSourceCap()" + ex);
            }
            return Sequence;
        }
        /// <summary>
        ///This function is used to Execute require command for the current test case.
        /// </summary>
        /// <returns> Returns false; the result is reported through testObj.TestResultObject</returns>
        public bool ExecuteTestcase()
        {
            // Stays false on every path; the verdict is carried only by testObj.TestResultObject.
            bool retStatus = false;
            try
            {
                bool isFirstRun = true;
                int iTxRxSetCount = 0;
                int iRepCount = 0;
                // Both objTester and m_ObjComm.objTester are used below and refer to the same
                // controller.
                objTester = m_ObjComm.objTester;
                if (ModuleHelper.IsVIFLoaded)
                {
                    // Resetting the index makes GetUpdatedMsgList copy the CC-line stream from its
                    // first message.
                    m_ObjComm.m_PrevMsgind = 0;

                    //Set CC Line Sas source.
                    objTester.SetSourceCapabilities(1, 5, 3, 0, 0, 0, 0);
                    List<PowerProfile> pwrprofilist = new List<PowerProfile>();
                    // Standby sink profile of 5 V at 0.5 A with standard FR swap current, offered
                    // to the DUT during the first contract.
                    PowerProfile _profile = new PowerProfile(5, .5, false, PowerSupplyType.Fixed, 0, ProgrammablePowerSupplyType.None, 0);
                    _profile.Fast_Role_Swap_USB_Type_C_Current = FRSwap.Std;
                    pwrprofilist.Add(_profile);
                    // Separate search start points are kept: prevstartmsgind for the Get_Sink_Cap
                    // exchange, and prevcapmsgind for the Get_Source_Cap and Accept searches.
                    int prevstartmsgind = 0;
                    int prevcapmsgind = 0;


                    //Load SinkStandby (5v, .5A)
                    do
                    {
                        // The standby profile is loaded into the tester before SimulatePDContract
                        // runs with the tester in the Sink role.
                        objTester.SetSinkCapabilities(pwrprofilist);
                        ReturnStatus Retstatus = m_ObjComm.SimulatePDContract(ControllerConfigEnum.Sink, RpValue.Rp3A0, new Configure_PDC(1, 0.5,.5, 5), testObj.DisplayName, true, ModuleHelper.GetPort1ChannelConfiguration(),
                              isFirstRun, null, 8, Request_Cfg_Type.Get_Sink_Cap, false, false, true, 10);
                        // Key 0 holds the contract capture; Dictionary.Add throws if the key is
                        // already present, so the keys rely on a fresh captureMsglist with
                        // iTxRxSetCount starting at 0.
                        captureMsglist.Add(iTxRxSetCount++, GetUpdatedMsgList());
                        if (Retstatus.Status)
                        {
                            FwMsgGrp ts = ConfigureGetSourceCap();
                            ts.cfgType = FwMsgCfgType.Tx_Rx;
                            m_ObjComm.objTester.ConfigGroupMsgs(ts, FwMsgGroupCategory.ASYNC);
                            m_ObjComm.objTester.SetControllerConfiguration(ControllerConfigEnum.TransmitMsgFromPort);  //Sink sends get_source_cap
                            // Waits 5000 ms plus the group's own Tx/Rx time so the DUT's reply is
                            // on the stream before searching.
                            m_ObjComm.WaitFor(5000 + ts.GetTotalTime_TxRx());
                            ValidateMsgSeq initmsg = new ValidateMsgSeq(MsgType.Get_Sink_Cap, false);
                            ValidateMsgSeq assertmsg = new ValidateMsgSeq(MsgType.Sink_Capabilities, true);
                            // Looks for a Get_Sink_Cap followed by Sink_Capabilities. Only the
                            // description is updated here, so a missing Get_Sink_Cap does not set
                            // a result.
                            PDMessage getsinkMsg = m_ObjComm.objHelper.Get_PDMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg, assertmsg, SOP_TYPE.SOP, initmsg, prevstartmsgind);
                            if (getsinkMsg != null)
                            {
                                prevstartmsgind = getsinkMsg.MsgInd + 1;
                                testObj.TestResultObject.UpdateTestDesc("DUT sent Get_Sink_Cap message");
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestDesc("DUT not sent Get_Sink_Cap message.In Bring Up time DUT should send Get_Sink_Cap message");
                            }
                            initmsg = new ValidateMsgSeq(MsgType.Get_Source_Cap, true);
                            assertmsg = new ValidateMsgSeq(MsgType.Source_Capabilities, false);
                            // Looks for the tester's Get_Source_Cap answered by the DUT's
                            // Source_Capabilities, starting from prevcapmsgind.
                            PDMessage SinCapMsg = m_ObjComm.objHelper.Get_PDMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg, assertmsg, SOP_TYPE.SOP, initmsg, prevcapmsgind);
                            if (SinCapMsg != null)
                            {
                                prevcapmsgind = SinCapMsg.MsgInd + 1;
                                // sourcecaps filled here is what GetMaxVoltage reads, both for the
                                // restored sink profile and for the current limit in ValidateTest.
                                sourcecaps = ModuleHelper.GetOnlyPDOs(SinCapMsg, true);
                                // Records the assertion list length before the swap, so the
                                // FR_Swap search below only considers assertions added after the
                                // signal.
                                int PrevAssertCount = m_ObjComm.m_StrmSrv.GetAssertionMsgs.Count;
                                objTester.FRS_Signal_Init();//Trigger FR_Swap 
                                //Wait for 15 sec to receive msgs
                                m_ObjComm.WaitFor(15000);
                                // Key 1 holds the post-swap capture; this is the key ValidateTest
                                // reads.
                                captureMsglist.Add(iTxRxSetCount++, GetUpdatedMsgList());
                                // Only an explicit No takes the branch below. Yes or an unset
                                // value leaves the verdict to ValidateTest.
                                Status? frSwapAsInitialSink = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.FR_SWAP_SUPPORTED_AS_INITIAL_SINK);
                                if (frSwapAsInitialSink == Status.No)
                                {
                                    // VIF with ISnk with FR swap - No
                                    PDMessage Faswapmsg = m_ObjComm.objHelper.GetFRswap_timingMessage(m_ObjComm.m_StrmSrv.GetAssertionMsgs, false, true, PrevAssertCount);
                                    // A timing message here means the tester's FRS signal was
                                    // seen. If none is found, the result is ERROR because the
                                    // signal itself did not appear.
                                    if (Faswapmsg != null)
                                    {
                                        ValidateMsgSeq assertmsg1 = new ValidateMsgSeq(MsgType.Accept, false);
                                        // With the VIF declaring no support, an Accept from the
                                        // DUT after the swap signal is a FAIL, and no Accept gives
                                        // NA.
                                        PDMessage getaccptMsg = m_ObjComm.objHelper.Get_PDMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg, assertmsg1, SOP_TYPE.SOP, null, prevcapmsgind);
                                        if (getaccptMsg != null)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                            testObj.TestResultObject.UpdateTestDesc("DUT sent FR_Swap message,but VIF parameter FR_SWAP_SUPPORTED_AS_INITIAL_SINK is NO.");
                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                                            testObj.TestResultObject.UpdateTestDesc("DUT unable to support for FR_Swap sequence and VIF parameter FR_SWAP_SUPPORTED_AS_INITIAL_SINK is NO");
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.ERROR);
                                        testObj.TestResultObject.UpdateTestDesc("Tester failed to initiate FR_Swap signal");
                                    }
                                }
                                // iTxRxSetCount is 2 here, so this targets key 1. All assertion
                                // messages, not only the new ones, are appended so the timing
                                // search in ValidateTest can find the FR_Swap assertion.
                                if (captureMsglist.Keys.Contains(iTxRxSetCount - 1))
                                    captureMsglist[iTxRxSetCount - 1].AddRange(m_ObjComm.m_StrmSrv.GetAssertionMsgs);
                                //restart again with previous power profile
                                pwrprofilist = new List<PowerProfile>();
                                // After the swap, the tester's sink capabilities become a 5 V, 0 A
                                // entry plus the DUT's highest-voltage source PDO.
                                _profile = new PowerProfile(5, 0, false, PowerSupplyType.Fixed, 0, ProgrammablePowerSupplyType.None, 0);
                                _profile.Fast_Role_Swap_USB_Type_C_Current = FRSwap.Std;
                                pwrprofilist.Add(_profile);
                                _profile = new PowerProfile(GetMaxVoltage().Voltage, GetMaxVoltage().Current, false, PowerSupplyType.Fixed, 0, ProgrammablePowerSupplyType.None, 0);
                                _profile.Fast_Role_Swap_USB_Type_C_Current = FRSwap.Std;
                                pwrprofilist.Add(_profile);
                                objTester.SetSinkCapabilities(pwrprofilist);
                            }
                            else
                            {
                                // Searching for the Get_Source_Cap alone tells apart a DUT that
                                // did not answer (FAIL) from a request that never reached the line
                                // (ERROR).
                                SinCapMsg = m_ObjComm.objHelper.Get_PDMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg, initmsg, SOP_TYPE.SOP, null, prevcapmsgind);
                                if (SinCapMsg != null)
                                {
                                    prevcapmsgind = SinCapMsg.MsgInd + 1;
                                    testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                    testObj.TestResultObject.UpdateTestDesc("DUT failed to respond Get_Source_Cap message");
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.ERROR);
                                    testObj.TestResultObject.UpdateTestDesc("Tester message is missing");
                                }
                            }
                        }
                        else
                        {
                            // Without a contract, no FRS steps run, and the FAIL set here makes
                            // ValidateTest return early.
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testObj.TestResultObject.UpdateTestDesc("PD-Contract failed, verify setup and re-run.");
                        }
                        isFirstRun = false;
                        // The loop condition makes the body run exactly once; isFirstRun is only
                        // true on that pass.
                        iRepCount++;
                    }
                    while (iRepCount < 1);
                }
                else
                {
                    // Without a VIF, the FR_SWAP_SUPPORTED_AS_INITIAL_SINK lookup would be
                    // impossible, so nothing is sent and the result is ERROR.
                    testObj.TestResultObject.UpdateTestResult(TestResult.ERROR);
                    testObj.TestResultObject.UpdateTestDesc("Could not find VIF,Please load and re-run the test case.");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, "TD_PD_FRSISNK3_E1_Normal_Conditions-> ExecuteTestcase()" + ex);
            }
            finally
            {
                // Runs on every path, including after an exception or the VIF check, so the stream
                // service is always stopped.
                m_ObjComm.Stop_Service(testObj.DisplayName, true, testObj, false);
            }
            return retStatus;
        }
        /// <summary>
        /// This function is used to validate messages and Test-case result.Updates the Result and Comments desc using testObj.TestResultObject for current test case.
        /// </summary>
        /// <returns> Returns true when a result was already set during execution, otherwise false</returns>
        public bool ValidateTest()
        {
            bool retStatus = false;
            try
            {
                // Any result already set by ExecuteTestcase (FAIL, NA or ERROR) is kept, and
                // validation is skipped.
                if (testCase.TestResultObject.TestResult != TestResult.NONE)
                {
                    return true;
                }
                // Despite its name, this is a voltage limit compared with the averaged Vbus. For
                // example, 5.1 V passes on to the power check, while 5.8 V gives FAIL.
                double frs_time = 5.5;
                if (testObj.TestResultObject.TestResult == TestResult.NONE)
                {
                    // Visits keys 1 and 3. Each odd key holds the post-swap capture, with the
                    // assertion messages appended, and is searched for both the FR_Swap protocol
                    // and the FR_Swap timing. The even keys hold only the contract captures.
                    for (int i = 1; i < 4; i = i + 2)
                    {
                        // Keys not present in captureMsglist are skipped, so a run that stored
                        // only keys 0 and 1 is checked once.
                        if (captureMsglist.Keys.Contains(i))
                        {
                            // Updates the result with its own protocol checks and returns the
                            // FR_Swap message, whose stop time sets the current-measurement window
                            // below.
                            m_ObjComm.ValidateFR_Swap_protocol(testObj.TestResultObject, false, captureMsglist[i], out PDMessage frswap, out PDMessage Aswap, out PDMessage accpt);
                            {
                                // Without an assertion index, the whole capture is searched,
                                // including the assertions appended in ExecuteTestcase.
                                PDMessage frswaptiming = m_ObjComm.objHelper.GetFRswap_timingMessage(captureMsglist[i], false, true);
                                if (frswaptiming != null)
                                {
                                    // Averaged 5 ms after the timing message starts, so the
                                    // reading reflects Vbus just after the swap signal.
                                    double AvgVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, frswaptiming.dStartTime + 0.005, 0.01, true);
                                    if (AvgVoltage <= frs_time)
                                    {
                                        //Check Power should be less than Psnkstdby(2.5w)
                                        double ImsrdAvgI = FWAppObj.FWHost.RTDataManager.GetAverageValue(0, frswap.dStopTime, .1, true);
                                        // For example, 5.0 V at 0.4 A gives 2.0 W and PASS, while
                                        // 5.0 V at 0.6 A gives 3.0 W and FAIL.
                                        double AvgPower = AvgVoltage * ImsrdAvgI;
                                        if (AvgPower > 2.5)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                            testObj.TestResultObject.UpdateTestDesc("DUT is drawing power more than psnkstdby (2.5w).");
                                        }
                                        else
                                            testObj.TestResultObject.UpdateTestResult(TestResult.PASS);

                                        //check Current draw after swap does not exceed the declared current
                                        ImsrdAvgI = FWAppObj.FWHost.RTDataManager.GetAverageValue(0, captureMsglist[i][captureMsglist[i].Count-1].dStopTime + 0.1, .1, true);
                                        // The limit is the current of the PDO chosen by
                                        // GetMaxVoltage, the same one offered back in the restored
                                        // sink capabilities.
                                        if (ImsrdAvgI > GetMaxVoltage().Current)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                            testObj.TestResultObject.UpdateTestDesc("DUT is drawing current more than DUT declared.");
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                        testObj.TestResultObject.UpdateTestDesc("DUT failed to set Vbus voltage below Vsafe5V max operating Point.");
                                    }
                                }
                                else
                                {
                                    // No FR_Swap timing message in the capture means the voltage
                                    // and current checks cannot be placed in time.
                                    testObj.TestResultObject.UpdateTestResult(TestResult.ERROR);
                                    testObj.TestResultObject.UpdateTestDesc("Could not capture messages, verify setup and re-run.");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A thrown exception, such as from an unset frswap or an empty capture, is logged,
                // and the result keeps whatever was set before it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, "TD_PD_FRSISNK3_E1_Normal_Conditions-> ValidateTest()" + ex);
            }
            // Stays false unless the early return above is taken; callers read the verdict from
            // TestResultObject.
            return retStatus;
        }
        /// <summary>
        /// Keeps the last entry whose voltage exceeds the entry just before it; for voltages 5, 9
        /// and 15 it returns the 15 V entry. With fewer than two PDOs the loop does not run, and
        /// the default PsTestSelection(1, true) is returned.
        /// </summary>
        private PsTestSelection GetMaxVoltage()
        {
            PsTestSelection PS_Profile = new PsTestSelection(1, true);
            for (int i = 1; i < sourcecaps.Count; i++)
                if (sourcecaps[i].Voltage > sourcecaps[i - 1].Voltage)
                    PS_Profile = sourcecaps[i];
            return PS_Profile;
        }
        /// <summary>
        /// This method returns only updated MsgList from the queue
        /// </summary>
        private List<PDMessage> GetUpdatedMsgList()
        {
            // Copies the CC-line messages from index m_PrevMsgind to the end. With the index at 0,
            // this is the whole stream; GetRange throws if the index is past Count.
            return m_ObjComm.m_StrmSrv.GetCCLineMsg.GetRange(m_ObjComm.m_PrevMsgind, m_ObjComm.m_StrmSrv.GetCCLineMsg.Count - m_ObjComm.m_PrevMsgind);
        }
    }
}
