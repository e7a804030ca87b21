/*
 * Holds a linear calibration for one LSADC channel: a gradient, a constant offset, a cable
 * compensation value and a list of extra slope entries. One constructor takes the offset directly;
 * the other derives it from a mid-scale code and the value it stands for.
 */
using System;
using System.Collections.Generic;


namespace AppFrameWork.RealTimeDataModule
{
    [Serializable]
    public class CalibrationData
    {
        #region Members
        public double ConstantOffset;
        public double Gradient;
        public LSADC_Channel LsadcChannel = LSADC_Channel.NONE;
        public double CableComponsation = 0;
        /// <summary>
        /// Both constructors replace the null with an empty list.
        /// </summary>
        public List<ADCSlopeInfo> MultipleOffsetGrad = null;
        #endregion Members

        #region Constructor
        public CalibrationData(LSADC_Channel ladcChannel, long midValue12BitCode, double midValue,  double gradient)
        {
            try
            {
                LsadcChannel = ladcChannel;
                Gradient = gradient;
                // Example: code 2048, gradient 400, value 5 gives 2048 / 400 - 5 = 0.12. A zero
                // gradient yields an infinite or NaN offset, because double division does not
                // throw.
                ConstantOffset = (midValue12BitCode / gradient) - midValue;
                MultipleOffsetGrad = new List<ADCSlopeInfo>();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "CalibrationData - ComputeAndStoreMultiplier(): " + e, DebLogIdentifier.NONE);
            }
        }

        public CalibrationData(LSADC_Channel ladcChannel, double constantOffset, double gradient)
        {
            try
            {
                LsadcChannel = ladcChannel;
                Gradient = gradient;
                ConstantOffset = constantOffset;
                MultipleOffsetGrad = new List<ADCSlopeInfo>();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "CalibrationData - ComputeAndStoreMultiplier(): " + e, DebLogIdentifier.NONE);
            }
        }
        #endregion  Constructor
    }
}
