/*
 * Turns raw USB Power Delivery message payloads into lists of PDOData records, where each
 * PDOElement holds one field's raw value, its scaled value, display text and a bit-range label.
 * GetPdoDataList is the entry point. It packs the payload bytes into little-endian 32-bit words
 * and, by message type, passes them to the source-capability, request, EPR request or EPR
 * source-capability decoder. For source capabilities it also replaces the shared UsbPDHelper list
 * that belongs to the sender. GetEPRRequest_PdoDataList reads the shared EPR source-capability
 * lists in UsbPDHelper to learn what kind of supply the requested object position points at, so
 * whatever those lists hold when it runs decides the bit layout it uses. Small helpers render
 * flags as True/False and scaled values with a unit suffix, and most methods log any exception and
 * return what they built before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;

namespace SelvaDex
{
    /// <summary>
    /// This class would be using for decoding BRIVATRA payload.
    /// </summary>
    public partial class DecodePayload
    {
        /// <summary>
        /// This function would be creating PDOData list from pdo list and returns created list.
        /// </summary>
        /// <param name="pdoList">list of uint containing pdo data</param>
        /// <returns></returns>
        private List<PDOData> GetEPRRequest_PdoDataList(List<uint> pdoList, uint specRev, bool isTestermsg)
        {
            // Decodes an EPR request payload. Word 0 is decoded with a layout picked from the
            // supply type behind its object position. Word 1 is handed to DecodeSourceCapPayload
            // together with pdoDataList. Any later words are stored raw with no elements. Records
            // are added in payload order, and an empty pdoList returns an empty list.
            List<PDOData> pdoDataList = new List<PDOData>();
            try
            {
                for (int ind = 0; ind < pdoList.Count; ind++)
                {
                    if (ind == 0) //index 0 has to be EPR_Request
                    {
                        PDOData pdoData = new PDOData("");
                        // Keeps the untouched 32-bit word so the raw value stays available next to
                        // the decoded fields.
                        pdoData.PdoRawData = pdoList[ind];

                        uint objPos11;
                        // This object position is used only for the capability lookup. By default
                        // only bits 30:28 (mask 0x7) are used, and specRev 2 uses all four bits
                        // 31:28. Example: word 0x90000000 gives 1 with the 3-bit mask and 9 with
                        // the 4-bit mask.
                        objPos11 = ((pdoList[ind] >> 28) & 0x7);
                        if (specRev == 2)
                            objPos11 = ((pdoList[ind] >> 28) & 0xF);

                        PDOElement EPRRdoObj = null;
                        // Looks up the supply type at that position in the device's EPR
                        // source-capability list and returns the matching element in EPRRdoObj;
                        // that element is read later to choose between the two augmented layouts.
                        PowerSupplyType PdoType = Get_Supplytype_PDOind(UsbPDHelper.m_DUT_EPR_src_capList, objPos11, true, out EPRRdoObj);
                        // When the tester's EPR capability list is non-empty and the message is
                        // not from the tester, the lookup is repeated against the tester's list,
                        // replacing both PdoType and EPRRdoObj.
                        if (UsbPDHelper.m_Tester_EPR_src_capList.Count > 0)
                        {
                            if (!isTestermsg)
                                PdoType = Get_Supplytype_PDOind(UsbPDHelper.m_Tester_EPR_src_capList, objPos11, true, out EPRRdoObj);
                        }
                        // Fixed and variable supplies share one layout: two 10-bit current fields
                        // under flag bits 27:22. Both are scaled by 10/1000.0, so a raw operating
                        // field of 300 becomes 3.0 and is shown with an A suffix.
                        if (PdoType == PowerSupplyType.Fixed_Supply || PdoType == PowerSupplyType.Variable)
                        {
                            uint objectPos;
                            uint giveBackFlag;
                            uint capMismatch;
                            uint uSBCommsCapable;
                            uint uSBSuspendSupport;
                            uint UnChunkedExtMessageSup;
                            uint EPRModeCapable;
                            uint reserved;
                            uint reserved2;
                            uint opCurrent;
                            uint minCurrent;
                            double opCurrentDec;
                            double minCurrentDec;

                            // The position stored in the record always uses all four bits 31:28,
                            // whatever specRev is, unlike the lookup value above.
                            objectPos = ((pdoList[ind] >> 28) & 0xF);
                            giveBackFlag = ((pdoList[ind] >> 27) & 0x1);
                            capMismatch = ((pdoList[ind] >> 26) & 0x1);
                            uSBCommsCapable = ((pdoList[ind] >> 25) & 0x1);
                            uSBSuspendSupport = ((pdoList[ind] >> 24) & 0x1);
                            UnChunkedExtMessageSup = ((pdoList[ind] >> 23) & 0x1);
                            EPRModeCapable = ((pdoList[ind] >> 22) & 0x1);
                            // reserved takes two bits starting at bit 22 and is shown only when
                            // specRev is not 2; reserved2 takes bits 21:20 and is shown only for
                            // specRev 2.
                            reserved = ((pdoList[ind] >> 22) & 0x3);
                            reserved2 = ((pdoList[ind] >> 20) & 0x3);
                            opCurrent = ((pdoList[ind] >> 10) & 0x3FF);
                            minCurrent = (pdoList[ind] & 0x3FF);
                            // Example: raw 150 gives 1.5 and the largest raw value 1023 gives
                            // 10.23. The product is formed in uint before the double division, and
                            // 1023 * 10 is far from overflowing.
                            opCurrentDec = (opCurrent * 10) / 1000.0;
                            minCurrentDec = (minCurrent * 10) / 1000.0;

                            // These strings only label bit ranges for display; the values
                            // themselves come from the shifts and masks above.
                            string Op_Position = "[31:28]";
                            string GiveBackFlag_BitPos = "[27]";
                            string CapMismatch_BitPos = "[26]";
                            string USBCommcsCapable_BitPos = "[25]";
                            string USBSuspendSupport_BitPos = "[24]";
                            string UnchunkedMsgSup_BitPos = "[23]";
                            string EPRModeCapable_BitPos = "[22]";
                            string Reserved_Supp_BitPos = "[23:21]";
                            string Reserved_BitPos = "[21:20]";
                            string Operational_Current_BitPos = "[19:10]";
                            string Min_Current_BitPos = "[9:0]";
                            // Label for the low 10-bit field in PdoDesc; it switches to the
                            // minimum wording when the give-back flag is set.
                            string MinCurrDesc = "MaxCurrent = ";

                            // The give-back flag decides what the low 10 bits mean: 0 stores them
                            // as Max_Current and 1 stores them as Min_Current. The PdoDesc wording
                            // follows the same choice.
                            if (giveBackFlag == 0)
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.Max_Current, minCurrent, minCurrentDec, DecValuetoString(minCurrentDec, "A"), Min_Current_BitPos));
                            else
                            {
                                MinCurrDesc = "MinCurrent = ";
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.Min_Current, minCurrent, minCurrentDec, DecValuetoString(minCurrentDec, "A"), Min_Current_BitPos));
                            }
                            pdoData.ElementList.Add(new PDOElement(PDOEnum.Operational_Current, opCurrent, opCurrentDec, DecValuetoString(opCurrentDec, "A"), Operational_Current_BitPos));
                            // Revision 2 adds a two-bit reserved field plus the EPR-mode and
                            // unchunked flags, giving 10 elements in total; other revisions add
                            // one reserved element instead, giving 8.
                            if (specRev == 2)
                            {
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, reserved2, reserved2, "", Reserved_BitPos));
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.EPRModeCapable, EPRModeCapable, EPRModeCapable, BitValuetoString(EPRModeCapable), EPRModeCapable_BitPos));
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.Unchunked_Extended_Msg_Support, UnChunkedExtMessageSup, UnChunkedExtMessageSup, BitValuetoString(UnChunkedExtMessageSup), UnchunkedMsgSup_BitPos));
                            }
                            else
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, reserved, reserved, "", Reserved_Supp_BitPos));
                            pdoData.ElementList.Add(new PDOElement(PDOEnum.No_USB_Suspend, uSBSuspendSupport, uSBSuspendSupport, BitValuetoString(uSBSuspendSupport), USBSuspendSupport_BitPos));
                            pdoData.ElementList.Add(new PDOElement(PDOEnum.USB_Communications_Capable, uSBCommsCapable, uSBCommsCapable, BitValuetoString(uSBCommsCapable), USBCommcsCapable_BitPos));
                            pdoData.ElementList.Add(new PDOElement(PDOEnum.Capability_Mismatch, capMismatch, capMismatch, BitValuetoString(capMismatch), CapMismatch_BitPos));
                            pdoData.ElementList.Add(new PDOElement(PDOEnum.Give_Back_Flag, giveBackFlag, giveBackFlag, BitValuetoString(giveBackFlag), GiveBackFlag_BitPos));
                            pdoData.ElementList.Add(new PDOElement(PDOEnum.Object_Position, objectPos, objectPos, "", Op_Position));
                            // Example: position 2, operating raw 300, low field raw 100 and
                            // give-back 0 give "PDO#2; OpCurrent = 3A; MaxCurrent = 1A", because
                            // "#0.##" drops trailing zeros.
                            pdoData.PdoDesc = "PDO#" + objectPos.ToString() + "; OpCurrent = " + opCurrentDec.ToString("#0.##") + "A; " + MinCurrDesc + minCurrentDec.ToString("#0.##") + "A";
                        }
                        else if (PdoType == PowerSupplyType.Battery)
                        {
                            uint objectPos;
                            uint giveBackFlag;
                            uint capMismatch;
                            uint uSBCommsCapable;
                            uint uSBSuspendSupport;
                            uint UnChunkedExtMessageSup;
                            uint EPRModeCapable;
                            uint reserved;
                            uint reserved2;
                            uint operational_Power;
                            uint max_Power;
                            double operational_Power_Dec;
                            double max_Power_Dec;

                            // The battery layout keeps the same flag bits but holds two 10-bit
                            // power fields at 0.25 per count. Example: raw 240 becomes 60 and is
                            // shown with a W suffix.
                            objectPos = ((pdoList[ind] >> 28) & 0xF);
                            giveBackFlag = ((pdoList[ind] >> 27) & 0x1);
                            capMismatch = ((pdoList[ind] >> 26) & 0x1);
                            uSBCommsCapable = ((pdoList[ind] >> 25) & 0x1);
                            uSBSuspendSupport = ((pdoList[ind] >> 24) & 0x1);
                            UnChunkedExtMessageSup = ((pdoList[ind] >> 23) & 0x1);
                            EPRModeCapable = ((pdoList[ind] >> 22) & 0x1);
                            reserved = ((pdoList[ind] >> 22) & 0x3);
                            // Here reserved2 takes four bits 23:20 (mask 0xF) and appears only
                            // outside revision 2.
                            reserved2 = ((pdoList[ind] >> 20) & 0xF);
                            operational_Power = ((pdoList[ind] >> 10) & 0x3FF);
                            max_Power = (pdoList[ind] & 0x3FF);
                            operational_Power_Dec = (operational_Power * 0.25);
                            max_Power_Dec = (max_Power * 0.25);

                            string Op_Position = "[31:28]";
                            string GiveBackFlag_BitPos = "[27]";
                            string CapMismatch_BitPos = "[26]";
                            string USBCommcsCapable_BitPos = "[25]";
                            string USBSuspendSupport_BitPos = "[24]";
                            string UnchunkedMsgSup_BitPos = "[23]";
                            string EPRModeCapable_BitPos = "[22]";
                            string Reserved_BitPos = "[21:20]";
                            string Operational_Power_BitPos = "[9:0]";
                            string Max_Power_BitPos = "[19:10]";

                            // Max power goes in before operational power, and each element carries
                            // the raw count, the scaled value and "W" text.
                            pdoData.ElementList.Add(new PDOElement(PDOEnum.Max_Power, max_Power, max_Power_Dec, DecValuetoString(max_Power_Dec, "W"), Max_Power_BitPos));
                            pdoData.ElementList.Add(new PDOElement(PDOEnum.Operational_Power, operational_Power, operational_Power_Dec, DecValuetoString(operational_Power_Dec, "W"), Operational_Power_BitPos));
                            if (specRev == 2)
                            {
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, reserved, reserved, "", Reserved_BitPos));
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.EPRModeCapable, EPRModeCapable, EPRModeCapable, BitValuetoString(EPRModeCapable), EPRModeCapable_BitPos));
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.Unchunked_Extended_Msg_Support, UnChunkedExtMessageSup, UnChunkedExtMessageSup, BitValuetoString(UnChunkedExtMessageSup), UnchunkedMsgSup_BitPos));
                            }
                            else
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, reserved2, reserved2, "", Reserved_BitPos));
                            pdoData.ElementList.Add(new PDOElement(PDOEnum.No_USB_Suspend, uSBSuspendSupport, uSBSuspendSupport, BitValuetoString(uSBSuspendSupport), USBSuspendSupport_BitPos));
                            pdoData.ElementList.Add(new PDOElement(PDOEnum.USB_Communications_Capable, uSBCommsCapable, uSBCommsCapable, BitValuetoString(uSBCommsCapable), USBCommcsCapable_BitPos));
                            pdoData.ElementList.Add(new PDOElement(PDOEnum.Capability_Mismatch, capMismatch, capMismatch, BitValuetoString(capMismatch), CapMismatch_BitPos));
                            pdoData.ElementList.Add(new PDOElement(PDOEnum.Give_Back_Flag, giveBackFlag, giveBackFlag, BitValuetoString(giveBackFlag), GiveBackFlag_BitPos));
                            pdoData.ElementList.Add(new PDOElement(PDOEnum.Object_Position, objectPos, objectPos, "", Op_Position));
                            // The description reports only the operational power. Example:
                            // position 1 with raw 60 gives "PDO#1; Operational Power = 15W".
                            pdoData.PdoDesc = "PDO#" + objectPos.ToString() + "; Operational Power = " + operational_Power_Dec.ToString("#.###") + "W";
                        }
                        else if (PdoType == PowerSupplyType.Augmented_PDO)
                        {
                            //if PEP apdo
                            if (EPRRdoObj != null && (EPRRdoObj.DecValue == 1 || EPRRdoObj.DecValue == 2))
                            {
                                // This layout is used when the looked-up capability element is
                                // non-null and its DecValue is 1 or 2; otherwise the other
                                // augmented layout below is used.
                                uint objectPos;
                                uint opCurrent;
                                uint enumReserved;
                                uint cap_ind;
                                uint vmic;
                                uint imic;
                                uint unchunk_msg_sup;
                                uint epr_Mode;
                                uint reserved;
                                uint maxOpVolt;
                                uint maxCurr;

                                double maxOpVoltDec;
                                double maxCurrDec;

                                // This layout reads a 12-bit voltage at bits 20:9 in steps of
                                // 0.025 and a 7-bit current at bits 6:0 in steps of 0.05. Example:
                                // raw voltage 1920 gives 48 and raw current 100 gives 5. Bits 8:7
                                // land in opCurrent and are stored as a Reserved element.
                                objectPos = ((pdoList[ind] >> 28) & 0xF);
                                cap_ind = ((pdoList[ind] >> 27) & 0x1);
                                vmic = ((pdoList[ind] >> 26) & 0x1);
                                imic = ((pdoList[ind] >> 25) & 0x1);
                                unchunk_msg_sup = ((pdoList[ind] >> 24) & 0x1);
                                epr_Mode = ((pdoList[ind] >> 23) & 0x1);
                                enumReserved = ((pdoList[ind] >> 22) & 0x1);
                                reserved = ((pdoList[ind] >> 21) & 0x1);
                                maxOpVolt = ((pdoList[ind] >> 9) & 0xFFF);
                                opCurrent = ((pdoList[ind] >> 7) & 0x3);
                                maxCurr = ((pdoList[ind] >> 0) & 0x7F);
                                maxOpVoltDec = (maxOpVolt * 0.025);
                                maxCurrDec = (maxCurr * 0.05);

                                string Op_Position = "[31:28]";
                                string CapabilitiesInd_BitPos = "[27]";
                                string VmicBitPos = "[26]";
                                string ImicBitPos = "[25]";
                                string UnchunkedMsgSup_BitPos = "[24]";
                                string EPRModeCapable_BitPos = "[23]";
                                string EnumReserved_BitPos = "[22]";
                                string Reserved_BitPos = "[21]";
                                string MaxOperVolt_BitPos = "[20:9]";
                                string opCurrent_BitPos = "[8:7]";
                                string MaxCurr_BitPos = "[6:0]";

                                // Elements are appended from the lowest bit field upward and end
                                // with the object position, the same order the other layouts use.
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.Operational_Current, maxCurr, maxCurrDec, DecValuetoString(maxCurrDec, "A"), MaxCurr_BitPos));
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, opCurrent, opCurrent, "", opCurrent_BitPos));
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.Voltage, maxOpVolt, maxOpVoltDec, DecValuetoString(maxOpVoltDec, "V"), MaxOperVolt_BitPos));
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, reserved, reserved, "", Reserved_BitPos));
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.EPRModeCapable, enumReserved, enumReserved, BitValuetoString(enumReserved), EnumReserved_BitPos));
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.Unchunked_Extended_Msg_Support, epr_Mode, epr_Mode, BitValuetoString(epr_Mode), EPRModeCapable_BitPos));
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.No_USB_Suspend, unchunk_msg_sup, unchunk_msg_sup, BitValuetoString(unchunk_msg_sup), UnchunkedMsgSup_BitPos));
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.USB_Communications_Capable, imic, imic, BitValuetoString(imic), ImicBitPos));
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.Capability_Mismatch, vmic, vmic, BitValuetoString(vmic), VmicBitPos));
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, cap_ind, cap_ind, "", CapabilitiesInd_BitPos));
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.Object_Position, objectPos, objectPos, "", Op_Position));
                                // The name comes from PowerSupplyType.AVS.DeclaredName(). Example:
                                // position 8, voltage raw 1920 and current raw 100 give "PDO#8
                                // <that name>: OpVoltage = 48V; OpCurrent=5A".
                                pdoData.PdoDesc = "PDO#" + objectPos.ToString() + " " + PowerSupplyType.AVS.DeclaredName() + ": OpVoltage = " + maxOpVoltDec.ToString("#.##") + "V; OpCurrent=" + maxCurrDec.ToString("#.##") + "A";
                            }
                            else //if SPR apdo
                            {
                                uint objectPos;
                                uint enumReserved;
                                uint reserved;
                                uint reserved2;
                                uint vmic;
                                uint imic;
                                uint unchunk_msg_sup;
                                uint epr_Mode;
                                uint maxOpVolt;
                                uint maxCurr;

                                double maxOpVoltDec;
                                double maxCurrDec;

                                // This layout reads an 11-bit voltage at bits 19:9 (mask 0x7FF) in
                                // steps of 0.02, plus the same 7-bit current in steps of 0.05.
                                // Example: raw voltage 1000 gives 20 and raw current 60 gives 3.
                                // Bits 8:7 are not read in this branch.
                                objectPos = ((pdoList[ind] >> 28) & 0xF);
                                reserved = ((pdoList[ind] >> 27) & 0x1);
                                vmic = ((pdoList[ind] >> 26) & 0x1);
                                imic = ((pdoList[ind] >> 25) & 0x1);
                                unchunk_msg_sup = ((pdoList[ind] >> 24) & 0x1);
                                epr_Mode = ((pdoList[ind] >> 23) & 0x1);
                                enumReserved = ((pdoList[ind] >> 22) & 0x1);
                                reserved2 = ((pdoList[ind] >> 20) & 0x7);
                                maxOpVolt = ((pdoList[ind] >> 9) & 0x7FF);
                                maxCurr = ((pdoList[ind] >> 0) & 0x7F);
                                maxOpVoltDec = (maxOpVolt * 0.02);
                                maxCurrDec = (maxCurr * 0.05);

                                string Op_Position = "[31:28]";
                                string Reserved_BitPos = "[27]";
                                string VmicBitPos = "[26]";
                                string ImicBitPos = "[25]";
                                string UnchunkedMsgSup_BitPos = "[24]";
                                string EPRModeCapable_BitPos = "[23]";
                                string EnumReserved_BitPos = "[22]";
                                string Reserved2_BitPos = "[21:20]";
                                string MaxOperVolt_BitPos = "[20:9]";
                                string MaxCurr_BitPos = "[6:0]";

                                pdoData.ElementList.Add(new PDOElement(PDOEnum.Operational_Current, maxCurr, maxCurrDec, DecValuetoString(maxCurrDec, "A"), MaxCurr_BitPos));
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.Voltage, maxOpVolt, maxOpVoltDec, DecValuetoString(maxOpVoltDec, "V"), MaxOperVolt_BitPos));
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, reserved, reserved, "", Reserved2_BitPos));
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.EPRModeCapable, enumReserved, enumReserved, BitValuetoString(enumReserved), EnumReserved_BitPos));
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.Unchunked_Extended_Msg_Support, epr_Mode, epr_Mode, BitValuetoString(epr_Mode), EPRModeCapable_BitPos));
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.No_USB_Suspend, unchunk_msg_sup, unchunk_msg_sup, BitValuetoString(unchunk_msg_sup), UnchunkedMsgSup_BitPos));
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.USB_Communications_Capable, imic, imic, BitValuetoString(imic), ImicBitPos));
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.Capability_Mismatch, vmic, vmic, BitValuetoString(vmic), VmicBitPos));
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, reserved2, reserved2, "", Reserved_BitPos));
                                pdoData.ElementList.Add(new PDOElement(PDOEnum.Object_Position, objectPos, objectPos, "", Op_Position));
                                // Same description format as the other augmented layout, but named
                                // with Augmented_PDO's declared name.
                                pdoData.PdoDesc = "PDO#" + objectPos.ToString() + " " + PowerSupplyType.Augmented_PDO.DeclaredName() + ": OpVoltage = " + maxOpVoltDec.ToString("#.##") + "V; OpCurrent=" + maxCurrDec.ToString("#.##") + "A";
                            }
                        }
                        else
                        {
                            // Any other supply type gets a single Reserved element holding the
                            // whole word, with scaled value 0 and an empty bit-range label.
                            pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, pdoList[ind], 0, "", ""));
                            pdoData.PdoDesc = "Reserved";
                        }
                        // The record for word 0 is added once here, whichever layout branch filled
                        // it.
                        pdoDataList.Add(pdoData);
                    }
                    else if (ind == 1) //index 1 has to be EPR_Sink_Operational_PDO
                    {
                        // Word 1 is wrapped in a one-item list because DecodeSourceCapPayload
                        // takes a list of words; the same result list is passed so its output sits
                        // after the request record.
                        List<uint> templist = new List<uint>();
                        templist.Add(pdoList[ind]);
                        DecodeSourceCapPayload(templist, specRev, pdoDataList);
                    }
                    else
                    {
                        // Words after index 1 are kept only as raw values, with an empty
                        // description and no elements.
                        PDOData pdoData = new PDOData("");
                        pdoData.PdoRawData = pdoList[ind];
                        pdoDataList.Add(pdoData);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and the method still returns the records
                // added before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BeltaRex : UsbPDHelper -> GetRequest_PdoDataList() -> ", ex);
            }
            return pdoDataList;
        }
        /// <summary>
        ///  This function would be creating PDOData list from pdo list and returns created list.
        /// </summary>
        /// <param name="pdoList">list of byte containing pdo data</param>
        /// <returns></returns>
        private List<PDOData> Vendor_Defined_Extended_Message(List<byte> pdoList, PDMessage msg)
        {
            // Each list element here is a single byte; the header is built from the first four
            // bytes, little-endian, before its fields are decoded. An empty list gives an empty result.
            List<PDOData> pdoDataList = new List<PDOData>();
            try
            {
                if (pdoList.Count > 0)
                {
                    uint vdmHdr = 0;
                    // The loop also stops at Count, so a list shorter than four leaves the high
                    // bytes zero. Example: 0x34, 0x12, 0x00, 0xAB gives 0xAB001234.
                    for (int b = 0; b < 4 && b < pdoList.Count; b++)
                        vdmHdr |= (uint)pdoList[b] << (8 * b);
                    // Bit 15 selects the VDM type. Only type 0 is decoded; type 1 returns an empty
                    // list.
                    uint vdm_Type = (vdmHdr >> 15) & 0x1;

                    //this message valid unStructured VDM
                    if (vdm_Type == 0)
                    {
                        // Continuing the example 0xAB001234: vendor ID is 0xAB00, bit 15 of the
                        // low half 0x1234 is 0, and the vendor-use field is 0x1234.
                        uint vendor_ID = (vdmHdr >> 16) & 0xFFFF;
                        uint vendor_Use = (vdmHdr >> 0) & 0x7FFF;
                        //--------------------------------- VDM Header Decode
                        string Vendor_ID_BitPos = "[31:16]";
                        string VDM_Type_BitPos = "[15]";
                        string Vendor_Use_BitPos = "[14:0]";

                        // The description embeds the header as hex text from
                        // UsbPDHelper.GetHexString with a width argument of 32.
                        string hdrDesc = "UnStructured VDM: " + UsbPDHelper.GetHexString(vdmHdr, 32);
                        PDOData pdoData = new PDOData(hdrDesc);
                        pdoData.PdoRawData = vdmHdr;

                        pdoData.ElementList.Add(new PDOElement(PDOEnum.Vendor_ID, vendor_ID, vendor_ID, DecValuetoString(vendor_ID, ""), Vendor_ID_BitPos));
                        pdoData.ElementList.Add(new PDOElement(PDOEnum.VDM_Type, vdm_Type, vdm_Type, "UnStructured VDM", VDM_Type_BitPos));
                        pdoData.ElementList.Add(new PDOElement(PDOEnum.Vendor_Use, vendor_Use, vendor_Use, DecValuetoString(vendor_Use, ""), Vendor_Use_BitPos));
                        pdoDataList.Add(pdoData);

                        // Each list element from index 1 onward gets its own record labelled VDOn,
                        // where n is the list index. The record holds that element's hex text and
                        // no elements or raw data, so a 6-item list adds VDO1 to VDO5.
                        for (int ind = 1; ind < pdoList.Count; ind++)
                        {
                            hdrDesc = "VDO" + ind.ToString() + ": " + UsbPDHelper.GetHexString(pdoList[ind], 32);
                            pdoData = new PDOData(hdrDesc);
                            pdoDataList.Add(pdoData);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged under a fixed label, and the partly filled list is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BeltaRex : UsbPDHelper -> GetBIST_PdoDataList() -> ", ex);
            }
            return pdoDataList;
        }

        /// <summary>
        /// This function would be making bit string value for decoding.
        /// </summary>
        /// <param name="devVal">Unsigned Integer containing value.</param>
        /// <returns></returns>
        public string BitValuetoString(uint devVal)
        {
            // Any nonzero value, not only 1, gives "True"; only 0 gives "False", following
            // bool.ToString().
            string val;
            if (devVal == 0)
                val = false.ToString();
            else
                val = true.ToString();
            return val;
        }
        /// <summary>
        /// This function would be making decimal string value for decoding.
        /// </summary>
        /// <param name="devVal">double value.</param>
        /// <param name="Desc">Description string for decoded value.</param>
        /// <returns></returns>
        public string DecValuetoString(double devVal, string Desc)
        {
            // Uses the current culture's default double formatting and appends the unit directly.
            // For example, 1.5 with "A" gives "1.5A" where the decimal separator is a period, and
            // an empty unit gives the number alone.
            return devVal.ToString() + Desc;
        }

        public PDOElement getSnkLoadCharac(uint uiSnkLdChar, string strSnkLoadChar)
        {
            // The returned element always carries the raw value and the given label. Sub-elements
            // are added step by step, so if an exception occurs only the ones added before it
            // remain.
            PDOElement pdoElement = new PDOElement(PDOEnum.Snk_Load_Char, uiSnkLdChar, uiSnkLdChar, "", strSnkLoadChar);
            try
            {
                uint filterOverLoad;
                uint filterAbnormOverload;
                uint filterOvertime;
                uint filterDutyCycle;
                double sysOverLoad;
                double sysOvertime;
                double sysDutyCycle;

                // Field layout: bits 4:0 feed Overload_percent, bits 10:5 feed Overload_Time, bits
                // 14:11 feed Duty_Cycle, and bit 15 feeds VbusDrop.
                filterOverLoad = (uiSnkLdChar & 0x1F);
                filterAbnormOverload = ((uiSnkLdChar >> 5) & 0x3F);
                filterOvertime = ((uiSnkLdChar >> 11) & 0x0F);
                filterDutyCycle = ((uiSnkLdChar >> 15) & 1);

                // Raw values above 25 are capped at 250, and others are multiplied by 10. Example:
                // raw 12 gives 120 and raw 31 gives 250.
                if (filterOverLoad > 25)
                    sysOverLoad = 250;
                else
                    sysOverLoad = filterOverLoad * 10;
                pdoElement.SubElementList.Add(new PDOElement(PDOEnum.Overload_percent, filterOverLoad, sysOverLoad));

                // Each count of bits 10:5 adds 20, so raw 3 gives 60.
                sysOvertime = filterAbnormOverload * 20;
                pdoElement.SubElementList.Add(new PDOElement(PDOEnum.Overload_Time, filterAbnormOverload, sysOvertime));

                // Each count of bits 14:11 adds 5, so raw 4 gives 20.
                sysDutyCycle = filterOvertime * 5;
                pdoElement.SubElementList.Add(new PDOElement(PDOEnum.Duty_Cycle, filterOvertime, sysDutyCycle));

                string vbusDropStr = "";
                // Bit 15 set gives the "Can tolerate" text and clear gives the "Cannot tolerate"
                // text.
                if (filterDutyCycle == 1) { vbusDropStr = "Can tolerate VBus voltage drop"; } else { vbusDropStr = "Cannot tolerate VBus voltage drop"; }
                pdoElement.SubElementList.Add(new PDOElement(PDOEnum.VbusDrop, filterDutyCycle, filterDutyCycle, vbusDropStr));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BeltaRex : DecodePayload -> getSnkLoadCharac()" + ex);
            }
            return pdoElement;
        }
        /// <summary>
        /// Static, so a single dictionary is shared by every DecodePayload instance.
        /// </summary>
        private static Dictionary<string, List<byte>> dic = new Dictionary<string, List<byte>>();
        /// <summary>
        /// This function will return string without param value.
        /// </summary>
        /// <param name="enumDes">contains string value.</param>
        /// <returns></returns>
        private string GetStringWithoutParamValue(string enumDes)
        {
            try
            {
                // Drops everything up to and including the first colon. For example, "Volt: 5V"
                // becomes " 5V", keeping the leading space. Null, empty or colon-free input comes
                // back unchanged.
                if (!string.IsNullOrEmpty(enumDes))
                {
                    if (enumDes.Contains(":"))
                    {
                        int index = enumDes.IndexOf(':');
                        enumDes = enumDes.Substring(index + 1);
                    }
                }
            }

            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "GetStringWithoutParamValue()" + ex.ToString());
            }
            return enumDes;
        }
        /// <summary>
        /// This function will be creating PDOData list from pdo list and returns created list.
        /// </summary>
        /// <param name="msgType">MsgType for type of msg like Source cap ,'Request ,'Sink cap.. etc</param>
        /// <param name="pdoList">list of bytes which contain actual data to be be decoded</param>
        /// <returns>list of PDOData which contains required a data</returns>
        public List<PDOData> GetPdoDataList(MsgType msgType, List<byte> pdoByteList, byte specRev, bool isTesterMsg)
        {
            // Entry point. Any message type not listed below returns an empty list.
            List<PDOData> pdoDataList = new List<PDOData>();
            try
            {
                List<uint> pdoList = new List<uint>();

                // A payload under four bytes is logged and leaves pdoList empty. Source
                // capabilities then decode nothing and leave the shared lists untouched, while the
                // other branches still call their decoders with the empty list.
                if (pdoByteList.Count >= 4)
                {
                    // Packs each complete group of four bytes little-endian. Example: 0x2C, 0x91,
                    // 0x01, 0x08 gives 0x0801912C. A 10-byte payload yields two words and bytes 8
                    // and 9 are not used.
                    for (int ind = 3; ind < pdoByteList.Count; ind += 4)
                    {
                        uint no = ((uint)pdoByteList[ind] << 24 | (uint)pdoByteList[ind - 1] << 16 | (uint)pdoByteList[ind - 2] << 8 | pdoByteList[ind - 3]);
                        pdoList.Add(no);
                    }
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " Payload error");
                }

                //even if payload is 4,8,12,16...bytes..extra bytes would not effect the output
                if (msgType == MsgType.SourceCap)
                {
                    // Both shared lists are cleared on every decoded source capability message,
                    // then only the sender's list is refilled. After a tester message the device
                    // list is empty, and the reverse. The same PDOData objects end up both in that
                    // list and in the return value.
                    if (pdoList.Count > 0)
                    {
                        pdoDataList = GetSrcCap_PdoDataList(pdoList, specRev);
                        UsbPDHelper.m_Tester_src_capList.Clear();
                        UsbPDHelper.m_DUT_src_capList.Clear();
                        if (isTesterMsg)
                        {
                            UsbPDHelper.m_Tester_src_capList.AddRange(pdoDataList);
                        }
                        else
                        {
                            UsbPDHelper.m_DUT_src_capList.AddRange(pdoDataList);
                        }
                    }
                }
                else if (msgType == MsgType.Request)
                {
                    // Plain requests go to GetRequest_PdoDataList with the revision and sender
                    // flag.
                    pdoDataList = GetRequest_PdoDataList(pdoList, specRev, isTesterMsg);
                }
                else if (msgType == MsgType.EPR_Request)
                {
                    // EPR requests use the decoder above, which reads the shared EPR capability
                    // lists.
                    pdoDataList = GetEPRRequest_PdoDataList(pdoList, specRev, isTesterMsg);
                }
                else if (msgType == MsgType.EPR_Source_Capabilities)
                {
                    // EPR source capabilities are always decoded as revision 2, whatever specRev
                    // says, into the empty result list.
                    DecodeSourceCapPayload(pdoList, 2, pdoDataList);
                }
                
            }
            catch (Exception ex)
            {
                // Logs the method name with the exception and returns whatever pdoDataList holds
                // at that point.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + "" + ex);
            }
            return pdoDataList;
        }
    }
}
