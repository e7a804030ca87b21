/*
 * Calibration record for a CalibrationPPSChannels entry with an empty CalData list. Channel starts
 * at None (-1) rather than the enum default, ADC_VBUS_Voltage_PortA.
 */
using CalibLibrary.SysData.VDPWR2_0.BaseClass;
using CalibLibrary.SysData.VDPWR2_0.BaseClass;
using System;
using System.Collections.Generic;

namespace CalibLibrary.DecoderBaseClass
{
    public class PPSCalibrationData : ChannelBaseClass
    {
        public CalibrationPPSChannels Channel { get; set; }
        public ChannelType Type { get; set; }

        public PPSCalibrationData()
        {
            Type = ChannelType.None;
            Channel = CalibrationPPSChannels.None;
            CalData = new List<Model.CalDataModel>();
        }
    }
}
