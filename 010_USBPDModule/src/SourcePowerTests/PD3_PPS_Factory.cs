#region using
//============
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Diagnostics;
using SelvaDex;
using TestCaseHelper;
using USB_PDModule.QCTestCases;
using AppFrameWork;
//============
#endregion

namespace USB_PDModule.SourcePowerTests
{
    /// <summary>
    /// Runs the selected compliance test cases against the tester, and holds the helpers those
    /// cases call. The helpers request PDOs on port A or B, step the eload through fixed fractions
    /// of a PDO's current, and check captured VBUS samples and protocol messages. Port routing goes
    /// through the static PD_Controller.CommPORT, which is shared by every PD_Controller user. Most
    /// methods here set it back to PORT_A before returning. AttachAndLoadNonPdPort is the exception
    /// and ends on PORT_B.
    /// </summary>
    public class PD3_PPS_Factory
    {
        #region Fields

        /// <summary>
        /// Maps a port number (1 or 2) to the PDO list index last chosen for that port.
        /// ConfigureRequest_LoadCurrent, RequestMaxVolatgeAndCurrent and
        /// RequestMaxVolatgeAndCurrent_AllFixed_PDO_PD_NonPD overwrite or add the entry.
        /// Verify_PPS_Capabilities_Test walks its keys to decide which ports to validate, so a port
        /// that was never requested is never checked.
        /// </summary>
        Dictionary<int, int> m_RequestedPdoIndex;

        /// <summary>
        /// Loop counter handed to ConfigLoadUptoCurrentFoldback. It starts at 1 in the constructor
        /// and is post-incremented only when LoadCurrent receives a LoopCountIndex list. Successive
        /// calls with a list therefore use 1, 2, 3, and so on, and the caller's list records the
        /// value each call used. Being a byte, it wraps to 0 after 255.
        /// </summary>
        byte CL_Loop_Count;

        /// <summary>
        /// List to have unique voltage values
        /// </summary>
        List<double> m_requestedVoltages;

        /// <summary>
        /// The initializer only holds until the constructor replaces it with ModuleHelper.DUTType.
        /// </summary>
        private USBPDDeviceType DUTType = USBPDDeviceType.SINK_DEVICE;

        public MultiPortHelper m_multiPortHelper;

        Rev3Helper objRev3Helper;

        /// <summary>
        /// Tester instance owned by this object. Its port is chosen by the static
        /// PD_Controller.CommPORT, not by anything stored in this instance.
        /// </summary>
        PD_Controller objTester;

        /// <summary>
        /// Finds the request, accept and PS_RDY messages for a requested object position through
        /// GetRequestPacketSequence. Every validation path here depends on it.
        /// </summary>
        USB_PDModule.QCTestCases.QC_PPS_Helper qc_pps_helper_obj;

        PD_TesterCommCfg m_TestCommObj;

        /// <summary>
        /// PsIndex of each fixed PDO requested on port A by the AllFixed request methods.
        /// Verify_PPS_Capabilities_Test_SPT1 validates only PDOs listed here. Entries accumulate
        /// across calls on the same instance.
        /// </summary>
        private List<int> reqSentfromPortA = null;

        /// <summary>
        /// Port B counterpart of reqSentfromPortA, filled when CommPORT is PORT_B at the time a
        /// request is recorded.
        /// </summary>
        private List<int> reqSentfromPortB = null;

        internal const string UNEXPECTED_ERROR_MSG = "Unrecoverable error occurred while executing test case. Please report this error to Examplesoft (support@examplesoft.example) along with the log file (C:\\Examplesoft\\AppData\\DebugLogger.log)";
        #endregion Fields


        #region Constructor
        /// <summary>
        /// Builds the helpers and the tester instance and applies the tester's initial message
        /// settings. Any exception is logged and does not propagate, so construction itself does
        /// not fail the caller. ValidateNonPdPort builds a second instance, which repeats this
        /// tester setup.
        /// </summary>
        public PD3_PPS_Factory(PD_TesterCommCfg objTestCommCfg)
        {
            try
            {
                CL_Loop_Count = 1;
                m_TestCommObj = objTestCommCfg;
                qc_pps_helper_obj = new USB_PDModule.QCTestCases.QC_PPS_Helper();
                objRev3Helper = new Rev3Helper();
                m_RequestedPdoIndex = new Dictionary<int, int>();
                m_requestedVoltages = new List<double>();

                // The device type must be read before MultiPortHelper is built, because it is
                // passed into that constructor.
                DUTType = ModuleHelper.DUTType;
                m_multiPortHelper = new MultiPortHelper(this.DUTType, objTestCommCfg);

                objTester = new PD_Controller();
                // Message revision 2 is applied once here. ExecuteComplianceTest applies revision
                // 2 again, with the second argument false, before it runs any test.
                objTester.SetTesterMsgRevNum(2, true);
                objTester.Configure_GoodCRC_SpecRev(0);

                reqSentfromPortA = new List<int>();
                reqSentfromPortB = new List<int>();
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }
         #endregion Constructor


        #region Methods

        /// <summary>
        /// Writes the exception text plus Environment.StackTrace to the debug logger under
        /// Spt_Exception. Environment.StackTrace is the stack at this logging call. The exception's
        /// own trace is already part of objException.ToString(). The method is internal static so
        /// other classes in the assembly can log the same way.
        /// </summary>
        internal static void LogExceptionIntoDebugLogger(Exception objException)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("###SPT Exception### {0} Error: {1} {2} at: {3} {4}  ###  ###", Environment.NewLine, objException, Environment.NewLine, Environment.StackTrace, Environment.NewLine), DebLogIdentifier.Spt_Exception);
        }

        /// <summary>
        /// Counts the selected entries in ModuleHelper.TestCaseList and resets each one as it is
        /// counted. ExecuteComplianceTest relies on this side effect so every selected case starts
        /// without stale results. If an exception occurs, the count reached so far is returned.
        /// </summary>
        private int GetSelectedComplianceTestCount()
        {
            int iRetNumbOfSelTCs = 0;

            try
            {
                List<TestCaseHelper.TestCaseDetails> lstTCs = ModuleHelper.TestCaseList;
                for (int intLoopIndex = 0; intLoopIndex < lstTCs.Count; intLoopIndex++)
                {
                    if (lstTCs[intLoopIndex].IsSelected)
                    {
                        lstTCs[intLoopIndex].Reset();
                        iRetNumbOfSelTCs++;
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

            return iRetNumbOfSelTCs;
        }

        private void Default_EloadError_Clear()
        {

            // Clears the eload error only when the host runs in Automation mode, with a 1000 wait
            // before and after. In any other mode the call does nothing.
            if (FWAppObj.FWHost.ApplicationType == AppType.Automation)
            {
                m_TestCommObj.WaitFor(1000);
                objTester.Default_Eload_Error_Clear();
                m_TestCommObj.WaitFor(1000);
            }
        }



        /// <summary>
        /// Drives the whole run. It disables sink Tx and forces revision 2, counts and resets the
        /// selected cases, and applies the tester defaults. It then runs each selected case through
        /// a hard-wired class or one found by reflection, and finally re-enables Tx, switches the
        /// tester to sink values and restores the sub-sample setting. The stop checks return early,
        /// and an early return bypasses the re-enable and restore steps at the end.
        /// </summary>
        public bool ExecuteComplianceTest()
        {
            bool bRetVal = false;
            // The current sub-sample value is kept so it can be written back after the loop, which
            // forces 500 for every test.
            uint DefSubsampleValue  = m_TestCommObj.LSADC_FPGA_SUB_SAMPLE;
            try
            {
                //just for safty
                objTester.Enable_Disable_SinkTxOK(false);
                m_TestCommObj.WaitFor(3000);

                //Enforce Rev2 now
                objTester.SetTesterMsgRevNum(2, false);

                // Besides counting, this resets every selected case. With zero selected, the
                // tester is not reconfigured and only the closing Tx and sink steps run.
                int iTestCount = this.GetSelectedComplianceTestCount();
                if (iTestCount > 0)
                {
                    Configure_Tester_Default();

                    for (int intTestIndex = 0; intTestIndex < ModuleHelper.TestCaseList.Count; intTestIndex++)
                    {
                        // Reapplied on each iteration, so every test starts at 500 whatever the
                        // previous test left behind.
                        m_TestCommObj.LSADC_FPGA_SUB_SAMPLE = 500;


                        TestCaseHelper.TestCaseDetails testObj = ModuleHelper.TestCaseList[intTestIndex];
                        if (testObj.IsSelected)
                        {
                            // Without a loaded VIF the case is marked Incomplete with a reload
                            // message and not run. The loop then moves to the next case.
                            if (!ModuleHelper.IsVIFLoaded)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                                testObj.TestResultObject.UpdateTestDesc("Vendor info file was not loaded, Please load it and re-run again", -1, false);
                            }
                            else
                            {
                                // The true flag marks the start of the case in the debug log. The
                                // matching call after the dispatch passes false.
                                m_TestCommObj.DebugLogging(testObj.TestCaseEnum.DeclaredName(), true, DateTime.Now.ToLongTimeString(), testObj);

                                //User might have stop it from GUI
                                if (FWAppObj.FWHost.StopRunSequence)
                                {
                                    return false;
                                }

                                // The lookup matches a type's simple name to the enum's declared
                                // name. FirstOrDefault yields null when no type matches, which
                                // leads to the logging branch below. For the three enums handled
                                // explicitly, the result is looked up but not used.
                                Assembly thisAssembly = Assembly.GetExecutingAssembly();


                                //Get the type to use                                
                                Type getType = thisAssembly.GetTypes().FirstOrDefault(t => t.Name == testObj.TestCaseEnum.DeclaredName());


                                // Add packext type filter                                    
                                m_TestCommObj.m_StrmSrv.ConfigureMessageFilter(new List<MsgCatagory> { MsgCatagory.PacketType, MsgCatagory.ErrorType }, CommunicationPORT.PORT_A);

                                // The two QC4 branches also call Stop_Service after Validate. The
                                // SPT_5 branch and the reflection branch do not.
                                if (testObj.TestCaseEnum == ComplianceTestEnum.QC4_Voltage_and_Current)
                                {
                                    QC4_TID_13_Voltage_and_Current_Test obQC4_T = new QC4_TID_13_Voltage_and_Current_Test(testObj, m_TestCommObj);
                                    obQC4_T.Configure();
                                    obQC4_T.Validate();
                                    m_TestCommObj.Stop_Service(testObj.DisplayName, true, testObj);
                                    Default_EloadError_Clear();

                                }
                                else if (testObj.TestCaseEnum == ComplianceTestEnum.QC4p_LongCable_TL30)
                                {
                                    bool RunQC4Plus_LongCable_TL30 = true;

                                    // The flag is set to true just above, so this block runs
                                    // whenever the enum matches.
                                    if (RunQC4Plus_LongCable_TL30)
                                    {
                                        // Assertion collection is switched on before the current
                                        // limit test is constructed.
                                        ModuleHelper.IsAssertionsAdd = true;
                                        QC4_TID_3_Current_Limit_Test objLbl = new QC4_TID_3_Current_Limit_Test(testObj, m_TestCommObj);
                                        objLbl.Configure();
                                        objLbl.Validate();
                                        m_TestCommObj.Stop_Service(testObj.DisplayName, true, testObj);
                                        Default_EloadError_Clear();
                                    }
                                }

                                else if (testObj.TestCaseEnum == ComplianceTestEnum.SPT_5_Over_Current_Test)
                                {
                                    // SPT_5_Over_Current_Test is routed to the _Bck class here.
                                    // ExecuteTestCaseOffline instantiates the class whose name
                                    // equals the enum instead.
                                    SPT_5_Over_Current_Test_Bck objOC = new SPT_5_Over_Current_Test_Bck(testObj, m_TestCommObj);
                                    objOC.Configure();
                                    objOC.Validate();
                                    Default_EloadError_Clear();
                                }
                                else if (getType != null)
                                {
                                    // Activator needs the type to derive from TestCase and to have
                                    // a constructor taking (TestCaseDetails, PD_TesterCommCfg).
                                    // Otherwise the exception lands in the outer catch and ends
                                    // the loop for all remaining cases.
                                    TestCase obj = (TestCase)Activator.CreateInstance(getType, new object[] { testObj, m_TestCommObj });
                                    obj.Configure();
                                    obj.Validate();


                                    Default_EloadError_Clear();
                                }

                                else
                                    LogExceptionIntoDebugLogger(new Exception(string.Format("Unable to find test script which goes by the name {0}", testObj.TestCaseEnum.DeclaredName())));

                                
                                m_TestCommObj.DebugLogging(testObj.TestCaseEnum.DeclaredName(), false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                        } //Is selected?                    
                    } // for loop

                    if (FWAppObj.FWHost.StopRunSequence)
                    {
                        return false;
                    }
                } //Any test case selected?
            }
            catch (Exception objEx)
            {
                // After logging, Tx is enabled here, and execution then continues into the shared
                // tail, which enables it again and restores the settings.
                LogExceptionIntoDebugLogger(objEx);

                //Enable Tx only at the end.
                this.objTester.Enable_Disable_SinkTxOK(true);
                m_TestCommObj.WaitFor(3000);
            }

            //Enable Tx only at the end.
            this.objTester.Enable_Disable_SinkTxOK(true);
            m_TestCommObj.WaitFor(3000);

			// The run ends with the tester on sink values, while Configure_Tester_Default put it
			// on source values before the tests.
			objTester.SetControllerConfiguration(ControllerConfigEnum.SET_PD_SINK_VALUES);
			//reset to original subsamp value
            m_TestCommObj.LSADC_FPGA_SUB_SAMPLE = DefSubsampleValue;

            return bRetVal;
        }


        /// <summary>
        /// pdoIndex is 1-based: pdoIndex 1 reads SourceCaps_From_VIF[0]. The method returns false
        /// when the element is absent or an exception occurs, such as an index outside the list. In
        /// both cases decodedValue keeps the value the caller passed in.
        /// </summary>
        public bool Get_VIF_Elements(int pdoIndex, USB_PD_Module_C2_Enums objEnum, ref double decodedValue, List<VIFComplexType> SourceCaps_From_VIF)
        {
            bool bRetVal = true;
            try
            {
                VIFElementClass objVal = SourceCaps_From_VIF[pdoIndex - 1].GetVifElement(objEnum);
                if (objVal != null)
                {
                    decodedValue = objVal.DecodedVal;
                }
                else
                {
                    bRetVal = false;
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Get_Src_PD_OCP_OC_Threshold() -->> " + ex, DebLogIdentifier.Spt_Exception);
                bRetVal = false;
            }
            return bRetVal;
        }

        /// <summary>
        /// Copies the values of the VIF model's source PDO collection into a new list, in
        /// enumeration order. The out list is created before the try, so on failure the caller
        /// still gets an empty list rather than null.
        /// </summary>
        public void Update_SourcePDOList_Validate(out List<VIFComplexType> TempSourcePDO_To_Iterate)
        {
            TempSourcePDO_To_Iterate = new List<VIFComplexType>();

            try
            {
                var SourcePDO_Desc = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetSourcePDO();

                foreach (var val in SourcePDO_Desc)
                {
                    TempSourcePDO_To_Iterate.Add(val.Value);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Get_Src_PD_OCP_OC_Threshold() -->> " + ex, DebLogIdentifier.Spt_Exception);
            }

        }
        /// <summary>
        /// Writes the status result and its error text into the first selected case whose enum
        /// matches, then stops. Unselected cases are skipped even when they match, and no match
        /// leaves every result unchanged.
        /// </summary>
        public void UpdatePDC_Fail(ComplianceTestEnum testEnum, ReturnStatus stat)
        {
            try
            {

                for (int i = 0; i < ModuleHelper.TestCaseList.Count; ++i)
                {
                    TestCaseHelper.TestCaseDetails testObj = ModuleHelper.TestCaseList[i];
                    if (testObj.IsSelected)
                    {
                        if (testObj.TestCaseEnum == testEnum)
                        {
                            testObj.TestResultObject.UpdateTestResult(stat.PDCtestRes);
                            testObj.TestResultObject.UpdateTestDesc(stat.GetError(), -1, false);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

        }
        /// <summary>
        /// Puts the tester on source values, then sets it to accept PR, DR and VCONN swaps, in that
        /// order. Failures are logged only.
        /// </summary>
        public void Configure_Tester_Default()
        {
            try
            {

				objTester.SetControllerConfiguration(ControllerConfigEnum.SET_PD_SOURCE_VALUES);

				objTester.SendPRSwap(PR_SWAP_ENUM.PR_SWAP_ACCEPT, false, false);
                objTester.SendDRSwap(DR_SWAP_ENUM.DR_SWAP_ACCEPT);
                objTester.SendVCONNSwap(VCONN_SWAP_ENUM.VCONN_SWAP_ACCEPT, false, false);
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }
        #region Protocol helpers
        /// <summary>
        /// Fills objRetStat with the given result and status and a "not found" message that names
        /// the absolute protocol index. For example, "PPS Status" with MsgInd 35 and a capture
        /// start of 1200 reports index #1235.
        /// </summary>
        private void AddProtocolPacketMissingDescription(string expectedPacketName, PDMessage requestMsg, ReturnStatus objRetStat, TestResult testResult, bool testReturnStatus)
        {
            string testCriteria = "";
            // Only an Incomplete result appends the rerun hint to the message.
            if (testResult == TestResult.Incomplete) testCriteria = "Please rerun test case !";
            objRetStat.PDCtestRes = testResult;
            objRetStat.Status = testReturnStatus;
            objRetStat.UpdateError(expectedPacketName + " message expected to be at protocol index #" + this.GetProtocolIndReferDesc(requestMsg.MsgInd) + " not found." + testCriteria);
        }

        /// <summary>
        /// Converts a capture-relative message index to the absolute protocol index by adding
        /// ProtCapStartInd.
        /// </summary>
        private string GetProtocolIndReferDesc(int msgInd)
        {
            return (m_TestCommObj.ProtCapStartInd + msgInd).ToString();
        }

       

        /// <summary>
        /// This returns the index of ELOAD VALUE packet
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="setLoadValue"></param>
        /// <param name="stopConditionLoadValue"></param>
        /// <param name="InterEloadPktIndexGap"></param>
        /// <param name="PrevEloadPktIndex"></param>
        /// <returns></returns>        
        public int GetEloadPacketIndex(int startIndex, decimal setLoadValue, decimal stopConditionLoadValue, int InterEloadPktIndexGap = 0,int PrevEloadPktIndex = 0)
        {
            // Scans the assertion messages from startIndex and considers only ELoadValue messages.
            // It returns the list position, not MsgInd, of the first message that either matches
            // setLoadValue within limits or meets the stop condition. It returns -1 when the scan
            // ends or throws.
            int retVal = -1;
            try
            {
                for (int loopIndex = startIndex; loopIndex < m_TestCommObj.m_StrmSrv.GetAssertionMsgs.Count; loopIndex++)
                {
                    PDMessage pdMsg = m_TestCommObj.m_StrmSrv.GetAssertionMsgs[loopIndex];
                    if (pdMsg.msgType == MsgType.ELoadValue)
                    {
                        //For sink test equals work fine but for sorce test we must consider the range based on the present experimental value
                        double minLimitForLoad;
                        double maxLimitForLoad;

                        // Limits are recomputed for each ELoadValue message from the same inputs.
                        // A configured load is accepted when it lies inside [min, max].
                        ModuleHelper.GetValueLimits_SPT((double)setLoadValue,1, out minLimitForLoad, out maxLimitForLoad);

                        if (pdMsg.EloadConfiguredLoad >= minLimitForLoad && pdMsg.EloadConfiguredLoad <= maxLimitForLoad)
                        {
                            // With a gap of 0 any in-range load matches. Otherwise its MsgInd must
                            // be exactly the gap away from PrevEloadPktIndex: with Prev 10 and gap
                            // 3, only MsgInd 7 or 13 qualify.
                            if (InterEloadPktIndexGap == 0 || (Math.Abs(PrevEloadPktIndex - pdMsg.MsgInd) == InterEloadPktIndexGap))
                            {
                                return loopIndex;
                            }
                        }

                        // The stop condition needs a load at or below stopConditionLoadValue and a
                        // distance from PrevEloadPktIndex no larger than five gaps. With Prev 10
                        // and gap 2, MsgInd 20 passes (10 ≤ 10) and MsgInd 21 does not. With gap
                        // 0, only MsgInd equal to Prev passes.
                        if (pdMsg.EloadConfiguredLoad <= (double)(stopConditionLoadValue) && !(Math.Abs(PrevEloadPktIndex - pdMsg.MsgInd) > InterEloadPktIndexGap *5 ))
                        {
                            return loopIndex;
                        }
    
                    }//Is msg type
                    retVal = -1;
                }//for
            }//try
            catch (Exception ex)
            {
                retVal = -1;
                LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        
        #endregion

        /// <summary>
        /// 
        /// </summary>
        /// <param name="PDOList">Source PDO list</param>
        /// <param name="pdoIndex">Index of the PDO in PDOList</param>
        /// <param name="voltage_Volt">Vout for the load to be applied.</param>
        /// <param name="current_Amp">Loading current</param>
        /// <param name="currentStep_Amp"></param>
        /// <param name="LoopCountIndex"></param>
        /// <param name="minVoltageLevel_Volt"></param>
        /// <param name="maxLoadValue_Amp"></param>
        public void LoadCurrent(List<PsTestSelection> PDOList, int pdoIndex, double voltage_Volt, double current_Amp, double currentStep_Amp, List<byte> LoopCountIndex = null, double minVoltageLevel_Volt = -1, double maxLoadValue_Amp = 6.5, EloadMode eloadMode = EloadMode.Constant_Power)
        {
            #region LoadCurrent
            // Requests the PDO at pdoIndex, waits, then programs the tester to ramp the load up to
            // current foldback and checks that the firmware ran the configuration. PsIndex + 1
            // turns the list position into the 1-based object position used in the request.
            try
            {
                // The ramp starts below the target current. For example, current_Amp 3.0 with a
                // 0.5 A step gives loadDelta 0.35 and a start of 2650 mA, while any other step
                // size starts at 2750 mA.
                double loadDelta = 0.25;
                if (currentStep_Amp == 0.5)
                    loadDelta = 0.35;

                VoltageAndCurrentConfig objReq = new VoltageAndCurrentConfig((PDOList[pdoIndex].PsIndex + 1),
                                                                             voltage_Volt,
                                                                             current_Amp, 0);

                // -1 means "choose automatically". A non-fixed PDO requested above its minimum
                // voltage uses that minimum, for example 3.3 V for a PPS range starting at 3.3 V
                // requested at 9 V. Every other case uses 2.5 V.
                if (minVoltageLevel_Volt == -1)
                {
                    if (PDOList[pdoIndex].supplytype != PowerSupplyType.FixedSupply && objReq.RequestedVoltage > PDOList[pdoIndex].MinVoltage)
                        minVoltageLevel_Volt = PDOList[pdoIndex].MinVoltage;
                    else
                        minVoltageLevel_Volt = 2.5;
                }

                if (PDOList[pdoIndex].supplytype == PowerSupplyType.PPS)
                {
                    // The same request is written to both the EVENTS and the VCONN_EVENT register,
                    // a pattern repeated in every request below.
                    this.objTester.RequestPacketSetting_PPS(USbRegCode.USB_PD_PORTA_EVENTS_ADDR, (uint)objReq.PDOIndex, objReq.RequestedVoltage, objReq.RequestedCurrent, false, false, Request_Cfg_Type.REQUEST_PDO, true);
                    this.objTester.RequestPacketSetting_PPS(USbRegCode.USB_PD_PORTA_VCONN_EVENT_ADDR, (uint)objReq.PDOIndex, objReq.RequestedVoltage, objReq.RequestedCurrent, false, false, Request_Cfg_Type.REQUEST_PDO, true);
                }
                else
                {

                    // For non-PPS supplies, RequestedCurrent fills both current arguments, which
                    // ConfigureRequest_LoadCurrent passes as min-max and operating current.
                    this.objTester.RequestPacketSetting(USbRegCode.USB_PD_PORTA_EVENTS_ADDR, (uint)objReq.PDOIndex, objReq.RequestedCurrent, objReq.RequestedCurrent, false, false, false, true, Request_Cfg_Type.REQUEST_PDO);
                    this.objTester.RequestPacketSetting(USbRegCode.USB_PD_PORTA_VCONN_EVENT_ADDR, (uint)objReq.PDOIndex, objReq.RequestedCurrent, objReq.RequestedCurrent, false, false, false, true, Request_Cfg_Type.REQUEST_PDO);
                }
                m_TestCommObj.WaitFor(1000);

                // Amps and volts are scaled by 1000 for the tester. With the defaults, the maximum
                // load is 6500 and a 2.5 V floor becomes 2500.
                objTester.ConfigLoadUptoCurrentFoldback(((current_Amp - loadDelta) * 1000), (int)(currentStep_Amp * 1000), maxLoadValue_Amp * 1000, (minVoltageLevel_Volt * 1000), 750, eloadMode, CL_Loop_Count, true, VCONNLoading.OFF, 0, 0, 250);

                // Post-increment: the caller's list receives the count this call used, and the
                // next call uses the following value.
                if (LoopCountIndex != null)
                    LoopCountIndex.Add(CL_Loop_Count++);

                m_TestCommObj.VerifyIfFwConfigurationExecuted(2);
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            #endregion LoadCurrent
        }


        /// <summary>
        /// Looks for the PPSStatus messages after and before the packet under validation and reads
        /// the flag bit from each. It returns the global index of the later status when that one
        /// falls in its time window, and -1 otherwise. Both flags default to false. If no PPSStatus
        /// exists in a direction, that direction reports nothing.
        /// </summary>
        public int CheckifOmfFlagSet(PDMessage pktUnderValidation, TestCaseHelper.PDTestResult testObj, out bool CurOmfFlagValue, out bool PrvOmfFlagValue)
        {
            int sinkStandIndex = -1;

            CurOmfFlagValue = false;
            PrvOmfFlagValue = false;

            try
            {
                #region Current PPSSTATUS Rereview
                // The forward search starts at the packet's global index and advances with
                // GetNextPacket(-1) until it meets a PPSStatus or gets null.
                PDMessage ppsStatusMsg = m_TestCommObj.m_StrmSrv.GetNextPacket(pktUnderValidation.ActualGlobalIndex);
                while (ppsStatusMsg != null)
                {
                    if (ppsStatusMsg.msgType == MsgType.PPSStatus)
                    {
                        PDOElement PPS_STATUS = null;
                        // The following status must start within 0.9 of the packet. The preceding
                        // status is allowed only 0.6. A status outside its window fails the test
                        // with a "PPS Status ... not found" description.
                        if (Math.Abs(pktUnderValidation.dStartTime - ppsStatusMsg.dStartTime) <= 0.9)
                        {
                            sinkStandIndex = ppsStatusMsg.ActualGlobalIndex;
                            UsbPDHelper.TryGetPayloadMsgElement(ppsStatusMsg.PdoList, PDOEnum.OmfAndRealtimeFlags, out PPS_STATUS);
                            // Only the bit with value 8 is tested: ParamValue 12 (8 + 4) sets the
                            // flag, and ParamValue 4 leaves it false.
                            if ((PPS_STATUS.ParamValue & 8) != 0) CurOmfFlagValue = true;
                        }
                        else
                        {
                            ReturnStatus objRet = new ReturnStatus(false);
                            this.AddProtocolPacketMissingDescription("PPS Status", pktUnderValidation, objRet, TestResult.Fail, false);
                            testObj.UpdateTestResult(objRet.PDCtestRes);
                            testObj.UpdateTestDesc(objRet.GetError(), -1, false);
                        }
                        // The search stops at the first PPSStatus found whether or not it fell in
                        // the window, so a later, closer status is never considered.
                        break;
                    }

                    ppsStatusMsg = m_TestCommObj.m_StrmSrv.GetNextPacket(-1);
                }
                #endregion Current PPSSTATUS Rereview

                #region previous PPSSTATUS Rereview
                // Mirrors the forward search, walking backward with GetPreviousPacket(-1) and
                // setting PrvOmfFlagValue instead.
                ppsStatusMsg = m_TestCommObj.m_StrmSrv.GetPreviousPacket(pktUnderValidation.ActualGlobalIndex);
                while (ppsStatusMsg != null)
                {
                    if (ppsStatusMsg.msgType == MsgType.PPSStatus)
                    {
                        PDOElement PPS_STATUS = null;
                        if (Math.Abs(pktUnderValidation.dStartTime - ppsStatusMsg.dStartTime) <= 0.6)
                        {
                            UsbPDHelper.TryGetPayloadMsgElement(ppsStatusMsg.PdoList, PDOEnum.OmfAndRealtimeFlags, out PPS_STATUS);
                            if ((PPS_STATUS.ParamValue & 8) != 0) PrvOmfFlagValue = true;
                        }
                        else
                        {
                            ReturnStatus objRet = new ReturnStatus(false);
                            this.AddProtocolPacketMissingDescription("PPS Status", pktUnderValidation, objRet, TestResult.Fail, false);
                            testObj.UpdateTestResult(objRet.PDCtestRes);
                            testObj.UpdateTestDesc(objRet.GetError(), -1, false);
                        }
                        break;
                    }

                    ppsStatusMsg = m_TestCommObj.m_StrmSrv.GetPreviousPacket(-1);
                }
                #endregion previous PPSSTATUS Rereview
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return sinkStandIndex;
        }


        /// <summary>
        /// Waits 1500 in total, in three steps of 500, after a request is sent so the request
        /// sequence can be captured before it is searched.
        /// </summary>
        public void WaitForREQMessageCapture()
        {
            m_TestCommObj.WaitFor(500);
            m_TestCommObj.WaitFor(500);
            m_TestCommObj.WaitFor(500);
        }

        /// <summary>
        /// For each percentage in IorVlst, requests PDOInd with both currents scaled by that
        /// percentage. It then finds the resulting request sequence and, on success, sets the eload
        /// to the same share of the PDO current and waits 1000. A failed step makes the result
        /// false and the loop continues. For example, {50, 100} with OperatingCurrent 3 requests
        /// 1.5 A, then 3.0 A.
        /// </summary>
        public bool ConfigureRequest_LoadCurrent(int portNumber, TestCaseHelper.PsTestSelection PDOInd, List<double> IorVlst, bool SetGiveBackFlag = false, double MinMaxCurrent = 0, double OperatingCurrent = 0, int MaxVoltPDO_Index = 0)
        {
            bool bRetVal = true;

            TestCaseHelper.ReturnStatus retStatReq = null;
            TestCaseHelper.PDTestResult ReqValidationTest = new TestCaseHelper.PDTestResult("Validate Request Message", "");
            try
            {
                // A MaxVoltPDO_Index of 0 means "work it out". The voltage history is cleared
                // first, so the highest non-PPS voltage in that port's latest source capabilities
                // is picked afresh.
                if (MaxVoltPDO_Index == 0)
                {
					m_requestedVoltages.Clear();
					if (portNumber == 1)
                    {
                        List<TestCaseHelper.PsTestSelection> _PDOinf = m_TestCommObj.objHelper.GetPDOListFromLastSrcPkt(m_TestCommObj.m_StrmSrv.GetCCLineMsg);
                        MaxVoltPDO_Index = GetPDOWithMaxVolt(_PDOinf);
                    }
                    else if (portNumber == 2)
                    {
                        //For this case use Pdo list From portB
                        List<TestCaseHelper.PsTestSelection> _PDOinf = m_TestCommObj.objHelper.GetPDOListFromLastSrcPkt(m_TestCommObj.m_StrmSrv.GetAssertionMsgs_PortB);
                        MaxVoltPDO_Index = GetPDOWithMaxVolt(_PDOinf);
                    }
                }


                // The tester routes by the static CommPORT, so the port must be chosen before any
                // request is issued.
                if (portNumber == 1)
                {
                    PD_Controller.CommPORT = CommunicationPORT.PORT_A;
                }
                else
                {
                    PD_Controller.CommPORT = CommunicationPORT.PORT_B;
                }

          

                for (int i = 0; i < IorVlst.Count; i++)
                {
                    int curIndex = 0;

                    // The message count is captured before the request is sent and handed to
                    // GetRequestPacketSequence, so the search is anchored at messages arriving
                    // after this request.
                    if (portNumber == 1)
                        curIndex = m_TestCommObj.m_StrmSrv.GetCCLineMsg.Count;
                    else
                        curIndex = m_TestCommObj.m_StrmSrv.GetCCLineMsg_PortB.Count;

                    // The stored index is the max-voltage PDO found above, not PDOInd, and it is
                    // rewritten on every step.
                    if (m_RequestedPdoIndex.ContainsKey(portNumber))
                        m_RequestedPdoIndex[portNumber] = MaxVoltPDO_Index;
                    else
                        m_RequestedPdoIndex.Add(portNumber, MaxVoltPDO_Index);
                    
                    objTester.RequestPacketSetting(USbRegCode.USB_PD_PORTA_EVENTS_ADDR, (uint)PDOInd.PsIndex + 1, MinMaxCurrent * (IorVlst[i] / 100.0), OperatingCurrent * (IorVlst[i] / 100.0), SetGiveBackFlag, false, true, false);//REQUEST_FIXED_OP_MIN_MAX_CURRENT
                    objTester.RequestPacketSetting(USbRegCode.USB_PD_PORTA_VCONN_EVENT_ADDR, (uint)PDOInd.PsIndex + 1, MinMaxCurrent * (IorVlst[i] / 100.0), OperatingCurrent * (IorVlst[i] / 100.0), SetGiveBackFlag, false, true, false);//REQUEST_FIXED_OP_MIN_MAX_CURRENT
                    WaitForREQMessageCapture();
                    //Wait for Request seq.
                    PDMessage reqMsg, acceptMsg, psRdyMsg;

                    // The expected current is PDOInd.Current scaled by the same percentage, with
                    // 0.0 as the voltage argument.
                    retStatReq = qc_pps_helper_obj.GetRequestPacketSequence(PDOInd.PsIndex + 1, (PDOInd.Current * (IorVlst[i] / 100.0)), 0.0, out reqMsg, out acceptMsg, out psRdyMsg, 0, curIndex, portNumber);
                    if(retStatReq.Status)
                    {
                        // For example, a 3 A PDO at 75% gives 2.25. Port A loads through eload
                        // channel argument 1 and port B through 3.
                        double loadCurrent_A = Math.Round((PDOInd.Current * (IorVlst[i] / 100.0)), 2);
                        if (portNumber == 1)
                        {
                            PD_Controller.CommPORT = CommunicationPORT.PORT_A;
                            objTester.ConfigEload(1, loadCurrent_A, true, 0, false,100);
                        }
                        else
                        {
                            PD_Controller.CommPORT = CommunicationPORT.PORT_B;
                            objTester.ConfigEload(3, loadCurrent_A, true, 0, false, 100);
                        }   
                        m_TestCommObj.WaitFor(1000);
                    }
                    else
                    {
                        bRetVal = false;
                    }
                 }

            }
            catch (Exception ex)
            {
                // On an exception the result is false and routing goes back to port A. The line
                // after the catch repeats that reset, so normal and failed returns both leave
                // PORT_A.
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_PPS_Factory -->> ConfigureRequest_LoadCurrent" + ex, DebLogIdentifier.Spt_Exception);
                PD_Controller.CommPORT = CommunicationPORT.PORT_A;
            }
            PD_Controller.CommPORT = CommunicationPORT.PORT_A;
            return bRetVal;
        }

        /// <summary>
        /// Wraps GetPdoWithMaxVolt. A result of 0 is taken to mean every eligible voltage has been
        /// used, so the history is cleared and the search runs once more. That second search can
        /// still return 0 when index 0 is the only candidate or nothing exceeds 5 V.
        /// </summary>
        public int GetPDOWithMaxVolt(List<TestCaseHelper.PsTestSelection> PDOlstPort)
        {
            int PDO_Index = GetPdoWithMaxVolt(PDOlstPort);
            
            //Means that it is done
            if (PDO_Index == 0)
            {
                m_requestedVoltages.Clear();
                PDO_Index = GetPdoWithMaxVolt(PDOlstPort);
            }

            return PDO_Index;
        }

        /// <summary>
        /// Collects the EloadConf packets strictly between startIndex and stopIndex and pairs the
        /// i-th packet with the i-th of seven load fractions. For each pair it averages VBUS
        /// current and voltage starting 0.1 after the packet. Current outside limits gives
        /// Incomplete, and voltage outside ±10% of the PDO voltage gives Fail. Fewer than seven
        /// packets throws inside the loop; the exception is logged and the remaining steps are
        /// skipped.
        /// </summary>
        public void ValidateMaxVoltageAndCurrent_ForReq(int pdoIndex, TestCaseHelper.PDTestResult objtestCase , int startIndex, int stopIndex, int portNumber = 1)
        {
            try
            {
                // Defaults to port A's message list and source capabilities, replaced by port B's
                // when portNumber is 2.
                List<PDMessage> TempList = m_TestCommObj.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList;
                List<TestCaseHelper.PsTestSelection> pdoList = m_TestCommObj.objHelper.GetPDOListFromLastSrcPkt(m_TestCommObj.m_StrmSrv.GetCCLineMsg);
                if (portNumber == 2)
                {
                    TempList = m_TestCommObj.m_StrmSrv.ObjCClinestreamer_PortB.TotalmsgList;
                    pdoList = m_TestCommObj.objHelper.GetPDOListFromLastSrcPkt(m_TestCommObj.m_StrmSrv.GetCCLineMsg_PortB);
                }

                List<PDMessage> EloadPackets = new List<PDMessage>();
                for (int i = startIndex + 1; i < stopIndex; i++)
                {
                    if (TempList[i].msgTypeSec == MsgTypeSec.EloadConf)
                    {
                        EloadPackets.Add(TempList[i]);
                    }
                }

              
                LSADC_Channel ChVbus_VLT;
                LSADC_Channel ChVbus_CRNT;
                
                if (portNumber == 1)
                {
                    ChVbus_VLT = LSADC_Channel.VBUS_A;
                    ChVbus_CRNT = LSADC_Channel.VBUSA_CON_ILIM;

                }
                else
                {
                  
                    ChVbus_VLT = LSADC_Channel.VBUSB;
                    ChVbus_CRNT = LSADC_Channel.VBUSB_CON_ILIM;
                }



                // The load pattern rises 25, 50, 75 and 95% and falls back 75, 50 and 25%. This
                // matches the first seven steps the AllFixed request methods apply.
                List<double> LoadValue = new List<double>();
                LoadValue.Add(0.25);
                LoadValue.Add(0.50);
                LoadValue.Add(0.75);
                LoadValue.Add(.95);
                LoadValue.Add(0.75);
                LoadValue.Add(0.50);
                LoadValue.Add(0.25);




                for (int i = 0; i < LoadValue.Count; i++)
                {
                    // The source capabilities are re-read as of each eload packet's global index,
                    // so the expected current follows the capabilities in force at that step.
                    pdoList = m_TestCommObj.objHelper.GetPDOListFromLastSrcPkt(m_TestCommObj.m_StrmSrv.GetCCLineMsg, true, EloadPackets[i].ActualGlobalIndex);
                    if (portNumber == 2)
                    {
                        pdoList = m_TestCommObj.objHelper.GetPDOListFromLastSrcPkt(m_TestCommObj.m_StrmSrv.GetCCLineMsg_PortB, true, EloadPackets[i].ActualGlobalIndex);
                    }


                    // For example, a 3 A PDO at the 0.75 step expects 2.25 A. An expected value
                    // below 1 A widens the tolerance from 0.1 to 0.12.
                    double expCrnt = pdoList[pdoIndex].Current * LoadValue[i];

                    double measVoltage = pdoList[pdoIndex].Voltage;


                    double tolerance = 0.1;

                    if (expCrnt < (1))
                    {
                        //Increasing tolerance for negative edge measurements.
                        tolerance = 0.12;

                    }

                    double PdIOAccuracyInPercentage = 0.1;



                    double minLoadCrnt = 0;
                    double maxLoadCrnt = 0;
                    ModuleHelper.GetLoadCurrentMinMaxLimit(expCrnt, tolerance, out minLoadCrnt, out maxLoadCrnt);


                    // For example, a 9 V PDO gives a voltage window of 8.1 to 9.9 V.
                    double expMinVolt = measVoltage * (1 - PdIOAccuracyInPercentage);
                    double expMaxVolt = measVoltage * (1 + PdIOAccuracyInPercentage);

                    // Both channels are averaged from 0.1 after the packet's start with a window
                    // argument of 1. Each reading is then logged at Error level whatever the
                    // outcome.
                    double AvgCrnt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ChVbus_CRNT, EloadPackets[i].dStartTime + 0.1, 1);
                    double AvgVlt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)ChVbus_VLT, EloadPackets[i].dStartTime + 0.1, 1);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("EloadPacket Index:{0}, VbusV:{1}V and VbusA:{2}A", EloadPackets[i].ActualGlobalIndex,AvgVlt,AvgCrnt), DebLogIdentifier.Spt_Exception);

                    if ((AvgCrnt >= minLoadCrnt && AvgCrnt <= maxLoadCrnt))
                    {
                        if (AvgVlt >= expMinVolt && AvgVlt <= expMaxVolt)
                        {
                            objtestCase.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            objtestCase.UpdateTestResult(TestResult.Fail);
                            objtestCase.UpdateTestDesc(  string.Format("Measured vbus voltage at time {0} s ",EloadPackets[i].dStartTime + 0.1) +
                                                        string.Format("is {0} V but expected limit [{1} ~ {2}] V",Math.Round(AvgVlt, 3), Math.Round(expMinVolt, 3), Math.Round(expMaxVolt,3) ) , -1, false);
                        }

                    }
                    else
                    {
                        objtestCase.UpdateTestResult(TestResult.Incomplete);
                        objtestCase.UpdateTestDesc(string.Format("Measured vbus current at time {0} s ", EloadPackets[i].dStartTime + 0.1) +
                                                    string.Format("is {0} A but expected limit [{1} ~ {2}] A", Math.Round(AvgCrnt,3), minLoadCrnt, maxLoadCrnt), -1, false);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ValidateMaxVoltageAndCurrent_ForReq -->>" + ex, DebLogIdentifier.Spt_Exception);
            }
        }

        /// <summary>
        /// Finds when the port's current first reaches half of maxCrnt and averages the current
        /// over 0.5 starting 0.25 later. It checks that average against maxCrnt with tolerance 0.2,
        /// checks the minimum voltage in the same window against 4.75 V, and finally checks the
        /// other port for droop from 0.1 before the crossing. For example, maxCrnt 3 sets the
        /// crossing threshold at 1.5 A.
        /// </summary>
        private void ValidateNonPdPort(TestCaseHelper.PDTestResult testObj, int portNumber, double maxCrnt)
        {
            
            try
            {
           
                LSADC_Channel chVbusCrnt, chVbusVlt;
                
                
                if (portNumber == 1)
                {
                    chVbusVlt = LSADC_Channel.VBUS_A;
                    chVbusCrnt = LSADC_Channel.VBUSA_CON_ILIM;

                }
                else
                {
                  
                    chVbusVlt = LSADC_Channel.VBUSB;
                    chVbusCrnt = LSADC_Channel.VBUSB_CON_ILIM;
                }



                double clkTick1 = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)chVbusCrnt, 0, 0, maxCrnt * 0.5, true);
                double timeStamp  = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(clkTick1);

                double avgvalVbusCrnt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)chVbusCrnt, timeStamp + 0.25, 0.5, true);

                double minLoadCrnt = 0;
                double maxLoadCrnt = 0;
                ModuleHelper.GetLoadCurrentMinMaxLimit(maxCrnt, 0.2, out minLoadCrnt, out maxLoadCrnt);

                // A current outside the limits makes the result Incomplete rather than Fail. The
                // voltage check that follows can still record Fail or Pass.
                if (avgvalVbusCrnt < minLoadCrnt || avgvalVbusCrnt > maxLoadCrnt)
                {
                    testObj.UpdateTestResult(TestResult.Incomplete);
                    testObj.UpdateTestDesc("Unexpected load levels detected on port#" + portNumber.ToString() + ", VBus measured at :" + avgvalVbusCrnt.ToString("0.##") + " A, Expected to be :" + maxCrnt.ToString("0.##") + " A", -1, false);
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Pass);
                }

                double minVbusVlt, maxVbusVlt;
                FWAppObj.FWHost.RTDataManager.GetAverageValue((int)chVbusVlt, timeStamp + 0.25, 0.5, out minVbusVlt, out maxVbusVlt, true);
                if (minVbusVlt < 4.75)
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Source voltage initially droops, and falls below vSafe5VTransition, Voltage measured at " + minVbusVlt.ToString("0.###"), -1, false);
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Pass);
                }

                // The droop check runs on a fresh instance, whose constructor repeats the tester
                // setup. CheckOtherPortForDroop picks the other port's channel itself, so the
                // channel passed here is replaced.
                PD3_PPS_Factory otherPortFactory = new PD3_PPS_Factory(m_TestCommObj);
                otherPortFactory.CheckOtherPortForDroop(portNumber, testObj, chVbusVlt, timeStamp - 0.1);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> ValidateNonPdPort()" + ex, DebLogIdentifier.Spt_Exception);
            }
        }

		/// <summary>
		/// Configures the selected port as a PPS sink with QC legacy mode enabled, then returns it
		/// to the default 5V configuration and reads packets twice. It toggles both ports' eloads
		/// between 1 and 0 and scans port B's assertion messages for a zero-load setting directly
		/// followed by a VBUS sample below 4.8 V. It finishes by restoring the empty device
		/// configuration and leaves CommPORT on PORT_B.
		/// </summary>
		private void AttachAndLoadNonPdPort(TestCaseHelper.PDTestResult testObj, int portNumber)
        {
            try
            {
                if (portNumber == 1)
                    {
                    PD_Controller.CommPORT = CommunicationPORT.PORT_A;
                }
                else
                {
                    PD_Controller.CommPORT = CommunicationPORT.PORT_B;
                }
              

                //configure port B; set the device as PPS, and change from default 5V mode to RDO accepting mode;
                this.m_TestCommObj.objTester.SetControllerConfiguration(ControllerConfigEnum.PPS_SET_DEVICE_CONFIGURATN);
                this.m_TestCommObj.objTester.SetControllerConfiguration(ControllerConfigEnum.PD_CONFIG_PPS_SINK);
                this.m_TestCommObj.objTester.SetControllerConfiguration(ControllerConfigEnum.PD_CONFIG_PPS_SINK_DYNAMIC_TIME_2_SAMPLE);
                
				//start PD_Comm_Err_Monitor_CC1
				this.m_TestCommObj.objTester.ConfigurePDInterrupts(true);
				//QC charge mode enable, which exposes QC charge capability
				this.m_TestCommObj.objTester.QC_Legacy_start_Cmd(true, false);
				//enable QC protocol
				this.m_TestCommObj.objTester.EnableQcLegacyMode(true);

                m_TestCommObj.WaitFor(1000);
                //use default 5V connection; because getPDC_SrcCapandStatus() error whenever there is no connection;
                this.m_TestCommObj.objTester.SetControllerConfiguration(ControllerConfigEnum.SET_DEVICE_SET_DEAFULT_CONFIG);


                this.m_TestCommObj.Read_All_Packets_Dynamic_Delay();

                this.m_TestCommObj.Read_All_Packets_Dynamic_Delay();

              
                // The inner loop alternates a load of 1 and 0 on port A (eload argument 1) and
                // then port B (argument 3), each followed by a 1000 wait. Two outer passes give
                // four load changes per port.
                List<double> LoadValue = new List<double>();
				LoadValue.Add(1);
				LoadValue.Add(0);

				//Eload four consecutive cycles
				int startIndex = m_TestCommObj.m_StrmSrv.GetAssertionMsgs_PortB.Count;
				for (int j = 0; j < 2; ++j)
				{
					for (int i = 0; i < LoadValue.Count; ++i)
					{
						PD_Controller.CommPORT = CommunicationPORT.PORT_A;
						objTester.ConfigEload(1, LoadValue[i], true, 0, false);
						m_TestCommObj.WaitFor(1000);

						PD_Controller.CommPORT = CommunicationPORT.PORT_B;
						objTester.ConfigEload(3, LoadValue[i], true, 0, false);
						m_TestCommObj.WaitFor(1000);
					}
				}
				List<PDMessage> TempList_PortB = m_TestCommObj.m_StrmSrv.GetAssertionMsgs_PortB;

				testObj.UpdateTestResult(TestResult.Pass);
				double timeStamp = 0.0;
				// Stopping two short of the end keeps i + 1 and i + 2 inside the list. The pattern
				// needs an ELoadValue message immediately followed by a VBUS_Voltage sample.
				for (int i = startIndex; i < TempList_PortB.Count - 2; ++i)
				{
					if ((TempList_PortB[i + 1].msgType == MsgType.ELoadValue) && (TempList_PortB[i + 2].msgType == MsgType.VBUS_Voltage))
					{
						if (TempList_PortB[i + 1].EloadConfiguredLoad == 0 && TempList_PortB[i + 2].ADCData < 4.8)
						{
							testObj.UpdateTestResult(TestResult.Fail);
							// timeStamp holds the message position i, not a time. The description
							// below uses it as an index and multiplies it by the sub-sample value:
							// i = 40 with a sub-sample of 500 reports 20000.
							timeStamp = i;
							break;
						}
					}
				}
				// The Pass set before the scan stays unless a dip was found, so a port B list with
				// no new messages passes.
				if (testObj.TestResult == TestResult.Fail)
				{
					testObj.UpdateTestDesc((string.Format("{0} port drew current causes VBUS < 4.8V, [{1}]s Samp.Index [{2}]", BeltaRex.PD_Controller.GetPortStrArrow, TempList_PortB[(int)timeStamp + 1].dStartTime,timeStamp * m_TestCommObj.LSADC_FPGA_SUB_SAMPLE)), (int)timeStamp, false);
				}
				else
				{
					testObj.UpdateTestDesc(string.Format("{0} port output NO 5V overshoot for 4 consecutive cycles", BeltaRex.PD_Controller.GetPortStrArrow));
				}

				PD_Controller.CommPORT = CommunicationPORT.PORT_B;
				//revert back to empty device configuration, required by the entire code
				this.m_TestCommObj.objTester.SetControllerConfiguration(ControllerConfigEnum.EMPTY_DEVICE_CONFIG);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> AttachAndLoadNonPdPort()" + ex, DebLogIdentifier.Spt_Exception);
            }
        }


        /// <summary>
        /// For each fixed PDO in port A's latest source capabilities, requests it at full current
        /// on the chosen port (eload argument 1 for port A, 3 for port B). It records the PsIndex
        /// and steps the load through 25, 50, 75, 95, 75, 50, 25 and 0% for 3000 each, then zeroes
        /// the load. At the 95% step it runs the non-PD attach-and-load check on port B. Exceptions
        /// are not caught here and reach the caller.
        /// </summary>
        public void RequestMaxVolatgeAndCurrent_AllFixed_PDO_PD_NonPD(TestCaseHelper.PDTestResult NonPDPortTest_B, int portNumber , bool setGiveBack = false, double minMaxCrnt = 0, double OperatingCrnt = 0, bool bothPortsPD = false)
        {

            List<TestCaseHelper.PsTestSelection> pdoList = m_TestCommObj.objHelper.GetPDOListFromLastSrcPkt(m_TestCommObj.m_StrmSrv.GetCCLineMsg);

                for (int i = 0; i < pdoList.Count; i++)
                {

                    if ((pdoList[i].supplytype == PowerSupplyType.FixedSupply))
                    {
                        int curPdo = 1;
                        if (portNumber == 1)
                        {
                            PD_Controller.CommPORT = CommunicationPORT.PORT_A;
                        }
                        else
                        {
                            PD_Controller.CommPORT = CommunicationPORT.PORT_B;
                            curPdo = 3;
                        }
                        // pdoList is indexed by PsIndex, which relies on each entry's PsIndex
                        // equalling its position in the list.
                        int pdoIndx = pdoList[i].PsIndex;

                        if (m_RequestedPdoIndex.ContainsKey(portNumber))
                            m_RequestedPdoIndex[portNumber] = pdoIndx;
                        else
                            m_RequestedPdoIndex.Add(portNumber, pdoIndx);

                        objTester.RequestPacketSetting(USbRegCode.USB_PD_PORTA_EVENTS_ADDR, (uint)pdoList[pdoIndx].PsIndex + 1, pdoList[pdoIndx].Current, pdoList[pdoIndx].Current, setGiveBack, false, false, false);
                        objTester.RequestPacketSetting(USbRegCode.USB_PD_PORTA_VCONN_EVENT_ADDR , (uint)pdoList[pdoIndx].PsIndex + 1, pdoList[pdoIndx].Current, pdoList[pdoIndx].Current, setGiveBack, false, false, false);
                        m_TestCommObj.Read_All_Packets_Dynamic_Delay();

                        if (PD_Controller.CommPORT == CommunicationPORT.PORT_A)
                        {
                            reqSentfromPortA.Add(pdoList[pdoIndx].PsIndex);
                        }
                        else
                        {
                            reqSentfromPortB.Add(pdoList[pdoIndx].PsIndex);
                        }

                        List<double> LoadPct = new List<double>();                        
                        LoadPct.Add(0.25);
                        LoadPct.Add(0.50);
                        LoadPct.Add(0.75);
                        LoadPct.Add(.95);
                        LoadPct.Add(0.75);
                        LoadPct.Add(0.50);
                        LoadPct.Add(0.25);
                        LoadPct.Add(0.0);

                        double loadCurr = 0;
                        for (int j = 0; j < LoadPct.Count; j++)
                        {
                            // The exact comparison works because 0.95 is the same literal stored
                            // in LoadPct. For a 3 A PDO the steps are 0.75, 1.5, 2.25, 2.85, 2.25,
                            // 1.5, 0.75 and 0 A.
                            if (LoadPct[j] != 0.95) // 0.95 during maxCurrent load
                            {
                                loadCurr = pdoList[pdoIndx].Current * LoadPct[j];
                                objTester.ConfigEload(curPdo, loadCurr, true, 0, false, 100);

                                m_TestCommObj.WaitFor(3000);
                            }
                            else
                            {
                                loadCurr = pdoList[pdoIndx].Current * LoadPct[j];

                                objTester.ConfigEload(curPdo, loadCurr, true, 0, false, 100);
                                m_TestCommObj.WaitFor(3000);

                                // The non-PD check needs port B selected. Routing is set back to
                                // port A afterwards, and the remaining steps go through port A.
                                PD_Controller.CommPORT = CommunicationPORT.PORT_B;
                                AttachAndLoadNonPdPort(NonPDPortTest_B, 2);
                                PD_Controller.CommPORT = CommunicationPORT.PORT_A;
                            }
                        }

                        m_TestCommObj.Read_All_Packets_Dynamic_Delay();

                        objTester.ConfigEload(curPdo, 0, true, 0, false, 100);
                        m_TestCommObj.WaitFor(3000);
                        m_TestCommObj.Read_All_Packets_Dynamic_Delay();

                        PD_Controller.CommPORT = CommunicationPORT.PORT_A;

                    }
                }
        }


        /// <summary>
        /// Like the PD/non-PD variant, except port B uses eload argument 4. At the 95% step, when
        /// two ports exist and bothPortsPD is set, it also requests the first fixed port B PDO with
        /// the same voltage and runs the full 8-step load pattern on port B. The finally block
        /// switches both eloads off in Automation mode, port B first, even after an exception.
        /// </summary>
        public void RequestMaxVolatgeAndCurrent_AllFixed_PDO(int portNumber, bool setGiveBack = false, double minMaxCrnt = 0, double OperatingCrnt = 0, bool bothPortsPD = false)
        {
            try
            {
                List<TestCaseHelper.PsTestSelection> pdoList = null;

                pdoList = m_TestCommObj.objHelper.GetPDOListFromLastSrcPkt(m_TestCommObj.m_StrmSrv.GetCCLineMsg);

                for (int i = 0; i < pdoList.Count; i++)
                {

                    if ((pdoList[i].supplytype == PowerSupplyType.FixedSupply))
                    {
                        int curPdo = 1;
                        if (portNumber == 1)
                        {
                            PD_Controller.CommPORT = CommunicationPORT.PORT_A;
                        }
                        else
                        {
                            PD_Controller.CommPORT = CommunicationPORT.PORT_B;
                            curPdo = 4;
                        }
                        int pdoIndx = pdoList[i].PsIndex;
                        objTester.RequestPacketSetting(USbRegCode.USB_PD_PORTA_EVENTS_ADDR, (uint)pdoList[pdoIndx].PsIndex + 1, pdoList[pdoIndx].Current, pdoList[pdoIndx].Current, setGiveBack, false, false, false);
                        objTester.RequestPacketSetting(USbRegCode.USB_PD_PORTA_VCONN_EVENT_ADDR , (uint)pdoList[pdoIndx].PsIndex + 1, pdoList[pdoIndx].Current, pdoList[pdoIndx].Current, setGiveBack, false, false, false);

                        m_TestCommObj.Read_All_Packets_Dynamic_Delay();


                        if (PD_Controller.CommPORT == CommunicationPORT.PORT_A)
                        {
                            reqSentfromPortA.Add(pdoList[pdoIndx].PsIndex);
                        }
                        else
                        {
                            reqSentfromPortB.Add(pdoList[pdoIndx].PsIndex);
                        }
                        List<double> LoadPct = new List<double>();
                        LoadPct.Add(0.25);
                        LoadPct.Add(0.50);
                        LoadPct.Add(0.75);
                        LoadPct.Add(.95);
                        LoadPct.Add(0.75);
                        LoadPct.Add(0.50);
                        LoadPct.Add(0.25);
                        LoadPct.Add(0);

                        double loadCurr = 0;
                        for (int j = 0; j < LoadPct.Count; j++)
                        {
                            if (LoadPct[j] != 0.95) // 0.95 during maxCurrent load
                            {
                                loadCurr = pdoList[pdoIndx].Current * LoadPct[j];
                                objTester.ConfigEload(curPdo, loadCurr, true, 0, false,100);

                                m_TestCommObj.WaitFor(3000);
                            }
                            else
                            {
                                loadCurr = pdoList[pdoIndx].Current * LoadPct[j];

                                objTester.ConfigEload(curPdo, loadCurr, true, 0, false,100);
                                m_TestCommObj.WaitFor(3000);

                                if (ModuleHelper.TbtPortNo == PortCount.Two && bothPortsPD)
                                {
                                    List<TestCaseHelper.PsTestSelection> PortB_pdoList = m_TestCommObj.objHelper.GetPDOListFromLastSrcPkt(m_TestCommObj.m_StrmSrv.GetCCLineMsg_PortB);

                                    double PortA_force_pdo_voltage = pdoList[pdoIndx].Voltage;
                                    bool found = false; int portBId = 0;
                                    for (int x = 0; x < PortB_pdoList.Count; x++)
                                    {
                                        if ((PortB_pdoList[x].supplytype == PowerSupplyType.FixedSupply))
                                        {
                                            // Voltages are compared for exact equality, so a port
                                            // B PDO must report the identical value, for example
                                            // 9.0 for 9.0.
                                            if (PortB_pdoList[x].Voltage == PortA_force_pdo_voltage)
                                            {
                                                found = true;
                                                portBId = x;
                                                break;
                                            }
                                        }
                                    }

                                    if (found)
                                    {
                                        List<double> LoadPctPD = new List<double>();
                                        LoadPctPD.Add(0.25);
                                        LoadPctPD.Add(0.50);
                                        LoadPctPD.Add(0.75);
                                        LoadPctPD.Add(.95);
                                        LoadPctPD.Add(0.75);
                                        LoadPctPD.Add(0.50);
                                        LoadPctPD.Add(0.25);
                                        LoadPctPD.Add(0);

                                        PD_Controller.CommPORT = CommunicationPORT.PORT_B;
                                        objTester.RequestPacketSetting(USbRegCode.USB_PD_PORTA_EVENTS_ADDR, (uint)PortB_pdoList[portBId].PsIndex + 1, PortB_pdoList[portBId].Current, PortB_pdoList[portBId].Current, setGiveBack, false, false, false);
                                        objTester.RequestPacketSetting(USbRegCode.USB_PD_PORTA_VCONN_EVENT_ADDR , (uint)PortB_pdoList[portBId].PsIndex + 1, PortB_pdoList[portBId].Current, PortB_pdoList[portBId].Current, setGiveBack, false, false, false);
                                        m_TestCommObj.Read_All_Packets_Dynamic_Delay();

                                        // CommPORT was set to PORT_B just above, so the port B
                                        // list is the one updated here.
                                        if (PD_Controller.CommPORT == CommunicationPORT.PORT_A)
                                        {
                                            reqSentfromPortA.Add(pdoList[pdoIndx].PsIndex);
                                        }
                                        else
                                        {
                                            reqSentfromPortB.Add(PortB_pdoList[portBId].PsIndex);
                                        }

                                        for (int x = 0; x < LoadPctPD.Count; x++)
                                        {

                                            loadCurr = PortB_pdoList[portBId].Current * LoadPctPD[x];
                                            objTester.ConfigEload(4, loadCurr, true, 0, false,100);

                                            m_TestCommObj.WaitFor(3000);
                                        }

                                        m_TestCommObj.Read_All_Packets_Dynamic_Delay();
                                        objTester.ConfigEload(4, 0, true, 0, false,100);
                                        m_TestCommObj.WaitFor(3000);
                                        m_TestCommObj.Read_All_Packets_Dynamic_Delay();
                                    }
                                    PD_Controller.CommPORT = CommunicationPORT.PORT_A;
                                }
                            }
                        }

                        m_TestCommObj.Read_All_Packets_Dynamic_Delay();

                        objTester.ConfigEload(curPdo, 0, true, 0, false,100);
                        m_TestCommObj.WaitFor(3000);
                        m_TestCommObj.Read_All_Packets_Dynamic_Delay();

                        PD_Controller.CommPORT = CommunicationPORT.PORT_A;

                    }

                }

            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            finally
            {

                // Runs after success or failure. In Automation mode it turns both eloads off with
                // a 500 wait each and ends on PORT_A.
                if (FWAppObj.FWHost.ApplicationType == AppType.Automation)
                {
                    PD_Controller.CommPORT = CommunicationPORT.PORT_B;
                    objTester.ConfigEload(false, null);
                    m_TestCommObj.WaitFor(500);

                    PD_Controller.CommPORT = CommunicationPORT.PORT_A;
                    objTester.ConfigEload(false, null);
                    m_TestCommObj.WaitFor(500);
                }

            }
        }

        /// <summary>
        /// Picks the highest unused non-PPS voltage, retrying once with a cleared history when the
        /// first search returns 0. It configures that port's eload at the PDO's full current before
        /// sending the request, stores the chosen index for the port, and requests it with
        /// minMaxCrnt as the min-max current and the PDO current as the operating current.
        /// </summary>
        public void RequestMaxVolatgeAndCurrent(List<TestCaseHelper.PsTestSelection> PDOlstPort, int portNumber, bool setGiveBack = false, double minMaxCrnt = 0, double OperatingCrnt = 0)
        {
            
            int pdoIndx = GetPdoWithMaxVolt(PDOlstPort);

            if (pdoIndx == 0)
            {

                m_requestedVoltages.Clear();
                pdoIndx = GetPdoWithMaxVolt(PDOlstPort);

            }
            // A multiplier of 1 loads at exactly the PDO current. For example, a 3 A PDO
            // configures a 3 A load.
            double loadDelta = 1;


            if (portNumber == 1)
            {
                objTester.EloadConfiguration_PortA(true, ((PDOlstPort[pdoIndx].Current) * loadDelta), false, true, 1.5, false, true);
                PD_Controller.CommPORT = CommunicationPORT.PORT_A;


            }
            else
            {
                objTester.EloadConfiguration_PortB(true, ((PDOlstPort[pdoIndx].Current) * loadDelta), false, true, 1.5, false);
                PD_Controller.CommPORT = CommunicationPORT.PORT_B;
            }


            if (m_RequestedPdoIndex.ContainsKey(portNumber))
                m_RequestedPdoIndex[portNumber] = pdoIndx;
            else
                m_RequestedPdoIndex.Add(portNumber, pdoIndx);

            objTester.RequestPacketSetting(USbRegCode.USB_PD_PORTA_EVENTS_ADDR, (uint)PDOlstPort[pdoIndx].PsIndex + 1, minMaxCrnt, PDOlstPort[pdoIndx].Current, setGiveBack, false, false, false);
            objTester.RequestPacketSetting(USbRegCode.USB_PD_PORTA_VCONN_EVENT_ADDR , (uint)PDOlstPort[pdoIndx].PsIndex + 1, minMaxCrnt, PDOlstPort[pdoIndx].Current, setGiveBack, false, false, false);
            PD_Controller.CommPORT = CommunicationPORT.PORT_A;

        }


        /// <summary>
        /// Walks the list in order with a running maximum that starts at 5.0. It skips PPS entries
        /// and voltages already in m_requestedVoltages, and records every voltage that becomes the
        /// running maximum, not only the final one. For fixed PDOs of 5, 9, 15 and 20 V, the first
        /// call returns 3 and records 9, 15 and 20, so the next call finds nothing and returns 0. A
        /// result of 0 cannot be told apart from index 0.
        /// </summary>
        private int GetPdoWithMaxVolt(List<TestCaseHelper.PsTestSelection> PDOlstPort)
        {
            double maxVol = 5.0;
            int PDO_Index = 0;
            for (int i = 0; i < PDOlstPort.Count; i++)
            {
                if (PDOlstPort[i].Voltage > maxVol
                    && PDOlstPort[i].supplytype != PowerSupplyType.PPS
                    && !m_requestedVoltages.Contains(PDOlstPort[i].Voltage)
                    )
                {
                    maxVol = PDOlstPort[i].Voltage;
                    PDO_Index = i;
                    m_requestedVoltages.Add(maxVol);
                }
            }
            return PDO_Index;
        }


        /// <summary>
        /// Validates each fixed PDO whose PsIndex is listed for this port. It finds the baseline
        /// request for object position 1 at 0.5 A, then the request for the PDO at its full
        /// current. When the two object positions differ, it checks vSrcValid entry, settling into
        /// vSrcNew, slew and monotonicity, the initial droop and the other port. A second pass then
        /// checks the load steps between consecutive recorded requests.
        /// </summary>
        public void Verify_PPS_Capabilities_Test_SPT1(TestCaseHelper.PDTestResult testObj, List<TestCaseHelper.PsTestSelection> PDOlstPort, int portNumber)
        {
            try
            {
                LSADC_Channel chPDVbus;
                List<int> reqSentfromPort;
                List<SPT_ReqSeq> reqSequenceList;



                reqSentfromPort = new List<int>();
                if (portNumber == 1)
                {
                    chPDVbus = LSADC_Channel.VBUS_A;
                    reqSentfromPort = reqSentfromPortA;
                }
                else
                {
                    chPDVbus = LSADC_Channel.VBUSB;
                    reqSentfromPort = reqSentfromPortB;
                }
                SPT_ReqSeq reqSeqObj = null;

                reqSequenceList = new List<SPT_ReqSeq>();
                for (int i = 0; i < PDOlstPort.Count; i++)
                {
                    if (PDOlstPort[i].supplytype == PowerSupplyType.FixedSupply && reqSentfromPort.Contains(PDOlstPort[i].PsIndex))
                    {
                        int j = i;
                        int curPdo = PDOlstPort[j].PsIndex + 1;
                        TestCaseHelper.PDTestResult ppsValidationTest = new TestCaseHelper.PDTestResult(testObj.TestName, "Validating Port : " + portNumber.ToString() + ", PDO : " + curPdo.ToString() + " requested");
                        PDMessage ReqObj1, ReqObj2, ReqObj3;
                        TestCaseHelper.ReturnStatus retStatReq = qc_pps_helper_obj.GetRequestPacketSequence(1, 0.500, 0.0, out ReqObj1, out ReqObj2, out ReqObj3, 0, 0, portNumber);
                        if (retStatReq.Status)
                        {
                            PDMessage AccReqObj1, AccReqObj2, AccReqObj3;
                            double requestedVbusExpFrPDO = PDOlstPort[j].Voltage;
                            if (PDOlstPort[j].supplytype == PowerSupplyType.FixedSupply)
                                requestedVbusExpFrPDO = 0;
                            retStatReq = qc_pps_helper_obj.GetRequestPacketSequence(PDOlstPort[j].PsIndex + 1, PDOlstPort[j].Current, requestedVbusExpFrPDO, out AccReqObj1, out AccReqObj2, out AccReqObj3, 0, 0, portNumber);
                            double ppsVoltToFindcrossingMinLimit = PDOlstPort[j].Voltage;
                            if (retStatReq.Status)
                            {
                                // Recorded only when the target request sequence was found, so the
                                // second pass covers just the PDOs that transitioned.
                                reqSeqObj = new SPT_ReqSeq(curPdo - 1, AccReqObj1.ActualGlobalIndex);
                                reqSequenceList.Add(reqSeqObj);

                                // Identical object positions mean the PDO was already in effect,
                                // so no transition exists to measure and the step simply passes.
                                if (ReqObj1.PdoList[0].GetPDOElement(PDOEnum.ObjectPosition, "").DecValue != AccReqObj1.PdoList[0].GetPDOElement(PDOEnum.ObjectPosition, "").DecValue)
                                {
                                    FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(AccReqObj1.dStartTime + 1);

                                    // Both crossings are searched from the end of the second
                                    // message of the sequence with a window of 0.6. For a 9 V PDO
                                    // the thresholds are 8.5 V (vSrcValid min) and 8.55 V (95%).
                                    double vSrcValidMinTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)chPDVbus, AccReqObj2.dStopTime, 0.6, ppsVoltToFindcrossingMinLimit - 0.5, true));
                                    double vSrcNewTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)chPDVbus, AccReqObj2.dStopTime, 0.6, ppsVoltToFindcrossingMinLimit * 0.95, true));

                                    ComputeSlewAndMonotonicity(ppsValidationTest, (int)chPDVbus, vSrcValidMinTime + 0.01, AccReqObj3.dStartTime);

                                    double minVbusVlt, maxVbusVlt;
                                    double avgVbusVlt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)chPDVbus, vSrcValidMinTime, 0.5, out minVbusVlt, out maxVbusVlt, true);
                                    // The average over 0.5 from the vSrcValid crossing must not
                                    // fall below the PDO voltage minus 0.5 V, so a 9 V PDO fails
                                    // below 8.5 V.
                                    if (avgVbusVlt < ppsVoltToFindcrossingMinLimit - 0.5)
                                    {
                                        ppsValidationTest.UpdateTestResult(TestResult.Fail);
                                        ppsValidationTest.UpdateTestDesc("The Source voltage out of vSrcValid range after crossing vSrcValid min, Voltage measured is " + Math.Round(avgVbusVlt, 3).ToString() + " V at " + vSrcValidMinTime.ToString() + " s", -1, false);
                                    }
                                    else
                                    {
                                        ppsValidationTest.UpdateTestResult(TestResult.Pass);
                                    }

                                    FWAppObj.FWHost.RTDataManager.GetAverageValue((int)chPDVbus, vSrcNewTime, 0.275, out minVbusVlt, out maxVbusVlt, true);
                                    double minValidVolt = ppsVoltToFindcrossingMinLimit * 0.95;
                                    // The settle window runs from 95% to 110% of the PDO voltage:
                                    // 8.55 to 9.9 V for 9 V. Both the minimum and the maximum
                                    // sampled over 0.275 from the 95% crossing must lie inside it.
                                    double maxValidVolt = ppsVoltToFindcrossingMinLimit * 1.1;
                                    if (PDOlstPort[j].supplytype == PowerSupplyType.PPS)
                                    {
                                        minValidVolt = PDOlstPort[j].Voltage;
                                    }
                                    if (minVbusVlt < minValidVolt || maxVbusVlt > maxValidVolt)
                                    {
                                        ppsValidationTest.UpdateTestResult(TestResult.Fail);
                                        ppsValidationTest.UpdateTestDesc("The Source did not settles into vSrcNew within tSrcSettle from its transition out of vSafe5V range. Vbus measured between [" + minVbusVlt.ToString("0.###") + " ~ " + maxVbusVlt.ToString("0.###") + "V],   at time [" + AccReqObj2.dStopTime.ToString("0.###") + "s~" + (AccReqObj2.dStopTime + 0.275).ToString("0.###") + "s] Valid range [ " + minValidVolt.ToString("0.###") + " ~ " + maxValidVolt.ToString("0.###") + "V]", -1, false);
                                    }
                                    else
                                    {
                                        ppsValidationTest.UpdateTestResult(TestResult.Pass);
                                    }

                                    FWAppObj.FWHost.RTDataManager.GetAverageValue((int)chPDVbus, AccReqObj1.dStartTime, 0.25, out minVbusVlt, out maxVbusVlt, true);
                                    // The minimum over 0.25 from the request's start is checked
                                    // against 4.75 V to catch an early droop.
                                    if (minVbusVlt < 4.75)
                                    {
                                        ppsValidationTest.UpdateTestResult(TestResult.Fail);
                                        ppsValidationTest.UpdateTestDesc("Source voltage initially droops, and falls below vSafe5VTransition, Voltage measured at " + Math.Round(minVbusVlt, 3).ToString() + "V at " + AccReqObj1.dStartTime.ToString() + "s", -1, false);
                                    }
                                    else
                                    {
                                        ppsValidationTest.UpdateTestResult(TestResult.Pass);
                                    }

                                    CheckOtherPortForDroop(portNumber, ppsValidationTest, chPDVbus, AccReqObj1.dStartTime);
                                }
                                else
                                {
                                    ppsValidationTest.UpdateTestResult(TestResult.Pass);
                                }
                            }
                            else
                            {
                                ppsValidationTest.UpdateTestResult(TestResult.Fail);
                                ppsValidationTest.UpdateTestDesc("Unable to transition to requested PDO", -1, false);
                            }
                        }
                        else
                        {
                            ppsValidationTest.UpdateTestResult(TestResult.Fail);
                            ppsValidationTest.UpdateTestDesc("Issue while establishing PD contact. " + retStatReq.GetError(), -1, false);
                        }
                        testObj.AddTest(ppsValidationTest);
                    }

                }

               
                for(int i=0;i<reqSequenceList.Count;i++)
                {
                    SPT_ReqSeq reqSeq = reqSequenceList[i];
                    int pdoIndex = reqSeq.PdoIndex;
                    int startIndex = reqSeq.StartIndex;
                    // The slice for each request ends where the next recorded request starts, and
                    // the last one runs to the end of the port's message list. Requests recorded
                    // at 100 and 250 are checked over (100, 250) and then (250, end).
                    int stopIndex19 = m_TestCommObj.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList.Count;
                    if (portNumber == 2)
                    {
                        stopIndex19 = m_TestCommObj.m_StrmSrv.ObjCClinestreamer_PortB.TotalmsgList.Count;
                    }

                    if (reqSequenceList.Count > (i + 1))
                    {
                        SPT_ReqSeq nexReqSeObj = reqSequenceList[i + 1];
                        stopIndex19 = nexReqSeObj.StartIndex;
                    }
                    TestCaseHelper.PDTestResult ppsValidationTest = new TestCaseHelper.PDTestResult("Validating Port : " + portNumber.ToString() + ", PDO : " + (pdoIndex + 1).ToString() + " requested", "");
                    ValidateMaxVoltageAndCurrent_ForReq(pdoIndex, ppsValidationTest, startIndex, stopIndex19, portNumber);

                    testObj.AddTest(ppsValidationTest);
                }

            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// For each port in m_RequestedPdoIndex, validates the transition to the stored PDO. It
        /// finds the baseline and target request sequences, measures from the 4.6 V crossing and
        /// the vSrcValid-min crossing, and checks the average level, the settling window, slew and
        /// monotonicity, the initial droop and the other port. Each port's result is added as a
        /// sub-test.
        /// </summary>
        public void Verify_PPS_Capabilities_Test(TestCaseHelper.PDTestResult testObj, List<TestCaseHelper.PsTestSelection> PDOlstPortA, List<TestCaseHelper.PsTestSelection> PDOlstPortB)
        {
            try
            {

                foreach (int portNumber in m_RequestedPdoIndex.Keys)
                {
                    m_TestCommObj.WaitFor(1000);
                    LSADC_Channel chPDVbus;
                    List<TestCaseHelper.PsTestSelection> PDOlstPort;

                    if (portNumber == 1)
                    {
                        PDOlstPort = PDOlstPortA;
                        chPDVbus = LSADC_Channel.VBUS_A;
                    }
                    else
                    {
                        PDOlstPort = PDOlstPortB;
                        chPDVbus = LSADC_Channel.VBUSB;
                    }

                    // The stored index selects from the list passed for that port, so it must come
                    // from the same capabilities that were used when the request was made.
                    int pdoIndx = m_RequestedPdoIndex[portNumber];


                    int curPdo = PDOlstPort[pdoIndx].PsIndex + 1;
                    TestCaseHelper.PDTestResult ppsValidationTest = new TestCaseHelper.PDTestResult(testObj.TestName, "Validating Port : " + portNumber.ToString() + ", PDO : " + curPdo.ToString() + " requested");

                    double initMinVolt, initMaxVolt;
                    FWAppObj.FWHost.RTDataManager.GetAverageValue((int)LSADC_Channel.VBUS_A, 0, 0.35, out initMinVolt, out initMaxVolt, true);

                    PDMessage ReqObj1, ReqObj2, ReqObj3;
                    TestCaseHelper.ReturnStatus retStatReq = qc_pps_helper_obj.GetRequestPacketSequence(1, 0.500, 0.0, out ReqObj1, out ReqObj2, out ReqObj3, 0, 0, portNumber);

                    if (retStatReq.Status)
                    {
                        PDMessage AccReqObj1, AccReqObj2, AccReqObj3;
                        double requestedVbusExpFrPDO = PDOlstPort[pdoIndx].Voltage;
                        if (PDOlstPort[pdoIndx].supplytype == PowerSupplyType.FixedSupply)
                            requestedVbusExpFrPDO = 0;
                        retStatReq = qc_pps_helper_obj.GetRequestPacketSequence(PDOlstPort[pdoIndx].PsIndex + 1, PDOlstPort[pdoIndx].Current, requestedVbusExpFrPDO, out AccReqObj1, out AccReqObj2, out AccReqObj3, 0, 0, portNumber);
                        if (retStatReq.Status)
                        {
                            FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(AccReqObj1.dStartTime + 1);

                            // Both crossings are searched from the request's start with a window
                            // of 0.6. The slew check starts 0.01 after the 4.6 V crossing and ends
                            // at the start of the sequence's third message.
                            double vSafe5VCrossTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)chPDVbus, AccReqObj1.dStartTime, 0.6, 4.6, true));
                            double vSrcValidMinTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)chPDVbus, AccReqObj1.dStartTime, 0.6, PDOlstPort[pdoIndx].Voltage - 0.5, true));

                            ComputeSlewAndMonotonicity(ppsValidationTest, (int)chPDVbus, vSafe5VCrossTime + 0.01, AccReqObj3.dStartTime);

                            double minVbusVlt, maxVbusVlt;
                            double avgVbusVlt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)chPDVbus, vSrcValidMinTime, 1, out minVbusVlt, out maxVbusVlt, true);
                            if (avgVbusVlt < PDOlstPort[pdoIndx].Voltage - 0.5)
                            {
                                ppsValidationTest.UpdateTestResult(TestResult.Fail);
                                ppsValidationTest.UpdateTestDesc("The Source voltage out of vSrcValid range after crossing vSrcValid min, Voltage measured is " + Math.Round(avgVbusVlt, 3).ToString() + " V at " + vSrcValidMinTime.ToString() + " s", -1, false);
                            }
                            else
                                ppsValidationTest.UpdateTestResult(TestResult.Pass);

                            // The settle check samples 0.1 starting 0.27 after the 4.6 V crossing.
                            // For a 20 V PDO the valid range is 19 to 22 V, while a PPS PDO raises
                            // the lower bound to the PDO voltage itself.
                            FWAppObj.FWHost.RTDataManager.GetAverageValue((int)chPDVbus, vSafe5VCrossTime + 0.27, 0.1, out minVbusVlt, out maxVbusVlt, true);
                            double minValidVolt = PDOlstPort[pdoIndx].Voltage * 0.95;
                            double maxValidVolt = PDOlstPort[pdoIndx].Voltage * 1.1;
                            if (PDOlstPort[pdoIndx].supplytype == PowerSupplyType.PPS)
                            {
                                minValidVolt = PDOlstPort[pdoIndx].Voltage;
                            }
                            if (minVbusVlt < minValidVolt || maxVbusVlt > maxValidVolt)
                            {
                                ppsValidationTest.UpdateTestResult(TestResult.Fail);
                                ppsValidationTest.UpdateTestDesc("The Source did not settles into vSrcNew within tSrcSettle from its transition out of vSafe5V range. Vbus measured between [" + minVbusVlt.ToString("0.###") + " ~ " + maxVbusVlt.ToString("0.###") + "V],  Valid range [ " + minValidVolt.ToString("0.###") + " ~ " + maxValidVolt.ToString("0.###") + "V]", (int)(vSafe5VCrossTime + 0.27), false);
                            }
                            else
                                ppsValidationTest.UpdateTestResult(TestResult.Pass);

                            FWAppObj.FWHost.RTDataManager.GetAverageValue((int)chPDVbus, AccReqObj1.dStartTime, 0.25, out minVbusVlt, out maxVbusVlt, true);
                            if (minVbusVlt < 4.75)
                            {
                                ppsValidationTest.UpdateTestResult(TestResult.Fail);
                                ppsValidationTest.UpdateTestDesc("Source voltage initially droops, and falls below vSafe5VTransition, Voltage measured at " + Math.Round(minVbusVlt, 3).ToString() + "V at " + AccReqObj1.dStartTime.ToString() + "s", -1, false);
                            }
                            else
                                ppsValidationTest.UpdateTestResult(TestResult.Pass);

                            CheckOtherPortForDroop(portNumber, ppsValidationTest, chPDVbus, AccReqObj1.dStartTime);
                        }
                        else
                        {
                            ppsValidationTest.UpdateTestResult(TestResult.Fail);
                            ppsValidationTest.UpdateTestDesc("Unable to transition to requested PDO", -1, false);
                        }
                    }
                    else
                    {
                        ppsValidationTest.UpdateTestResult(TestResult.Fail);
                        ppsValidationTest.UpdateTestDesc("Issue while establishing PD contact. " + retStatReq.GetError(), -1, false);
                    }

                    testObj.AddTest(ppsValidationTest);
                }

            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Only runs with two ports. The channel argument is replaced by the other port's VBUS:
        /// port 1 checks VBUSB and port 2 checks VBUS_A. It compares the minimum over 0.27 starting
        /// 0.5 before startTime with the minimum over 1 from startTime. A change over 0.330 V
        /// fails, for example 5.00 V to 4.62 V (0.38 V).
        /// </summary>
        public void CheckOtherPortForDroop(int portNumber, TestCaseHelper.PDTestResult testOnPort, LSADC_Channel chVbusVlt, double startTime)
        {
            try
            {
                if (ModuleHelper.TbtPortNo == PortCount.Two)
                {
                    chVbusVlt = LSADC_Channel.VBUSB;

                    if (portNumber == 2)
                        chVbusVlt = LSADC_Channel.VBUS_A;

                    double preVol, maxVol;
                    FWAppObj.FWHost.RTDataManager.GetAverageValue((int)chVbusVlt, startTime - 0.5, 0.27, out preVol, out maxVol, true);


                    double curVol, curMaxVol;
                    FWAppObj.FWHost.RTDataManager.GetAverageValue((int)chVbusVlt, startTime, 1, out curVol, out curMaxVol, true);

                    if (Math.Abs(preVol - curVol) > 0.330)
                    {
                        testOnPort.UpdateTestResult(TestResult.Fail);
                        testOnPort.UpdateTestDesc("The other port drooped more than 330mV or for longer than tSrcTransient, Voltage measured at " + curVol.ToString("0.###") + "V.", -1, false);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "The other port drooped more than 330mV or for longer than tSrcTransient, Voltage measured at" + curVol.ToString() + "," + startTime.ToString() + "," + startTime.ToString() + 1.ToString(), DebLogIdentifier.Spt_Exception);
                    }
                    else
                        testOnPort.UpdateTestResult(TestResult.Pass);
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }
        
        /// <summary>
        /// Checks one span from reqestMsgTime to psRdyTime. The step equals the whole span, so
        /// after one pass the time reaches psRdyTime (up to floating-point rounding) and the loop
        /// ends. A start at or after psRdyTime runs no pass and leaves the result untouched. For
        /// 1.20 to 1.45, it compares the voltages at 1.20 and 1.45 and takes the averaged slew over
        /// 0.25.
        /// </summary>
        private void ComputeSlewAndMonotonicity(TestCaseHelper.PDTestResult slewTest, int chNumber, double reqestMsgTime, double psRdyTime)
        {
            try
            {
                double maxSlew = 0;
                double actualSlewRate = 0;
                double timeInterval = psRdyTime - reqestMsgTime;
                double measureInterval = 0;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SlewRateCheck - SPT :reqestMsgTime" + reqestMsgTime.ToString() + ", psRdyTime" + psRdyTime.ToString(), DebLogIdentifier.Spt_Exception);
               
                while (reqestMsgTime < (psRdyTime))
                {
                    
                    double startVlt = FWAppObj.FWHost.RTDataManager.GetValueAtTime(chNumber, reqestMsgTime);
                    double slewRate = ModuleHelper.Get_Avg_SlewRate((LSADC_Channel)chNumber, reqestMsgTime, timeInterval, measureInterval, ref actualSlewRate, ref maxSlew);
                    
                    reqestMsgTime = reqestMsgTime + timeInterval;
                    
                    double stopVlt = FWAppObj.FWHost.RTDataManager.GetValueAtTime(chNumber, reqestMsgTime);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Slew Rate Check :: reqestMsgTime:" + reqestMsgTime.ToString() + ", timeInterval :" + timeInterval.ToString() + "stopVlt : " + stopVlt.ToString() + " startVlt : " + startVlt.ToString() + "maxSlew : " + maxSlew.ToString(), DebLogIdentifier.Spt_Exception);
                    
                    // A fall of more than 0.1 V between the two ends counts as non-monotonic.
                    // Smaller dips pass.
                    if ((stopVlt < startVlt) && ((startVlt - stopVlt) > 0.1))
                    {
                        slewTest.UpdateTestResult(TestResult.Fail);
                        slewTest.UpdateTestDesc("Voltage did not increases monotonically at time " + reqestMsgTime.ToString("0.####") + "s", -1, false);
                    }
                    else
                    {
                        slewTest.UpdateTestResult(TestResult.Pass);
                    }

                    // A slew rate of zero or below cannot be judged and is reported Indeterminate
                    // for manual measurement. Above 30 mV/μs fails.
                    if (slewRate <= 0)
                    {
                        slewTest.UpdateTestResult(TestResult.Indeterminate);
                        slewTest.UpdateTestDesc("Measure the slew rate manually ", -1, false);
                    }
                    else
                    {
                        if (slewRate > 30)
                        {
                            slewTest.UpdateTestResult(TestResult.Fail);
                            slewTest.UpdateTestDesc("Vbus measured slew rate at time " + reqestMsgTime.ToString("0.####") + "s is " + slewRate.ToString("##.##") + "mv/μs expected to be < 30 mv/μs", -1, false);
                        }
                        else
                            slewTest.UpdateTestResult(TestResult.Pass);//otherwise the result will be NotDefined if the stoploop just break due to timeout
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }


        /// <summary>
        /// Finds the first message of the given type with an SOP' header in data. It returns the
        /// decoded SpecificationRevision from its header and marks the result Pass with that
        /// message's capture times and index. When no message is found, it returns 0 and leaves the
        /// result untouched. An exception returns -1 and marks Fail.
        /// </summary>
        public double ValidtePDSpecRev(List<PDMessage> data, TestCaseHelper.PDTestResult ObjtestResult, MsgType ObjMSg = MsgType.SOP_Prime_Accept)
        {
            double value = 0;
            try
            {

                PDMessage obj = null;

                ValidateMsgSeq Seg = null;


                    Seg = new ValidateMsgSeq(ObjMSg, false, 0, SOP_TYPE.SOP_Type_SOP_Prime, 0, MsgTypeSec.Header);


                PDOElement PdoMessage = null;
                obj = objRev3Helper.GetPDMsgFromList(data, Seg, 0, false);
                if (obj != null)
                {
                    PDOData headerList = UsbPDHelper.GetHeaderDetails(obj.Header, obj.sopType, obj.msgType);


                    //first get the entire header
                    UsbPDHelper.TryGetHeaderMsgElement(headerList, PDOEnum.SpecificationRevision, out PdoMessage);
                  
                    value = PdoMessage.DecValue;
                    ObjtestResult.UpdateTestResult(TestResult.Pass);
                    ObjtestResult.dStartCapTime = obj.dStartTime;
                    ObjtestResult.dStopCapTime = obj.dStopTime;
                    ObjtestResult.ProtCaptureIndex = obj.MsgInd;
                }
            }

            catch (Exception ex)
            {
                ObjtestResult.UpdateTestDesc("Unknown exception occur, re-run if required",-1,false);
                ObjtestResult.UpdateTestResult(TestResult.Fail);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "CBHelper -> ValidtePDSpecRev()" + ex, DebLogIdentifier.Spt_Exception);
                value = -1;
            }
            return value;
        }


        /// <summary>
        /// Runs the SPT_5 over-current case directly from a hand-built TestCaseDetails. It skips
        /// the VIF check, the stop flag, the message filter and the eload clear that
        /// ExecuteComplianceTest applies. The class is found with First, which throws when no name
        /// matches; the catch logs that, so the null check never sees a null.
        /// </summary>
        public void ExecuteTestCaseOffline()
        {
            try
            {
                TestCaseHelper.SupportedDevice DUTSupTypes = new TestCaseHelper.SupportedDevice(false, true,false,false,false,false);
                TestCaseHelper.TestCaseDetails testObj = new TestCaseHelper.TestCaseDetails(ComplianceTestEnum.SPT_5_Over_Current_Test, "SPT_5_Over_Current_Test", TestCaseHelper.TestGroup.SPT, DUTSupTypes, "5", false);

                Assembly thisAssembly = Assembly.GetExecutingAssembly();
                //Get the type to use
                Type getType = thisAssembly.GetTypes().First(t => t.Name == testObj.TestCaseEnum.DeclaredName());
                if (getType != null)
                {
                    TestCase obj = (TestCase)Activator.CreateInstance(getType, new object[] { testObj, m_TestCommObj });
                    obj.Configure();
                    obj.Validate();
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

        }


        #endregion Methods
    }
}
