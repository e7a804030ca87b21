/*
 * Runs source-side USB Power Delivery checks on the DUT's Accept and PS_Ready replies to a
 * Request, working from the captured CC-line message list. Each public test first simulates a
 * contract with a GetSourceCap configuration. It then reads the DUT's Source_Capabilities from the
 * capture and simulates a second contract that requests the last PDO found. It then walks the
 * capture from message to message (Source_Capabilities, Request, Accept, PS_Ready) and writes a
 * verdict and description into the test's result object. Every public test calls Stop_Service
 * after its try/catch, so the service is stopped even after an exception, and every public test
 * returns a flag that is never set to true.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using AppFrameWork;
using TestCaseHelper;
using SelvaDex;
using BeltaRex;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        #region SRC_E7 and SRC_E8

        /// <summary>
        /// E7 times the gap between the tester's Request and the DUT's Accept; the verdict is
        /// carried in testObj.TestResultObject, and the returned bool is not used for it.
        /// </summary>
        public bool TD_PD_SRC_E7_Accept_sent_timely(TestCaseHelper.TestCaseDetails testObj)
        {
            // The capture index is stored before any contract is simulated.
            testObj.TestResultObject.ProtCaptureIndex = ModuleHelper.GetProtCaptureIndexFromResultTable();

            // bRet is only ever assigned false, so callers must read the result object rather than
            // this return value.
            bool bRet = false;

            try
            {
                // The list is fetched before either contract is simulated, and the later Request
                // and Accept lookups read from this reference without fetching it again.
                List<PDMessage> objPDMsgLst = objTstrComm.m_StrmSrv.GetCCLineMsg;
                ValidateMsgSeq objMsgSeq = null;
                int iRespIndex = 0;
                PDMessage objPrevPDMsg = null;
                PDMessage objtempPDMsg = null;
                // iPDCDelay becomes the wait time passed as the last argument of the first
                // contract call.
                int iContractWaitTime = iPDCDelay;
                List<LSADC_Channel> objAnalysisChnls = new List<LSADC_Channel>();

                // The first contract uses a GetSourceCap configuration with an empty analysis
                // channel list, so the DUT's Source_Capabilities appear in the capture for the
                // steps below.
                ReturnStatus ret = objTstrComm.SimulatePDContract(ControllerConfigEnum.Select_BasicPDC_General,
                                                                            m_RpValue, null,
                                                                            new Configure_PDC(MsgType.GetSourceCap),
                                                                            testObj.DisplayName, false, objAnalysisChnls, true, iContractWaitTime);
                // When the contract fails, its own result and error text become the verdict and no
                // message checks run.
                if (ret.Status)
                {
                    //first capture Source Cap message from DUT
                    int iPrevIndex = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    // The false flag is used here for the DUT's Source_Capabilities, while the
                    // Request searches below pass true for the tester side.
                    objMsgSeq = new ValidateMsgSeq(MsgType.Src_Capabilities, false);

                    // Start index 0 means the search covers the whole capture, not only the
                    // traffic of the contract just made.
                    PDMessage objSrcCapmsg = objHelperclass.GetPDMsgFromList(objTstrComm.m_StrmSrv.GetCCLineMsg, objMsgSeq, 0);

                    // If no PDOs come back, the second contract is skipped, but the Request search
                    // below still runs on whatever the capture already holds.
                    List<PsTestSelection> validPDO_l = ModuleHelper.GetOnlyPDOs(objSrcCapmsg);
                    if (validPDO_l.Count > 0)
                    {
                        testObj.TestResultObject.MapPacketDetails(objSrcCapmsg, testObj.TestResultObject, null, false);

                        // The last entry is chosen, and the list count doubles as its 1-based
                        // object position; for example, with four PDOs the position is 4 and the
                        // entry is validPDO_l[3].
                        PsTestSelection objpdo = validPDO_l[validPDO_l.Count - 1];
                        // Operating and maximum current are both set to the chosen PDO's current,
                        // at that PDO's voltage.
                        Configure_PDC objPDCCfg = new Configure_PDC((uint)validPDO_l.Count, objpdo.Current, objpdo.Current, objpdo.Voltage);
                        // This second contract is labelled "Src_12" rather than with the test's
                        // display name, and its ReturnStatus is not checked.
                        objTstrComm.SimulatePDContract(ControllerConfigEnum.Select_BasicPDC_General, m_RpValue, objPDCCfg, "Src_12", false, null, false);
                    }

                    //and then collect Request and Accept message after Source Cap
                    objMsgSeq = new ValidateMsgSeq(MsgType.Request, true, 1);
                    // The found message is only a candidate; the type check below decides whether
                    // it really is a Request.
                    objPrevPDMsg = objHelperclass.GetPDMsgFromList(objPDMsgLst, objMsgSeq, 0);

                    if (objPrevPDMsg != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(objPrevPDMsg, testObj.TestResultObject, null, false);

                        // A found message that is not a Request is blamed on the tester and ends
                        // as Indecisive, not Fail.
                        if (objPrevPDMsg.msgType == MsgType.Request)
                        { 
                            objMsgSeq = new ValidateMsgSeq(MsgType.Request, objPrevPDMsg.IsTesterMsg);
                            objtempPDMsg = objPrevPDMsg;
                            // The reply search starts at the message right after the Request, so
                            // the Request itself cannot be returned as its own response.
                            objPrevPDMsg = objHelperclass.GetPDMsgResponseFromList(objPDMsgLst, objtempPDMsg.MsgInd + 1, objMsgSeq, out iRespIndex, true, true);

                            if (objPrevPDMsg != null)
                            {
                                testObj.TestResultObject.MapPacketDetails(objPrevPDMsg, testObj.TestResultObject, null, false);
                                // Any reply other than Accept fails the test, and the description
                                // names the type the DUT actually sent.
                                if (objPrevPDMsg.msgType == MsgType.Accept)
                                {                                   
                                    double dTime_Accept = 0;
                                    double dVar = 0.015;

                                    // Timestamps are already in seconds, so the gap between
                                    // Request stop and Accept start is used as is; the tolerance
                                    // dVar of 0.015 is passed alongside for
                                    // Validate_Time_Diff to judge it.
                                    dTime_Accept = (objPrevPDMsg.dStartTime -
                                                    objtempPDMsg.dStopTime);

                                    // In this branch the verdict comes only from
                                    // Validate_Time_Diff, since this method sets no Pass itself.
                                    objTstrComm.Validate_Time_Diff(testObj.TestResultObject, dTime_Accept, dVar);
                                }
                                else
                                {
                                    // Fail is used where the DUT is at fault; Indecisive below is
                                    // used where the tester's own traffic is missing or wrong.
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("DUT sent " + objPrevPDMsg.msgType.DeclaredName() + " instead of Accept", -1);
                                }
                            }
                            else
                            {
                                // A null reply means no response was found after the Request.
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("DUT failed to send Accept", -1);
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Indecisive);
                            testObj.TestResultObject.UpdateTestDesc("Tester sent " + objPrevPDMsg.msgType.DeclaredName() + " instead of request", -1);
                        }
                    }
                    else
                    {
                        // Without a Request from the tester there is nothing to time, so the DUT
                        // is not failed.
                        testObj.TestResultObject.UpdateTestResult(TestResult.Indecisive);
                        testObj.TestResultObject.UpdateTestDesc("Tester failed to send request", -1);
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(ret.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(ret.GetError(), -1);
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged, so the result object keeps whatever verdict was
                // written before the throw.
                bRet = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.OutputDebugWindow_On_UnHandledException,
                                                    "DeterministicTestEngine->TD_PD_SRC_E7_Accept_sent_timely() " + ex);
            }
            
            // Stop_Service runs after the try/catch, so it also runs when an exception was caught.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

            return bRet;
        }

        /// <summary>
        /// E8 checks the header fields of the DUT's Accept to the tester's Request for the last
        /// advertised PDO; the verdict is carried in the result object, not in the returned flag.
        /// </summary>
        public bool TD_PD_SRC_E8_Accept_Fields_Checks(TestCaseHelper.TestCaseDetails testObj)
        {
            bool bRet = false;

            // The capture index is stored before any contract is simulated, as in E7.
            testObj.TestResultObject.ProtCaptureIndex = ModuleHelper.GetProtCaptureIndexFromResultTable();
            try
            {
                int iContractWaitTime = iPDCDelay;
                List<LSADC_Channel> objAnalysisChnls = new List<LSADC_Channel>();

                // The first contract requests the source capabilities, and iPDCDelay is passed as
                // its wait time.
                ReturnStatus ret = objTstrComm.SimulatePDContract(ControllerConfigEnum.Select_BasicPDC_General,
                                                                            m_RpValue, null,
                                                                            new Configure_PDC(MsgType.GetSourceCap),
                                                                            testObj.DisplayName, false, objAnalysisChnls, true, iContractWaitTime);

                if (ret.Status)
                {
                    //first capture Source Cap message from DUT
                    int iPrevIndex = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    // iPrevIndex is the capture count taken before the second contract, so
                    // searches that start there only see messages logged from that point on.
                    ValidateMsgSeq objMsgSeq = new ValidateMsgSeq(MsgType.Src_Capabilities, false);

                    //8.4.1.3.2 Item 2
                    PDMessage objSrcCapmsg = objHelperclass.GetPDMsgFromList(objTstrComm.m_StrmSrv.GetCCLineMsg, objMsgSeq, 0);
                    
                    // An empty PDO list skips the second contract, which usually leaves the
                    // bounded Request search below with nothing to find.
                    List<PsTestSelection> validPDO_l = ModuleHelper.GetOnlyPDOs(objSrcCapmsg);
                    if (validPDO_l.Count > 0)
                    {
                        testObj.TestResultObject.MapPacketDetails(objSrcCapmsg, testObj.TestResultObject, null, false);

                        // The count of PDOs is used as the object position of the last one; for
                        // example, three PDOs select position 3 and validPDO_l[2].
                        PsTestSelection objpdo = validPDO_l[validPDO_l.Count - 1];
                        Configure_PDC objPDCCfg = new Configure_PDC((uint)validPDO_l.Count, objpdo.Current, objpdo.Current, objpdo.Voltage);
                        // Unlike E7 and E10, this contract is labelled with the test's display
                        // name.
                        objTstrComm.SimulatePDContract(ControllerConfigEnum.Select_BasicPDC_General, m_RpValue, objPDCCfg, testObj.DisplayName, false, null, false);
                    }

                    //and then collect Request and Accept message after Source Cap
                    List<PDMessage> objPDMsgLst = objTstrComm.m_StrmSrv.GetCCLineMsg;
                    // Both sequences are bounded by iPrevIndex, so a Request or Accept from the
                    // first contract cannot be matched.
                    objMsgSeq = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.SOP, iPrevIndex);
                    ValidateMsgSeq objAcceptMsgSeq = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP, iPrevIndex);


                    // The list is re-fetched above after the second contract, and the Request is
                    // looked up first with no preceding sequence.
                    PDMessage objPrevPDMsg = objHelperclass.Get_PDMessage(objPDMsgLst, objMsgSeq, SOP_TYPE.SOP, null, iPrevIndex);
                    // The Accept lookup is passed the Request sequence as its preceding step, so
                    // it is tied to the Request rather than to any Accept in the range.
                    PDMessage objCurPDMsg = objHelperclass.Get_PDMessage(objPDMsgLst, objAcceptMsgSeq, SOP_TYPE.SOP, objMsgSeq, iPrevIndex);

                    // A missing Request is treated as a capture or tester problem, so the result
                    // is Indecisive.
                    if (objPrevPDMsg == null)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Indecisive);
                        testObj.TestResultObject.UpdateTestDesc("Could not find Captured message, Please verify protocol capture and re-run if required", -1);
                    }
                    else
                    {
                        testObj.TestResultObject.MapPacketDetails(objPrevPDMsg, testObj.TestResultObject, null, false);

                        // With the Request present but no Accept found, the DUT is failed.
                        if (objCurPDMsg == null)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to send Accept message.", -1);
                        }
                        else
                        {
                            testObj.TestResultObject.MapPacketDetails(objCurPDMsg, testObj.TestResultObject, null, false);

                            // The Accept's own message ID is passed, along with the Source power
                            // role and the DRP port type, and the header check writes its own
                            // verdict.
                            objHelperclass.Validate_MsgHeader_Rev2_Deterministic(testObj.TestResultObject, objCurPDMsg, 0, objCurPDMsg.msgID,
                                                                    Port_Power_Role.Source, PD_PORT_Type.PD_DRP,
                                                                    true, true);
                        }
                    }
                }
                else
                {
                    // A failed first contract reports the contract's own result and error text.
                    testObj.TestResultObject.UpdateTestResult(ret.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(ret.GetError(), -1);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged only, and Stop_Service below still runs.
                bRet = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.OutputDebugWindow_On_UnHandledException,
                                                    "DeterministicTestEngine->TD_PD_SRC_E8_Accept_Fields_Checks() " + ex);
            }
            
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

            return bRet;
        }

        /// <summary>
        /// Checks, in the capture from iPrevInd on, the chain Source_Capabilities, Request, Accept,
        /// PS_Ready, and times PS_Ready; it writes the verdict into testObj, and only this timing
        /// branch sets Pass.
        /// </summary>
        public void Validate_TD_PD_SRC_E9_PS_RDY_sent_timely(PDTestResult testObj, int iPrevInd)
        {
            try
            {
                // --> -- SOP -- GC...GrpCmd...........( -- SINK -- ) -- SOP -- GC...Accept......
                // --> -- SOP -- GC...GrpCmd...........( -- SINK -- ) -- SOP -- GC...PS-Ready.....
                ValidateMsgSeq objMsgSeq = null;
                PDMessage objMsg1 = null;
                PDMessage objMsg2 = null;
                // Every lookup below reads this one list, and each MsgInd found is used as an
                // index into it.
                List<PDMessage> objPDMsgLst = objTstrComm.m_StrmSrv.GetCCLineMsg;

                objMsgSeq = new ValidateMsgSeq(MsgType.Src_Capabilities, false);
                // Searching from iPrevInd skips Source_Capabilities logged before the caller's
                // start point, such as those of the first contract.
                objMsg1 = objHelperclass.GetPDMsgFromList(objPDMsgLst, objMsgSeq, iPrevInd);

                if (objMsg1 != null)
                {
                    testObj.MapPacketDetails(objMsg1, testObj, null, false);

                    int iRespIndex = 0;
                    // The reply to Source_Capabilities is looked up with the Source_Capabilities
                    // sequence and is expected to be the tester's Request.
                    objMsg2 = objHelperclass.GetPDMsgResponseFromList(objPDMsgLst, objMsg1.MsgInd + 1, objMsgSeq, out iRespIndex, true, true);

                    if (objMsg2 != null)
                    {
                        testObj.MapPacketDetails(objMsg2, testObj, null, false);

                        // Only a Request continues the chain; any other tester reply is
                        // Indecisive.
                        if (objMsg2.msgType == MsgType.Request)
                        {
                            // The next sequence is built from the Request's own type and sender,
                            // so the search looks for the reply to that message.
                            objMsgSeq = new ValidateMsgSeq(objMsg2.msgType, objMsg2.IsTesterMsg);
                            objMsg1 = objHelperclass.GetPDMsgResponseFromList(objPDMsgLst, objMsg2.MsgInd + 1, objMsgSeq, out iRespIndex, true, true);

                            if (objMsg1 != null)
                            {
                                testObj.MapPacketDetails(objMsg1, testObj, null, false);

                                // A Reject is a Fail, since a rejected Request gives the DUT no
                                // reason to send PS_Ready.
                                if (objMsg1.msgType == MsgType.Reject)
                                {
                                    testObj.UpdateTestResult(TestResult.Fail);
                                    testObj.UpdateTestDesc("DUT failed to send PS_Rdy message", -1);
                                }
                                else if (objMsg1.msgType == MsgType.Accept)
                                {
                                    objMsgSeq = new ValidateMsgSeq(objMsg1.msgType, objMsg1.IsTesterMsg);
                                    // The search for the message after Accept passes false as its
                                    // fifth argument, where the earlier reply searches pass true.
                                    objMsg2 = objHelperclass.GetPDMsgResponseFromList(objPDMsgLst, objMsg1.MsgInd + 1, objMsgSeq, out iRespIndex, false, true);

                                    if (objMsg2 != null)
                                    {
                                        testObj.MapPacketDetails(objMsg2, testObj, null, false);

                                        if (objMsg2.msgType == MsgType.PS_Ready)
                                        {
                                            // The gap runs from the stop time of the message just
                                            // before PS_Ready in the capture, which need not be
                                            // the Accept, to the stop time of PS_Ready; for
                                            // example, 2.100 and 2.520 give 0.420 s.
                                            double dAcceptPsrdy = objMsg2.dStopTime - objPDMsgLst[objMsg2.MsgInd - 1].dStopTime;
                                            // The limit is 0.47 s inclusive, so the 0.420 s
                                            // example passes and 0.471 s would fail.
                                            if (dAcceptPsrdy <= 0.47) testObj.UpdateTestResult(TestResult.Pass);
                                            else
                                            {
                                                testObj.UpdateTestResult(TestResult.Fail);
                                                testObj.UpdateTestDesc("DUT failed to send PS_Rdy within 450ms", -1);
                                            }
                                        }
                                        else
                                        {
                                            // A reply after Accept that is not PS_Ready is a Fail.
                                            testObj.UpdateTestResult(TestResult.Fail);
                                            testObj.UpdateTestDesc("Unexpected response from DUT", -1);
                                        }
                                    }
                                    else
                                    {
                                        testObj.UpdateTestResult(TestResult.Fail);
                                        testObj.UpdateTestDesc("DUT failed to respond after Accept message", -1);
                                    }
                                }
                                else
                                {
                                    testObj.UpdateTestResult(TestResult.Fail);
                                    testObj.UpdateTestDesc("DUT sent unexpected response", -1);
                                }
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.Fail);
                                testObj.UpdateTestDesc("DUT failed to respond for request mesage", -1);
                            }
                        }
                        else
                        {
                            // A tester reply to Source_Capabilities that is not a Request makes
                            // the run Indecisive instead of failing the DUT.
                            testObj.UpdateTestResult(TestResult.Indecisive);
                            testObj.UpdateTestDesc("Tester Initiated unexpected message", -1);
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Indecisive);
                        testObj.UpdateTestDesc("Tester failed to send request packet with last PDO", -1);
                    }
                }
                else
                {
                    // No DUT Source_Capabilities at or after iPrevInd is counted against the DUT.
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("DUT failed to send Source cap", -1);
                }
            }
            catch (Exception ex)
            {
                // An exception is logged only, and the verdict keeps whatever was set before it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.OutputDebugWindow_On_UnHandledException,
                                                    "DeterministicTestEngine->Validate_TD_PD_SRC_E9_PS_RDY_sent_timely() " + ex);
            }
        }

        /// <summary>
        /// E9 runs the two contracts and leaves the PS_Ready timing check to
        /// Validate_TD_PD_SRC_E9_PS_RDY_sent_timely, starting from the capture count taken between
        /// the contracts.
        /// </summary>
        public bool TD_PD_SRC_E9_PS_RDY_sent_timely(TestCaseHelper.TestCaseDetails testObj)
        {
            bool bRet = false;

            // The capture index is stored on the result object before any traffic is generated.
            testObj.TestResultObject.ProtCaptureIndex = ModuleHelper.GetProtCaptureIndexFromResultTable();

            try
            {
                int iContractWaitTime = iPDCDelay;
                int iPrevIndex = ModuleHelper.GetProtCaptureIndexFromResultTable();
                List<LSADC_Channel> objAnalysisChnls = new List<LSADC_Channel>();
                // The first contract asks the DUT for its source capabilities so they can be read
                // from the capture.
                ReturnStatus ret = objTstrComm.SimulatePDContract(ControllerConfigEnum.Select_BasicPDC_General,
                                                                            m_RpValue, null,
                                                                            new Configure_PDC(MsgType.GetSourceCap),
                                                                            testObj.DisplayName, false, objAnalysisChnls, true, iContractWaitTime);
                if (ret.Status)
                {
                    //first capture Source Cap message from DUT
                    int iStartInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    // iStartInd, taken on the line above after the first contract, is later passed
                    // to the validator, so its Source_Capabilities search skips the first
                    // contract's messages.
                    ValidateMsgSeq objMsgSeq = new ValidateMsgSeq(MsgType.Src_Capabilities, false);

                    //8.4.1.3.2 Item 2
                    PDMessage objSrcCapmsg = objHelperclass.GetPDMsgFromList(objTstrComm.m_StrmSrv.GetCCLineMsg, objMsgSeq, 0);
                    
                    // With no PDOs the second contract is skipped, and the validator then searches
                    // traffic that may not exist.
                    List<PsTestSelection> validPDO_l = ModuleHelper.GetOnlyPDOs(objSrcCapmsg);
                    if (validPDO_l.Count > 0)
                    {
                        testObj.TestResultObject.MapPacketDetails(objSrcCapmsg, testObj.TestResultObject, null, false);

                        PsTestSelection objpdo = validPDO_l[validPDO_l.Count - 1];
                        // Object position is the PDO count, which is the 1-based position of the
                        // last PDO, and both currents equal that PDO's current.
                        Configure_PDC objPDCCfg = new Configure_PDC((uint)validPDO_l.Count, objpdo.Current, objpdo.Current, objpdo.Voltage);
                        // Among these tests, only E9 turns off unchunked extended message support
                        // in the request configuration before the second contract.
                        objPDCCfg.SetUnchunkedExtnSupp = false;
                        objTstrComm.SimulatePDContract(ControllerConfigEnum.Select_BasicPDC_General, m_RpValue, objPDCCfg, testObj.DisplayName, false, null, false);
                    }

                    //and then collect Request and Accept message after Source Cap
                    Validate_TD_PD_SRC_E9_PS_RDY_sent_timely(testObj.TestResultObject, iStartInd);
                }
                else
                {
                    // A failed first contract puts the contract's result and error text in the
                    // result object and skips validation.
                    testObj.TestResultObject.UpdateTestResult(ret.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(ret.GetError(), -1);
                }
            }
            catch (Exception ex)
            {
                bRet = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.OutputDebugWindow_On_UnHandledException,
                                                    "DeterministicTestEngine->TD_PD_SRC_E9_PS_RDY_sent_timely() " + ex);
            }
            
            // The service is stopped on every path, including after a caught exception.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

            return bRet;
        }

        /// <summary>
        /// Follows the same chain from iPrevInd as the E9 validator, but instead of timing PS_Ready
        /// it validates the PS_Ready header; only the header check can produce a passing verdict.
        /// </summary>
        public void Validate_TD_PD_SRC_E10_PS_RDY_Fields_Checks(PDTestResult testObj, int iPrevInd)
        {
            try
            {
                // --> -- SOP -- GC...GrpCmd...........( -- SINK -- ) -- SOP -- GC...Accept......
                // --> -- SOP -- GC...GrpCmd...........( -- SINK -- ) -- SOP -- GC...PS-Ready.....
                ValidateMsgSeq objMsgSeq = null;
                PDMessage objMsg1 = null;
                PDMessage objMsg2 = null;
                // MsgInd values found in this list are used to start each following reply search.
                List<PDMessage> objPDMsgLst = objTstrComm.m_StrmSrv.GetCCLineMsg;

                objMsgSeq = new ValidateMsgSeq(MsgType.Src_Capabilities, false);
                // Source_Capabilities is searched from iPrevInd, so traffic logged before the
                // caller's start point is skipped.
                objMsg1 = objHelperclass.GetPDMsgFromList(objPDMsgLst, objMsgSeq, iPrevInd);

                if (objMsg1 != null)
                {
                    testObj.MapPacketDetails(objMsg1, testObj, null, false);

                    int iRespIndex = 0;
                    // The tester's reply to Source_Capabilities is expected to be a Request.
                    objMsg2 = objHelperclass.GetPDMsgResponseFromList(objPDMsgLst, objMsg1.MsgInd + 1, objMsgSeq, out iRespIndex, true, true);

                    if (objMsg2 != null)
                    {
                        testObj.MapPacketDetails(objMsg2, testObj, null, false);

                        if (objMsg2.msgType == MsgType.Request)
                        {
                            objMsgSeq = new ValidateMsgSeq(objMsg2.msgType, objMsg2.IsTesterMsg);
                            // The DUT's reply to the Request decides the branch below: Reject,
                            // Accept or something else.
                            objMsg1 = objHelperclass.GetPDMsgResponseFromList(objPDMsgLst, objMsg2.MsgInd + 1, objMsgSeq, out iRespIndex, true, true);

                            if (objMsg1 != null)
                            {
                                testObj.MapPacketDetails(objMsg1, testObj, null, false);

                                // A Reject ends the test as a Fail, because no PS_Ready can
                                // follow.
                                if (objMsg1.msgType == MsgType.Reject)
                                {
                                    testObj.UpdateTestResult(TestResult.Fail);
                                    testObj.UpdateTestDesc("DUT failed to send PS_Rdy message", -1);
                                }
                                else if (objMsg1.msgType == MsgType.Accept)
                                {
                                    objMsgSeq = new ValidateMsgSeq(objMsg1.msgType, objMsg1.IsTesterMsg);
                                    // As in the E9 validator, this search after Accept passes
                                    // false as its fifth argument.
                                    objMsg2 = objHelperclass.GetPDMsgResponseFromList(objPDMsgLst, objMsg1.MsgInd + 1, objMsgSeq, out iRespIndex, false, true);

                                    if (objMsg2 != null)
                                    {
                                        testObj.MapPacketDetails(objMsg2, testObj, null, false);

                                        if (objMsg2.msgType == MsgType.PS_Ready)
                                        {
                                            // PS_Ready's own message ID is passed, with the Source
                                            // power role and DRP port type; the helper writes the
                                            // verdict.
                                            objHelperclass.Validate_MsgHeader_Rev2_Deterministic(testObj, objMsg2, 0, objMsg2.msgID,
                                                                                Port_Power_Role.Source, PD_PORT_Type.PD_DRP,
                                                                                true, true);
                                        }
                                        else
                                        {
                                            testObj.UpdateTestResult(TestResult.Fail);
                                            testObj.UpdateTestDesc("Unexpected response from DUT", -1);
                                        }
                                    }
                                    else
                                    {
                                        testObj.UpdateTestResult(TestResult.Fail);
                                        testObj.UpdateTestDesc("DUT failed to respond after Accept message", -1);
                                    }
                                }
                                else
                                {
                                    testObj.UpdateTestResult(TestResult.Fail);
                                    testObj.UpdateTestDesc("DUT sent unexpected response", -1);
                                }
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.Fail);
                                testObj.UpdateTestDesc("DUT failed to respond for request mesage", -1);
                            }
                        }
                        else
                        {
                            // A non-Request tester reply is not the DUT's fault, so the result is
                            // Indecisive.
                            testObj.UpdateTestResult(TestResult.Indecisive);
                            testObj.UpdateTestDesc("Tester Initiated unexpected message", -1);
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Indecisive);
                        testObj.UpdateTestDesc("Tester failed to send request packet with last PDO", -1);
                    }
                }
                else
                {
                    // A missing Source_Capabilities from the DUT counts as a Fail.
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("DUT failed to send Source cap", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.OutputDebugWindow_On_UnHandledException,
                                                    "DeterministicTestEngine->Validate_TD_PD_SRC_E9_PS_RDY_sent_timely() " + ex);
            }
        }

        /// <summary>
        /// E10 runs both contracts and hands the capture count, taken between them, to
        /// Validate_TD_PD_SRC_E10_PS_RDY_Fields_Checks for the PS_Ready header check.
        /// </summary>
        public bool TD_PD_SRC_E10_PS_RDY_Fields_Checks(TestCaseHelper.TestCaseDetails testObj)
        {
            bool bRet = false;

            // The capture index is stored on the result object before traffic starts.
            testObj.TestResultObject.ProtCaptureIndex = ModuleHelper.GetProtCaptureIndexFromResultTable();

            try
            {
                int iContractWaitTime = iPDCDelay;
                int iPrevIndex = ModuleHelper.GetProtCaptureIndexFromResultTable();
                List<LSADC_Channel> objAnalysisChnls = new List<LSADC_Channel>();
                // The first contract obtains the DUT's capabilities, and iPDCDelay is passed as
                // its wait time.
                ReturnStatus ret = objTstrComm.SimulatePDContract(ControllerConfigEnum.Select_BasicPDC_General,
                                                                            m_RpValue, null,
                                                                            new Configure_PDC(MsgType.GetSourceCap),
                                                                            testObj.DisplayName, false, objAnalysisChnls, true, iContractWaitTime);
                if (ret.Status)
                {
                    //first capture Source Cap message from DUT
                    int iStartInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    // The validator's search begins at the count taken on the line above, so the
                    // first contract's Source_Capabilities are skipped there, while the PDO lookup
                    // below still scans from index 0.
                    ValidateMsgSeq objMsgSeq = new ValidateMsgSeq(MsgType.Src_Capabilities, false);

                    //8.4.1.3.2 Item 2
                    PDMessage objSrcCapmsg = objHelperclass.GetPDMsgFromList(objTstrComm.m_StrmSrv.GetCCLineMsg, objMsgSeq, 0);
                    
                    // When no PDOs are found, only the second contract is skipped; the validator
                    // still runs.
                    List<PsTestSelection> validPDO_l = ModuleHelper.GetOnlyPDOs(objSrcCapmsg);
                    if (validPDO_l.Count > 0)
                    {
                        testObj.TestResultObject.MapPacketDetails(objSrcCapmsg, testObj.TestResultObject, null, false);

                        PsTestSelection objpdo = validPDO_l[validPDO_l.Count - 1];
                        // The last PDO is requested at position validPDO_l.Count, with its current
                        // as both operating and maximum current.
                        Configure_PDC objPDCCfg = new Configure_PDC((uint)validPDO_l.Count, objpdo.Current, objpdo.Current, objpdo.Voltage);
                        // This contract is labelled "Src_12" and its return status is ignored.
                        objTstrComm.SimulatePDContract(ControllerConfigEnum.Select_BasicPDC_General, m_RpValue, objPDCCfg, "Src_12", false, null, false);
                    }

                    //and then collect Request and Accept message after Source Cap
                    Validate_TD_PD_SRC_E10_PS_RDY_Fields_Checks(testObj.TestResultObject, iStartInd);
                }
                else
                {
                    // A failed first contract reports its own verdict and error and skips
                    // validation.
                    testObj.TestResultObject.UpdateTestResult(ret.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(ret.GetError(), -1);
                }
            }
            catch (Exception ex)
            {
                bRet = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.OutputDebugWindow_On_UnHandledException,
                                                    "DeterministicTestEngine->TD_PD_SRC_E10_PS_RDY_Fields_Checks() " + ex);
            }
            
            // Stop_Service runs after the try/catch, whether or not an exception occurred.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

            return bRet;
        }
        #endregion

        #region SRC_E11 and SRC_E12

        /// <summary>
        /// Sets up a contract for the zero-based PDO index pdoInd that requests currentPerc percent
        /// of that PDO's current, after setting up a separate request packet with fixed values.
        /// </summary>
        private void Configure_Accept_E11_E12(int pdoInd, int currentPerc, PsTestSelection pdo)
        {
            // Tester communication is switched on before any configuration, and the catch below
            // sets the same flag.
            objTester.IsTesterCommEn = true;
            // Dividing by 100.0 keeps the percentage fractional; for example, 3.0 A at 50 gives
            // 1.5 A, while integer division by 100 would give 0 A.
            double dCurrent = pdo.Current * (currentPerc /100.0);

            try
            {
                // pdoInd is zero-based, so pdoInd + 1 gives the 1-based object position; for
                // example, index 2 becomes position 3.
                Configure_PDC objPDC = new Configure_PDC((uint)(pdoInd + 1), dCurrent, dCurrent, pdo.Voltage);
                // The capability mismatch and giveback flags are cleared on both configurations
                // built here.
                objPDC.setCapMismatchbit = false;
                objPDC.setGivebackflag = false;

                // This fixed configuration (0.1 A at 5.0 V) only supplies the operating current
                // used in the packet setting below.
                Configure_PDC objReq = new Configure_PDC((uint)(pdoInd + 1), 0.1, 0.1, 5.0);
                objReq.setCapMismatchbit = false;
                objReq.setGivebackflag = false;

                // The request packet is set with auto-response disabled, while the contract call
                // below passes Enable_AutoResponse, so the order of these two calls matters.
                objTester.RequestPacketSetting((USbRegCode)213, (uint)(pdoInd + 1), objReq.OperCurrent, objReq.OperCurrent,
                                                             Request_Cfg_Type.Disable_AutoResponse, 0,
                                                             false, false, false, false, false, false, false);

                // The contract uses the scaled current and the PDO's voltage, and its return
                // status is not checked.
                objTstrComm.SimulatePDContract(ControllerConfigEnum.Select_BasicPDC_General, m_RpValue, objPDC, "Src_12", false, null, false, null, 0, Request_Cfg_Type.Enable_AutoResponse, false, false, false);

            }
            catch (Exception ex)
            {
                // Even after an exception, tester communication is left enabled before the failure
                // is logged.
                objTester.IsTesterCommEn = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.OutputDebugWindow_On_UnHandledException,
                                                    "DeterministicTestEngine->Configure_Accept_Req() " + ex);
            }
        }

        /// <summary>
        /// Validates, from iPrevMsgInd on, the tester's Request followed by the DUT's Accept, then
        /// the Accept followed by PS_Ready, and only then checks the PS_Ready response time.
        /// </summary>
        private void Validate_SRC_E11(PDTestResult testObj, int iPrevMsgInd, int pdoInd)
        {
            try
            {
                //Step 7: Requests Pdo 
                //Tester receives GoodCRC, Accept and PS_Rdy message
                //Req -->---GCR-------------(GCT--S-A)------GCT--PR...
                List<PDMessage> objPDMsgLst = objTstrComm.m_StrmSrv.GetCCLineMsg;
                // result is passed as the third argument of the Accept sequence below, where the
                // first pair of sequences passes 0.
                int result = 1;

                // Both sequences start at iPrevMsgInd, so messages logged before that index are
                // not matched.
                ValidateMsgSeq objMsgSeq = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.SOP, iPrevMsgInd);
                ValidateMsgSeq objReqMsgSeq = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP, iPrevMsgInd);
                // Each ValidatePDmsg_VDMmsgSeq call must return true before the next step runs; a
                // false return stops validation here, and any verdict is left to that helper.
                if (objHelperclass.ValidatePDmsg_VDMmsgSeq(testObj, objPDMsgLst, objMsgSeq, objReqMsgSeq, false, false))
                {
                    //Validate Response Time
                    objMsgSeq = new ValidateMsgSeq(MsgType.Accept, false, result, SOP_TYPE.SOP, iPrevMsgInd);
                    // The PS_Ready sequence has no start index, unlike the Accept sequence it is
                    // paired with.
                    objReqMsgSeq = new ValidateMsgSeq(MsgType.PS_Ready, false);

                    if (objHelperclass.ValidatePDmsg_VDMmsgSeq(testObj, objPDMsgLst, objMsgSeq, objReqMsgSeq, false, false))
                    {
                        // The response time is checked only after both sequence checks pass, with
                        // 450 passed as the limit.
                        objHelperclass.ValidateResponseTime_Msgpck(testObj, objPDMsgLst, objMsgSeq, objReqMsgSeq, 450);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged only, leaving the result object as the helpers last set
                // it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.OutputDebugWindow_On_UnHandledException,
                                                    "DeterministicTestEngine -> Validate_SRC_E11_E12() " + ex);
            }
        }
        #endregion
    }
}
