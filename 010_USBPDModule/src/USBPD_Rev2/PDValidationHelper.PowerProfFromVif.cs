/*
 * Turns a keyed set of VIF PDO records into a list of PowerProfile objects, one for each record
 * that carries the fields its supply type needs. One scan first picks the field layout for the
 * whole set. If any record's first field is the IDX_PDO_TYPE_0 element, every record is read with
 * the plain indices; otherwise the supply type comes from IDX_SRC_SINK_CBL and the fields from the
 * _EPR indices. Each record's supply type selects a case that looks up its elements with
 * GetVifElement, checks the required ones for null and fills a profile from their DecodedVal
 * values. Records with an unmatched type or a missing required element are skipped, and any
 * exception ends the loop, is logged and leaves the profiles built so far as the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using AppFrameWork;
using Microsoft.CSharp.RuntimeBinder;
using SelvaDex;

namespace USB_PDModule.USBPD_Rev2
{
	public partial class PDValidationHelper
	{
		/// <summary>
		/// Returns a new list in the dictionary's enumeration order, with each profile's Index
		/// holding its dictionary key. For example, take key 1 as a Fixed record with current and
		/// voltage, and key 2 as a Variable record missing its minimum voltage. The result is one
		/// profile with Index 1. A null dictionary makes Any throw, so the catch logs it and the
		/// list comes back empty.
		/// </summary>
		public List<PowerProfile> GetPowerProfFromVIF(Dictionary<int, VIFComplexType> vifPowerProPDOs)
		{
            PowerProfile powerProfile = null;
            List<PowerProfile> list = new List<PowerProfile>();
            try
            {
                USB_PD_Module_C2_Enums targetSrcPDOType = USB_PD_Module_C2_Enums.IDX_PDO_TYPE_0;
                // The layout is chosen once, not per record, so a mixed set is read entirely with
                // the plain indices as soon as one record matches. Any stops at the first match.
                // Records before it must each have a first field, or the lookup throws and the
                // result is empty.
                bool isFixedSupply = vifPowerProPDOs.Any<KeyValuePair<int, VIFComplexType>>(pdoEnum => pdoEnum.Value.VifFieldList[0].Enum.DeclaredName() == targetSrcPDOType.DeclaredName());
                foreach (KeyValuePair<int, VIFComplexType> pdoEnum in vifPowerProPDOs)
                {
                    // Reset on every record so a profile built for the previous record is not
                    // added a second time when this record yields none.
                    powerProfile = null;
                    // A one-element array seeded with the enum's zero value; both branches
                    // overwrite it before it is switched on.
                    PowerSupplyType?[] powerSupplyTypes = new PowerSupplyType?[]
                    {
                        new PowerSupplyType?(0)
                    };
                    if (isFixedSupply)
                    {
                        // Plain layout: the supply type comes from the IDX_PDO_TYPE_0 element, and
                        // the cases below read the non-EPR indices.
                        powerSupplyTypes[0] = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_PDO_TYPE_0);

                        // A null type, or one with no case here, matches nothing, so powerProfile
                        // stays null and the record is dropped.
                        switch (powerSupplyTypes[0])
                        {
                            case PowerSupplyType.Fixed:
                                PeakCurrentCapability? peakCurrentCapability = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_PK_CRNT);
                                VIFElementClass CurrentPDO = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_MAX_CRNT);
                                VIFElementClass VoltagePDO = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_V_LSB);

                                if (CurrentPDO != null && VoltagePDO != null)
                                {
                                    // Every case passes the same constructor arguments and then
                                    // sets its own members in the initializer. supplyType always
                                    // takes the type read for this record.
                                    powerProfile = new PowerProfile(5, 0.1, true, PowerSupplyType.Fixed, 0, ProgrammablePowerSupplyType.NA)
                                    {
                                        Index = pdoEnum.Key,
                                        supplyType = powerSupplyTypes[0].Value,
                                        PeakCurrent = Convert.ToDouble(peakCurrentCapability),
                                        MaxCurrent = CurrentPDO.DecodedVal,
                                        Voltage = VoltagePDO.DecodedVal
                                    };
                                }
                                break;
                            case PowerSupplyType.ProgrammablePowerSupply:
                                // The APDO type is required in both programmable forms below. Its
                                // enum value, converted to a number, is what gets stored in
                                // operationalPower.
                                ProgrammablePowerSupplyType? programmablePowerSupplyType = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_APDO_TYPE);
                                PeakCurrentCapability? peakCurrentCapability2 = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_PK_CRNT);
                                VIFElementClass MaxCurrentPDO = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_MAX_CRNT);
                                VIFElementClass MinVoltagePDO = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_MIN_V);
                                VIFElementClass MaxVoltagePDO = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_MAX_V_LSB);
                                VIFElementClass dPowerPDO = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_DPOWER);

                                // The max-current form is tested first. A record that has both max
                                // current and dPower takes this form, so its dPower and peak
                                // current are not stored.
                                if (programmablePowerSupplyType != null && MaxCurrentPDO != null && MinVoltagePDO != null && MaxVoltagePDO != null)
                                {
                                    powerProfile = new PowerProfile(5, 0.1, true, PowerSupplyType.Fixed, 0, ProgrammablePowerSupplyType.NA)
                                    {
                                        Index = pdoEnum.Key,
                                        supplyType = powerSupplyTypes[0].Value,
                                        operationalPower = Convert.ToDouble(programmablePowerSupplyType.Value),
                                        MaxCurrent = MaxCurrentPDO.DecodedVal,
                                        MinVoltage = MinVoltagePDO.DecodedVal,
                                        Voltage = MaxVoltagePDO.DecodedVal
                                    };
                                }
                                else if (programmablePowerSupplyType != null && dPowerPDO != null && MinVoltagePDO != null && MaxVoltagePDO != null)
                                {
                                    // Fallback when max current is missing: dPower stands in for
                                    // it, and the peak current is stored, as 0 if that element is
                                    // absent.
                                    powerProfile = new PowerProfile(5, 0.1, true, PowerSupplyType.Fixed, 0, ProgrammablePowerSupplyType.NA)
                                    {
                                        Index = pdoEnum.Key,
                                        supplyType = powerSupplyTypes[0].Value,
                                        operationalPower = Convert.ToDouble(programmablePowerSupplyType.Value),
                                        PeakCurrent = Convert.ToDouble(peakCurrentCapability2),
                                        MinVoltage = MinVoltagePDO.DecodedVal,
                                        Voltage = MaxVoltagePDO.DecodedVal,
                                        dpower = dPowerPDO.DecodedVal
                                    };
                                }

                                break;
                            case PowerSupplyType.Variable:
                                VIFElementClass MaxCurrentPDO3 = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_MAX_CRNT);
                                VIFElementClass MinVoltagePDO3 = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_MIN_V);
                                VIFElementClass MaxVoltagePDO3 = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_MAX_V_LSB);

                                // A variable supply needs max current plus both voltage bounds.
                                // The maximum bound goes into Voltage.
                                if (MaxCurrentPDO3 != null && MinVoltagePDO3 != null && MaxVoltagePDO3 != null)
                                {
                                    powerProfile = new PowerProfile(5, 0.1, true, PowerSupplyType.Fixed, 0, ProgrammablePowerSupplyType.NA)
                                    {
                                        Index = pdoEnum.Key,
                                        supplyType = powerSupplyTypes[0].Value,
                                        MaxCurrent = MaxCurrentPDO3.DecodedVal,
                                        MinVoltage = MinVoltagePDO3.DecodedVal,
                                        Voltage = MaxVoltagePDO3.DecodedVal
                                    };
                                }
                                break;
                            case PowerSupplyType.Battery:
                                VIFElementClass MinVoltagePDO4 = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_MIN_V);
                                VIFElementClass MaxVoltagePDO4 = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_MAX_V_LSB);
                                VIFElementClass OperationalPowerPdo = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_PWR_LSB);

                                // A battery supply needs both voltage bounds and the IDX_PWR_LSB
                                // element, whose decoded value becomes operationalPower. No
                                // current is stored.
                                if (MinVoltagePDO4 != null && MaxVoltagePDO4 != null && OperationalPowerPdo != null)
                                {
                                    powerProfile = new PowerProfile(5, 0.1, true, PowerSupplyType.Fixed, 0, ProgrammablePowerSupplyType.NA)
                                    {
                                        Index = pdoEnum.Key,
                                        supplyType = powerSupplyTypes[0].Value,
                                        MinVoltage = MinVoltagePDO4.DecodedVal,
                                        Voltage = MaxVoltagePDO4.DecodedVal,
                                        operationalPower = OperationalPowerPdo.DecodedVal
                                    };
                                }
                                break;
                        }
                    }
                    else
                    {
                        // EPR layout: the supply type comes from IDX_SRC_SINK_CBL, and each case
                        // reads the _EPR indices instead.
                        powerSupplyTypes[0] = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_SRC_SINK_CBL);

                        switch (powerSupplyTypes[0])
                        {
                            case PowerSupplyType.Fixed:
                                // In this layout, fixed and variable supplies fill Current rather
                                // than MaxCurrent, and no peak current is read.
                                VIFElementClass CurrentPDO3 = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_MAX_CRNT_EPR);
                                VIFElementClass VoltagePDO3 = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_V_LSB_EPR);

                                if (CurrentPDO3 != null && VoltagePDO3 != null)
                                {
                                    powerProfile = new PowerProfile(5, 0.1, true, PowerSupplyType.Fixed, 0, ProgrammablePowerSupplyType.NA)
                                    {
                                        Index = pdoEnum.Key,
                                        supplyType = powerSupplyTypes[0].Value,
                                        Current = CurrentPDO3.DecodedVal,
                                        Voltage = VoltagePDO3.DecodedVal
                                    };
                                }
                                break;
                            case PowerSupplyType.ProgrammablePowerSupply:
                                // The APDO type is read from IDX_APDO_EPR_TYPE here, and as in the
                                // plain layout its numeric value lands in operationalPower.
                                ProgrammablePowerSupplyType? programmablePowerSupplyType = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_APDO_EPR_TYPE);
                                VIFElementClass MinVoltagePDO5 = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_MIN_V_EPR);
                                VIFElementClass MaxVoltagePDO5 = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_MAX_V_LSB_EPR);

                                // Only the APDO type and the voltage bounds are required here. Current is not read
                                // for EPR programmable supplies.
                                if (programmablePowerSupplyType != null && MinVoltagePDO5 != null && MaxVoltagePDO5 != null)
                                {
                                    powerProfile = new PowerProfile(5, 0.1, true, PowerSupplyType.Fixed, 0, ProgrammablePowerSupplyType.NA)
                                    {
                                        Index = pdoEnum.Key,
                                        supplyType = powerSupplyTypes[0].Value,
                                        operationalPower = Convert.ToDouble(programmablePowerSupplyType.Value),
                                        MinVoltage = MinVoltagePDO5.DecodedVal,
                                        Voltage = MaxVoltagePDO5.DecodedVal
                                    };
                                }
                                break;
                            case PowerSupplyType.Variable:
                                VIFElementClass MinVoltagePDO6 = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_MIN_V_EPR);
                                VIFElementClass MaxVoltagePDO6 = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_MAX_V_LSB_EPR);
                                VIFElementClass CurrentPDO6 = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_MAX_CRNT_EPR);

                                // All three elements are required. The maximum voltage bound is
                                // stored in Voltage, next to MinVoltage.
                                if (MinVoltagePDO6 != null && MaxVoltagePDO6 != null && CurrentPDO6 != null)
                                {
                                    powerProfile = new PowerProfile(5, 0.1, true, PowerSupplyType.Fixed, 0, ProgrammablePowerSupplyType.NA)
                                    {
                                        Index = pdoEnum.Key,
                                        supplyType = powerSupplyTypes[0].Value,
                                        MinVoltage = MinVoltagePDO6.DecodedVal,
                                        Voltage = MaxVoltagePDO6.DecodedVal,
                                        Current = CurrentPDO6.DecodedVal
                                    };
                                }
                                break;
                            case PowerSupplyType.Battery:
                                // Operational power for an EPR battery is taken from the decoded
                                // value of the IDX_PK_CRNT_EPR element.
                                VIFElementClass OperationalPowerPdo7 = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_PK_CRNT_EPR);
                                VIFElementClass MinVoltagePDO7 = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_MIN_V_EPR);
                                VIFElementClass MaxVoltagePDO7 = pdoEnum.Value.GetVifElement(USB_PD_Module_C2_Enums.IDX_MAX_V_LSB_EPR);

                                // All three elements are required, otherwise the battery record
                                // produces no profile.
                                if (MinVoltagePDO7 != null && MaxVoltagePDO7 != null && OperationalPowerPdo7 != null)
                                {
                                    powerProfile = new PowerProfile(5, 0.1, true, PowerSupplyType.Fixed, 0, ProgrammablePowerSupplyType.NA)
                                    {
                                        Index = pdoEnum.Key,
                                        supplyType = powerSupplyTypes[0].Value,
                                        MinVoltage = MinVoltagePDO7.DecodedVal,
                                        Voltage = MaxVoltagePDO7.DecodedVal,
                                        operationalPower = OperationalPowerPdo7.DecodedVal
                                    };
                                }
                                break;
                        }
                    }

                    // Only records that reached a complete profile are appended. Skipped records
                    // leave no gap marker, so callers must use Index rather than list position to
                    // find the source key.
                    if (powerProfile != null)
                    {
                        list.Add(powerProfile);
                    }
                }
            }
            catch (Exception ex)
            {

                // The log text is the method name followed directly by the exception's full text,
                // with no separator. Profiles added before the failing record stay in the list;
                // that record and all later ones are lost.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMode, $"{MethodBase.GetCurrentMethod().Name}{ex}", DebLogIdentifier.Current);
            }

            // Reached on every path, so the caller always gets a list, possibly empty, and never
            // null.
            return list;
		}
	}
}
