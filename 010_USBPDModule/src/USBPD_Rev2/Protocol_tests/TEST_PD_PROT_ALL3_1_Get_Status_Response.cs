/*
 * Checks a device's reply to a Get_Status request in a USB PD 3.0 protocol test: Configure queues
 * the tester's messages, and Validate walks the captured traffic and grades the reply. Configure
 * picks a branch from the firmware flag and the device type, and outside firmware mode it builds
 * the message group and calls the base setup twice. In firmware mode, Validate loops over the PD
 * mode entries, finds the captured Discover Identity and Get_Status sequences for each, and passes
 * any Status reply to Validate_SBD, which checks the Status Data Block field by field. Two fields
 * link the stages: Configure sets isActiveCable, the Discover ID checks fill discoveIdResp, and
 * the cable branch of Validate_SBD reads both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// Keeps the per-run state that Configure writes and the validation methods read. The helper
    /// objects m_ObjConfHelp and m_ObjPD2Helper carry the tester setup, the captured message list
    /// and the AMS search used throughout.
    /// </summary>
    class TEST_PD_PROT_ALL3_1_Get_Status_Response : USBPD_2_TestCase
    {
        /// <summary>
        /// Set on each pass of the loop in ValidationChanges_FirmwareConfig. ExecuteOnTestCondition
        /// on this value picks SOP or SOP1 and decides which reply rules apply, so it must be set
        /// before PD3_Get_StatusValidation or Validate_DiscoverIDCheck_New runs.
        /// </summary>
        PDM_TestConditions currentTestCondition;
        /// <summary>
        /// Fixed to PD3P0 in the constructor and not changed elsewhere in this class.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// True only when the VIF product type is HOST and the cable product type is
        /// ActiveCableOrVPD. It adds the SOP1 Discover ID request in Get_Status, turns on the
        /// Discover ID checks and gates the internal temperature check in Validate_SBD.
        /// </summary>
        bool isActiveCable = false;
        /// <summary>
        /// Cable's Discover ID reply, stored by either Discover ID check when its sequence passes.
        /// Validate_SBD reads PdoList[5] from it for the shutdown temperature, so it stays null
        /// until a Discover ID check has found a passing sequence.
        /// </summary>
        PDMessage discoveIdResp = null;
        /// <summary>
        /// Result of the VIF unchunked-support lookup in Configure; isChunked is set to its
        /// negation.
        /// </summary>
        bool IsUnChunkedSupported = false;
        /// <summary>
        /// Chunked-mode flag set in Configure: true in the BIST_UFP_DEVICE branch, otherwise the
        /// inverse of IsUnChunkedSupported.
        /// </summary>
        bool isChunked = false;

        /// <summary>
        /// Hands the details and helpers to the base, then resets the per-run fields so each new
        /// instance starts with no active cable and no stored Discover ID reply.
        /// </summary>
        public TEST_PD_PROT_ALL3_1_Get_Status_Response(TestCaseDetails objtstCaseDetails,

                                                 USBPDConfigHelper tstrUtil,

                                                 PDValidationHelper valHelper) :
                                                 base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3P0;

            isActiveCable = false;
            discoveIdResp = null;
            IsUnChunkedSupported = false;
            isChunked = false;
            // Firmware flag, read once here. Configure and Validate both branch on it, so the host
            // setting is taken as it was when the test case was constructed.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        /// <summary>
        /// Builds the tester setup and returns a result taken from the base setup; any exception is
        /// logged and turns the result false.
        /// </summary>
        public override bool Configure()
        {
            bool bResult = true;
            try
            {
                // In firmware mode only the base setup runs and its return value is dropped, so
                // this path reports true unless the base call throws.
                if (IsFWImple)
                {
                    bResult = true;
                    base.Configure();
                }
                else
                {
                    // Reads the product type from the VIF. A missing value fails the test with a
                    // message, but the rest of the setup still runs.
                    VIF_Product_Type? productType = ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(USB_PD_Module_C2_Enums.DEVICE_VDM_Version);
                    if (!productType.HasValue)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Fail);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(string.Format("VIF field {0} is not updated", USB_PD_Module_C2_Enums.DEVICE_VDM_Version.DeclaredName()), statusLevel: -1, appendWithPrevious: false);
                    }
                    else if (productType == VIF_Product_Type.HOST)
                    {
                        // For a HOST product, the cable product type in the VIF decides
                        // isActiveCable. Any other product type leaves it at false, the value set
                        // in the constructor.
                        VDM_PRODUCT_Type_Cable cableType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.cable_SrcVDO1_proudtType_rtp);
                        if (cableType == VDM_PRODUCT_Type_Cable.ActiveCableOrVPD)
                            isActiveCable = true;
                        else
                            isActiveCable = false;
                    }
                    bool bResult2 = true;
                    // UFP, Sink_ADEV and BIST_DRP_SINK devices are treated as sinks, with dual
                    // role power 0.
                    if (ModuleHelper.DUTType == USBPDDeviceType.UFP_Device || ModuleHelper.DUTType == USBPDDeviceType.Sink_ADEV || ModuleHelper.DUTType == USBPDDeviceType.BIST_DRP_SINK)
                    {
                        //consider UFP as a sink
                        m_ObjConfHelp.m_iDualRolePower = 0;
                        bResult2 = false;
                    }
                    // Every device type except BIST_UFP_DEVICE gets two setup passes, chunked
                    // first and then unchunked. Dual role power is forced to 0 for all of them.
                    if (ModuleHelper.DUTType != USBPDDeviceType.BIST_UFP_DEVICE)
                    {
                        m_ObjConfHelp.m_iDualRolePower = 0;

                        isChunked = false;
                        // First pass: builds the Get_Status message group, then sends validation
                        // tester fields whose third argument is 0 before calling the base setup.
                        ConstructAfterPDCMessageGroup();
                        TesterFields_Validation objTFVal_Protocol = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 0);

                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(objTFVal_Protocol);

                        bResult = base.Configure();

                        // Asks ModuleHelper whether the VIF marks unchunked messages as supported,
                        // passing the current flag value in as the starting point.
                        IsUnChunkedSupported = ModuleHelper.CheckUnChunkedSupported_Field(IsUnChunkedSupported, ObjTestCaseDetails);

                        isChunked = !IsUnChunkedSupported;

                        // Test UnChunked
                        RequestMessage objReqMsg = new RequestMessage(false);
                        // Second pass: a request object built with the arguments 10, 10 and 1
                        // becomes the tester's request message.
                        objReqMsg.AddFixedVariableRequestDataObj(10, 10, 1);
                        m_ObjConfHelp.ReqMsg = objReqMsg;

                        // Marks the first source PDO as unchunked. Src_PDO needs at least one
                        // entry here; otherwise the call throws and Configure returns false.
                        m_ObjConfHelp.Src_PDO[0].Isunchunked = true;
                        // A new message group is needed before the rebuild, because Get_Status
                        // appends to MessageGroup_AfterPDC and would otherwise add its messages on
                        // top of the first pass's messages.
                        m_ObjConfHelp.MessageGroup_AfterPDC = new FwMsgGrp();
                        ConstructAfterPDCMessageGroup();

                        // Differs from the first pass's tester fields only in the third argument,
                        // 1 instead of 0.
                        objTFVal_Protocol = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 1);

                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(objTFVal_Protocol);

                        // Only this second base result is returned; it replaces the result of the
                        // first pass.
                        bResult = base.Configure();

                    }
                    else
                    {
                        // BIST_UFP_DEVICE path: the first pass runs in chunked mode with VCONN at
                        // V3.
                        isChunked = true; // Testing Chunked Mode

                        if (ModuleHelper.DUTType == USBPDDeviceType.BIST_UFP_DEVICE)
                        {
                            m_ObjConfHelp.dVconn_Volt = VconnVoltage.V3;
                        }

                        // This branch builds the message group once, without resetting
                        // MessageGroup_AfterPDC, and both base calls below use that group.
                        ConstructAfterPDCMessageGroup();

                        TesterFields_Validation objTFVal_Protocol = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 0);

                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(objTFVal_Protocol);
                        bResult = base.Configure();
                        m_ObjConfHelp.dVconn_Volt = VconnVoltage.V0; //To run next iteration irrespective of Chunked or Unchunked.
                        // The value returned by Configure is this second base result.
                        bResult = base.Configure();
                    }
                }
            }
            catch (Exception ex)
            {
                bResult = false;
                // The exception is logged only; the false result is what tells the caller that
                // setup did not finish.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bResult;
        }
        /// <summary>
        /// Grades the Status message's data block into ObjAddCheck. SOP messages get reserved-bit
        /// and consistency checks on each field, SOP1/SOP2 messages get the cable Flags and
        /// internal temperature checks, and any other SOP type fails. Several checks write to the
        /// same result in turn, and an exception is logged, leaving whatever verdicts were already
        /// written.
        /// </summary>
        public void Validate_SBD(PDTestResult ObjAddCheck, PDMessage msgType_Status, int stIndex, int spIndex, AtomicMessageSequence amsCurr)
        {
            try
            {
                // Attaches the Status packet to the result before any field is checked.
                ObjAddCheck.MapPacketDetails(msgType_Status, ObjAddCheck, null);
                if (msgType_Status.sopType == SOP_TYPE.SOP)
                {
                    // With fewer than two PDO entries there is no data block at PdoList[1], so the
                    // method returns without any block verdict.
                    if (msgType_Status.PdoList.Count < 2)
                        return;
                    DecodePayload objdecode = new DecodePayload();
                    PDOElement headelement = null;
                    // Builds the 16-bit extended header from the first two payload bytes, low byte
                    // first: bytes 0x06 then 0x80 give 0x8006.
                    uint u16_HDRMsgtoPowerSupply = ((uint)(msgType_Status.PdoByteList[1] << 8) | msgType_Status.PdoByteList[0]);
                    PDOData objHdrData = objdecode.GetExtendedHeaderDetails(u16_HDRMsgtoPowerSupply);
                    // Puts the chunk-number element of the decoded header into headelement. Its
                    // DecValue is printed in the notes for a missing Power Status or Power State
                    // Change field.
                    UsbPDHelper.TryGetHeaderMsgElement(objHdrData, PDOEnum.DECODE_CHUNKNUM, out headelement);
                    uint iExpPayloadLength = 6;//6 bytes
                    // Present Input byte of the data block, looked up by element type.
                    PDOElement ObjPowStatus = msgType_Status.PdoList[1].GetPDOElement(PDOEnum.SDB_PresentInput, "");

                    // A missing field is noted with a Pass verdict rather than a failure.
                    if (ObjPowStatus.PdoType == PDOEnum.UNKNOWN_ELEMENT)
                    {
                        ObjAddCheck.UpdateTestResult(TestResult.Pass);
                        ObjAddCheck.UpdateTestDesc("Present Input Field is not found", statusLevel: -1, appendWithPrevious: false);
                    }
                    else
                    {
                        // Bit 0 must be clear; a value of 0x01 fails.
                        if ((ObjPowStatus.ParamValue & 0x1) != 0)
                        {
                            ObjAddCheck.UpdateTestResult(TestResult.Fail);
                            ObjAddCheck.UpdateTestDesc("Invalid present input field in Status Data Block(SDB) message", statusLevel: -1, appendWithPrevious: false);
                        }

                        // Bits 5 to 7 must be clear: for 0x20, (0x20 >> 5) & 0x7 is 1, which
                        // fails.
                        if (((ObjPowStatus.ParamValue >> 5) & 0x7) != 0)
                        {
                            ObjAddCheck.UpdateTestResult(TestResult.Fail);
                            ObjAddCheck.UpdateTestDesc("Invalid present input field in Status Data Block(SDB) message", statusLevel: -1, appendWithPrevious: false);
                        }
                        // When bit 3 is clear, the Present Battery Input field must be zero. For
                        // example, Present Input 0x02 with battery input 0x01 fails and the packet
                        // is attached.
                        if (((ObjPowStatus.ParamValue >> 3) & 0x1) == 0)
                        {
                            PDOElement ObjPresent_BatteryInput = msgType_Status.PdoList[1].GetPDOElement(PDOEnum.SDB_PresentBatteryInput, "");
                            if (ObjPresent_BatteryInput.ParamValue != 0)
                            {
                                ObjAddCheck.UpdateTestDesc("Present input field is 0 but present battery input field is non zero.", statusLevel: -1, appendWithPrevious: false);
                                ObjAddCheck.UpdateTestResult(TestResult.Fail);
                                ObjAddCheck.MapPacketDetails(msgType_Status);
                            }
                        }
                    }

                    // Event Flags field: reserved bit 0 and bits 5 to 7 must be clear, and a
                    // thermal shutdown flag of 1 requires Temperature Status 3.
                    PDOElement ObjEventFlag = msgType_Status.PdoList[1].GetPDOElement(PDOEnum.SDB_EventFlag, "");
                    if (ObjEventFlag.PdoType == PDOEnum.UNKNOWN_ELEMENT)
                    {
                        ObjAddCheck.UpdateTestResult(TestResult.Pass);
                        ObjAddCheck.UpdateTestDesc(string.Format("Event Flag Field is not found, Protocol index {0}", msgType_Status.ActualGlobalIndex), statusLevel: -1, appendWithPrevious: false);
                    }
                    else
                    {
                        // For 0x40, (0x40 >> 5) & 0x7 is 2, which fails; 0x1E clears both tests
                        // and passes.
                        if (((ObjEventFlag.ParamValue & 0x1) != 0) || (((ObjEventFlag.ParamValue >> 5) & 0x7) != 0))
                        {
                            ObjAddCheck.UpdateTestResult(TestResult.Fail);
                            ObjAddCheck.UpdateTestDesc("Invalid Event flags field in Status Data Block(SDB) message", statusLevel: -1, appendWithPrevious: false);
                        }
                        // A thermal shutdown sub-field of 1 must be paired with Temperature Status
                        // 3. Any other status fails, and the packet is attached.
                        if (ObjEventFlag.GetPDOSub_Element(PDOEnum.EventFlag_ThermalShutDown, "").ParamValue == 1)
                        {
                            PDOElement ObjTemperatureStaus = msgType_Status.PdoList[1].GetPDOElement(PDOEnum.SDB_TemperatureStatus, "");
                            if (ObjTemperatureStaus.ParamValue != 3)
                            {
                                ObjAddCheck.UpdateTestDesc("Event flags field is 0 but temperature status field is not set to 3.", statusLevel: -1, appendWithPrevious: false);
                                ObjAddCheck.UpdateTestResult(TestResult.Fail);
                                ObjAddCheck.MapPacketDetails(msgType_Status);
                            }
                        }
                    }

                    // Temperature Status is looked up again on its own for the reserved-bit
                    // checks, so this check runs whatever the Event Flags held.
                    PDOElement ObjTemperatureStaus1 = msgType_Status.PdoList[1].GetPDOElement(PDOEnum.SDB_TemperatureStatus, "");
                    if (ObjTemperatureStaus1.PdoType == PDOEnum.UNKNOWN_ELEMENT)
                    {
                        ObjAddCheck.UpdateTestResult(TestResult.Pass);
                        ObjAddCheck.UpdateTestDesc(string.Format("Temperature Field is not found, Protocol index #{0}", msgType_Status.ActualGlobalIndex), statusLevel: -1, appendWithPrevious: false);

                    }
                    else
                    {
                        // Bit 0 and bits 3 to 7 must be clear, leaving bits 1 and 2 free. 0x06
                        // passes; 0x08 gives (0x08 >> 3) & 0x1F = 1 and fails.
                        if ((ObjTemperatureStaus1.ParamValue & 0x1) != 0 || (((ObjTemperatureStaus1.ParamValue >> 3) & 0x1F) != 0))
                        {
                            ObjAddCheck.UpdateTestResult(TestResult.Fail);
                            ObjAddCheck.UpdateTestDesc("Invalid Temperature status field in Status Data Block(SDB) message", statusLevel: -1, appendWithPrevious: false);
                        }
                    }

                    // Power Status field. How it is checked depends on who sent the Status message
                    // and in which power role.
                    PDOElement ObjSBDPowerStatus = msgType_Status.PdoList[1].GetPDOElement(PDOEnum.SDB_PowerStatus, "");
                    if (ObjSBDPowerStatus.PdoType == PDOEnum.UNKNOWN_ELEMENT)
                    {
                        ObjAddCheck.UpdateTestResult(TestResult.Pass);
                        ObjAddCheck.UpdateTestDesc(string.Format("Power Status Field is not found as datasize is {0}, Protocol index {1}", headelement.DecValue, msgType_Status.ActualGlobalIndex), statusLevel: -1, appendWithPrevious: false);
                    }
                    else
                    {
                        // A DUT that is the source has its bits checked against the VIF source
                        // PDOs and the cable exchange in ValidatePowStatusElement.
                        if (!msgType_Status.IsTesterMsg && msgType_Status.msgPwrRole == Port_Power_Role.SRC)
                        {
                            ValidatePowStatusElement(ObjAddCheck, stIndex, spIndex, amsCurr, ObjSBDPowerStatus);
                            //DUT is sink and tester is source then DUT should set its bit field to zeros.
                        }
                        else if (!msgType_Status.IsTesterMsg && msgType_Status.msgPwrRole == Port_Power_Role.SNK)
                        {
                            // For a sink DUT any non-zero value fails, for example 0x02, and 0x00
                            // passes. Both outcomes add a message naming the role.
                            if (ObjSBDPowerStatus.ParamValue != 0)
                            {
                                ObjAddCheck.UpdateTestResult(TestResult.Fail);
                                ObjAddCheck.UpdateTestDesc(string.Format("[FAIL] DUTs current port power role is set to {0} and Bits 0-7 should be zeros", msgType_Status.msgPwrRole.DeclaredName()), statusLevel: -1, appendWithPrevious: false);
                            }
                            else
                            {
                                ObjAddCheck.UpdateTestResult(TestResult.Pass);
                                ObjAddCheck.UpdateTestDesc(string.Format("[PASS] DUTs current port power role is set to {0} and Bits 0-7 should be zeros", msgType_Status.msgPwrRole.DeclaredName()), statusLevel: -1, appendWithPrevious: false);
                            }
                        }
                        else
                        {
                            // A tester-sent Status message, or a DUT role other than SRC or SNK,
                            // passes without a bit check.
                            ObjAddCheck.UpdateTestResult(TestResult.Pass);
                        }
                    }
                    // Power State Change field: bits 6 and 7 must be clear, and the value in bits
                    // 3 to 5 may not exceed 4.
                    PDOElement ObjSBDPDOStateChange = msgType_Status.PdoList[1].GetPDOElement(PDOEnum.SDB_PowerStateChange, "");
                    if (ObjSBDPDOStateChange.PdoType == PDOEnum.UNKNOWN_ELEMENT)
                    {
                        ObjAddCheck.UpdateTestResult(TestResult.Pass);
                        ObjAddCheck.UpdateTestDesc(string.Format("Power State change Field is not found as datasize is {0}, Protocol index {1}", headelement.DecValue, msgType_Status.ActualGlobalIndex), statusLevel: -1, appendWithPrevious: false);
                    }
                    else
                    {
                        if (((ObjSBDPDOStateChange.ParamValue >> 6) & 0x3) != 0)
                        {
                            ObjAddCheck.UpdateTestResult(TestResult.Fail);
                            ObjAddCheck.UpdateTestDesc("Invalid Power state change field in Status Data Block(SDB) message", statusLevel: -1, appendWithPrevious: false);
                        }
                        // 0x28 gives (0x28 >> 3) & 0x7 = 5, above 4, and fails; 0x20 gives 4 and
                        // passes.
                        if (((ObjSBDPDOStateChange.ParamValue >> 3) & 0x7) > 4)
                        {
                            ObjAddCheck.UpdateTestResult(TestResult.Fail);
                            ObjAddCheck.UpdateTestDesc("Invalid Power state change field in Status Data Block(SDB) message", statusLevel: -1, appendWithPrevious: false);
                        }
                        if (((ObjSBDPDOStateChange.ParamValue) & 0x7) > 7)
                        {
                            ObjAddCheck.UpdateTestResult(TestResult.Fail);
                            ObjAddCheck.UpdateTestDesc("Invalid Power state change field in Status Data Block(SDB) message", statusLevel: -1, appendWithPrevious: false);
                        }
                    }

                }
                else if (msgType_Status.sopType == SOP_TYPE.SOP1 | msgType_Status.sopType == SOP_TYPE.SOP2)
                {

                    // Cable branch for SOP1 or SOP2: decodes the extended header the same way as
                    // the SOP branch, then checks the first sub-element of the Flags field and,
                    // for an active cable, the internal temperature.
                    DecodePayload objdecode = new DecodePayload();
                    PDOElement headelement = null;
                    uint u16_HDRMsgtoPowerSupply = ((uint)(msgType_Status.PdoByteList[1] << 8) | msgType_Status.PdoByteList[0]);
                    PDOData objHdrData = objdecode.GetExtendedHeaderDetails(u16_HDRMsgtoPowerSupply);
                    UsbPDHelper.TryGetHeaderMsgElement(objHdrData, PDOEnum.DECODE_CHUNKNUM, out headelement);
                    uint iExpPayloadLength = 2;

                    // Flags field of the data block. If it has no sub-elements, the check fails
                    // with a note to check the field.
                    PDOElement ObjIntTemp = msgType_Status.PdoList[1].GetPDOElement(PDOEnum.SDB_Flags, "");
                    if (ObjIntTemp.SubElementList.Count > 0)
                    {

                        // The first sub-element is taken as thermal shutdown; any non-zero value
                        // fails and reports the decoded number.
                        PDOElement thermal_ShutDown = ObjIntTemp.SubElementList[0];
                        if (thermal_ShutDown != null)
                        {
                            if (thermal_ShutDown.DecValue != 0)
                            {
                                ObjAddCheck.UpdateTestResult(TestResult.Fail);
                                ObjAddCheck.UpdateTestDesc(string.Format("Decoded value in Thermal ShutDown is {0}", thermal_ShutDown.DecValue), statusLevel: -1, appendWithPrevious: false);
                            }
                            else
                            {
                                // A zero thermal shutdown passes. For an active cable, the
                                // internal temperature is then checked.
                                ObjAddCheck.UpdateTestResult(TestResult.Pass);
                                if (isActiveCable)
                                {
                                    double shutDownTemp = 0;
                                    PDOElement ele = null;
                                    // The shutdown temperature comes from PdoList[5] of the stored
                                    // Discover ID reply, and only when that reply has at least six
                                    // entries. discoveIdResp must be non-null here, or the
                                    // exception is logged and the remaining checks are skipped.
                                    if (discoveIdResp.PdoList.Count >= 6)
                                    {
                                        ele = discoveIdResp.PdoList[5].GetPDOElement(PDOEnum.DiscoverIDResp_DataResp_shutDown_temp, "");
                                        if (ele != null)
                                        {
                                            shutDownTemp = ele.DecValue;
                                        }
                                        else
                                        {
                                            // If the Discover ID reply has no shutdown temperature
                                            // element, the check fails and points to that reply.
                                            ObjAddCheck.UpdateTestDesc("Check the Shutdown_Temp in Discover ID response message", statusLevel: -1, appendWithPrevious: false);
                                            ObjAddCheck.UpdateTestResult(TestResult.Fail);
                                        }
                                    }

                                    // Internal temperature from the data block. Only 0 or a value
                                    // from 1 to 100 passes the range check.
                                    PDOElement ele1 = msgType_Status.PdoList[1].GetPDOElement(PDOEnum.SDB_InternalTemp);
                                    if (ele1 != null)
                                    {
                                        // A reading of 45 passes the range check and 120 fails it,
                                        // with the decoded value in the note.
                                        if (ele1.DecValue == 0 || (ele1.DecValue >= 1 && ele1.DecValue <= 100))
                                        {
                                            ObjAddCheck.UpdateTestResult(TestResult.Pass);
                                            // When a shutdown temperature was found, the reading
                                            // must be strictly below it: 45 against 70 passes, but
                                            // 70 against 70 fails.
                                            if (ele != null)
                                            {
                                                if (ele1.DecValue < shutDownTemp)
                                                {
                                                    ObjAddCheck.UpdateTestResult(TestResult.Pass);
                                                }
                                                else
                                                {
                                                    ObjAddCheck.UpdateTestResult(TestResult.Fail);
                                                    ObjAddCheck.UpdateTestDesc(string.Format("The number reported in Internal Temp field [ {0} ] is not less than the Shutdown Temperature [ {1} ]reported in Active Cable VDO 2", ele1.DecValue, shutDownTemp), statusLevel: -1, appendWithPrevious: false);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            ObjAddCheck.UpdateTestResult(TestResult.Fail);
                                            ObjAddCheck.UpdateTestDesc("The number reported in Internal Temp field is either 0, or between 1 and 100, " + string.Format("but the value decoded is {0}", ele1.DecValue), statusLevel: -1, appendWithPrevious: false);
                                        }
                                    }

                                }
                            }
                        }
                        else
                        {
                            ObjAddCheck.UpdateTestResult(TestResult.Fail);
                            ObjAddCheck.UpdateTestDesc("Check the Thermal Shutdown in Status Message", statusLevel: -1, appendWithPrevious: false);
                        }

                    }
                    else
                    {
                        ObjAddCheck.UpdateTestResult(TestResult.Fail);
                        ObjAddCheck.UpdateTestDesc("Check the Flags field in Status Message", statusLevel: -1, appendWithPrevious: false);
                    }
                }
                else
                {
                    // An SOP type other than SOP, SOP1 or SOP2 fails, and the message type is
                    // named in the note.
                    ObjAddCheck.UpdateTestDesc("Check the SOP type of " + msgType_Status.msgType.DeclaredName(), statusLevel: -1, appendWithPrevious: false);
                    ObjAddCheck.UpdateTestResult(TestResult.Fail);
                }


            }
            catch (Exception ex)
            {
                // Exceptions are logged only; verdicts already written to ObjAddCheck stay as they
                // are.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }

        /// <summary>
        /// Checks a source DUT's Power Status byte against the VIF source PDOs and the tester's
        /// Discover ID exchange with the cable. Bit 1 picks the branch. When bit 1 is clear, the
        /// method can only add a Pass. When bit 1 is set, it writes Pass or Fail, and a Fail
        /// carries one note for each reason.
        /// </summary>
        void ValidatePowStatusElement(PDTestResult ObjAddCheck, int stIndex, int spIndex, AtomicMessageSequence amsCurr, PDOElement Powstatus)
        {
            try
            {
                // Both lookups use PowerStatus_Powerlimited and are told apart by the second
                // argument, "0" or "6"; a non-zero value in either one fails.
                PDOElement ObjPowLimit = Powstatus.GetPDOSub_Element(PDOEnum.PowerStatus_Powerlimited, "0");
                PDOElement ObjOCPFlag = Powstatus.GetPDOSub_Element(PDOEnum.PowerStatus_Powerlimited, "6");
                if (ObjPowLimit.ParamValue != 0 || ObjOCPFlag.ParamValue != 0)
                {
                    ObjAddCheck.UpdateTestResult(TestResult.Fail);
                    ObjAddCheck.UpdateTestDesc("Invalid Power status field in Status Data Block(SDB) message", statusLevel: -1, appendWithPrevious: false);
                }
                // Filled in by the PDO loop and the cable lookup below; count tallies the PDOs
                // that pass the current test in the bit-1-clear branch.
                bool CableIsEmarked = false, CanSource_3A = false, Tester_got_GetVDMResp_BcoCable = false;
                int count = 0;

                // Looks up the tester's SOP1 Discover ID exchange within the same index range; the
                // result is null when none was captured.
                AtomicMessageSequence objAMS_VCONN_On_Cable = m_ObjPD2Helper.GetDesiredAMS(new GetDesiredAMS_Param(stIndex, spIndex, AMSName.Discovery_ID, SOP_TYPE.SOP1), false);

                int iActualPDIndex_VCONN_On_Cable = amsCurr.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                // Source PDOs from the VIF, keyed by integer; both branches walk all of them.
                IDictionary<int, SelvaDex.VIFComplexType> sourcePDOs = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().SourcePDOs;
                // Reads bit 1 of Power Status: 0x00 takes this branch and 0x02 takes the else
                // branch.
                if ((Powstatus.ParamValue >> 1 & 0x1) == 0)
                {
                    // An Active entry for Present_Contract_Exists in the VIF sets CableIsEmarked.
                    if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Present_Contract_Exists) == Status.Active)
                    {
                        CableIsEmarked = true; 
                    }
                    // Each PDO with a known supply type other than Fixed or Variable adds to count
                    // when its maximum current is at most 3. CanSource_3A keeps the result of the
                    // last such PDO, so a later PDO can undo an earlier one.
                    foreach (var item in sourcePDOs)
                    {
                        PowerSupplyType? supplyType = item.Value.GetVifElement(USB_PD_Module_C2_Enums.Power_Supply_Type_PNo_DPM);
                        if (supplyType.HasValue)
                        {
                            VIFElementClass maxCurrent = item.Value.GetVifElement(USB_PD_Module_C2_Enums.pdo_Src_MaximumCurrent_Value);
                            if (supplyType != PowerSupplyType.Fixed && supplyType != PowerSupplyType.Variable)
                            {
                                if (maxCurrent.DecodedVal <= 3)
                                {
                                    CanSource_3A = true;
                                    count = count + 1;
                                }
                                else
                                    CanSource_3A = false;
                            }
                        }
                    }
                    // The cable counts as answering when the exchange has a second element whose
                    // captured message is an ACK and whose VDM command response in PdoList[4]
                    // equals 2.
                    if (objAMS_VCONN_On_Cable != null)
                    {
                        int iActualPDIndex = objAMS_VCONN_On_Cable.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        bool bTesterGetCableVconnSrcness = true;
                        if (objAMS_VCONN_On_Cable.ExpAMS.AmsElement.Count > 1)
                        {

                            PDMessage pdmMsgVCONNonCableRespGCVDMReq = null;
                            AMSElement objVconnOnCableAmsEle = objAMS_VCONN_On_Cable.ExpAMS.AmsElement.ElementAtOrDefault(1);
                            if (objVconnOnCableAmsEle != null)
                            {
                                // An index past the end of the message list gives a new blank
                                // PDMessage instead of null, so the ACK test below can still read
                                // it.
                                pdmMsgVCONNonCableRespGCVDMReq = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.ElementAtOrDefault(objVconnOnCableAmsEle.ObtainedPDMsgIndex) ?? new PDMessage();

                                if (pdmMsgVCONNonCableRespGCVDMReq.vdmCmdType == VDM_CMD_Type.ACK)
                                {
                                    // The captured reply needs at least five PdoList entries here;
                                    // otherwise the exception is logged and no further verdict is
                                    // written.
                                    PDOElement ObjVDMCmdResp = pdmMsgVCONNonCableRespGCVDMReq.PdoList[4].GetPDOElement(PDOEnum.VDM_CommandResponse, "");
                                    if (ObjVDMCmdResp.ParamValue == 0x2)
                                    {
                                        Tester_got_GetVDMResp_BcoCable = true;
                                    }
                                }

                            }
                        }
                    }

                    // Pass needs either the cable ACK, or an active contract with every source PDO
                    // counted. With three PDOs of which two count, count is 2 against 3, so there
                    // is no Pass. When neither holds, this branch writes no verdict.
                    if ((CableIsEmarked && CanSource_3A && count == sourcePDOs.Count) || Tester_got_GetVDMResp_BcoCable)
                    {
                        ObjAddCheck.UpdateTestResult(TestResult.Pass);
                    }
                }
                else
                {
                    // Bit 1 set: the loop stops at the first non-Fixed PDO whose maximum current
                    // is above 3, which sets CanSource_3A.
                    foreach (var item in sourcePDOs)
                    {
                        PowerSupplyType? supplyType = item.Value.GetVifElement(USB_PD_Module_C2_Enums.Power_Supply_Type_PNo_DPM);
                        if (supplyType.HasValue)
                        {
                            VIFElementClass maxCurrent = item.Value.GetVifElement(USB_PD_Module_C2_Enums.pdo_Src_MaximumCurrent_Value);
                            if (supplyType != PowerSupplyType.Fixed)
                            {
                                if (maxCurrent.DecodedVal > 3)
                                {
                                    CanSource_3A = true;
                                    break;
                                }
                            }
                        }
                    }

                    // Same cable ACK lookup as in the bit-1-clear branch.
                    if (objAMS_VCONN_On_Cable != null)
                    {
                        int iActualPDIndex = objAMS_VCONN_On_Cable.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        bool bTesterGetCableVconnSrcness = true;
                        if (objAMS_VCONN_On_Cable.ExpAMS.AmsElement.Count > 1)
                        {

                            PDMessage pdmMsgVCONNonCableRespGCVDMReq = null;
                            AMSElement objVconnOnCableAmsEle = objAMS_VCONN_On_Cable.ExpAMS.AmsElement.ElementAtOrDefault(1);
                            if (objVconnOnCableAmsEle != null)
                            {
                                pdmMsgVCONNonCableRespGCVDMReq = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.ElementAtOrDefault(objVconnOnCableAmsEle.ObtainedPDMsgIndex) ?? new PDMessage();

                                if (pdmMsgVCONNonCableRespGCVDMReq.vdmCmdType == VDM_CMD_Type.ACK)
                                {
                                    PDOElement ObjVDMCmdResp = pdmMsgVCONNonCableRespGCVDMReq.PdoList[4].GetPDOElement(PDOEnum.VDM_CommandResponse, "");
                                    if (ObjVDMCmdResp.ParamValue == 0x2)
                                    {
                                        Tester_got_GetVDMResp_BcoCable = true;
                                    }
                                }

                            }
                        }
                    }

                    // Pass only when a PDO above 3 was found and the cable did not ACK. Otherwise
                    // the result fails, with the bit range noted and one extra note for each
                    // reason that applies.
                    if (CanSource_3A && !Tester_got_GetVDMResp_BcoCable)
                    {
                        ObjAddCheck.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        ObjAddCheck.UpdateTestResult(TestResult.Fail);
                        ObjAddCheck.UpdateTestDesc("Bit" + Powstatus.BitIndexRange + " Power Status Field", statusLevel: -1, appendWithPrevious: false);
                        if (Tester_got_GetVDMResp_BcoCable)
                        {
                            ObjAddCheck.UpdateTestDesc(string.Format("Emulated Cable is Emarked.Expected [Bit1 = 0] but Obtained [Bit1 = {0}]", ((Powstatus.ParamValue >> 1 & 0x1))), statusLevel: -1, appendWithPrevious: false);
                        }
                        if (!CanSource_3A)
                        {
                            ObjAddCheck.UpdateTestDesc(string.Format("Src_PDO_Max_Current is not greater than 3A.Expected [Bit1 = 0] but Obtained [Bit1 = {0}]", ((Powstatus.ParamValue >> 1 & 0x1))), statusLevel: -1, appendWithPrevious: false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged only; the verdicts already written stay.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Finds the tester's Discover ID exchange in the given AMS range, on SOP1 for
        /// BIST_UFP_DEVICE and on SOP otherwise, and grades the reply. ACK passes. BUSY and NAK
        /// fail and return false. Any other type fails but still returns true. The reply goes out
        /// through respMsg and into discoveIdResp. An incomplete sequence goes to
        /// UpdateInComplete_Seq, and a missing one is Inconclusive.
        /// </summary>
        bool Validate_DiscoverIDCheck(PDTestResult objtestCase, int iStAMS, int iSpAMS, out PDMessage respMsg)
        {
            bool bResult = true;
            respMsg = null;
            try
            {
                SOP_TYPE sop = SOP_TYPE.SOP;
                if (ModuleHelper.DUTType == USBPDDeviceType.BIST_UFP_DEVICE)
                    sop = SOP_TYPE.SOP1;
                GetDesiredAMS_Param objSearchparam = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.Discovery_ID, sop);
                AtomicMessageSequence objAMS_DstIdentity = m_ObjPD2Helper.GetDesiredAMS(objSearchparam);
                if (objAMS_DstIdentity != null)
                {
                    int iactAMSind = objAMS_DstIdentity.AmsIndex;
                    if (objAMS_DstIdentity.AMSCompletionStatus == AMSStatus.Pass)
                    {
                        // Element 1 of the expected sequence is the reply. The same index is read
                        // twice: once to attach the packet and once to set respMsg.
                        int iActualPDIndex = objAMS_DstIdentity.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        PDMessage objtmpMsg_DstIdentity = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iActualPDIndex];
                        objtestCase.MapPacketDetails(objtmpMsg_DstIdentity);

                        iActualPDIndex = objAMS_DstIdentity.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        respMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iActualPDIndex];
                        // Stored in the field so the cable branch of Validate_SBD can read the
                        // shutdown temperature.
                        discoveIdResp = respMsg;
                        if (respMsg.vdmCmdType == VDM_CMD_Type.BUSY)
                        {
                            objtestCase.UpdateTestDesc("UUT respond with 'Responder Busy' message for the Tester initiated Discover ID", statusLevel: -1, appendWithPrevious: false);
                            objtestCase.UpdateTestResult(TestResult.Fail);
                            bResult = false;
                        }
                        else if (respMsg.vdmCmdType == VDM_CMD_Type.NAK)
                        {
                            objtestCase.UpdateTestDesc("UUT respond with 'Responder NAK' message for the Tester initiated Discover ID", statusLevel: -1, appendWithPrevious: false);
                            objtestCase.UpdateTestResult(TestResult.Fail);
                            bResult = false;
                        }
                        else if (respMsg.vdmCmdType == VDM_CMD_Type.ACK)
                        {
                            objtestCase.UpdateTestDesc("UUT respond with 'Responder ACK' message for the Tester initiated Discover ID", statusLevel: -1, appendWithPrevious: false);
                            objtestCase.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            objtestCase.UpdateTestDesc(string.Format("UUT respond with {0} message for the Tester initiated Discover ID", respMsg.vdmCmdType.DeclaredName()), statusLevel: -1, appendWithPrevious: false);
                            objtestCase.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        // A captured sequence that did not complete is reported through the
                        // helper, and false is returned.
                        m_ObjPD2Helper.UpdateInComplete_Seq(objtestCase, objAMS_DstIdentity);
                        bResult = false;
                    }
                }
                else
                {
                    objtestCase.UpdateTestResult(TestResult.Inconclusive);
                    objtestCase.UpdateTestDesc("Tester failed to initiate Discover ID", statusLevel: -1, appendWithPrevious: false);
                    bResult = false;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// Same grading as Validate_DiscoverIDCheck, but the search starts at the AMS that
        /// FindAMSForCheckID returns at depth 1 for this iteration. SOP1 is used when the current
        /// test condition fails ExecuteOnTestCondition. If no start AMS is found, nothing is
        /// written and true is returned.
        /// </summary>
        bool Validate_DiscoverIDCheck_New(PDTestResult objtestCase, CurrentIterationDetails objCurrentIterationData, out PDMessage respMsg, PDTestResult ObjTestResult)
        {
            bool bResult = true;
            respMsg = null;
            try
            {
                int iStAMS = objCurrentIterationData.iStAmsList;
                int iSpAMS = objCurrentIterationData.iSPAmsList;

                List<PDMessage> objPDMList = objCurrentIterationData.msgList;

                SOP_TYPE sop = SOP_TYPE.SOP;
                // currentTestCondition must already be set by the loop in
                // ValidationChanges_FirmwareConfig.
                if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                    sop = SOP_TYPE.SOP1;

                int find_atDepth = 1;
                int depth;
                int sequenceNum;

                // The AmsIndex of the AMS found at depth 1 becomes the start of the Discover ID
                // search, while the end stays iSpAMS.
                AtomicMessageSequence objAMS_SOPCount_Start = m_ObjPD2Helper.FindAMSForCheckID(objtestCase, find_atDepth, objCurrentIterationData, out depth, out sequenceNum);

                if (objAMS_SOPCount_Start != null)
                {
                    GetDesiredAMS_Param objSearchparam = new GetDesiredAMS_Param(objAMS_SOPCount_Start.AmsIndex, iSpAMS, AMSName.Discovery_ID, sop);
                    AtomicMessageSequence objAMS_DstIdentity = m_ObjPD2Helper.GetDesiredAMS(objSearchparam);

                    if (objAMS_DstIdentity != null)
                    {
                        int iactAMSind = objAMS_DstIdentity.AmsIndex;
                        if (objAMS_DstIdentity.AMSCompletionStatus == AMSStatus.Pass)
                        {
                            int iActualPDIndex = objAMS_DstIdentity.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            PDMessage objtmpMsg_DstIdentity = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iActualPDIndex];
                            objtestCase.MapPacketDetails(objtmpMsg_DstIdentity);

                            iActualPDIndex = objAMS_DstIdentity.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            respMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iActualPDIndex];
                            // Same shared-field update as in Validate_DiscoverIDCheck, so
                            // whichever check ran last decides what Validate_SBD sees.
                            discoveIdResp = respMsg;
                            if (respMsg.vdmCmdType == VDM_CMD_Type.BUSY)
                            {
                                objtestCase.UpdateTestDesc("UUT respond with 'Responder Busy' message for the Tester initiated Discover ID", statusLevel: -1, appendWithPrevious: false);
                                objtestCase.UpdateTestResult(TestResult.Fail);
                                bResult = false;
                            }
                            else if (respMsg.vdmCmdType == VDM_CMD_Type.NAK)
                            {
                                objtestCase.UpdateTestDesc("UUT respond with 'Responder NAK' message for the Tester initiated Discover ID", statusLevel: -1, appendWithPrevious: false);
                                objtestCase.UpdateTestResult(TestResult.Fail);
                                bResult = false;
                            }
                            else if (respMsg.vdmCmdType == VDM_CMD_Type.ACK)
                            {
                                objtestCase.UpdateTestDesc("UUT respond with 'Responder ACK' message for the Tester initiated Discover ID", statusLevel: -1, appendWithPrevious: false);
                                objtestCase.UpdateTestResult(TestResult.Pass);
                            }
                            else
                            {
                                objtestCase.UpdateTestDesc(string.Format("UUT respond with {0} message for the Tester initiated Discover ID", respMsg.vdmCmdType.DeclaredName()), statusLevel: -1, appendWithPrevious: false);
                                objtestCase.UpdateTestResult(TestResult.Fail);
                            }
                        }
                        else
                        {
                            m_ObjPD2Helper.UpdateInComplete_Seq(objtestCase, objAMS_DstIdentity);
                            bResult = false;
                        }
                    }
                    else
                    {
                        objtestCase.UpdateTestResult(TestResult.Inconclusive);
                        objtestCase.UpdateTestDesc("Tester failed to initiate Discover ID", statusLevel: -1, appendWithPrevious: false);
                        bResult = false;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// Grades the device's reply to Get_Status for one test condition. ObjResponse records
        /// whether the reply type is acceptable, ObjAddCheck records the data block checks, and
        /// objActiveCableCheck records the Discover ID check when isActiveCable is set. The search
        /// starts from the AMS found at depth 2. A Status reply sets unsupped, which then runs
        /// Validate_SBD.
        /// </summary>
        public void PD3_Get_StatusValidation(CurrentIterationDetails objCurentIterationDetailint, PDTestResult ObjResponse, PDTestResult ObjAddCheck,
                                                PDTestResult objActiveCableCheck, PDTestResult ObjTestResult)
        {
            try
            {
                int iStAMS = objCurentIterationDetailint.iStAmsList;
                int iSpAMS = objCurentIterationDetailint.iSPAmsList;
                List<PDMessage> objPDMList = objCurentIterationDetailint.msgList;

                bool unsupped = false;
                if (isActiveCable)
                {
                    // Refreshes discoveIdResp before Validate_SBD may need it for the shutdown
                    // temperature.
                    Validate_DiscoverIDCheck_New(objActiveCableCheck, objCurentIterationDetailint, out discoveIdResp, ObjTestResult);
                }

                SOP_TYPE sop = SOP_TYPE.SOP;
                // SOP1 when the condition check fails, SOP otherwise; the same test picks the
                // reply rules below.
                if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                    sop = SOP_TYPE.SOP1;

                int find_atDepth = 2;
                int depth;
                int sequenceNum;

                // The start AMS is searched at depth 2, where the Discover ID search uses depth 1;
                // ObjResponse is passed in for any notes from the search.
                AtomicMessageSequence objAMS_SOPCount_Start = m_ObjPD2Helper.FindAMSForCheckID(ObjResponse, find_atDepth, objCurentIterationDetailint, out depth, out sequenceNum);

                if (objAMS_SOPCount_Start != null)
                {

                    GetDesiredAMS_Param objSearchparam = new GetDesiredAMS_Param(objAMS_SOPCount_Start.AmsIndex, iSpAMS, AMSName.GET_STATUS, sop);
                    AtomicMessageSequence objAmsGetStatus = m_ObjPD2Helper.GetDesiredAMS(objSearchparam);
                    if (objAmsGetStatus != null)
                    {
                        // A negative captured index for the request itself marks the sequence as
                        // broken, and both results become Inconclusive.
                        int iActualPDIndex = objAmsGetStatus.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        if (iActualPDIndex < 0)
                        {
                            ObjResponse.UpdateTestDesc("Unexpected error in the AMS sequence", statusLevel: -1, appendWithPrevious: false);
                            ObjResponse.UpdateTestResult(TestResult.Inconclusive);
                            ObjAddCheck.UpdateTestResult(TestResult.Inconclusive);
                        }
                        else
                        {
                            if (objAmsGetStatus.AMSCompletionStatus == AMSStatus.Pass)
                            {
                                PDMessage objtmpMsg_SrcStatus = null;
                                // A reply exists only when the expected sequence has a second
                                // element. Otherwise objtmpMsg_SrcStatus stays null and counts as
                                // ignored.
                                if (objAmsGetStatus.ExpAMS.AmsElement.Count > 1)
                                {
                                    iActualPDIndex = objAmsGetStatus.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                    objtmpMsg_SrcStatus = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iActualPDIndex];
                                }

                                // When the condition check fails, no reply and a Status reply both
                                // pass ObjResponse, and any other reply fails it. ObjAddCheck is
                                // NA unless a Status came back.
                                if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                                {
                                    if (objtmpMsg_SrcStatus == null)
                                    {
                                        ObjResponse.UpdateTestDesc(string.Format("DUT ignored the response for Get_Status at protocol index #{0}", iActualPDIndex), statusLevel: -1, appendWithPrevious: false);
                                        ObjResponse.UpdateTestResult(TestResult.Pass);
                                        ObjAddCheck.UpdateTestResult(TestResult.NA);
                                        ObjAddCheck.UpdateTestDesc(string.Format("DUT ignored the response for Get_Status at protocol index #{0}", iActualPDIndex), statusLevel: -1, appendWithPrevious: false);
                                    }
                                    else if (objtmpMsg_SrcStatus.msgType == MsgType.STATUS)
                                    {
                                        ObjResponse.UpdateTestDesc(string.Format("DUT sent Status message for the Get_Status at protocol index #{0}", objtmpMsg_SrcStatus.ActualGlobalIndex), statusLevel: -1, appendWithPrevious: false);
                                        ObjResponse.UpdateTestResult(TestResult.Pass);
                                        ObjResponse.MapPacketDetails(objtmpMsg_SrcStatus, ObjResponse);
                                        unsupped = true;
                                    }
                                    else
                                    {
                                        ObjResponse.UpdateTestDesc("DUT sent " + objtmpMsg_SrcStatus.msgType.DeclaredName() + " message for the Get_Status", statusLevel: -1, appendWithPrevious: false);
                                        ObjResponse.UpdateTestResult(TestResult.Fail);
                                        ObjResponse.MapPacketDetails(objtmpMsg_SrcStatus, ObjResponse);
                                        ObjAddCheck.UpdateTestResult(TestResult.NA);
                                        ObjAddCheck.UpdateTestDesc(string.Format("Check the DUT response to the Get_Status at protocol index #{0}", objtmpMsg_SrcStatus.ActualGlobalIndex), statusLevel: -1, appendWithPrevious: false);
                                    }
                                }
                                else
                                {
                                    // Otherwise, a Status or Not_Supported reply passes
                                    // ObjResponse, and Not_Supported makes ObjAddCheck NA. Any
                                    // other reply, or no reply, fails ObjResponse.
                                    if (objtmpMsg_SrcStatus != null)
                                    {
                                        if (objtmpMsg_SrcStatus.msgType == MsgType.NOT_SUPPORTED || objtmpMsg_SrcStatus.msgType == MsgType.STATUS)
                                        {
                                            if (objtmpMsg_SrcStatus.msgType == MsgType.STATUS)
                                            {
                                                unsupped = true;
                                            }
                                            else if (objtmpMsg_SrcStatus.msgType == MsgType.NOT_SUPPORTED)
                                            {
                                                ObjAddCheck.UpdateTestResult(TestResult.NA);
                                                ObjAddCheck.UpdateTestDesc("DUT sent " + objtmpMsg_SrcStatus.msgType.DeclaredName() + string.Format(" message for the Get_Status at protocol index {0}",
                                                                    objtmpMsg_SrcStatus.ActualGlobalIndex), statusLevel: -1, appendWithPrevious: false);
                                                ObjAddCheck.MapPacketDetails(objtmpMsg_SrcStatus, ObjAddCheck);
                                            }
                                            ObjResponse.UpdateTestDesc("DUT sent " + objtmpMsg_SrcStatus.msgType.DeclaredName() + string.Format(" message for the Get_Status at protocol index {0}",
                                                                    objtmpMsg_SrcStatus.ActualGlobalIndex), statusLevel: -1, appendWithPrevious: false);
                                            ObjResponse.UpdateTestResult(TestResult.Pass);

                                        }
                                        else
                                        {
                                            ObjResponse.UpdateTestDesc("DUT sent " + objtmpMsg_SrcStatus.msgType.DeclaredName() + string.Format(" message for the Get_Status at protocol index {0}",
                                                                    objtmpMsg_SrcStatus.ActualGlobalIndex), statusLevel: -1, appendWithPrevious: false);
                                            ObjResponse.UpdateTestResult(TestResult.Fail);
                                            ObjResponse.MapPacketDetails(objtmpMsg_SrcStatus, ObjResponse);
                                            ObjAddCheck.UpdateTestResult(TestResult.NA);
                                        }
                                    }
                                    else
                                    {
                                        ObjResponse.UpdateTestDesc("DUT ignored the response for Get_Status", statusLevel: -1, appendWithPrevious: false);
                                        ObjResponse.UpdateTestResult(TestResult.Fail);
                                        ObjAddCheck.UpdateTestResult(TestResult.NA);
                                        ObjAddCheck.UpdateTestDesc("DUT ignored the response for Get_Status", statusLevel: -1, appendWithPrevious: false);
                                    }
                                }
                                // Set only for a Status reply: ObjAddCheck is first set to Pass,
                                // and Validate_SBD then adds its field verdicts.
                                if (unsupped)
                                {
                                    ObjAddCheck.UpdateTestResult(TestResult.Pass);
                                    Validate_SBD(ObjAddCheck, objtmpMsg_SrcStatus, iStAMS, iSpAMS, objAmsGetStatus);
                                }
                            }
                            else
                            {
                                // An incomplete sequence is reported on ObjResponse, and that
                                // result is copied to ObjAddCheck.
                                m_ObjPD2Helper.UpdateInComplete_Seq(ObjResponse, objAmsGetStatus);
                                ObjAddCheck.UpdateTestResult(ObjResponse.TestResult);
                            }
                        }
                    }
                    else
                    {
                        // No Get_Status sequence in the range means the tester never sent the
                        // request, so both results are Inconclusive.
                        ObjResponse.UpdateTestDesc("Tester failed to initiate Get_Status", statusLevel: -1, appendWithPrevious: false);
                        ObjResponse.UpdateTestResult(TestResult.Inconclusive);
                        ObjAddCheck.UpdateTestResult(TestResult.Inconclusive);
                    }
                }
                else
                {
                    // No start AMS was found, so ObjAddCheck takes whatever result ObjResponse has
                    // at this point.
                    ObjAddCheck.UpdateTestResult(ObjResponse.TestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Same flow as the iteration overload, with three differences: it searches between stIndex
        /// and spIndex directly, it picks SOP1 from DUTType BIST_UFP_DEVICE instead of the test
        /// condition, and it writes Pass rather than NA to ObjAddCheck when no data block check
        /// applies.
        /// </summary>
        public void PD3_Get_StatusValidation(int stIndex, int spIndex, PDTestResult ObjResponse, PDTestResult ObjAddCheck,
                                               PDTestResult objActiveCableCheck, int i)
        {
            try
            {
                bool unsupped = false;
                if (isActiveCable)
                {
                    // Uses the index-range Discover ID check, which also refreshes discoveIdResp
                    // before Validate_SBD runs.
                    Validate_DiscoverIDCheck(objActiveCableCheck, stIndex, spIndex, out discoveIdResp);
                }

                SOP_TYPE sop = SOP_TYPE.SOP;
                if (ModuleHelper.DUTType == USBPDDeviceType.BIST_UFP_DEVICE)
                    sop = SOP_TYPE.SOP1;

                GetDesiredAMS_Param objSearchparam = new GetDesiredAMS_Param(stIndex, spIndex, AMSName.GET_STATUS, sop);
                AtomicMessageSequence objAmsGetStatus = m_ObjPD2Helper.GetDesiredAMS(objSearchparam);
                if (objAmsGetStatus != null)
                {
                    int iActualPDIndex = objAmsGetStatus.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    // A negative index for the request element means the sequence is broken, so
                    // both results are Inconclusive.
                    if (iActualPDIndex < 0)
                    {
                        ObjResponse.UpdateTestDesc("Unexpected error in the AMS sequence", statusLevel: -1, appendWithPrevious: false);
                        ObjResponse.UpdateTestResult(TestResult.Inconclusive);
                        ObjAddCheck.UpdateTestResult(TestResult.Inconclusive);
                    }
                    else
                    {
                        if (objAmsGetStatus.AMSCompletionStatus == AMSStatus.Pass)
                        {
                            PDMessage objtmpMsg_SrcStatus = null;
                            if (objAmsGetStatus.ExpAMS.AmsElement.Count > 1)
                            {
                                iActualPDIndex = objAmsGetStatus.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                objtmpMsg_SrcStatus = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iActualPDIndex];
                            }

                            // BIST_UFP_DEVICE: no reply or a Status reply passes ObjResponse, and
                            // any other reply fails it with the packet attached.
                            if (ModuleHelper.DUTType == USBPDDeviceType.BIST_UFP_DEVICE)
                            {
                                if (objtmpMsg_SrcStatus == null)
                                {
                                    ObjResponse.UpdateTestDesc(string.Format("DUT ignored the response for Get_Status at protocol index #{0}", iActualPDIndex), statusLevel: -1, appendWithPrevious: false);
                                    ObjResponse.UpdateTestResult(TestResult.Pass);
                                    ObjAddCheck.UpdateTestResult(TestResult.Pass);
                                    ObjAddCheck.UpdateTestDesc(string.Format("DUT ignored the response for Get_Status at protocol index #{0}", iActualPDIndex), statusLevel: -1, appendWithPrevious: false);
                                }
                                else if (objtmpMsg_SrcStatus.msgType == MsgType.STATUS)
                                {
                                    ObjResponse.UpdateTestDesc(string.Format("DUT sent Status message for the Get_Status at protocol index #{0}", objtmpMsg_SrcStatus.ActualGlobalIndex), statusLevel: -1, appendWithPrevious: false);
                                    ObjResponse.UpdateTestResult(TestResult.Pass);
                                    ObjResponse.MapPacketDetails(objtmpMsg_SrcStatus, ObjResponse);
                                    unsupped = true;
                                }
                                else
                                {
                                    ObjResponse.UpdateTestDesc("DUT sent " + objtmpMsg_SrcStatus.msgType.DeclaredName() + " message for the Get_Status", statusLevel: -1, appendWithPrevious: false);
                                    ObjResponse.UpdateTestResult(TestResult.Fail);
                                    ObjResponse.MapPacketDetails(objtmpMsg_SrcStatus, ObjResponse);
                                    ObjAddCheck.UpdateTestResult(TestResult.Pass);
                                    ObjAddCheck.UpdateTestDesc(string.Format("Check the DUT response to the Get_Status at protocol index #{0}", objtmpMsg_SrcStatus.ActualGlobalIndex), statusLevel: -1, appendWithPrevious: false);
                                }
                            }
                            else
                            {
                                // Other devices: Status or Not_Supported passes ObjResponse, any
                                // other reply fails it, and no reply fails it with ObjAddCheck set
                                // to Pass.
                                if (objtmpMsg_SrcStatus != null)
                                {
                                    if (objtmpMsg_SrcStatus.msgType == MsgType.NOT_SUPPORTED || objtmpMsg_SrcStatus.msgType == MsgType.STATUS)
                                    {
                                        if (objtmpMsg_SrcStatus.msgType == MsgType.STATUS)
                                        {
                                            unsupped = true;
                                        }
                                        else if (objtmpMsg_SrcStatus.msgType == MsgType.NOT_SUPPORTED)
                                        {
                                            ObjAddCheck.UpdateTestResult(TestResult.Pass);
                                            ObjAddCheck.UpdateTestDesc("DUT sent " + objtmpMsg_SrcStatus.msgType.DeclaredName() + " message for the Get_Status", statusLevel: -1, appendWithPrevious: false);
                                            ObjAddCheck.MapPacketDetails(objtmpMsg_SrcStatus, ObjAddCheck);
                                        }
                                        ObjResponse.UpdateTestDesc("DUT sent " + objtmpMsg_SrcStatus.msgType.DeclaredName() + " message for the Get_Status", statusLevel: -1, appendWithPrevious: false);
                                        ObjResponse.UpdateTestResult(TestResult.Pass);
                                    }
                                    else
                                    {
                                        ObjResponse.UpdateTestDesc("DUT sent " + objtmpMsg_SrcStatus.msgType.DeclaredName() + " message for the Get_Status", statusLevel: -1, appendWithPrevious: false);
                                        ObjResponse.UpdateTestResult(TestResult.Fail);
                                        ObjResponse.MapPacketDetails(objtmpMsg_SrcStatus, ObjResponse);
                                    }
                                }
                                else
                                {
                                    ObjResponse.UpdateTestDesc("DUT ignored the response for Get_Status", statusLevel: -1, appendWithPrevious: false);
                                    ObjResponse.UpdateTestResult(TestResult.Fail);
                                    ObjAddCheck.UpdateTestResult(TestResult.Pass);
                                    ObjAddCheck.UpdateTestDesc("DUT ignored the response for Get_Status", statusLevel: -1, appendWithPrevious: false);
                                }

                            }
                            // For a Status reply, ObjAddCheck starts at Pass and Validate_SBD then
                            // adds its field verdicts, using the same index range.
                            if (unsupped)
                            {
                                ObjAddCheck.UpdateTestResult(TestResult.Pass);
                                Validate_SBD(ObjAddCheck, objtmpMsg_SrcStatus, stIndex, spIndex, objAmsGetStatus);
                            }
                        }
                        else
                        {
                            // An incomplete sequence is reported on ObjResponse, and ObjAddCheck
                            // copies that result.
                            m_ObjPD2Helper.UpdateInComplete_Seq(ObjResponse, objAmsGetStatus);
                            ObjAddCheck.UpdateTestResult(ObjResponse.TestResult);
                        }
                    }
                }
                else
                {
                    ObjResponse.UpdateTestDesc("Tester failed to initiate Get_Status", statusLevel: -1, appendWithPrevious: false);
                    ObjResponse.UpdateTestResult(TestResult.Inconclusive);
                    ObjAddCheck.UpdateTestResult(TestResult.Inconclusive);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Builds a single result named PD3 Mode. If Check_PC_CP_Assertion returns true, that
        /// result is returned at once. Otherwise the per-condition checks run only in firmware
        /// mode.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult objtestResult = new PDTestResult("PD3 Mode", "");
            try
            {
                // The base validation runs first, and its return value is not used here.
                base.Validate();
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(objtestResult))
                {
                    return objtestResult;
                }
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(objtestResult);
                   
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged, and the result built so far is still returned.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return objtestResult;
        }

        ////new function for FW
        void ValidationChanges_FirmwareConfig(PDTestResult testResult)
        {
            try
            {
                // Walks each PD mode entry. For a PD3P0 entry it runs the Get_Status check on that
                // entry's AMS and packet ranges and adds a child result named after the test
                // condition. Any other revision marks the whole result Inconclusive.
                PDTestResult ObjTestResult1 = new PDTestResult("Get_Status Response: Chunked mode", "");
                PDTestResult ObjTestResult2 = new PDTestResult("Get_Status Response: UnChunked mode", "");

                PDTestResult ObjResponse = new PDTestResult("", ""),
                    ObjAddCheck = new PDTestResult("", "");

                PDTestResult ObjCheckVDMID = null;
                PDTestResult ObjCheckStatus = null;
                PDTestResult ObjCheckingfirst = null;
                PDTestResult tempCR = new PDTestResult("", "");
                List<AtomicMessageSequence> lstPD3AMSPortA = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<KeyValuePair<int, PDModeDetails>> m_lstContractDictionary = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                int iStAMS = 0, iSpAMS = 0;
                PD_Spec_Revision revtesting = PD_Spec_Revision.NONE;
                List<PDMessage> totalmsgData = new List<PDMessage>();

                // One pass per entry in the PD mode dictionary; k is also the index used to look
                // up that entry's AMS and packet ranges.
                for (int k = 0; k < m_lstContractDictionary.Count; k++)
                {
                    tempCR = new PDTestResult("", "");
                    tempCR.TestName = m_lstContractDictionary[k].Value.TestConditionName;
                    // Must be set before PD3_Get_StatusValidation, which reads it through
                    // ExecuteOnTestCondition.
                    currentTestCondition = m_lstContractDictionary[k].Value.TestCondition;

                    string strspec = "";

                    // Spec item #2 when the condition check fails and #3 when it passes, matching
                    // the two reply-rule branches in PD3_Get_StatusValidation.
                    if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                        strspec = "TEST.PD.PROT.ALL3.1#2";
                    else
                        strspec = "TEST.PD.PROT.ALL3.1#3";


                    // New result objects on each pass, so verdicts from one condition do not carry
                    // over to the next.
                    ObjCheckVDMID = new PDTestResult("Check UUT respond with a Discover Identity ACK message", "TEST.PD.PROT.ALL3.1#1");
                    ObjCheckStatus = new PDTestResult("Get_Status message response check", strspec);
                    ObjCheckingfirst = new PDTestResult("Status message field check", "TEST.PD.PROT.ALL3.1#4");

                    iStAMS = -1;
                    revtesting = m_lstContractDictionary[k].Value.rev;

                    iSpAMS = -1;
                    // AMS start and stop for entry k; both are -1 before the call fills them.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(k, out iStAMS, out iSpAMS, lstPD3AMSPortA, false);

                    totalmsgData = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    int iStMsg = 0, iSpMsg = 0;
                    // Start and stop packet indices for entry k in the captured message list.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(k, out iStMsg, out iSpMsg, totalmsgData, false);

                    // Bundles the message list, the packet range, the AMS list and the AMS range
                    // so the validation and search helpers can read them together.
                    CurrentIterationDetails objCurentIterationDetailint = new CurrentIterationDetails(totalmsgData, iStMsg, iSpMsg, lstPD3AMSPortA, iStAMS, iSpAMS);
                    // Only PD3P0 entries are graded. The child results are added in this order:
                    // the Discover ID check (active cable only), the response check, then the
                    // field check.
                    if (revtesting == PD_Spec_Revision.PD3P0)
                    {
                        PD3_Get_StatusValidation(objCurentIterationDetailint, ObjCheckStatus, ObjCheckingfirst, ObjCheckVDMID, tempCR);
                        if (isActiveCable)
                            tempCR.AddTest(ObjCheckVDMID);
                        tempCR.AddTest(ObjCheckStatus);
                        tempCR.AddTest(ObjCheckingfirst);
                        testResult.AddTest(tempCR);
                    }
                    else
                    {
                        // Any non-PD3P0 entry marks the top-level result Inconclusive, with a
                        // message naming PD2P0.
                        testResult.UpdateTestResult(TestResult.Inconclusive);
                        testResult.UpdateTestDesc(string.Format("Testcase executed in {0} mode", PD_Spec_Revision.PD2P0.DeclaredName()), statusLevel: -1, appendWithPrevious: false);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        ////new function for FW
        public override bool ConstructAfterPDCMessageGroup()
        {
            // Returns true in every case; an exception from Get_Status is logged and does not
            // change the result.
            bool bResult = true;

            try
            {
                Get_Status();

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return bResult;

        }
        /// <summary>
        /// Appends the tester's post-contract messages to MessageGroup_AfterPDC: first an SOP1
        /// Discover ID request when isActiveCable is set, then Get_Status, on SOP1 for
        /// BIST_UFP_DEVICE or on the default SOP otherwise. Tester communication is turned off
        /// while the list changes and back on afterwards. Because the method appends, a rebuild
        /// needs a new group first, as Configure does before its second pass.
        /// </summary>
        void Get_Status()
        {
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            BeltaRex.FwMsgGrp usbCtrlMsgGrp = m_ObjConfHelp.MessageGroup_AfterPDC;
            if (isActiveCable)
            {
                BeltaRex.FwMsgCfg objfwmsg = new BeltaRex.FwMsgCfg(true, true, SOP_TYPE.SOP1);
                // The header word and the two numbers after it are passed as given, together with
                // the single payload word below.
                objfwmsg.UpdateHeader(0x104F, 1, 1);
                objfwmsg.UpdatePayload(new List<uint>() { 0xFF008001 }); //discover id request
                usbCtrlMsgGrp.msgList.Add(objfwmsg);
            }
            BeltaRex.FwMsgCfg objfwmsg1 = new BeltaRex.FwMsgCfg(true, true);
            // The default-SOP message object built above is replaced by an SOP1 one for
            // BIST_UFP_DEVICE, so the request reaches the cable side.
            if (ModuleHelper.DUTType == USBPDDeviceType.BIST_UFP_DEVICE)
                objfwmsg1 = new BeltaRex.FwMsgCfg(true, true, SOP_TYPE.SOP1);
            // Header arguments 2 and 0 here, against 1 and 1 for the Discover ID message above.
            objfwmsg1.UpdateHeader(MsgType.GET_STATUS, 2, 0);
            usbCtrlMsgGrp.msgList.Add(objfwmsg1);
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
        }
    }
}
