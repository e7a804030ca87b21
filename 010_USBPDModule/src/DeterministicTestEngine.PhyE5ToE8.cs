/*
 * Runs four USB PD physical-layer test cases, E5 through E8, each as a TD_ entry method that takes
 * a TestCaseDetails and works the tester hardware through objTester and the stream service through
 * objTstrComm. For a non-cable UUT the entry method first simulates a PD contract: DRP_SINK, UFP
 * and ADAPTER get the sink controller config and every other type gets the source config. A cable
 * UUT instead gets cable tester mode, Start_Service and Config_Cable_PreRequisites, and uses
 * SOP_PP. Each test then runs two options. Before each option it records the GetCCLineMsg count,
 * the matching Config_ method sets up that option on the tester, and the Validate_ method checks
 * only packets from that recorded index on. A DRP_SINK UUT repeats the run under a source contract
 * into a separate _DFP result. After the try block each entry method resets tester state and calls
 * Stop_Service, whether or not an exception was logged.
 */
using System;
using SelvaDex;
using NorveVo; 
using System.Net.Sockets; 
using BeltaRex;
using Microsoft.Win32;
using System.Collections.Generic; 
using System.Windows.Forms;
using System.ComponentModel;
using Newtonsoft.Json;
using System.Linq;
using System.Xml.Serialization;
using TestCaseHelper;
using AppFrameWork;
using System.Management;
using System.Security.Cryptography;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine   
    {  
        /// <summary>
        /// Entry point for E5. Unlike E6 to E8 it runs no BIST prerequisite step, and it passes a
        /// twelfth argument, binitState (false), to SimulatePDContract. Results go into the _UFP
        /// object, into the _DFP object for the DRP_SINK repeat, or straight into
        /// testObj.TestResultObject for a cable.
        /// </summary>
        public bool TD_PD_PHY_E5_Transmitter_Collision_Avoidance(TestCaseDetails testObj)
        {
            bool bRet = false;
            PDTestResult newtestDataObj = null;
            PDTestResult newtestDataObjDFP = null;

            try
            {
                // Both result objects are built up front, but the DFP one is only filled and added
                // for a DRP_SINK UUT. Their second constructor argument is 1 here and in E6 and
                // E7, while E8 passes 2 for the DFP object.
                newtestDataObj = new PDTestResult(testObj.DisplayName + "_UFP", 1);
                newtestDataObjDFP = new PDTestResult(testObj.DisplayName + "_DFP", 1);
                
                int msgCount = 0;
                ReturnStatus retStat = null;
                // SOP_PP stays only on the cable path; the non-cable branch switches to SOP before
                // any option runs.
                SOP_TYPE soptype = SOP_TYPE.SOP_PP;
                int iDelay = iPDCDelay;
                if (UUTtype != USBPDDeviceType.CABLE)
                {

                    soptype = SOP_TYPE.SOP;
                    ControllerConfigEnum config = ControllerConfigEnum.PD_SOURCE_PDC;
                    // Only DRP_SINK, UFP and ADAPTER get the sink controller config; every other
                    // non-cable type keeps PD_SOURCE_PDC.
                    if(UUTtype == USBPDDeviceType.DRP_SINK || UUTtype == USBPDDeviceType.UFP || UUTtype == USBPDDeviceType.ADAPTER)
                        config = ControllerConfigEnum.PD_SINK_PDC;
                    bool binitState = false;
                    // Initialize Source Contract
                    retStat = objTstrComm.SimulatePDContract(config, m_RpValue, null, new Configure_PDC(MsgType.SRC_CAP),
                                                                    testObj.DisplayName, false, null, true, iDelay, 10,
                                                                    false, binitState);
                    // A failed first contract skips both options and the DRP_SINK repeat. The UFP
                    // result then carries the contract's PDCtestRes and error text instead.
                    if (retStat.Status)
                    {

                        // Two passes, iOption 0 then 1. Each pass takes a fresh count first, so if
                        // 40 messages are already captured, Validate starts at index 40 and
                        // ignores traffic from the contract or from the earlier pass.
                        for (int iOption = 0; iOption < 2; iOption++)
                        {
                            msgCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;

                            Config_TD_PD_PHY_E5_Transmitter_Collision_Avoidance(soptype, iOption, testObj);
                            Validate_TD_PD_PHY_E5_Transmitter_Collision_Avoidance(newtestDataObj, soptype, msgCount);
                        }
                        // Added once, after both passes, so the outcomes of both options land in
                        // the same UFP result object.
                        testObj.TestResultObject.AddTest(newtestDataObj);

                        // A DRP_SINK UUT is tested a second time under a source contract. This
                        // call passes false in the eighth argument, where the first call passed
                        // true, and false as the last argument.
                        if (UUTtype == USBPDDeviceType.DRP_SINK)
                        {
                            config = ControllerConfigEnum.PD_SOURCE_PDC;
                            retStat = objTstrComm.SimulatePDContract(config, m_RpValue, null, new Configure_PDC(MsgType.SRC_CAP),
                                                                           testObj.DisplayName, false, null, false, iDelay, 10,
                                                                           false, false);
                            if (retStat.Status)
                            {
                                msgCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                                for (int iOption = 0; iOption < 2; iOption++)
                                {
                                     msgCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                                    Config_TD_PD_PHY_E5_Transmitter_Collision_Avoidance(soptype, iOption, testObj);
                                    Validate_TD_PD_PHY_E5_Transmitter_Collision_Avoidance(newtestDataObjDFP, soptype, msgCount);

                                }
                            }
                            else
                            {
                                // A failed second contract still adds the DFP result, now holding
                                // the failure, so the report shows both roles.
                                newtestDataObjDFP.UpdateTestResult(retStat.PDCtestRes);
                                newtestDataObjDFP.UpdateTestDesc(retStat.GetError());
                            }
                            testObj.TestResultObject.AddTest(newtestDataObjDFP);
                        }
                    }
                    else
                    {
                        newtestDataObj.UpdateTestResult(retStat.PDCtestRes);
                        newtestDataObj.UpdateTestDesc(retStat.GetError());
                        testObj.TestResultObject.AddTest(newtestDataObj);
                    }
  
                }
                else
                {
                    // Cable path: no PD contract is simulated. The tester is put in cable mode
                    // with m_dVConn, and the stream service is started on the lsadcChCable
                    // channels before the cable prerequisites are configured.
                    objTester.PrepareCableTesterMode(m_dVConn, false, true ,true);
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable, false, false, false);
                    
                    Config_Cable_PreRequisites();
                    retStat = new ReturnStatus(true);
                    retStat.Status = true;
                    soptype = SOP_TYPE.SOP_PP;
                    for (int iOption = 0; iOption < 2; iOption++)
                    {
                        msgCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        Config_TD_PD_PHY_E5_Transmitter_Collision_Avoidance(soptype, iOption, testObj);
                        // Cable results bypass the UFP and DFP objects and go directly into the
                        // test case's own result object.
                        Validate_TD_PD_PHY_E5_Transmitter_Collision_Avoidance(testObj.TestResultObject, soptype, msgCount);
                    }
                }

            }
            catch (Exception e)
            {

                
                // On an exception, BMC noise is disabled before the error is logged; the cleanup
                // after the catch disables it again on every path.
                objTester.Set_NoiseParameters(NoiseControlEnum.BMC_NOISE_DISABLE, false);
                bRet = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->TD_PD_PHY_E5_Transmitter_Collision_Avoidance() " + e);
            }
            // Cleanup runs alike on success, on contract failure and on exception: BMC noise is
            // turned off and the stream service is stopped with the test case object.
            objTester.Set_NoiseParameters(NoiseControlEnum.BMC_NOISE_DISABLE, false);
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return bRet;
        }

        
        /// <summary>
        /// Checks BIST packets captured from index iPrevInd onward with a pattern size of 1000 and
        /// records the outcome in testObj. Returns 0 after a completed check, and returns iPrevInd
        /// if Validate_BIST_Packets_SW throws; the exception is logged, not rethrown.
        /// </summary>
        public int Validate_TD_PD_PHY_E6(PDTestResult testObj, int iPrevInd, SOP_TYPE soptype)
        {
            int iCurrInd = 0;
            try
            {
                Validate_BIST_Packets_SW(iPrevInd, 1000, testObj, soptype);

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->Validate_TD_PD_PHY_E6() " + e);
                iCurrInd = iPrevInd;
            }
            return iCurrInd;
        }

        /// <summary>
        /// Applies one CC line voltage swing chosen by iOption, then sends BIST test data and reads
        /// back the captured packets. Returns null on every path.
        /// </summary>
        FwMsgGrp Config_TD_PD_PHY_E6_Receiver_Swing_Tolerance(SOP_TYPE soptype, int iOption,PDTestResult testObj)
        {
            // IsTesterCommEn is set true on entry and again after the catch, so it is true on exit
            // even if a tester call threw midway.
            objTester.IsTesterCommEn = true;
            try
            {
                // iOption 0 drives the level named CC_VOLTAGE_ABOVE_5pt8V and 1 the level named
                // CC_VOLTAGE_BELOW_PtZeroV. Any other value leaves the CC level unchanged but
                // still sends the pattern.
                if (iOption == 0)
                    objTester.CC_Line_Voltage_Swing(CC_Line_Voltage_Level.CC_VOLTAGE_ABOVE_5pt8V); // Set CC Swing To High Level
                else if (iOption == 1)
                          objTester.CC_Line_Voltage_Swing(CC_Line_Voltage_Level.CC_VOLTAGE_BELOW_PtZeroV); // Set CC Swing To Low Level


                // Uses the same value, 1000, that Validate_TD_PD_PHY_E6 passes as its pattern
                // size, so sender and validator agree.
                int pattern = 1000;

                //Send BIST Pattern
                objTstrComm.Send_BIST_TestData(RxTestEnum.BusIdleTest_NoNoise, pattern, soptype, true, true);
                // Called after sending and before the caller validates, so reading completes
                // before Validate_TD_PD_PHY_E6 scans from its saved index.
                Read_All_Packets_Dynamic_Delay();


            }
            #region test exception
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "Deterministic Test Engine-> Config_TD_PD_PHY_E4_Transmitter_Bit_Rate_and_Bit_Rate_Drift()" + e); ;
            }
            #endregion
            objTester.IsTesterCommEn = true;
            return null;

        }
        
        /// <summary>
        /// Entry point for E6. Compared with E5, it calls Initiaite_BIST_Test_Phy_Test_Prerequisite
        /// after each successful contract and before the cable loop, and it calls ResetDMA_BefPDC
        /// before the DRP_SINK source contract.
        /// </summary>
        public bool TD_PD_PHY_E6_Receiver_Swing_Tolerance(TestCaseHelper.TestCaseDetails testObj)
        {
            bool bRet = false;
            ReturnStatus retStat;
            // BISTTest is only a starting value; the non-cable branch replaces it with SOP and the
            // cable branch with SOP_PP before any option runs.
            SOP_TYPE soptype = SOP_TYPE.BISTTest;
            PDTestResult newtestDataObj = null;
            PDTestResult newtestDataObjDFP = null;
            try
            {
                int iDelay = iPDCDelay;
                newtestDataObj = new PDTestResult(testObj.DisplayName + "_UFP", 1);
                newtestDataObjDFP = new PDTestResult(testObj.DisplayName + "_DFP", 1);
                    
                ControllerConfigEnum config = ControllerConfigEnum.PD_SOURCE_PDC;
                int msgCount = 0;
                if (UUTtype != USBPDDeviceType.CABLE)
                {
                    if (UUTtype == USBPDDeviceType.DRP_SINK || UUTtype == USBPDDeviceType.UFP || UUTtype == USBPDDeviceType.ADAPTER)
                        config = ControllerConfigEnum.PD_SINK_PDC;
                    retStat = objTstrComm.SimulatePDContract(config, m_RpValue, null, new Configure_PDC(MsgType.SRC_CAP),
                                                                    testObj.DisplayName, false, null, true, iDelay, 10, false);
                    soptype = SOP_TYPE.SOP;
                    if (retStat.Status)
                    {
                        // The BIST prerequisite runs once per contract, not once per option, and
                        // takes the current IsTesterCommEn value.
                        Initiaite_BIST_Test_Phy_Test_Prerequisite(soptype, objTester.IsTesterCommEn);
                        for (int iOption = 0; iOption < 2; iOption++)
                        {
                            msgCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                            // The config's return value is ignored. Only its tester side effects
                            // matter, and the per-option msgCount bounds what Validate looks at.
                            Config_TD_PD_PHY_E6_Receiver_Swing_Tolerance(soptype, iOption, newtestDataObj);
                            Validate_TD_PD_PHY_E6(newtestDataObj, msgCount, soptype);

                        }
                        testObj.TestResultObject.AddTest(newtestDataObj);
                        if (UUTtype == USBPDDeviceType.DRP_SINK)
                        {                            
                            // ResetDMA_BefPDC runs before the second SimulatePDContract. The BIST
                            // prerequisite is issued again after that contract succeeds, rather
                            // than reused from the sink-role run.
                            ResetDMA_BefPDC();
                            config = ControllerConfigEnum.PD_SOURCE_PDC;                            
                            retStat = objTstrComm.SimulatePDContract(config, m_RpValue, null, new Configure_PDC(MsgType.SRC_CAP),
                                                                           testObj.DisplayName, false, null, false, iDelay, 10, false);
                            if (retStat.Status)
                            {
                                Initiaite_BIST_Test_Phy_Test_Prerequisite(soptype, objTester.IsTesterCommEn);
                                for (int iOption = 0; iOption < 2; iOption++)
                                {
                                    msgCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                                    Config_TD_PD_PHY_E6_Receiver_Swing_Tolerance(soptype, iOption, newtestDataObjDFP);
                                    Validate_TD_PD_PHY_E6(newtestDataObjDFP, msgCount, soptype);

                                }
                            }
                            else
                            {
                                newtestDataObjDFP.UpdateTestResult(retStat.PDCtestRes);
                                newtestDataObjDFP.UpdateTestDesc(retStat.GetError());
                            }
                            testObj.TestResultObject.AddTest(newtestDataObjDFP);
                        }
                    }
                    else
                    {
                        newtestDataObj.UpdateTestResult(retStat.PDCtestRes);
                        newtestDataObj.UpdateTestDesc(retStat.GetError());
                        testObj.TestResultObject.AddTest(newtestDataObj);
                    }

                }
                else
                {
                    objTester.PrepareCableTesterMode(m_dVConn, false, true,true);
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable, false, false, false);
                    Config_Cable_PreRequisites();
                    retStat = new ReturnStatus(true);
                    retStat.Status = true;

                    soptype = SOP_TYPE.SOP_PP;
                    Initiaite_BIST_Test_Phy_Test_Prerequisite(soptype, objTester.IsTesterCommEn);
                    // As in the other cable loops, msgCount is refreshed before each option so
                    // validation starts after the packets already captured.
                    for (int iOption = 0; iOption < 2; iOption++)
                    {
                        msgCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        // On the cable path, testObj.TestResultObject is passed to both the config
                        // and the validator.
                        Config_TD_PD_PHY_E6_Receiver_Swing_Tolerance(soptype, iOption, testObj.TestResultObject);
                        Validate_TD_PD_PHY_E6(testObj.TestResultObject, msgCount, soptype);

                    }
                }

            }
            catch (Exception e)
            {
                bRet = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->TD_PD_PHY_E6_Receiver_Swing_Tolerance() " + e);
            }
            // Cleanup on every path: the communication flag is set true, the CC swing returns to
            // the level named CC_VOLTAGE_ABOVE_1pt3V_BELOW_2pt6V (undoing either option's swing),
            // the service stops, and BIST delay detection is configured with 0 and false.
            objTester.IsTesterCommEn = true;
            objTester.CC_Line_Voltage_Swing(CC_Line_Voltage_Level.CC_VOLTAGE_ABOVE_1pt3V_BELOW_2pt6V);
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            objTstrComm.objTester.ConfigureBISTDelayDet(0, false);
            return bRet;


        }

        /// <summary>
        /// Applies one BMC noise setting chosen by iOption, sends BIST test data with pattern 1000
        /// and reads the packets back, leaving validation to the caller. This Send_BIST_TestData
        /// call passes three arguments, where the E6 config adds two true flags.
        /// </summary>
        public void Config_TD_PD_PHY_E7_Receiver_Bit_Rate_Deviation_Tolerance(int iOption, SOP_TYPE soptype)
        {            
            objTester.IsTesterCommEn = true;
            try
            {
              
                //Configure BIST Pattern message and send it.
                if (iOption == 0)
                    objTester.Set_NoiseParameters(NoiseControlEnum.BMC_NOISE_ZERO_Transitions_Per_UI, false); //Transmits BIST Messages with zero noise
                else if (iOption == 1)
                    objTester.Set_NoiseParameters(NoiseControlEnum.BMC_NOISE_2pt5_Transitions_Per_UI, false); // Transmits BIST Messages with almost zero noise


                int pattern = 1000;

               
                objTstrComm.Send_BIST_TestData(RxTestEnum.BusIdleTest_NoNoise, pattern, soptype);
                Read_All_Packets_Dynamic_Delay();

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->Config_TD_PD_PHY_E8_Receiver_Bit_Rate_Deviation_Tolerance() " + e);
            }
            // Whatever happened in the try, noise is first set to BMC_NOISE_BELOW_BIT_RATE and
            // then disabled, so the next option or test starts with noise off.
            objTester.IsTesterCommEn = true;
            objTester.Set_NoiseParameters(NoiseControlEnum.BMC_NOISE_BELOW_BIT_RATE, false);
            objTester.Set_NoiseParameters(NoiseControlEnum.BMC_NOISE_DISABLE, false);
        }

        /// <summary>
        /// Runs Validate_BIST_Packets_SW from iPrevInd with pattern size 1000, the same value the
        /// E7 config sends. An exception is logged and swallowed, so the caller's loop goes on to
        /// the next option.
        /// </summary>
        public void Validate_TD_PD_PHY_E7_Receiver_Bit_Rate_Tolerance(PDTestResult testObj, SOP_TYPE soptype, int iPrevInd)
        {
            
            try
            {

                int patternsize = 1000;

                Validate_BIST_Packets_SW(iPrevInd, patternsize, testObj, soptype);

            }

            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->Validate_TD_PD_PHY_E7_Receiver_Bit_Rate_Tolerance() " + e);
            }

        }
        
        /// <summary>
        /// Entry point for E7. It follows the E6 flow with noise options instead of voltage swings,
        /// and it passes the VCONN, Vbus_1 and Vbus_2 ADC channels to both SimulatePDContract
        /// calls.
        /// </summary>
        public bool TD_PD_PHY_E7_Receiver_Bit_Rate_Tolerance(TestCaseHelper.TestCaseDetails testObj)
        {
            bool bRet = false;
            try
            {
                ReturnStatus retStat = null;
                SOP_TYPE soptype = SOP_TYPE.SOP_PP;
                int iDelay = iPDCDelay;
                int msgCount = 0;
                PDTestResult newtestDataObj = null;
                PDTestResult newtestDataObjDFP = null;
                // This channel list replaces the null that E5 and E6 pass to SimulatePDContract;
                // the cable path uses lsadcChCable instead.
                List<AppFrameWork.LSADC_Channel> lschannels = new List<LSADC_Channel>();
                lschannels.Add(AppFrameWork.LSADC_Channel.VCONN);
                lschannels.Add(AppFrameWork.LSADC_Channel.Vbus_1);
                lschannels.Add(AppFrameWork.LSADC_Channel.Vbus_2);

                if (UUTtype != USBPDDeviceType.CABLE)
                {
                    soptype = SOP_TYPE.SOP;
                    // Result objects are created only on the non-cable path here, since the cable
                    // path writes to testObj.TestResultObject.
                    newtestDataObj = new PDTestResult(testObj.DisplayName + "_UFP", 1);
                    newtestDataObjDFP = new PDTestResult(testObj.DisplayName + "_DFP", 1);
                    ControllerConfigEnum config = ControllerConfigEnum.PD_SOURCE_PDC;
                    if (UUTtype == USBPDDeviceType.DRP_SINK || UUTtype == USBPDDeviceType.UFP || UUTtype == USBPDDeviceType.ADAPTER)
                        config = ControllerConfigEnum.PD_SINK_PDC;
                    retStat = objTstrComm.SimulatePDContract(config, m_RpValue, null, new Configure_PDC(MsgType.SRC_CAP),
                                                                    testObj.DisplayName, false, lschannels, true, iDelay, 10, false);
                    if (retStat.Status)
                    {
                      
                        Initiaite_BIST_Test_Phy_Test_Prerequisite(soptype, objTester.IsTesterCommEn);
                        msgCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        for (int iOption = 0; iOption < 2; iOption++)
                        {
                            msgCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                            Config_TD_PD_PHY_E7_Receiver_Bit_Rate_Deviation_Tolerance(iOption, soptype);
                            Validate_TD_PD_PHY_E7_Receiver_Bit_Rate_Tolerance(newtestDataObj, soptype, msgCount);
                        }
                        testObj.TestResultObject.AddTest(newtestDataObj);
                        if (UUTtype == USBPDDeviceType.DRP_SINK)
                        {
                            // As in E6, the DMA reset comes before the source-role contract and
                            // the BIST prerequisite is repeated once that contract succeeds.
                            ResetDMA_BefPDC();
                            config = ControllerConfigEnum.PD_SOURCE_PDC;
                            retStat = objTstrComm.SimulatePDContract(config, m_RpValue, null, new Configure_PDC(MsgType.SRC_CAP),
                                                                           testObj.DisplayName, false, lschannels, false, iDelay, 10, false);
                            if (retStat.Status)
                            {
                                Initiaite_BIST_Test_Phy_Test_Prerequisite(soptype, objTester.IsTesterCommEn);
                                for (int iOption = 0; iOption < 2; iOption++)
                                {
                                    msgCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                                    Config_TD_PD_PHY_E7_Receiver_Bit_Rate_Deviation_Tolerance(iOption, soptype);
                                    Validate_TD_PD_PHY_E7_Receiver_Bit_Rate_Tolerance(newtestDataObjDFP, soptype, msgCount);

                                }
                            }
                            else
                            {
                                newtestDataObjDFP.UpdateTestResult(retStat.PDCtestRes);
                                newtestDataObjDFP.UpdateTestDesc(retStat.GetError());
                            }
                            testObj.TestResultObject.AddTest(newtestDataObjDFP);
                        }
                    }
                    else
                    {
                        newtestDataObj.UpdateTestResult(retStat.PDCtestRes);
                        newtestDataObj.UpdateTestDesc(retStat.GetError());
                        testObj.TestResultObject.AddTest(newtestDataObj);
                    }

                }
                else
                {
                    objTester.PrepareCableTesterMode(m_dVConn, false, true,true);
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable, false, false, false);
                    Config_Cable_PreRequisites();
                    retStat = new ReturnStatus(true);
                    retStat.Status = true;

                    soptype = SOP_TYPE.SOP_PP;
                    // The prerequisite is issued once for SOP_PP before both cable options.
                    Initiaite_BIST_Test_Phy_Test_Prerequisite(soptype, objTester.IsTesterCommEn);
                    for (int iOption = 0; iOption < 2; iOption++)
                    {
                        msgCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        Config_TD_PD_PHY_E7_Receiver_Bit_Rate_Deviation_Tolerance(iOption, soptype);
                        Validate_TD_PD_PHY_E7_Receiver_Bit_Rate_Tolerance(testObj.TestResultObject, soptype, msgCount);
                    }
                }

            }
            catch (Exception e)
            {
                bRet = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->TD_PD_PHY_E8_Receiver_Bit_Rate_Deviation_Tolerance() " + e);
            }


            // Cleanup: noise is disabled again after the per-option reset inside the config
            // method, the service stops, and BIST delay detection is set with 0 and false.
            objTester.IsTesterCommEn = true;
            objTester.Set_NoiseParameters(NoiseControlEnum.BMC_NOISE_DISABLE, false);
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            objTstrComm.objTester.ConfigureBISTDelayDet(0, false);
            return bRet;

        }



        /// <summary>
        /// Sets the bit rate difference for one option and initialises firmware BIST packets with
        /// pattern 1000. Unlike the E6 and E7 config methods, it neither calls Send_BIST_TestData
        /// nor reads packets back.
        /// </summary>
        public void Config_TD_PD_PHY_E8_Receiver_Bit_Rate_Deviation_Tolerance(int iOption, SOP_TYPE soptype)
        {
            
            objTester.IsTesterCommEn = true;
            try
            {
                int iCurrentMsgCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                int idleTime = 500 + 1000; // Min Idle Time 500ms + 1000 ms wait time
                int waitUntil_msgCount = iCurrentMsgCount + idleTime * 2;

                // Config BIS Pattern
                if (iOption == 0)
                    objTester.Config_Bit_Rate_Difference(false, true); // Set BIT Rate Difference to Minimum Possible
                else if (iOption == 1)
                     objTester.Config_Bit_Rate_Difference(true, true); // Set BIT Rate Difference to Maximum Possible

    
                // Takes the place of Send_BIST_TestData in this test; its pattern size of 1000
                // matches the one Validate_TD_PD_PHY_E8 checks.
                ConfigureBISTPackets_FW_Init(1000, soptype);

            }
            #region test exception
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->Config_TD_PD_PHY_E8_Receiver_Bit_Rate_Deviation_Tolerance() " + e);
            }
            #endregion
            objTester.IsTesterCommEn = true;
            // Runs after the catch as well, so a thrown exception cannot leave the minimum or
            // maximum difference set for the next option.
            objTester.Config_Bit_Rate_Difference(true, false); // Set BIT Rate Difference to Zero

        }

        /// <summary>
        /// Same check as the E7 validator: software BIST validation from iPrevInd with pattern size
        /// 1000, with exceptions logged and not rethrown.
        /// </summary>
        public void Validate_TD_PD_PHY_E8(PDTestResult testObj, SOP_TYPE soptype, int iPrevInd)
        {
           
            try
            {

                int patternsize = 1000;
                


                Validate_BIST_Packets_SW(iPrevInd, patternsize, testObj, soptype);

            }

            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->Validate_TD_PD_PHY_E8() " + e);
            }

        }

        /// <summary>
        /// Entry point for E8. It follows the E7 flow with bit rate difference options, plus a
        /// final ADC data check keyed to the last captured port A message.
        /// </summary>
        public bool TD_PD_PHY_E8_Receiver_Bit_Rate_Deviation_Tolerance(TestCaseHelper.TestCaseDetails testObj)
        {
            bool bRet = false;
            PDTestResult newtestDataObj = null;
            PDTestResult newtestDataObjDFP = null;


            try
            {
                newtestDataObj = new PDTestResult(testObj.DisplayName + "_UFP", 1);
                newtestDataObjDFP = new PDTestResult(testObj.DisplayName + "_DFP", 2);
                ReturnStatus retStat = null;
                SOP_TYPE soptype = SOP_TYPE.SOP_PP;
                int iDelay = iPDCDelay;
                int msgCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                List<PDMessage> msasasas = objTstrComm.m_StrmSrv.GetCCLineMsg;
                // Same three ADC channels as in E7, passed to both contract calls.
                List<AppFrameWork.LSADC_Channel> lschannels = new List<LSADC_Channel>();
                    lschannels.Add(AppFrameWork.LSADC_Channel.VCONN);
                    lschannels.Add(AppFrameWork.LSADC_Channel.Vbus_1);
                    lschannels.Add(AppFrameWork.LSADC_Channel.Vbus_2);


                if (UUTtype != USBPDDeviceType.CABLE)
                {
                    soptype = SOP_TYPE.SOP;
                    ControllerConfigEnum config = ControllerConfigEnum.PD_SOURCE_PDC;
                    if (UUTtype == USBPDDeviceType.DRP_SINK || UUTtype == USBPDDeviceType.UFP || UUTtype == USBPDDeviceType.ADAPTER)
                        config = ControllerConfigEnum.PD_SINK_PDC;
                    retStat = objTstrComm.SimulatePDContract(config, m_RpValue, null, new Configure_PDC(MsgType.SRC_CAP),
                                                                    testObj.DisplayName, false, lschannels, true, iDelay, 10, false);
                    if (retStat.Status)
                    {
                        Initiaite_BIST_Test_Phy_Test_Prerequisite(soptype, objTester.IsTesterCommEn);
                        for (int iOption = 0; iOption < 2; iOption++)
                        {
                            msgCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                            Config_TD_PD_PHY_E8_Receiver_Bit_Rate_Deviation_Tolerance(iOption, soptype);
                            Validate_TD_PD_PHY_E8(newtestDataObj, soptype, msgCount);

                        }
                        testObj.TestResultObject.AddTest(newtestDataObj);
                        if (UUTtype == USBPDDeviceType.DRP_SINK)
                        {                            
                            ResetDMA_BefPDC();
                            config = ControllerConfigEnum.PD_SOURCE_PDC;                            
                            retStat = objTstrComm.SimulatePDContract(config, m_RpValue, null, new Configure_PDC(MsgType.SRC_CAP),
                                                                           testObj.DisplayName, false, lschannels, false, iDelay, 10, false);

                            // Here the BIST prerequisite is issued before the status check, so it
                            // also runs when the second contract failed; E6 and E7 issue it only
                            // after success.
                            Initiaite_BIST_Test_Phy_Test_Prerequisite(soptype, objTester.IsTesterCommEn);
                            if (retStat.Status)
                            {
                                for (int iOption = 0; iOption < 2; iOption++)
                                {
                                    msgCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                                    Config_TD_PD_PHY_E8_Receiver_Bit_Rate_Deviation_Tolerance(iOption, soptype);
                                    Validate_TD_PD_PHY_E8(newtestDataObjDFP, soptype, msgCount);


                                }
                            }
                            else
                            {
                                newtestDataObjDFP.UpdateTestResult(retStat.PDCtestRes);
                                newtestDataObjDFP.UpdateTestDesc(retStat.GetError());
                            }
                            testObj.TestResultObject.AddTest(newtestDataObjDFP);
                        }
             
                    }
                    else
                    {
                        newtestDataObj.UpdateTestResult(retStat.PDCtestRes);
                        newtestDataObj.UpdateTestDesc(retStat.GetError());
                        testObj.TestResultObject.AddTest(newtestDataObj);
                    }

                }
                else
                {
                    objTester.PrepareCableTesterMode(m_dVConn, false, true,true);
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable, false, false, false);
                    Config_Cable_PreRequisites();
                    retStat = new ReturnStatus(true);
                    retStat.Status = true;

                    soptype = SOP_TYPE.SOP_PP;
                    Initiaite_BIST_Test_Phy_Test_Prerequisite(soptype, objTester.IsTesterCommEn);
                    for (int iOption = 0; iOption < 2; iOption++)
                    {
                        msgCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        Config_TD_PD_PHY_E8_Receiver_Bit_Rate_Deviation_Tolerance(iOption, soptype);
                        // Cable results are validated straight into testObj.TestResultObject, as
                        // in the other tests.
                        Validate_TD_PD_PHY_E8(testObj.TestResultObject, soptype, msgCount);

                    }
                }
            }
            catch (Exception e)
            {
                bRet = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "DeterministicTestEngine->TD_PD_PHY_E8_Receiver_Bit_Rate_Deviation_Tolerance() " + e);
            }


            // Everything from here runs on every path, after success or after a logged exception.
            objTester.IsTesterCommEn = true;

            // LastOrDefault returns null on an empty list, so an empty capture on port A skips the
            // ADC check and Stop_Service still runs.
            PDMessage pdMessage = objTstrComm.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.LastOrDefault();
            if (pdMessage != null)
            {
            // Uses the message's stop time when it is positive, else its start time. For a last
            // message with dStopTime 0 and dStartTime 12.5, CheckIfADCDataRead receives 12.5.
            double stopTime = pdMessage.dStopTime > 0 ? pdMessage.dStopTime : pdMessage.dStartTime;
            FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(stopTime);
            }

            // Stop_Service and the BIST delay detection reset come only after the ADC check, in
            // the same order E6 and E7 use for their cleanup.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            objTstrComm.objTester.ConfigureBISTDelayDet(0, false);
            return bRet;
        }
    }
}
