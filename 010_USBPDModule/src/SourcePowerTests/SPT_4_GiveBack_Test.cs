/*
 * Runs a two-port power give-back check against a multi-port source under test. Configure sets up
 * a source contract that samples voltage and current on both ports and confirms a device is
 * attached on ports 1 and 2. It then reads each port's advertised PDO list and configures a
 * request for the highest-voltage PDO on each. When both lists were captured, Validate walks each
 * port in the requested-PDO map: it negotiates a low baseline contract, re-requests the chosen PDO
 * and, if that is refused, checks the Wait, GotoMin, PS_RDY and Source_Capabilities exchange
 * across the two ports. Results collect as sub-tests in one aggregated result, and the static
 * controller port selection is shared state that is switched to port B and restored around port B
 * operations.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using TestCaseHelper;
using USB_PDModule.QCTestCases;

namespace USB_PDModule.SourcePowerTests
{
    /// <summary>
    /// Configure must run before Validate, because Configure fills the two PDO lists that Validate
    /// checks for null before doing any verification.
    /// </summary>
    class SPT_4_GiveBack_Test : TestCase
    {
        /// <summary>
        /// Supplies PDO selection, request and load configuration, and the multi-port helper that
        /// simulates port B and validates device attach.
        /// </summary>
        private PD3_PPS_Factory PD3_PPS_Obj;
        /// <summary>
        /// Maps a port number to the index of the PDO to re-request on that port. Verification runs
        /// one sub-test per key, so an empty map adds no sub-test, and ValidateGotoMinSequece
        /// throws KeyNotFoundException, caught and logged, when its port has no entry.
        /// </summary>
        private Dictionary<int, int> m_RequestedPdoIndex;
        /// <summary>
        /// Cleared before each request configuration in Configure, in ValidateGotoMinSequece and in
        /// the GotoMin branch of verification.
        /// </summary>
        private List<double> m_requestedVoltages;
        /// <summary>
        /// Single result for the whole test; each per-port PDSecTest is added to it, and Validate
        /// adds it to the case's result object.
        /// </summary>
        private PDTestResult m_AggregatedTestResult;
        private QC_PPS_Helper PpsHelper;
        /// <summary>
        /// Captured in Configure; both stay null unless the multi-port attach check passes, and a
        /// null list makes Validate skip verification.
        /// </summary>
        private List<PsTestSelection> PDOlstPortA;
        private List<PsTestSelection> PDOlstPortB;
        /// <summary>
        /// Index passed to ConfigEload with a value of 0 at the end of Configure.
        /// </summary>
        private int iEloadInd = 1;
        PD_Controller Objtester = null;
        /// <summary>
        /// Builds the helpers and an empty PDO-index map; the aggregated result takes the test-case
        /// enum's description as its name and its integer value as its id.
        /// </summary>
        public SPT_4_GiveBack_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi) : base(objTestCaseDetails, objCommonConfi)
        {
            Objtester = new PD_Controller();
            PpsHelper = new QC_PPS_Helper();
            m_RequestedPdoIndex = new Dictionary<int, int>();
            m_requestedVoltages = new List<double>();
            PD3_PPS_Obj = new PD3_PPS_Factory(objCommonConfi);
            m_AggregatedTestResult = new PDTestResult(objTestCaseDetails.TestCaseEnum.GetEnumDescription(), (int)objTestCaseDetails.TestCaseEnum);
        }
        /// <summary>
        /// Returns false only when an exception is thrown; the single-port path returns true with
        /// the result already marked NotApplicable. The 5000 wait and the ConfigEload call after
        /// the try block run on every path, including after a caught exception.
        /// </summary>
        public override bool Configure()
        {
            bool bStatus = true;
            try
            {
                // CommPORT is static, so it is set to port A explicitly here and set back to port
                // A after the port B simulation below.
                PD_Controller.CommPORT = CommunicationPORT.CYPD_CommPORT;
                bool isDecoderLoaded = false;

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, string.Format("Device Port : {0}", ModuleHelper.TbtPortNo.DeclaredName()));

                if (ModuleHelper.TbtPortNo == PortCount.MultiPort)
                {
                    isDecoderLoaded = true;
                    // These four channels cover the VBUS and IBUS readings that later
                    // GetAverageValue calls average on port A and port B.
                    List<LSADC_Channel> lstChName = new List<LSADC_Channel>() { LSADC_Channel.VBUS_A, LSADC_Channel.IBUS_A, 
                                                            LSADC_Channel.VBUS_B,LSADC_Channel.IBUS_B};
                    ReturnStatus retValue = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.OperatingAsProvider, RpValue.Rp1p5A, null, new Configure_PDC(MsgType.NONE),
                                                                              m_AggregatedTestResult.TestName, false, lstChName, true, 2, 8, true, false, true, isDecoderLoaded, false, true, true);
                    if (ModuleHelper.TbtPortNo == PortCount.MultiPort)
                    {
                        // Port B is simulated separately and its message count is checked on the
                        // port B comm port; CommPORT is then returned to port A for the port-A
                        // steps that follow.
                        PD3_PPS_Obj.m_multiPortHelper.Simulate_PDC_Port(m_AggregatedTestResult.TestName, null, null,
                                                                       ControllerConfigEnum.OperatingAsProvider, false, 2, true);
                        ObjCommonConfi.VerifyChgInMsgCnt(1, 8, 8, 0, CommunicationPORT.CYPD_CommPORT_Port_B);
                        PD_Controller.CommPORT = CommunicationPORT.CYPD_CommPORT;
                    }

                    // Both port 1 and port 2 must report an attached device; if either check
                    // fails, neither PDO list is read and Validate later skips verification.
                    if (PD3_PPS_Obj.m_multiPortHelper.Validate_DUT_Attach(m_AggregatedTestResult, 1, false) &&
                        PD3_PPS_Obj.m_multiPortHelper.Validate_DUT_Attach(m_AggregatedTestResult, 2, false))
                    {
                        PDOlstPortA = ObjCommonConfi.objHelper.GetPDOListFromLastSrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, false);
                        //Port B shunt Port is to low Source Power Port. So Port B will not consider .Reserve memory for future usage
                        PDOlstPortB = null;
                        // The index of port A's highest-voltage PDO is also used to index port B's
                        // list below, so port B must advertise at least iMaxPdoIndex + 1 PDOs or
                        // the indexer throws and the catch returns false; for example, index 3
                        // needs four PDOs on port B.
                        int iMaxPdoIndex = PD3_PPS_Obj.GetPDOWithMaxVolt(PDOlstPortA);
                        List<double> lstLoadStep = new List<double>() { 0, 25, 50, 75, 100 };
                        Dictionary<double, VoltageAndCurrentConfig> dictonaryLoadingVoltage = new Dictionary<double, VoltageAndCurrentConfig>();
                        // Configures port 1's request for that PDO at its full advertised current,
                        // with the five values in lstLoadStep as load steps.
                        PD3_PPS_Obj.ConfigureRequest_LoadCurrent(1, PDOlstPortA[iMaxPdoIndex], lstLoadStep, true, 0, PDOlstPortA[iMaxPdoIndex].Current, iMaxPdoIndex);

                        if (ModuleHelper.TbtPortNo == PortCount.MultiPort)
                        {
                            ObjCommonConfi.WaitFor(500);
                            // After a 500 wait, port B's list is read from its own CC-line stream
                            // and replaces the null set above, so PDOlstPortB is non-null whenever
                            // this branch completes.
                            PDOlstPortB = ObjCommonConfi.objHelper.GetPDOListFromLastSrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg_PortB, false);
                            m_requestedVoltages.Clear();
                            Dictionary<double, VoltageAndCurrentConfig> dictonaryLoadingVoltage1 = new Dictionary<double, VoltageAndCurrentConfig>();
                            PD3_PPS_Obj.ConfigureRequest_LoadCurrent(2, PDOlstPortB[iMaxPdoIndex], lstLoadStep, true, 0, PDOlstPortB[iMaxPdoIndex].Current, iMaxPdoIndex);
                        }
                        ObjCommonConfi.Read_All_Packets_Dynamic_Delay(360, 30);
                    }
                }
                else
                {
                    // Single-port devices leave both lists null, so Validate adds only this
                    // NotApplicable result.
                    m_AggregatedTestResult.UpdateTestResult(TestResult.NotApplicable);
                    m_AggregatedTestResult.UpdateTestDesc("Test case not applicable to single port devices");
                }
            }
            catch (Exception ex)
            {
                bStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, "PD3_PPS_Factory-> Configure_PPS_Capabilities_Test()" +
                    ex);
            }
            
            ObjCommonConfi.WaitFor(5000);
            ObjCommonConfi.objTester.ConfigEload(iEloadInd, 0);
            return bStatus;
        }

        /// <summary>
        /// Port roles depend on portNumberWithGotoMinMsg. For port 1, the Wait and
        /// Source_Capabilities are searched on port A's stream and the GotoMin and PS_RDY on port
        /// B's, with current measured on IBUS_B; for port 2 every role swaps. Each of the first
        /// four message checks marks the sub-test failed and returns when its message is missing.
        /// </summary>
        private void ValidateGotoMinSequece(PDSecTest testOnPort, int portNumberWithGotoMinMsg, List<PsTestSelection> PDOlstPortB)
        {
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, "ValidateGotoMinSequece --> ");
                int devicePort = 1;
                int testerPort = 2;
                LSADC_Channel channelForCurrent = LSADC_Channel.IBUS_B;
                List<PDMessage> lstSrcCap = ObjCommonConfi.m_StrmSrv.GetCCLineMsg;
                List<PDMessage> lstSnkCap = ObjCommonConfi.m_StrmSrv.GetCCLineMsg_PortB;


                if (portNumberWithGotoMinMsg == 2)
                {
                    devicePort = 2;
                    testerPort = 1;
                    channelForCurrent = LSADC_Channel.IBUS_A;
                    lstSrcCap = ObjCommonConfi.m_StrmSrv.GetCCLineMsg_PortB;
                    lstSnkCap = ObjCommonConfi.m_StrmSrv.GetCCLineMsg;

                }
                
                //Port A - PD Def Sequnece for switching
                ValidateMsgSeq srcCapFromPA = new ValidateMsgSeq(MsgType.Wait, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Pdp_25W_65W);
                // Searched from the start of the list; the index of the Wait found here later
                // bounds the Source_Capabilities search.
                PDMessage testKitSRCReceived = ObjCommonConfi.objHelper.GetPDMsgFromList(lstSrcCap, srcCapFromPA, 0);
                if (testKitSRCReceived == null)
                {
                    testOnPort.UpdateTestResult(TestResult.eFail);
                    testOnPort.UpdateTestDesc("DUT failed to send a wait message on port number " + devicePort);
                    return;
                }
                else
                    testOnPort.UpdateTestResult(TestResult.ePass);

                ValidateMsgSeq waitinPortB = new ValidateMsgSeq(MsgType.GotoMin, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Pdp_25W_65W);
                // GotoMin is searched on the other port's stream from the start; its index starts
                // the PS_RDY search and its stop time anchors the current measurement.
                PDMessage testKitSRCReceived1 = ObjCommonConfi.objHelper.GetPDMsgFromList(lstSnkCap, waitinPortB, 0);
                if (testKitSRCReceived1 == null)
                {
                    testOnPort.UpdateTestResult(TestResult.eFail);
                    testOnPort.UpdateTestDesc("DUT failed to send a goto min message on port number " + testerPort);
                    return;

                }
                testOnPort.UpdateTestResult(TestResult.ePass);


                double dV, dI;
                // Averages the other port's current channel over a 0.1 window that starts 0.25
                // after the GotoMin ends. If the second output exceeds 0.8, the sub-test is marked
                // for retry, but checking continues.
                FWAppObj.FWHost.RTDataManager.GetAverageValue((int)channelForCurrent, testKitSRCReceived1.dStopTime + 0.25, 0.1, out dV, out dI);

                if (dI > 0.8)
                {
                    testOnPort.UpdateTestResult(TestResult.eRetry);
                    testOnPort.UpdateTestDesc("Load on port py did not go to min current", testKitSRCReceived1.msgID);

                }

                ValidateMsgSeq psReadyPortB = new ValidateMsgSeq(MsgType.PS_RDY, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Pdp_25W_65W);
                // PS_RDY is searched on the same stream from the GotoMin's index onward, so a
                // PS_RDY that came before the GotoMin does not count.
                PDMessage testKitSRCReceivedB = ObjCommonConfi.objHelper.GetPDMsgFromList(lstSnkCap, psReadyPortB, testKitSRCReceived1.MsgInd);

                if (testKitSRCReceivedB == null)
                {
                    testOnPort.UpdateTestResult(TestResult.eFail);
                    testOnPort.UpdateTestDesc("DUT failed to send a PS Ready message on port number " + testerPort);
                    return;
                }
                else
                    testOnPort.UpdateTestResult(TestResult.ePass);



                ValidateMsgSeq psRdyfromPortA = new ValidateMsgSeq(MsgType.Source_Capabilities, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Pdp_25W_65W);
                // Source_Capabilities is searched on the first stream from the Wait's index
                // onward; its index then starts the first request search below.
                PDMessage testKitPsRdyA = ObjCommonConfi.objHelper.GetPDMsgFromList(lstSrcCap, psRdyfromPortA, testKitSRCReceived.MsgInd);
                if (testKitPsRdyA == null)
                {
                    testOnPort.UpdateTestResult(TestResult.eFail);
                    testOnPort.UpdateTestDesc("DUT failed to send a Source Capabilty message on port number " + devicePort);
                    return;
                }
                else
                    testOnPort.UpdateTestResult(TestResult.ePass);

                // Each failed check above returns early, so reaching this point means all of
                // them passed.
                ObjCommonConfi.WaitFor(250);
                m_requestedVoltages.Clear();
                List<double> lstLoadStep = new List<double>() { 0, 25, 50, 75, 100 };
                // Port B's list is read again from port B's stream whatever the port number,
                // replacing the list passed in. Its highest-voltage PDO is configured for the port
                // under test with the fourth argument false, where Configure passed true.
                PDOlstPortB = ObjCommonConfi.objHelper.GetPDOListFromLastSrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg_PortB, false);
                int iMaxPdoIndex = PD3_PPS_Obj.GetPDOWithMaxVolt(PDOlstPortB);
                PD3_PPS_Obj.ConfigureRequest_LoadCurrent(portNumberWithGotoMinMsg, PDOlstPortB[iMaxPdoIndex], lstLoadStep, false, 0, PDOlstPortB[iMaxPdoIndex].Current, iMaxPdoIndex);
                PDMessage testKitRDOMsgfromportB = null;
                PDMessage eLoadMsg = null;
                PDMessage ctPktMsg = null;

                // Throws KeyNotFoundException when the port has no entry; the catch only logs, so
                // the sub-test keeps its last result.
                int PdoIndex = m_RequestedPdoIndex[portNumberWithGotoMinMsg];
                ObjCommonConfi.WaitFor(2000);
                double vlotage = PDOlstPortB[PdoIndex].Voltage;
                // Fixed PDOs are requested with voltage 0, other types with their advertised
                // voltage; the object position is PsIndex + 1, so PsIndex 2 is sent as PDO#3.
                if (PDOlstPortB[PdoIndex].supplytype == PowerSupplyType.Fixed)
                    vlotage = 0;

                // The request sequence is searched from the Source_Capabilities index found above,
                // so only messages after that advertisement count.
                ReturnStatus retStatus = PpsHelper.GetRequestPacketSequence(PDOlstPortB[PdoIndex].PsIndex + 1, PDOlstPortB[PdoIndex].Current, vlotage, out testKitRDOMsgfromportB,
                                        out eLoadMsg, out ctPktMsg, 0, testKitPsRdyA.MsgInd, portNumberWithGotoMinMsg);
                if (retStatus.Status)
                    testOnPort.UpdateTestResult(TestResult.ePass);
                else
                {
                    int ctPktTime = 0;
                    if (testKitRDOMsgfromportB != null)
                        ctPktTime = testKitRDOMsgfromportB.MsgInd;

                    testOnPort.UpdateTestResult(TestResult.eFail);
                    testOnPort.UpdateTestDesc("Unable to negotiate PDO#" + (PDOlstPortB[PdoIndex].PsIndex + 1) + " requested voltage :"
                                                    + vlotage + "V requested current :" + PDOlstPortB[PdoIndex].Current + "A."
                                                    , -1);
                }
                ObjCommonConfi.WaitFor(1000);
                // The port B load is configured, then CommPORT is switched to port B for the two
                // request settings and set back to port A afterwards, because CommPORT is static
                // state that later calls read.
                ObjCommonConfi.objTester.EloadConfiguration_PortB(false, 0, false, true, 1.5, false);
                PD_Controller.CommPORT = CommunicationPORT.CYPD_CommPORT_Port_B;
                ObjCommonConfi.WaitFor(500);

                //Lowering request under min voltage levels
                
                ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.Cfg_Pps_MaxVoltage2, (uint)(PDOlstPortB[PdoIndex].PsIndex + 1), 0.5, 0.5);
                ObjCommonConfi.objTester.RequestPacketSetting(USbRegCode.Cfg_Pps_MaxCurrent2, (uint)(PDOlstPortB[PdoIndex].PsIndex + 1), 0.5, 0.5);
                
                PD_Controller.CommPORT = CommunicationPORT.CYPD_CommPORT;
                ObjCommonConfi.WaitFor(2000);
                vlotage = PDOlstPortB[PdoIndex].Voltage;
                if (PDOlstPortB[PdoIndex].supplytype == PowerSupplyType.Fixed)
                    vlotage = 0;
                // Renegotiates the same PDO at 0.5 current, searching the stream from index 0.
                retStatus = PpsHelper.GetRequestPacketSequence(PDOlstPortB[PdoIndex].PsIndex + 1, 0.5, vlotage, out testKitRDOMsgfromportB,
                                        out eLoadMsg, out ctPktMsg, 0, 0, portNumberWithGotoMinMsg);

                if (retStatus.Status)
                    testOnPort.UpdateTestResult(TestResult.ePass);
                else
                {
                    int ctPktTime = 0;
                    if (testKitRDOMsgfromportB != null)
                        ctPktTime = testKitRDOMsgfromportB.MsgInd;

                    testOnPort.UpdateTestResult(TestResult.eFail);
                    testOnPort.UpdateTestDesc("Unable to negotiate PDO#" + (PDOlstPortB[PdoIndex].PsIndex + 1) + " requested voltage :"
                                                    + vlotage + "V requested current :" + PDOlstPortB[PdoIndex].Current + "A."
                                                    , -1);
                }


                ValidateMsgSeq srcCapFromPB = new ValidateMsgSeq(MsgType.Source_Capabilities, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Pdp_25W_65W);
                // Last check: a Source_Capabilities on the other port's stream after the PS_RDY.
                // Unlike the earlier checks it does not return on failure, because nothing follows
                // it.
                PDMessage testKitSSRCReceivedB = ObjCommonConfi.objHelper.GetPDMsgFromList(lstSnkCap, srcCapFromPB, testKitSRCReceivedB.MsgInd);
                if (testKitSSRCReceivedB == null)
                {
                    testOnPort.UpdateTestResult(TestResult.eFail);
                    testOnPort.UpdateTestDesc("DUT failed to send a Source Capabilty message on port number " + testerPort);
                }
                else
                    testOnPort.UpdateTestResult(TestResult.ePass);

            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so the sub-test keeps whatever result was last set
                // before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, "PD3_PPS_Factory-> ValidateGotoMinSequece()" +
                    ex);
            }


        }
        /// <summary>
        /// Builds one PDSecTest per key in m_RequestedPdoIndex, starts each as Aborted and adds it
        /// to testObj after its checks. Port 1 uses port A's list and channels; any other key uses
        /// port B's.
        /// </summary>
        private void Verify_PPS_GiveBack_Test(PDTestResult testObj, List<PsTestSelection> PDOlstPortA, List<PsTestSelection> PDOlstPortB)
        {
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, "Verify_PPS_GiveBack_Test");
                foreach (int portNumber in m_RequestedPdoIndex.Keys)
                {
                    ObjCommonConfi.WaitFor(1000);
                    PDSecTest SecTest = new PDSecTest(testObj.TestName, "Validating Port# " + portNumber, TestResult.Aborted);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, "Validting Port#" + portNumber);
                    LSADC_Channel lSADC_Channel_Vol;
                    LSADC_Channel lSADC_Channel_Cur;
                    List<PsTestSelection> PDOlstPort;

                    if (portNumber == 1)
                    {
                        PDOlstPort = PDOlstPortA;
                        lSADC_Channel_Vol = LSADC_Channel.VBUS_A;
                        lSADC_Channel_Cur = LSADC_Channel.IBUS_A;
                    }
                    else
                    {
                        PDOlstPort = PDOlstPortB;
                        lSADC_Channel_Vol = LSADC_Channel.VBUS_B;
                        lSADC_Channel_Cur = LSADC_Channel.IBUS_B;
                    }

                    int PdoIndex = m_RequestedPdoIndex[portNumber];
                    double max, min;
                    double avg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_A, 0, 0.35, out max, out min);
                    PDMessage testKitRDOMsgfromport = null;
                    PDMessage eLoadMsg = null;
                    PDMessage ctPktMsg = null;
                    // First negotiates a baseline contract on PDO#1 at 0.5 with voltage 0,
                    // searching from index 0. If this fails, the port fails without the target PDO
                    // being tried.
                    ReturnStatus retStatus = PpsHelper.GetRequestPacketSequence(1, 0.5, 0, out testKitRDOMsgfromport,
                                            out eLoadMsg, out ctPktMsg, 0, 0, portNumber);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, "Verify_PPS_GiveBack_Test - Return Status" + retStatus.Status);

                    if (retStatus.Status)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, "Verify_PPS_GiveBack_Test - Return Status-1");

                        PDMessage testKitRDOMsgfromport1 = null;
                        PDMessage eLoadMsg1 = null;
                        PDMessage ctPktMsg1 = null;
                        double vlotage = PDOlstPort[PdoIndex].Voltage;
                        if (PDOlstPort[PdoIndex].supplytype == PowerSupplyType.Fixed)
                            vlotage = 0;
                        // Then re-requests the mapped PDO at its full advertised current.
                        // Acceptance passes the port; refusal leads to the GotoMin path below.
                        retStatus = PpsHelper.GetRequestPacketSequence(PDOlstPort[PdoIndex].PsIndex + 1, PDOlstPort[PdoIndex].Current, vlotage, out testKitRDOMsgfromport1,
                                                out eLoadMsg1, out ctPktMsg1, 0, 0, portNumber);

                       

                        if (retStatus.Status)
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, "Verify_PPS_GiveBack_Test - Return Status-1.a");
                            SecTest.UpdateTestResult(TestResult.ePass);
                            SecTest.UpdateTestDesc("PD  contract is accepted without GoToMin messag");

                            double avgCurrent, avgVoltage;
                            // Measurement starts 0.25 after ctPktMsg1 ends. If the second output
                            // is below the PDO's advertised current, the result becomes a retry.
                            FWAppObj.FWHost.RTDataManager.GetAverageValue((int)lSADC_Channel_Cur, ctPktMsg1.dStopTime + 0.25, 0.1, out avgCurrent, out avgVoltage);
                            if (avgVoltage < PDOlstPort[PdoIndex].Current)
                            {
                                SecTest.UpdateTestResult(TestResult.eRetry);
                                SecTest.UpdateTestDesc("Tester unable to draw required current levels for test case!", ctPktMsg1.MsgInd);
                            }
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, "Verify_PPS_GiveBack_Test - Return Status-1.b");
                            // GotoMin is searched on the stream of the port under test: port A's
                            // for port 1, port B's for port 2.
                            List<PDMessage> lstSrcCap = ObjCommonConfi.m_StrmSrv.GetCCLineMsg;
                            if (portNumber == 2)
                            {
                                lstSrcCap = ObjCommonConfi.m_StrmSrv.GetCCLineMsg_PortB;
                            }
                            ValidateMsgSeq gotoMinRcvd = new ValidateMsgSeq(MsgType.GotoMin, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Pdp_25W_65W);
                            PDMessage gotoMinMsg = ObjCommonConfi.objHelper.GetPDMsgFromList(lstSrcCap, gotoMinRcvd, 0);
                            if (gotoMinMsg == null)
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, "Verify_PPS_GiveBack_Test - GOTOMin - FAIL");
                                SecTest.UpdateTestResult(TestResult.eFail);
                                SecTest.UpdateTestDesc("Unable to transition to requested PDO, Issue while establishing contact");
                            }
                            else
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, "Verify_PPS_GiveBack_Test - GOTOMin - PASS");

                                m_requestedVoltages.Clear();

                                // Requests maximum voltage and current from port B's list for this
                                // port and reads the packets. It then hands the sub-test to
                                // ValidateGotoMinSequece, which sets its final result.
                                PD3_PPS_Obj.RequestMaxVolatgeAndCurrent(PDOlstPortB, portNumber, false);
                                ObjCommonConfi.Read_All_Packets_Dynamic_Delay(360, 30);
                                ValidateGotoMinSequece(SecTest, portNumber, PDOlstPortB);



                            }
                        }
                    }
                    else
                    {
                        SecTest.UpdateTestResult(TestResult.eFail);
                        SecTest.UpdateTestDesc("Issue while establishing PD contact");
                    }
                    // Each sub-test is added once its checks end. An exception skips this step and
                    // ends the loop, because the catch is outside it.
                    testObj.AddSecTest(SecTest);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, "PD3_PPS_Factory-> Verify_PPS_Capabilities_Test()" +
                    ex);
            }
        }
        /// <summary>
        /// Verification runs only when Configure captured both PDO lists. The aggregated result is
        /// added inside the try, while StopStreamer runs after the catch, so it is reached even
        /// when verification throws.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {
                if (PDOlstPortA != null && PDOlstPortB != null)
                    Verify_PPS_GiveBack_Test(m_AggregatedTestResult, PDOlstPortA, PDOlstPortB);
                ObjTestCaseDetails.TestResultObject.AddTest(m_AggregatedTestResult);
            }
            catch (Exception ex)
            {
                PD3_PPS_Factory.LogExceptionIntoDebugLogger(ex);
            }
            base.StopStreamer();

            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
