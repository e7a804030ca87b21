/*
 * Holds the decoded contents of USB Power Delivery messages as plain data with public fields and
 * no behaviour beyond constructors. Payload_Obj_Def gathers the values from power data objects,
 * request objects, BIST, and Vendor Defined Messages (identity, cable, SVID, enter mode) into one
 * value type. ByteInfo pairs a byte value with start and stop index positions. HeaderField is a
 * class that carries one message's header, both as separate fields and as a raw value with a byte
 * buffer.
 */
using System;
using BeltaRex;
using SelvaDex;

namespace USB_PDModule
{
    public struct Payload_Obj_Def
    {
        public Payload_Obj_Type m_PDType;                  //  1  - Payload,10 - Unknown
        public bool m_DualPowerRole;
        public bool m_USbSuspendSupport;
        public bool m_HighCap;
        public bool m_ExtPower;
        public bool m_USBCommCapable;
        public bool m_DataRoleSwap;
        public int m_PkCurrent;
        public double m_MaxVoltage;
        public double m_MinVoltage;
        public double m_Maxcurrent;
        public double m_MaxPower;
        public double m_OpePower;
        public int m_RDO_ObjPos ;
        public bool m_GiveBackflag;
        public bool m_CapMisMatch;
        public double m_Opecurrent;
        
       
        //BIST 
        public BIST_Obj_Type m_BistType;
        public uint m_BISTReturnCtr;

        // VDM Discover Identity - common vendor ID
        public int m_VendorID;

        // VDM Disover Identity - Structured VDM
        public bool m_VDMType;
        public int m_VDMVersion;
        public int m_VDMObjPos;
        public VDM_CMD m_VDMCmd;
        // Common to VDM Disover Identity (ID header vdo), SVID, Statu and Configure
        public VDM_CMD_Type m_VDMCmdType;

        // Unstructured VDM 
        public int m_UnstrVDMValue;
        // VDM Disover Identity - ID Header VDO 
        public bool m_DataCap_USBHost;
        public bool m_DataCap_USBDevice;
        public int m_USBVendorID; 
        public bool m_ModalOpeSupport;
        // VDM Disover Identity - Cert. Stat VDO
        public int m_CertStat_TestID;
        // VDM Disover Cable - Product VDO
        public int m_CableHwVersion;
        public int m_CableFwVersion;

        // VDM Disover Cable  - Cable VDO
        public VDM_CABLE_Type m_CableType;
        public VDM_TYPE_C m_TypeC;
        public VDM_CABLE_LATENCY m_CableLatency;
        public VDM_CABLE_TERMINATION m_CableTermType;
        public bool m_SSTX1Directionality;
        public bool m_SSTX2Directionality;
        public bool m_SSRX1Directionality;
        public bool m_SSRX2Directionality;
        public VDM_CABLE_CURR_CAP m_VbusCurrentCap;
        public bool m_VbusthruCable;
        public bool m_SopController;    

        public VDM_USB_SS_SUPPORT m_USB_SS_Support;     

        //VDM Discover SVIDs
        public int m_USBProductID;
        public int m_bcdDevice;
        public int m_VDMMode;
        public int SVID_0;
        public int SVID_1;

        // VDM Enter Mode
        public VMD_VCONN_POWER m_VConnPower;
        public bool m_VConnReqd;
        public bool m_VBusReqd;

        public uint m_PowerBrickValue;

        /// <summary>
        /// The int argument is never read; it only gives the struct a constructor that can set
        /// explicit defaults. Every field is assigned here, as C# requires before a struct
        /// constructor returns. Prefer this constructor to new Payload_Obj_Def() or
        /// default(Payload_Obj_Def), which leave each enum at its zero value, and that need not be
        /// PDO_Unknown, BIST_Unknown or Unknown.
        /// </summary>
        public Payload_Obj_Def(int i)
        {
            // Payload Object
            m_PDType = Payload_Obj_Type.PDO_Unknown;
            m_DualPowerRole = false;
            m_USbSuspendSupport = false;
            m_ExtPower = false;
            m_USBCommCapable = false;
            m_HighCap = false;
            m_DataRoleSwap = false;
            m_PkCurrent = 0;
            m_MinVoltage = 0;
            m_MaxVoltage = 0;
            m_Maxcurrent = 0;
            m_RDO_ObjPos = 0;
            m_GiveBackflag = false;
            m_CapMisMatch = false;
            m_Opecurrent = 0;
            m_MaxPower = 0;
            m_OpePower = 0;
           // BIST
            m_BistType = BIST_Obj_Type.BIST_Unknown;
            m_BISTReturnCtr = 0;

            // VDM Discover Identity
            m_VendorID = 0;
            m_VDMType = false;
            m_VDMCmdType = VDM_CMD_Type.Unknown;
            m_VDMVersion = 0;
            m_VDMObjPos = 0;
            m_VDMCmd = VDM_CMD.Unkown;
            m_UnstrVDMValue = 0;
          
            // VDM Disover Identity - ID Header VDO 
            m_DataCap_USBHost = false;
            m_DataCap_USBDevice = false;
            m_USBVendorID = 0;
            m_ModalOpeSupport = false;

            // VDM Disover Identity - Cert. Stat VDO
            m_CertStat_TestID = 0;

            // VDM Disover Cable - Product VDO
            m_CableHwVersion = 0;
            m_CableFwVersion = 0;

            // VDM Disover Cable  - Cable VDO
             m_CableType = VDM_CABLE_Type.PASSIVE;    
             m_TypeC = VDM_TYPE_C.USBTYPE_TYPEC;
             m_CableLatency = VDM_CABLE_LATENCY._50ns;
             m_CableTermType = VDM_CABLE_TERMINATION.BOTH;
             m_SSTX1Directionality = false;  
             m_SSTX2Directionality = false;
             m_SSRX1Directionality = false;
             m_SSRX2Directionality = false;
             m_VbusCurrentCap = VDM_CABLE_CURR_CAP._DEFAULT;
             m_VbusthruCable = false;
             m_SopController = false;

             // Superspeed support defaults to USB 2.0.
             m_USB_SS_Support = VDM_USB_SS_SUPPORT.USB2_0;

            //VDM Discover SVIDs
             m_USBProductID = 0;
             m_bcdDevice = 0;
             m_VDMMode = 0;
             SVID_0 = 0;
             SVID_1 = 0;

            // VDM Enter Mode
             m_VConnPower = VMD_VCONN_POWER._1W;
             m_VConnReqd = false;
             m_VBusReqd = false;


            m_PowerBrickValue = 0x00;
        }
    }

    public struct ByteInfo  // Store ,display, calculate byteinfo over FSFT Messages
    {
        public int m_nByteVal;
        public double m_nStartIndexVal;
        public double m_nStopIndexVal;

        /// <summary>
        /// The constructor sets all three fields to zero, so the result equals default(ByteInfo).
        /// </summary>
        public ByteInfo(
               int ByteVal,
               double startindexval
           )
        {
            m_nByteVal = 0;
            m_nStartIndexVal = 0;
            m_nStopIndexVal = 0;
        }
    }

    /// <summary>
    /// Generic header for carrying sent, received messages data
    /// </summary>
    public class HeaderField
    {
        public MsgType MsgType;
        public PD_PORT_Type PortType;
        public Port_Power_Role PortPowerRole;
        public SOP_TYPE SOPType;
        public bool CablePlug;
        public int MessageVal;
        public int MessageID;
        public int DataObjCount;
        public int SpecRev;
        /// <summary>
        /// The raw header value is initialized here and set to zero again in the constructor, so a
        /// new instance always starts at 0.
        /// </summary>
        public uint m_HeaderVal = 0x00;
        /// <summary>
        /// Each instance allocates its own four-byte buffer, so two headers never share the array
        /// unless one is assigned to the other.
        /// </summary>
        public byte[] m_hexHeader = new byte[4];

        /// <summary>
        /// Enum-typed fields start at their Unknown members, except SOPType, which defaults to SOP.
        /// MessageVal is not set here and keeps the int default of 0.
        /// </summary>
        public HeaderField()
        {
            MsgType = MsgType.Unknown;
            PortType = PD_PORT_Type.Unknown;
            PortPowerRole = Port_Power_Role.Unknown;
            SOPType = SOP_TYPE.SOP;
            DataObjCount = 0;
            MessageID = 0;              // depending on message, could be 0,1,2 or 3
            SpecRev = 0;
            CablePlug = false;
            m_HeaderVal = 0x00;
        }

    }
}
