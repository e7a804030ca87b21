/*
 * Runs the selected USB Power Delivery sink compliance cases on the tester, and builds the message
 * groups and source power profiles those cases use. SinkTestCases fills the source profile list,
 * walks ModuleHelper.TestCaseList, skips cases that are unselected or fail the VIF check, and
 * hands each remaining case to its handler between a start and an end debug-log entry. The
 * handlers shown follow one pattern. Each builds an FwMsgGrp of FwMsgCfg entries and loads it on
 * objTester as an AIO group. It switches the controller to DebugRX, waits m_captureDelay and gets
 * a contract through ObjCommunication.SimulatePDContract. It then passes the captured CC line
 * messages to a SinkTestsRev3 check, or records the contract failure with UpdatePDC_Fail, and ends
 * with Stop_Service. ObjCommunication.Src_PDOs is shared: ConfigSRCPDO refills it, some handlers
 * clear or change it, and the loop or the handler puts it back before the next case.
 */
using System;
using System.Collections.Generic;

using System.Diagnostics;
using System.Windows.Forms;

// Custom reference.
using BeltaRex;
using TestCaseHelper;
using AppFrameWork;
using SelvaDex;

namespace USB_PDModule
{
    public partial class PD3_CTS_Factory
    {
        /// <summary>
        /// Function to Execute Sink Test Cases.
        /// </summary>
        /// <returns>Execution Result.</returns>
        public bool SinkTestCases()
        {
            // Stays false unless the loop walks the whole list, so a user stop or an exception
            // both report false to the caller.
            bool retValue = false;
           try
           {
                // This one instance is reused by Helper_SNK3_1, Helper_SNK3_3 and Helper_SNK3_4
                // across the whole loop; the Exe_SNK_Tests handlers shown create their own
                // instance instead.
                SinkTestsRev3 ObjSinkTests = new SinkTestsRev3();
                // Fills Src_PDOs with the first profile marked unchunked before any case runs; the
                // E1 and E7 paths change this list and bring it back to this state afterwards.
                ConfigSRCPDO(true);

                // Cases run in list order, and entries whose IsSelected is false are passed over
                // without logging.
                for (int index = 0; index < ModuleHelper.TestCaseList.Count; index++)
                {
                    TestCaseDetails TestObj = ModuleHelper.TestCaseList[index];

                    if (TestObj.IsSelected)
                    {
                        // PD3 VIF check before execuition of each test case, return true if no error found.
                        bool res = PD3_VIF_Check(TestObj.TestResultObject);
                        // A case that fails the VIF check is skipped before the user-stop check,
                        // so a stop request is only noticed on the next case that passes the
                        // check.
                        if (false == res)
                        {
                            continue;
                        }

                        // Leaves the method at once, so the remaining cases do not run and the
                        // final retValue assignment is not reached.
                        if (ObjCommunication.IsuserStopped()) return false;

                        //Below implementation is to catch user requested stop in between the testcases.
                        //Stoping test progress('STOP' button press) will anyway abort the thread.
                        if (TestObj.TestCaseEnum == ComplianceTestEnum.Sink_3_E1_Request_Fields_Checks)
                        {

                          // Each handler is bracketed by DebugLogging with true before it and
                          // false after it, both stamped with the current long time string, so the
                          // log shows where each case starts and ends.
                          ObjCommunication.DebugLogging(TestObj.DisplayName, true, DateTime.Now.ToLongTimeString(), TestObj, false);
                            Helper_SNK3_1(ObjSinkTests, TestObj);
                          ObjCommunication.DebugLogging(TestObj.DisplayName, false, DateTime.Now.ToLongTimeString(), TestObj, false);
                          // Helper_SNK3_1 empties Src_PDOs before its contract, so this call
                          // refills the two source profiles for the cases that follow.
                          ConfigSRCPDO(true);
                        }

                        // The checks are separate if statements rather than else-if, so every
                        // block compares TestCaseEnum on its own and the matching handler runs
                        // after the earlier checks fail.
                        if (TestObj.TestCaseEnum == ComplianceTestEnum.Sink_3_E2_Unrecognized_Message_Received_in_Ready_State)
                        {
                            ObjCommunication.DebugLogging(TestObj.DisplayName, true, DateTime.Now.ToLongTimeString(), TestObj, false);
                            // Unlike the E1, E3 and E4 helpers, this handler takes only the case
                            // details and creates its own check object.
                            Exe_SNK_Tests2(TestObj);
                            ObjCommunication.DebugLogging(TestObj.DisplayName, false, DateTime.Now.ToLongTimeString(), TestObj, false);
                        }

                        if (TestObj.TestCaseEnum == ComplianceTestEnum.Sink_3_E3_GetSourceCapExt_Fields_Checks)
                        {

                          ObjCommunication.DebugLogging(TestObj.DisplayName, true, DateTime.Now.ToLongTimeString(), TestObj, false);
                            Helper_SNK3_3(ObjSinkTests, TestObj);
                          ObjCommunication.DebugLogging(TestObj.DisplayName, false, DateTime.Now.ToLongTimeString(), TestObj, false);
                        }

                        if (TestObj.TestCaseEnum == ComplianceTestEnum.Sink_3_E4_SenderResponseTimer_Deadline_Source_Capabilities_Extended)
                        {
                          ObjCommunication.DebugLogging(TestObj.DisplayName, true, DateTime.Now.ToLongTimeString(), TestObj, false);
                            Helper_SNK3_4(ObjSinkTests, TestObj);
                          ObjCommunication.DebugLogging(TestObj.DisplayName, false, DateTime.Now.ToLongTimeString(), TestObj, false);

                        }

                        if (TestObj.TestCaseEnum == ComplianceTestEnum.Sink_3_E5_Status_Fields_Checks)
                        {
                          ObjCommunication.DebugLogging(TestObj.DisplayName, true, DateTime.Now.ToLongTimeString(), TestObj, false);
                            Exe_SNK_Tests5(TestObj);
                          ObjCommunication.DebugLogging(TestObj.DisplayName, false, DateTime.Now.ToLongTimeString(), TestObj, false);
                        }

                        if (TestObj.TestCaseEnum == ComplianceTestEnum.Sink_3_E6_Battery_Capabilities_Checks)
                        {
                          ObjCommunication.DebugLogging(TestObj.DisplayName, true, DateTime.Now.ToLongTimeString(), TestObj, false);
                            Exe_SNK_Tests6(TestObj);
                          ObjCommunication.DebugLogging(TestObj.DisplayName, false, DateTime.Now.ToLongTimeString(), TestObj, false);
                        }

                        if (TestObj.TestCaseEnum == ComplianceTestEnum.Sink_3_E7_Get_Battery_Status_Fields_Checks)
                        {
                          ObjCommunication.DebugLogging(TestObj.DisplayName, true, DateTime.Now.ToLongTimeString(), TestObj, false);
                            Exe_SNK_Tests7(TestObj);
                          ObjCommunication.DebugLogging(TestObj.DisplayName, false, DateTime.Now.ToLongTimeString(), TestObj, false);
                        }

                        if (TestObj.TestCaseEnum == ComplianceTestEnum.Sink_3_E8_Status_sent_timely)
                        {
                          ObjCommunication.DebugLogging(TestObj.DisplayName, true, DateTime.Now.ToLongTimeString(), TestObj, false);
                            Exe_SNK_Tests8(TestObj);
                          ObjCommunication.DebugLogging(TestObj.DisplayName, false, DateTime.Now.ToLongTimeString(), TestObj, false);
                        }

                        if (TestObj.TestCaseEnum == ComplianceTestEnum.Sink_3_E9_Alert_Fields_Checks)
                        {
                          ObjCommunication.DebugLogging(TestObj.DisplayName, true, DateTime.Now.ToLongTimeString(), TestObj, false);
                            Exe_SNK_Tests9(TestObj);
                          ObjCommunication.DebugLogging(TestObj.DisplayName, false, DateTime.Now.ToLongTimeString(), TestObj, false);
                        }

                        if (TestObj.TestCaseEnum == ComplianceTestEnum.Sink_3_E10_AlertTimer_Timeout)
                        {
                          ObjCommunication.DebugLogging(TestObj.DisplayName, true, DateTime.Now.ToLongTimeString(), TestObj, false);
                            Exe_SNK_Tests10(TestObj);
                          ObjCommunication.DebugLogging(TestObj.DisplayName, false, DateTime.Now.ToLongTimeString(), TestObj, false);
                        }

                        if (TestObj.TestCaseEnum == ComplianceTestEnum.Sink_3_E11_Receiving_chunked_extended_message)
                        {
                          ObjCommunication.DebugLogging(TestObj.DisplayName, true, DateTime.Now.ToLongTimeString(), TestObj, false);
                            SNK3_E11_Receiving_chunked_extended_message(TestObj);
                          ObjCommunication.DebugLogging(TestObj.DisplayName, false, DateTime.Now.ToLongTimeString(), TestObj, false);
                        }

                        if (TestObj.TestCaseEnum == ComplianceTestEnum.Sink_3_E12_Soft_Reset_sent_regardless_of_Rp_value)
                        {
                          ObjCommunication.DebugLogging(TestObj.DisplayName, true, DateTime.Now.ToLongTimeString(), TestObj, false);
                            SNK3_E12_Soft_Reset_sent_regardless_of_Rp_value(TestObj);
                          ObjCommunication.DebugLogging(TestObj.DisplayName, false, DateTime.Now.ToLongTimeString(), TestObj, false);
                        }

                        if (TestObj.TestCaseEnum == ComplianceTestEnum.Sink_3_E13_SinkPPSPeriodicTimer_Timeout)
                        {
                          ObjCommunication.DebugLogging(TestObj.DisplayName, true, DateTime.Now.ToLongTimeString(), TestObj, false);
                            SNK3_E13_SinkPPSPeriodicTimer_Timeout(TestObj);
                          ObjCommunication.DebugLogging(TestObj.DisplayName, false, DateTime.Now.ToLongTimeString(), TestObj, false);
                        }

                        if(TestObj.TestCaseEnum == ComplianceTestEnum.Sink_3_E14_Request_Fields_Checks_PPS)
                        {
                          ObjCommunication.DebugLogging(TestObj.DisplayName, true, DateTime.Now.ToLongTimeString(), TestObj, false);
                            SNK3_E14_Request_Fields_Checks_PPS(TestObj);
                          ObjCommunication.DebugLogging(TestObj.DisplayName, false, DateTime.Now.ToLongTimeString(), TestObj, false);
                        }

                      if (TestObj.TestCaseEnum == ComplianceTestEnum.Sink_3_E15_Start_Up_discovery)
                      {
                        ObjCommunication.DebugLogging(TestObj.DisplayName, true, DateTime.Now.ToLongTimeString(), TestObj, false);
                        Exe_SNK_Tests15(TestObj);
                        ObjCommunication.DebugLogging(TestObj.DisplayName, false, DateTime.Now.ToLongTimeString(), TestObj, false);
                      }

                      if (TestObj.TestCaseEnum == ComplianceTestEnum.Sink_3_E16_Unexpected_Message_Received_in_Ready_State)
                      {
                        ObjCommunication.DebugLogging(TestObj.DisplayName, true, DateTime.Now.ToLongTimeString(), TestObj, false);
                        Exe_SNK_Tests16(TestObj);
                        ObjCommunication.DebugLogging(TestObj.DisplayName, false, DateTime.Now.ToLongTimeString(), TestObj, false);
                      }

                      if (TestObj.TestCaseEnum == ComplianceTestEnum.Sink_3_E17_PPSRequest_Fields_Checks)
                      {
                        ObjCommunication.DebugLogging(TestObj.DisplayName, true, DateTime.Now.ToLongTimeString(), TestObj, false);
                        Exe_SNK_Tests17(TestObj);
                        ObjCommunication.DebugLogging(TestObj.DisplayName, false, DateTime.Now.ToLongTimeString(), TestObj, false);
                      }

                      if (TestObj.TestCaseEnum == ComplianceTestEnum.Sink_3_E18_PPSTimer_Timeout)
                      {
                        ObjCommunication.DebugLogging(TestObj.DisplayName, true, DateTime.Now.ToLongTimeString(), TestObj, false);
                        Exe_SNK_Tests18(TestObj);
                        ObjCommunication.DebugLogging(TestObj.DisplayName, false, DateTime.Now.ToLongTimeString(), TestObj, false);
                      }

                      if (TestObj.TestCaseEnum == ComplianceTestEnum.Sink_3_E19_ChunkSenderResponseTimer_Timeout)
                      {
                        ObjCommunication.DebugLogging(TestObj.DisplayName, true, DateTime.Now.ToLongTimeString(), TestObj, false);
                        SNK3_E19_ChunkSenderResponseTimer_Timeout(TestObj);
                        ObjCommunication.DebugLogging(TestObj.DisplayName, false, DateTime.Now.ToLongTimeString(), TestObj, false);
                      }
                    }
                }
                // Reached only after every list entry was visited without a user stop or an
                // uncaught exception.
                retValue = true;
            }
            catch (Exception excp)
            {
                // An exception from any handler that escapes it ends the whole run here, so the
                // cases after it are not executed and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, "PD3_CTS_Factory-> SinkTestCases()" + excp);
            }
            return retValue;
        }

        #region SNK3.0 ECN1
        /// <summary>
        /// Executes the SenderResponseTimer deadline test for Source Capabilities Extended.
        /// </summary>
        private void Helper_SNK3_4(SinkTestsRev3 objsnkTests, TestCaseDetails testObj)
        {
            try
            {
                // The group holds one parent message whose header and payload come from
                // objTester.m_databuffer_PDC; on failure it comes back empty and is still loaded
                // below.
                FwMsgGrp objFwMsgGp = Config_SNK_Tests1_3_4();
                objFwMsgGp.cfgType = FwMsgCfgType.Sw_Seq_Type;

                // The message count is taken before the group is loaded and the controller is
                // switched to DebugRX; VerifyChangeInMsgCount then runs after the m_captureDelay
                // wait, with the same first argument.
                ObjCommunication.GetMsgCount(1);
                objTester.ConfigGroupMsgs(objFwMsgGp, FwMsgGroupCategory.AIO_MsgGrp);
                objTester.SetControllerConfiguration(ControllerConfigEnum.DebugRX);
                ObjCommunication.WaitFor(m_captureDelay);
                ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);

                // The same message group is handed to the contract, together with a Configure_PDC
                // built for a Get Source Capabilities message and Rp set to RP_15A.
                ReturnStatus result = ObjCommunication.SimulatePDContract(ControllerConfigEnum.Normal,
                         RpValue.RP_15A, objFwMsgGp, new Configure_PDC(MsgType.PDM_GET_SOURCE_CAP),
                         testObj.DisplayName, true, null, true, 4);
                // On success the E4 check reads the captured CC line messages; on failure the
                // contract result is recorded under the E4 enum instead.
                if (result.Status)
                {
                    objsnkTests.SNK3_E4_SenderResponseTimer_Deadline_Source_Capabilities_Extended(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);
                }
                else
                    UpdatePDC_Fail(ComplianceTestEnum.Sink_3_E4_SenderResponseTimer_Deadline_Source_Capabilities_Extended, result);
                // This call leaves out the trailing true that Config_SNK_Tests1_3_4 passes, and
                // Stop_Service follows it; both sit inside the try, so an earlier exception skips
                // them.
                objTester.ConfigurePktDelay(MsgType.NONE, Type_of_Msg.BasePkt, PDSpecLimits.tSenderResponse_Min);
                ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
            }
            catch (Exception excp)
            {
                // Only logs; unlike Helper_SNK3_1, this catch does not call Stop_Service.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, "PD3_CTS_Factory-> Helper_SNK3_4()" + excp);
            }
        }

        /// <summary>
        /// Executes the Get Source Capabilities Extended fields check test.
        /// </summary>
        private void Helper_SNK3_3(SinkTestsRev3 objsnkTests, TestCaseDetails testObj)
        {
            try
            {
                // Follows the same steps as Helper_SNK3_4, differing only in the SinkTestsRev3
                // check it calls and the enum used on contract failure.
                FwMsgGrp objFwMsgGp = Config_SNK_Tests1_3_4();
                objFwMsgGp.cfgType = FwMsgCfgType.Sw_Seq_Type;

                ObjCommunication.GetMsgCount(1);
                objTester.ConfigGroupMsgs(objFwMsgGp, FwMsgGroupCategory.AIO_MsgGrp);
                objTester.SetControllerConfiguration(ControllerConfigEnum.DebugRX);
                ObjCommunication.WaitFor(m_captureDelay);
                ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);

                ReturnStatus result = ObjCommunication.SimulatePDContract(ControllerConfigEnum.Normal,
                         RpValue.RP_15A, objFwMsgGp, new Configure_PDC(MsgType.PDM_GET_SOURCE_CAP),
                         testObj.DisplayName, true, null, true, 4);
                if (result.Status)
                {
                    objsnkTests.SNK3_E3_Get_Source_Cap_Extended_Fields_Checks(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);
                }
                else
                    UpdatePDC_Fail(ComplianceTestEnum.Sink_3_E3_GetSourceCapExt_Fields_Checks, result);
                // Runs only if nothing above threw; the catch below logs only and does not stop
                // the service.
                objTester.ConfigurePktDelay(MsgType.NONE, Type_of_Msg.BasePkt, PDSpecLimits.tSenderResponse_Min);
                ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
            }
            catch (Exception excp)
            {
                // Only logs the exception; Stop_Service is reached only along the normal path
                // inside the try.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, "PD3_CTS_Factory-> Helper_SNK3_3()" + excp);
            }
        }




        /// <summary>
        /// Executes the Request fields check test.
        /// </summary>
        private void Helper_SNK3_1(SinkTestsRev3 objsnkTests, TestCaseDetails testObj)
        {
            try
            {
                FwMsgGrp objFwMsgGp = Config_SNK_Tests1_3_4();
                objFwMsgGp.cfgType = FwMsgCfgType.Sw_Seq_Type;

                ObjCommunication.GetMsgCount(1);
                objTester.ConfigGroupMsgs(objFwMsgGp, FwMsgGroupCategory.AIO_MsgGrp);
                objTester.SetControllerConfiguration(ControllerConfigEnum.DebugRX);
                ObjCommunication.WaitFor(m_captureDelay);
                ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);
                
                // Empties the source profiles set up by SinkTestCases before this contract;
                // SinkTestCases refills them right after this method returns.
                ObjCommunication.Src_PDOs.Clear();
                ReturnStatus result = ObjCommunication.SimulatePDContract(ControllerConfigEnum.Normal,
                         RpValue.RP_15A, objFwMsgGp, new Configure_PDC(MsgType.PDM_GET_SOURCE_CAP),
                         testObj.DisplayName, true, null, true, 4);
                if (result.Status)
                {
                    objsnkTests.SNK3_E1_Request_Fields_Checks(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);
                }
                else
                    UpdatePDC_Fail(ComplianceTestEnum.Sink_3_E1_Request_Fields_Checks, result);
                // Puts back the packet delay with the same tSenderResponse_Min limit but without
                // the trailing true flag used while the group was built.
                objTester.ConfigurePktDelay(MsgType.NONE, Type_of_Msg.BasePkt, PDSpecLimits.tSenderResponse_Min);
                ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
            }
            catch (Exception excp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, "PD3_CTS_Factory-> Helper_SNK3_1()" + excp);
                // Unlike Helper_SNK3_3 and Helper_SNK3_4, this catch also stops the service, so
                // the session is closed even when a step above throws.
                ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
            }
        }
        #endregion 

        /// <summary>
        /// Function to configure source PD objects and store it in Src_PDOs list.
        /// </summary>
        /// <param name="isUnchunked">Unchunked value for first PD object</param>
        /// <returns>Function execution result</returns>
        public bool ConfigSRCPDO(bool isUnchunked = false)
        {
            bool retValue = false;
            try
            {
                // Clearing first means repeated calls leave exactly two profiles rather than
                // adding more, as long as no exception occurs.
                ObjCommunication.Src_PDOs.Clear();

                // The first profile is a FIXED_SUPPLY one and is the only one whose Isunchunked
                // flag follows the parameter.
                PowerProfile srcPD371 = new PowerProfile(5, 3.0, true, PowerSupplyType.FIXED_SUPPLY, 0,
                    ProgrammablePowerSupplyType.UNKNOWN, 0);
                srcPD371.Isunchunked = isUnchunked;

                // The second profile is BATTERY type, and its MinVoltage is set to 3.0 after
                // construction.
                PowerProfile srcPD561 = new PowerProfile(5, 3.0, true, PowerSupplyType.BATTERY, 0,
                   ProgrammablePowerSupplyType.UNKNOWN, 0);
                srcPD561.MinVoltage = 3.0;

                // Order matters to readers of the list: the fixed profile goes first and the
                // battery profile second.
                ObjCommunication.Src_PDOs.Add(srcPD371);
                ObjCommunication.Src_PDOs.Add(srcPD561);

            }
            catch (Exception capdo)
            {
                // If an exception happens after Clear, Src_PDOs can be left with zero or one
                // profile.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, "PD3_CTS_Factory-> ConfigSRCPDO()" + capdo);
            }
            return retValue;
        }

        /// <summary>
        /// Function to Set FwMsgGroup with the FwMsgCfg.
        /// </summary>
        /// <returns>FwMsgGroup object</returns>
        private FwMsgGrp Config_SNK_Tests1_3_4()
        {            
            // Starts empty so that the fallback and the normal path both return a usable group
            // object.
            FwMsgGrp myFwMsgGrp = new FwMsgGrp();
            try
            {
                // Tester communication is switched off while the parent message and the packet
                // delay are set up; it is switched on again below on both paths.
                objTester.IsTesterCommEn = false;

                //Create Parent Msg
                FwMsgCfg myParentMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);

                //Set Spec Limit
                objTester.ConfigurePktDelay(MsgType.NONE, Type_of_Msg.BasePkt, PDSpecLimits.tSenderResponse_Min, true);

                //Configure Msg Header
                myParentMsgCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                // The parent message is the only entry in the group, and its header and payload
                // are copied from m_databuffer_PDC after the delay call above.
                myFwMsgGrp.msgList.Add(myParentMsgCfg);
            }
            catch(Exception excp)
            {
                // Any partly filled group is thrown away, so callers get an empty group rather
                // than half of one.
                myFwMsgGrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, "PD3_CTS_Factory-> Config_SNK_Tests1_2()" + excp);
            }
            // Sits outside the try so that communication is turned back on even when building the
            // group failed.
            objTester.IsTesterCommEn = true;
            return myFwMsgGrp;
        }

        /// <summary>
        /// Set configuration for Sink_Tests2-> SNK3_E2_Unrecognized_Message_Received_in_Ready_State
        /// </summary>
        private FwMsgGrp Config_SNC_Tests2()
        {
            FwMsgGrp myFwMsgGrp = new FwMsgGrp();
            try
            {
                //Parent Pkt config
                FwMsgCfg myParentMsgCfg = new FwMsgCfg(false, false,SOP_TYPE.SOP, true);
                // The first entry gets a raw numeric header rather than a MsgType value;
                // Config_SNC_Tests7 builds the same first entry.
                myParentMsgCfg.UpdateHeader(282, 0, 0, false);
                myFwMsgGrp.msgList.Add(myParentMsgCfg);

                // The second entry uses the opposite constructor flags to the first one (true,
                // true and false), and it also gets a raw numeric header.
                FwMsgCfg myParentMsgCfg_2 = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                myParentMsgCfg_2.UpdateHeader(31, 2, 0, false);
                myFwMsgGrp.msgList.Add(myParentMsgCfg_2);
            }
            catch (Exception excp)
            {
                // On failure both entries are dropped and an empty group is returned; the caller
                // still configures and sends it.
                myFwMsgGrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, "PD3_CTS_Factory-> Config_SNC_Tests7()" + excp);
            }
            return myFwMsgGrp;
        }

        /// <summary>
        /// Sink tests execution
        /// </summary>
        private void Exe_SNK_Tests2(TestCaseDetails testObj)
        {
            try
            {
                SinkTestsRev3 ObjSinkTests = new SinkTestsRev3();

                // Here the contract is made first, with no message group and unchunked set to
                // false; the group is only built and sent once the contract succeeds.
                ReturnStatus result = ObjCommunication.SimulatePDContract(ControllerConfigEnum.Normal,
                         RpValue.RP_15A, null, new Configure_PDC(false), testObj.DisplayName);
                if (result.Status)
                {
                    FwMsgGrp myFwMsgGrp = Config_SNC_Tests2();
                    myFwMsgGrp.cfgType = FwMsgCfgType.Sw_Seq_Type;

                    // In this handler the group is loaded before the message count is taken, which
                    // is the reverse of the order used by the other handlers here.
                    objTester.ConfigGroupMsgs(myFwMsgGrp, FwMsgGroupCategory.AIO_MsgGrp);
                    ObjCommunication.GetMsgCount(1);

                    objTester.SetControllerConfiguration(ControllerConfigEnum.DebugRX);
                    ObjCommunication.WaitFor(m_captureDelay);
                    ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);

                    // Checks the CC line capture only after the count verification; a failed
                    // contract skips the capture and records a failure under the E2 enum.
                    ObjSinkTests.SNK3_E2_Unrecognized_Message_Received_in_Ready_State(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);
                }
                else
                {
                    UpdatePDC_Fail(ComplianceTestEnum.Sink_3_E2_Unrecognized_Message_Received_in_Ready_State, result);
                }
            }
            catch (Exception excp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, "PD3_CTS_Factory-> Exe_SRC_Tests3_4()" + excp);
            }
            // Sits outside the try, so the service is stopped even when the contract or the check
            // throws.
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
        }

        /// <summary>
        /// Set configuration for Sink_Tests7-> SNK3_E7_Get_Battery_Status_Fields_Checks
        /// </summary>
        private FwMsgGrp Config_SNC_Tests7()
        {
            FwMsgGrp myFwMsgGrp = new FwMsgGrp();
            try
            {
                //Parent Pkt config
                FwMsgCfg myParentMsgCfg = new FwMsgCfg(false, false,SOP_TYPE.SOP, true);
                // Same raw header as the first entry built by Config_SNC_Tests2.
                myParentMsgCfg.UpdateHeader(282, 0, 0, false);
                myFwMsgGrp.msgList.Add(myParentMsgCfg);

                FwMsgCfg myParentMsgCfg_2 = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                // Only the second entry gets an RxExpTimer value, set to 20.
                myParentMsgCfg_2.RxExpTimer = 20;
                myParentMsgCfg_2.UpdateHeader(MsgType.PDM_GET_BATTERY_STAT, 2, 1);
                // The payload is one 32-bit word, passed to UpdatePayload as it is.
                myParentMsgCfg_2.UpdatePayload(new List<uint>() { 0x02100000 });
                myFwMsgGrp.msgList.Add(myParentMsgCfg_2);

            }
            catch (Exception excp)
            {
                myFwMsgGrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, "PD3_CTS_Factory-> Config_SNC_Tests7()" + excp);
            }
            return myFwMsgGrp;
        }
        private FwMsgGrp Config_SNC_Tests8()
        {
            FwMsgGrp myFwMsgGrp = new FwMsgGrp();
            try
            {
                // The group has a single entry with a Get Status header and no parent message,
                // unlike the groups for E2 and E7.
                FwMsgCfg myParentMsgCfg_2 = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                myParentMsgCfg_2.UpdateHeader(MsgType.PDM_GET_STATUS, 2, 0);
                myFwMsgGrp.msgList.Add(myParentMsgCfg_2);
            }
            catch (Exception excp)
            {
                myFwMsgGrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, "PD3_CTS_Factory-> Config_SNC_Tests8()" + excp);
            }
            return myFwMsgGrp;
        }

        /// <summary>
        /// Sink tests execution
        /// </summary>
        private void Exe_SNK_Tests7(TestCaseDetails testObj)
        {
            try
            {
                SinkTestsRev3 ObjSinkTests = new SinkTestsRev3();
                // Whether the first contract is made with the unchunked flag set depends on this
                // result, even though the line below is labelled True.
                bool isUnchunked = IsUnchunkedExtendedSupported();

              //----Unchunked=>True---------------------------//
              ReturnStatus result = ObjCommunication.SimulatePDContract(ControllerConfigEnum.Normal,
                       RpValue.RP_15A, null, new Configure_PDC(isUnchunked), testObj.DisplayName);
              // The second pass is nested inside the first, so it only runs if the first contract
              // succeeds.
              if (result.Status)
              {
                FwMsgGrp myFwMsgGrp = Config_SNC_Tests7();
                myFwMsgGrp.cfgType = FwMsgCfgType.Sw_Seq_Type;

                //Do this while device is in the ready state, because we are sending it as AIO message.
                ObjCommunication.GetMsgCount(1);
                //Switch to AIO mode and start PD capture
                objTester.ConfigGroupMsgs(myFwMsgGrp, FwMsgGroupCategory.AIO_MsgGrp);
                objTester.SetControllerConfiguration(ControllerConfigEnum.DebugRX);

                ObjCommunication.WaitFor(m_captureDelay);//Give DUT some time to respond.
                ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);

                // Each pass writes to its own PDTestResult, named with an Unchunked suffix and
                // added to the case result. The first pass checks the capture starting from index
                // 0.
                PDTestResult objTestResult = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_Unchunked(True)");
                
                //Verify the Data objects of the REs messages
                ObjSinkTests.SNK3_E7_Get_Battery_Status_Fields_Checks(objTestResult, ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjCommunication.IsDUTUnChunked, 0);
                
                // The first sub-result is added before the second contract, so it stays in the
                // case result even if the second contract then fails.
                testObj.TestResultObject.AddTest(objTestResult);

                // Clears the unchunked flag on the first source profile before the second
                // contract, so that contract is made with both the profile and Configure_PDC set
                // to false.
                ConfigSRCPDO(false);

                //SimulatePD contract with Unchunk bit set to False
                result = ObjCommunication.SimulatePDContract(ControllerConfigEnum.Normal,
                RpValue.RP_15A, null, new Configure_PDC(false), testObj.DisplayName, true, null, false);
                if (result.Status)
                {
                    // A fresh group is built for the second pass rather than reusing the group
                    // sent in the first pass.
                    myFwMsgGrp = Config_SNC_Tests7();
                    myFwMsgGrp.cfgType = FwMsgCfgType.Sw_Seq_Type;
                    //Do this while device is in ready state, because we are sending it as AIO message.
                    ObjCommunication.GetMsgCount(1);

                    //Switch to AIO mode and start PD capture
                    objTester.ConfigGroupMsgs(myFwMsgGrp, FwMsgGroupCategory.AIO_MsgGrp);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.DebugRX);

                    ObjCommunication.WaitFor(m_captureDelay);//Give DUT some time to respond.
                    ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);

                    // Where the first pass starts checking at index 0, the second pass checks from
                    // ObjCommunication.m_PrevMsgind.
                    PDTestResult objTestResult_2 = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_Unchunked(False)");

                    //Verify the Data objects of the REs messages
                    ObjSinkTests.SNK3_E7_Get_Battery_Status_Fields_Checks(objTestResult_2, ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjCommunication.IsDUTUnChunked, ObjCommunication.m_PrevMsgind);

                    testObj.TestResultObject.AddTest(objTestResult_2);
                }
                else
                {
                    // A failed second contract is recorded under the same enum as a failed first
                    // contract, with the same two true flags.
                    UpdatePDC_Fail(ComplianceTestEnum.Sink_3_E7_Get_Battery_Status_Fields_Checks, result, true, true);
                }
              }
              else
              {
                UpdatePDC_Fail(ComplianceTestEnum.Sink_3_E7_Get_Battery_Status_Fields_Checks, result, true, true);
              }
            }
            catch(Exception excp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, "PD3_CTS_Factory-> Exe_SNK_Tests7()" + excp);
            }
            // Sets the first source profile back to unchunked for the cases that follow. Like
            // Stop_Service, it sits outside the try, so it runs even after an exception.
            ConfigSRCPDO(true);
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
        }

        /// <summary>
        /// Sink tests execution
        /// </summary>
        private void Exe_SNK_Tests8(TestCaseDetails testObj)
        {
            try
            {
                SinkTestsRev3 ObjSinkTests = new SinkTestsRev3();
                // As in E7, the unchunked setting for the only contract in this case comes from
                // this check.
                bool isUnchunked = IsUnchunkedExtendedSupported();

                // The name argument is the literal "Exe_SNK_Tests8" here, not the case's
                // DisplayName as in the other handlers.
                ReturnStatus result = ObjCommunication.SimulatePDContract(ControllerConfigEnum.Normal,
                         RpValue.RP_15A, null, new Configure_PDC(isUnchunked), "Exe_SNK_Tests8");
                if (result.Status)
                {
                    FwMsgGrp myFwMsgGrp = Config_SNC_Tests8();
                    myFwMsgGrp.cfgType = FwMsgCfgType.Sw_Seq_Type;

                    //Do this while device is in the ready state, because we are sending it as AIO message.
                    ObjCommunication.GetMsgCount(1);
                    //Switch to AIO mode and start PD capture
                    objTester.ConfigGroupMsgs(myFwMsgGrp, FwMsgGroupCategory.AIO_MsgGrp);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.DebugRX);
                    ObjCommunication.WaitFor(m_captureDelay);//Give DUT some time to respond.
                    // The Status timing check below runs only once the count verification has been
                    // done on the capture.
                    ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);

                    //Verify the Data objects if any
                    ObjSinkTests.SNK3_E8_Status_sent_timely(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);


                }
                else
                {
                    // A failed contract skips loading the message group and the capture check
                    // entirely, and only records the failure.
                    UpdatePDC_Fail(ComplianceTestEnum.Sink_3_E8_Status_sent_timely, result, true, true);
                }
            }
            catch (Exception excp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, "PD3_CTS_Factory-> Exe_SRC_Tests7_8()" + excp);
            }
            // Sits outside the try, so the service is stopped whether the case passed, failed its
            // contract or threw.
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
        }
    }
}
