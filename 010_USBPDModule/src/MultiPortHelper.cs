/*
 * Drives a two-port USB Power Delivery tester through test steps on a device under test. It sets
 * the tester up as sink or source on a port, runs VBUS and VCONN load ramps that look for the
 * current where the device cuts output, checks attach, and picks VBUS samples from ADC reads.
 * Ports are chosen by setting the static PD_Controller.CommPORT before each tester call, so each
 * method leaves that static in a state the next caller inherits. Results are written into a
 * PDTestResult supplied by the caller, and exceptions inside the try blocks are logged to the
 * debug logger instead of being rethrown. When a ramp's foldback reading is out of range, the
 * verdict is built from assertion messages captured by the stream service on the shared
 * PD_TesterCommCfg.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Management;

using SelvaDex;
using AppFrameWork;
using BeltaRex;
using TestCaseHelper;
using System.IO.Ports;
using System.Diagnostics;
using System.Reflection;
using System.Security.Cryptography;



namespace USB_PDModule
{
    public partial class MultiPortHelper
    {
        #region INITIALIZATION SECTION
        /// <summary>
        /// Shared tester configuration. Its stream service message lists, WaitFor delays and VDM
        /// setup are used by every test here, and the tester and helper references below are copied
        /// from it in the constructor.
        /// </summary>
        PD_TesterCommCfg objComm = null;
        BeltaRex.PD_Controller objtester = null;
        Rev3Helper objHelper = null;

        /// <summary>
        /// ConfigEload index for the VCONN load on each port. The port B value is passed to
        /// ConfigEload by RunVCONNCeaseCurrent on non-Gen2 testers.
        /// </summary>
        public int m_iPortAVconnEloadIndex = 2;
        public int m_iPortBVconnEloadIndex = 4;

        public int iVbusVoltClmn = 5, iVbusCrntClmn = 6, iVconnVoltClmn = 7, iVconnCrntClmn = 8, iVbusRsltClmn = 9, iVconnRsltClmn = 10;

        /// <summary>
        /// Lower VCONN cease limits in amps. RunVCONNCeaseCurrent multiplies them by 1.05 to get
        /// the pass floor, so 0.3 A becomes 0.315 A.
        /// </summary>
        public double Ivconn_min_portA = 0.3;
        public double Ivconn_min_portB = 0.3;

        public string PortAVBUSLabelName = "Port A VBUS (V)";
        public string PortAVCONNLabelName = "Port A VCONN (V)";
        public string PortBVBUSLabelName = "Port B VBUS (V)";
        public string PortBVCONNLabelName = "Port B VCONN (V)";

        public int P1VBUSFRAMADC = 0, P1CC1FRAMADC = 0, P1CC2FRAMADC = 0;
        public int P2VBUSFRAMADC = 0, P2CC1FRAMADC = 0, P2CC2FRAMADC = 0;
        public double P1VBUSImpedanceInMilliOhm = 0d, P1CC1ImpedanceInMilliOhm = 0d, P1CC2ImpedanceInMilliOhm = 0d;
        public double P2VBUSImpedanceInMilliOhm = 0d, P2CC1ImpedanceInMilliOhm = 0d, P2CC2ImpedanceInMilliOhm = 0d;
        public int ELoadCommandAssertionMsgIndex = 0;
        public double ELoadCommandAssertionTimeStamp = 0;
        public double ConfiguredEload = 0;
        /// <summary>
        /// Copied from ModuleHelper when the instance is created, so later changes to
        /// ModuleHelper.Enable_Ra or TBT_EloadDuration are not seen by an existing instance.
        /// </summary>
        public bool EnableRa = ModuleHelper.Enable_Ra;
        public int eLoadDuration = ModuleHelper.TBT_EloadDuration;

        /// <summary>
        /// When true, Simulate_PDC_Port puts VCONN on CC2 and the VCONN load output on CC1. It is
        /// reset to false at the end of a run that completes without exception, so it has to be set
        /// again before each call that needs it.
        /// </summary>
        public bool isCC1Raflip = false;
        /// <summary>
        /// Tester supply voltage used by Simulate_PDC_Port. Above 4.5 V it is set before attach
        /// through SetTesterPDCVoltage. Below 4.5 V it is applied after attach as the VBUS voltage.
        /// Exactly 4.5 V triggers neither call.
        /// </summary>
        public double dPDCVolt = 5;

        DMMCommand dmmCmd_1 = null;
        DMMCommand dmmCmd_2 = null;
        #endregion INITIALIZATION SECTION

        #region CONSTRUCTOR SECTION
        /// <summary>
        /// If objcm is null, the resulting exception is logged and the tester references stay null,
        /// so tester calls in the other methods will throw.
        /// </summary>
        public MultiPortHelper(SelvaDex.USBPDDeviceType devtype, PD_TesterCommCfg objcm)
        {
            try
            {
                objComm = objcm;
                objtester = objComm.objTester;
                objHelper = objComm.objHelper;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TBTClassFactory-> TBTClassFactory()" + ex, DebLogIdentifier.Category3);
            }
        }
        #endregion CONSTRUCTOR SECTION

        #region SIMULATE PD-CONTROLLER
        /// <summary>
        /// Takes one port through detach, mode setup, a request or source capabilities, optional
        /// stream service start, Ra/VDM or discovery identity setup, an optional VCONN load, and
        /// attach followed by an 8 s settle. For port 2, calls are sent on CommPORT Port1. For port
        /// 1, CommPORT keeps its current value until the stream setup, and the tester is also set
        /// to TypeA before the mode is applied. Whatever the port, the method finishes on Port0.
        /// </summary>
        public void Simulate_PDC_Port(string testname, List<LSADC_Channel> ADCcnlList, PsTestSelection PDO = null, ControllerConfigEnum testermode = ControllerConfigEnum.SNK, bool EnQD = false
            , int port = 1, bool EnableVCONN= false)
        {
            try
            {
                if (port == 2)
                {
                    PD_Controller.CommPORT = CommunicationPORT.Port1;
                }


                #region TESTER TO SOURCE MODE
                // Detaching first means the mode and capability changes below are applied while no
                // contract is active. WaitFor separates the configuration steps.
                objtester.SetControllerConfiguration(ControllerConfigEnum.Detach);
                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(DateTime.Now.ToLongTimeString() + ": port: (" + port.ToString() + ") DUT is detached.", 0));
                objComm.WaitFor(10);
                
                if (port == 1) objtester.SetControllerConfiguration(ControllerConfigEnum.TypeA);
                                
                objComm.WaitFor(20);
                objtester.SetControllerConfiguration(testermode);
                #endregion

                objComm.WaitFor(50);
                #region SET SOURCE CAPABILITIES
                // A Request is sent only in SNK mode and only when a PDO is given. PsIndex + 1 is
                // sent as the object position, together with that port's giveback and capability
                // mismatch flags. In every other case the tester is loaded with a fixed set of
                // source capabilities.
                if (PDO != null && testermode == ControllerConfigEnum.SNK)
                {
                    if (port == 1)
                        objtester.RequestPacketSetting(USbRegCode.HOSTREQUEST, (UInt32)PDO.PsIndex + 1, PDO.Current, PDO.Current, ModuleHelper.EnableGivebackflagPortA, ModuleHelper.EnableCapMismatchPortA);
                    else
                        objtester.RequestPacketSetting(USbRegCode.HOSTREQUEST, (UInt32)PDO.PsIndex + 1, PDO.Current, PDO.Current, ModuleHelper.EnableGivebackflagPortB,
                            ModuleHelper.EnableCapMismatchPortB);
                }
                else
                    objtester.SetSourceCapabilities(2, 5, 3, 9, 3, 0.00, 0.00); // testing purpose.
                #endregion SET SOURCE CAPABILITIES

                objComm.WaitFor(50);
                #region START COMMUNICATION SERVICE
                // The stream service is started on Port0 even for a port 2 test. Afterwards
                // CommPORT is switched to Port1 whatever the port argument is, and the 1 s wait
                // comes before that switch.
                if (ADCcnlList != null)
                {
                    PD_Controller.CommPORT = CommunicationPORT.Port0;
                    LSADC_Configuration ADCConfigdata = new LSADC_Configuration();
                    ADCConfigdata.PortB_Channels.AddRange(ADCcnlList);                    
                 
                    objComm.Start_Service(testname, ADCcnlList, EnQD);
                                                      
                    objComm.WaitFor(1000);
                    PD_Controller.CommPORT = CommunicationPORT.Port1;
                }
                #endregion

                #region CONFIG Ra
                // With Ra enabled for port 2, VCONN goes on CC1, or on CC2 when flipped, and the
                // tester is set to answer Discover Identity on SOP_P and on all SOP types with the
                // five fixed words as its data objects. Without it, the tester is set to
                // DiscoveryIdentity.
                if (ModuleHelper.Enable_Ra_Port2)
                {
                    if (isCC1Raflip)
                        objtester.SetControllerConfiguration(ControllerConfigEnum.CC2Vconn);
                    else
                        objtester.SetControllerConfiguration(ControllerConfigEnum.CC1Vconn);

                    List<uint> pdoList = new List<uint>();
                    pdoList.Add(0xFF00_8041);
                    pdoList.Add(0x5800_0000);
                    pdoList.Add(0x0000_0000);
                    pdoList.Add(0x0003_0000);
                    pdoList.Add(0x0008_2E42);

                    objComm.configvdm = new ConfigVDMonPDC();
                    objComm.configvdm.bconfigDiscIDSOP_P = true;
                    objComm.configvdm.bEnAllSOP = true;
                    objComm.configvdm.DiscIDPDOlst.AddRange(pdoList);
                    objComm.ConfigureVDM_PDC(true);
                    FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(DateTime.Now.ToLongTimeString() + ": Enabled Ra.", 0));
                }
                else
                    objtester.SetControllerConfiguration(ControllerConfigEnum.DiscoveryIdentity); 
                #endregion

                // Enables load 4 at 0 A on CC1 when flipped and on CC2 otherwise. This is the
                // opposite pin from the Vconn configuration chosen above.
                if (EnableVCONN)
                {
                    if (isCC1Raflip)
                        objtester.ConfigEload(4, 0.0, true, 0, false, 100, VCONNLoading.OutputOnCC1);
                    else
                        objtester.ConfigEload(4, 0.0, true, 0, false, 100, VCONNLoading.OutputOnCC2);
                    objComm.WaitFor(100);
                }



                #region TESTER SOURCE ON
                if (dPDCVolt > 4.5)
                    objtester.SetTesterPDCVoltage(true, dPDCVolt);
                
                objtester.SetControllerConfiguration(ControllerConfigEnum.Attach);
                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject(DateTime.Now.ToLongTimeString() + ": port: (" + port.ToString() + ") DUT is Attached.", 0));
                // Attach is followed by an 8 s wait before any VBUS voltage change and before
                // returning to the caller's checks.
                objComm.WaitFor(8000);
                #endregion

                // Below 4.5 V, VBUS is lowered only after the contract, using the Gen2-specific
                // call on Gen2 hosts.
                if (dPDCVolt < 4.5)
                {
                    if (FWAppObj.FWHost.ApplicationType == AppType.Gen2)
                        objtester.SetTesterVBUSVoltageForGen2(0, dPDCVolt, 12, 0, 0, 0, 0);
                    else
                        objtester.SetTesterVBUSVoltage(0, dPDCVolt, 12);
                }


                // Leaves CommPORT on Port0 and clears the flip for the next caller. Both steps are
                // skipped if an exception occurs earlier.
                isCC1Raflip = false;
                PD_Controller.CommPORT = CommunicationPORT.Port0;
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TBTPwrtesting-> TBT_5_2_Power_Capacity_for_Host()" + ex, DebLogIdentifier.Category3);
            }
        }

        #endregion

        #region RUN VBUS Ceasing Current TEST
        /// <summary>
        /// Ramps a VBUS load up from just below the PDO current and judges where the device cut the
        /// current. More than 2 × Ipdo fails. At least 0.95 × Ipdo passes. Below that, the ADC is
        /// checked to tell a device cut from a tester that never reached the load. Load 1 on Port0
        /// is always disabled first. For port 2 the method then switches to Port1 and uses load 3
        /// and the port B ADC channel.
        /// </summary>
        public void RunVBUSCeaseCurrent(ref PDTestResult valTestResult, PsTestSelection srcPdo,int portNo)
        {
            // Initial Load.
            int PortLoadNumber = 1;
            try
            {
                // Example with a 3 A PDO: the ramp starts at 2.75 A, the step is (3 + 1.25) mA =
                // 4.25 mA, which is raised to 8 mA below, and the end point is 6.25 A. Any PDO
                // current under 8.75 A gets the 8 mA step. Below 0.25 A the start is clamped to 0
                // A.
                double ediftCrnt = 0.25;  
                double iIoC = srcPdo.Current - ediftCrnt;
                if (iIoC < 0.0) iIoC = 0.0;

                double n_greaterthan_clcof_Crnt = 2 * srcPdo.Current + 1 - iIoC;
                double eldmCrnt = n_greaterthan_clcof_Crnt / 1000.0;

                if (eldmCrnt < 0.01) eldmCrnt = 0.008;

                LSADC_Channel portvbusCrntAdc = LSADC_Channel.PortA_VBUS_C;

                PD_Controller.CommPORT = CommunicationPORT.Port0;
                objtester.ConfigEload(PortLoadNumber, 0.0, true, 0, false, 100, VCONNLoading.Disable);
                if (portNo == 2)
                {
                    PD_Controller.CommPORT = CommunicationPORT.Port1;
                    portvbusCrntAdc = LSADC_Channel.PortB_VBUS_C;
                    PortLoadNumber = 3;
                }

                // Messages already in the assertion list are counted before the ramp, so the
                // GetRange calls below take only assertions added by this ramp.
                int eload_AssertCnt = objComm.m_StrmSrv.GetAssertionMsgs.Count;
                if (portNo == 2)
                    eload_AssertCnt = objComm.m_StrmSrv.GetAssertionMsgs_PortB.Count;

                if (FWAppObj.FWHost.ApplicationType == AppType.Gen2)
                {
                    C2EloadInd eloadIndex = C2EloadInd.VBUSA;
                    if (portNo == 2)
                        eloadIndex = C2EloadInd.VBUSB;

                    objtester.ConfigLoadUptoCurrentFoldbackInGen2(eloadIndex, iIoC * 1000, (int)(eldmCrnt * 1000), (2 * srcPdo.Current + ediftCrnt) * 1000.0, 4000, 100, EloadMode.DYNAMIC, 1);
                }
                else
                    objtester.ConfigLoadUptoCurrentFoldback(iIoC * 1000, (int)(eldmCrnt * 1000), (2 * srcPdo.Current + ediftCrnt) * 1000.0, 4000, 100, EloadMode.DYNAMIC, 1);

                objComm.VerifyIfFwConfigurationExecuted(200);
                double dfCrt = 0.0, dfVolt = 0.0;
                double dfTos = -1.0;
                // dfCrt is the current used as the cut point in the verdict below. The 5 s wait
                // gives the ramp's assertions time to reach the stream lists before they are
                // collected.
                objtester.ReadFoldbackCurrent(out dfCrt, out dfVolt, out dfTos);
                objComm.WaitFor(5000);

                List<PDMessage> eloadRspCollec = new List<PDMessage>();

                #region GET eLoad RESPONSE.

                if (portNo == 1)
                    eloadRspCollec.AddRange(objComm.m_StrmSrv.GetAssertionMsgs.GetRange(eload_AssertCnt, objComm.m_StrmSrv.GetAssertionMsgs.Count - eload_AssertCnt));
                else if (portNo == 2)
                    eloadRspCollec.AddRange(objComm.m_StrmSrv.GetAssertionMsgs_PortB.GetRange(eload_AssertCnt, objComm.m_StrmSrv.GetAssertionMsgs_PortB.Count - eload_AssertCnt));

                #endregion

                // Example with Ipdo = 3 A: above 6 A fails, 2.85 A to 6 A passes directly, and
                // below 2.85 A the verdict is built from the assertion timestamp and the ADC
                // average.
                double pass_greaterthan_lmtn = srcPdo.Current * 0.95;
                if (dfCrt > 2 * srcPdo.Current)
                {
                    valTestResult.UpdateTestResult(TestResult.FAIL);
                    valTestResult.UpdateTestDesc("Measured current: " + dfCrt.ToString("#.#####") + " A, [Spec Limit(2*Ipdo) : " + (2 * srcPdo.Current).ToString("#0.#####") + "A]", -1);

                }
                else if (dfCrt < pass_greaterthan_lmtn)
                {
                    double eldCurt = 0.0;
                    // Finds the start time of the load step that led to the under-voltage write
                    // message. When no such message is found, the timestamp is -1.
                    double eldTimestamp = get_Timestampfordropvoltage(eloadRspCollec, srcPdo.Current, out eldCurt);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TBTPwrtesting-> Current1: " + eldTimestamp.ToString("#0.#####") + "s", DebLogIdentifier.Category3);
                    // Averages the port's VBUS current channel starting 0.1 s before that step. If
                    // the average is still under 0.95 × Ipdo, the result is Error, because the
                    // tester never drew enough current. Otherwise it is a pass.
                    double actCurr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)portvbusCrntAdc, eldTimestamp - 0.1, 0.001);
                    if (actCurr < pass_greaterthan_lmtn)
                    {
                        valTestResult.UpdateTestResult(TestResult.ERROR);
                        valTestResult.UpdateTestDesc("Tester could not increased current, Tester current :" + actCurr.ToString("#0.#####") + " A.", -1);
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.PASS);
                        valTestResult.UpdateTestDesc("DUT ceased the current at :" + actCurr.ToString("#0.#####") + " A, [Spec Limit(2*Ipdo) : " + (2 * srcPdo.Current).ToString("#0.#####") + "A]", -1);
                    }
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.PASS);
                    valTestResult.UpdateTestDesc("DUT ceased the current at :" + dfCrt.ToString("#0.#####") + " A, [Spec Limit(2*Ipdo) : " + (2 * srcPdo.Current).ToString("#0.#####") + "A]", -1);
                }

                objtester.ConfigEload(PortLoadNumber, 0.0, true, 0, false, 100, VCONNLoading.Disable);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TBTPwrtesting-> TBT_5_3_Current_Limit_VBUS()" + ex, DebLogIdentifier.Category3);
            }

            // Disables the load again after the try block, so it is switched off even when the
            // test throws. On the normal path this repeats the disable at the end of the try.
            objtester.ConfigEload(PortLoadNumber, 0.0, true, 0, false, 100, VCONNLoading.Disable);
        }
        #endregion RUN VBUS Ceasing Current TEST

        #region VCONN Cease Current (SOP) TEST RUN
        /// <summary>
        /// Any portNo other than 1 is handled as port B. isCC1Ra selects the CC1 load output and
        /// the _C current channel. Otherwise the CC2 output and the _A channel are used. Port A
        /// uses the VCONNA index as its load number on every tester type, while port B uses VCONNB
        /// on Gen2 and m_iPortBVconnEloadIndex on other testers.
        /// </summary>
        public void RunVCONNCeaseCurrent(ref PDTestResult valTestResult, int portNo, bool isCC1Ra)
        {
            try
            {
                VCONNLoading rlv_lod = VCONNLoading.OutputOnCC1;
                LSADC_Channel vconn_CrntAdc = LSADC_Channel.PortA_VCon_C;
                CommunicationPORT tvalCnt = CommunicationPORT.Port0;
                C2EloadInd gn2eLodInd = C2EloadInd.VCONNA;

                if (portNo == 1)
                {
                    PD_Controller.CommPORT = tvalCnt;
                    // TYPEC Vconn loader is on channel 2
                    //CCOutput = 1: Output at CC1. 
                    //CCOutput = 2: Output at CC2.

                    if (isCC1Ra)
                        objtester.ConfigEload((int)gn2eLodInd, 0.0, true, 0, false, 100, rlv_lod);
                    else
                    {
                        vconn_CrntAdc = LSADC_Channel.PortA_VCon_A;
                        rlv_lod = VCONNLoading.OutputOnCC2;
                        objtester.ConfigEload((int)gn2eLodInd, 0.0, true, 0, false, 100, rlv_lod);
                    }
                }
                else
                {
                    vconn_CrntAdc = LSADC_Channel.PortB_VCON_C;
                    tvalCnt = CommunicationPORT.Port1;
                    PD_Controller.CommPORT = tvalCnt;
                    gn2eLodInd = C2EloadInd.VCONNB;

                    if (FWAppObj.FWHost.ApplicationType == AppType.Gen2)
                    {
                        if (isCC1Ra)
                            objtester.ConfigEload((int)gn2eLodInd, 0.0, true, 0, false, 100, rlv_lod);
                        else
                        {
                            vconn_CrntAdc = LSADC_Channel.PortB_VCON_A;
                            rlv_lod = VCONNLoading.OutputOnCC2;
                            objtester.ConfigEload((int)gn2eLodInd, 0.0, true, 0, false, 100, rlv_lod);
                        }
                    }
                    else
                    {
                        // TYPEC Vconn loader is on channel 4
                        if (isCC1Ra)
                            objtester.ConfigEload(m_iPortBVconnEloadIndex, 0.0, true, 0, false, 100, rlv_lod);
                        else
                        {
                            vconn_CrntAdc = LSADC_Channel.PortB_VCON_A;
                            rlv_lod = VCONNLoading.OutputOnCC2;
                            objtester.ConfigEload(m_iPortBVconnEloadIndex, 0.0, true, 0, false, 100, rlv_lod);
                        }
                    }
                }

                if (FWAppObj.FWHost.ApplicationType == AppType.Gen2)
                {
                    gn2eLodInd = C2EloadInd.VCONNA;
                    if (portNo == 2)
                        gn2eLodInd = C2EloadInd.VCONNB;

                    // Same ramp as the non-Gen2 branch: start at 250 mA, 10 mA steps every 1000
                    // ms, 3000 ms timeout.
                    objtester.ConfigLoadUptoCurrentFoldbackInGen2(gn2eLodInd, 250, 10, 1000, 3000, 100, EloadMode.DYNAMIC, 0, false, rlv_lod, 0, 0, 50);
                }
                else
                {
                    UInt16 uiStart_Current = 250;     // THIS IS IN MILLI AMPARE
                    UInt16 uiStep_Current = 10;       // THIS IS IN MILLI AMPARE
                    UInt16 uiStep_Time = 1000;         // THIS IS IN MILLI SECOND.
                    UInt16 uiLoad_TimeOut = 3000;      // THIS IS IN MILLI SECOND.
                    objtester.ConfigLoadUptoCurrentFoldback(uiStart_Current, uiStep_Current, uiStep_Time, uiLoad_TimeOut, 100, EloadMode.DYNAMIC, 0, false, rlv_lod, 0, 0, 50);
                }

                objComm.VerifyIfFwConfigurationExecuted(200);
                double dVoltFb = 0.0, dCurrentFb = 0.0;
                double dTimeOutFb = -1.0;
                objtester.ReadFoldbackCurrent(out dCurrentFb, out dVoltFb, out dTimeOutFb);

                // The pass window is 1.05 × Ivconn_min up to 0.9 A. With the default 0.3 A that is
                // 0.315 A to 0.9 A.
                double vcMinLimit = Ivconn_min_portA * 1.05;
                if (portNo == 2)
                    vcMinLimit = Ivconn_min_portB * 1.05;

                // If the foldback reading falls outside the window, the reading is not used
                // directly. After the wait, the current at the eLoad assertion time is measured
                // instead.
                if (dCurrentFb < vcMinLimit || dCurrentFb > 0.9) // 5% Higher than ceasing limit.
                {
                    objComm.WaitFor(20000); // DE-LAY INTRODUCED TO GET ELOAD ASSERTION. BCZ, SINCE IT IS NOT A PD_EVENT. IT WILL TAKE SOMETIME FOR MSG TO ARRIVE.
                    PDMessage vcEloadAsrtLst = null;
                    if (portNo == 1)
                    {
                        // Takes the second most recent assertion that has a configured load above
                        // zero from the port's list.
                        vcEloadAsrtLst = GetEloadAssertion(objComm.m_StrmSrv.GetAssertionMsgs);
                    }
                    else
                    {
                        vcEloadAsrtLst = GetEloadAssertion(objComm.m_StrmSrv.GetAssertionMsgs_PortB);
                    }

                    if (vcEloadAsrtLst != null)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "VCONN cease current assertion start time :" + vcEloadAsrtLst.dStartTime, DebLogIdentifier.Category3);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "VCONN cease current assertion stop time :" + vcEloadAsrtLst.dStopTime, DebLogIdentifier.Category3);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "VCONN cease current assertion Global index :" + vcEloadAsrtLst.ActualGlobalIndex, DebLogIdentifier.Category3);

                        double timestamp = 0.0;
                        double volt_Meas = 0.0;
                        // Averages the VCONN current channel from the assertion start time. The
                        // absolute value makes the sign of the sensed current irrelevant to the
                        // limits below.
                        double crnt_Meas = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)vconn_CrntAdc, vcEloadAsrtLst.dStartTime, 0.01, out timestamp, out volt_Meas);

                        crnt_Meas = Math.Abs(crnt_Meas);

                        // Above 0.9 A, or between 0.1 A and the floor, fails. Under 0.1 A is an
                        // Error, because the tester never loaded VCONN. Otherwise it passes. With
                        // a 0.315 A floor: 0.2 A fails, 0.05 A is an Error, and 0.5 A passes.
                        if (crnt_Meas > 0.9 || (crnt_Meas >= 0.1 && crnt_Meas < vcMinLimit))
                        {
                            valTestResult.UpdateTestResult(TestResult.FAIL);
                            valTestResult.UpdateTestDesc(OriginType.DUT.DeclaredName() + " ceased the VCONN current at :" + crnt_Meas.ToString("#0.#####") + "A Spec Limit [" + vcMinLimit.ToString()
                                + "  ~900mA] VCONN. Measured at " + vcEloadAsrtLst.dStartTime, -1);
                        }
                        else if (crnt_Meas < 0.1)
                        {
                            valTestResult.UpdateTestResult(TestResult.ERROR);
                            valTestResult.UpdateTestDesc(OriginType.TESTER.DeclaredName() + " could not increase VCONN e-Load. Measured VCONN is :" + crnt_Meas.ToString("#0.#####") + " A at " + vcEloadAsrtLst.dStartTime, -1);

                        }
                        else
                        {
                            valTestResult.UpdateTestResult(TestResult.PASS);
                            valTestResult.UpdateTestDesc(OriginType.DUT.DeclaredName() + " ceased the VCONN current at :" + crnt_Meas.ToString("#0.#####") + " A :Spec Limit["
                                + vcMinLimit.ToString() + "  ~ 900mA].  Measured at " + vcEloadAsrtLst.dStartTime, -1);
                        }
                        valTestResult.MapPacketDetails(vcEloadAsrtLst);
                    }
                    else
                    {
                        // With no usable assertion the result is Error, and the assertion counts
                        // for both ports are logged for diagnosis.
                        valTestResult.UpdateTestResult(TestResult.ERROR);
                        valTestResult.UpdateTestDesc(OriginType.TESTER.DeclaredName() + " could not increase VCONN e-Load.", -1);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("portNo-{0},Assertions count P1-{1},Assertions count P2-{2}",
                        portNo, objComm.m_StrmSrv.GetAssertionMsgs.Count, objComm.m_StrmSrv.GetAssertionMsgs_PortB.Count), DebLogIdentifier.Category3);
                    }
                }
                else
                {
                    // This branch already has dCurrentFb at or above vcMinLimit, so it can be
                    // under 0.25 A only when that port's Ivconn_min is below about 0.238 A. In
                    // that case the floor is forced to 0.315 A, and the check below fails the
                    // reading.
                    if (dCurrentFb < 0.25)
                    {
                        vcMinLimit = 0.315;
                    }

                    if (dCurrentFb < vcMinLimit || dCurrentFb > 0.9)
                    {
                        valTestResult.UpdateTestResult(TestResult.FAIL);
                    }
                    else
                    {
                        valTestResult.UpdateTestResult(TestResult.PASS);
                    }
                    valTestResult.UpdateTestDesc(OriginType.DUT.DeclaredName() + " ceased the VCONN current at :" + dCurrentFb.ToString("#0.#####") + " A :Spec Limit[" +
                        vcMinLimit.ToString() + " ~ 900mA].", -1);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("dCur-{0},dVolt-{1},dTimeout-{2},vcMinLimit-{3}", dCurrentFb, dVoltFb, dTimeOutFb, vcMinLimit), DebLogIdentifier.Category3);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Category3);
            }
        }
        #endregion

        #region SUPPORTED FUNCTIONS
        /// <summary>
        /// Scans the list from the end and returns the second message found with
        /// EloadConfiguredLoad above zero. For example, with loads [0, 0.3, 0, 0.5, 0.6], 0.6 is
        /// counted first and the 0.5 message is returned. It returns null when fewer than two such
        /// messages exist or when the list is null, since that exception is caught.
        /// </summary>
        private PDMessage GetEloadAssertion(List<PDMessage> assertionMsgCollec)
        {
            PDMessage eloadAssertionPkt = null;
            try
            {
                int assertCnt = 0;
                int totalCnt = assertionMsgCollec.Count;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Assertion Message count:" + totalCnt, DebLogIdentifier.Category3);
                for (int ii = assertionMsgCollec.Count - 1; ii >= 0; ii--)
                {
                    PDMessage assertStpCur = assertionMsgCollec[ii];
                    if (assertStpCur.EloadConfiguredLoad > 0)
                    {
                        if (assertCnt > 0)
                        {
                            eloadAssertionPkt = assertStpCur;
                            break;
                        }
                        assertCnt++;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Category3);
            }
            return eloadAssertionPkt;
        }

        /// <summary>
        /// Walks backward from the last message for an Unknown message with secondary type
        /// pd_write_voltage_under_fault. Index 0 is never examined. Returns the start time of the
        /// load step tied to that message, or -1 if none matches. configuredCur is set only when a
        /// step with a load of at least pdoCur, or the matched message's own load, is used. It
        /// stays 0 on the fallback paths.
        /// </summary>
        public double get_Timestampfordropvoltage(List<PDMessage> pdMsgCollec, double pdoCur, out double configuredCur)
        {
            Double timestamp = -1;
            configuredCur = 0;
            int ii = pdMsgCollec.Count - 1;
            while (ii > 0)
            {
                if (pdMsgCollec[ii].msgType == MsgType.Unknown && pdMsgCollec[ii].msgTypeSec == MsgTypeSec.pd_write_voltage_under_fault)
                {
                    double fCurr = pdMsgCollec[ii].EloadConfiguredLoad;
                    // If the matched message configured under 0.25 A, the load that caused the
                    // drop is looked for in up to three earlier messages. Example with pdoCur 3:
                    // the fault message loads 0.1 and the message before it loads 3.1 at t=1.0, so
                    // the method returns 1.0 with configuredCur 3.1.
                    if (fCurr < 0.25)
                    {
                        if (pdMsgCollec.Count > (ii - 1))
                        {
                            timestamp = pdMsgCollec[ii - 1].dStartTime;
                            fCurr = pdMsgCollec[ii - 1].EloadConfiguredLoad;
                            // If the previous message also loaded under 0.25 A, the scan moves one
                            // message back and continues. The continue skips the decrement at the
                            // loop end, so it steps exactly one.
                            if (fCurr < 0.25)
                            {
                                ii--;
                                continue;
                            }

                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TBTPwrtesting-> Current1: " + fCurr.ToString("#0.#####") + "A", DebLogIdentifier.Category3);
                            if (fCurr >= pdoCur)
                            {
                                timestamp = pdMsgCollec[ii - 1].dStartTime;
                                configuredCur = fCurr;
                                break;
                            }

                            if (ii > 1)
                            {
                                timestamp = pdMsgCollec[ii - 2].dStartTime;
                                fCurr = pdMsgCollec[ii - 2].EloadConfiguredLoad;
                                if (fCurr >= pdoCur)
                                {
                                    configuredCur = fCurr;
                                    break;
                                }

                                // If neither of the two earlier messages reaches pdoCur, the start
                                // time three messages back is returned when that message exists,
                                // otherwise the one two back. The scan then stops.
                                if (ii > 2)
                                {
                                    timestamp = pdMsgCollec[ii - 3].dStartTime;
                                    fCurr = pdMsgCollec[ii - 3].EloadConfiguredLoad;
                                }
                                break;
                            }
                        }
                    }
                    else
                    {
                        // When the matched message itself loaded at least 0.25 A, its own start
                        // time is returned.
                        configuredCur = Math.Max(fCurr, configuredCur);
                        double actCur = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.PortA_VBUS_C, pdMsgCollec[ii].dStartTime, 0.001);
                        timestamp = pdMsgCollec[ii].dStartTime;
                        break;
                    }

                }
                ii--;
            }
            return timestamp;
        }

        #endregion SUPPORTED FUNCTIONS

        #region SUPPORTED FUNCTIONS
        /// <summary>
        /// Isteatersource selects SRC instead of SNK for the check. When no list is given, the
        /// port's CC line messages from the stream service are used. For port 2, the check runs
        /// only if ModuleHelper.TbtPortNo is at least 2, and otherwise the method returns true
        /// without checking. Any port other than 1 or 2 returns false.
        /// </summary>
        public bool Validate_DUT_Attach(PDTestResult testObj, int port = 1, bool Isteatersource = false,List<PDMessage> msglist = null)
        {
            bool devAtt = false;
            try
            {
                ControllerConfigEnum cfg = ControllerConfigEnum.SNK;
                if (Isteatersource)
                    cfg = ControllerConfigEnum.SRC;

                if (port == 1)
                {
                    if (msglist == null)
                    {
                        msglist = new List<PDMessage>();
                        msglist = objComm.m_StrmSrv.GetCCLineMsg;
                    }
                    // Validate_PDC_Tester writes its verdict into testObj, and this method only
                    // reads testObj.TestResult to decide attach.
                    Validate_PDC_Tester(testObj, msglist, cfg);

                    if (testObj.TestResult == TestResult.PASS)
                    {
                        devAtt = true;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, DateTime.Now.ToLongTimeString() + ": Tester Established PD-Contract.", DebLogIdentifier.Category3);
                    }
                    else
                    {
                        devAtt = false;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, DateTime.Now.ToLongTimeString() + ": Tester Failed to Establish PD-Contract.", DebLogIdentifier.Category3);
                    }
                }
                else if (port == 2)
                {
                    if (msglist == null)
                    {
                        msglist = new List<PDMessage>();
                        msglist = objComm.m_StrmSrv.GetCCLineMsg_PortB;
                    }
                    if ((int)ModuleHelper.TbtPortNo >= 2)
                    {
                        Validate_PDC_Tester(testObj, msglist, cfg);

                        if (testObj.TestResult == TestResult.PASS)
                        {
                            devAtt = true;
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, DateTime.Now.ToLongTimeString() + ": Tester Established PD-Contract.", DebLogIdentifier.Category3);
                        }
                        else
                        {
                            devAtt = false;
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, DateTime.Now.ToLongTimeString() + ": Tester Failed to Establish PD-Contract.", DebLogIdentifier.Category3);
                        }
                    }
                    else
                        devAtt = true;
                }
            }
            catch (Exception ex)
            {
                devAtt = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TBTPwrtesting-> Validate_DUT_Attach()" + ex, DebLogIdentifier.Category3);
            }
            return devAtt;
        }

        /// <summary>
        /// Returns the CC line messages from objComm.m_PrevMsgind to the end, from the port A list
        /// for port 1 and from the port B list for any other value. Both ports use the same start
        /// index. If GetRange throws, for example when the index is past the list count, the
        /// exception is logged and an empty list is returned.
        /// </summary>
        public List<PDMessage> GetUpdatedMsgList(int port)
        {
            List<PDMessage> updatedMsgs = null;
            try
            {
                updatedMsgs = new List<PDMessage>();
                updatedMsgs.Clear();
                if (port == 1)
                    updatedMsgs = objComm.m_StrmSrv.GetCCLineMsg.GetRange(objComm.m_PrevMsgind, objComm.m_StrmSrv.GetCCLineMsg.Count - objComm.m_PrevMsgind);
                else
                    updatedMsgs = objComm.m_StrmSrv.GetCCLineMsg_PortB.GetRange(objComm.m_PrevMsgind, objComm.m_StrmSrv.GetCCLineMsg_PortB.Count - objComm.m_PrevMsgind);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TBTPwrtesting-> GetUpdatedMsgList()" + ex, DebLogIdentifier.Category3);
            }
            return updatedMsgs;
        }

        /// <summary>
        /// Takes the port A VBUS voltage and current entries from an ADC read. If a channel appears
        /// more than once, the last entry wins, and a missing channel leaves its outputs at 0. The
        /// current min and max come from the dminVolt and dmaxVolt fields of the current entry. A
        /// null list is caught and leaves every output at 0.
        /// </summary>
        public void ReadVBUSVoltageCrnt_PortA(List<LSADC_DataRead> dataread, out double dvoltADC,
           out double dCurrentADC, out double dminVolt, out double dmaxVolt, out double dminCurrent, out double dmaxCurrent)
        {
            dvoltADC = 0; dCurrentADC = 0;
            UInt32 rawVoltADC = 0, rawCurrentADC = 0;
            dminVolt = 0; dmaxVolt = 0; dminCurrent = 0; dmaxCurrent = 0;
            try
            {
                for (int ii = 0; ii < dataread.Count; ii++)
                {
                    if (dataread[ii].m_Channel == LSADC_Channel.PortA_VBUS_V)
                    {
                        dvoltADC = dataread[ii].dValue;
                        rawVoltADC = dataread[ii].uiRawVal;
                        dminVolt = dataread[ii].dminVolt;
                        dmaxVolt = dataread[ii].dmaxVolt;
                    }
                    if (dataread[ii].m_Channel == LSADC_Channel.PortA_VBUS_C)
                    {
                        dCurrentADC = dataread[ii].dValue;
                        rawCurrentADC = dataread[ii].uiRawVal;
                        dminCurrent = dataread[ii].dminVolt;
                        dmaxCurrent = dataread[ii].dmaxVolt;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TBTPwrtesting-> ReadVBUSVoltageCrnt()" + ex, DebLogIdentifier.Category3);

            }
        }
        #endregion SUPPORTED FUNCTIONS
    }
}
