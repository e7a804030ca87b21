/*
 * Holds plain data about power capabilities. PowerRuleDataModel is a bag of public flags and short
 * counters whose names mark voltage, current and PDO categories; nothing in this code sets them.
 * PowerProfileModel describes one supply entry by supply type, programmable type, voltage range,
 * current, power and a derived standard voltage. Its five-argument constructor derives that
 * standard voltage from the maximum voltage through GetAPDOStdVoltage. All other fields are
 * assigned only by the constructors or by callers, since every member is public.
 */
using SelvaDex;

namespace USB_PDModule.USBPD_Rev2.Model
{
    public class PowerRuleDataModel
    {
        public bool Is5V_3AFound;
        public bool Is5V_Lessthan3AFound;
        public bool Is9V_3AFound;
        public bool Is9V_Lessthan3AFound;
        public bool Is12V_Lessthan3AFound;
        public bool Is15V_3AFound;
        public bool Is15V_Lessthan3AFound;
        public bool Is20V_3AFound;
        public bool Is20V_Lessthan3AFound;
        
        public bool Is9V_Prog_3AFound;
        public bool Is9V_Prog_Lessthan3AFound;
        
        public bool Is15V_Prog_Lessthan3AFound;
        public bool Is15V_Prog_3AFound;

        public bool Is20V_Prog_3AFound;
        public bool Is20V_Prog_Lessthan3AFound;
        public bool Is20V_Prog_5AFound;

        /// <summary>
        /// 28V
        /// </summary>
        public bool Is28V_5AFound;
        /// <summary>
        /// 36
        /// </summary>
        public bool Is36V_5AFound;
       
        /// <summary>
        /// 48V
        /// </summary>
        public bool Is48V_5AFound;

        public bool Is15V_28V_AVS_5AFound;
        public bool Is15V_36V_AVS_5AFound;
        public bool Is15V_48V_AVS_5AFound;

        public short FixedPdoCnt;
        public short AugPdoCnt;
        public short AVSPdoCnt;
        public short SPR_AVSPdoCnt;

        public bool Is15V_AVSFound;
        public bool Is20V_AVSFound;
        
        public short AdditionalFixedPdoCnt;
    }

    public class PowerProfileModel
    {
        //Interface Values
        public PowerSupplyType supTypeVIF;
        public ProgrammablePowerSupplyType apdoSupTypeVIF;

        /// <summary>
        /// Each double field starts at 0 from its initializer, so a constructor that skips a field
        /// leaves it at 0.
        /// </summary>
        public double maxCurrVIF = 0; //Maximum current supported with respective to voltage
        public double voltageVIF = 0; //Maximum voltage
        public double minVltVIF = 0;
        public double maxPwrVIF = 0;
        public double stdAPDOVltVIF = 0;

        public PowerProfileModel()
        {
            supTypeVIF = PowerSupplyType.FixedSupply;
            apdoSupTypeVIF = ProgrammablePowerSupplyType.None;
            maxCurrVIF = 0;
            voltageVIF = 0;
            minVltVIF = 0;
            maxPwrVIF = 0;
            stdAPDOVltVIF = 0;
        }

        /// <summary>
        /// Sets only the type, voltage and current; minVltVIF, maxPwrVIF and stdAPDOVltVIF stay at
        /// 0.
        /// </summary>
        public PowerProfileModel(PowerSupplyType supType, double voltage, double maxcurr)
        {
            supTypeVIF = supType;
            maxCurrVIF = maxcurr;
            voltageVIF = voltage;
        }

        /// <summary>
        /// voltageVIF receives the maximum voltage and minVltVIF the minimum, so for a range entry
        /// voltageVIF is the upper bound.
        /// </summary>
        public PowerProfileModel(PowerSupplyType supType, ProgrammablePowerSupplyType apdoSupType
            , double minVlt, double maxVlt, double maxcurr)
        {
            supTypeVIF = supType;
            apdoSupTypeVIF = apdoSupType;
            maxCurrVIF = maxcurr;
            voltageVIF = maxVlt;
            minVltVIF = minVlt;
            GetAPDOStdVoltage(maxVlt);            
        }

        /// <summary>
        /// Sets stdAPDOVltVIF from an exact match on maxVlt: 11 gives 9, 16 gives 15 and 21 gives
        /// 20. Any other value, such as 20, leaves the field as it was, which is 0 when called from
        /// the constructor. Nothing is returned despite the name.
        /// </summary>
        public void GetAPDOStdVoltage(double maxVlt)
        {
            if (maxVlt == 11)
            {
                stdAPDOVltVIF = 9;
            }
            else if (maxVlt == 16)
            {
                stdAPDOVltVIF = 15;
            }
            else if (maxVlt == 21)
            {
                stdAPDOVltVIF = 20;
            }
            else
            {

            }
        }
    }
}
