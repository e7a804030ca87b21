using System.Collections.Generic;

namespace CalibLibrary.SysData.C2EPR.Baseboard.Model
{
    /// <summary>
    /// Expected layout of each C2 Gen2 FRAM block, checked while the block is decoded. Length is
    /// the block's byte count as the decoder counts it: the 0x0A 0x0A marker and the block id (3
    /// bytes), the fields, and the ';' terminators the decoder compares with; NoOfChannels is the
    /// number of channel (or cable, address) records; Type is the size of one calibration record
    /// header and of one calibration point (ADC banks: id, channel, point count, type; then 2 + 2
    /// bytes per point). The numbers follow the field reads of C2SystemData's decoders; the ADC
    /// bank channel counts follow the channel numbering of CalibrationLSADC_Channel (Port A 0-10,
    /// Port B 11-21, Port A D+/D- 22-25, HSADC 26-27); the noise block holds up to 25 bytes.
    /// The over-temperature block's channel count is not fixed by the decoder and is left 0.
    /// </summary>
    public class BlockCheckList
    {
        public Dictionary<C2_GEN2_FRAM_BLOCKID, BlockCheck> GetData { get; } = new Dictionary<C2_GEN2_FRAM_BLOCKID, BlockCheck>();

        public BlockCheckList()
        {
            Add(C2_GEN2_FRAM_BLOCKID.NONE, 0, 0, 0);
            Add(C2_GEN2_FRAM_BLOCKID.SYSTEM_DETAILS, 80, 0, 0);
            Add(C2_GEN2_FRAM_BLOCKID.MANUFACTURING_DETAILS, 8, 0, 0);
            Add(C2_GEN2_FRAM_BLOCKID.CALIBRATION_DETAILS, 32, 0, 0);
            Add(C2_GEN2_FRAM_BLOCKID.ADC_BANK1_CALIBRATION, 0, 11, 4);
            Add(C2_GEN2_FRAM_BLOCKID.ADC_BANK2_CALIBRATION, 0, 11, 4);
            Add(C2_GEN2_FRAM_BLOCKID.ADC_BANK3_CALIBRATION, 0, 4, 4);
            Add(C2_GEN2_FRAM_BLOCKID.ADC_HIGH_SPEED_CALIBRATION, 0, 2, 4);
            Add(C2_GEN2_FRAM_BLOCKID.NOISE_CALIBRATION, 29, 0, 0);
            Add(C2_GEN2_FRAM_BLOCKID.TBT_SELF_CALIBRATION, 26, 0, 0);
            Add(C2_GEN2_FRAM_BLOCKID.TEMPORARY_LICENSE, 38, 0, 0);
            Add(C2_GEN2_FRAM_BLOCKID.C2_REWORK_INFORMATION, 36, 0, 0);
            Add(C2_GEN2_FRAM_BLOCKID.QC_LEAGECY_RESISTANCECALIBRATION, 44, 0, 0);
            Add(C2_GEN2_FRAM_BLOCKID.SOM_ETH_SETTINGS, 103, 8, 0);
            Add(C2_GEN2_FRAM_BLOCKID.CABLE_IR_DROP_CUSTOMIZED, 143, 4, 0);
            Add(C2_GEN2_FRAM_BLOCKID.SYSTEM_SERIAL_NUMBER, 41, 0, 0);
            Add(C2_GEN2_FRAM_BLOCKID.EQUIPMENT_RUNNING_TIME, 25, 0, 0);
            Add(C2_GEN2_FRAM_BLOCKID.EQUIPMENT_SEFTY_TEMPERATURE, 0, 0, 0);
            Add(C2_GEN2_FRAM_BLOCKID.STATIC_IP_DETAILS, 18, 0, 0);
            Add(C2_GEN2_FRAM_BLOCKID.TBT_RESISTANCE, 261, 4, 0);
        }

        private void Add(C2_GEN2_FRAM_BLOCKID id, int length, int noOfChannels, int type)
        {
            GetData[id] = new BlockCheck { BlockID = (int)id, Length = length, NoOfChannels = noOfChannels, Type = type };
        }
    }
}
