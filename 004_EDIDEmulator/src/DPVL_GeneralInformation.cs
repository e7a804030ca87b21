/*
 * Describes the general-information fields of a DPVL extension as editable sub-elements, starting
 * at the given byte offset. The first byte becomes one whole-byte header entry. The next byte is
 * shared by two entries whose masks, 0xf0 and 0x0f, split it into a major and a minor version
 * level.
 */
using System;
using System.Collections.Generic;

namespace EDIDEmulator
{
    class DPVL_GeneralInformation : BaseEdidElement, IEdidElement
    {
        /// <summary>
        /// Constructor for the DPVL General Information block, 3 bytes
        /// </summary>
        /// <param name="StartIndex"> Start byte of DPVL General Information
        /// </param>
        public DPVL_GeneralInformation(int StartIndex)
        {
            Name = "General Information";
            m_EDID_Struct = EDID_STRUCTURE.DPVL_GENERAL_INFORMATION_0_2;
            //Create sub-elements
      
            m_SubElements = new List<IEdidSubElement>(); //Create the sub-element list
            List<ByteData> bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex, 0xff, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement subElement = new EDIDSubElement("DPVL-EXT Block Header", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);


            // Each sub-element gets its own new list rather than reusing the one given to the
            // header entry. Both version entries point at StartIndex+1, which is byte 5 when
            // StartIndex is 4.
            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex+1, 0xf0, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("DPVL-EXT  Major Version Level", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);
            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex+1, 0x0f, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("DPVL-EXT Minor Version Level", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);


            
        }

    }
}
