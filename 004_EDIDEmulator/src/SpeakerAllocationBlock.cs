/*
 * Describes a four-byte block as four one-byte sub-elements, each with the 0xFF pattern, the
 * ExtensionBlock tag and the VARIABLE edit option. Unlike the other StartIndex-taking elements,
 * this constructor has no literal fallback. The bytes always go at StartIndex through StartIndex +
 * 3, so the default of 0 places them at indices 0 to 3.
 */
using System.Collections.Generic;

namespace EDIDEmulator
{
    internal class SpeakerAllocationBlock : BaseEdidElement, IEdidElement
    {
        public SpeakerAllocationBlock(int StartIndex = 0)
        {
            this.Name = "Speaker Allocation Block";
            this.m_EDID_Struct = EDID_STRUCTURE.SPEAKER_ALLOCATION_BLOCK_90_94;
            this.m_SubElements = new List<IEdidSubElement>();

            List<ByteData> tlist = new List<ByteData>();
            tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement element = new EDIDSubElement("Start of Speaker Allocation", tlist, ValueEditOption.VARIABLE);
            this.m_SubElements.Add(element);

            tlist = new List<ByteData>();
            tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
            element = new EDIDSubElement("Speaker Designation", tlist, ValueEditOption.VARIABLE);
            this.m_SubElements.Add(element);

            tlist = new List<ByteData>();
            tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
            element = new EDIDSubElement("RESERVED", tlist, ValueEditOption.VARIABLE);
            this.m_SubElements.Add(element);

            // Both reserved bytes carry the same name, RESERVED, and differ only by index:
            // StartIndex + 2 and StartIndex + 3.
            tlist = new List<ByteData>();
            tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
            element = new EDIDSubElement("RESERVED", tlist, ValueEditOption.VARIABLE);
            this.m_SubElements.Add(element);
        }
    }
}
