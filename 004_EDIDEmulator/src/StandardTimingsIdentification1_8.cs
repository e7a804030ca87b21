/*
 * Splits sixteen bytes into eight two-byte standard timing entries, each exposed as three
 * sub-elements tagged MainBlock. The first byte is taken whole. The second byte is shared by two
 * entries using the complementary patterns 0xC0 and 0x3F, giving an aspect ratio choice and a
 * refresh rate field. The aspect ratio is a FIXED_LIST whose dictionary maps four labels to the
 * values 0 through 3, which fit in the two bits that 0xC0 covers. A nonzero StartIndex sets the
 * first byte, while 0 uses 38 to 53.
 */
using System.Collections.Generic;

namespace EDIDEmulator
{
    internal class StandardTimingsIdentification1_8 : BaseEdidElement, IEdidElement
    {
        public StandardTimingsIdentification1_8(int StartIndex = 0)
        {
            this.Name = "Standard Timings Identification 1-8";
            this.m_EDID_Struct = EDID_STRUCTURE.STANDARD_TIMING_26_16;
            this.m_SubElements = new List<IEdidSubElement>();

            List<ByteData> tlist = new List<ByteData>();
            EDIDSubElement element;
            if ( StartIndex != 0 )
            {
                // i steps through 0, 2, … 14, giving eight passes of three sub-elements each, 24
                // in total. With StartIndex 38 the byte pairs are 38/39, 40/41, up to 52/53. The
                // labels use i + 1, so they read Standard Timing 1, 3, 5 through 15.
                for ( int i = 0; i < 16; i += 2 )
                {
                    tlist = new List<ByteData>();
                    tlist.Add(new ByteData(StartIndex + i, (byte)0xFF, BLOCK_TYPE.MainBlock));
                    element = new EDIDSubElement("Standard Timing " + (i + 1), tlist, ValueEditOption.VARIABLE);
                    this.m_SubElements.Add(element);

                    tlist = new List<ByteData>();
                    tlist.Add(new ByteData(StartIndex + 1 + i, (byte)0xC0, BLOCK_TYPE.MainBlock));
                    // A new dictionary is built on each pass. Dictionary.Add would throw on a
                    // repeated key, but the four keys here all differ, and the leading spaces in
                    // some of them are part of the key strings.
                    Dictionary<string, byte> tdic = new Dictionary<string, byte>();
                    tdic.Add("16 : 10 AR", (byte)(0x00));
                    tdic.Add(" 4 : 3  AR", (byte)(0x01));
                    tdic.Add(" 5 : 4  AR", (byte)(0x02));
                    tdic.Add("16 : 9  AR", (byte)(0x03));
                    element = new EDIDSubElement("Image Aspect Ratio", tlist, ValueEditOption.FIXED_LIST, tdic);
                    this.m_SubElements.Add(element);

                    tlist = new List<ByteData>();
                    tlist.Add(new ByteData(StartIndex + 1 + i, (byte)0x3F, BLOCK_TYPE.MainBlock));
                    element = new EDIDSubElement("Field Refresh Rate", tlist, ValueEditOption.VARIABLE);
                    this.m_SubElements.Add(element);
                }
            }
            else
            {
                for ( int i = 0; i < 16; i += 2 )
                {
                    tlist = new List<ByteData>();
                    tlist.Add(new ByteData(38 + i, (byte)0xFF, BLOCK_TYPE.MainBlock));
                    element = new EDIDSubElement("Standard Timing " + (i + 1), tlist, ValueEditOption.VARIABLE);
                    this.m_SubElements.Add(element);

                    tlist = new List<ByteData>();
                    tlist.Add(new ByteData(39 + i, (byte)0xC0, BLOCK_TYPE.MainBlock));
                    Dictionary<string, byte> tdic = new Dictionary<string, byte>();
                    tdic.Add("16 : 10 AR", (byte)(0x00));
                    tdic.Add(" 4 : 3  AR", (byte)(0x01));
                    tdic.Add(" 5 : 4  AR", (byte)(0x02));
                    tdic.Add("16 : 9  AR", (byte)(0x03));
                    element = new EDIDSubElement("Image Aspect Ratio", tlist, ValueEditOption.FIXED_LIST, tdic);
                    this.m_SubElements.Add(element);

                    tlist = new List<ByteData>();
                    tlist.Add(new ByteData(39 + i, (byte)0x3F, BLOCK_TYPE.MainBlock));
                    element = new EDIDSubElement("Field Refresh Rate", tlist, ValueEditOption.VARIABLE);
                    this.m_SubElements.Add(element);
                }
            }
        }
    }
}
