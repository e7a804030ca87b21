/*
 * Checks a cable's behavior through attach, Discover Identity, Enter USB, Vconn removal, Vconn
 * reapplication and detach, scoring each step against data the tester has captured. Configure runs
 * the test only when the VIF product type is VPT_Cable_111 and
 * VIF_Cable_IsVconnPoweredAcc_CTS_C3_R210 is YES. Validate appends one ValidationParameters entry
 * per step to listValidationParameters, in step order, and passes the whole list to VerifyTestCase
 * and then UpdateTestResult. The Discover ID, Enter USB and detach helpers share the iGlobalIndex
 * cursor into the captured message list, and each match moves it forward, so these calls must stay
 * in their current order. The Step-1 and Step-11 entries are checked again through their stored
 * indexes once VerifyTestCase has run.
 */
using AppFrameWork;
using DevComponents.DotNetBar.SuperGrid;
using NorveVo;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;

namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// Functional test case whose Configure gates the run and whose Validate builds the expected
    /// step sequence and returns the filled-in test result object.
    /// </summary>
    class TD_4_13_5_Cable_EnterUSB_and_Data_Reset_Test : FunctionalTests
    {
        #region Members

        /// <summary>
        /// Cursor into the captured message stream. UpdateTestCaseStartIndexStatus seeds it, and
        /// each matched Discover ID or Enter USB message moves it to that message's
        /// ActualGlobalIndex. Searches start at iGlobalIndex + 1, and CVSToDisabled uses it
        /// directly as a list index.
        /// </summary>
        int iGlobalIndex = 0;
        int iStep3Index = 0;
        /// <summary>
        /// Position in listValidationParameters of the Step-1 comm-setup entry, recorded so
        /// Step1and11Validation can find it again after VerifyTestCase.
        /// </summary>
        int iStep1Index = 0;
        /// <summary>
        /// Position of the entry labelled "Step-11" (the Vconn reapplication window), used the same
        /// way as iStep1Index.
        /// </summary>
        int iStep11Index = 0;

        /// <summary>
        /// Ordered expectations for the whole test; entries are only appended, so their order is
        /// the order in which Validate builds them.
        /// </summary>
        List<ValidationParameters> listValidationParameters = null;
        #endregion

        public TD_4_13_5_Cable_EnterUSB_and_Data_Reset_Test(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi,
            FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // Created here so that Validate can append to it without a null check.
            listValidationParameters = new List<ValidationParameters>();
            // Adds the ground and DUT ADC channels to the inherited channel list used for capture.
            this.ChannelList.Add(LSADC_Channel.C_Gnd);
            this.ChannelList.Add(LSADC_Channel.C_Dut);
            this.iGlobalIndex = 0;
            // Sets a sampling ratio of 500 at construction; Configure replaces it with 50 once the
            // test is found applicable.
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500);
        }
        /// <summary>
        /// Function to initialize the inputs, settings and precondition check before executing test case
        /// </summary>
        public override bool Configure()
        {
            // Starts as false, so an inapplicable VIF or an exception inside CheckApplicability
            // makes Configure report false.
            bool blnReturn = false;
            try
            {
                blnReturn = CheckApplicability(this.ObjTestCaseDetails.TestResultObject);
                // Base configuration runs only for an applicable cable; otherwise
                // CheckApplicability has already marked the result FAIL.
                if (blnReturn)
                {
                    // Replaces the construction-time ratio of 500 with 50 for the actual run.
                    uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(50);
                    this.iTestId = 60; // Assign Test ID
                    // Called after iTestId and uiSubSamplingRatio are assigned, so both values are
                    // set before base configuration runs.
                    base.Configure();
                }
            }
            catch (Exception ex)
            {
                // If base.Configure throws, blnReturn has already been set to true, so Configure
                // still returns true after logging.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return blnReturn;
        }

        /// <summary>
        /// Function to validate the results after executing the test case
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {
                #region Step 1-11

                // Fixes where this test case starts in the message stream; every later search runs
                // forward from this cursor.
                iGlobalIndex = this.ObjFuncHelper.UpdateTestCaseStartIndexStatus(this.ObjTestCaseDetails.TestResultObject, iGlobalIndex);
                // Picks the ADC channel used for all Vconn checks (Steps 3, 10A and 12) from the
                // first comm-setup message after the start index.
                LSADC_Channel chany = CheckVconnLine(iGlobalIndex);
                /*** Step 1-2 ***/
                ProtocolParameters etp = new ProtocolParameters(MsgType.MSG_COMM_SETUP, MsgTypeSec.MSGTYPESEC_DEFAULT, MsgTypeSec.MSGTYPESEC_DEFAULT, -1, -1);
                // Step-1 expects a comm-setup message with no voltage checks; the verdict on its
                // Ra presentation is made later by Step1and11Validation.
                listValidationParameters.Add(new ValidationParameters(etp, new List<VoltageParameters>(), true, "Step-1"));
                // Count - 1 is the index of the entry just appended.
                iStep1Index = listValidationParameters.Count - 1;
                List<VoltageParameters> voltagependingT = new List<VoltageParameters>();
                // Step-3 expects the attached-state transition from NO_SINK to
                // ATTACHED_SRC_DEBOUNCE, with Vbus and Vconn checks attached to it.
                etp = new ProtocolParameters(MsgType.ATTACHED_STATE, MsgTypeSec.NO_SINK, MsgTypeSec.ATTACHED_SRC_DEBOUNCE, -1, -1);
                TestCaseHelper.PDSecTest objSecTest = new TestCaseHelper.PDSecTest("Step - 3: CVS Applies Vbus", "", TestResult.Validation_Pending);
                // The debounce maximum is divided by 1000 and 0.2 is added. For example, a
                // tCCDebounce_Max of 200 gives 0.2 + 0.2 = 0.4.
                double minTime = (PDSpecLimits.tCCDebounce_Max / 1000.0) + 0.2;
                // Vbus is checked on C_Vbus against the vSafe5V min and max using AVG, with 0 and
                // minTime as the timing arguments.
                VoltageParameters objVP = new VoltageParameters(LSADC_Channel.C_Vbus, objSecTest, 0, minTime, PDSpecLimits.vSafe5V_Min, PDSpecLimits.vSafe5V_Max, true, Functional_Volt_Validation.AVG, true);
                voltagependingT.Add(objVP);
                objSecTest = new TestCaseHelper.PDSecTest("Step - 3: CVS Applies Vconn", "", TestResult.Validation_Pending);
                // Vconn is checked on the channel chosen by CheckVconnLine, with the same timing
                // and VConn limits.
                objVP = new VoltageParameters(chany, objSecTest, 0, minTime, PDSpecLimits.VConn_Min_V, PDSpecLimits.VConn_Max_V, true, Functional_Volt_Validation.AVG, true);
                voltagependingT.Add(objVP);
                listValidationParameters.Add(new ValidationParameters(etp, voltagependingT, true, "Step-3"));
                iStep3Index = listValidationParameters.Count - 1;
                //Check VDM_ENTERUSB from Cable
                VDMandEnterUSBValidation(MsgTypeSec.VDM_ENTERUSB_SENT_SNK_CONFIG);
                /*********** Step 10 Start *********/
                List<VoltageParameters> voltagependingO = new List<VoltageParameters>();
                // Step-10 matches a tester-state message whose secondary type is CHK_4_VSAFE0V.
                etp = new ProtocolParameters(MsgType.TESTER_STATE, MsgTypeSec.MSGTYPESEC_DEFAULT, MsgTypeSec.MSGTYPESEC_DEFAULT, -1, -1, true, MsgTypeSec.CHK_4_VSAFE0V);
                objSecTest = new TestCaseHelper.PDSecTest("Step - 10A: CVS Removes Vconn and discharges to vRaReconnect in less than 5ms", "", TestResult.Validation_Pending);
                // Floating-point division gives 0.005 for the 5 ms in the step text; the integer
                // expression 5 / 1000 would give 0.
                minTime = 5 / 1000.0;
                // Vconn must fall to between 0 and vRaReconnect_V. The flag after the limits is
                // false here, unlike the other voltage checks.
                objVP = new VoltageParameters(chany, objSecTest, 0, minTime, 0, PDSpecLimits.vRaReconnect_V, false, Functional_Volt_Validation.AVG, true);
                voltagependingO.Add(objVP);

                listValidationParameters.Add(new ValidationParameters(etp, voltagependingO, true, "Step-10"));
                /*********** Step 10 END *********/

                /**** Step  12 Start ****/
                voltagependingO = new List<VoltageParameters>();
                // All three terms are in milliseconds. For example, a tDataReset_Max_ms of 200 and
                // a tVconnReapplied_Min_ms of 10 give 200 + 5 + 10 = 215.
                double maxTime = PDSpecLimits.tDataReset_Max_ms + 5 + PDSpecLimits.tVconnReapplied_Min_ms;
                // The comm-setup message is matched within 0 to maxTime, so it must fall within
                // the data reset allowance plus the minimum reapply time.
                etp = new ProtocolParameters(MsgType.MSG_COMM_SETUP, MsgTypeSec.MSGTYPESEC_DEFAULT, MsgTypeSec.MSGTYPESEC_DEFAULT, 0, maxTime);
                objSecTest = new TestCaseHelper.PDSecTest("Step - 12: CVS applies Vconn at tVconnReapplied max", "", TestResult.Validation_Pending);
                minTime = 0.5;
                // The Vconn check starts at tVconnReapplied_Max_ms converted to seconds and uses a
                // 0.5 window, so Vconn must already be in range by the maximum reapply time.
                objVP = new VoltageParameters(chany, objSecTest, PDSpecLimits.tVconnReapplied_Max_ms / 1000.0, minTime, PDSpecLimits.VConn_Min_V, PDSpecLimits.VConn_Max_V, true, Functional_Volt_Validation.AVG, true);
                voltagependingO.Add(objVP);
                listValidationParameters.Add(new ValidationParameters(etp, voltagependingO, true, "Step-11"));
                // Stored for Step1and11Validation, which applies the same Ra checks as for Step-1.
                iStep11Index = listValidationParameters.Count - 1;
                //Check VDM_ENTERUSB from Cable
                VDMandEnterUSBValidation(MsgTypeSec.VDM_ENTERUSB_SENT_DFP_DO_DRD);
                /******** STEP 11 END *****/
                PDTestResult stp1516 = CVSToDisabled();
                // Adds an already-computed result rather than a pattern for VerifyTestCase to
                // match.
                listValidationParameters.Add(new ValidationParameters(stp1516, "Step-15", -1));
                this.ObjFuncHelper.VerifyTestCase(this.ObjTestCaseDetails.TestResultObject, listValidationParameters, false);
                // Reads the validatedMsg and objTestResult of the stored entries, so these two
                // calls must come after VerifyTestCase and before UpdateTestResult.
                Step1and11Validation(iStep1Index);
                Step1and11Validation(iStep11Index);

                this.ObjFuncHelper.UpdateTestResult(this.ObjTestCaseDetails.TestResultObject, listValidationParameters, true);
                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the result object is returned in whatever state it
                // reached.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return this.ObjTestCaseDetails.TestResultObject;

        }
        /// <summary>
        /// Adds one Discover ID and Enter USB round to the list, starting with a tester-state
        /// marker whose secondary type is passed in as itr. It runs against SOP1 and, when
        /// PadToGroundCheck is YES, repeats against SOP2. The Discover ID response feeds the Enter
        /// USB payload checks, and each call moves iGlobalIndex forward.
        /// </summary>
        private void VDMandEnterUSBValidation(MsgTypeSec itr)
        {
            /** VDM Discover ID Validation **/
            ProtocolParameters StartSOP_VDM = new ProtocolParameters(MsgType.TESTER_STATE, MsgTypeSec.MSGTYPESEC_DEFAULT, MsgTypeSec.MSGTYPESEC_DEFAULT, -1, -1, true, itr);
            // Marker entry with no voltage checks, so VerifyTestCase can place the exchange in
            // sequence.
            listValidationParameters.Add(new ValidationParameters(StartSOP_VDM, new List<VoltageParameters>(), true));
            PDTestResult objTestResult;
            PDMessage retCbl;
            // retCbl receives the SOP1 Discover ID response, or null if none was found.
            objTestResult = Validate_VDM_DiscoverID(SOP_TYPE.SOP1, "", out retCbl);
            listValidationParameters.Add(new ValidationParameters(objTestResult, "Step-4 and 5", -1));

            /** EnterUSB Validation **/
            PDMessage retCblResponseEnterUSB = new PDMessage();
            // A null or short retCbl is tolerated: Validate_EnterUSB then passes nulls, and those
            // payload checks fail with "missing" descriptions.
            objTestResult = Validate_EnterUSB(retCbl, SOP_TYPE.SOP1, "", out retCblResponseEnterUSB);
            listValidationParameters.Add(new ValidationParameters(objTestResult, "Step-6", -1));

            /***Ra pr gnd and dut use case **/
            retCbl = retCbl ?? new PDMessage();
            // The SOP2 exchange is validated only when the VIF PadToGroundCheck element is YES.
            if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PadToGroundCheck) == Status.YES)
            {
                // retCbl is overwritten with the SOP2 response, so the second Enter USB check
                // compares against SOP2 data.
                objTestResult = Validate_VDM_DiscoverID(SOP_TYPE.SOP2, "", out retCbl);
                listValidationParameters.Add(new ValidationParameters(objTestResult, "Step-8", -1));
                PDMessage retPrimeResponseEnterUSB;
                objTestResult = Validate_EnterUSB(retCbl, SOP_TYPE.SOP2, "", out retPrimeResponseEnterUSB);
                listValidationParameters.Add(new ValidationParameters(objTestResult, "Step-8", -1));
            }
        }
        /// <summary>
        /// Returns true only when the product type is VPT_Cable_111 and
        /// VIF_Cable_IsVconnPoweredAcc_CTS_C3_R210 is YES. Otherwise it marks tstObj FAIL and names
        /// the VIF field that blocked the run.
        /// </summary>
        private bool CheckApplicability(PDTestResult tstObj)
        {
            bool blnReturn = false;
            try
            {
                if (ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(USB_PD_Module_C2_Enums.VIF_ProductType_C_R205) == VIF_Product_Type.VPT_Cable_111)
                {
                    if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_Cable_IsVconnPoweredAcc_CTS_C3_R210) == Status.YES)
                    {
                        blnReturn = true;
                    }
                    else
                    {
                        tstObj.UpdateTestResult(TestResult.FAIL);
                        if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_Cable_IsVconnPoweredAcc_CTS_C3_R210) != Status.YES)
                            tstObj.UpdateTestDesc(string.Format("{0} is not set to YES", USB_PD_Module_C2_Enums.VIF_Cable_IsVconnPoweredAcc_CTS_C3_R210.DeclaredName()));
                    }
                }
                else
                {
                    tstObj.UpdateTestResult(TestResult.FAIL);
                    if (ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(USB_PD_Module_C2_Enums.VIF_ProductType_C_R205) != VIF_Product_Type.VPT_Cable_111)
                        tstObj.UpdateTestDesc(string.Format("{0} is not set to Cable", USB_PD_Module_C2_Enums.VIF_ProductType_C_R205.DeclaredName()));

                }

            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return blnReturn;
        }
        /// <summary>
        /// Finds the tester's Discover Identity initiator on sopTy after the cursor, skips to the
        /// last of any back-to-back repeats, and then looks for the reply. An ACK on the same SOP
        /// goes on to ValidatePayload. The reply, whatever it is, is returned in msg, and
        /// iGlobalIndex moves to the last message matched.
        /// </summary>
        public PDTestResult Validate_VDM_DiscoverID(SOP_TYPE sopTy, string step, out PDMessage msg)
        {
            /** Validate DIscover ID and update the return status as well as the message info to be passed to Enter USB message **/
            msg = null;
            PDTestResult retTestObj = new PDTestResult(TestValidationPriority.Normal);
            if (string.IsNullOrEmpty(step))
                retTestObj.TestName = string.Format("Discover ID validation : {0}", sopTy.DeclaredName());
            else
                retTestObj.TestName = string.Format("{0} : Discover ID validation : {1}", step, sopTy.DeclaredName());
            try
            {
                // A missing VIF_USB4_Supported value is treated as NO, so the check fails instead
                // of continuing.
                Status? usb4Supported = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_USB4_Supported);
                if (!usb4Supported.HasValue)
                    usb4Supported = Status.NO;
                if (usb4Supported != Status.NO)
                {
                    List<PDMessage> TotalMessages = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList;
                    PDMessage TxvdmDiscIdMsg = null;
                    ValidateMsgSeq objMsgSeq = new ValidateMsgSeq(VDM_CMD.DiscoverIdentity, VDM_CMD_Type.INITIATOR, true, 0, sopTy, 0, MsgType.VDM_STRUCTURED_MSG);
                    // Searching from iGlobalIndex + 1 keeps an earlier exchange at the cursor from
                    // being matched again.
                    TxvdmDiscIdMsg = ObjCommonConfi.objHelper.GetPDMsgFromList(TotalMessages, objMsgSeq, iGlobalIndex + 1, true);
                    if (TxvdmDiscIdMsg != null)
                    {
                        // current message is VDM Discover ID "Initiator"
                        // Check if there are multiple Discover ID initiator messges and get the latest one. 
                        int index = TxvdmDiscIdMsg.MsgInd + 1;
                        // Walks forward while the next messages are also Discover Identity
                        // initiators on the same SOP, and stops at the first other message. For
                        // example, with initiators at 10 and 11 and a reply at 12, index 11 is
                        // used.
                        for (; index < TotalMessages.Count; index++)
                        {
                            if (TotalMessages[index].vdmCmd == VDM_CMD.DiscoverIdentity && TotalMessages[index].vdmCmdType == VDM_CMD_Type.INITIATOR && TotalMessages[index].sopType == sopTy)
                            {
                                TxvdmDiscIdMsg = TotalMessages[index];
                                // Writes the list position onto the message object, since the
                                // reply search below starts from MsgInd + 1.
                                TxvdmDiscIdMsg.MsgInd = index;
                            }
                            else
                            {
                                break;
                            }
                        }
                        // The cursor moves to the initiator even if no reply turns up, so later
                        // searches still start after it.
                        iGlobalIndex = TxvdmDiscIdMsg.ActualGlobalIndex;
                        retTestObj.MapPacketDetails(TxvdmDiscIdMsg);
                        int msgIndex;
                        // The reply is searched for from just after the last initiator, using the
                        // same sequence description.
                        PDMessage rxvdmDiscIdMsg = ObjCommonConfi.objHelper.GetPDMsgResponseFromList(TotalMessages, (TxvdmDiscIdMsg.MsgInd + 1), objMsgSeq, out msgIndex, true, true);
                        if (rxvdmDiscIdMsg != null)
                        {
                            // msg is set before the reply type is checked, so the caller also
                            // receives a NAK or other unexpected reply.
                            msg = rxvdmDiscIdMsg;
                            iGlobalIndex = rxvdmDiscIdMsg.ActualGlobalIndex;
                            /******** Validate VDM Discover ID ******/
                            if (rxvdmDiscIdMsg.msgType == MsgType.VDM_MSG && rxvdmDiscIdMsg.vdmCmd == VDM_CMD.DiscoverIdentity && rxvdmDiscIdMsg.vdmCmdType == VDM_CMD_Type.RESPONDER_ACK && rxvdmDiscIdMsg.sopType == sopTy)
                            {
                                ValidatePayload(retTestObj, rxvdmDiscIdMsg);
                            }
                            else
                            {
                                retTestObj.UpdateTestResult(TestResult.FAIL);
                                retTestObj.UpdateTestDesc("DUT responded with " + rxvdmDiscIdMsg.ToString());
                            }
                        }
                        else
                        {
                            retTestObj.UpdateTestResult(TestResult.FAIL);
                            retTestObj.UpdateTestDesc(string.Format("PUT failed to respond for Discover ID {0} initiator", sopTy.DeclaredName()));
                        }
                    }
                    else
                    {
                        // A missing tester initiator gives Unknown rather than FAIL.
                        retTestObj.UpdateTestResult(TestResult.Unknown);
                        retTestObj.UpdateTestDesc(string.Format("Tester failed to initiate Discover ID {0} initiator", sopTy.DeclaredName()));
                    }
                }
                else
                {
                    retTestObj.UpdateTestResult(TestResult.FAIL);
                    retTestObj.UpdateTestDesc("If USB4_Supported is set to Yes then PUT should support PD");
                }

            }
            catch (Exception ex)
            {
                // retTestObj is still returned after the exception is logged.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return retTestObj;
        }
        /// <summary>
        /// Requires at least five data objects, because index 4 is read. It checks the cable VDO
        /// compliance field for 2..3 and the VDM version for 2. It then checks the USBHost_Device
        /// and PDOEnum_Max_Bits fields against the range for the VIF SOP1 cable type. A cable type
        /// that is neither active nor passive, or a missing one, fails the test.
        /// </summary>
        private void ValidatePayload(PDTestResult retTestObj, PDMessage msgResponse)
        {
            try
            {
                if (msgResponse.PdoList.Count > 4)
                {
                    PDOElement ele0 = msgResponse.PdoList[4].GetPDOElement(PDOEnum.VDM_CableVDO_COmpliance, "");
                    ValidatePDOElement(ele0, 0x02, 0x03, retTestObj, PDOEnum.VDM_CableVDO_COmpliance);
                    PDOEnum vdmVersionField;
                    PDOElement VDM1 = UsbPDHelper.GetHeaderDetails(msgResponse.Header, msgResponse.sopType, msgResponse.msgType).GetPDOElement(PDOEnum.NoOfDataObjects, "");
                    // Only an exactly known NoOfDataObjects value of 1 selects VDM_Version; an
                    // unknown field or any other count reads VDM1_Vers12 instead.
                    if (VDM1.PdoType == PDOEnum.PDOENUM_UNKNOWN || VDM1.ParamValue != 1)
                        vdmVersionField = PDOEnum.VDM1_Vers12;
                    else
                        vdmVersionField = PDOEnum.VDM_Version;
                    PDOElement ele1 = msgResponse.PdoList[4].GetPDOElement(vdmVersionField, "");
                    ValidatePDOElement(ele1, 2, 2, retTestObj, vdmVersionField);

                    // A null VIF entry becomes PT_Unknown and falls through to the final FAIL
                    // branch.
                    VDM_PRODUCT_Type_Cable? cableType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Product_Type_SOP1_R106) ?? VDM_PRODUCT_Type_Cable.PT_Unknown;
                    PDOElement ele1_34 = msgResponse.PdoList[1].GetPDOElement(PDOEnum.USBHost_Device, "");
                    PDOElement ele4_34 = msgResponse.PdoList[4].GetPDOElement(PDOEnum.PDOEnum_Max_Bits, "");
                    if (cableType == VDM_PRODUCT_Type_Cable.PT_Active_100)
                    {
                        ValidatePDOElement(ele1_34, 4, 4, retTestObj, PDOEnum.USBHost_Device);
                        ValidatePDOElement(ele4_34, 2, 3, retTestObj, PDOEnum.PDOEnum_Max_Bits);
                    }
                    else if (cableType == VDM_PRODUCT_Type_Cable.PT_Passive_011)
                    {
                        ValidatePDOElement(ele1_34, 3, 3, retTestObj, PDOEnum.USBHost_Device);
                        ValidatePDOElement(ele4_34, 0, 1, retTestObj, PDOEnum.PDOEnum_Max_Bits);
                    }
                    else
                    {
                        retTestObj.UpdateTestResult(TestResult.FAIL);
                        retTestObj.UpdateTestDesc(string.Format("{0} is not available", USB_PD_Module_C2_Enums.Product_Type_SOP1_R106.DeclaredName()));
                    }
                }
                else
                {
                    retTestObj.UpdateTestResult(TestResult.FAIL);
                    retTestObj.UpdateTestDesc("Cable VDO is missing");
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Scores one field against the inclusive range dmin..dmax: PASS if DecValue is in range,
        /// FAIL with expected and obtained values otherwise, and Unknown if the field was not
        /// decoded. For example, dmin 2, dmax 3 and DecValue 1 gives FAIL with "Expected : Min 2
        /// and max 3 , obtained : 1". A null ele throws at the PdoType read, and the exception is
        /// caught and logged.
        /// </summary>
        public void ValidatePDOElement(PDOElement ele, uint dmin, uint dmax, PDTestResult retTestObj, PDOEnum actualField)
        {
            try
            {
                if (ele.PdoType != PDOEnum.PDOENUM_UNKNOWN)
                {
                    if (ele.DecValue >= dmin && ele.DecValue <= dmax)
                    {
                        retTestObj.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        retTestObj.UpdateTestResult(TestResult.FAIL);
                        // When dmin and dmax are equal, a single expected value is reported
                        // instead of a range.
                        if (dmin != dmax)
                            retTestObj.UpdateTestDesc(string.Format("{0} : Expected : Min {1} and max {2} , obtained : {3}", ele.PdoType.DeclaredName(), dmin, dmax, ele.DecValue));
                        else
                            retTestObj.UpdateTestDesc(string.Format("{0} : Expected : {1} , obtained : {2}", ele.PdoType.DeclaredName(), dmin, ele.DecValue));
                    }
                }
                else
                {
                    retTestObj.UpdateTestResult(TestResult.Unknown);
                    retTestObj.UpdateTestDesc(string.Format("{0} value is missing", actualField.DeclaredName()));
                }

            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Finds the Enter USB request on sopTy after the cursor, checks its payload against the
        /// Discover ID reply, and then looks for the reply. A PASS needs three things: the VIF SOP1
        /// cable type must be PT_Active_100, the reply must exist, and it must be ACCEPT on the
        /// same SOP. msgResp stays the empty message unless a reply is taken.
        /// </summary>
        public PDTestResult Validate_EnterUSB(PDMessage msgvdmIdResp, SOP_TYPE sopTy, string step, out PDMessage msgResp)
        {
            // declare a PD message to avoid null warnings
            msgResp = new PDMessage();
            //** Tester should send EnterUSB to CPUT if PUT does not initiate
            PDTestResult retTestObj = new PDTestResult(TestValidationPriority.Normal);
            // With an empty step the name starts with " : ".
            retTestObj.TestName = string.Format("{0} : Enter USB validation {1}", step, sopTy.DeclaredName());
            try
            {
                Status? usb4Supported = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_USB4_Supported);
                if (!usb4Supported.HasValue)
                    usb4Supported = Status.NO;
                if (usb4Supported != Status.NO)
                {
                    List<PDMessage> TotalMessages = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList;
                    PDMessage msgEnterUSBReq = null;
                    ValidateMsgSeq objMsgSeq = new ValidateMsgSeq(MsgType.ENTER_USB_MSG, true, 0, sopTy, 0, MsgTypeSec.MSGTYPESEC_DEFAULT);
                    // The search starts just after the cursor left by the preceding Discover ID
                    // exchange.
                    msgEnterUSBReq = ObjCommonConfi.objHelper.GetPDMsgFromList(TotalMessages, objMsgSeq, iGlobalIndex + 1, false);
                    if (msgEnterUSBReq != null)
                    {
                        // Payload comparisons use fields from the Discover ID reply only when it
                        // has at least five data objects; otherwise nulls are passed and each
                        // comparison is marked missing.
                        if (msgvdmIdResp != null && msgvdmIdResp.PdoList.Count > 4)
                            ValidateEnterUSBPayload(retTestObj, msgEnterUSBReq, msgvdmIdResp.PdoList[4].GetPDOElement(PDOEnum.VDM_CableVDO_COmpliance, ""),
                                msgvdmIdResp.PdoList[1].GetPDOElement(PDOEnum.USBHost_Device, ""),
                                msgvdmIdResp.PdoList[4].GetPDOElement(PDOEnum.VbusCurrent, ""));
                        else
                            ValidateEnterUSBPayload(retTestObj, msgEnterUSBReq, null, null, null);

                        // The cursor moves to the request before the reply lookup, even if the VIF
                        // check below returns early.
                        iGlobalIndex = msgEnterUSBReq.ActualGlobalIndex;
                        retTestObj.MapPacketDetails(msgEnterUSBReq);
                        int msgIndex;
                        // The reply is looked up before the cable type check but is used only for
                        // PT_Active_100 cables.
                        PDMessage msgEnterUSBResp = ObjCommonConfi.objHelper.GetPDMsgResponseFromList(TotalMessages, (msgEnterUSBReq.MsgInd + 1), objMsgSeq, out msgIndex, true, true);
                        VDM_PRODUCT_Type_Cable? cbT = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Product_Type_SOP1_R106);
                        // A missing VIF cable type fails the check and returns at once, leaving
                        // iGlobalIndex on the request.
                        if (!cbT.HasValue)
                        {
                            retTestObj.UpdateTestResult(TestResult.FAIL);
                            retTestObj.UpdateTestDesc(string.Format("VIF field {0} is not updated", USB_PD_Module_C2_Enums.Product_Type_SOP1_R106.DeclaredName()));
                            return retTestObj;
                        }
                        // Non-active cables stop here. Unknown, reserved or undefined types FAIL,
                        // and any other type such as passive becomes NOT_APPLICABLE.
                        if (cbT != VDM_PRODUCT_Type_Cable.PT_Active_100)
                        {
                            if (cbT == VDM_PRODUCT_Type_Cable.PT_Unknown || cbT == VDM_PRODUCT_Type_Cable.PT_Reserved_001 || cbT == VDM_PRODUCT_Type_Cable.PT_Undefined)
                                retTestObj.UpdateTestResult(TestResult.FAIL);
                            else
                                retTestObj.UpdateTestResult(TestResult.NOT_APPLICABLE);
                            retTestObj.UpdateTestDesc(string.Format("VIF field {0} is set to {1}", USB_PD_Module_C2_Enums.Product_Type_SOP1_R106.DeclaredName(), cbT?.DeclaredName()));
                            return retTestObj;
                        }
                        if (msgEnterUSBResp != null)
                        {
                            // msgResp is set before the reply type is checked, and the cursor
                            // moves past the reply either way.
                            msgResp = msgEnterUSBResp;
                            iGlobalIndex = msgEnterUSBResp.ActualGlobalIndex;
                            // The reply must be ACCEPT on the same SOP as the request.
                            if (msgEnterUSBResp.msgType == MsgType.ACCEPT && msgEnterUSBResp.sopType == sopTy)
                            {
                                retTestObj.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                retTestObj.UpdateTestResult(TestResult.FAIL);
                                retTestObj.UpdateTestDesc(string.Format("DUT responded with {0} for Enter USB", msgEnterUSBResp.msgType.DeclaredName()));
                            }
                        }
                        else
                        {
                            retTestObj.UpdateTestResult(TestResult.FAIL);
                            retTestObj.UpdateTestDesc("PUT failed to respond for Enter USB initiator");
                        }
                    }
                    else
                    {
                        // A missing tester request gives Unknown, as with the Discover ID
                        // initiator.
                        retTestObj.UpdateTestResult(TestResult.Unknown);
                        retTestObj.UpdateTestDesc("Tester failed to initiate Enter USB Message");
                    }
                }
                else
                {
                    retTestObj.UpdateTestResult(TestResult.FAIL);
                    retTestObj.UpdateTestDesc("If USB4_Supported is set to Yes then PUT should support PD");
                }

            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return retTestObj;
        }


        /// <summary>
        /// Checks the first data object of the Enter USB request. USB_PD_R30 must be 2, and both
        /// USB4 mode bits must be 1. Three fields must match values taken from the Discover ID
        /// reply: USB4_Gen3, USB20Support (whose range depends on the product type) and
        /// VBUSCurrentHandlingCap. A null reference element marks the test FAIL with a "missing"
        /// description instead of comparing.
        /// </summary>
        private void ValidateEnterUSBPayload(PDTestResult retTestObj, PDMessage msgResponse, PDOElement eleHighSpeed, PDOElement eleProdType, PDOElement eleVbusCurrent)
        {
            try
            {
                if (msgResponse.PdoList.Count > 0)
                {
                    //VDO1
                    PDOElement ele0 = msgResponse.PdoList[0].GetPDOElement(PDOEnum.USB_PD_R30, "");
                    ValidatePDOElement(ele0, 0x02, 0x02, retTestObj, PDOEnum.USB_PD_R30);

                    ele0 = msgResponse.PdoList[0].GetPDOElement(PDOEnum.USB4_Asymmetric_Mode, "");
                    ValidatePDOElement(ele0, 0x01, 0x01, retTestObj, PDOEnum.USB4_Asymmetric_Mode);

                    ele0 = msgResponse.PdoList[0].GetPDOElement(PDOEnum.USB4_SymmetricMode, "");
                    ValidatePDOElement(ele0, 0x01, 0x01, retTestObj, PDOEnum.USB4_SymmetricMode);

                    if (eleHighSpeed != null)
                    {
                        ele0 = msgResponse.PdoList[0].GetPDOElement(PDOEnum.USB4_Gen3, "");
                        // The request field must equal the reference element's ParamValue exactly.
                        ValidatePDOElement(ele0, eleHighSpeed.ParamValue, eleHighSpeed.ParamValue, retTestObj, PDOEnum.USB4_Gen3);
                    }
                    else
                    {
                        retTestObj.UpdateTestResult(TestResult.FAIL);
                        retTestObj.UpdateTestDesc("USB Highest speed is missing");
                    }
                    if (eleProdType != null)
                    {
                        // uint.MaxValue is kept as the range when the product type is neither 3
                        // nor 4. For example, a ParamValue of 5 expects uint.MaxValue, which an
                        // ordinary field value does not reach.
                        uint rmin = uint.MaxValue;
                        uint rmax = uint.MaxValue;
                        if (eleProdType.ParamValue == 3) // Passive
                        {
                            rmin = 0;
                            rmax = 0;
                        }
                        else if (eleProdType.ParamValue == 4) // Active
                        {
                            // Product type 4 accepts USB20Support from 1 to 3, while type 3
                            // accepts only 0.
                            rmin = 1;
                            rmax = 3;
                        }
                        ele0 = msgResponse.PdoList[0].GetPDOElement(PDOEnum.USB20Support, "");
                        ValidatePDOElement(ele0, rmin, rmax, retTestObj, PDOEnum.USB20Support);
                    }
                    else
                    {
                        retTestObj.UpdateTestResult(TestResult.FAIL);
                        retTestObj.UpdateTestDesc("VDO Product Type is missing");
                    }

                    if (eleVbusCurrent != null)
                    {
                        ele0 = msgResponse.PdoList[0].GetPDOElement(PDOEnum.VBUSCurrentHandlingCap, "");
                        // The expected value is the Discover ID VbusCurrent plus one. For example,
                        // a reference value of 1 requires 2 in the request.
                        ValidatePDOElement(ele0, eleVbusCurrent.ParamValue + 1, eleVbusCurrent.ParamValue + 1, retTestObj, PDOEnum.VBUSCurrentHandlingCap);
                    }
                    else
                    {
                        retTestObj.UpdateTestResult(TestResult.FAIL);
                        retTestObj.UpdateTestDesc("Vbus current handling capability is missing");
                    }
                }
                else
                {
                    retTestObj.UpdateTestResult(TestResult.FAIL);
                    retTestObj.UpdateTestDesc("Cable VDO is missing");
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Takes the message at iGlobalIndex as the reference point. Find returns the first
        /// ATTACHED_STATE message in list order that starts later and has NO_SINK as its present
        /// state. A match gives PASS with its packet details; no match gives Unknown. An
        /// out-of-range iGlobalIndex throws, and the exception is logged while the result keeps its
        /// initial state.
        /// </summary>
        private PDTestResult CVSToDisabled()
        {
            PDTestResult retTestObj = new PDTestResult("CVS transitions to disabled", "");
            try
            {
                PDMessage lastMsg = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList[iGlobalIndex];
                PDMessage secedResp = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Find(x => x.msgType == MsgType.ATTACHED_STATE && x.dStartTime > lastMsg.dStartTime
                && x.fsmState_Present == MsgTypeSec.NO_SINK);
                if (secedResp != null)
                {
                    retTestObj.MapPacketDetails(secedResp);
                    retTestObj.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    retTestObj.UpdateTestResult(TestResult.Unknown);
                    retTestObj.UpdateTestDesc("Transition is missing");
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return retTestObj;
        }

        /// <summary>
        /// Re-scores an entry that VerifyTestCase has already processed. It fails the entry when
        /// nothing was matched, or when the matched message's secondary type is
        /// Step1RPUSB3PuTDP_3AVRd or Step1_Rd_Orientation. Any other secondary type leaves the
        /// existing result unchanged, and ts stays empty so no description is added.
        /// </summary>
        private void Step1and11Validation(int index)
        {
            try
            {
                PDMessage retMsg = listValidationParameters[index].validatedMsg;
                string ts = "";
                if (retMsg != null)
                {
                    if (retMsg.msgTypeSec == MsgTypeSec.Step1RPUSB3PuTDP_3AVRd)
                    {
                        listValidationParameters[index].objTestResult.UpdateTestResult(TestResult.FAIL);
                        ts = "CPUT should assert Ra";
                    }
                    else if (retMsg.msgTypeSec == MsgTypeSec.Step1_Rd_Orientation)
                    {
                        listValidationParameters[index].objTestResult.UpdateTestResult(TestResult.FAIL);
                        ts = "CPUT should assert Ra only in one CC line";
                    }
                }
                else
                {
                    // No validated message is treated the same as a missing Ra.
                    listValidationParameters[index].objTestResult.UpdateTestResult(TestResult.FAIL);
                    ts = "CPUT should assert Ra";
                }
                if (!string.IsNullOrEmpty(ts))
                    listValidationParameters[index].objTestResult.UpdateTestDesc(ts);
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Returns C_Vconn unless the first comm-setup message found with an ActualGlobalIndex
        /// strictly above iStartIndex reports RA_CCB_PRES, in which case it returns C_Vconn_CC2. If
        /// no such message is found or an exception occurs, C_Vconn is returned.
        /// </summary>
        private LSADC_Channel CheckVconnLine(int iStartIndex)
        {
            LSADC_Channel objChana = LSADC_Channel.C_Vconn;
            try
            {
                PDMessage retPd = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Find(x => x.ActualGlobalIndex > iStartIndex && x.msgType == MsgType.MSG_COMM_SETUP);
                if (retPd != null)
                {
                    if (retPd.msgTypeSec == MsgTypeSec.RA_CCB_PRES)
                    {
                        objChana = LSADC_Channel.C_Vconn_CC2;
                    }
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return objChana;
        }
    }
}
