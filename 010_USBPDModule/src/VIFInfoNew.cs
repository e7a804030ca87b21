/*
 * Keeps VIF data in four dictionaries, all created empty by the constructor: one keyed by enum
 * value and three keyed by int for source PDOs, sink PDOs and SVIDs. The int-keyed tables are
 * handed out by reference for callers to fill and read, while the enum-keyed table is only read
 * through a lookup with a default fallback.
 */
using System.Collections.Generic;
using SelvaDex;


namespace USB_PDModule
{
    public class VIFInfoNew
    {
        private Dictionary<USB_PD_Module_C2_Enums, VIFElementType> m_VIFStaticList = null;
        private Dictionary<int, VIFComplexType> m_VIFSrcPdoList = null;
        private Dictionary<int, VIFComplexType> m_VIFSnkPdoList = null;
        private Dictionary<int, VIFComplexType> m_VIFSvidList = null;

        public VIFInfoNew()
        {
            m_VIFStaticList = new Dictionary<USB_PD_Module_C2_Enums, VIFElementType>();
            m_VIFSrcPdoList = new Dictionary<int, VIFComplexType>();
            m_VIFSnkPdoList = new Dictionary<int, VIFComplexType>();
            m_VIFSvidList = new Dictionary<int, VIFComplexType>();


        }
        /// <summary>
        /// Returns the live dictionary rather than a copy, so a caller's changes stay in this
        /// object.
        /// </summary>
        public Dictionary<int, VIFComplexType> VIFSrcPdoList
        {
            get { return m_VIFSrcPdoList; }
        }

        public Dictionary<int, VIFComplexType> VIFSnkPdoList
        {
            get { return m_VIFSnkPdoList; }
        }

        public Dictionary<int, VIFComplexType> VIFSvidList
        {
            get { return m_VIFSvidList; }
        }

        /// <summary>
        /// Gets the VIFElementType stored for the given enum value. If the enum is not found,
        /// a new default VIFElementType object is returned
        /// </summary>
        public VIFElementType GetGenericVIFElement(USB_PD_Module_C2_Enums enumVal)
        {
            // Built on every call; a missing key therefore neither throws nor adds an entry.
            VIFElementType vifElement = new VIFElementType();

            if (m_VIFStaticList.ContainsKey(enumVal))
            {
                vifElement = m_VIFStaticList[enumVal];
            }

            return vifElement;
        }
    }
}
