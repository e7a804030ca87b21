/*
 * Builds the established timings element over three main-block bytes, using one of two layouts.
 * With a nonzero StartIndex it makes four sub-elements. The first two bytes each get one CHECK_BOX
 * entry covering the whole byte and a label-to-bit map. Two VARIABLE entries then split the third
 * byte into its top bit and its low seven bits. With StartIndex 0, the default, it makes eighteen
 * VARIABLE sub-elements at fixed offsets 0x23 to 0x25. These are one per bit of the first two
 * bytes plus the same two parts of the third, each named after its timing.
 */
using System.Collections.Generic;

namespace EDIDEmulator
{
    class EstablishedTimings : BaseEdidElement, IEdidElement
    {
        public EstablishedTimings(int StartIndex=0)
        {
            Name = "Established Timings";
            m_EDID_Struct = EDID_STRUCTURE.ESTABLISHED_TIMINGs_23_3;
            m_SubElements = new List<IEdidSubElement>();
            // StartIndex 0 selects the fixed layout, so the first layout cannot start at byte 0.
            if (StartIndex!=0)
            {
                List<ByteData> t_DataCollection;
                t_DataCollection = new List<ByteData>();
                // Post-increment: this entry is StartIndex and the next uses StartIndex+1. With
                // StartIndex 35 the three bytes are 35, 36 and 37, matching the fixed layout's
                // 0x23 to 0x25.
                t_DataCollection.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.MainBlock, 0, 0));
                // Each label maps to one bit, from 0x80 down to 0x01, so the eight masks cover the
                // byte without overlap and OR to 0xFF. Dictionary.Add throws on a repeated label,
                // so labels within a map must differ.
                Dictionary<string, byte> elementFixedValues = new Dictionary<string,byte>();
                elementFixedValues.Add("720 x 400 @ 70Hz",      0x80);
                elementFixedValues.Add("720 x 400 @ 88Hz",      0x40);
                elementFixedValues.Add("640 x 480 @ 60Hz",      0x20);
                elementFixedValues.Add("640 x 480 @ 67Hz",      0x10);
                elementFixedValues.Add("640 x 480 @ 72Hz",      0x08);
                elementFixedValues.Add("640 x 480 @ 75Hz",      0x04);
                elementFixedValues.Add("800 x 600 @ 56Hz",      0x02);
                elementFixedValues.Add("800 x 600 @ 60Hz",      0x01);
                // Here the ByteData covers the whole byte, and only the map ties each label to its
                // bit.
                VideoTimingSubElement t_SubElement = new VideoTimingSubElement("Established Timing I",t_DataCollection, ValueEditOption.CHECK_BOX,elementFixedValues);
                m_SubElements.Add(t_SubElement);
                // A fresh list, because the sub-element just built keeps its list by reference.
                t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.MainBlock, 0, 0));

                // The second byte uses the same one-bit-per-label scheme with its own eight
                // labels.
                Dictionary<string, byte> elementFixedValues2 = new Dictionary<string, byte>();
                elementFixedValues2.Add("800 x 600 @ 72Hz",     0x80);
                elementFixedValues2.Add("800 x 600 @ 75Hz",     0x40);
                elementFixedValues2.Add("832 x 624 @ 75Hz",     0x20);
                elementFixedValues2.Add("1024 x 768 @ 87Hz(I)", 0x10);
                elementFixedValues2.Add("1024 x 768 @ 60Hz",    0x08);
                elementFixedValues2.Add("1024 x 768 @ 70Hz",    0x04);
                elementFixedValues2.Add("1024 x 768 @ 75Hz",    0x02);
                elementFixedValues2.Add("1280 x 1024 @ 75Hz",   0x01);
                t_SubElement = new VideoTimingSubElement("Established Timing II(800 x 600 @ 72Hz)",t_DataCollection, ValueEditOption.CHECK_BOX,elementFixedValues2);
                m_SubElements.Add(t_SubElement);
   

                // StartIndex is no longer incremented, so this entry and the next both refer to
                // the third byte, the original StartIndex + 2, one with 0x80 and one with 0x7F.
                t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(StartIndex, 0x80, BLOCK_TYPE.MainBlock, 0, 0));
                t_SubElement = new VideoTimingSubElement("Manufacturer's Timings(1152 x 870 @ 75Hz)", t_DataCollection, ValueEditOption.VARIABLE, null);
                m_SubElements.Add(t_SubElement);

                t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(StartIndex, 0x7F, BLOCK_TYPE.MainBlock, 0, 0));
                t_SubElement = new VideoTimingSubElement("Reserved for Manufacturer Specified Timings", t_DataCollection, ValueEditOption.VARIABLE, null);
                m_SubElements.Add(t_SubElement);
            }
            else
            {
                // Fixed layout: one sub-element per bit, each pairing a one-bit mask with its bit
                // position, from 0x80 with 7 down to 0x01 with 0.
                List<ByteData> t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(0x23, 0x80, BLOCK_TYPE.MainBlock, 7, 0));
                // A plain EDIDSubElement in VARIABLE mode, so its Value is the decimal reading of
                // its ByteData, built as soon as it is constructed.
                EDIDSubElement t_SubElement = new EDIDSubElement("Established Timing I(720 x 400 @ 70Hz)", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);

                t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(0x23, 0x40, BLOCK_TYPE.MainBlock, 6, 0));
                t_SubElement = new EDIDSubElement("Established Timing I(720 x 400 @ 88Hz)", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);

                t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(0x23, 0x20, BLOCK_TYPE.MainBlock, 5, 0));
                t_SubElement = new EDIDSubElement("Established Timing I(640 x 480 @ 60Hz)", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);

                t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(0x23, 0x10, BLOCK_TYPE.MainBlock, 4, 0));
                t_SubElement = new EDIDSubElement("Established Timing I(640 x 480 @ 67Hz)", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);

                t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(0x23, 0x08, BLOCK_TYPE.MainBlock, 3, 0));
                t_SubElement = new EDIDSubElement("Established Timing I(640 x 480 @ 72Hz)", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);

                t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(0x23, 0x04, BLOCK_TYPE.MainBlock, 2, 0));
                t_SubElement = new EDIDSubElement("Established Timing I(640 x 480 @ 75Hz)", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);

                t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(0x23, 0x02, BLOCK_TYPE.MainBlock, 1, 0));
                t_SubElement = new EDIDSubElement("Established Timing I(800 x 600 @ 56Hz)", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);

                t_DataCollection = new List<ByteData>();
                // Mask 0x01 with bit 0 ends the first byte; eight sub-elements now cover 0x23.
                t_DataCollection.Add(new ByteData(0x23, 0x01, BLOCK_TYPE.MainBlock, 0, 0));
                t_SubElement = new EDIDSubElement("Established Timing I(800 x 600 @ 60Hz)", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);

                t_DataCollection = new List<ByteData>();
                // Byte 0x24 (36) repeats the same eight mask and bit pairs for Established Timing
                // II.
                t_DataCollection.Add(new ByteData(0x24, 0x80, BLOCK_TYPE.MainBlock, 7, 0));
                t_SubElement = new EDIDSubElement("Established Timing II(800 x 600 @ 72Hz)", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);

                t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(0x24, 0x40, BLOCK_TYPE.MainBlock, 6, 0));
                t_SubElement = new EDIDSubElement("Established Timing II(800 x 600 @ 75Hz)", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);

                t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(0x24, 0x20, BLOCK_TYPE.MainBlock, 5, 0));
                t_SubElement = new EDIDSubElement("Established Timing II(832 x 624 @ 75Hz)", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);

                t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(0x24, 0x10, BLOCK_TYPE.MainBlock, 4, 0));
                t_SubElement = new EDIDSubElement("Established Timing II(1024 x 768 @ 87Hz(I))", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);

                t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(0x24, 0x08, BLOCK_TYPE.MainBlock, 3, 0));
                t_SubElement = new EDIDSubElement("Established Timing II(1024 x 768 @ 60Hz)", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);

                t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(0x24, 0x04, BLOCK_TYPE.MainBlock, 2, 0));
                t_SubElement = new EDIDSubElement("Established Timing II(1024 x 768 @ 70Hz)", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);

                t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(0x24, 0x02, BLOCK_TYPE.MainBlock, 1, 0));
                t_SubElement = new EDIDSubElement("Established Timing II(1024 x 768 @ 75Hz)", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);

                t_DataCollection = new List<ByteData>();
                // Last bit of the second byte; sixteen one-bit sub-elements have now been added.
                t_DataCollection.Add(new ByteData(0x24, 0x01, BLOCK_TYPE.MainBlock, 0, 0));
                t_SubElement = new EDIDSubElement("Established Timing II(1280 x 1024 @ 75Hz)", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);

                t_DataCollection = new List<ByteData>();
                // Byte 0x25 (37) is split in two rather than per bit: its top bit here and the
                // remaining seven bits in the next sub-element.
                t_DataCollection.Add(new ByteData(0x25, 0x80, BLOCK_TYPE.MainBlock, 7, 0));
                t_SubElement = new EDIDSubElement("Manufacturer's Timings(1152 x 870 @ 75Hz)", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);

                t_DataCollection = new List<ByteData>();
                // 0x7F spans bits 6 to 0, so the fourth value 0 names the lowest bit of that
                // span.
                t_DataCollection.Add(new ByteData(0x25, 0x7F, BLOCK_TYPE.MainBlock, 0, 0));
                // Eighteenth and last sub-element of the fixed layout: 8 for 0x23, 8 for 0x24 and
                // 2 for 0x25.
                t_SubElement = new EDIDSubElement("Reserved for Manufacturer Specified Timings", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);
            }
        }
    }
}
