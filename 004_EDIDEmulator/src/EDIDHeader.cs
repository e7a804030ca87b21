/*
 * Builds the header element as one sub-element named "Header" covering eight consecutive
 * main-block bytes, each created with 255 as second argument and 0 as fourth, the same arguments
 * the other elements use for a whole byte. A nonzero StartIndex places the eight entries at
 * StartIndex through StartIndex+7. Zero, which is also the default argument, places them at 0
 * through 7, so both branches give the same result for a start of 0. Building the EDIDSubElement
 * takes the next number from the shared Edid.m_TagIndex counter and reads the bytes at once.
 */
using System.Collections.Generic;


namespace EDIDEmulator
{
    public class EdidHeader : BaseEdidElement, IEdidElement
    {
        public EdidHeader(int StartIndex = 0)
        {
            Name = "Header";
            m_EDID_Struct = EDID_STRUCTURE.HEADER_00_08;
            m_SubElements = new List<IEdidSubElement>();
            if (StartIndex!=0)
            {
                List<ByteData> t_DataCollection = new List<ByteData>();
                // Post-increment gives the first entry StartIndex itself and each later entry the
                // next index, so StartIndex 10 yields entries 10 to 17.
                t_DataCollection.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_DataCollection.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_DataCollection.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_DataCollection.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_DataCollection.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_DataCollection.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_DataCollection.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_DataCollection.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.MainBlock, 0, 0));
                EDIDSubElement t_SubElement = new EDIDSubElement("Header", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);
            }
            else
            {
                List<ByteData> t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(0, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_DataCollection.Add(new ByteData(1, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_DataCollection.Add(new ByteData(2, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_DataCollection.Add(new ByteData(3, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_DataCollection.Add(new ByteData(4, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_DataCollection.Add(new ByteData(5, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_DataCollection.Add(new ByteData(6, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_DataCollection.Add(new ByteData(7, 255, BLOCK_TYPE.MainBlock, 0, 0));
                EDIDSubElement t_SubElement = new EDIDSubElement("Header", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);
            }
        }
    }
}
