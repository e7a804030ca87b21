/*
 * Runs hardware test sequences on a multi-port tester: a VBUS short test repeated for each source
 * PDO of one port, a helper that loads a single request message into the tester's message group,
 * and a two-port power-capacity test run in normal and flipped CC orientation.
 * PD_Controller.CommPORT and SetPort_Communication pick which port later calls act on, so each
 * step sets the port before touching it. Both tests read new CC-line messages by slicing the
 * objComm message lists from a saved index, then pass that slice to attach or request validation.
 * Results are built per PDO as child PDTestResult objects under a parent result, and hardware is
 * returned to an open or WAIT state after each test.
 */
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class TBTClassFactory
    {
        #region Short_Protection_VBUS
        /// <summary>
        /// <h2><u>Test Procedure:</u></h2>
        /// <ol type=1>
        /// <li>Host send request for 5V, 3A </li>
        /// <li>Connect active cable of length =1m cable after PDC.</li>
        /// <li>Change the controller configuration to connect the VBUS resitor of 1K,5K and GND of Active cable to CC1 at sink side</li>
        /// <li>Send request for all available PDO</li>
        /// <li>Turn ON the short and measure VBUS voltage to verify the over current protection</li>
        /// <li>Recover the port from VBUS short by ensuring UFP voltage is getting reduced to less than 90%</li>
        /// </ol>
        /// </summary>
        private void Short_Protection_VBUS_New(PDTestResult testObj, int iPort)
        {
            // Any exception is logged and swallowed by the catch below; the finally block then
            // removes the short configuration whether the sequence finished or not.
            try
            {
                //Initialize parameters used for adc channel readings
                Configure_PDC config = new Configure_PDC(1, 3, 3, 5);
                // Both flags come from the port A settings even when iPort selects port B, because
                // this config object is only used on the port 1 path.
                config.setGivebackflag = ModuleHelper.TBT_EnableGivebackflagPortA;
                config.setCapMismatchbit = ModuleHelper.TBT_EnableCapMismatchPortA;
                // These two channels are the ADC inputs used for the port A readings; the port B
                // branch replaces them with channels thirteen and sixteen before any reading is
                // taken.
                List<AppFrameWork.LSADC_Channel> adcChObj = new List<AppFrameWork.LSADC_Channel>() { AppFrameWork.LSADC_Channel.CHANNEL_EIGHT, AppFrameWork.LSADC_Channel.CHANNEL_ONE };
                // Only 1 takes the port A path; any other iPort value, not just 2, runs the port B
                // setup.
                if (iPort == 1)
                {
                    //Connect TBT Active cable to Host
                    var ret = objComm.SimulatePDContract(ControllerConfigEnum.DEVICE, RpValue.REMOTE_FIVE, null, config, testObj.TestName, true, adcChObj);
                }
                else
                {
                    // PORT_B is set before the simulation and again after it, so the later shared
                    // calls that read CommPORT act on port B.
                    PD_Controller.CommPORT = CommunicationPORT.PORT_B;
                    //Connect TBT Active cable to Host
                    adcChObj = new List<AppFrameWork.LSADC_Channel>() { AppFrameWork.LSADC_Channel.CHANNEL_THIRTEEN, AppFrameWork.LSADC_Channel.CHANNEL_SIXTEEN };
                    // The port B contract is simulated from a selection built here with Current
                    // set to 3, rather than from the Configure_PDC object used for port A.
                    PsTestSelection psSel = new PsTestSelection(0, true);
                    psSel.Current = 3;
                    // The last argument picks port 2 for the simulation.
                    m_multiPortHelper.Simulate_PDC_Port(testObj.TestName, null, psSel, ControllerConfigEnum.DEVICE, false, 2);
                    objComm.VerifyChgInMsgCnt(1, 8, 8, 0, CommunicationPORT.PORT_B);
                    PD_Controller.CommPORT = CommunicationPORT.PORT_B;
                }
                // Everything else in the test, including the PDO loop, runs only when the first
                // attach is confirmed. If it is not, the method falls through to the finally block
                // and adds no per-PDO results.
                if (m_multiPortHelper.Validate_DUT_Attach(testObj, iPort, false, null))
                {
                    // The right-side short configuration is applied before the capability updates.
                    // The loop later switches it to NORMAL before shorting and back through OPEN
                    // and NORMAL afterwards.
                    objtester.SetTBTShortConfiguration(TBT_Configuration.TBT_BTN_CB_RIGHT);
                    //Update PDO list from latest capabilities
                    m_multiPortHelper.UpdatePDOFromLatestCapabilities(1);
                    m_multiPortHelper.UpdatePDOFromLatestCapabilities(2);
                    // Defaults to the port A list, so an iPort other than 1 or 2 tests port A's
                    // PDOs and skips the max-PDO check.
                    List<PsTestSelection> _SourcePDOs = ModuleHelper.SourcePDOs_PortA;
                    if (iPort == 1)
                        ModuleHelper.Validate_Thunderbolt_MaxPDO(true, ModuleHelper.SourcePDOs_PortA, ModuleHelper.SourcePDOs_PortB, testObj);
                    else if (iPort == 2)
                    {
                        _SourcePDOs = ModuleHelper.SourcePDOs_PortB;
                        ModuleHelper.Validate_Thunderbolt_MaxPDO(false, ModuleHelper.SourcePDOs_PortA, ModuleHelper.SourcePDOs_PortB, testObj);
                    }

                    // PDO 0 reuses the contract from the initial attach. Each later index first
                    // simulates a new contract for that PDO and must pass attach validation before
                    // it is shorted.
                    for (int iPDOInd = 0; iPDOInd < _SourcePDOs.Count; iPDOInd++)
                    {
                        // Builds a child result name from the PDO, for example PsIndex 0, 9 V, 1.5
                        // A gives "<test>_PDO#1_9V_1.5A"; with the "#0.###" format, 3 A prints as
                        // "3".
                        PDTestResult result = new PDTestResult(testObj.TestName + "_PDO#" + (_SourcePDOs[iPDOInd].PsIndex + 1).ToString() + "_" + _SourcePDOs[iPDOInd].Voltage.ToString() + "V_"
                            + _SourcePDOs[iPDOInd].Current.ToString("#0.###") + "A");
                        List<PDMessage> recdreqMsg = new List<PDMessage>();
                        // Stays false for index 0; the check further down lets index 0 through
                        // without it.
                        bool iVerifyPC = false;
                        if (iPDOInd > 0)
                        {
                            // The count is taken before the new contract is requested. The slices
                            // below, however, start from objComm.m_PrevMsgind.
                            int _PrevMsgind = objComm.GetMsgCount(iPort);
                            m_multiPortHelper.Simulate_PDC_Port(testObj.TestName, null, _SourcePDOs[iPDOInd], ControllerConfigEnum.DEVICE, false, iPort);
                            objComm.VerifyChgInMsgCnt(1, 8, 8, 0, CommunicationPORT.PORT_B);
                            // A fixed 10 s wait lets the new negotiation finish before the message
                            // list is sliced.
                            objComm.WaitFor(10000);
                            // The count of the port A list is the default and is replaced by the
                            // port B count for port 2. The slice is taken only when new messages
                            // exist past the saved index; otherwise recdreqMsg stays empty.
                            var temCnt = objComm.m_StrmSrv.GetCCLineMsg.Count;
                            if (iPort == 2) temCnt = objComm.m_StrmSrv.GetCCLineMsg_PortB.Count;
                            if (temCnt > objComm.m_PrevMsgind)
                            {
                                if (iPort == 1)
                                    recdreqMsg = objComm.m_StrmSrv.GetCCLineMsg.GetRange(objComm.m_PrevMsgind, objComm.m_StrmSrv.GetCCLineMsg.Count - objComm.m_PrevMsgind);
                                else
                                    recdreqMsg = objComm.m_StrmSrv.GetCCLineMsg_PortB.GetRange(objComm.m_PrevMsgind, objComm.m_StrmSrv.GetCCLineMsg_PortB.Count - objComm.m_PrevMsgind);
                            }
                            {
                                // The braces around this call form a plain block, so attach
                                // validation runs whether or not a slice was taken.
                                iVerifyPC = m_multiPortHelper.Validate_DUT_Attach(result, iPort, false, recdreqMsg);
                                if(!iVerifyPC)
                                {
                                    //Trigger Error Recovery
                                    _PrevMsgind = objComm.GetMsgCount(iPort);
                                    // The error recovery cycles the controller through WAIT for 5
                                    // s and back to DEVICE, then allows 15 s for the device to
                                    // re-attach before asking the operator.
                                    objtester.SetControllerConfiguration(ControllerConfigEnum.WAIT);
                                    objComm.WaitFor(5000);
                                    objtester.SetControllerConfiguration(ControllerConfigEnum.DEVICE);
                                    objComm.WaitFor(15000);
                                    // The operator is asked to confirm recovery or power-cycle the
                                    // device before the messages are sliced again and validated a
                                    // second time.
                                    FWAppObj.FWHost.ShowMessage("Please verify whether the DUT is recovered from error state or not, If error recovery fails then Power cycle the DUT and attach. Click OK after connecting the DUT to C2 Controller", string.Empty);
                                    if (iPort == 1)
                                        recdreqMsg = objComm.m_StrmSrv.GetCCLineMsg.GetRange(objComm.m_PrevMsgind, objComm.m_StrmSrv.GetCCLineMsg.Count - objComm.m_PrevMsgind);
                                    else
                                        recdreqMsg = objComm.m_StrmSrv.GetCCLineMsg_PortB.GetRange(objComm.m_PrevMsgind, objComm.m_StrmSrv.GetCCLineMsg_PortB.Count - objComm.m_PrevMsgind);
                                    iVerifyPC = m_multiPortHelper.Validate_DUT_Attach(result, iPort, false, recdreqMsg);
                                }

                            }
                        }
                        // PDO 0 is shorted without this per-PDO validation because the attach
                        // before the loop already confirmed it.
                        if (iVerifyPC || iPDOInd == 0)
                        {
                            //Apply Thunderbolt Short
                            objtester.SetTBTShortConfiguration(TBT_Configuration.NORMAL);
                            // This local count is overwritten later in the block and is not used
                            // for the slices, which index from objComm.m_PrevMsgind.
                            int _PrevMsgind = objComm.GetMsgCount(iPort);
                            if (iPort == 2) PD_Controller.CommPORT = CommunicationPORT.PORT_B;
                            else PD_Controller.CommPORT = CommunicationPORT.PORT_A;
                            // The log line below states that the short is on for 60 s. The
                            // readings are taken after 20 s, and a further 50 s wait follows, so
                            // the whole short period is covered before any re-attach check.
                            objtester.EnableTBTshorting(false, 60000);
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Bold, DateTime.Now.ToLongTimeString() + ": " + result.TestName + ": Turned ON Short for 60S.");
                            // The 20 s delay lets the device react to the short before VBUS is
                            // sampled.
                            objComm.WaitFor(20000);
                            // All six values are filled by the port-specific read below from the
                            // filtered ADC channels; only the fourth one (iVby3) decides the
                            // outcome further down.
                            double iVbusVoltage = 0;
                            double iVbusCurrent = 0;
                            double iVconn = 0;
                            double iVby3 = 0;
                            double iCC1Volt = 0;
                            double iCC2Volt = 0;
                            // MovingAvgFilter is applied to the channel list chosen for the port,
                            // and its output is split into the six readings by the port A or port
                            // B reader.
                            if (iPort == 1)
                                m_multiPortHelper.ReadVBUSVoltageCrnt_PortA(m_multiPortHelper.MovingAvgFilter(adcChObj, 100, true, true), out iVbusVoltage, out iVbusCurrent, out iVconn, out iVby3, out iCC1Volt, out iCC2Volt);
                            else
                                m_multiPortHelper.ReadVBUSVoltageCrnt_PortB(m_multiPortHelper.MovingAvgFilter(adcChObj, 100, true, true), out iVbusVoltage, out iVbusCurrent, out iVconn, out iVby3, out iCC1Volt, out iCC2Volt);

                            //Verify if there are any RE_ATTACH
                            objComm.WaitFor(50000);
                            // This compares the message list of the selected port, which the
                            // GetRange inside reads with the same index.
                            if ((iPort == 2 ? objComm.m_StrmSrv.GetCCLineMsg_PortB.Count : objComm.m_StrmSrv.GetCCLineMsg.Count) > objComm.m_PrevMsgind)
                            {
                                // Any messages from a re-attach during the short are captured here
                                // before the short is released.
                                if (iPort == 1)
                                    recdreqMsg = objComm.m_StrmSrv.GetCCLineMsg.GetRange(objComm.m_PrevMsgind, objComm.m_StrmSrv.GetCCLineMsg.Count - objComm.m_PrevMsgind);
                                else
                                    recdreqMsg = objComm.m_StrmSrv.GetCCLineMsg_PortB.GetRange(objComm.m_PrevMsgind, objComm.m_StrmSrv.GetCCLineMsg_PortB.Count - objComm.m_PrevMsgind);
                            }
                            // This value is not used for the slices after it, which still index
                            // from objComm.m_PrevMsgind.
                            _PrevMsgind = objComm.GetMsgCount(iPort);
                            // OPEN followed by NORMAL removes the short. The same pair is used in
                            // the no-contract branch and in the finally block.
                            objtester.SetTBTShortConfiguration(TBT_Configuration.TBT_BTN_CB_OPEN);
                            objtester.SetTBTShortConfiguration(TBT_Configuration.NORMAL);
                            // 10 s lets the port settle after the short is released before
                            // recovery is judged.
                            objComm.WaitFor(10000);

                            //Compare Sink /Source VBUS voltage
                            double iExpVBUSVolt = _SourcePDOs[iPDOInd].Voltage * 0.75;
                            // The threshold is 75% of the PDO voltage, with 5 V as a fixed 4 V
                            // case. For example, 20 V gives 15 V and 9 V gives 6.75 V, while 5 V
                            // gives 4 V instead of 3.75 V.
                            if (_SourcePDOs[iPDOInd].Voltage == 5) iExpVBUSVolt = 4;

                            // A reading below the threshold means VBUS dropped under the short,
                            // which counts as protection having acted. A reading at or above it
                            // reports that protection did not turn on.
                            if (iVby3 < iExpVBUSVolt)
                            {
                                // The port A count is the default and is replaced by the port B
                                // count for port 2.
                                var temCnt = objComm.m_StrmSrv.GetCCLineMsg.Count;
                                if (iPort == 2) temCnt = objComm.m_StrmSrv.GetCCLineMsg_PortB.Count;
                                // If more than three messages arrived past the saved index, the
                                // device is taken as already renegotiating and no forced recovery
                                // is done. With three or fewer, the WAIT/DEVICE cycle below
                                // triggers recovery.
                                if (temCnt > (objComm.m_PrevMsgind+3))
                                {
                                }
                                else
                                {
                                    //Trigger Error Recovery
                                    _PrevMsgind = objComm.GetMsgCount(iPort);
                                    // The WAIT, 5 s, DEVICE, 15 s sequence matches the recovery
                                    // used for a failed contract earlier in the loop.
                                    objtester.SetControllerConfiguration(ControllerConfigEnum.WAIT);
                                    objComm.WaitFor(5000);
                                    objtester.SetControllerConfiguration(ControllerConfigEnum.DEVICE);
                                    objComm.WaitFor(15000);
                                }
                                // These slices are reassigned but the validations below use the
                                // two-argument overload, which does not receive this message list.
                                if (iPort == 1)
                                    recdreqMsg = objComm.m_StrmSrv.GetCCLineMsg.GetRange(objComm.m_PrevMsgind, objComm.m_StrmSrv.GetCCLineMsg.Count - objComm.m_PrevMsgind);
                                else
                                    recdreqMsg = objComm.m_StrmSrv.GetCCLineMsg_PortB.GetRange(objComm.m_PrevMsgind, objComm.m_StrmSrv.GetCCLineMsg_PortB.Count - objComm.m_PrevMsgind);

                                // A successful re-attach after the short counts as a Pass.
                                // Otherwise the operator is asked to power-cycle and the attach is
                                // checked once more.
                                if (m_multiPortHelper.Validate_DUT_Attach(result, iPort))
                                {
                                    result.UpdateTestResult(TestResult.Pass);
                                    result.UpdateTestDesc("UUT recovered from error state.");
                                }
                                else
                                {
                                    // The cable name shown to the operator comes from the port 1
                                    // cable unless iPort is 2.
                                    string _des = ModuleHelper.TestCable_P1.DeclaredName();
                                    if (iPort == 2) _des = ModuleHelper.TestCable_P2.DeclaredName();
                                    FWAppObj.FWHost.ShowMessage("Please power cycle UUT and remove " + _des + " at UUT end, Check for PD Contract happend or not then Click Ok", string.Empty);
                                    if (iPort == 1)
                                        recdreqMsg = objComm.m_StrmSrv.GetCCLineMsg.GetRange(objComm.m_PrevMsgind, objComm.m_StrmSrv.GetCCLineMsg.Count - objComm.m_PrevMsgind);
                                    else
                                        recdreqMsg = objComm.m_StrmSrv.GetCCLineMsg_PortB.GetRange(objComm.m_PrevMsgind, objComm.m_StrmSrv.GetCCLineMsg_PortB.Count - objComm.m_PrevMsgind);
                                    // A failure after the power cycle is reported as a Warning,
                                    // not a Fail.
                                    if (m_multiPortHelper.Validate_DUT_Attach(result, iPort))
                                    {
                                        result.UpdateTestResult(TestResult.Pass);
                                        result.UpdateTestDesc("UUT recovered from error state after power cycle");
                                    }
                                    else
                                    {
                                        result.UpdateTestResult(TestResult.Warning);
                                        result.UpdateTestDesc("UUT failed to recover after short for 60 seconds, Kindly verify signal capture and verify if any UUT damage.");
                                    }

                                }
                            }
                            else
                            {
                                //update result
                                result.UpdateTestDesc("UUT failed to turn on the over current protection.");
                                // Both this case and the no-contract case below give Warning
                                // rather than Fail.
                                result.UpdateTestResult(TestResult.Warning);
                            }
                        }
                        else
                        {
                            //Remove TBT Shorting enable only VCONN
                            objtester.SetTBTShortConfiguration(TBT_Configuration.TBT_BTN_CB_OPEN);
                            // The short configuration is released even though no short was applied
                            // for this PDO, leaving the port in NORMAL for the next index.
                            objtester.SetTBTShortConfiguration(TBT_Configuration.NORMAL);
                            // A PDO whose contract could not be confirmed is recorded as a Warning
                            // and is not shorted.
                            result.UpdateTestResult(TestResult.Warning);
                            result.UpdateTestDesc("DUT failed to establish PD Contract");
                        }
                        // Every PDO result is added to the parent, whatever its outcome.
                        testObj.AddTest(result);
                    }
                    // With an empty PDO list the loop does nothing, and the parent result records
                    // a Warning naming the port.
                    if (_SourcePDOs == null || _SourcePDOs.Count == 0 || _SourcePDOs == null)
                    {
                        testObj.UpdateTestResult(TestResult.Warning);
                        testObj.UpdateTestDesc("DUT could not sent 5V, 3A in Port " + iPort.ToString() + ".");
                    }
                }
                //end validation 
            }
            catch (Exception e)
            {
                // The exception is only logged with the method name, so the caller sees the test
                // return normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Bold, MethodBase.GetCurrentMethod().Name + e);
            }
            finally
            {
                //Turn OFF Thunderbolt -Shroting 
                objtester.SetTBTShortConfiguration(TBT_Configuration.TBT_BTN_CB_OPEN);
                objtester.SetTBTShortConfiguration(TBT_Configuration.NORMAL);
                // After releasing the short, the controller is left in WAIT, whichever branch ran.
                objtester.SetControllerConfiguration(ControllerConfigEnum.WAIT); 

            }
        }
        #endregion

        /// <summary>
        /// Builds a one-message group holding a request packet from the given PDO index and
        /// currents, hands it to the tester as a PD message group, and then puts the controller in
        /// the external request ready state. Most parameters are passed straight to
        /// RequestPacketSetting.
        /// </summary>
        public bool RequestMsgGrpCmdCfg(USbRegCode regCodeEnum, UInt32 iPDOIndex, double dMaxCurrInAmpsOrBattInWatt,
            double dOpCurrInAmpsOrBattInWatt,
            FwMsgCfgType cfgType, bool setGivebackflag = false, bool setCapMismatchbit = false,
            bool SetUnchunkedExtnSupp = false, bool configReqAfterPDC = false,
            Request_Cfg_Type reqCfgType = 0, bool bValidateRequest = true, bool USB_CommunicationCapable = false, bool bIsBatterySupply = false, bool noUSBSusp = false, SOP_TYPE sOP_TYPE = SOP_TYPE.SOP)
        {
            // Nothing in this method assigns bresult after this line.
            bool bresult = false;

            // Tester communication is held off while the packet is built and turned back on only
            // just before the group is configured. If a step before that throws, the catch does
            // not restore the flag.
            objtester.IsTesterCommEn = false;
            try
            {
                #region 1) Initialize a FW_MSG_GRP object with msgCnt = '1' with PRL_TX_BUFFER_HOST_SINK_COM_EN_MSG

                // The shared FwMsgGroup field is replaced on each call, so an earlier group is
                // dropped rather than extended.
                FwMsgGroup = new FwMsgGrp();
                FwMsgGroup.cfgType = FwMsgCfgType.PRL_TX_BUFFER_HOST_SINK_COM_EN_MSG;
                FwMsgCfg objFirstMsg = new FwMsgCfg();

                #region  2) Setup buffer(s) with specified message content;
                // RequestPacketSetting writes the packet into objtester.m_databuffer_PDC, which
                // must be read right after it and before any other call can rebuild that buffer.
                objtester.RequestPacketSetting(regCodeEnum, iPDOIndex, dMaxCurrInAmpsOrBattInWatt, dOpCurrInAmpsOrBattInWatt,
                    setGivebackflag, setCapMismatchbit, SetUnchunkedExtnSupp, configReqAfterPDC, reqCfgType, bValidateRequest,
                    USB_CommunicationCapable, bIsBatterySupply, noUSBSusp);
                // The buffer bytes are appended into the message's header and payload list, so
                // this message holds its own list of the values.
                objFirstMsg.MsgHdrPld.AddRange(objtester.m_databuffer_PDC);

                #endregion

                // The group holds exactly this one message.
                FwMsgGroup.msgList.Add(objFirstMsg);

                #endregion

                objtester.IsTesterCommEn = true;
                // The message group is configured before the controller state changes, so the
                // ready state applies to the group that was just loaded.
                objtester.ConfigGroupMsgs(FwMsgGroup, FwMsgGroupCategory.PD);
                objtester.SetControllerConfiguration(ControllerConfigEnum.EXT_PORT_REQ_READY);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Bold, MethodBase.GetCurrentMethod().Name + e);
            }
            return bresult;
        }

        /// <summary>
        /// Works with TBT FW2.4 and above
        /// </summary>
        /// <param name="testObj"></param>
        public bool TBT_2_9_Power_Capacity_Host_with_Non_TBT_Execution(TestCaseDetails testObj)
        {
            // Nothing in this method assigns true to bresult.
            bool bresult = false;

            try
            {
                // The calibration check applies only when the host application is of the
                // C2Controller type; other types go straight to port setup.
                if (FWAppObj.FWHost.ApplicationType == AppType.C2Controller)
                {
                    // A non-positive value at this index of the noise calibration table stops the
                    // test as Fail before any port is configured. The finally block still runs
                    // after this return.
                    if (PD_Helper.BoardCaliData.NoiseCalData.NoiseCalData[18] / 20d <= 0) //Noise Data
                    {
                        DialogResult dresult = FWAppObj.FWHost.ShowMessage("C2 Controller requires calibration to run Thunderbolt test cases, contact Northwind support (" + FWAppObj.FWHost.SupportEmailID + ") for further details.");
                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                        testObj.TestResultObject.UpdateTestDesc("C2 Controller requires calibration  to run Thunderbolt test cases, contact Northwind support (" + FWAppObj.FWHost.SupportEmailID + ") for further details.");
                        return bresult;
                    }
                }
                // One port is set to the short-with-SBU device configuration and the other to the
                // plain short configuration, with 1 s after each, before the sink capabilities are
                // applied.
                SetPort_Communication(true);
                objComm.objTester.SetControllerConfiguration(ControllerConfigEnum.DEVICE_TBT_SHORT_SBU);
                objComm.WaitFor(1000);
                SetPort_Communication(false);
                objComm.objTester.SetControllerConfiguration(ControllerConfigEnum.DEVICE_TBT_SHORT);
                objComm.WaitFor(1000);
                SetSinkCapConfiguration();

                // The enums are compared as integers because the test case enum and the device
                // case enum are different types. Only this device type and case run the
                // two-orientation sequence.
                if (ModuleHelper.TbtDevicetyp == TBTDeviceType.AR_TBT && (int)testObj.TestCaseEnum == (int)TBT_Argon_CaseType.TBT_2_9_Power_Capacity_Host_with_Non_TBT)
                {
                    SetPort_Communication(true);
                    // Both port loads are configured with the same arguments, port A first and
                    // then port B, with 200 ms between them.
                    m_multiPortHelper.EloadConfiguration_PortA(false, 0, true, false, 1.5, false, true);
                    objComm.WaitFor(200);
                    SetPort_Communication(false);
                    m_multiPortHelper.EloadConfiguration_PortB(false, 0, true, false, 1.5, false, true);
                    
                    objComm.WaitFor(200);
                    SetPort_Communication(true);
                    bool isEppcheck = false;
                    // A port count of two or more turns on the extra check passed to
                    // Start_Service.
                    if ((int)ModuleHelper.TbtPortNo >= 2) isEppcheck = true;
                    List<LSADC_Channel> AdcChs = GetPort_LSADCChannels(false);
                    // The capture service is started once for both orientation runs and stopped
                    // after both results are added.
                    objComm.Start_Service(testObj.DisplayName, AdcChs, false, false, isEppcheck);
                    objComm.WaitFor(5000);
                    // false selects the normal CC orientation for the first run; it is set to true
                    // for the flipped run that follows.
                    bool iCCLineOrientation = false;                    
                    PDTestResult cc1MainHostTestResult = new PDTestResult(testObj.DisplayName + "_CCLine", "");
                    TBT_2_9_Power_Capacity_Host_with_MultiPort_CC1_Execution(cc1MainHostTestResult, testObj.DisplayName, testObj.TestCaseEnum.DeclaredName(), iCCLineOrientation);
                    iCCLineOrientation = true;
                    PDTestResult cc2MainHostTestResult = new PDTestResult(testObj.DisplayName + "_CCLineFlip", "");
                    // The CC1 routine is called first and the CC2 routine second; each writes into
                    // its own result, and both are added to the test's result object.
                    TBT_2_9_Power_Capacity_Host_with_MultiPort_CC2_Execution(cc2MainHostTestResult, testObj.DisplayName, testObj.TestCaseEnum.DeclaredName(), iCCLineOrientation);

                    AddTestResult(testObj.TestResultObject, cc1MainHostTestResult);
                    AddTestResult(testObj.TestResultObject, cc2MainHostTestResult);

                    // SwapTBTMeasurementInTable is called with true and then false after both
                    // runs, before the capture service stops.
                    SwapTBTMeasurementInTable(true);
                    SwapTBTMeasurementInTable(false);
                    objComm.Stop_Service(testObj.DisplayName, true, testObj);
                }
                else if (ModuleHelper.TbtPortNo == PortCount.Single)
                {
                    // A single-port setup is marked UnTested. Any other case that does not match
                    // the branch above leaves the result unchanged.
                    testObj.TestResultObject.UpdateTestResult(TestResult.UnTested);
                    testObj.TestResultObject.UpdateTestDesc("This test cases is not applicable for single port");
                }
            }
            catch (Exception e)
            {
                // The catch logs the exception and keeps false as the return value; the finally
                // block still closes the DMM connections.
                bresult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Bold, MethodBase.GetCurrentMethod().Name + e);
            }
            finally
            {
                #region Clear Loads & delay

                // Both DMM connections are closed only when DMM use is enabled, and this also
                // happens after the early calibration return.
                if (ModuleHelper.IsDmmEnable)
                {
                    m_multiPortHelper.CloseDMMConnection_1();
                    m_multiPortHelper.CloseDMMConnection_2();
                }
                #endregion
            }
            return bresult;
        }

        /// <summary>
        /// Pairs a port B contract with each port A PDO in turn. Port B's first PDO is requested
        /// and loaded, then port A is attached (first pass) or asked for its next PDO, both ports
        /// are loaded and read, and then the loads are cleared. The isCCLineFlip flag is passed to
        /// the grid and port A load calls.
        /// </summary>
        public bool TBT_2_9_Power_Capacity_Host_with_MultiPort_CC1_Execution(PDTestResult cc1MainHostTestResult, string displayName, string testCaseEnum, bool isCCLineFlip)
        {
            bool bresult = false;
            try
            {
                // With fewer than two ports nothing runs and the result is left empty; the eload
                // cleanup and port B detach after the try still run.
                if ((int)ModuleHelper.TbtPortNo >= 2)
                {
                    PDMessage objReSndPDMsg = null;
                    PDMessage objReSndRDOMsg = null;
                    PDMessage objMsg = null;
                    PDTestResult sourceCapHostResult = null;
                    PDTestResult resize1_cc1HostResult = null;
                    PDTestResult mainscheduler_cc1HostResult = new PDTestResult(displayName + "_CCLine_TBT_PortA_And_Non_TBT_PortB", "");
                    // The message indexes and counters are returned by each helper and passed back
                    // in, so each call continues from where the previous one stopped. _portBIndex
                    // is set to 0 after each port A step, so every pass uses port B's first PDO.
                    int _PortA_PrevMsgind = 0, _PortB_PrevMsgind = 0, _portBCounter = 0, _portBIndex = 0, _PortA_Cnt = 0, _PortA_PDOCount = 0;
                    // This value goes to the port B grid update; port A's grid update uses 0.3.
                    double _PortA_Current = 0.2;
                    bool bNegotiateDUT_LandA = true;
                    // Both shared data lists are cleared so this orientation run starts empty.
                    ModuleHelper.objportAdatalst.Clear();
                    ModuleHelper.objportBdatalst.Clear();

                    SetPort_Communication(true);
                    // The controller goes to WAIT and port B is detached, with 500 ms after each,
                    // so port B is attached fresh for this orientation.
                    objComm.objTester.SetControllerConfiguration(ControllerConfigEnum.WAIT);
                    objComm.WaitFor(500);
                    m_multiPortHelper.SimulateDetach_PortB();
                    objComm.WaitFor(500);
                    SetPort_Communication(false);
                    AttachPortB(displayName, false);
                    // The whole PDO loop runs only if port B attaches. If it does not, no
                    // scheduler result is added to cc1MainHostTestResult.
                    if (m_multiPortHelper.Validate_DUT_Attach(mainscheduler_cc1HostResult, 2))
                    {
                        m_multiPortHelper.UpdatePDOFromLatestCapabilities(2);
                        // The loop continues while port B has PDOs and port A still has PDOs left
                        // to test, or while port A reports none. _PortA_Cnt advances only after a
                        // successful port A attach, so on other paths the loop is left with a
                        // break.
                        while ((ModuleHelper.SourcePDOs_PortB.Count > 0 && ModuleHelper.SourcePDOs_PortA.Count > _PortA_Cnt) ||
                            (ModuleHelper.SourcePDOs_PortB.Count > 0 && ModuleHelper.SourcePDOs_PortA.Count == 0))
                        {
                            #region Source Cap Packet Verification
                            // The returned index becomes the start point for the next grid update
                            // of port B.
                            _PortB_PrevMsgind = m_multiPortHelper.Update_Host_And_Device_MainPortB_PDOstoGrid(_PortB_PrevMsgind, _portBIndex, isCCLineFlip, _PortA_Current, bNegotiateDUT_LandA);
                            SetPort_Communication(false);
                            // Example name: PsIndex 0, 20 V, 2.25 A gives
                            // "<case>_Port_B_PDO#1_20V_2.25A".
                            sourceCapHostResult = new PDTestResult(testCaseEnum + "_Port_B_PDO#" + (ModuleHelper.SourcePDOs_PortB[_portBIndex].PsIndex + 1).ToString() + "_" + ModuleHelper.SourcePDOs_PortB[_portBIndex].Voltage.ToString("#0.##") + "V_"
                               + ModuleHelper.SourcePDOs_PortB[_portBIndex].Current.ToString("#0.##") + "A");

                            SendPortBRequest(_portBIndex);

                            List<PDMessage> _recdreqMsg = m_multiPortHelper.GetUpdatedMsgList(2);
                            // The PDO position is 1-based, so PsIndex 0 is requested and matched
                            // as object position 1.
                            TestCaseHelper.ReturnStatus retstatus = m_multiPortHelper.GetRequestPacket_PortBWithoutCurrentValidation(_recdreqMsg, ModuleHelper.SourcePDOs_PortB[_portBIndex].PsIndex + 1, out objReSndPDMsg, out objReSndRDOMsg, 0);

                            if (retstatus.Status)
                            {
                                // Port B is loaded at the full current of its selected PDO before
                                // port A is negotiated.
                                double iEloadCrrnt = ModuleHelper.SourcePDOs_PortB[_portBIndex].Current;
                                ApplyLoadOnHost_NonTBT_PortB(iEloadCrrnt, false, 1);

                                #region For PortA Source cap

                                // The first pass also attaches port A and reads its capabilities.
                                // Later passes go straight to requesting the next port A PDO.
                                if (_PortA_Cnt == 0)
                                {
                                    AttachPortA(displayName,true);
                                    PDTestResult tempPDO1TestResult = new PDTestResult("TBT PortA and Non TBT PortB");
                                    if (m_multiPortHelper.Validate_DUT_Attach(tempPDO1TestResult, 1))
                                    {
                                        // The attach result is copied to the scheduler result
                                        // unless it is Skip.
                                        if (tempPDO1TestResult != null && tempPDO1TestResult.TestResult != AppFrameWork.TestResult.Skip)
                                        {

                                            mainscheduler_cc1HostResult.UpdateTestResult(tempPDO1TestResult.TestResult);
                                            mainscheduler_cc1HostResult.UpdateTestDesc(tempPDO1TestResult.TestDesc);
                                        }
                                        m_multiPortHelper.UpdatePDOFromLatestCapabilities(1);
                                        // If port A gives no PDOs, a Warning is recorded and
                                        // _PortA_Cnt stays 0, so the break after the results are
                                        // added ends the loop.
                                        if (ModuleHelper.SourcePDOs_PortA.Count > 0)
                                        {
                                            if (_PortA_Cnt == 0)
                                            {
                                                // The max-PDO check is done once, on the first pass,
                                                // with port A marked as the TBT port.
                                                ModuleHelper.Validate_Thunderbolt_MaxPDO(true, ModuleHelper.SourcePDOs_PortA, ModuleHelper.SourcePDOs_PortB, mainscheduler_cc1HostResult);
                                                SetPort_Communication(true);
                                            }
                                            _PortA_PrevMsgind = m_multiPortHelper.Update_Host_And_Device_SidePortA_PDOstoGrid(_PortA_PrevMsgind, _PortA_Cnt, isCCLineFlip, 0.3);
                                            resize1_cc1HostResult = new PDTestResult(testCaseEnum + "_Port_A_PDO#" + (ModuleHelper.SourcePDOs_PortA[_PortA_Cnt].PsIndex + 1).ToString() + "_" + ModuleHelper.SourcePDOs_PortA[_PortA_Cnt].Voltage.ToString("#0.##") + "V_"
                                                + ModuleHelper.SourcePDOs_PortA[_PortA_Cnt].Current.ToString("#0.##") + "A");

                                            SendPortARequest(_PortA_Cnt);

                                            _recdreqMsg = m_multiPortHelper.GetUpdatedMsgList(1);
                                            retstatus = m_multiPortHelper.GetRequestPacket_PortAWithoutCurrentValidation(_recdreqMsg, ModuleHelper.SourcePDOs_PortA[_PortA_Cnt].PsIndex + 1, out objReSndPDMsg, out objReSndRDOMsg, out objMsg, 0);
                                            if (retstatus.Status)
                                            {
                                                double iDummyeLoadCrrnt = 0;
                                                // A zero load is applied to port A first and then
                                                // the PDO's full current, and the port A reading is
                                                // taken with the full load on.
                                                ApplyLoadOnHostPortA(iDummyeLoadCrrnt, isCCLineFlip);
                                                iDummyeLoadCrrnt = ModuleHelper.SourcePDOs_PortA[_PortA_Cnt].Current;
                                                ApplyLoadOnHostPortA(iDummyeLoadCrrnt, isCCLineFlip);
                                                _PortA_PDOCount = ReadLoadOnHostPortA(resize1_cc1HostResult, _PortA_PDOCount, _PortA_Cnt, iDummyeLoadCrrnt, isCCLineFlip, true);
                                            }
                                            else
                                            {
                                                // When the port A request is not found, the request
                                                // exchange is checked and recorded against the port
                                                // A result, but the loop still moves on.
                                                ValidateRequestAMS(_recdreqMsg, resize1_cc1HostResult, ModuleHelper.SourcePDOs_PortA[_PortA_Cnt].PsIndex + 1);
                                            }
                                            // Port B is read twice while both loads are applied;
                                            // each call returns the next value of _portBCounter.
                                            _portBCounter = ReadLoadOnHostPortB(sourceCapHostResult, _portBCounter, _portBIndex, iEloadCrrnt, false, true);
                                            _portBCounter = ReadLoadOnHostPortB(sourceCapHostResult, _portBCounter, _portBIndex, iEloadCrrnt, false, true);
                                            // After both loads are removed, port A is read again
                                            // with a zero current and the index 0.
                                            DisableLoadInPortB_PortA(false, false);
                                            _PortA_PDOCount = ReadLoadOnHostPortA(resize1_cc1HostResult, _PortA_PDOCount, 0, 0, false, true);

                                            // Moving to the next port A PDO here is what lets the
                                            // loop condition end the loop after the last one. For
                                            // example, three port A PDOs give three passes.
                                            _PortA_Cnt++;
                                            _portBIndex = 0;
                                        }
                                        else
                                        {
                                            mainscheduler_cc1HostResult.UpdateTestResult(TestResult.Warning);
                                            mainscheduler_cc1HostResult.UpdateTestDesc("PortA: PD-Contract not negotiated");
                                        }
                                    }
                                    else
                                    {
                                        // If port A does not attach, the port B request exchange
                                        // is recorded instead, and _PortA_Cnt stays 0, so the loop
                                        // breaks after this pass.
                                        ValidateRequestAMS(_recdreqMsg, sourceCapHostResult, ModuleHelper.SourcePDOs_PortB[_portBIndex].PsIndex + 1);
                                    }
                                }
                                else
                                {
                                    // Later passes reuse the attached port A and run the same
                                    // request, load, read and clear steps as the first pass,
                                    // without attaching again or repeating the max-PDO check.
                                    SetPort_Communication(true);
                                    _PortA_PrevMsgind = m_multiPortHelper.Update_Host_And_Device_SidePortA_PDOstoGrid(_PortA_PrevMsgind, _PortA_Cnt, isCCLineFlip, 0.3);
                                    resize1_cc1HostResult = new PDTestResult(testCaseEnum + "_Port_A_PDO#" + (ModuleHelper.SourcePDOs_PortA[_PortA_Cnt].PsIndex + 1).ToString() + "_" + ModuleHelper.SourcePDOs_PortA[_PortA_Cnt].Voltage.ToString("#0.##") + "V_"
                                        + ModuleHelper.SourcePDOs_PortA[_PortA_Cnt].Current.ToString("#0.##") + "A");

                                    SendPortARequest(_PortA_Cnt);

                                    _recdreqMsg = m_multiPortHelper.GetUpdatedMsgList(1);
                                    retstatus = m_multiPortHelper.GetRequestPacket_PortAWithoutCurrentValidation(_recdreqMsg, ModuleHelper.SourcePDOs_PortA[_PortA_Cnt].PsIndex + 1, out objReSndPDMsg, out objReSndRDOMsg, out objMsg, 0);
                                    if (retstatus.Status)
                                    {
                                        double iDummyeLoadCrrnt = 0;
                                        ApplyLoadOnHostPortA(iDummyeLoadCrrnt, isCCLineFlip);
                                        iDummyeLoadCrrnt = ModuleHelper.SourcePDOs_PortA[_PortA_Cnt].Current;
                                        ApplyLoadOnHostPortA(iDummyeLoadCrrnt, isCCLineFlip);
                                        _PortA_PDOCount = ReadLoadOnHostPortA(resize1_cc1HostResult, _PortA_PDOCount, _PortA_Cnt, iDummyeLoadCrrnt, isCCLineFlip, true);
                                    }
                                    else
                                    {
                                        ValidateRequestAMS(_recdreqMsg, resize1_cc1HostResult, ModuleHelper.SourcePDOs_PortA[_PortA_Cnt].PsIndex + 1);
                                    }
                                    _portBCounter = ReadLoadOnHostPortB(sourceCapHostResult, _portBCounter, _portBIndex, iEloadCrrnt, false, true);
                                    _portBCounter = ReadLoadOnHostPortB(sourceCapHostResult, _portBCounter, _portBIndex, iEloadCrrnt, false, true);
                                    DisableLoadInPortB_PortA(false, false);
                                    _PortA_PDOCount = ReadLoadOnHostPortA(resize1_cc1HostResult, _PortA_PDOCount, 0, 0, false, true);
                                    _PortA_Cnt++;
                                    _portBIndex = 0;
                                }
                                #endregion
                                // The port A result and the port B result of this pass are both
                                // added under the scheduler result.
                                AddTestResult(mainscheduler_cc1HostResult, resize1_cc1HostResult);
                                AddTestResult(mainscheduler_cc1HostResult, sourceCapHostResult);
                                // Leaves the loop on any pass where port A never got past its
                                // first PDO, which would otherwise repeat the same pass.
                                if (_PortA_Cnt == 0) break;
                            }
                            else
                            {
                                // A port B request that is not found ends the whole loop with a
                                // Warning.
                                mainscheduler_cc1HostResult.UpdateTestDesc("Port B PDO list not updated. Please check capture");
                                mainscheduler_cc1HostResult.UpdateTestResult(TestResult.Warning);
                                break;
                            }
                        }
                        #endregion

                        // The scheduler result, with all per-PDO children, is added once after the
                        // loop.
                        AddTestResult(cc1MainHostTestResult, mainscheduler_cc1HostResult);
                    }
                }
                
            }
            catch (Exception e)
            {
                // The catch resets the port to A so the cleanup below starts from a known port.
                PD_Controller.CommPORT = CommunicationPORT.PORT_A;
                bresult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Bold, MethodBase.GetCurrentMethod().Name + e);
            }
            #region Closing Open Load and Setting back DUT to Normal Swap Position

            // This cleanup is outside the try, so it runs after normal completion and after a
            // swallowed exception. Loads 1 and 3 are turned off on the current port, and loads 4
            // and 2 on port B.
            objtester.ConfigEload(1, 0, false, 0, false,100,VCONNLoading.OFF, true);
            objtester.ConfigEload(3, 0, false, 0, false, 100, VCONNLoading.OFF, true);
            if ((int)ModuleHelper.TbtPortNo >= 2)
            {
                PD_Controller.CommPORT = CommunicationPORT.PORT_B;
                objtester.ConfigEload(4, 0, false, 0, false, 100, VCONNLoading.OFF, true);
                objtester.ConfigEload(2, 0, false, 0, false, 100, VCONNLoading.OFF, true);
                PD_Controller.CommPORT = CommunicationPORT.PORT_A;
            }
            // After the per-channel loads are turned off, ConfigEload(false) is called once more
            // on port A.
            objtester.ConfigEload(false);

            #endregion
            // Port B is detached at the end, so the next orientation run starts with port B
            // attached fresh.
            m_multiPortHelper.SimulateDetach_PortB();
            return bresult;
        }
    }
}
