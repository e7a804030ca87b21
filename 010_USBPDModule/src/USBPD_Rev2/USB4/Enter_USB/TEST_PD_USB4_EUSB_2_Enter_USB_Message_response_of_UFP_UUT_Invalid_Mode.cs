/*
 * Grades a captured USB Power Delivery trace for the invalid-mode Enter_USB response on port A,
 * reporting check IDs 1, 3 and 4 for each test condition. PreConfigure runs the USB4 VIF field
 * check before the base setup. Validate calls ValidateFWConfig once per PD mode index.
 * ValidateFWConfig finds that condition's message and AMS ranges, then checks each step of the
 * UFP_MULTI_NODE_VDM_ENTER_USB sequence in turn. For cable DUTs a Vendor_Defined ACK to
 * Discover_Identity opens the gate for the later steps, and check 4 is graded by the USB4 helper's
 * invalid-case routine.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace USB_PDModule.USBPD_Rev2.USB4.Enter_USB
{
    /// <summary>
    /// Test case pinned to PD3X in its constructor, with its own USB4_Helper for the VIF read and
    /// the Enter_USB invalid-case check.
    /// </summary>
    class TEST_PD_USB4_EUSB_2_Enter_USB_Message_response_of_UFP_UUT_Invalid_Mode : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion
        {
            get;set;
        }

        /// <summary>
        /// Created in the constructor, so PreConfigure and ValidateFWConfig can use it without a
        /// null check.
        /// </summary>
        USB4_Helper uSB4_Helper;

        /// <summary>
        /// Sets the PD version, copies the firmware-implementation flag from the host object, and
        /// builds the USB4 helper from the same helpers passed to the base.
        /// </summary>
        public TEST_PD_USB4_EUSB_2_Enter_USB_Message_response_of_UFP_UUT_Invalid_Mode(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
               : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SelvaDex.SupportedPDMode.PD3X;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
            uSB4_Helper = new USB4_Helper(tstrUtil, valHelper);
        }

        /// <summary>
        /// Nothing runs inside the try block, so the method always returns false.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool TestExecutionCondition = false;

            try
            {

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return TestExecutionCondition;
        }

        /// <summary>
        /// Self Configure
        /// </summary>
        public override bool PreConfigure()
        {
            bool TestExecutionCondition = false;
            try
            {
                // The VIF read comes first. Base pre-configuration runs only if the USB4 field
                // check returns true, so a failed check returns false without running base setup.
                uSB4_Helper.ReadVIFData();
                TestExecutionCondition = uSB4_Helper.USB4VIFFieldCheck(ObjTestResults, USB_PD_Module_C2_Enums.NA);
                if (TestExecutionCondition)
                {
                    TestExecutionCondition = base.PreConfigure();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return TestExecutionCondition;
        }

        /// <summary>
        /// FW Configure
        /// </summary>
        public override bool Configure()
        {
            bool TestExecutionCondition = false;
            try
            {
                // Returns the base configuration result. Any exception is logged and leaves it
                // false.
                TestExecutionCondition = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return TestExecutionCondition;
        }

        /// <summary>
        /// Validation
        /// </summary>
        /// <returns></returns>
        public override TestCaseHelper.PDTestResult Validate()
        {
            // Parent result for all test conditions. It is returned even if an exception ends the
            // loop, holding the children added so far.
            TestCaseHelper.PDTestResult valTestResult = new TestCaseHelper.PDTestResult("Verify Cable UUT response for Enter_USB PD Message", "");

            try
            {
                // The base validation runs first, and its returned result is not used here.
                base.Validate();

                Dictionary<int, PDModeDetails> tmpdictPDModes_Details = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;

                // Looks up keys 0 to Count-1. With 2 modes that is keys 0 and 1. A missing key
                // throws and is logged by the catch.
                for (int i = 0; i < tmpdictPDModes_Details.Count; i++)
                {
                    TestCaseHelper.PDTestResult valModeTestRes = new TestCaseHelper.PDTestResult("PD3 Mode", "");
                    valModeTestRes.TestName = tmpdictPDModes_Details[i].TestConditionName;
                    // Fills the child result with the three check-ID results before it is added to
                    // the parent.
                    ValidateFWConfig(valModeTestRes, i);
                    valTestResult.AddTest(valModeTestRes);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return valTestResult;
        }

        /// <summary>
        /// Grades one condition, where testCondition is the PD mode index. It writes three check
        /// results into valTestResult and logs any exception instead of throwing.
        /// </summary>
        public void ValidateFWConfig(TestCaseHelper.PDTestResult valTestResult, int testCondition)
        {
            try
            {
                // The AMS list and the full message list both come from port A.
                List<AtomicMessageSequence> ObjAMSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                // Start at -1 and are then filled as out parameters with this condition's AMS
                // window.
                int m_iStAms = -1, m_iSpAms = -1;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(testCondition, out m_iStAms,
                                                                        out m_iSpAms, ObjAMSList);
                int m_iStPDMsg, m_iSpPDMsg;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(testCondition,
                                                       out m_iStPDMsg, out m_iSpPDMsg, msgList);
                // Bundles the full lists with this condition's start and stop indexes. The reply
                // searches below take their ranges from it.
                CurrentIterationDetails tmpIterDetails = new CurrentIterationDetails(msgList, m_iStPDMsg, m_iSpPDMsg, ObjAMSList, m_iStAms, m_iSpAms);

                // Check IDs #1, #3 and #4. There is no check 5 in this case.
                TestCaseHelper.PDTestResult valRespResult = new TestCaseHelper.PDTestResult(String.Format("{0} PD Message response check", MsgType.Discover_Identity.DeclaredName()), "TEST.PD.USB4.EUSB.2#1");
                TestCaseHelper.PDTestResult valDiscIdUUFResult = new TestCaseHelper.PDTestResult(String.Format("{0} PD Message response check", MsgType.Vendor_Defined.DeclaredName()), "TEST.PD.USB4.EUSB.2#3");
                TestCaseHelper.PDTestResult valEntrUsbUUFResult = new TestCaseHelper.PDTestResult(String.Format("{0} PD Message response check", MsgType.EnterUSB.DeclaredName()), "TEST.PD.USB4.EUSB.2#4");

                // Adds an Attention entry for UFP_MULTI_NODE_VDM_ENTER_USB to the helper's shared
                // IgnoreList, once per call, so once per test condition.
                ComValIgnMod CommomVal = new ComValIgnMod(-1, false, CommonValTypeEn.UFP_Interrupt_Identity_pkt, false, null, false, AMSName.UFP_MULTI_NODE_VDM_ENTER_USB, MsgType.Attention, VDM_CMD.Attention, VDM_CMD_Type.NA);
                m_ObjPD2Helper.IgnoreList.Add(CommomVal);
                // Opens the path to checks 3 and 4. It is set by a Vendor_Defined ACK at check 1,
                // or directly for non-cable DUTs.
                bool enterUSBIterateCondition = false;
                int checkId = 1;
                int msgIndex =0;
                int amsIndex =0;

                // Only CAB_2 and CAB_3 DUTs go through check 1.
                if (ModuleHelper.DUTType_P1 == USBPDDeviceType.CAB_3 || ModuleHelper.DUTType_P1 == USBPDDeviceType.CAB_2)
                {
                    /// DiscID 
                    AtomicMessageSequence amsObjIdQu = m_ObjPD2Helper.FindAMSForCheckID(valTestResult, checkId, tmpIterDetails, out msgIndex, out amsIndex, AMSName.UFP_MULTI_NODE_VDM_ENTER_USB);
                    // A null AMS marks the condition's own result Incomplete and leaves the gate
                    // closed.
                    if (amsObjIdQu != null)
                    {
                        // With one element or none there is no UUT reply after the tester message,
                        // so checks 1, 3 and 4 fail.
                        if (amsObjIdQu.ExpAMS.AmsElement.Count > 1)
                        {
                            int localListCount = amsObjIdQu.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            // A negative captured index gives Incomplete on all three checks.
                            if (localListCount >= 0)
                            {
                                PDMessage msgObj = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(localListCount);
                                if (msgObj != null)
                                {
                                    // The tester message must be Discover_Identity. Any other type
                                    // marks all three checks Incomplete.
                                    if (msgObj.msgType == MsgType.Discover_Identity)
                                    {
                                        bool BusyCountFlag = false;
                                        // Searches the condition's AMS range in the UFP_WAIT_MSG
                                        // sequence for the UUT reply. A null return means no
                                        // reply.
                                        PDMessage retmsg = m_ObjPD2Helper.ValidateWaitMessage(tmpIterDetails.msgList, tmpIterDetails.iStAmsList,
                                                                                              tmpIterDetails.iSPAmsList, AMSName.UFP_WAIT_MSG, ref BusyCountFlag, true);

                                        if (retmsg != null)
                                        {
                                            valRespResult.UpdateTestDesc(string.Format("UUT respond {0} to {1} PD Message", retmsg.msgType.DeclaredName(), MsgType.Discover_Identity.DeclaredName()));

                                            // Only a Vendor_Defined ACK lets the later checks run. Any other
                                            // reply fails check IDs 1, 3 and 4 together.
                                            if (retmsg.msgType == MsgType.Vendor_Defined && retmsg.vdmCmdType == VDM_CMD_Type.RSP_ACK)
                                            {
                                                valRespResult.UpdateTestResult(TestResult.Pass);
                                                enterUSBIterateCondition = true;
                                            }
                                            else
                                            {
                                                valRespResult.UpdateTestResult(TestResult.Fail);
                                                valDiscIdUUFResult.UpdateTestResult(TestResult.Fail);
                                                valEntrUsbUUFResult.UpdateTestResult(TestResult.Fail);
                                            }
                                        }
                                        else
                                        {
                                            // No reply fails checks 1, 3 and 4 together.
                                            valRespResult.UpdateTestDesc(string.Format("UUT failed to respond {0} PD Message", MsgType.Discover_Identity.DeclaredName()));
                                            valRespResult.UpdateTestResult(TestResult.Fail);
                                            valDiscIdUUFResult.UpdateTestResult(TestResult.Fail);
                                            valEntrUsbUUFResult.UpdateTestResult(TestResult.Fail);
                                        }
                                    }
                                    else
                                    {
                                        valRespResult.UpdateTestDesc("Check the Tester initiated PD Message and confirm the failure");
                                        valRespResult.UpdateTestResult(TestResult.Incomplete);
                                        valDiscIdUUFResult.UpdateTestResult(TestResult.Incomplete);
                                        valEntrUsbUUFResult.UpdateTestResult(TestResult.Incomplete);
                                    }
                                }
                                else
                                {
                                    valRespResult.UpdateTestDesc(string.Format("Check the AMS index and check ID {0}", checkId));
                                    valRespResult.UpdateTestResult(TestResult.Incomplete);
                                    valDiscIdUUFResult.UpdateTestResult(TestResult.Incomplete);
                                    valEntrUsbUUFResult.UpdateTestResult(TestResult.Incomplete);
                                }
                            }
                            else
                            {
                                valRespResult.UpdateTestDesc(string.Format("Check the AMS index and check ID {0}", checkId));
                                valRespResult.UpdateTestResult(TestResult.Incomplete);
                                valDiscIdUUFResult.UpdateTestResult(TestResult.Incomplete);
                                valEntrUsbUUFResult.UpdateTestResult(TestResult.Incomplete);
                            }
                        }
                        else
                        {
                            valRespResult.UpdateTestDesc(string.Format("UUT failed to respond {0}-{1} PD Message", MsgType.Vendor_Defined.DeclaredName(), VDM_CMD_Type.INITIATOR.DeclaredName()));
                            valRespResult.UpdateTestResult(TestResult.Fail);
                            valDiscIdUUFResult.UpdateTestResult(TestResult.Fail);
                            valEntrUsbUUFResult.UpdateTestResult(TestResult.Fail);

                        }
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.Incomplete);
                        valTestResult.UpdateTestDesc(string.Format("Tester failed to initiate {0} PD Message", MsgType.Discover_Identity.DeclaredName()));
                    }
                }
                else
                {
                    // Non-cable DUTs skip check 1 and go straight to check 3.
                    enterUSBIterateCondition = true;
                }

                if (enterUSBIterateCondition)
                {
                    // Check 1 is set to Pass here even for non-cable DUTs, where it was never
                    // evaluated.
                    valRespResult.UpdateTestResult(TestResult.Pass);

                    // Check 3 expects a tester-sent Vendor_Defined INITIATOR at element 0 and a
                    // Vendor_Defined ACK from the UUT.
                    checkId = 3;

                    /// DisVDM
                    AtomicMessageSequence amsObj_SndDsVdm_ResMsg =
                        m_ObjPD2Helper.FindAMSForCheckID(valDiscIdUUFResult, checkId, tmpIterDetails, out msgIndex, out amsIndex, AMSName.UFP_MULTI_NODE_VDM_ENTER_USB);

                    // With a null AMS, checks 3 and 4 become Incomplete. With a null ExpAMS, check
                    // 3 is Incomplete and check 4 is Fail.
                    if (amsObj_SndDsVdm_ResMsg != null)
                    {
                        if (amsObj_SndDsVdm_ResMsg.ExpAMS != null)
                        {
                            if (amsObj_SndDsVdm_ResMsg.ExpAMS.AmsElement.Count > 1)
                            {
                                int localListCount = amsObj_SndDsVdm_ResMsg.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                if (localListCount >= 0)
                                {
                                    PDMessage msgObj = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(localListCount);
                                    if (msgObj != null)
                                    {
                                        // A message not sent by the tester gives Incomplete on
                                        // checks 3 and 4.
                                        if (msgObj.IsTesterMsg == true)
                                        {
                                            if (msgObj.msgType == MsgType.Vendor_Defined && msgObj.vdmCmdType == VDM_CMD_Type.INITIATOR)
                                            {
                                                bool busyCntFail = false;
                                                // busyCntFail comes back by ref and is passed to
                                                // HandleBusyCountFailure below.
                                                PDMessage retmsg = m_ObjPD2Helper.ValidateDiscoverID_nBusyCount(tmpIterDetails.msgList, tmpIterDetails.iStAmsList,
                                                                                                                tmpIterDetails.iSPAmsList, AMSName.UFP_WAIT_END, SOP_TYPE.SOP,
                                                                                                                isTesterInitAMS: true, isAmsStatus: false, ref busyCntFail);
                                                if (retmsg != null)
                                                {
                                                    // Unlike the valid-mode case, the description also
                                                    // records the reply's global protocol index.
                                                    valDiscIdUUFResult.UpdateTestDesc(string.Format("UUT respond {0} to {1}-{2} PD Message at protocol index {3}", retmsg.msgType.DeclaredName(), MsgType.Vendor_Defined.DeclaredName(), msgObj.vdmCmdType.DeclaredName(),retmsg.ActualGlobalIndex));
                                                    if (retmsg.msgType == MsgType.Vendor_Defined && retmsg.vdmCmdType == VDM_CMD_Type.RSP_ACK)
                                                    {
                                                        valDiscIdUUFResult.UpdateTestResult(TestResult.Pass);
                                                    }
                                                    else
                                                    {
                                                        valDiscIdUUFResult.UpdateTestResult(TestResult.Fail);
                                                    }
                                                    // Runs after the pass or fail verdict for every
                                                    // non-null reply, using the busy-count flag from the
                                                    // search.
                                                    m_ObjPD2Helper.HandleBusyCountFailure(busyCntFail, valDiscIdUUFResult, retmsg);
                                                }
                                                else
                                                {
                                                    // The result is set before the description, so the
                                                    // bracketed prefix shows the Fail just recorded.
                                                    valDiscIdUUFResult.UpdateTestResult(TestResult.Fail);
                                                    valDiscIdUUFResult.UpdateTestDesc(string.Format("[{0}]: UUT failed to respond {1}-{2} PD Message", valDiscIdUUFResult.TestResult.DeclaredName(), MsgType.Vendor_Defined.DeclaredName(), msgObj.vdmCmdType.DeclaredName()));
                                                }
                                            }
                                            else
                                            {
                                                valDiscIdUUFResult.UpdateTestDesc("Check the Tester initiated PD Message and confirm the failure");
                                                valDiscIdUUFResult.UpdateTestResult(TestResult.Incomplete);
                                                valEntrUsbUUFResult.UpdateTestResult(TestResult.Incomplete);
                                            }
                                        }
                                        else
                                        {
                                            valDiscIdUUFResult.UpdateTestDesc(string.Format("Check the AMS index and check ID {0}", checkId));
                                            valDiscIdUUFResult.UpdateTestResult(TestResult.Incomplete);
                                            valEntrUsbUUFResult.UpdateTestResult(TestResult.Incomplete);
                                        }
                                    }
                                    else
                                    {
                                        valDiscIdUUFResult.UpdateTestDesc(string.Format("Check the AMS index and check ID {0}", checkId));
                                        valDiscIdUUFResult.UpdateTestResult(TestResult.Incomplete);
                                        valEntrUsbUUFResult.UpdateTestResult(TestResult.Incomplete);
                                    }
                                }
                                else
                                {
                                    // A negative index here updates only the check-3 description
                                    // and marks check 4 Incomplete.
                                    valDiscIdUUFResult.UpdateTestDesc(string.Format("Check the AMS index and check ID {0}", checkId));
                                    valEntrUsbUUFResult.UpdateTestResult(TestResult.Incomplete);
                                }
                            }
                            else
                            {
                                // A count of 1 or less fails check 3 as unanswered and marks check
                                // 4 Fail.
                                valDiscIdUUFResult.UpdateTestResult(TestResult.Fail);
                                valDiscIdUUFResult.UpdateTestDesc(string.Format("[{0}]:UUT failed to respond {1} PD Message", valDiscIdUUFResult.TestResult.DeclaredName(), MsgType.Vendor_Defined.DeclaredName()));
                                valEntrUsbUUFResult.UpdateTestResult(TestResult.Fail);
                                valEntrUsbUUFResult.UpdateTestResult(TestResult.Fail);
                            }
                        }
                        else
                        {
                            valDiscIdUUFResult.UpdateTestResult(TestResult.Incomplete);
                            valDiscIdUUFResult.UpdateTestDesc(string.Format("[{0}]:Tester failed to initiate {1} PD Message", valDiscIdUUFResult.TestResult.DeclaredName(), MsgType.Vendor_Defined.DeclaredName()));
                            valEntrUsbUUFResult.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        valDiscIdUUFResult.UpdateTestResult(TestResult.Incomplete);
                        valDiscIdUUFResult.UpdateTestDesc(string.Format("[{0}]:Tester failed to initiate {1} PD Message", valDiscIdUUFResult.TestResult.DeclaredName(), MsgType.Vendor_Defined.DeclaredName()));
                        valEntrUsbUUFResult.UpdateTestResult(TestResult.Incomplete);
                    }

                    // Check 4 runs whenever the gate is open, whatever check 3 found. Its result
                    // can overwrite what the check-3 branches set for check 4.
                    checkId = 4;

                    /// Enter_USB

                    AtomicMessageSequence amsObj_Entr_Usb_UUT =
                        m_ObjPD2Helper.FindAMSForCheckID(valDiscIdUUFResult, checkId, tmpIterDetails, out msgIndex, out amsIndex,AMSName.UFP_MULTI_NODE_VDM_ENTER_USB);

                    if (amsObj_Entr_Usb_UUT != null)
                    {
                        if (amsObj_Entr_Usb_UUT.ExpAMS != null)
                        {
                            if (amsObj_Entr_Usb_UUT.ExpAMS.AmsElement.Count > 1)
                            {
                                // Validate_PortUUT_EnterUSB_InvalidCase grades check 4 into
                                // valEntrUsbUUFResult. Its return value is not used, since no
                                // later check depends on it.
                                uSB4_Helper.Validate_PortUUT_EnterUSB_InvalidCase(tmpIterDetails.msgList, amsObj_Entr_Usb_UUT, valEntrUsbUUFResult, checkId, SOP_TYPE.SOP);

                            }
                            else
                            {
                                // A count of 1 or less is reported as a missing UUT reply to
                                // Enter_USB and fails check 4.
                                valEntrUsbUUFResult.UpdateTestResult(TestResult.Fail);
                                valEntrUsbUUFResult.UpdateTestDesc(string.Format("[{0}]:UUT failed to respond {1} PD Message", valEntrUsbUUFResult.TestResult.DeclaredName(), MsgType.EnterUSB.DeclaredName()));
                            }
                        }
                        else
                        {
                            // A missing AMS or ExpAMS is reported as the tester failing to send
                            // Enter_USB, giving Incomplete.
                            valEntrUsbUUFResult.UpdateTestResult(TestResult.Incomplete);
                            valEntrUsbUUFResult.UpdateTestDesc(string.Format("[{0}]:Tester failed to initiate {1} PD Message", valEntrUsbUUFResult.TestResult.DeclaredName(), MsgType.EnterUSB.DeclaredName()));
                        }
                    }
                    else
                    {
                        valEntrUsbUUFResult.UpdateTestResult(TestResult.Incomplete);
                        valEntrUsbUUFResult.UpdateTestDesc(string.Format("[{0}]:Tester failed to initiate {1} PD Message", valEntrUsbUUFResult.TestResult.DeclaredName(), MsgType.EnterUSB.DeclaredName()));
                    }


                }
                // Attaches checks 1, 3 and 4 in that order on every path that reaches this point,
                // including when the gate stayed closed.
                m_ObjPD2Helper.AddTestResult(valTestResult, valRespResult);
                m_ObjPD2Helper.AddTestResult(valTestResult, valDiscIdUUFResult);
                m_ObjPD2Helper.AddTestResult(valTestResult, valEntrUsbUUFResult);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }


    }

}
