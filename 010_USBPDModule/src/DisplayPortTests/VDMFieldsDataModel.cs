/*
 * Holds the expected or captured values for a large set of alternate-mode VDM fields, with no
 * behavior of its own. Single values are plain ints, and fields that can take several values are
 * List<int>. The stage flags are public fields rather than properties.
 */
using System.Collections.Generic;

namespace USB_PDModule.DisplayPortTests
{
    public class VDMFieldsDataModel
    {
        #region List values for Alternate mode
        /// <summary>
        /// These flags are public fields and default to false, so an unset flag cannot be told
        /// apart from an explicit false.
        /// </summary>
        public bool isDiscID;
        public bool isDiscSVID;
        public bool isDiscMode;
        public bool isDPEnterMode;
        public bool isDPStatus;
        public bool isDPConfig;
        public bool isActiveVDO1;
        public bool isLRDActiveVDO2;
        /// <summary>
        /// None of the List&lt;int&gt; properties has an initializer. Each stays null until
        /// assigned, so callers must check before enumerating.
        /// </summary>
        public List<int> DpSignal { get; set; }
        public List<int> DfpdPinAssignment { get; set; }
        public List<int> PortCapability { get; set; }
        public List<int> RecepIndication { get; set; }
        public List<int> USB2_Signaling { get; set; }
        public List<int> UfpdPinAssignment { get; set; }
        public List<int> CableSupport { get; set; }
        public List<int> ActiveComponent { get; set; }
        public List<int> DpamVersion { get; set; }
        public List<int> DP80LLLossBudgetSupport { get; set; }
        /// <summary>
        /// Int properties default to 0, so an unset value reads the same as an explicit 0.
        /// </summary>
        public int SOP1Reserved { get; set; }
        public int HWVersion { get; set; }
        public int FWVersion { get; set; }
        public int VDOVersion { get; set; }
        public int TypeCPlugtoTypeCCaptive { get; set; }
        public int EPR { get; set; }
        public int CableLatency { get; set; }
        public int CableTerminationType { get; set; }
        public int MaxVBUSVltg { get; set; }
        public int VBUSCurntHandlingCap { get; set; }
        public int SBU_Supported { get; set; }
        public int SBU_Type { get; set; }
        public int VBUS_Through_Cable { get; set; }
        public int SOP2_Controller_Present { get; set; }
        public List<int> Maximum_Operating_Temperature { get; set; }
        public List<int> Shutdown_Temperature { get; set; }
        public List<int> U3_CLd_Power { get; set; }
        public int U3_to_U0_transition_mode { get; set; }
        public int PhysicalConnection { get; set; }
        public int Active_Element { get; set; }
        public int USB4_Supported { get; set; }
        public List<int> USB_2_0_Hub_Hops_Consumed { get; set; }
        public int USB_2_0_Supported { get; set; }
        public int USB_3_2_Supported { get; set; }
        public int USB_Lanes_Supported { get; set; }
        public int Optically_Isolated_Active_Cable { get; set; }
        public int USB4_Asymmetric_Mode { get; set; }
        public int USB_Gen { get; set; }
        public List<int> Active_Passive { get; set; }
        public List<int> ActiveCablePlugLinkTraining { get; set; }
        public List<int> Retimer { get; set; }
        public List<int> Cable_Type { get; set; }
        public List<int> TBT_Rounded_Support { get; set; }
        public List<int> CableSpeed { get; set; }
        public List<int> TBTAlternateMode { get; set; }
        public List<int> SelectConfigure { get; set; }
        public int productype_UFP { get; set; }
        public int usb_VID { get; set; }
        public int ModalOpp { get; set; }
        public int Data_cable_host { get; set; }
        public int Data_Cab_Usb_Dev { get; set; }
        public int productype_DFP { get; set; }
        public int connectorType { get; set; }
        public int UFPVDOVersion { get; set; }
        public int Device_Capability_UFP_VDO { get; set; }
        public int VCONNPower { get; set; }
        public int VCONNRequired { get; set; }
        public int VBUSRequired { get; set; }
        public int AlternateModes { get; set; }
        public List<int> USB_HighSpeed { get; set; }
        public int Reserved { get; set; }
        public List<int> ListOfReserved { get; set; }
        public int DFPVDOVersion { get; set; }
        public int HostCapability { get; set; }
        public int PortNumber { get; set; }
        public List<int> DPSrc_Snk_Connected { get; set; }
        /// <summary>
        /// PowerLow and Power_Low are two independent properties. Setting one leaves the other
        /// unchanged, as is also true of Reserved and ListOfReserved.
        /// </summary>
        public int PowerLow { get; set; }
        public int Enabled { get; set; }
        public int MultifunctionPreferred { get; set; }
        public int Power_Low { get; set; }
        public int DPConfigRequest { get; set; }
        public int Exit_DPAltMode_Request { get; set; }
        public int HPD_State { get; set; }
        public int IRQ_HPD { get; set; }
        public int NO_DPAM_SUSPEND { get; set; }
        #endregion
    }
}
