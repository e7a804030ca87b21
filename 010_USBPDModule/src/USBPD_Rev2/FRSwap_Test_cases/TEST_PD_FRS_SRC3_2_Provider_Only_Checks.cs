/*
 * Runs a PD3 fast-role-swap check against a Provider DUT on the FR_Swap board, and only when the
 * port's VIF marks power interruption as possible. PreConfigure reads that VIF setting into
 * PowIntrAvail and either skips the test or runs the base pre-configuration. Configure builds the
 * after-contract tester message sequence twice, first with testCondIter 0 and then with 1, unless
 * the test is firmware-implemented. Validate passes PowIntrAvail to the DC condition on the
 * firmware path, then produces two sub-results for each PD mode: whether the DUT sent
 * Get_Sink_Cap, and whether any FR_Swap detection came from the DUT.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;

using BeltaRex;
using AppFrameWork;
using TestCaseHelper;

using USB_PDModule.USBPD_Rev2;

using System.Dynamic;

namespace USB_PDModule.USBPD_Rev2.FRSwap_Test_cases
{
    class TEST_PD_FRS_SRC3_2_Provider_Only_Checks : USBPD_2_TestCase
    {
        /// <summary>
        /// Initial PD MODE SETTING
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// CONSTRUCTOR
        /// </summary>
        /// <param name="objtstCaseDetails">TEST CASE DETAILS</param>
        /// <param name="tstrUtil">TESTER OBJECT UTILITY</param>
        /// <param name="valHelper">TEST VALIDATION UTILITY BUILT AROD C2 DLL</param>
        public TEST_PD_FRS_SRC3_2_Provider_Only_Checks(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Mentioning the supported PD Mode
            m_SupportedPDVersion = SupportedPDMode.PD3;

            // Firmware Validations Enable
            IsFWImple = m_ObjPD2Helper.FwImpTestCases.Contains(ObjTestCaseDetails.TestCaseEnum);
            

            // Starts as No_Interruption_Possible, so PreConfigure skips the test unless its VIF
            // lookup replaces this value.
            PowIntrAvail = PowerInterruptionAvailable.No_Interruption_Possible;

        }

        /// <summary>
        /// Selects the connector polarity used by ConstructAfterPDCMessageGroup. It must be set
        /// before that method is called: 0 for the first sequence and 1 for the second.
        /// </summary>
        int testCondIter = 0;
        /// <summary>
        /// Nullable so that a missing VIF element can be mapped to NA; set in PreConfigure and
        /// passed to the DC test condition in Validate.
        /// </summary>
        PowerInterruptionAvailable? PowIntrAvail;
        bool isDCExecuted = false;
        /// <summary>
        /// Set the fields based on the requirements for PRE Configuration
        /// </summary>
        public override bool PreConfigure()
        {
            // Stays false on every skip path and after an exception, so the caller sees a failed
            // pre-configuration in those cases.
            bool result = false;

            try
            {
                // A DUT that is not a Provider is marked Skip and returns false.
                if (ModuleHelper.DUTType_P1 == USBPDDeviceType.Provider)
                {
                    // A null product type becomes Not_Applicable and a null port type becomes
                    // DontCare, so neither lookup can leave a null for the comparison below.
                    VIF_Product_Type? ProductType = ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(USB_PD_Module_C2_Enums.PD_PRODUCT_TYPE) ?? VIF_Product_Type.Not_Applicable;
                    Status port_type_sts = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PD_PORT_TYPE) ?? Status.DontCare;
                    // The power interruption element is read only for a Port_Product whose port
                    // type is Supported; otherwise PowIntrAvail keeps the constructor default and
                    // the test is skipped.
                    if (ProductType == VIF_Product_Type.Port_Product && port_type_sts == Status.Supported)
                    {
                        // If the element is absent, the value becomes NA, which the next check
                        // also treats as a skip.
                        PowIntrAvail = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.POWER_INTERRUPTION_REQUIRED) ?? PowerInterruptionAvailable.NA;
                    }

                    // Example: any VIF value other than No_Interruption_Possible or NA reaches
                    // base.PreConfigure, and result takes that call's return value.
                    if (PowIntrAvail != PowerInterruptionAvailable.No_Interruption_Possible && PowIntrAvail != PowerInterruptionAvailable.NA)
                    {
                        result = base.PreConfigure();
                        // Sets the streamer sub-sampling ratio only on the path that runs, after
                        // the base pre-configuration.
                        m_ObjConfHelp.m_Stmr_Requisites.SubSamplingRatio = (int)ModuleHelper.SetSamplingRatio(50);
                    }
                    else
                    {
                        ObjTestResults.UpdateTestResult(TestResult.Skip);
                        ObjTestResults.UpdateTestDesc("VIF fields " + USB_PD_Module_C2_Enums.POWER_INTERRUPTION_REQUIRED.DeclaredName() + " is set to No_Interruption_Possible or not available.");
                    }
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.Skip);
                    ObjTestResults.UpdateTestDesc("PD_Port_Type is not set to " + USBPDDeviceType.Provider.DeclaredName());
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed; result keeps whatever value it had before
                // the throw.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }

        /// <summary>
        /// DEFAULT CONFIGURATION
        /// </summary>
        public override bool Configure()
        {
            bool bRetVal = false;
            try
            {

                // Without the FR_Swap board the test is marked Skip and bRetVal stays false.
                if (ModuleHelper.IsPDMFrSwapBoardConnected)
                {
                    if (IsFWImple)
                    {
                        // The firmware path reports success whatever base.Configure returns and
                        // builds no message group here.
                        bRetVal = true;
                        base.Configure();
                    }
                    else
                    {

                        // Step 2.Tester Sends SRC.FR.0 with a dead battery signal and no FR_Swap detection.
                        // Step 5.Tester Asserts the dead battery FR_Swap detection signal.
                        // Generate message when dut responds with SRC cap

                        ConstructAfterPDCMessageGroup();

                        // Test condition creation
                        TesterFields_Validation reqdValues = new TesterFields_Validation(0, 0, 0);
                        // Registers zero-valued tester field validation values before the first
                        // base configuration.
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(reqdValues);

                        // First configuration, run with testCondIter still 0, so the connector is
                        // driven false and then true.
                        bRetVal = base.Configure();

                        //step 5
                        testCondIter = 1;
                        // For Step 5 Modifications
                        m_ObjConfHelp.MessageGroup_AfterPDC = new FwMsgGrp();
                        // Generate message when dut responds with SRC cap
                        ConstructAfterPDCMessageGroup();
                        // Second configuration, with testCondIter 1; bRetVal reflects only this
                        // call, so a failed first call is not reported.
                        bRetVal = base.Configure();
                    }
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Skip);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("FRSwap AUTO box is required to run this test case. Please connect and rerun the test case");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Checked outside the try, so CC/CP validation is also skipped when a skip was
            // recorded before an exception.
            if (ObjTestCaseDetails.TestResultObject.TestResult == TestResult.Skip)
            {
                m_ObjPD2Helper.SkipCc_CpValidation();
            }
            return bRetVal;
        }

        /// <summary>
        /// AS per the Application MirrorTesterOffToGood pd_tester file, there is need to add 
        /// b) ControlExternalPowerConnector to LOW
        /// d) Assertion message
        /// e) ControlExternalPowerConnector to HIGH
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            // Sequence type keeps the entries below in the order they are added.
            FwMsgGrp msgGrp = new FwMsgGrp();
            msgGrp.cfgType = FwMsgCfgType.Sequence;
            // Tester communication is off while the control calls fill m_databuffer_PDC. It is
            // turned back on after the try, so it is restored even if a call throws.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            bool powConnFlag = false;
            // Example: with testCondIter 0 the connector goes false first and true last; with 1 it
            // goes true first and false last.
            if (testCondIter == 1)
            {
                powConnFlag = true;
            }
            FwMsgCfg msgDetails = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            try
            {
                m_ObjConfHelp.m_objPDCtrl.ControlExternalPowerConnector(powConnFlag);
                // The buffer is copied right after each control call, so each entry holds the
                // bytes that call produced.
                msgDetails.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp.msgList.Add(msgDetails);

                msgDetails = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Second entry: the CC line threshold setting for FR_Swap detection, with the
                // arguments as given.
                m_ObjConfHelp.m_objPDCtrl.CClineThresholdfor_FRswapDetection(550, 52, false);
                msgDetails.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp.msgList.Add(msgDetails);

                msgDetails = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Third entry: FR_Swap disabled on the tester before the data message is sent.
                m_ObjConfHelp.m_objPDCtrl.FR_swap_Enable(false);
                msgDetails.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp.msgList.Add(msgDetails);

                // The only entry built from a message header rather than from a control buffer: a
                // DATA_SINK_CAP data message on SOP.
                msgDetails = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                msgDetails.UpdateHeader(MsgType.DATA_SINK_CAP, 2, 0);
                msgGrp.msgList.Add(msgDetails);

                msgDetails = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Fifth entry: an assertion timestamp marker with index 1, sent after a TxTimer of
                // 5000 in the units FwMsgCfg uses.
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1);
                msgDetails.TxTimer = 5000;
                msgDetails.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp.msgList.Add(msgDetails);

                msgDetails = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Last entry puts the connector back to the opposite of its first setting.
                m_ObjConfHelp.m_objPDCtrl.ControlExternalPowerConnector(!powConnFlag);
                msgDetails.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp.msgList.Add(msgDetails);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Assigned even after an exception, which can leave a partial list; the method always
            // returns true.
            m_ObjConfHelp.MessageGroup_AfterPDC = msgGrp;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;

            return true;
        }

    
        /// <summary>
        /// Validate interaction between tester and DUT.
        /// </summary>
        public override PDTestResult Validate()
        {

            // Root result node; per-mode results are added under it by the firmware-config
            // validation.
            PDTestResult MainTestRes = new PDTestResult("PD3 Mode", "");
            try
            {
                // Executing the DC Conditions
                if (IsFWImple)
                {
                    // Only the firmware path runs the DC condition, using the VIF value captured
                    // in PreConfigure, and then registers step IDs through PreVal.
                    isDCExecuted = m_ObjPD2Helper.ExecuteFRSwap_DC_TestCondition(PowIntrAvail);
                    PreVal();
                }


                // The base validation runs on both paths, and its return value is not used.
                base.Validate();

                // A failed CC/CP assertion check returns at once, with no per-mode sub-results.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(MainTestRes))
                {
                    return MainTestRes;
                }

                // On the non-firmware path MainTestRes is returned without child results from this
                // class.
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(MainTestRes);
                }
                

            }
            catch (Exception ex) { PDValidationHelper.LogExceptionIntoDebugLogger(ex); }


            return MainTestRes;
        }

        /// <summary>
        /// Loops over the PD mode indices 0 to Count-1 and reads the dictionary by that index. If a
        /// key is missing, the exception is logged and the remaining modes are not checked.
        /// </summary>
        private PDTestResult ValidationChanges_FirmwareConfig(PDTestResult MainTestRes)
        {
            try
            {
                List<AtomicMessageSequence> AMS_List = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                Dictionary<int, PDModeDetails> ObjPDModeDetails = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                List<PDMessage> MessageHistory = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                int stAmsInd = 0, spAmsInd = 0, stMsgInd = 0, spMsgInd = 0;
                PD_Spec_Revision usedrev = PD_Spec_Revision.OLD;
                for (int Iter = 0; Iter < ObjPDModeDetails.Count; Iter++)
                {
                    stAmsInd = -1;
                    usedrev = ObjPDModeDetails[Iter].rev;
                    spAmsInd = -1;
                    // Start and stop indices for the AMS list and the assertion packets give this
                    // mode's window; CurrentIterationDetails holds the slice used below.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(Iter, out stAmsInd, out spAmsInd, AMS_List);
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(Iter, out stMsgInd, out spMsgInd, MessageHistory);

                    CurrentIterationDetails currIter = new CurrentIterationDetails(MessageHistory, stMsgInd, spMsgInd, AMS_List, stAmsInd, spAmsInd);

                    List<PDMessage> msgList = currIter.msgList;


                    var testResTree = new PDTestResult(ObjPDModeDetails[Iter].TestConditionName, "");

                    PDTestResult SubCase1 = new PDTestResult("Check to verify tester sends get sink caps message to dut and Not Supported message is recieved", "TEST.PD.FRS.SRC3.2#1");
                    PDTestResult SubCase2 = new PDTestResult("Check to verify no FRSwap Signal recieved",  "TEST.PD.FRS.SRC3.2#2");

                    //Check 1.1 Get sink caps ams initiated by my port
                    int InstanceNum = 1;
                    int currentStMsgInd = 0;
                    int currentSpMsgInd = 0;

                    // Looks for the first GetSinkCapabilities AMS in this mode's window and
                    // returns its message bounds through the out parameters.
                    AtomicMessageSequence currentAms = m_ObjPD2Helper.FindAMSForCheckID(MainTestRes, InstanceNum, currIter, out currentStMsgInd, out currentSpMsgInd, AMSName.GetSinkCapabilities);

                    // If no AMS is found, SubCase1 is Incomplete and SubCase2 is Skip, because its
                    // time window starts at that AMS.
                    if (currentAms == null)
                    {
                        SubCase1.UpdateTestDesc(AMSName.GetSourceCapabilities.DeclaredName() + " AMS is not found.");
                        SubCase1.UpdateTestResult(TestResult.Incomplete);
                        SubCase2.UpdateTestResult(TestResult.Skip);
                    }
                    else
                    {
                        int expIndex = 0;
                        int getSinkCapIndex = currentAms.ExpAMS.GetObtIndex(MsgType.DATA_GET_SINK_CAP, out expIndex, false, false);
                        // Needs at least two expected AMS elements and a Get_Sink_Cap index
                        // greater than 0; an index of 0 counts as not found.
                        if (currentAms.ExpAMS.AmsElement.Count >= 2 && getSinkCapIndex > 0)
                        {
                            PDMessage GetSinkCapPckt = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(getSinkCapIndex);
                            // Passes only when the packet at that index exists, is Get_Sink_Cap,
                            // and was not sent by the tester.
                            if (GetSinkCapPckt != null && GetSinkCapPckt.msgType == MsgType.DATA_GET_SINK_CAP && !GetSinkCapPckt.IsTesterMsg)
                            {
                                SubCase1.UpdateTestDesc(GetSinkCapPckt.msgType.DeclaredName() + " message is received " + UsbPDHelper.PacketDesc + " " + GetSinkCapPckt.ActualGlobalIndex);
                                SubCase1.UpdateTestResult(TestResult.Pass);
                            }
                            else
                            {
                                SubCase1.UpdateTestDesc(OriginType.DUT.DeclaredName() + " failed to sent the " + MsgType.DATA_GET_SINK_CAP.DeclaredName() + " message.");
                                SubCase1.UpdateTestResult(TestResult.Fail);
                            }
                        }
                        else
                        {
                            SubCase1.UpdateTestDesc(MsgType.DATA_GET_SINK_CAP.DeclaredName() + " message is not received.");
                            SubCase1.UpdateTestResult(TestResult.Fail);
                        }

                        GetDesiredAMS_Param param = new GetDesiredAMS_Param(currIter.iStAmsList, currIter.iSPAmsList, AMSName.InitiateFastRoleSwap, SOP_TYPE.SOP);
                        // Looks up the InitiateFastRoleSwap AMS inside the same window, with
                        // Sink_Port as the secondary status; its start bounds the searches below.
                        AtomicMessageSequence FRSwapAms = m_ObjPD2Helper.GetDesiredAMS(param, true, 0, AMSStatus.SOP, false, true, AMSStatus_Secondary.Sink_Port);

                        if (FRSwapAms != null)
                        {
                            // Tester-sent power disconnection switch events between the
                            // Get_Sink_Cap AMS stop and the FR_Swap AMS start, both bounds
                            // inclusive.
                            PDMessage sourceFrswapDetection = msgList.Find(x => x.msgTypeSec == MsgTypeSec.OPERATING_POWER_DISCONNECTION_SWITCH && x.ActualGlobalIndex >= currentAms.GlobalSpIndex && x.ActualGlobalIndex <= FRSwapAms.GlobalStIndex && x.IsTesterMsg);
                            if (sourceFrswapDetection != null)
                            {
                                SubCase2.UpdateTestDesc(OriginType.Tester.DeclaredName() + " operates appropriate power disconnection switch " + UsbPDHelper.PacketDesc + " " + sourceFrswapDetection.ActualGlobalIndex);
                                SubCase2.UpdateTestResult(TestResult.Pass);
                            }
                            else
                            {
                                SubCase2.UpdateTestDesc(OriginType.Tester.DeclaredName() + " does not operate appropriate power disconnection switch.");
                                SubCase2.UpdateTestResult(TestResult.Incomplete);
                            }

                            // SubCase2 is updated again after the switch check. An FR_Swap
                            // detection from the DUT in the same window gives Fail, and none gives
                            // Pass.
                            PDMessage sourceFrswapDetection1 = msgList.Find(x => x.msgTypeSec == MsgTypeSec.FR_Swap_detection && x.ActualGlobalIndex >= currentAms.GlobalSpIndex && x.ActualGlobalIndex <= FRSwapAms.GlobalStIndex && !x.IsTesterMsg);
                            if (sourceFrswapDetection1 == null)
                            {
                                SubCase2.UpdateTestDesc("No " + AMSName.InitiateFastRoleSwap.DeclaredName() + " signal is received.");
                                SubCase2.UpdateTestResult(TestResult.Pass);
                            }
                            else
                            {
                                SubCase2.UpdateTestDesc(AMSName.InitiateFastRoleSwap.DeclaredName() + " signal is received.");
                                SubCase2.UpdateTestResult(TestResult.Fail);
                            }
                            
                        }
                        else
                        {
                            // If no FR_Swap AMS is seen at all, SubCase2 passes.
                            SubCase2.UpdateTestDesc(AMSName.InitiateFastRoleSwap.DeclaredName() + " AMS not received.");
                            SubCase2.UpdateTestResult(TestResult.Pass);
                        }
                    }
                    // Both sub-results are attached under the per-mode node, including Skip and
                    // Incomplete outcomes.
                    testResTree.AddTest(SubCase1);
                    testResTree.AddTest(SubCase2);
                    MainTestRes.AddTest(testResTree);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return MainTestRes;
        }

        /// <summary>
        /// Runs only on the firmware path, after the DC condition, so that each PD mode has step
        /// metadata before validation.
        /// </summary>
        private void PreVal()
        {
            try
            {
                foreach (KeyValuePair<int, PDModeDetails> entry in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    // Each PD mode key is mapped to step ID "2".
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(entry.Key, new PDMStepID("2"));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }

       
    }
}
