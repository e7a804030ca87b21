using System.Collections.Generic;

namespace EDIDEmulator
{
    /// <summary>
    /// A single whole-byte field at StartIndex. It is edited freely, and nothing in this class
    /// recomputes it when other bytes of the block change.
    /// </summary>
    class DPVL_CheckSum : BaseEdidElement, IEdidElement
    {
        /// <summary>
        /// Constructor for the DPVL Check Sum block, 1 byte
        /// </summary>
        /// <param name="StartIndex"> Start byte of  DPVL Check Sum
        /// </param>
        public DPVL_CheckSum(int StartIndex)
        {
            Name = "CheckSum";
            m_EDID_Struct = EDID_STRUCTURE.DPVL_CHECKSUM_7F_80;
            //Create sub-elements
      
            m_SubElements = new List<IEdidSubElement>(); //Create the sub-element list

            List<ByteData> bytes = new List<ByteData>();

            bytes.Add(new ByteData(StartIndex, 0xff, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement subElement = new EDIDSubElement("Checksum",bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);


        }
    }
}
