/*
 * Builds sub-elements for a transfer characteristic section whose layout depends on its first
 * byte. That byte is read from Edid.MainBlockBytes at StartIndex, so the data must already be
 * loaded when the constructor runs. The value under mask 0xC0 selects the layout, and the value
 * under mask 0x3F gives a per-channel entry count N from 0 to 63. Each entry after the header
 * post-increments StartIndex, so the number of bytes covered depends on the header.
 */
using System.Collections.Generic;

namespace EDIDEmulator
{
    class DisplayTransferCharacteristicGamma : BaseEdidElement, IEdidElement
    {
        /// <summary>
        /// Constructor for the Display Transfer Characteristic Gamma block,45 bytes
        /// </summary>
        /// <param name="StartIndex"> Start byte of Display Transfer Characteristic Gamma block
        /// </param>
        public DisplayTransferCharacteristicGamma(int StartIndex)
        {
            Name = "Display Transfer Characteristic Gamma";
            m_EDID_Struct = EDID_STRUCTURE.DI_DISPLAY_TRANSFER_CHARACTERISTIC_GAMMA;
            //Create sub-elements
      
            m_SubElements = new List<IEdidSubElement>(); //Create the sub-element list
            List<ByteData> bytes = new List<ByteData>();



            EDIDSubElement subElement;

            // Mask 0xC0 keeps only bits 7 and 6, so the comparisons below see 0x00, 0x40, 0x80 or
            // 0xC0. The value 0xC0 matches no branch and leaves the sub-element list empty.
            int firstSixBitValue = (Edid.MainBlockBytes[StartIndex] & 0xC0);
            int lastSixBitValue = (Edid.MainBlockBytes[StartIndex] & 0x3F);

            if (firstSixBitValue == 0x00)
            {
                // Type 0x00 covers a fixed 45 bytes, header included, as one whole-byte
                // sub-element, and ignores N.
                bytes = new List<ByteData>();

                for (int i = 0; i < 45; i++)
                {
                    bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
                }
                subElement = new EDIDSubElement("Display Transfer Characteristic is not defined.", bytes, ValueEditOption.VARIABLE, null);
                m_SubElements.Add(subElement);
            }
            else if (firstSixBitValue == 0x40)
            {
                bytes = new List<ByteData>();
                // The header byte is described twice: once under 0xc0 for the type and once under
                // 0x3F for the count. Only the second entry increments StartIndex, moving on to
                // the first luminance byte.
                bytes.Add(new ByteData(StartIndex, 0xc0, BLOCK_TYPE.ExtensionBlock));
                subElement = new EDIDSubElement("Combined (White)Sub-Channels", bytes, ValueEditOption.VARIABLE, null);
                m_SubElements.Add(subElement);


                bytes = new List<ByteData>();
                bytes.Add(new ByteData(StartIndex++, 0x3F, BLOCK_TYPE.ExtensionBlock));
                subElement = new EDIDSubElement("Number of Luminance Entries", bytes, ValueEditOption.VARIABLE, null);
                m_SubElements.Add(subElement);


                // For header 0x45, the type is 0x40 and N is 5. Luminance entries 1 to 5 then sit
                // at StartIndex+1 to StartIndex+5, and the section covers six bytes.
                for (int i = 0; i < lastSixBitValue; i++)
                {
                    bytes = new List<ByteData>();
                    bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
                    subElement = new EDIDSubElement("Luminance Value for White " + (i + 1), bytes, ValueEditOption.VARIABLE, null);
                    m_SubElements.Add(subElement);
                }



            }
            else if (firstSixBitValue == 0x80)
            {
                bytes = new List<ByteData>();
                bytes.Add(new ByteData(StartIndex, 0xc0, BLOCK_TYPE.ExtensionBlock));
                subElement = new EDIDSubElement("Separate (RGB) Sub-Channels", bytes, ValueEditOption.VARIABLE, null);
                m_SubElements.Add(subElement);


                bytes = new List<ByteData>();
                bytes.Add(new ByteData(StartIndex++, 0x3F, BLOCK_TYPE.ExtensionBlock));
                subElement = new EDIDSubElement("Number of Luminance Entries", bytes, ValueEditOption.VARIABLE, null);
                m_SubElements.Add(subElement);

                // The three loops run back to back over one shared counter, giving N bytes per
                // channel in blue, green, red order. For header 0x83, N is 3 and the section
                // covers 1 + 3×3 = 10 bytes.
                for (int i = 0; i < lastSixBitValue; i++)
                {
                    bytes = new List<ByteData>();
                    bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
                    subElement = new EDIDSubElement("Luminance Value for Blue in Sub-Channel 0 :" + (i + 1), bytes, ValueEditOption.VARIABLE, null);
                    m_SubElements.Add(subElement);
                }


                for (int i = 0; i < lastSixBitValue; i++)
                {
                    bytes = new List<ByteData>();
                    bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
                    subElement = new EDIDSubElement("Luminance Value for Green in Sub-Channel 1 :" + (i + 1), bytes, ValueEditOption.VARIABLE, null);
                    m_SubElements.Add(subElement);
                }


                for (int i = 0; i < lastSixBitValue; i++)
                {
                    bytes = new List<ByteData>();
                    bytes.Add(new ByteData(StartIndex++, 0xff, BLOCK_TYPE.ExtensionBlock));
                    subElement = new EDIDSubElement("Luminance Value for Red in Sub-Channel 1 : " + (i + 1), bytes, ValueEditOption.VARIABLE, null);
                    m_SubElements.Add(subElement);
                }

            }
        }
    }
}
