/*
 * Drives the tester's port A electronic load through a shared PD_TesterCommCfg, then polls the
 * stream server's assertion messages for a group timing alert. ExecuteGrpMsg_Vconnloading notes
 * the message count before loading. This ensures that GetGrouptimingMsg scans only the alerts that
 * arrived afterwards. MarkTestCaseNA writes a result and description onto a test case. Exceptions
 * in each method are logged rather than thrown.
 */
using System;
using System.Runtime.CompilerServices;
using System.Reflection;
using SelvaDex;
using AppFrameWork;
using TestCaseHelper;

namespace USB_PDModule.DisplayPortTests
{
    public class DPAMHelper
    {
        /// <summary>
        /// Set once by the constructor and used by every method; a null value surfaces only as
        /// logged exceptions.
        /// </summary>
        private PD_TesterCommCfg objTestComm = null;
        public DPAMHelper(PD_TesterCommCfg objCmm)
        {
            objTestComm = objCmm;
        }
        /// <summary>
        /// Scans from iPrevMsgInd to the end and keeps overwriting objMsg. It therefore returns the
        /// last GroupTimingAlert, not the first, and null when there is none or on error.
        /// </summary>
        public PDMessage GetGrouptimingMsg(int iPrevMsgInd)
        {
            PDMessage objMsg = null;
            try
            {
                int iTimeGap = 0;
                for (int i = iPrevMsgInd; i < objTestComm.m_StrmSrv.GetAssertionMsgs.Count; i++)
                {
                    if (objTestComm.m_StrmSrv.GetAssertionMsgs[i].msgType == MsgType.GroupTimingAlert)
                    {
                        objMsg = objTestComm.m_StrmSrv.GetAssertionMsgs[i];
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
            return objMsg;
        }
        public void MarkTestCaseNA(TestCaseDetails objTestCaseDetails, string NaDescription)
        {
            try
            {
                // Records TestResult.Valid together with the caller's description; the -1 and
                // false arguments are passed straight to UpdateTestDesc.
                objTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Valid);
                objTestCaseDetails.TestResultObject.UpdateTestDesc(NaDescription, -1, false);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        public PDMessage ExecuteGrpMsg_Vconnloading(bool enableVcon, double dVbusCurrent, double dVconnpwr, bool envbus = true)
        {
            PDMessage objMsg = null;
            try
            {
                int PrevCnt = objTestComm.m_StrmSrv.GetAssertionMsgs.Count;
                // Load changes are made in steps of 0.75. A target of 2.0 gives radCnt 2, which
                // applies 0.75 and 1.5 and then 2.0. A target of exactly 1.5 applies 0.75, 1.5 and
                // 1.5 again. Targets at or below 0.75 are set in one call.
                double dVbusCurr = 0.75;

                if (dVbusCurrent > dVbusCurr)
                {
                    int radCnt = (int)(dVbusCurrent / dVbusCurr);
                    for (int i = 0; i < radCnt; i++)
                    {
                        objTestComm.objTester.EloadConfiguration_PortA(true, dVbusCurr, enableVcon, false, dVconnpwr,
                            false, envbus);
                        dVbusCurr = dVbusCurr + 0.75;
                    }

                    objTestComm.objTester.EloadConfiguration_PortA(true, dVbusCurrent, enableVcon, false, dVconnpwr,
                        false, envbus);
                }
                else
                    objTestComm.objTester.EloadConfiguration_PortA(true, dVbusCurrent, enableVcon, false, dVconnpwr,
                        false, envbus);

                // Polls once per WaitFor(5000). The loop stops on the first alert found, or after
                // the sixteenth empty poll, and then returns null.
                int emptyPolls = 0;
                while (true)
                {
                    objTestComm.WaitFor(5000);
                    objMsg = GetGrouptimingMsg(PrevCnt);
                    if (objMsg == null)
                        emptyPolls++;
                    if (emptyPolls > 15)
                    {
                        break;
                    }
                    if (objMsg != null)
                        break;
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                            "DPAltModeFactory -> ExecuteGrpMsg_Vconnloading() " + ex);
            }
            return objMsg;
        }
    }
}
