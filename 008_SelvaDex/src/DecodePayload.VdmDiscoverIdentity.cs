#pragma warning disable 1591
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using AppFrameWork;

namespace SelvaDex
{
    public partial class DecodePayload
    {


        /// <summary>
        /// Builds the decoded list for one VDM payload, where pdoList[0] is the VDM header and any
        /// later entries are VDOs. specRev selects between field layouts, and only the values 1 and
        /// 2 are tested explicitly. portRole is used only for the ID Header word. msg supplies the
        /// SOP type and, for unstructured messages, receives the command. An empty list returns an
        /// empty result, and a null list throws inside the try, so it also ends with an empty
        /// result after logging.
        /// </summary>
        List<PDOData> GetVDM_PdoDataList(List<uint> pdoList, uint specRev, Port_Power_Role portRole, PDMessage msg)
        {
            // ret is returned even when an exception stops decoding partway, so callers can
            // receive a partial list holding only the records added before the failure.
            List<PDOData> ret = new List<PDOData>();
            try
            {

                // With no words there is nothing to decode, and the caller gets the empty list.
                if (pdoList.Count > 0)
                {
                    // Bit 15 of the header selects the branch: 0 is unstructured and 1 is
                    // structured. For example, header 0xFF01A043 has 0x8000 set in its low half,
                    // so it takes the structured path.
                    uint VDM_Type = (pdoList[0] >> 15) & 0x1;

                    if (VDM_Type == 0) // Unstructured VDM
                    {
                        // A header VID equal to this constant sends the whole payload to
                        // GetQuickChargePDOLst instead of the generic unstructured layout below.
                        uint NonStructured_VID_QC = 1478;

                        // The VID is the upper 16 bits and the vendor-use field is the low 15
                        // bits, which excludes the type bit. For example, header 0x12340005 gives
                        // VID 0x1234 and Vendor_Use 5.
                        uint VID = (pdoList[0] >> 16) & 0xFFFF;
                        uint Vendor_Use = (pdoList[0]) & 0x7FFF;

                        string bits3116 = "[31:16]";
                        string bits15 = "[15]";
                        string bits140 = "[14:0]";

                        if (VID == NonStructured_VID_QC)
                        {
                            // ret is replaced by the helper's list, and msg's command fields are
                            // left untouched on this path.
                            ret = GetQuickChargePDOLst(pdoList);
                        }
                        else
                        {
                            // Only this branch writes the command onto msg; the structured path
                            // keeps its command in local variables.
                            msg.vdmCmd = VDM_CMD.Unstructured_VDM;
                            msg.vdmCmdType = VDM_CMD_Type.Unstructured_VDM;
                            string vdoDesc = $"UnStructured VDM: {UsbPDHelper.GetHexString(pdoList[0], 32)}";
                            PDOData pd = new PDOData(vdoDesc);
                            pd.PdoRawData = pdoList[0];
                            // Each element carries the raw value twice, a display string and a
                            // bit-range label. Here they are added from the high field down to the
                            // low field.
                            pd.ElementList.Add(new PDOElement(PDOEnum.Vendor_ID, VID, VID, DecValuetoString(VID, ""), bits3116, 0));
                            pd.ElementList.Add(new PDOElement(PDOEnum.VDM_Type, VDM_Type, VDM_Type, "UnStructured VDM", bits15, 0));
                            pd.ElementList.Add(new PDOElement(PDOEnum.Vendor_Use, Vendor_Use, Vendor_Use, DecValuetoString(Vendor_Use, ""), bits140, 0));
                            ret.Add(pd);

                            // Words after the unstructured header get only a description with
                            // their hex text, with no raw value and no elements.
                            for (int i = 1; i < pdoList.Count; i++)
                            {
                                vdoDesc = $"VDO{i}: {UsbPDHelper.GetHexString(pdoList[i], 32)}";
                                pd = new PDOData(vdoDesc);
                                ret.Add(pd);
                            }
                        }
                    }
                    else //Structured VDM
                    {
                        // VID and vdmCmd are declared outside the header block because the later
                        // VDO dispatch reads them to choose a decoder.
                        uint VID = 0;
                        VDM_CMD vdmCmd = VDM_CMD.Unknown;
                        VDM_CMD_Type vdmCmdType = VDM_CMD_Type.UNKNOWN;

                        // The product types start as UNKNOWN and are filled by the index-1 decoder
                        // through out parameters. The loop visits index 1 before indexes 4 to 6,
                        // which read them.
                        VDM_PRODUCT_Type_Cable Prod_Type_Cab = VDM_PRODUCT_Type_Cable.UNKNOWN;
                        VDM_PRODUCT_Type_DFP Prod_Type_DFP = VDM_PRODUCT_Type_DFP.UNKNOWN;
                        VDM_PRODUCT_Type_UFP Prod_Type_UFP = VDM_PRODUCT_Type_UFP.UNKNOWN;

                        if (pdoList.Count > 0)
                        {
                            PDOData pd1 = new PDOData("");
                            pd1.PdoRawData = pdoList[0];


                            // Worked example with header 0xFF01A043: VID 0xFF01, version bits
                            // 14:13 give 1, bits 12:11 give 0, object position 0, command type
                            // bits 7:6 give 1 (ACK), bit 5 gives 0, and the command field is 3.
                            uint vdmHdrVID = (pdoList[0] >> 16) & 0xFFFF;

                            VID = vdmHdrVID;
                            uint Vdm_Ver = (pdoList[0] >> 13) & 0x3;
                            uint Reserved_10 = (pdoList[0] >> 11) & 0x3;
                            uint ObjPos_CAB = (pdoList[0] >> 8) & 0x7;
                            uint CmdType = (pdoList[0] >> 6) & 0x3;
                            uint Cmd = (pdoList[0] >> 5) & 0x1;

                            uint VDM_cmd = (pdoList[0] >> 0) & 0x1F;

                            string bits3116_VID = "[31:16]";
                            string bit15_PDOType = "[15]";
                            string bits1413_VDM_Ver = "[14:13]";
                            string bits1211_Reserved_10 = "[12:11]";
                            string bits10_8_ObjPos = "[10:8]";
                            string bits76_Cmd_Type = "[7:6]";
                            string bit5Res = "[5]";
                            string bit40_VDM_cmd = "[4:0]";

                            // A version field of 0 displays "Version 1.0", 1 displays "Version
                            // 2.0", and 2 or 3 display "Reserved".
                            string str_Vdm_Ver = "Version 1.0";
                            if (Vdm_Ver == 1)
                                str_Vdm_Ver = "Version 2.0";
                            else if (Vdm_Ver > 1)
                                str_Vdm_Ver = "Reserved";

                            // The field is two bits wide, so 0 keeps the Initiator defaults and 1,
                            // 2 and 3 map to ACK, NAK and BUSY. No other value can occur.
                            string str_cmd_type = "Initiator";
                            vdmCmdType = VDM_CMD_Type.Initiator;
                            if (CmdType == 1)
                            {
                                vdmCmdType = VDM_CMD_Type.Responder_ACK;
                                str_cmd_type = "ACK";
                            }
                            else if (CmdType == 2)
                            {
                                vdmCmdType = VDM_CMD_Type.Responder_NAK;
                                str_cmd_type = "NAK";
                            }
                            else if (CmdType == 3)
                            {
                                vdmCmdType = VDM_CMD_Type.Responder_BUSY;
                                str_cmd_type = "BUSY";
                            }

                            // The Reserved defaults are overwritten by the helper's result. The
                            // display name is the enum's declared name with underscores replaced
                            // by spaces.
                            string str_Vdm_Cmd = "Reserved";
                            vdmCmd = VDM_CMD.Reserved;
                            vdmCmd = UsbPDHelper.GetVDMCommandEnum(VDM_cmd);
                            str_Vdm_Cmd = vdmCmd.DeclaredName().Replace("_", " ");


                            // The record description joins the command name, the command type and
                            // the header's hex text, with semicolons between them.
                            string str_vdmHdr = str_Vdm_Cmd + ";" + str_cmd_type + "; " + UsbPDHelper.GetHexString(pdoList[0], 32);
                            pd1.PdoDesc = str_vdmHdr;
                            // Header elements are appended from the lowest field to the highest,
                            // so bits 4:0 come first and the VID in bits 31:16 comes last.
                            pd1.ElementList.Add(new PDOElement(PDOEnum.Command, VDM_cmd, VDM_cmd, str_Vdm_Cmd, bit40_VDM_cmd, 0));
                            pd1.ElementList.Add(new PDOElement(PDOEnum.Reserved, Cmd, Cmd, "", bit5Res, 0));
                            pd1.ElementList.Add(new PDOElement(PDOEnum.Command_Type, CmdType, CmdType, str_cmd_type, bits76_Cmd_Type, 0));
                            pd1.ElementList.Add(new PDOElement(PDOEnum.Object_Position, ObjPos_CAB, ObjPos_CAB, "", bits10_8_ObjPos, 0));
                            // Bits 12:11 are labelled Reserved for specRev 1 and CommandVersion
                            // for 2 or any other value.
                            switch (specRev)
                            {
                                case 1:
                                    pd1.ElementList.Add(new PDOElement(PDOEnum.Reserved, Reserved_10, Reserved_10, "", bits1211_Reserved_10, 0));
                                    break;
                                case 2:
                                    pd1.ElementList.Add(new PDOElement(PDOEnum.CommandVersion, Reserved_10, Reserved_10, "", bits1211_Reserved_10, 0));
                                    break;
                                default:
                                    pd1.ElementList.Add(new PDOElement(PDOEnum.CommandVersion, Reserved_10, Reserved_10, "", bits1211_Reserved_10, 0));
                                    break;
                            }
                            pd1.ElementList.Add(new PDOElement(PDOEnum.VDM_Version, Vdm_Ver, Vdm_Ver, str_Vdm_Ver, bits1413_VDM_Ver, 0));
                            pd1.ElementList.Add(new PDOElement(PDOEnum.VDM_Type, VDM_Type, VDM_Type, "Structured VDM", bit15_PDOType, 0));
                            pd1.ElementList.Add(new PDOElement(PDOEnum.Vendor_ID, vdmHdrVID, vdmHdrVID, DecValuetoString(vdmHdrVID, ""), bits3116_VID, 0));
                            ret.Add(pd1);
                        }


                        // Decoding VDOs needs at least one word after the header; a header-only
                        // message yields just the header record.
                        if (pdoList.Count > 1)
                        {
                            // Discover Identity is decoded by position. Index 1 is the ID Header,
                            // 2 is Cert Stat and 3 is Product. Indexes 4 to 6 depend on the
                            // product types from index 1. Index 7 onward gets a generic hex
                            // record.
                            if (vdmCmd == VDM_CMD.Discover_ID)              //DiscoverIdentity = 0x01
                            {

                                for (int i = 1; i < pdoList.Count; i++)
                                {
                                    if (i == 1)
                                    {
                                        ret.Add(GetVDM_DISCOV_ID_Responder_PDO2(pdoList[i], out Prod_Type_Cab, out Prod_Type_DFP, out Prod_Type_UFP, specRev, portRole));
                                    }
                                    else if (i == 2)
                                    {
                                        ret.Add(GetVDM_DISCOV_ID_RES_CertStat_PDO3(pdoList[i], specRev));

                                    }
                                    else if (i == 3)
                                    {
                                        ret.Add(GetVDM_DISCOV_ID_RES_ProductVDO_PDO4(pdoList[i]));

                                    }
                                    else if (i == 4)
                                    {

                                        // The checks at this index are separate ifs, so one word
                                        // can produce more than one record, or none when nothing
                                        // matches. When none matches, the trailing pass at the end
                                        // picks the word up.
                                        if (Prod_Type_Cab == VDM_PRODUCT_Type_Cable.Passive_Cable)
                                            ret.Add(GetVDM_DISCOV_ID_RES_PassiveCable(pdoList[i], specRev));
                                        else if (Prod_Type_Cab == VDM_PRODUCT_Type_Cable.Active_Cable)
                                            ret.Add(GetVDM_DISCOV_ID_RES_ActiveCable(pdoList[i], specRev, i - 4));


                                        if (Prod_Type_UFP == VDM_PRODUCT_Type_UFP.AMA)
                                            ret.Add(GetVDM_DISCOV_ID_RES_AMA(pdoList[i], specRev));

                                        // The VPD, UFP VDO, DFP VDO and undefined records at this
                                        // index are only produced for specRev 2. Other revisions
                                        // get at most the cable and AMA records above.
                                        if (specRev == 2)
                                        {
                                            if (Prod_Type_UFP == VDM_PRODUCT_Type_UFP.VPD)
                                            {
                                                ret.Add(GetVDM_DISCOV_ID_RES_VPD(pdoList[i], specRev));
                                            }
                                            // && binds tighter than ||, so this reads as "dual
                                            // role, or DFP type Unknown with a UFP type of Hub or
                                            // Peripheral". Either case is decoded as a UFP VDO.
                                            if (IsDRD(Prod_Type_DFP, Prod_Type_UFP) || Prod_Type_DFP == VDM_PRODUCT_Type_DFP.Unknown && (Prod_Type_UFP == VDM_PRODUCT_Type_UFP.Hub || Prod_Type_UFP == VDM_PRODUCT_Type_UFP.Peripheral))
                                            {
                                                ret.Add(GetVDM_DISCOV_ID_RES_UFP_VDO(pdoList[i], specRev));
                                            }
                                            else if ((Prod_Type_UFP == VDM_PRODUCT_Type_UFP.Unknown || Prod_Type_UFP == VDM_PRODUCT_Type_UFP.PSD) &&
                                                (Prod_Type_DFP == VDM_PRODUCT_Type_DFP.Power_Brick || Prod_Type_DFP == VDM_PRODUCT_Type_DFP.Host || Prod_Type_DFP == VDM_PRODUCT_Type_DFP.Hub))
                                            {
                                                ret.Add(GetVDM_DISCOV_ID_RES_DFP_VDO(pdoList[i], specRev));
                                            }
                                            else
                                            {
                                                // The fallback Unknown record is added only for SOP
                                                // messages whose UFP type is not AMA. Any other SOP
                                                // type adds nothing at this index.
                                                if (msg.sopType == SOP_TYPE.SOP)
                                                {
                                                    if (Prod_Type_UFP != VDM_PRODUCT_Type_UFP.AMA)
                                                    {
                                                        GetVDM_DISCOV_ID_RES_UnDefined(pdoList, ret, i);
                                                    }

                                                }
                                            }
                                        }
                                    }
                                    else if (i == 5)
                                    {
                                        // At the sixth word an active cable gets its second cable
                                        // record. Otherwise the word is padding for dual-role
                                        // products or an Unknown record.
                                        if (Prod_Type_Cab == VDM_PRODUCT_Type_Cable.Active_Cable)
                                            ret.Add(GetVDM_DISCOV_ID_RES_ActiveCable(pdoList[i], specRev, 1));
                                        else
                                        {
                                            bool isDRD = IsDRD(Prod_Type_DFP, Prod_Type_UFP);
                                            if (isDRD)
                                            {
                                                //6th Word  PDO6 - padded. 0x00
                                                PDOData pd = new PDOData("");
                                                pd.PdoRawData = pdoList[i];
                                                // The description shows the actual value as eight
                                                // hex digits, such as "Padding: 0x00000000", while
                                                // the element's text is the fixed "0x00".
                                                pd.PdoDesc = "Padding: 0x" + pdoList[i].ToString("X").PadLeft(8, '0');
                                                pd.ElementList.Add(new PDOElement(PDOEnum.Padded, pdoList[i], pdoList[i], "0x00", "[0:31]", 0));
                                                ret.Add(pd);
                                            }
                                            else
                                            {
                                                GetVDM_DISCOV_ID_RES_UnDefined(pdoList, ret, i);
                                            }
                                        }
                                    }
                                    else if (i == 6)    //7th Word : PDO – UFP1, PSD1
                                    {

                                        // The seventh word becomes a DFP VDO only for dual-role
                                        // products. For other products nothing is added here, and
                                        // the trailing pass may still list the word.
                                        bool isDRD = IsDRD(Prod_Type_DFP, Prod_Type_UFP);
                                        if (isDRD)
                                        {
                                            if (Prod_Type_DFP == VDM_PRODUCT_Type_DFP.Power_Brick ||
                                            Prod_Type_DFP == VDM_PRODUCT_Type_DFP.Host ||
                                            Prod_Type_DFP == VDM_PRODUCT_Type_DFP.Hub)
                                                ret.Add(GetVDM_DISCOV_ID_RES_DFP_VDO(pdoList[i], specRev));
                                            else
                                            {
                                                GetVDM_DISCOV_ID_RES_UnDefined(pdoList, ret, i);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        PDOData pd = new PDOData("");
                                        // Numbering here counts from 1, so index 7 prints as
                                        // "PDO8". These records keep no raw value and no elements.
                                        pd.PdoDesc = "PDO" + (i + 1).ToString() + ": 0x" + pdoList[i].ToString("X").PadLeft(8, '0');
                                        ret.Add(pd);
                                    }
                                }
                            }
                            else if (vdmCmd == VDM_CMD.Discover_SVID)       //DiscoverSVIDs = 0x02
                            {
                                // byteCnt numbers SVIDs across all VDOs, and each word consumes
                                // two numbers: word 1 gives 0 and 1, word 2 gives 2 and 3. For
                                // example, word 0xFF018087 splits into svid0 0xFF01 from the high
                                // half and svid1 0x8087 from the low half.
                                int byteCnt = 0;
                                for (int i = 1; i < pdoList.Count; i++)
                                {
                                    uint svid0 = (pdoList[i] >> 16) & 0xFFFF;
                                    uint svid1 = (pdoList[i]) & 0xFFFF;
                                    string svid0Hex = UsbPDHelper.GetHexString(svid0, 16);

                                    string svid1Hex = UsbPDHelper.GetHexString(svid1, 16);

                                    string frmtSvid = $"VDO {i}: {UsbPDHelper.GetHexString(pdoList[i], 32)}";
                                    PDOData pd = new PDOData(frmtSvid);
                                    pd.PdoRawData = pdoList[i];
                                    pd.ElementList.Add(new PDOElement(GetSVIDEnum(byteCnt), svid0, svid0, svid0Hex, "", 0));
                                    byteCnt++;
                                    pd.ElementList.Add(new PDOElement(GetSVIDEnum(byteCnt), svid1, svid1, svid1Hex, "", 0));
                                    byteCnt++;
                                    ret.Add(pd);
                                }

                            }
                            else if (vdmCmd == VDM_CMD.Discover_Mode)       //DiscoverModes = 0x03
                            {
                                // byteCnt advances only for modes decoded by the generic branch;
                                // words handed to the two specialised decoders do not count.
                                int byteCnt = 0;
                                for (int i = 1; i < pdoList.Count; i++)
                                {
                                    uint mode0 = pdoList[i];

                                    // VID is the SVID from the structured header, so every mode
                                    // word in the message goes to the same decoder.
                                    if (VID == 0xFF01)          //DisplayPort SVID
                                    {
                                        uint modeRaw = pdoList[i];
                                        ret.Add(GetVDM_DP_Capabilities_InDiscoverModeResponse(modeRaw, msg));
                                    }
                                    else if (VID == 0x8087)     //Thunderbolt SVID
                                    {
                                        ret.Add(GetVDMSOP1TBTDiscoverModeResponsee(mode0, msg));
                                    }
                                    else
                                    {
                                        string modeHex = UsbPDHelper.GetHexString(mode0, 32);

                                        string VDO_msg0 = $"Mode {i}: {UsbPDHelper.GetHexString(pdoList[i], 32)}";
                                        PDOData pd = new PDOData(VDO_msg0);
                                        pd.PdoRawData = pdoList[i];
                                        pd.ElementList.Add(new PDOElement(GetModeEnum(byteCnt), mode0, mode0, modeHex, "", 0));
                                        byteCnt++;
                                        ret.Add(pd);
                                    }

                                }

                            }
                            else if (vdmCmd == VDM_CMD.Attention)     //Attention = 0x06
                            {
                                // For these two SVIDs only pdoList[1] is decoded as a DisplayPort
                                // status; any further words are left to the trailing pass.
                                if (VID == 0xFF01 || VID == 0xFF00)
                                {
                                    ret.Add(GetVDM_DP_StatusUpdate(pdoList[1]));
                                }
                                else
                                {
                                    for (int i = 1; i < pdoList.Count; i++)
                                    {
                                        PDOData pd = new PDOData("");
                                        pd.PdoRawData = pdoList[i];
                                        pd.PdoDesc = "PDO" + (i + 1).ToString() + ": 0x" + pdoList[i].ToString("X").PadLeft(8, '0');
                                        ret.Add(pd);
                                    }
                                }

                            }
                            else if (vdmCmd == VDM_CMD.DP_StatusUpdate)
                            {

                                // Only the first VDO is decoded here, and extra words are left to
                                // the trailing pass. The DP_Configure branch below works the same
                                // way and also passes the SOP type.
                                uint Dp_Status_Update = (pdoList[1]);
                                ret.Add(GetVDM_DP_StatusUpdate(Dp_Status_Update));
                            }
                            else if (vdmCmd == VDM_CMD.DP_Configure)
                            {
                                uint Dp_Conf = (pdoList[1]);
                                ret.Add(GetVDM_DP_Configure(Dp_Conf, msg.sopType));
                            }
                            else
                            {
                                // For any other command each VDO is listed as hex text, with its
                                // raw value kept but no fields decoded.
                                for (int i = 1; i < pdoList.Count; i++)
                                {
                                    PDOData pd = new PDOData("");
                                    pd.PdoRawData = pdoList[i];
                                    pd.PdoDesc = "PDO" + (i + 1).ToString() + ": 0x" + pdoList[i].ToString("X").PadLeft(8, '0');
                                    ret.Add(pd);
                                }
                            }


                            // This pass compares the record count with the word count and lists
                            // words from index ret.Count onward as Invalid Payload. For example, 6
                            // words that produced only 5 records add word 5 again. When some words
                            // produced extra records, ret.Count is at least the word count and
                            // nothing is added.
                            for (int i = ret.Count; i < pdoList.Count; i++)
                            {
                                uint pdoa0 = pdoList[i];
                                string invalidDesc = "Invalid Payload: " + UsbPDHelper.GetHexString(pdoa0, 32);
                                PDOData pd = new PDOData(invalidDesc);
                                pd.PdoRawData = pdoList[i];
                                pd.ElementList.Add(new PDOElement(PDOEnum.Unknown, pdoa0, pdoa0, invalidDesc, "", 0));
                                ret.Add(pd);

                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown, and the list built so far is returned.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "BeltaRex : UsbPDHelper -> GetBIST_PdoDataList() -> ", e);
            }
            return ret;
        }


        /// <summary>
        /// Appends a generic Unknown record for word i directly to retList instead of returning it.
        /// The element's text "0x00" and range "[0:31]" are fixed whatever the value is.
        /// </summary>
        private static void GetVDM_DISCOV_ID_RES_UnDefined(List<uint> pdoList, List<PDOData> retList, int i)
        {
            PDOData pd = new PDOData("");
            pd.PdoRawData = pdoList[i];
            pd.PdoDesc = "Unknown: " + UsbPDHelper.GetHexString(pdoList[i], 32);
            pd.ElementList.Add(new PDOElement(PDOEnum.Unknown, pdoList[i], pdoList[i], "0x00", "[0:31]", 0));
            retList.Add(pd);
        }


        /// <summary>
        /// Returns true only when the UFP type is Hub or Peripheral and the DFP type is
        /// Power_Brick, Host or Hub. Any other value on either side, including the unknown
        /// defaults, gives false.
        /// </summary>
        public static bool IsDRD(VDM_PRODUCT_Type_DFP vdmProdType_DFP, VDM_PRODUCT_Type_UFP vdmProdType_UFP)
        {
            var isDRD = false;
            if ((vdmProdType_UFP == VDM_PRODUCT_Type_UFP.Hub || vdmProdType_UFP == VDM_PRODUCT_Type_UFP.Peripheral) &&
                (vdmProdType_DFP == VDM_PRODUCT_Type_DFP.Power_Brick ||
                vdmProdType_DFP == VDM_PRODUCT_Type_DFP.Host ||
                vdmProdType_DFP == VDM_PRODUCT_Type_DFP.Hub))
            {
                isDRD = true;
            }

            return isDRD;
        }


        /// <summary>
        /// 6.4.4.3.1.1 ID Header VDO (VDM PD2) ,  1 VDO
        /// </summary>
        private PDOData GetVDM_DISCOV_ID_Responder_PDO2(uint uiPDO, out VDM_PRODUCT_Type_Cable prodType_Cab, out VDM_PRODUCT_Type_DFP prodTypeDFP, out VDM_PRODUCT_Type_UFP prodTypeUFP, uint specRev, Port_Power_Role portRole)
        {

            // Decodes the ID Header word into one record and reports the product types through the
            // out parameters, which the caller uses to decode later words.
            PDOData pd = new PDOData("");
            pd.PdoRawData = uiPDO;

            // The out values are set first so they are defined even if decoding throws partway.
            prodType_Cab = VDM_PRODUCT_Type_Cable.UNKNOWN;
            prodTypeDFP = VDM_PRODUCT_Type_DFP.UNKNOWN;
            prodTypeUFP = VDM_PRODUCT_Type_UFP.UNKNOWN;

            try
            {
                // Example with 0x5A001234: bit 31 is 0, bit 30 is 1, bits 29:27 give 3, bit 26 is
                // 0, bits 25:23 give 4, bits 22:21 give 0, and the vendor ID is 0x1234.
                uint Reserved_31 = (uiPDO >> 31) & 0x1;
                uint UsbComDeviceCap = (uiPDO >> 30) & 0x1;
                uint ProductType = (uiPDO >> 27) & 0x7;

                uint Product_Type_DFP = (uiPDO >> 23) & 0x7;
                uint Reserved_ModalOp_Supported = (uiPDO >> 26) & 0x1;//[26]

                uint ConnectorType = (uiPDO >> 21) & 0x3;
                // These are two overlapping views of the bits above 16: five bits (16 to 20) for
                // the specRev 2 layout and ten bits (16 to 25) for other revisions. Only one of
                // them is emitted.
                uint CableVDO_Reserved14_16 = (uiPDO >> 16) & 0x1f;
                uint Reserved_14_16 = (uiPDO >> 16) & 0x3ff;
                uint USB_VendorID = (uiPDO) & 0xFFFF;

                string bit31 = "[31]";
                string bit30 = "[30]";
                string bit2927 = "[29:27]";
                string bit2623 = "[25:23]";
                string bit26 = "[26]";
                string bit150 = "[15:0]";
                string bits2221 = "[22:21]";

                string Str_Reserved31 = "NO";
                if (Reserved_31 != 0)
                    Str_Reserved31 = "YES";
                string Str_CapOfBeingUSBHost_30 = "NO";
                if (UsbComDeviceCap != 0)
                    Str_CapOfBeingUSBHost_30 = "YES";
                string Str_Reserved26 = "NO";
                if (Reserved_ModalOp_Supported != 0)
                    Str_Reserved26 = "YES";

                string Str_ProductTypeUfp = "";
                string Str_ProductTypeDFP = "";
                // For a cable plug, bits 29:27 are displayed with the cable enum and also stored
                // as both the cable type and the UFP type. Otherwise they are cast only to the UFP
                // enum.
                if (portRole == Port_Power_Role.CablePlug)
                {

                    Str_ProductTypeUfp = ((VDM_PRODUCT_Type_Cable)ProductType).DeclaredName();
                    prodType_Cab = (VDM_PRODUCT_Type_Cable)ProductType;
                    prodTypeUFP = (VDM_PRODUCT_Type_UFP)ProductType;
                }
                else
                {
                    prodTypeUFP = (VDM_PRODUCT_Type_UFP)ProductType;
                    Str_ProductTypeUfp = ((VDM_PRODUCT_Type_UFP)ProductType).DeclaredName();

                    // Under specRev 1 a value of 3 is displayed as "Reserved", but prodTypeUFP
                    // still holds the cast value.
                    if (specRev == 1)
                    {
                        if (ProductType == 3)
                        {
                            Str_ProductTypeUfp = "Reserved";
                        }
                    }
                }

                // The DFP type is decoded only for specRev 2. For other revisions it stays
                // UNKNOWN, which makes IsDRD false and fails the DFP tests at word 4.
                if (specRev == 2)
                {
                    Str_ProductTypeDFP = ((VDM_PRODUCT_Type_DFP)Product_Type_DFP).DeclaredName();
                    prodTypeDFP = (VDM_PRODUCT_Type_DFP)Product_Type_DFP;
                }

                string Str_USB_VendorID = UsbPDHelper.GetVendorInfo((int)USB_VendorID);

                string msg = $"ID Header VDO: {UsbPDHelper.GetHexString(uiPDO, 32)}";
                pd.PdoDesc = msg;
                pd.ElementList.Add(new PDOElement(PDOEnum.USB_Vendor_ID, USB_VendorID, USB_VendorID, Str_USB_VendorID, bit150, 0));
                // specRev 2 adds the reserved bits 16 to 20, the DFP type (shown as Reserved for
                // cable plugs) and the connector type as a ConnectorTypeVDM name. Other revisions
                // add bits 25:16 as a single reserved element.
                if (specRev == 2)
                {
                    pd.ElementList.Add(new PDOElement(PDOEnum.Reserved, CableVDO_Reserved14_16, CableVDO_Reserved14_16, "", "[16:20]", 0));

                    if (portRole == Port_Power_Role.CablePlug)
                    {
                        pd.ElementList.Add(new PDOElement(PDOEnum.Reserved, Product_Type_DFP, Product_Type_DFP, "Reserved", bit2623, 0));
                    }
                    else
                    {
                        pd.ElementList.Add(new PDOElement(PDOEnum.Product_Type_DFP, Product_Type_DFP, Product_Type_DFP, Str_ProductTypeDFP, bit2623, 0));
                    }

                    pd.ElementList.Add(new PDOElement(PDOEnum.Connector_Type, ConnectorType, ConnectorType, ((ConnectorTypeVDM)ConnectorType).ToString(), bits2221, 0));
                }
                else
                    pd.ElementList.Add(new PDOElement(PDOEnum.Reserved, Reserved_14_16, Reserved_14_16, "", "[25:16]", 0));

                // These four elements are added for every revision, running from bit 26 up to bit
                // 31.
                pd.ElementList.Add(new PDOElement(PDOEnum.ModalOperation_supported, Reserved_ModalOp_Supported, Reserved_ModalOp_Supported, Str_Reserved26, bit26, 0));
                pd.ElementList.Add(new PDOElement(PDOEnum.Product_Type_UFP_Cable, ProductType, ProductType, Str_ProductTypeUfp, bit2927, 0));
                pd.ElementList.Add(new PDOElement(PDOEnum.Data_Capable_as_USB_Device, UsbComDeviceCap, UsbComDeviceCap, Str_CapOfBeingUSBHost_30, bit30, 0));
                pd.ElementList.Add(new PDOElement(PDOEnum.Data_Capable_as_USB_Host, Reserved_31, Reserved_31, Str_Reserved31, bit31, 0));
            }
            catch (Exception e)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "BeltaRex : UsbPDHelper -> GetVDM_DISCOV_ID_Responder() -> ", e);
            }
            return pd;
        }

        /// <summary>
        /// 6.4.4.3.1.2 Cert Stat VDO (VDM PD3) ,  optional 1 VDO
        /// </summary>
        private PDOData GetVDM_DISCOV_ID_RES_CertStat_PDO3(uint uiPDO, uint specRev)
        {

            PDOData pd = new PDOData("");
            pd.PdoRawData = uiPDO;
            try
            {
                // For specRev 2 the whole word is shown as the XID; XID2 equals uiPDO because its
                // mask keeps all 32 bits. Other revisions show the low 20 bits as the XID and the
                // upper 12 as Reserved. For example, 0xABC12345 gives XID 0x12345 and upper field
                // 0xABC.
                uint FW_Version = (uiPDO >> 20) & 0xFFF;
                uint XID = (uiPDO) & 0xFFFFF;
                uint XID2 = (uiPDO) & 0xFFFFFFFF;
                string str_XID = UsbPDHelper.GetHexString(XID, 20);
                string str_XID2 = UsbPDHelper.GetHexString(XID2, 32);
                string bits310 = "[31:0]";
                string bits_ = "[]";
                string bits3122 = "[31:0]";

                // The description is the same in every branch; only the elements differ by
                // revision.
                pd.PdoDesc = "Cert Stat VDO: " + UsbPDHelper.GetHexString(uiPDO, 32);

                if (specRev == 2)
                {
                    pd.PdoDesc = "Cert Stat VDO: " + UsbPDHelper.GetHexString(uiPDO, 32);
                    pd.ElementList.Add(new PDOElement(PDOEnum.XID, XID2, XID2, str_XID2, bits3122, 0));

                }
                else
                {
                    pd.PdoDesc = "Cert Stat VDO: " + UsbPDHelper.GetHexString(uiPDO, 32);
                    pd.ElementList.Add(new PDOElement(PDOEnum.XID, XID, XID, str_XID, bits_, 0));
                    pd.ElementList.Add(new PDOElement(PDOEnum.Reserved, FW_Version, FW_Version, "", bits310, 0));
                }
            }
            catch (Exception e)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "BeltaRex : UsbPDHelper -> GetVDM_DISCOV_ID_RES_CertStat_PDO3() -> ", e);
            }
            return pd;
        }

        /// <summary>
        /// 6.4.4.3.1.3 Product VDO (VDM PD4) , optional, 1 VDO
        /// </summary>
        private PDOData GetVDM_DISCOV_ID_RES_ProductVDO_PDO4(uint uiPDO)
        {

            PDOData pd = new PDOData("");
            pd.PdoRawData = uiPDO;
            try
            {

                // The upper half is the product ID and the lower half is bcdDevice. For example,
                // 0x56780100 gives 0x5678 and 0x0100. The elements are added low field first.
                uint USBPID = (uiPDO >> 16) & 0xFFFF;
                uint bcdDevice = uiPDO & 0xFFFF;

                string bits3116 = "[31:16]";
                string bits150 = "[15:0]";

                string hex_USBPID = UsbPDHelper.GetHexString(USBPID, 16);
                string hex_bcdDevice = UsbPDHelper.GetHexString(bcdDevice, 16);
                pd.PdoDesc = "Product VDO: " + UsbPDHelper.GetHexString(uiPDO, 32);
                pd.ElementList.Add(new PDOElement(PDOEnum.bcdDevice, bcdDevice, bcdDevice, hex_bcdDevice, bits150, 0));
                pd.ElementList.Add(new PDOElement(PDOEnum.USB_Product_ID, USBPID, USBPID, hex_USBPID, bits3116, 0));
            }
            catch (Exception e)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "BeltaRex : UsbPDHelper -> GetVDM_DISCOV_ID_RES_CertStat_PDO3() -> ", e);
            }
            return pd;
        }

        /// <summary>
        /// 4.3.4.3.1.6	Passive Cable VDO (PD4) ,optional, 1VDO
        /// 6.4.4.3.1.4Passive Cable VDO (VDM PD5) , optional, 1VDO
        /// 4.3.4.3.1.9	 Passive USB Hub Cable VDO (PD4), optional, 1VDO
        /// </summary>
        private PDOData GetVDM_DISCOV_ID_RES_PassiveCable(uint uiPDO, uint specRev)
        {
            // Decodes a passive cable word by extracting several overlapping bit views up front
            // and then choosing, for each field position, which view to emit based on specRev.
            PDOData pd = new PDOData("");
            pd.PdoRawData = uiPDO;
            try
            {
                uint HW_Version = (uiPDO >> 28) & 0xF;
                uint FW_Version = (uiPDO >> 24) & 0xF;

                // Bits 23:21 are used for specRev 2, while the four-bit view of bits 23:20 on the
                // next line is used for other revisions. Bit 20 alone is the specRev 2 reserved
                // element.
                uint VDO_Version = (uiPDO >> 21) & 0x7;
                uint Reserved1_20 = (uiPDO >> 20) & 0xF;      //[23:20]

                uint Reserved2_20 = (uiPDO >> 20) & 0x1;      //[20]
                // Bits 19:18 are shown through a different helper string depending on revision.
                uint CableTerminationType = (uiPDO >> 18) & 0x3;
                uint EPR_ModeCapable = (uiPDO >> 17) & 0x1;
                uint CableLatency = (uiPDO >> 13) & 0xF;
                uint CableTerminationType1211 = (uiPDO >> 11) & 0x3;
                uint Reserved_2 = (uiPDO >> 9) & 0x3;
                uint Reserved_78 = (uiPDO >> 7) & 0x3;

                // These four single-bit views of bits 10 to 7 are used only outside specRev 2.
                // specRev 2 reads bits 10:9 and 8:7 as two-bit fields instead.
                uint SstxDs_1 = (uiPDO >> 10) & 0x1;      //[10]
                uint SstxDs_2 = (uiPDO >> 9) & 0x1;
                uint SsrxDs_1 = (uiPDO >> 8) & 0x1;
                uint SsrxDs_2 = (uiPDO >> 7) & 0x1;

                uint Reserved_65 = (uiPDO >> 5) & 0x3;
                // Bits 4:3 form one reserved field for specRev 2 and two separate single-bit
                // elements for other revisions.
                uint BVCC = (uiPDO >> 3) & 0x3;
                uint Reserved_4 = (uiPDO >> 4) & 0x1;
                uint Reserved_3 = (uiPDO >> 3) & 0x1;
                uint SsSignal = (uiPDO) & 0x7;

                string bit3128 = "[31:28]";
                string bit2724 = "[27:24]";
                string bit2321 = "[23:21]";
                string bit2320 = "[23:20]";
                string bit87 = "[8:7]";
                string bit1418 = "[19:18]";
                string bit43 = "[4:3]";
                string bit1613 = "[16:13]";
                string bit1211 = "[12:11]";
                string bit109 = "[10:9]";
                string bit17 = "[17]";
                string bit10 = "[10]";
                string bit9 = "[9]";
                string bit8 = "[8]";
                string bit7 = "[7]";
                string bit64 = "[6:5]";
                string bit20 = "[20]";
                string bit4 = "[4]";
                string bit3 = "[3]";
                string bit20m = "[2:0]";
                // All display strings are computed before the revision branches pick which ones to
                // emit. Each helper takes its field as an int: bits 6:5 go to the current-handling
                // helper, bits 10:9 go to the maximum-voltage helper, and bits 2:0 go to both
                // speed helpers.
                string Str_CableTerminationTypeC2CType = UsbPDHelper.GetCableTypeCtoTypeABC((int)CableTerminationType);
                string Str_CltTyClassCapsEnCableEnd = UsbPDHelper.GetCableTypeCtoPlugRecep((int)CableTerminationType);
                string Str_USBCablelatency = UsbPDHelper.GetCableLatency((int)CableLatency);
                string Str_CableTerminationType = UsbPDHelper.GetCableTerminationType((int)CableTerminationType1211);
                string Str_MaxBVoltCap = UsbPDHelper.GetCableVbusCurrentHandlingCap((int)Reserved_65);
                string Str_MaxOperatingCurrent = UsbPDHelper.GetCableSuperSpeedSupported((int)SsSignal);
                string Str_SSSPeerInfo = UsbPDHelper.GetUSBHighestSpeed((int)SsSignal);
                string Str_USBSuperSpeedSig = UsbPDHelper.GetCableMaximumVbusVoltage((int)Reserved_2);




                pd.PdoDesc = "Cable VDO: " + UsbPDHelper.GetHexString(uiPDO, 32);
                // Elements are appended from bit 0 upward, and each position chooses its field by
                // revision.
                if (specRev == 2)
                {
                    pd.ElementList.Add(new PDOElement(PDOEnum.USB_Highest_Speed, SsSignal, SsSignal, Str_SSSPeerInfo, bit20m, 0));

                }
                else
                {
                    pd.ElementList.Add(new PDOElement(PDOEnum.USB_Superspeed_Signalling_Support, SsSignal, SsSignal, Str_MaxOperatingCurrent, bit20m, 0));
                }

                if (specRev == 2)
                {
                    pd.ElementList.Add(new PDOElement(PDOEnum.Reserved, BVCC, BVCC, "", bit43, 0));
                }
                else
                {
                    pd.ElementList.Add(new PDOElement(PDOEnum.Reserved, Reserved_3, Reserved_3, "", bit3, 0));
                    pd.ElementList.Add(new PDOElement(PDOEnum.VBUS_through_cable, Reserved_4, Reserved_4, "", bit4, 0));
                }


                pd.ElementList.Add(new PDOElement(PDOEnum.VBUS_Current_Handling_Capability, Reserved_65, Reserved_65, Str_MaxBVoltCap, bit64, 0));

                if (specRev == 2)
                {
                    pd.ElementList.Add(new PDOElement(PDOEnum.Max_VBUS_Voltage, Reserved_2, Reserved_2, Str_USBSuperSpeedSig, bit109, 0));
                    pd.ElementList.Add(new PDOElement(PDOEnum.Reserved, Reserved_78, Reserved_78, "", bit87, 0));
                }
                else
                {
                    pd.ElementList.Add(new PDOElement(PDOEnum.SSRX2_Directionality_Support, SsrxDs_2, SsrxDs_2, "", bit7, 0));
                    pd.ElementList.Add(new PDOElement(PDOEnum.SSRX1_Directionality_Support, SsrxDs_1, SsrxDs_1, "", bit8, 0));
                    pd.ElementList.Add(new PDOElement(PDOEnum.SSTX2_Directionality_Support, SstxDs_2, SstxDs_2, "", bit9, 0));
                    pd.ElementList.Add(new PDOElement(PDOEnum.SSTX1_Directionality_Support, SstxDs_1, SstxDs_1, "", bit10, 0));

                }

                pd.ElementList.Add(new PDOElement(PDOEnum.Cable_Termination_Type, CableTerminationType1211, CableTerminationType1211, Str_CableTerminationType, bit1211, 0));
                pd.ElementList.Add(new PDOElement(PDOEnum.Cable_Latency, CableLatency, CableLatency, Str_USBCablelatency, bit1613, 0));

                if (specRev == 2)
                {
                    pd.ElementList.Add(new PDOElement(PDOEnum.EPRModeCapable, EPR_ModeCapable, EPR_ModeCapable, "", bit17, 0));
                    pd.ElementList.Add(new PDOElement(PDOEnum.USB_Type_C_plug_to_USB_TypeC_Captive, CableTerminationType, CableTerminationType, Str_CltTyClassCapsEnCableEnd, bit1418, 0));

                }
                else
                {
                    pd.ElementList.Add(new PDOElement(PDOEnum.Reserved, EPR_ModeCapable, EPR_ModeCapable, "", bit17, 0));
                    pd.ElementList.Add(new PDOElement(PDOEnum.TypeC_Plug_To_TypeA_B_C_Captive, CableTerminationType, CableTerminationType, Str_CableTerminationTypeC2CType, bit1418, 0));
                }
                // specRev 2 adds the VDO version from bits 23:21 and reserved bit 20. Other
                // revisions add bits 23:20 as one reserved element whose display text is its
                // bit-range label.
                if (specRev == 2)
                {
                    pd.ElementList.Add(new PDOElement(PDOEnum.VDO_Version, VDO_Version, VDO_Version, "", bit2321, 0));
                    pd.ElementList.Add(new PDOElement(PDOEnum.Reserved, Reserved2_20, Reserved2_20, "", bit20, 0));


                }
                else
                    pd.ElementList.Add(new PDOElement(PDOEnum.Reserved, Reserved1_20, Reserved1_20, bit2320, bit2320, 0));


                // The firmware and hardware version nibbles use the same bits in every revision.
                // For example, 0x21000000 gives HW 2 and FW 1.
                pd.ElementList.Add(new PDOElement(PDOEnum.FW_Version, FW_Version, FW_Version, "", bit2724, 0));
                pd.ElementList.Add(new PDOElement(PDOEnum.HW_Version, HW_Version, HW_Version, "", bit3128, 0));
            }
            catch (Exception e)
            {
                // A failure is logged, and the record is returned with whatever elements were
                // added before it.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "BeltaRex : UsbPDHelper -> GetVDM_DISCOV_ID_RES_Cable() -> ", e);
            }
            return pd;
        }
    }
}
