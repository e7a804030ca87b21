/*
 * Reads port 1's DisplayPort alternate-mode values from its VIF model, puts a default in place
 * wherever an element is absent, and derives a few codes from combinations of values. It then
 * passes all of them as bytes to the tester in one Set_DP_Alt_Mode_VIF_Data call. The single
 * method reads ModuleHelper's port-1 test cable and VIF model and sends through the class's
 * objTestComm tester object. Values come from three sources in turn: static port elements, the
 * first DisplayPort product summary entry, and the SOP, SOP' and status collections.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using System;
using System.Linq;
using System.Reflection;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule
{
    public partial class DPAltModeFactory
    {
        /// <summary>
        /// Gathers the DisplayPort alternate-mode settings for port 1 and sends them to the tester
        /// in one call. Any exception is only written
        /// to the debug log, so nothing is sent and the caller is not told.
        /// </summary>
        public void Send_DP_Alt_VIF_Data()
        {
            try
            {
                // iCableType becomes 1 only when port 1's test cable is one of the four Alt_Cbl
                // values. Any other cable leaves it at 0.
                int iCableType = 0;
                if (ModuleHelper.TestCable_P1 == TestCable.Alt_Cbl_1 || ModuleHelper.TestCable_P1 == TestCable.Alt_Cbl_2 ||
                    ModuleHelper.TestCable_P1 == TestCable.Alt_Cbl_3 || ModuleHelper.TestCable_P1 == TestCable.Alt_Cbl_4)
                {
                    iCableType = 1;
                }

                byte iDongleType = 0;

                // When the VIF has no DonType element, the device type defaults to Sink.
                USBPDDeviceType iDonType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                    .GetStaticPortElement(USB_PD_Module_C2_Enums.DonType) ?? USBPDDeviceType.Sink;

                VIF_Product_Type? iUT_Type = ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(USB_PD_Module_C2_Enums.UT_TYPE);

                // A missing UT_TYPE is treated as Gold, which leaves iDonType as it was read.
                // Silver overrides the read value with Hub.
                if (iUT_Type == null)
                {
                    iUT_Type = VIF_Product_Type.Gold ;
                }
                else if (iUT_Type == VIF_Product_Type.Silver)
                {
                    iDonType = USBPDDeviceType.Hub;
                }
                // Code 6 is chosen only for Bronze with a Hub read from the VIF. A Silver product
                // gets Hub forced above but still takes the else branch. For example, with UT_TYPE
                // Silver and DonType Sink, the dongle type sent is the numeric value of
                // USBPDDeviceType.Hub, not 6.
                if (iUT_Type == VIF_Product_Type.Bronze && iDonType == USBPDDeviceType.Hub)
                {
                    iDongleType = 6;//DP Alt Mode Hub type
                }
                else
                {
                    // In every other case the enum's underlying value is sent unchanged, so its
                    // numbering must match what the tester expects.
                    iDongleType = (byte)iDonType;
                }

                // This value comes from UFPorDFPState and is the fourth argument. It is distinct
                // from iUFPorDFPState further down, which holds the Type-C power source.
                Type_C_State_Machine iUFPorDFP_State = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                    .GetStaticPortElement(USB_PD_Module_C2_Enums.UFPorDFPState) ?? Type_C_State_Machine.NotDetermined;

                byte pdRev = 0;

                // If the specification revision element is missing, it defaults to Revision2, and
                // that value is then cast straight to the byte sent.
                SpecRevision? iSpec_Val = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                    .GetStaticPortElement(USB_PD_Module_C2_Enums.Specification_Revision2) ?? SpecRevision.Revision2;
                // For MustSetHigherArrayVersion, the revision byte is derived from the SpecVal of
                // the SBUSwapSupport element. A SpecVal of 2 gives 1, a SpecVal of 3 or 5 gives 3,
                // and a missing element also gives 3.
                if (iSpec_Val == SpecRevision.MustSetHigherArrayVersion)
                {
                    VIFElementClass objVif = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                        .GetStaticPortElement(USB_PD_Module_C2_Enums.SBUSwapSupport);
                    if (objVif != null)
                    {
                        if (objVif.SpecVal < 3)
                            pdRev = 1;
                        else
                            pdRev = 3;
                    }
                    else
                    {
                        pdRev = 3;
                    }
                }
                else
                {
                    pdRev = (byte)iSpec_Val;
                }

                // Each Status read falls back to NotSupported, so these nullable values are never
                // null. The .Value calls in the tester call therefore cannot throw for them.
                Status? iMatchVDO =
                    ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                        .GetStaticPortElement(USB_PD_Module_C2_Enums.PD_SOP_PSwapVDM_Support) ?? Status.NotSupported;

                Status? iSWBUCable = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                    .GetStaticPortElement(USB_PD_Module_C2_Enums.EngrMode) ?? Status.NotSupported;

                Status? iSBU_CHRGSwap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                    .GetStaticPortElement(USB_PD_Module_C2_Enums.SBUswap) ?? Status.NotSupported;

                // A missing billboard category is sent as the byte of
                // VDM_PRODUCT_Type_Cable.Undefined.
                VDM_PRODUCT_Type_Cable iBillboardDevCat = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                    .GetStaticPortElement(USB_PD_Module_C2_Enums.BillboardDevCategory) ?? VDM_PRODUCT_Type_Cable.Undefined;

                Status? iTBT_VDO_Support =
                    ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                        .GetStaticPortElement(USB_PD_Module_C2_Enums.PD2VCONNSwap) ?? Status.NotSupported;

                Status? iTBT_RetimerSupport =
                    ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                        .GetStaticPortElement(USB_PD_Module_C2_Enums.PD3Sink) ?? Status.NotSupported;

                Status? iTBT_OPtical_Support =
                ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                        .GetStaticPortElement(USB_PD_Module_C2_Enums.VCONNSourceSupport) ?? Status.NotSupported;

                // The optional DP content supplies four collections read below: the product
                // summary, SOP capabilities, SOP' capabilities and DisplayPort status.
                var optional = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetDPOptionalContent();

                var dpProductSummary = optional.DisplayPort_Product_Summary;

                // Only the first product summary entry is used. If the collection is empty, or its
                // first entry lacks the element, the fallback applies. An empty summary therefore
                // sends Sink, DP2_1 and UBR20.
                DP_Alt_Mode_Device_Type iDeviceType = dpProductSummary.Select(v => v.Value.GetVifElement(USB_PD_Module_C2_Enums.DPDev)).FirstOrDefault() 
                    ?? DP_Alt_Mode_Device_Type.Sink;

                DPAM_Version iDPAM_Version = dpProductSummary.Select(v => v.Value.GetVifElement(USB_PD_Module_C2_Enums.DPAM_Version))
                    .FirstOrDefault() ?? DPAM_Version.DP2_1;

                Max_DP_Signaling_Rate_Support iPortReceptacleType = dpProductSummary.Select(v => v.Value.GetVifElement(USB_PD_Module_C2_Enums.DPPRS))
                    .FirstOrDefault() ?? Max_DP_Signaling_Rate_Support.UBR20;

                // The Type-C power source element defaults to Vsafe5V and is sent as the fifteenth
                // argument.
                Type_C_Power_SRC? iUFPorDFPState = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                    .GetStaticPortElement(USB_PD_Module_C2_Enums.Type_C_Power_Source) ?? Type_C_Power_SRC.Vsafe5V;

                var vdOSOPCapabilities = optional.SOP_DP_Capabilities;
                // These initial values are what gets sent when SOP_DP_Capabilities is empty. The
                // two pin-assignment elements start null and are later sent as 0.
                SOP_DP_Capability iVDO_DP_Cap = SOP_DP_Capability.NotSupported;
                SOP_DP_Receptacle_Indication iVDO_Receptacle = SOP_DP_Receptacle_Indication.VConnSupported;
                SOP_USB2_Not_Used iVDO_USB2 = SOP_USB2_Not_Used.NotSupported;
                VIFElementClass iVDO_C_pinAssignment = null;
                SOP_DPAM_Version iVDO_DPAM_version = SOP_DPAM_Version.DP2_1;
                VIFElementClass iVDO_D_pinAssignment = null;
                // Every pass overwrites all six values, so with several entries the last one wins,
                // unlike the product summary where the first wins. An element missing from the
                // last entry falls back to its default instead of keeping a value from an earlier
                // entry.
                foreach (var item in vdOSOPCapabilities)
                {
                    iVDO_DP_Cap = item.Value.GetVifElement(USB_PD_Module_C2_Enums.SOP_DP_Capability) ?? SOP_DP_Capability.NotSupported;
                    iVDO_Receptacle = item.Value.GetVifElement(USB_PD_Module_C2_Enums.SOP_DP_Receptacle_Indication) ??
                                      SOP_DP_Receptacle_Indication.VConnSupported;
                    iVDO_USB2 = item.Value.GetVifElement(USB_PD_Module_C2_Enums.SOP_USB2_Not_Used) ??
                                SOP_USB2_Not_Used.NotSupported;
                    // The pin assignment is fetched as a VIFElementClass through
                    // PDValidationHelper. Only its SpecVal is sent, so a null result becomes 0.
                    iVDO_C_pinAssignment =
                    PDValidationHelper.GetPinAssignmentVifElement(item.Value, USB_PD_Module_C2_Enums.SOP_C_Pin_Assignment);
                    iVDO_DPAM_version = item.Value.GetVifElement(USB_PD_Module_C2_Enums.SOP_DPAM_Version) ??
                                        SOP_DPAM_Version.DP2_1;
                    iVDO_D_pinAssignment =
                        PDValidationHelper.GetPinAssignmentVifElement(item.Value,
                            USB_PD_Module_C2_Enums.SOP_D_Pin_Assignment);
                }

                // The SOP' starting values (UBR20, DP2_1, NotSupported, null pin assignments) are
                // what gets sent when SOPP_DisplayPort_Capabilities is empty.
                var vdOSOPPCapabilities = optional.SOPP_DisplayPort_Capabilities;
                VIFElementClass iSOPP_C_PinAssignment = null;
                VIFElementClass iSOPP_D_PinAssignment = null;
                SOPP_DPAM_Version iSOPP_DPAM_version = SOPP_DPAM_Version.DP2_1;
                SOPP_DP_Signaling_Rate iSOPP_DP_Signaling = SOPP_DP_Signaling_Rate.UBR20;
                SOPP_DP_UHBR13p5_Support iSOPP_DP_UHBR13p5 = SOPP_DP_UHBR13p5_Support.NotSupported;
                SOPP_DP_Active_Component iSOPP_DP_AC = SOPP_DP_Active_Component.NotSupported;
                // Same last-entry-wins rule as the SOP loop: each entry replaces all six SOP'
                // values, with a default for any element it lacks.
                foreach (var item in vdOSOPPCapabilities)
                {
                    iSOPP_DP_Signaling = item.Value.GetVifElement(USB_PD_Module_C2_Enums.SOPP_DP_Signaling_Rate) ?? SOPP_DP_Signaling_Rate.UBR20;
                    iSOPP_C_PinAssignment =
                    PDValidationHelper.GetPinAssignmentVifElement(item.Value, USB_PD_Module_C2_Enums.SOPP_C_Pin_Assignment);
                    iSOPP_D_PinAssignment =
                        PDValidationHelper.GetPinAssignmentVifElement(item.Value, USB_PD_Module_C2_Enums.SOPP_D_Pin_Assignment);
                    iSOPP_DP_UHBR13p5 = item.Value.GetVifElement(USB_PD_Module_C2_Enums.SOPP_DP_UHBR13p5_Support) ??
                                        SOPP_DP_UHBR13p5_Support.NotSupported;
                    iSOPP_DP_AC = item.Value.GetVifElement(USB_PD_Module_C2_Enums.SOPP_DP_Active_Component) ??
                                  SOPP_DP_Active_Component.NotSupported;
                    iSOPP_DPAM_version = item.Value.GetVifElement(USB_PD_Module_C2_Enums.SOPP_DPAM_Version) ?? SOPP_DPAM_Version.DP2_1;
                }

                var dpStatus = optional.DisplayPort_Status;

                // If DisplayPort_Status is empty, all three status values are sent as
                // NotSupported.
                SOP_DP_Src_Sink_Device_Connected iStatus_DeviceConnection = SOP_DP_Src_Sink_Device_Connected.NotSupported;
                SOP_DP_Suspend_Support iStatus_SuspendSupport = SOP_DP_Suspend_Support.NotSupported;
                SOP_DP_Multifunction_Preferred iStatus_MultiFunctionPrf = SOP_DP_Multifunction_Preferred.NotSupported;
                // Each status entry overwrites all three values, so only the last entry's values,
                // or their defaults, reach the tester.
                foreach (var item in dpStatus)
                {
                    iStatus_MultiFunctionPrf =
                        item.Value.GetVifElement(USB_PD_Module_C2_Enums.SOP_DP_Multifunction_Preferred) ??
                        SOP_DP_Multifunction_Preferred.NotSupported;
                    iStatus_DeviceConnection = item.Value.GetVifElement(USB_PD_Module_C2_Enums.SOP_DP_Src_Sink_Device_Connected) ??
                                               SOP_DP_Src_Sink_Device_Connected.NotSupported;
                    iStatus_SuspendSupport = item.Value.GetVifElement(USB_PD_Module_C2_Enums.SOP_DP_Suspend_Support) ??
                                             SOP_DP_Suspend_Support.NotSupported;
                }


                // The order of these arguments is the order the tester call expects, and every
                // value is cast down to a byte. The seventeenth argument is always sent as the
                // fixed value 1. A pin-assignment element that is null is sent as 0.
                objTestComm.objTester.Set_DP_Alt_Mode_VIF_Data((byte)iDPAM_Version, (byte)iCableType, iDongleType, (byte)iUFPorDFP_State, pdRev,
                (byte)iMatchVDO.Value, (byte)iSWBUCable.Value, (byte)iSBU_CHRGSwap.Value, (byte)iBillboardDevCat,
                (byte)iTBT_VDO_Support.Value, (byte)iTBT_RetimerSupport.Value, (byte)iTBT_OPtical_Support.Value, (byte)iDeviceType, (byte)iPortReceptacleType,
                (byte)iUFPorDFPState.Value, (byte)iVDO_DP_Cap, 1, (byte)iVDO_Receptacle, (byte)iVDO_USB2, (byte)(iVDO_C_pinAssignment?.SpecVal ?? 0),(byte)(iVDO_D_pinAssignment?.SpecVal ?? 0), (byte)iVDO_DPAM_version, (byte)iSOPP_DP_Signaling,
                (byte)(iSOPP_C_PinAssignment?.SpecVal ?? 0), (byte)(iSOPP_D_PinAssignment?.SpecVal ?? 0), (byte)iSOPP_DP_UHBR13p5, (byte)iSOPP_DP_AC, (byte)iSOPP_DPAM_version,
                (byte)iStatus_DeviceConnection, (byte)iStatus_MultiFunctionPrf, (byte)iStatus_SuspendSupport);
            }
            catch (Exception ex)
            {
                // The log line starts with the method name from reflection, followed by the full
                // exception text. Execution then returns normally, so the caller cannot tell the
                // send failed.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - {ex}");
            }
        }
    }
}
