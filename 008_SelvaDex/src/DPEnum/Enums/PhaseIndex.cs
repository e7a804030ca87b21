namespace SelvaDex.DPEnum.Enums
{
    public enum PhaseIndex
    {
        /// <summary>
        /// Unnumbered members take their place in order from 0; inserting one shifts every later
        /// value.
        /// </summary>
        LTDis_Phase,
        RecvCapsRead,
        CR_Phase,
        EQ_SL_Phase,
        Post_LT,
        General,
        DownSpread,
        DontCare,
        NoResponse,
        None
    }
}
