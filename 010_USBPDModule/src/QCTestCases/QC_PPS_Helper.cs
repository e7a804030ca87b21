/*
 * Drives a USB PD tester through PPS and fixed-supply test steps and inspects what the tester
 * captured. Configuration methods program a tester Request and then wait for the capture to
 * settle. They confirm the Request and Accept in the CC-line list and start an electronic-load
 * sweep that runs until current foldback. The index helpers then walk the assertion list to find
 * ELoad entries by position, configured load and spacing, and GetRequestPacketSequence checks a
 * captured Request → Accept → PS_RDY exchange. All methods share the tester communication object's
 * stream-server lists. previousEloadPacketInd and CL_Loop_Count carry state from one call to the
 * next.
 */
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;

namespace USB_PDModule.QCTestCases
{
    internal class QC_PPS_Helper
    {
        /// <summary>
        /// Source of the CC-line lists (port A and port B) and the assertion list that every search
        /// here indexes into. It also supplies WaitFor and the capture start offset used when
        /// reporting protocol indices.
        /// </summary>
        PD_TesterCommCfg m_TstrComm = null;
        Rev3Helper objRev3Helper = null;
        PD_Controller objTester = null;
        /// <summary>
        /// List position of the last ELoad entry in the assertion list. Only
        /// ConfigureLoadSweep_FwContol writes it, and that method returns it. The value survives
        /// between calls, so a call that stops before its scan returns the previous call's
        /// position, or 0 if there has been none.
        /// </summary>
        int previousEloadPacketInd = 0;
        /// <summary>
        /// Loop number passed to each foldback load configuration. It is advanced only when the
        /// caller supplies a LoopCountIndex list. It starts at 1 and, as a byte, wraps from 255 to
        /// 0 on increment.
        /// </summary>
        byte CL_Loop_Count = 1;

        public QC_PPS_Helper()
        {
            // If any step throws, the error is logged and the fields not yet assigned stay null.
            // Later calls then fail inside their own catch blocks, or throw to the caller for
            // methods that have none.
            try
            {
                m_TstrComm = PD_TesterCommCfg.GetTesterCommCfgObject();
                objRev3Helper = new Rev3Helper();
                objTester = new PD_Controller();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_PPS_Helper->QC_PPS_Helper()" + ex);
            }
        }

        /// <summary>
        /// Finds the tester Request for object position PDOInd and then checks that the UUT
        /// answered it with Accept and that a tester PS_RDY followed. The out messages hold
        /// whatever was found, even when the returned status is a failure. Status is true only when
        /// the full exchange is present.
        /// </summary>
        public ReturnStatus GetRequestPacketSequence(int PDOInd, double Crnt, double voltage, out PDMessage Reqmsg, out PDMessage Acceptmsg, out PDMessage PSRdymsg,int iOccurance = 0, int iStartIndex = 0, int iPortNumber =1)
        {
            ReturnStatus objStatus = new ReturnStatus(false);
            Reqmsg = null;
            Acceptmsg = null;
            PSRdymsg = null;
            try
            {
                // Port number 2 selects the port B capture; any other value uses the port A list.
                List<PDMessage> ccLinemsg = m_TstrComm.m_StrmSrv.GetCCLineMsg;
                if (iPortNumber == 2)
                    ccLinemsg = m_TstrComm.m_StrmSrv.GetCCLineMsg_PortB;
                bool bLocalFlag = false;
                int iOccuranceNext = 0;
                for (int i = iStartIndex; i < ccLinemsg.Count; i++)
                {
                    PDMessage pdTMsg = ccLinemsg[i];
                    if (bLocalFlag == false)
                    {
                        if (pdTMsg.msgType == MsgType.Request && pdTMsg.IsTesterMsg == true)
                        {
                            // A Request in the last slot has no following message to inspect, so
                            // the search ends there without a match.
                            if (i + 1 > ccLinemsg.Count - 1)
                            {
                                break;
                            }
                            PDMessage pdTNextMsg = ccLinemsg[i + 1];
                            // When the tester sent back-to-back Requests, only the last one of the
                            // run is examined; the earlier ones are skipped.
                            if (pdTNextMsg.msgType == MsgType.Request && pdTNextMsg.IsTesterMsg == true)
                            {
                                continue;
                            }
                            PDOElement pdoRequestedIndex = null;
                            PDOElement pdoRequestedCurrent = null;
                            PDOElement pdoRequestedVoltage = null;

                            // If the object-position lookup leaves its element null, the DecValue
                            // read below throws and the catch reports an unknown error.
                            UsbPDHelper.TryGetPayloadMsgElement(pdTMsg.PdoList, PDOEnum.PDRDO_ObjectPosition, out pdoRequestedIndex);
                            UsbPDHelper.TryGetPayloadMsgElement(pdTMsg.PdoList, PDOEnum.PDRDO_OperatingCurrent, out pdoRequestedCurrent);
                            UsbPDHelper.TryGetPayloadMsgElement(pdTMsg.PdoList, PDOEnum.PPS_Request_op_Voltage, out pdoRequestedVoltage);
                            if (pdoRequestedIndex.DecValue == PDOInd)
                            {
                                // The occurrence count is advanced for every position match before
                                // the voltage is checked. For example, with iOccurance 2 the first
                                // two Requests for PDOInd are skipped whatever their voltage.
                                if (iOccuranceNext < iOccurance)
                                {
                                    iOccuranceNext++;
                                    continue;
                                }
                                // A voltage of 0 accepts any requested voltage. Otherwise the PPS
                                // operating voltage must lie within 0.020 of the argument, so 5.0
                                // accepts 4.99 but rejects 5.03.
                                if (voltage != 0)
                                {
                                    if (Math.Abs(pdoRequestedVoltage.DecValue - voltage) < 0.020)
                                    {
                                        Reqmsg = pdTMsg;
                                        // MsgInd is overwritten with the position in this list, so
                                        // the response searches and GetProtocolIndReferDesc below
                                        // work in list positions. Once bLocalFlag is set, the rest
                                        // of the loop does nothing.
                                        Reqmsg.MsgInd = i;
                                        bLocalFlag = true;
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    Reqmsg = pdTMsg;
                                    Reqmsg.MsgInd = i;
                                    bLocalFlag = true;
                                }
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
                if (bLocalFlag == true)
                {
                    int iTmp = 0;
                    int iebPSRdyInd = 0;
                    ValidateMsgSeq objsendChkToExpected = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.UsbPdCtrlMsgSopSignalling);
                    ValidateMsgSeq objAcceptChkToExpected = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.UsbPdCtrlMsgSopSignalling);

                    // The Accept search starts at the message after the Request. A negative iTmp
                    // is reported as a missing GoodCRC, even when the returned message is an
                    // Accept.
                    Acceptmsg = objRev3Helper.GetPDMsgResponseFromList(ccLinemsg, Reqmsg.MsgInd + 1, objsendChkToExpected, out iTmp, true, true);
                    if (Acceptmsg != null)
                    {
                        if (Acceptmsg.msgType != MsgType.Accept)
                        {
                            objStatus.Status = false;
                            objStatus.PDCtestRes = TestResult.Aborted;
                            objStatus.UpdateError("Unexpected message(" + Acceptmsg.msgType.DeclaredName() + ") received from UUT instead of ACCEPT.");
                        }
                        else if (iTmp <= -1)
                        {
                            objStatus.PDCtestRes = TestResult.Aborted;
                            objStatus.Status = false;
                            objStatus.UpdateError("UUT failed to respond with GoodCRC message." + GetProtocolIndReferDesc(Acceptmsg.MsgInd));
                        }
                        else
                        {
                            // The PS_RDY search starts after the Accept and passes false where the
                            // Accept search passed true.
                            PSRdymsg = objRev3Helper.GetPDMsgResponseFromList(ccLinemsg, Acceptmsg.MsgInd + 1, objAcceptChkToExpected, out iebPSRdyInd, false, true);

                            if (PSRdymsg != null)
                            {
                                // Only the tester's PS_RDY counts as success. A negative index
                                // means the GoodCRC was missing, and any other message is reported
                                // as unexpected.
                                if (PSRdymsg.msgType == MsgType.Tes_PS_RDY)
                                    objStatus.Status = true;
                                else if (iebPSRdyInd <= -1)
                                {
                                    objStatus.PDCtestRes = TestResult.Unexpected;
                                    objStatus.Status = false;
                                    objStatus.UpdateError("Tester failed to respond with GoodCRC message. Rerun the test!" + GetProtocolIndReferDesc(PSRdymsg.MsgInd));
                                }
                                else
                                {
                                    objStatus.Status = false;
                                    objStatus.PDCtestRes = TestResult.Aborted;
                                    objStatus.UpdateError("Unexpected message(" + PSRdymsg.msgType.DeclaredName() + ") received from UUT instead of PS_RDY." + GetProtocolIndReferDesc(PSRdymsg.ActualGlobalIndex));
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                                                                       "QC_PPS_Helper-> Unexpected message" + PSRdymsg.msgType.DeclaredName() + " received from UUT instead of PS_RDY." + GetProtocolIndReferDesc(PSRdymsg.ActualGlobalIndex));
                                }
                            }
                            else
                            {
                                objStatus.PDCtestRes = TestResult.Aborted;
                                objStatus.Status = false;
                                objStatus.UpdateError("UUT failed to send PSRDY message." + GetProtocolIndReferDesc(Acceptmsg.MsgInd));
                            }
                        }
                    }
                    else
                    {
                        objStatus.PDCtestRes = TestResult.Aborted;
                        objStatus.Status = false;
                        objStatus.UpdateError("UUT failed to respond REQUEST message." + GetProtocolIndReferDesc(Reqmsg.MsgInd));
                    }
                }
                else
                {
                    // No tester Request matched position, occurrence and voltage, so the result is
                    // Unexpected rather than Aborted.
                    objStatus.PDCtestRes = TestResult.Unexpected;
                    objStatus.Status = false;
                    objStatus.UpdateError("Tester message not found. Rerun the test!");
                }
            }

            catch (Exception ex)
            {
                // The catch sets only Status and the error text; PDCtestRes keeps whatever an
                // earlier step assigned.
                objStatus.Status = false;
                objStatus.UpdateError("Unknwon error occured. Verify protocol capture and confirm the failure");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_PPS_Helper-> GetRequestSequenceMsgs()" + ex);
            }
            return objStatus;
        }
        /// <summary>
        /// Turns a list position into the index shown in the protocol capture by adding the capture
        /// start offset. For example, a start of 1200 and position 35 give "Refer protocol index
        /// :1235".
        /// </summary>
        string GetProtocolIndReferDesc(int msgInd)
        {
            return "Refer protocol index :" + (m_TstrComm.ProtCapStartInd + msgInd);
        }
        /// <summary>
        /// Returns the first assertion entry that is an ELoad whose MsgInd (not its list position)
        /// equals eloadPktIndex and whose configured load falls in the window GetValueLimits
        /// derives from setLoadValue with argument 5. Returns null otherwise.
        /// </summary>
        public PDMessage GetEloadPacket(int eloadPktIndex, double setLoadValue)
        {
            PDMessage eLoadAssertMsg = null;
            try
            {
                for (int i = 0; i < m_TstrComm.m_StrmSrv.GetAssertionMsgs.Count; i++)
                {
                    eLoadAssertMsg = m_TstrComm.m_StrmSrv.GetAssertionMsgs[i];
                    if (eLoadAssertMsg.msgType == MsgType.ELoad && eLoadAssertMsg.MsgInd == eloadPktIndex)
                    {
                        double lowValue, highValue;
                        ModuleHelper.GetValueLimits(setLoadValue, 5, out lowValue, out highValue);
                        if (eLoadAssertMsg.EloadConfiguredLoad >= lowValue && eLoadAssertMsg.EloadConfiguredLoad <= highValue)
                            return eLoadAssertMsg;
                    }
                    // Cleared on each miss so that finishing the loop without a match ends with
                    // null.
                    eLoadAssertMsg = null;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_PPS_Helper-> GetEloadPacket()" + ex);
            }
            // Reached only when nothing matched or an exception was caught; a match returns before
            // this point.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_PPS_Helper-> Missing Eload Index :" + eloadPktIndex + " Load :" + setLoadValue + " Time :" + DateTime.Now);
            return null;
        }

        /// <summary>
        /// Polls the tester's configuration status about once a second until execution completes or
        /// iMaxTimeoutInSecs polls have run. It looks for an ELoad after presentPktIndex whose
        /// configured load is higher than the load at presentPktIndex, and returns that entry's
        /// position as soon as one appears. After any poll without such a find, the result is 0.
        /// </summary>
        public int verifyIfConfigToCheck_Next_Eload_Executed(int presentPktIndex, int iMaxTimeoutInSecs = 10)
        {
            int iNextEloadIndex = -1;
            try
            {

                uint dPcktCnt = 0;
                int iretryCount = 0;
                int iloopCnt = 0;
                // presentPktIndex must be a valid assertion-list position; otherwise this read
                // throws and the catch rethrows it.
                PDMessage pdmsg = m_TstrComm.m_StrmSrv.GetAssertionMsgs[presentPktIndex];
                int inextTemp = 0;
                FwConfigStatus objConfigStatus = new FwConfigStatus();
                int startIndex = presentPktIndex + 1;
                while (objConfigStatus.IsExecutionCompleted == false)
                {
                    m_TstrComm.WaitFor(1000);
                    objConfigStatus = objTester.GetConfigureMsgsStatus(true);
                    if ((objConfigStatus.IsExecutionCompleted == false))
                    {
                        if (dPcktCnt == objConfigStatus.ExecutedpckCount)
                        {
                            iretryCount++;
                        }
                        else
                        {
                            iretryCount = 0;
                        }
                        // The scan keeps overwriting inextTemp, so it ends on the last higher-load
                        // ELoad in the list, not the first.
                        for (int i = startIndex; i < m_TstrComm.m_StrmSrv.GetAssertionMsgs.Count; i++)
                        {
                            PDMessage variableObj = m_TstrComm.m_StrmSrv.GetAssertionMsgs[i];

                            if (variableObj.msgType == MsgType.ELoad)
                            {
                                if (variableObj.EloadConfiguredLoad > pdmsg.EloadConfiguredLoad)
                                {
                                    inextTemp = i;

                                }
                            }
                        }
                        // Any recorded position lies past presentPktIndex because the scan starts
                        // one beyond it.
                        if (inextTemp > presentPktIndex)
                        {
                            iNextEloadIndex = inextTemp;
                            break;
                        }
                    }
                    dPcktCnt = (uint)objConfigStatus.ExecutedpckCount;
                    // On a poll where execution has already completed, the scan is skipped, so the
                    // result is whatever inextTemp held: 0 unless an earlier poll found an entry.
                    iNextEloadIndex = inextTemp;
                    iloopCnt++;
                    if (iloopCnt >= iMaxTimeoutInSecs)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The result is set to 0 and the exception is thrown on to the caller, so that
                // value is never returned.
                iNextEloadIndex = 0;
                throw ex;
            }
            return iNextEloadIndex;
        }

        /// <summary>
        /// Walks the assertion list backwards from the entry before PresentIndex. Returns the
        /// nearest ELoad whose configured load is strictly below PresentEloadValue, or -1 if none
        /// is found.
        /// </summary>
        public int GetPreviousEloadPacketIndex(int PresentIndex, double PresentEloadValue)
        {
            int PreviousEloadIndex = -1;
            PDMessage eLoadAssertMsg;
            int tempIndex = PresentIndex - 1;

            try
            {
                // A start position at or past the list end fails the upper bound at once, so the
                // result is -1. A PresentIndex of 0 also gives -1.
                for (int i = tempIndex; i >= 0 && i < m_TstrComm.m_StrmSrv.GetAssertionMsgs.Count; i--)
                {
                    eLoadAssertMsg = m_TstrComm.m_StrmSrv.GetAssertionMsgs[i];
                    if (eLoadAssertMsg.msgType == MsgType.ELoad)
                    {
                        if (eLoadAssertMsg.EloadConfiguredLoad < PresentEloadValue)
                        {
                            return i;
                        }
                    }
                }
                PreviousEloadIndex = -1;
            }
            catch (Exception ex)
            {
                PreviousEloadIndex = -1;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_PPS_Helper-> GetPreviousEloadPacketIndex()" + ex);
            }
            return PreviousEloadIndex;
        }
        /// <summary>
        /// Walks the assertion list forward from the entry after PresentIndex. Returns the first
        /// ELoad whose configured load exceeds PreviousLoadValue or equals zero, or -1 if none is
        /// found.
        /// </summary>
        public int GetEloadPacketIndexOnly(int PresentIndex, double stopConditionLoadValue, double PreviousLoadValue = 0.0)
        {
            int EloadIndex = -1;
            PDMessage eLoadAssertMsg;
            int tempIndex = PresentIndex + 1;

            try
            {
                for (int i = tempIndex; i < m_TstrComm.m_StrmSrv.GetAssertionMsgs.Count; i++)
                {
                    eLoadAssertMsg = m_TstrComm.m_StrmSrv.GetAssertionMsgs[i];
                    if (eLoadAssertMsg.msgType == MsgType.ELoad)
                    {
                        // With the default PreviousLoadValue of 0.0, any ELoad with a non-negative
                        // load matches. With 1.5, loads of 0.0 and 2.0 match but 1.0 does not.
                        if (eLoadAssertMsg.EloadConfiguredLoad > PreviousLoadValue|| eLoadAssertMsg.EloadConfiguredLoad == 0.00)
                        {
                            return i;
                        }
                    }
                }
                EloadIndex = -1;
            }
            catch (Exception ex)
            {
                EloadIndex = -1;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_PPS_Helper-> GetEloadPacketIndex()" + ex);
            }
            return EloadIndex;
        }
        /// <summary>
        /// Walks forward from startIndex and returns the list position of the first ELoad that
        /// either hits the target load window or has dropped to the stop-condition load close
        /// enough to PrevEloadPktIndex. Returns -1 when no ELoad qualifies.
        /// </summary>
        public int GetEloadPacketIndex(int startIndex, double setLoadValue, double stopConditionLoadValue,int InterEloadPktIndexGap = 0, int PrevEloadPktIndex = 0)
        {
            int EloadIndex = -1;
            try
            {
                for (int i = startIndex; i < m_TstrComm.m_StrmSrv.GetAssertionMsgs.Count; i++)
                {
                    PDMessage eLoadAssertMsg = m_TstrComm.m_StrmSrv.GetAssertionMsgs[i];
                    if (eLoadAssertMsg.msgType == MsgType.ELoad)
                    {
                        double lowValue, highValue;
                        // The window is derived by GetValueLimits from setLoadValue with argument
                        // 2, which is narrower in argument than the 5 used by GetEloadPacket.
                        ModuleHelper.GetValueLimits(setLoadValue, 2, out lowValue, out highValue);
                        if (eLoadAssertMsg.EloadConfiguredLoad >= lowValue && eLoadAssertMsg.EloadConfiguredLoad <= highValue)
                        {
                            // Spacing is measured on MsgInd, not list position. For example, with
                            // a gap of 3 and PrevEloadPktIndex 10, an in-window load is accepted
                            // only at MsgInd 7 or 13. A gap of 0 accepts any in-window load.
                            if (InterEloadPktIndexGap == 0  || Math.Abs(PrevEloadPktIndex - eLoadAssertMsg.MsgInd) == InterEloadPktIndexGap)
                                return i;
                        }
                        // The stop branch allows up to five times the gap. With a gap of 3 and
                        // previous index 10, any MsgInd from 0 through 25 qualifies. With a gap of
                        // 0 it requires MsgInd to equal PrevEloadPktIndex.
                        if (eLoadAssertMsg.EloadConfiguredLoad <= (stopConditionLoadValue) && Math.Abs(PrevEloadPktIndex - eLoadAssertMsg.MsgInd) <= InterEloadPktIndexGap*5)
                        {
                            return i;
                        }
                    }
                    EloadIndex = -1;
                }
            }
            catch (Exception ex)
            {
                EloadIndex = -1;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_PPS_Helper-> GetEloadPacketIndex()" + ex);
            }
            return EloadIndex;
        }

        /// <summary>
        /// Reads the one requested LSADC channel and returns the value of the last matching
        /// reading, or 0.0 if the tester returns none. There is no catch here, so read errors reach
        /// the caller.
        /// </summary>
        public double GetRealTimeChannelMeasurements(LSADC_Channel lsadcChanne)
        {
            double data = 0.0;
            List<LSADC_DataRead> lsadcData = objTester.ReadLSADCregisters(new List<LSADC_Channel> { lsadcChanne });
            for (int j = 0; j < lsadcData.Count; j++)
            {
                if (lsadcData[j].m_Channel == lsadcChanne)
                    data = lsadcData[j].dValue;
            }
            return data;
        }

        /// <summary>
        /// Programs a tester Request for the chosen PDO, waits for traffic to settle, and confirms
        /// the Request and Accept in the CC-line capture. It then configures a load sweep up to
        /// current foldback. Returns the position of the last ELoad in the assertion list, and
        /// records Pass, Aborted or Unexpected on testobj.
        /// </summary>
        public int ConfigureLoadSweep_FwContol(PDSecTest testobj, List<PsTestSelection> PDOList, int pdoIndex, double voltage_Volt, double current_Amp, double currentStep_Amp, List<byte> LoopCountIndex = null, double minVoltageLevel_Volt = -1, 
            double maxLoadValue_Amp = 5.5, EloadMode Eloadmode = EloadMode.ConstantCurrent, int setLoadCurrentToRecover = 0,int SlewRateRecover_mA = 0)
        {
            try
            {
                int SlewRate_mAus = SlewRateRecover_mA;
                // The sweep starts one offset below the requested current: 0.25 A normally, and
                // 0.35 A when the step is exactly 0.5 A.
                double deltaCurrentStep = 0.25;
                if (currentStep_Amp == 0.5) deltaCurrentStep = 0.35;
                // The minimum voltage is a sentinel: 0 becomes 2 V, and -1 becomes the selected
                // PDO's own minimum.
                if (minVoltageLevel_Volt == 0)
                    minVoltageLevel_Volt = 2;
                if (minVoltageLevel_Volt == -1)
                    minVoltageLevel_Volt = PDOList[pdoIndex].MinVoltage;
                // Taken before the Request is programmed, so the search below starts at packets
                // captured after this point.
                int iTestCounter1 = m_TstrComm.m_StrmSrv.GetCCLineMsg.Count;
                // PsIndex is increased by one to form the PDO index carried in the Request.
                VoltageAndCurrentConfig oVCCfg = new VoltageAndCurrentConfig(PDOList[pdoIndex].PsIndex + 1, voltage_Volt, current_Amp);
                
                // PPS PDOs get both a voltage and a current request. Other supplies pass the
                // requested current in both value slots. Each kind is written to two tester
                // registers.
                if (PDOList[pdoIndex].supplytype == PowerSupplyType.ProgrammablePowerSupplyAPDO)
                {

                    objTester.RequestPacketSetting_PPS(USbRegCode.type_c_cntrl_reg106,(uint) oVCCfg.PDOIndex, oVCCfg.RequestedVoltage, oVCCfg.RequestedCurrent, false, false, Request_Cfg_Type.NONE, true, 1);
                    objTester.RequestPacketSetting_PPS(USbRegCode.typecrev3_cntrl_reg48, (uint)oVCCfg.PDOIndex, oVCCfg.RequestedVoltage, oVCCfg.RequestedCurrent, false, false, Request_Cfg_Type.NONE, true, 1);
                }
                else
                {
                    objTester.RequestPacketSetting(USbRegCode.type_c_cntrl_reg106, (uint)oVCCfg.PDOIndex, oVCCfg.RequestedCurrent, oVCCfg.RequestedCurrent, false, false, false, true, Request_Cfg_Type.NONE, true, false, false,false);
                    objTester.RequestPacketSetting(USbRegCode.typecrev3_cntrl_reg48, (uint)oVCCfg.PDOIndex, oVCCfg.RequestedCurrent, oVCCfg.RequestedCurrent, false, false, false, true, Request_Cfg_Type.NONE, true, false, false, false);
                }
                // Caps the wait at 21 polls of 500 ms and ends after 6 quiet polls, where any new
                // packet counts as activity.
                Read_All_Packets_Dynamic_Delay(20, 6, 1);

                ValidateMsgSeq objsendChkToExpected = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.UsbPdCtrlMsgSopSignalling);
                PDMessage objReqMsg = objRev3Helper.GetPDMsgFromList(m_TstrComm.m_StrmSrv.GetCCLineMsg, objsendChkToExpected, iTestCounter1, false);
                if (objReqMsg != null)
                {
                    ValidateMsgSeq objAcceptChkToExpected = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.UsbPdCtrlMsgSopSignalling);
                    // The Accept search starts at the Request's MsgInd, so it only sees the
                    // capture from the Request onward.
                    PDMessage objAcceptMsg = objRev3Helper.GetPDMsgFromList(m_TstrComm.m_StrmSrv.GetCCLineMsg, objAcceptChkToExpected, objReqMsg.MsgInd, false);
                    if (objAcceptMsg != null)
                    {
                        // Values are converted to milli-units. For example, 3.0 A with a 0.5 A
                        // step gives a start of 2650 mA, a step of 500 and a maximum of 5500 by
                        // default.
                        objTester.ConfigLoadUptoCurrentFoldback((current_Amp - deltaCurrentStep) * 1000, (int)(currentStep_Amp * 1000), maxLoadValue_Amp * 1000, minVoltageLevel_Volt * 1000,
                                        1000, Eloadmode, CL_Loop_Count, true, VCONNLoading.ENABLE_ATTACH_VCONN, setLoadCurrentToRecover, SlewRate_mAus, 250);

                        PDMessage eLoadmsg = null;
                        // Scans the whole list and keeps the last ELoad seen. If the list has no
                        // ELoad, the field keeps its earlier value.
                        for (int i = 0; i < m_TstrComm.m_StrmSrv.GetAssertionMsgs.Count; i++)
                        {
                            PDMessage eLoadAssertMsg = m_TstrComm.m_StrmSrv.GetAssertionMsgs[i];
                            if (eLoadAssertMsg.msgType == MsgType.ELoad)
                            {
                                previousEloadPacketInd = i;
                            }

                        }
                        eLoadmsg = m_TstrComm.m_StrmSrv.GetAssertionMsgs[previousEloadPacketInd];
                        if (LoopCountIndex != null)
                        {
                            // The value added is the loop number just used in the foldback
                            // configuration, and the counter advances afterwards.
                            LoopCountIndex.Add(CL_Loop_Count++);
                        }
                        // Pass is recorded only after VerifyIfFwConfigurationExecuted returns.
                        m_TstrComm.VerifyIfFwConfigurationExecuted(200);
                        testobj.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Aborted);
                        testobj.UpdateTestDesc("Check the response for the Tester initiated Request message, Protocol Index :" + objReqMsg.ActualGlobalIndex);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Unexpected);
                    testobj.UpdateTestDesc("Tester failed to send the request message");
                }


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_PPS_Factory-> ExecuteStep5()" + ex);
            }
            return previousEloadPacketInd;
        }

        /// <summary>
        /// Checks the CC-line capture between startIndex and stopIndex for a Soft_Reset that is not
        /// followed directly by Soft_Attach_HighPWR, and aborts the test result when it finds one.
        /// </summary>
        public void CheckIfDUTAttached(PDTestResult testResultObj, List<MsgType> pktsToValidate, int startIndex = 0, int stopIndex = 0)
        {
            try
            {
                // An empty range, including the default 0 and 0, is itself treated as an
                // unexpected sequence.
                if (startIndex == stopIndex)
                {
                    testResultObj.UpdateTestResult(TestResult.Aborted);
                    testResultObj.UpdateTestDesc("Unexpected sequence observed while sending the request message, Check the packet details and re-run if required");
                    return;
                }
                for (int i = startIndex; i < stopIndex; i++)
                {
                    PDMessage pdTMsg = m_TstrComm.m_StrmSrv.GetCCLineMsg[i];
                    // Each step reads one message past i, so stopIndex must be below the list
                    // count. Otherwise the read throws and the exception is only logged.
                    PDMessage nxtMsg = m_TstrComm.m_StrmSrv.GetCCLineMsg[i + 1];
                    if (pdTMsg.msgType == MsgType.Soft_Reset) //In case of Soft Reset , VBUS will be removed and device will be sent to boot state .  Need not wait for attach . 
                    {
                        // The first Soft_Reset followed by an attach ends the scan. Any earlier
                        // unmatched resets have already marked the result Aborted.
                        if (nxtMsg.msgType == MsgType.Soft_Attach_HighPWR)
                        {
                            break;
                        }
                        else if (!(nxtMsg.msgType == MsgType.Soft_Attach_HighPWR))
                        {
                            testResultObj.UpdateTestResult(TestResult.Aborted);
                            testResultObj.UpdateTestDesc("Unexpected  detach in the PD protocol capture" + pdTMsg.msgType.DeclaredName());
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QC_PPS_Helper-> CheckIfDUTAttached()" + ex);
            }
        }

        /// <summary>
        /// Programs a tester Request, confirms it was sent and accepted, then starts a foldback
        /// load sweep. Returns true whenever the tester Request was found, including the case where
        /// the Accept is missing and the result is set to Aborted. Returns false when the Request
        /// is absent or an exception occurs.
        /// </summary>
        public bool Configure_ELoadCurrentMode(PDTestResult PDTestResultCase, List<PsTestSelection> PDOList, int pdoIndex, double voltage_Volt, double current_Amp, double currentStep_Amp, List<byte> LoopCountIndex = null,
            double minVoltageLevel_Volt = -1, EloadMode Eloadmode = EloadMode.ConstantCurrent, double maxLoadValue_Amp = 5.5)
        {
            bool bFlag = false;
            try
            {
                double deltaCurrentStep = 0.25;
                if (currentStep_Amp == 0.5) deltaCurrentStep = 0.35;
                if(minVoltageLevel_Volt == 0)
                    minVoltageLevel_Volt = 2;
                if (minVoltageLevel_Volt == -1)
                     minVoltageLevel_Volt = PDOList[pdoIndex].MinVoltage;
                int iTestCounter = m_TstrComm.m_StrmSrv.GetCCLineMsg.Count;
                // Reports to the tester whether any PDO in the list is a variable PPS supply,
                // whichever PDO is being requested.
                PsTestSelection PPTest = PDOList.Find(x => x.supplytype == PowerSupplyType.ProgrammablePowerSupplyAPDO && x.ppsSupplytype == ProgrammablePowerSupplyType.VariablePowerSupply);
                VoltageAndCurrentConfig oVCCfg = new VoltageAndCurrentConfig(PDOList[pdoIndex].PsIndex + 1, voltage_Volt, current_Amp);
                bool PVS_Exist = (PPTest != null);
                if (PDOList[pdoIndex].supplytype == PowerSupplyType.ProgrammablePowerSupplyAPDO)
                {
                    // The PPS request uses the PDO's own Voltage rather than voltage_Volt, which
                    // only feeds oVCCfg.
                    objTester.RequestPacketSetting_PPS(USbRegCode.type_c_cntrl_reg106, (uint)oVCCfg.PDOIndex, PDOList[pdoIndex].Voltage, oVCCfg.RequestedCurrent, false, false, Request_Cfg_Type.NONE, true, 1, false, PVS_Exist);
                    objTester.RequestPacketSetting_PPS(USbRegCode.typecrev3_cntrl_reg48, (uint)oVCCfg.PDOIndex, PDOList[pdoIndex].Voltage, oVCCfg.RequestedCurrent, false, false, Request_Cfg_Type.NONE, true, 1, false, PVS_Exist);
                }
                else
                {
                    objTester.RequestPacketSetting(USbRegCode.type_c_cntrl_reg106, (uint)oVCCfg.PDOIndex, oVCCfg.RequestedCurrent, oVCCfg.RequestedCurrent, false, false, false, true, Request_Cfg_Type.NONE, true, false, false,false);
                    objTester.RequestPacketSetting(USbRegCode.typecrev3_cntrl_reg48, (uint)oVCCfg.PDOIndex, oVCCfg.RequestedCurrent, oVCCfg.RequestedCurrent, false, false, false, true, Request_Cfg_Type.NONE, true, false, false, false);
                }
                // Here a poll counts as activity only when at least 3 packets arrive. For example,
                // single packets per poll keep accumulating until the third resets the quiet
                // count.
                Read_All_Packets_Dynamic_Delay(500, 6, 3);

                ValidateMsgSeq objsendChkToExpected = new ValidateMsgSeq(MsgType.Request, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.UsbPdCtrlMsgSopSignalling);
                PDMessage objReqMsg = objRev3Helper.GetPDMsgFromList(m_TstrComm.m_StrmSrv.GetCCLineMsg, objsendChkToExpected, iTestCounter, false);
                if (objReqMsg != null)
                {
                    ValidateMsgSeq objAcceptChkToExpected = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.UsbPdCtrlMsgSopSignalling);
                    PDMessage objAcceptMsg = objRev3Helper.GetPDMsgFromList(m_TstrComm.m_StrmSrv.GetCCLineMsg, objAcceptChkToExpected, objReqMsg.MsgInd, false);
                    if (objAcceptMsg != null)
                    {
                        // Same sweep as ConfigureLoadSweep_FwContol but with 5000 in place of 1000
                        // for the fifth argument, and with the recovery options left at their
                        // defaults.
                        objTester.ConfigLoadUptoCurrentFoldback((current_Amp - deltaCurrentStep) * 1000, (int)(currentStep_Amp * 1000), maxLoadValue_Amp * 1000, minVoltageLevel_Volt * 1000,
                            5000, Eloadmode, CL_Loop_Count, true, VCONNLoading.ENABLE_ATTACH_VCONN);

                        if (LoopCountIndex != null)
                        {
                            LoopCountIndex.Add(CL_Loop_Count++);
                        }
                        m_TstrComm.VerifyIfFwConfigurationExecuted(200);
                        bFlag = true;
                    }
                    else
                    {
                        bFlag = true;
                        PDTestResultCase.UpdateTestDesc("Check the response for the Tester initiated Request message, Protocol Index :" + objReqMsg.ActualGlobalIndex, -1, false);
                        PDTestResultCase.UpdateTestResult(TestResult.Aborted);
                        PDTestResultCase.MapPacketDetails(objReqMsg);
                    }
                }
                else
                {
                    PDTestResultCase.UpdateTestDesc("Tester failed to send the Request message", -1, false);
                    PDTestResultCase.UpdateTestResult(TestResult.Unexpected);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_PPS_Factory-> ExecuteStep5()" + ex);
            }
            return bFlag;
        }

        /// <summary>
        /// Finds the PPS_Status nearest after and nearest before the packet in the CC-line capture
        /// and reads their flag element. Returns the following status packet's global index, or -1
        /// if none was accepted. A PPS_Status outside the time window aborts testObj instead.
        /// </summary>
        public int CheckifOmfFlagSet(PDMessage pktUnderValidation, PDSecTest testObj, out bool CurOmfFlagValue, out bool PrvOmfFlagValue)
        {
            int OmfPktIndex = -1;
            CurOmfFlagValue = false;
            PrvOmfFlagValue = false;
            try
            {
                // GetNextPacket is positioned by this first call, and the calls without arguments
                // continue from there. A null first packet throws into the catch, which also skips
                // the backward search.
                PDMessage nextVendorPkt = m_TstrComm.m_StrmSrv.GetNextPacket(pktUnderValidation.ActualGlobalIndex, CommunicationPORT.C2_CCLine);
                do
                {
                    if (nextVendorPkt.msgType == MsgType.PPS_Status)
                    {
                        PDOElement FlagsOnObjPositionPD3_OMF = null;
                        // The following status must start within 0.9 of the packet's start time,
                        // while the preceding one below allows only 0.6.
                        if (Math.Abs(pktUnderValidation.dStartTime - nextVendorPkt.dStartTime) <= 0.9)
                        {
                            OmfPktIndex = nextVendorPkt.ActualGlobalIndex;
                            UsbPDHelper.TryGetPayloadMsgElement(nextVendorPkt.PdoList, PDOEnum.PD3_FlagsInPPS_Status, out FlagsOnObjPositionPD3_OMF);
                            // Only a flag value of exactly 1 sets the output; any other value
                            // leaves it false.
                            if (FlagsOnObjPositionPD3_OMF.DecValue == 1) CurOmfFlagValue = true;
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.Aborted);
                            testObj.UpdateTestDesc("PPS Status after messege index #" + pktUnderValidation.ActualGlobalIndex +
                                            " not detected at time " + pktUnderValidation.dStartTime);
                        }
                        break;
                    }
                    else
                        nextVendorPkt = m_TstrComm.m_StrmSrv.GetNextPacket();
                }
                while (nextVendorPkt != null);

                // Backward search with the same positioning rule, using GetPreviousPacket.
                PDMessage prevVendorPkt = m_TstrComm.m_StrmSrv.GetPreviousPacket(pktUnderValidation.ActualGlobalIndex, CommunicationPORT.C2_CCLine);

                do
                {
                    if (prevVendorPkt.msgType == MsgType.PPS_Status)
                    {
                        PDOElement FlagsOnObjPositionPD3_OMF = null;
                        if (Math.Abs(pktUnderValidation.dStartTime - prevVendorPkt.dStartTime) <= 0.6)
                        {
                            UsbPDHelper.TryGetPayloadMsgElement(prevVendorPkt.PdoList, PDOEnum.PD3_FlagsInPPS_Status, out FlagsOnObjPositionPD3_OMF);
                            if (FlagsOnObjPositionPD3_OMF.DecValue == 1) PrvOmfFlagValue = true;
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.Aborted);
                            testObj.UpdateTestDesc("PPS Status before messege index #" + pktUnderValidation.ActualGlobalIndex +
                                  " not detected at time " + pktUnderValidation.dStartTime + "s.", pktUnderValidation.ActualGlobalIndex);
                        }
                        break;
                    }
                    else
                        prevVendorPkt = m_TstrComm.m_StrmSrv.GetPreviousPacket();
                }
                while (prevVendorPkt != null);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_PPS_Factory-> CheckifOmfFlagSet()" + ex);
            }
            return OmfPktIndex;
        }

        /// <summary>
        /// Waits timeDelay loopFor times, so the total is their product; a loopFor of 0 or less
        /// does not wait at all.
        /// </summary>
        public void QC4WaitTimer(int timeDelay, int loopFor = 1)
        {
            for (int i = 0; i < loopFor; i++)
            {
                m_TstrComm.WaitFor(timeDelay);
            }
        }

        /// <summary>
        /// Each poll lasts at least 500 ms, so the default iMaxTimeout_sec of 500 allows up to 501
        /// polls, roughly 250 s.
        /// </summary>
        public void Read_All_Packets_Dynamic_Delay(int iMaxTimeout_sec = 500, int iItrCnt_500ms = 6, int expectedPkt_Count = 1)
        {
            //***********************************
            //Polls the captured packets every 500ms. The wait ends once fewer
            //than expectedPkt_Count new packets arrive for iItrCnt_500ms
            //consecutive polls. iMaxTimeout_sec caps the number of polls as a
            //safety limit to avoid infinite looping
            //***********************************
            int iItrCnt_500ms_cp = iItrCnt_500ms;
            int iItrCnt_500ms_Copy = iItrCnt_500ms_cp;
            int iPrevPktCt = m_TstrComm.m_StrmSrv.GetCCLineMsg.Count;
            int iTimer = 0;
            //Read committed packets...
            do
            {
                int iNewPkt = m_TstrComm.m_StrmSrv.GetCCLineMsg.Count - iPrevPktCt;
                // Below the threshold the baseline is kept, so packets that arrive slowly still
                // add up. With expectedPkt_Count 3 and one packet per poll, the third poll sees 3
                // and restarts the quiet count.
                if (iNewPkt >= expectedPkt_Count)
                {
                    iPrevPktCt = m_TstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    iItrCnt_500ms_Copy = iItrCnt_500ms_cp;
                }
                else
                    iItrCnt_500ms_Copy--;
                m_TstrComm.WaitFor(500);
                iTimer++;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("#Phy E7 debug - Time: {0}  , Packet count: {1}", DateTime.Now.ToString(), m_TstrComm.m_StrmSrv.GetCCLineMsg.Count));
                // The check comes after the wait, so a zero or negative iItrCnt_500ms still gives
                // one poll before the loop condition ends it.
                if (iTimer > iMaxTimeout_sec) return;
            } while (iItrCnt_500ms_Copy > 0);
        }
    }
}
