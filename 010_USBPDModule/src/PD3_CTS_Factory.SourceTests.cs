/*
 * Runs each selected USB PD source compliance case from ModuleHelper.TestCaseList in list order,
 * with the communication object set to USBPDSrc mode. Each case must pass a VIF check and is then
 * dispatched on its TestCaseEnum, either to a private helper or to an inline sequence. Most cases
 * follow the same path: simulate a PD contract, hand a message configuration to InitGrpmsgs, then
 * have one shared SourceTestsRev3 instance check the captured CC line messages and record into the
 * case's result object. ObjCommunication fields such as configvdm, IsCustomConfigReqd_PPS and
 * m_PrevMsgind, and the objTester controller configuration, carry state between these steps, so
 * the order of calls inside each branch matters.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using TestCaseHelper;
using System.Threading;
using Task = System.Threading.Tasks.Task;
using DPAuxDecoder;
using PelvoTec;

namespace USB_PDModule
{
    public partial class PD3_CTS_Factory
    {
        #region Source tests
        /// <summary>
        /// Returns true once the loop has visited every entry, whether or not the individual cases
        /// passed, because per-case outcomes go into the result objects and not into this value. It
        /// returns false only on a user stop or an exception that escapes a branch. Example: with
        /// five entries where the third is unselected and the fourth fails its VIF check, cases
        /// one, two and five run, and the method returns true.
        /// </summary>
        public bool SourceTestCases()
        {
            // Starts as false so that an exception thrown anywhere before the end of the loop
            // leaves false as the result.
            bool retStatus = false;
            try
            {
                // One SourceTestsRev3 instance is created per call and passed to every helper and
                // inline check, so all cases in this run share it.
                SourceTestsRev3 SourceTest = new SourceTestsRev3();
                // The mode is set once, before any case runs. Branches such as E22 and E23 change
                // the objTester configuration, but none of them changes this mode.
                ObjCommunication.ControllerMode = ControllerConfigEnum.USBPDSrc;              

                // The list is read by index in its stored order, so the order of the list is the
                // order in which the tests run against the device.
                for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                {
                    // Checked before each case. A stop ends the method at once with false, so no
                    // later case runs, including unselected ones.
                    if (ObjCommunication.IsuserStopped()) //user abort
                        return false;

                    TestCaseDetails testobj = ModuleHelper.TestCaseList[i];

                    // Unselected entries are passed over without a VIF check or any logging.
                    if (!testobj.IsSelected)
                        continue;

                    // The VIF check gets the case's result object, so a failure is recorded there.
                    // The case itself is then skipped, but the loop goes on to the next entry.
                    bool status = PD3_VIF_Check(testobj.TestResultObject);

                    if (!status) //If Vif check fails skip the rest part of the testcase
                        continue;

                    // The cases are matched in a single if/else chain. An enum value that matches
                    // no branch runs nothing, and the loop simply continues.
                    if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E1_Main)
                    {
                        // Each branch brackets its work with a pair of DebugLogging calls that use
                        // the same display name and a long time string. The second argument is
                        // true on the call before the work and false on the call after it.
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        HelperSRC3_E1(SourceTest, testobj);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #region E2 SourceStateMachine_CapabilityMismatch
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E2_SourceStateMachine_CapabilityMismatch)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        HelperSRC3_E2(SourceTest, testobj);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E2 SourceStateMachine_CapabilityMismatch
                    #region E3 SourceStateMachine_Accept
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E3_SourceStateMachine_Accept)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        HelperSRC3_E3(SourceTest, testobj);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E3 SourceStateMachine_Accept
                    #region E4 SourceStateMachine_Reject
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E4_SourceStateMachine_Reject)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        HelperSRC3_E4(SourceTest, testobj);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E4 SourceStateMachine_Reject
                    #region  E5 SourceStateMachine_Accept_with_moodelled_power_switch
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E5_Accept_with_moodelled_power_switch)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        HelperSRC3_E5(SourceTest, testobj);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion  E5 SourceStateMachine_Accept_with_moodelled_power_switch
                    #region E6 SourceStateMachine_PowerSupplyError
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E6_PowerSupplyError)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        // The subtest label is the display name followed by "_Unchunked(True)". It
                        // is built here and passed to the helper, which decides how the subtest is
                        // filled and whether it is stored.
                        PDTestResult subtest1 = new PDTestResult(testobj.TestCaseEnum, testobj.DisplayName + "_Unchunked" + "(True)");
                        HelperSRC3_E6(SourceTest, testobj, subtest1);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E6 SourceStateMachine_PowerSupplyError
                    #region E7 SourceStateMachine_UnexpectedMessageReceived_in_Ready_State
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E7_SourceStateMachine_UnexpectedMessageReceived_in_Ready_State)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        HelperSRC3_E7(SourceTest, testobj);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E7 SourceStateMachine_UnexpectedMessageReceived_in_Ready_State
                    #region E8 SourceStateMachine_Ready_Unexpected_Accept_Reject_PSRdy_or_Soft_Rst
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E8_Ready_Unexpected_Accept_Reject_PSRdy_or_Soft_Rst)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        HelperSRC3_E8(SourceTest, testobj);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E8 SourceStateMachine_Ready_Unexpected_Accept_Reject_PSRdy_or_Soft_Rst
                    #region E9 SourceStateMachine_Wait
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E9_SourceStateMachine_Wait)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        HelperSRC3_E9(SourceTest, testobj);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E9 SourceStateMachine_Wait
                    #region E10_SourceStateMachine_SendSoftReset
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E10_SourceStateMachine_SendSoftReset)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        HelperSRC3_E10(SourceTest, testobj);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E10 SourceStateMachine_SendSoftReset
                    #region E11 SourceStateMachine_SendHardReset
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E11_SourceStateMachine_SendHardReset)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        HelperSRC3_E11(SourceTest, testobj);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E11 SourceStateMachine_SendHardReset
                    #region E12 SourceStateMachine_HardReset_Received
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E12_SourceStateMachine_HardReset_Received)
                    {

                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                       
                        // Like E6, this case builds the "(True)" subtest here and leaves it to the
                        // helper to fill.
                        PDTestResult subtest1 = new PDTestResult(testobj.TestCaseEnum, testobj.DisplayName + "_Unchunked" + "(True)");
                        HelperSRC3_E12(SourceTest, testobj, subtest1);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E12 SourceStateMachine_HardReset_Received
                    #region E13 SourceStateMachine_SendSoftReset_Failed
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E13_SourceStateMachine_SendSoftReset_Failed)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        HelperSRC3_E13(SourceTest, testobj);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E13 SourceStateMachine_SendSoftReset_Failed
                    #region E14 SourceStateMachine_SoftReset_Received
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E14_SourceStateMachine_SoftReset_Received)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        PDTestResult subtest1 = new PDTestResult(testobj.TestCaseEnum, testobj.DisplayName + "_Unchunked" + "(True)");
                        HelperSRC3_E14(SourceTest, testobj, subtest1);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                     }
                    #endregion E14 SourceStateMachine_SoftReset_Received
                    #region E15 SourceStateMachine_SoftWait
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E15_SourceStateMachine_Wait)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        HelperSRC3_E15(SourceTest, testobj);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E15 SourceStateMachine_Wait
                    #region E16 SourceStateMachine_PowerResetRef1_6_12
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E16_SourceStateMachine_PowerResetRef1_6_12)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        PDTestResult subtest1 = new PDTestResult(testobj.TestCaseEnum, testobj.DisplayName + "_Unchunked" + "(True)");
                        HelperSRC3_E16(SourceTest, testobj, subtest1);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E16 SourceStateMachine_PowerResetRef1_6_12
                    #region E17 SourceStateMachine_PowerResetRef1_6_13
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E17_SourceStateMachine_PowerResetRef1_6_13)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        PDTestResult subtest1 = new PDTestResult(testobj.TestCaseEnum, testobj.DisplayName + "_Unchunked" + "(True)");
                        HelperSRC3_E17(SourceTest, testobj, subtest1);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E17 SourceStateMachine_PowerResetRef1_6_13
                    #region E18 SourceStateMachine_HardResetRef1_6_15
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E18_SourceStateMachine_HardResetRef1_6_15)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        HelpeSRC3_E18(SourceTest, testobj);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E18 SourceStateMachine_HardResetRef1_6_15
                    #region E19 SourceStateMachine_DisableSourceVbus
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E19_DisableSourceVbus)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        PDTestResult subtest1 = new PDTestResult(testobj.TestCaseEnum, testobj.DisplayName + "_Unchunked" + "(True)");
                        HelperSRC3_E19(SourceTest, testobj, subtest1);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E19 SourceStateMachine_DisableSourceVbus
                    #region E20 SourceStateMachine_ManufacturerInfo_Target_InvalidRef
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E20_SourceStateMachine_ManufacturerInfo_Target_InvalidRef)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        PDTestResult subtest1 = new PDTestResult(testobj.TestCaseEnum, testobj.DisplayName + "_Unchunked" + "(True)");
                        HelperSRC3_E20(SourceTest, testobj, subtest1);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E20 SourceStateMachine_ManufacturerInfo_Target_InvalidRef
                    #region E21 SourceStateMachine_ManufacturerInfo_Ref_InvalidRef
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E21_SourceStateMachine_ManufacturerInfo_Ref_InvalidRef)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        PDTestResult subtest1 = new PDTestResult(testobj.TestCaseEnum, testobj.DisplayName + "_Unchunked" + "(True)");
                        HelperSRC3_E21(SourceTest, testobj, subtest1);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E21 SourceStateMachine_ManufacturerInfo_Ref_InvalidRef
                    #region E22 Cable_Type_Detection
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E22_Cable_Type_Detection)
                    {
                        // Two configuration calls, in this order, are made before the case runs
                        // and before its start is logged.
                        objTester.SetControllerConfiguration(ControllerConfigEnum.SrcDRP_Rev3);
                        objTester.SetControllerConfiguration(ControllerConfigEnum.thirdgenerationsettings);
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        SRC3_E22_Cable_Type_Detection(testobj);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                        // The SrcDRP configuration is put back only when the call above returns
                        // normally. An exception would go to the outer catch, which also ends the
                        // whole loop.
                        objTester.SetControllerConfiguration(ControllerConfigEnum.SrcDRP);
                    }
                    #endregion E22 Cable_Type_Detection
                    #region E23_VCONN_Swap
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E23_VCONN_Swap)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        // A new ConfigVDMonPDC is made for each run, so its flags and list start
                        // from their defaults. It is attached to ObjCommunication before the
                        // helper runs so that the contract the helper sets up can use it.
                        ObjCommunication.configvdm = new ConfigVDMonPDC();
                        ObjCommunication.configvdm.bEnAllSOP = true;
                        ObjCommunication.configvdm.bconfigDiscIDSOP_P = true;
                        // Five 32-bit words are appended to DiscIDPDOlst in the order listed.
                        // AddRange keeps that order.
                        List<uint> vdos = new List<uint>();
                        vdos.Add(0xFF008041);
                        vdos.Add(0x58000000);
                        vdos.Add(0x00000000);
                        vdos.Add(0x00030000);
                        vdos.Add(0x00082842);
                        ObjCommunication.configvdm.DiscIDPDOlst.AddRange(vdos);
                        HelperSRC3_E23(SourceTest, testobj);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                        // The helper may have switched the tester to BRIVATRARa, so the default
                        // configuration is put back here.
                        objTester.SetControllerConfiguration(ControllerConfigEnum.SrcDRP);
                        // Clearing configvdm after the case keeps this VDM setup from reaching the
                        // contracts of later cases.
                        ObjCommunication.configvdm = null;
                    }
                    #endregion E23_VCONN_Swap
                    #region E24 Unexpected_Message_Received_in_Ready_State
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E24_Unexpected_Message_Received_in_Ready_State)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        HelperSRC3_E24(SourceTest, testobj);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E24 Unexpected_Message_Received_in_Ready_State
                    #region E25_Receiving_chunked_extended_message
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E25_Receiving_chunked_extended_message)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        SRC3_E25_Receiving_chunked_extended_message(testobj);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E25_Receiving_chunked_extended_message
                    #region E26_Soft_Reset_sent_regardless_of_Rp_value
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E26_Soft_Reset_sent_regardless_of_Rp_value)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        SRC3_E26_Soft_Reset_sent_regardless_of_Rp_value(testobj);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E26_Soft_Reset_sent_regardless_of_Rp_value
                    #region E27_Status_message_sent_timely
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E27_Status_message_sent_timely)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);

                        Configure_PDC pdc = new Configure_PDC(MsgType.RequestMsg);
                        // ConfigurePPSPDO fills pdc through its out parameter. Unchunked extended
                        // message support is then switched on in the result before the contract is
                        // simulated.
                        ConfigurePPSPDO(out pdc, true);
                        pdc.SetUnchunkedExtnSupp = true;
                        // When no APDO request could be formed, the case is reported as Invalid
                        // rather than failed. No contract is attempted and no capture is set up.
                        if (pdc.IsAPDO_Req == false)
                        {
                            ReturnStatus RetVal = new ReturnStatus(true);
                            RetVal.PDCtestRes = TestResult.Invalid;
                            RetVal.UpdateError("Tester could not find APDO's{0}");
                            UpdatePDC_Fail(ComplianceTestEnum.SRC3_E27_Status_message_sent_timely, RetVal, true, true);
                        }
                        else
                        {
                            // The PPS request type is in force only for this one
                            // SimulatePDContract call, which uses Rp 1.5 A and the prepared pdc.
                            ObjCommunication.IsCustomConfigReqd_PPS = Request_Cfg_Type.PPS_Req;
                            ReturnStatus pdcStatus = ObjCommunication.SimulatePDContract(ControllerConfigEnum.USBPDSrc, RpValue.Rp_1_5A, null, pdc, testobj.DisplayName, true);
                            // The flag goes back to Request_None right after the call, whatever
                            // its outcome, so later contracts use the default request.
                            ObjCommunication.IsCustomConfigReqd_PPS = Request_Cfg_Type.Request_None;
                            if (pdcStatus.Status)
                            {
                                // The group configuration is applied before the timing check reads
                                // GetCCLineMsg. The check therefore runs against messages captured
                                // under this configuration.
                                InitGrpmsgs(Config_SRC_Tests27_28(), testobj, true, true);
                                SourceTest.SRC3_E27_PPS_Status_Sent_Timely(testobj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);
                            }
                            else
                            {
                                // On a failed contract the capture is closed with a null
                                // configuration, and then the failure is recorded against the E27
                                // enum.
                                InitGrpmsgs(null, testobj, true, true);
                                UpdatePDC_Fail(ComplianceTestEnum.SRC3_E27_Status_message_sent_timely, pdcStatus, true, true);
                            }
                        }

                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E27_Status_message_sent_timely
                    #region E28_Handling_Get_Status_Request
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E28_Handling_Get_Status_Request)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        TD_PD_SRC3_E28_ExecutionHelper(SourceTest, testobj);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E28_Handling_Get_Status_Request
                    #region E29_SourcePPSCommTimer_Deadline
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E29_SourcePPSCommTimer_Deadline)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        SRC3_E29_SourcePPSCommTimer_Deadline(testobj);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);

                    }
                    #endregion E29_SourcePPSCommTimer_Deadline
                    #region E30_SourcePPSCommTimer_Timeout
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E30_SourcePPSCommTimer_Timeout)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        SRC3_E30_SourcePPSCommTimer_Timeout(testobj);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E30_SourcePPSCommTimer_Timeout
                    #region E31_SourcePPSCommTimer_Stopped
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E31_SourcePPSCommTimer_Stopped)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        SRC3_E31_SourcePPSCommTimer_Stopped(testobj);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);

                    }
                    #endregion E31_SourcePPSCommTimer_Stopped
                    #region E32_ChunkSenderResponseTimer_Timeout
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E32_ChunkSenderResponseTimer_Timeout)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        SRC3_E32_ChunkSenderResponseTimer_Timeout(testobj);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E32_ChunkSenderResponseTimer_Timeout
                    #region E33_Country_Codes_Sent_Timely
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E33_Country_Codes_Sent_Timely)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        HelperSRC3_E33(SourceTest, testobj);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E33_Country_Codes_Sent_Timely
                    #region E34_Country_Codes_Fields_Checks
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E34_Country_Codes_Fields_Checks)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);

                        // E34 runs two passes. Each gets its own subtest, labelled "(True)" or
                        // "(False)" to match the argument given to SimulatePDContractandInitMsgs.
                        PDTestResult subtest1 = new PDTestResult(testobj.TestCaseEnum, testobj.DisplayName + "_Unchunked" + "(True)");
                        // Only when this first contract succeeds does anything get added to the
                        // result. If it fails, neither subtest is stored and the capture is just
                        // closed.
                        if (SimulatePDContractandInitMsgs(testobj, 0, true, true))
                        {
                            // The first pass applies the configuration with false, false and then
                            // checks messages from index 0.
                            InitGrpmsgs(Config_SRC33_E34_Tests(), testobj, false, false);
                            SourceTest.SRC3_E34_Country_Codes_Fields_Checks(subtest1, ObjCommunication.m_StrmSrv.GetCCLineMsg, 0, ObjCommunication.IsDUTUnChunked);
                            testobj.TestResultObject.AddTest(subtest1);

                            // The second subtest is created only after the first one has been
                            // added, so it appears after it in the result object.
                            PDTestResult subtest2 = new PDTestResult(testobj.TestCaseEnum, testobj.DisplayName + "_Unchunked" + "(False)");
                            // The second contract is simulated with false, false, and this time
                            // the configuration is applied with true, true.
                            if (SimulatePDContractandInitMsgs(testobj, 0, false, false))
                            {
                                InitGrpmsgs(Config_SRC33_E34_Tests(), testobj, true, true);
                                // The second check starts at m_PrevMsgind instead of 0. It reads
                                // from the position the communication object has stored, not from
                                // the start of the message list.
                                SourceTest.SRC3_E34_Country_Codes_Fields_Checks(subtest2, ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjCommunication.m_PrevMsgind, ObjCommunication.IsDUTUnChunked);
                            }
                            else
                                InitGrpmsgs(null, testobj, true, true);
                            // The second subtest is added even when its contract failed. So once
                            // the first pass succeeds, the result always holds both entries.
                            testobj.TestResultObject.AddTest(subtest2);
                        }
                        else
                        {
                            // This closing call runs only when the first contract failed.
                            InitGrpmsgs(null, testobj, true, true);
                        }

                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E34_Country_Codes_Fields_Checks
                    #region E35_Country_Info_Sent_Timely
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E35_Country_Info_Sent_Timely)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        // E35 has no subtests. The timing check records into the case's own result
                        // object through SRC3_E35_Country_Info_Sent_Timely.
                        if (SimulatePDContractandInitMsgs(testobj, 0, true, true))
                        {
                            // The same configuration builder serves E35 and E36. Here it is
                            // applied with false, false, before the check runs.
                            InitGrpmsgs(Config_SRC35_E36_Tests(), testobj, false, false);
                            SRC3_E35_Country_Info_Sent_Timely(testobj);
                            // On the success path the capture is closed explicitly after the
                            // check, so both paths end with the same null, true, true call.
                            InitGrpmsgs(null, testobj, true, true);
                        }
                        else
                            InitGrpmsgs(null, testobj, true, true);
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E35_Country_Info_Sent_Timely
                    #region E36_Country_Info_Fields_Checks
                    else if (testobj.TestCaseEnum == ComplianceTestEnum.SRC3_E36_Country_Info_Fields_Checks)
                    {
                        ObjCommunication.DebugLogging(testobj.DisplayName, true, DateTime.Now.ToLongTimeString(), testobj, false);
                        // E36 uses the two-pass layout of E34, with the "(True)" subtest first and
                        // a start index of 0.
                        PDTestResult subtest1 = new PDTestResult(testobj.TestCaseEnum, testobj.DisplayName + "_Unchunked" + "(True)");
                        if (SimulatePDContractandInitMsgs(testobj, 0, true, true))
                        {
                            InitGrpmsgs(Config_SRC35_E36_Tests(), testobj, false, false);
                            // The check is a method of this class. It is given the subtest, the
                            // start index and the DUT's unchunked flag, and the subtest is added
                            // right after it.
                            SRC3_E36_Country_Info_Fields_Checks(testobj, subtest1, 0, ObjCommunication.IsDUTUnChunked);
                            testobj.TestResultObject.AddTest(subtest1);
                            
                            // The "(False)" pass runs only after the first pass's subtest has been
                            // stored.
                            PDTestResult subtest2 = new PDTestResult(testobj.TestCaseEnum, testobj.DisplayName + "_Unchunked" + "(False)");
                           // Unlike E34, both passes here apply the configuration with false,
                           // false, and each pass closes the capture itself afterwards.
                           if (SimulatePDContractandInitMsgs(testobj, 0, false, false))
                            {
                                InitGrpmsgs(Config_SRC35_E36_Tests(), testobj, false, false);
                                // As in E34, the second pass reads from m_PrevMsgind rather than
                                // from index 0.
                                SRC3_E36_Country_Info_Fields_Checks(testobj, subtest2, ObjCommunication.m_PrevMsgind, ObjCommunication.IsDUTUnChunked);
                                InitGrpmsgs(null, testobj, true, true);
                            }
                            else
                                InitGrpmsgs(null, testobj, true, true);
                            // Added whether or not the second contract succeeded. If the first
                            // contract failed, neither subtest is added and no capture call is
                            // made in this branch.
                            testobj.TestResultObject.AddTest(subtest2);

                        }
                        ObjCommunication.DebugLogging(testobj.DisplayName, false, DateTime.Now.ToLongTimeString(), testobj, false);
                    }
                    #endregion E36_Country_Info_Fields_Checks

                }
                // Reached only when the loop runs to the end without a user stop or an escaping
                // exception.
                retStatus = true;
            }
            catch (Exception ex)
            {
                // An exception from any branch lands here and ends the run, so the remaining cases
                // in the list are not executed.
                retStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Automation_Dev, "PD3_CTS_Factory-> SourceTestCases()" + ex.ToString(), DebLogIdentifier.Undefined);
            }
            // True means every entry was visited. The results of the individual cases are in their
            // result objects, not in this value.
            return retStatus;
        }
        #endregion Source tests
        /// <summary>
        /// Query CountryCodes
        /// </summary>
        /// <param name="objsrctest"></param>
        /// <param name="testObj"></param>
        private void HelperSRC3_E33(SourceTestsRev3 objsrctest, TestCaseDetails testObj)
        {
            // RetStatus starts as true, so the final cleanup call runs only when a capture step
            // reports false or when an exception hits before the capture step returns.
            bool RetStatus = true;
            try
            {
                if (SimulatePDContractandInitMsgs(testObj, 0, true, true))
                {
                    // Setting RetStatus to false before the call means that if InitGrpmsgs throws,
                    // the value stays false and the cleanup after the catch runs. If the later
                    // check throws instead, RetStatus already holds InitGrpmsgs's result.
                    RetStatus = false;
                    RetStatus = InitGrpmsgs(Config_SRC33_E34_Tests(), testObj, true, true);
                    // The timing check reads GetCCLineMsg and writes straight into the case's
                    // result object. E33 has no subtests.
                    objsrctest.SRC3_E33_Country_Codes_Sent_Timely(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);
                }
                else
                    RetStatus = InitGrpmsgs(null, testObj, true, true);

            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Automation_Dev, "PD3_CTS_Factory-> HelperSRC3_E24()" + ex.ToString(), DebLogIdentifier.Undefined);
            }
            // Example: the contract succeeds but InitGrpmsgs returns false. The check still runs,
            // and then this extra null call closes the capture once more.
            if (!RetStatus)
                InitGrpmsgs(null, testObj, true, true);
        }
        /// <summary>
        /// Helper function for SRC3_E24
        /// </summary>
        /// <param name="objsrctest"></param>
        /// <param name="testObj"></param>
        private void HelperSRC3_E24(SourceTestsRev3 objsrctest, TestCaseDetails testObj)
        {
            // Follows the same flow as HelperSRC3_E33: contract, configuration, check, and a
            // conditional cleanup, with Config_SRC_Tests24 as the message configuration.
            bool RetStatus = true;
            try
            {
                if (SimulatePDContractandInitMsgs(testObj, 0, true, true))
                {
                    RetStatus = false;
                    // An exception thrown by InitGrpmsgs leaves RetStatus false, because of the
                    // assignment just above. An exception thrown by the check leaves the value
                    // InitGrpmsgs returned.
                    RetStatus = InitGrpmsgs(Config_SRC_Tests24(), testObj, true, true);
                    objsrctest.SRC3_E24_Unexpected_Message_Received_in_Ready_State(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);
                }
                else
                    RetStatus = InitGrpmsgs(null, testObj, true, true);

            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Automation_Dev, "PD3_CTS_Factory-> HelperSRC3_E24()" + ex.ToString(), DebLogIdentifier.Undefined);
            }
            // Runs again after a failed contract only if the null InitGrpmsgs call in the else
            // branch also returned false.
            if (!RetStatus)
                InitGrpmsgs(null, testObj, true, true);
        }
        /// <summary>
        /// Helper function for SRC3_E23
        /// </summary>
        /// <param name="objsrctest"></param>
        /// <param name="testObj"></param>
        private void HelperSRC3_E23(SourceTestsRev3 objsrctest, TestCaseDetails testObj)
        {
            // The cleanup rule is the same as in the other helpers. In addition, this helper may
            // change the tester configuration, and the caller restores it afterwards.
            bool RetStatus = true;
            try
            {
                if (SimulatePDContractandInitMsgs(testObj, 0, true, true))
                {
                    RetStatus = false;
                    // The switch happens only when ModuleHelper.Enable_Ra is set and only after
                    // the contract has been made.
                    if (ModuleHelper.Enable_Ra)
                        objTester.SetControllerConfiguration(ControllerConfigEnum.BRIVATRARa);
                    // The two-second pause happens every time, whether or not the configuration
                    // was switched, and it comes before capture is set up.
                    Thread.Sleep(2000);
                    RetStatus = InitGrpmsgs(Config_SRC_Tests23(), testObj, true, true);
                    // The VCONN swap check runs against the messages captured with
                    // Config_SRC_Tests23. The caller's configvdm setup is still attached to
                    // ObjCommunication at this point.
                    objsrctest.SRC3_E23_VCONN_Swap(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);
                }
                else
                    RetStatus = InitGrpmsgs(null, testObj, true, true);
            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Automation_Dev, "PD3_CTS_Factory-> HelperSRC3_E23()" + ex.ToString(), DebLogIdentifier.Undefined);
            }
            // Example: the Ra switch throws. RetStatus is still false, so this closing null call
            // runs before control returns to the caller.
            if (!RetStatus)
                InitGrpmsgs(null, testObj, true, true);
        }
        /// <summary>
        /// Helper function for SRC3_E21
        /// </summary>
        /// <param name="objsrctest"></param>
        /// <param name="testObj"></param>
        /// <param name="subtest1"></param>
        private void HelperSRC3_E21(SourceTestsRev3 objsrctest, TestCaseDetails testObj, PDTestResult subtest1)
        {
            // This helper runs two passes and fills both the subtest it is given and a second
            // subtest it creates itself.
            bool RetStatus = true;
            try
            {
                if (SimulatePDContractandInitMsgs(testObj, 0, true, true))
                {
                    RetStatus = false;
                    // The first pass applies Config_SRC_Tests21 with false, false and checks from
                    // index 0. RetStatus then holds this call's result until the second pass
                    // overwrites it.
                    RetStatus = InitGrpmsgs(Config_SRC_Tests21(), testObj, false, false);
                    objsrctest.SRC3_E21_ManufacturerInfo_Ref_InvalidRef_Checks(subtest1, ObjCommunication.m_StrmSrv.GetCCLineMsg, 0, ObjCommunication.IsDUTUnChunked);
                    // subtest1 is stored before the second contract is simulated, so a failure in
                    // the second pass does not remove it.
                    testObj.TestResultObject.AddTest(subtest1);
                    // Run the same test case with non-chunked mode
                    ObjCommunication.GetMsgCount(1);
                    // The second subtest is labelled "(False)", matching the false passed to the
                    // next SimulatePDContractandInitMsgs call.
                    PDTestResult subtest2 = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_Unchunked" + "(False)");
                    // GetMsgCount(1) is called before this second contract. RetStatus is then
                    // replaced by whichever InitGrpmsgs call runs in this pass.
                    if (SimulatePDContractandInitMsgs(testObj, 0, false, false))
                    {
                        RetStatus = InitGrpmsgs(Config_SRC_Tests21(), testObj, true, true);
                        // The second check starts at m_PrevMsgind, not at 0, and uses the
                        // configuration applied with true, true.
                        objsrctest.SRC3_E21_ManufacturerInfo_Ref_InvalidRef_Checks(subtest2, ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjCommunication.m_PrevMsgind, ObjCommunication.IsDUTUnChunked);
                    }
                    else
                        RetStatus = InitGrpmsgs(null, testObj, true, true);
                    // Added whether or not the second contract succeeded, so once the first
                    // contract works, both subtests are always present.
                    testObj.TestResultObject.AddTest(subtest2);
                }

            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Automation_Dev, "PD3_CTS_Factory-> HelperSRC3_E21()" + ex.ToString(), DebLogIdentifier.Undefined);

            }
            // Because RetStatus is overwritten in the second pass, this cleanup depends only on
            // that pass. Example: the first InitGrpmsgs returns false and the second returns true,
            // so no cleanup runs here.
            if (!RetStatus)
                InitGrpmsgs(null, testObj, true, true);
        }
        /// <summary>
        /// Helper function for SRC3_E20
        /// </summary>
        /// <param name="objsrctest"></param>
        /// <param name="testObj"></param>
        /// <param name="subtest1"></param>
        private void HelperSRC3_E20(SourceTestsRev3 objsrctest, TestCaseDetails testObj, PDTestResult subtest1)
        {
            // This helper mirrors HelperSRC3_E21 step for step, but uses Config_SRC_Tests20 and
            // the SRC3_E20 check.
            bool RetStatus = true;
            try
            {
                if (SimulatePDContractandInitMsgs(testObj, 0, true, true))
                {
                    RetStatus = false;
                    // The first pass uses false, false and index 0. The second pass uses true,
                    // true and m_PrevMsgind, in the same way as E21.
                    RetStatus = InitGrpmsgs(Config_SRC_Tests20(), testObj, false, false);
                    objsrctest.SRC3_E20_ManufacturerInfo_Target_InvalidRef_Checks(subtest1, ObjCommunication.m_StrmSrv.GetCCLineMsg, 0, ObjCommunication.IsDUTUnChunked);
                    testObj.TestResultObject.AddTest(subtest1);
                    // Run the same test case with non-chunked mode
                    ObjCommunication.GetMsgCount(1);
                    // Created only after subtest1 has been added, so the result object lists the
                    // "(True)" pass before the "(False)" pass.
                    PDTestResult subtest2 = new PDTestResult(testObj.TestCaseEnum, testObj.DisplayName + "_Unchunked" + "(False)");
                    if (SimulatePDContractandInitMsgs(testObj, 0, false, false))
                    {
                        RetStatus = InitGrpmsgs(Config_SRC_Tests20(), testObj, true, true);
                        objsrctest.SRC3_E20_ManufacturerInfo_Target_InvalidRef_Checks(subtest2, ObjCommunication.m_StrmSrv.GetCCLineMsg, ObjCommunication.m_PrevMsgind, ObjCommunication.IsDUTUnChunked);
                    }
                    else
                        RetStatus = InitGrpmsgs(null, testObj, true, true);
                    // Stored even when the second contract failed, and in that case it holds
                    // whatever the check left in it, which is nothing if the check never ran.
                    testObj.TestResultObject.AddTest(subtest2);
                }
            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Automation_Dev, "PD3_CTS_Factory-> HelperSRC3_E20()" + ex.ToString(), DebLogIdentifier.Undefined);
            }
            // As in E21, only the second pass's InitGrpmsgs result decides whether this last null
            // call runs.
            if (!RetStatus)
                InitGrpmsgs(null, testObj, true, true);
        }
    }
}
