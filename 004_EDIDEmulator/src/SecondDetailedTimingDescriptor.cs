/*
 * Describes an 18-byte detailed timing block as named byte groups held in m_SubElements and
 * exposed through the BaseEdidElement and IEdidElement base types. The single constructor adds
 * seventeen sub-elements in byte order: a two-byte Pixel Clock entry, then sixteen one-byte
 * entries ending with Flags. StartIndex decides where those bytes sit. A nonzero value places them
 * at consecutive indices starting there, while zero selects the literal range 72 to 89. Every byte
 * gets the full 0xFF pattern and the ExtensionBlock tag, and each entry uses the VARIABLE edit
 * option rather than a fixed list of choices.
 */
using System.Collections.Generic;
using System;


namespace EDIDEmulator
{
    internal class SecondDetailedTimingDescriptor : BaseEdidElement, IEdidElement
    {
        /// <summary>
        /// StartIndex is also a mode switch. Its default of 0 means the literal layout at 72 to 89,
        /// so a caller asking for index 0 gets 72 instead. Any other value is the index of the
        /// first byte, and the next seventeen bytes follow it. For example, StartIndex 54 puts
        /// Pixel Clock at 54 and 55, H Active at 56, and Flags at 71.
        /// </summary>
        public SecondDetailedTimingDescriptor(int StartIndex = 0)
        {
            this.Name = "Second Detailed Timing Descriptor";
            this.m_EDID_Struct = EDID_STRUCTURE.DETAILED_TIMING_DESCRIPTOR;
            // Each construction starts from an empty list, so the order of the Add calls below is
            // exactly the order the sub-elements are stored in.
            this.m_SubElements = new List<IEdidSubElement>();

            if (StartIndex != 0)
            {
                List<ByteData> tlist = new List<ByteData>();
                // Postfix ++ passes the current index to ByteData and then advances it. The order
                // of the statements alone therefore fixes every byte position, and inserting or
                // removing one Add shifts every later field by one.
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                // Pixel Clock is the only sub-element in this block that spans two bytes. Its list
                // holds them in ascending order, at the original StartIndex and StartIndex + 1.
                EDIDSubElement element = new EDIDSubElement("Pixel Clock", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                // A fresh list is built for each sub-element, so no two EDIDSubElement instances
                // are handed the same list object.
                tlist = new List<ByteData>();
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("H Active", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("H Blanking", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                // This entry and the other colon-named ones are each a single byte with the full
                // 0xFF pattern, so the whole byte is edited as one value. Nothing here splits it
                // into bits, unlike the 0xC0 and 0x3F split used for the standard timing bytes.
                element = new EDIDSubElement("H Active : H Blanking", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("V Active", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("V Blanking", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("V Active : V Blanking", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("H Sync Offset", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("H Sync Pulse Width", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("VS Offset: VS Pulse Width", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                // Despite its long name, this entry still takes one byte, at the original
                // StartIndex + 11.
                element = new EDIDSubElement("HS Offset: HS Pulse Width: VS Offset: VS Pulse Width", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("H Image Size", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("V Image Size", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("H&V Image Size", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("H Border", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("V Border", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                // Flags is the last entry, at the original StartIndex + 17. StartIndex has now
                // advanced by 18, but it is a by-value parameter, so the caller never sees the
                // change.
                element = new EDIDSubElement("Flags", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

            }
            else
            {
                // This is the literal layout used when StartIndex is 0. It has the same seventeen
                // sub-elements in the same order, and indices 72 to 89 match what the other branch
                // would assign for StartIndex 72.
                List<ByteData> tlist = new List<ByteData>();
                // Pixel Clock again takes two bytes, 72 and 73, so H Active starts at 74.
                tlist.Add(new ByteData(72, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                tlist.Add(new ByteData(73, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                EDIDSubElement element = new EDIDSubElement("Pixel Clock", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();

                tlist.Add(new ByteData(74, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("H Active", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();

                tlist.Add(new ByteData(75, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("H Blanking", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();

                tlist.Add(new ByteData(76, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("H Active : H Blanking", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();

                tlist.Add(new ByteData(77, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("V Active", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();

                tlist.Add(new ByteData(78, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("V Blanking", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();

                tlist.Add(new ByteData(79, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("V Active : V Blanking", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();

                tlist.Add(new ByteData(80, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("H Sync Offset", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();

                tlist.Add(new ByteData(81, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("H Sync Pulse Width", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();

                tlist.Add(new ByteData(82, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                // The two sync entries sit at 82 and 83. Nothing derives this branch from the
                // StartIndex branch, so any renumbering has to be repeated in both by hand.
                element = new EDIDSubElement("VS Offset: VS Pulse Width", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();

                tlist.Add(new ByteData(83, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("HS Offset: HS Pulse Width: VS Offset: VS Pulse Width", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);


                tlist = new List<ByteData>();

                // The image size entries occupy 84 to 86, and H Border, V Border and Flags take
                // the last three bytes, 87 to 89.
                tlist.Add(new ByteData(84, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("H Image Size", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();

                tlist.Add(new ByteData(85, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("V Image Size", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();

                tlist.Add(new ByteData(86, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("H&V Image Size", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(87, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("H Border", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(88, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("V Border", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(89, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                // Flags at 89 closes the range, and in either branch m_SubElements now holds
                // seventeen entries covering 18 bytes.
                element = new EDIDSubElement("Flags", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);
            }

        }
    }
}
