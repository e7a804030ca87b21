namespace CalibLibrary.SysData.C2EPR.Baseboard.Model
{
    /// <summary>
    /// Rework levels of the C2 boards, one byte each, as kept in the FRAM block
    /// C2_REWORK_INFORMATION (the PPS board's two only on C2 Gen2).
    /// </summary>
    public class C2ReworkInformation
    {
        public int Base_Board_Rework1 { get; set; }
        public int Base_Board_Rework2 { get; set; }
        public int Base_Board_Rework3 { get; set; }
        public int Base_Board_Rework4 { get; set; }
        public int SOM_Board_Rework1 { get; set; }
        public int SOM_Board_Rework2 { get; set; }
        public int Eload_Board_Rework1 { get; set; }
        public int Eload_Board_Rework2 { get; set; }
        public int Noise_Board_Rework1 { get; set; }
        public int Noise_Board_Rework2 { get; set; }
        public int PPS_Board_Rework1 { get; set; }
        public int PPS_Board_Rework2 { get; set; }
    }
}
