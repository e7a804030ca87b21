/*
 * Stores one power profile: voltage, current, minimum voltage, supply type, programmable supply
 * kind and object position, which the constructors set. It also holds capability flags, power
 * figures and per-voltage current limits, which callers set directly after construction.
 */
using System;

namespace SelvaDex
{
    public class PowerProfile
    {
        /// <summary>
        /// With no arguments this gives Voltage 5.0, Current 100.0/1000 = 0.1, MinVoltage 0,
        /// external power and a Fixed supply at index 0. Fast_Role_Swap_USB_Type_C_Current is
        /// always reset to Default_USB_power. MaxCurrent, PeakCurrent, dpower and the 15 V and 20 V
        /// limits are not parameters and stay 0.
        /// </summary>
        public PowerProfile(double dV = 5.0, double dC = 100.0 / 1000, bool extPowered = true, PowerSupplyType suppType = PowerSupplyType.Fixed, int index = 0, ProgrammablePowerSupplyType prgPwrSupType = ProgrammablePowerSupplyType.None, double minV = 0.0)
        {
            Voltage = dV;
            Current = dC;
            MinVoltage = minV;
            IsExtPowered = extPowered;
            supplyType = suppType;
            Fast_Role_Swap_USB_Type_C_Current = FRSwap.Default_USB_power;
            Index = index;
            PrgPwrSupplyType = prgPwrSupType;
        }
        /// <summary>The constructor under the names the PDO transition test uses; list and the
        /// current argument are not kept.</summary>
        public PowerProfile(double dV, double dC, bool? list, PowerSupplyType type, int objPos, ProgrammablePowerSupplyType pdoType, double current_Presode = 0.0)
            : this(dV, dC, suppType: type, index: objPos, prgPwrSupType: pdoType) { }

        /// <summary>
        /// Set from index, or from objPos in the second constructor.
        /// </summary>
        public int Index = 0;
        public double Voltage = 0.0;
        public double Current = 0.0;
        public double MinVoltage = 0.0;
        public double MaxCurrent = 0.0;
        public double operationalPower = 0.0;
        public bool IsExtPowered = true;
        public bool dataRoleSwapbitCleared = false;
        public bool USBCommCapbitCleared = false;
        /// <summary>
        /// USBSuspendedbitSet and DualRolePowerbitSet start true, while the other capability flags
        /// start false.
        /// </summary>
        public bool USBSuspendedbitSet = true;
        public bool HigherCapbitCleared = false;
        public bool DualRolePowerbitSet = true;
        public bool Isunchunked = true;
        public FRSwap Fast_Role_Swap_USB_Type_C_Current = FRSwap.Default_USB_power;
        public double PeakCurrent = 0.0;
        /// <summary>
        /// Reserved is only the initializer value; both constructors overwrite it, with Fixed by
        /// default.
        /// </summary>
        public PowerSupplyType supplyType = PowerSupplyType.Reserved;
        public double dpower = 0.0;
        public ProgrammablePowerSupplyType PrgPwrSupplyType = ProgrammablePowerSupplyType.None;
        public double Max_Current_15V = 0.0;
        public double Max_Current_20V = 0.0;
    }
}
