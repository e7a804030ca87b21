/*
 * Builds a channel-by-timestamp DataTable from DMA streamer reads and writes it out as CSV. It
 * also tracks the latest e-load assertion PD message, keeping its index, stop time and load in
 * shared properties. GetLastEloadAssertionCommand drives that tracking: it scans a port's PD
 * message list backwards through GetAssertionMessageFromLast, bounded below by the stored index,
 * and stores a match through UpdateMeasurementEloadCommandIndexAndTimeStamp.
 * ResetEloadCommandIndex lowers that bound so the next scan covers nearly the whole list. The
 * remaining helpers pick a TBT port image name and empty ModuleHelper's static TBT measurement
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Threading;
using AppFrameWork;
using AppFrameWork.RealTimeDataModule;
using SelvaDex;
using USB_PDModule.Helpers;
using System.Net.Http;
using System.Windows;
using Brivatra.Core.FilesManager;

namespace USB_PDModule
{
    public partial class MultiPortHelper
    {

        #region FethPPS data exporting and e-load timestamp

        /// <summary>
        /// Lays out one block of rows per channel, where row k holds sample k of every entry of
        /// that channel, one entry per column, followed by a summary section with one min/max/avg
        /// row per entry. Columns come only from the first channel's entries, so other channels are
        /// taken to list their entries in the same order. Any exception is logged and leaves the
        /// table partly built.
        /// </summary>
        public void ConstructDataTable(DataTable dataTable, List<List<LSADC_DMARead>> streamerInfos, bool isADC = false)
        {
            try
            {
                dataTable.Columns.Add("Channel");
                // The break below means only the first channel is visited, so the headers are that
                // channel's entry timestamps; two entries with the same timestamp text make
                // Columns.Add throw.
                for (int chInd = 0; chInd < streamerInfos.Count; chInd++)
                {
                    for (int j = 0; j < streamerInfos[chInd].Count; j++)
                    {
                        dataTable.Columns.Add(streamerInfos[chInd][j].TimeStamp.ToString());
                    }

                    break;
                }

                for (var chIndex = 0; chIndex < streamerInfos.Count; chIndex++)
                {
                    // A blank row separates each channel block from the one before it.
                    if (chIndex != 0)
                        dataTable.Rows.Add();
                    for (int j = 0; j < streamerInfos[chIndex].Count; j++)
                    {
                        // The first entry of a channel creates the block's rows, with the channel
                        // name in column 0 and the sample in column 1; later entries only write
                        // into those rows.
                        if (j == 0)
                        {
                            var dmaRead = streamerInfos[chIndex][j];
                            for (int k = 0; k < dmaRead.DMAADC.Count; k++)
                            {
                                // isADC picks the raw DMAADC counts; otherwise the converted value
                                // at the same index is written.
                                if (isADC)
                                    dataTable.Rows.Add(dmaRead.Channel.DeclaredName(), dmaRead.DMAADC[k]);
                                else
                                    dataTable.Rows.Add(dmaRead.Channel.DeclaredName(), dmaRead.DMAConvertedVal[k]);
                            }
                        }
                        else
                        {
                            var dmaRead = streamerInfos[chIndex][j];
                            // dmaCntr counts down, so the target row walks forward through the
                            // last dmaCntr rows: with 10 rows and 4 samples, samples 0 to 3 land
                            // in rows 6, 7, 8 and 9 at column j + 1. This relies on the current
                            // block being at the end of the table with at least as many rows as
                            // this entry has samples.
                            int dmaCntr = dmaRead.DMAADC.Count;
                            for (int k = 0; k < dmaRead.DMAADC.Count; k++)
                            {
                                if (isADC)
                                    dataTable.Rows[Math.Abs(dataTable.Rows.Count - dmaCntr)][j + 1] = dmaRead.DMAADC[k];
                                else
                                    dataTable.Rows[Math.Abs(dataTable.Rows.Count - dmaCntr)][j + 1] = dmaRead.DMAConvertedVal[k];
                                dmaCntr--;
                            }
                        }
                    }
                }

                // Summary section: a blank row per channel, then per entry the channel name and
                // min, max and average in columns 1 to 3, which are the first three timestamp
                // columns; Rows.Add throws if the table has fewer than four columns.
                for (int chIndex = 0; chIndex < streamerInfos.Count; chIndex++)
                {
                    dataTable.Rows.Add();
                    for (int j = 0; j < streamerInfos[chIndex].Count; j++)
                    {
                        var dmaRead = streamerInfos[chIndex][j];
                        dataTable.Rows.Add(dmaRead.Channel.DeclaredName(), dmaRead.MinConvertedValue, dmaRead.MaxConvertedValue, dmaRead.AvgConvertedValue);
                    }
                }


            }
            catch (Exception ex)
            {
                // As in every method here, the failure is logged with the method name in front and
                // not rethrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Overwrites strFilePath with a header line, then one line per row. The writer is created
        /// outside the try, so a file that cannot be opened throws to the caller, while write
        /// errors are logged and the file is still closed in finally.
        /// </summary>
        public void DataTableToCSV(DataTable dtDataTable, string strFilePath)
        {
            StreamWriter sw = new StreamWriter(strFilePath, false);
            try
            {
                //headers    
                for (int i = 0; i < dtDataTable.Columns.Count; i++)
                {
                    // For a plain column DataColumn.ToString gives its name, so the header reads
                    // Channel followed by the timestamp texts.
                    sw.Write(dtDataTable.Columns[i]);
                    if (i < dtDataTable.Columns.Count - 1)
                    {
                        sw.Write(",");
                    }
                }
                sw.Write(sw.NewLine);
                foreach (DataRow dr in dtDataTable.Rows)
                {
                    for (int i = 0; i < dtDataTable.Columns.Count; i++)
                    {
                        // DBNull cells, such as those in the blank separator rows, become empty
                        // fields, so every line keeps the same number of commas.
                        if (!Convert.IsDBNull(dr[i]))
                        {
                            string value = dr[i].ToString();
                            // A value containing a comma is wrapped in double quotes so a CSV
                            // reader keeps it as one field.
                            if (value.Contains(','))
                            {
                                value = String.Format("\"{0}\"", value);
                                sw.Write(value);
                            }
                            else
                            {
                                sw.Write(dr[i].ToString());
                            }
                        }
                        if (i < dtDataTable.Columns.Count - 1)
                        {
                            sw.Write(",");
                        }
                    }
                    sw.Write(sw.NewLine);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                sw.Close();
            }
        }

        /// <summary>
        /// Stores the message's ActualGlobalIndex as the lower bound for the next backward search,
        /// its dStopTime as the assertion timestamp (logged in seconds) and the load it was matched
        /// on.
        /// </summary>
        public void UpdateMeasurementEloadCommandIndexAndTimeStamp(PDMessage eloadPdAssertionMsg, double configuredEload = 0)
        {
            try
            {
                ELoadCommandAssertionMsgIndex = eloadPdAssertionMsg.ActualGlobalIndex;
                ELoadCommandAssertionTimeStamp = eloadPdAssertionMsg.dStopTime;
                ConfiguredEload = configuredEload;

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info,
                    string.Format("Eload index: {0} and Eload timestamp: {1}s", ELoadCommandAssertionMsgIndex, ELoadCommandAssertionTimeStamp));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// With the index at 0 the next GetAssertionMessageFromLast scan reaches down to position
        /// 1, because the scan stops above iEndInd.
        /// </summary>
        public void ResetEloadCommandIndex()
        {
            try
            {
                ELoadCommandAssertionMsgIndex = 0;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// This method is used to Get the last Eload assertion command timestamp.
        /// Last Eload assertion command timestamp is used to fetch the PPS parameters while using CC1 and CC2 lines
        /// basically to identify the CC noise Eload command offset
        /// </summary>
        public void GetLastEloadAssertionCommand(bool isPortA = true, double configuredEload = 0, bool isTwoPort = false)
        {
            try
            {
                // Other application types leave the stored index and timestamp unchanged.
                if (FWAppObj.FWHost.ApplicationType == AppType.USBC_2)
                {
                    PDMessage eloadPDAssertionMsg = null;
                    int lastUnReadMsgCnt = 0;
                    // Looks for the newest PPSFETCH message of secondary type FETCHVOLTAGE with
                    // both FSM states PENDING and the given load, above the stored index, in port
                    // B's list or port A's list.
                    if (!isPortA)
                        eloadPDAssertionMsg = GetAssertionMessageFromLast(objComm.m_StrmSrv.TotalPDMessages_PortB, ELoadCommandAssertionMsgIndex, MsgType.PPSFETCH, 
                            MsgTypeSec.FETCHVOLTAGE, MsgTypeSec.PENDING, MsgTypeSec.PENDING, configuredEload);
                    else
                        eloadPDAssertionMsg = GetAssertionMessageFromLast(objComm.m_StrmSrv.TotalPDMessages_PortA, ELoadCommandAssertionMsgIndex, MsgType.PPSFETCH,
                            MsgTypeSec.FETCHVOLTAGE, MsgTypeSec.PENDING, MsgTypeSec.PENDING, configuredEload);

                    if (eloadPDAssertionMsg == null)
                    {
                        if (!isPortA)
                        {
                            // When nothing was found, CheckIfCCDataRead gets one more than the
                            // combined message count, and the same search is then run once more on
                            // the same list.
                            lastUnReadMsgCnt = objComm.m_StrmSrv.TotalPDMessages_PortB.Count + objComm.m_StrmSrv.TotalPDMessages_PortA.Count + 1;
                            FWAppObj.FWHost.RTDataManager.CheckIfCCDataRead(lastUnReadMsgCnt);
                            eloadPDAssertionMsg = GetAssertionMessageFromLast(objComm.m_StrmSrv.TotalPDMessages_PortB, ELoadCommandAssertionMsgIndex, MsgType.PPSFETCH,
                                MsgTypeSec.FETCHVOLTAGE, MsgTypeSec.PENDING, MsgTypeSec.PENDING, configuredEload);
                        }
                        else
                        {
                            // For port A, port B's count is added only in two-port mode: with 40
                            // port A and 25 port B messages this gives 66, or 41 otherwise.
                            if(isTwoPort)
                                lastUnReadMsgCnt = objComm.m_StrmSrv.TotalPDMessages_PortB.Count + objComm.m_StrmSrv.TotalPDMessages_PortA.Count + 1;
                            else
                                lastUnReadMsgCnt = objComm.m_StrmSrv.TotalPDMessages_PortA.Count + 1;
                            FWAppObj.FWHost.RTDataManager.CheckIfCCDataRead(lastUnReadMsgCnt);
                            eloadPDAssertionMsg = GetAssertionMessageFromLast(objComm.m_StrmSrv.TotalPDMessages_PortA, ELoadCommandAssertionMsgIndex, MsgType.PPSFETCH,
                                MsgTypeSec.FETCHVOLTAGE, MsgTypeSec.PENDING, MsgTypeSec.PENDING, configuredEload);
                        }
                    }
                    // A match updates the shared index, timestamp and load; a miss keeps the old
                    // values and logs the inputs.
                    if (eloadPDAssertionMsg != null)
                        UpdateMeasurementEloadCommandIndexAndTimeStamp(eloadPDAssertionMsg, configuredEload);
                    else
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("e-Load command is not found. isPortA: {0}, configuredEload: {1}, isTwoPort: {2}", isPortA, configuredEload, isTwoPort));

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// This method is used to get the PD message from last
        /// </summary>
        /// <param name="pdMsgCollec">pd messge collection </param>
        /// <param name="iEndInd">the end Index</param>
        /// <param name="msgTy">message tupe</param>
        /// <param name="secType">msg sectype</param>
        /// <param name="fsmPrev">fsm previous state</param>
        /// <param name="fsmPres">fsm present state</param>
        public PDMessage GetAssertionMessageFromLast(List<PDMessage> pdMsgCollec, int iEndInd, MsgType msgTy, MsgTypeSec secType,
            MsgTypeSec fsmPrev = MsgTypeSec.PENDING, MsgTypeSec fsmPres = MsgTypeSec.PENDING, double configuredEload = 0)
        {
            PDMessage msgFound = null;
            try
            {
                // Walks from the last element down to position iEndInd + 1, so the first match is
                // the newest: with 10 messages and iEndInd 4, positions 9 to 5 are checked, and
                // with iEndInd at or above Count - 1 nothing is checked.
                for (int cnt = pdMsgCollec.Count - 1; cnt > iEndInd; cnt--)
                {
                    PDMessage msg = pdMsgCollec[cnt];
                    // All five fields must match, and the load is compared with exact double
                    // equality, so callers must pass the same value that was stored on the
                    // message.
                    if (msg.msgType == msgTy && msg.msgTypeSec == secType &&
                        msg.fsmState_Present == fsmPres &&
                        msg.fsmState_Previous == fsmPrev && msg.EloadConfiguredLoad == configuredEload)
                    {
                        msgFound = msg;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            // Null when nothing matched or an exception was logged.
            return msgFound;
        }


        /// <summary>
        /// This method is used to get the TBT port image url based on port count.
        /// </summary>
        /// <param name="portCnt"></param>
        /// <returns></returns>
        public string GetTBTPortImage(PortCount portCnt)
        {
            string imgUrl = string.Empty;
            try
            {
                switch (portCnt)
                {
                    case PortCount.SinglePort:
                        imgUrl = "tbt_1_port.png"; break;
                    case PortCount.TwoPort:
                        imgUrl = "tbt_2_port.png"; break;
                    case PortCount.FourPort:
                        imgUrl = "tbt_4_port.png"; break;
                    // Port counts without an image return the empty string.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            return imgUrl;
        }

        /// <summary>
        /// This method is used to clear the TBT Measureemnt data.
        /// </summary>
        public void ClearTBTMeasurmentData()
        {
            try
            {
                // The null-conditional calls skip lists that were never created; lists are emptied
                // in place, so any holder of a reference sees them empty.
                ModuleHelper.objportAdatalst?.Clear();
                ModuleHelper.objportAdatalst_CClineFlip?.Clear();
                ModuleHelper.objportBdatalst?.Clear();
                ModuleHelper.objportBdatalst_CClineFlip?.Clear();
                ModuleHelper.objporttbtDatalst?.Clear();
                ModuleHelper.objporttbtDatalst_Flip?.Clear();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
        }
        #endregion

    }
}
