/*
 * Builds the structure version and revision element as two sub-elements, version then revision,
 * each of one whole main-block byte. A nonzero StartIndex puts them at StartIndex and
 * StartIndex+1. Zero, the default, puts them at bytes 18 and 19, so an explicit start of 0 cannot
 * be requested.
 */
using System;
using System.Collections.Generic;

namespace EDIDEmulator
{
    public class EDIDStructureVersionAndRevision : BaseEdidElement, IEdidElement
    {
        public EDIDStructureVersionAndRevision(int StartIndex=0)
        {
            Name = "EDID Structure Version & Revision";
            m_EDID_Struct = EDID_STRUCTURE.EDID_STRUCTURE_VERSION_12_2;
            m_SubElements = new List<IEdidSubElement>();
            List<ByteData> t_DataCollection = new List<ByteData>();
            if (StartIndex!=0)
            {
                t_DataCollection.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.MainBlock, 0, 0));
                EDIDSubElement t_SubElement = new EDIDSubElement("Version Number:", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);
                // A new list is needed because EDIDSubElement keeps the list it is given by
                // reference; adding to the old list would also change the version sub-element.
                t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(StartIndex++, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_SubElement = new EDIDSubElement("Revision Number:", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);
            }
            else
            {
                t_DataCollection.Add(new ByteData(18, 255, BLOCK_TYPE.MainBlock, 0, 0));
                EDIDSubElement t_SubElement = new EDIDSubElement("Version Number:", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);
                t_DataCollection = new List<ByteData>();
                t_DataCollection.Add(new ByteData(19, 255, BLOCK_TYPE.MainBlock, 0, 0));
                t_SubElement = new EDIDSubElement("Revision Number:", t_DataCollection, ValueEditOption.VARIABLE);
                m_SubElements.Add(t_SubElement);
            }
        }
    }
}
