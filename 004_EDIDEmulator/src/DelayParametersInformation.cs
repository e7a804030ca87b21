/*
 * Lays out a run of 22 single-byte DPVL delay parameters as whole-byte, VARIABLE sub-elements, in
 * a fixed order starting at StartIndex. Each step creates a fresh one-byte list at the current
 * offset and then post-increments StartIndex. An entry's byte position therefore depends only on
 * its place in the sequence. Inserting, removing or reordering a block shifts every entry after
 * it.
 */
using System.Collections.Generic;

namespace EDIDEmulator
{
    class DelayParametersInformation : BaseEdidElement,IEdidElement
    {
        /// <summary>
        /// Constructor for the DPVL Delay Parameters Information block, 22 bytes
        /// </summary>
        /// <param name="StartIndex"> Start byte of DPVL Delay Parameters Information
        /// </param>
        public DelayParametersInformation(int StartIndex)
        {
            Name = "Delay Parameters Information";
            m_EDID_Struct = EDID_STRUCTURE.DPVL_GENERAL_INFORMATION_0_2;
            //Create sub-elements
      
            m_SubElements = new List<IEdidSubElement>(); //Create the sub-element list

            // Post-increment gives this entry StartIndex itself and moves the counter on before
            // the next entry. With StartIndex 10, this entry is byte 10 and the next is byte 11.
            List<ByteData> bytes=new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement subElement = new EDIDSubElement("Pixel Delay of Basic Packet and Video Packet", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);


            // Offsets 0 and 1 hold the pixel and line delay shared by basic and video packets.
            // Each of those packets then has its own packet delay, at offsets 2 and 3.
            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("Line Delay of Basic Packet and Video Packet", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);

            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("Packet Delay of Basic Packet", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);

            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("Packet Delay of Video Packet", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);

            // Scaled video stream entries take offsets 4 to 7: first a packet delay for the setup
            // packet, then pixel, line and packet delay for the stream packet.
            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("Packet Delay of Scaled Video Stream Setup Packet", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);


            // The stream packet's three delays follow the setup packet directly. With StartIndex
            // 10 they sit at bytes 15, 16 and 17.
            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("Pixel Delay of Scaled Video Stream Packet", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);

            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("Line Delay of Scaled Video Stream Packet", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);

            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("Packet Delay of Scaled Video Stream Packet", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);



            // The transparency map packet takes three consecutive offsets, 8 to 10, in pixel,
            // line, packet order.
            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("Pixel Delay of Transparency Map Packet", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);

            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("Line Delay of Transparency Map Packet", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);

            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("Packet Delay of Transparency Map Packet", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);



            // The area fill packet follows the same three-entry order at offsets 11 to 13.
            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("Pixel Delay of Area Fill Packet", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);

            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("Line Delay of Area Fill Packet", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);

            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("Packet Delay of Area Fill Packet", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);


            // The pattern fill packet takes offsets 14 to 16, again as pixel, line, packet.
            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("Pixel Delay of Pattern Fill Packet", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);

            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("Line Delay of Pattern Fill Packet", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);

            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("Packet Delay of Pattern Fill Packet", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);

            
            // The Bit BLT packet takes offsets 17 to 19 in the same order.
            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("Pixel Delay of Bit BLT Packet", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);

            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("Line Delay of Bit BLT Packet", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);

            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("Packet Delay of Bit BLT Packet", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);

            

            // The gamma table packet has no line delay, so its group is two bytes: pixel delay at
            // offset 20 and packet delay at offset 21.
            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("Pixel Delay of GammaTable Packet", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);

            // This is the last entry. After it, StartIndex has advanced 22 places, for example
            // from 10 to 32, matching the 22 bytes the block spans.
            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("Packet Delay of Gamma Table Packet", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);


        }
    }
}
