/*
 * Checks a cable's reply to a tester-sent Discover Identity: how soon it answers and which
 * specification revision its header carries. Configure sets the Vconn level, builds the
 * MessageGroup_AfterPDC message list and runs the base configuration. Validate then walks the
 * supported PD modes, finds each mode's AMS window in the Port A stream and passes it to
 * ValidateCableProtocolCheck. That method finds the Discover Identity, its GoodCRC and the reply,
 * and writes PASS, FAIL or NotStarted into a per-mode PDTestResult. Mode 0 fills the "Vconn_2.75"
 * result and later modes fill the "Vconn_5.75" one, all under one main result.
 */
using AppFrameWork;
using CalibLibrary;
using NorveVo.AMS_validation;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;


namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_VDM_CBL_3_1_Revision_Number_Test : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Fixes the supported mode to PD20 and reads once, at construction, whether the host uses
        /// the firmware test implementation; Configure branches on that flag.
        /// </summary>
        public TEST_PD_VDM_CBL_3_1_Revision_Number_Test(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
         : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD20;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        public override bool Configure()
        {
            bool retVal = true;
            try
            {
                // With the firmware implementation only the base configuration runs, and the
                // result is forced to true whatever base.Configure returns.
                if (IsFWImple)
                {
                    base.Configure();
                    retVal = true;
                }
                else
                {
                    // The non-firmware path configures twice, first at 2.75 V Vconn with the
                    // message group built, then at 5.75 V. retVal keeps only the second pass's
                    // result, so a failure in the first base.Configure is not returned.
                    m_ObjConfHelp.dVconn_Volt = VconnVoltage.Vconn_2_75V;
                    ConstructAfterPDCMessageGroup();
                    retVal = base.Configure();

                    m_ObjConfHelp.dVconn_Volt = VconnVoltage.Vconn_5_75V;
                    retVal = base.Configure();
                }

            }
            catch (Exception ex)
            {
                // Any exception makes Configure report false after logging, rather than
                // propagating.
                retVal = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        public override bool ConstructAfterPDCMessageGroup()
        {
            bool ret = true;
            try
            {
                // Tester communication stays off while the group is assembled and is turned back
                // on at the end. An exception part way leaves it off, because the catch does not
                // restore it.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                FwMsgGrp objFwMsgGrp = m_ObjConfHelp.MessageGroup_AfterPDC;

                FwMsgCfg ObjObjFwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                // Each entry below copies m_databuffer_PDC right after a control call on
                // m_objPDCtrl. That call order therefore decides which bytes each entry carries,
                // and moving a call changes the entry it lands in.
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);

                ObjObjFwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                // SOP entries get 2000 for both the transmit and receive-expect timers; the two
                // SOP_Prime entries leave their timers at the FwMsgCfg defaults.
                ObjObjFwMsgCfg.TxTimer = 2000;
                ObjObjFwMsgCfg.RxExpTimer = 2000;
                objFwMsgGrp.msgList.Add(ObjObjFwMsgCfg);

                ObjObjFwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                m_ObjConfHelp.m_objPDCtrl.Enable_Disable_SinkTxOK(false);
                ObjObjFwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                ObjObjFwMsgCfg.TxTimer = 2000;
                ObjObjFwMsgCfg.RxExpTimer = 2000;
                objFwMsgGrp.msgList.Add(ObjObjFwMsgCfg);

                ObjObjFwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                // Sets the tester message revision number to 3 before the SOP' entries that
                // follow, so the Discover Identity exchange runs under that revision.
                m_ObjConfHelp.m_objPDCtrl.SetTesterMsgRevNum(3, true);
                ObjObjFwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                ObjObjFwMsgCfg.TxTimer = 2000;
                ObjObjFwMsgCfg.RxExpTimer = 2000;
                objFwMsgGrp.msgList.Add(ObjObjFwMsgCfg);

                ObjObjFwMsgCfg = new FwMsgCfg(true, false, SOP_TYPE.SOP_Prime);
                m_ObjConfHelp.m_objPDCtrl.ConfigureSink_VDMPackets(true, false);
                ObjObjFwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objFwMsgGrp.msgList.Add(ObjObjFwMsgCfg);

                //recv-rule: recvVdmCmd=DiscId, sopType=p
                ObjObjFwMsgCfg = new FwMsgCfg(true, false, SOP_TYPE.SOP_Prime, false);
                // The header and payload are set directly on this receive rule instead of being
                // copied from m_databuffer_PDC.
                ObjObjFwMsgCfg.UpdateHeader(4175, 2, 1, false);//0b 0001 0000 0100 1111
                ObjObjFwMsgCfg.UpdatePayload(new List<uint>() { 0xff00a001 });//1111 1111 0000 0000 1010 0000 0000 0001
                objFwMsgGrp.msgList.Add(ObjObjFwMsgCfg);

                ObjObjFwMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP);
                // Re-enables Sink Tx OK, undoing the disable above, once the SOP' exchange entries
                // are in place.
                m_ObjConfHelp.m_objPDCtrl.Enable_Disable_SinkTxOK(true);
                ObjObjFwMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                ObjObjFwMsgCfg.TxTimer = 2000;
                ObjObjFwMsgCfg.RxExpTimer = 2000;
                objFwMsgGrp.msgList.Add(ObjObjFwMsgCfg);

                // The group read from MessageGroup_AfterPDC is written back after the six entries
                // are appended.
                m_ObjConfHelp.MessageGroup_AfterPDC = objFwMsgGrp;
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;

            }
            catch (Exception ex)
            {

                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Always returns true, or rethrows after logging; the actual outcome is recorded only
        /// through objtestCase.
        /// </summary>
        public bool ValidateCableProtocolCheck(int iStIndex, int iSpIndex, PDTestResult objtestCase)
        {
            bool retVal = true;
            try
            {
                SOP_TYPE SOPType = SOP_TYPE.SOP;
                // Because && binds tighter than ||, SOP_Prime is chosen when the DUT is a PD
                // module, or when both the SDP and CDP charger types are enabled in the VIF.
                // Otherwise the AMS is searched on SOP.
                if (ModuleHelper.DUTType == USBPDDeviceType.PDModule ||
                    (Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.DFP_SDP_CHgTyp_EnDis) == Status.Enabled
                    && (Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.DFP_CDP_CHgTyp_EnDis) == Status.Enabled
                    )
                    SOPType = SOP_TYPE.SOP_Prime;

                GetDesiredAMS_Param objGtDAMS = new GetDesiredAMS_Param(iStIndex, iSpIndex, AMSName.Discover_Ident, SOPType);
                AtomicMessageSequence objAMSCheck = m_ObjPD2Helper.GetDesiredAMS(objGtDAMS);
                if (objAMSCheck == null)
                {
                    objtestCase.UpdateTestDesc(String.Format("{0} failed to initiate {1} AMS", OriginType.Tester.DeclaredName(), VDM_CMD.Discover_ID.DeclaredName()));
                    objtestCase.UpdateTestResult(TestResult.NotStarted);
                    return retVal;
                }
                int indx, Times;
                // indx is the position of the tester-initiated Discover_ID inside the AMS, and it
                // is used directly as an index into TotalmsgList; a negative value means none was
                // found.
                indx = objAMSCheck.ExpAMS.GetObtIndex(VDM_CMD.Discover_ID, VDM_CMD_Type.Initator, true, out Times);
                if (indx < 0)
                {
                    objtestCase.UpdateTestDesc(String.Format("Check the {0} AMS and confirm the failure", AMSName.Discover_Ident.DeclaredName()));
                    objtestCase.UpdateTestResult(TestResult.NotStarted);
                    return retVal;
                }

                PDMessage objPDM = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[indx];
                // The message at that index is rechecked as a tester-sent Discover_ID initiator. A
                // mismatch is reported as NotStarted rather than FAIL, since the tester side did
                // not run.
                if (objPDM == null || objPDM.vdmCmd != VDM_CMD.Discover_ID || objPDM.vdmCmdType != VDM_CMD_Type.Initator || !objPDM.IsTesterMsg)
                {
                    objtestCase.UpdateTestDesc(String.Format("{0} failed to initiate the {1} command", OriginType.Tester.DeclaredName(), VDM_CMD.Discover_ID.DeclaredName()));
                    objtestCase.UpdateTestResult(TestResult.NotStarted);
                    return retVal;
                }
                objtestCase.MapPacketDetails(objPDM);

                int indxGdCRC;
                bool isGoodCRCFound;

                // Looks for the GoodCRC that follows the Discover_ID's global index; a missing
                // GoodCRC is the DUT's failure and so gives FAIL.
                PDMessage objGdCRC = PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, MsgType.Good_CRC, objPDM.ActualGlobalIndex, true, out indxGdCRC, out isGoodCRCFound);

                if (!isGoodCRCFound)
                {
                    objtestCase.UpdateTestDesc(String.Format("{0} {1} is missing at protocol index {2}", OriginType.DUT.DeclaredName(), MsgType.Reserved.DeclaredName(), objPDM.ActualGlobalIndex));
                    objtestCase.UpdateTestResult(TestResult.FAIL);
                    return retVal;
                }
                // Adds an ignore entry for the retransmission-memory check at indx, applied only
                // if that check finds the message invalid.
                ComValIgnMod objIgn = new ComValIgnMod(indx, false, CommonValTypeEn.DoReTxMemChk, SkipCondition.OnlyIfInValid);
                m_ObjPD2Helper.IgnoreList.Add(objIgn);
                // Element 0 is the request, so fewer than two elements means no reply was captured
                // in the AMS.
                if (objAMSCheck.ExpAMS.AmsElement.Count < 2)
                {
                    objtestCase.UpdateTestDesc(String.Format("{0} response not found at protocol index {1}", OriginType.DUT.DeclaredName(), objPDM.ActualGlobalIndex));
                    objtestCase.UpdateTestResult(TestResult.FAIL);
                    return retVal;
                }

                int resp_indx = objAMSCheck.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                PDMessage objResp = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[resp_indx];
                if (objResp != null && !objResp.IsTesterMsg)
                {
                    double StartTime = objResp.dStartTime;
                    double StopTime = objGdCRC.dStopTime;
                    // The reply's start minus the GoodCRC's stop is compared against the limit
                    // divided by Thousand. For example, if Thousand is 1000, a 15 ms limit becomes
                    // 0.015, so a gap of 0.012 passes and 0.020 fails. A negative gap also passes.
                    double Diff = StartTime - StopTime;
                    if (Diff <= PDSpecLimits.tVDMReceiverResponse_max_ms / PDSpecLimits.Thousand)
                    {
                        objtestCase.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        objtestCase.UpdateTestResult(TestResult.FAIL);
                        objtestCase.UpdateTestDesc(String.Format("Measured time difference is {0} and expected is before 15ms, Time measured between {1}s and {2}s", Diff, StopTime, StartTime));
                    }

                    if (objResp.vdmCmdType == VDM_CMD_Type.ACK)
                    {
                        // -1 stands for "no revision set in the VIF" and is compared as is with
                        // the header field.
                        int expSpecVal = -1;
                        SpecRevision? spec = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.DFP_CDB_SpecRev);
                        if (spec.HasValue)//Not Set to None(User configured value set)
                            expSpecVal = (int)spec.Value;

                        // Reads the Specification Revision bits 31..30 from the reply's message
                        // header, decoded with its SOP type and message type, and compares them
                        // numerically with the SpecRevision enum value.
                        PDOElement pdoValue = UsbPDHelper.GetHeaderDetails(objResp.Header, objResp.sopType, objResp.msgType).GetPDOElement(PDOEnum.PDO_B31_30_Spec_Revision);
                        if (pdoValue.ParamValue == expSpecVal)
                            objtestCase.UpdateTestResult(TestResult.PASS);
                        else
                            objtestCase.UpdateTestResult(TestResult.FAIL);

                        objtestCase.UpdateTestDesc(String.Format("Specification_Revision in VIF :{0} and in response message :{1}", expSpecVal, pdoValue.ParamValue));
                    }
                    else if (objResp.vdmCmdType == VDM_CMD_Type.BUSY)
                    {
                        PDTestResult busyResult = new PDTestResult(TestValidationPriority.Normal);
                        // A BUSY reply hands the retry check to BUSY_VDMCmdTypeRetry with its own
                        // local result object, so that outcome is not written into objtestCase.
                        m_ObjPD2Helper.BUSY_VDMCmdTypeRetry(busyResult, iStIndex, iSpIndex, AMSName.Discover_Ident);
                    }
                    else
                    {
                        objtestCase.UpdateTestResult(TestResult.FAIL);
                        objtestCase.UpdateTestDesc(String.Format("DUT respond with {0} for the Tester initiated Discover_Identity at protocol index {1}", objResp.vdmCmdType.DeclaredName(), objPDM.ActualGlobalIndex));
                    }
                }
                else
                {
                    // A missing reply, or one marked as a tester message, is reported as
                    // NotStarted rather than FAIL.
                    objtestCase.UpdateTestDesc(String.Format("{0} failed to send response for Discover ID", OriginType.DUT.DeclaredName()));
                    objtestCase.UpdateTestResult(TestResult.NotStarted);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                throw;
            }

            return retVal;
        }
        public override PDTestResult Validate()
        {
            PDTestResult objMainTest = new PDTestResult(TestValidationPriority.Normal);
            try
            {
                // The base validation result is discarded; only the results built here are
                // returned.
                base.Validate();
                PDTestResult result2_75 = new PDTestResult("Revision check - Vconn_2.75", "TEST.PD.VDM.CBL3.1#1");
                PDTestResult result5_75 = new PDTestResult("Revision check - Vconn_5.75", "TEST.PD.VDM.CBL3.1#1");
                List<AtomicMessageSequence> lstAMSDef_PortA = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                Dictionary<int, PDModeDetails> dictPdModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                int stateInd = 0;
                int sampleInd = 0;
                PD_Spec_Revision PDRevision = PD_Spec_Revision.REV30;
                // Indexes the dictionary by 0..Count-1, so its keys must run contiguously from 0,
                // or the lookup throws and the catch returns the partial main result.
                for (int i = 0; i < dictPdModes.Count; i++)
                {
                    PDTestResult resultMode = new PDTestResult(TestValidationPriority.Normal);
                    resultMode.TestName = dictPdModes[i].TestConditionName;
                    stateInd = -1;
                    sampleInd = -1;
                    PDRevision = dictPdModes[i].rev;
                    // stateInd and sampleInd stay -1 unless GetAMSStSpInd sets them; they bound
                    // the AMS search for this mode.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out stateInd, out sampleInd, lstAMSDef_PortA);
                    if (PDRevision == PD_Spec_Revision.REV20)
                    {
                        // Mode 0 fills the 2.75 V result and every later REV20 mode fills the 5.75
                        // V one. Two later REV20 modes would therefore share, and add, the same
                        // result object.
                        if (i == 0)
                        {
                            ValidateCableProtocolCheck(stateInd, sampleInd, result2_75);
                            resultMode.AddTest(result2_75);
                            objMainTest.AddTest(resultMode);
                        }
                        else
                        {
                            ValidateCableProtocolCheck(stateInd, sampleInd, result5_75);
                            resultMode.AddTest(result5_75);
                            objMainTest.AddTest(resultMode);
                        }
                    }
                    else
                    {
                        // A mode with a revision other than REV20 marks the main result NotStarted
                        // and adds no per-mode result, but the loop still goes on to the remaining
                        // modes.
                        objMainTest.UpdateTestDesc("Invalid Spec Revision");
                        objMainTest.UpdateTestResult(TestResult.NotStarted);
                        continue;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return objMainTest;
        }
    }
}
