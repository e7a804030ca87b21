/*
 * Describes a native timing section of a DPVL extension as four editable sub-elements over six
 * consecutive bytes. First come two two-byte counts, vertical active lines and then horizontal
 * active pixels. Then come one-byte maximum and minimum vertical frequencies. Each two-byte entry
 * lists its bytes in order, lower offset first.
 */
using System.Collections.Generic;

namespace EDIDEmulator
{
    class DisplayModuleNativeTimingInformation : BaseEdidElement,IEdidElement
    {
        /// <summary>
        /// Constructor for the Display Module Native Timing Information block, 6 bytes
        /// </summary>
        /// <param name="StartIndex"> Start byte of  Display Module Native Timing Information block
        /// </param>
        public DisplayModuleNativeTimingInformation(int StartIndex)
        {
            Name = "Display Module Native Timing Information";
            m_EDID_Struct = EDID_STRUCTURE.DPVL_DISPLAY_MODULE_NATIVE_TIMING_INFORMATION_04_0A;
            //Create sub-elements
      
            m_SubElements = new List<IEdidSubElement>(); //Create the sub-element list

            // With StartIndex 4, the vertical count uses bytes 4 and 5, the horizontal count bytes
            // 6 and 7, the maximum frequency byte 8 and the minimum frequency byte 9.
            List<ByteData> bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            EDIDSubElement subElement = new EDIDSubElement("Display Module Native Vertical Active Line Count", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);


            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("Display Module Native Horizontal Active Pixel Count", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);

            bytes = new List<ByteData>();
            bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("Display Module Native Maximum Vertical Frequency", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);

            bytes = new List<ByteData>();
            // The final entry uses StartIndex without incrementing because nothing follows it in
            // this block.
            bytes.Add(new ByteData(StartIndex, 0xff, BLOCK_TYPE.ExtensionBlock));
            subElement = new EDIDSubElement("Display Module Native Minimum Vertical Frequency", bytes, ValueEditOption.VARIABLE, null);
            m_SubElements.Add(subElement);

        }

    }
     
  
}
