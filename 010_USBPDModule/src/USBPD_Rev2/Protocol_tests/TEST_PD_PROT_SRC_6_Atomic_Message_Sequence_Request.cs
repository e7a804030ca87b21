/*
 * Runs a USB PD 2.0 source protocol test in which a tester Soft_Reset replaces a Request inside an
 * atomic message sequence, and then times the UUT's reactions. Configure picks one of two paths by
 * IsFWImple. On the firmware path it only sets the firmware bring-up. On the tester path it first
 * builds an ordered after-PDC message group, and only then sends the register configuration.
 * Validate adds common-check exclusions, stops early on a PC/CP assertion, and on the firmware
 * path cuts the captured port A stream and AMS list into one window per supported mode.
 * ValidateReplacedMessage then follows a fixed message chain in each window and fills three timing
 * subtests, which AddTestResult attaches only when they hold a result other than NotTested.
 */
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    internal class TEST_PD_PROT_SRC_6_Atomic_Message_Sequence_Request : USBPD_2_TestCase
    {
        /// <summary>
        /// Holds the PD revision for this test; the constructor always sets it to UsbPD_20 and
        /// nothing in this class changes it afterwards.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// Hands the case details and both helpers to the base constructor, then fixes the PD
        /// revision and takes a snapshot of the firmware-implementation flag.
        /// </summary>
        public TEST_PD_PROT_SRC_6_Atomic_Message_Sequence_Request(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.UsbPD_20;
            // IsFWImple is read from the host only here, so a later change to PDMCurrentTestFWImpl
            // does not move Configure or Validate onto the other path for this instance.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Appends seven entries, in send order, to the after-PDC group held by m_ObjConfHelp. Each
        /// hand-built entry copies m_databuffer_PDC right after the controller call that prepares
        /// it, so each call and its AddRange must stay paired and in this sequence. Returns true
        /// whenever it reaches the end; an exception escapes to the catch in Configure, which then
        /// returns false.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool uErrorCode = false;
            // Tester sending stays off while the group is assembled and is switched back on just
            // before the return; anything inserted between the two runs with it off.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false; //Disable the tester message sending externally.

            // Nothing here clears the group first, so any entries it already holds stay ahead of
            // the seven added below.
            FwMsgGrp afterPDCGroup = m_ObjConfHelp.MessageGroup_AfterPDC;

            FwMsgCfg afterPDCMsgParam = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            // Builds one fixed/variable request data object from the listed arguments and loads it
            // into the controller as a user-defined Request. The AddRange below copies the buffer
            // contents this leaves behind.
            RequestMessage ObjrequestMessage = new RequestMessage(false);
            ObjrequestMessage.AddFixedVariableRequestDataObj(10, 10, 1, false, true, false, false, false, false);
            m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting(USbRegCode.UUT_PDO_Select_SM,
                                                           Request_Cfg_Type.userDefined,
                                                           ObjrequestMessage, 3, true);


            afterPDCMsgParam.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC); //RequestMsg Configuration
            afterPDCMsgParam.TxTimer = 10; //in ms         
            afterPDCGroup.msgList.Add(afterPDCMsgParam);


            // Template entries come from ConfigureNonPDMessages, not from the controller buffer.
            // The NoResponse template sits between the Request entry and the capabilities
            // template, and its numeric arguments are passed exactly as given.
            FwMsgCfg afterPDCMsgParam_1 = m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.NoResponse, false, false, SOP_TYPE.SOP, true, 5, (100));
            afterPDCGroup.msgList.Add(afterPDCMsgParam_1);

            FwMsgCfg afterPDCMsgParam_2 = m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.SendCapabilities_BC, false, false, SOP_TYPE.SOP, true, 5, (100));
            afterPDCGroup.msgList.Add(afterPDCMsgParam_2); //Messages responsiible to Source_Cap, GOODCRC messages after Accept message. Using Template instructions

            FwMsgCfg afterPDCMsgParam_2a = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);

            afterPDCMsgParam_2a.TxTimer = 5; //in ms

            // The AddRange two lines down takes m_databuffer_PDC as it stands after this call, so
            // the call must come before that copy.
            m_ObjConfHelp.m_objPDCtrl.Config_Count_Replace_Msg(1);

            afterPDCMsgParam_2a.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC); //RequestMsg Configuration

            afterPDCGroup.msgList.Add(afterPDCMsgParam_2a);


            FwMsgCfg afterPDCMsgParam_2c = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);

            afterPDCMsgParam_2c.TxTimer = 5; //in ms

            // The arguments ask the controller to replace a Request with a Soft_Reset, keyed by
            // the request and assertion packet slots. The buffer state that results is copied into
            // entry 2c.
            m_ObjConfHelp.m_objPDCtrl.Config_Replace_Msgs(false, MsgType.Request, MsgType.Soft_Reset, Type_of_Msg.RequestPacket_0, Type_of_Msg.AssertionPacket_0);

            afterPDCMsgParam_2c.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC); //RequestMsg Configuration

            afterPDCGroup.msgList.Add(afterPDCMsgParam_2c); //Message configuration to send Soft Reset message after replaced Request Message


            FwMsgCfg afterPDCMsgParam_3 = m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.ReceiveSoftReset, false, false, SOP_TYPE.SOP, true, 10, (100));
            afterPDCGroup.msgList.Add(afterPDCMsgParam_3); //Messages responsiible to Accept, SendSourceCap messages for Received Soft_Reset message. Using Template instructions

            FwMsgCfg afterPDCMsgParam_4 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            // Last entry: an assertion timestamp packet with a 1000 ms timer, placed after the
            // template that handles the Soft_Reset exchange.
            m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);

            afterPDCMsgParam_4.TxTimer = 1000; //in ms         
            afterPDCMsgParam_4.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            afterPDCGroup.msgList.Add(afterPDCMsgParam_4);


            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true; //Enabling tester for validation.

            // Set only after all seven entries are added, so a true return means the whole group
            // is in place.
            uErrorCode = true;
            return uErrorCode;
        }

        /// <summary>
        /// Wraps base.PreConfigure so that an exception is logged and reported as false instead of
        /// propagating.
        /// </summary>
        public override bool PreConfigure()
        {
            bool uErrorCode = false;
            try
            {
                uErrorCode = base.PreConfigure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }
            return uErrorCode;
        }

        /// <summary>
        /// Sets the bring-up procedure before base.Configure runs in both branches. On the firmware
        /// path the result becomes true before base.Configure is called, and that call's return
        /// value is not kept. On the tester path the result is whatever base.Configure returns. Any
        /// exception gives false.
        /// </summary>
        public override bool Configure()
        {
            bool uErrorCode = false;
            try
            {
                // Firmware path: no tester message group is built; only the firmware bring-up
                // procedure is selected before the register configuration is sent.
                if (IsFWImple)
                {
                    uErrorCode = true;
                    objBringUp.SetBringUp_ForConfiguration = NorveVo.AMS_validation.BringUpProcedure.ConfigureUUT_AMS_FW_Config_7;


                    base.Configure(); //Send UUT Register configuration                
                }
                else
                {
                    objBringUp.SetBringUp_ForConfiguration = NorveVo.AMS_validation.BringUpProcedure.ConfigureUUT_AMSTesterMsgSeq_6;

                    // The tester message group is built before the register configuration is sent.
                    // If building it returns false or throws, base.Configure is skipped and false
                    // is returned.
                    if (ConstructAfterPDCMessageGroup())
                    {
                        uErrorCode = base.Configure(); //Send UUT Register configuration   
                    }
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return uErrorCode;
        }

        /// <summary>
        /// Runs base.Validate first and ignores its return value, then adds two IgnoreList entries
        /// before any further check. Only the firmware path adds per-mode subtests; on the tester
        /// path the result holds only what the base and assertion checks recorded. Exceptions are
        /// logged, and the partly filled result is still returned.
        /// </summary>
        public override PDTestResult Validate()
        {
            // Top-level result; one child result per supported mode is nested under it on the
            // firmware path.
            PDTestResult revTestResult = new PDTestResult("Validate Atomic Message Sequence Request", "");
            try
            {
                base.Validate(); //Base Validation is must.
                ComValIgnMod objComValIgnMod;

                objComValIgnMod = new ComValIgnMod(true);
                m_ObjPD2Helper.IgnoreList.Add(objComValIgnMod);

                // Second exclusion turns off the PDOSupportedStatus common check; the first uses
                // only the boolean constructor.
                objComValIgnMod = new ComValIgnMod(true, false, CommonValTypeEn.PDOSupportedStatus, null);
                m_ObjPD2Helper.IgnoreList.Add(objComValIgnMod);

                // A true return ends validation here, with revTestResult as the helper left it and
                // no per-mode checks run.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(revTestResult))
                {
                    return revTestResult;
                }

                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(revTestResult);
                }


            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return revTestResult;

        }

        /// <summary>
        /// Walks mode indices 0 to Count-1. For each index it asks the modes helper for that mode's
        /// AMS index range and assertion-packet message range, bundles both with the full lists
        /// into a CurrentIterationDetails, and files one named child result under baseTestResult.
        /// listSpec[iMode] looks up by key, so the dictionary must hold the keys 0 to Count-1. A
        /// missing key throws, the exception is caught in Validate, and the remaining modes are
        /// skipped.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(PDTestResult baseTestResult)
        {
            // Takes the whole captured port A message list and AMS list once; the per-mode index
            // pairs below pick windows inside them.
            List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
            Dictionary<int, PDModeDetails> listSpec = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex; //Using this Dict details for Pdo Count             
            List<AtomicMessageSequence> listPortA_AMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA; //Getting AMS List from port A

            // These starting values are never read, because the out calls overwrite all four on
            // every iteration.
            int iStStrea = 0, iSPStrea = 0, iStAms = -1, iSPAms = -1;

            for (int iMode = 0; iMode < listSpec.Count; iMode++)
            {
                PDTestResult testResult = new PDTestResult("", "");
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(iMode, out iStAms, out iSPAms, listPortA_AMS);
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iMode, out iStStrea, out iSPStrea, msgList);

                // Carries the shared lists together with this mode's start and stop indices, so
                // ValidateReplacedMessage searches only inside the mode's window.
                CurrentIterationDetails currentDetails = new CurrentIterationDetails(msgList, iStStrea, iSPStrea, listPortA_AMS, iStAms, iSPAms);

                testResult.TestName = listSpec[iMode].TestConditionName;

                // May add entries to the shared IgnoreList, which is not cleared here between
                // modes, so exclusions from earlier modes stay in the list.
                ValidateReplacedMessage(currentDetails, testResult);

                baseTestResult.AddTest(testResult);
            }           
        }

        /// <summary>
        /// Follows one chain of messages and fills three subtests. #1 checks the timing of the
        /// UUT's first Source_Capabilities. #2 times the tester's Soft_Reset and requires an
        /// Accept. #3 times the UUT's Source_Capabilities after the tester's Get_Source_Cap. Each
        /// step needs the message from the step before it. A missing or wrong message therefore
        /// gives the current subtest a failing result and leaves the later subtests without one. No
        /// subtest gets any result unless a DataReset AMS is found first.
        /// </summary>
        private void ValidateReplacedMessage(CurrentIterationDetails objCurrentIterationDetail, PDTestResult revTestResult)
        {
            #region Declaration of Variables

            // This mode's AMS index range bounds the First_Src_Cap and RequestCaps AMS searches
            // below.
            int AmsList_St = objCurrentIterationDetail.iStAmsList;
            int AmsList_SP = objCurrentIterationDetail.iSPAmsList;

            List<PDMessage> objPDmessagelist = objCurrentIterationDetail.msgList;

            // All three subtests are reported through AddTestResult at the end, which leaves out
            // any whose result is still NotTested.
            PDTestResult firstSrcCapTimerTest = new PDTestResult("tFirstSourceCap timer check", "TEST.PD.PROT.SRC.6#1");
            PDTestResult SoftResetTimerTest = new PDTestResult("tProtErrSoftReset timer check", "TEST.PD.PROT.SRC.6#2");
            PDTestResult tTypeCSinkWaitCap_MaxTest = new PDTestResult("tTypeCSinkWaitCap_Max check", "TEST.PD.PROT.SRC.6#3");

            #endregion

            try
            {
                // The Hard_Reset exclusion stays in the shared list, so it applies to every later
                // check that reads the list, not just this mode.
                ComValIgnMod ObjComValIgn = new ComValIgnMod(CommonValTypeEn.Hard_Reset);
                m_ObjPD2Helper.IgnoreList.Add(ObjComValIgn);

                // FindAMSForCheckID returns the AMS and fills request_SPAms and modedetails
                // through out parameters; request_StAms is passed as 1.
                int request_StAms = 1, request_SPAms = 0, modedetails;

                // A null result means no DataReset AMS was located. In that case none of the three
                // subtests gets a result.
                AtomicMessageSequence ObjAMS = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, request_StAms, objCurrentIterationDetail, out request_SPAms, out modedetails, AMSName.DataReset);

                if (ObjAMS != null)
                {
                    GetDesiredAMS_Param objAMSrequestObj = new GetDesiredAMS_Param(AmsList_St, AmsList_SP, AMSName.First_Src_Cap, SOP_TYPE.SOP, false,
                    isTimedOut: false, isCapidCheck: false);

                    // The First_Src_Cap AMS must be ExecutionCompleted in both primary and
                    // secondary status. If none matches, subtest #1 is recorded as Error, unlike
                    // the Fail used in its other branches.
                    AtomicMessageSequence ObjActResetAMS = m_ObjPD2Helper.GetDesiredAMS(objAMSrequestObj, false, 0, AMSStatus.ExecutionCompleted, false,
                        amsStatus_Sec: AMSStatus_Secondary.ExecutionCompleted);

                    if (ObjActResetAMS != null)
                    {
                        // Excludes the GoodCRC timestamp, start time and stop time common checks
                        // for this AMS's index.
                        ComValIgnMod ObjComValIgnMotifMsg = new ComValIgnMod(ObjActResetAMS.AmsIndex, true, CommonValTypeEn.GoodCRCMsgtTimestamp, false, null, false, AMSName.DataReset, MsgType.Not_Supported, VDM_CMD.Reserved, VDM_CMD_Type.INIT);
                        
                        m_ObjPD2Helper.IgnoreList.Add(ObjComValIgnMotifMsg);                       

                        ObjComValIgnMotifMsg = new ComValIgnMod(ObjActResetAMS.AmsIndex, true, CommonValTypeEn.StartTime, false, null, false, AMSName.DataReset, MsgType.Not_Supported, VDM_CMD.Reserved, VDM_CMD_Type.INIT);                        
                        m_ObjPD2Helper.IgnoreList.Add(ObjComValIgnMotifMsg);
                        
                        ObjComValIgnMotifMsg = new ComValIgnMod(ObjActResetAMS.AmsIndex, true, CommonValTypeEn.StopTime, false, null, false, AMSName.DataReset, MsgType.Not_Supported, VDM_CMD.Reserved, VDM_CMD_Type.INIT);                        
                        m_ObjPD2Helper.IgnoreList.Add(ObjComValIgnMotifMsg);

                        // ObjtainedPDMsgIndex of element 0 points into the port A total message
                        // list; the message found there must be the UUT's Source_Capabilities.
                        int goodCRCIdx = ObjActResetAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex; //StartIndex

                        PDMessage ACK_goodCRC = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(goodCRCIdx);

                        if (ACK_goodCRC != null)
                        {
                            ///Test-1
                            firstSrcCapTimerTest.MapPacketDetails(ACK_goodCRC, null, null);

                            // The message must be a Source_Capabilities that did not come from the
                            // tester; otherwise #1 fails with an incorrect-message description.
                            if (ACK_goodCRC.msgType == MsgType.Source_Capabilities && !ACK_goodCRC.IsTesterMsg)
                            {                                
                                ValidateMsgSeq objValidateMsg = new ValidateMsgSeq(MsgType.GoodCRC, true, 0, msgtype_sec: MsgTypeSec.StandardPowerDelivery);
                                // Searches onward from that message's global index for a GoodCRC
                                // with the flag set to true. Src_cap holds that GoodCRC, and
                                // subtests #2 and #3 both start from its index and stop time.
                                PDMessage Src_cap = m_ObjPD2Helper.objHelper.Get_PDMessage(objPDmessagelist, objValidateMsg, startIndex: ACK_goodCRC.ActualGlobalIndex);

                                if (Src_cap != null)
                                {
                                    objValidateMsg = new ValidateMsgSeq(MsgType.Source_Capabilities, false, 0, msgtype_sec: MsgTypeSec.StandardPowerDelivery);
                                    // Also looks for a Source_Capabilities from the AMS's global
                                    // start index. When one is found, it is the message checked
                                    // against tFirstSourceCap; otherwise the element-0 message is
                                    // checked instead.
                                    PDMessage refSrc_cap = m_ObjPD2Helper.GetPDMsgFromList(objPDmessagelist, objValidateMsg, ObjActResetAMS.GlobalStIndex);
                                    
                                    if (refSrc_cap != null)
                                    {
                                        m_ObjPD2Helper.ValidatetFirstSourceCapTimer(refSrc_cap, firstSrcCapTimerTest); //Sent after tFirstSourceCap timer from the end of Reset message
                                    }
                                    else
                                    {
                                        m_ObjPD2Helper.ValidatetFirstSourceCapTimer(ACK_goodCRC, firstSrcCapTimerTest);
                                    }


                                    ///Test-2
                                    objValidateMsg = new ValidateMsgSeq(MsgType.Soft_Reset, true, 0, msgtype_sec: MsgTypeSec.StandardPowerDelivery);
                                    // The Soft_Reset search starts at the GoodCRC's index, so a
                                    // Soft_Reset earlier in the stream is never picked.
                                    PDMessage soft_Reset = m_ObjPD2Helper.objHelper.Get_PDMessage(objPDmessagelist, objValidateMsg, startIndex: Src_cap.ActualGlobalIndex);

                                    if (soft_Reset != null)
                                    {
                                        // Message ID checking is excluded at the Soft_Reset's
                                        // global index, with SkipCondition.IgnoreAll.
                                        ObjComValIgn = new ComValIgnMod(soft_Reset.ActualGlobalIndex, false, CommonValTypeEn.MessageIDCheck, SkipCondition.IgnoreAll);
                                        m_ObjPD2Helper.IgnoreList.Add(ObjComValIgn);

                                        // When the Soft_Reset belongs to an AMS, the GoodCRC
                                        // timestamp and start time checks are excluded for that
                                        // AMS. Unlike the First_Src_Cap AMS, its stop time check
                                        // stays active.
                                        AtomicMessageSequence srSoftReset = LibExtension.GetAMSForMsg(m_ObjConfHelp.StrmServ.GetAMSList_PortA, soft_Reset.ActualGlobalIndex, false);

                                        if (srSoftReset != null)
                                        {                                            
                                            ObjComValIgnMotifMsg = new ComValIgnMod(srSoftReset.AmsIndex, true, CommonValTypeEn.GoodCRCMsgtTimestamp, false, null, false, AMSName.DataReset, MsgType.Not_Supported, VDM_CMD.Reserved, VDM_CMD_Type.INIT);
                                            m_ObjPD2Helper.IgnoreList.Add(ObjComValIgnMotifMsg);

                                            ObjComValIgnMotifMsg = new ComValIgnMod(srSoftReset.AmsIndex, true, CommonValTypeEn.StartTime, false, null, false, AMSName.DataReset, MsgType.Not_Supported, VDM_CMD.Reserved, VDM_CMD_Type.INIT);
                                            m_ObjPD2Helper.IgnoreList.Add(ObjComValIgnMotifMsg);
                                        }

                                        SoftResetTimerTest.MapPacketDetails(soft_Reset, null, null);

                                        // Subtest #2 goes on only if the found message is a
                                        // Soft_Reset that came from the tester.
                                        if (soft_Reset.msgType == MsgType.Soft_Reset && soft_Reset.IsTesterMsg)
                                        {
                                            //Starts Desired AMS                                                                                    
                                            GetDesiredAMS_Param objAMSObj = new GetDesiredAMS_Param(AmsList_St, AmsList_SP, AMSName.RequestCaps, SOP_TYPE.SOP,
                                                                       false, isTimedOut: false, isCapidCheck: false);

                                            // The RequestCaps AMS is accepted with primary status
                                            // Reset and secondary status ExecutionCompleted. Its
                                            // name is checked again before any of its elements are
                                            // read.
                                            AtomicMessageSequence ObjAMS_Accept_Req = m_ObjPD2Helper.GetDesiredAMS(objAMSObj, false, 0, AMSStatus.Reset, false,
                                                amsStatus_Sec: AMSStatus_Secondary.ExecutionCompleted);

                                            if (ObjAMS_Accept_Req != null && ObjAMS_Accept_Req.m_AMSName == AMSName.RequestCaps)
                                            {
                                                // Element 0 must be an Accept; element 1 of the same
                                                // AMS is read later for subtest #3.
                                                int Accept_Id = ObjAMS_Accept_Req.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                                PDMessage Accept_tstr = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(Accept_Id);

                                                if (Accept_tstr != null)
                                                {
                                                    if (Accept_tstr.msgType == MsgType.Accept)
                                                    {
                                                        // The interval runs from the GoodCRC's stop time
                                                        // (held in Src_cap) to the Soft_Reset's start time,
                                                        // rounded to three decimals, whatever the variable
                                                        // names suggest. For example, a stop at 1.2004 and a
                                                        // start at 1.2151 give 0.0147, which rounds to
                                                        // 0.015. That passes only if it is strictly below
                                                        // refTime; a value equal to the limit fails.
                                                        double stopTimeSoftReset = Src_cap.dStopTime;
                                                        double sTimeAccept = soft_Reset.dStartTime;
                                                        double time = Math.Round((sTimeAccept - stopTimeSoftReset), 3);
                                                        // The limit is divided by 1000 and printed with an s
                                                        // suffix, so the compared times are treated as
                                                        // seconds.
                                                        double refTime = PDSpecLimits.tSoftReset_Max / 1000d;

                                                        if (time < refTime)
                                                        {
                                                            SoftResetTimerTest.UpdateTestResult(TestResult.Pass);
                                                            SoftResetTimerTest.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} sent {MsgType.Accept.DeclaredName()} message received within tSoftReset_Max {refTime.ToString("#0.####")}s.Protocol index #{Accept_tstr.ActualGlobalIndex}");
                                                        }
                                                        else
                                                        {
                                                            SoftResetTimerTest.UpdateTestResult(TestResult.Fail);
                                                            SoftResetTimerTest.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} sent {MsgType.Accept.DeclaredName()} message received not within tSoftReset_Max {refTime.ToString("#0.####")}s.Protocol index #{Accept_tstr.ActualGlobalIndex}");
                                                        }


                                                        //Test 3: tTypeCSinkWaitCap_Max timer check
                                                        int src_cap_Id = ObjAMS_Accept_Req.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                                        // Element 1 must exist, or the index throws, the
                                                        // outer catch logs the exception, and none of the
                                                        // three subtests is added. If the message is
                                                        // anything other than a Get_Source_Cap from the
                                                        // tester, subtest #3 gets no pass or fail here.
                                                        PDMessage ObjRec_Caps = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(src_cap_Id);

                                                        if (ObjRec_Caps != null)
                                                        {
                                                            tTypeCSinkWaitCap_MaxTest.MapPacketDetails(ObjRec_Caps, null, null);
                                                            if (ObjRec_Caps.msgType == MsgType.Get_Source_Cap && ObjRec_Caps.IsTesterMsg)
                                                            {
                                                                objValidateMsg = new ValidateMsgSeq(MsgType.GoodCRC, false, 0, msgtype_sec: MsgTypeSec.StandardPowerDelivery);

                                                                // Takes the first GoodCRC with the flag false after
                                                                // the Get_Source_Cap; the check below also requires
                                                                // that it did not come from the tester.
                                                                PDMessage ObjUUtGoodCRC = m_ObjPD2Helper.objHelper.Get_PDMessage(objPDmessagelist, objValidateMsg, startIndex: ObjRec_Caps.ActualGlobalIndex);

                                                                if (ObjUUtGoodCRC != null)
                                                                {
                                                                    if (ObjUUtGoodCRC.msgType == MsgType.GoodCRC && !ObjUUtGoodCRC.IsTesterMsg)
                                                                    {
                                                                        objValidateMsg = new ValidateMsgSeq(MsgType.Source_Capabilities, false, 0, msgtype_sec: MsgTypeSec.StandardPowerDelivery);
                                                                        // The Source_Capabilities search starts from the UUT
                                                                        // GoodCRC's index and must find a message not sent
                                                                        // by the tester.
                                                                        PDMessage Sorce_caps = m_ObjPD2Helper.objHelper.Get_PDMessage(objPDmessagelist, objValidateMsg, startIndex: ObjUUtGoodCRC.ActualGlobalIndex);
                                                                           if (Sorce_caps != null)
                                                                        {
                                                                            if (Sorce_caps.msgType == MsgType.Source_Capabilities && !Sorce_caps.IsTesterMsg)
                                                                            {
                                                                                // Times from the GoodCRC's stop to the
                                                                                // Source_Capabilities' start against a fixed 0.62,
                                                                                // and also requires message ID 1. For example, a
                                                                                // stop at 2.000 and a start at 2.3504 give 0.350,
                                                                                // which passes with msgID 1 but fails with msgID 0.
                                                                                stopTimeSoftReset = ObjUUtGoodCRC.dStopTime;
                                                                                sTimeAccept = Sorce_caps.dStartTime;
                                                                                time = Math.Round((sTimeAccept - stopTimeSoftReset), 3);
                                                                                refTime = 0.62;

                                                                                if (time < refTime && Sorce_caps.msgID == 1)
                                                                                {
                                                                                    tTypeCSinkWaitCap_MaxTest.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} sent Source_Cap message after Soft_Reset within tTypeCSinkWaitCap_Max {refTime.ToString("#0.####")}s.Protocol index #{Sorce_caps.ActualGlobalIndex}");
                                                                                    tTypeCSinkWaitCap_MaxTest.UpdateTestResult(TestResult.Pass);
                                                                                }
                                                                                else
                                                                                {
                                                                                    tTypeCSinkWaitCap_MaxTest.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} sent Source_Cap message after reset.But not within tTypeCSinkWaitCap_Max {refTime.ToString("#0.####")}s.Protocol index #{Sorce_caps.ActualGlobalIndex}");
                                                                                    tTypeCSinkWaitCap_MaxTest.UpdateTestResult(TestResult.Fail);
                                                                                }

                                                                            }
                                                                            else
                                                                            {
                                                                                tTypeCSinkWaitCap_MaxTest.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} sent incorrect message after reset.");
                                                                                tTypeCSinkWaitCap_MaxTest.UpdateTestResult(TestResult.Fail);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            tTypeCSinkWaitCap_MaxTest.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} not sent Source_Cap message after reset.");
                                                                            tTypeCSinkWaitCap_MaxTest.UpdateTestResult(TestResult.Fail);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        tTypeCSinkWaitCap_MaxTest.UpdateTestDesc($"UUT sent incorrect message after reset.");
                                                                        tTypeCSinkWaitCap_MaxTest.UpdateTestResult(TestResult.Fail);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    tTypeCSinkWaitCap_MaxTest.UpdateTestDesc($"UUT not sent GoodCRC message.");
                                                                    tTypeCSinkWaitCap_MaxTest.UpdateTestResult(TestResult.Fail);
                                                                }

                                                                tTypeCSinkWaitCap_MaxTest.UpdateTestDesc($"{OriginType.Mentor.DeclaredName()} sent {ObjRec_Caps.msgType.DeclaredName()} message at protocol index {ObjRec_Caps.ActualGlobalIndex}.");
                                                                tTypeCSinkWaitCap_MaxTest.UpdateTestResult(TestResult.Pass);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            tTypeCSinkWaitCap_MaxTest.UpdateTestDesc($"{OriginType.Mentor.DeclaredName()} not sent Accept message");
                                                            tTypeCSinkWaitCap_MaxTest.UpdateTestResult(TestResult.Fail);
                                                        }

                                                    }
                                                    else
                                                    {
                                                        SoftResetTimerTest.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} sent incorrect message.");
                                                        SoftResetTimerTest.UpdateTestResult(TestResult.Fail);
                                                    }
                                                }
                                                else
                                                {
                                                    SoftResetTimerTest.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} not sent {MsgType.Accept.DeclaredName()} message.");
                                                    SoftResetTimerTest.UpdateTestResult(TestResult.Fail);
                                                }
                                            }
                                            else
                                            {
                                                SoftResetTimerTest.UpdateTestResult(TestResult.Fail);
                                                SoftResetTimerTest.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to sent {AMSName.RequestCaps.DeclaredName()} AMS.");
                                            }
                                        }
                                        else
                                        {
                                            SoftResetTimerTest.UpdateTestResult(TestResult.Fail);
                                            SoftResetTimerTest.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} sent incorrect message.");
                                        }
                                    }
                                    else
                                    {
                                        SoftResetTimerTest.UpdateTestResult(TestResult.Fail);
                                        SoftResetTimerTest.UpdateTestDesc($"{OriginType.Mentor.DeclaredName()} not sent {MsgType.Soft_Reset.DeclaredName()} message.Please check Tester");
                                    }
                                }
                                else
                                {
                                    firstSrcCapTimerTest.UpdateTestDesc($"{OriginType.Mentor.DeclaredName()} not respond GoodCRC message.Please check Tester");
                                    firstSrcCapTimerTest.UpdateTestResult(TestResult.Fail);
                                }
                            }
                            else
                            {
                                firstSrcCapTimerTest.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} sent incorrect message.");
                                firstSrcCapTimerTest.UpdateTestResult(TestResult.Fail);
                            }
                        }
                        else
                        {
                            firstSrcCapTimerTest.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} is not initiated Source_Cap message.Please check UUT");
                            firstSrcCapTimerTest.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        // Unlike the other missing-message branches, this one records Error
                        // instead of Fail.
                        firstSrcCapTimerTest.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} is not initiated PDC message.Please check UUT");
                        firstSrcCapTimerTest.UpdateTestResult(TestResult.Error);
                    }

                }
                // Reached only when nothing in the try threw; an exception logs and skips all
                // three additions.
                AddTestResult(revTestResult, firstSrcCapTimerTest);
                AddTestResult(revTestResult, SoftResetTimerTest);
                AddTestResult(revTestResult, tTypeCSinkWaitCap_MaxTest);

            }
            catch (Exception ex)
            {
                // Logs at Debug level, with the current method name prefixed to the exception
                // text.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }

        }



        #region Helper Methods

        /// <summary>
        /// For Adding the Test case Objects into base Test result
        /// </summary>
        /// <param name="revTestResult"></param>
        /// <param name="valTestResult"></param>
        private void AddTestResult(PDTestResult revTestResult, PDTestResult valTestResult)
        {
            try
            {
                // A null parent or child, or a child still marked NotTested, is skipped, so
                // subtests that no check reached do not appear in the report.
                if (revTestResult != null)
                {
                    if (valTestResult != null && valTestResult.TestResult != TestResult.NotTested)
                        revTestResult.AddTest(valTestResult);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "AddTestResult()" + ex);
            }

        }

        #endregion

    }
}
