/*
 * Runs a USB PD 3.0 Fast Role Swap source case with the tester as sink, and checks how the DUT
 * behaves when the power handshake of the swap is disturbed. ExecuteTestcase sets sink
 * capabilities, forms a contract and sends Get_Sink_Cap. It then makes the tester disable its
 * GoodCRC and skip one PS_RDY before it switches the external power connector on, and records a
 * first verdict from the FR_Swap signal timing. ValidateTest reads the CC-line capture left by
 * that run and, only while the verdict is still Passed, sorts out how the DUT reacted after its
 * PS_RDY. Both methods share m_ObjComm and testObj, and the finally block of ExecuteTestcase puts
 * the tester back to its usual settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SelvaDex;
using BeltaRex;
using AppFrameWork;
using TestCaseHelper;

namespace USB_PDModule.PD3_Compliance_Tests
{
    /// <summary>
    /// PD3.FRSwap.SRC.3 FR Swap - Fault PSSourceOnTimer Refer PD Specification for more details
    /// </summary>
    public class TD_PD_FRSISRC3_E6_PSSourceOnTimer_Timeout : ITestCase
    {
        /// <summary>
        /// Set through ObjComm; every tester call, wait and capture read in this class goes through
        /// it.
        /// </summary>
        private PD_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Once ExecuteTestcase assigns it, this is the same object as m_ObjComm.objTester;
        /// ValidateTest does not use it.
        /// </summary>
        private PD_Controller objTester = null;
        /// <summary>
        /// Supplies DisplayName and TestResultObject: ExecuteTestcase writes the verdict there and
        /// ValidateTest reads it back.
        /// </summary>
        private TestCaseDetails testObj = null;


        /// <summary>
        /// Gets or sets the test case name.
        /// </summary>
        /// <value>
        /// The test case.
        /// </value>
        public TestCaseDetails testCase
        {
            // Must be assigned before ExecuteTestcase or ValidateTest runs, since both read
            // testObj without a null check.
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Gets or sets the object communication.
        /// </summary>
        /// <value>
        /// The object communication.
        /// </value>
        public PD_TesterCommCfg ObjComm
        {
            // Must be assigned before either test method runs; even the finally block of
            // ExecuteTestcase dereferences it.
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// to Configure the PD messages.
        /// </summary>
        /// <returns>
        /// CapMsgGrp
        /// </returns>
        public FwMsgGrp Configure()
        {
            // Returns a group marked CustomMsgCfg with no messages in it; the Get_Sink_Cap this
            // case sends is built separately by ConfigureGetSinkCap.
            FwMsgGrp msggrp = new FwMsgGrp();
           
            try
            {
                
                // Structure the custom message
                msggrp.cfgType = FwMsgCfgType.CustomMsgCfg;

                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION_INFO, "TD_PD_FRSISRC3_E1_Normal_Conditions-> Configure()" + ex, DebLogIdentifier.ERROR);
            }
            return msggrp;
        }

        /// <summary>
        /// Execute the TestCase
        /// </summary>
        /// <returns>
        /// return true if successfully sends the messages.
        /// </returns>
        public bool ExecuteTestcase()
        {
            // blstatus is not changed after this, so the caller gets false; the outcome travels in
            // testObj.TestResultObject.
            bool blstatus = false;
            try
            {
                
                // Sends DrSwap_UFP2DFP for a SINK DUT and DrSwap_DFP2UFP for a SOURCE DUT; any
                // other DUT type gets no DR swap.
                if (ModuleHelper.DUTType == SelvaDex.USBPDDeviceType.SINK)
                {
                    m_ObjComm.objTester.SendDRSwap(DR_SWAP_ENUM.DrSwap_UFP2DFP);
                }
                else if (ModuleHelper.DUTType == SelvaDex.USBPDDeviceType.SOURCE)
                {
                    m_ObjComm.objTester.SendDRSwap(DR_SWAP_ENUM.DrSwap_DFP2UFP);
                }
                //Set PDO to advertise Tester as Sink
                List<PowerProfile> ProfilesList = new List<PowerProfile>();
                // 5V-500mA FRSwap = PD3.0 Default
                PowerProfile SinkPP5 = new PowerProfile(5, 0.5, false, SelvaDex.PowerSupplyType.FPS, 0, ProgrammablePowerSupplyType.NONE);
                // This single sink PDO advertises FAST_S3_900mA as its Fast Role Swap current; the
                // list holds no other profile.
                SinkPP5.Fast_Role_Swap_USB_Type_C_Current = SelvaDex.FRSwap.FAST_S3_900mA;
                ProfilesList.Add(SinkPP5);
                // The sink capabilities are set before the contract below, which also runs with
                // TesterAsSink.
                m_ObjComm.objTester.SetSinkCapabilities(ProfilesList);

               m_ObjComm.WaitFor(1000);
       
        // objTester is assigned only here; the finally block reads the tester from m_ObjComm
        // so that it works even when an exception is thrown before this line.
        objTester = m_ObjComm.objTester;
                objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.TesterAsSink);
                // Control Ext power connector OFF so that DUT comes as sink and initiates PR_swap.
                m_ObjComm.objTester.ControlExternalPowerConnector(false);

                // Simulate PD Contract.
                ReturnStatus retStatus = m_ObjComm.SimulatePDContract(ControllerConfigEnum.TesterAsSink, RpValue.Rp1_5A, new Configure_PDC(MsgType.Vendor_Defined),
                    testObj.DisplayName, true, ModuleHelper.GetPort1ChannelConfiguration(), true, null, 8, Request_Cfg_Type.PDOIndexFixed, false, false, true, 10);


                // Everything from the Get_Sink_Cap exchange onward depends on retStatus.Status.
                if (retStatus.Status)
                {
                    //set threshold to 550mV
                    m_ObjComm.objTester.CClineThresholdfor_FRswapDetection(550);
                    //disable auto FRswap threshold is set
                    m_ObjComm.objTester.FR_swap_Enable(false);
                    m_ObjComm.WaitFor(2000);
                    //Tester sends the Get_Sink_Cap message
                    SendGetSinkCapMessage();

                    //validating Get_Sink_Cap msg and then look for Response of Tester pd msg (GoodCRC) or DUT vbus change by 0.5V to start measuring SourceOncheck timer value
                    ValidateMsgSeq SourceCap = new ValidateMsgSeq(MsgType.Get_Sink_Cap, true, 0, SOP_TYPE.SOP);
                    ValidateMsgSeq GoodCRC = new ValidateMsgSeq(MsgType.GoodCRC, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Unused);


                    // msg is non-null when the capture holds the GoodCRC sequence following the
                    // Get_Sink_Cap described by SourceCap, that is, when the DUT acknowledged the
                    // request; only then does the FR swap part run.
                    PDMessage msg = m_ObjComm.objHelper.Get_PDMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg, GoodCRC, SOP_TYPE.SOP, SourceCap);
                    if (msg != null)
                    {
                        //Tester configures PS_RDY transmission count.
                        objTester.Config_PS_RDY(PS_RDY_Type.PDTxSucsess_ONLY, true, true, 5 * 72);
                        // The PS_RDY count is set to 5 * 72 = 360 here, against 5 in the finally
                        // block, and tester GoodCRC is disabled; the finally block undoes both, so
                        // later cases start with the usual count and no messages disabled.
                        objTester.ConfigureTesterDisableMessages(new List<TesterDisableMessages>() { TesterDisableMessages.GoodCRC }, false);

                        // Skip sending one PS_RDY packet
                        objTester.CfgCnt_Not_To_Send_Packet(1, MsgType.PS_RDY);

                        // Control Ext power connector ON so that DUT comes as Source and tester becomes sink.
                        // this will start the FRSwap at DUT since DUT is Source for this test.
                        m_ObjComm.objTester.ControlExternalPowerConnector(true);
                        // Wait for the FR_Swap signal
                        m_ObjComm.WaitFor(60000);

                        // Get the FR_Swap signal start and end timing.
                        PDMessage FRspwap = m_ObjComm.objHelper.GetFRswap_timingMessage(m_ObjComm.m_StrmSrv.GetAssertionMsgs, false);
                        // Both calls scan the assertion messages: false picks the entry for the
                        // start of the FR_Swap signal and true the entry for its end, and either
                        // may come back null.
                        PDMessage FRspwapend = m_ObjComm.objHelper.GetFRswap_timingMessage(m_ObjComm.m_StrmSrv.GetAssertionMsgs, true);

                        if (FRspwap != null && FRspwapend != null)
                        {
                            // The gap is the absolute difference of the two dStartTime values, so
                            // their order does not matter; for example 2.0 and 63.5 give 61.5,
                            // which is above 60, so the case becomes ConditionalPass with that
                            // time in its description.
                            if (Math.Abs(FRspwapend.dStartTime - FRspwap.dStartTime) > 60)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.ConditionalPass);
                                testObj.TestResultObject.UpdateTestDesc("DUT initiated FR_Swap signal at " + ModuleHelper.FormatTime(Math.Abs(FRspwapend.dStartTime - FRspwap.dStartTime)) + " Limit (>60Sec)");
                            }
                        }
                        // A missing start entry fails the case whatever the end entry holds.
                        if (FRspwap == null)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                            testObj.TestResultObject.UpdateTestDesc("DUT is not initiated  FR_Swap signal.");
                        }
                    }
                    else
                    {
                        // No GoodCRC was found, so the search runs again for the Get_Sink_Cap
                        // alone, to tell a DUT that stayed silent (Failed) from a request the
                        // tester never put on the line (NA).
                        msg = m_ObjComm.objHelper.Get_PDMessage(m_ObjComm.m_StrmSrv.GetCCLineMsg, SourceCap);
                        if (msg != null)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                            testObj.TestResultObject.UpdateTestDesc("DUT not respond to Get_Sink_Cap message");
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                            testObj.TestResultObject.UpdateTestDesc("Tester message is missing");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the finally block still restores the tester.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION_INFO, "TD_PD_FRSISRC3_E1_Normal_Conditions-> ExecuteTestcase()" + ex, DebLogIdentifier.ERROR);
            }
            finally
            {
                // Re set Tester configuration so that it works in normal for all other test cases.
                m_ObjComm.objTester.Config_PS_RDY(PS_RDY_Type.PDTxSucsess_ONLY, true, true, 5);
                // Passing an empty list clears the GoodCRC suppression set before the FR swap.
                m_ObjComm.objTester.ConfigureTesterDisableMessages(new List<TesterDisableMessages>(), true);
                // Leaves the external power connector off, the state it was put in before the
                // contract.
                m_ObjComm.objTester.ControlExternalPowerConnector(false);
                // Turns automatic FR swap handling back on after it was disabled for this case.
                m_ObjComm.objTester.FR_swap_Enable(true);
                // Stop_Service runs last, once the tester is back to its usual settings.
                m_ObjComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            }
            return blstatus;
        }

        /// <summary>
        /// Validate the Test Case Result for customized request message
        /// </summary>
        /// <returns>
        /// return true if successfull or else false
        /// </returns>
        public bool ValidateTest()
        {
            // blstatus is never set to true, so only the early return below yields true.
            bool blstatus = false;
            try
            {
                // A verdict other than Passed from ExecuteTestcase (ConditionalPass, Failed, NA)
                // ends validation with true and is left as it is; the capture is walked only while
                // the result is still Passed.
                if (testCase.TestResultObject.TestResult != TestResult.Passed)
                {
                    return true;
                }

                // The first check looks for FR_Swap followed by Accept on SOP in the captured
                // CC-line messages.
                ValidateMsgSeq FRSWAP = new ValidateMsgSeq(MsgType.FR_Swap, true, 0, SOP_TYPE.SOP);
                ValidateMsgSeq FRSWAPResponse = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Unused);
                PDMessage FRSWAPPDmsg = null;
                PDMessage FRSWAPAcceptPDmsg = null;

                // msglist is read from the capture once here; the MsgInd of each message found
                // below is used as an index into it.
                List<PDMessage> msglist = m_ObjComm.m_StrmSrv.GetCCLineMsg;
                // When this sequence check fails, nothing further is set here and the method
                // returns false.
                if (m_ObjComm.objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, msglist, FRSWAP, FRSWAPResponse))
                {
                    // frswapmsg is the FR_Swap itself; FRSWAPPDmsg on the next line is the Accept
                    // found after it, searched from frswapmsg.MsgInd.
                    PDMessage frswapmsg = m_ObjComm.objHelper.Get_PDMessage(msglist, FRSWAP, SOP_TYPE.SOP);
                    FRSWAPPDmsg = m_ObjComm.objHelper.Get_PDMessage(msglist, FRSWAPResponse, SOP_TYPE.SOP, FRSWAP, frswapmsg.MsgInd);
                    PDOElement FRswapsinkcap;
                    PDOData msgdata = UsbPDHelper.GetHeaderDetails(FRSWAPPDmsg.Header, FRSWAPPDmsg.sopType, FRSWAPPDmsg.msgType);    // this is used to retrive message header fields
                    UsbPDHelper.TryGetHeaderMsgElement(msgdata, PDOEnum.Flags, out FRswapsinkcap);

                    //#3 Validate response messages
                    FRSWAP = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP, frswapmsg.MsgInd);
                    // The second check expects Accept then PS_RDY, both built with
                    // frswapmsg.MsgInd as their last argument, which ties them to the same
                    // FR_Swap.
                    FRSWAPResponse = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.SOP, frswapmsg.MsgInd);

                    if (m_ObjComm.objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, msglist, FRSWAP, FRSWAPResponse))
                    {
                        // FRSWAPAcceptPDmsg holds the PS_RDY matched by FRSWAPResponse, searched
                        // from the index of the Accept.
                        FRSWAPAcceptPDmsg = m_ObjComm.objHelper.Get_PDMessage(msglist, FRSWAPResponse, SOP_TYPE.SOP, FRSWAP, FRSWAPPDmsg.MsgInd);
                        FRswapsinkcap = null;

                        // DUT sent PS_RDY message
                        if (msglist[FRSWAPAcceptPDmsg.MsgInd].msgType == MsgType.PS_RDY && msglist[FRSWAPAcceptPDmsg.MsgInd].IsTesterMsg == false)
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION_INFO, "PSRDY start time" + FRSWAPAcceptPDmsg.MsgInd.ToString(), DebLogIdentifier.ERROR);
                            // res gets the position each ValidateNextMessage call reports and is
                            // passed on as the start of the next search, so the checks move along
                            // the capture from the DUT's PS_RDY.
                            int res;

                            // response from tester
                            if (m_ObjComm.objHelper.ValidateNextMessage(msglist, MsgType.GoodCRC, true, FRSWAPAcceptPDmsg.MsgInd, out res))
                            {
                                // DUT didnt send PD_RDY after GoodCRC from Tester
                                // further logic to check how DUT responded
                                if (!m_ObjComm.objHelper.ValidateNextMessage(msglist, MsgType.PS_RDY, false, res, out res))
                                {
                                    // next PD msg could be soft reset msg
                                    if (m_ObjComm.objHelper.ValidateNextMessage(msglist, MsgType.Soft_Reset, false, res, out res))
                                    {
                                        // The timing check here and in the following branches gets
                                        // 480 and 390 with the PS_RDY index as its starting point,
                                        // measuring from the DUT's PS_RDY to the reaction found.
                                        FRSWAP = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.SOP);
                                        FRSWAPResponse = new ValidateMsgSeq(MsgType.Soft_Reset, false, 0, SOP_TYPE.SOP);
                                        // this is valid case since DUT is not reporting this msg as error, it may have logic to soft reset
                                        // send hard reset responde
                                        m_ObjComm.objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, msglist, FRSWAP, FRSWAPResponse, 480, 390, true, FRSWAPAcceptPDmsg.MsgInd);
                                    }
                                    // if DUT doesnt respond with Softreset ,it might respond with hard reset
                                    else if (m_ObjComm.objHelper.ValidateNextMessage(msglist, MsgType.Hard_Reset, false, res, out res))
                                    {
                                        FRSWAP = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.SOP, FRSWAPAcceptPDmsg.MsgInd);
                                        FRSWAPResponse = new ValidateMsgSeq(MsgType.Hard_Reset, false, 0, SOP_TYPE.SOP, FRSWAPAcceptPDmsg.MsgInd); 
                                        // this is valid case since DUT is not reporting this msg as error, it may have logic to soft reset
                                        // send hard reset responde
                                        m_ObjComm.objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, msglist, FRSWAP, FRSWAPResponse, 480, 390, true, FRSWAPAcceptPDmsg.MsgInd);
                                    }
                                    // DUT may have send Another PRswap Control msg
                                    else if (m_ObjComm.objHelper.ValidateNextMessage(msglist, MsgType.PR_Swap, false, res - 1, out res))
                                    {
                                        FRSWAP = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.SOP, FRSWAPAcceptPDmsg.MsgInd);
                                        FRSWAPResponse = new ValidateMsgSeq(MsgType.PR_Swap, false, 0, SOP_TYPE.SOP, FRSWAPAcceptPDmsg.MsgInd); 
                                        m_ObjComm.objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, msglist, FRSWAP, FRSWAPResponse, 480, 390, true, FRSWAPAcceptPDmsg.MsgInd);
                                    }                                    
                                    // sending very long packet
                                    else if (m_ObjComm.objHelper.ValidateNextMessage(msglist, MsgType.PS_RDY, true, res, out res))
                                    {
                                        // When the next PS_RDY comes from the tester, the local
                                        // helper times the DUT PS_RDY (flag false) against the
                                        // tester PS_RDY (flag true) and names the Tester in the
                                        // description, because its last argument is true.
                                        FRSWAP = new ValidateMsgSeq(MsgType.PS_RDY, false);
                                        FRSWAPResponse = new ValidateMsgSeq(MsgType.PS_RDY, true);
                                        ValidateResponseTime_MsgPck_WithDescUpdate(testObj.TestResultObject, msglist, FRSWAP, FRSWAPResponse, 480, 390, true, FRSWAPAcceptPDmsg.MsgInd, true);
                                    }
                                    else
                                    {
                                        // None of the reactions checked above follows the GoodCRC,
                                        // so the case fails.
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                        testObj.TestResultObject.UpdateTestDesc("DUT failed to send Error_Recovery message");
                                    }
                                }
                                else
                                {
                                    // confirm that next msg from  tester is GoodCRC before proceeding futher
                                    if (m_ObjComm.m_StrmSrv.GetCCLineMsg[FRSWAPAcceptPDmsg.MsgInd + 2].IsTesterMsg)
                                    {
                                        // The entry two places after the DUT's PS_RDY comes from
                                        // the tester, so the run is marked NA instead of being
                                        // judged against the DUT.
                                        testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                                        testObj.TestResultObject.UpdateTestDesc("Tester respond PS_RDY message");
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Failed);
                                        testObj.TestResultObject.UpdateTestDesc("DUT sent unexpected messages., verify capture and confirm failure.");
                                    }
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                                testObj.TestResultObject.UpdateTestDesc("Tester respond GoodCRC to PS_RDY");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to initiate PS_RDY message.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                blstatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION_INFO, "TD_PD_FRSISRC3_E1_Normal_Conditions-> ValidateTest()" + ex, DebLogIdentifier.ERROR);
            }
            return blstatus;
        }

        /// <summary>
        /// Times the gap from a start message to a stop message in msglst and writes
        /// ConditionalPass, Failed or NA with a description to the PDTestResult passed in; testObj
        /// here is that parameter, which hides the field of the same name. maxTime_ms and
        /// minTime_ms are in milliseconds, a negative value turns that bound off, and isTester only
        /// changes the word DUT to Tester in the text.
        /// </summary>
        public bool ValidateResponseTime_MsgPck_WithDescUpdate(PDTestResult testObj, List<PDMessage> msglst, ValidateMsgSeq stmsgIndex, ValidateMsgSeq spmsgIndex, double maxTime_ms, double minTime_ms, bool isStartmsgGoodCRC = false, int stIndex = 0, bool isTester = false)
        {
            bool isresult = false;
            try
            {

                // this method validates the response time between two specified message.
                PDMessage stmsg = null;
                PDMessage spmsg = null;
                bool foundStart = false;
                int stCnt = 0;
                int spCnt = 0;
                string respondor = "DUT";
                if (isTester)
                    respondor = "Tester";

                // Scans from stIndex for a start message with matching type and sender. An entry
                // followed directly by another of the same type is passed over, so in a run of
                // repeats only the last one counts, and iOccurnInd qualifying entries are skipped
                // before one is taken; for example iOccurnInd 1 takes the second.
                for (int dcnt = stIndex; dcnt < msglst.Count; dcnt++)
                {

                    if (msglst[dcnt].msgType == stmsgIndex.MsgTyp && msglst[dcnt].IsTesterMsg == stmsgIndex.IstesterMsg)
                    {
                        if (dcnt + 1 < msglst.Count && msglst[dcnt + 1].msgType == stmsgIndex.MsgTyp)
                        {
                        }
                        else
                        {
                            if (stCnt < stmsgIndex.iOccurnInd)
                            {
                                stCnt++;
                            }
                            else
                            {
                                stmsg = msglst[dcnt];
                                // With isStartmsgGoodCRC, the GoodCRC right after the start
                                // message becomes the reference point when the next entry is one;
                                // otherwise the start message itself stays.
                                if (isStartmsgGoodCRC)
                                {
                                    if (dcnt + 1 < msglst.Count)
                                    {
                                        if (msglst[dcnt + 1].msgType == MsgType.GoodCRC)
                                            stmsg = msglst[dcnt + 1];
                                    }
                                }

                                foundStart = true;
                                break;
                            }
                        }
                    }
                }

                // The stop search also begins at stIndex, not at the start message, and uses the
                // same repeat and occurrence rules; without a found start it matches nothing.
                for (int dcnt1 = stIndex; dcnt1 < msglst.Count; dcnt1++)
                {

                    if (foundStart && msglst[dcnt1].msgType == spmsgIndex.MsgTyp && msglst[dcnt1].IsTesterMsg == spmsgIndex.IstesterMsg)
                    {
                        if (dcnt1 + 1 < msglst.Count && msglst[dcnt1 + 1].msgType == spmsgIndex.MsgTyp)
                        {
                        }
                        else
                        {

                            if (spCnt < spmsgIndex.iOccurnInd)
                            {
                                spCnt++;
                            }
                            else
                            {
                                spmsg = msglst[dcnt1];
                                break;
                            }
                        }
                    }
                }


                if (stmsg != null && spmsg != null)
                {
                    double errfmargin = 0;
                    // On Armada hardware the gap is counted in samples: (start index of the stop
                    // message - stop index of the start message) * the stop message's sample
                    // interval, for example (43000 - 1000) * 0.00001 = 0.42; on other hardware the
                    // recorded times are subtracted directly.
                    if (HardwareSelect.Armada == PD_Controller.HWVer)
                    {
                        double stpidx = stmsg.dStopIndex;
                        double spstidx = spmsg.dStartIndex;
                        double sampleInt = spmsg.dSampleInt;
                        errfmargin = (spstidx - stpidx) * sampleInt;
                    }
                    else
                    {
                        errfmargin = spmsg.dStartTime - stmsg.dStopTime;
                    }
                    bool isFail = false;
                    string terrfmargin = "";
                    // The limits are divided by 1000 to match errfmargin, which is in seconds:
                    // with 480 and 390, a gap of 0.42 passes, while 0.50 or 0.35 fails.
                    if (maxTime_ms >= 0)
                    {
                        if (errfmargin > maxTime_ms / 1000)
                        {
                            terrfmargin += "";
                            isFail = true;
                        }
                    }
                    if (minTime_ms >= 0)
                    {
                        if (errfmargin < (minTime_ms / 1000))
                        {
                            terrfmargin += "";
                            isFail = true;
                        }
                    }

                    if (isFail)
                    {
                        testObj.UpdateTestResult(TestResult.Failed);
                        // The description gives both bounds, or only the active one when the other
                        // is negative.
                        if (minTime_ms >= 0 && maxTime_ms >= 0)
                            testObj.UpdateTestDesc("Failed: " + respondor + " response Time:(" + ModuleHelper.FormatTime(errfmargin) + "),Spec Limit Time interval is:[ " + ModuleHelper.FormatTime(minTime_ms / 1000) + "-" + ModuleHelper.FormatTime(maxTime_ms / 1000) + "]");
                        else if (minTime_ms >= 0)
                            testObj.UpdateTestDesc("Failed: " + respondor + " response Time:(" + ModuleHelper.FormatTime(errfmargin) + "),Spec Limit Time interval is:[>= " + ModuleHelper.FormatTime(minTime_ms / 1000) + "]");
                        else if (maxTime_ms >= 0)
                            testObj.UpdateTestDesc("Failed: " + respondor + " response Time:(" + ModuleHelper.FormatTime(errfmargin) + "),Spec Limit Time interval is:[<= " + ModuleHelper.FormatTime(maxTime_ms / 1000) + "]");
                    }
                    else
                    {
                        isresult = true;
                        // A gap inside the window gives ConditionalPass, not Passed, and the gap
                        // is printed in ms, so 0.42 shows as 420.
                        testObj.UpdateTestResult(TestResult.ConditionalPass);
                        testObj.UpdateTestDesc(respondor + " respond " + spmsgIndex.MsgTyp.DeclaredName() + " message to " + stmsgIndex.MsgTyp.DeclaredName() + " message.Actual time interval is: " + (errfmargin * 1000).ToString("#0.####") + "ms");
                    }
                }
                else
                {
                    // If either message is missing, the result is NA so the case can be run again.
                    testObj.UpdateTestResult(TestResult.NA);
                    testObj.UpdateTestDesc("Could not capture signal, please re-run again");
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and the method returns false without changing the
                // result.
                isresult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION_INFO, "Rev3Helper -> ValidateResponseTime() " + ex, DebLogIdentifier.ERROR);
            }
            return isresult;
        }
        #region Private functions

        /// <summary>
        /// Configures the get sink Capabilities.
        /// </summary>
        private FwMsgGrp ConfigureGetSinkCap()
        {
            // Builds a custom group holding one message with a Get_Sink_Cap header; IsTesterCommEn
            // is switched off while the group is built and back on in finally, even if building
            // throws.
            FwMsgGrp msggrp = new FwMsgGrp();
            try
            {
                m_ObjComm.objTester.IsTesterCommEn = false;
                msggrp.cfgType = FwMsgCfgType.CustomMsgCfg;

                FwMsgCfg SourceCap = new FwMsgCfg(true, true);
                SourceCap.UpdateHeader(MsgType.Get_Sink_Cap, 2, 0);

                msggrp.msgList.Add(SourceCap);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION_INFO, "TD_PD_FRSISRC3_E1_Normal_Conditions-> Configure()" + ex, DebLogIdentifier.ERROR);
            }
            finally
            {
                m_ObjComm.objTester.IsTesterCommEn = true;
            }
            return msggrp;
        }

        /// <summary>
        /// Sends the get sink capabilities message.
        /// </summary>
        private void SendGetSinkCapMessage()
        {
            // The group is loaded as an SOP message group before the controller switches to
            // SendCustomMsg, and the wait adds the group's own Tx/Rx time to a fixed 5000 before
            // ExecuteTestcase reads the capture.
            FwMsgGrp fwmsggrp = ConfigureGetSinkCap();
            fwmsggrp.cfgType = FwMsgCfgType.CustomMsgCfg;
            m_ObjComm.objTester.ConfigGroupMsgs(fwmsggrp, FwMsgGroupCategory.SOP_MSG);

            m_ObjComm.objTester.SetControllerConfiguration(ControllerConfigEnum.SendCustomMsg);

            m_ObjComm.WaitFor(5000 + fwmsggrp.GetTotalTime_TxRx());
        }

        #endregion
    }
}
