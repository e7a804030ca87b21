/*
 * Builds USB PD source compliance sequences and runs the two-pass PPS Status check. The execution
 * helper runs a PD contract with unchunked extended-message support first set, then cleared, and
 * records one subtest per pass. Each Config_SRC_Tests* builder returns an FwMsgGrp, a list of
 * FwMsgCfg entries passed to InitGrpmsgs. Several builders read ObjCommunication.IsDUTUnChunked to
 * choose between a 32-bit payload word and three raw bytes, and two of them also configure
 * objTester. Every builder catches its own exceptions, logs them and returns an empty group
 * instead of null.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using BeltaRex;
using SelvaDex;
using TestCaseHelper;
using PelvoTec;
using AppFrameWork;
using Flir.Atlas.Image;
using Flir.Atlas.Live.Device;
using Flir.Atlas.Live.Discovery;

namespace USB_PDModule
{
    public partial class PD3_CTS_Factory
    {
        /// <summary>
        /// Runs the PPS Status test in two passes on one controller configuration. The first pass
        /// has unchunked support set and reads the expected Alert from message index 0. The second
        /// pass clears unchunked support and reads from ObjCommunication.m_PrevMsgind. Each pass
        /// applies the Config_SRC_Tests27_28 group through InitGrpmsgs before the field check.
        /// Failures go to UpdatePDC_Fail, and exceptions are only logged.
        /// </summary>
        private void TD_PD_SRC3_E28_ExecutionHelper(SourceTestsRev3 objsrctest, TestCaseHelper.TestCaseDetails testObj)
        {
            // Starts true so the no-APDO path never reaches the InitGrpmsgs(null, ...) call at the
            // end of the method.
            bool Temp_Status = true;
            try
            {
                Configure_PDC ObjPDControllerTemp = new Configure_PDC(MsgType.CTL_MSG);
                // The out parameter supplies the controller configuration that both passes use.
                // The true argument goes with the PPS setup.
                ConfigurePPSPDO(out ObjPDControllerTemp, true);
                ObjPDControllerTemp.SetUnchunkedExtnSupp = true;

                // If the configured controller did not request an APDO, the method records a
                // failure and runs neither pass. Temp_Status stays true on this path.
                if (!ObjPDControllerTemp.IsAPDO_Req)
                {
                    ReturnStatus FailedData = new ReturnStatus(true);
                    FailedData.PDCtestRes = TestResult.FAIL;
                    FailedData.UpdateError("Tester could not find APDO's{0}");
                    UpdatePDC_Fail(ComplianceTestEnum.TD_PD_SRC3_E28_PPS_Status, FailedData, true);
                }
                else
                {
                    PDTestResult Subtest1 = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_Unchunked(True)");
                    // The CFG request type is set only around this first contract call and is put
                    // back to Disable right after it, so later calls run without the custom PPS
                    // configuration.
                    ObjCommunication.IsCustomConfigReqd_PPS = Request_Cfg_Type.CFG;
                    ReturnStatus Sim_Result = ObjCommunication.SimulatePDContract(ControllerConfigEnum.AUTO_MODE, RpValue.NON, null, ObjPDControllerTemp, testObj.DisplayName, true);//CFG Type
                    ObjCommunication.IsCustomConfigReqd_PPS = Request_Cfg_Type.Disable;

                    if (Sim_Result.Status)
                    {
                        // Cleared before any group is applied. If an exception is thrown before
                        // InitGrpmsgs returns, the value stays false and the cleanup call after
                        // the catch still runs.
                        Temp_Status = false;
                        ValidateMsgSeq msg = new ValidateMsgSeq(SelvaDex.MsgType.EXTD_CTL, true, 0, 0, 0, (MsgTypeSec)PPS_Msg.ALERT);
                        // Looks up the expected Alert in the CC line message log starting at index
                        // 0, because this is the first contract of the test.
                        PDMessage ExpectedAlert = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg, msg, SOP_TYPE.SOP, null, 0);

                        // Temp_Status takes the result of applying the group, so a false return
                        // also triggers the cleanup at the end. This first pass passes false,
                        // false, and the later calls in this method pass true, true.
                        Temp_Status = InitGrpmsgs(Config_SRC_Tests27_28(), testObj, false, false);
                        objsrctest.SRC3_E28_PPS_Status_Fields_Check(Subtest1, ObjCommunication.m_StrmSrv.GetCCLineMsg, 0, ObjCommunication.IsDUTUnChunked, ExpectedAlert);
                        testObj.TestResultObject.AddTest(Subtest1);



                        // The second pass reuses the same controller object with unchunked support
                        // cleared. It calls SimulatePDContract with two extra trailing arguments,
                        // null and false.
                        PDTestResult Subtest2 = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_Unchunked(False)");
                        ObjPDControllerTemp.SetUnchunkedExtnSupp = false;
                        Sim_Result = ObjCommunication.SimulatePDContract(ControllerConfigEnum.AUTO_MODE, RpValue.NON, null, ObjPDControllerTemp, testObj.DisplayName, true, null, false);//CFG Type
                        if (Sim_Result.Status)
                        {
                            msg = new ValidateMsgSeq(SelvaDex.MsgType.EXTD_CTL, true, 0, 0, 0, (MsgTypeSec)PPS_Msg.ALERT);
                            // Searches from ObjCommunication.m_PrevMsgind instead of 0. The field
                            // check below receives the same offset.
                            ExpectedAlert = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg, msg, SOP_TYPE.SOP, null, ObjCommunication.m_PrevMsgind);

                            Temp_Status = InitGrpmsgs(Config_SRC_Tests27_28(), testObj, true, true);
                            objsrctest.SRC3_E28_PPS_Status_Fields_Check(Subtest2, ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjCommunication.m_PrevMsgind, ObjCommunication.IsDUTUnChunked, ExpectedAlert);
                        }
                        else
                        {
                            // On a failed second contract, the helper calls InitGrpmsgs with a
                            // null group before recording the failure. The outer else branch does
                            // the same.
                            Temp_Status = InitGrpmsgs(null, testObj, true, true);
                            UpdatePDC_Fail(ComplianceTestEnum.TD_PD_SRC3_E28_PPS_Status, Sim_Result, true);
                        }
                        // Subtest2 is added whether or not the second contract succeeded, so the
                        // result always holds both named subtests once the first pass succeeds.
                        testObj.TestResultObject.AddTest(Subtest2);
                    }
                    else
                    {
                        Temp_Status = InitGrpmsgs(null, testObj, true, true);
                        UpdatePDC_Fail(ComplianceTestEnum.TD_PD_SRC3_E28_PPS_Status, Sim_Result, true);
                    }

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown. The caller sees only the subtests
                // already added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DETAILED, "PD3_CTS_Factory-> TD_PD_SRC3_E28_ExecutionHelper()" + ex);
            }
            // Runs when a step after the first contract left Temp_Status false, including after a
            // caught exception.
            if (!Temp_Status)
            {
                InitGrpmsgs(null, testObj, true, true);
            }
        }

        /// <summary>
        /// Returns a group with one GET_SINK_CAP entry and a 300 receive-expect timer. On an
        /// exception the partly built group is replaced by an empty one.
        /// </summary>
        private FwMsgGrp Config_SRC_Tests4()
        {
            FwMsgGrp Conf = new FwMsgGrp();
            try
            {
                FwMsgCfg msgList = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                msgList.RxExpTimer = 300;  //Get Src Cap Timer
                msgList.UpdateHeader(MsgType.GET_SINK_CAP, 2, 0, false);
                Conf.msgList.Add(msgList);

            }

            catch (Exception ex)
            {
                Conf = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BASIC_AND_CRITICAL, "PD3_CTS_Factory-> Config_SRC_Tests1_4()" + ex);
            }
            return Conf;
        }

        private FwMsgGrp Config_SRC_Tests9()
        {
            FwMsgGrp Conf = new FwMsgGrp();
            try
            {
                // Sets the tester's reply for SRC_CAP_XTD before the entries are built.
                objTester.ConfigExtnMsgResponse(SelvaDex.MsgType.SRC_CAP_XTD, C2_CustomCfg.SETUP_UNUPPORTED_PKT);

                // The first entry is built with different constructor flags from the others and
                // has no header of its own. It is filled from the tester's buffer on the next
                // lines.
                FwMsgCfg msgList = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);//To Be Configured Based on Response
                objTester.CfgCnt_Not_To_Send_Packet(1, MsgType.RESERVED_30, VDM_CMD.ATTENTION, true);//To Be Configured Based on Response
                // Copies m_databuffer_PDC as it stands after CfgCnt_Not_To_Send_Packet has run, so
                // these two calls must stay in this order. AddRange copies the bytes, so later
                // writes to the buffer do not change this entry.
                msgList.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                Conf.msgList.Add(msgList);

                FwMsgCfg msgList1 = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);//Tx Not Responded Hence Send
                msgList1.UpdateHeader(MsgType.REQUEST, 2, 0, false);
                Conf.msgList.Add(msgList1);

                FwMsgCfg msgList2 = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);//Tx Not Responded Hence Send
                msgList2.UpdateHeader(SelvaDex.MsgType.VENDOR_DEF, 2, 1, true);
                // 0x000080001 has nine hex digits but equals 0x00080001. The chunked value
                // 0x00088001 differs from it only by 0x8000.
                UInt32 payload = 0x000080001;
                // When the DUT is not unchunked, the full 32-bit word goes through UpdatePayload.
                // When it is unchunked, only the low three bytes are appended, low byte first. For
                // 0x00080001 that gives 0x01, 0x00, 0x08.
                if (!ObjCommunication.IsDUTUnChunked)
                {
                    payload = 0x00088001;
                    msgList2.UpdatePayload(new List<UInt32> { payload });
                }
                else
                {
                    msgList2.MsgHdrPld.Add((byte)(payload & 0xFF));
                    msgList2.MsgHdrPld.Add((byte)((payload >> 8) & 0xFF));
                    msgList2.MsgHdrPld.Add((byte)((payload >> 16) & 0xFF));
                }
                Conf.msgList.Add(msgList2);
            }
            catch (Exception ex)
            {
                Conf = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BASIC_AND_CRITICAL, "PD3_CTS_Factory-> Config_SRC_Tests9()" + ex);
            }
            return Conf;
        }

        private FwMsgGrp Config_SRC_Tests10()
        {
            FwMsgGrp Conf = new FwMsgGrp();
            try
            {
                FwMsgCfg msgList = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                // Passes the message type as the raw number 31 instead of a MsgType member.
                msgList.UpdateHeader(31, 2, 0, false);
                //GetMsg_Sink_Cap
                Conf.msgList.Add(msgList);

            }
            catch (Exception ex)
            {
                Conf = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BASIC_AND_CRITICAL, "PD3_CTS_Factory-> Config_SRC_Tests11()" + ex);
            }
            return Conf;
        }
        private FwMsgGrp Config_SRC_Tests11()
        {

            FwMsgGrp Conf = new FwMsgGrp();
            try
            {
                FwMsgCfg msgList = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                msgList.UpdateHeader(MsgType.CONTROL, 2, 1, false);
                // The single 32-bit word goes in as a one-element list. The same pattern is used
                // for every UpdatePayload call in this file.
                msgList.UpdatePayload(new List<uint> { 0x20000000 });//Soft Reset
                Conf.msgList.Add(msgList);
            }
            catch (Exception ex)
            {
                Conf = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BASIC_AND_CRITICAL, "PD3_CTS_Factory-> Config_SRC_Tests11()" + ex);
            }
            return Conf;
        }

        private FwMsgGrp Config_SRC_Tests12()
        {
            FwMsgGrp Conf = new FwMsgGrp();
            try
            {
                FwMsgCfg msgList = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                msgList.UpdateHeader(MsgType.CONTROL, 2, 1, false);
                msgList.UpdatePayload(new List<uint> { 0x2100000 });//GetMsg_Sink_Cap
                Conf.msgList.Add(msgList);
            }
            catch (Exception ex)
            {
                Conf = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BASIC_AND_CRITICAL, "PD3_CTS_Factory-> Config_SRC_Tests12()" + ex);
            }
            return Conf;
        }


        /// <summary>
        /// Returns REQUEST followed by GET_MFR_INFO. The second entry's payload depends on
        /// IsDUTUnChunked in the same way as the vendor-defined entry in Config_SRC_Tests9.
        /// </summary>
        private FwMsgGrp Config_SRC_Tests17()
        {
            FwMsgGrp Conf = new FwMsgGrp();
            try
            {
                FwMsgCfg msgList = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                msgList.UpdateHeader(MsgType.REQUEST, 2, 0, false);
                Conf.msgList.Add(msgList);


                FwMsgCfg msgList1 = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                msgList1.UpdateHeader(SelvaDex.MsgType.GET_MFR_INFO, 2, 1, true);
                // 0x00080001 is used as is for an unchunked DUT and becomes 0x00088001 otherwise.
                // In the unchunked branch only bytes 0x01, 0x00, 0x08 are appended.
                UInt32 payload = 0x00080001;
                if (!ObjCommunication.IsDUTUnChunked)
                {
                    payload = 0x00088001;
                    msgList1.UpdatePayload(new List<UInt32> { payload });
                }
                else
                {
                    msgList1.MsgHdrPld.Add((byte)(payload & 0xFF));
                    msgList1.MsgHdrPld.Add((byte)((payload >> 8) & 0xFF));
                    msgList1.MsgHdrPld.Add((byte)((payload >> 16) & 0xFF));
                }
                Conf.msgList.Add(msgList1);
            }
            catch (Exception ex)
            {
                Conf = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BASIC_AND_CRITICAL, "PD3_CTS_Factory-> Config_SRC_Tests17()" + ex);
            }
            return Conf;
        }

        private FwMsgGrp Config_SRC_Tests20()
        {
            FwMsgGrp Conf = new FwMsgGrp();
            try
            {
                FwMsgCfg msgList = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                msgList.UpdateHeader(SelvaDex.MsgType.GET_STATUS, 2, 1, true);
                // Unlike the three-byte builders, both branches here send the full word through
                // UpdatePayload. Only bit 0x8000 changes: 0x00020002 becomes 0x00028002 when the
                // DUT is not unchunked.
                UInt32 payload = 0x00020002;
                if (!ObjCommunication.IsDUTUnChunked)
                    payload = 0x00028002;
                msgList.UpdatePayload(new List<UInt32> { payload });
                Conf.msgList.Add(msgList);
            }
            catch (Exception ex)
            {
                Conf = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BASIC_AND_CRITICAL, "PD3_CTS_Factory-> Config_SRC_Tests20()" + ex);
            }
            return Conf;
        }

        private FwMsgGrp Config_SRC_Tests21()
        {
            FwMsgGrp Conf = new FwMsgGrp();
            try
            {
                FwMsgCfg msgList = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                msgList.UpdateHeader(SelvaDex.MsgType.GET_STATUS, 2, 1, true);
                // Same pattern as Config_SRC_Tests20 with a different base word. 0x08010002
                // becomes 0x08018002 when the DUT is not unchunked.
                UInt32 payload = 0x08010002;
                if (!ObjCommunication.IsDUTUnChunked)
                    payload = 0x08018002;
                msgList.UpdatePayload(new List<UInt32> { payload });//PPS_TEMP
                Conf.msgList.Add(msgList);
            }
            catch (Exception ex)
            {
                Conf = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BASIC_AND_CRITICAL, "PD3_CTS_Factory-> Config_SRC_Tests21()" + ex);
            }
            return Conf;
        }

        private FwMsgGrp Config_SRC_Tests23()
        {
            FwMsgGrp Conf = new FwMsgGrp();
            try
            {
                FwMsgCfg msgList = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                msgList.TxTimer = 500;// GoodCRC Tx Send Timeout
                msgList.UpdateHeader(MsgType.ACCEPT, 2, 0, false);
                Conf.msgList.Add(msgList);
            }
            catch (Exception ex)
            {
                Conf = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BASIC_AND_CRITICAL, "PD3_CTS_Factory-> Config_SRC_Tests23()" + ex);
            }
            return Conf;
        }

        private FwMsgGrp Config_SRC_Tests24()
        {
            FwMsgGrp Conf = new FwMsgGrp();
            try
            {
                FwMsgCfg msgList = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                msgList.TxTimer = 300;// GoodCRC Tx Send Timeout
                msgList.UpdateHeader(MsgType.REQUEST, 2, 0, false);
                Conf.msgList.Add(msgList);
            }
            catch (Exception ex)
            {
                Conf = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BASIC_AND_CRITICAL, "PD3_CTS_Factory-> Config_SRC_Tests24()" + ex);
            }
            return Conf;
        }

        /// <summary>
        /// Builds a single REQUEST entry. When pdo is given, its one payload word is taken from the
        /// request the tester encodes into m_databuffer_PDC. Tester communication is turned off
        /// while the encoding runs and turned back on in every exit path.
        /// </summary>
        private FwMsgGrp Config_SRC_Tests2_3(TestCaseHelper.PsTestSelection pdo)
        {
            FwMsgGrp Conf = new FwMsgGrp();
            try
            {
                FwMsgCfg msgList = null;
                // Turned off before RequestPacketSetting or RequestPacketSetting_PPS writes the
                // buffer. It is set back to true in the catch and again before the return.
                objTester.IsTesterCommEn = false;
                if (msgList == null)
                {
                    msgList = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                    msgList.RxExpTimer = 300;//Get
                    msgList.UpdateHeader(MsgType.REQUEST, 2, 1, false);
                    // When pdo is null, the entry keeps only the header set above and no payload
                    // word is added.
                    if (pdo != null)
                    {
                        // Augmented (PPS) supplies go through the PPS variant with voltage and
                        // current. Other supply types pass current for both current arguments.
                        // Both variants get PsIndex + 1, so index 0 becomes 1.
                        if (pdo.supplytype != PowerSupplyType.AUGEMNTED_POWER)
                            objTester.RequestPacketSetting(USbRegCode.RequestCtrl, (uint)pdo.PsIndex + 1, pdo.Current, pdo.Current);
                        else
                            objTester.RequestPacketSetting_PPS(USbRegCode.RequestCtrl, (uint)pdo.PsIndex + 1, pdo.Voltage, pdo.Current, false, false, Request_Cfg_Type.CFG, true, 1);
                        byte[] _Req = objTester.m_databuffer_PDC;
                        // Reads the last four bytes of the buffer as a little-endian word, with
                        // the last byte as the most significant. A buffer ending 0x11, 0x22, 0x33,
                        // 0x44 gives 0x44332211. The buffer must hold at least four bytes, or the
                        // index goes out of range and the catch returns an empty group.
                        UInt32 requestObject = (UInt32)((_Req[_Req.Length - 1] << 24) | (_Req[_Req.Length - 2] << 16) | (_Req[_Req.Length - 3] << 8) | (_Req[_Req.Length - 4]));
                        msgList.UpdatePayload(new List<UInt32> { requestObject });
                    }
                    Conf.msgList.Add(msgList);
                }
            }
            catch (Exception ex)
            {
                // Turns communication back on before the group is reset, so the flag is not left
                // off when encoding fails.
                objTester.IsTesterCommEn = true;
                Conf = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BASIC_AND_CRITICAL, "PD3_CTS_Factory-> Config_SRC_Tests2_3()" + ex);
            }
            objTester.IsTesterCommEn = true;
            return Conf;
        }

        private FwMsgGrp Config_SRC_Tests5_6()
        {
            FwMsgGrp Conf = new FwMsgGrp();
            try
            {
                FwMsgCfg msgList = null;
                if (msgList == null)
                {
                    msgList = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                    // Sets only a receive-expect timer of 300 on a single ACCEPT entry.
                    msgList.RxExpTimer = 300;//Get
                    msgList.UpdateHeader(MsgType.ACCEPT, 2, 0, false);
                    Conf.msgList.Add(msgList);
                }
            }
            catch (Exception ex)
            {
                Conf = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BASIC_AND_CRITICAL, "PD3_CTS_Factory-> Config_SRC_Tests5_6()" + ex);
            }
            return Conf;
        }

        private FwMsgGrp Config_SRC_Tests7()
        {
            FwMsgGrp Conf = new FwMsgGrp();
            try
            {
                FwMsgCfg msgList = null;

                if (msgList == null)
                {
                    // ACCEPT is added first, so it comes before the sink-capability request in the
                    // group's order.
                    FwMsgCfg msgListTemp = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                    msgListTemp.UpdateHeader(MsgType.ACCEPT, 2, 0, false);
                    Conf.msgList.Add(msgListTemp);


                    msgList = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                    msgList.UpdateHeader(MsgType.GET_DUT_SINK_CAP, 2, 1, true);
                    int nth_Sink_Pdo = 0;
                    // Puts the sink PDO index into bits 16 and up, on top of a low word of 1. With
                    // index 0 the value stays 0x00000001.
                    UInt32 extHeader = (UInt32)((0x00000001) | (nth_Sink_Pdo << 16));
                    UInt32 PDH = extHeader;
                    if (!ObjCommunication.IsDUTUnChunked)
                    {
                        // A DUT that is not unchunked gets bit 0x8000 set and the full word as
                        // payload, 0x00008001 for index 0. An unchunked DUT gets three bytes,
                        // 0x01, 0x00, 0x00.
                        PDH = extHeader | (0x00008000);
                        msgList.UpdatePayload(new List<UInt32> { PDH });
                    }
                    else
                    {
                        msgList.MsgHdrPld.Add((byte)(PDH & 0xFF));
                        msgList.MsgHdrPld.Add((byte)((PDH >> 8) & 0xFF));
                        msgList.MsgHdrPld.Add((byte)((PDH >> 16) & 0xFF));
                    }
                    Conf.msgList.Add(msgList);
                }
            }
            catch (Exception ex)
            {
                Conf = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BASIC_AND_CRITICAL, "PD3_CTS_Factory-> Config_SRC_Tests7()" + ex);
            }
            return Conf;
        }

        /// <summary>
        /// Returns ACCEPT followed by eight GET_DUT_SINK_CAP entries for sink PDO indexes 0 through
        /// 7, in that order. Each entry is built the same way as the one in Config_SRC_Tests7.
        /// </summary>
        private FwMsgGrp Config_SRC_Tests8()
        {
            FwMsgGrp Conf = new FwMsgGrp();
            try
            {
                FwMsgCfg msgList = null;
                FwMsgCfg msgListTemp = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                msgListTemp.UpdateHeader(MsgType.ACCEPT, 2, 0, false);
                Conf.msgList.Add(msgListTemp);

                msgList = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                msgList.UpdateHeader(MsgType.GET_DUT_SINK_CAP, 2, 1, true);
                // The same variables are reassigned for each of the eight entries, and every entry
                // is a new FwMsgCfg, so earlier entries already in the group do not change.
                int nth_Sink_Pdo = 0;
                UInt32 test = (UInt32)((0x00000001) | (nth_Sink_Pdo << 16));
                UInt32 PDH = test;
                if (!ObjCommunication.IsDUTUnChunked)
                {
                    PDH = test | (0x00008000);
                    msgList.UpdatePayload(new List<UInt32> { PDH });
                }
                else
                {
                    msgList.MsgHdrPld.Add((byte)(PDH & 0xFF));
                    msgList.MsgHdrPld.Add((byte)((PDH >> 8) & 0xFF));
                    msgList.MsgHdrPld.Add((byte)((PDH >> 16) & 0xFF));
                }
                Conf.msgList.Add(msgList);

                msgList = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                msgList.UpdateHeader(MsgType.GET_DUT_SINK_CAP, 2, 1, true);
                // Index 1 gives 0x00010001, or 0x00018001 when the DUT is not unchunked. The
                // unchunked bytes are 0x01, 0x00, 0x01.
                nth_Sink_Pdo = 1;
                test = (UInt32)((0x00000001) | (nth_Sink_Pdo << 16));
                PDH = test;
                if (!ObjCommunication.IsDUTUnChunked)
                {
                    PDH = test | (0x00008000);
                    msgList.UpdatePayload(new List<UInt32> { PDH });
                }
                else
                {
                    msgList.MsgHdrPld.Add((byte)(PDH & 0xFF));
                    msgList.MsgHdrPld.Add((byte)((PDH >> 8) & 0xFF));
                    msgList.MsgHdrPld.Add((byte)((PDH >> 16) & 0xFF));
                }
                Conf.msgList.Add(msgList);

                msgList = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                msgList.UpdateHeader(MsgType.GET_DUT_SINK_CAP, 2, 1, true);
                nth_Sink_Pdo = 2;
                test = (UInt32)((0x00000001) | (nth_Sink_Pdo << 16));
                PDH = test;
                if (!ObjCommunication.IsDUTUnChunked)
                {
                    PDH = test | (0x00008000);
                    msgList.UpdatePayload(new List<UInt32> { PDH });
                }
                else
                {
                    msgList.MsgHdrPld.Add((byte)(PDH & 0xFF));
                    msgList.MsgHdrPld.Add((byte)((PDH >> 8) & 0xFF));
                    msgList.MsgHdrPld.Add((byte)((PDH >> 16) & 0xFF));
                }

                Conf.msgList.Add(msgList);

                msgList = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                msgList.UpdateHeader(MsgType.GET_DUT_SINK_CAP, 2, 1, true);
                nth_Sink_Pdo = 3;
                test = (UInt32)((0x00000001) | (nth_Sink_Pdo << 16));
                PDH = test;
                if (!ObjCommunication.IsDUTUnChunked)
                {
                    PDH = test | (0x00008000);
                    msgList.UpdatePayload(new List<UInt32> { PDH });
                }
                else
                {
                    msgList.MsgHdrPld.Add((byte)(PDH & 0xFF));
                    msgList.MsgHdrPld.Add((byte)((PDH >> 8) & 0xFF));
                    msgList.MsgHdrPld.Add((byte)((PDH >> 16) & 0xFF));
                }

                Conf.msgList.Add(msgList);
                msgList = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                msgList.UpdateHeader(MsgType.GET_DUT_SINK_CAP, 2, 1, true);
                // Index 4 gives 0x00040001. The third unchunked byte carries the index, so values
                // up to 255 keep their meaning, which covers 0 through 7.
                nth_Sink_Pdo = 4;
                test = (UInt32)((0x00000001) | (nth_Sink_Pdo << 16));
                PDH = test;
                if (!ObjCommunication.IsDUTUnChunked)
                {
                    PDH = test | (0x00008000);
                    msgList.UpdatePayload(new List<UInt32> { PDH });
                }
                else
                {
                    msgList.MsgHdrPld.Add((byte)(PDH & 0xFF));
                    msgList.MsgHdrPld.Add((byte)((PDH >> 8) & 0xFF));
                    msgList.MsgHdrPld.Add((byte)((PDH >> 16) & 0xFF));
                }

                Conf.msgList.Add(msgList);

                msgList = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                msgList.UpdateHeader(MsgType.GET_DUT_SINK_CAP, 2, 1, true);
                nth_Sink_Pdo = 5;
                test = (UInt32)((0x00000001) | (nth_Sink_Pdo << 16));
                PDH = test;
                if (!ObjCommunication.IsDUTUnChunked)
                {
                    PDH = test | (0x00008000);
                    msgList.UpdatePayload(new List<UInt32> { PDH });
                }
                else
                {
                    msgList.MsgHdrPld.Add((byte)(PDH & 0xFF));
                    msgList.MsgHdrPld.Add((byte)((PDH >> 8) & 0xFF));
                    msgList.MsgHdrPld.Add((byte)((PDH >> 16) & 0xFF));
                }
                Conf.msgList.Add(msgList);

                msgList = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                msgList.UpdateHeader(MsgType.GET_DUT_SINK_CAP, 2, 1, true);
                nth_Sink_Pdo = 6;
                test = (UInt32)((0x00000001) | (nth_Sink_Pdo << 16));
                PDH = test;
                if (!ObjCommunication.IsDUTUnChunked)
                {
                    PDH = test | (0x00008000);
                    msgList.UpdatePayload(new List<UInt32> { PDH });
                }
                else
                {
                    msgList.MsgHdrPld.Add((byte)(PDH & 0xFF));
                    msgList.MsgHdrPld.Add((byte)((PDH >> 8) & 0xFF));
                    msgList.MsgHdrPld.Add((byte)((PDH >> 16) & 0xFF));
                }

                Conf.msgList.Add(msgList);

                msgList = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                msgList.UpdateHeader(MsgType.GET_DUT_SINK_CAP, 2, 1, true);
                // The last entry, index 7, gives 0x00070001, or 0x00078001 when the DUT is not
                // unchunked.
                nth_Sink_Pdo = 7;
                test = (UInt32)((0x00000001) | (nth_Sink_Pdo << 16));
                PDH = test;
                if (!ObjCommunication.IsDUTUnChunked)
                {
                    PDH = test | (0x00008000);
                    msgList.UpdatePayload(new List<UInt32> { PDH });
                }
                else
                {
                    msgList.MsgHdrPld.Add((byte)(PDH & 0xFF));
                    msgList.MsgHdrPld.Add((byte)((PDH >> 8) & 0xFF));
                    msgList.MsgHdrPld.Add((byte)((PDH >> 16) & 0xFF));
                }

                // After this add the group holds nine entries: ACCEPT and then the eight requests.
                // If any step throws, the whole group is replaced by an empty one.
                Conf.msgList.Add(msgList);
            }
            catch (Exception ex)
            {
                Conf = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BASIC_AND_CRITICAL, "PD3_CTS_Factory-> Config_SRC_Tests8()" + ex);
            }
            return Conf;
        }
    }
}
