/*
 * Checks a captured USB PD trace to confirm that the unit, once in EPR mode, moves correctly
 * between pairs of source power levels. This is done once for each supported PD mode in the shared
 * mode details. PreConfigure runs only if the VIF EPR support field check passes, and Configure
 * queues the test-init command for test id 153. Validate walks each mode's AMS range, and for each
 * EPR keep-alive request AMS it finds, GetAccept_PSRdyPDMsg locates the Accept (directly or after
 * a Wait), the PS_RDY and their GoodCRCs; Validate then checks VBUS timing and levels around that
 * exchange. GetListPDOTransitions_New builds the expected transition list from the last EPR source
 * capabilities, and its length is compared with the count PrimaryCheck returns. Validate must
 * store m_CurrentPDModeIndex before calling GetAccept_PSRdyPDMsg, because that method reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using NorveVo.AMS_validation;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases.EPR_Snk_Test_cases
{
    /// <summary>
    /// OBJECTIVE :
    /// The purpose of this test is to verify that portable device transitions properly between
    /// any pairs of consecutive power levels .
    /// The tester is configured to use a test algorithm that adjusts the tester error limit based
    /// upon the current reading being received from the portable device. This allows for
    /// configuration of the voltage error tolerance along the entire range of possible voltages
    /// </summary>
    class TEST_PD_PS_EPR_SRC3_2_PDO_Transitions_in_EPR_Mode : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Index of the mode Validate is processing. It is written at the top of each mode pass and
        /// read by GetAccept_PSRdyPDMsg to look up the same AMS range again.
        /// </summary>
        private int m_CurrentPDModeIndex = 0;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="TEST_PD_PS_EPR_SRC3_2_PDO_Transitions_in_EPR_Mode"/> class.
        /// </summary>
        /// <param name="objtstCaseDetails">The test case details.</param>
        /// <param name="tstrUtil">The PD configuration helper.</param>
        /// <param name="valHelper">The PD validation helper.</param>
        public TEST_PD_PS_EPR_SRC3_2_PDO_Transitions_in_EPR_Mode(TestCaseHelper.TestCaseDetails objtstCaseDetails,
            USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // VBUS sensing is switched on at construction, ahead of PreConfigure and Configure,
            // and the mode is fixed to the Rev 3.0 value.
            m_SupportedPDVersion = SupportedPDMode.USbpdSpecRev3p0;
            IsFWImple = true;
            ModuleHelper.EnableVbusSenseForPowerTestCases();
        }
        #endregion constructor


        #region PreConfigure
        /// <summary>
        /// Pre configures this test case
        /// </summary>
        /// <returns>bool</returns>
        public override bool PreConfigure()
        {
            // Returns false, skipping base.PreConfigure and the sampling setup, when the VIF EPR
            // support check fails. It also returns false when any step throws; the exception is
            // only logged.
            bool bPreConfigureStatus = false;
            try
            {
                bool status = m_ObjPD2Helper.CheckEPRSupportField_VIF(ObjTestResults, true);
                if (status)
                {
                    bPreConfigureStatus = base.PreConfigure();
                    // The sub-sampling ratio is set after base.PreConfigure returns, whatever
                    // result that call gave.
                    m_ObjConfHelp.m_Stmr_Requisites.SubSamplingRatio = (int)ModuleHelper.SetSamplingRatio(25, false, 100);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bPreConfigureStatus;
        }

        #endregion PreConfigure

        #region Configure
        /// <summary>
        /// Configures this test case
        /// </summary>
        /// <returns>bool</returns>
        public override bool Configure()
        {
            // The message group is built before base.Configure runs. Its return value is not used,
            // so the result comes from base.Configure alone, or is false if either call throws.
            bool bConfigureStatus = false;
            try
            {
                ConstructAfterPDCMessageGroup();
                bConfigureStatus = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bConfigureStatus;
        }
        /// <summary>
        /// Construct after PDC stream message group.
        /// </summary>
        /// <returns>bool</returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool bCttreamMsgGroup = false;
            try
            {
                // SetTestId(153, …) returns the message index that the test-init command is
                // attached to, together with the captive-cable flag. The flag this method returns
                // is never set to true, and Configure does not read it.
                int msgIndex = m_ObjPD2Helper.SetTestId(153, ObjTestCaseDetails.TestCaseEnum);
                m_ObjConfHelp.AddTestInitToGrpCmdPhyTest(msgIndex, m_ObjPD2Helper.IscaptiveCable.Value, true);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bCttreamMsgGroup;
        }
        #endregion Configure

        #region Validate

        public override PDTestResult Validate()
        {
            // Both packet wait limits are raised to 400 before base.Validate runs.
            m_ObjConfHelp.MaxPktWaitTimeOut = 400;
            m_ObjConfHelp.PacketReadWaitTimer_Sec = 400;
            // Registers an ignore entry for the PPS_EPR_PowerLimitedVoltage field on the shared
            // helper's IgnoreList. The entry is tied to AT_EPR_KeepAliveResponse and an initiator
            // Exit Mode VDM, and it is added before base.Validate runs.
            List<PDOEnum> ignoreField = new List<PDOEnum>();
            ignoreField.Add(PDOEnum.PPS_EPR_PowerLimitedVoltage);
            ComValIgnMod objComValidationErrorIgnore = new ComValIgnMod(-1, false, CommonValTypeEn.Protocol, false, ignoreField, true, AMSName.AT_EPR_KeepAliveResponse, MsgType.PROT_VDM, VDM_CMD.EXIT_MODE, VDM_CMD_Type.INITIATOR);
            m_ObjPD2Helper.IgnoreList.Add(objComValidationErrorIgnore);

            base.Validate();
            PDTestResult pdResult = new PDTestResult("TEST_PD_PS_EPR_SRC3_2_PDO_Transitions_in_EPR_Mode", "");

            try
            {
                // The overall result starts as Complete. Each mode's outcome is attached below as
                // a child group and does not change this value.
                pdResult.UpdateTestResult(TestResult.Complete);

                List<NorveVo.AMS_validation.AtomicMessageSequence> pktList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;


                // Each dictionary entry is validated on its own and yields one child result named
                // by its TestConditionName.
                List<KeyValuePair<int, PDModeDetails>> lstKeys = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                int AMS_Start_Index = 0; int AMS_Stop_Index = 0;
                PD_Spec_Revision Rev = PD_Spec_Revision.USbpdSpecRev3p0;
                for (int iModeCount = 0; iModeCount < lstKeys.Count; iModeCount++)
                {
                    PDTestResult objChk = new PDTestResult();
                    objChk.TestName = lstKeys[iModeCount].Value.TestConditionName;
                    AMS_Start_Index = -1; AMS_Stop_Index = -1; Rev = lstKeys[iModeCount].Value.rev;
                    // Must be stored before GetAccept_PSRdyPDMsg is called, because that method
                    // re-reads the AMS range using this index.
                    m_CurrentPDModeIndex = iModeCount;
                    // Fills this mode's bounds in the AMS list. Every keep-alive search below
                    // stays between AMS_Start_Index and AMS_Stop_Index.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(iModeCount, out AMS_Start_Index, out AMS_Stop_Index, pktList);


                    List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int PktStart = 0, PktStop = 0;
                    // Gives the packet bounds for the same mode in the protocol message list.
                    // PktStop is the limit passed to PrimaryCheck.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iModeCount, out PktStart, out PktStop, msgList);

                    // There are eleven results per mode. GetAccept_PSRdyPDMsg receives objCheck4
                    // through objCheck11 in its parameters named objCheck3 through objCheck10, so
                    // inside that method each name is one lower than here.
                    PDTestResult objCheck1 = new PDTestResult("Primary Check", "TEST.PD.PS.EPR.SRC3.2");
                    PDTestResult objCheck2 = new PDTestResult("EPR Mode Capable field check", "TEST.PD.PS.EPR.SRC3.2#1");
                    PDTestResult objCheck3 = new PDTestResult("EPR Mode Enter message check", "TEST.PD.PS.EPR.SRC3.2#2");
                    PDTestResult objCheck4 = new PDTestResult("Accept Check", "TEST.PD.PS.EPR.SRC3.2#3");
                    PDTestResult objCheck5 = new PDTestResult("PS_Rdy Check", "TEST.PD.PS.EPR.SRC3.2#4");
                    PDTestResult objCheck6 = new PDTestResult("Tester checks the VBUS is within vSrcNew or vAvsNew", "TEST.PD.PS.EPR.SRC3.2#5");
                    PDTestResult objCheck7 = new PDTestResult("Vbus transition", "TEST.PD.PS.EPR.SRC3.2#6");
                    PDTestResult objCheck8 = new PDTestResult("Tester checks VBUS voltage remains within vSrcValid", "TEST.PD.PS.EPR.EPR.SRC3.2#7");
                    PDTestResult objCheck9 = new PDTestResult("Tester checks that the VBUS voltage remains within vSrcNew", "TEST.PD.PS.EPR.SRC3.2#8");
                    PDTestResult objCheck10 = new PDTestResult("UUT does not send PS_RDY before VBUS is within vSrcNew or vAvsNew", "TEST.PD.PS.EPR.SRC3.2#9");
                    PDTestResult objCheck11 = new PDTestResult("Wait Response Check", "TEST.PD.PS.EPR.SRC3.2#10");

                    // The expected list is built from the last EPR source caps in this range.
                    // PrimaryCheck then returns a count compared with it; isSourceAligned is
                    // filled but not read afterwards.
                    List<PowerProfile> pdoList = GetListPDOTransitions_New(AMS_Start_Index, AMS_Stop_Index, objCheck1);
                    bool isSourceAligned = false;
                    int PrimaryCheckSeq1 = objEPRPwrHelper.PrimaryCheck(AMS_Stop_Index, msgList, AMS_Start_Index, PktStop, objCheck1, ref isSourceAligned);
                    PDTestResult objPDOTransitionAcc = new PDTestResult("Transition Check", "");
                    // A pass needs exact equality. For example, 30 expected entries against a
                    // count of 28 gives Fail, with both numbers in the description.
                    if (pdoList.Count == PrimaryCheckSeq1)
                    {
                        objPDOTransitionAcc.UpdateTestResult(TestResult.Complete);
                        objPDOTransitionAcc.UpdateTestDesc(string.Format("Expected PDO transition count is {0}", pdoList.Count));
                    }
                    else
                    {
                        objPDOTransitionAcc.UpdateTestResult(TestResult.Fail);
                        objPDOTransitionAcc.UpdateTestDesc(string.Format("Expected PDO transition count is {0} but obtained count is {1}", pdoList.Count, PrimaryCheckSeq1));
                    }
                    objCheck1.AddTest(objPDOTransitionAcc);

                    int IterationCnt = 0;
                    // The checks form a chain: EPR Mode Capable, then the EPR enter messages, then
                    // a located EPR source caps message. Any stage that fails marks every later
                    // check Fail and skips the transition loop.
                    bool status = objEPRPwrHelper.EPR_Mode_CapableCheck(objCheck2, AMS_Start_Index, AMS_Stop_Index, msgList);

                    if (status)
                    {
                        status = objEPRPwrHelper.EPR_EnterMessageCheck(AMS_Start_Index, AMS_Stop_Index, msgList, objCheck3, status, false);
                        if (status)
                        {
                            // The same source caps lookup as in GetListPDOTransitions_New, this
                            // time reporting into objCheck2.
                            PDMessage EPRSrcCapMsg = objEPRPwrHelper.updateLastSrcCapMsg(AMS_Start_Index, AMS_Stop_Index, objCheck2);

                            if (EPRSrcCapMsg != null)
                            {
                                // Search cursor. It moves one past each keep-alive request AMS
                                // found, so the next search starts after it.
                                int iPktTransInd = AMS_Start_Index;

                                GetDesiredAMS_Param obj = null;
                                AtomicMessageSequence objSelAMSConfig = null;

                                PDMessage requestPDMsg = null;
                                PDMessage previousRequestPDMsg = null;

                                // Passed by ref to ValidateSlewRate, so any value written there
                                // carries into the next transition.
                                double ExpectedTime = Convert.ToDouble(1);

                                // iseqCount only caps the number of searches at AMS_Stop_Index
                                // minus AMS_Start_Index. Once no further AMS is found, the
                                // remaining passes get null again; if at least one AMS was found
                                // earlier, they record nothing.
                                for (int iseqCount = iPktTransInd; iseqCount < AMS_Stop_Index; iseqCount++)
                                {
                                    obj = new GetDesiredAMS_Param(iPktTransInd, AMS_Stop_Index, AMSName.AT_EPR_KeepAliveRequest, SOP_TYPE.SOP, false, false, false);
                                    // Gives the next AT_EPR_KeepAliveRequest AMS on SOP between
                                    // the cursor and the stop index, or null.
                                    objSelAMSConfig = m_ObjPD2Helper.GetDesiredAMS(obj, true, 0, 0, false, true, AMSStatus_Secondary.FAIL);



                                    if (objSelAMSConfig != null)
                                    {

                                        IterationCnt++;
                                        iPktTransInd = objSelAMSConfig.AmsIndex + 1;

                                        // Cleared for each found AMS. If the index check below
                                        // fails, previousRequestPDMsg becomes null at the end of
                                        // this pass.
                                        requestPDMsg = null;
                                        PDMessage acceptPDMsg = null;
                                        PDMessage PS_RdyPDMsg = null;
                                        PDMessage requestGoodCRcPDMsg = null, acceptGoodCRcPDMsg = null, PS_RdyGoodCRcPDMsg = null;
                                        // The first element's ObtainedPDMsgIndex points into
                                        // msgList. It is range-checked here before
                                        // GetAccept_PSRdyPDMsg indexes the list with it.
                                        int SrcCapMsg_ProtIndex = objSelAMSConfig.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                        if (SrcCapMsg_ProtIndex >= 0 && SrcCapMsg_ProtIndex < msgList.Count)
                                        {
                                            // A true result means the request, the Accept, the
                                            // PS_RDY and the GoodCRC for each of them were all
                                            // located.
                                            status = GetAccept_PSRdyPDMsg(objCheck4, objCheck5, objCheck6, objCheck7, objCheck8, objCheck9, objCheck10, objCheck11, out requestPDMsg,
                                                                                    out acceptPDMsg, out PS_RdyPDMsg,
                                                                                    out requestGoodCRcPDMsg, out acceptGoodCRcPDMsg,
                                                                                    out PS_RdyGoodCRcPDMsg, SrcCapMsg_ProtIndex, objSelAMSConfig.AmsIndex);
                                        }
                                        else
                                        {
                                            // The Accept result is left Incomplete rather than
                                            // Fail because the AMS gave no usable message index;
                                            // the later checks are failed, and the Wait Response
                                            // result is not touched.
                                            status = false;
                                            objCheck4.UpdateTestResult(TestResult.Incomplete);
                                            objCheck4.UpdateTestDesc("Check the EPR_Request AMS sequence and confirm the failure");
                                            objCheck5.UpdateTestResult(TestResult.Fail);
                                            objCheck6.UpdateTestResult(TestResult.Fail);
                                            objCheck7.UpdateTestResult(TestResult.Fail);
                                            objCheck8.UpdateTestResult(TestResult.Fail);
                                            objCheck9.UpdateTestResult(TestResult.Fail);
                                            objCheck10.UpdateTestResult(TestResult.Fail);
                                        }

                                        if (status)
                                        {
                                            double VSrcNew_Exp = 0.0, VSrcValid_Exp = 0.0, PreviousVoltage = 0.0;
                                            // Derives the expected vSrcNew and vSrcValid limits
                                            // and the starting voltage from the previous request.
                                            // On the first transition previousRequestPDMsg is
                                            // null.
                                            objEPRPwrHelper.UpdatePreviousVoltage_Requested(previousRequestPDMsg, out VSrcNew_Exp, out VSrcValid_Exp, out PreviousVoltage);
                                            // oData_V is used further down as the 1-based position
                                            // of the requested object in the EPR source caps.
                                            UsbPDHelper.TryGetPayloadMsgElement(requestPDMsg.PdoList, PDOEnum.PPS_EPR_PowerLimitedVoltage, out PDOElement oData_V);
                                            UsbPDHelper.TryGetPayloadMsgElement(requestPDMsg.PdoList, PDOEnum.EPR_Mode_Data_Object_Type, out PDOElement oData_Type);

                                            PDOEnum outputElement = PDOEnum.PPSPowerLimitedCurrent;
                                            // A zero data object type selects
                                            // PPSPowerLimitedCurrent as the output element; any
                                            // other value selects EPR_AdjVloatgeOperationalPDPI.
                                            // That element's value becomes VBUS_Volt, Out_Voltage
                                            // and the default Max_Voltage.
                                            if ((int)oData_Type.DecValue != 0)
                                            {
                                                outputElement = PDOEnum.EPR_AdjVloatgeOperationalPDPI;
                                            }
                                            UsbPDHelper.TryGetPayloadMsgElement(requestPDMsg.PdoList, outputElement, out PDOElement oData_Out_I);

                                            double Out_Voltage = oData_Out_I.DecValue;
                                            double Max_Voltage = oData_Out_I.DecValue;
                                            List<PDOData> eprAVS_PPS_Req = EPRSrcCapMsg.PdoList.FindAll(x => x.GetPDOElement(PDOEnum.APDOTypeBits, "").DecValue != 0 && x.GetPDOElement(PDOEnum.APDODataObjectType, "").DecValue != 0);
                                            // The position is 1-based, so a value of 8 reads
                                            // PdoList[7]. When that element's type is not
                                            // APDOAVSPowerLimitVoltage, its value replaces
                                            // Max_Voltage.
                                            PDOElement VoltagePDOData = EPRSrcCapMsg.PdoList[(int)oData_V.DecValue - 1].GetPDOElement(PDOEnum.APDOMaxVoltage, "");
                                            if (VoltagePDOData.PdoType != PDOEnum.APDOAVSPowerLimitVoltage)
                                            {
                                                Max_Voltage = VoltagePDOData.DecValue;
                                            }
                                            else
                                            {
                                                Max_Voltage = oData_Out_I.DecValue;
                                            }
                                            // Checked at the Accept GoodCRC against the limits
                                            // derived from the previous request.
                                            objEPRPwrHelper.Validate_VSrcNew_VAVSNew(objCheck6, acceptGoodCRcPDMsg, VSrcNew_Exp, VSrcValid_Exp, oData_V);

                                            m_ObjPD2Helper.ValidateSlewRate(objCheck7, requestPDMsg, acceptPDMsg, PS_RdyPDMsg, ref ExpectedTime);
                                            objCheck7.UpdateTestResult(TestResult.Complete);

                                            // Both results are set to Complete first; the
                                            // tSrcReady calls below then report into them.
                                            objCheck8.UpdateTestResult(TestResult.Complete);
                                            objCheck9.UpdateTestResult(TestResult.Complete);
                                            double VBUS_Volt = oData_Out_I.DecValue;
                                            // A rise is timed from the Accept's start time;
                                            // anything else, including an equal voltage, is timed
                                            // from the Accept GoodCRC's start time. objCheck8
                                            // starts at that point with 0.72 and the last flag
                                            // false, and objCheck9 starts 0.72 later with 0.100
                                            // and the flag true. For example, a reference of 5.000
                                            // gives starts of 5.000 and 5.720.
                                            if (VBUS_Volt > PreviousVoltage)
                                            {
                                                objEPRPwrHelper.ValidateVBUS_tSrcReady(objCheck8, PreviousVoltage, VBUS_Volt, acceptPDMsg.dStartTime, 0.72, true, (PowerSupplyType)(int)oData_Type.ParamValue,
                                                    Out_Voltage, Max_Voltage, false);
                                                objEPRPwrHelper.ValidateVBUS_tSrcReady(objCheck9, PreviousVoltage, VBUS_Volt, acceptPDMsg.dStartTime + 0.72, 0.100, true, (PowerSupplyType)(int)oData_Type.ParamValue,
                                                    Out_Voltage, Max_Voltage, true);
                                            }
                                            else
                                            {
                                                objEPRPwrHelper.ValidateVBUS_tSrcReady(objCheck8, PreviousVoltage, VBUS_Volt, acceptGoodCRcPDMsg.dStartTime, 0.72, false, (PowerSupplyType)(int)oData_Type.ParamValue,
                                                    Out_Voltage, Max_Voltage, false);
                                                objEPRPwrHelper.ValidateVBUS_tSrcReady(objCheck9, PreviousVoltage, VBUS_Volt, acceptGoodCRcPDMsg.dStartTime + 0.72, 0.100, false, (PowerSupplyType)(int)oData_Type.ParamValue,
                                                    Out_Voltage, Max_Voltage, true);
                                            }
                                            // Overwrites VSrcNew_Exp and VSrcValid_Exp through its
                                            // out parameters; neither value is read again in this
                                            // pass.
                                            objEPRPwrHelper.CheckVbusVoltageDuringPSRdy(objCheck10, PS_RdyPDMsg, out VSrcNew_Exp, out VSrcValid_Exp, PreviousVoltage, oData_V, oData_Out_I);
                                        }
                                    }
                                    else
                                    {
                                        // The sequence is marked incomplete only when no
                                        // keep-alive request AMS has been found yet in this mode.
                                        // Misses after at least one hit add nothing.
                                        if (IterationCnt <= 0)
                                        {
                                            m_ObjPD2Helper.UpdateInComplete_Seq(objCheck4, objSelAMSConfig);

                                            objCheck5.UpdateTestResult(TestResult.Fail);
                                            objCheck6.UpdateTestResult(TestResult.Fail);
                                            objCheck7.UpdateTestResult(TestResult.Fail);
                                            objCheck8.UpdateTestResult(TestResult.Fail);
                                            objCheck9.UpdateTestResult(TestResult.Fail);
                                            objCheck10.UpdateTestResult(TestResult.Fail);
                                        }
                                    }
                                    // Carries this pass's request forward as the starting point of
                                    // the next transition. If no AMS was found in this pass,
                                    // requestPDMsg still holds the last one found.
                                    previousRequestPDMsg = requestPDMsg;
                                }
                            }
                            else
                            {
                                // When no EPR source caps message is found, objCheck2 is set to
                                // Fail even though the capable check passed.
                                objCheck2.UpdateTestResult(TestResult.Fail);
                                objCheck3.UpdateTestResult(TestResult.Fail);
                                objCheck4.UpdateTestResult(TestResult.Fail);
                                objCheck5.UpdateTestResult(TestResult.Fail);
                                objCheck6.UpdateTestResult(TestResult.Fail);
                                objCheck7.UpdateTestResult(TestResult.Fail);
                                objCheck8.UpdateTestResult(TestResult.Fail);
                                objCheck9.UpdateTestResult(TestResult.Fail);
                                objCheck10.UpdateTestResult(TestResult.Fail);
                            }
                        }
                        else
                        {
                            objCheck5.UpdateTestResult(TestResult.Fail);
                            objCheck6.UpdateTestResult(TestResult.Fail);
                            objCheck7.UpdateTestResult(TestResult.Fail);
                            objCheck8.UpdateTestResult(TestResult.Fail);
                            objCheck9.UpdateTestResult(TestResult.Fail);
                            objCheck10.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        objCheck3.UpdateTestResult(TestResult.Fail);
                        objCheck4.UpdateTestResult(TestResult.Fail);
                        objCheck5.UpdateTestResult(TestResult.Fail);
                        objCheck6.UpdateTestResult(TestResult.Fail);
                        objCheck7.UpdateTestResult(TestResult.Fail);
                        objCheck8.UpdateTestResult(TestResult.Fail);
                        objCheck9.UpdateTestResult(TestResult.Fail);
                        objCheck10.UpdateTestResult(TestResult.Fail);
                    }

                    // Results are added in fixed order, 1 to 11, under this mode's group.
                    objChk.AddTest(objCheck1);
                    objChk.AddTest(objCheck2);
                    objChk.AddTest(objCheck3);
                    objChk.AddTest(objCheck4);
                    objChk.AddTest(objCheck5);
                    objChk.AddTest(objCheck6);
                    objChk.AddTest(objCheck7);
                    objChk.AddTest(objCheck8);
                    objChk.AddTest(objCheck9);
                    objChk.AddTest(objCheck10);
                    objChk.AddTest(objCheck11);
                    pdResult.AddTest(objChk);
                }

            }
            catch (Exception ex)
            {
                // An exception stops processing of the current mode and all remaining modes.
                // Groups already added stay in pdResult, which keeps its Complete state.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return pdResult;
        }
        /// <summary>
        /// Follows the response chain for the request at msgList index iMsgInd and records each
        /// step into the results passed in. It returns true only when the Accept, the PS_RDY and
        /// the GoodCRCs for the request, Accept and PS_RDY are all present. The out values start as
        /// null and keep whatever was found before a failure, so callers must check the return
        /// value before using them. Parameters objCheck3 to objCheck10 here correspond to
        /// Validate's objCheck4 to objCheck11.
        /// </summary>
        private bool GetAccept_PSRdyPDMsg(PDTestResult objCheck3, PDTestResult objCheck4, PDTestResult objCheck5, PDTestResult objCheck6, PDTestResult objCheck7,
            PDTestResult objCheck8, PDTestResult objCheck9, PDTestResult objCheck10, out PDMessage requestPDMsg, out PDMessage ResponseMsg, out PDMessage psRdyPDMsg, out PDMessage requestGoodCRcPDMsg,
            out PDMessage acceptGoodCRcPdMsg, out PDMessage psRdyGoodCRcPDMsg, int iMsgInd, int currentAMS)
        {
            bool status = false;
            requestPDMsg = null;
            ResponseMsg = null;
            psRdyPDMsg = null;
            requestGoodCRcPDMsg = null;
            acceptGoodCRcPdMsg = null;
            psRdyGoodCRcPDMsg = null;

            // PktIndex holds the mode index set by Validate, not a packet index. PD_Stop_Pkt is
            // read only by the Wait branch.
            int PktIndex = m_CurrentPDModeIndex, PD_Stop_Pkt = -1, PD_Start_Pkt = -1;
            try
            {
                List<NorveVo.AMS_validation.AtomicMessageSequence> pktList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // The range is read for the mode being validated. PD_Stop_Pkt is used only as
                // the search limit in the Wait branch.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(PktIndex, out PD_Start_Pkt, out PD_Stop_Pkt, pktList);
                // Validate range-checks iMsgInd before this call.
                requestPDMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iMsgInd];

                // If the request has no GoodCRC, every check is failed and false is returned, with
                // only requestPDMsg set.
                requestGoodCRcPDMsg = PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, requestPDMsg.msgType, requestPDMsg.ActualGlobalIndex, requestPDMsg.IsTesterMsg, out _, out _, false);
                if (requestGoodCRcPDMsg == null)
                {
                    objCheck3.UpdateTestResult(TestResult.Fail);
                    objCheck3.UpdateTestDesc(String.Format("DUT failed to respond with {0} for the {1} at the protocol index {2}",
                         MsgType.PROT_CTRL_GOODCRC.DeclaredName(), MsgType.PROT_DATA_SRC_CAP.DeclaredName(), requestPDMsg.ActualGlobalIndex));
                    objCheck4.UpdateTestResult(TestResult.Fail);
                    objCheck5.UpdateTestResult(TestResult.Fail);
                    objCheck6.UpdateTestResult(TestResult.Fail);
                    objCheck7.UpdateTestResult(TestResult.Fail);
                    objCheck8.UpdateTestResult(TestResult.Fail);
                    objCheck9.UpdateTestResult(TestResult.Fail);
                    objCheck10.UpdateTestResult(TestResult.Fail);
                }
                else
                {
                    int iResponseTime = 0;
                    ValidateMsgSeq valMsgSeq = new ValidateMsgSeq(MsgType.PROT_DATA_SRC_CAP, requestPDMsg.IsTesterMsg, 0, SOP_TYPE.SOP, requestPDMsg.ActualGlobalIndex, MsgTypeSec.PROT_EPR_KEEP_ALIVE_ACK);
                    // The search starts just after the request. The response's type then selects
                    // one of four branches: Accept, Reject, Wait, or anything else including no
                    // message.
                    ResponseMsg = m_ObjPD2Helper.objHelper.GetPDMsgResponseFromList(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, requestPDMsg.ActualGlobalIndex + 1, valMsgSeq, out iResponseTime, true, true);

                    if (ResponseMsg != null && ResponseMsg.msgType == MsgType.PROT_CTRL_ACCEPT)
                    {
                        acceptGoodCRcPdMsg = PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, ResponseMsg.msgType, ResponseMsg.ActualGlobalIndex, ResponseMsg.IsTesterMsg, out _, out _, false);
                        if (acceptGoodCRcPdMsg == null)
                        {
                            objCheck3.UpdateTestResult(TestResult.Incomplete);
                            objCheck3.UpdateTestDesc(String.Format("Tester failed to respond with {0} for the {1} at the protocol index {2}",
                                 MsgType.PROT_CTRL_GOODCRC.DeclaredName(), MsgType.PROT_CTRL_ACCEPT.DeclaredName(), ResponseMsg.ActualGlobalIndex));
                            objCheck4.UpdateTestResult(TestResult.Fail);
                            objCheck5.UpdateTestResult(TestResult.Fail);
                            objCheck6.UpdateTestResult(TestResult.Fail);
                            objCheck7.UpdateTestResult(TestResult.Fail);
                            objCheck8.UpdateTestResult(TestResult.Fail);
                            objCheck9.UpdateTestResult(TestResult.Fail);
                            objCheck10.UpdateTestResult(TestResult.Fail);
                        }
                        else
                        {
                            //To get the corresponding PS_RDY for the Accept
                            iResponseTime = 0;
                            // The PS_RDY search begins just after the Accept's index.
                            ValidateMsgSeq valMsgSeq1 = new ValidateMsgSeq(MsgType.PROT_CTRL_ACCEPT, false, 0, SOP_TYPE.SOP, ResponseMsg.ActualGlobalIndex, MsgTypeSec.PROT_EPR_KEEP_ALIVE_ACK);
                            psRdyPDMsg = m_ObjPD2Helper.objHelper.GetPDMsgResponseFromList(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList,
                               valMsgSeq1.iPktIndex + 1, valMsgSeq1, out iResponseTime, false, true);
                            objCheck3.UpdateTestResult(TestResult.Complete);
                            objCheck3.UpdateTestDesc(String.Format("DUT Responded With {0} at Protocol Index {1}", ResponseMsg.msgType.DeclaredName(), ResponseMsg.ActualGlobalIndex));
                            // objCheck10 here is Validate's Wait Response Check. A direct Accept
                            // completes it with the Accept's description.
                            objCheck10.UpdateTestResult(TestResult.Complete);
                            objCheck10.UpdateTestDesc(String.Format("DUT Responded With {0} at Protocol Index {1}", ResponseMsg.msgType.DeclaredName(), ResponseMsg.ActualGlobalIndex));


                            if (psRdyPDMsg != null && psRdyPDMsg.msgType == MsgType.PROT_CTRL_PS_RDY)
                            {

                                psRdyGoodCRcPDMsg = PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, psRdyPDMsg.msgType, psRdyPDMsg.ActualGlobalIndex, psRdyPDMsg.IsTesterMsg, out _, out _, false);
                                if (psRdyGoodCRcPDMsg == null)
                                {
                                    objCheck4.UpdateTestResult(TestResult.Incomplete);
                                    objCheck4.UpdateTestDesc(String.Format("Tester failed to respond with {0} for the {1} at the protocol index {2}",
                                         MsgType.PROT_CTRL_GOODCRC.DeclaredName(), MsgType.PROT_CTRL_ACCEPT.DeclaredName(), ResponseMsg.ActualGlobalIndex));
                                    objCheck5.UpdateTestResult(TestResult.Fail);
                                    objCheck6.UpdateTestResult(TestResult.Fail);
                                    objCheck7.UpdateTestResult(TestResult.Fail);
                                    objCheck8.UpdateTestResult(TestResult.Fail);
                                    objCheck9.UpdateTestResult(TestResult.Fail);
                                }
                                else
                                {
                                    status = true;
                                    // The transition timer is measured from the Accept to the
                                    // PS_RDY and reported into the PS_Rdy result.
                                    m_ObjPD2Helper.ValidatetSrcTransReqTimer(objCheck4, m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, ResponseMsg, psRdyPDMsg, true);
                                }

                            }
                            else
                            {
                                objCheck4.UpdateTestResult(TestResult.Fail);
                                objCheck4.UpdateTestDesc(String.Format("DUT failed to respond with {0} for the Tester initiated {1} at the protocol index {2}",
                             MsgType.PROT_CTRL_PS_RDY.DeclaredName(), MsgType.PROT_CTRL_EPR_Request_OneOne.DeclaredName(), requestPDMsg.ActualGlobalIndex));
                                objCheck5.UpdateTestResult(TestResult.Fail);
                                objCheck6.UpdateTestResult(TestResult.Fail);
                                objCheck7.UpdateTestResult(TestResult.Fail);
                                objCheck8.UpdateTestResult(TestResult.Fail);
                                objCheck9.UpdateTestResult(TestResult.Fail);
                                objCheck10.UpdateTestResult(TestResult.Fail);
                            }
                        }

                    }
                    else if (ResponseMsg != null && ResponseMsg.msgType == MsgType.PROT_CTRL_REJECT)
                    {
                        // A Reject is only a Warning on the Accept result, but every later check
                        // is failed and status stays false.
                        objCheck3.UpdateTestResult(TestResult.Warning);
                        objCheck3.UpdateTestDesc(String.Format("DUT Responded With {0} at Protocol Index {1}", ResponseMsg.msgType.DeclaredName(), ResponseMsg.ActualGlobalIndex));
                        objCheck4.UpdateTestResult(TestResult.Fail);
                        objCheck5.UpdateTestResult(TestResult.Fail);
                        objCheck6.UpdateTestResult(TestResult.Fail);
                        objCheck7.UpdateTestResult(TestResult.Fail);
                        objCheck8.UpdateTestResult(TestResult.Fail);
                        objCheck9.UpdateTestResult(TestResult.Fail);
                        objCheck10.UpdateTestResult(TestResult.Fail);
                    }
                    else if (ResponseMsg != null && ResponseMsg.msgType == MsgType.PROT_CTRL_WAIT)
                    {
                        objCheck3.UpdateTestResult(TestResult.Complete);
                        objCheck3.UpdateTestDesc(String.Format("DUT Responded With {0} at Protocol Index {1}", ResponseMsg.msgType.DeclaredName(), ResponseMsg.ActualGlobalIndex));

                        bool wait_Timeout = false;
                        AMSName amsName = AMSName.AT_EPR_KeepAliveRequest;
                        // Searches from the current AMS up to the mode's stop AMS for the message
                        // that follows the Wait. wait_Timeout is set by the helper, and the flow
                        // continues only if it stays false and the message is an Accept.
                        PDMessage sourceCap = m_ObjPD2Helper.ValidateWaitMessage(msgList, currentAMS, PD_Stop_Pkt, amsName,
                            ref wait_Timeout, true, 1);

                        if (sourceCap != null && (!wait_Timeout && sourceCap.msgType == MsgType.PROT_CTRL_ACCEPT))
                        {
                            // The GoodCRC and PS_RDY lookups in this branch and the transition
                            // timer all use the Accept returned by the helper.
                            ResponseMsg = sourceCap;
                            acceptGoodCRcPdMsg = PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, ResponseMsg.msgType, ResponseMsg.ActualGlobalIndex, ResponseMsg.IsTesterMsg, out _, out _, false);
                            if (acceptGoodCRcPdMsg == null)
                            {
                                objCheck3.UpdateTestResult(TestResult.Incomplete);
                                objCheck3.UpdateTestDesc(String.Format("Tester failed to respond with {0} for the {1} at the protocol index {2}",
                                     MsgType.PROT_CTRL_GOODCRC.DeclaredName(), MsgType.PROT_CTRL_ACCEPT.DeclaredName(), ResponseMsg.ActualGlobalIndex));
                                objCheck4.UpdateTestResult(TestResult.Fail);
                                objCheck5.UpdateTestResult(TestResult.Fail);
                                objCheck6.UpdateTestResult(TestResult.Fail);
                                objCheck7.UpdateTestResult(TestResult.Fail);
                                objCheck8.UpdateTestResult(TestResult.Fail);
                                objCheck9.UpdateTestResult(TestResult.Fail);
                                objCheck10.UpdateTestResult(TestResult.Fail);
                            }
                            else
                            {
                                iResponseTime = 0;
                                ValidateMsgSeq valMsgSeq1 = new ValidateMsgSeq(MsgType.PROT_CTRL_ACCEPT, false, 0, SOP_TYPE.SOP, ResponseMsg.ActualGlobalIndex, MsgTypeSec.PROT_EPR_KEEP_ALIVE_ACK);
                                objCheck10.UpdateTestResult(TestResult.Complete);
                                objCheck10.UpdateTestDesc(String.Format("DUT Responded With {0} at Protocol Index {1}", ResponseMsg.msgType.DeclaredName(), ResponseMsg.ActualGlobalIndex));

                                psRdyPDMsg = m_ObjPD2Helper.objHelper.GetPDMsgResponseFromList(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList,
                                   valMsgSeq1.iPktIndex + 1, valMsgSeq1, out iResponseTime, false, true);
                                // The PS_RDY found in this branch is checked only for null, unlike
                                // the direct Accept branch, which also checks that its type is
                                // PS_RDY.
                                if (psRdyPDMsg != null)
                                {
                                    psRdyGoodCRcPDMsg = PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, psRdyPDMsg.msgType, psRdyPDMsg.ActualGlobalIndex, psRdyPDMsg.IsTesterMsg, out _, out _, false);
                                    if (psRdyGoodCRcPDMsg == null)
                                    {
                                        objCheck4.UpdateTestResult(TestResult.Incomplete);
                                        objCheck4.UpdateTestDesc(String.Format("Tester failed to respond with {0} for the {1} at the protocol index {2}",
                                             MsgType.PROT_CTRL_GOODCRC.DeclaredName(), MsgType.PROT_CTRL_ACCEPT.DeclaredName(), ResponseMsg.ActualGlobalIndex));
                                        objCheck5.UpdateTestResult(TestResult.Fail);
                                        objCheck6.UpdateTestResult(TestResult.Fail);
                                        objCheck7.UpdateTestResult(TestResult.Fail);
                                        objCheck8.UpdateTestResult(TestResult.Fail);
                                        objCheck9.UpdateTestResult(TestResult.Fail);
                                        objCheck10.UpdateTestResult(TestResult.Fail);
                                    }
                                    else
                                    {
                                        status = true;
                                        // sourceCap and ResponseMsg refer to the same Accept at
                                        // this point.
                                        m_ObjPD2Helper.ValidatetSrcTransReqTimer(objCheck4, m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, sourceCap, psRdyPDMsg, true);
                                    }
                                }
                                else
                                {
                                    objCheck4.UpdateTestResult(TestResult.Fail);
                                    objCheck4.UpdateTestDesc(String.Format("DUT failed to respond with {0} for the Tester initiated {1} at the protocol index {2}",
                                   MsgType.PROT_CTRL_PS_RDY.DeclaredName(), MsgType.PROT_CTRL_EPR_Request_OneOne.DeclaredName(), requestPDMsg.ActualGlobalIndex));
                                    objCheck5.UpdateTestResult(TestResult.Fail);
                                    objCheck6.UpdateTestResult(TestResult.Fail);
                                    objCheck7.UpdateTestResult(TestResult.Fail);
                                    objCheck8.UpdateTestResult(TestResult.Fail);
                                    objCheck9.UpdateTestResult(TestResult.Fail);
                                    objCheck10.UpdateTestResult(TestResult.Fail);
                                }
                            }
                        }
                        else
                        {
                            // A Wait followed by a timeout, no message, or a non-Accept message is
                            // reported as a missing Accept.
                            objCheck3.UpdateTestResult(TestResult.Fail);
                            objCheck3.UpdateTestDesc(String.Format("DUT failed to respond with {0} for the Tester initiated {1} at the protocol index {2}",
                                     MsgType.PROT_CTRL_ACCEPT.DeclaredName(), MsgType.PROT_CTRL_EPR_Request_OneOne.DeclaredName(), requestPDMsg.ActualGlobalIndex));
                            objCheck4.UpdateTestResult(TestResult.Fail);
                            objCheck5.UpdateTestResult(TestResult.Fail);
                            objCheck6.UpdateTestResult(TestResult.Fail);
                            objCheck7.UpdateTestResult(TestResult.Fail);
                            objCheck8.UpdateTestResult(TestResult.Fail);
                            objCheck9.UpdateTestResult(TestResult.Fail);
                            objCheck10.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        // Covers a missing response and any type other than Accept, Reject or
                        // Wait.
                        objCheck3.UpdateTestResult(TestResult.Fail);
                        objCheck3.UpdateTestDesc(String.Format("DUT failed to respond with {0} for the Tester initiated {1} at the protocol index {2}",
                       MsgType.PROT_CTRL_ACCEPT.DeclaredName(), MsgType.PROT_CTRL_EPR_Request_OneOne.DeclaredName(), requestPDMsg.ActualGlobalIndex));
                        objCheck4.UpdateTestResult(TestResult.Fail);
                        objCheck5.UpdateTestResult(TestResult.Fail);
                        objCheck6.UpdateTestResult(TestResult.Fail);
                        objCheck7.UpdateTestResult(TestResult.Fail);
                        objCheck8.UpdateTestResult(TestResult.Fail);
                        objCheck9.UpdateTestResult(TestResult.Fail);
                        objCheck10.UpdateTestResult(TestResult.Fail);
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception, status stays false and the out parameters keep whatever had
                // been found.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }

        /// <summary>
        /// Gets the list of PDO transitions between the test points specified.
        /// </summary>
        /// <param name="stAMS">Start AMS Index</param>
        /// <param name="spAMS">Stop AMS Index</param>
        /// <param name="objCheck1">PD result object</param>
        /// <returns>List[PowerProfile]</returns>
        private List<PowerProfile> GetListPDOTransitions_New(int stAMS, int spAMS, PDTestResult objCheck1)
        {
            // Returns an empty list when no EPR source caps message is found in the range or when
            // anything throws. Otherwise the caps are converted to power profiles and expanded
            // into transitions.
            List<PowerProfile> pdoList = new List<PowerProfile>();

            try
            {
                List<PowerProfile> powerProfileList = new List<PowerProfile>();
                PDMessage EPRSrcCapMsg = objEPRPwrHelper.updateLastSrcCapMsg(stAMS, spAMS, objCheck1);
                if (EPRSrcCapMsg != null)
                {
                    m_ObjPD2Helper.ConvertPDOEletoPowerProf(powerProfileList, EPRSrcCapMsg);
                    if (powerProfileList != null)
                    {
                        pdoList = GetAllVoltageTransitionFromPDOList(powerProfileList, EPRSrcCapMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return pdoList;
        }
        /// <summary>
        /// Builds the expected transition sequence. Each non-zero profile from list position 7
        /// onward is paired with every earlier non-zero profile, nearest first, as the two entries
        /// [this, earlier]. A profile's pairs are added three times when its source caps object has
        /// EPR_ModeField equal to 1, and once otherwise. For example, with nine non-zero profiles,
        /// position 7 pairs with positions 6 down to 0 for 14 entries, and position 8 pairs with 7
        /// down to 0 for 16 entries, 30 in all; if position 8 were flagged, its 16 entries would be
        /// added three times, giving 62. The count is in entries, two per pair, and that count is
        /// what Validate compares with PrimaryCheck.
        /// </summary>
        public List<PowerProfile> GetAllVoltageTransitionFromPDOList(List<PowerProfile> pdoList, PDMessage EPRSrcCap)
        {
            List<PowerProfile> ListofPowerProfiles = new List<PowerProfile>();
            List<PowerProfile> EachTransListofPowerProfiles = new List<PowerProfile>();

            try
            {
                bool EprMode = false;
                // Fewer than seven profiles gives an empty list. Only positions 7 and later start
                // transitions, although earlier positions serve as their targets.
                if (pdoList.Count >= 7)
                {
                    for (int ind_1 = 7; ind_1 < pdoList.Count; ind_1++)
                    {
                        EachTransListofPowerProfiles = new List<PowerProfile>();
                        EprMode = false;
                        // Index is 1-based into EPRSrcCap.PdoList. A missing element, or one typed
                        // APDOAVSPowerLimitVoltage, leaves EprMode false.
                        PDOElement PDO_Ele_Name = EPRSrcCap.PdoList[pdoList[ind_1].Index - 1].GetPDOElement(PDOEnum.EPR_ModeField, "");
                        if (PDO_Ele_Name != null && PDO_Ele_Name.PdoType != PDOEnum.APDOAVSPowerLimitVoltage)
                        {
                            if (PDO_Ele_Name.ParamValue == 1)
                            {
                                EprMode = true;
                            }
                        }


                        // A profile with zero voltage and zero maximum current contributes no
                        // pairs. It also never appears as a target, because of the same test in
                        // the inner loop.
                        if ((pdoList[ind_1].Voltage != 0 ||
                               pdoList[ind_1].MaxCurrent != 0))
                        {
                            if (ind_1 > 0)
                            {
                                for (int ind_t = ind_1 - 1; ind_t >= 0; ind_t--)
                                {
                                    if (pdoList[ind_t].Voltage != 0 || pdoList[ind_t].MaxCurrent != 0)
                                    {
                                        EachTransListofPowerProfiles.Add(pdoList[ind_1]);
                                        EachTransListofPowerProfiles.Add(pdoList[ind_t]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            /* PDOs without voltage and current are not added */
                            continue;
                        }
                        // One copy of the pairs by default, three when EprMode is set.
                        int Max_Value = 1;
                        if (EprMode == true)
                        {
                            Max_Value = 3;
                        }
                        for (int ind_a = 0; ind_a < Max_Value; ind_a++)
                        {
                            for (int ind_t = 0; ind_t < EachTransListofPowerProfiles.Count; ind_t++)
                            {
                                ListofPowerProfiles.Add(EachTransListofPowerProfiles[ind_t]);
                            }
                        }
                    }
                }
                // The debug log lists each entry's Index minus 1, each followed by a "- "
                // separator, in the order Validate expects the transitions.
                string strPdoList = "";
                for (int ind_m = 0; ind_m < ListofPowerProfiles.Count; ind_m++)
                {
                    strPdoList += (ListofPowerProfiles[ind_m].Index - 1).ToString() + "- ";
                }
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOG_INFO,
                                                    "Expected PDO Transition : " + strPdoList);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return ListofPowerProfiles;
        }
        #endregion Validate
    }
}
