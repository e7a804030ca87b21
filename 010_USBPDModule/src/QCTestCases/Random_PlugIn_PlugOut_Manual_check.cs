namespace USB_PDModule.QCTestCases
{
    /// <summary>
    /// The operator's record of the manual random plug-in/plug-out run of QC4.IOP.15: how many
    /// reconnects were made and the operator's remark. Both stay at their start values until the
    /// operator fills them in.
    /// </summary>
    class Random_PlugIn_PlugOut_Manual_check
    {
        PD_TesterCommCfg m_ObjCommonConfi;

        public int FinalCount { get; set; } = 0;

        public string TestResultDesc { get; set; } = "";

        public Random_PlugIn_PlugOut_Manual_check(PD_TesterCommCfg objCommonConfi)
        {
            m_ObjCommonConfi = objCommonConfi;
        }
    }
}
