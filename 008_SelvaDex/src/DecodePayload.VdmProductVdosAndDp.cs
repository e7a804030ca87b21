/*
 * Decodes single 32-bit USB Power Delivery data words into PDOData objects: the Discover Identity
 * product VDOs (active cable VDO1 and VDO2, AMA, VPD, UFP, UFP VDO 2, DFP) and the DisplayPort
 * Status Update and Configure VDOs. Each method stores the raw word, cuts fields out with a shift
 * and a mask, and pairs each value with a bit-range label and, where available, a readable text.
 * It then appends them as PDOElements in a fixed order and sets PdoDesc from GetHexString. Cable
 * VDO1 and AMA choose between two layouts by whether the spec revision equals 2. The methods share
 * no state, and on an exception they log through FWAppObj.FWHost and return whatever was built so
 * far.
 */
using System;
using System.Reflection;
using AppFrameWork;

namespace SelvaDex
{
    public partial class DecodePayload
    {
        /// <summary>
        /// Decodes one active cable VDO. An iPDOIndex of 0 selects the Cable VDO1 layout and any
        /// other value selects the VDO2 layout. specRev only matters for VDO1, where 2 picks the
        /// one field naming and any other value picks the other. The returned object is never null,
        /// even when decoding fails part way.
        /// </summary>
        private PDOData GetVDM_DISCOV_ID_RES_ActiveCable(uint uiPDO, uint specRev, int iPDOIndex)
        {
            // The raw word is stored before the try block, so PdoRawData holds the input even if a
            // later step throws and the element list stays short.
            PDOData objData = new PDOData("");
            objData.PdoRawData = uiPDO;
            try
            {
                // Only exactly 0 means VDO1; 1, 2 or even a negative index all fall through to the
                // VDO2 decoding.
                if (iPDOIndex == 0)
                {
                    // Each field is moved down so its lowest bit lands at bit 0, then masked to
                    // its width. For example, 0x45 (binary 0100 0101) gives current field 5 from
                    // bits 2:0, SOP bit 0, plug-through bit 0 and VBUS field 2 from (0x45 >> 5) &
                    // 3.
                    uint uiHWVer = (uiPDO >> 28) & 0b1111;
                    uint uiFWVer = (uiPDO >> 24) & 0b1111;
                    uint uiType_C_connector = (uiPDO >> 18) & 0b11;
                    uint uiCableLatency = (uiPDO >> 13) & 0b1111;
                    uint uiTermination = (uiPDO >> 11) & 0b11;
                    uint uiVBUS = (uiPDO >> 5) & 0b11;
                    uint uiplugThrough = (uiPDO >> 4) & 0b1;
                    uint uiSOP = (uiPDO >> 3) & 0b1;
                    uint uiCurrentValue = (uiPDO) & 0b111;
                    // These next fields reuse bit positions already read above (bits 23:21, 20,
                    // 17, 10:9, 8, 7). Both candidate layouts are extracted up front, and the
                    // specRev checks below decide which value is reported under which tag.
                    uint uiMaxSpecRev = (uiPDO >> 21) & 0b111;
                    uint uiSSLongDirection = (uiPDO >> 20) & 0b1;
                    uint uiDirectionality = (uiPDO >> 17) & 0b1;
                    uint uiMaxVolt = (uiPDO >> 9) & 0b11;
                    uint uiSBU_Direct = (uiPDO >> 8) & 0b1;
                    uint uiSBU_Support = (uiPDO >> 7) & 0b1;
                    // The bracketed strings are display labels of the bit range only; they are
                    // passed as the element's label argument and play no part in the extraction.
                    string strHWVer = "[31:28]";
                    string strFWVer = "[27:24]";
                    string strType_C_connector = "[19:18]";
                    string strCableLatency = "[16:13]";
                    string strTermination = "[12:11]";
                    string strVBUS = "[6:5]";
                    string strplugThrough = "[4]";
                    string strSOP = "[3]";
                    string strCurrentValue = "[2:0]";
                    string strMaxSpecRev = "[23:21]";
                    string strSSLongDirection = "[20]";
                    string strDirectionality = "[17]";
                    string strMaxVolt = "[10:9]";
                    string strSBU_Direct = "[8]";
                    string strSBU_Support = "[7]";
                    // Second set of extractions for the other layout: bits 23:20 as one 4-bit
                    // reserved value, and single bits 17, 10, 9, 8 and 7 under alternative names.
                    uint uiReserved = (uiPDO >> 20) & 0b1111;
                    uint uiEPR_Capable = (uiPDO >> 17) & 0b1;
                    uint uiSSTX2_SSRX2_Directionality = (uiPDO >> 10) & 0b1;
                    uint uiSSTX1_SSRX1_Directionality = (uiPDO >> 9) & 0b1;
                    uint uiSBU_support = (uiPDO >> 8) & 0b1;
                    uint uiSBU_Type = (uiPDO >> 7) & 0b1;
                    string strReserved = "[23:20]";
                    string strEPR_Capable = "[17]";
                    string strSSTX2_SSRX2_Directionality = "[10]";
                    string strSSTX1_SSRX1_Directionality = "[9]";
                    string strSBU_support = "[8]";
                    string strSBU_Type = "[7]";
                    //B2..0: USB Highest Speed
                    if (specRev == 2)
                    {
                        // Bits 2:0 (range 0–7) go to the element under both revisions; only the
                        // enum tag and the helper used for the text differ, GetUSBHighestSpeed for
                        // revision 2 and GetCableSuperSpeedSupported otherwise.
                        string strUSBHighestSpeed = UsbPDHelper.GetUSBHighestSpeed((int)(uiCurrentValue));
                        // Every element in this file receives the field value in both numeric
                        // arguments, except the VPD ground field, which passes a doubled second
                        // value.
                        objData.ElementList.Add(new PDOElement(PDOEnum.USB_Highest_Speed, uiCurrentValue, uiCurrentValue,  strUSBHighestSpeed, strCurrentValue, 0));
                    }
                    else
                    {
                        string strSuperSpeedSup = UsbPDHelper.GetCableSuperSpeedSupported((int)(uiCurrentValue));
                        objData.ElementList.Add(new PDOElement(PDOEnum.USB_Superspeed_Signalling_Support, uiCurrentValue, uiCurrentValue, strSuperSpeedSup, strCurrentValue, 0));
                    }
                    // Bits 3 and 4 are single flags and are added with an empty text, so only the
                    // raw 0/1 and the label describe them.
                    objData.ElementList.Add(new PDOElement(PDOEnum.SOP_PP_Controller_present, uiSOP, uiSOP, "", strSOP, 0));
                    objData.ElementList.Add(new PDOElement(PDOEnum.VBUS_through_cable, uiplugThrough, uiplugThrough, "", strplugThrough, 0));
                    // Bits 6:5 give a value 0–3, which GetCableVbusCurrentHandlingCap turns into
                    // the text shown with the element.
                    string strMaximumVbusCurrent = UsbPDHelper.GetCableVbusCurrentHandlingCap((int)(uiVBUS));
                    objData.ElementList.Add(new PDOElement(PDOEnum.VBUS_Current_Handling_Capability, uiVBUS, uiVBUS, strMaximumVbusCurrent, strVBUS, 0));
                    // Bit 7 is tagged SBU_Type under revision 2 and SSRX2_Directionality_Support
                    // otherwise. In both branches the element carries an empty text, so the value
                    // and label are what is displayed.
                    if (specRev == 2)
                    {
                        string strSBUType = UsbPDHelper.GetSBUType(uiSBU_Type);
                        objData.ElementList.Add(new PDOElement(PDOEnum.SBU_Type, uiSBU_Type, uiSBU_Type, "", strSBU_Type, 0));
                    }
                    else
                        objData.ElementList.Add(new PDOElement(PDOEnum.SSRX2_Directionality_Support, uiSBU_Type, uiSBU_Type, "", strSBU_Type, 0));

                    // Bit 8: revision 2 adds it as SBU_Support with text from
                    // GetSBU_Compatibility; other revisions add it as SSRX1_Directionality_Support
                    // without text.
                    if (specRev == 2)
                    {
                        string strSBU_Compatibility = UsbPDHelper.GetSBU_Compatibility(uiSBU_support);
                        objData.ElementList.Add(new PDOElement(PDOEnum.SBU_Support, uiSBU_support, uiSBU_support, strSBU_Compatibility, strSBU_support, 0));
                    }
                    else
                        objData.ElementList.Add(new PDOElement(PDOEnum.SSRX1_Directionality_Support, uiSBU_support, uiSBU_support, "", strSBU_support, 0));
                    // Revision 2 reads bits 10:9 as one 2-bit maximum VBUS voltage code with
                    // helper text. Other revisions add two one-bit elements instead: the element
                    // tagged SSTX2 carries bit 9 and the one tagged SSTX1 carries bit 10.
                    if (specRev == 2)
                    {
                        string strMaximumVbusVoltage = UsbPDHelper.GetCableMaximumVbusVoltage((int)(uiMaxVolt));
                        objData.ElementList.Add(new PDOElement(PDOEnum.Max_VBUS_Voltage, uiMaxVolt, uiMaxVolt, strMaximumVbusVoltage, strMaxVolt, 0));
                    }
                    else
                    {
                        objData.ElementList.Add(new PDOElement(PDOEnum.SSTX2_Directionality_Support, uiSSTX1_SSRX1_Directionality, uiSSTX1_SSRX1_Directionality, "", strSSTX1_SSRX1_Directionality, 0));
                        objData.ElementList.Add(new PDOElement(PDOEnum.SSTX1_Directionality_Support, uiSSTX2_SSRX2_Directionality, uiSSTX2_SSRX2_Directionality, "", strSSTX2_SSRX2_Directionality, 0));
                    }
                    // Bits 12:11 (0–3) and bits 16:13 (0–15) are looked up through
                    // GetCableTerminationType and GetCableLatency; both are common to every
                    // revision.
                    string strPlugType = UsbPDHelper.GetCableTerminationType((int)(uiTermination));
                    objData.ElementList.Add(new PDOElement(PDOEnum.Cable_Termination_Type, uiTermination, uiTermination, strPlugType, strTermination, 0));
                    string strLatency = UsbPDHelper.GetCableLatency((int)(uiCableLatency));
                    objData.ElementList.Add(new PDOElement(PDOEnum.Cable_Latency, uiCableLatency, uiCableLatency, strLatency, strCableLatency, 0));
                    // Bit 17 is always added. Only its tag changes: EPRModeCapable under revision
                    // 2, Reserved otherwise, with the raw bit kept either way.
                    if (specRev == 2)
                    {
                        objData.ElementList.Add(new PDOElement(PDOEnum.EPRModeCapable, uiEPR_Capable, uiEPR_Capable, "", strEPR_Capable, 0));
                    }
                    else
                    {
                        objData.ElementList.Add(new PDOElement(PDOEnum.Reserved, uiEPR_Capable, uiEPR_Capable, "", strEPR_Capable, 0));
                    }
                    // Bits 19:18 are the same 2-bit value in both branches, but they are rendered
                    // by different helpers and under different tags depending on the revision.
                    if (specRev == 2)
                    {
                        string strCableTypeCtoPlugRecep = UsbPDHelper.GetCableTypeCtoPlugRecep((int)(uiType_C_connector));
                        objData.ElementList.Add(new PDOElement(PDOEnum.USB_Type_C_plug_to_USB_TypeC_Captive, uiType_C_connector, uiType_C_connector, strCableTypeCtoPlugRecep, strType_C_connector, 0));
                    }
                    else
                    {
                        string strCableTypeCtoTypeABC = UsbPDHelper.GetCableTypeCtoTypeABC((int)(uiType_C_connector));
                        objData.ElementList.Add(new PDOElement(PDOEnum.TypeC_Plug_To_TypeA_B_C_Captive, uiType_C_connector, uiType_C_connector, strCableTypeCtoTypeABC, strType_C_connector, 0));
                    }
                    // Revision 2 splits the top of the middle byte into bit 20 (Reserved) and bits
                    // 23:21 (VDO_Version). Other revisions report bits 23:20 as one 4-bit Reserved
                    // element, so the element count differs by one between revisions.
                    if (specRev == 2)
                    {
                        objData.ElementList.Add(new PDOElement(PDOEnum.Reserved, uiSSLongDirection, uiSSLongDirection, "", strSSLongDirection, 0));
                        objData.ElementList.Add(new PDOElement(PDOEnum.VDO_Version, uiMaxSpecRev, uiMaxSpecRev, "", strMaxSpecRev, 0));
                    }
                    else
                        objData.ElementList.Add(new PDOElement(PDOEnum.Reserved, uiReserved, uiReserved, "", strReserved, 0));
                    // The firmware and hardware versions are 4 bits each (0–15), taken from bits
                    // 27:24 and 31:28, and are appended last in both revisions.
                    objData.ElementList.Add(new PDOElement(PDOEnum.FW_Version, uiFWVer, uiFWVer, "", strFWVer, 0));
                    objData.ElementList.Add(new PDOElement(PDOEnum.HW_Version, uiHWVer, uiHWVer, "", strHWVer, 0));
                    // The description names this word as VDO1 and appends the hex text produced by
                    // GetHexString with a width argument of 32.
                    objData.PdoDesc = "Cable VDO1: " + UsbPDHelper.GetHexString(uiPDO, 32);
                }
                else
                {
                    // VDO2 starts with two full-byte fields. For example, 0x50460000 gives 0x50
                    // (80) from bits 31:24 and 0x46 (70) from bits 23:16, with every lower field
                    // 0.
                    uint uiMaxOpTemp = (uiPDO >> 24) & 0xFF;
                    uint uiShutdownTemp = (uiPDO >> 16) & 0xFF;
                    uint uiReserved = (uiPDO >> 15) & 0b1;
                    uint uiUSB3_Power = (uiPDO >> 12) & 0b11;
                    uint uiU3_U0_Transition = (uiPDO >> 11) & 0b1;
                    uint uiPhysicalConnection = (uiPDO >> 10) & 0b1;
                    uint uiActiveElement = (uiPDO >> 9) & 0b1;
                    uint uiUsb4 = (uiPDO >> 8) & 0b1;
                    // Bits 7:6 form the only 2-bit field in the low byte; the rest of bits 8:0 are
                    // single flags.
                    uint uiUSB2 = (uiPDO >> 6) & 0b11;
                    uint uiUSB2_Supported = (uiPDO >> 5) & 0b1;
                    uint uiUSB32_Supported = (uiPDO >> 4) & 0b1;
                    uint uiSSLanesSupported = (uiPDO >> 3) & 0b1;
                    uint uiOpticallyIsolated = (uiPDO >> 2) & 0b1;
                    uint uiAsymmeticsUSB4 = (uiPDO >> 1) & 0b1;
                    uint uiUSBGen = (uiPDO >> 0) & 0b1;

                    // VDO2 labels use the "[Bxx-yy]" form rather than the "[xx:yy]" form used for
                    // VDO1.
                    string strMaxOpTemp = "[B31-24]";
                    string strShutdownTemp = "[B23-16]";
                    string strReserved = "[B15]";
                    string strUSB3_Power = "[B14-12]";
                    string strU3_U0_Transition = "[B11]";
                    string strPhysicalConnection = "[B10]";
                    string strActiveElement = "[B9]";
                    string strUsb4 = "[B8]";
                    string strUSB2 = "[B7-6]";
                    string strUSB2_Supported = "[B5]";
                    string strUSB32_Supported = "[B4]";
                    string strSSLanesSupported = "[B3]";
                    string strOpticallyIsolated = "[B2]";
                    string strAsymmeticsUSB4 = "[B1]";
                    string strUSBGen = "[B0]";

                    string strUSB_Gen = "";

                    // VDO2 elements are appended from the highest bits downward, the reverse of
                    // the mostly low-to-high order used for VDO1.
                    objData.ElementList.Add(new PDOElement(PDOEnum.Max_Op_Temp, uiMaxOpTemp, uiMaxOpTemp, "", strMaxOpTemp, 0));
                    objData.ElementList.Add(new PDOElement(PDOEnum.Shutdown_Temp, uiShutdownTemp, uiShutdownTemp, "", strShutdownTemp, 0));
                    objData.ElementList.Add(new PDOElement(PDOEnum.Reserved, uiReserved, uiReserved, "", strReserved, 0));
                    // GetU3_Power receives the 2-bit value from bits 13:12 directly as uint,
                    // unlike the int casts used with the VDO1 helpers.
                    string strUSB3Power =  UsbPDHelper.GetU3_Power(uiUSB3_Power);
                    objData.ElementList.Add(new PDOElement(PDOEnum.U3_Power, uiUSB3_Power, uiUSB3_Power, strUSB3Power, strUSB3_Power, 0));
                    objData.ElementList.Add(new PDOElement(PDOEnum.U3_U0_Transition_Mode, uiU3_U0_Transition, uiU3_U0_Transition, "", strU3_U0_Transition, 0));
                    objData.ElementList.Add(new PDOElement(PDOEnum.PhysicalConnection, uiPhysicalConnection, uiPhysicalConnection, "", strPhysicalConnection, 0));
                    objData.ElementList.Add(new PDOElement(PDOEnum.ActiveElement, uiActiveElement, uiActiveElement, "", strActiveElement, 0));
                    objData.ElementList.Add(new PDOElement(PDOEnum.USB4_Supported, uiUsb4, uiUsb4, "", strUsb4, 0));
                    objData.ElementList.Add(new PDOElement(PDOEnum.USB_2_0_Hub_Hops_Consumed, uiUSB2, uiUSB2, "", strUSB2, 0));
                    objData.ElementList.Add(new PDOElement(PDOEnum.USB_2_0_Supported, uiUSB2_Supported, uiUSB2_Supported, "", strUSB2_Supported, 0));
                    objData.ElementList.Add(new PDOElement(PDOEnum.USB_3_2_Supported, uiUSB32_Supported, uiUSB32_Supported, "", strUSB32_Supported, 0));
                    objData.ElementList.Add(new PDOElement(PDOEnum.SS_Lanes_Supported, uiSSLanesSupported, uiSSLanesSupported, "", strSSLanesSupported, 0));
                    objData.ElementList.Add(new PDOElement(PDOEnum.Optically_Isolated_Active_Cable, uiOpticallyIsolated, uiOpticallyIsolated, "", strOpticallyIsolated, 0));
                    // The meaning of bit 1 depends on bit 9. When the active element bit is 0 it
                    // is tagged USB4_Asymmetric_Mode; when it is 1 it is tagged Reserved. The raw
                    // bit is added in both cases.
                    if (uiActiveElement == 0)
                    {
                        objData.ElementList.Add(new PDOElement(PDOEnum.USB4_Asymmetric_Mode, uiAsymmeticsUSB4, uiAsymmeticsUSB4, "USB4 Asymmetric Mode", strAsymmeticsUSB4, 0));
                    }
                    else//Reserved
                    {
                        objData.ElementList.Add(new PDOElement(PDOEnum.Reserved, uiAsymmeticsUSB4, uiAsymmeticsUSB4, "Reserved", strAsymmeticsUSB4, 0));
                    }
                    // The text defaults to the value-1 case and is overwritten only when bit 0 is
                    // clear, so 0 gives "Gen 1" and 1 gives "Gen 2 or higher".
                    strUSB_Gen = "Gen 2 or higher";
                    if (uiUSBGen == 0)
                        strUSB_Gen = "Gen 1";
                    objData.ElementList.Add(new PDOElement(PDOEnum.USB_GEN, uiUSBGen, uiUSBGen, strUSB_Gen, strUSBGen, 0));
                    objData.PdoDesc = "Cable VDO2: " + UsbPDHelper.GetHexString(uiPDO, 32);
                }
            }
            catch (Exception e)
            {
                // Any exception from a helper or list insertion is logged, and the method
                // continues to the return with the elements added so far. The caller cannot tell a
                // partial result apart except by its contents.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BeltaRex : UsbPDHelper -> GetVDM_DISCOV_ID_RES_Cable() -> ", e);
            }
            return objData;
        }
        /// <summary>
        /// Decodes an AMA VDO into up to 11 elements. SpecRev 2 reports bits 20:8 as one reserved
        /// field plus a VDO version. Any other value reports four directionality bits and bits
        /// 23:12 as reserved.
        /// </summary>
        private PDOData GetVDM_DISCOV_ID_RES_AMA(uint uiPDO, uint SpecRev)
        {
            PDOData objData = new PDOData("");
            objData.PdoRawData = uiPDO;
            try
            {
                // For example, 0xA8 (binary 1010 1000) gives VCONN power 5 from bits 7:5, VCONN
                // required 0, VBUS required 1 and SuperSpeed support 0 from bits 2:0.
                uint uiHWVer = (uiPDO >> 28) & 0b1111;
                uint uiFWVer = (uiPDO >> 24) & 0b1111;
                uint uiMaxSpecRev = (uiPDO >> 21) & 0b111;
                // The two reserved values cover different spans for the two layouts: 13 bits 20:8
                // (mask 0x1FFF) for revision 2 and 12 bits 23:12 (mask 0xFFF) otherwise. Each is
                // added in only one branch.
                uint uiReserved = (uiPDO >> 8) & 0x1FFF;
                uint uiReserved2 = (uiPDO >> 12) & 0xFFF;
                // Bits 11 to 8 are read as four separate directionality flags; they appear in the
                // output only for revisions other than 2.
                uint uiSSTX1_Directionality = (uiPDO >> 11) & 0b1;
                uint uiSSTX2_Directionality = (uiPDO >> 10) & 0b1;
                uint uiSSRX1_Directionality = (uiPDO >> 9) & 0b1;
                uint uiSSRX2_Directionality = (uiPDO >> 8) & 0b1;
                uint uiVCONNPower = (uiPDO >> 5) & 0b111;
                uint uiVCONNRequired = (uiPDO >> 4) & 0b1;
                uint uiVBUSRequired = (uiPDO >> 3) & 0b1;
                uint uiSuperSpeedSupported = (uiPDO >> 0) & 0b111;

                string strHWVer = "[31:28]";
                string strFWVer = "[27:24]";
                string strMaxSpecRev = "[23:21]";
                string strReserved = "[20:8]";
                string strReserved2 = "[23:12]";
                string strSSTX1_Directionality = "[11]";
                string strSSTX2_Directionality = "[10]";
                string strSSRX1_Directionality = "[9]";
                string strSSRX2_Directionality = "[8]";
                string strVCONNPower = "[7:5]";
                string strVCONNRequired = "[4]";
                string strVBUSRequired = "[3]";
                string strSuperSpeedSupported = "[2:0]";

                // Both helper texts and the description are computed before any element is added.
                // A throw inside either helper therefore leaves PdoDesc unset and the element list
                // empty.
                string strVCONNPower_Type = UsbPDHelper.GetAMA_VCONN_Power((int)uiVCONNPower);
                string strSuperSpeedSup = UsbPDHelper.GetAMA_SuperSpeedSupported((int)uiSuperSpeedSupported);
                objData.PdoDesc = "AMA VDO: " + UsbPDHelper.GetHexString(uiPDO, 32);

                // The four fields common to both revisions are added from the lowest bits upward,
                // starting with the 3-bit SuperSpeed field.
                objData.ElementList.Add(new PDOElement(PDOEnum.USB_Superspeed_Signalling_Support, uiSuperSpeedSupported, uiSuperSpeedSupported, strSuperSpeedSup, strSuperSpeedSupported, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.VBUS_Required, uiVBUSRequired, uiVBUSRequired, "", strVBUSRequired, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.VCONN_Required, uiVCONNRequired, uiVCONNRequired, "", strVCONNRequired, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.VCONN_Power, uiVCONNPower, uiVCONNPower, strVCONNPower_Type, strVCONNPower, 0));
                // Revision 2 places the 3-bit value from bits 23:21 under VDO_Version after the
                // 13-bit reserved block.
                if (SpecRev == 2)
                {
                    objData.ElementList.Add(new PDOElement(PDOEnum.Reserved, uiReserved, uiReserved, "", strReserved, 0));
                    objData.ElementList.Add(new PDOElement(PDOEnum.VDO_Version, uiMaxSpecRev, uiMaxSpecRev, "", strMaxSpecRev, 0));
                }
                else
                {
                    // Directionality flags are appended from bit 8 up to bit 11, followed by the
                    // 12-bit reserved block from bits 23:12.
                    objData.ElementList.Add(new PDOElement(PDOEnum.SSRX2_Directionality_Support, uiSSRX2_Directionality, uiSSRX2_Directionality, "", strSSRX2_Directionality, 0));
                    objData.ElementList.Add(new PDOElement(PDOEnum.SSRX1_Directionality_Support, uiSSRX1_Directionality, uiSSRX1_Directionality, "", strSSRX1_Directionality, 0));
                    objData.ElementList.Add(new PDOElement(PDOEnum.SSTX2_Directionality_Support, uiSSTX2_Directionality, uiSSTX2_Directionality, "", strSSTX2_Directionality, 0));
                    objData.ElementList.Add(new PDOElement(PDOEnum.SSTX1_Directionality_Support, uiSSTX1_Directionality, uiSSTX1_Directionality, "", strSSTX1_Directionality, 0));
                    objData.ElementList.Add(new PDOElement(PDOEnum.Reserved, uiReserved2, uiReserved2, "", strReserved2, 0));
                }
                // Versions come last in both branches, so the list always ends with firmware then
                // hardware version.
                objData.ElementList.Add(new PDOElement(PDOEnum.FW_Version, uiFWVer, uiFWVer, "", strFWVer, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.HW_Version, uiHWVer, uiHWVer, "", strHWVer, 0));
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BeltaRex : UsbPDHelper -> GetVDM_DISCOV_ID_RES_AMA() -> ", e);
            }
            return objData;
        }
        /// <summary>
        /// Decodes a VPD VDO into exactly 10 elements. The charge-through bit decides whether three
        /// of them are reported under meaningful tags or as Reserved. The SpecRev argument does not
        /// change the output.
        /// </summary>
        private PDOData GetVDM_DISCOV_ID_RES_VPD(uint uiPDO, uint SpecRev)
        {
            PDOData objData = new PDOData("");
            objData.PdoRawData = uiPDO;
            try
            {
                // Field spans: versions at 31:28 and 27:24, bits 23:21, reserved bits 20:17, two
                // bits at 16:15, flags at 14 and 13, two 6-bit fields at 12:7 and 6:1 (each 0–63),
                // and the charge-through flag at bit 0.
                uint uiHWVer = (uiPDO >> 28) & 0b1111;
                uint uiFWVer = (uiPDO >> 24) & 0b1111;
                uint uiMaxSpecRev = (uiPDO >> 21) & 0b111;
                uint uiReserved = (uiPDO >> 17) & 0b1111;
                uint uiMaxVoltage = (uiPDO >> 15) & 0b11;
                uint uiChargeThruImp = (uiPDO >> 14) & 0b1;
                uint uiReserved2 = (uiPDO >> 13) & 0b1;
                uint uiball = (uiPDO >> 7) & 0b111111;
                uint uigb = (uiPDO >> 1) & 0b111111;
                uint uiIsChargeThru = (uiPDO) & 0b1;

                string strHWVer = "[B31-28]";
                string strFWVer = "[B27-24]";
                string strMaxSpecRev = "[B23-21]";
                string strReserved = "[B20-17]";
                string strMaxVoltage = " [B16-15]";
                string strChargeThruImp = "[B14]";
                string strReserved2 = "[B13]";
                string strball = "[B12-7]";
                string strgb = "[B6-1]";
                string strIsChargeThru = "[B0]";



                // The description is set before the elements, so it survives a failure while the
                // list is being filled.
                objData.PdoDesc = "VPD VDO: " + UsbPDHelper.GetHexString(uiPDO, 32);

                // The text starts as the unsupported form and, when bit 0 is 1, Replace swaps
                // "doesn't support" for "supports", giving "VPD supports charge through".
                string strChargeThrough = "VPD doesn't support charge through";
                if (uiIsChargeThru == 1)
                    strChargeThrough = strChargeThrough.Replace("doesn't support", "supports");
                objData.ElementList.Add(new PDOElement(PDOEnum.Charge_Through_Supp, uiIsChargeThru, uiIsChargeThru, strChargeThrough, strIsChargeThru, 0));
                // Three elements are added in either branch, so the list length stays 10
                // regardless of bit 0; only their tags change.
                if (uiIsChargeThru == 1)
                {
                    // The ground field's second numeric argument is twice the raw field. For
                    // example, 0x0B has bit 0 set and bits 6:1 equal to 5, so this element gets 5
                    // and 10; at most 63 × 2 = 126, far below overflow.
                    objData.ElementList.Add(new PDOElement(PDOEnum.Ground_Imp, uigb, uigb * 2, "", strgb, 0));
                    objData.ElementList.Add(new PDOElement(PDOEnum.VBus_Imp, uiball, uiball, "", strball, 0));
                    objData.ElementList.Add(new PDOElement(PDOEnum.Charge_Through_Current_Supp, uiChargeThruImp, uiChargeThruImp, "", strChargeThruImp, 0));
                }
                else
                {
                    // With charge-through clear, the same three raw values are kept but tagged
                    // Reserved, in the same order as the supported branch.
                    objData.ElementList.Add(new PDOElement(PDOEnum.Reserved, uigb, uigb, "", strgb, 0));
                    objData.ElementList.Add(new PDOElement(PDOEnum.Reserved, uiball, uiball, "", strball, 0));
                    objData.ElementList.Add(new PDOElement(PDOEnum.Reserved, uiChargeThruImp, uiChargeThruImp, "", strChargeThruImp, 0));
                }
                // The remaining fields are appended upward from bit 13 to bit 31, ending with
                // hardware version as in the other identity decoders.
                objData.ElementList.Add(new PDOElement(PDOEnum.Reserved, uiReserved2, uiReserved2, "", strReserved2, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.Max_VBUS_Voltage, uiMaxVoltage, uiMaxVoltage, "", strMaxVoltage, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.Reserved, uiReserved, uiReserved, "", strReserved, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.VDO_Version, uiMaxSpecRev, uiMaxSpecRev, "", strMaxSpecRev, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.FW_Version, uiFWVer, uiFWVer, "", strFWVer, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.HW_Version, uiHWVer, uiHWVer, "", strHWVer, 0));
            }
            catch (Exception e)
            {
                // Failures are logged with the fixed message text shown and the partial object is
                // still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BeltaRex : UsbPDHelper -> GetVDM_DISCOV_ID_RES_AMA() -> ", e);
            }
            return objData;
        }
        /// <summary>
        /// Splits a UFP VDO into ten fields covering all 32 bits and tags each with a PDOEnum. No
        /// helper text is attached, so every element carries an empty text and relies on its value
        /// and label.
        /// </summary>
        private PDOData GetVDM_DISCOV_ID_RES_UFP_VDO(uint uiPDO, uint SpecRev)
        {
            PDOData objData = new PDOData("");
            objData.PdoRawData = uiPDO;
            try
            {
                uint ui1Top3VDO = (uiPDO >> 29) & 0b111;
                uint uiUSB4 = (uiPDO >> 28) & 0b1;
                uint ui1Top4bDS = (uiPDO >> 24) & 0b1111;
                uint uiUSB4FunctionalityOptions = (uiPDO >> 22) & 0b11;
                // 2047 is 0x7FF, an 11-bit mask, so this field spans bits 21:11 and ranges 0–2047.
                uint UFP_VDO_UInterfaces = (uiPDO >> 11) & 2047; //0x7FF;
                uint VConnPowerNeeded = (uiPDO >> 8) & 0b111;
                uint VConnRequired = (uiPDO >> 7) & 0b1;
                uint VBUSRequired = (uiPDO >> 6) & 0b1;
                uint SupportedAltModes = (uiPDO >> 3) & 0b111;
                uint UFP_VDO_Version = (uiPDO >> 0) & 0b111;

                string strVDOVersion = "[B31-29]";
                string strReserved = "[B28]";
                string str1Top4bDS = "[B27-24]";
                string strUSB4FunctionalityOptions = "[B23-22]";
                string strUInterfaces = "[B21-11]";
                string strVConnPowerNeeded = "[10 - 8]";
                string strVConnRequired = "[B7]";
                string strVBUSRequired = "[B6]";
                string strSupportedAltModes = " [B5-3]";
                string strUVersion = "[B2-0]";

                // The description is set before any element, matching the other decoders.
                objData.PdoDesc = "UFP VDO: " + UsbPDHelper.GetHexString(uiPDO, 32);



                // Elements run from the top bits down to bits 2:0, each using the tag written
                // beside it; for example bits 23:22 go under Connector_Type and bits 2:0 under
                // USB_Highest_Speed.
                objData.ElementList.Add(new PDOElement(PDOEnum.VDO_Version, ui1Top3VDO, ui1Top3VDO, "", strVDOVersion, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.Reserved, uiUSB4, uiUSB4, "", strReserved, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.Device_Capability_UFP_VDO, ui1Top4bDS, ui1Top4bDS, "", str1Top4bDS, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.Connector_Type, uiUSB4FunctionalityOptions, uiUSB4FunctionalityOptions, "", strUSB4FunctionalityOptions, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.Reserved, UFP_VDO_UInterfaces, UFP_VDO_UInterfaces, "", strUInterfaces, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.VCONN_Power, VConnPowerNeeded, VConnPowerNeeded, "", strVConnPowerNeeded, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.VCONN_Required, VConnRequired, VConnRequired, "", strVConnRequired, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.VBUS_Required, VBUSRequired, VBUSRequired, "", strVBUSRequired, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.Alternate_Modes, SupportedAltModes, SupportedAltModes, "", strSupportedAltModes, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.USB_Highest_Speed, UFP_VDO_Version, UFP_VDO_Version, "", strUVersion, 0));
            }
            catch (Exception e)
            {
                // This log call builds its message by concatenating the exception into the string
                // and passes DebLogIdentifier.None, a different overload from the cable and AMA
                // decoders.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "GetVDM_DISCOV_ID_RES_UFP_VDO -->>" + e, DebLogIdentifier.None);
            }
            return objData;
        }
        /// <summary>
        /// UFP VDO 2 is not split into fields. The whole 32-bit word becomes one Unknown element
        /// with an empty text and an empty label, so the list always holds exactly one entry unless
        /// adding it throws.
        /// </summary>
        private PDOData GetVDM_DISCOV_ID_RES_UFP_VDO2(uint uiPDO, uint SpecRev)
        {
            PDOData objData = new PDOData("");  
            objData.PdoRawData = uiPDO;
            try
            {
                objData.PdoDesc = "UFP VDO 2: " + UsbPDHelper.GetHexString(uiPDO, 32);
                objData.ElementList.Add(new PDOElement(PDOEnum.Unknown, uiPDO, uiPDO, "", "", 0));
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "GetVDM_DISCOV_ID_RES_UFP_VDO2 -->>" + e, DebLogIdentifier.None);
            }
            return objData;
        }
        /// <summary>
        /// Splits a DFP VDO into six elements covering all 32 bits, ordered from the top field down
        /// to the port number. No helper text is attached.
        /// </summary>
        private PDOData GetVDM_DISCOV_ID_RES_DFP_VDO(uint uiPDO, uint SpecRev)
        {
            PDOData objData = new PDOData("");
            objData.PdoRawData = uiPDO;
            try
            {
                uint ui1Top3VDOVer = (uiPDO >> 29) & 0b111;
                uint ui1Top2bReserved = (uiPDO >> 27) & 0b11;
                uint ui1Top3bPC = (uiPDO >> 24) & 0b111;
                uint uiUSB4FunctionalityOptions = (uiPDO >> 22) & 0b11;
                // 0x1FFFF is a 17-bit mask, so this reserved value spans bits 21:5.
                uint tReserved = (uiPDO >> 5) & 0x1FFFF; //0x1FFFF;
                // The port number is the low five bits, range 0–31.
                uint tPortNum = (uiPDO) & 0b11111;

                string strVDOVersion = "[B31-29]";
                string strReserved = "[B28-27]";
                string str1Top3bPC = "[B26-24]";
                string strUSB4FunctionalityOptions = "[B23-22]";
                string strReserved1 = "[B21-5]";
                string strPortNum = " [B4-0]";

                objData.PdoDesc = "DFP VDO: " + UsbPDHelper.GetHexString(uiPDO, 32);

                
                objData.ElementList.Add(new PDOElement(PDOEnum.VDO_Version, ui1Top3VDOVer, ui1Top3VDOVer, "", strVDOVersion, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.Reserved, ui1Top2bReserved, ui1Top2bReserved, "", strReserved, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.Host_Capability_DFP_VDO, ui1Top3bPC, ui1Top3bPC, "", str1Top3bPC, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.Connector_Type, uiUSB4FunctionalityOptions, uiUSB4FunctionalityOptions, "", strUSB4FunctionalityOptions, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.Reserved, tReserved, tReserved, "", strReserved1, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.Port_Number_DFP_VDO, tPortNum, tPortNum, "", strPortNum, 0));
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "GetVDM_DISCOV_ID_RES_UFP_VDO -->>" + e, DebLogIdentifier.None);
            }
            return objData;
        }
        /// <summary>
        /// Decodes a DisplayPort Status Update VDO into ten elements covering every bit. Each field
        /// gets a fixed English text chosen by its value. For example, 0x9A (binary 1001 1010)
        /// yields a sink connected (bits 1:0 = 2), DP enabled, multi-function preferred and
        /// HPD_High, with the remaining flags 0.
        /// </summary>
        private PDOData GetVDM_DP_StatusUpdate(uint uiPDO)
        {
            PDOData objData = new PDOData("");
            objData.PdoRawData = uiPDO;
            try
            {
                // Only bits 1:0 form a multi-bit field in the low ten bits; bits 2 to 9 are each a
                // single flag, and bits 31:10 are one 22-bit value (mask 0x3FFFFF).
                uint B1to0_PortConnection = (uiPDO) & 0b11;
                uint B2_PowerLow = (uiPDO>>2) & 0b1;
                uint B3_EnabledDP = (uiPDO>>3) & 0b1;
                uint B4_MF_Pref = (uiPDO>>4) & 0b1;
                uint B5_USB_Config_Req = (uiPDO>>5) & 0b1;
                uint B6_ExitReq = (uiPDO>>6) & 0b1;
                uint B7_HighLow = (uiPDO>>7) & 0b1;
                uint B8_HPD = (uiPDO >> 8) & 0b1;
                uint B9_NoDPAM = (uiPDO >> 9) & 0b1;
                uint B31to10_Reserved = (uiPDO >> 10) & 0x3FFFFF;

                string strB1to0_PortConnection = "[1:0]";
                string strB2_PowerLow = "[2]";
                string strB3_EnabledDP = "[3]";
                string strB4_MF_Pref = "[4]";
                string strB5_USB_Config_Req = "[5]";
                string strB6_ExitReq = "[6]";
                string strB7_HighLow = "[7]";
                string strB8_HPD = "[8]";
                string strB9_NoDPAM = "[9]";
                string strB31to10_Reserved = "[31:10]";

                // The text starts as the value-0 meaning and is replaced for 1 (source), 2 (sink)
                // or 3 (both); because the field is 2 bits, no other value can occur.
                string strPortConnection = "Neither a DP Source device nor DP Sink device is connected, or adaptor is disabled";
                if (B1to0_PortConnection == 0x01)
                    strPortConnection = "DP Source device is connected";
                else if (B1to0_PortConnection == 0x02)
                    strPortConnection = "DP Sink device is connected";
                else if (B1to0_PortConnection == 0x03)
                    strPortConnection = " Both a DP Source and Sink device are connected.";

                // Each one-bit flag follows the same pattern: the text for 0 is assigned first and
                // replaced only when the bit equals 1.
                string strPowerLow = "Adapter is not in low power state.";
                if (B2_PowerLow == 0x01)
                    strPowerLow = "Adapter has detected low power";

                string strEnabledDP = "Adapter DisplayPort functionality is disabled";
                if (B3_EnabledDP == 0x01)
                    strEnabledDP = "Adapter DisplayPort functionality is enabled and operational";

                string strMF_Pref = "No preference for Multi-function";
                if (B4_MF_Pref == 0x01)
                    strMF_Pref = "Multi-function preferred";

                string strUSB_Config_Req = "Maintain current configuration";
                if (B5_USB_Config_Req == 0x01)
                    strUSB_Config_Req = "Request switch to USB Configuration (if in DisplayPort Configuration)";

                string strExitReq = "Maintain current mode";
                if (B6_ExitReq == 0x01)
                    strExitReq = "Request exit from DisplayPort Mode (if in DisplayPort Mode)";

                string strHighLow = "HPD_Low";
                if (B7_HighLow == 0x01)
                    strHighLow = "HPD_High";

                string strHPD = "No IRQ_HPD since last status message";
                if (B8_HPD == 0x01)
                    strHPD = "IRQ_HPD";

                string strNoDPAM = "UFP_U/ DP Sink device has no preference for entry into low power state";
                if (B9_NoDPAM == 0x01)
                    strNoDPAM = "UFP_U/ DP Sink device prefers not to enter low power state";

                objData.PdoDesc = "DP Status Update VDO: " + UsbPDHelper.GetHexString(uiPDO, 32);



                // Elements are appended from bit 0 upward, each with its value-dependent text, and
                // the 22 reserved high bits come last with an empty text.
                objData.ElementList.Add(new PDOElement(PDOEnum.DPSource_Sink_Device_Connected, B1to0_PortConnection, B1to0_PortConnection, strPortConnection, strB1to0_PortConnection, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.Power_Low, B2_PowerLow, B2_PowerLow, strPowerLow, strB2_PowerLow, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.Adaptor_Functionality_Enabled, B3_EnabledDP, B3_EnabledDP, strEnabledDP, strB3_EnabledDP, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.Multi_Function_Preferred, B4_MF_Pref, B4_MF_Pref, strMF_Pref, strB4_MF_Pref, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.USB_Config_Request, B5_USB_Config_Req, B5_USB_Config_Req, strUSB_Config_Req, strB5_USB_Config_Req, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.Exit_Mode_Request, B6_ExitReq, B6_ExitReq, strExitReq, strB6_ExitReq, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.HPD_State, B7_HighLow, B7_HighLow, strHighLow, strB7_HighLow, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.IRQ_HPD, B8_HPD, B8_HPD, strHPD, strB8_HPD, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.NO_DPAM_SUSPEND, B9_NoDPAM, B9_NoDPAM, strNoDPAM, strB9_NoDPAM, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.Reserved, B31to10_Reserved, B31to10_Reserved, "", strB31to10_Reserved, 0));
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "BeltaRex : UsbPDHelper -> GetVDM_DP_StatusUpdate() -> ", e);
            }
            return objData;
        }
        /// <summary>
        /// Decodes a DisplayPort Configure VDO. soptype changes two things: how bits 5:2 are named,
        /// and whether bits 31:16 are split into five cable and version fields (SOP) or kept as one
        /// reserved value (any other SOP type). This yields 9 or 5 elements respectively.
        /// </summary>
        private PDOData GetVDM_DP_Configure(uint uiPDO, SOP_TYPE soptype)
        {
            PDOData objData = new PDOData("");
            objData.PdoRawData = uiPDO;
            try
            {
                // The low 16 bits share one layout for every SOP type: bits 1:0, 5:2, 7:6 and
                // 15:8.
                uint B1to0_PortConfigu = (uiPDO) & 0b11;
                uint B5to2_Signaling = (uiPDO >> 2) & 0b1111;
                uint B7to6_Reserved = (uiPDO >> 6) & 0b11;
                uint B15to8_Config = (uiPDO >> 8) & 0xFF;
                string strB1to0_PortConfigu = "B1..0";
                string strB5to2_Signaling = "B5..2";
                string strB7to6_Reserved = "B7..6";
                string strB15to8_Config = "B15..8";


                // Bits 1:0 map 0 to USB configuration, 1 to DP Source, 2 to DP Sink and 3 to
                // "Reserved".
                string strPortConfigu = "Set configuration for USB";

                if (B1to0_PortConfigu == 0x01)
                    strPortConfigu = "Set configuration for UFP_U as a DP Source device";
                else if (B1to0_PortConfigu == 0x02)
                    strPortConfigu = "Set configuration for UFP_U as a DP Sink device";
                else if (B1to0_PortConfigu == 0x03)
                    strPortConfigu = "Reserved";

                // The default "Reserved" stays for any code not listed. Under SOP that means 6 and
                // 8–15. For other SOP types, only 0 and 1 get their own text and 2–15 stay
                // "Reserved".
                string strSignaling = "Reserved";
                if (soptype == SOP_TYPE.SOP)
                {
                    if (B5to2_Signaling == 0x00)
                        strSignaling = "Signaling unspecified";
                    else if (B5to2_Signaling == 0x01)
                        strSignaling = "Supports all defined DP bit rates up to HBR3 or capability is unknown";
                    else if (B5to2_Signaling == 0x02)
                        strSignaling = "Supports DP bit rate UHBR10";
                    else if (B5to2_Signaling == 0x03)
                        strSignaling = "Supports all defined DP bit rates up to HBR3,including UHBR10";
                    else if (B5to2_Signaling == 0x04)
                        strSignaling = "Supports DP bit rate of UHBR20";
                    else if (B5to2_Signaling == 0x05)
                        strSignaling = "Supports all defined DP bit rates up to HBR3,including UHBR20";
                    else if (B5to2_Signaling == 0x07)
                        strSignaling = "Supports all DP bit rates,including UHBR10 and UHBR20)";
                }
                else
                {
                    if (B5to2_Signaling == 0x00)
                        strSignaling = "Bit rate is unspecified";
                    else if (B5to2_Signaling == 0x01)
                        strSignaling = "Select DP bit rates and electrical settings.";
                }

                // A zero byte means deselect. Otherwise bits 0x04, 0x08 and 0x10 add the letters
                // C, D and E in that order. For example, 0x0C gives "Select Pin Assignments: C D "
                // with a trailing space, while 0x03, which sets none of those bits, keeps
                // "Reserved".
                string strUFPD_Allocation = "Reserved";
                if (B15to8_Config == 0x00)
                    strUFPD_Allocation = "Deselect pin assignment.";
                else
                {
                    string strCfg = "";
                    if ((B15to8_Config & 0x04) != 0)
                        strCfg += "C ";
                    if ((B15to8_Config & 0x08) != 0)
                        strCfg += "D ";
                    if ((B15to8_Config & 0x10) != 0)
                        strCfg += "E ";
                    if (strCfg != "")
                        strUFPD_Allocation = "Select Pin Assignments: " + strCfg;
                }


                // The description starts with the name returned by soptype.DeclaredName(), so SOP
                // and other SOP types produce distinguishable descriptions for the same word.
                objData.PdoDesc = string.Format("{0} DP Configuration VDO: ", soptype.DeclaredName()) + UsbPDHelper.GetHexString(uiPDO, 32);

                // These four elements are added for every SOP type, before the type-specific upper
                // half.
                objData.ElementList.Add(new PDOElement(PDOEnum.Select_Config, B1to0_PortConfigu, B1to0_PortConfigu, strPortConfigu, strB1to0_PortConfigu, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.Displayport_Signaling, B5to2_Signaling, B5to2_Signaling, strSignaling, strB5to2_Signaling, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.Reserved, B7to6_Reserved, B7to6_Reserved, "Reserved", strB7to6_Reserved, 0));
                objData.ElementList.Add(new PDOElement(PDOEnum.Config_UFPU_with_UFPD_Pin_Assignments, B15to8_Config, B15to8_Config, strUFPD_Allocation, strB15to8_Config, 0));
                if (soptype == SOP_TYPE.SOP)
                {
                    // Under SOP, the upper half is split into a 10-bit reserved span (bits 25:16,
                    // mask 0x3FF), single bits 26 and 27, and two 2-bit fields at 29:28 and 31:30.
                    uint B25to16_Reserved = (uiPDO >> 16) & 0x3FF;
                    uint B26_Cable_HBR_Supp = (uiPDO >> 26) & 0b1;
                    uint B27_Reserved = (uiPDO >> 27) & 0b1;
                    uint B29to28_Cable_Comp = (uiPDO >> 28) & 0b11;
                    uint B31to30_DPAM_Version = (uiPDO >> 30) & 0b11;

                    string strB25to16_Reserved = "B25..16";
                    string strB26_Cable_HBR_Supp = "B26";
                    string strB27_Reserved = "B27";
                    string strB29to28_Cable_Comp = "B29..28";
                    string strB31to30_DPAM_Version = "B31..30";

                    string strCabHBR = "Not supported";
                    if (B26_Cable_HBR_Supp == 0x01)
                        strCabHBR = "Supported";

                    // The separate if statements cannot both match, since the field holds a single
                    // value: 0 keeps the passive/unknown text and 1–3 select re-timer, re-driver
                    // or optical.
                    string strCabComp = "Passive or cable type is unknown";
                    if (B29to28_Cable_Comp == 0x01)
                        strCabComp = "Active re-timer";
                    if (B29to28_Cable_Comp == 0x02)
                        strCabComp = "Active re-driver";
                    if (B29to28_Cable_Comp == 0x03)
                        strCabComp = "Optical";

                    // Only a value of 1 changes the version text; 0, 2 and 3 all keep "Version 2.0
                    // or earlier".
                    string strDPAMVersion = "Version 2.0 or earlier";
                    if (B31to30_DPAM_Version == 0x01)
                        strDPAMVersion = "Version 2.1 or higher";


                    // Upper-half elements are appended from bit 16 upward, ending with the 2-bit
                    // version field at bits 31:30.
                    objData.ElementList.Add(new PDOElement(PDOEnum.Reserved, B25to16_Reserved, B25to16_Reserved, "Reserved", strB25to16_Reserved, 0));
                    objData.ElementList.Add(new PDOElement(PDOEnum.Cable_UHBR13_5_Support, B26_Cable_HBR_Supp, B26_Cable_HBR_Supp, strCabHBR, strB26_Cable_HBR_Supp, 0));
                    objData.ElementList.Add(new PDOElement(PDOEnum.Reserved, B27_Reserved, B27_Reserved, "Reserved", strB27_Reserved, 0));
                    objData.ElementList.Add(new PDOElement(PDOEnum.Cable_Active_Component, B29to28_Cable_Comp, B29to28_Cable_Comp, strCabComp, strB29to28_Cable_Comp, 0));
                    objData.ElementList.Add(new PDOElement(PDOEnum.DPAM_Version, B31to30_DPAM_Version, B31to30_DPAM_Version, strDPAMVersion, strB31to30_DPAM_Version, 0));
                }
                else
                {
                    // For non-SOP types, bits 31:16 are kept as one 16-bit reserved value with the
                    // fixed text "Reserved".
                    uint B31to16_Reserved = (uiPDO >> 16) & 0xFFFF;
                    string strB31to16_Reserved = "B31..16";
                    objData.ElementList.Add(new PDOElement(PDOEnum.Reserved, B31to16_Reserved, B31to16_Reserved, "Reserved", strB31to16_Reserved, 0));
                }


            }
            catch (Exception e)
            {
                // The method name in the log message comes from MethodBase.GetCurrentMethod().Name
                // at run time rather than from a fixed string.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("BeltaRex : {0} - {1}", MethodBase.GetCurrentMethod().Name, e), DebLogIdentifier.None);
            }
            // As in the other decoders, the object is returned even after a logged exception,
            // holding the raw word and any elements added before the failure.
            return objData;
        }

    }

}
