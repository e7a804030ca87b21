using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using BeltaRex;
using TestCaseHelper;
using AppFrameWork;
using SelvaDex;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        #region E1. BIST_Test_Data

        /// <summary>
        /// Sends a grouped BIST count sequence and then a second data group, and scores the DUT by
        /// how many of the tester's BIST packets got a GoodCRC back. The run from the caller is
        /// checked first, from iPrevInd, before any new traffic.
        /// </summary>
        private void Val_TD_PD_PHY_E1_BIST_Test_Data_1(PDTestResult testObj, SOP_TYPE soptype, int iPrevInd)
        {
            try
            {
                Validate_BIST_Packets_SW(iPrevInd, 1000, testObj, soptype, 360);
                int MsgCount = 7;
                int TimeToExecute = 2000;
                Read_All_Packets_Dynamic_Delay(360, 30);

                // Everything before this point checks the earlier run. From here on, new traffic
                // is sent and counted.
                UpdateTestStatus("Validating BIST count");

                // Moves the search start past all messages captured so far, so the BIST and
                // GoodCRC lookups below only see traffic from the groups sent next.
                iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;

                FwMsgGrp TxGrp = null;

                // Tester communication stays off while the group is assembled.
                // SetControllerConfiguration then only fills m_databuffer_PDC, which is copied
                // into the group instead of being sent on its own.
                objTester.IsTesterCommEn = false;
                TxGrp = new FwMsgGrp();
                TxGrp.cfgType = FwMsgCfgType.OneTimeMsgCfg;
                FwMsgCfg TxData = new FwMsgCfg(false, false, soptype, true);
                // The StartBISTCount command bytes left in m_databuffer_PDC become the first
                // entry, so the group runs start count, then data, then read count, in that order.
                objTester.SetControllerConfiguration(ControllerConfigEnum.StartBISTCount);
                TxData.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                TxGrp.msgList.Add(TxData);
                // Appends every message built by the E1 config helper after the start-count entry.
                // The helper's own group object is discarded.
                BindingList<FwMsgCfg> msgs = Config_TD_PD_PHY_E1_BIST_Test_Data_1(soptype, 1, false).msgList;
                for (int cnt = 0; cnt < msgs.Count; cnt++)
                {
                    TxGrp.msgList.Add(msgs[cnt]);
                }

                // ReadBISTCount is still selected, but this last entry carries the fixed two bytes
                // below rather than the contents of m_databuffer_PDC.
                TxData = new FwMsgCfg(false, false, soptype, true);
                objTester.SetControllerConfiguration(ControllerConfigEnum.ReadBISTCount);
                TxData.MsgHdrPld.AddRange(new byte[] { 0x1D, 0x00 });
                TxGrp.msgList.Add(TxData);

                // Communication must be back on before ConfigGroupMsgs, or the assembled group
                // would not reach the tester.
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(TxGrp, FwMsgGroupCategory.Simple_Msgs);

                int iCount = objTstrComm.GetMsgCount(1);

                objTester.SetControllerConfiguration(ControllerConfigEnum.SendGroupMessages);

                // Blocks for the group's combined transmit and receive time before checking that
                // new messages arrived. 1000 * 2 + 500 gives 2500 for the second argument.
                objTstrComm.WaitFor(TxGrp.GetTotalTime_TxRx());

                objTstrComm.VerifyChangeInMsgCount(1, 1000 * 2 + 500, 1);

                // The second group holds only the helper's messages, built with 11 as the second
                // argument, without start-count or read-count entries around them.
                objTester.IsTesterCommEn = false;
                TxGrp = new FwMsgGrp();
                TxGrp.cfgType = FwMsgCfgType.OneTimeMsgCfg;
                msgs = Config_TD_PD_PHY_E1_BIST_Test_Data_1(soptype, 11, false).msgList;
                for (int cnt = 0; cnt < msgs.Count; cnt++)
                {
                    TxGrp.msgList.Add(msgs[cnt]);
                }

                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(TxGrp, FwMsgGroupCategory.Simple_Msgs);
                objTester.SetControllerConfiguration(ControllerConfigEnum.SendGroupMessages);
                objTstrComm.WaitFor(TxGrp.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(1, 1000 * 2 + 500, 1);

                // Reads the BIST count once the second group has finished.
                objTester.SetControllerConfiguration(ControllerConfigEnum.ReadBISTCount);

                int GoodCRC_Count = 0;
                // The list is searched from iPrevInd, which was fixed after the earlier run's
                // checks, so it covers both groups sent above.
                List<PDMessage> lstMsgsnew = objTstrComm.m_StrmSrv.GetCCLineMsg;
                ValidateMsgSeq ObjValidate = new ValidateMsgSeq(MsgType.BIST, true, 0, soptype, iPrevInd, MsgTypeSec.DecodeAPI);

                // The first BIST found is mapped and becomes the search start, but it is not
                // counted. If none is found, Fail is recorded and the counting loop still runs.
                PDMessage pdMsg = objHelperclass.GetPDMsgFromList(lstMsgsnew, ObjValidate, iPrevInd);
                int GCRC_Error_Count = 0;
                bool isGCRC_Error = false;
                if (pdMsg != null)
                {
                    testObj.MapPacketDetails(pdMsg);
                    iPrevInd = pdMsg.MsgInd;
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Tester failed to initiate BIST with CRC error", -1);
                }
                // Up to 10 further BIST packets are looked for. A packet counts only when a
                // GoodCRC follows it, and iPrevInd advances only to that GoodCRC's index.
                for (int cnt = 0; cnt < 10; cnt++)
                {
                    pdMsg = objHelperclass.GetPDMsgFromList(lstMsgsnew, ObjValidate, iPrevInd);
                    if (pdMsg != null)
                    {
                        testObj.MapPacketDetails(pdMsg);

                        PDMessage crcMsg = objHelperclass.VerifyGoodCRCresponse(lstMsgsnew, pdMsg.msgType, pdMsg.MsgInd,
                            pdMsg.IsTesterMsg, out GCRC_Error_Count, out isGCRC_Error, true);
                        if (crcMsg != null)
                        {
                            testObj.MapPacketDetails(crcMsg);
                            GoodCRC_Count++;
                            iPrevInd = crcMsg.MsgInd;
                        }
                    }
                }
                // The count can never exceed 10 because the loop runs 10 times. For example, 9
                // acknowledged packets give Pass, while 7 give Fail with "…is 7.Expected: 10.".
                if (GoodCRC_Count >= 8 && GoodCRC_Count <= 10)
                    testObj.UpdateTestResult(TestResult.Pass);
                else
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Number of BIST packets sent by the tester is " + GoodCRC_Count.ToString() + ".Expected: 10.", -1);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged, so the result keeps whatever was set before the
                // throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Deterministic Test Engine-> Val_TD_PD_PHY_E1_BIST_Test_Data_1()" + ex, DebLogIdentifier.NONE);

            }
        }

        /// <summary>
        /// E1 entry point. For non-cable DUTs it sets up a PD contract and then runs the E1 config
        /// and validation, once as UFP and, for UFPkm, a second time as DFP. Cables use SOP' with
        /// no contract. It returns false on every path, and the outcome goes into the PDTestResult
        /// objects.
        /// </summary>
        public Boolean TD_PD_PHY_E1_BIST_Test_Data(TestCaseHelper.TestCaseDetails testObj)
        {
            Boolean result = false;
            ReturnStatus status;
            SOP_TYPE soptype = SOP_TYPE.NONE;
            PDTestResult testObjUfp = null;
            PDTestResult testObjDfp = null;

            try
            {
                // Separate result entries for the two roles, named by the display name plus "_UFP"
                // or "_DFP".
                testObjUfp = new PDTestResult(testObj.DisplayName + "_UFP", 1);

                testObjDfp = new PDTestResult(testObj.DisplayName + "_DFP", 2);

                // The tester takes the role opposite the DUT. It defaults to the UFP controller
                // and switches to the DFP controller when the DUT is UFP, UFPopt or UFPkm.
                ControllerConfigEnum configPDC = ControllerConfigEnum.ConfigureUFPController;
                int perdelay = iPDCDelay;
                if (UUTtype != USBPDDeviceType.Cable)
                {
                    soptype = SOP_TYPE.SOP;

                    if (UUTtype == USBPDDeviceType.UFP || UUTtype == USBPDDeviceType.UFPopt
                        || UUTtype == USBPDDeviceType.UFPkm)
                        configPDC = ControllerConfigEnum.ConfigureDFPController;

                    status = objTstrComm.SimulatePDContract(configPDC, m_RpValue, null, new Configure_PDC(MsgType.GoodCRC), testObj.DisplayName, false, null, true, perdelay, 10,
                        false, false, true, false, false, true, true);

                    if (status.Status == true)
                    {
                        // Order matters: BIST prerequisites, then the starting index, then the E1
                        // config call with arguments 1000 and true, then validation from that
                        // index.
                        Initiaite_BIST_Test_Phy_Test_Prerequisite(soptype, objTester.IsTesterCommEn);
                        //Compute the new starting msg index
                        int iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        Config_TD_PD_PHY_E1_BIST_Test_Data_1(soptype, 1000, true);
                        Val_TD_PD_PHY_E1_BIST_Test_Data_1(testObjUfp, soptype, iPrevInd);
                        testObj.TestResultObject.AddTest(testObjUfp);
                        // Only UFPkm DUTs get the second pass. It waits for message activity,
                        // resets DMA, and repeats the contract with the UFP controller. The eighth
                        // argument is now false instead of true.
                        if (UUTtype == USBPDDeviceType.UFPkm)
                        {
                            objTstrComm.VerifyChangeInMsgCount(1, 2050, 3);
                            ResetDMA_BefPDC();
                            configPDC = ControllerConfigEnum.ConfigureUFPController;
                            status = objTstrComm.SimulatePDContract(configPDC, m_RpValue, null, new Configure_PDC(MsgType.GoodCRC), testObj.DisplayName, false, null, false, perdelay, 10,
                                false, false, true, false, false, true, true);

                            if (status.Status == true)
                            {
                                Initiaite_BIST_Test_Phy_Test_Prerequisite(soptype, objTester.IsTesterCommEn);
                                //Compute the new starting msg index
                                iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                                Config_TD_PD_PHY_E1_BIST_Test_Data_1(soptype, 1000, true);
                                Val_TD_PD_PHY_E1_BIST_Test_Data_1(testObjDfp, soptype, iPrevInd);
                            }
                            else
                            {
                                testObjDfp.UpdateTestResult(status.PDCtestRes);
                                testObjDfp.UpdateTestDesc(status.GetError(), -1);
                            }
                            // The DFP entry is added whether the second contract succeeded or
                            // failed, so a failed contract still shows up as its own result.
                            testObj.TestResultObject.AddTest(testObjDfp);
                        }
                    }
                    else
                    {
                        // When the first contract fails, its PDC result and error text are copied
                        // into the UFP entry, and no BIST traffic is sent.
                        testObjUfp.UpdateTestResult(status.PDCtestRes);
                        testObjUfp.UpdateTestDesc(status.GetError(), -1);
                        testObj.TestResultObject.AddTest(testObjUfp);
                    }
                }
                else
                {
                    // Cable path: the tester is put in cable mode, the stream service is started
                    // on the cable channels, and cable prerequisites are applied.
                    objTester.PrepareCableTesterMode(m_dVConn, false, true, true);
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable, false, false, false);
                    Config_Cable_PreRequisites();

                    status = new ReturnStatus(true);
                    status.Status = true;

                    // Cables are addressed with SOP' and results go straight into
                    // testObj.TestResultObject, with no UFP/DFP split.
                    soptype = SOP_TYPE.SOP_PRIME;

                    Initiaite_BIST_Test_Phy_Test_Prerequisite(soptype, objTester.IsTesterCommEn);

                    int iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    Config_TD_PD_PHY_E1_BIST_Test_Data_1(soptype, 1000, true);
                    Val_TD_PD_PHY_E1_BIST_Test_Data_1(testObj.TestResultObject, soptype, iPrevInd);
                }
            }
            catch (Exception ex)
            {
                result = false;

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_PHY_E1_BIST_Test_Data() " + ex, DebLogIdentifier.NONE);

            }
            // Runs after every path, including exceptions. It restores tester communication, stops
            // the stream service and turns off BIST delay detection.
            objTester.IsTesterCommEn = true;  // reset in case
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            objTstrComm.objTester.ConfigureBISTDelayDet(0, false);
            return result;
        }
        #endregion
        #region E2 BIST_Receiver_Mode
        private Boolean Config_TD_PD_PHY_E2_BIST_Receiver_Mode(SOP_TYPE soptype, PDTestResult testObj)
        {
            Boolean bSucc = false;
            try
            {
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Deterministic Test Engine-> Config_TD_PD_PHY_E2_BIST_Receiver_Mode()" + ex, DebLogIdentifier.NONE);

            }

            return bSucc;
        }

        /// <summary>
        /// E2 is reported as Optional with a description, without touching the tester. It returns
        /// false.
        /// </summary>
        public Boolean TD_PD_PHY_E2_BIST_Receiver_Mode(TestCaseHelper.TestCaseDetails testObj)
        {
            Boolean result = false;
            testObj.TestResultObject.UpdateTestDesc("Test case is optional for BMC encoded Data", -1);
            testObj.TestResultObject.UpdateTestResult(TestResult.Optional);
            return result;
        }
        #endregion
        #region E3. BIST Transmitter Mode
        /// <summary>
        /// Sends one BIST message whose single data object is 1u &lt;&lt; 28 (0x10000000). It then
        /// sends a group of ten copies of a BIST message carrying 1u &lt;&lt; 31 (0x80000000), 100
        /// times. Messages are built with SOP_TYPE.SOP whatever soptype is passed.
        /// </summary>
        private FwMsgGrp Config_TD_PD_PHY_E3_BIST_Transmitter_Mode(SOP_TYPE soptype)
        {
            objTester.IsTesterCommEn = false;
            FwMsgGrp TxGrp = new FwMsgGrp();
            try
            {
                TxGrp.cfgType = FwMsgCfgType.OneTimeMsgCfg;
                List<uint> bistMsg = new List<uint>();
                // One data object, matching the object count of 1 given to UpdateHeader.
                bistMsg.Add(1u << 28);
                FwMsgCfg TxData = new FwMsgCfg(false, true, SOP_TYPE.SOP, false);
                TxData.UpdateHeader(MsgType.BIST, m_iSpecRev, 1, false);
                TxData.UpdatePayload(bistMsg);
                TxGrp.msgList.Add(TxData);

                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(TxGrp, FwMsgGroupCategory.Simple_Msgs);
                objTester.SetControllerConfiguration(ControllerConfigEnum.SendGroupMessages);

                // The group is cleared and reused, so the first message is dropped before the
                // ten-message group is built.
                objTester.IsTesterCommEn = false;
                TxGrp.msgList.Clear();
                bistMsg.Clear();

                bistMsg.Add(1u << 31);
                FwMsgCfg TxData_2 = new FwMsgCfg(false, true, SOP_TYPE.SOP, false);
                TxData_2.UpdateHeader(MsgType.BIST, m_iSpecRev, bistMsg.Count, false);
                TxData_2.UpdatePayload(bistMsg);

                // The same FwMsgCfg instance is added ten times, so every entry shares one object.
                for (int cnt = 0; cnt < 10; cnt++)
                {
                    TxGrp.msgList.Add(TxData_2);
                }

                objTester.IsTesterCommEn = true;
                // Each of the 100 rounds reconfigures and sends the group and then sleeps 1000 ms,
                // so the call blocks for at least 100 seconds.
                for (int cnt = 0; cnt < 100; cnt++)
                {
                    objTester.ConfigGroupMsgs(TxGrp, FwMsgGroupCategory.Simple_Msgs);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.SendGroupMessages);
                    System.Threading.Thread.Sleep(1000);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Deterministic Test Engine-> Config_TD_PD_PHY_E3_BIST_Transmitter_Mode()" + ex, DebLogIdentifier.NONE);

            }

            return TxGrp;
        }

        /// <summary>
        /// E3 is reported as Optional with a description. It returns false and sends nothing.
        /// </summary>
        public Boolean TD_PD_PHY_E3_BIST_Transmitter_Mode(TestCaseHelper.TestCaseDetails testObj)
        {
            testObj.TestResultObject.UpdateTestDesc("Test case is optional for BMC encoded Data", -1);
            testObj.TestResultObject.UpdateTestResult(TestResult.Optional);
            return false;
        }
        #endregion

        #region E4 Transmitter_Bit_Rate_and_Bit_Rate_Drift
        /// <summary>
        /// Captures the DUT's BIST carrier-mode waveform, decodes the capture file and passes it to
        /// BistTestModule for the transmitter bit-rate check, which writes into testObj. The
        /// returned group is always new and empty.
        /// </summary>
        private FwMsgGrp Config_TD_PD_PHY_E4_Transmitter_Bit_Rate_and_Bit_Rate_Drift(SOP_TYPE soptype, PDTestResult testObj, TestCaseHelper.TestCaseDetails testCaseObj)
        {
            FwMsgGrp TxGrp = new FwMsgGrp();
            try
            {
                string capname = objTstrComm.Capture_BIST_Carrier_Mode(soptype, testCaseObj, testCaseObj.DisplayName);
                int iLogicType = 0;
                // Casts 0 to EyeCrossPoint, so the decoder gets whichever member has value 0.
                EyeCrossPoint ecPoint = (EyeCrossPoint)iLogicType;
                // The decoder reads the capture from the HSADC port, not the CC port used by the
                // E5 helper.
                PDProtocolDecode objPDDecode = new PDProtocolDecode(PD_PORT_Type.HSADC_PORT, true);
                objPDDecode.Init_Msg(capname, false, false, ecPoint);

                BistTestModule bistModule = new BistTestModule(objPDDecode, capname);

                // Waits 5 seconds for the stream to settle before checking message activity and
                // running the bit test.
                objTstrComm.WaitFor(5000);
                objTstrComm.VerifyChangeInMsgCount(3, 20, 5);

                // The bit test gets the whole port A message list, not a slice from a starting
                // index.
                ReturnStatus status = bistModule.ExecuteBIST_Test_TX_BIT(UUTtype, soptype, DUTPowerRole.DUT_Power_Neutral, testObj, capname, objTstrComm.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList, 0);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Deterministic Test Engine-> Config_TD_PD_PHY_E4_Transmitter_Bit_Rate_and_Bit_Rate_Drift()" + ex, DebLogIdentifier.NONE);
            }

            return TxGrp;
        }

        /// <summary>
        /// E4 entry point. It picks SOP, or SOP' for cables, and sets up the contract with a VConn
        /// waveform capture. It then runs the bit-rate check as UFP and, for UFPkm, again as DFP.
        /// It returns false on every path.
        /// </summary>
        public Boolean TD_PD_PHY_E4_Transmitter_Bit_Rate_and_Bit_Rate_Drift(TestCaseHelper.TestCaseDetails testObj)
        {
            Boolean result = false;
            try
            {
                SOP_TYPE soptype = SOP_TYPE.SOP;
                ReturnStatus status = null;
                if (UUTtype == USBPDDeviceType.Cable)
                    soptype = SOP_TYPE.SOP_PRIME;
                int perdelay = iPDCDelay;
                PDTestResult testObjUfp = new PDTestResult(testObj.DisplayName + "_UFP", 1);
                PDTestResult testObjDfp = new PDTestResult(testObj.DisplayName + "_DFP", 2);
                ControllerConfigEnum configPDC = ControllerConfigEnum.ConfigureUFPController;

                List<LSADC_Channel> lstwfmcaps = new List<LSADC_Channel>();
                lstwfmcaps.Add(LSADC_Channel.VConn);
                int iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;

                if (UUTtype != USBPDDeviceType.Cable)
                {
                    // As in E1, the tester takes the DFP controller for UFP-type DUTs and
                    // otherwise the UFP controller.
                    if (UUTtype == USBPDDeviceType.UFP || UUTtype == USBPDDeviceType.UFPopt
                        || UUTtype == USBPDDeviceType.UFPkm)
                        configPDC = ControllerConfigEnum.ConfigureDFPController;

                    status = objTstrComm.SimulatePDContract(configPDC, m_RpValue, null, new Configure_PDC(MsgType.GoodCRC), testObj.DisplayName, false,
                        lstwfmcaps, true, perdelay, 10, false, true, true, false, false, true, true);
                    if (status.Status == true)
                    {
                        Config_TD_PD_PHY_E4_Transmitter_Bit_Rate_and_Bit_Rate_Drift(soptype, testObjUfp, testObj);
                        testObj.TestResultObject.AddTest(testObjUfp);

                        // The second, DFP pass runs only for UFPkm and only after the first
                        // contract succeeded.
                        if (UUTtype == USBPDDeviceType.UFPkm)
                        {
                            configPDC = ControllerConfigEnum.ConfigureUFPController;
                            status = objTstrComm.SimulatePDContract(configPDC, m_RpValue, null, new Configure_PDC(MsgType.GoodCRC), testObj.DisplayName, false,
                                lstwfmcaps, true, perdelay, 10, false, true, true, false, false, true, true);
                            if (status.Status == true)
                            {
                                Config_TD_PD_PHY_E4_Transmitter_Bit_Rate_and_Bit_Rate_Drift(soptype, testObjDfp, testObj);
                                testObj.TestResultObject.AddTest(testObjDfp);
                            }
                            else
                            {
                                testObjDfp.UpdateTestResult(status.PDCtestRes);
                                testObjDfp.UpdateTestDesc(status.GetError(), -1);
                                testObj.TestResultObject.AddTest(testObjDfp);
                            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

                            }
                           
                        }
                    }
                    else
                    {
                        // When the first contract fails, the error is recorded, the stream service
                        // is stopped and no bit test runs.
                        testObjUfp.UpdateTestResult(status.PDCtestRes);
                        testObjUfp.UpdateTestDesc(status.GetError(), -1);
                        testObj.TestResultObject.AddTest(testObjUfp);
                        objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                    }
                }
                else
                {
                    // Cable path: cable mode, a VConn-only stream service, cable prerequisites and
                    // a 100 ms wait, then the check writes straight into the test case's own
                    // result object.
                    objTester.PrepareCableTesterMode(m_dVConn, false,true,true);
                    objTstrComm.Start_Service(testObj.DisplayName, new List<LSADC_Channel>() { LSADC_Channel.VConn }, false, true, false);
                    Config_Cable_PreRequisites();

                    objTstrComm.WaitFor(100);

                    
                    Config_TD_PD_PHY_E4_Transmitter_Bit_Rate_and_Bit_Rate_Drift(soptype, testObj.TestResultObject, testObj);
                    status = new ReturnStatus(true);
                    status.Status = true;
                }
            }
            catch (Exception ex)
            {
                result = false;

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_PHY_E22_CC_Transmitter_Eye_Diagram() " + ex, DebLogIdentifier.NONE);

            }

            return result;
        }
        #endregion

        #region E5 Transmitter_Collision_Avoidance

        /// <summary>
        /// Sends a seven-object BIST message twice as one group. It then starts an alternating 0/1
        /// BIST pattern, with no bus-idle noise for iOption 0 or 100% bus-idle noise for iOption 1.
        /// Alternating mode is turned off afterwards even if an exception occurs. The returned
        /// group holds the two BIST entries.
        /// </summary>
        private FwMsgGrp Config_TD_PD_PHY_E5_Transmitter_Collision_Avoidance(SOP_TYPE soptype, int iOption, TestCaseHelper.TestCaseDetails testObj)
        {
            objTester.IsTesterCommEn = false;
            FwMsgGrp TxGrp = new FwMsgGrp();
            try
            {
                TxGrp.cfgType = FwMsgCfgType.OneTimeMsgCfg;
                FwMsgCfg TxData = new FwMsgCfg(true, true, soptype, false);
                // Seven data objects, so UpdateHeader below gets a count of 7. The first object
                // differs from the other six.
                List<uint> dataobj = new List<uint>() { 0x80000000, 0x00000002,
                0x00000003, 0x00000004, 0x00000005, 0x00000006, 0x00000007 };

                TxData.UpdateHeader(MsgType.BIST, m_iSpecRev, dataobj.Count, false);
                TxData.UpdatePayload(dataobj);
                // Timing is set once on a shared instance, because the same TxData object is added
                // twice below.
                TxData.TxTimer = 25;
                TxData.RxExpTimer = 3;
                TxGrp.msgList.Add(TxData);
                TxGrp.msgList.Add(TxData);

                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(TxGrp, FwMsgGroupCategory.Simple_Msgs);
                objTester.SetControllerConfiguration(ControllerConfigEnum.SendGroupMessages);

                // Waits the group's transmit and receive time, then checks for message activity.
                objTstrComm.WaitFor(TxGrp.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(1, 15, 1);

                objTester.IsTesterCommEn = true;
                objTstrComm.WaitFor(500);

                // Applies the 450 kHz to 100 MHz noise setting before either alternating-pattern
                // variant starts.
                objTester.Set_NoiseParameters(NoiseControlEnum.NoiseFreq450kHzto100MHz, false);

                string currentTestCaseName = "CollisionAvoidance_1";

                // In variant 0, alternating mode is turned on by a direct tester call, then
                // bus-idle test data is sent.
                if (iOption == 0)
                {
                    objTester.Config_BIST_Alternate_0_1(true, false);
                    objTstrComm.WaitFor(100);
                    objTstrComm.Send_BIST_TestData(RxTestEnum.BusIdleTest_NoNoise, 1, soptype, true, false);
                    objTstrComm.WaitFor(1000);
                }

                //Initiate alternating BIST messages
                if (iOption == 1)
                {
                    objTester.Set_NoiseBusIdle(NoiseEnum.BUSIDLE_100_PER);
                    objTstrComm.WaitFor(100);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.ConfigureBIST_Alternate_0_1);
                    objTstrComm.Send_BIST_TestData(RxTestEnum.BusIdleTest_NoNoise, 1, soptype, true, false);
                    objTstrComm.WaitFor(1000);
                }
                // Bus-idle noise is disabled on every path that reaches here, before the final
                // activity check.
                objTester.DisableBusIdleNoise(false);

                objTstrComm.VerifyChangeInMsgCount(1, 7, 1);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Deterministic Test Engine-> Config_TD_PD_PHY_E4_Transmitter_Bit_Rate_and_Bit_Rate_Drift()" + ex, DebLogIdentifier.NONE);

            }
            // Outside the try, so alternating 0/1 mode is always switched off before returning.
            objTester.Config_BIST_Alternate_0_1(false, false);
            return TxGrp;
        }

        /// <summary>
        /// Runs the E5 HSADC capture and decodes the file recorded for the VConn channel. A null
        /// TestName is passed as an empty string. Any exception, such as a missing VConn entry in
        /// the signal dictionary, is only logged at Info level.
        /// </summary>
        private void PhyE5HSADCHelper(SOP_TYPE soptype, TestCaseHelper.TestCaseDetails testObj, String TestName)
        {
            try
            {
                objTstrComm.DetPhyE5HSADCCap(testObj, TestName ?? "", soptype);
                PDProtocolDecode PD = new PDProtocolDecode(PD_PORT_Type.CC_PORT, false);
                // The dictionary is keyed by the channel enum cast to byte.
                String fileName = objTstrComm.m_StrmSrv.dictBrivatraWmfSignalData[(byte)LSADC_Channel.VConn].FileName;
                PD.Init_Msg(fileName, false, false, EyeCrossPoint.UNKNOWN);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info,
                    MethodBase.GetCurrentMethod().Name + " - "+ex.ToString(), DebLogIdentifier.NONE);
            }
        }

        /// <summary>
        /// Expects two BIST messages each followed by GoodCRC, matching the two sent by the E5
        /// config. It then looks for a third BIST and grades the DUT on whether it acknowledged it.
        /// </summary>
        private void Validate_TD_PD_PHY_E5_Transmitter_Collision_Avoidance(PDTestResult testObj, SOP_TYPE soptype, int iPrevInd)
        {
            try
            {
                PDMessage pdMsg = null;
                PDMessage crcMsg = null;
                ValidateMsgSeq ObjValidate = null;
                List<PDMessage> lstMsgsnew = objTstrComm.m_StrmSrv.GetCCLineMsg;
                // Each round builds a new validator from the current iPrevInd, so the second
                // search starts after the first BIST, or after its GoodCRC when one was found.
                for (int i = 0; i < 2; i++)
                {
                    ObjValidate = new ValidateMsgSeq(MsgType.BIST, true, 0, soptype, iPrevInd, MsgTypeSec.DecodeAPI);
                    pdMsg = objHelperclass.GetPDMsgFromList(lstMsgsnew, ObjValidate, iPrevInd);
                    
                    if (pdMsg != null)
                    {
                        testObj.MapPacketDetails(pdMsg);
                        iPrevInd = pdMsg.MsgInd;
                        // This overload takes the result object and soptype directly, unlike the
                        // out-parameter overload used for the third BIST.
                        crcMsg = objHelperclass.VerifyGoodCRCresponse(testObj, lstMsgsnew, pdMsg.msgType, soptype, 0, pdMsg.IsTesterMsg, true, iPrevInd);
                        if (crcMsg != null)
                            iPrevInd = crcMsg.MsgInd;
                    }
                    else
                    {
                        // A missing BIST records Fail but does not stop the loop or the third-BIST
                        // check.
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("Tester failed to send BIST", -1);
                    }
                }
                ObjValidate = new ValidateMsgSeq(MsgType.BIST, true, 0, soptype, iPrevInd, MsgTypeSec.DecodeAPI);
                // The extra true argument sets this search apart from the two above.
                pdMsg = objHelperclass.GetPDMsgFromList(lstMsgsnew, ObjValidate, iPrevInd, true);
                int GCRC_Error_Count = 0;
                bool isGCRC_Error = false;
                testObj.MapPacketDetails(pdMsg);
                if (pdMsg != null)
                {
                    testObj.MapPacketDetails(pdMsg);
                    iPrevInd = pdMsg.MsgInd;
                    crcMsg = objHelperclass.VerifyGoodCRCresponse(lstMsgsnew, pdMsg.msgType, pdMsg.MsgInd,
                        pdMsg.IsTesterMsg, out GCRC_Error_Count, out isGCRC_Error, true);
                    // Pass when no GoodCRC is found after the third BIST.
                    if (crcMsg == null)
                        testObj.UpdateTestResult(TestResult.Pass);
                    else
                    {
                        testObj.MapPacketDetails(crcMsg);
                        // Looks at the message right after the BIST in port A's full list. For
                        // example, a BIST at global index 41 is followed by index 42, which is
                        // checked only if 42 is less than the list count.
                        int iNextIndex = pdMsg.ActualGlobalIndex + 1;
                        if (iNextIndex < objTstrComm.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count)
                        {
                            PDMessage pdMsgNext = objTstrComm.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iNextIndex];
                            // A GoodCRC there gives Warning. Any other type gives Fail, and the
                            // description names that type.
                            if (pdMsgNext.msgType == MsgType.GoodCRC)
                            {
                                testObj.UpdateTestResult(TestResult.Warning);
                                testObj.UpdateTestDesc("DUT responded with GoodCRC", -1);
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.Fail);
                                testObj.UpdateTestDesc(String.Format(
                                    "Incomplete capture. Alternating 0s and 1s is not captured. {0}", pdMsgNext.msgType.DeclaredName()), -1);
                            }
                        }
                        else
                        {
                            // The BIST was the last captured message, so nothing follows it and
                            // the result is Fail.
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("Incomplete capture. Alternating 0s and 1s is not captured", -1);
                        }
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Tester failed to send alternating 0's and 1's", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Validate_TD_PD_PHY_E5_Transmitter_Collision_Avoidance() " + ex, DebLogIdentifier.NONE);

            }

        }

        #endregion
    }
}
