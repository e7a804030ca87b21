/*
 * Models per-channel ADC calibration as a straight line, a gradient plus a constant offset, with a
 * list for ranged segments that each carry their own gradient and offset. Both constructors set
 * the channel and gradient and start the segment list empty; they differ only in whether the
 * offset is given or derived from one mid-scale reading. Exceptions inside a constructor are
 * written to the debug log instead of being rethrown.
 */
using System;
using System.Collections.Generic;

namespace AppFrameWork
{
    /******************************************************
     *  Facts about CalibrationData usage:
     *  Calibration data is specific to an LSADC Channel 
     * 
     * 
     ******************************************************/

    #region Calibration Data 

    [Serializable()]
    public class CalibrationData
    {
        public double ConstantOffset;
        public double Gradient;
        public LSADC_Channel LsadcChannel = LSADC_Channel.NONE;
        public double CableComponsation = 0.0;

        public List<ADCSlopeInfo> MultipleOffsetGrad = null;
        public CalibrationData(LSADC_Channel ladcChannel, long midValue12BitCode, double midValue, double gradient)
        {
            try
            {
                LsadcChannel = ladcChannel;
                Gradient = gradient;

                // Y = f(X), y = mx+c
                ConstantOffset = ((double)midValue12BitCode / gradient) - midValue;
                MultipleOffsetGrad = new List<ADCSlopeInfo>();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "CalibrationData - ComputeAndStoreMultiplier(): " + e, DebLogIdentifier.NONE);
            }
        }
        public CalibrationData(LSADC_Channel ladcChannel, double constantOffset, double gradient)
        {
            try
            {
                LsadcChannel = ladcChannel;
                Gradient = gradient;

                // Y = f(X), y = mx+c
                ConstantOffset = constantOffset;
                MultipleOffsetGrad = new List<ADCSlopeInfo>();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "CalibrationData - ComputeAndStoreMultiplier(): " + e, DebLogIdentifier.NONE);
            }
        }
    }

    [Serializable()]
    public class ADCSlopeInfo
    {
        public double dMinAdcCount = 0, dMaxAdcCount = Double.MaxValue;
        /// <summary>
        /// Not set by the constructor, so a new segment has zero gradient and offset until a caller
        /// assigns them.
        /// </summary>
        public double dGradient = 0, dOffset = 0;

        public ADCSlopeInfo(double dMinAdcCount, double dMaxAdcCount)
        {
            this.dMinAdcCount = dMinAdcCount;
            this.dMaxAdcCount = dMaxAdcCount;
        }
    }

    #endregion
}
