/*
 * Runs two vendor-defined-message (VDM) test cases against a device under test and builds the
 * message groups for a third. A tester object sends configured message groups, and the captured
 * list of CC-line messages is searched to check what came back. Each test entry first sets up the
 * link: it simulates a PD contract, or prepares cable mode for a cable tester. It then sends a
 * group and passes a start position in the captured list to a validator, which searches forward
 * from it through the Discover ID, Discover SVID, Discover Mode, Enter/Exit Mode and DR_Swap
 * exchanges. Verdicts and descriptions are written to the test result object. IsTesterCommEn is
 * switched off while groups are built and back on before they are configured and sent.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;


using Microsoft.Win32;

using SelvaDex;
using NorveVo;
using BeltaRex;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        /// <summary>
        /// Checks the E17 exchange in stages: the Discover ID request and its reply, a
        /// sub-validation, a Discover SVID stage, then Discover Mode and Enter/Exit Mode for each
        /// SVID the device reports. vdmMsgInd is the position in the captured list where a stage
        /// starts searching. Before each new stage it is reset to the list's current count, so
        /// traffic from earlier stages is not matched again. The verdict is recorded on
        /// testObj.TestResultObject.
        /// </summary>
        public bool Validate_TD_PD_VDMU_E17(TestCaseDetails testObj, SOP_TYPE sopType)
        {
            bool isPassed = false;
            try
            {
                ValidateMsgSeq actValidationObj = null;

                // stackMessages holds the list returned by GetCCLineMsg, and every search below
                // runs over it; later stages read GetCCLineMsg.Count to mark where new traffic
                // begins.
                List<PDMessage> stackMessages = objTstrComm.m_StrmSrv.GetCCLineMsg;

                #region Get_Discover_ID
                PDMessage actMsg = null;
                PDMessage discIDresp = null;

                int sizeInd1 = 0;
                int vdmMsgInd = 0;

                // Runs the first step (argument 1) of the E17 configuration before the captured
                // list is searched for the tester's Discover ID request.
                Config_VDM_UFP_E17(sopType, 1);

                actValidationObj = new ValidateMsgSeq(VDM_CMD.Discover_ID, VDM_CMD_Type.Request, true, 0, sopType, 0, MsgType.vdmv1);

                actMsg = objHelperclass.Get_VDM_Message(stackMessages, actValidationObj, sopType, null);

                if (actMsg != null)
                {
                    testObj.TestResultObject.MapPacketDetails(actMsg, testObj.TestResultObject);
                    // The reply search starts one past the request's MsgInd, so the request is
                    // never taken as its own reply; sizeInd1 comes back through the out parameter
                    // and is read below only when no reply is found.
                    discIDresp = objHelperclass.GetPDMsgResponseFromList(stackMessages, actMsg.MsgInd + 1, actValidationObj, out sizeInd1, true, true);
                    vdmMsgInd = actMsg.MsgInd;

                    if (discIDresp == null)
                    {
                        // A sizeInd1 of -1 is reported as a missing GoodCRC and fails the test;
                        // any other value with no reply is treated as the device not supporting
                        // VDMs, which makes the result Void.
                        if (sizeInd1 == -1)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                            testObj.TestResultObject.UpdateTestDesc("DUT didnot respond with goodCRC for VDM", -1);
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Void);
                            testObj.TestResultObject.UpdateTestDesc("DUT doesnt supports VDM packets", -1);
                        }

                        // Both no-reply outcomes end the test here: the reset path is re-enabled
                        // and the service stopped before returning false, so none of the later
                        // stages run.
                        objTester.SetControllerConfiguration(ControllerConfigEnum.EnableResetPath);
                        objTstrComm.Stop_Service(testObj.DisplayName);

                        return false;
                    }
                    else
                    {
                        testObj.TestResultObject.MapPacketDetails(actMsg, testObj.TestResultObject);
                        // Moves the start point to the device's reply, so the sub-validation below
                        // begins at the Discover ID response rather than at the tester's request.
                        vdmMsgInd = discIDresp.MsgInd;

                        testObj.TestResultObject.UpdateTestResult(TestResult.Passed);
                    }
                }
                else
                {
                    // There is no early return on this branch, so the sub-validation below still
                    // runs, with vdmMsgInd left at 0.
                    testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
                    testObj.TestResultObject.UpdateTestDesc("Tester failed to send Discover ID", -1);
                }
                #endregion Get_Discover_ID

                #region Val_TD_PD_VDMU_E17_Sub
                // Sub-validation for Discover ID, paired with Discover_SVID, starting from the
                // index chosen above.
                Val_TD_PD_VDMU_E17_Sub(testObj.TestResultObject, vdmMsgInd, VDM_CMD.Discover_ID, VDM_CMD.Discover_SVID,
                    sopType);
                #endregion Val_TD_PD_VDMU_E17_Sub

                #region Discover_SVID
                // Marks the end of the traffic captured so far, so the Discover SVID stage is
                // checked only against messages that arrive after this point.
                vdmMsgInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;

                // Runs the second step (argument 2) of the E17 configuration before the Discover
                // SVID sub-validation.
                Config_VDM_UFP_E17(sopType, 2);
                Val_TD_PD_VDMU_E17_Sub(testObj.TestResultObject, vdmMsgInd, VDM_CMD.Discover_SVID, VDM_CMD.Discover_ID,
                    sopType);
                #endregion Discover_SVID

                #region Discover_SVID_response
                //Get Msg with responder Ack
                actValidationObj = new ValidateMsgSeq(VDM_CMD.Discover_SVID, VDM_CMD_Type.Responder_ACK, false, 0, sopType, 0, MsgType.vdmv1);

                // Looks for the Discover SVID ACK without a start index argument; the SVIDs it
                // carries become the list that the loop below walks.
                actMsg = objHelperclass.Get_VDM_Message(stackMessages, actValidationObj, sopType, null);

                List<uint> SVID_List = new List<uint>();

                if (actMsg != null)
                {
                    testObj.TestResultObject.MapPacketDetails(actMsg, testObj.TestResultObject);
                    SVID_List = GetSVIDList(actMsg);
                }

                // When no ACK was found, or it carried no SVIDs, a single fallback SVID 0xFF00 is
                // used so the per-SVID loop still runs once.
                if (SVID_List.Count == 0)
                    SVID_List.Add(0xFF00);
                #endregion Discover_SVID_response

                #region Process_SVID
                vdmMsgInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;

                List<int> modeIndex = new List<int>();

                int prevModeCount = 0;
                // lastLatch starts at 0x07 and is lowered by each SVID's mode count. For example,
                // a Discover Mode ACK with 3 PdoList entries gives prevModeCount 2, so lastLatch
                // becomes 7 - 2 = 5. That value is then passed to Configure_Enter_Exit_Mode.
                int lastLatch = 0x07;
                int modeId = vdmMsgInd;

                for (int svid_Ind = 0; svid_Ind < SVID_List.Count; svid_Ind++)
                {
                    #region Get_Modes

                    // Each SVID gets its own start index, taken before its Discover Mode group is
                    // sent, so its ACK search and sub-validations skip the traffic of earlier
                    // SVIDs.
                    vdmMsgInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;

                    // Tester communication is off while the Discover Mode group is built. It is
                    // switched on again before the group is configured and the controller is set
                    // to send additional groups.
                    objTester.IsTesterCommEn = false;

                    // GetRange(svid_Ind, 1) passes a one-element list holding only the current
                    // SVID.
                    FwMsgGrp discoverMode = Configure_Mode(SVID_List.GetRange(svid_Ind, 1), sopType, 1, false, true, false);

                    objTester.IsTesterCommEn = true;
                    objTester.ConfigGroupMsgs(discoverMode, FwMsgGroupCategory.LSADC);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.AdditionalGroups);

                    // Waits for the group's total transmit time; the Enter/Exit stage below waits
                    // for the transmit-and-receive time instead.
                    objTstrComm.WaitFor(discoverMode.GetTotalTime_TX());

                    objTstrComm.VerifyChangeInMsgCount(1, 30, 2);

                    //Get Msg with Responder Ack
                    actValidationObj = new ValidateMsgSeq(VDM_CMD.Discover_Mode, VDM_CMD_Type.Responder_ACK,
                        false, 0, sopType, vdmMsgInd, MsgType.vdmv1);

                    // The trailing vdmMsgInd, also given to the ValidateMsgSeq above, limits the
                    // ACK search to traffic after this SVID's start index.
                    actMsg = objHelperclass.Get_VDM_Message(stackMessages, actValidationObj, sopType, null, vdmMsgInd);

                    if (actMsg != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(actMsg, testObj.TestResultObject);
                        // The first PdoList entry is not counted as a mode, so the mode count is
                        // the list size minus one.
                        prevModeCount = actMsg.PdoList.Count - 1;

                        lastLatch -= prevModeCount;
                        modeIndex.Add(prevModeCount);
                    }
                    else
                        modeIndex.Add(prevModeCount);
                    #endregion Get_Modes
                    #region Enter_Exit_Mode_Ind

                    // The Enter/Exit group is built from the current lastLatch, this SVID and
                    // prevModeCount, so it depends on the Discover Mode result just processed.
                    discoverMode = Configure_Enter_Exit_Mode((lastLatch), SVID_List[svid_Ind], 1, true,
                        false, prevModeCount, true, false);

                    objTester.IsTesterCommEn = true;
                    objTester.ConfigGroupMsgs(discoverMode, FwMsgGroupCategory.LSADC);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.AdditionalGroups);

                    objTstrComm.WaitFor(discoverMode.GetTotalTime_TxRx());

                    objTstrComm.VerifyChangeInMsgCount(1, LSADC_FPGA_QUATI_CURRENT, 2);
                    #endregion Enter_Exit_Mode_Ind
                    #region Val_TD_PD_VDMU_E17_Subs
                    // All three sub-validations start from the same SVID start index, and each
                    // pairs its command with Discover_ID.
                    Val_TD_PD_VDMU_E17_Sub(testObj.TestResultObject, vdmMsgInd, VDM_CMD.Discover_Mode, VDM_CMD.Discover_ID,
                        sopType);
                    Val_TD_PD_VDMU_E17_Sub(testObj.TestResultObject, vdmMsgInd, VDM_CMD.Enter_Mode, VDM_CMD.Discover_ID,
                        sopType);
                    Val_TD_PD_VDMU_E17_Sub(testObj.TestResultObject, vdmMsgInd, VDM_CMD.Exit_Mode, VDM_CMD.Discover_ID,
                        sopType);
                    #endregion
                }
                #endregion Process_SVID
            }
            catch (Exception ex)
            {
                // The exception is logged with the method name and isPassed is returned; any
                // verdict already written to the result object is kept.
                isPassed = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, "DeterministicTestEngine->Validate_TD_PD_VDMU_E17() " + ex);
            }

            return isPassed;
        }   

        /// <summary>
        /// Entry point for E17. It picks SOP1 for a cable tester and SOP otherwise, sets up the
        /// link, and runs the validator only when setup reports success.
        /// </summary>
        public bool TD_PD_VDMU_E17_Interruption_by_VDM_Command(TestCaseDetails testObj)
        {
            bool isPassed = false;
            try
            {
                List<LSADC_Channel> triggerCH = new List<LSADC_Channel>();
                SOP_TYPE soptype = SOP_TYPE.SOP;
                if (UUTtype == USBPDDeviceType.Cable_Tester)
                    soptype = SOP_TYPE.SOP1;

                ReturnStatus retSts = null;

                // iPDCDelay reaches SimulatePDContract through prevind.
                int prevind = iPDCDelay;

                if (UUTtype != USBPDDeviceType.Cable_Tester)
                {
                    // For a device other than a cable tester, a PD contract is simulated and the
                    // GoodCRC delay register call is made with false; the cleanup at the end calls
                    // it again with true.
                    retSts = objTstrComm.SimulatePDContract(ControllerConfigEnum.SwapBiasPath, m_RpValue, null, new Configure_PDC(), testObj.DisplayName, false, triggerCH, true, prevind, 10, false, false, true, false, false, true, true);
                    objTester.IsTesterCommEn = true;
                    objTester.GoodCRCDelay_Disable_Register_API(false);
                }
                else
                {
                    // A cable tester gets no contract: cable mode is prepared, the service is
                    // started on the cable LSADC channels, and the cable prerequisites are
                    // configured.
                    objTester.PrepareCableTesterMode(m_dVConn, false);
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable, false, false, false);

                    Config_Cable_PreRequisites();

                    objTester.IsTesterCommEn = true ;
                    objTester.GoodCRCDelay_Disable_Register_API(false);
                    // A success status is built by hand, so the check below goes on to validation
                    // in the cable case.
                    retSts = new ReturnStatus (true);
                    retSts.Status = true;
                }

                if (retSts.Status == true) //Simulation PDContract passed
                {
                    Validate_TD_PD_VDMU_E17(testObj, soptype);
                }
                else
                {
                    // On contract failure, the result and error text are taken from the returned
                    // status, and validation is skipped.
                    testObj.TestResultObject.UpdateTestResult(retSts.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(retSts.GetError(), -1);
                }
            }
            catch (Exception ex)
            {
                isPassed = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, "DeterministicTestEngine->TD_PD_VDMU_E17_Interruption_by_VDM_Command() " + ex);
            }

            // This cleanup sits after the catch, so it runs after normal completion and after a
            // logged exception alike. It enables communication and the reset path, makes the
            // GoodCRC delay call with true, and stops the service.
            objTester.IsTesterCommEn = true;
            objTester.SetControllerConfiguration(ControllerConfigEnum.EnableResetPath);
            objTester.GoodCRCDelay_Disable_Register_API(true);
            objTstrComm.Stop_Service(testObj.DisplayName);

            return isPassed;
        }

        /// <summary>
        /// Starts a new test sequence and calls WaitFor(800), then builds and returns a
        /// three-message group. The group holds a Get_Sink_Cap control message followed by two VDMs
        /// with header 0x104F and the payload words shown. Only the group is built here;
        /// Exe_TD_VDM_UFP_Test18 configures and sends it, and the E18 validator looks for this
        /// Get_Sink_Cap first.
        /// </summary>
        public FwMsgGrp Config_VDM_UFP_E18(SOP_TYPE soptype)
        {
            objTester.IsTesterCommEn = true;
            objTester.SetControllerConfiguration(ControllerConfigEnum.NewTestSequence);
            objTstrComm.WaitFor(800);


            // Communication stays off while the group is built; it is switched on again only after
            // a build that throws nothing.
            objTester.IsTesterCommEn = false;

            FwMsgGrp vdmInitiateGroup = new FwMsgGrp();
            FwMsgCfg vdmInitiateMsg = null;

            try
            {
                vdmInitiateGroup.cfgType = FwMsgCfgType.LSADC_Msg;
                //Config Header 
                vdmInitiateMsg = new FwMsgCfg(true, false, soptype);
                // The first message carries only a Get_Sink_Cap header; no payload is added to it.
                vdmInitiateMsg.UpdateHeader(MsgType.GetSinkCap, 1, 0, false);
                vdmInitiateGroup.msgList.Add(vdmInitiateMsg);

                #region parameters
                FwMsgCfg discoverMode1 = new FwMsgCfg(true, true, soptype);
                discoverMode1.UpdateHeader(0x104F, 1, 1, false);     //Discover_ID
                // Each VDM is given its own TxTimer value, 3000 for the first and 3200 for the
                // second.
                discoverMode1.TxTimer = 3000;
                discoverMode1.UpdatePayload(new List<uint> { 0xFF008001 });
                vdmInitiateGroup.msgList.Add(discoverMode1);

                FwMsgCfg discoverMode2 = new FwMsgCfg(true, true, soptype);
                discoverMode2.UpdateHeader(0x104F, 1, 1, false);     //Discover_SVID
                discoverMode2.TxTimer = 3200;
                discoverMode2.UpdatePayload(new List<uint> { 0xFF008002 });
                vdmInitiateGroup.msgList.Add(discoverMode2);
                #endregion parameters

            }
            catch (Exception e)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, "DeterministicTestEngine->Config_VDM_UFP_E17() " + e); return vdmInitiateGroup; }

            objTester.IsTesterCommEn = true;

            return vdmInitiateGroup;
        }

        /// <summary>
        /// Builds the E18 group, sets up the link and sends the group. It returns the captured-list
        /// count taken just before sending, which the validator uses as its search start. bProceed
        /// becomes true once the group has been sent; for a cable tester it is also set before
        /// sending. On contract failure, bProceed is left as passed in and 0 is returned.
        /// </summary>
        public int Exe_TD_VDM_UFP_Test18(ref TestCaseDetails testObj, ref bool bProceed)
        {
            int prevInd = 0;
            FwMsgGrp vdmInitiateGroup = new FwMsgGrp();
            try
            {
                SOP_TYPE soptype = SOP_TYPE.SOP;
                if (UUTtype == USBPDDeviceType.Cable_Tester)
                    soptype = SOP_TYPE.SOP1;

                // The group is built before the link is set up, so the NewTestSequence call and
                // the wait inside Config_VDM_UFP_E18 come first.
                vdmInitiateGroup = Config_VDM_UFP_E18(soptype);

                ReturnStatus retSts = null;

                int prevind = iPDCDelay;

                List<LSADC_Channel> triggerCH = new List<LSADC_Channel>();

                // For a cable tester no contract is simulated; a success status is built so that
                // the group is still sent.
                if (UUTtype != USBPDDeviceType.Cable_Tester)
                    retSts = objTstrComm.SimulatePDContract(ControllerConfigEnum.SwapBiasPath, m_RpValue, null, new Configure_PDC(), testObj.DisplayName, false, triggerCH, true, prevind, 10, false, false, true, false, false, true, true);
                else
                {                                        
                    bProceed = true;
                    retSts = new ReturnStatus(true);
                    retSts.Status = true;
                }

                if (retSts.Status == true) //Simulation PDContract passed
                {
                    // The count is taken before the group goes out, so the returned index is the
                    // position of the first message of this exchange.
                    prevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;

                   objTester.IsTesterCommEn = true;
                   objTester.ConfigGroupMsgs(vdmInitiateGroup, FwMsgGroupCategory.LSADC);
                   objTester.SetControllerConfiguration(ControllerConfigEnum.AdditionalGroups);

                   objTstrComm.WaitFor(vdmInitiateGroup.GetTotalTime_TxRx());

                   objTstrComm.VerifyChangeInMsgCount(2, LSADC_FPGA_QUATI_CURRENT, 1);
                    bProceed = true;
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(retSts.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(retSts.GetError(), -1);
                    return 0;
                }


            }
            catch (Exception e)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, "DeterministicTestEngine-> Exe_TD_VDM_UFP_Tests8_9()" + e); return prevInd; }

            return prevInd;
        }

        /// <summary>
        /// Checks E18 from iPrevInd onward. The stages are the Get_Sink_Cap exchange, the Discover
        /// ID stage through Val_Disc_ID, Discover SVID, then per SVID Discover Mode, an Enter Mode
        /// check per mode, and a DR_Swap that the device must answer with Hard Reset. iPrevInd
        /// moves to each matched message, so each search starts after the last match. Only two
        /// cases return early: missing VDM support and missing modal operation, both Void. Other
        /// failures are recorded while the later stages still run.
        /// </summary>
        public void Validate_TD_PD_VDMU_E18_tDRSwapHardReset(PDTestResult testObj, int iPrevInd)
        {
            try
            {
                // GoodCRC and repeat checking are on by default and switched off for a cable
                // tester; both flags are passed to every ValidatePDmsg_VDMmsgSeq call below.
                bool bGoodCRCflag = true;
                bool bRepeatFlag = true;
                List<PDMessage> stackMessages = objTstrComm.m_StrmSrv.GetCCLineMsg;

                #region Get_Sink_Cap
                int sizeInd1 = 0;

                ValidateMsgSeq actValidationObj = null;

                PDMessage actMsg = null;
                PDMessage GetSinkResp = null;

                //validation
                actValidationObj = new ValidateMsgSeq(MsgType.GetSinkCap, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Control);
                // The tester's Get_Sink_Cap is searched on SOP, even for a cable tester, starting
                // at iPrevInd.
                actMsg = objHelperclass.GetPDMsgFromList(stackMessages, actValidationObj, iPrevInd, false);

                SOP_TYPE soptype = SOP_TYPE.SOP;

                if (UUTtype == USBPDDeviceType.Cable_Tester)
                {
                    bGoodCRCflag = false;
                    bRepeatFlag = false;
                    // With a cable tester, the VDM stages below use SOP1.
                    soptype = SOP_TYPE.SOP1;
                }

                if (actMsg != null)
                {
                    testObj.MapPacketDetails(actMsg, testObj);
                    iPrevInd = actMsg.MsgInd;
                  
                     // The reply search starts one past the Get_Sink_Cap, as in the E17 Discover
                     // ID check.
                     GetSinkResp = objHelperclass.GetPDMsgResponseFromList(stackMessages, actMsg.MsgInd + 1, actValidationObj, out sizeInd1, true, true);

                     if (GetSinkResp != null)
                     {
                         testObj.MapPacketDetails(GetSinkResp, testObj);
                         // The reply to Get_Sink_Cap is expected as Sink Capabilities. Its first
                         // PDO's VDM support bit is read here, and a zero ends the test as Void.
                         if (GetSinkResp.msgType == MsgType.SinkCap)
                         {
                             iPrevInd = GetSinkResp.MsgInd;
                             
                             PDOData pdoData = GetSinkResp.PdoList[0];
                             PDOElement PDO_VDMSupport = pdoData.GetPDOElement(PDOEnum.VDMSupport);

                             if (PDO_VDMSupport.ParamValue == 0)
                             {
                                 testObj.UpdateTestResult(TestResult.Void);
                                 testObj.UpdateTestDesc("DUT doesnt support Data role swap", -1);
                                 return;
                             }
                         }
                         else
                         {
                             // A reply of any other type fails the test, but the mode stages below
                             // still run.
                             testObj.UpdateTestResult(TestResult.Failed);
                             testObj.UpdateTestDesc("Unexpected response for Get_Sink_Cap", -1);
                         }
                     }
                     else
                     {
                         testObj.UpdateTestResult(TestResult.Failed);
                         testObj.UpdateTestDesc("DUT failed to respond for GetSinkCap message", -1);
                     }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.NotTested);
                    testObj.UpdateTestDesc("Tester failed to initiate GetSinkCap message", -1);
                }
                #endregion Get_Sink_Cap

                #region Modes Operation

                bool ModeFlag = false;
                // Val_Disc_ID receives ModeFlag and iPrevInd by ref. ModeFlag decides whether the
                // SVID and mode stages run, and iPrevInd as it returns is where the Discover SVID
                // search starts.
                Val_Disc_ID(ref testObj, ref ModeFlag,stackMessages, ref iPrevInd,soptype);

                if (ModeFlag)
                {

                    actValidationObj = new ValidateMsgSeq(VDM_CMD.Discover_SVID, VDM_CMD_Type.Request, true, 0, soptype);

                    // The Discover SVID request is searched from iPrevInd as left by Val_Disc_ID.
                    actMsg = objHelperclass.Get_VDM_Message(stackMessages, actValidationObj, soptype, null, iPrevInd);

                    List<uint> SVID_List = new List<uint>();

                    if (actMsg != null)
                    {
                        testObj.MapPacketDetails(actMsg, testObj);
                        iPrevInd = actMsg.MsgInd;

                        PDMessage discIDresp = objHelperclass.GetPDMsgResponseFromList(stackMessages, actMsg.MsgInd + 1, actValidationObj, out sizeInd1, true, true);

                        // When no reply follows the Discover SVID request, no result is written at
                        // this stage.
                        if (discIDresp != null)
                        {
                            testObj.MapPacketDetails(discIDresp, testObj);

                            // Only a Discover SVID ACK leads to the per-SVID stages; a NAK makes
                            // the result Void, and any other reply fails.
                            if (discIDresp.vdmCmd == VDM_CMD.Discover_SVID && discIDresp.vdmCmdType == VDM_CMD_Type.Responder_ACK)
                            {
                                #region Process_SVID
                                //Disc Mode + Enter Mode + issue DR swap + HardReset

                                SVID_List = GetSVIDList(discIDresp);

                                ValidateMsgSeq discoverModeReq = null;
                                ValidateMsgSeq discoverModeResp = null;

                                for (int svid_Ind = 0; svid_Ind < SVID_List.Count; svid_Ind++)
                                {
                                    #region Get_Modes_RespondAck

                                    // This SVID's start index; the Enter Mode request searches
                                    // below begin here.
                                    int vdmMsgInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;

                                    FwMsgGrp discoverMode1 = Configure_Mode(SVID_List.GetRange(svid_Ind, 1), soptype, 1, false, false, true);

                                    objTester.ConfigGroupMsgs(discoverMode1, FwMsgGroupCategory.LSADC);
                                    objTester.SetControllerConfiguration(ControllerConfigEnum.AdditionalGroups);

                                    objTstrComm.WaitFor(discoverMode1.GetTotalTime_TxRx());

                                    objTstrComm.VerifyChangeInMsgCount(1, 30, 2);

                                    //Get Msgs with Responce Ack  
                                    discoverModeReq = new ValidateMsgSeq(VDM_CMD.Discover_Mode, VDM_CMD_Type.Request, true, svid_Ind, soptype);
                                    // svid_Ind is passed to both the request and the ACK
                                    // descriptions as their index argument.
                                    discoverModeResp = new ValidateMsgSeq(VDM_CMD.Discover_Mode, VDM_CMD_Type.Responder_ACK, false, svid_Ind, soptype);

                                    // Validates the Discover Mode request and ACK pair. If it
                                    // fails, this SVID's Enter Mode and DR_Swap stages are skipped
                                    // and the loop moves to the next SVID.
                                    if (objHelperclass.ValidatePDmsg_VDMmsgSeq(testObj, stackMessages, discoverModeReq,
                                        discoverModeResp, true, bGoodCRCflag, bRepeatFlag))
                                        #endregion Get_Modes_RespondAck
                                    {
                                        // ResetTestResults is called after each successful pair
                                        // check, before the next stage maps its messages.
                                        testObj.ResetTestResults();
                                        #region Enter_Mode
                                        PDMessage vdmMsg = objHelperclass.Get_VDM_Message(stackMessages, discoverModeResp, soptype, discoverModeReq);
                                        int NoOfModes = 0;
                                        if (vdmMsg != null)
                                        {
                                            testObj.MapPacketDetails(vdmMsg, testObj);
                                            // The mode count works as in E17: for example, 4
                                            // PdoList entries give 3 modes and so 3 Enter Mode
                                            // checks below. If no ACK message is found, NoOfModes
                                            // stays 0 and the Enter Mode loop does not run.
                                            NoOfModes = vdmMsg.PdoList.Count - 1;
                                        }

                                        // The Enter/Exit group for this SVID is built from
                                        // NoOfModes.
                                        FwMsgGrp discoverMode2 = Configure_Enter_Exit_Mode(NoOfModes, SVID_List[svid_Ind], 1, false, false, 0, false, true);

                                        objTester.ConfigGroupMsgs(discoverMode2, FwMsgGroupCategory.LSADC);
                                        objTester.SetControllerConfiguration(ControllerConfigEnum.AdditionalGroups);

                                        objTstrComm.WaitFor(discoverMode2.GetTotalTime_TxRx());

                                        objTstrComm.VerifyChangeInMsgCount(1, 30, 2);

                                        //Get Msg with Responder Ack

                                        for (int NoofModes = 0; NoofModes < NoOfModes; NoofModes++)
                                        {
                                            // Each Enter Mode request is searched from this SVID's
                                            // start index, with the mode number as the index
                                            // argument.
                                            discoverModeReq = new ValidateMsgSeq(VDM_CMD.Enter_Mode, VDM_CMD_Type.Request, true, NoofModes, soptype, vdmMsgInd);
                                            discoverModeResp = new ValidateMsgSeq(VDM_CMD.Enter_Mode, VDM_CMD_Type.Responder_ACK, false, NoofModes, soptype);

                                            if (objHelperclass.ValidatePDmsg_VDMmsgSeq(testObj, stackMessages, discoverModeReq,
                                                discoverModeResp, true, bGoodCRCflag, bRepeatFlag))
                                            {

                                                testObj.ResetTestResults();
                                                #endregion Enter_Mode

                                                #region Issue_DRSWAP_HardReset

                                                // The ACK is looked up again from vdmMsgInd so that
                                                // its MsgInd can anchor the DR_Swap search.
                                                PDMessage enterModeResp = objHelperclass.Get_VDM_Message(stackMessages, discoverModeResp, soptype, discoverModeReq, vdmMsgInd);

                                                if (enterModeResp != null)
                                                {
                                                    testObj.MapPacketDetails(enterModeResp, testObj);
                                                    iPrevInd = enterModeResp.MsgInd;

                                                    // The Enter/Exit group object is reused: its
                                                    // messages are cleared and replaced by one DR_Swap,
                                                    // so configuring it again sends only that DR_Swap.
                                                    // This runs for each mode whose Enter Mode pair
                                                    // passes.
                                                    if (discoverMode2.msgList.Count > 0)
                                                    {
                                                        discoverMode2.msgList.Clear();
                                                    }

                                                    objTester.IsTesterCommEn = false;

                                                    //DR_SWAP msg
                                                    FwMsgCfg DR_Swap_MsgGrp1 = new FwMsgCfg(false, true, SOP_TYPE.SOP);
                                                    // The DR_Swap is built on SOP whatever soptype is.
                                                    DR_Swap_MsgGrp1.UpdateHeader(MsgType.DR_Swap, 1, 0, false);

                                                    discoverMode2.msgList.Add(DR_Swap_MsgGrp1);

                                                    objTester.IsTesterCommEn = true;

                                                    objTester.ConfigGroupMsgs(discoverMode2, FwMsgGroupCategory.LSADC);
                                                    objTester.SetControllerConfiguration(ControllerConfigEnum.AdditionalGroups);

                                                    objTstrComm.WaitFor(discoverMode2.GetTotalTime_TxRx());

                                                    objTstrComm.VerifyChangeInMsgCount(1, 10, 2);

                                                    //validation 
                                                    discoverModeReq = new ValidateMsgSeq(MsgType.DR_Swap, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Control);
                                                    // The DR_Swap search starts at the Enter Mode ACK,
                                                    // so a DR_Swap from an earlier mode or SVID is not
                                                    // matched.
                                                    PDMessage drSwap = objHelperclass.GetPDMsgFromList(stackMessages, discoverModeReq, enterModeResp.MsgInd, false);
                                                    PDMessage drSwapAccept = null;

                                                    if (drSwap != null)
                                                    {
                                                        testObj.MapPacketDetails(drSwap, testObj);
                                                        iPrevInd = drSwap.MsgInd;
                                                        sizeInd1 = 0;

                                                        // The reply to DR_Swap passes only if its message
                                                        // type is Hard Reset; any other type fails with the
                                                        // description below.
                                                        drSwapAccept = objHelperclass.GetPDMsgResponseFromList(stackMessages, drSwap.MsgInd + 1, discoverModeReq, out sizeInd1, true, true);

                                                        if (drSwapAccept != null)
                                                        {
                                                            testObj.MapPacketDetails(drSwapAccept, testObj);
                                                            iPrevInd = drSwapAccept.MsgInd;
                                                            if (drSwapAccept.msgType == MsgType.HardReset)
                                                                testObj.UpdateTestResult(TestResult.Passed);
                                                            else
                                                            {
                                                                testObj.UpdateTestResult(TestResult.Failed);
                                                                testObj.UpdateTestDesc("DUT failed to send Hard Reset", -1);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            testObj.UpdateTestResult(TestResult.Failed);
                                                            testObj.UpdateTestDesc("DUT failed to respond for DR_Swap", -1);
                                                        }

                                                    }
                                                    else
                                                    {
                                                        testObj.UpdateTestResult(TestResult.NotTested);
                                                        testObj.UpdateTestDesc("Tester failed to send DR_Swap", -1);
                                                    }
                                                    #endregion Issue_DRSWAP_HardReset
                                                }
                                                else
                                                {
                                                    testObj.UpdateTestDesc("No Responder_Ack for Enter mode", -1);
                                                    testObj.UpdateTestResult(TestResult.Failed);
                                                }
                                            }
                                        }
                                    }
                                }
                                #endregion Process_SVID
                            }
                            else if (discIDresp.vdmCmd == VDM_CMD.Discover_SVID && discIDresp.vdmCmdType == VDM_CMD_Type.Responder_NAK)
                            {
                                testObj.UpdateTestResult(TestResult.Void);
                                testObj.UpdateTestDesc("DUT doesnt support any SVID", -1);
                            }
                            else
                            {
                                testObj.UpdateTestResult(TestResult.Failed);
                                testObj.UpdateTestDesc("Unexpected response for Discover SVID", -1);
                            }
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.NotTested);
                        testObj.UpdateTestDesc("Tester failed to initiate Discover SVID", -1);
                    }
                }
                else
                {
                    // Without modal operation support, the whole Discover SVID and mode stage is
                    // skipped and the result is Void.
                    testObj.UpdateTestResult(TestResult.Void);
                    testObj.UpdateTestDesc("Modal operation not supported", -1);
                    return;
                }
                #endregion Modes Operation
            }
            catch (Exception e)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, "DeterministicTestEngine->Vaidate_TD_PD_VDMU_E18_tDRSwapHardReset() " + e); }
        }

        /// <summary>
        /// Entry point for E18. It calls SendDRSwap with UFP1, then runs the E18 send step.
        /// Validation runs only when that step sets triggerFlg, and it starts from the index the
        /// step returns. Stop_Service sits after the catch, so it runs in both outcomes.
        /// </summary>
        public bool TD_PD_VDMU_E18_tDRSwapHardReset(TestCaseDetails testObj)
        {
            bool isPassed = false;
            try
            {
                objTester.SendDRSwap(DR_SWAP_ENUM.UFP1);

                bool triggerFlg = false;
                int ind = Exe_TD_VDM_UFP_Test18(ref testObj, ref triggerFlg);

                if (triggerFlg)
                    Validate_TD_PD_VDMU_E18_tDRSwapHardReset(testObj.TestResultObject, ind);

            }
            catch (Exception e)
            {
                isPassed = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, "DeterministicTestEngine->TD_PD_VDMU_E18_tDRSwapHardReset() " + e);
            }

            objTstrComm.Stop_Service(testObj.DisplayName);

            return isPassed;
        }

        /// <summary>
        /// Send step for E19, built like the E18 step. It builds the group from Config_VDM_UFP_E19
        /// and sets up the link; for a cable tester that means cable mode, a service start and the
        /// cable prerequisites. It then sends the group and sets bProceed. On contract failure, the
        /// status's result and error text are recorded and 0 is returned with bProceed unchanged.
        /// </summary>
        private int Exe_TD_VDM_UFP_Test19(TestCaseDetails testObj, ref bool bProceed)
        {
            int prevInd = 0;
            FwMsgGrp vdmInitiateGroup = new FwMsgGrp();
            try
            {
                SOP_TYPE soptype = SOP_TYPE.SOP;
                if (UUTtype == USBPDDeviceType.Cable_Tester)
                    soptype = SOP_TYPE.SOP1;

                // The group is built before any link setup; building it leaves IsTesterCommEn true
                // when no exception occurs.
                vdmInitiateGroup = Config_VDM_UFP_E19(soptype);

                ReturnStatus retSts = null;

                int prevind = iPDCDelay;

                List<LSADC_Channel> triggerCH = new List<LSADC_Channel>();

                if (UUTtype != USBPDDeviceType.Cable_Tester)
                    retSts = objTstrComm.SimulatePDContract(ControllerConfigEnum.SwapBiasPath, m_RpValue, null, new Configure_PDC(), testObj.DisplayName, false, triggerCH, true, prevind, 10, false, false, true, false, false, true, true);
                else
                {
                    objTester.PrepareCableTesterMode(m_dVConn, false);
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable, false, false, false);

                    Config_Cable_PreRequisites();

                    retSts = new ReturnStatus(true);
                    retSts.Status = true;
                    bProceed = true;                    
                }

                if (retSts.Status == true) //Simulation PDContract passed
                {
                    objTester.ConfigGroupMsgs(vdmInitiateGroup, FwMsgGroupCategory.LSADC);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.AdditionalGroups);

                    objTstrComm.WaitFor(vdmInitiateGroup.GetTotalTime_TxRx());

                    // The captured message count is checked after the wait, before bProceed is
                    // set.
                    objTstrComm.VerifyChangeInMsgCount(1, 10, 2);
                    bProceed = true;
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(retSts.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(retSts.GetError(), -1);
                    return 0;
                }

            }
            catch (Exception e)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, "DeterministicTestEngine-> Exe_TD_VDM_UFP_Tests8_9()" + e); return prevInd; }

            return prevInd;
        }
        /// <summary>
        /// Builds a two-message group. The first is a raw message whose header and payload are
        /// copied from the tester's PDC data buffer, with assembly and CRC32 bypassed. The second
        /// is a VDM with header 0x104F and the payload shown, sent on soptype. Unlike the E18
        /// builder, no new test sequence is started and no wait is made here.
        /// </summary>
        public FwMsgGrp Config_VDM_UFP_E19(SOP_TYPE soptype)
        {
            objTester.IsTesterCommEn = false;

            FwMsgGrp vdmInitiateGroup = new FwMsgGrp();
            vdmInitiateGroup.cfgType = FwMsgCfgType.LSADC_Msg;

            try
            {
                //Config Header        
                FwMsgCfg vdmInitiateMsg1 = new FwMsgCfg(false, false, SOP_TYPE.BypassAssemblyAndCRC32, true);

                objTester.SetVDMRevNum(2, true);//DUT Spec Revision
                // SetVDMRevNum must run before this line: AddRange copies the buffer's bytes as
                // they are at this moment, so changes made to the buffer later do not reach the
                // message.
                vdmInitiateMsg1.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);

                vdmInitiateGroup.msgList.Add(vdmInitiateMsg1);

                FwMsgCfg discoverMode1 = new FwMsgCfg(true, true, soptype);
                discoverMode1.UpdateHeader(0x104F, 1, 1, false);     //Discover_ID
                discoverMode1.UpdatePayload(new List<uint> { 0xFF00E001 });
                vdmInitiateGroup.msgList.Add(discoverMode1);
            }
            catch (Exception e)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, "DeterministicTestEngine->Config_VDM_UFP_E17() " + e); return vdmInitiateGroup; }

            // Communication is switched on again only when the group was built without an
            // exception.
            objTester.IsTesterCommEn = true;

            return vdmInitiateGroup;
        }
    }
}
