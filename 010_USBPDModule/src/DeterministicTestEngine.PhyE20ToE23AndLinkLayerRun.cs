/*
 * Runs USB PD physical-layer tests E20 to E23 and dispatches the link-layer tests. E20 and E21
 * follow the same pattern for a non-cable UUT. They negotiate a PD contract and note how many
 * CC-line messages have been captured so far. They then send a configured message burst, check
 * only the messages captured after that point, and repeat for the other power role when the UUT is
 * DRP. A cable UUT skips the contract and gets cable tester mode plus a streaming service instead.
 * objTester.IsTesterCommEn is switched off while message groups are built and back on before they
 * are sent. Every test closes with Stop_Service. E22 and E23 only post a placeholder result, and
 * the link-layer part filters the selected tests and runs each one in list order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        /// <summary>
        /// Each outcome goes into testObj.TestResultObject, not the return value; bValue starts
        /// false and is only set false again in the catch. A non-cable run reports up to two child
        /// results, _UFP for the first contract and _DFP for the DRP-only second one. A cable run
        /// writes straight into the parent result object.
        /// </summary>
        public bool TD_PD_PHY_E20_EOP_Framing(TestCaseDetails testObj)
        {
            bool bValue = false;
            SOP_TYPE SopSettings = SOP_TYPE.SOP_PRIME;
            ReturnStatus status = null;

            int iPDCDelay = 0 + this.iPDCDelay;    //This has to be added for other PD-C tests to send Big/small BrivatraMsg from PD-C.
            int iListCount = 0;
            PDTestResult objPDTestResultUFP = null;
            PDTestResult objPDTestResultDFP = null;
            try
            {
                iListCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                // The two child results carry different initial port roles, sink for _UFP and
                // source for _DFP, which keeps the two passes apart in the report.
                objPDTestResultUFP = new PDTestResult(testObj.DisplayName + "_UFP", (int)ETEST_PORT_CURRENT_ROLE.TEST_PORT_INIT_SNK);
                objPDTestResultDFP = new PDTestResult(testObj.DisplayName + "_DFP", (int)ETEST_PORT_CURRENT_ROLE.TEST_PORT_INIT_SRC);

                // Only non-cable devices go through contract negotiation with SOP framing; the
                // cable branch below sets SOP_PRIME itself.
                if(UUTtype != USBPDDeviceType.CABLE)
                {
                    SopSettings = SOP_TYPE.SOP;
                    ControllerConfigEnum eConfigEnum = ControllerConfigEnum.PR_SWAP_SRC_UUT;
                    // The first contract uses PR_SWAP_SNK_UUT for DRP, DFP and DRD devices and
                    // PR_SWAP_SRC_UUT for every other non-cable type.
                    if (UUTtype == USBPDDeviceType.DRP || UUTtype == USBPDDeviceType.DFP || UUTtype == USBPDDeviceType.DRD)
                        eConfigEnum = ControllerConfigEnum.PR_SWAP_SNK_UUT;
                    // The arguments match the DRP second call below except the one after the
                    // channel list, which is true here and false there; iPDCDelay supplies the
                    // PD-C delay.
                    status = objTstrComm.SimulatePDContract(eConfigEnum, m_RpValue, null,new Configure_PDC(MsgType.GOODCRC), testObj.DisplayName, false, null, 
                        true, iPDCDelay, 10, false, false, true, false, false, true,true);
                    if (status.Status)
                    {
                        // The count is read again after the contract so that validation starts
                        // after the negotiation traffic. For example, if 25 messages were captured
                        // during the contract, the E20 checks begin at index 25.
                        iListCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        // Configuration must come before validation, because the validator looks
                        // for the messages this burst produces after iListCount.
                        Config_PHY_TestE20(SopSettings);
                        Validate_TD_PD_PHY_E20_EOP_Framing(objPDTestResultUFP,iListCount, SopSettings);
                        // Resets SOP, premature-EOP and EOP bit-flip settings straight after the
                        // first pass, so a DRP second contract is negotiated with normal framing.
                        // The same calls run again in the post conditions.
                        objTester.IsTesterCommEn = true;
                        objTester.Configure_SOP(true, 0);
                        objTester.Configure_Premature_EOP(true, 0);
                        objTester.Flip_EOP_Bits(true, 0);
                        testObj.TestResultObject.AddTest(objPDTestResultUFP);
                        //Run Test only if DUT is of DRP device, Otherwise not necessary
                        if (UUTtype == USBPDDeviceType.DRP)
                        {
                            // The DRP second pass always uses PR_SWAP_SRC_UUT, so the same device
                            // is tested in the other role.
                            eConfigEnum = ControllerConfigEnum.PR_SWAP_SRC_UUT;
                            status = objTstrComm.SimulatePDContract(eConfigEnum, m_RpValue, null, new Configure_PDC(MsgType.GOODCRC), testObj.DisplayName, false, null, false,
                                iPDCDelay, 10, false, false, true, false, false, true, true);
                            if (status.Status)
                            {
                                // A new baseline is taken, so the _DFP checks ignore everything
                                // from the first pass and the second contract.
                                iListCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                                Config_PHY_TestE20(SopSettings);
                                Validate_TD_PD_PHY_E20_EOP_Framing(objPDTestResultDFP, iListCount, SopSettings);
                            }
                            else
                            {
                                // If the second contract fails, its PD-C result and error text are
                                // recorded, and _DFP is still added to the report.
                                objPDTestResultDFP.UpdateTestResult(status.PDCtestRes);
                                objPDTestResultDFP.UpdateTestDesc(status.GetError(), -1, false);
                            }  
                            testObj.TestResultObject.AddTest(objPDTestResultDFP);
                        }
                    }
                    else
                    {
                        // If the first contract fails, only the _UFP failure is reported and the
                        // DRP second pass never runs.
                        objPDTestResultUFP.UpdateTestResult(status.PDCtestRes);
                        objPDTestResultUFP.UpdateTestDesc(status.GetError(), -1, false);
                        testObj.TestResultObject.AddTest(objPDTestResultUFP);
                    }
                }
                else
                {
                    // The cable path has no contract, so the tester is put in cable mode with the
                    // m_dVConn value. Streaming then starts on three ADC channels: CC1 current
                    // load, VCONN voltage and VCONN current draw.
                    objTester.PrepareCableTesterMode(m_dVConn, false, true, true);
                    List<LSADC_Channel> chNum = new List<LSADC_Channel>();
                    chNum.Add(LSADC_Channel.CC1_CUR_LOAD);
                    chNum.Add(LSADC_Channel.VCONN_VOLTAGE);
                    chNum.Add(LSADC_Channel.VCONN_CURRENT_DRAW);
                    objTstrComm.Start_Service(testObj.DisplayName, chNum, false, false, false);
                    // The baseline is taken before Config_Cable_PreRequisites, so any messages
                    // those prerequisites cause also fall inside the validated range.
                    iListCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    Config_Cable_PreRequisites();
                    // The cable branch has no contract step, so status is set to success directly.
                    status = new ReturnStatus(true); //Speical for cable
                    status.Status = true;
                    SopSettings = SOP_TYPE.SOP_PRIME;
                    Config_PHY_TestE20(SopSettings);
                    objTstrComm.VerifyChangeInMsgCount(2, LSADC_FPGA_QUATI_CURRENT, 1);
                    // The cable result is validated into the parent result object rather than a
                    // _UFP/_DFP child.
                    Validate_TD_PD_PHY_E20_EOP_Framing(testObj.TestResultObject,iListCount, SopSettings);
                }
            }
            catch (Exception exp)
            {
                // The exception is only logged and execution falls through, so the post conditions
                // and Stop_Service below still run after a failure.
                bValue = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->TD_PD_PHY_E10_Invalid_SOP_Framing() " + exp,
                    DebLogIdentifier.LOGIDE_andrew);
            }
            //Post conditions
            objTester.IsTesterCommEn = true;
            objTstrComm.WaitFor(10);
            objTester.Configure_SOP(true, 0);
            objTstrComm.WaitFor(10);
            objTester.Configure_Premature_EOP(true, 0);
            objTstrComm.WaitFor(10);
            objTester.Flip_EOP_Bits(true, 0);
            objTstrComm.WaitFor(10);


            // Non-cable devices are taken through a reset sequence before the next test: UUT
            // reset, forced hard reset, role configuration, then PD reset. The waits add up to
            // 2000+1000+500+500+8000 = 12000 units.
            if (UUTtype != USBPDDeviceType.CABLE)
            {
                //Added delays to execute continous tests
                objTstrComm.WaitFor(2000);
                objTester.SetControllerConfiguration(ControllerConfigEnum.RESET_UUT);
                objTstrComm.WaitFor(1000);
                objTester.SetControllerConfiguration(ControllerConfigEnum.FORCE_HARD_RESET_UUT);
                objTstrComm.WaitFor(500);
                // Unlike the choice made before the test, only DFP and DRD map to PR_SWAP_SNK_UUT
                // here; DRP falls through to PR_SWAP_SRC_UUT.
                ControllerConfigEnum eConfigEnum = ControllerConfigEnum.PR_SWAP_SRC_UUT;
                if (UUTtype == USBPDDeviceType.DFP || UUTtype == USBPDDeviceType.DRD)
                    eConfigEnum = ControllerConfigEnum.PR_SWAP_SNK_UUT;
                objTester.SetControllerConfiguration(eConfigEnum);
                objTstrComm.WaitFor(500);
                objTester.SetControllerConfiguration(ControllerConfigEnum.PD_RESET_UUT);
                objTstrComm.WaitFor(8000);
            }
            // Stop_Service is reached on every path, including the cable branch and after a caught
            // exception.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj); 
            return bValue;
        }

        /// <summary>
        /// Sends two BIST bursts and returns the group holding the second. The first burst is 11
        /// identical BIST messages. The second starts with the command produced by
        /// Configure_Preamble, taken from m_databuffer_PDC, followed by 10 BIST messages.
        /// Validate_TD_PD_PHY_E21_Preamble expects exactly these counts, 11 then 10. The callers in
        /// this file ignore the returned group.
        /// </summary>
        public FwMsgGrp Config_PHY_TestE21()    //Preamble
        {
            // Communication stays off while each group is assembled and is turned on just before
            // ConfigGroupMsgs sends it.
            objTester.IsTesterCommEn = false;
            FwMsgCfg msgcfg = null;
            FwMsgGrp group = new FwMsgGrp();
            try
            {
                // SOP_PRIME is used for cable UUTs and SOP for every other type; the validator
                // makes the same choice independently.
                SOP_TYPE SopSettings = SOP_TYPE.SOP;
                if (UUTtype == USBPDDeviceType.CABLE)
                    SopSettings = SOP_TYPE.SOP_PRIME;

                group.cfgType = FwMsgCfgType.PER_MSG_CFG;
                //Configring the common message header for all Messages in group.
                List<uint> PldBuff = new List<uint>() { 0x80000000, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07 };
                // The header object count comes from PldBuff.Count, which is 7 here.
                msgcfg = new FwMsgCfg(false, false, SopSettings, false);
                group.cfgType = FwMsgCfgType.PER_MSG_CFG;
                msgcfg.UpdateHeader(MsgType.BIST, m_iSpecRev, PldBuff.Count, false);
                msgcfg.UpdatePayload(PldBuff);
                // The same msgcfg instance is added 11 times, so every list entry refers to one
                // object.
                for (int i = 0; i < 11; i++)
                {
                    group.msgList.Add(msgcfg);
                }
                objTester.IsTesterCommEn = true;

                objTester.ConfigGroupMsgs(group, FwMsgGroupCategory.BURST_MESSAGES);
                objTester.SetControllerConfiguration(ControllerConfigEnum.BIST_TX_BURST_MESSAGES);
                // Waits for the group's computed total TX/RX time so the burst has finished before
                // the capture is checked.
                objTstrComm.WaitFor(group.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(1, 30, 2);
                //Clearing group list
                group.msgList.Clear();

                objTester.IsTesterCommEn = false;
                //Test case settings
                objTester.Configure_Preamble(true, true, 62, false);
                FwMsgCfg TestClassCmdArr = new FwMsgCfg(false, false, SopSettings, true);
                // The command bytes in m_databuffer_PDC become the first entry of the second
                // burst. They come before the 10 BIST messages, which the second validation pass
                // counts.
                TestClassCmdArr.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                group.msgList.Add(TestClassCmdArr);

                // Ten BIST entries, matching the count of 10 passed to the second validation call.
                for (int i = 0; i < 10; i++)
                {
                    group.msgList.Add(msgcfg);
                }
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(group, FwMsgGroupCategory.BURST_MESSAGES);
                objTester.SetControllerConfiguration(ControllerConfigEnum.BIST_TX_BURST_MESSAGES);
                objTstrComm.WaitFor(group.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(1, 20, 2);

            }
            catch (Exception exp)
            {
                // Communication is turned back on in the catch so a failure while building does
                // not leave the tester silent.
                objTester.IsTesterCommEn = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->TD_PD_PHY_E21_Preamble() " + exp,
                   DebLogIdentifier.LOGIDE_andrew);
            }
            //Postconditions
            objTester.IsTesterCommEn = true;
            // Puts the preamble setting back. TD_PD_PHY_E21_Preamble repeats this same call after
            // validation.
            objTester.Configure_Preamble(true, false, 0, true);
            return group;

        }

        /// <summary>
        /// Looks iCount times for a tester BIST followed by the DUT's GoodCRC, searching only after
        /// iPrevInd. iPrevInd is passed by ref so a second call carries on where the first stopped.
        /// The tester count is checked first (FAIL or PASS), then the DUT count (ERROR or PASS).
        /// For example, with iCount 11, 11 BIST found and 10 GoodCRC, the tester check gives PASS
        /// and the DUT check gives ERROR with "DUT failed to send GoodCRC for BIST".
        /// </summary>
        public void Validate_Sub_Validate_TD_PD_PHY_E21_Preamble(int iCount, ref PDTestResult testObj, ref int iPrevInd, int iOption)
        {
            PDMessage objPDmsg = null;
            ValidateMsgSeq objValidateMsgSeq = null;
            try
            {
                SOP_TYPE SopSettings = SOP_TYPE.SOP;
                if (UUTtype == USBPDDeviceType.CABLE)
                    SopSettings = SOP_TYPE.SOP_PRIME;
                // get the list of CC messages 
                List<PDMessage> Grllst = objTstrComm.m_StrmSrv.GetCCLineMsg;
                // Counts found packets separately for each side, so a missing GoodCRC produces
                // ERROR and not FAIL.
                int iTesterSuccess = 0;
                int iDUTSuccess = 0;
                for (int i = 0; i < iCount; i++)
                {
                    // A fresh matcher is built on each pass with the same settings: BIST type, the
                    // chosen SOP and the LINE2_BIG_MSG secondary type.
                    objValidateMsgSeq = new ValidateMsgSeq(MsgType.BIST, true, 0, SopSettings, 0x00, MsgTypeSec.LINE2_BIG_MSG);
                    objPDmsg = objHelperclass.GetPDMsgFromList(Grllst, objValidateMsgSeq, iPrevInd);
                    if (objPDmsg != null)
                    {
                        // Details of every matched packet are copied into the result, tester and
                        // DUT alike.
                        testObj.MapPacketDetails(objPDmsg,testObj,null);
                        iTesterSuccess++;

                        // Moving iPrevInd to the matched BIST stops the next search from finding
                        // the same packet again.
                        iPrevInd = objPDmsg.MsgInd;

                        int iRetryCounter = 0;
                        bool bRetryStatus = false;
                        // The GoodCRC search is tied to the BIST just found through its type,
                        // index and sender flag.
                        PDMessage objDut = objHelperclass.VerifyGoodCRCresponse(Grllst, objPDmsg.msgType, objPDmsg.MsgInd,
                            objPDmsg.IsTesterMsg, out iRetryCounter, out bRetryStatus, true);
                        if (objDut != null)
                        {
                            testObj.MapPacketDetails(objDut,testObj,null);
                            iDUTSuccess++;
                            // After a GoodCRC is found, the next BIST search starts after it. If
                            // none is found, iPrevInd stays on the BIST.
                            iPrevInd = objDut.MsgInd;
                        }
                    }
                }

                //Verify the message count            
                string sTxSuccess = "Tester failed to send BIST";
                string sDUTSuccess = "DUT failed to send GoodCRC for BIST";
                string sReason = " with 63 BITS preamble beginning with 1";
                // When a BIST is missing, iPrevInd does not move, so each later pass repeats the
                // same search from the same place.
                if (iTesterSuccess != iCount)        //TX
                {
                    testObj.UpdateTestResult(TestResult.FAIL);
                    // Option 1 adds the preamble reason to the message; the second validation pass
                    // uses it.
                    if (iOption == 1)
                        sTxSuccess = sTxSuccess + sReason;
                    testObj.UpdateTestDesc(sTxSuccess, -1, false);
                }
                else
                    testObj.UpdateTestResult(TestResult.PASS);
                if (iDUTSuccess != iCount)
                {
                    testObj.UpdateTestResult(TestResult.ERROR);
                    if (iOption == 1)
                        sDUTSuccess = sDUTSuccess + sReason;
                    testObj.UpdateTestDesc(sDUTSuccess, -1, false);
                }
                else
                    testObj.UpdateTestResult(TestResult.PASS);
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->Validate_Sub_Validate_TD_PD_PHY_E21_Preamble() " + exp,
                    DebLogIdentifier.LOGIDE_andrew);
            }
        }

        /// <summary>
        /// Validates the two bursts sent by Config_PHY_TestE21 in order: 11 plain BIST with option
        /// 0, then 10 BIST after the preamble change with option 1. Both calls share the same local
        /// iPrevInd, so the second scan starts where the first ended.
        /// </summary>
        public void Validate_TD_PD_PHY_E21_Preamble(PDTestResult testObj,int iPrevInd)
        {
            try
            {
                Validate_Sub_Validate_TD_PD_PHY_E21_Preamble(11, ref testObj, ref iPrevInd, 0);
                Validate_Sub_Validate_TD_PD_PHY_E21_Preamble(10, ref testObj, ref iPrevInd, 1);
                
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->Validate_TD_PD_PHY_E21_Preamble() " + exp,
                    DebLogIdentifier.LOGIDE_andrew);
            }
        }

        /// <summary>
        /// Same flow as the E20 test, with Config_PHY_TestE21 and the preamble validator. There is
        /// no post-test reset sequence here; only Stop_Service runs after the branches. The return
        /// value is false on every path, and the outcome is in the result objects.
        /// </summary>
        public bool TD_PD_PHY_E21_Preamble(TestCaseDetails testObj)
        {
            bool bValue = false;
            ReturnStatus status = null;
            int iPrevInd = 0;
            // SopSettings is replaced in both branches but never passed on; the config and
            // validation methods each pick SOP or SOP_PRIME from UUTtype.
            SOP_TYPE SopSettings = SOP_TYPE.SOP_RESERVE1;
            PDTestResult objPDTestResultUFP = null;
            PDTestResult objPDTestResultDFP = null;
            try
            {
                int iPDCDelay = 0 + this.iPDCDelay;     //This has to be added for other PD-C tests to send Big/small BrivatraMsg from PD-C.
                objPDTestResultUFP = new PDTestResult(testObj.DisplayName + "_UFP", (int)ETEST_PORT_CURRENT_ROLE.TEST_PORT_INIT_SNK);
                // Both child results here are created with the sink initial role.
                objPDTestResultDFP = new PDTestResult(testObj.DisplayName + "_DFP", (int)ETEST_PORT_CURRENT_ROLE.TEST_PORT_INIT_SNK);
                // An empty channel list is passed to both contract calls.
                List<LSADC_Channel> chNum = new List<LSADC_Channel>();

                if (UUTtype != USBPDDeviceType.CABLE)
                {
                    SopSettings = SOP_TYPE.SOP;
                    ControllerConfigEnum eConfigEnum = ControllerConfigEnum.PR_SWAP_SRC_UUT;
                    if (UUTtype == USBPDDeviceType.DRP || UUTtype == USBPDDeviceType.DFP || UUTtype== USBPDDeviceType.DRD)
                        eConfigEnum = ControllerConfigEnum.PR_SWAP_SNK_UUT;
                    status = objTstrComm.SimulatePDContract(eConfigEnum, m_RpValue, null, new Configure_PDC(MsgType.GOODCRC), testObj.DisplayName, false, chNum, 
                        true, iPDCDelay, 10, false, false, true, false, false, true,true);
                    if (status.Status)
                    {
                        // Validation starts after the messages captured during the contract.
                        iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        Config_PHY_TestE21();
                        Validate_TD_PD_PHY_E21_Preamble(objPDTestResultUFP,iPrevInd); 
                        // Repeats the preamble reset that Config_PHY_TestE21 already does, so a
                        // DRP second contract starts from the default preamble.
                        objTester.IsTesterCommEn = true;
                        objTester.Configure_Preamble(true, false, 0, true);
                        testObj.TestResultObject.AddTest(objPDTestResultUFP);
                        //Run Test only if DUT is of DRP device, Otherwise not necessary
                        if (UUTtype == USBPDDeviceType.DRP)
                        {
                            eConfigEnum = ControllerConfigEnum.PR_SWAP_SRC_UUT;
                            status = objTstrComm.SimulatePDContract(eConfigEnum, m_RpValue, null, new Configure_PDC(MsgType.GOODCRC), testObj.DisplayName, false, chNum, false,
                                iPDCDelay, 10, false, false, true, false, false, true, true);
                            if (status.Status)
                            {
                                iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                                Config_PHY_TestE21();
                                Validate_TD_PD_PHY_E21_Preamble(objPDTestResultDFP, iPrevInd);
                            }
                            else
                            {
                                objPDTestResultDFP.UpdateTestResult(status.PDCtestRes);
                                objPDTestResultDFP.UpdateTestDesc(status.GetError(), -1, false);
                            }                              
                            testObj.TestResultObject.AddTest(objPDTestResultDFP);
                        }
                    }
                    else
                    {
                        objPDTestResultUFP.UpdateTestResult(status.PDCtestRes);
                        objPDTestResultUFP.UpdateTestDesc(status.GetError(), -1, false);
                        testObj.TestResultObject.AddTest(objPDTestResultUFP);
                    }
                }
                else
                {
                    objTester.PrepareCableTesterMode(m_dVConn, false, true, true);
                    // The cable path streams the channels in the lsadcChCable field, not a local
                    // list as the E20 test does.
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable, false, false, false);
                    Config_Cable_PreRequisites();
                    status = new ReturnStatus(true); //Speical for cable
                    status.Status = true;

                    SopSettings = SOP_TYPE.SOP_PRIME;
                    Config_PHY_TestE21();
                    // iPrevInd is still 0 here, so the cable validation scans the capture from the
                    // start.
                    Validate_TD_PD_PHY_E21_Preamble(testObj.TestResultObject,iPrevInd);
                }
            }
            catch (Exception exp)
            {
                bValue = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->TD_PD_PHY_E21_Preamble() " + exp,
                    DebLogIdentifier.LOGIDE_andrew);
            }
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return bValue;
        }

        /// <summary>
        /// Builds an empty per-message group and turns communication off. The postcondition then
        /// resets SOP and turns communication back on, so the tester ends in its normal state. It
        /// returns the empty group, or null if building it threw.
        /// </summary>
        public FwMsgGrp Config_PHY_TestE22()    //PhyTestTest_2.2_CC_Transmitter_Eye_Diagram
        {
            FwMsgGrp objFwMsgGrp = null;
            List<uint> PldBuff = null;
            try
            {
                objFwMsgGrp = new FwMsgGrp();
                PldBuff = new List<uint>();
                objFwMsgGrp.cfgType = FwMsgCfgType.PER_MSG_CFG;
                // This is the last step in the try block; the postcondition below undoes it
                // straight away.
                objTester.IsTesterCommEn = false;
            }
            catch (Exception exp)
            {
                objTester.Configure_SOP(true, 0);
                objTester.IsTesterCommEn = true;
                objFwMsgGrp = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->Config_PHY_TestE10() " + exp,
                    DebLogIdentifier.LOGIDE_andrew);
            }
            //Postcondition            
            objTester.Configure_SOP(true, 0);
            objTester.IsTesterCommEn = true;
            return objFwMsgGrp;
        }

        /// <summary>
        /// Sends nothing to the hardware. It records a NONE result and a description pointing to
        /// the separate eye-diagram test, and returns false.
        /// </summary>
        public bool TD_PD_PHY_E22_CC_Transmitter_Eye_Diagram(TestCaseDetails testObj)
        {
            bool bValue = false;
            try
            {
                //This function is only to represent UI results
                testObj.TestResultObject.UpdateTestResult(TestResult.NONE);
                testObj.TestResultObject.UpdateTestDesc("Refer BMC-PHY-TX-EYE for results", -1, false);
            }
            catch (Exception exp)
            {
                bValue = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->TD_PD_PHY_E22_CC_Transmitter_Eye_Diagram() " + exp,
                    DebLogIdentifier.LOGIDE_andrew);
            }
            return bValue;
        }

        /// <summary>
        /// Works the same way as Config_PHY_TestE22: an empty per-message group, communication off,
        /// then SOP reset and communication back on by the postcondition. It returns null only if
        /// building the group threw.
        /// </summary>
        public FwMsgGrp Config_PHY_TestE23()    //PhyTestTest_2.3_CC_Receiver_Interference_Tolerance
        {
            FwMsgGrp objFwMsgGrp = null;
            List<uint> PldBuff = null;
            try
            {
                objFwMsgGrp = new FwMsgGrp();
                PldBuff = new List<uint>();
                objFwMsgGrp.cfgType = FwMsgCfgType.PER_MSG_CFG;
                objTester.IsTesterCommEn = false;
            }
            catch (Exception exp)
            {
                objTester.Configure_SOP(true, 0);
                objTester.IsTesterCommEn = true;
                objFwMsgGrp = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->Config_PHY_TestE10() " + exp,
                    DebLogIdentifier.LOGIDE_andrew);
            }
            //Postcondition            
            objTester.Configure_SOP(true, 0);
            objTester.IsTesterCommEn = true;
            return objFwMsgGrp;
        }

        /// <summary>
        /// Like the E22 test, this only writes a NONE result and a pointer to the receiver
        /// interference test, and returns false.
        /// </summary>
        public bool TD_PD_PHY_E23_CC_Receiver_Interference_Tolerance(TestCaseDetails testObj)
        {
            bool bValue = false;
            try
            {
                //This function is only to represent UI results
                testObj.TestResultObject.UpdateTestResult(TestResult.NONE);
                testObj.TestResultObject.UpdateTestDesc("Refer BMC-PHY-RX-INT-REJ for results", -1, false);
            }
            catch (Exception exp)
            {
                bValue = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->TD_PD_PHY_E23_CC_Receiver_Interference_Tolerance() " + exp,
                    DebLogIdentifier.LOGIDE_andrew);
            }
            return bValue;
        }

        /// <summary>
        /// Collects a new ConfigTestSelection, flagged true, for each selected entry in
        /// ModuleHelper.TestCaseList whose enum is one of the six link-layer tests E1 to E6. List
        /// order is kept and duplicates stay. The out list is created before the try, so on an
        /// exception the caller still gets an empty or partly filled list, never null.
        /// </summary>
        public void Get_Deterministic_LinkLayerTestCaseCount(out List<ConfigTestSelection> bSlctlst)
        {
            bSlctlst = new List<ConfigTestSelection>();
            try
            {
                //Get Link layer TestCases
                List<TestCaseDetails> lstSelect = ModuleHelper.TestCaseList;
                ConfigTestSelection tempTD = null;

                //Store the Link layer tests seprately.
                for (int i = 0; i < lstSelect.Count; i++)
                {
                    // Cleared on every pass so a selected test that is not link-layer is not added
                    // with the previous entry's value.
                    tempTD = null;
                    //Get Link layer Msgs
                    if (lstSelect[i].IsSelected)
                    {
                        if (lstSelect[i].TestCaseEnum == ComplianceTestEnum.TD_PD_LL_E1_GOODCRC_RETX)
                            tempTD = new ConfigTestSelection(ComplianceTestEnum.TD_PD_LL_E1_GOODCRC_RETX, true);

                        if (lstSelect[i].TestCaseEnum == ComplianceTestEnum.TD_PD_LL_E2_RETRANSMISSION_SINK)
                            tempTD = new ConfigTestSelection(ComplianceTestEnum.TD_PD_LL_E2_RETRANSMISSION_SINK, true);

                        if (lstSelect[i].TestCaseEnum == ComplianceTestEnum.TD_PD_LL_E3_SOFTWARE_RESET_SOURCE)
                            tempTD = new ConfigTestSelection(ComplianceTestEnum.TD_PD_LL_E3_SOFTWARE_RESET_SOURCE, true);

                        if (lstSelect[i].TestCaseEnum == ComplianceTestEnum.TD_PD_LL_E4_HARDRESET_USE_SINK)
                            tempTD = new ConfigTestSelection(ComplianceTestEnum.TD_PD_LL_E4_HARDRESET_USE_SINK, true);

                        if (lstSelect[i].TestCaseEnum == ComplianceTestEnum.TD_PD_LL_E5_SOFT_RESET_REQ)
                            tempTD = new ConfigTestSelection(ComplianceTestEnum.TD_PD_LL_E5_SOFT_RESET_REQ, true);

                        if (lstSelect[i].TestCaseEnum == ComplianceTestEnum.TD_PD_LL_E6_PING)
                            tempTD = new ConfigTestSelection(ComplianceTestEnum.TD_PD_LL_E6_PING, true);

                            // Only entries that matched one of the six enums are added.
                            if (tempTD != null)
                            bSlctlst.Add(tempTD);
                    }
                }
            }
            catch (Exception Exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "ComplianceFactoryRev3-> Get_Deterministic_PHYTestcasesCount()" + Exp,
                    DebLogIdentifier.LOGIDE_andrew);
            }
        }

        /// <summary>
        /// The selection list only decides whether anything runs: with zero selected link-layer
        /// tests, nothing reaches the tester. Tests then run in the order of
        /// ModuleHelper.TestCaseList, not enum order. Each one is bracketed by start and end debug
        /// logging and followed by a tester reset and a wait of 3000, or 2000 after E6. The return
        /// value stays false.
        /// </summary>
        public bool ExecuteLinkLayertests()
        {
            bool bValue = false;
            try
            {
                List<ConfigTestSelection> Slctlst = null;
                //Get Deterministic LinkLayer TestCaseCount
                Get_Deterministic_LinkLayerTestCaseCount(out Slctlst);
                if (Slctlst.Count > 0)
                {
                    //Clear tester commands
                   objTester.SetControllerConfiguration(ControllerConfigEnum.RESET_TESTER);
                    for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                    {
                        TestCaseDetails testObj = ModuleHelper.TestCaseList[i];
                        if (testObj.IsSelected)
                        {                           
                            // Separate if statements, not else-if; each entry has one enum, so at
                            // most one block runs per entry.
                            if (testObj.TestCaseEnum == ComplianceTestEnum.TD_PD_LL_E1_GOODCRC_RETX)
                            {
                                objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                TD_PD_LL_E1_GoodCrc_Timing(testObj);
                                objTester.SetControllerConfiguration(ControllerConfigEnum.RESET_TESTER);
                                objTstrComm.WaitFor(3000);
                                objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            
                            if (testObj.TestCaseEnum == ComplianceTestEnum.TD_PD_LL_E2_RETRANSMISSION_SINK)
                            {
                                objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                TD_PD_LL_E2_Retransmission(testObj);
                                //For TCS_PD_LL_E2_RETRANSMISSION_SINK/SOURCE
                                objTester.SetControllerConfiguration(ControllerConfigEnum.RESET_TESTER);
                                objTstrComm.WaitFor(3000);
                                objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }

                            if (testObj.TestCaseEnum == ComplianceTestEnum.TD_PD_LL_E3_SOFTWARE_RESET_SOURCE)
                            {
                                objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                TD_PD_LL_E3_Soft_Reset_Usage(testObj);
                                objTester.SetControllerConfiguration(ControllerConfigEnum.RESET_TESTER);
                                objTstrComm.WaitFor(3000);
                                objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }

                            if (testObj.TestCaseEnum == ComplianceTestEnum.TD_PD_LL_E4_HARDRESET_USE_SINK)
                            {
                                objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                TD_PD_LL_E4_Hard_Reset_Usage(testObj);
                                objTester.SetControllerConfiguration(ControllerConfigEnum.RESET_TESTER);
                                objTstrComm.WaitFor(3000);
                                objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }

                            if (testObj.TestCaseEnum == ComplianceTestEnum.TD_PD_LL_E5_SOFT_RESET_REQ)
                            {
                                objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                TD_PD_LL_E5_Soft_Reset(testObj);
                                objTester.SetControllerConfiguration(ControllerConfigEnum.RESET_TESTER);
                                objTstrComm.WaitFor(3000);
                                objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }

                            if (testObj.TestCaseEnum == ComplianceTestEnum.TD_PD_LL_E6_PING)
                            {
                                objTstrComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                TD_PD_LL_E6_Ping(testObj);
                                objTester.SetControllerConfiguration(ControllerConfigEnum.RESET_TESTER);
                                objTstrComm.WaitFor(2000);
                                objTstrComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                bValue = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->ExecutePhysicallayer_tests() " + exp,
                    DebLogIdentifier.LOGIDE_andrew);
            }
            return bValue;
        }

        /// <summary>
        /// Sends one burst: a forced hard reset entry, then the GoodCRC timing command from
        /// m_databuffer_PDC, then a PD reset entry. iOption 1 sets the GoodCRC delay to 17.00 and
        /// iOption 2 sets it to 418. With any other value, no timing call is made and the entry
        /// gets whatever m_databuffer_PDC already holds. The postcondition resets the timing to
        /// 900.
        /// </summary>
        public void Config_TD_PD_LL_E1(int iOption)
        {
            objTester.IsTesterCommEn = false;
            FwMsgGrp group = new FwMsgGrp();
            group.cfgType = FwMsgCfgType.PER_MSG_CFG;
            try
            {
                // Each non-PD entry carries a tester command plus the 500 passed here.
                group.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.FORCE_HARD_RESET_UUT, 500));
                FwMsgCfg msggoodcrc = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);             

                // 118+16+348 = 482, the transmit delays subtracted below. With iOption 2 the
                // configured delay is 900 - 482 = 418.
                int iPDMsgTxDelays = 118+16+348;

                if (iOption == 1)
                {
                    //goodCRC timing has to be fixed to 17us, BIST will be prioritized and will return a replica for every BIST.
                    objTester.Configure_InterFrameGap_PktDelay_GoodCRC(17.00, true, false, false);
                }
                else if (iOption == 2)
                {
                    //900 should not initiate retransmisison.
                    objTester.Configure_InterFrameGap_PktDelay_GoodCRC(900 - iPDMsgTxDelays, true, false, false);
                }

                // m_databuffer_PDC is read after the optional timing call, so the entry carries
                // the command that call just produced.
                msggoodcrc.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                group.msgList.Add(msggoodcrc);
                group.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.PD_RESET_UUT, 500));

                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(group, FwMsgGroupCategory.BURST_MESSAGES);
                objTester.SetControllerConfiguration(ControllerConfigEnum.BIST_TX_BURST_MESSAGES);
                // Waits for the group's computed total time before checking that the capture count
                // changed.
                objTstrComm.WaitFor(group.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(1, 30, 5);
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->Config_TD_PD_LL_E1() " + exp,
                   DebLogIdentifier.LOGIDE_andrew);
            }
            //Postcondition
            objTester.IsTesterCommEn = true;
            // Runs on every path, resetting the GoodCRC timing to 900 with the first flag false,
            // unlike the true used in the test settings.
            objTester.Configure_InterFrameGap_PktDelay_GoodCRC(900, false, false, false);
        }
    }
}
