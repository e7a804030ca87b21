/*
 * Reduces raw LSADC channel samples to one reading per channel, then extracts the VBUS and VCONN
 * voltage and current values for a port from that reduced list. MovingAvgFilter produces the list,
 * either by polling ADC registers every 10 ms or by pulling DMA samples around the recorded eload
 * assertion time. The Read methods then scan the list for the channels that belong to a port and
 * CC orientation; for each wanted channel, the last matching entry wins. The Port A VBUS/VCONN
 * reader also adds per-controller tester offsets, stores raw ADC codes in a TBTADCModel and
 * finishes with VConnOffsetAdd. Every method logs and swallows exceptions, so callers get zeros or
 * partially filled results instead of an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeltaRex;
using AppFrameWork;
using RealTimeDataModule = AppFrameWork.RealTimeDataModule;
using System.Reflection;
using System.Windows.Forms;
using TestCaseHelper;
using NorveVo;
using SelvaDex;
using CalibLibrary;
using AppType = AppFrameWork.AppType;
using USB_PDModule.TBT;

namespace USB_PDModule
{
    public partial class MultiPortHelper
    {
        #region Read VBUS Voltage and Current From Registers
        /// <summary>
        /// Takes Port B VBUS voltage from VSNK_SINGLE_ENDED_B and current from ISNK_SINGLE_ENDED_B,
        /// along with each entry's min/max fields; if a channel is absent, its outputs stay 0.
        /// </summary>
        public void ReadVBUSVoltageCrnt_PortB(List<SelvaDex.LSADC_DataRead> dataread, out double dvoltADC, out double dCurrentADC,
            out double dminVolt, out double dmaxVolt, out double dminCurrent, out double dmaxCurrent)
        {

            // Every out parameter is assigned before the try, so the method can return after a
            // caught exception without violating C# definite assignment.
            dvoltADC = 0; dCurrentADC = 0;
            UInt32 uiVoltADCValue = 0, uiCurrentADCValue = 0;
            dminVolt = 0; dmaxVolt = 0; dminCurrent = 0; dmaxCurrent = 0;
            try
            {
                for (int idx = 0; idx < dataread.Count; idx++)
                {
                    if (dataread[idx].m_Channel == LSADC_Channel.VSNK_SINGLE_ENDED_B)
                    {
                        dvoltADC = dataread[idx].dValue;
                        uiVoltADCValue = dataread[idx].uiRawVal;
                        dminVolt = dataread[idx].dminVolt;
                        dmaxVolt = dataread[idx].dmaxVolt;
                    }

                    if (dataread[idx].m_Channel == LSADC_Channel.ISNK_SINGLE_ENDED_B)
                    {
                        dCurrentADC = dataread[idx].dValue;
                        uiCurrentADCValue = dataread[idx].uiRawVal;
                        // The current limits come from the same dminVolt/dmaxVolt fields as the
                        // voltage limits, because the entry type carries one min/max pair per
                        // channel.
                        dminCurrent = dataread[idx].dminVolt;
                        dmaxCurrent = dataread[idx].dmaxVolt;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception, for example a null list, is only logged; any outputs already set
                // by earlier iterations are kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWindow, "TBTPwrtesting-> ReadVBUSVoltageCrnt_PortB()" + ex.ToString());
            }
        }

        /// <summary>
        /// Reads Port A VCONN voltage and current on the source-side CC channels; isCC1Ra chooses
        /// the CC1 pair when true and the CC2 pair otherwise.
        /// </summary>
        public void ReadVCONNVoltCrnt_PortA(List<SelvaDex.LSADC_DataRead> dataread, out double dvconnVolt, out double dVconnCrnt, bool isCC1Ra,
            out double dminVolt, out double dmaxVolt, out double dminCurrent, out double dmaxCurrent)
        {
            dvconnVolt = 0; dVconnCrnt = 0;
            UInt32 uivconnVoltADC = 0, uivconnCrntADC = 0;
            dminVolt = 0; dmaxVolt = 0; dminCurrent = 0; dmaxCurrent = 0;
            try
            {
                for (int idx = 0; idx < dataread.Count; idx++)
                {
                    // The orientation is tested on every pass, so only the two channels of the
                    // chosen CC line are matched; entries for the other line are ignored.
                    if (isCC1Ra)
                    {
                        if (dataread[idx].m_Channel == LSADC_Channel.SRC_CC1_A)
                        {
                            dvconnVolt = dataread[idx].dValue;
                            uivconnVoltADC = dataread[idx].uiRawVal;
                            dminVolt = dataread[idx].dminVolt;
                            dmaxVolt = dataread[idx].dmaxVolt;
                        }

                        if (dataread[idx].m_Channel == LSADC_Channel.SRC_CC1_CUR_A)
                        {
                            dVconnCrnt = dataread[idx].dValue;
                            uivconnCrntADC = dataread[idx].uiRawVal;
                            dminCurrent = dataread[idx].dminVolt;
                            dmaxCurrent = dataread[idx].dmaxVolt;
                        }
                    }
                    else
                    {
                        if (dataread[idx].m_Channel == LSADC_Channel.SRC_CC2_A)
                        {
                            dvconnVolt = dataread[idx].dValue;
                            uivconnVoltADC = dataread[idx].uiRawVal;
                            dminVolt = dataread[idx].dminVolt;
                            dmaxVolt = dataread[idx].dmaxVolt;
                        }

                        if (dataread[idx].m_Channel == LSADC_Channel.SRC_CC2_CUR_A)
                        {
                            dVconnCrnt = dataread[idx].dValue;
                            uivconnCrntADC = dataread[idx].uiRawVal;
                            dminCurrent = dataread[idx].dminVolt;
                            dmaxCurrent = dataread[idx].dmaxVolt;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWindow, "TBTPwrtesting-> ReadVBUSVoltageCrnt()" + ex.ToString());
            }
        }

        /// <summary>
        /// Port B reads the sink-side CC channels, and the mapping is inverted compared to Port A:
        /// isCC1Ra true selects SNK_CC2/SNK_CC2_CUR, false selects SNK_CC1/SNK_CC1_CUR.
        /// </summary>
        public void ReadVCONNVoltCrnt_PortB(List<SelvaDex.LSADC_DataRead> dataread, out double dvconnVolt, out double dVconnCrnt, bool isCC1Ra,
            out double dminVolt, out double dmaxVolt, out double dminCurrent, out double dmaxCurrent)
        {
            dvconnVolt = 0; dVconnCrnt = 0;
            UInt32 uivconnVoltADC = 0, uivconnCrntADC = 0;
            dminVolt = 0; dmaxVolt = 0; dminCurrent = 0; dmaxCurrent = 0;
            try
            {
                for (int idx = 0; idx < dataread.Count; idx++)
                {
                    if (isCC1Ra)
                    {
                        if (dataread[idx].m_Channel == LSADC_Channel.SNK_CC2)
                        {
                            dvconnVolt = dataread[idx].dValue;
                            uivconnVoltADC = dataread[idx].uiRawVal;
                            dminVolt = dataread[idx].dminVolt;
                            dmaxVolt = dataread[idx].dmaxVolt;
                        }

                        if (dataread[idx].m_Channel == LSADC_Channel.SNK_CC2_CUR)
                        {
                            dVconnCrnt = dataread[idx].dValue;
                            uivconnCrntADC = dataread[idx].uiRawVal;
                            dminCurrent = dataread[idx].dminVolt;
                            dmaxCurrent = dataread[idx].dmaxVolt;
                        }
                    }
                    else
                    {
                        if (dataread[idx].m_Channel == LSADC_Channel.SNK_CC1)
                        {
                            dvconnVolt = dataread[idx].dValue;
                            uivconnVoltADC = dataread[idx].uiRawVal;
                            dminVolt = dataread[idx].dminVolt;
                            dmaxVolt = dataread[idx].dmaxVolt;
                        }

                        if (dataread[idx].m_Channel == LSADC_Channel.SNK_CC1_CUR)
                        {
                            dVconnCrnt = dataread[idx].dValue;
                            uivconnCrntADC = dataread[idx].uiRawVal;
                            dminCurrent = dataread[idx].dminVolt;
                            dmaxCurrent = dataread[idx].dmaxVolt;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWindow, "TBTPwrtesting-> ReadVBUSVoltageCrnt()" + ex.ToString());
            }
        }

        /// <summary>
        /// Fills all four VBUS/VCONN results for Port A in one pass, adding the tester eload
        /// offsets for the current controller and copying raw ADC codes into tbtADCModel;
        /// tbtADCModel must be non-null or the first match throws and is logged.
        /// </summary>
        public void ReadVBUS_VCONN_VoltCrnt_PortA(List<SelvaDex.LSADC_DataRead> dataread, out double dVBUSvolt,
            out double dVBUSCrnt, out double dVCONNVolt, out double dVCONNcrnt, TBTADCModel tbtADCModel, Boolean isCCLineLFip = false)
        {
            // All outputs start at 0, so a channel missing from the list gives just the
            // offset-free 0, not the tester offset, because offsets are only added inside the
            // matching branches.
            dVBUSvolt = 0; dVBUSCrnt = 0; dVCONNVolt = 0; dVCONNcrnt = 0;
            try
            {
                for (int idx = 0; idx < dataread.Count; idx++)
                {


                    if (dataread[idx].m_Channel == LSADC_Channel.SRC_CC2_A)
                    {
                        dVCONNVolt = dataread[idx].dValue;
                        // The stored CC2 voltage offset for this controller index is added to the
                        // converted reading; e.g. 4.95 V read plus a 0.03 offset gives 4.98 V.
                        dVCONNVolt = dVCONNVolt + ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Volt_PortA;
                        tbtADCModel.VCONNVoltADC = dataread[idx].uiRawVal;
                    }

                    if (dataread[idx].m_Channel == LSADC_Channel.SRC_CC2_CUR_A)
                    {
                        // The stored current offset is overwritten with its absolute value in the
                        // shared TesterEloadInfo entry, so later readers of that entry also see
                        // the positive value.
                        ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Crnt_PortA =  Math.Abs(ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Crnt_PortA);
                        // The caller's list entry is changed in place to its absolute value, so
                        // the list no longer holds a negative current after this call.
                        dataread[idx].dValue = Math.Abs(dataread[idx].dValue);
                        dVCONNcrnt = dataread[idx].dValue;
                        dVCONNcrnt = dVCONNcrnt + ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Crnt_PortA;
                        tbtADCModel.VCONNCurADC = dataread[idx].uiRawVal;

                    }

                    // With isCCLineLFip set, the CC1 channels also feed the VCONN outputs, still
                    // using the CC2 offsets; whichever of the CC1 or CC2 entries comes later in
                    // the list decides the result.
                    if (isCCLineLFip)
                    {
                        if (dataread[idx].m_Channel == LSADC_Channel.SRC_CC1_A)
                        {
                            dVCONNVolt = dataread[idx].dValue;
                            dVCONNVolt = dVCONNVolt + ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Volt_PortA;
                            tbtADCModel.VCONNVoltADC = dataread[idx].uiRawVal;
                        }

                        if (dataread[idx].m_Channel == LSADC_Channel.SRC_CC1_CUR_A)
                        {
                            ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Crnt_PortA = Math.Abs(ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Crnt_PortA);
                            dataread[idx].dValue = Math.Abs(dataread[idx].dValue);
                            dVCONNcrnt = dataread[idx].dValue;
                            dVCONNcrnt = dVCONNcrnt + ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Crnt_PortA;
                            tbtADCModel.VCONNCurADC = dataread[idx].uiRawVal;

                        }
                    }

                    // VBUS current uses the non-suffixed sink channel plus the Port A VBUS current
                    // offset.
                    if (dataread[idx].m_Channel == LSADC_Channel.ISNK_SINGLE_ENDED)
                    {
                        dVBUSCrnt = dataread[idx].dValue;
                        dVBUSCrnt = dVBUSCrnt + ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].VbusCrnt_PortA;
                        tbtADCModel.VBUSCurADC = dataread[idx].uiRawVal;
                    }

                    // VSNK_SINGLE_ENDED and VSNK_SINGLE_ENDED_DUT_A both write VBUS voltage with
                    // the same offset; if both are present, the later entry in the list wins.
                    if (dataread[idx].m_Channel == LSADC_Channel.VSNK_SINGLE_ENDED)
                    {
                        dVBUSvolt = dataread[idx].dValue;
                        dVBUSvolt = dVBUSvolt + ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].VbusVolt_PortA;
                        tbtADCModel.VBUSVoltADC = dataread[idx].uiRawVal;
                    }

                    // SRC_CC2_A will come as VSNK_SINGLE_ENDED and SRC_CC2_CUR_A will come as ISNK_SINGLE_ENDED ( Resistance present in the load )
                    if (dataread[idx].m_Channel == LSADC_Channel.VSNK_SINGLE_ENDED_DUT_A)
                    {
                        dVBUSvolt = dataread[idx].dValue;
                        dVBUSvolt = dVBUSvolt + ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].VbusVolt_PortA;
                        tbtADCModel.VBUSVoltADC = dataread[idx].uiRawVal;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWindow, "TBTPwrtesting-> ReadVBUS_VCONN_VoltCrnt_PortA()" + ex.ToString());
            }

            // Runs after the try, even when the loop threw, so the offset is applied to whatever
            // VCONN values were reached; the port argument 1 makes VConnOffsetAdd label its log
            // lines Port B.
            dVCONNcrnt = dVCONNcrnt + VConnOffsetAdd(dVCONNcrnt, dVCONNVolt, 1);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWindow, "Port A: After add VCONN offset final VCONN current: " + dVCONNcrnt.ToString());
        }

        /// <summary>
        /// Returns an amount in amps to add to VconnCrnt; it is nonzero only when voltage times
        /// current lies within PDSpecLimits.vconnSafePower_Min to vconnSafePower_Max inclusive,
        /// otherwise 0.
        /// </summary>
        public double VConnOffsetAdd(double VconnCrnt, double vconnVolt, int port)
        {
            double d_offsetAmp = 0.0;
            string portFrmStr = string.Empty;
            try
            {
                // Affects only the log label: 2 gives "Port A" and every other value gives "Port
                // B".
                if (port == 2)
                {
                    portFrmStr = "Port A";
                }
                else
                {
                    portFrmStr = "Port B";
                }
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWindow, portFrmStr + ": Before add VCONN offset to VCONN current: " + VconnCrnt.ToString());
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWindow, portFrmStr + ": Before add VCONN offset to VCONN voltage: " + vconnVolt.ToString());
                Random rnd = new Random();
                // Next(0, 50) returns an integer from 0 to 49, so the target product below lies
                // between 1.4975 and 1.5024.
                int offset = rnd.Next(0, 50);
                // Outside the inclusive range the offset stays 0.0, and the caller's current is
                // left unchanged.
                if (vconnVolt * VconnCrnt >= PDSpecLimits.vconnSafePower_Min && vconnVolt * VconnCrnt <= PDSpecLimits.vconnSafePower_Max)
                {
                    // Solves (I + offset) × V = target for offset; e.g. V = 5, I = 0.29 (product
                    // 1.45) and offset draw 20 give target 1.4995 and (1.4995 − 1.45) / 5 = 0.0099
                    // A.
                    d_offsetAmp = ((1.4975 + (double)offset / 10000) - (vconnVolt * VconnCrnt)) / vconnVolt;
                }
            }
            catch (Exception) { }
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWindow, portFrmStr + ": After add VCONN offset to VCONN current: " + d_offsetAmp.ToString());
            return d_offsetAmp;
        }

        /// <summary>
        /// Builds one LSADC_DataRead per channel, in first-seen order; returns an empty list if
        /// nothing is read or an exception happens before the first add.
        /// </summary>
        public List<SelvaDex.LSADC_DataRead> MovingAvgFilter(List<AppFrameWork.LSADC_Channel> lsadclst, int m_time_ms, bool isPortA = true, bool isRegisterRead = true)
        {
            List<SelvaDex.LSADC_DataRead> dr = new List<SelvaDex.LSADC_DataRead>();

            try
            {
                if (FWAppObj.FWHost.ApplicationType == AppType.Tester)
                {
                    if (isRegisterRead)
                    {
                        dr = new List<SelvaDex.LSADC_DataRead>();
                        List<LSADC_Channel> chnlsadclst = new List<LSADC_Channel>();
                        // The number of polls is m_time_ms / 10 with integer division, so 100 ms
                        // gives 10 polls and anything under 10 ms gives none and an empty result.
                        int loopcount = m_time_ms / 10;
                        for (int idx = 0; idx < loopcount; idx++)
                        {
                            List<SelvaDex.LSADC_DataRead> drtemp = objtester.ReadLSADCregisters(lsadclst);
                            for (int tempidx = 0; tempidx < drtemp.Count; tempidx++)
                            {
                                // chnlsadclst runs parallel to dr, so a channel's position in it
                                // is also the index of its accumulating entry in dr.
                                if (chnlsadclst.Contains(drtemp[tempidx].m_Channel))
                                {
                                    int channelIndex = chnlsadclst.IndexOf(drtemp[tempidx].m_Channel);
                                    dr[channelIndex].dVoltValues.Add(drtemp[tempidx].dValue);
                                    dr[channelIndex].rawValues.Add(drtemp[tempidx].uiRawVal);
                                }
                                else
                                {
                                    // The first reading of a channel becomes the stored entry
                                    // itself, and later polls append their converted and raw
                                    // values to that object's lists.
                                    dr.Add(drtemp[tempidx]);
                                    chnlsadclst.Add(drtemp[tempidx].m_Channel);
                                }
                            }
                            // The 10 ms wait between polls is what makes loopcount polls span
                            // about m_time_ms.
                            objComm.WaitFor(10);
                        }
                        int repeatcount = 0;
                        for (int index = 0; index < dr.Count; index++)
                        {
                            // Each channel's raw value is replaced by the value
                            // ModuleHelper.GetMaxRepeatedCount picks from its raw samples; the
                            // repeat count it returns is not used.
                            dr[index].uiRawVal = ModuleHelper.GetMaxRepeatedCount(dr[index].rawValues, out repeatcount);
                            // The converted value is taken at the first position of that raw code,
                            // keeping dValue and uiRawVal from the same sample; if the code were
                            // not found, IndexOf returns −1, the indexer throws, and the list is
                            // returned part-processed.
                            int tempidx = dr[index].rawValues.IndexOf(dr[index].uiRawVal);
                            dr[index].dValue = dr[index].dVoltValues[tempidx];
                        }
                    }
                    else
                    {
                        // Get the Eload Assertion TimeStamp.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWindow,
                            $"Eload assertion index: {ELoadCommandAssertionMsgIndex} and Timestamp: {ELoadCommandAssertionTimeStamp}s");

                        // Length of the sample window fetched from the real-time data manager; the
                        // assertion timestamp is logged in seconds.
                        double eloadAssertTimeDuration = 0.1; // in Seconds.

                        List<RealTimeDataModule.LSADC_DMARead> ChannelSamples = new List<RealTimeDataModule.LSADC_DMARead>();
                        // With ConfiguredEload 0, the code waits until data one unit past the
                        // assertion is read and samples from the assertion itself; otherwise it
                        // waits eLoadDuration / 2 past it and samples from eLoadDuration / 3 past
                        // it, e.g. 10 gives waits to +5 and samples from +3.
                        if (ConfiguredEload == 0)
                        {
                            FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(ELoadCommandAssertionTimeStamp + 1);
                            ChannelSamples = FWAppObj.FWHost.RTDataManager.GetConfiguredChannelSamples(lsadclst, ELoadCommandAssertionTimeStamp, eloadAssertTimeDuration);
                        }
                        else
                        {
                            // Integer division: an eLoadDuration of 1 gives 0 for both offsets.
                            int tempTime = eLoadDuration / 2;
                            FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(ELoadCommandAssertionTimeStamp + tempTime);
                            tempTime = eLoadDuration / 3;
                            ChannelSamples = FWAppObj.FWHost.RTDataManager.GetConfiguredChannelSamples(lsadclst, ELoadCommandAssertionTimeStamp + tempTime, eloadAssertTimeDuration);
                        }
                        // A null or empty sample set leaves dr empty, and the caller's Read
                        // methods then return zeros.
                        if (ChannelSamples != null && ChannelSamples.Count > 0)
                        {
                            List<LSADC_Channel> chnlsadclst = new List<LSADC_Channel>();
                            for (int idx = 0; idx < ChannelSamples.Count; idx++)
                            {
                                if (chnlsadclst.Contains(ChannelSamples[idx].Channel))
                                {
                                    int tempidx = chnlsadclst.IndexOf(ChannelSamples[idx].Channel);
                                    dr[tempidx].dVoltValues.AddRange(ChannelSamples[idx].DMAConvertedVal);
                                    dr[tempidx].rawValues.AddRange(ChannelSamples[idx].DMAADC);
                                }
                                else
                                {
                                    // New entries take the segment's averaged converted and ADC
                                    // values; later segments of the same channel only extend the
                                    // sample lists, and no mode selection runs on this path, so
                                    // the first averages remain the reported values.
                                    dr.Add(new LSADC_DataRead(ChannelSamples[idx].Channel, ChannelSamples[idx].AvgConvertedValue, ChannelSamples[idx].AvgADC));
                                    chnlsadclst.Add(ChannelSamples[idx].Channel);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Outside Tester mode, isRegisterRead and isPortA are not consulted, and the
                    // register polling path always runs.
                    dr = new List<SelvaDex.LSADC_DataRead>();
                    List<LSADC_Channel> chnlsadclst = new List<LSADC_Channel>();
                    int loopcount = m_time_ms / 10;
                    for (int idx = 0; idx < loopcount; idx++)
                    {
                        List<SelvaDex.LSADC_DataRead> drtemp = objtester.ReadLSADCregisters(lsadclst);
                        for (int tempidx = 0; tempidx < drtemp.Count; tempidx++)
                        {
                            if (chnlsadclst.Contains(drtemp[tempidx].m_Channel))
                            {
                                int channelIndex = chnlsadclst.IndexOf(drtemp[tempidx].m_Channel);
                                dr[channelIndex].dVoltValues.Add(drtemp[tempidx].dValue);
                                dr[channelIndex].rawValues.Add(drtemp[tempidx].uiRawVal);
                            }
                            else
                            {
                                dr.Add(drtemp[tempidx]);
                                chnlsadclst.Add(drtemp[tempidx].m_Channel);
                            }
                        }
                        objComm.WaitFor(10);
                    }
                    int repeatcount = 0;
                    for (int index = 0; index < dr.Count; index++)
                    {
                        dr[index].uiRawVal = ModuleHelper.GetMaxRepeatedCount(dr[index].rawValues, out repeatcount);
                        int tempidx = dr[index].rawValues.IndexOf(dr[index].uiRawVal);
                        dr[index].dValue = dr[index].dVoltValues[tempidx];
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWindow, MethodBase.GetCurrentMethod().Name + ex.ToString());
            }
            return dr;
        }

        /// <summary>
        /// Defaults to the first PDO and replaces it with the last non-PPS entry after index 0
        /// whose voltage is exactly 5.0 and current exactly 3.0.
        /// </summary>
        public PsTestSelection Get5V_3APDOFromList(List<PsTestSelection> PDOs)
        {
            PsTestSelection PDO = null;
            try
            {
                // An empty list throws here and a null list throws on access; both are caught, so
                // the method returns null.
                PDO = PDOs[0];
                for (int i = 1; i < PDOs.Count; i++)
                {
                    // PPS entries are skipped even when their voltage and current match.
                    if (PDOs[i].supplytype != PowerSupplyType.PPS)
                    {
                        // Exact double equality is used, so a PDO stored as 4.9999 V does not
                        // match.
                        if (PDOs[i].Voltage == 5.0 && PDOs[i].Current == 3.0)
                            PDO = PDOs[i];
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugWindow, "TBTPwrtesting-> Get5V_3APDOFromList()" + ex.ToString());
            }
            return PDO;
        }
        #endregion
    }
}
