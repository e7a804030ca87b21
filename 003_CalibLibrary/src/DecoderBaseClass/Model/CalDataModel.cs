/*
 * Serializable pairing of a double key with the ChannelElement calibration point stored under it
 * in CalData lists.
 */
using System;

namespace CalibLibrary.DecoderBaseClass.Model
{
    [Serializable]
    public class CalDataModel
    {
        public double Key { get; set; }
        public ChannelElement Value { get; set; }

        public CalDataModel(double key, ChannelElement value)
        {
            Key = key;
            Value = value;
        }
    }
}
