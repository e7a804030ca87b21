/*
 * Builds the vendor and product identification element from five sub-elements over ten consecutive
 * whole main-block bytes: manufacturer name (2), product code (2), serial number (4), week (1) and
 * year (1). A nonzero StartIndex lays them out from StartIndex onward. Zero, the default, uses
 * bytes 8 to 17. Every sub-element is a plain EDIDSubElement in VARIABLE mode, so each shows its
 * bytes as decimal numbers. Constructing them takes five consecutive tag numbers from the shared
 * counter.
 */
using System.Collections.Generic;
using DevComponents.DotNetBar.SuperGrid;

namespace EDIDEmulator
{
    class EDIDVendorAndProductID : BaseEdidElement, IEdidElement
    {
        public EDIDVendorAndProductID(int StartIndex=0)
        {
            // Ten bytes of eight bits each: 2 + 2 + 4 + 1 + 1.
            m_NumberOfBits = 80;
            Name = "Vendor and Product Identification";
            m_EDID_Struct = EDID_STRUCTURE.VENDOR_PRODUCT_ID_08_10;
            m_SubElements = new List<IEdidSubElement>();
            if (StartIndex!=0)
            {
                List<ByteData> t_DataCollection = new List<ByteData>();
                // Post-increment gives this entry StartIndex itself and every later entry the next
                // index, so StartIndex 8 reproduces the default layout.
                t_DataCollection.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_DataCollection.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.MainBlock, 0, 0));
                // A plain EDIDSubElement, not MfrSubElement, so this Value shows the two bytes as
                // numbers rather than as three letters.
                EDIDSubElement t_SubElement = new EDIDSubElement("ID Manufacturer Name", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);

                // Each sub-element needs its own list because the EDIDSubElement constructor keeps
                // the list by reference.
                t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_DataCollection.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_SubElement = new EDIDSubElement("ID Product Code", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);

                t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_DataCollection.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_DataCollection.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_DataCollection.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.MainBlock, 0, 0));
                // The Value string lists entries last to first, so a serial number stored as 1, 2,
                // 3, 4 shows as "04 03 02 01 ".
                t_SubElement = new EDIDSubElement("ID Serial Number", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);

                t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_SubElement = new EDIDSubElement("Week of Manufacture", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);

                t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_SubElement = new EDIDSubElement("Year of Manufacture or Model Year", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);
            }
            else
            {
                // Default offsets 8 to 17 directly follow the eight header bytes at 0 to 7.
                List<ByteData> t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(8, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_DataCollection.Add(new ByteData(9, 255, BLOCK_TYPE.MainBlock, 0, 0));
                EDIDSubElement t_SubElement = new EDIDSubElement("ID Manufacturer Name", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);

                t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(10, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_DataCollection.Add(new ByteData(11, 255, BLOCK_TYPE.MainBlock, 0, 0));
                // Read back, Value shows byte 11 before byte 10 because EDIDSubElement prepends
                // each entry.
                t_SubElement = new EDIDSubElement("ID Product Code", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);

                t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(12, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_DataCollection.Add(new ByteData(13, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_DataCollection.Add(new ByteData(14, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_DataCollection.Add(new ByteData(15, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_SubElement = new EDIDSubElement("ID Serial Number", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);

                t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(16, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_SubElement = new EDIDSubElement("Week of Manufacture", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);

                t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(17, 255, BLOCK_TYPE.MainBlock, 0, 0));
                // Year is the last default byte, 17; the structure version element starts at 18.
                t_SubElement = new EDIDSubElement("Year of Manufacture or Model Year", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);
            }
        }
    }
}
