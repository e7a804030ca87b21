/*
 * Runs a USB PD physical-layer test: frames corrupted by controller injection modes must not be
 * acknowledged by the device under test. Outside the firmware implementation, Configure builds one
 * tester message group, stores it on the configuration helper and calls base.Configure. Cable DUTs
 * use SOP_TYPE.Sop_Pr and run twice at two Vconn settings. In the firmware implementation,
 * Validate splits the port A capture per supported PD mode, steps through Check_ID markers and
 * grades five sub-results per mode: the first tester message must draw GoodCRC and a reply, and
 * each later one must draw no GoodCRC. Configure raises CRCDataToLogger and firmware validation
 * lowers it.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using BeltaRex;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;

namespace USB_PDModule.USBPD_Rev2.Phylayer_Test_cases
{
    /// <summary>
    /// Test.PD.PHY.ALL.8
    /// </summary>
    class TEST_PD_PHY_ALL_8_Incorrect_CRC : USBPD_2_TestCase
    {
        /// <summary>
        /// Overridden as a plain auto-property; nothing in this class assigns or reads it.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// Initializes Test case
        /// </summary>
        /// <param name="objtstCaseDetails">Test case information</param>
        public TEST_PD_PHY_ALL_8_Incorrect_CRC(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Enable Rx Error Injection
            m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Enable_RxErrorInjection);
            // Captured once when the test object is created; Configure and Validate branch on this
            // stored value rather than rereading the host setting.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Adds nothing to the base pre-configuration; it only forwards the base result.
        /// </summary>
        public override bool PreConfigure()
        {
            return base.PreConfigure(); 
        }
        /// <summary>
        /// Configures the test
        /// </summary>
        public override bool Configure()
        {
            // Starts true and is cleared only in the catch block, so the returned value tells
            // whether an exception escaped, not what base.Configure or
            // ConstructAfterPDCMessageGroup returned.
            bool isConfigured = true;
            try
            {
                // Raised before either path runs; ValidationChanges_FirmwareConfig lowers it after
                // its loop, and the catch blocks in Validate and ValidationChanges_FirmwareConfig
                // lower it when they handle an exception.
                AppFrameWork.FWAppObj.FWHost.CRCDataToLogger = true;
                // Framework Implementation
                if (IsFWImple)
                {
                    // In the firmware path no message group is built here; only base.Configure
                    // runs.
                    isConfigured = true;
                    base.Configure();                   
                }
                // Non FRamework Implementation
                else
                {
                    // Cable DUTs run the same phy sequence twice, first with VconnVoltage.V5 and
                    // then with VconnVoltage.V3_0.
                    if (ModuleHelper.DUTType == USBPDDeviceType.CAB_USBPD)
                    {
                        // Vconn is set before the group is built and before the first
                        // base.Configure call, so the first run uses this setting.
                        m_ObjConfHelp.dVconn_Volt = VconnVoltage.V5;
                        // Construct Message Group
                        ConstructAfterPDCMessageGroup();

                        // A TesterFields_Validation built from three zeros is pushed to the helper
                        // before the run; the non-cable branch sends the same values.
                        TesterFields_Validation m_TesterFields_Validation = new TesterFields_Validation(0, 0, 0);
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(m_TesterFields_Validation);

                        //Start Phy layer Test
                        base.Configure();


                        // The second run reuses the message group already stored on m_ObjConfHelp
                        // by the earlier ConstructAfterPDCMessageGroup call; only the Vconn
                        // setting changes between the two base.Configure calls.
                        m_ObjConfHelp.dVconn_Volt = VconnVoltage.V3_0;
                        base.Configure();

                    }
                    else
                    {
                        // Construct Message Group
                        ConstructAfterPDCMessageGroup();

                        TesterFields_Validation m_TesterFields_Validation = new TesterFields_Validation(0, 0, 0);
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(m_TesterFields_Validation);

                        //Start Phy layer Test
                        base.Configure();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from building the group or from either base.Configure call lands
                // here; for cable DUTs a failure in the second run can follow a completed first
                // run.
                isConfigured = false;
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Normal, "Configure() -->>" + ex?.ToString());
            }
            return isConfigured;
        }
        /// <summary>
        /// Constructing Message Group
        /// </summary>
        /// <returns></returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            // Never set to true, so the method returns false on every path; Configure does not
            // read the return value.
            bool result = false;
            try
            {
                //Disable the firmware message path
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

                // Construct AMS List
                FwMsgGrp cmdGrp = new FwMsgGrp();
                // Only cmdCfgPwrChange uses this port; every other configuration in the group is
                // built with SOP_TYPE.Sop whatever the DUT type.
                SOP_TYPE targetPort = SOP_TYPE.Sop;
                if (ModuleHelper.DUTType == USBPDDeviceType.CAB_USBPD)
                {
                    targetPort = SOP_TYPE.Sop_Pr;
                }

                // Separator message for non-cable DUTs. Its header is built from MsgType.Request,
                // which is why validation of non-cable DUTs looks for Request messages on SOP.
                FwMsgCfg cmdCfgRst = new FwMsgCfg(true, false, SOP_TYPE.Sop, false);
                cmdCfgRst.UpdateHeader(MsgType.Request, 2,0, false);
                // This config sets both TxTimer and RxExpTimer; the corrupted configs below set no
                // timers in this method.
                cmdCfgRst.TxTimer = 1;
                cmdCfgRst.RxExpTimer = 10;

                // Separator message for cable DUTs. Only the cable branch adds it, so it always
                // goes out on SOP_TYPE.Sop_Pr; its header is given as a raw value and it carries
                // one payload word.
                FwMsgCfg cmdCfgPwrChange = new FwMsgCfg(true, false, targetPort, false);
                cmdCfgPwrChange.UpdateHeader(0x108F, 2, 1,false);
                cmdCfgPwrChange.UpdatePayload(new List<uint>() { 0xFF00A001});

                // Each corrupted configuration follows the same three steps: create an empty
                // config with the last constructor flag true, switch the controller into one
                // injection mode, then copy m_databuffer_PDC into its MsgHdrPld list. Each config
                // is filled from the buffer as it stands right after its own
                // SetControllerConfiguration call, so keep each pair of calls together when
                // reordering.
                FwMsgCfg cmdCfgCorruptData8 = new FwMsgCfg(true, false, SOP_TYPE.Sop, true);
                // cmdCfgCorruptData8 is sent once in each DUT branch, in the first block, between
                // two separators.
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Inject_CRC_Before_4b5b_Encoding);
                cmdCfgCorruptData8.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);

                FwMsgCfg cmdCfgCorruptData9 = new FwMsgCfg(true, false, SOP_TYPE.Sop, true);
                // cmdCfgCorruptData9 is sent once per branch, in the second block, right after
                // cmdCfgAcceptMsg.
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Inject_CRC_After_4b5b_Encoding);
                cmdCfgCorruptData9.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);

                FwMsgCfg cmdCfgCorruptData10 = new FwMsgCfg(true, false, SOP_TYPE.Sop, true);
                // cmdCfgCorruptData10 is sent once, as the last corrupted frame of the third
                // block.
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Data_Inject_Before_4b5b_Encoding);
                cmdCfgCorruptData10.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);

                FwMsgCfg cmdCfgCorruptData11 = new FwMsgCfg(true, false, SOP_TYPE.Sop, true);
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Data_Inject_After_4b5b_Encoding);
                cmdCfgCorruptData11.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);

                FwMsgCfg cmdCfgCorruptData12 = new FwMsgCfg(true, false, SOP_TYPE.Sop, true);
                // Uses the same Data_Inject_Before_4b5b_Encoding mode as cmdCfgCorruptData10, so
                // its content comes from the buffer after a second switch into that mode; it
                // appears in both the third and the fourth block.
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Data_Inject_Before_4b5b_Encoding);
                cmdCfgCorruptData12.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);

                FwMsgCfg cmdCfgCorruptData13 = new FwMsgCfg(true, false, SOP_TYPE.Sop, true);
                // cmdCfgCorruptData13 is sent once, as the last corrupted frame of the fourth
                // block.
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Data_Insertion);
                cmdCfgCorruptData13.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);     

                FwMsgCfg cmdCfgAcc = new FwMsgCfg(true, false, SOP_TYPE.Sop, true);
                // cmdCfgAcc takes the buffer after the Corrupt_Accept_Msg mode and is sent once,
                // in the fifth block, right after cmdCfgAcceptMsg.
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Corrupt_Accept_Msg);
                cmdCfgAcc.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);

                FwMsgCfg cmdCfgAcceptMsg = new FwMsgCfg(true, false, SOP_TYPE.Sop, true);

                // cmdCfgAcceptMsg is filled from the buffer produced by the Reject_Msg mode. It
                // opens the first, second and fifth blocks and also closes the group.
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Reject_Msg);
                cmdCfgAcceptMsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);

                cmdCfgAcceptMsg.TxTimer = 1;

                // Both branches queue the same five blocks and differ only in the separator:
                // cmdCfgPwrChange for cable DUTs, cmdCfgRst otherwise. The blocks are acceptMsg,
                // separator, 8, separator; acceptMsg, 9, separator; 11, 12, 10, separator; 11, 12,
                // 13, separator; acceptMsg, Acc, separator. The same config object is added at
                // several positions, for example cmdCfgCorruptData11 twice.
                if (ModuleHelper.DUTType == USBPDDeviceType.CAB_USBPD)
                {
                    cmdGrp.msgList.Add(cmdCfgAcceptMsg);
                    cmdGrp.msgList.Add(cmdCfgPwrChange);
                    cmdGrp.msgList.Add(cmdCfgCorruptData8);
                    cmdGrp.msgList.Add(cmdCfgPwrChange);

                    cmdGrp.msgList.Add(cmdCfgAcceptMsg);
                    cmdGrp.msgList.Add(cmdCfgCorruptData9);
                    cmdGrp.msgList.Add(cmdCfgPwrChange);

                    // The third block sends cmdCfgCorruptData11 and 12 before cmdCfgCorruptData10;
                    // the fourth block repeats 11 and 12 and ends its corrupted run with
                    // cmdCfgCorruptData13.
                    cmdGrp.msgList.Add(cmdCfgCorruptData11);
                    cmdGrp.msgList.Add(cmdCfgCorruptData12);
                    cmdGrp.msgList.Add(cmdCfgCorruptData10);
                    cmdGrp.msgList.Add(cmdCfgPwrChange);

                    cmdGrp.msgList.Add(cmdCfgCorruptData11);
                    cmdGrp.msgList.Add(cmdCfgCorruptData12);
                    cmdGrp.msgList.Add(cmdCfgCorruptData13);
                    cmdGrp.msgList.Add(cmdCfgPwrChange);

                    cmdGrp.msgList.Add(cmdCfgAcceptMsg);
                    cmdGrp.msgList.Add(cmdCfgAcc);
                    cmdGrp.msgList.Add(cmdCfgPwrChange);
                }
                else
                {
                    // Same block layout as the cable branch with cmdCfgRst as every separator, so
                    // each corrupted run is followed by a Request on SOP.
                    cmdGrp.msgList.Add(cmdCfgAcceptMsg);
                    cmdGrp.msgList.Add(cmdCfgRst);
                    cmdGrp.msgList.Add(cmdCfgCorruptData8);
                    cmdGrp.msgList.Add(cmdCfgRst);

                    cmdGrp.msgList.Add(cmdCfgAcceptMsg);
                    cmdGrp.msgList.Add(cmdCfgCorruptData9);
                    cmdGrp.msgList.Add(cmdCfgRst);

                    cmdGrp.msgList.Add(cmdCfgCorruptData11);
                    cmdGrp.msgList.Add(cmdCfgCorruptData12);
                    cmdGrp.msgList.Add(cmdCfgCorruptData10);
                    cmdGrp.msgList.Add(cmdCfgRst);

                    cmdGrp.msgList.Add(cmdCfgCorruptData11);
                    cmdGrp.msgList.Add(cmdCfgCorruptData12);
                    cmdGrp.msgList.Add(cmdCfgCorruptData13);
                    cmdGrp.msgList.Add(cmdCfgRst);

                    cmdGrp.msgList.Add(cmdCfgAcceptMsg);
                    cmdGrp.msgList.Add(cmdCfgAcc);
                    cmdGrp.msgList.Add(cmdCfgRst);
                }
                // Appended in both branches, so the group always ends with cmdCfgAcceptMsg after
                // the fifth separator.
                cmdGrp.msgList.Add(cmdCfgAcceptMsg);

                // Tester communication is switched back on only after every
                // SetControllerConfiguration call above has run, and before the finished group is
                // published.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;

                // Published on the shared configuration helper; Configure calls base.Configure
                // only after this assignment, and the cable branch's second run keeps the same
                // stored group.
                m_ObjConfHelp.MessageGroup_AfterPDC = cmdGrp;
            }
            catch (Exception ex)
            {
                // Errors are only logged; result stays false and MessageGroup_AfterPDC keeps
                // whatever it held before this call, because the assignment above is the last
                // step.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "TEST_PD_PHY_ALL_8_Incorrect_CRC()->" + ex?.ToString());
            }

            return result;
        }

        /// <summary>
        /// The Validate method queries a set of packets corresponding with each controller
        /// </summary>
        public override PDTestResult Validate()
        {
            // The returned result; sub-results are added to it only by
            // ValidationChanges_FirmwareConfig, one per supported PD mode.
            PDTestResult ObjtstCase = new PDTestResult(TestValidationPriority.Info);
            PDTestResult objSubTestCase = new PDTestResult(TestValidationPriority.Info);
            try
            {
                base.Validate();                                 // Update identity specific object to Base class object 

                //Firmware implementation
                if (IsFWImple)
                {
                    // Outside the firmware implementation this method adds no sub-results, so
                    // ObjtstCase is returned as constructed, with Info priority.
                    ValidationChanges_FirmwareConfig(ObjtstCase, objSubTestCase);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "Validate() -->>" + ex?.ToString());
                // An exception from base.Validate skips ValidationChanges_FirmwareConfig, which
                // lowers the flag on its own path, so it is lowered here instead.
                FWAppObj.FWHost.CRCDataToLogger = false;
            }
            return ObjtstCase;
        }

        /// <summary>
        /// For each supported PD mode, in the order DictPDModeIndex enumerates, finds that mode's
        /// AMS range and assertion-packet range in the port A capture, wraps them with the full
        /// message list in a CurrentIterationDetails and grades them with the firmware overload of
        /// Validate_Incorrect_CRC. Each mode yields one PDTestResult, named by its
        /// TestConditionName, that holds the five sub-results.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(PDTestResult ObjtestCase, PDTestResult objSubTestCase)
        {
            try
            {
                PDTestResult pdTestResult = new PDTestResult("", "");
                // AMS list of port A; GetAMSStSpInd searches it for this mode's start and stop AMS
                // positions.
                List<AtomicMessageSequence> amsList_PortA = m_ObjConfHelp.StrmServ.GetAMSList_PortA;

                // The loop index i, not the dictionary key, is what GetAMSStSpInd and
                // GetAssertionPacketStSpInd receive, so modes are addressed by their position in
                // this list.
                List<KeyValuePair<int, PDModeDetails>> PDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                int amsStIndex = 0;
                int amsSpIndex = 0;
                PD_Spec_Revision rev = PD_Spec_Revision.Rev_DRPUCB;
                for (int i = 0; i < PDModes.Count; i++)
                {
                    // A fresh result per mode keeps one mode's sub-results from mixing with the
                    // next mode's.
                    pdTestResult = new PDTestResult("", "");
                    // Reset to -1 before each lookup; the out calls assign both values anyway.
                    amsStIndex = -1;
                    amsSpIndex = -1;
                    rev = PDModes[i].Value.rev;

                    // The whole port A message list; the start and stop indices found for it are
                    // later compared with ActualGlobalIndex values, not used as list positions.
                    List<PDMessage> Amslist = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out amsStIndex, out amsSpIndex, amsList_PortA);

                    int stMsgIndex = 0;
                    int spMsgIndex = 0;

                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out stMsgIndex, out spMsgIndex, Amslist);

                    // Validate_Incorrect_CRC and FindPDMsgAfterCheckID read these back as msgList,
                    // iStMsgList, iSpMsgList, iStAmsList and iSPAmsList.
                    CurrentIterationDetails objIteration = new CurrentIterationDetails(Amslist, stMsgIndex, spMsgIndex, amsList_PortA
                        , amsStIndex, amsSpIndex);

                    // Both branches do the same thing: name the result after the mode, run the
                    // check and add the result to the parent.
                    if (ModuleHelper.DUTType != USBPDDeviceType.CAB_USBPD)
                    {
                        pdTestResult.TestName = PDModes[i].Value.TestConditionName;
                        //Validate common PD senarios

                        Validate_Incorrect_CRC(objIteration, pdTestResult);

                        ObjtestCase.AddTest(pdTestResult);
                    }
                    else
                    {
                        pdTestResult.TestName = PDModes[i].Value.TestConditionName;
                        //Validate common PD senarios

                        Validate_Incorrect_CRC(objIteration, pdTestResult);

                        ObjtestCase.AddTest(pdTestResult);
                    }
                }
                // Lowered only after every mode is graded; an exception inside the loop goes to
                // the catch below, which also lowers it, and the remaining modes are then not
                // graded.
                FWAppObj.FWHost.CRCDataToLogger = false;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "Validate() -->>" + ex?.ToString());
                FWAppObj.FWHost.CRCDataToLogger = false;
            }
        }


        /// <summary>
        /// Firmware-path grader. It keeps the trace messages whose ActualGlobalIndex lies inside
        /// the mode's assertion range, then walks Check_ID markers with msgID 1 one after another,
        /// and each marker found unlocks the next check. The first check expects the tester message
        /// to draw GoodCRC and a reply; each of the next five expects no GoodCRC for a later
        /// occurrence.
        /// </summary>
        public void Validate_Incorrect_CRC(CurrentIterationDetails objCurrentIterationData, PDTestResult testObj)
        {
            try
            {
                int amsStIndex = objCurrentIterationData.iStAmsList;//ams start Index  
                int amsSpIndex = objCurrentIterationData.iSPAmsList;


                int iStIndex = objCurrentIterationData.iStMsgList;//message start Index
                int iSpIndex = objCurrentIterationData.iSpMsgList;

                // Inclusive range over ActualGlobalIndex, not over list positions: for example
                // iStIndex 40 and iSpIndex 55 keep the messages numbered 40 through 55, wherever
                // they sit in the list.
                List<PDMessage> msgList = objCurrentIterationData.msgList.FindAll(x => x.ActualGlobalIndex >= iStIndex
                && x.ActualGlobalIndex <= iSpIndex);

                // Logged so the chosen range and the number of kept messages can be checked
                // against the trace.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, string.Format("iStIndex {0} / iSpIndex {1} / msglist {2} ", iStIndex, iSpIndex, msgList.Count));
                // Cable DUTs are checked on SOP_TYPE.Sop_Pr with Vdm_Disc_ID under condition #1;
                // other DUTs use Request on SOP under #2 or #3.
                if (ModuleHelper.DUTType == USBPDDeviceType.CAB_USBPD)
                {
                    // All five sub-results are added to testObj at the end even when a missing
                    // marker stops the chain early; those not reached keep the state they were
                    // given at construction.
                    PDTestResult pdTestResult_Data1 = new PDTestResult("Check Flip 0 on CRC before 4b5b encoding", "TEST.PD.PHY.ALL.8#1");

                    PDTestResult pdTestResult_Data2 = new PDTestResult("Check Flip 0 on CRC after 4b5b encoding", "TEST.PD.PHY.ALL.8#1");

                    PDTestResult pdTestResult_Data3 = new PDTestResult("Check Flip 0 on payload before 4b5b encoding", "TEST.PD.PHY.ALL.8#1");

                    PDTestResult pdTestResult_Data4 = new PDTestResult("Check Flip 0 on payload after 4b5b encoding", "TEST.PD.PHY.ALL.8#1");

                    PDTestResult pdTestResult_Data5 = new PDTestResult("Check replace third 5b symbol", "TEST.PD.PHY.ALL.8#1");


                    // The tester message type whose occurrences are graded; iSignalOccur is the
                    // msgID that every Check_ID marker must carry.
                    MsgType Commandmsg = MsgType.Vdm_Disc_ID;
                    int iSignalOccur = 1;
                    int fetchedParameter = 0;

                    // Each FindPDMsgAfterCheckID call returns the message right after the next
                    // Check_ID marker at or after the start index, or null; a null ends the chain
                    // and the helper marks testObj NA. The returned message only gates the next
                    // check: the verifiers still scan all of msgList and pick their message by
                    // occurrence number.
                    PDMessage checkIDPdMsg = FindPDMsgAfterCheckID
                        (testObj, iSignalOccur, objCurrentIterationData,
                            iStIndex, out fetchedParameter);
                    if (checkIDPdMsg != null)
                    {
                        // Occurrence 0 must be acknowledged with GoodCRC and answered; Supported
                        // is passed, so a Reject, Not_Supported, Vdm_Busy or ACK Discover Identity
                        // reply counts as Pass.
                        VerifyMsgResponse(msgList, Commandmsg, SOP_TYPE.Sop_Pr, SelectStatus.Supported, pdTestResult_Data1, 0);
                        //Fetching message after check ID assertion and modifying iStIndex
                        checkIDPdMsg = FindPDMsgAfterCheckID(testObj, iSignalOccur, objCurrentIterationData,
                            checkIDPdMsg.ActualGlobalIndex + 1, out fetchedParameter);
                        // The next search starts one past the message returned last time: a marker
                        // at 120 returns message 121, and the next search begins at 122.
                        if (checkIDPdMsg != null)
                        {
                            // Occurrences 1 to 5 are graded with NotSupported, so Pass means the
                            // DUT sent no GoodCRC right after that tester message.
                            // pdTestResult_Data1 receives two updates, from occurrence 0 and from
                            // occurrence 1.
                            VerifyGoodCRCResponse_FW(msgList, Commandmsg, SOP_TYPE.Sop_Pr, Status.NotSupported, pdTestResult_Data1, 1);
                            //Fetching message after check ID assertion and modifying iStIndex
                            checkIDPdMsg = FindPDMsgAfterCheckID(testObj, iSignalOccur, objCurrentIterationData,
                                checkIDPdMsg.ActualGlobalIndex + 1, out fetchedParameter);
                            if (checkIDPdMsg != null)
                            {
                                VerifyGoodCRCResponse_FW(msgList, Commandmsg, SOP_TYPE.Sop_Pr, Status.NotSupported, pdTestResult_Data2, 2);
                                //Fetching message after check ID assertion and modifying iStIndex
                                checkIDPdMsg = FindPDMsgAfterCheckID(testObj, iSignalOccur, objCurrentIterationData,
                                    checkIDPdMsg.ActualGlobalIndex + 1, out fetchedParameter);
                                if (checkIDPdMsg != null)
                                {
                                    VerifyGoodCRCResponse_FW(msgList, Commandmsg, SOP_TYPE.Sop_Pr, Status.NotSupported, pdTestResult_Data3, 3);
                                    //Fetching message after check ID assertion and modifying iStIndex
                                    checkIDPdMsg = FindPDMsgAfterCheckID(testObj, iSignalOccur, objCurrentIterationData,
                                        checkIDPdMsg.ActualGlobalIndex + 1, out fetchedParameter);
                                    if (checkIDPdMsg != null)
                                    {
                                        VerifyGoodCRCResponse_FW(msgList, Commandmsg, SOP_TYPE.Sop_Pr, Status.NotSupported, pdTestResult_Data4, 4);
                                        //Fetching message after check ID assertion and modifying iStIndex
                                        checkIDPdMsg = FindPDMsgAfterCheckID(testObj, iSignalOccur, objCurrentIterationData,
                                            checkIDPdMsg.ActualGlobalIndex + 1, out fetchedParameter);
                                        if (checkIDPdMsg != null)
                                        {
                                            VerifyGoodCRCResponse_FW(msgList, Commandmsg, SOP_TYPE.Sop_Pr, Status.NotSupported, pdTestResult_Data5, 5);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Added unconditionally and in fixed order once the chain ends.
                    testObj.AddTest(pdTestResult_Data1);
                    testObj.AddTest(pdTestResult_Data2);
                    testObj.AddTest(pdTestResult_Data3);
                    testObj.AddTest(pdTestResult_Data4);
                    testObj.AddTest(pdTestResult_Data5);
                }
                else
                {
                    // #2 is kept for SINK_USBPD, SOURCE_USBPD and SINK_FPDO DUTs; any other
                    // non-cable type gets #3.
                    string testCondition = "TEST.PD.PHY.ALL.8#2";

                    if (ModuleHelper.DUTType == USBPDDeviceType.SINK_USBPD || ModuleHelper.DUTType == USBPDDeviceType.SOURCE_USBPD || ModuleHelper.DUTType == USBPDDeviceType.SINK_FPDO)
                    {
                        testCondition = "TEST.PD.PHY.ALL.8#2";
                    }
                    else
                    {
                        testCondition = "TEST.PD.PHY.ALL.8#3";
                    }

                    PDTestResult pdTestResult_Data1 = new PDTestResult("Check Flip 0 on CRC before 4b5b encoding", testCondition);

                    PDTestResult pdTestResult_Data2 = new PDTestResult("Check Flip 0 on CRC after 4b5b encoding", testCondition);

                    PDTestResult pdTestResult_Data3 = new PDTestResult("Check Flip 0 on payload before 4b5b encoding", testCondition);

                    PDTestResult pdTestResult_Data4 = new PDTestResult("Check Flip 0 on payload after 4b5b encoding", testCondition);

                    PDTestResult pdTestResult_Data5 = new PDTestResult("Check replace third 5b symbol", testCondition);


                    // Non-cable DUTs are graded on Request messages sent on SOP, the type used in
                    // the header of cmdCfgRst.
                    MsgType Commandmsg = MsgType.Request;
                    int iSignalOccur = 1;
                    int fetchedParameter = 0;

                    // Same chain of Check_ID lookups as in the cable branch, with SOP_TYPE.Sop in
                    // every verifier call.
                    PDMessage checkIDPdMsg = FindPDMsgAfterCheckID(testObj, iSignalOccur, objCurrentIterationData,
                            iStIndex, out fetchedParameter);
                    if (checkIDPdMsg != null)
                    {
                        // For a SOURCE_USBPD DUT, VerifyMsgResponse turns a Not_Supported or
                        // Vdm_Busy reply into Fail; a Reject still passes.
                        VerifyMsgResponse(msgList, Commandmsg, SOP_TYPE.Sop, SelectStatus.Supported, pdTestResult_Data1, 0);
                        //Fetching message after check ID assertion and modifying iStIndex
                        checkIDPdMsg = FindPDMsgAfterCheckID(testObj, iSignalOccur, objCurrentIterationData,
                            checkIDPdMsg.ActualGlobalIndex + 1, out fetchedParameter);
                        if (checkIDPdMsg != null)
                        {
                            VerifyGoodCRCResponse_FW(msgList, Commandmsg, SOP_TYPE.Sop, Status.NotSupported, pdTestResult_Data1, 1);
                            //Fetching message after check ID assertion and modifying iStIndex
                            checkIDPdMsg = FindPDMsgAfterCheckID(testObj, iSignalOccur, objCurrentIterationData,
                                checkIDPdMsg.ActualGlobalIndex + 1, out fetchedParameter);
                            if (checkIDPdMsg != null)
                            {
                                VerifyGoodCRCResponse_FW(msgList, Commandmsg, SOP_TYPE.Sop, Status.NotSupported, pdTestResult_Data2, 2);
                                //Fetching message after check ID assertion and modifying iStIndex
                                checkIDPdMsg = FindPDMsgAfterCheckID(testObj, iSignalOccur, objCurrentIterationData,
                                    checkIDPdMsg.ActualGlobalIndex + 1, out fetchedParameter);
                                if (checkIDPdMsg != null)
                                {
                                    VerifyGoodCRCResponse_FW(msgList, Commandmsg, SOP_TYPE.Sop, Status.NotSupported, pdTestResult_Data3, 3);
                                    //Fetching message after check ID assertion and modifying iStIndex
                                    checkIDPdMsg = FindPDMsgAfterCheckID(testObj, iSignalOccur, objCurrentIterationData,
                                        checkIDPdMsg.ActualGlobalIndex + 1, out fetchedParameter);
                                    if (checkIDPdMsg != null)
                                    {
                                        VerifyGoodCRCResponse_FW(msgList, Commandmsg, SOP_TYPE.Sop, Status.NotSupported, pdTestResult_Data4, 4);
                                        //Fetching message after check ID assertion and modifying iStIndex
                                        checkIDPdMsg = FindPDMsgAfterCheckID(testObj, iSignalOccur, objCurrentIterationData,
                                            checkIDPdMsg.ActualGlobalIndex + 1, out fetchedParameter);
                                        if (checkIDPdMsg != null)
                                        {
                                            VerifyGoodCRCResponse_FW(msgList, Commandmsg, SOP_TYPE.Sop, Status.NotSupported, pdTestResult_Data5, 5);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    testObj.AddTest(pdTestResult_Data1);
                    testObj.AddTest(pdTestResult_Data2);
                    testObj.AddTest(pdTestResult_Data3);
                    testObj.AddTest(pdTestResult_Data4);
                    testObj.AddTest(pdTestResult_Data5);
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Normal, "Validate_Incorrect_CRC() " + ex?.ToString());
            }
        }
        /// <summary>
        /// Index-based overload: takes the slice of the port A message list by position from
        /// iStIndex to iSpIndex inclusive, does no Check_ID lookup, and runs the same six
        /// verifications with VerifyGoodCRCResponse, which matches tester messages more narrowly
        /// than the firmware variant.
        /// </summary>
        public void Validate_Incorrect_CRC(PDTestResult testObj, int iStIndex, int iSpIndex)
        {
            try
            {
                List<PDMessage> MsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                List<PDMessage> msgList = new List<PDMessage>();
                // Positions, not ActualGlobalIndex values: iStIndex 10 and iSpIndex 14 copy five
                // messages. If iSpIndex is below iStIndex the list is empty and every sub-result
                // ends as NA; an index past the end throws, the catch logs it, and no sub-results
                // are added.
                for (int i = iStIndex; i <= iSpIndex; i++)
                {
                    // Read through the port A list of m_ObjPD2Helper.DataStrmService.
                    msgList.Add(m_ObjPD2Helper.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[i]);
                }

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, string.Format("iStIndex {0} / iSpIndex {1} / msglist {2} ", iStIndex, iSpIndex, msgList.Count));
                // Cable DUTs use Vdm_Disc_ID on SOP_TYPE.Sop_Pr under #1; the others use Request
                // on SOP under #2 or #3, chosen the same way as in the firmware overload.
                if (ModuleHelper.DUTType == USBPDDeviceType.CAB_USBPD)
                {
                    PDTestResult pdTestResult_Data1 = new PDTestResult("Check Flip 0 on CRC before 4b5b encoding", "TEST.PD.PHY.ALL.8#1");

                    PDTestResult pdTestResult_Data2 = new PDTestResult("Check Flip 0 on CRC after 4b5b encoding", "TEST.PD.PHY.ALL.8#1");

                    PDTestResult pdTestResult_Data3 = new PDTestResult("Check Flip 0 on payload before 4b5b encoding", "TEST.PD.PHY.ALL.8#1");

                    PDTestResult pdTestResult_Data4 = new PDTestResult("Check Flip 0 on payload after 4b5b encoding", "TEST.PD.PHY.ALL.8#1");

                    PDTestResult pdTestResult_Data5 = new PDTestResult("Check replace third 5b symbol", "TEST.PD.PHY.ALL.8#1");


                    MsgType Commandmsg = MsgType.Vdm_Disc_ID;

                    // Occurrence 0 must be acknowledged and answered, and occurrences 1 to 5 must
                    // not be acknowledged; pdTestResult_Data1 is graded by both occurrence 0 and
                    // occurrence 1.
                    VerifyMsgResponse(msgList, Commandmsg, SOP_TYPE.Sop_Pr, SelectStatus.Supported, pdTestResult_Data1, 0);
                    VerifyGoodCRCResponse(msgList, Commandmsg, SOP_TYPE.Sop_Pr, Status.NotSupported, pdTestResult_Data1, 1);

                    VerifyGoodCRCResponse(msgList, Commandmsg, SOP_TYPE.Sop_Pr, Status.NotSupported, pdTestResult_Data2, 2);

                    VerifyGoodCRCResponse(msgList, Commandmsg, SOP_TYPE.Sop_Pr, Status.NotSupported, pdTestResult_Data3, 3);

                    VerifyGoodCRCResponse(msgList, Commandmsg, SOP_TYPE.Sop_Pr, Status.NotSupported, pdTestResult_Data4, 4);

                    VerifyGoodCRCResponse(msgList, Commandmsg, SOP_TYPE.Sop_Pr, Status.NotSupported, pdTestResult_Data5, 5);
                    testObj.AddTest(pdTestResult_Data1);
                    testObj.AddTest(pdTestResult_Data2);
                    testObj.AddTest(pdTestResult_Data3);
                    testObj.AddTest(pdTestResult_Data4);
                    testObj.AddTest(pdTestResult_Data5);
                }
                else
                {
                    string testCondition = "TEST.PD.PHY.ALL.8#2";

                    if (ModuleHelper.DUTType == USBPDDeviceType.SINK_USBPD || ModuleHelper.DUTType == USBPDDeviceType.SOURCE_USBPD || ModuleHelper.DUTType == USBPDDeviceType.SINK_FPDO)
                    {
                        testCondition = "TEST.PD.PHY.ALL.8#2";
                    }
                    else
                    {
                        testCondition = "TEST.PD.PHY.ALL.8#3";
                    }

                    PDTestResult pdTestResult_Data1 = new PDTestResult("Check Flip 0 on CRC before 4b5b encoding", testCondition);

                    PDTestResult pdTestResult_Data2 = new PDTestResult("Check Flip 0 on CRC after 4b5b encoding", testCondition);

                    PDTestResult pdTestResult_Data3 = new PDTestResult("Check Flip 0 on payload before 4b5b encoding", testCondition);

                    PDTestResult pdTestResult_Data4 = new PDTestResult("Check Flip 0 on payload after 4b5b encoding", testCondition);

                    PDTestResult pdTestResult_Data5 = new PDTestResult("Check replace third 5b symbol", testCondition);

                    MsgType Commandmsg = MsgType.Request;

                    VerifyMsgResponse(msgList, Commandmsg, SOP_TYPE.Sop, SelectStatus.Supported, pdTestResult_Data1, 0);
                    VerifyGoodCRCResponse(msgList, Commandmsg, SOP_TYPE.Sop, Status.NotSupported, pdTestResult_Data1, 1); 
                    
                    VerifyGoodCRCResponse(msgList, Commandmsg, SOP_TYPE.Sop, Status.NotSupported, pdTestResult_Data2, 2);

                    VerifyGoodCRCResponse(msgList, Commandmsg, SOP_TYPE.Sop, Status.NotSupported, pdTestResult_Data3, 3);

                    VerifyGoodCRCResponse(msgList, Commandmsg, SOP_TYPE.Sop, Status.NotSupported, pdTestResult_Data4, 4);

                    VerifyGoodCRCResponse(msgList, Commandmsg, SOP_TYPE.Sop, Status.NotSupported, pdTestResult_Data5, 5);
                    testObj.AddTest(pdTestResult_Data1);
                    testObj.AddTest(pdTestResult_Data2);
                    testObj.AddTest(pdTestResult_Data3);
                    testObj.AddTest(pdTestResult_Data4);
                    testObj.AddTest(pdTestResult_Data5);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "Validate_Incorrect_CRC() " + ex?.ToString());
            }
        }


        #region Validation Methods

        /// <summary>
        /// Finds the (iOccurInd + 1)-th tester message of type msg on sop and grades what follows
        /// it: the next message must be a GoodCRC and the one after it a reply from the DUT. With
        /// Supported, a Reject, Not_Supported, Vdm_Busy or ACK Discover Identity reply passes; with
        /// NotSupported any such reply fails. Only one occurrence is graded per call.
        /// </summary>
        public void VerifyMsgResponse(List<PDMessage> MsgList, MsgType msg, SOP_TYPE sop, SelectStatus isSup, PDTestResult pDTest, int iOccurInd)
        {
            try
            {
                // Only Controller-category messages are kept, so the next message and the reply
                // below are the following entries in this filtered list, not in the raw trace.
                List<PDMessage> TesterMsg = MsgList.FindAll(x => x.m_MsgCategory == MsgCatagory.Controller);

                // flag records that the requested occurrence was found; count tracks how many
                // matching tester messages have been skipped so far.
                bool flag = false; int count = 0;
                for (int i = 0; i < TesterMsg.Count; i++)
                {
                    if (TesterMsg[i].IsTesterMsg)
                    {
                        if (TesterMsg[i].sopType == sop && TesterMsg[i].msgType == msg)
                        {
                            // With iOccurInd 2, the first two matching tester messages are skipped
                            // and the third is graded.
                            if (count < iOccurInd)
                            {
                                count++; continue;
                            }

                            flag = true;
                            int nextInd = i + 1;
                            if (nextInd < TesterMsg.Count)
                            {
                                // Only the message type is checked here; a GoodCRC satisfies this
                                // step whichever side sent it.
                                if (TesterMsg[nextInd].msgType == MsgType.GoodCRC)
                                {
                                    int replyInd = nextInd + 1;
                                    if (replyInd < TesterMsg.Count)
                                    {
                                        // The reply must come from the DUT; a tester message right
                                        // after the GoodCRC is handled as no reply.
                                        if (!TesterMsg[replyInd].IsTesterMsg)
                                        {
                                            if (TesterMsg[replyInd].msgType == MsgType.Reject ||
                                                TesterMsg[replyInd].msgType == MsgType.Not_Supported || TesterMsg[replyInd].msgType == MsgType.Vdm_Busy)
                                            {
                                                if (isSup == SelectStatus.Supported)
                                                {
                                                    pDTest.UpdateTestResult(TestResult.Pass);
                                                    // A SOURCE_USBPD DUT passes only on Reject: a
                                                    // Not_Supported or Vdm_Busy reply is marked Fail
                                                    // after the Pass above, with the reply type in the
                                                    // description.
                                                    if (ModuleHelper.DUTType == USBPDDeviceType.SOURCE_USBPD && (TesterMsg[replyInd].msgType == MsgType.Not_Supported || TesterMsg[replyInd].msgType == MsgType.Vdm_Busy))
                                                    {
                                                       pDTest.UpdateTestResult(TestResult.Fail);
                                                       pDTest.UpdateTestDesc(string.Format("DUT responded unexpected {0} message for consumer Only DUT.", TesterMsg[replyInd].msgType.DeclaredName()));   
                                                    }
                                                    
                                                }
                                                else if (isSup == SelectStatus.NotSupported)
                                                {
                                                    // With NotSupported, any of these replies means the
                                                    // DUT answered a message it was expected not to
                                                    // answer.
                                                    pDTest.UpdateTestResult(TestResult.Fail);
                                                    pDTest.UpdateTestDesc(string.Format("DUT responded for {0} message.", msg.DeclaredName()));
                                                }
                                                else { pDTest.UpdateTestResult(TestResult.NA); pDTest.UpdateTestDesc("Tester Could not send " + msg.DeclaredName() + " message."); }

                                            }
                                            else if (TesterMsg[replyInd].msgType == MsgType.Vdm_Disc_ID)
                                            {
                                                if (isSup == SelectStatus.Supported)
                                                {
                                                    pDTest.UpdateTestResult(TestResult.Pass);
                                                    // A Discover Identity reply counts only when its
                                                    // command type is ACK_CMD. Any other command
                                                    // type is recorded as Fail after Pass.
                                                    if(TesterMsg[replyInd].vdmCmdType != VDM_CMD_Type.ACK_CMD)
                                                    {
                                                        pDTest.UpdateTestResult(TestResult.Fail);
                                                        pDTest.UpdateTestDesc(string.Format("DUT responded {0} message to Cable DUT", TesterMsg[replyInd].msgType.DeclaredName()));
                                                    }
                                                }
                                                else if (isSup == SelectStatus.NotSupported)
                                                {
                                                    pDTest.UpdateTestResult(TestResult.Fail);
                                                    pDTest.UpdateTestDesc(string.Format("DUT responded for {0} message.", msg.DeclaredName()));
                                                }
                                                else { pDTest.UpdateTestResult(TestResult.NA); pDTest.UpdateTestDesc("Tester Could not send " + msg.DeclaredName() + " message."); }    
                                            }
                                            else if (TesterMsg[replyInd].m_MsgCategory == MsgCatagory.Controller)
                                            {
                                                // Because TesterMsg holds only Controller messages,
                                                // any other reply type reaches this branch: Fail
                                                // under Supported with the reply's index in the
                                                // description, Pass under NotSupported.
                                                if(isSup == SelectStatus.Supported)
                                                {
                                                    pDTest.UpdateTestResult(TestResult.Fail);
                                                    pDTest.UpdateTestDesc(string.Format("DUT responded unexpected message {0} at protocol index: {1}", TesterMsg[replyInd].msgType.DeclaredName(), TesterMsg[replyInd].ActualGlobalIndex));
                                                }
                                                else if(isSup == SelectStatus.NotSupported)
                                                {
                                                    pDTest.UpdateTestResult(TestResult.Pass);
                                                }
                                            }
                                            else
                                            {
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            // A tester message right after the GoodCRC: Supported
                                            // fails, NotSupported passes, and any other
                                            // SelectStatus leaves the result unchanged.
                                            if (isSup == SelectStatus.Supported) { pDTest.UpdateTestResult(TestResult.Fail); pDTest.UpdateTestDesc("DUT not responded any message apart from GoodCRC"); }
                                            else if (isSup == SelectStatus.NotSupported) { pDTest.UpdateTestResult(TestResult.Pass); }

                                        }
                                    }
                                    else
                                    {
                                        // No message at all after the GoodCRC is graded the same
                                        // way as a tester message there.
                                        if (isSup == SelectStatus.Supported) { pDTest.UpdateTestResult(TestResult.Fail); pDTest.UpdateTestDesc("DUT not responded any message apart from GoodCRC"); }
                                        else if (isSup == SelectStatus.NotSupported) { pDTest.UpdateTestResult(TestResult.Pass); }
                                    }
                                }

                                else { pDTest.UpdateTestResult(TestResult.Fail);
                                    // Fail is set whatever isSup is; the description names the
                                    // tester message's index when the DUT sent something else, and
                                    // a Soft_Reset or Hard_Reset adds a further description.
                                    if (!TesterMsg[nextInd].IsTesterMsg)
                                    {
                                        pDTest.UpdateTestDesc(string.Format("DUT sent Unexpected message at protocol index: {0}.", TesterMsg[i].ActualGlobalIndex));
                                    }
                                    if (TesterMsg[nextInd].msgType == MsgType.Soft_Reset || TesterMsg[nextInd].msgType == MsgType.Hard_Reset)
                                    {
                                        pDTest.UpdateTestDesc("Received Unexpected Protocol reset message " + TesterMsg[nextInd].msgType.DeclaredName());
                                    }
                                }
                                

                            }

                            else
                            { pDTest.UpdateTestResult(TestResult.Fail); pDTest.UpdateTestDesc("DUT could not initiate GoodCRC for " + msg.DeclaredName() + " message."); }

                            // Stops after the graded occurrence. When nothing follows the tester
                            // message in the filtered list, the branch above records Fail whatever
                            // isSup is.
                            break;
                        }
                    }
                }
                // No tester message reached the requested occurrence, including when MsgList is
                // empty: graded NA.
                if(!flag)
                {
                    pDTest.UpdateTestResult(TestResult.NA);
                    pDTest.UpdateTestDesc("Tester could not send " + msg.DeclaredName() + " Message.");
                }
            }

            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "ComplianceTest : VerifyMsgResponse() -> ", ex); }
        }
        /// <summary>
        /// Grades the (iOccurInd + 1)-th matching tester message by whether the very next trace
        /// message is a GoodCRC from the DUT. With NotSupported, as used after corrupted frames,
        /// Pass means no GoodCRC followed; with Supported the meaning flips. Every matching message
        /// met on the way, skipped occurrences included, is also added to the helper's ignore list.
        /// </summary>
        public void VerifyGoodCRCResponse_FW(List<PDMessage> msgList, MsgType msg, SOP_TYPE sop, Status? isSup, PDTestResult pdtest, int iOccurInd)
        {
            try
            {
                bool flag = false; int count = 0;
                for (int i = 0; i < msgList.Count; i++)
                {
                    if (msgList[i].IsTesterMsg)
                    {
                        // When Discover Identity is requested, Vendor_Defined and Get_Manufacturer_Info
                        // tester messages also match whatever the requested sop. They are counted toward iOccurInd as well.
                        if ((msgList[i].sopType == sop && msgList[i].msgType == msg) || (msg == MsgType.Vdm_Disc_ID && (msgList[i].msgType == MsgType.Vendor_Defined || msgList[i].msgType == MsgType.Get_Manufacturer_Info)))
                        {
                            //Making sure that this message has been considered after ignore list has been updated to include Discoverpacket processed by Firmware
                            ComValIgnMod objIgnorelist = new ComValIgnMod(msgList[i].ActualGlobalIndex, false
                                , CommonValTypeEn.Count, false, null, false, AMSName.VDM_AMS_INIT_MESSAGE_REQUEST, MsgType.NA, VDM_CMD.REQUEST_CMD
                                , VDM_CMD_Type.ACK_CMD);
                            // Added before the vdmCmd and occurrence filters, so messages that are
                            // later skipped still enter IgnoreList; since each call rescans from
                            // the start, an early message is added again on every later call.
                            m_ObjPD2Helper.IgnoreList.Add(objIgnorelist);

                            // A second entry covers the AMS holding this message, looked up by its
                            // ActualGlobalIndex; no entry is added when GetAMSForMsg returns null.
                            AtomicMessageSequence ams = LibExtension.GetAMSForMsg(m_ObjConfHelp.StrmServ.GetAMSList_PortA, msgList[i].ActualGlobalIndex);
                            if (ams != null)
                            {
                                ComValIgnMod objIgnorelist1 = new ComValIgnMod(ams.AmsIndex
                                    , true, CommonValTypeEn.GlobalMessageIndex, false, null, false, AMSName.VDM_AMS_INIT_MESSAGE_REQUEST
                                    , MsgType.NA, VDM_CMD.REQUEST_CMD, VDM_CMD_Type.ACK_CMD);
                                m_ObjPD2Helper.IgnoreList.Add(objIgnorelist1);
                            }

                            // For Discover Identity, only matches whose vdmCmd is
                            // DISCOVER_IDENTITY or RESERVED, or whose type is Vendor_Defined, are
                            // counted; the rest are skipped without advancing count.
                            if (msg == MsgType.Vdm_Disc_ID) 
                            {
                                if (msgList[i].vdmCmd == VDM_CMD.DISCOVER_IDENTITY || msgList[i].vdmCmd == VDM_CMD.RESERVED || msgList[i].msgType == MsgType.Vendor_Defined)
                                { }
                                else
                                    continue;
                            }
                            // iOccurInd 3 skips three counted matches and grades the fourth.
                            if (count < iOccurInd)
                            {
                                count++;
                                continue;
                            }

                            flag = true;
                            int nextInd = i + 1;
                            bool isGoodCRC = false;
                            bool isResponse = false;
                            // Unlike VerifyMsgResponse, the next message is taken from the
                            // unfiltered list, so any trace entry right after the tester message
                            // decides the outcome.
                            if (nextInd < msgList.Count)
                            {
                                if (!msgList[nextInd].IsTesterMsg)
                                {
                                    // A GoodCRC counts only if it comes from the DUT and sop is
                                    // Sop, Sop_Pr or Sop_PPr; anything else from the DUT is
                                    // treated as a response.
                                    if (msgList[nextInd].msgType == MsgType.GoodCRC &&
                                        (sop == SOP_TYPE.Sop || sop == SOP_TYPE.Sop_Pr || sop == SOP_TYPE.Sop_PPr))
                                        isGoodCRC = true;
                                    else
                                    {
                                        isResponse = true;
                                        // A reset from the DUT adds a description but does not
                                        // change the Pass/Fail rule below.
                                        if (msgList[nextInd].msgType == MsgType.Soft_Reset || msgList[nextInd].msgType == MsgType.Hard_Reset)
                                        {
                                            pdtest.UpdateTestDesc("Received unexpected message " + msgList[nextInd].msgType.DeclaredName());
                                        }
                                    }

                                }
                                else isResponse = true;
                            }
                            else isResponse = true;

                            // GoodCRC with Supported passes and with NotSupported fails; no
                            // GoodCRC with Supported fails and with NotSupported passes. A null
                            // isSup records no result.
                            if (isGoodCRC)
                            {
                                if (isSup == Status.Supported) pdtest.UpdateTestResult(TestResult.Pass);
                                else if (isSup == Status.NotSupported) { pdtest.UpdateTestResult(TestResult.Fail); pdtest.UpdateTestDesc("DUT responded with GoodCRC for " + msg.DeclaredName() + " Message"); }
                            }
                            // A corrupted Request followed directly by the tester's next Request,
                            // graded with NotSupported, sets isResponse and so is a Pass.
                            if (isResponse)
                            {
                                if (isSup == Status.Supported) { pdtest.UpdateTestResult(TestResult.Fail); pdtest.UpdateTestDesc("DUT failed to respond with GoodCRC for " + msg.DeclaredName() + " Message"); }
                                else if (isSup == Status.NotSupported) { pdtest.UpdateTestResult(TestResult.Pass);}
                            }
                            // Only one occurrence is graded per call.
                            break;
                        }
                    }
                }
                // The requested occurrence was never reached: NA.
                if (!flag)
                {
                    pdtest.UpdateTestResult(TestResult.NA);
                    pdtest.UpdateTestDesc("Tester could not send " + msg.DeclaredName() + " Message.");
                }
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "ComplianceTest : VerifyGoodCRCResponse() -> ", ex); }
        }
        /// <summary>
        /// Same grading as VerifyGoodCRCResponse_FW, but a tester message matches only on exact sop
        /// and msg, and for Discover Identity only when vdmCmd is DISCOVER_IDENTITY; Vendor_Defined
        /// and Get_Manufacturer_Info messages are not counted. It also fills the ignore list for
        /// every match it passes.
        /// </summary>
        public void VerifyGoodCRCResponse(List<PDMessage> msgList, MsgType msg, SOP_TYPE sop, Status? isSup, PDTestResult pdtest, int iOccurInd)
        {
            try
            {
                bool flag = false; int count = 0;
                for (int i = 0; i < msgList.Count; i++)
                {
                    if (msgList[i].IsTesterMsg)
                    {
                        if (msgList[i].sopType == sop && msgList[i].msgType == msg )
                        {

                            //Making sure that this message has been considered after ignore list has been updated to include Discoverpacket processed by Firmware
                            ComValIgnMod objIgnorelist = new ComValIgnMod(msgList[i].ActualGlobalIndex, false
                                , CommonValTypeEn.Count, false, null, false, AMSName.VDM_AMS_INIT_MESSAGE_REQUEST, MsgType.NA, VDM_CMD.REQUEST_CMD
                                , VDM_CMD_Type.ACK_CMD);
                            // As in the firmware variant, these entries are added before the
                            // vdmCmd and occurrence filters run.
                            m_ObjPD2Helper.IgnoreList.Add(objIgnorelist);

                            AtomicMessageSequence ams = LibExtension.GetAMSForMsg(m_ObjConfHelp.StrmServ.GetAMSList_PortA, msgList[i].ActualGlobalIndex);
                            if (ams != null)
                            {
                                ComValIgnMod objIgnorelist1 = new ComValIgnMod(ams.AmsIndex
                                    , true, CommonValTypeEn.GlobalMessageIndex, false, null, false, AMSName.VDM_AMS_INIT_MESSAGE_REQUEST
                                    , MsgType.NA, VDM_CMD.REQUEST_CMD, VDM_CMD_Type.ACK_CMD);
                                m_ObjPD2Helper.IgnoreList.Add(objIgnorelist1);
                            }

                            if (msg == MsgType.Vdm_Disc_ID)
                            {
                                if (msgList[i].vdmCmd == VDM_CMD.DISCOVER_IDENTITY)
                                { }
                                else
                                    continue;
                            }
                            if (count < iOccurInd)
                            {
                                count++;
                                continue;
                            }

                            flag = true;
                            int nextInd = i + 1;
                            bool isGoodCRC = false;
                            bool isResponse = false;
                            if (nextInd < msgList.Count)
                            {
                                if (!msgList[nextInd].IsTesterMsg)
                                {
                                    // Same next-message rule as the firmware variant: a DUT
                                    // GoodCRC on Sop, Sop_Pr or Sop_PPr counts as acknowledgement,
                                    // anything else as a response.
                                    if (msgList[nextInd].msgType == MsgType.GoodCRC &&
                                        (sop == SOP_TYPE.Sop || sop == SOP_TYPE.Sop_Pr || sop == SOP_TYPE.Sop_PPr))
                                        isGoodCRC = true;
                                    else
                                    {
                                        isResponse = true;
                                        if (msgList[nextInd].msgType == MsgType.Soft_Reset || msgList[nextInd].msgType == MsgType.Hard_Reset)
                                        {
                                            pdtest.UpdateTestDesc("Received unexpected message " + msgList[nextInd].msgType.DeclaredName());
                                        }
                                    }

                                }
                                else isResponse = true;
                            }
                            else isResponse = true;

                            if (isGoodCRC)
                            {
                                if (isSup == Status.Supported) pdtest.UpdateTestResult(TestResult.Pass);
                                else if (isSup == Status.NotSupported) { pdtest.UpdateTestResult(TestResult.Fail); pdtest.UpdateTestDesc("DUT responded with GoodCRC for " + msg.DeclaredName() + " Message"); }
                            }
                            if (isResponse)
                            {
                                if (isSup == Status.Supported) { pdtest.UpdateTestResult(TestResult.Fail); pdtest.UpdateTestDesc("DUT failed to respond with GoodCRC for " + msg.DeclaredName() + " Message"); }
                                else if (isSup == Status.NotSupported) { pdtest.UpdateTestResult(TestResult.Pass); }
                            }
                            break;
                        }
                    }
                }
                // NA when the requested occurrence is never reached.
                if (!flag)
                {
                    pdtest.UpdateTestResult(TestResult.NA);
                    pdtest.UpdateTestDesc("Tester could not send " + msg.DeclaredName() + " Message.");
                }
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "ComplianceTest : VerifyGoodCRCResponse() -> ", ex); }
        }

        /// <summary>
        /// Finds, within the iteration's message range, the first Group_Command with secondary type
        /// Check_ID and msgID equal to checkID at or after istIndex, and returns the message that
        /// follows it in the full port A list. On a miss it marks objTestCase NA with a hint and
        /// returns null; the marker's index is passed out through grupCmdStepActualMsgInd.
        /// </summary>
        public PDMessage FindPDMsgAfterCheckID(PDTestResult objTestCase, int checkID, CurrentIterationDetails objCurrentIterationDetails, 
            int istIndex,
            out int grupCmdStepActualMsgInd)
        {
            PDMessage pdMsg = null;
            // Stays 0 if no marker is found; once a marker is found it holds the marker's
            // ActualGlobalIndex even when null is returned afterwards.
            grupCmdStepActualMsgInd = 0;
            try
            {
                //Add the start and utpperbound index
                //This index will be considered as start index renamed istIndex
                List<PDMessage> validateMessageList = objCurrentIterationDetails.msgList.FindAll(x => x.ActualGlobalIndex >= istIndex
                && x.ActualGlobalIndex <= objCurrentIterationDetails.iSpMsgList);

                // Find returns the earliest marker in list order, so repeated calls with a rising
                // istIndex step through the markers one at a time.
                PDMessage objPdMsgCheckId = validateMessageList.Find(x => x.msgType == MsgType.Group_Command
                && (int)x.msgTypeSec == (int)MsgTypeSec.Check_ID && x.msgID == checkID);

                if (objPdMsgCheckId == null)
                {
                    objTestCase.UpdateTestResult(TestResult.NA);
                    objTestCase.UpdateTestDesc(string.Format("Check the {0} {1} assertion in the protocol trace", MsgTypeSec.Check_ID.DeclaredName(), checkID));
                }
                else
                {
                    // The marker's ActualGlobalIndex is used directly as a position in
                    // TotalmsgList, so both numberings must agree for index + 1 to be the
                    // following message.
                    grupCmdStepActualMsgInd = objPdMsgCheckId.ActualGlobalIndex;
                    List<AtomicMessageSequence> amsList_PortA = m_ObjConfHelp.StrmServ.GetAMSList_PortA;

                    // The marker is the last entry and nothing follows it, so the result is NA.
                    if (m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count <= grupCmdStepActualMsgInd + 1)
                    {
                        objTestCase.UpdateTestResult(TestResult.NA);
                        objTestCase.UpdateTestDesc(string.Format("Check the packets after the {0} {1} assertion in the protocol trace", MsgTypeSec.Check_ID.DeclaredName(), checkID));
                    }
                    else
                    {
                        PDMessage nextMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[grupCmdStepActualMsgInd + 1];
                        //This step gets the exact message breaking the Byte Extension logic
                        for (int i = nextMsg.ActualGlobalIndex; i < m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count; i++)
                        {
                            // When this condition holds on the first pass, nextMsg is reloaded
                            // from TotalmsgList at its own ActualGlobalIndex and the loop ends;
                            // nextMsg does not change inside the loop otherwise.
                            if (!(nextMsg.m_MsgCategory != MsgCatagory.Controller && nextMsg.msgType == MsgType.Chunked_Extended_Message)
                                || nextMsg.msgType != MsgType.Chunk_Request)
                            {
                                nextMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[i];
                                break;
                            }
                        }

                        // Set only when a message after the marker exists.
                        pdMsg = nextMsg;
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Exceptions are logged and null is returned, which stops the caller's chain like
                // a missing marker but without the NA mark.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return pdMsg;
        }
        #endregion
    }
}
