/*
 * Keeps one lazily created set of shared tester objects in static fields and offers static helpers
 * that use them: the engine, the first- and second-generation controllers, the script controller,
 * the firmware update manager and the property bag. The static methods read those fields directly,
 * so GetControllerHelper must be read once before any helper that uses C2Engine or
 * C2PythonController. GetDUTCapabilities reads one port's capabilities under a temporary host
 * state and reformats the hex fields of the result. Three builders turn lists of configured field
 * models into source capability, sink capability and request messages, scaling numeric fields in
 * place. UpdatePayloadobj encodes one 32-bit data object into a byte list.
 */
using AppFrameWork;
using IxneRio;
using NorveVo;
using BeltaRex;
using BeltaRex.C2Gen2;
using SelvaDex;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using USB_PDModule;

namespace C2BrowserApp.Helpers
{
    /// <summary>
    /// Singleton holder; the private constructor fills the static fields, and they stay null until
    /// the first read of GetControllerHelper.
    /// </summary>
    public class ControllerHelper
    {
        /// <summary>
        /// First-generation controller taken from the engine's tester communication object; it is
        /// also handed to C2PythonController.
        /// </summary>
        public static PD_Controller C2Controller;
        /// <summary>
        /// Second-generation counterpart of C2Controller, taken from the same engine object.
        /// </summary>
        public static PD_Controller_C2Gen2 C2Gen2Controller;
        public static BrivatraC2Controller C2PythonController;
        /// <summary>
        /// Engine behind the capability reads and the CC-line streamers; GetDUTCapabilities and
        /// ResetCCLine_LSADC_Data dereference it.
        /// </summary>
        public static USB_PD_Engine C2Engine;
        public static FirmwareUpdateManager FirmwareUpdateManager;

        public static PropertyBag PropertyBag;
        /// <summary>
        /// The single instance, created on first use by GetControllerHelper.
        /// </summary>
        private static ControllerHelper _mModuleHelper;
        public static bool isTraceLoad = false;

        /// <summary>
        /// The order matters: the engine is created first, because both controllers are read from
        /// its tester communication object, and the script controller is linked to both only after
        /// they exist.
        /// </summary>
        private ControllerHelper()
        {
            C2Engine = new USB_PD_Engine();
            C2Controller = C2Engine.objtesterComm.objTester;
            C2Gen2Controller = C2Engine.objtesterComm.objTesterGen2;

            FirmwareUpdateManager = new FirmwareUpdateManager();
            PropertyBag = FWAppObj.FWHost.PropertyBag;

            C2PythonController = new BrivatraC2Controller(false);

            // Without this call the script controller has no link to the first- or
            // second-generation controller.
            C2PythonController.UpdateController(C2Controller, C2Gen2Controller);
        }

        /// <summary>
        /// Lazy accessor; reading it is what initialises every static field of this class.
        /// </summary>
        public static ControllerHelper GetControllerHelper
        {
            get
            {
                // Later reads return the same instance, so the constructor and its engine creation
                // run only once.
                if (_mModuleHelper == null)
                {
                    _mModuleHelper = new ControllerHelper();
                }

                return _mModuleHelper;
            }
        }

        /// <summary>
        /// Builds a VIFElement from a raw field. It keeps the spec and decoded strings as
        /// descriptions and also stores converted forms from the Port1 VIF helper, whichever port
        /// the field came from.
        /// </summary>
        private static VIFElement GetVifElemenFromVIFField(VIFElementType objField, PDVendorInfoFields tempField)
        {
            VIFElement objVifElement = new VIFElement();

            objVifElement.VIFEnum = tempField;
            objVifElement.VIFSpecValueDesc = objField.SpecValue;
            objVifElement.VIFDecodeValueDesc = objField.DecodedValue;

            objVifElement.VIFSpecValue = ModuleHelper.VIFInfo_VIF_Port1.GetSpecValue_HextoDec(objField.SpecValue);
            objVifElement.VIFDecodeValue = ModuleHelper.VIFInfo_VIF_Port1.GetDecodeValue_RemovingBraces(objField.DecodedValue);

            return objVifElement;
        }

        /// <summary>
        /// Reads the device capabilities of one port and returns that port's shared model after hex
        /// reformatting. The host state is switched to CABLE_READ for the read and restored on both
        /// success and failure. On an exception the return value is a fresh empty model if the
        /// failure came before the port model was selected, or the partly filled port model if it
        /// came after.
        /// </summary>
        public static VIFInfoModelNew GetDUTCapabilities(PortNumber PortNumber)
        {
            VIFInfoModelNew getCapsData = new VIFInfoModelNew();

            // The state on entry is saved here so both exit paths can put it back.
            HostState _hostState = FWAppObj.FWHost.HostState;

            try
            {
                // Writes an empty status line to the debug logger before the read begins.
                FWAppObj.FWHost.WriteToDebugLogger_TestStatus(TimeStampDebugMode.None, "");
                FWAppObj.FWHost.HostState = HostState.CABLE_READ;

                // Port details are refreshed before the model reset and the read, so the engine
                // works with the current port setup.
                C2Engine.TestCfg.Update_PortDetails();



                // Only PortA and PortB have their model reset; any other value reaches the read
                // without a reset.
                if (PortNumber == PortNumber.PortA)
                {
                    ModuleHelper.GetDeviceCaps_P1.ResetVIFInfoModelNew();
                }
                else if (PortNumber == PortNumber.PortB)
                {
                    ModuleHelper.GetDeviceCaps_P2.ResetVIFInfoModelNew();
                }

                // The engine call runs on a thread-pool task, and Wait blocks this caller until it
                // finishes; a fault inside the task comes back as an AggregateException, which the
                // catch below logs.
                Task.Run(() => C2Engine.Get_DUT_Capabilities((int)PortNumber)).Wait();

                // Any port other than PortA selects the P2 model.
                getCapsData = (PortNumber == PortNumber.PortA) ? ModuleHelper.GetDeviceCaps_P1 : ModuleHelper.GetDeviceCaps_P2;

                // The hex rewrite is applied to the model of the port that was read.
                UpdateHexValues(getCapsData);

                // Restores the state saved on entry after a successful read.
                FWAppObj.FWHost.HostState = _hostState;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"C2WebApp -> Helpers -> ControllerHelper -> GetDUTCapabilities {ex}", DebLogIdentifier.LogFile);
                // Restores the saved state here too, so a failed read does not leave the host in
                // CABLE_READ.
                FWAppObj.FWHost.HostState = _hostState;
            }

            return getCapsData;
        }

        /// <summary>
        /// Reworks the Index values of packets from lastPacketIndex to the end of the list. Each
        /// positive index is lowered by one, then the values are sorted ascending across those
        /// positions. Only the Index fields move between packets; the packets keep their places.
        /// For example, indexes 3, 0, 2 from position 0 become 2, 0, 1 and then 0, 1, 2. A negative
        /// start or a null list throws, and the catch logs it.
        /// </summary>
        public static void GetSignalPlot(int lastPacketIndex, List<Models.CClinePacket> CClinePackets)
        {
            try
            {
                for (int i = lastPacketIndex; i < CClinePackets.Count; i++)
                {
                    // An index of 0 stays 0, so two packets can end up sharing index 0 after this
                    // pass.
                    if (CClinePackets[i].Index > 0)
                    {
                        CClinePackets[i].Index = CClinePackets[i].Index - 1;
                    }
                }

                // Bubble sort over the tail: after each outer pass the largest remaining Index
                // sits at the end of the unsorted part. If lastPacketIndex is at or beyond Count,
                // neither loop runs.
                for (int i = lastPacketIndex; i < CClinePackets.Count; i++)
                {
                    // The bound shrinks by one for each finished outer pass, because the last (i -
                    // lastPacketIndex) positions already hold their final values.
                    for (int j = lastPacketIndex; j < CClinePackets.Count - (i - lastPacketIndex) - 1; j++)
                    {
                        if (CClinePackets[j].Index > CClinePackets[j + 1].Index)
                        {
                            // Swaps only the integer indexes, not the packet objects.
                            int temp;
                            temp = CClinePackets[j].Index;
                            CClinePackets[j].Index = CClinePackets[j + 1].Index;
                            CClinePackets[j + 1].Index = temp;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"GetSignalPlot-> {ex}", DebLogIdentifier.LogFile);
            }
        }

        /// <summary>
        /// For every metadata entry whose Units is "hex", finds each static port element in every
        /// component whose enum declared name equals the entry's VifFieldEnum. It then replaces
        /// that element's DecodedValue with a hex rendering of its SpecValue. The cost is metadata
        /// entries times components times elements.
        /// </summary>
        private static void UpdateHexValues(VIFInfoModelNew getCapsData)
        {
            for (int idx = 0; idx < UsbPDHelper.metaDataEle.Count; idx++)
            {
                // The match is exact and case-sensitive, so "Hex" or "HEX" are skipped.
                if (UsbPDHelper.metaDataEle[idx].Units == "hex")
                {
                    for (int i = 0;   i < getCapsData.VifComponents.Count; i++)
                    {
                        for (int j = 0; j < getCapsData.VifComponents[i].StaticPortElements.Count; j++)
                        {
                            if (getCapsData.VifComponents[i].StaticPortElements[j].Enum.DeclaredName() == UsbPDHelper.metaDataEle[idx].VifFieldEnum)
                            {
                                uint _tempValue;
                                // SpecValue is parsed as a decimal unsigned integer; empty,
                                // negative, "0x"-prefixed or too-large text fails, and the result
                                // is silently 0.
                                uint.TryParse(getCapsData.VifComponents[i].StaticPortElements[j].SpecValue, out _tempValue);

                                // The value is formatted through UsbPDHelper.GetHexString with 4
                                // as its second argument.
                                getCapsData.VifComponents[i].StaticPortElements[j].DecodedValue = UsbPDHelper.GetHexString(_tempValue, 4);
                                // Removes every lowercase 'x' from the formatted text; an
                                // uppercase 'X' is kept.
                                getCapsData.VifComponents[i].StaticPortElements[j].DecodedValue = getCapsData.VifComponents[i].StaticPortElements[j].DecodedValue.Replace("x", "");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the captured CC-line message details and raw data for both ports, then the
        /// real-time data manager, then the sniffer plot controller. It runs under one try, so an
        /// exception at any step skips every later reset and is only logged.
        /// </summary>
        public static void ResetCCLine_LSADC_Data()
        {
            try
            {
                C2Engine.objtesterComm.m_StrmSrv.ObjCClinestreamer_PortA.ResetMessageDetails();
                C2Engine.objtesterComm.m_StrmSrv.ObjCClinestreamer_PortA.ResetRawData();

                C2Engine.objtesterComm.m_StrmSrv.ObjCClinestreamer_PortB.ResetMessageDetails();
                C2Engine.objtesterComm.m_StrmSrv.ObjCClinestreamer_PortB.ResetRawData();

                // Runs after the per-port streamers are cleared, so the data manager is cleared
                // after both ports' captures.
                FWAppObj.FWHost.RTDataManager.ResetDataManager();

                ModuleHelper.GRLplot.ResetActiveController_Sniffer();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ResetCCLine_LSADC_Data-> " + ex, DebLogIdentifier.LogFile);
            }
        }

        /// <summary>
        /// Builds a source capability message from config elements, starting at index 1, so the
        /// element at index 0 never becomes a PDO. Each element's PDO_Type picks the encoding. The
        /// divisions write their results back into the field models, so the list holds the scaled
        /// values after the call, and a second call on the same list divides them again.
        /// </summary>
        public static SourceCapability getConfigSrcCapsObj(List<PDMsgConfigComplexModel> srcPdPayloadList)
        {
            SourceCapability sourceCapability = new SourceCapability(true);

            for (int i = 1; i < srcPdPayloadList.Count; i++)
            {
                PDMsgConfigComplexModel configElement = srcPdPayloadList[i];
                // A PDO_Type value outside the listed types falls to the final else branch.
                PowerSupplyType pdoElementType = (PowerSupplyType)configElement.GetConfigElement(PDOEnumNew.PDO_Type).Value;

                if (pdoElementType == PowerSupplyType.Fixed)
                {
                    PDMessageFieldModel VoltageValue = configElement.GetConfigElement(PDOEnumNew.Voltage);
                    PDMessageFieldModel CurrentValue = configElement.GetConfigElement(PDOEnumNew.MaximumCurrent);

                    //Source Fixed PDO
                    PDMessageFieldModel DualRoleDataObj = configElement.GetConfigElement(PDOEnumNew.DualRole_Data);
                    PDMessageFieldModel USBSuspendObj = configElement.GetConfigElement(PDOEnumNew.USB_Suspend);
                    PDMessageFieldModel UnchunkedExtMsgSupportedObj = configElement.GetConfigElement(PDOEnumNew.Unchunked_Extended_Messages_Supported);
                    PDMessageFieldModel ExternallyPoweredObj = configElement.GetConfigElement(PDOEnumNew.Externally_Powered);
                    PDMessageFieldModel HigherCapabilityObj = configElement.GetConfigElement(PDOEnumNew.USB_Communications_Capable);
                    PDMessageFieldModel DualRolePowerObj = configElement.GetConfigElement(PDOEnumNew.DualRole_Power);
                    PDMessageFieldModel EprCapableObj = configElement.GetConfigElement(PDOEnumNew.Epr_Capable);

                    PDMessageFieldModel peakCurrentValue = configElement.GetConfigElement(PDOEnumNew.Peak_Current);

                    // For example, a Voltage of 5000 becomes 100 and a MaximumCurrent of 300
                    // becomes 30 before they reach AddFixedSupply.
                    VoltageValue.Value = VoltageValue.Value / 50;
                    CurrentValue.Value = CurrentValue.Value / 10;

                    // Peak current always goes as the default, whatever Peak_Current holds.
                    sourceCapability.AddFixedSupply(VoltageValue.Value, CurrentValue.Value, DualRolePowerObj.Value != 0, USBSuspendObj.Value != 0, ExternallyPoweredObj.Value != 0, HigherCapabilityObj.Value != 0, DualRoleDataObj.Value != 0, UnchunkedExtMsgSupportedObj.Value != 0, default(PeakCurrentCapability), EprCapableObj.Value != 0);
                }
                else if (pdoElementType == PowerSupplyType.Variable)
                {
                    PDMessageFieldModel voltageMinvalueObj = configElement.GetConfigElement(PDOEnumNew.Min_Voltage);
                    PDMessageFieldModel voltageMaxValueObj = configElement.GetConfigElement(PDOEnumNew.Max_Voltage);
                    PDMessageFieldModel presentCurrentValueObj = configElement.GetConfigElement(PDOEnumNew.MaximumCurrent);

                    voltageMinvalueObj.Value = voltageMinvalueObj.Value / 50;
                    voltageMaxValueObj.Value = voltageMaxValueObj.Value / 50;
                    presentCurrentValueObj.Value = presentCurrentValueObj.Value / 10;
                    // Maximum voltage is passed before minimum, the reverse of the order in which
                    // they were read.
                    sourceCapability.AddVariableSupply(voltageMaxValueObj.Value, voltageMinvalueObj.Value, presentCurrentValueObj.Value);

                }
                else if (pdoElementType == PowerSupplyType.Battery)
                {
                    PDMessageFieldModel voltageMinvalueObj = configElement.GetConfigElement(PDOEnumNew.Min_Voltage);
                    PDMessageFieldModel voltageMaxValueObj = configElement.GetConfigElement(PDOEnumNew.Max_Voltage);
                    PDMessageFieldModel presentPowerValueObj = configElement.GetConfigElement(PDOEnumNew.MaximumPower);

                    voltageMinvalueObj.Value = voltageMinvalueObj.Value / 50;
                    voltageMaxValueObj.Value = voltageMaxValueObj.Value / 50;
                    // Power is scaled by 250, while voltages use 50 as in the fixed and variable
                    // branches.
                    presentPowerValueObj.Value = presentPowerValueObj.Value / 250;
                    sourceCapability.AddBatterySupply(voltageMaxValueObj.Value, voltageMinvalueObj.Value, presentPowerValueObj.Value);
                }
                else if (pdoElementType == PowerSupplyType.APDO)
                {
                    PDMessageFieldModel pPSType = configElement.GetConfigElement(PDOEnumNew.PPS_PowerLimited);
                    PDMessageFieldModel voltageMinvalueObj = configElement.GetConfigElement(PDOEnumNew.Min_Voltage);
                    PDMessageFieldModel voltageMaxValueObj = configElement.GetConfigElement(PDOEnumNew.Max_Voltage);
                    PDMessageFieldModel presentCurrentValueObj = configElement.GetConfigElement(PDOEnumNew.MaximumCurrent);

                    voltageMinvalueObj.Value = voltageMinvalueObj.Value / 100;
                    voltageMaxValueObj.Value = voltageMaxValueObj.Value / 100;
                    presentCurrentValueObj.Value = presentCurrentValueObj.Value / 50;
                    // Programmable supply: voltages are divided by 100 and current by 50, for
                    // example 2100 becomes 21 and 150 becomes 3, and the PPS_PowerLimited flag
                    // becomes a boolean.
                    sourceCapability.AddPpsApdo(voltageMaxValueObj.Value, voltageMinvalueObj.Value, presentCurrentValueObj.Value, pPSType.Value != 0);
                }
                else if (pdoElementType == PowerSupplyType.AVS)
                {
                    PDMessageFieldModel pPSType = configElement.GetConfigElement(PDOEnumNew.PPS_PowerLimited);
                    PDMessageFieldModel voltageMinvalueObj = configElement.GetConfigElement(PDOEnumNew.Min_Voltage);
                    PDMessageFieldModel voltageMaxValueObj = configElement.GetConfigElement(PDOEnumNew.Max_Voltage);
                    PDMessageFieldModel peakCurrentObj = configElement.GetConfigElement(PDOEnumNew.Peak_Current);
                    PDMessageFieldModel presentCurrentValueObj = configElement.GetConfigElement(PDOEnumNew.PDP);

                    voltageMinvalueObj.Value = voltageMinvalueObj.Value / 100;
                    voltageMaxValueObj.Value = voltageMaxValueObj.Value / 100;
                    // For AVS only the voltages are scaled; the peak current and PDP values go
                    // through unchanged, and the PPS_PowerLimited value read above is not used.
                    sourceCapability.AddEPRAVSApdo(voltageMaxValueObj.Value, voltageMinvalueObj.Value, peakCurrentObj.Value, presentCurrentValueObj.Value, ProgrammablePowerSupplyType.EPR_AVS);
                }
                else
                {
                    // An unrecognised type still adds a data object, with raw value 0, so the
                    // count of PDOs still matches the count of config elements after index 0.
                    sourceCapability.AddPdoRawData(0);
                }
            }
            return sourceCapability;
        }

        /// <summary>
        /// Builds a sink capability message from every config element, including index 0, unlike
        /// the source and request builders. Like them, it overwrites each field's Value with the
        /// scaled result.
        /// </summary>
        public static SinkCapability getConfigSinkCapsObj(List<PDMsgConfigComplexModel> sinkPdPayloadList)
        {
            SinkCapability sinkCapability = new SinkCapability();

            for (int i = 0; i < sinkPdPayloadList.Count; i++)
            {
                PDMsgConfigComplexModel configElement = sinkPdPayloadList[i];
                PowerSupplyType pdoElementType = (PowerSupplyType)configElement.GetConfigElement(PDOEnumNew.PDO_Type).Value;

                if (pdoElementType == PowerSupplyType.Fixed)
                {
                    PDMessageFieldModel DualRoleDataObj = configElement.GetConfigElement(PDOEnumNew.DualRole_Data);
                    PDMessageFieldModel HigherCapFlagObj = configElement.GetConfigElement(PDOEnumNew.Higher_Capability);
                    PDMessageFieldModel HigherCapabilityObj = configElement.GetConfigElement(PDOEnumNew.USB_Communications_Capable);
                    PDMessageFieldModel DualRolePowerObj = configElement.GetConfigElement(PDOEnumNew.DualRole_Power);
                    PDMessageFieldModel ExternallyPoweredObj = configElement.GetConfigElement(PDOEnumNew.Externally_Powered);
                    // The fast role swap current value is passed as a raw number, not turned into
                    // a boolean like the other flags.
                    PDMessageFieldModel FastRoleSwapRequiredCTypeObj = configElement.GetConfigElement(PDOEnumNew.Fast_Role_Swap_Required_C_Type_Current);
                    PDMessageFieldModel VoltageValue = configElement.GetConfigElement(PDOEnumNew.Voltage);
                    PDMessageFieldModel CurrentValue = configElement.GetConfigElement(PDOEnumNew.Operational_Current);

                    VoltageValue.Value = VoltageValue.Value / 50;
                    CurrentValue.Value = CurrentValue.Value / 10;
                    // Voltage is divided by 50 and operational current by 10, the same steps as
                    // the source fixed PDO.
                    sinkCapability.AddFixedSupply(VoltageValue.Value, CurrentValue.Value, FastRoleSwapRequiredCTypeObj.Value, DualRolePowerObj.Value != 0, HigherCapFlagObj.Value != 0, ExternallyPoweredObj.Value != 0, HigherCapabilityObj.Value != 0, DualRoleDataObj.Value != 0);
                }
                else if (pdoElementType == PowerSupplyType.Variable)
                {
                    PDMessageFieldModel voltageMinvalueObj = configElement.GetConfigElement(PDOEnumNew.Min_Voltage);
                    PDMessageFieldModel voltageMaxValueObj = configElement.GetConfigElement(PDOEnumNew.Max_Voltage);
                    PDMessageFieldModel presentCurrentValueObj = configElement.GetConfigElement(PDOEnumNew.MaximumCurrent);
                    voltageMinvalueObj.Value = voltageMinvalueObj.Value / 50;
                    voltageMaxValueObj.Value = voltageMaxValueObj.Value / 50;
                    presentCurrentValueObj.Value = presentCurrentValueObj.Value / 10;
                    sinkCapability.AddVariableSupply(voltageMaxValueObj.Value, voltageMinvalueObj.Value, presentCurrentValueObj.Value);

                }
                else if (pdoElementType == PowerSupplyType.Battery)
                {
                    PDMessageFieldModel voltageMinvalueObj = configElement.GetConfigElement(PDOEnumNew.Min_Voltage);
                    PDMessageFieldModel voltageMaxValueObj = configElement.GetConfigElement(PDOEnumNew.Max_Voltage);
                    PDMessageFieldModel presentPowerValueObj = configElement.GetConfigElement(PDOEnumNew.OperationalPower);

                    voltageMinvalueObj.Value = voltageMinvalueObj.Value / 50;
                    voltageMaxValueObj.Value = voltageMaxValueObj.Value / 50;
                    presentPowerValueObj.Value = presentPowerValueObj.Value / 250;
                    sinkCapability.AddBatterySupply(voltageMaxValueObj.Value, voltageMinvalueObj.Value, presentPowerValueObj.Value);
                }
                else
                {
                    // Any type other than Fixed, Variable or Battery, AVS included, is encoded as
                    // a programmable APDO; PPS_PowerLimited is read but not passed on.
                    PDMessageFieldModel pPSType = configElement.GetConfigElement(PDOEnumNew.PPS_PowerLimited);
                    PDMessageFieldModel minVoltageObj = configElement.GetConfigElement(PDOEnumNew.Min_Voltage);
                    PDMessageFieldModel maxVoltageObj = configElement.GetConfigElement(PDOEnumNew.Max_Voltage);
                    PDMessageFieldModel presentCurrentValueObj = configElement.GetConfigElement(PDOEnumNew.MaximumCurrent);

                    minVoltageObj.Value = minVoltageObj.Value / 100;
                    maxVoltageObj.Value = maxVoltageObj.Value / 100;
                    presentCurrentValueObj.Value = presentCurrentValueObj.Value / 50;
                    sinkCapability.AddPpsApdo(maxVoltageObj.Value, minVoltageObj.Value, presentCurrentValueObj.Value);
                }
            }
            return sinkCapability;
        }

        /// <summary>
        /// Builds a request message from config elements starting at index 1, picking the encoding
        /// from each element's rRequest_PDO_type. An element of any other request type adds
        /// nothing. Scaled values are written back into the field models, as in the capability
        /// builders.
        /// </summary>
        public static RequestMessage getRequestMsgObj(List<PDMsgConfigComplexModel> requestPdPayloadList)
        {
            RequestMessage requestMessage = new RequestMessage(false);

            for (int i = 1; i < requestPdPayloadList.Count; i++)
            {
                PDMsgConfigComplexModel configElement = requestPdPayloadList[i];
                // The type field is cast directly to RequestMessageType, so its numeric value must
                // match that enum.
                RequestMessageType pdoElementType = (RequestMessageType)configElement.GetConfigElement(PDOEnumNew.rRequest_PDO_type).Value;
                if (pdoElementType == RequestMessageType.FixedVariable)
                {
                    PDMessageFieldModel minOpCurrValue = configElement.GetConfigElement(PDOEnumNew.r_Minimum_Operating_Current);
                    PDMessageFieldModel opCurrValue = configElement.GetConfigElement(PDOEnumNew.r_Operating_Current);
                    PDMessageFieldModel unchunkedSupportValue = configElement.GetConfigElement(PDOEnumNew.Unchunked_Extended_Messages_Supported);
                    PDMessageFieldModel eprModeCapableSupportValue = configElement.GetConfigElement(PDOEnumNew.Epr_Capable);
                    PDMessageFieldModel noUsbSuspendSupportValue = configElement.GetConfigElement(PDOEnumNew.r_No_USB_Suspend);
                    PDMessageFieldModel usbCommunicationValue = configElement.GetConfigElement(PDOEnumNew.USB_Communications_Capable);
                    PDMessageFieldModel capMisMatchValue = configElement.GetConfigElement(PDOEnumNew.r_Capability_Mismatch);
                    PDMessageFieldModel givebackFlagMisMatchValue = configElement.GetConfigElement(PDOEnumNew.r_Give_Back_Flag);
                    PDMessageFieldModel objPosValue = configElement.GetConfigElement(PDOEnumNew.r_Object_Position);

                    // Both currents use a step of 10; for example 300 becomes 30. The object
                    // position is passed unscaled.
                    minOpCurrValue.Value = minOpCurrValue.Value / 10;
                    opCurrValue.Value = opCurrValue.Value / 10;

                    // The nine field models read above supply every argument, and each flag
                    // becomes true when its value is nonzero.
                    requestMessage.AddFixedVariableRequestDataObj(minOpCurrValue.Value, opCurrValue.Value, objPosValue.Value, unchunkedSupportValue.Value != 0, noUsbSuspendSupportValue.Value != 0, usbCommunicationValue.Value != 0, capMisMatchValue.Value != 0, givebackFlagMisMatchValue.Value != 0, eprModeCapableSupportValue.Value != 0);
                }
                else if (pdoElementType == RequestMessageType.Battery)
                {
                    PDMessageFieldModel operatingPowerValue = configElement.GetConfigElement(PDOEnumNew.r_OperatingPower);
                    PDMessageFieldModel minOpaPowerValue = configElement.GetConfigElement(PDOEnumNew.r_Minimum_Operating_Power);
                    PDMessageFieldModel objPosValue = configElement.GetConfigElement(PDOEnumNew.r_Object_Position);
                    PDMessageFieldModel noUsbSuspendSupportValue = configElement.GetConfigElement(PDOEnumNew.r_No_USB_Suspend);
                    PDMessageFieldModel unchunkedSupportValue = configElement.GetConfigElement(PDOEnumNew.Unchunked_Extended_Messages_Supported);
                    PDMessageFieldModel usbCommunicationValue = configElement.GetConfigElement(PDOEnumNew.USB_Communications_Capable);
                    PDMessageFieldModel capMisMatchValue = configElement.GetConfigElement(PDOEnumNew.r_Capability_Mismatch);
                    PDMessageFieldModel givebackFlagMisMatchValue = configElement.GetConfigElement(PDOEnumNew.r_Give_Back_Flag);

                    // For example, an operating power of 5000 becomes 20 after division by 250.
                    operatingPowerValue.Value = operatingPowerValue.Value / 250;
                    // Divides by 250, the same step as the operating power.
                    minOpaPowerValue.Value = minOpaPowerValue.Value / 250;

                    requestMessage.AddBatteryRequestDataObj(operatingPowerValue.Value, minOpaPowerValue.Value, objPosValue.Value, unchunkedSupportValue.Value != 0, noUsbSuspendSupportValue.Value != 0, usbCommunicationValue.Value != 0, capMisMatchValue.Value != 0, givebackFlagMisMatchValue.Value != 0);
                }
                else if (pdoElementType == RequestMessageType.APDO || pdoElementType == RequestMessageType.AVS)
                {
                    PDMessageFieldModel operatingCurrentValue = configElement.GetConfigElement(PDOEnumNew.r_Operating_Current);
                    PDMessageFieldModel outputVoltageValue = configElement.GetConfigElement(PDOEnumNew.r_Output_Voltage);
                    PDMessageFieldModel objPosValue = configElement.GetConfigElement(PDOEnumNew.r_Object_Position);
                    PDMessageFieldModel unchunkedSupportValue = configElement.GetConfigElement(PDOEnumNew.Unchunked_Extended_Messages_Supported);
                    PDMessageFieldModel noUsbSuspendSupportValue = configElement.GetConfigElement(PDOEnumNew.r_No_USB_Suspend);
                    PDMessageFieldModel usbCommunicationValue = configElement.GetConfigElement(PDOEnumNew.USB_Communications_Capable);
                    PDMessageFieldModel capMisMatchValue = configElement.GetConfigElement(PDOEnumNew.r_Capability_Mismatch);

                    // APDO and AVS requests share this encoding: current is divided by 50 and
                    // output voltage by 20, so 150 becomes 3 and 5000 becomes 250.
                    operatingCurrentValue.Value = operatingCurrentValue.Value / 50;
                    outputVoltageValue.Value = outputVoltageValue.Value / 20;

                    // The last flag is always false here, while the fixed and variable branch
                    // takes it from Epr_Capable.
                    requestMessage.AddProgramRequestDataObj(operatingCurrentValue.Value, outputVoltageValue.Value, objPosValue.Value, unchunkedSupportValue.Value != 0, noUsbSuspendSupportValue.Value != 0, usbCommunicationValue.Value != 0, capMisMatchValue.Value != 0, false);
                }
            }

            return requestMessage;
        }

        /// <summary>
        /// Appends encoded bytes to data; nothing already in it is removed. Only
        /// Source_Capabilities is handled, where a single 32-bit data object is appended; other
        /// message types add nothing. An exception is logged and can leave data unchanged.
        /// </summary>
        public static void UpdatePayloadobj(List<byte> data, MsgType msgType, List<PDMsgConfigComplexModelNew> payloadList)
        {
            try
            {
                var messageLists = C2PythonController.GetMessages(ControllerPort.One, true);

                if (msgType == MsgType.Source_Capabilities)
                {
                    string srcSetmEnable;
                    long longsrcSetmEnable;
                    uint returnValue;

                    // The third payload entry must exist, or the index throws and the catch logs
                    // it; a missing Copy_of_PDO field returns null from this lookup.
                    PDMessageFieldModelNew copyOfPdoField = payloadList[2].GetConfigElement(PayloadFieldType.Copy_of_PDO.ToString());
                    // A null field or a null Value falls back to the fixed string shown, while an
                    // empty or blank Value makes DecodeValue throw.
                    srcSetmEnable = copyOfPdoField?.Value ?? "0x3F01912C";
                    longsrcSetmEnable = DecodeValue(srcSetmEnable);

                    // Keeps only the low 32 bits of the parsed value; for example 0x100000005
                    // becomes 5, and a negative decimal keeps its two's-complement low word.
                    returnValue = unchecked((uint)(longsrcSetmEnable & 0xFFFFFFFF));
                    // BitConverter writes the four bytes in host byte order, so on a little-endian
                    // host 300 (0x12C) is appended as 2C 01 00 00.
                    data.AddRange(BitConverter.GetBytes(returnValue));    // PDO1
                }

            }
            catch (Exception ex)
            {
                // The log text is the method name followed straight after by the exception text,
                // with no separator.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex.ToString(), DebLogIdentifier.LogFile);
            }
        }

        /// <summary>
        /// Parses a decimal string, or a hex string after a "0x" prefix checked without regard to
        /// case, into a long. Null or blank input throws ArgumentException, and bad digits or
        /// overflow throw from Convert.
        /// </summary>
        private static long DecodeValue(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                throw new ArgumentException("Value cannot be null or empty");

            // Sixteen hex digits with the top bit set parse to a negative long, for example
            // "0xFFFFFFFFFFFFFFFF" gives -1; more than sixteen digits overflow.
            if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return Convert.ToInt64(value.Substring(2), 16);
            }
            else
            {
                // Decimal text is parsed with the current culture and may carry a sign, so "-5"
                // gives -5.
                return Convert.ToInt64(value);
            }
        }
    }
}
