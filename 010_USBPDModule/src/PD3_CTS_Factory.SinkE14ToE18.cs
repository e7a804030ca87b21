/*
 * Runs five sink-side USB PD revision 3 compliance checks against a device under test, with the
 * tester acting as the source. The E14 check negotiates a contract, scans the captured CC-line
 * traffic for the DUT's Request that targets an augmented (APDO) capability, and checks its
 * current, voltage and several raw bits that must be zero. The E15 to E18 runners all follow one
 * pattern: set the source PDOs, negotiate a contract, build a user message group with the matching
 * Config_SNC_Tests method, hand it to the tester, wait for the capture, and pass the captured
 * messages to a SinkTestsRev3 checker. Each of those runners does this twice, first with the DUT's
 * unchunked extended support and then with it forced off, and records each pass as a separate
 * sub-result. Exceptions are logged rather than rethrown, E15 to E18 restore ConfigSRCPDO(true) on
 * the way out, and every path of all five methods ends in Stop_Service.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using AppFrameWork;
using TestCaseHelper;
using SelvaDex;
using BeltaRex;

namespace USB_PDModule
{
    // Consolidated all the compliance test cases for PD revision 3.
    public partial class PD3_CTS_Factory
    {
        #region SNK TESTS
        #region function SNK3_E14_Request_Fields_Checks_PPS

        
        /// <summary>
        /// 3.2.2.14.4.7 Request Data Object Field Checks - PPS APDO
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool SNK3_E14_Request_Fields_Checks_PPS(TestCaseDetails testObj)
        {
            bool retStatus = false;
            try
            {
                // The source PDOs are set with the true variant before negotiating. The E15 to E18
                // runners make the same call for their first pass and switch to false only for the
                // second.
                ConfigSRCPDO(true);

                // Negotiates over VBUS and CC at Rp 1.5 A, passing a Configure_PDC built for
                // MsgType.Request_APDO. The returned Status carries a pass flag, a result code and
                // an error text, and all three are used below.
                ReturnStatus Status = ObjCommunication.SimulatePDContract(
                    ControllerConfigEnum.PPC_VBUS_CC_Comm, RpValue.Rp1_5A, null,
                    new Configure_PDC(MsgType.Request_APDO), testObj.DisplayName);

                // Fixed wait of 8000 before anything is read, so the capture has time to collect
                // the traffic that the loop below scans.
                ObjCommunication.WaitFor(8000);
                // A failed negotiation copies the contract's own result code and error text into
                // the test result. The method then stops the service and returns at once, so none
                // of the field checks run.
                if (!Status.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(Status.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(Status.GetError());
                    ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                    return false;
                }

                #region SrcCap Msg

                PDOElement APDO;
                // Stays Unknown if no DUT Request was captured. After the loop it holds the type
                // of the last capability checked, which is the APDO one when the loop broke early.
                PowerSupplyType _APDOPwrSupplyType = PowerSupplyType.Unknown;
                PDMessage _APDORequestMsg = null;

                //Check for APDO Attached
                for (int i = 0; i < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count; i++)
                {
                    // Only Requests sent by the DUT count; tester-sent messages in the same
                    // capture are skipped.
                    if (ObjCommunication.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Request
                        && !ObjCommunication.m_StrmSrv.GetCCLineMsg[i].IsTesterMsg)
                    {
                        // The object position in a Request is 1-based and points into the source
                        // capabilities the tester advertised.
                        UsbPDHelper.TryGetPayloadMsgElement(ObjCommunication.m_StrmSrv.GetCCLineMsg[i].PdoList, PDOEnum.ObjPosition, out APDO);
                        // Position 0 names no capability, and subtracting 1 from it would wrap the
                        // unsigned index, so it is skipped.
                        if (APDO.ParamValue != 0)
                        {
                            // Example: object position 2 gives index 1, which is the second entry
                            // of m_Tester_src_capList.
                            UInt32 _Index = APDO.ParamValue - 1; //Indexed Form
                            // A position beyond the advertised list is skipped here instead of
                            // throwing on the indexer.
                            if (UsbPDHelper.m_Tester_src_capList.Count > _Index)
                            {
                                var capabilitiesElement = UsbPDHelper.m_Tester_src_capList[(int)_Index].GetPDOElement(PDOEnum.PowerSupplyType);
                                _APDOPwrSupplyType = UsbPDHelper.GetSupplyType(capabilitiesElement.ParamValue);
                                // Only the first DUT Request whose target is an augmented PDO is
                                // kept. The loop breaks there, so later Requests in the capture
                                // are never examined.
                                if (_APDOPwrSupplyType == PowerSupplyType.AugmentedPowerDataObject)
                                {
                                    _APDORequestMsg = ObjCommunication.m_StrmSrv.GetCCLineMsg[i];
                                    break;
                                }
                            }
                        }
                    }
                }

                #endregion 

                ObjCommunication.GetMsgCount(1);
                ValidateMsgSeq _PreviousMsg = new ValidateMsgSeq(MsgType.Source_Capabilities, true);
                ValidateMsgSeq _NextMsg = new ValidateMsgSeq(MsgType.Request, false);

                // Expects a Source_Capabilities followed by a Request. If this check fails,
                // nothing more is recorded here and the outcome is whatever the helper wrote into
                // the result.
                if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, _PreviousMsg, _NextMsg))
                {
                    // This type is APDO only on the loop's break path, which also stores the
                    // message. Reaching here therefore means a DUT Request for an APDO was
                    // captured.
                    if (_APDOPwrSupplyType == PowerSupplyType.AugmentedPowerDataObject) //Request APDO is supported
                    {
                        ValidateMsgSeq _VerifyMsg = new ValidateMsgSeq(MsgType.Request, false);
                        if (_APDORequestMsg != null) //Request APDO is supported
                        {
                            PDOElement ObjPosition = null;
                            UsbPDHelper.TryGetPayloadMsgElement(_APDORequestMsg.PdoList, PDOEnum.ObjPosition, out ObjPosition);
                            // A Request with object position 1 is reported Inconclusive instead of
                            // having its fields checked.
                            if (ObjPosition.ParamValue != 1) //Valid Object position
                            {
                                //[2]-Validate Message Header Fields
                                objHelper.Validate_MsgHeader(testObj.TestResultObject, _APDORequestMsg, Port_Power_Role.Sink, PD_PORT_Type.UFP, IsExtended: false, IsControlmsg: false, IsUpdateResult: true);
                                // Each field is looked up by its enum name in the Request's
                                // decoded payload list.
                                PDOElement OperatingCurrent = null, MinimumOperatingCurrent = null, OutputVoltage = null, EPR_CapabilityMismatch = null, EPR_Mode = null;
                                UsbPDHelper.TryGetPayloadMsgElement(_APDORequestMsg.PdoList, PDOEnum.OperatingCurrent, out OperatingCurrent);
                                UsbPDHelper.TryGetPayloadMsgElement(_APDORequestMsg.PdoList, PDOEnum.EPR_CapabilityMismatch, out EPR_CapabilityMismatch);
                                UsbPDHelper.TryGetPayloadMsgElement(_APDORequestMsg.PdoList, PDOEnum.MinimumOperatingCurrent, out MinimumOperatingCurrent);
                                UsbPDHelper.TryGetPayloadMsgElement(_APDORequestMsg.PdoList, PDOEnum.EPR_Mode, out EPR_Mode);
                                UsbPDHelper.TryGetPayloadMsgElement(_APDORequestMsg.PdoList, PDOEnum.OutputVoltage, out OutputVoltage);
                                // The second source PDO's current is divided by 0.05 to express it
                                // in the 50 mA steps of the raw operating-current field. Example:
                                // 3 A / 0.05 = 60, so a raw value of 61 or more fails.
                                double Max_APDO_Current = ObjCommunication.Src_PDOs[1].Current / 0.05;
                                if (OperatingCurrent.ParamValue > Max_APDO_Current)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("DUT operating current is greater than Maximum Current[Oper Current:" + OperatingCurrent.DecValue.ToString("##.####") + "A ~ Source cap offered max curernt: 3A]");
                                }
                                // The voltage window also comes from the second source PDO, with
                                // MinVoltage as the floor and Voltage as the ceiling. Unlike the
                                // current check, it compares against the decoded DecValue, not the
                                // raw field.
                                double MinAPDOVoltCase2 = ObjCommunication.Src_PDOs[1].MinVoltage;
                                double MaxAPDOVolt = ObjCommunication.Src_PDOs[1].Voltage;


                                // Both bounds are inclusive. Example: with a window of 3.3 to 11
                                // V, a request for 11 V passes and 12 V fails.
                                if (OutputVoltage.DecValue < MinAPDOVoltCase2 || OutputVoltage.DecValue > MaxAPDOVolt)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("DUT output Voltage is out of range [output voltage:" + OutputVoltage.DecValue.ToString("##.####") + "V]");
                                }
                                // The remaining checks read raw bits of the first data object: bit
                                // 31, bit 27, the three bits 20 to 22 (mask 0x7) and the two bits
                                // 7 to 8 (mask 0x3). Each check runs whatever the earlier ones
                                // found, so one Request can add several Fail descriptions.
                                if (((_APDORequestMsg.PdoList[0].PdoRawData >> 31) & 0x1U) != 0)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("DUT has invalid payload of byte31");
                                }
                                if (((_APDORequestMsg.PdoList[0].PdoRawData >> 27) & 0x1U) != 0)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("DUT has invalid payload of byte27");
                                }
                                if (((_APDORequestMsg.PdoList[0].PdoRawData >> 20) & 0x7U) != 0)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("DUT has invalid payload of byte(20-22)");
                                }
                                if (((_APDORequestMsg.PdoList[0].PdoRawData >> 7) & 0x3U) != 0)
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("DUT has invalid payload of byte(7-8)");
                                }
                            }
                            else //Request APDO is not supported
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Inconclusive);
                                testObj.TestResultObject.UpdateTestDesc("DUT initiated APDO_Request with Object Position as 1.");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to initiate APDO_Request");
                        }
                    }
                    else //Request APDO is not supported
                    {
                        // Reached when no captured DUT Request targeted an APDO. That is reported
                        // Inconclusive rather than Fail.
                        testObj.TestResultObject.UpdateTestResult(TestResult.Inconclusive);
                        testObj.TestResultObject.UpdateTestDesc("DUT doesn't Requested APDO");
                    }
                }
            }
            catch (Exception exc)
            {
                retStatus = false;
                // The exception is logged as fatal, and control falls through to Stop_Service, so
                // the service is stopped on this path as well.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FatalExcep, "SinkTestsRev3-> SNK3_E14_Request_Fields_Checks_PPS()" + exc, DebLogIdentifier.Identifier0);
            }

            // Runs after both the normal path and the exception path. Only the negotiation-failure
            // path returns earlier, and that path stops the service itself.
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
            return retStatus;
        }

        #endregion

        #region function Config_SNC_Tests15

        /// <summary>
        /// Builds the two-entry group the tester plays after a contract. The first entry is neither
        /// hard-coded nor evaluated and gets header arguments 282 and 0. The second is an Alert
        /// with hard-coded data, included in evaluation, marked as not a tester message, at object
        /// position 2. Its cfgType is left for the caller to set.
        /// </summary>
        private FwMsgGrp Config_SNC_Tests15()
        {
            FwMsgGrp msgGrp26 = new FwMsgGrp();
            try
            {

                //Accept Message::PowerProfile::powerprofileelementPDO1
                FwMsgCfg msgCfg26_1 = new FwMsgCfg(useHardCodedData: false, IncludeInEval: false, sop_Type: SOP_TYPE.SOP);
                msgCfg26_1.UpdateHeader(282, 0);
                msgGrp26.msgList.Add(msgCfg26_1);

                //Alert Message::PowerProfile::powerprofileelementPDO1
                FwMsgCfg msgCfg26_2 = new FwMsgCfg(useHardCodedData: true, IncludeInEval: true, sop_Type: SOP_TYPE.SOP, isTesterMsg: false);
                msgCfg26_2.UpdateHeader(MsgType.Alert, 2);
                msgGrp26.msgList.Add(msgCfg26_2);
            }
            catch (Exception exc)
            {
                // A fresh empty group replaces one that may already hold the first entry, so the
                // caller never receives a half-built list.
                msgGrp26 = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FatalExcep, "PD3_CTS_Factory-> Config_SNC_Tests16()" + exc, DebLogIdentifier.Identifier0);
            }
            return msgGrp26;
        }
        #endregion

        #region void Exe_SNK_Tests15

        /// <summary>
        /// 3.2.2.15.4.7 Alert Message and DPS_Status Data Object Field Checks
        /// </summary>
        /// <param name="testObj"></param>
        private void Exe_SNK_Tests15(TestCaseDetails testObj)
        {
            try
            {
                ConfigSRCPDO(true);
                // One checker instance serves both passes.
                SinkTestsRev3 objSinkTests = new SinkTestsRev3();

                // Decides the unchunked setting only for the first contract; the second contract
                // always passes false.
                bool _Unchunked_Support = IsUnchunkedExtendedSupported();

                ReturnStatus Status = ObjCommunication.SimulatePDContract(ControllerConfigEnum.PPC_VBUS_CC_Comm, RpValue.Rp1_5A, null,
                                new Configure_PDC(_Unchunked_Support), testObj.DisplayName);
                // If the first contract fails, neither pass runs, and the failure is reported
                // through UpdatePDC_Fail under the E15 enum.
                if (Status.Status)
                {
                    #region Device3570 Unchunked Alerts enabled
                    /***
                     * Once, negotiated with SNK. Send Alert as FWCMD
                     */
                    FwMsgGrp msgGrp26 = Config_SNC_Tests15();
                    // The group is marked FWCMD_WRITE before it is handed to the tester. The E16
                    // to E18 runners set the same type.
                    msgGrp26.cfgType = FwMsgCfgType.FWCMD_WRITE;
                    // The count is taken just before the tester is reconfigured, and
                    // VerifyChangeInMsgCount after the capture delay pairs with it.
                    ObjCommunication.GetMsgCount();
                    this.objTester.ConfigGroupMsgs(msgGrp: msgGrp26, msgGroupCategory: FwMsgGroupCategory.USER_AND_SELECTED);
                    // Once the group is configured, the controller is put in PPC_UsrMsg mode. The
                    // capture then runs for m_captureDelay before any message is checked.
                    this.objTester.SetControllerConfiguration(ControllerConfigEnum.PPC_UsrMsg);
                    ObjCommunication.WaitFor(m_captureDelay);

                    ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);

                    // Each pass records into its own PDTestResult, named after the display name
                    // plus a suffix. AddTest attaches it to the parent, so the two passes appear
                    // separately.
                    PDTestResult SNK_Test15_Chunked = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_Unchunked(True)");
                    // The first pass scans from index 0 of the capture, using the DUT's unchunked
                    // flag as it stands after this contract.
                    objSinkTests.SNK3_E15_Status_Checks(
                        testobj: SNK_Test15_Chunked,
                        msglist: ObjCommunication.m_StrmSrv.GetCCLineMsg,
                        IsUnchunkedSupp: ObjCommunication.IsDUTUnChunked,
                        PortType: PD_PORT_Type.SRC,
                        startind: 0
                        );
                    testObj.TestResultObject.AddTest(SNK_Test15_Chunked);
                    #endregion

                    // Second pass: ConfigSRCPDO(false) and Configure_PDC(false) renegotiate with
                    // unchunked extended support turned off. Extra arguments are passed that the
                    // first call does not use.
                    ConfigSRCPDO(false);
                    Status = ObjCommunication.SimulatePDContract(ControllerConfigEnum.PPC_VBUS_CC_Comm, RpValue.Rp1_5A, null,
                                new Configure_PDC(false), testObj.DisplayName, true, null, false);

                    if (Status.Status)
                    {
                        #region Device3570 Unchunked Alerts disabled
                        // The group is built again after the new contract rather than reused from
                        // the first pass.
                        msgGrp26 = Config_SNC_Tests15();
                        msgGrp26.cfgType = FwMsgCfgType.FWCMD_WRITE;
                        ObjCommunication.GetMsgCount();
                        this.objTester.ConfigGroupMsgs(msgGrp: msgGrp26, msgGroupCategory: FwMsgGroupCategory.USER_AND_SELECTED);
                        this.objTester.SetControllerConfiguration(ControllerConfigEnum.PPC_UsrMsg);
                        ObjCommunication.WaitFor(m_captureDelay);

                        ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);

                        PDTestResult SNK_Test15_UnChunked = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_Unchunked(false)");
                        // The start index is m_PrevMsgind rather than 0, so this scan does not
                        // begin at the head of the capture the way the first pass did.
                        objSinkTests.SNK3_E15_Status_Checks(
                            testobj: SNK_Test15_UnChunked,
                            msglist: ObjCommunication.m_StrmSrv.GetCCLineMsg,
                            IsUnchunkedSupp: ObjCommunication.IsDUTUnChunked,
                            PortType: PD_PORT_Type.SRC,
                            startind: ObjCommunication.m_PrevMsgind
                            );
                        testObj.TestResultObject.AddTest(SNK_Test15_UnChunked);
                        #endregion
                    }
                    else
                    {
                        // Only the second pass is skipped here; the first pass's sub-result has
                        // already been added to the parent.
                        UpdatePDC_Fail(ComplianceTestEnum.TEST_CASE_SNK3_E15, Status);
                    }
                }
                else
                {
                    UpdatePDC_Fail(ComplianceTestEnum.TEST_CASE_SNK3_E15, Status);
                }
            }
            catch (Exception exc)
            {
                // The exception is only logged; the restore and Stop_Service below still run.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FatalExcep, "PD3_CTS_Factory-> Exe_SNK_Tests15()" + exc, DebLogIdentifier.Identifier0);
            }

            // Restores the true source PDO setting whichever path was taken, so the next test
            // starts from the same configuration the first pass uses.
            ConfigSRCPDO(true);
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
        }

        #endregion

        #region function Config_SNC_Tests16

        /// <summary>
        /// Builds the same first entry as Config_SNC_Tests15, followed by an extended
        /// Get_Manufacturer_Info with one data object and a single hard-coded 32-bit payload word.
        /// The word depends on ObjCommunication.IsDUTUnChunked when the group is built, so this
        /// must be called after the contract it belongs to.
        /// </summary>
        private FwMsgGrp Config_SNC_Tests16()
        {
            FwMsgGrp msgGrp28 = new FwMsgGrp();
            try
            {

                //Accept Message::PowerProfile::powerprofileelementPDO1
                FwMsgCfg msgCfg28_1 = new FwMsgCfg(useHardCodedData: false, IncludeInEval: false, sop_Type: SOP_TYPE.SOP);
                msgCfg28_1.UpdateHeader(282, 0);
                msgGrp28.msgList.Add(msgCfg28_1);

                //Get_Manufacturer_Info Message::PowerProfile::powerprofileelementPDO1
                FwMsgCfg msgCfg28_2 = null;
                if (msgCfg28_2 == null)
                {

                    msgCfg28_2 = new FwMsgCfg(useHardCodedData: true, IncludeInEval: true, sop_Type: SOP_TYPE.SOP, isTesterMsg: false);
                    msgCfg28_2.UpdateHeader(msgType: MsgType.Get_Manufacturer_Info, objectPosition: 2, numOfObjs: 1, extended: true);

                    //use msgstrobject element to send hardcoded data with Sourcing Device or Port and fixed or vairable
                    UInt32 _Refraw = 2; //unchunked model
                    // Example: unchunked keeps the word at 2; chunked gives 2 | 0x8002 = 0x8002,
                    // because bit 1 is already set.
                    if (!ObjCommunication.IsDUTUnChunked)
                        _Refraw |= 0x8002; //Chunked [bytes in header]
                    msgCfg28_2.UpdatePayload(new List<UInt32>() { _Refraw });

                    msgGrp28.msgList.Add(msgCfg28_2);
                }
            }
            catch (Exception exc)
            {
                // Any exception returns an empty group instead of a partly filled one.
                msgGrp28 = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FatalExcep, "PD3_CTS_Factory-> Config_SNC_Tests16()" + exc, DebLogIdentifier.Identifier0);
            }
            return msgGrp28;
        }
        #endregion

        #region void Exe_SNK_Tests16

        /// <summary>
        /// 3.2.2.16.4.5 Get_Manufacturer_Info DATA Message Version Checks
        /// </summary>
        /// <param name="testObj"></param>
        private void Exe_SNK_Tests16(TestCaseDetails testObj)
        {
            try
            {
                ConfigSRCPDO(true);
                SinkTestsRev3 objSinkTests = new SinkTestsRev3();
                // Only the first contract uses this value; the second forces unchunked support
                // off.
                bool _Unchunked_Support = IsUnchunkedExtendedSupported();

                ReturnStatus Status = ObjCommunication.SimulatePDContract(ControllerConfigEnum.PPC_VBUS_CC_Comm, RpValue.Rp1_5A, null,
                                new Configure_PDC(_Unchunked_Support), testObj.DisplayName);
                // If the first contract fails, both passes are skipped and the failure goes to
                // UpdatePDC_Fail under the E16 enum.
                if (Status.Status)
                {
                    #region Device3570 Unchunked Alerts enabled
                    /***
                         * Once, negotiated with SNK. Send Get_Manufacturer_Info as FWCMD
                         */
                    FwMsgGrp msgGrp28 = Config_SNC_Tests16();
                    // In this runner the count is taken before cfgType is set. The tester is
                    // configured only after both steps.
                    ObjCommunication.GetMsgCount();
                    msgGrp28.cfgType = FwMsgCfgType.FWCMD_WRITE;
                    this.objTester.ConfigGroupMsgs(msgGrp: msgGrp28, msgGroupCategory: FwMsgGroupCategory.USER_AND_SELECTED);
                    this.objTester.SetControllerConfiguration(ControllerConfigEnum.PPC_UsrMsg);
                    ObjCommunication.WaitFor(m_captureDelay);

                    ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);

                    PDTestResult SNK_Test16_Chunked = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_Unchunked(True)");
                    // The first pass reads the capture from index 0.
                    objSinkTests.SNK3_E16_ManufacturerInfo_Checks(
                            testobj: SNK_Test16_Chunked,
                            msglist: ObjCommunication.m_StrmSrv.GetCCLineMsg,
                            IsUnchunkedSupp: ObjCommunication.IsDUTUnChunked,
                            startInd: 0
                            );

                    testObj.TestResultObject.AddTest(SNK_Test16_Chunked);
                    #endregion

                    ConfigSRCPDO(false);
                    Status = ObjCommunication.SimulatePDContract(ControllerConfigEnum.PPC_VBUS_CC_Comm, RpValue.Rp1_5A, null,
                                new Configure_PDC(false), testObj.DisplayName, true, null, false);

                    if (Status.Status)
                    {
                        #region Device3570 Unchunked Alerts disabled

                        // Rebuilt rather than reused because the payload word was computed from
                        // the first contract's IsDUTUnChunked value.
                        msgGrp28 = Config_SNC_Tests16();
                        ObjCommunication.GetMsgCount();
                        msgGrp28.cfgType = FwMsgCfgType.FWCMD_WRITE;
                        this.objTester.ConfigGroupMsgs(msgGrp: msgGrp28, msgGroupCategory: FwMsgGroupCategory.USER_AND_SELECTED);
                        this.objTester.SetControllerConfiguration(ControllerConfigEnum.PPC_UsrMsg);
                        ObjCommunication.WaitFor(m_captureDelay);

                        ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);

                        PDTestResult SNK_Test16_UnChunked = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_Unchunked(false)");
                        // The second pass starts its scan at m_PrevMsgind instead of 0.
                        objSinkTests.SNK3_E16_ManufacturerInfo_Checks(
                           testobj: SNK_Test16_UnChunked,
                           msglist: ObjCommunication.m_StrmSrv.GetCCLineMsg,
                           IsUnchunkedSupp: ObjCommunication.IsDUTUnChunked,
                           startInd: ObjCommunication.m_PrevMsgind
                           );

                        testObj.TestResultObject.AddTest(SNK_Test16_UnChunked);
                        #endregion
                    }
                    else
                    {
                        // The first pass's sub-result stays attached; only the second pass is
                        // reported as failed.
                        UpdatePDC_Fail(ComplianceTestEnum.TEST_CASE_SNK3_E16, Status);
                    }
                }
                else
                {
                    UpdatePDC_Fail(ComplianceTestEnum.TEST_CASE_SNK3_E16, Status);
                }
            }
            catch (Exception exc)
            {
                // Logged only, so cleanup below still runs.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FatalExcep, "PD3_CTS_Factory-> Exe_SNK_Tests16()" + exc, DebLogIdentifier.Identifier0);
            }

            // Puts the source PDO setting back to true whether the test passed, failed or threw,
            // then stops the service.
            ConfigSRCPDO(true);
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
        }

        #endregion

        #region Tag 6.2 (2023)

        #region function Config_SNC_Tests17

        /// <summary>
        /// Same layout as Config_SNC_Tests16, but with a different hard-coded payload word in the
        /// Get_Manufacturer_Info entry. The word again depends on IsDUTUnChunked at build time.
        /// </summary>
        private FwMsgGrp Config_SNC_Tests17()
        {
            FwMsgGrp msgGrp29 = new FwMsgGrp();
            try
            {

                //Accept Message::PowerProfile::powerprofileelementPDO1
                FwMsgCfg msgCfg29_1 = new FwMsgCfg(useHardCodedData: false, IncludeInEval: false, sop_Type: SOP_TYPE.SOP);
                msgCfg29_1.UpdateHeader(282, 0);
                msgGrp29.msgList.Add(msgCfg29_1);

                //Get_Manufacturer_Info Message::PowerProfile::powerprofileelementPDO1
                FwMsgCfg msgCfg29_2 = null;
                if (msgCfg29_2 == null)
                {

                    msgCfg29_2 = new FwMsgCfg(useHardCodedData: true, IncludeInEval: true, sop_Type: SOP_TYPE.SOP, isTesterMsg: false);
                    msgCfg29_2.UpdateHeader(msgType: MsgType.Get_Manufacturer_Info, objectPosition: 2, numOfObjs: 1, extended: true);

                    //use msgstrobject element to send hardcoded data with Sourcing Device or Port and fixed or vairable
                    UInt32 _Refraw = 0x20002;
                    // Example: when chunked, 0x20002 | 0x8000 = 0x28002; when unchunked, 0x20002
                    // is sent unchanged.
                    if (!ObjCommunication.IsDUTUnChunked)
                        _Refraw |= 0x8000; //Chunked [bytes in header] MSB-15
                    msgCfg29_2.UpdatePayload(new List<UInt32>() { _Refraw });

                    msgGrp29.msgList.Add(msgCfg29_2);
                }
            }
            catch (Exception exc)
            {
                // On failure the caller gets an empty group.
                msgGrp29 = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FatalExcep, "PD3_CTS_Factory-> Config_SNC_Tests17()" + exc, DebLogIdentifier.Identifier0);
            }
            return msgGrp29;
        }
        #endregion

        #region void Exe_SNK_Tests17

        /// <summary>
        /// 3.2.2.17.4.6 Get_Manufacturer_Info DATA Message Target Checks
        /// </summary>
        /// <param name="testObj"></param>
        private void Exe_SNK_Tests17(TestCaseDetails testObj)
        {
            try
            {
                ConfigSRCPDO(true);
                SinkTestsRev3 objSinkTests = new SinkTestsRev3();
                // This value feeds only the first contract.
                bool _Unchunked_Support = IsUnchunkedExtendedSupported();

                ReturnStatus Status = ObjCommunication.SimulatePDContract(ControllerConfigEnum.PPC_VBUS_CC_Comm, RpValue.Rp1_5A, null,
                                new Configure_PDC(_Unchunked_Support), testObj.DisplayName);
                // If the first contract fails, both passes are skipped and the failure goes to
                // UpdatePDC_Fail under the E17 enum.
                if (Status.Status)
                {
                    #region Device3570 Unchunked Alerts enabled
                    /***
                     * Once, negotiated with SNK. Send Get_Manufacturer_Info as FWCMD
                     */
                    FwMsgGrp msgGrp29 = Config_SNC_Tests17();
                    ObjCommunication.GetMsgCount();
                    msgGrp29.cfgType = FwMsgCfgType.FWCMD_WRITE;
                    this.objTester.ConfigGroupMsgs(msgGrp: msgGrp29, msgGroupCategory: FwMsgGroupCategory.USER_AND_SELECTED);
                    this.objTester.SetControllerConfiguration(ControllerConfigEnum.PPC_UsrMsg);
                    ObjCommunication.WaitFor(m_captureDelay);

                    ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);

                    PDTestResult SNK_Test17_Chunked = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_Unchunked(True)");
                    // The first pass checks the capture from index 0 with the DUT's unchunked flag
                    // from this contract.
                    objSinkTests.SNK3_E17_ManufacturerInfo_Target_InvalidRef_Checks(
                            testobj: SNK_Test17_Chunked,
                            msglist: ObjCommunication.m_StrmSrv.GetCCLineMsg,
                            IsUnchunkedSupp: ObjCommunication.IsDUTUnChunked,
                            startInd: 0
                            );

                    testObj.TestResultObject.AddTest(SNK_Test17_Chunked);
                    #endregion

                    // The second contract is negotiated with source PDOs set by
                    // ConfigSRCPDO(false) and unchunked support forced off.
                    ConfigSRCPDO(false);
                    Status = ObjCommunication.SimulatePDContract(ControllerConfigEnum.PPC_VBUS_CC_Comm, RpValue.Rp1_5A, null,
                                new Configure_PDC(false), testObj.DisplayName, true, null, false);

                    if (Status.Status)
                    {
                        #region Device3570 Unchunked Alerts disabled

                        // The group is rebuilt so its payload word reflects the second contract's
                        // IsDUTUnChunked value.
                        msgGrp29 = Config_SNC_Tests17();
                        ObjCommunication.GetMsgCount();
                        msgGrp29.cfgType = FwMsgCfgType.FWCMD_WRITE;
                        this.objTester.ConfigGroupMsgs(msgGrp: msgGrp29, msgGroupCategory: FwMsgGroupCategory.USER_AND_SELECTED);
                        this.objTester.SetControllerConfiguration(ControllerConfigEnum.PPC_UsrMsg);
                        ObjCommunication.WaitFor(m_captureDelay);

                        ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);

                        PDTestResult SNK_Test17_UnChunked = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_Unchunked(False)");
                        // Scans from m_PrevMsgind rather than from the start of the capture.
                        objSinkTests.SNK3_E17_ManufacturerInfo_Target_InvalidRef_Checks(
                           testobj: SNK_Test17_UnChunked,
                           msglist: ObjCommunication.m_StrmSrv.GetCCLineMsg,
                           IsUnchunkedSupp: ObjCommunication.IsDUTUnChunked,
                           startInd: ObjCommunication.m_PrevMsgind
                           );

                        testObj.TestResultObject.AddTest(SNK_Test17_UnChunked);
                        #endregion
                    }
                    else
                    {
                        // Only the second pass is lost; the first pass's sub-result is already
                        // attached.
                        UpdatePDC_Fail(ComplianceTestEnum.TEST_CASE_SNK3_E17, Status);
                    }
                }
                else
                {
                    UpdatePDC_Fail(ComplianceTestEnum.TEST_CASE_SNK3_E17, Status);
                }
            }
            catch (Exception exc)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FatalExcep, "PD3_CTS_Factory-> Exe_SNK_Tests17()" + exc, DebLogIdentifier.Identifier0);
            }

            // Restores ConfigSRCPDO(true) and stops the service on every path out of the try
            // block.
            ConfigSRCPDO(true);
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
        }

        #endregion


        #region function Config_SNC_Tests18

        /// <summary>
        /// Same layout as Config_SNC_Tests16 and Config_SNC_Tests17, differing only in the
        /// hard-coded payload word of the Get_Manufacturer_Info entry.
        /// </summary>
        private FwMsgGrp Config_SNC_Tests18()
        {
            FwMsgGrp msgGrp30 = new FwMsgGrp();
            try
            {

                //Accept Message::PowerProfile::powerprofileelementPDO1
                FwMsgCfg msgCfg30_1 = new FwMsgCfg(useHardCodedData: false, IncludeInEval: false, sop_Type: SOP_TYPE.SOP);
                msgCfg30_1.UpdateHeader(282, 0);
                msgGrp30.msgList.Add(msgCfg30_1);

                //Get_Manufacturer_Info Message::PowerProfile::powerprofileelementPDO1
                FwMsgCfg msgCfg30_2 = null;
                if (msgCfg30_2 == null)
                {

                    msgCfg30_2 = new FwMsgCfg(useHardCodedData: true, IncludeInEval: true, sop_Type: SOP_TYPE.SOP, isTesterMsg: false);
                    msgCfg30_2.UpdateHeader(msgType: MsgType.Get_Manufacturer_Info, objectPosition: 2, numOfObjs: 1, extended: true);

                    //use msgstrobject element to send hardcoded data with Sourcing Device or Port and fixed or vairable
                    UInt32 _Refraw = 0x08010002;
                    // Example: when chunked, 0x08010002 | 0x8000 = 0x08018002; when unchunked, the
                    // word is sent unchanged.
                    if (!ObjCommunication.IsDUTUnChunked)
                        _Refraw |= 0x8000; //Chunked [bytes in header] MSB-15
                    msgCfg30_2.UpdatePayload(new List<UInt32>() { _Refraw });

                    msgGrp30.msgList.Add(msgCfg30_2);
                }
            }
            catch (Exception exc)
            {
                // An exception yields an empty group, so nothing is queued on the tester.
                msgGrp30 = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FatalExcep, "PD3_CTS_Factory-> Config_SNC_Tests18()" + exc, DebLogIdentifier.Identifier0);
            }
            return msgGrp30;
        }
        #endregion

        #region void Exe_SNK_Tests18

        /// <summary>
        /// 3.2.2.18.4.7 Get_Manufacturer_Info DATA Message Reference Checks
        /// </summary>
        /// <param name="testObj"></param>
        private void Exe_SNK_Tests18(TestCaseDetails testObj)
        {
            try
            {
                ConfigSRCPDO(true);
                SinkTestsRev3 objSinkTests = new SinkTestsRev3();
                // Used only for the first contract; the second contract passes false.
                bool _Unchunked_Support = IsUnchunkedExtendedSupported();

                ReturnStatus Status = ObjCommunication.SimulatePDContract(ControllerConfigEnum.PPC_VBUS_CC_Comm, RpValue.Rp1_5A, null,
                                new Configure_PDC(_Unchunked_Support), testObj.DisplayName);
                // If the first contract fails, neither pass runs and UpdatePDC_Fail reports it
                // under the E18 enum.
                if (Status.Status)
                {
                    #region Device3570 Unchunked Alerts enabled
                    /***
                     * Once, negotiated with SNK. Send Get_Manufacturer_Info as FWCMD
                     */
                    FwMsgGrp msgGrp30 = Config_SNC_Tests18();
                    ObjCommunication.GetMsgCount();
                    msgGrp30.cfgType = FwMsgCfgType.FWCMD_WRITE;
                    this.objTester.ConfigGroupMsgs(msgGrp: msgGrp30, msgGroupCategory: FwMsgGroupCategory.USER_AND_SELECTED);
                    this.objTester.SetControllerConfiguration(ControllerConfigEnum.PPC_UsrMsg);
                    ObjCommunication.WaitFor(m_captureDelay);

                    ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);

                    PDTestResult SNK_Test18_Chunked = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_Unchunked(True)");
                    // This checker takes its start index as startind; the first pass starts at 0.
                    objSinkTests.SNK3_E18_ManufacturerInfo_Ref_InvalidRef_Checks(
                            testobj: SNK_Test18_Chunked,
                            msglist: ObjCommunication.m_StrmSrv.GetCCLineMsg,
                            IsUnchunkedSupp: ObjCommunication.IsDUTUnChunked,
                            startind: 0
                            );

                    testObj.TestResultObject.AddTest(SNK_Test18_Chunked);
                    #endregion

                    ConfigSRCPDO(false);
                    // Renegotiates after ConfigSRCPDO(false) with unchunked support forced off for
                    // the second pass.
                    Status = ObjCommunication.SimulatePDContract(ControllerConfigEnum.PPC_VBUS_CC_Comm, RpValue.Rp1_5A, null,
                                new Configure_PDC(false), testObj.DisplayName, true, null, false);

                    if (Status.Status)
                    {
                        #region Device3570 Unchunked Alerts disabled

                        // The group is rebuilt after the new contract because its payload reads
                        // IsDUTUnChunked.
                        msgGrp30 = Config_SNC_Tests18();
                        ObjCommunication.GetMsgCount();
                        msgGrp30.cfgType = FwMsgCfgType.FWCMD_WRITE;
                        this.objTester.ConfigGroupMsgs(msgGrp: msgGrp30, msgGroupCategory: FwMsgGroupCategory.USER_AND_SELECTED);
                        this.objTester.SetControllerConfiguration(ControllerConfigEnum.PPC_UsrMsg);
                        ObjCommunication.WaitFor(m_captureDelay);

                        ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);

                        PDTestResult SNK_Test18_UnChunked = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_Unchunked(False)");
                        // The second pass begins its scan at m_PrevMsgind rather than 0.
                        objSinkTests.SNK3_E18_ManufacturerInfo_Ref_InvalidRef_Checks(
                           testobj: SNK_Test18_UnChunked,
                           msglist: ObjCommunication.m_StrmSrv.GetCCLineMsg,
                           IsUnchunkedSupp: ObjCommunication.IsDUTUnChunked,
                           startind: ObjCommunication.m_PrevMsgind
                           );

                        testObj.TestResultObject.AddTest(SNK_Test18_UnChunked);
                        #endregion
                    }
                    else
                    {
                        // The first pass's result remains; only the second pass is reported as
                        // failed.
                        UpdatePDC_Fail(ComplianceTestEnum.TEST_CASE_SNK3_E18, Status);
                    }
                }
                else
                {
                    UpdatePDC_Fail(ComplianceTestEnum.TEST_CASE_SNK3_E18, Status);
                }
            }
            catch (Exception exc)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FatalExcep, "PD3_CTS_Factory-> Exe_SNK_Tests18()" + exc, DebLogIdentifier.Identifier0);
            }

            // Restores the true source PDO setting and stops the service regardless of outcome.
            ConfigSRCPDO(true);
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
        }

        #endregion

        #endregion

        #endregion

    }
}
