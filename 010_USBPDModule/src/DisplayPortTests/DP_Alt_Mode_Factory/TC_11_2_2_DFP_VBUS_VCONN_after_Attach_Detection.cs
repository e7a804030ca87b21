/*
 * Checks VCONN load power and VBUS/VCONN voltages through an alternate-mode sequence on port A,
 * once per PD mode entry. Validate first confirms the initial PD contract. The first entry then
 * checks a 1-W load (check ID 1). Later entries check Enter Mode, then a 1.5-W load (check ID 2),
 * then a Hard Reset with VCONN power near zero (check ID 3), then a 1-W load again (check ID 4).
 * Each step runs only if the one before succeeded. ValidateVCONNLoadPower walks Request, Accept
 * and PS_RDY in an Attached_Load_9W AMS, then Load_Assertion and Load_Current_Assertion, and
 * finally measures voltages through ValidatePDVBUSVCONNVoltage. All sub-results are gathered under
 * one "PD3 Mode" result per entry.
 */
namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    using System;
    using System.Reflection;
    using System.Text;

    using AppFrameWork;
    using TestCaseHelper;

    using USB_PDModule.USBPD_Rev2;
    using SelvaDex;
    using NorveVo.AMS_validation;

    internal class TC_11_2_2_DFP_VBUS_VCONN_after_Attach_Detection : DPAltModeTestCases
    {
        public TC_11_2_2_DFP_VBUS_VCONN_after_Attach_Detection(TestCaseDetails objTestCaseDetails, USBPDConfigHelper objConfigHelper,
            PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objConfigHelper, objValHelper, objCommonConfi)
        {
        } // constructor
        /// <summary>
        /// Only DFP or UFP devices with VCONN_PLUG_POWERED set to ON reach the base PreConfigure. A
        /// null VIF element becomes Status.NA and is reported as not applicable.
        /// </summary>
        public override bool PreConfigure()
        {
            bool bRetVal = false;
            try
            {
                //Get <VIFP1ConfigRd> for the requested elements.
                dynamic ConfigDynamicPortA = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VCONN_PLUG_POWERED) ?? Status.NA;
                Status ConfigPortA_VCONN = ConfigDynamicPortA;

                if (ModuleHelper.DUTType == USBPDDeviceType.DFP_Device || ModuleHelper.DUTType == USBPDDeviceType.UFP_Device)
                {
                    if (ConfigPortA_VCONN == Status.ON)
                    {
                        bRetVal = base.PreConfigure();
                    }
                    else
                    {
                        this.ObjTestResults.UpdateTestResult(TestResult.Test_Not_Applicable);
                        this.ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for when {0} set to {1}", USB_PD_Module_C2_Enums.VCONN_PLUG_POWERED.DeclaredName(), ConfigPortA_VCONN.DeclaredName()));
                    }
                }
                else
                {
                    this.ObjTestResults.UpdateTestResult(TestResult.Test_Not_Applicable);
                    this.ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable when USB PD Device set to {0}", ModuleHelper.DUTType.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        } // override method

        public override bool Configure()
        {
            bool bRetVal = false;
            try
            {
                // Exceptions are logged and reported as false, the same as a failed configuration.
                bRetVal = base.Configure();
            }
            catch (Exception ex)
            {
                USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        } // override method

        /// <summary>
        /// Each loop pass builds fresh result objects. Checks skipped because an earlier step
        /// failed are still added in their initial state, except when the initial contract fails,
        /// in which case only the contract check is added.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult objTstResult = new PDTestResult(this.GetType().Name, String.Empty);
            try
            {
                base.Validate();
                //Obtain the pd transaction dictionary from the validation helper
                var dictPdIndex = this.ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;

                for (int iPDIndex = 0; iPDIndex < dictPdIndex.Count; iPDIndex++)
                {
                    PDTestResult objChkPD3Mode = new PDTestResult("PD3 Mode", String.Empty);
                    PDTestResult objChkInitialUUTPDC = new PDTestResult("Initial PD Contract check for Max PDO", string.Empty);
                    PDTestResult objChkVCONN1WPwr_BeforeEnterMode = new PDTestResult(string.Format("1-W power check before {0}", VDM_CMD.ENTER_MODE.DeclaredName()), string.Empty);
                    PDTestResult objChkDFPUFPVoltage_BeforeEnterMode = new PDTestResult(string.Format("DFP/UFP USB Type-C Specification limits check before {0} for 1-W power", VDM_CMD.ENTER_MODE.DeclaredName()), string.Empty);
                    PDTestResult objChkSOPAlt_Mode_After = new PDTestResult(string.Format("{0} {1} check", SOP_TYPE.SOP.DeclaredName(), VDM_CMD.ENTER_MODE.DeclaredName()), string.Empty);
                    PDTestResult objChkVCONN1_5WPwr_AfterEnterMode = new PDTestResult(string.Format("1.5-W power check after {0}", VDM_CMD.ENTER_MODE.DeclaredName()), string.Empty);
                    PDTestResult objChkDFPUFPVoltage_AfterEnterMode = new PDTestResult(string.Format("DFP/UFP USB Type-C Specification limits check after {0} for 1.5-W power", VDM_CMD.ENTER_MODE.DeclaredName()), string.Empty);
                    PDTestResult objChkHardReset = new PDTestResult(string.Format("{0} message check", MsgType.Hard_Reset.DeclaredName()), string.Empty);
                    PDTestResult objChkVCONN1W_AfterHR = new PDTestResult(string.Format("1-W power check after {0}", MsgType.Hard_Reset.DeclaredName()), string.Empty);
                    PDTestResult objChkDFPUFPVoltage_AfterHR = new PDTestResult(string.Format("DFP/UFP USB Type-C Specification limits check after {0} for 1-W power", MsgType.Hard_Reset.DeclaredName()), string.Empty);
     

                    // The AMS and packet lists come from the same port A stream on every pass.
                    // Each pass narrows them with its own start and stop indexes.
                    var lstAMS = this.ObjTstrUtil.StrmServ.GetAMSList_PortA; var lstPacketList = this.ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    //Get the actual AMS start,stop indexes
                    int st_AMSInd = -1; int sp_AMSInd = -1;
                    // Stays 0 and is passed as the sequence stop index to both the contract check
                    // and the alt-mode check.
                    int pVarValidSeqSpInIndex = 0;
                    this.ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(iPDIndex, out st_AMSInd, out sp_AMSInd, lstAMS);

                    var isPowerNegDone = false;
                    //Get the actual protocol start,stop indexes
                    int packetStInd; int packetSpInd;
                    this.ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iPDIndex, out packetStInd, out packetSpInd, lstPacketList);
                    //Create the current iteration, which has all the elements which needs to be verified.
                    CurrentIterationDetails objCurrentIterDetails = new CurrentIterationDetails(lstPacketList, packetStInd, packetSpInd,
                        lstAMS, st_AMSInd, sp_AMSInd);
                    //Get the tester offset
                    var testerVCONNOffset = ObjValHelp.GetTesterVCONNPowerOffset();
                    //Verify Initial PD Contract 
                    AtomicMessageSequence initialPowerNegPdcAMS;
                    // initialPowerNegPdcAMS is kept for every later load check, so the requested
                    // PDO's voltage is always looked up in this first contract's source
                    // capabilities.
                    isPowerNegDone = ObjValHelp.Initial_UUT_PDC_Check(objChkInitialUUTPDC, pVarValidSeqSpInIndex,
                        objCurrentIterDetails.iStAmsList, objCurrentIterDetails.iSPAmsList, out initialPowerNegPdcAMS);

                    // Without a valid initial contract only the failed contract check is added
                    // for this iteration.
                    if (isPowerNegDone)
                    {
                        // The first mode entry only checks the 1-W load. With a tester offset of
                        // 0.1, the bounds passed are 0.9 and 1.1. Later entries expect the Enter
                        // Mode chain instead.
                        if (iPDIndex == 0)
                        {
                            //verify the attached load for 1-W
                            int attachedLoadSeqPresentCheckAt9W = 1;
                            ValidateVCONNLoadPower(objChkVCONN1WPwr_BeforeEnterMode, objChkDFPUFPVoltage_BeforeEnterMode,
                                                    objCurrentIterDetails, attachedLoadSeqPresentCheckAt9W, 1 - testerVCONNOffset, 1 + testerVCONNOffset, initialPowerNegPdcAMS);
                            ObjValHelp.AddTestResult(objChkPD3Mode, objChkInitialUUTPDC);
                            ObjValHelp.AddTestResult(objChkPD3Mode, objChkVCONN1WPwr_BeforeEnterMode);
                            ObjValHelp.AddTestResult(objChkPD3Mode, objChkDFPUFPVoltage_BeforeEnterMode);
                        }
                        else
                        {
                            PDMessage enterModeMsgInfo = null; AtomicMessageSequence enterModeAmsInfo = null;
                            //verify if in the current iteration the Enter mode is present.
                            isPowerNegDone = ObjValHelp.Validate_Alt_Mode_Sequence(objChkSOPAlt_Mode_After,
                                                                                   objCurrentIterDetails.msgList,
                                                                                   pVarValidSeqSpInIndex,
                                                                                   objCurrentIterDetails.iStAmsList,
                                                                                   objCurrentIterDetails.iSPAmsList,
                                                                                   AMSName.Enter_Mode,
                                                                                   VDM_CMD.ENTER_MODE, VDM_CMD_Type.INITIATOR,
                                                                                   ref enterModeMsgInfo,
                                                                                   ref enterModeAmsInfo);
                            if (isPowerNegDone)
                            {
                                //verify the attached load for 1.5-W
                                int attachedLoadSeqPresentCheckAt15W = 2;
                                // The 1.5-W bounds are 1.4 and 1.6 for an offset of 0.1.
                                isPowerNegDone = ValidateVCONNLoadPower(objChkVCONN1_5WPwr_AfterEnterMode, objChkDFPUFPVoltage_AfterEnterMode,
                                         objCurrentIterDetails, attachedLoadSeqPresentCheckAt15W, 1.5 - testerVCONNOffset, 1.5 + testerVCONNOffset, initialPowerNegPdcAMS);
                                if (isPowerNegDone)
                                {
                                    var hardresetCheckID = 3; //expecting the value to be 3
                                    // The same tester offset is the upper limit for VCONN power
                                    // during the Hard Reset.
                                    isPowerNegDone = ValidateHardReset(objChkHardReset, objCurrentIterDetails, hardresetCheckID, testerVCONNOffset);
                                    if (isPowerNegDone)
                                    {
                                        //verify the attached load for 1-W
                                        var attachedLoadSeqPresentCheckAFTERHR = 4;
                                        // The return value is not needed because this is the last
                                        // step of the chain.
                                        ValidateVCONNLoadPower(objChkVCONN1W_AfterHR, objChkDFPUFPVoltage_AfterHR, objCurrentIterDetails, attachedLoadSeqPresentCheckAFTERHR,
                                            1 - testerVCONNOffset, 1 + testerVCONNOffset, initialPowerNegPdcAMS);
                                    }
                                }
                            }
                            // The initial contract check is added here too, so every entry's PD3
                            // Mode result starts with it.
                            ObjValHelp.AddTestResult(objChkPD3Mode, objChkInitialUUTPDC);
                            ObjValHelp.AddTestResult(objChkPD3Mode, objChkSOPAlt_Mode_After);
                            ObjValHelp.AddTestResult(objChkPD3Mode, objChkVCONN1_5WPwr_AfterEnterMode);
                            ObjValHelp.AddTestResult(objChkPD3Mode, objChkDFPUFPVoltage_AfterEnterMode);
                            ObjValHelp.AddTestResult(objChkPD3Mode, objChkHardReset);
                            ObjValHelp.AddTestResult(objChkPD3Mode, objChkVCONN1W_AfterHR);
                            ObjValHelp.AddTestResult(objChkPD3Mode, objChkDFPUFPVoltage_AfterHR);
                        }
                        //Finally add the test result of PD mode into the test case result
                        objTstResult.AddTest(objChkPD3Mode);
                    }
                    else
                    {
                        ObjValHelp.AddTestResult(objChkPD3Mode, objChkInitialUUTPDC);
                        objTstResult.AddTest(objChkPD3Mode);
                    }
                }
            }
            catch (Exception ex)
            {
                USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return objTstResult;
        } // override method

        /// <summary>
        /// Returns true only if every step succeeds. Each failing branch marks
        /// vconnLoadPwrTestResult Fail and describes where it stopped. The min and max power bounds
        /// appear only in the trace message; the verdict comes from the message checks and the two
        /// voltage checks.
        /// </summary>
        private bool ValidateVCONNLoadPower(PDTestResult vconnLoadPwrTestResult, PDTestResult valDFP_UFPVoltage,
            CurrentIterationDetails objCurrentIterDetails, int checkID, double minPwrwithOffSet, double maxPwrwithOffSet, AtomicMessageSequence powerNegAMS)
        {
            bool isSeqPresent = false;
            try
            {
                //Find AMS for the checkID
                int startIndex, stopIndex;
                double highestPDO = 0;
                // AMSName.Any lets the helper return whatever AMS sits at this check ID. The name
                // test on the next line then rejects anything other than Attached_Load_9W.
                var seq3asAMS = ObjValHelp.FindAMSForCheckID(vconnLoadPwrTestResult, checkID,
                    objCurrentIterDetails, out startIndex, out stopIndex, AMSName.Any
                    );
                if (seq3asAMS != null && seq3asAMS.m_AMSName == AMSName.Attached_Load_9W)
                {
                    //verify the Request message
                    var expPDMsg = new ValidateMsgSeq(MsgType.Request, expMsgCount: 0, sop: SOP_TYPE.SOP, rev: MsgTypeSec.Rev3);;
                    var stElement = 0;
                    PDMessage reqPdMsg;
                    // AMS element 0 must be an SOP Rev3 Request. Elements 1 and 2 are checked
                    // below as Accept and PS_RDY, in that order.
                    isSeqPresent = ObjValHelp.IsAMSElementPresentCheck(seq3asAMS, //expected AMS(the AMS list is hardcoded in DPAltModeTestCases)
                        amsElementIndex: stElement, valTestResult: vconnLoadPwrTestResult, validateMsg: expPDMsg,
                        pdMsg: out reqPdMsg);
                    if (isSeqPresent)
                    {
                        // The cast truncates the double, and a missing field comes back as -1.
                        // Only a positive value continues; 0 or -1 takes the failure branch at the
                        // end.
                        var customIndex = (int)GetRequestMsgPayloadValue(reqPdMsg, PDOEnum.INVITATION_V3P0);
                        if (customIndex > 0)
                        {
                            //get the highest pdo from the PDC at the index requested.
                            highestPDO = ObjValHelp.GetSourceCapVoltageForConfiguredPDO(powerNegAMS, valDFP_UFPVoltage, customIndex);
                            //verify the Accept message, UUT is expected to accepts the request
                            var expAcceptMsg = new ValidateMsgSeq(MsgType.Accept, expMsgCount: 0, sop: SOP_TYPE.SOP, rev: MsgTypeSec.Rev3);
                            stElement += 1;
                            PDMessage acceptPdMsg;
                            isSeqPresent = ObjValHelp.IsAMSElementPresentCheck(seq3asAMS,
                                stElement, vconnLoadPwrTestResult, expAcceptMsg, out acceptPdMsg);
                            if (isSeqPresent)
                            {
                                //verify the PS_RDY message, UUT is expected to send the ready
                                var expPS_ReadyMsg = new ValidateMsgSeq(MsgType.PS_RDY, expMsgCount: 0, sop: SOP_TYPE.SOP, rev: MsgTypeSec.Rev3);
                                stElement += 1;

                                PDMessage readyPdMsg;
                                isSeqPresent = ObjValHelp.IsAMSElementPresentCheck(seq3asAMS,
                                    stElement, vconnLoadPwrTestResult, expPS_ReadyMsg, out readyPdMsg);
                                if (isSeqPresent)
                                {
                                    // The packet right after PS_RDY is taken, using the global
                                    // index as a position in msgList. An index past the end yields
                                    // null and fails the Load_Assertion check.
                                    var actualIndex = readyPdMsg.ActualGlobalIndex + 1;

                                    var loadAssertionMsg = actualIndex < objCurrentIterDetails.msgList.Count ? objCurrentIterDetails.msgList[actualIndex] : null;
                                    //Load Assertion msg is required
                                    if (loadAssertionMsg != null && loadAssertionMsg.msgType == MsgType.Load_Assertion)
                                    {
                                        // Unlike the field above, 0 is accepted here and only a
                                        // missing field (-1) fails.
                                        var pdoNumber = GetRequestMsgPayloadValue(reqPdMsg, PDOEnum.OBJECT_POSITION);
                                        if (pdoNumber > -1)
                                        {
                                            //Obtain the AAN for the requested pdo value above
                                            var loadAssertionAAN = ObjValHelp.GetLoadCurrentAssertion(objCurrentIterDetails.msgList, loadAssertionMsg.ActualGlobalIndex, pdoNumber);
                                            //Verify LAN should be present.
                                            if (loadAssertionAAN != null && loadAssertionAAN.msgType == MsgType.Load_Current_Assertion)
                                            {
                                                // The 1.5 passed here is used as the averaging
                                                // interval, the same as for the voltage reads below.
                                                var vconnPower = ObjValHelp.ValidatePDVBUSVCONNPowerPort1(loadAssertionAAN, false, 1.5);
                                                //Reporting
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Function_Trace, $"Load applied to the VCONN is {vconnPower} W  and expected is between {minPwrwithOffSet} and {maxPwrwithOffSet} W at protocol index {loadAssertionAAN.ActualGlobalIndex}");
                                                //Verify the VBUS voltage for the type of PDOs.
                                                isSeqPresent = ValidatePDVBUSVCONNVoltage(valDFP_UFPVoltage, loadAssertionAAN, true,
                                                    1.5, highestPDO);
                                                if (isSeqPresent) //here highestPDO is considered because the load is applied on the arrive of LAN
                                                {
                                                    //Verify the VCONN voltage.
                                                    isSeqPresent = ValidatePDVBUSVCONNVoltage(valDFP_UFPVoltage, loadAssertionAAN, false,
                                                        1.5);
                                                }
                                            }
                                            else
                                            {
                                                isSeqPresent = false;
                                                vconnLoadPwrTestResult.UpdateTestResult(TestResult.Fail);
                                                vconnLoadPwrTestResult.UpdateTestDesc(string.Format("[{0}] check load applied on VCONN at protocol index {1}", TestResult.Fail.DeclaredName(), loadAssertionMsg.ActualGlobalIndex));
                                            }
                                        }
                                        else
                                        {
                                            isSeqPresent = false;
                                            vconnLoadPwrTestResult.UpdateTestResult(TestResult.Fail);
                                            vconnLoadPwrTestResult.UpdateTestDesc(string.Format("[{0}] check {1} message {2} value at protocol index {3}", TestResult.Fail.DeclaredName(),
                                                MsgType.Request.DeclaredName(), PDOEnum.OBJECT_POSITION.DeclaredName(), reqPdMsg.ActualGlobalIndex));
                                        }
                                    }
                                    else
                                    {
                                        isSeqPresent = false;
                                        vconnLoadPwrTestResult.UpdateTestResult(TestResult.Fail);
                                        vconnLoadPwrTestResult.UpdateTestDesc(string.Format("[{0}] check {1} at protocol index {2}", TestResult.Fail.DeclaredName(),
                                            MsgType.Load_Assertion.DeclaredName(), reqPdMsg.ActualGlobalIndex));
                                    }
                                }
                            }
                        }
                        else
                        {
                            isSeqPresent = false;
                            // Links the Request packet to the failure so the report points at the
                            // message with the bad field.
                            vconnLoadPwrTestResult.MapPacketDetails(reqPdMsg, null, null, false, "");
                            vconnLoadPwrTestResult.UpdateTestResult(TestResult.Fail);
                            vconnLoadPwrTestResult.UpdateTestDesc(string.Format("[{0}] check {1} message {2} value at protocol index {3}", TestResult.Fail.DeclaredName(),
                                MsgType.Request.DeclaredName(), PDOEnum.INVITATION_V3P0.DeclaredName(), reqPdMsg.ActualGlobalIndex));
                        }
                    }
                }
                else
                {
                    // Covers both a missing AMS and one with another name. isSeqPresent stays
                    // false.
                    vconnLoadPwrTestResult.UpdateTestDesc(string.Format("[{0} check {1} Atomic message sequence]", TestResult.Fail.DeclaredName(), AMSName.Attached_Load_9W.DeclaredName()));
                    vconnLoadPwrTestResult.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isSeqPresent;
        } //fn ValidateVCONNLoadPower

        /// <summary>
        /// Returns true only if the Hard_Reset AMS holds the expected Hard Reset packet and VCONN
        /// power over tPSHardReset is within vconnPwrOffset.
        /// </summary>
        private bool ValidateHardReset(PDTestResult hardResetTestResult, CurrentIterationDetails objCurrentIterDetails,
                                      int checkID, double vconnPwrOffset)
        {
            bool isVerified = false;
            try
            {
                //Verify hard reset msg 
                //find out the startIndex and stopIndex for which AMS is expected
                int startIndex, stopIndex;
                var hardResetAMS =
                ObjValHelp.FindAMSForCheckID(hardResetTestResult, checkID,
                    objCurrentIterDetails, out startIndex, out stopIndex, AMSName.Any
                    );
                if (hardResetAMS != null && hardResetAMS.m_AMSName == AMSName.Hard_Reset_AMS)
                {
                    //verify the hard reset packet ordered set
                    var hardResetMessage = new ValidateMsgSeq(MsgType.Hard_Reset, expMsgCount: 0, sop: SOP_TYPE.SOPFPrime_Prime, rev: MsgTypeSec.Rev3);
                    var stElement = 0;
                    PDMessage hardResetOTsMsg;
                    isVerified = ObjValHelp.IsAMSElementPresentCheck(hardResetAMS, //expected AMS(the AMS list is hardcoded in DPAltModeTestCases)
                        amsElementIndex: stElement, valTestResult: hardResetTestResult, validateMsg: hardResetMessage,
                        pdMsg: out hardResetOTsMsg);
                    if (isVerified)
                    {
                        StringBuilder msgDescription = new StringBuilder();
                        //VCONN check.
                        var testerVCONNForHR = ObjValHelp.ValidatePDVBUSVCONNPowerPort1(hardResetOTsMsg, false, PDSpecLimits.tPSHardReset);
                        // The absolute value is used so a small negative reading is not failed.
                        // For an offset of 0.1, a reading of -0.05 becomes 0.05 and passes, while
                        // 0.2 fails.
                        var vconnPower = Math.Abs(testerVCONNForHR);
                        if (vconnPower >= 0 && vconnPower <= vconnPwrOffset)
                        {
                            hardResetTestResult.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            isVerified = false;
                            hardResetTestResult.UpdateTestResult(TestResult.Fail);
                        }
                        // The measured power is reported in both the Pass and the Fail case,
                        // rounded to five decimal places.
                        msgDescription.Append($"Load applied to the VCONN is {Math.Round(vconnPower, 5)} W");
                        hardResetTestResult.UpdateTestDesc($"{msgDescription}");
                    }
                }
                else
                {
                    // Covers both a missing AMS and an AMS with another name.
                    hardResetTestResult.UpdateTestDesc($"[{TestResult.Fail.DeclaredName()} check {AMSName.Hard_Reset_AMS.DeclaredName()} Atomic message sequence]");
                    hardResetTestResult.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                USBPD_Rev2.PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return isVerified;
        }//fn ValidateHardReset

        /// <summary>
        /// The average starts at the message's start time and runs for IntervalTime. With
        /// isVBUSVoltage true it checks VBUS against limits derived from maxPDOVal; otherwise it
        /// checks VCONN on the channel of the active CC line. Exceptions are logged and give false.
        /// </summary>
        public bool ValidatePDVBUSVCONNVoltage(PDTestResult valTestResult, PDMessage stPDMessage, bool isVBUSVoltage,
            double IntervalTime, double maxPDOVal = 5)
        {
            bool bRESULT = false;
            try
            {
                double avgVBUSValue = 0; double avgVCONNValue = 0; double vConnChannelValue = 0;
                // These vSafe5V limits stay in force for VBUS when maxPDOVal is 5 or less, and the
                // default of 5 covers callers that pass no PDO.
                double minVal = PDSpecLimits.vSafe5V_Min; double maxVal = PDSpecLimits.vSafe5V_Max;
                if (isVBUSVoltage)
                {
                    avgVBUSValue = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, stPDMessage.dStartTime, IntervalTime, true);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Function_Trace, MethodBase.GetCurrentMethod().Name + $"VBUS voltage {avgVBUSValue} V");
                    vConnChannelValue = Math.Abs(avgVBUSValue);
                    // For a higher PDO such as 9, the limits are recomputed around 9 with the
                    // helper's offset. For 5 exactly, the vSafe5V limits are kept.
                    if (maxPDOVal > 5)
                    {
                        this.ObjValHelp.GetMinMaxLimitWithOffset(maxPDOVal, 5, out minVal, out maxVal);
                    }
                    bRESULT = this.ObjValHelp.ValidateVoltageRange(valTestResult, vConnChannelValue, minVal, maxVal, LSADC_Channel.VBUS, stPDMessage);
                }
                else
                {
                    var ccLineActive = this.ObjValHelp.m_ObjConfHelp.m_objPDCtrl.GetCCLineActive();
                    LSADC_Channel adcChannel = LSADC_Channel.CC_LINE_P1;
                    // CC_1 reads channel 4 and reports CC_LINE_P1, while CC_2 reads channel 5 and
                    // reports CC_LINE_P2.
                    if (ccLineActive == ((int)CC_Line_Enum.CC_1))
                    {
                        avgVCONNValue = FWAppObj.FWHost.RTDataManager.GetAverageValue(4, stPDMessage.dStartTime, IntervalTime, true);
                    }
                    else if (ccLineActive == ((int)CC_Line_Enum.CC_2))
                    {
                        avgVCONNValue = FWAppObj.FWHost.RTDataManager.GetAverageValue(5, stPDMessage.dStartTime, IntervalTime, true);
                        adcChannel = LSADC_Channel.CC_LINE_P2;
                    }
                    else
                    {
                        // For any other CC line value, only that value is logged. The average
                        // stays 0 and is still range-checked under CC_LINE_P1.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Function_Trace, MethodBase.GetCurrentMethod().Name + $"{ccLineActive}");
                    }

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Function_Trace, MethodBase.GetCurrentMethod().Name + $"VCONN voltage {avgVCONNValue} V");
                    vConnChannelValue = Math.Abs(avgVCONNValue);
                    // VCONN limits are fixed and do not depend on the PDO.
                    bRESULT = this.ObjValHelp.ValidateVoltageRange(valTestResult, vConnChannelValue, PDSpecLimits.VConn_Min_V, PDSpecLimits.VConn_Max_V, adcChannel, stPDMessage);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRESULT;
        }//fn ValidatePDVBUSVCONNVoltage

        /// <summary>
        /// Returns the decimal value of the requested field from the message's PDO list, or -1 when
        /// the message is null, the list is null or empty, the field is not found, its type does
        /// not match, or an exception occurs.
        /// </summary>
        private double GetRequestMsgPayloadValue(PDMessage pdRequestMsg, PDOEnum pDOEnum)
        {
            double pdoOut = -1;
            try
            {
                if (pdRequestMsg?.PdoList != null && pdRequestMsg.PdoList.Count > 0)
                {
                    PDOElement pdElement = null;
                    // The lookup's own return value is ignored. Only the element returned through
                    // the out parameter and its type decide the result.
                    UsbPDHelper.TryGetPayloadMsgElement(pdRequestMsg.PdoList, pDOEnum, out pdElement);
                    //addding additional type check for protection
                    if (pdElement != null && pdElement.PdoType == pDOEnum)
                    {
                        pdoOut = pdElement.DecValue;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return pdoOut;
        }//fn GetRequestMsgPayloadValue

    } // class
} // namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
