namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory
{
    /// <summary>
    /// What a DP Status check expects in the DPSrc_Snk_Connected field (the connected DP device as
    /// the TC_10_3_19/20 checks pass it: 2 for the source test, 1 for the sink test).
    /// </summary>
    public enum AckOrHPDCheck
    {
        ACK = 1,
        HPD = 2,
    }

    /// <summary>The log section a DP cable case files a description under (TC_10_4_2: SOP' DisplayPort capability).</summary>
    public enum PDLogFilter { SOPP_DisplayPortCapability }

    public static class PDLogFilterExtensions
    {
        /// <summary>Adds the description as UpdateTestDesc(testDesc) does; the result keeps one description list, whatever the section.</summary>
        public static void UpdateTestDesc(this TestCaseHelper.PDTestResult result, string testDesc, PDLogFilter filter)
        {
            result.UpdateTestDesc(testDesc);
        }
    }

    // Expected field values of the Discover Identity / Discover Modes / DP Configure VDOs the DP Alt
    // Mode cable cases check (USB PD r3.1 ID Header, UFP, Active Cable and TBT3 cable Discover Mode
    // VDOs; VESA DP Alt Mode DisplayPort Capabilities and Configure VDOs).

    /// <summary>ID Header, Modal Operation Supported (bit 26).</summary>
    public enum PDSYID_MODAL_OPERATION { Modalsupported = 1 }

    /// <summary>ID Header, Product Type (DFP) (bits 25:23): 0 = undefined.</summary>
    public enum VDM_DFP_Product_Type { UNDEFINED = 0 }

    /// <summary>UFP VDO, UFP VDO Version (bits 31:29): 3 = Version 1.3.</summary>
    public enum UFPVDOVersion { Version_1_3 = 3 }

    /// <summary>UFP VDO, VCONN Power (bits 10:8): 0 = 1 W.</summary>
    public enum VCONNPower { W1_0 = 0 }

    /// <summary>DisplayPort Capabilities VDO, signaling (bits 5:2): bit 0 = DP v1.3 signaling rates.</summary>
    public enum DP_Signal_For_MergingData { DPv1p3 = 1 }

    /// <summary>DisplayPort Capabilities VDO, Receptacle Indication (bit 6): 1 = receptacle.</summary>
    public enum DP_PIN_Recep_Indication { Receptacle = 1 }

    /// <summary>DisplayPort Capabilities VDO, DFP_D pin assignments (bits 15:8): 0 = none.</summary>
    public enum DP_DFPD_PIN_Assignment_to_use_up_to { No_DFPD_Capability = 0 }

    /// <summary>Cable VDO, Cable Latency (bits 16:13): 1 = under 10 ns (about 1 m).</summary>
    public enum PDCableVDO_Latency { Less_than_10ns_Less_than_1m = 1 }

    /// <summary>USB Highest Speed (bits 2:0): 0 = USB 2.0 only.</summary>
    public enum TYPEC_USB_ControllerType { USB2_0_only = 0 }

    /// <summary>TBT3 cable Discover Mode VDO, Active/Passive (bit 22): 1 = active cable.</summary>
    public enum TBTCableVDO_Active_Passive_Ind { ACTIVE_CABLE = 1 }

    /// <summary>TBT3 cable Discover Mode VDO, Active Cable Plug Link Training (bit 23): 1 = bi-directional.</summary>
    public enum USB_PD_Active_Cable_plug_link_Training { Support_Cable_Plug_Link_Training = 1 }

    /// <summary>Active Cable VDO1, USB Highest Speed (bits 2:0): 4 = USB4 Gen4, the fastest code.</summary>
    public enum CableSpeed { sixtyFourGbps = 4 }

    /// <summary>Active Cable VDO2, U3 to U0 transition mode (bit 0): 0 = direct.</summary>
    public enum U3_TO_U0_TRANSITION_MODE { NoBoot = 0 }

    /// <summary>Active Cable VDO2, USB 2.0 Hub Hops Consumed (bits 7:6): 3 = the largest count.</summary>
    public enum USB_HUB_HOPS { max = 3 }

    /// <summary>Active Cable VDO2, USB Gen (bit 0): 1 = Gen2 or higher.</summary>
    public enum USB_GEN_SPEED { Gen2_10Gbps = 1 }

    /// <summary>TBT3 cable Discover Mode VDO, Active/Passive (bit 22): 1 = active.</summary>
    public enum VDO_Product_Type_Cable { Active = 1 }

    /// <summary>TBT3 cable Discover Mode VDO, Active Cable Plug Link Training (bit 23): 1 = bi-directional (symmetrical).</summary>
    public enum ACTIVE_CABLE_PLUGS { SYMMETRICAL = 1 }

    /// <summary>TBT3 cable Discover Mode VDO, Re-timer (bit 22 of the cable field): 0 = not a re-timer.</summary>
    public enum RETIMER_STATUS { DOES_NOT_SUPPORT = 0 }

    /// <summary>TBT3 cable Discover Mode VDO, cable type (bit 21): 0 = non-optical.</summary>
    public enum CABLE_TYPE { PASSIVE = 0 }

    /// <summary>TBT3 cable Discover Mode VDO, TBT rounded support (bits 20:19): 1 = rounded and non-rounded.</summary>
    public enum ROUNDED_SUPPORT { YES = 1 }

    /// <summary>TBT3 cable Discover Mode VDO, cable speed (bits 18:16): 3 = 10 and 20 Gb/s per lane (40 Gb/s).</summary>
    public enum TBT4_SUPPORTED_SPEED { FourtyGBPS = 3 }

    /// <summary>TBT3 cable Discover Mode VDO, TBT alternate mode (bits 15:0): 1 = TBT3.</summary>
    public enum TBT_ALT_MODE_SUPPORT { SUPPORTED = 1 }

    /// <summary>DisplayPort Discover Modes VDO, UFP_D cable support (DPAM 2.1): 1 = supported.</summary>
    public enum UFP_D_CABLE_SUPPORT { YES = 1 }

    /// <summary>DisplayPort Discover Modes VDO, Active Component (DPAM 2.1): 0 passive, 1 re-timer, 2 re-driver, 3 optical.</summary>
    public enum ACTIVE_COMPONENT { REDRIVER = 2 }

    /// <summary>DisplayPort VDO, DPAM Version: 1 = 2.1 or higher.</summary>
    public enum DPAM_VERSION { VERSION11_0 = 1 }

    /// <summary>DisplayPort Configure VDO, Select Configuration (bits 1:0): 2 = UFP_U as UFP_D.</summary>
    public enum SPECIFIC_ACTION { CONFIGURE_DP = 2 }

    /// <summary>DisplayPort Configure VDO, signaling (bits 5:2): 1 = DP v1.3 signaling rates.</summary>
    public enum Bitrate_DirectionOfUSBData { UsbGen2_HostUsb_UfpD = 1 }

    /// <summary>DisplayPort Configure VDO, Select Configuration (bits 1:0): 2 = UFP_U as UFP_D (port 1).</summary>
    public enum Selconfig { USB4orUSB3port_1 = 2 }

    /// <summary>DisplayPort Configure VDO, signaling (bits 5:2): 1 = DP v1.3 (HBR3 and below).</summary>
    public enum DP_Signalling { PIN_C_E = 1, Signal_HBR2 = 1 }

    /// <summary>DisplayPort Configure VDO, cable support (DPAM 2.1): 0 for DPAM 2.0, 1 for DPAM 2.1.</summary>
    public enum Cable_Support { DEACTIVATE_SUPPORTS = 0, Support_USB4_AND_HBR2 = 1 }

    /// <summary>DisplayPort Configure VDO, Active Component: 0 = passive.</summary>
    public enum Active_Component { ACTIVE_COMPONENT = 0 }

    /// <summary>TBT3 cable Discover Mode VDO fields as the cable suite names them.</summary>
    public enum Active_Passive { Active = 1 }
    public enum USBPD_DP_Active_Cable_Plug_Link_Training { Not_Supported = 0 }
    public enum Retimer { ReTimer = 1 }
    public enum CLA_ARD { Legacy = 0 }
    public enum TBT_Rounded_Support { NO = 0 }
    public enum TBT_CableSpped { Above_20G_40G = 3 }
    public enum TBT_Mode { SupportTBT3 = 1 }

    /// <summary>ID Header Product Type (UFP) / (Cable Plug) codes the cable suite expects.</summary>
    public static class USBPD_UFPProduct_Types_VDO
    {
        public const int PassiveorActiveCables = 3;
        public const int Alternate_Mode_Adapter = 5;
    }

    /// <summary>Positions in a VDM message: the VDM header follows the message header (index 1).</summary>
    public static class USB_PDMsgParser
    {
        public enum _Header_Obj_Index { VDM_Header = 1 }
    }
}

namespace USB_PDModule.DisplayPortTests.DP_Alt_Mode_Factory.PD_Rev3
{
    /// <summary>Secondary types of the DisplayPort SVDM traffic in a PD3 capture.</summary>
    public enum DisplayPortSvdmMessageType
    {
        /// <summary>Same value as SelvaDex.MsgTypeSec.Group_commandtype_msg.</summary>
        DisplayPort_GroupCmd = 524,
    }
}

namespace USB_PDModule.USBPD_Rev2
{
    /// <summary>Field values the DP pin-assignment checks compare against.</summary>
    public static class PDDIconstants
    {
        public const int C_EQUAL_TO_ZERO = 0;
    }
}
