/*
 * Defines the checksum element as one full-byte sub-element at StartIndex, tagged as
 * extension-block data.
 */
using System.Collections.Generic;

namespace EDIDEmulator
{
    class Checksum : BaseEdidElement, IEdidElement
    {
        public Checksum(int StartIndex)
        {
            Name = "Checksum";
            m_EDID_Struct = EDID_STRUCTURE.CHECK_SUM;
            m_SubElements = new List<IEdidSubElement>();

            List<ByteData> ListofCheckSum = new List<ByteData>();
            // StartIndex has no default, so every caller must supply the checksum's position.
            ListofCheckSum.Add(new ByteData(StartIndex, CommonConstants.mask_1111_1111, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement SUBCheckSum = new EDIDSubElement("Checksum", ListofCheckSum);
            m_SubElements.Add(SUBCheckSum);
        }
    }
}
