/*
 * Builds two sets of report data for the USB-PD engine: per-mode configuration maps of
 * label-to-text pairs, and an ordered list of tester and session detail rows. Both read shared
 * global state from ModuleHelper (selected application modes, device settings, tester connection
 * records) and from FWAppObj.FWHost (read mode, property bag, application type). That state must
 * be populated before either method runs. Each method wraps its work in a single try/catch that
 * writes the exception to the debug logger under the RESULTS identifier and returns whatever was
 * gathered before the failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using AppFrameWork;

using BeltaRex;
using BeltaRex.SysData.C2SysData.E_Load;
using SelvaDex;

namespace USB_PDModule
{
    public partial class USB_PD_Engine
    {
        #region Monitor & Controller Management

        /// <summary>
        /// Returns one dictionary of label-to-text pairs for each selected application mode that
        /// has settings to report; unselected modes get no entry. Values are already formatted as
        /// strings, so callers only display them. An empty result means no handled mode is
        /// selected, or the first handled block threw.
        /// </summary>
        public Dictionary<PDAppMode, Dictionary<string, string>> GetMOIsConfiguration()
        {
            // Filled mode by mode and also returned from the catch path, so after an exception it
            // holds every mode added before the failing block and none after it.
            Dictionary<PDAppMode, Dictionary<string, string>> mois = new Dictionary<PDAppMode, Dictionary<string, string>>();
            Dictionary<string, string> _moiConfig = new Dictionary<string, string>();
            try
            {
                if (ModuleHelper.Selected_AppModes.Contains(PDAppMode.PUTPD))
                {
                    // Each block starts a fresh inner dictionary; the outer map stores the
                    // reference, so reusing the previous one would merge settings from different
                    // modes.
                    _moiConfig = new Dictionary<string, string>();
                    _moiConfig.Add("Connect EPR Test Fixture", ModuleHelper.isEPRFixtureConnected.ToString());
                    _moiConfig.Add("FR_Swap AUTO Box Connected", ModuleHelper.IsPDMFrSwapBoardConnected.ToString());
                    mois.Add(PDAppMode.PUTPD, _moiConfig);
                }

                if (ModuleHelper.Selected_AppModes.Contains(PDAppMode.PD3_0))
                {
                    _moiConfig = new Dictionary<string, string>();
                    _moiConfig.Add("FR_Swap AUTO Box Connected", ModuleHelper.IsPD3FrSwapBoardConnected.ToString());
                    mois.Add(PDAppMode.PD3_0, _moiConfig);
                }

                if (ModuleHelper.Selected_AppModes.Contains(PDAppMode.TBT))
                {
                    _moiConfig = new Dictionary<string, string>();
                    // Keys are exact strings, including trailing or doubled spaces such as on this
                    // one, so any lookup by label must match them character for character.
                    _moiConfig.Add($"TBT Device type ", $"{ModuleHelper.TbtDevicetyp.DeclaredName()}");
                    string porttype = "Single_Port";
                    // Two_Port and Four_Port keep their names; every other value, Single_Port
                    // included, is reported as "Single_Port".
                    if (ModuleHelper.TbtPortNo == PortCount.Two_Port)
                        porttype = "Two_Port";
                    else if (ModuleHelper.TbtPortNo == PortCount.Four_Port)
                        porttype = "Four_Port";
                    _moiConfig.Add("TBT Port type", $"{porttype}");
                    _moiConfig.Add($"TBT  Powered type ", $"{ModuleHelper.TbtpwredType.ToString()}");

                    _moiConfig.Add($"Enable CapMismatch PortA", $"{ModuleHelper.TBT_EnableCapMismatchPortA.ToString()}");
                    _moiConfig.Add($"Enable Givebackflag PortA", $"{ModuleHelper.TBT_EnableGivebackflagPortA.ToString()}");
                    _moiConfig.Add($"Enable CapMismatch PortB ", $"{ModuleHelper.TBT_EnableCapMismatchPortB.ToString()}");
                    _moiConfig.Add($"Enable Giveback flagPortB", $"{ModuleHelper.TBT_EnableGivebackflagPortB.ToString()}");
                    _moiConfig.Add($"Stress Test Timer(mins)", $"{ModuleHelper.TBT_StressTiming}");
                    _moiConfig.Add($"Eload Duration (secs)", $"{ModuleHelper.TBT_EloadDuration}");
                    _moiConfig.Add($"TBT Version", $"{ModuleHelper.TBT_Version.DeclaredName()}");
                    _moiConfig.Add($"DMM Manufacturer", $"{ModuleHelper.TBT_DmmManufacturer}");
                    _moiConfig.Add($"DMM Model", $"{ModuleHelper.TBT_DmmModel}");
                    // The ?. operator makes the bound a nullable int; when TesterEloadInfo is null
                    // the comparison is false and the loop runs zero times.
                    for (int testerCount = 0; testerCount < ModuleHelper.TesterEloadInfo?.Count; testerCount++)
                    {
                        // Entries are taken by position in the collection's enumeration order; the
                        // pair's key is not reported, only its value.
                        TesterEload testerELoadInfo = ModuleHelper.TesterEloadInfo.ElementAt(testerCount).Value;
                        if (testerELoadInfo != null)
                        {
                            // Labels number testers from 1 by position, so skipped null entries
                            // leave gaps: with three entries and the second null, the labels are
                            // Tester - 1 and Tester - 3. The value joins the four VCONN
                            // calibration fields with commas, Port A before Port B.
                            _moiConfig.Add($"Tester - {testerCount + 1} TBT Calibration", $"{testerELoadInfo.PortAVconn.ToString()},{testerELoadInfo.PortAVconnCC1.ToString()},{testerELoadInfo.PortBVconn.ToString()},{testerELoadInfo.PortBVconnCC1.ToString()}");
                        }
                    }

                    mois.Add(PDAppMode.TBT, _moiConfig);
                }

                // Both QC modes fill this one block, and it is stored under the QC_S key only, so
                // selecting QC_Legacy alone still produces a QC_S entry.
                if (ModuleHelper.Selected_AppModes.Contains(PDAppMode.QC_S) || ModuleHelper.Selected_AppModes.Contains(PDAppMode.QC_Legacy))
                {
                    _moiConfig = new Dictionary<string, string>();

                    // The DUT type text comes from the enum's description through EnumHelper,
                    // while the following rows use DeclaredName.
                    _moiConfig.Add("QC DUT type ", EnumHelper.GetEnumDescription(ModuleHelper.QCDutType));
                    _moiConfig.Add("QC Connector type ", ModuleHelper.QCconnector.DeclaredName());
                    _moiConfig.Add("QC Port Count ", ModuleHelper.QcLegPortCount.DeclaredName());
                    _moiConfig.Add("QC Device Type", ModuleHelper.QCDeviceType.DeclaredName());
                    _moiConfig.Add("PD Support", ModuleHelper.QCDeviceSupports.ToString());
                    // The "#0.####" format keeps at least one integer digit and up to four
                    // decimals with no trailing zeros, so 3 becomes "3A" and 1.23456 becomes
                    // "1.2346A".
                    _moiConfig.Add("QC 5V Rated Current", $"{ModuleHelper.dQCratedCrnt5V.ToString("#0.####")}A");
                    _moiConfig.Add("QC 9V Rated Current", $"{ModuleHelper.dQCratedCrnt9V.ToString("#0.####")}A");
                    _moiConfig.Add("QC 12V Rated Current", $"{ModuleHelper.dQCratedCrnt12V.ToString("#0.####")}A");
                    // The 20V row is present only when the unit supports 20V, so readers of this
                    // map cannot assume it exists.
                    if (ModuleHelper.IsUUTsupports20V)
                        _moiConfig.Add("QC 20V Rated Current", $"{ModuleHelper.dQCratedCrnt20V.ToString("#0.####")}A");
                    _moiConfig.Add("QC Rated Power", $"{ModuleHelper.dQCratedPwr.ToString("#0.####")}W");

                    _moiConfig.Add("Supply Input Voltage(V)", ModuleHelper.SupplyTypeInput_Qc.ToString());

                    mois.Add(PDAppMode.QC_S, _moiConfig);
                }
                if (ModuleHelper.Selected_AppModes.Contains(PDAppMode.QC_Legacy_Safety))
                {
                    _moiConfig = new Dictionary<string, string>();
                    // QC4PLUS and QC5 get their own labels; any other QC4DUTTypeEnum value is
                    // reported as "QC4".
                    if (ModuleHelper.P_QC4_DUTType == QC4DUTTypeEnum.QC4PLUS)
                        _moiConfig.Add("QC4 Device Type", "QC4+");
                    else if (ModuleHelper.P_QC4_DUTType == QC4DUTTypeEnum.QC5)
                        _moiConfig.Add("QC4 Device Type", "QC5");
                    else
                        _moiConfig.Add("QC4 Device Type", "QC4");
                    _moiConfig.Add("Room Temperature(°C)", ModuleHelper.RoomTemp_QC4.ToString());
                    mois.Add(PDAppMode.QC_Legacy_Safety, _moiConfig);
                }

                if (ModuleHelper.Selected_AppModes.Contains(PDAppMode.FUNCTIONAL))
                {
                    _moiConfig = new Dictionary<string, string>();

                    // Flags in this block are written as "Enabled" or "Disabled" text rather than
                    // True or False.
                    if (ModuleHelper.P_Func_EnableHSValidation)
                        _moiConfig.Add($"Enable USB Data validation", $"Enabled");
                    else
                        _moiConfig.Add($"Enable USB Data validation", $"Disabled");

                    if (ModuleHelper.P_Func_IsBatteryConnected)
                        _moiConfig.Add($"Is Dead Battery connected to PUT", $"Enabled");
                    else
                        _moiConfig.Add($"Is Dead Battery connected to PUT", $"Disabled");

                    _moiConfig.Add($"Number of USB Type-C Ports", $"{ModuleHelper.P_Func_NoofType_C_Port}");
                    _moiConfig.Add($"Number of USB Type-B or Micro-B Ports or Type-A plug", $"{ModuleHelper.P_Func_NoofMicro_B_Port}");
                    if (ModuleHelper.P_Func_isConnectedHub)
                        _moiConfig.Add($"Connected Hub is Embedded", $"Enabled");
                    else
                        _moiConfig.Add($"Connected Hub is Embedded", $"Disabled");
                    mois.Add(PDAppMode.FUNCTIONAL, _moiConfig);
                }

                if (ModuleHelper.Selected_AppModes.Contains(PDAppMode.DPAM))
                {
                    _moiConfig = new Dictionary<string, string>();
                    _moiConfig.Add("DP Alt Mode DUT Type", ModuleHelper.DpDeviceType.DeclaredName());
                    // Caps and sink type rows are added only for a source device; other DP device
                    // types report the type alone.
                    if (ModuleHelper.DpDeviceType == DPAltModeDeviceType.Source_Device)
                    {
                        _moiConfig.Add("DP Alt Mode DUT Caps", ModuleHelper.DPDeviceCaps.ToString());
                        _moiConfig.Add("DP Alt Mode DUT Sink Type", ModuleHelper.DPSinkType.ToString());
                    }
                    string VIF_Version = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetDPVifVersion();
                    // The DP VIF version row is left out when the lookup returns an empty string,
                    // instead of being added with a blank value.
                    if (VIF_Version != string.Empty)
                    {
                        _moiConfig.Add("DPAM_VIF_Version", VIF_Version);
                    }

                    mois.Add(PDAppMode.DPAM, _moiConfig);
                }

                if (ModuleHelper.Selected_AppModes.Contains(PDAppMode.SPT))
                {
                    _moiConfig = new Dictionary<string, string>();
                    _moiConfig.Add($"Device type ", $"{ModuleHelper.TbtDevicetyp.DeclaredName()}");
                    string porttype = "Single_Port";
                    // Unlike the TBT block, this check uses >=, so any PortCount whose value is at
                    // least Two_Port's is reported as "Two_Port"; SPT reports only one or two
                    // ports.
                    if (ModuleHelper.TbtPortNo >= PortCount.Two_Port)
                        porttype = "Two_Port";
                    _moiConfig.Add("SPT Port type", $"{porttype}");
                    _moiConfig.Add($"Power Input Reset ", $"{ModuleHelper.SPTPowerInputReset.ToString()}");
                    _moiConfig.Add($"Information", ModuleHelper.InfoDescSpt);
                    mois.Add(PDAppMode.SPT, _moiConfig);
                }

                if (ModuleHelper.Selected_AppModes.Contains(PDAppMode.PUT_FRSwap))
                {
                    _moiConfig = new Dictionary<string, string>();
                    // These values are written with their default ToString text through
                    // interpolation.
                    _moiConfig.Add($"FLIR_Connected", $"{ModuleHelper.CB_Is_FLIR_Connected}");
                    _moiConfig.Add($"FRSwap_Connected", $"{ModuleHelper.CB_Is_FRSwap_Connected}");

                    mois.Add(PDAppMode.PUT_FRSwap, _moiConfig);
                }

                if (ModuleHelper.Selected_AppModes.Contains(PDAppMode.USBPD_FUNCTIONAL))
                {
                    _moiConfig = new Dictionary<string, string>();
                    // Values are interpolated with default formatting, so numeric values follow
                    // the current culture's number format.
                    _moiConfig.Add($"Charging Type", $"{ModuleHelper.usbPDFun_ChargingType}");
                    _moiConfig.Add($"Test Charger Type", $"{ModuleHelper.usbPDFun_testChargerType.DeclaredName()}");
                    _moiConfig.Add($"Time Duration", $"{ModuleHelper.usbPDFun_TimeDuration}");
                    _moiConfig.Add($"CurrentThreshold", $"{ModuleHelper.usbPDFun_CurntThreshold}");
                    _moiConfig.Add($"SoC limit", $"{ModuleHelper.usbPDFun_socLimit}");
                    _moiConfig.Add($"Temperature limit", $"{ModuleHelper.usbPDFun_tempLimit}");
                    mois.Add(PDAppMode.USBPD_FUNCTIONAL, _moiConfig);
                }
            }
            catch (Exception Ex)
            {
                // The full exception text is logged and not rethrown, so callers receive the
                // partial dictionary instead of an exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, $"USB_PD_Engine -->> GetMOIConfiguration -->>{Ex}", DebLogIdentifier.RESULTS);
            }

            return mois;
        }

        /// <summary>
        /// Builds ordered report rows (label, value, flag) for the tester at the given position in
        /// TstConnectionSetupInfostore; the default 0 selects the first stored tester. An index at
        /// or past the store's count yields an empty list. Rows are appended in a fixed sequence,
        /// so list order is the display order the caller gets.
        /// </summary>
        public List<ControllerInfoDetails> _GetTesterInformation(int controllerindex = 0)
        {
            List<ControllerInfoDetails> _ControllerInfoValues = new List<ControllerInfoDetails>();
            try
            {
                // This guard keeps every indexed lookup below within the store's bounds.
                if (ModuleHelper.TstConnectionSetupInfostore.Count > controllerindex)
                {
                    // PC app read mode produces a short layout labelled from VDPWR enum
                    // descriptions; every other read mode produces the full layout, which also
                    // covers calibration, spec versions and session settings.
                    if (FWAppObj.FWHost.AppReadmode == AppRegReadMode.PCAPP)
                    {
                        string asemblysrno = ModuleHelper.TstConnectionSetupInfostore[controllerindex].SerialNumber;
                        _ControllerInfoValues.Add(new ControllerInfoDetails(EnumHelper.GetEnumDescription(CommonReportEnums_VDPWR.ASM_SNO), asemblysrno, false));

                        _ControllerInfoValues.Add(new ControllerInfoDetails(EnumHelper.GetEnumDescription(CommonReportEnums_VDPWR.SW_Version).ToString(), ModuleHelper.GetSWVersion(), false));

                        // Only the text before the first '/' is compared, after trimming: "1.2.3 /
                        // rev" gives "1.2.3". The == comparison is exact and case-sensitive.
                        string FW_version = ModuleHelper.TstConnectionSetupInfostore[controllerindex].FirmwareVersion.Split('/')[0].Trim();
                        // A match adds the version with the flag false; a mismatch appends the
                        // expected version in a "(Compatible: ...)" suffix and sets the flag true
                        // to mark the row.
                        if (FW_version == ModuleHelper.FWversion)
                        {
                            _ControllerInfoValues.Add(new ControllerInfoDetails(EnumHelper.GetEnumDescription(CommonReportEnums_VDPWR.FW_Version), (FW_version ?? ""), false));
                        }
                        else
                        {
                            _ControllerInfoValues.Add(new ControllerInfoDetails(EnumHelper.GetEnumDescription(CommonReportEnums_VDPWR.FW_Version), FW_version + " (Compatible: " + ModuleHelper.FWversion + ")", true));
                        }

                        // The buffer size comes from the host property bag and is shown with a "K"
                        // suffix; this row uses the two-argument constructor.
                        _ControllerInfoValues.Add(new ControllerInfoDetails("Tesvora USB-PD Ethernet Buffer Size", FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.GRLUSBPD2EthBufferSize) + "K"));

                        //PC_X Firmware Versions
                        string pcXFwVersion = ModuleHelper.TstConnectionSetupInfostore[controllerindex].pcxFWVersion.Split('/')[0].Trim();
                        // PC_X firmware follows the same split, compare and flag rule; on a match
                        // the row shows the expected version, which equals the parsed one.
                        if (pcXFwVersion == ModuleHelper.pcXFWVersion)
                        {
                            _ControllerInfoValues.Add(new ControllerInfoDetails(EnumHelper.GetEnumDescription(CommonReportEnums_VDPWR.PCX_FirmwareVersion), (ModuleHelper.pcXFWVersion ?? ""), false));
                        }
                        else
                        {
                            _ControllerInfoValues.Add(new ControllerInfoDetails(EnumHelper.GetEnumDescription(CommonReportEnums_VDPWR.PCX_FirmwareVersion), (pcXFwVersion + " (Compatible:" + ModuleHelper.pcXFWVersion + ")"), true));
                        }

                    }
                    else
                    {
                        #region Get_Hardware details
                        // The full layout labels rows with CommonReportEnums declared names
                        // instead of VDPWR descriptions.
                        string asemblysrno = ModuleHelper.TstConnectionSetupInfostore[controllerindex].SerialNumber;
                        _ControllerInfoValues.Add(new ControllerInfoDetails(CommonReportEnums.ASM_SNO.DeclaredName(), asemblysrno, false));

                        _ControllerInfoValues.Add(new ControllerInfoDetails(CommonReportEnums.SW_Version.DeclaredName(), ModuleHelper.GetSWVersion(), false));

                        string FW_version = ModuleHelper.TstConnectionSetupInfostore[controllerindex].FirmwareVersion.Split('/')[0].Trim();
                        if (FW_version == ModuleHelper.FWversion)
                        {
                            _ControllerInfoValues.Add(new ControllerInfoDetails(CommonReportEnums.FW_Version.DeclaredName(), (FW_version ?? ""), false));
                        }
                        else
                        {
                            _ControllerInfoValues.Add(new ControllerInfoDetails(CommonReportEnums.FW_Version.DeclaredName(), FW_version + " (Compatible: " + ModuleHelper.FWversion + ")", true));
                        }

                        _ControllerInfoValues.Add(new ControllerInfoDetails("Tesvora USB-PD Ethernet Buffer Size", FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.GRLUSBPD2EthBufferSize) + "K"));


                        //EloadFirmwareVersion 
                        FW_version = ModuleHelper.TstConnectionSetupInfostore[controllerindex].Eloadversion.Split('/')[0].Trim();
                        // FW_version now holds the parsed Eload version. The row shows
                        // EloadversionObt rather than the parsed text, and on a mismatch the
                        // expected version is appended and the flag is set.
                        if (FW_version == ModuleHelper.EloadFWVersion)
                        {
                            _ControllerInfoValues.Add(new ControllerInfoDetails("Tesvora USB-PD Eload Firmware Version", (ModuleHelper.EloadversionObt ?? ""), false));
                        }
                        else
                        {
                            _ControllerInfoValues.Add(new ControllerInfoDetails("Tesvora USB-PD Eload Firmware Version", ModuleHelper.EloadversionObt + " (Compatible:" + ModuleHelper.EloadFWVersion + ")", true));
                        }

                        //PPS firmwareversion.
                        if (FWAppObj.FWHost.ApplicationType == AppType.C2)
                        {
                            // PPS firmware rows appear only for C2 applications and use the same
                            // match/mismatch pattern, with PPSFWVersionObt as the displayed value.
                            string PPSFWversion = ModuleHelper.TstConnectionSetupInfostore[controllerindex].PPSFWVersion.Split('/')[0].Trim();
                            if (ModuleHelper.PPSFWVersion == PPSFWversion)
                            {
                                _ControllerInfoValues.Add(new ControllerInfoDetails("Tesvora USB-PD PPS Firmware Version", (ModuleHelper.PPSFWVersionObt ?? ""), false));
                            }
                            else
                            {
                                _ControllerInfoValues.Add(new ControllerInfoDetails("Tesvora USB-PD PPS Firmware Version", ModuleHelper.PPSFWVersionObt + " (Compatible:" + ModuleHelper.PPSFWVersion + ")", true));

                            }
                        }

                        #endregion

                        #region Calibration, SpecVersion and app common test case configuration details
                        //Calibration And Flex Cable details
                        string calStatus = EnumHelper.GetEnumDescription(BeltaRex.PD_Helper.BoardCaliData.Systemdata.calibStatus);
                        // The row label is whatever text ModuleHelper.calibrationDue holds; the
                        // value is the description of the board's stored calibration status.
                        _ControllerInfoValues.Add(new ControllerInfoDetails(ModuleHelper.calibrationDue, calStatus, false));

                        int count = 0;
                        if (ModuleHelper.Selected_AppModes.Contains(PDAppMode.SPT))
                        {
                            count++;
                        }
                        if (ModuleHelper.Selected_AppModes.Contains(PDAppMode.FUNCTIONAL))
                        {
                            if (!ModuleHelper.P_Func_EnableHSValidation)
                            {
                                count++;
                            }

                        }

                        //RX MASK POWER SELECTION
                        int RX_mask_power_selection = 2;
                        if (RX_mask_power_selection == 0) _ControllerInfoValues.Add(new ControllerInfoDetails("RX mask Power selection", $"Sourcing Power", false));
                        else if (RX_mask_power_selection == 1) _ControllerInfoValues.Add(new ControllerInfoDetails("RX mask Power selection", $"Sinking Power", false));
                        else _ControllerInfoValues.Add(new ControllerInfoDetails("RX mask Power selection", $"Neutral Power", false));

                        //Add PUT Type information 
                        _ControllerInfoValues.Add(new ControllerInfoDetails($"Device_Type", ModuleHelper.DUTType_FullString(ModuleHelper.DUTType), false));

                        // A VCONN voltage row is added only for plug/cable devices.
                        if (ModuleHelper.DUTType == USBPDDeviceType.Plug_Cable)
                        {
                            string dVConn_pd_cap = "";
                            // The first selected mode, checked in the order PD2_0, PD_Detailed,
                            // PD3_0, supplies the voltage. When none of them is selected, the row
                            // is still added with an empty value.
                            if (ModuleHelper.Selected_AppModes.Contains(PDAppMode.PD2_0))
                            {
                                dVConn_pd_cap = ModuleHelper.dVCONNVolt_pd2.ToString();
                            }
                            else if (ModuleHelper.Selected_AppModes.Contains(PDAppMode.PD_Detailed))
                            {
                                dVConn_pd_cap = ModuleHelper.dVCONNVolt_det.ToString();
                            }
                            else if (ModuleHelper.Selected_AppModes.Contains(PDAppMode.PD3_0))
                            {
                                dVConn_pd_cap = ModuleHelper.dVCONNVolt_pd3.ToString();
                            }

                            _ControllerInfoValues.Add(new ControllerInfoDetails("VCONN voltage", dVConn_pd_cap, false));
                        }

                        if (ModuleHelper.Selected_AppModes.Contains(PDAppMode.QC_S))
                        {
                            //Add QC DUT Information
                            double TypeAIRdrop = 0;
                            if (ModuleHelper.QCconnector == QCconnectorType.ZType)
                                TypeAIRdrop = ModuleHelper.dTypeAIRdrop;
                            //add cable ir drop impedance
                            if (ModuleHelper.QCconnector == QCconnectorType.Captive_Cable)
                                TypeAIRdrop = 0.22;
                            // The impedance row appears only for Z-type QC connectors and uses up
                            // to six decimals, so 0.1234567 shows as "0.123457".
                            if (ModuleHelper.QCconnector == QCconnectorType.ZType)
                            {
                                double dTypeAIRdrop = ModuleHelper.dTypeAIRdrop;
                                _ControllerInfoValues.Add(new ControllerInfoDetails($"Cable IR drop Imp(ohm)", $"{dTypeAIRdrop.ToString("#0.######")}", false));
                            }
                        }

                        //Add Cable type information
                        _ControllerInfoValues.Add(new ControllerInfoDetails("Cable Type", $"{ModuleHelper.TestCable_P1.DeclaredName()}", false));
                        // The cable impedance comes back from CalculateImpedenceValue_Cable as an
                        // int and is labelled in milliohms.
                        int impedance = CalculateImpedenceValue_Cable();
                        _ControllerInfoValues.Add(new ControllerInfoDetails($"Impedance (milli ohm)", $"{impedance}", false));

                        //Add Ctsinfo
                        for (int ctsincr = 0; ctsincr < ModuleHelper.Selected_AppModes.Count; ctsincr++)
                        {
                            // Every selected mode needs an entry in dictCTSInfo. A missing key
                            // makes the indexer throw KeyNotFoundException; the catch logs it and
                            // the list is returned without any of the later rows.
                            C2_CTS_Info ctsInfoObj = ModuleHelper.dictCTSInfo[ModuleHelper.Selected_AppModes[ctsincr]];
                            _ControllerInfoValues.Add(new ControllerInfoDetails(ModuleHelper.Selected_AppModes[ctsincr].DeclaredName() + " CTS Version", ctsInfoObj.strCTS_Version, false));
                        }

                        //Add Specversion 
                        _ControllerInfoValues.Add(new ControllerInfoDetails("USB_PD_Spec Version", ModuleHelper.USBPDSpecVersion, false));
                        _ControllerInfoValues.Add(new ControllerInfoDetails("USB_Type_C_Spec Version", ModuleHelper.USBTypeCSpecVersion, false));

                        //Add VIF Version:
                        if (ModuleHelper.IsVIFLoaded)
                        {
                            // The VIF file name row appears only when a VIF is loaded.
                            _ControllerInfoValues.Add(new ControllerInfoDetails("VIF_File_Name", ModuleHelper.VIFFileName, false));
                        }

                        //1: Two Tone Noise ; 0: Square Wave Noise 
                        string noisePattern = "Square wave Noise";
                        // A NOISE_TYPE of 1 selects the two-tone label; 0 and any other value keep
                        // the square-wave label.
                        if (ModuleHelper.NOISE_TYPE == 1)
                            noisePattern = "Two-Tone Noise";
                        _ControllerInfoValues.Add(new ControllerInfoDetails("Noise Pattern Generation:", $"{noisePattern}", false));

                        // The information-only notice is added only when no VIF is loaded and
                        // neither QC_S nor TBT is selected.
                        if (ModuleHelper.Selected_AppModes.Contains(PDAppMode.QC_S) == false
                            && ModuleHelper.Selected_AppModes.Contains(PDAppMode.TBT) == false)
                        {
                            if (ModuleHelper.IsVIFLoaded == false && ModuleHelper.Selected_AppModes.Contains(PDAppMode.QC_S) == false)
                            {
                                _ControllerInfoValues.Add(new ControllerInfoDetails("VIF info", $"*Since VIF was not loaded below test results are information Only.", false));
                            }
                        }


                        #region StandardPopup
                        // The property value is used directly as a bool. It sets the mode label
                        // and decides whether the pop-up and rerun rows that follow are added.
                        bool isCompliance = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.IS_COMPLIANCE_APP);
                        if (isCompliance)
                            _ControllerInfoValues.Add(new ControllerInfoDetails("Application mode", "Compliance", false));
                        else
                            _ControllerInfoValues.Add(new ControllerInfoDetails("Application mode", "Informational", false));

                        //add Pop-up details in Info revport - information & compliance 
                        //Compliance  - Add only if prompt timer & Rerun enabled
                        if (isCompliance == false)
                        {
                            // Pop-up and rerun settings are reported only for informational runs,
                            // not for compliance runs.
                            _ControllerInfoValues.Add(new ControllerInfoDetails("Disabled all Pop-up during test execution", $"{ModuleHelper.bIsAllPopDisabled}", false));
                            _ControllerInfoValues.Add(new ControllerInfoDetails("Pop-up Timer", $"{ModuleHelper.TC_PopUpTimer}", false));
                            _ControllerInfoValues.Add(new ControllerInfoDetails("Rerun Enabled", $"{ModuleHelper.IsRerunEnabled}", false));
                            // Rerun Count is shown only while RerunIndex is below 1, for example
                            // on iteration 0; from iteration 1 on, only the iteration number
                            // appears.
                            if (ModuleHelper.RerunIndex < 1)
                            {
                                _ControllerInfoValues.Add(new ControllerInfoDetails("Rerun Count", $"{ModuleHelper.RerunCnt}", false));
                            }
                            _ControllerInfoValues.Add(new ControllerInfoDetails("Rerun Iteration", $"{ModuleHelper.RerunIndex}", false));
                            _ControllerInfoValues.Add(new ControllerInfoDetails("UI Live Update", $"{ModuleHelper.IsUILiveUpdate}", false));
                        }

                        if (ModuleHelper.Selected_AppModes.Contains(PDAppMode.CTS_MFI))
                        {
                            // CTS_MFI runs add the selected ELoad channel and the lightning plug
                            // check setting.
                            _ControllerInfoValues.Add(new ControllerInfoDetails("Selected ELoad Channel", $"{ModuleHelper.EloadChannelPos}", false));
                            _ControllerInfoValues.Add(new ControllerInfoDetails("Lightning Plug Check", $"{ModuleHelper.MFi_Lightning_Plug}", false));
                        }


                        #endregion StandardPopup
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                // The log entry names the method through reflection. As in the first method, the
                // rows gathered before the failure are still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, $"{MethodInfo.GetCurrentMethod().Name} - {ex}", DebLogIdentifier.RESULTS);
            }
            return _ControllerInfoValues;
        }
        #endregion
    }
}
