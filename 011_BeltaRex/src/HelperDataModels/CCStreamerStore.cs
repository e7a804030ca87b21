/*
 * Keeps one CClineStreamerData per port, built for Port_1 and Port_2 when the store is created,
 * and lets callers fetch or replace the object for a given port index. Both lookup and replacement
 * test only for PDportIndex.Port_2. Every other index, including Port_1 and any out-of-range
 * value, maps to the port A object. Any exception is written to the debug log instead of being
 * thrown.
 */
using AppFrameWork;
using System;
using BeltaRex.SysData.Data;

namespace BeltaRex.HelperDataModels
{
    public  class CCStreamerStore
    {
        public CClineStreamerData ObjCCStreamer_PortA;
        public CClineStreamerData ObjCCStreamer_PortB;

        public CCStreamerStore()
        {
            ObjCCStreamer_PortA = new CClineStreamerData(PDportIndex.Port_1);
            ObjCCStreamer_PortB = new CClineStreamerData(PDportIndex.Port_2);
        }
        public CClineStreamerData GetActivePortStreamer(int portIndex)
        {
            CClineStreamerData objCCStreamer = null;
            try
            {
                if (portIndex == PDportIndex.Port_2)
                {
                    objCCStreamer = ObjCCStreamer_PortB;
                }
                else
                {
                    objCCStreamer = ObjCCStreamer_PortA;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Clear, $"{ex.ToString()}", DebLogIdentifier.Log);
            }
            return objCCStreamer;
        }
        /// <summary>
        /// The given reference is stored as is. Passing null leaves that port without a streamer,
        /// and GetActivePortStreamer returns null for it until it is set again.
        /// </summary>
        public void SetActivePortStreamer(int portIndex,CClineStreamerData streamerObj)
        {
            try
            {
                if (portIndex == PDportIndex.Port_2)
                {
                    ObjCCStreamer_PortB = streamerObj;
                }
                else
                {
                    ObjCCStreamer_PortA = streamerObj;
                }
                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Clear, $"{ex.ToString()}", DebLogIdentifier.Log);
            }
        }
    }
}
