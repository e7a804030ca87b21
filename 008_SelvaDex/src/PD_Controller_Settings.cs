using System;
using System.ComponentModel;

namespace SelvaDex
{
    /// <summary>
    /// Serializable, so renaming or reordering members breaks any data already stored by member
    /// name or value. Members take implicit values from 0, so Rp_Default_900mA is 0 and NONE is 6.
    /// </summary>
    [Serializable]
    public enum RpValue
    {
        /// <summary>
        /// The digit before the colon matches the member's implicit value for the three Rp current
        /// levels.
        /// </summary>
        [Description("0:Default")]
        Rp_Default_900mA,
        [Description("1:1.5A")]
        Rp_1_5A,
        [Description("2:3A")]
        Rp_3A,
        Deterministic_CC1,
        Deterministic_CC2,
        Deterministic_VConn,
        NONE //End of the enum
    }

    [Serializable]
    public enum PortDataRole
    {
        UFP,
        DFP,
        DRP,
        NONE
    }

    [Serializable]
    public enum PortPowerRole
    {
        Sink,
        Source,
        DFP_UFP,
        CablePlug,
        NONE
    }

    [Serializable]
    public enum Port_Power_Role
    {
        [Description("SNK")]
        Sink,
        [Description("SRC")]
        Source,
        [Description("DFP_UFP")]
        DFP_UFP,
        [Description("CablePlug")]
        CablePlug,
        [Description("")]
        NONE
    }

    [Serializable]
    public enum SupportedPDMode
    {
        PD_2_0,
        PD_3_0,
        BOTH,
        NONE
    }
}   
