/*
 * Builds the extension flag element as one sub-element of a single whole byte tagged
 * ExtensionBlock rather than MainBlock. A nonzero StartIndex is used directly as the byte index.
 * Zero, the default, selects byte 126 (0x7E).
 */
using System.Collections.Generic;

namespace EDIDEmulator
{
    class ExtensionFlag : BaseEdidElement, IEdidElement
    {
        public ExtensionFlag(int StartIndex=0)
        {
            Name = "Extension Flag";
            m_EDID_Struct = EDID_STRUCTURE.EXTENSION_FLAG_7E_7F;
            m_SubElements = new List<IEdidSubElement>();

            if (StartIndex!=0)
            {
                List<ByteData> t_DataCollection = new List<ByteData>();
                // Only one byte is needed, so StartIndex is used without post-increment.
                t_DataCollection.Add(new ByteData(StartIndex, 255, BLOCK_TYPE.ExtensionBlock, 0, 0));
                EDIDSubElement t_SubElement = new EDIDSubElement("Extension Flag", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);
            }
            else
            {
                List<ByteData> t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(126, 255, BLOCK_TYPE.ExtensionBlock, 0, 0));
                EDIDSubElement t_SubElement = new EDIDSubElement("Extension Flag", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);
            }
        }

    }


}
