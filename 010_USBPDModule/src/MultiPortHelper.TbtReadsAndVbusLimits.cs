/*
 * Reads the newest PD capabilities for tester port A or B into shared PDO lists, turns raw
 * low-speed ADC readings into calibrated VBUS and VCONN voltage and current for each port, derives
 * 5% VBUS voltage limits and programs the port B loads. ModuleHelper.TbtpwredType decides which
 * capabilities message is parsed and whether ModuleHelper.SourcePDOs_PortA or SourcePDOs_PortB
 * gets refilled; ClearPDOCollections empties the same lists. The calibration offsets added to each
 * reading come from ModuleHelper.TesterEloadInfo, indexed by FWAppObj.FWHost.Controller_Index. The
 * load setup switches the shared PD_Controller.CommPORT to B and sets it back to A before
 * returning. Exceptions are caught and written to the debug logger instead of being thrown, so
 * callers get null, zero or partly filled results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using SelvaDex;
using AppFrameWork;
using BeltaRex;
using System.Windows.Forms;
using TestCaseHelper;
using Microsoft.Win32;
using System.Management;
using System.IO.Ports;
using System.Security.Principal;
using System.Security.AccessControl;

namespace USB_PDModule
{
    public partial class MultiPortHelper
    {
        /// <summary>
        /// Picks the newest matching capabilities message from the chosen port's CC line log,
        /// refills that port's PDO list from it and returns the message, or null when none is found
        /// or an early exception occurs.
        /// </summary>
        public PDMessage UpdatePDOFromLatestCapabilities(int iPort, bool isLoadAllPDO = false)
        {
            PDMessage pdMsg = null;
            try
            {
                // Runs on every call, for either port, before the message log is scanned.
                ExecuteCClineFlip();

                // Only 1 selects port A; any other value, such as 0 or 3, takes the port B branch.
                if (iPort == 1)//iPort == 1
                {
                    // Clearing here means that for any TbtpwredType other than BothDeviceHost or
                    // Device the list ends up empty, even when a message is found.
                    ModuleHelper.SourcePDOs_PortA.Clear();
                    #region CC line Source PDO Capabilities same as TBT powered case
                
					
						// Walks from the newest entry to the oldest and stops at the first match,
						// so the most recent message wins.
						for (int index = objComm.m_StrmSrv.GetCCLineMsg.Count - 1; index >= 0; index--)
                        {
                            PDMessage tempSrcRdo = objComm.m_StrmSrv.GetCCLineMsg[index];
							
                            // In Device mode a Sink_Capabilities message is taken from any sender,
                            // because IsTesterMsg is not checked on this path.
                            if (ModuleHelper.TbtpwredType == TBTPoweredtype.Device)
                            {
                                if (tempSrcRdo.msgType == MsgType.Sink_Capabilities)
                                {
                                    pdMsg = tempSrcRdo;
                                    break;
                                }
                            }
                            else
                            {
                                // An extended source capabilities message carries no PDOs, so it
                                // is skipped and the scan goes on for plain source capabilities,
                                // as on port B.
                                if (tempSrcRdo.msgType == MsgType.Source_Capabilities_Extended && tempSrcRdo.IsTesterMsg == false)
                                {
                                    continue;
                                }
                                else if (tempSrcRdo.msgType == MsgType.Source_Capabilities && tempSrcRdo.IsTesterMsg == false)
                                {
                                    pdMsg = tempSrcRdo;
                                    break;
                                }
                            }

                        }

                        // Fallback search for an SOP Source_Capabilities message in the same log;
                        // it runs in Device mode too, so a Device-mode call with no sink
                        // capabilities can end up parsing source capabilities.
                        if (pdMsg == null)
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "PORT A: UpdatePDOFromLatestCapabilities: pdMsg object is null");
                            ValidateMsgSeq SourceCapabilities = new ValidateMsgSeq(MsgType.Source_Capabilities, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Unused);
                            pdMsg = objComm.objHelper.Get_PDMessage(objComm.m_StrmSrv.GetCCLineMsg, SourceCapabilities, SOP_TYPE.SOP, null, 0);
                        }
                        if (pdMsg != null)
                        {
                            // Both branches filter in the same way; this one clears the list a
                            // second time even though it was already cleared on entry.
                            if(ModuleHelper.TbtpwredType == TBTPoweredtype.BothDeviceHost)
                            {
                                ModuleHelper.SourcePDOs_PortA.Clear();
                                List<PsTestSelection> AllPDO = ModuleHelper.GetOnlyPDOs(pdMsg, true);
                                List<PsTestSelection> filteredPDO = new List<PsTestSelection>();
                                // Unless isLoadAllPDO is set, only PDOs whose Current is 3 or more
                                // are kept; for example, currents 1.5, 3 and 5 leave two entries.
                                for (int i = 0; i < AllPDO.Count; i++)
                                {
                                    if (isLoadAllPDO)
                                    {
                                        filteredPDO.Add(AllPDO[i]);
                                    }
                                    else if (AllPDO[i].Current >= 3)
                                        filteredPDO.Add(AllPDO[i]);
                                }

                                ModuleHelper.SourcePDOs_PortA.AddRange(filteredPDO);
                            }
                            else if (ModuleHelper.TbtpwredType == TBTPoweredtype.Device)
                            {
                                List<PsTestSelection> AllPDO = ModuleHelper.GetOnlyPDOs(pdMsg, true);
                                List<PsTestSelection> filteredPDO = new List<PsTestSelection>();
                                for (int i = 0; i < AllPDO.Count; i++)
                                {
                                    if (isLoadAllPDO)
                                    {
                                        filteredPDO.Add(AllPDO[i]);
                                    }
                                    else if (AllPDO[i].Current >= 3)
                                        filteredPDO.Add(AllPDO[i]);
                                }
                                ModuleHelper.SourcePDOs_PortA.AddRange(filteredPDO);
                            }
                            // Logs the resulting list count and the global index of the parsed
                            // message, so the chosen message can be traced in the capture.
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, string.Format("SourcePDOs_PortA count = {0} and pdmsg index{1}", ModuleHelper.SourcePDOs_PortA.Count, pdMsg.ActualGlobalIndex));
                        }
						
                    #endregion
                }
                else//iPort == 2
                {
                    ModuleHelper.SourcePDOs_PortB.Clear();
                    #region CC line Source PDO Capabilities same as TBT powered case
                
						// Same scan for port B; the Source_Capabilities test on its own already
						// rejects extended messages, so the result matches port A without an
						// explicit skip.
						for (int index = objComm.m_StrmSrv.GetCCLineMsg_PortB.Count - 1; index >= 0; index--)
                        {
                            PDMessage tempSrcRdo = objComm.m_StrmSrv.GetCCLineMsg_PortB[index];
							
                            if (ModuleHelper.TbtpwredType == TBTPoweredtype.Device)
                            {
                                if (tempSrcRdo.msgType == MsgType.Sink_Capabilities)
                                {
                                    pdMsg = tempSrcRdo;
                                    break;
                                }
                            }
                            else
                            {
                                if (tempSrcRdo.msgType == MsgType.Source_Capabilities && tempSrcRdo.IsTesterMsg== false)
                                {
                                    pdMsg = tempSrcRdo;
                                    break;
                                }
                            }

                        }

                        // The same fallback as port A, this time searching the port B log.
                        if (pdMsg == null)
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "PORT B: UpdatePDOFromLatestCapabilities: pdMsg object is null");

                        ValidateMsgSeq SourceCapabilities = new ValidateMsgSeq(MsgType.Source_Capabilities, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Unused);

                            pdMsg = objComm.objHelper.Get_PDMessage(objComm.m_StrmSrv.GetCCLineMsg_PortB, SourceCapabilities, SOP_TYPE.SOP, null, 0);
                        }
                        if (pdMsg != null)
                        {
                            // Same filtering as port A: Current 3 or more, or every PDO when
                            // isLoadAllPDO is set.
                            if (ModuleHelper.TbtpwredType == TBTPoweredtype.BothDeviceHost)
                            {
                                ModuleHelper.SourcePDOs_PortB.Clear();
                                List<PsTestSelection> AllPDO = ModuleHelper.GetOnlyPDOs(pdMsg, true);
                                List<PsTestSelection> filteredPDO = new List<PsTestSelection>();
                                for (int i = 0; i < AllPDO.Count; i++)
                                {
                                    if (isLoadAllPDO)
                                    {
                                        filteredPDO.Add(AllPDO[i]);
                                    }
                                    else if (AllPDO[i].Current >= 3)
                                        filteredPDO.Add(AllPDO[i]);
                                }

                                ModuleHelper.SourcePDOs_PortB.AddRange(filteredPDO);
                            }
                            else if (ModuleHelper.TbtpwredType == TBTPoweredtype.Device)
                            {
                                List<PsTestSelection> AllPDO = ModuleHelper.GetOnlyPDOs(pdMsg, true);
                                List<PsTestSelection> filteredPDO = new List<PsTestSelection>();
                                for (int i = 0; i < AllPDO.Count; i++)
                                {
                                    if (isLoadAllPDO)
                                    {
                                        filteredPDO.Add(AllPDO[i]);
                                    }
                                    else if (AllPDO[i].Current >= 3)
                                        filteredPDO.Add(AllPDO[i]);
                                }
                                ModuleHelper.SourcePDOs_PortB.AddRange(filteredPDO);
                            }
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, string.Format("SourcePDOs_PortB count = {0} and pdmsg index{1}", ModuleHelper.SourcePDOs_PortB.Count, pdMsg.ActualGlobalIndex));
                        }
						
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // After an exception, pdMsg is returned as far as it was assigned, and the port's
                // list may be empty or partly filled.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "UpdatePDOFromLatestCapabilities()" + ex);
            }

            return pdMsg;
        }

        /// <summary>
        /// Maps each port A ADC reading to VBUS or VCONN voltage or current by channel and adds the
        /// stored calibration offset; the timestamps of the last matched reading are written back
        /// through startTime and stopTime.
        /// </summary>
        public void TBTNewReadVBUS_VCONN_VoltCrnt_PortA(List<LSADC_DataRead> dataread, out double dVBUSvolt, out double dVBUSCrnt, out double dVCONNVolt, out double dVCONNcrnt, ref double startTime, ref double stopTime,bool isCCLineLFip = false)
        {
            // A channel missing from dataread leaves its output at 0, with no calibration offset
            // added.
            dVBUSvolt = 0;
            dVBUSCrnt = 0;
            dVCONNVolt = 0;
            dVCONNcrnt = 0;
            try
            {
                // Later readings overwrite earlier ones for the same quantity, and startTime and
                // stopTime end up holding the times of the last matched reading on any channel.
                for (int iCntr = 0; iCntr < dataread.Count; iCntr++)
                {
                    if (dataread[iCntr].m_Channel == LSADC_Channel.CH4)//VConn Voltage in CC1 line
                    {
                        dVCONNVolt = dataread[iCntr].dValue;
                        // On port A, VCONN voltage on either CC line gets the CC2Volt_PortA
                        // offset.
                        dVCONNVolt += ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Volt_PortA;
                        startTime = dataread[iCntr].dStTime;
                        stopTime = dataread[iCntr].dSpTime;
                    }
                    // Math.Abs is written back into both the stored CC2Crnt_PortA offset and the
                    // caller's reading, so both stay changed after the call; for example, a
                    // reading of -0.12 with an offset of -0.01 gives 0.12 + 0.01 = 0.13.
                    if (dataread[iCntr].m_Channel == LSADC_Channel.CH1)//VConn Current in CC1 line
                    {
                        ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Crnt_PortA = Math.Abs(ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Crnt_PortA);
                        dataread[iCntr].dValue = Math.Abs(dataread[iCntr].dValue);
                        dVCONNcrnt = dataread[iCntr].dValue;
                        dVCONNcrnt += ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Crnt_PortA;
                        startTime = dataread[iCntr].dStTime;
                        stopTime = dataread[iCntr].dSpTime;
                    }

                    // CH4 and CH1 are read whether or not the line is flipped, so with the flip
                    // set, whichever CC1 or CC2 reading comes later in dataread supplies the VCONN
                    // value.
                    if (isCCLineLFip)
                    {
                        if (dataread[iCntr].m_Channel == LSADC_Channel.CH5)//VConn Voltage in CC2 line
                        {
                            dVCONNVolt = dataread[iCntr].dValue;
                            dVCONNVolt += ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Volt_PortA;
                            startTime = dataread[iCntr].dStTime;
                            stopTime = dataread[iCntr].dSpTime;
                        }
                        if (dataread[iCntr].m_Channel == LSADC_Channel.CH2)//VConn Current in CC2 line
                        {
                            ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Crnt_PortA = Math.Abs(ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Crnt_PortA);
                            dataread[iCntr].dValue = Math.Abs(dataread[iCntr].dValue);
                            dVCONNcrnt = dataread[iCntr].dValue;
                            dVCONNcrnt += ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Crnt_PortA;
                            startTime = dataread[iCntr].dStTime;
                            stopTime = dataread[iCntr].dSpTime;
                        }
                    }

                    // VBUS current keeps its sign; unlike VCONN current, it is not passed through
                    // Math.Abs.
                    if (dataread[iCntr].m_Channel == LSADC_Channel.CH0)//VBUS Current
                    {
                        dVBUSCrnt = dataread[iCntr].dValue;
                        dVBUSCrnt += ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].VbusCrnt_PortA;
                        startTime = dataread[iCntr].dStTime;
                        stopTime = dataread[iCntr].dSpTime;
                    }
                    // CH3 and CH42 both set dVBUSvolt, so when both are present the one later in
                    // the list wins.
                    if (dataread[iCntr].m_Channel == LSADC_Channel.CH3)//VBUS Voltage
                    {
                        dVBUSvolt = dataread[iCntr].dValue;
                        dVBUSvolt += ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].VbusVolt_PortA;
                        startTime = dataread[iCntr].dStTime;
                        stopTime = dataread[iCntr].dSpTime;
                    }
                    if (dataread[iCntr].m_Channel == LSADC_Channel.CH42)//VBUS High Voltage
                    {
                        dVBUSvolt = dataread[iCntr].dValue;
                        dVBUSvolt += ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].VbusVolt_PortA;
                        startTime = dataread[iCntr].dStTime;
                        stopTime = dataread[iCntr].dSpTime;
                    }

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "TBTPwrtesting-> ReadVBUS_VCONN_VoltCrnt_PortA()" + ex);
            }
            // Runs after the try/catch, even after an exception, using whatever values were set by
            // then; port number 1 is passed, and the returned value is added to the VCONN current.
            dVCONNcrnt += VConnOffsetAdd(dVCONNcrnt, dVCONNVolt, 1);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "Port A: After add VCONN offset final VCONN current: " + dVCONNcrnt.ToString());
        }

        /// <summary>
        /// Port B counterpart of the port A reader, using CH9 to CH14 and CH43 together with the
        /// PortB calibration offsets.
        /// </summary>
        public void TBTNewReadVBUS_VCONN_VoltCrnt_PortB(List<LSADC_DataRead> dataread, out double dVBUSvolt, out double dVBUSCrnt, out double dVCONNVolt, out double dVCONNcrnt, ref double startTime, ref double stopTime,bool isCCLineFlip = false)
        {
            dVBUSvolt = 0;
            dVBUSCrnt = 0;
            dVCONNVolt = 0;
            dVCONNcrnt = 0;
            try
            {
                for (int iCntr = 0; iCntr < dataread.Count; iCntr++)
                {
                    // On port B the CC1 channels are read only when isCCLineFlip is set, while the
                    // CC2 channels are always read; port A does it the other way round.
                    if (isCCLineFlip)
                    {
                        if (dataread[iCntr].m_Channel == LSADC_Channel.CH14)//VConn Voltage in CC1 line
                        {
                            dVCONNVolt = dataread[iCntr].dValue;
                            dVCONNVolt += ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Volt_PortB;
                            startTime = dataread[iCntr].dStTime;
                            stopTime = dataread[iCntr].dSpTime;
                        }
                        if (dataread[iCntr].m_Channel == LSADC_Channel.CH11)//VConn Current in CC1 line
                        {
                            // Only the reading is made positive; the stored CC2Crnt_PortB offset
                            // is added as stored, so a reading of -0.2 with an offset of 0.01
                            // gives 0.21.
                            dataread[iCntr].dValue = Math.Abs(dataread[iCntr].dValue);
                            dVCONNcrnt = Math.Abs(dVCONNcrnt);
                            dVCONNcrnt = dataread[iCntr].dValue;
                            dVCONNcrnt += ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Crnt_PortB;
                            startTime = dataread[iCntr].dStTime;
                            stopTime = dataread[iCntr].dSpTime;
                        }
                    }

                    if (dataread[iCntr].m_Channel == LSADC_Channel.CH13)//VConn Voltage in CC2 line
                    {
                        dVCONNVolt = dataread[iCntr].dValue;
                        dVCONNVolt += ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Volt_PortB;
                        startTime = dataread[iCntr].dStTime;
                        stopTime = dataread[iCntr].dSpTime;
                    }
                    // CC2 current is handled the same way as CC1; if both channels are present,
                    // the later entry in dataread sets dVCONNcrnt.
                    if (dataread[iCntr].m_Channel == LSADC_Channel.CH10)//VConn Current in CC2 line
                    {
                        dataread[iCntr].dValue = Math.Abs(dataread[iCntr].dValue);
                        dVCONNcrnt = Math.Abs(dVCONNcrnt);
                        dVCONNcrnt = dataread[iCntr].dValue;
                        dVCONNcrnt += ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].CC2Crnt_PortB;
                        startTime = dataread[iCntr].dStTime;
                        stopTime = dataread[iCntr].dSpTime;
                    }

                    if (dataread[iCntr].m_Channel == LSADC_Channel.CH9)//VBUS Current
                    {
                        dVBUSCrnt = dataread[iCntr].dValue;
                        dVBUSCrnt += ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].VbusCrnt_PortB;
                        startTime = dataread[iCntr].dStTime;
                        stopTime = dataread[iCntr].dSpTime;
                    }
                    // CH12 and CH43 both set dVBUSvolt, so the later entry in dataread wins.
                    if (dataread[iCntr].m_Channel == LSADC_Channel.CH12)//VBUS Voltage
                    {
                        dVBUSvolt = dataread[iCntr].dValue;

                        dVBUSvolt += ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].VbusVolt_PortB;
                        startTime = dataread[iCntr].dStTime;
                        stopTime = dataread[iCntr].dSpTime;
                    }
                    if (dataread[iCntr].m_Channel == LSADC_Channel.CH43)//VBUS High Voltage
                    {
                        dVBUSvolt = dataread[iCntr].dValue;
                        dVBUSvolt += ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].VbusVolt_PortB;
                        startTime = dataread[iCntr].dStTime;
                        stopTime = dataread[iCntr].dSpTime;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "TBTPwrtesting-> ReadVBUSVoltageCrnt()" + ex);
            }
            // Port number 2 is passed to the offset helper; this runs even if the loop threw.
            dVCONNcrnt += VConnOffsetAdd(dVCONNcrnt, dVCONNVolt, 2);
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "Port B: After add VCONN offset final VCONN current: " + dVCONNcrnt.ToString());
        }

        /// <summary>
        /// PD Cable Type 5A-2.2 Clearing PDO collections if any data present in them
        /// </summary>
        public void ClearPDOCollections()
        {
            // A null list is left null rather than created, and an empty one is skipped.
            try
            {
                if (ModuleHelper.SourcePDOs_PortA != null && ModuleHelper.SourcePDOs_PortA.Count > 0)
                {
                    ModuleHelper.SourcePDOs_PortA.Clear();
                }
                if (ModuleHelper.SourcePDOs_PortB != null && ModuleHelper.SourcePDOs_PortB.Count > 0)
                {
                    ModuleHelper.SourcePDOs_PortB.Clear();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "ClearPDOCollections()" + ex);
            }

        }

        /// <summary>
        /// Returns the upper VBUS limit for a nominal voltage: the vSafe5V_Max spec value for
        /// exactly 5, and 5% above nominal otherwise.
        /// </summary>
        public double GetVBUSMaxVoltageLimit(double volt)
        {
            double limit = 0;
            try
            {
                double vol5 = 5;
                // Exact double comparison: 5.0 uses the spec value, while 4.999 takes the
                // percentage path and gives 5.24895.
                if (volt.Equals(vol5))                   
                {
                    limit = PDSpecLimits.vSafe5V_Max;
                }
                else
                {
                    double vol = 0.05;
                    // For example, 9 gives 9.45 and 20 gives 21; 0 gives 0, and a negative input
                    // gives a more negative limit.
                    limit = volt + (volt * vol);
                }

            }           
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
            }
            return limit;
        }

        /// <summary>
        /// Returns 5% below nominal for every input, 5 included, with no spec-value special case;
        /// for example, 5 gives 4.75 and 20 gives 19.
        /// </summary>
        public double GetVBUSMinVoltageLimit(double volt)
        {
            double limit = 0;
            try
            {
                double vol = 0.05;
                limit = volt - (volt * vol);

            }           
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
            }
            return limit;
        }

        /// <summary>
        /// Builds VCONN and VBUS load settings for port B and sends them to the tester with
        /// ConfigEload; in console mode, only an enable request sends anything.
        /// </summary>
        public bool EloadConfigurationIn_NonTBT_PortB(bool enEload, double dCurr, bool bLoadVconn = true, bool bIsFwHandled = false, double VConnPwr = (1.5), bool IsCClineFlip = false)
        {
            bool status = false;
            // CommPORT is switched to B for the whole call and set back to A at the end on every
            // path, including after an exception.
            PD_Controller.CommPORT = BeltaRex.CommunicationPORT.B;
            try
            {
                // In console mode a call with enEload false sends no configuration, so the loads
                // keep their previous settings.
                if (FWAppObj.FWHost.ApplicationType == AppType.Console)
                {
                    if (enEload)
                    {
                        // Only the console branch picks the VCONN line from IsCClineFlip; the
                        // other branch always uses VCONNLoading.NORMAL.
                        VCONNLoading vconnLoading = GetVCONNLine(IsCClineFlip);
                        PD_Controller.CommPORT = BeltaRex.CommunicationPORT.B;
                        List<EloadConfig> eloadConfigs = new List<EloadConfig>();
                        if (bLoadVconn == true)
                        {
                            // A positive dCurr loads VCONN in CC mode at VConnPwr (1.5 by
                            // default); a dCurr of zero or less sets VCONN to CV mode with 0.
                            if (dCurr > 0)
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.DateTime.Now.ToLongTimeString() + ": (Port-B): Vconn power passing( " + VConnPwr.ToString("#0.####") + " A).");
                                EloadConfig eload_VCONN = new EloadConfig(C2EloadInd.VConn, EloadMode.CCMode, VConnPwr, bIsFwHandled, 100, true, vconnLoading);
                                eloadConfigs.Add(eload_VCONN);
                            }
                            else
                            {
                                EloadConfig eload_VCONN = new EloadConfig(C2EloadInd.VConn, EloadMode.CVMode, 0, bIsFwHandled, 100, true, vconnLoading);
                                eloadConfigs.Add(eload_VCONN);
                            }
                        } 
                        {
                            // This bare block always runs, so the VBus entry is added after any
                            // VCONN entry whether or not bLoadVconn is set.
                            EloadConfig eload_Eload = new EloadConfig(C2EloadInd.VBus, EloadMode.CVMode, dCurr, bIsFwHandled, 100, true, vconnLoading);
                            eloadConfigs.Add(eload_Eload);
                        }
                        // Both entries go to the tester in one call, VCONN first when present,
                        // with enEload as the first argument.
                        objtester.ConfigEload(enEload, eloadConfigs);
                        PD_Controller.CommPORT = BeltaRex.CommunicationPORT.A;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.DateTime.Now.ToLongTimeString() + ": (Port-B): Current Inc( " + dCurr.ToString("#0.####") + " A).");
                        // Waits 200 after the port is switched back to A, so the wait follows the
                        // configuration call.
                        objComm.WaitFor(200);
                    }
                }
                else
                {
                    // Desktop branch: it works like the console one but ignores IsCClineFlip, and
                    // it also handles the disable request.
                    if (enEload)
                    {
                        #region [---Non-TBTCase---]
                        PD_Controller.CommPORT = BeltaRex.CommunicationPORT.B;
                        List<EloadConfig> eloadConfigs = new List<EloadConfig>();
                        if (bLoadVconn == true)
                        {
                            if (dCurr > 0)
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.DateTime.Now.ToLongTimeString() + ": (Port-B): Vconn power passing( " + VConnPwr.ToString("#0.####") + " A).");
                                EloadConfig eload_VCONN = new EloadConfig(C2EloadInd.VConn, EloadMode.CCMode, VConnPwr, bIsFwHandled, 100, true, VCONNLoading.NORMAL);
                                eloadConfigs.Add(eload_VCONN);
                            }
                            else
                            {
                                EloadConfig eload_VCONN = new EloadConfig(C2EloadInd.VConn, EloadMode.CVMode, 0, bIsFwHandled, 100, true, VCONNLoading.NORMAL);
                                eloadConfigs.Add(eload_VCONN);
                            }
                        }
                        {
                            EloadConfig eload_Eload = new EloadConfig(C2EloadInd.VBus, EloadMode.CVMode, dCurr, bIsFwHandled, 100, true, VCONNLoading.NORMAL);
                            eloadConfigs.Add(eload_Eload);
                        }
                        objtester.ConfigEload(enEload, eloadConfigs);
                        PD_Controller.CommPORT = BeltaRex.CommunicationPORT.A;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.DateTime.Now.ToLongTimeString() + ": (Port-B): Current Inc( " + dCurr.ToString("#0.####") + " A).");
                        objComm.WaitFor(200);
                        #endregion
                    }
                    else
                    {
                        #region Eload Disable
                        PD_Controller.CommPORT = BeltaRex.CommunicationPORT.B;

                        List<EloadConfig> eloadConfigs = new List<EloadConfig>();
                        // The disable path sets both VCONN and VBus to CV mode with 0.
                        EloadConfig eload_VCONN = new EloadConfig(C2EloadInd.VConn, EloadMode.CVMode, 0, bIsFwHandled, 100, true, VCONNLoading.NORMAL);
                        eloadConfigs.Add(eload_VCONN);

                        EloadConfig eload_Eload = new EloadConfig(C2EloadInd.VBus, EloadMode.CVMode, 0, bIsFwHandled, 100, true, VCONNLoading.NORMAL);
                        eloadConfigs.Add(eload_Eload);

                        // Sent with true as the first argument, the same value used when enabling,
                        // so the zero settings above are what turn the loads down.
                        objtester.ConfigEload(true, eloadConfigs);
                        // Here the wait comes before CommPORT is set back to A, the reverse of the
                        // enable path's order.
                        objComm.WaitFor(200);
                        PD_Controller.CommPORT = BeltaRex.CommunicationPORT.A;
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception the error is logged and the method goes on to restore CommPORT
                // before returning.
                status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "TBTPwrtesting-> EloadConfiguration()" + ex);
            }
            // Puts the shared port selector back to A whatever happened above.
            PD_Controller.CommPORT = BeltaRex.CommunicationPORT.A;

            return status;
        }
    }
}
