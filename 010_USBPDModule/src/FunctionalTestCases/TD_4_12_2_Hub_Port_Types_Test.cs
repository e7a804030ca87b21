/*
 * Runs a hub port-type functional test in two phases. Configure checks a static VIF element and
 * builds a label-to-port map (TrackIndex) from the VIF components through UpdatePortDetails and
 * AddPort. It then prompts the operator to connect each further Type-C port, marks the chosen
 * label as executed with its sequence number, and starts the tester with that port's type.
 * Validate walks TrackIndex in that sequence; for each executed port, ValidateIteration queues the
 * expected protocol steps, verifies them, and inspects message windows for initiator VDMs and
 * DR_Swap. Fields such as iNumUFP, iPrevSpIndex, iPDCInd and objVIFValue carry over from port to
 * port, so ports must be validated in order and the UFP count is judged only after the last port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using System.Windows.Forms;
using TestCaseHelper;
using AppFrameWork;

namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// The fields carry state from Configure into Validate, and from one port iteration of Validate
    /// into the next.
    /// </summary>
    class TD_4_12_2_Hub_Port_Types_Test : FunctionalTests
    {
        /// <summary>
        /// Upper bound of the prompt loop in Configure; it is read again in the constructor.
        /// </summary>
        int iTotalPorts = ModuleHelper.P_Func_NoofType_C_Port;
        /// <summary>
        /// Global index of the last matched message of the previous port, passed to VerifyTestCase
        /// so each port's search continues after the previous port's traffic.
        /// </summary>
        int iPrevSpIndex = 0;
        /// <summary>
        /// Running count over all ports, raised in ValidateIteration and Validate_PUT_SNK and
        /// judged once by ValidateNumberofUFPPorts.
        /// </summary>
        int iNumUFP = 0;
        /// <summary>
        /// Keyed by the decoded port label; AddPort keeps only the first entry for a label.
        /// </summary>
        Dictionary<string, SuppDataForVal> TrackIndex = null;
        /// <summary>
        /// Element of the port being validated; Validate sets it before ValidateIteration, and both
        /// ValidateIteration and ValidateStep3_8Timer read it to pick steps by state machine.
        /// </summary>
        VIFElement objVIFValue = null;
        /// <summary>
        /// Passed by ref to every Validate_PDC_Tester call, source and sink alike, so its value
        /// persists from one port to the next.
        /// </summary>
        Int32 iPDCInd = 0;

        public TD_4_12_2_Hub_Port_Types_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            TrackIndex = new Dictionary<string, SuppDataForVal>();
            iTotalPorts = ModuleHelper.P_Func_NoofType_C_Port;
            objVIFValue = new VIFElement();
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false);
        }

        /// <summary>
        /// Returns false only when the VIF gate fails or an exception is caught; an early NO from
        /// the operator still returns true.
        /// </summary>
        public override bool Configure()
        {
            bool bReturn = true;
            try
            {
                //CTS_Changes
                if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_ADAPTER_ACCESSORY_MODE) == Status.PASS)
                {
                    // Assigned only when the VIF gate passes, before base.Configure() is called.
                    iTestId = 58;

                    FWAppObj.FWHost.ShowMessage("Step-1: Unplug all devices connected to the hub and plug in the port to be tested", "USB Type-C functional - TD 4.12.2 Hub Port Types Test", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, ResponseButton.No, 15, false, false, null, null, null);

                    base.Configure();

                    // Built once, so every prompt offers the same labels, with the compliance
                    // port's label first.
                    List<string> lstofPorts_Label = UpdatePortDetails();
                    // The counter doubles as the port's ExecInd; with iTotalPorts = 4 the operator
                    // gets at most three prompts, for i = 2, 3 and 4.
                    for (int i = 2; i <= iTotalPorts; i++)
                    {
                        // Restarted for each port before its packets are read and the operator is
                        // prompted.
                        ObjFuncHelper.StartTestExecutionStatusChkTimer(1000, 120);

                        Read_All_Packets_Bef_Validation(30);

                        //Step-3: Select the Label value based on VIF field Port_Label
                        //Connect the next USB Type-C port on the Hub to the C2 Controller and click YES
                        //Click NO if there is no USB Type-C port to be tested
                        WebUIMessageReply MsgBoxRep = FWAppObj.FWHost.ShowMessage("Step-3: Select the Label value based on VIF field Port_Label\nConnect next USB Type-C port on the Hub to C2 Controller and click YES\nClick NO if there is no USB Type-C port to be tested", "", "USB Type-C functional - TD 4.12.2 Hub Port Types Test", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, true, ResponseButton.No, 300, 0, "", false, lstofPorts_Label, false, null, null, null);

                        // Any response other than Yes ends the prompting, so ports after that are
                        // never run.
                        if (MsgBoxRep.ResponseButton == ResponseButton.Yes)
                        {
                            // If the same label is chosen twice, the later i overwrites ExecInd,
                            // and Validate orders that port by its last run only.
                            TrackIndex[MsgBoxRep.SelectedComboBoxValue].PortExec = true;
                            TrackIndex[MsgBoxRep.SelectedComboBoxValue].ExecInd = i;
                            // Byte 7 of the request is replaced per port with the type derived
                            // from that port's state machine, then the tester is started with the
                            // whole request.
                            arrTstInitReq[7] = (byte)FunctionalTests.GetPortType((Type_C_State_Machine)TrackIndex[MsgBoxRep.SelectedComboBoxValue].VIFEle.VIFSpecValue);

                            ObjCommonConfi.objTester.Exe_Functional_Test(arrTstInitReq);
                        }
                        else
                            break;
                    }
                }
                else
                {
                    // Without a loaded VIF the result is NOT_EXECUTED; with a VIF that fails the
                    // gate it is NOT_DETECTED.
                    bReturn = false;
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_VIFErrorDesc);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_DETECTED);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF field TYPE_C_PORT_ON_HUB is not set to YES");
                    }
                }
            }
            catch (Exception ex)
            {
                // Prompts and tester runs made before the exception are not undone.
                bReturn = false;
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }

            return bReturn;
        }

        /// <summary>
        /// Clears and refills TrackIndex and returns the Type-C labels in the order they were
        /// added.
        /// </summary>
        private List<string> UpdatePortDetails()
        {
            List<string> PortLabel = new List<string>();

            try
            {
                TrackIndex.Clear();

                // Added first with SetExec true, so its entry wins for its label. Example: with
                // compliance index 1 and components 0..2, the visit order is 1, 0, 1, 2, and the
                // second visit of 1 changes nothing.
                AddPort(PortLabel, ModuleHelper.GetVIFNewModel_P1.GetCompliancePortInd, true);

                for (int i = 0; i < ModuleHelper.GetVIFNewModel_P1.VifComponents.Count; i++)
                {
                    AddPort(PortLabel, i, false);
                }
            }
            catch (Exception ex)
            {
                // A failure part way leaves the labels gathered so far in the list.
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }

            return PortLabel;
        }

        /// <summary>
        /// Reads the presence state, connector type and label of component i and records it only
        /// when it is a Type-C port.
        /// </summary>
        private void AddPort(List<string> PortLabel, int i, bool SetExec)
        {
            try
            {
                Status? UsbPdSupported = ModuleHelper.GetVIFNewModel_P1.VifComponents[i].GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_ADAPTER_PRESENCE_STATE);
                ConnectorType? PortConnectorType = ModuleHelper.GetVIFNewModel_P1.VifComponents[i].GetStaticPortElement(USB_PD_Module_C2_Enums.CONNECTOR_TYPE);
                VIFElementType Element = ModuleHelper.GetVIFNewModel_P1.VifComponents[i].GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_CONTROLLER_LABEL_CTS);
                #region WA for MOD_CONN_C_CTS. VIF_CONNECTOR_TYPE is not updated by VIF XML file
                // When the typed getter yields null, the raw StaticPortElements list is searched
                // for a CONNECTOR_TYPE entry; finding any such entry sets the flag, even if it is
                // not Type-C.
                bool CTSConnectorTypeFound = false;
                if (PortConnectorType == null)
                {
                    VIFElementType element = ModuleHelper.GetVIFNewModel_P1.VifComponents[i].StaticPortElements.Find(x => x.Enum == USB_PD_Module_C2_Enums.CONNECTOR_TYPE);
                    if (element != null)
                    {
                        CTSConnectorTypeFound = true;
                        // A SpecValue equal to (int)ConnectorType.C marks the port Type-C; any
                        // other number leaves it null so the port is skipped, and a non-numeric
                        // value throws, is logged below and also skips the port.
                        if (Int32.Parse(element.SpecValue) == (int)ConnectorType.C)
                            PortConnectorType = ConnectorType.C;
                    }
                }
                else
                    CTSConnectorTypeFound = true;

                #endregion

                if (CTSConnectorTypeFound)
                {
                    if (PortConnectorType == ConnectorType.C)
                    {
                        // The label list and the dictionary are deduplicated separately, so each
                        // decoded label appears once in each.
                        if (!PortLabel.Contains(Element.DecodedValue))
                            PortLabel.Add(Element.DecodedValue);

                        // If this element is absent, VIFSpecValue keeps the VIFElement default,
                        // which later comparisons against state machine values then use.
                        Type_C_State_Machine? StateMachine = ModuleHelper.GetVIFNewModel_P1.VifComponents[i].GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_AREA_A_SEL);
                        VIFElement e = new VIFElement();
                        if (StateMachine != null)
                            e.VIFSpecValue = (int)StateMachine;
                        // Validate later reads VIFEle, PortExec and UsbPdSupported from this
                        // object.
                        SuppDataForVal Supp = new SuppDataForVal(e, SetExec, UsbPdSupported);


                        // A later component with the same label does not replace the first entry.
                        if (!TrackIndex.ContainsKey(Element.DecodedValue))
                            TrackIndex.Add(Element.DecodedValue, Supp);
                    }
                    else
                    {
                        //Not Accessory and if not Type-C ports, don't show it in the label
                    }
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Reports one result per known label in run order, then the overall UFP count result.
        /// </summary>
        public override PDTestResult Validate()
        {
            List<ValidationParameters> ValParam1 = new List<ValidationParameters>();
            try
            {
                // LINQ OrderBy is stable, so labels with equal ExecInd keep the order in which
                // AddPort inserted them.
                var SortedPorts = TrackIndex.OrderBy(x => x.Value.ExecInd);

                foreach (var k in SortedPorts)
                {
                    //Step 3C(i) to (ix) --> ValidateIteration, Validate_PUT_SNK
                    //Step 3C (i) and (ii) --> Need to check for CP,CN toggle and CC stable or not
                    //Step 3C (iii) to vii --> ValidateIteration
                    //Step 3C (viii) and (ix) i to iv --> ValidateIteration, Validate_PUT_SNK

                    PDTestResult TestResStep3A = new PDTestResult(TestValidationPriority.LOW);
                    TestResStep3A.TestName = "Label: " + k.Key;
                    // A label that was never run is still reported, as a FAIL.
                    if (k.Value.PortExec)
                    {
                        // A fresh list per port keeps one port's matched steps out of the next
                        // port's result.
                        ValParam1 = new List<ValidationParameters>();
                        // Set here because ValidateIteration and ValidateStep3_8Timer read the
                        // field, not a parameter.
                        objVIFValue = k.Value.VIFEle;

                        // iNumUFP goes by ref so the count accumulates across all ports.
                        ValidateIteration(ValParam1, ref iNumUFP, k.Value.UsbPdSupported);

                        TestResStep3A.UpdateTestDesc(string.Format("State Machine: {0}", ((Type_C_State_Machine)k.Value.VIFEle.VIFSpecValue).DeclaredName()), -1);

                        // Turns the port's queued and checked steps into the label's pass or fail
                        // result.
                        ObjFuncHelper.UpdateTestResult(TestResStep3A, ValParam1, true);
                    }
                    else
                    {
                        TestResStep3A.UpdateTestResult(TestResult.FAIL);
                        TestResStep3A.UpdateTestDesc("This Port is not validated");
                    }
                    ObjTestCaseDetails.TestResultObject.AddTest(TestResStep3A);


                }

                // Runs once, after every port has added to iNumUFP.
                ValidateNumberofUFPPorts(ValParam1, iNumUFP);
            }
            catch (Exception ex)
            {
                // Results added for earlier ports stay in the returned object.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LIVE, string.Format("Functional test cases -> TD_4_12_2_Hub_Port_Types_Test -> Validate() {0}", ex));
            }
            return ObjTestCaseDetails.TestResultObject;
        }
        //CTS_Validation
        private int ValidateIteration(List<ValidationParameters> listValidationParameter, ref int inumUFP, Status? isPDSupport)
        {
            // Queues the expected steps for one port according to its state machine, verifies
            // them, then adds the VDM, DR_Swap and timing checks that depend on the matched
            // messages.
            int ret = 0;
            try
            {
                // Set when DR_Swap is seen in the first window; it stops the second window from
                // counting the same port again.
                bool isUFP = false;
                // List indices of the 3C(viii) and 3D entries; when U_SRC_DFLT skips those steps
                // they stay 0, so a later read refers to the list's first entry.
                int Sub41msgStep3F1iii = 0, Sub41msgStep3G = 0;


                // The source-side steps are queued for every state machine except U_SRC_DFLT.
                if (objVIFValue.VIFSpecValue != (int)Type_C_State_Machine.U_SRC_DFLT)
                {

                    #region STEP-3C
                    //Step 3C(i)---------
                    //Step 3C (i) & (ii) validation
                    ProtocolParameters protocolParameter = new ProtocolParameters(MsgType.PWR_ACCEPT, MsgTypeSec.XX, MsgTypeSec.XX, -1, -1, false);
                    listValidationParameter.Add(new ValidationParameters(protocolParameter, new List<VoltageParameters>(), true, "Step - 3C(i)", 2));

                    //Step 3C (iii)
                    ProtocolParameters protocolParameter1 = new ProtocolParameters(MsgType.PWR_REQ_5V, MsgTypeSec.XX, MsgTypeSec.XX, -1, -1, false);
                    listValidationParameter.Add(new ValidationParameters(protocolParameter1, new List<VoltageParameters>(), true, "Step - 3C(iV)", 3));

                    //Step 3C (Viii)
                    ProtocolParameters protocolParameter2 = new ProtocolParameters(MsgType.COMMAND, MsgTypeSec.Attached_SRC, MsgTypeSec.SRC_Rdy, -1, -1, false);
                    listValidationParameter.Add(new ValidationParameters(protocolParameter2, new List<VoltageParameters>(), true, "Step - 3C(Viii)", 6));


                    //Step 3C (ix) (1) (2)
                    Sub41msgStep3F1iii = listValidationParameter.Count - 1;
                    // The source-side tester check advances the shared iPDCInd by ref.
                    PDTestResult pdcTesterRes = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.Power_Source, ref iPDCInd);
                    listValidationParameter.Add(new ValidationParameters(pdcTesterRes, "Step - 3C(ix)(1)", 7));

                    #endregion

                    #region Previous step 3 G
                    ProtocolParameters protocolParameter4 = new ProtocolParameters(MsgType.COMMAND, MsgTypeSec.SRC_Rdy, MsgTypeSec.DFP_UFP_Identity, -1, -1, false);
                    listValidationParameter.Add(new ValidationParameters(protocolParameter4, new List<VoltageParameters>(), true, "Step - 3D", 15));
                    // The SRC_Rdy to DFP_UFP_Identity entry ends the first window and starts the
                    // second.
                    Sub41msgStep3G = listValidationParameter.Count - 1;

                    #endregion
                }

                // Index of the Attention to DFP_UFP_Identity entry, which ends the second window;
                // it stays 0 for U_SNK.
                int SubStep2 = 0;
                // The sink-side steps are queued for every state machine except U_SNK.
                if (objVIFValue.VIFSpecValue != (int)Type_C_State_Machine.U_SNK)
                {
                    #region STEP-3E
                    ProtocolParameters protocolParameter3 = new ProtocolParameters(MsgType.COMMAND, MsgTypeSec.DFP_UFP_Identity, MsgTypeSec.VCONN_Swap, -1, -1, false);
                    listValidationParameter.Add(new ValidationParameters(protocolParameter3, new List<VoltageParameters>(), true, "Step - 3E", 20));

                    // Here isUFP is still false, because only the 3F block below sets it, so a UUT
                    // without PD adds one to the count inside this call.
                    Validate_PUT_SNK(listValidationParameter, ref isUFP, ref inumUFP, ref iPDCInd);

                    ProtocolParameters protocolParameter7 = new ProtocolParameters(MsgType.COMMAND, MsgTypeSec.Attention, MsgTypeSec.DFP_UFP_Identity, -1, -1, false);
                    listValidationParameter.Add(new ValidationParameters(protocolParameter7, new List<VoltageParameters>(), true, "", 50));
                    SubStep2 = listValidationParameter.Count - 1;
                    #endregion
                }

                // The blocks below read validatedMsg of the queued entries, so they must follow
                // this call; entries added afterwards are not part of this verification.
                ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, listValidationParameter, false, iPrevSpIndex);

                #region Step 3F
                // The first window check needs both PD support on the UUT and a PASS presence
                // state for this port; otherwise it is NOT_DETECTED.
                if (objVIFValue.VIFSpecValue != (int)Type_C_State_Machine.U_SRC_DFLT)
                {
                    //Step-3F(iii), (iv)
                    PDTestResult PDTest1 = new PDTestResult("PUT shall not initiate VDM");
                    if (ObjFuncHelper.bIsUUT_SupportsPD && isPDSupport == Status.PASS)
                    {
                        if (listValidationParameter[Sub41msgStep3F1iii].validatedMsg != null && listValidationParameter[Sub41msgStep3G].validatedMsg != null)
                        {
                            PDMessage msgSt = listValidationParameter[Sub41msgStep3F1iii].validatedMsg;
                            PDMessage msgSp = listValidationParameter[Sub41msgStep3G].validatedMsg;
                            // Takes port A messages that start after the 3C(viii) match starts and
                            // stop before the 3D match stops.
                            List<PDMessage> lstMsg = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.FindAll(x => x.dStartTime > msgSt.dStartTime && x.dStopTime < msgSp.dStopTime);

                            //no vdms observation in Type-C state machine
                            ValidateMsgSeq val1 = new ValidateMsgSeq(VDM_CMD.VDO_1, VDM_CMD_Type.INITIATOR, false, 0, SOP_TYPE.SOP, 0, MsgType.VDM);
                            PDMessage MVal1 = ObjCommonConfi.objHelper.Get_VDM_Message(lstMsg, val1);

                            ValidateMsgSeq val2 = new ValidateMsgSeq(VDM_CMD.VDO_2, VDM_CMD_Type.INITIATOR, false, 0, SOP_TYPE.SOP, 0, MsgType.VDM);
                            PDMessage MVal2 = ObjCommonConfi.objHelper.Get_VDM_Message(lstMsg, val2);

                            ValidateMsgSeq val3 = new ValidateMsgSeq(VDM_CMD.VDO_3, VDM_CMD_Type.INITIATOR, false, 0, SOP_TYPE.SOP, 0, MsgType.VDM);
                            PDMessage MVal3 = ObjCommonConfi.objHelper.Get_VDM_Message(lstMsg, val3);

                            // Passes only when none of the three initiator VDM commands appear in
                            // the window.
                            if ((MVal1 == null) && (MVal2 == null) && (MVal3 == null))
                                PDTest1.UpdateTestResult(TestResult.PASS);
                            else
                            {
                                PDTest1.UpdateTestResult(TestResult.FAIL);
                                PDTest1.UpdateTestDesc("PUT initiates VDM packets");
                            }

                            // Any DR_Swap in the same window counts the port once. Example: if the
                            // first port shows one, iNumUFP goes from 0 to 1.
                            ValidateMsgSeq swaval1 = new ValidateMsgSeq(MsgType.DATA_ROLE_SWAP, false, 0);
                            if (lstMsg.Count > 0)
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LIVE, string.Format("MsgLst First: {0} and last: {1}", lstMsg.First().dStartTime, lstMsg.Last().dStartTime));
                            PDMessage sw1 = ObjCommonConfi.objHelper.GetPDMsgFromList(lstMsg, swaval1);

                            //For iteration with initial Power Role is Source
                            //All ports that are supported as Dual-Role ports need to have DR_Swap transmitted at least once across them. As such we only need a port that is marked as UFP to support DR_Swap at least once.
                            if (sw1 != null)
                            {
                                inumUFP = inumUFP + 1;
                                isUFP = true;
                            }
                            else
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LIVE, "DR swap message not found");
                        }
                        else
                        {
                            // If either anchor step was not matched, the window cannot be bounded,
                            // so the result is NOT_EXECUTED.
                            PDTest1.UpdateTestResult(TestResult.NOT_EXECUTED);
                            PDTest1.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                        }
                    }
                    else
                    {
                        PDTest1.UpdateTestResult(TestResult.NOT_DETECTED);
                        PDTest1.UpdateTestDesc("PUT does not support PD");
                    }
                    // Appended after verification, so it reaches the port result through the list
                    // given to UpdateTestResult in Validate.
                    listValidationParameter.Add(new ValidationParameters(PDTest1, "Step - 3C(ix)(3)(4)", 8));

                }

                // The second window, from the 3D match to the Attention to DFP_UFP_Identity match,
                // is checked for every state machine except U_SNK and DRP.
                if (objVIFValue.VIFSpecValue != (int)Type_C_State_Machine.U_SNK && objVIFValue.VIFSpecValue != (int)Type_C_State_Machine.DRP)
                {
                    //Either UFP or silent DFP might initiate VDMs, for UFP there has to be an Discover Identity
                    PDTestResult PDTest2 = new PDTestResult("PUT does not initiates VDM");
                    bool bDisVDM = false;
                    if (ObjFuncHelper.bIsUUT_SupportsPD)
                    {
                        if (listValidationParameter[Sub41msgStep3G].validatedMsg != null && listValidationParameter[SubStep2].validatedMsg != null)
                        {
                            PDMessage msgSt = listValidationParameter[Sub41msgStep3G].validatedMsg;
                            PDMessage msgSp = listValidationParameter[SubStep2].validatedMsg;
                            List<PDMessage> dlst2 = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.FindAll(x => x.dStartTime > msgSt.dStartTime && x.dStopTime < msgSp.dStopTime);

                            ValidateMsgSeq drSwapSeq = new ValidateMsgSeq(MsgType.DATA_ROLE_SWAP, false, 0);
                            PDMessage msg = ObjCommonConfi.objHelper.GetPDMsgFromList(dlst2, drSwapSeq);
                            // With no DR_Swap and the port not yet counted, it is counted and the
                            // VDM result is left out. With no DR_Swap but already counted, the
                            // result is left out without counting. With a DR_Swap, the VDM check
                            // runs.
                            if (msg == null && !isUFP)
                            {
                                bDisVDM = true;
                                inumUFP = inumUFP + 1;
                            }
                            else if (msg != null)
                            {
                                ValidateMsgSeq val2 = new ValidateMsgSeq(VDM_CMD.VDO_1, VDM_CMD_Type.INITIATOR, false, 0, SOP_TYPE.SOP, 0, MsgType.VDM);
                                PDMessage MVal2 = ObjCommonConfi.objHelper.Get_VDM_Message(dlst2, val2);

                                ValidateMsgSeq val3 = new ValidateMsgSeq(VDM_CMD.VDO_2, VDM_CMD_Type.INITIATOR, false, 0, SOP_TYPE.SOP, 0, MsgType.VDM);
                                PDMessage MVal3 = ObjCommonConfi.objHelper.Get_VDM_Message(dlst2, val3);

                                ValidateMsgSeq val4 = new ValidateMsgSeq(VDM_CMD.VDO_3, VDM_CMD_Type.INITIATOR, false, 0, SOP_TYPE.SOP, 0, MsgType.VDM);
                                PDMessage MVal4 = ObjCommonConfi.objHelper.Get_VDM_Message(dlst2, val4);

                                if ((MVal2 == null) && (MVal3 == null) && (MVal4 == null))
                                    PDTest2.UpdateTestResult(TestResult.PASS);
                                else
                                {
                                    PDTest2.UpdateTestResult(TestResult.FAIL);
                                    PDTest2.UpdateTestDesc("PUT initiates VDM packets");
                                }
                            }
                            else
                                bDisVDM = true;
                        }
                        else
                        {
                            PDTest2.UpdateTestResult(TestResult.NOT_EXECUTED);
                            PDTest2.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc);
                        }
                    }
                    else
                    {
                        PDTest2.UpdateTestResult(TestResult.NOT_DETECTED);
                        PDTest2.UpdateTestDesc("PUT does not support PD");
                    }
                    // Only a result from a window that contained DR_Swap, or one that could not
                    // run, is recorded. Together with the PD-support conditions, each port raises
                    // the count at most once.
                    if (!bDisVDM)
                        listValidationParameter.Add(new ValidationParameters(PDTest2, "Step-3F vii(3),(4)", 31));
                }
                #endregion
                // The timing check attaches its result to the 3C(viii) entry found at the saved
                // index.
                ValidateStep3_8Timer(listValidationParameter, Sub41msgStep3F1iii);

                // Moves iPrevSpIndex to the last matched message. If no entry matched, the lookup
                // yields null, the exception is logged, and iPrevSpIndex keeps its value.
                if (listValidationParameter.Count > 0)
                {
                    PDMessage msg = listValidationParameter.FindLast(x => x.validatedMsg != null).validatedMsg;
                    iPrevSpIndex = msg.ActualGlobalIndex;
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
            return ret;
        }

        /// <summary>
        /// Judges the accumulated count: 0 passes with a connected hub or exactly one Micro-B port,
        /// 1 passes with no Micro-B port, and above 1 fails. Example: two ports each showing
        /// DR_Swap give 2, which is a FAIL.
        /// </summary>
        private void ValidateNumberofUFPPorts(List<ValidationParameters> listValidationParameter, int inumUFP)//CTS_Validation
        {
            try
            {
                PDTestResult UFPTest = new PDTestResult("Number of UFP port validation");
                if (inumUFP <= 1)
                {
                    if (inumUFP == 0)
                    {
                        if (ModuleHelper.P_Func_isConnectedHub || ModuleHelper.P_Func_NoofMicro_B_Port == 1)
                        {
                            UFPTest.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            // This branch is reached only when both conditions failed, so both
                            // reasons are always appended.
                            string str = "";
                            if (!ModuleHelper.P_Func_isConnectedHub)
                            {
                                str = "PUT is not an embedded Hub\n";
                            }
                            if (ModuleHelper.P_Func_NoofMicro_B_Port != 1)
                                str += string.Format("Mismatch with USB Type-B or Micro-B port on the product. Expected: 1, obtained: {0}", ModuleHelper.P_Func_NoofMicro_B_Port);

                            UFPTest.UpdateTestResult(TestResult.FAIL);
                            UFPTest.UpdateTestDesc(str);
                        }
                    }
                    else if (inumUFP == 1)
                    {
                        if (ModuleHelper.P_Func_NoofMicro_B_Port == 0)
                        {
                            UFPTest.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            UFPTest.UpdateTestResult(TestResult.FAIL);
                            UFPTest.UpdateTestDesc("PUT should not have any USB Type-B or Micro-B ports");//CR_4_12_2
                        }
                    }
                }
                else
                {
                    UFPTest.UpdateTestResult(TestResult.FAIL);
                    UFPTest.UpdateTestDesc("PUT initiates DR_Swap");
                }
                ObjTestCaseDetails.TestResultObject.AddTest(UFPTest);
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Appends the VCONN_Swap to Enter_USB and Enter_USB to Attention steps plus a sink-side
        /// tester check, between the 3E entry and the Attention entry that ValidateIteration adds
        /// afterwards.
        /// </summary>
        public void Validate_PUT_SNK(List<ValidationParameters> lstValParam, ref bool bUFP, ref int iNumUFP, ref Int32 iPDInd)
        {
            try
            {
                #region Step-3E -  PUT - SNK part

                ProtocolParameters protocolParameter = new ProtocolParameters(MsgType.COMMAND, MsgTypeSec.VCONN_Swap, MsgTypeSec.Enter_USB, -1, -1, false);
                lstValParam.Add(new ValidationParameters(protocolParameter, new List<VoltageParameters>(), true, "Step - 3F - iV", 25));

                ProtocolParameters protocolParameter1 = new ProtocolParameters(MsgType.COMMAND, MsgTypeSec.Enter_USB, MsgTypeSec.Attention, -1, -1, false);
                lstValParam.Add(new ValidationParameters(protocolParameter1, new List<VoltageParameters>(), true, "Step - 3F - iV", 26));


                //Previous Step3 D code
                if (!ObjFuncHelper.bIsUUT_SupportsPD && !bUFP)
                    iNumUFP = iNumUFP + 1;

                //Step 3F (vii) (1) (2)
                PDTestResult pdcTesterRes = ObjFuncHelper.Validate_PDC_Tester(ControllerConfigEnum.Power_Sink, ref iPDInd);
                // The sink-side tester check shares the index that the source-side call advanced.
                lstValParam.Add(new ValidationParameters(pdcTesterRes, "Step - 3F(vii)(1)", 30));

                #endregion
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Checks that the 3C(viii) match follows the last Attached_SRC state within the range
        /// tCCDebounce_Min to tCCDebounce_Max + tVBUSON_Max, and nests the result in that entry.
        /// </summary>
        public void ValidateStep3_8Timer(List<ValidationParameters> valParam, Int32 iSpIndex)//CTS_val
        {
            try
            {
                if (objVIFValue.VIFSpecValue != (int)Type_C_State_Machine.U_SRC_DFLT)
                {
                    if (valParam != null)
                    {
                        // An index beyond the list, or a null list, marks the whole test result
                        // NOT_EXECUTED instead of adding a timing result.
                        if (valParam.Count > iSpIndex)
                        {
                            ValidationParameters stepParam = valParam[iSpIndex];
                            if (stepParam.validatedMsg != null)
                            {
                                // When there is no earlier Attached_SRC record, no timing result
                                // is added.
                                PDMessage attachedSrcMsg = GetLastAttachWait(stepParam);
                                PDTestResult TestRes = new PDTestResult("Step-3C(viii): PUT transitions to Attached.SRC within tCCDebounce max + tVbusON");
                                if (attachedSrcMsg != null)
                                {
                                    // Start of the match minus start of the attach record.
                                    // Example: a match starting at 0.50 after an attach at 0.30
                                    // gives 0.20, which is then range-checked.
                                    double time = (stepParam.validatedMsg.dStartTime - attachedSrcMsg.dStartTime);
                                    ObjFuncHelper.ValidateTimeDiff(TestRes, PDSpecLimits.tCCDebounce_Min, PDSpecLimits.tCCDebounce_Max + PDSpecLimits.tVBUSON_Max, time, true);
                                    stepParam.objTestResult.AddTest(TestRes);
                                }
                            }
                        }
                        else
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc ?? "");
                        }
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(ObjFuncHelper.m_IncompleteErrDesc ?? "");
                    }
                }
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Returns the latest port A message whose present state is Attached_SRC and which starts
        /// before the given step's match; it returns null when there is none or when the lookup
        /// throws.
        /// </summary>
        private PDMessage GetLastAttachWait(ValidationParameters val)
        {
            PDMessage attachedSrcMsg = null;

            try
            {
                attachedSrcMsg = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.FindLast(x => x.fsmState_Present == MsgTypeSec.Attached_SRC && x.dStartTime < val.validatedMsg.dStartTime);
            }
            catch (Exception ex)
            {
                FunctionalTestFactory.LogExceptionIntoDebugLogger(ex);
            }

            return attachedSrcMsg;
        }
    }
}
