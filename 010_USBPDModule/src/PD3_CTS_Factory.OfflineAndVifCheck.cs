/*
 * Runs one PD3 collision-avoidance test against the tester, replays a fixed set of PD3 checks for
 * offline data, and reports whether a VIF is loaded. The PR_Swap test first sets up a contract and
 * configures the tester to retry PR_Swap. It then scans the captured CC-line messages for the
 * device's replies to the tester's PR_Swap and decides pass or fail. The offline routine feeds one
 * shared TestCaseDetails through many test methods and helper objects, then a test class it finds
 * by reflection, and generates a report twice. Exceptions in both routines are only logged.
 */
using System;
using System.Linq;
using System.Reflection;
using System.IO.Ports;
using System.Security.Cryptography;
using System.Windows;
using System.Management;
using BeltaRex;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class PD3_CTS_Factory
    {
        /// <summary>  
        /// This will be called when test PRSISNK3_E1_Collision_Avoidance_after_PR_Swap is initiated
        /// Verify requests in preconfigured Fw group messages. Instead of Set and Unset set it to - Verify as requests on CC channel.
        /// </summary>
        /// <param name="testObj"></param>
        public void PRSISNK3_E1_Collision_Avoidance_after_PR_Swap(TestCaseDetails testObj)
        {
            try
            {
                ConfigSRCPDO(true);
                // The result is passed into Configure_PDC for the contract set up below.
                bool unchunk = IsUnchunkedExtendedSupported();
                ReturnStatus retStatus = ObjCommunication.SimulatePDContract(ControllerConfigEnum.DFP_with_SinkLowerLeft__RTO_SinkVBUSLimitForHandshake_swapAccepted,
                    RpValue.Rp_STD, null, new Configure_PDC(unchunk), testObj.DisplayName, true,
                    null, true, 2, 8, false);
                // On a failed contract the controller's result and error are recorded and the
                // service is stopped here, because this return skips the cleanup that follows the
                // catch block.
                if (!retStatus.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(retStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(retStatus.GetError(), -1, false);
                    ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                    return;
                }
                objTester.SendVCONNSwap((VCONN_SWAP_ENUM)2, false, false);
                // Sets a delay value of 5000 and a retry count of 3 for tester-initiated PR_Swap;
                // the same two values are sent again with the last flag true once the test ends.
                objTester.ConfigureTimeDelay_RetryCntAndInitiatePRswap(5000, 3, false);
                FwMsgGrp fwMsgGrp = this.Config_PRS_TestsE1();
                fwMsgGrp.cfgType = FwMsgCfgType.MSG_SET_VERIFY;
                // A message-count baseline is taken before the group messages and controller
                // configuration change, so the check after the 2000 wait covers only traffic that
                // follows them.
                ObjCommunication.GetMsgCount(1);
                objTester.ConfigGroupMsgs(fwMsgGrp, FwMsgGroupCategory.ALL);
                objTester.SetControllerConfiguration(ControllerConfigEnum.DFP_with_SinkVBUSSwitchOpen__toggle_SinkCCIdlePinIdle_swapAccepted);
                ObjCommunication.WaitFor(2000);               
                ObjCommunication.VerifyChangeInMsgCount(1, 4);
                // This wait lets PR_Swap attempts and replies build up in the captured CC-line
                // list before it is scanned.
                ObjCommunication.WaitFor(10000);
                var objexp = new ValidateMsgSeq(MsgType.PR_SWAP, true, 0, 0, 0, (MsgTypeSec)194);
                PDMessage drecmsg = null;
                int RetryCount = 0;
                
                // Each tester-sent PR_SWAP followed by GOODCRC is checked two entries ahead: a
                // WAIT adds one to RetryCount, while any other message is kept as the device's
                // answer and ends the scan. Example: PR_SWAP, GOODCRC, WAIT, PR_SWAP, GOODCRC,
                // ACCEPT gives RetryCount 1 and keeps ACCEPT.
                for (int i = 0; i < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count; i++)
                {
                    if (ObjCommunication.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.PR_SWAP && ObjCommunication.m_StrmSrv.GetCCLineMsg[i].IsTesterMsg)
                    {
                        if (i + 1 < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count)
                        {
                            if (ObjCommunication.m_StrmSrv.GetCCLineMsg[i + 1].msgType == MsgType.GOODCRC)
                            {
                                if (i + 2 < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count)
                                {
                                    if(ObjCommunication.m_StrmSrv.GetCCLineMsg[i + 2].msgType == MsgType.WAIT)
                                    {
                                        RetryCount++;
                                    }
                                    else
                                    {
                                        drecmsg = ObjCommunication.m_StrmSrv.GetCCLineMsg[i+2];
                                        break;
                                    }
                                }
                            }
                            else if (ObjCommunication.m_StrmSrv.GetCCLineMsg[i+1].msgType == MsgType.PR_SWAP)
                            {
                                continue;
                            }
                        }                        
                    }
                }
                // A kept answer means the device ended the retries. REJECT and NOT_SUPPORTED set a
                // fixed result with their own description, and any other message is checked
                // against the expected PR_SWAP sequence, which records its own result.
                if (drecmsg != null)
                {
                    if (drecmsg.msgType == MsgType.REJECT)
                    {
                        testObj.TestResultObject.UpdateTestResult((TestResult)4);
                        testObj.TestResultObject.UpdateTestDesc("DUT sent PR_Swap Reject.", -1, false);
                    }
                    else if (drecmsg.msgType == MsgType.NOT_SUPPORTED)
                    {
                        testObj.TestResultObject.UpdateTestResult((TestResult)4);
                        testObj.TestResultObject.UpdateTestDesc("DUT sent Not_Supported message.", -1, false);
                    }
                    else
                    {
                        var rcvdMsg = new ValidateMsgSeq(drecmsg.msgType, false, 0, 0, 0, (MsgTypeSec)194);
                        if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, objexp, rcvdMsg, false, false, false, false))
                        {
                        }
                    }
                }
                else
                {
                    // With no kept answer, the result depends on the WAIT count alone: two or more
                    // is a pass, while zero or one is a fail.
                    if (RetryCount >= 2)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                        testObj.TestResultObject.UpdateTestDesc("DUT sent Wait response for " + RetryCount.ToString() + " times for PR_swap.", -1, false);
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                        testObj.TestResultObject.UpdateTestDesc("Tester failed to re-init PR_Swap message for wait response.", -1, false);
                    }
                }

            }
            catch (Exception ex)
            {
                // The error is only logged, so the result set so far stays, and the PR_Swap
                // setting and service stop below still run.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceFactoryRev3-> PRSISNK3_E1_Collision_Avoidance_after_PR_Swap()" + ex, DebLogIdentifier.FrameWork);
            }
            // This runs after a normal finish or a caught exception and restores the PR_Swap
            // setting with the flag true. The 20000 wait comes before the service is stopped.
            objTester.ConfigureTimeDelay_RetryCntAndInitiatePRswap(5000, 3, true);
            ObjCommunication.WaitFor(20000);
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);

        }



        /// <summary>
        /// Runs a fixed list of PD3 checks in order on one TestCaseDetails, so every check adds to
        /// the same result, and reports after the first group and again at the end.
        /// </summary>
        public void ExecuteOfflineData_PD3()
        {
            try
            {
                SupportedDevice objsddev = new SupportedDevice(false, true, false, false, false, false);

                var testverobj = new TestCaseDetails(ComplianceTestEnum.VDM3_Fields_Checks_Discover_Identity, "TD_PD_VDM3_E1_Fields_Checks_Discover_Identity",
                    TestGroup.TG_Discover_Identity, objsddev, "14", false);
                LL3_E2_Retransmission(testverobj);
                LL3_E3_GoodCRC_Compatibility_with_PD2(testverobj);
                var objsrc = new SourceTestsRev3();
                HelperSRC3_E9(objsrc, testverobj);
                HelperSRC3_E8(objsrc, testverobj);
                HelperSRC3_E2(objsrc, testverobj);
                // One PDTestResult is shared by the E16, E19 and E6 helpers, so their outcomes
                // collect in one record.
                PDTestResult resultexcel = new PDTestResult(testverobj.TestCaseEnum, testverobj.DisplayName + "_Unchunked(True)");
                HelperSRC3_E16(objsrc, testverobj, resultexcel);
                HelperSRC3_E19(objsrc, testverobj, resultexcel);
                var objsnk = new SinkTestsRev3();
                Helper_SNK3_4(objsnk, testverobj);

                // The E6 and E7 helpers get a new SourceTestsRev3 rather than the one used by the
                // E9, E8, E2, E16 and E19 helpers.
                objsrc = new SourceTestsRev3();
                HelperSRC3_E6(objsrc, testverobj, resultexcel);
                HelperSRC3_E7(objsrc, testverobj);
                ModuleHelper.GenerateReportForOfflineTrace(testverobj, "", PDAppMode.QC);

                SRC3_E31_SourcePPSCommTimer_Stopped(testverobj);
                VNDI3_E5_Chunking_Implemented(testverobj);
                VNDI3_E3_VDM_Identity(testverobj);
                VNDI3_E1_Source_Capabilities(testverobj);
                VNDI3_E9_Source_Capabilities_Extended(testverobj);
                VDM3_E1_Fields_Checks_Discover_Identity(testverobj);
                SNK3_E12_Soft_Reset_sent_regardless_of_Rp_value(testverobj);
                Assembly assem = Assembly.GetExecutingAssembly();
                Exe_SNK_Tests7(testverobj);

                // Finds the type whose name equals the test enum's declared name, builds it with
                // the test details and ObjCommunication, and calls its Validate.
                Type thisType = assem.GetTypes().First(t => t.Name == testverobj.TestCaseEnum.DeclaredName());
                if (thisType != null)
                {
                    TestCase objwtnins = (TestCase)Activator.CreateInstance(thisType, testverobj, ObjCommunication);
                    objwtnins.Validate();
                }
                ModuleHelper.GenerateReportForOfflineTrace(testverobj, "", PDAppMode.QC);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ExecuteOfflineData_QC3Plus-->>" + e, DebLogIdentifier.FrameWork);
            }

        }

        #region "VIF Validation"
        
        /// <summary>
        /// Returns whether a VIF is loaded; when none is, it also marks the given result Fail and
        /// adds a note to load the VIF.
        /// </summary>
        public bool PD3_VIF_Check(PDTestResult testobj)
        {
            bool isVIFLoaded = ModuleHelper.IsVIFLoaded;
            if (!isVIFLoaded)
            {
                testobj.UpdateTestResult(TestResult.Fail);
                testobj.UpdateTestDesc("Load the VIF and rerun if required", -1, true);
            }

            return isVIFLoaded;
        }
        #endregion
    }
}
