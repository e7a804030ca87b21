/*
 * Runs a USB PD sink power-transition check against a DUT. When IsFWImple is not set, Configure
 * builds a tester message script: ask for the sink capabilities, offer a Source_Cap mirrored from
 * the DUT's VIF sink PDOs, go through EPR mode entry, then offer a single zero-current PDO and
 * enter EPR again. Validate walks each supported PD mode and cuts the captured messages and AMS
 * list down to that mode. For each mode it runs one chain of checks: the Get_Sink_Cap reply,
 * Sink_Cap_Extended, the first power negotiation with its Wait and re-Request handling, EPR entry
 * with the Soft_Reset that follows, and measured current and voltage around Accept and PS_RDY. The
 * checks share per-mode result fields and class-level state (curSpecRev, eprSupAsSnkStatus,
 * decData, maxVIFCurrent), so UpdateVIF_Field and the per-mode setup must run before the checks
 * that read them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using NorveVo;
using NorveVo.AMS_validation;
using TestCaseHelper;
using static USB_PDModule.PDSpecLimits;

namespace USB_PDModule.USBPD_Rev2.Power_tests
{
    /// <summary>
    /// Sink-side PDO transition test case. Configure prepares the tester. Validate builds one child
    /// node per PD mode, and the TEST.PD.PS.SNK.1 assertion results #1 to #23 hang under those
    /// nodes.
    /// </summary>
    public class TEST_PD_PS_SNK_1_PDO_Transition : USBPD_2_TestCase
    {
        /// <summary>
        /// ConstructAfterPDCMessageGroup overwrites this, setting PD2 and then PD3 before each
        /// ConfigureSourceCap pass. ConfigureSourceCap reads it for the header revision, and
        /// ConfigureTesterSourceCapPDOs reads it to decide which profiles to drop.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Supplies c2EprPowerMeasurement_HWLimit_A. NoNewPDOReqValidation subtracts it from
        /// measured current and adds it to contracted current.
        /// </summary>
        private PowerHelper objPowerHelper = null;
        
        /// <summary>
        /// PowerHelper is built from m_ObjConfHelp and m_ObjPD2Helper, which the base constructor
        /// sets up; the base call runs before this body, so they are ready here.
        /// </summary>
        public TEST_PD_PS_SNK_1_PDO_Transition(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // This is only the starting mode. The non-firmware configure path replaces it with PD2
            // and then PD3 while it builds the tester script.
            m_SupportedPDVersion = SupportedPDMode.PDMODE_PD3_SPR_EPR;
            objPowerHelper = new PowerHelper(m_ObjConfHelp, m_ObjPD2Helper);
            // Read once at construction. Configure and Validate both branch on it, and only when
            // it is set does Validate produce per-mode child results.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        #region==================== Global Variables ==============================

        /// <summary>
        /// Spec revision of the mode being validated, assigned on each iteration of Validate. The
        /// Sink_Cap_Extended check (#19) and the EPR checks (#15/#16) act only when it is revision
        /// 3.1.
        /// </summary>
        PD_Spec_Revision curSpecRev = PD_Spec_Revision.UndefinedValue;
        /// <summary>
        /// Loaded by UpdateVIF_Field from the VIF EPRSupportedAsSink field, with NotAvailabe when
        /// the field gives null. Only Enabled makes an EPR entry expected; any other value makes a
        /// UUT-initiated entry count against #16.
        /// </summary>
        public Status? eprSupAsSnkStatus = Status.NotAvailabe;

        /// <summary>
        /// Largest SinkReqOpeCur_PDO value over the VIF sink PDOs, or C2_EPR_Tolerance_Current when
        /// that largest value is not positive. It is recomputed on every Validate call.
        /// </summary>
        double maxVIFCurrent = 0;

        /// <summary>
        /// Reset to an empty element on each Validate call, then filled by TryGetPayloadMsgElement
        /// with the DataObject element of each tester EPR_Mode response during the Soft_Reset
        /// check.
        /// </summary>
        PDOElement decData = null;

        /// <summary>
        /// Per-assertion results for one PD mode. InitializeTestAssertions creates new instances at
        /// the start of each mode. ValidatePDOTransition attaches them to the mode node in a fixed
        /// order and skips any that are null or still at None.
        /// </summary>
        TestCaseHelper.PDTestResult valOneTestResult = null;
        TestCaseHelper.PDTestResult valTwoTestResult = null;
        TestCaseHelper.PDTestResult valThreeTestResult = null;
        TestCaseHelper.PDTestResult valFourTestResult = null;
        TestCaseHelper.PDTestResult valFiveTestResult = null;
        TestCaseHelper.PDTestResult valSixTestResult = null;
        TestCaseHelper.PDTestResult valElevenTestResult = null;
        TestCaseHelper.PDTestResult valTwelveTestResult = null;
        TestCaseHelper.PDTestResult valFifteenTestResult = null;
        TestCaseHelper.PDTestResult sixteenTestResult = null;
        TestCaseHelper.PDTestResult seventeenTestResult = null;
        TestCaseHelper.PDTestResult eighteenTestResult = null;
        TestCaseHelper.PDTestResult nineteenTestResult = null;
        TestCaseHelper.PDTestResult twentyTestResult = null;
        TestCaseHelper.PDTestResult twentyOneTestResult = null;
        TestCaseHelper.PDTestResult twentyTwoTestResult = null;
        TestCaseHelper.PDTestResult twentyThreeTestResult = null;

        #endregion
        #region ============================= Construct Message Group ================================

        /// <summary>
        /// Construct AfterPD Controller Message Group
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            // Result of the PD3 pass; the PD2 pass's flag is overwritten before return.
            bool blnFlag = false;

            try
            {
                // Both passes share the single AfterPDC message group. The PD2 pass builds its
                // script and commits it through base.Configure. The list is then cleared so the
                // PD3 pass starts from an empty group instead of appending to the PD2 messages.
                m_SupportedPDVersion = SupportedPDMode.PDMODE_PD2;
                blnFlag = ConfigureSourceCap();
                m_ObjConfHelp.MessageGroup_AfterPDC.msgList.Clear();
                // Tester communication is switched off between the two passes. Configure's finally
                // block switches it back on whatever happens here.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

                m_SupportedPDVersion = SupportedPDMode.PDMODE_PD3;
                blnFlag = ConfigureSourceCap();

            }
            catch (Exception ex)
            {
                // Any exception in either pass is only logged, and the method returns whatever
                // blnFlag held at that point.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return blnFlag;

        }

        /// <summary>
        /// Appends the full tester script for one PD revision to the AfterPDC group and hands it to
        /// base.Configure. The order of the Add calls is the order of the script: Get_Sink_Cap,
        /// full Source_Cap, EPR entry, ack and succeeded, a repeated EPR entry with a long timer, a
        /// reduced Source_Cap, a second ack and succeeded pair, then an assertion timestamp entry.
        /// Returns false and marks the test Incomplete when no tester profile could be built from
        /// the VIF.
        /// </summary>
        private bool ConfigureSourceCap()
        {
            bool blnFlag = false;
            try
            {
                FwMsgGrp fwMsgGrp = m_ObjConfHelp.MessageGroup_AfterPDC;

                FwMsgCfg objmsgHdrPld1 = new FwMsgCfg(true, false, SOP_TYPE.SOP);
                // The header revision is cast from m_SupportedPDVersion, so the same code yields
                // PD2 or PD3 headers depending on which pass is running.
                objmsgHdrPld1.UpdateHeader(MsgType.Get_Sink_Cap, (int)m_SupportedPDVersion);
                fwMsgGrp.msgList.Add(objmsgHdrPld1);

                #region Tester source capabilities built from the DUT sink capabilities
                // Tester source PDOs mirror the DUT's VIF sink PDOs one for one. An entry for
                // which the bring-up helper returns null is dropped, and a null dictionary leaves
                // the list empty.
                Dictionary<int, VIFComplexType> sinkPDODict = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetSinkPDO();
                List<PowerProfile> lstTesterPwrprofiles = new List<PowerProfile>();
                if (sinkPDODict != null)
                {
                    foreach (var pdo in sinkPDODict)
                    {
                        PowerProfile tstrPP = Bring_Up_Procedures.ConstructTesterSourcePDO_Using_DUT_Sink_Capabilities(pdo);
                        if (tstrPP != null)
                        {
                            // These three capability flags are cleared on every mirrored profile
                            // before it is offered, so the offer does not copy them from the sink
                            // side.
                            tstrPP.DualRolePowerbitSet = false;
                            tstrPP.Isunchunked = false;
                            tstrPP.USBSuspendedbitSet = false;
                            lstTesterPwrprofiles.Add(tstrPP);
                        }
                    }
                }
                #endregion
                // An empty mirrored list skips the whole script. It sets Incomplete and writes the
                // zero count into the description, and base.Configure is never called.
                if (lstTesterPwrprofiles.Count > 0)
                {
                    #region ------Removing APDOs in case of PD2.0----------
                    List<PowerProfile> lstTesterPwrprofs = new List<PowerProfile>();

                    // lstTesterPwrprofs receives the filtered copy that every Source_Cap below
                    // uses. In the PD2 pass it holds only fixed, battery and variable profiles.
                    ConfigureTesterSourceCapPDOs(lstTesterPwrprofiles, lstTesterPwrprofs);

                    #endregion
                    #region --Inialize the group for source cap
                    // Each message block follows the same pattern: create the config, load the
                    // controller buffer with a Set or Insert call, copy the buffer into MsgHdrPld,
                    // and add the config to the group.
                    FwMsgCfg objmsgHdrPld2 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);

                    // SetSourceCapabilities fills m_databuffer_PDC. The buffer is copied into this
                    // message right away, before the next Set call overwrites it. Every later
                    // block depends on that fill-then-copy order.
                    m_ObjConfHelp.m_objPDCtrl.SetSourceCapabilities(lstTesterPwrprofs, 5, 0.1, 5, 2, 5, 3);

                    objmsgHdrPld2.TxTimer = 500;
                    objmsgHdrPld2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    fwMsgGrp.msgList.Add(objmsgHdrPld2);
                    #endregion

                    #region---Add EPR Mode Entry-----
                    // EPR entry, acknowledge and succeeded payloads are queued in that order. Each
                    // is taken from the controller buffer right after the matching
                    // SetControllerConfiguration call.
                    FwMsgCfg objmsgHdrPld3EprModEnter = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);

                    m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.EPRModeEntry);

                    objmsgHdrPld3EprModEnter.TxTimer = 1000;
                    objmsgHdrPld3EprModEnter.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    fwMsgGrp.msgList.Add(objmsgHdrPld3EprModEnter);
                    #endregion

                    #region---Add EPR Mode Ack-----
                    FwMsgCfg objmsgHdrPld4EprModAck = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);

                    m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.EPRModeEntryAck);

                    objmsgHdrPld4EprModAck.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    objmsgHdrPld4EprModAck.TxTimer = 500;
                    fwMsgGrp.msgList.Add(objmsgHdrPld4EprModAck);
                    #endregion

                    #region---Add EPR Mode Enter Succ-----
                    FwMsgCfg objmsgHdrPld5EprModEnSucc = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);

                    m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.EPRModeEntrySucceeded);

                    objmsgHdrPld5EprModEnSucc.TxTimer = 1000;
                    objmsgHdrPld5EprModEnSucc.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    fwMsgGrp.msgList.Add(objmsgHdrPld5EprModEnSucc);
                    #endregion

                    #region---Add To Stabilize the VIF Module-----
                    // A second EPRModeEntry payload carrying the script's longest timer (6000),
                    // which the region title ties to letting the VIF module stabilize before the
                    // capabilities shrink.
                    FwMsgCfg objmsgHdrPld6VIFStabilize = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);

                    m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.EPRModeEntry);

                    objmsgHdrPld6VIFStabilize.TxTimer = 6000;
                    objmsgHdrPld6VIFStabilize.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    fwMsgGrp.msgList.Add(objmsgHdrPld6VIFStabilize);
                    #endregion

                    #region----Reduce the Source cap to a single PDO with zero current and send it again--
                    if (lstTesterPwrprofs.Count > 1)
                    {
                        // Trims from the end until one profile remains, so the first offered PDO
                        // is the one kept. For example, a three-profile list loses index 2 and
                        // then index 1. A single-entry list is left as it is, and an empty list
                        // passes both checks untouched.
                        while (lstTesterPwrprofs.Count != 1)
                        {
                            lstTesterPwrprofs.RemoveAt(lstTesterPwrprofs.Count - 1);
                        }
                    }
                    if (lstTesterPwrprofs.Count == 1)
                    {
                        // The one remaining PDO is re-offered with its current set to zero.
                        lstTesterPwrprofs[0].Current = 0;
                    }

                    FwMsgCfg objmsgHdrPld7SrcCapMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);

                    // Same capability parameters as the first Source_Cap, so only the trimmed list
                    // and the zero current differ between the two offers.
                    m_ObjConfHelp.m_objPDCtrl.SetSourceCapabilities(lstTesterPwrprofs, 5, 0.1, 5, 2, 5, 3);

                    objmsgHdrPld7SrcCapMsg.TxTimer = 500;
                    objmsgHdrPld7SrcCapMsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    fwMsgGrp.msgList.Add(objmsgHdrPld7SrcCapMsg);
                    #endregion

                    #region---Add EPR Mode Ack-----
                    // A second acknowledge and succeeded pair follows the reduced Source_Cap,
                    // built the same way as the first pair.
                    FwMsgCfg objmsgHdrPld8EprModAck = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);

                    m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.EPRModeEntryAck);

                    objmsgHdrPld8EprModAck.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    objmsgHdrPld8EprModAck.TxTimer = 500;
                    fwMsgGrp.msgList.Add(objmsgHdrPld8EprModAck);
                    #endregion

                    #region---Add EPR Mode Enter Succ-----
                    FwMsgCfg objmsgHdrPld9EPRSucc = new FwMsgCfg(true, true, SOP_TYPE.SOP, true);

                    m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.EPRModeEntrySucceeded);

                    objmsgHdrPld9EPRSucc.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    objmsgHdrPld9EPRSucc.TxTimer = 1000;
                    fwMsgGrp.msgList.Add(objmsgHdrPld9EPRSucc);
                    #endregion

                    #region----Insert Assertion message Timestamp-------
                    FwMsgCfg objmsgHdrPld10Assertion = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    objmsgHdrPld10Assertion.TxTimer = 6000;
                    // The (1, 1) arguments go to InsertAssertionMessageListTimestamp unchanged.
                    // The resulting buffer becomes the last message of the group, with a 6000
                    // timer.
                    m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
                    objmsgHdrPld10Assertion.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    fwMsgGrp.msgList.Add(objmsgHdrPld10Assertion);
                    #endregion

                    // Tester field validation is set up with all three values zero before the
                    // group is committed.
                    TesterFields_Validation objtstrfldsvalidation1 = new TesterFields_Validation(0, 0, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(objtstrfldsvalidation1);

                    // The group built above takes effect only when base.Configure runs, and its
                    // return value becomes this method's result.
                    blnFlag = base.Configure();
                }
                else
                {
                    blnFlag = false;
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc($"This {ModuleHelper.DUTType.DeclaredName()} DUT type PDO count is {lstTesterPwrprofiles.Count}.");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return blnFlag;
        }

        /// <summary>
        /// sutaible PDO for tester to be assigned
        /// </summary>
        /// <param name="srcpwrProfileCollec"></param>
        /// <param name="pwrProfiles"></param>
        private void ConfigureTesterSourceCapPDOs(List<PowerProfile> srcpwrProfileCollec, List<PowerProfile> pwrProfiles)
        {
            // Appends to pwrProfiles instead of replacing its contents, keeping the source order.
            // In PD2 only fixed, battery and variable supplies pass, so [Fixed, PPS, Fixed]
            // becomes [Fixed, Fixed]. In any other mode every profile is copied.
            for (int i = 0; i < srcpwrProfileCollec.Count; i++)
            {
                if (m_SupportedPDVersion == SupportedPDMode.PDMODE_PD2)
                {
                    if ((srcpwrProfileCollec[i].supplyType == PowerSupplyType.Fixed_Supply) ||
                       (srcpwrProfileCollec[i].supplyType == PowerSupplyType.Battery_Supply) ||
                       (srcpwrProfileCollec[i].supplyType == PowerSupplyType.Variable_Supply)
                       )
                    {
                        pwrProfiles.Add(srcpwrProfileCollec[i]);
                    }
                }

                else pwrProfiles.Add(srcpwrProfileCollec[i]);
            }
        }


        /// <summary>
        /// Configure the sink
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            // Stays false for unsupported DUT types and for exceptions, so the caller sees a
            // failed configure in both cases.
            bool blnFlag = false;
            try
            {
                // Only sink-capable DUT types (consumer only, consumer/provider, DRD) run this
                // test. Others are marked Skip with the DUT type in the text and return false.
                if (ModuleHelper.DUTType == USBPDDeviceType.Consumer_Only || ModuleHelper.DUTType == USBPDDeviceType.Consumer_Provider ||
                    ModuleHelper.DUTType == USBPDDeviceType.DRD)
                {
                    // With IsFWImple the tester script is left to the base class, and true is
                    // returned whatever base.Configure reports. Otherwise the explicit two-pass
                    // message group is built.
                    if (IsFWImple)
                    {
                        blnFlag = true;
                        base.Configure();

                    }
                    else
                    {
                        // Tester communication stays off while the group is built and is switched
                        // back on in the finally block.
                        m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                        blnFlag = ConstructAfterPDCMessageGroup();
                    }
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Skip);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc($"This {ModuleHelper.DUTType.DeclaredName()} DUT type is not applicable for sink test case.");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            finally
            {
                // Runs on every path, including the skip and exception paths, so tester
                // communication is always re-enabled when Configure exits.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            return blnFlag;
        }

        #endregion

        #region Validate

        /// <summary>
        /// Validate the PDO transition for every supported PD mode
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            // Parent result node. Each validated mode adds one child node named after that mode's
            // test condition.
            TestCaseHelper.PDTestResult pdoTransitionResult = new TestCaseHelper.PDTestResult("Validate PDO Transition", "");
            try
            {
                // The same sink DUT-type filter as Configure. Other types get a Skip verdict on
                // the parent node.
                if (ModuleHelper.DUTType == USBPDDeviceType.Consumer_Only || ModuleHelper.DUTType == USBPDDeviceType.Consumer_Provider ||
                    ModuleHelper.DUTType == USBPDDeviceType.DRD)
                {
                    if (IsFWImple)
                    {
                        // Firmware mode waits longer for packets (400 for both settings) before
                        // the base validation reads the capture.
                        m_ObjConfHelp.MaxPktWaitTimeOut = 400;
                        m_ObjConfHelp.PacketReadWaitTimer_Sec = 400;
                    }
                    // base.Validate runs first; the stream service's message and AMS lists used
                    // below are read only after it returns.
                    base.Validate();

                    List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                    Dictionary<int, PDModeDetails> pdModeDetails = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                    // decData and the VIF-derived fields are refreshed once per Validate call,
                    // before any mode is checked, because the EPR check reads eprSupAsSnkStatus.
                    decData = new PDOElement();
                    UpdateVIF_Field();

                    // Modes are looked up by the key iMode, so the mode dictionary's keys are
                    // expected to run from 0 to Count-1. Without IsFWImple the loop adds no child
                    // nodes.
                    for (int iMode = 0; iMode < pdModeDetails.Count; iMode++)
                    {
                        if (IsFWImple)
                        {
                            TestCaseHelper.PDTestResult revTestResult = new TestCaseHelper.PDTestResult("", "");
                            // curSpecRev is set before the per-mode checks run, because #19 and
                            // #15/#16 read it to decide whether to act.
                            curSpecRev = pdModeDetails[iMode].rev;
                            List<PDMessage> msgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                            // Start and stop indexes bound this mode's AMS range and assertion
                            // packets within the shared capture. Each mode is checked only on its
                            // own slice.
                            m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(iMode, out int amsStartIndex, out int amsStopIndex, amsList);
                            m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iMode, out int pktStartIndex, out int pktStopIndex, msgList);

                            CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(msgList, pktStartIndex, pktStopIndex, amsList, amsStartIndex, amsStopIndex);
                            revTestResult.TestName = pdModeDetails[iMode].TestConditionName;
                            ValidatePDOTransition(revTestResult, objCurrentIterationDetail, pktStartIndex, pktStopIndex);
                            AddTestResult(pdoTransitionResult, revTestResult);
                        }
                    }
                }
                else
                {
                    pdoTransitionResult.UpdateTestResult(TestResult.Skip);
                    pdoTransitionResult.UpdateTestDesc("This DUT type is not applicable for this test case.");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return pdoTransitionResult;
        }

        /// <summary>
        /// Validate the Get_Sink_Cap response and the following power negotiation
        /// </summary>
        private void ValidatePDOTransition(TestCaseHelper.PDTestResult revTestResult, CurrentIterationDetails objCurrentIterationDetail, int testCondStartIndex, int testCondStopIndex)
        {
            // Creates fresh result objects for each mode, so verdicts from an earlier mode never
            // carry into this one.
            InitializeTestAssertions();
            try
            {
                int checkId = 1;
                // Check id 1 finds the Get_Sink_Cap AMS. Element 0 is the tester's request and
                // element 1 the UUT's reply.
                AtomicMessageSequence getSinkCapAMS = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, checkId, objCurrentIterationDetail, out _, out _, AMSName.GetSinkCapAMS);
                if (getSinkCapAMS != null)
                {
                    // One element or fewer means the UUT never answered. That failure is written
                    // on the mode node itself, not on #1.
                    if (getSinkCapAMS.ExpAMS.AmsElement.Count <= 1)
                    {
                        revTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to respond Get_Sink_Cap message");
                        revTestResult.UpdateTestResult(TestResult.Failed);
                    }
                    else
                    {
                        int sinkCapIndex = getSinkCapAMS.ExpAMS.AmsElement.Count > 1 ? getSinkCapAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex : -1;
                        PDMessage sinkCapPdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(sinkCapIndex);
                        // The reply must be a Sink_Cap sent by the UUT, not by the tester.
                        if (sinkCapPdMsg != null && sinkCapPdMsg.msgType == MsgType.Sink_Cap && !sinkCapPdMsg.IsTesterMsg)
                        {
                            valOneTestResult.MapPacketDetails(sinkCapPdMsg);
                            valOneTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} successfully respond to {MsgType.Get_Sink_Cap.DeclaredName()} message at protocol index {sinkCapPdMsg.ActualGlobalIndex}.");
                            valOneTestResult.UpdateTestResult(TestResult.Passed);

                            // The rest of the chain runs only after a valid Sink_Cap. It runs #19,
                            // then the first power negotiation (#2 through #23), then EPR entry
                            // (#15/#16).
                            ValidateGetSinkCapExtResponse_As19(objCurrentIterationDetail);
                            ValidateFirstSourceCap(objCurrentIterationDetail);
                            ValidateEPR_Mode_Sequence_Assertion_15_16(objCurrentIterationDetail);
                        }
                        else
                        {
                            valOneTestResult.UpdateTestResult(TestResult.Failed);
                            valOneTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to respond Get_Sink_Cap message.");
                        }
                    }
                }

                // Added in a fixed order. AddTestResult drops any result still at None, so
                // assertions never reached in this mode do not show up.
                AddTestResult(revTestResult, valOneTestResult);
                AddTestResult(revTestResult, valTwoTestResult);
                AddTestResult(revTestResult, valThreeTestResult);
                AddTestResult(revTestResult, valFourTestResult);
                AddTestResult(revTestResult, valFiveTestResult);
                AddTestResult(revTestResult, valSixTestResult);
                AddTestResult(revTestResult, valElevenTestResult);
                AddTestResult(revTestResult, valTwelveTestResult);
                AddTestResult(revTestResult, valFifteenTestResult);
                AddTestResult(revTestResult, sixteenTestResult);
                AddTestResult(revTestResult, seventeenTestResult);
                AddTestResult(revTestResult, eighteenTestResult);
                AddTestResult(revTestResult, nineteenTestResult);
                AddTestResult(revTestResult, twentyTestResult);
                AddTestResult(revTestResult, twentyOneTestResult);
                AddTestResult(revTestResult, twentyTwoTestResult);
                AddTestResult(revTestResult, twentyThreeTestResult);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Validate the first Source_Cap power negotiation and the following transition
        /// </summary>
        private void ValidateFirstSourceCap(CurrentIterationDetails currentIterationDetails)
        {
            // Check id 2 finds the power negotiation AMS. The element layout used below is [0]
            // tester Source_Cap, [1] UUT Request, [2] Accept.
            int checkId = 2;
            AtomicMessageSequence curAMS = m_ObjPD2Helper.FindAMSForCheckID(valTwoTestResult, checkId, currentIterationDetails, out _, out _, AMSName.PowerNegotiationAMS);
            if (curAMS == null)
            {
                valTwoTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to send SourceCap message");
                valTwoTestResult.UpdateTestResult(TestResult.Incomplete);
                return;
            }

            // One element or fewer means the UUT never sent the Request, which fails #2.
            if (curAMS.ExpAMS.AmsElement.Count <= 1)
            {
                valTwoTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to respond Source_Cap message.");
                valTwoTestResult.UpdateTestResult(TestResult.Failed);
                return;
            }

            // Problems on the tester side give Incomplete and problems on the UUT side give
            // Failed; this split holds throughout the method.
            int srcCapIndex = curAMS.ExpAMS.AmsElement.Count > 0 ? curAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex : -1;
            PDMessage srcCapPdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(srcCapIndex);
            if (srcCapPdMsg == null || srcCapPdMsg.msgType != MsgType.Source_Cap || !srcCapPdMsg.IsTesterMsg)
            {
                valTwoTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to send {MsgType.Source_Cap.DeclaredName()} message");
                valTwoTestResult.UpdateTestResult(TestResult.Incomplete);
                return;
            }

            int reqIndex = curAMS.ExpAMS.AmsElement.Count > 1 ? curAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex : -1;
            PDMessage reqPdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(reqIndex);
            // The second element must be a Request from the UUT. A tester message or any other
            // type fails #2 and names the AMS index.
            if (reqPdMsg == null || reqPdMsg.msgType != MsgType.Request || reqPdMsg.IsTesterMsg)
            {
                valTwoTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to respond {MsgType.Source_Cap.DeclaredName()} message at AMS index {curAMS.AmsIndex}.");
                valTwoTestResult.UpdateTestResult(TestResult.Failed);
                return;
            }

            valTwoTestResult.MapPacketDetails(reqPdMsg);
            valTwoTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} successfully respond to {MsgType.Source_Cap.DeclaredName()} message at protocol index {reqPdMsg.ActualGlobalIndex}.");
            valTwoTestResult.UpdateTestResult(TestResult.Passed);

            // With fewer than three elements there is no Accept to follow, so the method stops
            // after the Request verdict.
            if (curAMS.ExpAMS.AmsElement.Count < 3)
            {
                valTwoTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to send Accept message");
                valTwoTestResult.UpdateTestResult(TestResult.Incomplete);
                return;
            }

            PDOElement pdoReqCurrent = null;
            // The object position comes from the first request PDO. Validate_IsValid_Request
            // records #12 against the VIF sink power before the position is range-checked here.
            PDOElement objPosEle = reqPdMsg.PdoList[0].GetPDOElement(PDOEnum.ObjectPosition);
            Validate_IsValid_Request(valTwelveTestResult, srcCapPdMsg, reqPdMsg, objPosEle);
            int objPosVal = (int)objPosEle.ParamValue;
            // A position beyond the offered list copies #12's verdict and text into #2 and stops.
            // Otherwise indexing the Source_Cap would run past the list, for example position 4
            // against three PDOs.
            if (objPosVal > srcCapPdMsg.PdoList.Count)
            {
                valTwoTestResult.UpdateTestResult(valTwelveTestResult.TestResult);
                valTwoTestResult.UpdateTestDesc(valTwelveTestResult.TestDesc);
                return;
            }

            int acceptPktIndex = 0;
            // The first Request is expected to be answered by a tester Wait. This helper checks
            // the UUT's re-Request (#17/#18). It may replace curAMS with the AMS found after the
            // Wait, and sets acceptPktIndex from that AMS.
            bool isUutResponded = ValidateTSinkRequest_As17(reqPdMsg, currentIterationDetails, ref acceptPktIndex, ref curAMS);
            if (!isUutResponded)
            {
                // Without a re-Request the transition checks have nothing to measure, so all of
                // them are marked Skip in one call.
                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Skip, valThreeTestResult, valFourTestResult, valFiveTestResult, valSixTestResult, sixteenTestResult, valFifteenTestResult, valElevenTestResult);
                return;
            }

            PDMessage acceptPdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(acceptPktIndex);
            if (acceptPdMsg == null || acceptPdMsg.msgType != MsgType.Accept || !acceptPdMsg.IsTesterMsg)
            {
                valTwoTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to send Accept message");
                valTwoTestResult.UpdateTestResult(TestResult.Incomplete);
                return;
            }

            // The Request is re-read from the possibly replaced curAMS, so the following checks
            // use the latest Request while srcCapPdMsg stays the first Source_Cap.
            reqPdMsg = GetLatestRequestMsg(curAMS);
            objPosEle = reqPdMsg.PdoList[0].GetPDOElement(PDOEnum.ObjectPosition);
            objPosVal = (int)objPosEle.ParamValue;
            // pdoReqCurrent receives the requested current, or the operating power for a battery
            // PDO. supplyTypeEle is kept for NoNewPDOReqValidation.
            PDOElement supplyTypeEle = GetPdoRequestedCurrent(reqPdMsg, srcCapPdMsg, objPosVal, ref pdoReqCurrent);

            PDMessage prevReqMsg = null;
            double prevReqObjPos = -1;
            double currentReqObjPos = -1;
            // Compares this Request with an earlier one in the full capture. The earlier message
            // and both object positions come back through ref for the voltage and CV-mode checks.
            bool isNewPDORequested = m_ObjPD2Helper.CheckIsNewPDORequested(reqPdMsg, m_ObjPD2Helper.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList, ref prevReqMsg, ref prevReqObjPos, ref currentReqObjPos);

            double currentReqVoltage = 0;
            bool isChangeInVoltage = m_ObjPD2Helper.CheckChangesInVoltage(srcCapPdMsg, currentIterationDetails, prevReqMsg, currentReqObjPos, prevReqObjPos, ref currentReqVoltage);

            // GetPsRdyPdMessage already records the verdicts for a missing PS_RDY, so this method
            // simply returns.
            PDMessage psRdyPdMsg = GetPsRdyPdMessage(curAMS, currentIterationDetails, isNewPDORequested);
            if (psRdyPdMsg == null || psRdyPdMsg.msgType != MsgType.PSRDY || !psRdyPdMsg.IsTesterMsg)
            {
                return;
            }

            // Looks up the UUT's GoodCRC to the tester Accept. Its stop time is the time origin
            // for every later current and voltage window.
            PDMessage uutGoodCRCPdMsg = PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, MsgType.Accept, acceptPdMsg.ActualGlobalIndex, true, out _, out _);
            if (uutGoodCRCPdMsg == null || uutGoodCRCPdMsg.msgType != MsgType.GoodCRC || uutGoodCRCPdMsg.IsTesterMsg)
            {
                valTwoTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to send GoodCRC to Accept message");
                valTwoTestResult.UpdateTestResult(TestResult.Failed);
                return;
            }

            // Only a new PDO together with a voltage change takes the transition path (#3/#4, #20
            // to #22). Otherwise the contracted-current path (#5/#23) runs.
            if (isNewPDORequested & isChangeInVoltage)
            {
                bool isPPSInCVMode = CheckPPSInCVMode(currentReqObjPos, prevReqObjPos, reqPdMsg, prevReqMsg, srcCapPdMsg, uutGoodCRCPdMsg);
                NewPDOReqValidation(uutGoodCRCPdMsg, srcCapPdMsg, currentReqObjPos, currentReqVoltage, prevReqMsg, isPPSInCVMode, reqPdMsg, psRdyPdMsg);
            }
            else
            {
                NoNewPDOReqValidation(reqPdMsg, uutGoodCRCPdMsg, prevReqMsg, supplyTypeEle, isChangeInVoltage);
            }

            // #6 runs after either path, measuring 5 after PS_RDY.
            ValidateCurrentDrawnUUT_As6(valSixTestResult, curAMS, psRdyPdMsg, pdoReqCurrent, isNewPDORequested);
        }

        /// <summary>
        /// Compare the measured current against the requested PDO current
        /// </summary>
        private void ValidateCurrentDrawn_UUT(TestCaseHelper.PDTestResult valTestResult, PDOElement pdoReqCurrent, PDMessage psRdyPdMsg, double vBUSVoltage, double dObtainCrnt)
        {
            // Both application types apply the same rule and differ only in the branch taken. The
            // test fails when the absolute measured current exceeds the requested value plus 0.5.
            // For example, a 3 A request allows up to 3.5 A, so 3.6 A fails and 3.5 A passes.
            if (FWAppObj.FWHost.ApplicationType == AppType.PDCertAndPD20Val)
            {
                if (Math.Abs(dObtainCrnt) > pdoReqCurrent.DecValue + 0.5)
                {
                    // Logged on failure along with the voltage, so the debug log shows the
                    // conditions at the time of the measurement.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Compliance, $"PS.SNK.1 PSRDY message stop time:{psRdyPdMsg.dStopTime},voltage:{vBUSVoltage},Current:{dObtainCrnt}");
                    valTestResult.UpdateTestResult(TestResult.Failed);
                    valTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} is drawing current more than current PDO.The obtained current {dObtainCrnt.ToString("#0.######")}A.Protocol index #{psRdyPdMsg.ActualGlobalIndex}");
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Compliance, $"PS.SNK.1 PSRDY message stop time:{psRdyPdMsg.dStopTime},Measured Current:{dObtainCrnt},PDO Requested Current:{pdoReqCurrent.DecValue},{pdoReqCurrent.ParamValue}");
                    valTestResult.UpdateTestResult(TestResult.Passed);
                }
            }
            else
            {
                if (Math.Abs(dObtainCrnt) > pdoReqCurrent.DecValue + 0.5)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Compliance, $"PS.SNK.1 PSRDY message stop time:{psRdyPdMsg.dStopTime},voltage:{vBUSVoltage},Current:{dObtainCrnt}");
                    valTestResult.UpdateTestResult(TestResult.Failed);
                    valTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} is drawing current more than current PDO.The obtained current {dObtainCrnt.ToString("#0.######")}A.Protocol index #{psRdyPdMsg.ActualGlobalIndex}");
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Compliance, $"PS.SNK.1 PSRDY message stop time:{psRdyPdMsg.dStopTime},Measured Current:{dObtainCrnt},PDO Requested Current:{pdoReqCurrent.DecValue},{pdoReqCurrent.ParamValue}");
                    valTestResult.UpdateTestResult(TestResult.Passed);
                }
            }
        }

        /// <summary>
        /// Validation when a new PDO is requested
        /// </summary>
        private void NewPDOReqValidation(PDMessage uutGoodCRCPdMsg, PDMessage srcCapPdMsg, double currentReqObjPos, double currentReqVoltage,
            PDMessage prevReqMsg, bool isPPSInCVMode, PDMessage presentRequestPdMsg, PDMessage psRdyPdMsg)
        {
            try
            {
                // Reads the offered Source_Cap PDO at the new 1-based object position. Its raw
                // supply type follows the USB PD PDO encoding: 0 is fixed supply and goes to the
                // standby-current check, 3 is augmented and is split further by APDO type. Other
                // values run no check here.
                PDOElement supplyTypeEle = srcCapPdMsg.PdoList[(int)currentReqObjPos - 1].GetPDOElement(PDOEnum.PowerSupplyType);
                if (supplyTypeEle.ParamValue == 0)
                {
                    ValidateSnkStdby(valThreeTestResult, valFourTestResult, uutGoodCRCPdMsg, currentReqVoltage, psRdyPdMsg);
                }
                else if (supplyTypeEle.ParamValue == 3)
                {
                    PDOElement apdoTypeEle = srcCapPdMsg.PdoList[(int)currentReqObjPos - 1].GetPDOElement(PDOEnum.SPR_PPS_SupplyType);
                    PDOElement presentPdoCurrent = null;
                    PDOElement previousPdoCurrent = null;
                    double presentRequestedCurrent = 0;
                    double previousRequestCurrent = 0;

                    // When the lookup reports not found, both currents fall back to 0 before the
                    // PPS or AVS check runs.
                    bool isCurrentFound = GetPresent_PreviousCurrentOfPDO(presentRequestPdMsg, prevReqMsg, supplyTypeEle, ref presentPdoCurrent, ref previousPdoCurrent);
                    if (isCurrentFound)
                    {
                        presentRequestedCurrent = presentPdoCurrent.ParamValue;
                        previousRequestCurrent = previousPdoCurrent.ParamValue;
                    }
                    else
                    {
                        presentRequestedCurrent = 0;
                        previousRequestCurrent = 0;
                    }

                    // APDO type 0 goes to the PPS check and type 2 to the AVS check. Other APDO
                    // types add no verdict.
                    if (apdoTypeEle.ParamValue == 0)
                    {
                        ValidatePPSTransition(uutGoodCRCPdMsg, presentRequestedCurrent, isPPSInCVMode);
                    }
                    else if (apdoTypeEle.ParamValue == 2)
                    {
                        ValidateAVSTransition(currentReqVoltage, presentRequestedCurrent, previousRequestCurrent, valThreeTestResult, valFourTestResult, uutGoodCRCPdMsg, psRdyPdMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "NewPDOReqValidation()" + ex);
            }
        }

        #endregion

        /// <summary>
        /// Fuction to Initialize the test assertions
        /// </summary>
        private void InitializeTestAssertions()
        {
            try
            {
                // Each result carries a display name built from DeclaredName and its
                // TEST.PD.PS.SNK.1 assertion id, which is the id shown in the report.
                valOneTestResult = new TestCaseHelper.PDTestResult($"{MsgType.Get_Sink_Cap.DeclaredName()} response check", "TEST.PD.PS.SNK.1#1");

                valTwoTestResult = new TestCaseHelper.PDTestResult($"{OriginType.UUT.DeclaredName()} {MsgType.Request.DeclaredName()} message check", "TEST.PD.PS.SNK.1#2");

                valThreeTestResult = new TestCaseHelper.PDTestResult("tSnkStdby check", "TEST.PD.PS.SNK.1#3");

                valFourTestResult = new TestCaseHelper.PDTestResult("After tSrcTransition_Max iSnkStdby_Max check", "TEST.PD.PS.SNK.1#4");

                valFiveTestResult = new TestCaseHelper.PDTestResult("Contracted current level check", "TEST.PD.PS.SNK.1#5");

                valSixTestResult = new TestCaseHelper.PDTestResult("Current level check(5Sec)", "TEST.PD.PS.SNK.1#6");

                valTwelveTestResult = new TestCaseHelper.PDTestResult($"{OriginType.UUT.DeclaredName()} {MsgType.Request.DeclaredName()} PDO check", "TEST.PD.PS.SNK.1#12");

                valFifteenTestResult = new TestCaseHelper.PDTestResult($"{OriginType.UUT.DeclaredName()} EPR Mode check", "TEST.PD.PS.SNK.1#15");

                sixteenTestResult = new TestCaseHelper.PDTestResult($"{MsgType.Soft_Reset.DeclaredName()} check", "TEST.PD.PS.SNK.1#16");

                seventeenTestResult = new TestCaseHelper.PDTestResult("tSinkRequest timing Check", "TEST.PD.PS.SNK.1#17");

                eighteenTestResult = new TestCaseHelper.PDTestResult($"Resent {MsgType.Request.DeclaredName()} message check", "TEST.PD.PS.SNK.1#18");

                nineteenTestResult = new TestCaseHelper.PDTestResult($"{OriginType.UUT.DeclaredName()} {MsgType.Sink_Cap_Extended.DeclaredName()} message check", "TEST.PD.PS.SNK.1#19");

                // #20 and #23 share the display name tSnkNewPower check but have different ids.
                // #20 is written by the AVS small-step path, and #23 by the lowered-current path
                // of NoNewPDOReqValidation.
                twentyTestResult = new TestCaseHelper.PDTestResult("tSnkNewPower check", "TEST.PD.PS.SNK.1#20");

                twentyOneTestResult = new TestCaseHelper.PDTestResult($"AVS {OriginType.UUT.DeclaredName()} Current drawn check", "TEST.PD.PS.SNK.1#21");

                twentyTwoTestResult = new TestCaseHelper.PDTestResult($"PPS {OriginType.UUT.DeclaredName()} Current drawn check ", "TEST.PD.PS.SNK.1#22");

                twentyThreeTestResult = new TestCaseHelper.PDTestResult("tSnkNewPower check", "TEST.PD.PS.SNK.1#23");
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }

        /// <summary>
        /// Validate that the requested PDO is within the VIF PDP
        /// </summary>
        private void Validate_IsValid_Request(TestCaseHelper.PDTestResult valTweleTestResult, PDMessage srcCapPdMsg, PDMessage reqPdMsg, PDOElement objPos)
        {
            try
            {
                // Missing PDO lists or an empty Request fail #12 before any lookup.
                if (srcCapPdMsg.PdoList == null || reqPdMsg.PdoList == null || reqPdMsg.PdoList.Count == 0)
                {
                    valTweleTestResult.UpdateTestDesc("Invalid Source/Request PD Message.");
                    valTweleTestResult.UpdateTestResult(TestResult.Failed);
                    return;
                }

                bool isOutOfRange = false;
                // The sink's VIF PD_Power_as_Sink value is the limit that every requested power is
                // compared with. If the field is absent, #12 fails.
                VIFElementClass vifPdpElement = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PD_Power_as_Sink);
                if (vifPdpElement == null)
                {
                    valTweleTestResult.UpdateTestDesc($"{USB_PD_Module_C2_Enums.PD_Power_as_Sink.DeclaredName()} VIF field not found.");
                    valTweleTestResult.UpdateTestResult(TestResult.Failed);
                    valTweleTestResult.MapPacketDetails(reqPdMsg);
                    return;
                }

                uint maxPDP = vifPdpElement.SpecVal;
                // Object positions are 1-based, so position 2 selects PdoList[1]. A position past
                // the end fails #12 as invalid.
                int pdoIndex = (int)objPos.DecValue - 1;
                if (pdoIndex >= srcCapPdMsg.PdoList.Count)
                {
                    valTweleTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} Invalid Object Position.");
                    valTweleTestResult.UpdateTestResult(TestResult.Failed);
                    valTweleTestResult.MapPacketDetails(reqPdMsg);
                    return;
                }

                PDOData srcPdoData = srcCapPdMsg.PdoList[pdoIndex];
                PDOElement reqCurrentEle = reqPdMsg.PdoList[0].GetPDOElement(PDOEnum.MaxOperatingCurrent);
                PDOElement supplyTypeEle = srcPdoData.GetPDOElement(PDOEnum.PowerSupplyType);
                // A source PDO with no supply type element counts as out of range.
                if (supplyTypeEle == null)
                {
                    isOutOfRange = true;
                }
                else
                {
                    PowerSupplyType supplyType = (PowerSupplyType)(int)supplyTypeEle.ParamValue;
                    switch (supplyType)
                    {
                        // Fixed and variable supplies compare the absolute value of requested max
                        // current times offered voltage with maxPDP. For example, 2 × 20 = 40
                        // fails a maxPDP of 30, while 3 × 9 = 27 passes.
                        case PowerSupplyType.Fixed_Supply:
                        case PowerSupplyType.Variable_Supply:
                            PDOElement voltageEle = srcPdoData.GetPDOElement(PDOEnum.Voltage);
                            if (voltageEle == null || reqCurrentEle == null)
                            {
                                isOutOfRange = true;
                            }
                            else
                            {
                                double reqPower = Math.Abs(reqCurrentEle.DecValue * voltageEle.DecValue);
                                isOutOfRange = reqPower > maxPDP;
                            }
                            break;
                        // Battery supplies compare the source PDO's own operating power element
                        // with maxPDP. A missing element counts as out of range.
                        case PowerSupplyType.Battery_Supply:
                            PDOElement powerEle = srcPdoData.GetPDOElement(PDOEnum.OperatingPower);
                            if (powerEle == null)
                            {
                                isOutOfRange = true;
                            }
                            else
                            {
                                isOutOfRange = powerEle.DecValue > maxPDP;
                            }
                            break;
                        // APDO requests go to ValidateAPDORequest, whose true result also means
                        // out of range.
                        case PowerSupplyType.Progrmbl_Power_Supply:
                            isOutOfRange = ValidateAPDORequest(reqPdMsg, srcPdoData, maxPDP);
                            break;
                    }
                }

                // A supply type not handled by the switch leaves isOutOfRange false and passes.
                if (isOutOfRange)
                {
                    valTweleTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} {reqPdMsg.msgType.DeclaredName()} Message PDO value is not within the range of VIF {MsgType.Sink_Cap_Extended.DeclaredName()} PDP. {UsbPDHelper.PacketDesc}{reqPdMsg.ActualGlobalIndex}");
                    valTweleTestResult.UpdateTestResult(TestResult.Failed);
                }
                else
                {
                    valTweleTestResult.UpdateTestResult(TestResult.Passed);
                }
                valTweleTestResult.MapPacketDetails(reqPdMsg);
            }
            catch (Exception ex)
            {
                // An exception is logged and also fails #12 with the exception message, mapped to
                // the Request when there is one.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                if (valTweleTestResult != null)
                {
                    valTweleTestResult.UpdateTestDesc("Exception occurred while validating Request PD Message. " + ex.Message);
                    valTweleTestResult.UpdateTestResult(TestResult.Failed);
                    if (reqPdMsg != null)
                    {
                        valTweleTestResult.MapPacketDetails(reqPdMsg);
                    }
                }
            }
        }

        #region Validate_EPR_Mode
        /// <summary>
        /// Validate the EPR mode entry initiated by the UUT
        /// </summary>
        public void ValidateEPR_Mode_Sequence_Assertion_15_16(CurrentIterationDetails objCurrentIterationDetail)
        {
            try
            {
                // The helper decides from the VIF EPRSupportedAsSink status whether the EPR
                // assertions apply. The checks themselves act only on revision 3.1.
                bool isAssertionRequired = ModuleHelper.TryGetVIFElementStatus_New(eprSupAsSnkStatus, sixteenTestResult, USB_PD_Module_C2_Enums.EPRSupportedAsSink, true);

                if (curSpecRev == PD_Spec_Revision.RevisionThreeDotOne)
                {
                    if (isAssertionRequired)
                    {
                        //CBIT of EPRIndicator, Message type=EPR, data object is Enter
                        GetDesiredAMS_Param getAmsParam = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.EPRModeEnterAMS, SOP_TYPE.SOP, false, false, false);
                        // Looks for an EPRModeEnterAMS on SOP within this mode's AMS range.
                        AtomicMessageSequence objEPRMode = m_ObjPD2Helper.GetDesiredAMS(getAmsParam);

                        string testResultMsg = $"{OriginType.UUT.DeclaredName()} didn't initiated the {AMSName.EPRModeEnterAMS.DeclaredName()} AMS and VIF field is {USB_PD_Module_C2_Enums.EPRSupportedAsSink.DeclaredName()} set to {eprSupAsSnkStatus?.DeclaredName()}. ";
                        // With EPR support enabled, the UUT must start the entry itself. In that
                        // case #15 checks its fields and passes, and #16 looks for the Soft_Reset
                        // that follows. If no such AMS is found, #15 fails and #16 is skipped.
                        if (eprSupAsSnkStatus == Status.Enabled)
                        {
                            if (objEPRMode != null && objEPRMode.m_AMSName == AMSName.EPRModeEnterAMS && objEPRMode.BIsTesterInit == false)
                            {
                                m_ObjPD2Helper.EPREnterFieldsValidation(valFifteenTestResult, objEPRMode);
                                valFifteenTestResult.UpdateTestResult(TestResult.Passed);

                                Validate_SoftReset_Assertion_16(objCurrentIterationDetail, sixteenTestResult);

                            }
                            else
                            {
                                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, valFifteenTestResult);
                                sixteenTestResult.UpdateTestResult(TestResult.Skip);
                                sixteenTestResult.UpdateTestDesc(testResultMsg);
                            }
                        }
                        else
                        {
                            // With EPR support not enabled, the entry is not expected. Finding no
                            // AMS passes #16 and finding one fails it, and #15 then copies #16's
                            // verdict.
                            if (objEPRMode == null)
                            {
                                sixteenTestResult.UpdateTestResult(TestResult.Passed);
                                sixteenTestResult.UpdateTestDesc(testResultMsg);
                            }
                            else
                            {
                                sixteenTestResult.UpdateTestResult(TestResult.Failed);
                                sixteenTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} initiated the {AMSName.EPRModeEnterAMS.DeclaredName()} AMS and VIF field is {USB_PD_Module_C2_Enums.EPRSupportedAsSink.DeclaredName()} set to {eprSupAsSnkStatus?.DeclaredName()} at AMS index {objEPRMode.AmsIndex}. ");
                            }
                            valFifteenTestResult.UpdateTestResult(sixteenTestResult.TestResult);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }
        #region Update VIF Field levels - EPR As sink

        public void UpdateVIF_Field()
        {
            try
            {
                // A null VIF status is replaced with NotAvailabe, so later comparisons always see
                // a value.
                eprSupAsSnkStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS()
                    .GetStaticPortElement(USB_PD_Module_C2_Enums.EPRSupportedAsSink) ?? Status.NotAvailabe;
                Dictionary<int, VIFComplexType> snkPDODict = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetSinkPDO();
                List<double> vifCurrents = new List<double>();

                // Sink PDOs without a SinkReqOpeCur_PDO element add nothing to the list.
                if (snkPDODict != null && snkPDODict.Count > 0)
                {
                    foreach (var pdo_SinkPDO in snkPDODict)
                    {
                        VIFElementClass vifOperatingCurrent = pdo_SinkPDO.Value.GetVifElement(USB_PD_Module_C2_Enums.SinkReqOpeCur_PDO);

                        if (vifOperatingCurrent != null)
                            vifCurrents.Add(vifOperatingCurrent.DecodedVal);
                    }

                }

                // For example, VIF currents of 3 and 5 give 5. If the largest value is 0, the
                // C2_EPR_Tolerance_Current limit is used instead.
                maxVIFCurrent = vifCurrents.Max() > 0 ? vifCurrents.Max() : PDSpecLimits.C2_EPR_Tolerance_Current;

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        #endregion

        private void Validate_SoftReset_Assertion_16(CurrentIterationDetails objCurrentIterationDetail, TestCaseHelper.PDTestResult objAssertion16)
        {
            try
            {
                bool isContinueValidation = false;
                bool isSuccesfulValidation = false;
                bool isFail = false;
                // Grows by one for each EPR entry AMS found and is passed to GetDesiredAMS on the
                // next call.
                int eprModeCounts = 0;

                //Find each EPR_Mode procedure
                for (int iAms = objCurrentIterationDetail.iStAmsList; iAms < objCurrentIterationDetail.iSPAmsList; iAms++)
                {
                    GetDesiredAMS_Param getAmsParam = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.EPRModeEnterAMS, SOP_TYPE.SOP, false, false, false);
                    AtomicMessageSequence eprModeAMS = m_ObjPD2Helper.GetDesiredAMS(getAmsParam, false, eprModeCounts);
                    if (eprModeAMS != null)
                    {
                        eprModeCounts += 1;
                        // Element 1 is the response to the entry. An index of 0 or below is
                        // treated as no response.
                        PDMessage eprModeResponseMsg = eprModeAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex > 0 ? m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(eprModeAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex) : null;
                        // The response must be a tester EPR_Mode whose secondary type equals 170
                        // in this comparison. Anything else marks #16 Incomplete and stops the
                        // loop.
                        if (eprModeResponseMsg != null && eprModeResponseMsg.msgType == MsgType.EPR_Mode && (int)eprModeResponseMsg.msgTypeSec == 170 && eprModeResponseMsg.IsTesterMsg)
                        {
                            string msgDataObjValErr = $"{OriginType.Tester.DeclaredName()} sent the {eprModeResponseMsg.msgTypeSec.DeclaredName()} with {PDOEnum.DataObject.DeclaredName()} element value {decData.ParamValue} at protocol index {eprModeResponseMsg.ActualGlobalIndex}.";

                            isContinueValidation = UsbPDHelper.TryGetPayloadMsgElement(eprModeResponseMsg.PdoList, PDOEnum.DataObject, out decData);
                            // Only a DataObject value of 4 leads to the Soft_Reset check. Any
                            // other value, or a missing element, marks #16 Incomplete and stops
                            // the loop.
                            if (isContinueValidation && decData.ParamValue == 4)
                            {
                                isSuccesfulValidation = ValidateSoftReset_message(objAssertion16, objCurrentIterationDetail, eprModeResponseMsg, ref isFail);
                            }
                            else
                            {
                                objAssertion16.UpdateTestResult(TestResult.Incomplete);
                                objAssertion16.UpdateTestDesc(msgDataObjValErr);
                                break;
                            }
                        }
                        else
                        {
                            objAssertion16.UpdateTestResult(TestResult.Incomplete);
                            objAssertion16.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to send the {MsgType.EPR_Mode.DeclaredName()} {MsgTypeSec.EPR_Enter.DeclaredName()} message.");
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                //Soft_Reset message is not sent by the UUT
                if (!isSuccesfulValidation & isFail)
                {
                    objAssertion16.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to send the {MsgType.Soft_Reset.DeclaredName()} message.");
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name}{ex}");
            }
        }

        /// <summary>
        /// Validate Soft reset message
        /// </summary>
        /// <param name="objAssertion16"></param>
        /// <param name="objCurrentIterationDetail"></param>
        /// <param name="eprModeResponseMsg"></param>
        /// <param name="isUUTFail"></param>
        /// <returns></returns>
        private bool ValidateSoftReset_message(TestCaseHelper.PDTestResult objAssertion16, CurrentIterationDetails objCurrentIterationDetail, PDMessage eprModeResponseMsg, ref bool isUUTFail)
        {
            bool isSoftRst = false;
            try
            {
                //Find the AMS that follows the EPR_Mode response.
                AtomicMessageSequence softResetAMS = objCurrentIterationDetail.amsList.GetNextAMS(eprModeResponseMsg.ActualGlobalIndex);
                if (softResetAMS != null && softResetAMS.m_AMSName == AMSName.SoftResetAMS && softResetAMS.BIsTesterInit == false)
                {
                    // Element 0 of that AMS must be a Soft_Reset from the UUT. An index of 0 or
                    // below counts as absent.
                    PDMessage softRstPdMsg = softResetAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex > 0 ? m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(softResetAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex) : null;
                    if (softRstPdMsg != null && softRstPdMsg.msgType == MsgType.Soft_Reset && softRstPdMsg.IsTesterMsg == false)
                    {
                        isSoftRst = true;
                        objAssertion16.UpdateTestResult(TestResult.Passed);

                        // The Soft_Reset's index is added to the helper's IgnoreList with
                        // NoConsideration as soon as #16 passes.
                        ComValIgnMod objcommval = new ComValIgnMod(softRstPdMsg.ActualGlobalIndex, false, CommonValTypeEn.NoConsideration, false, null, false,
                                                                        AMSName.NoAMS, MsgType.Soft_Reset, VDM_CMD.NULL, VDM_CMD_Type.Reserved);
                        m_ObjPD2Helper.IgnoreList.Add(objcommval);
                    }
                    else
                    {
                        // The ref flag is only ever set to true here and never cleared, so one
                        // failed entry marks the whole loop as failed.
                        objAssertion16.UpdateTestResult(TestResult.Failed);
                        isUUTFail = true;
                    }
                }
                else
                {
                    objAssertion16.UpdateTestResult(TestResult.Failed);
                    isUUTFail = true;
                }


            }
            catch (Exception ex)
            {
                var methodName = MethodBase.GetCurrentMethod().Name;
                PDValidationHelper.LogExceptionIntoDebugLogger($"{methodName}{ex}");
            }
            return isSoftRst;
        }

        #endregion

        #region Validate Tsink Request new
        private bool ValidateTSinkRequest_As17(PDMessage reqPdMsg, CurrentIterationDetails objCurrentIterationDetail, ref int acceptPktIndex, ref AtomicMessageSequence currentAMS)
        {
            // Despite its name, the return value carries the responded flag from
            // ValidateSourceCap_As18 or Validate_tSinkRequest. The caller reads true as a UUT
            // re-Request after the Wait.
            bool isUutDetach = false;
            PDMessage pdWaitMsg = null;
            try
            {
                CClineStreamerData objCClineStreamer = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA;

                // The Request's AMS is also passed to CheckDetach and Validate_tSinkRequest later
                // on.
                AtomicMessageSequence requestAMS = objCurrentIterationDetail.amsList.GetAMSForMsg(reqPdMsg.ActualGlobalIndex, false);//find the request ams first and it helps to find detach ams..
                // Before any verdict, an IgnoreList entry of type TCsPostCheck is added for the
                // request AMS's name.
                ComValIgnMod objcommval = new ComValIgnMod(-1, true, CommonValTypeEn.TCsPostCheck, false, null, false,
                                                            requestAMS.m_AMSName, MsgType.Invalid, VDM_CMD.NULL, VDM_CMD_Type.Reserved);
                m_ObjPD2Helper.IgnoreList.Add(objcommval);

                ValidateMsgSeq validateRequest = new ValidateMsgSeq(MsgType.Request, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Request);
                int responseIndex = 0;
                //Response after request message, get the index of wait command if it exists
                PDMessage findWaitMsg = m_ObjPD2Helper.objHelper.GetPDMsgResponseFromList(objCurrentIterationDetail.msgList,
                    reqPdMsg.ActualGlobalIndex + 1, validateRequest, out responseIndex, true, true);

                //Wait indication sent by the tester
                if (findWaitMsg != null && findWaitMsg.msgType == MsgType.Wait && findWaitMsg.IsTesterMsg)
                {
                    string waitRespMsg = $"{OriginType.UUT.DeclaredName()} did not responded with {MsgType.Request.DeclaredName()} message in response to the {findWaitMsg.msgType.DeclaredName()} message within {PDSpecLimits.tSinkRequest} ms at protocol index {findWaitMsg.ActualGlobalIndex}.";

                    AtomicMessageSequence amsAfterWaitMsg = null;
                    if (GetAMSAfterWaitMessage(objCurrentIterationDetail, findWaitMsg, ref amsAfterWaitMsg))
                    {
                        // The caller's curAMS is replaced by the AMS found after the Wait, so its
                        // later lookups of Request, Accept and PS_RDY use that AMS.
                        currentAMS = amsAfterWaitMsg;
                        // pdWaitMsg here holds element 0 of the AMS after the Wait, not the Wait
                        // itself. An index of 0 or below yields null.
                        int index = amsAfterWaitMsg.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        pdWaitMsg = index > 0 ? objCClineStreamer.GetMessageFromTotallist(index) : null;
                        int fsmTransitionIndex = 0;
                        bool isUUTDetached = m_ObjPD2Helper.CheckDetach(objCurrentIterationDetail, requestAMS, ref fsmTransitionIndex);


                        // A plain power negotiation means the source offered again. #17 passes
                        // with the no-response text and #18 checks the Source_Cap and Request
                        // pair. An extended-wait request AMS goes to the timing check instead.
                        switch (amsAfterWaitMsg.m_AMSName)
                        {
                            case AMSName.PowerNegotiationAMS:
                                seventeenTestResult.UpdateTestResult(TestResult.Passed);
                                seventeenTestResult.UpdateTestDesc(waitRespMsg);
                                isUutDetach = ValidateSourceCap_As18(objCurrentIterationDetail, findWaitMsg, pdWaitMsg, objCClineStreamer, isUUTDetached, ref acceptPktIndex);
                                break;
                            case AMSName.RequestAMS_ExtendedWaitTime:
                                isUutDetach = Validate_tSinkRequest(objCurrentIterationDetail, pdWaitMsg, findWaitMsg, amsAfterWaitMsg, requestAMS, objCClineStreamer, waitRespMsg, isUUTDetached, fsmTransitionIndex, ref acceptPktIndex);
                                break;
                            default:
                                seventeenTestResult.UpdateTestResult(TestResult.Passed);
                                seventeenTestResult.UpdateTestDesc(waitRespMsg);
                                isUutDetach = ValidateSourceCap_As18(objCurrentIterationDetail, findWaitMsg, pdWaitMsg, objCClineStreamer, isUUTDetached, ref acceptPktIndex);
                                break;
                        }
                    }
                    else
                    {
                        // No AMS after the Wait fails both #17 and #18 and returns false.
                        seventeenTestResult.UpdateTestDesc($"Kindly check the capture and confirm failure.");
                        m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, seventeenTestResult, eighteenTestResult);
                    }
                }
                else
                {
                    seventeenTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to sent {MsgType.Wait.DeclaredName()} message at protocol index {reqPdMsg.ActualGlobalIndex}.");
                    seventeenTestResult.UpdateTestResult(TestResult.Incomplete);
                    eighteenTestResult.UpdateTestResult(TestResult.Skip);

                }


            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                seventeenTestResult.UpdateTestDesc($"Kindly check the capture and confirm failure.");
                seventeenTestResult.UpdateTestResult(TestResult.Failed);

            }

            return isUutDetach;
        }

        private bool GetAMSAfterWaitMessage(CurrentIterationDetails objCurrentIterationDetail, PDMessage pdWaitMsg, ref AtomicMessageSequence amsAfterWaitMsg)
        {
            bool isAMSExists;
            try
            {
                int waitMsgIndex = pdWaitMsg.ActualGlobalIndex;
                // Only the first Detach after the Wait bounds the search; with no Detach the
                // search is unbounded.
                PDMessage detachMsg = objCurrentIterationDetail.msgList.Find(x => x.msgType == MsgType.Detach && x.ActualGlobalIndex > waitMsgIndex);
                // Finds the first AMS of either name that starts after the Wait and, if a Detach
                // exists, ends at or before it. For example, a Wait at 40 and a Detach at 90
                // accept an AMS spanning 50 to 60 but not one spanning 95 to 100.
                amsAfterWaitMsg = objCurrentIterationDetail.amsList.Find
                    (x => (x.m_AMSName == AMSName.RequestAMS_ExtendedWaitTime || x.m_AMSName == AMSName.PowerNegotiationAMS) &&
                    x.GlobalStIndex > pdWaitMsg.ActualGlobalIndex && (detachMsg == null || x.GlobalSpIndex <= detachMsg.ActualGlobalIndex));
                isAMSExists = amsAfterWaitMsg != null;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                amsAfterWaitMsg = null;
                isAMSExists = false;
            }

            return isAMSExists;
        }

        private bool ValidateSourceCap_As18(CurrentIterationDetails objCurrentIterationDetail, PDMessage pdWaitMsg, PDMessage pdMsgAfterWait, CClineStreamerData objCClineStreamer, bool isUutDetach, ref int acceptPktIndex)
        {
            bool isUUTResponded = false;
            double execTimeAfterWaitMsg = 0;

            try
            {
                // The gap runs from the Wait's end to the start of the given message after the
                // Wait, or to the next message in the list when none is given. With neither, the
                // start time is 0.
                PDMessage pdMsg = pdMsgAfterWait == null ?
                    objCurrentIterationDetail.msgList.GetNextPDMessage(pdWaitMsg.ActualGlobalIndex + 1) : null;
                execTimeAfterWaitMsg = pdMsg != null ? pdMsg.dStartTime : pdMsgAfterWait != null ? pdMsgAfterWait.dStartTime : 0;
                double diffTimeSecfromWaitMsg = execTimeAfterWaitMsg - pdWaitMsg.dStopTime;

                // Only a gap of at least tCtsInfinite counts as the source restarting negotiation.
                // A shorter gap marks #18 Failed when a detach was reported, and Skip otherwise.
                if (diffTimeSecfromWaitMsg >= 0 && diffTimeSecfromWaitMsg >= PDSpecLimits.tCtsInfinite)
                {
                    // The next PowerNegotiationAMS after the Wait must hold a tester Source_Cap
                    // and a UUT Request. Only then is acceptPktIndex set from that AMS's Accept
                    // and true returned.
                    AtomicMessageSequence nextPowerNegotiation = objCurrentIterationDetail.amsList.GetNextAvailableAms(AMSName.PowerNegotiationAMS, pdWaitMsg.ActualGlobalIndex);
                    int iPdMsg = nextPowerNegotiation != null ? nextPowerNegotiation.ExpAMS.GetObtIndex(MsgType.Source_Cap, out _) : 0;
                    PDMessage srcCap = iPdMsg > 0 ? objCClineStreamer.GetMessageFromTotallist(iPdMsg) : null;
                    if (srcCap != null && srcCap.msgType == MsgType.Source_Cap && srcCap.IsTesterMsg)
                    {
                        int respPosition = nextPowerNegotiation != null ? nextPowerNegotiation.ExpAMS.GetObtIndex(MsgType.Request, out _) : 0;
                        PDMessage reqMsg = respPosition > 0 ? objCClineStreamer.GetMessageFromTotallist(respPosition) : null;
                        if (reqMsg != null && reqMsg.msgType == MsgType.Request && !reqMsg.IsTesterMsg)
                        {
                            acceptPktIndex = nextPowerNegotiation.ExpAMS.GetObtIndex(MsgType.Accept, out _);
                            eighteenTestResult.UpdateTestResult(TestResult.Passed);
                            eighteenTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} responded with {reqMsg.msgType.DeclaredName()} at protocol index {reqMsg.ActualGlobalIndex}.");
                            isUUTResponded = true;
                        }
                        else
                        {
                            eighteenTestResult.UpdateTestResult(TestResult.Failed);
                            eighteenTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} didn't sent the {MsgType.Request.DeclaredName()} message at protocol index {srcCap.ActualGlobalIndex}.");
                        }
                    }
                    else
                    {
                        eighteenTestResult.UpdateTestResult(TestResult.Incomplete);
                        eighteenTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} didn't sent the {MsgType.Source_Cap.DeclaredName()} message.");
                    }

                }
                else
                {
                    eighteenTestResult.UpdateTestResult(isUutDetach ? TestResult.Failed : TestResult.Skip);
                    eighteenTestResult.UpdateTestDesc(isUutDetach ? $"Kindly check the capture and confirm failure." : "");
                }


            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                eighteenTestResult.UpdateTestDesc($"Kindly check the capture and confirm failure.");
                eighteenTestResult.UpdateTestResult(TestResult.Failed);

            }

            return isUUTResponded;
        }



        private bool Validate_tSinkRequest(CurrentIterationDetails objCurrentIterationDetail, PDMessage pdMsgAfterWait, PDMessage pdWaitMsg,
            AtomicMessageSequence amsAfterWaitMsg, AtomicMessageSequence skipAMS, CClineStreamerData objCClineStreamer,
            string testResultDesc, bool isUutDetach, int fsmTransitionIndex, ref int acceptPktIndex)
        {
            bool isUutResponded = false;

            try
            {
                // pdMsgAfterWait is element 0 of the extended-wait AMS. It counts as a response
                // only when it is a Request from the UUT.
                bool isUutRespondedAfterWaitMsg = pdMsgAfterWait != null && pdMsgAfterWait.msgType == MsgType.Request && pdMsgAfterWait.IsTesterMsg == false;
                if (isUutRespondedAfterWaitMsg && isUutDetach)
                {
                    // A reported detach is ignored when the FSM transition index comes after the
                    // Request. For example, a Request at 120 with the transition at 130 clears the
                    // flag, while a transition at 110 keeps it.
                    isUutDetach = fsmTransitionIndex > pdMsgAfterWait.ActualGlobalIndex ? false : true;
                }

                isUutResponded = !isUutDetach & isUutRespondedAfterWaitMsg;
                if (isUutResponded)
                {
                    // Converts the gap to milliseconds. A Wait ending at 1.000 and a Request
                    // starting at 1.020 give 20 ms, which is compared with tSinkRequest.
                    double respTimeDiff = (pdMsgAfterWait.dStartTime - pdWaitMsg.dStopTime) * Thousand;
                    bool isRespTimeDiffWithinLimit = respTimeDiff >= 0 && respTimeDiff <= tSinkRequest;
                    seventeenTestResult.UpdateTestResult(isRespTimeDiffWithinLimit ? TestResult.Failed : TestResult.Passed);
                    // acceptPktIndex comes from the extended-wait AMS, and #18 takes #17's
                    // verdict.
                    acceptPktIndex = amsAfterWaitMsg.ExpAMS.GetObtIndex(MsgType.Accept, out _);
                    eighteenTestResult.UpdateTestResult(seventeenTestResult.TestResult);
                    seventeenTestResult.UpdateTestDesc($"Time difference between the {pdWaitMsg.msgType.DeclaredName()} and {pdMsgAfterWait.msgType.DeclaredName()} messages is {Math.Round(respTimeDiff, 5)} ms and expected time is {tSinkRequest} ms at protocol index {pdWaitMsg.ActualGlobalIndex}.");
                }
                else
                {
                    // Without a usable response, #17 passes with the caller's text, and the
                    // Source_Cap path decides #18 and the return value.
                    seventeenTestResult.UpdateTestResult(TestResult.Passed);
                    seventeenTestResult.UpdateTestDesc(testResultDesc);
                    isUutResponded = ValidateSourceCap_As18(objCurrentIterationDetail, pdWaitMsg, pdMsgAfterWait, objCClineStreamer, isUutDetach, ref acceptPktIndex);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                seventeenTestResult.UpdateTestDesc($"Kindly check the capture and confirm failure.");
                m_ObjPD2Helper.updatePDTestResult_usingParams(TestResult.Failed, seventeenTestResult, eighteenTestResult);
            }

            return isUutResponded;
        }

        #endregion

        private void ValidateGetSinkCapExtResponse_As19(CurrentIterationDetails objCurrentIterationDetails)
        {
            int checkId = 7;
            try
            {
                // Acts only on revision 3.1. For other revisions #19 gets no verdict from this
                // method.
                if (curSpecRev == PD_Spec_Revision.RevisionThreeDotOne)
                {
                    // Check id 7 finds the Get_Sink_Cap_Extended AMS. Element 0 must be the
                    // tester's Get_Sink_Cap_Extended and element 1 the UUT's Sink_Cap_Extended.
                    AtomicMessageSequence objAMS = m_ObjPD2Helper.FindAMSForCheckID(nineteenTestResult, checkId,
                        objCurrentIterationDetails, out _, out _, AMSName.GetSinkCapExtAMS);

                    if (objAMS == null)
                    {
                        nineteenTestResult.UpdateTestResult(TestResult.Incomplete);
                        nineteenTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to sent {AMSName.GetSinkCapExtAMS.DeclaredName()} AMS.");
                        return;
                    }

                    //Get_Sink_Cap_Extended
                    bool isMsgPresent = m_ObjPD2Helper.IsAMSElementPresentCheck(objAMS, 0, nineteenTestResult, new ValidateMsgSeq(MsgType.Get_Sink_Cap_Extended, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Request), out PDMessage smExtMsg, false);
                    // When IsAMSElementPresentCheck returns false, this method sets nothing
                    // further; the helper is given nineteenTestResult for that case.
                    if (isMsgPresent)
                    {
                        if (smExtMsg != null && smExtMsg.msgType == MsgType.Get_Sink_Cap_Extended && smExtMsg.IsTesterMsg)
                        {
                            //Sink_Cap_Extended
                            isMsgPresent = m_ObjPD2Helper.IsAMSElementPresentCheck(objAMS, 1, nineteenTestResult, new ValidateMsgSeq(MsgType.Sink_Cap_Extended, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Request), out PDMessage smCapExt, false);

                            if (isMsgPresent)
                            {
                                if (smCapExt != null && smCapExt.msgType == MsgType.Sink_Cap_Extended && smCapExt.IsTesterMsg == false)
                                {
                                    nineteenTestResult.UpdateTestResult(TestResult.Passed);
                                }
                                else
                                {
                                    nineteenTestResult.UpdateTestResult(TestResult.Failed);
                                    nineteenTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to sent {MsgType.Sink_Cap_Extended.DeclaredName()} message at protocol index {smExtMsg.ActualGlobalIndex}.");
                                }
                            }
                        }
                        else
                        {
                            nineteenTestResult.UpdateTestResult(TestResult.Incomplete);
                            nineteenTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to sent {MsgType.Get_Sink_Cap_Extended.DeclaredName()} message.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                nineteenTestResult.UpdateTestResult(TestResult.Failed);
                nineteenTestResult.UpdateTestDesc($"Kindly check the capture and confirm failure.");
                PDValidationHelper.LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name}: {ex}");
            }
        }


        private bool ValidateAPDORequest(PDMessage reqPdMsg, PDOData uutReqPdoData, uint maxPDP)
        {
            // Returns true when the APDO request is out of range or cannot be checked, matching
            // isOutOfRange at the caller. An exception leaves it false.
            bool isCorrect = false;
            try
            {
                PDOElement ppsSupplyTypeVal = uutReqPdoData.GetPDOElement(PDOEnum.SPR_PPS_SupplyType);
                if (ppsSupplyTypeVal == null)
                {
                    return true;
                }

                ProgrammablePowerSupplyType vSupplyVal = (ProgrammablePowerSupplyType)(int)ppsSupplyTypeVal.ParamValue;
                switch (vSupplyVal)
                {
                    // AVS and PPS use the same rule once the VIF marks the type as supported: the
                    // request's output voltage times max operating current must not exceed maxPDP.
                    // For example, 20 × 3 = 60 is out of range for a limit of 45.
                    case ProgrammablePowerSupplyType.SPR_AVS:
                        if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.SPR_AVS_Supp) == Status.NotSupported)
                        {
                            isCorrect = true;
                        }
                        else
                        {
                            PDOElement outputVoltageEle = reqPdMsg.PdoList[0].GetPDOElement(PDOEnum.OutputVoltage);
                            PDOElement operatingCurrentEle = reqPdMsg.PdoList[0].GetPDOElement(PDOEnum.MaxOperatingCurrent);
                            if (outputVoltageEle == null || operatingCurrentEle == null)
                            {
                                isCorrect = true;
                            }
                            else
                            {
                                double outputPower = outputVoltageEle.DecValue * operatingCurrentEle.DecValue;

                                isCorrect = outputPower > maxPDP;
                            }
                        }
                        break;
                    case ProgrammablePowerSupplyType.PPS:
                        // A NotSupported VIF status, a missing request element, or any other APDO
                        // type counts as out of range.
                        if (ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.SPR_PPS_Supp) == Status.NotSupported)
                        {
                            isCorrect = true;
                        }
                        else
                        {
                            PDOElement outputVoltageEle = reqPdMsg.PdoList[0].GetPDOElement(PDOEnum.OutputVoltage);
                            PDOElement operatingCurrentEle = reqPdMsg.PdoList[0].GetPDOElement(PDOEnum.MaxOperatingCurrent);
                            if (outputVoltageEle == null || operatingCurrentEle == null)
                            {
                                isCorrect = true;
                            }
                            else
                            {
                                double outputPower = outputVoltageEle.DecValue * operatingCurrentEle.DecValue;

                                isCorrect = outputPower > maxPDP;
                            }
                        }
                        break;
                    default:
                        isCorrect = true;
                        break;
                }


            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name}: {ex}");
            }

            return isCorrect;
        }

        /// <summary>
        /// To get PDO requested current
        /// </summary>
        /// <param name="reqPdMsg"></param>
        /// <param name="srcCapPdMsg"></param>
        /// <param name="objPosVal"></param>
        /// <param name="pdoReqCurrent"></param>
        /// <returns></returns>
        private PDOElement GetPdoRequestedCurrent(PDMessage reqPdMsg, PDMessage srcCapPdMsg, int objPosVal, ref PDOElement pdoReqCurrent)
        {
            PDOElement supplyTypeEle = null;
            try
            {
                //Find out the Object position of the PDO and accordingly using PDO index fetch the request PDO data
                supplyTypeEle = srcCapPdMsg.PdoList[objPosVal - 1].GetPDOElement(PDOEnum.PowerSupplyType);
                if (supplyTypeEle.ParamValue == 1)
                {
                    UsbPDHelper.TryGetPayloadMsgElement(reqPdMsg.PdoList, PDOEnum.OperatingPower, out pdoReqCurrent);
                }
                else
                {
                    UsbPDHelper.TryGetPayloadMsgElement(reqPdMsg.PdoList, PDOEnum.MaxOperatingCurrent, out pdoReqCurrent);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name}: {ex}");
            }

            // Returns the supply type element even if the request lookup failed. It is null only
            // when an exception happens before it is read.
            return supplyTypeEle;
        }
        /// <summary>
        /// GetPsRdyPdMessage
        /// </summary>
        /// <param name="curAMS"></param>
        /// <param name="objCurrentIterationDetails"></param>
        /// <returns></returns>
        private PDMessage GetPsRdyPdMessage(AtomicMessageSequence curAMS, CurrentIterationDetails objCurrentIterationDetails, bool isNewPDORequested)
        {
            PDMessage psRdyPdMsg = null;
            try
            {
                int psRdyMsgIndex = 0;
                // PS_RDY is element 2 of an extended-wait request AMS, which starts at the
                // Request, and element 3 of a power negotiation AMS, which starts at Source_Cap.
                // An AMS too short for that gives -1.
                int ePSRdyIndex = curAMS.m_AMSName == AMSName.RequestAMS_ExtendedWaitTime ? 2 : 3;
                psRdyMsgIndex = curAMS.ExpAMS.AmsElement.Count > ePSRdyIndex ? curAMS.ExpAMS.AmsElement[ePSRdyIndex].ObtainedPDMsgIndex : -1;

                psRdyPdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(psRdyMsgIndex);

                // When PS_RDY is missing, #6 takes the verdict of #3 for a new PDO or #5 for the
                // same PDO. The description then reports either a detach or the missing PS_RDY,
                // based on CheckCurrentStateTransition.
                if (psRdyPdMsg == null || psRdyPdMsg.msgType != MsgType.PSRDY || !psRdyPdMsg.IsTesterMsg)
                {
                    bool isTransitionCurState = false;
                    if (isNewPDORequested)
                    {
                        valSixTestResult.UpdateTestResult(valThreeTestResult.TestResult);
                        valFourTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} failed to send {MsgType.PSRDY.DeclaredName()} message.");
                        isTransitionCurState = m_ObjPD2Helper.CheckCurrentStateTransition(objCurrentIterationDetails, curAMS, valFourTestResult);
                        valFourTestResult.UpdateTestDesc(isTransitionCurState ? $"{OriginType.UUT.DeclaredName()} went to Detach state" : $"{OriginType.Tester.DeclaredName()} failed to send {MsgType.PSRDY.DeclaredName()} message.");
                    }
                    else
                    {
                        valSixTestResult.UpdateTestResult(valFiveTestResult.TestResult);
                        isTransitionCurState = m_ObjPD2Helper.CheckCurrentStateTransition(objCurrentIterationDetails, curAMS, valFiveTestResult);
                        valFiveTestResult.UpdateTestDesc(isTransitionCurState ? $"{OriginType.UUT.DeclaredName()} went to Detach state" : $"{OriginType.Tester.DeclaredName()} failed to send {MsgType.PSRDY.DeclaredName()} message.");
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name}: {ex}");
            }

            return psRdyPdMsg;
        }

        #region PPS CV mode check

        /// <summary>
        /// checking whether the PPS is in CV mode
        /// </summary>
        /// <param name="currentReqObjPos"></param>
        /// <param name="prevReqObjPos"></param>
        /// <param name="presentRequestPdMsg"></param>
        /// <param name="previousRequestPdMsg"></param>
        /// <param name="sourceCapPdMsg"></param>
        /// <param name="acceptGoodCRCPdMsg"></param>
        /// <returns></returns>

        private bool CheckPPSInCVMode(double currentReqObjPos, double prevReqObjPos, PDMessage presentRequestPdMsg, PDMessage previousRequestPdMsg, PDMessage sourceCapPdMsg, PDMessage acceptGoodCRCPdMsg)
        {
            bool isCVMode = false;
            try
            {
                int currentIndex = (int)currentReqObjPos - 1;
                int previousIndex = (int)prevReqObjPos - 1;

                PDOElement previousReqPDOSupplyType = sourceCapPdMsg.PdoList[previousIndex].GetPDOElement(PDOEnum.SPR_PPS_SupplyType);

                PDOElement currentReqPDOSupplyType = sourceCapPdMsg.PdoList[currentIndex].GetPDOElement(PDOEnum.SPR_PPS_SupplyType);

                // Both PDOs must carry an APDO type element; otherwise the result is false.
                if (previousReqPDOSupplyType == null || currentReqPDOSupplyType == null)
                {
                    return false;
                }

                // APDO type 0 is treated as PPS for both the previous and the present PDO.
                bool isPreviousPPS = previousReqPDOSupplyType.ParamValue == 0;

                bool isCurrentPPS = currentReqPDOSupplyType.ParamValue == 0;

                // Moving from PPS to PPS counts as CV mode outright. Entering PPS from another
                // type counts as CV mode only if the current averaged over 0.05 after the Accept
                // GoodCRC is below the requested operating current, for example 1.8 measured
                // against 2.0 requested.
                if (isCurrentPPS)
                {
                    if (isPreviousPPS)
                    {
                        isCVMode = true;
                    }
                    else
                    {
                        double currentReqObjPosCur = presentRequestPdMsg.PdoList[0].GetPDOElement(PDOEnum.OperatingCurrent).DecValue;
                        double currentAcceptPPSPresent = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(0, acceptGoodCRCPdMsg.dStopTime, 0.05);

                        if (currentAcceptPPSPresent < currentReqObjPosCur)
                            isCVMode = true;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                return false;
            }
            return isCVMode;
        }

        #endregion

        #region SnkStdbycheck

        /// <summary>
        /// Function to validate the cuurrentlevel accordingly
        /// </summary>
        /// <param name="currentReqVoltage"></param>
        /// <param name="uutGoodCRCPdMsg"></param>
        /// <param name="psRdyPdMsg"></param>
        private void ValidateSnkStdby(TestCaseHelper.PDTestResult valTestResult3, TestCaseHelper.PDTestResult valTestResult4, PDMessage uutGoodCRCPdMsg, double currentReqVoltage, PDMessage psRdyPdMsg)
        {
            try
            {
                // The window length is 15 divided by Thousand, and the average starts one window
                // after the GoodCRC ends. #3 fails when the absolute current exceeds 0.5 A.
                double getCurAverageVal_5Sec = 15 / Thousand;

                // Channel 0 of RTDataManager is read as current and channel 3 as voltage
                // throughout these checks, matching the log texts.
                double currentVal_5sec = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(0, uutGoodCRCPdMsg.dStopTime + getCurAverageVal_5Sec, getCurAverageVal_5Sec);

                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Compliance, $"PS.SNK.1 Accept message stop time:{uutGoodCRCPdMsg.dStopTime},Current:{currentVal_5sec}A");

                valTestResult3.UpdateTestResult(Math.Abs(currentVal_5sec) > 0.5 ? TestResult.Failed : TestResult.Passed);

                valTestResult3.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} is drawing current is {Math.Round(currentVal_5sec, 5)}A and obtained current limit is {0.5}A.");

                // #4 averages over the whole gap from the GoodCRC end to the PS_RDY start, with
                // the same 0.5 A limit. For example, a GoodCRC ending at 2.100 and a PS_RDY
                // starting at 2.350 give a 0.250 window.
                double getCurAverageVal = Math.Abs(psRdyPdMsg.dStartTime - uutGoodCRCPdMsg.dStopTime);

                double currentVal = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(0, uutGoodCRCPdMsg.dStopTime, getCurAverageVal);

                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Compliance, $"PS.SNK.1 UUT GoodCRC(Accept Respond) message stop time:{uutGoodCRCPdMsg.dStopTime} protocol index :{psRdyPdMsg.ActualGlobalIndex},Interval :{getCurAverageVal}sec,Current:{currentVal}A");

                valTestResult4.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} is drawing current {Math.Abs(currentVal)}A and limit is {0.5}A.");

                valTestResult4.UpdateTestResult(Math.Abs(currentVal) > 0.5 ? TestResult.Failed : TestResult.Passed);

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name}: {ex}");
            }

        }

        #endregion

        #region Voltage changes for AVS and PPS

        /// <summary>
        /// if new voltage request then according we need to check
        /// </summary>
        /// <param name="currentReqVoltage"></param>
        /// <param name="uutGoodCRCPdMsg"></param>
        /// <param name="psRdyPdMsg"></param>
        private void ValidateVSmallStep(double currentReqVoltage, double presentRequestedCurrent, PDMessage uutGoodCRCPdMsg, double previousRequestCurrent, PDMessage psRdyPdMsg)
        {
            try
            {
                // #20 first checks that the voltage averaged over tAvsSrcTransSmall, starting at
                // the GoodCRC end, reaches the requested voltage.
                double currentVal_5sec = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(3, uutGoodCRCPdMsg.dStopTime, PDSpecLimits.tAvsSrcTransSmall);
                twentyTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} is drawing voltage {Math.Round(currentVal_5sec, 5)}V and present requested voltage is {currentReqVoltage}V.");
                twentyTestResult.UpdateTestResult(currentVal_5sec >= currentReqVoltage ? TestResult.Passed : TestResult.Failed);

                // A lower current request adds a second #20 update: the current averaged over
                // tSnkNewPower, starting tSnkNewPower after the GoodCRC, must not exceed the new
                // request. An equal or higher request instead updates #21 from the
                // GoodCRC-to-PS_RDY average against previousRequestCurrent.
                if (presentRequestedCurrent < previousRequestCurrent)
                {
                    double currentVal_5sec1 = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(0, uutGoodCRCPdMsg.dStopTime + PDSpecLimits.tSnkNewPower, PDSpecLimits.tSnkNewPower);
                    twentyTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} is drawing current {Math.Abs(currentVal_5sec1)}A and limit is {presentRequestedCurrent}A.");
                    twentyTestResult.UpdateTestResult(Math.Abs(currentVal_5sec1) > presentRequestedCurrent ? TestResult.Failed : TestResult.Passed);
                }
                else if (presentRequestedCurrent > previousRequestCurrent || presentRequestedCurrent == previousRequestCurrent)
                {
                    double getCurAverageVal = Math.Abs(psRdyPdMsg.dStartTime - uutGoodCRCPdMsg.dStopTime);

                    double currentVal = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(0, uutGoodCRCPdMsg.dStopTime, getCurAverageVal);
                    twentyOneTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} is drawing current {Math.Abs(currentVal)}A and limit is {presentRequestedCurrent} A");
                    twentyOneTestResult.UpdateTestResult(Math.Abs(currentVal) > previousRequestCurrent ? TestResult.Failed : TestResult.Passed);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name}: {ex}");
            }
        }

        /// <summary>
        /// Based on 4 transmission cases
        /// </summary>
        /// <param name="currentReqVoltage"></param>
        /// <param name="presentRequestedCurrent"></param>
        /// <param name="uutGoodCRCPdMsg"></param>
        /// <param name="previousRequestCurrent"></param>
        /// <param name="psRdyPdMsg"></param>
        private void ValidateAVSTransition(double currentReqVoltage, double presentRequestedCurrent, double previousRequestCurrent,
                                           TestCaseHelper.PDTestResult valTestResult3, TestCaseHelper.PDTestResult valTestResult4,
                                          PDMessage uutGoodCRCPdMsg, PDMessage psRdyPdMsg)
        {
            try
            {
                // The voltage averaged over 0.0015, starting 0.05 after PS_RDY ends, goes to
                // vAvsValid, which yields the upper valid voltage.
                double avgVal_025sec = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(3, psRdyPdMsg.dStopTime + 0.05, 0.0015, out double _, out double _);
                PDSpecLimits.vAvsValid(avgVal_025sec, out double _, out double voltageMaxValid, out double _, out double _);
                // A request above that bound is a large step. It runs the standby checks (#3/#4),
                // then updates #3 with a voltage check over tAvsSrcTransLarge. A request below the
                // bound is a small step; exactly equal runs neither.
                if (currentReqVoltage > voltageMaxValid)
                {
                    ValidateSnkStdby(valTestResult3, valTestResult4, uutGoodCRCPdMsg, currentReqVoltage, psRdyPdMsg);

                    double getVolAverageVal = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(3, uutGoodCRCPdMsg.dStopTime, PDSpecLimits.tAvsSrcTransLarge);
                    valTestResult3.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} is drawing voltage {Math.Round(getVolAverageVal, 5)}V and current requested voltage is {currentReqVoltage}V.");
                    valTestResult3.UpdateTestResult(getVolAverageVal >= currentReqVoltage ? TestResult.Passed : TestResult.Failed);
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Compliance, $"PS.SNK.1 Accept message stop time:{uutGoodCRCPdMsg.dStopTime}sec,voltage:{getVolAverageVal}V and interval:{PDSpecLimits.tAvsSrcTransLarge}Sec.");
                }
                else if (currentReqVoltage < voltageMaxValid)
                {
                    ValidateVSmallStep(currentReqVoltage, presentRequestedCurrent, uutGoodCRCPdMsg, previousRequestCurrent, psRdyPdMsg);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name}: {ex}");
            }

        }

        /// <summary>
        /// PPS transition check
        /// </summary>
        /// <param name="uutGoodCRCPdMsg"></param>
        /// <param name="presentRequestedCurrent"></param>
        /// <param name="isPPSInCVMode"></param>
        private void ValidatePPSTransition(PDMessage uutGoodCRCPdMsg, double presentRequestedCurrent, bool isPPSInCVMode)
        {
            try
            {
                if (isPPSInCVMode)
                {
                    // Two voltage averages taken from the GoodCRC end, over tPpsSrcTransSmall and
                    // tPpsSrcTransLarge, are compared with vPpsSmallStep_Max. A miss is reported
                    // as Incomplete with the tester-side text.
                    double avgVal_025sec = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(3, uutGoodCRCPdMsg.dStopTime, tPpsSrcTransSmall, out double _, out double _);
                    double avgVal_0135sec = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(3, uutGoodCRCPdMsg.dStopTime, tPpsSrcTransLarge, out double _, out double _);

                    bool isWithinMax = avgVal_025sec <= vPpsSmallStep_Max || avgVal_0135sec > vPpsSmallStep_Max;

                    twentyTwoTestResult.UpdateTestResult(isWithinMax ? TestResult.Passed : TestResult.Incomplete);

                    twentyTwoTestResult.UpdateTestDesc($"{OriginType.Tester.DeclaredName()} completed the voltage changes " +
                        $"[{Math.Round(avgVal_025sec, 5)}V within {tPpsSrcTransSmall}Sec]," +
                        $"[{Math.Round(avgVal_0135sec, 5)}V within {tPpsSrcTransLarge}Sec ] and Expected is {vPpsSmallStep_Max}V.");
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Compliance, $"PS.SNK.1 (Step-11c(i))Accept message stop time:{uutGoodCRCPdMsg.dStopTime},vPpsSmallStep_Max={Math.Round(avgVal_025sec, 5)}V at " +
                        $"tPpsSrcTransSmall={tPpsSrcTransSmall}sec  ,vPpsLargeStep={Math.Round(avgVal_0135sec, 5)}V at tPpsSrcTransLarge={tPpsSrcTransLarge}sec.");


                    // #22 then receives a current update: the average over tPpsSrcTransSmall must
                    // be strictly below the requested current.
                    double currentVal = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(0, uutGoodCRCPdMsg.dStopTime, PDSpecLimits.tPpsSrcTransSmall, out double _, out double _);
                    twentyTwoTestResult.UpdateTestResult(currentVal < presentRequestedCurrent ? TestResult.Passed : TestResult.Failed);
                    twentyTwoTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} is drawing current {Math.Round(currentVal, 5)}A and Expected is {presentRequestedCurrent}A.");

                }
                else
                {
                    // Outside CV mode #22 passes without any measurement.
                    twentyTwoTestResult.UpdateTestResult(TestResult.Passed);
                    twentyTwoTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} is not in CV mode.");
                }


            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name}: {ex}");
            }
        }

        #endregion

        #region If NewPDORequested Not Requested

        /// <summary>
        /// if new pdo is not requested then the current level is checked against the contracted current
        /// </summary>
        /// <param name="reqPdMsg"></param>
        /// <param name="uutGoodCRCPdMsg"></param>
        /// <param name="prevReqMsg"></param>
        /// <param name="SupplyType"></param>
        /// <param name="isChangeInVoltageFound"></param>
        private void NoNewPDOReqValidation(PDMessage reqPdMsg, PDMessage uutGoodCRCPdMsg, PDMessage prevReqMsg, PDOElement SupplyType, bool isChangeInVoltageFound)
        {
            try
            {
                PDOElement previousPdoCurrent = null;
                PDOElement presentPdoCurrent = null;
                double avgInterval = 0.05;
                double measureStartTime = 0;
                double measuredCurrent = 0;

                // Direction is decided from the raw OperatingCurrent field of the two Requests.
                // prevReqMsg must be non-null, otherwise the catch only logs and no verdict is
                // set.
                PDOElement prevOperatingCurrent = prevReqMsg.PdoList[0].GetPDOElement(PDOEnum.OperatingCurrent);
                PDOElement presentOperatingCurrent = reqPdMsg.PdoList[0].GetPDOElement(PDOEnum.OperatingCurrent);

                if (prevOperatingCurrent.ParamValue == presentOperatingCurrent.ParamValue || presentOperatingCurrent.ParamValue > prevOperatingCurrent.ParamValue)
                {
                    // For the same or a higher current, voltage and current are averaged over
                    // 0.05, starting tSrcTransReqMax_SPR_ms (converted to seconds with Thousand)
                    // after the GoodCRC.
                    measureStartTime = uutGoodCRCPdMsg.dStopTime + PDSpecLimits.tSrcTransReqMax_SPR_ms / PDSpecLimits.Thousand;
                    double measuredVoltage = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(3, measureStartTime, avgInterval);
                    measuredCurrent = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(0, measureStartTime, avgInterval);
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Compliance,
                        $"PS.SNK.1 UUT GoodCRC(Accept Respond) message stop time:{uutGoodCRCPdMsg.dStopTime},voltage:{measuredVoltage},Actual Current:{measuredCurrent}.");

                    // The measured current is reduced by the hardware limit, never below 0, and
                    // the previous contract is raised by it. With a 0.1 limit, 3.25 measured
                    // becomes 3.15 and fails against 3.0 + 0.1 = 3.1.
                    measuredCurrent = measuredCurrent > objPowerHelper.c2EprPowerMeasurement_HWLimit_A ? measuredCurrent - objPowerHelper.c2EprPowerMeasurement_HWLimit_A : 0;
                    GetPresent_PreviousCurrentOfPDO(reqPdMsg, prevReqMsg, SupplyType, ref presentPdoCurrent, ref previousPdoCurrent);
                    double pdoPreviousContractedCur = previousPdoCurrent != null ? previousPdoCurrent.DecValue + objPowerHelper.c2EprPowerMeasurement_HWLimit_A : 0;
                    measuredCurrent = Math.Round(Math.Abs(measuredCurrent), 3);

                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Compliance,
                        $"PS.SNK.1 UUT GoodCRC(Accept Respond) message stop time:{uutGoodCRCPdMsg.dStopTime},voltage:{measuredVoltage},After tolerance Current:{measuredCurrent} , previous current {pdoPreviousContractedCur}A.");
                    valFiveTestResult.UpdateTestResult(measuredCurrent > pdoPreviousContractedCur ? TestResult.Failed : TestResult.Passed);
                    valFiveTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} is drawing current {measuredCurrent}A and previous contracted current was {pdoPreviousContractedCur}A.");
                }
                else if (presentOperatingCurrent.ParamValue < prevOperatingCurrent.ParamValue)
                {
                    // For a lower current, the average over 0.05 starting tSnkNewPower after the
                    // GoodCRC is compared for #23 with the new contract plus the hardware limit.
                    // Nothing is subtracted from the measurement in this branch.
                    measureStartTime = uutGoodCRCPdMsg.dStopTime + PDSpecLimits.tSnkNewPower;
                    measuredCurrent = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(0, measureStartTime, avgInterval);
                    measuredCurrent = Math.Round(Math.Abs(measuredCurrent), 3);
                    GetPresent_PreviousCurrentOfPDO(reqPdMsg, prevReqMsg, SupplyType, ref presentPdoCurrent, ref previousPdoCurrent);
                    double pdoPresentContractedCur = presentPdoCurrent != null ? presentPdoCurrent.DecValue + objPowerHelper.c2EprPowerMeasurement_HWLimit_A : 0;

                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Compliance,
                        $"PS.SNK.1 UUT GoodCRC(Accept Respond) message stop time:{uutGoodCRCPdMsg.dStopTime},After tolerance Current:{measuredCurrent} , present current {pdoPresentContractedCur}A.");
                    twentyThreeTestResult.UpdateTestResult(measuredCurrent > pdoPresentContractedCur ? TestResult.Failed : TestResult.Passed);
                    twentyThreeTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} is drawing current {measuredCurrent}A and previous contracted current was {pdoPresentContractedCur}A.");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name}: {ex}");
            }
        }

        /// <summary>
        /// Get the requested current elements of the present and previous request
        /// </summary>
        private bool GetPresent_PreviousCurrentOfPDO(PDMessage presentRequestPdMsg, PDMessage prevReqMsg, PDOElement SupplyType, ref PDOElement present_PDOEle_Current, ref PDOElement previous_PDOEle_Current)
        {
            bool isFound = false;
            try
            {
                // Both outputs are cleared first, so a failed lookup leaves them null.
                present_PDOEle_Current = null;
                previous_PDOEle_Current = null;
                // Raw types 0 and 2 read OperatingCurrent, others MaxOperatingCurrent. The
                // returned flag comes from the second lookup, the one for the previous request.
                if (SupplyType.ParamValue == 0 || SupplyType.ParamValue == 2)
                {
                    isFound = UsbPDHelper.TryGetPayloadMsgElement(presentRequestPdMsg.PdoList, PDOEnum.OperatingCurrent, out present_PDOEle_Current);
                    isFound = UsbPDHelper.TryGetPayloadMsgElement(prevReqMsg.PdoList, PDOEnum.OperatingCurrent, out previous_PDOEle_Current);
                }
                else
                {
                    isFound = UsbPDHelper.TryGetPayloadMsgElement(presentRequestPdMsg.PdoList, PDOEnum.MaxOperatingCurrent, out present_PDOEle_Current);
                    isFound = UsbPDHelper.TryGetPayloadMsgElement(prevReqMsg.PdoList, PDOEnum.MaxOperatingCurrent, out previous_PDOEle_Current);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name}: {ex}");
            }
            return isFound;
        }

        /// <summary>
        /// Current level check 5 seconds after PS_RDY
        /// </summary>
        private void ValidateCurrentDrawnUUT_As6(TestCaseHelper.PDTestResult valSixTestResult, AtomicMessageSequence curAMS, PDMessage psRdyPdMsg, PDOElement pdoReqCurrent, bool isNewPDORequested)
        {
            try
            {
                // Four or more elements means the AMS reached PS_RDY. Current and voltage are then
                // averaged over 0.025 starting 5 after the PS_RDY end; for a PS_RDY ending at 3.2,
                // the window runs from 8.2 to 8.225.
                if (curAMS.ExpAMS.AmsElement.Count >= 4)
                {
                    double delayAfterPsRdy = 5;
                    double vBUSVoltage = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(3, psRdyPdMsg.dStopTime + delayAfterPsRdy, 0.025);
                    double obtainedCurrent = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(0, psRdyPdMsg.dStopTime + delayAfterPsRdy, 0.025);
                    ValidateCurrentDrawn_UUT(valSixTestResult, pdoReqCurrent, psRdyPdMsg, vBUSVoltage, obtainedCurrent);
                }
                else
                {
                    // Otherwise #6 mirrors #3 when a new PDO was requested, or #5 when it was not.
                    valSixTestResult.UpdateTestResult(isNewPDORequested ? valThreeTestResult.TestResult : valFiveTestResult.TestResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name}: {ex}");
            }
        }

        /// <summary>
        /// Get the latest Request message of the AMS
        /// </summary>
        private PDMessage GetLatestRequestMsg(AtomicMessageSequence curAMS)
        {
            PDMessage reqPdMsg = null;
            int reqMsgIndex = 0;
            try
            {
                // Uses element 0 for an extended-wait AMS and element 1, after Source_Cap,
                // otherwise. A too-short AMS gives -1, which is passed to GetMessageFromTotallist
                // unchanged.
                int reqElementIndex = curAMS.m_AMSName == AMSName.RequestAMS_ExtendedWaitTime ? 0 : 1;
                reqMsgIndex = curAMS.ExpAMS.AmsElement.Count > reqElementIndex ? curAMS.ExpAMS.AmsElement[reqElementIndex].ObtainedPDMsgIndex : -1;
                reqPdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(reqMsgIndex);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger($"{MethodBase.GetCurrentMethod().Name}: {ex}");
            }
            return reqPdMsg;
        }

        #endregion

        #region AddTestResult
        /// <summary>
        /// Add result to the node
        /// </summary>
        /// <param name="baseTestResult"></param>
        /// <param name="valTestResult"></param>
        private void AddTestResult(TestCaseHelper.PDTestResult baseTestResult, TestCaseHelper.PDTestResult valTestResult)
        {

            try
            {
                // Only results with a verdict other than None are attached; a null parent or child
                // adds nothing.
                if (baseTestResult != null)
                {
                    if (valTestResult != null && valTestResult.TestResult != AppFrameWork.TestResult.None)
                        baseTestResult.AddTest(valTestResult); 
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(
                AppFrameWork.DebugModeType.Error,
                "AddTestResult()" + ex);
            }
        }

        #endregion
    }
}
