/*
 * Lists the passive and active SBU states; each Description starts with the member's numeric
 * value.
 */
using System.ComponentModel;

namespace SelvaDex
{
    public enum SBUTypc
    {
        [Description("0:SBU is Passive")]
        sbu_Passive = 0,
        [Description("1:SBU is Active")]
        sbu_Active = 1
    }
}
