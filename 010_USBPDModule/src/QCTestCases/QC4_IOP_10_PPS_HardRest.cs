/*
 * Runs a PPS interoperability check in which the tester sends Requests, first to a fixed source
 * capability and then to the first SPR PPS APDO the DUT advertises, with the tester's PPS_Status
 * response setting disabled and a count set for Discover_ID vendor messages. Validate scans the
 * captured CC-line message list from the stream service and anchors on the first matching
 * PPS_Status after the request. From that anchor it measures the time to the next PPS_Status and
 * to the first HardReset. The hard-reset timing and the post-reset sequence go into a child
 * result, and the overall outcome goes into the shared TestResultObject. Tester settings changed
 * at the start are restored before Validate returns, including after an exception.
 */
using System;
using System.Collections.Generic;
using TestCaseHelper;
using BeltaRex;
using SelvaDex;
using System.Windows.Forms;
using AppFrameWork;

namespace USB_PDModule.QCTestCases
{
    class QC4_IOP_10_PPS_HardRest : TestCase
    {
        /// <summary>
        /// Validates the message sequence that follows the hard reset.
        /// </summary>
        Rev3Helper objHelper = null;
        private PD_Controller ObjController = null;
        /// <summary>
        /// Called to read captured packets before the PPS_Status scan.
        /// </summary>
        QC_PPS_Helper PpsHelper = null;
        /// <summary>
        /// Reports exceptions from Configure and Validate against this test case.
        /// </summary>
        QC4_0_Factory ObjQC4 = null;
        public QC4_IOP_10_PPS_HardRest(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            ObjQC4 = new QC4_0_Factory(ObjCommonConfi);
            objHelper = new Rev3Helper();
            ObjController = new PD_Controller();
            PpsHelper = new QC_PPS_Helper();
        }

        /// <summary>
        /// Always reports success; no tester setup is done here, and everything is configured
        /// inside Validate.
        /// </summary>
        public override bool Configure()
        {
            bool bRet = true;

            try
            {
                bRet = true;
            }
            catch (Exception ex)
            {
                bRet = false;
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.Configure);
            }
            return bRet;
        }

        public override PDTestResult Validate()
        {
            bool bRet = false;

            try
            {
                // Both settings changed here are reverted at the end of Validate and in its catch
                // block, so the tester is put back even when a later step throws.
                ObjCommonConfi.objTester.ConfigExtnMsgResponse(MsgType.PPS_Status, C2_CustomCfg.DISABLE);
                ObjCommonConfi.WaitFor(3000);
                ObjCommonConfi.objTester.CfgCnt_Not_To_Send_Packet_Extended(50, MsgType.Extnd_Vendor_Defined, VDM_CMD.VDM_Discover_ID);
                ObjCommonConfi.WaitFor(3000);

                // Start times come from each captured message's dStartTime; the hard-reset delay
                // is printed with Units.s, so these values are treated as seconds.
                double CurrentPacketStartTime = 0.0;
                double PreviousePacketStartTime = 0.0;
                double dTotalRestTime = 0.0;
                double dTempMaxPPSVoltageLimit = 0.0;
                double dTempMinPPSvoltageLimit = 0.0;
                // Child result holding the hard-reset timing and the post-reset sequence verdict.
                // It is added to the case result at the end of every non-exception path, even when
                // the hard-reset check never ran.
                PDTestResult tempPktDetails = new PDTestResult("HardRest Check");
                // Secondary verdict on VBUS recovery; it starts as Pass and is changed only by the
                // sequence-check branches below.
                PDSecTest tempPktPluginDropssec = new PDSecTest("Vbus Recovery Check", "Vbus recovered to 5V", TestResult.Pass);

                bool PPS5VAvailabe = false;
                bool bIsReqPPSIssued = false;
                // Source capabilities collected earlier by QC4_IOP_Helper; index 0 is used for the
                // first, fixed request.
                List<PsTestSelection> PSTestSelectionList = QC4_IOP_Helper.SrcPDOList;

                int nMsgIndex = 0;

                #region Send Request PPS Profile -1 and wait for PPS Status Message
                if (PSTestSelectionList.Count > 0)
                {
                    // Only the first entry that is a programmable SPR supply is used, because the
                    // break at the end of this block stops the scan after it.
                    for (int i = 0; i < PSTestSelectionList.Count; i++)
                    {
                        if (PSTestSelectionList[i].supplytype == PowerSupplyType.eProgrammable && PSTestSelectionList[i].ppsSupplytype == ProgrammablePowerSupplyType.SPR_Supply)
                        {
                            PPS5VAvailabe = true;

                            //To deliver a stable power in second request
                            ObjCommonConfi.objTester.ConfigEload(1, 0, false, 0, false, 0, VCONNLoading.None, true);
                            ObjCommonConfi.WaitFor(500);

                            // The count is captured before the requests, so the PPS_Status search
                            // below looks only at messages captured after this point.
                            int messagecount = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug_Mode_CheckPoint, "iMsgCnt-->>" + (messagecount).ToString(), DebLogIdentifier.DebugLog);
                            // The first Request targets entry 0, at object position PsIndex + 1
                            // because PD object positions are 1-based, with the operating current
                            // at 95% of its CurrentAmp.
                            ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.MSG_HDR, (uint)(PSTestSelectionList[0].PsIndex + 1), //First request
                                PSTestSelectionList[0].Current, PSTestSelectionList[0].CurrentAmp * 0.95, true,
                                true, true, true, Request_Cfg_Type.NoUsbSuspend);
                            ObjCommonConfi.WaitFor(1000);

                            // The second Request selects the PPS APDO at entry i with its own
                            // voltage and current; the PPS_Status that follows it anchors all
                            // later timing.
                            ObjCommonConfi.objTester.RequestPacketSetting_PPS(USbRegCode.PPS_MSG_HDR, (uint)(PSTestSelectionList[i].PsIndex + 1), //Second Request
                                PSTestSelectionList[i].Voltage, PSTestSelectionList[i].Current,
                                false, true, Request_Cfg_Type.Valid_Cap_Mismatch, true, 1);

                            // The acceptance window is asymmetric, -5% and +10% of the requested
                            // voltage. For 5.0 V that gives 4.75 V to 5.5 V. These limits are
                            // used below to match the voltage reported in PPS_Status.
                            dTempMinPPSvoltageLimit = PSTestSelectionList[i].Voltage - (PSTestSelectionList[i].Voltage * 0.05);
                            dTempMaxPPSVoltageLimit = PSTestSelectionList[i].Voltage + (PSTestSelectionList[i].Voltage * 0.10);

                            ObjCommonConfi.WaitFor(1000);

                            PpsHelper.Read_All_Packets_Dynamic_Delay();

                            // Walks only the new messages and stops at the first PPS_Status whose
                            // Output_Voltage falls inside the window. For example, a requested 9.0
                            // gives 8.55 to 9.9, so a reported 9.02 matches.
                            for (int j = messagecount; j < ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count; j++)
                            {
                                if (ObjCommonConfi.m_StrmSrv.GetCCLineMsg[j].msgType == MsgType.PPS_Status)
                                {
                                    PDOElement thisPDOELement = new PDOElement();

                                    UsbPDHelper.TryGetPayloadMsgElement(ObjCommonConfi.m_StrmSrv.GetCCLineMsg[j].PdoList, PDOEnum.Output_Voltage, out thisPDOELement);
                                    // The PPS_Status voltage is accepted when it lies within the
                                    // window around the requested voltage computed above.
                                    if (thisPDOELement.DecValue >= dTempMinPPSvoltageLimit && thisPDOELement.DecValue <= dTempMaxPPSVoltageLimit)
                                    {
                                        bIsReqPPSIssued = true;
                                        // The index and start time of this PPS_Status are the
                                        // reference points for both searches below.
                                        nMsgIndex = j;

                                        PreviousePacketStartTime = ObjCommonConfi.m_StrmSrv.GetCCLineMsg[j].dStartTime;
                                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Pass);
                                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Tester sends Request message to first PPS APDO supply advertised by DUT");
                                        ObjTestCaseDetails.TestResultObject.MapPacketDetails(ObjCommonConfi.m_StrmSrv.GetCCLineMsg[j]);
                                        break;
                                    }
                                }

                            }

                            if (bIsReqPPSIssued)
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Pass);

                            // Leaves the outer loop whether or not a matching PPS_Status was seen,
                            // so at most one PPS APDO is tried.
                            break;
                        }
                    }
                }
                #endregion

                // There are three outcomes: no SPR PPS APDO advertised is a Fail, an APDO without
                // a matching PPS_Status is a Warning, and only a matched request continues into
                // the timing checks.
                if (PPS5VAvailabe)
                {
                    if (bIsReqPPSIssued)
                    {
                        // Idle period that gives the DUT's PPS timeout time to run before the
                        // captured list is scanned again.
                        ObjCommonConfi.WaitFor(20000);

                        #region Check for Next PPS Status message Time for PPS Req msg start time
                        bool bIsPPSStatusMsgFound = false;
                        PDMessage thisMsg;
                        // Scans forward from just after the anchor for the next PPS_Status. If a
                        // Soft_Reset or HardReset comes first, the scan ends and no gap is
                        // measured.
                        for (int i = nMsgIndex + 1; i < ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count; i++)
                        {
                            thisMsg = ObjCommonConfi.m_StrmSrv.GetCCLineMsg[i];


                            if (thisMsg.msgType == MsgType.PPS_Status)
                            {
                                bIsPPSStatusMsgFound = true;
                                CurrentPacketStartTime = thisMsg.dStartTime;

                                break;
                            }
                            else if (thisMsg.msgType == MsgType.Soft_Reset || thisMsg.msgType == MsgType.HardReset)
                            {
                                break;
                            }
                        }
                        if (bIsPPSStatusMsgFound)
                        {
                            // Gap from the anchor to the next PPS_Status. For example, an anchor
                            // at 4.0 and a next PPS_Status at 16.0 give 12.0, which is below 20.0,
                            // so the result becomes a Warning asking for a rerun; a gap of 25.0
                            // keeps Pass.
                            dTotalRestTime = CurrentPacketStartTime - PreviousePacketStartTime;
                            if (dTotalRestTime < 20.0)
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Warning);

                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Tester initiate Reqest message within 20 seconds, Power cycle the tester and rerun");
                            }
                            else
                            {
                                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Pass);
                            }
                        }
                        #endregion

                        #region Check for Hard Reset generated after PPS Timeout between previous PPS Request and New PPS Request
                        bool bIsHardRstMsgFound = false;
                        PDMessage theHardRstMsg = null;
                        int HardRstMsgIndex = 0;
                        // The upper bound is fixed once, so the sequence check below sees the same
                        // range as this search even if more messages arrive.
                        int nEndCount = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                        // Starts at the anchor itself, which is a PPS_Status, so the first
                        // HardReset after it is the one taken.
                        for (int i = nMsgIndex; i < nEndCount; i++)
                        {
                            if (ObjCommonConfi.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.HardReset)
                            {
                                bIsHardRstMsgFound = true;
                                theHardRstMsg = ObjCommonConfi.m_StrmSrv.GetCCLineMsg[i];
                                HardRstMsgIndex = i;
                                break;
                            }
                        }
                        if (bIsHardRstMsgFound)
                        {
                            // Delay from the anchor PPS_Status to the hard reset. For example, an
                            // anchor at 4.0 and a HardReset at 21.5 give 17.5, which fails if it
                            // exceeds tPPSTimeoutMax and passes otherwise.
                            double Diff = theHardRstMsg.dStartTime - PreviousePacketStartTime;
                            tempPktDetails.MapPacketDetails(Diff, tempPktDetails);
                            if (Diff > PDSpecLimits.tPPSTimeoutMax)
                            {
                                tempPktDetails.UpdateTestResult(TestResult.Fail);
                                tempPktDetails.UpdateTestDesc("DUT initiated HardReset message after [" + ModuleHelper.FormatTime(Diff, Units.s) + "s] " + "Limit:[<15s]");
                            }
                            else
                            {

                                tempPktDetails.UpdateTestResult(TestResult.Pass);
                                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("HardRest message is found, at time : " + theHardRstMsg.dStartTime.ToString());
                            }

                            // Checks the messages from the HardReset up to nEndCount against the
                            // expected DRD sequence and writes the verdict into tempPktDetails,
                            // which the branches below read.
                            objHelper.Validate_PDC_Tester_QC4_IOP(tempPktDetails, ObjCommonConfi.m_StrmSrv.GetCCLineMsg, ControllerConfigEnum.DRD, HardRstMsgIndex, nEndCount, true);
                            // An overall Pass wins. Otherwise the secondary result sets the VBUS
                            // recovery verdict, and the child is marked Fail only when the
                            // secondary result is neither Pass nor Fail.
                            if (tempPktDetails.TestResult == TestResult.Pass)
                            {
                                tempPktDetails.UpdateTestResult(TestResult.Pass);
                                tempPktDetails.UpdateTestDesc("DUT sent the expected sequence after Hardreset message");
                            }
                            else if (tempPktDetails.SecTestResult == TestResult.Pass)
                            {
                                tempPktPluginDropssec.UpdateTestDesc("Vbus recovered to 5V");
                                tempPktPluginDropssec.UpdateTestResult(TestResult.Pass);
                            }
                            else if (tempPktDetails.SecTestResult == TestResult.Fail)
                            {
                                tempPktPluginDropssec.UpdateTestDesc("Vbus was not recovered to 5V, Verify the capture and re-run if required");
                                tempPktPluginDropssec.UpdateTestResult(TestResult.Fail);
                            }
                            else
                            {
                                tempPktDetails.UpdateTestResult(TestResult.Fail);
                                tempPktDetails.UpdateTestDesc("DUT not sent the expected sequence after Hardreset message, Please refer the protocol sequence and confirm the failure");
                            }
                        }
                        else
                        {
                            tempPktDetails.UpdateTestResult(TestResult.Fail);
                            tempPktDetails.UpdateTestDesc("DUT failed to send HardReset message, Verify the protocol capture and re-run");
                        }
                        #endregion
                    }
                    else
                    {
                        // Reached when an SPR PPS APDO exists but no PPS_Status within the voltage
                        // window followed the request.
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Warning);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Request message was not initiated by Tester, Power cycle the tester and re-run the test");
                    }
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("DUT does not advertise any PPS APDO's in its source capability.");
                }

                ObjTestCaseDetails.TestResultObject.AddTest(tempPktDetails);
            }
            catch (Exception ex)
            {
                // Restores the PPS_Status response and sets the Discover_ID count to
                // byte.MinValue, which is 0, before the exception is reported.
                ObjCommonConfi.objTester.ConfigExtnMsgResponse(MsgType.PPS_Status, C2_CustomCfg.ENABLE);
                ObjCommonConfi.WaitFor(1000);
                ObjCommonConfi.objTester.CfgCnt_Not_To_Send_Packet_Extended(byte.MinValue, MsgType.Extnd_Vendor_Defined, VDM_CMD.VDM_Discover_ID);
                ObjCommonConfi.WaitFor(1000);
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.Validate);
            }
            // Same restore on the normal path; it also runs after the catch block, because the
            // exception is not rethrown.
            ObjCommonConfi.objTester.ConfigExtnMsgResponse(MsgType.PPS_Status, C2_CustomCfg.ENABLE);
            ObjCommonConfi.WaitFor(1000);
            ObjCommonConfi.objTester.CfgCnt_Not_To_Send_Packet_Extended(byte.MinValue, MsgType.Extnd_Vendor_Defined, VDM_CMD.VDM_Discover_ID);
            ObjCommonConfi.WaitFor(1000);
            // Returns the shared result object that the branches above updated.
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
