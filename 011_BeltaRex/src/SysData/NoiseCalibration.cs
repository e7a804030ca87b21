/*
 * Holds noise calibration bytes in a list that starts empty, never null.
 */
using System;
using System.Collections.Generic;

namespace BeltaRex.SysData
{
    public class NoiseCalibration
    {
        public List<Byte> NoiseCalData;

        public NoiseCalibration()
        {
            NoiseCalData = new List<Byte>();
        }
    }
}
