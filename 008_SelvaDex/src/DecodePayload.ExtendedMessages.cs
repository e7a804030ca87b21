/*
 * Turns the raw payload bytes of status, battery, manufacturer, EPR control, security and
 * firmware-update messages into PDOData trees for display. Each public method reads bytes at fixed
 * indexes and pulls fields out with shifts and masks, scaling some of them. For each field it adds
 * a PDOElement that carries the raw value, the scaled value, a label, a bit-position tag and a
 * width. Bit fields hang as SubElementList children under the byte they come from.
 * GetPeakCurrentElement instead returns a single element for a 16-bit peak-current word. Every
 * method catches any exception, writes it to the FWAppObj.FWHost debug logger and still returns
 * what it has built so far; EPR_Extended_Control_Message also writes msgTypeSec on the caller's
 * PDMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;

namespace SelvaDex
{
    public partial class DecodePayload
    {

        /// <summary>
        /// Splits the 16-bit peak-current word uipeak into four fields and returns a parent element
        /// whose raw and value are both uipeak. It has one child per field, added low bits first:
        /// overload percent, overload period, duty cycle and Vbus drop. Worked example: uipeak
        /// 0x8A4A gives raw overload 10 (100%), raw period 18 (0.36s), raw duty 1 (5%) and Vbus
        /// drop 1.
        /// </summary>
        public PDOElement GetPeakCurrentElement(PDOEnum PeakcrntIndex, uint uipeak, uint upeak, string strPeak, string strPeak1, int iNumBits)
        {
            // Starts as an empty element, so an exception raised before the real element is built
            // still hands the caller an object rather than null.
            PDOElement pdoElementPeakCurrent =new PDOElement();
            try
            {               
                string strOverloadPerc = "";
                string strOverloadPeriod = "";
                string strdutyCyclePerc = "";
                string strVbusDrop = "";
                // Bits 0-4 give the overload figure at 10% per step, so raw 10 shows 100%. Raw
                // values 26 to 31 do not scale and are all shown as 250.
                uint rawOverloadPerc = (uipeak & 0x1F);
                double overloadPerc = rawOverloadPerc * 10;
                if (rawOverloadPerc > 25)
                    overloadPerc = 250;
                strOverloadPerc = "OL_percent("+ overloadPerc.ToString("#0.##") + "%);";

                // Bits 5-10 are a six-bit count in 20 ms steps. Raw 18 gives 0.36 s and the
                // largest raw value, 63, gives 1.26 s. The "#0.###" format keeps up to three
                // decimals.
                uint rawOverloadPeriod = ((uipeak >> 5) & 0x3F);
                double overloadPeriodSec = rawOverloadPeriod * 0.02;
                strOverloadPeriod = "OL_period("+ overloadPeriodSec.ToString("#0.###") + "s);";

                // Bits 11-14 give the duty cycle at 5% per step, so raw 4 shows 20%.
                uint rawDutyCyclePerc = (uipeak >> 11) & 0x0f;
                double dutyCyclePerc = rawDutyCyclePerc * 5;
                strdutyCyclePerc = "DutyCycle%:(" + dutyCyclePerc.ToString("#0.##") + "%);";

                // Bit 15 is a single flag and is shown as 0 or 1 in its label.
                uint vbusDrop = (uipeak >> 15) & 0x01;
                strVbusDrop = "VbusDrop:(" + vbusDrop.ToString() + ");";

                // The parent is created only after every field is decoded. The last argument of
                // each child matches that field's width in bits (5, 6, 4, 1).
                pdoElementPeakCurrent = new PDOElement(PeakcrntIndex, uipeak, uipeak, strPeak, strPeak1, iNumBits);

                pdoElementPeakCurrent.SubElementList.Add(new PDOElement(PDOEnum.Overload_percent, rawOverloadPerc, overloadPerc, strOverloadPerc, "", 5));
                pdoElementPeakCurrent.SubElementList.Add(new PDOElement(PDOEnum.Overload_Time, rawOverloadPeriod, overloadPeriodSec, strOverloadPeriod, "", 6));
                pdoElementPeakCurrent.SubElementList.Add(new PDOElement(PDOEnum.Duty_Cycle, rawDutyCyclePerc, dutyCyclePerc, strdutyCyclePerc, "", 4));
                pdoElementPeakCurrent.SubElementList.Add(new PDOElement(PDOEnum.VbusDrop, vbusDrop, vbusDrop, strVbusDrop, "", 1));
            }
            catch (Exception ex)
            {
                // The log text names this method. The caller gets back whichever element was
                // assigned when the exception hit.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERR, "BeltaRex : DecodePayload -> GetPeakCurrentElement()" + ex.ToString(),DebLogIdentifier.DefaultLogger);
            }
            return pdoElementPeakCurrent;
        }
        /// <summary>
        /// Decodes a two-byte status payload: byte 0 is an internal temperature and byte 1 is a
        /// flags byte whose bit 0 marks thermal shutdown. Both bytes are read by index. A list with
        /// fewer than two entries throws at the indexer, the catch logs it, and the caller gets the
        /// PDOData with any elements already added.
        /// </summary>
        public PDOData Status_Msg_PData_SOP1_SOP2(List<byte> pdoList, uint Datasize, Port_Power_Role portrole)
        {
            PDOData PdData = null;
            try
            {
               
                
                PdData = new PDOData("");
                
                if (Datasize < 2)
                {
                    string log = "Insufficient Status msg";
                    
                }
                
                // Temperature text: 0 reads Not_Supported, 1 means below 2 degrees, and 2 to 255
                // show as that many degrees, e.g. 35 gives "Temp: 35˚C". A byte cannot exceed 255,
                // so every value gets one of these labels.
                uint internalTemp = pdoList[0];
                string elementText_2 = "Temp: ";
                if (internalTemp == 0)
                    elementText_2 += "Not_Supported";
                if (internalTemp == 1)
                    elementText_2 += "Temp<2˚C";
                else if ((internalTemp > 1) && (internalTemp <= 255))
                    elementText_2 += internalTemp.ToString() + "˚C";
             
               
                PdData.ElementList.Add(new PDOElement(PDOEnum.Internal_Temp, internalTemp, internalTemp, elementText_2, "", 8));

                uint flags = pdoList[1];
                {
                    uint thermalShutdown = (flags >> 0) & 1;
                    // Bits 1-7 are kept together as one reserved field with a range of 0 to 127.
                    uint reservedBits = (flags >> 1) & (0x7F);
                    string thermalShutdownText = "";
                    string reservedText = "";
                    // Only one of the two child labels is filled. A set shutdown bit labels the
                    // shutdown child; otherwise the reserved child carries "Reserved".
                    if (thermalShutdown == 1)
                        thermalShutdownText = "Thermal Shutdown";
                    else
                    {
                        reservedText = "Reserved";
                    }
                    string msgFlags = "Flags";

                    // The parent carries only the fixed label "Flags". The decoded meaning sits in
                    // its two children, with the shutdown child first.
                    PDOElement flagsElement = new PDOElement(PDOEnum.Flags, flags, flags, msgFlags, "", 8);
                    flagsElement.SubElementList.Add(new PDOElement(PDOEnum.Thermal_Shutdown, thermalShutdown, thermalShutdown, thermalShutdownText, "", 8));
                    flagsElement.SubElementList.Add(new PDOElement(PDOEnum.Reserved, reservedBits, reservedBits, reservedText, "", 8));

                    PdData.ElementList.Add(flagsElement);
                }
              
              
                
                
            }
            catch (Exception ex)
            {
                // This log tag is the same one Status_Msg_PData uses, so the tag alone cannot tell
                // the two decoders apart.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERR, "BeltaRex : DecodePayload -> Status_Msg()" + ex.ToString(), DebLogIdentifier.DefaultLogger);
            }
            return PdData;
        }
        /// <summary>
        /// Decodes a status payload of up to seven bytes. Bytes 0 and 1 are always read. Bytes 2 to
        /// 6 are each decoded only when Datasize is at least their index plus one, so Datasize, not
        /// pdoList.Count, decides how many elements come back. If Datasize claims more bytes than
        /// the list holds, the indexer throws, the catch logs it, and the elements added before
        /// that point are returned. portrole changes only how the OVP bit of the event byte is
        /// reported.
        /// </summary>
        public PDOData Status_Msg_PData(List<byte> pdoList, uint Datasize, Port_Power_Role portrole)
        {
            PDOData PdData = null;
            try
            {
                // PdData is created before any byte is read, so a failure while reading bytes
                // still returns this object, possibly partly filled.
                PdData = new PDOData("");
                
                if (Datasize < 6)
                {
                    string log = "Insufficient Status msg";

                }
               
                uint internalTemp = pdoList[0];
                string internalTempPos = "[0]";
                string elementText_2 = "Temp: ";
                if (internalTemp == 0)
                    elementText_2 += "Not_Supported";
                if (internalTemp == 1)
                    elementText_2 += "Temp<2˚C";
                else if ((internalTemp > 1) && (internalTemp <= 255))
                    elementText_2 += internalTemp.ToString() + "˚C";              

                PdData.ElementList.Add(new PDOElement(PDOEnum.Internal_Temp, internalTemp, internalTemp, "", internalTempPos, 8));
               
                uint presentInput = pdoList[1];
                string presentInputPos = "[1]";
                // Present-input byte layout used here: bit 1 external power, bit 2 supply type,
                // bit 3 internal battery, bit 4 internal non-battery power, bits 5-7 reserved. Bit
                // 0 is not extracted.
                uint externalPower = (presentInput >> 1) & 0x1;
                uint supplyType = (presentInput >> 2) & 0x1;
                uint internalBattery = (presentInput >> 3) & 0x1;
                uint internalNonBattery = (presentInput >> 4) & 0x1;
                uint presentInputReserved = (presentInput >> 5) & 0x07;
                uint reservedZero = 0;
                string externalPowerText = "";
                string supplyTypeText = "Extenal Power";
                string internalBatteryText = "";
                string internalNonBatteryText = "";
                // The AC/DC suffix is appended only when external power is set. For example, 0x06
                // (bits 1 and 2 set) gives "Extenal Power(AC)". With bit 1 clear, the supply-type
                // bit is ignored.
                if (externalPower == 1)
                {
                    externalPowerText = "External_Supply(Set)";
                    if (supplyType == 0)
                        supplyTypeText += "(DC)";
                    else
                        supplyTypeText += "(AC)";
                }

                if (internalBattery == 1)
                    internalBatteryText = "Internal_power:Battery ;";
                if (internalNonBattery == 1)
                    internalNonBatteryText = "Internal_Power:Non-Battery";

                PDOElement presentInputElement = new PDOElement(PDOEnum.Present_Input, presentInput, presentInput, "", presentInputPos, 8);
                presentInputElement.SubElementList.Add(new PDOElement(PDOEnum.Unconstrained_Power, externalPower, externalPower, externalPowerText, "", 0));
                // Exactly one of these two children is added. The present-input element therefore
                // always has five children in the same order, whether or not external power is
                // set. The reserved placeholder carries value 0.
                if (externalPower == 1)
                    presentInputElement.SubElementList.Add(new PDOElement(PDOEnum.Supply_Type, supplyType, supplyType, supplyTypeText, "", 0));
                else
                    presentInputElement.SubElementList.Add(new PDOElement(PDOEnum.Reserved, reservedZero, reservedZero, "", "", 0));

                presentInputElement.SubElementList.Add(new PDOElement(PDOEnum.Reserved, presentInputReserved, presentInputReserved, "", "", 0));
                presentInputElement.SubElementList.Add(new PDOElement(PDOEnum.Internal_battery, internalBattery, internalBattery, internalBatteryText, "", 0));
                presentInputElement.SubElementList.Add(new PDOElement(PDOEnum.Internal_battery, internalNonBattery, internalNonBattery, internalNonBatteryText, "", 0));

                PdData.ElementList.Add(presentInputElement);

                // Byte 2 splits into nibbles: the high nibble counts hot-swappable batteries and
                // the low nibble counts fixed batteries. For example, 0x21 gives "HS:(2)" and
                // "FB:(1)".
                if (Datasize >= 3)
                {
                    uint presentBatteryInput = pdoList[2];
                    string byteTemp = "[2]";
                    uint hotSwapBatteries = (presentBatteryInput >> 4) & (0x0F);
                    uint fixedBatteries = (presentBatteryInput) & (0x0f);

                    PDOElement presentBatteryElement = null;
                   

                    string hotSwapBatteriesText = "HS:(" + hotSwapBatteries.ToString() + ")";
                    string fixedBatteriesText = "FB:(" + fixedBatteries.ToString() + ")";

                    presentBatteryElement = new PDOElement(PDOEnum.Present_Battery_Input, presentBatteryInput, presentBatteryInput, "", byteTemp, 8);
                    presentBatteryElement.SubElementList.Add(new PDOElement(PDOEnum.Hot_Swap_Batteries, hotSwapBatteries, hotSwapBatteries, hotSwapBatteriesText, "", 0));
                    presentBatteryElement.SubElementList.Add(new PDOElement(PDOEnum.Fixed_Batteries, fixedBatteries, fixedBatteries, fixedBatteriesText, "", 0));
                    PdData.ElementList.Add(presentBatteryElement);
                }
                if (Datasize >= 4)
                {
                    // Event-flag bits used here: bit 1 OCP, bit 2 OTP, bit 3 OVP, bit 4 current
                    // foldback. A set bit only fills a label; the raw bit is stored either way.
                    uint eventFlags = pdoList[3];
                    uint ocpEvent = (eventFlags >> 1) & 1;
                    uint otpEvent = (eventFlags >> 2) & (1);
                    uint ovpEvent = (eventFlags >> 3) & (1);
                    uint currentFoldback = (eventFlags >> 4) & (1);
                    string eventFlagsPos = "[3]";

                    string ocpText = "";
                    string otpText = "";
                    string ovpText = "";
                    string currentFoldbackText = "";

                    if (ocpEvent == 1)
                        ocpText = "OCP_E(set);";
                    if (otpEvent == 1)
                        otpText = "OTP_E(set);";
                    // The OVP label is produced only for a Sink port role. For any other role the
                    // OVP slot below becomes a reserved child with value 0, so the event element
                    // keeps five children either way.
                    if (ovpEvent == 1 && portrole == Port_Power_Role.Sink)
                        ovpText = "OVP_E(set);";
                    // Bit 4 set is shown as "CF(set), CV(clear);". When the bit is clear, the mode
                    // child has an empty label.
                    if (currentFoldback == 1)
                        currentFoldbackText = "CF(set), CV(clear);";

                    PDOElement Event_Element = new PDOElement(PDOEnum.Event_Flags, eventFlags, eventFlags, "", eventFlagsPos, 8);                   
                    Event_Element.SubElementList.Add(new PDOElement(PDOEnum.OCP_Event, ocpEvent, ocpEvent, ocpText, "", 0));
                    Event_Element.SubElementList.Add(new PDOElement(PDOEnum.OTP_Event, otpEvent, otpEvent, otpText, "", 0));
                    if (portrole == Port_Power_Role.Sink)
                        Event_Element.SubElementList.Add(new PDOElement(PDOEnum.OVP_Event, ovpEvent, ovpEvent, ovpText, "", 0));
                    else
                        Event_Element.SubElementList.Add(new PDOElement(PDOEnum.Reserved, reservedZero, reservedZero, "", "", 0));
                    Event_Element.SubElementList.Add(new PDOElement(PDOEnum.Reserved, presentInputReserved, presentInputReserved, "", "", 0));
                    Event_Element.SubElementList.Add(new PDOElement(PDOEnum.Mode, currentFoldback, currentFoldback, currentFoldbackText, "", 0));
                   
                    PdData.ElementList.Add(Event_Element);
                }
                if (Datasize >= 5)
                {
                    // Byte 4 bits 1-2 hold a temperature status from 0 to 3, and bits 3-7 are
                    // reserved. The two-bit mask means every value hits a named case, so the
                    // default branch is never reached.
                    uint temperatureByte = pdoList[4];
                    string temperaturePos = "[4]";
                    uint temperatureStatus = (temperatureByte >> 1) & 0x03;
                    uint temperatureReserved = (temperatureByte >> 3) & (0x1f);

                    string temperatureStatusText = "";
                    switch (temperatureStatus)
                    {
                        case 0: { temperatureStatusText = "Not_Supported"; break; }
                        case 1: { temperatureStatusText = "Normal"; break; }
                        case 2: { temperatureStatusText = "Warning"; break; }
                        case 3: { temperatureStatusText = "Over_Temp"; break; }
                        default: break;
                    }
                    PDOElement temperatureElement = new PDOElement(PDOEnum.Temperature, temperatureByte, temperatureByte, "", temperaturePos, 8);
                    temperatureElement.SubElementList.Add(new PDOElement(PDOEnum.Temperature, temperatureStatus, temperatureStatus, temperatureStatusText, "", 0));
                    temperatureElement.SubElementList.Add(new PDOElement(PDOEnum.Reserved, temperatureReserved, temperatureReserved, "", "", 0));

                    PdData.ElementList.Add(temperatureElement);
                }
                if (Datasize >= 6)
                {
                    // Byte 5 layout: bit 0 reserved, bits 1-5 one flag per reason that source
                    // power is limited, bits 6-7 reserved. All seven children are added whatever
                    // their values, with empty labels on clear flags. The two reserved children
                    // get "0" and "6" as position tags.
                    uint powerStatus = pdoList[5];
                    string powerStatusPos = "[5]";
                    uint powerStatusBit0 = (powerStatus >> 0) & 1;
                    uint cableLimited = (powerStatus >> 1) & 1;
                    uint otherPortsLimited = (powerStatus >> 2) & 1;
                    uint externalPowerLimited = (powerStatus >> 3) & 1;
                    uint eventFlagsLimited = (powerStatus >> 4) & 1;
                    uint temperatureLimited = (powerStatus >> 5) & 1;
                    uint powerStatusReserved = (powerStatus >> 6) & 3;

                    string reservedText = "Reserved";
                    string cableLimitedText = "", otherPortsLimitedText = "", externalPowerLimitedText = "", eventFlagsLimitedText = "", temperatureLimitedText = "";
                    if (cableLimited == 1)
                        cableLimitedText = "Source power limited due to cable supported current";
                    if (otherPortsLimited == 1)
                        otherPortsLimitedText = "Source power limited due to insufficient power available while sourcing other ports";
                    if (externalPowerLimited == 1)
                        externalPowerLimitedText = "Source power limited due to insufficient external power";
                    if (eventFlagsLimited == 1)
                        eventFlagsLimitedText = "Source power limited due to Event Flags in place (Event Flags must also be set)";
                    if (temperatureLimited == 1)
                        temperatureLimitedText = "Source power limited due to temperature";
                    

                    PDOElement powerStatusElement = new PDOElement(PDOEnum.Power_Status, powerStatus, powerStatus, "", powerStatusPos, 8);
                    powerStatusElement.SubElementList.Add(new PDOElement(PDOEnum.Reserved, powerStatusBit0, powerStatusBit0, reservedText, "0", 0));
                    powerStatusElement.SubElementList.Add(new PDOElement(PDOEnum.Power_Status, cableLimited, cableLimited, cableLimitedText, "", 0));
                    powerStatusElement.SubElementList.Add(new PDOElement(PDOEnum.Power_Status, otherPortsLimited, otherPortsLimited, otherPortsLimitedText, "", 0));
                    powerStatusElement.SubElementList.Add(new PDOElement(PDOEnum.Power_Status, externalPowerLimited, externalPowerLimited, externalPowerLimitedText, "", 0));
                    powerStatusElement.SubElementList.Add(new PDOElement(PDOEnum.Power_Status, eventFlagsLimited, eventFlagsLimited, eventFlagsLimitedText, "", 0));
                    powerStatusElement.SubElementList.Add(new PDOElement(PDOEnum.Power_Status, temperatureLimited, temperatureLimited, temperatureLimitedText, "", 0));
                    powerStatusElement.SubElementList.Add(new PDOElement(PDOEnum.Reserved, powerStatusReserved, powerStatusReserved, reservedText, "6", 0));

                    PdData.ElementList.Add(powerStatusElement);

                }
                // Byte 6 is decoded only when Datasize is 7 or more. Bits 0-2 give the new power
                // state, bits 3-5 the indicator, and bits 6-7 are reserved.
                if (Datasize >= 7)
                {
                    uint powerStateChange = pdoList[6];
                    string powerStateChangePos = "[6]";
                    uint newPowerState = (powerStateChange >> 0) & 7;
                    uint powerIndicator = (powerStateChange >> 3) & (0x7);
                    uint reservedBits = (powerStateChange >> 6) & 3;
                    string newPowerStateText = "";
                    // States 0 to 6 are named and 7 falls to "Reserved". For example, byte 0x0B
                    // gives state 3 ("S3") and indicator 1 ("On LED").
                    if (newPowerState == 0)
                        newPowerStateText = "Status not supported";
                    else if (newPowerState == 1)
                        newPowerStateText = "S0";
                    else if (newPowerState == 2)
                        newPowerStateText = "Modern Standby";
                    else if (newPowerState == 3)
                        newPowerStateText = "S3";
                    else if (newPowerState == 4)
                        newPowerStateText = "S4";
                    else if (newPowerState == 5)
                        newPowerStateText = "S5 (Off with battery, wake events supported)";
                    else if (newPowerState == 6)
                        newPowerStateText = " G3(Off with no battery, wake eventsnot supported)"; else
                        newPowerStateText = "Reserved";

                    string indicatorText = "";
                    // Indicator values 0 to 3 are named; 4 to 7 all read "Reserved".
                    if (powerIndicator == 0)
                        indicatorText = "Off LED";
                    else if (powerIndicator == 1)
                        indicatorText = "On LED";
                    else if (powerIndicator == 2)
                        indicatorText = "Blinking LED";
                    else if (powerIndicator == 3)
                        indicatorText = "Breathing LED"; else
                        indicatorText = "Reserved";

                    // The three children share the Power_State_Change or Reserved tags, so they
                    // are told apart by order: state, indicator, reserved.
                    PDOElement powerStateChangeElement = new PDOElement(PDOEnum.Power_State_Change, powerStateChange, powerStateChange, "", powerStateChangePos, 8);
                    powerStateChangeElement.SubElementList.Add(new PDOElement(PDOEnum.Power_State_Change, newPowerState, newPowerState, newPowerStateText, "", 0));
                    powerStateChangeElement.SubElementList.Add(new PDOElement(PDOEnum.Power_State_Change, powerIndicator, powerIndicator, indicatorText, "", 0));
                    powerStateChangeElement.SubElementList.Add(new PDOElement(PDOEnum.Reserved, reservedBits, reservedBits, "", "", 0));

                    PdData.ElementList.Add(powerStateChangeElement);

                }
               
            }
            catch (Exception ex)
            {
                // The catch covers both a list shorter than Datasize claims and any failure inside
                // the element constructors. Decoding of later bytes stops at that point.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERR, "BeltaRex : DecodePayload -> Status_Msg()" + ex.ToString(), DebLogIdentifier.DefaultLogger);
            }
            return PdData;

        }
        /// <summary>
        /// Reads only byte 0, a battery reference, and returns one element with position tag
        /// "[7:0]". An empty list makes the indexer throw; the catch logs it and the empty PdData
        /// is returned. Example: 5 gives "Hot_Swappable batteries:5", and 9 gives just "9".
        /// </summary>
        public PDOData Get_BatteryCap_Data(List<byte> pdoList)
        {
            PDOData PdData = null;
            try
            {
                
                PdData = new PDOData("");
                if (pdoList.Count <= 0)
                {
                    string log = "Insufficient Get_BatteryCap Message";

                }
               
                uint batteryRef = pdoList[0];
                string elementText = "";
                string elementByte_1 = "[7:0]";
                // Values 0-3 are labelled fixed and 4-7 hot-swappable. Any other value shows only
                // the number. The "batteryRef >= 0" test always holds for an unsigned value.
                if (batteryRef >= 0 && batteryRef <= 3)
                    elementText += "Fixed batteries:";
                if (batteryRef >= 4 && batteryRef <= 7)
                    elementText += "Hot_Swappable batteries:";
                elementText += batteryRef.ToString();

                PDOElement cap = new PDOElement(PDOEnum.Battery_Cap_Ref, batteryRef, batteryRef, elementText, elementByte_1, 0);
                PdData.ElementList.Add(cap);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERR, "BeltaRex : DecodePayload -> Get_BatteryCap_Data()" + ex.ToString(), DebLogIdentifier.DefaultLogger);
            }
            return PdData;

        }
        /// <summary>
        /// Uses the same battery-reference labelling as Get_BatteryCap_Data, but the element is
        /// tagged Battery_Status_Ref, gets no position tag and has a width of 8. Example: 2 gives
        /// "Fixed batteries:2".
        /// </summary>
        public PDOData Get_Battery_Status_Msg(List<byte> pdoList)
        {
            PDOData PdData = null;
            try
            {
               
                PdData = new PDOData("");
               
                if (pdoList.Count <= 0)
                {
                    string log = "Insufficient Get_Battery_Status Message";

                }
               
                uint batteryRef = pdoList[0];                
                string elementText = "";
                if (batteryRef >= 0 && batteryRef <= 3)
                    elementText += "Fixed batteries:";
                if (batteryRef >= 4 && batteryRef <= 7)
                    elementText += "Hot_Swappable batteries:";
                elementText += batteryRef.ToString();

                PDOElement refElement = new PDOElement(PDOEnum.Battery_Status_Ref, batteryRef, batteryRef, elementText, "", 8);
                PdData.ElementList.Add(refElement);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERR, "BeltaRex : DecodePayload -> Get_Battery_Status_Msg()" + ex.ToString(), DebLogIdentifier.DefaultLogger);
            }
            return PdData;

        }
        /// <summary>
        /// Decodes a nine-byte battery capabilities block with little-endian fields: bytes 0-1
        /// vendor ID, 2-3 product ID, 4-5 design capacity, 6-7 last full charge capacity, 8 battery
        /// type. Each element carries its bit range as a position tag. Bytes are read at fixed
        /// indexes, so a list shorter than nine throws partway. The catch logs it, PdoDesc is not
        /// assigned "BCDB", and the elements added so far are returned.
        /// </summary>
        public PDOData Battery_Capabilities_Data(List<byte> pdoList, uint DataSize)
        {
            PDOData PdData = null;           
            try
            {                
                PdData = new PDOData("");
                string vidBits = "[15:0]";
                string pidBits = "[31:16]";
                string designCapBits = "[47:32]";
                string lastFullChargeCapBits = "[63:48]";
                string batteryTypeBits = "[71:64]";
                string byteDesc = "BCDB";
                
                if (DataSize < 9)
                {
                    string log = "Insufficient Battery Capaabilities Message";

                }
                
                // The byte at the higher index is the high byte: bytes 0x34, 0x12 give 0x1234. The
                // shift works on the int the bytes are promoted to, before the cast to uint.
                uint vendorId = (uint)(pdoList[1] << 8 | pdoList[0]);
                uint productId = (uint)(pdoList[3] << 8 | pdoList[2]);
                PdData.ElementList.Add(new PDOElement(PDOEnum.Vendor_ID, vendorId, vendorId, string.Empty, vidBits, 16));
                PdData.ElementList.Add(new PDOElement(PDOEnum.Product_ID, productId, productId, string.Empty, pidBits, 16));

                // Capacities are stored raw and also scaled by 0.1: raw 10000 (bytes 0x10, 0x27)
                // gives 1000.0. Raw 0 is labelled not present and 0xFFFF unknown; other values
                // leave the child label empty. The parent has no label, only the child does.
                uint rawDesignCap = (uint)(pdoList[5] << 8 | pdoList[4]);
                double designCap = rawDesignCap * 0.1;
                string designCapText = "";
                if (rawDesignCap == 0)
                    designCapText += "Battery not present;";
                else if (rawDesignCap == 0xFFFF)
                    designCapText += "Design Capacity Unknown";

                PDOElement designCapacity = new PDOElement(PDOEnum.Battery_Design_capacity, rawDesignCap, designCap, string.Empty, designCapBits, 16);
                designCapacity.SubElementList.Add(new PDOElement(PDOEnum.Battery_Design_capacity, rawDesignCap, designCap, designCapText, "", 0));
                PdData.ElementList.Add(designCapacity);

                // Uses the same scaling and special values as the design capacity, read from bytes
                // 6 and 7.
                uint rawLastFullChargeCap = (uint)(pdoList[7] << 8 | pdoList[6] );
                double lastFullChargeCap = rawLastFullChargeCap * 0.1;
                
                string lastFullChargeCapText = "";
                if (rawLastFullChargeCap == 0)
                    lastFullChargeCapText += "Battery not present;";
                else if (rawLastFullChargeCap == 0xFFFF)
                    lastFullChargeCapText += "Last Full charge Capacity Unknown";

                PDOElement lastFullChargeCapacity = new PDOElement(PDOEnum.Battery_Last_FullCharge_capacity, rawLastFullChargeCap, lastFullChargeCap, string.Empty, lastFullChargeCapBits, 16);
                lastFullChargeCapacity.SubElementList.Add(new PDOElement(PDOEnum.Battery_Last_FullCharge_capacity, rawLastFullChargeCap, lastFullChargeCap, lastFullChargeCapText, "", 0));
                PdData.ElementList.Add(lastFullChargeCapacity);

                // Only bit 0 of byte 8 is interpreted. A 0 puts "Invalid battery ref" on both the
                // parent and its first child. A 1 leaves those labels empty and labels the
                // reserved bits 1-7 "Reserved".
                uint batteryType = pdoList[8];
                uint ValidBatteryRef = (batteryType >> 0) & 1;
                uint reservedBits = (batteryType >> 1) & (0x7F);
                string invalidRefText = "";
                string reservedText = "";
                if (ValidBatteryRef == 0)
                    invalidRefText += "Invalid battery ref";
                else
                    reservedText = "Reserved";


                PDOElement batteryTypeElement = new PDOElement(PDOEnum.Battery_Type, batteryType, batteryType, invalidRefText, batteryTypeBits, 8);
                batteryTypeElement.SubElementList.Add(new PDOElement(PDOEnum.Invalid_Battery_ref, ValidBatteryRef, ValidBatteryRef, invalidRefText, "", 0));
                batteryTypeElement.SubElementList.Add(new PDOElement(PDOEnum.Reserved, reservedBits, reservedBits, reservedText, "", 0));

                PdData.ElementList.Add(batteryTypeElement);
                // "BCDB" is set only after every field has decoded, so a result that carries it is
                // complete.
                PdData.PdoDesc = byteDesc;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERR, "BeltaRex : DecodePayload -> Battery_Capabilities_Data()" + ex.ToString(), DebLogIdentifier.DefaultLogger);
            }
            return PdData;

        }
        /// <summary>
        /// Byte 0 chooses the target: 0 is port or cable plug, 1 is battery, and anything else is
        /// "Reserved". Byte 1 is read for every target, so a one-byte list throws after the target
        /// element is added. The catch logs it and the result holds only that element.
        /// </summary>
        public PDOData Get_Manufacturer_Info(List<byte> pdoList)
        {
            PDOData PdData = null;
            try
            {                
                PdData = new PDOData("");
               
                if (pdoList.Count < 1)
                {
                    string log = "Insufficient Battery Capaabilities Message";

                }
                
                uint infoTarget = pdoList[0];
                string elementText_1 = "Reserved";
                if (infoTarget == 0)
                    elementText_1 = "Port/Cable_Plug";
                if (infoTarget == 1)
                    elementText_1 = "Battery";
                PdData.ElementList.Add(new PDOElement(PDOEnum.Manufacturer_info_Target, infoTarget, infoTarget, elementText_1, "", 0));

                // For the battery target, byte 1 splits into nibbles, e.g. 0x13 gives "HS:(1);
                // FB:(3)". Its children are added fixed count first, then hot-swap. For other
                // targets byte 1 is not shown, and a reserved element of value 0 takes its place.
                uint batteryRef = pdoList[1];
                uint Hot_Swap_Batteries_2 = ((batteryRef >> 4) & 0xF);
                uint Fixed_Batteries_2 = (batteryRef & 0xF);
                string elementText_2 = "Reserved";
                PDOElement refElement = null;
                uint reservedZero = 0;
                if (infoTarget == 1)
                {
                    elementText_2 = "HS:(" + Hot_Swap_Batteries_2.ToString() + "); FB:(" + Fixed_Batteries_2.ToString() + ")";
                    refElement = new PDOElement(PDOEnum.Manufacturer_info_Ref, batteryRef, batteryRef, elementText_2, "", 0);
                    refElement.SubElementList.Add(new PDOElement(PDOEnum.Fixed_Batteries, Fixed_Batteries_2, Fixed_Batteries_2, "", "", 0));
                    refElement.SubElementList.Add(new PDOElement(PDOEnum.Hot_Swap_Batteries, Hot_Swap_Batteries_2, Hot_Swap_Batteries_2, "", "", 0));
                }
                else
                    refElement = new PDOElement(PDOEnum.Reserved, reservedZero, reservedZero, "", "", 0);

                PdData.ElementList.Add(refElement);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERR, "BeltaRex : DecodePayload -> Get_Manufacturer_Info()" + ex.ToString(), DebLogIdentifier.DefaultLogger);
            }
            return PdData;

        }
        /// <summary>
        /// Reads a type byte and one data byte. As a side effect it sets msg.msgTypeSec for types 1
        /// to 4; other type values leave msgTypeSec as it was and are labelled "Reserved".
        /// </summary>
        public PDOData EPR_Extended_Control_Message(List<byte> pdoList, PDMessage msg)
        {
            PDOData PdData = null;
            // Log is appended to any exception text. An empty list both records "Insufficient
            // Extended Control Message" and throws at pdoList[0], so the text shows up in the
            // debug log.
            string Log = "";
            try
            {               
                PdData = new PDOData("");
             
                if (pdoList.Count < 1)
                {
                    Log = "Insufficient Extended Control Message";

                }

                uint typeData = pdoList[0];
                // The raw type is stored before it is decoded, so it is kept even for reserved
                // type values.
                PdData.PdoRawData = typeData;
                string type1SubIndex = "[7:0]";
                string type2txt = "Reserved";

                if (typeData == 1)
                {
                    type2txt = "EPR_Get_Source_Cap";                    
                    msg.msgTypeSec = MsgTypeSec.EPR_Get_Source_Cap;
                }
                else if (typeData == 2)
                {
                    type2txt = "EPR_Get_Sink_Cap";                   
                    msg.msgTypeSec = MsgTypeSec.EPR_Get_Sink_Cap;
                }
                else if (typeData == 3)
                {
                    type2txt = "EPR_KeepAlive";
                    msg.msgTypeSec = MsgTypeSec.EPR_KeepAlive;
                }
                else if (typeData == 4)
                {
                    type2txt = "EPR_KeepAlive_Ack";
                    msg.msgTypeSec = MsgTypeSec.EPR_KeepAlive_Ack;
                }
                PdData.ElementList.Add(new PDOElement(PDOEnum.Type, typeData, typeData, type2txt, type1SubIndex, 0));

                // Byte 1 is always labelled "Reserved" with position "[15:8]". A one-byte list
                // throws here, after the type element and msgTypeSec are already set.
                byte byte_0 = pdoList[1];
                string byte1SubIndex = "[15:8]";
                string DATA_EXT = "Reserved";
                PdData.ElementList.Add(new PDOElement(PDOEnum.Data, byte_0, byte_0, DATA_EXT, byte1SubIndex, 0));
                
                // Type 3 gives "EPR Extended Control Message -->EPR_KeepAlive"; unknown types end
                // in "Reserved".
                PdData.PdoDesc = "EPR Extended Control Message -->" + type2txt;

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERR, "BeltaRex : DecodePayload -> EPR_Extended_Control_Message()" + ex.ToString() + Log, DebLogIdentifier.DefaultLogger);
            }
            return PdData;
        }
        /// <summary>
        /// Unlike the other decoders here, this one returns early: fewer than four bytes gives an
        /// empty PdData without reading anything. Otherwise bytes 0-1 and 2-3 are little-endian
        /// vendor and product IDs. Every later byte becomes its own element, labelled with that
        /// byte as a character.
        /// </summary>
        public PDOData Manufacturer_Info_Data(List<byte> pdoList)
        {
            PDOData PdData = null;
            try
            {                
                PdData = new PDOData("");

                if (pdoList.Count < 4)
                {
                    string log = "Insufficient Manufacturer_Info Message";
                    return PdData;
                }
              
                uint vendorId = (uint)(pdoList[1] << 8 | pdoList[0]);
                uint productId = (uint)(pdoList[3] << 8 | pdoList[2]);
                PdData.ElementList.Add(new PDOElement(PDOEnum.Vendor_ID, vendorId, vendorId, string.Empty, string.Empty, 16));
                PdData.ElementList.Add(new PDOElement(PDOEnum.Product_ID, productId, productId, string.Empty, string.Empty, 16));

                string strData = "";
                for (int idx = 4; idx < pdoList.Count; idx++)
                {
                    // Convert.ToChar maps the byte value straight to a char code from 0 to 255, so
                    // 0x41 is labelled "A". No multi-byte decoding or terminator handling is done.
                    PdData.ElementList.Add(new PDOElement(PDOEnum.Manufacturer_String, pdoList[idx], pdoList[idx], Convert.ToChar(pdoList[idx]).ToString(),"", 8));
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERR, "BeltaRex : DecodePayload -> Manufacturer_Info_Data()" + ex.ToString(), DebLogIdentifier.DefaultLogger);
            }
            return PdData;
        }
        /// <summary>
        /// Copies the payload unchanged, one Security_Req_Data_Block element per byte in order,
        /// with no field decoding. A list of any length is copied, and an empty one gives an empty
        /// ElementList.
        /// </summary>
        public PDOData Security_Request_msg(List<byte> pdoList)
        {
            PDOData PdData = null;
            try
            {               
                PdData = new PDOData("");

                if (pdoList.Count < 3)
                {
                    string log = "Insufficient Security_Request Message";
                }

                for (int idx = 0; idx < pdoList.Count; idx++)
                {
                    PdData.ElementList.Add(new PDOElement(PDOEnum.Security_Req_Data_Block, pdoList[idx], pdoList[idx], "", "", 0));
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERR, "BeltaRex : DecodePayload -> Security_Request_msg()" + ex.ToString(), DebLogIdentifier.DefaultLogger);
            }
            return PdData;
        }
        /// <summary>
        /// Response counterpart of Security_Request_msg. Each byte becomes one
        /// Security_Resp_Data_Block element whose raw and value both equal the byte, with an empty
        /// label and position.
        /// </summary>
        public PDOData Security_Response_msg(List<byte> pdoList)
        {
            PDOData PdData = null;
            try
            {
                PdData = new PDOData("");

                if (pdoList.Count < 3)
                {
                    string log = "Insufficient Security_Response Message";
                }

                for (int idx = 0; idx < pdoList.Count; idx++)
                {
                    PdData.ElementList.Add(new PDOElement(PDOEnum.Security_Resp_Data_Block, pdoList[idx], pdoList[idx], "", "", 0));
                }



            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERR, "BeltaRex : DecodePayload -> Security_Response_msg()" + ex.ToString(), DebLogIdentifier.DefaultLogger);
            }
            return PdData;
        }
        /// <summary>
        /// Uses the same one-element-per-byte copy, tagged Firmware_Update_Req_Data_Block. Any
        /// length, including zero, is accepted.
        /// </summary>
        public PDOData FW_Update_Request(List<byte> pdoList)
        {
            PDOData PdData = null;
            try
            {
                PdData = new PDOData("");

                if (pdoList.Count < 3)
                {
                    string log = "Insufficient FW_Update_Request Message";
                }

                for (int idx = 0; idx < pdoList.Count; idx++)
                {
                    PdData.ElementList.Add(new PDOElement(PDOEnum.Firmware_Update_Req_Data_Block, pdoList[idx], pdoList[idx], "", "", 0));
                }


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERR, "BeltaRex : DecodePayload -> FW_Update_Request()" + ex.ToString(), DebLogIdentifier.DefaultLogger);
            }
            return PdData;
        }
        /// <summary>
        /// Response counterpart of FW_Update_Request, tagging each byte
        /// Firmware_Update_Resp_Data_Block. Element order follows byte order, so entry i in
        /// ElementList is payload byte i.
        /// </summary>
        public PDOData FW_Update_Response(List<byte> pdoList)
        {
            PDOData PdData = null;
            try
            {
                PdData = new PDOData("");

                if (pdoList.Count < 3)
                {
                    string log = "Insufficient FW_Update_Response Message";
                }

                for (int idx = 0; idx < pdoList.Count; idx++)
                {
                    PdData.ElementList.Add(new PDOElement(PDOEnum.Firmware_Update_Resp_Data_Block, pdoList[idx], pdoList[idx], "", "", 0));
                }


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERR, "BeltaRex : DecodePayload -> FW_Update_Response()" + ex.ToString(), DebLogIdentifier.DefaultLogger);
            }
            return PdData;

        }

    }

}
