/*
 * Turns power-delivery message payloads, given as byte lists or as lists of 32-bit words, into
 * PDOData objects that hold PDOElement entries. Each method cuts fixed bit fields out of the input
 * with shifts and masks, scales some of them, and attaches a short text. It appends a top-level
 * element per field, usually with sub-elements for the bits inside it and a label naming the byte
 * or bit range, such as "[13:12]". PPS_Status_Data takes its result object from GetPdolistRawData
 * so that the object also carries the combined raw value. GetEPRMode_PdoDataList also writes into
 * the PDMessage it is given. Every method catches any exception, logs it through FWAppObj.FWHost
 * and returns what it had built up to that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace SelvaDex
{
    public partial class DecodePayload
    {
        /// <summary>
        /// Decode PPS_Status Data
        /// </summary>
        /// <param name="pdoList"></param>
        /// <returns></returns>
        public PDOData PPS_Status_Data(List<byte> pdoList, uint DataSize)
        {
            // Decodes a status payload of at least four bytes into three top-level elements, for
            // bytes 1:0, byte 2 and byte 3. Each element repeats its value in a sub-element that
            // holds the description. If there are fewer than four bytes, indexing throws and the
            // exception is logged. The caller then gets the elements that were appended before the
            // failing index.
            PDOData pDOData = null;
            try
            {
                pDOData = new PDOData("");
                if (pdoList.Count < 1)
                {
                    string msg = "Insufficient PPS_Status Message";
                }
                // This replaces the object created above, so the returned object carries the
                // PdoRawData that GetPdolistRawData combined from bytes 0..DataSize, and the
                // elements below are appended to it.
                pDOData = GetPdolistRawData(pdoList, DataSize);
                // Bytes 0 and 1 are read little-endian. For example, 0xF4 then 0x01 gives 0x01F4 =
                // 500, which scales by 0.02 to 10. The all-ones value 0xFFFF is still scaled, to
                // 1310.7, but its sub-element is labelled "Source Not support".
                uint OutputVoltageRaw = (uint)((pdoList[1] << 8) | (pdoList[0]));
                string Bytes1 = "[1:0]";
                double OutputVoltage = OutputVoltageRaw * 0.02;
                string Ovdesc = "";
                if (OutputVoltageRaw == 0xFFFF)
                    Ovdesc = "Source Not support";

                PDOElement ele = new PDOElement(PDOEnum.Output_Voltage, OutputVoltageRaw, OutputVoltage, "", Bytes1);
                ele.SubElementList.Add(new PDOElement(PDOEnum.Output_Voltage, OutputVoltageRaw, OutputVoltage, Ovdesc));
                pDOData.ElementList.Add(ele);

                // Byte 2 is a single-byte field scaled by 0.05. For example, raw 40 gives 2. The
                // value 0xFF gets the "Source Not support" description.
                uint Output_CurrentRaw = pdoList[2];
                string Bytes2 = "[2]";
                double Output_Current = Output_CurrentRaw * 0.05;
                string Ocdesc = "";
                if (Output_CurrentRaw == 0xFF)
                    Ocdesc = "Source Not support";

                PDOElement ele1 = new PDOElement(PDOEnum.Output_Current, Output_CurrentRaw, Output_Current, "", Bytes2);
                ele1.SubElementList.Add(new PDOElement(PDOEnum.Output_Current, Output_CurrentRaw, Output_Current, Ocdesc));
                pDOData.ElementList.Add(ele1);

                // Byte 3 holds flags: bits 2:1 give the temperature state, bit 3 the operating
                // mode and bits 7:4 are kept as reserved. Bit 0 is not decoded. For example, 0x0A
                // gives temperature 1 ("Normal") and mode 1 ("CL(set)").
                uint Real_time_Flags = pdoList[3];
                string Bytes3 = "[3]";
                uint TemperatureIndiRaw = (Real_time_Flags >> 1) & 0x3;
                uint Operating_Mode_FlagRaw = (Real_time_Flags >> 3) & 0x1;
                uint ReservedBytes = (Real_time_Flags >> 4) & 0xf;
                string Tdesc = "";
                string Odesc = "";
                string Rdesc = "";
                // The four checks cover every value a 2-bit field can take, so Tdesc always ends
                // up with one of the four texts.
                if (TemperatureIndiRaw == 0x0)
                    Tdesc = "Not_Supported";
                if (TemperatureIndiRaw == 0x1)
                    Tdesc = "Normal";
                if (TemperatureIndiRaw == 0x2)
                    Tdesc = "Warning";
                if (TemperatureIndiRaw == 0x3)
                    Tdesc = "Over_Temp";
                if (Operating_Mode_FlagRaw == 0x1)
                    Odesc = "CL(set)";
                else
                    Odesc = "CV(clear)";

                // The parent element holds the whole flag byte and its byte label. Its
                // sub-elements hold the extracted fields and their texts but no label.
                PDOElement ele2 = new PDOElement(PDOEnum.Real_time_Flags, Real_time_Flags, Real_time_Flags, "", Bytes3);
                ele2.SubElementList.Add(new PDOElement(PDOEnum.Temperature, TemperatureIndiRaw, TemperatureIndiRaw, Tdesc));
                ele2.SubElementList.Add(new PDOElement(PDOEnum.Operating_Mode_Flag, Operating_Mode_FlagRaw, Operating_Mode_FlagRaw, Odesc));
                ele2.SubElementList.Add(new PDOElement(PDOEnum.Reserved, ReservedBytes, ReservedBytes, Rdesc));
                pDOData.ElementList.Add(ele2);


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BeltaRex : DecodePayload -> PPS_Status_Data()" + ex, DebLogIdentifier.None);
            }
            return pDOData;

        }
        private PDOData GetPdolistRawData(List<byte> pdoList, uint DataSize)
        {
            // Builds a new PDOData whose only content is PdoRawData, combined little-endian from
            // pdoList[0] through pdoList[DataSize]. DataSize is therefore the highest index read,
            // not a byte count. For example, DataSize 1 with bytes 0xF4, 0x01 gives 0x01F4. The
            // loop runs from the highest index down. If DataSize is not a valid index, the first
            // access throws, the exception is logged, and PdoRawData keeps whatever value PDOData
            // starts with.
            PDOData pDOData = new PDOData("");
            try
            {
                int ByteID = (int)DataSize;
                uint rawData = 0;
                for (int i = ByteID; i >= 0; i--)
                {
                    // Each byte is shifted left by eight bits per index position and ORed in.
                    // PdoRawData is rewritten on every pass, so it always holds the bytes merged
                    // so far.
                    rawData = rawData | ((uint)pdoList[i]) << (8 * i);
                    pDOData.PdoRawData = rawData;
                }


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BeltaRex : DecodePayload -> GetPdolistRawData()" + ex, DebLogIdentifier.None);
            }
            return pDOData;
        }

        /// <summary>
        /// Country Code Message
        /// </summary>
        /// <param name="pdoList"></param>
        /// <returns></returns>
        /// 
        public PDOData Country_Code_msg(List<byte> pdoList)
        {
            PDOData pDOData = null;
            try
            {
                // Byte 0 becomes a Length element, and every later byte becomes its own
                // Country_Code element, in input order. An empty list throws at pdoList[0], the
                // exception is logged, and the PDOData comes back with no elements.
                pDOData = new PDOData("");
                if (pdoList.Count < 1)
                {
                    string msg = "Insufficient Country_Code Message";
                }
                pDOData.ElementList.Add(new PDOElement(PDOEnum.Length, pdoList[0], pdoList[0]));
                for (int i = 1; i < pdoList.Count; i++)
                {
                    pDOData.ElementList.Add(new PDOElement(PDOEnum.Country_Code, pdoList[i], pdoList[i]));

                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BeltaRex : DecodePayload -> Country_Code_msg()" + ex, DebLogIdentifier.None);
            }
            return pDOData;

        }
        public PDOData Country_Info_msg(List<byte> pdoList)
        {
            PDOData pDOData = null;
            try
            {
                // Unlike Country_Code_msg, this treats every byte, including the first, as a
                // Country_Code element and adds no Length element. An empty list gives a PDOData
                // with no elements and no exception.
                pDOData = new PDOData("");
                if (pdoList.Count < 3)
                {
                    string msg = "Insufficient Country_Info Message";
                }

                for (int i = 0; i < pdoList.Count; i++)
                {
                    pDOData.ElementList.Add(new PDOElement(PDOEnum.Country_Code, pdoList[i], pdoList[i]));

                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BeltaRex : DecodePayload -> Country_Info_msg()" + ex, DebLogIdentifier.None);
            }
            return pDOData;

        }
        /// <summary>
        /// Sink Cap Extn
        /// </summary>
        /// <param name="pdoList"></param>
        /// <returns></returns>
        /// 
        public PDOData SnkCapExt(List<byte> pdoList, uint DataSize)
        {
            PDOData pDOData = null;
            // msg is appended to the logged error text, so the short-data note set below appears
            // in the log only when decoding actually throws.
            string msg = "";
            try
            {
                // Decodes a fixed byte layout. Bytes 0 to 20 are always read, and bytes 21 to 23
                // only when at least 24 bytes are present. A payload shorter than 21 bytes throws
                // partway through. The elements appended before that point are still returned, and
                // the log entry then ends with the short-data note.
                pDOData = new PDOData("");
                if (pdoList.Count < 24)
                {
                    msg = "Insufficient Data Size in Sink Capabilities Extended Message";
                }
                pDOData = new PDOData("");


                // Bytes 1:0 and 3:2 are combined as 16-bit little-endian values and bytes 7:4 as a
                // 32-bit little-endian value. For example, bytes 0x12, 0x34 give 0x3412. These
                // values are stored under Vendor_ID, Product_ID and XID below.
                uint Snk_Catabilities_Ext_Message = ((uint)pdoList[1]) << 8 | pdoList[0];
                uint Snk_Catabilities_Ext_LED_Statemsg = ((uint)pdoList[3]) << 8 | pdoList[2];
                uint Snk_Catabilities_Ext_Len = ((uint)pdoList[7]) << 24 | ((uint)pdoList[6]) << 16 | ((uint)pdoList[5]) << 8 | pdoList[4];
                uint Snk_Cat_Ext_Mdl_Ver_msg = pdoList[8];
                uint Snk_Cat_Ext_Fir_Ver_msg = pdoList[9];
                uint Snk_Cat_Ext_HW_Ver_msg = pdoList[10];
                string Bytes11 = "[1:0]";
                string Bytes12 = "[3:2]";
                string B4_7 = "[7:4]";
                string Bytes8 = "[8]";
                string Bytes9 = "[9]";
                string Bytes10 = "[10]";
                pDOData.ElementList.Add(new PDOElement(PDOEnum.Vendor_ID, Snk_Catabilities_Ext_Message, Snk_Catabilities_Ext_Message, "", Bytes11));
                pDOData.ElementList.Add(new PDOElement(PDOEnum.Product_ID, Snk_Catabilities_Ext_LED_Statemsg, Snk_Catabilities_Ext_LED_Statemsg, "", Bytes12));
                pDOData.ElementList.Add(new PDOElement(PDOEnum.XID, Snk_Catabilities_Ext_Len, Snk_Catabilities_Ext_Len, "", B4_7));
                // Bytes 8, 9 and 10 are stored whole, in that order, under FW_Version, HW_Version
                // and SKEDB_Version, with no sub-elements.
                pDOData.ElementList.Add(new PDOElement(PDOEnum.FW_Version, Snk_Cat_Ext_Mdl_Ver_msg, Snk_Cat_Ext_Mdl_Ver_msg, "", Bytes8));
                pDOData.ElementList.Add(new PDOElement(PDOEnum.HW_Version, Snk_Cat_Ext_Fir_Ver_msg, Snk_Cat_Ext_Fir_Ver_msg, "", Bytes9));
                pDOData.ElementList.Add(new PDOElement(PDOEnum.SKEDB_Version, Snk_Cat_Ext_HW_Ver_msg, Snk_Cat_Ext_HW_Ver_msg, "", Bytes10));

                //Sink_Load_Step_load_step
                uint Sink_Load_Step_load_step = pdoList[11];
                string Bytes_10 = "[11]";
                // Bits 1:0 select the step text: 0 gives "150mA/us", 1 gives "500mA/us", and 2 and
                // 3 keep "Reserved". Bits 6:2 are taken as the reserved field, and bit 7 is not
                // decoded.
                uint Sink_Load_Step_load_stepRaw = Sink_Load_Step_load_step & 0b11;
                string Sink_Load_Step_load_stepDesc = "Reserved";
                if (Sink_Load_Step_load_stepRaw == 0x0)
                    Sink_Load_Step_load_stepDesc = "150mA/us";
                else if (Sink_Load_Step_load_stepRaw == 0x1)
                    Sink_Load_Step_load_stepDesc = "500mA/us";
                string Sink_Load_Step_ReservedDesc = "Reserved";
                uint Sink_Load_Step_ReservedRaw = ((Sink_Load_Step_load_step >> 2) & 0b11111);

                PDOElement Ele_0 = new PDOElement(PDOEnum.Load_Step, Sink_Load_Step_load_step, Sink_Load_Step_load_step, "", Bytes_10, 0x8);
                Ele_0.SubElementList.Add(new PDOElement(PDOEnum.Load_Step, Sink_Load_Step_load_stepRaw, Sink_Load_Step_load_stepRaw,
                    Sink_Load_Step_load_stepDesc, "", 0x2));
                Ele_0.SubElementList.Add(new PDOElement(PDOEnum.Reserved, Sink_Load_Step_ReservedRaw,Sink_Load_Step_ReservedRaw,
                    Sink_Load_Step_ReservedDesc, "", 0x6));
                pDOData.ElementList.Add(Ele_0);

                // Bytes 13:12 form one 16-bit little-endian value. The four fields below are cut
                // from it. Bytes 0x54, 0x28 give 0x2854, which is used as the worked example in
                // the following comments.
                uint Sink_Load_Characteristics_Sink_Load_Characteristics = (((uint)pdoList[13]) << 8) | pdoList[12];

                string Bytes_12 = "[13:12]";
                string P1desc = "";
                string P2desc = "";
                string P3desc = "";
                string P4desc = "";
                // Bits 4:0 hold the overload percent. In the example 0x2854 they are 20, which
                // becomes 200.
                uint Sink_Load_Characteristics_OL_percent = Sink_Load_Characteristics_Sink_Load_Characteristics & 0x1f;
                // Scaled by 10. For example, raw 20 gives 200. Raw values above 25 are reported
                // as 250 instead of being scaled.
                double OL_percent = (Sink_Load_Characteristics_OL_percent * 10);
                if (Sink_Load_Characteristics_OL_percent > 0x19)
                    OL_percent = 250;
                P1desc = "OL_percent(" + OL_percent.ToString("#0.##") + "%);";
                // Bits 10:5 are scaled by 0.02. In the example 0x2854 they are 2, giving 0.04,
                // which is formatted to at most three decimals.
                uint Sink_Load_Characteristics_OL_Period = (Sink_Load_Characteristics_Sink_Load_Characteristics >> 5) & 0b111111;
                double OL_period = Sink_Load_Characteristics_OL_Period * 0.02;
                P2desc = "OL_period(" + OL_period.ToString("#0.###") + "s);";
                // Bits 14:11 hold the duty cycle. In the example 0x2854 they are 5, which becomes
                // 25.
                uint Sink_Load_Characteristics_Duty_Cycle = (Sink_Load_Characteristics_Sink_Load_Characteristics >> 11) & 0b1111;
                // Scaled by 5. For example, raw 10 gives 50.
                double DutyCycle = (Sink_Load_Characteristics_Duty_Cycle * 5);
                P3desc = "DutyCycle%:(" + DutyCycle.ToString("#0.##") + "%);";
                // Bit 15 is a single flag and is shown unscaled. It is 0 in the example.
                uint Sink_Load_Characteristics_VbusDrop = (Sink_Load_Characteristics_Sink_Load_Characteristics >> 15) & 0b1;
                P4desc = "VbusDrop:(" + Sink_Load_Characteristics_VbusDrop.ToString() + ");";
                // The parent element comes from getSnkLoadCharac, called with the whole 16-bit
                // value and its byte label. The four field sub-elements are added to it next.
                PDOElement Ele_1 = getSnkLoadCharac(Sink_Load_Characteristics_Sink_Load_Characteristics, Bytes_12);

                // Each sub-element keeps the raw field next to its scaled value. The text ends in
                // a semicolon so that the four descriptions read as one list.
                Ele_1.SubElementList.Add(new PDOElement(PDOEnum.Overload_percent, Sink_Load_Characteristics_OL_percent,
                    OL_percent, P1desc));

                Ele_1.SubElementList.Add(new PDOElement(PDOEnum.Overload_Time, Sink_Load_Characteristics_OL_Period,
                    OL_period, P2desc));

                Ele_1.SubElementList.Add(new PDOElement(PDOEnum.Duty_Cycle, Sink_Load_Characteristics_Duty_Cycle,
                    DutyCycle, P3desc));

                Ele_1.SubElementList.Add(new PDOElement(PDOEnum.VbusDrop, Sink_Load_Characteristics_VbusDrop,
                    Sink_Load_Characteristics_VbusDrop, P4desc));
                pDOData.ElementList.Add(Ele_1);


                // compliance-report
                uint Sink_Compliance_Mask_Reporting=pdoList[14];
                string Bytes_14 = "[14]";
                // Byte 14 holds three single-bit flags in bits 0, 1 and 2. Bits 7:3 are kept
                // together as a reserved field.
                uint Sink_Compliance_Mask_ReportingLPS = Sink_Compliance_Mask_Reporting & 0x01;
                uint Sink_Compliance_Mask_ReportingPS1 = (Sink_Compliance_Mask_Reporting >> 1) & 0x01;
                uint Sink_Compliance_Mask_ReportingPS2 = (Sink_Compliance_Mask_Reporting >> 2) & 0x01;
                uint Sink_Compliance_Mask_ReportingReservedBytes = (Sink_Compliance_Mask_Reporting >> 3) & 0x1f;
                string Sink_Compliance_Mask_ReportingLPSdesc = "";
                string Sink_Compliance_Mask_ReportingPS1Desc = "";
                string Sink_Compliance_Mask_ReportingPS2Desc = "";
                // A text is set only for flags that are 1, so clear flags get empty descriptions.
                // The PS1 and PS2 texts start with "; " so that they read as a continuation of the
                // LPS text.
                if (Sink_Compliance_Mask_ReportingLPS == 0x01)
                    Sink_Compliance_Mask_ReportingLPSdesc = "LPSComplaint(Set)";
                if (Sink_Compliance_Mask_ReportingPS1 == 0x01)
                    Sink_Compliance_Mask_ReportingPS1Desc = "; PS1Complaint(Set)";
                if (Sink_Compliance_Mask_ReportingPS2 == 0x01)
                    Sink_Compliance_Mask_ReportingPS2Desc = "; PS2Complaint(Set)";
                PDOElement Ele_2 = new PDOElement(PDOEnum.Compliance, Sink_Compliance_Mask_Reporting, Sink_Compliance_Mask_Reporting, "", Bytes_14, 0x0);
                Ele_2.SubElementList.Add(new PDOElement(PDOEnum.LPS, Sink_Compliance_Mask_ReportingLPS, Sink_Compliance_Mask_ReportingLPS,
                    Sink_Compliance_Mask_ReportingLPSdesc, "", 0x0));
                Ele_2.SubElementList.Add(new PDOElement(PDOEnum.PS1, Sink_Compliance_Mask_ReportingPS1, Sink_Compliance_Mask_ReportingPS1,
                    Sink_Compliance_Mask_ReportingPS1Desc, "", 0x0));
                Ele_2.SubElementList.Add(new PDOElement(PDOEnum.PS2, Sink_Compliance_Mask_ReportingPS2, Sink_Compliance_Mask_ReportingPS2,
                    Sink_Compliance_Mask_ReportingPS2Desc, "", 0x0));
                Ele_2.SubElementList.Add(new PDOElement(PDOEnum.Reserved, Sink_Compliance_Mask_ReportingReservedBytes,Sink_Compliance_Mask_ReportingReservedBytes,
                   "Reserved Bytes", "", 0x0));

                pDOData.ElementList.Add(Ele_2);

                uint Touch_TempRaw = pdoList[15];
                string Bytes_15 = "[15]";
                string State11 = "Reserved";
                if (Touch_TempRaw==0x00)
                    State11 = "Not Applicable";
                if (Touch_TempRaw == 0x01)
                    State11 = "default";         
                if (Touch_TempRaw==0x02)
                    State11 = "TS1";
                if (Touch_TempRaw == 0x03)
                    State11 = "TS2";
                string Touch_TempDesc = "TT:Temp("+State11+")";
                // Byte 15 is stored whole with its byte label and an empty description, and it has
                // no sub-elements.
                pDOData.ElementList.Add(new PDOElement(PDOEnum.Touch_Temp, Touch_TempRaw, Touch_TempRaw,
                    "",Bytes_15));

                uint Battery_Information = pdoList[16];
                string Bytes_16 = "[16]";
                // The high nibble of byte 16 is the hot-swap count and the low nibble the fixed
                // count. For example, 0x21 gives "HS:(2)" and "FB:(1)".
                uint Battery_InfoHotSwap = (Battery_Information >> 4) & 0b1111;
                uint Battery_InfoFixed = Battery_Information & 0b1111;
                string HotSwup = "HS:(" + Battery_InfoHotSwap.ToString() + ")";
                string Fixed = "FB:(" + Battery_InfoFixed.ToString() + ")";

                PDOElement Ele_3 = new PDOElement(PDOEnum.BatteryInfo, Battery_Information, Battery_Information, "", Bytes_16);
                Ele_3.SubElementList.Add(new PDOElement(PDOEnum.Hot_Swap_Batteries, Battery_InfoHotSwap, Battery_InfoHotSwap,
                    HotSwup));
                Ele_3.SubElementList.Add(new PDOElement(PDOEnum.Fixed_Batteries, Battery_InfoFixed, Battery_InfoFixed,
                    Fixed));
                pDOData.ElementList.Add(Ele_3);


                //..SinkModes------------------------------
                string Desc1 = "";
                string Desc2 = "";
                string Desc3 = "";
                string Desc4 = "";
                string Desc5 = "";
                string Desc6 = "";

                // Bits 0 to 5 of byte 17 are independent flags, and bits 7:6 are reserved. For
                // example, 0x23 sets bits 0, 1 and 5, which give "PPS charging supported", "VBus
                // powered" and "AVS Supported". The texts for the other flags stay empty.
                uint SinkModes = pdoList[17];
                string Bytes18 = "[17]";
                uint SinkModesPPSCharg = SinkModes & 0b1;
                uint SinkModesVBusPowered = (SinkModes >> 1) & 0b1;
                uint SinkModesACSuppPowered = (SinkModes >> 2) & 0b1;
                uint SinkModesBatteryPowered = (SinkModes >> 3) & 0b1;
                uint SinkModesBatteryEss = (SinkModes >> 4) & 0b1;
                uint SinkModesAVS_Spported = (SinkModes >> 5) & 0b1;
                uint SinkModesReservedBytes = (SinkModes >> 6) & 0b11;
                if (SinkModesPPSCharg == 0x1)
                    Desc1 = "PPS charging supported";
                if (SinkModesVBusPowered == 0x1)
                    Desc2 = "VBus powered";
                if (SinkModesACSuppPowered == 0x1)
                    Desc3 = "Mains powered";
                if (SinkModesBatteryPowered == 0x1)
                    Desc4 = "Battery powered";
                if (SinkModesBatteryEss == 0x1)
                    Desc5 = "Battery essential unlimited";
                if (SinkModesAVS_Spported == 0x1)
                    Desc6 = "AVS Supported";

                PDOElement Ele_5 = new PDOElement(PDOEnum.SinkModes, SinkModes, SinkModes, "", Bytes18);
                Ele_5.SubElementList.Add(new PDOElement(PDOEnum.PPS_Charging_Sup, SinkModesPPSCharg, SinkModesPPSCharg,
                    Desc1));
                Ele_5.SubElementList.Add(new PDOElement(PDOEnum.VBus_Powered, SinkModesVBusPowered, SinkModesVBusPowered,
                    Desc2));
                Ele_5.SubElementList.Add(new PDOElement(PDOEnum.Ac_Supply_Powered, SinkModesACSuppPowered, SinkModesACSuppPowered,
                    Desc3));
                Ele_5.SubElementList.Add(new PDOElement(PDOEnum.Battery_Powered, SinkModesBatteryPowered, SinkModesBatteryPowered,
                    Desc4));
                Ele_5.SubElementList.Add(new PDOElement(PDOEnum.Battery_Ess_Unlimited, SinkModesBatteryEss, SinkModesBatteryEss,
                    Desc5));
                Ele_5.SubElementList.Add(new PDOElement(PDOEnum.AVS_Supported, SinkModesAVS_Spported, SinkModesAVS_Spported,
                    Desc6));
                Ele_5.SubElementList.Add(new PDOElement(PDOEnum.Reserved, SinkModesReservedBytes, SinkModesReservedBytes,
                   "Reserved Bytes", "", 0x0));
                pDOData.ElementList.Add(Ele_5);

                uint Sink_Min_PDP_Minimum_PDP = pdoList[18];
                string Bytes_18 = "[18]";
                // Bytes 18, 19 and 20 share one layout: the low seven bits hold the value and bit
                // 7 is reserved. For example, 0x8F splits into 15 and 1. Their sub-elements carry
                // neither a description nor a label.
                uint Sink_Min_PDP_MinimumRaw = Sink_Min_PDP_Minimum_PDP & 0x7f;
                uint Sink_Min_PDP_MinimumReserved = (Sink_Min_PDP_Minimum_PDP >> 7) & 0b1;

                PDOElement Ele_6 = new PDOElement(PDOEnum.Snk_Min_PDP, Sink_Min_PDP_Minimum_PDP,Sink_Min_PDP_Minimum_PDP, "", Bytes_18);
                Ele_6.SubElementList.Add(new PDOElement(PDOEnum.Snk_Min_PDP, Sink_Min_PDP_MinimumRaw, Sink_Min_PDP_MinimumRaw));

                Ele_6.SubElementList.Add(new PDOElement(PDOEnum.Reserved, Sink_Min_PDP_MinimumReserved, Sink_Min_PDP_MinimumReserved));
                pDOData.ElementList.Add(Ele_6);

                // SinkOperating PDP
                uint Sink_Opr_PDP_Operational_PDP =pdoList[19];
                string Bytes_19 = "[19]";
                uint Sink_Min_PDP_OperationalRaw = Sink_Opr_PDP_Operational_PDP & 0x7f;
                uint Sink_Min_PDP_OperationalReserved = (Sink_Opr_PDP_Operational_PDP >> 7) & 0b1;

                PDOElement Ele_7 = new PDOElement(PDOEnum.Snk_Opr_PDP, Sink_Opr_PDP_Operational_PDP, Sink_Opr_PDP_Operational_PDP, "", Bytes_19);
                Ele_7.SubElementList.Add(new PDOElement(PDOEnum.Snk_Opr_PDP, Sink_Min_PDP_OperationalRaw, Sink_Min_PDP_OperationalRaw));

                Ele_7.SubElementList.Add(new PDOElement(PDOEnum.Reserved, Sink_Min_PDP_OperationalReserved, Sink_Min_PDP_OperationalReserved));
                pDOData.ElementList.Add(Ele_7);

                uint Sink_Max_PDP_Maximum_PDP = pdoList[20];
                string Bytes_20 = "[20]";
                uint Sink_Min_PDP_MaximumRaw = Sink_Max_PDP_Maximum_PDP & 0x7f;
                uint Sink_Min_PDP_MaximumReserved = (Sink_Max_PDP_Maximum_PDP >> 7) & 0b1;

                PDOElement Ele_8 = new PDOElement(PDOEnum.Snk_Max_PDP, Sink_Max_PDP_Maximum_PDP, Sink_Max_PDP_Maximum_PDP, "", Bytes_20);
                Ele_8.SubElementList.Add(new PDOElement(PDOEnum.Snk_Max_PDP, Sink_Min_PDP_MaximumRaw, Sink_Min_PDP_MaximumRaw));

                Ele_8.SubElementList.Add(new PDOElement(PDOEnum.Reserved, Sink_Min_PDP_MaximumReserved, Sink_Min_PDP_MaximumReserved));
                pDOData.ElementList.Add(Ele_8);

                //New Profile
                if (pdoList.Count > 23)
                {
                    uint EPR_Snk_Min_PDP_Minimum_PDP = pdoList[21];
                    string Bytes_21 = "[21]";
                    pDOData.ElementList.Add(new PDOElement(PDOEnum.EPR_Snk_Min_PDP, EPR_Snk_Min_PDP_Minimum_PDP, EPR_Snk_Min_PDP_Minimum_PDP, "", Bytes_21));

                    uint EPR_Snk_Opr_PDP_Operational_PDP = pdoList[22];
                    string Bytes_22 = "[22]";
                    pDOData.ElementList.Add(new PDOElement(PDOEnum.EPR_Snk_Opr_PDP, EPR_Snk_Opr_PDP_Operational_PDP, EPR_Snk_Opr_PDP_Operational_PDP, "", Bytes_22));

                    uint EPR_Snk_Max_PDP_Maximum_PDP = pdoList[23];
                    string Bytes_23 = "[23]";
                    pDOData.ElementList.Add(new PDOElement(PDOEnum.EPR_Snk_Max_PDP, EPR_Snk_Max_PDP_Maximum_PDP, EPR_Snk_Max_PDP_Maximum_PDP, "", Bytes_23));

                }
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BeltaRex : DecodePayload -> SnkCapExt()" + ex + msg, DebLogIdentifier.None);
            }
            return pDOData;

        }
        // EPR Mode Data Object
        private List<PDOData> GetEPRMode_PdoDataList(List<UInt32> pdoList, PDMessage msg)
        {

            // Produces one PDOData for each 32-bit word, in input order. Each one holds exactly
            // three elements: Action, Data and Reserved. msg.msgTypeSec is overwritten for every
            // word, so after the loop it reflects the last word's action. An empty list leaves msg
            // untouched and returns an empty list.
            List<PDOData> ePDOList = new List<PDOData>();
            PDOData pdoData = null;
            try
            {
                for (int i = 0; i < pdoList.Count; i++)
                {
                    pdoData = new PDOData("");
                    // The word splits into bits 31:24 (action), 23:16 (data) and 15:0 (reserved).
                    // For example, 0x04030000 gives action 4, data 3 and reserved 0.
                    uint action = (pdoList[i] >> 24) & 0xff;
                    uint rdoPosition = (pdoList[i] >> 16) & 0xff;
                    uint reserved = pdoList[i] & 0xffff;

                    pdoData.PdoRawData = pdoList[i];

                    string bytesAction = "[31:24]";
                    string bytesRdo = "[23:16]";
                    string bytesReserved = "[15:0]";

                    PDOEnum actionEnum = PDOEnum.Reserved;
                    string message = "";

                    // Actions 1 to 5 map to Enter, EnterAcknowledged, EnterSucceeded, EnterFailed
                    // and Exit. Action 0 and actions 6 to 255 fall through to Reserved, and both
                    // the enum and msg.msgTypeSec are set to match.
                    if (action == 1)
                    {
                        actionEnum = PDOEnum.Enter;
                        msg.msgTypeSec = MsgTypeSec.Enter;
                    }
                    else if (action == 2)
                    {
                        actionEnum = PDOEnum.EnterAcknowledged;
                        msg.msgTypeSec = MsgTypeSec.Enter_Acknowledged;
                    }
                    else if (action == 3)
                    {
                        actionEnum = PDOEnum.EnterSucceeded;
                        msg.msgTypeSec = MsgTypeSec.Enter_Succeeded;
                    }
                    else if (action == 4)
                    {
                        actionEnum = PDOEnum.EnterFailed;
                        msg.msgTypeSec = MsgTypeSec.Enter_Failed;
                    }
                    else if (action == 5)
                    {
                        actionEnum = PDOEnum.Exit;
                        msg.msgTypeSec = MsgTypeSec.Exit;
                    }
                    else
                    {
                        actionEnum = PDOEnum.Reserved;
                        msg.msgTypeSec = MsgTypeSec.RESERVED;
                    }

                    // In both branches the description is the declared name of actionEnum, because
                    // the else branch runs only when actionEnum is already Reserved.
                    if (actionEnum != PDOEnum.Reserved)
                    {
                        pdoData.ElementList.Add(new PDOElement(PDOEnum.Action, action, action, actionEnum.DeclaredName(), bytesAction));
                    }
                    else
                    {
                        pdoData.ElementList.Add(new PDOElement(PDOEnum.Action, action, action, PDOEnum.Reserved.DeclaredName(), bytesAction));
                    }


                    // cause
                    if (rdoPosition == 0x00)
                    {
                        message = "Unknown cause";
                    }
                    else if (rdoPosition == 0x01)
                    {
                        message = "Cable not EPR capable";
                    }
                    else if (rdoPosition == 0x02)
                    {
                        message = "Source failed to become VCONN source";
                    }
                    else if (rdoPosition == 0x03)
                    {
                        message = "EPR Mode Capable bit not set in RDO";
                    }
                    else if (rdoPosition == 0x04)
                    {
                        message = "Source unable to enter EPR Mode at this time";
                    }
                    else if (rdoPosition == 0x05)
                    {
                        message = "EPR Mode Capable bit not set in PDO";
                    }
                    else
                    {
                        message = "Reserved";
                    }


                    // The description of the data byte depends on the action. Enter labels it as
                    // the operational PDP. EnterFailed joins the action name, " - " and the cause,
                    // so 0x04030000 gives the EnterFailed name followed by " - EPR Mode Capable
                    // bit not set in RDO". Every other action shows the Reserved name.
                    if (actionEnum == PDOEnum.Enter)
                    {

                        //Here rdo position contains power data object
                        pdoData.ElementList.Add(new PDOElement(PDOEnum.Data, rdoPosition, rdoPosition, "EPR Sink Operational PDP", bytesRdo));
                    }
                    else if (actionEnum == PDOEnum.EnterFailed)
                    {
                        string failedDesc = actionEnum.DeclaredName() + " - " + message;
                        pdoData.ElementList.Add(new PDOElement(PDOEnum.Data, rdoPosition, rdoPosition, failedDesc, bytesRdo));
                    }
                    else
                    {
                        pdoData.ElementList.Add(new PDOElement(PDOEnum.Data, rdoPosition, rdoPosition, PDOEnum.Reserved.DeclaredName(), bytesRdo));
                    }


                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, reserved, reserved, PDOEnum.Reserved.DeclaredName(), bytesReserved));


                    // The object's summary names the decoded action, so a list of several objects
                    // can be told apart by action.
                    pdoData.PdoDesc = "EPR Mode Data Object --> " + actionEnum.DeclaredName();
                    ePDOList.Add(pdoData);

                }
            }
            catch (Exception ex)
            {
                // After an exception the list keeps every object added before the failing word.
                // The object being built at that moment is not included.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BeltaRex : UsbPDHelper -> GetEPRMode_PdoDataList() -> ", ex);
            }
            return ePDOList;
        }

        /// <summary>
        /// Source Info
        /// </summary>
        /// <param name="pdoList"></param>
        /// <returns></returns>
        /// 

        private List<PDOData> GetSourceInfo_PdoDataList(List<UInt32> pdoList)
        {
            // Only the first two words are decoded, each with its own layout. Any later words are
            // skipped, and an empty list returns an empty list. Both objects get the same summary
            // text, and each element's description repeats its bit-range label.
            List<PDOData> ePDOList = new List<PDOData>();
            PDOData pdoData = null;
            try
            {

                for (int i = 0; i < pdoList.Count; i++)
                {
                    if (i == 0)
                    {
                        pdoData = new PDOData("");
                        pdoData.PdoRawData = pdoList[i];
                        // Word 0 layout: bit 31 is the port type, bits 30:24 are reserved, and
                        // three 8-bit PDP fields follow in bits 23:16, 15:8 and 7:0. For example,
                        // 0x80C86432 gives port type 1, maximum 200, present 100 and reported 50,
                        // all unscaled.
                        uint portType = (pdoList[i] >> 31) & 1;
                        uint reserved = (pdoList[i] >> 24) & 0x7F;
                        uint portMaxPDP = (pdoList[i] >> 16) & 0xFF;
                        uint portPresentPDP = (pdoList[i] >> 8) & 0xFF;
                        uint portReportedPDP = pdoList[i] & 0xFF;

                        string bytesPortTypeDesc = "[31]";
                        string bytesResrvd = "[30:24]";
                        string bytesMaxPDP = "[23:16]";
                        string bytesPresentPDP = "[15:8]";
                        string bytesReportedPDP = "[7:0]";

                        pdoData.ElementList.Add(new PDOElement(PDOEnum.PortType, portType, portType, bytesPortTypeDesc, bytesPortTypeDesc));
                        pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, reserved, reserved, bytesResrvd, bytesResrvd));
                        pdoData.ElementList.Add(new PDOElement(PDOEnum.PortMaximumPDP, portMaxPDP, portMaxPDP, bytesMaxPDP, bytesMaxPDP));
                        pdoData.ElementList.Add(new PDOElement(PDOEnum.PortPresentPDP, portPresentPDP, portPresentPDP, bytesPresentPDP, bytesPresentPDP));
                        pdoData.ElementList.Add(new PDOElement(PDOEnum.PortReportedPDP, portReportedPDP, portReportedPDP, bytesReportedPDP, bytesReportedPDP));

                        pdoData.PdoDesc = "Source Info Data Object";
                        ePDOList.Add(pdoData);
                    }
                    else if (i == 1)
                    {
                        pdoData = new PDOData("");
                        pdoData.PdoRawData = pdoList[i];
                        //DPS Port
                        uint portType = (pdoList[i] >> 31) & 0x1;
                        uint dpsPort = (pdoList[i] >> 30) & 0x1;
                        uint reserved = (pdoList[i] >> 18) & 0xFFF;
                        uint portMaxPDP = (pdoList[i] >> 9) & 0x1FF;
                        uint portGuranateedPDP = (pdoList[i] & 0x1FF);

                        // Both 9-bit fields are scaled by 0.5 and stored as the element's second
                        // value, next to the raw field. For example, 0x19096 gives maximum raw
                        // 200, which becomes 100, and guaranteed raw 150, which becomes 75.
                        double maximumPDPInV = portMaxPDP * 0.5;
                        double guranteedPDPInV = portGuranateedPDP * 0.5;

                        string bytesPortTypeDesc = "[31]";
                        string bytesDpsDesc = "[30]";
                        string bytesResrvd = "[29:18]";
                        string bytesMaxPDP = "[17:9]";
                        string bytesGuaranteedPDP = "[8:0]";

                        pdoData.ElementList.Add(new PDOElement(PDOEnum.PortType, portType, portType, bytesPortTypeDesc, bytesPortTypeDesc));
                        pdoData.ElementList.Add(new PDOElement(PDOEnum.DPS_Port, dpsPort, dpsPort, bytesDpsDesc, bytesDpsDesc));
                        pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, reserved, reserved, bytesResrvd, bytesResrvd));
                        pdoData.ElementList.Add(new PDOElement(PDOEnum.PortMaximumPDP, portMaxPDP, maximumPDPInV, bytesMaxPDP, bytesMaxPDP));
                        pdoData.ElementList.Add(new PDOElement(PDOEnum.PortGuaranteedPDP, portGuranateedPDP, guranteedPDPInV, bytesGuaranteedPDP, bytesGuaranteedPDP));
                        pdoData.PdoDesc = "Source Info Data Object";

                        ePDOList.Add(pdoData);
                    }
                }
            }
            catch (Exception ex)
            {
                // After an exception the list keeps whichever of the two objects were completed
                // before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BeltaRex : UsbPDHelper -> GeSourceInfo_PdoDataList() -> ", ex);
            }
            return ePDOList;
        }
    }
}
