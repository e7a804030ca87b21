using System.Collections.Generic;

namespace EDIDEmulator
{
    /// <summary>
    /// A single whole-byte field at StartIndex. StartIndex is not advanced, so nothing past this
    /// byte is mapped.
    /// </summary>
    class DI_MiscellaneousItems : BaseEdidElement, IEdidElement
    {
        /// <summary>
        /// Constructor for the Miscellaneous Items block, 1 byte
        /// </summary>
        /// <param name="StartIndex"> Start byte of  Miscellaneous Items block
        /// </param>
        public DI_MiscellaneousItems(int StartIndex)
        {
            Name = "Miscellaneous Items";
            m_EDID_Struct = EDID_STRUCTURE.DI_MISCELLANEOUS_ITEMS;
            //Create sub-elements
      
            m_SubElements = new List<IEdidSubElement>(); //Create the sub-element list

            List<ByteData> bytes = new List<ByteData>();


            bytes.Add(new ByteData(StartIndex, 0xff, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement subElement = new EDIDSubElement("Checksum", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);
        }

    }
}
