/*
 * Builds and runs tester firmware message groups for the link-layer reset checks E3 and E4, drives
 * a soft-reset exchange for E5, and configures a repeated-message group for E6. Each configure
 * method clears objTester.IsTesterCommEn and then builds a FwMsgGrp. After each tester helper call
 * it copies objTester.m_databuffer_PDC into a new FwMsgCfg, so the group is assembled from the
 * bytes those calls leave in that shared buffer. The group is then loaded with ConfigGroupMsgs,
 * started with PDCMSG_SENDNOW, and waited on for its total Tx/Rx time. The test methods first set
 * up a PD contract with SimulatePDContract and record the CC-line log length. They then run the
 * configure step and pass that length to a validator, so the search starts at the first message of
 * this run. For a Factory_DRP device under test, the sequence is repeated with the tester role
 * swapped.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TestCaseHelper;

namespace USB_PDModule
{
    /// <summary>
    /// Deterministic ense E2, E3 E4 and E6
    /// Responsible for validation of Deterministic Test
    /// </summary>
    public partial class DeterministicTestEngine
    {
        /// <summary>
        /// Configure FW for E3
        /// </summary>
        /// <param name="tstrMode"></param>
        public int Config_TD_PD_LL_E3(SelvaDex.ControllerConfigEnum tstrMode)
        {
            // Stays 0 on every path through the method, so callers get 0 back whether the group
            // ran or threw.
            int iSoftResetInd = 0;
            // Cleared while the group is built, so the helper calls below serve only to fill
            // m_databuffer_PDC. It is set back to true just before the group is loaded.
            objTester.IsTesterCommEn = false;
            BeltaRex.FwMsgGrp FwBuffGrp = new BeltaRex.FwMsgGrp();

            try
            {
                // Marks every entry in this group as a message-type configuration for
                // ConfigGroupMsgs.
                FwBuffGrp.cfgType = BeltaRex.FwMsgCfgType.MsgTypeCfg;

                // For timestamp insertion - 1st message                
                BeltaRex.FwMsgCfg TSCfgFwBuffer = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                // Each entry is created before its helper call but takes its bytes only after the
                // call, so the AddRange on the next line copies the buffer the helper has just
                // written. Moving AddRange above the helper call would copy the previous entry's
                // bytes instead.
                objTester.EnableDisable_TimeStampAssertionPacket(true);
                TSCfgFwBuffer.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                TSCfgFwBuffer.RxExpTimer = 1;
                TSCfgFwBuffer.TxTimer = 1;
                FwBuffGrp.msgList.Add(TSCfgFwBuffer);

                // For timestamp insertion - 2nd message
                TSCfgFwBuffer = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                objTester.ConfigureTimestampInsertion(0);  // Time Stamping Should be enabled only for Rx
                TSCfgFwBuffer.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                TSCfgFwBuffer.RxExpTimer = 1;
                TSCfgFwBuffer.TxTimer = 1;
                FwBuffGrp.msgList.Add(TSCfgFwBuffer);

                // To discard GoodCRC response for "SoftReset"
                TSCfgFwBuffer = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                // Builds the entry that stops the tester from answering the device's SOFT_RESET
                // with GoodCRC. The reset sequence that follows is then driven by the missing
                // acknowledgement.
                objTester.DisableGoodCRC_IndivdualPDMessage(SelvaDex.MsgType.SOFT_RESET, false, 0, false, false, true);
                TSCfgFwBuffer.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                FwBuffGrp.msgList.Add(TSCfgFwBuffer);

                // Send 2 GoodCRC control msgs to provide room for analysing signals in scope (or directly to cability poler)
                TSCfgFwBuffer = new BeltaRex.FwMsgCfg(false, true, SelvaDex.SOP_TYPE.SOP, true);
                // Timers of 10 on this entry, against 1 on most others, give the longer gap
                // between the two GoodCRC control entries.
                TSCfgFwBuffer.RxExpTimer = 10;
                TSCfgFwBuffer.TxTimer = 10;
                objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.PDCMSG_CTRLOUT_GoodCRC_TimerExpOut_GROUPGRTOM);
                TSCfgFwBuffer.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                FwBuffGrp.msgList.Add(TSCfgFwBuffer);

                TSCfgFwBuffer = new BeltaRex.FwMsgCfg(false, true, SelvaDex.SOP_TYPE.SOP, true);
                TSCfgFwBuffer.RxExpTimer = 1;
                TSCfgFwBuffer.TxTimer = 1;
                // Must come after the GoodCRC timer-expiry group entry above, because the
                // timer-triggered GoodCRC takes effect on top of that configuration.
                objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.PDCMSG_TIMERTRIGPGOODCRC_DCMIT);   //enable the controller to send GOODCRC request after DCMIT
                TSCfgFwBuffer.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                FwBuffGrp.msgList.Add(TSCfgFwBuffer);


                // Introduce soft reset                 
                TSCfgFwBuffer = new BeltaRex.FwMsgCfg(false, true, SelvaDex.SOP_TYPE.SOP, false);
                TSCfgFwBuffer.RxExpTimer = 1;
                TSCfgFwBuffer.TxTimer = 1;
                // Unlike the other entries, this one gets its header and payload from UpdateHeader
                // rather than from m_databuffer_PDC, so it carries an actual SOFT_RESET message
                // stamped with m_iSpecRev.
                TSCfgFwBuffer.UpdateHeader(SelvaDex.MsgType.SOFT_RESET, m_iSpecRev, 0, false);
                FwBuffGrp.msgList.Add(TSCfgFwBuffer);

                // Issue Other than PD Message-RESET_FIFO_TO_FPGA_CONTROLLER, RESET_PD_CONTROLLER 
                FwBuffGrp.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(SelvaDex.ControllerConfigEnum.RESET_PD_CONTROLLER, 2000));

                // Disable Time Stamping for RX  
                TSCfgFwBuffer = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                // The last entry turns timestamp assertion back off. It runs after the controller
                // reset entry added just above, which is queued with a value of 2000, so
                // timestamps stay on for the whole captured reset sequence.
                objTester.EnableDisable_TimeStampAssertionPacket(false);
                TSCfgFwBuffer.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                TSCfgFwBuffer.RxExpTimer = 1;
                TSCfgFwBuffer.TxTimer = 1;
                FwBuffGrp.msgList.Add(TSCfgFwBuffer);

                // Communication must be re-enabled before ConfigGroupMsgs, which loads the built
                // group into the tester. SENDNOW is then what starts it.
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(FwBuffGrp, BeltaRex.FwMsgGroupCategory.FWMSG_PD3_DETERMINISTIC_E3);
                objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.PDCMSG_SENDNOW);
                // Waits for the sum of the group's Tx/Rx times, so the CC-line log holds the whole
                // exchange before the message-count check and the caller's validation read it.
                objTstrComm.WaitFor(FwBuffGrp.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(1, 30 , 4);    // Retries (30) * Cmd Count - Default(4)                       
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.StdOut, "DeterministicTestEngine->Config_TD_PD_LL_E2() " + e, DebLogIdentifier.Normal);
                return iSoftResetInd;
            }

            // Teardown on the normal path: GoodCRC timer expiry is switched off and the controller
            // is reset after a 500 ms settle. This leaves the tester in a default state for the
            // next contract.
            objTester.IsTesterCommEn = true;
            objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.PDCMSG_CTRLOUT_GOODCRC_TIMER_EXPIRY_DISABLE);
            objTstrComm.WaitFor(500);
            objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.RESET_PD_CONTROLLER);

            return iSoftResetInd;
        }

        /// <summary>
        /// Validate Softreset procedure
        /// </summary>
        public bool TD_PD_LL_E3_Soft_Reset_Usage(TestCaseHelper.TestCaseDetails testObj)
        {
            // Never set to true in this method, so the return value is false on every path. The
            // pass or fail outcome is carried in the PDTestResult objects added to testObj.
            bool blResult = false;

            try
            {
                // The tester takes the UFP role by default and DFP only when the device under test
                // is SNK or EPR_SNK. A Factory_DRP device starts with the tester as UFP and is
                // then run again as DFP below.
                SelvaDex.ControllerConfigEnum m_iPDCMode = SelvaDex.ControllerConfigEnum.PDCMSG_TESTERROLE_UFP;
                int iTP = iPDCDelay;

                if ((UUTtype == SelvaDex.USBPDDeviceType.SNK) || (UUTtype == SelvaDex.USBPDDeviceType.EPR_SNK))
                    m_iPDCMode = SelvaDex.ControllerConfigEnum.PDCMSG_TESTERROLE_DFP;

                // Sets up the contract with a Get_Sink_Cap configuration, passing iPDCDelay, the
                // flag true and 8. The DRP rerun below passes false and 4 instead.
                ReturnStatus RetStatus = objTstrComm.SimulatePDContract(m_iPDCMode, m_RpValue, null, new Configure_PDC(SelvaDex.MsgType.GET_Sink_Cap), testObj.DisplayName, false, null, true, iTP, 8);

                // The log length before the E3 group runs. Validate_E3_Soft_Reset_Usage takes it
                // as the index to search from, so messages from contract setup are skipped.
                int iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                PDTestResult Res_1_testObj = new PDTestResult(testObj.DisplayName + "_DFP", 1);
                PDTestResult Res_2_testObj = new PDTestResult(testObj.DisplayName + "_UFP", 1);

                if (RetStatus.Status)
                {                   
                    // The int result is ignored. Config_TD_PD_LL_E3 also resets the PD controller
                    // at the end of its normal path, before validation reads the log.
                    Config_TD_PD_LL_E3(m_iPDCMode);
                    Validate_E3_Soft_Reset_Usage(ref Res_1_testObj, m_iPDCMode, iPrevInd);

                    testObj.TestResultObject.AddTest(Res_1_testObj);

                    // Swap PD Role
                    if (UUTtype == SelvaDex.USBPDDeviceType.Factory_DRP)
                    {
                        // Re-read because the first run added messages to the log. This value is
                        // replaced again after the new contract, so only the later read matters
                        // for validation.
                        iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        objTester.IsTesterCommEn = true;
                        // Enabling and then immediately disabling GoodCRC timer expiry puts the
                        // tester into a known disabled state before the controller reset and the
                        // new contract.
                        objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.PDCMSG_CTRLOUT_GOODCRC_TIMER_EXPIRY_ENABLE);
                        objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.PDCMSG_CTRLOUT_GOODCRC_TIMER_EXPIRY_DISABLE);

                        // Flips the tester role so the second run exercises the device's other
                        // data role. For example, if the first run used UFP, the second uses DFP.
                        if (m_iPDCMode == SelvaDex.ControllerConfigEnum.PDCMSG_TESTERROLE_DFP)
                            m_iPDCMode = SelvaDex.ControllerConfigEnum.PDCMSG_TESTERROLE_UFP;
                        else
                            m_iPDCMode = SelvaDex.ControllerConfigEnum.PDCMSG_TESTERROLE_DFP;

                        objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.RESET_PD_CONTROLLER);
                        // If the new contract fails, Res_2_testObj takes the contract's result and
                        // error text. The E3 sequence is not run for that role.
                        RetStatus = objTstrComm.SimulatePDContract(m_iPDCMode, m_RpValue, null, new Configure_PDC(SelvaDex.MsgType.GET_Sink_Cap), testObj.DisplayName,false,null,false,4, 8);

                        if (RetStatus.Status)
                        {                            
                            iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                            Config_TD_PD_LL_E3(m_iPDCMode);
                            Validate_E3_Soft_Reset_Usage(ref Res_2_testObj, m_iPDCMode, iPrevInd);
                        }
                        else
                        {
                            Res_2_testObj.UpdateTestResult(RetStatus.PDCtestRes);
                            Res_2_testObj.UpdateTestDesc(RetStatus.GetError());
                        }

                        testObj.TestResultObject.AddTest(Res_2_testObj);
                    }
                }
                else
                {
                    Res_1_testObj.UpdateTestResult(RetStatus.PDCtestRes);
                    Res_1_testObj.UpdateTestDesc(RetStatus.GetError());

                    testObj.TestResultObject.AddTest(Res_1_testObj);
                }

                // Restores GoodCRC timer expiry after the runs. The catch block and the code after
                // it do the same, so expiry is enabled again whichever way the try block ends.
                objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.PDCMSG_CTRLOUT_GOODCRC_TIMER_EXPIRY_ENABLE);
            }
            catch (Exception e)
            {
                blResult = false;
                objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.PDCMSG_CTRLOUT_GOODCRC_TIMER_EXPIRY_ENABLE);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.StdOut, "DeterministicTestEngine->TD_PD_LL_E3_Soft_Reset_Usage() " + e, DebLogIdentifier.Normal);
            }

            objTester.IsTesterCommEn = true;
            objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.PDCMSG_CTRLOUT_GOODCRC_TIMER_EXPIRY_ENABLE);
            // Stops the stream service for this test whether or not an exception was caught, and
            // passes testObj along with the display name.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

            return blResult;
        }

        /// <summary>
        /// Configure FW for E4
        /// </summary>
        /// <param name="iOption"></param>
        /// <param name="tstrMode"></param>
        public bool Config_TD_PD_LL_E4(int iOption, SelvaDex.ControllerConfigEnum tstrMode)
        {
            // Same build-then-send pattern as the E3 configuration: the flag is cleared while
            // entries are built from m_databuffer_PDC and set true before ConfigGroupMsgs.
            objTester.IsTesterCommEn = false;            
            BeltaRex.FwMsgGrp FwBufferGrp = new BeltaRex.FwMsgGrp();

            bool returnStat = false;

            try
            {
                FwBufferGrp.cfgType = BeltaRex.FwMsgCfgType.MsgTypeCfg;
                BeltaRex.FwMsgCfg FwBuffer = null;

                // iOption picks the pre-reset entries: 0 adds timestamping, GoodCRC control and a
                // send limit; 1 adds a GoodCRC message-ID rule and turns control output off; 2
                // adds only GoodCRC control; 3 adds a message-ID rule for ACCEPT. Any other value
                // adds nothing here, so the group holds only the common soft-reset tail.
                if (iOption == 0)  // For Get_Sink_Cap Response
                {
                    // For timestamp insertion - 1st message                
                    FwBuffer = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                    objTester.EnableDisable_TimeStampAssertionPacket(true);
                    FwBuffer.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    FwBuffer.RxExpTimer = 1;
                    FwBuffer.TxTimer = 1;
                    FwBufferGrp.msgList.Add(FwBuffer);

                    // For timestamp insertion - 2nd message
                    FwBuffer = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                    objTester.ConfigureTimestampInsertion(0);  // Time Stamping Should be enabled only for Rx
                    FwBuffer.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    FwBuffer.RxExpTimer = 1;
                    FwBuffer.TxTimer = 1;
                    FwBufferGrp.msgList.Add(FwBuffer);
                    
                    // Disable Get_Sink_Cap response with GoodCRC                
                    FwBuffer = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                    objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.PDCMSG_CTRLOUT_GOODCRC_ENABLE);
                    FwBuffer.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    // Timers of 200 on this entry, against 1 on its neighbours, hold the group at
                    // the GoodCRC control step much longer than at the others.
                    FwBuffer.RxExpTimer = 200;
                    FwBuffer.TxTimer = 200;
                    FwBufferGrp.msgList.Add(FwBuffer);

                    // Disable sink_cap control response  with GoodCRC                
                    FwBuffer = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                    objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.PDCMSG_CTRLOUT_GBD_DISABLE);
                    FwBuffer.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    FwBuffer.RxExpTimer = 1;
                    FwBuffer.TxTimer = 1;
                    FwBufferGrp.msgList.Add(FwBuffer);

                    // Do not send further packet
                    FwBuffer = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                    // Uses a count of 5 for VENDOR_DEFINED unstructured VDM. The teardown after
                    // the try block calls the same method with a count of 0 for GET_Sink_Cap.
                    objTester.CfgCnt_Not_To_Send_Packet(5, SelvaDex.MsgType.VENDOR_DEFINED, SelvaDex.VDM_CMD.UnStructured_VDM, true);
                    FwBuffer.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    FwBuffer.RxExpTimer = 1;
                    FwBuffer.TxTimer = 1;
                    FwBufferGrp.msgList.Add(FwBuffer);
                }
                else if (iOption == 1)  // For GoodCRC Response
                {                                  
                    // Disable GoodCRC response-TxMsg only
                    FwBuffer = new BeltaRex.FwMsgCfg(false, true, SelvaDex.SOP_TYPE.SOP, true);
                    // The tester call names 5 as the message count that the GoodCRC rule applies
                    // to. The entry has no timers set, unlike the option 0 entries.
                    objTester.Configure_GoodCRC_msgID(false, 5); //GoodCRC response control only for 5th count message                        
                    FwBuffer.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    FwBufferGrp.msgList.Add(FwBuffer);

                    // Allow further packet transaction to happen
                    FwBuffer = new BeltaRex.FwMsgCfg(false, true, SelvaDex.SOP_TYPE.SOP, true);
                    objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.PDCMSG_CTRLOUT_DISABLE);
                    FwBuffer.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    FwBufferGrp.msgList.Add(FwBuffer);
                }
                else if (iOption == 2)  // For E4-Get_Sink_Cap Option
                {                                    
                    // Disable Get_Sink_Cap response with GoodCRC                
                    FwBuffer = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                    objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.PDCMSG_CTRLOUT_GOODCRC_ENABLE);
                    FwBuffer.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    FwBufferGrp.msgList.Add(FwBuffer);
                }
                else if (iOption == 3)  // For Get_sink_cap(Even after GoodCRC - Type C1.2 limitation)
                {
                    // Disable GoodCRC response-TxMsg only
                    FwBuffer = new BeltaRex.FwMsgCfg(false, true, SelvaDex.SOP_TYPE.SOP, true);
                    // Applies the rule to ACCEPT at count 6 as a PD data message. Only one entry
                    // is added for this option before the common tail.
                    objTester.Configure_MsgID(false, SelvaDex.MsgType.ACCEPT,6, BeltaRex.Type_of_Msg.PD_Data_Msg,false); //GoodCRC response control only for 6th count message                        
                    FwBuffer.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    FwBufferGrp.msgList.Add(FwBuffer);
                }

                // Introduce soft reset
                BeltaRex.FwMsgCfg SoftResetFwBuffer = new BeltaRex.FwMsgCfg(false, true, SelvaDex.SOP_TYPE.SOP, false);
                // The common tail starts here and is appended whatever iOption was: a SOFT_RESET
                // message, a PD controller reset queued with 2000, then timestamp assertion off.
                SoftResetFwBuffer.UpdateHeader(SelvaDex.MsgType.SOFT_RESET, m_iSpecRev);
                SoftResetFwBuffer.TxTimer = 1;
                SoftResetFwBuffer.RxExpTimer = 1;
                FwBufferGrp.msgList.Add(SoftResetFwBuffer);

                // Issue Other than PD Message-RESET_FIFO_TO_FPGA_CONTROLLER, RESET_PD_CONTROLLER 
                FwBufferGrp.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(SelvaDex.ControllerConfigEnum.RESET_PD_CONTROLLER, 2000));
                
                // Disable Time Stamping for RX  
                FwBuffer = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                objTester.EnableDisable_TimeStampAssertionPacket(false);
                FwBuffer.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                // This final entry has no timers set, unlike the matching entry at the end of the
                // E3 group.
                FwBufferGrp.msgList.Add(FwBuffer);
                
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(FwBufferGrp, BeltaRex.FwMsgGroupCategory.FWMSG_PD3_DETERMINISTIC_E3);
                objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.PDCMSG_SENDNOW);                
                objTstrComm.WaitFor(FwBufferGrp.GetTotalTime_TxRx());
                // Passes 6 as the last argument where the E3 configuration passes 4. The first two
                // arguments, 1 and 30, are the same as in E3.
                objTstrComm.VerifyChangeInMsgCount(1, 30,6);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.StdOut, "DeterministicTestEngine->Config_TD_PD_LL_E4() " + e, DebLogIdentifier.Normal);
            }

            // Runs on both the normal and the exception path, so GoodCRC timer expiry, GoodCRC
            // control and the send-limit count are always put back after the group.
            objTester.IsTesterCommEn = true;
            objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.PDCMSG_CTRLOUT_GOODCRC_TIMER_EXPIRY_DISABLE);
            objTstrComm.WaitFor(500);
            objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.PDCMSG_CTRLOUT_GOODCRC_DISABLE);
            objTester.CfgCnt_Not_To_Send_Packet(0, SelvaDex.MsgType.GET_Sink_Cap, SelvaDex.VDM_CMD.UnStructured_VDM, true);

            // Starts false and is never changed, so the method returns false on every path.
            return returnStat;
        }

        /// <summary>
        /// E4 HardReset Usage
        /// </summary>
        /// <param name="testObj"></param>
        public bool TD_PD_LL_E4_Hard_Reset_Usage(TestCaseHelper.TestCaseDetails testObj)
        {
            // Never set to true, so the method returns false. Results are reported through
            // Res_1_testObj and Res_2_testObj.
            bool blResult = false;            

            try
            {
                // The second result is constructed with 2 where the first uses 1. These names feed
                // the report entries added below.
                PDTestResult Res_1_testObj = new PDTestResult(testObj.DisplayName + "_UFP",1);
                PDTestResult Res_2_testObj = new PDTestResult(testObj.DisplayName + "_DFP",2);

                SelvaDex.ControllerConfigEnum m_iPDCMode = SelvaDex.ControllerConfigEnum.PDCMSG_TESTERROLE_UFP;
                
                // Unlike E3 and E5, Factory_DRP is included here, so a DRP device starts with the
                // tester as DFP and is rerun as UFP.
                if ((UUTtype == SelvaDex.USBPDDeviceType.SNK) || (UUTtype == SelvaDex.USBPDDeviceType.EPR_SNK)
                        || (UUTtype == SelvaDex.USBPDDeviceType.Factory_DRP))
                    m_iPDCMode = SelvaDex.ControllerConfigEnum.PDCMSG_TESTERROLE_DFP;

                int iTP = iPDCDelay;
                // Only VBUS is listed. This list is passed to both SimulatePDContract calls in
                // this method.
                List<LSADC_Channel> CCLineList = new List<LSADC_Channel>();
                CCLineList.Add(LSADC_Channel.VBUS);
                
                ReturnStatus RetStatus = objTstrComm.SimulatePDContract(m_iPDCMode, m_RpValue, null, new Configure_PDC(SelvaDex.MsgType.GET_Sink_Cap), testObj.DisplayName, false, CCLineList, true, iTP, 10);
                
                if (RetStatus.Status)
                {
                    // Read once and reused as the search list for every Validate_LL_E4 call. The
                    // start index is taken from the log count on the next line.
                    List<SelvaDex.PDMessage> CClogs = objTstrComm.m_StrmSrv.GetCCLineMsg;
                    int iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    // With loopCnt at 1, only i = 0 runs, so Config_TD_PD_LL_E4 is called with
                    // iOption 0, the Get_Sink_Cap response variant. Raising it would walk the
                    // other options in order.
                    int loopCnt = 1;

                    for (int i = 0; i < loopCnt; i++)
                    {
                        Config_TD_PD_LL_E4(i, m_iPDCMode);
                        // Validate_LL_E4 returns the index just after the last message it matched.
                        // That value becomes the start index for the next loop pass, so passes do
                        // not re-match the same messages.
                        iPrevInd = Validate_LL_E4(ref Res_1_testObj, CClogs, iPrevInd);
                    }

                    // Swap PD Role
                    if (UUTtype == SelvaDex.USBPDDeviceType.Factory_DRP)
                    {
                        if (m_iPDCMode == SelvaDex.ControllerConfigEnum.PDCMSG_TESTERROLE_DFP)
                            m_iPDCMode = SelvaDex.ControllerConfigEnum.PDCMSG_TESTERROLE_UFP;
                        else
                            m_iPDCMode = SelvaDex.ControllerConfigEnum.PDCMSG_TESTERROLE_DFP;

                        RetStatus = objTstrComm.SimulatePDContract(m_iPDCMode, m_RpValue, null, new Configure_PDC(SelvaDex.MsgType.GET_Sink_Cap), testObj.DisplayName, false, CCLineList, false, iTP,10);

                        if (RetStatus.Status)
                        {
                            for (int i = 0; i < loopCnt; i++)
                            {
                                // For the swapped role the start index is reset to the current log
                                // length, after the new contract, so the second run's validation
                                // ignores everything before it.
                                iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                                Config_TD_PD_LL_E4(i, m_iPDCMode);
                                iPrevInd = Validate_LL_E4(ref Res_2_testObj, CClogs, iPrevInd);
                            }
                        }
                        else
                        {
                            Res_2_testObj.UpdateTestResult(RetStatus.PDCtestRes);
                            Res_2_testObj.UpdateTestDesc(RetStatus.GetError());
                        }

                        // On a DRP device this adds the second role's result before the first.
                        // Res_1_testObj is added after this block on every path that reaches it.
                        testObj.TestResultObject.AddTest(Res_2_testObj);
                    }
                }
                else
                {
                    Res_1_testObj.UpdateTestResult(RetStatus.PDCtestRes);
                    Res_1_testObj.UpdateTestDesc(RetStatus.GetError());
                }

                testObj.TestResultObject.AddTest(Res_1_testObj);
            }
            catch (Exception e)
            {
                blResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.StdOut, "DeterministicTestEngine->TD_PD_LL_E4_Hard_Reset_Usage() " + e, DebLogIdentifier.Normal);
            }

            objTester.IsTesterCommEn = true;
            // Passes 0 and three false flags, which per the inline note loads the default values
            // back after the run.
            objTester.Configure_InterFrameGap_PktDelay_GoodCRC(0,false,false,false); //Restore loaded default values
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

            return blResult;
        }

        /// <summary>
        /// Validation of SoftReset failure for group_msg_1 - no response to Get_Sink_Cap Msg
        /// </summary>
        /// <param name="testObj"></param>
        private int Validate_LL_E4(ref PDTestResult testObj, List<SelvaDex.PDMessage> msgList, int iPrevInd)
        {
            // Walks the log from iPrevInd in a fixed order. First it finds a SOFT_RESET and the
            // message that answers it. If that answer is CAPABILITIES or GET_SINK_CAP, it counts
            // four copies of it. Then it counts four Soft_Reset messages and finally looks for a
            // HARD_RESET. Each stage runs only if the one before reached its expected count.
            SelvaDex.PDMessage ResponseMsg = null;
            ValidateMsgSeq validMsgSeq = null;
            SelvaDex.MsgType responseType = SelvaDex.MsgType.SOFT_RESET;
            // The expected count is this plus one, so each counting stage looks for 4 messages.
            // Each stage makes 4 search passes and starts each pass after the last match.
            int iExpRetryCount = 3;

            validMsgSeq = new ValidateMsgSeq(responseType, true, 0, SelvaDex.SOP_TYPE.SOP, 0, SelvaDex.MsgTypeSec.NotApplicable);
            // The start message is searched for from iPrevInd, the log length recorded before the
            // group ran. If it is missing, the result is TestAbort rather than TestFailure.
            ResponseMsg = objHelperclass.GetPDMsgFromList(msgList, validMsgSeq, iPrevInd, false);
            int iRetryCount = 0;

            if (ResponseMsg != null)
            {
                testObj.MapPacketDetails(ResponseMsg, testObj);
                iPrevInd = ResponseMsg.MsgInd + 1;
                int iGoodCrcIndex = 0;

                // Searches from the message after the SOFT_RESET. If nothing is found, iRetryCount
                // stays 0 and the method goes on to the retry-count failure below.
                ResponseMsg = objHelperclass.GetPDMsgResponseFromList(msgList, ResponseMsg.MsgInd + 1, validMsgSeq, out iGoodCrcIndex);

                if (ResponseMsg != null)
                {
                    testObj.MapPacketDetails(ResponseMsg, testObj);

                    SelvaDex.MsgType iResMsgType = ResponseMsg.msgType;
                    if ((iResMsgType == SelvaDex.MsgType.CAPABILITIES) || (iResMsgType == SelvaDex.MsgType.GET_SINK_CAP))
                    {
                        // The search restarts just after the SOFT_RESET, so the first pass can
                        // match the same response found above. A pass that finds nothing leaves
                        // iPrevInd unchanged, so the next pass searches from the same place.
                        for (int i = 0; i < iExpRetryCount + 1; i++)
                        {
                            validMsgSeq = new ValidateMsgSeq(iResMsgType, false, 0, SelvaDex.SOP_TYPE.SOP, 0, SelvaDex.MsgTypeSec.NotApplicable);
                            ResponseMsg = objHelperclass.GetPDMsgFromList(msgList, validMsgSeq, iPrevInd);

                            if (ResponseMsg != null)
                            {                                
                                testObj.MapPacketDetails(ResponseMsg, testObj);
                                iRetryCount++;
                                iPrevInd = ResponseMsg.MsgInd + 1;
                            }
                        }
                    }                    
                    else
                    {
                        // After this failure iRetryCount is still 0. The retry-count check below
                        // therefore also records its failure description.
                        testObj.UpdateTestResult(AppFrameWork.TestResult.TestFailure);
                        testObj.UpdateTestDesc(string.Format("DUT responded with {0} for Get_Sink_Cap",iResMsgType.DeclaredName()));
                    }
                }

                // Ends with expected retry count
                if (iRetryCount == iExpRetryCount + 1)
                {
                    iRetryCount = 0;
                    iPrevInd = ResponseMsg.MsgInd + 1;

                    // Count shouldn't more than 3 for no response Get_Sink_Cap
                    for (int i = 0; i < iExpRetryCount + 1; i++)
                    {
                        // Counts Soft_Reset messages after the fourth repeated message, using the
                        // same four-pass method as the count above.
                        validMsgSeq = new ValidateMsgSeq(SelvaDex.MsgType.Soft_Reset, false, 0, SelvaDex.SOP_TYPE.SOP, 0, SelvaDex.MsgTypeSec.NotApplicable);
                        ResponseMsg = objHelperclass.GetPDMsgFromList(msgList, validMsgSeq, iPrevInd);

                        if (ResponseMsg != null)
                        {                            
                            testObj.MapPacketDetails(ResponseMsg, testObj);
                            iRetryCount++;
                            iPrevInd = ResponseMsg.MsgInd + 1;
                        }
                    }

                    // After 4th packet. Hard Reset indication should come
                    if (iRetryCount == iExpRetryCount + 1)
                    {
                        iPrevInd = ResponseMsg.MsgInd + 1;
                        validMsgSeq = new ValidateMsgSeq(SelvaDex.MsgType.HARD_RESET, false, 0, SelvaDex.SOP_TYPE.SOP, 0, SelvaDex.MsgTypeSec.NotApplicable);
                        ResponseMsg = objHelperclass.GetPDMsgFromList(msgList, validMsgSeq, iPrevInd);

                        if (ResponseMsg != null)
                        {
                            testObj.MapPacketDetails(ResponseMsg, testObj);
                            testObj.UpdateTestResult(AppFrameWork.TestResult.TestPass);
                        }
                        else
                        {
                            testObj.UpdateTestDesc("No HardReset");
                            testObj.UpdateTestResult(AppFrameWork.TestResult.TestFailure);
                        }
                    }
                    else
                    {
                        testObj.UpdateTestDesc("Dut failed to send SoftReset after retry of Sink_Cap message");
                        testObj.UpdateTestResult(AppFrameWork.TestResult.TestFailure);
                    }
                }
                else
                {
                    testObj.UpdateTestDesc("Retry count is less than " + (iExpRetryCount + 1));
                    testObj.UpdateTestResult(AppFrameWork.TestResult.TestFailure);
                }
            }
            else
            {
                testObj.UpdateTestDesc("Tester failed to initiate Capabilities message");
                testObj.UpdateTestResult(AppFrameWork.TestResult.TestAbort);
            }

            // Returns the index after the last matched message, or the caller's iPrevInd if the
            // first SOFT_RESET search found nothing. Callers pass it back as the start of their
            // next validation.
            return iPrevInd;
        }

        /// <summary>
        /// E5 Soft Reset
        /// </summary>
        /// <param name="testObj"></param>
        public bool TD_PD_LL_E5_Soft_Reset(TestCaseHelper.TestCaseDetails testObj)
        {
            // Never set to true, so the method returns false. Pass or fail is recorded in the
            // PDTestResult objects.
            bool blResult = false;

            try
            {
                PDTestResult Res_1_testObj = new PDTestResult(testObj.DisplayName + "_UFP",1);
                PDTestResult Res_2_testObj = new PDTestResult(testObj.DisplayName + "_DFP", 2);

                SelvaDex.ControllerConfigEnum m_iPDCMode = SelvaDex.ControllerConfigEnum.PDCMSG_TESTERROLE_UFP;

                if ((UUTtype == SelvaDex.USBPDDeviceType.SNK) || (UUTtype == SelvaDex.USBPDDeviceType.EPR_SNK))
                    m_iPDCMode = SelvaDex.ControllerConfigEnum.PDCMSG_TESTERROLE_DFP;

                int iTP = iPDCDelay;
                // An empty channel list, unlike E4, which lists VBUS.
                List<LSADC_Channel> CCLineList = new List<LSADC_Channel>();
                ReturnStatus RetStatus = objTstrComm.SimulatePDContract(m_iPDCMode, m_RpValue, null, new Configure_PDC(SelvaDex.MsgType.GET_Sink_Cap), testObj.DisplayName, false, CCLineList, true, iTP, 10);
                
                if (RetStatus.Status)
                {
                    // The E5 check has no firmware group. Validate_LL_5_Soft_Reset sends the
                    // Soft_Reset itself, and searching from this count skips the contract setup
                    // messages.
                    int iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    int iGoodCRCInd = 0;
                    // The returned index is discarded, and iGoodCRCInd stays 0 because it is
                    // passed by value.
                    Validate_LL_5_Soft_Reset(Res_1_testObj, iPrevInd, iGoodCRCInd);
                    testObj.TestResultObject.AddTest(Res_1_testObj);

                    // Swap PD Role
                    if (UUTtype == SelvaDex.USBPDDeviceType.Factory_DRP)
                    {
                        if (m_iPDCMode == SelvaDex.ControllerConfigEnum.PDCMSG_TESTERROLE_DFP)
                            m_iPDCMode = SelvaDex.ControllerConfigEnum.PDCMSG_TESTERROLE_UFP;
                        else
                            m_iPDCMode = SelvaDex.ControllerConfigEnum.PDCMSG_TESTERROLE_DFP;

                        RetStatus = objTstrComm.SimulatePDContract(m_iPDCMode, m_RpValue, null, new Configure_PDC(SelvaDex.MsgType.GET_Sink_Cap), testObj.DisplayName, false, CCLineList, false, iTP, 10);

                        // Read after the second contract and before the Soft_Reset is sent, so
                        // only the swapped-role exchange is searched.
                        iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        if (RetStatus.Status)
                            Validate_LL_5_Soft_Reset(Res_2_testObj, iPrevInd, iGoodCRCInd);
                        else
                        {
                            Res_2_testObj.UpdateTestResult(RetStatus.PDCtestRes);
                            Res_2_testObj.UpdateTestDesc(RetStatus.GetError());
                        }

                        testObj.TestResultObject.AddTest(Res_2_testObj);
                    }
                }
                else
                {
                    Res_1_testObj.UpdateTestResult(RetStatus.PDCtestRes);
                    Res_1_testObj.UpdateTestDesc(RetStatus.GetError());
                    testObj.TestResultObject.AddTest(Res_1_testObj);
                }
            }
            catch (Exception e)
            {
                blResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.StdOut, "DeterministicTestEngine->TD_PD_LL_E5_Soft_Reset() " + e, DebLogIdentifier.Normal);
            }

            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

            return blResult;
        }

        /// <summary>
        /// Send and Validate LL_5_Softreset Packet
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="iPrevInd"></param>
        /// <param name="iGoodCRCInd"></param>
        /// <returns></returns>
        private int Validate_LL_5_Soft_Reset(PDTestResult testObj, int iPrevInd, int iGoodCRCInd)
        {
            try
            {
                // Sends a single Soft_Reset directly, not through a message group. The fixed 5000
                // ms wait is the only thing that makes sure the reply has reached the log before
                // the search.
                objTester.SendCommand(new NorveVo.PDCommandParameter(SelvaDex.MsgType.Soft_Reset, SelvaDex.SOP_TYPE.SOP));
                objTstrComm.WaitFor(5000);

                ValidateMsgSeq validMsgSeq = new ValidateMsgSeq(SelvaDex.MsgType.Soft_Reset, true, 0, SelvaDex.SOP_TYPE.SOP, 0, SelvaDex.MsgTypeSec.NotApplicable);
                // Finding the tester's own Soft_Reset in the log shows it went out. If it is
                // absent, the result is TestAbort rather than a device failure.
                SelvaDex.PDMessage ResponseMsg = objHelperclass.GetPDMsgFromList(objTstrComm.m_StrmSrv.GetCCLineMsg, validMsgSeq, iPrevInd, false);

                if (ResponseMsg != null)
                {
                    testObj.MapPacketDetails(ResponseMsg, testObj);
                    // The message found after the Soft_Reset is judged by its type: ACCEPT passes,
                    // and any other type fails with that type named. iGoodCRCInd is filled through
                    // the out parameter.
                    SelvaDex.PDMessage GoodCrcMsg = objHelperclass.GetPDMsgResponseFromList(objTstrComm.m_StrmSrv.GetCCLineMsg, ResponseMsg.MsgInd + 1, validMsgSeq, out iGoodCRCInd);

                    if (GoodCrcMsg != null)
                    {
                        testObj.MapPacketDetails(GoodCrcMsg, testObj);

                        if (GoodCrcMsg.msgType == SelvaDex.MsgType.ACCEPT)
                            testObj.UpdateTestResult(AppFrameWork.TestResult.TestPass);
                        else
                        {
                            testObj.UpdateTestResult(AppFrameWork.TestResult.TestFailure);
                            testObj.UpdateTestDesc("DUT sent " + GoodCrcMsg.msgType.DeclaredName() + " for SoftReset");
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(AppFrameWork.TestResult.TestFailure);
                        testObj.UpdateTestDesc("DUT failed to respond for SoftReset");
                    }
                }
                else
                {
                    testObj.UpdateTestResult(AppFrameWork.TestResult.TestAbort);
                    testObj.UpdateTestDesc("Tester failed to send Softreset");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.StdOut, "DeterministicTestEngine->Validate_LL_5_Soft_Reset() " + e, DebLogIdentifier.Normal);
            }

            // Returns the index set by GetPDMsgResponseFromList if that search ran. Otherwise it
            // returns the value passed in by the caller.
            return iGoodCRCInd;
        }

        /// <summary>
        /// E6 Ping Support
        /// Send 250 GET_Sink_CAP Packets and check for loss of packets (There should be no packet failure at any rate up to 100per sec)
        /// </summary>
        private void Config_TD_PD_LL_E6()
        {
            // Cleared while the group is built, so the SOURCE_Capabilities command only fills
            // m_databuffer_PDC for the entry. It is set back to true before ConfigGroupMsgs.
            objTester.IsTesterCommEn = false;
            try
            {
                BeltaRex.FwMsgGrp FwBuffGrp = new BeltaRex.FwMsgGrp();

                // One FwMsgCfg is created and the same object is added LSADC_FPGA_SUB_SAMPLE
                // times, so every list slot refers to that one entry with TxTimer 3.
                BeltaRex.FwMsgCfg FwBuffer = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                objTester.SendCommand(new NorveVo.PDCommandParameter(SelvaDex.MsgType.SOURCE_Capabilities, SelvaDex.SOP_TYPE.SOP));
                FwBuffer.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                FwBuffer.TxTimer = 3;
                for (int i = 0; i < LSADC_FPGA_SUB_SAMPLE; i++)
                {
                    FwBuffGrp.msgList.Add(FwBuffer);
                }

                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(FwBuffGrp, BeltaRex.FwMsgGroupCategory.FWMSG_PD3_DETERMINISTIC_E3);
                objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.PDCMSG_SENDNOW);
                objTstrComm.WaitFor(FwBuffGrp.GetTotalTime_TxRx());
                // Arguments 1, 250 and 2 go to the same count check used after the E3 and E4
                // groups. It runs after the wait for the group's total Tx/Rx time.
                objTstrComm.VerifyChangeInMsgCount(1, 250, 2);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.StdOut, "DeterministicTestEngine->TD_PD_LL_E6_Ping() " + e, DebLogIdentifier.Normal);
            }

            // Set again after the try/catch, so communication is re-enabled even if building or
            // sending the group threw before the set inside the try block.
            objTester.IsTesterCommEn = true;
        }
    }
}
