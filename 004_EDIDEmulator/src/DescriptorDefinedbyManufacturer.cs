/*
 * Builds an element of 18 consecutive byte positions starting at StartIndex, split into six
 * editable sub-elements: five single bytes followed by one 13-byte run. Each byte starts at 0xFF
 * and is marked as extension-block data. With StartIndex 54, the single bytes take positions 54
 * through 58 and the run takes 59 through 71.
 */
#region

using System.Collections.Generic;

#endregion

namespace EDIDEmulator
{
    internal class DescriptorDefinedbyManufacturer : BaseEdidElement, IEdidElement
    {
        public DescriptorDefinedbyManufacturer(int StartIndex = 0)
        {
            Name = "Descriptor Defined by Manufacturer";
            m_EDID_Struct = EDID_STRUCTURE.CHECK_SUM;
            m_SubElements = new List<IEdidSubElement>();

            List<ByteData> bytes = new List<ByteData>();
            // StartIndex++ hands out the current position and then advances it. The order of these
            // constructions therefore decides which named sub-element owns which byte, and
            // reordering them shifts every later position.
            bytes.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement DescriptorFlag0 = new EDIDSubElement("Flag", bytes, ValueEditOption.VARIABLE);

            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement DescriptorFlag1 = new EDIDSubElement("Flag", bytes, ValueEditOption.VARIABLE);

            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement RESERVED = new EDIDSubElement("RESERVED", bytes, ValueEditOption.VARIABLE);

            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement DataTypeVal = new EDIDSubElement("Data Type 01-0F", bytes, ValueEditOption.VARIABLE);

            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement DescriptorFlag = new EDIDSubElement("Flag", bytes, ValueEditOption.VARIABLE);

            //Block 1
            bytes = new List<ByteData>();
            //Data Block 13 bytes /////////
            for (int i = 0; i < 13; i++)
            {
                // The run continues from where the fifth single byte left off, so with StartIndex
                // 0 it fills positions 5 through 17.
                bytes.Add(new ByteData(StartIndex++, 0xFF, BLOCK_TYPE.ExtensionBlock));
            }

            EDIDSubElement DescriptorManufData = new EDIDSubElement("Descriptor Defined by Manufacturer", bytes,
                ValueEditOption.VARIABLE);

            // Sub-elements are added in byte order, so the list order matches position order.
            m_SubElements.Add(DescriptorFlag0);
            m_SubElements.Add(DescriptorFlag1);
            m_SubElements.Add(RESERVED);
            m_SubElements.Add(DataTypeVal);
            m_SubElements.Add(DescriptorFlag);
            m_SubElements.Add(DescriptorManufData);
        }
    }
}
