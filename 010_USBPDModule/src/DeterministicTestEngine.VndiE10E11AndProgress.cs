/*
 * Runs one dual-role power role swap check and several progress and capture helpers. The test
 * entry first requires a loaded VIF. It advertises a single 5 V source PDO and mirrors the last
 * source PDO already seen on the CC line as a sink capability. It then simulates a PD contract
 * using a cable-reset firmware group that holds one Soft_Reset, and passes the result object to
 * the validator. The validator finds a PS_RDY, looks for a later PR_Swap, times the gap and grades
 * it against the VIF Requests_PR_Swap_As_Snk field.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Timers;
using SelvaDex;
using TestCaseHelper;
using DPAuxDecoder;
using System.Windows.Forms;
using AppFrameWork;
using BeltaRex;

using Flir.Atlas.Image;
using CalibLibrary;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        public void Validate_TD_PD_VNDI_E10_Dual_Role_Devices_Requests_PR_Swap_as_Sink(PDTestResult testObj)
        {
            ValidateMsgSeq StartSeq;
            try
            {
                // Port A's accumulated message list is the only capture that the validator
                // searches.
                List<PDMessage> TotalProtList = objTstrComm.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList;

                StartSeq = new ValidateMsgSeq(SelvaDex.MsgType.Ctrl_PS_RDY, true);
                // The search for PS_RDY starts at index 0, so it anchors on the PS_RDY that the
                // helper finds first in the capture.
                PDMessage SrcCapmsg = objHelperclass.GetPDMsgFromList(TotalProtList, StartSeq, 0, false);
                PDMessage dutReqSNk = SrcCapmsg;
                // Without a PS_RDY there is no reference point for timing, so the run is marked
                // Incomplete rather than failed.
                if (null == dutReqSNk)
                {
                    testObj.UpdateTestResult(TestResult.Incomplete);
                    testObj.UpdateTestDesc("Incomplete capture, please rerun the test case");
                    return;
                }
                else
                {
                    testObj.MapPacketDetails(dutReqSNk, testObj, null, false);
                    StartSeq = new ValidateMsgSeq(SelvaDex.MsgType.Ctrl_PR_Swap, false);
                    // The PR_Swap search starts at the PS_RDY's global index, so only a PR_Swap
                    // that follows the contract counts.
                    PDMessage PRSwapMsg = objHelperclass.GetPDMsgFromList(TotalProtList, StartSeq, dutReqSNk.ActualGlobalIndex);
                    double dTimeDiff = 0;
                    if (null != PRSwapMsg)
                    {
                        testObj.MapPacketDetails(PRSwapMsg, testObj, null, false);
                        testObj.UpdateTestDesc("PR_Swap message at protocol index " + PRSwapMsg.ActualGlobalIndex);
                        // The gap is measured in seconds, from the end of PS_RDY to the start of
                        // PR_Swap, then scaled to milliseconds. For example, a stop time of 1.200
                        // and a start time of 1.450 give 0.25 S, which becomes 250 ms. If no
                        // PR_Swap is found, dTimeDiff stays 0.
                        dTimeDiff = (PRSwapMsg.dStartTime - dutReqSNk.dStopTime);
                        testObj.UpdateTestDesc("Time difference: " + dTimeDiff.ToString("#0.###") + "S");
                        dTimeDiff *= 1000.0;
                    }

                    // The field is nullable. A null means the VIF does not carry the field, which
                    // is reported as a process error instead of a pass or fail.
                    Status? requestsPrSwapAsSnk = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Requests_PR_Swap_As_Snk);
                    switch (requestsPrSwapAsSnk)
                    {
                        case null: testObj.UpdateTestResult(TestResult.ProcessError);
                            testObj.UpdateTestDesc("VIF field Requests_PR_Swap_As_Snk is missing");
                            break;
                        case Status.Enabled:
                            if (PRSwapMsg == null) //if DUT not initiated the PR_Swap message
                            {
                                testObj.UpdateTestResult(TestResult.ProcessError);
                                testObj.UpdateTestDesc("DUT failed to initiate PR_Swap");
                            }
                            else //Got the PR_Swap message
                            {
                                // With the field enabled, a PR_Swap at 250 ms passes. A PR_Swap at
                                // exactly 500 ms or later fails.
                                if (dTimeDiff < 500)
                                    testObj.UpdateTestResult(TestResult.Passed);
                                else
                                {
                                    testObj.UpdateTestResult(TestResult.ProcessError);
                                    testObj.UpdateTestDesc("PR_Swap is received after 500ms");
                                }
                            }
                            break;
                        // Any non-null status other than Enabled means the DUT should not request
                        // the swap. In that case a missing PR_Swap passes, and so does one
                        // arriving after 500 ms. A PR_Swap at exactly 500 ms fails in both
                        // branches.
                        default:
                            if (PRSwapMsg == null) //if DUT not initiated the PR_Swap message
                                testObj.UpdateTestResult(TestResult.Passed);
                            else//Got the PR_Swap message
                            {
                                if (dTimeDiff > 500)
                                    testObj.UpdateTestResult(TestResult.Passed);
                                else
                                {
                                    testObj.UpdateTestResult(TestResult.ProcessError);
                                    testObj.UpdateTestDesc("DUT initiated PR_Swap");
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged, so the result object keeps whatever was set before
                // the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "DeterministicTestEngine->Validate_TD_PD_VNDI_E10_Dual_Role_Devices_Requests_PR_Swap_as_Sink() " + ex);
            }
        }
        public bool TD_PD_VNDI_E10_Dual_Role_Devices_Requests_PR_Swap_as_Sink(TestCaseDetails testObj)
        {
            bool bRetTestStatus = false;
            try
            {
                // The VIF is checked before any tester setup, because the validator depends on its
                // Requests_PR_Swap_As_Snk field.
                if (ModuleHelper.IsVIFLoaded == false)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                    testObj.TestResultObject.UpdateTestDesc("Could not find Vendor Info file, please load Vendor info file and try again");
                    objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }

                List<PDMessage> BrivatraMsgList = objTstrComm.m_StrmSrv.GetCCLineMsg;
                List<PowerProfile> Src_PDOsDclda = new List<PowerProfile>();
                PowerProfile SRC_PDO = new PowerProfile(5, 0.5);
                SRC_PDO = new PowerProfile(5, 3);
                // The advertised source PDO clears the data-role-swap and USB-communication bits
                // and sets the suspend and dual-role-power bits. It is marked as not externally
                // powered.
                SRC_PDO.dataRoleSwapbitCleared = true;
                SRC_PDO.IsExtPowered = false;
                SRC_PDO.USBCommCapbitCleared = true;
                SRC_PDO.USBSuspendedbitSet = true;
                SRC_PDO.DualRolePowerbitSet = true;
                Src_PDOsDclda.Add(SRC_PDO);
                objTester.SetSourceCapabilities(Src_PDOsDclda, 5, 0.1, 5, 2, 5, 3);
                // The tester-comm PDO list is given the same profile. The finally block below
                // restores it.
                objTstrComm.Src_PDOs.Clear();
                objTstrComm.Src_PDOs.Add(SRC_PDO);

                // PDOs are parsed from CC-line messages captured before this contract. When any
                // exist, the last one defines a dual-role sink capability with the
                // higher-capability bit cleared.
                List<PsTestSelection> RxedPDOs = objHelperclass.GetPDOList_SrcPkt(BrivatraMsgList);
                if (RxedPDOs.Count > 0)
                {
                    Src_PDOsDclda = new List<PowerProfile>();
                    SRC_PDO = new PowerProfile(RxedPDOs[RxedPDOs.Count - 1].Voltage, RxedPDOs[RxedPDOs.Count - 1].Current);
                    SRC_PDO.dataRoleSwapbitCleared = true;
                    SRC_PDO.USBCommCapbitCleared = true;
                    SRC_PDO.HigherCapbitCleared = true;
                    SRC_PDO.DualRolePowerbitSet = true;
                    Src_PDOsDclda.Add(SRC_PDO);
                    objTester.SetSinkCapabilities(Src_PDOsDclda);
                }
                int DisconnectDelay = iPDCDelay;
                List<LSADC_Channel> lstLsAds = new List<LSADC_Channel>();
                // The firmware group is of cable-reset type and carries one message, a Soft_Reset
                // control header.
                FwMsgGrp objFwTestCfg = new FwMsgGrp();
                objFwTestCfg.cfgType = FwMsgCfgType.CableReset;
                FwMsgCfg fwMsgTestCfg = new FwMsgCfg(true, true);
                fwMsgTestCfg.UpdateHeader(SelvaDex.MsgType.Ctrl_Soft_Reset, 1);
                objFwTestCfg.msgList.Add(fwMsgTestCfg);
                objTester.IsTesterCommEn = true;
                ReturnStatus RetVal = objTstrComm.SimulatePDContract(ControllerConfigEnum.CableResetFW, m_RpValue, objFwTestCfg, new Configure_PDC(SelvaDex.MsgType.RawMessage),
                    testObj.DisplayName, false, lstLsAds,true, DisconnectDelay,10,false,false,true,false,false,true,true);
                // When the simulation fails, its own result status and error text are copied to
                // the test, and the service is stopped before returning.
                if (RetVal.Status == false)
                {
                    testObj.TestResultObject.UpdateTestResult(RetVal.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(RetVal.GetError());
                    objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }

                Validate_TD_PD_VNDI_E10_Dual_Role_Devices_Requests_PR_Swap_as_Sink(testObj.TestResultObject);
            }
            catch (Exception ex)
            {
                bRetTestStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "DeterministicTestEngine->TD_PD_VNDI_E10_Dual_Role_Devices_Requests_PR_Swap_as_Sink() " + ex);
            }
            finally
            {
                // This runs on the early returns too, so the tester-comm source list always goes
                // back to a single 5 V, 3 A profile.
                objTstrComm.Src_PDOs.Clear();
                PowerProfile OrgSrcPDO = new PowerProfile(5, 3, true);
                objTstrComm.Src_PDOs.Add(OrgSrcPDO);
            }
            // Paths that reach here include validation and exceptions; the early returns above
            // stop the service themselves.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return bRetTestStatus;
        }

        /// <summary>
        /// The try block is empty, so the method returns null.
        /// </summary>
        public FwMsgGrp Config_Consistency_Tests11()
        {
            FwMsgGrp objFwTestCfg = null;
            try
            {
            }
            catch (Exception ex)
            {
                objFwTestCfg = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "DeterministicTestEngine->Config_Consistency_Tests11() " + ex);
            }
            return objFwTestCfg;
        }

        /// <summary>
        /// The try block is empty, so the method returns false without touching the test object.
        /// </summary>
        public bool TD_PD_VNDI_E11_DisplayPort_Alt_Mode_Modes(TestCaseDetails testObj)
        {
            bool bRetTestStatus = false;
            try
            {
            }
            catch (Exception ex)
            {
                bRetTestStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "DeterministicTestEngine->TD_PD_VNDI_E11_DisplayPort_Alt_Mode_Modes() " + ex);
            }
            return bRetTestStatus;
        }

        /// <summary>
        /// Counts the entries in the module test list whose IsSelected is true. If an exception
        /// occurs partway through, the count reached so far is returned.
        /// </summary>
        private int GetSelectedComplianceTestCount()
        {
            int iSelectedCmplTests = 0;
            try
            {
                List<TestCaseDetails> Tmplst = ModuleHelper.TestCaseList;
                for (int iCount = 0; iCount < Tmplst.Count; iCount++)
                {
                    if (Tmplst[iCount].IsSelected == true)
                        iSelectedCmplTests++;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceFactoryRev3 : GetSelectedComplianceTestCount() -> ", ex);
            }
            return iSelectedCmplTests;
        }

        private void UpdateProgressValueAndStatusMessage(double dProgval, string strStatusMsg)
        {
            try
            {
                // Progress is a percentage of m_iTestCntTotal. For example, 2 of 8 gives 25. A
                // value above the total, or a negative value, leaves the progress bar unchanged.
                if (dProgval <= m_iTestCntTotal)
                {
                    double dTempProgVal = ((dProgval / m_iTestCntTotal) * 100);
                    if (dProgval >= 0)
                        FWAppObj.FWHost.ProgressValue = (int)dTempProgVal;
                }
                // An empty message leaves the current status text in place.
                if (strStatusMsg != "")
                    FWAppObj.FWHost.StatusMessage = strStatusMsg;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceTest : UpdateProgressValueAndStatusMessage() -> ", ex);
            }
        }

        public int GetProtCaptureIndex()
        {
            int iCaptureIndex = -1;
            try
            {
                // The capture index is the current row count of the PacketList results table. It
                // is -1 if the lookup throws.
                iCaptureIndex = (int)FWAppObj.FWHost.ResultsKeeper.GetTable("PacketList").GetTotalRows();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceTest : UpdateProtCaptureIndexIntoTest() -> ", ex);
            }
            return iCaptureIndex;
        }
    }
}
