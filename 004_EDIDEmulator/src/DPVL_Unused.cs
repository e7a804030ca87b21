using System.Collections.Generic;

namespace EDIDEmulator
{
    /// <summary>
    /// Groups Count consecutive bytes, starting at StartIndex, into one editable field.
    /// </summary>
    class DPVL_Unused : BaseEdidElement, IEdidElement
    {
        /// <summary>
        /// Constructor for the Unused block
        /// </summary>
        /// <param name="StartIndex">Start byte of the Unused block
        /// </param>
        /// <param name="Count">Number of unused bytes</param>
        public DPVL_Unused(int StartIndex,int Count=0)
        {
            Name = "Unused";
            m_EDID_Struct = EDID_STRUCTURE.DPVL_UNUSED_BYTES_3C_7F;
            //Create sub-elements
      
            m_SubElements = new List<IEdidSubElement>(); //Create the sub-element list
            List<ByteData> bytes = new List<ByteData>();

            // The default Count of 0 yields an Unused Bytes field with an empty byte list. A
            // negative Count gives the same result.
            for (int i = 0; i < Count; i++)
            {
                bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            }

            EDIDSubElement subElement = new EDIDSubElement("Unused Bytes", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);

        }

    }

}
