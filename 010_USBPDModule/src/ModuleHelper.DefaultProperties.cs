/*
 * Registers the module's property entries with the host's shared property bag and provides
 * calibration and formatting helpers for ModuleHelper. AssignDefaultProperyValues adds its entries
 * one after another inside a single try, so the bag holds these keys only once it has run, and an
 * exception stops the remaining additions. FindChannelSlope and FindCurrentInitialOffset both scan
 * the ADC calibration counts in PD_Helper.BoardCaliData, BANK1_CalData first and then
 * BANK2_CalData, so a match in the second bank replaces one from the first. GetMaxRepeatedCount
 * picks the most frequent value of a list, and the remaining methods build date, time and
 * file-name strings. Most methods log failures through FWAppObj.FWHost.WriteToDebugLogger instead
 * of throwing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing.Imaging;
using PropertyItem = AppFrameWork.PropertyItem;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Xml.Serialization;
using Application = System.Windows.Application;
using AppFrameWork;
using C2MoiConfigurations = AppFrameWork.C2MoiConfigurations;
using BeltaRex.SysData;
using ChannelElement = CalibLibrary.DecoderBaseClass.Model.ChannelElement;
using SelvaDex;
using Flir.Atlas.Live.Device;
using BeltaRex;
using System.Reflection;
using Flir.Atlas.Live.Discovery;
using Flir.Atlas.Live;
using Flir.Atlas.Image;
using System.Diagnostics.Eventing.Reader;
using System.Management;
using Brivatra.Core.FilesManager;
using AppFrameWork.WebAppModels;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Http.Features;
using AppFrameWork.C2MoiConfigurations;
using static AppFrameWork.C2MoiConfigurations.MfiChargerConfiguration;
using static AppFrameWork.C2MoiConfigurations.TbtConfiguration;
using static AppFrameWork.C2MoiConfigurations.SptConfiguration;

namespace USB_PDModule
{
    /// <summary>
    /// This class assigning default properties of logic
    /// </summary>
    public static partial class ModuleHelper
    {
        /// <summary>
        /// Default values for all current module properties based 
        /// USB care user interface DLL
        /// </summary>
        public static void AssignDefaultProperyValues(string appRoot)
        {
            // One try covers every registration. If an AddProperty call throws, the entries before
            // it stay in the bag, the ones after it are never added, and the catch at the end only
            // logs.
            try
            {
                // Each Property is built from the key, its declared runtime type and two values.
                // For every enum, string, int and bool entry except HardwareInitializationStatus,
                // the two values are equal; only reference-type entries pair differing objects or
                // null.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                   PropertyItem.AssignedIp,
                   typeof(IPConfigType),
                   IPConfigType.Dynamic,
                  IPConfigType.Dynamic));

                // The connection status starts as Disconnected.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                   PropertyItem.ConnStatus,
                   typeof(C2HWConnStatus),
                   C2HWConnStatus.Disconnected,
                   C2HWConnStatus.Disconnected));

                // The serial number and the identity strings after it start as empty strings
                // rather than null, so readers that concatenate or compare them get an empty
                // string.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                   PropertyItem.SerialNumber,
                   typeof(string),
                   "",
                   ""));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                  PropertyItem.QuickPassString,
                  typeof(string),
                  "",
                  ""));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                   PropertyItem.ProductName,
                   typeof(string),
                   "",
                   ""));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                   PropertyItem.BdayDetails,
                   typeof(string),
                   "",
                   ""));

                // The licence map starts as a new empty dictionary, while its second value is
                // null. The configuration objects registered further down follow the same pattern
                // of a fresh instance paired with null.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                   PropertyItem.Licence,
                   typeof(Dictionary<C2_hardwareLicense, LicenseType>),
                   new Dictionary<C2_hardwareLicense, LicenseType>(),
                   null));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                   PropertyItem.initialization_error,
                   typeof(string),
                   "",
                   ""));
                // Two separate empty lists are created, so adding to the list held as one value
                // does not change the other.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                  PropertyItem.APDOsupported,
                  typeof(List<string>),
                  new List<string>(),
                  new List<string>()));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                   PropertyItem.ConfigurationMismatchChkStatus,
                   typeof(bool),
                   false,
                   false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                   PropertyItem.CurrentPdoInfo,
                   typeof(string),
                   "",
                   ""));

                // SelctedTestcaseType is typed TestCable, not a test-case enum, and starts at
                // Cable1 like SelectedTestCableType below; the two keys are independent entries.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                  PropertyItem.SelctedTestcaseType,
                  typeof(TestCable),
                  TestCable.Cable1,
                  TestCable.Cable1));

                // CurrentTestcaseType and DeviceTypeSelected both start at DeviceTypeInput.UFP,
                // and AttachedDeviceType and DeviceTypeForManual both start at
                // USBPDDeviceType.None. Each is its own key, so changing one leaves the others
                // untouched.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                  PropertyItem.CurrentTestcaseType,
                  typeof(DeviceTypeInput),
                  DeviceTypeInput.UFP,
                  DeviceTypeInput.UFP));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                  PropertyItem.AttachedDeviceType,
                  typeof(USBPDDeviceType),
                  USBPDDeviceType.None,
                  USBPDDeviceType.None));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                  PropertyItem.VisitedTestCase,
                  typeof(string),
                  "",
                  ""));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                  PropertyItem.SelectedTestCableType,
                  typeof(TestCable),
                  TestCable.Cable1,
                  TestCable.Cable1));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                  PropertyItem.DeviceTypeSelected,
                  typeof(DeviceTypeInput),
                  DeviceTypeInput.UFP,
                  DeviceTypeInput.UFP));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                  PropertyItem.DeviceTypeForManual,
                  typeof(USBPDDeviceType),
                  USBPDDeviceType.None,
                  USBPDDeviceType.None));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.VisitedManualTestcase,
                 typeof(string),
                 "",
                 ""));

                // Like the list entries, this capability model gets two distinct instances.
                // ProductCapability_ProductCapabilityProps near the end instead pairs a new model
                // with null.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.OsTypeSupportedModelNumber,
                 typeof(ProductCapabilityModel),
                 new ProductCapabilityModel(),
                 new ProductCapabilityModel()));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.OsTypeSupportedModelEnable,
                 typeof(bool),
                 false,
                 false));
                // The report folder is AppDataFolder with "Report" appended directly and no
                // separator inserted. A folder value ending in a separator, such as "...\Data\",
                // therefore yields "...\Data\Report".
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.ReportsFilePath,
                 typeof(string),
                 FWAppObj.FWHost.AppDataFolder + "Report",
                 FWAppObj.FWHost.AppDataFolder + "Report"));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.INI_FIleDownloadPath,
                 typeof(string),
                 "",
                 ""));
                // The firmware, boot firmware, hardware, compatibility and FPGA version strings
                // all start empty.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                PropertyItem.PD_FirmwareVersion,
                typeof(string),
                "",
                ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                PropertyItem.PD_BootFirmwareVersion,
                typeof(string),
                "",
                ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                PropertyItem.PD_HwVersion,
                typeof(string),
                "",
                ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                PropertyItem.PD_HW_CompatibilityVersion,
                typeof(string),
                "",
                ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                PropertyItem.PD_FpgaVersion,
                typeof(string),
                "",
                ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                PropertyItem.PD_FpgaBootVersion,
                typeof(string),
                "",
                ""));

                // PD_CalData and MOI_Func_Configuration further down are both
                // FunctionalConfiguration, but each gets its own instance, so they are not the
                // same object.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                PropertyItem.PD_CalData,
                typeof(C2MoiConfigurations.FunctionalConfiguration),
                new C2MoiConfigurations.FunctionalConfiguration(),
                null));

 
                // The QC3 and QC4 configurations each start as a new instance with a null second
                // value.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                  PropertyItem.QC3ConfigInfo,
                  typeof(Qc3Configuration),
                  new Qc3Configuration(),
                  null));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                  PropertyItem.QC4ConfigInfo,
                  typeof(Qc4Configuration),
                  new Qc4Configuration(),
                  null));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                PropertyItem.SPTConfigInfo,
                typeof(SptConfiguration),
                new C2MoiConfigurations.SptConfiguration(),
                null));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                PropertyItem.TBTConfigInfo,
                typeof(TbtConfiguration),
                new C2MoiConfigurations.TbtConfiguration(),
                null));


                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                PropertyItem.USBPDConfigInfo,
                typeof(USBPDfunctionalityConfiguration),
                new USBPDfunctionalityConfiguration(),
                null));


                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                PropertyItem.PDMConfigInfo,
                typeof(PDMConfiguration),
                new PDMConfiguration(),
                null));


                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                  PropertyItem.DIPConfigInfo,
                  typeof(DpAltModeConfiguration),
                  new DpAltModeConfiguration(),
                  null));


                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.DETConfigInfo,
                 typeof(DeterministicConfiguration),
                 new DeterministicConfiguration(),
                 null));
                //Configuration related to P Dubugger
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                PropertyItem.PD2_ConfigInfo,
                typeof(Pd2Configuration),
                new C2MoiConfigurations.Pd2Configuration(),
                null));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.PD3_ConfigInfo,
                 typeof(Pd3Configuration),
                 new C2MoiConfigurations.Pd3Configuration(),
                 null));


                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
               PropertyItem.CB_ConfigInfo,
               typeof(CBConfiguration),
               new C2MoiConfigurations.CBConfiguration(),
               null));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                PropertyItem.BCFunctional_ConfigInfo,
                typeof(BC_1_2_Configuration),
                new C2MoiConfigurations.BC_1_2_Configuration(),
                null));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                PropertyItem.MFIFunctional_ConfigInfo,
                typeof(MfiChargerConfiguration),
                new C2MoiConfigurations.MfiChargerConfiguration(),
                null));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                PropertyItem.MOI_Func_Configuration,
                typeof(FunctionalConfiguration),
                new C2MoiConfigurations.FunctionalConfiguration(),
                null));
                // The certification value is stored in a local first, so both values of
                // MOI_Certification_LSB are the same enum member. The local is not read anywhere
                // else.
                MoiCertification PD3_LANE_0_2_Certified = MoiCertification.TBT0_MSO0_DP0_SPT0_PD0_BC1P2_0_MFI0;
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.MOI_Certification_LSB,
                 typeof(MoiCertification),
                 PD3_LANE_0_2_Certified,
                 PD3_LANE_0_2_Certified));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.SelectedTestcaseName,
                 typeof(string),
                 "",
                 ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.LastVisitedTestCase,
                 typeof(string),
                 "",
                 ""));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                PropertyItem.CBCometBoardCalibrationValue,
                typeof(int),
                62,
                62));


                
                // The configuration and message models each get two distinct fresh instances
                // rather than a shared one or null.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.PDConfigurationModel,
                 typeof(C2ConfigurationModel),
                 new C2ConfigurationModel(),
                 new C2ConfigurationModel()));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.SendMessageModal,
                 typeof(SendMessageModal),
                 new SendMessageModal(),
                 new SendMessageModal()));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                PropertyItem.IRDropCalModal,
                typeof(IRDropCalibrationModel),
                new IRDropCalibrationModel(),
                new IRDropCalibrationModel()));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                PropertyItem.RequestMessageModal,
                typeof(RequestMessageModal),
                new RequestMessageModal(),
                new RequestMessageModal()));

                // The five-port testing configuration list starts empty for both values, as two
                // separate lists.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                PropertyItem.FiveTestingConfigModal,
                typeof(List<FivePortTestingConfigModel>),
                new List<FivePortTestingConfigModel>(),
                new List<FivePortTestingConfigModel>()));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.BatteryBoardTestCapsule,
                 typeof(string),
                 "",
                 ""));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                PropertyItem.CommonConfigInfo,
                typeof(CommonTestConfiguration),
                new C2MoiConfigurations.CommonTestConfiguration(),
                null));

                // The flags for retrieved data, DP HPD information, device activity, DP status and
                // loop completion all start false.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                PropertyItem.CompleteDataRetrieved,
                typeof(bool),
                false,
                false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.DpHpdInformationStatus,
                 typeof(bool),
                 false,
                 false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.PdDeviceActive,
                 typeof(bool),
                 false,
                 false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.DpStatus,
                 typeof(bool),
                 false,
                 false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.IsLoopCompleted,
                 typeof(bool),
                 false,
                 false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.LoopCount,
                 typeof(int),
                 2,
                 2));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.CurrentLoopNumber,
                 typeof(int),
                 10,
                 10));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.CommonCurrentLoopNumber,
                 typeof(int),
                 -9,
                 -9));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.RepeatFailedTest,
                 typeof(bool),
                 false,
                 false));

                // Runs of the controller self-test per request (AppController.GetControllerSelfTest).
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.RepeatNum,
                 typeof(int),
                 1,
                 1));

                // Tester details the engine copies to ModuleHelper (UpdateStaticVariable_Port_Details):
                // an empty value leaves the copied field as it is.
                foreach (PropertyItem item in new[] { PropertyItem.OBTIPAddress, PropertyItem.FWVersion, PropertyItem.EloadVersion,
                    PropertyItem.OBTCOMPort, PropertyItem.TesterStatus, PropertyItem.BoardInformation })
                    FWAppObj.FWHost.PropertyBag.AddProperty(new Property(item, typeof(string), "", ""));
                // Vendor and report dialog fields the engine copies to ModuleHelper before a run: empty leaves them as they are.
                foreach (PropertyItem item in new[] { PropertyItem.PDMainMoiVendorInfoDlgManufacturer, PropertyItem.PDMainMoiVendorInfoDlgModelNumber,
                    PropertyItem.PDMainMoiVendorInfoDlgSerialNumber, PropertyItem.PDMainMoiTestReportDlgTestLab, PropertyItem.PDMainMoiTestReportDlgReportSavePath,
                    PropertyItem.PDMainMoiTestReportDlgTestEngineer, PropertyItem.MOITestReportDlgRemarks })
                    FWAppObj.FWHost.PropertyBag.AddProperty(new Property(item, typeof(string), "", ""));
                // IpConfigType is a separate key from AssignedIp, which is registered first,
                // though both start as IPConfigType.Dynamic.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.IpConfigType,
                 typeof(IPConfigType),
                 IPConfigType.Dynamic,
                 IPConfigType.Dynamic));

                // The TBT resistances are the built-in ones unless TBTData.json is to be read; the Gen2 default gradient offset is off.
                foreach (PropertyItem item in new[] { PropertyItem.IS_TAKE_TBT_RESISTANCE_DATA_FROM_JSON, PropertyItem.IS_GEN2_DEF_GRAD_OFF_VAL })
                    FWAppObj.FWHost.PropertyBag.AddProperty(new Property(item, typeof(bool), false, false));

                // Compliance mode, on by default as the port configuration has it: the reports' application mode.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.PC_IsCompliaceMode,
                 typeof(bool),
                 true,
                 true));

                // Report layout of the detailed results: the test tree unless a compliance report is asked for.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.IsComplainceTestReport,
                 typeof(bool),
                 false,
                 false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.CurrentTriggerValue,
                 typeof(int),
                 1,
                 1));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.SelectedTriggerSetting,
                 typeof(bool),
                 false,
                 false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.PreviouslyFailed,
                 typeof(bool),
                 false,
                 false));

                // HardwareInitializationStatus is the only bool entry whose two values differ:
                // false first, true second.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.HardwareInitializationStatus,
                 typeof(bool),
                 false,
                 true));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.IsAppModeCTS,
                 typeof(bool),
                 false,
                 false));

                // The PD state starts as PdState.UnInitialized.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.USB_PDStates,
                 typeof(PdState),
                 PdState.UnInitialized,
                 PdState.UnInitialized));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.CommonTestSelectStatus,
                 typeof(bool),
                 false,
                 false));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.ShowCommonTestMessage,
                 typeof(bool),
                 false,
                 false));

                // The BC, MFi, SPT and MSO enable flags start true, unlike most other bool entries
                // here.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.BCSwitchOn,
                 typeof(bool),
                 true,
                 true));

                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                PropertyItem.MFiEnableStatus,
                typeof(bool),
                true,
                true));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                PropertyItem.SPTEnableStatus,
                typeof(bool),
                true,
                true));
                // The source reset status is stored as the int 1, while its sink counterpart below
                // is a bool. Code reading the two keys must therefore cast them to different
                // types.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
               PropertyItem.Pd3_SourceDeviceResetStatus,
               typeof(int),
               1,
               1));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
               PropertyItem.Pd3_SinkDeviceResetStatus,
               typeof(bool),
               true,
               true));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
               PropertyItem.Pd3_UnknownSinkDevicePresenceStatus,
               typeof(bool),
               false,
               false));
                // The sudden ACP off status is also an int, starting at 0.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                PropertyItem.Pd3_SuddenAcpOffStatus,
                typeof(int),
                0,
                0));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                PropertyItem.MsoEnableStatus,
                typeof(bool),
                true,
                true));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.PowerCyclePortStatus,
                 typeof(bool),
                 false,
                 false));
                // Read by the decode engine for every message: graphical view and CC assertion
                // timer rows start off, the last PDM state starts as a fresh configuration.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.IsGraphicalView_ENABLED,
                 typeof(bool),
                 false,
                 false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.TIMER_CC_ASSERT,
                 typeof(bool),
                 false,
                 false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(
                 PropertyItem.AA_LASTSTATE_CONFIG,
                 typeof(C2MoiConfigurations.PDMConfiguration),
                 new C2MoiConfigurations.PDMConfiguration(),
                 null));
                // The product capability page and the test list filter start from the shipped
                // defaults: both ports "Provider Only" without a VIF, every certification shown.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.ProductCapability_ProductCapabilityProps,
                 typeof(ProductCapabilityModel), new ProductCapabilityModel(), null));
                // Single execution mode starts off.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.ProductCapability_IsExecutionModeSingle, typeof(bool), false, false));
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.DeviceType_P1,
                 typeof(USBPDDeviceType), USBPDDeviceType.Provider_Only, USBPDDeviceType.Provider_Only));
                // MoiCertificationType starts at All_Cert. It is a different key, holding a
                // different member, from MOI_Certification_LSB above.
                FWAppObj.FWHost.PropertyBag.AddProperty(new Property(PropertyItem.MoiCertificationType,
                 typeof(MoiCertification), MoiCertification.All_Cert, MoiCertification.All_Cert));
            }
            catch (Exception e)
            {
                // The logged text joins the method name with the exception's string form. Nothing
                // is retried or rethrown, so the method returns normally whether registration
                // finished or stopped part way.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "AssignDefaultProperyValues() -->>" + e, DebLogIdentifier.None);
            }
        }

        /// <summary>
        /// Find the slope for calibrated data 
        /// </summary>
        /// <param name="eloadChannel"></param>
        /// <param name="iSlop"></param>
        /// <param name="vSlop"></param>
        /// <param name="lSADC_ChannelVoltage"></param>
        /// <param name="lSADC_ChannelCurrent"></param>
        public static void FindChannelSlope(EloadChannel eloadChannel, ref double iSlop, ref double vSlop, LSADC_Channel lSADC_ChannelVoltage, LSADC_Channel lSADC_ChannelCurrent)
        {
            // Any exception is logged and leaves iSlop and vSlop as last assigned. That includes
            // an index out of range when a matched channel has fewer than five calibration points.
            try
            {
                // Keys and channels are compared as ints, and both channel checks run for every
                // BANK1 entry. A channel with no matching key in either bank leaves its ref
                // argument with the caller's value.
                foreach (var item in PD_Helper.BoardCaliData.BANK1_CalData)
                {
                    //Find slope for current
                    if ((int)item.Key == (int)lSADC_ChannelCurrent)
                    {
                        // The ADC counts are copied in CalData's enumeration order. The formulas
                        // below read only indices 0 to 4 but divide by Length - 1, so points
                        // beyond the fifth only enlarge the divisor.
                        int[] iList = new int[item.Value.CalData.Count];
                        int k = 0;
                        // Math.Abs in the formulas below makes each gap positive whether the
                        // counts rise or fall along the calibration points.
                        foreach (ChannelElement data in item.Value.CalData.Select(c => c.Value))
                        {
                            iList[k] = data.ADCCount;
                            k++;
                        }
                        // Eload1_Load1 uses one fixed weighting of the four successive count gaps,
                        // and every other channel uses another. The weights are constants in the
                        // code, not derived from the data.
                        if (eloadChannel == EloadChannel.Eload1_Load1)
                        {
                            // Only the two middle gaps are halved, because division binds tighter
                            // than addition. Example: counts 100, 300, 500, 700 and 900 give gaps
                            // of 200 each, so the slope is (200 + 100 + 100 + 200) / 4 = 150.
                            iSlop = (Math.Abs(iList[0] - iList[1]) + Math.Abs(iList[1] - iList[2]) / (double)2
                            + Math.Abs(iList[2] - iList[3]) / (double)2 + Math.Abs(iList[3] - iList[4])) / (iList.Length - 1);
                        }
                        else
                        {
                            // Here the last two gaps are halved. The sum is divided by Length - 1
                            // and then multiplied by 4, since / and * evaluate left to right. With
                            // the same counts: (200 + 200 + 100 + 100) / 4 * 4 = 600.
                            iSlop = (Math.Abs(iList[0] - iList[1]) + Math.Abs(iList[1] - iList[2])
                            + Math.Abs(iList[2] - iList[3]) / (double)2 + Math.Abs(iList[3] - iList[4]) / (double)2)
                                /
                            (iList.Length - 1) * 4;
                        }
                    }

                    //Find slope for voltage
                    if ((int)item.Key == (int)lSADC_ChannelVoltage)
                    {
                        // Voltage counts are gathered the same way. One entry fills both slopes if
                        // both channel arguments name its key.
                        int[] vList = new int[item.Value.CalData.Count];
                        int p = 0;
                        foreach (ChannelElement data in item.Value.CalData.Select(c => c.Value))
                        {
                            vList[p] = data.ADCCount;
                            p++;
                        }

                        // The voltage weights differ from the current ones and again depend only
                        // on whether the channel is Eload1_Load1.
                        if (eloadChannel == EloadChannel.Eload1_Load1)
                        {
                            // Each gap has its own divisor: 4 for the first and 5 for the next
                            // three. Example: counts 0, 400, 900, 1400 and 1900 give gaps 400,
                            // 500, 500 and 500, so the slope is (100 + 100 + 100 + 100) / 4 = 100.
                            vSlop = (Math.Abs(vList[0] - vList[1]) / (double)4 + Math.Abs(vList[1] - vList[2]) / (double)5 +
                                Math.Abs(vList[2] - vList[3]) / (double)5 + Math.Abs(vList[3] - vList[4]) / (double)5) /
                                (vList.Length - 1);
                        }
                        else
                        {
                            // The divisors here are 1, 4, 2 and 3, and the average is then
                            // doubled. Example: counts 0, 100, 500, 700 and 1000 give gaps 100,
                            // 400, 200 and 300, so the slope is (100 + 100 + 100 + 100) / 4 * 2 =
                            // 200.
                            vSlop = (Math.Abs(vList[0] - vList[1]) +
                                Math.Abs(vList[1] - vList[2]) / (double)4 +
                                Math.Abs(vList[2] - vList[3]) / (double)2 +
                                Math.Abs(vList[3] - vList[4]) / (double)3) / (vList.Length - 1) * 2;
                        }
                    }
                }

                // BANK2 is scanned with the same formulas after BANK1, so a matching key here
                // overwrites any slope already found in BANK1.
                foreach (var item in PD_Helper.BoardCaliData.BANK2_CalData)
                {
                    //Find slope for current
                    if ((int)item.Key == (int)lSADC_ChannelCurrent)
                    {
                        int[] iList = new int[item.Value.CalData.Count];
                        int k = 0;
                        foreach (ChannelElement data in item.Value.CalData.Select(c => c.Value))
                        {
                            iList[k] = data.ADCCount;
                            k++;
                        }
                        if (eloadChannel == EloadChannel.Eload1_Load1)
                        {
                            iSlop = (Math.Abs(iList[0] - iList[1]) + Math.Abs(iList[1] - iList[2]) / (double)2
                            + Math.Abs(iList[2] - iList[3]) / (double)2 + Math.Abs(iList[3] - iList[4])) / (iList.Length - 1);
                        }
                        else
                        {
                            iSlop = (Math.Abs(iList[0] - iList[1]) + Math.Abs(iList[1] - iList[2])
                            + Math.Abs(iList[2] - iList[3]) / (double)2 + Math.Abs(iList[3] - iList[4]) / (double)2)
                                /
                            (iList.Length - 1) * 4;
                        }
                    }

                    //Find slope for voltage
                    if ((int)item.Key == (int)lSADC_ChannelVoltage)
                    {
                        int[] vList = new int[item.Value.CalData.Count];
                        int p = 0;
                        foreach (ChannelElement data in item.Value.CalData.Select(c => c.Value))
                        {
                            vList[p] = data.ADCCount;
                            p++;
                        }

                        if (eloadChannel == EloadChannel.Eload1_Load1)
                        {
                            vSlop = (Math.Abs(vList[0] - vList[1]) / (double)4 + Math.Abs(vList[1] - vList[2]) / (double)5 +
                                Math.Abs(vList[2] - vList[3]) / (double)5 + Math.Abs(vList[3] - vList[4]) / (double)5) /
                                (vList.Length - 1);
                        }
                        else
                        {
                            vSlop = (Math.Abs(vList[0] - vList[1]) +
                                Math.Abs(vList[1] - vList[2]) / (double)4 +
                                Math.Abs(vList[2] - vList[3]) / (double)2 +
                                Math.Abs(vList[3] - vList[4]) / (double)3) / (vList.Length - 1) * 2;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The log entry joins the method name to the exception text. Nothing is rethrown,
                // so the caller receives whatever values the ref parameters held when the error
                // occurred.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e);
            }
        }

        /// <summary>
        /// Returns the first ADC count in the given current channel's calibration data. BANK2 is
        /// checked after BANK1, so a match there wins, and 0 comes back when neither bank has the
        /// channel.
        /// </summary>
        public static double FindCurrentInitialOffset(LSADC_Channel lSADC_ChannelCurrent)
        {
            // Zero is returned when no bank has the channel, when the matching CalData is empty,
            // or when an exception occurs before any assignment.
            double initialADCCount = 0;
            try
            {
                foreach (var i in PD_Helper.BoardCaliData.BANK1_CalData)
                {
                    if ((int)i.Key == (int)lSADC_ChannelCurrent)
                    {
                        // The inner loop takes only the first value in CalData's enumeration order
                        // and then breaks.
                        foreach (ChannelElement data in i.Value.CalData.Select(c => c.Value))
                        {
                            initialADCCount = data.ADCCount;
                            break;
                        }
                        // Stops the BANK1 scan at the first key match; the BANK2 loop still runs
                        // afterwards.
                        break;
                    }
                }

                // BANK2 is read with the same first-match logic, so its count replaces the one
                // from BANK1.
                foreach (var i in PD_Helper.BoardCaliData.BANK2_CalData)
                {
                    if ((int)i.Key == (int)lSADC_ChannelCurrent)
                    {
                        foreach (ChannelElement data in i.Value.CalData.Select(c => c.Value))
                        {
                            initialADCCount = data.ADCCount;
                            break;
                        }
                        break;
                    }
                }
            }

            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e);
            }
            return initialADCCount;
        }

        /// <summary>
        /// Returns the most frequent value in the list and reports its count through max_count. On
        /// a tie the smallest value wins, because the values are sorted ascending and a later run
        /// must be strictly longer. Example: 5, 3, 5, 3, 7 sorts to 3, 3, 5, 5, 7 and returns 3
        /// with max_count 2. With no try block here, a null list's exception reaches the caller.
        /// </summary>
        public static uint GetMaxRepeatedCount(List<uint> values, out int max_count)
        {
            // max_count is set before the empty check, so an empty list returns 0 with max_count
            // 1. That is the same count a list of all-distinct values reports.
            max_count = 1;
            if (values.Count <= 0) return 0;

            // Sorting a copy leaves the caller's list order unchanged and puts equal values next
            // to each other, so runs can be counted.
            uint[] valueArray = values.ToArray();
            Array.Sort(valueArray);

            // The first, smallest element is the answer when no run is longer than 1, as with
            // all-distinct values.
            uint best_element = valueArray[0];
            int last_element_count = 1;

            for (int a = 1; a < valueArray.Length; a++)
            {
                // A run ends only when the next value differs, and its length is compared only at
                // that point.
                if (valueArray[a] == valueArray[a - 1]) last_element_count += 1;
                else
                {
                    // Strict greater-than keeps the earlier, smaller value when run lengths are
                    // equal.
                    if (last_element_count > max_count)
                    {
                        max_count = last_element_count;
                        best_element = valueArray[a - 1];
                    }
                    last_element_count = 1;
                }
            }
            // Check on the highest constant in Array.
            if (last_element_count > max_count)
            {
                // The last run never meets a differing value inside the loop, so it is compared
                // here. For example, 1, 2, 2 ends the loop with the run of 2s still open and
                // returns 2 with max_count 2.
                max_count = last_element_count;
                best_element = valueArray[valueArray.Length - 1];
            }
            return best_element;
        }
        public static string GetTemperatureDataFileName()
        {
            // Prefixes the text returned by GetCurrentDateAndTime with "Temperature_Data_"; no
            // extension is added here.
            return "Temperature_Data_" + GetCurrentDateAndTime();
        }
        /// <summary>
        /// Builds an hour, minute, second and millisecond label without zero padding, so
        /// 9:05:03.007 becomes "9h:5m:3s:7mSec".
        /// </summary>
        public static string GetTimeWithMilliSec(DateTime currentDateTime)
        {
            // Starts empty, which is what comes back if the formatting throws.
            string currentDate = string.Empty;
            try
            {
                // The hour comes from DateTime.Hour, so it is on the 0 to 23 scale with no AM or
                // PM marker.
                currentDate = currentDateTime.Hour.ToString() + "h:" + currentDateTime.Minute.ToString()
                    + "m:" + currentDateTime.Second.ToString() + "s:" + currentDateTime.Millisecond.ToString() + "mSec";

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.None);
            }

            return currentDate;
        }

        /// <summary>
        /// Joins day, month and year with "/" in day-first order without padding, so day 7 of month
        /// 4 gives "7/4/" followed by the year.
        /// </summary>
        public static string GetCurrentDate(DateTime currentDateTime)
        {
            // Starts empty, which is returned only if the try block throws.
            string currentDate = string.Empty;
            try
            {
                currentDate = currentDateTime.Day.ToString() + "/" + currentDateTime.Month.ToString()
                    + "/" + currentDateTime.Year.ToString();

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.None);
            }

            return currentDate;
        }
    }
}
