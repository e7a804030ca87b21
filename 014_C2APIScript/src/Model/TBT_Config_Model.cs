using SelvaDex;
using System.Collections.Generic;
using AppFrameWork;
using System.Reflection;
using System;

namespace C2APIScript.Model
{
    internal class Tbt_Config_Model
    {
        public int PdoIndex = 0;
        public double VBUSVolt = 0;
        public double VBUSCurrent = 0;
        public double VCONNCurOrPwr = 0; // Can update either C2 operting in Current mode or Pwr mode
        public int ObjPosition = 0;
        public bool IsTesterMsg = false;
        public List<EloadConfig> E_Load_Config;
        public bool IsEnabledEload = false;
        public bool IsCClineFlip = false;

        /// <summary>
        ///  Tbt Config for New Methods List in firmware
        /// </summary>
        /// <param name="pdoIndex"></param>
        /// <param name="vbusVolt"></param>
        /// <param name="vbusCur"></param>
        /// <param name="vconnCurOrPwr"></param>
        /// <param name="objPostion"></param>
        /// <param name="isTesterMsg"></param>
        /// <remarks>The scripts name the CC flip isCClineFlip, isCCLineFlip or IsCClineFlip; isFixed, isSrcPrime and EnableMultiPort are taken as they pass them.</remarks>
        public Tbt_Config_Model(int pdoIndex = 0, double vbusVolt = 5.0, double vbusCur = 3.0, double vconnCurOrPwr = 1.50, int objPostion = 1, bool isTesterMsg = false, bool isEnableEload = false, bool isCClineFlip = false,
                                bool isFixed = true, bool isSrcPrime = false, bool isCCLineFlip = false, bool EnableMultiPort = false, bool IsCClineFlip = false)
        {
            this.PdoIndex = pdoIndex;
            this.VBUSVolt = vbusVolt;
            this.VBUSCurrent = vbusCur;
            this.VCONNCurOrPwr = vconnCurOrPwr;
            this.ObjPosition = objPostion;
            this.IsTesterMsg = isTesterMsg;
            this.IsEnabledEload = isEnableEload;
            // Always starts empty. Add_E_LoadConfig adds entries in call order, and duplicates are
            // not checked.
            this.E_Load_Config = new List<EloadConfig>();
            this.IsCClineFlip = isCClineFlip || isCCLineFlip || IsCClineFlip;
        }
        /// <summary>
        /// Appends the FW handle eload specific data to the existing List<EloadConfig>
        /// </summary>
        /// <param name="channelIndex"></param>
        /// <param name="eloadMode"></param>
        /// <param name="curOrPower"></param>
        /// <param name="vCONNLoading"></param>
        /// <param name="iPercent"></param>
        /// <param name="isFwHandle"></param>
        public void Add_E_LoadConfig(C2EloadInd channelIndex, EloadMode eloadMode, double curOrPower, VCONNLoading vCONNLoading, int iPercent = 100, bool isFwHandle = false)
        {
            try
            {
                // Each entry is marked as automation handled and not yet sent to the eload. The
                // loading percentage defaults to 100.
                EloadConfig config = new EloadConfig(channelIndex, eloadMode, curOrPower, isFwHandle, iPercent, vConnLoad: vCONNLoading);
                this.E_Load_Config.Add(config);
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so the entry is not added and the caller
                // gets no signal.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMode, MethodInfo.GetCurrentMethod().Name, ex);

            }

        }
    }
}
