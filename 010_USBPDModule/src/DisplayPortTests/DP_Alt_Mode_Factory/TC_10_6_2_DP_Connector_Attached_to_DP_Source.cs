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
    /// 10.6.4-DisplayPort Connector Attached to DisplayPort Source
    /// 10.6.6-DisplayPort Connector Disconnect from DisplayPort Source
    /// </summary>
    class TC_10_6_2_DP_Connector_Attached_to_DP_Source : DPAltModeTestCases
    {
        /// <summary>
        /// The two hot-plug events bound the attention windows: the first precedes the connection
        /// prompt, the second precedes the disconnect prompt.
        /// </summary>
        PDMessage pollingDataAssertion1;
        PDMessage pollingDataAssertion2;


        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="aObjTestCaseDetails">TestCaseDetails</param>
        /// <param name="aObjConfigHelper">USBPDConfigHelper</param>
        /// <param name="aObjValHelper">PDValidationHelper</param>
        /// <param name="aObjCommonConfi">PD_TesterCommCfg</param>
        public TC_10_6_2_DP_Connector_Attached_to_DP_Source(TestCaseDetails aObjTestCaseDetails,
            USBPDConfigHelper aObjConfigHelper, PDValidationHelper aObjValHelper, PD_TesterCommCfg aObjCommonConfi)
            : base(aObjTestCaseDetails, aObjConfigHelper, aObjValHelper, aObjCommonConfi)
        {
            // Non-null placeholders so Validate can test msgTypeSec without a null check when the
            // prompts did not complete.
            pollingDataAssertion1 = new PDMessage();
            pollingDataAssertion2 = new PDMessage();
        }

        /// <summary>
        /// Used to do the preconfigarion settings
        /// </summary>
        /// <returns>true/false</returns>
        public override bool PreConfigure()
        {
            // Stays false on a skip or an exception; only the base pre-configuration result can
            // make it true.
            bool result = false;
            try
            {
                ObjValHelp.GetApplicableVIFFields(out DP_Alt_Mode_Device_Type objDPAMDeviceType, out SOP_DP_Capability objSOPDPCapability, out DPAM_Version objDPAMVersion);
                //Checking applicability- Applicable to a UFP_D that supports DP Alt mode on SOP
                if (objDPAMDeviceType == DP_Alt_Mode_Device_Type.A10__6_12_UFP_D)
                {
                    // The same UFP_D device type and pin C and D capability gate as the sink case;
                    // any mismatch records SKIP with the value found.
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
            PDTestResult retTestRes = new PDTestResult(GetType().Name, "");
            try
            {
                // The prompts run first so that the disconnect traffic is already captured when
                // the checks run.
                bool retValue = ConfigurePOPUPAfterPDC(retTestRes);
                if (retValue)
                {
                    base.Validate();
                    Dictionary<int, PDModeDetails> dic = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                    for (int i = 0; i < dic.Count; i++)
                    {
                        PDTestResult testObj = new PDTestResult("PD3 Mode", "");
                        PDTestResult valDPAttnWithHPDLow = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Attention.DeclaredName()} check with HPD Low", "");
                        PDTestResult valDPConfigPinAO_CD = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DP_Configure.DeclaredName()} check for DFP_D and Pin Assignment E", "");
                        PDTestResult valDPAttnWithNoneConnected = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.Attention.DeclaredName()} check with None Connected", "");
                        PDTestResult valDPConfigForPinCDSupport = new PDTestResult($"{SOP_TYPE.SOP.DeclaredName()} {VDM_CMD.DP_Configure.DeclaredName()} check", "");
                        List<AtomicMessageSequence> amsList = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                        List<PDMessage> pdMsgList = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                        int amsStart = -1, amsStop = -1;
                        int msgStart, msgStop;
                        int noOfMode = 0;
                        ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(i, out amsStart, out amsStop, amsList);
                        ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out msgStart, out msgStop, pdMsgList);
                        CurrentIterationDetails currIterDetails = new CurrentIterationDetails(pdMsgList, msgStart, msgStop, amsList, amsStart, amsStop);
                        //For HPD Low
                        List<int> exclusiveCheckID = new List<int> { 1 };
                        List<int> InclusiveCheckID = new List<int> { 0 };
                        List<int> allowedCheckIDForConfigMsg = new List<int> { 1 };
                        {
                            ObjValHelp.Validate1StAttentionMessage(valDPAttnWithHPDLow, currIterDetails, noOfMode, exclusiveCheckID, InclusiveCheckID);

                            //Validate DP Configure message
                            ObjValHelp.ValidateDPConfigureMessage(valDPConfigPinAO_CD, currIterDetails, 2, allowedCheckIDForConfigMsg, true);

                            // The placeholder from the constructor fails this test when the prompt
                            // chain stopped before the second event, which skips the disconnect
                            // checks.
                            if (pollingDataAssertion2 != null && pollingDataAssertion2.msgTypeSec == MsgTypeSec.AP_TP_IRQ_HPD)
                            {
                                // The none-connected attention window starts at the AMS before the
                                // second hot-plug event, which followed the first connection step.
                                AtomicMessageSequence amsFromPD = LibExtension.GetPrevAMS(currIterDetails.amsList, pollingDataAssertion2.ActualGlobalIndex);

                                // Only a data SME_GROUP_CMD_PERFORM_DPCFG with msgID 3 ends the
                                // window; otherwise the last captured AMS is used.
                                PDMessage pdMessage = ObjValHelp.GetGroupCmdPktForCheckID(currIterDetails, 3);
                                // Check ID 0 is excluded from here on, so the final attention must
                                // not report HPD low as connected status.
                                exclusiveCheckID = new List<int> { 0 };
                                if (pdMessage != null && pdMessage.msgType == MsgType.DataMsg && pdMessage.msgTypeSec == MsgTypeSec.SME_GROUP_CMD_PERFORM_DPCFG && pdMessage.msgID == 3)
                                {
                                    AtomicMessageSequence amsFromPD1 = LibExtension.GetNextAMS(currIterDetails.amsList, pdMessage.ActualGlobalIndex, 0);
                                    //Validate Attention for None Connected status
                                    ObjValHelp.ValidateAttentionMessage(valDPAttnWithNoneConnected, amsFromPD, amsFromPD1, noOfMode, exclusiveCheckID, InclusiveCheckID);
                                }
                                else
                                {
                                    ObjValHelp.ValidateAttentionMessage(valDPAttnWithNoneConnected, amsFromPD, currIterDetails.amsList.LastOrDefault(), noOfMode, exclusiveCheckID, InclusiveCheckID);
                                }
                                //Validate DP Configure message
                                ObjValHelp.ValidateDPConfigureMessage(valDPConfigForPinCDSupport, currIterDetails, 3, allowedCheckIDForConfigMsg, false);
                            }
                        }
                        //Add Test Results
                        ObjValHelp.AddTestResult(testObj, valDPAttnWithHPDLow);
                        // Every mode reports all four entries, including checks skipped above.
                        ObjValHelp.AddTestResult(testObj, valDPConfigPinAO_CD);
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
        /// Test operator make the following external connections on the DP end of the Adapter:
        /// HPD: pull to GND with 1M resistor.
        /// AUX_CH_P: pull to GND with 100K resistor.
        /// AUX_CH_N: pull to 3.0V with 100K resistor
        /// 4. Test operator disconnect the following external connections on the DP end of the Adapter:
        /// HPD, High-Z
        /// AUX_CH_P, High-Z
        /// AUX_CH_N, High-Z
        /// </summary>
        /// <param name="retTestRes">PDTestResult</param>
        /// <returns>bool</returns>
        private bool ConfigurePOPUPAfterPDC(PDTestResult retTestRes)
        {
            // Only a decline at the first prompt or the first timeout returns false; a later
            // timeout or decline is recorded but Validate still runs.
            bool retValue = true;
            try
            {
                TimeSpan Timeout = TimeSpan.FromSeconds(60);
                // Searching from global index 0 and then from the first event's index keeps the
                // two events distinct and in order.
                pollingDataAssertion1 = ObjValHelp.FindAssertionMsgWithTimeout(retTestRes, 0, Timeout, MsgTypeSec.AP_TP_IRQ_HPD);
                if (pollingDataAssertion1 is PDMessage pdMsg1 && pdMsg1.msgTypeSec == MsgTypeSec.AP_TP_IRQ_HPD)
                {
                    //Make external connections
                    DialogResult test = FWAppObj.FWHost.ShowMessage("a. HPD: pull to GND with 1M resistor.\nb.AUX_CH_P: pull to GND with 100K resistor.\nc. AUX_CH_N: pull to 3.0V with 100K resistor",
                            "1. Test operator make the following external connections on the DP end of the Adapter:");
                    if (test == DialogResult.OK)
                    {
                        // Tells the device the application is active after the operator confirms,
                        // which prompts the hot-plug event awaited next.
                        ObjValHelp.m_ObjConfHelp.m_objPDCtrlGen2.SendDPApplicationActiveCommand();
                        pollingDataAssertion2 = ObjValHelp.FindAssertionMsgWithTimeout(retTestRes, pollingDataAssertion1.ActualGlobalIndex, Timeout, MsgTypeSec.AP_TP_IRQ_HPD);
                        if (pollingDataAssertion2 is PDMessage pdMsg2 && pdMsg2.msgTypeSec == MsgTypeSec.AP_TP_IRQ_HPD)
                        {
                            //Make the following external connections:
                            test = FWAppObj.FWHost.ShowMessage("a. HPD: High-Z\r\nb. AUX_CH_P: High-Z\r\nc. AUX_CH_N: High-Z",
                             "5. Test operator disconnect the following external connections on the DP end of the Adapter:");
                            if (test == DialogResult.OK)
                            {
                                ObjValHelp.m_ObjConfHelp.m_objPDCtrlGen2.SendDPApplicationActiveCommand();
                            }
                            else
                            {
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
                        // No connection was made, so nothing exists to validate.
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
