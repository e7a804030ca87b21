/*
 * Runs USB PD compliance checks on a device under test (DUT) through a tester and groups three
 * entry points on the shared DeterministicTestEngine: two PR_Swap tests (E4 and E5) and a
 * dispatcher for the VDM UFP tests. Both swap tests follow the same order. They configure the
 * tester's swap behaviour, run SimulatePDContract, then take the captured CC-line messages and
 * walk them one link at a time: PR_Swap, the DUT reply, PS_RDY, GoodCRC, the next PS_RDY, then
 * Source_Capabilities. Each message found goes to MapPacketDetails on the test's result object.
 * Each broken link writes FAIL or INCOMPLETE plus a description and ends the walk. The verdict
 * lives in testObj.TestResultObject, not in the Boolean return. Stop_Service closes the session
 * once on every exit path, including after an exception.
 */
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        /// <summary>
        /// Checks how long the DUT waits after the second PS_RDY of a source-to-sink PR_Swap before
        /// it sends Source_Capabilities. A gap of at least 0.02 passes. A shorter gap fails.
        /// </summary>
        public Boolean TD_PD_CP_E4_SwapSourceStartTimer_Timeout(TestCaseHelper.TestCaseDetails testObj)
        {
            // Nothing below assigns true, so the method returns false on every path and callers
            // must read the outcome from testObj.TestResultObject.
            Boolean OverAllResult = false;
            Boolean InValidMsgFound = false;
            PDMessage PdMsgOut = null;
            PDMessage TstrMsgOut = null;
            int MsgOutIndx = 0;
            ValidateMsgSeq ValidObj = null;
            PDMessage TstrMsgIn = null;
            

            try
            {
                // Resets the engine's shared message-list position to zero before the contract is
                // simulated, so this run does not start from where an earlier test left it.
                m_iCurrentMsgListIndex = 0;
              

                // Sets the tester's swap behaviour before SimulatePDContract runs: no DR_Swap, a
                // PR_Swap from source to sink, and default VCONN swap conditions. The simulated
                // contract runs with whatever is configured at that moment.
                this.objTester.SendDRSwap(DR_SWAP_ENUM.NO_SEND_DR_SWAP);
                this.objTester.SendPRSwap(PR_SWAP_ENUM.PR_SOURCE_TO_SINK_SWAP_TRIGGER, false, false);
                this.objTester.SendVCONNSwap(VCONN_SWAP_ENUM.PDO_VCONN_DEFAULT_CONDITIONS, false, false);

                

                // Uses the engine-wide iPDCDelay as the simulation time. E5 does the same.
                int iSimulationTime = iPDCDelay;
                // Left empty, so no LSADC measurement channel is requested for this test. E5 adds
                // PCB_VBUS here.
                List<LSADC_Channel> lstInstAvail = new List<LSADC_Channel>();
                // Simulates a PD contract under controller configuration CTRLCONFIG5 with the
                // current Rp value and an ACK-type Configure_PDC. The trailing flags and the value
                // 10 are passed positionally and are identical to the call in E5.
                ReturnStatus tstRetStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.CTRLCONFIG5, m_RpValue, null, new Configure_PDC(MsgType.ACK), testObj.DisplayName,
                    false, lstInstAvail, true, iSimulationTime, 10, false, false, true, false, false, true, true);
                // If the simulation reports failure, its own test result and error text become the
                // verdict. The session is stopped and the method returns before any message is
                // parsed.
                if (!tstRetStatus.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(tstRetStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(tstRetStatus.GetError(), -1);
                    objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
                    return false;
                }

                
                // Every lookup below searches this captured list by message index (MsgInd). A
                // result of null means the wanted message was not found.
                List<PDMessage> MsgsFromUUT = objTstrComm.m_StrmSrv.GetCCLineMsg;

                Boolean OutValidMsg = false;
                // TSTR marks tester-sent messages in the ValidateMsgSeq criteria. Passing !TSTR
                // asks for a message sent by the DUT.
                Boolean TSTR = true;

                // Returns the tester's PR_Swap message and sets OutValidMsg. When OutValidMsg is
                // false, this method writes no result of its own and goes straight to
                // Stop_Service.
                TstrMsgOut = Validate_PR_Swap_Sequence(testObj.TestResultObject, out OutValidMsg);
                if (OutValidMsg)
                {

                    // Looks up the GoodCRC that answers the PR_Swap by matching its type, index
                    // and sender.
                    PDMessage CtrlrRespToTstr = objHelperclass.VerifyGoodCRCresponse(MsgsFromUUT, TstrMsgOut.msgType, TstrMsgOut.MsgInd, TstrMsgOut.IsTesterMsg, out MsgOutIndx, out InValidMsgFound);

                    // Criteria for a DUT-sent ACCEPT on SOP. The search starts at the message
                    // right after PR_Swap.
                    ValidObj = new ValidateMsgSeq(MsgType.ACCEPT, !TSTR, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Any);
                    PdMsgOut = TstrMsgOut;
                    
                    TstrMsgIn = objHelperclass.GetPDMsgResponseFromList(MsgsFromUUT, PdMsgOut.MsgInd + 1, ValidObj, out MsgOutIndx);
                    // The type of the message returned here picks the branch. PS_RDY continues the
                    // walk. Any other type is reported as INCOMPLETE with the type's declared
                    // name. Null is reported as INCOMPLETE because PS_Ready was never seen.
                    if (TstrMsgIn != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(TstrMsgIn, testObj.TestResultObject, null, false, "");
                        // handle responses to PS_RDY
                        if (TstrMsgIn.msgType == MsgType.PS_RDY)
                        {

                            // Before the walk goes on, a GoodCRC must be found for this PS_RDY. If
                            // none is found, the test is INCOMPLETE rather than FAIL, because that
                            // side of the exchange belongs to the tester.
                            CtrlrRespToTstr = objHelperclass.VerifyGoodCRCresponse(MsgsFromUUT, TstrMsgIn.msgType, TstrMsgIn.MsgInd, TstrMsgIn.IsTesterMsg,
                                out MsgOutIndx, out InValidMsgFound);
                            if (CtrlrRespToTstr != null)
                            {
                                testObj.TestResultObject.MapPacketDetails(CtrlrRespToTstr, testObj.TestResultObject, null, false, "");

                                // Builds new criteria from the first PS_RDY's own type and sender.
                                // The next search therefore starts one index past it and looks for
                                // the following message of the same kind.
                                ValidObj = new ValidateMsgSeq(TstrMsgIn.msgType, TstrMsgIn.IsTesterMsg, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Any);
                                PdMsgOut = TstrMsgIn;
                                TstrMsgIn = objHelperclass.GetPDMsgResponseFromList(MsgsFromUUT, PdMsgOut.MsgInd + 1, ValidObj, out MsgOutIndx);
                                if (TstrMsgIn != null)
                                {
                                    testObj.TestResultObject.MapPacketDetails(TstrMsgIn, testObj.TestResultObject, null, false, "");
                                    // Only a second PS_RDY leads to the timing check. Any other
                                    // message type here fails as an unexpected response.
                                    if (TstrMsgIn.msgType == MsgType.PS_RDY)
                                    {
                                        CtrlrRespToTstr = objHelperclass.VerifyGoodCRCresponse(MsgsFromUUT, TstrMsgIn.msgType, TstrMsgIn.MsgInd, TstrMsgIn.IsTesterMsg,
                                            out MsgOutIndx, out InValidMsgFound);
                                        if (CtrlrRespToTstr != null)
                                        {
                                            testObj.TestResultObject.MapPacketDetails(CtrlrRespToTstr, testObj.TestResultObject, null, false, "");

                                            // validate that DUT waits at least 20ms before sending source caps
                                            ValidObj = new ValidateMsgSeq(MsgType.SRC_CAPS, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Any);
                                            // Searches for the DUT's Source_Capabilities starting
                                            // at the index of the GoodCRC for the second PS_RDY.
                                            // The 20 ms gap is measured from that GoodCRC.
                                            TstrMsgIn = objHelperclass.GetPDMsgFromList(MsgsFromUUT, ValidObj, CtrlrRespToTstr.MsgInd, false);
                                            if (TstrMsgIn != null)
                                            {
                                                testObj.TestResultObject.MapPacketDetails(TstrMsgIn, testObj.TestResultObject, null, false, "");

                                                double dTimediff = 0;
                                                // The gap is the start of Source_Capabilities minus
                                                // the end of the GoodCRC. The 0.02 limit matches the
                                                // 20 ms in the comment above, so these times are
                                                // compared in seconds. Example: GoodCRC ends at
                                                // 1.250 and Source_Capabilities starts at 1.275,
                                                // giving 0.025, which passes. A start at 1.265 gives
                                                // 0.015, which fails.
                                                dTimediff = TstrMsgIn.dStartTime - CtrlrRespToTstr.dStopTime;
                                                // The limit is inclusive, so a gap of exactly 0.02
                                                // passes. A negative gap, where the message starts
                                                // before the GoodCRC ends, always fails.
                                                if (dTimediff >= 0.02)
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                                                }
                                                else
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                                    testObj.TestResultObject.UpdateTestDesc("DUT sent Source cap within 20ms after PR_Swap", -1);
                                                }
                                            }
                                            else
                                            {
                                                // No Source_Capabilities after the final GoodCRC
                                                // counts as a DUT failure, not as INCOMPLETE.
                                                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                                testObj.TestResultObject.UpdateTestDesc("DUT failed to respond", -1);
                                            }
                                        }
                                        else
                                        {
                                            // Problems on the tester side (a missing GoodCRC, a
                                            // missing or wrong tester message) are reported as
                                            // INCOMPLETE. Problems in what the DUT sends are
                                            // reported as FAIL.
                                            testObj.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                                            testObj.TestResultObject.UpdateTestDesc("Tester failed to send GoodCRC", -1);
                                        }
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                        testObj.TestResultObject.UpdateTestDesc("Unexpected response from DUT", -1);
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                    testObj.TestResultObject.UpdateTestDesc("DUT failed to respond for PS_Ready", -1);
                                }

                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                                testObj.TestResultObject.UpdateTestDesc("Tester failed to send GoodCRC for PS_Ready", -1);
                            }
                           
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                            testObj.TestResultObject.UpdateTestDesc("Tester sent " + TstrMsgIn.msgType.DeclaredName() + " instead of PS_Ready", -1);
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                        testObj.TestResultObject.UpdateTestDesc("Tester Failed to send PS_Ready", -1);
                    }
                }
            }
            catch (Exception e)
            {
                // An exception anywhere in the walk is logged to the PD debug log with the method
                // name. Control then still reaches Stop_Service below, so the session is closed
                // even after a crash mid-sequence.
                OverAllResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "DeterministicTestEngine->TD_PD_CP_E4_SwapSourceStartTimer_Timeout() " + e, DebLogIdentifier.PD);
            }
            // Reached on every path except the early return after a failed simulation, which calls
            // Stop_Service itself. Stop_Service therefore runs once per call.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            return OverAllResult;
        }


        /// <summary>
        /// Returns a new, empty FwMsgGrp and, as a side effect, switches tester communication off
        /// and back on. IsTesterCommEn is left true on every path: the normal path, the catch block
        /// and the final assignment. If the constructor throws, the caller gets null.
        /// </summary>
        private FwMsgGrp Config_PD_CPE5_test()
          {
              FwMsgGrp tmpFwMg = null;
              try
              {
                  tmpFwMg = new FwMsgGrp();
                 
                  // The off-then-on order matters because the flag must end up enabled. Swapping
                  // these two lines would leave tester communication disabled when the simulation
                  // starts.
                  this.objTester.IsTesterCommEn = false;
                  this.objTester.IsTesterCommEn = true;
              }
              catch (Exception e)
              {
                  this.objTester.IsTesterCommEn = true;
                  FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "ComplianceFactoryRev3-> Config_PD_CPE5_test()" + e, DebLogIdentifier.PD);
              }
              // Sets the flag once more after the try/catch so it holds true whichever path was
              // taken.
              this.objTester.IsTesterCommEn = true;
              return tmpFwMg;
        }


        /// <summary>
        /// Ref:-6.3.12 PDO Transitions and PR_Swap
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public Boolean TD_PD_CP_E5_PDO_Transition_After_PR_Swap(TestCaseDetails testObj)
        {
            // Like E4, this test follows a PR_Swap down to the DUT's Source_Capabilities. It then
            // takes the last Source_Capabilities seen and derives a PDO transition sequence from
            // its PDOs. The tester sends Requests for that sequence, and Validate_PDO_Transition
            // judges the result. As in E4, nothing sets OverAllResult to true, so the return value
            // is always false.
            Boolean OverAllResult = false;
            Boolean InValidMsgFound = false;
            bool bFoundGoodCRC = false;
            PDMessage PdMsgOut = null;
            PDMessage TstrMsgOut = null;
            int MsgOutIndx=0;
            ValidateMsgSeq ValidObj;
            PDMessage TstrMsgIn = null;

           


            try
            {
                

                // Same reset of the shared message-list position as in E4, done before the
                // simulation.
                m_iCurrentMsgListIndex = 0;
                

                this.objTester.SendDRSwap(DR_SWAP_ENUM.NO_SEND_DR_SWAP);
                this.objTester.SendVCONNSwap(VCONN_SWAP_ENUM.PDO_VCONN_DEFAULT_CONDITIONS, false, false);

                // Pulses tester communication off and on before the contract is simulated. See
                // Config_PD_CPE5_test for the flag's end state.
                FwMsgGrp tmpFwMg = Config_PD_CPE5_test();


                int iSimulationTime = iPDCDelay;
                List<LSADC_Channel> lstInstAvail = new List<LSADC_Channel>();
                // to measure VBUS voltage after PDO Transition vbus measurment channel need to assigned
                lstInstAvail.Add(LSADC_Channel.PCB_VBUS);


                // Same contract simulation as E4 (CTRLCONFIG5, ACK, identical flags). The one
                // difference is the requested VBUS channel.
                ReturnStatus tstRetStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.CTRLCONFIG5, m_RpValue, null, 
                    new Configure_PDC(MsgType.ACK), testObj.DisplayName,
                    false, lstInstAvail, true, iSimulationTime, 10, false, false, true, false, false, true, true);
                // On simulation failure the status's result and error become the verdict, and the
                // method stops the session and returns before reading any messages.
                if (!tstRetStatus.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(tstRetStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(tstRetStatus.GetError(), -1);
                    objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
                    return false;
                }
                
                // GetAll the Messages from UUT
                List<PDMessage> MsgsFromUUT = objTstrComm.m_StrmSrv.GetCCLineMsg;

                Boolean OutValidMsg = false;
                Boolean TSTR = true;

                // Validate_PR_Swap_Sequence both finds the PR_Swap and reports whether it was
                // valid. Only a valid swap lets the walk go on.
                TstrMsgOut = Validate_PR_Swap_Sequence(testObj.TestResultObject, out OutValidMsg);
                if (OutValidMsg)
                {

                    PDMessage CtrlrRespToTstr = objHelperclass.VerifyGoodCRCresponse(MsgsFromUUT, TstrMsgOut.msgType, TstrMsgOut.MsgInd, TstrMsgOut.IsTesterMsg, out MsgOutIndx, out InValidMsgFound);

                    ValidObj = new ValidateMsgSeq(MsgType.ACCEPT, !TSTR, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Any);
                    PdMsgOut = TstrMsgOut;
                    // Unlike the five-argument call in E4, this call passes TSTR as a final
                    // argument. The branch below still depends only on the type of the message
                    // returned.
                    TstrMsgIn = objHelperclass.GetPDMsgResponseFromList(MsgsFromUUT, PdMsgOut.MsgInd + 1, ValidObj, out MsgOutIndx, TSTR);
                    if (TstrMsgIn != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(TstrMsgIn, testObj.TestResultObject, null, false, "");
                        // handle responses to PS_RDY
                        if (TstrMsgIn.msgType == MsgType.PS_RDY)
                        {

                            // The GoodCRC lookup's out flag goes into bFoundGoodCRC here. The
                            // branch depends only on whether the returned GoodCRC is null.
                            CtrlrRespToTstr = objHelperclass.VerifyGoodCRCresponse(MsgsFromUUT, TstrMsgIn.msgType, TstrMsgIn.MsgInd, TstrMsgIn.IsTesterMsg,
                                out MsgOutIndx, out bFoundGoodCRC);
                            if (CtrlrRespToTstr != null)
                            {
                                testObj.TestResultObject.MapPacketDetails(CtrlrRespToTstr, testObj.TestResultObject, null, false, "");

                                ValidObj = new ValidateMsgSeq(TstrMsgIn.msgType, TstrMsgIn.IsTesterMsg, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Any);
                                PdMsgOut = TstrMsgIn;
                                // The message found after the first PS_RDY is recorded but not
                                // type-checked. Its index only serves as the starting point of the
                                // Source_Capabilities search below.
                                TstrMsgIn = objHelperclass.GetPDMsgResponseFromList(MsgsFromUUT, PdMsgOut.MsgInd + 1, ValidObj, out MsgOutIndx, TSTR);
                                if (TstrMsgIn != null)
                                {
                                    testObj.TestResultObject.MapPacketDetails(TstrMsgIn, testObj.TestResultObject, null, false, "");
                                    PdMsgOut = TstrMsgIn;
                                    ValidObj = new ValidateMsgSeq(MsgType.SRC_CAPS, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Any);
                                    // Searches for a DUT-sent Source_Capabilities starting at the
                                    // index of the message just found.
                                    TstrMsgIn = objHelperclass.GetPDMsgFromList(MsgsFromUUT, ValidObj, PdMsgOut.MsgInd, false);
                                    if (TstrMsgIn != null)
                                    {
                                        testObj.TestResultObject.MapPacketDetails(TstrMsgIn, testObj.TestResultObject, null, false, "");
                                        if (TstrMsgIn.msgType == MsgType.SRC_CAPS)
                                        {
                                       
                                            // The PDO part runs only when a GoodCRC for this
                                            // Source_Capabilities is found. Otherwise this branch
                                            // writes no further result.
                                            CtrlrRespToTstr = objHelperclass.VerifyGoodCRCresponse(MsgsFromUUT, TstrMsgIn.msgType, TstrMsgIn.MsgInd,  TstrMsgIn.IsTesterMsg,
                                                out MsgOutIndx, out bFoundGoodCRC);
                                            if (CtrlrRespToTstr != null)
                                            {
                                                testObj.TestResultObject.MapPacketDetails(CtrlrRespToTstr, testObj.TestResultObject, null, false, "");

                                                ValidateMsgSeq NvdmPktrSP = new ValidateMsgSeq(MsgType.SRC_CAPS, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Any);
                                                // Reads packets again before the scan below. That
                                                // scan reads objTstrComm.m_StrmSrv.GetCCLineMsg
                                                // afresh rather than using MsgsFromUUT. The two
                                                // arguments are passed as given.
                                                Read_All_Packets_Dynamic_Delay(360, 30);
                                                // Finds the first Source_Capabilities from index 0.
                                                // The loop then keeps searching from one past the
                                                // latest hit, and var_backup ends up holding the
                                                // last one. Example: with matches at indices 5, 12
                                                // and 20, the searches run 0→5, 6→12, 13→20 and
                                                // 21→null, leaving the message at index 20.
                                                PDMessage Read_PD_MsgBuff = objTstrComm.objHelper.Get_PDMessage(objTstrComm.m_StrmSrv.GetCCLineMsg, NvdmPktrSP, SOP_TYPE.SOP, null, 0);
                                                PDMessage var_backup = Read_PD_MsgBuff;

                                                while (Read_PD_MsgBuff != null)
                                                {
                                                    Read_PD_MsgBuff = objTstrComm.objHelper.Get_PDMessage(objTstrComm.m_StrmSrv.GetCCLineMsg, NvdmPktrSP,
                                                                        SOP_TYPE.SOP, null, Read_PD_MsgBuff.MsgInd + 1);
                                                    if (Read_PD_MsgBuff != null)
                                                    {
                                                        var_backup = Read_PD_MsgBuff;
                                                    }
                                                }

                                                // With no Source_Capabilities at all, var_backup
                                                // stays null and the test fails as the DUT not
                                                // sending source capabilities.
                                                if (var_backup != null)
                                                {
                                                    testObj.TestResultObject.MapPacketDetails(var_backup, testObj.TestResultObject, null, false, "");

                                                    // Pulls the PDO list out of the last
                                                    // Source_Capabilities. An empty list ends the test
                                                    // with INFORMATION rather than FAIL, and the method
                                                    // stops the session and returns here.
                                                    List<PsTestSelection> UUT_PDO = ModuleHelper.GetOnlyPDOs(var_backup, true);
                                                    if ( UUT_PDO.Count  < 1 )
                                                    {
                                                         testObj.TestResultObject.UpdateTestResult(TestResult.INFORMATION);
                                                         testObj.TestResultObject.UpdateTestDesc("DUT advertised only PDO", -1);

                                                         objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);

                                                         return false;
                                                    }
                                                    // Builds the order of PDOs to request from the DUT's
                                                    // PDO list. If no sequence can be built, the test
                                                    // fails and reports how many PDOs the DUT sent.
                                                    List<PsTestSelection> Valid_Transition_PDO = objTstrComm.objHelper.GetPDO_TransSequnce(UUT_PDO);

                                                    if (Valid_Transition_PDO.Count > 0)
                                                    {
                                                        // Takes the message count before the Request group
                                                        // is configured and sent. This count, together with
                                                        // MsgOutIndx and MsgsFromUUT, goes to
                                                        // Validate_PDO_Transition.
                                                        int cnt = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;

                                                        // Builds one Request per entry of the sequence and
                                                        // appends the group, in Append mode, to the tester's
                                                        // messages. The group is filed under the
                                                        // OTHER_DELAY_BETTXMSGS category. Only after that is
                                                        // the controller switched to CTRLCONFIG8.
                                                        FwMsgGrp fwmsgGrp = Configure_RequestMsgs(Valid_Transition_PDO);
                                                        fwmsgGrp.cfgType = FwMsgCfgType.Append;
                                                        objTester.ConfigGroupMsgs(fwmsgGrp, FwMsgGroupCategory.OTHER_DELAY_BETTXMSGS);
                                                        objTester.SetControllerConfiguration(ControllerConfigEnum.CTRLCONFIG8); // configure controller

                                                        // The wait is the group's total transmit and receive
                                                        // time plus 5000. Example: a group total of 1200
                                                        // gives 6200. That value goes through
                                                        // PDSpecLimits.GetBaseValue with MILLISECONDS and
                                                        // then into VerifyChangeInMsgCount along with 30 and
                                                        // 2.
                                                        int iTime = fwmsgGrp.GetTotalTime_TxRx() + 5000;

                                                        objTstrComm.VerifyChangeInMsgCount((int)PDSpecLimits.GetBaseValue(iTime, Units.MILLISECONDS), 30, 2);

                                                        // The final PASS or FAIL for the PDO transitions is
                                                        // left to Validate_PDO_Transition. This method
                                                        // writes no verdict on that path.
                                                        Validate_PDO_Transition(testObj.TestResultObject, MsgOutIndx, MsgsFromUUT, Valid_Transition_PDO, cnt);

                                                    }
                                                    else
                                                    {
                                                        testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                                        testObj.TestResultObject.UpdateTestDesc("DUT sent Invalid no. of PDO's { " + UUT_PDO.Count.ToString() + " }", -1);
                                                    }
                                                }
                                                else
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                                    testObj.TestResultObject.UpdateTestDesc("DUT fails to initiate sourcecap", -1);
                                                }
                                            }
                                       
                                        }
                                        else
                                        {
                                            // Reached when the message found by the
                                            // Source_Capabilities search has a different type. The
                                            // type that was found is named in the description.
                                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                            testObj.TestResultObject.UpdateTestDesc("DUT sent " + TstrMsgIn.msgType.DeclaredName() + " instead of PS_Ready", -1);
                                        }

                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                        testObj.TestResultObject.UpdateTestDesc("DUT failed to send Source cap", -1);
                                    }
                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                    testObj.TestResultObject.UpdateTestDesc("DUT failed to send PS_Rdy", -1);
                                }

                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                testObj.TestResultObject.UpdateTestDesc("DUT failed to send GoodCRC for PS_Ready", -1);
                            }

                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testObj.TestResultObject.UpdateTestDesc("DUT sent " + TstrMsgIn.msgType.DeclaredName() + " instead of PS_Ready", -1);
                        }
                    }
                    else
                    {
                        // A missing DUT reply to the swap is reported as INCOMPLETE here, unlike
                        // the FAIL results used for the later DUT steps.
                        testObj.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                        testObj.TestResultObject.UpdateTestDesc("Tester failed to send PR_Swap", -1);
                    }
                }

            }
            catch (Exception e)
            {
                // Exceptions are logged with the method name. Execution then falls through to
                // Stop_Service, so the session is still closed.
                OverAllResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "DeterministicTestEngine->TD_PD_CP_E5_PDO_Transition_After_PR_Swap() " + e, DebLogIdentifier.PD);
            }
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            return OverAllResult;

        }

        /// <summary>
        ///   All Deterministic VDM UFP  tests execution
        /// </summary>
        /// <returns></returns>
        public Boolean ExecuteVDM_UFPTests()
        {
            // Nothing assigns true, so this dispatcher returns false whatever the tests do. Each
            // test records its own outcome on its TestCaseDetails.
            Boolean OverallResult = false;
            try
            {
                List<ConfigTestSelection> lstSelecteRev3Tests;
                // The out list from the count method is used only to check that at least one VDM
                // UFP test is selected. The loop below walks ModuleHelper.TestCaseList itself.
                Get_Deterministic_VDM_UFPTestsCasesCount(out lstSelecteRev3Tests);
                if (lstSelecteRev3Tests.Count > 0)
                {
                    // Sets the controller to CTRLCONFIG1C and then to CTRLCONFIG6, once, before
                    // any VDM UFP test runs. A test does not reset this between cases.
                    objTester.SetControllerConfiguration(ControllerConfigEnum.CTRLCONFIG1C);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.CTRLCONFIG6);

                    // Loop Through All the tests
                    for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                    {
                        // Each selected case is compared against every VDM UFP enum in separate if
                        // statements. TestCaseEnum holds one value, so at most one test runs per
                        // case. Selected cases of other types match nothing and are skipped.
                        TestCaseDetails obj = ModuleHelper.TestCaseList[i];
                        if (obj.IsSelected)
                        {
                             // VDM UFP Functionality Tests
                             if (obj.TestCaseEnum == TestCaseType.TD_PD_VDMU_E1_Fields_Checks_Discover_Identity)
                             {
                                 // Every test is bracketed by DebugLogging calls: true with the
                                 // start time before it runs, false with the end time after it.
                                 // The test's Boolean return is discarded.
                                 objTstrComm.DebugLogging("TD_PD_VDMU_E1_Fields_Checks_Discover_Identity", true, DateTime.Now.ToLongTimeString(), obj, false);
                                 TD_PD_VDMU_E1_Fields_Checks_Discover_Identity(obj);
                                 objTstrComm.DebugLogging("TD_PD_VDMU_E1_Fields_Checks_Discover_Identity", false, DateTime.Now.ToLongTimeString(), obj, false);
                             }

                             if (obj.TestCaseEnum == TestCaseType.TD_PD_VDMU_E2_Fields_Checks_Discover_SVIDs)
                             {
                                 objTstrComm.DebugLogging("TD_PD_VDMU_E2_Fields_Checks_Discover_SVIDs", true, DateTime.Now.ToLongTimeString(), obj, false);
                                 TD_PD_VDMU_E2_Fields_Checks_Discover_SVIDs(obj);
                                 objTstrComm.DebugLogging("TD_PD_VDMU_E2_Fields_Checks_Discover_SVIDs", false, DateTime.Now.ToLongTimeString(), obj, false);
                             }

                             if (obj.TestCaseEnum == TestCaseType.TD_PD_VDMU_E3_Fields_Checks_Discover_Modes)
                             {
                                 objTstrComm.DebugLogging("TD_PD_VDMU_E3_Fields_Checks_Discover_Modes", true, DateTime.Now.ToLongTimeString(), obj, false);
                                 TD_PD_VDMU_E3_Fields_Checks_Discover_Modes(obj);
                                 objTstrComm.DebugLogging("TD_PD_VDMU_E3_Fields_Checks_Discover_Modes", false, DateTime.Now.ToLongTimeString(), obj, false);
                             }

                             if (obj.TestCaseEnum == TestCaseType.TD_PD_VDMU_E4_Fields_Checks_Enter_Mode)
                             {
                                 objTstrComm.DebugLogging("TD_PD_VDMU_E4_Fields_Checks_Enter_Mode", true, DateTime.Now.ToLongTimeString(), obj, false);
                                 TD_PD_VDMU_E4_Fields_Checks_Enter_Mode(obj);
                                 objTstrComm.DebugLogging("TD_PD_VDMU_E4_Fields_Checks_Enter_Mode", false, DateTime.Now.ToLongTimeString(), obj, false);
                             }

                             if (obj.TestCaseEnum == TestCaseType.TD_PD_VDMU_E5_Fields_Checks_Exit_Mode)
                             {
                                 objTstrComm.DebugLogging("TD_PD_VDMU_E5_Fields_Checks_Exit_Mode", true, DateTime.Now.ToLongTimeString(), obj, false);
                                 TD_PD_VDMU_E5_Fields_Checks_Exit_Mode(obj);
                                 objTstrComm.DebugLogging("TD_PD_VDMU_E5_Fields_Checks_Exit_Mode", false, DateTime.Now.ToLongTimeString(), obj, false);
                             }

                             // E6 to E9 are the receiver response-time checks for Discover
                             // Identity, Discover SVIDs, Discover Modes, and Enter plus Exit Mode.
                             // They use the same call-and-log pattern.
                             if (obj.TestCaseEnum == TestCaseType.TD_PD_VDMU_E6_tVDMReceiverResponse_Discover_Identity)
                             {
                                 objTstrComm.DebugLogging("TD_PD_VDMU_E6_tVDMReceiverResponse_Discover_Identity", true, DateTime.Now.ToLongTimeString(), obj, false);
                                 TD_PD_VDMU_E6_tVDMReceiverResponse_Discover_Identity(obj);
                                 objTstrComm.DebugLogging("TD_PD_VDMU_E6_tVDMReceiverResponse_Discover_Identity", false, DateTime.Now.ToLongTimeString(), obj, false);
                             }


                            if (obj.TestCaseEnum == TestCaseType.TD_PD_VDMU_E7_tVDMReceiverResponse_Discover_SVIDs)
                            {
                                objTstrComm.DebugLogging("TD_PD_VDMU_E7_tVDMReceiverResponse_Discover_SVIDs", true, DateTime.Now.ToLongTimeString(), obj, false);
                                TD_PD_VDMU_E7_tVDMReceiverResponse_Discover_SVIDs(obj);
                                objTstrComm.DebugLogging("TD_PD_VDMU_E7_tVDMReceiverResponse_Discover_SVIDs", false, DateTime.Now.ToLongTimeString(), obj, false);
                            }


                            if (obj.TestCaseEnum == TestCaseType.TD_PD_VDMU_E8_tVDMReceiverResponse_Discover_Modes)
                            {
                                objTstrComm.DebugLogging("TD_PD_VDMU_E8_tVDMReceiverResponse_Discover_Modes", true, DateTime.Now.ToLongTimeString(), obj, false);
                                TD_PD_VDMU_E8_tVDMReceiverResponse_Discover_Modes(obj);
                                objTstrComm.DebugLogging("TD_PD_VDMU_E8_tVDMReceiverResponse_Discover_Modes", false, DateTime.Now.ToLongTimeString(), obj, false);
                            }

                            if (obj.TestCaseEnum == TestCaseType.TD_PD_VDMU_E9_tVDMReceiverResponse_Enter_and_Exit_Mode)
                            {
                                objTstrComm.DebugLogging("TD_PD_VDMU_E9_tVDMReceiverResponse_Enter_and_Exit_Mode", true, DateTime.Now.ToLongTimeString(), obj, false);
                                TD_PD_VDMU_E9_tVDMReceiverResponse_Enter_and_Exit_Mode(obj);
                                objTstrComm.DebugLogging("TD_PD_VDMU_E9_tVDMReceiverResponse_Enter_and_Exit_Mode", false, DateTime.Now.ToLongTimeString(), obj, false);
                            }


                            // E10 to E14 send each VDM command with an incorrect SVID. They are
                            // dispatched in the same way as the field checks above.
                            if (obj.TestCaseEnum == TestCaseType.TD_PD_VDMU_E10_Incorrect_SVID_Discover_Identity)
                            {
                                objTstrComm.DebugLogging("TD_PD_VDMU_E10_Incorrect_SVID_Discover_Identity", true, DateTime.Now.ToLongTimeString(), obj, false);
                                TD_PD_VDMU_E10_Incorrect_SVID_Discover_Identity(obj);
                                objTstrComm.DebugLogging("TD_PD_VDMU_E10_Incorrect_SVID_Discover_Identity", false, DateTime.Now.ToLongTimeString(), obj, false);
                            }

                            if (obj.TestCaseEnum == TestCaseType.TD_PD_VDMU_E11_Incorrect_SVID_Discover_SVIDs)
                            {
                                objTstrComm.DebugLogging("TD_PD_VDMU_E11_Incorrect_SVID_Discover_SVIDs", true, DateTime.Now.ToLongTimeString(), obj, false);
                                TD_PD_VDMU_E11_Incorrect_SVID_Discover_SVIDs(obj);
                                objTstrComm.DebugLogging("TD_PD_VDMU_E11_Incorrect_SVID_Discover_SVIDs", false, DateTime.Now.ToLongTimeString(), obj, false);
                            }


                            if (obj.TestCaseEnum == TestCaseType.TD_PD_VDMU_E12_Incorrect_SVID_Discover_Modes)
                            {
                                objTstrComm.DebugLogging("TD_PD_VDMU_E12_Incorrect_SVID_Discover_Modes", true, DateTime.Now.ToLongTimeString(), obj, false);
                                TD_PD_VDMU_E12_Incorrect_SVID_Discover_Modes(obj);
                                objTstrComm.DebugLogging("TD_PD_VDMU_E12_Incorrect_SVID_Discover_Modes", false, DateTime.Now.ToLongTimeString(), obj, false);
                            }

                            if (obj.TestCaseEnum == TestCaseType.TD_PD_VDMU_E13_Incorrect_SVID_Enter_Mode)
                            {
                                objTstrComm.DebugLogging("TD_PD_VDMU_E13_Incorrect_SVID_Enter_Mode", true, DateTime.Now.ToLongTimeString(), obj, false);
                                TD_PD_VDMU_E13_Incorrect_SVID_Enter_Mode(obj);
                                objTstrComm.DebugLogging("TD_PD_VDMU_E13_Incorrect_SVID_Enter_Mode", false, DateTime.Now.ToLongTimeString(), obj, false);
                            }

                            if (obj.TestCaseEnum == TestCaseType.TD_PD_VDMU_E14_Incorrect_SVID_Exit_Mode)
                            {
                                objTstrComm.DebugLogging("TD_PD_VDMU_E14_Incorrect_SVID_Exit_Mode", true, DateTime.Now.ToLongTimeString(), obj, false);
                                TD_PD_VDMU_E14_Incorrect_SVID_Exit_Mode(obj);
                                objTstrComm.DebugLogging("TD_PD_VDMU_E14_Incorrect_SVID_Exit_Mode", false, DateTime.Now.ToLongTimeString(), obj, false);
                            }

                            if (obj.TestCaseEnum == TestCaseType.TD_PD_VDMU_E15_Applicability)
                            {
                                objTstrComm.DebugLogging("TD_PD_VDMU_E15_Applicability", true, DateTime.Now.ToLongTimeString(), obj, false);
                                TD_PD_VDMU_E15_Applicability(obj);
                                objTstrComm.DebugLogging("TD_PD_VDMU_E15_Applicability", false, DateTime.Now.ToLongTimeString(), obj, false);
                            }

                            // E16 and E17 cover interruption of a sequence by a PD command and by
                            // a VDM command. Each is a separate match on the case's enum.
                            if (obj.TestCaseEnum == TestCaseType.TD_PD_VDMU_E16_Interruption_by_PD_Command)
                            {
                                objTstrComm.DebugLogging("TD_PD_VDMU_E16_Interruption_by_PD_Command", true, DateTime.Now.ToLongTimeString(), obj, false);
                                TD_PD_VDMU_E16_Interruption_by_PD_Command(obj);
                                objTstrComm.DebugLogging("TD_PD_VDMU_E16_Interruption_by_PD_Command", false, DateTime.Now.ToLongTimeString(), obj, false);
                            }


                            if (obj.TestCaseEnum == TestCaseType.TD_PD_VDMU_E17_Interruption_by_VDM_Command)
                            {
                                objTstrComm.DebugLogging("TD_PD_VDMU_E17_Interruption_by_VDM_Command", true, DateTime.Now.ToLongTimeString(), obj, false);
                                TD_PD_VDMU_E17_Interruption_by_VDM_Command(obj);
                                objTstrComm.DebugLogging("TD_PD_VDMU_E17_Interruption_by_VDM_Command", false, DateTime.Now.ToLongTimeString(), obj, false);
                            }

                            if (obj.TestCaseEnum == TestCaseType.TD_PD_VDMU_E18_tDRSwapHardReset)
                            {
                                objTstrComm.DebugLogging("TD_PD_VDMU_E18_tDRSwapHardReset", true, DateTime.Now.ToLongTimeString(), obj, false);
                                TD_PD_VDMU_E18_tDRSwapHardReset(obj);
                                objTstrComm.DebugLogging("TD_PD_VDMU_E18_tDRSwapHardReset", false, DateTime.Now.ToLongTimeString(), obj, false);
                            }

                            // E19 is the last match. A selected case whose enum matches none of
                            // these branches gets no log lines and no result from this method.
                            if (obj.TestCaseEnum == TestCaseType.TD_PD_VDMU_E19_Version)
                            {
                                objTstrComm.DebugLogging("TD_PD_VDMU_E19_Version", true, DateTime.Now.ToLongTimeString(), obj, false);
                                TD_PD_VDMU_E19_Version(obj);
                                objTstrComm.DebugLogging("TD_PD_VDMU_E19_Version", false, DateTime.Now.ToLongTimeString(), obj, false);
                            }

                            
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // One exception from any test ends the whole loop, so later selected tests in the
                // list do not run in this call. The error is logged with the dispatcher's name.
                OverallResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "DeterministicTestEngine->ExecuteVDM_UFPTests() " + e, DebLogIdentifier.PD);
            }
            return OverallResult;
        }
    }

   
}
