/*
 * Configures the port-B electronic load and searches captured USB PD message lists for a
 * negotiation sequence that starts with a given tester request. EloadConfiguration_PortB switches
 * PD_Controller.CommPORT to PORT2, builds a list of VCONN and CC-line EloadConfig entries, hands
 * it to objtester.ConfigEload, and then restores PORT1. Its VCONN power can come from
 * ModuleHelper.TesterEloadInfo, indexed by FWAppObj.FWHost.Controller_Index. The four
 * GetRequestPacket methods all walk the list with a chain of boolean flags. Each flag marks one
 * expected message, and the walk stops at the first message out of order. The Port A variants can
 * start at a given index, restart on SoftReset, record the request's index in iPrevmsgInd and also
 * require PS_RDY and its GoodCRC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using TestCaseHelper;
using BeltaRex;
using SelvaDex;
using NorveVo;
using Brivatra.Core.FilesManager;

namespace USB_PDModule
{
    public partial class MultiPortHelper
    {        
        /// <summary>
        /// Enables or disables the port-B load and returns true unless an exception is thrown.
        /// enEload chooses between a real load setup and an all-zero setup, and dCurr is the
        /// CC-line constant current. The cable-aging application and all other applications build
        /// their lists by different rules, described on each branch below.
        /// </summary>
        public bool EloadConfiguration_PortB(bool enEload = false, double dCurr = 0, bool bLoadVconn = true, bool bIsFwHandled = false, double VConnPwr = 1.5, bool IsCClineFlip = false, bool bdefaultVconnpwr = true)
        {
            // Stays false until the whole try block completes, so any exception from the tester or
            // logger makes the method return false.
            bool ret = false;
            // Port 2 is selected before any tester command is built. Every path, the exception
            // path included, sets it back to PORT1 before returning.
            PD_Controller.CommPORT = CommunicationPORT.PORT2;
            try
            {
                // The cable-aging path uses the VCONN line from GetVCONNLine and honours
                // Enable_Ra_Port2 and bdefaultVconnpwr. The other path always uses
                // VCONNLoading.NONE and ignores both of those settings.
                if (FWAppObj.FWHost.ApplicationType == AppType.CableAgingApp)
                {
                    // The VCONN line is chosen from IsCClineFlip before any entry is built, so the
                    // VCONN and CC-line entries below share the same LoadType.
                    if (enEload)
                    {
                        //Define Vconn Port
                        VCONNLoading VLine = GetVCONNLine(IsCClineFlip);

                        //Send command to Controller 
                        PD_Controller.CommPORT = CommunicationPORT.PORT2;
                        // Entries are added VCONN first, then CC line. When the VCONN entry is
                        // skipped, the list holds only the CC-line entry.
                        List<EloadConfig> lstEloadCfg = new List<EloadConfig>();

                        // A VCONN entry is built only when Enable_Ra_Port2 is set and the caller
                        // asked for VCONN loading. Otherwise only the CC line is configured.
                        if (ModuleHelper.Enable_Ra_Port2 == true)
                        {
                            if (bLoadVconn == true)
                            {
                                if (dCurr > 0)
                                {
                                    // With bdefaultVconnpwr set, the tester table overrides the
                                    // caller's VConnPwr, but only when the table value is greater
                                    // than zero. For example, PortBVconn = 0 keeps the passed 1.5,
                                    // while PortBVconn = 2.0 replaces it with 2.0.
                                    if (bdefaultVconnpwr == true)
                                    {
                                        // When the CC line is flipped, the PortBVconnCC1 column is
                                        // read instead of PortBVconn. There is no fallback to the
                                        // other column if it is zero.
                                        if (IsCClineFlip == true)
                                        {
                                            if (ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortBVconnCC1 > 0)
                                            {
                                                VConnPwr = ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortBVconnCC1;
                                            }
                                        }
                                        else
                                        {
                                            if (ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortBVconn > 0)
                                            {
                                                VConnPwr = ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortBVconn;
                                            }
                                        }
                                    }


                                    // Logs the VConnPwr value that will actually be sent, after
                                    // any table override.
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SYSLOG, DateTime.Now.ToLongTimeString() + ": (Port-B): Vconn power passing( " + VConnPwr.ToString("#0.####") + " A).");
                                    // The VCONN channel runs in constant-power mode with VConnPwr
                                    // as its set value.
                                    EloadConfig cEload1 = new EloadConfig(C2EloadInd.VCONN, EloadMode.ConstantPower, VConnPwr, bIsFwHandled, VConnEnable: true,LoadType: VLine);
                                    lstEloadCfg.Add(cEload1);
                                }
                                else
                                {
                                    // With no CC-line current requested, the VCONN channel is
                                    // still listed, but in constant-current mode at 0.
                                    EloadConfig cEload1 = new EloadConfig(C2EloadInd.VCONN, EloadMode.ConstantCurrent, 0, bIsFwHandled, VConnEnable: true, LoadType: VLine);
                                    lstEloadCfg.Add(cEload1);
                                }
                            }                            
                        }
                        // The CC-line entry is always appended, carrying dCurr as a constant
                        // current.
                        EloadConfig cEload = new EloadConfig(C2EloadInd.CCLine, EloadMode.ConstantCurrent, dCurr, bIsFwHandled, VConnEnable: true, LoadType: VLine);
                        lstEloadCfg.Add(cEload);
                        // The list is sent only for a positive current. For dCurr <= 0 the load is
                        // switched off with ConfigEload(false, null), and the entries built above
                        // are not used.
                        if (dCurr > 0)
                        {                            
                            objtester.ConfigEload(enEload, lstEloadCfg);
                        }
                        else
                        {
                            objtester.ConfigEload(false, null);
                        }
                        // Port 1 is restored before the log line, so the logging runs with the
                        // default port selected.
                        PD_Controller.CommPORT = CommunicationPORT.PORT1;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SYSLOG, DateTime.Now.ToLongTimeString() + ": (Port-B): Current Inc( " + dCurr.ToString("#0.####") + " A).");
                    }
                    else
                    {
                        // Disable path for cable aging: both channels are set to constant current
                        // 0 with no VCONN line, and enEload (false here) is passed through as the
                        // enable flag.
                        PD_Controller.CommPORT = CommunicationPORT.PORT2;
                        List<EloadConfig> lstEloadCfg = new List<EloadConfig>();


                        EloadConfig On = new EloadConfig(C2EloadInd.VCONN, EloadMode.ConstantCurrent, 0, bIsFwHandled, VConnEnable: true, LoadType: VCONNLoading.NONE);
                        lstEloadCfg.Add(On);
                        EloadConfig On1 = new EloadConfig(C2EloadInd.CCLine, EloadMode.ConstantCurrent, 0, bIsFwHandled, VConnEnable: true, LoadType: VCONNLoading.NONE);
                        lstEloadCfg.Add(On1);

                        objtester.ConfigEload(enEload, lstEloadCfg);
                        PD_Controller.CommPORT = CommunicationPORT.PORT1;
                    }
                }
                else
                {
                    // Non-cable-aging path: there is no Enable_Ra_Port2 check, no bdefaultVconnpwr
                    // check, and the VCONN line is always NONE.
                    if (enEload)
                    {
                        //Send command to Controller 
                        PD_Controller.CommPORT = CommunicationPORT.PORT2;
                        List<EloadConfig> lstEloadCfg = new List<EloadConfig>();

                        if (bLoadVconn == true)
                        {
                            if (dCurr > 0)
                            {
                                // Unflipped, a positive PortBVconn replaces VConnPwr, and a zero
                                // or negative value keeps the caller's value. Flipped,
                                // PortBVconnCC1 is used if positive; otherwise PortBVconn is
                                // copied even when it is zero. For example, flipped with CC1 = 0
                                // and PortBVconn = 0 gives VConnPwr = 0.
                                if (ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortBVconn > 0 && IsCClineFlip == false)
                                    VConnPwr = ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortBVconn;
                                else if (IsCClineFlip == true)
                                {
                                    // Unlike the cable-aging branch, this fallback copies
                                    // PortBVconn without checking that it is positive.
                                    if (ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortBVconnCC1 > 0)
                                        VConnPwr = ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortBVconnCC1;
                                    else
                                        VConnPwr = ModuleHelper.TesterEloadInfo[FWAppObj.FWHost.Controller_Index].PortBVconn;
                                }
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SYSLOG, DateTime.Now.ToLongTimeString() + ": (Port-B): Vconn power passing( " + VConnPwr.ToString("#0.####") + " A).");
                                // Same constant-power VCONN entry as the cable-aging path, but
                                // with LoadType NONE.
                                EloadConfig cEload1 = new EloadConfig(C2EloadInd.VCONN, EloadMode.ConstantPower, VConnPwr, bIsFwHandled, VConnEnable: true, LoadType: VCONNLoading.NONE);
                                lstEloadCfg.Add(cEload1);
                            }
                            else
                            {
                                EloadConfig cEload1 = new EloadConfig(C2EloadInd.VCONN, EloadMode.ConstantCurrent, 0, bIsFwHandled, VConnEnable: true, LoadType: VCONNLoading.NONE);
                                lstEloadCfg.Add(cEload1);
                            }
                        }

                        // The CC-line entry is appended after any VCONN entry, so VCONN always
                        // comes first in the list.
                        EloadConfig cEload = new EloadConfig(C2EloadInd.CCLine, EloadMode.ConstantCurrent, dCurr, bIsFwHandled, VConnEnable: true, LoadType: VCONNLoading.NONE);
                        lstEloadCfg.Add(cEload);

                        // Here the list is sent even when dCurr is 0. The cable-aging path does
                        // not do this; it switches the load off instead.
                        objtester.ConfigEload(enEload, lstEloadCfg);
                        PD_Controller.CommPORT = CommunicationPORT.PORT1;
                        // The current is logged after the port has already been set back to PORT1.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SYSLOG, DateTime.Now.ToLongTimeString() + ": (Port-B): Current Inc( " + dCurr.ToString("#0.####") + " A).");
                    }
                    else
                    {
                        //Send command to Controller 
                        PD_Controller.CommPORT = CommunicationPORT.PORT2;
                        List<EloadConfig> lstEloadCfg = new List<EloadConfig>();

                        // Disable path for other applications: both channels get zero
                        // constant-current entries with LoadType NONE.
                        EloadConfig On = new EloadConfig(C2EloadInd.VCONN, EloadMode.ConstantCurrent, 0, bIsFwHandled, VConnEnable: true, LoadType: VCONNLoading.NONE);
                        lstEloadCfg.Add(On);

                        EloadConfig On1 = new EloadConfig(C2EloadInd.CCLine, EloadMode.ConstantCurrent, 0, bIsFwHandled, VConnEnable: true, LoadType: VCONNLoading.NONE);
                        lstEloadCfg.Add(On1);

                        // The enable flag passed here is the literal true, not enEload, so the
                        // tester receives an enabled configuration whose entries are all zero.
                        objtester.ConfigEload(true, lstEloadCfg);
                        PD_Controller.CommPORT = CommunicationPORT.PORT1;
                    }
                }
                // Reached only when every tester call above returned without throwing.
                ret = true;
            }
            catch (Exception ex)
            {
                ret = false;
                // The exception is logged to SYSLOG and not rethrown, so execution falls through
                // to the port restore below.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SYSLOG, "TBTPwrtesting-> EloadConfiguration()" + ex);
            }
            // Runs after both the try and the catch, so PORT1 is restored even after a failure.
            PD_Controller.CommPORT = CommunicationPORT.PORT1;
            return ret;
        }

        /// <summary>
        /// Finds the tester Request whose object position is PDOInd, whose operating current is
        /// within 0.02 of Crnt and, unless voltage is 0, whose output voltage is within 0.02 of
        /// voltage. It then checks the replies that follow it: a GoodCRC or DUT Vendor_Defined, a
        /// DUT Accept, and a tester GoodCRC. iOccurance matching requests are skipped before one is
        /// taken. Reqmsg and Acceptmsg receive the matched messages.
        /// </summary>
        public ReturnStatus GetRequestPacket_PortB(List<PDMessage> MsgList, int PDOInd, double Crnt, double voltage, out PDMessage Reqmsg, out PDMessage Acceptmsg, int iOccurance = 0)
        {
            // Res starts as not-passed and is updated only after the scan, or in the catch.
            ReturnStatus Res = new ReturnStatus(false);
            // Both outputs start as new empty messages, so callers get a non-null object even when
            // nothing matches.
            Reqmsg = new PDMessage();
            Acceptmsg = new PDMessage();
            try
            {
                // bReqFnd marks the matched request, and bReqGcFnd marks its acknowledgement.
                // bAccGcFnd is set once the DUT Accept is seen, and bPsRdyGcFnd once the tester
                // GoodCRC that follows that Accept is seen. The phases are tested in this order in
                // the else-if chain below.
                bool bAccGcFnd = false, bPsRdyGcFnd = false, bReqGcFnd = false, bReqFnd = false;
                // Counts matching requests already skipped. When it reaches iOccurance, the next
                // match is taken.
                int iActOcc = 0;
                for (int aIndex = 0; aIndex < MsgList.Count; aIndex++)
                {
                    PDMessage txMsg = MsgList[aIndex];
                    if (!bReqFnd)
                    {
                        // Only requests sent by the tester are candidates. A Request from the DUT
                        // side is ignored in this phase.
                        if (txMsg.msgType == MsgType.Request && txMsg.IsTesterMsg == true)
                        {
                            // A matching request at the very end of the list has no reply to
                            // check, so the scan stops and the result is Error.
                            if (aIndex + 1 >= MsgList.Count)
                            { break; }
                            PDMessage nextMsg = MsgList[aIndex + 1];
                            // When the tester sent the same Request again right away, only the
                            // last of a run is evaluated. For example, in [Request, Request,
                            // GoodCRC] the first Request is skipped and the second is checked.
                            if (nextMsg.msgType == MsgType.Request && nextMsg.IsTesterMsg == true)
                                continue;
                            PDOElement firstPDO = null;
                            PDOElement OpCrntPDO = null;
                            PDOElement VoltPDO = null;
                            // The object position, operating current and output voltage fields are
                            // read from the request payload. Any exception while reading them or
                            // their DecValue is caught below and reported as an unknown error.
                            UsbPDHelper.TryGetPayloadMsgElement(txMsg.PdoList, PDOEnum.ObjectPosition, out firstPDO);
                            UsbPDHelper.TryGetPayloadMsgElement(txMsg.PdoList, PDOEnum.OperatingCurrent, out OpCrntPDO);
                            UsbPDHelper.TryGetPayloadMsgElement(txMsg.PdoList, PDOEnum.OutputVoltage, out VoltPDO);

                            // The object position must equal PDOInd exactly, and then the current
                            // must match within tolerance.
                            if (firstPDO.DecValue == PDOInd)
                            {
                                // For example, with Crnt = 3.0, a request current of 2.99
                                // (difference 0.01) matches and 2.97 (difference 0.03) does not.
                                if (Math.Abs((OpCrntPDO.DecValue - Crnt)) < 0.02)
                                {
                                    // With iOccurance = 1, the first fully matching request only
                                    // increments iActOcc, and the second one is taken.
                                    if (iActOcc < iOccurance)
                                    {
                                        iActOcc++;
                                        continue;
                                    }
                                    // A voltage argument of 0 acts as "any voltage"; only position
                                    // and current must then match.
                                    if (voltage == 0)
                                    {
                                        Reqmsg = txMsg;
                                        bReqFnd = true;
                                    }
                                    else
                                    {
                                        if (Math.Abs((VoltPDO.DecValue - voltage)) < 0.02)
                                        {
                                            Reqmsg = txMsg;
                                            bReqFnd = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // On the iteration that matches the request, control also arrives here with
                    // the Request itself, and the tester-Request rule below continues the loop. On
                    // later iterations a GoodCRC from either side, or a Vendor_Defined from the
                    // DUT, counts as the acknowledgement.
                    if (bReqFnd == true && bReqGcFnd == false)
                    {
                        if (txMsg.msgType == MsgType.GoodCRC_Ack || (txMsg.msgType == MsgType.Vendor_Defined && txMsg.IsTesterMsg == false))
                            bReqGcFnd = true;
                        else
                        {
                            // Further tester Requests before the acknowledgement are tolerated as
                            // retries. Any other message type ends the scan with Error.
                            if (txMsg.msgType == MsgType.Request && txMsg.IsTesterMsg == true)
                                continue;
                            else
                                break;
                        }
                    }
                    else if (bReqFnd == true && bAccGcFnd == false)
                    {
                        // The message right after the acknowledgement must be an Accept from the
                        // DUT. Anything else stops the scan, and since bPsRdyGcFnd is still false
                        // the result is Error.
                        if (txMsg.msgType == MsgType.Accept && txMsg.IsTesterMsg == false)
                        {
                            Acceptmsg = txMsg;
                            bAccGcFnd = true;
                        }
                        else
                            break;
                    }
                    else if (bReqFnd == true && bPsRdyGcFnd == false)
                    {
                        // A tester GoodCRC completes the sequence. A repeated DUT Accept is
                        // skipped, and any other message stops the scan.
                        if (txMsg.msgType == MsgType.GoodCRC_Ack && txMsg.IsTesterMsg == true)
                            bPsRdyGcFnd = true;
                        else if (txMsg.msgType == MsgType.Accept && txMsg.IsTesterMsg == false)
                            continue;
                        else
                            break;
                    }
                    else if (bAccGcFnd && bReqGcFnd)
                    {
                        // Once complete, scanning goes on through Accept and GoodCRC messages and
                        // stops at PS_RDY or any other type. The flags no longer change here, so
                        // this part does not affect the result.
                        if (txMsg.msgType == MsgType.PS_RDY)
                        { break; }
                        else if (txMsg.msgType != MsgType.Accept &&
                        txMsg.msgType != MsgType.PS_RDY &&
                    txMsg.msgType != MsgType.GoodCRC_Ack)
                        { break; }
                    }
                }
                // Pass needs both bReqGcFnd and bPsRdyGcFnd, and bPsRdyGcFnd can only be set after
                // bAccGcFnd, so a pass implies the Accept was found. Trace with PDOInd = 2 and
                // Crnt = 3.0: [tester Request(pos 2, 3.0A), DUT GoodCRC, DUT Accept, tester
                // GoodCRC, DUT PS_RDY] sets the flags in that order, breaks at PS_RDY, and returns
                // Pass.
                if (bReqGcFnd == false || bPsRdyGcFnd == false)
                {
                    Res.PDCtestRes = TestResult.Error;
                    Res.Status = false;
                    Res.UpdateError("DUT message response missing. Verify protocol capture and confirm the failure");
                }
                else if (Acceptmsg == null)
                {
                    Res.PDCtestRes = TestResult.Fail;
                    Res.Status = false;
                    Res.UpdateError("Tester message response missing. Verify protocol capture and confirm the failure");
                }
                else
                {
                    // Status and PDCtestRes are set together, so callers can check either one.
                    Res.PDCtestRes = TestResult.Pass;
                    Res.Status = true;
                }

            }
            catch (Exception e)
            {
                // Only Status and the error text are set here. PDCtestRes keeps whatever the
                // ReturnStatus constructor gave it.
                Res.Status = false;
                Res.UpdateError("Unknwon error occured. Verify protocol capture and confirm the failure");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SYSLOG, "PD2_CTS_Factory_C1-> GetRequestSequenceMsgs()" + e);
            }
            return Res;
        }

        /// <summary>
        /// Same scan as GetRequestPacket_PortB, but a request matches on object position alone,
        /// with no current or voltage check. The Accept must be followed by a tester GoodCRC for a
        /// Pass.
        /// </summary>
        public ReturnStatus GetRequestPacket_PortBWithoutCurrentValidation(List<PDMessage> msgList, int pdoInd, out PDMessage reqMsg, out PDMessage acceptMsg, int iOccurance = 0)
        {
            ReturnStatus Res = new ReturnStatus(false);
            reqMsg = new PDMessage();
            acceptMsg = new PDMessage();
            try
            {
                bool bAccGcFnd = false, bReqGcFnd = false, bReqFnd = false, bPsRdyGcFnd = false;
                int iActOcc = 0;
                for (int aIndex = 0; aIndex < msgList.Count; aIndex++)
                {
                    PDMessage txMsg = msgList[aIndex];
                    if (!bReqFnd)
                    {
                        if (txMsg.msgType == MsgType.Request && txMsg.IsTesterMsg == true)
                        {
                            // A matching request with nothing after it ends the scan, and the
                            // result is Error.
                            if (aIndex + 1 >= msgList.Count)
                            { break; }
                            PDMessage nextMsg = msgList[aIndex + 1];
                            // As in the port-B method, only the last tester Request of a
                            // consecutive run is evaluated.
                            if (nextMsg.msgType == MsgType.Request && nextMsg.IsTesterMsg == true)
                                continue;
                            PDOElement firstPDO = null;
                            PDOElement OpCrntPDO = null;
                            PDOElement VoltPDO = null;
                            UsbPDHelper.TryGetPayloadMsgElement(txMsg.PdoList, PDOEnum.ObjectPosition, out firstPDO);
                            UsbPDHelper.TryGetPayloadMsgElement(txMsg.PdoList, PDOEnum.OperatingCurrent, out OpCrntPDO);
                            UsbPDHelper.TryGetPayloadMsgElement(txMsg.PdoList, PDOEnum.OutputVoltage, out VoltPDO);
                            // Only the object position has to equal pdoInd. The occurrence
                            // skipping below then applies exactly as in the current-checking
                            // variant.
                            if (firstPDO.DecValue == pdoInd)
                            {
                                if (iActOcc < iOccurance)
                                {
                                    iActOcc++;
                                    continue;
                                }
                                // Once the request is found, this same iteration passes into the
                                // acknowledgement phase, where the tester-Request rule continues
                                // the loop.
                                reqMsg = txMsg;
                                bReqFnd = true;
                            }
                        }
                    }
                    if (bReqFnd == true && bReqGcFnd == false)
                    {
                        // Acknowledgement rule: a GoodCRC from either side, or a DUT
                        // Vendor_Defined, is accepted.
                        if (txMsg.msgType == MsgType.GoodCRC_Ack || (txMsg.msgType == MsgType.Vendor_Defined && txMsg.IsTesterMsg == false))
                            bReqGcFnd = true;
                        else
                        {
                            if (txMsg.msgType == MsgType.Request && txMsg.IsTesterMsg == true)
                                continue;
                            else
                                break;
                        }
                    }
                    else if (bReqFnd == true && bAccGcFnd == false)
                    {
                        // The next message must be a DUT Accept; otherwise the scan stops without
                        // setting bPsRdyGcFnd.
                        if (txMsg.msgType == MsgType.Accept && txMsg.IsTesterMsg == false)
                        {
                            acceptMsg = txMsg;
                            bAccGcFnd = true;
                        }
                        else
                            break;
                    }
                    else if (bReqFnd == true && bPsRdyGcFnd == false)
                    {
                        // A tester GoodCRC completes the required sequence, and repeated DUT
                        // Accepts are skipped.
                        if (txMsg.msgType == MsgType.GoodCRC_Ack && txMsg.IsTesterMsg == true)
                            bPsRdyGcFnd = true;
                        else if (txMsg.msgType == MsgType.Accept && txMsg.IsTesterMsg == false)
                            continue;
                        else
                            break;
                    }
                    else if (bAccGcFnd && bReqGcFnd)
                    {
                        if (txMsg.msgType == MsgType.PS_RDY)
                        { break; }
                        else if (txMsg.msgType != MsgType.Accept &&
                        txMsg.msgType != MsgType.PS_RDY &&
                    txMsg.msgType != MsgType.GoodCRC_Ack)
                        { break; }
                    }
                }
                // The same result rules as the port-B method: a missing acknowledgement or missing
                // tester GoodCRC gives Error, and otherwise Pass.
                if (bReqGcFnd == false || bPsRdyGcFnd == false)
                {
                    Res.PDCtestRes = TestResult.Error;
                    Res.Status = false;
                    Res.UpdateError("DUT message response missing. Verify protocol capture and confirm the failure");
                }
                else if (acceptMsg == null)
                {
                    Res.PDCtestRes = TestResult.Fail;
                    Res.Status = false;
                    Res.UpdateError("Tester message response missing. Verify protocol capture and confirm the failure");
                }
                else
                {
                    Res.PDCtestRes = TestResult.Pass;
                    Res.Status = true;
                }

            }
            catch (Exception e)
            {
                // As in the other variant, PDCtestRes is left as constructed when an exception is
                // caught.
                Res.Status = false;
                Res.UpdateError("Unknwon error occured. Verify protocol capture and confirm the failure");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SYSLOG, "GetRequestPacket_PortBWithoutCurrentValidation()" + e);
            }
            return Res;
        }
        /// <summary>
        /// Scans from iStInd for the tester Request at object position pdoInd, skipping iOccurance
        /// matches. It requires this full reply chain: acknowledgement, DUT Accept, tester GoodCRC,
        /// DUT PS_RDY, then tester GoodCRC. Reqmsg, Acceptmsg and PSRdymsg receive the matched
        /// messages, and Res.iPrevmsgInd holds the list index of the chosen request.
        /// </summary>
        public ReturnStatus GetRequestPacket_PortAWithoutCurrentValidation(List<PDMessage> msgList, int pdoInd, out PDMessage Reqmsg, out PDMessage Acceptmsg, out PDMessage PSRdymsg, int iOccurance = 0, int iStInd = 0)
        {
            ReturnStatus Res = new ReturnStatus(false);
            Reqmsg = new PDMessage();
            Acceptmsg = new PDMessage();
            PSRdymsg = new PDMessage();
            try
            {
                // bAccFnd marks the DUT Accept and bAccGcFnd the tester GoodCRC after it.
                // bPsRdyFind marks the DUT PS_RDY and bPsRdyGcFnd the tester GoodCRC after that.
                // The else-if chain below requires them in exactly that order.
                bool bAccFnd = false, bAccGcFnd = false, bPsRdyGcFnd = false, bReqGcFnd = false, bReqFnd = false, bPsRdyFind = false;
                int iActOcc = 0;
                // A negative start index is treated as 0. A start index at or past the end skips
                // the loop, and the result is Error.
                if (iStInd < 0)
                    iStInd = 0;
                // Scanning begins at iStInd, so a caller can search past an earlier sequence, for
                // example by passing a previous iPrevmsgInd + 1.
                for (int aIndex = iStInd; aIndex < msgList.Count; aIndex++)
                {
                    PDMessage txMsg = msgList[aIndex];
                    // A SoftReset from either side clears every phase flag, so the search starts
                    // over at the next Request. iActOcc, iPrevmsgInd and any output already
                    // assigned are not cleared, so skipped occurrences keep counting across
                    // resets.
                    if (txMsg.msgType == MsgType.SoftReset)
                    {
                        bAccFnd = false;
                        bAccGcFnd = false;
                        bPsRdyGcFnd = false;
                        bReqGcFnd = false;
                        bReqFnd = false;
                        bPsRdyFind = false;
                        continue;
                    }
                    if (!bReqFnd)
                    {
                        if (txMsg.msgType == MsgType.Request && txMsg.IsTesterMsg == true)
                        {
                            // A matching request that is the last message leaves every flag false,
                            // and the result is Error.
                            if (aIndex + 1 >= msgList.Count)
                            { break; }
                            PDMessage nextMsg = msgList[aIndex + 1];
                            // Only the last tester Request of a consecutive run is evaluated.
                            if (nextMsg.msgType == MsgType.Request && nextMsg.IsTesterMsg == true)
                                continue;
                            PDOElement firstPDO = null;
                            PDOElement OpCrntPDO = null;
                            PDOElement VoltPDO = null;
                            UsbPDHelper.TryGetPayloadMsgElement(txMsg.PdoList, PDOEnum.ObjectPosition, out firstPDO);
                            UsbPDHelper.TryGetPayloadMsgElement(txMsg.PdoList, PDOEnum.OperatingCurrent, out OpCrntPDO);
                            UsbPDHelper.TryGetPayloadMsgElement(txMsg.PdoList, PDOEnum.OutputVoltage, out VoltPDO);                           

                            // Only the object position is compared; current and voltage are not
                            // checked in this variant.
                            if (firstPDO.DecValue == pdoInd)
                            {
                                if (iActOcc < iOccurance)
                                {
                                    iActOcc++;
                                    continue;
                                }
                                Reqmsg = txMsg;
                                bReqFnd = true;
                                // Records the request's index within msgList. If a later SoftReset
                                // restarts the search, a newer match overwrites it.
                                Res.iPrevmsgInd = aIndex;
                            }
                        }
                    }
                    if (bReqFnd == true && bReqGcFnd == false)
                    {
                        // Acknowledgement rule: a GoodCRC from either side, or a DUT
                        // Vendor_Defined. Tester Request retries are let through, and anything
                        // else stops the scan.
                        if (txMsg.msgType == MsgType.GoodCRC_Ack || (txMsg.msgType == MsgType.Vendor_Defined && txMsg.IsTesterMsg == false))
                            bReqGcFnd = true;
                        else
                        {
                            if (txMsg.msgType == MsgType.Request && txMsg.IsTesterMsg == true)
                                continue;
                            else
                                break;
                        }
                    }
                    else if (bReqFnd == true && bAccFnd == false)
                    {
                        // The first message after the acknowledgement must be a DUT Accept.
                        if (txMsg.msgType == MsgType.Accept && txMsg.IsTesterMsg == false)
                        {
                            Acceptmsg = txMsg;
                            bAccFnd = true;
                        }
                        else
                            break;
                    }
                    else if (bReqFnd == true && bAccGcFnd == false)
                    {
                        // The tester must acknowledge the Accept with a GoodCRC. Repeated DUT
                        // Accepts are skipped.
                        if (txMsg.msgType == MsgType.GoodCRC_Ack && txMsg.IsTesterMsg == true)
                            bAccGcFnd = true;
                        else if (txMsg.msgType == MsgType.Accept && txMsg.IsTesterMsg == false)
                            continue;
                        else
                            break;
                    }
                    else if (bReqFnd == true && bPsRdyFind == false)
                    {
                        // The message after the Accept's GoodCRC must be a PS_RDY from the DUT,
                        // which is stored in PSRdymsg.
                        if (txMsg.msgType == MsgType.PS_RDY && txMsg.IsTesterMsg == false)
                        {
                            PSRdymsg = txMsg;
                            bPsRdyFind = true;
                        }
                        else
                            break;
                    }
                    else if (bReqFnd == true && bPsRdyGcFnd == false)
                    {
                        // The tester GoodCRC for PS_RDY completes the sequence and ends the scan
                        // at once. Repeated DUT PS_RDY messages before it are skipped.
                        if (txMsg.msgType == MsgType.GoodCRC_Ack && txMsg.IsTesterMsg == true)
                        {
                            bPsRdyGcFnd = true;
                            break;
                        }
                        else if (txMsg.msgType == MsgType.PS_RDY && txMsg.IsTesterMsg == false)
                            continue;
                        else
                            break;
                    }
                    else if (bReqFnd && bReqGcFnd)
                    {
                        if (txMsg.msgType == MsgType.Request)
                        { break; }
                        else if (txMsg.msgType != MsgType.Accept &&
                        txMsg.msgType != MsgType.PS_RDY &&
                    txMsg.msgType != MsgType.GoodCRC_Ack)
                        { break; }
                    }
                }
                // Pass needs all three acknowledgement flags. Because the chain is ordered,
                // bPsRdyGcFnd being true implies every earlier flag was set. On failure, the list
                // size, start index and flag states are logged to show where the chain broke.
                if (bReqGcFnd == false || bAccGcFnd == false || bPsRdyGcFnd == false)
                {
                    Res.PDCtestRes = TestResult.Error;
                    Res.Status = false;
                    Res.UpdateError("DUT message response missing. Verify protocol capture and confirm the failure");
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SYSLOG, "Messages count:" + (msgList.Count).ToString());
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SYSLOG, "Start Msg Index:" + iStInd.ToString());
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SYSLOG, String.Format("bReqGcFnd {0} bAccGcFnd {1}  bPsRdyGcFnd {2}", bReqGcFnd, bAccGcFnd, bPsRdyGcFnd));
                }
                else if (Acceptmsg == null || PSRdymsg == null)
                {
                    Res.PDCtestRes = TestResult.Fail;
                    Res.Status = false;
                    Res.UpdateError("Tester message response missing. Verify protocol capture and confirm the failure");
                }
                else
                {
                    // Reached only after a complete request, Accept, PS_RDY chain with all three
                    // GoodCRCs.
                    Res.PDCtestRes = TestResult.Pass;
                    Res.Status = true;
                }
            }
            catch (Exception e)
            {
                // PDCtestRes is left as constructed; only Status and the error text change.
                Res.Status = false;
                Res.UpdateError("Unknwon error occured. Verify protocol capture and confirm the failure");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SYSLOG, "GetRequestPacket_PortAWithoutCurrentValidation" + e);
            }
            return Res;
        }

        /// <summary>
        /// EPR form of GetRequestPacket_PortAWithoutCurrentValidation. It matches tester
        /// EPR_Request messages instead of Request, but uses the same start index, SoftReset
        /// restart, occurrence skipping and full Accept / PS_RDY chain with GoodCRCs.
        /// </summary>
        public ReturnStatus EPRGetRequestPacket_PortAWithoutCurrentValidation(List<PDMessage> msgList, int pdoInd, out PDMessage Reqmsg, out PDMessage Acceptmsg, out PDMessage PSRdymsg, int iOccurance = 0, int iStInd = 0)
        {
            ReturnStatus Res = new ReturnStatus(false);
            Reqmsg = new PDMessage();
            Acceptmsg = new PDMessage();
            PSRdymsg = new PDMessage();
            try
            {
                bool bAccFnd = false, bAccGcFnd = false, bPsRdyGcFnd = false, bReqGcFnd = false, bReqFnd = false, bPsRdyFind = false;
                int iActOcc = 0; 

                // A negative start index is treated as 0, as in the non-EPR variant.
                if (iStInd < 0)
                    iStInd = 0; 

                for (int aIndex = iStInd; aIndex < msgList.Count; aIndex++)
                {
                    PDMessage txMsg = msgList[aIndex];
                    // A SoftReset clears every phase flag but not iActOcc, so occurrences keep
                    // counting from before the reset.
                    if (txMsg.msgType == MsgType.SoftReset)
                    {
                        bAccFnd = false;
                        bAccGcFnd = false;
                        bPsRdyGcFnd = false;
                        bReqGcFnd = false;
                        bReqFnd = false;
                        bPsRdyFind = false;
                        continue;
                    }
                    if (!bReqFnd)
                    {
                        // Only tester-sent EPR_Request messages are candidates here. Plain Request
                        // messages fall through and, once a match exists, break the chain.
                        if (txMsg.msgType == MsgType.EPR_Request && txMsg.IsTesterMsg == true)
                        {
                            // An EPR_Request in the last position cannot be followed by a reply,
                            // so the scan stops.
                            if (!(aIndex + 1 < msgList.Count))
                            { break; }
                            PDMessage nextMsg = msgList[aIndex + 1];
                            // Only the last of consecutive tester EPR_Requests is evaluated.
                            if (nextMsg.msgType == MsgType.EPR_Request && nextMsg.IsTesterMsg == true)
                                continue;
                            PDOElement firstPDO = null;
                            PDOElement OpCrntPDO = null;
                            PDOElement VoltPDO = null;
                            UsbPDHelper.TryGetPayloadMsgElement(txMsg.PdoList, PDOEnum.ObjectPosition, out firstPDO);
                            UsbPDHelper.TryGetPayloadMsgElement(txMsg.PdoList, PDOEnum.OperatingCurrent, out OpCrntPDO);
                            UsbPDHelper.TryGetPayloadMsgElement(txMsg.PdoList, PDOEnum.OutputVoltage, out VoltPDO);                            
                            // The match is on object position alone, after which the first
                            // iOccurance matches are skipped.
                            if (firstPDO.DecValue == pdoInd)
                            {
                                if (iActOcc < iOccurance)
                                {
                                    iActOcc++;
                                    continue;
                                }
                                Reqmsg = txMsg;
                                bReqFnd = true;
                                // Logs the matched request's ActualGlobalIndex. The explicit
                                // continue then moves straight to the next message, so the request
                                // itself is never tested in the acknowledgement phase.
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SYSLOG, String.Format("bReqGcFnd {0} and EPR_Request msg index{1}", bReqGcFnd, Reqmsg.ActualGlobalIndex));
                                Res.iPrevmsgInd = aIndex;
                                continue;
                            }
                        }
                    }
                    if (bReqFnd == true && bReqGcFnd == false)
                    {
                        // Acknowledgement rule: a GoodCRC from either side, or a DUT
                        // Vendor_Defined. Repeated tester EPR_Requests are tolerated.
                        if (txMsg.msgType == MsgType.GoodCRC_Ack || (txMsg.msgType == MsgType.Vendor_Defined && txMsg.IsTesterMsg == false))
                            bReqGcFnd = true;
                        else
                        {
                            if (txMsg.msgType == MsgType.EPR_Request && txMsg.IsTesterMsg == true)
                                continue;
                            else
                                break;
                        }
                    }
                    else if (bReqFnd == true && bAccFnd == false)
                    {
                        // The message after the acknowledgement must be a DUT Accept.
                        if (txMsg.msgType == MsgType.Accept && txMsg.IsTesterMsg == false)
                        {
                            Acceptmsg = txMsg;
                            bAccFnd = true;
                        }
                        else
                            break;
                    }
                    else if (bReqFnd == true && bAccGcFnd == false)
                    {
                        // The tester must then send GoodCRC for the Accept. Repeated DUT Accepts
                        // are skipped.
                        if (txMsg.msgType == MsgType.GoodCRC_Ack && txMsg.IsTesterMsg == true)
                            bAccGcFnd = true;
                        else if (txMsg.msgType == MsgType.Accept && txMsg.IsTesterMsg == false)
                            continue;
                        else
                            break;
                    }
                    else if (bReqFnd == true && bPsRdyFind == false)
                    {
                        // A DUT PS_RDY must follow, and it is stored in PSRdymsg.
                        if (txMsg.msgType == MsgType.PS_RDY && txMsg.IsTesterMsg == false)
                        {
                            PSRdymsg = txMsg;
                            bPsRdyFind = true;
                        }
                        else
                            break;
                    }
                    else if (bReqFnd == true && bPsRdyGcFnd == false)
                    {
                        // The tester GoodCRC for PS_RDY completes the sequence and stops the scan.
                        if (txMsg.msgType == MsgType.GoodCRC_Ack && txMsg.IsTesterMsg == true)
                        {
                            bPsRdyGcFnd = true;
                            break;
                        }
                        else if (txMsg.msgType == MsgType.PS_RDY && txMsg.IsTesterMsg == false)
                            continue;
                        else
                            break;
                    }
                    else if (bReqFnd && bReqGcFnd)
                    {
                        if (txMsg.msgType == MsgType.EPR_Request)
                        { break; }
                        else if (txMsg.msgType != MsgType.Accept &&
                        txMsg.msgType != MsgType.PS_RDY &&
                    txMsg.msgType != MsgType.GoodCRC_Ack)
                        { break; }
                    }
                }
                // The same pass rule as the SPR variant, with the same diagnostic logging of list
                // size, start index and flag states on Error.
                if (bReqGcFnd == false || bAccGcFnd == false || bPsRdyGcFnd == false)
                {
                    Res.PDCtestRes = TestResult.Error;
                    Res.Status = false;
                    Res.UpdateError("DUT message response missing. Verify protocol capture and confirm the failure");
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SYSLOG, "Messages count:" + (msgList.Count).ToString());
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SYSLOG, "Start Msg Index:" + iStInd.ToString());
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SYSLOG, String.Format("bReqGcFnd {0} bAccGcFnd {1}  bPsRdyGcFnd {2}", bReqGcFnd, bAccGcFnd, bPsRdyGcFnd));
                }
                else if (Acceptmsg == null || PSRdymsg == null)
                {
                    Res.PDCtestRes = TestResult.Fail;
                    Res.Status = false;
                    Res.UpdateError("Tester message response missing. Verify protocol capture and confirm the failure");
                }
                else
                {
                    Res.PDCtestRes = TestResult.Pass;
                    Res.Status = true;
                }
            }
            catch (Exception e)
            {
                // PDCtestRes keeps its constructed value; the exception is logged to SYSLOG.
                Res.Status = false;
                Res.UpdateError("Unknwon error occured. Verify protocol capture and confirm the failure");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.SYSLOG, "GetRequestPacket_PortAWithoutCurrentValidation" + e);
            }
            return Res;
        }
        
    }
}
