/*
 * Checks how a device handles message revision numbers, with a configuration path chosen by
 * IsFWImple, which is read from the framework host at construction. The firmware path only picks
 * an FRS-capable bring-up. The other path adds a scripted sequence to the post-contract message
 * group: controller config, Source_Capabilities, forcing the device to revision 1, a tester
 * revision-number message and forcing revision 3 again. Validate always tells the helper to ignore
 * spec-revision checks. Only on the firmware path does it go on to look, for each PD mode, for the
 * sink_only_DFP AMS. There it checks that the AMS's second message is a Request and adds
 * CheckRevNumber ignore entries at the indices it finds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using NorveVo.AMS_validation;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_SNK3_6_Revision_Number_Test : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        #region Constructor
        public TEST_PD_PROT_SNK3_6_Revision_Number_Test(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) 
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            this.m_SupportedPDVersion = SupportedPDMode.PD20;

            // This value decides both which Configure branch runs and whether Validate does any
            // per-mode checking.
            this.IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        #endregion Constructor

        public override bool Configure()
        {
            bool configure = false;
            try
            {
                if (this.IsFWImple)
                {
                    // configure is set to true before base.Configure, and that call's return value
                    // is not kept on this path.
                    configure = true;
                    this.objBringUp.SetBringUp_ForConfiguration = BringUpProcedure.Attach_AsDevice_DRD_FRS_Caps;
                    base.Configure();
                }
                else
                {
                    this.objBringUp.SetBringUp_ForConfiguration = BringUpProcedure.Attach_AsDevice_DRD_Caps;
                    // On the non-firmware path the messages are added to the group before the
                    // tester fields are set and base.Configure runs.
                    ConstructAfterPDCMessageGroup();
                    var objTempTstrConfFldVal = new TesterFields_Validation(0, 0, 0);
                    this.m_ObjPD2Helper.UpdateTesterField_BU_Validation(objTempTstrConfFldVal);

                    configure = base.Configure();
                }
            }
            catch (Exception exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            return configure;
        }
        public override bool ConstructAfterPDCMessageGroup()
        {
            //set Tester to listen for messages
            this.m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            // The existing MessageGroup_AfterPDC is appended to, not replaced, so messages already
            // in it stay ahead of these.
            FwMsgGrp group = this.m_ObjConfHelp.MessageGroup_AfterPDC;

            FwMsgCfg msg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);

            ControllerConfigEnum startconfig = ControllerConfigEnum.CC_Pin_1;
            // Each Set call below fills the shared m_databuffer_PDC, and the AddRange that follows
            // copies it into that step's message. Every copy must come right after its own Set
            // call.
            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(startconfig);
            msg.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            group.msgList.Add(msg);

            //PD20 develop Tester capability 
            FwMsgCfg dtPD20 = new FwMsgCfg(true, false, SOP_TYPE.SOP, true);
            // Only the first source PDO is changed before the capabilities are built from Src_PDO.
            this.m_ObjConfHelp.Src_PDO[0].supplyType = PowerSupplyType.FixedSupply;
            if (m_ObjConfHelp.m_iDualRolePower == 0)
                this.m_ObjConfHelp.Src_PDO[0].DualRolePowerbitSet = false;
            else
               this.m_ObjConfHelp.Src_PDO[0].DualRolePowerbitSet = true;

            this.m_ObjConfHelp.Src_PDO[0].USBSuspendedbitSet = false;
            this.m_ObjConfHelp.Src_PDO[0].DualRolePowerbitSet = false;
            this.m_ObjConfHelp.Src_PDO[0].IsExtPowered = true;
            
            {
                // SetSourceCapabilities writes the capabilities into m_databuffer_PDC, and the
                // next line copies them into dtPD20.
                this.m_ObjConfHelp.m_objPDCtrl.SetSourceCapabilities(
                    this.m_ObjConfHelp.Src_PDO, 5, 0.1, 5, 2, 5, 3);
            }
            dtPD20.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            group.msgList.Add(dtPD20);

            //force dut to 1.
            FwMsgCfg Dut_PD1_force = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            this.m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.ForcePD_rev1);
            Dut_PD1_force.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            // The force-revision steps carry their own transmit and receive-expect timers. The
            // last step waits 1000 on receive instead of 500.
            Dut_PD1_force.TxTimer = 500;
            Dut_PD1_force.RxExpTimer = 500;
            group.msgList.Add(Dut_PD1_force);

            FwMsgCfg PD10Test = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            // The tester message revision value is set to 3, and the resulting buffer becomes the
            // PD10Test message.
            this.m_ObjConfHelp.m_objPDCtrl.SetTesterMsgRevNum(3, false);
            PD10Test.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            PD10Test.TxTimer = 500;
            PD10Test.RxExpTimer = 500;
            group.msgList.Add(PD10Test);

            //force dut back to 3.
            FwMsgCfg Dut3_force = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            this.m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.ForcePD_rev3);
            Dut3_force.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            Dut3_force.TxTimer = 500;
            Dut3_force.RxExpTimer = 1000;
            group.msgList.Add(Dut3_force);

            // Tester communication stays off from the start of this method until every message has
            // been queued.
            this.m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            return true;
        }


        #region Test Validation
        /// <summary>
        /// Validation for PDM
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            PDTestResult PROT_SNK3_1_TestResults = new PDTestResult("Revision Number Test", "");
            base.Validate();
            // When the PC/CP assertion check returns true, the result is returned before any
            // ignore entry is added.
            if (this.m_ObjPD2Helper.Check_PC_CP_Assertion(PROT_SNK3_1_TestResults)) { return PROT_SNK3_1_TestResults; }

            try
            {
                //ignore pd3.0 capability message rev number test.
                ComValIgnMod cv = new ComValIgnMod(CommonValTypeEn.CheckSpecRevision);
                // This ignore entry is added on both configuration paths. On the non-firmware path
                // it is the only work done here, and the result comes back with no child tests.
                this.m_ObjPD2Helper.IgnoreList.Add(cv);


                if (this.IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(PROT_SNK3_1_TestResults);
                }
            }
            catch (Exception exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }

            return PROT_SNK3_1_TestResults;
        }

        private void ValidationChanges_FirmwareConfig(PDTestResult testResult)
        {
            try
            {
                List<AtomicMessageSequence> amsList = this.m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<KeyValuePair<int, PDModeDetails>> supportedPDModes_Details = this.m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                // One result object serves all modes. Its TestName is overwritten on each pass, so
                // it carries the last mode's name when it is added.
                PDTestResult st1RevnumberTest = new PDTestResult("","");

                //ignore for no msgcounter setting
                ComValIgnMod cv = new ComValIgnMod(CommonValTypeEn.CheckMessageID);
                // The CheckMessageID ignore is added once for the whole run, before the per-mode
                // loop.
                this.m_ObjPD2Helper.IgnoreList.Add(cv);

                int iStAmsList = 0, iSPAmsList = 0;
                PD_Spec_Revision currSpecRev = PD_Spec_Revision.PD3_0;
                for (int i = 0; i < supportedPDModes_Details.Count; i++)
                {
                    iStAmsList = -1;
                    currSpecRev = supportedPDModes_Details[i].Value.rev;
                    iSPAmsList = -1;
                    this.m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAmsList, out iSPAmsList, amsList, false);
                    List<PDMessage> totalmsgList = this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int iStTotalmsg = 0 , iSpTotalmsg = 0;
                    // This gives the range within TotalmsgList for mode i, in the same way as the
                    // AMS range above.
                    this.m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iStTotalmsg, out iSpTotalmsg, totalmsgList, false);
                    
                    // The iteration details bundle both ranges, so that later lookups stay inside
                    // mode i.
                    CurrentIterationDetails objCurIter = new CurrentIterationDetails(totalmsgList, iStTotalmsg, iSpTotalmsg, amsList, iStAmsList, iSPAmsList);

                    st1RevnumberTest.TestName = supportedPDModes_Details[i].Value.TestConditionName;
                    int amsindex = 1;
                    int stpktind = 0, sppktind = 0;
                    // If no AMS is found here, nothing is recorded for this mode and the loop
                    // moves on.
                    AtomicMessageSequence amsSeq = this.m_ObjPD2Helper.FindAMSForCheckID(testResult, amsindex, objCurIter, out stpktind, out sppktind, AMSName.Jump_to_DP_Setup);

                    //if capabilities message sent by sink is not expected and device works fine , go to next one
  
                    if (amsSeq != null)
                    {
                        GetDesiredAMS_Param param = new GetDesiredAMS_Param(objCurIter.iStAmsList,
                            objCurIter.iSPAmsList, AMSName.sink_only_DFP, SOP_TYPE.SOP, false, false, false);

                        //here IgnoreList.Clear() is false as all unordered rule are validated in the end
                        AtomicMessageSequence desiredAMS = this.m_ObjPD2Helper.GetDesiredAMS(param, true, 0, AMSStatus.Normal);

                        if (desiredAMS != null)
                        {
                            int hardreset1 = desiredAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                            // Only a positive index adds an ignore entry. Index 0 is skipped, and
                            // the index is then passed as the threshold for
                            // SkipCondition.MsgIgnoredIfIndexisGreater.
                            if (hardreset1 > 0)
                            {
                                ComValIgnMod inAMS = new ComValIgnMod(hardreset1, false, CommonValTypeEn.CheckRevNumber, SkipCondition.MsgIgnoredIfIndexisGreater);
                                this.m_ObjPD2Helper.IgnoreList.Add(inAMS);
                            }

                            int reqMsgInd = 0;
                            PDTestResult ReqMsg;
                            // The Request is expected as the AMS's second element. An AMS with
                            // only one element fails with "Request message not found".
                            if (desiredAMS.ExpAMS.AmsElement.Count > 1)
                            {
                                reqMsgInd = desiredAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                ValidateRequestMessage(reqMsgInd,  out ReqMsg);
                                st1RevnumberTest.AddTest(ReqMsg);
                            }
                            else
                            {
                                st1RevnumberTest.UpdateTestResult(TestResult.Fail);
                                st1RevnumberTest.UpdateTestDesc("Request message not found");
                            }

                            int find1, find2, find3;
                            // find2 only receives the second out value and is reused by the Accept
                            // lookup below. Only find1 and find3 are used.
                            find1 = desiredAMS.ExpAMS.GetObtIndex(MsgType.GoodCRC, out find2);
                            if (find1 > 0)
                            {
                                ComValIgnMod inAMS = new ComValIgnMod(find1, false, CommonValTypeEn.CheckRevNumber, SkipCondition.MsgIgnoredIfIndexisGreater);
                                this.m_ObjPD2Helper.IgnoreList.Add(inAMS);
                            }

                            find3 = desiredAMS.ExpAMS.GetObtIndex(MsgType.Accept, out find2);
                            if (find3 > 0)
                            {
                                ComValIgnMod inAMS = new ComValIgnMod(find3, false, CommonValTypeEn.CheckRevNumber, SkipCondition.MsgIgnoredIfIndexisGreater);
                                this.m_ObjPD2Helper.IgnoreList.Add(inAMS);
                            }

                        }
                        else
                        {
                            // A missing sink_only_DFP AMS is reported as a validation error on the
                            // shared result.
                            st1RevnumberTest.UpdateTestResult(TestResult.ValidationExeErr);
                            st1RevnumberTest.UpdateTestDesc("Power negotiation failed");
                        }
                    }

                    
                }
                // The combined result is added once, after all modes. An exception before this
                // line means no child result is added.
                testResult.AddTest(st1RevnumberTest);
            }
            catch (Exception exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
        }

        /// <summary>
        /// Passes when the message at msgInd is a Request. A non-null message of any other type
        /// fails the result.
        /// </summary>
        private void ValidateRequestMessage(int msgInd, out PDTestResult st1RevnumberTest)
        {
            st1RevnumberTest = new PDTestResult("Revision Number Test", "[TEST.PD.PROT.SNK3.6#1]");
            try
            {
                // msgInd indexes the port A total message list, the same index space as
                // ObtainedPDMsgIndex.
                PDMessage amspdm = this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(msgInd);
                if (amspdm != null)
                {
                    if (amspdm.msgType == MsgType.Request)
                        st1RevnumberTest.UpdateTestResult(TestResult.Pass);
                    else
                    {
                        st1RevnumberTest.UpdateTestResult(TestResult.Fail);
                        st1RevnumberTest.UpdateTestDesc(string.Format("UUT failed to initiate {0} message at protocol index: {1}", MsgType.Request.DeclaredName(), msgInd));
                    }
                }
                else
                {
                    // A null message gets the same failure text as a message of the wrong type,
                    // naming the Request type and the index.
                    st1RevnumberTest.UpdateTestResult(TestResult.Fail);
                    st1RevnumberTest.UpdateTestDesc(string.Format("UUT failed to initiate {0} message at protocol index: {1}", MsgType.Request.DeclaredName(), msgInd));
                }
            }
            catch (Exception exp) { PDValidationHelper.LogExceptionIntoDebugLogger(exp); }
        }

        #endregion

    }  
}
