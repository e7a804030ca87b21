/*
 * Runs a USB Power Delivery minimum-PDO check on one or two tester ports, depending on
 * ModuleHelper.TbtPortNo. In the dual-port path, port A is attached and validated, a request for
 * port A's first source PDO is sent, and the Source_Capabilities/Accept/PS_Ready exchange is
 * checked against a message-count baseline. Only after that request is found does port B get
 * attached and put through the same sequence. Each port's outcome goes into its own PDTestResult,
 * and both are appended to the caller's result at the end. The single-port path runs the port A
 * steps only, without the message-count check, and the finally block restores port A in
 * upstream-facing configuration even after early returns or exceptions.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;

namespace USB_PDModule
{
    public partial class TBTClassFactory
    {
        /// <summary>
        /// minPDOTestResult receives the overall status, the failure descriptions for attach and
        /// port A request problems and, in dual-port mode, the appended per-port results;
        /// displayName also prefixes the per-port result names.
        /// </summary>
        public bool TBT_4_2_Minimun_PDO_Check_MultiPort_Execution(TestCaseHelper.PDTestResult minPDOTestResult,
                                                                    string displayName, string testCaseEnum)
        {
            bool result = false;
            try
            {
                #region Dual Port Execution
                // Any port count other than DUALPORT takes the single-port branch below.
                if (ModuleHelper.TbtPortNo == AppFrameWork.PortCount.DUALPORT)
                {
                    SelvaDex.PDMessage srcCapabilities, requestPDO, srcAccept;

                    // Separate per-port results, named for example "<displayName> PORT:A", so each
                    // port's outcome is reported on its own line after the sequence ends.
                    TestCaseHelper.PDTestResult enumTestResultPortA = new TestCaseHelper.PDTestResult(displayName + " PORT:A");
                    TestCaseHelper.PDTestResult enumTestResultPortB = new TestCaseHelper.PDTestResult(displayName + " PORT:B");

                    // A failed attach marks the whole test FAIL and returns at once; the finally
                    // block still runs and resets the controller.
                    TestCaseHelper.ReturnStatus rVal = AttachPortA(displayName, false, false, false);
                    if (!rVal.Status)
                    {
                        minPDOTestResult.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                        minPDOTestResult.UpdateTestDesc("Port A: PD-Contract not negotiated");
                        return result;
                    }

                    // The port argument is 1 for port A and 2 for port B; attach problems are
                    // written into the overall result, not the per-port one.
                    if (m_multiPortHelper.Validate_DUT_Attach(minPDOTestResult, 1, false))
                    {
                        // Runs before the max-PDO check, which reads ModuleHelper.SourcePDOs_PortA
                        // and SourcePDOs_PortB.
                        m_multiPortHelper.UpdatePDOFromLatestCapabilities(1, true);

                        // validate thunderbolt max pdo.
                        bool isSupported = ModuleHelper.Validate_Thunderbolt_MaxPDO(true, ModuleHelper.SourcePDOs_PortA, ModuleHelper.SourcePDOs_PortB, enumTestResultPortA);

                        if (isSupported)
                        {
                            // Called with true ahead of port A's request and with false ahead of
                            // port B's.
                            SetPort_Communication(true);

                            // Port A is marked PASS once the max-PDO check passes, before its
                            // request is sent; a later request failure is reported through
                            // minPDOTestResult instead.
                            enumTestResultPortA.UpdateTestResult(AppFrameWork.TestResult.PASS);
                            enumTestResultPortA.UpdateTestDesc($"Port A: {SelvaDex.OriginType.DUT.DeclaredName()} support minimum PDO 5V@3A");

                            // The same value is passed as both numeric arguments of
                            // RequestPacketSetting and as the value GetRequestPacket matches.
                            double requestvoltage = 1.50d;
                            // The message count is taken before the request so VerifyChgInMsgCnt
                            // can compare the later count against this baseline.
                            int currentCCline_A = objComm.m_StrmSrv.GetCCLineMsg.Count;
                            objComm.GetMsgCount((int)BeltaRex.USbRegCode.READMSG_CNT_PORT_A);

                            // The object position is the first PDO's PsIndex plus one, so a
                            // PsIndex of 0 requests position 1.
                            objtester.RequestPacketSetting(BeltaRex.USbRegCode.PROTOCOL_REQ,
                                                    (uint)ModuleHelper.SourcePDOs_PortA[0].PsIndex + 1,
                                                    requestvoltage,
                                                    requestvoltage,
                                                    ModuleHelper.EnableGivebackflagPortA,
                                                    ModuleHelper.EnableCapMismatchPortA,
                                                    false,
                                                    false,
                                                    BeltaRex.Request_Cfg_Type.PDO, true);
                            // The 8 second wait gives the request exchange time to finish before
                            // the message count is checked.
                            objComm.WaitFor(8000);

                            // validate the request pdo acceptance
                            objComm.VerifyChgInMsgCnt(
                                (int)SelvaDex.PDMessageParser.SourceMessageTypes.SOURCE_CAPABILITIES,
                                (int)SelvaDex.PDMessageParser.SourceMessageTypes.ACCEPT,
                                (int)SelvaDex.PDMessageParser.SourceMessageTypes.PS_READY,
                                currentCCline_A, BeltaRex.CommunicationPORT.PORT_A);

                            // get the port specific CC-LINE
                            List<SelvaDex.PDMessage> msgList = m_multiPortHelper.GetUpdatedMsgList(1);
                            // Looks in port A's message list for the request at the same position
                            // and value; the three out messages are not used after this call.
                            rVal = objComm.objHelper.GetRequestPacket(msgList, ModuleHelper.SourcePDOs_PortA[0].PsIndex + 1, requestvoltage, 0, out srcCapabilities, out requestPDO, out srcAccept);
                            if (rVal.Status)
                            {
                                // The return value is not checked; whether port B attached is
                                // decided by Validate_DUT_Attach on port 2 below.
                                AttachPortB(displayName);

                                // validate dut attach on PORT-B after negotiatione on port-A, 
                                // ports supports max-pdo class, but negotiated min pdo on port-A.
                                if (m_multiPortHelper.Validate_DUT_Attach(minPDOTestResult, 2, false))
                                {
                                    // Switches the communication setting to the port B side before
                                    // port B's PDOs are refreshed and checked.
                                    SetPort_Communication(false);

                                    m_multiPortHelper.UpdatePDOFromLatestCapabilities(2, true);

                                    // validate thunderbolt max pdo.
                                    isSupported = ModuleHelper.Validate_Thunderbolt_MaxPDO(false, ModuleHelper.SourcePDOs_PortA, ModuleHelper.SourcePDOs_PortB, enumTestResultPortB);

                                    if (isSupported)
                                    {
                                        enumTestResultPortB.UpdateTestResult(AppFrameWork.TestResult.PASS);

                                        // Port B keeps its own CC-line list, so its baseline is
                                        // read from GetCCLineMsg_PortB, not the port A list.
                                        int currentCCline_B = objComm.m_StrmSrv.GetCCLineMsg_PortB.Count;
                                        // Port B requests with 3.0, where port A used 1.50; the
                                        // rest of the request matches port A's, with port B's
                                        // giveback and mismatch flags.
                                        requestvoltage = 3.0d;

                                        objComm.GetMsgCount((int)BeltaRex.USbRegCode.READMSG_CNT_PORT_B);

                                        objtester.RequestPacketSetting(BeltaRex.USbRegCode.PROTOCOL_REQ,
                                                                (uint)ModuleHelper.SourcePDOs_PortB[0].PsIndex + 1,
                                                                requestvoltage,
                                                                requestvoltage,
                                                                ModuleHelper.EnableGivebackflagPortB,
                                                                ModuleHelper.EnableCapMismatchPortB,
                                                                false,
                                                                false,
                                                                BeltaRex.Request_Cfg_Type.PDO, true);
                                        objComm.WaitFor(8000);

                                        // validate the request pdo acceptance
                                        objComm.VerifyChgInMsgCnt(
                                            (int)SelvaDex.PDMessageParser.SourceMessageTypes.SOURCE_CAPABILITIES,
                                            (int)SelvaDex.PDMessageParser.SourceMessageTypes.ACCEPT,
                                            (int)SelvaDex.PDMessageParser.SourceMessageTypes.PS_READY,
                                            currentCCline_B, BeltaRex.CommunicationPORT.PORT_B);

                                        // get the port specific CC-LINE
                                        msgList = m_multiPortHelper.GetUpdatedMsgList(2);
                                        // Same lookup as on port A, against port B's message list
                                        // and port B's first PDO position.
                                        rVal = objComm.objHelper.GetRequestPacket(msgList,
                                                                                ModuleHelper.SourcePDOs_PortB[0].PsIndex + 1,
                                                                                requestvoltage,
                                                                                0, out srcCapabilities, out requestPDO, out srcAccept);
                                        // Port B's result was already PASS from the max-PDO check;
                                        // this sets it again and adds the description.
                                        if (rVal.Status)
                                        {
                                            enumTestResultPortB.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                            enumTestResultPortB.UpdateTestDesc($"Port B: {SelvaDex.OriginType.DUT.DeclaredName()} support minimum PDO 5V@3A");
                                        }
                                        else
                                        {
                                            // When no matching request is found,
                                            // ValidateRequestAMS examines the message list and
                                            // records the outcome in port B's result.
                                            ValidateRequestAMS(msgList, enumTestResultPortB, ModuleHelper.SourcePDOs_PortB[0].PsIndex + 1);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Port A's request failure goes into the overall result, and port
                                // B is never attached in this case.
                                ValidateRequestAMS(msgList, minPDOTestResult, ModuleHelper.SourcePDOs_PortA[0].PsIndex + 1);
                            }
                        }
                    }

                    // append port test results
                    AddTestResult(minPDOTestResult, enumTestResultPortA);
                    // Both per-port results are appended whatever step the sequence stopped at, so
                    // a port not reached keeps its initial state.
                    AddTestResult(minPDOTestResult, enumTestResultPortB);
                }
                #endregion
                else
                {
                    // Single-port mode repeats the port A attach; failure marks FAIL and returns
                    // the same way as in dual-port mode.
                    TestCaseHelper.ReturnStatus rVal = AttachPortA(displayName, false, false, false);
                    if (!rVal.Status)
                    {
                        minPDOTestResult.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                        minPDOTestResult.UpdateTestDesc("Port A: PD-Contract not negotiated");
                        return result;
                    }

                    if (m_multiPortHelper.Validate_DUT_Attach(minPDOTestResult, 1, false))
                    {
                        m_multiPortHelper.UpdatePDOFromLatestCapabilities(1, true);

                        // validate thunderbolt max pdo.
                        bool isSupported = ModuleHelper.Validate_Thunderbolt_MaxPDO(true, ModuleHelper.SourcePDOs_PortA, ModuleHelper.SourcePDOs_PortB, minPDOTestResult);

                        if (isSupported)
                        {
                            double requestvoltage = 3.0d;
                            // Same request as dual-port port A but with 3.0, and without a
                            // message-count baseline or a later packet lookup.
                            objtester.RequestPacketSetting(BeltaRex.USbRegCode.PROTOCOL_REQ,
                                                    (uint)ModuleHelper.SourcePDOs_PortA[0].PsIndex + 1,
                                                    requestvoltage,
                                                    requestvoltage,
                                                    ModuleHelper.EnableGivebackflagPortA,
                                                    ModuleHelper.EnableCapMismatchPortA,
                                                    false,
                                                    false,
                                                    BeltaRex.Request_Cfg_Type.PDO, true);
                            objComm.WaitFor(8000);

                            // PASS is set after the wait without reading the exchange back from
                            // the message list.
                            minPDOTestResult.UpdateTestResult(AppFrameWork.TestResult.PASS);
                            minPDOTestResult.UpdateTestDesc($"Port A: {SelvaDex.OriginType.DUT.DeclaredName()} support minimum PDO 5V@3A");
                        }
                    }
                    else
                    {
                        // A failed attach check returns here; Validate_DUT_Attach has already
                        // written its outcome into minPDOTestResult.
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                // Logs the full exception text with the method name as a prefix; the test result
                // itself is not updated here.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DEBUGMODE_INCLUDE_ALL,
                    $"{"TBTPwrtesting-> TBT_4_2_Minimun_PDO_Check_MultiPort_Execution()"}{ex?.ToString()}");
            }
            finally
            {
                // Runs on every exit path, including early returns, so the next test starts on
                // port A.
                BeltaRex.PD_Controller.CommPORT = BeltaRex.CommunicationPORT.PORT_A;
                objComm.objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.UPSTREAM_FACING_PORT);
                // Called even in single-port mode, where port B was never attached.
                m_multiPortHelper.SimulateDetach_PortB();
            }

            return result;
        }
    }
}
