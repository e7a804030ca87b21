/*
 * Reads each port's source capabilities out of the captured CC-line traffic into the shared
 * ModuleHelper.SourcePDOs_PortA and SourcePDOs_PortB lists, filtered by current. It then expands
 * those lists into paired measurement rows in ModuleHelper.objportAdatalst and objportBdatalst.
 * UpdatePDOstoGrid only reads the PDO lists, so UpdatePDOs must have filled them first for any
 * rows to appear. Validate_PDC_Tester walks a captured message list for a Source_Capabilities,
 * Request, Accept, PS_RDY contract, checks each message's GoodCRC and timing, and records the
 * outcome on the PDTestResult. Small helpers pick the VCONN loading from the CC orientation,
 * decide from the cable types whether a CC-line flip may run, and send a Detach to port B by
 * briefly switching the shared PD_Controller.CommPORT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using System.Reflection;
using TestCaseHelper;
using USB_PDModule.TBT;

namespace USB_PDModule
{
    public partial class MultiPortHelper
    {
        /// <summary>
        /// Sends a Detach controller configuration to port B only. It does this by pointing the
        /// shared PD_Controller.CommPORT at port B around the call. If SetControllerConfiguration
        /// throws, the reset to PORT_A is skipped and the exception is swallowed without logging,
        /// so CommPORT stays on PORT_B.
        /// </summary>
        public void SimulateDetach_PortB()
        {
            try
            {
                // CommPORT is shared state that the controller call reads, so it must be switched
                // before the Detach is sent for the command to reach port B.
                PD_Controller.CommPORT = CommunicationPORT.PORT_B;
                objtester.SetControllerConfiguration(ControllerConfigEnum.Detach);
                // Returns the shared port selection to PORT_A, so later calls that depend on
                // CommPORT address port A again.
                PD_Controller.CommPORT = CommunicationPORT.PORT_A;
            }
            catch (Exception ex)
            {

            }
        }




        //Dual side power Start
        public void UpdatePDOs(int iport,bool isLoadAllPDO = false)
        {
            // An iport of 1 selects port A and any other value selects port B. The two branches
            // differ only in the capture source (GetCCLineMsg or GetCCLineMsg_PortB), the log tag
            // and the target list.
            try
            {

                if (iport == 1)
                {
                    // The list is cleared before the lookup. If no message is found, or the
                    // powered type is neither marker type, the list is left empty instead of
                    // keeping stale PDOs.
                    ModuleHelper.SourcePDOs_PortA.Clear();
                    ValidateMsgSeq validateSeq;

                    // The later assignments override this one, so the last matching rule wins.
                    // EnableCapMismatchPortA changes the third argument from 0 to 1.
                    // NoninstrsicEMarker replaces both with a Get_Source_Cap lookup.
                    validateSeq = new ValidateMsgSeq(MsgType.Source_Capabilities, false, 0, SOP_TYPE.SOP);
                    if (ModuleHelper.EnableCapMismatchPortA) validateSeq = new ValidateMsgSeq(MsgType.Source_Capabilities, false, 1, SOP_TYPE.SOP);
                    if (ModuleHelper.TbtpwredType == TBTPoweredtype.NoninstrsicEMarker) validateSeq = new ValidateMsgSeq(MsgType.Get_Source_Cap);
                    PDMessage msg = objComm.objHelper.Get_PDMessage(objComm.m_StrmSrv.GetCCLineMsg, validateSeq, SOP_TYPE.SOP);
                    // If the chosen lookup finds nothing, one retry is made with the default
                    // Source_Capabilities settings, after "Srcnull" is logged. A second null
                    // leaves the list empty.
                    if (msg == null)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Srcnull");
                        validateSeq = new ValidateMsgSeq(MsgType.Source_Capabilities, false, 0, SOP_TYPE.SOP);
                        msg = objComm.objHelper.Get_PDMessage(objComm.m_StrmSrv.GetCCLineMsg, validateSeq, SOP_TYPE.SOP);
                    }


                    if (msg != null)
                    {
                        // Only the two marker types load PDOs. Any other TbtpwredType leaves the
                        // list empty even when a message was found.
                        if (ModuleHelper.TbtpwredType == TBTPoweredtype.InstrinsicsMarker)
                        {
                            ModuleHelper.SourcePDOs_PortA.Clear();
                            List<PsTestSelection> lstPDos = ModuleHelper.GetOnlyPDOs(msg, true);
                            List<PsTestSelection> lstpdo2 = new List<PsTestSelection>();
                            // Keeps every PDO when isLoadAllPDO is set. Otherwise it keeps only
                            // those whose Current is at least 3. For example, currents of 1.5, 3
                            // and 5 keep 3 and 5, because the bound is inclusive.
                            for (int i = 0; i < lstPDos.Count; i++)
                            {
                                if (isLoadAllPDO)
                                {
                                    lstpdo2.Add(lstPDos[i]);
                                }
                                else if (lstPDos[i].Current >= 3)
                                    lstpdo2.Add(lstPDos[i]);
                            }
                            // The filtered PDOs are appended only after the whole loop ends. If
                            // GetOnlyPDOs throws, the list stays empty from the earlier Clear.
                            ModuleHelper.SourcePDOs_PortA.AddRange(lstpdo2);
                        }
                        else if (ModuleHelper.TbtpwredType == TBTPoweredtype.NoninstrsicEMarker)
                        {
                            // Applies the same current filter as the branch above. Here the list
                            // is already empty from the first Clear, so no second Clear is needed
                            // before the append.
                            List<PsTestSelection> lstPDos = ModuleHelper.GetOnlyPDOs(msg, true);
                            List<PsTestSelection> lstpdo2 = new List<PsTestSelection>();
                            for (int i = 0; i < lstPDos.Count; i++)
                            {
                                if (isLoadAllPDO)
                                {
                                    lstpdo2.Add(lstPDos[i]);
                                }
                                else if (lstPDos[i].Current >= 3)
                                    lstpdo2.Add(lstPDos[i]);
                            }
                            ModuleHelper.SourcePDOs_PortA.AddRange(lstpdo2);
                        }
                    }
                }
                else
                {
                    // Port B mirror of the port A branch. It clears SourcePDOs_PortB and reads the
                    // port B capture stream.
                    ModuleHelper.SourcePDOs_PortB.Clear();
                    ValidateMsgSeq validateSeq;

                    validateSeq = new ValidateMsgSeq(MsgType.Source_Capabilities, false, 0, SOP_TYPE.SOP);
                    // The port B lookup is chosen the same way, except that it uses the port B
                    // mismatch flag. A NoninstrsicEMarker type still overrides it with
                    // Get_Source_Cap.
                    if (ModuleHelper.EnableCapMismatchPortB) validateSeq = new ValidateMsgSeq(MsgType.Source_Capabilities, false, 1, SOP_TYPE.SOP);
                    if (ModuleHelper.TbtpwredType == TBTPoweredtype.NoninstrsicEMarker) validateSeq = new ValidateMsgSeq(MsgType.Get_Source_Cap);
                    PDMessage msg = objComm.objHelper.Get_PDMessage(objComm.m_StrmSrv.GetCCLineMsg_PortB, validateSeq, SOP_TYPE.SOP);
                    // Same single fallback retry as port A, logged with the port B tag.
                    if (msg == null)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Srcnull_port_B");
                        validateSeq = new ValidateMsgSeq(MsgType.Source_Capabilities, false, 0, SOP_TYPE.SOP);
                        msg = objComm.objHelper.Get_PDMessage(objComm.m_StrmSrv.GetCCLineMsg_PortB, validateSeq, SOP_TYPE.SOP);
                    }


                    if (msg != null)
                    {
                        // As for port A, only the two marker powered types fill SourcePDOs_PortB.
                        if (ModuleHelper.TbtpwredType == TBTPoweredtype.InstrinsicsMarker)
                        {
                            ModuleHelper.SourcePDOs_PortB.Clear();
                            List<PsTestSelection> lstPDos = ModuleHelper.GetOnlyPDOs(msg, true);
                            List<PsTestSelection> lstpdo2 = new List<PsTestSelection>();
                            // Keeps every PDO when isLoadAllPDO is set. Otherwise it keeps only
                            // PDOs whose Current is 3 or more.
                            for (int i = 0; i < lstPDos.Count; i++)
                            {
                                if (isLoadAllPDO)
                                {
                                    lstpdo2.Add(lstPDos[i]);
                                }
                                else if (lstPDos[i].Current >= 3)
                                    lstpdo2.Add(lstPDos[i]);
                            }
                            ModuleHelper.SourcePDOs_PortB.AddRange(lstpdo2);
                        }
                        else if (ModuleHelper.TbtpwredType == TBTPoweredtype.NoninstrsicEMarker)
                        {
                            List<PsTestSelection> lstPDos = ModuleHelper.GetOnlyPDOs(msg, true);
                            List<PsTestSelection> lstpdo2 = new List<PsTestSelection>();
                            // Same inclusive filter at 3 for the non-intrinsic marker type on port
                            // B.
                            for (int i = 0; i < lstPDos.Count; i++)
                            {
                                if (isLoadAllPDO)
                                {
                                    lstpdo2.Add(lstPDos[i]);
                                }
                                else if (lstPDos[i].Current >= 3)
                                    lstpdo2.Add(lstPDos[i]);
                            }
                            ModuleHelper.SourcePDOs_PortB.AddRange(lstpdo2);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception is logged with its details, and the method returns normally. The
                // port's list may then be empty because it was cleared at the start.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "MultiportHelper-> UpdatedPDOs()" + ex);
            }
        }

        /// <summary>
        /// Scans Msglist for a Source_Capabilities that starts a full contract:
        /// Source_Capabilities, Request, Accept and PS_RDY, each acknowledged by a GoodCRC.
        /// Source_Capabilities, Accept and PS_RDY must have IsTesterMsg equal to modeProvider,
        /// while the Request must differ. A candidate directly followed by a message of its own
        /// type is skipped. The return value is the position of the last Source_Capabilities
        /// examined, or 0 if none was found.
        /// </summary>
        public int Validate_PDC_Tester(PDTestResult testObj, List<PDMessage> Msglist, ControllerConfigEnum testerMode)
        {

            // Returned even when an exception is caught, so callers get the last
            // Source_Capabilities position reached, or 0.
            int index = 0;
            try
            {
                // tRcvTime stays at -1.0 in this method. It is passed unchanged to both
                // response-time checks, together with the 15.0 limit.
                double tRcvTime = -1.0;
                bool modeProvider = false;
                bool isValMsg = true;
                int endidx = 0;
                bool retResult = false;
                // With a sink-emulating tester, modeProvider is true, so the Source_Capabilities,
                // Accept and PS_RDY must be tester messages and the Request must come from the
                // device under test.
                if (testerMode == ControllerConfigEnum.SinkEmulator) { modeProvider = true; isValMsg = false; }

                // Set when a stage's GoodCRC check succeeds but that GoodCRC is the last entry in
                // the capture. It is turned into a Fail_Prot after the loop.
                bool iscorrectattach = false;


                for (int i = 0; i < Msglist.Count; i++)
                {
                    {
                        PDMessage tCheckMsg = Msglist[i];
                        if (tCheckMsg.msgType == MsgType.Source_Capabilities)
                        {
                            // Marks the status good at each Source_Capabilities seen and records
                            // its global capture index. Later checks can then overwrite the
                            // result.
                            testObj.RetStatus.Status = true;
                            testObj.RetStatus.ReqRerun = false;

                            index = i;
                            testObj.ProtCaptureIndex = tCheckMsg.ActualGlobalIndex;

                            // check for GoodCRC
                            if (!(i + 1 < Msglist.Count))
                            {
                                // A Source_Capabilities at the very end of the list cannot have
                                // its GoodCRC. The method fails at once and returns this position.
                                testObj.UpdateTestResult(TestResult.Fail_Prot);
                                testObj.UpdateTestDesc("PD_Contract Fail: Could not find expected messages, verify setup and re-run.");
                                testObj.RetStatus.Status = false;
                                testObj.RetStatus.ReqRerun = false;
                                return index;
                            }
                            // Skips a candidate sent by the wrong side, or one directly followed
                            // by another Source_Capabilities, so only the last of a run of repeats
                            // is checked.
                            if (tCheckMsg.IsTesterMsg != modeProvider || (Msglist[i + 1].msgType == tCheckMsg.msgType))
                                continue;

                            {

                                retResult = false;
                                testObj.Reset();
                                // VerifyGoodCRCresponse returns the GoodCRC message, sets
                                // retResult on success and moves endidx to where the search ended.
                                // Every later stage reads its message from the index that
                                // skipTiming_msgsinPDC gives for endidx + 1.
                                PDMessage Goodcrcmsg1 = objHelper.VerifyGoodCRCresponse(Msglist, MsgType.Source_Capabilities, i, modeProvider, out endidx, out retResult, true);
                                if (retResult)
                                {
                                    if (endidx + 1 < Msglist.Count)
                                    {
                                        tCheckMsg = Msglist[objHelper.skipTiming_msgsinPDC(Msglist,endidx + 1)];
                                        if (tCheckMsg.msgType == MsgType.Request)
                                        {
                                            index = i;
                                            // The bounds check uses endidx + 2, not the index
                                            // returned by skipTiming_msgsinPDC, and the same holds
                                            // at each later stage.
                                            if (!(endidx + 2 < Msglist.Count))
                                            {
                                                testObj.UpdateTestResult(TestResult.Fail_Prot);
                                                testObj.UpdateTestDesc("PD_Contract Fail: Could not find expected messages, verify setup and re-run.");
                                                testObj.RetStatus.Status = false;
                                                testObj.RetStatus.ReqRerun = false;
                                                return index;
                                            }

                                            // The Request must come from the opposite side, so the
                                            // sender test here is the reverse of the other stages.
                                            if (tCheckMsg.IsTesterMsg == modeProvider || (Msglist[endidx + 2].msgType == tCheckMsg.msgType))
                                                continue;
                                            //for Good CRC validation on the request message.
                                            {

                                                retResult = false;
                                                testObj.Reset();
                                                // The search starts again from i, the
                                                // Source_Capabilities position, with the sender flag
                                                // inverted so that it matches the Request's side.
                                                PDMessage Goodcrcmsg2 = objHelper.VerifyGoodCRCresponse(Msglist, MsgType.Request, i, !modeProvider, out endidx, out retResult, true);

                                                // Times the Request against the GoodCRC of
                                                // Source_Capabilities, with a 15.0 limit. This runs
                                                // before retResult is tested, so timing is checked
                                                // even when the Request's GoodCRC was not found.
                                                objHelper.ValidateResponseTime_Msgpck(testObj, Goodcrcmsg1, tCheckMsg, 15.0, tRcvTime);
                                               

                                                // go for accept messages

                                                if (retResult)
                                                {
                                                    if (endidx + 1 < Msglist.Count)
                                                    {
                                                        tCheckMsg = Msglist[objHelper.skipTiming_msgsinPDC(Msglist,endidx + 1)];
                                                        if (tCheckMsg.msgType == MsgType.Accept)
                                                        {
                                                            index = i;
                                                            if (!(endidx + 2 < Msglist.Count))
                                                            {
                                                                testObj.UpdateTestResult(TestResult.Fail_Prot);
                                                                testObj.UpdateTestDesc("PD_Contract Fail: Could not find expected messages, verify setup and re-run.");
                                                                testObj.RetStatus.Status = false;
                                                                testObj.RetStatus.ReqRerun = false;
                                                                return index;
                                                            }

                                                            if (tCheckMsg.IsTesterMsg != modeProvider || (Msglist[endidx + 2].msgType == tCheckMsg.msgType)) continue;
                                                            //for Good CRC validation on the Accept message.
                                                            {

                                                                retResult = false;
                                                                // The Accept's GoodCRC is again searched from i.
                                                                // Only its success flag and endidx are used after
                                                                // this point.
                                                                PDMessage Goodcrcmsg3 = objHelper.VerifyGoodCRCresponse(Msglist, MsgType.Accept, i, modeProvider, out endidx, out retResult, true);

                                                                // Times the Accept against the GoodCRC of the
                                                                // Request.
                                                                objHelper.ValidateResponseTime_Msgpck(testObj, Goodcrcmsg2, tCheckMsg, 15.0, tRcvTime);

                                                                testObj.Reset();

                                                                if (retResult)
                                                                {
                                                                    if (endidx + 1 < Msglist.Count)
                                                                    {

                                                                        tCheckMsg = Msglist[objHelper.skipTiming_msgsinPDC(Msglist,endidx + 1)];
                                                                        if (tCheckMsg.msgType == MsgType.PS_RDY)
                                                                        {
                                                                              {
                                                                                index = i;
                                                                                if (!(endidx + 2 < Msglist.Count))
                                                                                {
                                                                                    testObj.UpdateTestResult(TestResult.Fail_Prot);
                                                                                    testObj.UpdateTestDesc("PD_Contract Fail: Could not find expected messages, verify protocol capture and re-run, if required.");
                                                                                    testObj.RetStatus.Status = false;
                                                                                    testObj.RetStatus.ReqRerun = false;
                                                                                    return index;
                                                                                }

                                                                                // PS_RDY must come from the same side as
                                                                                // Source_Capabilities and Accept. A PS_RDY directly
                                                                                // followed by another PS_RDY is skipped.
                                                                                if (tCheckMsg.IsTesterMsg != modeProvider || (Msglist[endidx + 2].msgType == tCheckMsg.msgType)) continue;

                                                                                retResult = false;
                                                                               
                                                                                // The PS_RDY acknowledgement is looked up with the
                                                                                // PS_RDY message type and the start index i.
                                                                                PDMessage Goodcrcmsg4 = objHelper.VerifyGoodCRCresponse(Msglist, MsgType.PS_RDY, i, modeProvider, out endidx, out retResult, true);

                                                                                // Pass is recorded only when the PS_RDY GoodCRC is
                                                                                // found. Otherwise the result stays as earlier
                                                                                // stages left it.
                                                                                if (Goodcrcmsg4 != null) { testObj.UpdateTestResult(TestResult.Pass); }
                                                                                
                                                                                i = endidx;
                                                                            }
                                                                            // Ends the scan after the first contract that
                                                                            // reaches PS_RDY, so index keeps this
                                                                            // Source_Capabilities and later captures are not
                                                                            // examined.
                                                                            break;
                                                                        }
                                                                        else
                                                                        {
                                                                            // A wrong message type at any stage is reported
                                                                            // through ValidateUnexpectedMessages, measured from
                                                                            // i. Whether or not it is a GoodCRC, the scan then
                                                                            // moves to the next entry.
                                                                            objHelper.ValidateUnexpectedMessages(testObj, Msglist, i);
                                                                            if (tCheckMsg.msgType == MsgType.GoodCRC) continue;
                                                                        }

                                                                    }
                                                                    else
                                                                        iscorrectattach = true;
                                                                }
                                                                else
                                                                {
                                                                    objHelper.ValidateUnexpectedMessages(testObj, Msglist, i);
                                                                    if (tCheckMsg.msgType == MsgType.GoodCRC) continue;
                                                                }

                                                                // end for goodcrc of Accept message
                                                            }


                                                        }
                                                        else
                                                        {
                                                            objHelper.ValidateUnexpectedMessages(testObj, Msglist, i);
                                                            if (tCheckMsg.msgType == MsgType.GoodCRC) continue;
                                                        }
                                                    }
                                                    else
                                                        iscorrectattach = true;

                                                }
                                                else
                                                {
                                                    objHelper.ValidateUnexpectedMessages(testObj, Msglist, i);
                                                    if (tCheckMsg.msgType == MsgType.GoodCRC) continue;
                                                }

                                            }

                                        }
                                        else
                                        {
                                            objHelper.ValidateUnexpectedMessages(testObj, Msglist, i);
                                            if (tCheckMsg.msgType == MsgType.GoodCRC) continue;
                                        }
                                    }
                                    else
                                        iscorrectattach = true;

                                }
                                else
                                {
                                    objHelper.ValidateUnexpectedMessages(testObj, Msglist, i);
                                    if (tCheckMsg.msgType == MsgType.GoodCRC) continue;
                                }
                            }
                        }
                       
                    }
                   
                }
                // Applied after the scan ends. A GoodCRC at the end of the capture at any stage of
                // any candidate therefore records a Fail_Prot with the setup message.
                if (iscorrectattach)
                {
                    testObj.UpdateTestResult(TestResult.Fail_Prot);
                    testObj.UpdateTestDesc("PD contract negotiation failed: Could not find expected messages, verify setup and re-run.");
                   

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed. The index reached so far is still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USBPD :Validate_PDC_TesterSNK()-> ", ex);
            }
            return index;
        }


        /// <summary>
        /// A flipped CC line maps to CCFLIPCCIN and an unflipped one to CCINCCFLIP. The CCINCCIN
        /// starting value is never returned, because both branches overwrite it.
        /// </summary>
        public VCONNLoading GetVCONNLine(bool isCCLineFlip)
        {
            VCONNLoading retVal = VCONNLoading.CCINCCIN;
            try
            {
                if (isCCLineFlip)
                    retVal = VCONNLoading.CCFLIPCCIN;
                else
                    retVal = VCONNLoading.CCINCCFLIP;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FileOnly, MethodBase.GetCurrentMethod().Name + ex);
            }
            return retVal;
        }
        /// <summary>
        /// Returns true only when both test cables are present, port 1's cable is not Passive, and
        /// port 2's cable is not Active. For example, Active on port 1 with Passive on port 2 gives
        /// true. Passive on port 1, or Active on port 2, gives false.
        /// </summary>
        public bool ExecuteCClineFlip()
        {
            bool retval = true;
            try
            {
                if (!(ModuleHelper.TestCable_P1 != TestCable.NoCable && ModuleHelper.TestCable_P2 != TestCable.NoCable
                    && ModuleHelper.TestCable_P1 != TestCable.Passive) || ModuleHelper.TestCable_P2 == TestCable.Active)
                {
                    retval = false;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            return retval;
        }

        //dual side power End

        //TBT Communication Start

        public void UpdatedPDOtoGrid(bool simpleversion = false, bool IsCClineflip = false)
        {
            // simpleversion takes precedence over IsCClineflip, and the default builder runs when
            // both are false. Exceptions from the chosen builder are swallowed without logging.
            try
            {
                if (simpleversion)
                    UpdatePDOstoGrid_Noload_Full_Loadversion();
                else if (IsCClineflip)
                    UpdatePDOsToGridCClineFlip();
                else
                    UpdatePDOstoGrid();

            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Rebuilds both measurement lists from the PDO lists. Each row takes a PDO's PsIndex and
        /// Voltage, a current value, the retry count (always 0 here) and a resistance of either 0.0
        /// or 0.3. Nothing is added when port A has no PDOs, even if port B has some.
        /// </summary>
        public void UpdatePDOstoGrid()
        {
            try
            {
                ModuleHelper.objportAdatalst.Clear();
                ModuleHelper.objportBdatalst.Clear();
                double deviceResistance = 0.0;
                if (ModuleHelper.SourcePDOs_PortA.Count > 0)
                {
                    int Retrycount = 0;
                    for (int i = 0; i < ModuleHelper.SourcePDOs_PortA.Count; i++)
                    {
                        // Battery PDOs and PDOs with zero or negative Voltage are skipped. The
                        // loop counter i still counts them, which matters for the i > 1 break
                        // below.
                        if (ModuleHelper.SourcePDOs_PortA[i].supplytype != PowerSupplyType.Battery && ModuleHelper.SourcePDOs_PortA[i].Voltage > 0)
                        {
                            // With no port B PDOs, port A alone gets two rows per PDO. The first
                            // has zero current and 0.0 resistance, and the second follows below
                            // with the PDO's Current and 0.3.
                            if (!(ModuleHelper.SourcePDOs_PortB.Count > 0))
                            {

                                ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[i].PsIndex, ModuleHelper.SourcePDOs_PortA[i].Voltage, ModuleHelper.SourcePDOs_PortA[i].Current * 0, Retrycount, deviceResistance));                               
                            }
                            else if (ModuleHelper.SourcePDOs_PortB.Count > 0 && ModuleHelper.TbtPortNo >= TbtPortsSelection.Dual_port_A_B)
                            {
                                // For each port B PDO, adds two A rows and two B rows in lockstep,
                                // so row k of each list forms a pair. A stays at zero current
                                // while B goes from zero current to its full Current at 0.3.
                                for (int px = 0; px < ModuleHelper.SourcePDOs_PortB.Count; px++)
                                {                                                                    
                                    ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[i].PsIndex, ModuleHelper.SourcePDOs_PortA[i].Voltage, ModuleHelper.SourcePDOs_PortA[i].Current * 0, Retrycount, deviceResistance));
                                    ModuleHelper.objportBdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortB[px].PsIndex, ModuleHelper.SourcePDOs_PortB[px].Voltage, ModuleHelper.SourcePDOs_PortB[px].Current * 0, Retrycount, deviceResistance));


                                    ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[i].PsIndex, ModuleHelper.SourcePDOs_PortA[i].Voltage, ModuleHelper.SourcePDOs_PortA[i].Current * 0, Retrycount, deviceResistance));
                                    ModuleHelper.objportBdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortB[px].PsIndex, ModuleHelper.SourcePDOs_PortB[px].Voltage, ModuleHelper.SourcePDOs_PortB[px].Current, Retrycount, 0.3));

                                    // PDOs at positions 0 and 1 are paired with every port B PDO,
                                    // and from position 2 on only with the first. For example, 3 A
                                    // PDOs and 2 B PDOs give 4, 4 and 2 rows per list in this
                                    // loop.
                                    if (i > 1)
                                    {
                                        break;
                                    }
                                }
                            }
                            if (!(ModuleHelper.SourcePDOs_PortB.Count > 0))
                            {
                                ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[i].PsIndex, ModuleHelper.SourcePDOs_PortA[i].Voltage, ModuleHelper.SourcePDOs_PortA[i].Current, Retrycount, 0.3));
                            }
                            else if (ModuleHelper.SourcePDOs_PortB.Count > 0 && ModuleHelper.TbtPortNo >= TbtPortsSelection.Dual_port_A_B)
                            {
                                // Second dual phase: A now carries its full Current at 0.3, first
                                // against B at zero current and then against B under load. This
                                // again adds two rows to each list per port B PDO.
                                for (int px = 0; px < ModuleHelper.SourcePDOs_PortB.Count; px++)
                                {
                                    ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[i].PsIndex, ModuleHelper.SourcePDOs_PortA[i].Voltage, ModuleHelper.SourcePDOs_PortA[i].Current, Retrycount, 0.3));
                                    ModuleHelper.objportBdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortB[px].PsIndex, ModuleHelper.SourcePDOs_PortB[px].Voltage, ModuleHelper.SourcePDOs_PortB[px].Current * 0, Retrycount, deviceResistance));

                                    ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[i].PsIndex, ModuleHelper.SourcePDOs_PortA[i].Voltage, ModuleHelper.SourcePDOs_PortA[i].Current, Retrycount, 0.3));
                                    // Only a Rev3Controller device loads port B with the PDO's own
                                    // Current. Other device types use a fixed 0.900.
                                    if (ModuleHelper.TbtDevicetyp == TBTDeviceType.Rev3Controller)
                                    {
                                        ModuleHelper.objportBdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortB[px].PsIndex, ModuleHelper.SourcePDOs_PortB[px].Voltage, ModuleHelper.SourcePDOs_PortB[px].Current, Retrycount, 0.3));
                                    }
                                    else
                                    {
                                        ModuleHelper.objportBdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortB[px].PsIndex, ModuleHelper.SourcePDOs_PortB[px].Voltage, 0.900, Retrycount, 0.3));
                                    }
                                    // Same cut-off as in the first phase: from port A position 2
                                    // on, only the first port B PDO is used.
                                    if (i > 1)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // A Rev3Tester in dual mode then gets the full cross product of all port A and
                    // port B PDOs, including battery and zero-volt entries, since no filter
                    // applies here. A is fixed at 0.900 and B uses its own Current, so 3 A PDOs
                    // and 2 B PDOs add 6 more pairs.
                    if (ModuleHelper.TbtDevicetyp == TBTDeviceType.Rev3Tester)
                    {
                        // A single-port setup adds no extra rows for a Rev3Tester.
                        if (!(ModuleHelper.SourcePDOs_PortB.Count > 0))
                        {
                        }
                        else if (ModuleHelper.SourcePDOs_PortB.Count > 0 && ModuleHelper.TbtPortNo >= TbtPortsSelection.Dual_port_A_B)
                        {
                            for (int p = 0; p < ModuleHelper.SourcePDOs_PortA.Count; p++)
                            {
                                for (int px = 0; px < ModuleHelper.SourcePDOs_PortB.Count; px++)
                                {
                                    ModuleHelper.objportAdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortA[p].PsIndex, ModuleHelper.SourcePDOs_PortA[p].Voltage, 0.900, Retrycount, 0.3));
                                    ModuleHelper.objportBdatalst.Add(new TbtMeasurementsUpdate(ModuleHelper.SourcePDOs_PortB[px].PsIndex, ModuleHelper.SourcePDOs_PortB[px].Voltage, ModuleHelper.SourcePDOs_PortB[px].Current, Retrycount, 0.3));                                  
                                }
                            }
                        }
                    }
                }               
            }
            catch (Exception ex)
            {
                // Errors are logged, and any rows added before the exception stay in the lists.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TBTPwrtesting-> UpdatePDOstoGrid()" + ex);
            }
        }

        //TBT Communication End
    }
}
