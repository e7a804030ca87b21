namespace SelvaDex.DPEnum.Enums
{
    public enum VDMSeqSt
    {
        ID,
        SVID,
        Mode,
        Enter,
        DPStatus,
        /// <summary>
        /// DPCfg and Attention share DPStatus's value, so they cannot be told apart at run time and
        /// ToString may return any of the three names; Exit follows as DPStatus plus one.
        /// </summary>
        DPCfg = DPStatus,
        Attention = DPStatus,
        Exit,
        None
    }
}
