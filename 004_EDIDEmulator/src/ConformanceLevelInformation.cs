using System.Collections.Generic;

namespace EDIDEmulator
{
    /// <summary>
    /// A single byte at StartIndex with mask 0xff, restricted to the listed conformance levels.
    /// </summary>
    class ConformanceLevelInformation : BaseEdidElement, IEdidElement
    {
        /// <summary>
        /// Constructor for the DPVL Conformance Level Information block, 1 byte
        /// </summary>
        /// <param name="StartIndex"> Start byte of DPVL Conformance Level Information
        /// </param>
        public ConformanceLevelInformation(int StartIndex)
        {
            Name = "Conformance Level Information";
            m_EDID_Struct = EDID_STRUCTURE.DPVL_CONFORMANCE_LEVEL_INFORMATION_03_04;
            //Create sub-elements
         
           
            m_SubElements = new List<IEdidSubElement>(); //Create the sub-element list
            List<ByteData> bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex, 0xff, BLOCK_TYPE.ExtensionBlock));

            //Create the dictionary list
            Dictionary<string, byte> confLevelList = new Dictionary<string, byte>();
            confLevelList.Add("Level 0: Basic", 0);
            confLevelList.Add("Level 1: Multiple-Basic", 1);
            confLevelList.Add("Level 2: Extended", 2);

            EDIDSubElement subElement = new EDIDSubElement("Conformance Level", bytes, ValueEditOption.FIXED_LIST, confLevelList);
            m_SubElements.Add(subElement);


        }
    }
}
