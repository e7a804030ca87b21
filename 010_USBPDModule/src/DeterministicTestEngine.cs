/*
 * Runs a deterministic USB PD compliance pass against a device under test and builds the message
 * groups and checks that pass uses. The constructor takes the tester controller and helper from
 * the shared PD_TesterCommCfg. It puts that object, the static PD_Controller spec revision and the
 * framework host into a set starting state. ExecuteDeteministictests then runs the test suites in
 * a fixed order and afterwards restores the retry count and sink Tx setting. ConfigureDetach,
 * Configure_Mode and Configure_Enter_Exit_Mode build frames by having objTester fill
 * m_databuffer_PDC and copying it out right after, with tester communication off meanwhile. The
 * validation helpers read captured messages or LSADC samples and write a verdict and text into a
 * test result object.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using TestCaseHelper;
using System.Diagnostics;
using System.Data.SqlClient;
using USB_PDModule.Properties;
using System.Xml.Serialization;
using static USB_PDModule.ModuleHelper;


namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        private const int LSADC_FPGA_FILTER_IND = 4;
        private const int LSADC_FPGA_SUB_SAMPLE = 100;
        private const int LSADC_FPGA_QUATI_VOLT = 31;
        private const int LSADC_FPGA_QUATI_CURRENT = 15;


        /// <summary>
        /// Filled in the constructor with LSADC_2, LSADC_4 and LSADC_3, in that order, so any
        /// index-based use follows that order rather than channel number.
        /// </summary>
        List<LSADC_Channel> lsadcChCable = null;

        // String formats of various error messages
        string ERR_PDC_OutOfBlue = "PD contract negotiation not completed. Verify the capture and confirm the failure";
        string ERR_PDC_Fail = "PD contract negotiation failed.";

        // UUTTester communication class
        

        PD_TesterCommCfg objTstrComm = null;

        /// <summary>
        /// Shared with objTstrComm: the constructor copies the reference, so settings changed here
        /// are seen through objTstrComm.objTester as well.
        /// </summary>
        PD_Controller objTester = null;
        Rev3Helper objHelperclass = null;
        List<PowerProfile> m_PDCListPowProf = null;

        /// <summary>
        /// Chooses the cable-specific paths: FPC reads VConn before the run, gets SOP1 frames,
        /// skips the LSADC vSafe5V check and gets its controller restored afterwards.
        /// </summary>
        USBPDDeviceType UUTtype = USBPDDeviceType.SDP;


        int m_iTestCntTotal = 0;

        // Delay to wait before voltage values falls 5% of vsafe after reset voltage
        int m_DelayScopeAcqVal = 2;
        // voltage capture delay - wait for 2 more ms before retrieving the data from the controller
        int m_DelayCapVal = 4;

        bool IsTestCancelled = false;

        int m_iStartIndex = 0;
        int m_iCurrentMsgListIndex = 0;

        /// <summary>
        /// Sent to the tester as its message revision number both in the constructor and again at
        /// the start of every run.
        /// </summary>
        int m_iPDRevNumber = 1;

        int m_iVerifyChangeInMsgCount_Deadline = 40;

        double dInterFrameGap_Delay_Min = 23;
        double dInterFrameGap_Delay_Max = 45;

        //Delay between DRST Message , Reponse capture and Line check
        int iPDCDelay = 1;

        private List<PsTestSelection> PDOList = null;
        List<PowerProfile> Src_PDOs = null;

        PDMessageErrorDetails msgError = null;

        // Packet tolerance - IBIST - ACS USB or PD
        int m_IBISTPktTolerance = 0;

        int m_iSpecRev = 0x01;
        double m_dVConn = 0;
        RpValue m_RpValue = RpValue.RP3A0;

        /// <summary>
        /// Any exception is only logged, so a failed step leaves the engine partly set up and later
        /// steps in the constructor not run.
        /// </summary>
        public DeterministicTestEngine(USBPDDeviceType devtyp, PD_TesterCommCfg objComm)
        {
            try
            {
                objTstrComm = objComm;
                objTester = objTstrComm.objTester;
                objHelperclass = objTstrComm.objHelper;
                msgError = new PDMessageErrorDetails();
                m_PDCListPowProf = new List<PowerProfile>();
                // Sets the tester's message revision before any message is built, so frames made
                // later carry this revision.
                objTester.SetTesterMsgRevNum(m_iPDRevNumber);
                PDOList = new List<PsTestSelection>();
                // The GoodCRC spec revision is set separately from the tester message revision
                // above.
                objTester.Configure_GoodCRC_SpecRev(0x01);

                objTstrComm.m_bIsExtraEn = true;
                objTstrComm.m_bEnLSADCValidation = false;
                // Src_PDOs on the shared config is reset to exactly one profile, so any profiles
                // left from an earlier engine are dropped.
                objTstrComm.Src_PDOs.Clear();
                PowerProfile pProf = new PowerProfile(5, 3, true, PowerSupplyType.Fixed, 0,ProgrammablePowerSupplyType.None,0);
               
                objTstrComm.Src_PDOs.Add(pProf);
                UUTtype = devtyp;
                // SpecRev is static on PD_Controller, so this choice also applies to every other
                // user of that class in the process.
                PD_Controller.SpecRev = SpecRevision.Rev_2_x_Unchunked;
                objTstrComm.m_StopServiceDelay = 5000;

                m_IBISTPktTolerance = 0;

                lsadcChCable = new List<LSADC_Channel>();
                lsadcChCable.Add(LSADC_Channel.LSADC_2);
                lsadcChCable.Add(LSADC_Channel.LSADC_4);
                lsadcChCable.Add(LSADC_Channel.LSADC_3);

                // Only for the combined application type: the false argument to the switch call
                // and the cleared flag set the VBUS control channel choice before any test runs.
                if (FWAppObj.FWHost.ApplicationType == AppType.PDFUNCTST_AND_PDC2_COMMON)
                {
                    objTstrComm.objTester.Switch_VbusVoltage_Bet_LSADC0_LSADC_2(false);
                    FWAppObj.FWHost.RTDataManager.bIsChIndex_3_For_Func_Vbus_Ctrl = false;
                }




            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->DeterministicTestEngine() " + ex, DebLogIdentifier.FwHost);
            }

        }
        /// <summary>
        /// The suites run one after another in the order below, and each call's status replaces
        /// bStat. The value returned is therefore the physical layer result, or false if an
        /// exception stops the sequence part way.
        /// </summary>
        public bool ExecuteDeteministictests()
        {
            bool bStat = false;

            try
            {
                // The retry count is lowered to 10 for the run and set to 30 after the try block,
                // so it is restored even when a suite throws.
                FWAppObj.FWHost.RTDataManager.m_retryCount = 10;
                Src_PDOs = new List<PowerProfile>();

                // Turns on CC line packet streaming with time stamps and message content before
                // any suite runs, so the suites have captured traffic to check.
                objTester.ConfigCClinePktStreaming_TimeStartStop(true, 1);
                objTester.ConfigCClinePktStreamMsg_StartStop(true, 1);
                objTester.SetTesterMsgRevNum(m_iPDRevNumber);
                m_iTestCntTotal = GetSelectedComplianceTestCount();

                // VConn is read only for cables, before the first suite, so the cable-related
                // checks have that voltage to work with.
                if (UUTtype == USBPDDeviceType.FPC)
                    Get_VConn_Voltage();


                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "Start of Deterministic test case execution: " + DateTime.Now.ToString());
                bStat = ExecuteType_C();
                bStat = ExecuteLinkLayertests();
                bStat = ExecuteSourcetests();
                bStat = ExecuteSinkTests();
                bStat = ExecuteProvider_ConsumerTests();
                bStat = ExecuteConsumer_ProviderTests();
                bStat = ExecuteVDM_UFPTests();
                bStat = ExecuteVDM_DFPTests();
                bStat = ExecuteConsistencyTests();


                bStat = ExecutePhysicallayer_tests();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "Stop of Deterministic test case execution: " + DateTime.Now.ToString());

                // Disable SRC OCP / HV SCP / OCS and restore RP offset after test executions, for cable
                if (UUTtype == USBPDDeviceType.FPC)
                {
                    // Cable runs leave the controller with the OCP/HV SCP/OCS setting turned off
                    // and the Rp offset set back, so later non-cable work starts from that state.
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Disable_Disable_SRC_OCP_HV_SCP_OCSCfg);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.SRC_RP_OFFSET_5V);
                }

            }
            catch (Exception ex)
            {
                bStat = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->ExecuteDeteministictests() " + ex, DebLogIdentifier.FwHost);
            }

            FWAppObj.FWHost.RTDataManager.m_retryCount = 30;

            // Enter Enable sink RX OK , after test executions, even for non DRP also 
            objTester.Enable_Disable_SinkTxOK(true);

            return bStat;
        }

        /// <summary>
        /// Only the first selected test case whose enum matches is updated; unselected entries are
        /// skipped. If nothing matches, no result changes and no error is reported.
        /// </summary>
        public void UpdatePDC_Fail(ComplianceTestEnum testEnum, ReturnStatus stat)
        {
            try
            {
                for (int indT = 0; indT < ModuleHelper.TestCaseList.Count; indT++)
                {
                    TestCaseDetails atestCase = ModuleHelper.TestCaseList[indT];

                    if (atestCase.IsSelected == true)
                    {
                        if (atestCase.TestCaseEnum == testEnum)
                        {
                            // Copies both the verdict and the error text from the ReturnStatus, so
                            // a later update to the same test result object may overwrite them.
                            atestCase.TestResultObject.UpdateTestResult(stat.PDCtestRes);
                            atestCase.TestResultObject.UpdateTestDesc(stat.GetError());
                            break;
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Deterministic test engine -> Update PDC_Fail()" + ex);
            }
        }

        /// <summary>
        /// Returns a single SOP message with the two-byte command below as its header and payload,
        /// a 500 Tx timer and a 1000 receive-expect timer. If construction throws, null is returned
        /// and only a log entry marks the failure.
        /// </summary>
        FwMsgCfg ConfigureAttach()
        {
            FwMsgCfg fwAttachCfg = null;

            try
            {
                fwAttachCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                fwAttachCfg.TxTimer = 500;
                fwAttachCfg.RxExpTimer = 1000;

                // Enter Reset request command
                byte[] data = { 0x18, 0x01 };

                // Add command to controller Tx buffer
                fwAttachCfg.MsgHdrPld.AddRange(data);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> ConfigureAttach()" + ex, DebLogIdentifier.FwHost);
            }
            return fwAttachCfg;
        }

        /// <summary>
        /// The Detach controller command fills m_databuffer_PDC, which is copied into the message
        /// straight away. Tester communication is off during that and back on afterwards, even when
        /// an exception was logged.
        /// </summary>
        FwMsgCfg ConfigureDetach()
        {
            // Ignore all sniffer transmissions
            objTester.IsTesterCommEn = false;

            FwMsgCfg fwDetachCfg = null;

            try
            {
                fwDetachCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                objTester.SetControllerConfiguration(ControllerConfigEnum.Detach);
                fwDetachCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> ConfigureDetach()" + ex, DebLogIdentifier.FwHost);
            }
            // Restore sniffer transmissions
            objTester.IsTesterCommEn = true;

            return fwDetachCfg;

        }



        #region Test Methodologies
        /// <summary>
        /// Looks for a GoodCRC from iStartIndex, then for the message under test after that
        /// GoodCRC, then for the reply that follows it. The reply's delay and type give the
        /// verdict. A missing GoodCRC is a WARNING unless tstrMode is DebugSpecial, where it is a
        /// FAIL; a missing reply is a WARNING, and a reply with the same type and sender as the
        /// message counts as a retransmission and a FAIL.
        /// </summary>
        void Validate_PDMessage_Retransmission(
            ref PDTestResult testObj,
            ControllerConfigEnum tstrMode,
            List<PDMessage> msgList,
            MsgType msgType,
            int iStartIndex,
            double dCfgDelayMinLim, double dCfgDelayMaxLim, int iIndex)
        {
            try
            {
                bool bUsrErrFlags = true;

                // DebugSpecial turns off the user error flags in the GoodCRC search and makes a
                // missing GoodCRC a FAIL rather than a WARNING.
                if (tstrMode == ControllerConfigEnum.DebugSpecial)
                    bUsrErrFlags = false;

                ValidateMsgSeq vSeq = new ValidateMsgSeq(MsgType.GoodCRC, bUsrErrFlags);

                PDMessage pdMsg = objHelperclass.GetPDMsgFromList(msgList, vSeq, iStartIndex);
                if (pdMsg == null)
                {
                    if (bUsrErrFlags == true)
                        testObj.UpdateTestResult(TestResult.WARNING);
                    else
                        testObj.UpdateTestResult(TestResult.FAIL);

                    testObj.UpdateTestDesc("PD contract fails");
                    return;

                }

                // Update informatoins
                testObj.MapPacketDetails(pdMsg, testObj);

                // The next search starts at the GoodCRC just found, so the message under test must
                // come after it in the capture.
                iStartIndex = pdMsg.MsgInd;

                PDMessage pdMsgReTx = null;
                ValidateMsgSeq vSeq2 = null;

                // In DebugNormal mode the caller's msgType is ignored and Reserved14 is searched
                // for instead.
                if (tstrMode == ControllerConfigEnum.DebugNormal)
                    msgType = MsgType.Reserved14;

                vSeq2 = new ValidateMsgSeq(msgType, false);
                pdMsgReTx = objHelperclass.GetPDMsgFromList(msgList, vSeq2, iStartIndex);
                if (pdMsgReTx == null)
                {
                    testObj.UpdateTestResult(TestResult.FAIL);

                    testObj.UpdateTestDesc("Missing expected message sequence( " + msgType.DeclaredName() + "). Verify the protocol capture and confirm the failure. Rerun the test if required", -1, false);

                    return;
                }

                // Update informatoins
                testObj.MapPacketDetails(pdMsgReTx, testObj);

                int iResponseIndex = -1;
                // Searches from the message after pdMsgReTx using the same sequence rule;
                // iResponseIndex stays negative when no reply is found.
                PDMessage pGoodCRC = objHelperclass.GetPDMsgResponseFromList(msgList, pdMsgReTx.MsgInd + 1, vSeq2, out iResponseIndex, true, true);
                // Converts the list position into a row of the full protocol capture by adding the
                // capture's base index.
                testObj.ProtCaptureIndex = objTstrComm.GetProtCaptureIndex() + pdMsgReTx.MsgInd;

                if (pdMsgReTx != null)
                {
                    if (iResponseIndex < 0)
                    {
                        testObj.UpdateTestResult(TestResult.WARNING);
                        testObj.UpdateTestDesc("Tester did not send GoodCRC response");
                        return;
                    }

                    // Compare timing of received with expected reply
                    long dRespStart = msgList[iResponseIndex].StartTickIndex;

                    // The delay is measured from the end of the message under test to the start of
                    // the reply, or to the reply's end when iIndex is STOPTIME.
                    if (iIndex == (int)DelayCompareTimeRef.STOPTIME)
                        dRespStart = msgList[iResponseIndex].StopTickIndex;

                    // Tick difference is turned into time by the host. With the limits fixed at
                    // dInterFrameGap_Delay_Min 23 and Max 45, a delay of 30 passes on to the
                    // retransmission check and 50 ends with a WARNING.
                    double tRxDelay = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(dRespStart - pdMsgReTx.StopTickIndex);
                    if ((tRxDelay) < dCfgDelayMinLim || (tRxDelay) > dCfgDelayMaxLim)
                    {
                        testObj.UpdateTestResult(TestResult.WARNING);
                        testObj.UpdateTestDesc("Tester's GoodCRC delay configuration was not correct " + ModuleHelper.FormatTime(tRxDelay, Units.Us));
                        return;
                    }

                    if (pGoodCRC != null)
                    {
                        // Update informatoins
                        testObj.MapPacketDetails(pGoodCRC, testObj);

                        // A reply with the same type and sender as the message under test means
                        // the DUT sent that message again instead of the expected response.
                        if ((pGoodCRC.msgType == pdMsgReTx.msgType) && (pGoodCRC.IsTesterMsg == pdMsgReTx.IsTesterMsg))
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("DUT have re-transmitted " + pGoodCRC.msgType.DeclaredName() + " message");
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.PASS);
                        }

                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.PASS);
                    }

                    // Logged after every measured path that reaches a verdict, whatever the
                    // result.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "LL.E1 - GoodCrc delay " + ModuleHelper.FormatTime(tRxDelay, Units.Us));
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine -> Validate_PDMessage_Retransmission() " + ex, DebLogIdentifier.FwHost);
            }
        }



        // VDMVersion: the Structured VDM Version field (bits 13-14 of the VDM header) as sent, 0 = 1.0, 1 = 2.0.
        // isInValidCase, isFullMessageCount, isInValidPacket: taken from the callers; nothing in the project says how
        // they change the frames, so the group is the same as without them.
        public FwMsgGrp Configure_Mode(List<uint> SVIDList, SOP_TYPE soptype, int iItrCount = 1, bool bConfigurePktInterruption_PD = false, bool bPktInterruption_VDM = false, bool bEnVDM = true,
                                       int VDMVersion = 0, bool isInValidCase = false, bool isFullMessageCount = true, bool isInValidPacket = false)
        {
            // Each SVID gets, in order, an optional PD interruption frame, an optional VDM
            // interruption frame plus a VDM init frame, and then the discover frame. With two
            // SVIDs, one iteration and both interruption flags set, the group holds eight frames,
            // plus one more at the front if the LSADC check below adds it.
            FwMsgGrp fwTestcfg = null;

            try
            {
                fwTestcfg = new FwMsgGrp();

                // Tester communication stays off while the controller buffer is filled and copied,
                // and is turned back on both at the end and in the catch block.
                objTester.IsTesterCommEn = false;

                fwTestcfg.cfgType = FwMsgCfgType.MESSAGE_LEVEL;

                FwMsgCfg fwEnterMode = null;
                FwMsgCfg fwPktInterruption_PD = null;
                FwMsgCfg fwPktInterruption_VDM = null;
                FwMsgCfg fwEnterMode_VDM = null;

                // The same two interruption frame objects are added again for every SVID and
                // iteration, so the group holds repeated references to them, not copies.
                fwPktInterruption_PD = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                objTester.Config_InterFrameGap_PktInterruption_PD();
                fwPktInterruption_PD.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);

                fwPktInterruption_VDM = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                objTester.Config_InterFrameGap_PktInterruption_VDM(false);
                fwPktInterruption_VDM.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);

                if (UUTtype != USBPDDeviceType.FPC)
                {
                    // Devices other than cables get their VBUS read on LSADC_2 first. If it is
                    // below the vSafe5V minimum, a soft most-desired PDO frame goes at the front
                    // of the group.
                    List<SelvaDex.LSADC_DataRead> lsadcValRdCbl = objTstrComm.objTester.ReadLSADCRegister_VoltageAndTimeStamp(true);
                    if (lsadcValRdCbl != null)
                    {
                        SelvaDex.LSADC_DataRead obj5VsafeChCbl = lsadcValRdCbl.Find(x => x.m_Channel == AppFrameWork.LSADC_Channel.LSADC_2);
                        if (obj5VsafeChCbl.dValue < PDSpecLimits.vSafe5V_Min)
                        {
                            // Send Soft most desired sink operating message 
                            fwTestcfg.msgList.Add(Get_Non_Pd_MsgCfg_Buffer(ControllerConfigEnum.Most_Desired_PDO_Soft, 500));
                        }
                    }
                }

                // Optional interruption and Message

                for (int indVDM = 0; indVDM < iItrCount; indVDM++)
                {
                    for (int itrInd = 0; itrInd < SVIDList.Count; itrInd++)
                    {
                        if (bConfigurePktInterruption_PD == true)
                        {
                            fwTestcfg.msgList.Add(fwPktInterruption_PD);
                        }

                        if (bPktInterruption_VDM == true)
                        {
                            //Add to Controller Cfg msg list
                            fwTestcfg.msgList.Add(fwPktInterruption_VDM);

                            fwEnterMode_VDM = new FwMsgCfg(false, false, soptype, true);
                            objTester.Configure_DpAltMode_VDM_DISCOV_MODE_INIT(SVIDList[itrInd], bEnVDM, false);
                            fwEnterMode_VDM.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                            //Add to Controller Cfg msg list
                            fwTestcfg.msgList.Add(fwEnterMode_VDM);
                        }

                        fwEnterMode = new FwMsgCfg(true, false, soptype, false);

                        // Header and payload are set separately; the header values passed here are
                        // the same for each discover frame in the group.
                        fwEnterMode.UpdateHeader(0x104f, 0x1, 1, false);

                        // Send discover modes command
                        uint val = ( SVIDList[itrInd] << 16) + (0x8003);
                        val |= (uint)(VDMVersion & 3) << 13;

                        fwEnterMode.UpdatePayload(new List<uint>() { val });

                        fwTestcfg.msgList.Add(fwEnterMode);
                    }

                }
                objTester.IsTesterCommEn = true;
            }
            catch (Exception ex)
            {

                objTester.IsTesterCommEn = true;
                // On failure an empty group is returned rather than the frames built so far.
                fwTestcfg = new FwMsgGrp();

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Configure_DiscoverMode() " + ex, DebLogIdentifier.FwHost);
            }
            //Return the configuration object
            return fwTestcfg; 
        }




        /// <summary>
        /// Skips entry 0 of PdoList and collects every non-zero ParamValue from the later entries
        /// in order, so zero values are dropped and duplicates kept. A null message or a list with
        /// one entry gives an empty list.
        /// </summary>
        public List<uint> GetSVIDList(PDMessage pdmsg)
        {
            List<uint> list = new List<uint>();

            try
            {
                if (pdmsg != null)
                {
                    if (pdmsg.PdoList.Count > 0)
                    {
                        for (int i = 1; i < pdmsg.PdoList.Count; i++)
                        {
                            for (int j = 0; j < pdmsg.PdoList[i].ElementList.Count; j++)
                            {
                                uint val = pdmsg.PdoList[i].ElementList[j].ParamValue;
                                if(val!=0)
                                {
                                    list.Add(val);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->GetSVIDList() " + ex, DebLogIdentifier.FwHost);
                return list;
            }

            return list;



        }


        // VDMVersion: the Structured VDM Version field (bits 13-14 of the VDM header) as sent, 0 = 1.0, 1 = 2.0.
        // isForInit false with iResponseType >= 0 (1 = ACK, 2 = NAK, 3 = BUSY): the commands go out with that command type
        // (bits 6-7) instead of as initiator. isFullMessageCount, isInValidPacket: taken from the callers; nothing in the
        // project says how they change the frames, so the group is the same as without them.
        public FwMsgGrp Configure_Enter_Exit_Mode(int iModesCnt, uint uiSVID, int iItr = 1, bool bCfgExitMode = true, bool bpktInterruption_PD = false, int iModeStIndex = 0, bool bpktInterruption_VDM = false, bool bEnVDM = true,
                                                  int VDMVersion = 0, bool isForInit = true, bool isFullMessageCount = true, int iResponseType = -1, bool isInValidPacket = false)
        {

            // Cables are addressed on SOP1 for every frame in this group, including the
            // interruption frames; all other devices use SOP.
            SOP_TYPE sopType = SOP_TYPE.SOP;
            if (UUTtype == USBPDDeviceType.FPC)
            {
                sopType = SOP_TYPE.SOP1;
            }

            // Ignore all sniffer transmissions
            objTester.IsTesterCommEn = false;

            // Initialize return object
            FwMsgGrp fwTestcfg = new FwMsgGrp();

            fwTestcfg.cfgType = FwMsgCfgType.MESSAGE_LEVEL;

            FwMsgCfg fwEnterMode = null;

            // Configuration to enable / disable interruption of packets - PD messages 
            FwMsgCfg fwpktInterruption_PD = null;

            FwMsgCfg fwpktInterruption_VDM = null;
            FwMsgCfg fwEnterMode_VDM = null;

            // Index for current mode
            uint index = 0;
            try
            {

                fwpktInterruption_PD = new FwMsgCfg(false, false, sopType, true);
                objTester.Config_InterFrameGap_PktInterruption_PD();
                // Update PD IFG, delay between PD send requests
                fwpktInterruption_PD.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);

                fwpktInterruption_VDM = new FwMsgCfg(false, false, sopType, true);
                objTester.Config_InterFrameGap_PktInterruption_VDM(false);
                fwpktInterruption_VDM.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);

                for (int itrInd = 0; itrInd < iItr; itrInd++)
                {

                    // Modes from iModeStIndex up to iModesCnt - 1 are sent, so a start index at or
                    // above the count gives a group with no mode frames.
                    for (int modeInd = iModeStIndex; modeInd < iModesCnt; modeInd++)
                    {

                        if (bpktInterruption_PD == true)
                        {
                            fwTestcfg.msgList.Add(fwpktInterruption_PD);
                        }

                        if (bpktInterruption_VDM == true)
                        {
                            fwTestcfg.msgList.Add(fwpktInterruption_VDM);
                            fwEnterMode_VDM = new FwMsgCfg(false, false, sopType, true);
                            objTester.Configure_DpAltMode_VDM_ENTER_MODE_INIT(uiSVID, (uint)modeInd, bEnVDM, false);
                            fwEnterMode_VDM.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                           
                            fwTestcfg.msgList.Add(fwEnterMode_VDM);

                        }



                        // The object position is modeInd + 1, so the first mode sent is position 1
                        // when iModeStIndex is 0.
                        index = (uint)(modeInd+1);
                        fwEnterMode = new FwMsgCfg(true, false, sopType, false);
                        fwEnterMode.UpdateHeader(0x104f, 0x1, 1, false);
                        // The SVID goes in the upper half with 0x8004 below, and then the position
                        // at bit 8 and the version at bits 13-14 are added. For SVID 0xFF01,
                        // modeInd 0 and VDMVersion 1 this gives 0xFF01A104. With isForInit false
                        // and iResponseType 1 it becomes 0xFF01A144.
                        uint val = (uiSVID << 16) + (0x8004);
                        val |= (index<<8);
                        val |= (uint)(VDMVersion & 3) << 13;
                        if (!isForInit && iResponseType >= 0)
                            val |= (uint)(iResponseType & 3) << 6;
                        fwEnterMode.UpdatePayload(new List<uint>() { val });

                        // Both timers are 80 for each enter and exit frame, shorter than the
                        // attach message's timers.
                        fwEnterMode.RxExpTimer = 80;
                        fwEnterMode.TxTimer = 80;

                        fwTestcfg.msgList.Add(fwEnterMode);

                        // When exit is on, each mode's enter frame is followed directly by its own
                        // exit frame, with the same position and the same optional interruption
                        // frames.
                        if (bCfgExitMode == true)
                        {
                            if (bpktInterruption_PD == true)
                            {
                                fwTestcfg.msgList.Add(fwpktInterruption_PD);
                            }

                            if (bpktInterruption_VDM == true)
                            {
                                fwTestcfg.msgList.Add(fwpktInterruption_VDM);
                                fwEnterMode_VDM = new FwMsgCfg(false, false, sopType, true);
                                objTester.Configure_DpAltMode_VDM_DISCOV_EXIT_MODE_INIT(uiSVID, bEnVDM, false);
                                fwEnterMode_VDM.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                           
                                fwTestcfg.msgList.Add(fwEnterMode_VDM);

                            }


                            index = (uint)(modeInd + 1);
                            fwEnterMode = new FwMsgCfg(true, false, sopType, false);

                            fwEnterMode.UpdateHeader(0x104f, 0x1, 1, false);
                            // Send exit mode command
                            val = (uiSVID << 16) + (0x8005);
                            val |= (index << 8);
                            val |= (uint)(VDMVersion & 3) << 13;
                            if (!isForInit && iResponseType >= 0)
                                val |= (uint)(iResponseType & 3) << 6;
                            fwEnterMode.UpdatePayload(new List<uint>() { val });

                            fwEnterMode.RxExpTimer = 80;
                            fwEnterMode.TxTimer = 80;
                            fwTestcfg.msgList.Add(fwEnterMode);

                        }

                    }

                }
            }

            catch (Exception ex)
            {
                // Unlike Configure_Mode, a failure here returns the group with the frames added so
                // far.
                objTester.IsTesterCommEn = true;

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Deterministic test engine -> Configure enter and exit mode()" + ex);
            }
            objTester.IsTesterCommEn = true;

            return fwTestcfg;
        }


        /// <summary>
        /// The incoming limits are ignored and replaced by 0 and 0.25 V, and the caller sees the
        /// new values through ref. For example 0.1 V passes, and 0.3 V fails with the measured
        /// value in the description.
        /// </summary>
        private static void Check_Voltage_Range(ref double dMinLimit, ref double dMaxLimit, PDSecTest secTest1, double dVbusRange)
        {
            dMinLimit = 0;
            dMaxLimit = 250 * 0.001;
            if (dVbusRange >= dMinLimit && dVbusRange <= dMaxLimit)
                secTest1.UpdateTestResult(TestResult.PASS);
            else
            {
                secTest1.UpdateTestResult(TestResult.FAIL);
                secTest1.UpdateTestDesc("Vbus is in " + dVbusRange.ToString() + "V after detach");
            }
        }

        /// <summary>
        /// The averaging window is trimmed by 10% of its length at each end. With start 1000 and
        /// stop 2000 ticks it becomes 1100 to 1900.
        /// </summary>
        private static void ValidateTypeCTest_VoltageLevels(PDSecTest secTsetList, long dStartTime, long dStopTime, double dMeasMaxLim, double dMeasMinLim, LSADC_Channel chLSADC)
        {
            try
            {
                double dTempDelay = (dStopTime - dStartTime) * 0.1;

                dStartTime += (long)dTempDelay;
                dStopTime -= (long)dTempDelay;

                double dMinLimit = dMeasMinLim;
                double dMaxLimit = dMeasMaxLim;

                // For lower VBUS voltage, 5% specification doesn't works, hence adding 50mV to minimum limit
                double dMinBandWidth = 0.3;



                // Above 2.0 the upper margin is 5%, otherwise 30%. Limits 4.75 to 5.25 widen to
                // 4.70 to 5.5125, and a maximum of 1.0 allows up to 1.3.
                if (dMeasMaxLim > 2.0)
                {
                    dMinBandWidth = 0.05;
                }


                // The lower limit is always 0.05 below the given minimum, whatever the size of the
                // maximum.
                dMinLimit = dMeasMinLim - 0.05;

                // For 500mA, 1.5A and 3.0A , 10% margin, other 22% and 30% errors observed
                dMaxLimit = dMeasMaxLim + (dMinBandWidth * dMeasMaxLim);


                double dMeasMax = 0;
                double dMeasMin = 0;

                double dMeasAvg = 0;

                // Gets the average over the trimmed window on the given channel; the minimum and
                // maximum seen in it come back through the out values.
                dMeasAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)chLSADC, dStartTime, dStopTime - dStartTime, out dMeasMin, out dMeasMax);

                double dTimeStrt = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(dStartTime);
                double dTimeStop = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(dStopTime);

                if (dMeasAvg >= dMinLimit && dMeasAvg <= dMaxLimit)
                    secTsetList.UpdateTestResult(TestResult.PASS);
                else
                    secTsetList.UpdateTestResult(TestResult.FAIL);

                string measDetails = "VBUS voltage";
                measDetails += ",Avg:" + dMeasAvg.ToString("##0.###");
                measDetails += "V,Min:" + dMeasMin.ToString("##0.###");
                measDetails += "V,Max:" + dMeasMax.ToString("##0.###");
                // The text shows the limits passed in, not the widened ones used for the verdict,
                // so a value just outside the printed range can still PASS.
                measDetails += "V,Limit:" + (dMeasMinLim).ToString("##0.###") + "~" + dMeasMaxLim.ToString("##0.###") + "V";

                measDetails += "Start Time: " + ModuleHelper.FormatTime(dTimeStrt, Units.Us) + ", Stop Time: " + ModuleHelper.FormatTime(dTimeStop, Units.Us);

                secTsetList.UpdateTestDesc(measDetails);


            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine -> ValidateTypeCTest_VoltageLevels() " + ex, DebLogIdentifier.FwHost);

            }
        }

        /// <summary>
        /// Builds the text used to point a reader to a row in the protocol capture; the index is
        /// used exactly as given.
        /// </summary>
        private string GetErrorInfoFromProtocolCapture(int ind)
        {
            return "Refer protocol capture at row " + ind;
        }


        public void SendInterruptionCommand_PD()
        {
            try
            {
                // Tester communication is enabled while the interruption command is
                // configured, and is left enabled afterwards.
                objTester.IsTesterCommEn = true;
                // Only fills the controller buffer; unlike the Configure_ methods, nothing here
                // copies it into a message.
                objTester.Config_InterFrameGap_PktInterruption_PD();
                objTester.IsTesterCommEn = true;
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine -> SendInterruptionCommand_PD() " + ex, DebLogIdentifier.FwHost);
            }
        }

        #endregion
    }

}
