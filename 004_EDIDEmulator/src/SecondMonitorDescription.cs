/*
 * Models an 18-byte descriptor as eleven named sub-elements in m_SubElements. Every byte gets the
 * 0xFF pattern and the ExtensionBlock tag, and each entry uses the VARIABLE edit option. The
 * constructor lays the entries out in byte order: a two-byte Flag, nine single-byte entries, then
 * a seven-byte Fixed tail. The single-byte entries cover flags, vertical and horizontal rate
 * limits, the maximum pixel clock and a timing formula tag. A nonzero StartIndex places the 18
 * bytes at consecutive indices from that value, while zero uses the literal range 108 to 125.
 */
using System.Collections.Generic;
using System;

namespace EDIDEmulator
{
    internal class SecondMonitorDescription : BaseEdidElement, IEdidElement
    {
        /// <summary>
        /// A StartIndex of 0, the default, selects the literal layout, so index 0 itself cannot be
        /// chosen as a start. For example, StartIndex 90 gives Flag at 90 and 91, Flag(RESERVED) at
        /// 92, Data Type Flag at 93 and the second Flag at 94. The four rate limits then take 95 to
        /// 98, pixel clock 99, the tag 100, and Fixed 101 to 107.
        /// </summary>
        public SecondMonitorDescription(int StartIndex = 0)
        {

            this.Name = "Second Monitor Description";
            this.m_EDID_Struct = EDID_STRUCTURE.CHECK_SUM;
            // The list is replaced with a new empty one before either branch fills it, so the
            // order of the Add calls is the stored order.
            this.m_SubElements = new List<IEdidSubElement>();

            if (StartIndex != 0)
            {
                List<ByteData> tlist = new List<ByteData>();
                // Each postfix ++ uses the current index before advancing it, so every field's
                // position depends only on how many bytes were added before it.
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                EDIDSubElement element = new EDIDSubElement("Flag", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("Flag(RESERVED)", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("Data Type Flag", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                // Two sub-elements share the name Flag. They can be told apart only by their place
                // in m_SubElements and by their bytes: StartIndex and StartIndex + 1 for the
                // first, StartIndex + 4 for this one.
                element = new EDIDSubElement("Flag", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>( );
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("Min Vertical Rate in Hz", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("Max Vertical Rate in Hz", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("Min Horizontal Rate in Hz", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("Max Horizontal Rate in Hz", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                // The label states a unit for this byte, but the constructor stores only its
                // position and pattern and applies no scaling.
                element = new EDIDSubElement("Max supported pixel clock rate in MHz/10", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("Tag for secondary timing formula", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                // Fixed is the only multi-byte group besides the first Flag. Its seven consecutive
                // bytes, StartIndex + 11 through StartIndex + 17, sit in one list and are edited
                // as a single sub-element.
                tlist = new List<ByteData>();
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                tlist.Add(new ByteData(StartIndex++, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("Fixed", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);
            }
            else
            {


                // This is the literal layout for StartIndex 0. It has to stay byte-for-byte
                // identical to what the other branch produces for StartIndex 108, because the two
                // branches are written out separately.
                List<ByteData> tlist = new List<ByteData>();
                tlist.Add(new ByteData(108, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                tlist.Add(new ByteData(109, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                EDIDSubElement element = new EDIDSubElement("Flag", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(110, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("Flag(RESERVED)", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(111, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("Data Type Flag", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();
                tlist.Add(new ByteData(112, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("Flag", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();

                tlist.Add(new ByteData(113, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("Min Vertical Rate in Hz", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();

                tlist.Add(new ByteData(114, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("Max Vertical Rate in Hz", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();

                tlist.Add(new ByteData(115, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("Min Horizontal Rate in Hz", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();

                tlist.Add(new ByteData(116, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("Max Horizontal Rate in Hz", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();

                tlist.Add(new ByteData(117, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("Max supported pixel clock rate in MHz/10", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                tlist = new List<ByteData>();

                tlist.Add(new ByteData(118, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("Tag for secondary timing formula", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);

                // The Fixed tail spans 119 to 125, the last seven of the 18 bytes.
                tlist = new List<ByteData>();
                tlist.Add(new ByteData(119, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                tlist.Add(new ByteData(120, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                tlist.Add(new ByteData(121, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                tlist.Add(new ByteData(122, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                tlist.Add(new ByteData(123, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                tlist.Add(new ByteData(124, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                tlist.Add(new ByteData(125, (byte)0xFF, BLOCK_TYPE.ExtensionBlock));
                element = new EDIDSubElement("Fixed", tlist, ValueEditOption.VARIABLE);
                this.m_SubElements.Add(element);
            }
        }
    }
}
