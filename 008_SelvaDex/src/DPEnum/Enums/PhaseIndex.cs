/*
 * Declares PhaseIndex, whose first ten members take implicit values 0 to 9, followed by explicitly
 * numbered members from 10 upward.
 */
namespace SelvaDex.DPEnum
{
    public static partial class Enums
    {
    public enum PhaseIndex
    {
        LTDis_Phase,
        RecvCapsRead,
        CR_Phase,
        EQ_SL_Phase,
        Post_LT,
        General,
        DownSpread,
        DontCare,
        NoResponse,
        None,
        // Names the callers use: aliases of the members above, and new members.
        AuxLessLT = 10,
        Invalid = 11,
        LinkEstablishment = 12,
        Max = 13,
        NA = 14,
        NormalData = 15,
        Phase1 = 16,
        Phase2 = 17,
        Phase3 = 18,
        Phase4 = 19,
        /// <summary>
        /// These aliases take the values 2, 3 and 4 of earlier members, so they compare equal to
        /// them.
        /// </summary>
        PhaseIndex_CR = CR_Phase,
        PhaseIndex_EQ = EQ_SL_Phase,
        PhaseIndex_Idle = 22,
        PhaseIndex_Post_LT = Post_LT,
        PreClock = 24,
        Reset = 25,
    }
}
}
