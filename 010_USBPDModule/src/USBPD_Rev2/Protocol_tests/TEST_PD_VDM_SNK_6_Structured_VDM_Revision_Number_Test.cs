/*
 * Checks how the device under test answers a Discover Identity structured VDM sent by the tester,
 * under each supported PD revision. When the firmware path is off, Configure first calls
 * ConstructAfterPDCMessageGroup to add a DR swap and the Discover Identity frames to the tester's
 * message groups. Then it applies the tester capability fields. On the firmware path, Validate
 * walks the PD modes in DictPDModeIndex and works out each mode's AMS and assertion index windows.
 * It passes each mode through Validation_FW_Implemented_Config to
 * ValidateStructuredVDM_RevisionFwVal. That method checks three VIF capability fields, the tester
 * request's VDM version field, the reply delay and the reply type. Each mode's sub-result goes
 * into one returned PDTestResult.
 */
using SelvaDex;
using AppFrameWork;
using BeltaRex;
using NorveVo;
using NorveVo.AMS_validation;
using PelvoTec;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// Structured VDM spec revision number based behavior check
    /// should respond to discover Identity REQ with ACK (defined by PD3.x) Source or NAK (defined for PD2.0), 
    /// unless the Receive SOP bit is set to false, in 
    /// which case it should not respond.
    /// Tester should response to the VDM DID RESP received from DUT as per the spec version indicated in the response
    /// DUT should follow the same behavior for all the VDM messages as well
    /// </summary>
    /// 
    class TEST_PD_VDM_SNK_6_Structured_VDM_Revision_Number_Test : USBPD_2_TestCase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objtstCaseDetails"></param>
        /// <param name="tstrUtil"></param>
        /// <param name="valHelper"></param>
        public TEST_PD_VDM_SNK_6_Structured_VDM_Revision_Number_Test(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // The overridden m_SupportedPDVersion property is set to PD 2.0 here. IsFWImple reads
            // the host flag once, and Configure, PreVal and Validate all branch on it.
            m_SupportedPDVersion = SupportedPDMode.PD_2_0;
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        /// <summary>
        /// Configure the test case
        /// </summary>
        /// <returns> Status of Configuration: True or False</returns>
        public override bool Configure()
        {
            bool flag = true;
            try
            {
                // On the firmware path the return value of base.Configure is not used, so flag
                // stays true unless an exception is thrown.
                if (IsFWImple)
                {
                    flag = true;

                    base.Configure();
                }
                else
                {
                    // Configure Message Group before PDO Changes
                    this.ConstructAfterPDCMessageGroup();

                    // The tester field update carries m_iDualRolePower, which
                    // ConstructAfterPDCMessageGroup has just set to 0. That is why this must run
                    // after it and before base.Configure.
                    TesterFields_Validation testerCapUpdateInfo = new TesterFields_Validation(YesNoFlag.No, this.m_ObjConfHelp.m_iDualRolePower, YesNoFlag.No);
                    this.m_ObjPD2Helper.UpdateTesterField_BU_Validation(testerCapUpdateInfo);
                    flag = base.Configure();
                }
            }
            catch (Exception Ex)
            {
                // An exception while building messages or configuring is logged and reported as
                // false rather than propagated.
                flag = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }

            return flag;
        }

        /// <summary>
        /// Overridden with a public setter so the constructor can pin the mode this test declares.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        #region FW Implemented
        /// <summary>
        /// Validate the structured VDM reportRevision fields of the VDMs received
        /// </summary>
        /// <param name="s1_DiscoverIDResponse">Test Object containing the results of various assertions initiated by the tester against the DUT</param>
        /// <param name="istIndex">Protocol start index on the active ams that the assertion was sent to check over</param> 
        /// <param name="ispIndex">Protocol stop index on the active ams to check over </param> 
        /// <param name="rev"> VDM Revision to validate against</param>
        /// <param name="objCurentIterationDetail">contains the index of the ams that the assertion was sent under along with the start and stop index within the PD Messages List</param>
        public void ValidateStructuredVDM_RevisionFwVal(TestCaseHelper.PDTestResult s1_DiscoverIDResponse, int istIndex, int ispIndex, PD_Spec_Revision rev, CurrentIterationDetails objCurentIterationDetail)
        {
            try
            {
                // Each VIF field is cast to a nullable Status, so an absent value becomes null and
                // matches neither NoSupport nor Exists in the checks below.
                Status? resp_capFlag = (Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_RESPONDS_TO_DISCOV_SOP_UFP);
                var rec_capFlag = (Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_ATTEMPTS_DISCOV_SOP);
                var resp_udp = (Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.VIF_RESPONDS_TO_DISCOV_SOP_DFP);
                // If any one of the three fields is NoSupport, the check fails at once without
                // inspecting captured traffic.
                if (resp_capFlag == Status.NoSupport || rec_capFlag == Status.NoSupport || resp_udp == Status.NoSupport)
                {
                    s1_DiscoverIDResponse.UpdateTestDesc("Check the VIF fields Responds_To_Discov_SOP_UFP and Responds_To_Discov_SOP_DFP in VIF", -1, false);
                    s1_DiscoverIDResponse.UpdateTestResult(TestResult.Fail);
                    s1_DiscoverIDResponse.UpdateTestResult(TestResult.Fail);
                }
                else
                {
                    int portIndex = 1;
                    int st_Ind = 0, sp_Ind = 0;
                    // The sequence is looked up by the identity-capability AMS name on port index
                    // 1, within the window in objCurentIterationDetail. Null means no such AMS was
                    // found.
                    AtomicMessageSequence amsActual_ResponseCheck = m_ObjPD2Helper.FindAMSForCheckID(s1_DiscoverIDResponse, portIndex, objCurentIterationDetail, out st_Ind, out sp_Ind, AMSName.GET_VDM_Identity_Capability);
                    if (amsActual_ResponseCheck != null)
                    {
                        // Only a sequence that reached SequenceComplete is judged on its frames;
                        // any other status goes to the incomplete branch.
                        if (amsActual_ResponseCheck.AMSCompletionStatus == AMSStatus.SequenceComplete)
                        {
                            PDMessage pdmRx_1 = null;
                            PDMessage pdmRx_2 = null;
                            PDOElement pdoHeaderElement;
                            // The first AMS element is the tester's request, and
                            // ObtainedPDMsgIndex is its position in the port A TotalmsgList. So
                            // pdmRx_2 is the request and, when present, pdmRx_1 is the DUT's
                            // reply.
                            int expReqMsgIndex = amsActual_ResponseCheck.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            pdmRx_2 = this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[expReqMsgIndex];
                            // A second element means the DUT answered. With one element the DUT
                            // ignored the request, and the else branch judges that by revision.
                            if (amsActual_ResponseCheck.ExpAMS.AmsElement.Count > 1)
                            {
                                // VDM Discover Identity Response
                                int expAckMsgIndex = amsActual_ResponseCheck.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                pdmRx_1 = this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[expAckMsgIndex];
                               
                                // The reply delay runs from the end of the request to the start of
                                // the reply.
                                double tAckStartTime = pdmRx_1.dStartTime;
                                double tRespStopTime = pdmRx_2.dStopTime;

                                if (pdmRx_2 != null)
                                {
                                    pdoHeaderElement = new PDOElement();
                                    // Reads the structured VDM version from the request's first
                                    // data object. ConstructAfterPDCMessageGroup set this to 3
                                    // through SetVDMRevNum, so any other value marks the result
                                    // Inc, because the stimulus itself was not as configured.
                                    UsbPDHelper.TryGetHeaderMsgElement(pdmRx_2.PdoList[0], PDOEnum.VDM_STRU_VER, out pdoHeaderElement);

                                    if (pdoHeaderElement.ParamValue != 3)
                                    {
                                        s1_DiscoverIDResponse.MapPacketDetails(pdmRx_2, null, null);
                                        s1_DiscoverIDResponse.UpdateTestResult(TestResult.Inc);
                                        s1_DiscoverIDResponse.UpdateTestDesc($"VDM Discover ID initiated by tester doesn't have expected VDM spec revision. Obtained value {pdoHeaderElement.ParamValue}", -1, false);
                                    }
                                }

                                // Example: the request stops at 0.002 and the reply starts at
                                // 0.010, so period is 0.008. That lies inside the exclusive bounds
                                // 2.5e-05 and 0.15, in the timestamps' units, and passes. A reply
                                // 0.2 later, or one overlapping the request so period is negative,
                                // fails.
                                double period = tAckStartTime - tRespStopTime;
                                if (period > 2.5e-05 && period < 0.15)
                                {
                                    s1_DiscoverIDResponse.UpdateTestResult(TestResult.Pass);
                                    s1_DiscoverIDResponse.UpdateTestDesc("Response is sent after tInterFrameGap min but before tVDMReceiverResponse max", -1, false);
                                }
                                else
                                {
                                    s1_DiscoverIDResponse.UpdateTestResult(TestResult.Fail);
                                    s1_DiscoverIDResponse.UpdateTestDesc("Response is not sent after tInterFrameGap min but before tVDMReceiverResponse max", -1, false);
                                }
                                // Full support requires all three fields to be Exists. A null
                                // field sends the check to the else branch just as a missing
                                // feature would.
                                if (resp_capFlag == Status.Exists && rec_capFlag == Status.Exists && resp_udp == Status.Exists)
                                {
                                    // With full support, a structured VDM reply passes only when
                                    // the mode under test is PD 3.0 and fails under PD 2.0. An
                                    // unknown VDM reply or any other message type fails.
                                    if (pdmRx_1.msgType == MsgType.Vdm_StructDsc)
                                    {
                                        if (rev == PD_Spec_Revision.PD_3_0)
                                        {
                                            s1_DiscoverIDResponse.UpdateTestResult(TestResult.Pass);
                                            s1_DiscoverIDResponse.UpdateTestDesc($"DUT responded with {MsgType.Vdm_StructDsc.DeclaredName()} at protcol index {pdmRx_1.ActualGlobalIndex} but in PD3.0 Mode", -1, false);
                                        }
                                        else
                                        {
                                            s1_DiscoverIDResponse.UpdateTestResult(TestResult.Fail);
                                            s1_DiscoverIDResponse.UpdateTestDesc($"DUT responded with {MsgType.Vdm_StructDsc.DeclaredName()} at protcol index {pdmRx_1.ActualGlobalIndex} but in PD2.0 Mode", -1, false);

                                        }
                                    }
                                    else if (pdmRx_1.msgType == MsgType.Vdm_UnknownMsg)
                                    {
                                        s1_DiscoverIDResponse.UpdateTestResult(TestResult.Fail);
                                        s1_DiscoverIDResponse.UpdateTestDesc($"DUT responded with {pdmRx_1.vdmCmdType.DeclaredName()} at protcol index {pdmRx_1.ActualGlobalIndex}" +
                                            $"but Responds_To_Discov_SOP_UFP is {resp_capFlag?.DeclaredName()},Attempts_Discov_SOP is{resp_udp?.DeclaredName()} and Responds_To_Discov_SOP_DFP is {resp_capFlag?.DeclaredName()}", -1, false);
                                    }
                                    else
                                    {
                                        s1_DiscoverIDResponse.UpdateTestResult(TestResult.Fail);
                                        s1_DiscoverIDResponse.UpdateTestDesc($"DUT responded with {pdmRx_1} at protcol index {pdmRx_1.ActualGlobalIndex}" +
                                            $"but Responds_To_Discov_SOP_UFP is {resp_capFlag?.DeclaredName()},Attempts_Discov_SOP is{resp_udp?.DeclaredName()} and Responds_To_Discov_SOP_DFP is {resp_capFlag?.DeclaredName()}", -1, false);

                                    }
                                    
                                }
                                else
                                {
                                    // Without full support the expectations turn around: a
                                    // structured VDM reply fails under either revision, and an
                                    // unknown VDM reply passes. Any other message type records no
                                    // result in this branch.
                                    if (pdmRx_1.msgType == MsgType.Vdm_StructDsc)
                                    {
                                        if (rev == PD_Spec_Revision.PD_3_0)
                                        {
                                            s1_DiscoverIDResponse.UpdateTestResult(TestResult.Fail);
                                            s1_DiscoverIDResponse.UpdateTestDesc($"DUT responded with {pdmRx_1} at protcol index {pdmRx_1.ActualGlobalIndex}" +
                                                $"but Responds_To_Discov_SOP_UFP is {resp_capFlag?.DeclaredName()},Attempts_Discov_SOP is{resp_udp?.DeclaredName()} and Responds_To_Discov_SOP_DFP is {resp_capFlag?.DeclaredName()}", -1, false);
                                        }
                                        else
                                        {
                                            s1_DiscoverIDResponse.UpdateTestResult(TestResult.Fail);
                                            s1_DiscoverIDResponse.UpdateTestDesc($"DUT responded with {pdmRx_1} at protcol index {pdmRx_1.ActualGlobalIndex}" +
                                               $"but Responds_To_Discov_SOP_UFP is {resp_capFlag?.DeclaredName()},Attempts_Discov_SOP is{resp_udp?.DeclaredName()} and Responds_To_Discov_SOP_DFP is {resp_capFlag?.DeclaredName()}", -1, false);

                                        }
                                    }
                                    else if (pdmRx_1.msgType == MsgType.Vdm_UnknownMsg)
                                    {
                                        s1_DiscoverIDResponse.UpdateTestResult(TestResult.Pass);
                                        s1_DiscoverIDResponse.UpdateTestDesc($"DUT responded with {pdmRx_1.vdmCmdType.DeclaredName()} at the protocol index {pdmRx_1.ActualGlobalIndex}", -1, false);
                                    }
                                  }


                               }
                            else
                            {
                                    // No reply: under PD 2.0, ignoring the request passes only
                                    // when all three capability fields are Exists. Under PD 3.0,
                                    // ignoring it fails.
                                    if (rev == PD_Spec_Revision.PD_2_0)
                                    {
                                        if (resp_capFlag == Status.Exists && rec_capFlag == Status.Exists && resp_udp == Status.Exists)
                                        {

                                            s1_DiscoverIDResponse.UpdateTestResult(TestResult.Pass);
                                            s1_DiscoverIDResponse.UpdateTestDesc("DUT ignored the Tester Initiated Discover ID message", -1, false);
                                        }
                                        else
                                        {
                                            s1_DiscoverIDResponse.UpdateTestResult(TestResult.Fail);
                                            s1_DiscoverIDResponse.UpdateTestDesc("DUT ignored the Tester Initiated Discover ID message " +
                                                $"but Responds_To_Discov_SOP_UFP is {resp_capFlag?.DeclaredName()},Attempts_Discov_SOP is{resp_udp?.DeclaredName()} and Responds_To_Discov_SOP_DFP is {resp_capFlag?.DeclaredName()}", -1, false);
                                        }
                                    }
                                    else
                                    {
                                        s1_DiscoverIDResponse.UpdateTestResult(TestResult.Fail);
                                        s1_DiscoverIDResponse.UpdateTestDesc("DUT ignored the Tester Initiated Discover ID message in PD3.0 Mode", -1, false);
                                    }

                                s1_DiscoverIDResponse.UpdateTestResult(s1_DiscoverIDResponse.TestResult);
                            }

                        }
                        else
                        {
                            // UpdateInComplete_Seq describes the unfinished sequence, and the
                            // check is then marked NC.
                            m_ObjPD2Helper.UpdateInComplete_Seq(s1_DiscoverIDResponse, amsActual_ResponseCheck);
                            s1_DiscoverIDResponse.UpdateTestResult(TestResult.NC);
                        }
                    }
                    else
                    {
                        // No matching AMS means the tester's Discover Identity was never seen. The
                        // check is given a description and marked Inc and then NC.
                        s1_DiscoverIDResponse.UpdateTestResult(TestResult.Inc);
                        s1_DiscoverIDResponse.UpdateTestDesc("Tester failed to initiate Discover Identity", -1, false);
                        s1_DiscoverIDResponse.UpdateTestResult(TestResult.NC);
                    }
                }
            }
            catch (Exception Ex)
            {
                // Exceptions are logged and swallowed, so the sub-result keeps whatever was
                // recorded before the failure and the caller still attaches it.
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
        }
        /// <summary>
        /// PreValidation of the porst parsing
        /// </summary>
        public void PreVal()
        {
            try
            {
                // Registers step ID "1" on objPDMTestStepMetaData under each mode key. Validate
                // calls this before iterating the same DictPDModeIndex entries.
                foreach (KeyValuePair<int, PDModeDetails> item in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(item.Key, new PDMStepID("1"));
                }
            }
            catch (Exception Ex)
            {

                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
        }
        #endregion


        #region Validation
        /// <summary>
        /// Validte the test case for all the test conditions and populate test data
        /// </summary>
        /// <returns>Validation results</returns>
        public override TestCaseHelper.PDTestResult Validate()
        {
            // testResult is the aggregate returned to the caller, and each mode's result is
            // appended to it with AddTest.
            PDTestResult testResult = new PDTestResult(0);
            try
            {
                if (IsFWImple) PreVal();
                // st1_DisIDResponse receives the PD 2.0 Discover ID results and sp1_DiscoverID the
                // PD 3.0 ones. All four share the same test ID.
                PDTestResult st1_DisIDResponse = new PDTestResult("PD2 - Discover ID Response Check", "TEST.PD.VDM.SNK.6#1");
                PDTestResult st1_DisIDstruResponse = new PDTestResult("PD2 - Structured VDM Response Check", "TEST.PD.VDM.SNK.6#1");
                PDTestResult sp1_DiscoverID = new PDTestResult("PD3 - Discover ID Response Check", "TEST.PD.VDM.SNK.6#1");
                PDTestResult sp1_DiscoverIDstru = new PDTestResult("PD3 - Structured VDM Response Check", "TEST.PD.VDM.SNK.6#1");

                base.Validate();
                // When Check_PC_CP_Assertion returns true, the aggregate is returned at once with
                // what that check recorded, and no mode is evaluated.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(testResult))
                {
                    return testResult;
                }
                List<AtomicMessageSequence> atomicSeqList = this.m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // The modes are copied into a list so that loop index i can be handed to
                // GetAMSStSpInd and GetAssertionPacketStSpInd. Those helpers locate the i-th
                // mode's AMS window and assertion packet.
                List<KeyValuePair<int, PDModeDetails>> lstSSupport = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                int stIndex = 0, spIndex = 0;
                PD_Spec_Revision rev = PD_Spec_Revision.None;
                string _module = "PD2 Mode";
                string _module1 = "PD3 Mode";
                PDTestResult _PD2 = new PDTestResult(_module, "");
                PDTestResult _PD3 = new PDTestResult(_module1, "");
                for (int i = 0; i < lstSSupport.Count; i++)
                {
                    PDTestResult objresult = new PDTestResult(0);
                    objresult.TestName = lstSSupport[i].Value.TestConditionName;
                    stIndex = -1;
                    spIndex = -1;
                    rev = lstSSupport[i].Value.rev;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out stIndex, out spIndex, atomicSeqList);
                    int assPortIndex = 0;
                    int assAMSIndex = 0;
                    List<PDMessage> pdMessageList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out assPortIndex, out assAMSIndex, pdMessageList);
                    // Bundles the message list, the assertion port and AMS indices, and the AMS
                    // start and stop indices for this mode. The validation helpers scope their
                    // search with it.
                    CurrentIterationDetails objCurentIterationDetail = new CurrentIterationDetails(pdMessageList, assPortIndex, assAMSIndex, atomicSeqList, stIndex, spIndex);
                    if (IsFWImple)
                    {
                        // _PD3, _PD2 and the two sub-results are created outside the loop. A
                        // revision seen in several modes therefore adds to the same objects, which
                        // carry the last such mode's TestConditionName.
                        if (rev == PD_Spec_Revision.PD_3_0)
                        {
                            _PD3.TestName = lstSSupport[i].Value.TestConditionName;
                            _PD3 = Validation_FW_Implemented_Config(_PD3, sp1_DiscoverID, rev, objCurentIterationDetail);

                          
                            testResult.AddTest(_PD3);
                        }
                        else if (rev == PD_Spec_Revision.PD_2_0)
                        {
                            _PD2.TestName = lstSSupport[i].Value.TestConditionName;
                            _PD2 = Validation_FW_Implemented_Config(_PD2, st1_DisIDResponse, rev, objCurentIterationDetail);
                            testResult.AddTest(_PD2);
                        }
                        else
                        {
                            // An unrecognised revision adds no sub-test and only marks the
                            // aggregate Inc with a description.
                            testResult.UpdateTestDesc("Invalid PD Spec Revision", -1, false);
                            testResult.UpdateTestResult(TestResult.Inc);
                        }
                    }
                }

            }
            catch (Exception Ex)
            {
                // After an exception is logged, the aggregate built so far is still returned.
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
            return testResult;
        }

        /// <summary>
        /// Validate test case and populate the test result 
        /// FW implementation
        /// </summary>
        /// <param name="obj_Tst">Obj_Tst Test case</param>
        /// <param name="st1_DiscoverID">Discover Id response object</param>
        /// <param name="rev">Revision number</param>
        /// <param name="objCurentIterationDetail">Details regarding start and stop index for amd sets associated with a particular test condition</param>
        /// <returns>Test Result</returns>
        private TestCaseHelper.PDTestResult Validation_FW_Implemented_Config(TestCaseHelper.PDTestResult obj_Tst, TestCaseHelper.PDTestResult st1_DiscoverID, PD_Spec_Revision rev, CurrentIterationDetails objCurentIterationDetail)
        {
            try
            {
                // ValidateStructuredVDM_RevisionFwVal catches its own exceptions, so AddTest below
                // still attaches the sub-result even when its checks stopped partway.
                this.ValidateStructuredVDM_RevisionFwVal(st1_DiscoverID, objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, rev, objCurentIterationDetail);
                obj_Tst.AddTest(st1_DiscoverID);
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
            return obj_Tst;
        }

        #endregion

        /// <summary>
        /// Generate the Message Group WithOut Source PDO
        /// </summary>
        /// <returns>Status of building Message Group: True or False</returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool _status = true;
            try
            {
                // Dual role power and tester communication are turned off while frames are built.
                // IsTesterCommEn is switched back on only if every step below succeeds.
                this.m_ObjConfHelp.m_iDualRolePower = 0;
                this.m_ObjConfHelp.Src_PDO[0].USBCommCapbitCleared = false;
                this.m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                FwMsgGrp Obj_msgGrp = this.m_ObjConfHelp.MessageGroup_AfterPDC;
                FwMsgGrp msgGrp_BU = this.m_ObjConfHelp.MessageGroup_Before_BU;
                FwMsgCfg msgcfg2 = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);

                // Sets the transmit timer on the DR swap frame only; the Discover Identity frames
                // keep their default.
                msgcfg2.TxTimer = 5;

                // SendDRSwap fills m_databuffer_PDC, which is copied into msgcfg2 immediately. The
                // same buffer is read again after SetVDMRevNum, so each copy must follow its own
                // call.
                m_ObjConfHelp.m_objPDCtrl.SendDRSwap(DR_SWAP_ENUM.DFP);
                msgcfg2.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                // The DR swap goes into the group sent before BU. The Discover Identity request
                // and the frame after it go into the after-PDC group.
                msgGrp_BU.msgList.Add(msgcfg2);

                // This request is sent on SOP, as is the frame after it.
                FwMsgCfg TesterStrucDsc = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Value 3 here is what ValidateStructuredVDM_RevisionFwVal expects to find in the
                // request's VDM_STRU_VER field.
                this.m_ObjConfHelp.m_objPDCtrl.SetVDMRevNum(3, true);
                TesterStrucDsc.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);

                Obj_msgGrp.msgList.Add(TesterStrucDsc);
                // modeValue becomes the single payload data object of the next frame, whose header
                // is set with the values 4175, 1 and 1.
                uint modeValue = 0xFF008001;

                FwMsgCfg frame = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                frame.UpdateHeader(4175, 1, 1, false);
                frame.UpdatePayload(new List<uint>() { modeValue });
                Obj_msgGrp.msgList.Add(frame);

                // Writes the group back so the after-PDC group holds the two frames just added.
                m_ObjConfHelp.MessageGroup_AfterPDC = Obj_msgGrp;

                this.m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            catch (Exception Ex)
            {
                // On failure the method logs and returns false, and IsTesterCommEn stays false
                // because the re-enable step was skipped.
                _status = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
            return _status;
        }
    }
}
