/*
 * Drives and checks a USB PD source test that steps the unit through every voltage transition
 * built from its VIF power profiles. In tester-driven mode, Configure calls
 * ConstructAfterPDCMessageGroup, which runs GetPDOReqConfigure for PD2 and then for PD3. Each run
 * builds a transition list, and Send_All_Request appends matching Request packets to the shared
 * MessageGroup_AfterPDC, which base.Configure consumes in turn. In firmware-configured mode,
 * Validate walks each PD mode window of the capture: ValidatePDOTransitionFwCfg rebuilds the
 * expected list with GetPDOReqConfigureFwCfg, recreates the checks with InitializeAssertion, then
 * matches requests and measures VBUS around Request, Accept and PS_RDY. The objCheck fields,
 * objCurrentIterationDetail, testConditionRev, dutPowProf and the two transition lists are set by
 * the earlier steps and read by the later ones, so that call order must hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using NorveVo;
using BeltaRex;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule
{
    namespace USBPD_Rev2
    {
        namespace Power_tests
        {
            /// <summary>
            /// Overrides the PreConfigure, Configure and Validate hooks of USBPD_2_TestCase and
            /// calls each base version from inside them, adding its own request building and
            /// transition checks around those calls.
            /// </summary>
            class TEST_PD_PS_SRC_2_PDO_Transition : USBPD_2_TestCase
            {
                /// <summary>
                /// Starts as PD2p0_PD3p0 in the constructor; ConstructAfterPDCMessageGroup sets it
                /// to PD2p0 before its base.Configure call and leaves it at PD3p0 afterwards.
                /// </summary>
                public override SupportedPDMode m_SupportedPDVersion { get; set; }
                /// <summary>
                /// Expected transition sequences, one per PD mode; each entry's Index is the object
                /// position the unit must be asked for, in order. GetPDOReqConfigure or
                /// GetPDOReqConfigureFwCfg replaces the whole list and never appends to it.
                /// </summary>
                List<PowerProfile> PDOTransList_PD2Mode = null;
                List<PowerProfile> PDOTransList_PD3Mode = null;
                PowerHelper objPowerHelper = null;
                /// <summary>
                /// Set to true by ValidateAPDOTransition once a PPS transition (or, for the next
                /// flag, an AVS transition) passes CheckPDO_Transition. ValidatePDOTransitionFwCfg
                /// adds the matching APDO checks to the report only when the flag is set. The code
                /// here only ever sets them to true.
                /// </summary>
                bool isPpsTransitionStarted = false;
                bool isSprAvsTransitionStarted = false;
                /// <summary>
                /// Assertion results for the numbered checks. They stay null until
                /// InitializeAssertion creates fresh instances for a PD mode window, so
                /// Multiple_PDO_Transition and the APDO validators must run after it. The _Pps
                /// variants carry report numbers 8 to 10, the same as the plain checks, but hold
                /// PPS slew and step timing.
                /// </summary>
                PDTestResult objCheck1 = null;
                PDTestResult objCheck2 = null;
                PDTestResult objCheck3 = null;
                PDTestResult objCheck4 = null;
                PDTestResult objCheck5 = null;
                PDTestResult objCheck6 = null;
                PDTestResult objCheck7 = null;
                PDTestResult objCheck8 = null;
                PDTestResult objCheck8_Pps = null;
                PDTestResult objCheck9_Pps = null;
                PDTestResult objCheck10_Pps = null;
                PDTestResult objCheck9 = null;
                PDTestResult objCheck10 = null;
                PDTestResult objCheck11 = null;
                PDTestResult objCheck12 = null;
                PDTestResult objCheck13 = null;
                PDTestResult objCheck14 = null;
                PDTestResult objCheck15 = null;
                PDTestResult objCheck16 = null;
                PDTestResult objCheck17 = null;
                /// <summary>
                /// VIF profiles from GetPDOFromVIF, refilled by GetPDOReqConfigureFwCfg.
                /// CheckPDO_Transition indexes it with a request's object position minus one,
                /// reading it as if position 1 were element 0, so it must be filled before any APDO
                /// check runs.
                /// </summary>
                List<PowerProfile> dutPowProf = null;
                /// <summary>
                /// Message and AMS windows of the PD mode being validated, built in
                /// ValidatePDOTransitionFwCfg. Every other validation method reads its lists and
                /// its start and stop indices.
                /// </summary>
                CurrentIterationDetails objCurrentIterationDetail = null;
                /// <summary>
                /// Revision of the current window. Multiple_PDO_Transition runs the APDO checks,
                /// and ValidatePDOTransitionFwCfg reports them, only when it is PD_3p0.
                /// </summary>
                PD_Spec_Revision testConditionRev = PD_Spec_Revision.Revision_NA;
                /// <summary>
                /// Sets up per-instance state. The PowerHelper is built on the base class's config
                /// helper and PD2 helper, so it works on the same configuration objects the base
                /// class uses.
                /// </summary>
                public TEST_PD_PS_SRC_2_PDO_Transition(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
                    : base(objtstCaseDetails, tstrUtil, valHelper)
                {
                    m_SupportedPDVersion = SupportedPDMode.PD2p0_PD3p0;
                    PDOTransList_PD2Mode = new List<PowerProfile>();
                    PDOTransList_PD3Mode = new List<PowerProfile>();
                    // A 50 second packet read wait applies during configuration; Validate raises
                    // it to 400 before the capture is read.
                    m_ObjConfHelp.PacketReadWaitTimer_Sec = 50;
                    objPowerHelper = new PowerHelper(m_ObjConfHelp, m_ObjPD2Helper);
                    // Chooses the path for the whole run. True skips request building in Configure
                    // and turns on the capture-based checks in Validate.
                    IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
                    ModuleHelper.EnableVbusSenseForPowerTestCases(); // Power test cases need vbus sense validations
                }
                public override bool PreConfigure()
                {
                    bool PreConfigSuccess = false;
                    try
                    {
                        // base.PreConfigure runs first and the sampling ratio is assigned after
                        // it. If setting the ratio throws, the catch logs it and the base result
                        // is still returned.
                        PreConfigSuccess = base.PreConfigure();
                        //Empr1=6, 10, 100
                        m_ObjConfHelp.m_Stmr_Requisites.SubSamplingRatio = Decimal.ToInt32(ModuleHelper.SetSamplingRatio(6, false, 100));
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are logged and not rethrown, so a failure here returns
                        // whatever result had been set so far.
                        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                    }
                    return PreConfigSuccess;
                }
                /// <summary>
                /// Builds two request groups in order. The PD2 group is generated into
                /// MessageGroup_AfterPDC and consumed by base.Configure here. The list is then
                /// cleared and the PD3 group generated into it, and the second base.Configure in
                /// Configure picks that group up. Only the result of the PD2 base.Configure is
                /// returned.
                /// </summary>
                public override bool ConstructAfterPDCMessageGroup()
                {
                    bool PreConfigSuccess = false;
                    try
                    {
                        // Set before each GetPDOReqConfigure call, so the PD2 mode is in place
                        // alongside the PD2 group when base.Configure runs.
                        m_SupportedPDVersion = SupportedPDMode.PD2p0;
                        GetPDOReqConfigure(SupportedPDMode.PD2p0);
                        TesterFields_Validation testerFields = new TesterFields_Validation(0, 0, 0);
                        // Tester fields are zeroed before each base.Configure call; Configure
                        // repeats this before its own call.
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(testerFields);
                        PreConfigSuccess = base.Configure();
                        // Without this clear, the PD3 packets would follow the PD2 ones in the
                        // same list, because Send_All_Request appends to the existing group rather
                        // than replacing it.
                        m_ObjConfHelp.MessageGroup_AfterPDC.msgList.Clear();
                        m_SupportedPDVersion = SupportedPDMode.PD3p0;
                        GetPDOReqConfigure(SupportedPDMode.PD3p0);
                    }
                    catch (Exception ex)
                    {
                        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                    }
                    return PreConfigSuccess;
                }

                /// <summary>
                /// Turns a transition list into Request packets appended to MessageGroup_AfterPDC.
                /// Each fixed-supply entry yields a REG97 packet and a REG98 packet. Each PPS entry
                /// yields a REG97 and REG98 pair that requests the entry's voltage. Variable and
                /// battery entries add nothing. One closing marker packet follows the loop. Packets
                /// already added stay in the group if a later step throws, since the catch only
                /// logs.
                /// </summary>
                private void Send_All_Request(List<PowerProfile> PDOList)
                {
                    FwMsgGrp objfwg = new FwMsgGrp();
                    try
                    {
                        // The group is used by reference, so packets land directly in the
                        // configuration's message group; the instance created above is replaced by
                        // this assignment.
                        objfwg = m_ObjConfHelp.MessageGroup_AfterPDC;
                        // Tester communication is switched off while packets are built. Configure
                        // switches it back on after base.Configure, and the catch in
                        // GetPDOReqConfigure switches it back on after a failure.
                        m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                        for (int i = 0; i < PDOList.Count; i++)
                        {
                            double PDOPieceOP = PDOList[i].Current;
                            double PDOPieceOP_Old = PDOPieceOP * 0.95;
                            // PD_Controller.CommPORT is held at PORT_A before, inside and after
                            // each packet build in this loop.
                            PD_Controller.CommPORT = CommunicationPORT.PORT_A;
                            // Only fixed and PPS entries produce packets. The Index passed is the
                            // PDO object position, cast to uint for the packet field.
                            if (PDOList[i].supplyType == PowerSupplyType.F_Supply)
                            {
                                PDOPieceOP = 0.1; // for 100ma change will not be seen
                                PDOPieceOP_Old = 0.1; // for 100ma change will not be seen
                                PD_Controller.CommPORT = CommunicationPORT.PORT_A;
                                FwMsgCfg objFwep = new FwMsgCfg(false, true, SOP_TYPE.SOP0, true);
                                // RequestPacketSetting writes the encoded packet into
                                // m_databuffer_PDC, which the next lines copy into objFwep. Each
                                // build must be copied before the next RequestPacketSetting call
                                // fills that buffer again.
                                m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting( // 15 pocket size
                                                    USbRegCode.PDctrl_REG97, //default
                                                    (uint)PDOList[i].Index,
                                                    PDOPieceOP_Old,
                                                    PDOPieceOP,
                                                    freq: false,
                                                    higher: false,
                                                    lower: false,
                                                    equal: false,
                                                    reqType: Request_Cfg_Type.DefaultSafe,
                                                    NoUSBSuspend: true,
                                                    GEUSBSuspend: false,
                                                    DefSafe5V: false,
                                                    FWCfg: true);
                                objFwep.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                                objfwg.msgList.Add(objFwep);

                                // The REG98 packet repeats the same object position with the two
                                // current arguments in the opposite order. For a fixed supply both
                                // arguments are 0.1, so only the register differs.
                                FwMsgCfg objFwep1 = new FwMsgCfg(false, true, SOP_TYPE.SOP0, true);
                                m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting(// 15 pocket size
                                                    USbRegCode.PDctrl_REG98, //DEfault
                                                    (uint)PDOList[i].Index,
                                                    PDOPieceOP,
                                                    PDOPieceOP_Old,
                                                    freq: false,
                                                    higher: false,
                                                    lower: false,
                                                    equal: false,
                                                    reqType: Request_Cfg_Type.DefaultSafe,
                                                    NoUSBSuspend: true,
                                                    GEUSBSuspend: false,
                                                    DefSafe5V: false,
                                                    FWCfg: true);
                                objFwep1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                                objFwep1.TxTimer = 500; // override the default timer of 200 ms
                                objFwep1.RxExpTimer = 500; // override the default timer of 200 ms
                                objfwg.msgList.Add(objFwep1);
                            }
                            else if (PDOList[i].supplyType == PowerSupplyType.PPS)
                            {
                                // PPS requests pass 1.0 as the current argument and the entry's
                                // Voltage as the requested output voltage. AVSVoltageInVolts is
                                // fixed at 1 and is15Vvalid is true for both packets.
                                PDOPieceOP = 1.0;
                                PDOPieceOP_Old = 1.0;
                                PD_Controller.CommPORT = CommunicationPORT.PORT_A;
                                FwMsgCfg objFwep = new FwMsgCfg(false, true, SOP_TYPE.SOP0, true);
                                m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting_PPS( // 15 pocket size
                                                    USbRegCode.PDctrl_REG97, //default
                                                    (uint)PDOList[i].Index,
                                                    PDOList[i].Voltage,
                                                    PDOPieceOP_Old,
                                                    freq: false,
                                                    higher: false,
                                                    reqType: Request_Cfg_Type.DefaultSafe,
                                                    NoUSBSuspend: true,
                                                    AVSVoltageInVolts: 1,
                                                    is15Vvalid : true,
                                                    GEUSBSuspend: false);
                                objFwep.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                                objfwg.msgList.Add(objFwep);

                                // Second PPS packet: the arguments match the first except for
                                // REG98, and it gets the same longer transmit and receive timers
                                // as the fixed-supply pair.
                                FwMsgCfg objFwep1 = new FwMsgCfg(false, true, SOP_TYPE.SOP0, true);
                                m_ObjConfHelp.m_objPDCtrl.RequestPacketSetting_PPS(// 15 pocket size
                                                    USbRegCode.PDctrl_REG98, //DEfault
                                                    (uint)PDOList[i].Index,
                                                    PDOList[i].Voltage,
                                                    PDOPieceOP_Old,
                                                    freq: false,
                                                    higher: false,
                                                    reqType: Request_Cfg_Type.DefaultSafe,
                                                    NoUSBSuspend: true,
                                                    AVSVoltageInVolts: 1,
                                                    is15Vvalid: true,
                                                    GEUSBSuspend: false);
                                objFwep1.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                                objFwep1.TxTimer = 500; // override the default timer of 200 ms
                                objFwep1.RxExpTimer = 500; // override the default timer of 200 ms
                                objfwg.msgList.Add(objFwep1);
                            }
                            PD_Controller.CommPORT = CommunicationPORT.PORT_A;
                        }
                        // Closing packet after all requests.
                        // InsertAssertionMessageListTimestamp(1, 1) fills m_databuffer_PDC, and
                        // that content is copied into this packet; its 5000 transmit timer is the
                        // longest in the group.
                        FwMsgCfg objfwep3 = new FwMsgCfg(false, false, SOP_TYPE.SOP0, true);
                        objfwep3.TxTimer = 5000; // override the default timer of 200 ms
                        m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1); // For last master request stop markers
                        objfwep3.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                        objfwg.msgList.Add(objfwep3);
                    }
                    catch (Exception ex)
                    {
                        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                    }
                }

                /// <summary>
                /// Collects, in order, the Request messages of successive PowerNegotiation AMS in
                /// the current window that were preceded by this check's firmware configuration
                /// ack. Each AMS that is found moves the search start to the next AMS. A request is
                /// kept only when a matching ack lies between the previous AMS and the request. An
                /// AMS that did not complete successfully marks the result Fail, but its request
                /// can still be collected.
                /// </summary>
                private List<PDMessage> PDOTransitionValidationFwCfg(PDTestResult ObjPDOTransition, int checkID)
                {
                    List<PDMessage> reqMsgArrivedList = new List<PDMessage>();
                    try
                    {
                        int totalCount = 0;
                        // Search cursor in AMS index space. It starts at the window's first AMS
                        // and moves past each match.
                        int out_prevmsgInd = objCurrentIterationDetail.iStAmsList;

                        // The loop counter only limits the number of searches to the window size;
                        // each pass searches from out_prevmsgInd, not from i.
                        for (int i = objCurrentIterationDetail.iStAmsList; i < objCurrentIterationDetail.iSPAmsList; i++)
                        {
                            AMS_validation.GetDesiredAMS_Param getParam = new AMS_validation.GetDesiredAMS_Param(out_prevmsgInd, objCurrentIterationDetail.iSPAmsList, AMS_validation.AMSName.PowerNegotiation);
                            AMS_validation.AtomicMessageSequence observedAMS = m_ObjPD2Helper.GetDesiredAMS(getParam, true, 0, AMS_validation.AMSStatus.Success, false, true, AMS_validation.AMSStatus_Secondary.Generic);
                            if (observedAMS != null)
                            {
                                // AmsIndex + 1 keeps the same AMS from being found twice.
                                // totalCount numbers the AMS found so far, for the error text
                                // below.
                                out_prevmsgInd = observedAMS.AmsIndex + 1;
                                totalCount++;
                                // The first element of the expected AMS is the Request. Its
                                // obtained index is a position in the port's TotalmsgList, which
                                // is read a few lines below.
                                int reqMsgInd = observedAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                                if (observedAMS.AMSCompletionStatus != AMS_validation.AMSStatus.Success)
                                {
                                    ObjPDOTransition.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                    ObjPDOTransition.UpdateTestDesc(
                                        string.Format("Check the AMS index {0} and confirm the failure",
                                        observedAMS.AmsIndex));
                                }
                                // The AMS just before the request's AMS sets the earliest point at
                                // which the configuration ack may appear.
                                AMS_validation.AtomicMessageSequence prevAms = objCurrentIterationDetail.amsList[observedAMS.AmsIndex - 1];
                                if (prevAms != null)
                                {
                                    // An ack matches when it is a FwConfigAck with secondary type
                                    // ack_52, its msgID equals checkID, and its global index lies
                                    // after the previous AMS's stop and before the request.
                                    // Example: if the previous AMS stops at 120 and the request is
                                    // at 140, an ack at 130 qualifies, while acks at 120 or 140 do
                                    // not.
                                    PDMessage configAck = objCurrentIterationDetail.msgList.Find(x => x.msgType == MsgType.FwConfigAck && x.msgTypeSec == MsgTypeSec.ack_52 && x.msgID == checkID && x.ActualGlobalIndex > prevAms.GlobalSpIndex && x.ActualGlobalIndex < reqMsgInd);
                                    if (configAck != null)
                                    {
                                        // A negative index means the AMS held no obtained Request
                                        // message. That case is reported as Error rather than
                                        // Fail.
                                        if (reqMsgInd >= 0)
                                        {
                                            PDMessage pdMsgObj = null;
                                            pdMsgObj = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[reqMsgInd];
                                            reqMsgArrivedList.Add(pdMsgObj);
                                        }
                                        else
                                        {
                                            ObjPDOTransition.UpdateTestDesc(string.Format("Unexpected error in the AMS sequence, Check the request transition : {0}", totalCount));
                                            ObjPDOTransition.UpdateTestResult(AppFrameWork.TestResult.Error);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                    }
                    return reqMsgArrivedList;
                }

                /// <summary>
                /// Compares the collected requests with the expected transition list. A count
                /// mismatch fails the overall result. Then, if no more requests arrived than were
                /// expected, each request's object position is checked against the expected Index
                /// at the same position, and one child check is added per request. Returns false if
                /// any comparison fails; the caller uses this to choose between full and fallback
                /// reporting.
                /// </summary>
                private bool ValidateReqMsgSeq(PDTestResult objPDOTransition, List<PDMessage> reqMsgArrived, List<PowerProfile> PDOTransList, bool trans1to1 = false)
                {
                    bool Result = true;
                    try
                    {
                        // Add Extra validations on expected PDO messages
                        if (reqMsgArrived.Count != PDOTransList.Count)
                        {
                            // Example: with 6 transitions expected and 4 found, the text reads
                            // "expected is 6 & Successful is 4" and the result is Fail; the 4
                            // found are still compared one by one below.
                            objPDOTransition.UpdateTestDesc(
                                string.Format("Total count of the request message sequence expected is {0} & Successful is {1}",
                                PDOTransList.Count, reqMsgArrived.Count));
                            objPDOTransition.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            Result = false;
                        }
                        // When more requests arrived than expected, the per-request comparison is
                        // skipped and only the count failure remains.
                        if (reqMsgArrived.Count <= PDOTransList.Count)
                        {
                            for (int i = 0; i < reqMsgArrived.Count; i++)
                            {
                                PDTestResult objCheckReq = new PDTestResult(TestValidationPriority.NonCritical);
                                PDOElement objPDO_Pwer = null;
                                double reqCurrent = 0;
                                PDOElement objPDO_index = null;
                                double reqPDO_index = 0;
                                UsbPDHelper.TryGetPayloadMsgElement(reqMsgArrived[i].PdoList, PDOEnum.ReqCurrentFld, out objPDO_Pwer);
                                if (objPDO_Pwer != null)
                                    reqCurrent = objPDO_Pwer.DecValue;
                                // The object position comes from the RDO's position field and
                                // defaults to 0 when the field is missing.
                                UsbPDHelper.TryGetPayloadMsgElement(reqMsgArrived[i].PdoList, PDOEnum.ReqObjectPositionFld, out objPDO_index);
                                if (objPDO_index != null)
                                    reqPDO_index = objPDO_index.DecValue;
                                // A single expected transition gets the "1 to 1" description.
                                // Otherwise the first request gets no description, and each later
                                // one names the previous and current expected Index.
                                if (PDOTransList.Count == 1)
                                {
                                    objCheckReq.UpdateTestDesc(string.Format(
                                                             "PDO Transition 1  to 1"));
                                    if (PDOTransList[i].Index == reqPDO_index)
                                        objCheckReq.UpdateTestResult(TestResult.Pass);
                                    else
                                    {
                                        objCheckReq.UpdateTestResult(TestResult.Fail);
                                        Result = false;
                                    }
                                }
                                else
                                {
                                    if (i == 0)
                                    {
                                        // Example: expected Indexes 1, 3, 2 and requested
                                        // positions 1, 3, 4 give Pass, Pass ("3" after "1") and
                                        // Fail ("3 to 2"), and Result becomes false.
                                        if (PDOTransList[i].Index == reqPDO_index)
                                            objCheckReq.UpdateTestResult(TestResult.Pass);
                                        else
                                        {
                                            Result = false;
                                            objCheckReq.UpdateTestResult(TestResult.Fail);
                                        }
                                    }
                                    else
                                    {
                                        objCheckReq.UpdateTestDesc(string.Format(
                                                               "PDO Transition {0} to {1} ",
                                                               PDOTransList[i - 1].Index,
                                                               PDOTransList[i].Index));
                                        if (PDOTransList.Count >= 1)
                                        {
                                            if (PDOTransList[i].Index == reqPDO_index )
                                                objCheckReq.UpdateTestResult(TestResult.Pass);
                                            else
                                            {
                                                objCheckReq.UpdateTestResult(TestResult.Fail);
                                                Result = false;
                                            }
                                        }
                                    }
                                }
                                // Each request gets its own child check, whether it passed or
                                // failed.
                                objPDOTransition.AddTest(objCheckReq);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                    }
                    return Result;
                }
                /// <summary>
                /// Tester-mode builder. It reads the VIF PDOs and, for PD2, keeps only fixed,
                /// variable and battery entries; for PD3 it keeps every entry. It expands them into
                /// a voltage transition sequence through GetAllVoltageTransitionFromPDOList, stores
                /// that sequence as the list for the mode, and appends the matching requests to
                /// MessageGroup_AfterPDC. An empty sequence is still stored, but nothing is sent.
                /// </summary>
                public void GetPDOReqConfigure(SupportedPDMode PDSpecMode)
                {
                    try
                    {
                        List<PowerProfile> DUTpickedPDOs = new List<PowerProfile>();
                        m_ObjConfHelp.GetPDOFromVIF(ref DUTpickedPDOs, true);

                        // @For PRSTC#4: Limit pdoTransList PDOs selection, for PD2.0 mode. Remove PPS and AVS APDOs.
                        List<PowerProfile> pdoTransList = new List<PowerProfile>();
                        if (PDSpecMode == SupportedPDMode.PD2p0)
                        {
                            for (int i = 0; i < DUTpickedPDOs.Count; i++)
                            {
                                if (DUTpickedPDOs[i].supplyType == PowerSupplyType.F_Supply || DUTpickedPDOs[i].supplyType == PowerSupplyType.V_Supply || DUTpickedPDOs[i].supplyType == PowerSupplyType.B_Supply)
                                {
                                    pdoTransList.Add(DUTpickedPDOs[i]);
                                }
                            }
                        }
                        else
                        {
                            // PD3 uses the VIF list itself, so PPS and AVS entries reach the
                            // transition builder. No APDO step list is passed here, unlike in
                            // GetPDOReqConfigureFwCfg.
                            pdoTransList = DUTpickedPDOs;
                        }

                        if (pdoTransList != null)
                        {
                            // Create Combinations of voltage tests
                            List<PowerProfile> ListOfPDOs = new List<PowerProfile>();
                            // A null APDO list and a false flag mean that only the given PDOs are
                            // combined into transitions.
                            ListOfPDOs = objPowerHelper.GetAllVoltageTransitionFromPDOList(pdoTransList, null, false);
                            if (PDSpecMode == SupportedPDMode.PD2p0)
                                PDOTransList_PD2Mode = ListOfPDOs;
                            else if (PDSpecMode == SupportedPDMode.PD3p0)
                                PDOTransList_PD3Mode = ListOfPDOs;
                            if (ListOfPDOs.Count > 0)
                            {
                                Send_All_Request(ListOfPDOs);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Tester communication is re-enabled here only on this failure path. On
                        // the normal path, Configure re-enables it after its base.Configure call.
                        m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true; // This makes last request message packet create not new, refer AutomaticOverrides
                        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                    }
                }
                /// <summary>
                /// Builds the expected sequence for capture-based validation and sends nothing. It
                /// refills dutPowProf from the VIF and, for PD2, keeps fixed, variable and battery
                /// entries. For PD3 it keeps every entry and, for each PPS-type entry, adds APDO
                /// step profiles at preset voltages that reuse the entry's current and object
                /// position. These steps go to GetAllVoltageTransitionFromPDOList together with a
                /// flag that is true when any steps were made.
                /// </summary>
                public void GetPDOReqConfigureFwCfg(SupportedPDMode PDSpecMode)
                {
                    try
                    {
                        bool pps_avsPresent = false;
                        PowerProfile ppsavsProfile = null;
                        double vFirstStep = 0;
                        double vAvsUpperStep = 0;
                        double vPpsUpperStep = 0;
                        double vSecondStep = 0;

                        // Replaced on every call, so CheckPDO_Transition looks up positions in the
                        // profiles from the most recent mode build.
                        dutPowProf = new List<PowerProfile>();
                        // Will be the HOst Capablities, may have more capablity at time for this DUT switching between 5v and 12v hence need to make configuration for the same
                        // FR Swap is not applicable for the FW cfg setting
                        m_ObjConfHelp.GetPDOFromVIF(ref dutPowProf, true);
                        List<PowerProfile> pdoTransList = new List<PowerProfile>();
                        List<PowerProfile> apdoProfileList = new List<PowerProfile>();
                        for (int indx = 0; indx < dutPowProf.Count; indx++)
                        {
                            if (PDSpecMode == SupportedPDMode.PD2p0)
                            {
                                if (dutPowProf[indx].supplyType == PowerSupplyType.F_Supply || dutPowProf[indx].supplyType == PowerSupplyType.V_Supply || dutPowProf[indx].supplyType == PowerSupplyType.B_Supply)
                                {
                                    pdoTransList.Add(dutPowProf[indx]);
                                }
                            }
                            else
                            {
                                // In PD3 mode, both the original PPS-type entry and its step
                                // profiles are kept: the entry goes to pdoTransList and the steps
                                // go to apdoProfileList.
                                if (dutPowProf[indx].supplyType == PowerSupplyType.PPS)
                                {
                                    switch (dutPowProf[indx].PrgPwrSupplyType)
                                    {
                                        case ProgrammablePowerSupplyType.SPR_PPS:
                                            vFirstStep = 5;
                                            vSecondStep = 6;
                                            // The upper step depends on the APDO's Voltage: 20 or
                                            // more gives 20, from 15 up to under 20 gives 15, and
                                            // anything lower gives 10. Example: 21 gives 20, 16
                                            // gives 15 and 11 gives 10, so the SPR PPS steps are
                                            // 5, 6 and one of those values.
                                            vPpsUpperStep = dutPowProf[indx].Voltage >= 20 ? 20 : dutPowProf[indx].Voltage >= 15 ? 15 : 10;
                                            double[] arrOfvoltage = { vFirstStep, vSecondStep, vPpsUpperStep };
                                            foreach (double volt in arrOfvoltage)
                                            {
                                                ppsavsProfile = new PowerProfile(volt, dutPowProf[indx].Current,
                                                        list: true,
                                                        type: dutPowProf[indx].supplyType,
                                                        objPos: dutPowProf[indx].Index,
                                                        pdoType: dutPowProf[indx].PrgPwrSupplyType,
                                                        current_Presode: 0);
                                                apdoProfileList.Add(ppsavsProfile);
                                            }
                                            pps_avsPresent = true;
                                            break;
                                        case ProgrammablePowerSupplyType.EPR_AVS:
                                            vFirstStep = 9;
                                            vSecondStep = 10;
                                            vAvsUpperStep = 12.5;
                                            // EPR AVS steps start at the APDO's own Voltage and
                                            // then go to 9, 10 and 12.5, each with the APDO's
                                            // current and object position.
                                            double[] arrayOfvoltage = { dutPowProf[indx].Voltage, vFirstStep, vSecondStep, vAvsUpperStep };
                                            foreach (double volt in arrayOfvoltage)
                                            {
                                                ppsavsProfile = new PowerProfile(volt, dutPowProf[indx].Current,
                                                        list: true,
                                                        type: dutPowProf[indx].supplyType,
                                                        objPos: dutPowProf[indx].Index,
                                                        pdoType: dutPowProf[indx].PrgPwrSupplyType,
                                                        current_Presode: 0);
                                                apdoProfileList.Add(ppsavsProfile);
                                            }
                                            pps_avsPresent = true;
                                            break;
                                        // Other programmable types add no steps and leave
                                        // pps_avsPresent unchanged, but the entry still reaches
                                        // pdoTransList below.
                                        default:
                                            PDValidationHelper.LogExceptionIntoDebugLogger("Invalid data found in DUT profile");
                                            break;
                                    }
                                    pdoTransList.Add(dutPowProf[indx]);
                                }
                                else
                                {
                                    pdoTransList.Add(dutPowProf[indx]);
                                }
                            }
                        }
                        if (pdoTransList != null)
                        {
                            switch (PDSpecMode)
                            {
                                case SupportedPDMode.PD2p0:
                                    // Create Combinations of voltage tests
                                    PDOTransList_PD2Mode = objPowerHelper.GetAllVoltageTransitionFromPDOList(pdoTransList, null, false);
                                    break;
                                case SupportedPDMode.PD3p0:
                                    // The PD3 sequence mixes the kept PDOs with the APDO steps.
                                    // With no PPS-type entry, the step list is empty and the flag
                                    // stays false.
                                    PDOTransList_PD3Mode = objPowerHelper.GetAllVoltageTransitionFromPDOList(pdoTransList, apdoProfileList, pps_avsPresent);
                                    break;
                                default:
                                    PDValidationHelper.LogExceptionIntoDebugLogger("Invalid data found in DUT profile");
                                    break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                    }
                }
                /// <summary>
                /// Firmware mode defers entirely to base.Configure and reports success regardless
                /// of its result. Tester mode raises iMaxTimer to 240 and builds the PD2 group
                /// (configured inside ConstructAfterPDCMessageGroup) and then the PD3 group. It
                /// configures the PD3 group with a second base.Configure while tester communication
                /// is still off.
                /// </summary>
                public override bool Configure()
                {
                    bool retVal = false;
                    try
                    {
                        if (IsFWImple)
                        {
                            retVal = true;
                            base.Configure();
                        }
                        else
                        {
                            m_ObjPD2Helper.iMaxTimer = 240;
                            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false; // This makes last request message packet create not new, refer AutomaticOverrides
                            retVal = ConstructAfterPDCMessageGroup();
                            TesterFields_Validation testerFields = new TesterFields_Validation(0, 0, 0);
                            m_ObjPD2Helper.UpdateTesterField_BU_Validation(testerFields);
                            // retVal is overwritten here, so the PD2 configuration result from
                            // ConstructAfterPDCMessageGroup does not reach the caller.
                            retVal = base.Configure();
                            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true; // This makes last request message packet create not new, refer AutomaticOverrides
                        }
                    }
                    catch (Exception ex)
                    {
                        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                    }
                    return retVal;
                }
                /// <summary>
                /// Returns true when the request sequence of any expected transition could not be
                /// matched. startIndex is a by-value parameter passed on by ref, so the caller's
                /// own value is not changed.
                /// </summary>
                public bool ValidatePDOTransition(PDTestResult objTestcase, List<PowerProfile> PDOTransList, int startIndex = 0)
                {
                    bool reqSeqError = false;
                    try
                    {
                        Multiple_PDO_Transition(objTestcase, PDOTransList, ref startIndex, ref reqSeqError);
                    }
                    catch (Exception ex)
                    {
                        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                    }
                    return reqSeqError;
                }
             
                /// <summary>
                /// All seven checks start as Pass and can only be set to Fail later, so a check
                /// passes only if no transition failed it.
                /// </summary>
                private void Multiple_PDO_Transition(PDTestResult objTestcase, List<PowerProfile> PDOTransList, ref int startIndex, ref bool reqSeqError)
                {
                    objCheck1.UpdateTestResult(TestResult.Pass);
                    objCheck2.UpdateTestResult(TestResult.Pass);
                    objCheck3.UpdateTestResult(TestResult.Pass);
                    objCheck4.UpdateTestResult(TestResult.Pass);
                    objCheck5.UpdateTestResult(TestResult.Pass);
                    objCheck6.UpdateTestResult(TestResult.Pass);
                    objCheck7.UpdateTestResult(TestResult.Pass);

                    // Counts successful transitions. The first success only fills the
                    // previous-message slots, because no earlier level exists to compare against.
                    int transitionIndex = 0;
                    PDMessage reqMessage = null;
                    PDMessage accmsg = null;
                    PDMessage psrdymsg = null;
                    PDMessage prevReqMessage = null;
                    PDMessage prevAccMessage = null;
                    PDMessage prevPsRdyMessage = null;
                    // Passed by ref into every ValidateSlewRate call of this run, including the
                    // APDO ones, so whatever one transition leaves here is seen by the next.
                    double prevObj_Pos = 1;
                    for (int i = 0; i < PDOTransList.Count; i++)
                    {
                        // Looks up the Request, Accept and PS_RDY for the expected object
                        // position, searching after startIndex. iPrevmsgInd then moves the cursor
                        // past what was consumed, so the next transition searches further on.
                        TestCaseHelper.ReturnStatus retVal = m_ObjPD2Helper.ValidateRequestAms(objCurrentIterationDetail.msgList, PDOTransList[i].Index, out reqMessage, out accmsg, out psrdymsg, 0, startIndex + 1);
                        if (!retVal.Status)
                        {
                            // A missing sequence still moves the cursor forward and copies the
                            // helper's result and error text into the test case. Later transitions
                            // are still attempted, but checks 1 to 7 are not attached at the end.
                            startIndex = retVal.iPrevmsgInd;
                            reqSeqError = true;
                            objTestcase.UpdateTestResult(retVal.PDCtestRes);
                            objTestcase.UpdateTestDesc(retVal.GetError());
                        }
                        else
                        {
                            // Common for all tests
                            m_ObjPD2Helper.validationUUTResponse(objCheck1, objCheck2, accmsg, psrdymsg);
                            startIndex = retVal.iPrevmsgInd;

                            // Until one transition succeeds there is no previous request, so the
                            // first success skips every VBUS check.
                            if (transitionIndex == 0)
                            {
                                prevReqMessage = reqMessage;
                                prevAccMessage = accmsg;
                                prevPsRdyMessage = psrdymsg;
                            }
                            else
                            {
                                int index = PDOTransList[i].Index;

                                PDMessage prevReqMsg = prevReqMessage;
                                PDOElement reqElementP = null;
                                double preReqObj_Pos = 0;
                                PDOElement reqElementP_Index = null;
                                double prereqPDO_Index = 0;
                                UsbPDHelper.TryGetPayloadMsgElement(prevReqMsg.PdoList, PDOEnum.ReqCurrentFld, out reqElementP);
                                if (reqElementP != null)
                                    preReqObj_Pos = reqElementP.DecValue;
                                UsbPDHelper.TryGetPayloadMsgElement(prevReqMsg.PdoList, PDOEnum.ReqObjectPositionFld, out reqElementP_Index);
                                if (reqElementP_Index != null)
                                    prereqPDO_Index = reqElementP_Index.DecValue;

                                PDMessage reqMsg = reqMessage;
                                PDOElement reqElementC = null;
                                double currentReqObj = 0;
                                PDOElement reqElementC_Index = null;
                                double currentreqPDO_Index = 0;
                                UsbPDHelper.TryGetPayloadMsgElement(reqMsg.PdoList, PDOEnum.ReqCurrentFld, out reqElementC);
                                if (reqElementC != null)
                                    currentReqObj = reqElementC.DecValue;
                                UsbPDHelper.TryGetPayloadMsgElement(reqMsg.PdoList, PDOEnum.ReqObjectPositionFld, out reqElementC_Index);
                                if (reqElementC_Index != null)
                                    currentreqPDO_Index = reqElementC_Index.DecValue;

                                // VBUS average starting 10 ms before the request's start, with
                                // 0.01 as the window argument. It is rounded to 2 decimals before
                                // the range test.
                                double vbus_pos_reqT = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ModuleData.chVS,
                                                                                                                             reqMsg.dStartTime - .01,
                                                                                                                             0.01,
                                                                                                                             out double endTime, out double startTime);
                                string results = "";
                                vbus_pos_reqT = Math.Round(vbus_pos_reqT, 2);
                                double vNewMin = 0;
                                double vNewMax = 0;
                                // Both the request-time and accept-time readings are tested
                                // against the limits of the previous list entry, because VBUS has
                                // not yet been asked to move. Example: going from a 5 V entry to a
                                // 9 V entry, both readings must fall within the 5 V entry's
                                // limits.
                                double vPrevOutputVoltage = PDOTransList[i - 1].Voltage;
                                objPowerHelper.VoltageMin_MaxLimits(PDOTransList, i - 1, ref vNewMin, ref vNewMax);
                                if ((vbus_pos_reqT < vNewMin) || (vbus_pos_reqT > vNewMax))
                                {
                                    objCheck3.UpdateTestResult(TestResult.Fail);
                                    results = string.Format("PDO #{0} FAIL: ", index);
                                }
                                else
                                {
                                    results = string.Format("PDO #{0} PASS: ", index);
                                }
                                objCheck3.UpdateTestDesc(
                                                        string.Format(
                                                        "{0}Measured VBUS voltage at request message: {1}V at time {2}s. Expected range[{3}V ~ {4}V].",
                                                         results,
                                                         vbus_pos_reqT.ToString(),
                                                         reqMsg.dStartTime - .01,
                                                         vNewMin,
                                                         vNewMax));
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information,""+
                                string.Format(
                                                        "Voltage at request message : {0}  V at time {1} s", vbus_pos_reqT.ToString(), reqMsg.dStartTime - .01) + 
                                                        string.Format("dPrevVolt {0} , PDOTranList {1} and dMaxLimit {2}V and dMinLimit {3}V", vPrevOutputVoltage, i - 1, vNewMax, vNewMin));
                                // The accept reading averages from the Accept's start with a 0.001
                                // argument. It is logged before rounding and tested after
                                // rounding.
                                double vbus_pos_accT = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ModuleData.chVS,
                                                                                                                             accmsg.dStartTime,
                                                                                                                             0.001,
                                                                                                                             out double endTime1, out double startTime1);
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, ""+
                                string.Format(
                                                        "Voltage at accept message :{0} V", vbus_pos_accT.ToString()));
                                results = "";
                                vbus_pos_accT = Math.Round(vbus_pos_accT, 2);
                                if ((vbus_pos_accT < vNewMin) || (vbus_pos_accT > vNewMax))
                                {
                                    objCheck3.UpdateTestResult(TestResult.Fail);
                                    results = string.Format("PDO #{0} FAIL: ", index);
                                }
                                else
                                {
                                    results = string.Format("PDO #{0} PASS: ", index);
                                }
                                objCheck3.UpdateTestDesc(
                                                        string.Format(
                                                        "{0}Measured VBUS voltage at Accept message: {1}V at time {2}s. Expected range[{3}V ~ {4}V]",
                                                         results,
                                                         vbus_pos_accT.ToString(),
                                                         accmsg.dStartTime,
                                                         vNewMin,
                                                         vNewMax));
                                // The slew check for check 4 is fed from the Request, Accept and
                                // PS_RDY of this transition.
                                m_ObjPD2Helper.ValidateSlewRate(objCheck4, reqMsg, accmsg, psrdymsg, ref prevObj_Pos);

                                // Checks 5 and 6 time the move from vPrevOutputVoltage, the
                                // previous entry's voltage, to this entry's Voltage.
                                Check5_6(PDOTransList, accmsg, psrdymsg, i, index, out double vbusMin, out double vbusMax, vPrevOutputVoltage, out double vPresentOutputVoltage);

                                // PS_RDY reading: an average from 50 ms after the PS_RDY's stop
                                // with a 0.0015 argument, compared with the limits of the current
                                // entry i. Example: for a 5 V to 9 V transition, this reading is
                                // compared with the 9 V entry's limits.
                                double vbus_pos_psRdyT = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ModuleData.chVS,
                                                                                                                             psrdymsg.dStopTime + 0.05,
                                                                                                                             0.0015,
                                                                                                                             out double endTime2, out double startTime2);
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, ""+
                                string.Format(
                                                        "Voltage at psRDY message :{0} V", vbus_pos_psRdyT.ToString()));
                                results = "";
                                objPowerHelper.VoltageMin_MaxLimits(PDOTransList, i, ref vNewMin, ref vNewMax);
                                vbus_pos_psRdyT = Math.Round(vbus_pos_psRdyT, 2);
                                if ((vbus_pos_psRdyT < vNewMin) || (vbus_pos_psRdyT > vNewMax))
                                {
                                    objCheck7.UpdateTestResult(TestResult.Fail);
                                    results = string.Format("PDO #{0} FAIL: ", index);
                                }
                                else
                                {
                                    objCheck7.UpdateTestResult(TestResult.Pass);
                                    results = string.Format("PDO #{0} PASS: ", index);
                                }
                                objCheck7.UpdateTestDesc(
                                                        string.Format(
                                                        "{0}Measured VBUS voltage at PS_RDY {1}V at time {2}. Expected range[{3}V ~ {4}V]",
                                                         results,
                                                         vbus_pos_psRdyT.ToString(),
                                                         psrdymsg.dStopTime,
                                                         vNewMin,
                                                         vNewMax));
                                // APDO checks run only in a PD_3p0 window. They use i as an index
                                // into PDOTransList_PD3Mode, which is the list passed in for that
                                // revision.
                                if (testConditionRev == PD_Spec_Revision.PD_3p0)
                                    ValidateAPDOTransition(reqMsg, accmsg, psrdymsg, i, ref prevObj_Pos);
                            }
                            transitionIndex++;
                            // The previous-message slots track the last successful transition;
                            // failed lookups leave them unchanged.
                            prevReqMessage = reqMessage;
                            prevAccMessage = accmsg;
                            prevPsRdyMessage = psrdymsg;
                        }
                    }
                    // Checks 1 to 7 are attached only if every request sequence was found.
                    // ValidatePDOTransitionFwCfg attaches checks 8 to 10 itself.
                    if (!reqSeqError)
                    {
                        objTestcase.AddTest(objCheck1);
                        objTestcase.AddTest(objCheck2);
                        objTestcase.AddTest(objCheck3);
                        objTestcase.AddTest(objCheck4);
                        objTestcase.AddTest(objCheck5);
                        objTestcase.AddTest(objCheck6);
                        objTestcase.AddTest(objCheck7);
                    }
                }
                /// <summary>
                /// Runs the timing windows for checks 5 and 6. A rising step starts the windows at
                /// the Accept's start; a falling step starts them at the GoodCRC that answered the
                /// Accept. Check 5 gets that start with 0.285 as its window argument, and check 6
                /// gets the start plus 0.285 with 0.1. Example: an Accept at 3.200 s on a rise
                /// gives starts of 3.200 s and 3.485 s.
                /// </summary>
                private void Check5_6(List<PowerProfile> PDOTransList, PDMessage accmsg, PDMessage psrdymsg, int i, int index, out double VbusMin, out double VbusMaxA, double dPrevVolt, out double dPrsntVolt)
                {
                    VbusMin = 0;
                    VbusMaxA = 0;
                    dPrsntVolt = 0;
                    try
                    {
                        dPrsntVolt = PDOTransList[i].Voltage;
                        // Equal voltages take the falling branch.
                        if (dPrsntVolt > dPrevVolt)
                        {
                            objPowerHelper.ValidateVBUSWithIn_tSrcReady(objCheck5, dPrevVolt, dPrsntVolt, accmsg.dStartTime, 0.285, true, PDOTransList[i], false, false, false, false);
                            objPowerHelper.ValidateVBUSWithIn_tSrcReady(objCheck6, dPrevVolt, dPrsntVolt, accmsg.dStartTime + 0.285, 0.1, true, PDOTransList[i], true, false, false, false);
                        }
                        else
                        {
                            // When this lookup returns null, the next line throws, and the catch
                            // logs the failure, leaving checks 5 and 6 unchanged.
                            PDMessage acceptGoodCRC = AMS_validation.PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, MsgType.Accept, accmsg.ActualGlobalIndex, false, out int goodCrcIndex, out bool goodCrcFound, false);
                            objPowerHelper.ValidateVBUSWithIn_tSrcReady(objCheck5, dPrevVolt, dPrsntVolt, acceptGoodCRC.dStartTime, 0.285, false, PDOTransList[i], false, false, false, false);
                            objPowerHelper.ValidateVBUSWithIn_tSrcReady(objCheck6, dPrevVolt, dPrsntVolt, acceptGoodCRC.dStartTime + 0.285, 0.1, false, PDOTransList[i], true, false, false, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "Check6 ->>" + ex);
                    }
                }
                /// <summary>
                /// Firmware mode registers a step condition per PD mode before base.Validate and
                /// runs the per-mode checks after it. Tester mode returns the empty result created
                /// here, and only base.Validate does any work.
                /// </summary>
                public override PDTestResult Validate()
                {
                    PDTestResult retVal = new PDTestResult("PDO Transistion ", ""); //Empty test step
                    try
                    {
                        if(IsFWImple)
                            PreVal();
                        // Longer packet timeouts for reading the full capture, raised from the 50
                        // s set in the constructor.
                        m_ObjConfHelp.MaxPktWaitTimeOut = 400;
                        m_ObjConfHelp.PacketReadWaitTimer_Sec = 400;

                        base.Validate();
                        if (IsFWImple)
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
                private void ValidationChanges_FirmwareConfig(PDTestResult retVal)
                {
                    try
                    {
                        // The dictionary is copied to a list so that each mode has a position i.
                        // That position, not the key, selects the AMS and message windows in
                        // ValidatePDOTransitionFwCfg, and the dictionary's enumeration order
                        // decides the order of the modes.
                        List<KeyValuePair<int, PDModeDetails>> pdm_e = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                        for (int i = 0; i < pdm_e.Count; i++)
                        {
                            // One child result per mode, named from its test condition and filled
                            // by ValidatePDOTransitionFwCfg.
                            PDTestResult checkPerTestMode = new PDTestResult("PD2 and PD3 Mode");
                            // As the test condition wont complete with the test and condition name result complete in one go
                            checkPerTestMode.TestName = pdm_e[i].Value.TestConditionName;
                            ValidatePDOTransitionFwCfg(checkPerTestMode, i, pdm_e[i].Value.rev);
                            retVal.AddTest(checkPerTestMode);
                        }
                    }
                    catch (Exception ex)
                    {
                        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                    }
                }

                /// <summary>
                /// Validates one PD mode window. It narrows the capture to the window's AMS and
                /// message ranges, rebuilds the expected list for the window's revision, and
                /// recreates all checks. It then requires a MasterPDORequest AMS and invariant
                /// source capabilities before comparing requests and measuring transitions. Any
                /// revision other than PD_2p0 or PD_3p0 leaves the expected list null.
                /// </summary>
                private void ValidatePDOTransitionFwCfg(PDTestResult revTestResult, int i, PD_Spec_Revision rev = PD_Spec_Revision.Revision_NA)
                {
                    try
                    {
                        List<AMS_validation.AtomicMessageSequence> allAmsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                        List<PDMessage> allPDMessageList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                        int stAMSIndex = -1;
                        int spAMSIndex = -1;
                        // Start and stop of this mode's AMS range and, on the next call, of its
                        // message range. Both are indexes into the whole-port lists fetched above.
                        m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out stAMSIndex, out spAMSIndex, allAmsList);

                        int stMsgIndex, spMsgIndex;
                        m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out stMsgIndex, out spMsgIndex, allPDMessageList);
                        // Shared with every helper below, so it must be set before any of them
                        // runs.
                        objCurrentIterationDetail = new CurrentIterationDetails(allPDMessageList, stMsgIndex, spMsgIndex, allAmsList, stAMSIndex, spAMSIndex);

                        // It shld come from AMS Test condition
                        testConditionRev = rev;

                        PDTestResult checkPD_PDOTransistion = new PDTestResult(TestValidationPriority.NonCritical);
                        List<PowerProfile> PDOTransList = null;

                        // GetPDOReqConfigureFwCfg overwrites dutPowProf and the list for this
                        // revision, so each window gets a freshly built expectation.
                        if (rev == PD_Spec_Revision.PD_2p0)
                        {
                            GetPDOReqConfigureFwCfg(SupportedPDMode.PD2p0);
                            checkPD_PDOTransistion = new PDTestResult("PDO Transition in PD2.0 Mode ");
                            PDOTransList = PDOTransList_PD2Mode;
                        }
                        else if (rev == PD_Spec_Revision.PD_3p0)
                        {
                            GetPDOReqConfigureFwCfg(SupportedPDMode.PD3p0);
                            checkPD_PDOTransistion = new PDTestResult("PDO Transition in PD3.0 Mode ");
                            PDOTransList = PDOTransList_PD3Mode;
                        }

                        // Intialize the assertion components
                        InitializeAssertion();

                        bool bGetRDONull = false;
                        // The same check ID goes to FindAMSForCheckID,
                        // ValidateUUTSourceCap_HasInvariantPDO and the ack search in
                        // PDOTransitionValidationFwCfg.
                        int CheckID = 1;
                        int prevmsgInd = 0;
                        int spmsgInd = 0;
                        // Without a MasterPDORequest AMS for this check, no transitions are
                        // evaluated and only an Error result is added.
                        AMS_validation.AtomicMessageSequence masterReqAms = m_ObjPD2Helper.FindAMSForCheckID(revTestResult, CheckID, objCurrentIterationDetail, out prevmsgInd, out spmsgInd, AMS_validation.AMSName.MasterPDORequest);
                        if (masterReqAms != null)
                        {
                            // Evaluates the unit's source capabilities into checks 1, 2, 8, 9 and
                            // 10. When bGetRDONull comes back true, the first collected request is
                            // dropped before the comparison.
                            bool passDevCapti = objPowerHelper.ValidateUUTSourceCap_HasInvariantPDO(objCheck1, objCheck2, objCheck8, objCheck9, objCheck10, objCurrentIterationDetail, CheckID, out bGetRDONull, rev);
                            if (passDevCapti)
                            {
                                List<PDMessage> reqMsgArrivedList = PDOTransitionValidationFwCfg(checkPD_PDOTransistion, CheckID);

                                if (
                                    (bGetRDONull == true)
                                    &&
                                    (reqMsgArrivedList.Count > 0)
                                    )
                                    reqMsgArrivedList.RemoveAt(0);
                                // Writes the error message if any in the validation
                                bool listCheck = ValidateReqMsgSeq(checkPD_PDOTransistion, reqMsgArrivedList, PDOTransList, true);
                                if (listCheck)
                                {
                                    // For a matching sequence, the overall sequence result is
                                    // added first, then the per-transition checks from
                                    // ValidatePDOTransition, and then checks 8 to 10. The
                                    // transition search starts at the window's first message
                                    // index.
                                    revTestResult.AddTest(checkPD_PDOTransistion);
                                    ValidatePDOTransition(revTestResult, PDOTransList, objCurrentIterationDetail.iStMsgList);
                                    revTestResult.AddTest(objCheck8);
                                    revTestResult.AddTest(objCheck9);
                                    revTestResult.AddTest(objCheck10);
                                }
                                else
                                {
                                    // As may not have the correct sequence of operation, But still we need to validate more err
                                    // Hence if the datalist count does not match sequence count then no need for further iteration
                                    revTestResult.AddTest(checkPD_PDOTransistion);

                                    // Continue with the above test and validate more test criteria on the same test case
                                    objCheck1.TestResult = checkPD_PDOTransistion.TestResult;
                                    // When the sequence does not match, checks 1 to 10 all copy
                                    // the overall sequence result instead of being measured.
                                    revTestResult.AddTest(objCheck1);
                                    objCheck2.TestResult = checkPD_PDOTransistion.TestResult;
                                    revTestResult.AddTest(objCheck2);
                                    objCheck3.TestResult = checkPD_PDOTransistion.TestResult;
                                    revTestResult.AddTest(objCheck3);

                                    objCheck4.TestResult = checkPD_PDOTransistion.TestResult;
                                    revTestResult.AddTest(objCheck4);

                                    objCheck5.TestResult = checkPD_PDOTransistion.TestResult;
                                    revTestResult.AddTest(objCheck5);

                                    objCheck6.TestResult = checkPD_PDOTransistion.TestResult;
                                    revTestResult.AddTest(objCheck6);

                                    objCheck7.TestResult = checkPD_PDOTransistion.TestResult;
                                    revTestResult.AddTest(objCheck7);

                                    objCheck8.TestResult = checkPD_PDOTransistion.TestResult;
                                    revTestResult.AddTest(objCheck8);
                                    objCheck9.TestResult = checkPD_PDOTransistion.TestResult;
                                    revTestResult.AddTest(objCheck9);
                                    objCheck10.TestResult = checkPD_PDOTransistion.TestResult;
                                    revTestResult.AddTest(objCheck10);
                                }
                            }
                            else
                            {
                                // May not be possible to go avobe check, In the step 1 itself
                                // hence do not continue if not invariant
                                revTestResult.AddTest(objCheck1);
                                // When the source capabilities fail, checks 1, 2 and 8 to 10 keep
                                // what ValidateUUTSourceCap_HasInvariantPDO set, and checks 3 to 7
                                // are failed without any transition being measured.
                                revTestResult.AddTest(objCheck2);

                                objCheck3.UpdateTestResult(TestResult.Fail);
                                revTestResult.AddTest(objCheck3);

                                objCheck4.UpdateTestResult(TestResult.Fail);
                                revTestResult.AddTest(objCheck4);

                                objCheck5.UpdateTestResult(TestResult.Fail);
                                revTestResult.AddTest(objCheck5);

                                objCheck6.UpdateTestResult(TestResult.Fail);
                                revTestResult.AddTest(objCheck6);

                                objCheck7.UpdateTestResult(TestResult.Fail);
                                revTestResult.AddTest(objCheck7);

                                revTestResult.AddTest(objCheck8);
                                revTestResult.AddTest(objCheck9);
                                revTestResult.AddTest(objCheck10);
                            }
                        }
                        else
                        {
                            // May not be possible to go avobe check, In the step 1 itself
                            // hence do not continue if sequence not found
                            checkPD_PDOTransistion.UpdateTestResult(TestResult.Error);
                            // Reported as Error, not Fail, because no request transition was found
                            // in the window.
                            checkPD_PDOTransistion.UpdateTestDesc("No request transition found, Check the protocol capture and confirm the failure");
                            revTestResult.AddTest(checkPD_PDOTransistion);
                        }
                        // PPS checks 8 to 12 and AVS checks 13 to 17 are added only if an APDO
                        // transition of that kind was validated; otherwise they stay out of the
                        // report.
                        if (testConditionRev == PD_Spec_Revision.PD_3p0)
                        {
                            if(isPpsTransitionStarted)
                            {
                                revTestResult.AddTest(objCheck8_Pps);
                                revTestResult.AddTest(objCheck9_Pps);
                                revTestResult.AddTest(objCheck10_Pps);
                                revTestResult.AddTest(objCheck11);
                                revTestResult.AddTest(objCheck12);

                            }

                            if (isSprAvsTransitionStarted)
                            {
                                revTestResult.AddTest(objCheck13);
                                revTestResult.AddTest(objCheck14);
                                revTestResult.AddTest(objCheck15);
                                revTestResult.AddTest(objCheck16);
                                revTestResult.AddTest(objCheck17);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                    }
                }
                /// <summary>
                /// Registers step ID "1" in the test-step metadata for every PD mode key.
                /// </summary>
                public void PreVal()
                {
                    try
                    {
                        foreach (KeyValuePair<int, PDModeDetails> objPdm_e in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                        {
                            objPDMTestStepMetaData.pdmTestStepConditions.Add(objPdm_e.Key, new PDMStepID("1"));
                        }
                    }
                    catch (Exception ex)
                    {
                        PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                    }
                }

                /// <summary>
                /// Runs the APDO checks for transition i of the PD3 list, with the entry's
                /// programmable type choosing the AVS or PPS path. CheckPDO_Transition must find
                /// that the nearest earlier Request also targeted that type, and it supplies the
                /// VBUS measured after that earlier request's response as the previous voltage.
                /// Only then do the type-specific checks run and the matching reporting flag get
                /// set. Entries of any other type do nothing here.
                /// </summary>
                public void ValidateAPDOTransition(PDMessage reqPdMsg, PDMessage acceptMsg, PDMessage psRdyMsg, int transitionIndex, ref double prevObj_Pos)
                {
                    double vNewPrevReqOutputVoltage = 0;
                    try
                    {
                        if (PDOTransList_PD3Mode[transitionIndex].PrgPwrSupplyType == ProgrammablePowerSupplyType.EPR_AVS)
                        {
                            if (CheckPDO_Transition(reqPdMsg, psRdyMsg, PDOTransList_PD3Mode[transitionIndex].PrgPwrSupplyType, ref vNewPrevReqOutputVoltage))
                            {
                                ValidateAVS_APDOTransition(reqPdMsg, acceptMsg, psRdyMsg, vNewPrevReqOutputVoltage, ref prevObj_Pos);
                                // Set after the checks run, whatever their results, so the AVS
                                // checks appear in the report once any AVS transition has been
                                // validated.
                                isSprAvsTransitionStarted = true;
                            }
                        }
                        else if (PDOTransList_PD3Mode[transitionIndex].PrgPwrSupplyType == ProgrammablePowerSupplyType.SPR_PPS)
                        {
                            if (CheckPDO_Transition(reqPdMsg, psRdyMsg, PDOTransList_PD3Mode[transitionIndex].PrgPwrSupplyType, ref vNewPrevReqOutputVoltage))
                            {
                                ValidatePPS_APDOTransition(reqPdMsg, acceptMsg, psRdyMsg, vNewPrevReqOutputVoltage, ref prevObj_Pos);
                                isPpsTransitionStarted = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        PDValidationHelper.LogExceptionIntoDebugLogger(MethodBase.GetCurrentMethod().Name + ex);
                    }
                }

                /// <summary>
                /// Runs the AVS transition checks in a fixed order. The slew result goes into check
                /// 13. Then, if the Accept's GoodCRC is present, small or large step timing goes
                /// into check 14 or 15, the valid range into check 16 and the PS_RDY level into
                /// check 17. The step method returns the vNew limits and the range method returns
                /// the VBUS reading, and the PS_RDY check needs both, so these calls cannot be
                /// reordered.
                /// </summary>
                private void ValidateAVS_APDOTransition(PDMessage reqPdMsg, PDMessage acceptMsg, PDMessage psRdyMsg, double vNewPrevReqOutputVoltage, ref double prevObj_Pos)
                {
                    PDMessage acceptGoodCRCPdMsg = null;
                    double tTransDifference = 0;
                    double vNewMin = 0; // Max - 10% or Min + 10%
                    double vNewMax = 0; // Max + 10% or Min - 10%
                    double vBusAtPsRdy = 0;
                    try
                    {
                        m_ObjPD2Helper.ValidateSlewRate(objCheck13, reqPdMsg, acceptMsg, psRdyMsg, ref prevObj_Pos);

                        // The GoodCRC that answered the Accept marks the start of the transition
                        // time. Without it, none of checks 14 to 17 is touched.
                        acceptGoodCRCPdMsg = AMS_validation.PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetail.msgList, MsgType.Accept, acceptMsg.ActualGlobalIndex, false, out int goodCrcIndex, out bool goodCrcFound, false);
                        if (acceptGoodCRCPdMsg != null)
                        {
                            // Validate AVS Source i.e. SPR AVS & EPR AVS in AVS mode
                            // AVS step voltage of less than or equal to vAvsSmallStep. Delay of tAvsSrcTransSmall
                            // AVS step voltage of greater than vPpsSmallStep.Delay of tAvsSrcTransLarge.
                            Validate_SmallAndLargeVoltageStep(objCheck14, objCheck15, reqPdMsg, psRdyMsg, acceptGoodCRCPdMsg, vNewPrevReqOutputVoltage, ref vNewMin, ref vNewMax, ref tTransDifference, PDSpecLimits.vAvsSmallStep_Max, PDSpecLimits.tAvsSrcTransLarge);
                            ValidateVoltageValidRange(objCheck16, reqPdMsg, psRdyMsg, tTransDifference, ref vBusAtPsRdy);
                            ValidatePs_RdyCheck(objCheck17, psRdyMsg, vNewMin, vNewMax, vBusAtPsRdy);
                            // Only one of checks 14 and 15 is evaluated per transition; whichever
                            // is still NotApplicable is shown as NotTested instead.
                            objCheck14.TestResult = objCheck14.TestResult == TestResult.NotApplicable ? TestResult.NotTested : objCheck14.TestResult;
                            objCheck15.TestResult = objCheck15.TestResult == TestResult.NotApplicable ? TestResult.NotTested : objCheck15.TestResult;
                        }
                    }
                    catch (Exception ex)
                    {
                        PDValidationHelper.LogExceptionIntoDebugLogger(MethodBase.GetCurrentMethod().Name + ex);
                    }
                }

                /// <summary>
                /// Follows the same sequence as the AVS path, but with PPS limits and checks 8_Pps
                /// to 12. Large steps here also go through the CL-mode current test, and the range
                /// check uses vPpsValid. The slew check shares prevObj_Pos with the slew checks in
                /// Multiple_PDO_Transition.
                /// </summary>
                private void ValidatePPS_APDOTransition(PDMessage reqPdMsg, PDMessage acceptMsg, PDMessage psRdyMsg, double vNewPrevReqOutputVoltage, ref double prevObj_Pos)
                {
                    PDMessage acceptGoodCRCPdMsg = null;
                    double tTransDifference = 0;
                    double vNewMin = 0; // Max - 10% or Min + 10%
                    double vNewMax = 0; // Max + 10% or Min - 10%
                    double vBusAtPsRdy = 0;
                    try
                    {
                        m_ObjPD2Helper.ValidateSlewRate(objCheck8_Pps, reqPdMsg, acceptMsg, psRdyMsg, ref prevObj_Pos);

                        acceptGoodCRCPdMsg = AMS_validation.PDStateMachine.VerifyGoodCRCresponse(objCurrentIterationDetail.msgList, MsgType.Accept, acceptMsg.ActualGlobalIndex, false, out int goodCrcIndex, out bool goodCrcFound, false);
                        if (acceptGoodCRCPdMsg != null)
                        {
                            // SPR PPS Sources
                            // PPS step magnitude of less than or equal to vPpsSmallStep. Delay of tPpsSrcTransSmall
                            // PPS step magnitude of greater than vPpsSmallStep. Delay of tPpsSrcTransLarge or sink in CL mode.
                            Validate_SmallAndLargeVoltageStep(objCheck9_Pps, objCheck10_Pps, reqPdMsg, psRdyMsg, acceptGoodCRCPdMsg, vNewPrevReqOutputVoltage, ref vNewMin, ref vNewMax, ref tTransDifference, PDSpecLimits.vPpsSmallStep_Max, PDSpecLimits.tPpsSrcTransLarge, true, true);
                            ValidateVoltageValidRange(objCheck11, reqPdMsg, psRdyMsg, tTransDifference, ref vBusAtPsRdy, true);
                            ValidatePs_RdyCheck(objCheck12, psRdyMsg, vNewMin, vNewMax, vBusAtPsRdy, true);
                            objCheck9_Pps.TestResult = objCheck9_Pps.TestResult == TestResult.NotApplicable ? TestResult.NotTested : objCheck9_Pps.TestResult;
                            objCheck10_Pps.TestResult = objCheck10_Pps.TestResult == TestResult.NotApplicable ? TestResult.NotTested : objCheck10_Pps.TestResult;
                        }
                    }
                    catch (Exception ex)
                    {
                        PDValidationHelper.LogExceptionIntoDebugLogger(MethodBase.GetCurrentMethod().Name + ex);
                    }
                }
                /// <summary>
                /// Recreates every result object for a new PD mode window, so results from an
                /// earlier window are not carried into the next one.
                /// </summary>
                private void InitializeAssertion()
                {
                    try
                    {
                        objCheck1 = new PDTestResult("Check Accept", "TEST.PD.PS.SRC.2#1");
                        objCheck2 = new PDTestResult("Check PsRdy", "TEST.PD.PS.SRC.2#2");
                        objCheck3 = new PDTestResult("Check Vbus is within the vSrcNew or vNewPresentRequestOutputVoltage", "TEST.PD.PS.SRC.2#3");
                        objCheck4 = new PDTestResult("Vbus transition", "TEST.PD.PS.SRC.2#4");
                        objCheck5 = new PDTestResult("Vbus transition", "TEST.PD.PS.SRC.2#5");
                        objCheck6 = new PDTestResult("Vbus transition", "TEST.PD.PS.SRC.2#6");
                        objCheck7 = new PDTestResult("UUT does not send PS_RDY before the VBUS is within vSrcNew or vNewPresentRequestOutputVoltage", "TEST.PD.PS.SRC.2#7");
                        objCheck8 = new PDTestResult("Check Source Capability matches VIF", "TEST.PD.PS.SRC.2#8");
                        objCheck9 = new PDTestResult("Check Accept", "TEST.PD.PS.SRC.2#9");
                        objCheck10 = new PDTestResult("Check No Source Cap or Source Cap mismatches VIF", "TEST.PD.PS.SRC.2#10");
                        objCheck8_Pps = new PDTestResult("Check vPpsSlewPos and vPpsSlewNeg", "TEST.PD.PS.SRC.2#8");
                        objCheck9_Pps = new PDTestResult("Check tPpsSrcTransSmall", "TEST.PD.PS.SRC.2#9");
                        objCheck10_Pps = new PDTestResult("Check tPpsSrcTransLarge", "TEST.PD.PS.SRC.2#10");
                        objCheck11 = new PDTestResult("Check vPpsValid", "TEST.PD.PS.SRC.2#11");
                        // The names of checks 12 and 17 are built from the declared names of the
                        // Source origin and the Control message type.
                        objCheck12 = new PDTestResult($"Check vPpsNew and {OriginType.Source.DeclaredName()} {MsgType.Control.DeclaredName()} message", "TEST.PD.PS.SRC.2#12");
                        objCheck13 = new PDTestResult("Check vAvsSlewPos and vAvsSlewNeg", "TEST.PD.PS.SRC.2#13");
                        objCheck14 = new PDTestResult("Check tAvsSrcTransSmall", "TEST.PD.PS.SRC.2#14");
                        objCheck15 = new PDTestResult("Check tAvsSrcTransLarge", "TEST.PD.PS.SRC.2#15");
                        objCheck16 = new PDTestResult("Check vAvsValid", "TEST.PD.PS.SRC.2#16");
                        objCheck17 = new PDTestResult($"Check vAvsNew and {OriginType.Source.DeclaredName()} {MsgType.Control.DeclaredName()} message", "TEST.PD.PS.SRC.2#17");
                    }
                    catch (Exception ex)
                    {
                        PDValidationHelper.LogExceptionIntoDebugLogger(MethodBase.GetCurrentMethod().Name + ex);
                    }
                }
                /// <summary>
                /// Classifies one APDO transition as a small or large voltage step and evaluates
                /// the matching check. It reads the RDO operating voltage, gets the step size and
                /// transition time from Calculate_vStep_And_TransSrcTime, and averages VBUS from
                /// the PS_RDY's stop with the transition time as the argument. It also derives vNew
                /// limits, which are returned by ref. A step exactly equal to smallStepLimit counts
                /// as small. A missing operating voltage field gives 0 as the RDO voltage.
                /// </summary>
                private void Validate_SmallAndLargeVoltageStep(PDTestResult objSmallStepCheck, PDTestResult objLargeStepCheck, PDMessage reqPdMsg, PDMessage psRdyMsg, PDMessage acceptGoodCRCPdMsg, double vNewPrevReqOutputVoltage, ref double vNewMin, ref double vNewMax, ref double tTransDifference, double smallStepLimit, double tTransLargeLimit, bool isPPS = false, bool isCLMode = false)
                {
                    try
                    {
                        double vStep = 0;
                        double vBusAtPsRdy = 0;
                        PDOElement objPdoElement;
                        UsbPDHelper.TryGetPayloadMsgElement(reqPdMsg.PdoList, PDOEnum.OperatingVoltageFld, out objPdoElement);
                        double RDOOperatingVoltage = (objPdoElement != null) ? objPdoElement.DecValue : 0;

                        Calculate_vStep_And_TransSrcTime(reqPdMsg, psRdyMsg, acceptGoodCRCPdMsg, vNewPrevReqOutputVoltage, ref vStep, ref tTransDifference);

                        vBusAtPsRdy = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ModuleData.chVS, psRdyMsg.dStopTime, tTransDifference, out double endTime, out double startTime);
                        // vNewMin and vNewMax come from the RDO operating voltage passed through
                        // vPpsNew, for AVS as well as PPS, and are passed back by ref for the
                        // PS_RDY check.
                        PDSpecLimits.vPpsNew(RDOOperatingVoltage, out vNewMin, out vNewMax, out _, out _, 0);
                        // The measured PS_RDY voltage is compared against both limits.
                        bool isVoltageWithinRange = (vBusAtPsRdy >= vNewMin) && (vBusAtPsRdy <= vNewMax);

                        if (vStep <= smallStepLimit)
                        {
                            // Validate Small Step
                            ValidateSmallStep(objSmallStepCheck, psRdyMsg, isPPS, isVoltageWithinRange,
                                                  vNewMin, vNewMax, vBusAtPsRdy, tTransDifference);
                        }
                        else
                        {
                            // Validate Large Step
                            ValidateLargeStep(objLargeStepCheck, psRdyMsg, reqPdMsg, isPPS, isVoltageWithinRange,
                                                  vNewMin, vNewMax, vBusAtPsRdy, tTransDifference, tTransLargeLimit, isCLMode);
                        }
                    }
                    catch (Exception ex)
                    {
                        PDValidationHelper.LogExceptionIntoDebugLogger(MethodBase.GetCurrentMethod().Name + ": " + ex);
                    }
                }

                /// <summary>
                /// Works out the transition time and the voltage step for an APDO transition. The
                /// time is the absolute gap between the PS_RDY's start and the stop of the Accept's
                /// GoodCRC. The step is the gap between the vPpsNew upper limits of the previous
                /// voltage and of the VBUS measured after PS_RDY, with both values passed through
                /// the same function. Example: if those upper limits come out as 9.45 and 5.25, the
                /// step is 4.2.
                /// </summary>
                private void Calculate_vStep_And_TransSrcTime(PDMessage reqPdMsg, PDMessage psRdyMsg, PDMessage acceptGoodCRCPdMsg, double vNewPrevReqOutputVoltage, ref double vStep, ref double tTransDifference)
                {
                    try
                    {
                        tTransDifference = Math.Abs(psRdyMsg.dStartTime - acceptGoodCRCPdMsg.dStopTime);
                        double vPrevReqLimitMax = 0;
                        double vLimitMin, vLimitMax;
                        PDSpecLimits.vPpsNew(vNewPrevReqOutputVoltage, out vLimitMin, out vLimitMax, out _, out _, 0);
                        vPrevReqLimitMax = vLimitMax;
                        // The measured new voltage is an average from 50 ms after the PS_RDY's
                        // stop with a 1.5 ms argument, the same timing CheckPDO_Transition uses
                        // for the previous voltage.
                        double vNewPresentRequestOutputVoltage = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ModuleData.chVS, psRdyMsg.dStopTime + (50 * 0.001), 1.5 * 0.001, out double endTime, out double startTime);
                        PDSpecLimits.vPpsNew(vNewPresentRequestOutputVoltage, out vLimitMin, out vLimitMax, out _, out _, 0);
                        // From here on, the variable holds the upper limit rather than the
                        // reading, and the log below prints that value as the new voltage.
                        vNewPresentRequestOutputVoltage = vLimitMax;
                        vStep = Math.Abs(vNewPresentRequestOutputVoltage - vPrevReqLimitMax);
                        AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, $"VBUS voltage step: {vStep}V and VBUS previous voltage: {vNewPrevReqOutputVoltage}V and New voltage: {vNewPresentRequestOutputVoltage}V.");
                    }
                    catch (Exception ex)
                    {
                        PDValidationHelper.LogExceptionIntoDebugLogger(MethodBase.GetCurrentMethod().Name + ex);
                    }
                }

                /// <summary>
                /// Scores a small-step transition. PPS passes when VBUS at PS_RDY is within the
                /// vNew limits and the time is at most tPpsSrcTransSmall. AVS also requires the
                /// PS_RDY to be a Control message not sent by the tester, and uses
                /// tAvsSrcTransSmall as the time limit. Times are multiplied by
                /// PDSpecLimits.Thousand for display.
                /// </summary>
                private void ValidateSmallStep(PDTestResult objSmallStepCheck, PDMessage psRdyMsg, bool isPPS,
                                                      bool isVoltageWithinRange, double vNewMin, double vNewMax,
                                                      double vBusVoltage, double tTransSmall)
                {
                    try
                    {
                        TestResult retResult = TestResult.Pass;
                        bool validate = true;
                        if (isPPS)
                        {
                            validate = isVoltageWithinRange && tTransSmall <= PDSpecLimits.tPpsSrcTransSmall;
                            if (!validate)
                                retResult = TestResult.Fail;
                            objSmallStepCheck.UpdateTestResult(retResult);
                            objSmallStepCheck.UpdateTestDesc($"[{retResult.DeclaredName()}]VBUS Observed voltage is {Math.Round(vBusVoltage, 5)}V .VBUS limits are Min={vNewMin}V, Max={vNewMax}V and " +
                                $"observed transition time is {Math.Round(tTransSmall, 5) * PDSpecLimits.Thousand}ms at protocol index {psRdyMsg.ActualGlobalIndex}.");
                        }
                        else
                        {
                            validate = isVoltageWithinRange && psRdyMsg.msgType == MsgType.Control
                                                               && !psRdyMsg.IsTesterMsg && tTransSmall <= PDSpecLimits.tAvsSrcTransSmall;
                            if (!validate)
                            {
                                retResult = TestResult.Fail;
                            }
                            objSmallStepCheck.UpdateTestResult(retResult);
                            objSmallStepCheck.UpdateTestDesc($"[{retResult.DeclaredName()}]VBUS Min={vNewMin}V, Max={vNewMax}V, Observed={Math.Round(vBusVoltage, 5)}V; " +
                                $"{psRdyMsg.msgType.DeclaredName()} Delay={Math.Round(tTransSmall, 5) * PDSpecLimits.Thousand}ms, Allowed={PDSpecLimits.tAvsSrcTransSmall * PDSpecLimits.Thousand}ms at protocol index {psRdyMsg.ActualGlobalIndex}.");
                        }
                    }
                    catch (Exception ex)
                    {
                        PDValidationHelper.LogExceptionIntoDebugLogger(MethodBase.GetCurrentMethod().Name + ex);
                    }
                }

                /// <summary>
                /// Scores a large-step transition. A pass needs VBUS within the vNew limits and a
                /// PS_RDY that is a Control message from the unit within tTransLargeLimit. AVS
                /// applies that rule directly. PPS scores only when checkCLMode is passed in as
                /// true: the current averaged on chIS from the PS_RDY's stop over the transition
                /// time is compared with the RDO operating current. The result is updated only if
                /// that current is at or below the request, and a CL-mode note is added to the
                /// description either way.
                /// </summary>
                private void ValidateLargeStep(PDTestResult objLargeStepCheck, PDMessage psRdyMsg, PDMessage reqPdMsg, bool isPPS,
                                                        bool isVoltageWithinRange, double vNewMin, double vNewMax,
                                                        double vBusVoltage, double tTransLarge, double tTransLargeLimit, bool checkCLMode)
                {
                    try
                    {
                        TestResult retResult = TestResult.Pass;
                        // Computed once for both branches; the PPS branch uses it only in the
                        // CL-mode case.
                        bool checkLargeTrans = psRdyMsg.msgType == MsgType.Control && !psRdyMsg.IsTesterMsg
                                                                          && tTransLarge <= tTransLargeLimit;
                        bool validate = isVoltageWithinRange && checkLargeTrans;
                        if (isPPS)
                        {
                            if (checkCLMode)
                            {
                                PDOElement reqCurrentPdObj = null;
                                UsbPDHelper.TryGetPayloadMsgElement(reqPdMsg.PdoList, PDOEnum.OperatingCurrentFld, out reqCurrentPdObj);
                                double reqCurrent = (reqCurrentPdObj != null) ? reqCurrentPdObj.DecValue : 0;

                                double observedCurrent = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ModuleData.chIS, psRdyMsg.dStopTime, tTransLarge);
                                // The parameter is reused to hold the outcome of the current
                                // comparison. Example: 2.9 A observed against a 3.0 A request
                                // counts as CL mode, while 3.1 A does not.
                                checkCLMode = observedCurrent <= reqCurrent ? true : false;
                                string observedMessage = $"Observed [Current ={Math.Round(observedCurrent, 5)}A]" +
                                    $" and {reqPdMsg.msgType.DeclaredName()} RDO is current = {reqCurrent}A at protocol index {reqPdMsg.ActualGlobalIndex}.";


                                if (checkCLMode)
                                {
                                    if (!validate)
                                    {
                                        retResult = TestResult.Fail;
                                    }
                                    objLargeStepCheck.UpdateTestResult(retResult);
                                    objLargeStepCheck.UpdateTestDesc($"[{retResult.DeclaredName()}]VBUS Min={vNewMin}V, Max={vNewMax}V, observed={Math.Round(vBusVoltage, 5)}V; " +
                                            $"{psRdyMsg.msgType.DeclaredName()} Time difference ={Math.Round(tTransLarge, 5)}sec, Allowed={Math.Round(tTransLargeLimit, 5)}sec.");
                                }

                                // When the current is above the request, no result is recorded,
                                // and the bracketed tag in this note shows retResult's starting
                                // value.
                                objLargeStepCheck.UpdateTestDesc(checkCLMode ? $"[{retResult.DeclaredName()}]PPS large-step : is in CL-mode {observedMessage}" : $"[{retResult.DeclaredName()}]PPS large-step : not in CL-mode  {observedMessage}.");
                                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, $"CL mode check : current {observedCurrent}A and start time {psRdyMsg.dStopTime}sec, time interval {tTransLarge}sec.");
                            }
                        }
                        else
                        {
                            if (!validate)
                            {
                                retResult = TestResult.Fail;
                            }
                            objLargeStepCheck.UpdateTestResult(retResult);
                            objLargeStepCheck.UpdateTestDesc($"[{retResult.DeclaredName()}]VBUS Min={vNewMin}V, Max={vNewMax}V, observed={Math.Round(vBusVoltage, 5)}V; " +
                                $"{psRdyMsg.msgType.DeclaredName()} Time difference ={Math.Round(tTransLarge, 5) * PDSpecLimits.Thousand}ms, Allowed={tTransLargeLimit * PDSpecLimits.Thousand}ms.");
                        }
                    }
                    catch (Exception ex)
                    {
                        PDValidationHelper.LogExceptionIntoDebugLogger(MethodBase.GetCurrentMethod().Name + ex);
                    }
                }
                // PD 3.0 PPS APDO and AVS APDO validation of API PD3.0Spec 8.3.3.3.4.PDO Valid Voltage Range Validation
                private void ValidateVoltageValidRange(PDTestResult objCheckVoltageValidRange, PDMessage reqPdMsg, PDMessage psRdyMsg, double tTransSmall, ref double vBusAtPsRdy, bool isPPS = false)
                {
                    double vNewMin = 0; // Max - 10% or Min + 10%
                    double vNewMax = 0; // Max + 10% or Min - 10%
                    try
                    {
                        string msgCheck = "";
                        string msg = "";
                        TestResult retResult = TestResult.Pass;
                        bool checkVoltageValidRange;

                        vBusAtPsRdy = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ModuleData.chVS, psRdyMsg.dStopTime, tTransSmall, out double endTime, out double startTime);
                        PDOElement objReqVoltage;
                        UsbPDHelper.TryGetPayloadMsgElement(reqPdMsg.PdoList, PDOEnum.OperatingVoltageFld, out objReqVoltage);
                        double vRequested = (objReqVoltage != null) ? objReqVoltage.DecValue : 0;
                        if (isPPS)
                        {
                            // PPS uses vPpsValid limits; the labels name vPpsNew for the reading
                            // and vPpsValid for the range.
                            PDSpecLimits.vPpsValid(vRequested, out vNewMin, out vNewMax, out _, out _, 0);
                            msgCheck = "vPpsNew";  msg = "vPpsValid";
                        }
                        else
                        {
                            // 7.Check vAvsValid Limits of 8.3.3.3.4 Table 8.46,
                            // 7.1 vAvsValidMin = {9V,15V,20V}, As vAvsValidMin changes its value between 9V and 20V. We check for all values as 9V, 15V and 20V
                            // 7.2 vAvsValidMax = {9V,15V,20V}, As vAvsValidMax changes its value between 9V and 20V. We check for all values as 9V, 15V and 20V
                            PDSpecLimits.vAvsValid(vRequested, out vNewMin, out vNewMax, out _, out _, 0);
                            msgCheck = "vAvsNew";
                            msg = "vAvsValid";
                        }
                        // Both bounds are inclusive, so a reading exactly at min or max passes.
                        checkVoltageValidRange = (vBusAtPsRdy >= vNewMin) && (vBusAtPsRdy <= vNewMax);
                        if (!checkVoltageValidRange)
                        {
                            retResult = TestResult.Fail;
                        }
                        objCheckVoltageValidRange.UpdateTestResult(retResult);
                        objCheckVoltageValidRange.UpdateTestDesc($"[{retResult.DeclaredName()}]Measured VBUS voltage {msgCheck} Voltage is {Math.Round(vBusAtPsRdy, 5)}V and {msg} limits are [min={vNewMin}V ~ max={vNewMax}V] at protocol index {psRdyMsg.ActualGlobalIndex}.");
                        AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, $"VBUS Valid Range check {vBusAtPsRdy}V and start time {psRdyMsg.dStopTime} ,time interval {tTransSmall}sec.");
                    }
                    catch (Exception ex)
                    {
                        PDValidationHelper.LogExceptionIntoDebugLogger(MethodBase.GetCurrentMethod().Name + ex);
                    }
                }

                /// <summary>
                /// Tests the VBUS at PS_RDY measured by ValidateVoltageValidRange against the vNew
                /// limits from Validate_SmallAndLargeVoltageStep, with both bounds inclusive. Only
                /// the text label depends on isPPS.
                /// </summary>
                private void ValidatePs_RdyCheck(PDTestResult objUUTps_RdyCheck, PDMessage psRdyMsg, double vNewMin, double vNewMax, double vBusAtPsRdy, bool isPPS = false)
                {
                    try
                    {
                        string findMsg = isPPS ? "vPpsNew" : "vAvsNew";
                        TestResult retResult = TestResult.Pass;

                        bool invVolt = (vBusAtPsRdy >= vNewMin) && (vBusAtPsRdy <= vNewMax);
                        if (!invVolt)
                            retResult = TestResult.Fail;
                        objUUTps_RdyCheck.UpdateTestResult(retResult);
                        objUUTps_RdyCheck.UpdateTestDesc($"[{retResult.DeclaredName()}]Measured VBUS voltage at {psRdyMsg.msgType.DeclaredName()} {Math.Round(vBusAtPsRdy, 5)}V at protocol index {psRdyMsg.ActualGlobalIndex}. Expected {findMsg} limits are [{vNewMin}V ~ {vNewMax}V].");
                    }
                    catch (Exception ex)
                    {
                        PDValidationHelper.LogExceptionIntoDebugLogger(MethodBase.GetCurrentMethod().Name + ex);
                    }
                }

                /// <summary>
                /// Confirms that the request before this one was also for the expected APDO type
                /// and, if so, measures the voltage that request left on VBUS. It walks msgList
                /// backwards from just before the current request to the nearest earlier Request
                /// and maps that Request's object position onto dutPowProf, with position 1 as
                /// element 0. It stops at that Request whether or not the type matches. Returns
                /// false when the type differs or no earlier Request exists.
                /// </summary>
                private bool CheckPDO_Transition(PDMessage reqPdMsg, PDMessage psRdyMsg, ProgrammablePowerSupplyType expectedRDOType, ref double vNewPrevReqOutputVoltage)
                {
                    bool ropMatch = false;
                    try
                    {
                        // Search for the Previous Source capability, 
                        //Find Previous RDO and get the PDO_Index at the same AMS
                        PDMessage RDO = null;
                        PDOElement RDO_Index = null;
                        int PDO_Index = 0;
                        for (int rdoInd = reqPdMsg.ActualGlobalIndex - 1; rdoInd >= 0; rdoInd--)
                        {
                            if (objCurrentIterationDetail.msgList[rdoInd].msgType == MsgType.Request)
                            {
                                RDO = objCurrentIterationDetail.msgList[rdoInd];
                                UsbPDHelper.TryGetPayloadMsgElement(RDO.PdoList, PDOEnum.ReqObjectPositionFld, out RDO_Index);
                                PDO_Index = (RDO_Index != null) ? (int)RDO_Index.DecValue : -1;
                                // Example: an earlier RDO at position 4 is checked against
                                // dutPowProf[3].
                                if (dutPowProf[PDO_Index - 1].PrgPwrSupplyType == expectedRDOType)
                                {
                                    ropMatch = true;
                                    // On a match, the Control response with the Response_200
                                    // secondary type is looked up from the start of the AMS that
                                    // holds the earlier Request, using the current PS_RDY's tester
                                    // flag. VBUS averaged from 50 ms after that response's stop,
                                    // with a 1.5 ms argument, becomes the previous voltage for the
                                    // step calculation.
                                    AMS_validation.AtomicMessageSequence amsOfRDO = NorveVo.LibExtension.GetAMSForMsg(objCurrentIterationDetail.amsList, RDO.ActualGlobalIndex);
                                    ValidateMsgSeq VMS = new ValidateMsgSeq(MsgType.Control, psRdyMsg.IsTesterMsg, 0, SOP_TYPE.SOP0, 0, MsgTypeSec.Response_200);
                                    PDMessage reqRes = m_ObjPD2Helper.GetPDMsgFromList(objCurrentIterationDetail.msgList, VMS, amsOfRDO.GlobalStIndex);
                                    // Caclulate for vSrcNew 
                                    vNewPrevReqOutputVoltage = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ModuleData.chVS, reqRes.dStopTime + (50 * 0.001), 1.5 * 0.001, out double endTime, out double startTime);
                                    break;
                                }
                                else if (dutPowProf[PDO_Index - 1].PrgPwrSupplyType != expectedRDOType)
                                {
                                    // terminate checking !preReqArrived
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        PDValidationHelper.LogExceptionIntoDebugLogger(MethodBase.GetCurrentMethod().Name + ex.ToString());
                    }
                    return ropMatch;
                }
            }
        }
    }
}
