/*
 * Decodes 32-bit USB Power Delivery data objects into PDOData records. Each record's ElementList
 * holds one PDOElement per bit field, carrying the raw field value, a display value, a text
 * description and a bit-range label. The DisplayPort and Thunderbolt discover-mode decoders choose
 * a bit layout from the message's SOP type. The alert, battery status, country code, Enter_USB and
 * revision decoders take a list of words and return a list of records. Shared lookup helpers turn
 * indexes and one-hot bit patterns into PDOEnum values or text, and each method catches and logs
 * its own exceptions, returning whatever it had built so far.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace SelvaDex
{
    public partial class DecodePayload
    {
        /// <summary>
        /// Decodes one DisplayPort capabilities VDO from a Discover Modes response. SOP messages
        /// are read with the port layout (port capability, receptacle, USB 2.0 signaling). SOP1
        /// messages are read with the cable layout (loss budget, UHBR13.5, active component). For
        /// any other SOP type no elements are added, so the caller gets a record holding only the
        /// raw word.
        /// </summary>
        private PDOData GetVDM_DP_Capabilities_InDiscoverModeResponse(uint uiPDO, PDMessage msg)
        {
            PDOData pdoData = new PDOData("");
            // Set before the try block, so the raw word is still present in the returned record if
            // decoding throws partway.
            pdoData.PdoRawData = uiPDO;
            try
            {
                #region DiscoverModeResponseToSOP
                // Example: uiPDO 0x00000C45 gives port capability 1 ("DP Sink Device Capable") and
                // signaling 1. It also gives receptacle bit 1, USB 2.0 bit 0, UFP_D byte 0x0C
                // ("Supported Pin Assignments: C D "), DFP_D byte 0 ("not supported") and DPAM 0
                // ("Version 2.0 or earlier").
                if (msg.sopType == SOP_TYPE.SOP)
                {
                    //B1..0 =  Port capability bits
                    uint Port_Capability = uiPDO & (0x3);
                    //B5..2 =  DisplayPort signaling version
                    uint DisplayPort_Signaling = ((uiPDO >> 2) & 0x0f);
                    //B6 =  Receptacle Indicator
                    uint Receptacle_Indication = ((uiPDO >> 6) & 0x1);
                    //B7 =  USB r2.0 signaling not used in DisplayPort Alt Mode
                    uint USB_r2_Signaling = ((uiPDO >> 7) & 0x1);
                    //B15..8 =  Supported UFP_D pin assignments
                    uint Config_UFPU_with_DFPD_Pin_Assignments = ((uiPDO >> 8) & 0xff);
                    //B23..16 = Supported DFP_D pin assignments
                    uint Config_UFPU_with_UFPD_Pin_Assignments = ((uiPDO >> 16) & 0xff);
                    //B29..24 = Reserved
                    uint Reserved_B29_24 = ((uiPDO >> 24) & 0x3F);
                    //B31..30 = DisplayPort 2.1 capabilities
                    uint DPAM_Version = ((uiPDO >> 30) & 0xff);

                    //****
                    string l_Port_Capability = "Reserved";
                    // The field has two bits, so its value is 0..3, and value 0 keeps the
                    // "Reserved" text. For example, low bits 10 give 2, "DP Source Device
                    // Capable".
                    if (Port_Capability == 1)
                        l_Port_Capability = "DP Sink Device Capable";
                    else if (Port_Capability == 2)
                        l_Port_Capability = "DP Source Device Capable";
                    else if (Port_Capability == 3)
                        l_Port_Capability = "Both DP Source and Sink Device Capable";

                    //****
                    string l_DisplayPort_Signaling = "";
                    // Only bit 0 of the four-bit signaling field is interpreted. A field of 0x1 or
                    // 0x3 gets the bit-rate text, while 0x0, 0x2 or 0x8 leaves the string empty
                    // and falls through to "Reserved" below.
                    if ((DisplayPort_Signaling & 0x001) != 0)
                        l_DisplayPort_Signaling = "Supports DP bit rates and electrical settings";

                    // The string is still empty here only when bit 0 was clear.
                    if (l_DisplayPort_Signaling == "")
                        l_DisplayPort_Signaling = "Reserved";

                    //****
                    string l_Receptacle_Indication = "DP interface is presented on a USB-C plug";
                    // Single-bit field: the default text describes 0, and any set bit selects the
                    // receptacle text.
                    if (Receptacle_Indication != 0)
                        l_Receptacle_Indication = "DP interface is presented on a USB-C receptacle";

                    //****
                    string l_USB_r2_Signaling = "USB 2.0 may be needed on A6 – A7 –or– B6 – B7 while in DisplayPort Configuration";
                    // The default text describes a clear bit 7, and a set bit replaces it with the
                    // "not needed" wording.
                    if (USB_r2_Signaling != 0)
                        l_USB_r2_Signaling = "= USB 2.0 is not needed on A6 – A7 –or– B6 – B7 while in DisplayPort Configuration";

                    //****
                    string l_Config_UFPU_with_DFPD_Pin_Assignments = "Reserved";
                    // Zero means no assignments. Any nonzero byte has at least one set bit, and
                    // each of the eight tests below appends a token for its bit. So for every
                    // nonzero value the "Reserved" default is replaced by a list.
                    if (Config_UFPU_with_DFPD_Pin_Assignments == 0)
                        l_Config_UFPU_with_DFPD_Pin_Assignments = "DP Source device pin assignments are not supported";
                    else
                    {
                        // Tokens are appended in ascending bit order, each followed by a space, so
                        // the list keeps a trailing space. Example: field 0x1C gives "Supported
                        // Pin Assignments: C D E ".
                        string l_Pin_Assignments = "";
                        // Bits 0, 1 and 5 to 7 only add "Reserved " tokens, so a field such as
                        // 0x03 reads "Supported Pin Assignments: Reserved Reserved ".
                        if ((Config_UFPU_with_DFPD_Pin_Assignments & 0x01) != 0)
                            l_Pin_Assignments += "Reserved ";

                        if ((Config_UFPU_with_DFPD_Pin_Assignments & 0x02) != 0)
                            l_Pin_Assignments += "Reserved ";

                        // Bits 2, 3 and 4 carry the named assignments C, D and E.
                        if ((Config_UFPU_with_DFPD_Pin_Assignments & 0x04) != 0)
                            l_Pin_Assignments += "C ";

                        if ((Config_UFPU_with_DFPD_Pin_Assignments & 0x08) != 0)
                            l_Pin_Assignments += "D ";

                        if ((Config_UFPU_with_DFPD_Pin_Assignments & 0x10) != 0)
                            l_Pin_Assignments += "E ";

                        if ((Config_UFPU_with_DFPD_Pin_Assignments & 0x20) != 0)
                            l_Pin_Assignments += "Reserved ";

                        if ((Config_UFPU_with_DFPD_Pin_Assignments & 0x40) != 0)
                            l_Pin_Assignments += "Reserved ";

                        if ((Config_UFPU_with_DFPD_Pin_Assignments & 0x80) != 0)
                            l_Pin_Assignments += "Reserved ";

                        // For a nonzero byte this test always passes, because every bit above adds
                        // a token.
                        if (l_Pin_Assignments != "")
                            l_Config_UFPU_with_DFPD_Pin_Assignments = "Supported Pin Assignments: " + l_Pin_Assignments;
                    }

                    //****
                    string l_Config_UFPU_with_UFPD_Pin_Assignments = "Reserved";
                    // Same decoding as the byte above, applied to bits 23..16. Example: field 0x04
                    // gives "Supported Pin Assignments: C ".
                    if (Config_UFPU_with_UFPD_Pin_Assignments == 0)
                        l_Config_UFPU_with_UFPD_Pin_Assignments = "DFP_D pin assignments are not supported";

                    else
                    {
                        // This local is scoped to this else block, so it does not clash with the
                        // one used for bits 15..8.
                        string l_Pin_Assignments = "";
                        if ((Config_UFPU_with_UFPD_Pin_Assignments & 0x01) != 0)
                            l_Pin_Assignments += "Reserved ";

                        if ((Config_UFPU_with_UFPD_Pin_Assignments & 0x02) != 0)
                            l_Pin_Assignments += "Reserved ";

                        if ((Config_UFPU_with_UFPD_Pin_Assignments & 0x04) != 0)
                            l_Pin_Assignments += "C ";

                        if ((Config_UFPU_with_UFPD_Pin_Assignments & 0x08) != 0)
                            l_Pin_Assignments += "D ";

                        if ((Config_UFPU_with_UFPD_Pin_Assignments & 0x10) != 0)
                            l_Pin_Assignments += "E ";

                        if ((Config_UFPU_with_UFPD_Pin_Assignments & 0x20) != 0)
                            l_Pin_Assignments += "Reserved ";

                        if ((Config_UFPU_with_UFPD_Pin_Assignments & 0x40) != 0)
                            l_Pin_Assignments += "Reserved ";

                        if ((Config_UFPU_with_UFPD_Pin_Assignments & 0x80) != 0)
                            l_Pin_Assignments += "Reserved ";

                        if (l_Pin_Assignments != "")
                            l_Config_UFPU_with_UFPD_Pin_Assignments = "Supported Pin Assignments: " + l_Pin_Assignments;
                    }

                    //****
                    string l_DPAM_Version = "Version 2.0 or earlier";
                    // Shifting a 32-bit unsigned value right by 30 leaves only bits 31..30, so the
                    // field is 0..3 despite the 0xff mask. Only 1 selects the 2.1 text; 0, 2 and 3
                    // all read "Version 2.0 or earlier".
                    if (DPAM_Version == 1)
                        l_DPAM_Version = "Version 2.1 or higher";

                    //***
                    string strPDVal = "DP Configuration VDO: " + UsbPDHelper.GetHexString(uiPDO, 32);

                    // The description line shows the whole word in hex as produced by
                    // UsbPDHelper.GetHexString with a width of 32.
                    pdoData.PdoDesc = strPDVal;
                    // Elements are added from bit 0 upward, each with the field as both raw and
                    // display value and its bit range as label. Reserved bits 29..24 also get an
                    // element so the whole word is covered.
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Port_Capability, Port_Capability, Port_Capability, l_Port_Capability, "B1..0"));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Displayport_Signaling, DisplayPort_Signaling, DisplayPort_Signaling, l_DisplayPort_Signaling, "B5..2"));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Receptacle_Indication, Receptacle_Indication, Receptacle_Indication, l_Receptacle_Indication, "B6"));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.USB_r2_Signaling, USB_r2_Signaling, USB_r2_Signaling, l_USB_r2_Signaling, "B7"));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Config_UFPU_with_DFPD_Pin_Assignments, Config_UFPU_with_DFPD_Pin_Assignments, Config_UFPU_with_DFPD_Pin_Assignments, l_Config_UFPU_with_DFPD_Pin_Assignments, "B15..8"));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Config_UFPU_with_UFPD_Pin_Assignments, Config_UFPU_with_UFPD_Pin_Assignments, Config_UFPU_with_UFPD_Pin_Assignments, l_Config_UFPU_with_UFPD_Pin_Assignments, "B23..16"));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, Reserved_B29_24, Reserved_B29_24, "Reserved", "B29..24"));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.DPAM_Version, DPAM_Version, DPAM_Version, l_DPAM_Version, "B31..30"));

                }
                #endregion
                #region DiscoverModeResponseToSOP1
                else if (msg.sopType == SOP_TYPE.SOP1)
                {
                    //B1..0 = Reserved
                    uint Reserved_B1_0 = uiPDO & (0x3);
                    //B5..2 = : DisplayPort signaling version
                    uint DisplayPort_Signaling = ((uiPDO >> 2) & 0x0f);
                    //B6 = : DP80LL Loss Budget Support
                    uint DP80LL_Loss_Budget_Support = ((uiPDO >> 6) & 0x1);
                    //B7 = Reserved
                    uint Reserved_B7 = ((uiPDO >> 7) & 0x1);
                    //B15..8 = : Supported UFP_D pin assignments
                    uint Config_UFPU_with_DFPD_Pin_Assignments = ((uiPDO >> 8) & 0xff);
                    //B23..16 = Supported DFP_D pin assignments
                    uint Config_UFPU_with_UFPD_Pin_Assignments = ((uiPDO >> 16) & 0xff);
                    //B25..24 = Reserved
                    uint Reserved_B25_24 = ((uiPDO >> 24) & 0x3);
                    //B26 = The cable supports UHBR13.5
                    uint Cable_UHBR13_5_Support = ((uiPDO >> 26) & 0x1);
                    //B27 = Reserved
                    uint Reserved_B27 = ((uiPDO >> 27) & 0x1);
                    //B29..28 = Cable active component
                    uint Cable_Active_Component = ((uiPDO >> 28) & 0x3);
                    //B31..30 =: DisplayPort 2.1 capabilities
                    uint DPAM_Version = ((uiPDO >> 30) & 0xff);

                    //****
                    string l_DisplayPort_Signaling = "Reserved";
                    // Bit 0 replaces "Reserved" with the first text, and bit 2 appends the UHBR20
                    // text directly after whatever is there. Example: field 0x1 gives only the
                    // first sentence, and field 0x5 gives both texts joined with no separator.
                    if ((DisplayPort_Signaling & 1) != 0)
                        l_DisplayPort_Signaling = "Supports all defined DP bit rates up to HBR3.XX1Xb = Supports DP bit rate UHBR10.";
                    if ((DisplayPort_Signaling & 4) != 0)
                        l_DisplayPort_Signaling += "Supports DP bit rate of UHBR20";
                    // Checked last so that, when bits 0, 1 and 2 are all set (field 0x7 or 0xF),
                    // one combined sentence overwrites the texts built above.
                    if ((DisplayPort_Signaling & 7) == 7)
                        l_DisplayPort_Signaling = "Supports all DP bit rates, including UHBR10 and UHBR20";

                    //****
                    string l_Config_UFPU_with_DFPD_Pin_Assignments = "Reserved";
                    // Unlike the SOP branch, only bits 2..4 are named here. A nonzero field whose
                    // set bits all lie outside that range, such as 0x01, leaves the list empty and
                    // the text stays "Reserved". Example: 0x18 gives "Supported Pin Assignments: D
                    // USB-C and E ".
                    if (Config_UFPU_with_DFPD_Pin_Assignments == 0)
                        l_Config_UFPU_with_DFPD_Pin_Assignments = "DFP_D pin assignments are not supported";
                    else
                    {
                        string pinAssignments = "";
                        if ((Config_UFPU_with_DFPD_Pin_Assignments & 4) != 0)
                            pinAssignments += "C ";
                        if ((Config_UFPU_with_DFPD_Pin_Assignments & 8) != 0)
                            pinAssignments += "D ";
                        if ((Config_UFPU_with_DFPD_Pin_Assignments & 16) != 0)
                            pinAssignments += "USB-C and E ";
                        // The list is empty only when bits 2..4 are all clear, in which case
                        // "Reserved" stays.
                        if (pinAssignments != "")
                            l_Config_UFPU_with_DFPD_Pin_Assignments = "Supported Pin Assignments: " + pinAssignments;
                    }

                    //****
                    string l_Config_UFPU_with_UFPD_Pin_Assignments = "Reserved";
                    // Same three-bit decoding as above, applied to bits 23..16.
                    if (Config_UFPU_with_UFPD_Pin_Assignments == 0)
                        l_Config_UFPU_with_UFPD_Pin_Assignments = "DFP_D pin assignments are not supported";
                    else
                    {
                        string pinAssignments = "";
                        if ((Config_UFPU_with_UFPD_Pin_Assignments & 4) != 0)
                            pinAssignments += "C ";
                        if ((Config_UFPU_with_UFPD_Pin_Assignments & 8) != 0)
                            pinAssignments += "D ";
                        if ((Config_UFPU_with_UFPD_Pin_Assignments & 16) != 0)
                            pinAssignments += "USB-C and E ";
                        if (pinAssignments != "")
                            l_Config_UFPU_with_UFPD_Pin_Assignments = "Supported Pin Assignments: " + pinAssignments;
                    }

                    //****
                    string l_DP80LL_Loss_Budget_Support = "Not supported";
                    // Single-bit field; the comparison with 1 is enough because the mask leaves
                    // only 0 or 1.
                    if (DP80LL_Loss_Budget_Support == 1)
                        l_DP80LL_Loss_Budget_Support = "Supported";

                    //****
                    string l_Cable_UHBR13_5_Support = "Not supported or capability is unknown";
                    // Single-bit field; 0 covers both "not supported" and "unknown".
                    if (Cable_UHBR13_5_Support == 1)
                        l_Cable_UHBR13_5_Support = "Supported";

                    //****
                    string l_Cable_Active_Component = "Passive";
                    // Two-bit field where each value 0..3 has its own text, with 0 kept as
                    // "Passive". The three tests are separate ifs, but the values exclude each
                    // other, so at most one of them matches.
                    if (Cable_Active_Component == 1)
                        l_Cable_Active_Component = "Active re-timer";
                    if (Cable_Active_Component == 2)
                        l_Cable_Active_Component = "Active re-driver";
                    if (Cable_Active_Component == 3)
                        l_Cable_Active_Component = "Optical";

                    //****
                    string l_DPAM_Version = "Version 2.0 or earlier";
                    // As in the SOP branch, bits 31..30 give 0..3 and only 1 maps to the 2.1 text.
                    if (DPAM_Version == 1)
                        l_DPAM_Version = "Version 2.1 or higher";

                    string strPDVal = "SOP DP Configuration VDO: " + UsbPDHelper.GetHexString(uiPDO, 32);

                    pdoData.PdoDesc = strPDVal;
                    // Every bit of the word is covered by exactly one element, the four reserved
                    // ranges included, listed from bit 0 upward. Reserved elements carry the fixed
                    // text "Reserved".
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, Reserved_B1_0, Reserved_B1_0, "Reserved", "B1..0"));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Displayport_Signaling, DisplayPort_Signaling, DisplayPort_Signaling, l_DisplayPort_Signaling,"B5..2"));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.DP80LL_Loss_Budget_Support, DP80LL_Loss_Budget_Support, DP80LL_Loss_Budget_Support, l_DP80LL_Loss_Budget_Support, "B6"));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, Reserved_B7, Reserved_B7, "Reserved", "B7"));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Config_UFPU_with_DFPD_Pin_Assignments, Config_UFPU_with_DFPD_Pin_Assignments, Config_UFPU_with_DFPD_Pin_Assignments, l_Config_UFPU_with_DFPD_Pin_Assignments, "B15..8"));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Config_UFPU_with_UFPD_Pin_Assignments, Config_UFPU_with_UFPD_Pin_Assignments, Config_UFPU_with_UFPD_Pin_Assignments, l_Config_UFPU_with_UFPD_Pin_Assignments, "B23..16"));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, Reserved_B25_24, Reserved_B25_24, "Reserved", "B25..24"));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Cable_UHBR13_5_Support, Cable_UHBR13_5_Support, Cable_UHBR13_5_Support, l_Cable_UHBR13_5_Support, "B26"));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, Reserved_B27, Reserved_B27, "Reserved", "B27"));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Cable_Active_Component, Cable_Active_Component, Cable_Active_Component, l_Cable_Active_Component,"B29..28"));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.DPAM_Version, DPAM_Version, DPAM_Version, l_DPAM_Version, "B31..30"));
                }
                #endregion
            }
            catch (Exception ex)
            {
                // On an exception the elements added before the failure remain, and that partly
                // filled record is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "BeltaRex : UsbPDHelper -> GetVDM_DP_StatusUpdate() -> ", ex);
            }
            return pdoData;
        }
        /// <summary>
        /// Decodes a Thunderbolt discover-mode VDO, but only for SOP1 messages; any other SOP type
        /// returns a record holding just the raw word. Fields are split out but not interpreted:
        /// each element has an empty description, and its text slot holds only a bit-range label.
        /// </summary>
        private PDOData GetVDMSOP1TBTDiscoverModeResponsee(uint uiPDO, PDMessage msg)
        {
            PDOData pdoData = new PDOData("");
            pdoData.PdoRawData = uiPDO;
            try
            {
                // Example: 0x02030001 gives Active_Passive 1, Cable_Speed_Support 3 and
                // TBT_Alt_Mode 0x0001, with every other field 0.
                if (msg.sopType == SOP_TYPE.SOP1)
                {                    
                    //B[31:26] Reserved
                    uint TBT_r_31_26 = (uiPDO >> 26) & 0x3F;
                    //B25 Active_Passive
                    uint Active_Passive = (uiPDO >> 25) & 0x1;
                    //B24 Reserved
                    uint TBT_r_24 = (uiPDO >> 24) & 0x1;
                    //B23 Active_Cable_Plug_Link_Training 
                    uint Active_Cable_Plug_Link_Training = (uiPDO >> 23) & 0x1;
                    //B22 Retimer
                    uint Retimer = (uiPDO >> 22) & 0x1;
                    //B21 Cable_Type
                    uint Cable_Type = (uiPDO >> 21) & 0x1;
                    //B[20:19] TBT_Rounded_Support
                    uint TBT_Rounded_Support = (uiPDO >> 19) & 0x3;
                    //B[18:16] Cable_Speed_Support
                    uint Cable_Speed_Support = (uiPDO >> 16) & 0x7;
                    //B[15:0] TBT_Alt_Mode
                    uint TBT_Alt_Mode = uiPDO & 0xffff;

                    //****
                    string Reserved_B_31_26 = "[B31-26]";
                    //****                    
                    string l_Active_Passive = "[B25]";
                    //****
                    string Reserved_B24 = "[B24]";
                    //****                    
                    string l_TBT_Active_Cable_Plug_Link_Training = "[B23]";
                    //****                    
                    string l_Retimer = "[B22]";
                    //****
                    string l_Cable_Type = "[21]";
                    //****
                    string l_TBT_Rounded_Support = "[B20-19]";
                    //****
                    string l_Cable_Speed_Support = "[B18-16]";
                    //****
                    string l_TBT_Alt_Mode = " [B15-0]";

                    // Elements are added from bit 31 downward, the reverse of the DisplayPort
                    // decoder. The full word is covered, including reserved bits 31..26 and bit
                    // 24.
                    string strPDVal = "SOP1 TBT Discover Mode " + UsbPDHelper.GetHexString(uiPDO, 32);
                    pdoData.PdoDesc = strPDVal;
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, TBT_r_31_26, TBT_r_31_26, "", Reserved_B_31_26));                    
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Active_Passive, Active_Passive, Active_Passive, "", l_Active_Passive));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, TBT_r_24, TBT_r_24, "", Reserved_B24));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Active_Cable_Plug_Link_Training, Active_Cable_Plug_Link_Training, Active_Cable_Plug_Link_Training, "", l_TBT_Active_Cable_Plug_Link_Training));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Retimer, Retimer, Retimer, "", l_Retimer));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Cable_Type, Cable_Type, Cable_Type, "", l_Cable_Type));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.TBT_Rounded_Support, TBT_Rounded_Support, TBT_Rounded_Support, "", l_TBT_Rounded_Support));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Cable_Speed, Cable_Speed_Support, Cable_Speed_Support, "", l_Cable_Speed_Support));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.TBT_Alt_Mode, TBT_Alt_Mode, TBT_Alt_Mode, "", l_TBT_Alt_Mode, 0));
                }
            }
            catch (Exception ex)
            {
                // Any elements added before a failure stay in the returned record.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "BeltaRex : UsbPDHelper -> GetVDM_DP_StatusUpdate() -> ", ex);
            }
            return pdoData;
        }
        #region EPR_Supply_Pdolist
        /// <summary>
        /// Maps a zero-based slot index to SVID1..SVID12; for example, ind 4 gives SVID5. An index
        /// outside 0..11, negatives included, falls through to the initial SVID1, so it cannot be
        /// told apart from index 0.
        /// </summary>
        private PDOEnum GetSVIDEnum(int ind)
        {
            // This default is what the caller gets for any unmatched index.
            PDOEnum pdoEnum = PDOEnum.SVID1;
            try
            {
                if (ind == 0)
                    pdoEnum = PDOEnum.SVID1;
                else if (ind == 1)
                    pdoEnum = PDOEnum.SVID2;
                else if (ind == 2)
                    pdoEnum = PDOEnum.SVID3;
                else if (ind == 3)
                    pdoEnum = PDOEnum.SVID4;
                else if (ind == 4)
                    pdoEnum = PDOEnum.SVID5;
                else if (ind == 5)
                    pdoEnum = PDOEnum.SVID6;
                else if (ind == 6)
                    pdoEnum = PDOEnum.SVID7;
                else if (ind == 7)
                    pdoEnum = PDOEnum.SVID8;
                else if (ind == 8)
                    pdoEnum = PDOEnum.SVID9;
                else if (ind == 9)
                    pdoEnum = PDOEnum.SVID10;
                else if (ind == 10)
                    pdoEnum = PDOEnum.SVID11;
                else if (ind == 11)
                    pdoEnum = PDOEnum.SVID12;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "BeltaRex : UsbPDHelper -> GetSVIDEnum() -> ", ex);
            }
            return pdoEnum;
        }
        /// <summary>
        /// Maps a zero-based index 0..5 to Mode1..Mode6. Any other index keeps the Mode1 default,
        /// so index 9 and index 0 give the same result.
        /// </summary>
        private PDOEnum GetModeEnum(int ind)
        {
            PDOEnum pdoEnum = PDOEnum.Mode1;
            try
            {
                if (ind == 0)
                    pdoEnum = PDOEnum.Mode1;
                else if (ind == 1)
                    pdoEnum = PDOEnum.Mode2;
                else if (ind == 2)
                    pdoEnum = PDOEnum.Mode3;
                else if (ind == 3)
                    pdoEnum = PDOEnum.Mode4;
                else if (ind == 4)
                    pdoEnum = PDOEnum.Mode5;
                else if (ind == 5)
                    pdoEnum = PDOEnum.Mode6;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "BeltaRex : UsbPDHelper -> GetSVIDEnum() -> ", ex);
            }
            return pdoEnum;
        }
        /// <summary>
        /// Finds the supply type of the PDO at a one-based position in PDOlst, returning Fixed when
        /// the position cannot be used. APDOSupplyType stays null unless the chosen PDO's
        /// Supply_Type element has a DecValue equal to Augmented_PDO. In that case it is set to
        /// that PDO's programmable_power_Supply_Type element.
        /// </summary>
        private PowerSupplyType Get_Supplytype_PDOind(List<PDOData> PDOlst, uint pdoInd, bool isEPRReqAccess, out PDOElement APDOSupplyType)
        {
            PowerSupplyType type = PowerSupplyType.Fixed;
            APDOSupplyType = null;
            try
            {
                // With an empty list, any pdoInd returns the Fixed default.
                if (PDOlst.Count == 0)
                    return type;
                // Position 0 is not a valid one-based position, so it also returns Fixed.
                if (pdoInd == 0)
                    return type;
                // A position past the list length returns Fixed, so the block below only runs for
                // 1..Count.
                if (pdoInd > PDOlst.Count)
                    return type;
                if (pdoInd > 0 && pdoInd <= PDOlst.Count)
                {
                    // pdoInd is one-based, so position 1 reads PDOlst[0] and position 3 reads the
                    // third entry.
                    PDOData data = PDOlst[(int)(pdoInd - 1)];
                    // With isEPRReqAccess the entry at index pdoInd is read instead, one entry
                    // further along; position 3 reads PDOlst[3], the fourth entry. When pdoInd
                    // equals the count, that index lies outside the list and the exception is
                    // handled by the catch, which returns Fixed.
                    if (isEPRReqAccess) data = PDOlst[(int)pdoInd];
                    PDOElement pDOElement1 = data.GetPDOElement(PDOEnum.Supply_Type);
                    type = UsbPDHelper.GetSupplyType(pDOElement1.ParamValue);
                    // This test uses the element's DecValue, not the type just returned by
                    // GetSupplyType, and casts both sides to int before comparing.
                    if ((int)pDOElement1.DecValue == (int)PowerSupplyType.Augmented_PDO)
                    {
                        //EPR APDO
                        APDOSupplyType = data.GetPDOElement(PDOEnum.programmable_power_Supply_Type);
                    }
                }


            }
            catch (Exception ex)
            {
                // Resets the result so a failure partway never returns a type taken from a
                // half-read PDO. APDOSupplyType is assigned only as the last step, so after an
                // exception it is still null.
                type = PowerSupplyType.Fixed;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "BeltaRex : UsbPDHelper -> GetSVIDEnum() -> ", ex);
            }
            return type;
        }
        #endregion
        /// <summary>
        /// Maps a two-bit battery status value to its name: 0 charging, 1 discharging, 2 idle, 3
        /// reserved. Any larger value returns the empty string. Battery_Status_PdoDataList passes a
        /// two-bit field, so from there one of the four names always comes back.
        /// </summary>
        public string GetBatteryInfo(uint ind)
        {
            string str = "";
            try
            {
                if (ind == 0)
                    str = "Battery_Charging";
                else if (ind == 1)
                    str = "Battery_Discharging";
                else if (ind == 2)
                    str = "Battery_Idle";
                else if (ind == 3)
                    str = "Reserved";
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "BeltaRex : UsbPDHelper -> GetBatteryStatus() -> ", ex);
            }
            return str;
        }
        #region Alert_Disaplayresults
        /// <summary>
        /// Turns a one-hot four-bit battery mask into a one-based position: 1 gives 1, 2 gives 2, 4
        /// gives 3 and 8 gives 4. Zero, or a mask with more than one bit set such as 0x3 or 0x5,
        /// returns 0. So several batteries flagged at once show 0 as the display value in
        /// Alert_PdoDataList.
        /// </summary>
        public uint GetBatteriesBitField(uint val)
        {
            uint descVal = 0;
            try
            {
                // The four tests are separate ifs, but each compares against a different single
                // value, so at most one assigns.
                if (val == 1)
                    descVal = 1;
                if (val == 2)
                    descVal = 2;
                if (val == 4)
                    descVal = 3;
                if (val == 8)
                    descVal = 4;

            }
            catch (Exception ex)
            {
                descVal = 0;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "BeltaRex : UsbPDHelper -> GetBatteriesBitField() -> ", ex);
            }
            return descVal;

        }
        /// <summary>
        /// Writes the name of one alert flag into desc when val is nonzero. A zero val, or an
        /// alertField not listed in the switch, leaves desc as it was. Alert_PdoDataList calls this
        /// from bit 0 to bit 7 with one shared string, so each set flag overwrites the last.
        /// Example: alert byte 0x06 ends as "OCP Event".
        /// </summary>
        private void GetTypeOfAlertDescription(uint val, PDOEnum alertField, ref string desc)
        {
            try
            {
                string alertDesc = string.Empty;
                // The early return keeps whatever an earlier call wrote, so a clear flag never
                // erases the name of a lower set flag.
                if (val == 0)
                    return;
                switch (alertField)
                {
                    case PDOEnum.Reserved:
                        alertDesc = "Reserved";
                        break;
                    case PDOEnum.Battery_Status_Change:
                        alertDesc = "Battery Status Change";
                        break;
                    case PDOEnum.OCP_Event:
                        alertDesc = "OCP Event";
                        break;
                    case PDOEnum.OTP_Event:
                        alertDesc = "OTP Event";
                        break;
                    case PDOEnum.Operating_Condition:
                        alertDesc = "Operating Condition";
                        break;
                    case PDOEnum.Source_Inputs:
                        alertDesc = "Source Inputs";
                        break;
                    case PDOEnum.OVP_Event:
                        alertDesc = "OVP Event";
                        break;
                    case PDOEnum.Extended_Alert_Event:
                        alertDesc = "Extended Alert Event";
                        break;
                    default:
                        alertDesc = string.Empty;
                        break;

                }
                // Stops the default branch's empty string from wiping a description set by an
                // earlier call.
                if (!string.IsNullOrEmpty(alertDesc))
                    desc = alertDesc;

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "GetTypeOfAlertDescription() -> ", ex);
            }

        }
        /// <summary>
        /// Names the battery marked by a one-hot four-bit mask, where the lowest bit has the lowest
        /// number. Fixed batteries are numbered 0..3 and hot-swap batteries 4..7. Any other mask,
        /// including 0 and multi-bit masks, or any other batType, gives the empty string. Example:
        /// Hot_Swap_Batteries with val 4 gives "Battery 6".
        /// </summary>
        private string GetBatteryDescription(uint val, PDOEnum batType)
        {

            string str = string.Empty;
            try
            {
                switch (batType)
                {
                    case PDOEnum.Fixed_Batteries:
                        switch (val)
                        {
                            case 1:
                                str = "Battery 0";
                                break;
                            case 2:
                                str = "Battery 1";
                                break;
                            case 4:
                                str = "Battery 2";
                                break;
                            case 8:
                                str = "Battery 3";
                                break;
                            default:
                                str = "";
                                break;
                        }
                        break;
                    case PDOEnum.Hot_Swap_Batteries:
                        switch (val)
                        {
                            case 1:
                                str = "Battery 4";
                                break;
                            case 2:
                                str = "Battery 5";
                                break;
                            case 4:
                                str = "Battery 6";
                                break;
                            case 8:
                                str = "Battery 7";
                                break;
                            default:
                                str = "";
                                break;
                        }
                        break;
                    default:
                        str = "";
                        break;


                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "GetBatteryDescription() -> ", ex);
            }
            return str;

        }
        #endregion

        #region Alert_Data_Message

        /// <summary>
        /// Decodes a Battery_Status data object, reading only the first word; an empty list gives
        /// an empty result, and extra words are ignored. The single record holds the capacity field
        /// (bits 31..16) and the battery info byte (bits 15..8) with four sub-elements. It also
        /// holds a reserved byte (bits 7..0).
        /// </summary>
        private List<PDOData> Battery_Status_PdoDataList(List<uint> pdoList)
        {
            List<PDOData> pdoDataList = new List<PDOData>();
            try
            {
                if (pdoList.Count > 0)
                {
                    PDOData pdoData = new PDOData("");
                    // The raw word is stored so the record still shows the full value if decoding
                    // fails later.
                    pdoData.PdoRawData = pdoList[0];

                    //***
                    uint batStatus1 = (pdoList[0] >> 16) & 0xffff;
                    // Labels give the word-level bit range of each field; the sub-fields further
                    // down use positions within their byte instead.
                    string batStatus1Val = "[31:16]";
                    //***
                    uint batStatus23 = (pdoList[0] >> 8) & 0xff;
                    string batStatus23Val = "[15:8]";
                    //***
                    uint batStatus4 = (pdoList[0]) & 0xff;
                    string batStatus4Val = "[7:0]";

                    //***
                    double batCap = batStatus1 * 0.1;
                    string batInfo = "";
                    // Capacity is counted in tenths, so 0x01F4 (500) gives a display value of
                    // 50.0. 0xFFFF marks an unknown state of charge: the description says so, but
                    // the display value is still computed as 6553.5.
                    if (batStatus1 == 0xffff)
                        batInfo = "Battery SOC Unknown";

                    //***
                    string invalidRef = "";
                    // Sub-field positions count within the battery info byte, so [0] here is bit 8
                    // of the whole word.
                    uint invalidBatRef = (batStatus23) & 0x01;
                    string invalidBatRefVal = "[0]";
                    if (invalidBatRef == 1)
                        invalidRef = "Invalid_battery_Ref";

                    // This line runs on every decode, not only on errors, and logs the
                    // invalid-reference bit and its text at Critical level.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "BeltaRex : BatteryStatusPDO: -> " + invalidBatRef.ToString() + "   " + invalidRef);

                    //***
                    uint presentBat = (batStatus23 >> 1) & 0x01;
                    string presentBatVal = "[1]";
                    string presentBatInfo = "";
                    // Bit 1 of the byte (bit 9 of the word); when clear, the description stays
                    // empty.
                    if (presentBat == 1)
                        presentBatInfo = "Battery_is_Present";

                    //***
                    uint batInfoVal = (batStatus23 >> 2) & 0x03;
                    string batInfo1Val = "[3:2]";
                    // The field has two bits, so GetBatteryInfo always receives 0..3 and always
                    // returns one of its four names.
                    string batDispInfo = GetBatteryInfo(batInfoVal);

                    //***
                    uint batStat = (batStatus23 >> 4) & 0x0f;
                    // The upper nibble of the byte is kept as a Reserved sub-element with no
                    // description.
                    string batStatVal = "[7:4]";

                    //***
                    PDOElement batInfoElement = new PDOElement(PDOEnum.BatteryInfo, batStatus23, batStatus23, "", batStatus23Val);
                    // The parent element holds the whole byte as its value with an empty
                    // description. Its four sub-elements split that byte from bit 0 upward.
                    batInfoElement.SubElementList.Add(new PDOElement(PDOEnum.Invalid_Battery_ref, invalidBatRef, invalidBatRef, invalidRef, invalidBatRefVal));
                    batInfoElement.SubElementList.Add(new PDOElement(PDOEnum.Battery_is_Present, presentBat, presentBat, presentBatInfo, presentBatVal));
                    batInfoElement.SubElementList.Add(new PDOElement(PDOEnum.Battery_Status_Ref, batInfoVal, batInfoVal, batDispInfo, batInfo1Val));                    
                    batInfoElement.SubElementList.Add(new PDOElement(PDOEnum.Reserved, batStat, batStat, "", batStatVal));

                    // The raw capacity field is the element value, the scaled capacity is its
                    // display value, and the unknown-SOC note is its text.
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Battery_Preset_Capacity, batStatus1, batCap, batInfo, batStatus1Val));
                    pdoData.ElementList.Add(batInfoElement);
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, batStatus4, batStatus4, "", batStatus4Val));
                    pdoDataList.Add(pdoData);
                    

                }

            }
            catch (Exception ex)
            {

                // An exception after the record was built but before it was added leaves the list
                // empty.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "BeltaRex : UsbPDHelper -> Battery_Status_PdoDataList() -> ", ex);
            }
            return pdoDataList;
        }
        /// <summary>
        /// Decodes Alert data objects, producing one record per word, so n words give n records in
        /// the same order. Each record holds the alert type byte (bits 31..24) with one sub-element
        /// per flag and the fixed and hot-swap battery nibbles. It also holds the reserved bits
        /// 15..4 and the extended alert type (bits 3..0).
        /// </summary>
        private List<PDOData> Alert_PdoDataList(List<uint> pdoList)
        {
            List<PDOData> pdoDataList = new List<PDOData>();
            try
            {
                for (int i = 0; i < pdoList.Count; i++)
                {
                    PDOData pdoData = new PDOData("");
                    pdoData.PdoRawData = pdoList[i];

                    // Example: word 0x04200000 gives alert byte 0x04, fixed-battery nibble 2,
                    // hot-swap nibble 0, reserved 0 and extended type 0.
                    uint alertType = (pdoList[i] >> 24) & 0xff;

                    uint battType1 = (pdoList[i] >> 20) & 0x0f;
                    uint battType2 = (pdoList[i] >> 16) & 0x0f;
                    uint reservedVal = (pdoList[i] >> 4) & 0xfff;
                    uint extAlertType = (pdoList[i]) & 0xf;

                    string alertTypeVal = "[31:24]";

                    string battType1Val = "[23:20]";
                    string battType2Val = "[19:16]";
                    string reservedValSubstr = "[15:4]";
                    string extAlertTypeVal = "[3:0]";

                    //***
                    string alertTypeStr = string.Empty;
                    // The eight flags are decoded in ascending bit order into one shared string.
                    // Because each set flag overwrites the previous name, reordering these calls
                    // would change which flag the Type_of_Alert description names.
                    uint reserved1 = (alertType & 0x01);
                    GetTypeOfAlertDescription(reserved1, PDOEnum.Reserved, ref alertTypeStr);

                    uint batStatusChange = (alertType >> 1) & 0x01;
                    GetTypeOfAlertDescription(batStatusChange, PDOEnum.Battery_Status_Change, ref alertTypeStr);

                    uint overCurrent = (alertType >> 2) & 0x01;
                    GetTypeOfAlertDescription(overCurrent, PDOEnum.OCP_Event, ref alertTypeStr);

                    uint overTemp = (alertType >> 3) & 0x01;
                    GetTypeOfAlertDescription(overTemp, PDOEnum.OTP_Event, ref alertTypeStr);

                    uint opCondChange = (alertType >> 4) & 0x01;
                    GetTypeOfAlertDescription(opCondChange, PDOEnum.Operating_Condition, ref alertTypeStr);

                    uint srcInpChange = (alertType >> 5) & 0x01;
                    GetTypeOfAlertDescription(srcInpChange, PDOEnum.Source_Inputs, ref alertTypeStr);

                    uint overVolt = (alertType >> 6) & 0x01;
                    GetTypeOfAlertDescription(overVolt, PDOEnum.OVP_Event, ref alertTypeStr);

                    uint extAlert = (alertType >> 7) & 0x01;
                    GetTypeOfAlertDescription(extAlert, PDOEnum.Extended_Alert_Event, ref alertTypeStr);

                    // These labels are positions within the alert byte, so [0] is bit 24 of the
                    // word.
                    string reserved1Val = "[0]";
                    string batStatusChangeVal = "[1]";
                    string overCurrentVal = "[2]";
                    string overTempVal = "[3]";
                    string opCondChangeVal = "[4]";
                    string srcInpChangeVal = "[5]";
                    string overVoltVal = "[6]";
                    string extAlertVal = "[7]";


                    //*****
                    PDOElement typeofAlterElement = new PDOElement(PDOEnum.Type_of_Alert, alertType, alertType, alertTypeStr, alertTypeVal);

                    // Flag sub-elements carry no description; only the parent element names a
                    // flag, and it names only the highest set one.
                    typeofAlterElement.SubElementList.Add(new PDOElement(PDOEnum.Reserved, reserved1, reserved1, "", reserved1Val));
                    typeofAlterElement.SubElementList.Add(new PDOElement(PDOEnum.Battery_Status_Change, batStatusChange, batStatusChange, "", batStatusChangeVal));
                    typeofAlterElement.SubElementList.Add(new PDOElement(PDOEnum.OCP_Event, overCurrent, overCurrent, "", overCurrentVal));
                    typeofAlterElement.SubElementList.Add(new PDOElement(PDOEnum.OTP_Event, overTemp, overTemp, "", overTempVal));
                    typeofAlterElement.SubElementList.Add(new PDOElement(PDOEnum.Operating_Condition, opCondChange, opCondChange, "", opCondChangeVal));
                    typeofAlterElement.SubElementList.Add(new PDOElement(PDOEnum.Source_Inputs, srcInpChange, srcInpChange, "", srcInpChangeVal));
                    typeofAlterElement.SubElementList.Add(new PDOElement(PDOEnum.OVP_Event, overVolt, overVolt, "", overVoltVal));
                    typeofAlterElement.SubElementList.Add(new PDOElement(PDOEnum.Extended_Alert_Event, extAlert, extAlert, "", extAlertVal));


                    pdoData.ElementList.Add(typeofAlterElement);
                    // For each battery nibble, the raw nibble is the value and the
                    // GetBatteriesBitField position is the display value. GetBatteryDescription
                    // supplies the text. For word 0x04200000 the fixed nibble 2 gives display
                    // value 2 and "Battery 1", and the hot-swap nibble 0 gives 0 and an empty
                    // text.
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Fixed_Batteries, battType1, GetBatteriesBitField(battType1), GetBatteryDescription(battType1, PDOEnum.Fixed_Batteries), battType1Val));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Hot_Swap_Batteries, battType2, GetBatteriesBitField(battType2), GetBatteryDescription(battType2, PDOEnum.Hot_Swap_Batteries), battType2Val));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, reservedVal, reservedVal, "", reservedValSubstr));
                    // The extended alert type is passed through with no description.
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Extended_Alert_Event_Type, extAlertType, extAlertType, "", extAlertTypeVal));
                    pdoDataList.Add(pdoData);
                }

            }
            catch (Exception ex)
            {
                // A failure on one word stops the loop, and records for the earlier words are
                // still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "BeltaRex : UsbPDHelper -> Alert_PdoDataList() -> ", ex);
            }
            return pdoDataList;

        }
        #endregion
        #region Country_code_Data_Msg
        /// <summary>
        /// Decodes country code data objects, one record per word. Bits 31..24 and 23..16 each
        /// become a Country_Code element, and the low 16 bits become a Reserved element. PdoRawData
        /// is not set here. Example: 0x12340000 gives code bytes 0x12 and 0x34 and reserved 0.
        /// </summary>
        private List<PDOData> Get_Country_Info(List<uint> pdoList)
        {
            List<PDOData> pdoDataList = new List<PDOData>();
            try
            {
                for (int i = 0; i < pdoList.Count; i++)
                {
                    PDOData pdoData = new PDOData("");
                    //***
                    uint country_code_1_2 = (pdoList[i] >> 24) & 0xff;
                    string country_code_1_2_Val = "[31:24]";
                    //***
                    uint country_code_3 = (pdoList[i] >> 16) & 0xff;
                    string country_code_3_Val = "[23:16]";
                    //***
                    uint reservedVal = (pdoList[i] & 0xffff);
                    string reservedValSubstr = "[15:0]";

                    // Both code bytes use the same Country_Code enum value, so they are told apart
                    // only by their order in ElementList and their bit-range labels.
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Country_Code, country_code_1_2, country_code_1_2, "", country_code_1_2_Val));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Country_Code, country_code_3, country_code_3, "", country_code_3_Val));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, reservedVal, reservedVal, "", reservedValSubstr));
                    pdoDataList.Add(pdoData);

                }

            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "BeltaRex : UsbPDHelper -> Get_Country_Info() -> ", ex);
            }
            return pdoDataList;
        }
        #endregion

        //****
        private List<PDOData> Get_Enter_USB(List<uint> pdoList)
        {
            List<PDOData> pdoDataList = new List<PDOData>();
            try
            {
                // Enter_USB decoding reads only the first word; an empty list gives an empty
                // result, and extra words are ignored. Fields are added from bit 31 downward, one
                // element each. Reserved bits 31, 27, 24 and 12..0 also get elements so the whole
                // word is covered, and PdoRawData is not set.
                if (pdoList.Count > 0)
                {
                    PDOData pdoData = new PDOData("");
                    //***
                    string reservedVal1 = "[31]";
                    uint reserved1 = (pdoList[0] >> 31) & 0x01;
                    //***
                    string usbModeVal = "[30:28]";
                    // Three-bit field, 0..7. Example: word 0x20000000 gives usbMode 2 and every
                    // other field 0.
                    uint usbMode = (pdoList[0] >> 28) & 0x07;
                    //***
                    string reservedVal2 = "[27]";
                    uint reserved2 = (pdoList[0] >> 27) & 0x01;
                    //***
                    string usbDRDVal = "[26]";
                    uint usbDRD = (pdoList[0] >> 26) & 0x01;
                    //***
                    string usbDRD3Val = "[25]";
                    uint usbDRD3 = (pdoList[0] >> 25) & 0x01;
                    //***
                    string reservedVal3 = "[24]";
                    uint reserved3 = (pdoList[0] >> 24) & 0x01;
                    //***
                    string cableSpeedVal = "[23:21]";
                    uint cableSpeed = (pdoList[0] >> 21) & 0x07;
                    //***
                    string cableTypeVal = "[20:19]";
                    uint cableType = (pdoList[0] >> 19) & 0x03;
                    //***
                    string cableCorriVal = "[18:17]";
                    uint cableCorri = (pdoList[0] >> 17) & 0x03;
                    //***
                    string pcieSupportVal = "[16]";
                    uint pcieSupport = (pdoList[0] >> 16) & 0x01;
                    //***
                    string dpSupportVal = "[15]";
                    uint dpSupport = (pdoList[0] >> 15) & 0x01;
                    //***
                    string tbtSupportVal = "[14]";
                    uint tbtSupport = (pdoList[0] >> 14) & 0x01;
                    //***
                    string hostSupportVal = "[13]";
                    uint hostSupport = (pdoList[0] >> 13) & 0x01;
                    //***
                    string reservedValSubstr = "[12:0]";
                    uint reservedVal = (pdoList[0]) & 0x1fff;
                    //***
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, reserved1, reserved1, "", reservedVal1));
                    // USBMode, CableSpeed, CableType and CableCurrent supply the descriptions, and
                    // a null result from any of them becomes an empty string through the
                    // null-coalescing operator.
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.USB_Mode, usbMode, usbMode, USBMode(usbMode) ?? "", usbModeVal));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, reserved2, reserved2, "", reservedVal2));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.USB4_DRD, usbDRD, usbDRD, "", usbDRDVal));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.USB3_DRD, usbDRD3, usbDRD3, "", usbDRD3Val));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, reserved3, reserved3, "", reservedVal3));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Cable_Speed, cableSpeed, cableSpeed, CableSpeed(cableSpeed) ?? "", cableSpeedVal));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Cable_Type, cableType, cableType, CableType(cableType) ?? "", cableTypeVal));
                    // The cable current display value is passed as a double, while the other
                    // elements pass the uint field unchanged.
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Cable_Current, cableCorri, (double)(double)cableCorri, CableCurrent(cableCorri) ?? "", cableCorriVal));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.PCIe_Support, pcieSupport, pcieSupport, "", pcieSupportVal));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.DP_Support, dpSupport, dpSupport, "", dpSupportVal));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.TBT_Support, tbtSupport, tbtSupport, "", tbtSupportVal));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Host_Support, hostSupport, hostSupport, "", hostSupportVal));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, reservedVal, reservedVal, "", reservedValSubstr));
                    pdoDataList.Add(pdoData);
                }

            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "BeltaRex : UsbPDHelper -> Get_Enter_USB() -> ", ex);
            }
            return pdoDataList;
        }

        //****
        private List<PDOData> Revision_Message(List<uint> pdoList)
        {
            List<PDOData> pdoDataList = new List<PDOData>();
            try
            {
                // Decodes revision data objects, one record per word. Each gives the major and
                // minor nibbles of the USB PD revision (bits 31..24) and of the version (bits
                // 23..16), plus a reserved low half. Example: 0x32110000 gives revision 3.2,
                // version 1.1 and reserved 0.
                for (int i = 0; i < pdoList.Count; i++)
                {
                    PDOData pdoData = new PDOData("");
                    // PdoRawData is not set, so each record keeps only the split fields.
                    uint word_1 = pdoList[i];

                    //**** USB PD Revision
                    uint usb_pd_revision_major = ((word_1 >> 28) & 0x0f);
                    uint usb_pd_revision_minor = ((word_1 >> 24) & 0x0f);

                    //**** USB PD version
                    uint usb_pd_version_major = ((word_1 >> 20) & 0x0f);
                    uint usb_pd_version_minor = ((word_1 >> 16) & 0x0f);

                    //**** Reserved
                    uint reserved = ((word_1) & 0xffff);                 


                    string usb_pd_revision_major_Val = "[31:28]";
                    string usb_pd_revision_minor_Val = "[27:24]";
                    string usb_pd_version_major_Val = "[23:20]";
                    string usb_pd_version_minor_Val = "[19:16]";
                    string reserved_Value = "[15:0]";

                    // Elements are added from the high nibble down; the reserved low 16 bits come
                    // last.
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Revision_Major, usb_pd_revision_major, usb_pd_revision_major, "", usb_pd_revision_major_Val));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Revison_Minor, usb_pd_revision_minor, usb_pd_revision_minor, "", usb_pd_revision_minor_Val));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Version_Major, usb_pd_version_major, usb_pd_version_major, "", usb_pd_version_major_Val));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Version_Minor, usb_pd_version_minor, usb_pd_version_minor, "", usb_pd_version_minor_Val));
                    pdoData.ElementList.Add(new PDOElement(PDOEnum.Reserved, reserved, reserved, "", reserved_Value));

                    pdoDataList.Add(pdoData);
                }

            }
            catch (Exception)
            {
                // The log entry has an empty message and no exception object, so it does not show
                // the cause. Records for words decoded before the failure are still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "");
            }
            return pdoDataList;
        }

    }
}
