/*
 * Runs a staged USB PD BMC PHY message compliance test against a device through a tester and
 * records the result of each stage. The top-level method configures the tester once. It picks a
 * tester mode and a BIST carrier mode from DUTType, then runs each stage the same way: negotiate a
 * fresh PD contract with SimulatePDContract, run the stage method into a new PDTestResult, and
 * attach that result to testInfo.TestResultObject. The shared message list m_msgList is refreshed
 * by GetUpdatedMsgs and read by the stages. The SOP* BIST stage sends BIST messages on five SOP
 * types, optionally sends a GotoMin request and resends two of them, then checks GoodCRC responses
 * per SOP type against vendor info capabilities.
 */
#region Namespace Declaration
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TestCaseHelper;
using AppFrameWork;
using SelvaDex;
using System.IO;
using BeltaRex;
using USB_PDModule;
using Newtonsoft.Json.Linq;
#endregion

namespace USB_PDModule
{
    public partial class PD2_CTS_Factory_C2
    {

        #region PT 13.9.2 BMC PHY MSG [C2 & C3]
        /// <summary>
        /// PT 13.9.2 BMC PHY MSG [C2 & C3]
        /// </summary>
        public bool PHY_MSG_PT_13_9_2_BMC_PHY_MSG(TestCaseHelper.TestCaseDetails testInfo)
        {
            // Stays true unless an exception reaches the catch below; a failed contract or a user
            // stop returns from inside the try instead.
            bool testResult = true;


            try
            {
                //Initialize the tester 
                objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.T01_Init);
                objHelper.objTester.SendPRSwap(PR_SWAP_ENUM.Disable);
                objHelper.objTester.SendDRSwap(DR_SWAP_ENUM.Disable);
                objHelper.objTester.SendVCONNSwap(VCONN_SWAP_ENUM.Disable);

                // By default the tester uses Rd on both CC lines with BIST carrier mode 2; C2ToCC
                // and C2ToC2 devices switch to Rd on CC1 only with carrier mode 1. Both values are
                // reused unchanged by every stage below.
                ControllerConfigEnum testerMode = ControllerConfigEnum.Rd_Cc1_Rd_Cc2_Default;
                MsgType BIST_Tester_Mode = MsgType.BIST_Carrier_Mode_2;
                if ((DUTType == USBPDDeviceType.C2ToCC) || (DUTType == USBPDDeviceType.C2ToC2))
                {
                    BIST_Tester_Mode = MsgType.BIST_Carrier_Mode_1;
                    testerMode = ControllerConfigEnum.Rd_Cc1_Default;
                }
                // Each stage name is the display name plus a suffix, e.g. "PT" becomes
                // "PT_SOPs_BIST_1". The same string names the contract capture and the stage
                // result.
                string testName = testInfo.DisplayName + "_SOPs_BIST_1";
                // Every stage uses the same Configure_PDC(1, 0.1, 0.1, 5.0) arguments; only this
                // first contract passes true as the final argument, and later stages pass false.
                // If the contract fails, the whole test fails at once and no later stage runs.
                ReturnStatus result = objHelper.SimulatePDContract(testerMode, m_testerRpval, null, new Configure_PDC(1, 0.1, 0.1, 5.0), testName, false, null, true);
                if (!result.Status)
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.Fail);
                    testInfo.TestResultObject.UpdateTestDesc("PD Contract is not negotiated. Analyse the protocol capture.");
                    objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
                    return result.Status;
                }

                #region GoodCRC Timing
                // The GoodCRC timing check reads CC line messages from the stream server and fills
                // objPDSecGoodCRC, which starts as NotTested and is attached to the top-level
                // result as a secondary test.
                PDTestResult objGoodCRCTest = new PDTestResult(Enum.GetName(typeof(DUT_TESTS_ENUM), DUT_TESTS_ENUM.GoodCRCtiming), 1);
                PDSecTest objPDSecGoodCRC = new PDSecTest("PROT_PROC_GCRC_UUT_1", Enum.GetName(typeof(UUT_TESTS_ENUM), UUT_TESTS_ENUM.PROT_PROC_GoodCRCtiming), TestResult.NotTested);
                this.ProtocolTest_12_10_21_PROT_GCRC_UUT(objHelper.m_StrmSrv.GetCCLineMsg, objPDSecGoodCRC);
                testInfo.TestResultObject.AddSecTest(objPDSecGoodCRC, true);

                #endregion

                #region SOPS BIST

                // The SOP* BIST stage runs on the contract just negotiated. If it reports Skip,
                // for example when no vendor info file is loaded, the overall result becomes
                // NotApplicable, but the later stages still run.
                PDTestResult objSOPSBIST_1_Test = new PDTestResult(testName);
                PHY_MSG_PT_13_9_2_BMC_PHY_MSG_SOPs_BIST_1(objSOPSBIST_1_Test, testerMode);
                testInfo.TestResultObject.AddTest(objSOPSBIST_1_Test);
                if (objSOPSBIST_1_Test.TestResult == TestResult.Skip)
                    testInfo.TestResultObject.TestResult = TestResult.NotApplicable;

                // A user stop marks the test NotRun and returns false from inside the try, so the
                // Stop_Service call after the try/catch is not reached on this path.
                if (objHelper.IsuserStopped())
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.NotRun);
                    testInfo.TestResultObject.UpdateTestDesc("Test skipped by user");
                    return false;
                }
                #endregion


                #region Physical Error tests

                // From here on, every stage renegotiates its own contract, so a stage that resets
                // or disturbs the link does not affect the next one.
                testName = testInfo.DisplayName + "_PHY_ERR_2";
                result = objHelper.SimulatePDContract(testerMode, m_testerRpval, null, new Configure_PDC(1, 0.1, 0.1, 5.0), testName, false, null, false); if (!result.Status)
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.Fail);
                    testInfo.TestResultObject.UpdateTestDesc("PD Contract is not negotiated");
                    objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
                    return result.Status;
                }

                // The physical error stage receives both the tester mode and the BIST carrier mode
                // chosen at the start.
                PDTestResult objSOPSBIST_2_Test = new PDTestResult(testName);
                PHY_MSG_PT_13_9_2_BMC_PHY_MSG_Phy_Error_2(objSOPSBIST_2_Test, testerMode, BIST_Tester_Mode);
                testInfo.TestResultObject.AddTest(objSOPSBIST_2_Test);

                if (objHelper.IsuserStopped())
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.NotRun);
                    testInfo.TestResultObject.UpdateTestDesc("Test skipped by user");
                    return false;
                }

                #endregion

                #region MsgID Value Initialized
                // GetMsgCount(1) is called before the contract, as at the start of the SOP* BIST
                // stage. This stage drives no traffic of its own from here; it analyses the
                // messages captured once the contract is in place.
                testName = testInfo.DisplayName + "_MsgID_init_3";
                objHelper.GetMsgCount(1);

                result = objHelper.SimulatePDContract(testerMode, m_testerRpval, null, new Configure_PDC(1, 0.1, 0.1, 5.0), testName, false, null, false); if (!result.Status)
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.Fail);
                    testInfo.TestResultObject.UpdateTestDesc("PD Contract is not negotiated");
                    objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
                    return result.Status;
                }
                PDTestResult objMsgID_Init_3_Test = new PDTestResult(testName);
                // The refreshed m_msgList is copied into a new list, so the stage works on a list
                // whose membership does not change if m_msgList is refreshed or cleared later.
                GetUpdatedMsgs();
                List<PDMessage> bistMessages = new List<PDMessage>();
                bistMessages.AddRange(m_msgList);
                // No user-stop check follows this stage; the cable reset stage starts directly
                // after it.
                PHY_MSG_PT_13_9_2_BMC_PHY_MSG_MsgID_Init_3(objMsgID_Init_3_Test, bistMessages, BIST_Tester_Mode);
                testInfo.TestResultObject.AddTest(objMsgID_Init_3_Test);
                #endregion

                #region Cable Reset
                // The cable reset stage gets a fresh contract and the same tester and BIST modes
                // as the other stages.
                testName = testInfo.DisplayName + "_MsgID_Cable_Reset_4";
                result = objHelper.SimulatePDContract(testerMode, m_testerRpval, null, new Configure_PDC(1, 0.1, 0.1, 5.0), testName, false, null, false); if (!result.Status)
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.Fail);
                    testInfo.TestResultObject.UpdateTestDesc("PD Contract is not negotiated");
                    objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
                    return result.Status;
                }
                PDTestResult objMsgID_Cable_Reset_4_Test = new PDTestResult(testName);
                PHY_MSG_PT_13_9_2_BMC_PHY_MSG_MsgID_CableRst_4(objMsgID_Cable_Reset_4_Test, testerMode, BIST_Tester_Mode);
                testInfo.TestResultObject.AddTest(objMsgID_Cable_Reset_4_Test);

                if (objHelper.IsuserStopped())
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.NotRun);
                    testInfo.TestResultObject.UpdateTestDesc("Test skipped by user");
                    return false;
                }
                #endregion

                #region MsgID Cable Repeated 5

                // The repeated MessageID stage follows the same contract-then-stage pattern as the
                // stages around it.
                testName = testInfo.DisplayName + "_MsgID_Rpt_5";
                result = objHelper.SimulatePDContract(testerMode, m_testerRpval, null, new Configure_PDC(1, 0.1, 0.1, 5.0), testName, false, null, false); if (!result.Status)
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.Fail);
                    testInfo.TestResultObject.UpdateTestDesc("PD Contract is not negotiated");
                    objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
                    return result.Status;
                }
                PDTestResult objMsgID_Repeated_5_Test = new PDTestResult(testName);
                PHY_MSG_PT_13_9_2_BMC_PHY_MSG_MsgID_Repeated_5(objMsgID_Repeated_5_Test, testerMode, BIST_Tester_Mode);
                testInfo.TestResultObject.AddTest(objMsgID_Repeated_5_Test);


                if (objHelper.IsuserStopped())
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.NotRun);
                    testInfo.TestResultObject.UpdateTestDesc("Test skipped by user");
                    return false;
                }
                #endregion

                #region MsgID_HardRst_6

                // The hard reset stage renegotiates first, so it starts from an explicit contract
                // rather than from whatever state the repeated MessageID stage left.
                testName = testInfo.DisplayName + "_MsgID_HardRst_6";
                result = objHelper.SimulatePDContract(testerMode, m_testerRpval, null, new Configure_PDC(1, 0.1, 0.1, 5.0), testName, false, null, false); if (!result.Status)
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.Fail);
                    testInfo.TestResultObject.UpdateTestDesc("PD Contract is not negotiated");
                    objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
                    return result.Status;
                }
                PDTestResult objMsgID_HardRst_6_Test = new PDTestResult(testName);
                PHY_MSG_PT_13_9_2_BMC_PHY_MSG_HardReset_6(objMsgID_HardRst_6_Test, testerMode, BIST_Tester_Mode);
                testInfo.TestResultObject.AddTest(objMsgID_HardRst_6_Test);

                if (objHelper.IsuserStopped())
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.NotRun);
                    testInfo.TestResultObject.UpdateTestDesc("Test skipped by user");
                    return false;
                }
                #endregion

                #region MsgID_SoftRst_7

                // The soft reset stage follows the same contract-then-stage pattern.
                testName = testInfo.DisplayName + "_MsgID_SoftRst_7";
                result = objHelper.SimulatePDContract(testerMode, m_testerRpval, null, new Configure_PDC(1, 0.1, 0.1, 5.0), testName, false, null, false); if (!result.Status)
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.Fail);
                    testInfo.TestResultObject.UpdateTestDesc("PD Contract is not negotiated");
                    objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
                    return result.Status;
                }
                PDTestResult objMsgID_SoftRst_7_Test = new PDTestResult(testName);
                PHY_MSG_PT_13_9_2_BMC_PHY_MSG_SoftReset_7(objMsgID_SoftRst_7_Test, testerMode, BIST_Tester_Mode);
                testInfo.TestResultObject.AddTest(objMsgID_SoftRst_7_Test);

                if (objHelper.IsuserStopped())
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.NotRun);
                    testInfo.TestResultObject.UpdateTestDesc("Test skipped by user");
                    return false;
                }

                #endregion

                #region BMC_PHY_MSG_CRCCheck_8

                // As in the MessageID init stage, GetMsgCount(1) comes before the contract and
                // GetUpdatedMsgs after it, so m_msgList holds this contract's messages when the
                // CRC stage runs.
                testName = testInfo.DisplayName + "_CRCCheck_8";
                objHelper.GetMsgCount(1);

                result = objHelper.SimulatePDContract(testerMode, m_testerRpval, null, new Configure_PDC(1, 0.1, 0.1, 5.0), testName, false, null, false); if (!result.Status)
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.Fail);
                    testInfo.TestResultObject.UpdateTestDesc("PD Contract is not negotiated");
                    objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
                    return result.Status;
                }
                GetUpdatedMsgs();

                // crvValue stays 0 when the VIF status check for Cable_CRC_Calculated fails. The
                // nullable is read through Value only after the check succeeds, so a missing
                // element never throws here.
                int crvValue = 0;
                SpecRevision? crvValobj = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Cable_CRC_Calculated);
                bool crvValState = ModuleHelper.TryGetVIFElementStatus_New(crvValobj, testInfo.TestResultObject, USB_PD_Module_C2_Enums.Cable_CRC_Calculated, IsDesNeeded: true);
                if (crvValState) crvValue = (int)crvValobj.Value;

                PDTestResult objMsgID_CRC_Verify_8_Test = new PDTestResult(testName);
                PHY_MSG_PT_13_9_2_BMC_PHY_MSG_CRC_Verify_8(objMsgID_CRC_Verify_8_Test, crvValue,testerMode, BIST_Tester_Mode);
                testInfo.TestResultObject.AddTest(objMsgID_CRC_Verify_8_Test);

                if (objHelper.IsuserStopped())
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.NotRun);
                    testInfo.TestResultObject.UpdateTestDesc("Test skipped by user");
                    return false;
                }
                #endregion

                //Reset to default mode
                objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.T14_SOFT_ReqRST);
            }
            catch (Exception e)
            {
                // Any exception from a stage or a tester call marks the test failed, stops the
                // service and logs the exception; Stop_Service is then called again by the line
                // after the catch.
                testResult = false;
                objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD2_CTS_Factory_C1 : PHYTest_PT_13_8_1_BMC_PHY_RX_BUSIDL() -> ", e);
            }

            // Reached after normal completion or after an exception, but not after the early
            // returns inside the try.
            objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
            return testResult;

        }


        /// <summary>
        /// Sends BistMode messages on SOP, SOP', SOP'', SOP'Debug and SOP''Debug, sends a GotoMin
        /// on SOP, and resends on SOP' and SOP'' only if a GoodCRC to the GotoMin was captured. It
        /// then checks the capture per SOP type and merges five sub-tests into testObj. The caller
        /// reads testObj rather than this return value.
        /// </summary>
        public bool PHY_MSG_PT_13_9_2_BMC_PHY_MSG_SOPs_BIST_1(PDTestResult testObj, ControllerConfigEnum testerMode)
        {
            bool bRet = true;
            try
            {
                // Without a loaded vendor info file, the method marks the test Skip and returns
                // before anything is sent; the caller turns this Skip into NotApplicable for the
                // whole test.
                if (!ModuleHelper.IsVIFLoaded)
                {
                    testObj.UpdateTestResult(TestResult.Skip);
                    testObj.UpdateTestDesc("Vendor Info File was not Loaded.");
                    return false;
                }

                objHelper.GetMsgCount(1);

                // The first group holds five transmit-only BistMode messages, one per SOP type,
                // each built with header arguments (1, 1) and the same single payload word.
                FwMsgGrp fwMsgGrp = new FwMsgGrp();
                fwMsgGrp.cfgType = FwMsgCfgType.EN_TX_CFGTYPE;

                FwMsgCfg msgCmdObj = new FwMsgCfg(txEn: true, rxEn: false, sop: SOP_TYPE.SOP, isEepromMsg: false);
                msgCmdObj.UpdateHeader(MsgType.BistMode, 1, 1);
                msgCmdObj.UpdatePayload(new List<uint> { 0x80000000 });
                fwMsgGrp.msgList.Add(msgCmdObj);

                msgCmdObj = new FwMsgCfg(txEn: true, rxEn: false, sop: SOP_TYPE.SOP_P, isEepromMsg: false);
                msgCmdObj.UpdateHeader(MsgType.BistMode, 1, 1);
                msgCmdObj.UpdatePayload(new List<uint> { 0x80000000 });
                fwMsgGrp.msgList.Add(msgCmdObj);

                msgCmdObj = new FwMsgCfg(txEn: true, rxEn: false, sop: SOP_TYPE.SOP_DP, isEepromMsg: false);
                msgCmdObj.UpdateHeader(MsgType.BistMode, 1, 1);
                msgCmdObj.UpdatePayload(new List<uint> { 0x80000000 });
                fwMsgGrp.msgList.Add(msgCmdObj);

                msgCmdObj = new FwMsgCfg(txEn: true, rxEn: false, sop: SOP_TYPE.SOP_DEB, isEepromMsg: false);
                msgCmdObj.UpdateHeader(MsgType.BistMode, 1, 1);
                msgCmdObj.UpdatePayload(new List<uint> { 0x80000000 });
                fwMsgGrp.msgList.Add(msgCmdObj);

                msgCmdObj = new FwMsgCfg(txEn: true, rxEn: false, sop: SOP_TYPE.SOP_DEBP, isEepromMsg: false);
                msgCmdObj.UpdateHeader(MsgType.BistMode, 1, 1);
                msgCmdObj.UpdatePayload(new List<uint> { 0x80000000 });
                fwMsgGrp.msgList.Add(msgCmdObj);

                // The order matters: tester communication is enabled, T65 is applied, the group is
                // loaded, and LTB_SND_MSG sends it. The wait is the group's total TX/RX time plus
                // a 5000 margin, so the capture covers the whole group before the next group
                // replaces it.
                DevPdCtrl.IsTesterCommEn = true;
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.T65_DIS_VBUS_DIS_CC);//AS per CTS Manaual
                DevPdCtrl.ConfigGroupMsgs(fwMsgGrp, FwMsgGroupCategory.PROT);//AS per CTS Manaual							
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.LTB_SND_MSG);//AS per CTS Manaual
                objHelper.WaitFor(fwMsgGrp.GetTotalTime_TxRx() + 5000);


                // These two descriptors are passed to Get_PDMessage below to look for a GoodCRC on
                // SOP in relation to the GotoMin request sent on SOP.
                ValidateMsgSeq eVal = new ValidateMsgSeq(MsgType.GotoMin, true, 0, SOP_TYPE.SOP, 0, (MsgTypeSec)0xc2);
                ValidateMsgSeq brVal = new ValidateMsgSeq(MsgType.GoodCRC, false, 0, SOP_TYPE.SOP, 0, (MsgTypeSec)0xc2);

                // A new group with a single GotoMin on SOP, with both transmit and receive enabled
                // and the receive-expect and transmit timers set to 400.
                fwMsgGrp = new FwMsgGrp();
                fwMsgGrp.cfgType = FwMsgCfgType.EN_TX_CFGTYPE;

                msgCmdObj = new FwMsgCfg(txEn: true, rxEn: true, sop: SOP_TYPE.SOP, isEepromMsg: false);
                msgCmdObj.UpdateHeader(MsgType.GotoMin, 1, 0);
                msgCmdObj.RxExpTimer = 400;
                msgCmdObj.TxTimer = 400;
                fwMsgGrp.msgList.Add(msgCmdObj);

                DevPdCtrl.ConfigGroupMsgs(fwMsgGrp, FwMsgGroupCategory.PROT);//AS per CTS Manaual
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.LTB_SND_MSG);//AS per CTS Manaual
                objHelper.WaitFor(fwMsgGrp.GetTotalTime_TxRx() + 8000);

                
                /******
                 * if the GoToMinPDO message is acknowledged with GoodCRC follow the below procedure
                 * else ignore the following messages
                 ********/
                GetUpdatedMsgs();
                // A null result here means no matching GoodCRC was found. The SOP' and SOP''
                // resend is then skipped, and the checks below take the branches without a second
                // indexed verification.
                PDMessage goodCRCMsg = objHelper.objHelper.Get_PDMessage(m_msgList, brVal, SOP_TYPE.SOP,eVal,0);

                if (goodCRCMsg != null)
                {
                    // The GotoMin group object is reused: it is cleared and refilled with
                    // transmit-only BistMode messages on SOP' and SOP'' only, built the same way
                    // as in the first group.
                    fwMsgGrp.msgList.Clear();

                    msgCmdObj = new FwMsgCfg(txEn: true, rxEn: false, sop: SOP_TYPE.SOP_P, isEepromMsg: false);
                    msgCmdObj.UpdateHeader(MsgType.BistMode, 1, 1);
                    msgCmdObj.UpdatePayload(new List<uint> { 0x80000000 });
                    fwMsgGrp.msgList.Add(msgCmdObj);

                    msgCmdObj = new FwMsgCfg(txEn: true, rxEn: false, sop: SOP_TYPE.SOP_DP, isEepromMsg: false);
                    msgCmdObj.UpdateHeader(MsgType.BistMode, 1, 1);
                    msgCmdObj.UpdatePayload(new List<uint> { 0x80000000 });
                    fwMsgGrp.msgList.Add(msgCmdObj);

                    DevPdCtrl.ConfigGroupMsgs(fwMsgGrp, FwMsgGroupCategory.PROT);
                    DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.LTB_SND_MSG);//AS per CTS Manaual
                    objHelper.WaitFor(fwMsgGrp.GetTotalTime_TxRx() + 8000);
                }

                // This extra wait runs on both paths; fwMsgGrp is the GotoMin group or the resend
                // group, whichever was configured last, so the wait length follows that group.
                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject("Sent BIST messages with all SOP*...", 0));
                objHelper.WaitFor(fwMsgGrp.GetTotalTime_TxRx() + 8000);

                GetUpdatedMsgs();

                // An empty capture marks the test NotRun and returns before any sub-test is
                // created or attached to testObj.
                if (m_msgList.Count <= 0)
                {
                    testObj.UpdateTestResult(TestResult.NotRun);
                    testObj.UpdateTestDesc("Could not capture messages. Please verify the test setup and try again");
                    return false;
                }

                // Five sub-tests, all starting as NotTested: testPdTestObj covers SOP,
                // testPdTestObj1 SOP', testPdTestObj2 SOP'', testPdTestObj3 SOP'Debug and
                // testPdTestObj4 SOP''Debug. The SOP check just below uses m_viSopCap as the
                // expected status.
                PDSecTest testPdTestObj = new PDSecTest(Enum.GetName(typeof(DUT_TESTS_ENUM), DUT_TESTS_ENUM.BMC_PHY_MSG_1),
                                                        Enum.GetName(typeof(UUT_TESTS_ENUM), UUT_TESTS_ENUM.VERIFY_CABLE_MSG_2),
                                                        TestResult.NotTested);

                PDSecTest testPdTestObj1 = new PDSecTest(Enum.GetName(typeof(DUT_TESTS_ENUM), DUT_TESTS_ENUM.BMC_PHY_MSG_2),
                                                        Enum.GetName(typeof(UUT_TESTS_ENUM), UUT_TESTS_ENUM.VERIFY_CABLE_MSG_4),
                                                        TestResult.NotTested);

                PDSecTest testPdTestObj2 = new PDSecTest(Enum.GetName(typeof(DUT_TESTS_ENUM), DUT_TESTS_ENUM.BMC_PHY_MSG_3),
                                                        Enum.GetName(typeof(UUT_TESTS_ENUM), UUT_TESTS_ENUM.VERIFY_CABLE_MSG_5),
                                                        TestResult.NotTested);

                PDSecTest testPdTestObj3 = new PDSecTest(Enum.GetName(typeof(DUT_TESTS_ENUM), DUT_TESTS_ENUM.BMC_PHY_MSG_4),
                                                        Enum.GetName(typeof(UUT_TESTS_ENUM), UUT_TESTS_ENUM.VERIFY_CABLE_MSG_6),
                                                        TestResult.NotTested);

                PDSecTest testPdTestObj4 = new PDSecTest(Enum.GetName(typeof(DUT_TESTS_ENUM), DUT_TESTS_ENUM.BMC_PHY_MSG_5),
                                                        Enum.GetName(typeof(UUT_TESTS_ENUM), UUT_TESTS_ENUM.VERIFY_CABLE_MSG_7),
                                                        TestResult.NotTested);

                //SOP*
                VerifyGoodCRCResponse(m_msgList, MsgType.BistMode, SOP_TYPE.SOP, m_viSopCap, testPdTestObj);

                // Dual-Rd tester mode. SOP' and SOP'' are always expected Absent. With a captured
                // GoodCRC, each gets its capability-dependent check (Skip when the VIF says
                // Present, otherwise an unindexed verification) followed by a verification with a
                // trailing 1, which runs whatever the capability. For example, m_viSopPCap Present
                // gives Skip on testPdTestObj1, and the indexed SOP' verification then still runs
                // on the same object.
                if (testerMode == ControllerConfigEnum.Rd_Cc1_Rd_Cc2_Default)
                {
                    if (goodCRCMsg != null)
                    {
                        if (m_viSopPCap == Status.Present)
                        {
                            testPdTestObj1.UpdateTestResult(TestResult.Skip);
                            testPdTestObj1.UpdateTestDesc("Vendor Specifies DUT responds to SOP' when DFP mode, Hence skipped this test.");
                        }
                        else
                        {
                            VerifyGoodCRCResponse(m_msgList, MsgType.BistMode, SOP_TYPE.SOP_P, Status.Absent, testPdTestObj1);
                        }

                        VerifyGoodCRCResponse(m_msgList, MsgType.BistMode, SOP_TYPE.SOP_P, Status.Absent, testPdTestObj1,1);

                        if (m_viSopDPCap == Status.Present)
                        {
                            testPdTestObj2.UpdateTestResult(TestResult.Skip);
                            testPdTestObj2.UpdateTestDesc("Vendor Specifies DUT responds to SOP'' when DFP mode, Hence skipped this test.");
                        }
                        else
                        {
                            VerifyGoodCRCResponse(m_msgList, MsgType.BistMode, SOP_TYPE.SOP_DP, Status.Absent, testPdTestObj2);
                        }

                        VerifyGoodCRCResponse(m_msgList, MsgType.BistMode, SOP_TYPE.SOP_DP, Status.Absent, testPdTestObj2,1);
                    }
                    else
                    {
                        //SOP'
                        if (m_viSopPCap == Status.Present)
                        {
                            testPdTestObj1.UpdateTestResult(TestResult.Skip);
                            testPdTestObj1.UpdateTestDesc("Vendor Specifies DUT responds to SOP' when DFP mode, Hence skipped this test.");
                        }
                        else
                        {
                            VerifyGoodCRCResponse(m_msgList, MsgType.BistMode, SOP_TYPE.SOP_P, Status.Absent, testPdTestObj1);
                        }
                        //SOP''
                        if (m_viSopDPCap == Status.Present)
                        {
                            testPdTestObj2.UpdateTestResult(TestResult.Skip);
                            testPdTestObj2.UpdateTestDesc("Vendor Specifies DUT responds to SOP'' when DFP mode, Hence skipped this test.");
                        }
                        else
                        {
                            VerifyGoodCRCResponse(m_msgList, MsgType.BistMode, SOP_TYPE.SOP_DP, Status.Absent, testPdTestObj2);
                        }
                    }
                }
                else
                {
                    // Single-Rd tester mode reverses the order. The unindexed verification always
                    // runs first, and the capability then chooses between Skip and the indexed
                    // verification. Without a GoodCRC, both unindexed verifications run and the
                    // capabilities are not consulted.
                    if (goodCRCMsg != null)
                    {
                        //SOP'
                        VerifyGoodCRCResponse(m_msgList, MsgType.BistMode, SOP_TYPE.SOP_P, Status.Absent, testPdTestObj1);
                        if (m_viSopPCap == Status.Present)
                        {
                            testPdTestObj1.UpdateTestResult(TestResult.Skip);
                            testPdTestObj1.UpdateTestDesc("Vendor Specifies DUT responds to SOP' when DFP mode, Hence skipped this test.");
                        }
                        else
                        {
                            VerifyGoodCRCResponse(m_msgList, MsgType.BistMode, SOP_TYPE.SOP_P, Status.Absent, testPdTestObj1,1);
                        }
                        //SOP''
                        VerifyGoodCRCResponse(m_msgList, MsgType.BistMode, SOP_TYPE.SOP_DP, Status.Absent, testPdTestObj2);
                        if (m_viSopDPCap == Status.Present)
                        {
                            testPdTestObj2.UpdateTestResult(TestResult.Skip);
                            testPdTestObj2.UpdateTestDesc("Vendor Specifies DUT responds to SOP'' when DFP mode, Hence skipped this test.");
                        }
                        else
                        {
                            VerifyGoodCRCResponse(m_msgList, MsgType.BistMode, SOP_TYPE.SOP_DP, Status.Absent, testPdTestObj2,1);
                        }
                    }
                    else
                    {
                        //SOP'
                        VerifyGoodCRCResponse(m_msgList, MsgType.BistMode, SOP_TYPE.SOP_P, Status.Absent, testPdTestObj1);
                        //SOP''
                        VerifyGoodCRCResponse(m_msgList, MsgType.BistMode, SOP_TYPE.SOP_DP, Status.Absent, testPdTestObj2);
                    }
                }
                //SOP'Debug
                VerifyGoodCRCResponse(m_msgList, MsgType.BistMode, SOP_TYPE.SOP_DEB, m_viSopDebPCap, testPdTestObj3);
                //SOP''Debug
                VerifyGoodCRCResponse(m_msgList, MsgType.BistMode, SOP_TYPE.SOP_DEBP, m_viSopDebDPCap, testPdTestObj4);

                // Each sub-test result is passed to testObj in SOP order; how UpdateTestResult
                // combines repeated calls is decided by PDTestResult.
                testObj.UpdateTestResult(testPdTestObj.GetTestResult());
                testObj.UpdateTestResult(testPdTestObj1.GetTestResult());
                testObj.UpdateTestResult(testPdTestObj2.GetTestResult());
                testObj.UpdateTestResult(testPdTestObj3.GetTestResult());
                testObj.UpdateTestResult(testPdTestObj4.GetTestResult());

                // Only failed sub-tests pass their descriptions on, in the same SOP order, so a
                // pass or skip leaves the description untouched.
                if (testPdTestObj.GetTestResult() == TestResult.Fail)
                    testObj.UpdateTestDesc(testPdTestObj.GetTestDesc());
                if (testPdTestObj1.GetTestResult() == TestResult.Fail)
                    testObj.UpdateTestDesc(testPdTestObj1.GetTestDesc());
                if (testPdTestObj2.GetTestResult() == TestResult.Fail)
                    testObj.UpdateTestDesc(testPdTestObj2.GetTestDesc());
                if (testPdTestObj3.GetTestResult() == TestResult.Fail)
                    testObj.UpdateTestDesc(testPdTestObj3.GetTestDesc());
                if (testPdTestObj4.GetTestResult() == TestResult.Fail)
                    testObj.UpdateTestDesc(testPdTestObj4.GetTestDesc());

                // The sub-tests are attached with the same true flag used for the GoodCRC timing
                // sub-test in the top-level method.
                testObj.AddSecTest(testPdTestObj, true);
                testObj.AddSecTest(testPdTestObj1, true);
                testObj.AddSecTest(testPdTestObj2, true);
                testObj.AddSecTest(testPdTestObj3, true);
                testObj.AddSecTest(testPdTestObj4, true);
            }
            catch (Exception e)
            {
                // An exception only sets the return value to false and logs it; testObj keeps
                // whatever results were set before the exception, and the top-level method still
                // attaches it.
                bRet = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceTest : PHY_MSG_PT_13_9_2_BMC_PHY_MSG_SOPs_BIST_1() -> ", e);
            }
            return bRet;
        }

        #endregion
    }
}
