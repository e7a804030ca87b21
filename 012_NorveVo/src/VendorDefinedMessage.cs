using System;
using System.Collections.Generic;

using SelvaDex;

namespace NorveVo
{
    /// <summary>
    /// Holds the header and data objects of a Vendor_Defined message: the VDM header first, then the VDOs
    /// (ID header, cert stat, product, cable, AMA, VPD, SVID or mode VDOs). At most 7 objects.
    /// </summary>
    public class VendorDefinedMessage
    {
        const int PDOCountLimit = 7;
        /// <summary>Standard ID (SID) of the USB PD structured VDMs, the SVID of their header.</summary>
        public const UInt32 USB_PD_SID = 0xFF00;
        List<UInt32> m_VDMDataObject;
        public List<KeyValuePair<string, string>> Header = new List<KeyValuePair<string, string>>();
        public List<Dictionary<string, string>> PDO = new List<Dictionary<string, string>>();

        public VendorDefinedMessage()
        {
            m_VDMDataObject = new List<uint>();
        }

        public List<UInt32> GetByteData()
        {
            return m_VDMDataObject;
        }

        public byte[] GetRawData_InBytes()
        {
            return UsbPDHelper.ConvertUNITtoBYTE(m_VDMDataObject).ToArray();
        }

        public Boolean ClearDataObjects()
        {
            m_VDMDataObject.Clear();
            return true;
        }

        Boolean AddDataObject(UInt32 iData)
        {
            if (m_VDMDataObject.Count >= PDOCountLimit)
                return false;
            m_VDMDataObject.Add(iData);
            return true;
        }

        /// <summary>
        /// Maximum VBUS voltage field (2 bits): 0 = 20 V, 1 = 30 V, 2 = 40 V, 3 = 50 V. A value given in volts is converted.
        /// </summary>
        static UInt32 MaxVbusField(UInt32 MAX_VBUS_VOLT)
        {
            if (MAX_VBUS_VOLT >= 20)
                MAX_VBUS_VOLT = (MAX_VBUS_VOLT - 20) / 10;
            return MAX_VBUS_VOLT & 0x03;
        }

        /// <summary>
        /// Structured VDM header: SVID in bits 31-16, VDM type in bit 15, VDM version in bits 14-13, object position
        /// in bits 10-8, command type in bits 7-6, command in bits 4-0. For example Discover Identity is (1, 0, 0, 1, 0xFF00).
        /// </summary>
        public Boolean AddStructuredVDMHeader(UInt32 Command, UInt32 Command_Type, UInt32 Object_Position, UInt32 VDM_Version, UInt32 SVID, UInt32 VDM_Type = 1)
        {
            UInt32 iData = (SVID & 0xFFFF) << 16;
            iData |= (VDM_Type & 0x01) << 15;
            iData |= (VDM_Version & 0x03) << 13;
            iData |= (Object_Position & 0x07) << 8;
            iData |= (Command_Type & 0x03) << 6;
            iData |= (Command & 0x1F);
            return AddDataObject(iData);
        }

        /// <summary>
        /// Unstructured VDM header: vendor ID in bits 31-16, VDM type in bit 15, vendor use in bits 14-0.
        /// </summary>
        public Boolean AddUnstructuredVDM(UInt32 vendorID, UInt32 vendorUse, Boolean VDMType)
        {
            UInt32 iData = (vendorID & 0xFFFF) << 16;
            if (VDMType)
                iData |= (1u << 15);
            iData |= (vendorUse & 0x7FFF);
            return AddDataObject(iData);
        }

        /// <summary>
        /// ID header VDO: USB host/device capable in bits 31/30, UFP (or cable) product type in bits 29-27, modal
        /// operation in bit 26, DFP product type in bits 25-23, USB vendor ID in bits 15-0.
        /// </summary>
        public Boolean AddID_HeaderVDO(UInt32 USB_VID, UInt32 ProductType_DPF, UInt32 ProductType_UPF,
            Boolean ModalOprSup = false, Boolean USBCommCap_USBDev = false, Boolean USBCommCap_USBHost = false)
        {
            UInt32 iData = (USB_VID & 0xFFFF);
            iData |= (ProductType_DPF & 0x07) << 23;
            if (ModalOprSup)
                iData |= (1u << 26);
            iData |= (ProductType_UPF & 0x07) << 27;
            if (USBCommCap_USBDev)
                iData |= (1u << 30);
            if (USBCommCap_USBHost)
                iData |= (1u << 31);
            return AddDataObject(iData);
        }

        /// <summary>
        /// Cert stat VDO: the XID assigned by USB-IF.
        /// </summary>
        public Boolean AddCertStatVDO(UInt32 XID = 0)
        {
            return AddDataObject(XID);
        }

        /// <summary>
        /// Product VDO: USB product ID in bits 31-16, bcdDevice in bits 15-0.
        /// </summary>
        public Boolean AddProductVDO(UInt32 bcdDevice, UInt32 USB_ProductID)
        {
            UInt32 iData = (USB_ProductID & 0xFFFF) << 16;
            iData |= (bcdDevice & 0xFFFF);
            return AddDataObject(iData);
        }

        /// <summary>
        /// Passive cable VDO: HW version bits 31-28, FW version 27-24, VDO version 23-21, plug to plug/captive 19-18,
        /// EPR mode capable 17, latency 16-13, termination 12-11, max VBUS voltage 10-9, VBUS current 6-5, USB speed 2-0.
        /// </summary>
        public Boolean Passive_Cable_VDO(UInt32 USB_SS_SIGNALING, UInt32 VBUS_CURRENT_CAP, UInt32 MAX_VBUS_VOLT, UInt32 Cable_Term_Type,
            UInt32 Cable_Latency, UInt32 USBTypeCPlug_to_USBTypeCCaptive, UInt32 VDO_Version = 0, UInt32 Firmware_Version = 0,
            UInt32 HW_Version = 0, UInt32 EPR_Mode_Capable = 0)
        {
            UInt32 iData = (USB_SS_SIGNALING & 0x07);
            iData |= (VBUS_CURRENT_CAP & 0x03) << 5;
            iData |= MaxVbusField(MAX_VBUS_VOLT) << 9;
            iData |= (Cable_Term_Type & 0x03) << 11;
            iData |= (Cable_Latency & 0x0F) << 13;
            iData |= (EPR_Mode_Capable & 0x01) << 17;
            iData |= (USBTypeCPlug_to_USBTypeCCaptive & 0x03) << 18;
            iData |= (VDO_Version & 0x07) << 21;
            iData |= (Firmware_Version & 0x0F) << 24;
            iData |= (HW_Version & 0x0F) << 28;
            return AddDataObject(iData);
        }

        /// <summary>
        /// Active cable VDO 1: as the passive cable VDO with connector type in bits 19-18, SBU supported (0 = yes) in
        /// bit 8, SBU type in bit 7, VBUS through cable in bit 4 and SOP'' controller present in bit 3.
        /// </summary>
        public Boolean Active_Cable_VDO1(UInt32 USB_SS_SIGNALING, UInt32 VBUS_CURRENT_CAP, UInt32 MAX_VBUS_VOLT, UInt32 Cable_Term_Type,
            UInt32 Cable_Latency, UInt32 Connector_Type, UInt32 VDO_Version, UInt32 Firmware_Version, UInt32 HW_Version,
            Boolean SOP_Controller_Present = false, Boolean VBUS_Through_Cable = false, Boolean SBU_Type = false, Boolean SBU_Supported = false)
        {
            UInt32 iData = (USB_SS_SIGNALING & 0x07);
            if (SOP_Controller_Present)
                iData |= (1u << 3);
            if (VBUS_Through_Cable)
                iData |= (1u << 4);
            iData |= (VBUS_CURRENT_CAP & 0x03) << 5;
            if (SBU_Type)
                iData |= (1u << 7);
            if (!SBU_Supported)
                iData |= (1u << 8);
            iData |= MaxVbusField(MAX_VBUS_VOLT) << 9;
            iData |= (Cable_Term_Type & 0x03) << 11;
            iData |= (Cable_Latency & 0x0F) << 13;
            iData |= (Connector_Type & 0x03) << 18;
            iData |= (VDO_Version & 0x07) << 21;
            iData |= (Firmware_Version & 0x0F) << 24;
            iData |= (HW_Version & 0x0F) << 28;
            return AddDataObject(iData);
        }

        /// <summary>
        /// Active cable VDO 2: max operating temperature bits 31-24, shutdown temperature 23-16, U3/CLd power 14-12,
        /// U3 to U0 transition 11, USB 2.0 hub hops 7-6, USB 2.0 supported 5, USB 3.2 supported 4, lanes 3, USB gen 0.
        /// </summary>
        public Boolean Active_Cable_VDO2(UInt32 SS_SIGNALING, UInt32 USB2_0_HubHopsConsumed, UInt32 U3_Power, UInt32 Shutdown_Temp,
            UInt32 Max_Operating_Temp, Boolean SS_Lanes_Supported = false, Boolean SS_Supported = false, Boolean USB_2_0_Supported = false,
            Boolean U3_to_U0_Transition_Mode = false)
        {
            UInt32 iData = (SS_SIGNALING & 0x01);
            if (SS_Lanes_Supported)
                iData |= (1u << 3);
            if (SS_Supported)
                iData |= (1u << 4);
            if (USB_2_0_Supported)
                iData |= (1u << 5);
            iData |= (USB2_0_HubHopsConsumed & 0x03) << 6;
            if (U3_to_U0_Transition_Mode)
                iData |= (1u << 11);
            iData |= (U3_Power & 0x07) << 12;
            iData |= (Shutdown_Temp & 0xFF) << 16;
            iData |= (Max_Operating_Temp & 0xFF) << 24;
            return AddDataObject(iData);
        }

        /// <summary>
        /// Alternate mode adapter VDO: HW version bits 31-28, FW version 27-24, VDO version 23-21, VCONN power 10-8,
        /// VCONN required 7, VBUS required 6, USB speed 2-0.
        /// </summary>
        public Boolean AMA_VDO(UInt32 USB_SS_SIGNALING, UInt32 VCONN_Power, UInt32 VDO_Version, UInt32 Firmware_Version, UInt32 HW_Version,
            Boolean VBUS_Required = false, Boolean VCONN_Required = false)
        {
            UInt32 iData = (USB_SS_SIGNALING & 0x07);
            if (VBUS_Required)
                iData |= (1u << 6);
            if (VCONN_Required)
                iData |= (1u << 7);
            iData |= (VCONN_Power & 0x07) << 8;
            iData |= (VDO_Version & 0x07) << 21;
            iData |= (Firmware_Version & 0x0F) << 24;
            iData |= (HW_Version & 0x0F) << 28;
            return AddDataObject(iData);
        }

        /// <summary>
        /// VCONN powered device VDO: HW version bits 31-28, FW version 27-24, VDO version 23-21, max VBUS voltage 16-15,
        /// VBUS impedance 12-7, ground impedance 6-1, charge through support 0.
        /// </summary>
        public Boolean VPD_VDO(UInt32 Gnd_Impedance, UInt32 VBUS_Impedance, UInt32 Max_VBUS_Voltage, UInt32 VDO_Version,
            UInt32 Firmware_Version, UInt32 HW_Version, Boolean Chagre_Through_Support = false)
        {
            UInt32 iData = Chagre_Through_Support ? 1u : 0u;
            iData |= (Gnd_Impedance & 0x3F) << 1;
            iData |= (VBUS_Impedance & 0x3F) << 7;
            iData |= MaxVbusField(Max_VBUS_Voltage) << 15;
            iData |= (VDO_Version & 0x07) << 21;
            iData |= (Firmware_Version & 0x0F) << 24;
            iData |= (HW_Version & 0x0F) << 28;
            return AddDataObject(iData);
        }

        /// <summary>
        /// Discover SVIDs response VDO: SVID n in bits 31-16, SVID n+1 in bits 15-0.
        /// </summary>
        public Boolean Discover_SVID_Responder_VDO(UInt32 SVID_n_plus_1, UInt32 SVID_n)
        {
            UInt32 iData = (SVID_n & 0xFFFF) << 16;
            iData |= (SVID_n_plus_1 & 0xFFFF);
            return AddDataObject(iData);
        }

        /// <summary>
        /// Discover Modes response VDO: the SVID in bits 31-16 and the mode value in bits 15-0.
        /// </summary>
        public Boolean Discover_Mode_Responder_VDO(UInt32 SVIDValue, UInt32 ModeValue)
        {
            UInt32 iData = (SVIDValue & 0xFFFF) << 16;
            iData |= (ModeValue & 0xFFFF);
            return AddDataObject(iData);
        }

        public void AddPdoRawData(UInt32 data)
        {
            AddDataObject(data);
        }

        public List<KeyValuePair<string, string>> PDMessageHeaderNameValuePair(PDMessage pdoMessage)
        {
            Header = UsbPDHelper.GetHeaderNameValuePair(pdoMessage);
            return Header;
        }

        public void PDMessagePDONameValuePair(PDMessage pdoMessage)
        {
            PDO = UsbPDHelper.GetPayLoadNameValuePair(pdoMessage);
        }
    }
}
