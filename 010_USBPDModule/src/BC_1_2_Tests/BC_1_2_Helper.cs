/*
 * Finds particular BC 1.2 assertion messages in captured message lists for the test scripts, and
 * logs exceptions. Get_BC_1_2_Msg scans a list that the caller passes in. The two state-packet
 * methods read the Port A streamer's live TotalmsgList through the PD_TesterCommCfg given to the
 * constructor. Read_Test_State_AssertionPkt polls that list once a second and passes each newly
 * arrived index range to Get_DataValidationStart_AssertionMsg, so within one call each message is
 * scanned once. Each of the three public methods catches its own exceptions and returns null
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using CalibLibrary;

namespace USB_PDModule.BC_1_2_Tests
{
    internal class BC_1_2_Helper
    {
        PD_TesterCommCfg m_ObjCommonConfi;
        public BC_1_2_Helper(PD_TesterCommCfg objCommonConfi)
        { m_ObjCommonConfi = objCommonConfi; }

        /// <summary>
        /// Returns the first message at or after startind whose type is the BC 1.2 assertion and
        /// whose sub-type equals assertionMsg, or null. The sub-type must also lie strictly between
        /// USB_20_BC_1_2_BC_SRC_1 and USB_20_BC_1_2_BC_SNK_4_Device_detect_2S, so asking for either
        /// bound, or for anything outside them, yields null.
        /// </summary>
        public PDMessage Get_BC_1_2_Msg(List<PDMessage> msglist, MsgTypeSec assertionMsg,int startind=0)
        {
            PDMessage retMsg = null;
            try
            {
                for (int i = startind; i < msglist.Count; i++)
                {
                    if (msglist[i].msgType == MsgType.USB_20_BC_1_2_assertion)
                    {
                        if (msglist[i].msgTypeSec > MsgTypeSec.USB_20_BC_1_2_BC_SRC_1 &
                            msglist[i].msgTypeSec < MsgTypeSec.USB_20_BC_1_2_BC_SNK_4_Device_detect_2S)
                        {
                            if (msglist[i].msgTypeSec == assertionMsg)
                            {
                                retMsg = msglist[i];
                                break;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // A null list ends up here, and retMsg is still null because it is only assigned
                // just before the break.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "BC_1_2_Helper : getQCLegacyMsg() -> ", ex);
            }
            return retMsg;
        }

        #region Internal function

        /// <summary>
        /// Reads Test unit State
        /// Inputs:
        /// 1.Test Request Command
        /// 2. Message search Start index
        /// 3. Assertion Message Content : Assertion message Type & Assertion Msg SubType
        /// 4.Max Command time out request
        /// </summary>

        public PDMessage Read_Test_State_AssertionPkt(int iReqTestId, int iStartInd, MsgTypeSec msgTySec, MsgType msgty, int iMaxTimeout_sec = 120)
        {
            PDMessage retVal = null;
            try
            {
                // This is a count of consecutive idle polls, not milliseconds: once
                // m_iPreviousCount reaches 31 the do-while ends, which is about 31 s with no new
                // messages at one second per poll.
                int m_iMaxTimeout_ms = 30;
                int m_iPreviousCount = 0;

                // This is the next unscanned index. It moves to the list count after each scan, so
                // later polls only look at messages that arrived since.
                int iCurrentSearchIndex = iStartInd;
                int nIterationCount = 0;
                int m_iTimeout_ms = 1000;
                bool bPacketFound = false;
                do
                {

                    if (m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count > iCurrentSearchIndex)
                    {
                        int iScanEndIndex = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count;
                        // retVal is replaced by every scan's result, so the loop has to break as
                        // soon as bPacketFound turns true.
                        retVal = Get_DataValidationStart_AssertionMsg(iCurrentSearchIndex, iScanEndIndex, iReqTestId, ref bPacketFound, msgTySec, msgty);
                        iCurrentSearchIndex = iScanEndIndex;
                        m_iPreviousCount = 0;

                    }
                    else
                        m_iPreviousCount++;

                    // The wait runs before the exit check, so a packet that has been found still
                    // costs one more second.
                    m_ObjCommonConfi.WaitFor(m_iTimeout_ms);




                    // This caps the polls at iMaxTimeout_sec + 1. With the default of 120 the loop
                    // breaks after the 121st wait, about two minutes.
                    nIterationCount++; if (nIterationCount > iMaxTimeout_sec | bPacketFound)
                        break;
                }
                while (m_iMaxTimeout_ms >= m_iPreviousCount);

            }
            catch (Exception objException)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "Deterministic Test Engine-> Validate_BIST_Packets_SW()" + objException, DebLogIdentifier.Current_Thread_Log);
            }
            return retVal;

        }




        /// <summary>
        /// Scans from iSearchStIndex up to, but not including, iSearchSpIndex, with the end clamped
        /// to the current count. It looks for the first message matching msgTy, msgTySecState and
        /// msgID == iReqTestId. bIsPacketFound is only ever set to true, so a false passed in by
        /// the caller stays false when nothing matches.
        /// </summary>
        public PDMessage Get_DataValidationStart_AssertionMsg(int iSearchStIndex, int iSearchSpIndex, int iReqTestId, ref bool bIsPacketFound, MsgTypeSec msgTySecState = MsgTypeSec.USB_20_BC_1_2_TEST_STATE, MsgType msgTy = MsgType.USB_20_BC_1_2_resultAssertion)
        {

            PDMessage retVal = null;
            try
            {
                if (iSearchSpIndex > m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count)
                    iSearchSpIndex = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count;
                MsgTypeSec stateMsgType = msgTySecState;

                for (int i = iSearchStIndex; i < iSearchSpIndex; i++)
                {
                    PDMessage message = m_ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[i];
                    if (message.msgType == msgTy && message.msgTypeSec == stateMsgType && message.msgID == iReqTestId)
                    {
                        bIsPacketFound = true;
                        retVal = message;
                        break;
                    }
                }

            }
            catch (Exception objException)
            {
                LogExceptionIntoDebugLogger(objException);
            }
            return retVal;
        }
        #endregion Internal function

        /// <summary>
        /// {0} is the exception and {1} a line break. {2} is Environment.StackTrace, which is the
        /// stack at this logging call, not where the exception was thrown.
        /// </summary>
        internal static void LogExceptionIntoDebugLogger(Exception objException)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug,
                   String.Format("###BC_1_2 Exception### {1} Error: {0} {1} at: {2} {1}  ###  ###",
                                  objException, Environment.NewLine, Environment.StackTrace, Environment.NewLine),
                                  DebLogIdentifier.Current_Thread_Log);
        }
    }
}
