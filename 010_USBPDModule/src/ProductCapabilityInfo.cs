using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace USB_PDModule
{
    /// <summary>
    /// All state lives in instance fields that the reader methods overwrite or append to and that
    /// callers read or assign directly; no method takes a lock, so concurrent use of one instance
    /// is not coordinated anywhere in this class.
    /// </summary>
    public class ProductCapabilityInfo
    {
        /// <summary>
        /// Each V_ string receives the value text that UpdateProdCapFromFile finds for its tag.
        /// Before any read, Initialize puts "NONE" into many of them, and UpdateProductCap_XML
        /// turns the stored text into a "2", "1" or "0" code through GetYesNoValue for the VALUE
        /// attribute, so "NONE", "YES" and any other text give distinct codes.
        /// </summary>
        public string V_Vendor_Name = "";
        public string V_USB_Comms_Capable = "";
        public string V_Model_Part_no = "";
        public string V_Product_rev = "";
        public string V_Port_Label = "";
        public string V_USB_PD_Support = "";
        public string V_DR_Swap_Capable_To_DFP = "";
        public string V_DR_Swap_Capable_To_UFP = "";
        public string V_Externally_Powered = "";
        public string V_FSK_Dead_Battery_Support = "";
        public string V_SENDS_PING_MSG = "";
        public string V_TYPE_C = "";

        #region XML_tags_for_UI_testing
        /// <summary>
        /// The yes/no fields in this group that UpdateProductCap_XML writes keep the stored text as
        /// element content and GetYesNoValue's code as the attribute. Fields such as V_Captive or
        /// V_VCONN_Swap_Capable_To_ON are filled on read but do not appear in the written XML.
        /// </summary>
        public string V_Captive = "";
        public string V_Give_Back_Flag = "";
        public string V_No_USB_Suspend = "";      
        public string V_VCONN_Swap_Capable_To_ON = "";
        public string V_VCONN_Swap_Capable_To_OFF = "";
        public string V_Type_C_Debug_Target_Src = "";
        public string V_Type_C_Debug_Target_Snk = "";
        public string V_RP_VALUE = "";
        public string V_Type_C_Pwr_Src = "";
        public string V_Type_C_Src_VCONN = "";

        public string V_SOP_Capable = "";
        public string V_SOP_P_Capable = "";
        public string V_SOP_PP_Capable = "";
        public string V_SOP_P_Debug_Capable = "";
        public string V_SOP_PP_Debug_Capable = "";

        public string V_Accepts_PR_Swap_As_Src = "";
        public string V_Accepts_PR_Swap_As_Snk = "";
        public string V_Requests_PR_Swap_As_Src = "";
        public string V_Requests_PR_Swap_As_Snk = "";

        public string V_Responds_To_Discov_SOP_UFP = "";
        public string V_Responds_To_Discov_SOP_DFP = "";
        public string V_Attempts_To_Discov_SOP = "";
        public string V_Manufacturer_Info_Supp = "";

        /// <summary>
        /// Initialize sets V_Src_Selected and V_Sink_Selected to "NO" rather than "NONE", so an
        /// instance that never read these tags writes them with attribute "0", where the "NONE"
        /// fields get "2".
        /// </summary>
        public string V_Src_Selected = "";
        public string V_Src_USB_Suspend_Supported = "";
        public string V_Sink_Selected = "";
        public string V_Higher_Capability = "";

        public string V_VDM_DataCap_Host = "";
        public string V_VDM_DataCap_Dev = "";
        public string V_VDM_ModalSup = "";

        /// <summary>
        /// V_Cable_Selected also starts as "NO". The cable and AMA hardware and firmware version
        /// strings start empty and are written with the same text as both content and VALUE
        /// attribute, not through GetYesNoValue.
        /// </summary>
        public string V_Cable_Selected = "";
        public string V_Cable_HW_Version = "";
        public string V_Cable_FW_Version = "";
        public string V_Cable_SSTX1_Dir_Support = "";
        public string V_Cable_SSTX2_Dir_Support = "";
        public string V_Cable_SSRX1_Dir_Support = "";
        public string V_Cable_SSRX2_Dir_Support = "";
        public string V_Cable_VBUS_Through_Cable = "";
        public string V_Cable_SOP_PP_Controller = "";

        public string V_AMA_Selected = "";
        public string V_AMA_HW_Version = "";
        public string V_AMA_FW_Version = "";
        public string V_AMA_SSTX1_Dir_Support = "";
        public string V_AMA_SSTX2_Dir_Support = "";
        public string V_AMA_SSRX1_Dir_Support = "";
        public string V_AMA_SSRX2_Dir_Support = "";
        public string V_AMA_VCONN_Reqd = "";
        public string V_AMA_VBUS_Reqd = "";
        public string V_AltMode_Support = "";
        public string V_AltMode = "";
        public string V_DP_USB_Sup = "";
        #endregion
        /// <summary>
        /// Both lists are filled in file order by the PDO decoders, which only ever Add. Initialize
        /// swaps in new empty lists, so reading two files without an Initialize in between leaves
        /// the PDOs of both in one list.
        /// </summary>
        public List<SINK_PDO> ListSinkPDO = new List<SINK_PDO>();
        public List<SOURCE_PDO> ListSourcePDO = new List<SOURCE_PDO>();

        #region   Structure Tag _SVID_
        /// <summary>
        /// V_SVID_Min and V_SVID_Max come from int.TryParse, so text that is not a plain decimal
        /// integer leaves them at 0 (TryParse writes 0 on failure).
        /// </summary>
        public string V_SVID_Fixed = "";
        public int V_SVID_Max = 0;
        public int V_SVID_Min = 0;
        /// <summary>
        /// Each "SVIDn" or "SVIDn_SOP" tag appends one entry. The mode-count and mode tags that
        /// follow are attached to whichever entry is last in the list, so their order in the file
        /// decides which SVID they belong to.
        /// </summary>
        public List<PD_VI_SVIDInfo> SVIDList = new List<PD_VI_SVIDInfo>();
        #endregion

        public bool IsVDMFound = false;
        public bool IsVDMCableFound = false;
        public bool IsVDMAMAFound = false;
        public bool IsVDMDiscIdentifyRespFound = false;

        #region Product_Capability_Need_to_Read_Again_For_ADB
        /// <summary>
        /// Each ProdCapElement keeps the content text in DecStrValue and the attribute text (or the
        /// part before the value in a text line) in SpecStrValue. They start null and only
        /// Initialize creates them, so the constructor's call to Initialize must run before any
        /// reader or UpdateProductCap_XML touches them.
        /// </summary>
        public ProdCapElement objProductName = null;
        public ProdCapElement objVersionInfo = null;
        public ProdCapElement objTestID = null;

        public ProdCapElement objUUTDevType = null;
        public ProdCapElement objVIFProducType = null;

        public ProdCapElement objPD_porttype = null;

        public ProdCapElement objTypeCstateMachn = null;

        public ProdCapElement objPortBatteryPwrd = null;

        public ProdCapElement objBC1_2Supp = null;

        public ProdCapElement objConnector_type = null;

        public ProdCapElement objUSBVendorID = null;

        public ProdCapElement objXID = null;

        public ProdCapElement objProductID = null;

        public ProdCapElement objBCDDevID = null;

        public ProdCapElement objManufacInfoVID = null;

        public ProdCapElement objManufacInfoPID = null;

        public ProdCapElement objChunkImpSOP = null;

        public ProdCapElement objUnchunkExtSupp = null;

        public ProdCapElement objSecurityMsgSupp = null;

        public ProdCapElement objNum_fixed_batt = null;

        public ProdCapElement objNum_Swap_Battery = null;

        public ProdCapElement objBC1_2_Charging_port = null;

        public ProdCapElement objBC1_2_Support = null;

        public ProdCapElement objproduct_type = null;

        public ProdCapElement objPdSpecRev = null;

        public ProdCapElement objSrcProfile = null;

        public ProdCapElement objSrcPDONum = null;

        public ProdCapElement objSinkProfile = null;

        public ProdCapElement objSinkPDONum = null;

        public ProdCapElement objPDSourcePower = null;

        public ProdCapElement objRpValue = null;

        public ProdCapElement objPDSinkPower = null;

        public ProdCapElement objVDMVersion = null;

        public ProdCapElement objVDMProdTypeUFP = null;

        public ProdCapElement objVDMProdTypeDFP = null;

        public ProdCapElement objCabHWVersion = null;

        public ProdCapElement objCabFWVersion = null;

        public ProdCapElement objCabTypeCtoTypeABC = null;

        public ProdCapElement objCabTypeCtoTypeCcaptVdmV2 = null;

        public ProdCapElement objCabTypeCtoRecep = null;

        public ProdCapElement objCabLatency = null;

        public ProdCapElement objCabTermination = null;

        public ProdCapElement objCabVbusCurrent = null;

        public ProdCapElement objCabSuperSpdSup = null;

        public ProdCapElement objCabMaxVBUSVolVdmV2 = null;

        public ProdCapElement objCabManuInfoSupportd = null;

        public ProdCapElement objAMA_VCONNpower = null;

        public ProdCapElement objAMA_Superspeed_Support = null;

        public ProdCapElement objFR_SwapasSource = null;

        public ProdCapElement objFR_SwapTypeC = null;

        public ProdCapElement objDPDevType = null;

        public ProdCapElement objDPLaneCount = null;

        public ProdCapElement objDPMaxDR = null;

        public ProdCapElement objTypecStMac = null;

        public ProdCapElement objTypecHostSpeed = null;

        public ProdCapElement objTypecDeviceSpeed = null;

        public bool IsTXT = true;
        /// <summary>
        /// The X-prefixed strings are tag names. UpdateProdCapFromFile compares incoming names with
        /// them, mostly by exact equality and for a few by Contains, and UpdateProductCap_XML uses
        /// the same strings as element names when writing.
        /// </summary>
        string XAltMode_Support = "Alternate_Mode_Support";
        string XAltMode = "Alternate_Mode";
        string XDP_DevType = "DP_Device_Type";
        string XDP_LaneCount = "DP_Lane_Count";
        string XDP_MaxDR = "DP_Max_Data_Rate";
        string XDP_USB_Sup = "DP_TwoLane_USB_Support";

        string XUUT_Device_Type = "UUT_Device_Type";
        /// <summary>
        /// Names with a leading "$" are compared with ==, so a text line must carry the "$" as well
        /// for the value to be stored.
        /// </summary>
        string XVendor_Name = "$Vendor_Name";
        string XModel_part_No = "$Model_Part_Number";
        string XProduct_Rev = "$Product_Revision";
        string XTest_ID = "$TID";
        string XVIF_productType = "VIF_Product_Type";
        string XPort_Lbl = "$Port_Label";

        string XConnector_type = "Connector_Type";
        string XUSBPD_Supp = "USB_PD_Support";
        string XX_ID = "XID";
        string XProduct_Name = "$Product_Name";
        string XVersion_Info = "$Version_Info";

        string XPD_port_Type = "PD_Port_Type";

        string XType_CState_Machine = "Type_C_State_Machine";


        string XPort_battery_powered = "Port_Battery_Powered";
        string XBC_1_2_Supp = "BC_1_2_Support";
        string XPD_Support = "USB_PD_Support";

        string XPd_SpecRev = "PD_Specification_Revision";

        string XSOP_Capable = "SOP_Capable";
        string XSOP_P_Capable = "SOP_P_Capable";
        string XSOP_PP_Capable = "SOP_PP_Capable";
        string XSOP_P_Debug_Capable = "SOP_P_Debug_Capable";
        string XSOP_PP_Debug_Capable = "SOP_PP_Debug_Capable";

        /// <summary>
        /// The port and cable variants of the manufacturer info tags map onto the same fields in
        /// UpdateProdCapFromFile, so whichever appears later in the file overwrites the earlier
        /// one.
        /// </summary>
        string XManufacture_Info_Supported_port = "Manufacturer_Info_Supported_Port";
        string XManufacture_Info_VID_port = "Manufacturer_Info_VID_Port";
        string XManufacture_Info_PID_port = "Manufacturer_Info_PID_Port";

        string XManufacture_Info_Supported_Cab = "Manufacturer_Info_Supported";
        string XManufacture_Info_VID_cab = "Manufacturer_Info_VID";
        string XManufacture_Info_PID_cab = "Manufacturer_Info_PID";

        string XNO_Fixed_Batteries = "Num_Fixed_Batteries";
        string XNO_Swappable_Batteries = "Num_Swappable_Battery_Slots";
        string XProduct_Type = "Product_Type";

        string XUSB_Comms_Capable = "USB_Comms_Capable";
        string XDR_Swap_To_DFP_Capable = "DR_Swap_To_DFP_Supported";
        string XDR_Swap_To_UFP_Capable = "DR_Swap_To_UFP_Supported";
        string XExternally_Powered = "Unconstrained_Power";
        string XVconn_Swap_Cap_TO_ON = "VCONN_Swap_To_On_Supported";
        string XVconn_Swap_Cap_TO_OFF = "VCONN_Swap_To_Off_Supported";




        /// <summary>
        /// "Responds_To_Discov_SOP" is a prefix of the UFP name and is matched with Contains.
        /// UpdateProdCapFromFile therefore tests the exact UFP name first; in the other order a UFP
        /// line would land in V_Responds_To_Discov_SOP_DFP.
        /// </summary>
        string XResponds_To_DISCOV_DFP = "Responds_To_Discov_SOP";
        string XResponds_To_DISCOV_UFP = "Responds_To_Discov_SOP_UFP";
        string XAttempts_To_DISCOV = "Attempts_Discov_SOP";

        string XChunking_Imp_SOP = "Chunking_Implemented_SOP";
        string XChunking_Imp = "Chunking_Implemented";

        string XUnchunk_Extnd_Msg_Supp = "Unchunked_Extended_Messages_Supported";

        /// <summary>
        /// Matched with Contains, so longer names that include this text, such as a "_SOP" suffixed
        /// form, also fill objSecurityMsgSupp.
        /// </summary>
        string XSecurity_Msgs_Supp_SOP = "Security_Msgs_Supported";

        string XTYPE_C = "Type_C";
        string XCaptive_Cable = "Captive_Cable";

        /// <summary>
        /// The plain and "_SOP" forms of the vendor ID, product ID and bcdDevice tags each fill the
        /// same element, with the value text copied into both DecStrValue and SpecStrValue.
        /// </summary>
        string XVendor_ID = "USB_VID";
        string XProduct_ID = "PID";
        string XbcdDevice = "bcdDevice";


        string XVendor_ID_SOP = "USB_VID_SOP";
        string XProduct_ID_SOP = "PID_SOP";
        string XbcdDevice_SOP = "bcdDevice_SOP";

        string XFSK_Dead_Battery_Support = "FSK_Dead_Battery_Support";
        string XAccepts_PR_Swap_As_Src = "Accepts_PR_Swap_As_Src";
        string XAccepts_PR_Swap_As_Snk = "Accepts_PR_Swap_As_Snk";
        string XRequests_PR_Swap_As_Src = "Requests_PR_Swap_As_Src";
        string XRequests_PR_Swap_As_Snk = "Requests_PR_Swap_As_Snk";
        string XSrc_Selected = "Source_Selected";
        string XSrc_Profile = "Source_Profile";
        string XPD_Source_Power = "PD_Power_as_Source";
        string XRp_Value = "RP_Value";
        string XSrc_USB_Suspend_Supported = "USB_Suspend_May_Be_Cleared";
        string XFR_Swap_Supported_As_Source = "FR_Swap_Supported_As_Source";
        string XSENDS_PING_MSG = "Sends_Pings";
        string XSrc_Num_PDOs = "Num_Src_PDOs";

        string XSink_Selected = "Sink_Selected";
        string XSink_Profile = "Sink_Profile";
        string XPD_Sink_Power = "PD_Power_as_Sink";
        string XSink_Higher_Capability = "Higher_Capability_Set";
        string XFR_Swap_Reqd_Type_C_Current = "FR_Swap_Reqd_Type_C_Current";
        string XGive_Back_Flag = "GiveBack_May_Be_Set";
        string XNO_USB_Suspend = "No_USB_Suspend_May_Be_Set";
        string XSink_Num_PDOs = "Num_Snk_PDOs";

        string XPD_OCprotect = "PD_OC_Protection";
        string Xproduct_Total_Src_Pwr = "Product_Total_Source_Power";
        string Xport_Source_Pwr_Type = "Port_Source_Power_Type";
        string Xport_Source_Pwr_Gang = "$Port_Source_Power_Gang";

        /// <summary>
        /// Inside the text PDO decoders these subfield names are found with Contains on the tag
        /// name, so any prefix or suffix around them still matches; the XML PDO decoders compare
        /// element names with == instead.
        /// </summary>
        string XPDO_Index = "PDO_Index";
        string XSupply_Type = "Supply_Type";
        string XP_Src_PDO = "Src_PDO_";
        string XP_Snk_PDO = "Snk_PDO_";
        /// <summary>
        /// "Voltage" is contained in both "Max_Voltage" and "Min_Voltage"; the text decoders test
        /// Max_Voltage and Min_Voltage before Voltage so those lines are not taken as a plain
        /// voltage.
        /// </summary>
        string XP_Voltage = "Voltage";
        string XP_MaxVoltage = "Max_Voltage";
        string XP_MinVoltage = "Min_Voltage";
        string XP_MaxCurrent = "Max_Current";
        string XP_PeakCurrent = "Peak_Current";
        string XP_MaxPower = "Max_Power";
        string XP_OpCurrent = "Op_Current";
        string XP_OpPower = "Op_Power";

        string XVDM_Version = "Structured_VDM_Version";
        string XVDM_DataCap_Host = "Data_Capable_as_USB_Host";
        string XVDM_DataCap_Device = "Data_Capable_as_USB_Device";
        string XVDM_ModalSup = "Modal_Operation_Supported";
        string XVDM_ProdType_UFP = "Product_Type_UFP_SOP";
        string XVDM_ProdType_DFP = "Product_Type_DFP_SOP";

        string XBC_1_2_Charging_port = "BC_1_2_Charging_Port_Type";

        string XCable_Selected = "Cable_Selected";
        string XCable_HW_Version = "Cable_HW_Vers";
        string XCable_FW_Version = "Cable_FW_Vers";
        string XType_C_to_Type_A_B_C = "Type_C_to_Type_A_B_C";
        string XType_C_to_Type_C_Capt_Vdm_V2 = "Type_C_to_Type_C_Capt_Vdm_V2";
        string XType_C_to_Plug_Receptacle = "Type_C_to_Plug_Receptacle";
        string XCable_Latency = "Cable_Latency";
        string XCable_Termination_Type = "Cable_Termination_Type";
        string XCable_SSTX1_Dir_Support = "Cable_SSTX1_Dir_Support";
        string XCable_SSTX2_Dir_Support = "Cable_SSTX2_Dir_Support";
        string XCable_SSRX1_Dir_Support = "Cable_SSRX1_Dir_Support";
        string XCable_SSRX2_Dir_Support = "Cable_SSRX2_Dir_Support";
        string XCable_VBUS_Current = "Cable_VBUS_Current";
        string XCable_VBUS_Through_Cable = "VBUS_through_cable";
        /// <summary>
        /// The name contains apostrophes, which are not legal in XML names. UpdateProductCap_XML
        /// passes it through XmlConvert.EncodeName, which escapes them, and DecodeNode applies
        /// XmlConvert.DecodeName so the decoded name compares equal to this string again.
        /// </summary>
        string XCable_SOP_PP_Controller = "Cable_SOP''_controller";
        string XCable_Superspeed_Support = "Cable_Superspeed_Support";
        string XMax_VBUS_Voltage_Vdm_V2 = "Max_VBUS_Voltage_Vdm_V2";

        /// <summary>
        /// These names begin with "SVID". UpdateProdCapFromFile checks them with Contains before
        /// its StartsWith("SVID") branch, so they set V_SVID_Min/V_SVID_Max and never enter the
        /// per-SVID loop.
        /// </summary>
        string XSVIDs_Min = "SVIDs_min";
        string XSVIDs_Max = "SVIDs_max";
        string XSVID_Fixed = "SVID_fixed";
        string XSVIDMode_Fixed = "modes_fixed";
        string XAMA_Selected = "AMA_Selected";
        string XAMA_HW_Version = "AMA_HW_Vers";
        string XAMA_FW_Version = "AMA_FW_Vers";
        string XAMA_SSTX1_Dir_Support = "AMA_SSTX1_Dir_Support";
        string XAMA_SSTX2_Dir_Support = "AMA_SSTX2_Dir_Support";
        string XAMA_SSRX1_Dir_Support = "AMA_SSRX1_Dir_Support";
        string XAMA_SSRX2_Dir_Support = "AMA_SSRX2_Dir_Support";
        string XAMA_VCONN_Power = "AMA_VCONN_power";
        string XAMA_VCONN_Reqd = "AMA_VCONN_reqd";
        string XAMA_VBUS_Reqd = "AMA_VBUS_reqd";
        string XAMA_Superspeed_Support = "AMA_Superspeed_Support";
        #endregion

        #region new_tags_for_verifying_UI_testcases

        /// <summary>
        /// Some names in this group repeat earlier ones: XType_C_State_Machine equals
        /// XType_CState_Machine, and XType_C_BC_1_2_Support equals XBC_1_2_Supp. In
        /// UpdateProdCapFromFile the first matching branch wins, so only that branch's target is
        /// filled.
        /// </summary>
        string XType_C_State_Machine = "Type_C_State_Machine";
        string XType_C_Can_Act_As_Host = "Type_C_Can_Act_As_Host";
        public string V_Type_C_Can_Act_As_Host = "";
        string XType_C_Supports_VCONN_Powered_Accessory = "Type_C_Supports_VCONN_Powered_Accessory";
        public string V_Type_C_Supports_VCONN_Powered_Accessory = "";
        string XType_C_Is_VCONN_Powered_Accessory = "Type_C_Is_VCONN_Powered_Accessory";
        public string V_Type_C_Is_VCONN_Powered_Accessory = "";
        string XType_C_Battery_Powered = "Type_C_Battery_Powered";
        public string V_Type_C_Battery_Powered = "";
        string XType_C_Port_On_Hub = "Type_C_Port_On_Hub";
        public string V_Type_C_Port_On_Hub = "";
        string XType_C_Power_Source = "Type_C_Power_Source";
        public string V_Type_C_Power_Source = "";
        string XType_C_BC_1_2_Support = "BC_1_2_Support";
        public string V_Type_C_BC_1_2_Support = "";
        string XType_C_Sources_Vconn = "Type_C_Sources_VCONN";
        public string V_Type_C_Sources_Vconn = "";
        string XType_C_Host_Speed = "Type_C_Host_Speed";
        string XType_C_Can_Act_As_Device = "Type_C_Can_Act_As_Device";
        public string V_Type_C_Can_Act_As_Device = "";
        string XType_C_Device_Speed = "Type_C_Device_Speed";
        string XType_C_Implements_Try_SRC = "Type_C_Implements_Try_SRC";
        public string V_Type_C_Implements_Try_SRC = "";
        string XType_C_Implements_Try_SNK = "Type_C_Implements_Try_SNK";
        public string V_Type_C_Implements_Try_SNK = "";
        string XType_C_Is_Alt_Mode_Controller = "Type_C_Is_Alt_Mode_Controller";
        public string V_Type_C_Is_Alt_Mode_Controller = "";
        string XType_C_Is_Alt_Mode_Adapter = "Type_C_Is_Alt_Mode_Adapter";
        public string V_Type_C_Is_Alt_Mode_Adapter = "";
        string XType_C_Is_Debug_Target_SRC = "Type_C_Is_Debug_Target_SRC";
        public string V_Type_C_Is_Debug_Target_SRC = "";
        string XType_C_Is_Debug_Target_SNK = "Type_C_Is_Debug_Target_SNK";
        public string V_Type_C_Is_Debug_Target_SNK = "";
        string XType_C_Supports_Audio_Accessory = "Type_C_Supports_Audio_Accessory";
        public string V_Type_C_Supports_Audio_Accessory = "";

        string XType_C_Is_Alt_Mode_Device = "Type_C_Is_Alt_Mode_Device";
        public string V_Type_C_Is_Alt_Mode_Device = "";

        #endregion
        
        string X = "";
       
        /// <summary>
        /// Running source PDO number for a text read. ReadProductCap_TXT sets it to 0, and each
        /// Supply_Type line in DecodeSrcPDO_TXT copies it into PDO_Index and increments it, giving
        /// 0, 1, 2 across all source blocks in file order.
        /// </summary>
        int pdoind = 0;
        /// <summary>
        /// In the text reader these prefixes are tested with StartsWith on a trimmed line to start
        /// a PDO block; in the XML reader, ProcessNode tests whether an element name contains them.
        /// </summary>
        string m_strSrcPDO = "Src_PDO";
        string m_strSnkPDO = "Snk_PDO";
        /// <summary>
        /// Set only by ReadProductCap_TXT from the Generator line. Initialize does not reset it, so
        /// it keeps the result of the last file that carried a version it could evaluate.
        /// </summary>
        public bool IsVersionMismatch = false;
        /// <summary>
        /// Attribute name used when writing. On read, DecodeNode and the PDO decoders take the
        /// first attribute of an element whatever its name.
        /// </summary>
        string m_strAttrName = "VALUE";
        
        /// <summary>
        /// Running Initialize here is what creates the ProdCapElement objects and lists; Initialize
        /// catches its own exceptions, so construction does not throw from that call.
        /// </summary>
        public ProductCapabilityInfo(){
            try {
                Initialize();
            } catch (Exception ex) {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Continue, "USBPD : ProductCapabilityInfo : ProductCapabilityInfo() -> ", ex);
            }
        }

        


        /// <summary>
        /// Returns the instance to its pre-read state and must run before a fresh read to avoid
        /// mixing two files. Fields it does not assign, such as V_Model_Part_no, V_Port_Label,
        /// V_AMA_Selected or IsVersionMismatch, keep whatever an earlier read left.
        /// </summary>
        public void Initialize()
        {
            // Any exception in the resets is discarded without being logged, and the assignments
            // after the failing one do not run.
            try
            {
                IsTXT = true;
                V_Vendor_Name = "";
                IsVDMFound = false;
                IsVDMCableFound = false;
                IsVDMAMAFound = false;
                IsVDMDiscIdentifyRespFound = false;
                // "NONE" marks a flag that the file never supplied; GetYesNoValue writes it as
                // "2", distinct from "1" for YES and "0" for anything else.
                V_Externally_Powered = "NONE";
                V_USB_Comms_Capable = "NONE";
                V_DR_Swap_Capable_To_DFP = "NONE";
                V_DR_Swap_Capable_To_UFP = "NONE";
                V_FSK_Dead_Battery_Support = "NONE";
                V_SENDS_PING_MSG = "NONE";
                V_Captive = "NONE";
                V_TYPE_C = "NONE";
                V_Give_Back_Flag = "NONE";
                V_No_USB_Suspend = "NONE";
                V_VCONN_Swap_Capable_To_ON = "NONE";
                V_VCONN_Swap_Capable_To_OFF = "NONE";
                V_USB_PD_Support = "NONE";

                V_SOP_Capable = "NONE";
                V_SOP_P_Capable = "NONE";
                V_SOP_PP_Capable = "NONE";
                V_SOP_P_Debug_Capable = "NONE";
                V_SOP_PP_Debug_Capable = "NONE";

                V_Accepts_PR_Swap_As_Src = "NONE";
                V_Accepts_PR_Swap_As_Snk = "NONE";
                V_Requests_PR_Swap_As_Src = "NONE";
                V_Requests_PR_Swap_As_Snk = "NONE";

                V_Responds_To_Discov_SOP_DFP = "NONE";
                V_Responds_To_Discov_SOP_UFP = "NONE";
                V_Attempts_To_Discov_SOP = "NONE";
                V_Manufacturer_Info_Supp = "NONE";

                // These start as "NO" instead of "NONE", so GetYesNoValue yields "0" for them when
                // nothing was read.
                V_Src_Selected = "NO";
                V_Src_USB_Suspend_Supported = "NONE";
                V_Sink_Selected = "NO";
                V_Higher_Capability = "NONE";

                V_VDM_DataCap_Host = "NONE";
                V_VDM_DataCap_Dev = "NONE";
                V_VDM_ModalSup = "NONE";

                V_Cable_Selected = "NO";
                // Version strings start empty; they are written verbatim as both content and
                // attribute, so an unread version yields an empty element with an empty VALUE.
                V_Cable_HW_Version = "";
                V_Cable_FW_Version = "";
                V_Cable_SSTX1_Dir_Support = "NONE";
                V_Cable_SSTX2_Dir_Support = "NONE";
                V_Cable_SSRX1_Dir_Support = "NONE";
                V_Cable_SSRX2_Dir_Support = "NONE";
                V_Cable_VBUS_Through_Cable = "NONE";
                V_Cable_SOP_PP_Controller = "NONE";

                V_AMA_HW_Version = "";
                V_AMA_FW_Version = "";

                // New list objects replace the old ones instead of clearing them, so any reference
                // a caller kept to an earlier list still holds that list's PDOs.
                ListSinkPDO = new List<SINK_PDO>();
                ListSourcePDO = new List<SOURCE_PDO>();

                // SVID values restart empty, with V_SVID_Fixed reset to "NONE" and both counts to
                // 0.
                SVIDList = new List<PD_VI_SVIDInfo>();
                V_SVID_Fixed = "NONE";
                V_SVID_Max = 0;
                V_SVID_Min = 0;

                #region Need_to_read_again_cs
                // Every ProdCapElement is replaced by a new instance, so DecStrValue and
                // SpecStrValue return to whatever a new ProdCapElement holds.
                objVIFProducType = new ProdCapElement();
                objUUTDevType = new ProdCapElement();
                objUSBVendorID = new ProdCapElement();

                objTestID = new ProdCapElement();
                objXID = new ProdCapElement();

                objPD_porttype = new ProdCapElement();
                objTypeCstateMachn = new ProdCapElement();

                objPortBatteryPwrd = new ProdCapElement();
                objBC1_2Supp = new ProdCapElement();
                objConnector_type = new ProdCapElement();
                objNum_fixed_batt = new ProdCapElement();
                objNum_Swap_Battery = new ProdCapElement();
                objBC1_2_Charging_port = new ProdCapElement();
                objBC1_2_Support = new ProdCapElement();

                objProductID = new ProdCapElement();
                objManufacInfoVID = new ProdCapElement();
                objChunkImpSOP = new ProdCapElement();
                objUnchunkExtSupp = new ProdCapElement();
                objSecurityMsgSupp = new ProdCapElement();
                objManufacInfoPID = new ProdCapElement();
                objBCDDevID = new ProdCapElement();

                objProductName = new ProdCapElement();

                objVersionInfo = new ProdCapElement();

                objPdSpecRev = new ProdCapElement();

                objSrcProfile = new ProdCapElement();
                objSrcPDONum = new ProdCapElement();
                objSinkProfile = new ProdCapElement();
                objSinkPDONum = new ProdCapElement();

                objFR_SwapasSource = new ProdCapElement();
                objFR_SwapTypeC = new ProdCapElement();

                objPDSourcePower = new ProdCapElement();
                objPDSinkPower = new ProdCapElement();
                objRpValue = new ProdCapElement();

                objCabManuInfoSupportd = new ProdCapElement();

                objVDMVersion = new ProdCapElement();
                objVDMProdTypeUFP = new ProdCapElement();
                objVDMProdTypeDFP = new ProdCapElement();
                objproduct_type = new ProdCapElement();
                objDPDevType = new ProdCapElement();
                objDPLaneCount = new ProdCapElement();
                objDPMaxDR = new ProdCapElement();

                objCabTypeCtoTypeABC = new ProdCapElement();
                objCabTypeCtoTypeCcaptVdmV2 = new ProdCapElement();
                objCabHWVersion = new ProdCapElement();
                objCabFWVersion = new ProdCapElement();
                objCabTypeCtoRecep = new ProdCapElement();
                objCabLatency = new ProdCapElement();
                objCabTermination = new ProdCapElement();
                objCabVbusCurrent = new ProdCapElement();
                objCabSuperSpdSup = new ProdCapElement();
                objCabMaxVBUSVolVdmV2 = new ProdCapElement();
                objAMA_VCONNpower = new ProdCapElement();
                objAMA_Superspeed_Support = new ProdCapElement();

                objTypecStMac = new ProdCapElement();
                objTypecHostSpeed = new ProdCapElement();
                objTypecDeviceSpeed = new ProdCapElement();

                #endregion

                #region Add_flrags_for_union
                // Only these Type-C flags are reset here; the other V_Type_C_ fields, such as
                // V_Type_C_Battery_Powered or V_Type_C_Port_On_Hub, keep values from a previous
                // read.
                V_Type_C_Supports_VCONN_Powered_Accessory = "NONE";
                V_Type_C_Is_VCONN_Powered_Accessory = "NONE";
                V_Type_C_Can_Act_As_Host = "NONE";
                V_Type_C_Can_Act_As_Device = "NONE";
                V_Type_C_Implements_Try_SRC = "NONE";
                V_Type_C_Implements_Try_SNK = "NONE";
                V_Type_C_Supports_Audio_Accessory = "NONE";
                #endregion
            }
            catch (Exception ex)
            {               
            }
        }        

        /// <summary>
        /// Loads the whole XML file and feeds every top-level node except the declaration to
        /// ProcessNode. It does not call Initialize, so values add to or overwrite what the
        /// instance already holds. Any failure, including a missing file or malformed XML, is
        /// logged and the method returns normally with whatever was decoded before the failure.
        /// </summary>
        public void ReadProductCap_XML(string strFilename)
        {
            XmlTextReader xmlR = null;
            try
            {
                using (xmlR = new XmlTextReader(strFilename))
                {
                    // With no resolver, external resources such as DTDs or external entities
                    // referenced by the file are not fetched.
                    xmlR.XmlResolver = null;
                    // Whitespace-only nodes are dropped so that the child counts ProcessNode sees
                    // are made of elements and text only; its ChildNodes.Count == 1 test for a
                    // leaf depends on that.
                    xmlR.WhitespaceHandling = WhitespaceHandling.None;
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(xmlR);
                    // The document's own child nodes are the declaration and the root element
                    // (plus any top-level comments); ProcessNode then walks the root's children,
                    // so the root element's own name is never matched.
                    XmlNodeList nodeList = xmlDoc.ChildNodes;
                    for (int logval = 0; logval < nodeList.Count; logval++)
                    {
                        if (nodeList[logval].NodeType == XmlNodeType.XmlDeclaration)
                        { }
                        else
                            ProcessNode(nodeList[logval]);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Continue, "USBPD : ReadProductCap_XML ()", ex);
            }
            finally
            {
                if (xmlR != null)
                {
                    xmlR.Close();
                }
            }
        }

        /// <summary>
        /// Parses one source PDO block from the text file. strSrc is the line that started the
        /// block, already read by ReadProductCap_TXT; further lines come from the same reader,
        /// passed by ref, so the caller continues after the last line consumed here. Each line is
        /// split into a tag, a raw number and a value text and stored in the current SOURCE_PDO,
        /// and after the loop exactly one SOURCE_PDO is appended to ListSourcePDO.
        /// </summary>
        public void DecodeSrcPDO_TXT(ref StreamReader reader, string strSrc)
        {
            try {
                string strLine = strSrc;
                SOURCE_PDO objSrcPDO = new SOURCE_PDO();
                bool ContinueLoop = false;
                // Number of counted lines that ends the block; a line counts when it contains
                // "Src_PDO", and the count restarts at the Supply_Type line.
                int pdocount = 4;
                // This local pdoind counts lines within the block and shadows the field of the
                // same name; the field, written as this.pdoind, is the one that numbers PDOs.
                int pdoind = 0;
                while (!ContinueLoop)
                {
                    string strNode = "";
                    string strVal = "";
                    string strHexVal = "";
                    // A line such as "Name: 100 ; 5V" yields strNode "Name", strHexVal "100" and
                    // strVal "5V"; if the part after ';' has its own colon, only the text after
                    // that colon becomes strVal. Only the first two pieces of each Split are used,
                    // so text after a second colon or semicolon is dropped.
                    if (strLine.Contains(";"))
                    {
                        string[] strArr = strLine.Split(';');
                        string strArr_1 = strArr[0].Trim();
                        string arr = strArr[1].Trim();
                        if (strArr_1.Contains(":"))
                        {                            
                            string[] arr1 = strArr_1.Split(':');
                            strNode = arr1[0].Trim();
                            strHexVal = arr1[1].Trim();
                            strVal = arr1[1].Trim();
                        }
                        if (arr.Contains(":"))
                        {
                            string[] arr2 = arr.Split(':');
                            strVal = arr2[1].Trim();
                        }
                        else
                        {
                            strVal = arr;
                        }
                    }
                    else if (strLine.Contains(":"))
                    {
                        string[] arr1 = strLine.Split(':');
                        strNode = arr1[0].Trim();
                        strHexVal = arr1[1].Trim();
                        strVal = arr1[1].Trim();                        
                    }
                    // Default voltage and current steps; each DecValue is multiplied by one of
                    // them to turn the raw count into the stored value.
                    double Vres = 0.05;
                    double Ires = 0.01;

                    // The step is chosen at the top of every line from the PDO parsed so far, so
                    // the Supply_Type line itself uses the previous type and only later lines of a
                    // PPS PDO get 0.1 and 0.05.
                    if (objSrcPDO.Supply_Type == PowerSupplyType.PPS)
                    {
                        Vres = 0.1;
                        Ires = 0.05;
                    }

                    // A Supply_Type line begins a new SOURCE_PDO and discards the one in progress,
                    // so if two Supply_Type lines occur before the block ends, only the second PDO
                    // is kept.
                    if (strNode.Contains(XSupply_Type))
                    {
                        objSrcPDO = new SOURCE_PDO();
                        pdoind = 0;
                        int vall = 0;
                        // int.TryParse leaves vall at 0 for non-numeric text, so such a line
                        // yields the enum member with value 0.
                        int.TryParse(strHexVal, out vall);
                        objSrcPDO.Supply_Type = (PowerSupplyType)vall;
                        // PDO_Index comes from the field, not the local counter, so indexes keep
                        // rising across the separate calls made for each source block of one file.
                        objSrcPDO.PDO_Index = this.pdoind;
                        this.pdoind++;
                        // For PPS the limit is set to 4, the value pdocount already starts with.
                        if (vall == (int)PowerSupplyType.PPS)
                            pdocount = 4;
                    }
                    else 
                    {                        
                        // Max_Voltage and Min_Voltage are tested before Voltage because both
                        // contain "Voltage" and would otherwise fall into the plain voltage
                        // branch.
                        if (strNode.Contains(XP_MaxVoltage))
                        {
                            objSrcPDO.MaxVoltage.SpecStrValue = strVal;

                            objSrcPDO.MaxVoltage.DecStrValue = strHexVal;
                            // This is a decimal parse despite the variable name; text such as
                            // "0x64" fails and leaves SpecValue at 0.
                            uint.TryParse(strHexVal, out objSrcPDO.MaxVoltage.SpecValue);

                            // The scaled result is DecValue times the step: a DecValue of 100 with
                            // the default 0.05 gives 5, and with PPS's 0.1 gives 10.
                            objSrcPDO.MaxVoltage.DecValue = objSrcPDO.MaxVoltage.DecValue * Vres;
                            objSrcPDO.MaxVoltage.DecValue = ModuleHelper.RoundOff3digits(objSrcPDO.MaxVoltage.DecValue);

                            // The rounded number replaces the raw text stored in DecStrValue a few
                            // steps earlier, so after this branch DecStrValue holds the scaled
                            // value and SpecStrValue the value text.
                            objSrcPDO.MaxVoltage.DecStrValue = objSrcPDO.MaxVoltage.DecValue.ToString();
                        }
                        else if (strNode.Contains(XP_MinVoltage))
                        {
                            objSrcPDO.MinVoltage.SpecStrValue = strVal;

                            objSrcPDO.MinVoltage.DecStrValue = strHexVal;
                            uint.TryParse(strHexVal, out objSrcPDO.MinVoltage.SpecValue);

                            objSrcPDO.MinVoltage.DecValue = objSrcPDO.MinVoltage.DecValue * Vres;
                            objSrcPDO.MinVoltage.DecValue = ModuleHelper.RoundOff3digits(objSrcPDO.MinVoltage.DecValue);

                            objSrcPDO.MinVoltage.DecStrValue = objSrcPDO.MinVoltage.DecValue.ToString();
                        }
                        else if (strNode.Contains(XP_Voltage))
                        {
                            objSrcPDO.Voltage.SpecStrValue = strVal;
                            objSrcPDO.Voltage.DecStrValue = strHexVal;
                            uint.TryParse(strHexVal, out objSrcPDO.Voltage.SpecValue);

                            objSrcPDO.Voltage.DecValue = objSrcPDO.Voltage.DecValue * Vres;
                            objSrcPDO.Voltage.DecValue = ModuleHelper.RoundOff3digits(objSrcPDO.Voltage.DecValue);

                            objSrcPDO.Voltage.DecStrValue = objSrcPDO.Voltage.DecValue.ToString();
                        }
                        else if (strNode.Contains(XP_MaxCurrent))
                        {
                            objSrcPDO.MaxCurrent.SpecStrValue = strVal;
                            objSrcPDO.MaxCurrent.DecStrValue = strHexVal;
                            uint.TryParse(strHexVal, out objSrcPDO.MaxCurrent.SpecValue);
                            // Current uses Ires: a DecValue of 300 becomes 3 with the default
                            // 0.01, or 15 with PPS's 0.05.
                            objSrcPDO.MaxCurrent.DecValue = objSrcPDO.MaxCurrent.DecValue * Ires;
                            objSrcPDO.MaxCurrent.DecValue = ModuleHelper.RoundOff3digits(objSrcPDO.MaxCurrent.DecValue);
                            objSrcPDO.MaxCurrent.DecStrValue = objSrcPDO.MaxCurrent.DecValue.ToString();
                        }
                        else if (strNode.Contains(XP_OpCurrent))
                        {
                        }
                        else if (strNode.Contains(XP_MaxPower))
                        {
                            objSrcPDO.MaxPower.SpecStrValue = strVal;

                            objSrcPDO.MaxPower.DecStrValue = strHexVal;
                            uint.TryParse(strHexVal, out objSrcPDO.MaxPower.SpecValue);

                            // Power uses a fixed 0.25 step with no PPS variant: a DecValue of 60
                            // becomes 15.
                            objSrcPDO.MaxPower.DecValue = objSrcPDO.MaxPower.DecValue * 0.25;
                            objSrcPDO.MaxPower.DecValue = ModuleHelper.RoundOff3digits(objSrcPDO.MaxPower.DecValue);

                            objSrcPDO.MaxPower.DecStrValue = objSrcPDO.MaxPower.DecValue.ToString();                            
                        }
                        else if (strNode.Contains(XP_PeakCurrent))
                        {
                            // Peak current keeps only the two strings; no number is parsed or
                            // scaled for it.
                            objSrcPDO.PeakCurrent.SpecStrValue = strVal;
                            objSrcPDO.PeakCurrent.DecStrValue = strHexVal;
                        }
                    }                    
                    //read a new line if item not available
                    if (strLine != "")
                    {
                        // Lines that do not contain "Src_PDO", including blank ones, are still
                        // parsed above but are not counted toward pdocount.
                        if (strLine.Contains(m_strSrcPDO))
                        {
                            pdoind++;
                            if (pdoind == pdocount)
                            {
                                // The counted line that reaches pdocount has already been stored
                                // in the PDO, so it ends the block without a further ReadLine.
                                ContinueLoop = true;
                                break;
                            }
                        }
                    }
                    // At end of file ReadLine returns null; the next Contains call then throws,
                    // the catch logs it, and the PDO in progress is not added to the list.
                    strLine = reader.ReadLine();
                }
                // Only the PDO object current when the loop stops is appended, one per call.
                ListSourcePDO.Add(objSrcPDO);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Continue, "USBPD : DecodeSrcPDO_TXT()", ex);
            }

        }

        /// <summary>
        /// Parses one sink PDO block from the text file in the same way as DecodeSrcPDO_TXT,
        /// sharing the reader by ref and appending one SINK_PDO to ListSinkPDO. It differs in three
        /// ways: the end count depends on the supply type, the PPS steps are chosen on the
        /// Supply_Type line and persist, and PDO_Index is never assigned here.
        /// </summary>
        public void DecodeSnkPDO_TXT(ref StreamReader reader, string strSrc)
        {
            try
            {
                string strLine = strSrc;
                SINK_PDO objSinkPDO = new SINK_PDO();
                // The block ends after four counted lines from the Supply_Type line onward, or
                // after three when the type is FIXED.
                int pdo_count = 4;
                int pdoind = 0;
                bool ContinueLoop = false;

                // Declared outside the loop: once a PPS Supply_Type line sets 0.1 and 0.05, every
                // later line of this call uses those steps, including lines of any following PDO
                // in the same call.
                double Vres = 0.05;
                double Ires = 0.01;
                while (!ContinueLoop)
                {
                    string strNode = "";
                    string strVal = "";
                    string strHexVal = "";
                    if (strLine.Contains(";"))
                    {
                        string[] strArr = strLine.Split(';');
                        string strArr_1 = strArr[0].Trim();
                        string arr = strArr[1].Trim();
                        if (strArr_1.Contains(":"))
                        {                            
                            string[] arr1 = strArr_1.Split(':');
                            strNode = arr1[0].Trim();
                            strHexVal = arr1[1].Trim();
                            strVal = arr1[1].Trim();
                        }
                        
                        if (arr.Contains(":"))
                        {
                            string[] arr2 = arr.Split(':');
                            strVal = arr2[1].Trim();
                        }
                        else
                        {
                            strVal = arr;
                        }
                    }
                    else if (strLine.Contains(":"))
                    {
                        string[] arr1 = strLine.Split(':');
                        strNode = arr1[0].Trim();
                        strHexVal = arr1[1].Trim();
                        strVal = arr1[1].Trim();                       
                    }

                    if (strNode.Contains(XSupply_Type))
                    {
                        // A new SINK_PDO replaces the one in progress, and the line counter
                        // restarts at 0 before this line itself is counted.
                        objSinkPDO = new SINK_PDO();
                        pdoind = 0;
                        int vall = 0;
                        int.TryParse(strHexVal, out vall);
                        objSinkPDO.Supply_Type = (PowerSupplyType)vall;
                        // A FIXED sink block ends one counted line sooner than the others; other
                        // types keep the limit of 4.
                        if (objSinkPDO.Supply_Type == PowerSupplyType.FIXED)
                            pdo_count = 3;
                        if (objSinkPDO.Supply_Type == PowerSupplyType.PPS)
                        {
                            Vres = 0.1;
                            Ires = 0.05;
                        }
                    }
                    else 
                    {                        
                        // Same ordering as in the source decoder: the Max and Min voltage tests
                        // must precede the plain Voltage test because both names contain
                        // "Voltage".
                        if (strNode.Contains(XP_MaxVoltage))
                        {
                            objSinkPDO.MaxVoltage.SpecStrValue = strVal;

                            objSinkPDO.MaxVoltage.DecStrValue = strHexVal;
                            uint.TryParse(strHexVal, out objSinkPDO.MaxVoltage.SpecValue);

                            objSinkPDO.MaxVoltage.DecValue = objSinkPDO.MaxVoltage.DecValue * Vres;
                            objSinkPDO.MaxVoltage.DecValue = ModuleHelper.RoundOff3digits(objSinkPDO.MaxVoltage.DecValue);

                            objSinkPDO.MaxVoltage.DecStrValue = objSinkPDO.MaxVoltage.DecValue.ToString();
                        }
                        else if (strNode.Contains(XP_MinVoltage))
                        {
                            objSinkPDO.MinVoltage.SpecStrValue = strVal;

                            objSinkPDO.MinVoltage.DecStrValue = strHexVal;
                            uint.TryParse(strHexVal, out objSinkPDO.MinVoltage.SpecValue);

                            objSinkPDO.MinVoltage.DecValue = objSinkPDO.MinVoltage.DecValue * Vres;
                            objSinkPDO.MinVoltage.DecValue = ModuleHelper.RoundOff3digits(objSinkPDO.MinVoltage.DecValue);

                            objSinkPDO.MinVoltage.DecStrValue = objSinkPDO.MinVoltage.DecValue.ToString();
                        }
                        else if (strNode.Contains(XP_Voltage))
                        {
                            objSinkPDO.Voltage.SpecStrValue = strVal;
                            objSinkPDO.Voltage.DecStrValue = strHexVal;
                            uint.TryParse(strHexVal, out objSinkPDO.Voltage.SpecValue);

                            objSinkPDO.Voltage.DecValue = objSinkPDO.Voltage.DecValue * Vres;
                            objSinkPDO.Voltage.DecValue = ModuleHelper.RoundOff3digits(objSinkPDO.Voltage.DecValue);

                            objSinkPDO.Voltage.DecStrValue = objSinkPDO.Voltage.DecValue.ToString();
                        }
                        else if (strNode.Contains(XP_OpCurrent))
                        {
                            objSinkPDO.OpCurrent.SpecStrValue = strVal;
                            objSinkPDO.OpCurrent.DecStrValue = strHexVal;
                            uint.TryParse(strHexVal, out objSinkPDO.OpCurrent.SpecValue);
                            // Operating current uses Ires: a DecValue of 150 becomes 1.5 with
                            // 0.01, or 7.5 after a PPS line set 0.05.
                            objSinkPDO.OpCurrent.DecValue = objSinkPDO.OpCurrent.DecValue * Ires;
                            objSinkPDO.OpCurrent.DecValue = ModuleHelper.RoundOff3digits(objSinkPDO.OpCurrent.DecValue);
                            objSinkPDO.OpCurrent.DecStrValue = objSinkPDO.OpCurrent.DecValue.ToString();
                        }
                        else if (strNode.Contains(XP_OpPower))
                        {
                            objSinkPDO.OpPower.SpecStrValue = strVal;

                            objSinkPDO.OpPower.DecStrValue = strHexVal;
                            uint.TryParse(strHexVal, out objSinkPDO.OpPower.SpecValue);

                            // Operating power uses the fixed 0.25 step: a DecValue of 40 becomes
                            // 10.
                            objSinkPDO.OpPower.DecValue = objSinkPDO.OpPower.DecValue * 0.25;
                            objSinkPDO.OpPower.DecValue = ModuleHelper.RoundOff3digits(objSinkPDO.OpPower.DecValue);

                            objSinkPDO.OpPower.DecStrValue = objSinkPDO.OpPower.DecValue.ToString();
                        }   
                    }                    
                    //read a new line if item not available
                    if (strLine != "")
                    {
                        if (strLine.Contains(m_strSnkPDO))
                        {
                            pdoind++;
                            if (pdoind == pdo_count)
                            {
                                ContinueLoop = true;
                                break;
                            }
                        }
                    }
                    // As in the source decoder, a null from ReadLine at end of file makes the next
                    // iteration throw, the catch logs it, and no PDO is added.
                    strLine = reader.ReadLine();
                }
                // One SINK_PDO per call; its PDO_Index stays at whatever a new SINK_PDO starts
                // with.
                ListSinkPDO.Add(objSinkPDO);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Continue, "USBPD : DecodeSnkPDO_TXT()", ex);
            }

        }

        /// <summary>
        /// Reads a text capability file line by line, trimming each line. A line containing
        /// "Generator" is checked for a tool version that sets IsVersionMismatch. Lines starting
        /// with "Src_PDO" or "Snk_PDO" hand the reader to the PDO decoders, and every other line
        /// goes to ProcessTXT. Like the XML reader, it does not call Initialize itself, and any
        /// exception is logged and ends the read early.
        /// </summary>
        public void ReadProductCap_TXT(string strFilename)
        {
            StreamReader readLine = null;
            try
            {
                // Restarts source PDO numbering so the first PDO of this file gets index 0.
                pdoind = 0;
                string strLine = "";
                using (readLine = new StreamReader(strFilename))
                {
                    while ((strLine = readLine.ReadLine()) != null)
                    {
                        // Trimming lets indented lines still match the StartsWith tests below.
                        strLine = strLine.Trim();

                        if (strLine.Contains("Generator")) {
                            int ind = strLine.IndexOf("Generator");
                            string ver = strLine.Remove(0, ind + 11);
                            // When any double quote remains, the last character is dropped, which
                            // removes a closing quote that sits at the end.
                            if (ver.Contains("\""))
                                ver = ver.Remove(ver.Length - 1);
                            string[] vlist = ver.Split(' ');
                            string stval = vlist[0].Trim();
                       
                            // Looks for a token containing "Version" and examines the token after
                            // it; the breaks leave only this version loop, and the same line then
                            // still goes through the dispatch below.
                            for (int ix = 0; ix < vlist.Length; ix++) {
                                if (vlist[ix].Contains("Version")){
                                    if (vlist.Length > ix + 1){
                                        // Only a following token that starts with "1" is
                                        // evaluated; any other token leaves IsVersionMismatch as
                                        // it was.
                                        if (vlist[ix + 1].StartsWith("1")){
                                            if (vlist[ix + 1].Contains("Version")) {
                                                IsVersionMismatch = true;
                                                break;
                                            }                                            
                                            else if (vlist.Length > ix + 1){
                                                string[] vprl = vlist[ix + 1].Split('.');
                                                // At least four dot-separated parts are needed; a
                                                // version such as "1.2.1" leaves the flag unchanged.
                                                // Parts that fail to parse count as 0.
                                                if (vprl.Length > 3) {
                                                    int major = 0;
                                                    int minor = 0;
                                                    int build = 0;
                                                    int revision = 0;

                                                    int.TryParse(vprl[0], out major);
                                                    int.TryParse(vprl[1], out minor);
                                                    int.TryParse(vprl[2], out build);
                                                    int.TryParse(vprl[3], out revision);

                                                    int versionValue = 1000 * major + 100 * minor + 10 * build + 1 * revision;
                                                    IsVersionMismatch = false;
                                                    // Values below 1211 set the mismatch flag: 1209 sets
                                                    // it, 1211 and above clear it.
                                                    if (versionValue < 1211){
                                                        IsVersionMismatch = true;
                                                        break;
                                                    }
                                                    else {
                                                        IsVersionMismatch = false;
                                                        break;
                                                    }
                                                }
                                            }                                            
                                        }
                                    }
                                }
                            }
                        }

                        // Each PDO decoder reads further lines from the same reader, so when it
                        // returns, the while loop continues with the first line after its block;
                        // those lines never reach ProcessTXT.
                        if (strLine.StartsWith(m_strSrcPDO))
                        {
                            DecodeSrcPDO_TXT(ref readLine, strLine);
                        }
                        else if (strLine.StartsWith(m_strSnkPDO))
                        {
                            DecodeSnkPDO_TXT(ref readLine, strLine);
                        }
                        else
                        {
                            // All other lines, including blank ones and the Generator line, go
                            // through ProcessTXT; lines it cannot split end up with an empty tag
                            // that matches nothing.
                            ProcessTXT(strLine);
                        }
                    }
                }
                // After the whole file is read, a VIF product type whose DecValue is 1 overrides
                // the device type with the text "Cable" and spec string "5", replacing any
                // UUT_Device_Type or PD_Port_Type value read earlier.
                if (objVIFProducType.DecValue == 1)
                {
                    objUUTDevType.DecStrValue = "Cable";
                    objUUTDevType.SpecStrValue = "5";
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Continue, "USBPD : ReadProductCap_TXT ()", ex);
            }
            finally
            {
                if (readLine != null)
                {
                    readLine.Close();
                }
            }
        }

        /// <summary>
        /// Splits one text line into tag, value and attribute text and passes them to
        /// UpdateProdCapFromFile. For "Sink_Profile: 1 ; PD" the tag is "Sink_Profile", the
        /// attribute "1" and the value "PD". If the part after ';' has its own colon, as in "A: 1 ;
        /// B: C", the attribute becomes "B" and the value "C", replacing the "1".
        /// </summary>
        public void ProcessTXT(string strLine)
        {
            try
            {
                string strNode = "";
                string strAttrVal = "";
                string strVal = "";
                if (strLine.Contains(";"))
                {
                    string[] strArr = strLine.Split(';');
                    string strArr_1 = strArr[0].Trim();
                    string arr = strArr[1].Trim();
                    if(strArr_1.Contains(":"))
                    {
                        string[] arr1 = strArr_1.Split(':');
                        strNode = arr1[0].Trim();
                        strAttrVal = arr1[1].Trim();
                    }
                    
                    // An empty part after ';' leaves strVal empty, so "Name: 1 ;" stores an empty
                    // value with attribute "1".
                    if (arr.Contains(":"))
                    {
                        string[] arr2 = arr.Split(':');                        
                        strAttrVal = arr2[0].Trim();
                        strVal = arr2[1].Trim();
                    }
                    else if (arr != "")
                    {
                        strVal = arr;
                    }
                }
                else if (strLine.Contains(":"))
                {
                    // Without ';', "Name: value" stores the value with an empty attribute;
                    // anything after a second colon is dropped, so "Name: a:b" stores only "a". A
                    // line with neither separator reaches UpdateProdCapFromFile with an empty tag,
                    // which matches no branch.
                    string[] arr1 = strLine.Split(':');
                    strNode = arr1[0].Trim();                   
                    strVal = arr1[1].Trim();                    
                }

                UpdateProdCapFromFile(strNode, strVal, strAttrVal);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Continue, "USBPD : ProcessTXT ()", ex);
            }
        }

        #region ProductCap XML Methods

        /// <summary>
        /// Builds one element with xmlVal as its text and a VALUE attribute holding attrVal; this
        /// pairing of content and attribute is what DecodeNode and the PDO decoders unpack again on
        /// read. CreateElement runs outside the try, so an element name that XmlDocument rejects
        /// throws to the caller.
        /// </summary>
        public XmlNode GetXMLElement(XmlDocument xmlDoc, string elemName, string xmlVal, string attrVal)
        {
            XmlNode xml_Node = xmlDoc.CreateElement(elemName);
            try {
                xml_Node.InnerText = xmlVal;

                XmlAttribute xmlAttr = xmlDoc.CreateAttribute(m_strAttrName);
                xmlAttr.Value = attrVal;
                xml_Node.Attributes.Append(xmlAttr);

            }
            catch(Exception ex) {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Continue, "USBPD : GetXMLElement()", ex);
            }
            return xml_Node;
        }

        /// <summary>
        /// Maps stored flag text to a code, ignoring case, with "NONE" tested first: "NONE" gives
        /// "2", "Yes" gives "1", and "NO", an empty string or any other text gives "0". Text
        /// containing both words, such as "NONE YES", gives "2".
        /// </summary>
        private string GetYesNoValue(string str)
        {
            if (str.ToUpper().Contains("NONE"))
                return "2";
            else if (str.ToUpper().Contains("YES"))
                return "1";
            else
                return "0";
        }
        

        /// <summary>
        /// Builds a Source_PDO element holding the index, the supply type, and the fields for that
        /// type: voltage, maximum current and peak current for FIXED; maximum and minimum voltage
        /// and maximum power for VARIABLE; maximum and minimum voltage and maximum current for
        /// BATTERY. Any other type, such as PPS, gets only index and supply type.
        /// </summary>
        private XmlNode GetSrcPdoNode(XmlDocument xmlDoc, SOURCE_PDO obj)
        {
            XmlNode xml_Node = xmlDoc.CreateElement("Source_PDO");
            try {
                xml_Node.AppendChild(GetXMLElement(xmlDoc, XPDO_Index, obj.PDO_Index.ToString(), obj.PDO_Index.ToString()));
                // The content is the type's DeclaredName text and the attribute its numeric enum
                // value; DecodeSourcePDO reads the type back from the content text.
                xml_Node.AppendChild(GetXMLElement(xmlDoc, XSupply_Type, obj.Supply_Type.DeclaredName(), ((int)obj.Supply_Type).ToString()));
                // FIXED
                if (obj.Supply_Type == PowerSupplyType.FIXED) {
                    xml_Node.AppendChild(GetXMLElement(xmlDoc, XP_Voltage, obj.Voltage.DecStrValue, obj.Voltage.SpecStrValue));
                    xml_Node.AppendChild(GetXMLElement(xmlDoc, XP_MaxCurrent, obj.MaxCurrent.DecStrValue, obj.MaxCurrent.SpecStrValue));
                    xml_Node.AppendChild(GetXMLElement(xmlDoc, XP_PeakCurrent, obj.PeakCurrent.DecStrValue, obj.PeakCurrent.SpecStrValue));
                }
                //Variable resistance
                else if (obj.Supply_Type == PowerSupplyType.VARIABLE) {
                    xml_Node.AppendChild(GetXMLElement(xmlDoc, XP_MaxVoltage, obj.MaxVoltage.DecStrValue, obj.MaxVoltage.SpecStrValue));
                    xml_Node.AppendChild(GetXMLElement(xmlDoc, XP_MinVoltage, obj.MinVoltage.DecStrValue, obj.MinVoltage.SpecStrValue));
                    xml_Node.AppendChild(GetXMLElement(xmlDoc, XP_MaxPower, obj.MaxPower.DecStrValue, obj.MaxPower.SpecStrValue));
                }
                // Battery
                else if (obj.Supply_Type == PowerSupplyType.BATTERY) {
                    xml_Node.AppendChild(GetXMLElement(xmlDoc, XP_MaxVoltage, obj.MaxVoltage.DecStrValue, obj.MaxVoltage.SpecStrValue));
                    xml_Node.AppendChild(GetXMLElement(xmlDoc, XP_MinVoltage, obj.MinVoltage.DecStrValue, obj.MinVoltage.SpecStrValue));
                    xml_Node.AppendChild(GetXMLElement(xmlDoc, XP_MaxCurrent, obj.MaxCurrent.DecStrValue, obj.MaxCurrent.SpecStrValue));
                }
            }
            catch (Exception ex) {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Continue, "USBPD : GetSrcPdoNode()", ex);
            }
            return xml_Node;
        }

        /// <summary>
        /// Builds a Sink_PDO element the same way: voltage and operating current for FIXED; maximum
        /// and minimum voltage and operating power for VARIABLE; maximum and minimum voltage and
        /// operating current for BATTERY; index and supply type alone for any other type.
        /// </summary>
        private XmlNode GetSinkPdoNode(XmlDocument xmlDoc, SINK_PDO obj)
        {
            XmlNode xml_Node = xmlDoc.CreateElement("Sink_PDO");
            try {
                xml_Node.AppendChild(GetXMLElement(xmlDoc, XPDO_Index, obj.PDO_Index.ToString(), obj.PDO_Index.ToString()));
                xml_Node.AppendChild(GetXMLElement(xmlDoc, XSupply_Type, obj.Supply_Type.DeclaredName(), ((int)obj.Supply_Type).ToString()));
                //FIXED
                if (obj.Supply_Type == PowerSupplyType.FIXED) {
                    xml_Node.AppendChild(GetXMLElement(xmlDoc, XP_Voltage, obj.Voltage.DecStrValue, obj.Voltage.SpecStrValue));
                    xml_Node.AppendChild(GetXMLElement(xmlDoc, XP_OpCurrent, obj.OpCurrent.DecStrValue, obj.OpCurrent.SpecStrValue));
                }
                // Variable resistance
                else if (obj.Supply_Type == PowerSupplyType.VARIABLE) {
                    xml_Node.AppendChild(GetXMLElement(xmlDoc, XP_MaxVoltage, obj.MaxVoltage.DecStrValue, obj.MaxVoltage.SpecStrValue));
                    xml_Node.AppendChild(GetXMLElement(xmlDoc, XP_MinVoltage, obj.MinVoltage.DecStrValue, obj.MinVoltage.SpecStrValue));
                    xml_Node.AppendChild(GetXMLElement(xmlDoc, XP_OpPower, obj.OpPower.DecStrValue, obj.OpPower.SpecStrValue));
                }
                // Battery
                else if (obj.Supply_Type == PowerSupplyType.BATTERY) {
                    xml_Node.AppendChild(GetXMLElement(xmlDoc, XP_MaxVoltage, obj.MaxVoltage.DecStrValue, obj.MaxVoltage.SpecStrValue));
                    xml_Node.AppendChild(GetXMLElement(xmlDoc, XP_MinVoltage, obj.MinVoltage.DecStrValue, obj.MinVoltage.SpecStrValue));
                    xml_Node.AppendChild(GetXMLElement(xmlDoc, XP_OpCurrent, obj.OpCurrent.DecStrValue, obj.OpCurrent.SpecStrValue));
                }
            }
            catch (Exception ex) {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Continue, "USBPD : GetSinkPdoNode()", ex);
            }
            return xml_Node;
        }

        /// <summary>
        /// Builds a new XML document from the current fields and saves it over strFilename.
        /// ProdCapElement values are written with DecStrValue as content and SpecStrValue as VALUE;
        /// flag strings with their text as content and GetYesNoValue's code as VALUE. Only the tags
        /// appended here are saved; some values the readers fill, such as V_DR_Swap_Capable_To_UFP
        /// or objVDMProdTypeUFP, are not written.
        /// </summary>
        public void UpdateProductCap_XML(string strFilename)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // The document is built from scratch on each call, so nothing from an existing
                // file at strFilename is kept.
                XmlNode docNode = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
                xmlDoc.AppendChild(docNode);

                XmlNode PDNode = xmlDoc.CreateElement("USB_PD_Product_Capability");
                #region   add portlevel tags
                PDNode.AppendChild(GetXMLElement(xmlDoc, XUUT_Device_Type, objUUTDevType.DecStrValue, objUUTDevType.SpecStrValue));
                PDNode.AppendChild(GetXMLElement(xmlDoc, XVendor_Name, V_Vendor_Name, ""));
                PDNode.AppendChild(GetXMLElement(xmlDoc, XVendor_ID, objUSBVendorID.DecStrValue, objUSBVendorID.SpecStrValue));

                PDNode.AppendChild(GetXMLElement(xmlDoc, XTest_ID, objTestID.DecStrValue, objTestID.SpecStrValue));

                PDNode.AppendChild(GetXMLElement(xmlDoc, XProduct_ID, objProductID.DecStrValue, objProductID.SpecStrValue));
                PDNode.AppendChild(GetXMLElement(xmlDoc, XbcdDevice, objBCDDevID.DecStrValue, objBCDDevID.SpecStrValue));

                PDNode.AppendChild(GetXMLElement(xmlDoc, XPd_SpecRev, objPdSpecRev.DecStrValue, objPdSpecRev.SpecStrValue));
                PDNode.AppendChild(GetXMLElement(xmlDoc, XProduct_Name, objProductName.DecStrValue, objProductName.SpecStrValue));

                // Flag pattern: the stored text is the content and its code the attribute, so
                // "YES" is written with VALUE "1", and a flag left at "NONE" by Initialize with
                // VALUE "2".
                PDNode.AppendChild(GetXMLElement(xmlDoc, XExternally_Powered, V_Externally_Powered, GetYesNoValue(V_Externally_Powered)));
                PDNode.AppendChild(GetXMLElement(xmlDoc, XUSB_Comms_Capable, V_USB_Comms_Capable, GetYesNoValue(V_USB_Comms_Capable)));
                PDNode.AppendChild(GetXMLElement(xmlDoc, XDR_Swap_To_DFP_Capable, V_DR_Swap_Capable_To_DFP, GetYesNoValue(V_DR_Swap_Capable_To_DFP)));

                PDNode.AppendChild(GetXMLElement(xmlDoc, XFSK_Dead_Battery_Support, V_FSK_Dead_Battery_Support, GetYesNoValue(V_FSK_Dead_Battery_Support)));
                PDNode.AppendChild(GetXMLElement(xmlDoc, XSENDS_PING_MSG, V_SENDS_PING_MSG, GetYesNoValue(V_SENDS_PING_MSG)));
                PDNode.AppendChild(GetXMLElement(xmlDoc, XTYPE_C, V_TYPE_C, GetYesNoValue(V_TYPE_C)));
                //add good crc response element
                XmlNode GoodCRCNode = xmlDoc.CreateElement("GoodCRC_Response_To_SOP");
                GoodCRCNode.AppendChild(GetXMLElement(xmlDoc, XSOP_Capable, V_SOP_Capable, GetYesNoValue(V_SOP_Capable)));
                GoodCRCNode.AppendChild(GetXMLElement(xmlDoc, XSOP_P_Capable, V_SOP_P_Capable, GetYesNoValue(V_SOP_P_Capable)));
                GoodCRCNode.AppendChild(GetXMLElement(xmlDoc, XSOP_PP_Capable, V_SOP_PP_Capable, GetYesNoValue(V_SOP_PP_Capable)));
                GoodCRCNode.AppendChild(GetXMLElement(xmlDoc, XSOP_P_Debug_Capable, V_SOP_P_Debug_Capable, GetYesNoValue(V_SOP_P_Debug_Capable)));
                GoodCRCNode.AppendChild(GetXMLElement(xmlDoc, XSOP_PP_Debug_Capable, V_SOP_PP_Debug_Capable, GetYesNoValue(V_SOP_PP_Debug_Capable)));
                PDNode.AppendChild(GoodCRCNode);

                XmlNode DualDevciesNode = xmlDoc.CreateElement("Dual_Role_Devices");
                DualDevciesNode.AppendChild(GetXMLElement(xmlDoc, XAccepts_PR_Swap_As_Src, V_Accepts_PR_Swap_As_Src, GetYesNoValue(V_Accepts_PR_Swap_As_Src)));
                DualDevciesNode.AppendChild(GetXMLElement(xmlDoc, XAccepts_PR_Swap_As_Snk, V_Accepts_PR_Swap_As_Snk, GetYesNoValue(V_Accepts_PR_Swap_As_Snk)));
                DualDevciesNode.AppendChild(GetXMLElement(xmlDoc, XRequests_PR_Swap_As_Src, V_Requests_PR_Swap_As_Src, GetYesNoValue(V_Requests_PR_Swap_As_Src)));
                DualDevciesNode.AppendChild(GetXMLElement(xmlDoc, XRequests_PR_Swap_As_Snk, V_Requests_PR_Swap_As_Snk, GetYesNoValue(V_Requests_PR_Swap_As_Snk)));
                PDNode.AppendChild(DualDevciesNode);

                #endregion
                XmlNode RMNode = xmlDoc.CreateElement("Request_Message");
                RMNode.AppendChild(GetXMLElement(xmlDoc, XGive_Back_Flag, V_Give_Back_Flag, GetYesNoValue(V_Give_Back_Flag)));
                RMNode.AppendChild(GetXMLElement(xmlDoc, XNO_USB_Suspend, V_No_USB_Suspend, GetYesNoValue(V_No_USB_Suspend)));
                PDNode.AppendChild(RMNode);
                
                #region   Add_Source_capabilities            
                XmlNode SourceNode = xmlDoc.CreateElement("Source_Capabilities");
                SourceNode.AppendChild(GetXMLElement(xmlDoc, XSrc_Selected, V_Src_Selected, GetYesNoValue(V_Src_Selected)));
                SourceNode.AppendChild(GetXMLElement(xmlDoc, XSrc_Profile, objSrcProfile.DecStrValue, objSrcProfile.SpecStrValue));
                SourceNode.AppendChild(GetXMLElement(xmlDoc, XSrc_USB_Suspend_Supported, V_Src_USB_Suspend_Supported, GetYesNoValue(V_Src_USB_Suspend_Supported)));

                // The written PDO count comes from objSrcPDONum as read from the file, not from
                // ListSourcePDO.Count, so the count element and the number of Source_PDO children
                // can differ.
                SourceNode.AppendChild(GetXMLElement(xmlDoc, XSrc_Num_PDOs, objSrcPDONum.DecStrValue, objSrcPDONum.SpecStrValue));
                // Source PDOs are written in list order, which is the order they were read.
                for (int i = 0; i < ListSourcePDO.Count; i++)
                {
                    SourceNode.AppendChild(GetSrcPdoNode(xmlDoc, ListSourcePDO[i]));
                }
                PDNode.AppendChild(SourceNode);
                #endregion

                #region   Add_Sink_capabilities
                XmlNode SinkNode = xmlDoc.CreateElement("Sink_Capabilities");
                SinkNode.AppendChild(GetXMLElement(xmlDoc, XSink_Selected, V_Sink_Selected, GetYesNoValue(V_Sink_Selected)));
                SinkNode.AppendChild(GetXMLElement(xmlDoc, XSink_Profile, objSinkProfile.DecStrValue, objSinkProfile.SpecStrValue));
                SinkNode.AppendChild(GetXMLElement(xmlDoc, XSink_Higher_Capability, V_Higher_Capability, GetYesNoValue(V_Higher_Capability)));

                // As for source, the sink count element comes from objSinkPDONum and is
                // independent of the number of Sink_PDO children written after it.
                SinkNode.AppendChild(GetXMLElement(xmlDoc, XSink_Num_PDOs, objSinkPDONum.DecStrValue, objSinkPDONum.SpecStrValue));
                for (int i = 0; i < ListSinkPDO.Count; i++)
                {
                    SinkNode.AppendChild(GetSinkPdoNode(xmlDoc, ListSinkPDO[i]));
                }
                PDNode.AppendChild(SinkNode);
                #endregion

                #region   Update_VDM_Identity
                PDNode.AppendChild(GetXMLElement(xmlDoc, XVDM_Version, objVDMVersion.DecStrValue, objVDMVersion.SpecStrValue));
                PDNode.AppendChild(GetXMLElement(xmlDoc, XVDM_DataCap_Host, V_VDM_DataCap_Host, GetYesNoValue(V_VDM_DataCap_Host)));
                PDNode.AppendChild(GetXMLElement(xmlDoc, XVDM_DataCap_Device, V_VDM_DataCap_Dev, GetYesNoValue(V_VDM_DataCap_Dev)));
                PDNode.AppendChild(GetXMLElement(xmlDoc, XVDM_ModalSup, V_VDM_ModalSup, GetYesNoValue(V_VDM_ModalSup)));
                PDNode.AppendChild(GetXMLElement(xmlDoc, XVDM_ProdType_DFP, objVDMProdTypeDFP.DecStrValue, objVDMProdTypeDFP.SpecStrValue));
                #endregion

                #region   Update_Cable_VDO_Info
                XmlNode CableNode = xmlDoc.CreateElement("Cable_VDO");
                // Version strings go in as both content and attribute rather than through
                // GetYesNoValue.
                CableNode.AppendChild(GetXMLElement(xmlDoc, XCable_HW_Version, V_Cable_HW_Version, V_Cable_HW_Version));
                CableNode.AppendChild(GetXMLElement(xmlDoc, XCable_FW_Version, V_Cable_FW_Version, V_Cable_FW_Version));
                CableNode.AppendChild(GetXMLElement(xmlDoc, XType_C_to_Type_A_B_C, objCabTypeCtoTypeABC.DecStrValue, objCabTypeCtoTypeABC.SpecStrValue));
                CableNode.AppendChild(GetXMLElement(xmlDoc, XType_C_to_Plug_Receptacle, objCabTypeCtoRecep.DecStrValue, objCabTypeCtoRecep.SpecStrValue));
                CableNode.AppendChild(GetXMLElement(xmlDoc, XCable_Latency, objCabLatency.DecStrValue, objCabLatency.SpecStrValue));
                CableNode.AppendChild(GetXMLElement(xmlDoc, XCable_Termination_Type, objCabTermination.DecStrValue, objCabTermination.SpecStrValue));
                CableNode.AppendChild(GetXMLElement(xmlDoc, XCable_VBUS_Current, objCabVbusCurrent.DecStrValue, objCabVbusCurrent.SpecStrValue));
                CableNode.AppendChild(GetXMLElement(xmlDoc, XCable_Superspeed_Support, objCabSuperSpdSup.DecStrValue, objCabSuperSpdSup.SpecStrValue));
                CableNode.AppendChild(GetXMLElement(xmlDoc, XCable_SSTX1_Dir_Support, V_Cable_SSTX1_Dir_Support, GetYesNoValue(V_Cable_SSTX1_Dir_Support)));
                CableNode.AppendChild(GetXMLElement(xmlDoc, XCable_SSTX2_Dir_Support, V_Cable_SSTX2_Dir_Support, GetYesNoValue(V_Cable_SSTX2_Dir_Support)));
                CableNode.AppendChild(GetXMLElement(xmlDoc, XCable_SSRX1_Dir_Support, V_Cable_SSRX1_Dir_Support, GetYesNoValue(V_Cable_SSRX1_Dir_Support)));
                CableNode.AppendChild(GetXMLElement(xmlDoc, XCable_SSRX2_Dir_Support, V_Cable_SSRX2_Dir_Support, GetYesNoValue(V_Cable_SSRX2_Dir_Support)));
                CableNode.AppendChild(GetXMLElement(xmlDoc, XCable_VBUS_Through_Cable, V_Cable_VBUS_Through_Cable, GetYesNoValue(V_Cable_VBUS_Through_Cable)));
                // The encoded name escapes the apostrophes of the cable controller tag; DecodeNode
                // decodes it on read so the name again equals XCable_SOP_PP_Controller.
                CableNode.AppendChild(GetXMLElement(xmlDoc, XmlConvert.EncodeName(XCable_SOP_PP_Controller), V_Cable_SOP_PP_Controller, GetYesNoValue(V_Cable_SOP_PP_Controller)));
                PDNode.AppendChild(CableNode);
                #endregion

                #region   Update_AMA_VDO_Info
                XmlNode AMANode = xmlDoc.CreateElement("AMA_VDO");
                AMANode.AppendChild(GetXMLElement(xmlDoc, XAMA_HW_Version, V_AMA_HW_Version, V_AMA_HW_Version));
                AMANode.AppendChild(GetXMLElement(xmlDoc, XAMA_FW_Version, V_AMA_FW_Version, V_AMA_FW_Version));
                AMANode.AppendChild(GetXMLElement(xmlDoc, XAMA_VCONN_Power, objAMA_VCONNpower.DecStrValue, objAMA_VCONNpower.SpecStrValue));
                AMANode.AppendChild(GetXMLElement(xmlDoc, XAMA_Superspeed_Support, objAMA_Superspeed_Support.DecStrValue, objAMA_Superspeed_Support.SpecStrValue));
                AMANode.AppendChild(GetXMLElement(xmlDoc, XAMA_SSTX1_Dir_Support, V_AMA_SSTX1_Dir_Support, GetYesNoValue(V_AMA_SSTX1_Dir_Support)));
                AMANode.AppendChild(GetXMLElement(xmlDoc, XAMA_SSTX2_Dir_Support, V_AMA_SSTX2_Dir_Support, GetYesNoValue(V_AMA_SSTX2_Dir_Support)));
                AMANode.AppendChild(GetXMLElement(xmlDoc, XAMA_SSRX1_Dir_Support, V_AMA_SSRX1_Dir_Support, GetYesNoValue(V_AMA_SSRX1_Dir_Support)));
                AMANode.AppendChild(GetXMLElement(xmlDoc, XAMA_SSRX2_Dir_Support, V_AMA_SSRX2_Dir_Support, GetYesNoValue(V_AMA_SSRX2_Dir_Support)));
                AMANode.AppendChild(GetXMLElement(xmlDoc, XAMA_VCONN_Reqd, V_AMA_VCONN_Reqd, GetYesNoValue(V_AMA_VCONN_Reqd)));
                AMANode.AppendChild(GetXMLElement(xmlDoc, XAMA_VBUS_Reqd, V_AMA_VBUS_Reqd, GetYesNoValue(V_AMA_VBUS_Reqd)));
                PDNode.AppendChild(AMANode);

                PDNode.AppendChild(GetXMLElement(xmlDoc, XAltMode_Support, V_AltMode_Support, GetYesNoValue(V_AltMode_Support)));
                PDNode.AppendChild(GetXMLElement(xmlDoc, XAltMode, V_AltMode, ""));

                XmlNode DPNode = xmlDoc.CreateElement("Displayport_Alt_Mode");
                DPNode.AppendChild(GetXMLElement(xmlDoc, XDP_DevType, objDPDevType.DecStrValue, objDPDevType.SpecStrValue));
                DPNode.AppendChild(GetXMLElement(xmlDoc, XDP_LaneCount, objDPLaneCount.DecStrValue, objDPLaneCount.SpecStrValue));
                DPNode.AppendChild(GetXMLElement(xmlDoc, XDP_MaxDR, objDPMaxDR.DecStrValue, objDPMaxDR.SpecStrValue));
                DPNode.AppendChild(GetXMLElement(xmlDoc, XDP_USB_Sup, V_DP_USB_Sup, GetYesNoValue(V_DP_USB_Sup)));
                PDNode.AppendChild(DPNode);
                #endregion

                xmlDoc.AppendChild(PDNode);
                // Save is the last step, so an exception while building leaves the file on disk
                // untouched; the exception is logged and the method returns normally.
                xmlDoc.Save(strFilename);
            }
            catch (Exception ex)
            {                
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Continue, "USBPD : UpdateProductCap_XML ()", ex);
            }
        }


        #endregion

        #region  Read Methods
        /// <summary>
        /// Walks the children of node recursively. A child with exactly one child node, typically a
        /// text node, is treated as a leaf and decoded by DecodeNode; elements whose names contain
        /// the PDO prefixes go to the PDO decoders; anything else is descended into. It always
        /// returns true, so the result carries no information.
        /// </summary>
        private bool ProcessNode(XmlNode node)
        {
            try
            {
                XmlNodeList nodeList = node.ChildNodes;
                for (int nodeIndex = 0; nodeIndex < nodeList.Count; nodeIndex++)
                {
                    string strNodeName = nodeList[nodeIndex].Name;
                    // The leaf test counts nodes, not text: an element whose only child is another
                    // element is also sent to DecodeNode, which then uses the inner element's text
                    // as the value. Empty elements have no children and fall through to the
                    // recursion, which does nothing.
                    if (nodeList[nodeIndex].ChildNodes.Count == 1)
                    {
                        DecodeNode(nodeList[nodeIndex]);
                    }
                    else
                    {
                        // Name matching uses Contains, so any element whose name includes
                        // "Src_PDO" or "Snk_PDO" is decoded as a PDO block.
                        if (strNodeName.Contains(m_strSrcPDO))
                        {
                            DecodeSourcePDO(nodeList[nodeIndex]);
                        }
                        else if (strNodeName.Contains(m_strSnkPDO))
                        {
                            DecodeSinkPDO(nodeList[nodeIndex]);
                        }
                        else
                        {
                            ProcessNode(nodeList[nodeIndex]);
                        }
                    }
                }
             }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Continue, "USBPD : ProcessNode()", ex);
            } 
            // Errors in a subtree are logged and the walk of that level stops at the failing
            // child, leaving later siblings undecoded.
            return true;
        }
        /// <summary>
        /// Decodes one source PDO element from its children. Each child's text goes to DecStrValue
        /// and its first attribute to SpecStrValue, the reverse of what GetSrcPdoNode writes, so a
        /// saved PDO reads back with the same strings. No numeric value is computed here, and the
        /// PDO is appended once all children are read.
        /// </summary>
        private bool DecodeSourcePDO(XmlNode node)
        {
            try {
                XmlNodeList nodeList = node.ChildNodes;
                SOURCE_PDO objSrcPDO = new SOURCE_PDO();
                for (int nodeIndex = 0; nodeIndex < nodeList.Count; nodeIndex++)
                {
                    string strNodeName = nodeList[nodeIndex].Name;
                    string strVal = nodeList[nodeIndex].InnerText;
                    string strAttrVal = "";
                    XmlAttributeCollection attr = nodeList[nodeIndex].Attributes;
                    // Only the first attribute is used, whatever its name; an element without
                    // attributes leaves the spec text empty.
                    if (attr != null)
                    {
                        if (attr.Count > 0)
                            strAttrVal = attr[0].Value;
                    }
                    if (strNodeName == XPDO_Index)
                    {
                        // A non-numeric index leaves PDO_Index at 0, because TryParse writes 0 on
                        // failure.
                        int.TryParse(strVal.Trim(), out objSrcPDO.PDO_Index);
                    }
                    else if (strNodeName == XSupply_Type)
                    {
                        // The type is found by case-insensitive containment of the DeclaredName
                        // text, checking VARIABLE, then BATTERY, then FIXED; the first hit wins,
                        // and text matching none of them, such as a PPS name, keeps the type a new
                        // SOURCE_PDO starts with.
                        if (strVal.ToUpper().Contains(PowerSupplyType.VARIABLE.DeclaredName().ToUpper()))
                            objSrcPDO.Supply_Type = PowerSupplyType.VARIABLE;
                        else if (strVal.ToUpper().Contains(PowerSupplyType.BATTERY.DeclaredName().ToUpper()))
                            objSrcPDO.Supply_Type = PowerSupplyType.BATTERY;
                        else if (strVal.ToUpper().Contains(PowerSupplyType.FIXED.DeclaredName().ToUpper()))
                            objSrcPDO.Supply_Type = PowerSupplyType.FIXED;
                    }
                    else 
                    {
                        if (strNodeName == XP_Voltage)
                        {
                            objSrcPDO.Voltage.SpecStrValue = strAttrVal;
                            objSrcPDO.Voltage.DecStrValue = strVal;
                        }
                        else if (strNodeName == XP_MaxVoltage)
                        {
                            objSrcPDO.MaxVoltage.SpecStrValue = strAttrVal;
                            objSrcPDO.MaxVoltage.DecStrValue = strVal;
                        }
                        else if (strNodeName == XP_MinVoltage)
                        {
                            objSrcPDO.MinVoltage.SpecStrValue = strAttrVal;
                            objSrcPDO.MinVoltage.DecStrValue = strVal;
                        }
                        else if (strNodeName == XP_MaxCurrent)
                        {
                            objSrcPDO.MaxCurrent.SpecStrValue = strAttrVal;
                            objSrcPDO.MaxCurrent.DecStrValue = strVal;
                        }
                        else if (strNodeName == XP_MaxPower)
                        {
                            objSrcPDO.MaxPower.SpecStrValue = strAttrVal;
                            objSrcPDO.MaxPower.DecStrValue = strVal;
                        }
                        else if (strNodeName == XP_PeakCurrent)
                        {
                            objSrcPDO.PeakCurrent.SpecStrValue = strAttrVal;
                            objSrcPDO.PeakCurrent.DecStrValue = strVal;
                        }
                    }
                }
                // A PDO is appended even when none of its children matched, so every Src_PDO
                // element adds exactly one entry unless an exception occurs first.
                ListSourcePDO.Add(objSrcPDO);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Continue, "USBPD : DecodeSourcePDO()", ex);
            }
            return true;
        }
        /// <summary>
        /// Decodes one sink PDO element like DecodeSourcePDO, storing child text in DecStrValue and
        /// the first attribute in SpecStrValue. Its field tests are separate if statements rather
        /// than an else chain, which gives the same result since each child has one name.
        /// Exceptions here are discarded without logging, and no PDO is appended for that element.
        /// </summary>
        private bool DecodeSinkPDO(XmlNode node)
        {
            try {
                XmlNodeList nodeList = node.ChildNodes;
                SINK_PDO objSinkPDO = new SINK_PDO();
                for (int nodeIndex = 0; nodeIndex < nodeList.Count; nodeIndex++)
                {
                    string strNodeName = nodeList[nodeIndex].Name;
                    string strVal = nodeList[nodeIndex].InnerText;
                    string strAttrVal = "";
                    XmlAttributeCollection attr = nodeList[nodeIndex].Attributes;
                    if (attr != null)
                    {
                        if (attr.Count > 0)
                            strAttrVal = attr[0].Value;
                    }
                    if (strNodeName == XPDO_Index)
                    {
                        int.TryParse(strVal.Trim(), out objSinkPDO.PDO_Index);
                    }
                    else if (strNodeName == XSupply_Type)
                    {
                        // Same VARIABLE, BATTERY, FIXED order as the source decoder; unmatched
                        // text leaves the type a new SINK_PDO starts with.
                        if (strVal.ToUpper().Contains(PowerSupplyType.VARIABLE.DeclaredName().ToUpper()))
                            objSinkPDO.Supply_Type = PowerSupplyType.VARIABLE;
                        else if (strVal.ToUpper().Contains(PowerSupplyType.BATTERY.DeclaredName().ToUpper()))
                            objSinkPDO.Supply_Type = PowerSupplyType.BATTERY;
                        else if (strVal.ToUpper().Contains(PowerSupplyType.FIXED.DeclaredName().ToUpper()))
                            objSinkPDO.Supply_Type = PowerSupplyType.FIXED;
                    }
                    else 
                    {
                        if (strNodeName == XP_Voltage)
                        {
                            objSinkPDO.Voltage.SpecStrValue = strAttrVal;
                            objSinkPDO.Voltage.DecStrValue = strVal;
                        }
                        if (strNodeName == XP_MaxVoltage)
                        {
                            objSinkPDO.MaxVoltage.SpecStrValue = strAttrVal;
                            objSinkPDO.MaxVoltage.DecStrValue = strVal;
                        }
                        if (strNodeName == XP_MinVoltage)
                        {
                            objSinkPDO.MinVoltage.SpecStrValue = strAttrVal;
                            objSinkPDO.MinVoltage.DecStrValue = strVal;
                        }
                        if (strNodeName == XP_OpCurrent)
                        {
                            objSinkPDO.OpCurrent.SpecStrValue = strAttrVal;
                            objSinkPDO.OpCurrent.DecStrValue = strVal;
                        }
                        if (strNodeName == XP_OpPower)
                        {
                            objSinkPDO.OpPower.SpecStrValue = strAttrVal;
                            objSinkPDO.OpPower.DecStrValue = strVal;
                        }
                    }
                }
                ListSinkPDO.Add(objSinkPDO);
            }
            catch (Exception ex) {
            }
            return true;
        }
        /// <summary>
        /// Decodes a leaf element into the tag name, its text and its first attribute, and hands
        /// them to UpdateProdCapFromFile, the same sink the text reader uses. Exceptions are
        /// discarded without logging, and the method always returns true.
        /// </summary>
        private bool DecodeNode(XmlNode node)
        {
            try
            {
                XmlAttributeCollection attr = node.Attributes;
                // DecodeName turns escaped sequences written by EncodeName back into the original
                // characters, so the cable controller tag compares equal to its constant again.
                string strNodeName = XmlConvert.DecodeName(node.Name);
                string strVal = node.InnerText;
                string strAttrVal = "";
                if (attr != null) {
                    if (attr.Count > 0)
                        strAttrVal = attr[0].Value;
                    else { }
                } 
               
                UpdateProdCapFromFile(strNodeName, strVal, strAttrVal);
            }
            catch (Exception ex) {
            }
            return true;
        }

        /// <summary>
        /// Routes one tag to the field it fills. The chain runs top to bottom and the first
        /// matching test wins, so where two tests share a name, as with PD_Port_Type,
        /// Type_C_State_Machine, BC_1_2_Support or BC_1_2_Charging_Port_Type, only the earlier
        /// target is filled. Unknown names are ignored. Most tests are exact, case-sensitive
        /// equality; those using Contains or StartsWith also accept longer names.
        /// </summary>
        private void UpdateProdCapFromFile(string strNode, string strVal, string strAttrValue)
        {
            try {
                if (strNode == XVendor_Name)
                {
                    // All double quotes are removed, so a quoted name such as "Acme" is stored
                    // without its quotes.
                    strVal = strVal.Replace("\"", "");
                    V_Vendor_Name = strVal;
                }
                else if (strNode == XUUT_Device_Type || strNode == XPD_port_Type) {
                    objUUTDevType.DecStrValue = strVal;
                    objUUTDevType.SpecStrValue = strAttrValue;                    
                }
                else if (strNode == XModel_part_No)
                {
                    V_Model_Part_no = strVal;
                }
                else if (strNode == XProduct_Rev)
                {
                    V_Product_rev = strVal;
                }
                else if (strNode == XVIF_productType)
                {
                    // Here the roles are reversed: the attribute text goes to DecStrValue and the
                    // value text to SpecStrValue. ReadProductCap_TXT's cable check reads
                    // objVIFProducType's DecValue after the file is read.
                    objVIFProducType.DecStrValue = strAttrValue;
                    objVIFProducType.SpecStrValue = strVal;
                }
                else if (strNode == XPort_Lbl)
                {
                    V_Port_Label = strVal;
                }
                else if (strNode == XVendor_ID || strNode == XVendor_ID_SOP)
                {
                    // The value text fills both strings, so the attribute part of the line or
                    // element is not kept for vendor IDs.
                    objUSBVendorID.DecStrValue = strVal;
                    objUSBVendorID.SpecStrValue = strVal;
                }
                else if (strNode == XTest_ID) {
                    objTestID.DecStrValue = strVal;
                    objTestID.SpecStrValue = strAttrValue;
                }
                else if (strNode == XPD_port_Type)
                {
                    objPD_porttype.DecStrValue = strVal;
                    objPD_porttype.SpecStrValue = strAttrValue;
                }
                else if (strNode == XUSBPD_Supp)
                {
                    V_USB_PD_Support = strVal;
                }
                else if (strNode == XType_C_State_Machine)
                {
                    objTypeCstateMachn.DecStrValue = strVal;
                    objTypeCstateMachn.SpecStrValue = strAttrValue;
                }
                else if (strNode == XPort_battery_powered)
                {
                    objPortBatteryPwrd.DecStrValue = strVal;
                    objPortBatteryPwrd.SpecStrValue = strAttrValue;
                }
                else if (strNode == XBC_1_2_Charging_port)
                {
                    objBC1_2Supp.DecStrValue = strVal;
                    objBC1_2Supp.SpecStrValue = strAttrValue;
                }
                else if (strNode == XConnector_type)
                {
                    objConnector_type.DecStrValue = strVal;
                    objConnector_type.SpecStrValue = strAttrValue;
                }
                else if (strNode.Contains(XX_ID))
                {
                    // Matched with Contains, so any tag name containing "XID" that reaches this
                    // point fills objXID, with the value copied into both strings.
                    objXID.DecStrValue = strVal;
                    objXID.SpecStrValue = strVal;
                }
                else if (strNode == XProduct_ID || strNode == XProduct_ID_SOP)
                {
                    objProductID.DecStrValue = strVal;
                    objProductID.SpecStrValue = strVal;
                }
                else if (strNode == XbcdDevice || strNode == XbcdDevice_SOP)
                {
                    objBCDDevID.DecStrValue = strVal;
                    objBCDDevID.SpecStrValue = strVal;
                }
                else if (strNode == XPd_SpecRev)
                {
                    objPdSpecRev.DecStrValue = strVal;
                    objPdSpecRev.SpecStrValue = strAttrValue;
                }
                else if (strNode == XProduct_Name)
                {
                    objProductName.DecStrValue = strVal;
                    objProductName.SpecStrValue = strAttrValue;
                }
                else if (strNode == XVersion_Info)
                {
                    objVersionInfo.DecStrValue = strVal;
                    objVersionInfo.SpecStrValue = strAttrValue;
                }               
                else if (strNode == XPD_Source_Power)
                {
                    objPDSourcePower.DecStrValue = strVal;
                    objPDSourcePower.SpecStrValue = strAttrValue;
                }
                else if (strNode == XProduct_Type)
                {
                    objproduct_type.DecStrValue = strVal;
                    objproduct_type.SpecStrValue = strAttrValue;
                }
                else if (strNode == XPD_Sink_Power)
                {
                    objPDSinkPower.DecStrValue = strVal;
                    objPDSinkPower.SpecStrValue = strAttrValue;
                }
                else if (strNode == XRp_Value)
                {
                    objRpValue.DecStrValue = strVal;
                    objRpValue.SpecStrValue = strAttrValue;
                }
                else if (strNode == XType_C_State_Machine)
                {
                    objTypecStMac.DecStrValue = strVal;
                    objTypecStMac.SpecStrValue = strAttrValue;
                }


                #region
                else if (strNode == XType_C_Supports_VCONN_Powered_Accessory)
                    V_Type_C_Supports_VCONN_Powered_Accessory = strVal;
                else if (strNode == XType_C_Is_VCONN_Powered_Accessory)
                    V_Type_C_Is_VCONN_Powered_Accessory = strVal;
                else if (strNode == XType_C_Battery_Powered)
                    V_Type_C_Battery_Powered = strVal;
                else if (strNode == XType_C_Port_On_Hub)
                    V_Type_C_Port_On_Hub = strVal;
                else if (strNode == XType_C_Power_Source)
                    V_Type_C_Power_Source = strVal;
                else if (strNode == XType_C_BC_1_2_Support)
                {
                    // Because XType_C_BC_1_2_Support and XBC_1_2_Supp hold the same name,
                    // "BC_1_2_Support" is stored here in objBC1_2_Support.
                    objBC1_2_Support.DecStrValue = strVal;
                    objBC1_2_Support.SpecStrValue = strAttrValue;
                }                    
                else if (strNode.ToUpper() == XType_C_Sources_Vconn.ToUpper())
                    V_Type_C_Sources_Vconn = strVal;
                else if (strNode == XType_C_Can_Act_As_Host)
                    V_Type_C_Can_Act_As_Host = strVal;
                else if (strNode == XType_C_Host_Speed)
                {
                    // Host and device speed keep the value text and the attribute text as given,
                    // without conversion.
                    objTypecHostSpeed.DecStrValue = strVal;
                    objTypecHostSpeed.SpecStrValue = strAttrValue;
                }                    
                else if (strNode == XType_C_Can_Act_As_Device)
                    V_Type_C_Can_Act_As_Device = strVal;
                else if (strNode == XType_C_Device_Speed)
                {
                    objTypecDeviceSpeed.DecStrValue = strVal;
                    objTypecDeviceSpeed.SpecStrValue = strAttrValue;
                }
                else if (strNode == XFR_Swap_Reqd_Type_C_Current)
                {
                    // Fast role swap values are kept as text pairs; no check ties them to the
                    // source or sink selection.
                    objFR_SwapTypeC.DecStrValue = strVal;
                    objFR_SwapTypeC.SpecStrValue = strAttrValue;
                }                    
                else if (strNode == XFR_Swap_Supported_As_Source)
                {
                    objFR_SwapasSource.DecStrValue = strVal;
                    objFR_SwapasSource.SpecStrValue = strAttrValue;
                }                   
                else if (strNode == XType_C_Implements_Try_SRC)
                    V_Type_C_Implements_Try_SRC = strVal;
                else if (strNode == XType_C_Implements_Try_SNK)
                    V_Type_C_Implements_Try_SNK = strVal;
                else if (strNode == XType_C_Supports_Audio_Accessory)
                    V_Type_C_Supports_Audio_Accessory = strVal;
                else if (strNode == XType_C_Is_Debug_Target_SRC)
                    V_Type_C_Is_Debug_Target_SRC = strVal;
                else if (strNode == XType_C_Is_Debug_Target_SNK)
                    V_Type_C_Is_Debug_Target_SNK = strVal;
                else if (strNode == XType_C_Is_Alt_Mode_Controller)
                    V_Type_C_Is_Alt_Mode_Controller = strVal;
                else if (strNode == XType_C_Is_Alt_Mode_Adapter)
                    V_Type_C_Is_Alt_Mode_Adapter = strVal;
                else
                #endregion
                {
                    // The inner chain receives every name the outer chain did not claim. Several
                    // tests here use Contains, so their order matters: the exact UFP
                    // Responds_To_Discov name is tested before the shorter DFP prefix, and the
                    // SVID count and fixed tests come before the StartsWith("SVID") branch.
                    if (strNode == XType_C_Power_Source)
                    { }
                    else if (strNode == XType_C_Sources_Vconn)
                        V_Type_C_Sources_Vconn = strVal;
                    else if (strNode == XExternally_Powered)
                        V_Externally_Powered = strVal;
                    else if (strNode == XUSB_Comms_Capable)
                        V_USB_Comms_Capable = strVal;
                    else if (strNode == XDR_Swap_To_DFP_Capable)
                        V_DR_Swap_Capable_To_DFP = strVal;
                    else if (strNode == XDR_Swap_To_UFP_Capable)
                        V_DR_Swap_Capable_To_UFP = strVal;
                    else if (strNode == XVconn_Swap_Cap_TO_ON)
                        V_VCONN_Swap_Capable_To_ON = strVal;
                    else if (strNode == XVconn_Swap_Cap_TO_OFF)
                        V_VCONN_Swap_Capable_To_OFF = strVal;
                    else if (strNode == XFSK_Dead_Battery_Support)
                        V_FSK_Dead_Battery_Support = strVal;
                    else if (strNode == XSENDS_PING_MSG)
                        V_SENDS_PING_MSG = strVal;
                    else if (strNode == XTYPE_C)
                        V_TYPE_C = strVal;
                    else if (strNode == XCaptive_Cable)
                        V_Captive = strVal;
                    else if (strNode == XGive_Back_Flag)
                        V_Give_Back_Flag = strVal;
                    else if (strNode == XNO_USB_Suspend)
                        V_No_USB_Suspend = strVal;
                    else if (strNode == XBC_1_2_Supp)
                    {
                        // Port and cable spellings of the manufacturer, chunking and SOP tags
                        // share targets below, so whichever form appears later in the file wins.
                        objBC1_2Supp.DecStrValue = strVal;
                        objBC1_2Supp.SpecStrValue = strAttrValue;
                    }
                    else if (strNode == XPD_Support)
                        V_USB_PD_Support = strVal;
                    else if (strNode == XSOP_Capable)
                        V_SOP_Capable = strVal;
                    else if (strNode == XSOP_P_Capable)
                        V_SOP_P_Capable = strVal;
                    else if (strNode == XSOP_PP_Capable)
                        V_SOP_PP_Capable = strVal;
                    else if (strNode == XSOP_P_Debug_Capable)
                        V_SOP_P_Debug_Capable = strVal;
                    else if (strNode == XSOP_PP_Debug_Capable)
                        V_SOP_PP_Debug_Capable = strVal;
                    else if (strNode == XAccepts_PR_Swap_As_Src)
                        V_Accepts_PR_Swap_As_Src = strVal;
                    else if (strNode == XAccepts_PR_Swap_As_Snk)
                        V_Accepts_PR_Swap_As_Snk = strVal;
                    else if (strNode == XRequests_PR_Swap_As_Src)
                        V_Requests_PR_Swap_As_Src = strVal;
                    else if (strNode == XRequests_PR_Swap_As_Snk)
                        V_Requests_PR_Swap_As_Snk = strVal;
                    else if (strNode == XResponds_To_DISCOV_UFP)
                        V_Responds_To_Discov_SOP_UFP = strVal;
                    else if (strNode.Contains(XResponds_To_DISCOV_DFP))
                        V_Responds_To_Discov_SOP_DFP = strVal;
                    else if (strNode == XAttempts_To_DISCOV)
                        V_Attempts_To_Discov_SOP = strVal;
                    else if (strNode == XManufacture_Info_Supported_port || strNode == XManufacture_Info_Supported_Cab)
                    {
                        // The supported flag is stored twice: as the V_ string and as both strings
                        // of objCabManuInfoSupportd, which is the form UpdateProductCap_XML does
                        // not write but other code can read.
                        V_Manufacturer_Info_Supp = strVal;
                        objCabManuInfoSupportd.DecStrValue = strVal;
                        objCabManuInfoSupportd.SpecStrValue = strVal;
                    }                        
                    else if (strNode == XManufacture_Info_VID_port || strNode == XManufacture_Info_VID_cab)
                    {
                        // Port and cable VID tags both land in objManufacInfoVID, keeping value
                        // and attribute separately.
                        objManufacInfoVID.DecStrValue = strVal;
                        objManufacInfoVID.SpecStrValue = strAttrValue;
                    }
                    else if (strNode == XManufacture_Info_PID_port || strNode == XManufacture_Info_PID_cab)
                    {
                        objManufacInfoPID.DecStrValue = strVal;
                        objManufacInfoPID.SpecStrValue = strAttrValue;
                    }
                    else if (strNode == XChunking_Imp_SOP || strNode == XChunking_Imp)
                    {
                        // Both chunking names fill objChunkImpSOP.
                        objChunkImpSOP.DecStrValue = strVal;
                        objChunkImpSOP.SpecStrValue = strAttrValue;
                    }
                    else if (strNode == XUnchunk_Extnd_Msg_Supp)
                    {
                        objUnchunkExtSupp.DecStrValue = strVal;
                        objUnchunkExtSupp.SpecStrValue = strAttrValue;
                    }
                    else if (strNode.Contains(XSecurity_Msgs_Supp_SOP))
                    {
                        // Contains lets suffixed forms of the security message tag land here too.
                        objSecurityMsgSupp.DecStrValue = strVal;
                        objSecurityMsgSupp.SpecStrValue = strAttrValue;
                    }
                    else if (strNode == XNO_Swappable_Batteries)
                    {
                        objNum_Swap_Battery.DecStrValue = strVal;
                        objNum_Swap_Battery.SpecStrValue = strAttrValue;
                    }
                    else if (strNode == XNO_Fixed_Batteries)
                    {
                        objNum_fixed_batt.DecStrValue = strVal;
                        objNum_fixed_batt.SpecStrValue = strAttrValue;
                    }
                    else if (strNode == XBC_1_2_Charging_port)
                    {
                        objBC1_2_Charging_port.DecStrValue = strVal;
                        objBC1_2_Charging_port.SpecStrValue = strAttrValue;
                    }
                    else if (strNode == XSrc_Selected)
                        V_Src_Selected = strVal;
                    else if (strNode == XSrc_Profile)
                    {
                        objSrcProfile.DecStrValue = strVal;
                        objSrcProfile.SpecStrValue = strAttrValue;
                    }
                    else if (strNode == XSrc_USB_Suspend_Supported)
                        V_Src_USB_Suspend_Supported = strVal;
                    else if (strNode == XSrc_Num_PDOs)
                    {
                        objSrcPDONum.DecStrValue = strVal;
                        objSrcPDONum.SpecStrValue = strAttrValue;
                    }
                    else if (strNode == XSink_Selected)
                        V_Sink_Selected = strVal;
                    else if (strNode == XSink_Profile)
                    {
                        objSinkProfile.DecStrValue = strVal;
                        objSinkProfile.SpecStrValue = strAttrValue;
                    }
                    else if (strNode == XSink_Higher_Capability)
                        V_Higher_Capability = strVal;
                    else if (strNode == XSink_Num_PDOs)
                    {
                        objSinkPDONum.DecStrValue = strVal;
                        objSinkPDONum.SpecStrValue = strAttrValue;
                    }
                    else if (strNode == XCable_Selected)
                        V_Cable_Selected = strVal;
                    else if (strNode == XCable_HW_Version)
                    {
                        // Cable versions are kept both as the V_ string that UpdateProductCap_XML
                        // writes and as a value/attribute pair in objCabHWVersion or
                        // objCabFWVersion.
                        V_Cable_HW_Version = strVal;
                        objCabHWVersion.DecStrValue = strVal;
                        objCabHWVersion.SpecStrValue = strAttrValue;
                    }
                    else if (strNode == XCable_FW_Version)
                    {
                        V_Cable_FW_Version = strVal;
                        objCabFWVersion.DecStrValue = strVal;
                        objCabFWVersion.SpecStrValue = strAttrValue;
                    }
                    else if (strNode == XType_C_to_Type_A_B_C)
                    {
                        objCabTypeCtoTypeABC.DecStrValue = strVal;
                        objCabTypeCtoTypeABC.SpecStrValue = strAttrValue;
                    }                        
                    else if (strNode == XType_C_to_Type_C_Capt_Vdm_V2)
                    {
                        objCabTypeCtoTypeCcaptVdmV2.DecStrValue = strVal;
                        objCabTypeCtoTypeCcaptVdmV2.SpecStrValue = strAttrValue;
                    }                        
                    else if (strNode == XType_C_to_Plug_Receptacle)
                    {
                        objCabTypeCtoRecep.DecStrValue = strVal;
                        objCabTypeCtoRecep.SpecStrValue = strAttrValue;
                    }                        
                    else if (strNode == XCable_Latency)
                    {
                        objCabLatency.DecStrValue = strVal;
                        objCabLatency.SpecStrValue = strAttrValue;
                    }                        
                    else if (strNode == XCable_Termination_Type)
                    {
                        objCabTermination.DecStrValue = strVal;
                        objCabTermination.SpecStrValue = strAttrValue;
                    }                        
                    else if (strNode == XCable_SSTX1_Dir_Support)
                        V_Cable_SSTX1_Dir_Support = strVal;
                    else if (strNode == XCable_SSTX2_Dir_Support)
                        V_Cable_SSTX2_Dir_Support = strVal;
                    else if (strNode == XCable_SSRX1_Dir_Support)
                        V_Cable_SSRX1_Dir_Support = strVal;
                    else if (strNode == XCable_SSRX2_Dir_Support)
                        V_Cable_SSRX2_Dir_Support = strVal;
                    else if (strNode == XCable_VBUS_Current)
                    {                        
                        // Cable VBUS current is kept as text; no unit conversion is applied on
                        // read.
                        objCabVbusCurrent.DecStrValue =  strVal;
                        objCabVbusCurrent.SpecStrValue = strAttrValue;
                    }                        
                    else if (strNode == XCable_VBUS_Through_Cable)
                        V_Cable_VBUS_Through_Cable = strVal;
                    else if (strNode == XCable_SOP_PP_Controller)
                        V_Cable_SOP_PP_Controller = strVal;
                    else if (strNode == XCable_Superspeed_Support)
                    {
                        objCabSuperSpdSup.DecStrValue = strVal;
                        objCabSuperSpdSup.SpecStrValue = strAttrValue;
                    }                        
                    else if (strNode == XMax_VBUS_Voltage_Vdm_V2)
                    {
                        objCabMaxVBUSVolVdmV2.DecStrValue = strVal;
                        objCabMaxVBUSVolVdmV2.SpecStrValue = strAttrValue;
                    }                        
                    else if (strNode.Contains(XSVID_Fixed))
                        V_SVID_Fixed = strVal;
                    else if (strNode.Contains(XSVIDs_Min))
                        int.TryParse(strVal.Trim(), out V_SVID_Min);
                    else if (strNode.Contains(XSVIDs_Max))
                        int.TryParse(strVal.Trim(), out V_SVID_Max);
                    else if (strNode.StartsWith("SVID"))
                    {
                        
                        // Tries SVID numbers 1 through 12. An exact "SVIDn" or "SVIDn_SOP" name
                        // appends a new SVID entry; otherwise the name is tested for the count and
                        // mode suffixes of that number. Names for numbers above 12 match nothing
                        // and are ignored.
                        for (int i = 1; i <= 12; i++)
                        {
                            string sstrval = "SVID" + i.ToString();
                            if (strNode == sstrval || strNode == sstrval+"_SOP")
                            {
                                PD_VI_SVIDInfo objsvid = new PD_VI_SVIDInfo();
                                // The value may be decimal or carry a 0x prefix: "0x1A" becomes 26
                                // and "26" also 26; the uint result is cast to int, so values
                                // above int.MaxValue wrap to negative.
                                objsvid.SVIDValue = (int)GetValueHexOrDecimal(strVal.Trim());
                                SVIDList.Add(objsvid);
                            }
                            else
                            {
                                // Suffix names for SVID number i; a name such as
                                // "SVID10_mode1_enter" is not taken for number 1, because the
                                // substring "SVID1_" does not occur in it.
                                string sstrval1 = sstrval + "_num_modes_min";
                                string sstrval2 = sstrval + "_num_modes_max";
                                string sstrval3 = sstrval + "_modes_fixed";
                                int mtsint = 0;
                                // Count and mode tags always go to the last SVID added, not the
                                // one their number names, so a file must list each SVIDn tag
                                // before its mode tags; with no SVID added yet, they are ignored.
                                mtsint = SVIDList.Count - 1;
                                if (mtsint >= 0)
                                {
                                    // Mode counts use int.TryParse on the untrimmed text;
                                    // surrounding spaces are accepted by the default integer
                                    // parse, while non-numeric text stores 0.
                                    if (strNode.Contains(sstrval1))
                                        int.TryParse(strVal, out SVIDList[mtsint].iModeMin);
                                    else if (strNode.Contains(sstrval2))
                                        int.TryParse(strVal, out SVIDList[mtsint].iModeMax);
                                    else
                                    {
                                        // Tries mode numbers 1 through 6 for this SVID; higher
                                        // mode numbers are ignored.
                                        for (int ik = 1; ik <= 6; ik++)
                                        {
                                            string sval1 = sstrval + "_mode" + ik.ToString() + "_recog_mask";
                                            string sval2 = sstrval + "_mode" + ik.ToString() + "_recog_value";
                                            string sval3 = sstrval + "_mode" + ik.ToString() + "_enter";
                                            // An "_enter" tag appends a new, empty mode entry to
                                            // the last SVID.
                                            if (strNode.Contains(sval3))
                                            {
                                                PD_VI_SVIDModeInfo objsvids = new PD_VI_SVIDModeInfo();
                                                SVIDList[mtsint].ModeList.Add(objsvids);
                                            }
                                            else if (strNode.Contains(sval1))
                                            {
                                                // A "_recog_mask" tag also appends its own mode
                                                // entry, carrying the mask, so a mode that has both
                                                // an enter tag and a mask tag yields two entries.
                                                PD_VI_SVIDModeInfo objsvids = new PD_VI_SVIDModeInfo();
                                                objsvids.uiModeMask = GetValueHexOrDecimal(strVal.Trim());
                                                SVIDList[mtsint].ModeList.Add(objsvids);
                                            }
                                            else if (strNode.Contains(sval2))
                                            {
                                                // A "_recog_value" tag writes into the most recently
                                                // appended mode of the last SVID and is dropped if
                                                // that SVID has no modes yet.
                                                int uu = 0;
                                                uu = SVIDList[mtsint].ModeList.Count - 1;
                                                if (uu >= 0)
                                                {
                                                    SVIDList[mtsint].ModeList[uu].uiModeValue = GetValueHexOrDecimal(strVal.Trim());
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (strNode == XAMA_Selected)
                        V_AMA_Selected = strVal;
                    else if (strNode == XAMA_HW_Version)
                        V_AMA_HW_Version = strVal;
                    else if (strNode == XAMA_FW_Version)
                        V_AMA_FW_Version = strVal;
                    else if (strNode == XAMA_SSTX1_Dir_Support)
                        V_AMA_SSTX1_Dir_Support = strVal;
                    else if (strNode == XAMA_SSTX2_Dir_Support)
                        V_AMA_SSTX2_Dir_Support = strVal;
                    else if (strNode == XAMA_SSRX1_Dir_Support)
                        V_AMA_SSRX1_Dir_Support = strVal;
                    else if (strNode == XAMA_SSRX2_Dir_Support)
                        V_AMA_SSRX2_Dir_Support = strVal;
                    else if (strNode == XAMA_VCONN_Power)
                    {
                        // AMA VCONN power keeps both the value and the attribute text; most other
                        // AMA tags here are plain V_ strings.
                        objAMA_VCONNpower.DecStrValue = strVal;
                        objAMA_VCONNpower.SpecStrValue = strAttrValue;
                    }                        
                    else if (strNode == XAMA_VCONN_Reqd)
                        V_AMA_VCONN_Reqd = strVal;
                    else if (strNode == XAMA_VBUS_Reqd)
                        V_AMA_VBUS_Reqd = strVal;
                    else if (strNode == XAMA_Superspeed_Support)
                    {
                        objAMA_Superspeed_Support.DecStrValue = strVal;
                        objAMA_Superspeed_Support.SpecStrValue = strAttrValue;
                    }                        
                    else if (strNode == XAltMode_Support)
                        V_AltMode_Support = strVal;
                    else if (strNode == XAltMode)
                        V_AltMode = strVal;
                    else if (strNode == XDP_DevType)
                    {
                        // DisplayPort settings are kept as value/attribute pairs in their
                        // ProdCapElement objects and written back under the Displayport_Alt_Mode
                        // group.
                        objDPDevType.DecStrValue = strVal;
                        objDPDevType.SpecStrValue = strAttrValue;
                    }                        
                    else if (strNode == XDP_LaneCount)
                    {
                        objDPLaneCount.DecStrValue = strVal;
                        objDPLaneCount.SpecStrValue = strAttrValue;
                    }                        
                    else if (strNode == XDP_MaxDR)
                    {
                        objDPMaxDR.DecStrValue = strVal;
                        objDPMaxDR.SpecStrValue = strAttrValue;
                    }                        
                    else if (strNode == XDP_USB_Sup)
                    {
                        V_DP_USB_Sup = strVal;
                    }
                    else if (strNode.Contains(XVDM_DataCap_Host))
                    {
                        // The VDM tags from here on match with Contains, so prefixed or suffixed
                        // names also fill them; the generic Product_Type tag is claimed earlier by
                        // an exact test and never reaches these.
                        V_VDM_DataCap_Host = strVal;
                    }
                    else if (strNode.Contains(XVDM_DataCap_Device))
                    {
                        V_VDM_DataCap_Dev = strVal;
                    }
                    else if (strNode.Contains(XVDM_ModalSup))
                    {
                        V_VDM_ModalSup = strVal;
                    }
                    else if (strNode.Contains(XVDM_Version))
                    {
                        objVDMVersion.DecStrValue = strVal;
                        objVDMVersion.SpecStrValue = strAttrValue;
                    }
                    else if (strNode.Contains(XVDM_ProdType_UFP))
                    {
                        objVDMProdTypeUFP.DecStrValue = strVal;
                        objVDMProdTypeUFP.SpecStrValue = strAttrValue;
                    }                        
                    else if (strNode.Contains(XVDM_ProdType_DFP))
                    {
                        objVDMProdTypeDFP.DecStrValue = strVal;
                        objVDMProdTypeDFP.SpecStrValue = strAttrValue;
                    }                        
                    else if (strNode == XType_C_Is_Alt_Mode_Controller)
                        V_Type_C_Is_Alt_Mode_Controller = strVal;
                    else
                    { }
                }

            }
            catch (Exception ex) {
                // A failure is logged with the method name only; the tag that caused it is not
                // included in the message.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Continue, "USBPD : UpdateProdCapFromFile() : ", ex);
            }
        }

        /// <summary>
        /// Parses text as hexadecimal when it contains "0x" in either case, otherwise as decimal.
        /// Every "0X" is removed before the hex parse, so "0x1A" gives 26 and "0XFF" gives 255.
        /// Text that parses in neither form, including negative numbers, yields 0 through TryParse
        /// rather than an exception.
        /// </summary>
        private uint GetValueHexOrDecimal(string str)
        {
            uint val = 0;
            try {
                if (str.ToUpper().Contains("0X")) {
                    // HexNumber accepts hex digits with surrounding white space but no prefix,
                    // which is why the prefix is stripped first.
                    uint.TryParse(str.Trim().ToUpper().Replace("0X", ""), NumberStyles.HexNumber,null,out val);
                }
                else {
                    uint.TryParse(str.Trim(), out val);
                }
            }
            catch (Exception ex) {
                val = 0;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Continue, "USBPD : GetValueHexOrDecimal() : "+str, ex);
            }
            return val;
        }
        #endregion
    }
}
