/*
 * Runs USB PD source compliance checks against a device under test. It drives the tester
 * (objTester) and the link service (ObjCommunication), then reads back the captured CC line list
 * m_StrmSrv.GetCCLineMsg and judges it with objHelper validators. The chunk-timeout test simulates
 * a contract, turns on tester chunk delay and chunk replacement, fires a one-shot message group,
 * and inspects the DUT's reply and chunk messages. The two country tests read the DUT's
 * Country_Codes reply, send Get_Country_Info requests built from the codes in it, and check the
 * timing and fields of the answers. ConfigurePPSPDO picks a PPS APDO from captured source
 * capabilities or, when none were captured, from VIF data. Verdicts are written onto the test
 * result objects rather than carried in the returned flags.
 */
namespace USB_PDModule {
    using System;
    using System.Collections.Generic;

    public partial class PD3_CTS_Factory {

        /// <summary>
        /// Judges the DUT's reaction to a tester chunk message sent under delayed chunking. It
        /// finds the message the DUT sends after that chunk's GoodCRC. A Not_Supported reply is
        /// timed against a window. Any other reply leads to counting the DUT's chunk messages and
        /// checking the request-chunk field of the one at count 5.
        /// </summary>
        public bool SRC3_E32_ChunkSenderResponseTimer_Timeout(TestCaseHelper.TestCaseDetails testObj)
        {
            // The verdict goes to testObj.TestResultObject; bret is only what the caller receives
            // after cleanup.
            bool bret = false;
            try
            {
                // Configure Tester
                objTester.SetTesterUnChkExdMsgSupport(0, false, true);


                // Brings up a PD contract with the default controller config and Rp value. On
                // failure the contract status and error text are copied to the result and the
                // service is stopped right here, because this early return skips the cleanup block
                // at the end of the method.
                TestCaseHelper.ReturnStatus ret1 = ObjCommunication.SimulatePDContract(
                    SelvaDex.ControllerConfigEnum.Default, SelvaDex.RpValue.default_RpValue, null, new Configure_PDC(false),
                    testObj.DisplayName, true, null, true, 2, 8, false, false, true, false, false, true, true);
                // From this point on, the unchunked-support change made above stays active until
                // the tail of the method resets it.
                if (!ret1.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(ret1.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(ret1.GetError());
                    ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj, false, null);
                    return false;
                }


                // Turns on tester chunk delay and chunk replacement before the group is sent. The
                // same two calls with the last flag inverted at the end of the method undo them,
                // so each pair has to change together.
                objTester.ChunkingDelayConfiguration(35, 5, true);
                objTester.ChunkNoReplace(5, 1, false);

                BeltaRex.FwMsgGrp grp1 = Config_SRC3_E32_Tests();

                // GetMsgCount comes before the group is configured and the controller is switched,
                // and VerifyChangeInMsgCount comes after the capture wait, so the exchange under
                // test falls between them.
                ObjCommunication.GetMsgCount(1);
             
                // The group is sent once (nonCyclic) and is configured before
                // SetControllerConfiguration switches the controller to SRC3_Timer.
                grp1.cfgType = BeltaRex.FwMsgCfgType.nonCyclic;
                objTester.ConfigGroupMsgs(grp1);
                objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.SRC3_Timer);
                // Waits m_captureDelay so the exchange has reached GetCCLineMsg before the list is
                // scanned.
                ObjCommunication.WaitFor(m_captureDelay);
                ObjCommunication.VerifyChangeInMsgCount(2, 4, 2);
                bool bChunkMsg = false;
                SelvaDex.PDMessage BadGoodCRC = null;
                ValidateMsgSeq seqChunk = null;
                // Finds the first tester chunk message whose header has its low five bits all set
                // (Header & 31 == 31). If the next entry is a GoodCRC, the entry after that is
                // taken as the DUT's reply and held in BadGoodCRC. Example: chunk at 10, GoodCRC
                // at 11, reply taken from 12. bChunkMsg records that a chunk was seen even when no
                // reply follows it.
                for (int index = 0; index < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count; index++)
                {
                    if (ObjCommunication.m_StrmSrv.GetCCLineMsg[index].msgType == SelvaDex.MsgType.ChunkedExtMsgNoDataSize
                        && ObjCommunication.m_StrmSrv.GetCCLineMsg[index].IsTesterMsg
                        && (ObjCommunication.m_StrmSrv.GetCCLineMsg[index].Header & 31) == 31)
                    {
                        bChunkMsg = true;
                        // Get the Badly_Formed_GoodCRC
                        int nexttype = index + 1;
                        // Both index + 1 and index + 2 are bounds-checked, so a chunk at the very
                        // end of the capture leaves BadGoodCRC null.
                        if (nexttype < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count)
                        {
                            if (ObjCommunication.m_StrmSrv.GetCCLineMsg[nexttype].msgType == (int)SelvaDex.MsgType.GoodCRC)
                            {
                                int nextType1 = nexttype + 1;
                                if (nextType1 < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count)
                                {
                                    BadGoodCRC = ObjCommunication.m_StrmSrv.GetCCLineMsg[nextType1];
                                    break;
                                }
                            }
                        }
                    }
                }

                if (BadGoodCRC != null) // DUT should respond with Chunk Response msg to Bad GoodCrc message
                {
                    // seqASR is built from the reply's own message type, so the sequence check
                    // follows whatever the DUT actually sent after the chunk.
                    seqChunk = new ValidateMsgSeq(SelvaDex.MsgType.ChunkedExtMsgNoDataSize, true);
                    ValidateMsgSeq seqASR = new ValidateMsgSeq(BadGoodCRC.msgType);
                    if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, seqChunk, seqASR))
                    {
                        // A Not_Supported reply is first marked PASS. The response-time check with
                        // -1 and 40 then writes TestResult directly: Done when it holds and FAIL
                        // otherwise.
                        if (BadGoodCRC.msgType == SelvaDex.MsgType.Not_Supported)
                        {
                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.PASS);
                            if (objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, seqChunk, seqASR, -1, 40))
                                testObj.TestResultObject.TestResult = AppFrameWork.TestResult.Done;
                            else
                                testObj.TestResultObject.TestResult = AppFrameWork.TestResult.FAIL;
                        }
                        else
                        {
                            // check for no.of chunked messages dut has requested
                            int j = 0;
                            // For any other reply, walks every DUT chunk message whose header has
                            // the low five bits set, counting them in j. seqChunk is rebuilt after
                            // each one for occurrence j of the tester chunk.
                            for (int i = 0; i < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count; i++)
                            {
                                if (ObjCommunication.m_StrmSrv.GetCCLineMsg[i].msgType == SelvaDex.MsgType.ChunkedExtMsgNoDataSize
                                    && !ObjCommunication.m_StrmSrv.GetCCLineMsg[i].IsTesterMsg
                                    && (ObjCommunication.m_StrmSrv.GetCCLineMsg[i].Header & 31) == 31)
                                {
                                    // Verifies if DUT re-requesting the 5th chunk or not
                                    if (j == 5)
                                    {
                                        // Only the DUT chunk at count 5, the sixth one found, is
                                        // examined. Its first two payload bytes form the 16-bit
                                        // extended header in little-endian order; for example,
                                        // bytes 0x05, 0x8C give hd = 0x8C05. That value is decoded
                                        // to read the request-chunk field.
                                        SelvaDex.DecodePayload objDP = new SelvaDex.DecodePayload();
                                        seqASR = new ValidateMsgSeq(BadGoodCRC.msgType, false, j);
                                        SelvaDex.PDMessage LastMsg = ObjCommunication.m_StrmSrv.GetCCLineMsg[i];
                                        uint hd = (uint)((LastMsg.PdoByteList[1] << 8) | LastMsg.PdoByteList[0]);
                                        SelvaDex.PDOData ExdHDR = objDP.GetExtendedHeaderDetails(hd);
                                        SelvaDex.PDOElement pDOElement = null;
                                        SelvaDex.UsbPDHelper.TryGetHeaderMsgElement(ExdHDR, SelvaDex.PDOEnum.reqchunk, out pDOElement);
                                        // A request-chunk value of 1 leads to a response-time
                                        // check with limit 15 on the rebuilt pair, then to header
                                        // and extended-header checks on this message when the
                                        // check holds. Any other value is recorded as FAIL.
                                        if (LastMsg != null && pDOElement.ParamValue == 1)
                                        {
                                            seqChunk = new ValidateMsgSeq(SelvaDex.MsgType.ChunkedExtMsgNoDataSize, false, 6);
                                            if (objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, seqChunk, seqASR, 15))
                                            {
                                                objHelper.Validate_MsgHeader(testObj.TestResultObject, LastMsg, SelvaDex.Port_Power_Role.SRC, SelvaDex.PD_PORT_Type.DFP, true, false);
                                                objHelper.Validate_ExtendedHeader(testObj.TestResultObject, LastMsg, 1, SelvaDex.Request_chk.RqChkTrue, 1, 0, true, ObjCommunication.IsDUTUnChunked);
                                            }

                                        }
                                        else
                                        {
                                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                            testObj.TestResultObject.UpdateTestDesc("Dut failed to Re-Request 5th chunk");
                                        }

                                    }
                                    // j advances for every matching DUT chunk, including the one
                                    // examined above, so after the loop it holds the number found.
                                    j++;
                                    seqChunk = new ValidateMsgSeq(SelvaDex.MsgType.ChunkedExtMsgNoDataSize, true, j);
                                }
                            }
                            // Fewer than 9 matching DUT chunk messages is a FAIL; 9 or more passes
                            // this count check.
                            if (j < 9)
                            {
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                testObj.TestResultObject.UpdateTestDesc("No.of Chunks Dut Requested :" + j + " ,but expected to request 10 Chunks");
                            }
                        }

                    }

                }
                else
                {
                    // No reply found: BLOCKED when no tester chunk was captured at all, pointing
                    // at setup or capture, and FAIL when the chunk was seen but nothing followed
                    // its GoodCRC.
                    if (!bChunkMsg)
                    {
                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.BLOCKED);
                        testObj.TestResultObject.UpdateTestDesc("Could not able to capture the signal, please verify setup and try again");
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                        testObj.TestResultObject.UpdateTestDesc("DUT not responded for Chunk msg");
                    }
                }
                // Resets unchunked-extended support inside the try. The tail below sets it again
                // with a first argument of 1.
                objTester.SetTesterUnChkExdMsgSupport(0, true, false);
            }
            catch (Exception ex)
            {
                bret = false;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.AllowLog,
                    "ComplianceFactoryRev3-> SRC3_E32_ChunkSenderResponseTimer_Timeout()" + ex);
            }
            // Runs after both the normal path and the catch, but not after the early return above.
            // It undoes the chunk replacement and delay, resets unchunked support and stops the
            // service.
            objTester.ChunkNoReplace(5, 1, true);
            objTester.ChunkingDelayConfiguration(35, 5, false);
            objTester.SetTesterUnChkExdMsgSupport(1, true, false);
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            return bret;

        }

        /// <summary>
        /// Returns true if DUT has offered APDO PDO in Source Caps msg
        /// </summary>
        public bool ConfigurePPSPDO(out Configure_PDC pdcret, bool Is4VReq = false)
        {
            // pdcret is assigned on every path, starting as a fresh Source_Capabilities config, so
            // callers get an object even when false is returned.
            bool bRet = false;
            pdcret = new Configure_PDC(SelvaDex.MsgType.Source_Capabilities);
            try
            {
                // Captured capabilities from the DUT come first; VIF data is read only when
                // PDOList is empty.
                if (ObjCommunication.PDOList.Count > 0)
                {
                    // Get the APDO Parameters from playback src cap
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.AllowLog, "APDO validation done from source cap from DUT");
                    var PPS = ModuleHelper.GetPPSPDO(ObjCommunication.PDOList, 0);
                    if (PPS != null)
                    {
                        pdcret.IsAPDO_Req = true;
                        // PsIndex + 1 is stored as PDOIndex, so PsIndex 3 gives 4. The VIF path
                        // below stores its dictionary key unchanged instead.
                        pdcret.PDOIndex = (uint)(PPS.PsIndex + 1);
                        pdcret.dVoltage = PPS.Voltage;
                        pdcret.OperCurrent = PPS.Current;
                        bRet = true;
                    }
                    else
                        bRet = false;

                    // With Is4VReq, bNewPdo turns true only when the PPS found above is an
                    // augmented PDO with Voltage at least 4.0 and Current at least 1. The loop
                    // repeats that test once per list entry and stops at the first success.
                    if (bRet & Is4VReq)
                    {
                        // Application is looking always to request greater than 4V or less than 3.3V
                        bool bNewPdo = false;
                        for (int i = 0; i < ObjCommunication.PDOList.Count; i++)
                        {
                            if (PPS.supplytype == SelvaDex.PowerSupplyType.AugmentedPDO)
                            {
                                if (PPS.Voltage >= 4.0)
                                {
                                    if (PPS.Current >= 1)
                                    {
                                        bNewPdo = true;
                                        pdcret.PDOIndex = (uint)(PPS.PsIndex + 1);
                                        break;
                                    }
                                }
                            }
                        }

                        // On success the request is fixed at 4.0 V with 1 A operating and maximum
                        // current. Otherwise bRet becomes false even though a PPS exists, and
                        // pdcret keeps the PPS voltage and current set earlier.
                        if (bNewPdo)
                        {
                            pdcret.dVoltage = 4.0;
                            pdcret.OperCurrent = 1;
                            pdcret.MaxCurrent = 1;
                        }
                        else
                            bRet = false;
                    }

                }
                else
                {
                    // Fallback to VIF source PDOs. A null model or an empty PDO set leaves bRet
                    // false and pdcret at its default.
                    SelvaDex.VIFComponentModel VifModel = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false);
                    int NumPDos = 0;
                    if (VifModel != null)
                    {
                        AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.AllowLog, "APDO validation done from VIF values");
                        var SrcPDOs = VifModel.SourcePDOs;
                        NumPDos = SrcPDOs.Count;
                        if (NumPDos > 0)
                        {
                            // The first augmented entry that has both a minimum-voltage and a
                            // current element wins and ends the loop. An augmented entry missing
                            // either one sets bRet false, and the search goes on. Here Is4VReq
                            // overwrites the values with 4.0 V and 1 A without the voltage and
                            // current checks of the list path.
                            foreach (KeyValuePair<int, SelvaDex.VIFComplexType> item in SrcPDOs)
                            {
                                if ((SelvaDex.PowerSupplyType?)item.Value.GetVifElement(SelvaDex.USB_PD_Module_C2_Enums.SUPPLY_TYPE) ==
                                         SelvaDex.PowerSupplyType.AugmentedPDO)
                                {
                                    SelvaDex.VIFElementClass MinVoltage = item.Value.GetVifElement(SelvaDex.USB_PD_Module_C2_Enums.AVS_PDO_MIN_VOLTAGE);
                                    SelvaDex.VIFElementClass MaxCurrent = item.Value.GetVifElement(SelvaDex.USB_PD_Module_C2_Enums.AVS_PDO_CURRENT);
                                    if (MinVoltage != null && MaxCurrent != null)
                                    {
                                        pdcret.IsAPDO_Req = true;
                                        pdcret.PDOIndex = (uint)item.Key;
                                        pdcret.dVoltage = MinVoltage.DecodedVal;
                                        pdcret.OperCurrent = MaxCurrent.DecodedVal;
                                        bRet = true;
                                        if (bRet & Is4VReq)
                                        {
                                            pdcret.dVoltage = 4.0;
                                            pdcret.OperCurrent = 1;
                                            pdcret.MaxCurrent = 1;
                                        }
                                        break;
                                    }
                                    else
                                        bRet = false;
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception replaces pdcret with a fresh default, so a partly filled config is
                // never handed back.
                pdcret = new Configure_PDC(SelvaDex.MsgType.Source_Capabilities);
                bRet = false;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.AllowLog,
                    "ComplianceFactoryRev3-> ConfigurePPSPDO()" + ex);
            }
            // Logs the final bRet for both the capability path and the VIF path.
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.AllowLog, "DUT has APDO : " + bRet);
            return bRet;
        }

        #region PD3_CTS_E33_E34_Country_Code_abd_Info_Test_Cases
        /// <summary>
        /// Builds a group holding one Get_Country_Code message config and leaves cfgType unset. The
        /// group is created before the try, so an exception still returns a non-null group,
        /// possibly empty.
        /// </summary>
        private BeltaRex.FwMsgGrp Config_SRC33_E34_Tests()
        {
            BeltaRex.FwMsgGrp fwMsgGrp = new BeltaRex.FwMsgGrp();
            try
            {
                fwMsgGrp = new BeltaRex.FwMsgGrp();
                BeltaRex.FwMsgCfg fwMsgCfg = new BeltaRex.FwMsgCfg(true, true);
                fwMsgCfg.UpdateHeader(SelvaDex.MsgType.Get_Country_Code, 2, 0, false);
                fwMsgGrp.msgList.Add(fwMsgCfg);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.AllowLog,
                    "PD3_CTS_Factory-> Config_SRC33_E34_Tests()" + ex);
            }
            return fwMsgGrp;
        }

        #endregion

        #region PD3_CTS_E35_E36_Country_Info_Test_Cases

        /// <summary>
        /// Builds the same one-message Get_Country_Code group as Config_SRC33_E34_Tests, with the
        /// same fallback to an empty group on an exception.
        /// </summary>
        private BeltaRex.FwMsgGrp Config_SRC35_E36_Tests()
        {
            BeltaRex.FwMsgGrp fwMsgGrp = new BeltaRex.FwMsgGrp();
            try
            {
                fwMsgGrp = new BeltaRex.FwMsgGrp();
                BeltaRex.FwMsgCfg fwMsgCfg = new BeltaRex.FwMsgCfg(true, true);
                fwMsgCfg.UpdateHeader(SelvaDex.MsgType.Get_Country_Code, 2, 0, false);
                fwMsgGrp.msgList.Add(fwMsgCfg);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.AllowLog,
                    "PD3_CTS_Factory-> Config_SRC35_E36_Tests()" + ex);
            }
            return fwMsgGrp;
        }

        /// <summary>
        /// Takes the DUT's Country_Codes reply and queues one Get_Country_Info for each non-zero
        /// code in it. For each request it checks that a Country_Info answer follows in time. A
        /// missing answer is FAIL, and a missing request or Country_Codes is BLOCKED.
        /// </summary>
        private bool SRC3_E35_Country_Info_Sent_Timely(TestCaseHelper.TestCaseDetails testObj)
        {
            bool bret = false;
            try
            {
                ValidateMsgSeq seqCtyCode = new ValidateMsgSeq(SelvaDex.MsgType.Get_Country_Code, true);
                ValidateMsgSeq seqAsr = new ValidateMsgSeq(SelvaDex.MsgType.Country_Codes);
                // If the Get_Country_Code to Country_Codes sequence is not found, this method
                // records nothing further.
                if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, seqCtyCode, seqAsr, false, false, true, false))
                {
                    SelvaDex.PDMessage CtyCodes = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg, seqAsr, SelvaDex.SOP_TYPE.SOP, seqCtyCode, 0);
                    if (CtyCodes != null)
                    {
                        BeltaRex.FwMsgGrp grp = new BeltaRex.FwMsgGrp();
                        grp.cfgType = BeltaRex.FwMsgCfgType.nonCyclic;
                        BeltaRex.FwMsgCfg msgCfg = null;
                        int count = 0;
                        // The low 9 bits of the first two bytes, read little-endian, give the
                        // extended-header data size. Adding 2 and taking mod 4 gives the bytes to
                        // trim from the end of the scan. Example: size 4 gives hdr 6 and extra 2,
                        // so with 8 bytes the bound is 8 - 1 - 2 = 5 and only index 4 is read.
                        // Size 6 gives extra 0 and a bound of 7, so indices 4 and 6 are read.
                        int hdr = (CtyCodes.PdoByteList[1] << 8 | CtyCodes.PdoByteList[0]) & 0x1FF;
                        hdr += 2;
                        int extra = hdr % 4;
                        // Each step reads a two-byte code starting at index 4. byte[index] goes
                        // into bits 31..24 of the payload word and byte[index+1] into bits 23..16.
                        // All-zero pairs are skipped, and count tracks how many requests were
                        // queued.
                        for (int index = 4; index < CtyCodes.PdoByteList.Count - 1 - extra; index += 2)
                        {
                            uint data = (uint)CtyCodes.PdoByteList[index] << 24 | (uint)CtyCodes.PdoByteList[index + 1] << 16;
                            if (data != 0)
                            {
                                msgCfg = new BeltaRex.FwMsgCfg(true, true);
                                msgCfg.UpdateHeader(SelvaDex.MsgType.Get_Country_Info, 2, 1, false);
                                msgCfg.UpdatePayload(new List<uint>() { data });
                                grp.msgList.Add(msgCfg);
                                count++;
                            }
                        }

                        // The queued group goes to InitGrpmsgs before the capture is searched for
                        // the replies.
                        InitGrpmsgs(grp, testObj, false, false);

                        // index selects occurrence index of the tester Get_Country_Info and of the
                        // DUT Country_Info, and the reply is looked up after that request. With
                        // both present, the sequence check and then the response-time check with
                        // limit 15 are applied.
                        for (int index = 0; index < count; index++)
                        {
                            seqCtyCode = new ValidateMsgSeq(SelvaDex.MsgType.Get_Country_Info, true, index);
                            seqAsr = new ValidateMsgSeq(SelvaDex.MsgType.Country_Info, false, index);
                            SelvaDex.PDMessage GetCtyCodeSent = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg, seqCtyCode);
                            SelvaDex.PDMessage GetCtyInfo = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg, seqAsr, SelvaDex.SOP_TYPE.SOP, seqCtyCode, 0);
                            if (GetCtyCodeSent != null)
                            {
                                if (GetCtyInfo != null)
                                {
                                    if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, seqCtyCode, seqAsr))
                                    {
                                        objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, seqCtyCode, seqAsr, 15);
                                    }
                                }
                                else
                                {
                                    // Without a Country_Info, a Not_Supported after the request is
                                    // told apart from silence, though both are FAIL.
                                    seqAsr = new ValidateMsgSeq(SelvaDex.MsgType.Country_Info, false, index);
                                    GetCtyInfo = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg, new ValidateMsgSeq(SelvaDex.MsgType.Not_Supported), SelvaDex.SOP_TYPE.SOP, seqCtyCode, 0);
                                    if (GetCtyInfo != null)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                        testObj.TestResultObject.UpdateTestDesc("DUT sent Not_Supported Message for Get_CountryInfo message.");
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                        testObj.TestResultObject.UpdateTestDesc("DUT was not responded for Get_CountryInfo message.");
                                    }
                                }
                            }
                            else
                            {
                                // A request that cannot be found in the capture means the test did
                                // not run as intended, so it is BLOCKED rather than FAIL.
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.BLOCKED);
                                testObj.TestResultObject.UpdateTestDesc("Could not find Country Info message, verify setup and re-run.");
                            }

                        }
                    }
                    else
                    {
                        // The sequence check passed but the Country_Codes message itself could not
                        // be retrieved, which is also treated as BLOCKED.
                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.BLOCKED);
                        testObj.TestResultObject.UpdateTestDesc("Could not find Country Info message, verify setup and re-run.");
                    }
                }
            }
            catch (Exception ex)
            {
                bret = false;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.AllowLog,
                    "PD3_CTS_Factory-> SRC3_E35_Country_Info_Sent_Timely()" + ex);
            }
            return bret;
        }

        /// <summary>
        /// Requests Country_Info for the first code in the DUT's Country_Codes reply and checks
        /// every DUT Country_Info found from startInd onward. The checks cover the message header,
        /// extended-header sizing from the valid-byte count, the echoed country characters and two
        /// zero bytes. objtest drives the send, testObj receives all verdicts, and IsUnchunkedSupp
        /// is passed on to the extended-header check.
        /// </summary>
        private bool SRC3_E36_Country_Info_Fields_Checks(TestCaseHelper.TestCaseDetails objtest, TestCaseHelper.PDTestResult testObj, int startInd, bool IsUnchunkedSupp)
        {
            bool bret = false;
            try
            {
                ValidateMsgSeq seqCtyCode = new ValidateMsgSeq(SelvaDex.MsgType.Get_Country_Code, true);
                ValidateMsgSeq seqAsr = new ValidateMsgSeq(SelvaDex.MsgType.Country_Codes);
                if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj, ObjCommunication.m_StrmSrv.GetCCLineMsg, seqCtyCode, seqAsr, false, false, true, false))
                {
                    SelvaDex.PDMessage CtyCodes = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg, seqAsr, SelvaDex.SOP_TYPE.SOP, seqCtyCode, 0);
                    if (CtyCodes != null)
                    {
                        BeltaRex.FwMsgGrp grp = new BeltaRex.FwMsgGrp();
                        grp.cfgType = BeltaRex.FwMsgCfgType.nonCyclic;
                        BeltaRex.FwMsgCfg msgCfg = null;

                        // More than 5 bytes are needed so that bytes 4 and 5, the first code,
                        // exist. Only that one code is requested, packed into the upper half of
                        // the payload word as in the E35 test.
                        if (CtyCodes.PdoByteList.Count > 5)
                        {
                            msgCfg = new BeltaRex.FwMsgCfg(true, true);
                            msgCfg.UpdateHeader(SelvaDex.MsgType.Get_Country_Info, 2, 1, false);
                            msgCfg.UpdatePayload(new List<uint>() { ((uint)CtyCodes.PdoByteList[4] << 24 | (uint)CtyCodes.PdoByteList[5] << 16) });
                            grp.msgList.Add(msgCfg);

                            InitGrpmsgs(grp, objtest, false, false);


                            // Counts DUT Country_Info messages from startInd onward. Each is
                            // paired below with the tester Get_Country_Info of the same occurrence
                            // number, and both are looked up from startInd.
                            int getInfoCount = 0;
                            for (int i = startInd; i < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count; i++)
                            {
                                if (ObjCommunication.m_StrmSrv.GetCCLineMsg[i].msgType == SelvaDex.MsgType.Country_Info
                                    && !ObjCommunication.m_StrmSrv.GetCCLineMsg[i].IsTesterMsg)
                                    getInfoCount++;
                            }

                            for (int index = 0; index < getInfoCount; index++)
                            {
                                seqCtyCode = new ValidateMsgSeq(SelvaDex.MsgType.Get_Country_Info, true, index);
                                seqAsr = new ValidateMsgSeq(SelvaDex.MsgType.Country_Info, false, index);
                                if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj, ObjCommunication.m_StrmSrv.GetCCLineMsg, seqCtyCode, seqAsr, false, false, true, false))
                                {
                                    SelvaDex.PDMessage GetCtyCodeSent = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg, seqCtyCode, SelvaDex.SOP_TYPE.SOP, null, startInd);
                                    SelvaDex.PDMessage GetCtyInfo = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg, seqAsr, SelvaDex.SOP_TYPE.SOP, seqCtyCode, startInd);
                                    if (GetCtyInfo != null && GetCtyCodeSent != null)
                                    {
                                        SelvaDex.PDOElement pDOElement = null;
                                        SelvaDex.UsbPDHelper.TryGetPayloadMsgElement(GetCtyInfo.PdoList, SelvaDex.PDOEnum.num_valid_bytes, out pDOElement);
                                        // Expected size passed to the extended-header check:
                                        // (valid bytes + 5) / 4 with integer division, capped at
                                        // 7. Examples: 10 valid bytes give 15 / 4 = 3, 26 give 31
                                        // / 4 = 7, and 30 give 8, which is capped to 7.
                                        int DataSize = (int)((pDOElement.ParamValue + 5) / 4);
                                        if (DataSize > 7)
                                            DataSize = 7;
                                        objHelper.Validate_MsgHeader(testObj, GetCtyInfo, SelvaDex.Port_Power_Role.SRC, SelvaDex.PD_PORT_Type.DFP, true, false);
                                        objHelper.Validate_ExtendedHeader(testObj, GetCtyInfo, DataSize, SelvaDex.Request_chk.RqChkFalse, 0, (int)pDOElement.ParamValue, true, IsUnchunkedSupp);

                                        // validate request country code info
                                        if (GetCtyInfo.PdoByteList[2] != GetCtyCodeSent.PdoByteList[3])
                                        {
                                            // The request holds its two characters in the opposite
                                            // byte order from the reply. So byte 2 of the
                                            // Country_Info is compared with byte 3 of the request,
                                            // and byte 3 with byte 2.
                                            testObj.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                            testObj.UpdateTestDesc("Country code of country info First character is not matched with Get_country info first character.");
                                        }

                                        if (GetCtyInfo.PdoByteList[3] != GetCtyCodeSent.PdoByteList[2])
                                        {
                                            testObj.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                            testObj.UpdateTestDesc("Country code of country info Second character is not matched with Get_country info Second character.");
                                        }

                                        // Bytes 4 and 5 of the Country_Info must both be zero;
                                        // each non-zero byte adds its own FAIL description.
                                        if (GetCtyInfo.PdoByteList[4] != 0)
                                        {
                                            testObj.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                            testObj.UpdateTestDesc("Invalid Non-zero byte2 in country info.");
                                        }
                                        if (GetCtyInfo.PdoByteList[5] != 0)
                                        {
                                            testObj.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                            testObj.UpdateTestDesc("Invalid Non-zero byte3 in country info.");
                                        }
                                    }
                                    else
                                    {
                                        // A sequence that validated but whose request or reply
                                        // cannot be fetched from startInd onward is BLOCKED.
                                        testObj.UpdateTestResult(AppFrameWork.TestResult.BLOCKED);
                                        testObj.UpdateTestDesc("Could not find Country Info message, verify setup and re-run.");
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A Country_Codes reply of 5 bytes or fewer holds no code to request,
                            // so nothing is sent and the result is BLOCKED.
                            testObj.UpdateTestResult(AppFrameWork.TestResult.BLOCKED);
                            testObj.UpdateTestDesc("Could not find Valid bytes in Country code message, verify setup and re-run.");
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(AppFrameWork.TestResult.BLOCKED);
                        testObj.UpdateTestDesc("Could not find Country code message, verify setup and re-run.");
                    }
                }
            }
            catch (Exception ex)
            {
                bret = false;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.AllowLog,
                    "PD3_CTS_Factory-> SRC3_E36_Country_Info_Fields_Checks()" + ex);
            }
            return bret;
        }

        #endregion
    }
}
