/*
 * Checks captured USB PD message traces and VIF data, and writes a pass, fail or warning result
 * plus a description into a PDTestResult for each check. One check looks for power-limited PPS
 * APDO entries in the VIF, another times two GoodCRC messages, another checks the SVID fields of a
 * VDO list, and another walks a Source_Capabilities, Request, Accept, PS_RDY sequence.
 * ValidateBatteryField chooses the fixed or hot-swappable battery count and passes the rule check
 * to UpdatedBatteryReferenceTestResult. The timing and sequence checks index into
 * objCurrentIterationDetail.msgList using message indices stored on PDMessage and AMS elements.
 * Each method catches and logs its own exceptions, so a result keeps whatever value was last
 * written before the throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SelvaDex;
using TestCaseHelper;
using AppFrameWork;
using NorveVo.AMS_validation;
using Newtonsoft.Json;

namespace USB_PDModule.USBPD_Rev2
{
    /// <summary>
    /// Holds all the validation logics updates to sperated TCExecution thread
    /// </summary>
    public partial class PDValidationHelper
    {
        /// <summary>
        /// This API validates PPS APDOs
        /// </summary>
        /// <param name="st1Alert">st1Alert</param>
        /// <param name="pd_Alert">pd_Alert</param>
        /// <param name="respMsg">respMsg</param>
        /// <param name="isSourcePPS">isSourcePPS</param>
        /// <returns></returns>
        public bool ValidateAlertRespAndVIFSnkPPSAPDO(PDTestResult st1Alert, PDMessage pd_Alert, PDMessage respMsg, bool isSourcePPS = false)
        {
            // Becomes true only in the branch that records Pass, so true here goes with a Pass
            // result and false goes with Fail or with a caught exception.
            bool isFail = false;

            // Maps each PDO number to its VIF entry; only the values are searched.
            Dictionary<int, VIFComplexType> vifSnkPDO = null;
            List<VIFComplexType> vifSrcPPS = null;
            string partnerName = "";
            try
            {
                // The source path reads the source PDO table with the _3_/PPS_Power_Limited_Pos
                // keys, and the sink path reads the sink table with the
                // _1_/Snk_PPS_Power_Limited_Pos keys.
                if (isSourcePPS)
                {
                    partnerName = $"{ControllerConfigEnum.Source_A_Emarker_C_Cable.DeclaredName()}";
                    vifSnkPDO = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetSourcePDO();
                    // Keeps only entries whose supply type is Programmable_Power_Supply and whose
                    // power-limited field is Limited; unlimited PPS entries do not count.
                    vifSrcPPS = vifSnkPDO.Values.ToList().FindAll(x => x.GetVifElement(USB_PD_Module_C2_Enums._3_Packet_Name) == PowerSupplyType.Programmable_Power_Supply && (x.GetVifElement(USB_PD_Module_C2_Enums.PPS_Power_Limited_Pos) == ProgrammablePowerSupplyType.Limited));
                }
                else
                {
                    partnerName = $"{ControllerConfigEnum.Sink_A.DeclaredName()}";
                    vifSnkPDO = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetSinkPDO();
                    vifSrcPPS = vifSnkPDO.Values.ToList().FindAll(x => x.GetVifElement(USB_PD_Module_C2_Enums._1_Packet_Name) == PowerSupplyType.Programmable_Power_Supply && (x.GetVifElement(USB_PD_Module_C2_Enums.Snk_PPS_Power_Limited_Pos) == ProgrammablePowerSupplyType.Limited));
                }
                // One or more matching VIF entries makes the check fail; an empty list makes it
                // pass.
                if (vifSrcPPS != null && vifSrcPPS.Count > 0)
                {
                    st1Alert.UpdateTestResult(TestResult.Fail);
                    st1Alert.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} responded with {respMsg.msgType.DeclaredName()} to {pd_Alert.msgType.DeclaredName()} message and has {partnerName} PPS APDO Data in VIF at protocol index {respMsg.ActualGlobalIndex}.");
                }
                else
                {
                    isFail = true;
                    st1Alert.UpdateTestResult(TestResult.Pass);
                    st1Alert.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} responded with {respMsg.msgType.DeclaredName()} to {pd_Alert.msgType.DeclaredName()} message and has no {partnerName} PPS APDO Data in VIF at protocol index {respMsg.ActualGlobalIndex}.");
                }
            }
            catch (Exception ex)
            {
                // After an exception the method returns false and the result object is left as it
                // was before the throw.
                LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name} : {ex}");
            }
            return isFail;
        }

        /// <summary>
        /// This API calculate Sender Response Timer
        /// </summary>
        /// <param name="objCurrentIterationDetail">objCurrentIterationDetail</param>
        /// <param name="respOfAlertPdMsg">respOfAlertPdMsg</param>
        /// <param name="alertGoodCRCPDMsg">alertGoodCRCPDMsg</param>
        /// <returns></returns>
        public double CalculatedSenderResponseTime(CurrentIterationDetails objCurrentIterationDetail, PDMessage respOfAlertPdMsg, PDMessage alertGoodCRCPDMsg)
        {
            try
            {
                bool isProtocolError;
                int rxGoodCrcEndIndx;
                // Looks up the GoodCRC that answers the response message, matched on that
                // message's type, global index and sender; the out values are not used later.
                PDMessage respAlertGoodCRC_PDMsg = PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetail.msgList, respOfAlertPdMsg.msgType, respOfAlertPdMsg.ActualGlobalIndex, respOfAlertPdMsg.IsTesterMsg, out rxGoodCrcEndIndx, out isProtocolError);
                // A time is computed only when that GoodCRC exists and came from the tester.
                if (respAlertGoodCRC_PDMsg != null && respAlertGoodCRC_PDMsg.IsTesterMsg)
                {
                    // Both times are taken from dStopTime, the end of each GoodCRC, even though
                    // the local names say start time.
                    double alertGoodCRC_StartTime = alertGoodCRCPDMsg.dStopTime;
                    double alertResp_GoodCRC_StartTime = respAlertGoodCRC_PDMsg.dStopTime;
                    // Math.Abs makes the order of the two messages irrelevant: stop times 0.0150
                    // and 0.0125 give the same 0.0025 as the reverse order, which is then scaled
                    // by PDSpecLimits.Thousand.
                    return Math.Abs(alertResp_GoodCRC_StartTime - alertGoodCRC_StartTime) * PDSpecLimits.Thousand;
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name} : {ex}");
            }
            // NaN means no tester GoodCRC was found or an exception occurred; callers need
            // double.IsNaN, because NaN compares false against any limit.
            return double.NaN;
        }
        /// <summary>
        /// This API validates BSDO battery field in Get_Battery_Status
        /// </summary>
        /// <param name="objTestResult">objTestResult</param>
        /// <param name="pdoSrcCapExtBatSubElement">pdoSrcCapExtBatSubElement</param>
        /// <param name="respOfGetBatStatusPDMsg">respOfGetBatStatusPDMsg</param>
        /// <param name="extendedResponseMsg">extendedResponseMsg</param>
        /// <param name="batteryReference">batteryReference</param>
        /// <param name="batteryIndex">batteryIndex</param>
        public void ValidateBatteryField(PDTestResult objTestResult, PDOElement pdoSrcCapExtBatSubElement, PDMessage respOfGetBatStatusPDMsg, PDMessage extendedResponseMsg, uint batteryReference, int batteryIndex = 0)
        {
            try
            {
                // A missing battery element is an immediate Fail, and its description points at
                // the extended response message rather than the battery status response.
                if (pdoSrcCapExtBatSubElement == null)
                {
                    objTestResult.UpdateTestResult(TestResult.Fail);
                    objTestResult.UpdateTestDesc($"[{TestResult.Fail.DeclaredName()}] Battery information not found in {extendedResponseMsg.msgType.DeclaredName()} message at protocol index {extendedResponseMsg.ActualGlobalIndex}.");
                    return;
                }

                // From Fixed Battery Desired
                PDOElement fixedBatSub_Element = pdoSrcCapExtBatSubElement.GetPDOSub_Element(PDOEnum.Battery_Information_Status_Fixed_Batteries);

                // From HotSwappable Desired
                PDOElement hotBatSub_Element = pdoSrcCapExtBatSubElement.GetPDOSub_Element(PDOEnum.Battery_Information_Status_Hot_Swappable_Batteries);

                // Validate battery index
                bool isFixedBattery = batteryIndex >= 0 && batteryIndex < 4; // Battery Ref 0-3
                // Indices 0–3 refer to fixed batteries and 4–7 to hot-swappable ones.
                bool isHotSwappableBattery = batteryIndex >= 4 && batteryIndex < 8; // Battery Ref 4-7

                // A negative index or an index of 8 or more returns without writing any result or
                // description.
                if (!isFixedBattery && !isHotSwappableBattery)
                {
                    return;
                }

                // Only the sub-element for the battery's own kind is checked, but the description
                // below reports both.
                PDOElement pdoBatElement = isFixedBattery ? fixedBatSub_Element : hotBatSub_Element;

                // The helper returns Fail when the chosen sub-element is null, and InProgress if
                // it throws.
                var respTestResult = UpdatedBatteryReferenceTestResult(pdoBatElement, batteryReference, batteryIndex, isFixedBattery);
                objTestResult.UpdateTestResult(respTestResult);

                // The result is written before this description is built, so if building the
                // description throws, the result stays and only a log entry is added.
                objTestResult.UpdateTestDesc($"[{respTestResult.DeclaredName()}] In BSDO: Invalid Battery Reference bit [{batteryIndex}] = {batteryReference}, " +
                    $"{extendedResponseMsg.msgType.DeclaredName()} ({PDOEnum.Fixed_Batteries.DeclaredName()}/{PDOEnum.Hot_Swappable_Batteries.DeclaredName()}) field = " +
                    $"{fixedBatSub_Element.PdoType.DeclaredName()}={fixedBatSub_Element.ParamValue} and " +
                    $"{hotBatSub_Element.PdoType.DeclaredName()}={hotBatSub_Element.ParamValue} " +
                    $"at protocol index {respOfGetBatStatusPDMsg.ActualGlobalIndex}.");
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// This API update respective battery reference test result
        /// </summary>
        /// <param name="pdoBatElement">pdoBatElement</param>
        /// <param name="batteryReference">batteryReference</param>
        /// <param name="batteryIndex">batteryIndex</param>
        /// <param name="isFixedBattery">isFixedBattery</param>
        /// <returns></returns>
        public TestResult UpdatedBatteryReferenceTestResult(PDOElement pdoBatElement, uint batteryReference, int batteryIndex, bool isFixedBattery = false)
        {
            // Stays InProgress only if an exception skips the final assignment.
            TestResult testResult = TestResult.InProgress;
            bool isPass = false;
            try
            {
                if (pdoBatElement == null)
                {
                    // A null count element is treated as Fail without looking at the reference
                    // value.
                    return TestResult.Fail;
                }
                // ParamValue is read as the number of batteries of this kind that are present.
                int numberOfBatteryPresent = (int)pdoBatElement.ParamValue;

                // For Fixed Battery  : Battery Ref 0-3
                // For Hot Swappable : Battery Ref 4-7
                int indexValue = isFixedBattery ? batteryIndex : batteryIndex - 4;

                // Number of batteries present = 4
                // Battery_Ref4 = battery_cap_mWh[0], Battery_Ref5 = battery_cap_mWh[1]
                if (numberOfBatteryPresent > 0)
                {
                    // Example: batteryIndex 5 on the hot-swappable path gives indexValue 1. With 2
                    // batteries present, 1 < 2, so the reference must be 0. batteryIndex 6 gives
                    // 2, which is not below 2, so the reference must be 1.
                    if (indexValue < numberOfBatteryPresent)
                    {
                        isPass = batteryReference == 0; // Return 0 battery is not readily available  according to PD spec
                    }
                    // Battery_Ref6–7
                    else
                    {
                        isPass = batteryReference == 1; // Battery not supported
                    }
                }
                else // Battery not supported
                {
                    // With zero batteries of this kind, every index must report 1.
                    isPass = batteryReference == 1;
                }
                // Pass or Fail comes only from the branch selected above.
                testResult = isPass ? TestResult.Pass : TestResult.Fail;
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return testResult;
        }
        /// <summary>
        /// This API validates VDO SVID bits data
        /// </summary>
        /// <param name="objTestResult">objTestResult</param>
        /// <param name="respMsg">respMsg</param>
        public void ValidateVdoSvIdBitData(PDTestResult objTestResult, PDMessage respMsg)
        {
            // Starts true, and true maps to Pass at the end; each condition below that matches
            // sets it false, which produces Fail.
            bool isFail = true;
            try
            {
                // Skips the first PDO and takes the element list of the last remaining one. With
                // only one PDO, LastOrDefault gives null and the loop is skipped. A null PdoList
                // throws and is logged.
                List<PDOElement> vdoBitData = respMsg.PdoList.Skip(1)?.LastOrDefault()?.ElementList;

                if (vdoBitData != null && vdoBitData.Count > 0)
                {
                    // Each element is compared with the one after it, so elements i and i+1 are
                    // checked as a pair.
                    for (int i = 0; i < vdoBitData.Count; i++)
                    {
                        var currentVDOParam = vdoBitData[i].ParamValue;
                        uint nextVDOParam = 0;
                        bool isCheckNextVDO = false;

                        // The last element has no following element, so it never triggers the pair
                        // checks.
                        if (i + 1 < vdoBitData.Count)
                        {
                            // B15…0 (SVID n+1)
                            nextVDOParam = vdoBitData[i + 1].ParamValue;
                            isCheckNextVDO = true;
                        }

                        //any non-zero value in B15..0 (SVID n+1)
                        if (nextVDOParam != 0 & isCheckNextVDO)
                        {
                            // Any non-zero following element causes failure, whatever the current
                            // element holds; each match calls UpdateTestDesc again.
                            isFail = false;
                            objTestResult.UpdateTestDesc($"B15…0 (SVID n+1) are set to {nextVDOParam}.");
                        }
                        // any non-zero value in B31..16 (SVID n)  
                        // in addition to any non-zero value in B15..0 (SVID n+1)
                        if (currentVDOParam != 0
                            && nextVDOParam != 0 & isCheckNextVDO)
                        {
                            // This condition is a narrower form of the one above. For example,
                            // [0x1234, 0x5678] matches both and gets both descriptions, while [0,
                            // 0x5678] matches only the first.
                            isFail = false;
                            objTestResult.UpdateTestDesc($"B31..16 SVID n = {currentVDOParam} and B15…0 (SVID n+1) = {nextVDOParam}.");
                        }
                    }
                    // With six or more elements, a zero last element also sets the flag to the
                    // failing value. Fewer than six elements skips this check.
                    if (vdoBitData.Count >= 6)
                    {

                        var lastVDO = vdoBitData.LastOrDefault();
                        if (lastVDO != null && lastVDO.ParamValue == 0)
                        {
                            isFail = false;
                            objTestResult.UpdateTestDesc($"B15…0 in VDO 6 is set to {vdoBitData.LastOrDefault()?.ParamValue}.");
                        }
                    }
                }
                // No matches, or an empty or null element list, leaves the flag true and gives
                // Pass.
                objTestResult.UpdateTestResult(isFail ? TestResult.Pass : TestResult.Fail);
            }
            catch (Exception ex)
            {
                // An exception before this line leaves the result object unchanged.
                LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name} : {ex}");
            }
        }

        /// <summary>
        /// This API updates test result, description and maps packet details for UUT PDC check during transition from source to sink
        /// </summary>
        /// <param name="retTestRes">retTestRes</param>
        /// <param name="objCurrentIterationDetail">objCurrentIterationDetail</param>
        /// <param name="currentAMS">currentAMS</param>
        public void Validate_UUT_PDC_Check(PDTestResult retTestRes, CurrentIterationDetails objCurrentIterationDetail, AtomicMessageSequence currentAMS)
        {
            try
            {
                // "established" and -1 are used for any AMS name other than the two handled below;
                // -1 means no start element has been chosen yet.
                string condition = "established";
                int index = -1;

                if (currentAMS == null)
                {
                    // A null AMS returns without writing any result.
                    return;
                }

                // For the PPS flow, the sequence is taken to start at AMS element 2.
                if (currentAMS.m_AMSName == AMSName.PPSPowerFlowRevision20)
                {
                    condition = "Re-established";
                    index = 2;
                }
                else if (currentAMS.m_AMSName == AMSName.NewPowerTransferRevision20)
                {
                    // For a new power transfer, the start is the first AMS element whose obtained
                    // message in msgList is Source_Capabilities.
                    condition = "Renegotiated";
                    // Use this parameter check to go ahead with PDC check after the source capability message is identified which can be used with reliability 
                    for (int i = 0; i < currentAMS.ExpAMS.AmsElement.Count; i++)
                    {
                        // The search uses ObtainedPDMsgIndex, while the sequence check below reads
                        // FirstObtainedPDMsgIndex for the same elements.
                        int prevIndex = currentAMS.ExpAMS.AmsElement[i].ObtainedPDMsgIndex;
                        var nextPDMsg = objCurrentIterationDetail.msgList[prevIndex];
                        if (nextPDMsg.msgType != MsgType.Source_Capabilities)
                        {
                            continue;
                        }
                        index = i;
                        break;
                    }
                }

                // If no start was found, the check switches to the completed SOP
                // SourceCapabilities AMS and begins at its element 0.
                if (index < 0)
                {
                    GetDesiredAMS_Param dsParamList = new GetDesiredAMS_Param(currentAMS.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.SourceCapabilities, SOP_TYPE.SOP);

                    // Get the whole Source Capability
                    currentAMS = GetDesiredAMS(dsParamList, false, 0, AMSStatus.Complete);
                    index = 0;
                }
                // The expected order is element index for Source_Capabilities, index+1 for
                // Request, index+2 for Accept and index+3 for PS_RDY. On the PPS path that means
                // elements 2, 3, 4 and 5.
                int rxProtocolStartIndx = currentAMS.ExpAMS.AmsElement[index].FirstObtainedPDMsgIndex;
                PDMessage first_UUT_SrcCap_PDMsg = objCurrentIterationDetail.msgList[rxProtocolStartIndx];

                /* Source - Check for Source Capability message from UUT
                 * - Check for PD Request message from Tester
                 * - Check for PD Accept message from UUT
                 * - Check for PS Ready message from UUT
                 */
                if (first_UUT_SrcCap_PDMsg != null && first_UUT_SrcCap_PDMsg.msgType == MsgType.Source_Capabilities)
                {
                    // Each intermediate Pass is overwritten by the next step's result, so only the
                    // last step reached decides the outcome.
                    retTestRes.UpdateTestResult(TestResult.Pass);
                    index++;

                    // An AMS with fewer elements than index+1 throws here, and the exception is
                    // logged with the Pass already written.
                    var first_UUT_Request_PDMsg = objCurrentIterationDetail.msgList[currentAMS.ExpAMS.AmsElement[index].FirstObtainedPDMsgIndex];
                    if (first_UUT_Request_PDMsg != null && first_UUT_Request_PDMsg.msgType == MsgType.Request)
                    {
                        retTestRes.UpdateTestResult(TestResult.Pass);
                        index++;

                        var first_UUT_Accept_PDMsg = objCurrentIterationDetail.msgList[currentAMS.ExpAMS.AmsElement[index].FirstObtainedPDMsgIndex];
                        if (first_UUT_Accept_PDMsg != null && first_UUT_Accept_PDMsg.msgType == MsgType.Accept)
                        {
                            retTestRes.UpdateTestResult(TestResult.Pass);
                            index++;

                            var first_UUT_PS_Rdy_PDMsg = objCurrentIterationDetail.msgList[currentAMS.ExpAMS.AmsElement[index].FirstObtainedPDMsgIndex];
                            if (first_UUT_PS_Rdy_PDMsg != null && first_UUT_PS_Rdy_PDMsg.msgType == MsgType.PS_RDY)
                            {
                                // Only a full match of all four messages produces the success
                                // description, and the PS_RDY packet is the one mapped.
                                retTestRes.UpdateTestResult(TestResult.Pass);
                                retTestRes.UpdateTestDesc($"PD contract is {condition} and the sequence has been followed as per CTS requirements.");
                                retTestRes.MapPacketDetails(first_UUT_PS_Rdy_PDMsg);
                            }
                            else
                            {
                                // Each failure description cites the global index of the last
                                // message that did match, not of the missing one.
                                retTestRes.UpdateTestResult(TestResult.Fail);
                                retTestRes.UpdateTestDesc($"UUT failed to send {MsgType.PS_RDY.DeclaredName()} mesaage at packet index {first_UUT_Accept_PDMsg.ActualGlobalIndex}");
                                retTestRes.MapPacketDetails(first_UUT_Accept_PDMsg);
                            }
                        }
                        else
                        {
                            retTestRes.UpdateTestResult(TestResult.Fail);
                            retTestRes.UpdateTestDesc($"UUT failed to send {MsgType.Accept.DeclaredName()} mesaage at packet index {first_UUT_Request_PDMsg.ActualGlobalIndex}");
                            retTestRes.MapPacketDetails(first_UUT_Request_PDMsg);
                        }
                    }
                    else
                    {
                        // A missing Request gives Warning rather than Fail, because that message
                        // is the tester's to send.
                        retTestRes.UpdateTestResult(TestResult.Warning);
                        retTestRes.UpdateTestDesc($"Tester failed to send {MsgType.Request.DeclaredName()} mesaage at packet index {first_UUT_SrcCap_PDMsg.ActualGlobalIndex}");
                        retTestRes.MapPacketDetails(first_UUT_SrcCap_PDMsg);
                    }
                }
                else
                {
                    // With no Source_Capabilities at the start element, the packet is mapped by
                    // the AMS global start index instead of by a message.
                    retTestRes.UpdateTestResult(TestResult.Fail);
                    retTestRes.UpdateTestDesc($"UUT failed to send {MsgType.Source_Capabilities.DeclaredName()} mesaage at packet index {currentAMS.GlobalStIndex}");
                    retTestRes.MapPacketDetails(currentAMS.GlobalStIndex);
                }
            }
            catch (Exception ex)
            {
                // Logged with the result object left at whichever step was last written.
                LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
