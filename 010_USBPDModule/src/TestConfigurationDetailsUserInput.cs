/*
 * Applies test-setup input from the user to shared state: VIF models, uploaded VIF files, product
 * capability, per-port cables and device types, and per-MOI configuration objects. Almost all
 * results are written to static ModuleHelper fields or to FWAppObj.FWHost.PropertyBag rather than
 * returned. Ports A and B feed the primary ModuleHelper models, while any other PortNumber is kept
 * as its own FivePortConfigRequirements entry in ModuleHelper.FivePortExecData. Order matters:
 * UpdateProductCapabilityDetails must store the property-bag values before ConfigrueVifInfo and
 * Update_PortDetails read them back. The DUT type and Type-C state machine come from the Port 1
 * VIF model when one is loaded, and from the user's capability choices otherwise.
 */
using AppFrameWork;
using C2MoiConfigurations = AppFrameWork.C2MoiConfigurations;
using AppFrameWork.C2MoiConfigurations;
using AppFrameWork.WebAppModels;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace USB_PDModule
{
    public class TestConfigurationDetailsUserInput
    {

        /// <summary>
        /// Taken from PD_TesterCommCfg.GetTesterCommCfgObject() in the constructor;
        /// Update_PortDetails pushes the chosen test cables into its m_StrmSrv.
        /// </summary>
        public PD_TesterCommCfg objtesterComm = null;
        /// <summary>
        /// The most recent model passed to UpdateVIFData, or an empty model until then;
        /// Update_PortDetails checks its component count to decide whether port 2 keeps a cable.
        /// </summary>
        private VIFInfoModelNew objVIFModel = null;

        public TestConfigurationDetailsUserInput()
        {
            objtesterComm = PD_TesterCommCfg.GetTesterCommCfgObject();
            objVIFModel = new VIFInfoModelNew();
        }


        /// <summary>
        /// Ports A and B load a global VIF: either a non-empty model that becomes the Port 1 or
        /// Port 2 model, or an empty model that clears everything and falls back to the user's
        /// capability settings. Any other port only updates or creates its FivePortExecData entry.
        /// All exceptions are caught and logged, so a failure part way through leaves ModuleHelper
        /// partly updated.
        /// </summary>
        public void UpdateVIFData(PortNumber PortNumber, VIFInfoModelNew VifInfo)
        {
            try
            {
                
                // Stored whether or not the model is empty, so a later Update_PortDetails sees the
                // latest component count.
                objVIFModel = VifInfo;

                if (PortNumber == PortNumber.PortA || PortNumber == PortNumber.PortB)
                {
                    // A model counts as loaded when it has at least one non-component element or
                    // one component.
                    if (VifInfo.NonComponentVIFElements.Count > 0 || VifInfo.VifComponents.Count > 0)
                    {
                        ModuleHelper.IsVIFLoaded = true;

                        // The Port 1 legacy VIF info is reset for both port A and port B loads.
                        ModuleHelper.VIFInfo_VIF_Port1.Reset_VIFInfo();
                        if (PortNumber == PortNumber.PortA)
                        {
                            ModuleHelper.GetVIFNewModel_P1 = new VIFInfoModelNew();
                        }
                        if (PortNumber == PortNumber.PortB)
                        {
                            ModuleHelper.GetVIFNewModel_P2 = new VIFInfoModelNew();
                        }

                        // The product type is read once and passed to both SVID decodes; when it
                        // is null, DecodeSVIDList returns empty lists.
                        SelvaDex.VIF_Product_Type? prodType = VifInfo.GetNonComponentVIFElements(USB_PD_Module_C2_Enums.VIF_PRODUCT_TYPE);

                        if (PortNumber == PortNumber.PortA)
                        {
                            ModuleHelper.GetVIFNewModel_P1 = VifInfo;
                            // Picks which component of the model is the compliance port and which
                            // is the secondary port, by matching each component's user port name
                            // against the Port A and Port B labels.
                            UpdateVIFPortIndex(ModuleHelper.GetVIFNewModel_P1); // Update Compliance Port Name
                            UpdateVIFPortIndex(ModuleHelper.GetVIFNewModel_P1, true); // Update Secondary Port Name
                            ModuleHelper.GetSvidList_VIFNew_P1 = DecodeSVIDList(
                                VifInfo.GetVIFComponentModel_CTS().SVIDs ,
                                prodType
                                );
                           
                            // The same decoder runs with IsCableSVIDs set to true, which switches
                            // it to the CABLE_* element keys.
                            ModuleHelper.GetCableSvidList_VIFNew_P1 = DecodeSVIDList(
                                VifInfo.GetVIFComponentModel_CTS().CableSVIDs , 
                                prodType,
                                true
                                );
                        }
                        if (PortNumber == PortNumber.PortB)
                        {
                            ModuleHelper.GetVIFNewModel_P2 = VifInfo;
                            ModuleHelper.GetSvidList_VIFNew_P2 = DecodeSVIDList(
                                VifInfo.GetVIFComponentModel_CTS().SVIDs,
                                prodType);
                            ModuleHelper.GetCableSvidList_VIFNew_P2 = DecodeSVIDList(
                                VifInfo.GetVIFComponentModel_CTS().CableSVIDs,
                                prodType,
                                true);
                        }

                        // SetUutType always reads from GetVIFNewModel_P1, so a Port B load derives
                        // the DUT type from whatever model Port 1 currently holds.
                        SetUutType(true);
                    }
                    else
                    {

                        // Empty model: both legacy infos and both new models are cleared, and
                        // IsVIFLoaded is dropped so that ConfigrueVifInfo takes the DUT type from
                        // the property bag.
                        ModuleHelper.VIFInfo_VIF_Port1.Reset_VIFInfo();
                        ModuleHelper.VIFInfo_VIF_Port2.Reset_VIFInfo();
                        ModuleHelper.GetVIFNewModel_P1.ResetVIFInfoModelNew();
                        ModuleHelper.GetVIFNewModel_P2.ResetVIFInfoModelNew();
                        ModuleHelper.IsVIFLoaded = false;


                        // The folder path is built by string concatenation, so AppDataFolder must
                        // already end with a separator for this to name the same folder that
                        // UpdateVIFFile writes to.
                        string vifFolderPath = FWAppObj.FWHost.AppDataFolder + @"VIF";

                        DirectoryInfo dirInfo = new DirectoryInfo(vifFolderPath);
                        if (dirInfo.Exists)
                        {
                            //Delete Files if exists
                            FileInfo[] oldFiles = dirInfo.GetFiles();
                            foreach (FileInfo file in oldFiles)
                            {
                                // Every file in the VIF folder is removed, not only VIF files.
                                file.Delete();
                            }
                        }

                        ConfigrueVifInfo();
                    }
                }
                else
                {
                    // Extra ports keep one FivePortConfigRequirements each; a repeated call for
                    // the same port updates that entry in place rather than adding a duplicate
                    // key.
                    if (ModuleHelper.FivePortExecData.ContainsKey(PortNumber))
                    {
                        ModuleHelper.FivePortExecData[PortNumber].UpdateVIFModel(VifInfo);
                    }
                    else
                    {
                        FivePortConfigRequirements config = new FivePortConfigRequirements();
                        config.UpdateVIFModel(VifInfo);

                        ModuleHelper.FivePortExecData.Add(PortNumber, config);
                    }
                }
            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug,
                    $"C2WebApp -> Helpers -> ControllerHelper -> UpdateVIFData {err}");
            }
        }

        /// <summary>
        /// Sets ModuleHelper.DUTType and then the Type-C state machine. In single execution mode, a
        /// loaded VIF keeps the DUT type that SetUutType derived. Otherwise, or when no VIF is
        /// loaded, the type comes from the user's DeviceType_P1 property.
        /// </summary>
        public void ConfigrueVifInfo()
        {
            bool bExecModeSingle = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.ProductCapability_IsExecutionModeSingle);
            if(bExecModeSingle)
            {
                if(!ModuleHelper.IsVIFLoaded)
                {
                    ModuleHelper.DUTType = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.DeviceType_P1);

                }
            }
            else
            {
                ModuleHelper.DUTType = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.DeviceType_P1);
            }
             
            // This runs even when a VIF is loaded; a state machine element in the Port 1 VIF still
            // overrides the result at the end of that method.
            GetType_C_State_Machine_Without_VIF(ModuleHelper.DUTType);
        }

        /// <summary>
        /// Maps a device type to a Type-C state machine. Providers map to SourceOnly, consumers to
        /// SinkOnly and DRP to DRP_StackC. Type_A_Or_C uses the state machine chosen for port A in
        /// product capability. Any other type, such as Cable or Else_UUT, keeps SRC_Or_SNK_Or_DRP.
        /// </summary>
        public void GetType_C_State_Machine_Without_VIF(USBPDDeviceType type)
        {
            if (type != USBPDDeviceType.Type_A_Or_C)
            {
                // Default for types that none of the branches below match.
                ModuleHelper.DUT_Type_C_State_Machine = SelvaDex.Type_C_State_Machine.SRC_Or_SNK_Or_DRP;
                if (type == SelvaDex.USBPDDeviceType.Provider_Only || type == SelvaDex.USBPDDeviceType.Provider_Consumer)
                {
                    ModuleHelper.DUT_Type_C_State_Machine = SelvaDex.Type_C_State_Machine.SourceOnly;
                }
                else if (type == SelvaDex.USBPDDeviceType.Consumer_Only || type == SelvaDex.USBPDDeviceType.Consumer_Provider)
                {
                    ModuleHelper.DUT_Type_C_State_Machine = SelvaDex.Type_C_State_Machine.SinkOnly;
                }
                else if (type == SelvaDex.USBPDDeviceType.DRP)
                {
                    ModuleHelper.DUT_Type_C_State_Machine = SelvaDex.Type_C_State_Machine.DRP_StackC;
                }
            }
            else
                ModuleHelper.DUT_Type_C_State_Machine = ModuleHelper.TypeCStateMachine_P1;


            // A TYPEC_STATEMACHINE element in the Port 1 model's CTS component wins over the
            // mapping above. After an empty VIF reset the element is expected to be absent, so the
            // mapping stands.
            SelvaDex.Type_C_State_Machine? type_C_StateMachine = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.TYPEC_STATEMACHINE);

            if (type_C_StateMachine != null)
                ModuleHelper.DUT_Type_C_State_Machine = (SelvaDex.Type_C_State_Machine)type_C_StateMachine;
        }

        /// <summary>
        /// Derives ModuleHelper.DUTType and the Type-C state machine. With bNewVIF the values come
        /// from the Port 1 new-format model; without it they come from VIFInfo_VIF_Port1 spec
        /// values. Exceptions are logged and leave whatever was already assigned.
        /// </summary>
        private void SetUutType(bool bNewVIF)
        {
            uint intDutType = 1;
            uint intProdType = 1;
            try
            {
                if (bNewVIF)
                {
                    SelvaDex.VIF_Product_Type? prodType = ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(USB_PD_Module_C2_Enums.VIF_PRODUCT_TYPE);
                    // The port type is read before the product-type check so that the cable case
                    // below can replace it.
                    SelvaDex.USBPDDeviceType? uutType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PD_PORT_TYPE);
                    if (prodType != null)
                    {
                        // Example: product type Admaptor_Or_Cable makes the DUT type Cable,
                        // whatever PD_PORT_TYPE says.
                        if (prodType == SelvaDex.VIF_Product_Type.Admaptor_Or_Cable)
                        {
                            uutType = SelvaDex.USBPDDeviceType.Cable;
                        }

                        if (uutType != null)
                            ModuleHelper.DUTType = (SelvaDex.USBPDDeviceType)uutType;

                        // A non-cable product with no port type element falls back to DRP; a
                        // missing product type also gives DRP in the else branch.
                        if (prodType != SelvaDex.VIF_Product_Type.Admaptor_Or_Cable && uutType == null)
                            ModuleHelper.DUTType = SelvaDex.USBPDDeviceType.DRP;
                    }
                    else
                    {
                        ModuleHelper.DUTType = SelvaDex.USBPDDeviceType.DRP;
                    }
                        

                    // Unlike GetType_C_State_Machine_Without_VIF, a VIF without a state machine
                    // element resets the value to SRC_Or_SNK_Or_DRP instead of keeping a
                    // type-based mapping.
                    SelvaDex.Type_C_State_Machine? type_C_StateMachine = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(SelvaDex.USB_PD_Module_C2_Enums.TYPEC_STATEMACHINE);

                    if (type_C_StateMachine != null)
                        ModuleHelper.DUT_Type_C_State_Machine = (SelvaDex.Type_C_State_Machine)type_C_StateMachine;
                    else
                        ModuleHelper.DUT_Type_C_State_Machine = SelvaDex.Type_C_State_Machine.SRC_Or_SNK_Or_DRP;

                }
                else
                {
                    // intDutType holds the VIF_PRODUCT_TYPE value and intProdType the PD_PORT_TYPE
                    // value; Convert.ToUInt32 throws on non-numeric text, which lands in the
                    // catch.
                    intDutType = Convert.ToUInt32(ModuleHelper.VIFInfo_VIF_Port1.GetVIFValueFromElement(PDVendorInfoFields.VIF_PRODUCT_TYPE).VIFSpecValue);
                    intProdType = Convert.ToUInt32(ModuleHelper.VIFInfo_VIF_Port1.GetVIFValueFromElement(PDVendorInfoFields.PD_PORT_TYPE).VIFSpecValue);

                    if (intDutType == 1)
                        intProdType = 5;//Cable

                    // The numeric port type is cast directly to the enum, so it relies on the VIF
                    // numbering matching USBPDDeviceType's values.
                    ModuleHelper.DUTType = (SelvaDex.USBPDDeviceType)intProdType;
                }
            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, $"Test configuration details user input -> SetUutType {err}");
            }
        }

        /// <summary>
        /// Accepts an uploaded VIF. A name containing any port's description is routed to that
        /// port's FivePortExecData entry. Any other name must resolve inside the AppData VIF
        /// folder; the folder is then emptied and the upload is written there. IsVIFLoaded and
        /// VIFFileName are set before the file is stored, even when VifFile is null or empty.
        /// </summary>
        public void UpdateVIFFile(string FileName, Microsoft.AspNetCore.Http.IFormFile VifFile)
        {
            try
            {
                bool bFivePortData = false;
                // Any port description found anywhere in the name marks it as per-port data,
                // although the port itself is later taken only from the text before the first
                // underscore.
                foreach (PortNumber PortNo in Enum.GetValues(typeof(PortNumber)))
                {
                    if (FileName.Contains(EnumHelper.GetEnumDescription(PortNo)))
                    {
                        bFivePortData = true;
                    }
                }


                string vifFolderPath = Path.Combine(FWAppObj.FWHost.AppDataFolder, @"VIF");

                // The containment check applies only to the shared upload; a null name is tested
                // as an empty string, which resolves to the folder itself and is rejected.
                if (!bFivePortData && !IsPathInsideFolder(vifFolderPath, Path.Combine(vifFolderPath, (FileName ?? ""))))
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug,
                        $"C2WebApp -> Helpers -> ControllerHelper -> UpdateVIFFile invalid file name {FileName}");
                    return;
                }

                ModuleHelper.VIFFileName = FileName;
                ModuleHelper.IsVIFLoaded = true;              

                string commonFilePath = Path.Combine(vifFolderPath, (ModuleHelper.VIFFileName ?? ""));

                if (bFivePortData)
                {
                    string[] parts = FileName.Split('_');
                    string str_PortNumber = parts[0];
                    string portVifFileName = FileName.Remove(0, str_PortNumber.Length + 1);
                    // If the prefix is not a port description, GetEnumFromDescription decides the
                    // outcome; any exception ends up in the catch below.
                    PortNumber portNumber = EnumHelper.GetEnumFromDescription<PortNumber>(str_PortNumber);

                    if (ModuleHelper.FivePortExecData.ContainsKey(portNumber))
                    {
                        ModuleHelper.FivePortExecData[portNumber].UpdateVIFFile(portVifFileName, "", VifFile);
                    }
                    else
                    {
                        FivePortConfigRequirements config = new FivePortConfigRequirements();
                        config.UpdateVIFFile(portVifFileName, "", VifFile);

                        ModuleHelper.FivePortExecData.Add(portNumber, config);
                    }
                }
                else
                {
                    // A null or zero-length upload still records the name and the loaded flag, but
                    // nothing is written and the folder is left as it was.
                    if (VifFile is not null)
                    { 
                        if (VifFile.Length > 0)
                        {
                            if (!Directory.Exists(vifFolderPath))
                            {
                                // A new folder is empty, so clearing is needed only when it
                                // already exists; only one VIF file is kept in the folder at a
                                // time.
                                Directory.CreateDirectory(vifFolderPath);
                            }
                            else
                            {
                                //Delete Files if exists
                                DirectoryInfo directoryInfo = new DirectoryInfo(vifFolderPath);
                                foreach (System.IO.FileInfo file in directoryInfo.GetFiles())
                                {
                                    file.Delete();
                                }
                            }

                            // FileMode.Create overwrites a file of the same name, although the
                            // clearing above has already removed it.
                            using (FileStream fileStream = new FileStream(commonFilePath, FileMode.Create))
                            {
                                VifFile.CopyTo(fileStream);
                                // The pause runs while the stream is still open, before the using
                                // block closes and flushes the file.
                                ModuleHelper.WaitFor(2000);
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug,
                    $"C2WebApp -> Helpers -> ControllerHelper -> UpdateVIFFile {err}");
            }
        }

        /// <summary>
        /// Returns true only for a path strictly below folderPath once both are made absolute.
        /// Example: folder "C:\App\VIF" and "C:\App\VIF\..\x.vif" resolve to "C:\App\VIF\" and
        /// "C:\App\x.vif", which fails the prefix test. "C:\App\VIF\a.vif" passes.
        /// </summary>
        private static bool IsPathInsideFolder(string folderPath, string filePath)
        {
            // The trailing separator is trimmed and then added back once, so a sibling such as
            // "C:\App\VIFX\a" cannot match the prefix "C:\App\VIF".
            string baseFull = Path.GetFullPath(folderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(filePath);
            // The length test rejects the folder itself. The comparison ignores case, which
            // matches Windows path rules.
            return fullPath.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase) && fullPath.Length > baseFull.Length;
        }

        /// <summary>
        /// Turns VIF SVID entries into PD_VI_SVIDInfo objects, one per dictionary entry in
        /// enumeration order; the int keys are not used. Element lookups that return null leave the
        /// matching field at its default. A null product type yields an empty list, regardless of
        /// the entries.
        /// </summary>
        private List<PD_VI_SVIDInfo> DecodeSVIDList(Dictionary<int, SelvaDex.VIFComplexType> svidLst, SelvaDex.VIF_Product_Type? prodType, bool IsCableSVIDs = false)
        {
            List<PD_VI_SVIDInfo> lstSVIDInfo = new List<PD_VI_SVIDInfo>();

            if (prodType != null)
            {
                // The cable keys are the defaults; the non-cable branch swaps every key, so each
                // list reads one consistent family of element names.
                SelvaDex.USB_PD_Module_C2_Enums eSVIDField = SelvaDex.USB_PD_Module_C2_Enums.CABLE_SVID_VALUE;
                SelvaDex.USB_PD_Module_C2_Enums eModeFixed = SelvaDex.USB_PD_Module_C2_Enums.CABLE_IS_MODE_FIXED;
                SelvaDex.USB_PD_Module_C2_Enums eModeMaxed = SelvaDex.USB_PD_Module_C2_Enums.CABLE_MODE_MAX;
                SelvaDex.USB_PD_Module_C2_Enums eModeMin = SelvaDex.USB_PD_Module_C2_Enums.CABLE_MODE_MIN;

                SelvaDex.USB_PD_Module_C2_Enums eModeParency = SelvaDex.USB_PD_Module_C2_Enums.CABLE_MODE_PARITY;
                SelvaDex.USB_PD_Module_C2_Enums eModeMask = SelvaDex.USB_PD_Module_C2_Enums.CABLE_MODE_MASK;

                SelvaDex.USB_PD_Module_C2_Enums eModeValue = SelvaDex.USB_PD_Module_C2_Enums.CABLE_MODE_VALUE;


                if (IsCableSVIDs == false)
                {
                    eSVIDField = SelvaDex.USB_PD_Module_C2_Enums.SVID_VALUE;
                    eModeFixed = SelvaDex.USB_PD_Module_C2_Enums.IS_MODE_FIXED;
                    eModeMaxed = SelvaDex.USB_PD_Module_C2_Enums.MODE_MAX;
                    eModeMin = SelvaDex.USB_PD_Module_C2_Enums.MODE_MIN;

                    eModeParency = SelvaDex.USB_PD_Module_C2_Enums.MODE_PARITY;
                    eModeMask = SelvaDex.USB_PD_Module_C2_Enums.MODE_MASK;

                    eModeValue = SelvaDex.USB_PD_Module_C2_Enums.MODE_VALUE;
                }

                foreach (KeyValuePair<int, SelvaDex.VIFComplexType> svidPair in svidLst)
                {
                    PD_VI_SVIDInfo svidInfo = new PD_VI_SVIDInfo();

                    SelvaDex.VIFComplexType svid_comp_val = svidPair.Value;

                    SelvaDex.VIFElementClass? eleClass = svid_comp_val.GetVifElement(eSVIDField);
                    if (eleClass != null)
                        svidInfo.SVIDValue = (int)eleClass.SpecVal;

                    SelvaDex.Status? bModeFixed = svid_comp_val.GetVifElement(eModeFixed);
                    if (bModeFixed != null)
                        svidInfo.IsModeFixed = bModeFixed == SelvaDex.Status.YES ? SelectStatus.Yes : SelectStatus.No;

                    SelvaDex.VIFElementClass? eleModeMin = svid_comp_val.GetVifElement(eModeMin);
                    if (eleModeMin != null)
                        svidInfo.iModeMin = (int)eleModeMin.SpecVal;


                    SelvaDex.VIFElementClass? eleModeMax = svid_comp_val.GetVifElement(eModeMaxed);
                    if (eleModeMax != null)
                        svidInfo.iModeMax = (int)eleModeMax.SpecVal;



                    // Modes are taken from the subfields of the first subfield of the SVID entry,
                    // so each entry is expected to carry at least one subfield.
                    SelvaDex.VIFComplexType sub_ele = svid_comp_val.VifSubFieldList[0];
                    List<PD_VI_SVIDModeInfo> lstModeInfo = new List<PD_VI_SVIDModeInfo>();
                    for (int modeIdx = 0; modeIdx < sub_ele.VifSubFieldList.Count; modeIdx++)
                    {
                        SelvaDex.VIFComplexType modeComp = sub_ele.VifSubFieldList[modeIdx];

                        PD_VI_SVIDModeInfo modeInfo = new PD_VI_SVIDModeInfo();


                        // Mode details are filled only when the fixed flag equals Status.Passed or
                        // Status.Failed; the mask is read only in the Failed case. For any other
                        // value each mode is added with default fields, so ModeList keeps one item
                        // per mode.
                        if (bModeFixed == SelvaDex.Status.Passed)
                        {

                            SelvaDex.Status? isModeEnable = modeComp.GetVifElement(eModeParency);
                            if (isModeEnable != null)
                                modeInfo.IsEnterEnabled = (SelvaDex.Status)isModeEnable;

                            SelvaDex.VIFElementClass? modeValue = modeComp.GetVifElement(eModeValue);
                            if (modeValue != null)
                                modeInfo.uiModeValue = modeValue.SpecVal;
                        }
                        else if (bModeFixed == SelvaDex.Status.Failed)
                        {

                            SelvaDex.VIFElementClass? modeMask = modeComp.GetVifElement(eModeMask);
                            if (modeMask != null)
                                modeInfo.uiModeMask = modeMask.SpecVal;


                            SelvaDex.VIFElementClass? modeValue = modeComp.GetVifElement(eModeValue);
                            if (modeValue != null)
                                modeInfo.uiModeValue = modeValue.SpecVal;

                            SelvaDex.Status? isModeEnable = modeComp.GetVifElement(eModeParency);
                            if (isModeEnable != null)
                                modeInfo.IsEnterEnabled = (SelvaDex.Status)isModeEnable;

                        }

                        lstModeInfo.Add(modeInfo);
                    }
                    svidInfo.ModeList = lstModeInfo;

                    lstSVIDInfo.Add(svidInfo);
                }
            }
            return lstSVIDInfo;
        }

        /// <summary>
        /// Stores the user's product capability choices in the property bag and then rebuilds the
        /// derived ModuleHelper state. The property updates must come first, because
        /// ConfigrueVifInfo and Update_PortDetails read ExecutionMode, DeviceType_P1 and the test
        /// cables back from the bag.
        /// </summary>
        public void UpdateProductCapabilityDetails(ProductCapabilityModel ProductCapabilityProps)
        {
            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.ProductCapability_ProductCapabilityProps, ProductCapabilityProps);

            // Port models are looked up by the enum's declared names "PortA" and "PortB", the same
            // keys UpdateVIFPortIndex uses.
            PortModel portA = ProductCapabilityProps.Ports[PortNumber.PortA.DeclaredName()];
            PortModel portB = ProductCapabilityProps.Ports[PortNumber.PortB.DeclaredName()];

            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.ProductCapability_IsExecutionModeSingle,
                ProductCapabilityProps.ExecutionMode == AppExecutionMode.Single ? true : false);

            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.ProductCapability_VIF_File_Name,
               ProductCapabilityProps.VifFileName);

            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.DeviceType_P1,
                getDeviceTypeEnum(portA.DutType));

            // Cable types arrive as description strings and are turned into TestCable values here;
            // Update_PortDetails reads them back.
            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.TestCable_P1,
                EnumHelper.GetEnumFromDescription<TestCable>(portA.CableType));

            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.DeviceType_P2,
                getDeviceTypeEnum(portB.DutType));

            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.TestCable_P2,
                EnumHelper.GetEnumFromDescription<TestCable>(portB.CableType));

            // Must be set before ConfigrueVifInfo, whose Type_A_Or_C path copies
            // TypeCStateMachine_P1 into the DUT state machine.
            ModuleHelper.TypeCStateMachine_P1 = GetTypeCStateMachine(portA);
            ModuleHelper.TypeCStateMachine_P2 = GetTypeCStateMachine(portB);

            ConfigrueVifInfo();
            // Update_PortDetails below overwrites DUTType_P1 with ModuleHelper.DUTType, so after
            // this method DUTType_P1 follows the derived DUT type rather than this mapping.
            ModuleHelper.DUTType_P1 = getDeviceTypeEnum(portA.DutType);
            ModuleHelper.DUTType_P2 = getDeviceTypeEnum(portB.DutType);

            Update_PortDetails();

            // The capability labels may have changed, so the compliance and secondary component
            // indexes in the Port 1 model are chosen again.
            UpdateVIFPortIndex(ModuleHelper.GetVIFNewModel_P1); // Update Compliance Port Name
            UpdateVIFPortIndex(ModuleHelper.GetVIFNewModel_P1, true); // Update Secondary Port Name
        }

        /// <summary>
        /// Maps the exact, case-sensitive strings "SRC", "SNK" and "DRP" to a state machine; any
        /// other string gives SRC_Or_SNK_Or_DRP. A port's DRP maps to DRP_StackA, while the device
        /// type DRP maps to DRP_StackC. A null StateMachineType would throw at the first Equals
        /// call.
        /// </summary>
        private static SelvaDex.Type_C_State_Machine GetTypeCStateMachine(PortModel portA)
        {
            SelvaDex.Type_C_State_Machine type_C_StateMachine = SelvaDex.Type_C_State_Machine.SRC_Or_SNK_Or_DRP;

            if (portA.StateMachineType.Equals("SRC"))
                type_C_StateMachine = SelvaDex.Type_C_State_Machine.SourceOnly;
            else if (portA.StateMachineType.Equals("SNK"))
                type_C_StateMachine = SelvaDex.Type_C_State_Machine.SinkOnly;
            else if (portA.StateMachineType.Equals("DRP"))
                type_C_StateMachine = SelvaDex.Type_C_State_Machine.DRP_StackA;

            return type_C_StateMachine;
        }

        /// <summary>
        /// Converts the UI's device type label to USBPDDeviceType by exact string match; null, a
        /// different case or an unknown label all return Else_UUT.
        /// </summary>
        public static SelvaDex.USBPDDeviceType getDeviceTypeEnum(string dutType)
        {
            switch (dutType)
            {
                case "Consumer Only":
                    return SelvaDex.USBPDDeviceType.Consumer_Only;
                case "Consumer Provider":
                    return SelvaDex.USBPDDeviceType.Consumer_Provider;
                case "Provider Consumer":
                    return SelvaDex.USBPDDeviceType.Provider_Consumer;
                case "Provider Only":
                    return SelvaDex.USBPDDeviceType.Provider_Only;
                case "Dual Role Power[DRP]":
                    return SelvaDex.USBPDDeviceType.DRP;
                case "Cable":
                    return SelvaDex.USBPDDeviceType.Cable;
                case "Type C Only":
                    return SelvaDex.USBPDDeviceType.Type_A_Or_C;
                default:
                    return SelvaDex.USBPDDeviceType.Else_UUT;
            }
        }


        /// <summary>
        /// Stores the configuration object of each selected MOI in the property bag, in selection
        /// order. A repeated selection stores the same object again. Descriptions that map to none
        /// of the listed modes are skipped. An exception is logged and stops the remaining
        /// selections.
        /// </summary>
        public void UpdateAllMOIConfigurationDetails(FivePortTestingConfigModel fiveportData)
        {
            try
            {
                for (int i = 0; i < fiveportData.MoiSelected.Count; i++)
                {
                    var moi = EnumHelper.GetEnumFromDescription<PDAppMode>(fiveportData.MoiSelected[i]);
                    if (moi == PDAppMode.BC1_2)
                    {
                        UpdateBC_1_2Configuration(fiveportData.moiConf.bc_1_2TestConfiguration);
                    }
                    else if (moi == PDAppMode.CB_Charger)
                    {
                        UpdateCBConfiguration(fiveportData.moiConf.cbChargerConfiguration);
                    }
                    else if (moi == PDAppMode.PD2)
                    {
                        UpdatePd2Configuration(fiveportData.moiConf.pd2Configuration);
                    }
                    else if (moi == PDAppMode.Determinisitc)
                    {
                        UpdateDeterministcConfiguration(fiveportData.moiConf.deterministicConfig);
                    }
                    else if (moi == PDAppMode.DP_Alt_Mode_PD2)
                    {
                        UpdateDpAltConfiguration(fiveportData.moiConf.dpAltModeConfiguration);
                    }
                    else if (moi == PDAppMode.Functional)
                    {
                        UpdateFunctionalConfiguration(fiveportData.moiConf.functionalConfiguration);
                    }
                    else if (moi == PDAppMode.MFI_Charger)
                    {
                        UpdateMfiChargerTestConfiguration(fiveportData.moiConf.mfiChargerConfiguration);
                    }
                    else if (moi == PDAppMode.QC4)
                    {
                        UpdateQC4Configuration(fiveportData.moiConf.qc4Configuration);
                    }
                    else if (moi == PDAppMode.TBT)
                    {
                        UpdateTBTConfiguration(fiveportData.moiConf.tbtConfiguration);
                    }
                    else if (moi == PDAppMode.SPT)
                    {
                        UpdateSPTConfiguration(fiveportData.moiConf.sptConfiguration);
                    }
                    else if (moi == PDAppMode.QC3)
                    {
                        UpdateQC3Configuration(fiveportData.moiConf.qc3Configuration);
                    }
                }
            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, $"C2WebApp.Controllers.TestConfigurationDetailsUserInput -> UpdateAllMOIConfigurationDetails {err}");
            }
        }




        /// <summary>
        /// Each Update*Configuration method below replaces one MOI property in the bag with the
        /// given object; later readers get the same reference, including null.
        /// </summary>
        public void UpdateDeterministcConfiguration(DeterministicConfiguration cfg)
        {
            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.MOI_Det_Configuration, cfg);
        }

        public void UpdateDpAltConfiguration(DpAltModeConfiguration dpAltConfig)
        {
            FWAppObj.FWHost.PropertyBag.UpdateProperty(
                  PropertyItem.MOI_DP_Alt_Mode_Configuration,
                  dpAltConfig
              );
        }

        public void UpdateFunctionalConfiguration(FunctionalConfiguration functionalConfig)
        {
            FWAppObj.FWHost.PropertyBag.UpdateProperty(
                   PropertyItem.MOI_Func_Configuration,
                   functionalConfig
               );
        }

        public void UpdateQC3Configuration(Qc3Configuration qc3Config)
        {
            FWAppObj.FWHost.PropertyBag.UpdateProperty(
                   PropertyItem.MOI_QC3_Configuration,
                   qc3Config
               );
        }
        /// <summary>
        /// Besides storing the object, mirrors its FR swap box flag into ModuleHelper; a null
        /// config clears the flag, logs a warning and is still stored as null.
        /// </summary>
        public void UpdatePD3Configuration(Pd3Configuration pd3Config)
        {
            if (pd3Config != null)
            {
                ModuleHelper.IsPD3FrSwapBoardConnected = pd3Config.isFrSwapAutoBoxConnected;
            }
            else
            {
                ModuleHelper.IsPD3FrSwapBoardConnected = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, "pd3Config -->> null");
            }

            FWAppObj.FWHost.PropertyBag.UpdateProperty(
                   PropertyItem.MOI_PD3_Configuration,
                   pd3Config
               );
        }


        public void UpdateQC4Configuration(Qc4Configuration qc4Config)
        {
            FWAppObj.FWHost.PropertyBag.UpdateProperty(
                  PropertyItem.MOI_QC4_Configuration,
                  qc4Config
              );
        }

        /// <summary>
        /// Mirrors the EPR fixture and FR swap box flags into ModuleHelper; a null config clears
        /// both flags, logs a warning, and null is still stored.
        /// </summary>
        public void UpdatePDMConfiguration(PDMConfiguration pdmConfig)
        {
            if(pdmConfig !=null)
            {
                ModuleHelper.isEPRFixtureConnected = pdmConfig.IsEPRFixtureConnected;
                ModuleHelper.IsPDMFrSwapBoardConnected = pdmConfig.IsFrSwapAutoBoxConnected;
            }
            else
            {
                ModuleHelper.isEPRFixtureConnected = false;
                ModuleHelper.IsPDMFrSwapBoardConnected = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, "pdmConfig -->> null");
            }
          


            FWAppObj.FWHost.PropertyBag.UpdateProperty(
                   PropertyItem.MOI_PDM_Configuration,
                   pdmConfig
               );
        }
        public void UpdateSPTConfiguration(SptConfiguration sptConfig)
        {
            FWAppObj.FWHost.PropertyBag.UpdateProperty(
                   PropertyItem.MOI_SPT_Configuration,
                   sptConfig
               );
        }

        /// <summary>
        /// The config must not be null: its DeviceType and PortType are read right after it is
        /// stored, so a null config is stored and then throws.
        /// </summary>
        public void UpdateTBTConfiguration(TbtConfiguration tbtConfig)
        {
            FWAppObj.FWHost.PropertyBag.UpdateProperty(
                   PropertyItem.MOI_TBT_Configuration,
                   tbtConfig
               );
            ModuleHelper.TbtDevicetyp = tbtConfig.DeviceType;
            ModuleHelper.TbtPortNo = tbtConfig.PortType;
        }

        public void UpdatePd2Configuration(Pd2Configuration tpd2Config)
        {
            FWAppObj.FWHost.PropertyBag.UpdateProperty(
                  PropertyItem.MOI_PD2_CONFIGURATION,
                  tpd2Config
              );
        }

        public void UpdateCBConfiguration(CBConfiguration cbConfig)
        {
            FWAppObj.FWHost.PropertyBag.UpdateProperty(
                  PropertyItem.MOI_CBCHARGER_CONFIGURATION,
                  cbConfig
              );
        }

        public void UpdateBC_1_2Configuration(BC_1_2_Configuration bc1_2Config)
        {
            FWAppObj.FWHost.PropertyBag.UpdateProperty(
                    PropertyItem.MOI_BC1_2TEST_CONFIGURATION,
                    bc1_2Config
                );
        }
        public void UpdateMfiChargerTestConfiguration(MfiChargerConfiguration mfiChargerConfig)
        {
            FWAppObj.FWHost.PropertyBag.UpdateProperty(
                    PropertyItem.MOI_MFI_CHARGER_TEST_CONFIGURATION,
                    mfiChargerConfig
                );
        }

        /// <summary>
        /// Chooses which VIF component serves as the compliance port, or as the secondary port when
        /// selSecondary is set. It tries each component in turn and stops at the first whose
        /// USER_PORT_NAME appears in the text after "Label" in the Port A or Port B label. Models
        /// with zero or one component are left as they are.
        /// </summary>
        private void UpdateVIFPortIndex(VIFInfoModelNew model, bool selSecondary = false)
        {
            try
            {
                ProductCapabilityModel? ProductCapabilityProps =
                    FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.ProductCapability_ProductCapabilityProps);

                PortModel? PortA = new PortModel();
                string portName = "PortA";
                if (selSecondary)
                {
                    portName = "PortB";
                }

                // A missing port key makes TryGetValue set PortA to null, which the loop reports
                // through the debug log instead of matching.
                ProductCapabilityProps.Ports.TryGetValue(portName, out PortA);
                if (model.VifComponents.Count > 1)
                {
                    for (var i = 0; i < model.VifComponents.Count; i++)
                    {
                        // The index is set before the component is read, because
                        // GetVIFComponentModel_CTS returns the component at the current index. If
                        // nothing matches, the index is left at the last component.
                        if (selSecondary)
                            model.SetSecondaryPortIndex(i);
                        else
                            model.SetCompliancePortIndex(i);

                        VIFElementType? portLblComp = model.GetVIFComponentModel_CTS(selSecondary).GetStaticPortElement(USB_PD_Module_C2_Enums.USER_PORT_NAME);
                        if (portLblComp.DecodedValue != "")
                        {
                            if (PortA != null)
                            {
                                if (PortA.PortLable != "")
                                {
                                    // Example: label "Port Label USB-C 1" splits on "Label" into
                                    // "Port " and " USB-C 1", so a decoded name "USB-C 1" matches
                                    // the second piece and stops the search.
                                    string[] portArray = PortA.PortLable.Split(new[] { "Label" }, StringSplitOptions.RemoveEmptyEntries);

                                    if (portArray[1].Contains(portLblComp.DecodedValue.ToString()))
                                    {
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug,
                                    "VIF - details #PC_ProductCapabilityProps# doesn't contain PortA details");
                            }
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug,
                                $"VIF - details PORT - {i} doesn't contain value for Port label component");
                        }
                    }
                }
                
            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug,
                    $"ProductCapabilityController -> UpdateVIFPortIndex {err}");
            }

        }

        /// <summary>
        /// Copies the cable, device type and VIF path choices for both ports from the property bag
        /// into ModuleHelper and the tester stream config. Returns 1, or -1 after logging when
        /// anything throws.
        /// </summary>
        public int Update_PortDetails()
        {
            int result = 1;
            try
            {

                // Both cables start at Else_Cable, so a port the user left as Else_Cable ends up
                // with that value.
                ModuleHelper.TestCable_P1 = TestCable.Else_Cable;
                ModuleHelper.TestCable_P2 = TestCable.Else_Cable;

                var testCable_P1 = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TestCable_P1);
                if (testCable_P1 != TestCable.Else_Cable)
                {
                    ModuleHelper.TestCable_P1 = (TestCable)testCable_P1;
                    objtesterComm.m_StrmSrv.TestCable_P1 = ModuleHelper.TestCable_P1;

                    //	Ra Conditions
                    if (testCable_P1 == TestCable.No_Cable ||
                        testCable_P1 == TestCable.AF_Cable ||
                        testCable_P1 == TestCable.Non_EMarked_Cable ||
                        testCable_P1 == TestCable.PD_Cable_EPR
                        )
                    {
                        ModuleHelper.Enable_Ra = true;
                    }
                    else
                    {
                        ModuleHelper.Enable_Ra = false;
                    }
                }

                // The Port 1 device type always follows the derived DUT type, which may come from
                // the VIF rather than the user's choice.
                ModuleHelper.DUTType_P1 = ModuleHelper.DUTType;

                string? str_VifFilePathP1 = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.VIIFilePath_P1);
                // An empty path leaves the previously stored path in place.
                if (str_VifFilePathP1 != "")
                {
                    ModuleHelper.VIFFilePath_P1 = str_VifFilePathP1;
                }

                var testCable_P2 = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TestCable_P2);
                if (testCable_P2 != TestCable.Else_Cable)
                {
                    ModuleHelper.TestCable_P2 = (TestCable)testCable_P2;
                    objtesterComm.m_StrmSrv.TestCable_P2 = ModuleHelper.TestCable_P2;

                    //	Ra Conditions
                    if (testCable_P2 == TestCable.No_Cable ||
                        testCable_P2 == TestCable.AF_Cable ||
                        testCable_P2 == TestCable.Non_EMarked_Cable ||
                        testCable_P2 == TestCable.PD_Cable_EPR
                        )
                    {
                        ModuleHelper.Enable_Ra_Port2 = true;
                    }
                    else
                    {
                        ModuleHelper.Enable_Ra_Port2 = false;
                    }
                }

                var deviceTypeInput_P2 = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.DeviceTypeInput_P2);
                // When a second UUT is present, TestCable_P2 is set from the property even if that
                // value is Else_Cable.
                if (deviceTypeInput_P2 != DeviceTypeInput.No_UUT)
                {
                    ModuleHelper.TestCable_P2 = (TestCable)testCable_P2;
                }

                bool bExecModeSingle = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.ProductCapability_IsExecutionModeSingle);
                // In single execution mode, a VIF with exactly one component has no second port,
                // so port 2 is forced back to Else_Cable, overriding the steps above.
                if (objVIFModel.VifComponents.Count == 1 && bExecModeSingle)
                {
                    ModuleHelper.TestCable_P2 = TestCable.Else_Cable;
                }

                var deviceType_P2 = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.DeviceType_P2);
                // The tester stream gets TestCable_P2 only here, after the single-mode override,
                // so it sees the final port 2 cable.
                if (deviceType_P2 != SelvaDex.USBPDDeviceType.Else_UUT)
                {
                    ModuleHelper.DUTType_P2 = (SelvaDex.USBPDDeviceType)deviceType_P2;
                    objtesterComm.m_StrmSrv.TestCable_P2 = ModuleHelper.TestCable_P2;
                }

                string? str_VifFilePathP2 = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.VIIFilePath_P2);
                if (str_VifFilePathP2 != "")
                {
                    ModuleHelper.VIFFilePath_P2 = str_VifFilePathP2;
                }

            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, $"USB_PD_Engine -->>{err}");
                result = -1;
            }


            return result;
        }

        /// <summary>
        /// Stores the generic USB PD functionality settings and copies each field into ModuleHelper
        /// for direct use. The config must not be null, since its fields are read after it is
        /// stored.
        /// </summary>
        public void UpdateUSBPDFunConfiguration(AppFrameWork.C2MoiConfigurations.USBPDfunctionalityConfiguration usbPDFunConfig)
        {
            FWAppObj.FWHost.PropertyBag.UpdateProperty(
                  PropertyItem.USBPD_FUN_GENERIC_UI_CONTROL_DETAILS,
                  usbPDFunConfig
              );

            ModuleHelper.usbPDFun_ChargingType = usbPDFunConfig.chargingType;
            ModuleHelper.usbPDFun_testChargerType = usbPDFunConfig.testChargerType;
            ModuleHelper.usbPDFun_TimeDuration = usbPDFunConfig.timeDuration;
            ModuleHelper.usbPDFun_CurntThreshold = usbPDFunConfig.currentThreshold;
            ModuleHelper.usbPDFun_socLimit = usbPDFunConfig.socLimit;
            ModuleHelper.usbPDFun_tempLimit = usbPDFunConfig.temperatureLimit;

        }

    }
}
