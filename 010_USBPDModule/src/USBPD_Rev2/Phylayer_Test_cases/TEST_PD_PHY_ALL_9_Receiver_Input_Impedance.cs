/*
 * Runs the receiver input impedance PHY test. It builds a tester message script of BIST messages
 * and Discover VDM requests for the device under test, then checks the capture for a GoodCRC after
 * BIST and measures the CC-line voltage against limits. Configure picks the script by DUT type,
 * adding a SOP' cable-plug bring-up for Cable_Plug devices, and stores it in
 * MessageGroup_AfterPDC. Validate fills results only when the firmware-implementation flag is set:
 * it walks each supported PD mode, finds that mode's message bounds and passes the iteration to
 * CableValidation or NonCableValidation. Those helpers call Validate_BIST_testData,
 * GetRpAssertionValue and ValidateCCLineVoltageAfterBist, which write into shared PDTestResult
 * objects, so a later helper can overwrite an earlier verdict.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using USB_PDModule;
using TestCaseHelper;
using SelvaDex;
using AppFrameWork;
using BeltaRex;
using NorveVo.AMS_validation;
using System.ComponentModel;
using NorveVo;

namespace USB_PDModule.USBPD_Rev2.Phylayer_Test_cases
{
    /// <summary>
    /// Test case for assertions TEST.PD.PHY.ALL.9#1 to #5. Its state comes from the
    /// USBPD_2_TestCase base: the config helper m_ObjConfHelp, the PD2 helper m_ObjPD2Helper, the
    /// bring-up builder objBringUp and the IsFWImple flag.
    /// </summary>
    class TEST_PD_PHY_ALL_9_Receiver_Input_Impedance : USBPD_2_TestCase
    {
        /// <summary>
        /// Override of the base's abstract PD version property, with no initial value assigned
        /// here.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }


        /// <summary>
        /// Both settings below are made at construction, so they are in place before the framework
        /// calls PreConfigure, Configure or Validate.
        /// </summary>
        public TEST_PD_PHY_ALL_9_Receiver_Input_Impedance(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Turns on the high-speed ADC requisite for the streamer. The voltage checks later
            // read ADC samples through RTDataManager.
            m_ObjConfHelp.m_Stmr_Requisites.EnableHSADC = true;
            // Caches the host's firmware-implementation flag. Configure and Validate both branch
            // on it, so a flag that changes after construction is not seen.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }


        /// <summary>
        /// Adds nothing to the base pre-configuration.
        /// </summary>
        public override bool PreConfigure()
        {
            return base.PreConfigure();
        }

        /// <summary>
        /// Returns the result of the last base.Configure call. An exception is logged and the last
        /// assigned value is returned.
        /// </summary>
        public override bool Configure()
        {
            bool retVal = true;
            try
            {
                // With firmware implementation the base configuration runs without a custom
                // message group, and its result is ignored: true is returned.
                if (IsFWImple == true)
                {
                    retVal = true;

                    base.Configure();
                }
                else
                {


                    // A cable plug is configured twice. The message group is built once with VCONN
                    // at 3.3 V, since the bring-up step reads dVconn_Volt. The second
                    // base.Configure runs with VCONN open, and only its result is returned.
                    if (ModuleHelper.DUTType == USBPDDeviceType.Cable_Plug)
                    {

                        // Must be set before ConstructAfterPDCMessageGroup, because the cable-plug
                        // bring-up there converts dVconn_Volt into the voltage it passes on.
                        m_ObjConfHelp.dVconn_Volt = VconnVoltage.Vconn_3_3V;
                        ConstructAfterPDCMessageGroup();
                        retVal = base.Configure();


                        // The group is not rebuilt here, so the second configure reuses the
                        // messages built with 3.3 V but applies an open VCONN setting.
                        m_ObjConfHelp.dVconn_Volt = VconnVoltage.Open_Vconn;
                        retVal = base.Configure();

                    }
                    else
                    {
                        ConstructAfterPDCMessageGroup();
                        retVal = base.Configure();
                    }
                }
            }
            catch (Exception e)
            { AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLog, "Configure -->>" + e, DebLogIdentifier.General); }
            return retVal;
        }

        /// <summary>
        /// Builds the tester script that runs after PD contract negotiation and stores it in
        /// m_ObjConfHelp.MessageGroup_AfterPDC. Each SetControllerConfiguration call refills the
        /// shared m_databuffer_PDC, which is copied straight away into the next FwMsgCfg, so the
        /// order of these pairs of calls matters. retVal is never set to true, so the method
        /// returns false, and Configure ignores that value.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool retVal = false;
            try
            {
                // Tester communication is disabled while the buffer is reused to build messages
                // and re-enabled at the end. If an exception occurs, it stays disabled and
                // MessageGroup_AfterPDC keeps its old value.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                FwMsgGrp fwGrp = new FwMsgGrp();
                // Cable-plug DUTs are addressed on SOP'. Every other DUT type uses SOP.
                SOP_TYPE uutType = SOP_TYPE.SOP;

                if (ModuleHelper.DUTType == USBPDDeviceType.Cable_Plug)
                { uutType = SOP_TYPE.SOPP; }

                // The first entry always uses SOP, even for cable plugs, and carries the active
                // CC-line details that GetActiveCCLineDetails places in the shared buffer.
                FwMsgCfg fwCfg = new FwMsgCfg(true, false, SOP_TYPE.SOP, true);
                fwCfg.TxTimer = 50;
                fwCfg.RxExpTimer = 50;

                m_ObjConfHelp.m_objPDCtrl.GetActiveCCLineDetails();
                fwCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                fwGrp.msgList.Add(fwCfg);

                // The cable-plug script sends BIST, a controller config message and Discover
                // SVIDs/Identity, runs the cable-plug bring-up sequence, then sends a second BIST
                // and more Discover requests. Two BIST messages give the validation two
                // BIST/GoodCRC pairs to find.
                if (ModuleHelper.DUTType == USBPDDeviceType.Cable_Plug)
                {

                    FwMsgCfg objConfig = new FwMsgCfg(true, true, uutType, false);
                    objConfig.TxTimer = 1000;
                    objConfig.RxExpTimer = 1000;
                    // Each BIST entry gets a BIST header set with arguments 1 and 1 and a one-word
                    // payload, with 1000 timers instead of the 500 used for VDM entries.
                    objConfig.UpdateHeader(MsgType.BIST, 1, 1);
                    List<uint> data = new List<uint>() { 0x80000000 };
                    objConfig.UpdatePayload(data);
                    fwGrp.msgList.Add(objConfig);


                    FwMsgCfg objfwCfg = new FwMsgCfg(true, false, uutType, true);
                    objfwCfg.TxTimer = 500;
                    objfwCfg.RxExpTimer = 500;
                    // Config_ fills m_databuffer_PDC with a controller configuration message,
                    // copied into this entry on the next line.
                    m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.Config_);
                    objfwCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    fwGrp.msgList.Add(objfwCfg);

                    objfwCfg = new FwMsgCfg(true, false, uutType, true);
                    objfwCfg.TxTimer = 500;
                    objfwCfg.RxExpTimer = 500;
                    m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.vDM_SendDiscoverSVIDs_Request);
                    objfwCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    fwGrp.msgList.Add(objfwCfg);

                    objfwCfg = new FwMsgCfg(true, false, uutType, true);
                    objfwCfg.TxTimer = 500;
                    objfwCfg.RxExpTimer = 500;
                    m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.vDM_SendDiscoverIdentity_Request_ToCblPlug);
                    objfwCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    fwGrp.msgList.Add(objfwCfg);

                    // The new BindingList is replaced at once by the bring-up result. Its entries
                    // are appended in order after the Discover Identity request.
                    BindingList<FwMsgCfg> lastmsgList = new BindingList<FwMsgCfg>();
                    // The bring-up is given the VCONN voltage derived from dVconn_Volt, which
                    // Configure set to 3.3 V before calling this method.
                    lastmsgList = objBringUp.COMMON_PROC_BU_3_Bring_up_Cable_Plug_UUT_Cfg(ModuleHelper.Get_Vconn_Voltage(m_ObjConfHelp.dVconn_Volt), false);
                    for (int i = 0; i < lastmsgList.Count; i++)
                    {
                        fwGrp.msgList.Add(lastmsgList[i]);
                    }

                    objConfig = new FwMsgCfg(true, true, uutType, false);
                    objConfig.TxTimer = 1000;
                    objConfig.RxExpTimer = 1000;
                    objConfig.UpdateHeader(MsgType.BIST, 1, 1);

                    data = new List<uint>() { 0x80000000 };
                    objConfig.UpdatePayload(data);
                    fwGrp.msgList.Add(objConfig);
                    // Tester communication stays disabled here. It is re-enabled only after the
                    // whole group is built.
                    m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

                    objfwCfg = new FwMsgCfg(false, false, uutType, true);
                    objfwCfg.TxTimer = 500;
                    objfwCfg.RxExpTimer = 500;
                    m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.vDM_SendDiscoverModes_Request_ToCblPlug_FromAutoGeneratedResp);
                    objfwCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    fwGrp.msgList.Add(objfwCfg);

                    // This entry sets no timers, so TxTimer and RxExpTimer keep FwMsgCfg's
                    // defaults.
                    objfwCfg = new FwMsgCfg(true, false, uutType, true);
                    m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.vDM_SendDiscoverSVIDs_Request);
                    objfwCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    fwGrp.msgList.Add(objfwCfg);

                    objfwCfg = new FwMsgCfg(true, false, uutType, true);
                    objfwCfg.TxTimer = 500;
                    objfwCfg.RxExpTimer = 500;
                    m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.vDM_SendDiscoverIdentity_Request_ToCblPlug);
                    objfwCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    fwGrp.msgList.Add(objfwCfg);
                }
                else
                {

                    // Non-cable DUTs get two rounds of BIST followed by Discover requests on SOP:
                    // BIST, Discover Identity, Discover Modes, then BIST and Discover Identity
                    // again.
                    FwMsgCfg objConfig = new FwMsgCfg(true, true, uutType, false);
                    objConfig.TxTimer = 1000;
                    objConfig.RxExpTimer = 1000;
                    objConfig.UpdateHeader(MsgType.BIST, 1, 1);

                    List<uint> data = new List<uint>() { 0x80000000 };
                    objConfig.UpdatePayload(data);
                    fwGrp.msgList.Add(objConfig);

                    FwMsgCfg objfwCfg = new FwMsgCfg(true, false, uutType, true);
                    objfwCfg.TxTimer = 500;
                    objfwCfg.RxExpTimer = 500;
                    m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.vDM_SendDiscoverIdentity_Request);
                    objfwCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    fwGrp.msgList.Add(objfwCfg);

                    objfwCfg = new FwMsgCfg(true, false, uutType, true);
                    objfwCfg.TxTimer = 500;
                    objfwCfg.RxExpTimer = 500;
                    m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.vDM_SendDiscoverModes_Request);
                    objfwCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    fwGrp.msgList.Add(objfwCfg);

                    objConfig = new FwMsgCfg(true, true, uutType, false);
                    objConfig.TxTimer = 1000;
                    objConfig.RxExpTimer = 1000;
                    objConfig.UpdateHeader(MsgType.BIST, 1, 1);
                    data = new List<uint>() { 0x80000000 };
                    objConfig.UpdatePayload(data);
                    fwGrp.msgList.Add(objConfig);

                    // The last entry sets no timers and keeps FwMsgCfg's defaults.
                    objfwCfg = new FwMsgCfg(true, false, uutType, true);
                    m_ObjConfHelp.m_objPDCtrl.SetControllerConfiguration(ControllerConfigEnum.vDM_SendDiscoverIdentity_Request);
                    objfwCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                    fwGrp.msgList.Add(objfwCfg);
                }
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
                // This group is what the base framework picks up when base.Configure runs after
                // this method.
                m_ObjConfHelp.MessageGroup_AfterPDC = fwGrp;
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TEST_PD_PHY_ALL_9_Receiver_Input_Impedance()->" + e);
            }
            return retVal;
        }

        /// <summary>
        /// Returns the Nth message (N is msgDetail.iOccurnInd, counting from 1) whose tester flag
        /// and message type match, or null. Only the tester flag, message type, VDM command and
        /// occurrence index of msgDetail are compared. On a match it writes the list position into
        /// pdMsg.MsgInd. Example: with iOccurnInd 2 and matches at positions 3 and 8, the message
        /// at 8 is returned with MsgInd 8.
        /// </summary>
        public PDMessage GetPDMsgFromList(List<PDMessage> msgList, ValidateMsgSeq msgDetail)
        {

            PDMessage msgFound = null;
            try
            {


                // The counter starts at 1 and only grows, so an occurrence index of 0 or below
                // never matches and null is returned.
                int Occurance = 1;
                for (int i = 0; i < msgList.Count; i++)
                {
                    PDMessage pdMsg = msgList[i];
                    if (pdMsg.IsTesterMsg == msgDetail.IstesterMsg)
                    {


                        if (pdMsg.msgType == msgDetail.MsgTyp)
                        {
                            // For VDM lookups a type match alone is not enough: the message must
                            // be Vendor_Defined with the requested VDM command, and skipped
                            // messages do not advance the occurrence count.
                            if (msgDetail.IsVDMmsg_Validating == true)
                            {

                                if (pdMsg.msgType != MsgType.Vendor_Defined)
                                    continue;

                                if (msgDetail.VdmInt != pdMsg.vdmCmd)
                                    continue;
                            }

                            if (Occurance == msgDetail.iOccurnInd)
                            {
                                pdMsg.MsgInd = i;
                                msgFound = pdMsg;
                                break;
                            }
                            else
                                Occurance++;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                msgFound = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLog, "ComplianceTest : GetPDMsgFromList() -> ", e);
            }
            return msgFound;
        }



        /// <summary>
        /// Index-range overload. It looks between stIndex and spIndex for a BIST message directly
        /// followed by a GoodCRC, and writes the pass/fail state into testObj. It returns false on
        /// an empty capture, on a Hard_Reset with no later Source_Cap, on a BIST without GoodCRC,
        /// or on no BIST unless isPCDCapture is set. Both out values are ActualGlobalIndex values,
        /// and they stay 0 when nothing is found.
        /// </summary>
        private bool Validate_BIST_testData(int stIndex, int spIndex, PDTestResult testObj, List<PDMessage> msgList, out int lastBistIndex, out int goodCrcIndex, bool isPCDCapture = false, int startIndex = 0)
        {
            bool recVer = true;
            lastBistIndex = 0;
            goodCrcIndex = 0;
            try
            {
                // With an empty capture the result is NotRan rather than Fail, because nothing
                // could be judged.
                if (msgList.Count <= 0)
                {
                    testObj.UpdateTestResult(TestResult.NotRan);
                    testObj.UpdateTestDesc("Could not capture the message, Re-run the test.");
                    return false;
                }


                // A Hard_Reset in the capture triggers a check for a following Source_Cap. If no
                // Hard_Reset is found, this check is skipped completely.
                ValidateMsgSeq objValMsgSeqTester = new ValidateMsgSeq(MsgType.Hard_Reset, false, 0, SOP_TYPE.SOP_Debug_Prime_Debug);
                PDMessage pdMsgTesterSOP = GetPDMsgFromList(msgList, objValMsgSeqTester);


                if (pdMsgTesterSOP != null)
                {
                    // The Hard_Reset's ActualGlobalIndex is passed into the Source_Cap lookup
                    // description. GetPDMsgFromList itself compares only the tester flag, message
                    // type, VDM fields and occurrence.
                    ValidateMsgSeq objValMsgSeq = new ValidateMsgSeq(MsgType.Source_Cap, false, pdMsgTesterSOP.ActualGlobalIndex, SOP_TYPE.SOP);
                    PDMessage pdMsgGoodCRC = GetPDMsgFromList(msgList, objValMsgSeq);
                    if (pdMsgGoodCRC == null)
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("DUT failed to initiate Source_Cap after HardReset.");
                        return false;
                    }
                }


                bool isValidate_TesterBistMsg = false;
                bool isValidate_UUTGCRCMsg = false;
                int lastBitsIndex = 0;
                PDMessage Msg = null;
                PDMessage msgGCRC = null;


                // spIndex must not exceed msgList.Count: msgList[i] is read without a bounds
                // check. An out-of-range index throws, and the exception is logged by the catch
                // below.
                for (int i = stIndex; i < spIndex; i++)
                {
                    if (msgList[i].msgType == MsgType.BIST)
                    {
                        isValidate_TesterBistMsg = true;
                        Msg = msgList[i];

                        // The index moves to the message right after the BIST. For consecutive
                        // BISTs, stepping back and continuing makes the loop re-examine the next
                        // BIST, so the last BIST before a GoodCRC is the one paired. Example: BIST
                        // at 5, BIST at 6, GoodCRC at 7 gives Msg = 6 and msgGCRC = 7.
                        i++;
                        lastBitsIndex = i;

                        // A BIST that is the last captured message has no follower. The loop then
                        // ends with a BIST found but no GoodCRC.
                        if (i < msgList.Count)
                        {
                            if (msgList[i].msgType == MsgType.GoodCRC)
                            {
                                isValidate_UUTGCRCMsg = true;
                                msgGCRC = msgList[i];
                                break;
                            }
                            else if (msgList[i].msgType == MsgType.BIST)
                            { i--; continue; }
                        }


                    }
                }
                string desc = "";


                if (isValidate_TesterBistMsg)
                {
                    // lastBistIndex is set whenever a BIST was found, even if the GoodCRC check
                    // then fails. Callers start the next search at lastBistIndex + 1.
                    lastBistIndex = Msg.ActualGlobalIndex;

                    if (isValidate_UUTGCRCMsg)
                    {
                        goodCrcIndex = msgGCRC.ActualGlobalIndex;
                        testObj.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        desc = "No GoodCRC received from DUT for BIST Test Data message from Tester";
                        // The failure is added as a child packet-detail entry built from the BIST
                        // message, rather than as a result set on testObj itself.
                        testObj.AddTest(testObj.MapPacketDetail_PD3(Msg, desc, TestResult.Fail));
                        return false;
                    }
                }
                else
                {
                    // With isPCDCapture true and no BIST found, the method writes an empty
                    // description and returns true.
                    if (!isPCDCapture)
                    {
                        testObj.UpdateTestResult(TestResult.NotRan);
                        desc = "BIST Test Data message from Tester is not captured. Re-run the test";
                        return false;
                    }
                }
                testObj.UpdateTestDesc(desc);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLog, "ComplianceTest : CheckBistTestData_WithOutNoise() -> ", ex);
            }
            // In this overload a caught exception leaves the return value true.
            return recVer;
        }



        /// <summary>
        /// Iteration overload. It follows the same steps as the index version, but takes the
        /// capture and range from CurrentIterationDetails (msgList, iStMsgList and iSpMsgList) and
        /// reports only the GoodCRC's ActualGlobalIndex. In this overload a caught exception makes
        /// it return false.
        /// </summary>
        private bool Validate_BIST_testData(PDTestResult testObj, CurrentIterationDetails objCurrentIterationDetail, out int goodCrcIndex, bool isPCDCapture = false)
        {
            bool recVer = true;
            goodCrcIndex = 0;
            List<PDMessage> msgList = objCurrentIterationDetail.msgList;
            try
            {
                if (objCurrentIterationDetail.msgList.Count <= 0)
                {
                    testObj.UpdateTestResult(TestResult.NotRan);
                    testObj.UpdateTestDesc("Could not capture the message, Re-run the test.");
                    return false;
                }


                ValidateMsgSeq objValMsgSeqTester = new ValidateMsgSeq(MsgType.Hard_Reset, false, 0, SOP_TYPE.SOP_Debug_Prime_Debug);
                PDMessage pdMsgTesterSOP = GetPDMsgFromList(msgList, objValMsgSeqTester);


                if (pdMsgTesterSOP != null)
                {
                    ValidateMsgSeq objValMsgSeq = new ValidateMsgSeq(MsgType.Source_Cap, false, pdMsgTesterSOP.ActualGlobalIndex, SOP_TYPE.SOP);
                    PDMessage pdMsgGoodCRC = GetPDMsgFromList(msgList, objValMsgSeq);
                    if (pdMsgGoodCRC == null)
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("DUT failed to initiate Source_Cap after HardReset.");
                        return false;
                    }
                }


                bool isValidate_TesterBistMsg = false;
                bool isValidate_UUTGCRCMsg = false;
                int lastBitsIndex = 0;
                PDMessage Msg = null;
                PDMessage msgGCRC = null;


                // The range comes from the assertion packet indices that Validate stored in
                // CurrentIterationDetails. The same pairing rule applies: the last of consecutive
                // BISTs is paired with the GoodCRC that follows it.
                for (int i = objCurrentIterationDetail.iStMsgList; i < objCurrentIterationDetail.iSpMsgList; i++)
                {
                    if (msgList[i].msgType == MsgType.BIST)
                    {
                        isValidate_TesterBistMsg = true;
                        Msg = msgList[i];

                        i++;
                        lastBitsIndex = i;

                        if (i < msgList.Count)
                        {
                            if (msgList[i].msgType == MsgType.GoodCRC)
                            {
                                isValidate_UUTGCRCMsg = true;
                                msgGCRC = msgList[i];
                                break;
                            }
                            else if (msgList[i].msgType == MsgType.BIST)
                            { i--; continue; }
                        }


                    }
                }
                string desc = "";


                if (isValidate_TesterBistMsg)
                {
                    if (isValidate_UUTGCRCMsg)
                    {
                        goodCrcIndex = msgGCRC.ActualGlobalIndex;
                        testObj.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        desc = "No GoodCRC received from DUT for BIST Test Data message from Tester";
                        testObj.AddTest(testObj.MapPacketDetail_PD3(Msg, desc, TestResult.Fail));
                        return false;
                    }
                }
                else
                {
                    if (!isPCDCapture)
                    {
                        testObj.UpdateTestResult(TestResult.NotRan);
                        desc = "BIST Test Data message from Tester is not captured. Re-run the test";
                        return false;
                    }
                }
                testObj.UpdateTestDesc(desc);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLog, "ComplianceTest : CheckBistTestData_WithOutNoise() -> ", ex);
                recVer = false;
            }
            return recVer;
        }



        /// <summary>
        /// Finds the tester BIST and the DUT's GoodCRC from stIndex on, then reads the CC-line
        /// voltage 0.1 s after the GoodCRC ends and grades testobj. The verdict goes only into
        /// testobj: every caller ignores the return value. spMsgIndex receives the BIST's
        /// ActualGlobalIndex, or stays 0 when either message is missing.
        /// </summary>
        public bool GetRpAssertionValue(PDTestResult testobj, ControllerConfigEnum modeTester, SOP_TYPE soptype, List<PDMessage> msgList, int stIndex, out int spMsgIndex)
        {
            bool recVer = false;
            spMsgIndex = 0;
            ControllerConfigEnum UUTControllerMode;
            try
            {
                UUTControllerMode = ControllerConfigEnum.Iso_EntryPt;
                ValidateMsgSeq objValMsgSeqPing = new ValidateMsgSeq(MsgType.BIST, true, 0, soptype);
                PDMessage PING = m_ObjPD2Helper.objHelper.Get_PDMessage(msgList, objValMsgSeqPing, SOP_TYPE.SOP, startIndex: stIndex);
                PDMessage objPDMsgGCRC = m_ObjPD2Helper.objHelper.VerifyGoodCRCresponse(testobj, msgList, MsgType.BIST, soptype, iStartInd: stIndex);

                // Without both the BIST and its GoodCRC, testobj is not changed by this method at
                // all.
                if ((PING != null) && (objPDMsgGCRC != null))
                {
                    spMsgIndex = PING.ActualGlobalIndex;
                    LSADC_Channel chVal = LSADC_Channel.CC_Line_Center;


                    // Takes the first LSPDCM enable/disable marker in the full port A stream. A
                    // Disable marker switches the measurement to the left CC channel; otherwise,
                    // including when no marker exists, the center channel is used.
                    PDMessage lspdmsgcm = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Find(m => m.msgTypeSec == MsgTypeSec.LSPDCM_Disable || m.msgTypeSec == MsgTypeSec.LSPDCM_Enable);
                    if (lspdmsgcm != null)
                    {
                        if (lspdmsgcm.msgTypeSec == MsgTypeSec.LSPDCM_Disable)
                            chVal = LSADC_Channel.CC_Line_Left;
                    }
                    // Sampling 0.1 s after the GoodCRC stop time gives the line time to settle
                    // after the message. Example: a GoodCRC stopping at 2.35 s is measured at 2.45
                    // s.
                    double checkingtime = objPDMsgGCRC.dStopTime + 0.1;
                    double ActCCLineVtg_avg = 0.0;
                    double maxval = 0.0;
                    // The value returned by GetAverageValue is the one graded; the separate
                    // average and maximum outputs are only received.
                    double ActCCLineVtg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)chVal, checkingtime, 0.01, out ActCCLineVtg_avg, out maxval, true);
                    double LowLimit = 0.25;
                    double UpperLimit = 1.5;
                    //Log ActualCCLineVolt
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLog, "CC-line voltage = " + ActCCLineVtg.ToString("#0.###") + "V ");
                    // UUTControllerMode is set to Sink_Iso_ExitPt1 just before the branches, so
                    // every modeTester value ends with limits of 0.25 to 2.45. The starting upper
                    // limit of 1.5 is replaced on every path.
                    UUTControllerMode = ControllerConfigEnum.Sink_Iso_ExitPt1;

                    if (modeTester == ControllerConfigEnum.UFP_AttachedTo_Source)
                    {


                        if (UUTControllerMode == ControllerConfigEnum.Source_Iso_ExitPt1)
                        {
                            LowLimit = 0.25;
                        }

                        if (UUTControllerMode == ControllerConfigEnum.Sink_Iso_ExitPt1)
                        {
                            LowLimit = 0.25;
                            UpperLimit = 2.45;
                        }
                    }
                    else if (modeTester == ControllerConfigEnum.CablePlug_AttachedTo_Source)
                    {
                        LowLimit = 0.25;
                        UpperLimit = 2.45;
                    }
                    else
                    {
                        LowLimit = 0.25;
                        UpperLimit = 2.45;
                    }




                    // A reading of 0.1 or less counts as no line present: the result is NotRan
                    // with no description. Example: 1.8 gives Pass, 2.6 gives Fail, and both write
                    // the voltage and time into the description.
                    if (ActCCLineVtg > 0.1)
                    {
                        if (ActCCLineVtg >= LowLimit && ActCCLineVtg <= UpperLimit)
                        {
                            testobj.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Fail);
                        }

                        string Des = "CC-line voltage is " + ActCCLineVtg.ToString("#0.###") + "V at time " + checkingtime.ToString() + "s";
                        testobj.UpdateTestDesc(Des);

                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.NotRan);
                    }

                }

            }
            catch (Exception ex)
            {
                recVer = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLog, "ComplianceTest : GetRpAssertionValue() -> ", ex);
            }
            return recVer;
        }




        /// <summary>
        /// Runs the base validation first. A result tree is built only on the
        /// firmware-implementation path; otherwise the returned PDTestResult has no child tests
        /// added here.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            PDTestResult ObjtestCase = new PDTestResult(TestValidationPriority.High);


            try
            {
                

                base.Validate();

                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(ObjtestCase);
                    return ObjtestCase;
                }

            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TEST_PD_PHY_ALL_9_Receiver_Input_Impedance()->" + ex); }
            return ObjtestCase;
        }



        /// <summary>
        /// This validation function is only to validate Test via Firmware Implementation
        /// </summary>
        /// <param name="ObjtestCase"></param>
        private void ValidationChanges_FirmwareConfig(PDTestResult ObjtestCase)
        {
            try
            {
                List<AtomicMessageSequence> AMSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;//Get All AMS List

                // The list position of each entry, not its dictionary key, is what later passes to
                // GetAMSStSpInd, GetAssertionPacketStSpInd and the validation helpers as the
                // iteration index.
                List<KeyValuePair<int, PDModeDetails>> ListModeDetails = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                int stMsgIndex = 0;
                int spMsgIndex = 0;

                PD_Spec_Revision PDSpecRev = PD_Spec_Revision.V2_0;

                for (int idetail = 0; idetail < ListModeDetails.Count; idetail++)
                {
                    PDTestResult objDectTestCase = new PDTestResult("", "");

                    // Reset to -1 so that, in each iteration, the values come only from
                    // GetAMSStSpInd for this mode.
                    stMsgIndex = -1;
                    spMsgIndex = -1;

                    // PDSpecRev is read per mode but not passed to the validation calls below.
                    PDSpecRev = ListModeDetails[idetail].Value.rev;

                    //Fill List of MsgList in Current Atomic Msg Seq
                    List<PDMessage> lstPDmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    //Find Atomic Msg Seq for PDCaps_Info
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(idetail, out stMsgIndex, out spMsgIndex, AMSList);

                    int iAssertionPktStIndex = 0;
                    int iAssertionPktSpIndex = 0;

                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(idetail, out iAssertionPktStIndex, out iAssertionPktSpIndex, lstPDmsg);

                    // Bundles the whole port A capture with this mode's assertion packet range and
                    // message range. The BIST search and the voltage checks read their range from
                    // here.
                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(lstPDmsg, iAssertionPktStIndex, iAssertionPktSpIndex, AMSList, stMsgIndex, spMsgIndex);

                    // When ExecuteOnTestCondition returns false for this mode's condition, the
                    // cable-plug checks run with CablePlug_AttachedTo_Source. Otherwise the
                    // non-cable checks run.
                    if (!m_ObjPD2Helper.ExecuteOnTestCondition(ListModeDetails[idetail].Value.TestCondition))
                    {
                        PDTestResult objtestCase1 = new PDTestResult("Sink UUT voltage on the CC line", "TEST.PD.PHY.ALL.9#1");
                        PDTestResult objtestCase2 = new PDTestResult("Source UUT voltage on the CC line", "TEST.PD.PHY.ALL.9#2");
                        PDTestResult objtestCase3 = new PDTestResult("Cable Plug voltage on the CC line", "TEST.PD.PHY.ALL.9#3");
                        // Here the assertion ID is passed in the test name argument with an empty
                        // ID, and TestAssertionDesc is then set separately.
                        PDTestResult objtestCase4 = new PDTestResult("Cable Plug the voltage on the CC line", "");
                        objtestCase4.TestAssertionDesc = "TEST.PD.PHY.ALL.9#4";
                        PDTestResult objtestCase5 = new PDTestResult("Cable Plug voltage on the CC line [Without VCONN or VBUS]", "TEST.PD.PHY.ALL.9#5");

                        objDectTestCase.TestName = ListModeDetails[idetail].Value.TestConditionName;

                        CableValidation(objCurrentIterationDetail, objDectTestCase, objtestCase1, objtestCase2, ControllerConfigEnum.CablePlug_AttachedTo_Source, objtestCase3, objtestCase4, objtestCase5, idetail);

                        ObjtestCase.AddTest(objDectTestCase);
                    }
                    else
                    {
                        PDTestResult objtestCase1 = new PDTestResult("Sink UUT voltage on the CC line", "TEST.PD.PHY.ALL.9#1");
                        PDTestResult objtestCase2 = new PDTestResult("Source UUT voltage on the CC line", "TEST.PD.PHY.ALL.9#2");
                        PDTestResult objtestCase3 = new PDTestResult("Cable Plug voltage on the CC line", "TEST.PD.PHY.ALL.9#3");
                        PDTestResult objtestCase4 = new PDTestResult();
                        objtestCase4.TestAssertionDesc = "TEST.PD.PHY.ALL.9#4";
                        PDTestResult objtestCase5 = new PDTestResult("Cable Plug voltage on the CC line [Without VCONN or VBUS]", "TEST.PD.PHY.ALL.9#5");

                        // For SDB, UFP and DRP DUTs, assertion #1 (sink) goes in the slot that
                        // NonCableValidation grades first. Other DUT types pass #2 (source) there,
                        // with the two cases swapped and UFP_AttachedTo_Source as the mode.
                        if (ModuleHelper.DUTType == USBPDDeviceType.SDB ||
                            ModuleHelper.DUTType == USBPDDeviceType.UFP ||
                            ModuleHelper.DUTType == USBPDDeviceType.DRP)
                        {
                            objDectTestCase.TestName = ListModeDetails[idetail].Value.TestConditionName;
                            objtestCase4.TestName = "Sink UUT voltage on the CC line";
                            NonCableValidation(objCurrentIterationDetail, objDectTestCase, objtestCase1, objtestCase2, ControllerConfigEnum.Sink_AttachedTo_DefaultUSB, objtestCase3, objtestCase4, objtestCase5, idetail);
                        }
                        else
                        {
                            objDectTestCase.TestName = ListModeDetails[idetail].Value.TestConditionName;
                            objtestCase4.TestName = "Source UUT voltage on the CC line";
                            NonCableValidation(objCurrentIterationDetail, objDectTestCase, objtestCase2, objtestCase1, ControllerConfigEnum.UFP_AttachedTo_Source, objtestCase3, objtestCase4, objtestCase5, idetail);
                        }
                        ObjtestCase.AddTest(objDectTestCase);
                    }
                }

            } catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TEST_PD_PHY_ALL_9_Receiver_Input_Impedance()->" + e); }
        }


        /// <summary>
        /// Iteration-based checks for non-cable DUTs. An even mode index checks the AMS with check
        /// ID 1 and grades objtestCase1, then copies its state to cases 2 and 3. An odd index uses
        /// check ID 4 and grades objtestCase4, with case 5 following it. When no matching AMS is
        /// found, the cases are still added but not graded here.
        /// </summary>
        private void NonCableValidation(CurrentIterationDetails objCurrentIterationDetail, PDTestResult objSubTestCase, PDTestResult objtestCase1
                                , PDTestResult objtestCase2, ControllerConfigEnum controllerMode, PDTestResult objtestCase3, PDTestResult objtestCase4, PDTestResult objtestCase5, int i)
        {
            try
            {

                bool retVal = false;
                int lastBistIndex;
                int goodCrcIndex;
                int goodCrcIndex1 = 0;

                // The parity of the mode index picks which group of assertions this iteration
                // covers. Example: index 0 covers #1–#3, index 1 covers #4–#5.
                if (i % 2 == 0)
                {

                    int AssertionAMSCheckID = 1;
                    int stMsgIndex = 0;
                    int spMsgIndex = 0;
                    AtomicMessageSequence ObjAMS = m_ObjPD2Helper.FindAMSForCheckID(objSubTestCase, AssertionAMSCheckID, objCurrentIterationDetail, out stMsgIndex, out spMsgIndex, AMSName.AMS_11_VDM_Response_Details_For_VDMIDH_TxSINK_None);

                    if (ObjAMS != null)
                    {
                        retVal = Validate_BIST_testData(objtestCase1, objCurrentIterationDetail, out goodCrcIndex1, false);
                        // Copies the BIST result to the other cases before the voltage check, so
                        // cases 2 and 3 keep the BIST verdict even if the voltage check then fails
                        // case 1.
                        objCurrentIterationDetail.UpdateEachTestResult(objtestCase1.TestResult, objtestCase2, objtestCase3);
                        if (retVal)
                        {
                            // On BIST success the voltage check overwrites objtestCase1's result
                            // with the CC-line voltage grade.
                            GetRpAssertionValue(objtestCase1, controllerMode, SOP_TYPE.SOP, objCurrentIterationDetail.msgList, objCurrentIterationDetail.iStMsgList, out spMsgIndex);
                        }
                        else
                        {
                            objtestCase2.UpdateTestResult(objtestCase1.TestResult);
                        }
                    }

                    // All three cases are added whether or not the AMS was found, then sorted by
                    // SortAssertion of CurrentIterationDetails.
                    objSubTestCase.AddTest(objtestCase1);
                    objSubTestCase.AddTest(objtestCase2);
                    objSubTestCase.AddTest(objtestCase3);
                    objCurrentIterationDetail.SortAssertion(objSubTestCase.TestList);
                }
                else
                {

                    int AssertionAMSCheckID = 4;
                    int stMsgIndex = 0;
                    int spMsgIndex = 0;
                    AtomicMessageSequence ObjAMS = m_ObjPD2Helper.FindAMSForCheckID(objSubTestCase, AssertionAMSCheckID, objCurrentIterationDetail, out stMsgIndex, out spMsgIndex, AMSName.AMS_11_VDM_Response_Details_For_VDMIDH_TxSINK_None);

                    // On the odd branch, case 4 is added on BIST failure, or on success when a
                    // GoodCRC index above 0 was found. Case 5 is added on every odd iteration.
                    if (ObjAMS != null)
                    {
                        retVal = Validate_BIST_testData(objtestCase4, objCurrentIterationDetail, out goodCrcIndex1, false);
                        objCurrentIterationDetail.UpdateEachTestResult(objtestCase4.TestResult, objtestCase5);
                        if (retVal)
                        {
                            GetRpAssertionValue(objtestCase4, controllerMode, SOP_TYPE.SOP, objCurrentIterationDetail.msgList, objCurrentIterationDetail.iStMsgList, out spMsgIndex);

                            // A GoodCRC index of 0 is treated as not found. It is used directly as
                            // a position in msgList.
                            if (goodCrcIndex1 > 0)
                            {
                                PDMessage pdbistsgoodrCRC = objCurrentIterationDetail.msgList[goodCrcIndex1];
                                // The three-argument check grades only Cable_Plug DUTs, so for the
                                // DUTs on this path it only logs and case 4 keeps its Rp voltage
                                // result.
                                ValidateCCLineVoltageAfterBist(objtestCase4, pdbistsgoodrCRC, false);
                                objSubTestCase.AddTest(objtestCase4);
                            }
                        }
                        else
                        {
                            objSubTestCase.AddTest(objtestCase4);
                        }
                    }

                    objSubTestCase.AddTest(objtestCase5);
                }


            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "NonCableValidation()->" + e);
            }
        }




        /// <summary>
        /// Index-range variant. The first BIST/GoodCRC pair grades objtestCase1, the Rp voltage
        /// grades case 2, the next pair after the first BIST grades case 3, and the voltage after
        /// that second GoodCRC grades case 4. A failed first pair copies its result to case 2 and
        /// stops.
        /// </summary>
        private void NonCableValidation(int stIndex, int spIndex, PDTestResult objSubTestCase, List<PDMessage> msgList, PDTestResult objtestCase1
                                     , PDTestResult objtestCase2, ControllerConfigEnum controllerMode, PDTestResult objtestCase3, PDTestResult objtestCase4)
        {
            try
            {
                bool retVal = false;
                int lastBistIndex = 0;
                int goodCrcIndex = 0;

                // lastBistIndex is 0 here, so the trailing start index argument is 0.
                retVal = Validate_BIST_testData(stIndex, spIndex, objtestCase1, msgList, out lastBistIndex, out goodCrcIndex, false, lastBistIndex);
                objSubTestCase.AddTest(objtestCase1);

                int spMsgIndex = 0;
                if (retVal)
                {
                    GetRpAssertionValue(objtestCase2, controllerMode, SOP_TYPE.SOP, msgList, stIndex, out spMsgIndex);
                    objSubTestCase.AddTest(objtestCase2);

                    // The second search starts one past the first BIST's ActualGlobalIndex and
                    // reuses the out variables, so goodCrcIndex now refers to the second GoodCRC.
                    retVal = Validate_BIST_testData(lastBistIndex + 1, spIndex, objtestCase3, msgList, out lastBistIndex, out goodCrcIndex, false, lastBistIndex + 1);
                    objSubTestCase.AddTest(objtestCase3);

                    if (retVal)
                    {
                        if (goodCrcIndex > 0)
                        {
                            PDMessage pdbistsgoodrCRC = msgList[goodCrcIndex];
                            // For non-cable DUTs this overload copies case 2's result into case 4
                            // instead of measuring.
                            ValidateCCLineVoltageAfterBist(objtestCase4, pdbistsgoodrCRC, objtestCase2, false);
                            objSubTestCase.AddTest(objtestCase4);
                        }
                    }
                }
                else
                {
                    objtestCase2.UpdateTestResult(objtestCase1.TestResult);
                    objSubTestCase.AddTest(objtestCase2);
                }
            }
            catch (Exception e)

            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "NonCableValidation()->" + e);
            }
        }







        /// <summary>
        /// Grades objtestCase by the CC-line voltage at the GoodCRC's stop time, or 0.1 s later
        /// when WithoutVConn is set. Only Cable_Plug DUTs are measured; for any other DUT the
        /// result is left unchanged and only the channel and time are logged.
        /// </summary>
        public void ValidateCCLineVoltageAfterBist(PDTestResult objtestCase, PDMessage pdbistsgoodrCRC, bool WithoutVConn = false)
        {
            double actCCline = 3;
            try
            {
                // Same channel choice as GetRpAssertionValue: left when the first LSPDCM marker is
                // Disable, center otherwise.
                LSADC_Channel CCLineLeft = LSADC_Channel.CC_Line_Center;
                PDMessage lspdmsgcm = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Find(m => m.msgTypeSec == MsgTypeSec.LSPDCM_Disable || m.msgTypeSec == MsgTypeSec.LSPDCM_Enable);
                if (lspdmsgcm != null)
                {
                    if (lspdmsgcm.msgTypeSec == MsgTypeSec.LSPDCM_Disable)
                        CCLineLeft = LSADC_Channel.CC_Line_Left;
                }
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLog, "CCLine :" + CCLineLeft.DeclaredName());
                double strTime = pdbistsgoodrCRC.dStopTime;
                if (WithoutVConn)
                {
                    strTime = pdbistsgoodrCRC.dStopTime + 0.1;
                }
                if (ModuleHelper.DUTType == USBPDDeviceType.Cable_Plug)
                {
                    double avg = 0;
                    double max = 0;
                    actCCline = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)CCLineLeft, strTime, 0.01, out avg, out max, true);
                    // The lower bound is exclusive and the upper bound inclusive. A reading
                    // exactly at Sink_Voltage_Detection_Min fails; one exactly at the maximum
                    // passes.
                    if (actCCline > PDSpecLimits.Sink_Voltage_Detection_Min && actCCline <= PDSpecLimits.Sink_Voltage_Detection_Max)
                    {

                        objtestCase.UpdateTestResult(TestResult.Pass);
                        objtestCase.UpdateTestDesc(string.Format("ccline voltage is {0}v at time {1}s", Math.Round(actCCline, 3), strTime.ToString("0.#####")));


                    }
                    else
                    {
                        objtestCase.UpdateTestDesc(string.Format("ccline voltage is out of range limit({0}V to {1}V). measured is {2}v at {3}s", PDSpecLimits.Sink_Voltage_Detection_Min, PDSpecLimits.Sink_Voltage_Detection_Max, Math.Round(actCCline, 3), strTime.ToString("0.#####")));
                        objtestCase.UpdateTestResult(TestResult.Fail);
                    }
                }
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLog, string.Format("adchcnl {0} , checktime {1}", CCLineLeft.DeclaredName(), strTime.ToString("0.#####")));
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ValidateCCLineVoltageAfterBist()->" + ex); }
        }

        /// <summary>
        /// Same measurement as the three-argument overload. For non-cable DUTs, however,
        /// objtestCase takes objtestCase2's current result, so assertion #4 or #5 follows an
        /// earlier verdict.
        /// </summary>
        public void ValidateCCLineVoltageAfterBist(PDTestResult objtestCase, PDMessage pdbistsgoodrCRC, PDTestResult objtestCase2, bool WithoutVConn = false)
        {
            double actCCline = 3;
            try
            {
                LSADC_Channel CCLineLeft = LSADC_Channel.CC_Line_Center;
                PDMessage lspdmsgcm = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Find(m => m.msgTypeSec == MsgTypeSec.LSPDCM_Disable || m.msgTypeSec == MsgTypeSec.LSPDCM_Enable);
                if (lspdmsgcm != null)
                {
                    if (lspdmsgcm.msgTypeSec == MsgTypeSec.LSPDCM_Disable)
                        CCLineLeft = LSADC_Channel.CC_Line_Left;
                }
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLog, "CCLine :" + CCLineLeft.DeclaredName());
                double strTime = pdbistsgoodrCRC.dStopTime;
                if (WithoutVConn)
                {
                    strTime = pdbistsgoodrCRC.dStopTime + 0.1;
                }

                if (ModuleHelper.DUTType == USBPDDeviceType.Cable_Plug)
                {
                    double avg = 0;
                    double max = 0;
                    actCCline = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)CCLineLeft, strTime, 0.01, out avg, out max, true);
                    if (actCCline > PDSpecLimits.Sink_Voltage_Detection_Min && actCCline <= PDSpecLimits.Sink_Voltage_Detection_Max)
                    {
                        objtestCase.UpdateTestResult(TestResult.Pass);
                        objtestCase.UpdateTestDesc(string.Format("CCline voltage is {0}V at time {1}s", Math.Round(actCCline, 3), strTime.ToString("0.#####")));


                    }
                    else
                    {
                        objtestCase.UpdateTestDesc(string.Format("CCline Voltage is out of range Limit ({0}V to {1}V) Measured is {2}v at {3}s", PDSpecLimits.Sink_Voltage_Detection_Min, PDSpecLimits.Sink_Voltage_Detection_Max, Math.Round(actCCline, 3), strTime.ToString("0.#####")));
                        objtestCase.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    // The copied result is whatever objtestCase2 holds at this moment, so callers
                    // must grade objtestCase2 first.
                    objtestCase.UpdateTestResult(objtestCase2.TestResult);
                }
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLog, string.Format("adchcnl {0} , checktime {1}", CCLineLeft.DeclaredName(), strTime.ToString("0.#####")));

            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ValidateCCLineVoltageAfterBist()->" + ex); }
        }



        /// <summary>
        /// Iteration-based checks for cable plugs, addressed on SOP'. An even index checks the AMS
        /// with check ID 1, grades objtestCase3 and copies its state to cases 2 and 1. An odd index
        /// uses check ID 4 and grades case 4, then case 5 after a further 0.1 s.
        /// </summary>
        private void CableValidation(CurrentIterationDetails objCurrentIterationDetail, PDTestResult objSubTestCase, PDTestResult objtestCase1
                , PDTestResult objtestCase2, ControllerConfigEnum controllerMode, PDTestResult objtestCase3, PDTestResult objtestCase4, PDTestResult objtestCase5, int i)
        {
            try
            {
                bool retVal = false;
                int lastBistIndex;
                int goodCrcIndex;
                int goodCrcIndex1 = 0;

                if (i % 2 == 0)
                {
                    int AssertionAMSCheckID = 1;
                    int stMsgIndex = 0;
                    int spMsgIndex = 0;
                    AtomicMessageSequence ObjAMS = m_ObjPD2Helper.FindAMSForCheckID(objSubTestCase, AssertionAMSCheckID, objCurrentIterationDetail, out stMsgIndex, out spMsgIndex, AMSName.AMS_11_VDM_Response_Details_For_VDMIDH_TxSINK_None);

                    if (ObjAMS != null)
                    {
                        // Case 3 (cable plug) is graded first, since the cable plug is the DUT
                        // here, and cases 1 and 2 take its BIST result.
                        retVal = Validate_BIST_testData(objtestCase3, objCurrentIterationDetail, out goodCrcIndex1, false);
                        objCurrentIterationDetail.UpdateEachTestResult(objtestCase3.TestResult, objtestCase2, objtestCase1);
                        if (retVal)
                        {
                            GetRpAssertionValue(objtestCase3, controllerMode, SOP_TYPE.SOPP, objCurrentIterationDetail.msgList, objCurrentIterationDetail.iStMsgList, out spMsgIndex);
                        }
                        else
                        {
                            // On BIST failure, case 3 already holds its failing state from
                            // Validate_BIST_testData.
                            objtestCase3.UpdateTestResult(objtestCase3.TestResult);
                        }
                    }

                    // Unlike NonCableValidation, the cases are added without calling
                    // SortAssertion.
                    objSubTestCase.AddTest(objtestCase1);
                    objSubTestCase.AddTest(objtestCase2);
                    objSubTestCase.AddTest(objtestCase3);
                }
                else
                {
                    int AssertionAMSCheckID = 4;
                    int stMsgIndex = 0;
                    int spMsgIndex = 0;
                    AtomicMessageSequence ObjAMS = m_ObjPD2Helper.FindAMSForCheckID(objSubTestCase, AssertionAMSCheckID, objCurrentIterationDetail, out stMsgIndex, out spMsgIndex, AMSName.AMS_11_VDM_Response_Details_For_VDMIDH_TxSINK_None);
                    if (ObjAMS != null)
                    {
                        // Case 5 is added only when the BIST pair passed and a GoodCRC index above
                        // 0 was found. On BIST failure only case 4 is added.
                        retVal = Validate_BIST_testData(objtestCase4, objCurrentIterationDetail, out goodCrcIndex1, false);
                        if (retVal)
                        {
                            GetRpAssertionValue(objtestCase4, controllerMode, SOP_TYPE.SOPP, objCurrentIterationDetail.msgList, objCurrentIterationDetail.iStMsgList, out spMsgIndex);

                            if (goodCrcIndex1 > 0)
                            {
                                PDMessage pdbistsgoodrCRC = objCurrentIterationDetail.msgList[goodCrcIndex1];
                                // For a Cable_Plug DUT this second measurement, at the GoodCRC
                                // stop time, replaces the Rp result just written to case 4. Case 5
                                // is then measured 0.1 s later, or copies case 4's result for
                                // other DUTs.
                                ValidateCCLineVoltageAfterBist(objtestCase4, pdbistsgoodrCRC, false);
                                objSubTestCase.AddTest(objtestCase4);

                                //Without Vconn or Vbus
                                ValidateCCLineVoltageAfterBist(objtestCase5, pdbistsgoodrCRC, objtestCase4, true);
                                objSubTestCase.AddTest(objtestCase5);
                            }
                        }
                        else
                        {
                            objSubTestCase.AddTest(objtestCase4);
                        }

                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "CableValidation()->" + e);
            }
        }






        /// <summary>
        /// Index-range variant for cable plugs on SOP'. It grades cases 1 to 4 in the same order as
        /// the index-range NonCableValidation, and also grades case 5 from the same GoodCRC with a
        /// 0.1 s later sample. A failed first pair copies its result to case 2, and cases 3 to 5
        /// are not added.
        /// </summary>
        private void CableValidation(int stIndex, int spIndex, PDTestResult objSubTestCase, List<PDMessage> msgList, PDTestResult objtestCase1
                         , PDTestResult objtestCase2, ControllerConfigEnum controllerMode, PDTestResult objtestCase3, PDTestResult objtestCase4, PDTestResult objtestCase5)
        {
            try
            {
                bool retVal = false;
                int lastBistIndex = 0;
                int goodCrcIndex = 0;

                retVal = Validate_BIST_testData(stIndex, spIndex, objtestCase1, msgList, out lastBistIndex, out goodCrcIndex, false, lastBistIndex);
                objSubTestCase.AddTest(objtestCase1);

                int spMsgIndex = 0;
                if (retVal)
                {
                    GetRpAssertionValue(objtestCase2, controllerMode, SOP_TYPE.SOPP, msgList, stIndex, out spMsgIndex);
                    objSubTestCase.AddTest(objtestCase2);

                    // Searches again from one past the first BIST, so both post-BIST voltage
                    // checks below use the second GoodCRC.
                    retVal = Validate_BIST_testData(lastBistIndex + 1, spIndex, objtestCase3, msgList, out lastBistIndex, out goodCrcIndex, false, lastBistIndex + 1);
                    objSubTestCase.AddTest(objtestCase3);

                    if (retVal)
                    {
                        if (goodCrcIndex > 0)
                        {
                            PDMessage pdbistsgoodrCRC = msgList[goodCrcIndex];
                            // Both voltage checks pass objtestCase2 as the result to copy for
                            // non-cable DUTs, so cases 4 and 5 take the Rp voltage verdict in that
                            // case.
                            ValidateCCLineVoltageAfterBist(objtestCase4, pdbistsgoodrCRC, objtestCase2, false);
                            objSubTestCase.AddTest(objtestCase4);

                            //Without Vconn or Vbus
                            ValidateCCLineVoltageAfterBist(objtestCase5, pdbistsgoodrCRC, objtestCase2, true);
                            objSubTestCase.AddTest(objtestCase5);
                        }
                    }
                }
                else
                {
                    objtestCase2.UpdateTestResult(objtestCase1.TestResult);
                    objSubTestCase.AddTest(objtestCase2);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "CableValidation()->" + e);
            }
        }

    }
}
