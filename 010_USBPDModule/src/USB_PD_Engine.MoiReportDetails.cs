/*
 * Fills the engine's shared report fields in ModuleHelper from the host property bag, ahead of
 * building a MOI report. UpdateStaticVariable_MOI_Report_Details first copies the common test
 * configuration flags. It then runs the per-test update for each test group that the report object
 * marks as selected. Last, it resolves manufacturer, model number, serial number, lab, save path,
 * engineer and remarks. Most of these prefer the dialog entry and fall back to a port-1 VIF value
 * or a fixed placeholder.
 */
using System;
using System.IO;
using AppFrameWork;
using C2MoiConfigurations = AppFrameWork.C2MoiConfigurations;
using System.Collections.Generic;
using System.Windows.Forms;


using TestCaseHelper;

namespace USB_PDModule
{
    /// <summary>
    /// 
    /// USB-PD Engine
    /// 
    /// </summary>
    /// 
    
    public partial class USB_PD_Engine
    {
        /// <summary>
        /// Returns 1 on success and -1 if any step threw; fields assigned before the exception keep
        /// their new values, so a failed call can leave the report details half updated.
        /// </summary>
        public int UpdateStaticVariable_MOI_Report_Details()
        {
            int functionReturnStatus = 1;

            try
            {
                UpdateCommonTestCaseConfiguration();

                //Update dev. specific details for all selected MOIs
                foreach (PDAppMode testCaseeID in ModuleHelper.AllMoiTestList.Keys)
                {                   
                    List<TestCaseDetails> TcDetails = new List<TestCaseDetails>();
                    // Keys come from the same dictionary, so the lookup finds an entry and
                    // replaces the list created on the line above.
                    ModuleHelper.AllMoiTestList.TryGetValue(testCaseeID, out TcDetails);
                    // Only groups the report object counts as selected get their specific details
                    // updated; the others keep whatever static values they already had.
                    bool ITestCaseExecuted = objtesterComm.objReport.IsMOI_Selected(TcDetails);
                    if (ITestCaseExecuted == true)
                    UpdateStaticVaribale_Only_Selected(testCaseeID);
                }              

                dynamic Manufacturer_Name = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.PDMainMoiVendorInfoDlgManufacturer);
                string CommonManufacturer = ModuleHelper.VIFInfo_VIF_Port1.GetVIFValueFromElement(PDVendorInfoFields.VENDOR_NAME).VIFSpecValueDesc;
                // The property value is dynamic, so this comparison is resolved at run time; when
                // both the dialog entry and the VIF vendor name are empty, Manufacturer keeps its
                // earlier value.
                if (Manufacturer_Name!="")
                {
                    ModuleHelper.Manufacturer = Manufacturer_Name;                  
                }
                else if(CommonManufacturer != "")
                {
                    ModuleHelper.Manufacturer = CommonManufacturer;
                }

                dynamic Model_Number = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.PDMainMoiVendorInfoDlgModelNumber);
                // The model number falls back to the VIF product revision field, not a model
                // field.
                string CommonModel_Number = ModuleHelper.VIFInfo_VIF_Port1.GetVIFValueFromElement(PDVendorInfoFields.PRODUCT_REVISION).VIFSpecValueDesc;
                if (Model_Number != "")
                {
                    ModuleHelper.ModelNumber = Model_Number;                   
                }
                else if(CommonModel_Number!="")
                {
                    ModuleHelper.ModelNumber = CommonModel_Number;
                }

                dynamic Serial_Number = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.PDMainMoiVendorInfoDlgSerialNumber);
                // The serial number falls back to the VIF TID field.
                string CommonSerialNo = ModuleHelper.VIFInfo_VIF_Port1.GetVIFValueFromElement(PDVendorInfoFields.TID).VIFSpecValueDesc;
                if (Serial_Number != "")                 
                {
                    ModuleHelper.RG_SerialNumber = Serial_Number;                  
                }
                else if(CommonSerialNo != "")
                {
                    ModuleHelper.RG_SerialNumber = CommonSerialNo;
                }

                dynamic TestLab_Name = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.PDMainMoiTestReportDlgTestLab);
                // Test lab and save path have no fallback, so an empty dialog entry leaves the
                // earlier value in place.
                if (TestLab_Name!="")
                {
                   
                    ModuleHelper.TestLab = TestLab_Name;                    
                }

                //Report Save Path

                dynamic SavingPath = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.PDMainMoiTestReportDlgReportSavePath);
                if (SavingPath != "")
                {

                        ModuleHelper.ReportSavingPath = SavingPath;                   
                }

                dynamic TestEngineer_Name = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.PDMainMoiTestReportDlgTestEngineer);
                // Engineer and remarks get a fixed placeholder when empty, so after this method
                // they are never blank strings.
                if (TestEngineer_Name != "")
                {

                    ModuleHelper.TestEngineer = TestEngineer_Name;
                }
                else ModuleHelper.TestEngineer = "Test_Engineer";

                dynamic Remark_Name = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.MOITestReportDlgRemarks);
                if (Remark_Name != "")
                {

                    ModuleHelper.Remarks = Remark_Name;
                }
                else ModuleHelper.Remarks= "Remarks";

            }
            catch (Exception ex)
            {
                // The full exception text goes to the debug log with the engine prefix, and the
                // caller only sees the -1 status.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB_PD_Engine -->>" + ex.ToString());
                functionReturnStatus = -1;
            }


            return functionReturnStatus;
        }      
        /// <summary>
        /// Copies the popup, timer, live-update and rerun settings from the common test
        /// configuration dialog; if that property is null, the flags keep their earlier values and
        /// only an information-level warning is logged.
        /// </summary>
        private static void UpdateCommonTestCaseConfiguration()
        {
            AppFrameWork.C2MoiConfigurations.CommonTestConfiguration CommonTestCaseConfigurationDetails = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.PDMainMoiCommonTestConfigDlg);
            if (CommonTestCaseConfigurationDetails != null)
            {
                ModuleHelper.bIsAllPopDisabled = CommonTestCaseConfigurationDetails.IsDisableAllPopupChecked;
                ModuleHelper.TC_PopUpTimer = CommonTestCaseConfigurationDetails.DefaultTimerForPopup;
                ModuleHelper.IsUILiveUpdate = CommonTestCaseConfigurationDetails.IsLiveUpdateChecked;
                ModuleHelper.IsRerunEnabled = CommonTestCaseConfigurationDetails.IsReRunSelected;
            }
            else
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "Warning : Common test case configuration is not updated");
            }
        }
    }
}
