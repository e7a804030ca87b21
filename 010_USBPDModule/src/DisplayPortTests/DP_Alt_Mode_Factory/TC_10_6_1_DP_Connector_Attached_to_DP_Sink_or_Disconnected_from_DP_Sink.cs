#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using AppFrameWork;

using NorveVo;
using NorveVo.AMS_validation;

using SelvaDex;

using TestCaseHelper;

using USB_PDModule.USBPD_Rev2;
#endregion


namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// It covers the following test cases from spec version 2.0 
    /// 10.6.1-DisplayPort Connector Attached to DisplayPort Sink
    /// 10.6.3-DisplayPort Connector Disconnect from DisplayPort Sink
    /// </summary>
    class TC_10_6_1_DP_Connector_Attached_to_DP_Sink_or_Disconnected_from_DP_Sink : DPAltModeTestCases
    {
        /// <summary>
        /// The four assertions are the hot-plug events captured in order, one per operator step;
        /// Validate uses their global indexes to bound which attention messages belong to which
        /// step.
        /// </summary>
        PDMessage pollingDataAssertion1;
        PDMessage pollingDataAssertion2;
        PDMessage pollingDataAssertion3;
        PDMessage pollingDataAssertion4;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="aObjTestCaseDetails">TestCaseDetails</param>
        /// <param name="aObjConfigHelper">USBPDConfigHelper</param>
        /// <param name="aObjValHelper">PDValidationHelper</param>
        /// <param name="aObjCommonConfi">PD_TesterCommCfg</param>
        public TC_10_6_1_DP_Connector_Attached_to_DP_Sink_or_Disconnected_from_DP_Sink(TestCaseDetails aObjTestCaseDetails,
            USBPDConfigHelper aObjConfigHelper, PDValidationHelper aObjValHelper, PD_TesterCommCfg aObjCommonConfi)
            : base(aObjTestCaseDetails, aObjConfigHelper, aObjValHelper, aObjCommonConfi)
        {
            // Non-null placeholders, so a Validate run whose prompt chain stops early sees an
            // empty message whose msgTypeSec does not match AP_TP_IRQ_HPD, and skips that step's
            // checks instead of failing on null.
            pollingDataAssertion1 = new PDMessage();
            pollingDataAssertion2 = new PDMessage();
            pollingDataAssertion3 = new PDMessage();
            pollingDataAssertion4 = new PDMessage();
        }

        /// <summary>
        /// Used to do the preconfigarion settings
        /// </summary>
        /// <returns>true/false</returns>
        public override bool PreConfigure()
        {
            // Stays false, so the case is not run, on a skip or an exception; only the base
            // pre-configuration result can make it true.
            bool result = false;
            try
            {
                // The DPAM version output is read but not used for applicability here.
                ObjValHelp.GetApplicableVIFFields(out DP_Alt_Mode_Device_Type objDPAMDeviceType, out SOP_DP_Capability objSOPDPCapability, out DPAM_Version objDPAMVersion);
                //Checking applicability- Applicable to a UFP_D that supports DP Alt mode on SOP
                if (objDPAMDeviceType == DP_Alt_Mode_Device_Type.A10__6_12_UFP_D)
                {
                    // Both the device type and the SOP capability must match; either mismatch
                    // records SKIP with the value found, so the report shows why the case did not
                    // run.
                    if (objSOPDPCapability == SOP_DP_Capability.C3_UFP_D_pin_assignment_C_and_D_supportable)
                    {
                        result = base.PreConfigure();
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult._0_SKIP);
                        ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.ApplicableSOP_Capability.DeclaredName()}: {objSOPDPCapability.DeclaredName()}", -1, false);
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult._0_SKIP);
                    ObjTestResults.UpdateTestDesc($"This test case is not applicable for {USB_PD_Module_C2_Enums.DP_Alt_Mode_UFP_Device_type_Cap.DeclaredName()}: {objDPAMDeviceType.DeclaredName()}", -1, false);
                }

            }
            catch (Exception exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            return result;

        }

        /// <summary>
        /// <br>Used to carry out the pre-requisites and sends PD Controller generic
        /// commands for start streamer and DPM configure USB Host as UFP_D .</br>
        /// - Start streamer on Port B
        /// - Send Identify commands to make the DUT go to DISABLED state.
        /// - Send DPM Configure USB host as DFP.
        /// - Enter Alt mode on Port A with appropriate SID.
        /// - Confirm UFP_D sends VDM Discover Identity command (UFP_D -> DFP_D ).
        /// - Confirm UFP_D sends VDM Discover SVIDs command (UFP_D -> DFP_D ).
        /// - Control Message GoodCRC.
        /// - Confirm UFP_D sends VDMs Discover MSDs command (UFP_D -> DFP_D ).
        /// - GoodCRC Control Message.Power Wise Notification Read
        /// - Send VDMs ACK stating ACTIVE (DFP_D -> UFP_D).
        /// - Control message GoodCRC
        /// - Wait for Attention message from DUT
        /// - Send Ack for the Attention Message
        /// </br>
        /// </summary>
        /// <returns>true</returns>
        public override bool Configure()
        {
            bool result = false;
            try
            {
                // All setup steps listed above happen in the base class; this override only adds
                // exception logging.
                result = base.Configure();
                
            }
            catch (Exception exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            return result;
        }

        /// <summary>
        /// Validate the test case for expected sequence of commands
        /// or messages as specified in USB PD specification.
        /// </summary>
        /// <returns>PDTestResult</returns>
        public override PDTestResult Validate()
        {
            // Returned even when the prompt chain fails, so the timeout or decline reason recorded
            // on it still reaches the report.
            PDTestResult retTestRes = new PDTestResult(GetType().Name, "");
            try
            {
                // The operator prompts run before base validation, so all hot-plug traffic is
                // captured before any check reads the message lists.
                bool retValue = ConfigurePOPUPAfterPDC(retTestRes);
                if (retValue)
                {
                    base.Validate();
                    // One pass per supported PD mode; each pass validates only the slice of
                    // captured traffic that the mode's start and stop indexes select.
                    Dictionary<int, PDModeDetails> dic = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                    for (int i = 0; i < dic.Count; i++)
                    {
                        PDTestResult testObj = new PDTestResult("PD3 Mode", "");
                        PDTestResult valDPAttnWithHPDLow = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Attention.DeclaredName()} check with HPD Low", "");
                        PDTestResult valDPConfigPinAO_CD = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DP_Configure.DeclaredName()} check for UFP_D and Pin Assignment E", "");
                        PDTestResult valDPAttnWithHPDHigh = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Attention.DeclaredName()} check with HPD High", "");
                        PDTestResult valDPAttnWithHPDLow1 = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Attention.DeclaredName()} check with HPD Low", "");
                        PDTestResult valDPAttnWithNoneConnected = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Attention.DeclaredName()} check with None Connected", "");
                        PDTestResult valDPConfigForPinCDSupport = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DP_Configure.DeclaredName()} check", "");
                        List<AtomicMessageSequence> amsList = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                        List<PDMessage> pdMsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                        int amsStart = -1, amsStop = -1;
                        int msgStart, msgStop;
                        int noOfMode = 0;
                        ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(i, out amsStart, out amsStop, amsList);
                        ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out msgStart, out msgStop, pdMsgList);

                        // Bundles the messages and AMS list with this mode's bounds so the helpers
                        // search only inside this iteration.
                        CurrentIterationDetails currIterDetails = new CurrentIterationDetails(pdMsgList, msgStart, msgStop, amsList, amsStart, amsStop);
                        //For HPD Low
                        List<int> exclusiveCheckID = new List<int> { 2 };
                        // Check ID 0 stands for HPD low and 1 for HPD high in the attention checks
                        // below; 2 is excluded for the whole first-attention step.
                        List<int> InclusiveCheckID = new List<int> { 0 };
                        List<int> allowedCheckIDForConfigMsg = new List<int> { 2 };
                        {
                            ObjValHelp.Validate1StAttentionMessage(valDPAttnWithHPDLow, currIterDetails, noOfMode, exclusiveCheckID, InclusiveCheckID);

                            //Validate DP Configure message
                            ObjValHelp.ValidateDPConfigureMessage(valDPConfigPinAO_CD, currIterDetails, 2, allowedCheckIDForConfigMsg, true);

                            // Steps after the first attention need both the second and third
                            // hot-plug events; the placeholders from the constructor fail this
                            // test when a prompt was declined or timed out.
                            if (pollingDataAssertion2 != null && pollingDataAssertion2.msgTypeSec == MsgTypeSec.AP_TP_IRQ_HPD && pollingDataAssertion3 != null && pollingDataAssertion3.msgTypeSec == MsgTypeSec.AP_TP_IRQ_HPD)
                            {
                                //For >HPD
                                AtomicMessageSequence amsFromPD = LibExtension.GetPrevAMS(currIterDetails.amsList, pollingDataAssertion2.ActualGlobalIndex);
                                // The HPD-high attention is searched between the AMS before the
                                // second event and the AMS after the third, which is the window in
                                // which the operator drove HPD to 3.0V.
                                AtomicMessageSequence nextAMSFromPD = LibExtension.GetNextAMS(currIterDetails.amsList, pollingDataAssertion3.ActualGlobalIndex, 0);
                                //Validate first attention message
                                InclusiveCheckID = new List<int> { 1 };
                                ObjValHelp.ValidateAttentionMessage(valDPAttnWithHPDHigh, amsFromPD, nextAMSFromPD, noOfMode, exclusiveCheckID, InclusiveCheckID);
                                if (pollingDataAssertion4 != null && pollingDataAssertion4.msgTypeSec == MsgTypeSec.AP_TP_IRQ_HPD)
                                {
                                    //For <HPD
                                    InclusiveCheckID = new List<int> { 0 };
                                    // The HPD-low window moves on by one event: from the third
                                    // hot-plug event to the fourth.
                                    amsFromPD = LibExtension.GetPrevAMS(currIterDetails.amsList, pollingDataAssertion3.ActualGlobalIndex);
                                    nextAMSFromPD = LibExtension.GetNextAMS(currIterDetails.amsList, pollingDataAssertion4.ActualGlobalIndex, 0);
                                    ObjValHelp.ValidateAttentionMessage(valDPAttnWithHPDLow1, amsFromPD, nextAMSFromPD, noOfMode, exclusiveCheckID, InclusiveCheckID);
                                    // Finds the group command for check ID 3; only a data message
                                    // of type SME_GROUP_CMD_PERFORM_DPCFG with msgID 3 is used as
                                    // the end of the none-connected window.
                                    PDMessage pdMessage = ObjValHelp.GetGroupCmdPktForCheckID(currIterDetails, 3);
                                    // From here the check ID 0 is excluded, so the final attention
                                    // must not report HPD low as connected status.
                                    exclusiveCheckID = new List<int> { 0 };
                                    amsFromPD = LibExtension.GetPrevAMS(currIterDetails.amsList, pollingDataAssertion4.ActualGlobalIndex);
                                    if (pdMessage != null && pdMessage.msgType == MsgType.DataMsg && pdMessage.msgTypeSec == MsgTypeSec.SME_GROUP_CMD_PERFORM_DPCFG && pdMessage.msgID == 3)
                                    {
                                        AtomicMessageSequence amsFromPD1 = LibExtension.GetNextAMS(currIterDetails.amsList, pdMessage.ActualGlobalIndex, 0);
                                        //Validate Attention for None Connected status
                                        ObjValHelp.ValidateAttentionMessage(valDPAttnWithNoneConnected, amsFromPD, amsFromPD1, noOfMode, exclusiveCheckID, InclusiveCheckID);
                                    }
                                    else
                                    {
                                        // Without that configure command the window runs to the
                                        // last captured AMS; LastOrDefault gives null when the
                                        // list is empty.
                                        ObjValHelp.ValidateAttentionMessage(valDPAttnWithNoneConnected, amsFromPD, currIterDetails.amsList.LastOrDefault(), noOfMode, exclusiveCheckID, InclusiveCheckID);
                                    }
                                    //Validate DP Configure message
                                    ObjValHelp.ValidateDPConfigureMessage(valDPConfigForPinCDSupport, currIterDetails, 3, allowedCheckIDForConfigMsg, false);
                                }
                            }
                        }
                        //Add Test Results
                        ObjValHelp.AddTestResult(testObj, valDPAttnWithHPDLow);
                        // Results are added even for checks that were skipped, so every mode
                        // reports the same six entries.
                        ObjValHelp.AddTestResult(testObj, valDPConfigPinAO_CD);
                        ObjValHelp.AddTestResult(testObj, valDPAttnWithHPDHigh);
                        ObjValHelp.AddTestResult(testObj, valDPAttnWithHPDLow1);
                        ObjValHelp.AddTestResult(testObj, valDPAttnWithNoneConnected);
                        ObjValHelp.AddTestResult(testObj, valDPConfigForPinCDSupport);
                        retTestRes.AddTest(testObj);

                    }
                }
            }
            catch (Exception exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            return retTestRes;

        }

        /// <summary>
        /// 2. Test operator make the following external connections on the DP end of the Adapter:
        /// HPD: pull to GND with 1M resistor.
        /// AUX_CH_P: pull to 3.0V with 1M resistor.
        /// AUX_CH_N: pull to GND with 1M resistor
        /// 4. Test operator connect to DP end of the Adapter:
        /// HPD: connect to 3.0V
        /// Leave AUX_CH_P AUX_CH_N unchanged.
        /// Test operator make to DP end of the Adapter:
        /// 6. HPD: pull to GND with 1M resistor.
        /// Leave AUX_CH_P and AUX_CH_N unchanged.
        /// 8. Test operator disconnect the following external connections on the DP end of the Adapter:
        /// HPD: High-Z
        /// AUX_CH_P, High-Z
        /// AUX_CH_N, High-Z
        /// </summary>
        /// <param name="retTestRes">PDTestResult</param>
        /// <returns>bool</returns>
        private bool ConfigurePOPUPAfterPDC(PDTestResult retTestRes)
        {
            // Starts true; only the first prompt's decline and the first timeout set it false, so
            // later failures still let Validate run on whatever was captured.
            bool retValue = true;
            try
            {
                // Each wait for a hot-plug event, including the first, gives up after 60 seconds.
                TimeSpan Timeout = TimeSpan.FromSeconds(60);
                // The first search starts at global index 0; each later search starts at the
                // previous event's index, so the same event is never matched twice.
                pollingDataAssertion1 = ObjValHelp.FindAssertionMsgWithTimeout(retTestRes, 0, Timeout, MsgTypeSec.AP_TP_IRQ_HPD);
                if (pollingDataAssertion1 is PDMessage pdMsg1 && pdMsg1.msgTypeSec == MsgTypeSec.AP_TP_IRQ_HPD)
                {
                    //Make external connections
                    DialogResult test = FWAppObj.FWHost.ShowMessage("a. HPD: pull to GND with 1M resistor.\nb. AUX_CH_P: pull to 3.0V with 1M resistor.\nc. AUX_CH_N: pull to GND with 1M resistor",
                            "1. Test operator make the following external connections on the DP end of the Adapter:");
                    if (test == DialogResult.OK)
                    {
                        // Sent after every confirmed prompt so the device reports the new
                        // connection state; the next search then looks for the event it causes.
                        ObjValHelp.m_ObjConfHelp.m_objPDCtrlGen2.SendDPApplicationActiveCommand();
                        pollingDataAssertion2 = ObjValHelp.FindAssertionMsgWithTimeout(retTestRes, pollingDataAssertion1.ActualGlobalIndex, Timeout, MsgTypeSec.AP_TP_IRQ_HPD);
                        if (pollingDataAssertion2 is PDMessage pdMsg2 && pdMsg2.msgTypeSec == MsgTypeSec.AP_TP_IRQ_HPD)
                        {
                            //Make the following external connections:
                            test = FWAppObj.FWHost.ShowMessage("a. HPD: connect to 3.0V\r\nb. Leave AUX_CH_P AUX_CH_N unchanged.",
                                "5. Test operator make the following external connections on the DP end of the Adapter:");
                            if (test == DialogResult.OK)
                            {
                                ObjValHelp.m_ObjConfHelp.m_objPDCtrlGen2.SendDPApplicationActiveCommand();
                                pollingDataAssertion3 = ObjValHelp.FindAssertionMsgWithTimeout(retTestRes, pollingDataAssertion2.ActualGlobalIndex, Timeout, MsgTypeSec.AP_TP_IRQ_HPD);
                                if (pollingDataAssertion3 is PDMessage pdMsg3 && pdMsg3.msgTypeSec == MsgTypeSec.AP_TP_IRQ_HPD)
                                {
                                    //Make the following external connections:
                                    test = FWAppObj.FWHost.ShowMessage("a. HPD: pull to GND with 1M resistor.\r\nb. Leave AUX_CH_P and AUX_CH_N unchanged.",
                                    "7. Test operator make the following external connections on the DP end of the Adapter:");
                                    if (test == DialogResult.OK)
                                    {
                                        ObjValHelp.m_ObjConfHelp.m_objPDCtrlGen2.SendDPApplicationActiveCommand();
                                        pollingDataAssertion4 = ObjValHelp.FindAssertionMsgWithTimeout(retTestRes, pollingDataAssertion3.ActualGlobalIndex, Timeout, MsgTypeSec.AP_TP_IRQ_HPD);
                                        if (pollingDataAssertion4 is PDMessage pdMsg4 && pdMsg4.msgTypeSec == MsgTypeSec.AP_TP_IRQ_HPD)
                                        {
                                            //Make the following external connections:
                                            test = FWAppObj.FWHost.ShowMessage("a. HPD: High-Z\r\nb. AUX_CH_P: High-Z\r\nc. AUX_CH_N: High-Z",
                                             "9. Test operator disconnect the following external connections on the DP end of the Adapter:");
                                            if (test == DialogResult.OK)
                                            {
                                                ObjValHelp.m_ObjConfHelp.m_objPDCtrlGen2.SendDPApplicationActiveCommand();
                                            }
                                            else
                                            {
                                                retTestRes.UpdateTestResult(TestResult._2_NoPass);
                                                retTestRes.UpdateTestDesc("Test operator declined to make external connections on the DP end of the Adapter", -1, false);
                                                // Only the final decline stops the streamer here;
                                                // earlier declines are handled by
                                                // HandleTestOperatorDeclined.
                                                ObjValHelp.m_ObjConfHelp.m_objPDCtrlGen2.DisableFWExecuteStreamer();
                                            }
                                        }
                                        else
                                        {
                                            //For timeout
                                            ObjValHelp.HandlePollingDataMissing(retTestRes, pollingDataAssertion3.ActualGlobalIndex);
                                        }
                                    }
                                    else
                                    {
                                        ObjValHelp.HandleTestOperatorDeclined(retTestRes);
                                    }
                                }
                                else
                                {
                                    //For timeout
                                    ObjValHelp.HandlePollingDataMissing(retTestRes, pollingDataAssertion2.ActualGlobalIndex);
                                }
                            }
                            else
                            {
                                //If test Operator declined due to some other reason
                                ObjValHelp.HandleTestOperatorDeclined(retTestRes);
                            }
                        }
                        else
                        {
                            //For timeout
                            ObjValHelp.HandlePollingDataMissing(retTestRes, pollingDataAssertion1.ActualGlobalIndex);
                        }
                    }
                    else
                    {
                        //If test Operator declined due to some other reason
                        ObjValHelp.HandleTestOperatorDeclined(retTestRes);
                        // A decline at the first prompt means no connection was made, so Validate
                        // skips every check.
                        retValue = false;
                    }

                }
                else
                {
                    //For timeout
                    ObjValHelp.HandlePollingDataMissing(retTestRes, 0);
                    retValue = false;
                }
            }
            catch (Exception exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            return retValue;
        }

    }
}
