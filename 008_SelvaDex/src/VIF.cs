using System;
using System.Collections.Generic;
using System.Linq;
using static System.Reflection.MethodBase;
using AppFrameWork;
using Newtonsoft.Json;

/*USB-PD Injector App description:-
 * Every VIF Element discovered will have an associated VIF Element Class contributing towards representing it's
 * classification in terms of whether the element is a part of the port or Product fields in a VIF or one of various
 *   structural VIF elements.
 *   
 * Every VIF Element discovered will have an associated VIF Element Type contributing towards representing
 *   it's data itself.
 */

namespace SelvaDex
{
    /// <summary>
    /// Encode a Raw VIF Element with this structure.
    /// </summary>
    public class VIFElementType
    {
        /// <summary>
        /// Encoded Reading
        /// </summary>
        public string DecodedValue;
        /// <summary>
        /// Element present in the VIF detected by the Injector
        /// </summary>
        [JsonConverter(typeof(IgnoreInvalidEnumConverter<USB_PD_Module_C2_Enums>))]
        public USB_PD_Module_C2_Enums Enum;
        /// <summary>
        /// Specification values
        /// </summary>
        public string SpecValue;
        /// <summary>
        /// Units used in the specification for each Element
        /// </summary>
        public MeasurementUnit Units;
        /// <summary>
        /// Class Contructor initializing Enum and Units
        /// </summary>
        public VIFElementType()
        {
            // Enum starts as NotSet and Units as NOT_SET, so a fresh element never matches a real
            // enum in the list lookups below.
            Enum = USB_PD_Module_C2_Enums.NotSet;
            Units = MeasurementUnit.NOT_SET;
        }
        /// <summary>
        /// We need to override the ToString method of our VIFElementType in order for "considervaluefor" tags.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // ToString gives only the enum name, for example "Version", and leaves out the decoded
            // and spec values, so "considervaluefor" tags compare by element name.
            return string.Format("{0}", this.Enum.DeclaredName());
        }
    }

    /// <summary>
    /// Subfields like PDO's we need to make these Lists.
    /// </summary>
    public class VIFComplexType
    {
        /// <summary>
        /// Contructor initializes the VifFieldList and VifSubFieldList
        /// </summary>
        public VIFComplexType()
        {
            // Both lists are created here, so the Add and Count methods can never meet a null list
            // on a new object.
            VifFieldList = new List<VIFElementType>();

            VifSubFieldList = new List<VIFComplexType>();
        }

        /// <summary>
        /// 
        /// </summary>
        public List<VIFElementType> VifFieldList;

        /// <summary>
        /// 
        /// </summary>
        public List<VIFComplexType> VifSubFieldList;

        /// <summary>
        /// Adds an item to VIFFieldList
        /// </summary>
        /// <param name="obj"></param>
        public void AddVifElement(VIFElementType obj)
        {
            VifFieldList.Add(obj);
        }

        /// <summary>
        /// Adds an element to the VIFSubFieldList
        /// </summary>
        /// <param name="obj"></param>
        public void AddVifComplexElement(VIFComplexType obj)
        {
            VifSubFieldList.Add(obj);
        }

        /// <summary>
        /// This returns the dynamic object from UsbPDHelper for the first element whose Enum
        /// matches, not the raw VIFElementType, or null when nothing matches.
        /// </summary>
        public dynamic GetVifElement(USB_PD_Module_C2_Enums enumVal)
        {
            dynamic retVal = null;

            for (int i = 0; i < VifFieldList.Count; i++)
            {
                // Only the first match is used, so a duplicate enum later in the list is never
                // returned.
                if (VifFieldList[i].Enum == enumVal)
                {
                    retVal = VifFieldList[i];

                    dynamic result = UsbPDHelper.ConvertVIFElementToDynamicObject(enumVal, retVal);
                    retVal = result;

                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Get the number of subfields
        /// </summary>
        /// <returns></returns>
        public int VifSubFieldCount()
        {
            return VifSubFieldList.Count;
        }

        /// <summary>
        /// Get the number of fields
        /// </summary>
        /// <returns></returns>
        public int VifFieldCount()
        {
            return VifFieldList.Count;
        }

        /// <summary>
        /// Helper function to assist when getting a value from a complex structure such as an object within a PDO
        /// </summary>
        /// <param name="enumVal"></param>
        /// <param name="iComplexIndex"></param>
        /// <returns></returns>
        public VIFElementType GetVifComplexElement(USB_PD_Module_C2_Enums enumVal, int iComplexIndex)
        {
            // With a bad index or no match this returns a new element whose Enum is NotSet, never
            // null, so callers must check Enum rather than test for null.
            VIFElementType retVal = new VIFElementType();

            // verify the index
            if (iComplexIndex < VifSubFieldList.Count)
            {
                // Cycle through the VIFElement list pulling out the data we want
                for (int i = 0; i < VifSubFieldList[iComplexIndex].VifFieldList.Count; i++)
                {
                    if (VifSubFieldList[iComplexIndex].VifFieldList[i].Enum == enumVal)
                    {
                        retVal = VifSubFieldList[iComplexIndex].VifFieldList[i];

                        break;
                    }
                }
            }

            return retVal;
        }
    }//End of Class VIFComplexType

    /// <summary>
    /// OO data model for our VIF.
    /// </summary>
    public class VIFInfoModelNew
    {
        /// <summary>
        /// DP product description
        /// </summary>
        private List<VIFElementType> m_NonComponentVIFElements;

        /// <summary>
        /// DP component description
        /// </summary>
        private List<VIFComponentModel> m_VifComponents;

        /// <summary>
        /// The product field and USB4 router lists sit beside the component list and are built in
        /// the constructor.
        /// </summary>
        private List<VIFProductFields> m_VIFProductFields;

        private List<VIFUSB4RouterFields> m_USB4Routers;

        /// <summary>
        /// Get the PortIndex
        /// </summary>
        public int GetCompliancePortInd
		{
			// This returns the same value as GetPortIndex.
			get { return CompliancePortIndex; }
		}

        /// <summary>
        /// 
        /// </summary>
        public List<VIFElementType> NonComponentVIFElements
		{
			get { return m_NonComponentVIFElements; }
			set { m_NonComponentVIFElements = value; }
		}

        /// <summary>
        /// 
        /// </summary>
        public List<VIFComponentModel> VifComponents
        {
            get { return m_VifComponents; }
            set { m_VifComponents = value; }
        }
        /// <summary>
        /// 
        /// </summary>
        public List<VIFProductFields> VIFProductFields
        {
            get { return m_VIFProductFields; }
            set { m_VIFProductFields = value; }
        }
        /// <summary>
        /// 
        /// </summary>
        public List<VIFUSB4RouterFields> USB4Routers
        {
            get { return m_USB4Routers; }
            set { m_USB4Routers = value; }
        }
        /// <summary>
        /// port index
        /// </summary>
        private int CompliancePortIndex = 0;

        /// <summary>
        /// Secondary Port Index in VIF
        /// </summary>
        private int SecondaryPortIndex = 0;

        /// <summary>
        /// Constructor
        /// </summary>
        public VIFInfoModelNew()
        {
            m_NonComponentVIFElements = new List<VIFElementType>();

            m_VifComponents = new List<VIFComponentModel>();
            //To Support VCONN and DRD Product VIF(Sink VIF)  , Why --> We do not know what is VCONN/DRD VIF
            m_VIFProductFields = new List<VIFProductFields>();
            // All four lists are created here, so a new model starts empty and never holds null
            // lists.
            m_USB4Routers = new List<VIFUSB4RouterFields>();
        }

        /// <summary>
        /// Set Compliance Port Index
        /// </summary>
        /// <param name="ind"></param>
        public void SetCompliancePortIndex(int ind)
        {
            CompliancePortIndex = ind;
        }
        /// <summary>
        /// Set Secondary Port Index
        /// </summary>
        /// <param name="ind">index to be set</param>
        public void SetSecondaryPortIndex(int ind)
        {
            SecondaryPortIndex = ind;
        }

        /// <summary>
        /// Get the PortIndex
        /// </summary>
        public int GetPortIndex
        {
            get { return CompliancePortIndex; }
        }

        /// <summary>
        /// Get the ComponentModel
        /// </summary>
        /// <param name="PortIndex"></param>
        /// <returns></returns>
        public VIFComponentModel GetVIFComponentModel(int PortIndex)
        {
            VIFComponentModel retVal = null;
            // An index past the end returns null. A negative index is not caught by this check and
            // will make the indexer throw.
            if (m_VifComponents.Count > PortIndex)
                retVal = m_VifComponents[PortIndex];

            return retVal;
        }

        /// <summary>
        /// Get VIF Component Model which is to be used for CTS
        /// As we always want secondary port to be used  GetSecondaryPortIndex will not be the right method to use
        /// As it checks IsCtsDevice Flag
        /// </summary>
        /// <returns>VIFComponentModel</returns>
        public VIFComponentModel GetStaticPortComponent_CTS() => GetVIFComponentModel_CTS();
        public VIFComponentModel GetVIFComponentModel_CTS(bool selectSecondary = false)
        {
            // Unlike GetVIFComponentModel, this returns a new empty model instead of null when the
            // chosen index is out of range.
            VIFComponentModel retVal = new VIFComponentModel();
            int index = CompliancePortIndex;
            // selectSecondary switches from the compliance port index to the secondary one. Both
            // default to 0, so without setters they pick the same component.
            if (selectSecondary)
                index = SecondaryPortIndex;
            if (m_VifComponents.Count > index)
                retVal = m_VifComponents[index];

            return retVal;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="enumVal"></param>
        /// <returns></returns>
        public dynamic GetNonComponentVIFElements(USB_PD_Module_C2_Enums enumVal)
        {
            dynamic retVal = null;

            for (int i = 0; i < m_NonComponentVIFElements.Count; i++)
            {
                if (m_NonComponentVIFElements[i].Enum == enumVal)
                {
                    retVal = m_NonComponentVIFElements[i];

                    dynamic result = UsbPDHelper.ConvertVIFElementToDynamicObject(enumVal, retVal);
                    retVal = result;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// To Support VCONN and DRD Product VIF(Sink VIF)  , Why --> We do not know what is VCONN/DRD VIF
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public VIFProductFields GetVIFProductFields(int index = 0)
        {
            // A null list, a negative index or an index past the end all give a new empty
            // VIFProductFields, never null.
            if (m_VIFProductFields != null && index >=0 &&  m_VIFProductFields.Count > index)
            {
                return  m_VIFProductFields[index];
            }
            return new VIFProductFields();
        }
        


        /// <summary>
        /// Method to clear all our property bags so that we start clean for our next VIF file/folder parse.
        /// </summary>
        public void ResetVIFInfoModelNew()
        {
            // The non-component elements, the components, the product fields, the USB4 routers and
            // the compliance index are reset. SecondaryPortIndex keeps its value across parses.
            m_NonComponentVIFElements.Clear();

            m_VifComponents.Clear();

            m_VIFProductFields.Clear();

            m_USB4Routers.Clear();

            CompliancePortIndex = 0;
        }

    }//End of Class VIFInfoModelNew
	
    /// <summary>
    /// Class to represent VIFComponentModel
    /// </summary>
    public class VIFComponentModel
    {
        /// <summary>
        /// Sink PDOs
        /// </summary>
        private Dictionary<int, VIFComplexType> m_sinkPDOs;

        /// <summary>
        /// Source PDOs
        /// </summary>
        private Dictionary<int, VIFComplexType> m_sourcePDOs;

        /// <summary>
        /// Port's Static Elements
        /// </summary>
        private List<VIFElementType> m_staticPortElements;

        /// <summary>
        /// SVID's
        /// </summary>
        private Dictionary<int, VIFComplexType> m_sVIDs;

        /// <summary>
        /// SVID's for Product VIF's
        /// </summary>
        private Dictionary<int, VIFComplexType> m_cablesVIDs;

        /// <summary>
        /// VIFValidation Model
        /// </summary>
        private VIFOptionalComponentModel m_OptionalContent;

        /// <summary>
        /// Port's Static Elements
        /// </summary>
        public List<VIFElementType> StaticPortElements
        {
            get { return m_staticPortElements; }
            set { m_staticPortElements = value; }
        }

        /// <summary>
        /// Sink PPDOs
        /// </summary>
        public Dictionary<int, VIFComplexType> SinkPDOs
        {
            get { return m_sinkPDOs; }
            set { m_sinkPDOs = value; }
        }

        /// <summary>
        /// Source PDO's
        /// </summary>
        public Dictionary<int, VIFComplexType> SourcePDOs
        {
            get { return m_sourcePDOs; }
            set { m_sourcePDOs = value; }
        }



        /// <summary>
        /// SVIDS
        /// </summary>
        public Dictionary<int, VIFComplexType> SVIDs
        {
            get { return m_sVIDs; }
            set { m_sVIDs = value; }
        }


        /// <summary>
        /// SVID's for Cables
        /// </summary>
        public Dictionary<int, VIFComplexType> CableSVIDs
        {
            get { return m_cablesVIDs; }
            set { m_cablesVIDs = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public VIFOptionalComponentModel OptionalContent
        {
            get { return m_OptionalContent; }
            set { m_OptionalContent = value; }
        }
        /// <summary>
        /// 
        /// To Support VCONN and DRD Product VIF(Sink VIF)  , Why --> We do not know what is VCONN/DRD VIF
        /// </summary>
        /// <returns></returns>
        public bool ShouldSerializeSinkPDOs()
        {
            // Newtonsoft.Json calls ShouldSerialize methods by naming convention, so an empty or
            // null SinkPDOs is left out of the JSON.
            return this.SinkPDOs != null && this.SinkPDOs.Count > 0;
        }

        /// <summary>
        /// To Support VCONN and DRD Product VIF(Sink VIF)  , Why --> We do not know what is VCONN/DRD VIF
        /// </summary>
        /// <returns></returns>
        public bool ShouldSerializeSourcePDOs()
        {
            return this.SourcePDOs != null && this.SourcePDOs.Count > 0;
        }

        /// <summary>
        /// SVIDs not populated in Sink Product VIF, no need to report
        /// </summary>
        /// <returns></returns>
        public bool ShouldSerializeSVIDs()
        {
            // CableSVIDs has no such method and is always serialized, even when it is null.
            return this.SVIDs != null && this.SVIDs.Count > 0;
        }

        /// <summary>
        /// Get the StaticPortElements
        /// </summary>
        /// <returns></returns>
        public List<VIFElementType> GetStaticPortElements()
        {
            return m_staticPortElements;
        }

        /// <summary>
        /// Add element into the StaticPortElements list
        /// </summary>
        /// <param name="obj"></param>
        public void AddStaticPortElements(VIFElementType obj)
        {
            // Each Enum is kept once. A repeat updates the stored element's values in place, so
            // other holders of that element object see the change.
            if (m_staticPortElements.Find(e => e.Enum == obj.Enum) == null)
            {
                m_staticPortElements.Add(obj);
            }
            else
            {
                int i = m_staticPortElements.FindIndex(e => e.Enum == obj.Enum);
                if (i > -1)
                {
                    // Enum is never changed here, since it is the key used for the match.
                    m_staticPortElements[i].DecodedValue = obj.DecodedValue;
                    m_staticPortElements[i].SpecValue = obj.SpecValue;
                    m_staticPortElements[i].Units = obj.Units;
                }
            }
        }

        /// <summary>
        /// returns the Port's SVIDs
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, VIFComplexType> GetSVIDs()
        {
            return m_sVIDs;
        }

        /// <summary>
        /// Add an SVID
        /// </summary>
        /// <param name="key"></param>
        /// <param name="val"></param>
        public void AddSVID(int key, VIFComplexType val)
        {
            // Keys are stored one higher than given, so AddSVID(0, x) stores x under key 1. A
            // repeated key is ignored and the first value kept.
            if (!m_sVIDs.ContainsKey(key + 1))
                m_sVIDs.Add(key + 1, val);
        }

        /// <summary>
        /// gets the SourcePDO
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, VIFComplexType> GetSourcePDO()
        {
            return m_sourcePDOs;
        }

        /// <summary>
        /// Adds an element to the SourcePDO list
        /// </summary>
        /// <param name="key"></param>
        /// <param name="val"></param>
        public void AddSourcePdo(int key, VIFComplexType val)
        {
            // Here a repeated key replaces the stored PDO, unlike AddSVID and AddSinkPdo, which
            // keep the first one. Keys are stored one higher than given, so key 0 is stored as 1.
            if (!m_sourcePDOs.ContainsKey(key + 1))
                m_sourcePDOs.Add(key + 1, val);
            else
                m_sourcePDOs[key + 1] = val;
        }

        /// <summary>
        /// gets the SinkPDO
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, VIFComplexType> GetSinkPDO()
        {
            return m_sinkPDOs;
        }

        /// <summary>
        /// Adds an element to the SinkPDO list
        /// </summary>
        /// <param name="key"></param>
        /// <param name="val"></param>
        public void AddSinkPdo(int key, VIFComplexType val)
        {
            // A repeated key is ignored, so the first sink PDO added for a slot stays.
            if (!m_sinkPDOs.ContainsKey(key + 1))
                m_sinkPDOs.Add(key + 1, val);
        }

        /// <summary>
        /// Get the DP Optional Contnet
        /// </summary>
        /// <returns></returns>
        public VIFOptionalComponentModel GetDPOptionalContent()
        {
            return m_OptionalContent;
        }
        /// <summary>
        /// Gets the VIF Version For DP Product from VIF
        /// </summary>
        /// <returns></returns>
        public string GetDPVifVersion()
        {
            try
            {
                // Only key 1 of VIF_App is read. If entries are added through the index+1 pattern,
                // that is the first entry.
                if (m_OptionalContent.VIF_App.TryGetValue(1, out VIFComplexType complexType))
                {
                    // The null-conditional operator with ?? gives an empty string when the element
                    // is missing or its DecodedValue is null.
                    return ((dynamic)complexType.GetVifElement(USB_PD_Module_C2_Enums.Version))?.DecodedValue ?? string.Empty;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a null VIF_App after the setter is used, is logged and
                // the method falls through to return an empty string.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, GetCurrentMethod().Name + ex.ToString());
            }
            return string.Empty;
        } 
        /// <summary>
        /// VIFComponentModel Constructor initializing sinkPDOs, sourcePDOs, staticPortElements , sVIDs and OptionalContent
        /// </summary>
        public VIFComponentModel()
		{
            m_sinkPDOs = new Dictionary<int, VIFComplexType>();

			m_sourcePDOs = new Dictionary<int, VIFComplexType>();

			m_staticPortElements = new List<VIFElementType>();

            // m_cablesVIDs is not created here, so CableSVIDs stays null until it is assigned.
            m_sVIDs = new Dictionary<int, VIFComplexType>();

            m_OptionalContent = new VIFOptionalComponentModel();
		}
        /// <summary>
        /// Gives the data for a given Enum field from StaticPortElements
        /// </summary>
        /// <param name="enumVal"></param>
        /// <returns></returns>
        public dynamic GetStaticPortElement(USB_PD_Module_C2_Enums enumVal)
        {
            dynamic retVal = null;

            for (int i = 0; i < m_staticPortElements.Count; i++)
            {
                if (m_staticPortElements[i].Enum == enumVal)
                {
                    retVal = m_staticPortElements[i];

                    dynamic result = UsbPDHelper.ConvertVIFElementToDynamicObject(enumVal, retVal);
                    retVal = result;
                    break;
                }
            }
            // A missing Modal_Operation_Supported_SOP entry gives Status.NO instead of null, so
            // callers can read it as a plain answer. Every other missing enum still gives null.
            if (enumVal == USB_PD_Module_C2_Enums.Modal_Operation_Supported_SOP)
            {
                if (retVal == null)
                {
                    retVal = Status.NO;
                }
            }
            return retVal;
        }

        /// <summary>
        /// The StaticPortElements value of the UUT port for the given Enum field as T, or T's
        /// default (null for a nullable T) when it is missing or of another type.
        /// </summary>
        public T GetUUTPortElementValue<T>(USB_PD_Module_C2_Enums enumVal)
        {
            object val = GetStaticPortElement(enumVal);
            return val is T ? (T)val : default(T);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="enumVal"></param>
        /// <returns></returns>
        public string GetStaticPortElementText(USB_PD_Module_C2_Enums enumVal)
        {
            VIFElementType retVal = m_staticPortElements.Find(x => x.Enum == enumVal);
            // This returns the raw DecodedValue trimmed, with no conversion. It gives null when
            // the element or its value is missing.
            return retVal?.DecodedValue?.Trim();
        }

        /// <summary>
        /// Method to clear all our property bags so that we start clean for our next VIF parse.
        /// </summary>
        public void ResetVIFComponentModel()
        {
            m_sinkPDOs.Clear();

            m_sourcePDOs.Clear();

            m_staticPortElements.Clear();

            m_sVIDs.Clear();

            // OptionalContent is replaced with a new object rather than cleared, so any reference
            // held from before keeps the old data. CableSVIDs is not reset.
            m_OptionalContent = new VIFOptionalComponentModel();
        }

    }//End of Class VIFComponentModel

    /// <summary>
    /// VIFValidation Model, relevant for validation in certain optional content cases
    /// </summary>
    public class VIFOptionalComponentModel
    {
        /// <summary>
        /// List of Product Summary lists
        /// </summary>
        private Dictionary<int, VIFComplexType> m_DisplayPort_Product_Summary;
        /// <summary>
        /// pOpt1
        /// </summary>
        private Dictionary<int, VIFComplexType> m_SOP_DP_Capabilities;
        /// <summary>
        /// pOpt2
        /// </summary>
        private Dictionary<int, VIFComplexType> m_SOPP_DisplayPort_Capabilities;
        /// <summary>
        /// pOpt3
        /// </summary>
        private Dictionary<int, VIFComplexType> m_DisplayPort_Statuss;

        /// <summary>
        /// VIF Info
        /// </summary>
        private Dictionary<int, VIFComplexType> m_VIF_App;

        /// <summary>
        /// 
        /// </summary>
        public Dictionary<int, VIFComplexType> DisplayPort_Product_Summary
        {
            get { return m_DisplayPort_Product_Summary; }
            set { m_DisplayPort_Product_Summary = value; }
        }

        /// <summary>
        /// pOpt1
        /// </summary>
        public Dictionary<int, VIFComplexType> SOP_DP_Capabilities
        {
            get { return m_SOP_DP_Capabilities; }
            set { m_SOP_DP_Capabilities = value; }
        }

        /// <summary>
        /// pOpt2
        /// </summary>
        public Dictionary<int, VIFComplexType> SOPP_DisplayPort_Capabilities
        {
            get { return m_SOPP_DisplayPort_Capabilities; }
            set { m_SOPP_DisplayPort_Capabilities = value; }
        }

        /// <summary>
        /// pOpt3
        /// </summary>
        public Dictionary<int, VIFComplexType> DisplayPort_Status
        {
            get { return m_DisplayPort_Statuss; }
            set { m_DisplayPort_Statuss = value; }
        }

        /// <summary>
        /// Vif App Info
        /// </summary>
        public Dictionary<int, VIFComplexType> VIF_App
        {
            get { return m_VIF_App; }
            set { m_VIF_App = value; }
        }

        /// <summary>
        /// VIFOptionalComponentModel Constructor initializing DisplayPort_Product_Summary, SOP_DP_Capabilities,SOPP_DisplayPort_Capabilities and DisplayPort_Status
        /// </summary>
        public VIFOptionalComponentModel()
        {
			// m_VIF_App is created here too, so GetDPVifVersion can find it on a new model.
			m_DisplayPort_Product_Summary = new Dictionary<int, VIFComplexType>();

			m_SOP_DP_Capabilities = new Dictionary<int, VIFComplexType>();

			m_SOPP_DisplayPort_Capabilities = new Dictionary<int, VIFComplexType>();

			m_DisplayPort_Statuss = new Dictionary<int, VIFComplexType>();

            m_VIF_App = new Dictionary<int, VIFComplexType>();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, VIFComplexType> GetDPProductSummary()
        {
            return m_DisplayPort_Product_Summary;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, VIFComplexType> GetSOP_DPCaps()
        {
            return m_SOP_DP_Capabilities;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, VIFComplexType> GetSOP_P_DPCaps()
        {
            return m_SOPP_DisplayPort_Capabilities;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, VIFComplexType> GetDPStatus()
        {
            return m_DisplayPort_Statuss;
        }

        /// <summary>
        /// Method to clear all our property bags so that we start clean for our next VIF file/folder parse.
        /// </summary>
        public void ResetVIFOptionalComponentModel()
        {
            // VIF_App is not cleared here, so its entries stay across resets made through this
            // method.
            m_DisplayPort_Product_Summary.Clear();

            m_SOP_DP_Capabilities.Clear();

            m_SOPP_DisplayPort_Capabilities.Clear();

            m_DisplayPort_Statuss.Clear();
        }
    }//End of class VIFOptionalComponentModel

    /// <summary>
    /// This holds product-level elements and USB4 router groups keyed by string, for product VIFs
    /// that have no port component.
    /// </summary>
    public class VIFProductFields
    {
        private List<VIFElementType> m_StaticProductFields;

        private Dictionary<string, VIFUSB4RouterFields> m_USB4Routers;

        private List<VIFElementType> m_vifFieldList;
        public List<VIFElementType> StaticProductFields
        {
            get { return m_StaticProductFields; }
            set { m_StaticProductFields = value; }
        }
        public Dictionary<string,VIFUSB4RouterFields> USB4Routers
        {
            get { return m_USB4Routers; }
            set { m_USB4Routers = value; }
        }

        public List<VIFElementType> VIFFieldList
        {
            get { return m_vifFieldList; }
            set { m_vifFieldList = value; }
        }

        public VIFProductFields()
        {
            m_StaticProductFields = new List<VIFElementType>();
            m_USB4Routers = new Dictionary<string, VIFUSB4RouterFields>();
            m_vifFieldList = new List<VIFElementType>();
        }

        public dynamic GetStaticProductField(USB_PD_Module_C2_Enums enumVal)
        {
            dynamic retVal = null;
            // A null list, for example after the setter assigns null, gives null instead of
            // throwing.
            if (m_StaticProductFields == null)
                return retVal;

            for (int i = 0; i < m_StaticProductFields.Count; i++)
            {
                // Null entries in the list are skipped, not dereferenced.
                if (m_StaticProductFields[i] != null && m_StaticProductFields[i].Enum == enumVal)
                {
                    retVal = m_StaticProductFields[i];

                    dynamic result = UsbPDHelper.ConvertVIFElementToDynamicObject(enumVal, retVal);
                    retVal = result;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Router groups are searched in Dictionary order, and the first matching element in any
        /// group wins. Dictionary order is not guaranteed to follow the order the groups were
        /// added.
        /// </summary>
        public dynamic GetUSB4Router(USB_PD_Module_C2_Enums enumVal)
        {
            object retVal = null;
            if (m_USB4Routers == null ||m_USB4Routers.Count == 0)
                return retVal;


            foreach (VIFUSB4RouterFields content in m_USB4Routers.Values)
            {
                // Null groups and groups with a null field list are skipped, so a partly built
                // router does not stop the search.
                if (content?.VIFFieldList == null)
                {
                    continue;
                }
                foreach (VIFElementType complexType in content.VIFFieldList)
                {
                    if (complexType != null && complexType.Enum == enumVal)
                    {
                        retVal = UsbPDHelper.ConvertVIFElementToDynamicObject(enumVal, complexType);
                        return retVal;
                    }
                }
            }
            return retVal;
        }
    }

    /// <summary>
    /// This holds the flat element list of one USB4 router, created empty in the constructor.
    /// </summary>
    public class VIFUSB4RouterFields
    {
        private List<VIFElementType> m_vifFieldList;

        public List<VIFElementType> VIFFieldList
        {
            get { return m_vifFieldList; }
            set { m_vifFieldList = value; }
        }

        public VIFUSB4RouterFields()
        {
            m_vifFieldList = new List<VIFElementType>();
        }
    }
}
