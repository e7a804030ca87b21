/*
 * Runs DisplayPort alternate-mode compliance cases on a USB PD tester and records each outcome in
 * that case's result object. ExecuteDpAltTestcases uses Get_DP11TestcasesCount to see whether any
 * DP case is selected. It then switches the tester controller to the role each case needs, screens
 * the port-1 cable type and dispatches to the case routine, detaching the tester and leaving it in
 * DP source configuration at the end. EnterDPMode_DFPSink and EnterDPMode_UFPSink set up the
 * tester, form a PD contract and pass the captured CC-line traffic to ValidateDPVDMCheck, which
 * checks Discover_ID, Discover_Modes and Enter_Mode in that order. The InitiatedByTester and
 * ResponseByDUT fields carry state from the DFP entry path into that check, so the order of calls
 * on one instance matters.
 */
using BeltaRex;
using SelvaDex;
using TestCaseHelper;
using USB_PDModule.DisplayPortTests;
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace USB_PDModule
{
    public partial class DPAltModeFactory
    {
        /// <summary>
        /// Starts as AutoModel and is replaced in the constructor by the comm config's device type,
        /// which is then handed to the MultiPortHelper.
        /// </summary>
        private USBPDDeviceType DevType = USBPDDeviceType.AutoModel;        
        private DisplayportTestEngine m_DpTestEngine;
        private Dictionary<ComplianceTestEnum, PDTestResult> m_DpTestList;

        private ControllerConfigEnum m_DpTesterMode;
        private PD_PORT_Type m_DpTesterPort;
        private uint m_SVID_DPMode;

        /// <summary>
        /// Built in the constructor from the device type and comm config; it stays null if an
        /// earlier constructor step throws.
        /// </summary>
        private MultiPortHelper ObjVconnHelper = null;

        public double dCableCompensation = 0.055;

        /// <summary>
        /// Passed to ValidateDPVDMCheck as the initiator flag for every INIT lookup and used there
        /// to word failure text as Tester or DUT; only EnterDPMode_DFPSink changes it, to true, and
        /// nothing here sets it back.
        /// </summary>
        private bool InitiatedByTester = false;
        /// <summary>
        /// Passed as the flag for every ACK lookup in ValidateDPVDMCheck; starts true and
        /// EnterDPMode_DFPSink sets it to false, so a later UFP-sink check on the same object sees
        /// the DFP values.
        /// </summary>
        private bool ResponseByDUT = true;
        private bool m_IsDataRoleSawpInitiated = false;
        private int m_iTestCntTotal = 0;
        private int m_iProgval = 0;
        private bool CheckDUTType_Method = true;

        private string DpSink_Type_C_To_Dp_NA = "This test case is applicable for DP_Sink - Type_C_to_DP; Test skipped";
        private string DpSink_Type_C_To_NON_Dp_NA = "This test case is applicable for DP_Sink - Type_C_to_Non_DP; Test skipped";
        private string UFP_TESTS_NA = "This test case is applicable for UFP DUT";        
        private string DFP_TESTS_NA = "This test case is applicable for DFP DUT";
        private string m_DpPDCFilename = "";
        USB_PDModule.DisplayPortTests.DPAMHelper objDPAMHelper = null;
        private PDMessage DPDiscovMsgResp = null;

        /// <summary>
        /// Wires the shared config helper, the DP helper and the tester from the comm config, then
        /// sets the tester's message revision, VDM revision and GoodCRC spec revision before any
        /// case runs. An exception is only logged, so fields assigned after the failing step keep
        /// their defaults.
        /// </summary>
        public DPAltModeFactory(USB_PDModule.PD_TesterCommCfg objCmm)
        {
            try
            {
                this.objConfigHelp = USBPD_Rev2.USBPDConfigHelper.GetPDConfigHelper;
                this.objDPAMHelper = new DisplayPortTests.DPAMHelper(objCmm);
                this.objTestComm = objCmm;
                this.objTester = objTestComm.objTester;
                this.DevType = objCmm.Devtype;
                // The three revision settings are applied once here, so every case run through
                // this instance uses them unless another call changes them.
                this.objTester.SetTesterMsgRevNum(1, true);
                this.objTester.SetVDMRevNum(0, true);
                this.objTester.Configure_GoodCRC_SpecRev(1);
                this.ObjVconnHelper = new MultiPortHelper(this.DevType, this.objTestComm);
                this.m_DpTestEngine = new DisplayportTestEngine();              
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FW_ERROR, "DPAltModeFactory->DPAltModeFactory() " + ex, DebLogIdentifier.InfraError);
            }
        }

        /// <summary>
        /// Builds a selection list from the selected entries of ModuleHelper.TestCaseList, keyed on
        /// the three DP compliance enums 11_2_1, 11_2_2 and 11_3; it is used only to decide whether
        /// any DP case is selected.
        /// </summary>
        private void Get_DP11TestcasesCount(out List<ConfigTestSelection> bSlctlst)
        {
            // The list is created before the try, so the caller gets an empty list rather than
            // null even when reading the test list throws; ExecuteDpAltTestcases reads Count on it
            // without a null check.
            bSlctlst = new List<ConfigTestSelection>();
            try
            {
                List<TestCaseHelper.TestCaseDetails> testcaseSlctlist = USB_PDModule.ModuleHelper.TestCaseList;

                ConfigTestSelection BC12Slct = null;

                for (int index = 0; index < testcaseSlctlist.Count; index++)
                {
                    if (testcaseSlctlist[index].IsSelected)
                    {
                        // Display Port Test cases
                        if (testcaseSlctlist[index].TestCaseEnum == ComplianceTestEnum.DPC2TestCase_11_2_1) // 7.3.2.1          VBUS VCONN before attach Detection
                        {
                            BC12Slct = new ConfigTestSelection(ComplianceTestEnum.DPC2TestCase_11_2_1, true);
                        }
                        if (testcaseSlctlist[index].TestCaseEnum == ComplianceTestEnum.DPC2TestCase_11_2_2)   //11.2.2    DFP VBUS VCONN after attach Detection with Multiple PDOs
                        {
                            BC12Slct = new ConfigTestSelection(ComplianceTestEnum.DPC2TestCase_11_2_2, true);
                        }
                        if (testcaseSlctlist[index].TestCaseEnum == ComplianceTestEnum.DPC2TestCase_11_3)//// 7.3.2.3          Adapter VBUS VCONN
                        {
                            BC12Slct = new ConfigTestSelection(ComplianceTestEnum.DPC2TestCase_11_3, true);
                        }

                        if (BC12Slct != null)
                            bSlctlst.Add(BC12Slct);

                    }
                }

            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FW_ERROR, "PD3_CTS_Factory-> Get_sourceTestcasesCount()" + ex, DebLogIdentifier.InfraError);
            }
        }

        /// <summary>
        /// Runs the selected DP cases. If the selection list holds none of the three DP enums, the
        /// tester is not touched at all. Otherwise the full TestCaseList is walked in its own
        /// order, so execution order follows that list and not the selection list.
        /// </summary>
        public bool ExecuteDpAltTestcases()
        {
            bool Aresult = false;
            bool IsDPSelected = false;
            List<ConfigTestSelection> bSlctlst = null;
            Get_DP11TestcasesCount(out bSlctlst);
            IsDPSelected = false;
            // Checking for DP selected test
            if (bSlctlst.Count > 0)
            {
                // One match is enough; once IsDPSelected is true no later entry clears it.
                for (int CharLp = 0; CharLp < bSlctlst.Count; CharLp++)
                {
                    if (bSlctlst[CharLp].Comp_Pdtestslc == ComplianceTestEnum.DPC2TestCase_11_2_1 ||
                        bSlctlst[CharLp].Comp_Pdtestslc == ComplianceTestEnum.DPC2TestCase_11_2_2 ||
                        bSlctlst[CharLp].Comp_Pdtestslc == ComplianceTestEnum.DPC2TestCase_11_3)
                    {
                        IsDPSelected = true;
                        continue;
                    }
                }
            }
            if (IsDPSelected)
            {
                try
                {
                    // The port-1 cable type is read once and used to screen all three cases below.
                    TestCable testCableP1 = USB_PDModule.ModuleHelper.TestCable_P1;
                    if (bSlctlst.Count > 0)
                    {
                        for (int i = 0; i < USB_PDModule.ModuleHelper.TestCaseList.Count; i++)
                        {
                            TestCaseHelper.TestCaseDetails testObj = USB_PDModule.ModuleHelper.TestCaseList[i];
                            if (testObj.IsSelected)
                            {
                                // Every selected entry first resets the controller to
                                // Dp_Tester_Default and calls SetEloadIndexToFwHandel(false),
                                // including selected entries that are not DP cases.
                                this.objTester.SetControllerConfiguration(ControllerConfigEnum.Dp_Tester_Default);

                                this.objTester.SetEloadIndexToFwHandel(false);

                                if (testObj.TestCaseEnum == ComplianceTestEnum.DPC2TestCase_11_2_1)
                                {

                                    this.objTestComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                    //if test setup is Captive cable and Type c cable (DP case Display port TX is not expected to have captive cable/Type C cable )
                                    if (testCableP1 == TestCable.FixedVconn || testCableP1 == TestCable.ElectronicNoVconn)
                                    {
                                        string Err_Msg = "DP Source is not expected to have captive cable/Type C cable, Please check the test cable type and re-run the test case ";

                                        testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                        testObj.TestResultObject.UpdateTestDesc(Err_Msg);
                                        // The eload at m_iVconnEloadIndex is set to zero and
                                        // disabled so no VCONN load is left applied after the
                                        // skipped case.
                                        objTester.ConfigEload(m_iVconnEloadIndex, 0, false);

                                    }
                                    else
                                    {
                                        TC_11_2_1_VBUS_VCONN_before_Attach_Detection(testObj);
                                    }
                                    this.objTestComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                                }

                                if (testObj.TestCaseEnum == ComplianceTestEnum.DPC2TestCase_11_2_2)
                                {
                                    // 11.2.2 runs with the controller switched from the default
                                    // set above to Dp_Tester_SINK.
                                    this.objTester.SetControllerConfiguration(ControllerConfigEnum.Dp_Tester_SINK);

                                    {
                                        this.objTestComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                        //if test setup is Captive cable and Type c cable (DP case Display port TX is not expected to have captive cable/Type C cable )
                                        if (testCableP1 == TestCable.FixedVconn || testCableP1 == TestCable.ElectronicNoVconn)
                                        {
                                            string Err_Msg = "DP Source is not expected to have captive cable/Type C cable, Please check the test cable type and re-run the test case ";
 
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                            testObj.TestResultObject.UpdateTestDesc(Err_Msg);
                                            objTester.ConfigEload(m_iVconnEloadIndex, 0d, false);

                                        }
                                        else
                                        {
                                            TC_11_2_2_DFP_VBUS_VCONN_after_Attach_Detection_Multiple_PDO(testObj);
                                        }
                                        this.objTestComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                                    }
                                }

                                if (testObj.TestCaseEnum == ComplianceTestEnum.DPC2TestCase_11_3)
                                {
                                    // An entry already flagged IsExecuted is not run again here.
                                    if (!testObj.IsExecuted)
                                    {
                                        this.objTester.SetControllerConfiguration(ControllerConfigEnum.Dp_Tester_SINK);
                                        {

                                            this.objTestComm.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                            //if test setup is Captive cable and Type c cable (DP case Display port TX is not expected to have captive cable/Type C cable )
                                            if (testCableP1 == TestCable.FixedVconn || testCableP1 == TestCable.ElectronicNoVconn)
                                            {
                                                string Err_Msg = "Connect TestLab-SPL test cable between Tester and UUT and re-run the test";

                                                testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                                testObj.TestResultObject.UpdateTestDesc(Err_Msg);
                                                objTester.ConfigEload(m_iVconnEloadIndex, 0d, false);

                                            }
                                            else
                                            {
                                                TC_11_3_Adapter_VBUS_and_VCONN_Tests(testObj); //Testcase        
                                                // After 11.3 the protocol is reset in ResetMode,
                                                // followed by a 1000 ms wait before the next entry
                                                // is handled.
                                                this.objTester.C2_Protocol_Reset(ControllerConfigEnum.ResetMode, true);
                                                this.objTestComm.WaitFor(1000);
                                            }
                                            this.objTestComm.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FW_ERROR, "DPAltModeFactory->ExecuteDpAltTestcases() " + ex, DebLogIdentifier.InfraError);
                }
                // This teardown sits outside the try, so it runs whenever a DP case was selected,
                // even if the loop threw: a default-mode reset, detach, a 1000 ms wait, then DP
                // source configuration.
                this.objTester.C2_Protocol_Reset(ControllerConfigEnum.DefaultMode, true);
                this.objTester.SetControllerConfiguration(ControllerConfigEnum.Detach);
                this.objTestComm.WaitFor(1000);
                this.objTester.SetControllerConfiguration(ControllerConfigEnum.Dp_Tester_SOURCE);
            }


           
            return Aresult;
        }

        /// <summary>
        /// Reads the PD spec revision from the VIF component model and copies it into dutSpecVal
        /// only when it is defined and not reserved; a true return means the value is usable. A
        /// missing value, UNDEFINED_SPEC_REV or PD3_0_RESERVED marks the result Failed and returns
        /// false, and an exception marks it Error; on every false path dutSpecVal keeps the
        /// caller's value.
        /// </summary>
        public bool GetPD_Rev(PDTestResult ObjtestResult, ref PD_Spec_Revision dutSpecVal)
        {
            bool ret = false;
            try
            {
                SpecRevision? dutSpecRev = USBPD_Rev2.USBPDConfigHelper.GetPDConfigHelper.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.PD_SPEC_REVISION_FPDO_SRC);
                PD_Spec_Revision dutSpec = PD_Spec_Revision.UNDEFINED_SPEC_REV;
                // A null entry means the VIF holds no revision; that branch writes Failed and
                // returns at once.
                if (dutSpecRev != null)
                    dutSpec = (PD_Spec_Revision)dutSpecRev;
                else
                {
                    ObjtestResult.UpdateTestDesc("Check the 'PD_Specification_Revision' in VIF and confirm the failure");
                    ObjtestResult.UpdateTestResult(TestResult.Failed);
                    return false;
                }

                if (dutSpec == PD_Spec_Revision.UNDEFINED_SPEC_REV)
                {
                    ObjtestResult.UpdateTestDesc("Check the 'PD_Specification_Revision' in VIF and confirm the failure");
                    ObjtestResult.UpdateTestResult(TestResult.Failed);
                }
                else if (dutSpec == PD_Spec_Revision.PD3_0_RESERVED)
                {
                    ObjtestResult.UpdateTestDesc("'PD_Specification_Revision' in VIF is set to 'Reserved'");
                    ObjtestResult.UpdateTestResult(TestResult.Failed);
                }
                else
                {
                    dutSpecVal = dutSpec;
                    ret = true;
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FW_ERROR, "GetPD_Rev -->>" + ex);
                ObjtestResult.UpdateTestDesc("Unexpected error while cheking 'PD_Specification_Revision'");
                ObjtestResult.UpdateTestResult(TestResult.Error);
            }
            return ret;
        }

        /// <summary>
        /// Finds the message of type ObjMSg, Source_Capabilities by default, in data and returns
        /// its header SpecRevision field as a decimal value. It marks the result Passed and copies
        /// the message's capture start, stop and index into it. With no matching message it returns
        /// 0 and leaves the result untouched; an exception marks the result Failed and returns -1,
        /// so callers can tell the three outcomes apart.
        /// </summary>
        public double ValidtePDSpecRev(List<PDMessage> data, PDTestResult ObjtestResult, MsgType ObjMSg = MsgType.SourceCapablities)
        {
            double Rev_SpecVal = 0;
            try
            {
                PDMessage msg = null;
                ValidateMsgSeq msgSeq = null;
                msgSeq = new ValidateMsgSeq(ObjMSg, false);
                PDOData msgData = null;
                PDOElement pdoElement = null;

                msg = objTestComm.objHelper.GetPDMsgFromList(data, msgSeq);

                if (msg != null)
                {
                    msgData = UsbPDHelper.GetHeaderDetails(msg.Header, msg.sopType, msg.msgType);
                    UsbPDHelper.TryGetHeaderMsgElement(msgData, PDOEnum.SpecRevision, out pdoElement);
                    Rev_SpecVal = pdoElement.DecValue;
                    ObjtestResult.UpdateTestResult(TestResult.Passed);
                    ObjtestResult.dStartCapTime = msg.dStartTime;
                    ObjtestResult.dStopCapTime = msg.dStopTime;
                    ObjtestResult.ProtCaptureIndex = msg.MsgInd;
                }
            }
            catch (Exception ex)
            {
                ObjtestResult.UpdateTestDesc("Unknown exception occur, re-run if required");
                ObjtestResult.UpdateTestResult(TestResult.Failed);
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FW_ERROR, "CBHelper -> ValidtePDSpecRev()" + ex);
                Rev_SpecVal = -1;
            }
            return Rev_SpecVal;
        }

        /// <summary>
        /// Has the tester take the UFP data role through DR_Swap, then acts as DFP, sending
        /// Discover Identity, forming a PD contract and validating the DP VDM sequence. The result
        /// is Failed when a DR_Swap is seen without an Accept two entries later, and Error when no
        /// DR_Swap is captured at all.
        /// </summary>
        public bool EnterDPMode_DFPSink(PDTestResult dpTestResult,  PDMessage firstAssetmsg, List<PDMessage> msglist,double dCrnt, double dVolt, int pdoIndex = 1)
        {
            bool bRet = true;
            try
            {
                this.objTester.SendDRSwap(DR_SWAP_ENUM.Tester_TO_UFP);
                // The 2000 ms wait lets the swap reach the CC-line capture before the capture is
                // scanned.
                objTestComm.WaitFor(2000);//2secs
                #region check NUT Dr_Swap Message
                bool DUTInitiated = false; bool Puttherequest = false;
                // The count is taken once, so the loop covers the capture as it stood after the
                // wait, from index 0, including messages captured before this swap.
                int index = objTestComm.m_StrmSrv.GetCCLineMsg.Count;
                for (int i = 0; i < index; i++)
                {
                    if (objTestComm.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.DR_Swap)
                    {
                        Puttherequest = true;
                        // Accept is looked for exactly two entries after the DR_Swap, and the i +
                        // 2 < index bound keeps the lookup inside the snapshot. Example: with 5
                        // messages, a DR_Swap at 2 checks entry 4, while a DR_Swap at 3 has no
                        // partner and sets nothing. Any matching pair anywhere in the capture is
                        // enough.
                        if (i + 2 < index && objTestComm.m_StrmSrv.GetCCLineMsg[i + 2].msgType == MsgType.Accept)
                        {
                            DUTInitiated = true;
                        }
                    }
                }
                #endregion

                if (Puttherequest)
                {
                    if (DUTInitiated)
                    {
                        // With these values ValidateDPVDMCheck expects the tester to send the INIT
                        // requests and names the tester as initiator in its failure text.
                        InitiatedByTester = true;
                        ResponseByDUT = false;
                        
                        //configure Discover Identity at DP
                        FwMsgGrp msgGroup = this.ConfigureDiscID_Init_msgs(SOP_TYPE.SOP);
                        // REPLACE_GROUP swaps the tester's TX group for the Discover Identity
                        // messages on SOP. That group is loaded before the controller switches to
                        // Dp_Tester_DFP below.
                        msgGroup.cfgType = FwMsgCfgType.REPLACE_GROUP;
                        objTester.ConfigGroupMsgs(msgGroup, FwMsgGroupCategory.TX);


                        objTester.SetControllerConfiguration(ControllerConfigEnum.Dp_Tester_DFP);


                        //Capture the DUT Enter Mode response
                        objTestComm.Waitfor_CClineMsgs(new ValidateMsgSeq(VDM_CMD.Enter_Mode, VDM_CMD_Type.ACK, false), 10);
                       
                        List<PDMessage> policybreackmsgs = objTestComm.m_StrmSrv.GetCCLineMsg;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FW_ERROR, "DP_Alt_Mode -->> 11.2.2 -- >> DR_Swap_Check and VDM messages were initated");

                        //asset
                        firstAssetmsg = ExecuteGrpMsg_Vconnloading(true, 0, 0, true);
                        // The contract asks for PDO pdoIndex, 1 by default, passing dCrnt for both
                        // current arguments and dVolt as the voltage. On success the captured VDMs
                        // are checked; on failure the contract's own result and error text go into
                        // dpTestResult.
                        ReturnStatus ret = objTestComm.SimulatePDContract(ControllerConfigEnum.DefaultMode, RpValue.Rp1_5, null, new USB_PDModule.Configure_PDC((uint)pdoIndex, dCrnt, dCrnt, dVolt), dpTestResult.TestName.ToString());

                        //#4 Check Port Presets Display Port alt.mode
                        if (!ret.Status)
                        {

                            dpTestResult.UpdateTestResult(ret.PDCtestRes);
                            dpTestResult.UpdateTestDesc(ret.GetError());
                        }
                        else
                        {
                            // On this path the VDM check alone decides the return value.
                            bRet= ValidateDPVDMCheck(msglist,dpTestResult);                            
                        }

                    }
                    else
                    {
                        // A DR_Swap was captured but no Accept came at the expected position, so
                        // the DUT side is marked Failed.
                        dpTestResult.UpdateTestResult(TestResult.Failed);
                        dpTestResult.UpdateTestDesc("DUT failed to respond for DR_Swap");
                        bRet = false;
                        return bRet;
                    }
                }
                else
                {
                    // No DR_Swap appears in the capture, meaning the tester's own request was not
                    // seen, so the case is Error rather than Failed.
                    dpTestResult.UpdateTestResult(TestResult.Error);
                    dpTestResult.UpdateTestDesc("Tester failed to Initiate for DR_Swap");
                    bRet = false;
                    return bRet;
                }

            }
            catch (Exception ex)
            {
                bRet = false;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FW_ERROR, "DPAltModeFactory->EnterDPMode_DFPSink() " + ex, DebLogIdentifier.InfraError);
            }
            return bRet;
        }

        /// <summary>
        /// Runs the tester as DP sink with VDM sink-mode handling on, forms a PD contract on PDO
        /// pdoindex and validates the VDM exchange. It does not set InitiatedByTester or
        /// ResponseByDUT. The expected initiator therefore comes from their current values: the
        /// defaults, unless EnterDPMode_DFPSink already ran on this object.
        /// </summary>
        public bool EnterDPMode_UFPSink(PDTestResult dpTestResult, PDMessage firstAssetmsg, List<PDMessage> msglist,double dCrnt, double dVolt, int pdoindex = 1)
        {
            bool bRet = true;
            try
            {
                this.objTester.SetControllerConfiguration(ControllerConfigEnum.Dp_Tester_SINK);
                this.objTester.ConfigureDpAltModeVDM_TesterSinkMode(true);
                //Get PDC LSESNSE message 
                objTestComm.GetMsgCount(1);
                
                //asset
                firstAssetmsg = ExecuteGrpMsg_Vconnloading(true, 0, 0, true);
                // Uses the same PDO, current and voltage arguments as the DFP path plus positional
                // flags for SimulatePDContract. A failed contract copies its result and error text
                // into dpTestResult.
                ReturnStatus ret = objTestComm.SimulatePDContract(ControllerConfigEnum.DefaultMode, RpValue.Rp1_5, null, new USB_PDModule.Configure_PDC((uint)pdoindex, dCrnt, dCrnt, dVolt), dpTestResult.TestName.ToString(), false, null, false, 2, 8, false, false, true, false, true, true, false);               

                if (!ret.Status)
                {

                    dpTestResult.UpdateTestResult(ret.PDCtestRes);
                    dpTestResult.UpdateTestDesc(ret.GetError());
                }
                else
                {
                    bRet = ValidateDPVDMCheck(msglist, dpTestResult);
                }

            }
            catch (Exception ex)
            {
                bRet = false;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FW_ERROR, "DPAltModeFactory->EnterDPMode_UFPSink() " + ex, DebLogIdentifier.InfraError);
            }

            return bRet;
        }

        #region routines
        /// <summary>
        /// Waits 5 s, then checks the CC-line traffic captured from objTestComm.m_PrevMsgind onward
        /// for three SOP VDM stages in order: Discover_ID, Discover_Modes and Enter_Mode, each an
        /// INIT followed by its ACK. The first missing message ends the chain with Failed. A
        /// missing INIT is blamed on TC and a missing ACK on notTc.
        /// </summary>
        public bool ValidateDPVDMCheck(List<PDMessage> msglist, PDTestResult dpTestResult)
        {
            bool bRet = true;
            try
            {
                string TC = "";
                string notTc = "";

                if (InitiatedByTester)
                { TC = "Tester"; notTc = "DUT"; }
                else
                { TC = "DUT"; notTc = "Tester"; }

                // The 5000 ms wait gives the whole VDM exchange time to land in the capture before
                // the range is taken.
                objTestComm.WaitFor(5000);//5secs
                // GetRange(start, count) with count equal to the total minus m_PrevMsgind takes
                // everything from m_PrevMsgind to the end; for example, 40 captured messages with
                // m_PrevMsgind at 25 gives 15.
                msglist = objTestComm.m_StrmSrv.GetCCLineMsg.GetRange(objTestComm.m_PrevMsgind, objTestComm.m_StrmSrv.GetCCLineMsg.Count - objTestComm.m_PrevMsgind);
                //#1 Verify Discover ID Responses

                ValidateMsgSeq InitateREQ = new ValidateMsgSeq(VDM_CMD.Discover_ID, VDM_CMD_Type.INIT, InitiatedByTester);
                ValidateMsgSeq RespTOInitRequ = new ValidateMsgSeq(VDM_CMD.Discover_ID, VDM_CMD_Type.ACK, ResponseByDUT);
                PDMessage InitateREQ_msg = objTestComm.objHelper.Get_VDM_Message(msglist, InitateREQ, SOP_TYPE.SOP, null);
                // The INIT lookup passes null as its last argument, while the ACK lookup passes
                // the INIT sequence there.
                PDMessage RespTOInitRequ_msg = objTestComm.objHelper.Get_VDM_Message(msglist, RespTOInitRequ, SOP_TYPE.SOP, InitateREQ);

                if (InitateREQ_msg != null)
                {
                    if (RespTOInitRequ_msg != null)
                    {
                       
                        // Discover_Modes is checked only after both Discover_ID messages were
                        // found; the two message variables are reused for each stage.
                        ValidateMsgSeq InitateEntReq = new ValidateMsgSeq(VDM_CMD.Discover_Modes, VDM_CMD_Type.INIT, InitiatedByTester);
                        ValidateMsgSeq RespTOEntRequ = new ValidateMsgSeq(VDM_CMD.Discover_Modes, VDM_CMD_Type.ACK, ResponseByDUT);
                        InitateREQ_msg = objTestComm.objHelper.Get_VDM_Message(msglist, InitateEntReq, SOP_TYPE.SOP, null);
                        RespTOInitRequ_msg = objTestComm.objHelper.Get_VDM_Message(msglist, RespTOEntRequ, SOP_TYPE.SOP, InitateEntReq);

                        if (InitateREQ_msg != null)
                        {
                           

                            if (RespTOInitRequ_msg != null)
                            {                              

                                // Despite the Status names, these sequences describe the
                                // Enter_Mode request and its ACK.
                                ValidateMsgSeq InitateStatus = new ValidateMsgSeq(VDM_CMD.Enter_Mode, VDM_CMD_Type.INIT, InitiatedByTester);
                                ValidateMsgSeq RespTOStatus = new ValidateMsgSeq(VDM_CMD.Enter_Mode, VDM_CMD_Type.ACK, ResponseByDUT);
                                InitateREQ_msg = objTestComm.objHelper.Get_VDM_Message(msglist, InitateStatus, SOP_TYPE.SOP, null);
                                RespTOInitRequ_msg = objTestComm.objHelper.Get_VDM_Message(msglist, RespTOStatus, SOP_TYPE.SOP, InitateStatus);

                                if (InitateREQ_msg != null)
                                {
                                   

                                    // A complete INIT/ACK pair at every stage leaves dpTestResult
                                    // untouched; this method never writes Passed itself.
                                    if (RespTOInitRequ_msg != null)
                                    {
                                        //passed
                                        bRet = true;
                                    }
                                    else
                                    {
                                        dpTestResult.UpdateTestResult(TestResult.Failed);
                                        dpTestResult.UpdateTestDesc(notTc + " failed to enter in Display-Port Enter Mode.");
                                    }
                                }
                                else
                                {
                                    dpTestResult.UpdateTestResult(TestResult.Failed);
                                    dpTestResult.UpdateTestDesc(TC + "not Initiated Display-Port Enter Mode.");
                                }
                            }
                            else
                            {
                                dpTestResult.UpdateTestResult(TestResult.Failed);
                                dpTestResult.UpdateTestDesc(notTc + " failed to enter in Display-Port mode.");
                            }
                        }
                        else
                        {
                            dpTestResult.UpdateTestResult(TestResult.Failed);
                            dpTestResult.UpdateTestDesc(TC + "  not Inititated Discover-Mode message.");
                        }
                    }
                    else
                    {
                        dpTestResult.UpdateTestResult(TestResult.Failed);
                        dpTestResult.UpdateTestDesc(notTc + " failed to enter in Discover-ID message.");
                    }
                }
                else
                {
                    dpTestResult.UpdateTestResult(TestResult.Failed);
                    dpTestResult.UpdateTestDesc(TC + "not Inititated Discover-ID message.");
                }
            }
            catch (Exception ex)
            {
                bRet = false;
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FW_ERROR, "DPAltModeFactory->ValidateDPVDMCheck() " + ex, DebLogIdentifier.InfraError);
            }
            return bRet;
        }
        #endregion routines

        #region SNK_TESTS

        #region TC_11_2_1
        //(7.3.2.1)        =>       VBUS VCONN before attach Detection.
        /// <summary>
        /// Method will check if DP source can provide power on V'CONN & V'BUS as per USB PD Specification
        /// </summary>
        /// <param name="testObj">Test result object, to updat results for current test case</param>
        /// <returns></returns>
        public bool TC_11_2_1_VBUS_VCONN_before_Attach_Detection(TestCaseHelper.TestCaseDetails testObj)
        {
            bool bRet = false;
            try
            {
                USBPD_Rev2.PDValidationHelper m_PDConfigHelper = new USBPD_Rev2.PDValidationHelper(this.objConfigHelp);
                DP_Alt_Mode_Device_Type AM_Type;
                SOP_DP_Capability SOP_DP_C;
                DPAM_Version DP_VER;
                // VIF fields decide applicability. The case runs only for a DFP_D device, or for
                // one declaring both DFP_D and UFP_D whose SOP DP capability is DFP_D; any other
                // combination is marked not applicable, naming the fields and their values.
                m_PDConfigHelper.GetApplicableVIFFields(out AM_Type, out SOP_DP_C, out DP_VER);
      
                if (AM_Type == DP_Alt_Mode_Device_Type.DFP_D || (AM_Type == DP_Alt_Mode_Device_Type.Both_DFP_D_And_UFP_D && SOP_DP_C == SOP_DP_Capability.DFP_D))
                {// Display-port Sink
                    // Before the contract, the VCONN eload at m_iVconnEloadIndex is set to zero
                    // and disabled with no VCONN loading.
                    objTester.ConfigEload(m_iVconnEloadIndex, 0d, false, 0, false, 0, VCONNLoading.VCONNLdNone, true);
                    // The contract uses Rp1_5 and Configure_PDC(MsgType.OVERALL) and samples the
                    // listed LSADC channels; a failed contract copies its result and error into
                    // the test result.
                    ReturnStatus ret = objTestComm.SimulatePDContract(ControllerConfigEnum.DefaultMode, RpValue.Rp1_5, null, new USB_PDModule.Configure_PDC(MsgType.OVERALL), testObj.DisplayName.ToString(), false, new List<LSADC_Channel>()
                    {
                        LSADC_Channel.State_MUX_PDCOM, LSADC_Channel.Curr_Sense_1, LSADC_Channel.Curr_Sense_2, LSADC_Channel.Volt_Sense_1

                    }, true);
                    if (ret.Status)
                    {
                        // After detach and a 2000 ms wait, GetAttachMessage supplies the message
                        // whose stop time anchors the measurement window.
                        objTester.SetControllerConfiguration(ControllerConfigEnum.Detach);
                        objTestComm.WaitFor(2000); //2 secs wait
                        PDMessage sourceCapabilities = GetAttachMessage();

                        if(sourceCapabilities == null)
                        {
                            // When no message is found, a blank PDMessage is made and its stop
                            // time is taken from an RTDataManager clock tick converted to time, so
                            // the window below still has an anchor.
                            sourceCapabilities = new PDMessage();
                            long tckendtime = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(3, 0, 30, 4, true);
                            double endtime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(tckendtime);
                            sourceCapabilities.dStopTime = endtime;
                        }                        

                        // The window starts dWinWidth before the message stop time and averages
                        // 0.008 of data; a stop time of 2.500 gives a start of 2.460.
                        double dWinWidth = 0.04;
                        double dVoltPSThrshold = 0.9; //Typ values ** need to cross check for the worst case Volatge limit 
                        if (sourceCapabilities != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(sourceCapabilities, testObj.TestResultObject, null);
                            double dMin = 0;
                            double dMax = 0;
                            // dMax and dMin are shared out arguments, so after the three calls
                            // they hold only the CC-line channel's values.
                            double PloaAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.Curr_Sense_2, sourceCapabilities.dStopTime - dWinWidth, 0.008, out dMax, out dMin, true);

                            double VconAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)objTestComm.VconnChnl, sourceCapabilities.dStopTime - dWinWidth, 0.008, out dMax, out dMin, true);
                            double CcLineAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)objTestComm.CclinePDC, sourceCapabilities.dStopTime - dWinWidth, 0.008, out dMax, out dMin, true);


                            // Only the Curr_Sense_2 average is judged against 0.9. For example,
                            // 1.2 fails as power on VBUS before attach, 0.3 passes, and exactly
                            // 0.9 passes because the comparison is strict.
                            if (PloaAvg > dVoltPSThrshold)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Failed);                              
                                testObj.TestResultObject.UpdateTestDesc("DUT supplying power to VBUS before Attach.");
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Passed);                                
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Error);                            
                            testObj.TestResultObject.UpdateTestDesc("Could not capture expected message, verify capture and re-run if required.");
                        }
                    }
                    else
                    {                        
                        testObj.TestResultObject.UpdateTestResult(ret.PDCtestRes);
                        testObj.TestResultObject.UpdateTestDesc(ret.GetError());
                    }
                }
                else
                {                   
                    // The not-applicable text names the VIF device-type and SOP DP fields together
                    // with the values read from them.
                    MarkTestCaseNA(testObj, string.Format("This test case is not applicable for {0}: {1} and {2}: {3}",
                        SelvaDex.USB_PD_Module_C2_Enums.PD_MODULE_DP_ALTMODE_DEVICE_TYPE_SRC.DeclaredName(), AM_Type.DeclaredName(), SelvaDex.USB_PD_Module_C2_Enums.PD_MODULE_SOP_DISPLAY_PORT_FPDO_SRC.DeclaredName(), SOP_DP_C.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FW_ERROR, "DPAltModeFactory->TC_11_2_1_VBUS_VCONN_before_Attach_Detection() " + ex, DebLogIdentifier.InfraError);
            }
            // Runs after the try whether or not it threw: eload index 2 is set to zero and
            // disabled, then Stop_Service is called for this case.
            objTester.ConfigEload(2, 0d, false, 0, false, 0, VCONNLoading.VCONNLdNone, true);
            this.objTestComm.Stop_Service(testObj.DisplayName, true, testObj);
            return bRet;
        }


        /// <summary>
        /// Returns the zero-based position of the first PDO with the highest voltage above 5; ties
        /// keep the earlier entry because the comparison is strict. Voltages [5, 9, 15, 15] give 2,
        /// while an empty list, or one with nothing above 5, gives 0.
        /// </summary>
        private int GetPdoWithMaxVolt(List<PsTestSelection> PDOlstPort)
        {
            double maxVolt = 5;
            int selectedPos = 0;

            for (int i = 0; i < PDOlstPort.Count; i++)
            {
                if (PDOlstPort[i].Voltage > maxVolt)
                {
                    maxVolt = PDOlstPort[i].Voltage;
                    selectedPos = i;
                }
            }

            return selectedPos;
        }
        #endregion
        #endregion SNK_TESTS
    }
}
