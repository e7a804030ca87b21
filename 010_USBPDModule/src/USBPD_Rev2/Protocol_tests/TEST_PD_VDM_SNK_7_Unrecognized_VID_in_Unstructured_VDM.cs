/*
 * Runs one USB PD sink check: whether the unit under test answers or ignores a tester-sent
 * Unstructured VDM, judged per PD revision. Configure either uses the base setup alone (firmware
 * path) or first queues a DR_Swap built from the controller buffer and an Unstructured VDM with
 * fixed header and payload values into shared message groups. Validate calls the base validation,
 * stops early if the power-contract assertion check reports, then walks each supported PD mode.
 * For each mode it finds the mode's index window in the captured CC-line trace and grades the
 * message two positions after the tester's VDM. The grading rules differ between REV_20 and all
 * other revisions. Iterator_Helper keeps a cursor in the UnStructedVDMIndex field that persists
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorveVo;
using NorveVo.AMS_validation;
using FW_MsgStruct = BeltaRex.FwMsgCfg;
using FW_MsgGroup = BeltaRex.FwMsgGrp;
using USBPDMsgType = SelvaDex.MsgType;
using TestCaseHelper;
using AppFrameWork;
using SelvaDex;
using Flir.Atlas.Image;
using Flir.Atlas.Live;
using BeltaRex;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_VDM_SNK_7_Unrecognized_VID_in_Unstructured_VDM : USBPD_2_TestCase
    {
        #region Public members
        #endregion

        #region Private members
        #endregion

        /// <summary>
        /// Cursor into StrmServ.GetCCLineMsg used only by Iterator_Helper; it only moves forward
        /// (by 1 or 2) and keeps its value across calls.
        /// </summary>
        public int UnStructedVDMIndex = 0;
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        public TEST_PD_VDM_SNK_7_Unrecognized_VID_in_Unstructured_VDM(TestCaseDetails objtstCaseDetails,
                                                                      USBPDConfigHelper tstrUtil,
                                                                      PDValidationHelper valHelper)
        : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.TypePD3;
            // Read once at construction; this flag picks the path in Configure and decides in
            // Validate whether PreVal runs and whether any per-mode result is recorded.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        /// <summary>
        /// Returns false only when an exception escapes the setup; otherwise the result of
        /// base.Configure is passed through. The bool returned by ConstructAfterPDCMessageGroup is
        /// not checked.
        /// </summary>
        public override bool Configure()
        {
            var retVal = true;

            try
            {
                if (IsFWImple)
                {
                    retVal = base.Configure();

                }
                else
                {
                    // Must run before the tester fields are built: it sets m_iDualRolePower to 0,
                    // so the next line always reads 0 here.
                    ConstructAfterPDCMessageGroup();

                    var objTesterFields = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(objTesterFields);

                    retVal = base.Configure();
                }
            }
            catch (Exception e)
            {
                // Any exception in either path, including one thrown by base.Configure, ends up
                // here; it is logged and Configure reports false.
                retVal = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }

            return retVal;
        }
        /// <summary>
        /// Builds the queued traffic. A DR_Swap to DFP goes into MessageGroup_Before_BU, and a
        /// single Unstructured VDM goes into MessageGroup_AfterPDC. Returns false and logs if any
        /// step throws.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            var retVal = true;

            try
            {
                m_ObjConfHelp.m_iDualRolePower = 0;
                // Tester communication is off while the groups are edited and is turned back on as
                // the last step; if a step throws first, it stays false.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                FW_MsgGroup MsgGrp = m_ObjConfHelp.MessageGroup_AfterPDC;
                FW_MsgGroup msgGrp = m_ObjConfHelp.MessageGroup_Before_BU;


                // TxTimer is 5 for the DR_Swap entry; the VDM entry keeps whatever default
                // FW_MsgStruct gives it.
                var msgObj = new FW_MsgStruct(false, true, SOP_TYPE.SOP, true);
                msgObj.TxTimer = 5;
                // Must come before the AddRange below, because the message bytes are copied out of
                // m_databuffer_PDC after this call fills it.
                m_ObjConfHelp.m_objPDCtrl.SendDRSwap(DR_SWAP_ENUM.SWAP_TO_DFP);
                msgObj.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                msgGrp.msgList.Add(msgObj);
                var msgObj1 = new FW_MsgStruct(true, true, SOP_TYPE.SOP, false);
                // Header and the single payload word are fixed constants; the VDM sent is always
                // the same bytes.
                msgObj1.UpdateHeader(0x108F, 2, 1, false);
                msgObj1.UpdatePayload(new List<uint> { 0x227F2001 });
                MsgGrp.msgList.Add(msgObj1);
                // Only the AfterPDC group is assigned back to the config helper; the Before_BU
                // group is changed in place through the reference read above.
                m_ObjConfHelp.MessageGroup_AfterPDC = MsgGrp;
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            catch (Exception e)
            {
                retVal = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }

            return retVal;
        }
        /// <summary>
        /// Registers step condition "1" under every PD mode index key so that each mode gets a
        /// condition entry before validation. On an exception, entries added before it stay and the
        /// rest are skipped.
        /// </summary>
        public void PreVal()
        {
            try
            {
                foreach (KeyValuePair<int, PDModeDetails> kvp in m_ObjPD2Helper
                                                                  .m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(kvp.Key, new PDMStepID("1"));
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// Collects one result per supported PD mode under a PDHigh parent. Exceptions are logged,
        /// and whatever was added to the parent so far is returned.
        /// </summary>
        public override PDTestResult Validate()
        {
            var objPD_Tst = new PDTestResult(TestCaseHelper.TestValidationPriority.PDHigh);

            try
            {
                // PreVal has to run before base.Validate so the step conditions are in place when
                // the base validation uses them.
                if (IsFWImple)
                {
                    PreVal();
                }
                base.Validate();
                // When the PC/CP assertion check returns true, the parent result is returned with
                // no per-mode sub-results.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(objPD_Tst))
                {
                    return objPD_Tst;
                }
                var st1_PD2_Response = new PDTestResult("PD2 - Unstructured VDM Header Response Check", "TEST.PD.VDM.SNK.7#1");
                var st1_PD3_Response = new PDTestResult("PD3 - Unstructured VDM Header Response Check", "TEST.PD.VDM.SNK.7#1");
                var amsListA = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                var PDModeDetails = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                int iStartIndex = 0, iStopIndex = 0;
                PD_Spec_Revision rev = PD_Spec_Revision.RESERVED;
                string PD2Mode, PD3Mode;
                PD2Mode = "PD2 Mode"; PD3Mode = "PD3 Mode";
                var PD2_Tst = new TestCaseHelper.PDTestResult(PD2Mode, "");  //create object of sink results
                var PD3_Tst = new TestCaseHelper.PDTestResult(PD3Mode, "");  //create object of sink results
                // Each pass rebuilds every result object, so no state from one PD mode leaks into
                // the next.
                for (int iPDMIndex = 0; iPDMIndex < PDModeDetails.Count; iPDMIndex++)
                {
                    var retVal = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.PDHigh);  //create object of sink results
                    retVal.TestName = PDModeDetails[iPDMIndex].Value.TestConditionName;
                    PD2_Tst = new TestCaseHelper.PDTestResult(PD2Mode, "");  //create object of sink results
                    PD3_Tst = new TestCaseHelper.PDTestResult(PD3Mode, "");  //create object of sink results
                    st1_PD2_Response = new PDTestResult("PD2 - Unstructured VDM Header Response Check", "TEST.PD.VDM.SNK.7#1");
                    st1_PD3_Response = new PDTestResult("PD3 - Unstructured VDM Header Response Check", "TEST.PD.VDM.SNK.7#1");
                    // Reset to -1 before the out-calls so stale values from the previous mode
                    // cannot be reused if a lookup does not set them.
                    iStartIndex = -1; iStopIndex = -1;
                    rev = PDModeDetails[iPDMIndex].Value.rev;
                    // AMS window for this mode in the Port A AMS list, passed on with the trace
                    // through CurrentIterationDetails.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(iPDMIndex, out iStartIndex,
                                                                                out iStopIndex, amsListA, false);
                    var msgListA = new List<PDMessage>();
                    msgListA = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int AssertionStartIndex = 0, AssertionSpIndex = 0;
                    var AssertCCLineList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    // Message-level start and stop indexes for this mode in the CC-line trace; the
                    // trace list and both windows are bundled for the FW validator.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iPDMIndex, out AssertionStartIndex,
                                                                                out AssertionSpIndex, AssertCCLineList, false);
                    var objICD = new CurrentIterationDetails(AssertCCLineList, AssertionStartIndex, AssertionSpIndex, 
                                                             amsListA, iStartIndex, iStopIndex);
                    if (IsFWImple)
                    {
                        // Only REV_20 takes the PD2 branch; REV_30, RESERVED and any other value
                        // are graded by the PD3 rules.
                        if (rev == PD_Spec_Revision.REV_20)
                        {
                            PD2_Tst.TestName = PDModeDetails[iPDMIndex].Value.TestConditionName;
                            // The object returned is retVal, which already carries the test
                            // condition name, so that object replaces PD2_Tst. The name set on
                            // PD2_Tst just above is not kept.
                            PD2_Tst = Validation_FW_Implemented_Config(retVal, st1_PD2_Response,
                                                   rev, objICD);
                            objPD_Tst.AddTest(PD2_Tst);

                        }
                        else
                        {
                            PD3_Tst.TestName = PDModeDetails[iPDMIndex].Value.TestConditionName;
                            PD3_Tst = Validation_FW_Implemented_Config(retVal, st1_PD3_Response,
                                                   rev, objICD);
                            objPD_Tst.AddTest(PD3_Tst);

                        }

                    }
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }

            return objPD_Tst;
        }
        /// <summary>
        /// Grades one mode and nests the step result under objPD_Tst. If grading throws, the step
        /// is not added, and objPD_Tst is still returned.
        /// </summary>
        private PDTestResult Validation_FW_Implemented_Config(TestCaseHelper.PDTestResult objPD_Tst, TestCaseHelper.PDTestResult st1_Response,
                                               PD_Spec_Revision rev, CurrentIterationDetails currentIterationDetails)
        {

            try
            {
                // The scan window comes from iStMsgList/iSpMsgList of the iteration details, and
                // the messages come from the same object.
                Validate_UnStructuredVDMFwVal(st1_Response, currentIterationDetails.iStMsgList,
                    currentIterationDetails.iSpMsgList, rev, currentIterationDetails);
                objPD_Tst.AddTest(st1_Response);

            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }

            return objPD_Tst;

        }
        /// <summary>
        /// Non-firmware grading for one mode. REV_20 and REV_30 each wrap their step in the
        /// matching mode result and nest that under retVal. Any other revision marks retVal
        /// NotExecuted instead.
        /// </summary>
        private void Validation_SW_Implemented_Config(TestCaseHelper.PDTestResult retVal, TestCaseHelper.PDTestResult ObjPD3_Tst,
                                                       TestCaseHelper.PDTestResult ObjPD2_Tst,
                                              TestCaseHelper.PDTestResult st1_PD2_Response,
                                              TestCaseHelper.PDTestResult st1_PD3_Response,
                                              PD_Spec_Revision rev, int iStartIndex, int iStopIndex)
        {

            try
            {
                if (rev == PD_Spec_Revision.REV_20)
                {
                    Validate_UnStructuredVDM(st1_PD2_Response, iStartIndex, iStopIndex, rev);
                    ObjPD2_Tst.AddTest(st1_PD2_Response);
                    retVal.AddTest(ObjPD2_Tst);

                }
                else if (rev == PD_Spec_Revision.REV_30)
                {
                    // REV_30 passes 2 as VDMCount; REV_20 takes the default of 1.
                    Validate_UnStructuredVDM(st1_PD3_Response, iStartIndex, iStopIndex, rev, 2);
                    ObjPD3_Tst.AddTest(st1_PD3_Response);
                    retVal.AddTest(ObjPD3_Tst);
                }
                else
                {
                    retVal.UpdateTestDesc("Invalid PD Spec Revision", -1);
                    retVal.UpdateTestResult(AppFrameWork.TestResult.NotExecuted);
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// Checks the message two positions past the cursor for a Not_Supported reply. Returns true
        /// only when it finds one; in that case the step passes and the cursor stays where it is.
        /// </summary>
        public bool Iterator_Helper(TestCaseHelper.PDTestResult st1_Object, PDMessage InitMsg, PDMessage RespMsg, PD_Spec_Revision rev)
        {
            bool TestCasePassed = false;
            try
            {
                bool TestCaseIterated = false;
                int _downLoop = 0;
                // Needs at least cursor+3 messages; otherwise the cursor stays put and the
                // pass/fail grading below runs with RespMsg as passed in.
                if (UnStructedVDMIndex + 2 < m_ObjConfHelp.StrmServ.GetCCLineMsg.Count)
                {
                    if (m_ObjConfHelp.StrmServ.GetCCLineMsg[UnStructedVDMIndex + 2].msgType == USBPDMsgType.PD_CTRL_NOT_SUPPORTED)
                    {
                        st1_Object.UpdateTestDesc("UUT respond with a Not_Supported message for Unstructured VDM", -1);
                        st1_Object.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        st1_Object.MapPacketDetails(m_ObjConfHelp.StrmServ.GetCCLineMsg[UnStructedVDMIndex + 2], null, null);
                        // This only rebinds the parameter; the caller's variable is not changed.
                        RespMsg = m_ObjConfHelp.StrmServ.GetCCLineMsg[UnStructedVDMIndex + 2];
                        TestCasePassed = true;
                        TestCaseIterated = true;
                    }
                    else if (m_ObjConfHelp.StrmServ.GetCCLineMsg[UnStructedVDMIndex + 2].msgType == USBPDMsgType.PD_DATA_VENDOR_DEFINED && !m_ObjConfHelp.StrmServ.GetCCLineMsg[UnStructedVDMIndex + 2].IsTesterMsg)
                    {
                        // A vendor-defined message from the UUT two places ahead moves the cursor
                        // onto it. For example, with the cursor at 0 it moves to 2, so the next
                        // call looks at index 4.
                        UnStructedVDMIndex = UnStructedVDMIndex + 2;
                    }
                    else
                    {
                        // Any other message moves the cursor by one, so repeated calls step
                        // through the list until a Not_Supported or the end of the list.
                        UnStructedVDMIndex = UnStructedVDMIndex + 1;
                    }

                }

                // Reached when no Not_Supported was found, including when the bounds check failed.
                if (!TestCaseIterated)
                {

                    // Under REV_30 the step always fails here. The UUT's message type is added to
                    // the description only when RespMsg is non-null.
                    if (rev == PD_Spec_Revision.REV_30)
                    {
                        if (RespMsg != null)
                            st1_Object.UpdateTestDesc("UUT failed to respond with a Not_Supported message for Unstructured VDM, UUT response :" + RespMsg.msgType.DeclaredName(), -1);
                        else
                            st1_Object.UpdateTestDesc("UUT failed to respond with a Not_Supported message for Unstructured VDM", -1);

                        st1_Object.UpdateTestResult(AppFrameWork.TestResult.Fail);
                    }
                    else
                    {
                        // Under other revisions the outcome depends only on the RespMsg argument:
                        // null passes as ignored, non-null fails.
                        if (RespMsg == null)
                        {
                            st1_Object.UpdateTestResult(AppFrameWork.TestResult.Pass);
                            st1_Object.UpdateTestDesc("UUT ignored the Tester initiated Unstructured VDM", -1);

                        }
                        else
                        {
                            st1_Object.UpdateTestDesc("UUT failed to ignore the Tester initiated Unstructured VDM", -1);
                            st1_Object.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return TestCasePassed;
        }
        /// <summary>
        /// Finds the first tester-sent SOP Unstructured VDM in [iStIndex, iSpIndex) of the live
        /// Port A trace and grades the UUT message two entries after it. VDMCount is accepted but
        /// the grading below does not depend on it. Exceptions such as an out-of-range index are
        /// logged, and the step result keeps whatever was set before.
        /// </summary>
        public void Validate_UnStructuredVDM(TestCaseHelper.PDTestResult st1_Object,
                                              int iStIndex, int iSpIndex, PD_Spec_Revision rev, int VDMCount = 1)
        {
            try
            {
                PDMessage initMessage = null;
                PDMessage ResponseMessage = null;
                List<PDMessage> msgList = new List<PDMessage>();

                msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // The upper bound is exclusive, so iStIndex equal to iSpIndex scans nothing and
                // the step ends NotExecuted.
                for (int i = iStIndex; i < iSpIndex; i++)
                {
                    var oMsg = msgList[i];
                    if (oMsg.msgType == USBPDMsgType.PD_DATA_VENDOR_DEFINED && oMsg.sopType == SOP_TYPE.SOP && oMsg.IsTesterMsg && oMsg.vdmCmdType == VDM_CMD_Type.UNSTRUCTURED_VDM)
                    {
                        initMessage = msgList[i];
                        st1_Object.MapPacketDetails(initMessage, null, null);
                        // The reply position is computed from the message's ActualGlobalIndex
                        // rather than from i, and used as an index into this same list. For
                        // example, a VDM with ActualGlobalIndex 10 is compared with msgList[12].
                        if (msgList.Count > oMsg.ActualGlobalIndex + 2)
                        {
                            // A tester message at that position is not treated as a reply, so
                            // ResponseMessage stays null.
                            if (!msgList[oMsg.ActualGlobalIndex + 2].IsTesterMsg)
                            {
                                ResponseMessage = msgList[oMsg.ActualGlobalIndex + 2];
                                st1_Object.MapPacketDetails(ResponseMessage, null, null);
                            }
                        }
                        else
                        {
                            ResponseMessage = null;
                        }
                        // Only the first matching VDM in the window is graded.
                        break;
                    }
                }
                if (initMessage != null)
                {

                    // REV_20 rules: no reply passes. Vendor_Defined, Not_Supported, Accept or
                    // Reject fails unless it is a Vendor_Defined whose VDM type decodes as
                    // INVALID. Any other message type passes as ignored.
                    if (rev == PD_Spec_Revision.REV_20)
                    {
                        if (ResponseMessage != null)
                        {
                            if (ResponseMessage.msgType == USBPDMsgType.PD_DATA_VENDOR_DEFINED ||
                                ResponseMessage.msgType == USBPDMsgType.PD_CTRL_NOT_SUPPORTED ||
                                ResponseMessage.msgType == USBPDMsgType.PD_CTRL_ACCEPT || (ResponseMessage.msgType == USBPDMsgType.PD_CTRL_REJECT))
                            {
                                // A Vendor_Defined reply whose vdmCmdType is INVALID counts as
                                // ignored, so it passes instead of failing.
                                if (ResponseMessage.msgType == USBPDMsgType.PD_DATA_VENDOR_DEFINED && ResponseMessage.vdmCmdType == VDM_CMD_Type.INVALID)
                                {
                                    st1_Object.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                    st1_Object.UpdateTestDesc(string.Format("UUT ignored the Tester initiated Unstructured VDM message at protcol index {0}", initMessage.ActualGlobalIndex));
                                }
                                else
                                {
                                    st1_Object.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                    st1_Object.UpdateTestDesc(string.Format("UUT respond with {0} for Tester initiated Unstructured VDM message at protcol index {1}", ResponseMessage.msgType.DeclaredName(), initMessage.ActualGlobalIndex));
                                }

                            }
                            else
                            {
                                // A reply of any type outside the four listed counts as the UUT
                                // ignoring the VDM.
                                st1_Object.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                st1_Object.UpdateTestDesc(string.Format("UUT ignored the Tester initiated Unstructured VDM message at protcol index {0}", initMessage.ActualGlobalIndex));
                            }
                        }
                        else
                        {
                            st1_Object.UpdateTestResult(AppFrameWork.TestResult.Pass);
                            st1_Object.UpdateTestDesc(string.Format("UUT ignored the Tester initiated Unstructured VDM message at protcol index {0}", initMessage.ActualGlobalIndex));

                        }

                    }
                    else
                    {
                        // Rules for every revision other than REV_20. Not_Supported and unlisted
                        // types pass. Vendor_Defined, Accept and Reject fail unless the reply is a
                        // Vendor_Defined with an INVALID VDM type. No reply fails.
                        if (ResponseMessage != null)
                        {
                            if (ResponseMessage.msgType == USBPDMsgType.PD_DATA_VENDOR_DEFINED ||
                                ResponseMessage.msgType == USBPDMsgType.PD_CTRL_ACCEPT ||
                                ResponseMessage.msgType == USBPDMsgType.PD_CTRL_REJECT)
                            {
                                if (ResponseMessage.msgType == USBPDMsgType.PD_DATA_VENDOR_DEFINED && ResponseMessage.vdmCmdType == VDM_CMD_Type.INVALID)
                                {
                                    st1_Object.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                    st1_Object.UpdateTestDesc(string.Format("UUT ignored the Tester initiated Unstructured VDM message at protcol index {0}", initMessage.ActualGlobalIndex));
                                }
                                else
                                {
                                    st1_Object.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                    st1_Object.UpdateTestDesc(string.Format("UUT respond with {0} for Tester initiated Unstructured VDM message at protcol index {1}", ResponseMessage.msgType.DeclaredName(), initMessage.ActualGlobalIndex));
                                }
                            }
                            else if (ResponseMessage.msgType == USBPDMsgType.PD_CTRL_NOT_SUPPORTED)
                            {
                                // For example, a tester VDM at index 10 with a UUT Not_Supported
                                // at index 12 passes here, while the same trace fails under
                                // REV_20.
                                st1_Object.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                st1_Object.UpdateTestDesc(string.Format("UUT respond with {0} for Tester initiated Unstructured VDM message at protcol index {1}", ResponseMessage.msgType.DeclaredName(), initMessage.ActualGlobalIndex));
                            }
                            else
                            {
                                st1_Object.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                st1_Object.UpdateTestDesc(string.Format("UUT ignored the Tester initiated Unstructured VDM message at protcol index {0}", initMessage.ActualGlobalIndex));
                            }
                        }
                        else
                        {
                            // Outside REV_20, a missing reply fails the step.
                            st1_Object.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            st1_Object.UpdateTestDesc(string.Format("UUT ignored the Tester initiated Unstructured VDM message at protcol index {0}", initMessage.ActualGlobalIndex));

                        }
                    }
                }
                else
                {
                    // No tester Unstructured VDM in the window means the check could not run, so
                    // the step is NotExecuted instead of failed.
                    st1_Object.UpdateTestResult(AppFrameWork.TestResult.NotExecuted);
                    st1_Object.UpdateTestDesc("Tester failed to initiate the Unstructured VDM message");

                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }

        /// <summary>
        /// Same search and grading as Validate_UnStructuredVDM, except the messages come from
        /// currentIterationDetails.msgList instead of the live Port A stream. The index window is
        /// still taken from the iStIndex and iSpIndex arguments.
        /// </summary>
        public void Validate_UnStructuredVDMFwVal(TestCaseHelper.PDTestResult st1_Object,
                                      int iStIndex, int iSpIndex, PD_Spec_Revision rev, CurrentIterationDetails currentIterationDetails, int VDMCount = 1)
        {
            try
            {
                PDMessage initMessage = null;
                PDMessage ResponseMessage = null;
                List<PDMessage> msgList = currentIterationDetails.msgList;

                for (int i = iStIndex; i < iSpIndex; i++)
                {
                    var oMsg = msgList[i];
                    if (oMsg.msgType == USBPDMsgType.PD_DATA_VENDOR_DEFINED && oMsg.sopType == SOP_TYPE.SOP && oMsg.IsTesterMsg && oMsg.vdmCmdType == VDM_CMD_Type.UNSTRUCTURED_VDM)
                    {
                        initMessage = msgList[i];
                        st1_Object.MapPacketDetails(initMessage, null, null);
                        // As in the live-stream variant, ActualGlobalIndex + 2 is the position
                        // checked in this list; the loop index i is not used.
                        if (msgList.Count > oMsg.ActualGlobalIndex + 2)
                        {
                            if (!msgList[oMsg.ActualGlobalIndex + 2].IsTesterMsg)
                            {
                                ResponseMessage = msgList[oMsg.ActualGlobalIndex + 2];
                                st1_Object.MapPacketDetails(ResponseMessage, null, null);
                            }
                        }
                        else
                        {
                            ResponseMessage = null;
                        }
                        break;
                    }
                }
                // The decision table from here down matches Validate_UnStructuredVDM; a change to
                // one set of rules should be mirrored in the other.
                if (initMessage != null)
                {

                    if (rev == PD_Spec_Revision.REV_20)
                    {
                        if (ResponseMessage != null)
                        {
                            if (ResponseMessage.msgType == USBPDMsgType.PD_DATA_VENDOR_DEFINED ||
                                ResponseMessage.msgType == USBPDMsgType.PD_CTRL_NOT_SUPPORTED ||
                                ResponseMessage.msgType == USBPDMsgType.PD_CTRL_ACCEPT || (ResponseMessage.msgType == USBPDMsgType.PD_CTRL_REJECT))
                            {
                                if (ResponseMessage.msgType == USBPDMsgType.PD_DATA_VENDOR_DEFINED && ResponseMessage.vdmCmdType == VDM_CMD_Type.INVALID)
                                {
                                    st1_Object.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                    st1_Object.UpdateTestDesc(string.Format("UUT ignored the Tester initiated Unstructured VDM message at protcol index {0}", initMessage.ActualGlobalIndex));
                                }
                                else
                                {
                                    st1_Object.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                    st1_Object.UpdateTestDesc(string.Format("UUT respond with {0} for Tester initiated Unstructured VDM message at protcol index {1}", ResponseMessage.msgType.DeclaredName(), initMessage.ActualGlobalIndex));
                                }

                            }
                            else
                            {
                                st1_Object.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                st1_Object.UpdateTestDesc(string.Format("UUT ignored the Tester initiated Unstructured VDM message at protcol index {0}", initMessage.ActualGlobalIndex));
                            }
                        }
                        else
                        {
                            st1_Object.UpdateTestResult(AppFrameWork.TestResult.Pass);
                            st1_Object.UpdateTestDesc(string.Format("UUT ignored the Tester initiated Unstructured VDM message at protcol index {0}", initMessage.ActualGlobalIndex));

                        }

                    }
                    else
                    {
                        if (ResponseMessage != null)
                        {
                            if (ResponseMessage.msgType == USBPDMsgType.PD_DATA_VENDOR_DEFINED ||
                                ResponseMessage.msgType == USBPDMsgType.PD_CTRL_ACCEPT || ResponseMessage.msgType == USBPDMsgType.PD_CTRL_REJECT)
                            {
                                if (ResponseMessage.msgType == USBPDMsgType.PD_DATA_VENDOR_DEFINED && ResponseMessage.vdmCmdType == VDM_CMD_Type.INVALID)
                                {
                                    st1_Object.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                    st1_Object.UpdateTestDesc(string.Format("UUT ignored the Tester initiated Unstructured VDM message at protcol index {0}", initMessage.ActualGlobalIndex));
                                }
                                else
                                {
                                    st1_Object.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                    st1_Object.UpdateTestDesc(string.Format("UUT respond with {0} for Tester initiated Unstructured VDM message at protcol index {1}", ResponseMessage.msgType.DeclaredName(), initMessage.ActualGlobalIndex));
                                }
                            }
                            else if (ResponseMessage.msgType == USBPDMsgType.PD_CTRL_NOT_SUPPORTED)
                            {
                                st1_Object.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                st1_Object.UpdateTestDesc(string.Format("UUT respond with {0} for Tester initiated Unstructured VDM message at protcol index {1}", ResponseMessage.msgType.DeclaredName(), initMessage.ActualGlobalIndex));
                            }
                            else
                            {
                                st1_Object.UpdateTestResult(AppFrameWork.TestResult.Pass);
                                st1_Object.UpdateTestDesc(string.Format("UUT ignored the Tester initiated Unstructured VDM message at protcol index {0}", initMessage.ActualGlobalIndex));
                            }
                        }
                        else
                        {
                            st1_Object.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            st1_Object.UpdateTestDesc(string.Format("UUT ignored the Tester initiated Unstructured VDM message at protcol index {0}", initMessage.ActualGlobalIndex));

                        }
                    }
                }
                else
                {
                    st1_Object.UpdateTestResult(AppFrameWork.TestResult.NotExecuted);
                    st1_Object.UpdateTestDesc("Tester failed to initiate the Unstructured VDM message");

                }
            }
            catch (Exception e)
            {
                // Exceptions are swallowed after logging, so the caller cannot tell an aborted
                // grading from a finished one except by the step result's state.
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }
    }
}
