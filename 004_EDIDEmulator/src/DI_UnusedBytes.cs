using System.Collections.Generic;

namespace EDIDEmulator
{
    /// <summary>
    /// Groups 17 consecutive bytes, StartIndex through StartIndex+16, into one editable field.
    /// </summary>
    class DI_UnusedBytes : BaseEdidElement, IEdidElement
    {
        /// <summary>
        /// Constructor for the Unused Bytes block, 17 bytes
        /// </summary>
        /// <param name="StartIndex"> Start byte of Unused Bytes block
        /// </param>
        public DI_UnusedBytes(int StartIndex)
        {
            Name = "Unused Bytes";
            m_EDID_Struct = EDID_STRUCTURE.DI_UNUSED_BYTES;
            //Create sub-elements
      
            m_SubElements = new List<IEdidSubElement>(); //Create the sub-element list

            List<ByteData> bytes = new List<ByteData>();

            // The count is fixed here, unlike DPVL_Unused, which takes it as a parameter.
            for (int i = 0; i < 17; i++)
            {
                bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            }


            EDIDSubElement subElement = new EDIDSubElement("RESERVED BYTES", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);

        }
    }
}
