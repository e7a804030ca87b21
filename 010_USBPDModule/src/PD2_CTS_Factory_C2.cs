/*
 * Holds the tester setup and the message-trace checks for a set of USB PD compliance tests. The
 * constructor takes the tester controller and stream service from the communication config, then
 * sets revision numbers, the Rp value, the active CC monitor channel and sink capabilities.
 * ExecuteComplianceTest_C1 reads the captive-cable VIF status and noise calibration values and
 * resets the selected tests. It then runs either the cable test group or the phy, protocol, power
 * and procedure groups in that order. The Verify methods scan a captured PDMessage list for a
 * chosen occurrence of a message, judge what follows it against a VIF support status, and write
 * the verdict and description into a PDSecTest.
 */
using AppFrameWork;
using CalibLibrary;
using DPAuxDecoder;
using Flir.Atlas.Image;
using Flir.Atlas.Live.Device;
using NorveVo;
using SelvaDex;
using BeltaRex;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Windows.Interop;
using System.Xml.Serialization;
using TestCaseHelper;
namespace USB_PDModule
{
    public partial class PD2_CTS_Factory_C2
    {
        #region Variables

        /// <summary>
        /// Communication config shared with the caller; the constructor reads objTester and
        /// m_StrmSrv from it and writes Src_PDOs and CclinePDC on it.
        /// </summary>
        PD_TesterCommCfg objHelper = null;

        /// <summary>
        /// Stream service copied from the config object in the constructor.
        /// </summary>
        DataStreamService objdatastrm = null;

        /// <summary>
        /// Variale for storing device type.
        /// 0:DUT
        /// 1:Tester
        /// </summary>
        public USBPDDeviceType DUTType = USBPDDeviceType.UUT_Cable;
        int iDevType = 0;

        #region BIST

        #region var
        /// <summary>
        /// Variable for storing BIST bit count
        /// </summary>
        private int m_iNgBistCnt = 13362;

        /// <summary>
        /// Variable for storing BIST stop index
        /// </summary>
        int m_BIST_stopind = 0;

        /// <summary>
        /// Variable for noise board version
        /// </summary>
        string NoiseBoardVer = "Gen1";

        #endregion var

        #region BIST

        #region Vconn_test
        bool m_ExtVconnEn = false;
        int m_TstrMsgRetryCnt = 3;

        /// <summary>
        /// Description texts shared by the Verify methods. This one is written with a Warning
        /// whenever the support status passed in is neither Supported nor UnSupported.
        /// </summary>
        string ERR_STR_VI_NotFound = "Vendor Info not found";
        /// <summary>
        /// Written with a Warning when the requested occurrence of the message is not in the
        /// captured list.
        /// </summary>
        string ERR_STR_NoCap_Rerun = "Could not capture PD message. Re-run the test";
        /// <summary>
        /// Added to the description when the entry right after the matched message is a SoftReset
        /// or HardReset instead of the expected GoodCRC.
        /// </summary>
        string ERR_STR_VerProtLog = "Verify protocol capture log and confirm failure";
        /// <summary>
        /// Written with a Fail when the matched tester message is the last entry in the list, so
        /// nothing could have acknowledged it.
        /// </summary>
        string ERR_STR_NoGcrc_FrmUUT = "GoodCRC is not received from DUT";
        /// <summary>
        /// Written when the entry that should be GoodCRC or an accepted response came from the DUT
        /// but has an unexpected type.
        /// </summary>
        string ERR_STR_UnExpMsg_FrmUUT = "Unexpected message is received from DUT";
        /// <summary>
        /// Written when the tester message was acknowledged but no acceptable DUT response follows
        /// it, or the list ends after the GoodCRC.
        /// </summary>
        string ERR_STR_NoResp_FrmUUT = "No response message from DUT";
        bool isvconn3V = false;
        bool isvconn4_25V = false;
        bool isvconn4_75V = false;
        #endregion Vconn_test
        /// <summary>
        /// Variale for Rp Type.
        /// Rp_3A:Rp Type USBCC_Rp_Powered_3A
        /// Rp_1.5A:Rp Type USBCC_Rp_Powered_15
        /// </summary>
        RpValue m_testerRpval = RpValue.Rp_1_5A;

        #endregion BIST

        int noisegroupRunCount = 0;
        #endregion BIST

        #region DTs
        #region default_members

        /// <summary>
        /// Variable for whether a Tethered DUT is Enabled or not.
        /// 0:No Tethered Device
        /// 1:Tethered Device is connected
        /// </summary>
        bool m_isTetheredDev = false;

        /// <summary>
        /// Tester PD controller taken from objHelper.objTester; the constructor and
        /// ExecuteComplianceTest_C1 both configure it directly.
        /// </summary>
        PD_Controller DevPdCtrl = null;

        /// <summary>
        /// Created empty in the constructor.
        /// </summary>
        List<PDMessage> m_msgList = null;

        WaveformCapture wvfrmCap = null;

        /// <summary>
        /// Reset to false at the start of each ExecuteComplianceTest_C1 call and set true only when
        /// the VIF element reports Supported.
        /// </summary>
        bool? isCaptiveCab = false;

        #endregion default_members 
        #endregion DTs

        #region Identity
        #region ID_Header

        #region Captured_SOP'status_Flags
        /// <summary>
        /// Variable for storing whether Vendor Information is captured at SOP
        /// </summary>
        Status? m_viSopCap = Status.Unknown;

        /// <summary>
        /// Variable for storing whether Vendor Information is captured at SOP'
        /// </summary>
        Status? m_viSopPCap = Status.Unknown;

        /// <summary>
        /// Variable for storing whether Vendor Information is captured at SOP''
        /// </summary>
        Status? m_viSopDPCap = Status.Unknown;

        /// <summary>
        /// Variable for storing whether Vendor Information is captured at SOP'Debug
        /// </summary>
        Status? m_viSopDebPCap = Status.Unknown;

        /// <summary>
        /// Variable for storing whether Vendor Information is captured at SOP''Debug
        /// </summary>
        Status? m_viSopDebDPCap = Status.Unknown;

        #endregion Captured_SOP'status_Flags

        #endregion ID_Header
        #endregion Identity

        #endregion Variables

        /// <summary>
        /// Constructor for updating class with controller objects
        /// </summary>
        /// <param name="objtestcomm">Tester communication configuration object</param>
        public PD2_CTS_Factory_C2(PD_TesterCommCfg objtestcomm)
        {
            // Exceptions during setup are logged and not rethrown, so the object is still created;
            // fields assigned after the failing step keep their initializer values.
            try
            {
                objHelper = objtestcomm;
                // objHelper must be assigned first because the controller and stream service are
                // both read from it; a null config throws here and ends in the catch.
                DevPdCtrl = objHelper.objTester;
                #region PD2
                objdatastrm = objtestcomm.m_StrmSrv;

                // Revision values are pushed to the controller in this order: tester message
                // revision 1 here, then VDM revision 0 and GoodCRC spec revision 1 further down.
                DevPdCtrl.SetTesterMsgRevNum(1);
                // Clears the source PDO list held on the shared config object each time this class
                // is constructed.
                objHelper.Src_PDOs.Clear();
                // Decides later which test path ExecuteComplianceTest_C1 takes: UUT_Cable runs
                // only the cable tests.
                DUTType = ModuleHelper.DUTType;

                // The field initializer value Rp_1_5A is overwritten here: Rp_3A is the default
                // and only RpAssetion == 1 selects Rp_Def. Example: RpAssetion 0 or 2 gives Rp_3A,
                // RpAssetion 1 gives Rp_Def.
                int Temp = ModuleHelper.RpAssetion;
                m_testerRpval = RpValue.Rp_3A;
                if (Temp == 1)
                    m_testerRpval = RpValue.Rp_Def;

                UpdateVI_Vars();
                m_msgList = new List<PDMessage>();
                DevPdCtrl.SetVDMRevNum(0);

                DevPdCtrl.Configure_GoodCRC_SpecRev(1);
                int cclineused = DevPdCtrl.GetCCLineActive();
                if (cclineused == 2)
                    objHelper.CclinePDC = LSADC_Channel.CC2_IMon;

                wvfrmCap = new WaveformCapture();

                // The same seven-argument sink capability call is repeated in
                // ExecuteComplianceTest_C1 before the power tests, so both places must change
                // together.
                DevPdCtrl.SetSinkCapabilities(3, 5, 3, 12, 3, 20, 3);
                #endregion 
            }
            catch (System.Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Normal, "PD2_CTS_Factory_C1-> ConfigStreamer()" + ex, DebLogIdentifier.Console_Display_Normal);
            }
        }

        /// <summary>
        /// Function executes the selected compliance tests
        /// </summary>
        /// <returns>flag indicating success or failure</returns>
        public bool ExecuteComplianceTest_C1()
        {
            // Becomes true only when the whole try body finishes without an exception reaching
            // this method, including when no test is selected.
            bool bRes = false;
            try
            {
                // Cleared before the lookup so a captive status from an earlier run does not carry
                // into this one.
                isCaptiveCab = false;
                // Reads the static port element for test-procedure support from the CTS VIF model.
                // The status is used only if TryGetVIFElementStatus_New accepts it, and only the
                // value Supported marks the cable as captive.
                Status? isCaptive = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_Test_Procedures_Support);
                if (ModuleHelper.TryGetVIFElementStatus_New(isCaptive, null, USB_PD_Module_C2_Enums.Port_DFP_To_UFP, true))
                {
                    if (isCaptive == Status.Supported)
                        isCaptiveCab = true;
                }
                // Index 9 is read only when the calibration list has at least 10 entries, and
                // index 10 only when it has at least 11. With a shorter list the ModuleHelper
                // noise counts keep their previous values.
                if (BeltaRex.PD_Helper.BoardCaliData.NoiseCalData.NoiseCalData.Count >= 10)
                {
                    ModuleHelper.NOISE_5MCount = BeltaRex.PD_Helper.BoardCaliData.NoiseCalData.NoiseCalData[9];
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Normal, string.Format("NOISE_5MCount:{0}", ModuleHelper.NOISE_5MCount), DebLogIdentifier.Console_Display_Normal);
                }
                if (BeltaRex.PD_Helper.BoardCaliData.NoiseCalData.NoiseCalData.Count >= 11)
                {
                    ModuleHelper.NOISE_750kCOUNT = BeltaRex.PD_Helper.BoardCaliData.NoiseCalData.NoiseCalData[10];
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Normal, string.Format("NOISE_750kCOUNT:{0}", ModuleHelper.NOISE_750kCOUNT), DebLogIdentifier.Console_Display_Normal);
                }
                // Counting also resets every selected test case, so previous results are cleared
                // before any group runs; a count of zero skips all groups.
                int selTestCount = GetSelectedComplianceTestCount();
                if (selTestCount > 0)
                {
                    // The retry count is 8 while tests run. It is set to 30 at the end of the
                    // method, outside the try, so that happens after both a normal finish and a
                    // caught exception; the value before the call is not restored.
                    AppFrameWork.FWAppObj.FWHost.RTDataManager.m_retryCount = 8;
                    // Cable DUTs run only the cable group; every other DUT type runs four groups
                    // in a fixed order, with sink capabilities re-applied between the
                    // protocol-specific and power groups.
                    if (DUTType == USBPDDeviceType.UUT_Cable)
                    {
                        ExecuteCabletestCases();
                    }
                    else
                    {
                        ExePhy_LayertestCases();
                        ExeProtocolSpecificTests();
                        DevPdCtrl.SetSinkCapabilities(3, 5, 3, 12, 3, 20, 3);
                        ExePowerTestCases();
                        ExeProtocolProcedureTests();
                    }
                }
                bRes = true;
            }
            catch (System.Exception ex)
            {
                bRes = false;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Normal, "PD2_CTS_Factory_C1-> ConfigStreamer()" + ex, DebLogIdentifier.Console_Display_Normal);
            }
            AppFrameWork.FWAppObj.FWHost.RTDataManager.m_retryCount = 30;
            return bRes;
        }

        /// <summary>
        ///  Function for filtering number of Selected tests that needs to be executed
        /// </summary>
        /// <returns>Tests Count that needs to be executed</returns>
        private int GetSelectedComplianceTestCount()
        {
            // Counts selected entries in ModuleHelper.TestCaseList and calls Reset on each one.
            // Example: five cases with two selected returns 2 and resets those two. If an
            // exception occurs, the count reached so far is returned, which is 0 for a null list.
            int ExecCount = 0;
            try
            {
                List<TestCaseDetails> TesCaseListf = ModuleHelper.TestCaseList;
                for (int x = 0; x < TesCaseListf.Count; x++)
                {
                    if (TesCaseListf[x].IsSelected)
                    {
                        TesCaseListf[x].Reset();
                        ExecCount = ExecCount + 1;
                    }
                }
            }
            catch (System.Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "PD2_CTS_Factory_C1 : GetSelectedComplianceTestCount() -> ", exp);
            }
            return ExecCount;
        }

        #region overrides

        /// <summary>
        /// Function for verifying goodCRC response for messages
        /// </summary>
        /// <param name="msgList">Message list</param>
        /// <param name="msg">Message Type</param>
        /// <param name="sop">SOP type</param>
        /// <param name="isSup">isSupported flag</param>
        /// <param name="secTest">PDSecTest object</param>
        /// <param name="iOccurInd">occurrence number</param>
        public void VerifyGoodCRCResponse(List<PDMessage> msgList, MsgType msg, SOP_TYPE sop, Status? isSup, PDSecTest secTest, int iOccurInd = 0)
        {
            try
            {
                // Looks for tester-sent messages with the given SOP and type and skips the first
                // iOccurInd of them; with iOccurInd 0 the first match is judged, with 1 the
                // second, and so on.
                bool isMsgFound = false;
                int iMsgOccur = 0;
                for (int i = (0); i < msgList.Count; i++)
                {
                    if (msgList[i].IsTesterMsg)
                    {
                        if (msgList[i].sopType == sop && msgList[i].msgType == msg)
                        {
                            if (iMsgOccur < iOccurInd)
                            {
                                iMsgOccur++;
                                continue;
                            }
                            isMsgFound = true;
                            // The acknowledgement is expected in the very next list entry, so any
                            // message captured in between makes the check fail.
                            int iNext = i + 1;
                            bool isGcrc_Fail = false;
                            bool isGcrc_received = false;
                            if (iNext < msgList.Count)
                            {
                                // For SOP' and SOP'' a following GoodCRC counts as received only
                                // when the matched message's power role is not IAmSOP; with IAmSOP
                                // it is treated as a failure.
                                if (msgList[iNext].msgType == MsgType.GoodCRC && (sop == SOP_TYPE.SOP_P || sop == SOP_TYPE.SOP_DP))
                                {
                                    if (msgList[i].msgPwrRole != Port_Power_Role.IAmSOP)
                                    {
                                        isGcrc_received = true;
                                    }
                                    else
                                        isGcrc_Fail = true;
                                }
                                else
                                    if (msgList[iNext].msgType == MsgType.GoodCRC && (sop != SOP_TYPE.SOP_P || sop != SOP_TYPE.SOP_DP))
                                {
                                    isGcrc_received = true;
                                }
                                else
                                {
                                    // Anything other than GoodCRC in the next entry counts as no
                                    // acknowledgement; a reset there also adds the note to check
                                    // the protocol log.
                                    isGcrc_Fail = true;
                                    if (msgList[iNext].msgType == MsgType.SoftReset ||
                                        msgList[iNext].msgType == MsgType.HardReset)
                                    {
                                        secTest.UpdateTestDesc(ERR_STR_VerProtLog);
                                    }
                                }

                            }
                            else
                            {
                                // The matched message is the last entry, so no GoodCRC was
                                // captured.
                                isGcrc_Fail = true;
                            }

                            // Verdict table: acknowledged with Supported passes, and acknowledged
                            // with UnSupported fails with an explanatory text. Not acknowledged
                            // with Supported fails, and not acknowledged with UnSupported passes.
                            // A null or Unknown status writes no result.
                            if (isGcrc_received)
                            {
                                if (isSup == Status.Supported)
                                    secTest.UpdateTestResult(TestResult.Pass);
                                else
                                    if (isSup == Status.UnSupported)
                                {
                                    secTest.UpdateTestResult(TestResult.Fail);
                                    secTest.UpdateTestDesc(string.Format("DUT sent GoodCRC response for {0} message initiated by Tester, that is not acceptable as per test procedure. VIF field {1} value is {2}", msg.DeclaredName(), GetVIFDescriptionForSOPType(sop), isSup?.DeclaredName()));
                                }

                            }
                            else
                            if (isGcrc_Fail)
                            {
                                if (isSup == Status.Supported)
                                {
                                    secTest.UpdateTestResult(TestResult.Fail);
                                    secTest.UpdateTestDesc(string.Format("UUT failed to respond GoodCRC for {0} message initiated by Tester.{1} value is {2}", msg.DeclaredName(), GetVIFDescriptionForSOPType(sop), isSup?.DeclaredName()));
                                }

                                else
                                    if (isSup == Status.UnSupported)
                                    secTest.UpdateTestResult(TestResult.Pass);
                            }
                            // Only the first matching occurrence after the skipped ones is judged;
                            // later matches are ignored.
                            break;
                        }
                    }
                }
                // Written only when no tester message matched at the requested occurrence.
                if (!isMsgFound)
                {
                    secTest.UpdateTestResult(TestResult.Warning);
                    secTest.UpdateTestDesc(ERR_STR_NoCap_Rerun);
                }
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "ComplianceTest : VerifyGoodCRCResponse() -> ", ex);
            }
        }

        /// <summary>
        /// Function for verifying goodCRC response for messages
        /// </summary>
        /// <param name="msgList">Message list</param>
        /// <param name="msg">Message Type</param>
        /// <param name="sop">SOP type</param>
        /// <param name="isSup">isSupported flag</param>
        /// <param name="secTest">PDSecTest object</param>
        /// <param name="iOccurInd">occurrence number</param>
        public void VerifyGoodCRCResponse_CABLE(List<PDMessage> msgList, MsgType msg, SOP_TYPE sop, Status? isSup, PDSecTest secTest, int iOccurInd = 0)
        {
            try
            {
                // Only entries whose VDM command type equals this filter are considered: ID for
                // Vendor_Defined and INIT for every other type. Unlike VerifyGoodCRCResponse, the
                // sender of the entry is not checked.
                VDM_CMD_Type VdmCmdtyp = VDM_CMD_Type.INIT;
                if (msg == MsgType.Vendor_Defined)
                    VdmCmdtyp = VDM_CMD_Type.ID;
                bool isMsgFound = false;
                int iMsgOccur = 0;
                for (int i = (0); i < msgList.Count; i++)
                {
                    if (msgList[i].vdmCmdType == VdmCmdtyp)
                        if (msgList[i].sopType == sop && msgList[i].msgType == msg)
                        {
                            if (iMsgOccur < iOccurInd)
                            {
                                iMsgOccur++;
                                continue;
                            }
                            isMsgFound = true;
                            int iNext = i + 1;
                            bool isGcrc_Fail = false;
                            if (iNext < msgList.Count)
                            {
                                // A GoodCRC in the next entry passes for Supported and fails for
                                // UnSupported; any other status gives a Warning that vendor info
                                // was not found.
                                if (msgList[iNext].msgType == MsgType.GoodCRC)
                                {
                                    if (isSup == Status.Supported)
                                        secTest.UpdateTestResult(TestResult.Pass);
                                    else
                                        if (isSup == Status.UnSupported)
                                        secTest.UpdateTestResult(TestResult.Fail);
                                    else
                                    {
                                        secTest.UpdateTestResult(TestResult.Warning);
                                        secTest.UpdateTestDesc(ERR_STR_VI_NotFound);
                                    }
                                }
                                else
                                {
                                    // A missing GoodCRC fails for Supported and passes for
                                    // UnSupported. Other status values write no result here,
                                    // unlike the GoodCRC case above.
                                    isGcrc_Fail = true;
                                    if (msgList[iNext].msgType == MsgType.SoftReset ||
                                        msgList[iNext].msgType == MsgType.HardReset)
                                    {
                                        secTest.UpdateTestDesc(ERR_STR_VerProtLog);
                                    }
                                }
                            }
                            else
                            {
                                isGcrc_Fail = true;
                            }

                            if (isGcrc_Fail)
                            {
                                if (isSup == Status.Supported)
                                {
                                    secTest.UpdateTestResult(TestResult.Fail);
                                }

                                else
                                    if (isSup == Status.UnSupported)
                                    secTest.UpdateTestResult(TestResult.Pass);
                            }
                            // Stops after judging the first qualifying occurrence.
                            break;

                        }
                }
                if (!isMsgFound)
                {
                    secTest.UpdateTestResult(TestResult.Warning);
                    secTest.UpdateTestDesc(ERR_STR_NoCap_Rerun);
                }
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "ComplianceTest : VerifyGoodCRCResponse_CABLE() -> ", ex);
            }
        }

        /// <summary>
        /// Function for verifying response msg for messages
        /// </summary>
        /// <param name="msgList">Message list</param>
        /// <param name="msg">Message Type</param>
        /// <param name="sop">SOP type</param>
        /// <param name="isSup">isSupported flag</param>
        /// <param name="secTest">PDSecTest object</param>
        /// <param name="iOccurInd">occurrence number</param>
        public void VerifyMsgResponse(List<PDMessage> msgList, MsgType msg, SOP_TYPE sop, SelectStatus isSup, PDSecTest secTest, int iOccurInd)
        {
            try
            {
                // Expects the sequence tester message, GoodCRC, then a DUT response. Each break in
                // that chain is judged separately against the support status below.
                bool isMsgFound = false;
                int iMsgOccur = 0;
                for (int i = (0); i < msgList.Count; i++)
                {
                    if (msgList[i].IsTesterMsg)
                    {
                        if (msgList[i].sopType == sop && msgList[i].msgType == msg)
                        {
                            if (iMsgOccur < iOccurInd)
                            {
                                iMsgOccur++;
                                continue;
                            }
                            isMsgFound = true;
                            int iNext = i + 1;

                            if (iNext < msgList.Count)
                            {
                                if (msgList[iNext].msgType == MsgType.GoodCRC)
                                {
                                    int iMsgNext = iNext + 1;
                                    if (iMsgNext < msgList.Count)
                                    {
                                        if (!msgList[iMsgNext].IsTesterMsg)
                                        {
                                            // The accepted DUT replies are Soft_Reset,
                                            // Not_Supported, Accept and Hard_Reset. Any of them
                                            // passes for Supported and fails for UnSupported.
                                            if ((msgList[iMsgNext].msgType == MsgType.Soft_Reset || msgList[iMsgNext].msgType == MsgType.Not_Supported ||
                                                msgList[iMsgNext].msgType == MsgType.Accept) || (msgList[iMsgNext].msgType == MsgType.Hard_Reset))
                                            {
                                                if (isSup == SelectStatus.Supported)
                                                    secTest.UpdateTestResult(TestResult.Pass);
                                                else
                                                    if (isSup == SelectStatus.UnSupported)
                                                    secTest.UpdateTestResult(TestResult.Fail);
                                                else
                                                {
                                                    secTest.UpdateTestResult(TestResult.Warning);
                                                    secTest.UpdateTestDesc(ERR_STR_VI_NotFound);
                                                }
                                            }
                                            else
                                            {
                                                // The DUT answered with a type outside the accepted
                                                // set. This fails for Supported with the
                                                // unexpected-message text and passes for
                                                // UnSupported.
                                                if (isSup == SelectStatus.Supported)
                                                {
                                                    secTest.UpdateTestResult(TestResult.Fail);
                                                    secTest.UpdateTestDesc(ERR_STR_UnExpMsg_FrmUUT);
                                                }
                                                else
                                                    if (isSup == SelectStatus.UnSupported)
                                                    secTest.UpdateTestResult(TestResult.Pass);
                                                else
                                                {
                                                    secTest.UpdateTestResult(TestResult.Warning);
                                                    secTest.UpdateTestDesc(ERR_STR_VI_NotFound);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // The entry after the GoodCRC is another tester
                                            // message, which is treated the same as the DUT not
                                            // answering.
                                            if (isSup == SelectStatus.Supported)
                                            {
                                                secTest.UpdateTestResult(TestResult.Fail);
                                                secTest.UpdateTestDesc(ERR_STR_NoResp_FrmUUT);
                                            }
                                            else
                                                if (isSup == SelectStatus.UnSupported)
                                                secTest.UpdateTestResult(TestResult.Pass);
                                            else
                                            {
                                                secTest.UpdateTestResult(TestResult.Warning);
                                                secTest.UpdateTestDesc(ERR_STR_VI_NotFound);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The list ends right after the GoodCRC, which is also
                                        // treated as no response.
                                        if (isSup == SelectStatus.Supported)
                                        {
                                            secTest.UpdateTestResult(TestResult.Fail);
                                            secTest.UpdateTestDesc(ERR_STR_NoResp_FrmUUT);
                                        }
                                        else
                                            if (isSup == SelectStatus.UnSupported)
                                            secTest.UpdateTestResult(TestResult.Pass);
                                        else
                                        {
                                            secTest.UpdateTestResult(TestResult.Warning);
                                            secTest.UpdateTestDesc(ERR_STR_VI_NotFound);
                                        }
                                    }
                                }
                                else
                                {
                                    // A missing GoodCRC fails whatever the support status is. The
                                    // unexpected-message text is added when the entry came from
                                    // the DUT, and the protocol-log text when it is a reset.
                                    secTest.UpdateTestResult(TestResult.Fail);
                                    if (!msgList[iNext].IsTesterMsg)
                                    {
                                        secTest.UpdateTestDesc(ERR_STR_UnExpMsg_FrmUUT);
                                    }
                                    if (msgList[iNext].msgType == MsgType.SoftReset ||
                                        msgList[iNext].msgType == MsgType.HardReset)
                                    {
                                        secTest.UpdateTestDesc(ERR_STR_VerProtLog);
                                    }
                                }
                            }
                            else
                            {
                                // Fails because the matched message is the last captured entry.
                                secTest.UpdateTestResult(TestResult.Fail);
                                secTest.UpdateTestDesc(ERR_STR_NoGcrc_FrmUUT);
                            }
                            break;
                        }
                    }
                }
                if (!isMsgFound)
                {
                    secTest.UpdateTestResult(TestResult.Warning);
                    secTest.UpdateTestDesc(ERR_STR_NoCap_Rerun);
                }
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "ComplianceTest : VerifyMsgResponse() -> ", ex);
            }
        }

        /// <summary>
        /// Function for verifying response msg for messages
        /// </summary>
        /// <param name="msgList">Message list</param>
        /// <param name="msg">Message Type</param>
        /// <param name="sop">SOP type</param>
        /// <param name="isSup">isSupported flag</param>
        /// <param name="secTest">PDSecTest object</param>
        /// <param name="iOccurInd">occurrence number</param>
        /// <param name="vdmType">Expected VDM command type of the response</param>
        public void VerifyMsgResponse_CABLE(List<PDMessage> msgList, MsgType msg, SOP_TYPE sop, SelectStatus isSup, PDSecTest secTest, int iOccurInd, VDM_CMD_Type vdmType)
        {
            try
            {
                // Uses the same filter as VerifyGoodCRCResponse_CABLE: ID command type for
                // Vendor_Defined and INIT otherwise, so a matched SoftReset must carry INIT.
                VDM_CMD_Type VdmCmdtyp = VDM_CMD_Type.INIT;
                if (msg == MsgType.Vendor_Defined)
                    VdmCmdtyp = VDM_CMD_Type.ID;
                bool isMsgFound = false;
                int iMsgOccur = 0;
                for (int i = (0); i < msgList.Count; i++)
                {
                    if (msgList[i].vdmCmdType == VdmCmdtyp)
                        if (msgList[i].sopType == sop && msgList[i].msgType == msg)
                        {
                            if (iMsgOccur < iOccurInd)
                            {
                                iMsgOccur++;
                                continue;
                            }
                            isMsgFound = true;
                            // For a SoftReset the whole rest of the list is searched for any VDM
                            // message, not just the next entries. Finding one passes for Supported
                            // and fails for UnSupported. Finding none gives the opposite verdicts.
                            if (msgList[i].msgType == MsgType.SoftReset)
                            {
                                int iNxt1 = i + 1;
                                bool isVDM = false;
                                for (int iNxt = iNxt1; iNxt < msgList.Count; iNxt++)
                                {
                                    if (msgList[iNxt].msgType == MsgType.VDM)
                                    {
                                        isVDM = true;
                                        if (isSup == SelectStatus.Supported)
                                            secTest.UpdateTestResult(TestResult.Pass);
                                        else
                                            if (isSup == SelectStatus.UnSupported)
                                            secTest.UpdateTestResult(TestResult.Fail);

                                        break;

                                    }
                                }
                                if (!isVDM)
                                {
                                    if (isSup == SelectStatus.UnSupported)
                                        secTest.UpdateTestResult(TestResult.Pass);
                                    else
                                        if (isSup == SelectStatus.Supported)
                                        secTest.UpdateTestResult(TestResult.Fail);
                                    break;
                                }
                            }
                            else
                            {
                                // For other messages the expected sequence is tester message,
                                // GoodCRC, then a Vendor_Defined reply whose command type is not
                                // ID.
                                int iNxt1 = i + 1;

                                if (iNxt1 < msgList.Count)
                                {
                                    if (msgList[iNxt1].msgType == MsgType.GoodCRC)
                                    {

                                        int iNxt2 = iNxt1 + 1;
                                        if (iNxt2 < msgList.Count)
                                        {
                                            // When such a reply exists, both Supported and
                                            // UnSupported pass only if its command type equals
                                            // vdmType. Example: vdmType ACK with a NAK reply fails
                                            // either way.
                                            if (msgList[iNxt2].msgType == MsgType.Vendor_Defined && msgList[iNxt2].vdmCmdType != VDM_CMD_Type.ID)
                                            {
                                                if (isSup == SelectStatus.Supported)
                                                {
                                                    if (vdmType == msgList[iNxt2].vdmCmdType)
                                                        secTest.UpdateTestResult(TestResult.Pass);
                                                    else
                                                        secTest.UpdateTestResult(TestResult.Fail);
                                                }
                                                else
                                                    if (isSup == SelectStatus.UnSupported)
                                                {
                                                    if (vdmType == msgList[iNxt2].vdmCmdType)
                                                        secTest.UpdateTestResult(TestResult.Pass);
                                                    else
                                                        secTest.UpdateTestResult(TestResult.Fail);
                                                }
                                                else
                                                {
                                                    secTest.UpdateTestResult(TestResult.Warning);
                                                    secTest.UpdateTestDesc(ERR_STR_VI_NotFound);
                                                }
                                            }
                                            else
                                            {
                                                // The third entry is not a non-ID Vendor_Defined
                                                // reply, so it counts as no response: Fail for
                                                // Supported, Pass for UnSupported.
                                                if (isSup == SelectStatus.Supported)
                                                {
                                                    secTest.UpdateTestResult(TestResult.Fail);
                                                    secTest.UpdateTestDesc(ERR_STR_NoResp_FrmUUT);
                                                }
                                                else
                                                    if (isSup == SelectStatus.UnSupported)
                                                {
                                                    secTest.UpdateTestResult(TestResult.Pass);
                                                }
                                                else
                                                {
                                                    secTest.UpdateTestResult(TestResult.Warning);
                                                    secTest.UpdateTestDesc(ERR_STR_VI_NotFound);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // The list ends after the GoodCRC, which is judged the
                                            // same as no response.
                                            if (isSup == SelectStatus.Supported)
                                            {
                                                secTest.UpdateTestResult(TestResult.Fail);
                                                secTest.UpdateTestDesc(ERR_STR_NoResp_FrmUUT);
                                            }
                                            else
                                                if (isSup == SelectStatus.UnSupported)
                                                secTest.UpdateTestResult(TestResult.Pass);
                                            else
                                            {
                                                secTest.UpdateTestResult(TestResult.Warning);
                                                secTest.UpdateTestDesc(ERR_STR_VI_NotFound);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The entry after the matched message is not a GoodCRC, so
                                        // the test fails regardless of support status, with extra
                                        // text for DUT-sent entries or resets.
                                        secTest.UpdateTestResult(TestResult.Fail);
                                        if (!msgList[iNxt1].IsTesterMsg)
                                        {
                                            secTest.UpdateTestDesc(ERR_STR_UnExpMsg_FrmUUT);
                                        }
                                        if (msgList[iNxt1].msgType == MsgType.SoftReset ||
                                            msgList[iNxt1].msgType == MsgType.HardReset)
                                        {
                                            secTest.UpdateTestDesc(ERR_STR_VerProtLog);
                                        }
                                    }
                                }
                                else
                                {
                                    // Fails with the no-GoodCRC text because the matched message
                                    // is the last entry.
                                    secTest.UpdateTestResult(TestResult.Fail);
                                    secTest.UpdateTestDesc(ERR_STR_NoGcrc_FrmUUT);
                                }
                            }
                            // Stops after the first qualifying occurrence in both the SoftReset
                            // and the normal branch.
                            break;
                        }
                }
                if (!isMsgFound)
                {
                    secTest.UpdateTestResult(TestResult.Warning);
                    secTest.UpdateTestDesc(ERR_STR_NoCap_Rerun);
                }
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "ComplianceTest : VerifyMsgResponse() -> ", ex);
            }
        }

        /// <summary>
        /// Function for verifying msg Id is incrementing from msgs sent from UUT with Cable_Rest in between
        /// </summary>
        /// <param name="msgList">Message list</param>
        /// <param name="msg">Message Type</param>
        /// <param name="sop">SOP type</param>
        /// <param name="isSup">isSupported flag</param>
        /// <param name="secTest">PDSecTest object</param>
        /// <param name="iOccurInd">occurrence number</param>
        public void VerifyMsgIdIncWithCableRest(List<PDMessage> msgList, MsgType msg, SOP_TYPE sop, SelectStatus isSup, PDSecTest secTest, int iOccurInd)
        {
            try
            {
                bool isMsgFound = false;
                int iMsgid = 0;
                int iMsgOccur = 0;
                // Finds the starting DUT message: the first non-GoodCRC entry not sent by the
                // tester whose next entry has a different type. Example: two back-to-back DUT
                // entries of the same type at indexes 0 and 1 followed by a GoodCRC makes index 1
                // the start.
                for (int i = (0); i < msgList.Count; i++)
                {
                    if (msgList[i].msgType != MsgType.GoodCRC && msgList[i].IsTesterMsg == false)
                    {
                        if (i + 1 < msgList.Count && msgList[i].msgType == msgList[i + 1].msgType)
                            continue;
                        else
                        {
                            isMsgFound = true;
                            iMsgid = msgList[i].msgID;
                            iMsgOccur = i;
                            break;
                        }
                    }
                }
                // If no start was found, iMsgOccur stays 0; the check below still runs from index
                // 1, and the Warning is written after it.
                int prevRecMsgInd = 0;
                for (int i = (iMsgOccur + 1); i < msgList.Count; i++)
                {
                    // A soft or hard reset sets the reference ID back to 0, and it does so before
                    // this same entry is itself checked below.
                    if (msgList[i].msgType == MsgType.SoftReset || msgList[i].msgType == MsgType.HardReset)
                    {
                        iMsgid = 0;
                    }
                    // Only DUT-sent entries other than GoodCRC and cable resets are checked, so
                    // cable resets in between do not break the sequence.
                    if (msgList[i].msgType != MsgType.GoodCRC && msgList[i].msgType != MsgType.CBL_Reset && msgList[i].IsTesterMsg == false)
                    {
                        // IDs wrap from 7 to 0; every other reference expects reference plus one.
                        // Example: reference 6 and ID 7 passes, reference 7 and ID 0 passes,
                        // reference 7 and ID 3 fails.
                        if (iMsgid == 7)
                        {
                            if (msgList[i].msgID == 0)
                            {
                                secTest.UpdateTestResult(TestResult.Pass);
                            }
                            else
                            {
                                secTest.UpdateTestResult(TestResult.Fail);
                            }
                            // The reference follows the observed ID even after a failure, so one
                            // wrong ID does not make every later message fail.
                            iMsgid = msgList[i].msgID;
                        }
                        else
                        {
                            if (msgList[i].msgID == iMsgid + 1)
                            {
                                secTest.UpdateTestResult(TestResult.Pass);
                            }
                            else
                            {
                                // A mismatch is not failed when this DUT entry directly follows
                                // the previous checked DUT entry. Example: a previous entry at
                                // index 4 and this one at 5 writes no result, while this one at 6
                                // writes Fail.
                                if (i != prevRecMsgInd + 1)
                                {
                                    secTest.UpdateTestResult(TestResult.Fail);
                                }
                            }
                            iMsgid = msgList[i].msgID;
                        }
                        // Remembers where the last checked DUT message was, for the back-to-back
                        // rule above.
                        prevRecMsgInd = i;
                    }
                }
                if (!isMsgFound)
                {
                    secTest.UpdateTestResult(TestResult.Warning);
                    secTest.UpdateTestDesc(ERR_STR_NoCap_Rerun);
                }
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "ComplianceTest : VerifyGoodCRCResponse() -> ", ex);
            }
        }

        /// <summary>
        /// Function for verifying msg Id is incrementing from msgs sent from UUT with Cable_Rest in between
        /// </summary>
        /// <param name="msgList">Message list</param>
        /// <param name="msg">Message Type</param>
        /// <param name="sop">SOP type</param>
        /// <param name="isSup">isSupported flag</param>
        /// <param name="secTest">PDSecTest object</param>
        /// <param name="iOccurInd">occurrence number</param>
        /// <param name="Vdmcmd">VDM Cmd type</param>
        public void VerifyMsgIdIncWithCableRest_CABLE(List<PDMessage> msgList, MsgType msg, SOP_TYPE sop, SelectStatus isSup, PDSecTest secTest, int iOccurInd, VDM_CMD_Type Vdmcmd)
        {
            try
            {
                bool isMsgFound = false;
                int iMsgid = 0;
                int iMsgOccur = 0;
                // For HardReset, the first HardReset whose entry three places later has the
                // requested VDM command type is judged. Example: a HardReset at index 2 qualifies
                // only if index 5 carries Vdmcmd.
                if (msg == MsgType.HardReset)
                {
                    for (int i = (0); i < msgList.Count; i++)
                    {
                        if (msgList[i].msgType == MsgType.HardReset)
                        {
                            if (i + 3 < msgList.Count)
                            {
                                if (msgList[i + 3].vdmCmdType == Vdmcmd)
                                {
                                    isMsgFound = true;
                                    // A HardReset with ID 0 passes only for Supported, and a
                                    // non-zero ID passes only for UnSupported. Any other status
                                    // value fails instead of warning.
                                    if (msgList[i].msgID == 0)
                                    {
                                        if (isSup == SelectStatus.Supported)
                                            secTest.UpdateTestResult(TestResult.Pass);
                                        else
                                            secTest.UpdateTestResult(TestResult.Fail);
                                    }
                                    else
                                    {
                                        if (isSup == SelectStatus.UnSupported)
                                            secTest.UpdateTestResult(TestResult.Pass);
                                        else
                                            secTest.UpdateTestResult(TestResult.Fail);
                                    }
                                    // HardResets without a matching entry three places later are
                                    // passed over, and the search stops at the first one that
                                    // qualifies.
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Finds the requested occurrence of the message type from any sender and SOP,
                    // then judges the ID of the first later entry with the requested VDM command
                    // type.
                    for (int i = (0); i < msgList.Count; i++)
                    {
                        if (msgList[i].msgType == msg)
                        {
                            if (iMsgOccur < iOccurInd)
                            {
                                iMsgOccur++;
                                continue;
                            }
                            isMsgFound = true;
                            iMsgid = msgList[i].msgID;
                            iMsgOccur = i;
                            break;

                        }
                    }
                    for (int i = (iMsgOccur + 1); i < msgList.Count; i++)
                    {
                        // ID 0 passes for Supported and a non-zero ID passes for UnSupported. If
                        // no later entry matches, no result is written and no Warning either,
                        // because the message itself was found.
                        if (msgList[i].vdmCmdType == Vdmcmd)
                        {
                            if (msgList[i].msgID == 0)
                            {
                                if (isSup == SelectStatus.Supported)
                                    secTest.UpdateTestResult(TestResult.Pass);
                                else
                                    secTest.UpdateTestResult(TestResult.Fail);
                            }
                            else
                            {
                                if (isSup == SelectStatus.UnSupported)
                                    secTest.UpdateTestResult(TestResult.Pass);
                                else
                                    secTest.UpdateTestResult(TestResult.Fail);
                            }
                            break;
                        }
                    }
                }
                if (!isMsgFound)
                {
                    secTest.UpdateTestResult(TestResult.Warning);
                    secTest.UpdateTestDesc(ERR_STR_NoCap_Rerun);
                }
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "ComplianceTest : VerifyGoodCRCResponse() -> ", ex);
            }
        }

        /// <summary>
        /// Function for Verifying MessageID in tester messages are incremented
        /// </summary>
        /// <param name="msgList">Tester Message List</param>
        /// <param name="msg">message type</param>
        /// <param name="vdmcmd">VDM Cmd type</param>
        /// <param name="secTest">PDSecTest object</param>
        /// <param name="countTotests">Count to for total tests executed</param>
        public bool VerifyTesterMsgID_Cable(List<PDMessage> msgList, MsgType msg, VDM_CMD_Type vdmcmd, PDSecTest secTest, int countTotests)
        {
            // Returns true only when two neighbouring collected tester IDs are equal; an exception
            // returns the value reached so far.
            bool isNonIncremented = false;

            try
            {
                // Collects the IDs of tester-sent entries with the requested VDM command type,
                // keeping only the first countTotests of them.
                List<int> IndvMessageId = new List<int>();
                int MsgCollected = 0;
                for (int i = (0); i < msgList.Count; i++)
                {
                    if (msgList[i].IsTesterMsg)
                    {
                        if (msgList[i].vdmCmdType == vdmcmd)
                        {
                            if (MsgCollected < countTotests)
                                IndvMessageId.Add(msgList[i].msgID);
                            MsgCollected++;
                        }
                    }
                }

                // Only adjacent pairs are compared for equality, so gaps are not flagged. Example:
                // IDs 0,1,1 return true with a Warning, while 0,2,4 and 3,4,3 return false.
                for (int i = 0; i < IndvMessageId.Count - 1; i++)
                {
                    if (IndvMessageId[i] == IndvMessageId[i + 1])
                    {
                        isNonIncremented = true;
                        secTest.UpdateTestResult(TestResult.Warning);
                        secTest.UpdateTestDesc("Tester Message ID was not incremented. Re-run the test");
                        break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "ComplianceTest : VerifyTesterMsgID_Cable() -> ", ex);
            }
            return isNonIncremented;
        }
        #endregion override

    }
}
