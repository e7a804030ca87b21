/*
 * Turns raw USB Power Delivery payload values into display labels and into PDOData entries whose
 * PDOElement lists hold the decoded fields. The small lookup methods map a numeric field code to a
 * fixed label, and most fall back to "Reserved". GetQuickChargePDOLst splits the first 32-bit word
 * of a vendor message into a vendor ID and two command bytes. It classifies those bytes with
 * GetQuickChargeVDM and GetQuickChargeVDM_Resp, then builds a header entry plus entries for the
 * following words, decoding the second word only in acknowledged replies and routing inquiries
 * through SetInquireChrger. SrcCapExtended_PData reads a byte list at fixed offsets into one
 * PDOData with nested bit-field sub-elements, adding the trailing fields only when DataSize is
 * large enough. Every method catches exceptions rather than throwing and returns whatever it had
 * built by then.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AppFrameWork;

namespace SelvaDex
{
    public partial class DecodePayload
    {
        /// <summary>
        /// Maps a cable speed code to a label: codes 0 to 4 each have their own text, and every
        /// other value, for example 7, gives "Reserved".
        /// </summary>
        public string CableSpeed(uint ind)
        {
            // Every branch of the chain below assigns a label, so this empty start value is
            // returned only if the chain is never reached.
            string str = "";
            try
            {
                if (ind == 0)
                    str = "[USB 2.0] only, no SuperSpeed support";
                else if (ind == 1)
                    str = "[USB 3.2] Gen1";
                else if (ind == 2)
                    str = "[USB 3.2] Gen2 and[USB4] Gen2";
                else if (ind == 3)
                    str = "[USB4] Gen3";
                else if (ind == 4)
                    str = "[USB4] Gen4";
                else
                    str = "Reserved";
            }
            catch (Exception exc)
            {
                // The failure is logged under this method's name, read through reflection, and the
                // string is then returned as it stood.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Failure, MethodBase.GetCurrentMethod().Name + " - " + exc.ToString(), DebLogIdentifier.Consol);
            }
            return str;
        }
        /// <summary>
        /// get UsbMode string from ID
        /// </summary>
        /// <param name="ind"></param>
        /// <returns></returns>
        public string USBMode(uint ind)
        {
            // Unlike the other lookups, this chain has no final else: codes 0 to 3 get a label and
            // any larger code, for example 5, returns the empty string.
            string str = "";
            try
            {
                if (ind == 0)
                    str = "[USB 2.0]";
                else if (ind == 1)
                    str = "[USB 3.2]";
                else if (ind == 2)
                    str = "[USB 4]";
                else if (ind == 3)
                    str = "Reserved";
            }
            catch (Exception exc)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Failure, MethodBase.GetCurrentMethod().Name + " - " + exc.ToString(), DebLogIdentifier.Consol);
            }
            return str;
        }
        /// <summary>
        /// Maps a cable type code to a label: 0 to 3 are named, and anything above 3 gives
        /// "Reserved".
        /// </summary>
        public string CableType(uint ind)
        {
            string str = "";
            try
            {
                if (ind == 0)
                    str = "Passive";
                else if (ind == 1)
                    str = "Active Re-timer";
                else if (ind == 2)
                    str = "Active Re-driver";
                else if (ind == 3)
                    str = "Optically Isolated";
                else
                    str = "Reserved";
            }
            catch (Exception exc)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Failure, MethodBase.GetCurrentMethod().Name + " - " + exc.ToString(), DebLogIdentifier.Consol);
            }
            return str;
        }
        /// <summary>
        /// Maps a cable current code to a label: 0 means VBUS is not supported, 2 gives "3A" and 3
        /// gives "5A". Code 1 and every code above 3 both give "Reserved".
        /// </summary>
        public string CableCurrent(uint ind)
        {
            string str = "";
            try
            {
                // Code 1 has its own branch even though it yields the same text as the final else.
                if (ind == 0)
                    str = "VBUS is not supported";
                else if (ind == 1)
                    str = "Reserved";
                else if (ind == 2)
                    str = "3A";
                else if (ind == 3)
                    str = "5A";
                else
                    str = "Reserved";
            }
            catch (Exception exc)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Failure, MethodBase.GetCurrentMethod().Name + " - " + exc.ToString(), DebLogIdentifier.Consol);
            }
            return str;
        }

        /// <summary>
        /// Needs at least one word in pdoList. With an empty list, the first index throws, the
        /// empty catch swallows it, and an empty list is returned. In the result, the header entry
        /// built from word 0 always comes before any entries for later words, which keep their
        /// input order.
        /// </summary>
        private List<PDOData> GetQuickChargePDOLst(List<uint> pdoList)//4byte each list
        {
            List<PDOData> data = new List<PDOData>();
            try
            {
                // The upper 16 bits are the vendor ID, bits 8 to 15 are CMD1 and bits 0 to 7 are
                // CMD0. For example, 0x12340A03 gives Vendor_ID 0x1234, CMD1 0x0A and CMD0 0x03,
                // which later selects the charger temperature inquiry branch.
                uint Vendor_ID = (pdoList[0] >> 16) & 0xFFFF;
                uint CMD1 = (pdoList[0] >> 8) & 0xFF;
                uint CMD0 = (pdoList[0]) & 0xFF;
                string Index_15_0 = "[]";
                string Index_CMD1 = "[14:8]";
                string Index_CMD0 = "[7:0]";

                // This header entry always carries the three fields of word 0; each branch below
                // fills in its description and raw data before adding it.
                PDOData PdI = new PDOData("");
                PdI.ElementList.Add(new PDOElement(PDOEnum.Vendor_ID, Vendor_ID, Vendor_ID, "", "", 0));
                PdI.ElementList.Add(new PDOElement(PDOEnum.CMD1, CMD1, CMD1, "", Index_CMD1, 0));
                PdI.ElementList.Add(new PDOElement(PDOEnum.CMD0, CMD0, CMD0, "", Index_CMD0, 0));

                // CMD1 chooses which quantity the message is about. CMD0 chooses whether it is an
                // inquiry (0x03), an ACK (0xA0) or a NACK (0x50). A byte outside those mappings
                // yields an Unknown or UNKNOWN value that matches no pair and falls through to the
                // final Reserved branch.
                VDM_CMD_QC VDM_Cmd = GetQuickChargeVDM(CMD1);
                VDM_CMD_Type_QC VDM_CMD_Type = GetQuickChargeVDM_Resp(CMD0);
                // Each command has two branches: one for the inquiry and one shared by ACK and
                // NACK. Each tests a distinct pair of values, so the order of the else-if chain
                // does not change which branch runs.
                if (VDM_CMD_Type == VDM_CMD_Type_QC.Device_Cmd && VDM_Cmd == VDM_CMD_QC.Charger_Status)
                {
                    string Desc = @"Inquire_Charger_Status ;" + UsbPDHelper.GetHexString(pdoList[0], 32);
                    // An inquiry carries no decoded payload: only the header gets the description,
                    // and every later word becomes an unnamed entry with raw data. Because PdI is
                    // passed by ref and reassigned inside SetInquireChrger, PdI no longer refers
                    // to the header afterwards.
                    data.AddRange(SetInquireChrger(ref PdI, Desc, pdoList));
                }
                else if ((VDM_CMD_Type == VDM_CMD_Type_QC.ACK || VDM_CMD_Type == VDM_CMD_Type_QC.NACK) && VDM_Cmd == VDM_CMD_QC.Charger_Status)
                {
                    if (VDM_CMD_Type == VDM_CMD_Type_QC.ACK)
                    {
                        // ACK reply: the header records word 0 and is added first, so it precedes
                        // any decoded status entry.
                        string Desc = @"Inquire_Charger_Status ;" + UsbPDHelper.GetHexString(pdoList[0], 32);
                        PdI.PdoDesc = Desc;
                        PdI.PdoRawData = pdoList[0];
                        data.Add(PdI);
                        // The second word is decoded only if it exists, so an ACK with just the
                        // header yields a single entry.
                        if (pdoList.Count > 1)
                        {
                            PDOData PdI2 = new PDOData("Charger_Status");
                            // Bits 0 to 3, 6 and 7 of the second word are read as single-bit
                            // flags, and bits 4 and 5 are not read. For example, 0x81 sets both
                            // ONLINE (bit 7) and OFFLINE (bit 0).
                            uint OFFLINE = pdoList[1] & (0x1);
                            uint UV = (pdoList[1] >> 1) & (0x1);
                            uint OV = (pdoList[1] >> 2) & (0x1);
                            uint OC = (pdoList[1] >> 3) & (0x1);
                            uint TEMP = (pdoList[1] >> 6) & (0x1);
                            uint ONLINE = (pdoList[1] >> 7) & (0x1);

                            string Index_Offline = "[0]";
                            string Index_UV = "[1]";
                            string Index_OV = "[2]";
                            string Index_OC = "[3]";
                            string Index_Temp = "[6]";
                            string Index_onLine = "[7]";

                            Desc = "OFF";
                            // The online flag is the only one whose text is ON or OFF; the default
                            // "OFF" holds whenever bit 7 is clear.
                            if (ONLINE == 1)
                                Desc = "ON";
                            PdI2.ElementList.Add(new PDOElement(PDOEnum.Charger_Status, ONLINE, ONLINE, Desc, Index_onLine, 0));


                            Desc = "In Voltage Regulation";
                            if (TEMP == 1)
                                Desc = "In Current Regulation";
                            PdI2.ElementList.Add(new PDOElement(PDOEnum.Voltage_Regulation, TEMP, TEMP, Desc, Index_Temp, 0));

                            Desc = "Normal";
                            if (OC == 1)
                                Desc = "Overtemperature";
                            PdI2.ElementList.Add(new PDOElement(PDOEnum.Temperature, OC, OC, Desc, Index_OC, 0));

                            Desc = "Normal";
                            if (OV == 1)
                                Desc = "Overcurrent";
                            PdI2.ElementList.Add(new PDOElement(PDOEnum.Overcurrent, OV, OV, Desc, Index_OV, 0));

                            Desc = "Normal";
                            if (UV == 1)
                                Desc = "Overvoltage";
                            PdI2.ElementList.Add(new PDOElement(PDOEnum.OverVoltage, UV, UV, Desc, Index_UV, 0));

                            Desc = "Normal";
                            if (OFFLINE == 1)
                                Desc = "Undervoltage";
                            PdI2.ElementList.Add(new PDOElement(PDOEnum.Charger_Status, OFFLINE, OFFLINE, Desc, Index_Offline, 0));
                            // Only the second word is decoded and added; in an ACK reply, any
                            // third or later word is not put into the result.
                            data.Add(PdI2);
                        }


                    }
                    else
                    {
                        // NACK reply: the header gets a fixed description, and each later word is
                        // added as a raw entry named after the NACK enum member.
                        PdI.PdoRawData = pdoList[0];
                        PdI.PdoDesc = "No-answer_Charger_Status_NACK";
                        data.Add(PdI);
                        PDOData PdI2 = new PDOData(VDM_CMD_Type_QC.NACK.DeclaredName());
                        // The loop starts at index 1 because word 0 is already held by the header
                        // entry.
                        for (int i = 1; i < pdoList.Count; i++)
                        {
                            PdI2 = new PDOData(VDM_CMD_Type_QC.NACK.DeclaredName());
                            PdI2.PdoRawData = pdoList[i];
                            data.Add(PdI2);
                        }
                    }
                }
                else if (VDM_CMD_Type == VDM_CMD_Type_QC.Device_Cmd && VDM_Cmd == VDM_CMD_QC.Charger_Temp)
                {
                    string Desc = @"Inquire_Charger_Temperature ;" + UsbPDHelper.GetHexString(pdoList[0], 32);
                    data.AddRange(SetInquireChrger(ref PdI, Desc, pdoList));
                }
                else if ((VDM_CMD_Type == VDM_CMD_Type_QC.ACK || VDM_CMD_Type == VDM_CMD_Type_QC.NACK) && VDM_Cmd == VDM_CMD_QC.Charger_Temp)
                {
                    if (VDM_CMD_Type == VDM_CMD_Type_QC.ACK)
                    {
                        // Same ACK pattern as the status reply: the header first, then the second
                        // word, if there is one, as a single decoded entry.
                        string Desc = @"Answer_Charger_Temperature ;" + UsbPDHelper.GetHexString(pdoList[0], 32);
                        PdI.PdoDesc = Desc;
                        PdI.PdoRawData = pdoList[0];
                        data.Add(PdI);
                        if (pdoList.Count > 1)
                        {
                            PDOData PdI2 = new PDOData("Charger_Temperature");
                            PdI2.PdoRawData = pdoList[1];
                            // The whole second word is stored as the temperature value, with no
                            // mask or scaling and an empty description.
                            uint Temperature = pdoList[1];
                            PdI2.ElementList.Add(new PDOElement(PDOEnum.Temperature, Temperature, Temperature, "", "", 0));
                            data.Add(PdI2);
                        }
                    }
                    else
                    {
                        // The NACK reply follows the same layout as the status NACK: the header,
                        // then one raw NACK entry per remaining word.
                        PdI.PdoRawData = pdoList[0];
                        PdI.PdoDesc = "No-answer Charger Temperature";
                        data.Add(PdI);
                        PDOData PdI2 = new PDOData(VDM_CMD_Type_QC.NACK.DeclaredName());
                        for (int i = 1; i < pdoList.Count; i++)
                        {
                            PdI2 = new PDOData(VDM_CMD_Type_QC.NACK.DeclaredName());
                            PdI2.PdoRawData = pdoList[i];
                            data.Add(PdI2);
                        }
                    }
                }
                else if (VDM_CMD_Type == VDM_CMD_Type_QC.Device_Cmd && VDM_Cmd == VDM_CMD_QC.Charger_Connector_Temp)
                {
                    // The connector temperature inquiry is handled like the other inquiries: the
                    // header gets the description and later words stay raw.
                    string Desc = @"Inquire_Charger_Connector_Temperature ;" + UsbPDHelper.GetHexString(pdoList[0], 32);
                    data.AddRange(SetInquireChrger(ref PdI, Desc, pdoList));
                }
                else if ((VDM_CMD_Type == VDM_CMD_Type_QC.ACK || VDM_CMD_Type == VDM_CMD_Type_QC.NACK) && VDM_Cmd == VDM_CMD_QC.Charger_Connector_Temp)
                {
                    if (VDM_CMD_Type == VDM_CMD_Type_QC.ACK)
                    {
                        string Desc = @"Answer_Charger_Connector_Temperature ;" + UsbPDHelper.GetHexString(pdoList[0], 32);
                        PdI.PdoDesc = Desc;
                        PdI.PdoRawData = pdoList[0];
                        data.Add(PdI);
                        if (pdoList.Count > 1)
                        {
                            PDOData PdI2 = new PDOData("Charger_Connector_Temperature");
                            PdI2.PdoRawData = pdoList[1];
                            // The whole second word is taken as degrees Celsius. For example, 0x2D
                            // produces the description "Charger Connector Temperature :45 ˚C".
                            uint TempCelius = pdoList[1];
                            Desc = "Charger Connector Temperature :" + TempCelius.ToString() + " ˚C";
                            PdI2.ElementList.Add(new PDOElement(PDOEnum.Charger_Conn_Temp, TempCelius, TempCelius, Desc, "", 0));
                            data.Add(PdI2);
                        }
                    }
                    else
                    {
                        // In the NACK case the header is added first, and each later word becomes
                        // an entry named by the NACK enum's declared name.
                        PdI.PdoRawData = pdoList[0];
                        PdI.PdoDesc = "No-answer Charger Connector Temperature";
                        data.Add(PdI);
                        PDOData PdI2 = new PDOData("No-answer Charger Connector Temperature");
                        for (int i = 1; i < pdoList.Count; i++)
                        {
                            PdI2 = new PDOData(VDM_CMD_Type_QC.NACK.DeclaredName());
                            PdI2.PdoRawData = pdoList[i];
                            data.Add(PdI2);
                        }
                    }
                }
                else if (VDM_CMD_Type == VDM_CMD_Type_QC.Device_Cmd && VDM_Cmd == VDM_CMD_QC.Charger_Type)
                {
                    // The charger type inquiry is handled the same way as every other Device_Cmd
                    // branch.
                    string Desc = @"Inquire_Charger_Type ;" + UsbPDHelper.GetHexString(pdoList[0], 32);
                    data.AddRange(SetInquireChrger(ref PdI, Desc, pdoList));
                }
                else if ((VDM_CMD_Type == VDM_CMD_Type_QC.ACK || VDM_CMD_Type == VDM_CMD_Type_QC.NACK) && VDM_Cmd == VDM_CMD_QC.Charger_Type)
                {
                    if (VDM_CMD_Type == VDM_CMD_Type_QC.ACK)
                    {
                        string Desc = @"Answer_Charger_Type ;" + UsbPDHelper.GetHexString(pdoList[0], 32);
                        PdI.PdoDesc = Desc;
                        PdI.PdoRawData = pdoList[0];
                        data.Add(PdI);
                        if (pdoList.Count > 1)
                        {
                            PDOData PdI2 = new PDOData("Charger_Type");
                            PdI2.PdoRawData = pdoList[1];
                            // Bits 8 to 11 go to a Reserved element, and the low nibble is the
                            // charger type code. Codes 2, 3 and 4 each get a named label and every
                            // other code keeps "Reserved"; for example, 0x0103 gives Reserved 1
                            // and type 3.
                            uint Reserved = (pdoList[1] >> 8) & 0xF;	//3:0=8:11
                            uint ChargerType = (pdoList[1]) & 0xF;		//3:0=0:3
                            string ChargerTypeS = "Reserved";
                            // The three ifs are independent, not chained; since each tests a
                            // different value, at most one of them changes the label.
                            if (ChargerType == 2)
                                ChargerTypeS = "Quick Charge2";
                            if (ChargerType == 3)
                                ChargerTypeS = "Quick Charge3";
                            if (ChargerType == 4)
                                ChargerTypeS = "Quick Charge4";
                            PdI2.ElementList.Add(new PDOElement(PDOEnum.Reserved, Reserved, Reserved, "", "", 0));
                            PdI2.ElementList.Add(new PDOElement(PDOEnum.Charger_Type, ChargerType, ChargerType, ChargerTypeS, "", 0));
                            data.Add(PdI2);
                        }
                    }
                    else
                    {
                        // The NACK entry layout is the same as in the other charger NACK branches.
                        PdI.PdoRawData = pdoList[0];
                        PdI.PdoDesc = "No-answer Charger Type";
                        data.Add(PdI);
                        PDOData PdI2 = new PDOData("Answer_Charger_Type_NACK");
                        for (int i = 1; i < pdoList.Count; i++)
                        {
                            PdI2 = new PDOData(VDM_CMD_Type_QC.NACK.DeclaredName());
                            PdI2.PdoRawData = pdoList[i];
                            data.Add(PdI2);
                        }
                    }
                }
                else if (VDM_CMD_Type == VDM_CMD_Type_QC.Device_Cmd && VDM_Cmd == VDM_CMD_QC.Charger_Protocol_Version)
                {
                    // The protocol version inquiry reuses SetInquireChrger like the other
                    // inquiries.
                    string Desc = @"Inquire_Charger_Protocol_Version ;" + UsbPDHelper.GetHexString(pdoList[0], 32);
                    data.AddRange(SetInquireChrger(ref PdI, Desc, pdoList));
                }
                else if ((VDM_CMD_Type == VDM_CMD_Type_QC.ACK || VDM_CMD_Type == VDM_CMD_Type_QC.NACK) && VDM_Cmd == VDM_CMD_QC.Charger_Protocol_Version)
                {
                    if (VDM_CMD_Type == VDM_CMD_Type_QC.ACK)
                    {
                        string Desc = @"Answer_Charger_Protocol_Version ;" + UsbPDHelper.GetHexString(pdoList[0], 32);
                        PdI.PdoDesc = Desc;
                        PdI.PdoRawData = pdoList[0];
                        data.Add(PdI);
                        if (pdoList.Count > 1)
                        {
                            PDOData PdI2 = new PDOData("Charger_Protocol_Version");
                            PdI2.PdoRawData = pdoList[1];
                            // The low nibble is the minor version, and bits 4 to 7, held in the
                            // variable named ChargerType, are the major version. For example, 0x21
                            // gives major 2 and minor 1, and the major element is added first.
                            uint MinVersion = (pdoList[1]) & 0xF;		//3:0=0:3
                            uint ChargerType = (pdoList[1] >> 4) & 0xF;		//3:0=4:7
                            PdI2.ElementList.Add(new PDOElement(PDOEnum.Major_Version, ChargerType, ChargerType, "", "", 0));
                            PdI2.ElementList.Add(new PDOElement(PDOEnum.Minor_Version, MinVersion, MinVersion, "", "", 0));
                            data.Add(PdI2);
                        }
                    }
                    else
                    {
                        // NACK reply: the header, followed by raw NACK entries for words 1 onward.
                        PdI.PdoRawData = pdoList[0];
                        PdI.PdoDesc = "No-answer Charger Protocol version";
                        data.Add(PdI);
                        PDOData PdI2 = new PDOData("No-answer Charger Protocol version");
                        for (int i = 1; i < pdoList.Count; i++)
                        {
                            PdI2 = new PDOData(VDM_CMD_Type_QC.NACK.DeclaredName());
                            PdI2.PdoRawData = pdoList[i];
                            data.Add(PdI2);
                        }
                    }
                }
                else if (VDM_CMD_Type == VDM_CMD_Type_QC.Device_Cmd && VDM_Cmd == VDM_CMD_QC.Charger_Case_Temp)
                {
                    // The case temperature inquiry is decoded the same way as the other inquiries.
                    string Desc = @"Inquire_Charger_Case_Temperature ;" + UsbPDHelper.GetHexString(pdoList[0], 32);
                    data.AddRange(SetInquireChrger(ref PdI, Desc, pdoList));
                }
                else if ((VDM_CMD_Type == VDM_CMD_Type_QC.ACK || VDM_CMD_Type == VDM_CMD_Type_QC.NACK) && VDM_Cmd == VDM_CMD_QC.Charger_Case_Temp)
                {
                    if (VDM_CMD_Type == VDM_CMD_Type_QC.ACK)
                    {
                        string Desc = @"Answer_Charger_Case_Temperature ;" + UsbPDHelper.GetHexString(pdoList[0], 32);
                        PdI.PdoDesc = Desc;
                        PdI.PdoRawData = pdoList[0];
                        data.Add(PdI);
                        if (pdoList.Count > 1)
                        {
                            PDOData PdI2 = new PDOData("Charger_Case_Temperature");
                            PdI2.PdoRawData = pdoList[1];
                            // As with the connector temperature, the whole second word is the
                            // Celsius value, with no mask or scaling.
                            uint TempCelius = pdoList[1];
                            Desc = "Case Temperature is:" + TempCelius.ToString() + " ˚C";
                            PdI2.ElementList.Add(new PDOElement(PDOEnum.Charger_Case_Temp, TempCelius, TempCelius, "", "", 0));
                            data.Add(PdI2);
                        }
                    }
                    else
                    {
                        // In the NACK case, every word after the first is added as a raw NACK
                        // entry.
                        PdI.PdoRawData = pdoList[0];
                        PdI.PdoDesc = "No-answer Charger Case Temperature";
                        data.Add(PdI);
                        PDOData PdI2 = new PDOData("No-answer Charger Case Temperature");
                        for (int i = 1; i < pdoList.Count; i++)
                        {
                            PdI2 = new PDOData(VDM_CMD_Type_QC.NACK.DeclaredName());
                            PdI2.PdoRawData = pdoList[i];
                            data.Add(PdI2);
                        }
                    }
                }
                else if (VDM_CMD_Type == VDM_CMD_Type_QC.Device_Cmd && VDM_Cmd == VDM_CMD_QC.Voltage_at_Connector)
                {
                    // The voltage inquiry is handled like the other inquiries: a described header,
                    // then raw entries.
                    string Desc = @"Inquire_Voltage_at_Connector ;" + UsbPDHelper.GetHexString(pdoList[0], 32);
                    data.AddRange(SetInquireChrger(ref PdI, Desc, pdoList));
                }
                else if ((VDM_CMD_Type == VDM_CMD_Type_QC.ACK || VDM_CMD_Type == VDM_CMD_Type_QC.NACK) && VDM_Cmd == VDM_CMD_QC.Voltage_at_Connector)
                {
                    if (VDM_CMD_Type == VDM_CMD_Type_QC.ACK)
                    {
                        string Desc = @"Answer_Voltage_at_Connector ;" + UsbPDHelper.GetHexString(pdoList[0], 32);
                        PdI.PdoDesc = Desc;
                        PdI.PdoRawData = pdoList[0];
                        data.Add(PdI);
                        if (pdoList.Count > 1)
                        {
                            PDOData PdI2 = new PDOData("");
                            PdI2.PdoRawData = pdoList[1];
                            // Bits 8 to 19 hold the voltage in 0.01 V steps. For example,
                            // 0x0007D000 shifts to 0x7D0, which is 2000, times 0.01 gives 20, so
                            // the description reads "Voltage at Connector :20 V". The element
                            // keeps both the raw count and the scaled value.
                            uint Voltage = (pdoList[1] >> 8) & 0xFFF;
                            double VoltageD = Voltage * 0.01;
                            Desc = "Voltage at Connector :" + VoltageD.ToString() + " V";
                            PdI2.ElementList.Add(new PDOElement(PDOEnum.Voltage_at_Connector, Voltage, VoltageD, Desc, "", 0));
                            data.Add(PdI2);
                        }
                    }
                    else
                    {
                        PDOData PdI2 = new PDOData(@"Answer_Voltage_at_Connector_NACK");
                        for (int i = 0; i < pdoList.Count; i++)
                        {
                            PdI2 = new PDOData(VDM_CMD_Type_QC.NACK.DeclaredName());
                            PdI2.PdoRawData = pdoList[i];
                            data.Add(PdI2);
                        }

                    }
                }
                else
                {
                    // Fallback for any unmatched CMD0 and CMD1 pair. The header is labelled
                    // "Reserved" and keeps its three decoded fields, and each later word becomes
                    // its own "Reserved" entry holding only its raw data.
                    PdI.PdoDesc = "Reserved";
                    PdI.PdoRawData = pdoList[0];
                    data.Add(PdI);
                    for (int i = 1; i < pdoList.Count; i++)
                    {
                        PdI = new PDOData("Reserved");
                        PdI.PdoRawData = pdoList[i];
                        data.Add(PdI);
                    }
                }

            }
            catch (Exception ex)
            {

            }
            // Never returns null. If a step throws partway through a branch, the empty catch hides
            // it and the entries added so far are returned.
            return data;
        }

        /// <summary>
        /// Sets StrCmd and word 0 on the given header and adds it, then adds one unnamed entry per
        /// remaining word. InqChrger is reassigned in the loop, so the caller's variable ends up
        /// pointing at the last entry created, or still at the header when pdolst has one word.
        /// With an empty list, the description is set, but the index throws and the empty catch
        /// returns an empty list.
        /// </summary>
        public List<PDOData> SetInquireChrger(ref PDOData InqChrger, string StrCmd, List<uint> pdolst)
        {
            List<PDOData> data = new List<PDOData>();
            try
            {
                InqChrger.PdoDesc = StrCmd;
                InqChrger.PdoRawData = pdolst[0];
                data.Add(InqChrger);
                for (int i = 1; i < pdolst.Count; i++)
                {
                    InqChrger = new PDOData("");
                    InqChrger.PdoRawData = pdolst[i];
                    data.Add(InqChrger);
                }

            }
            catch (Exception ex)
            {

            }
            return data;
        }

        /// <summary>
        /// Maps the CMD1 byte to a command kind: 0x06, 0x08, 0x0A, 0x0B, 0x0C, 0x0E and 0x10 each
        /// map to their own member, and anything else stays Unknown. For example, 0x0C gives
        /// Charger_Type.
        /// </summary>
        public VDM_CMD_QC GetQuickChargeVDM(uint data)
        {
            VDM_CMD_QC r1 = VDM_CMD_QC.Unknown;
            try
            {
                if (data == 0x10)
                    r1 = VDM_CMD_QC.Charger_Case_Temp;
                else if (data == 0x0B)
                    r1 = VDM_CMD_QC.Charger_Connector_Temp;
                else if (data == 0x06)
                    r1 = VDM_CMD_QC.Voltage_at_Connector;
                else if (data == 0x0C)
                    r1 = VDM_CMD_QC.Charger_Type;
                else if (data == 0x0E)
                    r1 = VDM_CMD_QC.Charger_Protocol_Version;
                else if (data == 0x08)
                    r1 = VDM_CMD_QC.Charger_Status;
                else if (data == 0x0A)
                    r1 = VDM_CMD_QC.Charger_Temp;
            }
            catch (Exception ex)
            {
                r1 = VDM_CMD_QC.Unknown;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "Decodepayload ->GetQuickChargeVDM() " + ex?.ToString(), DebLogIdentifier.Consol);
            }
            return r1;
        }

        /// <summary>
        /// Maps the CMD0 byte to a message kind: 0xA0 is ACK, 0x50 is NACK, 0x03 is an inquiry
        /// (Device_Cmd), and any other byte, for example 0x00, stays UNKNOWN.
        /// </summary>
        public VDM_CMD_Type_QC GetQuickChargeVDM_Resp(uint data)
        {
            VDM_CMD_Type_QC r1 = VDM_CMD_Type_QC.UNKNOWN;
            try
            {
                if (data == 0xA0)
                    r1 = VDM_CMD_Type_QC.ACK;
                else if (data == 0x50)
                    r1 = VDM_CMD_Type_QC.NACK;
                else if (data == 0x03)
                    r1 = VDM_CMD_Type_QC.Device_Cmd;
            }
            catch (Exception ex)
            {
                r1 = VDM_CMD_Type_QC.UNKNOWN;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "Decodepayload ->GetQuickChargeVDM_Resp() " + ex?.ToString(), DebLogIdentifier.Consol);
            }
            return r1;
        }
        /// <summary>
        /// Decode the Data of the Extended Source Capabilities Message
        /// </summary>
        /// <param name="pdoList"></param>
        /// <param name="DataSize"></param>
        /// <returns></returns>
        public PDOData SrcCapExtended_PData(List<byte> pdoList, uint DataSize)
        {
            // r1 becomes non-null as soon as the constructor in the try succeeds, so after that
            // point a failure still returns an object holding the elements added so far.
            PDOData r1 = null;
            try
            {
                r1 = new PDOData("");
                string Desc = "";
                if (DataSize < 22)
                {
                    Desc = "Insufficient SourceCap Extended msg";
                }

                // Offsets 0 to 21 are read whatever DataSize says, so a pdoList shorter than 22
                // bytes throws at the first missing offset, and the catch returns r1 with only the
                // elements added before it. Multi-byte fields are little-endian: bytes 0x34, 0x12
                // give VID 0x1234, and XID takes bytes 4 to 7 with byte 7 as the most significant.
                uint VID = ((uint)pdoList[1] << 8) | pdoList[0];
                uint PID = ((uint)pdoList[3] << 8) | pdoList[2];
                uint XID = ((uint)pdoList[7] << 24) | ((uint)pdoList[6] << 16) | ((uint)pdoList[5] << 8) | pdoList[4];
                string Index_VID = "[1:0]";
                string Index_PID = "[3:2]";
                string Index_XID = "[7:4]";

                uint FWVer = pdoList[8];
                uint HWVer = pdoList[9];
                string Index_FWVer = "[8]";
                string Index_HWVer = "[9]";

                // The last constructor argument is the field width in bits: 16 for VID and PID, 32
                // for XID, and 8 for the two version bytes.
                r1.ElementList.Add(new PDOElement(PDOEnum.Vendor_ID, VID, VID, "", Index_VID, 16));
                r1.ElementList.Add(new PDOElement(PDOEnum.Product_ID, PID, PID, "", Index_PID, 16));
                r1.ElementList.Add(new PDOElement(PDOEnum.XID, XID, XID, "", Index_XID, 32));
                r1.ElementList.Add(new PDOElement(PDOEnum.FW_Version, FWVer, FWVer, "", Index_FWVer, 8));
                r1.ElementList.Add(new PDOElement(PDOEnum.HW_Version, HWVer, HWVer, "", Index_HWVer, 8));

                // Voltage Regulation
                uint VRByte = pdoList[10];
                string Index_VR = "[10]";
                // Byte 10 splits into bits 0 to 1 (load step), bit 2 (IOC) and bits 3 to 7
                // (reserved). For example, 0x05 gives LoadSteps 1 and IOC 1, and a clear IOC bit
                // is labelled "25% IOC".
                uint LoadSteps = VRByte & 0x03;
                uint IOC = (VRByte >> 2) & 0x01;
                uint ReservVR = (VRByte >> 3) & 0x1F;

                string StrLoadSteps = "Reserved";
                string StrReserved = "Reserved";
                string StrIOC = "";

                if (LoadSteps == 0) StrReserved = "150mA/uS Load Step";
                else if (LoadSteps == 1) StrReserved = "500mA/uS Load Step";
                if (IOC == 0) StrIOC = "25% IOC";
                else StrIOC = "90% IOC";

                // The parent element keeps the whole byte, and its sub-elements hold each field
                // value with widths 2, 1 and 5, which add up to the 8 bits of the byte.
                PDOElement PEVolReg = new PDOElement(PDOEnum.Voltage_Regulation, VRByte, VRByte, "", Index_VR, 8);
                PEVolReg.SubElementList.Add(new PDOElement(PDOEnum.Load_Step, LoadSteps, LoadSteps, StrReserved, "", 2));
                PEVolReg.SubElementList.Add(new PDOElement(PDOEnum.IOC, IOC, IOC, StrIOC, "", 1));
                PEVolReg.SubElementList.Add(new PDOElement(PDOEnum.Reserved, ReservVR, ReservVR, StrLoadSteps, "", 5));
                r1.ElementList.Add(PEVolReg);

                //Holdup Time indication
                uint Holdup = pdoList[11];
                string Index_Holdup = "[11]";
                // The holdup byte is kept raw and also scaled by 0.001; for example, 20 becomes
                // 0.02.
                double HoldupTimeD = Holdup * 0.001;

                r1.ElementList.Add(new PDOElement(PDOEnum.Holdup_Time, Holdup, HoldupTimeD, "", Index_Holdup, 8));

                // Compliance
                uint HoldupCompl = pdoList[12];
                string Index_HoldupCompl = "[12]";
                // Byte 12 holds three single-bit compliance flags in bits 0 to 2 and five reserved
                // bits above them.
                uint LPS_Comp = HoldupCompl & 0x01;
                uint PS1_Comp = (HoldupCompl >> 1) & 0x01;
                uint PS2_Comp = (HoldupCompl >> 2) & 0x01;
                uint Reserved_Compl = (HoldupCompl >> 3) & 0x1F;

                string StrLPSCompl = "";
                string StrPS1Compl = "";
                string StrPS2Compl = "";
                string StrReservedCompl = "Reserved";

                // A flag's text is set only when its bit is 1, so a cleared flag has an empty
                // description. The PS1 and PS2 texts start with "; " so that the set flags can be
                // read one after another.
                if (LPS_Comp == 1) StrLPSCompl = "LPSComplaint(Set)";
                if (PS1_Comp == 1) StrPS1Compl = "; PS1Complaint(Set)";
                if (PS2_Comp == 1) StrPS2Compl = "; PS2Complaint(Set)";

                PDOElement PEHoldupTime = new PDOElement(PDOEnum.Compliance, HoldupCompl, HoldupCompl, "", Index_HoldupCompl, 8);
                PEHoldupTime.SubElementList.Add(new PDOElement(PDOEnum.LPS, LPS_Comp, LPS_Comp, StrLPSCompl, "", 1));
                PEHoldupTime.SubElementList.Add(new PDOElement(PDOEnum.PS1, PS1_Comp, PS1_Comp, StrPS1Compl, "", 1));
                PEHoldupTime.SubElementList.Add(new PDOElement(PDOEnum.PS2, PS2_Comp, PS2_Comp, StrPS2Compl, "", 1));
                PEHoldupTime.SubElementList.Add(new PDOElement(PDOEnum.Reserved, Reserved_Compl, Reserved_Compl, StrReservedCompl, "", 5));

                r1.ElementList.Add(PEHoldupTime);
                // Touch Current
                uint TouchCurr = pdoList[13];
                string Index_TouchCurr = "[13]";
                // Byte 13 uses the same 1+1+1+5 bit layout as the compliance byte, and each flag's
                // text stays empty unless its bit is set.
                uint LowTouchCurr = TouchCurr & 0x01;
                uint GroundSupp = (TouchCurr >> 1) & 0x01;
                uint GroundProtEarth = (TouchCurr >> 2) & 0x01;
                uint ReservedTouhCurr = (TouchCurr >> 3) & 0x1F;

                string StrLowTouchCurr = "";
                string StrGroundSupp = "";
                string StrGroundProtEarth = "";
                string StrReservedTouhCurr = "Reserved";

                if (LowTouchCurr == 1) StrLowTouchCurr = "LowTouch Current EPS";
                if (GroundSupp == 1) StrGroundSupp = "Ground Pin Supported";
                if (GroundProtEarth == 1) StrGroundProtEarth = "Ground Pin Intended for Protective Earth";

                PDOElement PETouchCurr = new PDOElement(PDOEnum.Touch_Current, TouchCurr, TouchCurr, "", Index_TouchCurr, 8);
                PETouchCurr.SubElementList.Add(new PDOElement(PDOEnum.Low_Touch_Crnt, LowTouchCurr, LowTouchCurr, StrLowTouchCurr, "", 1));
                PETouchCurr.SubElementList.Add(new PDOElement(PDOEnum.Ground_pin_Support, GroundSupp, GroundSupp, StrGroundSupp, "", 1));
                PETouchCurr.SubElementList.Add(new PDOElement(PDOEnum.Ground_pin_ProtEarth, GroundProtEarth, GroundProtEarth, StrGroundProtEarth, "", 1));
                PETouchCurr.SubElementList.Add(new PDOElement(PDOEnum.Reserved, ReservedTouhCurr, ReservedTouhCurr, StrReservedTouhCurr, "", 5));

                r1.ElementList.Add(PETouchCurr);
                // PeakCurrent  connversion
                uint PeakCurrent1 = ((uint)pdoList[15] << 8) | pdoList[14];
                uint PeakCurrent2 = ((uint)pdoList[17] << 8) | pdoList[16];
                uint PeakCurrent3 = ((uint)pdoList[19] << 8) | pdoList[18];
                string Index_PeakCurrent123 = "[15:14]";
                string Index_PeakCurrent222 = "[17:16]";
                string Index_PeakCurrent333 = "[19:18]";


                r1.ElementList.Add(GetPeakCurrentElement(PDOEnum.Peak_Current, PeakCurrent1, PeakCurrent1, "", Index_PeakCurrent123, 16));
                r1.ElementList.Add(GetPeakCurrentElement(PDOEnum.Peak_Current2, PeakCurrent2, PeakCurrent2, "", Index_PeakCurrent222, 16));
                r1.ElementList.Add(GetPeakCurrentElement(PDOEnum.Peak_Current3, PeakCurrent3, PeakCurrent3, "", Index_PeakCurrent333, 16));

                //TouchTemp
                uint TouchTemp = pdoList[20];
                string Index_TouchTemp = "[20]";
                string StrTouchTempDesc = "";
                if (TouchTemp == 0)
                    StrTouchTempDesc = "default";
                else if (TouchTemp == 1)
                    StrTouchTempDesc = "TS1";
                else if (TouchTemp == 2)
                    StrTouchTempDesc = "TS2";
                else
                    StrTouchTempDesc = "Reserved";
                string Desc_TT = @"TT:Temp(" + StrTouchTempDesc + ")";


                r1.ElementList.Add(new PDOElement(PDOEnum.Touch_Temp, TouchTemp, TouchTemp, "", Index_TouchTemp, 8));

                // Source Inputs
                uint SourceInputs = pdoList[21];
                string Index_SourceInputs = "[21]";
                // Byte 21 holds three single-bit source input flags in bits 0 to 2. Each
                // description defaults to the meaning of a cleared bit and is replaced when the
                // bit is 1; for example, bit 1 clear reads "External Supply is constrained".
                uint ExtrenalSupply = SourceInputs & 0x01;
                uint ExternalSuppCon = (SourceInputs >> 1) & 0x01;
                uint InteralPower = (SourceInputs >> 2) & 0x01;
                uint ReservedIS = (SourceInputs >> 3) & 0x1F;

                string StrExternalSuppDesc = "No External Supply";
                string StrExternalSuppConDesc = "External Supply is constrained";
                string StrInteralPowerDesc = "No Internal Supply";
                string StrReservedIS = "Reserved";

                if (ExtrenalSupply == 1) StrExternalSuppDesc = "External Supply Present";
                if (ExternalSuppCon == 1) StrExternalSuppConDesc = "External Supply is Unconstrained";
                if (InteralPower == 1) StrInteralPowerDesc = "Internal Battery Present";

                PDOElement PESourceInput = new PDOElement(PDOEnum.Source_Inputs, SourceInputs, SourceInputs, "", Index_SourceInputs, 8);
                PESourceInput.SubElementList.Add(new PDOElement(PDOEnum.External_Supply, ExtrenalSupply, ExtrenalSupply, StrExternalSuppDesc, "", 1));
                PESourceInput.SubElementList.Add(new PDOElement(PDOEnum.Extrn_Supply_Constrain, ExternalSuppCon, ExternalSuppCon, StrExternalSuppConDesc, "", 1));
                PESourceInput.SubElementList.Add(new PDOElement(PDOEnum.Internal_battery, InteralPower, InteralPower, StrInteralPowerDesc, "", 1));
                PESourceInput.SubElementList.Add(new PDOElement(PDOEnum.Reserved, ReservedIS, ReservedIS, StrReservedIS, "", 5));

                r1.ElementList.Add(PESourceInput);

                // Batteries
                if (DataSize > 22)
                {
                    // This and the later optional bytes are gated on DataSize, not on
                    // pdoList.Count, so DataSize is trusted to match the list length. Byte 22
                    // holds the hot-swappable battery count in its upper nibble and the fixed
                    // battery count in its lower nibble: 0x21 gives "HS:(2)" and "FB:(1)".
                    uint Batteries = pdoList[22];
                    string Index_Batteries = "[22]";
                    uint HotswapBat = (Batteries >> 4) & 0x0F;
                    uint Fixbat = Batteries & 0x0F;
                    string StrHotswapBat = "HS:(" + HotswapBat.ToString() + ")";
                    string StrFixbat = "FB:(" + Fixbat.ToString() + ")";

                    PDOElement PEBatteries = new PDOElement(PDOEnum.Batteries, Batteries, Batteries, "", Index_Batteries, 8);
                    PEBatteries.SubElementList.Add(new PDOElement(PDOEnum.Hot_Swap_Batteries, HotswapBat, HotswapBat, StrHotswapBat, "", 0));
                    PEBatteries.SubElementList.Add(new PDOElement(PDOEnum.Fixed_Batteries, Fixbat, Fixbat, StrFixbat, "", 0));

                    r1.ElementList.Add(PEBatteries);
                }

                // Source PDP
                if (DataSize > 23)
                {
                    // Read only when DataSize is at least 24. Bits 0 to 6 are the wattage and bit
                    // 7 is kept as a separate 1-bit sub-element; for example, 0xE4 gives wattage
                    // 100 (text "Source rated_PDP:(100)") and bit 7 set.
                    uint SourcePDP = pdoList[23];
                    string Index_SourcePDP = "[23]";
                    uint SourcePDP_wattage = SourcePDP & 0x7F;
                    uint SourceAPDO = (SourcePDP >> 7) & 0x01;
                    string StrSourcePDP_wattage = "Source rated_PDP:(" + SourcePDP_wattage.ToString() + ")";
                    string StrSourceAPDO = "APDO Supp:(" + SourceAPDO.ToString() + ")";

                    PDOElement PESourcePDP = new PDOElement(PDOEnum.SPR_Source_PDP, SourcePDP, SourcePDP, "", Index_SourcePDP, 8);
                    PESourcePDP.SubElementList.Add(new PDOElement(PDOEnum.SPR_Source_PDP, SourcePDP_wattage, SourcePDP_wattage, StrSourcePDP_wattage, "", 7));
                    PESourcePDP.SubElementList.Add(new PDOElement(PDOEnum.Reserved, SourceAPDO, SourceAPDO, "", "", 1));
                    r1.ElementList.Add(PESourcePDP);
                }

                if (DataSize > 24)
                {
                    // Read only when DataSize is at least 25; the whole byte is the value, so 0xF0
                    // reads as 240.
                    uint EPR_SourcePDP = pdoList[24];
                    string Index_EPR_SourcePDP = "[24]";
                    uint EPR_SourcePDP_wattage = EPR_SourcePDP & 0xFF;
                    string StrEPR_SourcePDP_wattage = "Source rated_PDP:(" + EPR_SourcePDP_wattage.ToString() + ")";

                    PDOElement PEEPR_SourcePDP = new PDOElement(PDOEnum.EPR_Source_PDP, EPR_SourcePDP, EPR_SourcePDP, "", Index_EPR_SourcePDP, 8);
                    PEEPR_SourcePDP.SubElementList.Add(new PDOElement(PDOEnum.EPR_Source_PDP, EPR_SourcePDP_wattage, EPR_SourcePDP_wattage, StrEPR_SourcePDP_wattage, "", 8));
                    r1.ElementList.Add(PEEPR_SourcePDP);
                }

            }
            catch (Exception ex)
            {
                // The error is logged with its full text, and r1 is returned with whatever
                // elements had been added before the failing offset.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, @"BeltaRex : DecodePayload -> SrcCapExtended_Data()" + ex?.ToString(), DebLogIdentifier.Consol);
            }
            return r1;
        }
    }
}
