/*
 * Runs checks on decoded USB PD messages for a test harness. It checks whether a source's PDO
 * dictionary advertises an SPR AVS APDO and reads maximum voltages from the Source_Capabilities of
 * an explicit contract negotiation sequence, either the highest one or the one at a configured
 * position. It also checks whether a Vconn_Swap inside the test window is followed by an Accept,
 * checks the battery slot and battery count fields of a battery status response, and compares each
 * field of a Request's RDO with expected values. Each method wraps its work in try/catch and logs
 * any exception through LogExceptionIntoDebugLogger, so callers get the default return value
 * (false or 0.0) or an unchanged result instead of an exception. Verdicts and text reach the
 * caller through PDTestResult.UpdateTestResult and UpdateTestDesc.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SelvaDex;

using AppFrameWork;
using System.Reflection;
using NorveVo.AMS_validation;
using TestCaseHelper;
using static SelvaDex.UsbPDHelper;
using DPAuxDecoder;
using Flir.Atlas.Image.Palettes;

namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        /// <summary>
        ///   Check for SPR AVS PDO availability
        /// </summary>
        /// <param name="vifSrcPdos">Dictionary of the received PDO </param>
        /// <returns>bool</returns>
        public bool Is_SPR_AVS_PDO_Available(Dictionary<int, VIFComplexType> vifSrcPdos)
        {
            // Stays false unless some PDO is PROGRAMMABLE with the subtype SPR_AVS_APDO; it is
            // also the value returned when an exception is caught partway.
            bool bIsSPRAVSPDOAvailable = false;
            try
            {
                // The loop stops at the first match, so dictionary order does not change the
                // result; an empty dictionary returns false and logs the error below.
                foreach (KeyValuePair<int, VIFComplexType> kVal in vifSrcPdos)
                {
                    PowerSupplyType? powerSupplyType = kVal.Value.GetVifElement(USB_PD_Module_C2_Enums.DotNetBar_BrivatraData_VIF_PDO_Power_Supply_Type);
                    // A PDO with no supply-type element, or with a non-programmable type, is
                    // skipped before its programmable subtype is read.
                    if (powerSupplyType.HasValue && powerSupplyType == PowerSupplyType.PROGRAMMABLE)
                    {
                        ProgrammablePowerSupplyType programmablePowerSupplyType = kVal.Value.GetVifElement(USB_PD_Module_C2_Enums.DotNetBar_BrivatraData_VIF_PDO_Programmable_Power_Supply);
                        if (programmablePowerSupplyType == ProgrammablePowerSupplyType.SPR_AVS_APDO)
                        {
                            bIsSPRAVSPDOAvailable = true;
                            break;
                        }
                    }
                }
                // The error is logged only after a full scan finds no match; an exception thrown
                // inside the loop jumps past this log.
                if (!bIsSPRAVSPDOAvailable)
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{ProgrammablePowerSupplyType.SPR_AVS_APDO.DeclaredName()} is not supported by UUT", DebLogIdentifier.ConsoleAndFile);
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
            return bIsSPRAVSPDOAvailable;
        }




        /// <summary>
        /// Gets the maximum PDO of the Power negotiation AMS through validation
        /// </summary>
        /// <param name="powerNegAMS">Atomic messages of the power negotiation AMS</param>
        /// <param name="maxPDOTestRes">Instance of the test result to be updated</param>
        /// <param name="isTesterMsg">True if the tester is the initiator</param>
        /// <returns>double - On success non zero value, 0 on failure</returns>
        public double GetMaxPDOFromPowerNegAMS(AtomicMessageSequence powerNegAMS, PDTestResult maxPDOTestRes, bool isTesterMsg = false)
        {
            // 0.0 is the failure value: it is returned when the AMS is null or of another kind,
            // when Source_Capabilities is not found, when the PDO list is empty, or when no PDO
            // has a max-voltage element.
            double PDO = 0.0;
            try
            {
                // The initiator label is used only in the failure description written by the else
                // branch.
                string initiator = (isTesterMsg) ? OriginType.TESTER.DeclaredName() : OriginType.REFERENCE_UUT.DeclaredName();
                // A null AMS or one that is not EXPLICIT_CONTRACT_NEG takes the else branch, which
                // writes a description but does not set a verdict on maxPDOTestRes.
                if (powerNegAMS != null && powerNegAMS.m_AMSName == AMSName.EXPLICIT_CONTRACT_NEG)
                {
                    //Source_Capabailities
                    ValidateMsgSeq SourceCapAMSItem = new ValidateMsgSeq(MsgType.Source_Capabilities, isTesterMsg);
                    int iOffset = 0;
                    PDMessage refPDMessage;
                    // Looks for Source_Capabilities at offset 0 of the sequence, from the tester
                    // or the UUT as isTesterMsg selects, and hands back the matching message
                    // through refPDMessage.
                    bool isMsgValidationSuccess = IsAMSElementPresentCheck(powerNegAMS, iOffset, maxPDOTestRes, SourceCapAMSItem, out refPDMessage);
                    if (isMsgValidationSuccess && refPDMessage.PdoList != null && refPDMessage.PdoList.Count > 0)
                    {
                        // Each pass keeps the larger value, so the value returned is the highest
                        // maximum voltage across the PDOs. A PDO without a max-voltage element is
                        // skipped.
                        foreach (PDOData pdo in refPDMessage.PdoList)
                        {
                            // The return value of the lookup is ignored and only pdoEle decides.
                            // For example, max voltages of 5, 9 and 15 give 5, then 9, then 15 as
                            // the running result.
                            UsbPDHelper.TryGetHeaderMsgElement(pdo, PDOEnum.CMD_MAX_VOLTAGE, out PDOElement? pdoEle);
                            if (pdoEle != null)
                                PDO = Math.Max(PDO, pdoEle.DecValue);
                            else
                                continue;
                        }
                    }
                }
                else
                {
                    string brivatraUUT = string.Empty;
                    // brivatraUUT starts empty and is filled by reference so the description can
                    // carry a bracketed tester/UUT label.
                    GetTester_UUTTestRes(maxPDOTestRes, isTesterMsg, ref brivatraUUT);
                    maxPDOTestRes.UpdateTestDesc($"[{brivatraUUT}] {initiator} failed to initiate the {AMSName.EXPLICIT_CONTRACT_NEG.DeclaredName()} AMS");
                }
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
            return PDO;
        }

        /// <summary>
        /// Get the source capabilities voltage for the configured PDO. 
        /// For example, if PDO 3 is configured, it returns the voltage corresponding to PDO 3.
        /// </summary>
        /// <param name="powerNegAMS">Explicit contract negotiation AMS</param>
        /// <param name="maxPDOTestRes">Test result instance</param>
        /// <param name="objPosValue">Configured object position</param>
        /// <param name="isTesterMsg">True if the tester has sent the messages.</param>
        /// <returns></returns>
        public double GetSourceCapVoltageForConfiguredPDO(AtomicMessageSequence powerNegAMS, PDTestResult maxPDOTestRes, int objPosValue, bool isTesterMsg = false)
        {
            // As in GetMaxPDOFromPowerNegAMS, 0.0 is returned on every failure path, including
            // when the configured position is beyond the PDO list.
            double PDO = 0.0;
            try
            {
                string initiator = (isTesterMsg) ? OriginType.TESTER.DeclaredName() : OriginType.REFERENCE_UUT.DeclaredName();
                if (powerNegAMS != null && powerNegAMS.m_AMSName == AMSName.EXPLICIT_CONTRACT_NEG)
                {
                    //Source_Capabailities
                    ValidateMsgSeq SourceCapAMSItem = new ValidateMsgSeq(MsgType.Source_Capabilities, isTesterMsg);
                    int iOffset = 0;
                    PDMessage refPDMessage;
                    bool isMsgValidationSuccess = IsAMSElementPresentCheck(powerNegAMS, iOffset, maxPDOTestRes, SourceCapAMSItem, out refPDMessage);
                    // objPosValue is a 1-based object position, and Count >= objPosValue
                    // guarantees that index objPosValue - 1 exists for positive values. For
                    // example, position 3 with four PDOs reads PdoList[2], while position 5 with
                    // four PDOs skips the read, returns 0.0 and writes no description.
                    if (isMsgValidationSuccess && refPDMessage.PdoList != null && refPDMessage.PdoList.Count >= objPosValue)
                    {
                        // The lookup's return value is ignored; a PDO at that position with no
                        // max-voltage element yields 0.0.
                        UsbPDHelper.TryGetHeaderMsgElement(refPDMessage.PdoList[objPosValue - 1], PDOEnum.CMD_MAX_VOLTAGE, out PDOElement? pdoEle);
                        if (pdoEle != null)
                            PDO = pdoEle.DecValue;
                        else
                            PDO = 0.0;
                    }
                }
                else
                {
                    string brivatraUUT = string.Empty;
                    GetTester_UUTTestRes(maxPDOTestRes, isTesterMsg, ref brivatraUUT);
                    maxPDOTestRes.UpdateTestDesc($"[{brivatraUUT}] {initiator} failed to initiate the {AMSName.EXPLICIT_CONTRACT_NEG.DeclaredName()} AMS");
                }
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
            return PDO;
        }








        /// <summary>
        /// Validates Vconn swap accept message is present in packets to be validated of the test start msgs  
        /// </summary>
        /// <param name="revTestResult">Test result to be updated</param>
        /// <param name="objCurrentIterationDetail"><see cref="CurrentIterationDetails"/> instance with required data</param>
        /// <returns>bool</returns>
        public bool ValidateVconnSwapAccept(PDTestResult revTestResult, CurrentIterationDetails objCurrentIterationDetail)
        {
            // The flag becomes true only when the DUT is an NB_Controller and a Vconn_Swap inside
            // the window is followed by an Accept; any other device type returns false without
            // touching revTestResult.
            bool isReject = false;
            try
            {
                if (ModuleHelper.DUTType == USBPDDeviceType.NB_Controller)
                {
                    // The window is inclusive on both ends by ActualGlobalIndex, and the first
                    // qualifying message in list order is taken. For example, with iStMsgList 10
                    // and iSpMsgList 40, a Vconn_Swap at index 12 qualifies but one at 41 does
                    // not.
                    PDMessage? testStartMsg = objCurrentIterationDetail.msgList.Find(x => x.msgTypeSec == MsgTypeSec.Vconn_Swap &&
                      x.ActualGlobalIndex >= objCurrentIterationDetail.iStMsgList && x.ActualGlobalIndex <= objCurrentIterationDetail.iSpMsgList);
                    if (testStartMsg != null)
                    {
                        // The Accept must have a global index after the Vconn_Swap found
                        // above. The first such Accept in the list is used.
                        PDMessage? acceptMsg = objCurrentIterationDetail.msgList.Find(x => x.msgType == MsgType.Control_Msg_Reserved &&
                           x.msgTypeSec == MsgTypeSec.Accept && x.ActualGlobalIndex > testStartMsg.ActualGlobalIndex);
                        // The Accept search has no upper bound at iSpMsgList, so an Accept past
                        // the window end still counts.
                        if (acceptMsg != null)
                        {
                            // The verdict and description are written only on this path; if no
                            // Vconn_Swap or Accept is found, revTestResult is left as it was.
                            revTestResult.UpdateTestResult(TestResult.Passed);
                            revTestResult.UpdateTestDesc($"{OriginType.REFERENCE_UUT.DeclaredName()} responds with Reject or Not_Supported and the test ends here at protocol index #{acceptMsg.ActualGlobalIndex}");
                            isReject = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogExceptionIntoDebugLogger(e);
            }
            return isReject;

        }

        /// <summary>
        /// Finds the battery status element in respOfExtdPDMsg and checks that both the slot count
        /// and the battery count are zero. The verdict text quotes the type and global index of
        /// respOfGetBatStatusPDMsg, not those of respOfExtdPDMsg.
        /// </summary>
        public void ValidateBatteryDataObject(PDTestResult getBatStatusResult, PDMessage respOfExtdPDMsg, PDMessage respOfGetBatStatusPDMsg)
        {
            try
            {
                PDOData? extdPDData = null;

                // A message of type Ctrl_Get_Battery_Status is searched for
                // Battery_Status_DataObject; a message of any other type is searched for the
                // extended variant.
                PDOEnum extdPDEnum = respOfExtdPDMsg.msgType == MsgType.Ctrl_Get_Battery_Status ? PDOEnum.Battery_Status_DataObject :
                   PDOEnum.Battery_Status_DataObject_Ext;

                //Battery data object of the message
                for (int pdoLst = 0; pdoLst < respOfExtdPDMsg.PdoList.Count; pdoLst++)
                {
                    // The inner break only leaves the element loop, so this flag lets the outer
                    // loop stop too, and the first PDO holding the element wins.
                    bool isPDOFound = false;
                    for (int eleLst = 0; eleLst < respOfExtdPDMsg.PdoList[pdoLst].ElementList.Count; eleLst++)
                    {
                        if (respOfExtdPDMsg.PdoList[pdoLst].ElementList[eleLst].PdoType == extdPDEnum)
                        {
                            extdPDData = respOfExtdPDMsg.PdoList[pdoLst];
                            isPDOFound = true;
                            break;
                        }
                    }
                    if (isPDOFound)
                        break;
                }

                // If no PDO holds the element, including when PdoList is empty, the result is
                // Failed and the text points to the capture index.
                if (extdPDData != null)
                {
                    var extdPDElement = extdPDData.GetPDOElement(extdPDEnum);

                    var batterySlots = extdPDElement.GetPDOSub_Element(PDOEnum.Number_Of_Battery_Slots);
                    var batteries = extdPDElement.GetPDOSub_Element(PDOEnum.Number_Of_Batteries);

                    // Either field being non-zero fails the check. For example, 0 slots and 0
                    // batteries pass, but 0 slots and 1 battery fail.
                    if (batterySlots.ParamValue > 0 || batteries.ParamValue != 0)
                    {
                        getBatStatusResult.UpdateTestResult(TestResult.Failed);
                        getBatStatusResult.UpdateTestDesc($"[{TestResult.Failed.DeclaredName()}] {OriginType.REFERENCE_UUT.DeclaredName()} respond {respOfGetBatStatusPDMsg.msgType.DeclaredName()} to Get_Battery_Status message." +
                            $"The number of\n Batteries/Battery Slots field in the message has non-zero value.{UsbPDHelper.PacketDesc} index {respOfGetBatStatusPDMsg.ActualGlobalIndex}.");
                    }
                    else
                    {
                        getBatStatusResult.UpdateTestResult(TestResult.Passed);
                        getBatStatusResult.UpdateTestDesc($"[{TestResult.Passed.DeclaredName()}] {OriginType.REFERENCE_UUT.DeclaredName()} respond {respOfGetBatStatusPDMsg.msgType.DeclaredName()} to Get_Battery_Status message." +
                            $"The number of\n Batteries/Battery Slots field in the message has zero value.{UsbPDHelper.PacketDesc} index {respOfGetBatStatusPDMsg.ActualGlobalIndex}.");
                    }
                }
                else
                {
                    getBatStatusResult.UpdateTestResult(TestResult.Failed);
                    getBatStatusResult.UpdateTestDesc($"[{TestResult.Failed.DeclaredName()}] Check the protocol capture and confirm the failure at protocol index {respOfGetBatStatusPDMsg.ActualGlobalIndex}.");
                }
            }
            catch (Exception e)
            {
                // The current method's name is prefixed to the exception text through reflection;
                // no verdict is written on this path.
                LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod()!.Name}->{e}");
            }
        }

        /// <summary>
        /// Compares the first RDO of a Request message against the expected field values given by
        /// the optional parameters. Every mismatched or missing field is collected before one
        /// verdict is written, so all errors are reported together.
        /// </summary>
        public void ValidateFixed_VariableRDOData(PDTestResult objTestResult, PDMessage respPdMsg, bool isTesterMsg, PD_Spec_Revision rev,
            double object_Position = 1, double give_BackFlag = 0, double capability_Mismatch = 0, double communications_Capable = 0, double noUsb_Suspend = 1,
            double unchunkedExtendedMsg_Support = 0, double epr_ModeCap = 0, double operating_Current_A = 0.100, double maxOperating_Current_A = 0.100)
        {
            try
            {
                // A UUT message that fails a check is marked Failed, while a tester message that
                // fails is only marked Warning.
                TestResult testRes;
                OriginType brivatraUUT;
                if (!isTesterMsg)
                {
                    testRes = TestResult.Failed;
                    brivatraUUT = OriginType.REFERENCE_UUT;
                }
                else
                {
                    testRes = TestResult.Warning;
                    brivatraUUT = OriginType.TESTER;
                }


                // A null response is reported with the chosen verdict. A non-null message of any
                // type other than Request leaves objTestResult unchanged.
                if (respPdMsg == null)
                {
                    objTestResult.UpdateTestResult(testRes);
                    objTestResult.UpdateTestDesc($"[{testRes.DeclaredName()}] {brivatraUUT.DeclaredName()} didn't respond with {MsgType.Request.DeclaredName()} message.");
                    return;
                }

                //Validation rev test result
                if (respPdMsg.msgType == MsgType.Request)
                {
                    //Data Object Position
                    if (respPdMsg.PdoList == null || respPdMsg.PdoList.Count == 0)
                    {
                        objTestResult.UpdateTestResult(testRes);
                        objTestResult.UpdateTestDesc($"[{testRes.DeclaredName()}] {brivatraUUT.DeclaredName()} responded with {MsgType.Request.DeclaredName()} message, but no PDO data was present.");
                        return;
                    }
                    // Only the first PDO is read. Any element that GetPDOElement does not return
                    // is treated as a mismatch and shown as "Missed".
                    PDOElement? dataObjectPosition = respPdMsg.PdoList[0].GetPDOElement(PDOEnum.Object_Position);
                    PDOElement? giveBackFlag = respPdMsg.PdoList[0].GetPDOElement(PDOEnum.GiveBack_Flag);
                    PDOElement? capabilityMismatch = respPdMsg.PdoList[0].GetPDOElement(PDOEnum.Capability_Mismatch);
                    PDOElement? communicationsCapable = respPdMsg.PdoList[0].GetPDOElement(PDOEnum.USB_Communications_Capable);
                    PDOElement? noUsbSuspend = respPdMsg.PdoList[0].GetPDOElement(PDOEnum.No_USB_Suspend);
                    PDOElement? unchunkedExtendedMsgSupport = respPdMsg.PdoList[0].GetPDOElement(PDOEnum.Unchunked_Extended_Messages_Supported);
                    PDOElement? eprModeCap = respPdMsg.PdoList[0].GetPDOElement(PDOEnum.EPR_Mode_Capable);

                    //Operating Current
                    PDOElement? operatingCurrent = respPdMsg.PdoList[0].GetPDOElement(PDOEnum.Operating_Current);
                    PDOElement? maxOperatingCurrent = respPdMsg.PdoList[0].GetPDOElement(PDOEnum.Maximum_Operating_Current);


                    //Data Object Position B30...B28
                    bool isValidationCorrect = true;
                    // Each failed field adds one line naming its bit range, the expected value and
                    // the value obtained.
                    List<string> correctFlds = new List<string>();
                    // Comparisons use exact equality on doubles. For example, an expected position
                    // of 1 with a decoded 3 adds a line ending in "Expected 1b, obtained 3b".
                    if (dataObjectPosition == null || dataObjectPosition.DecValue != object_Position)
                    {
                        isValidationCorrect = false;
                        correctFlds.Add($"B30...B28 ({PDOEnum.Object_Position.DeclaredName()})" + $": Expected {object_Position}b, " + $"obtained " + ((dataObjectPosition == null) ? "Missed" : dataObjectPosition.DecValue + "b"));
                    }
                    //Give_Back Flag
                    if (giveBackFlag == null || giveBackFlag.DecValue != give_BackFlag)
                    {
                        isValidationCorrect = false;
                        correctFlds.Add($"B27 ({PDOEnum.GiveBack_Flag.DeclaredName()})" + $": Expected {give_BackFlag}b, " + $"Obtained " + ((giveBackFlag == null) ? "Missed" : giveBackFlag.DecValue + "b"));
                    }

                    //Capability Mismatch
                    if (capabilityMismatch == null || capabilityMismatch.DecValue != capability_Mismatch)
                    {
                        isValidationCorrect = false;
                        correctFlds.Add($"B26 ({PDOEnum.Capability_Mismatch.DeclaredName()})" + $": Expected {capability_Mismatch}b, " + $"Obtained " + ((capabilityMismatch == null) ? "Missed" : capabilityMismatch.DecValue + "b"));
                    }

                    //B25 USB_Communications_Capable
                    if (communicationsCapable == null || communicationsCapable.DecValue != communications_Capable)
                    {
                        isValidationCorrect = false;
                        correctFlds.Add($"B25 ({PDOEnum.USB_Communications_Capable.DeclaredName()})" + $": Expected {communications_Capable}b, " + $"Obtained " + ((communicationsCapable == null) ? "Missed" : communicationsCapable.DecValue + "b"));
                    }

                    //B24 No_USB_Suspend  
                    if (noUsbSuspend == null || noUsbSuspend.DecValue != noUsb_Suspend)
                    {
                        isValidationCorrect = false;
                        correctFlds.Add($"B24 ({PDOEnum.No_USB_Suspend.DeclaredName()})" + $": Expected {noUsb_Suspend}b, " + $"Obtained " + ((noUsbSuspend == null) ? "Missed" : noUsbSuspend.DecValue + "b"));
                    }

                    //B23 Unchunked_Extended_Messages_Supported
                    if (rev == PD_Spec_Revision.Rev_3_0)
                    {
                        // B23 is checked only for Rev_3_0; for other revisions a wrong or missing
                        // value there is not reported.
                        if (unchunkedExtendedMsgSupport == null || unchunkedExtendedMsgSupport.DecValue != unchunkedExtendedMsg_Support)
                        {
                            isValidationCorrect = false;
                            correctFlds.Add($"B23 ({PDOEnum.Unchunked_Extended_Messages_Supported.DeclaredName()})" + $": Expected {unchunkedExtendedMsg_Support}b, " + $"Obtained " + ((unchunkedExtendedMsgSupport == null) ? "Missed" : unchunkedExtendedMsgSupport.DecValue + "b"));
                        }
                    }

                    //B22 EPR_Modec_Capable
                    if (eprModeCap == null || eprModeCap.DecValue != epr_ModeCap)
                    {
                        isValidationCorrect = false;
                        correctFlds.Add($"B22 ({PDOEnum.EPR_Mode_Capable.DeclaredName()})" + $": Expected {epr_ModeCap}b, " + $"Obtained " + ((eprModeCap == null) ? "Missed" : eprModeCap.DecValue + "b"));
                    }

                    //B19...B10 Operating_Current
                    if (operatingCurrent == null || operatingCurrent.DecValue != operating_Current_A)
                    {
                        // Currents are compared in amperes but shown after scaling by
                        // PDSpecLimits.Thousand, with an "mA" suffix added in the text.
                        isValidationCorrect = false;
                        correctFlds.Add($"B19...B10 ({PDOEnum.Operating_Current.DeclaredName()})" +
                            $": Expected ({operating_Current_A * PDSpecLimits.Thousand}mA), " + $"Obtained " +
                            ((operatingCurrent == null) ? "Missed" : (operatingCurrent.DecValue * PDSpecLimits.Thousand) + "mA"));
                    }


                    //B9...B0 Maximum_Operating_Current_A
                    if (maxOperatingCurrent == null || maxOperatingCurrent.DecValue != maxOperating_Current_A)
                    {
                        isValidationCorrect = false;
                        correctFlds.Add($"B9...B0 ({PDOEnum.Maximum_Operating_Current.DeclaredName()})" +
                            $": Expected ({maxOperating_Current_A * PDSpecLimits.Thousand}mA), " + $"Obtained " +
                            ((maxOperatingCurrent == null) ? "Missed" : (maxOperatingCurrent.DecValue * PDSpecLimits.Thousand) + "mA"));
                    }

                    if (isValidationCorrect)
                    {
                        objTestResult.UpdateTestResult(TestResult.Passed);
                        objTestResult.UpdateTestDesc("RDO validation successful.");
                    }
                    else
                    {
                        // The failure text puts a header line first and then each collected field
                        // error on its own line, joined with Environment.NewLine.
                        objTestResult.UpdateTestResult(testRes);
                        string strCorFields = $"RDO validation failed. Errors: " + Environment.NewLine + String.Join(Environment.NewLine, correctFlds);

                        objTestResult.UpdateTestDesc($"{strCorFields}");
                    }
                }
            }
            catch (Exception e)
            {
                // After an exception, objTestResult keeps whatever was written to it before the
                // throw.
                LogExceptionIntoDebugLogger(e);
            }
        }
    }
}
