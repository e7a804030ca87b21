/*
 * Runs a USB PD source cable-type detection test. It checks that the unit under test does not
 * advertise more than 3 A or 20 V (21 V for augmented PDOs) unless a UUT-initiated SOP' Discover
 * Identity comes first, across three cable scenarios. When the test is not firmware-implemented,
 * ConstructAfterPDCMessageGroup queues cable VDM responses, port resets, a request and a TVS wait
 * into the config helper's shared message groups before base Configure runs. Validate gates on the
 * VIF captive-cable field, adds ignore rules and runs the common PC/CP check. Firmware-implemented
 * runs then walk every PD mode and, for each mode, three assertions that check tFirstSourceCap,
 * the VIF PDOs and the Source_Capabilities against the preceding SOP' Discover Identity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using TestCaseHelper;
using AppFrameWork;
using System.ComponentModel;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_SRC_3_13_Cable_Type_Detection : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Fixes the supported mode to PD3 and reads IsFWImple once, at construction. Configure and
        /// Validate both branch on that flag, so they take matching paths.
        /// </summary>
        public TEST_PD_PROT_SRC_3_13_Cable_Type_Detection(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Builds the tester-side message script for the three cable scenarios by appending to
        /// MessageGroup_Before_BU and MessageGroup_AfterPDC on the config helper. Returns true only
        /// when something was queued. For a CableMux DUT it returns false, so the non-firmware
        /// Configure path then skips base.Configure.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool bRetVal = false;
            // Tester communication is turned off while packets are packed through m_objPDCtrl and
            // turned back on just before returning, on both the CableMux and the normal path.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            if (ModuleHelper.DUTType_P1 != USBPDDeviceType.CableMux) // For cable Mux it is not needed.
            {
                // These starting values are overwritten in pass 0. Pass 2 sets neither of them, so
                // it reuses the values left by pass 1.
                Cable_VBUS_Current eCurrent = Cable_VBUS_Current.Rd_5k_Ra_67_146_CurrentMax3A;
                Max_VBUS_Vlt_VDM_V2 eMaxVBUSVoltage = Max_VBUS_Vlt_VDM_V2.MaxVBUPVoltage_ID_Cmd_Rsp_20V;
                // A single Request packet is built here, and the same instance is appended to the
                // after-PDC group in each of the three passes.
                FwMsgCfg objPDCDisAfterCable = new FwMsgCfg(false, false, SOP_TYPE.SOP_Packet, true);
                {
                    RequestMessage reqMsg = new RequestMessage(false);
                    // RequestPacketSetting packs this request into m_databuffer_PDC. The payload
                    // is copied from that buffer straight afterwards, so the packing call must
                    // come before the AddRange.
                    reqMsg.AddFixedVariableRequestDataObj(10, 10, 1, false, true, false, false, false, false);
                    this.m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting(USbRegCode.USBPDService_Phy1_2, Request_Cfg_Type.Request_Vbus_Variable_Interface, reqMsg, 3);
                    objPDCDisAfterCable.TxTimer = 500;
                    objPDCDisAfterCable.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                }

                // Each pass appends to the shared MessageGroup_AfterPDC, so the entries of all
                // three passes end up in one list, in pass order. Assertions 1 to 3 in
                // ValidationChanges_FirmwareConfig check these scenarios in the same order.
                for (int innerCounter = 0; innerCounter < 3; innerCounter++)
                {
                    if (innerCounter == 0)
                    {
                        // Pass 0 uses a 3 A cable with the 2 V to 6 V voltage option. Its SOP' VDM
                        // responses go into the before-bring-up group, so they are in place for
                        // the first attach rather than after a reset.
                        eMaxVBUSVoltage = Max_VBUS_Vlt_VDM_V2.MaxVBUPVoltage_2V_From_2V_To_6V;
                        eCurrent = Cable_VBUS_Current.Rd_5k_Ra_67_146_CurrentMax3A;
                        #region Add SOP + SOP`,If Captive Cable Then SOP 
                        FwMsgGrp objMsgGrpBeforeBU = this.m_ObjConfHelp.MessageGroup_Before_BU;
                        BindingList<FwMsgCfg> bindingListSopSopVDMComamnd = this.m_ObjConfHelp.ConfigureVDM(SOP_TYPE.SOP_Prime_Packet, eCurrent, eMaxVBUSVoltage);
                        for (int vdmCounter = 0; vdmCounter < bindingListSopSopVDMComamnd.Count; vdmCounter++)
                        {
                            objMsgGrpBeforeBU.msgList.Add(bindingListSopSopVDMComamnd[vdmCounter]);
                        }
                        #endregion
                        FwMsgGrp objMsgGrpAfterPDC = this.m_ObjConfHelp.MessageGroup_AfterPDC;
                        // After the first contract the port is reset, returned to normal mode and
                        // sent the request. The TVS waiting state then closes the pass, using the
                        // spec PDC Tx timer as its second timing value.
                        FwMsgCfg objPD2ResetOnePort = this.m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.ResetModePortA, false, false, SOP_TYPE.SOP_Packet, true, 500, 500);
                        objMsgGrpAfterPDC.msgList.Add(objPD2ResetOnePort);
                        FwMsgCfg objPD2EnableOnePort = this.m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.NormalMode, false, false, SOP_TYPE.SOP_Packet, true, 500, 500);
                        objMsgGrpAfterPDC.msgList.Add(objPD2EnableOnePort);
                        objMsgGrpAfterPDC.msgList.Add(objPDCDisAfterCable);
                        FwMsgCfg objTvsConfigOnePort = this.m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.TVSWaitingState, false, false, SOP_TYPE.SOP_Packet, true, 1000, PDSpecLimits.PDTestPdcTxTimer);
                        objMsgGrpAfterPDC.msgList.Add(objTvsConfigOnePort);
                    }
                    else if (innerCounter == 1)
                    {
                        // Pass 1 switches to a 5 A e-marked cable reporting 20 V. Here the SOP'
                        // VDM responses are queued after the port reset and before normal mode is
                        // restored.
                        eMaxVBUSVoltage = Max_VBUS_Vlt_VDM_V2.MaxVBUPVoltage_ID_Cmd_Rsp_20V;
                        eCurrent = Cable_VBUS_Current.Cable5aEmarked;
                        #region Add SOP + SOP`
                        FwMsgGrp objMsgGrpAfterPDC = this.m_ObjConfHelp.MessageGroup_AfterPDC;
                        FwMsgCfg objPD2ResetOnePort = this.m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.ResetModePortA, false, false, SOP_TYPE.SOP_Packet, true, 500, 500);
                        objMsgGrpAfterPDC.msgList.Add(objPD2ResetOnePort);
                        BindingList<FwMsgCfg> bindingListSopSopVDMComamnd = this.m_ObjConfHelp.ConfigureVDM(SOP_TYPE.SOP_Prime_Packet, eCurrent, eMaxVBUSVoltage);
                        for (int vdmCounter = 0; vdmCounter < bindingListSopSopVDMComamnd.Count; vdmCounter++)
                        {
                            objMsgGrpAfterPDC.msgList.Add(bindingListSopSopVDMComamnd[vdmCounter]);
                        }
                        FwMsgCfg objPD2EnableOnePort = this.m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.NormalMode, false, false, SOP_TYPE.SOP_Packet, true, 500, 500);
                        objMsgGrpAfterPDC.msgList.Add(objPD2EnableOnePort);
                        objMsgGrpAfterPDC.msgList.Add(objPDCDisAfterCable);
                        FwMsgCfg objTvsConfigOnePort = this.m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.TVSWaitingState, false, false, SOP_TYPE.SOP_Packet, true, 1000, PDSpecLimits.PDTestPdcTxTimer);
                        objMsgGrpAfterPDC.msgList.Add(objTvsConfigOnePort);
                        #endregion
                    }
                    else
                    {
                        #region Add SOP + SOP` + SOP``,If Captive Cable SOP
                        FwMsgGrp objMsgGrpAfterPDC = this.m_ObjConfHelp.MessageGroup_AfterPDC;
                        // Pass 2 resets with shorter 100/100 timings than the 500/500 used by the
                        // earlier passes.
                        FwMsgCfg objPD2ResetOnePort = this.m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.ResetModePortA, false, false, SOP_TYPE.SOP_Packet, true, 100, 100);
                        objMsgGrpAfterPDC.msgList.Add(objPD2ResetOnePort);
                        // These VDMs are configured for SOP rather than SOP'. They are built with
                        // the 5 A e-marked and 20 V values carried over from pass 1.
                        BindingList<FwMsgCfg> bindingListSopSopVDMComamnd = this.m_ObjConfHelp.ConfigureVDM(SOP_TYPE.SOP_Packet, eCurrent, eMaxVBUSVoltage);
                        for (int vdmCounter = 0; vdmCounter < bindingListSopSopVDMComamnd.Count; vdmCounter++)
                        {
                            objMsgGrpAfterPDC.msgList.Add(bindingListSopSopVDMComamnd[vdmCounter]);
                        }
                        FwMsgCfg objCableEmulationC2 = new FwMsgCfg(false, false, SOP_TYPE.SOP_Packet, true);
                        {
                            // Config_CableEmulation(false, false) writes its command into
                            // m_databuffer_PDC, which is copied into its own packet before the
                            // next controller call reuses the buffer.
                            this.m_ObjConfHelp.m_objPDCtrl.Config_CableEmulation(false, false);
                            objCableEmulationC2.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        }
                        objMsgGrpAfterPDC.msgList.Add(objCableEmulationC2);
                        FwMsgCfg objCaptiveCable = new FwMsgCfg(false, false, SOP_TYPE.SOP_Packet, true);
                        {
                            // The packed OnlyA_SOP_SOPDoublePrime controller configuration is
                            // queued after cable emulation is turned off and before the port
                            // returns to normal mode.
                            this.m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.OnlyA_SOP_SOPDoublePrime);
                            objCaptiveCable.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        }
                        objMsgGrpAfterPDC.msgList.Add(objCaptiveCable);
                        FwMsgCfg objPD2EnableOnePort = this.m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.NormalMode, false, false, SOP_TYPE.SOP_Packet, true, 500, 500);
                        objMsgGrpAfterPDC.msgList.Add(objPD2EnableOnePort);
                        objMsgGrpAfterPDC.msgList.Add(objPDCDisAfterCable);
                        FwMsgCfg objTvsConfigOnePort = this.m_ObjConfHelp.ConfigureNonPDMessages(ControllerConfigEnum.TVSWaitingState, false, false, SOP_TYPE.SOP_Packet, true, 1000, PDSpecLimits.PDTestPdcTxTimer);
                        objMsgGrpAfterPDC.msgList.Add(objTvsConfigOnePort);
                        #endregion
                    }

                }
                // This is reached only on the non-CableMux path, after all three passes have been
                // queued.
                bRetVal = true;
            }
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            return bRetVal;
        }
        #region DefaultOverrideMethods
        /// <summary>
        /// Checks the VIF CaptiveCable field before any setup. Only PPValid continues to the base
        /// pre-configuration. Any other value marks the test Untested, and a missing field marks it
        /// Failed. In those cases, and on an exception, false is returned.
        /// </summary>
        public override bool PreConfigure()
        {
            bool bretVal = false;
            try
            {
                Status? captiveCableStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CaptiveCable);
                if (captiveCableStatus.HasValue)
                {
                    // Any value other than PPValid is treated as a captive cable, and the test is
                    // not run.
                    if (captiveCableStatus == Status.PPValid)
                    {
                        bretVal = base.PreConfigure();
                    }
                    else
                    {
                        this.ObjTestCaseDetails.TestResultObject.UpdateTestDesc(string.Format("This test case cannot run in captive cable."));
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Untested);
                    }
                }
                else
                {
                    this.ObjTestCaseDetails.TestResultObject.UpdateTestDesc(string.Format("{0} field is missing in VIF", USB_PD_Module_C2_Enums.CaptiveCable.DeclaredName()));
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Failed);
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return bretVal;
        }
        /// <summary>
        /// Chooses the bring-up procedure from IsFWImple. On the firmware path the result is true
        /// whatever base.Configure returns, and no message groups are built. On the other path
        /// base.Configure runs only if ConstructAfterPDCMessageGroup returned true.
        /// </summary>
        public override bool Configure()
        {
            bool blretVal = false;
            try
            {
                if (IsFWImple)
                {
                    blretVal = true;
                    objBringUp.SetBringUp_ForConfiguration = BringUpProcedure.Attach_P1; ;
                    base.Configure();
                }
                else
                {
                    // The non-firmware path uses the Attach_P1_PC bring-up so that the queued
                    // after-PDC group is played.
                    objBringUp.SetBringUp_ForConfiguration = BringUpProcedure.Attach_P1_PC;
                    if (this.ConstructAfterPDCMessageGroup())
                    {
                        blretVal = base.Configure();
                    }
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return blretVal;
        }
        /// <summary>
        /// Applies the same CaptiveCable gate as PreConfigure, this time to the returned result.
        /// Ignore rules are added after base.Validate and before the PC/CP assertion check reads
        /// them. The per-mode assertions run only for firmware-implemented tests, and an exception
        /// leaves the result as built so far.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult revTestResult = new PDTestResult("Validate Cable Type Detection", "");
            try
            {
                Status? captiveCableStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CaptiveCable);
                if (captiveCableStatus.HasValue)
                {
                    if (captiveCableStatus == Status.PPValid)
                    {
                        // PreVal registers step IDs for every PD mode before base.Validate runs.
                        if (IsFWImple)
                            PreVal();

                        base.Validate();

                        //Ignore validation if message in tester move msg list at Wrong Time
                        ComValIgnMod comValIgnmod = new ComValIgnMod(-1, false, CommonValTypeEn.TestNodeUnexpectedMsg, false, null, false,
                            AMSName.ExitMode, MsgType.VDM, VDM_CMD.ExitMode, VDM_CMD_Type.Initiator);
                        // With index -1 and the AMS name ExitMode, this rule skips a tester-node
                        // unexpected Exit Mode VDM initiator anywhere in the capture.
                        m_ObjPD2Helper.IgnoreList.Add(comValIgnmod);

                        // A UUT-initiated Exit Mode inside a CableDiscoverID AMS is not reported
                        // as a wrong message.
                        comValIgnmod = new ComValIgnMod(-1, true, CommonValTypeEn.UUTSentWrongMsg, false, null, false,
                            AMSName.CableDiscoverID, MsgType.VDM, VDM_CMD.ExitMode, VDM_CMD_Type.Initiator);
                        m_ObjPD2Helper.IgnoreList.Add(comValIgnmod);

                        comValIgnmod = new ComValIgnMod(false, true, CommonValTypeEn.UUTSentUnexpectedMsg, null);
                        m_ObjPD2Helper.IgnoreList.Add(comValIgnmod);

                        // A true return from the common PC/CP check ends validation at once with
                        // that result, so the firmware assertions below are skipped.
                        if (m_ObjPD2Helper.Check_PC_CP_Assertion(revTestResult))
                        {
                            return revTestResult;
                        }
                        #region Validate The Assertion
                        // Non-firmware runs are judged only by base.Validate and the common PC/CP
                        // check above.
                        if (IsFWImple)
                        {
                            ValidationChanges_FirmwareConfig(revTestResult);
                        }
                        #endregion
                    }
                    else
                    {
                        revTestResult.UpdateTestDesc(string.Format("This test case cannot run in captive cable."));
                        revTestResult.UpdateTestResult(TestResult.Untested);
                    }
                }
                else
                {
                    revTestResult.UpdateTestResult(TestResult.Failed);
                    revTestResult.UpdateTestDesc(string.Format("{0} field is missing in VIF", USB_PD_Module_C2_Enums.CaptiveCable.DeclaredName()));
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return revTestResult;

        }

        /// <summary>
        /// For each supported PD mode, narrows the port A AMS and message streams to that mode's
        /// window. It runs the three assertions in order and adds one child result per mode, named
        /// after the mode's test condition, to baseTestResult.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(PDTestResult baseTestResult)
        {
            try
            {
                // pdmCounter is the position in this list, not the dictionary key, and that
                // position is what GetAMSStSpInd and GetAssertionPacketStSpInd receive as the mode
                // index.
                List<KeyValuePair<int, PDModeDetails>> listPDMKeyValue = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                for (int pdmCounter = 0; pdmCounter < listPDMKeyValue.Count; pdmCounter++)
                {
                    PDTestResult revTestResult = new PDTestResult("PD3 Mode", "");
                    revTestResult.TestName = listPDMKeyValue[pdmCounter].Value.TestConditionName;

                    int iOccur = 0;


                    List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                    List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int iStAmsList = -1;
                    int iSPAmsList = -1;
                    // The start and stop indices bound both the AMS search and the packet search
                    // to the current mode's part of the capture.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(pdmCounter, out iStAmsList, out iSPAmsList, amsList);

                    int iStmsgList, iSPmsgList;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(pdmCounter, out iStmsgList, out iSPmsgList, msgList);

                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(msgList, iStmsgList, iSPmsgList, amsList,
                                                                                                                iStAmsList, iSPAmsList);
                    bool proceedNxtitr = true;
                    // Trace of the loop. Assertion 0 runs with iOccur 0 and index 1, and assertion
                    // 1 runs with iOccur 1 and index 2. Assertion 2 runs with iOccur 2, because
                    // iOccur was incremented twice, with isThirdAssertion true and index 3.
                    for (int assertion = 0; assertion < 3; assertion++)
                    {
                        if (assertion == 0 || assertion == 1)
                        {
                            ValidateAssertionFwCfg(revTestResult, iOccur, false, assertion + 1, objCurrentIterationDetail, ref proceedNxtitr, listPDMKeyValue[pdmCounter].Value.rev);
                            iOccur++;
                        }
                        else
                        {
                            ValidateAssertionFwCfg(revTestResult, iOccur, true, assertion + 1, objCurrentIterationDetail, ref proceedNxtitr, listPDMKeyValue[pdmCounter].Value.rev);
                        }

                        if(!proceedNxtitr)
                        {
                            break;
                        }
                    }
                    // The mode result is added even if some assertions failed or were skipped.
                    baseTestResult.AddTest(revTestResult);
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// Registers step ID "1,2" under each PD mode key in the test step metadata. Validate calls
        /// it only for firmware-implemented runs.
        /// </summary>
        public void PreVal()
        {
            try
            {
                foreach (var item in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(item.Key, new PDMStepID("1,2"));
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
        /// <summary>
        /// Checks one scenario in four steps. It finds the iOccur-th initial AMS, checks
        /// tFirstSourceCap on its first message and the VIF PDOs, and checks that the UUT's
        /// Source_Capabilities stays within cable limits. For the first two scenarios it also
        /// checks the tester's SOP' Discover Identity Ack. Two child results, PDO check then timer
        /// check, are always added to revTestResult, unless an exception is thrown first.
        /// </summary>
        private void ValidateAssertionFwCfg(PDTestResult revTestResult, int iOccur, bool isThirdAssertion, int assertionIndex, CurrentIterationDetails objCurrentIterationDetail, ref bool isProceedNxtitr, PD_Spec_Revision rev)
        {
            try
            {
                PDTestResult srcCapTstResult = new PDTestResult("Source_Cap PDO check", string.Format("TEST.PD.PROT.SRC3.13#{0}", assertionIndex));
                // The timer assertion ID follows assertionIndex: 1 gives #4, 2 gives #5 and 3
                // gives #6.
                PDTestResult tFirstSourceCapTestResult = new PDTestResult("tFirstSourceCap timer check", "TEST.PD.PROT.SRC.3#4");
                if (assertionIndex == 2)
                {
                    tFirstSourceCapTestResult = new PDTestResult("tFirstSourceCap timer check", "TEST.PD.PROT.SRC.3#5");
                }
                else if (assertionIndex == 3)
                {
                    tFirstSourceCapTestResult = new PDTestResult("tFirstSourceCap timer check", "TEST.PD.PROT.SRC.3#6");
                }
                // intIndex is iOccur + 1 for iOccur 0, 1 or 2, so it gives the 1-based occurrence
                // of the initial AMS to look for.
                int intIndex = 1;
                if (iOccur == 1)
                {
                    intIndex = 2;
                }
                else if (iOccur == 2)
                {
                    intIndex = 3;
                }
                int iSt;
                int iSP;
                AtomicMessageSequence atomicSeq = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, intIndex, objCurrentIterationDetail, out iSt, out iSP, AMSName.AtomicMsgSeqInit);
                if (atomicSeq != null && atomicSeq.m_AMSName == AMSName.AtomicMsgSeqInit)
                {
                    // Timing is measured on the element's FirstObtainedPDMsgIndex, while the
                    // Source_Cap content check below uses ObtainedPDMsgIndex.
                    var GlblStIndex = atomicSeq.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                    PDMessage sourceCapMessage = this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(GlblStIndex);
                    m_ObjPD2Helper.ValidatetFirstSourceCapTimer(sourceCapMessage, tFirstSourceCapTestResult);
                    if (atomicSeq.AMSCompletionStatus != AMSStatus.AMS_Complete)
                    {
                        // This means After Source Cap the PC IS potentially initiating and pdc is getting enabled!
                        // And hence The AMS if not complete and we found the potential Discover_Identity Sent By UUT to be the fron of this AMS which causes wrongly  flagging the Test
                        //Hence try to refind a new AMS.
                        GetDesiredAMS_Param objAmsdesired = new GetDesiredAMS_Param(atomicSeq.AmsIndex, objCurrentIterationDetail.iSPAmsList, AMSName.AtomicMsgSeqInit, SOP_TYPE.SOP_Packet, false, false, false);
                        // The search for a complete AMS starts at the incomplete AMS's own index
                        // and runs to the mode's stop index. If none is found, the PDO result is
                        // set to Failed, but the steps below still run on the incomplete AMS.
                        AtomicMessageSequence objTempAMS = m_ObjPD2Helper.GetDesiredAMS(objAmsdesired, false, 0, AMSStatus.AMS_Complete,
                        true, true, AMSStatus_Secondary.AMS_Complete);
                        if (objTempAMS != null)
                        {
                            atomicSeq = objTempAMS;
                        }
                        else
                        {
                            srcCapTstResult.UpdateTestDesc("PDC AMS is incomplete.Check the capture and confirm failure");
                            srcCapTstResult.UpdateTestResult(TestResult.Failed);
                        }
                    }

                    // PDO and invariant findings from the VIF comparison are written into the
                    // timer result, not the Source_Cap result.
                    CheckVIFPDO_WithSourceCap(tFirstSourceCapTestResult, objCurrentIterationDetail, iOccur, rev);

                    int ObtIndSourCap = atomicSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage msgSorCap = this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(ObtIndSourCap);
                    if (msgSorCap != null)
                    {
                        // Only a Source_Cap sent by the UUT counts. A tester message, or any other
                        // message type, fails the assertion.
                        if (msgSorCap.msgType == MsgType.SourceCap && msgSorCap.IsTesterMsg == false)
                        {
                            ComValIgnMod comValIgnmod = null;
                            // For the second and third scenarios, UUT timing errors at this
                            // Source_Cap's global index are added to the ignore list.
                            if (iOccur != 0)
                            {
                                comValIgnmod = new ComValIgnMod(msgSorCap.ActualGlobalIndex, false, CommonValTypeEn.InValidUUTTimingValue, SkipCondition.None);
                                m_ObjPD2Helper.IgnoreList.Add(comValIgnmod);
                            }
                            // Set as a provisional pass. The cable-limit check and the Discover
                            // Identity checks below may then set a different result.
                            srcCapTstResult.UpdateTestDesc(string.Format("{0} sent {1} message at Protocol index {2}.", OriginType.UUT.DeclaredName(), msgSorCap.msgType.DeclaredName(), msgSorCap.ActualGlobalIndex));
                            srcCapTstResult.UpdateTestResult(TestResult.Passed);
                            AtomicMessageSequence discoverIDAms = null;
                            bool SrcCapValidation = ValidateSourceCapabilities(srcCapTstResult, msgSorCap, objCurrentIterationDetail, ref discoverIDAms);

                            #region Source Disable And Wait
                            if (SrcCapValidation == true)
                            {

                                #region Source Goes To No Supply State
                                // When the DiscoverID AMS found before the Source_Cap is missing
                                // or not on SOP', no further check runs and the provisional pass
                                // stands.
                                if (discoverIDAms != null && discoverIDAms.m_AMSName == AMSName.DiscoverID && discoverIDAms.SopType == SOP_TYPE.SOP_Prime_Packet)
                                {

                                    // In the third scenario only the limits matter. The Discover
                                    // Identity response is not inspected, and Exit Mode from the
                                    // UUT is ignored around the cable discovery.
                                    if (isThirdAssertion)
                                    {
                                        srcCapTstResult.UpdateTestDesc(string.Format("{0} {1} message offering current < 3A or voltage <20V.", OriginType.UUT.DeclaredName(), msgSorCap.msgType.DeclaredName()));
                                        srcCapTstResult.UpdateTestResult(TestResult.Passed);
                                        comValIgnmod = new ComValIgnMod(discoverIDAms.AmsIndex, true, CommonValTypeEn.UUTSentWrongMsg, false, null, false,
                                            AMSName.ExitMode, MsgType.VDM, VDM_CMD.ExitMode, VDM_CMD_Type.Initiator);
                                        m_ObjPD2Helper.IgnoreList.Add(comValIgnmod);
                                        // The search for an incomplete CableDiscoverID AMS on SOP'
                                        // covers the whole mode window, not only the AMSs before
                                        // the Source_Cap.
                                        GetDesiredAMS_Param objAmsdesired = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.CableDiscoverID, SOP_TYPE.SOP_Prime_Packet,
                                                                                                                           false, false, false);
                                        AtomicMessageSequence objTempAMSDIS = m_ObjPD2Helper.GetDesiredAMS(objAmsdesired, false, 0, AMSStatus.AMS_Incomplete, true, true, AMSStatus_Secondary.AMS_Complete);
                                        if (objTempAMSDIS != null)
                                        {
                                            comValIgnmod = new ComValIgnMod(objTempAMSDIS.AmsIndex, true, CommonValTypeEn.UUTSentWrongMsg, false, null, false,
                                                AMSName.ExitMode, MsgType.VDM, VDM_CMD.ExitMode, VDM_CMD_Type.Initiator);
                                            m_ObjPD2Helper.IgnoreList.Add(comValIgnmod);
                                        }
                                    }
                                    else
                                    {
                                        // Element 1 of the DiscoverID AMS is where the tester's
                                        // response is expected. With only the request present, the
                                        // result is Incomplete.
                                        if (discoverIDAms.ExpAMS.AmsElement.Count > 1)
                                        {
                                            int index = discoverIDAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                            // A message index of 0 or below is treated as no
                                            // response, so the caption says that the tester failed
                                            // to respond.
                                            PDMessage pDMessage = index > 0 ? this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(index) : null;
                                            string strCaption = pDMessage != null ? string.Format("{0} respond {1} to {2} message at protocol index {3}.", OriginType.Tester.DeclaredName(), pDMessage.vdmCmdType.DeclaredName(), pDMessage.vdmCmd.DeclaredName(), pDMessage.ActualGlobalIndex) : string.Format("{0} failed to respond {1} message.", OriginType.Tester.DeclaredName(), VDM_CMD.DiscoverIdentity.DeclaredName());
                                            if (pDMessage != null && pDMessage.vdmCmd == VDM_CMD.DiscoverIdentity
                                                   && pDMessage.vdmCmdType == VDM_CMD_Type.Ack)
                                            {
                                                // The VDM field check runs only for an Ack, which
                                                // means only in the first two scenarios, because the
                                                // third takes the branch above.
                                                ValidateVDM_Field(srcCapTstResult, pDMessage, iOccur);
                                                srcCapTstResult.UpdateTestDesc(strCaption);
                                                srcCapTstResult.UpdateTestResult(TestResult.Passed);
                                            }
                                            else if (pDMessage != null && pDMessage.vdmCmd == VDM_CMD.DiscoverIdentity && pDMessage.vdmCmdType == VDM_CMD_Type.Nack)
                                            {
                                                // A Nack and any other response both give Incomplete
                                                // rather than Failed.
                                                srcCapTstResult.UpdateTestDesc(strCaption);
                                                srcCapTstResult.UpdateTestResult(TestResult.Incomplete);
                                            }
                                            else
                                            {
                                                srcCapTstResult.UpdateTestDesc(strCaption);
                                                srcCapTstResult.UpdateTestResult(TestResult.Incomplete);
                                            }
                                        }
                                        else
                                        {
                                            srcCapTstResult.UpdateTestDesc(string.Format("Tester failed to respond Discover_Identity message"));
                                            srcCapTstResult.UpdateTestResult(TestResult.Incomplete);
                                        }
                                    }
                                }
                                #endregion

                            }
                            else
                            {
                                // The Source_Cap advertised more than the cable limits without a
                                // UUT-initiated SOP' Discover Identity before it.
                                srcCapTstResult.UpdateTestResult(TestResult.Failed);
                                srcCapTstResult.UpdateTestDesc(string.Format("UUT SourceCap message offering current or voltage is not valid range .Please check and confirm the failure at protocol index {0}.", msgSorCap.ActualGlobalIndex));
                            }

                            #endregion
                        }

                        else
                        {
                            // This branch is reached for a tester-sent Source_Cap or for a message
                            // of another type.
                            srcCapTstResult.UpdateTestDesc(string.Format("UUT sent " + msgSorCap.msgType.DeclaredName() + " message"));
                            srcCapTstResult.UpdateTestResult(TestResult.Failed);
                        }
                    }
                    else
                    {
                        srcCapTstResult.UpdateTestDesc(string.Format("UUT not sent Source_Cap message"));
                        srcCapTstResult.UpdateTestResult(TestResult.Failed);
                        tFirstSourceCapTestResult.UpdateTestResult(TestResult.Failed);
                    }
                }
                else
                {
                    srcCapTstResult.UpdateTestDesc(string.Format("UUT not sent Source_Cap message"));
                    srcCapTstResult.UpdateTestResult(TestResult.Failed);
                    srcCapTstResult.UpdateTestDesc(string.Format("UUT not sent Source_Cap message"));
                    tFirstSourceCapTestResult.UpdateTestResult(TestResult.Failed);
                }
                // The two child results are added in a fixed order, the PDO check first and the
                // timer check second.
                revTestResult.AddTest(srcCapTstResult);
                revTestResult.AddTest(tFirstSourceCapTestResult);
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }


        /// <summary>
        /// Returns false when any PDO exceeds the cable limits while no UUT-initiated SOP' Discover
        /// Identity precedes the Source_Cap. As a ref output, it gives the caller the DiscoverID
        /// AMS found before the message. On an exception the value reached so far is returned,
        /// which is true unless a breach was already found.
        /// </summary>
        bool ValidateSourceCapabilities(PDTestResult valTestResult, PDMessage srcCapPdMsg, CurrentIterationDetails objCurrentIterationDetail,
            ref AtomicMessageSequence discoverIDAms)
        {
            bool isAssrtnSrcCapCurrentVltgVld = true;
            bool daCableResponded = true;
            try
            {
                // Searches backwards from the Source_Cap's global index for the nearest DiscoverID
                // AMS, whichever SOP type it uses.
                discoverIDAms = objCurrentIterationDetail.amsList.GetPrevAMS(srcCapPdMsg.ActualGlobalIndex, AMSName.DiscoverID);
                // All of these must hold: the AMS was started by the UUT, its first message comes
                // before the Source_Cap, and it is a DiscoverID AMS on SOP'. Only then may the
                // Source_Cap go above the limits.
                bool isLastVDM_SOP = discoverIDAms != null && discoverIDAms.BIsTesterInit == false && discoverIDAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex < srcCapPdMsg.ActualGlobalIndex
                && discoverIDAms.m_AMSName == AMSName.DiscoverID && discoverIDAms.SopType == SOP_TYPE.SOP_Prime_Packet ? true : false;

                List<PsTestSelection> GetPDO_SrcList = ModuleHelper.GetPDO_SrcList(srcCapPdMsg);
                for (int i = 0; i < GetPDO_SrcList.Count; i++)
                {
                    if (GetPDO_SrcList[i].supplytype != PowerSupplyType.Augmented)
                    {
                        // Non-augmented limit example: a 20 V 5 A PDO has current above 3, so it
                        // is a breach. It fails the check unless the SOP' discovery came first. A
                        // 20 V 3 A PDO passes either way.
                        daCableResponded = GetPDO_SrcList[i].Current > 3 || GetPDO_SrcList[i].Voltage > 20;
                        if (daCableResponded && !isLastVDM_SOP)
                        {
                            isAssrtnSrcCapCurrentVltgVld = false;
                            break;
                        }
                    }
                    else if (GetPDO_SrcList[i].supplytype == PowerSupplyType.Augmented)
                    {
                        // Augmented PDOs get a 21 V ceiling. For example, a 21 V 3 A augmented PDO
                        // is within the limits, but a 21 V 5 A one is a breach.
                        daCableResponded = GetPDO_SrcList[i].Current > 3 || GetPDO_SrcList[i].Voltage > 21;
                        if (daCableResponded && !isLastVDM_SOP)
                        {
                            isAssrtnSrcCapCurrentVltgVld = false;
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }

            return isAssrtnSrcCapCurrentVltgVld;
        }

        /// <summary>
        /// Takes the iOccur-th SourceCapabilities message in the iteration's message list and
        /// resolves the latest Source_Cap from it. It then checks for invariant PDOs. Findings go
        /// into revTestResult, which is the timer result passed in by the caller.
        /// </summary>
        void CheckVIFPDO_WithSourceCap(PDTestResult revTestResult, CurrentIterationDetails objCurrentIterationDetail, int iOccur,
                                                     PD_Spec_Revision specRev = PD_Spec_Revision.Rev_2_0)
        {
            try
            {
                List<PDMessage> msghttList = objCurrentIterationDetail.msgList.FindAll(x => x.msgType == MsgType.SourceCapabilities);
                // FindAll never returns null. If there are fewer than iOccur + 1 such messages,
                // the indexing throws and the exception is only logged.
                PDMessage msgSourceCap = (msghttList != null && msghttList.Count > 0) ? m_ObjPD2Helper.FindLatestSourceCap(objCurrentIterationDetail, false, msghttList[iOccur]) : null;
                bool isFixedSOurceCapEl_FirstOccur = false;
                //ignoring the error when there is Invariant PDO
                bool atLstOneInvalid = objProtocolHelper.ValidateUUTSourceCap_HasInvariantPDO(revTestResult, ref isFixedSOurceCapEl_FirstOccur, null, msgSourceCap);

                if (atLstOneInvalid)
                {
                    int expInvariantFixedIndex = 4;
                    //fixed pdo in source cap message is at index 0,1,2 and Invariant PDO come at index 3,4,5 or 4,5,6 and is of fixed type so comparing index 0 is enough!
                    if (!isFixedSOurceCapEl_FirstOccur && iOccur == 0)
                    {
                        // CP18 runs only for the first scenario, and only when an invalid entry
                        // was found without the first fixed element being flagged. It checks from
                        // expected index 4 using the given spec revision.
                        objProtocolHelper.CP18(objCurrentIterationDetail, revTestResult, expInvariantFixedIndex, false, specRev);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #region Validate VDM Msg
        /// <summary>
        /// Compares fields of the tester's Discover Identity Ack against fixed expected values for
        /// each scenario. Nothing is checked when the response carries no PDO entries.
        /// </summary>
        void ValidateVDM_Field(PDTestResult testResult, PDMessage testerVDMResponse, int iOccurrence)
        {
            try
            {
                // The defaults are the pass 0 expectations: product type 3, UFP VDO version 2 and
                // USB value 3. For pass 1, product type 0 and UFP VDO version 1 are expected
                // instead.
                double productType = 3;
                double UFPProductType = 2;
                double USB = 3;
                if (testerVDMResponse.PdoList.Count > 0)
                {
                    if (iOccurrence == 1)
                    {
                        productType = 0;
                        UFPProductType = 1;
                    }

                    // The 4 and 1 arguments are passed to CheckPDOElement as given, with
                    // isIncomplete false, for each of the three fields.
                    m_ObjPD2Helper.CheckPDOElement(testResult, PDOEnum.UFPVDOVersion, UFPProductType, testerVDMResponse, 4,
                                             isIncomplete: false);
                    m_ObjPD2Helper.CheckPDOElement(testResult, PDOEnum.ProductType, productType, testerVDMResponse, 4,
                                             isIncomplete: false);

                    m_ObjPD2Helper.CheckPDOElement(testResult, PDOEnum.USBCommunicationCapable_AsUSBDevice, USB, testerVDMResponse, 1,
                                             isIncomplete: false);

                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion
        
        #endregion

    }


}
