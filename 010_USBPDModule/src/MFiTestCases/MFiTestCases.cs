/*
 * Provides the shared base for MFi test cases: it prepares a run, waits for the port A streamer to
 * go quiet, and stops the streaming service. Configure computes iTestId and stores the protocol
 * capture index on the shared helper, so code that reads either value must run after it.
 * Read_All_Packets_Bef_Validation polls the streamer's message count until the count stops
 * growing. StopStreamer stops the service first, then clears the channel 8 functional flag and
 * switches the LSADC path.
 */
using System;


using AppFrameWork;
using SelvaDex;

using WinForms = System.Windows.Forms;

using TestCaseHelper;


namespace USB_PDModule.MFiTestCases
{
    abstract class MFiTestCases : TestCase
    {

        #region Variables
        public int TestCaseId;
        /// <summary>
        /// Shared with the code that built this test; Configure writes iProtCaptureIndex into it.
        /// </summary>
        internal MFiTestHelper ObjMFiHelper;



        public byte[] arrTstInitReq = null;
        #endregion

        #region Constructors

        public int iTestId = 0;

        public uint uiSubSamplingRatio = 0;

        public MFiTestCases(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, MFiTestHelper objMFiHelper)
            : base(objTestCaseDetails, objCommonConfi)
        {
            ObjMFiHelper = objMFiHelper;

            arrTstInitReq = new byte[20];

        }
        #endregion

        #region Methods

        /// <summary>
        /// Always returns true. If any step throws, the exception is logged and the remaining steps
        /// are skipped, so the return value does not show whether iTestId or the capture index was
        /// set.
        /// </summary>
        public override bool Configure()
        {
            bool functionalStatus = true;

            try
            {
                // Offsets the enum value by 254: an enum value of 260 gives iTestId 6.
                iTestId = (int)(ObjTestCaseDetails.TestCaseEnum - 254);

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FILE, "#Functional debug - Streamer start : " + DateTime.Now.ToString(), DebLogIdentifier.TestAppSpecific);
                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(DateTime.Now.ToLongTimeString() + ": Test execution - Stage 1", 0));
                ObjCommonConfi.WaitFor(1000);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FILE, "#Functional debug - Test case execution starts at : " + DateTime.Now.ToString(), DebLogIdentifier.TestAppSpecific);

                ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Test execution - Stage 2");

                ObjMFiHelper.iProtCaptureIndex = ObjCommonConfi.GetProtCaptureIndex();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CONSOLE, "FunctionalTests->Configure() " + ex, DebLogIdentifier.TestAppSpecific);
            }

            return functionalStatus;
        }
        /// <summary>
        /// Polls once a second and stops after six polls in a row with no new port A messages. It
        /// also stops after iMaxTimeout_Sec + 1 polls, which is 121 with the default.
        /// </summary>
        public void Read_All_Packets_Bef_Validation(int iMaxTimeout_Sec = 120)
        {
            try
            {
                ObjCommonConfi.objTestStatusCtrl.UpdateStatusLabel("Test execution - Stage 4");
                // The loop continues while iLoopCount is at most 5, so after the sixth idle poll
                // iLoopCount is 6 and the loop ends.
                int iLoopBreakCount = 5, iLoopCount = 0, iTotMsgCount = 0, iTotalTimeOut_s = 0;
                int iWaitTime_ms = 1000;

                iTotMsgCount = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count;
                do
                {
                    // Any growth resets the idle count, so a steady trickle of messages keeps the
                    // loop running until the timeout.
                    if (ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count > iTotMsgCount)
                    {
                        iTotMsgCount = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count;
                        iLoopCount = 0;
                    }
                    else
                        iLoopCount++;

                    ObjCommonConfi.WaitFor(iWaitTime_ms);
                    iTotalTimeOut_s++;
                    if (iTotalTimeOut_s > iMaxTimeout_Sec)
                    {
                        break;
                    }

                } while (iLoopBreakCount >= iLoopCount);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CONSOLE, "Deterministic Test Engine-> Validate_BIST_Packets_SW()" + ex, DebLogIdentifier.TestAppSpecific);
            }
        }

        /// <summary>
        /// Returns false if any step throws; the steps after the failing one are then not run.
        /// </summary>
        public override bool StopStreamer()
        {
            bool funcfuncStatus = true;

            try
            {
                ObjCommonConfi.Stop_Service(ObjTestCaseDetails.DisplayName, true, ObjTestCaseDetails, false, null);
                FWAppObj.FWHost.RTDataManager.bIsChIndex_8_For_Functional = false;
                ObjCommonConfi.objTester.Switch_LSADC_Ch8_Path_Between_PortA_TxRx_And_DpCurrent(true);
            }
            catch (Exception)
            {
                funcfuncStatus = false;
            }
            return funcfuncStatus;
        }
        #endregion
    }
}
