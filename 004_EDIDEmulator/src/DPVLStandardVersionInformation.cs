using System;
using System.Collections.Generic;

namespace EDIDEmulator
{
    /// <summary>
    /// A version byte at StartIndex: the high nibble (mask 0xf0) holds the major level and the low
    /// nibble (mask 0x0f) holds the minor level.
    /// </summary>
    class DPVLStandardVersionInformation : BaseEdidElement, IEdidElement
    {
        /// <summary>
        /// Constructor for the DPVL Standard Version Information block, 2 bytes
        /// </summary>
        /// <param name="StartIndex"> Start byte of DPVL Standard Version Information
        /// </param>
        public DPVLStandardVersionInformation(int StartIndex)
        {
            Name = "DPVL Standard Version Information";
            m_EDID_Struct = EDID_STRUCTURE.DPVL_DPVL_STANDARD_VERSION_INFORMATION_02_03;
            //Create sub-elements
      
            m_SubElements = new List<IEdidSubElement>(); //Create the sub-element list
            List<ByteData> bytes = new List<ByteData>();
            // Both masks refer to the same byte, so they must stay disjoint. For 0x21, they select
            // 0x20 and 0x01.
            bytes.Add(new ByteData(StartIndex, 0xf0, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement subElement = new EDIDSubElement("Major Version Level", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);
            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex, 0x0f, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("Minor Version Level", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);

        }

    }
}
