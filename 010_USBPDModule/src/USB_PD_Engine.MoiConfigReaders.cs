/*
 * Copies per-test settings from the host property bag into static ModuleHelper fields, which other
 * code reads. Each method fetches one entry by its PropertyItem key, casts it to the matching
 * configuration type and assigns its values, so it must run before anything relies on those
 * fields. String settings become enums through their descriptions, with fixed defaults on empty
 * strings, and VCONN voltage choices become numbers. TBT_Config and SPT_Config both write
 * TbtPortNo, so whichever runs later decides its value.
 */
using System;
using AppFrameWork;
using C2MoiConfigurations = AppFrameWork.C2MoiConfigurations;
using AppFrameWork.C2MoiConfigurations;


namespace USB_PDModule
{
    public partial class USB_PD_Engine
    {
        /// <summary>
        /// Copies the six USB PD functionality settings to ModuleHelper without conversion or
        /// checks.
        /// </summary>
        static void USBPDFunc_Config()
        {
            // The cast throws InvalidCastException if the stored value is another type; a null
            // value passes the cast and fails on the first member access below.
            USBPDfunctionalityConfiguration usbPDfunconfighelper = (USBPDfunctionalityConfiguration)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.USBPD);
            ModuleHelper.usbPDFun_ChargingType = usbPDfunconfighelper.chargingType;
            ModuleHelper.usbPDFun_testChargerType = usbPDfunconfighelper.testChargerType;
            ModuleHelper.usbPDFun_TimeDuration = usbPDfunconfighelper.timeDuration;
            ModuleHelper.usbPDFun_CurntThreshold = usbPDfunconfighelper.currentThreshold;
            ModuleHelper.usbPDFun_socLimit = usbPDfunconfighelper.socLimit;
            ModuleHelper.usbPDFun_tempLimit = usbPDfunconfighelper.temperatureLimit;
        }
        /// <summary>
        /// Copies the Thunderbolt settings to ModuleHelper. The port A and port B
        /// capability-mismatch and give-back flags and the stress timing are each written to two
        /// ModuleHelper fields, so both names hold the same value after this call.
        /// </summary>
        static void TBT_Config()
        {
            TbtConfiguration TBT_config = (TbtConfiguration)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TBTAlt);
            ModuleHelper.TbtDevicetyp = TBT_config.DeviceType;
            // TbtPortNo is also assigned by SPT_Config, so calling that method after this one
            // replaces the port read here.
            ModuleHelper.TbtPortNo = TBT_config.PortType;
            ModuleHelper.TbtpwredType = TBT_config.PoweredType;
            ModuleHelper.TBT_Version = TBT_config.TBT_Version;
            ModuleHelper.EnableCapMismatchPortA = TBT_config.IsPortACapMisMatchSet;
            ModuleHelper.EnableGivebackflagPortA = TBT_config.IsPortAGiveBackSet;
            ModuleHelper.EnableCapMismatchPortB = TBT_config.IsPortBCapMisMatchSet;
            ModuleHelper.EnableGivebackflagPortB = TBT_config.IsPortBGiveBackSet;
            ModuleHelper.P_TBT_StressTiming = TBT_config.StressTiming;
            ModuleHelper.TBT_EnableCapMismatchPortA = TBT_config.IsPortACapMisMatchSet;
            ModuleHelper.TBT_EnableGivebackflagPortA = TBT_config.IsPortAGiveBackSet;
            ModuleHelper.TBT_EnableCapMismatchPortB = TBT_config.IsPortBCapMisMatchSet;
            ModuleHelper.TBT_EnableGivebackflagPortB = TBT_config.IsPortBGiveBackSet;
            ModuleHelper.TBT_StressTiming = TBT_config.StressTiming;
            ModuleHelper.TBT_EloadDuration = TBT_config.EloadDuration;
            ModuleHelper.IsDMMManualMeasurement = TBT_config.IsManualDmmMeasuremnt;
            ModuleHelper.TBT_DmmManufacturer = TBT_config.DmmManufacture;
            ModuleHelper.TBT_DmmModel = TBT_config.DmmModel;


        }

        /// <summary>
        /// Turns the QC legacy string settings into enums. An empty string selects a fixed default,
        /// and any other text is looked up by enum description. A null string is not equal to ""
        /// and so goes to the lookup instead of the default.
        /// </summary>
        static void QCL_QC3Plus_Config()
        {
            Qc3Configuration Qc3configHelper = (Qc3Configuration)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.QCLegacy);
            // Empty DutType gives NotApplicable; otherwise, for example, a string equal to a
            // QCLegacy_DUT_Type member's description selects that member.
            if (Qc3configHelper.DutType == "")
                ModuleHelper.QCDutType = QCLegacy_DUT_Type.NotApplicable;
            else
                ModuleHelper.QCDutType = AppFrameWork.EnumHelper.GetEnumFromDescription<QCLegacy_DUT_Type>(Qc3configHelper.DutType);

            // Empty QcDUTtype defaults to Sink.
            if (Qc3configHelper.QcDUTtype == "")
                ModuleHelper.QCDeviceType = QCDUTtype.Sink;
            else
                ModuleHelper.QCDeviceType = AppFrameWork.EnumHelper.GetEnumFromDescription<QCDUTtype>(Qc3configHelper.QcDUTtype);

            // Empty PdSupported defaults to Legacy.
            if (Qc3configHelper.PdSupported == "")
                ModuleHelper.QCDeviceSupports = QCDUTSuppots.Legacy;
            else
                ModuleHelper.QCDeviceSupports = AppFrameWork.EnumHelper.GetEnumFromDescription<QCDUTSuppots>(Qc3configHelper.PdSupported);


            // The rated currents, rated power and IR drop are converted to double for
            // ModuleHelper's fields; IsUUTSupports20V is copied unchanged.
            ModuleHelper.dQCratedCrnt5V = (double)Qc3configHelper.RatedCurrent5V;
            ModuleHelper.dQCratedCrnt12V = (double)Qc3configHelper.RatedCurrent12V;
            ModuleHelper.dQCratedCrnt9V = (double)Qc3configHelper.RatedCurrent9V;
            ModuleHelper.dQCratedCrnt20V = (double)Qc3configHelper.RatedCurrent20V;
            ModuleHelper.IsUUTsupports20V = Qc3configHelper.IsUUTSupports20V;
            ModuleHelper.dQCratedPwr = (double)Qc3configHelper.DutRatedPower;
            ModuleHelper.dTypeAIRdrop = (double)Qc3configHelper.IrDrop;
            // Empty ConnectorType defaults to TypeA.
            if (Qc3configHelper.ConnectorType == "")
                ModuleHelper.QCconnector = QCconnectorType.TypeA;
            else
                ModuleHelper.QCconnector = AppFrameWork.EnumHelper.GetEnumFromDescription<QCconnectorType>(Qc3configHelper.ConnectorType);

            // Empty ConnectorTypeCable defaults to standard.
            if (Qc3configHelper.ConnectorTypeCable == "")
                ModuleHelper.QCConnectorCableType = QCConnectorTypeCableType.standard;
            else
                ModuleHelper.QCConnectorCableType = AppFrameWork.EnumHelper.GetEnumFromDescription<QCConnectorTypeCableType>(Qc3configHelper.ConnectorTypeCable);

            // The input supply voltage is copied as it is, without a default for empty input.
            ModuleHelper.SupplyTypeInput_Qc = Qc3configHelper.InputSupplyVoltage;

            // Ports is matched against the names Single and Dual rather than the descriptions. A value
            // matching neither Single nor Dual leaves QcLegPortCount as it was before this call.
            if (Qc3configHelper.Ports == nameof(PortCount.Single))
                ModuleHelper.QcLegPortCount = PortCount.Single;
            else if (Qc3configHelper.Ports == nameof(PortCount.Dual))
                ModuleHelper.QcLegPortCount = PortCount.Dual;






        }

        /// <summary>
        /// Sets the PD3 VCONN voltage and FR swap board flag.
        /// </summary>
        static void PD3_Config()
        {
            Pd3Configuration pd3configHelper = (Pd3Configuration)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.PD3);
            // Only Volatge6, Volatge3, Volatge4 and Volatge5 are handled, each converted by
            // Get_Vconn_Voltage; any other VconnVoltage value leaves dVCONNVolt_pd3 at its
            // previous value.
            if (pd3configHelper.VconnVoltage_PD3 == VconnVoltage.Volatge6)
            {
                ModuleHelper.dVCONNVolt_pd3 = ModuleHelper.Get_Vconn_Voltage(VconnVoltage.Volatge6);
            }
            else if (pd3configHelper.VconnVoltage_PD3 == VconnVoltage.Volatge3)
            {
                ModuleHelper.dVCONNVolt_pd3 = ModuleHelper.Get_Vconn_Voltage(VconnVoltage.Volatge3);
            }
            else if (pd3configHelper.VconnVoltage_PD3 == VconnVoltage.Volatge4)
            {
                ModuleHelper.dVCONNVolt_pd3 = ModuleHelper.Get_Vconn_Voltage(VconnVoltage.Volatge4);
            }
            else if (pd3configHelper.VconnVoltage_PD3 == VconnVoltage.Volatge5)
            {
                ModuleHelper.dVCONNVolt_pd3 = ModuleHelper.Get_Vconn_Voltage(VconnVoltage.Volatge5);
            }

            // The flag is assigned on both branches, so IsPD3FrSwapBoardConnected equals
            // isFrSwapAutoBoxConnected after the call.
            if (pd3configHelper.isFrSwapAutoBoxConnected)
            {
                ModuleHelper.IsPD3FrSwapBoardConnected = true;
            }
            else
            {
                ModuleHelper.IsPD3FrSwapBoardConnected = false;
            }
        }

        /// <summary>
        /// Sets the deterministic-test VCONN voltage the same way as PD3_Config, but into
        /// dVCONNVolt_det.
        /// </summary>
        static void Det_Config()
        {
            DeterministicConfiguration Detconfighelper = (DeterministicConfiguration)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Deterministic);
            // A VconnVoltage outside the four handled values leaves dVCONNVolt_det unchanged.
            if (Detconfighelper.VconnVoltage == VconnVoltage.Volatge6)
            {
                ModuleHelper.dVCONNVolt_det = ModuleHelper.Get_Vconn_Voltage(VconnVoltage.Volatge6);
            }
            else if (Detconfighelper.VconnVoltage == VconnVoltage.Volatge3)
            {
                ModuleHelper.dVCONNVolt_det = ModuleHelper.Get_Vconn_Voltage(VconnVoltage.Volatge3);
            }
            else if (Detconfighelper.VconnVoltage == VconnVoltage.Volatge4)
            {
                ModuleHelper.dVCONNVolt_det = ModuleHelper.Get_Vconn_Voltage(VconnVoltage.Volatge4);
            }
            else if (Detconfighelper.VconnVoltage == VconnVoltage.Volatge5)
            {
                ModuleHelper.dVCONNVolt_det = ModuleHelper.Get_Vconn_Voltage(VconnVoltage.Volatge5);
            }
        }

        /// <summary>
        /// Copies the DP alternate mode capabilities, device type and sink type unchanged.
        /// </summary>
        static void DP_Config()
        {
            DpAltModeConfiguration DPAltmodeconfig = (DpAltModeConfiguration)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.DPAlt);
            ModuleHelper.DPDeviceCaps = DPAltmodeconfig.DPAltModeDeviceCaps;
            ModuleHelper.DpDeviceType = DPAltmodeconfig.DPAltModeDeviceType;
            ModuleHelper.DPSinkType = DPAltmodeconfig.DPAltModeSinkType;

        }

        /// <summary>
        /// Copies the SPT port and power-input-reset settings.
        /// </summary>
        static void SPT_Config()
        {
            SptConfiguration SPTconfig = (SptConfiguration)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.SPT);
            // Shares TbtPortNo with TBT_Config; the last of the two methods to run sets the value.
            ModuleHelper.TbtPortNo = SPTconfig.PortType;
            ModuleHelper.SPTPowerInputReset = SPTconfig.powerInputReset;
        }

        /// <summary>
        /// Copies the eight functional-test settings, including the server URL and port counts,
        /// without conversion or range checks.
        /// </summary>
        static void Func_Config()
        {
            FunctionalConfiguration funcconfig = (FunctionalConfiguration)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Functionality);
            ModuleHelper.P_Func_EnableHSValidation = funcconfig.IsHSValidationEnabled;
            ModuleHelper.P_Func_IsValidationAutomated = funcconfig.IsValidationAutomated;
            ModuleHelper.P_Func_ServerURL = funcconfig.ServerURL;
            ModuleHelper.P_Func_IsBatteryConnected = funcconfig.IsBatteryConnectedToTheDut;
            ModuleHelper.P_Func_IsFrSwapPowerBoard = funcconfig.isFrSwapBoardConnected;
            ModuleHelper.P_Func_NoofType_C_Port = funcconfig.NumberofType_C_Ports;
            ModuleHelper.P_Func_NoofMicro_B_Port = funcconfig.NumberofMicroBPorts;
            ModuleHelper.P_Func_isConnectedHub = funcconfig.IsConnectedHub;
        }

        /// <summary>
        /// Copies the PDM cable end and FR swap board flag.
        /// </summary>
        static void PDM_Config()
        {
            PDMConfiguration PdmConfig = (PDMConfiguration)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.PDM);
            ModuleHelper.pdmCable = PdmConfig.cableEnd;
            // Both branches assign the flag, so IsPDMFrSwapBoardConnected ends equal to
            // IsFrSwapAutoBoxConnected.
            if (PdmConfig.IsFrSwapAutoBoxConnected)
            {
                ModuleHelper.IsPDMFrSwapBoardConnected = true;
            }
            else
            {
                ModuleHelper.IsPDMFrSwapBoardConnected = false;
            }
        }

        /// <summary>
        /// Copies the BC 1.2 maximum current and secondary detection setting.
        /// </summary>
        static void BC_1_Config()
        {
            C2MoiConfigurations.BC_1_2_Configuration BcConfig = (BC_1_2_Configuration)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.BC_1_2);
            ModuleHelper.P_BC_Max_Current = BcConfig.BC_1_2_MaxCurrent;
            ModuleHelper.P_BC_1_2_secondaryDetection = BcConfig.Secondary_detection;
        }
        /// <summary>
        /// Copies the QC4 DUT type and room temperature.
        /// </summary>
        static void QC4_Config()
        {
            C2MoiConfigurations.Qc4Configuration qc4Config = (Qc4Configuration)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.QC4);
            ModuleHelper.P_QC4_DUTType = qc4Config.DutType;
            ModuleHelper.RoomTemp_QC4 = qc4Config.RoomTemperature;
        }
        /// <summary>
        /// Reads the PD2 settings for noise type and VCONN voltage into ModuleHelper.
        /// </summary>
        static void Commu_Engine()
        {


            C2MoiConfigurations.Pd2Configuration pd2configHelper = (Pd2Configuration)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.PD2);
            // NoiseType has no empty-string default here, so the text is always sent to the
            // description lookup.
            ModuleHelper.NoiseType = EnumHelper.GetEnumFromDescription<PD2NoiseType>(pd2configHelper.NoiseType);
            // NOISE_TYPE is 0 only for Sinusoidal; any other noise type gives 1.
            if (ModuleHelper.NoiseType == PD2NoiseType.Sinusoidal)
                ModuleHelper.NOISE_TYPE = 0;
            else
                ModuleHelper.NOISE_TYPE = 1;

            // Fetches the same PD2 entry a second time; its values are the same as those from the
            // first fetch unless the property bag changes in between.
            C2MoiConfigurations.Pd2Configuration pd2configHelper1 = (Pd2Configuration)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.PD2);
            // The PD2 voltage uses fixed numbers instead of Get_Vconn_Voltage: Volatge6 gives
            // 5.75, Volatge3 gives 2.75, Volatge4 gives 4.25 and Volatge5 gives 4.75. Any other
            // value leaves dVCONNVolt_pd2 unchanged.
            if (pd2configHelper1.VconnVoltage_CE == VconnVoltage.Volatge6)
            {
                ModuleHelper.dVCONNVolt_pd2 = 5.75;
            }
            else if (pd2configHelper1.VconnVoltage_CE == VconnVoltage.Volatge3)
            {
                ModuleHelper.dVCONNVolt_pd2 = 2.75;
            }
            else if (pd2configHelper1.VconnVoltage_CE == VconnVoltage.Volatge4)
            {
                ModuleHelper.dVCONNVolt_pd2 = 4.25;
            }
            else if (pd2configHelper1.VconnVoltage_CE == VconnVoltage.Volatge5)
            {
                ModuleHelper.dVCONNVolt_pd2 = 4.75;
            }
        }
    }
}
