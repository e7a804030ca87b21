/*
 * Holds the settings, product details and packet-list tables used to build a test report. The
 * constructor fills the manufacturer, model and serial fields from the port-1 VIF vendor data and
 * sets the report folder under the host's application data folder. Geneate_Report runs
 * copyDeviceinfo and then copyPowerinfo, and reports failure through its bool result instead of
 * throwing. UpdateInputProperties clears the packet selection. Public flags choose what goes into
 * the report; PDF and HTML output are on by default.
 */
using System;
using System.Net.Sockets;
using System.Collections.Generic;

using AppFrameWork;
using NorveVo;
using USB_PDModule.USBPD_Rev2;
using DPAuxDecoder;
using PelvoTec;
using SelvaDex.ReportHelpers;
using SelvaDex;
using Microsoft.CSharp.RuntimeBinder;

namespace USB_PDModule
{
    public partial class BRIVATRA_Report_Module
    {
        //---------- Product Information -------------------
        public string StrManufactureTxt = "X";
        /// <summary>
        /// Each product-information string starts as "X" and keeps that value if the constructor
        /// throws before it is assigned.
        /// </summary>
        public string StrModalNoTxt = "X";
        public string StrSerialNoTxt = "X";
        public string StrTestLabTxt = "X";
        public string StrRemarksTxt = "X";
        public string StrTestEngTxt = "X";
        public string m_TestResultTable = "TestResults";
        public string m_PacketListTable = "PacketList";

        public string m_EyeDiagramFilesTable = "EyeDiagramImageTable";
        //---------- Product Information -------------------
        public bool m_SelectEyeDiagram = false;
        public bool m_SelectSaveedImages = false;
        public bool m_SelectPacketList = false;
        public bool m_SelectTestResults = false;
        public bool m_IsPacketSelected = false;
        /// <summary>
        /// Works with m_IsPacketSelected; UpdateInputProperties resets the two together to index 0
        /// and false.
        /// </summary>
        public int m_iSelectedPktIndex = 0;
        public bool m_SelectCSV = false;
        /// <summary>
        /// Of the output-format flags, only PDF and HTML start enabled.
        /// </summary>
        public bool m_SelectPDF = true;
        public bool m_SelectHTML = true;
        public bool m_SelectXML = false;
        public bool m_SelectCopyWfmFiles = false;
        public bool m_OpenReportFile = false;
        public string mFileName = "";
        public string mFileNameCSVSummary = "";
        public bool m_SelectProperty = false;

        public string m_TableScreen = "ScreenShot";
        public string m_ReportLocation = "";
        const int iTab123Col1 = 300;
        const int iTab123Col2 = 500;

        const int iTab45Col1 = 300;
        const int iTab45Col2 = 200;
        const int iTab45Col3 = 200;

        const int iTab6Col1 = 50;
        const int iTab6Col2 = 200;
        const int iTab6Col3 = 400;
        const int iTab6Col4 = 101;
        int _mIPrimTestPrefix = 1;
        int _mISecTestPrefix = 1;
        string currentTimeStamp = "";
        private string _base64String;
        AppFrameWork.IResultsTable propTable = null;
        USB_PDModule.USBPD_Rev2.PDValidationHelper objPDValidationHelper = null;
        List<ReportPictureData> m_listImages = new List<ReportPictureData>();

        AppFrameWork.Host HostRef = null;

        /// <summary>
        /// One packet-list table is created for each test group when the object is built, each with
        /// its own title and the same remaining arguments.
        /// </summary>
        AppFrameWork.HtmlTable PD3_HTMLTable = new AppFrameWork.HtmlTable("Power Delivery 3.0 Tests Packet List", 100, 0, 0, 2, "");
        AppFrameWork.HtmlTable QC4_HTMLTable = new AppFrameWork.HtmlTable("Quick Charge 4 Tests Packet List", 100, 0, 0, 2, "");
        AppFrameWork.HtmlTable SPT_HTMLTable = new AppFrameWork.HtmlTable("Source Power Tests Packet List", 100, 0, 0, 2, "");
        AppFrameWork.HtmlTable PD2_HTMLTable = new AppFrameWork.HtmlTable("PD2 Communication Engine Tests Packet List", 100, 0, 0, 2, "");
        AppFrameWork.HtmlTable TBT_HTMLTable = new AppFrameWork.HtmlTable("Thunderbolt Power Tests Packet List", 100, 0, 0, 2, "");
        AppFrameWork.HtmlTable DET_HTMLTable = new AppFrameWork.HtmlTable("PD2 Deterministic Tests Packet List", 100, 0, 0, 2, "");
        AppFrameWork.HtmlTable FUN_HTMLTable = new AppFrameWork.HtmlTable("USB-C Functional Tests Packet List", 100, 0, 0, 2, "");
        AppFrameWork.HtmlTable DP_HTMLTable = new AppFrameWork.HtmlTable("DisplayPort Alternate Mode Packet List", 100, 0, 0, 2, "");
        AppFrameWork.HtmlTable QC3_HTMLTable = new AppFrameWork.HtmlTable("QC3 Packet List", 100, 0, 0, 2, "");
        AppFrameWork.HtmlTable PD_Merged_HTML_Table = new AppFrameWork.HtmlTable("PD Merged Packet List", 100, 0, 0, 2, "");
        AppFrameWork.HtmlTable BC_1_2_HTML_Table = new AppFrameWork.HtmlTable("BC_1_2 Packet List", 100, 0, 0, 2, "");
        AppFrameWork.HtmlTable MFI_HTML_Table = new AppFrameWork.HtmlTable("Custom OEM Tests Packet List", 100, 0, 0, 2, "");

        bool MOI_PD3 = false;
        bool MOI_QC4 = false;
        bool MOI_SPT = false;
        bool MOI_PD2 = false;
        bool MOI_TBT = false;
        bool MOI_DET = false;
        bool MOI_FUN = false;
        bool MOI_DP = false;
        bool MOI_QC3 = false;
        bool MOI_PD_Merged = false;
        bool MOI_MFi = false;
        bool MOI_BC_1_2 = false;
        int m_TestResultSlNo = 1;
        public BRIVATRA_Report_Module()
        {
            
            // All lookups share one try block, so an exception stops the remaining assignments.
            // Fields set before the failure keep their new values, and the rest keep their
            // defaults, including an empty m_ReportLocation.
            try
            {
                // HostRef is assigned first because the report-folder line and the error logging
                // in UpdateInputProperties depend on it.
                HostRef = FWAppObj.FWHost;
                StrManufactureTxt = ModuleHelper.VIFInfo_VIF_Port1.GetVIFValueFromElement(PDVendorInfoFields.VENDOR_NAME).VIFSpecValueDesc;
                // Model number is read from the MODEL_PART_NUMBER field.
                StrModalNoTxt = ModuleHelper.VIFInfo_VIF_Port1.GetVIFValueFromElement(PDVendorInfoFields.MODEL_PART_NUMBER).VIFSpecValueDesc.ToString();
                // The serial-number field takes the decoded description of PRODUCT_REVISION,
                // whereas the manufacturer field takes the spec description.
                StrSerialNoTxt = ModuleHelper.VIFInfo_VIF_Port1.GetVIFValueFromElement(PDVendorInfoFields.PRODUCT_REVISION).VIFDecodeValueDesc;
                // The fallback checks the decoded vendor name. For example, an empty decoded name
                // replaces the spec text from the line above with the DUT's declared name.
                if (ModuleHelper.VIFInfo_VIF_Port1.GetVIFValueFromElement(PDVendorInfoFields.VENDOR_NAME).VIFDecodeValueDesc == "")
                {
                    StrManufactureTxt = ModuleHelper.DUTType.DeclaredName();
                }
                // The report folder is the AppDataFolder text followed directly by Report\, so no
                // separator is inserted between them.
                m_ReportLocation = HostRef.AppDataFolder + "Report\\";

            }
            catch (Exception ex)
            {

            }
        }
       public bool Geneate_Report()
        {
            // Starts false and is set to true only when both copy steps complete.
            bool retValue = false;
            try
            {
                // copyDeviceinfo runs before copyPowerinfo. If copyDeviceinfo throws,
                // copyPowerinfo is skipped.
                copyDeviceinfo();
                copyPowerinfo();
                retValue = true;

            }

            catch (Exception ex)
            {
                // Any exception from either copy step ends up here, so the caller sees false and
                // no exception.
                retValue = false;
            }

            
            return retValue;
        }
       

        /// <summary>
        /// Reports the parameters are updated to latest values
        /// </summary>
        /// <returns></returns>
        public bool UpdateInputProperties()
        {
            try
            {

                // These resets clear any packet chosen earlier, so the next report starts with no
                // packet selected at index 0.
                m_iSelectedPktIndex = 0;
                m_IsPacketSelected = false;
            

                return true;

            }
            catch (Exception ex)
            {
                // Logs the error through HostRef. If HostRef stayed null because the constructor
                // failed early, this logging call cannot run.
                HostRef.WriteToDebugLogger(DebugModeType.ERROR, "BRIVATRA_Report_Module : UpdateInputProperties() - ", ex);
                return false;
            }
        }
   }
}
