/*
 * Checks that a UUT acting as USB PD source accepts a tester-initiated PR_Swap, brings VBUS down,
 * and then behaves correctly as sink when the tester offers Source_Capabilities. Configure either
 * leaves setup to the base firmware configuration or, through ConstructAfterPDCMessageGroup,
 * queues a scripted series of Source_Capabilities, PR_Swap and controller-mode steps into
 * MessageGroup_AfterPDC. Validate then visits each supported PD mode, finds that mode's AMS and
 * message bounds, stores them in objCurrentIterationDetail, and builds numbered subtest results
 * under one parent. PR_Swap_Validation, Validate_PR_Swap_PS_rdy and Voltage_Current_Power_Check
 * walk the PR_Swap AMS elements in order, fetching captured messages by index and sampling VBUS
 * and IBUS at their timestamps. A failure at one step marks every later subtest that depends on
 * it.
 */
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;

using USB_PDModule;

namespace USB_PDModule.USBPD_Rev2.Power_tests
{
    /// <summary>
    /// Each entry point catches its own exceptions and writes them to the debug log, so an error
    /// shows up as a false return or an unchanged subtest rather than an aborted run.
    /// </summary>
    class TEST_PD_PS_SRC_3_Initial_Source_PDO_Transition_Post_PR_Swap : USBPD_2_TestCase
    {
        /// <summary>
        /// Channel numbers passed to RTDataManager. IBUS_CHANNEL is read for every current sample
        /// and VBUS_CHANNEL for every voltage sample, so changing either value moves all matching
        /// measurements at once.
        /// </summary>
        private const int IBUS_CHANNEL = 0;
        private const int VBUS_CHANNEL = 3;

        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Holds the PDOs read by GetPDOFromVIF while the firmware sequence is built. Entry 0's
        /// Current feeds the tester's PDO 0, and all entries are appended to the first
        /// Source_Capabilities.
        /// </summary>
        List<PowerProfile> dutPowProf = new List<PowerProfile>();
        PowerHelper objPowerHelper = null;
        /// <summary>
        /// Per-mode AMS and message bounds. ValidatePostPRswapRespFwCfg replaces it for each PD
        /// mode before PR_SwapCheckFwCfg runs, and the later checks in the same pass read it. It
        /// stays null until the first pass, so a PR_SwapCheckFwCfg call made before then throws
        /// inside its try and returns false.
        /// </summary>
        CurrentIterationDetails objCurrentIterationDetail = null;
        /// <summary>
        /// Fixes the supported PD version to PD3 and reads IsFWImple once; that flag later decides
        /// whether Configure and Validate take the firmware-config path.
        /// EnableVbusSenseForPowerTestCases runs here, ahead of any Configure or Validate call.
        /// </summary>
        public TEST_PD_PS_SRC_3_Initial_Source_PDO_Transition_Post_PR_Swap(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3;
            IsFWImple = ModuleHelper.PDMFWImpleConfig;
            // PowerHelper supplies c2PowerMeasurement_HWLimit_A and
            // c2EprPowerMeasurement_HWLimit_A, the margins added to current limits in the contract
            // checks.
            objPowerHelper = new PowerHelper(m_ObjConfHelp, m_ObjPD2Helper);
            ModuleHelper.EnableVbusSenseForPowerTestCases();
        }

        /// <summary>
        /// Only the non-firmware Configure path calls this. It wraps ConfigMessageSequence so that
        /// any exception is logged and reported to Configure as false.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool retVal = false;
            try
            {
                retVal = ConfigMessageSequence();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Builds the tester's scripted sequence in MessageGroup_AfterPDC, in this order: a
        /// Source_Capabilities with PDO 0 plus the VIF PDOs, a PR_Swap, and a controller switch to
        /// SourceFunction2P0_Power. Then come a single-PDO Source_Capabilities, switches
        /// alternating between SourceFunction3P0_Power_Data and SourceFunction2P0_Power, a second
        /// single-PDO Source_Capabilities with Current 0, and a final SRC_CAP assertion marker. The
        /// order in which steps are added is the order in which they appear in the group. The
        /// finished group then goes to base.Configure.
        /// </summary>
        private bool ConfigMessageSequence()
        {
            bool retVal = false;
            try
            {
                FwMsgGrp SeqSrcCap_Ini = m_ObjConfHelp.MessageGroup_AfterPDC;

                // Tester communication stays disabled while the steps are built. It is re-enabled
                // only after the last step is queued, just before base.Configure.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                // Both flags default to false and are set only when the VIF port element reads
                // Status.YES. Any other answer, including null, leaves them false.
                bool IsUSBCommexist = false;
                bool isdatarsexist = false;
                ///////////////////Set the usb capability bit if it is exist///////////////////////////////////
                if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.e_USBCSupport) == Status.YES)
                {
                    IsUSBCommexist = true;
                }
                ///////////////////Set the DataRoleSwap bit if it is exist///////////////////////////////////

                if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.e_DataRoleSwapAsSrc) == Status.YES)
                {
                    isdatarsexist = true;
                }
                
                // Each FwMsgCfg is one queued step, and its payload is copied from
                // m_objPDCtrl.m_databuffer_PDC. Every step reads that same shared buffer, so each
                // AddRange must come straight after the builder call that belongs to it.
                FwMsgCfg fwMsgCfg1 = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                    
                // PDO 0 is set up as a fixed 5 V supply with dual-role power on and USB suspend
                // off. The two VIF-derived flags decide the USB comm and data-role-swap fields.
                m_ObjConfHelp.Src_PDO[0].supplyType = PowerSupplyType.FixedSupply;// if this value is 00b -> Fixed PDO
                m_ObjConfHelp.Src_PDO[0].DualRolePowerbitSet = true;
                m_ObjConfHelp.Src_PDO[0].USBSuspendedbitSet = false;
                m_ObjConfHelp.Src_PDO[0].USBCommCapbitCleared = IsUSBCommexist;
                m_ObjConfHelp.Src_PDO[0].dataRoleSwapbitCleared = isdatarsexist;
                m_ObjConfHelp.Src_PDO[0].PeakCurrent = 0;//  if this value is 0000b -> Peak current = Ioc
                m_ObjConfHelp.Src_PDO[0].Voltage = 5;

                // GetPDOFromVIF fills dutPowProf by reference, and its first entry's Current
                // becomes PDO 0's MaxCurrent. The VIF list therefore has to hold at least one PDO
                // at this point.
                m_ObjConfHelp.GetPDOFromVIF(ref dutPowProf);
                m_ObjConfHelp.Src_PDO[0].MaxCurrent = dutPowProf[0].Current;

                if (dutPowProf != null)
                {
                    // Every VIF PDO is appended to Src_PDO after the entries already there. If
                    // Src_PDO held only PDO 0, a VIF with two PDOs gives the first
                    // Source_Capabilities three entries.
                    for (int j = 0; j < dutPowProf.Count; j++)
                    {
                        m_ObjConfHelp.Src_PDO.Add(dutPowProf[j]);
                    }
                }

                // TxTimer values differ per step: 1500 here and for the two later
                // Source_Capabilities built from fwMsgCfg3 and fwMsgCfg5, 50 for the PR_Swap, and
                // 1000 for the later SourceFunction2P0_Power switch and the closing marker. Steps
                // that set none leave it unassigned.
                fwMsgCfg1.TxTimer = 1500;
                // SetSourceCapabilities encodes the whole Src_PDO list into m_databuffer_PDC. The
                // numeric arguments are identical at all three call sites, so only the PDO list
                // changes between the three Source_Capabilities.
                m_ObjConfHelp.m_objPDCtrl.SetSourceCapabilities(m_ObjConfHelp.Src_PDO, 5, 0.100, 5, 2,5,3);
                fwMsgCfg1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                SeqSrcCap_Ini.msgList.Add(fwMsgCfg1);

                #region PR Swap Msg ---------------------------------------------------------------------------------------
                // PR_Swap is built with PR_SWAP_ENUM.AS_SRC and both flags false. It is queued
                // second, directly after the first Source_Capabilities.
                FwMsgCfg fwMsgCfg2 = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.SendPRSwap(PR_SWAP_ENUM.AS_SRC, false, false);
                fwMsgCfg2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwMsgCfg2.TxTimer = 50;
                SeqSrcCap_Ini.msgList.Add(fwMsgCfg2);

                #endregion ----------------------------------------------------------------------------------------------
               
                #region Tester_PS_RDY
                // Queues a controller-mode change rather than a PD message.
                // SetControllerConfiguration fills the same buffer, and copying it here makes the
                // mode switch a step of its own in the sequence.
                FwMsgCfg fwMsgCfg3 = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                fwMsgCfg3.TxTimer = 1500;
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.SourceFunction2P0_Power);
                fwMsgCfg3.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                SeqSrcCap_Ini.msgList.Add(fwMsgCfg3);
                #endregion
	     
                #region SourceCap UUT PDO Priority	
                 // Drops every PDO whose Index is above 0, leaving only PDO 0 for the next
                 // Source_Capabilities. Src_PDO[0] below must be the surviving entry; an empty
                 // list would make the writes that follow throw.
                 m_ObjConfHelp.Src_PDO.RemoveAll(X => X.Index > 0);

                FwMsgCfg fwMsgCfg5 = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                    
                // PDO 0 is rebuilt with the same fixed 5 V settings. Here, though, the USB comm
                // field is false and the data-role-swap field is true, regardless of the VIF
                // answers used for the first Source_Capabilities.
                m_ObjConfHelp.Src_PDO[0].supplyType = PowerSupplyType.FixedSupply;// if this value is 00b -> Fixed PDO
                m_ObjConfHelp.Src_PDO[0].DualRolePowerbitSet = true;
                m_ObjConfHelp.Src_PDO[0].USBSuspendedbitSet = false;
                m_ObjConfHelp.Src_PDO[0].USBCommCapbitCleared = false;
                m_ObjConfHelp.Src_PDO[0].dataRoleSwapbitCleared = true;
                m_ObjConfHelp.Src_PDO[0].PeakCurrent = 0;//  if this value is 0000b -> Peak current = Ioc
                m_ObjConfHelp.Src_PDO[0].Voltage = 5;

                // The second VIF read passes false as its extra argument. Only the first entry's
                // Current is taken from it, and only when dutPowProf is not null.
                m_ObjConfHelp.GetPDOFromVIF(ref dutPowProf ,false);
                
                if (dutPowProf != null)
                {
                    m_ObjConfHelp.Src_PDO[0].MaxCurrent = dutPowProf[0].Current;
                }


                fwMsgCfg5.TxTimer = 1500;
                m_ObjConfHelp.m_objPDCtrl.SetSourceCapabilities(m_ObjConfHelp.Src_PDO, 5, 0.100, 5, 2, 5, 3);//vsafe5v,vsafe5vmax,etc
                fwMsgCfg5.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                SeqSrcCap_Ini.msgList.Add(fwMsgCfg5);

                #endregion

                #region Tester_PS_RDY
                FwMsgCfg fwMsgCfg9 = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                // Switches the tester controller to SourceFunction3P0_Power_Data. The queue then
                // switches back to SourceFunction2P0_Power before the final single-PDO
                // Source_Capabilities.
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.SourceFunction3P0_Power_Data);
                fwMsgCfg9.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                SeqSrcCap_Ini.msgList.Add(fwMsgCfg9);
                #endregion


                #region SourceCap 5V and no other PDO exists
                FwMsgCfg fwMsgCfg6 = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.SourceFunction2P0_Power);
                fwMsgCfg6.TxTimer = 1000;
                fwMsgCfg6.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                SeqSrcCap_Ini.msgList.Add(fwMsgCfg6);

                FwMsgCfg fwMsgCfg7 = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);

                // Trims Src_PDO back to its Index-0 entry again before PDO 0's fields are reset
                // for the last Source_Capabilities.
                m_ObjConfHelp.Src_PDO.RemoveAll(X => X.Index > 0);


                m_ObjConfHelp.Src_PDO[0].supplyType = PowerSupplyType.FixedSupply;// if this value is 00b -> Fixed PDO
                m_ObjConfHelp.Src_PDO[0].DualRolePowerbitSet = true;
                m_ObjConfHelp.Src_PDO[0].USBSuspendedbitSet = false;
                m_ObjConfHelp.Src_PDO[0].USBCommCapbitCleared = false;
                m_ObjConfHelp.Src_PDO[0].dataRoleSwapbitCleared = true;
                m_ObjConfHelp.Src_PDO[0].PeakCurrent = 0;//  if this value is 0000b -> Peak current = Ioc
                m_ObjConfHelp.Src_PDO[0].Voltage = 5;
                // Unlike the earlier Source_Capabilities, this one sets Current to 0 on PDO 0
                // before encoding. Every other field is written with the same values as in the
                // previous block.
                m_ObjConfHelp.Src_PDO[0].Current = 0;
                m_ObjConfHelp.m_objPDCtrl.SetSourceCapabilities(m_ObjConfHelp.Src_PDO, 5, 0.100, 5, 2, 5, 3);//vsafe5v,vsafe5vmax,etc
                fwMsgCfg7.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                SeqSrcCap_Ini.msgList.Add(fwMsgCfg7);

                #endregion

                #region Tester_PS_RDY
                FwMsgCfg fwMsgCfg131 = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);
                m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.SourceFunction3P0_Power_Data);
                fwMsgCfg131.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                SeqSrcCap_Ini.msgList.Add(fwMsgCfg131);
                #endregion
                // Closing step. Its first two constructor flags are false, unlike every other
                // step, and its payload is an assertion marker rather than a PD message.
                FwMsgCfg fwMsgCfg41 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                fwMsgCfg41.TxTimer = 1000;

                // The marker is tied to SrcCap_Assertions.SRC_CAP with a second argument of 1. It
                // reaches the step through the same m_databuffer_PDC copy used for the PD
                // messages.
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp((byte)SrcCap_Assertions.SRC_CAP, 1);
                fwMsgCfg41.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                SeqSrcCap_Ini.msgList.Add(fwMsgCfg41);

                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;

                retVal = base.Configure();

                // MessageGroup_AfterPDC's message list is emptied once base.Configure has run.
                m_ObjConfHelp.MessageGroup_AfterPDC.msgList.Clear();
               
                // The method reports true once every step above has run without an exception; a
                // throw anywhere above leaves it false.
                retVal = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// In firmware-config mode the base configuration runs alone, and the method reports true
        /// whatever base.Configure returns. Otherwise the scripted message group is built and its
        /// outcome is returned.
        /// </summary>
        public override bool Configure()
        {
            bool retVal = false;
            try
            {
                if (IsFWImple == true)
                {
                    retVal = true;
                    base.Configure();
                }
                else
                {
                    retVal = ConstructAfterPDCMessageGroup();
                }
                
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Collects the CONTROL-category messages from TotalmsgList between the two indices, with
        /// both ends included. It passes them, together with the current iteration's AMS bounds, to
        /// PR_Swap_Validation. A true result comes only from PR_Swap_Validation, and it decides
        /// whether the caller reports the remaining subtests in detail.
        /// </summary>
        public bool PR_SwapCheckFwCfg(TestCaseHelper.PDTestResult objTstRslt
            , TestCaseHelper.PDTestResult subtest2
            , TestCaseHelper.PDTestResult subtest3
            , TestCaseHelper.PDTestResult subtest4
            , TestCaseHelper.PDTestResult subtest5
            , TestCaseHelper.PDTestResult subtest6
            , TestCaseHelper.PDTestResult subtest7
            , TestCaseHelper.PDTestResult subtest8
            , TestCaseHelper.PDTestResult subtest19, PD_Spec_Revision rev, int startIndexMsgList, int stopIndexMsgList, List<PDMessage> msgList)
        {
            bool retVal = false;
            try
            {
                List<PDMessage> totalMsgList = new List<PDMessage>();
                // Bounds are inclusive: start 10 and stop 14 read five messages, of which only the
                // CONTROL ones are kept. An index past the end of the list throws, and the method
                // then returns false.
                for (int j = startIndexMsgList; j <= stopIndexMsgList; j++)
                {
                    PDMessage msg = m_ObjPD2Helper.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[j];

                    if (msg.m_MsgCategory == MsgCatagory.CONTROL)
                    {
                        totalMsgList.Add(msg);
                    }
                }
                // The Wait counter starts at 0 here. PR_Swap_Validation increments its own copy on
                // each Wait and passes that copy on when it recurses.
                int waitRespCnt = 0;
                retVal = PR_Swap_Validation(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, objTstRslt,
                    subtest2, subtest3,
                    subtest4, subtest5, subtest6, subtest7, subtest8, subtest19, rev, startIndexMsgList, stopIndexMsgList, retVal, totalMsgList, waitRespCnt
                    , objCurrentIterationDetail.msgList);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Finds the PR_Swap AMS within the given AMS range and grades the UUT's reply held in
        /// element 1. Accept passes only for a non-hub UUT whose VIF accepts PR_Swap as source, and
        /// then triggers the PS_RDY and power checks. Reject or Not_Supported passes only when a
        /// reject is expected, and Wait recurses from the next AMS. The incoming retVal is returned
        /// unchanged unless the Accept branch or the recursion sets it.
        /// </summary>
        private bool PR_Swap_Validation(int iStAMS, int iSpAMS, TestCaseHelper.PDTestResult objTstRslt,
                    TestCaseHelper.PDTestResult subtest2, TestCaseHelper.PDTestResult subtest3,
                    TestCaseHelper.PDTestResult subtest4, TestCaseHelper.PDTestResult subtest5, TestCaseHelper.PDTestResult subtest6,
                    TestCaseHelper.PDTestResult subtest7, TestCaseHelper.PDTestResult subtest8,
                    TestCaseHelper.PDTestResult subtest19, PD_Spec_Revision rev, int startIndexMsgList, int stopIndexMsgList, bool retVal, List<PDMessage> currentMsgList,int waitRespCnt,List<SelvaDex.PDMessage> msgList)
        {
            try
            {

                List<AtomicMessageSequence> lstAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                GetDesiredAMS_Param ppsCheckAMS_Param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.PR_SWAP
                   , SOP_TYPE.SOP, false, false, false);
                // A null result means no PR_Swap AMS was found in the range; the final else branch
                // reports that as a tester-side Warning.
                AtomicMessageSequence seqPRSwap = m_ObjPD2Helper.GetDesiredAMS(ppsCheckAMS_Param);
                if (seqPRSwap != null)
                {
                    // For an incomplete AMS, ValidatePRSwap_TesterInit grades subtest 1 from the
                    // control message list instead of the AMS elements, and subtests 2 to 8 are
                    // failed outright.
                    if (seqPRSwap.AMSCompletionStatus == AMSStatus.InComplete)
                    {
                        ValidatePRSwap_TesterInit(currentMsgList, objTstRslt
                            , ControllerConfigEnum.SinkFunction2P0_Power, startIndexMsgList, stopIndexMsgList, rev);
                        subtest2.UpdateTestResult(TestResult.Failed);
                        subtest3.UpdateTestResult(TestResult.Failed);
                        subtest4.UpdateTestResult(TestResult.Failed);
                        subtest5.UpdateTestResult(TestResult.Failed);
                        subtest6.UpdateTestResult(TestResult.Failed);
                        subtest7.UpdateTestResult(TestResult.Failed);
                        subtest8.UpdateTestResult(TestResult.Failed);

                    }
                    else
                    {
                        // Element 1 holds the UUT's reply to the PR_Swap. Its ObtainedPDMsgIndex
                        // is looked up in the total message list, and a null result means no reply
                        // was captured.
                        int iMsgInd = seqPRSwap.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        PDMessage objRetMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iMsgInd);
                        if (objRetMsg != null)
                        {
                            // Read once and reused by both the Accept and the Reject branches. It
                            // is a nullable Status, so a null VIF entry counts as neither YES nor
                            // NO.
                            Status? acceptsPRSwapAsSrc = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.e_Src_Accpt_PR_Swap);
                            if (objRetMsg.msgType == MsgType.ACCEPT)
                            {
                                // Accept passes only for a non-hub UUT whose VIF says YES. retVal
                                // becomes true only on this path, which is what lets the caller
                                // report subtests 2 to 8 in detail.
                                if (ModuleHelper.DUTType != USBPDDeviceType.Hub && acceptsPRSwapAsSrc == Status.YES)
                                {
                                    objTstRslt.UpdateTestResult(TestResult.Passed);
                                    retVal = true;

                                    Validate_PR_Swap_PS_rdy(subtest2, subtest3, subtest4, seqPRSwap,
                                        subtest5, subtest6, subtest7, subtest8, subtest19, msgList);
                                }
                                else
                                {
                                    // An unexpected Accept fails subtest 1 and hands that Failed
                                    // result, together with subtests 2 to 8, to
                                    // updatePDTestResult_usingParams.
                                    objTstRslt.UpdateTestResult(TestResult.Failed);
                                    m_ObjPD2Helper.updatePDTestResult_usingParams(objTstRslt.TestResult, subtest2, subtest3, subtest4, subtest5, subtest6, subtest7, subtest8);
                                }
                                objTstRslt.UpdateTestDesc(string.Format("{0} UUT sent Accept for PR_Swap message.", ModuleHelper.DUTType.DeclaredName()));
                            }
                            else if (objRetMsg.msgType == MsgType.REJECT || objRetMsg.msgType == MsgType.NOT_SUPPORTED)
                            {
                                bool isRejectExpected;
                                // A hub is always expected to refuse; any other UUT is expected to
                                // refuse only when its VIF field is NO. A null VIF value therefore
                                // counts as a reject not being expected.
                                if (ModuleHelper.DUTType != USBPDDeviceType.Hub)
                                {
                                    isRejectExpected = acceptsPRSwapAsSrc == Status.NO;
                                }
                                else
                                {
                                    isRejectExpected = true;
                                }

                                if (isRejectExpected)
                                {
                                    // When a reject is expected, Reject always passes, while
                                    // Not_Supported passes only under PD3. For example,
                                    // Not_Supported with rev PD2 fails even though a reject is
                                    // expected.
                                    if (objRetMsg.msgType == MsgType.REJECT)
                                    {
                                        objTstRslt.UpdateTestResult(TestResult.Passed);
                                    }
                                    else
                                    {
                                        if (rev == PD_Spec_Revision.PD3)
                                        {
                                            objTstRslt.UpdateTestResult(TestResult.Passed);
                                        }
                                        else
                                        {
                                            objTstRslt.UpdateTestResult(TestResult.Failed);
                                        }
                                    }
                                    objTstRslt.UpdateTestDesc(string.Format("{0} UUT sent {1} for PR_Swap message at packet index {2}", ModuleHelper.DUTType.DeclaredName(), objRetMsg.msgType.DeclaredName(), objRetMsg.ActualGlobalIndex));
                                }
                                else
                                {
                                    objTstRslt.UpdateTestResult(TestResult.Failed);
                                    objTstRslt.UpdateTestDesc(string.Format("{0} UUT sent {1} for PR_Swap message. VIF field for Accepts_PR_Swap_As_Src is set to {2}", ModuleHelper.DUTType.DeclaredName(), objRetMsg.msgType.DeclaredName(), acceptsPRSwapAsSrc?.DeclaredName()));
                                }
                            }
                            else if (objRetMsg.msgType == MsgType.WAIT)
                            {
                                // waitRespCnt is a value parameter, so each recursion level sees
                                // one more Wait than its caller. The eleventh consecutive Wait
                                // (count 11) fails subtest 1 instead of recursing.
                                waitRespCnt++;

                                objTstRslt.UpdateTestDesc(string.Format("{0} respond Wait to PR_Swap message at the protocol index {1}", OriginType.DUT.DeclaredName(), objRetMsg.ActualGlobalIndex));
                                if (waitRespCnt > 10)
                                {
                                    objTstRslt.UpdateTestResult(TestResult.Failed);
                                }
                                else
                                {
                                    objTstRslt.UpdateTestResult(TestResult.Passed);
                                    // The recursion restarts the AMS search just after this AMS,
                                    // so the next PR_Swap attempt is graded in the same way.
                                    // Subtest 1 is first marked Passed here and may be overwritten
                                    // by the deeper call.
                                    retVal = PR_Swap_Validation(seqPRSwap.AmsIndex + 1, iSpAMS, objTstRslt,
                                    subtest2, subtest3,
                                    subtest4, subtest5, subtest6, subtest7, subtest8, subtest19, rev, startIndexMsgList, stopIndexMsgList, retVal,
                                    currentMsgList, waitRespCnt, msgList);
                                }
                            }
                            else
                            {
                                // Any reply other than Accept, Reject, Not_Supported or Wait fails
                                // subtest 1.
                                objTstRslt.UpdateTestResult(TestResult.Failed);
                                objTstRslt.UpdateTestDesc(string.Format("{0} responded with the {1} at the protocol index {2} for the Tester initiated {3}"
                                , OriginType.DUT.DeclaredName(), objRetMsg.msgType.DeclaredName(), objRetMsg.ActualGlobalIndex, MsgType.PR_Swap.DeclaredName()));
                            }
                        }
                        else
                        {
                            // No reply at element 1 is reported as the UUT ignoring the PR_Swap,
                            // and subtest 1 fails.
                            objTstRslt.UpdateTestDesc(string.Format("{0} ignored the Tester initiated PR_Swap", OriginType.DUT.DeclaredName()));
                            objTstRslt.UpdateTestResult(TestResult.Failed);
                        }
                    }
                }
                else
                {
                    // Without a PR_Swap AMS the tester side is reported, so subtest 1 is only a
                    // Warning. Subtests 2 to 8 still fail, because nothing after the swap can be
                    // checked.
                    objTstRslt.UpdateTestResult(TestResult.Warning);
                    objTstRslt.UpdateTestDesc(string.Format("{0} did not initiating {1} AMS.", OriginType.TESTER.DeclaredName(), AMSName.PR_SWAP.DeclaredName()));
                    subtest2.UpdateTestResult(TestResult.Failed);
                    subtest3.UpdateTestResult(TestResult.Failed);
                    subtest4.UpdateTestResult(TestResult.Failed);
                    subtest5.UpdateTestResult(TestResult.Failed);
                    subtest6.UpdateTestResult(TestResult.Failed);
                    subtest7.UpdateTestResult(TestResult.Failed);
                    subtest8.UpdateTestResult(TestResult.Failed);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }



        /// <summary>
        /// Grades the rest of a completed PR_Swap AMS, element by element. Element 2 must be the
        /// UUT's PS_RDY (VBUS level and timing, subtests 2 and 3), and element 3 the tester's
        /// PS_RDY (subtest 4, plus the UUT current in subtest 19). Elements 4 to 6 must be the
        /// tester's Source_Capabilities, the UUT's Request and the tester's Accept, after which
        /// Voltage_Current_Power_Check runs. Each stage is entered only if the element list is long
        /// enough and its index is positive. At the first gap the current subtest is marked and the
        /// later ones are failed through the helper.
        /// </summary>
        private void Validate_PR_Swap_PS_rdy(TestCaseHelper.PDTestResult subtest2
            , TestCaseHelper.PDTestResult subtest3, TestCaseHelper.PDTestResult subtest4,
            NorveVo.AMS_validation.AtomicMessageSequence seqPRSwap, TestCaseHelper.PDTestResult subtest5,
            TestCaseHelper.PDTestResult subtest6, TestCaseHelper.PDTestResult subtest7, TestCaseHelper.PDTestResult subtest8
            , TestCaseHelper.PDTestResult subtest19, List<SelvaDex.PDMessage> msgList)
        {
            try
            {
                // GoodCRCInd of element 1 is the tester's GoodCRC to the UUT's Accept. Its stop
                // time is the starting point for the PS_RDY timing below, and a null result is
                // reported as a tester Warning.
                int iGcrcInd = seqPRSwap.ExpAMS.AmsElement[1].GoodCRCInd;
                SelvaDex.PDMessage objRespmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iGcrcInd);
                if (objRespmsg != null)
                {
                    if (seqPRSwap.ExpAMS.AmsElement.Count > 2)
                    {
                        int iMsgInd = seqPRSwap.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                        // An index of 0 is treated as not obtained, the same as a negative index.
                        if (iMsgInd > 0)
                        {
                            SelvaDex.PDMessage objRetMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iMsgInd);
                            // The PS_RDY must come from the UUT; a tester PS_RDY, or a message of
                            // another type, at this element fails subtest 2.
                            if (objRetMsg != null && objRetMsg.IsTesterMsg == false && objRetMsg.msgType == MsgType.PS_RDY)
                            {
                                // VBUS is sampled at the instant the UUT's PS_RDY starts and must
                                // be at or below vSafe0V_Max. With the 0.8 V named in the
                                // description, 0.35 V passes and 1.2 V fails.
                                double volatgeAtInterval = FWAppObj.FWHost.RTDataManager.GetValueAtTime(VBUS_CHANNEL, objRetMsg.dStartTime);
                                if (volatgeAtInterval > PDSpecLimits.vSafe0V_Max)
                                {
                                    subtest2.UpdateTestDesc("UUT respond PS_RDY message to PR_SWap,but VBUS voltage not within vSafe0V(0V - 0.8V)." + "The present voltage is " + volatgeAtInterval.ToString("#0.####") + "V", -1, false);
                                    subtest2.UpdateTestResult(TestResult.Failed);
                                }
                                else
                                {
                                    subtest2.UpdateTestDesc("UUT respond PS_RDY message to PR_SWap after VBUS voltage to vSafe0V(0V - 0.8V)." + "The present voltage is " + volatgeAtInterval.ToString("#0.####") + "V", -1, false);
                                    subtest2.UpdateTestResult(TestResult.Passed);
                                }

                                double dTesterGRCStopTime = objRespmsg.dStopTime;
                                double dStartTime = objRetMsg.dStartTime;
                                // The interval runs from the tester GoodCRC's stop to the UUT
                                // PS_RDY's start and must be under 0.685 s, the 35 ms plus 650 ms
                                // named in the description. For example, 1.200 s to 1.850 s gives
                                // 0.650 s and passes, while 1.200 s to 1.900 s gives 0.700 s and
                                // fails.
                                double interval = dStartTime - dTesterGRCStopTime;
                                double maxIntervalLimit = 0.685;
                                if (interval < maxIntervalLimit)
                                {
                                    subtest3.UpdateTestDesc("UUT sent PS_RDY within tSrcTransition_Max(35ms) + tSrcSwapStdby_Max(650ms) time."
                               + "The time interval is " + interval.ToString("#0.####") + "s, "
                                       + "start time " + dTesterGRCStopTime.ToString("#0.####") + "s, " + "stop time " + dStartTime.ToString("#0.####") + "s", -1, false);
                                    subtest3.UpdateTestResult(TestResult.Passed);
                                }
                                else
                                {
                                    subtest3.UpdateTestDesc("UUT sent PS_RDY not within tSrcTransition_Max(35ms) + tSrcSwapStdby_Max(650ms) time."
                              + "The time interval is " + interval.ToString("#0.####") + "s, "
                                      + "start time " + dTesterGRCStopTime.ToString("#0.####") + "s, " + "stop time " + dStartTime.ToString("#0.####") + "s", -1, false);
                                    subtest3.UpdateTestResult(TestResult.Failed);
                                }

                                // Element 3 must be a PS_RDY from the tester. Subtest 4 is set
                                // Passed at this stage and again at each later stage; only a stage
                                // that fails overwrites it.
                                if (seqPRSwap.ExpAMS.AmsElement.Count > 3)
                                {
                                    int iIndex = seqPRSwap.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;
                                    if (iIndex > 0)
                                    {
                                        PDMessage objpdmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iIndex);
                                        if (objpdmsg != null && objpdmsg.IsTesterMsg == true && objpdmsg.msgType == MsgType.PS_RDY)
                                        {
                                            subtest4.UpdateTestResult(TestResult.Passed);
                                            // GoodCRCInd of element 3 is the UUT's GoodCRC to the
                                            // tester's PS_RDY. IBUS is averaged over 15 ms
                                            // starting from that GoodCRC's stop time.
                                            iGcrcInd = seqPRSwap.ExpAMS.AmsElement[3].GoodCRCInd;
                                            PDMessage GCmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iGcrcInd);

                                            if (GCmsg != null)
                                            {
                                                double current = FWAppObj.FWHost.RTDataManager.GetAverageValue(IBUS_CHANNEL, GCmsg.dStopTime, 15 / 1000.0);
                                                double absCurrent = Math.Abs(current);
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Print, string.Format("PS.SRC.3 UUT GoodCRC(psrdy Respond) message stop time:{0},Current:{1}", GCmsg.dStopTime, current));

                                                // Current is compared as a magnitude, so flow in
                                                // either direction above 0.5 A fails subtest 19. For
                                                // example, an average of -0.62 A fails and 0.31 A
                                                // passes.
                                                if (absCurrent > 0.5)
                                                {
                                                    subtest19.UpdateTestResult(TestResult.Failed);
                                                    subtest19.UpdateTestDesc(string.Format("{0} is drawing current more than iSnkStdby max {1} A", OriginType.DUT.DeclaredName(), 0.5));

                                                }
                                                else
                                                {
                                                    subtest19.UpdateTestResult(TestResult.Passed);
                                                }
                                            }
                                            else
                                            {
                                                subtest19.UpdateTestDesc(string.Format("{0} failed to send GoodCRC to {1} message", OriginType.DUT.DeclaredName(), MsgType.PS_RDY.DeclaredName()));
                                                subtest19.UpdateTestResult(TestResult.Failed);
                                            }

                                            // Elements 4 to 6 must be a tester
                                            // Source_Capabilities, a UUT Request and a tester
                                            // Accept, in that order. Each check is nested inside
                                            // the previous one, so the first mismatch decides
                                            // which subtest reports it.
                                            if (seqPRSwap.ExpAMS.AmsElement.Count > 4)
                                            {
                                                int iMsInd = seqPRSwap.ExpAMS.AmsElement[4].ObtainedPDMsgIndex;
                                                if (iMsInd > 0)
                                                {
                                                    PDMessage testerSrcCap = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iMsInd);
                                                    if (testerSrcCap != null && testerSrcCap.msgType == MsgType.SOURCE_CAP && testerSrcCap.IsTesterMsg == true)
                                                    {
                                                        subtest4.UpdateTestResult(TestResult.Passed);
                                                        if (seqPRSwap.ExpAMS.AmsElement.Count > 5)
                                                        {
                                                            int iMsgInd1 = seqPRSwap.ExpAMS.AmsElement[5].ObtainedPDMsgIndex;
                                                            if (iMsgInd1 > 0)
                                                            {
                                                                PDMessage uutRequest = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iMsgInd1);
                                                                if (uutRequest != null && uutRequest.msgType == MsgType.REQUEST && uutRequest.IsTesterMsg == false)
                                                                {
                                                                    subtest4.UpdateTestResult(TestResult.Passed);

                                                                    if (seqPRSwap.ExpAMS.AmsElement.Count > 6)
                                                                    {
                                                                        int iIndex2 = seqPRSwap.ExpAMS.AmsElement[6].ObtainedPDMsgIndex;
                                                                        if (iIndex2 > 0)
                                                                        {
                                                                            PDMessage testerAccept = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iIndex2);
                                                                            if (testerAccept != null && testerAccept.msgType == MsgType.ACCEPT && testerAccept.IsTesterMsg == true)
                                                                            {
                                                                                // Element 7, the tester's PS_RDY after the new
                                                                                // contract, is optional; with seven or fewer
                                                                                // elements -1 is used. Whatever
                                                                                // GetMessageFromTotallist returns for that index is
                                                                                // passed on to the subtest 8 check.
                                                                                int iIndex3 = seqPRSwap.ExpAMS.AmsElement.Count > 7 ? seqPRSwap.ExpAMS.AmsElement[7].ObtainedPDMsgIndex : -1;


                                                                                PDMessage atesterPS_RdyMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iIndex3);
                                                                                Voltage_Current_Power_Check(subtest5, subtest6, subtest7,
                                                                                            subtest8, atesterPS_RdyMsg, testerSrcCap, uutRequest, testerAccept, msgList);
                                                                            }
                                                                            else
                                                                            {
                                                                                // No tester Accept at element 6 is a tester-side
                                                                                // Warning on subtest 5, and subtests 6 to 8 are
                                                                                // handed to the helper as Failed.
                                                                                subtest5.UpdateTestResult(TestResult.Warning);
                                                                                subtest5.UpdateTestDesc(string.Format("{0} failed to initiate the {1} message at protocol index{2}", OriginType.TESTER.DeclaredName(), MsgType.ACCEPT.DeclaredName(), uutRequest.ActualGlobalIndex));
                                                                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, subtest6, subtest7, subtest8);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            subtest5.UpdateTestResult(TestResult.Warning);
                                                                            subtest5.UpdateTestDesc(string.Format("{0} failed to initiate the {1} message at protocol index{2}", OriginType.TESTER.DeclaredName(), MsgType.ACCEPT.DeclaredName(), uutRequest.ActualGlobalIndex));
                                                                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, subtest6, subtest7, subtest8);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        subtest5.UpdateTestResult(TestResult.Failed);
                                                                        subtest5.UpdateTestDesc(string.Format("{0} failed to send the Accept message, Check the PR_Swap AMS", OriginType.TESTER.DeclaredName()));
                                                                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, subtest6, subtest7, subtest8);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // A UUT that does not answer the tester's
                                                                    // Source_Capabilities with a Request fails subtest
                                                                    // 4, and subtests 5 to 8 are handed to the helper as
                                                                    // Failed.
                                                                    subtest4.UpdateTestResult(TestResult.Failed);
                                                                    subtest4.UpdateTestDesc(string.Format("{0} failed to initiated the {1} message at protocol index #{2}", OriginType.DUT.DeclaredName(), MsgType.REQUEST.DeclaredName(), testerSrcCap.ActualGlobalIndex));
                                                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, subtest5, subtest6, subtest7, subtest8);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                subtest4.UpdateTestResult(TestResult.Failed);
                                                                subtest4.UpdateTestDesc(string.Format("{0} failed to initiated the {1} message at protocol index #{2}", OriginType.DUT.DeclaredName(), MsgType.REQUEST.DeclaredName(), testerSrcCap.ActualGlobalIndex));
                                                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, subtest5, subtest6, subtest7, subtest8);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            subtest4.UpdateTestResult(TestResult.Failed);
                                                            subtest4.UpdateTestDesc(string.Format("{0} ignored the Request message, Check the PR_Swap AMS", OriginType.DUT.DeclaredName()));
                                                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, subtest5, subtest6, subtest7, subtest8);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // If element 4 is not a tester Source_Capabilities,
                                                        // subtest 4 gets a tester-side Warning and subtests
                                                        // 5 to 8 are failed, since no contract could follow.
                                                        subtest4.UpdateTestResult(TestResult.Warning);
                                                        subtest4.UpdateTestDesc(string.Format("{0} didn't initiated the {1} message at AMS index #{2}"
                                                       , OriginType.TESTER.DeclaredName(), MsgType.SOURCE_CAP.DeclaredName(), seqPRSwap.AmsIndex));
                                                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, subtest5, subtest6, subtest7, subtest8);
                                                    }
                                                }
                                                else
                                                {
                                                    subtest4.UpdateTestResult(TestResult.Warning);
                                                    subtest4.UpdateTestDesc(string.Format("{0} didn't initiated the {1} message at AMS index #{2}"
                                                   , OriginType.TESTER.DeclaredName(), MsgType.SOURCE_CAP.DeclaredName(), seqPRSwap.AmsIndex));
                                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, subtest5, subtest6, subtest7, subtest8);
                                                }
                                            }
                                            else
                                            {
                                                subtest4.UpdateTestResult(TestResult.Warning);
                                                subtest4.UpdateTestDesc(string.Format("{0} failed to send the SourceCap message, Check the PR_Swap AMS",
                                                 OriginType.TESTER.DeclaredName()));
                                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, subtest5, subtest6, subtest7, subtest8);
                                            }
                                        }
                                        else
                                        {
                                            // Without the tester PS_RDY at element 3, subtest 4 is
                                            // set to Warning. It is then also handed to the helper
                                            // with Failed, together with subtests 5 to 8.
                                            subtest4.UpdateTestResult(TestResult.Warning);
                                            subtest4.UpdateTestDesc(string.Format("{0} not initiated the {1} message found at AMS index #{2}",
                                             OriginType.TESTER.DeclaredName(), MsgType.PS_RDY.DeclaredName(), seqPRSwap.AmsIndex));
                                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, subtest4, subtest5, subtest6, subtest7, subtest8);
                                        }
                                    }
                                    else
                                    {

                                        subtest4.UpdateTestResult(TestResult.Warning);
                                        subtest4.UpdateTestDesc(string.Format("{0} not initiated the {1} message found at AMS index #{2}",
                                         OriginType.TESTER.DeclaredName(), MsgType.PS_RDY.DeclaredName(), seqPRSwap.AmsIndex));
                                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, subtest4, subtest5, subtest6, subtest7, subtest8);
                                    }
                                }
                                else
                                {
                                    subtest4.UpdateTestResult(TestResult.Warning);
                                    subtest4.UpdateTestDesc(string.Format("{0} failed to send the PS_Rdy message, Check the PR_Swap AMS", OriginType.TESTER.DeclaredName()));
                                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, subtest4, subtest5, subtest6, subtest7, subtest8);
                                }
                            }
                            else
                            {
                                // A message at element 2 that is not a PS_RDY, or that comes from
                                // the tester, fails subtest 2 and passes Failed on to subtests 3
                                // to 8.
                                subtest2.UpdateTestResult(TestResult.Failed);
                                subtest2.UpdateTestDesc(string.Format("{0} failed to initiate the {1} message at AMS index #{2}",
                             OriginType.DUT.DeclaredName(), MsgType.PS_RDY.DeclaredName(), seqPRSwap.AmsIndex));


                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, subtest3, subtest4, subtest5, subtest6, subtest7, subtest8);
                            }
                        }
                        else
                        {
                            subtest2.UpdateTestResult(TestResult.Failed);
                            subtest2.UpdateTestDesc(string.Format("{0} failed to initiate the {1} message at AMS index #{2}",
                                             OriginType.DUT.DeclaredName(), MsgType.PS_RDY.DeclaredName(), seqPRSwap.AmsIndex));
                            m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, subtest3, subtest4, subtest5, subtest6, subtest7, subtest8);
                        }
                    }
                    else
                    {
                        subtest2.UpdateTestResult(TestResult.Failed);
                        subtest2.UpdateTestDesc(string.Format("{0} ignored the PS_Rdy message, Check the PR_Swap AMS",
                                 OriginType.DUT.DeclaredName()));
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, subtest3, subtest4, subtest5, subtest6, subtest7, subtest8);
                    }
                }
                else
                {
                    // When the tester's GoodCRC to the Accept is absent from the capture, subtest
                    // 2 is only a Warning and subtests 3 to 8 are failed.
                    subtest2.UpdateTestDesc(string.Format("Tester packet is missing"), -1, false);
                    subtest2.UpdateTestResult(TestResult.Warning);
                    m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, subtest3, subtest4, subtest5, subtest6, subtest7, subtest8);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        
        /// <summary>
        /// Checks the UUT's current once the tester has accepted its Request, starting from a UUT
        /// GoodCRC after the tester's Accept; without one, only subtest 5 fails. When
        /// CheckIsNewPDORequested reports a new PDO and sizeInc stays true, two short IBUS windows
        /// after that GoodCRC grade subtests 5 and 6 against 0.5 A. Otherwise subtests 5 and 6
        /// pass, and subtest 7 compares a later 0.2 s window with a 0.1 A-plus-limit threshold.
        /// Subtest 8 then follows through Src_Assertion_8.
        /// </summary>
        private void Voltage_Current_Power_Check(TestCaseHelper.PDTestResult subtest5, TestCaseHelper.PDTestResult subtest6
            , TestCaseHelper.PDTestResult subtest7, TestCaseHelper.PDTestResult subtest8, SelvaDex.PDMessage testerPS_RdyMsg
            , PDMessage srcCapmsg, PDMessage reqmsg, PDMessage acceptMsg, List<PDMessage> totalMsgList)
        {

            // VerifyGoodCRCresponse searches totalMsgList after the Accept, starting at the
            // Accept's global index. The returned message must be a GoodCRC from the UUT, and its
            // stop time anchors the windows below.
            PDMessage psRdyPdMsg = PDStateMachine.VerifyGoodCRCresponse(totalMsgList, MsgType.ACCEPT,
                acceptMsg.ActualGlobalIndex, true, out int outIndex, out bool resetSM);

            if (psRdyPdMsg != null && psRdyPdMsg.msgType == MsgType.GOODCRC && psRdyPdMsg.IsTesterMsg == false)
            {
                UsbPDHelper.TryGetPayloadMsgElement(reqmsg.PdoList, PDOEnum.OpCurrent, out PDOElement pdoOpCurrent);
                UsbPDHelper.TryGetPayloadMsgElement(srcCapmsg.PdoList, PDOEnum.MaxCurrent, out PDOElement pdoBatMaxVlotage);

                PDMessage pdmsg = null;
                double rdo_voltage = -1;
                double rdo_current = -1;
                // CheckIsNewPDORequested returns p1test and fills pdmsg and the requested voltage
                // and current by reference; the value -1 marks each of those as not yet found.
                bool p1test = m_ObjPD2Helper.CheckIsNewPDORequested(reqmsg, totalMsgList
                    , ref pdmsg, ref rdo_current, ref rdo_voltage);
                // sizeInc decides between the two branches below. It becomes true whenever the
                // new-PDO condition above fails, so only CheckChangesInVoltage can turn it false.
                bool sizeInc = false;
                if (p1test == true && pdmsg != null)
                {
                    double tempMaxVoltage = 0;
                    sizeInc = m_ObjPD2Helper.CheckChangesInVoltage(srcCapmsg, objCurrentIterationDetail, pdmsg, rdo_voltage, rdo_current, ref tempMaxVoltage);
                }
                else
                {
                    sizeInc = true;
                }


                if (p1test == true && sizeInc == true)
                {
                    // Each average is called with a time and a length. The VBUS average taken at
                    // the Accept's stop is only logged, while subtest 5 averages IBUS over 25 ms
                    // starting 25 ms after the GoodCRC stop; a GoodCRC ending at 2.000 s gives a
                    // window from 2.025 s to 2.050 s.
                    double UUT_PsRDY_interval_Volt = FWAppObj.FWHost.RTDataManager.GetAverageValue(VBUS_CHANNEL, acceptMsg.dStopTime, 0.025);

                    double UUT_PsRDY_interval = FWAppObj.FWHost.RTDataManager.GetAverageValue(IBUS_CHANNEL, psRdyPdMsg.dStopTime + 0.025, 0.025);


                    if (Math.Abs(UUT_PsRDY_interval) > 0.5)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Print, string.Format("PS.SRC.3 Accept message stop time:{0},voltage:{1},Current:{2}", psRdyPdMsg.dStopTime, UUT_PsRDY_interval_Volt, UUT_PsRDY_interval));
                        subtest5.UpdateTestResult(TestResult.Failed);
                        subtest5.UpdateTestDesc(string.Format("{0} is drawing current more than {1} A",
                     OriginType.DUT.DeclaredName(), 0.5));
                    }
                    else subtest5.UpdateTestResult(TestResult.Passed);

                    // The second window, used for subtest 6, averages IBUS over 25 ms starting 285
                    // ms after the GoodCRC stop. It again fails above 0.5 A in magnitude.
                    double UUT_GoodCRC_interval_Volt = FWAppObj.FWHost.RTDataManager.GetAverageValue(VBUS_CHANNEL, psRdyPdMsg.dStopTime + 0.285, 0.025);

                    double UUT_GoodCRC_interval = FWAppObj.FWHost.RTDataManager.GetAverageValue(IBUS_CHANNEL, psRdyPdMsg.dStopTime + 0.285, 0.025);

                    if (Math.Abs(UUT_GoodCRC_interval) > 0.5)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Print, string.Format("PS.SRC.3 UUT GoodCRC(Accept Respond) message stop time:{0},voltage:{1},Current:{2}", acceptMsg.dStopTime, UUT_GoodCRC_interval_Volt, UUT_GoodCRC_interval));
                        subtest6.UpdateTestResult(TestResult.Failed);
                        subtest6.UpdateTestDesc(string.Format("{0} is drawing current more than {1}A",
                     OriginType.DUT.DeclaredName(), 0.5));
                    }
                    else subtest6.UpdateTestResult(TestResult.Passed);



                    // On this branch subtest 7 is passed without a measurement.
                    subtest7.UpdateTestResult(TestResult.Passed);
                }
                else
                {
                    subtest5.UpdateTestResult(TestResult.Passed);
                    subtest6.UpdateTestResult(TestResult.Passed);

                    // The limit is 0.1 A plus the hardware measurement limit; the EPR limit is
                    // used when the application type is C2EPR.
                    double tempMaxCurrent1 = 0.1 + objPowerHelper.c2PowerMeasurement_HWLimit_A;
                    if (FWAppObj.FWHost.ApplicationType == AppType.C2EPR)
                    {
                        tempMaxCurrent1 = 0.1 + objPowerHelper.c2EprPowerMeasurement_HWLimit_A;
                    }
                    double interval = acceptMsg.dStartTime;
                    double intervalTimeAfterAccept = 0.31999999999999995;
                    // IBUS is averaged over 0.2 s starting about 0.32 s after the Accept starts.
                    // An Accept starting at 3.000 s is therefore measured from 3.320 s to 3.520 s,
                    // the same range written into the description.
                    double UUT_GoodCRC_interval2 = FWAppObj.FWHost.RTDataManager.GetAverageValue(IBUS_CHANNEL, interval + intervalTimeAfterAccept, 0.2);
                    if (Math.Abs(UUT_GoodCRC_interval2) > tempMaxCurrent1)
                    {
                        subtest7.UpdateTestResult(TestResult.Failed);
                        subtest7.UpdateTestDesc(string.Format("{0} is drawing current more than previously contracted current ({1}A)" +
                            "  measured from time {2}s to {3}s", OriginType.DUT.DeclaredName(), tempMaxCurrent1,
                                  interval + intervalTimeAfterAccept, interval + intervalTimeAfterAccept + 0.2));
                    }
                    else
                    {
                        subtest7.UpdateTestResult(TestResult.Passed);
                        subtest7.UpdateTestDesc(string.Format("Current drawn by UUT did not exceed previously contracted current ({0}mA)" +
                            "  measured from time {1}s to {2}s", tempMaxCurrent1,
                                   interval + intervalTimeAfterAccept, interval + intervalTimeAfterAccept + 0.2));
                    }

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Print, string.Format("PS.SRC.3 UUT Accept message start time:{0}s, Interval:{1}s, Current:{2}"
                        , interval + intervalTimeAfterAccept, 0.2, UUT_GoodCRC_interval2));
                }

                Src_Assertion_8(subtest8, reqmsg, srcCapmsg, testerPS_RdyMsg);
            }
            else
            {
                subtest5.UpdateTestDesc(string.Format("{0} failed to send GoodCRC to Accept message",
                     OriginType.DUT.DeclaredName()));
                subtest5.UpdateTestResult(TestResult.Failed);
            }
        }

        /// <summary>
        /// Grades subtest 8 by the supply type of the PDO that the Request selected. ObjectPosition
        /// is 1-based, so position 2 reads srcCapMsg.PdoList[1]. Fixed, variable and battery
        /// supplies are checked against a threshold from UpdateCurrent. A zero position, a position
        /// beyond the list, or any other type leaves supplyType Reserved or unmatched, and subtest
        /// 8 is marked NotExecuted.
        /// </summary>
        private static void Src_Assertion_8(TestCaseHelper.PDTestResult subtest8, PDMessage reqmsg, PDMessage srcCapMsg, PDMessage psRdyPdMsg)
        {
            try
            {
                PDOElement objVoltageIndex = null;
                PowerSupplyType supplyType = PowerSupplyType.Reserved;
                PDOElement pdoBatMaxVlotage = null;

                UsbPDHelper.TryGetPayloadMsgElement(reqmsg.PdoList, PDOEnum.ObjectPosition, out objVoltageIndex);

                if (objVoltageIndex.ParamValue != 0)
                {
                    var offset = objVoltageIndex.ParamValue - 1;
                    // Bounds check on the offset: with three PDOs, positions 1 to 3 give offsets 0
                    // to 2 and are read, while position 4 gives offset 3 and is skipped.
                    if (srcCapMsg.PdoList.Count > offset)
                    {
                        PDOElement objsupplyType = srcCapMsg.PdoList[(int)offset].GetPDOElement(PDOEnum.SupplyType);
                        supplyType = UsbPDHelper.GetSupplyType(objsupplyType.ParamValue);
                        if (supplyType == PowerSupplyType.Battery)
                        {
                            // Only a battery PDO supplies MaxVoltage, which UpdateCurrent divides
                            // into the requested operating power.
                            pdoBatMaxVlotage = srcCapMsg.PdoList[(int)offset].GetPDOElement(PDOEnum.MaxVoltage);
                        }
                    }
                }

                // Subtest 8 is first set Passed here; the current check below may turn it Failed.
                if (supplyType == PowerSupplyType.FixedSupply || supplyType == PowerSupplyType.V_Variable_Supply || supplyType == PowerSupplyType.Battery)
                {
                    subtest8.UpdateTestDesc(string.Format("Supply Type is {0}", supplyType.DeclaredName()), -1, false);
                    subtest8.UpdateTestResult(TestResult.Passed);
                    double thresoldCurrent = 0;
                    double maxCurrent = 0;
                    UpdateCurrent(reqmsg, supplyType, pdoBatMaxVlotage, out thresoldCurrent, out maxCurrent);

                    // A zero threshold, for example from a Request with no current element, falls
                    // back to 0.1 A for C2EPR and 0.2 A otherwise.
                    if (thresoldCurrent == 0)
                    {
                        if (FWAppObj.FWHost.ApplicationType == AppType.C2EPR)
                        {
                            thresoldCurrent = 0.1;
                        }
                        else
                        {
                            thresoldCurrent = 0.2;
                        }
                    }



                    // GetClockTickForValue searches IBUS from the given PS_RDY's stop time using
                    // the negated threshold, and the tick is converted to a time; IBUS is then
                    // read at that time. The check fails only when a positive time is found and
                    // the value there is above the threshold.
                    var intervalTSpr = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(FWAppObj.FWHost.RTDataManager.GetClockTickForValue(IBUS_CHANNEL, psRdyPdMsg.dStopTime, 5, -thresoldCurrent));
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, string.Format("timing {0} maxCurrent {1} thresholdCurrent {2}, psRdyPdMsg.dStopTime {3}", intervalTSpr, maxCurrent, thresoldCurrent, psRdyPdMsg.dStopTime));
                    var tSPR = FWAppObj.FWHost.RTDataManager.GetValueAtTime(IBUS_CHANNEL, intervalTSpr);
                    if (intervalTSpr > 0 && tSPR > thresoldCurrent)
                    {
                        subtest8.UpdateTestResult(TestResult.Failed);
                        subtest8.UpdateTestDesc(string.Format("Current drawn by the {0} is more than current PDO at time {1}s ,Obt Current = {2} A."
                        , OriginType.DUT.DeclaredName(), intervalTSpr, Math.Abs(Extension.RoundOff3digits(tSPR))));
                    }
                    else
                    {
                        subtest8.UpdateTestResult(TestResult.Passed);

                    }
                }
                else
                {
                    // Any other supply type is reported as PPS, and the check is not executed.
                    subtest8.UpdateTestDesc(string.Format("Supply Type is PPS"), -1, false);
                    subtest8.UpdateTestResult(TestResult.NotExecuted);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// The threshold is the expected current plus 10 percent. For a battery it is the operating
        /// power divided by the battery PDO's MaxVoltage: 15 over 5 gives 3, so the threshold is
        /// 3.3. For other types it is the Request's MaxCurrent: 2.0 gives 2.2. An absent request
        /// element yields 0 for both outputs, which Src_Assertion_8 replaces with its fallback.
        /// </summary>
        private static void UpdateCurrent(PDMessage reqmsg, PowerSupplyType supplyType, PDOElement pdoBatMaxVlotage, out double thresoldCurrent, out double maxCurrent)
        {
            thresoldCurrent = 0;
            maxCurrent = 0;
            if (supplyType == PowerSupplyType.Battery)
            {
                PDOElement pdoCurrent = null;
                UsbPDHelper.TryGetPayloadMsgElement(reqmsg.PdoList, PDOEnum.OpPower, out pdoCurrent);
                maxCurrent = (pdoCurrent != null) ? pdoCurrent.DecValue / pdoBatMaxVlotage.DecValue : 0;
                thresoldCurrent = maxCurrent + maxCurrent * 0.1;
            }
            else
            {
                PDOElement objAcceptCurrentNode;
                UsbPDHelper.TryGetPayloadMsgElement(reqmsg.PdoList, PDOEnum.MaxCurrent, out objAcceptCurrentNode);
                maxCurrent = (objAcceptCurrentNode != null) ? objAcceptCurrentNode.DecValue : 0;
                thresoldCurrent = maxCurrent + maxCurrent * 0.1;
            }
        }

        /// <summary>
        /// Grades a Source_Capabilities AMS for subtests 9, 12 and 13; element 0 must be a tester
        /// Source_Capabilities and element 1 a UUT Request. With an Accept at element 2 and a
        /// message at element 3, the current checks run in Validate_As12_As13; if element 3 yields
        /// no message, CheckCurrentStateTransition grades subtests 12 and 13 instead. Fewer than
        /// four elements, or no Accept, leaves subtest 12 as a tester Warning.
        /// </summary>
        private void ValidateSourceCapOne(AtomicMessageSequence PwrNegtSeq,
            TestCaseHelper.PDTestResult subtestCase1,
            TestCaseHelper.PDTestResult subtestCase4,
            TestCaseHelper.PDTestResult subtestCase5, CurrentIterationDetails currenRevisionDetail)
        {
            try
            {
                int iIndex = PwrNegtSeq.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                PDMessage objpdmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iIndex);
                if (objpdmsg != null)
                {
                    if ((objpdmsg.msgType == MsgType.SOURCE_CAP) && (objpdmsg.IsTesterMsg == true))
                    {
                        subtestCase1.UpdateTestResult(TestResult.Passed);
                        if (PwrNegtSeq.ExpAMS.AmsElement.Count > 1)
                        {
                            int iMsgInd = PwrNegtSeq.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            PDMessage msgRequest = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iMsgInd);
                            if (msgRequest != null)
                            {
                                if ((msgRequest.msgType == MsgType.REQUEST) && (msgRequest.IsTesterMsg == false))
                                {
                                    subtestCase1.UpdateTestResult(TestResult.Passed);
                                    if (PwrNegtSeq.ExpAMS.AmsElement.Count > 2)
                                    {
                                        int iMsgInd2 = PwrNegtSeq.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                                        PDMessage objAccept = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iMsgInd2);
                                        if (objAccept != null)
                                        {
                                            if (PwrNegtSeq.ExpAMS.AmsElement.Count >= 4)
                                            {
                                                int iMsgInd3 = PwrNegtSeq.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;
                                                PDMessage testerpsrdy = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iMsgInd3);
                                                if (testerpsrdy != null)
                                                {
                                                    Validate_As12_As13(subtestCase4, subtestCase5, objpdmsg, msgRequest, objAccept, testerpsrdy);
                                                }
                                                else
                                                {
                                                    m_ObjPD2Helper.CheckCurrentStateTransition(currenRevisionDetail, PwrNegtSeq, subtestCase4, subtestCase5);
                                                }

                                            }
                                            else
                                            {
                                                // not response of PS_Rdy
                                                subtestCase4.UpdateTestDesc(string.Format("{0} failed to send PSRDY message", OriginType.TESTER.DeclaredName()));
                                                subtestCase4.UpdateTestResult(TestResult.Warning);
                                            }
                                        }
                                        else
                                        {
                                            // Not able to generate Accept 
                                            subtestCase4.UpdateTestDesc(string.Format("{0} failed to send  the Accept message", OriginType.TESTER.DeclaredName()));
                                            subtestCase4.UpdateTestResult(TestResult.Warning);
                                        }
                                    }
                                }
                                else
                                {
                                    subtestCase1.UpdateTestResult(TestResult.Failed);
                                    // The reported protocol index is one past the
                                    // Source_Capabilities' global index, pointing at the message
                                    // that should have been the Request.
                                    subtestCase1.UpdateTestDesc(string.Format("Unexpected message found at protocol index{0}", objpdmsg.ActualGlobalIndex + 1));
                                }
                            }
                            else
                            {
                                // Not responded to the Source Cap message
                                subtestCase1.UpdateTestDesc(string.Format("{0} failed to send the Request message", OriginType.DUT.DeclaredName()));
                                subtestCase1.UpdateTestResult(TestResult.Failed);
                            }
                        }
                        else
                        {
                            // Not responded to the Source Cap message
                            subtestCase1.UpdateTestDesc(string.Format("{0} failed to send the Request message", OriginType.DUT.DeclaredName()));
                            subtestCase1.UpdateTestResult(TestResult.Failed);

                        }
                    }
                    else
                    {
                        // invalid msg
                        subtestCase1.UpdateTestResult(TestResult.Failed);
                        subtestCase1.UpdateTestDesc(string.Format("Unexpected message found at protocol index{0}", objpdmsg.ActualGlobalIndex + 1));
                    }
                }
                else
                {
                    // fail to recieve msg
                    subtestCase1.UpdateTestDesc(string.Format("{0} failed to initiate the Source Cap message", OriginType.TESTER.DeclaredName()));
                    subtestCase1.UpdateTestResult(TestResult.Warning);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }




        /// <summary>
        /// Returns a parent result named "PDO transition". Subtests are added to it only in
        /// firmware-config mode, so the other path returns it empty after base.Validate.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            TestCaseHelper.PDTestResult retVal = new TestCaseHelper.PDTestResult("PDO transition", "");
            try
            {
                // In firmware-config mode, step conditions are registered and both wait values are
                // raised to 400 before base.Validate runs.
                if (IsFWImple == true)
                    PreVal();

                if (IsFWImple == true)
                {
                    m_ObjConfHelp.MaxPktWaitTimeOut = 400;
                    m_ObjConfHelp.PacketReadWaitTimer_Sec = 400;
                }

                base.Validate();

                if (IsFWImple == true)
                {
                    ValidationChanges_FirmwareConfig(retVal);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }
 

        #region FirmWare Config

        /// <summary>
        /// Registers step ID "1" as the condition for every supported PD mode key.
        /// </summary>
        public void PreVal()
        {
            try
            {
                foreach (var item in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(item.Key, new PDMStepID("1"));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Creates one child result per supported PD mode, named from that mode's
        /// TestConditionName. The loop position i is what ValidatePostPRswapRespFwCfg uses to look
        /// up that mode's AMS and packet bounds.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(TestCaseHelper.PDTestResult retVal)
        {
            try
            {
                List<KeyValuePair<int, PDModeDetails>> DictPDModeIndex = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                for (int i = 0; i < DictPDModeIndex.Count; i++)
                {
                    TestCaseHelper.PDTestResult subTest1 = new TestCaseHelper.PDTestResult("PD2 and PD3 Mode", "");
                    subTest1.TestName = DictPDModeIndex[i].Value.TestConditionName;
                    ValidatePostPRswapRespFwCfg(subTest1, i, DictPDModeIndex[i].Value.rev);
                    retVal.AddTest(subTest1);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Runs the PR_Swap checks and the follow-up Source_Capabilities checks for mode i, and
        /// adds the subtests to retVal. Subtest 1 is always added. Subtests 2 to 8, 9, 12, 13 and
        /// 19 appear only when the swap was accepted; a refused or failed swap hands subtest 1's
        /// result to subtests 2 to 13, which are added, and leaves subtest 19 out.
        /// </summary>
        private TestCaseHelper.PDTestResult ValidatePostPRswapRespFwCfg(TestCaseHelper.PDTestResult retVal, int i, 
            PD_Spec_Revision rev = PD_Spec_Revision.PD3_1)
        {
            try
            {
                List<AtomicMessageSequence> lstAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> lstMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                int iStAMS = -1,
                    iSPAMS = -1;
                // Both lookups fill start and stop indices for mode i. The AMS range bounds the
                // AMS searches, and the message range bounds the control message scan.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAMS, out iSPAMS, lstAMS, false);

                int iStMsgList = -1,
                    iSpMsgList = -1;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iStMsgList, out iSpMsgList, lstMsg, false);

                // objCurrentIterationDetail is replaced here because PR_SwapCheckFwCfg,
                // Voltage_Current_Power_Check and FindAMSForCheckID all read it for this mode.
                objCurrentIterationDetail = new CurrentIterationDetails(lstMsg, iStMsgList, iSpMsgList, lstAMS, iStAMS, iSPAMS);
                
                TestCaseHelper.PDTestResult subtestCase1 = new TestCaseHelper.PDTestResult("PR_Swap Response Check", "TEST.PD.PS.SRC.3#1");
                TestCaseHelper.PDTestResult subtestCase2 = new TestCaseHelper.PDTestResult("UUT PS_RDY Check", "TEST.PD.PS.SRC.3#2");
                TestCaseHelper.PDTestResult subtestCase3 = new TestCaseHelper.PDTestResult("Tester PS_RDY Check", "TEST.PD.PS.SRC.3#3");
                TestCaseHelper.PDTestResult subtestCase4 = new TestCaseHelper.PDTestResult("Source capability check after PR_SWAP", "TEST.PD.PS.SRC.3#4");
                TestCaseHelper.PDTestResult subtestCase5 = new TestCaseHelper.PDTestResult("Accept Check for PR_Swap", "TEST.PD.PS.SRC.3#5");
                TestCaseHelper.PDTestResult subtestCase6 = new TestCaseHelper.PDTestResult("Accept Check for PR_Swap", "TEST.PD.PS.SRC.3#6");
                TestCaseHelper.PDTestResult subtestCase7 = new TestCaseHelper.PDTestResult("Accept Check for PR_Swap", "TEST.PD.PS.SRC.3#7");
                TestCaseHelper.PDTestResult subtestCase8 = new TestCaseHelper.PDTestResult("Current drawn by the DUT", "TEST.PD.PS.SRC.3#8");
                TestCaseHelper.PDTestResult subtestCase9 = new TestCaseHelper.PDTestResult("Request Check", "TEST.PD.PS.SRC.3#9");
                TestCaseHelper.PDTestResult subtestCase12 = new TestCaseHelper.PDTestResult("Accept Check", "TEST.PD.PS.SRC.3#12");
                TestCaseHelper.PDTestResult subtestCase13 = new TestCaseHelper.PDTestResult("Current drawn by the DUT", "TEST.PD.PS.SRC.3#13");
               
                TestCaseHelper.PDTestResult subtestCase19 = new TestCaseHelper.PDTestResult("Current drawn by the DUT", "TEST.PD.PS.SRC.3#19");
                

                bool retvalPR = PR_SwapCheckFwCfg(subtestCase1,
                    subtestCase2, subtestCase3, subtestCase4, subtestCase5
                    , subtestCase6, subtestCase7, subtestCase8, subtestCase19, rev,
                    objCurrentIterationDetail.iStMsgList, objCurrentIterationDetail.iSpMsgList, objCurrentIterationDetail.msgList);
 


                retVal.AddTest(subtestCase1);

                if (retvalPR == true)
                {
                    retVal.AddTest(subtestCase2);
                    retVal.AddTest(subtestCase3);
                    retVal.AddTest(subtestCase4);
                    retVal.AddTest(subtestCase5);
                    retVal.AddTest(subtestCase6);
                    retVal.AddTest(subtestCase7);
                    retVal.AddTest(subtestCase8);

                    GetDesiredAMS_Param srccapCheckAMS_params = new GetDesiredAMS_Param(
                        objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.SRC_CAP
                        , SOP_TYPE.SOP, false, false, false);
                    int SubCheckId = 9;
                    // FindAMSForCheckID with check ID 9 is tried first. Only if it finds nothing
                    // is a plain SRC_CAP search over the iteration's AMS range used.
                    AtomicMessageSequence seqSrcCap = m_ObjPD2Helper.FindAMSForCheckID(subtestCase9, SubCheckId
                        , objCurrentIterationDetail, out int seqIndex, out int protocolSeqIndex);

                    if (seqSrcCap == null)
                    {
                        seqSrcCap = m_ObjPD2Helper.GetDesiredAMS(srccapCheckAMS_params);
                        if (seqSrcCap != null)
                        {
                            // A Source_Capabilities AMS found only by the plain search is graded
                            // with UpdateInComplete_Seq. Subtests 12 and 13 then copy subtest 9's
                            // result instead of being measured.
                            m_ObjPD2Helper.UpdateInComplete_Seq(subtestCase9, seqSrcCap);

                            retVal.AddTest(subtestCase9);

                            subtestCase12.UpdateTestResult(subtestCase9.TestResult);
                            retVal.AddTest(subtestCase12);

                            subtestCase13.UpdateTestResult(subtestCase9.TestResult);
                            retVal.AddTest(subtestCase13);
                        }
                        else
                        {
                            // If no SRC_CAP AMS is found at all, subtest 9 gets a Warning and
                            // subtests 12 and 13 inherit it.
                            subtestCase9.UpdateTestResult(TestResult.Warning);
                            subtestCase9.UpdateTestDesc("Sourcap sequence not found", -1, false);
                            retVal.AddTest(subtestCase9);
                            subtestCase12.UpdateTestResult(subtestCase9.TestResult);
                            retVal.AddTest(subtestCase12);
                            subtestCase13.UpdateTestResult(subtestCase9.TestResult);
                            retVal.AddTest(subtestCase13);
                        }
                    }
                    else
                    {
                        // The AMS matched by check ID 9 gets the full element-by-element grading.
                        ValidateSourceCapOne(seqSrcCap, subtestCase9, subtestCase12, subtestCase13, objCurrentIterationDetail);
                      
                        retVal.AddTest(subtestCase9);
                        retVal.AddTest(subtestCase12);
                        retVal.AddTest(subtestCase13);
                    }

                    // Subtest 19 is set inside Validate_PR_Swap_PS_rdy and is added only on the
                    // accepted-swap path.
                    retVal.AddTest(subtestCase19);
                }
                else
                {
                    // On a refused or failed swap, subtest 1's result is handed to the helper
                    // together with subtests 2 to 13, and those subtests are then added.
                    m_ObjPD2Helper.updatePDTestResult_usingParams(subtestCase1.TestResult, subtestCase2, subtestCase3
                        , subtestCase4, subtestCase5, subtestCase6, subtestCase7, subtestCase8,
                        subtestCase9, subtestCase12, subtestCase13);

                    m_ObjPD2Helper.addTestCases(retVal, subtestCase2, subtestCase3
                        , subtestCase4, subtestCase5, subtestCase6, subtestCase7, subtestCase8,
                         subtestCase9, subtestCase12, subtestCase13);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return retVal;
        }        
    
        /// <summary>
        /// Scans msgList from iStInd for the reply to the message described by msgDetail, returning
        /// it with MsgInd set to its list position, or returning null. A GoodCRC from the other
        /// side records iGcrcInd, and a Hard_Reset or Soft_Reset is returned at once. Another
        /// message from the request sender ends the scan: after a GoodCRC, when retries are off, or
        /// at the third repeat. Any other message is returned if a GoodCRC came before it or if
        /// bIsGodCRCExp is false.
        /// </summary>
        public PDMessage GetPDMsgResponseFromList(List<PDMessage> msgList, int iStInd, ValidateMsgSeq msgDetail, out int iGcrcInd
            , bool IsPeerResponseExp = true, bool bIsGodCRCExp = true, PD_Spec_Revision rev = PD_Spec_Revision.PD2)
        {
            PDMessage objMsg = null;
            iGcrcInd = -1;
            try
            {
                int countCheck = 0;
                bool msgRetried = false;
                bool GodReceived = false;
                // When IsPeerResponseExp is false, the sender that counts as a repeat of the
                // request is flipped.
                bool reqMsgSender = msgDetail.IstesterMsg;
                //if IsPeerResponseExp is false then the Expected sender is opposite to the msgdetail sender
                if (IsPeerResponseExp == false)
                {
                    reqMsgSender = !msgDetail.IstesterMsg;
                }

                for (int i = iStInd; i < msgList.Count; i++)
                {
                    PDMessage objCurrentMsg = msgList[i];
                    // PD3 hybrid messages, Since these are validated separately.
                    if (objCurrentMsg.msgType == MsgType.EXTENDED_CONTROL || objCurrentMsg.msgType == MsgType.EXT_SECURITY_REQUEST)
                    {
                        // Extended control and security request messages are skipped, so they
                        // neither end the scan nor count as a reply.
                        continue;
                    }
                    else if (objCurrentMsg.msgType == MsgType.GOODCRC && (objCurrentMsg.IsTesterMsg != msgDetail.IstesterMsg))
                    {
                        // A GoodCRC from the side opposite msgDetail's sender marks the request as
                        // received. A later GoodCRC overwrites iGcrcInd, so the last one before
                        // the reply wins.
                        GodReceived = true;
                        iGcrcInd = i;
                    }
                    else if (objCurrentMsg.IsTesterMsg == reqMsgSender)
                    {
                        if (GodReceived == true)
                        {
                            break;
                        }
                        // With retries on, each message from the request sender counts, and the
                        // limit is 3 for every revision. Example with retries on, scanning from a
                        // tester PR_Swap's index through a UUT GoodCRC and then a UUT Accept: the
                        // PR_Swap counts as attempt 1, the GoodCRC is recorded, and the Accept is
                        // returned.
                        if (msgDetail.IsMsgRetryEn)
                        {
                            msgRetried = true;
                            countCheck++;
                            int iRetryCntr = 3;
                            if (rev == PD_Spec_Revision.PD2)//PD2_Ver2_0 config
                                iRetryCntr = 3;
                            else//PD3 config
                                    iRetryCntr = 3;

                            if (countCheck >= iRetryCntr)
                                break;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        // A reset from either side ends the scan and is returned as the reply,
                        // ahead of the GoodCRC rule.
                        if (objCurrentMsg.msgType == MsgType.HARD_RESET || objCurrentMsg.msgType == MsgType.SOFT_RESET)
                        {
                            objCurrentMsg.MsgInd = i;
                            objMsg = objCurrentMsg;
                            break;
                        }
                        else
                        {
                            // after recieving GOODCRC
                            if (GodReceived == true && objCurrentMsg.IsTesterMsg != reqMsgSender)
                            {
                                objCurrentMsg.MsgInd = i;
                                objMsg = objCurrentMsg;
                                break;
                            }
                            else
                            {
                                // Without a preceding GoodCRC, the first such message is accepted
                                // only when bIsGodCRCExp is false; otherwise the scan stops with
                                // null.
                                if (bIsGodCRCExp == false)
                                {
                                    objCurrentMsg.MsgInd = i;
                                    objMsg = objCurrentMsg;
                                    break;
                                }
                                else
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception returns null, and the error is written to the debug log.
                objMsg = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Print, "ComplianceTest : GetPDMsgResponseFromList() -> ", ex);
            }
            return objMsg;

        }

        /// <summary>
        /// Follows a PR_Swap that was answered with Wait; if the first PR_Swap's reply is not Wait,
        /// or no reply is found, that PR_Swap is returned. Otherwise up to ten further PR_Swap
        /// messages, looked up with k as the third ValidateMsgSeq argument, are checked in turn. A
        /// Wait moves on, an Accept records that PR_Swap and keeps looking, and any other reply or
        /// no reply returns the first PR_Swap. The result is the last accepted PR_Swap, or null
        /// when none was accepted.
        /// </summary>
        public PDMessage CheckPRSwap_WaitResponse(List<PDMessage> msgList,PDMessage msgFisrtPRswap, PD_Spec_Revision rev, int iStartIndex)
        {
            PDMessage objParameters = null;
            try
            {
                ValidateMsgSeq objPktdata = new ValidateMsgSeq(MsgType.PR_Swap, true);
                int iGcrcInd = -1;
                PDMessage objReqRslt = GetPDMsgResponseFromList(msgList, msgFisrtPRswap.ActualGlobalIndex, objPktdata, out iGcrcInd, true, true, rev);
                if (objReqRslt != null && objReqRslt.msgType == MsgType.WAIT)
                {
                    PDMessage requestMsg = null;
                    for (int k = 1; k <= 10; k++)
                    {
                        objPktdata = new ValidateMsgSeq(MsgType.PR_Swap, true, k);
                        // A k for which no message is found is skipped without ending the loop.
                        requestMsg = m_ObjPD2Helper.objHelper.GetPDMsgFromList(msgList, objPktdata, iStartIndex, false);
                        if (requestMsg != null)
                        {
                            PDMessage requestRslt = GetPDMsgResponseFromList(msgList, requestMsg.ActualGlobalIndex, objPktdata, out iGcrcInd, true, true, rev);
                            if (requestRslt != null)
                            {
                                if (requestRslt.msgType == MsgType.WAIT)
                                {
                                    continue;
                                }
                                else if (requestRslt.msgType == MsgType.ACCEPT)
                                {
                                    // The loop continues after an Accept, so a later accepted
                                    // PR_Swap replaces this one.
                                    objParameters = requestMsg;
                                }
                                else
                                    return msgFisrtPRswap;
                            }
                            else
                                return msgFisrtPRswap;
                        }
                    }
                }
                else
                {
                    return msgFisrtPRswap;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return objParameters;
        }

        /// <summary>
        /// Message-level check of a tester-initiated PR_Swap, used when the PR_Swap AMS is
        /// incomplete. It finds the tester PR_Swap and resolves any Wait retries, then asks
        /// ValidatePDmsg_VDMmsgSeq for the pairs PR_Swap then Accept, Accept then PS_RDY, and
        /// PS_RDY then PS_RDY. After those come Source_Capabilities then Request, Request then
        /// Accept, and Accept then PS_RDY. Each later pair is checked only if the previous one
        /// held, testerMode decides which side sends each message, and the results go into testObj
        /// through that helper.
        /// </summary>
        public void ValidatePRSwap_TesterInit(List<PDMessage> MsgList, TestCaseHelper.PDTestResult testObj, ControllerConfigEnum testerMode, int startIndex, int stopIndex, PD_Spec_Revision rev)
        {
            try
            {
                ValidateMsgSeq objpktdetail1 = new ValidateMsgSeq(MsgType.PR_Swap, true);
                ValidateMsgSeq objpktdetail2 = new ValidateMsgSeq(MsgType.ACCEPT, false);

                PDMessage requestMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(MsgList, objpktdetail1, SOP_TYPE.SOP, null);
               
                if (requestMsg != null)
                {
                    // The Wait lookup returns null when no retried PR_Swap was accepted, and the
                    // ?? then keeps the first PR_Swap. The chosen message's MsgInd anchors every
                    // later pair search.
                    requestMsg = CheckPRSwap_WaitResponse(MsgList, requestMsg, rev, startIndex) ?? requestMsg;

                    if (m_ObjPD2Helper.objHelper.ValidatePDmsg_VDMmsgSeq(testObj, MsgList, objpktdetail1, objpktdetail2, false, false, false, false))
                    {
                        objpktdetail1 = new ValidateMsgSeq(MsgType.ACCEPT, false, 0, SOP_TYPE.SOP, requestMsg.MsgInd);
                        objpktdetail2 = new ValidateMsgSeq(MsgType.PS_RDY, true, 0, SOP_TYPE.SOP, requestMsg.MsgInd);

                        // For SinkFunction2P0_Power, the only mode PR_Swap_Validation passes, both
                        // the Accept and the first PS_RDY are expected from the UUT, and the
                        // tester's PS_RDY follows.
                        if (testerMode == ControllerConfigEnum.SinkFunction2P0_Power)
                        {
                            objpktdetail1 = new ValidateMsgSeq(MsgType.ACCEPT, false, 0, SOP_TYPE.SOP, requestMsg.MsgInd);
                            objpktdetail2 = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.SOP, requestMsg.MsgInd);
                        }

                        if (m_ObjPD2Helper.objHelper.ValidatePDmsg_VDMmsgSeq(testObj, MsgList, objpktdetail1, objpktdetail2, false, false, false, false))
                        {
                            objpktdetail1 = new ValidateMsgSeq(MsgType.PS_RDY, true, 0, SOP_TYPE.SOP, requestMsg.MsgInd);
                            objpktdetail2 = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.SOP, requestMsg.MsgInd);

                            if (testerMode == ControllerConfigEnum.SinkFunction2P0_Power)
                            {
                                objpktdetail1 = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.SOP, requestMsg.MsgInd);
                                objpktdetail2 = new ValidateMsgSeq(MsgType.PS_RDY, true, 0, SOP_TYPE.SOP, requestMsg.MsgInd);
                            }

                            if (m_ObjPD2Helper.objHelper.ValidatePDmsg_VDMmsgSeq(testObj, MsgList, objpktdetail1, objpktdetail2, false, false, false, false))
                            {
                                //Successful PR swap
                            }
                        }
                    }

                    // The post-swap contract is checked whether or not the swap pairs held. The
                    // default flags expect the UUT to offer Source_Capabilities;
                    // SinkFunction2P0_Power flips every sender, so the tester offers and the UUT
                    // requests.
                    objpktdetail1 = new ValidateMsgSeq(MsgType.SOURCE_CAP, false, 0, SOP_TYPE.SOP, requestMsg.MsgInd);
                    objpktdetail2 = new ValidateMsgSeq(MsgType.REQUEST, true, 0, SOP_TYPE.SOP, requestMsg.MsgInd);

                    if (testerMode == ControllerConfigEnum.SinkFunction2P0_Power)
                    {
                        objpktdetail1 = new ValidateMsgSeq(MsgType.SOURCE_CAP, true, 0, SOP_TYPE.SOP, requestMsg.MsgInd);
                        objpktdetail2 = new ValidateMsgSeq(MsgType.REQUEST, false);
                    }

                    if (m_ObjPD2Helper.objHelper.ValidatePDmsg_VDMmsgSeq(testObj, MsgList, objpktdetail1, objpktdetail2, false, false, false, false))
                    {
                        objpktdetail1 = new ValidateMsgSeq(MsgType.REQUEST, true, 0, SOP_TYPE.SOP, requestMsg.MsgInd);
                        objpktdetail2 = new ValidateMsgSeq(MsgType.ACCEPT, false);

                        if (testerMode == ControllerConfigEnum.SinkFunction2P0_Power)
                        {
                            objpktdetail1 = new ValidateMsgSeq(MsgType.REQUEST, false, 0, SOP_TYPE.SOP, requestMsg.MsgInd);
                            objpktdetail2 = new ValidateMsgSeq(MsgType.ACCEPT, true);
                        }

                        if (m_ObjPD2Helper.objHelper.ValidatePDmsg_VDMmsgSeq(testObj, MsgList, objpktdetail1, objpktdetail2, false, false, false, false))
                        {
                            objpktdetail1 = new ValidateMsgSeq(MsgType.ACCEPT, false, 0, SOP_TYPE.SOP, requestMsg.MsgInd);
                            objpktdetail2 = new ValidateMsgSeq(MsgType.PS_RDY, false);

                            if (testerMode == ControllerConfigEnum.SinkFunction2P0_Power)
                            {
                                objpktdetail1 = new ValidateMsgSeq(MsgType.ACCEPT, true, 0, SOP_TYPE.SOP, requestMsg.MsgInd);
                                objpktdetail2 = new ValidateMsgSeq(MsgType.PS_RDY, true);
                            }

                            if (m_ObjPD2Helper.objHelper.ValidatePDmsg_VDMmsgSeq(testObj, MsgList, objpktdetail1, objpktdetail2, false, false, false, false))
                            {
                                //Successful power negotiation after PR swap
                            }
                        }
                    }
                    else
                    {
                        // When the Source_Capabilities pair fails and the tester mode is
                        // SinkFunction2P0_Power_Data, the Source_Capabilities is still looked up
                        // and its header checked. If it cannot be found, the result is told to
                        // check the protocol capture.
                        if (testerMode == ControllerConfigEnum.SinkFunction2P0_Power_Data)
                        {
                            PDMessage objSrcCapMsg = m_ObjPD2Helper.objHelper.GetPDMsgFromList(MsgList, objpktdetail1, requestMsg.MsgInd, false);
                            if (objSrcCapMsg != null)
                            {
                                m_ObjPD2Helper.objHelper.Validate_MsgHeader_Rev2_PD2(testObj, objSrcCapMsg, 0, false, true);
                            }
                            else
                            {
                                testObj.UpdateTestDesc("Please check protocol capture.", -1, false);
                            }
                        }
                    }
                }
                else
                {
                    // No tester PR_Swap at all is a Warning, since the UUT had nothing to answer.
                    testObj.UpdateTestResult(TestResult.Warning);
                    testObj.UpdateTestDesc(string.Format("{0} Could not initiate PR_Swap, verify setup and re-run.", OriginType.TESTER.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Print, "ComplianceTest : ValidatePRSwap_DUTSink_TesterInit() -> ", ex);
            }
        }

        #endregion

        /// <summary>
        /// Grades subtests 12 and 13 of the Source_Capabilities AMS. The limit is the Request's
        /// operating current plus the hardware measurement limit, using the EPR limit for C2EPR; an
        /// operating current of 1.5 A with a limit of 0.2 A allows up to 1.7 A. IBUS is averaged
        /// over 0.2 s starting about 0.32 s after the Accept starts, and a larger magnitude fails
        /// subtest 12. Subtest 13 then reuses Src_Assertion_8 with the tester's PS_RDY.
        /// </summary>
        private void Validate_As12_As13(TestCaseHelper.PDTestResult objTestResult12, TestCaseHelper.PDTestResult objTestResult13,
            PDMessage srcCapmsg, PDMessage reqmsg, PDMessage acceptMsg, PDMessage testerPS_RdyMsg)
        {
            try
            {
                UsbPDHelper.TryGetPayloadMsgElement(reqmsg.PdoList, PDOEnum.OpCurrent, out PDOElement pdoOpCurrent);
                UsbPDHelper.TryGetPayloadMsgElement(srcCapmsg.PdoList, PDOEnum.MaxCurrent, out PDOElement pdoBatMaxVlotage);
                double tempMaxCurrent = pdoOpCurrent.DecValue + objPowerHelper.c2PowerMeasurement_HWLimit_A;
                if (FWAppObj.FWHost.ApplicationType == AppType.C2EPR)
                {
                    tempMaxCurrent = pdoOpCurrent.DecValue + objPowerHelper.c2EprPowerMeasurement_HWLimit_A;
                }
                double interval = acceptMsg.dStartTime;
                double intervalTimeAfterAccept = 0.31999999999999995;
                double UUT_GoodCRC_interval2 = FWAppObj.FWHost.RTDataManager.GetAverageValue(IBUS_CHANNEL, interval + intervalTimeAfterAccept, 0.2);
                if (Math.Abs(UUT_GoodCRC_interval2) > tempMaxCurrent)
                {
                    objTestResult12.UpdateTestResult(TestResult.Failed);
                    objTestResult12.UpdateTestDesc(string.Format("{0} is drawing current more than previously contracted current ({1}A)" +
                        "  measured from time {2}s to {3}s", OriginType.DUT.DeclaredName(), tempMaxCurrent,
                              interval + intervalTimeAfterAccept, interval + intervalTimeAfterAccept + 0.2));
                }
                else
                {
                    objTestResult12.UpdateTestResult(TestResult.Passed);
                    objTestResult12.UpdateTestDesc(string.Format("Current drawn by UUT did not exceed previously contracted current ({0}mA)" +
                        "  measured from time {1}s to {2}s", tempMaxCurrent,
                               interval + intervalTimeAfterAccept, interval + intervalTimeAfterAccept + 0.2));
                }
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Print, string.Format("PS.SRC.3 UUT Accept message start time:{0}s, Interval:{1}s, Current:{2}"
                    , interval + intervalTimeAfterAccept, 0.2, UUT_GoodCRC_interval2));
                Src_Assertion_8(objTestResult13, reqmsg, srcCapmsg, testerPS_RdyMsg);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Print, "ComplianceTest : ValidatePRSwap_DUTSink_TesterInit() -> ", ex);
            }
        }        

    }

}
