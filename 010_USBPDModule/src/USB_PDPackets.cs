/*
 * Holds one captured USB Power Delivery packet and turns its fields into display text. It keeps
 * the raw capture data: bit lists, timing and voltage figures, header bytes, data objects and CRC
 * bytes. It also builds ordered lists of field names, bit-range labels and enum value names. The
 * parameterless constructor creates every list and then fills them through the Init methods; the
 * Get...Name methods read those lists at fixed index positions, so insertion order is part of the
 * contract. The hex-string methods format the header, data objects, CRC and EOP for display, and
 * the port-role methods read the header of whichever packet they are passed.
 */
using System;
using System.Collections.Generic;
using NorveVo;
using System.Collections;
using AppFrameWork;
using BeltaRex;
using SelvaDex;

namespace USB_PDModule
{
    public class USB_PDPackets
    {
        public Host m_Host;
        public List<UInt32> m_CompletePacketBits;
        public List<double> m_BitIndex;
        public List<double> m_ErrorIndex;
        /// <summary>
        /// Printed by GetEOPHexString as unpadded upper-case hex; it starts at 0 and the copy
        /// constructor does not carry it over.
        /// </summary>
        public int m_nEOP = 0;
        public int m_DataBitCount;
        public double m_AverageBitDuration;
        public double m_AvgBitDur32Bits;
        public double m_PktVoltMax;
        public double m_PktVoltMin;
        public bool HasError = false;

        /// <summary>
        /// Cleared to empty by both constructors; nothing in this class writes any other value to
        /// it.
        /// </summary>
        public String PacketPDOInfo = "";

        //Start Packet Data

        public List<short> m_Preamble;
        public List<short> m_SOP;

        public HeaderField m_PacketHeaderField;
        /// <summary>
        /// Two header bytes with the low-order byte at index 0, since GetHeaderHexString prints
        /// index 1 before index 0.
        /// </summary>
        public List<byte> m_PacketHeaderByte;
        /// <summary>
        /// Printed last byte first by GetCRCHexString, so index 0 is the lowest-order CRC byte.
        /// </summary>
        public List<byte> m_PacketCRCByte;
        /// <summary>
        /// Starts at UInt32.MaxValue in the parameterless constructor, and the copy constructor
        /// takes the source value.
        /// </summary>
        public UInt32 m_PacketAddress;
        public byte m_PacketDataLength;
        /// <summary>
        /// Data objects in received order; GetPDOHexString prints them from the last one back to
        /// the first.
        /// </summary>
        public List<UInt32> m_PDObjList;
        public List<ByteInfo> m_BurstByteList;

        //Start packet derived data
        public ArrayList m_HeaderBitDesc;
        public ArrayList m_HeaderFieldName;
        /// <summary>
        /// Eleven display names that GetPDOName indexes from 0 to 10; the constructor adds them
        /// after the Init calls.
        /// </summary>
        public ArrayList m_PDONameList;
        public ArrayList m_PDOFieldName;
        public ArrayList m_PDOByteList;
        public USB_PDPackets m_PreviousPacket;
        /// <summary>
        /// Fourteen control-message names. GetCtrlMessageName reads them at the message type's
        /// integer value minus one.
        /// </summary>
        public ArrayList m_CtrlMessageNameList;
        /// <summary>
        /// Seven data-message names. GetDataMessageName returns only indices 1 to 5; "Reserved" at
        /// 0 and "Error" at 6 are never picked by it.
        /// </summary>
        public ArrayList m_DataMessageNameList;
        public List<EndPoints> m_EndPointList;
        public List<byte> PDO;
        public List<Payload_Obj_Def> m_PDO_DefsList;
        /// <summary>
        /// Four peak-current texts read by GetPeakCurrName; index 0 is the plain case and 1 to 3
        /// list overload capabilities.
        /// </summary>
        public ArrayList m_PkCurDesc;
        /// <summary>
        /// The source PDO bit-range lists pair by index with field-name lists of the same length:
        /// fixed source 10 with m_PDOFieldDesc_Source, fixed sink 9 with m_PDOFieldDesc_Sink,
        /// variable source 4 with m_PDOFieldDesc_VARSource.
        /// </summary>
        public ArrayList m_PDOBitDesc_FIXSource;
        public ArrayList m_PDOBitDesc_FIXSink;
        public ArrayList m_PDOBitDesc_VARSource;
        public ArrayList m_PDOFieldDesc_VARSource;
        public ArrayList m_PDOFieldDesc_Source;
        public ArrayList m_PDOFieldDesc_Sink;
        /// <summary>
        /// RDO field names pair by index with m_RDOBitDesc, 9 entries each.
        /// </summary>
        public ArrayList m_RDOFieldDesc;
        public ArrayList m_RDOBitDesc;
        /// <summary>
        /// Eight BIST type names, indexed 0 to 7 by GetBDOTypeName.
        /// </summary>
        public ArrayList m_BDOTypeList;
        public ArrayList m_BDOFieldDesc;
        public ArrayList m_BDOBitDesc;

        /// <summary>
        /// VDM field-name lists pair by index with the bit-range list of the same kind: header 8,
        /// ID header 6, unstructured 3, cert stat 2, cable VDO 15, product VDO 2, AMA VDO 11.
        /// </summary>
        public ArrayList m_VDM_Header_FieldDesc;
        public ArrayList m_VDM_IDHeader_FieldDesc;
        public ArrayList m_VDM_UNSTRUCT_FieldDesc;
        public ArrayList m_VDM_CERTSTAT_FieldDesc;
        public ArrayList m_VDM_CABLEVDO_FieldDesc;
        public ArrayList m_VDM_ProductVDO_FieldDesc;
        public ArrayList m_VDM_AMAVDO_FieldDesc;
        public ArrayList m_VDM_HEADER_BitDesc;
        public ArrayList m_VDM_IDHEADER_BitDesc;
        public ArrayList m_VDM_UNSTRUCT_BitDesc;
        public ArrayList m_VDM_CERTSTAT_BitDesc;
        public ArrayList m_VDM_CABLEVDO_BitDesc;
        public ArrayList m_VDM_ProductVDO_BitDesc;
        public ArrayList m_VDM_AMAVDO_BitDesc;

        /// <summary>
        /// Value-name tables for VDM enums. Each Get...Name method reads one of them at fixed
        /// positions, so their order must match the switch statements below.
        /// </summary>
        public ArrayList m_VDM_CmdTypeList;
        public ArrayList m_VDM_PrdTypeList;
        public ArrayList m_VDM_CableTypeList;
        public ArrayList m_VDM_CmdList;
        public ArrayList m_VDM_CableLatencyList;
        public ArrayList m_VDM_CableTermList;
        public ArrayList m_VDM_CableCurCapList;
        public ArrayList m_VDM_VConnPwrList;
        public ArrayList m_VDM_USBSSList;
        public const int VDO_PID = 0xFF00;
        /// <summary>
        /// Both start as INITIATOR and DISCOVER_IDENTITY in the parameterless constructor; the copy
        /// constructor does not set them.
        /// </summary>
        public VDM_CMD_Type m_VDMCmdType;
        public VDM_CMD m_VDMCmd;

        public List<UsbPdBit> m_BitList;
        public const int skipedge = 5;
        /// <summary>
        /// Builds an empty packet. Every list is created before the Init calls, because those calls
        /// only Add into existing lists.
        /// </summary>
        public USB_PDPackets()
        {
            PacketPDOInfo = "";
            m_PktVoltMax = 0.0;
            m_PktVoltMin = 0.0;
            HasError = false;
            m_AverageBitDuration = 0.0;
            m_AvgBitDur32Bits = 0.0;
            m_PacketHeaderField = new HeaderField();
            m_CompletePacketBits = new List<UInt32>();
            m_BitIndex = new List<double>();
            m_ErrorIndex = new List<double>();
            m_PDObjList = new List<UInt32>();
            m_PacketDataLength = 0;
            // MaxValue is the starting address until decoded data replaces it.
            m_PacketAddress = UInt32.MaxValue;
            m_DataBitCount = 0;
            m_PreviousPacket = null;
            m_Preamble = new List<short>();
            m_SOP = new List<short>();
            m_HeaderBitDesc = new ArrayList();
            m_PacketHeaderByte = new List<byte>();
            m_PacketCRCByte = new List<byte>();

            m_CtrlMessageNameList = new ArrayList();
            m_DataMessageNameList = new ArrayList();
            m_HeaderFieldName = new ArrayList();

            PDO = new List<byte>();
            m_BurstByteList = new List<ByteInfo>();

            m_EndPointList = new List<EndPoints>();
            m_PDONameList = new ArrayList(); ;
            m_PDO_DefsList = new List<Payload_Obj_Def>();
            m_PkCurDesc = new ArrayList();
            m_PDOBitDesc_FIXSource = new ArrayList();
            m_PDOBitDesc_FIXSink = new ArrayList();
            m_PDOFieldDesc_Source = new ArrayList();
            m_PDOFieldDesc_Sink = new ArrayList();
            m_PDOBitDesc_VARSource = new ArrayList();
            m_PDOFieldDesc_VARSource = new ArrayList();
            m_RDOFieldDesc = new ArrayList();
            // m_RDOFieldDesc and m_BDOBitDesc are assigned more than once. Only the last empty
            // list reaches the Init calls, so each still ends up with one set of entries.
            m_RDOFieldDesc = new ArrayList();
            m_RDOBitDesc = new ArrayList();
            m_RDOFieldDesc = new ArrayList();
            m_BDOTypeList = new ArrayList();
            m_BDOFieldDesc = new ArrayList();
            m_BDOBitDesc = new ArrayList();

            m_VDM_Header_FieldDesc = new ArrayList();
            m_VDM_IDHeader_FieldDesc = new ArrayList();
            m_VDM_UNSTRUCT_FieldDesc = new ArrayList();
            m_VDM_CERTSTAT_FieldDesc = new ArrayList();

            m_VDM_HEADER_BitDesc = new ArrayList();
            m_VDM_IDHEADER_BitDesc = new ArrayList();
            m_VDM_UNSTRUCT_BitDesc = new ArrayList();
            m_VDM_CERTSTAT_BitDesc = new ArrayList();

            m_VDM_CmdTypeList = new ArrayList();
            m_VDM_PrdTypeList = new ArrayList();
            m_VDM_CableTypeList = new ArrayList();
            m_VDM_CmdList = new ArrayList();
            m_VDM_CableLatencyList = new ArrayList();
            m_VDM_CABLEVDO_BitDesc = new ArrayList();
            m_VDM_AMAVDO_BitDesc = new ArrayList();
            m_VDM_AMAVDO_FieldDesc = new ArrayList();

            m_VDM_CABLEVDO_FieldDesc = new ArrayList();
            m_VDM_ProductVDO_FieldDesc = new ArrayList();
            m_VDM_ProductVDO_BitDesc = new ArrayList();
            m_BDOBitDesc = new ArrayList();
            m_VDM_CableTermList = new ArrayList();
            m_VDM_CableCurCapList = new ArrayList();
            m_VDM_VConnPwrList = new ArrayList();
            m_VDM_USBSSList = new ArrayList();

            m_BitList = new List<UsbPdBit>();
            m_PDOByteList = new ArrayList();



            // These four calls must run after every list above exists, or Add fails on a null
            // list. Each one appends, so a second call on the same object would duplicate entries
            // and move later names off their expected indices.
            InitMsgTypePDValue();
            InitHeaderGridData();
            InitPeakCurDesc();
            InitPDOBitGridData();

            // Positions 0 to 10 are read directly by GetPDOName, so new names go at the end or the
            // switch must be renumbered.
            m_PDONameList.Add("Fixed Supply");
            m_PDONameList.Add("Battery");
            m_PDONameList.Add("Variable Supply (non-battery)");
            m_PDONameList.Add("Request");
            m_PDONameList.Add("BIST");
            m_PDONameList.Add("VDM-Header");
            m_PDONameList.Add("VDM-ID Header");
            m_PDONameList.Add("VDM-Cert Stat VDO");
            m_PDONameList.Add("VDM-Product VDO");
            m_PDONameList.Add("VDM-Type Specific");
            m_PDONameList.Add("Reserved");
            m_VDMCmdType = VDM_CMD_Type.INITIATOR;
            m_VDMCmd = VDM_CMD.DISCOVER_IDENTITY;


        }

        /// <summary>
        /// Copies the capture data into new lists, but m_PacketHeaderByte and m_PreviousPacket are
        /// assigned by reference, so changes to those bytes show in both packets. The header field
        /// starts as a new HeaderField, and PacketPDOInfo and HasError are reset. No name tables or
        /// Init calls are built here, so the name lookups need a packet from the parameterless
        /// constructor. Fields not assigned here, such as m_nEOP, m_BitList and the bit-duration
        /// averages, keep their type defaults.
        /// </summary>
        public USB_PDPackets(USB_PDPackets ClonePacket)
        {
            PacketPDOInfo = "";
            HasError = false;
            m_PacketHeaderField = new HeaderField();
            m_CompletePacketBits = new List<UInt32>(ClonePacket.m_CompletePacketBits);
            m_BitIndex = new List<double>(ClonePacket.m_BitIndex);
            m_ErrorIndex = new List<double>(ClonePacket.m_ErrorIndex);
            m_PDObjList = new List<UInt32>(ClonePacket.m_PDObjList);
            m_PacketDataLength = ClonePacket.m_PacketDataLength;
            m_DataBitCount = ClonePacket.m_DataBitCount;
            m_PacketAddress = ClonePacket.m_PacketAddress;
            // Reference assignment, not a new list: the clone and the source share one header byte
            // list.
            m_PacketHeaderByte = ClonePacket.m_PacketHeaderByte;
            m_PacketCRCByte = new List<byte>(ClonePacket.m_PacketCRCByte);
            m_PreviousPacket = ClonePacket.m_PreviousPacket;
            m_HeaderBitDesc = new ArrayList(ClonePacket.m_HeaderBitDesc);

            m_BurstByteList = new List<ByteInfo>(ClonePacket.m_BurstByteList);

            m_EndPointList = new List<EndPoints>(ClonePacket.m_EndPointList);

            m_PDO_DefsList = new List<Payload_Obj_Def>(ClonePacket.m_PDO_DefsList);

            m_PDOBitDesc_VARSource = new ArrayList(ClonePacket.m_PDOBitDesc_VARSource);
            m_PDOFieldDesc_VARSource = new ArrayList(ClonePacket.m_PDOFieldDesc_VARSource);
            m_PDOFieldDesc_Sink = new ArrayList(ClonePacket.m_PDOFieldDesc_Sink);
            m_PDOFieldDesc_Source = new ArrayList(ClonePacket.m_PDOFieldDesc_Source);
            m_PDOByteList = new ArrayList(ClonePacket.m_PDOByteList);

            m_PktVoltMax = ClonePacket.m_PktVoltMax;
            m_PktVoltMin = ClonePacket.m_PktVoltMin;



        }

        public void CreateCopyOfPacket(USB_PDPackets ClonePacket)
        {

        }

        /// <summary>
        /// Fills the control and data message name lists. Their positions are tied to
        /// GetCtrlMessageName's value-minus-one rule and to the fixed indices in
        /// GetDataMessageName.
        /// </summary>
        public void InitMsgTypePDValue()
        {
            // Entry 0 is for message type integer 1, so "Error" at index 13 answers to integer 14.
            m_CtrlMessageNameList.Add("Good CRC");
            m_CtrlMessageNameList.Add("Goto Min");
            m_CtrlMessageNameList.Add("Accept");
            m_CtrlMessageNameList.Add("Reject");
            m_CtrlMessageNameList.Add("Ping");
            m_CtrlMessageNameList.Add("PS_RDY");
            m_CtrlMessageNameList.Add("Get Source Capability");
            m_CtrlMessageNameList.Add("Get Sink Capability");
            m_CtrlMessageNameList.Add("DR_Swap");
            m_CtrlMessageNameList.Add("PR_Swap");
            m_CtrlMessageNameList.Add("VCONN_Swap");
            m_CtrlMessageNameList.Add("Wait");
            m_CtrlMessageNameList.Add("Soft Reset");
            m_CtrlMessageNameList.Add("Error");

            // Index 0 is filler so that Source Capabilities sits at 1; GetDataMessageName depends
            // on that offset.
            m_DataMessageNameList.Add("Reserved");
            m_DataMessageNameList.Add("Source Capabilities");
            m_DataMessageNameList.Add("Request");
            m_DataMessageNameList.Add("BIST");
            m_DataMessageNameList.Add("Sink Capabilities");
            m_DataMessageNameList.Add("Vendor Defined");
            m_DataMessageNameList.Add("Error");
        }

        /// <summary>
        /// Appends the header bit ranges and the header field names in matching order. "B3..0" at
        /// index 0 labels "Message Type" at index 0, and so on through "B15" and the second
        /// "Reserved" at index 7.
        /// </summary>
        private void InitHeaderGridData()
        {
            m_HeaderBitDesc.Add("B3..0");
            m_HeaderBitDesc.Add("B4");
            m_HeaderBitDesc.Add("B5");
            m_HeaderBitDesc.Add("B7..6");
            m_HeaderBitDesc.Add("B8");
            m_HeaderBitDesc.Add("B11..9");
            m_HeaderBitDesc.Add("B14..12");
            m_HeaderBitDesc.Add("B15");

            m_HeaderFieldName.Add("Message Type");
            m_HeaderFieldName.Add("Reserved");
            m_HeaderFieldName.Add("Port Data Role");
            m_HeaderFieldName.Add("Specification Revision");
            m_HeaderFieldName.Add("Port Power Role");
            m_HeaderFieldName.Add("Message ID");
            m_HeaderFieldName.Add("Number of Data Object");
            m_HeaderFieldName.Add("Reserved");
        }

        /// <summary>
        /// Appends every PDO, RDO, BIST and VDM label list in one pass. Within each bit-range and
        /// field-name pair the order must match index for index. The value-name lists at the end
        /// must match the fixed indices in the Get...Name methods.
        /// </summary>
        private void InitPDOBitGridData()
        {
            // Ten bit ranges for a fixed-supply source PDO, matched by the ten names in
            // m_PDOFieldDesc_Source added below.
            m_PDOBitDesc_FIXSource.Add("B31..30");
            m_PDOBitDesc_FIXSource.Add("B29");
            m_PDOBitDesc_FIXSource.Add("B28");
            m_PDOBitDesc_FIXSource.Add("B27");
            m_PDOBitDesc_FIXSource.Add("B26");
            m_PDOBitDesc_FIXSource.Add("B25");
            m_PDOBitDesc_FIXSource.Add("B24..22");
            m_PDOBitDesc_FIXSource.Add("B21..20");
            m_PDOBitDesc_FIXSource.Add("B19..10");
            m_PDOBitDesc_FIXSource.Add("B9..0");

            // Nine ranges for a fixed-supply sink PDO; B24..20 here takes the place of the
            // source's separate B24..22 and B21..20 entries.
            m_PDOBitDesc_FIXSink.Add("B31..30");
            m_PDOBitDesc_FIXSink.Add("B29");
            m_PDOBitDesc_FIXSink.Add("B28");
            m_PDOBitDesc_FIXSink.Add("B27");
            m_PDOBitDesc_FIXSink.Add("B26");
            m_PDOBitDesc_FIXSink.Add("B25");
            m_PDOBitDesc_FIXSink.Add("B24..20");
            m_PDOBitDesc_FIXSink.Add("B19..10");
            m_PDOBitDesc_FIXSink.Add("B9..0");

            // Four ranges for a variable supply, matched by m_PDOFieldDesc_VARSource.
            m_PDOBitDesc_VARSource.Add("B31..30");
            m_PDOBitDesc_VARSource.Add("B29..20");
            m_PDOBitDesc_VARSource.Add("B19..10");
            m_PDOBitDesc_VARSource.Add("B9..0");

            m_PDOFieldDesc_VARSource.Add("Variable Supply (non-battery)");
            m_PDOFieldDesc_VARSource.Add("Maximum Voltage");
            m_PDOFieldDesc_VARSource.Add("Minimum Voltage");
            m_PDOFieldDesc_VARSource.Add("Maximum Current");



            // UpdatePDOFieldDesc can overwrite any of these ten entries later, so their text can
            // differ from what is written here.
            m_PDOFieldDesc_Source.Add("Supply Type");
            m_PDOFieldDesc_Source.Add("Dual-Role Power");
            m_PDOFieldDesc_Source.Add("USB Suspend Supported");
            m_PDOFieldDesc_Source.Add("Externally Powered");
            m_PDOFieldDesc_Source.Add("USB Communications Capable");
            m_PDOFieldDesc_Source.Add("Data Role Swap");
            m_PDOFieldDesc_Source.Add("Reserved");
            m_PDOFieldDesc_Source.Add("Peak Current");
            m_PDOFieldDesc_Source.Add("Voltage");
            m_PDOFieldDesc_Source.Add("Maximum Current");

            m_PDOFieldDesc_Sink.Add("Fixed supply");
            m_PDOFieldDesc_Sink.Add("Dual-Role Power");
            m_PDOFieldDesc_Sink.Add("Higher Capability");
            m_PDOFieldDesc_Sink.Add("Externally Powered");
            m_PDOFieldDesc_Sink.Add("USB Communications Capable");
            m_PDOFieldDesc_Sink.Add("Data Role Swap");
            m_PDOFieldDesc_Sink.Add("Reserved");
            m_PDOFieldDesc_Sink.Add("Voltage");
            m_PDOFieldDesc_Sink.Add("Operational Current");

            // Nine RDO ranges from B31 down to B9..0, matched by the nine m_RDOFieldDesc names
            // below.
            m_RDOBitDesc.Add("B31");
            m_RDOBitDesc.Add("B30..28");
            m_RDOBitDesc.Add("B27");
            m_RDOBitDesc.Add("B26");
            m_RDOBitDesc.Add("B25");
            m_RDOBitDesc.Add("B24");
            m_RDOBitDesc.Add("B23..20");
            m_RDOBitDesc.Add("B19..10");
            m_RDOBitDesc.Add("B9..0");

            m_RDOFieldDesc.Add("Reserved");
            m_RDOFieldDesc.Add("Object position (000b is reserved)");
            m_RDOFieldDesc.Add("GiveBack flag");
            m_RDOFieldDesc.Add("Capability Mismatch");
            m_RDOFieldDesc.Add("USB Communications Capable");
            m_RDOFieldDesc.Add("No USB Suspend");
            m_RDOFieldDesc.Add("Reserved");
            m_RDOFieldDesc.Add("Operating current");
            m_RDOFieldDesc.Add("Maximum Operating Current");

            // Order follows the BIST_Obj_Type cases in GetBDOTypeName, receiver mode at 0 through
            // eye pattern at 7.
            m_BDOTypeList.Add("BIST Receiver Mode");
            m_BDOTypeList.Add("BIST Transmitter Mode");
            m_BDOTypeList.Add("Returned BIST Counters");
            m_BDOTypeList.Add("BIST Carrier Mode 0");
            m_BDOTypeList.Add("BIST Carrier Mode 1");
            m_BDOTypeList.Add("BIST Carrier Mode 2");
            m_BDOTypeList.Add("BIST Carrier Mode 3");
            m_BDOTypeList.Add("BIST Eye Pattern");

            // Three BDO field names paired with the three m_BDOBitDesc ranges below: B31..28,
            // B27..16 and B15..0.
            m_BDOFieldDesc.Add("BIST Type");
            m_BDOFieldDesc.Add("Reserved");
            m_BDOFieldDesc.Add("Returned BIST Counter Value");

            m_BDOBitDesc.Add("B31..28");
            m_BDOBitDesc.Add("B27..16");
            m_BDOBitDesc.Add("B15..0");

            // Six ID header names paired with the six m_VDM_IDHEADER_BitDesc entries below.
            m_VDM_IDHeader_FieldDesc.Add("Data Capable as USB Host");
            m_VDM_IDHeader_FieldDesc.Add("Data Capable as a USB Device");
            m_VDM_IDHeader_FieldDesc.Add("Product Type");
            m_VDM_IDHeader_FieldDesc.Add("Modal Operation Supported");
            m_VDM_IDHeader_FieldDesc.Add("Reserved");
            m_VDM_IDHeader_FieldDesc.Add("USB Vendor ID");

            // Eight structured VDM header names paired with the eight m_VDM_HEADER_BitDesc ranges,
            // SVID at B31..16 down to Command at B4..0.
            m_VDM_Header_FieldDesc.Add("Standard or Vendor ID (SVID)");
            m_VDM_Header_FieldDesc.Add("VDM Type");
            m_VDM_Header_FieldDesc.Add("Structured VDM Version");
            m_VDM_Header_FieldDesc.Add("Reserved");
            m_VDM_Header_FieldDesc.Add("Object Position");
            m_VDM_Header_FieldDesc.Add("Command Type");
            m_VDM_Header_FieldDesc.Add("Reserved");
            m_VDM_Header_FieldDesc.Add("Command");


            m_VDM_IDHEADER_BitDesc.Add("B31");
            m_VDM_IDHEADER_BitDesc.Add("B30");
            m_VDM_IDHEADER_BitDesc.Add("B29..27");
            m_VDM_IDHEADER_BitDesc.Add("B26");
            m_VDM_IDHEADER_BitDesc.Add("B25..15");
            m_VDM_IDHEADER_BitDesc.Add("B15..0");

            m_VDM_HEADER_BitDesc.Add("B31..16");
            m_VDM_HEADER_BitDesc.Add("B15");
            m_VDM_HEADER_BitDesc.Add("B14..13");
            m_VDM_HEADER_BitDesc.Add("B12..11");
            m_VDM_HEADER_BitDesc.Add("B10..8");
            m_VDM_HEADER_BitDesc.Add("B7..6");
            m_VDM_HEADER_BitDesc.Add("B5");
            m_VDM_HEADER_BitDesc.Add("B4..0");

            // Unstructured VDM has three fields, paired with m_VDM_UNSTRUCT_BitDesc further down.
            m_VDM_UNSTRUCT_FieldDesc.Add("Standard or Vendor ID (SVID)");
            m_VDM_UNSTRUCT_FieldDesc.Add("VDM Type");
            m_VDM_UNSTRUCT_FieldDesc.Add("Vendor Usage");

            // Two cert stat names paired with B31..20 and B19..0.
            m_VDM_CERTSTAT_FieldDesc.Add("Reserved");
            m_VDM_CERTSTAT_FieldDesc.Add("Test ID");

            m_VDM_CERTSTAT_BitDesc.Add("B31..20");
            m_VDM_CERTSTAT_BitDesc.Add("B19..0");

            // Fifteen cable VDO ranges, matched one for one by the fifteen names in
            // m_VDM_CABLEVDO_FieldDesc.
            m_VDM_CABLEVDO_BitDesc.Add("B31..28");
            m_VDM_CABLEVDO_BitDesc.Add("B27..24");
            m_VDM_CABLEVDO_BitDesc.Add("B23..20");
            m_VDM_CABLEVDO_BitDesc.Add("B19..18");
            m_VDM_CABLEVDO_BitDesc.Add("B17");
            m_VDM_CABLEVDO_BitDesc.Add("B16..13");
            m_VDM_CABLEVDO_BitDesc.Add("B12..11");
            m_VDM_CABLEVDO_BitDesc.Add("B10");
            m_VDM_CABLEVDO_BitDesc.Add("B9");
            m_VDM_CABLEVDO_BitDesc.Add("B8");
            m_VDM_CABLEVDO_BitDesc.Add("B7");
            m_VDM_CABLEVDO_BitDesc.Add("B6..5");
            m_VDM_CABLEVDO_BitDesc.Add("B4");
            m_VDM_CABLEVDO_BitDesc.Add("B3");
            m_VDM_CABLEVDO_BitDesc.Add("B2..0");

            m_VDM_CABLEVDO_FieldDesc.Add("Cable HW Version");
            m_VDM_CABLEVDO_FieldDesc.Add("Cable Firmware Version");
            m_VDM_CABLEVDO_FieldDesc.Add("Reserved");
            m_VDM_CABLEVDO_FieldDesc.Add("Cable Type");
            m_VDM_CABLEVDO_FieldDesc.Add("Type C");
            m_VDM_CABLEVDO_FieldDesc.Add("Cable Latency");
            m_VDM_CABLEVDO_FieldDesc.Add("Cable Termination Type");
            m_VDM_CABLEVDO_FieldDesc.Add("SSTX1 Directionality Support");
            m_VDM_CABLEVDO_FieldDesc.Add("SSTX2 Directionality Support");
            m_VDM_CABLEVDO_FieldDesc.Add("SSRX1 Directionality Support");
            m_VDM_CABLEVDO_FieldDesc.Add("SSRX2 Directionality Support");
            m_VDM_CABLEVDO_FieldDesc.Add("VBUS Current Handling Capability");
            m_VDM_CABLEVDO_FieldDesc.Add("VBUS through cable");
            m_VDM_CABLEVDO_FieldDesc.Add("SOP controller present?");
            m_VDM_CABLEVDO_FieldDesc.Add("USB Superspeed Signaling Support");

            // Eleven AMA VDO ranges matched by the eleven m_VDM_AMAVDO_FieldDesc names.
            m_VDM_AMAVDO_BitDesc.Add("B31..28");
            m_VDM_AMAVDO_BitDesc.Add("B27..24");
            m_VDM_AMAVDO_BitDesc.Add("B23..12");
            m_VDM_AMAVDO_BitDesc.Add("B11");
            m_VDM_AMAVDO_BitDesc.Add("B10");
            m_VDM_AMAVDO_BitDesc.Add("B9");
            m_VDM_AMAVDO_BitDesc.Add("B8");
            m_VDM_AMAVDO_BitDesc.Add("B7..5");
            m_VDM_AMAVDO_BitDesc.Add("B4");
            m_VDM_AMAVDO_BitDesc.Add("B3");
            m_VDM_AMAVDO_BitDesc.Add("B2..0");

            m_VDM_AMAVDO_FieldDesc.Add("Cable HW Version");
            m_VDM_AMAVDO_FieldDesc.Add("Cable Firmware Version");
            m_VDM_AMAVDO_FieldDesc.Add("Reserved");
            m_VDM_AMAVDO_FieldDesc.Add("SSTX1 Directionality Support");
            m_VDM_AMAVDO_FieldDesc.Add("SSTX2 Directionality Support");
            m_VDM_AMAVDO_FieldDesc.Add("SSRX1 Directionality Support");
            m_VDM_AMAVDO_FieldDesc.Add("SSRX2 Directionality Support");
            m_VDM_AMAVDO_FieldDesc.Add("VCONN power");
            m_VDM_AMAVDO_FieldDesc.Add("VCONN required");
            m_VDM_AMAVDO_FieldDesc.Add("VBUS required");
            m_VDM_AMAVDO_FieldDesc.Add("USB Superspeed Signaling Support");


            m_VDM_UNSTRUCT_BitDesc.Add("B31..16");
            m_VDM_UNSTRUCT_BitDesc.Add("B15");
            m_VDM_UNSTRUCT_BitDesc.Add("B14..0");

            // Indices 0 to 3 match the four cases in GetVDMCmdTypeName.
            m_VDM_CmdTypeList.Add("Initiator");
            m_VDM_CmdTypeList.Add("Responder ACK");
            m_VDM_CmdTypeList.Add("Responder NAK");
            m_VDM_CmdTypeList.Add("Responder Busy");

            // Seven product type names. The shown lookup methods do not read this list, so nothing
            // here ties its order to an enum.
            m_VDM_PrdTypeList.Add("Undefined");
            m_VDM_PrdTypeList.Add("Hub");
            m_VDM_PrdTypeList.Add("Peripheral");
            m_VDM_PrdTypeList.Add("Passive Cable");
            m_VDM_PrdTypeList.Add("Active Cable");
            m_VDM_PrdTypeList.Add("Alternate Mode Adapter (AMA)");
            m_VDM_PrdTypeList.Add("Reserved");

            // Five entries; GetVDMCableTypeName maps Type-A through Error to 0 through 4.
            m_VDM_CableTypeList.Add("Type-A");
            m_VDM_CableTypeList.Add("Type-B");
            m_VDM_CableTypeList.Add("Type-C");
            m_VDM_CableTypeList.Add("Reserved");
            m_VDM_CableTypeList.Add("Error");

            // Index 0 "Reserved" through 7 "Vendor Specific", matched by the eight VDM_CMD cases
            // in GetVDMCmdName.
            m_VDM_CmdList.Add("Reserved");
            m_VDM_CmdList.Add("Discover Identity");
            m_VDM_CmdList.Add("Discover SVIDs");
            m_VDM_CmdList.Add("Discover Modes");
            m_VDM_CmdList.Add("Enter Mode");
            m_VDM_CmdList.Add("Exit Mode");
            m_VDM_CmdList.Add("Attention");
            m_VDM_CmdList.Add("Vendor Specific");

            // Twelve latency names, matched by the twelve VDM_CABLE_LATENCY cases in
            // GetVDMCableLatencyName, RESERVED at 0 through CABLE_DELAY_ERROR at 11.
            m_VDM_CableLatencyList.Add("Reserved");
            m_VDM_CableLatencyList.Add("<10ns (~1m)");
            m_VDM_CableLatencyList.Add("10ns to 20ns (~2m)");
            m_VDM_CableLatencyList.Add("20ns to 30ns (~3m)");
            m_VDM_CableLatencyList.Add("30ns to 40ns (~4m)");
            m_VDM_CableLatencyList.Add("40ns to 50ns (~5m)");
            m_VDM_CableLatencyList.Add("50ns to 60ns (~6m)");
            m_VDM_CableLatencyList.Add("60ns to 70ns (~7m)");
            m_VDM_CableLatencyList.Add("~100m");
            m_VDM_CableLatencyList.Add("~200m");
            m_VDM_CableLatencyList.Add("~300m");
            m_VDM_CableLatencyList.Add("Error");

            // Five termination names for indices 0 to 4 in GetVDMTermTypeName.
            m_VDM_CableTermList.Add("Both ends Passive, VCONN not required");
            m_VDM_CableTermList.Add("Both ends Passive, VCONN required");
            m_VDM_CableTermList.Add("One end Active, one end passive, VCONN required");
            m_VDM_CableTermList.Add("Both ends Active, VCONN required");
            m_VDM_CableTermList.Add("Error");


            // Five current capability names for indices 0 to 4 in GetVDMCableCurCapName.
            m_VDM_CableCurCapList.Add("1.5A");
            m_VDM_CableCurCapList.Add("3A");
            m_VDM_CableCurCapList.Add("5A");
            m_VDM_CableCurCapList.Add("Reserved");
            m_VDM_CableCurCapList.Add("Error");

            // Nine VCONN power names for indices 0 to 8 in GetVDMVConnPowerName.
            m_VDM_VConnPwrList.Add("1W");
            m_VDM_VConnPwrList.Add("1.5W");
            m_VDM_VConnPwrList.Add("2W");
            m_VDM_VConnPwrList.Add("3W");
            m_VDM_VConnPwrList.Add("4W");
            m_VDM_VConnPwrList.Add("5w");
            m_VDM_VConnPwrList.Add("6W");
            m_VDM_VConnPwrList.Add("Reserved");
            m_VDM_VConnPwrList.Add("Error");

            // Five superspeed support names for indices 0 to 4 in GetVDMUSBSSSuportName.
            m_VDM_USBSSList.Add("USB 2.0 only");
            m_VDM_USBSSList.Add("[USB3.1] Gen1");
            m_VDM_USBSSList.Add("[USB3.1] Gen1 and Gen2");
            m_VDM_USBSSList.Add("Reserved");
            m_VDM_USBSSList.Add("Error");

            // Two product VDO names paired with B31..16 and B15..0.
            m_VDM_ProductVDO_FieldDesc.Add("USB Product ID");
            m_VDM_ProductVDO_FieldDesc.Add("bcdDevice");

            m_VDM_ProductVDO_BitDesc.Add("B31..16");
            m_VDM_ProductVDO_BitDesc.Add("B15..0");
        }

        /// <summary>
        /// Replaces one fixed-source PDO field name in place. Indices outside 0 to Count-1, which
        /// is 0 to 9 after init, are ignored without error.
        /// </summary>
        public void UpdatePDOFieldDesc(int index, String value)
        {
            if (index >= 0 && index < m_PDOFieldDesc_Source.Count)
                m_PDOFieldDesc_Source[index] = value;
        }

        /// <summary>
        /// Appends four peak-current descriptions; index 0 is the no-overload case and 1 to 3 each
        /// list three overload profiles.
        /// </summary>
        public void InitPeakCurDesc()
        {
            m_PkCurDesc.Add("Peak current equals IOC");
            m_PkCurDesc.Add("Overload Capabilities:" + Environment.NewLine
                           + "1. Peak current equals 150% IOC for 1ms @ 5% duty cycle (low current equals 97% IOC for 19ms)" + Environment.NewLine
                           + "2. Peak current equals 125% IOC for 2ms @ 10% duty cycle (low current equals 97% IOC for 18ms)" + Environment.NewLine
                           + "3. Peak current equals 110% IOC for 10ms @ 50% duty cycle (low current equals 90% IOC for 10ms)");
            m_PkCurDesc.Add("Overload Capabilities:" + Environment.NewLine
                            + "1. Peak current equals 200% IOC for 1ms @ 5% duty cycle (low current equals 95% IOC for 19ms)" + Environment.NewLine
                            + "2. Peak current equals 150% IOC for 2ms @ 10% duty cycle (low current equals 94% IOC for 18ms)" + Environment.NewLine
                            + "3. Peak current equals 125% IOC for 10ms @ 50% duty cycle (low current equals 75% IOC for 10ms))");
            m_PkCurDesc.Add("Overload Capabilities:" + Environment.NewLine
                            + "1. Peak current equals 200% IOC for 1ms @ 5% duty cycle (low current equals 95% IOC for 19ms)" + Environment.NewLine
                            + "2. Peak current equals 175% IOC for 2ms @ 10% duty cycle (low current equals 92% IOC for 18ms)" + Environment.NewLine
                            + "3. Peak current equals 150% IOC for 10ms @ 50% duty cycle (low current equals 50% IOC for 10ms)");

        }

        /// <summary>
        /// Returns the description at pkCurrIndex, or an empty string when the index is outside 0
        /// to 3 or the lookup throws. For example, 2 gives the second overload text and 4 gives "".
        /// </summary>
        public String GetPeakCurrName(int pkCurrIndex)
        {

            String PeakCurStr = "";
            try
            {
                if (pkCurrIndex >= 0 && pkCurrIndex < m_PkCurDesc.Count)
                {
                    return (String)m_PkCurDesc[pkCurrIndex];
                }
            }
            catch { }
            return PeakCurStr;
        }

        /// <summary>
        /// A header with no data objects is named from the control list, and one with data objects
        /// from the data list. BIST, Cable Reset and Hard Reset then override either result
        /// whatever the count. If the count is neither zero nor positive and none of the overrides
        /// apply, the result stays "Error".
        /// </summary>
        public String GetMessageName(SelvaDex.MsgType msgType)
        {
            String MsgName = "Error";
            if (m_PacketHeaderField.DataObjCount == 0)
            {
                MsgName = GetCtrlMessageName(msgType);
            }
            else if (m_PacketHeaderField.DataObjCount > 0)
            {
                MsgName = GetDataMessageName(msgType);
            }
            if (msgType == MsgType.PD_MSGTYPE_BIST)
            {
                MsgName = MsgType.PD_MSGTYPE_BIST.DeclaredName();
            }
            else if (msgType == MsgType.PD_MSGTYPE_CABLERESET)
            {
                MsgName = "Cable Reset";
            }
            else if (msgType == MsgType.PD_MSGTYPE_HARDRESET)
            {
                MsgName = "Hard Reset";
            }
            return MsgName;
        }

        /// <summary>
        /// Converts the enum to its integer and subtracts one. Integer 1 gives index 0, "Good CRC",
        /// and integer 14 gives index 13, "Error". Values below 1 or above 14 fall outside the list
        /// and return "Error".
        /// </summary>
        public String GetCtrlMessageName(SelvaDex.MsgType msgType)
        {
            String CtrlMsgName = "Error";
            int index = (int)msgType - 1;
            int count = m_CtrlMessageNameList.Count;
            if (index >= 0)
            {
                if (index < m_CtrlMessageNameList.Count)
                {
                    CtrlMsgName = (String)m_CtrlMessageNameList[index];
                }
            }
            return CtrlMsgName;
        }

        /// <summary>
        /// Only five data message types have names; any other value returns "Error". The list must
        /// hold at least six entries or the fixed indices throw.
        /// </summary>
        public String GetDataMessageName(SelvaDex.MsgType msgType)
        {
            String DataMsgName = "Error";
            int DataCount = m_DataMessageNameList.Count;
            switch (msgType)
            {
                case MsgType.PD_MSGTYPE_SOURCECAPABILITIES:
                    return (String)m_DataMessageNameList[1];
                case MsgType.PD_MSGTYPE_REQUEST:
                    return (String)m_DataMessageNameList[2];
                case MsgType.PD_MSGTYPE_BIST:
                    return (String)m_DataMessageNameList[3];
                case MsgType.PD_MSGTYPE_SINKCAPABILITIES:
                    return (String)m_DataMessageNameList[4];
                case MsgType.PD_MSGTYPE_VENDORDEFINED:
                    return (String)m_DataMessageNameList[5];

            }
            return DataMsgName;
        }

        /// <summary>
        /// Maps each payload object type to its slot in m_PDONameList, 0 to 10. Unlisted values
        /// return an empty string rather than "Reserved".
        /// </summary>
        public String GetPDOName(Payload_Obj_Type pdotype)
        {
            String PDOName = "";
            switch (pdotype)
            {

                case Payload_Obj_Type.FIXED_SUPPLY_PDO_SOURCE:
                    return (String)m_PDONameList[0];
                case Payload_Obj_Type.BATTERY_SUPPLY_PDO_SOURCE:
                    return (String)m_PDONameList[1];
                case Payload_Obj_Type.VARIABLE_SUPPLY_PDO_SOURCE:
                    return (String)m_PDONameList[2];
                case Payload_Obj_Type.REQUEST_DATA_OBJECT:
                    return (String)m_PDONameList[3];
                case Payload_Obj_Type.BIST_DATA_OBJECT:
                    return (String)m_PDONameList[4];
                case Payload_Obj_Type.VDM_HEADER_DATA_OBJECT:
                    return (String)m_PDONameList[5];
                case Payload_Obj_Type.VDM_ID_HEADER_DATA_OBJECT:
                    return (String)m_PDONameList[6];
                case Payload_Obj_Type.VDM_CERT_STAT_DATA_OBJECT:
                    return (String)m_PDONameList[7];
                case Payload_Obj_Type.VDM_PRODUCT_DATA_OBJECT:
                    return (String)m_PDONameList[8];
                case Payload_Obj_Type.VDM_UNSTRUCT_DATA_OBJECT:
                    return (String)m_PDONameList[9];
                case Payload_Obj_Type.RESERVED:
                    return (String)m_PDONameList[10];
                default:
                    return PDOName;
            }

        }

        /// <summary>
        /// Maps the eight BIST types to m_BDOTypeList indices 0 to 7; other values give an empty
        /// string.
        /// </summary>
        public String GetBDOTypeName(BIST_Obj_Type bisttype)
        {
            String BDOName = "";
            switch (bisttype)
            {
                case BIST_Obj_Type.BIST_RECV_MODE:
                    return (String)m_BDOTypeList[0];
                case BIST_Obj_Type.BIST_XMIT_MODE:
                    return (String)m_BDOTypeList[1];
                case BIST_Obj_Type.RETURN_BIST_COUNTERS:
                    return (String)m_BDOTypeList[2];
                case BIST_Obj_Type.BIST_CARRIER_MODE_0:
                    return (String)m_BDOTypeList[3];
                case BIST_Obj_Type.BIST_CARRIER_MODE_1:
                    return (String)m_BDOTypeList[4];
                case BIST_Obj_Type.BIST_CARRIER_MODE_2:
                    return (String)m_BDOTypeList[5];
                case BIST_Obj_Type.BIST_CARRIER_MODE_3:
                    return (String)m_BDOTypeList[6];
                case BIST_Obj_Type.BIST_EYE_PATTERN:
                    return (String)m_BDOTypeList[7];
                default:
                    return BDOName;
            }
        }

        public void GeneratePacket()
        {

        }

        /// <summary>
        /// Always starts with "0x" and ends with a space. For example, m_nEOP of 45 gives "0x2D ".
        /// </summary>
        public String GetEOPHexString()
        {
            String eopStr = "0x";
            eopStr += m_nEOP.ToString("X") + " ";
            return eopStr;
        }

        /// <summary>
        /// Prints the high byte first, each padded to two hex digits with a leading space. For
        /// example, bytes [0]=0xA1 and [1]=0x05 give " 0x05 0xA1". Fewer than two bytes gives an
        /// empty string.
        /// </summary>
        public String GetHeaderHexString()
        {
            String hdrStr = " ";
            try
            {
                if (m_PacketHeaderByte.Count < 2)
                {
                    hdrStr = "";
                    return hdrStr;
                }


                hdrStr += "0x" + string.Format("{0:X}", m_PacketHeaderByte[1]).PadLeft(2, '0');
                hdrStr += " 0x" + string.Format("{0:X}", m_PacketHeaderByte[0]).PadLeft(2, '0');
            }
            catch { }


            return hdrStr;
        }

        /// <summary>
        /// Lists the data objects from last to first, each as unpadded hex with its own "0x" and a
        /// trailing space. For example, [0x2C91, 0x1] gives "0x1 0x2C91 ". An empty list gives "".
        /// </summary>
        public String GetPDOHexString()
        {
            String pdoStr = "";
            try
            {
                if (m_PDObjList.Count == 0)
                {
                    pdoStr = "";

                }
                else
                {
                    for (int i = (m_PDObjList.Count - 1); i >= 0; i--)
                    {

                        pdoStr += "0x" + m_PDObjList[i].ToString("X") + " ";
                    }
                }
            }
            catch (Exception)
            {

            }
            return pdoStr;
        }

        /// <summary>
        /// Only the first byte gets the "0x" prefix; the rest are bare, unpadded hex, printed from
        /// the last byte to the first. For example, [0x0A, 0x3B, 0x07, 0xF2] gives "0xF2 7 3B A ".
        /// An empty list returns just "0x".
        /// </summary>
        public String GetCRCHexString()
        {
            String crcStr = "0x";
            for (int i = (m_PacketCRCByte.Count - 1); i >= 0; i--)
            {
                crcStr += m_PacketCRCByte[i].ToString("X") + " ";
            }
            return crcStr;
        }



        /// <summary>
        /// Reads the header of the packet passed in, not this instance's. For SOP it gives "DFP"
        /// when the port type is the full-function DFP value. Otherwise it gives "UFP", except that
        /// a BIST message keeps "-". For other SOP types it gives "Cable Plug" for a cable VCONN
        /// source and "DFP /UFP" otherwise.
        /// </summary>
        public String GetPortTypeStr(USB_PDPackets p_objkCurPkt)
        {
            String str = "-";
            if (p_objkCurPkt.m_PacketHeaderField.SOPType == SOP_TYPE.TYPE_SOP)
            {
                if (p_objkCurPkt.m_PacketHeaderField.PortType == PD_PORT_Type.USB_3_1_FULL_FUNCT_DFP)
                    str = "DFP";
                else if (p_objkCurPkt.m_PacketHeaderField.MsgType != MsgType.PD_MSGTYPE_BIST)
                    str = "UFP";
            }
            else
            {
                if (p_objkCurPkt.m_PacketHeaderField.PortPowerRole == Port_Power_Role.CABLE_VCONN_SOURCE)
                {
                    str = "Cable Plug";
                }
                else
                {
                    str = "DFP /UFP";
                }
            }

            return str;
        }

        /// <summary>
        /// Also reads the passed packet. For SOP it gives "Sink" or "Source", and any other power
        /// role gives an empty string. For other SOP types it gives "Cable Plug" or "DFP/UFP",
        /// written here without the space that GetPortTypeStr uses.
        /// </summary>
        public String GetPortPowerRoleStr(USB_PDPackets p_objkCurPkt)
        {
            String str = "";
            if (p_objkCurPkt.m_PacketHeaderField.SOPType == SOP_TYPE.TYPE_SOP)
            {
                if (p_objkCurPkt.m_PacketHeaderField.PortPowerRole == Port_Power_Role.SINK)
                {
                    str = "Sink";
                }
                else if (p_objkCurPkt.m_PacketHeaderField.PortPowerRole == Port_Power_Role.SOURCE)
                {
                    str = "Source";
                }
            }
            else
            {
                if (p_objkCurPkt.m_PacketHeaderField.PortPowerRole == Port_Power_Role.CABLE_VCONN_SOURCE)
                {
                    str = "Cable Plug";
                }
                else
                {
                    str = "DFP/UFP";
                }
            }

            return str;
        }

        /// <summary>
        /// Maps the four command types to m_VDM_CmdTypeList indices 0 to 3; other values give an
        /// empty string.
        /// </summary>
        public String GetVDMCmdTypeName(VDM_CMD_Type vdocmdtype)
        {
            String VDMCmdTypeName = "";

            switch (vdocmdtype)
            {
                case VDM_CMD_Type.INITIATOR:
                    return (String)m_VDM_CmdTypeList[0];
                case VDM_CMD_Type.RESPONDER_ACK:
                    return (String)m_VDM_CmdTypeList[1];
                case VDM_CMD_Type.RESPONDER_NAK:
                    return (String)m_VDM_CmdTypeList[2];
                case VDM_CMD_Type.RESPONDER_BUSY:
                    return (String)m_VDM_CmdTypeList[3];
                default:
                    return VDMCmdTypeName;
            }
        }

        /// <summary>
        /// Maps the five cable types to indices 0 to 4 of m_VDM_CableTypeList; other values give an
        /// empty string.
        /// </summary>
        public String GetVDMCableTypeName(VDM_CABLE_Type vdocabletype)
        {
            String VDMCableTypeName = "";


            switch (vdocabletype)
            {
                case VDM_CABLE_Type.PD_VDM_CABLE_TYPE_A:
                    return (String)m_VDM_CableTypeList[0];
                case VDM_CABLE_Type.PD_VDM_CABLE_TYPE_B:
                    return (String)m_VDM_CableTypeList[1];
                case VDM_CABLE_Type.PD_VDM_CABLE_TYPE_C:
                    return (String)m_VDM_CableTypeList[2];
                case VDM_CABLE_Type.PD_VDM_CABLE_TYPE_RESERVED:
                    return (String)m_VDM_CableTypeList[3];
                case VDM_CABLE_Type.PD_VDM_CABLE_TYPE_ERROR:
                    return (String)m_VDM_CableTypeList[4];
                default:
                    return VDMCableTypeName;
            }
        }


        /// <summary>
        /// Maps the eight VDM commands to indices 0 to 7 of m_VDM_CmdList; other values give an
        /// empty string.
        /// </summary>
        public String GetVDMCmdName(VDM_CMD vdocmd)
        {
            String VDMCmdName = "";
            switch (vdocmd)
            {
                case VDM_CMD.RESERVED:
                    return (String)m_VDM_CmdList[0];
                case VDM_CMD.DISCOVER_IDENTITY:
                    return (String)m_VDM_CmdList[1];
                case VDM_CMD.DISCOVER_SVID:
                    return (String)m_VDM_CmdList[2];
                case VDM_CMD.DISCOVER_MODE:
                    return (String)m_VDM_CmdList[3];
                case VDM_CMD.ENTER_MODE:
                    return (String)m_VDM_CmdList[4];
                case VDM_CMD.EXIT_MODE:
                    return (String)m_VDM_CmdList[5];
                case VDM_CMD.ATTEN:
                    return (String)m_VDM_CmdList[6];
                case VDM_CMD.VENDOR_SPECIFIC1:
                    return (String)m_VDM_CmdList[7];
                default:
                    return VDMCmdName;
            }
        }

        /// <summary>
        /// Maps the twelve latency values to indices 0 to 11 of m_VDM_CableLatencyList; other
        /// values give an empty string.
        /// </summary>
        public String GetVDMCableLatencyName(VDM_CABLE_LATENCY cablelatency)
        {
            String VDMCableLatencyName = "";
            switch (cablelatency)
            {
                case VDM_CABLE_LATENCY.RESERVED:
                    return (String)m_VDM_CableLatencyList[0];
                case VDM_CABLE_LATENCY.NS_10_EQ_1_M:
                    return (String)m_VDM_CableLatencyList[1];
                case VDM_CABLE_LATENCY.NS_10_20_EQ_2_M:
                    return (String)m_VDM_CableLatencyList[2];
                case VDM_CABLE_LATENCY.NS_20_30_EQ_3_M:
                    return (String)m_VDM_CableLatencyList[3];
                case VDM_CABLE_LATENCY.NS_30_40_EQ_4_M:
                    return (String)m_VDM_CableLatencyList[4];
                case VDM_CABLE_LATENCY.NS_40_50_EQ_5_M:
                    return (String)m_VDM_CableLatencyList[5];
                case VDM_CABLE_LATENCY.NS_50_60_EQ_6_M:
                    return (String)m_VDM_CableLatencyList[6];
                case VDM_CABLE_LATENCY.NS_60_70_EQ_7_M:
                    return (String)m_VDM_CableLatencyList[7];
                case VDM_CABLE_LATENCY.GR_70_EQ_100_M:
                    return (String)m_VDM_CableLatencyList[8];
                case VDM_CABLE_LATENCY.GR_70_EQ_200_M:
                    return (String)m_VDM_CableLatencyList[9];
                case VDM_CABLE_LATENCY.GR_70_EQ_300_M:
                    return (String)m_VDM_CableLatencyList[10];
                case VDM_CABLE_LATENCY.CABLE_DELAY_ERROR:
                    return (String)m_VDM_CableLatencyList[11];

                default:
                    return VDMCableLatencyName;
            }
        }

        /// <summary>
        /// Maps the five termination values to indices 0 to 4 of m_VDM_CableTermList; other values
        /// give an empty string.
        /// </summary>
        public String GetVDMTermTypeName(VDM_CABLE_TERMINATION cableTerm)
        {
            String VDMTermTypeName = "";
            switch (cableTerm)
            {
                case VDM_CABLE_TERMINATION.BOTH_PASSIVE_VCONN_NOT_REQ:
                    return (String)m_VDM_CableTermList[0];
                case VDM_CABLE_TERMINATION.BOTH_PASSIVE_VCONN_REQ:
                    return (String)m_VDM_CableTermList[1];
                case VDM_CABLE_TERMINATION.ONE_END_ACITVE_ONE_END_PASSIVE_VCONN_REQ:
                    return (String)m_VDM_CableTermList[2];
                case VDM_CABLE_TERMINATION.BOTH_EDNS_ACTIVE_VCONN_REQ:
                    return (String)m_VDM_CableTermList[3];
                case VDM_CABLE_TERMINATION.ERROR:
                    return (String)m_VDM_CableTermList[4];
                default:
                    return VDMTermTypeName;
            }
        }


        /// <summary>
        /// Maps the five superspeed support values to indices 0 to 4 of m_VDM_USBSSList; other
        /// values give an empty string.
        /// </summary>
        public String GetVDMUSBSSSuportName(VDM_USB_SS_SUPPORT cablessp)
        {
            String VDMSSSUpportName = "";

            switch (cablessp)
            {
                case VDM_USB_SS_SUPPORT.USB2t0_ONLY:
                    return (String)m_VDM_USBSSList[0];
                case VDM_USB_SS_SUPPORT.USB3t1_GEN1:
                    return (String)m_VDM_USBSSList[1];
                case VDM_USB_SS_SUPPORT.USB3t1_GEN1_AND_GEN2:
                    return (String)m_VDM_USBSSList[2];
                case VDM_USB_SS_SUPPORT.RESERVED:
                    return (String)m_VDM_USBSSList[3];
                case VDM_USB_SS_SUPPORT.ERROR:
                    return (String)m_VDM_USBSSList[4];
                default:
                    return VDMSSSUpportName;
            }
        }

        /// <summary>
        /// Maps the five current capability values to indices 0 to 4. CAP_1_5A_3A returns the
        /// "1.5A" entry, and other values give an empty string.
        /// </summary>
        public String GetVDMCableCurCapName(VDM_CABLE_CURR_CAP cablecurcap)
        {
            String VDMCableCurCapName = "";
            switch (cablecurcap)
            {
                case VDM_CABLE_CURR_CAP.CAP_1_5A_3A:
                    return (String)m_VDM_CableCurCapList[0];
                case VDM_CABLE_CURR_CAP.CAP_3A:
                    return (String)m_VDM_CableCurCapList[1];
                case VDM_CABLE_CURR_CAP.CAP_5A:
                    return (String)m_VDM_CableCurCapList[2];
                case VDM_CABLE_CURR_CAP.RESERVED:
                    return (String)m_VDM_CableCurCapList[3];
                case VDM_CABLE_CURR_CAP.ERROR:
                    return (String)m_VDM_CableCurCapList[4];
                default:
                    return VDMCableCurCapName;
            }
        }

        /// <summary>
        /// Maps the nine VCONN power values to indices 0 to 8 of m_VDM_VConnPwrList; other values
        /// give an empty string.
        /// </summary>
        public String GetVDMVConnPowerName(VMD_VCONN_POWER vconnpower)
        {
            String VDMVConnPowerName = "";
            switch (vconnpower)
            {
                case VMD_VCONN_POWER._1W:
                    return (String)m_VDM_VConnPwrList[0];
                case VMD_VCONN_POWER._1_5W:
                    return (String)m_VDM_VConnPwrList[1];
                case VMD_VCONN_POWER._2W:
                    return (String)m_VDM_VConnPwrList[2];
                case VMD_VCONN_POWER._3W:
                    return (String)m_VDM_VConnPwrList[3];
                case VMD_VCONN_POWER._4W:
                    return (String)m_VDM_VConnPwrList[4];
                case VMD_VCONN_POWER._5W:
                    return (String)m_VDM_VConnPwrList[5];
                case VMD_VCONN_POWER._6W:
                    return (String)m_VDM_VConnPwrList[6];
                case VMD_VCONN_POWER.RESERVED:
                    return (String)m_VDM_VConnPwrList[7];
                case VMD_VCONN_POWER.ERROR:
                    return (String)m_VDM_VConnPwrList[8];
                default:
                    return VDMVConnPowerName;
            }
        }


    }
}
