/*
 * Decodes one captured AUX packet from raw bit words into a header nibble, a 20-bit address, a
 * length byte and payload bytes. It then classifies the packet's direction, command type and
 * subtype, and builds labelled header fields for display. Callers fill m_CompletePacketBits and
 * m_DataBitCount first, and m_PacketDirection too whenever a previous packet is passed, then call
 * ExtractPacketBits. That method runs GeneratePacket, GetHeaderFields, GetHeaderFieldDetails and
 * the register lookup in that order, because each step reads state the earlier one set. Every
 * method logs its own exceptions and returns, so later steps still run on whatever partial state
 * is left.
 */
using System;
using System.Collections.Generic;
using SelvaDex;
using AppFrameWork;

namespace DPAUXModule
{
    // Main class for holding every packet of DPAUX
    public class DPAuxPackets
    {
        /// <summary>
        /// Each element carries up to 32 captured bits; in a packet of 32 or more bits, word 0
        /// holds header, address and length, and later words hold payload.
        /// </summary>
        public List<UInt32> m_CompletePacketBits;       // This List holds every bits comes with each packet.
        public List<Double> m_BitIndex;                 // This List holds start and end index for the Packet.
        public List<Double> m_ErrorIndex;               // This List holds time stamp for every error.
        public UInt32 m_SyncBits;                       // this variable holds hex/binary format value of sync pattern.
        public UInt32 m_SyncBitsCount;                  // this variables holds number of sync bits.
        /// <summary>
        /// Chooses the decode path in ExtractPacketBits (at least 32 bits versus shorter) and
        /// limits how many payload bytes are read from words after the first.
        /// </summary>
        public Int32 m_DataBitCount;                    // this variable holds number of data bits.

        public List<PacketField> m_PacketHeaderFields;  // This list holds all the fields of header of packet.
        /// <summary>
        /// Holds at most four meaningful bits once decoded; GeneratePacket, GetSubType and
        /// GetHeaderFields all read their bit fields from it.
        /// </summary>
        public UInt32 m_PacketHeaderBits;               // This variables hold header fileds of the packet.

        /// <summary>
        /// Starts as UInt32.MaxValue and keeps that value when the short reply path decodes no
        /// address; the lookup then receives it cast to int.
        /// </summary>
        public UInt32 m_PacketAddress;                  // This variables hold address of the packet.
        public Byte m_PacketDataLength;                 // This variable holds DP aux payload length of the packet. 
        /// <summary>
        /// In a packet of 32 or more bits, the first entry is the length byte itself, followed by
        /// the payload bytes.
        /// </summary>
        public List<Byte> m_PacketDataList;             // This list holds every byte of payload of the packet.
        public DPConfigRegisterMapping m_DPConfigRegName; // This variables holds DPCD field of the packet.

        public List<BitsDiscription> m_HeaderBitsDiscription;  //This list holds description of the header bits.
        public List<BitsDiscription> m_PayloadBitsDiscription; //This list holds description of the payload bits.

        public MsgType m_PacketCommandType;             // This variable holds command type of the packet whether its a request or reply
        /// <summary>
        /// Must be set by the caller before ExtractPacketBits whenever a previous packet is passed,
        /// since both decode paths and GeneratePacket branch on it; without a previous packet,
        /// GeneratePacket overwrites it.
        /// </summary>
        public CommandDirection m_PacketDirection;      // This varible holds packet direction whether its from master to slave or otherway round.
        public MsgTypeSec m_PacketSubType;              // This variable holds sub type of the packet whether its read/write/native/i2c .

        private bool RequestPacketTimeOut = false;

        // Main Constructor
        public DPAuxPackets()
        {
            // Lists start empty and extraction only appends, so calling ExtractPacketBits twice on
            // one object would add every field and payload byte a second time.
            m_PacketHeaderFields = new List<PacketField>();
            m_CompletePacketBits = new List<uint>();
            m_BitIndex = new List<double>();
            m_ErrorIndex = new List<double>();
            m_PacketDataList = new List<byte>();
            m_PacketDataLength = 0;
            // Marks "no address decoded" until extraction writes a real 20-bit address.
            m_PacketAddress = UInt32.MaxValue;
            m_SyncBits = 0;
            m_SyncBitsCount = 0;
            m_DataBitCount = 0;
            m_DPConfigRegName = DPConfigRegisterMapping.NONE;
            m_HeaderBitsDiscription = new List<BitsDiscription>();
            m_PayloadBitsDiscription = new List<BitsDiscription>();
        }

        // This function will extract the Packet bits into different fielfs
        // like Header, Address, Length and Payload.
        public void ExtractPacketBits(DPAuxPackets prevPacket)
        {
            CommandDirection PreviousPacketType = CommandDirection.REPLY;
            try
            {
                //Extraction of the Header and Payload data of the packet.
                if (m_DataBitCount >= 32)
                {
                    // Word 0 is laid out as header(4) | address(20) | length(8); for example
                    // 0x90000A05 gives header 0x9, address 0x0000A and length 0x05.
                    m_PacketHeaderBits = m_CompletePacketBits[0] >> 28;
                    UInt32 RequestnbytReplyi = m_PacketHeaderBits & 0x3;
                    UInt32 RequestCmd = m_PacketHeaderBits >> 2;
                    m_PacketAddress = (m_CompletePacketBits[0] >> 8) & 0x000FFFFF;
                    m_PacketDataLength = (byte)(m_CompletePacketBits[0] & 0xFF);

                    m_PacketDataList.Add((byte)(m_CompletePacketBits[0] & 0xFF));

                    if (m_CompletePacketBits.Count > 1)
                    {
                        // Each later word i gives up to four bytes, most significant first, each
                        // only while m_DataBitCount exceeds that byte's bit offset; with 48 bits,
                        // word 1 gives only its bits 15:8 and 7:0, so a partial last word is read
                        // from its low end.
                        for (int i = 1; i < m_CompletePacketBits.Count; i++)
                        {
                            if (m_DataBitCount > (i * 32 + 24))
                                m_PacketDataList.Add((byte)((m_CompletePacketBits[i] & 0xFF000000) >> 24));
                            if (m_DataBitCount > (i * 32 + 16))
                                m_PacketDataList.Add((byte)((m_CompletePacketBits[i] & 0x00FF0000) >> 16));
                            if (m_DataBitCount > (i * 32 + 8))
                                m_PacketDataList.Add((byte)((m_CompletePacketBits[i] & 0x0000FF00) >> 8));
                            if (m_DataBitCount > (i * 32))
                                m_PacketDataList.Add((byte)(m_CompletePacketBits[i] & 0x000000FF));
                        }
                    }
                }
                else
                {
                    // Shorter packets are right-aligned in word 0, so the header is the top four
                    // of the m_DataBitCount bits; with 16 bits the shift is 12. An empty
                    // m_CompletePacketBits throws here, and the catch below only logs it.
                    m_PacketHeaderBits = m_CompletePacketBits[0] >> (m_DataBitCount - 4);
                    UInt32 RequestnbytReplyi = m_PacketHeaderBits >> 2;
                    UInt32 RequestCmd = m_PacketHeaderBits & 0x3;
                    if (prevPacket != null)
                    {
                        // A reply after a previous packet carries a payload but no address: 16
                        // bits yields one byte and 24 bits two. Any other count adds nothing, and
                        // both address and length keep their defaults.
                        if (m_PacketDirection == CommandDirection.REPLY)
                        {
                            switch (m_DataBitCount)
                            {
                                case 16:    // Reply Command with 4 Header bits anbd 8 data bits
                                    {
                                        m_PacketDataList.Add((byte)(m_CompletePacketBits[0] & 0xFF));
                                        break;
                                    }
                                case 24:    // Reply Command with 4 Header bits anbd 16 data bits
                                    {
                                        m_PacketDataList.Add((byte)((m_CompletePacketBits[0] & 0xFF00) >> 8));
                                        // The high byte is added before the low byte, so the
                                        // payload list holds these bytes in wire order.
                                        m_PacketDataList.Add((byte)(m_CompletePacketBits[0] & 0xFF));
                                        break;
                                    }
                            }
                        }
                        else
                        {
                            // As Command Length must be less than 32 bits, we will left shift the bits bring header bits 
                            // towards MSB.
                            m_CompletePacketBits[0] = m_CompletePacketBits[0] << (32 - m_DataBitCount);
                            // The header was captured before this shift and is unaffected; the
                            // stored word itself is changed, and any address bits the short packet
                            // lacks read as zero.
                            m_PacketAddress = (m_CompletePacketBits[0] >> 8) & 0x000FFFFF;
                        }
                    }
                    else
                    {
                        // As Command Length must be less than 32 bits, we will left shift the bits bring header bits 
                        // towards MSB.
                        m_CompletePacketBits[0] = m_CompletePacketBits[0] << (32 - m_DataBitCount);
                        m_PacketAddress = (m_CompletePacketBits[0] >> 8) & 0x000FFFFF;
                    }

                }
            }
            catch (Exception ex)
            {
                // A failure here is only logged, so the classification and lookup below still run
                // on partially filled fields.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WriteAlways, "DPAUXPacket : ExtractPacketBits() - ", ex);
            }

            // GeneratePacket must come first because it sets the direction and command type that
            // GetSubType and GetHeaderFields read; the register lookup last uses the decoded
            // address and payload.
            GeneratePacket(prevPacket);
            GetHeaderFields();
            GetHeaderFieldDetails();
            // This function will fill discription of every field of packet.
            m_DPConfigRegName = DP_ConfigRegMapping.GetDPConfigReg((int)m_PacketAddress, ref m_PayloadBitsDiscription, m_PacketDataList, this, FWAppObj.FWHost);
        }

        public void GetHeaderFieldDetails()
        {
            try
            {

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WriteAlways, "DPAUXPacket : GetHeaderFieldDetails() - ", ex);
            }
        }

        /// <summary>
        /// Classifies the packet from the header nibble and, if one is given, the previous packet.
        /// reqORrply is bit 3, RequestCmd is bits 3:2 and RequestnbytReplyi is bits 1:0.
        /// </summary>
        public void GeneratePacket(DPAuxPackets m_PreviousPacket)
        {
            try
            {
                UInt32 RequestnbytReplyi = m_PacketHeaderBits & 0x3;
                UInt32 RequestCmd = m_PacketHeaderBits >> 2;
                UInt32 reqORrply = m_PacketHeaderBits >> 3;

                if (m_PreviousPacket != null)
                {
                    // For the request direction, bit 3 alone decides: set means REQUEST, clear
                    // means REPLY; a header of 0x9 gives REQUEST.
                    if (m_PacketDirection == CommandDirection.REQUEST)
                    {
                        if (reqORrply == 1)
                            m_PacketCommandType = MsgType.REQUEST;
                        else
                            m_PacketCommandType = MsgType.REPLY;
                    }
                    else if (m_PacketDirection == CommandDirection.REPLY)
                    {
                        // An all-zero header carries no type information of its own, so the packet
                        // takes the previous packet's command type, and only when that type is
                        // REQUEST or REPLY.
                        if (RequestCmd == 0x0 && RequestnbytReplyi == 0)
                        {
                            if (m_PreviousPacket.m_PacketCommandType == MsgType.REQUEST)
                                m_PacketCommandType = MsgType.REQUEST;
                            else if (m_PreviousPacket.m_PacketCommandType == MsgType.REPLY)
                                m_PacketCommandType = MsgType.REPLY;
                        }
                        else
                        {
                            // Any nonzero value in bits 1:0 gives REQUEST. RequestCmd is unsigned,
                            // so the second test always passes and every other header gives REPLY.
                            if (RequestnbytReplyi != 0)
                                m_PacketCommandType = MsgType.REQUEST;
                            else if (RequestCmd >= 0x0)
                                m_PacketCommandType = MsgType.REPLY;
                        }
                    }
                }
                else
                {
                    // With no previous packet, the direction becomes REQUEST in every branch. A
                    // header with bits 3:2 clear gives REPLY, and otherwise bit 3 decides: 0x4
                    // gives REPLY, 0x9 gives REQUEST.
                    if (RequestCmd == 0x0 && RequestnbytReplyi == 0)
                    {
                        m_PacketDirection = CommandDirection.REQUEST;
                        m_PacketCommandType = MsgType.REPLY;
                    }
                    else if (RequestCmd == 0x0)
                    {
                        m_PacketDirection = CommandDirection.REQUEST;
                        m_PacketCommandType = MsgType.REPLY;
                    }
                    else
                    {
                        m_PacketDirection = CommandDirection.REQUEST;
                        if (reqORrply == 0)
                            m_PacketCommandType = MsgType.REPLY;
                        else
                            m_PacketCommandType = MsgType.REQUEST;

                    }
                }
                // Computed last because GetSubType reads the direction and command type fields
                // just set above.
                m_PacketSubType = GetSubType(m_PacketHeaderBits);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WriteAlways, "DPAUXPacket : GeneratePacket() - ", ex);
            }
        }

        /// <summary>
        /// Maps the header's bits to a subtype using the m_PacketDirection and m_PacketCommandType
        /// fields, not any arguments. It returns NONE when no case matches.
        /// </summary>
        public MsgTypeSec GetSubType(UInt32 header)
        {
            MsgTypeSec returnValue = MsgTypeSec.NONE;
            try
            {
                if (m_PacketDirection == CommandDirection.REQUEST)
                {
                    UInt32 cmd;
                    if (m_PacketCommandType == MsgType.REQUEST)
                    {
                        // Only values 0 and 1 of bits 2:0 are mapped, so 0x8 gives IN, 0x9 gives
                        // OUT, and 0xA gives NONE.
                        cmd = header & 0x7;
                        switch (cmd)
                        {
                            case 0: returnValue = MsgTypeSec.IN; break;
                            case 1: returnValue = MsgTypeSec.OUT; break;
                        }
                    }
                    else
                    {
                        // Two bits give four values, and each one is mapped, so this branch never
                        // leaves NONE.
                        cmd = header & 0x3;
                        switch (cmd)
                        {
                            case 0: returnValue = MsgTypeSec.IN; break;
                            case 1: returnValue = MsgTypeSec.OUT; break;
                            case 2: returnValue = MsgTypeSec.WAKE; break;
                            case 3: returnValue = MsgTypeSec.ADR_ONLY; break;
                        }
                    }
                }
                if (m_PacketDirection == CommandDirection.REPLY)
                {
                    UInt32 cmd;
                    // For a header of at most four bits, header >> 2 is 0 to 3, so both switches
                    // below cover every value it can take.
                    UInt32 rplyCmd = header >> 2;
                    UInt32 rplyStatus = header & 0x3;
                    if (m_PacketCommandType == MsgType.REQUEST)
                    {
                        cmd = rplyStatus;
                        switch (cmd)
                        {
                            case 0: returnValue = MsgTypeSec.ACK; break;
                            case 1: returnValue = MsgTypeSec.NACK; break;
                            case 2: returnValue = MsgTypeSec.DEFER; break;
                            case 3: returnValue = MsgTypeSec.ADR_ONLY; break;
                        }
                    }
                    else
                    {
                        cmd = rplyCmd;
                        switch (cmd)
                        {
                            case 0: returnValue = MsgTypeSec.ACK_W_DATA; break;
                            case 1: returnValue = MsgTypeSec.NACK_W_DATA; break;
                            case 2: returnValue = MsgTypeSec.DEFER; break;
                            case 3: returnValue = MsgTypeSec.ADR_ONLY; break;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WriteAlways, "DPAUXPacket : GetSubType() - ", ex);
            }
            return returnValue;
        }

        /// <summary>
        /// Appends display fields for the header bits, with a layout that depends on direction and
        /// command type. It needs GeneratePacket and GetSubType to have run first, and it appends
        /// again if called twice.
        /// </summary>
        public void GetHeaderFields()
        {
            try
            {
                if (m_PacketDirection == CommandDirection.REQUEST)
                {
                    if (m_PacketCommandType == MsgType.REPLY)
                    {
                        // The reply type here splits the nibble into bit 3, bit 2 and bits 1:0; a
                        // header of 0x5 gives I2C 0, MOT 1 and "Read" with value 1.
                        int value = (int)(m_PacketHeaderBits >> 3) & 1;
                        m_PacketHeaderFields.Add(new PacketField("I2C", value, value.ToString(), 1, "[3]"));

                        value = (int)(m_PacketHeaderBits >> 2) & 1;
                        m_PacketHeaderFields.Add(new PacketField("MOT", value, value.ToString(), 1, "[2]"));

                        value = (int)(m_PacketHeaderBits) & 3;
                        string strResvd = "Reserved";
                        if (value == 0)
                            strResvd = "Write";
                        else if (value == 1)
                            strResvd = "Read";
                        else if (value == 2)
                            strResvd = "Write status update request";

                        m_PacketHeaderFields.Add(new PacketField(strResvd, value, value.ToString(), 2, "[1:0]"));
                    }
                    else
                    {
                        // The request type here splits the nibble into bit 3 and bits 2:0, giving
                        // two fields instead of three.
                        int value = (int)(m_PacketHeaderBits >> 3) & 1;
                        m_PacketHeaderFields.Add(new PacketField("Native AUX", value, value.ToString(), 1, "[3]"));
                        value = (int)(m_PacketHeaderBits) & 7;
                        string strResvd = "Undefined";
                        // Only 0 and 1 are named, so values 2 through 7 of bits 2:0 are shown as
                        // "Undefined".
                        if (value == 1)
                            strResvd = "Read";
                        else if (value == 0)
                            strResvd = "Write";
                        m_PacketHeaderFields.Add(new PacketField(strResvd, value, value.ToString(), 3, "[2:0]"));
                    }
                }
                else
                {
                    // In the reply direction the subtype name is placed on bits 1:0 or bits 3:2,
                    // whichever pair GetSubType decoded for this command type; the other pair is
                    // shown as "NA".
                    int value = (int)(m_PacketHeaderBits) & 3;
                    int RplyField = (int)(m_PacketHeaderBits >> 2) & 3;
                    if (m_PacketCommandType == MsgType.REQUEST)
                    {
                        m_PacketHeaderFields.Add(new PacketField(m_PacketSubType.DeclaredName(), value, value.ToString(), 2, "Bit 1:0"));
                        m_PacketHeaderFields.Add(new PacketField("NA", RplyField, RplyField.ToString(), 2, "Bit 3:2"));
                    }
                    else if (m_PacketCommandType == MsgType.REPLY)
                    {
                        m_PacketHeaderFields.Add(new PacketField("NA", value, value.ToString(), 2, "Bit 1:0"));
                        m_PacketHeaderFields.Add(new PacketField(m_PacketSubType.DeclaredName(), RplyField, RplyField.ToString(), 2, "Bit 3:2"));
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WriteAlways, "DPAUXPacket : GetHeaderFields() - ", ex);
            }
        }
    }

    // This class will hold a individual field of the header
    // as we will display field in details in grid.
    public class PacketField
    {
        /// <summary>
        /// One display row for a header field, holding its label, numeric value, text value, width
        /// in bits and bit-range text; every value is set once in the constructor and can only be
        /// read afterwards.
        /// </summary>
        private string m_Name;
        private int m_Value;
        private int m_Size;
        private string m_strValue;
        private string m_BitDesc;

        public string Name { get { return m_Name; } }

        public int Value { get { return m_Value; } }

        public string ValueDesc { get { return m_strValue; } }

        public int Size { get { return m_Size; } }

        public string BitDesc { get { return m_BitDesc; } }

        /// <summary>
        /// Stores the arguments as given; callers in this file pass value.ToString() as the text
        /// value and range text such as "[3]" or "Bit 1:0".
        /// </summary>
        public PacketField(string name, int value, string strValue, int size, string strBitDesc)
        {
            m_Name = name;
            m_Value = value;
            m_Size = size;
            m_strValue = strValue;
            m_BitDesc = strBitDesc;
        }
    }

    /// <summary>
    /// A pair of strings describing a bit range. The payload list of these is filled by the
    /// register lookup, which receives it by ref.
    /// </summary>
    public class BitsDiscription
    {
        public string Bits;
        public string Discription;

        /// <summary>
        /// Starts both strings as empty so readers never meet null here.
        /// </summary>
        public BitsDiscription()
        {
            Bits = "";
            Discription = "";
        }

        public BitsDiscription(string bits, string discription)
        {
            Bits = bits;
            Discription = discription;
        }
    }
}
