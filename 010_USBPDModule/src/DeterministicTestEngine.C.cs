/*
 * Runs four deterministic Type-C tests against the tester hardware. Each TD_ method starts a
 * capture on chosen ADC channels through objTstrComm. It then calls its Config_ method, which
 * builds a group of timed tester messages, loads it with objTester and waits out the group's
 * transmit time. Afterwards it checks captured voltage levels in windows bounded by the start
 * ticks of group packets or stream assertion messages, and forwards each window's PDSecTest
 * outcome to the test's TestResultObject. Stop_Service runs after the try/catch in every test
 * method, so capture stops whether or not validation throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using AppFrameWork;
using BeltaRex;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        /// <summary>
        /// Builds the E1 group: a 500 prep buffer in Rev3_Deterministic config, then ten Type-C
        /// termination commands of 700 each, eleven entries in all. The E1 test method looks up
        /// packet indices 0 through 10, the same count as the entries added here. Adding, removing
        /// or reordering a step therefore changes which interval each index pair in that method
        /// covers.
        /// </summary>
        public void Config_TD_PD_C_E1()
        {
            // Tester communication stays off while the group is assembled and is switched back on
            // just before ConfigGroupMsgs. The assignment after the catch turns it on again, so an
            // exception anywhere inside the try cannot leave it off when this method returns.
            objTester.IsTesterCommEn = false;

            try
            {
                FwMsgGrp grpMsg = new FwMsgGrp();

                grpMsg.cfgType = FwMsgCfgType.Ctrl_SS_Msg;

                // Initial (Prep)(Step 2 & 3)
                grpMsg.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.Rev3_Deterministic, 500));

                // Step 6
                grpMsg.msgList.Add(GetTypeC_Cfg_Commands(true, false,
                    TypeCPinTerminations.Floating, 
                    700));

                // Step 8
                grpMsg.msgList.Add(GetTypeC_Cfg_Commands(true, true,
                    TypeCPinTerminations.Opposite_Rd_5_1k,
                    700));

                // Step 9
                grpMsg.msgList.Add(GetTypeC_Cfg_Commands(true, false,
                    TypeCPinTerminations.Opposite_Rd_5_1k,
                    700));

                // Step 10
                grpMsg.msgList.Add(GetTypeC_Cfg_Commands(false, false,
                    TypeCPinTerminations.Floating,
                    700));

                // Step 11
                grpMsg.msgList.Add(GetTypeC_Cfg_Commands(false, false,
                      TypeCPinTerminations.Opposite_Rd_5_1k,
                    700));

                // Step 12
                grpMsg.msgList.Add(GetTypeC_Cfg_Commands(false, true,
                    TypeCPinTerminations.Opposite_Rd_5_1k,
                    700));

                // Step 13 
                grpMsg.msgList.Add(GetTypeC_Cfg_Commands(true, false,
                    TypeCPinTerminations.Opposite_Ra,
                    700));

                // Step 14
                grpMsg.msgList.Add(GetTypeC_Cfg_Commands(true, false,
                    TypeCPinTerminations.Opposite_Rp_Default,
                    700));

                // Step 15
                grpMsg.msgList.Add(GetTypeC_Cfg_Commands(true, false,
                    TypeCPinTerminations.Opposite_Rd_5_1k,
                    700));

                // Step 16
                grpMsg.msgList.Add(GetTypeC_Cfg_Commands(true, true,
                    TypeCPinTerminations.Opposite_Rd_5_1k,
                    700));

                // Comm is re-enabled before the two tester calls that follow. The group is loaded
                // under Typec_CC_Det before the controller moves to Rev3_TypeC_Det, and the E2 and
                // E3 config methods keep this same order.
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(grpMsg, FwMsgGroupCategory.Typec_CC_Det);
                objTester.SetControllerConfiguration(ControllerConfigEnum.Rev3_TypeC_Det);

                // Blocks for the group's total transmit time as computed by GetTotalTime_TX, so
                // the caller's validation only begins after that wait has elapsed.
                int iGrpTotalTime = grpMsg.GetTotalTime_TX();
                objTstrComm.WaitFor(iGrpTotalTime);

                // Checked only after the wait so that the counts cover the whole sequence rather
                // than part of it.
                objTstrComm.VerifyChangeInMsgCount(2, 30, 0); // Min 2 changes of VBus and Min 30 changes in CC Line msgs.

            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed here; the caller still goes on to look up
                // packets and validate whatever was captured.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, "DeterministicTestEngine->Config_TD_PD_C_E1() " + ex, DebLogIdentifier.Empty);
            }

            objTester.IsTesterCommEn = true;
        }

        /// <summary>
        /// E1 test: capture VBUS, CC2 and CC1, run the E1 sequence, then validate windows between
        /// consecutive group packets. Each window runs from the start tick of packet N-1 to that of
        /// packet N, and it is checked only when packet N is found. The verdict is written into
        /// testObj.TestResultObject rather than carried by the returned bool.
        /// </summary>
        public bool TD_PD_C_E1_DFP_Attach_Detach_Detection(TestCaseHelper.TestCaseDetails testObj)
        {
            bool bStatus = false;

            try
            {                                                 
                    // Step 4 - Capture Vbus, cc1, cc2

                    List<LSADC_Channel> lstCh = new List<LSADC_Channel>();
                    lstCh.Add(LSADC_Channel.VBUS);
                    lstCh.Add(LSADC_Channel.CC2);
                    lstCh.Add(LSADC_Channel.CC1);
                                 
                    // The controller is put in Rev3_Deterministic before capture starts;
                    // Config_TD_PD_C_E1 later moves it to Rev3_TypeC_Det after loading the group.
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Rev3_Deterministic);
                    objTstrComm.Start_Service(testObj.DisplayName, lstCh);
                    objTstrComm.WaitFor(20);

                    Config_TD_PD_C_E1();
                    List<PDMessage> lstMsgAssert = objTstrComm.m_StrmSrv.GetAssertionMsgs;
                    // Extra 5000 wait after the sequence and before any packet lookup;
                    // Config_TD_PD_C_E1 has already waited for the group's own transmit time.
                    objTstrComm.WaitFor(5000);

                    // Eight slots are created up front, but iCounter advances only when a window
                    // is actually validated. Slots therefore fill in the order the windows run,
                    // and a skipped window shifts every later window down by one slot. Only six
                    // regions follow, so at most six of the eight slots are used.
                    List<PDSecTest> lstSecTestResults = new List<PDSecTest>();
                    lstSecTestResults.Add(new PDSecTest(testObj.DisplayName, "", TestResult.Empty)); // Floating
                    lstSecTestResults.Add(new PDSecTest(testObj.DisplayName, "", TestResult.Empty)); // Ra (Disabled Vbus)
                    lstSecTestResults.Add(new PDSecTest(testObj.DisplayName, "", TestResult.Empty)); // Ra
                    lstSecTestResults.Add(new PDSecTest(testObj.DisplayName, "", TestResult.Empty)); // Rd 
                    lstSecTestResults.Add(new PDSecTest(testObj.DisplayName, "", TestResult.Empty)); //  Floating (Disabled Vbus)
                    lstSecTestResults.Add(new PDSecTest(testObj.DisplayName, "", TestResult.Empty)); //  Floating
                    lstSecTestResults.Add(new PDSecTest(testObj.DisplayName, "", TestResult.Empty)); // Rd alone (No Ra) 
                    lstSecTestResults.Add(new PDSecTest(testObj.DisplayName, "", TestResult.Empty)); // Rd (Disabled Vbus)

                    int iCounter = 0;
                    long lStart = 0, lEnd = 0;
                    double dMinTime = 0.0d, dMaxTime = 0.0d;

                    PDMessage msgPkt = null;

                    
                    // Index 10 matches the eleventh and last entry added by Config_TD_PD_C_E1, so
                    // a null here means the capture did not record the full sequence. In that case
                    // the result is Abort and the capture is stopped right here. The method
                    // returns early and never reaches the Stop_Service after the catch.
                    msgPkt = Get_Group_Cmd_Pkt(10);

                    if (msgPkt == null)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Abort);
                        testObj.TestResultObject.UpdateTestDesc(
                                      "Incomplete capture (Group command cfg packets). Please re-run the test case", -1, false);
                        objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
                        return bStatus;
                    }


               

                    #region Step 7 - Validate Floating

                    // Window from packet 0 to packet 1: VBUS is checked with 0.25 and 0 as the min
                    // and max arguments. The null test on msgPkt lets a missing packet skip this
                    // region without marking the test failed.
                    msgPkt = Get_Group_Cmd_Pkt(1);

                    if (msgPkt != null)
                    {
                        dMaxTime = 0;
                        dMinTime = 0.25;

                        LSADC_Channel lsCh = LSADC_Channel.VBUS;

                        lStart = Get_Group_Cmd_Pkt(0).StartTickIndex;
                        lEnd = Get_Group_Cmd_Pkt(1).StartTickIndex;

                        // ValidateTypeCTest_VoltageLevels records its outcome in the slot passed
                        // to it. The two calls below then copy that slot's result and description
                        // into the overall test result.
                        ValidateTypeCTest_VoltageLevels(lstSecTestResults[iCounter], lStart, lEnd, dMinTime, dMaxTime, lsCh);

                        // Unlike E2 and E3, E1 forwards only the result and description; it never
                        // calls AddSecTest for the slot.
                        testObj.TestResultObject.UpdateTestResult(lstSecTestResults[iCounter].GetTestResult());
                        testObj.TestResultObject.UpdateTestDesc(lstSecTestResults[iCounter].GetTestDesc(), -1, false);

                        iCounter++;
                    }

                    #endregion


                    #region Step 9 - Validate Floating (Vbus 0V)

                    // Window from packet 1 to packet 2 on VBUS, with the same 0.25 and 0 bounds.
                    // It reuses iCounter, so it lands in slot 1 only if the previous region ran.
                    msgPkt = Get_Group_Cmd_Pkt(2);

                    if (msgPkt != null)
                    {
                        dMaxTime = 0;
                        dMinTime = 0.25;

                        LSADC_Channel lsCh = LSADC_Channel.VBUS;

                        lStart = Get_Group_Cmd_Pkt(1).StartTickIndex;
                        lEnd = Get_Group_Cmd_Pkt(2).StartTickIndex;

                        ValidateTypeCTest_VoltageLevels(lstSecTestResults[iCounter], lStart, lEnd, dMinTime, dMaxTime, lsCh);

                        testObj.TestResultObject.UpdateTestResult(lstSecTestResults[iCounter].GetTestResult());
                        testObj.TestResultObject.UpdateTestDesc(lstSecTestResults[iCounter].GetTestDesc(), -1, false);

                        iCounter++;
                    }

                    #endregion


                    #region Step 11 - Ra(Vbus 0V)

                    // The window from packet 4 to packet 5 is validated twice into the same slot.
                    // VBUS is checked first with 0.25 and 0, then the CC line opposite the active
                    // one with 0.75 and 0. The forwarded result and description therefore come
                    // from that one slot after both checks.
                    msgPkt = Get_Group_Cmd_Pkt(5);

                    if (msgPkt != null)
                    {
                        dMaxTime = 0;
                        dMinTime = 0.25;

                        LSADC_Channel lsCh = LSADC_Channel.VBUS;

                        // The opposite CC channel is picked from the active line: CC2 unless the
                        // tester reports line 2 as active, in which case CC1 is sampled.
                        int iPosCCLine = objTester.GetCCLineActive();
                        LSADC_Channel lsChOp = LSADC_Channel.CC2;
                        if (iPosCCLine == 2) lsChOp = LSADC_Channel.CC1;

                        lStart = Get_Group_Cmd_Pkt(4).StartTickIndex;
                        lEnd = Get_Group_Cmd_Pkt(5).StartTickIndex;

                        ValidateTypeCTest_VoltageLevels(lstSecTestResults[iCounter], lStart, lEnd, dMinTime, dMaxTime, lsCh);

                        dMaxTime = 0;
                        dMinTime = 0.75; // Vra = 750 mV

                        ValidateTypeCTest_VoltageLevels(lstSecTestResults[iCounter], lStart, lEnd, dMinTime, dMaxTime, lsChOp);

                        testObj.TestResultObject.UpdateTestResult(lstSecTestResults[iCounter].GetTestResult());
                        testObj.TestResultObject.UpdateTestDesc(lstSecTestResults[iCounter].GetTestDesc(), -1, false);

                        iCounter++;
                    }

                    #endregion


                    #region Step 13 - Ra 

                    // Window from packet 7 to packet 8 on VBUS, with 4.40 and 5.25 passed as the
                    // max and min arguments instead of the near-zero values used by the earlier
                    // windows.
                    msgPkt = Get_Group_Cmd_Pkt(8);

                    if (msgPkt != null)
                    {
                        dMaxTime = 4.40;
                        dMinTime = 5.25;

                        LSADC_Channel lsCh = LSADC_Channel.VBUS;

                        lStart = Get_Group_Cmd_Pkt(7).StartTickIndex;
                        lEnd = Get_Group_Cmd_Pkt(8).StartTickIndex;

                        ValidateTypeCTest_VoltageLevels(lstSecTestResults[iCounter], lStart, lEnd, dMinTime, dMaxTime, lsCh);

                        testObj.TestResultObject.UpdateTestResult(lstSecTestResults[iCounter].GetTestResult());
                        testObj.TestResultObject.UpdateTestDesc(lstSecTestResults[iCounter].GetTestDesc(), -1, false);

                        iCounter++;
                    }

                    #endregion

                    #region Step 14 - Ra - 1% test

                   // Window from packet 8 to packet 9, using the same VBUS bounds as the previous
                   // region; packet 8's start tick ends the previous window and starts this one.
                   msgPkt = Get_Group_Cmd_Pkt(9);

                    if (msgPkt != null)
                    {
                        dMaxTime = 4.40;
                        dMinTime = 5.25;

                        LSADC_Channel lsCh = LSADC_Channel.VBUS;

                        lStart = Get_Group_Cmd_Pkt(8).StartTickIndex;
                        lEnd = Get_Group_Cmd_Pkt(9).StartTickIndex;

                        ValidateTypeCTest_VoltageLevels(lstSecTestResults[iCounter], lStart, lEnd, dMinTime, dMaxTime, lsCh);

                        testObj.TestResultObject.UpdateTestResult(lstSecTestResults[iCounter].GetTestResult());
                        testObj.TestResultObject.UpdateTestDesc(lstSecTestResults[iCounter].GetTestDesc(), -1, false);

                        iCounter++;
                    }

                    #endregion



                    #region Step 15 - Rd (Vbus 0V)

                    // Window from packet 9 to packet 10 on VBUS with 0.8 and 0. Packet 10 was
                    // already confirmed non-null by the completeness check, so this region always
                    // runs once execution gets this far.
                    msgPkt = Get_Group_Cmd_Pkt(10);

                    if (msgPkt != null)
                    {
                        dMaxTime = 0;
                        dMinTime = 0.8;

                        LSADC_Channel lsCh = LSADC_Channel.VBUS;

                        lStart = Get_Group_Cmd_Pkt(9).StartTickIndex;
                        lEnd = Get_Group_Cmd_Pkt(10).StartTickIndex;

                        ValidateTypeCTest_VoltageLevels(lstSecTestResults[iCounter], lStart, lEnd, dMinTime, dMaxTime, lsCh);

                        testObj.TestResultObject.UpdateTestResult(lstSecTestResults[iCounter].GetTestResult());
                        testObj.TestResultObject.UpdateTestDesc(lstSecTestResults[iCounter].GetTestDesc(), -1, false);

                        iCounter++;
                    }

                    #endregion



            }
            catch (Exception ex)
            {
                bStatus = false;
                // Any exception in capture setup, lookup or validation is logged, and execution
                // falls through to stop the service. Results already forwarded to testObj stay as
                // they are.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, "DeterministicTestEngine->TD_PD_C_E1_DFP_Attach_Detach_Detection() " + ex, DebLogIdentifier.Empty);
            }

            // Runs on both the normal and the exception paths. Only the early Abort return skips
            // it, and that path has already called Stop_Service itself.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);

            return bStatus;
        }


        /// <summary>
        /// Builds the E2 group: a 500 prep buffer plus seven Type-C commands of 700, eight entries
        /// in all. Every command gets the same first flag and true as the second flag. The commands
        /// step through the Opposite_ termination presets from 1_5k_with_2_0v and end with Rd_5_1k.
        /// </summary>
        public void Config_TD_PD_C_E2()
        {
            objTester.IsTesterCommEn = false;

            try
            {
                //send step4_T_UFP_Attach

                bool bTypeCMode = true;

                int iPosCCLine = objTester.GetCCLineActive();
                if (iPosCCLine == 2) // CC2 is active
                    bTypeCMode = false;

                FwMsgGrp grpMsg = new FwMsgGrp();

                grpMsg.cfgType = FwMsgCfgType.Ctrl_SS_Msg;

                // Initial (Prep)(Step 2 & 3)
                grpMsg.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.Rev3_Deterministic, 500));

                // Step 6 n -> 4 or -> 3

                grpMsg.msgList.Add(GetTypeC_Cfg_Commands(bTypeCMode, true,
                    TypeCPinTerminations.Opposite_1_5k_with_2_0v,
                    700));


                // Step 8 -> 5

                grpMsg.msgList.Add(GetTypeC_Cfg_Commands(bTypeCMode, true,
                    TypeCPinTerminations.Opposite_1_5k_with_0_6v,
                    700));

                // Step 10 n -> 6
                grpMsg.msgList.Add(GetTypeC_Cfg_Commands(bTypeCMode, true,
                    TypeCPinTerminations.Opposite_3k_with_2_6v,
                    700));

                // Step 12 n -> 7 
                grpMsg.msgList.Add(GetTypeC_Cfg_Commands(bTypeCMode, true,
                    TypeCPinTerminations.Opposite_3k_with_1_6v,
                    700));

                // Step 14 n ->8
                grpMsg.msgList.Add(GetTypeC_Cfg_Commands(bTypeCMode, true,
                    TypeCPinTerminations.Opposite_9k_and_20k_with_2_45v,
                    700));

                // Step 16 n ->9
                grpMsg.msgList.Add(GetTypeC_Cfg_Commands(bTypeCMode, true,
                    TypeCPinTerminations.Opposite_9k_and_20k_with_0_85v,
                    700));

                // Step 18 n -> 10
                grpMsg.msgList.Add(GetTypeC_Cfg_Commands(bTypeCMode, true,
                     TypeCPinTerminations.Opposite_Rd_5_1k,
                     700));


                // Verified similar msg cfgs in tune with grp tx msgs
                objTester.IsTesterCommEn = true;
                // Loaded and run in the same order as E1: comm on, group loaded, controller
                // switched to Rev3_TypeC_Det, then a wait for the group's transmit time.
                objTester.ConfigGroupMsgs(grpMsg, FwMsgGroupCategory.Typec_CC_Det);
                objTester.SetControllerConfiguration(ControllerConfigEnum.Rev3_TypeC_Det);

                int iGrpTotalTime = grpMsg.GetTotalTime_TX();
                objTstrComm.WaitFor(iGrpTotalTime);

                objTstrComm.VerifyChangeInMsgCount(1, 30, 1); // Only VBUS can see level changes in TypeC det mode (min 30 times)

            }
            catch (Exception ex)
            {
                // Logged only; the caller continues into validation with whatever the stream
                // service holds.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, "DeterministicTestEngine->Config_TD_PD_C_E2() " + ex, DebLogIdentifier.Empty);
            }
        }

        /// <summary>
        /// E2 test: capture VBUS, CC2 and CC1, run the E2 sequence, then validate windows between
        /// consecutive stream assertion messages on the CC line opposite the active one. Unlike E1,
        /// each sub-test is also added to the result object alongside its result and description.
        /// </summary>
        public bool TD_PD_C_E2_UFP_Rp(TestCaseHelper.TestCaseDetails testObj)
        {
            bool bStatus = false;
            // Tester comm is switched on up front, before capture starts and before
            // Config_TD_PD_C_E2 turns it off and back on again.
            objTester.IsTesterCommEn = true;

            try
            {
                    // Step 4


                    List<LSADC_Channel> lstCh = new List<LSADC_Channel>();
                    lstCh.Add(LSADC_Channel.VBUS);
                    lstCh.Add(LSADC_Channel.CC2);
                    lstCh.Add(LSADC_Channel.CC1);

                    // Unlike E1, there is no switch to Rev3_Deterministic and no short settling
                    // wait before the sequence is sent.
                    objTstrComm.Start_Service(testObj.DisplayName, lstCh);            

                    Config_TD_PD_C_E2();

                    // Read after Config_TD_PD_C_E2 returns, and that method has already waited for
                    // the group's transmit time. The list therefore holds the assertions logged
                    // while the sequence ran.
                    List<PDMessage> lstMsgAssert = objTstrComm.m_StrmSrv.GetAssertionMsgs;

                    List<PDSecTest> lstSecTestResults = new List<PDSecTest>();

                    int iCounter = 0;
                    long lStart = 0, lEnd = 0;
                    double dMinTime = 0.0d, dMaxTime = 0.0d;

                    lstSecTestResults.Add(new PDSecTest(testObj.DisplayName, "", TestResult.Empty));  // Step 6, Min RP = 3.0,  CC(Floating)
                    lstSecTestResults.Add(new PDSecTest(testObj.DisplayName, "", TestResult.Empty));  // Step 8, Min RP = 3.0, Ra, CC(Floating)
                    lstSecTestResults.Add(new PDSecTest(testObj.DisplayName, "", TestResult.Empty));  // Step 10, Min RP = 1.5, CC = Rd,  
                    lstSecTestResults.Add(new PDSecTest(testObj.DisplayName, "", TestResult.Empty));  // Step 12, Min RP = 1.5, CC = Ra, Rd
                    lstSecTestResults.Add(new PDSecTest(testObj.DisplayName, "", TestResult.Empty));  // Step 14, Min RP = 0.8, CC = Rd,
                    lstSecTestResults.Add(new PDSecTest(testObj.DisplayName, "", TestResult.Empty));  // Step 16, Min RP = 0.8, CC = Ra, Rd
                    lstSecTestResults.Add(new PDSecTest(testObj.DisplayName, "", TestResult.Empty));  // Step 18, Min RP = 3.0, CC(Floating)
                    lstSecTestResults.Add(new PDSecTest(testObj.DisplayName, "", TestResult.Empty));


                    LSADC_Channel lsCh = LSADC_Channel.CC2;
                    
                    if (objTester.GetCCLineActive() == 2) lsCh = LSADC_Channel.CC1;

                    // Windows run forward from message iMsg to iMsg+1, and skipping index 0 and
                    // the last index keeps iMsg+1 in range. With 8 assertion messages, iMsg runs
                    // from 1 to 6 and the last window ends at message 7. With two or fewer
                    // assertion messages, no sub-test is recorded at all.
                    for (int iMsg = 0; iMsg < lstMsgAssert.Count; iMsg++)
                    {
                        if (iMsg == 0 || iMsg == lstMsgAssert.Count - 1)  // 0
                            continue;

                        // Validate from VBUS does not have much use, As the tester supplies the required Rd or Ra on the Host end for 
                        // the tester to deliver power and most of the time these might be False positives.

                        if (iMsg == 1)  // Step 8 = 0.25 - 1.5
                        {
                            // Step 8 window: 1.5 and 0.25 are passed as the min and max arguments,
                            // the 0.25 - 1.5 span named in the branch comment.
                            dMinTime = 1.5;
                            dMaxTime = 0.25;

                            lStart = lstMsgAssert[iMsg].StartTickIndex;
                            lEnd = lstMsgAssert[iMsg + 1].StartTickIndex;

                            ValidateTypeCTest_VoltageLevels(lstSecTestResults[iCounter], lStart, lEnd, dMinTime, dMaxTime, lsCh);
                        }
                        else if (iMsg == 2) // Step 10
                        {
                            dMinTime = 1.5;
                            dMaxTime = 0.25;

                            lStart = lstMsgAssert[iMsg].StartTickIndex;
                            lEnd = lstMsgAssert[iMsg + 1].StartTickIndex;

                            ValidateTypeCTest_VoltageLevels(lstSecTestResults[iCounter], lStart, lEnd, dMinTime, dMaxTime, lsCh);

                        }
                        else if (iMsg == 3) // Step 12
                        {
                            // Steps 12 and 14 raise the second bound to 0.45, while steps 16 and
                            // 18 use 2.45 and 0.85.
                            dMinTime = 1.5;
                            dMaxTime = 0.45;

                            lStart = lstMsgAssert[iMsg].StartTickIndex;
                            lEnd = lstMsgAssert[iMsg + 1].StartTickIndex;

                            ValidateTypeCTest_VoltageLevels(lstSecTestResults[iCounter], lStart, lEnd, dMinTime, dMaxTime, lsCh);
                        }
                        else if (iMsg == 4) // Step 14
                        {
                            dMinTime = 1.5;
                            dMaxTime = 0.45;

                            lStart = lstMsgAssert[iMsg].StartTickIndex;
                            lEnd = lstMsgAssert[iMsg + 1].StartTickIndex;

                            ValidateTypeCTest_VoltageLevels(lstSecTestResults[iCounter], lStart, lEnd, dMinTime, dMaxTime, lsCh);
                        }
                        else if (iMsg == 5) // Step 16
                        {
                            dMinTime = 2.45;
                            dMaxTime = 0.85;

                            lStart = lstMsgAssert[iMsg].StartTickIndex;
                            lEnd = lstMsgAssert[iMsg + 1].StartTickIndex;

                            ValidateTypeCTest_VoltageLevels(lstSecTestResults[iCounter], lStart, lEnd, dMinTime, dMaxTime, lsCh);
                        }
                        else if (iMsg == 6) // Step 18
                        {
                            dMinTime = 2.45;

                            dMaxTime = 0.85;

                            lStart = lstMsgAssert[iMsg].StartTickIndex;
                            lEnd = lstMsgAssert[iMsg + 1].StartTickIndex;

                            ValidateTypeCTest_VoltageLevels(lstSecTestResults[iCounter], lStart, lEnd, dMinTime, dMaxTime, lsCh);
                        }



                        // Runs for every index the loop does not skip, including indices that no
                        // branch handled; such a slot is forwarded with its initial Empty result.
                        // Each iteration uses one slot, for Count-2 iterations in total. With
                        // eleven or more assertions, iCounter passes the eighth slot, the list
                        // indexer throws, and the catch logs it.
                        testObj.TestResultObject.UpdateTestResult(lstSecTestResults[iCounter].GetTestResult());
                        testObj.TestResultObject.AddSecTest(lstSecTestResults[iCounter], true);
                        testObj.TestResultObject.UpdateTestDesc(lstSecTestResults[iCounter].GetTestDesc(), -1, false);
                        iCounter++;
                    }

                
            }
            catch (Exception ex)
            {
                bStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, "DeterministicTestEngine->TD_PD_C_E2_UFP_Rp() " + ex, DebLogIdentifier.Empty);
            }

            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);

            return bStatus;
        }

        /// <summary>
        /// Builds the E3 group: a 500 prep buffer and six Type-C commands of 700, seven entries in
        /// all. The first argument is fixed at false and the second is true. The group uses the
        /// same termination presets as E2 but has no final Rd_5_1k step.
        /// </summary>
        public void Config_TD_PD_C_E3()
        {
            objTester.IsTesterCommEn = false;

            try
            {
                FwMsgGrp grpMsg = new FwMsgGrp();

                grpMsg.cfgType = FwMsgCfgType.Ctrl_SS_Msg;

                // Initial (Prep)(Step 2 & 3)
                grpMsg.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.Rev3_Deterministic, 500));


                //  Step 4 -> 2

                grpMsg.msgList.Add(GetTypeC_Cfg_Commands(false, true, 
                     TypeCPinTerminations.Opposite_1_5k_with_2_0v, 
                     700));

                // Step 6 -> 3 --- Deleted, Repeat Step No 4.

                //  Step 8 -> 5

                grpMsg.msgList.Add(GetTypeC_Cfg_Commands(false, true, 
                     TypeCPinTerminations.Opposite_1_5k_with_0_6v, 
                     700));

                // Step 10 -> 6
                grpMsg.msgList.Add(GetTypeC_Cfg_Commands(false, true, 
                     TypeCPinTerminations.Opposite_3k_with_2_6v, 
                     700));

                // Step 12 -> 7
                grpMsg.msgList.Add(GetTypeC_Cfg_Commands(false, true,
                 TypeCPinTerminations.Opposite_3k_with_1_6v,
                 700));

                // Step 14 -> 8

                grpMsg.msgList.Add(GetTypeC_Cfg_Commands(false, true, 
                     TypeCPinTerminations.Opposite_9k_and_20k_with_2_45v, 
                     700));

                // Step 16 -> 9

                grpMsg.msgList.Add(GetTypeC_Cfg_Commands(false, true, 
                     TypeCPinTerminations.Opposite_9k_and_20k_with_0_85v, 
                     700));

                // Loaded and run the same way as the E1 and E2 groups, then checked for the
                // minimum VBUS and CC change counts.
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(grpMsg, FwMsgGroupCategory.Typec_CC_Det);
                objTester.SetControllerConfiguration(ControllerConfigEnum.Rev3_TypeC_Det);

                int iGrpTotalTime = grpMsg.GetTotalTime_TX();
                objTstrComm.WaitFor(iGrpTotalTime);

                objTstrComm.VerifyChangeInMsgCount(2, 30, 0); // Min 2 changes of VBus and Min 30 changes in CC Line msgs.

            }
            catch (Exception ex)
            {
                // Logged only; TD_PD_C_E3_Cable_Ra still reads the assertion list and validates
                // afterwards.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, "DeterministicTestEngine->Config_TD_PD_C_E3() " + ex, DebLogIdentifier.Empty);
            }
        }

        /// <summary>
        /// E3 cable test: capture VBUS, CC2 and CC1, put the tester in cable mode, apply the cable
        /// prerequisites and run the E3 sequence. It then validates CC1 in windows between
        /// consecutive assertion messages, adding each sub-test to the result object.
        /// </summary>
        public bool TD_PD_C_E3_Cable_Ra(TestCaseHelper.TestCaseDetails testObj)
        {
            bool bStatus = false;

            try
            {
                List<LSADC_Channel> lstCh = new List<LSADC_Channel>();
                                        lstCh.Add(LSADC_Channel.VBUS);
                                        lstCh.Add(LSADC_Channel.CC2);
                                        lstCh.Add(LSADC_Channel.CC1);

                objTstrComm.Start_Service(testObj.DisplayName, lstCh);
                
                                // Cable mode uses m_dVConn, and the cable prerequisites are
                                // applied after capture has started and before the group is sent.
                                // All three steps happen while the capture is running.
                                objTester.PrepareCableTesterMode(m_dVConn, false, true, true);
                                Config_Cable_PreRequisites();


                                Config_TD_PD_C_E3();

                                List<PDSecTest> lstSecTestResults = new List<PDSecTest>();

                                // Read after Config_TD_PD_C_E3 has waited out the group's transmit
                                // time, so it reflects the completed sequence.
                                List<PDMessage> lstMsgAssert = objTstrComm.m_StrmSrv.GetAssertionMsgs;

                                int iCounter = 0;
                                long lStart = 0, lEnd = 0;
                                double dMinTime = 0.0d, dMaxTime = 0.0d;

                                lstSecTestResults.Add(new PDSecTest(testObj.DisplayName, "", TestResult.Empty)); 
                                lstSecTestResults.Add(new PDSecTest(testObj.DisplayName, "", TestResult.Empty)); 
                                lstSecTestResults.Add(new PDSecTest(testObj.DisplayName, "", TestResult.Empty)); 
                                lstSecTestResults.Add(new PDSecTest(testObj.DisplayName, "", TestResult.Empty)); 
                                lstSecTestResults.Add(new PDSecTest(testObj.DisplayName, "", TestResult.Empty)); 
                                lstSecTestResults.Add(new PDSecTest(testObj.DisplayName, "", TestResult.Empty)); 
                                lstSecTestResults.Add(new PDSecTest(testObj.DisplayName, "", TestResult.Empty)); 
                                lstSecTestResults.Add(new PDSecTest(testObj.DisplayName, "", TestResult.Empty)); 



                                // Windows run backward from message iMsg-1 to iMsg, so starting at
                                // 1 keeps both indices in range on every iteration. Every branch
                                // samples CC1 whatever the active line is, unlike E2. Example:
                                // iMsg = 3 checks CC1 between assertions 2 and 3 with 0.35 as min
                                // and 0 as max.
                                for (int iMsg = 1; iMsg < lstMsgAssert.Count; iMsg++)
                                {
                                    if (iMsg == 1)  // 1
                                    {
                                        dMinTime = 0.15;
                                        dMaxTime = 0;

                                        LSADC_Channel lsCh = LSADC_Channel.CC1;

                                        lStart = lstMsgAssert[iMsg - 1].StartTickIndex;
                                        lEnd = lstMsgAssert[iMsg].StartTickIndex;

                                        ValidateTypeCTest_VoltageLevels(lstSecTestResults[iCounter], lStart, lEnd, dMinTime, dMaxTime, lsCh);

                                    }
                                    else if (iMsg == 2) // 2 - 0.15 - infinite
                                    {
                                        dMinTime = 0.15;
                                        dMaxTime = 0;

                                        LSADC_Channel lsCh = LSADC_Channel.CC1;

                                        lStart = lstMsgAssert[iMsg - 1].StartTickIndex;
                                        lEnd = lstMsgAssert[iMsg].StartTickIndex;

                                        ValidateTypeCTest_VoltageLevels(lstSecTestResults[iCounter], lStart, lEnd, dMinTime, dMaxTime, lsCh);

                                    }
                                    else if (iMsg == 3) // 3 - 0 - 0.35
                                    {
                                        dMinTime = 0.35;
                                        dMaxTime = 0;


                                        LSADC_Channel lsCh = LSADC_Channel.CC1;

                                        lStart = lstMsgAssert[iMsg - 1].StartTickIndex;
                                        lEnd = lstMsgAssert[iMsg].StartTickIndex;

                                        ValidateTypeCTest_VoltageLevels(lstSecTestResults[iCounter], lStart, lEnd, dMinTime, dMaxTime, lsCh);

                                    }
                                    else if (iMsg == 4) // 4 - 0.35
                                    {
                                        dMinTime = 0.35;
                                        dMaxTime = 0;


                                        LSADC_Channel lsCh = LSADC_Channel.CC1;

                                        lStart = lstMsgAssert[iMsg - 1].StartTickIndex;
                                        lEnd = lstMsgAssert[iMsg].StartTickIndex;

                                        ValidateTypeCTest_VoltageLevels(lstSecTestResults[iCounter], lStart, lEnd, dMinTime, dMaxTime, lsCh);

                                    }
                                    else if (iMsg == 5) // 5 - 0.75
                                    {
                                        dMinTime = 0.75;
                                        dMaxTime = 0;


                                        LSADC_Channel lsCh = LSADC_Channel.CC1;

                                        lStart = lstMsgAssert[iMsg - 1].StartTickIndex;
                                        lEnd = lstMsgAssert[iMsg].StartTickIndex;

                                        ValidateTypeCTest_VoltageLevels(lstSecTestResults[iCounter], lStart, lEnd, dMinTime, dMaxTime, lsCh);

                                    }
                                    else if (iMsg == 6) // 6 - 0.75
                                    {
                                        dMinTime = 0.75;
                                        dMaxTime = 0;


                                        LSADC_Channel lsCh = LSADC_Channel.CC1;

                                        lStart = lstMsgAssert[iMsg - 1].StartTickIndex;
                                        lEnd = lstMsgAssert[iMsg].StartTickIndex;

                                        ValidateTypeCTest_VoltageLevels(lstSecTestResults[iCounter], lStart, lEnd, dMinTime, dMaxTime, lsCh);

                                    }

                                    // Forwarded on every iteration, so indices above 6 add a slot
                                    // that still holds its Empty result. The loop runs Count-1
                                    // times, so with ten or more assertions the eight slots run
                                    // out and the indexer throws into the catch.
                                    testObj.TestResultObject.UpdateTestResult(lstSecTestResults[iCounter].GetTestResult());
                                    testObj.TestResultObject.AddSecTest(lstSecTestResults[iCounter], true);
                                    testObj.TestResultObject.UpdateTestDesc(lstSecTestResults[iCounter].GetTestDesc(), -1, false);
                                    iCounter++;

                                }

            }
            catch (Exception ex)
            {
                bStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, "DeterministicTestEngine->TD_PD_C_E3_Cable_Ra() " + ex, DebLogIdentifier.Empty);
            }

            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);

            return bStatus;
        }


        /// <summary>
        /// Builds a single-message E4 group of the Send_TxRx_Msg kind: one SOP_PRIME Control2
        /// message with a one-word payload and TxTimer 2. It is loaded under the Ctrl_1 category
        /// rather than Typec_CC_Det.
        /// </summary>
        public void Config_TD_PD_C_E4()
        {
            objTester.IsTesterCommEn = false;

            try
            {
                FwMsgGrp grpMsg = new FwMsgGrp();

                grpMsg.cfgType = FwMsgCfgType.Send_TxRx_Msg;

                FwMsgCfg msgCfg = new FwMsgCfg(true, false, SOP_TYPE.SOP_PRIME, false);

                // The header takes its spec revision from the engine-wide m_iSpecRev rather than a
                // fixed value.
                msgCfg.UpdateHeader(MsgType.Control2, m_iSpecRev, 1, false);

                List<UInt32> lstMsg = new List<UInt32>();
                lstMsg.Add(0x80000000);

                msgCfg.UpdatePayload(lstMsg);
                msgCfg.TxTimer = 2;

                grpMsg.msgList.Add(msgCfg);

                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(grpMsg, FwMsgGroupCategory.Ctrl_1);
                objTester.SetControllerConfiguration(ControllerConfigEnum.Rev3_TypeC_Det);

                // Waits on GetTotalTime_TxRx here, whereas the Ctrl_SS_Msg groups above wait on
                // GetTotalTime_TX.
                objTstrComm.WaitFor(grpMsg.GetTotalTime_TxRx());

                // Checked after the wait so that the counts cover the send and any response.
                objTstrComm.VerifyChangeInMsgCount(2, 6, 1); 
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, "DeterministicTestEngine->Config_TD_PD_C_E4() " + ex, DebLogIdentifier.Empty);
            }

        }

        /// <summary>
        /// E4 verdict in three stages. First it finds the tester's Control2 message on SOP_PRIME in
        /// the CC line stream; if that is missing the result is Abort. Next it looks for the DUT's
        /// GoodCRC to that message; if that is missing the result is Fail. Finally it averages the
        /// CC line opposite the active one over 0.002 from the GoodCRC's start time and requires at
        /// least 0.2. An average of 0.19 fails, and exactly 0.2 passes because the test is &gt;=.
        /// </summary>
        public void Validate_TD_PD_C_E4_Cable_Receiver_Impedance(PDTestResult testobj)
        {
            try
            {
                ValidateMsgSeq mInfo = new ValidateMsgSeq(MsgType.Control2, true, 0, SOP_TYPE.SOP_PRIME, 0, MsgTypeSec.Control_2);

                PDMessage lstmsgBist = null;
                PDMessage lstmsgGoodCRC = null;

                lstmsgBist = objHelperclass.GetPDMsgFromList(objTstrComm.m_StrmSrv.GetCCLineMsg, mInfo, 0);

                int iSendRetries = 0;
                bool bResponseWithoutAck = false;
                if (lstmsgBist != null)
                {
                    // The GoodCRC lookup keys on the found message's type, index and tester flag;
                    // the retry count and the without-ack flag come back as out values.
                    lstmsgGoodCRC = objHelperclass.VerifyGoodCRCresponse(
                        objTstrComm.m_StrmSrv.GetCCLineMsg, lstmsgBist.msgType, lstmsgBist.MsgInd, lstmsgBist.IsTesterMsg, out iSendRetries, out bResponseWithoutAck, true);

                    if (lstmsgGoodCRC != null) 
                    {
                    // Pass is recorded as soon as the GoodCRC is found, and the average check
                    // below then records Pass or Fail again.
                    testobj.UpdateTestResult(TestResult.Pass);


                    // Checking on matter received correctly by DUT ,but No validation 
                    // for actual value of the resistor received.

                    LSADC_Channel lsCh = LSADC_Channel.CC2;

                    int iPosCCLine = objTester.GetCCLineActive();

                    if (iPosCCLine == 2) lsCh = LSADC_Channel.CC1;

                    double dTestDur = 0.002;

                    double dWinStart = 0; double dWinEnd = 0;

                    double dRXD = 0.2;

                    double sum = 0;

                    // The averaging window starts at the GoodCRC's dStartTime, not at the Control2
                    // message's, and lasts dTestDur.
                    sum = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)lsCh, lstmsgGoodCRC.dStartTime, dTestDur, out dWinStart, out dWinEnd, true);

                    if (sum >= dRXD)
                    {                        
                        testobj.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Fail);
                        testobj.UpdateTestDesc("CC line voltage is not in the expected range", -1, false);
                    }

                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Fail);
                        testobj.UpdateTestDesc("DUT failed to respond with goodCRC for BIST packet", -1, false);
                    }

                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Abort);
                    testobj.UpdateTestDesc("Tester failed to send BIST packet", -1, false);
                }
            }
            catch (Exception ex)
            {
                // Logged only; testobj keeps whatever result was last written before the
                // exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, "DeterministicTestEngine->Validate_TD_PD_C_E4_Cable_Receiver_Impedance() " + ex, DebLogIdentifier.Empty);
            }
        }

        /// <summary>
        /// E4 test: capture CC2 and CC1 only, enter cable mode, apply the prerequisites and send
        /// the single E4 message. The result object then goes straight to
        /// Validate_TD_PD_C_E4_Cable_Receiver_Impedance, with no PDSecTest slots involved.
        /// </summary>
        public bool TD_PD_C_E4_Cable_Receiver_Impedance(TestCaseHelper.TestCaseDetails testObj)
        {
            bool bStatus = false;

            try
            {
                List<LSADC_Channel> lstCh1 = new List<LSADC_Channel>();
                lstCh1.Add(LSADC_Channel.CC2);
                lstCh1.Add(LSADC_Channel.CC1);
                objTstrComm.Start_Service(testObj.DisplayName, lstCh1);

                objTester.PrepareCableTesterMode(m_dVConn, false, true, true);
                Config_Cable_PreRequisites();

                Config_TD_PD_C_E4();

                Validate_TD_PD_C_E4_Cable_Receiver_Impedance(testObj.TestResultObject);
            }
            catch (Exception ex)
            {
                bStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, "DeterministicTestEngine->TD_PD_C_E4_Cable_Recceiver_Impedence() " + ex, DebLogIdentifier.Empty);
            }

            // Runs whether or not the steps above threw, so the capture started at the top of the
            // method is always stopped.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);

            return bStatus;
        }
    }
}
