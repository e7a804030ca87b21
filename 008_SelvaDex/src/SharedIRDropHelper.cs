/*
 * Translates between TestCable selection values, CableType values and numbered IR drop cable
 * locations. The result depends on the host application type, read from
 * FWAppObj.FWHost.ApplicationType at each call. USBPDPhy uses the two BRIVATRA SPL and two Type-C
 * cables. IRDROP, and in the location methods any other type, uses the two EPR cables and
 * TYPE_C_CABLE instead. Each method catches exceptions, logs them through the host debug logger
 * and returns its starting default. DecideIR_Drop_Location also reports a cable from the wrong
 * family to the user.
 */
using AppFrameWork;
using SelvaDex.DPEnum;
using System;
using System.Reflection;
using System.Windows.Forms;

namespace SelvaDex
{
    public class SharedIRDropHelper
    {
        public SharedIRDropHelper() { }

        /// <summary>
        /// IndexTestCable is compared with the integer values of TestCable members, so a caller's
        /// index must line up with those values. The first four choices map to their own CableType,
        /// except under IRDROP, where they become EPR cable 1, EPR cable 2, or TYPE_C_CABLE for
        /// either Type-C cable. For example, (int)TestCable.USB_Type_C_Cable2 under IRDROP yields
        /// TYPE_C_CABLE. The EPR, captive and no-cable values map one to one, and anything else
        /// gives BRIVATRA_SPL_CABLE.
        /// </summary>
        public CableType GetCableTypeFromTestCableValue(int IndexTestCable)
        {
            // Returned unchanged only if an exception is thrown before any branch assigns a value.
            CableType cableType = CableType.BRIVATRA_SPL_Cable1;
            try
            {
                // using else if in case the TestCableList order changes in next release. 
                if ((IndexTestCable == (int)TestCable.BRIVATRA_SPL_Cable1))
                {
                    cableType = CableType.BRIVATRA_SPL_Cable1;
                    // Only the IRDROP application swaps these legacy choices for EPR cables. Any
                    // other application type, not just USBPDPhy, keeps the legacy type.
                    if (FWAppObj.FWHost.ApplicationType == AppType.IRDROP)
                        cableType = CableType.BRIVATRA_SPL_EPR_CABLE_1;
                }
                else if ((IndexTestCable == (int)TestCable.BRIVATRA_SPL_Cable2))
                {
                    cableType = CableType.BRIVATRA_SPL_Cable2;
                    if (FWAppObj.FWHost.ApplicationType == AppType.IRDROP)
                        cableType = CableType.BRIVATRA_SPL_EPR_CABLE_2;
                }
                else if ((IndexTestCable == (int)TestCable.USB_Type_C_Cable1))
                {
                    cableType = CableType.USB_Type_C_Cable1;
                    if (FWAppObj.FWHost.ApplicationType == AppType.IRDROP)
                        cableType = CableType.TYPE_C_CABLE;
                }
                else if ((IndexTestCable == (int)TestCable.USB_Type_C_Cable2))
                {
                    cableType = CableType.USB_Type_C_Cable2;
                    if (FWAppObj.FWHost.ApplicationType == AppType.IRDROP)
                        cableType = CableType.TYPE_C_CABLE;
                }
                else if ((IndexTestCable == (int)TestCable.BRIVATRA_SPL_EPR_CABLE_1))
                {
                    cableType = CableType.BRIVATRA_SPL_EPR_CABLE_1;
                }
                else if ((IndexTestCable == (int)TestCable.BRIVATRA_SPL_EPR_CABLE_2))
                {
                    cableType = CableType.BRIVATRA_SPL_EPR_CABLE_2;
                }
                else if ((IndexTestCable == (int)TestCable.CAPTIVE_CABLE))
                {
                    cableType = CableType.CAPTIVE_CABLE;
                }
                else if ((IndexTestCable == (int)TestCable.NO_CABLE))
                {
                    cableType = CableType.NO_CABLE;
                }
                else
                {
                    // existing behavior fallback
                    cableType = CableType.BRIVATRA_SPL_CABLE;
                }
            }
            catch (Exception ex)
            {
                // Logs the method name and the exception, then falls through to return the current
                // cableType.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Logs_Normal, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name,
                                                                                            ex));
            }
            return cableType;
        }

        /// <summary>
        /// Maps a CableType back to a TestCable. The independent ifs each test a different value,
        /// so at most one assigns. Types without their own TestCable fold onto a first cable, and
        /// unlisted types return NONE. Round trip under IRDROP: TYPE_C_CABLE becomes
        /// USB_Type_C_Cable1 here, and GetCableTypeFromTestCableValue turns that back into
        /// TYPE_C_CABLE.
        /// </summary>
        public TestCable Fetch_SimilarCableType(CableType Type)
        {
            // Stays NONE for any CableType not tested below, and also if an exception occurs.
            TestCable cable_type = TestCable.NONE;
            try
            {
                if (Type == CableType.BRIVATRA_SPL_Cable1)
                {
                    cable_type = TestCable.BRIVATRA_SPL_Cable1;
                }
                if (Type == CableType.BRIVATRA_SPL_Cable2)
                {
                    cable_type = TestCable.BRIVATRA_SPL_Cable2;
                }
                if (Type == CableType.USB_Type_C_Cable1)
                {
                    cable_type = TestCable.USB_Type_C_Cable1;
                }
                if (Type == CableType.USB_Type_C_Cable2)
                {
                    cable_type = TestCable.USB_Type_C_Cable2;
                }
                if (Type == CableType.CAPTIVE_CABLE)
                {
                    cable_type = TestCable.CAPTIVE_CABLE;
                }
                if (Type == CableType.NO_CABLE)
                {
                    cable_type = TestCable.NO_CABLE;
                }
                // The generic BRIVATRA_SPL_CABLE, which GetCableTypeFromTestCableValue returns for
                // unknown indexes, comes back as cable 1.
                if (Type == CableType.BRIVATRA_SPL_CABLE)
                {
                    cable_type = TestCable.BRIVATRA_SPL_Cable1;
                }
                // Both Type-C selections collapse into TYPE_C_CABLE under IRDROP, so the way back
                // can only pick USB_Type_C_Cable1.
                if (Type == CableType.TYPE_C_CABLE)
                {
                    cable_type = TestCable.USB_Type_C_Cable1;
                }
                // The EPR cable with no number is treated as EPR cable 1.
                if (Type == CableType.BRIVATRA_SPL_EPR_CABLE)
                {
                    cable_type = TestCable.BRIVATRA_SPL_EPR_CABLE_1;
                }
                if (Type == CableType.BRIVATRA_SPL_EPR_CABLE_1)
                {
                    cable_type = TestCable.BRIVATRA_SPL_EPR_CABLE_1;
                }
                if (Type == CableType.BRIVATRA_SPL_EPR_CABLE_2)
                {
                    cable_type = TestCable.BRIVATRA_SPL_EPR_CABLE_2;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Logs_Normal, "Fetch_SimilarCableType -->>" + ex);
            }

            return cable_type;
        }

        /// <summary>
        /// Under USBPDPhy, Loc_1 to Loc_4 map to SPL cable 1, SPL cable 2, Type-C cable 1 and
        /// Type-C cable 2, and unknown locations fall back to SPL cable 1. Every other application
        /// type maps Loc_1 and Loc_2 to the EPR cables and Loc_3 to TYPE_C_CABLE. There, Loc_4 and
        /// unknown locations fall back to EPR cable 1.
        /// </summary>
        public CableType DecideCableType_Location(IrDropCableLocation location)
        {
            CableType tmpCableType = CableType.BRIVATRA_SPL_Cable1;
            try
            {
                // The test here is for USBPDPhy, while GetCableTypeFromTestCableValue tests for
                // IRDROP. An application type that is neither gets EPR cables here but legacy
                // cables there.
                if (FWAppObj.FWHost.ApplicationType == AppType.USBPDPhy)
                {
                    if (location == IrDropCableLocation.Loc_1)
                    {
                        tmpCableType = CableType.BRIVATRA_SPL_Cable1;
                    }
                    else if (location == IrDropCableLocation.Loc_2)
                    {
                        tmpCableType = CableType.BRIVATRA_SPL_Cable2;
                    }
                    else if (location == IrDropCableLocation.Loc_3)
                    {
                        tmpCableType = CableType.USB_Type_C_Cable1;
                    }
                    else if (location == IrDropCableLocation.Loc_4)
                    {
                        tmpCableType = CableType.USB_Type_C_Cable2;
                    }
                    else
                    {
                        tmpCableType = CableType.BRIVATRA_SPL_Cable1;
                    }
                }
                else
                {
                    if (location == IrDropCableLocation.Loc_1)
                    {
                        tmpCableType = CableType.BRIVATRA_SPL_EPR_CABLE_1;
                    }
                    else if (location == IrDropCableLocation.Loc_2)
                    {
                        tmpCableType = CableType.BRIVATRA_SPL_EPR_CABLE_2;
                    }
                    else if (location == IrDropCableLocation.Loc_3)
                    {
                        tmpCableType = CableType.TYPE_C_CABLE;
                    }
                    else
                    {
                        tmpCableType = CableType.BRIVATRA_SPL_EPR_CABLE_1;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Logs_Normal, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name,
                                                                                            ex));
            }
            return tmpCableType;
        }

        /// <summary>
        /// Performs the reverse of DecideCableType_Location for the current application type. For
        /// example, USBPDPhy with USB_Type_C_Cable1 gives 3, and IRDROP with TYPE_C_CABLE also
        /// gives 3. A cable from the other family is logged, "Unexpected Cable Type" is shown
        /// through the host, and 1 is returned.
        /// </summary>
        public int DecideIR_Drop_Location(CableType currentCableType)
        {
            // Location 1 is returned for unexpected cable types and on any exception, as well as
            // for the first cable of each family.
            int ir_drop_location_status = 1;
            try
            {
                if (FWAppObj.FWHost.ApplicationType == AppType.USBPDPhy)
                {
                    switch (currentCableType)
                    {
                        case CableType.BRIVATRA_SPL_Cable1:
                        case CableType.BRIVATRA_SPL_Cable2:
                        case CableType.USB_Type_C_Cable1:
                        case CableType.USB_Type_C_Cable2:
                            // The outer switch only separates the accepted cables from the warning
                            // branch; this inner switch picks the number, 1 to 4, in the same
                            // order DecideCableType_Location uses for Loc_1 to Loc_4.
                            switch (currentCableType)
                            {
                                case CableType.BRIVATRA_SPL_Cable1: ir_drop_location_status = 1;
                                    break;
                                case CableType.BRIVATRA_SPL_Cable2: ir_drop_location_status = 2;
                                    break;
                                case CableType.USB_Type_C_Cable1: ir_drop_location_status = 3;
                                    break;
                                case CableType.USB_Type_C_Cable2: ir_drop_location_status = 4;
                                    break;
                            }

                            break;
                        default:
                            // Both the log entry and the message box fire for each unexpected
                            // call, and the method then still returns the default of 1.
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Logs_Normal, MethodBase.GetCurrentMethod().Name + "" +
                                                               $@" - unexpected cable type {currentCableType} in {FWAppObj.FWHost.ApplicationType.DeclaredName()}");
                            FWAppObj.FWHost.ShowMessage("Unexpected Cable Type", "IR Drop Cable Type");

                            break;
                    }
                }
                else // Current Application is IRDROP
                {
                    // This branch runs for every application type other than USBPDPhy, and accepts
                    // only the two EPR cables and TYPE_C_CABLE.
                    switch (currentCableType)
                    {
                        case CableType.BRIVATRA_SPL_EPR_CABLE_1:
                        case CableType.BRIVATRA_SPL_EPR_CABLE_2:
                        case CableType.TYPE_C_CABLE:
                            // Gives 1, 2 or 3, matching Loc_1 to Loc_3 in
                            // DecideCableType_Location; no cable maps to 4 in this family.
                            switch (currentCableType)
                            {
                                case CableType.BRIVATRA_SPL_EPR_CABLE_1: ir_drop_location_status = 1;
                                    break;
                                case CableType.BRIVATRA_SPL_EPR_CABLE_2: ir_drop_location_status = 2;
                                    break;
                                case CableType.TYPE_C_CABLE: ir_drop_location_status = 3;
                                    break;
                            }
                            break;
                        default:
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Logs_Normal, MethodBase.GetCurrentMethod().Name + "" +
                                                               $@" - unexpected cable type {currentCableType} in {FWAppObj.FWHost.ApplicationType.DeclaredName()}");
                            FWAppObj.FWHost.ShowMessage("Unexpected Cable Type", "IR Drop Cable Type");
                            break;
                    }

                }
            }
            catch (Exception ex)
            {
                // Logs and falls through, returning whatever location was set before the
                // exception, or 1 if none was set.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Logs_Normal, string.Format("{0} - {1}",
                                                                                            MethodBase.GetCurrentMethod().Name,
                                                                                            ex));
            }
            return ir_drop_location_status;
        }
    }
}
