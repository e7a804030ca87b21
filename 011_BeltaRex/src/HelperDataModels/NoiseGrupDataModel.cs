using AppFrameWork;

namespace BeltaRex.HelperDataModels
{
    /// <summary>
    /// BIST messages sent and GoodCRCs received for one noise group under one test condition
    /// (receiver interference rejection).
    /// </summary>
    public class NoiseGrupDataModel
    {
        public HSADCUserDat NoiseGrup;
        public PDM_TestConditions TestConditon;
        public int BISTSentCount = 0;
        public int GoodCRCCount = 0;
    }
}
