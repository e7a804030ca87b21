/*
 * Runs the PD3 source-device test cases. Each helper first sets up a PD3 contract through
 * SimulatePDContractandInitMsgs, then sends a message group through InitGrpmsgs and hands the
 * captured CC-line messages (ObjCommunication.m_StrmSrv.GetCCLineMsg) to the matching check on the
 * SourceTestsRev3 object. Several helpers run a second pass with both contract flags false and
 * record two sub-results. Each helper keeps a local err flag that usually holds the last
 * InitGrpmsgs result; when it ends false, one more InitGrpmsgs(null, testObj, true, true) call
 * runs after the try block. Exceptions are only written to the debug logger and are never
 * rethrown.
 */
using AppFrameWork;

using NorveVo;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using TestCaseHelper;
using Newtonsoft.Json.Linq;

namespace USB_PDModule
{
    public partial class PD3_CTS_Factory
    {
        #region Source Device Tests
        /// <summary>
        /// Runs two passes. The first uses both contract flags true and checks from capture index 0
        /// into subtest1. The second repeats the contract with both flags false and checks from
        /// ObjCommunication.m_PrevMsgind into a new sub-result whose name ends in
        /// _Unchunked(False). Both sub-results go into testObj.TestResultObject.
        /// </summary>
        private void HelperSRC3_E19(SourceTestsRev3 objsrctest, TestCaseDetails testObj, PDTestResult subtest1)
        {
            // Starts true, so an exception thrown before any InitGrpmsgs call returns skips the
            // trailing call after the catch; only a false value left here triggers that call.
            bool err = true;
            try
            {
                // If this first setup fails, nothing is recorded and err stays true, so the method
                // ends without any further InitGrpmsgs call.
                if (SimulatePDContractandInitMsgs(testObj, ControllerConfigEnum.PD3, true, true) == true)
                {
                    // Uses the two-argument InitGrpmsgs form, while the second pass uses the
                    // four-argument form with both flags true.
                    err = InitGrpmsgs(Config_SRC_Tests18_19(), testObj);
                    // Start index 0 makes the check read the capture from its first message;
                    // IsDUTUnChunked is read after the group has run.
                    objsrctest.SRC3_E19_ManufacturerInfo_Checks(subtest1, ObjCommunication.m_StrmSrv.GetCCLineMsg, 0, ObjCommunication.IsDUTUnChunked);
                    testObj.TestResultObject.AddTest(subtest1);

                    // Called between the passes with the packet wait type, before the second
                    // contract setup; its return value is not used.
                    ObjCommunication.GetMsgCount(MsgWaitType.eMsg_Pkt);

                    PDTestResult subtest2 = new PDTestResult(testObj.TestCaseEnum, $"{testObj.DisplayName}_Unchunked(False)");

                    // Both flags false set this pass apart from the first. If setup fails,
                    // InitGrpmsgs still runs with a null group, so err reflects that call.
                    if (SimulatePDContractandInitMsgs(testObj, ControllerConfigEnum.PD3, false, false) == true)
                    {
                        err = InitGrpmsgs(Config_SRC_Tests18_19(), testObj, true, true);
                        // Reads the capture from the index held in ObjCommunication.m_PrevMsgind
                        // rather than from 0, unlike the first pass.
                        objsrctest.SRC3_E19_ManufacturerInfo_Checks(subtest2, ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjCommunication.m_PrevMsgind, ObjCommunication.IsDUTUnChunked);
                    }
                    else
                        err = InitGrpmsgs(null, testObj, true, true);

                    // Sits outside the if/else, so a failed second setup still adds a sub-result
                    // that no check has filled.
                    testObj.TestResultObject.AddTest(subtest2);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> HelperSRC3_E19()" + ex);
            }
            // Whenever the last assignment left err false, InitGrpmsgs runs once more with no
            // message group, whether the try block finished or threw after that assignment.
            if (err == false)
                InitGrpmsgs(null, testObj, true, true);
        }
        /// <summary>
        /// Single pass whose result goes straight into testObj.TestResultObject instead of a
        /// separate sub-result. It sends the same group as the two-pass E19 helper, using the
        /// four-argument form.
        /// </summary>
        private void HelpeSRC3_E18(SourceTestsRev3 objsrctest, TestCaseDetails testObj)
        {
            bool err = true;

            try
            {
                if (SimulatePDContractandInitMsgs(testObj, ControllerConfigEnum.PD3, true, true) == true)
                {
                    // Set false before InitGrpmsgs, so if that call throws, err stays false and
                    // the trailing InitGrpmsgs(null, ...) call after the catch still runs.
                    err = false;
                    err = InitGrpmsgs(Config_SRC_Tests18_19(), testObj, true, true);
                    // The check gets the whole capture and no start index.
                    objsrctest.SRC3_E18_ManufacturerInfo_sentTimely(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);
                }
                else
                    err = InitGrpmsgs(null, testObj, true, true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> HelpeSRC3_E18()" + ex);
            }
            if (err == false)
                InitGrpmsgs(null, testObj, true, true);
        }
        /// <summary>
        /// Same two-pass flow as HelperSRC3_E19, but with the Config_SRC_Tests17 group and the
        /// Battery_Cap_InvalidRef check.
        /// </summary>
        private void HelperSRC3_E17(SourceTestsRev3 objsrctest, TestCaseDetails testObj, PDTestResult subtest1)
        {
            bool err = true;
            try
            {
                if (SimulatePDContractandInitMsgs(testObj, ControllerConfigEnum.PD3, true, true) == true)
                {
                    // As in the other helpers, this false covers an exception thrown inside the
                    // next InitGrpmsgs call, so the trailing cleanup call still runs.
                    err = false;
                    err = InitGrpmsgs(Config_SRC_Tests17(), testObj);
                    objsrctest.SRC3_E17_Battery_Cap_InvalidRef_Checks(subtest1, ObjCommunication.m_StrmSrv.GetCCLineMsg, 0, ObjCommunication.IsDUTUnChunked);
                    testObj.TestResultObject.AddTest(subtest1);

                    // Same separation between passes as in the other two-pass helpers; the count
                    // it returns is discarded.
                    ObjCommunication.GetMsgCount(MsgWaitType.eMsg_Pkt);

                    PDTestResult subtest2 = new PDTestResult(testObj.TestCaseEnum, $"{testObj.DisplayName}_Unchunked(False)");

                    if (SimulatePDContractandInitMsgs(testObj, ControllerConfigEnum.PD3, false, false) == true)
                    {
                        // The second pass resends the same Config_SRC_Tests17 group, now with both
                        // InitGrpmsgs flags true.
                        err = InitGrpmsgs(Config_SRC_Tests17(), testObj, true, true);
                        // Starts at m_PrevMsgind, so this check reads from the index held there
                        // and not from the first message of the first pass.
                        objsrctest.SRC3_E17_Battery_Cap_InvalidRef_Checks(subtest2, ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjCommunication.m_PrevMsgind, ObjCommunication.IsDUTUnChunked);
                    }
                    else
                        err = InitGrpmsgs(null, testObj, true, true);


                    // Added whether or not the second setup succeeded.
                    testObj.TestResultObject.AddTest(subtest2);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> HelperSRC3_E17()" + ex);
            }
            if (err == false)
                InitGrpmsgs(null, testObj, true, true);
        }
        /// <summary>
        /// Two passes, like HelperSRC3_E19. The first sends Config_SRC_Tests16. The second builds
        /// its own two-message group in place of a config method.
        /// </summary>
        private void HelperSRC3_E16(SourceTestsRev3 objsrctest, TestCaseDetails testObj, PDTestResult subtest1)
        {
            bool err = true;
            try
            {
                if (SimulatePDContractandInitMsgs(testObj, ControllerConfigEnum.PD3, true, true) == true)
                {
                    // With no err = false before this call, an exception here leaves err true and
                    // skips the trailing cleanup call.
                    err = InitGrpmsgs(Config_SRC_Tests16(), testObj);
                    // Passes 7 and then start index 0 before the chunking flag. The second pass
                    // passes 0 and m_PrevMsgind in those same positions.
                    objsrctest.SRC3_E16_Battery_Cap_Checks(subtest1, ObjCommunication.m_StrmSrv.GetCCLineMsg, 7, 0, ObjCommunication.IsDUTUnChunked);
                    testObj.TestResultObject.AddTest(subtest1);

                    ObjCommunication.GetMsgCount(MsgWaitType.eMsg_Pkt);

                    PDTestResult subtest2 = new PDTestResult(testObj.TestCaseEnum, $"{testObj.DisplayName}_Unchunked(False)");

                    if (SimulatePDContractandInitMsgs(testObj, ControllerConfigEnum.PD3, false, false) == true)
                    {
                        // A second GetMsgCount call, made after the new contract and before the
                        // custom group is sent, on top of the one between the passes.
                        ObjCommunication.GetMsgCount(MsgWaitType.eMsg_Pkt);

                        // Group order follows insertion order: the NOT_SUPPORTED message is added
                        // first and the BATTERY_CAPABILITIES message second.
                        FwMsgGrp RespMsgGrp = new FwMsgGrp();
                        // Both messages are built with the same constructor arguments; only their
                        // headers and payloads differ.
                        FwMsgCfg NotSupport = new FwMsgCfg(true, true, SOP_TYPE.SOP0, false);
                        NotSupport.UpdateHeader(MsgType.NOT_SUPPORTED_MSG, 2, 0);
                        RespMsgGrp.msgList.Add(NotSupport);

                        FwMsgCfg NotSupport1 = new FwMsgCfg(true, true, SOP_TYPE.SOP0, false);
                        // Unlike the NOT_SUPPORTED header (updated with 2 and 0, no payload), this
                        // header gets 2, 1 and an extra true, plus the one-word payload below.
                        NotSupport1.UpdateHeader(MsgType.BATTERY_CAPABILITIES_MSG, 2, 1, true);
                        uint Datachunkheader = 0x8001;
                        // The payload list holds exactly one uint, the value in Datachunkheader.
                        NotSupport1.UpdatePayload(new List<uint>() { Datachunkheader });
                        RespMsgGrp.msgList.Add(NotSupport1);

                        // The custom group goes through the four-argument form with both flags
                        // true, and its result becomes err.
                        err = InitGrpmsgs(RespMsgGrp, testObj, true, true);
                        // The 0 takes the slot that held 7 in the first pass; m_PrevMsgind sets
                        // where this check starts in the capture.
                        objsrctest.SRC3_E16_Battery_Cap_Checks(subtest2, ObjCommunication.m_StrmSrv.GetCCLineMsg, 0, ObjCommunication.m_PrevMsgind, ObjCommunication.IsDUTUnChunked);
                    }
                    else
                        err = InitGrpmsgs(null, testObj, true, true);
                    // Added in both branches, so a failed second setup leaves this sub-result
                    // unfilled by any check.
                    testObj.TestResultObject.AddTest(subtest2);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> HelperSRC3_E16()" + ex);
            }
            if (err == false)
                InitGrpmsgs(null, testObj, true, true);
        }

        /// <summary>
        /// Single pass that sends the Config_SRC_Tests15 group and writes the timing check result
        /// straight into testObj.TestResultObject.
        /// </summary>
        private void HelperSRC3_E15(SourceTestsRev3 objsrctest, TestCaseDetails testObj)
        {
            bool err = true;
            try
            {
                if (SimulatePDContractandInitMsgs(testObj, ControllerConfigEnum.PD3, true, true) == true)
                {
                    err = false;
                    // If this call throws, err keeps the false set above and the trailing cleanup
                    // call runs.
                    err = InitGrpmsgs(Config_SRC_Tests15(), testObj, true, true);
                    objsrctest.SRC3_E15_Battery_Caps_sentTimely(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);
                }
                else
                    err = InitGrpmsgs(null, testObj, true, true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> HelperSRC3_E14()" + ex);
            }
            if (err == false)
                InitGrpmsgs(null, testObj, true, true);
        }
        /// <summary>
        /// Two passes, but both send Config_SRC_Tests13_14 through the two-argument InitGrpmsgs
        /// form. The second pass has no else branch, and a null-group InitGrpmsgs call always
        /// follows the second sub-result.
        /// </summary>
        private void HelperSRC3_E14(SourceTestsRev3 objsrctest, TestCaseDetails testObj, PDTestResult subtest1)
        {
            bool err = true;
            try
            {
                if (SimulatePDContractandInitMsgs(testObj, ControllerConfigEnum.PD3, true, true) == true)
                {
                    err = false;
                    err = InitGrpmsgs(Config_SRC_Tests13_14(), testObj);
                    // Argument order differs from most checks here: the capture, the chunking
                    // flag, port type USBC, and then the start index, which is 0 for this pass.
                    objsrctest.SRC3_E14_Status_Checks(subtest1, ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjCommunication.IsDUTUnChunked, PD_PORT_Type.USBC, 0);
                    testObj.TestResultObject.AddTest(subtest1);

                    ObjCommunication.GetMsgCount(MsgWaitType.eMsg_Pkt);

                    PDTestResult subtest2 = new PDTestResult(testObj.TestCaseEnum, $"{testObj.DisplayName}_Unchunked(False)");

                    // With no else branch, a failed second setup goes straight to adding subtest2,
                    // and no InitGrpmsgs call is made for that pass.
                    if (SimulatePDContractandInitMsgs(testObj, ControllerConfigEnum.PD3, false, false) == true)
                    {
                        err = InitGrpmsgs(Config_SRC_Tests13_14(), testObj);
                        // Same check as the first pass; the start index at the end is m_PrevMsgind
                        // instead of 0.
                        objsrctest.SRC3_E14_Status_Checks(subtest2, ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjCommunication.IsDUTUnChunked, PD_PORT_Type.USBC, ObjCommunication.m_PrevMsgind);
                    }
                    testObj.TestResultObject.AddTest(subtest2);
                    // Runs for both outcomes of the second setup and overwrites err. When the try
                    // block completes, only this call's result decides whether the trailing
                    // cleanup call runs.
                    err = InitGrpmsgs(null, testObj, true, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> HelperSRC3_E14()" + ex);
            }
            if (err == false)
                InitGrpmsgs(null, testObj, true, true);
        }
        /// <summary>
        /// Single pass that sends the same Config_SRC_Tests13_14 group as HelperSRC3_E14, but with
        /// both flags true. It also gives the check the capture size from before the group was
        /// sent.
        /// </summary>
        private void HelperSRC3_E13(SourceTestsRev3 objsrctest, TestCaseDetails testObj)
        {
            bool err = true;
            try
            {
                if (SimulatePDContractandInitMsgs(testObj, ControllerConfigEnum.PD3, true, true) == true)
                {
                    err = false;
                    // Taken after the contract setup and before InitGrpmsgs. For example, with 40
                    // messages already captured, 40 is passed to the check along with the capture,
                    // which by then also holds the messages from the group run.
                    int beforelist = ObjCommunication.m_StrmSrv.GetCCLineMsg.Count;
                    err = InitGrpmsgs(Config_SRC_Tests13_14(), testObj, true, true);
                    // The capture and the earlier count are read from the same
                    // ObjCommunication.m_StrmSrv object, so any messages added between the two
                    // reads are counted only in the capture.
                    objsrctest.SRC3_E13_Status_sentTimely(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, beforelist);
                }
                else
                    err = InitGrpmsgs(null, testObj, true, true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> HelperSRC3_E12()" + ex);
            }
            if (err == false)
                InitGrpmsgs(null, testObj, true, true);
        }
        /// <summary>
        /// Two passes with the Config_SRC_Tests12 group: the first through the two-argument form
        /// from index 0, the second through the four-argument form from m_PrevMsgind.
        /// </summary>
        private void HelperSRC3_E12(SourceTestsRev3 objsrctest, TestCaseDetails testObj, PDTestResult subtest1)
        {
            bool err = true;
            try
            {
                if (SimulatePDContractandInitMsgs(testObj, ControllerConfigEnum.PD3, true, true) == true)
                {
                    err = false;
                    err = InitGrpmsgs(Config_SRC_Tests12(), testObj);
                    // Start index 0 comes before the chunking flag in this check's argument list.
                    objsrctest.SRC3_E12_Get_Battery_Status_Checks(subtest1, ObjCommunication.m_StrmSrv.GetCCLineMsg, 0, ObjCommunication.IsDUTUnChunked);
                    testObj.TestResultObject.AddTest(subtest1);

                    ObjCommunication.GetMsgCount(MsgWaitType.eMsg_Pkt);

                    PDTestResult subtest2 = new PDTestResult(testObj.TestCaseEnum, $"{testObj.DisplayName}_Unchunked(False)");

                    // Both flags false. If setup fails, the else branch still resets through
                    // InitGrpmsgs with a null group.
                    if (SimulatePDContractandInitMsgs(testObj, ControllerConfigEnum.PD3, false, false) == true)
                    {
                        err = InitGrpmsgs(Config_SRC_Tests12(), testObj, true, true);
                        objsrctest.SRC3_E12_Get_Battery_Status_Checks(subtest2, ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjCommunication.m_PrevMsgind, ObjCommunication.IsDUTUnChunked);
                    }
                    else
                        err = InitGrpmsgs(null, testObj, true, true);

                    // Recorded after either branch of the second setup.
                    testObj.TestResultObject.AddTest(subtest2);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> HelperSRC3_E12()" + ex);
            }
            if (err == false)
                InitGrpmsgs(null, testObj, true, true);
        }
        /// <summary>
        /// Single pass that sends Config_SRC_Tests11 and checks the whole capture, writing into
        /// testObj.TestResultObject.
        /// </summary>
        private void HelperSRC3_E11(SourceTestsRev3 objsrctest, TestCaseDetails testObj)
        {
            bool err = true;
            try
            {
                if (SimulatePDContractandInitMsgs(testObj, ControllerConfigEnum.PD3, true, true) == true)
                {
                    err = false;
                    // An exception in this call leaves err false from the line above, so the
                    // cleanup call after the catch still runs.
                    err = InitGrpmsgs(Config_SRC_Tests11(), testObj, true, true);
                    objsrctest.SRC3_E11_Get_Status_Checks(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);
                }
                else
                    err = InitGrpmsgs(null, testObj, true, true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> HelperSRC3_E11()" + ex);
            }
            if (err == false)
                InitGrpmsgs(null, testObj, true, true);
        }
        /// <summary>
        /// Single pass that sends Config_SRC_Tests10 and runs the unrecognised-message check on the
        /// whole capture.
        /// </summary>
        private void HelperSRC3_E10(SourceTestsRev3 objsrctest, TestCaseDetails testObj)
        {
            bool err = true;
            try
            {
                if (SimulatePDContractandInitMsgs(testObj, ControllerConfigEnum.PD3, true, true) == true)
                {
                    err = false;
                    // Same err handling as the other single-pass helpers: a false result, or a
                    // throw inside this call, leads to the trailing cleanup call.
                    err = InitGrpmsgs(Config_SRC_Tests10(), testObj, true, true);
                    objsrctest.SRC3_E10_Unrecognise_msg_Received(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);
                }
                else
                    err = InitGrpmsgs(null, testObj, true, true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> HelperSRC3_E10()" + ex);
            }
            if (err == false)
                InitGrpmsgs(null, testObj, true, true);
        }
        /// <summary>
        /// Single pass that sends Config_SRC_Tests9 and runs the Battery_Status_InvalidRef check on
        /// the whole capture.
        /// </summary>
        private void HelperSRC3_E9(SourceTestsRev3 objsrctest, TestCaseDetails testObj)
        {
            bool err = true;
            try
            {
                if (SimulatePDContractandInitMsgs(testObj, ControllerConfigEnum.PD3, true, true) == true)
                {
                    err = false;
                    // The check below runs only if this call returns without throwing; otherwise
                    // the catch logs the exception and err stays false.
                    err = InitGrpmsgs(Config_SRC_Tests9(), testObj, true, true);
                    objsrctest.SRC3_E9_Battery_Status_InvalidRef_Check(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);
                }
                else
                    err = InitGrpmsgs(null, testObj, true, true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> HelperSRC3_E9()" + ex);
            }
            if (err == false)
                InitGrpmsgs(null, testObj, true, true);
        }
        /// <summary>
        /// Single pass that sends Config_SRC_Tests8 and runs the Battery_Status field check on the
        /// whole capture.
        /// </summary>
        private void HelperSRC3_E8(SourceTestsRev3 objsrctest, TestCaseDetails testObj)
        {
            bool err = true;
            try
            {
                if (SimulatePDContractandInitMsgs(testObj, ControllerConfigEnum.PD3, true, true) == true)
                {
                    err = false;
                    // The result becomes err; when it is false, the trailing InitGrpmsgs(null,
                    // ...) call runs once more after the catch.
                    err = InitGrpmsgs(Config_SRC_Tests8(), testObj, true, true);
                    objsrctest.SRC3_E8_Battery_Status_Checks(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);
                }
                else
                    err = InitGrpmsgs(null, testObj, true, true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> HelperSRC3_E8()" + ex);
            }
            if (err == false)
                InitGrpmsgs(null, testObj, true, true);
        }
        /// <summary>
        /// Single pass that sends Config_SRC_Tests7 and runs the Battery_Status timing check on the
        /// whole capture.
        /// </summary>
        private void HelperSRC3_E7(SourceTestsRev3 objsrctest, TestCaseDetails testObj)
        {
            bool err = true;
            try
            {
                if (SimulatePDContractandInitMsgs(testObj, ControllerConfigEnum.PD3, true, true) == true)
                {
                    err = false;
                    // If this call throws, err keeps the false set above, and the trailing call
                    // runs after the catch logs the exception.
                    err = InitGrpmsgs(Config_SRC_Tests7(), testObj, true, true);
                    objsrctest.SRC3_E7_Battery_Status_sentTimely(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);
                }
                else
                    err = InitGrpmsgs(null, testObj, true, true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> HelperSRC3_E5()" + ex);
            }
            if (err == false)
                InitGrpmsgs(null, testObj, true, true);
        }
        /// <summary>
        /// Two passes with Config_SRC_Tests5_6, the group HelperSRC3_E5 also uses. Check arguments
        /// follow the E14 order: chunking flag, USBC port type, then start index.
        /// </summary>
        private void HelperSRC3_E6(SourceTestsRev3 objsrctest, TestCaseDetails testObj, PDTestResult subtest1)
        {
            bool err = true;
            try
            {
                if (SimulatePDContractandInitMsgs(testObj, ControllerConfigEnum.PD3, true, true) == true)
                {
                    err = false;
                    // The first pass uses the two-argument InitGrpmsgs form; the second uses the
                    // four-argument form with both flags true.
                    err = InitGrpmsgs(Config_SRC_Tests5_6(), testObj);
                    objsrctest.SRC3_E6_Source_Cap_Extend_Checks(subtest1, ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjCommunication.IsDUTUnChunked, PD_PORT_Type.USBC, 0);
                    testObj.TestResultObject.AddTest(subtest1);

                    ObjCommunication.GetMsgCount(MsgWaitType.eMsg_Pkt);

                    PDTestResult subtest2 = new PDTestResult(testObj.TestCaseEnum, $"{testObj.DisplayName}_Unchunked(False)");

                    // Unlike HelperSRC3_E14, a failed second setup here still runs InitGrpmsgs
                    // with a null group through the else branch.
                    if (SimulatePDContractandInitMsgs(testObj, ControllerConfigEnum.PD3, false, false) == true)
                    {
                        err = InitGrpmsgs(Config_SRC_Tests5_6(), testObj, true, true);
                        // The start index m_PrevMsgind comes last in this check's argument list.
                        objsrctest.SRC3_E6_Source_Cap_Extend_Checks(subtest2, ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjCommunication.IsDUTUnChunked, PD_PORT_Type.USBC, ObjCommunication.m_PrevMsgind);
                    }
                    else
                        err = InitGrpmsgs(null, testObj, true, true);
                    // Added after either branch, so it is recorded even when the second setup
                    // failed.
                    testObj.TestResultObject.AddTest(subtest2);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> HelperSRC3_E6()" + ex);
            }
            if (err == false)
                InitGrpmsgs(null, testObj, true, true);
        }
        /// <summary>
        /// Single pass that sends Config_SRC_Tests5_6, as HelperSRC3_E6 does, and runs the timing
        /// check on the whole capture.
        /// </summary>
        private void HelperSRC3_E5(SourceTestsRev3 objsrctest, TestCaseDetails testObj)
        {
            bool err = true;
            try
            {
                if (SimulatePDContractandInitMsgs(testObj, ControllerConfigEnum.PD3, true, true) == true)
                {
                    err = false;
                    // Runs with both flags true; an exception here leaves err false, so the
                    // cleanup call still runs.
                    err = InitGrpmsgs(Config_SRC_Tests5_6(), testObj, true, true);
                    objsrctest.SRC3_E5_Source_Cap_Extend_SentTimely(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);
                }
                else
                    err = InitGrpmsgs(null, testObj, true, true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> HelperSRC3_E5()" + ex);
            }
            if (err == false)
                InitGrpmsgs(null, testObj, true, true);
        }
        /// <summary>
        /// Single pass that sends Config_SRC_Tests4 and runs the revision check on the whole
        /// capture.
        /// </summary>
        private void HelperSRC3_E4(SourceTestsRev3 objsrctest, TestCaseDetails testObj)
        {
            bool err = true;
            try
            {
                if (SimulatePDContractandInitMsgs(testObj, ControllerConfigEnum.PD3, true, true) == true)
                {
                    err = false;
                    // The result becomes err and decides whether the trailing cleanup call runs.
                    err = InitGrpmsgs(Config_SRC_Tests4(), testObj, true, true);
                    objsrctest.SRC3_E4_Revision_Check(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);
                }
                else
                    err = InitGrpmsgs(null, testObj, true, true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> HelperSRC3_E4()" + ex);
            }
            if (err == false)
                InitGrpmsgs(null, testObj, true, true);
        }
        /// <summary>
        /// Single pass whose message group depends on the capture of the contract just set up. The
        /// check starts at m_PrevMsgind.
        /// </summary>
        private void HelperSRC3_E3(SourceTestsRev3 objsrctest, TestCaseDetails testObj)
        {
            bool err = true;
            try
            {
                if (SimulatePDContractandInitMsgs(testObj, ControllerConfigEnum.PD3, true, true) == true)
                {
                    err = false;
                    // Takes the PDO list from the current capture, and its last entry selects the
                    // Config_SRC_Tests2_3 group. If the list is empty, Count - 1 is -1, and the
                    // List indexer throws ArgumentOutOfRangeException, which the catch logs.
                    // Because err is already false at that point, the trailing cleanup call still
                    // runs.
                    List<PsTestSelection> PDOlistversion = objHelper.GetPDOList_SrcPkt(ObjCommunication.m_StrmSrv.GetCCLineMsg);
                    err = InitGrpmsgs(Config_SRC_Tests2_3(PDOlistversion[PDOlistversion.Count - 1]), testObj, true, true);
                    // m_PrevMsgind is read after InitGrpmsgs returns and passed as the start
                    // index.
                    objsrctest.SRC3_E3_PSRDY_Field_Checks(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjCommunication.m_PrevMsgind);
                }
                else
                    err = InitGrpmsgs(null, testObj, true, true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> HelperSRC3_E3()" + ex);
            }
            if (err == false)
                InitGrpmsgs(null, testObj, true, true);
        }
        /// <summary>
        /// Same flow as HelperSRC3_E3 with the Accept check. There is no err = false before the PDO
        /// lookup, so an exception from an empty list leaves err true and skips the trailing
        /// cleanup call.
        /// </summary>
        private void HelperSRC3_E2(SourceTestsRev3 objsrctest, TestCaseDetails testObj)
        {
            bool err = true;
            try
            {
                if (SimulatePDContractandInitMsgs(testObj, ControllerConfigEnum.PD3, true, true) == true)
                {
                    // The last PDO entry in the capture chooses the group; with an empty list the
                    // indexer throws before InitGrpmsgs is reached.
                    List<PsTestSelection> PDOlistversion = objHelper.GetPDOList_SrcPkt(ObjCommunication.m_StrmSrv.GetCCLineMsg);
                    err = InitGrpmsgs(Config_SRC_Tests2_3(PDOlistversion[PDOlistversion.Count - 1]), testObj, true, true);
                    // Starts the Accept check at the index held in m_PrevMsgind after the group
                    // has run.
                    objsrctest.SRC3_E2_Accept_Field_Checks(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjCommunication.m_PrevMsgind);
                }
                else
                    err = InitGrpmsgs(null, testObj, true, true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> HelperSRC3_E2()" + ex);
            }
            if (err == false)
                InitGrpmsgs(null, testObj, true, true);
        }
        /// <summary>
        /// Sends no prepared message group in either branch, and checks the Source_Capability
        /// fields in the capture left by the contract setup.
        /// </summary>
        private void HelperSRC3_E1(SourceTestsRev3 objsrctest, TestCaseDetails testObj)
        {
            bool err = true;
            try
            {
                if (SimulatePDContractandInitMsgs(testObj, ControllerConfigEnum.PD3, true, true) == true)
                {
                    err = false;
                    // A null group here works the same as in the failure branch; the only
                    // difference is that the check below runs afterward.
                    err = InitGrpmsgs(null, testObj, true, true);
                    // Receives the whole capture with no start index.
                    objsrctest.SRC3_E1_Source_Capability_Field_Checks(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);
                }
                else
                    err = InitGrpmsgs(null, testObj, true, true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> HelperSRC3_E1()" + ex);
            }
            // Runs only if err ended false, either from the InitGrpmsgs result above or because
            // that call threw after err was set false.
            if (err == false)
                InitGrpmsgs(null, testObj, true, true);
        }
        #endregion
    }
}
