/*
 * Builds one editable sub-element of RESBlockCount consecutive positions from StartIndex, each set
 * to 0xFF as extension-block data. A count of zero or less yields an empty sub-element, and a
 * count of 3 at StartIndex 125 covers positions 125 through 127.
 */
#region

using System.Collections.Generic;

#endregion

namespace EDIDEmulator
{
    internal class ReservedBytes : BaseEdidElement, IEdidElement
    {
        public ReservedBytes(int StartIndex, int RESBlockCount)
        {
            Name = "Reserved";
            m_EDID_Struct = EDID_STRUCTURE.VTB_UNUSED_BYTE_RESERVED;
            m_SubElements = new List<IEdidSubElement>();
            List<ByteData> bytes = new List<ByteData>();
            for (int i = 0; i < RESBlockCount; i++)
            {
                bytes.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
            }
            EDIDSubElement Padding = new EDIDSubElement("RESERVED", bytes, ValueEditOption.VARIABLE);



            m_SubElements.Add(Padding);
        }
    }
}
