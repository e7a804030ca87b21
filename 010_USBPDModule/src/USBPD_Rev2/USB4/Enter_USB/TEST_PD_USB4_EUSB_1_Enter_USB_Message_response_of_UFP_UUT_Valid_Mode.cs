/*
 * Grades a captured USB Power Delivery trace for the valid-mode Enter_USB response on port A,
 * reporting check IDs 1, 3, 4 and 5 for each test condition. PreConfigure runs the USB4 VIF field
 * check before the base setup. Validate then calls ValidateFWConfig once per PD mode index.
 * ValidateFWConfig finds that condition's message and AMS ranges, looks up the AMS for each check
 * ID in the UFP_MULTI_NODE_VDM_ENTER_USB sequence, and compares the tester message with the UUT
 * reply. For cable DUT types the Discover_Identity step at check 1 gates checks 3 to 5, and check
 * 4's result gates check 5.
 */
using AppFrameWork;
using CalibLibrary;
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
    /// the Enter_USB checks.
    /// </summary>
    class TEST_PD_USB4_EUSB_1_Enter_USB_Message_response_of_UFP_UUT_Valid_Mode : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion
        {
            get;set;
        }
        /// <summary>
        /// Built in the constructor from the same config and validation helpers passed to the base,
        /// so it exists before PreConfigure or Validate use it.
        /// </summary>
        USB4_Helper uSB4_Helper;

        /// <summary>
        /// Sets the PD version, copies the firmware-implementation flag from the host object, then
        /// creates the USB4 helper.
        /// </summary>
        public TEST_PD_USB4_EUSB_1_Enter_USB_Message_response_of_UFP_UUT_Valid_Mode(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
               : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SelvaDex.SupportedPDMode.PD3X;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
            uSB4_Helper = new USB4_Helper(tstrUtil, valHelper);
        }

        /// <summary>
        /// The try block is empty, so this always returns false.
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
                // The VIF data is read before the USB4 field check. The base pre-configuration
                // runs only when that check returns true, so a failed check returns false without
                // running base setup. An exception is logged and also yields false.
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
                // Returns whatever the base configuration returns. An exception is logged and
                // turns into false.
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
            // Parent result that gathers one child per PD mode index. It is returned even when an
            // exception stops the loop early, holding the children added so far.
            TestCaseHelper.PDTestResult valTestResult = new TestCaseHelper.PDTestResult("Verify Cable UUT response for Enter_USB PD Message", "");

            try
            {
                // The base validation runs first. Its returned result is not used here.
                base.Validate();

                Dictionary<int, PDModeDetails> tmpdictPDModes_Details = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;

                // Keys are read as 0 through Count-1. With 3 modes, keys 0, 1 and 2 are looked up.
                // A missing key throws, the catch logs it, and the loop ends.
                for (int i = 0; i < tmpdictPDModes_Details.Count; i++)
                {
                    TestCaseHelper.PDTestResult valModeTestRes = new TestCaseHelper.PDTestResult("PD3 Mode", "");
                    valModeTestRes.TestName = tmpdictPDModes_Details[i].TestConditionName;
                    // Fills valModeTestRes with the check-ID results before it is attached to the
                    // parent.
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
        /// Grades one test condition, where testCondition is the PD mode index that picks the AMS
        /// and message ranges. Results go into valTestResult, nothing is returned, and exceptions
        /// are logged.
        /// </summary>
        public void ValidateFWConfig(TestCaseHelper.PDTestResult valTestResult, int testCondition)
        {
            try
            {
                // Both the AMS list and the full message list come from the port A stream service.
                // They are searched through the start and stop indexes found below.
                List<AtomicMessageSequence> ObjAMSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                // Set to -1 before the helper fills them as out parameters with this condition's
                // first and last AMS positions.
                int m_iStAms = -1, m_iSpAms = -1;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(testCondition, out m_iStAms,
                                                                        out m_iSpAms, ObjAMSList);
                int m_iStPDMsg, m_iSpPDMsg;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(testCondition,
                                                       out m_iStPDMsg, out m_iSpPDMsg, msgList);
                // Later helper calls take the message list and the AMS start and stop indexes from
                // this object.
                CurrentIterationDetails tmpIterDetails = new CurrentIterationDetails(msgList, m_iStPDMsg, m_iSpPDMsg, ObjAMSList, m_iStAms, m_iSpAms);

                // One result per check ID, tagged #1, #3, #4 and #5. Check 1 is titled after
                // Discover_Identity, check 3 after Vendor_Defined, and checks 4 and 5 both after
                // EnterUSB.
                TestCaseHelper.PDTestResult valRespResult = new TestCaseHelper.PDTestResult(String.Format("{0} PD Message response check", MsgType.Discover_Identity.DeclaredName()), "TEST.PD.USB4.EUSB.1#1");
                TestCaseHelper.PDTestResult valDiscIdUUFResult = new TestCaseHelper.PDTestResult(String.Format("{0} PD Message response check", MsgType.Vendor_Defined.DeclaredName()), "TEST.PD.USB4.EUSB.1#3");
                TestCaseHelper.PDTestResult valEntrUsbUUFResult = new TestCaseHelper.PDTestResult(String.Format("{0} PD Message response check", MsgType.EnterUSB.DeclaredName()), "TEST.PD.USB4.EUSB.1#4");
                TestCaseHelper.PDTestResult valExitUsbUUTResult = new TestCaseHelper.PDTestResult(String.Format("{0} PD Message response check", MsgType.EnterUSB.DeclaredName()), "TEST.PD.USB4.EUSB.1#5");

                // Adds an entry to the helper's shared IgnoreList that names Attention messages
                // and VDM commands within UFP_MULTI_NODE_VDM_ENTER_USB. One entry is added per
                // call, so a run with 3 conditions adds 3.
                ComValIgnMod CommomVal = new ComValIgnMod(-1, false, CommonValTypeEn.UFP_Interrupt_Identity_pkt, false, null, false, AMSName.UFP_MULTI_NODE_VDM_ENTER_USB, MsgType.Attention, VDM_CMD.Attention, VDM_CMD_Type.NA);
                m_ObjPD2Helper.IgnoreList.Add(CommomVal);
                // Gate for checks 3 and later. It becomes true only through a Vendor_Defined ACK
                // at check 1, or directly when the DUT is not CAB_2 or CAB_3.
                bool enterUSBIterateCondition = false;
                int checkId = 1;
                int msgIndex = 0;
                int amsIndex = 0;

                // Check 1 runs only for CAB_2 and CAB_3 DUTs. Any other type skips it and opens
                // the gate.
                if (ModuleHelper.DUTType_P1 == USBPDDeviceType.CAB_3 || ModuleHelper.DUTType_P1 == USBPDDeviceType.CAB_2)
                {
                    /// DiscID 
                    AtomicMessageSequence amsObjIdQu = m_ObjPD2Helper.FindAMSForCheckID(valTestResult, checkId, tmpIterDetails, out msgIndex, out amsIndex, AMSName.UFP_MULTI_NODE_VDM_ENTER_USB);                   

                    // A null AMS marks the condition's own result Incomplete. The four check
                    // results are left as constructed, and the gate stays closed.
                    if (amsObjIdQu != null)
                    {
                        // Element 0 holds the captured index of the tester message. A count of 1
                        // or less is reported as a missing UUT reply and fails all four checks.
                        if (amsObjIdQu.ExpAMS.AmsElement.Count > 1)
                        {
                            // A negative index gives Incomplete on all four checks rather than
                            // Fail.
                            int localListCount = amsObjIdQu.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            if (localListCount >= 0)
                            {
                                // A null message from the total list is also reported as
                                // Incomplete, pointing at the AMS index and check ID.
                                PDMessage msgObj = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(localListCount);
                                if (msgObj != null)
                                {
                                    // The tester message here must be Discover_Identity. Any other
                                    // type gives Incomplete on all four checks, with a note to
                                    // check the tester-initiated message.
                                    if (msgObj.msgType == MsgType.Discover_Identity)
                                    {
                                        bool BusyCountFlag = false;
                                        // Searches this condition's AMS range in the UFP_WAIT_MSG
                                        // sequence for the UUT reply. A null return counts as no
                                        // reply.
                                        PDMessage retmsg = m_ObjPD2Helper.ValidateWaitMessage(tmpIterDetails.msgList, tmpIterDetails.iStAmsList,
                                                                                             tmpIterDetails.iSPAmsList, AMSName.UFP_WAIT_MSG, ref BusyCountFlag, true);

                                        if (retmsg != null)
                                        {
                                            valRespResult.UpdateTestDesc(string.Format("UUT respond {0} to {1} PD Message", retmsg.msgType.DeclaredName(), MsgType.Discover_Identity.DeclaredName()));

                                            // Only a Vendor_Defined ACK counts as a valid answer at this step.
                                            // Any other message type fails all four checks, and
                                            // the later checks then never run because
                                            // enterUSBIterateCondition stays false.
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
                                                valExitUsbUUTResult.UpdateTestResult(TestResult.Fail);
                                            }
                                        }
                                        else
                                        {
                                            // No reply fails all four checks, and the gate stays
                                            // closed.
                                            valRespResult.UpdateTestDesc(string.Format("UUT failed to respond {0} PD Message", MsgType.Discover_Identity.DeclaredName()));
                                            valRespResult.UpdateTestResult(TestResult.Fail);
                                            valDiscIdUUFResult.UpdateTestResult(TestResult.Fail);
                                            valEntrUsbUUFResult.UpdateTestResult(TestResult.Fail);
                                            valExitUsbUUTResult.UpdateTestResult(TestResult.Fail);
                                        }
                                    }
                                    else
                                    {
                                        valRespResult.UpdateTestDesc("Check the Tester initiated PD Message and confirm the failure");
                                        valRespResult.UpdateTestResult(TestResult.Incomplete);
                                        valDiscIdUUFResult.UpdateTestResult(TestResult.Incomplete);
                                        valEntrUsbUUFResult.UpdateTestResult(TestResult.Incomplete);
                                        valExitUsbUUTResult.UpdateTestResult(TestResult.Incomplete);
                                    }
                                }
                                else
                                {
                                    valRespResult.UpdateTestDesc(string.Format("Check the AMS index and check ID {0}", checkId));
                                    valRespResult.UpdateTestResult(TestResult.Incomplete);
                                    valDiscIdUUFResult.UpdateTestResult(TestResult.Incomplete);
                                    valEntrUsbUUFResult.UpdateTestResult(TestResult.Incomplete);
                                    valExitUsbUUTResult.UpdateTestResult(TestResult.Incomplete);
                                }
                            }
                            else
                            {
                                valRespResult.UpdateTestDesc(string.Format("Check the AMS index and check ID {0}", checkId));
                                valRespResult.UpdateTestResult(TestResult.Incomplete);
                                valDiscIdUUFResult.UpdateTestResult(TestResult.Incomplete);
                                valEntrUsbUUFResult.UpdateTestResult(TestResult.Incomplete);
                                valExitUsbUUTResult.UpdateTestResult(TestResult.Incomplete);
                            }
                        }
                        else
                        {
                            valRespResult.UpdateTestDesc(string.Format("UUT failed to respond {0}-{1} PD Message", MsgType.Vendor_Defined.DeclaredName(), VDM_CMD_Type.INITIATOR.DeclaredName() ));
                            valRespResult.UpdateTestResult(TestResult.Fail);
                            valDiscIdUUFResult.UpdateTestResult(TestResult.Fail);
                            valEntrUsbUUFResult.UpdateTestResult(TestResult.Fail);
                            valExitUsbUUTResult.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        // This failure goes on the condition's own result, not on any check-ID
                        // result.
                        valTestResult.UpdateTestResult(TestResult.Incomplete);
                        valTestResult.UpdateTestDesc(string.Format("Tester failed to initiate {0} PD Message", MsgType.Discover_Identity.DeclaredName()));
                    }
                }
                else
                {
                    // Non-cable DUTs start straight at check 3.
                    enterUSBIterateCondition = true;
                }

                if (enterUSBIterateCondition)
                {

                    // Check 1 is set to Pass whenever the gate is open. For non-cable DUTs it was
                    // never evaluated, so it is reported Pass.
                    valRespResult.UpdateTestResult(TestResult.Pass);

                    // Check 3 looks for the tester's Vendor_Defined initiator and the UUT's answer
                    // to it.
                    checkId = 3;

                    /// DisVDM
                     
                    AtomicMessageSequence amsObj_SndDsVdm_ResMsg =
                        m_ObjPD2Helper.FindAMSForCheckID(valDiscIdUUFResult, checkId, tmpIterDetails, out msgIndex, out amsIndex, AMSName.UFP_MULTI_NODE_VDM_ENTER_USB);

                    // A null AMS gives Incomplete on checks 3, 4 and 5. A null ExpAMS gives
                    // Incomplete on check 3 and Fail on checks 4 and 5.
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
                                        // The message at element 0 must be sent by the tester and
                                        // be a Vendor_Defined INITIATOR. Otherwise checks 3, 4 and
                                        // 5 become Incomplete.
                                        if (msgObj.IsTesterMsg == true)
                                        {
                                            if (msgObj.msgType == MsgType.Vendor_Defined && msgObj.vdmCmdType == VDM_CMD_Type.INITIATOR)
                                            {
                                                bool busyCntFail = false;
                                                // busyCntFail reports whether the count limit was
                                                // broken.
                                                PDMessage retmsg = m_ObjPD2Helper.ValidateDiscoverID_nBusyCount(tmpIterDetails.msgList, tmpIterDetails.iStAmsList,
                                                                                                        tmpIterDetails.iSPAmsList, AMSName.UFP_WAIT_END, SOP_TYPE.SOP,
                                                                                                        isTesterInitAMS: true, isAmsStatus: false, ref busyCntFail);
                                                // Pass needs a Vendor_Defined ACK.
                                                // HandleBusyCountFailure then runs for every
                                                // non-null reply, after the pass or fail verdict,
                                                // using the flag the search returned.
                                                if (retmsg != null)
                                                {
                                                    valDiscIdUUFResult.UpdateTestDesc(string.Format("UUT respond {0} to {1}-{2} PD Message", retmsg.msgType.DeclaredName(), MsgType.Vendor_Defined.DeclaredName(), msgObj.vdmCmdType.DeclaredName()));
                                                    if (retmsg.msgType == MsgType.Vendor_Defined && retmsg.vdmCmdType == VDM_CMD_Type.RSP_ACK)
                                                    {
                                                        valDiscIdUUFResult.UpdateTestResult(TestResult.Pass);
                                                    }
                                                    else
                                                    {
                                                        valDiscIdUUFResult.UpdateTestResult(TestResult.Fail);
                                                    }
                                                    m_ObjPD2Helper.HandleBusyCountFailure(busyCntFail, valDiscIdUUFResult, retmsg);
                                                }
                                                else
                                                {
                                                    valDiscIdUUFResult.UpdateTestResult(TestResult.Fail);
                                                    // The result is set before the description, so the
                                                    // bracketed prefix shows the Fail just recorded.
                                                    valDiscIdUUFResult.UpdateTestDesc(string.Format("[{0}]: UUT failed to respond {1}-{2} PD Message", valDiscIdUUFResult.TestResult.DeclaredName(), MsgType.Vendor_Defined.DeclaredName(), msgObj.vdmCmdType.DeclaredName()));
                                                }
                                            }
                                            else
                                            {
                                                valDiscIdUUFResult.UpdateTestDesc("Check the Tester initiated PD Message and confirm the failure");
                                                valDiscIdUUFResult.UpdateTestResult(TestResult.Incomplete);
                                                valEntrUsbUUFResult.UpdateTestResult(TestResult.Incomplete);
                                                valExitUsbUUTResult.UpdateTestResult(TestResult.Incomplete);
                                            }
                                        }
                                        else
                                        {
                                            valDiscIdUUFResult.UpdateTestDesc(string.Format("Check the AMS index and check ID {0}", checkId));
                                            valDiscIdUUFResult.UpdateTestResult(TestResult.Incomplete);
                                            valEntrUsbUUFResult.UpdateTestResult(TestResult.Incomplete);
                                            valExitUsbUUTResult.UpdateTestResult(TestResult.Incomplete);
                                        }
                                    }
                                    else
                                    {
                                        valDiscIdUUFResult.UpdateTestDesc(string.Format("Check the AMS index and check ID {0}", checkId));
                                        valDiscIdUUFResult.UpdateTestResult(TestResult.Incomplete);
                                        valEntrUsbUUFResult.UpdateTestResult(TestResult.Incomplete);
                                        valExitUsbUUTResult.UpdateTestResult(TestResult.Incomplete);
                                    }
                                }
                                else
                                {
                                    valDiscIdUUFResult.UpdateTestDesc(string.Format("Check the AMS index and check ID {0}", checkId));
                                    valEntrUsbUUFResult.UpdateTestResult(TestResult.Incomplete);
                                    valExitUsbUUTResult.UpdateTestResult(TestResult.Incomplete);
                                }
                            }
                            else
                            {
                                // A count of 1 or less is reported as no UUT reply to the
                                // Vendor_Defined message.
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
                            valExitUsbUUTResult.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        valDiscIdUUFResult.UpdateTestResult(TestResult.Incomplete);
                        valDiscIdUUFResult.UpdateTestDesc(string.Format("[{0}]:Tester failed to initiate {1} PD Message", valDiscIdUUFResult.TestResult.DeclaredName(), MsgType.Vendor_Defined.DeclaredName()));
                        valEntrUsbUUFResult.UpdateTestResult(TestResult.Incomplete);
                        valExitUsbUUTResult.UpdateTestResult(TestResult.Incomplete);
                    }


                    // Check 4 runs whenever the gate opened at check 1, whatever check 3 found.
                    // Its branches can overwrite the check-4 result already set during check 3.
                    checkId = 4;

                    /// Enter_USB
                    AtomicMessageSequence amsObj_Entr_Usb_UUT =
                        m_ObjPD2Helper.FindAMSForCheckID(valDiscIdUUFResult, checkId, tmpIterDetails, out msgIndex, out amsIndex, AMSName.UFP_MULTI_NODE_VDM_ENTER_USB);

                    if (amsObj_Entr_Usb_UUT != null)
                    {
                        if (amsObj_Entr_Usb_UUT.ExpAMS != null)
                        {
                            if (amsObj_Entr_Usb_UUT.ExpAMS.AmsElement.Count > 1)
                            {
                                // ValidateEnterUSB_ValidCase grades check 4 into
                                // valEntrUsbUUFResult, and its return value replaces the gate. In
                                // the other branches the gate stays true from check 1, so check 5
                                // still runs there.
                                enterUSBIterateCondition = uSB4_Helper.ValidateEnterUSB_ValidCase(tmpIterDetails.msgList, amsObj_Entr_Usb_UUT, valEntrUsbUUFResult, checkId, SOP_TYPE.SOP, uUTInitiatedCommonValidated: true);
                         
                            }
                            else
                            {
                                valEntrUsbUUFResult.UpdateTestResult(TestResult.Fail);
                                valEntrUsbUUFResult.UpdateTestDesc(string.Format("[{0}]:UUT failed to respond {1} PD Message", valEntrUsbUUFResult.TestResult.DeclaredName(), MsgType.EnterUSB.DeclaredName()));
                            }
                        }
                        else
                        {
                            valEntrUsbUUFResult.UpdateTestResult(TestResult.Incomplete);
                            valEntrUsbUUFResult.UpdateTestDesc(string.Format("[{0}]:Tester failed to initiate {1} PD Message", valEntrUsbUUFResult.TestResult.DeclaredName(), MsgType.EnterUSB.DeclaredName()));
                        }
                    }
                    else
                    {
                        valEntrUsbUUFResult.UpdateTestResult(TestResult.Incomplete);
                        valEntrUsbUUFResult.UpdateTestDesc(string.Format("[{0}]:Tester failed to initiate {1} PD Message", valEntrUsbUUFResult.TestResult.DeclaredName(), MsgType.EnterUSB.DeclaredName()));
                    }

                    // Check 5 runs only when the gate is still open after check 4.
                    if(enterUSBIterateCondition)
                    {
                        checkId = 5;
                        // Reuses the check-4 variable and the same validator, now grading into the
                        // check-5 result.
                        amsObj_Entr_Usb_UUT =
                       m_ObjPD2Helper.FindAMSForCheckID(valDiscIdUUFResult, checkId, tmpIterDetails, out msgIndex, out amsIndex, AMSName.UFP_MULTI_NODE_VDM_ENTER_USB);

                        if (amsObj_Entr_Usb_UUT != null)
                        {
                            if (amsObj_Entr_Usb_UUT.ExpAMS != null)
                            {
                                if (amsObj_Entr_Usb_UUT.ExpAMS.AmsElement.Count > 1)
                                {
                                     // Nothing follows check 5, so its return value is not kept.
                                     uSB4_Helper.ValidateEnterUSB_ValidCase(tmpIterDetails.msgList, amsObj_Entr_Usb_UUT, valExitUsbUUTResult, checkId, SOP_TYPE.SOP, uUTInitiatedCommonValidated: true);
                                }
                                else
                                {
                                    // A count of 1 or less is reported as a missing UUT reply and
                                    // fails check 5.
                                    valExitUsbUUTResult.UpdateTestResult(TestResult.Fail);
                                    valExitUsbUUTResult.UpdateTestDesc(string.Format("[{0}]:UUT failed to respond {1} PD Message", valExitUsbUUTResult.TestResult.DeclaredName(), MsgType.EnterUSB.DeclaredName()));
                                }
                            }
                            else
                            {
                                valExitUsbUUTResult.UpdateTestResult(TestResult.Incomplete);
                                valExitUsbUUTResult.UpdateTestDesc(string.Format("[{0}]:Tester failed to initiate {1} PD Message", valExitUsbUUTResult.TestResult.DeclaredName(), MsgType.EnterUSB.DeclaredName()));
                            }
                        }
                        else
                        {
                            valExitUsbUUTResult.UpdateTestResult(TestResult.Incomplete);
                            valExitUsbUUTResult.UpdateTestDesc(string.Format("[{0}]:Tester failed to initiate {1} PD Message", valExitUsbUUTResult.TestResult.DeclaredName(), MsgType.EnterUSB.DeclaredName()));
                        }
                    }


                }

                // The check results are attached in order 1, 3, 4, 5 on every path that reaches
                // this point, including when the gate stayed closed. An exception earlier in the
                // method skips all four.
                m_ObjPD2Helper.AddTestResult(valTestResult, valRespResult);
                m_ObjPD2Helper.AddTestResult(valTestResult, valDiscIdUUFResult);
                m_ObjPD2Helper.AddTestResult(valTestResult, valEntrUsbUUFResult);
                m_ObjPD2Helper.AddTestResult(valTestResult, valExitUsbUUTResult);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }


    }

}
