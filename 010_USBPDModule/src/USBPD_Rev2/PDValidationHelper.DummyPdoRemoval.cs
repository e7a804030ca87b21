/*
 * Filters power data object collections, taken either from VIF data keyed by int or from captured
 * PD messages, by dropping entries whose key values are zero, missing or, for the EPR filters,
 * above 22; it also inspects the captured message trace around atomic message sequences (AMS). The
 * four VIF filters renumber kept entries from 1 in enumeration order, while the message filter
 * keeps list order. The trace checks look backward for state transitions, scan before and after an
 * AMS for resets or an idle state, and record AMSs that come before the mode's initial power
 * negotiation or follow a compound AMS too closely. Shared state read here includes IgnoreList,
 * initial_PowerNegotiation and the port A message and AMS lists of m_StrmServ. Every method
 * catches exceptions, logs them and returns what it had built or decided by then.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using NorveVo.AMS_validation;
using BeltaRex;
using SelvaDex;
using System.Linq;
using Flir.Atlas.Image;
using System.Windows;
using NorveVo;
using TestCaseHelper;
using SrcProgrammablePowerSupplyType = SelvaDex.ProgrammablePowerSupplyType;
using DevComponents.DotNetBar;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;
using System.Windows.Documents;



namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        #region Validation

        /// <summary>
        /// Keeps a source entry by type: fixed entries need current and voltage elements with
        /// nonzero current, PPS programmable entries are kept outright, and any other entry needs a
        /// nonzero maximum-current-limited element. Example: input keys {4, 7, 9} where 7 has zero
        /// fixed current gives {1: entry 4, 2: entry 9}.
        /// </summary>
        public Dictionary<int, VIFComplexType> RemoveDummyPDOFromVIFData(Dictionary<int, VIFComplexType> VIFSRCPDO)
        {
            var lstValidSrcPdo = new Dictionary<int, VIFComplexType>();
            try
            {
                int index = 0;
                foreach (var ele in VIFSRCPDO)
                {
                    // All four elements are read for every entry, and only those that fit the
                    // entry's type are tested below.
                    var pdoType = (PowerSupplyType)ele.Value.GetVifElement
                       (USB_PD_Module_C2_Enums.SrcPowerDataObject0PDOType_155);
                    var fixedMaxCurrent = ele.Value.GetVifElement
                        (USB_PD_Module_C2_Enums.SrcPowerDataObject0FixedMaximumCurrent_157);
                    var fixedMaxVoltage = ele.Value.GetVifElement
                           (USB_PD_Module_C2_Enums.SrcPowerDataObject0FixedVoltage_158);
                    var maxCurrentLimit = ele.Value.GetVifElement
                            (USB_PD_Module_C2_Enums.SrcPowerDataObject0FixedMaximumCurrentLimited_167);

                    if (pdoType == PowerSupplyType.FIXED_SUPPLY)
                    {
                        if (fixedMaxCurrent != null && fixedMaxVoltage != null)
                        {
                            // Zero current marks the entry as a dummy; the voltage must exist, but
                            // its value is not checked.
                            if (fixedMaxCurrent.DecodedVal != 0)
                            {
                                // Keys are reassigned 1, 2, 3 in enumeration order, so gaps left
                                // by dropped entries close up and the caller's keys are not kept.
                                index = index + 1;
                                lstValidSrcPdo.Add(index, ele.Value);
                            }
                        }
                    }
                    else if (pdoType != PowerSupplyType.FIXED_SUPPLY)
                    {
                        // Stops a PPS entry that was already added from being added a second time,
                        // under the next index, by the current-limit check below.
                        bool IsProgrammableTypecOnly = false;
                        if (pdoType == PowerSupplyType.PROGRAMMABLE_SUPPLY)
                        {
                            var prgType = ele.Value.GetVifElement
                            (USB_PD_Module_C2_Enums.SrcPowerDataObject0PDOType_136);
                            if (prgType == ProgrammablePowerSupplyType.Programmable_Typec_Current_Supply_PPS_134)
                            {
                                index++;
                                lstValidSrcPdo.Add(index, ele.Value);
                                IsProgrammableTypecOnly = true;
                            }
                        }
                        if (!IsProgrammableTypecOnly)
                        {
                            // A missing current-limit element rejects the entry just as a zero
                            // value does.
                            if (maxCurrentLimit != null ? maxCurrentLimit.DecodedVal != 0 : false)
                            {
                                index = index + 1;
                                lstValidSrcPdo.Add(index, ele.Value);
                            }
                        }
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WriteToLogFileAndConsole, "VIF Supply Type info is missing ", DebLogIdentifier.IsWriteExceptToMemLog);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure ends the scan early, and entries added before it are still returned.
                LogExceptionIntoDebugLogger(ex);
            }
            return lstValidSrcPdo;
        }

        /// <summary>
        /// Sink counterpart of the source filter: fixed entries need current and voltage elements
        /// with nonzero current, and other typed entries need minimum-voltage and maximum-power
        /// elements with nonzero minimum voltage. Kept entries are renumbered from 1.
        /// </summary>
        public Dictionary<int, VIFComplexType> RemoveDummyPDOFromSnk(Dictionary<int, VIFComplexType> VIFSNKPDO)
        {
            var lstValidSnkPdo = new Dictionary<int, VIFComplexType>();
            try
            {
                int index = 0;
                foreach (var ele in VIFSNKPDO)
                {
                    PowerSupplyType? vifElePtr = ele.Value.GetVifElement(USB_PD_Module_C2_Enums.SnkPowerDataObject0PDOType_124);
                    VIFElementClass vifMaxCurrent = ele.Value.GetVifElement(USB_PD_Module_C2_Enums.SnkPowerDataObject0FixedMaximumCurrent_125);
                    VIFElementClass vifMaxVolt = ele.Value.GetVifElement(USB_PD_Module_C2_Enums.SnkPowerDataObject0FixedVoltage_122);
                    VIFElementClass vifMinVolt = ele.Value.GetVifElement(USB_PD_Module_C2_Enums.SnkPowerDataObject0Minimumvoltage_120);
                    VIFElementClass vifMaxPDPower = ele.Value.GetVifElement(USB_PD_Module_C2_Enums.SnkPowerDataObject0MaximumPowerLimited_121);
                    // An entry whose type element yields no value is logged and not added, once
                    // for each such entry.
                    if (vifElePtr.HasValue)
                    {
                        if (vifElePtr == PowerSupplyType.FIXED_SUPPLY)
                        {
                            if (vifMaxCurrent != null && vifMaxVolt != null)
                            {
                                if (vifMaxCurrent.DecodedVal != 0)
                                {
                                    index++;
                                    lstValidSnkPdo.Add(index, ele.Value);
                                }
                            }
                        }
                        else if (vifElePtr != PowerSupplyType.FIXED_SUPPLY)
                        {
                            // Non-fixed sink entries are judged by minimum voltage, not current;
                            // the power element must exist, but its value is not tested.
                            if (vifMinVolt != null && vifMaxPDPower != null)
                            {
                                if (vifMinVolt.DecodedVal != 0)
                                {
                                    index++;
                                    lstValidSnkPdo.Add(index, ele.Value);
                                }
                            }
                        }
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WriteToLogFileAndConsole, "VIF Supply Type info is missing ", DebLogIdentifier.IsWriteExceptToMemLog);
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return lstValidSnkPdo;
        }

        /// <summary>
        /// Keeps source entries whose limiting value lies from 1 to 22 inclusive. PPS programmable
        /// entries are kept without a check, other programmable entries use the power-limit
        /// element, and all remaining types use the fixed maximum current element. Only fixed and
        /// programmable types can pass. Example: fixed currents 0, 22 and 30 give one kept entry,
        /// the one with 22.
        /// </summary>
        public Dictionary<int, VIFComplexType> RemoveEPRVIFData(Dictionary<int, VIFComplexType> VIFSRCPDO)
        {
            var lstValidSrcPdo = new Dictionary<int, VIFComplexType>();
            try
            {
                // Inclusive upper bound applied to the decoded value of whichever element is
                // chosen below, whether it is a current or a power limit.
                var decimalPowerLimit = 22;
                int index = 0;
                foreach (var ele in VIFSRCPDO)
                {
                    // A type with no value matches neither comparison, so it takes the else branch
                    // and is then rejected by the type test below.
                    var pdoType = (PowerSupplyType?)ele.Value.GetVifElement
                       (USB_PD_Module_C2_Enums.SrcPowerDataObject0PDOType_152);
                    var eprVIFElement = ele.Value;
                    VIFElementClass powerLimit;
                    if (pdoType == PowerSupplyType.PROGRAMMABLE_SUPPLY)
                    {
                        var prgType = ele.Value.GetVifElement
                        (USB_PD_Module_C2_Enums.SrcPowerDataObject0PDOType_136);
                        if (prgType == ProgrammablePowerSupplyType.Programmable_Typec_Current_Supply_PPS_134)
                        {
                            index++;
                            lstValidSrcPdo.Add(index, ele.Value);
                            // continue skips the limit test, so PPS entries are kept whatever
                            // their values.
                            continue;
                        }
                        powerLimit = eprVIFElement.GetVifElement(USB_PD_Module_C2_Enums.SrcPowerDataObject0PDOPowerLimit_149);
                    }
                    else
                    {
                        powerLimit = eprVIFElement.GetVifElement(USB_PD_Module_C2_Enums.SrcPowerDataObject0FixedMaximumCurrent_153);
                    }
                    if (powerLimit != null)
                    {
                        // Battery, variable or untyped entries reach here with a current element
                        // but always fail this type test and are dropped.
                        if ((pdoType == PowerSupplyType.PROGRAMMABLE_SUPPLY ||
                            pdoType == PowerSupplyType.FIXED_SUPPLY) && powerLimit.DecodedVal <= decimalPowerLimit && powerLimit.DecodedVal != 0)
                        {
                            index++;
                            lstValidSrcPdo.Add(index, ele.Value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return lstValidSrcPdo;

        }


        /// <summary>
        /// Sink counterpart of the EPR filter. Fixed entries are judged by maximum current, and
        /// every other entry, including one with no type, by minimum voltage. The entry is kept
        /// when that decoded value is from 1 to 22. Example: minimum voltage 5 is kept, while 0 or
        /// 30 is dropped.
        /// </summary>
        public Dictionary<int, VIFComplexType> RemoveEPRSnkPDO(Dictionary<int, VIFComplexType> VIFSNKPDO)
        {
            var lstValidSnkPdo = new Dictionary<int, VIFComplexType>();
            try
            {
                var decimalPowerLimit = 22;
                int index = 0;
                foreach (var ele in VIFSNKPDO)
                {
                    PowerSupplyType? vifElePtr = ele.Value.GetVifElement(USB_PD_Module_C2_Enums.SnkPowerDataObject0PDOType_124);
                    var eprVIFElement = ele.Value;
                    VIFElementClass vifMaxPDPower = null;
                    // Despite its name, vifMaxPDPower holds a current for fixed entries and a
                    // minimum voltage otherwise.
                    if (vifElePtr == PowerSupplyType.FIXED_SUPPLY)
                    {
                        vifMaxPDPower = eprVIFElement.GetVifElement(USB_PD_Module_C2_Enums.SnkPowerDataObject0FixedMaximumCurrent_125);
                    }
                    else
                    {
                        vifMaxPDPower = eprVIFElement.GetVifElement(USB_PD_Module_C2_Enums.SnkPowerDataObject0Minimumvoltage_120);
                    }
                    if (vifMaxPDPower != null)
                    {
                        if (vifMaxPDPower.DecodedVal <= decimalPowerLimit && vifMaxPDPower.DecodedVal != 0)
                        {
                            index++;
                            lstValidSnkPdo.Add(index, ele.Value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

            return lstValidSnkPdo;
        }

        /// <summary>
        /// Filters PDOs decoded from a PD message and keeps list order. Fixed entries need a
        /// nonzero maximum current. Programmable entries pass on either of two sub-types, or
        /// otherwise on a nonzero maximum current. Battery and variable entries always pass, and
        /// any other type is dropped.
        /// </summary>
        public List<PDOData> RemoveDummyPDOFromPDmessage(List<PDOData> lstPdos)
        {
            var lstValidSrcPdo = new List<PDOData>();
            try
            {
                foreach (var pdoData in lstPdos)
                {
                    var pdoType = pdoData.GetPDOElement(PDOEnum.PDO_SupplyType_7);
                    // Entries whose supply-type parameter equals UInt64.MaxValue are skipped
                    // without logging.
                    if (pdoType.ParamValue == UInt64.MaxValue)
                    {
                        continue;
                    }
                    var pdoSupplyType = (PowerSupplyType)pdoType.ParamValue;
                    var isValidPdo = false;
                    switch (pdoSupplyType)
                    {
                        case PowerSupplyType.FIXED_SUPPLY:
                            var maxCurrent = pdoData.GetPDOElement(PDOEnum.FS_MaxCurrent_14);
                            isValidPdo = maxCurrent.DecValue != 0;
                            break;
                        case PowerSupplyType.PROGRAMMABLE_SUPPLY:
                            var prgType = pdoData.GetPDOElement(PDOEnum.PPS_PDOType_124);
                            // The sub-type is compared with the aliased SelvaDex enum values cast
                            // to uint, not with the ProgrammablePowerSupplyType values that the
                            // VIF filters use.
                            if (prgType.ParamValue == (uint)SrcProgrammablePowerSupplyType.Programmable_Typec_Current_Supply_PPS_2
                                || prgType.ParamValue == (uint)SrcProgrammablePowerSupplyType.ProgrammableVoltageTypecCurrent_EPR_1)
                            {
                                isValidPdo = true;
                            }
                            else
                            {
                                var maxCurrentLimit = pdoData.GetPDOElement(PDOEnum.PPS_MaxCurrent_15);
                                isValidPdo = maxCurrentLimit.DecValue != 0;
                            }
                            break;
                        // Battery and variable PDOs are kept with no value check at all.
                        case PowerSupplyType.BATTERY_SUPPLY:
                        case PowerSupplyType.VARIABLE_SUPPLY:
                            isValidPdo = true;
                            break;
                        // Any other supply type leaves isValidPdo false, so the PDO is dropped.
                        default:
                            break;
                    }
                    if (isValidPdo)
                        lstValidSrcPdo.Add(pdoData);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return lstValidSrcPdo;
        }

        /// <summary>
        /// Walks backward from pktIndex inclusive, skipping everything but StateChange messages;
        /// the first such message decides the result. It returns true when that state is a
        /// transition to sink or source, and false otherwise or when none is found. Example:
        /// [StateChange to Src, Data, Data] with pktIndex 2 gives true, but a StateChange of
        /// another kind at index 1 would give false.
        /// </summary>
        public bool CheckCurrentStateTransition(List<SelvaDex.PDMessage> msgList, int pktIndex)
        {
            bool val = false;
            try
            {
                for (int i = pktIndex; i >= 0; i--)
                {
                    if (msgList[i].msgType == MsgType.StateChange)
                    {
                        if (msgList[i].fsmState_Present == MsgTypeSec.TranistionToSnk ||
                            msgList[i].fsmState_Present == MsgTypeSec.TranistionToSrc)
                        {
                            val = true;
                            break;
                        }
                        else if (msgList[i].fsmState_Present == MsgTypeSec.TranistionToSnk && msgList[i].fsmState_Previous == MsgTypeSec.TranistionToSrc ||
                            (msgList[i].fsmState_Present == MsgTypeSec.TranistionToSrc && msgList[i].fsmState_Previous == MsgTypeSec.TranistionToSnk))
                        {
                            val = true;
                            break;
                        }
                        else break;
                    }
                }
            }
            catch (Exception ex)
            {
                // An out-of-range pktIndex lands here and the method returns false.
                LogExceptionIntoDebugLogger(ex);
            }
            return val;
        }

        /// <summary>
        /// Returns skipAMS, starting from the caller's value and set to true by a hard reset, cable
        /// reset, data reset or state change to idle found near the AMS. Example: with St 10 and Sp
        /// 13, the backward scan checks messages 12, 11 and 10, then the forward scan checks 14, 15
        /// and onward.
        /// </summary>
        public bool ValidateAMSSeqBeforeDetach(AtomicMessageSequence amsSeq, bool skipAMS, List<SelvaDex.PDMessage> TotMsgLst)
        {
            try
            {
                // A single-index AMS skips the backward scan and always runs the forward one.
                if (amsSeq.GlobalStIndex != amsSeq.GlobalSpIndex)
                {
                    for (int line = amsSeq.GlobalSpIndex; line > amsSeq.GlobalStIndex; line--)
                    {
                        // Keeps line - 1 from going below zero.
                        if (line > 0)
                        {
                            var splitMsg = TotMsgLst[line - 1];
                            if (splitMsg != null)
                            {
                                if (splitMsg.msgType == MsgType.HardReset ||
                                    splitMsg.msgType == MsgType.CableReset ||
                                    splitMsg.msgType == MsgType.DataReset ||
                                    (splitMsg.msgType == MsgType.StateChange && splitMsg.fsmState_Present == MsgTypeSec.NoState_Idle))
                                {
                                    skipAMS = true;
                                    break;
                                }
                            }
                        }
                        else
                            break;
                    }
                }

                if (skipAMS == false || amsSeq.GlobalStIndex == amsSeq.GlobalSpIndex)
                {
                    // The scan starts at the message right after the stop index and stops before
                    // reading past the end of TotMsgLst.
                    for (int line = amsSeq.GlobalSpIndex; line < TotMsgLst.Count - 1; line++)
                    {
                        var splitMsg = TotMsgLst[line + 1];
                        if (splitMsg != null)
                        {
                            if (splitMsg.msgType == MsgType.HardReset ||
                                    splitMsg.msgType == MsgType.CableReset ||
                                    splitMsg.msgType == MsgType.DataReset ||
                                    (splitMsg.msgType == MsgType.StateChange && splitMsg.fsmState_Present == MsgTypeSec.NoState_Idle))
                            {
                                skipAMS = true;
                                break;
                            }
                            // The first control message after the AMS ends the forward scan, so
                            // resets after it are not considered.
                            if (splitMsg.m_MsgCategory == MsgCatagory.Control_Message)
                            {
                                if (splitMsg.msgType != MsgType.HardReset)
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

            return skipAMS;

        }

        /// <summary>
        /// Always returns ams.AmsIndex. It adds the AMS's first obtained message index to befBU
        /// when the AMS comes before the mode's initial power negotiation, unless CheckIgnoreLst
        /// clears the error. It adds the index to inNonInterruptible when the AMS follows an
        /// unfinished, unignored compound AMS within 0.05 of its stop time.
        /// </summary>
        public int BeforePDCandInterruptibleCheck(List<AtomicMessageSequence> amsList, int modeInd, AtomicMessageSequence ams, PD_Error_Element befBU, PD_Error_Element inNonInterruptible, int modeAMSStInd, PDModeDetails modeDet)
        {
            int amsFailureIndex = ams.AmsIndex;
            try
            {
                #region InterruptibleCheck
                bool skipAMS = false;
                SelvaDex.PDMessage MsgStateTransToDis = null;
                // For a VDM on SOP_1, finds the last transition to source or sink before the VDM's
                // first message. With no such transition the method returns at once and records
                // nothing. With no non-Request SOP_0 message between the transition and the VDM,
                // skipAMS suppresses both checks below, except the earlier-than-negotiation
                // branch.
                if (ams.m_AMSName == AMSName.VDMSOP && ams.SopType == SOP_TYPE.SOP_1)
                {
                    int VDMSOPInd = ams.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;

                    MsgStateTransToDis = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList.FindLast(x => x.ActualGlobalIndex < VDMSOPInd && (x.fsmState_Present == MsgTypeSec.TranistionToSrc || x.fsmState_Present == MsgTypeSec.TranistionToSnk));
                    if (MsgStateTransToDis != null)
                    {
                        var pdPresentMsg = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Find(x => x.ActualGlobalIndex > MsgStateTransToDis.ActualGlobalIndex && x.ActualGlobalIndex < VDMSOPInd && x.sopType == SOP_TYPE.SOP_0 && x.msgType != MsgType.Request);
                        if (pdPresentMsg == null)
                            skipAMS = true;
                    }
                    else
                    {
                        return amsFailureIndex;
                    }
                }
                // When the mode's initial negotiation has AmsIndex -1, every AMS not skipped
                // counts as before it.
                if (initial_PowerNegotiation[modeInd].AmsIndex == -1 && skipAMS == false)
                {
                    bool isError = true;
                    isError = CheckIgnoreLst(ams, modeDet, isError);
                    if (isError)
                        befBU.AddMessageInd(ams.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                }
                else if (ams.AmsIndex < initial_PowerNegotiation[modeInd].AmsIndex)
                {
                    bool isError = true;
                    isError = CheckIgnoreLst(ams, modeDet, isError);
                    if (isError)
                        befBU.AddMessageInd(ams.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                }

                if (ams.AmsIndex > modeAMSStInd && skipAMS == false)
                {
                    // amsList is indexed by AmsIndex, so each AMS's list position must equal its
                    // AmsIndex.
                    AtomicMessageSequence prevAMS = amsList[ams.AmsIndex - 1];
                    if (prevAMS.AMSType == AMSType.Compound_2)
                    {
                        if (prevAMS.AMSCompletionStatus != 0)
                        {
                            var inInt = IgnoreList.Find(x => x.Index == prevAMS.AmsIndex);
                            if (inInt == null)
                            {
                                SelvaDex.PDMessage prevmsg = null;
                                SelvaDex.PDMessage currMsg = null;
                                // A previous stop index of 0 or past the end leaves prevmsg null,
                                // and the AMS is then recorded as non-interruptible without a time
                                // test.
                                if (prevAMS.GlobalSpIndex > 0
                                    && prevAMS.GlobalSpIndex < m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count)
                                {
                                    prevmsg = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[prevAMS.GlobalSpIndex];
                                }
                                // The current start index is not range-checked; an exception here
                                // is caught and amsFailureIndex is still returned.
                                currMsg = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList[ams.GlobalStIndex];
                                if (prevmsg != null && currMsg != null)
                                {
                                    // Example: a previous stop of 1.200 and a current start of
                                    // 1.230 give 0.03, which is recorded; a start of 1.300 gives
                                    // 0.1, which is logged as "0.1S".
                                    var diff = currMsg.dStartTime - prevmsg.dStopTime;
                                    if (diff <= 0.05)
                                        inNonInterruptible.AddMessageInd(ams.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                                    else
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.WriteToLogFileAndConsole, "Time Diff between AMS sequences " + diff.ToString("#0.###") + "S", DebLogIdentifier.IsWriteExceptToMemLog);
                                }
                                else
                                    inNonInterruptible.AddMessageInd(ams.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                            }
                        }
                    }
                }
                #endregion

                return amsFailureIndex;
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
                return amsFailureIndex;
            }
        }

        /// <summary>
        /// Returns IsError unchanged unless IgnoreList holds an entry flagged IsNotPDCAMS, modeDet
        /// is not null, and port A has a successful SPR power negotiation or EPR mode AMS with a
        /// lower index than ams; then it returns false. modeDet is only checked for null.
        /// </summary>
        private bool CheckIgnoreLst(AtomicMessageSequence ams, PDModeDetails modeDet, bool IsError)
        {
            try
            {
                var ignEntMSgs = IgnoreList.Find(x => x.IsNotPDCAMS == true);
                if (ignEntMSgs != null)
                {
                    if (ignEntMSgs.IsNotPDCAMS == true)
                    {
                        if (modeDet != null)
                        {
                            // Only the first matching earlier AMS is needed, since any one of them
                            // clears the error.
                            var amspd = m_StrmServ.GetAMSList_PortA.Find(x => (x.m_AMSName == AMSName.PowerNegotiationSPR ||
                                      x.m_AMSName == AMSName.EPRMode) && x.AmsIndex < ams.AmsIndex
                                      && x.AMSCompletionStatus == AMSStatus.Success);
                            if (amspd != null)
                                IsError = false;

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return IsError;
        }
        #endregion



    }
}
