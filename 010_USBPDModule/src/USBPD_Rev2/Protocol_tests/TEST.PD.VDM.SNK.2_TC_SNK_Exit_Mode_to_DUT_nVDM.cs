/*
 * Builds and judges a sink-side USB Power Delivery test in which the tester sends an Exit Mode VDM
 * to the unit under test (UUT) and the captured reply is checked. Configure fills the message
 * groups through ConstructAfterPDCMessageGroup and sets tester fields when IsFWImple is false, and
 * only calls the base when it is true. In the IsFWImple path, Validate walks each supported PD
 * mode and builds a CurrentIterationDetails window over the captured messages and AMS list. It
 * then runs SVID_ValidationFwCfg on the Discover_SVIDs sequence, and calls ExitMode_Validation
 * only when that returns true. Per-mode results collect under a "PD3 Mode" or "PD2 Mode" group,
 * chosen by the mode's PD_Spec_Revision value. The configuration and validation methods catch and
 * log their own exceptions, so a thrown error leaves results and return flags as they stood at
 * that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using System.Windows.Forms;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using AppFrameWork;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// Test case for a sink receiving an Exit Mode request. It overrides the base configure,
    /// validate and message-group hooks, and adds the step checkers that Validate chains together.
    /// </summary>
    class TEST_PD_VDM_SNK_2_Exit_Mode_without_Entering: USBPD_2_TestCase
    {
        /// <summary>
        /// Declares the PD modes this test runs in. The constructor sets it to PD2ANDPD3.
        /// </summary>
        public override SelvaDex.SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// Passes the three helpers to the base, then fixes the supported PD modes and reads the
        /// IsFWImple flag.
        /// </summary>
        public TEST_PD_VDM_SNK_2_Exit_Mode_without_Entering(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil,valHelper)
        {
            //Test Configuration Details
            m_SupportedPDVersion = SupportedPDMode.PD2ANDPD3;

            // IsFWImple is read once here from the host. It later picks the Configure branch and
            // decides whether Validate runs PreVal and the per-mode checks.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        
        /// <summary>
        /// In the IsFWImple path the result is true whatever base.Configure returns. In the other
        /// path it is base.Configure's own result. A caught exception gives false.
        /// </summary>
        public override bool Configure()
        {
            bool ret = true;
            try
            {
                
                if (IsFWImple)
                {
                    ret = true;
                    base.Configure();
                }
                else
                {
                  
                    // Must run before the next line, because it sets m_iDualRolePower to 0 and the
                    // tester field record reads that value.
                    ConstructAfterPDCMessageGroup();
                    // The middle argument is the m_iDualRolePower value just set to 0 by
                    // ConstructAfterPDCMessageGroup.
                    TesterFields_Validation tstrpkt = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(tstrpkt);

                    ret = base.Configure();
                }
            }
            catch (Exception EXP)
            {
                ret = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(EXP);
            }
            return ret;
        }
       
    
        /// <summary>
        /// Judges a VDM reply against the VIF field Modal_Operation_Supported_SOP.
        /// PresentAndSupported paired with an ACK passes, and NotPresent paired with a NAK passes;
        /// every other pairing fails, as does a VIF value that the lookup helper rejects. The
        /// return value does not follow that verdict: it is false only for a NAK reply. So a
        /// NotPresent VIF with a NAK reply gives Passed but returns false.
        /// </summary>
        public bool VDMCheck(PDTestResult objtestCase, PDMessage respMsg)
        {
            bool ret = true;
            try
            {
                // The value is nullable. When it is null, the description below prints an empty
                // status name.
                Status? supp_mode = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement
                    (USB_PD_Module_C2_Enums.Modal_Operation_Supported_SOP);

                // When this check fails, the verdict is Failure with a request to fix the VIF
                // field. The return value is still decided by the NAK test further down.
                if (ModuleHelper.TryGetVIFElementStatus_New(supp_mode, objtestCase, USB_PD_Module_C2_Enums.Modal_Operation_Supported_SOP))
                {
                    objtestCase.UpdateTestDesc("Modal_Operation_Supported_SOP in VIF : '" + (supp_mode?.DeclaredName() ?? "").ToUpper()+
                        "' and in UUT response : '" + respMsg.vdmCmdType.DeclaredName()+"'",-1,false);
                    // A single & on two bools evaluates both sides but gives the same result as
                    // &&. Example: PresentAndSupported with a NAK reply matches neither pair and
                    // fails.
                    if ((supp_mode == Status.PresentAndSupported & respMsg.vdmCmdType == VDM_CMD_Type.ACK)
                        || (supp_mode == Status.NotPresent & respMsg.vdmCmdType == VDM_CMD_Type.nAK))
                    {
                        objtestCase.UpdateTestResult(AppFrameWork.TestResult.Passed);
                    }
                    else
                    {
                        objtestCase.UpdateTestResult(AppFrameWork.TestResult.Failure);
                    }

                }
                else
                {
                    objtestCase.UpdateTestDesc("Check the VIF field : Model_Operation_Supported_SOP"
                        + " and rerun the test case ");
                    objtestCase.UpdateTestResult(AppFrameWork.TestResult.Failure);
                }

                
                // The return tracks only the reply type. Through SVID_ValidationFwCfg, a false
                // here makes ValidationChanges_FirmwareConfig skip the Exit Mode check and mark it
                // Passed.
                if (respMsg.vdmCmdType == VDM_CMD_Type.nAK)
                {
                    ret = false;
                }
            }
            catch (Exception EXP)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(EXP);
            }
            return ret;
        }
        /// <summary>
        /// Finds the TC_SNK_Exit_Mode_to_DUT_nVDM sequence between the given AMS indexes. Element 0
        /// is the tester's request and element 1 the UUT's reply. It passes only when the GoodCRC
        /// helper returns a message and the reply's VDM command type is NAK. It returns false for a
        /// missing tester message, a sequence that did not complete successfully, or no sequence at
        /// all.
        /// </summary>
        public bool ExitMode_Validation(int iStAMS, int iSpAMS, TestCaseHelper.PDTestResult objtestCase)
        {
            bool ret = true;
            try
            {
                // The start and stop indexes are the ones GetAMSStSpInd produced for the current
                // PD mode, so only that mode's part of the capture is searched.
                AMS_validation.GetDesiredAMS_Param objdesamsParam = new AMS_validation.GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.TC_SNK_Exit_Mode_to_DUT_nVDM);

                // A null result means no matching sequence in that range. It is reported as
                // Boderline at the end of the method, as a tester-side failure.
                AtomicMessageSequence AMS_validation_ams = m_ObjPD2Helper.GetDesiredAMS(objdesamsParam,true);
                
                int amsIndex = -1;
                PDMessage objSOPMSG = null;

                
                
                if (AMS_validation_ams != null)
                {
                    amsIndex = AMS_validation_ams.AmsIndex;

                    if (AMS_validation_ams.AMSCompletionStatus == AMSStatus.Success)
                    {
                        // The obtained index points into the whole captured message list, not into
                        // this sequence.
                        int build_test_msg_ind = AMS_validation_ams.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                        objSOPMSG = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(build_test_msg_ind);

                        // A second captured element means the sink replied. Otherwise the sink
                        // ignored the request, and that is a failure.
                        if (objSOPMSG == null)
                        {
                            ret = false;
                            objtestCase.UpdateTestDesc("Tester packet missing, verify the AMS/Protocol capture and confirm the failure ",-1,false);
                            objtestCase.UpdateTestResult(AppFrameWork.TestResult.Boderline);
                        }
                        else if (AMS_validation_ams.ExpAMS.AmsElement.Count > 1 && AMS_validation_ams.ExpAMS.AmsElement[1].ObtainedPDMsgIndex >= 0)
                        {
                            // Reached only when a second element exists with a non-negative index.
                            // That index is used directly on TotalmsgList.
                            int build_test_msg_ind2 = AMS_validation_ams.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            PDMessage respPDmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[build_test_msg_ind2];
                            PDMessage goodcrcResp = null;

                            // The same helper gets 0.025 here but 0.015 in both SVID checks below.
                            double dTPCSopPrime = 0.025;
                            // When this helper returns null, this method writes no verdict of its
                            // own.
                            goodcrcResp = m_ObjPD2Helper.GetGoodCRC_AfterTstrInit(objSOPMSG, respPDmsg, objtestCase, dTPCSopPrime);
                            
                            if (goodcrcResp != null)
                            {
                                // Only a NAK passes. Any other reply, such as an ACK or a Busy,
                                // fails, and the description names the reply's message type rather
                                // than its VDM command type.
                                if (respPDmsg.vdmCmdType == VDM_CMD_Type.nAK)
                                {
                                    objtestCase.UpdateTestDesc("UUT respond with Exit Mode NAK",-1,false);
                                    objtestCase.UpdateTestResult(AppFrameWork.TestResult.Passed);
                                }
                                else
                                {
                                    objtestCase.UpdateTestDesc("UUT respond with : "+respPDmsg.msgType.DeclaredName(), -1, false);
                                    objtestCase.UpdateTestResult(AppFrameWork.TestResult.Failure);
                                }
                            }
                        }
                        else
                        {
                            // The test result is Failure on this path, but ret stays true.
                            objtestCase.UpdateTestDesc("DUT ignored the Tester initiated Exit Mode message",-1,false);
                            objtestCase.UpdateTestResult(AppFrameWork.TestResult.Failure);
                        }
                    }
                    else
                    {
                        // Any status other than Success sets ret false. The branches below decide
                        // between a UUT failure and a Boderline result.
                        ret = false;
                        // Missing UUT packets count as a UUT failure. Missing or failed tester
                        // packets only give Boderline, and the message asks for the capture to be
                        // checked.
                        if (AMS_validation_ams.AMSCompletionStatus == AMSStatus.Missed || AMS_validation_ams.AMSCompletionStatus == AMSStatus.Missed)
                        {
                            objtestCase.UpdateTestDesc("DUT packet missing, verify the AMS/Protocol capture and confirm the failure ",-1,false);
                            objtestCase.UpdateTestResult(AppFrameWork.TestResult.Failure);
                        }
                        else if (AMS_validation_ams.AMSCompletionStatus == AMSStatus.TesterPktMiss || AMS_validation_ams.AMSCompletionStatus == AMSStatus.TesterFailed)
                        {
                            objtestCase.UpdateTestDesc("Tester packet missing, verify the AMS/Protocol capture and confirm the failure ",-1,false);
                            objtestCase.UpdateTestResult(AppFrameWork.TestResult.Boderline);
                        }
                        else
                        {
                            // Any other status, one not listed above, is reported as an unknown
                            // failure.
                            objtestCase.UpdateTestResult(AppFrameWork.TestResult.Failure);
                            objtestCase.UpdateTestDesc("Unknown failure, Verify the AMS/protocol capture and confirm the failure",-1,false);
                        }
                    }
                }
                else
                {
                    // No sequence was found in the given range, so the tester is reported as not
                    // having sent Exit Mode.
                    ret = false;
                    objtestCase.UpdateTestDesc("Tester failed to initiate Exit_Mode",-1,false);
                    objtestCase.UpdateTestResult(AppFrameWork.TestResult.Boderline);
                }

            }
            catch (Exception EXP)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(EXP);
            }
            return ret;
        }

        /// <summary>
        /// Counterpart of SVID_ValidationFwCfg that finds the sequence by explicit start and stop
        /// AMS indexes. A Busy reply passes without any busy-count check. A Not_Supported reply is
        /// judged against three VIF discovery fields whatever rev is. When no reply was captured,
        /// it passes only under HardReset with all three fields NotPresent. Any other reply is
        /// handed to VDMCheck.
        /// </summary>
        public bool SVID_Validation(int iStAMS, int iSpAMS, TestCaseHelper.PDTestResult objtestCase, AMS_validation.AMSName VDM_Ams = AMSName.DiscoverID_nBusyCount, PD_Spec_Revision rev = PD_Spec_Revision.HardReset)
        {
            bool ret = true;
            try
            {
                // These three VIF values are compared only by == Status.NotPresent. A null lifted
                // comparison is false, so an unread field blocks the paths that need all three to
                // be NotPresent.
                Status? respDis_SOP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement
                   (USB_PD_Module_C2_Enums.Responds_To_Discov_SOP_UFP);
                Status? disid_DFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement
                     (USB_PD_Module_C2_Enums.Responds_To_Discov_SOP_DFP);
                Status? disidAtt_SOP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement
                    (USB_PD_Module_C2_Enums.Attempts_Discov_SOP);

                AMS_validation.GetDesiredAMS_Param objdesamsParam = new AMS_validation.GetDesiredAMS_Param(iStAMS, iSpAMS, VDM_Ams);

                // The same lookup as in ExitMode_Validation, but for the sequence named by VDM_Ams
                // (DiscoverID_nBusyCount unless the caller gives another).
                AtomicMessageSequence AMS_validation_ams = m_ObjPD2Helper.GetDesiredAMS(objdesamsParam,true);

                int amsIndex = -1;
                PDMessage objSOPMSG = null;



                if (AMS_validation_ams != null)
                {
                    amsIndex = AMS_validation_ams.AmsIndex;

                    if (AMS_validation_ams.AMSCompletionStatus == AMSStatus.Success)
                    {

                        int build_test_msg_ind = AMS_validation_ams.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                         // Unlike the IsFWImple variant, this reads the tester message by direct
                         // index with no null check.
                         objSOPMSG = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[build_test_msg_ind];

                        // A second element is taken as a captured reply. Without one, the UUT is
                        // treated as having ignored the request.
                        if (AMS_validation_ams.ExpAMS.AmsElement.Count > 1)
                        {
                            int build_test_msg_ind2 = AMS_validation_ams.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;

                            PDMessage respPDmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[build_test_msg_ind2];
                            PDMessage goodcrcResp = null;

                            // A second argument of 0.015 is passed to the GoodCRC helper, the same
                            // value SVID_ValidationFwCfg uses.
                            double dTPCSopPrime = 0.015;

                            goodcrcResp = m_ObjPD2Helper.GetGoodCRC_AfterTstrInit(objSOPMSG, respPDmsg, objtestCase, dTPCSopPrime);

                            if (goodcrcResp != null)
                            {
                                // A Busy reply passes at once here. The IsFWImple variant also
                                // requires the busy-count helper to accept the sequence.
                                if (respPDmsg.vdmCmdType == VDM_CMD_Type.Busy)
                                {
                                    objtestCase.UpdateTestResult(AppFrameWork.TestResult.Passed);
                                    objtestCase.UpdateTestDesc("DUT sent Responder_BUSY message for the Tester initiated Discover ID message",-1,false);
                                }
                                else if (respPDmsg.msgType == MsgType.Not_Supported)
                                {
                                    // Example: all three fields NotPresent plus a Not_Supported
                                    // reply gives Passed. If any field is PresentAndSupported or
                                    // null, the result is Failure with all three values listed.
                                    if (respDis_SOP == Status.NotPresent && disid_DFP == Status.NotPresent && disidAtt_SOP == Status.NotPresent)
                                    {
                                        objtestCase.UpdateTestResult(AppFrameWork.TestResult.Passed);
                                        objtestCase.UpdateTestDesc("DUT sent Not_supported message for the Tester initiated Discover ID message",-1,false);
                                    }
                                    else
                                    {
                                        objtestCase.UpdateTestResult(AppFrameWork.TestResult.Failure);
                                        objtestCase.UpdateTestDesc("DUT sent Not_Supported for "+VDM_Ams.DeclaredName()+" but in VIF " +
                                            "Responds_To_Discov_SOP_UFP : " + respDis_SOP?.DeclaredName() +
                                            ",Attempts_Discov_SOP :" + disidAtt_SOP?.DeclaredName() +
                                            " and Responds_To_Discov_SOP_DFP :" + disid_DFP?.DeclaredName()+"",-1,false);
                                    }
                                    // Not_Supported returns false whether it passed or failed, so
                                    // a caller that acts on true does not go on to the next step.
                                    ret = false;
                                }
                                else
                                {
                                    // An ACK or NAK reply is judged by VDMCheck, and its return
                                    // (false only for a NAK) becomes this method's return.
                                    ret = VDMCheck(objtestCase, respPDmsg);
                                }
                            }
                        }
                        else
                        {
                            // Ignoring the request can pass only under HardReset, which the
                            // messages call PD2 Mode. Under any other revision it fails with a PD3
                            // Mode message.
                            if (rev == PD_Spec_Revision.HardReset)
                            {
                                if (respDis_SOP == Status.NotPresent && disid_DFP == Status.NotPresent && disidAtt_SOP == Status.NotPresent)
                                {
                                    objtestCase.UpdateTestResult(AppFrameWork.TestResult.Passed);
                                    objtestCase.UpdateTestDesc("DUT ignored the Tester initiated Discover ID message in PD2 Mode",-1,false);
                                }
                                else
                                {
                                    objtestCase.UpdateTestResult(AppFrameWork.TestResult.Failure);
                                    objtestCase.UpdateTestDesc("DUT ignored the response message for " + VDM_Ams.DeclaredName() + "but in VIF " +
                                        "Responds_To_Discov_SOP_UFP : " + respDis_SOP?.DeclaredName() +
                                        ",Attempts_Discov_SOP :" + disidAtt_SOP?.DeclaredName() +
                                        " and Responds_To_Discov_SOP_DFP :" + disid_DFP?.DeclaredName()+"",-1,false);
                                }
                            }
                            else
                            {
                                objtestCase.UpdateTestResult(AppFrameWork.TestResult.Failure);
                                objtestCase.UpdateTestDesc("DUT ignored the Tester initiated Discover ID message in PD3 Mode",-1,false);
                            }
                            // Every ignored-request outcome returns false, including the passing
                            // one.
                            ret = false;
                        }
                    }
                    else
                    {
                        // Same status mapping as in ExitMode_Validation: missing UUT packets fail
                        // and tester-side problems are Boderline.
                        ret = false;
                        if (AMS_validation_ams.AMSCompletionStatus == AMSStatus.Missed || AMS_validation_ams.AMSCompletionStatus == AMSStatus.Missed)
                        {
                            objtestCase.UpdateTestDesc("DUT packet missing, verify the AMS/Protocol capture and confirm the failure ",-1,false);
                            objtestCase.UpdateTestResult(AppFrameWork.TestResult.Failure);
                        }
                        else if (AMS_validation_ams.AMSCompletionStatus == AMSStatus.TesterPktMiss || AMS_validation_ams.AMSCompletionStatus == AMSStatus.TesterFailed)
                        {
                            objtestCase.UpdateTestDesc("Tester packet missing, verify the AMS/Protocol capture and confirm the failure ",-1,false);
                            objtestCase.UpdateTestResult(AppFrameWork.TestResult.Boderline);
                        }
                        else
                        {
                            objtestCase.UpdateTestResult(AppFrameWork.TestResult.Failure);
                            objtestCase.UpdateTestDesc("Unknown failure, Verify the AMS/protocol capture and confirm the failure",-1,false);
                        }
                    }
                }
                else
                {
                    // The description names the requested sequence through VDM_Ams.DeclaredName().
                    ret = false;
                    objtestCase.UpdateTestDesc("Tester failed to initiate :"+VDM_Ams.DeclaredName(),-1,false);
                    objtestCase.UpdateTestResult(AppFrameWork.TestResult.Boderline);
                }

            }
            catch (Exception EXP)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(EXP);
            }
            return ret;
        }
        #region "Firmware config"
      /// <summary>
      /// Checks the UUT's reply to the tester's VDM within one PD mode's window.
      /// ValidationChanges_FirmwareConfig calls it with Discover_SVIDs. Busy replies need
      /// ValidateDiscoverID_nBusyCount to set its handled flag. Not_Supported can pass only under
      /// SoftReset with all three VIF discovery fields NotPresent. A missing reply goes to
      /// ValidateIgnoreMessage. Not_Supported, ignored requests, tester or sequence problems and a
      /// NAK seen by VDMCheck return false. The caller runs the Exit Mode check only on true.
      /// </summary>
      public bool SVID_ValidationFwCfg(CurrentIterationDetails objCurentIterationDetail, TestCaseHelper.PDTestResult objtestCase, AMS_validation.AMSName VDM_Ams = AMSName.DiscoverID_nBusyCount, PD_Spec_Revision rev = PD_Spec_Revision.HardReset)
        {
            bool ret = true;
            try
            {
                // As in SVID_Validation, a null VIF value never equals NotPresent, so it sends the
                // all-NotPresent checks to Failure.
                Status? respDis_SOP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement
                   (USB_PD_Module_C2_Enums.Responds_To_Discov_SOP_UFP);
                Status? disid_DFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement
                     (USB_PD_Module_C2_Enums.Responds_To_Discov_SOP_DFP);
                Status? disidAtt_SOP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement
                    (USB_PD_Module_C2_Enums.Attempts_Discov_SOP);

                int iSpamsind = objCurentIterationDetail.iSPAmsList;
                List<PDMessage> objpdmsglistCurInd = objCurentIterationDetail.msgList;
                       
                // Passed by ref to ValidateDiscoverID_nBusyCount. It starts false, so only that
                // helper can make the Busy path pass.
                bool bis_PRbusyHandled = false;
                int iSamsIndex = 1;
                int amsListIndStrt = 0; int AmsSpIndCurIter = 0;

                // Searches inside this PD mode's iteration window, where SVID_Validation uses
                // explicit AMS start and stop indexes.
                AtomicMessageSequence AMS_validation_ams = m_ObjPD2Helper.FindAMSForCheckID(objtestCase, iSamsIndex, objCurentIterationDetail, out amsListIndStrt, out AmsSpIndCurIter, VDM_Ams);

                int amsIndex = -1;
                PDMessage objSOPMSG = null;

                if (AMS_validation_ams != null)
                {
                    amsIndex = AMS_validation_ams.AmsIndex;

                    if (AMS_validation_ams.AMSCompletionStatus == AMSStatus.Success)
                    {

                        int build_test_msg_ind = AMS_validation_ams.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                        // This lookup is null-checked. A null result gives Boderline with a
                        // missing-tester-packet message.
                        objSOPMSG = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(build_test_msg_ind);

                        if (objSOPMSG == null)
                        {
                            ret = false;
                            objtestCase.UpdateTestDesc("Tester packet missing, verify the AMS/Protocol capture and confirm the failure ");
                            objtestCase.UpdateTestResult(AppFrameWork.TestResult.Boderline);
                        }
                        else
                        {
                            if (AMS_validation_ams.ExpAMS.AmsElement.Count > 1)
                            {
                                int build_test_msg_ind2 = (AMS_validation_ams.ExpAMS.AmsElement[1].ObtainedPDMsgIndex);


                                // A negative obtained index is mapped to null, and the request is
                                // then handled as ignored in the else branch below.
                                PDMessage respPDmsg = (build_test_msg_ind2 >= 0) ? m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[build_test_msg_ind2] : null;


                                if (respPDmsg != null)
                                {

                                    PDMessage goodcrcResp = null;

                                    double dTPCSopPrime = 0.015;

                                    goodcrcResp = m_ObjPD2Helper.GetGoodCRC_AfterTstrInit(objSOPMSG, respPDmsg, objtestCase, dTPCSopPrime);

                                    if (goodcrcResp != null)
                                    {
                                        // The Busy reply alone does not decide the verdict. The
                                        // helper scans the window's messages between iStAmsList
                                        // and iSPAmsList for this sequence name and SOP type, and
                                        // the result is Passed only if the helper sets
                                        // bis_PRbusyHandled.
                                        if (respPDmsg.vdmCmdType == VDM_CMD_Type.Busy)
                                        {

                                            objtestCase.UpdateTestDesc("DUT sent Responder_BUSY message for the Tester initiated Discover ID message");

                                            m_ObjPD2Helper.ValidateDiscoverID_nBusyCount(objCurentIterationDetail.msgList, objCurentIterationDetail.iStAmsList,
                                                   objCurentIterationDetail.iSPAmsList, AMS_validation_ams.m_AMSName,
                                                   AMS_validation_ams.SopType, true, false, ref bis_PRbusyHandled);
                                            if (bis_PRbusyHandled)
                                            {
                                                objtestCase.UpdateTestResult(AppFrameWork.TestResult.Passed);
                                            }
                                            else
                                            {
                                                objtestCase.UpdateTestResult(AppFrameWork.TestResult.Failure);
                                            }
                                        }
                                        else if (respPDmsg.msgType == MsgType.Not_Supported)
                                        {
                                            // Not_Supported is acceptable only under SoftReset,
                                            // which the caller groups as PD3 Mode. Under HardReset
                                            // it always fails with a PD2 Mode message, whatever
                                            // the VIF values.
                                            if (rev == PD_Spec_Revision.SoftReset)
                                            {
                                               if (respDis_SOP == Status.NotPresent && disid_DFP == Status.NotPresent && disidAtt_SOP == Status.NotPresent)
                                                {
                                                    objtestCase.UpdateTestResult(AppFrameWork.TestResult.Passed);
                                                    objtestCase.UpdateTestDesc("DUT sent Not_supported message for the Tester initiated Discover ID message");
                                                }
                                                else
                                                {
                                                    objtestCase.UpdateTestResult(AppFrameWork.TestResult.Failure);
                                                    objtestCase.UpdateTestDesc("DUT sent Not_Supported for " + VDM_Ams.DeclaredName() + " but in VIF " +
                                                        "Responds_To_Discov_SOP_UFP : " + respDis_SOP?.DeclaredName() +
                                                        ",Attempts_Discov_SOP :" + disidAtt_SOP?.DeclaredName() +
                                                        " and Responds_To_Discov_SOP_DFP :" + disid_DFP?.DeclaredName());
                                                }
                                            }
                                            else
                                            {
                                                objtestCase.UpdateTestResult(AppFrameWork.TestResult.Failure);
                                                objtestCase.UpdateTestDesc("DUT sent "+MsgType.Not_Supported.DeclaredName()+" the " + OriginType.Tester.DeclaredName() + " initiated Discover ID message in PD2 Mode");
                                            }

                                            // False in every Not_Supported case, so the caller
                                            // marks the Exit Mode step Passed without checking it.
                                            ret = false;
                                        }
                                        else
                                        {
                                            // An ACK keeps the return true and the Exit Mode check
                                            // runs next. A NAK returns false.
                                            ret = VDMCheck(objtestCase, respPDmsg);
                                        }
                                    }


                                    // Runs after the verdict above for any reply that is not a
                                    // GoodCRC, even when the GoodCRC helper returned null. For a
                                    // Busy reply, the busy-count helper runs a second time with
                                    // the same flag. When the flag stays false, a Failure is
                                    // recorded that cites the nBusyCount limit and the reply's
                                    // protocol index.
                                    if (respPDmsg.msgType != MsgType.GoodCRC)
                                    {
                                        m_ObjPD2Helper.ValidateDiscoverID_nBusyCount(objCurentIterationDetail.msgList, objCurentIterationDetail.iStAmsList,
                                                    objCurentIterationDetail.iSPAmsList, AMS_validation_ams.m_AMSName,
                                                    AMS_validation_ams.SopType, true, false, ref bis_PRbusyHandled);
                                        if (!bis_PRbusyHandled)
                                        {
                                            objtestCase.UpdateTestResult(AppFrameWork.TestResult.Failure);
                                            objtestCase.UpdateTestDesc(OriginType.Port_Partner.DeclaredName() + " responded with " + respPDmsg.msgType.DeclaredName() + " PD Message more than "
                                            +PDSpecLimits.nBusyCount + " at protocol index "+respPDmsg.ActualGlobalIndex+".");

                                        }
                                    }
                                }
                                else
                                {
                                    // A declared second element with no captured message is
                                    // treated the same as having no second element at all.
                                    ret = ValidateIgnoreMessage(objtestCase, respDis_SOP, disid_DFP, disidAtt_SOP, rev, VDM_Ams);
                                }


                            }
                            else
                            {
                                ret = ValidateIgnoreMessage(objtestCase, respDis_SOP, disid_DFP, disidAtt_SOP, rev, VDM_Ams);

                            }
                        }
                    }
                    else
                    {
                        ret = false;
                        // The same status mapping as the other checkers, without the extra
                        // description arguments.
                        if (AMS_validation_ams.AMSCompletionStatus == AMSStatus.Missed || AMS_validation_ams.AMSCompletionStatus == AMSStatus.Missed)
                        {
                            objtestCase.UpdateTestDesc("DUT packet missing, verify the AMS/Protocol capture and confirm the failure ");
                            objtestCase.UpdateTestResult(AppFrameWork.TestResult.Failure);
                        }
                        else if (AMS_validation_ams.AMSCompletionStatus == AMSStatus.TesterPktMiss || AMS_validation_ams.AMSCompletionStatus == AMSStatus.TesterFailed)
                        {
                            objtestCase.UpdateTestDesc("Tester packet missing, verify the AMS/Protocol capture and confirm the failure ");
                            objtestCase.UpdateTestResult(AppFrameWork.TestResult.Boderline);
                        }
                        else
                        {
                            objtestCase.UpdateTestResult(AppFrameWork.TestResult.Failure);
                            objtestCase.UpdateTestDesc("Unknown failure, Verify the AMS/protocol capture and confirm the failure");
                        }
                    }
                }
                else
                {
                    // FindAMSForCheckID found no matching sequence in this mode's window.
                    ret = false;
                    objtestCase.UpdateTestDesc("Tester failed to initiate :" + VDM_Ams.DeclaredName());
                    objtestCase.UpdateTestResult(AppFrameWork.TestResult.Boderline);
                }

            }
            catch (Exception EXP)
            {



                PDValidationHelper.LogExceptionIntoDebugLogger(EXP);
            }
            return ret;
        }
        #endregion

      
        #region "Validate"
        /// <summary>
        /// Adds step "1" as the test step condition for every PD mode index key. Validate calls it
        /// before base.Validate, and only when IsFWImple is true.
        /// </summary>
        public void PreVal()
        {
            try
            {
                foreach (KeyValuePair<int, PDModeDetails> objFR in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(objFR.Key, new PDMStepID("1"));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Returns the same CTSTest-priority result object on every path, including after a caught
        /// exception.
        /// </summary>
        public override PDTestResult Validate()
        {
            var TestCaseResult = new PDTestResult(TestValidationPriority.CTSTest);
            try
            {
                if (IsFWImple)
                    PreVal();
                base.Validate();


                // When this assertion check returns true, the result is returned as the helper
                // left it and no per-mode checks run.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(TestCaseResult))
                {
                    return TestCaseResult;
                }
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(TestCaseResult);
                }
                else
                {
                }
            }
            catch (Exception EXP)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(EXP);
            }
            return TestCaseResult;
        }
        #endregion

        #region "ValidationChanges"

        /// <summary>
        /// Runs the two chained checks once per supported PD mode. Children numbered #1 (SVID
        /// response) and #2 (Exit Mode) are added under a "PD3 Mode" or "PD2 Mode" group, depending
        /// on the mode's revision value.
        /// </summary>
        void ValidationChanges_FirmwareConfig( TestCaseHelper.PDTestResult  retVal)
        {
            try
            {
                PDTestResult objFirmwarePdModeResults = new PDTestResult("PD3 Mode", "");
                PDTestResult objFirmwarePd2ModeResults = new PDTestResult("PD2 Mode", "");
                List<AtomicMessageSequence> AMSList_Port1 = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // The dictionary is copied to a list so that the loop position i can be passed to
                // the index helpers. Those helpers take i, not the dictionary key.
                List<KeyValuePair<int, PDModeDetails>> m_SupportedPDModes_Details_DictPDModeIndex = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList<KeyValuePair<int, PDModeDetails>>();


                int iSpams = 0;
                int iStams = 0;
                PD_Spec_Revision spec_rev = PD_Spec_Revision.invalid;


                for (int i = 0; i < m_SupportedPDModes_Details_DictPDModeIndex.Count; i++)
                {
                    iSpams = -1;
                    iStams = -1;
                    spec_rev = m_SupportedPDModes_Details_DictPDModeIndex[i].Value.rev;
                    // Finds this mode's start and stop positions in the AMS list, which bound
                    // every AMS lookup in this iteration.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStams, out iSpams, AMSList_Port1);
                    List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int strtIndexInList, stopIndexInList;
                    // Finds this mode's start and stop positions in the full captured message list
                    // for the iteration window.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out strtIndexInList, out stopIndexInList, msgList);

                    // Bundles the message list, the assertion window and the AMS bounds, so
                    // SVID_ValidationFwCfg and the busy-count helper read the same slice of the
                    // capture.
                    CurrentIterationDetails objCurentIterationDetail = new CurrentIterationDetails(msgList, strtIndexInList, stopIndexInList, AMSList_Port1, iStams, iSpams);
                    TestCaseHelper.PDTestResult objtestCaseSVIDResCheck = new TestCaseHelper.PDTestResult("SVID Response Check", "TEST.PD.VDM.SNK.2#1");
                    TestCaseHelper.PDTestResult objtestCaseExitMode = new TestCaseHelper.PDTestResult("Exit Mode Check", " TEST.PD.VDM.SNK.2#2");
                    bool bIsValidated = false;
                    // SoftReset entries go to the PD3 Mode group. Example: if the Discover SVIDs
                    // reply is a NAK, VDMCheck returns false, and the Exit Mode step is marked
                    // Passed without any capture being read.
                    if(spec_rev == PD_Spec_Revision.SoftReset)
                    {
                        objFirmwarePdModeResults.TestName = m_SupportedPDModes_Details_DictPDModeIndex[i].Value.TestConditionName;

                        bIsValidated = SVID_ValidationFwCfg(objCurentIterationDetail, objtestCaseSVIDResCheck, AMSName.Discover_SVIDs, spec_rev);
                        objFirmwarePdModeResults.AddTest(objtestCaseSVIDResCheck);


                        if (bIsValidated)
                        {
                            // The return value is not read. The verdict is carried only by
                            // objtestCaseExitMode.
                            ExitMode_Validation(iStams, iSpams, objtestCaseExitMode);
                            objFirmwarePdModeResults.AddTest(objtestCaseExitMode);
                        }
                        else
                        {
                            objtestCaseExitMode.UpdateTestResult(AppFrameWork.TestResult.Passed);
                            objFirmwarePdModeResults.AddTest(objtestCaseExitMode);
                        }

                        retVal.AddTest(objFirmwarePdModeResults);
                    }
                    else if (spec_rev == PD_Spec_Revision.HardReset)
                    {
                        // HardReset entries go to the PD2 Mode group, using the same two-step
                        // chain as the SoftReset branch.
                        objFirmwarePd2ModeResults.TestName = m_SupportedPDModes_Details_DictPDModeIndex[i].Value.TestConditionName;

                        bIsValidated = SVID_ValidationFwCfg(objCurentIterationDetail, objtestCaseSVIDResCheck, AMSName.Discover_SVIDs, PD_Spec_Revision.HardReset);
                        objFirmwarePd2ModeResults.AddTest(objtestCaseSVIDResCheck);

                        if (bIsValidated)
                        {
                            ExitMode_Validation(iStams, iSpams, objtestCaseExitMode);
                            objFirmwarePd2ModeResults.AddTest(objtestCaseExitMode);
                        }
                        else
                        {
                            // Skipped because the SVID step returned false. The step is marked
                            // Passed, and its description reads "Invalid Spec revision".
                            objtestCaseExitMode.UpdateTestResult(AppFrameWork.TestResult.Passed);
                            objtestCaseExitMode.UpdateTestDesc("Invalid Spec revision");
                            objFirmwarePd2ModeResults.AddTest(objtestCaseExitMode);
                        }

                        retVal.AddTest(objFirmwarePd2ModeResults);
                    }
                    else
                    {
                        // Any other revision value marks the whole test result Boderline instead
                        // of adding a mode group.
                        retVal.UpdateTestResult(AppFrameWork.TestResult.Boderline);
                        retVal.UpdateTestDesc("Invalid Spec revision");
                    }
                }
            }
            catch(Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #region "PD2 Mode Change"

        /// <summary>
        /// Builds a 32-bit VDM header word from the first known SVID, or from 0xFF00 when SVID_Info
        /// is empty, placed in the upper 16 bits. Example: SVID 0x1234 gives (0x1234 &lt;&lt; 16) |
        /// 0x8005 = 0x12348005. The default gives 0xFF008005, the same word written into the
        /// tester's Exit Mode payload below. SVID values above 0xFFFF lose their upper bits in the
        /// shift.
        /// </summary>
        uint ExitModePayload()
        {
            uint SVID = 0xFF00;
            if (m_ObjPD2Helper.SVID_Info.Count > 0)
                SVID = (uint)m_ObjPD2Helper.SVID_Info[0].SVIDValue;

            uint vdm_ver = 0x00;
            uint scvdm_ver = 0x00;

            uint vdm_pld = (SVID << 16) | 0x8005u;
            // scvdm_ver is ORed in starting at bit 8. At 0 it leaves the word unchanged.
            vdm_pld |= (scvdm_ver << 8);

            return vdm_pld;

        }
        #endregion
        #endregion
        #region " Configuration"

        /// <summary>
        /// Sets the sink role and builds the test sequence. The PD controller's DR swap goes into
        /// the Before_BU group. The After-PDC group gets a controller VDM check, the tester's Exit
        /// Mode VDM to the UUT, and a second controller check with 500-unit timers, in that order.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool ret = true;
            try
            {
                m_ObjConfHelp.m_iDualRolePower = 0;//SNK
                // Kept false while the groups are built. If an exception skips the last step, it
                // stays false.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                FwMsgGrp MessageGroup_AfterPDC = m_ObjConfHelp.MessageGroup_AfterPDC;
                FwMsgGrp objExm = m_ObjConfHelp.MessageGroup_Before_BU;

                #region " P3 and P2 Comman test step "
                //1.PD Controller Send Dr_Swap request to SRC- FW: 0 / User : 1
                FwMsgCfg objPdcDRSwap = new FwMsgCfg(false, true, SOP_TYPE.SOP, true); //rx = 0
                // Each controller call below fills m_databuffer_PDC, and the following AddRange
                // copies what the buffer holds at that moment, so each call must come before its
                // copy.
                objPdcDRSwap.TxTimer = 5;

                m_ObjConfHelp.m_objPDCtrl.SendDRSwap(DR_SWAP_ENUM.DR_UFP_DFP);
                objPdcDRSwap.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objExm.msgList.Add(objPdcDRSwap);

                //Tester need to capture this msg and add it in PRE condition msgList
                FwMsgCfg objPDMCheckSVID = new FwMsgCfg(true, false, SOP_TYPE.SOP, true);// rx = 1

                // The same SVID_Info count is passed as both of the last two arguments.
                m_ObjConfHelp.m_objPDCtrl.ConfigureSource_VDMPackets(false, false, false, false, true, false, false, false, m_ObjPD2Helper.SVID_Info.Count, m_ObjPD2Helper.SVID_Info.Count);

                objPDMCheckSVID.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                MessageGroup_AfterPDC.msgList.Add(objPDMCheckSVID);

                //2. Tester to send VDM message to UUT.
                FwMsgCfg objExitModemsgToUUT = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);// rx = 1
                objExitModemsgToUUT.UpdateHeader(0x104F, 1, 1, false);

                // This payload equals ExitModePayload's result when SVID_Info is empty.
                objExitModemsgToUUT.UpdatePayload(new List<uint>() { 0xFF008005u });

                MessageGroup_AfterPDC.msgList.Add(objExitModemsgToUUT);

                //3.PD Controller to check Exit Mode message WITHOUT consuming UUT's Response for Exit Mode Message from Tester.
                objPDMCheckSVID = new FwMsgCfg(true, false, SOP_TYPE.SOP, true); //rx = 1
                // Sets up the assertion timestamp entry whose buffer contents are copied into the
                // check message just below.
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
                objPDMCheckSVID.TxTimer = 500;
                objPDMCheckSVID.RxExpTimer = 500;

                objPDMCheckSVID.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);


                MessageGroup_AfterPDC.msgList.Add(objPDMCheckSVID);


                #endregion


                m_ObjConfHelp.MessageGroup_AfterPDC = MessageGroup_AfterPDC;

                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true; // Mark As Completed
            }
            catch (Exception EXP)
            {
                ret = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(EXP);
            }
            return ret;
        }

        #endregion //Configuration

        /// <summary>
        /// Judges a request the UUT did not answer. It passes only under HardReset with all three
        /// VIF discovery values NotPresent, and the pass message names the revision through
        /// rev.DeclaredName(). A null or present VIF value gives Failure with all three values
        /// listed, and any other revision fails with a PD3 Mode message. Unless an exception is
        /// caught first, it returns false even when the verdict is Passed.
        /// </summary>
        private bool ValidateIgnoreMessage(TestCaseHelper.PDTestResult objtestCase, Status? is_discov_ufp_val, Status? is_discov_dfp_val, Status? is_attempts_discov_val, PD_Spec_Revision rev, AMS_validation.AMSName VDM_Ams )
        {
            bool ret = true;
            try
            {
                if (rev == PD_Spec_Revision.HardReset)
                {
                    if (is_discov_ufp_val==Status.NotPresent && is_discov_dfp_val == Status.NotPresent && is_attempts_discov_val == Status.NotPresent)
                    {
                        objtestCase.UpdateTestResult(AppFrameWork.TestResult.Passed);
                        objtestCase.UpdateTestDesc(OriginType.Port_Partner.DeclaredName() + " ignored the Tester initiated Discover ID message in "+rev.DeclaredName()+" Mode");
                        
                    }
                    else
                    {
                        objtestCase.UpdateTestResult(AppFrameWork.TestResult.Failure);
                        objtestCase.UpdateTestDesc(OriginType.Port_Partner.DeclaredName() + " ignored the response message for " + VDM_Ams.DeclaredName() + "but in VIF " +
                            "Responds_To_Discov_SOP_UFP : " + is_discov_ufp_val?.DeclaredName() +
                            ",Attempts_Discov_SOP :" + is_attempts_discov_val?.DeclaredName() +
                            " and Responds_To_Discov_SOP_DFP :" + is_discov_dfp_val?.DeclaredName());
                    }
                }
                else
                {
                    objtestCase.UpdateTestResult(AppFrameWork.TestResult.Failure);
                    objtestCase.UpdateTestDesc(OriginType.Port_Partner.DeclaredName() + " ignored the "+OriginType.Tester.DeclaredName()+" initiated Discover ID message in PD3 Mode");
                }
                ret = false;
            }
            catch (Exception EXP)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(EXP);
            }
            return ret;
        }

    }
}
