/*
 * Runs the QC4 TID-10 adapter collapse check against a source. Validate first arms VBUS-drop
 * interrupt handling and firmware e-load indexing, then negotiates a PD contract on CC1 and checks
 * that the DUT accepts a tester DR_Swap. For each APDO in the captured Source_Capabilities it
 * sends PR_SWAP, lets QC_PPS_Helper sweep the e-load upward, applies zero load, and walks the
 * recorded e-load assertion packets while averaging ADC VBUS voltage and current after each one.
 * These measurements feed an Over Current Check and a Vbus Recovery Test, which are attached to
 * one parent result per APDO. Configure does no setup, and Validate clears both tester flags after
 * its try/catch before returning the shared TestResultObject.
 */
using TestCaseHelper;
using USB_PDModule;
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using NorveVo;
using System;
using System.ComponentModel;

namespace USB_PDModule.QCTestCases
{
    //QC4 Adapter collapse Test
    /// <summary>
    /// [Class is used for Applying Adapter collapse in the specifided sequence of QC standard T-10]
    /// </summary>
    class QC4_TID_10_Adaptor_Collapse_behavior_test_Bck : TestCase
    {
        /// <summary>
        /// E-load index passed to ConfigEload when the zero load is applied.
        /// </summary>
        int iEloadInd = 1;    
        Rev3Helper objHelper = null;
        /// <summary>
        /// The empty list built in the constructor is replaced in Validate by the PDO list parsed
        /// from the captured Source_Capabilities.
        /// </summary>
        List<PsTestSelection> PDOList = null;
        QC_PPS_Helper PpsHelper = null;
        QC4_0_Factory ObjQC4 = null;
        /// <summary>
        /// Separate controller instance from ObjCommonConfi.objTester; it is used only to stop the
        /// constant-current load before the zero-load step.
        /// </summary>
        PD_Controller objtester = null;
        /// <summary>
        /// [Called when an instance of Test is initialized, Associate helper objects]
        /// </summary>
        public QC4_TID_10_Adaptor_Collapse_behavior_test_Bck(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi) : base(objTestCaseDetails, objCommonConfi)
        {
            // ObjCommonConfi belongs to the base class, whose constructor runs before this body,
            // so it can be handed to the factory here; the factory's ExceptionHandle records
            // exceptions caught in Configure and Validate.
            ObjQC4 = new QC4_0_Factory(ObjCommonConfi);
            objHelper = new Rev3Helper();            
            PDOList = new List<PsTestSelection>();
            PpsHelper = new QC_PPS_Helper();
            objtester= new PD_Controller();
        }      


        /// <summary>
        /// [This methods does not do any configuration for the current test]
        /// </summary>  
        public override bool Configure()
        {
            bool bRes = false;
            try
            {               
                // No setup is needed, so this returns true; only an exception would reach the
                // catch, which logs through ObjQC4 and returns false.
                bRes = true;
            }
            catch (Exception Ex)
            {
                bRes = false;
                ObjQC4.ExceptionHandle(Ex.Message, ObjTestCaseDetails, MethodCategory.Configure);

            }
            return bRes;
        }

        /// <summary>
        /// [This method is used validate the QC test TID-10: Adapter Collapse Test]       
        /// </summary> 
        /// <returns> Test case results</returns>
        public override PDTestResult Validate()
        {
            bool bRes = false;
            try
            {
                double dAssertionLoadCurrent = 0;
                PDMessage objAssertionMsg = null;
                
                bRes = true;
                // Both tester modes stay on for the whole test and are switched off after the
                // catch block, so they are cleared even when Validate caught an exception.
                ObjCommonConfi.objTester.SptVbusDropInterupt(true);
                ObjCommonConfi.objTester.SetEloadIndexToFwHandel(true);

                //Port ready
                ReturnStatus objRetPortReady = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.CC1,
                                                                                RpValue.Rp1_5A,
                                                                                null,
                                                                                new Configure_PDC(MsgType.SOP_Source_Capabilities),
                                                                                ObjTestCaseDetails.DisplayName,
                                                                                true,
                                                                                new List<LSADC_Channel>() { LSADC_Channel.VBUS_Current, LSADC_Channel.VBUS_Voltage }, true,2,8, true);
                // The PDO list is parsed from the captured CC-line messages even when the contract
                // failed, but it is only used inside the Status branch.
                PDOList = objHelper.GetPDOList_SrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg);
              
                int iValidIndex = -1;
                if (objRetPortReady.Status)
                {
                    //Data role swap Check
                    PDTestResult objPDTestRes = new PDTestResult("DR_Swap Check", "");
                    // The tester starts a DR_Swap, and the 500 ms dynamic read pulls in the
                    // packets so that the capture holds both the DR_Swap and any DUT reply before
                    // they are searched.
                    ObjCommonConfi.objTester.SendCommand(new PDCommandParameter(MsgType.SOP_DR_SWAP, SOP_TYPE.SOP, VDM_CMD.NONE, 0));

                    PpsHelper.Read_All_Packets_Dynamic_Delay(500);

                    ValidateMsgSeq PRswapMsgSeq = new ValidateMsgSeq(MsgType.SOP_DR_SWAP, true);
                    // A missing DR_Swap means the tester never sent it, so the result is
                    // Inconclusive rather than a DUT failure.
                    PDMessage PRswapMsg = ObjCommonConfi.objHelper.Get_PDMessage(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, PRswapMsgSeq, SOP_TYPE.SOP, null, 0);
                    if (PRswapMsg != null)
                    {
                        objPDTestRes.MapPacketDetails(PRswapMsg, null);
                        // The Accept search is tied to PRswapMsg.MsgInd so that the reply is
                        // matched against this particular DR_Swap.
                        ValidateMsgSeq dutResponseMsgSeq = new ValidateMsgSeq(MsgType.SOP_Accept, false, 0, SOP_TYPE.SOP, PRswapMsg.MsgInd);
                        PDMessage dutResponsePkt = ObjCommonConfi.objHelper.Get_PDMessage(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, dutResponseMsgSeq, SOP_TYPE.SOP, null, 0);
                        if (dutResponsePkt != null)
                        {
                            objPDTestRes.MapPacketDetails(dutResponsePkt, null);
                            objPDTestRes.UpdateTestResult(TestResult.Pass);
                            objPDTestRes.UpdateTestDesc("DUT sent Accept message for the DR_Swap message initiated by Tester");
                        }
                        else
                        {
                            objPDTestRes.UpdateTestDesc("DUT failed to send Accept message for the DR_Swap message initiated by Tester");
                            objPDTestRes.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        objPDTestRes.UpdateTestResult(TestResult.Inconclusive);
                        objPDTestRes.UpdateTestDesc("Tester failed to send DR_Swap");
                    }
                    // The DR_Swap sub-result is added before any APDO work, so it is recorded even
                    // if a later step throws.
                    ObjTestCaseDetails.TestResultObject.AddTest(objPDTestRes);
                    if (PDOList.Count > 0)
                    {
                        //started executing the first APDO for verification
                        for (int iCount = 0; iCount < PDOList.Count; iCount++)
                        {
                            // Only APDO entries are exercised and fixed PDOs are skipped; if the
                            // list holds no APDO, no per-APDO result is added at all.
                            if (PDOList[iCount].supplytype == PowerSupplyType.APDO)
                            {
                                iValidIndex++;
                                // The name carries the 1-based position in the full PDO list, not
                                // an APDO count, so an APDO that is the third PDO gives
                                // DisplayName_<APDO name>_3.
                                PDTestResult objParentTest = new PDTestResult(ObjTestCaseDetails.DisplayName + "_" + PDOList[iCount].supplytype.DeclaredName() + "_" + (iCount + 1).ToString(), iCount + 1);
                                PDSecTest Vbus_Range_Test = new PDSecTest("Vbus Range Test", "", TestResult.Pass);
                                PDSecTest Vbus_Recovery_Test = new PDSecTest("Vbus Recovery Test", "Check if DUT recovered after removing load", TestResult.Pass);

                                PDSecTest Over_Current_Check = new PDSecTest("Over Current Check", "", TestResult.Pass);
                                PDSecTest Vbus_LoadIncreament_Check = new PDSecTest("Load Increament Check", "", TestResult.Pass);
                                double dMaxCurrent = PDOList[iCount].Current;
                                double dNVbus = PDOList[iCount].Voltage;
                                // Worked example for Voltage 11.0 and Current 3.0: vbusv_min =
                                // 10.45 and vbusv_max = 12.1 (from -5 % and +10 %), dMaxCurLimit =
                                // 4.0, and dVbusMaxCurSwingThres = 3.0 + 0.3 + 100 = 103.3.
                                double vbusv_min = dNVbus - dNVbus * 0.05;
                                double vbusv_max = dNVbus + dNVbus * 0.1;
                                double dModuleLeakageCurrent = 0.025;// As per spec = 25mA
                                double dMaxCurLimit = dMaxCurrent + 1;
                                double dVbusMaxCurSwingThres = dMaxCurrent + dMaxCurrent * 0.1 + 100;
                                //Send PR_SWAP command                    
                                ObjCommonConfi.objTester.SendCommand(new PDCommandParameter(MsgType.PR_SWAP, SOP_TYPE.SOP, VDM_CMD.NONE, 0));
                                // PR_SWAP is sent and the packets are read before the sweep; its
                                // GoodCRC/Accept/PS_RDY sequence is validated only after the load
                                // has been removed.
                                PpsHelper.Read_All_Packets_Dynamic_Delay(500);
                                int iStartIndex = 0;                                
                                int iNextIndex = 0;
                                // The helper drives the e-load sweep and returns the index of the
                                // e-load assertion packet it ended on, which becomes the starting
                                // point of the packet walk below. It writes Pass or Fail into
                                // Vbus_LoadIncreament_Check.
                                iStartIndex = PpsHelper.ConfigureLoadSweep_FwContol(Vbus_LoadIncreament_Check, PDOList, iCount, dNVbus, dMaxCurrent, dModuleLeakageCurrent, null,4.0, dMaxCurLimit);
                                bool bStatus = false;
                                // A sweep result other than Pass or Fail, such as Inconclusive,
                                // leaves bStatus false, so the collapse verification is skipped
                                // for this APDO.
                                if (Vbus_LoadIncreament_Check.GetTestResult() == TestResult.Pass)
                                {
                                    bStatus = true;
                                }
                                else if (Vbus_LoadIncreament_Check.GetTestResult() == TestResult.Fail)
                                {
                                    bStatus = false;
                                }
                                // The load configured in the packet where the sweep ended becomes
                                // the baseline current passed to GetEloadPacketIndexOnly.
                                objAssertionMsg = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[iStartIndex];
                                dAssertionLoadCurrent = objAssertionMsg.EloadConfiguredLoad;
                                // The 30000 wait comes before the constant-current load is stopped
                                // and the zero load is configured.
                                ObjCommonConfi.WaitFor(30000);
                                //Stop Eload
                                objtester.StopLoadCurrentInCRMode();
                                //Apply zero load to trigger the adapter collapse
                                ObjCommonConfi.objTester.ConfigEload(iEloadInd, 0, true, 0, false, 0, 0, true);

                                // A timestamp marker is added to the assertion list right after
                                // the zero-load configuration, and the wait lets the packets that
                                // follow reach the capture.
                                ObjCommonConfi.objTester.InsertAssertionMessageListTimestamp();
                                ObjCommonConfi.WaitFor(1000);

                                // The first pair checks the GoodCRC followed by the Accept for the
                                // PR_SWAP. Only when that check returns true is the pair reused
                                // for Accept followed by PS_RDY; both record into objParentTest.
                                ValidateMsgSeq PRswapGCRCMsgSeq = new ValidateMsgSeq(MsgType.SOP_GoodCRC, true);
                                ValidateMsgSeq PRswapResponeMsgSeq = new ValidateMsgSeq(MsgType.SOP_Accept, false);


                                //Source turn off time check (tSrcOff_SrcOn)
                                if (objHelper.ValidatePDmsg_VDMmsgSeq(objParentTest, ObjCommonConfi.m_StrmSrv.GetCCLineMsg, PRswapGCRCMsgSeq, PRswapResponeMsgSeq, false, false, false, false))
                                {
                                    PRswapGCRCMsgSeq = new ValidateMsgSeq(MsgType.SOP_Accept, false);
                                    PRswapResponeMsgSeq = new ValidateMsgSeq(MsgType.SOP_PS_RDY, false);
                                    objHelper.ValidatePDmsg_VDMmsgSeq(objParentTest, ObjCommonConfi.m_StrmSrv.GetCCLineMsg, PRswapGCRCMsgSeq, PRswapResponeMsgSeq, false, false, false, false);
                                }

                                bool validateNextMsg = false;
                                double prevPktTime = -1;
                                double vbusv_min_recovery = 0.25;
                                double Adpater_OffPktTime = Math.Round(dMaxCurrent - vbusv_min_recovery, 3);
                                decimal min_Last_Eload_Current = (decimal)Adpater_OffPktTime;
                                double vbusV = 0;
                                vbusV = dNVbus * 0.85;
                                PDMessage missedPkt = null;
                                PDMessage checkpkt = null;
                                PDMessage previousPkt = null;
                                //index of last ELOAD packet updated
                                PpsHelper.verifyIfConfigToCheck_Next_Eload_Executed(iStartIndex, 10);
                                PDMessage qcCheckPkt = null;
                                double adpCol = 0;
                                //Source turn-off time and Adapter Collapse verification
                                if (bStatus)
                                {
                                    // Each pass takes the next e-load packet after iStartIndex,
                                    // averages VBUS after it, and then shifts the references:
                                    // previousPkt is the packet one step back and qcCheckPkt is
                                    // two steps back. The loop ends when a packet's configured
                                    // load is at or below prevPktTime, or when no next packet is
                                    // found.
                                    while (!validateNextMsg)
                                    {
                                        //to handle next check when If is not update , but assertion has been updated
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Print, "Before Config :: Next Packet Index : " + iNextIndex.ToString() + " Assertion Count : " + ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count.ToString());
                                        // The next e-load packet is looked up from the current
                                        // start index and baseline load; a negative index ends the
                                        // loop with the parent result set to Inconclusive.
                                        iNextIndex = PpsHelper.GetEloadPacketIndexOnly(iStartIndex, prevPktTime, dAssertionLoadCurrent);
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Print, "After Config :: Next Packet Index: " + iNextIndex.ToString() + " Assertion Count : " + ObjCommonConfi.m_StrmSrv.GetAssertionMsgs.Count.ToString());
                                        if (iNextIndex < 0)
                                        {
                                            objParentTest.UpdateTestResult(TestResult.Inconclusive);
                                            objParentTest.UpdateTestDesc("Tester did not detect the eload configuration :: Previous Eload Packet" + iStartIndex.ToString() + "Next Eload Packet" + iNextIndex.ToString());
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Print, "Adopter :: Incomplete : Next Eload Packet data is NULL :: previousEloadIndex" + iStartIndex.ToString());
                                            break;
                                        }

                                        objAssertionMsg = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[iNextIndex];
                                        double dNextpktLoadCurrent = objAssertionMsg.EloadConfiguredLoad;
                                        double diff = Math.Abs(dNextpktLoadCurrent - dAssertionLoadCurrent);
                                        double max_lastel_current = dModuleLeakageCurrent + 0.001;
                                        double min_lastel_current = dModuleLeakageCurrent - 0.001;
                                        iValidIndex = iNextIndex;
                                        PDMessage objAssertionMsg_next = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[iValidIndex];

                                        // ADC data up to 0.3 s past the packet start is checked as
                                        // read before the averages below use that window.
                                        FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(objAssertionMsg_next.dStartTime + 0.3);
                                        double endTime, firstPktTime;
                                        double newVbusV, newVbusI, averageVolatge;
                                        //endTIme - used to g et time to query only
                                        averageVolatge = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_Voltage, objAssertionMsg_next.dStartTime, 0.3, out endTime, out firstPktTime, true);
                                        //0.25 sec from start of the packet time
                                        newVbusV = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_Voltage, objAssertionMsg_next.dStartTime, 0.25, true);
                                        // These 0.25 s averages from the packet start are the
                                        // values the per-step current check uses in the else
                                        // branch.
                                        newVbusI = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_Current, objAssertionMsg_next.dStartTime, 0.25, true);

                                        // From the second pass on, prevPktTime is 0.025, so this
                                        // branch is taken at the first packet whose configured
                                        // load is at or below 0.025, such as the zero load applied
                                        // earlier.
                                        if (objAssertionMsg_next.EloadConfiguredLoad <= prevPktTime)
                                        {
                                            //to handle when adpater vbuscurrnet is more than max advertised current /// remaining condition is handled in where next pkt index is < 0
                                            if (qcCheckPkt == null)
                                            {
                                                // qcCheckPkt only becomes non-null at the end of the
                                                // second pass, so reaching this branch on the first
                                                // or second pass gives Inconclusive with no
                                                // over-current or recovery measurement.
                                                objParentTest.UpdateTestResult(TestResult.Inconclusive);
                                                objParentTest.UpdateTestDesc("Tester did not increment the load current beyond maximum supported current");
                                            }
                                            else
                                            {
                                                // Recovery is judged one tErrorRecovey_OCP after the
                                                // stopping packet's start time.
                                                double timeTovsafe0 = objAssertionMsg_next.dStartTime + PDSpecLimits.tErrorRecovey_OCP;
                                                //resuing the variable , cannot create a new one ... actually no need, but not too critical to replace right now                                        
                                                adpCol = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_Voltage, qcCheckPkt.dStartTime + 0.02, 0.25, true);

                                                double tempStartTime = 0;
                                                double tempEndTime = 0;

                                                // A 0.25 s VBUS average from timeTovsafe0 that is
                                                // below vSafe5V_Min fails the Vbus Recovery Test;
                                                // otherwise it passes.
                                                newVbusV = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_Voltage, timeTovsafe0, 0.25, out tempStartTime, out tempEndTime, true);

                                                Vbus_Recovery_Test.MapPacketDetails(timeTovsafe0, Vbus_Recovery_Test);
                                                if (newVbusV  < PDSpecLimits.vSafe5V_Min)
                                                {
                                                    Vbus_Recovery_Test.UpdateTestResult(TestResult.Fail);
                                                    Vbus_Recovery_Test.UpdateTestDesc("Vbus levels after removal of applied load : " + newVbusV.ToString("0.####") + "V at Time:"+ timeTovsafe0.ToString()+", Limit: >"+PDSpecLimits.vSafe5V_Min.ToString()+"] V " );
                                                }
                                                else
                                                {
                                                    Vbus_Recovery_Test.UpdateTestResult(TestResult.Pass);
                                                }
                                                // The limits in this text are vbusv_max scaled by
                                                // 0.9 and 1.1, for example 10.89–13.31 with
                                                // vbusv_max 12.1; they appear only in the debug log.
                                                string description = "Vbus levels after removal of applied load: " + newVbusV.ToString("0.####") + "V Limit :" + (vbusv_max * 0.9).ToString() + " -" + (vbusv_max * 1.1).ToString();
                                                description += "\nEload Time :" + objAssertionMsg_next.dStartTime.ToString() + " Eload Current:" + objAssertionMsg_next.EloadConfiguredLoad.ToString();
                                                description += "\nVbus Current:" + newVbusI.ToString();
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Print, description);
                                                //Validate Vbus reduction time and Vbus current check
                                                newVbusV = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_Voltage, qcCheckPkt.dStartTime, 0.05, out tempEndTime, out tempStartTime, true);

                                                // The over-current window is 0.05 s from the start
                                                // of qcCheckPkt, the packet two steps before the one
                                                // that ended the loop; voltage was averaged over the
                                                // same window just above.
                                                newVbusI = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_Current, qcCheckPkt.dStartTime, 0.05, true);
                                                Over_Current_Check.MapPacketDetails(qcCheckPkt, Over_Current_Check);
                                                description = "Vbus levels before removal of applied load: " + newVbusV.ToString("0.####") + "V Limit :" + (vbusv_max * 0.9).ToString() + " -" + (vbusv_max * 1.1).ToString();
                                                description += "\nEload Time :" + previousPkt.dStartTime.ToString() + " Eload Current:" + previousPkt.EloadConfiguredLoad.ToString();
                                                description += "\nVbus Current:" + newVbusI.ToString();
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Print, description);

                                                double currentTobeValidated = dMaxCurrent - vbusv_min_recovery;

                                                // With dMaxCurrent 3.0: currentLimitInner is 2.4,
                                                // currentLimitOuter is 3.3, current_min is 2.7 and
                                                // current_max is 3.4.
                                                double currentLimitInner = dMaxCurrent * 0.80;
                                                double currentLimitOuter = dMaxCurrent + (dMaxCurrent * 0.1);

                                                //Exactly avg value under playing with the boundaries
                                                double current_min = dMaxCurrent - (dMaxCurrent * 0.1);
                                                double current_max = dMaxCurrent + (dMaxCurrent * 0.1 + 0.1);
                                                double volatage_min = 0;
                                                double volatage_max = 0;
                                                // Below 4.2 V, the code searches for the 4.2 V
                                                // crossing within 1 s of previousPkt and averages
                                                // 0.02 s from that point. An average under
                                                // vSafe0V_Max is reported as VBUS not held at 4.2 V
                                                // for 20 ms. If no crossing tick is found, this
                                                // block sets no result.
                                                if (newVbusV < 4.2)
                                                {
                                                    //if less than 4.2, check the time duration for hold time
                                                    int iHoldTime = 1;
                                                    double endAt = 4.2;// hard limit as 4.2
                                                    double vbusDropTime = 0;
                                                    double avg_newVbusV = 0.02;

                                                    FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(previousPkt.dStartTime + iHoldTime);
                                                    long tVbusAt4_2 = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)LSADC_Channel.VBUS_Voltage, previousPkt.dStartTime, iHoldTime, endAt);
                                                    if (tVbusAt4_2 > 0)
                                                    {
                                                        vbusDropTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tVbusAt4_2);
                                                        // newVbusV is overwritten here, so when a crossing
                                                        // is found, the voltage range check after the
                                                        // current check uses this 0.02 s average instead of
                                                        // the qcCheckPkt average.
                                                        newVbusV = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_Voltage, vbusDropTime, avg_newVbusV, out tempEndTime, out tempStartTime, true);
                                                        if (newVbusV < PDSpecLimits.vSafe0V_Max)
                                                        {
                                                            Over_Current_Check.UpdateTestDesc("DUT did not hold vbus at 4.2V for atleast 20ms before dropping it, at time " + vbusDropTime.ToString());
                                                            Over_Current_Check.UpdateTestResult(TestResult.Fail);
                                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Print, " Values to refer :: previousPkt Index : " + previousPkt.MsgInd.ToString() + " vbusV : " + newVbusV.ToString() + " tVbusAt4_2 : " + tVbusAt4_2.ToString() + " vbusDropTime : " + vbusDropTime.ToString());
                                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Print, "DUT did not hold vbus at 4.2V for atleast 20ms before dropping it, at time " + vbusDropTime.ToString() + " VbusV :" + newVbusV.ToString()+"V");
                                                        }
                                                        else
                                                            Over_Current_Check.UpdateTestResult(TestResult.Pass);
                                                    }
                                                    string co = "Adapter Collapse :: Vbus voltage hold time check from:" + vbusDropTime.ToString() + " to :" + avg_newVbusV.ToString() + " vbusMin :" + volatage_min.ToString() + " vbusMax : " + volatage_max.ToString() + " Avg vbus : " + newVbusV.ToString();
                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Print, co);
                                                }
                                                else
                                                    Over_Current_Check.UpdateTestResult(TestResult.Pass);

                                                // The final voltage window is the APDO band computed
                                                // earlier, for example 10.45–12.1 for an 11.0 APDO.
                                                volatage_min = vbusv_min;
                                                volatage_max = vbusv_max;

                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Print, "VbusI : " + newVbusI.ToString() + ", Current : " + dMaxCurrent.ToString());

                                                // Bands with dMaxCurrent 3.0: below 3.0 is
                                                // Inconclusive, 3.0–3.3 is Pass, above 3.3 up to 3.4
                                                // is Warning, and anything higher is Fail. The
                                                // voltage check after this block then updates the
                                                // same sub-result again.
                                                if (newVbusI < dMaxCurrent)
                                                {
                                                    Over_Current_Check.UpdateTestResult(TestResult.Inconclusive);
                                                    Over_Current_Check.UpdateTestDesc("Invalid VBUS Current detected " + previousPkt.dStartTime.ToString() + "s");
                                                    string re = "QC4: TID10: Tester current - Set current " + objAssertionMsg_next.EloadConfiguredLoad.ToString();
                                                    re += "; Current reading " + newVbusI.ToString();
                                                    re += "; Current Limit " + currentTobeValidated.ToString() + " - " + currentLimitInner.ToString();
                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Print, re);
                                                }
                                                else if (newVbusI >= dMaxCurrent && newVbusI <= currentLimitOuter)
                                                {
                                                    Over_Current_Check.UpdateTestResult(TestResult.Pass);
                                                    Over_Current_Check.UpdateTestDesc("[PASS] : Measured Vbus current is " + Math.Round(newVbusI, 3).ToString() + " A, Expected limit [" + Math.Round(dMaxCurrent, 3).ToString() + " ~ " + Math.Round(currentLimitOuter, 3).ToString() + "]A, and the time " + qcCheckPkt.dStartTime.ToString() + " s");
                                                }
                                                else if (newVbusI > currentLimitOuter && newVbusI <= current_max)
                                                {
                                                    Over_Current_Check.UpdateTestResult(TestResult.Warning);
                                                    Over_Current_Check.UpdateTestDesc("[WARNING] : Measured Vbus current is " + Math.Round(newVbusI, 3).ToString() + " A, Expected limit [" + Math.Round(currentLimitOuter, 3).ToString() + " ~ " + Math.Round(current_max, 3).ToString() + "]A, and the time " + qcCheckPkt.dStartTime.ToString() + " s");
                                                }
                                                else
                                                {
                                                    Over_Current_Check.UpdateTestResult(TestResult.Fail);
                                                    Over_Current_Check.UpdateTestDesc("[FAIL] : DUT allowed to draw more current " + Math.Round(newVbusI, 3).ToString() + " A, Expected limit is [" + Math.Round(dMaxCurrent, 3).ToString() + "~" + Math.Round(current_max, 3).ToString() + "]A, and the time " + qcCheckPkt.dStartTime.ToString() + " s");
                                                }
                                                if (newVbusV >= volatage_min && newVbusV <= volatage_max)
                                                {
                                                    Over_Current_Check.UpdateTestResult(TestResult.Pass);
                                                    Over_Current_Check.UpdateTestDesc("[PASS] : Measured Vbus voltage is " + Math.Round(newVbusV, 3).ToString() + " V, Expected limit is [" + Math.Round(volatage_min, 3).ToString() + "~" + Math.Round(volatage_max, 3).ToString() + "]V ,and the time " + qcCheckPkt.dStartTime.ToString() + " s");
                                                }
                                                else
                                                {
                                                    Over_Current_Check.UpdateTestResult(TestResult.Fail);
                                                    Over_Current_Check.UpdateTestDesc("[FAIL] : Measured Vbus voltage is " + Math.Round(newVbusV, 3).ToString() + " V, Expected limit is [" + Math.Round(volatage_min, 3).ToString() + "~" + Math.Round(volatage_max, 3).ToString() + "]V, and the time " + qcCheckPkt.dStartTime.ToString() + " s");
                                                }
                                            }
                                            // Reaching the stop condition ends the loop whether or
                                            // not qcCheckPkt was available.
                                            validateNextMsg = true;
                                        }
                                        else
                                        {
                                            // For every step before the stop, the 0.25 s current
                                            // average is compared with dVbusMaxCurSwingThres, and
                                            // each comparison updates Over_Current_Check again.
                                            if (newVbusI > dVbusMaxCurSwingThres)
                                            {
                                                Over_Current_Check.UpdateTestResult(TestResult.Fail);
                                                Over_Current_Check.UpdateTestDesc("DUT allowed to draw more current [" + Math.Round(newVbusI, 3).ToString() + " A], than advertised max current at" + objAssertionMsg_next.dStartTime.ToString() + ".");
                                            }
                                            else
                                            {
                                                Over_Current_Check.UpdateTestResult(TestResult.Pass);
                                            }

                                        }
                                        // From here on, any packet whose configured load is at or
                                        // below 0.025 stops the loop.
                                        prevPktTime = 0.025;
                                        previousPkt = objAssertionMsg_next;
                                        checkpkt = objAssertionMsg_next;
                                        // The start index advances to the packet just examined, so
                                        // the next lookup moves forward and the baseline load
                                        // follows it.
                                        iStartIndex = iNextIndex;
                                        objAssertionMsg = ObjCommonConfi.m_StrmSrv.GetAssertionMsgs[iStartIndex];
                                        dAssertionLoadCurrent = objAssertionMsg.EloadConfiguredLoad;
                                        // qcCheckPkt takes the value missedPkt had from the
                                        // previous pass before missedPkt moves to the current
                                        // packet, which keeps it exactly two packets behind.
                                        qcCheckPkt = missedPkt;
                                        missedPkt = objAssertionMsg_next;

                                    }
                                    // Over_Current_Check is attached even when the loop broke on a
                                    // missing packet; in that case it holds whatever the last
                                    // per-step check wrote.
                                    objParentTest.AddSecTest(Over_Current_Check, true);


                                    //These checks only for checking impact on Vbus Recovery , if OCV Failed
                                    //if Test failed then Vbus Recovery will not validate
                                    if (Over_Current_Check.GetTestResult() == TestResult.Pass || Over_Current_Check.GetTestResult() == TestResult.Warning)
                                    { }
                                    else
                                    {
                                        // Any Over Current result other than Pass or Warning
                                        // forces the recovery sub-test to Fail, replacing its own
                                        // measurement.
                                        Vbus_Recovery_Test.UpdateTestResult(TestResult.Fail);
                                        Vbus_Recovery_Test.UpdateTestDesc("Vbus Recovery Check failes due to Over Current Check");
                                    }
                                    objParentTest.AddSecTest(Vbus_Recovery_Test, true);

                                    // One parent result is added per APDO, and only when the load
                                    // sweep passed.
                                    ObjTestCaseDetails.TestResultObject.AddTest(objParentTest);
                                }
                                else if(!bStatus)
                                {   
                                    //if the executed Eload is less than minimum
                                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(Vbus_LoadIncreament_Check.GetTestResult());
                                    // When the sweep did not pass, its result and description go
                                    // straight to the top-level result and no parent result is
                                    // added; the loop still goes on to the next PDO.
                                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc(Vbus_LoadIncreament_Check.TestDesc);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // When the contract fails, its status and error text become the whole test
                    // result, and no DR_Swap or APDO check runs.
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(objRetPortReady.PDCtestRes);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc(objRetPortReady.GetError());
                }
            }
            catch (Exception Ex)
            {
                bRes = false;
                ObjQC4.ExceptionHandle(Ex.Message, ObjTestCaseDetails, MethodCategory.Validate);
            }
            // These run after the catch block, so the tester modes enabled at the start are turned
            // off on both normal and exception paths.
            ObjCommonConfi.objTester.SptVbusDropInterupt(false);
            ObjCommonConfi.objTester.SetEloadIndexToFwHandel(false);
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
