/*
 * Runs a USB PD 2.0 protocol check on a device acting as sink, with two paths chosen by IsFWImple.
 * On the non-firmware path, Configure builds a scripted message group whose entries suppress
 * PS_RDY and then starts capture. On the firmware path, Configure defers to the base class, and
 * Validate then walks each supported PD mode, locates a reference message sequence and passes its
 * start index to Validate_PSTransitionTimer_Timeout. That method checks the message type and the
 * Hard_Reset timing, and the outcomes are nested as PDTestResult entries under one top-level
 * result.
 */
using System;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;
using BeltaRex;
using NorveVo.AMS_validation;
using System.Collections.Generic;


namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_SNK_7_PSTransitionTimer_Timeout:USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Fixes the supported version to USB PD 2.0 and reads IsFWImple once from the firmware
        /// host. Configure and Validate both branch on this value, so it must be set before either
        /// runs.
        /// </summary>
        public TEST_PD_PROT_SNK_7_PSTransitionTimer_Timeout(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.USBPD2_0;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;

        }
        /// <summary>
        /// Returns false if building the group or the base call throws, because the exception is
        /// only logged. On the firmware path the status is set to true before base.Configure runs,
        /// and that call's return value is not used.
        /// </summary>
        public override bool Configure()
        {
            bool bConfigStatus = false;

            try
            {
                if (IsFWImple == true)
                {
                    bConfigStatus = true;
                    base.Configure();
                }
                else
                {
                    ConstructAfterPDCMessageGroup();

                    // Tester fields are reset to zeros through the helper before base.Configure
                    // runs.
                    TesterFields_Validation objTesterField = new TesterFields_Validation(0, 0, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(objTesterField);
                    //Calling base class Configure to Start Capture
                    bConfigStatus = base.Configure();
                }
            }
            catch (Exception exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }

            return bConfigStatus;
        }

        /// <summary>
        /// Builds the group as an ordered list of FwMsgCfg entries. Each entry is made by calling
        /// one m_objPDCtrl method and then copying whatever m_databuffer_PDC holds into that entry,
        /// so each AddRange must follow its own controller call and come before the next one.
        /// TxTimer and RxExpTimer are set per entry, the group ends up in MessageGroup_AfterPDC,
        /// and the method always returns true.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            FwMsgGrp MsgGrpRsp = new FwMsgGrp();
            MsgGrpRsp.cfgType = FwMsgCfgType.eCNT;
            // Tester communication is disabled while the controller calls below fill the buffer.
            // It is re-enabled only after the group has been stored.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;


            // The first entry carries the VCONN swap toggle-idle command with a TxTimer of 5, the
            // shortest in the group.
            FwMsgCfg objFwMsgCfg = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
            objFwMsgCfg.TxTimer = 5;
            m_ObjConfHelp.m_objPDCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.eVConnToggleIdle, false, false);
            objFwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            MsgGrpRsp.msgList.Add(objFwMsgCfg);

            // Not to send PS_RDY message
            FwMsgCfg objFwMsgCfg1 = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
            // The second and third entries both carry PS_RDY suppression settings. One uses
            // ConfigNotToSendPkt with Tx and Rx timers of 2000, and the other uses
            // CfgCnt_Not_To_Send_Packet with timers of 200. They sit in msgList in the order
            // added.
            m_ObjConfHelp.m_objPDCtrl.ConfigNotToSendPkt(true, MsgType.PS_RDY, VDM_CMD.eDPInvalidCommand, true);
            objFwMsgCfg1.TxTimer = 2000;
            objFwMsgCfg1.RxExpTimer = 2000;
            objFwMsgCfg1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);

            MsgGrpRsp.msgList.Add(objFwMsgCfg1);

            // Not to send PS_RDY message

            FwMsgCfg objFwMsgCfg2 = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
            m_ObjConfHelp.m_objPDCtrl.CfgCnt_Not_To_Send_Packet(0x01, MsgType.PS_RDY, VDM_CMD.eDPInvalidCommand, true);
            objFwMsgCfg2.TxTimer = 200;
            objFwMsgCfg2.RxExpTimer = 200;
            objFwMsgCfg2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            MsgGrpRsp.msgList.Add(objFwMsgCfg2);


            FwMsgCfg objFwMsgCfg3 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            // Sink transmit permission is turned off here and turned back on only near the end of
            // the group, after the CaptureStartPDCRdy entry.
            m_ObjConfHelp.m_objPDCtrl.Enable_Disable_SinkTxOK(false);
            objFwMsgCfg3.TxTimer = 1000;
            objFwMsgCfg3.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            MsgGrpRsp.msgList.Add(objFwMsgCfg3);


            FwMsgCfg objFwMsgCfg4 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            // Controller configuration is set twice in a row, first SrcOnlySinkOnly and then
            // DRD_USBCompliance, each as its own entry with a TxTimer of 500.
            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.SrcOnlySinkOnly);
            objFwMsgCfg4.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            objFwMsgCfg4.TxTimer = 500;
            MsgGrpRsp.msgList.Add(objFwMsgCfg4);


            FwMsgCfg objFwMsgCfg5 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
    
            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.DRD_USBCompliance);
            objFwMsgCfg5.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            objFwMsgCfg5.TxTimer = 500;
            MsgGrpRsp.msgList.Add(objFwMsgCfg5);


            // Send Source_Caps
            FwMsgCfg objFwMsgCfg6 = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);

            // By the time SetSourceCapabilities runs, the first source PDO is a fixed supply with
            // both its USB suspend and dual-role power bits false.
            m_ObjConfHelp.Src_PDO[0].supplyType = PowerSupplyType.Fixed;
            if (m_ObjConfHelp.m_iDualRolePower == 0)
                m_ObjConfHelp.Src_PDO[0].DualRolePowerbitSet = false;
            else
                m_ObjConfHelp.Src_PDO[0].DualRolePowerbitSet = true;
            m_ObjConfHelp.Src_PDO[0].USBSuspendedbitSet = false;
            m_ObjConfHelp.Src_PDO[0].DualRolePowerbitSet = false;
            // The numeric arguments go to SetSourceCapabilities unchanged. This is the only entry
            // built with its first FwMsgCfg flag true.
            m_ObjConfHelp.m_objPDCtrl.SetSourceCapabilities(m_ObjConfHelp.Src_PDO, 5, 0.1, 5, 2, 5, 3);
            objFwMsgCfg6.TxTimer = 500;

            objFwMsgCfg6.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            MsgGrpRsp.msgList.Add(objFwMsgCfg6);

            FwMsgCfg objFwMsgCfg9 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            // The CaptureStartPDCRdy entry follows Source_Capabilities and has both timers at 500.
            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.CaptureStartPDCRdy);
            objFwMsgCfg9.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            objFwMsgCfg9.RxExpTimer = 500;
            objFwMsgCfg9.TxTimer = 500;
            MsgGrpRsp.msgList.Add(objFwMsgCfg9);

            FwMsgCfg objFwMsgCfg10 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            m_ObjConfHelp.m_objPDCtrl.Enable_Disable_SinkTxOK(true);
            objFwMsgCfg10.TxTimer = 1000;
            objFwMsgCfg10.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            MsgGrpRsp.msgList.Add(objFwMsgCfg10);

            FwMsgCfg objFwMsgCfg11 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            objFwMsgCfg11.TxTimer = 2000;
            // The last entry holds an assertion timestamp marker (1, 1) with a TxTimer of 2000.
            // Validation later locates assertion packets through GetAssertionPacketStSpInd.
            m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
            objFwMsgCfg11.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            MsgGrpRsp.msgList.Add(objFwMsgCfg11);

            m_ObjConfHelp.MessageGroup_AfterPDC = MsgGrpRsp;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;

            return true;
        }

        /// <summary>
        /// Builds one top-level result. The return of base.Validate is not used, and on an
        /// exception PDRes is returned as filled so far. Only the firmware path adds per-mode
        /// sub-results.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult PDRes = new PDTestResult("PSTransitionTimer Timeout check", "");

            try
            {
                base.Validate();
                // A true return from Check_PC_CP_Assertion ends validation here, with PDRes as
                // that check left it.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(PDRes))
                {
                    //capture start failed, so no need to validate any further
                    return PDRes;
                }

                if (IsFWImple == true)
                {
                    ValidationChanges_FirmwareConfig(PDRes);
                }
            }
            catch (Exception exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }


            return PDRes;
        }

        /// <summary>
        /// For each supported PD mode, gets the AMS start and stop indexes and the assertion packet
        /// indexes, then looks for a PDSnk_Hard_Reset sequence under check ID 1. Modes without one
        /// add nothing to testResult. Modes with one always add a sub-result named after the mode's
        /// TestConditionName, holding the message check (#1) and delay check (#2).
        /// </summary>
        void ValidationChanges_FirmwareConfig(PDTestResult testResult)
        {
            // A Source_Capabilities ignore entry with index -1 is added once, before the loop. The
            // loop adds another one keyed to each matched reference sequence's AmsIndex.
            ComValIgnMod CompleteValIgnMod = new ComValIgnMod(-1, true, CommonValTypeEn.SourceCapabilitiesMessage, false, null, false, AMSName.None, MsgType.Vendor_Defined, VDM_CMD.eDPInvalidCommand,VDM_CMD_Type.eUndefined);
            m_ObjPD2Helper.IgnoreList.Add(CompleteValIgnMod);
            List<AtomicMessageSequence> APortAmsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
            Dictionary<int, PDModeDetails> objSupportedPDMode_dictionary = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;

            int StInd = 0;
            int SpInd = 0;
            PD_Spec_Revision m_PDRevisionId = PD_Spec_Revision.eDoNotConsider;

            // The dictionary is read by position, so its keys are expected to be 0 through
            // Count-1. A missing key throws KeyNotFoundException, which skips all remaining modes
            // and is logged by Validate's catch.
            for (int index = 0; index < objSupportedPDMode_dictionary.Count; index++)
            {
                StInd = -1;
                m_PDRevisionId = objSupportedPDMode_dictionary[index].rev;
                SpInd = -1;
                PDTestResult returnTestRes = new PDTestResult("", "");

                //Retriving AMS Index
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(index, out StInd, out SpInd, APortAmsList);
                List<PDMessage> ToalMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                int StAssertInd = 0;
                int SpAssertInd = 0;

                //Assertion Details
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(index, out StAssertInd, out SpAssertInd, ToalMsgList);
                returnTestRes.TestName = objSupportedPDMode_dictionary[index].TestConditionName;

                // Bundles the message list with this mode's assertion range and AMS range. Its
                // iStAmsList, iSPAmsList and msgList feed the lookups that follow.
                CurrentIterationDetails CurPDModeInd = new CurrentIterationDetails(ToalMsgList, StAssertInd, SpAssertInd, APortAmsList, StInd,
                                                                                    SpInd);

                //AMS Validation for AMS CheckID 1
                int CheckID = 1;
                int iMatchInStInd, iMatchInSpInd;
                AtomicMessageSequence amatchAMS = m_ObjPD2Helper.FindAMSForCheckID(returnTestRes, CheckID, CurPDModeInd, out iMatchInStInd, out iMatchInSpInd, AMSName.PDSnk_Hard_Reset);

                if (amatchAMS != null)
                {
                    PDTestResult ProtocolError_MsgRes = new PDTestResult(string.Format("{0} message check", MsgType.Power_Request.DeclaredName()), "TEST.PD.PROT.SNK.7#1");

                    PDTestResult ProtocolError_DelayRes = new PDTestResult("PSTransitionTimer timeout delay check", "TEST.PD.PROT.SNK.7#2");

                    // The reference sequence is first sought as HardReset_Host on SOP with ePass
                    // status arguments. If none is found, the search is retried on SOP_DPrime with
                    // AMSName.None.
                    GetDesiredAMS_Param param = new GetDesiredAMS_Param(CurPDModeInd.iStAmsList, CurPDModeInd.iSPAmsList, AMSName.HardReset_Host, SOP_TYPE.SOP,
                        false, false, false);
                    AtomicMessageSequence objAMS = m_ObjPD2Helper.GetDesiredAMS(param, true, 0, AMSStatus.ePass, true, true,
                        AMSStatus_Secondary.ePass);
                    if (objAMS == null)
                    {
                        param = new GetDesiredAMS_Param(CurPDModeInd.iStAmsList, CurPDModeInd.iSPAmsList, AMSName.None, SOP_TYPE.SOP_DPrime, false, false, false);
                        objAMS = m_ObjPD2Helper.GetDesiredAMS(param, true, 0, AMSStatus.ePass, true, true, AMSStatus_Secondary.ePass);
                    }

                    if (objAMS != null)
                    {
                        CompleteValIgnMod = new ComValIgnMod(objAMS.AmsIndex, true, CommonValTypeEn.SourceCapabilitiesMessage,false, null, false, AMSName.PDSnk_Hard_Reset, MsgType.Vendor_Defined, VDM_CMD.eDPInvalidCommand, VDM_CMD_Type.eUndefined);
                        m_ObjPD2Helper.IgnoreList.Add(CompleteValIgnMod);
                        // The first element's ObtainedPDMsgIndex becomes the index where the
                        // message search in Validate_PSTransitionTimer_Timeout starts.
                        int iAssertionStartIndex = objAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;


                        Validate_PSTransitionTimer_Timeout(CurPDModeInd.msgList, iAssertionStartIndex, ProtocolError_MsgRes, ProtocolError_DelayRes
                           , objSupportedPDMode_dictionary[index].rev);

                        // Only sub-results whose status is no longer Pending are attached. The
                        // timing method updates neither result when no Source_Capabilities is
                        // found. It also leaves the delay result untouched on the paths that mark
                        // the message check Incomplete or Fail early.
                        if (ProtocolError_MsgRes.TestResult != TestResult.Pending)
                            returnTestRes.AddTest(ProtocolError_MsgRes);

                        if (ProtocolError_DelayRes.TestResult != TestResult.Pending)
                            returnTestRes.AddTest(ProtocolError_DelayRes);

                    }
                    else
                    {
                        // Without a reference sequence the mode gets no message or delay checks,
                        // only this Incomplete description.
                        string strMsg = "Could not find expected message sequence";
                        returnTestRes.UpdateTestDesc(strMsg);
                        returnTestRes.UpdateTestResult(TestResult.Incomplete);
                    }

                    testResult.AddTest(returnTestRes);
                }
            }
        }




        /// <summary>
        /// Walks forward from stInd in a fixed chain. First comes the first SOP
        /// Source_Capabilities, then a following message found with the same Source_Capabilities
        /// criteria (SrcRespAccept). After that comes a message matched with Power_Request criteria
        /// (HM_ErrorRec), then one matched with Power_Accept criteria (objPDRequest). Each lookup
        /// starts one past the previous message's ActualGlobalIndex, and a missing link ends the
        /// chain with a status on requestMsgRes.
        /// </summary>
        void Validate_PSTransitionTimer_Timeout(List<PDMessage> msglist,int stInd, PDTestResult requestMsgRes, PDTestResult delayRes, PD_Spec_Revision specRev)
        {
            try
            {
                ValidateMsgSeq Validate_Message = new ValidateMsgSeq(MsgType.Source_Capabilities, true, 0, SOP_TYPE.SOP, stInd);
                PDMessage Power_Mgs = null;
                Power_Mgs = m_ObjPD2Helper.objHelper.Get_PDMessage(msglist, Validate_Message, SOP_TYPE.SOP, null, stInd);


                PDMessage SrcRespAccept = null;

                PDMessage HM_ErrorRec = null;

                if (Power_Mgs != null)
                {
                    int SnkDetectedAccept_Ind;
                    SrcRespAccept = m_ObjPD2Helper.GetPDMsgResponseFromList(msglist, Power_Mgs.ActualGlobalIndex + 1, Validate_Message, out SnkDetectedAccept_Ind);

                    ValidateMsgSeq ValMsg_HardReset = new ValidateMsgSeq(MsgType.Power_Request, false, 0, SOP_TYPE.SOP);

                    if (SrcRespAccept != null)
                    {
                        int SnkRspIndex;
                        HM_ErrorRec = m_ObjPD2Helper.GetPDMsgResponseFromList(msglist, SrcRespAccept.ActualGlobalIndex + 1, ValMsg_HardReset, out SnkRspIndex);

                        if (HM_ErrorRec != null)
                        {
                            ValidateMsgSeq Validate_Request = new ValidateMsgSeq(MsgType.Power_Accept, true, 0, SOP_TYPE.SOP);
                            PDMessage objPDRequest = null;
                            int iPowerRequestInd;
                            objPDRequest = m_ObjPD2Helper.GetPDMsgResponseFromList(msglist, HM_ErrorRec.ActualGlobalIndex + 1, Validate_Request, out iPowerRequestInd);

                            PDMessage AfterHardResetMsg = null;
                            // ActualGlobalIndex is used directly as a position in msglist. The
                            // message right after HM_ErrorRec is taken only when that position
                            // exists, and otherwise the message check becomes Incomplete.
                            if (msglist.Count > HM_ErrorRec.ActualGlobalIndex + 1)
                                AfterHardResetMsg = msglist[HM_ErrorRec.ActualGlobalIndex + 1];


                            if (AfterHardResetMsg != null)
                            {
                                // The message check inspects the type of SrcRespAccept, not
                                // HM_ErrorRec: Pass when it is Power_Request, Fail otherwise. It
                                // is settled before the delay check and does not depend on it.
                                if (SrcRespAccept.msgType == MsgType.Power_Request)
                                {
                                    requestMsgRes.UpdateTestResult(TestResult.Pass);
                                    requestMsgRes.UpdateTestDesc(String.Format("{0} sent {1} at protocol index {2}", OriginType.eDUT.DeclaredName(), SrcRespAccept.msgType.DeclaredName(), SrcRespAccept.ActualGlobalIndex));
                                }
                                else
                                {
                                    requestMsgRes.UpdateTestResult(TestResult.Fail);
                                    requestMsgRes.UpdateTestDesc(String.Format("{0} sent {1} instead of {2} message", OriginType.eDUT.DeclaredName(), SrcRespAccept.msgType.DeclaredName(), MsgType.Power_Request.DeclaredName()));
                                }
                        
                                if (objPDRequest != null)
                                {
                                    // The delay check requires objPDRequest to be a Hard_Reset.
                                    // Any other type fails, and the failure text reports
                                    // ActualGlobalIndex + 1 rather than the message's own index.
                                    if (objPDRequest.msgType == MsgType.Hard_Reset)
                                    {
                                        // The Hard_Reset is added to IgnoreList by its
                                        // ActualGlobalIndex before the timing is checked, so it is
                                        // registered even when the delay check fails.
                                        ComValIgnMod CompleteValIgnMod = new ComValIgnMod(objPDRequest.ActualGlobalIndex, false, CommonValTypeEn.HardResetMessage, false, null, false, AMSName.PDSnk_Hard_Reset, MsgType.Hard_Reset, VDM_CMD.eDPInvalidCommand, VDM_CMD_Type.eUndefined);
                                        m_ObjPD2Helper.IgnoreList.Add(CompleteValIgnMod);
                                        // Latency runs from the stop time of the message after
                                        // HM_ErrorRec to the start time of the Hard_Reset, and it
                                        // is compared against limits named in seconds. For
                                        // example, a stop at 1.200 and a start at 1.700 give
                                        // 0.500. That value is reported as 0.5 after rounding to
                                        // four places.
                                        double LatencyVal = objPDRequest.dStartTime - AfterHardResetMsg.dStopTime;
                                        // Both limits are inclusive, so a latency exactly equal to
                                        // the minimum or the maximum passes.
                                        if (LatencyVal<PDSpecLimits.tPSTransition_min_sec || LatencyVal > PDSpecLimits.tPSTransition_max_sec)
                                        {
                                            delayRes.UpdateTestResult(TestResult.Fail);
                                            delayRes.UpdateTestDesc(String.Format("{0} is not detected between tPSTransition min and max[450ms ~ 550ms] at protocol index {1}",
                                           MsgType.Hard_Reset.DeclaredName(), objPDRequest.MsgInd));
                                        }
                                        else
                                        {
                                            delayRes.UpdateTestDesc(String.Format("{0} is detected within {1}s at protocol index {2}", MsgType.Hard_Reset.DeclaredName(),
                                                                               Math.Round((objPDRequest.dStartTime - AfterHardResetMsg.dStopTime), 4).ToString(),
                                                                               objPDRequest.MsgInd));
                                            delayRes.UpdateTestResult(TestResult.Pass);
                                        }
                                    }
                                    else
                                    {
                                        // The message found after HM_ErrorRec is something other
                                        // than Hard_Reset, so the delay check fails even when the
                                        // message check passed.
                                        delayRes.UpdateTestResult(TestResult.Fail);
                                        string strMsgComplete = string.Format("Unexpected message received at protocol index {0}",objPDRequest.ActualGlobalIndex+1);
                                        delayRes.UpdateTestDesc(strMsgComplete);
                                    }
                                }
                                else
                                {
                                    // No message matched the Power_Accept criteria after
                                    // HM_ErrorRec. The delay check fails, and the text names
                                    // HM_ErrorRec's type and index.
                                    delayRes.UpdateTestResult(TestResult.Fail);
                                    string strMsgComplete = string.Format("{0} failed to send {1} after {2} at protocol index {3}",OriginType.eDUT.DeclaredName(),MsgType.Hard_Reset.DeclaredName(),HM_ErrorRec.msgType.DeclaredName(),
                                                                            HM_ErrorRec.ActualGlobalIndex);
                                    delayRes.UpdateTestDesc(strMsgComplete);
                                }
                            }
                            else
                            {
                                // The message check becomes Incomplete when the list ends right
                                // after HM_ErrorRec. The delay result is not touched here.
                                requestMsgRes.UpdateTestResult(TestResult.Incomplete);
                                requestMsgRes.UpdateTestDesc(String.Format("{0} respond not found for {1} at protocol index {2}",MsgType.GoodCRC.DeclaredName(), HM_ErrorRec.msgType.DeclaredName(), HM_ErrorRec.ActualGlobalIndex));
                            }
                        }
                        else
                        {
                            // No message matched the Power_Request criteria after SrcRespAccept.
                            // Only the message check is marked, as Incomplete.
                            requestMsgRes.UpdateTestResult(TestResult.Incomplete);
                            requestMsgRes.UpdateTestDesc(String.Format("{0} failed to send {1} message after DUT's request at protocol index {2}", OriginType.eTester.DeclaredName(), MsgType.Power_Accept.DeclaredName(), SrcRespAccept.ActualGlobalIndex));
                        }

                    }
                    else
                    {
                        // A missing message after Source_Capabilities marks the message check Fail
                        // rather than Incomplete. The delay result stays untouched.
                        requestMsgRes.UpdateTestResult(TestResult.Fail);
                        requestMsgRes.UpdateTestDesc(String.Format("{0} failed to initiate {1} message after {2} at protocol index {3}", OriginType.eDUT.DeclaredName(),
                            MsgType.Power_Request.DeclaredName(), Power_Mgs.msgType.DeclaredName(), Power_Mgs.ActualGlobalIndex));
                    }
                }


            }
            catch (Exception exp)
            {
                // Any exception is only logged. Both results keep whatever status they had reached
                // before it was thrown.
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }

        }

    }
}
