/*
 * Runs four USB PD protocol-sequence compliance tests against a device under test (DUT) and
 * records each outcome in testInfo.TestResultObject. A test returns false only when a VIF read
 * fails, a contract is not negotiated, an exception is caught, or, in the DR swap test, the cable
 * element is NotAvailable. Each test reads static elements from the port 1 VIF model and uses
 * DUTType and the port cables to decide whether it applies. It then presets the tester controller
 * through DevPdCtrl, calls objHelper.SimulatePDContract, and inspects the CC line messages
 * captured by objHelper.m_StrmSrv. Three tests check that no advertised PDO exceeds 3 A or 20 V;
 * two of them also validate a DUT-initiated PR swap, one checks for a Discover Identity sent to
 * SOP', and the fourth validates DUT-initiated DR swaps in source and sink roles. Shared helper
 * state such as IsVDM3AConfig, isCustomConfigRequired and the DR swap timing is set around the
 * steps that need it and put back afterwards.
 */
using System;
using System.Collections.Generic;
using SelvaDex;
using BeltaRex;
using AppFrameWork;
using System.Windows;
using TestCaseHelper;
using Microsoft.CSharp.RuntimeBinder;

namespace USB_PDModule
{
    public partial class PD2_CTS_Factory_C2
    {
        /// <param name="testInfo">test details</param>
        /// <returns>true if success else false</returns>
        public bool ProtocolTest_PT_13_12_3_BMC_PROT_SEQ_NOMRK_P_PC(TestCaseHelper.TestCaseDetails testInfo)
        {
            // The test applies only when the port is not both e-marked and captive, and only to
            // DUTs that are neither Notebook nor Tablet; otherwise it records Skipped. After a
            // contract in DUT_SOURCE configuration it fails if any source PDO goes above 3 A or 20
            // V. The finally block does the shared cleanup on every exit, including the early
            // returns inside the try.
            bool bStatus = true;

            try
            {

                Status? emarkerPres = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CTS_FACTORY_STATIC_EMARKER_PRESENT);

                bool testResult = ModuleHelper.TryGetVIFElementStatus_New(emarkerPres, testInfo.TestResultObject, USB_PD_Module_C2_Enums.CTS_FACTORY_STATIC_EMARKER_PRESENT);

                // A false read ends the test before any controller setup; the finally block still
                // resets IsVDM3AConfig and calls Stop_Service.
                if (!testResult)
                {
                    return false;
                }
                // The body runs unless the VIF reports an Active e-marker while port 1's cable is
                // Captive. For example, Active with a non-captive cable still runs, and Inactive
                // with a captive cable also runs.
                if (emarkerPres == Status.Inactive || ModuleHelper.TestCable_P1 != TestCable.Captive)
                {

                    // Notebook and Tablet DUTs are skipped, with their declared name in the
                    // description; every other DUT type continues.
                    if ((DUTType != USBPDDeviceType.Notebook) &&
                                      (DUTType != USBPDDeviceType.Tablet))
                    {

                        // The controller is set to DUT_INIT_SINK and the PR, DR and VCONN swap
                        // calls are made with default arguments before any contract exists. The
                        // later DUT-initiated swaps in this file pass explicit enum values
                        // instead.
                        DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.DUT_INIT_SINK);
                        DevPdCtrl.SendPRSwap();
                        DevPdCtrl.SendDRSwap();
                        DevPdCtrl.SendVCONNSwap();
                        // This flag reaches only Config_VDM_PriorTo_PDC; SimulatePDContract below
                        // gets a literal true in the position where the DR swap sink section
                        // passes its own flag.
                        bool bSwitchToAcksForIgnoredMsgs=false;
                        // IsVDM3AConfig stays true through the contract and the PDO check; both
                        // the failure branch and the finally block clear it.
                        objHelper.IsVDM3AConfig = true;
                        ControllerConfigEnum configuration = ControllerConfigEnum.DUT_SOURCE;
                        // By De Morgan this holds when port 1 is USBTypeA, CaptivePDSourceC or
                        // CableTypeC, or port 2 is USBTypeC. Only those setups get the VDM
                        // configuration before the contract, with the custom config switched off
                        // for it.
                        if(!((ModuleHelper.TestCable_P1 != TestCable.USBTypeA) && (ModuleHelper.TestCable_P2 != TestCable.USBTypeC) && (ModuleHelper.TestCable_P1 != TestCable.CaptivePDSourceC))|| ModuleHelper.TestCable_P1 == TestCable.CableTypeC)
                        {
                            objHelper.isCustomConfigRequired = false;
                            Config_VDM_PriorTo_PDC(bSwitchToAcksForIgnoredMsgs);
                        }

                        // The literal arguments after testInfo.DisplayName are the same in every
                        // contract call in this file. The only differences are the CC channel list
                        // in the unmarked-cable accessory test and the ignored-message flag in the
                        // DR swap sink section.
                        TestCaseHelper.ReturnStatus returnStatus = objHelper.SimulatePDContract(configuration, m_testerRpval, null, new Configure_PDC(1u, 0.5, 0.5), testInfo.DisplayName, false, null, true, 2, 8, false, false, true, false, false, true, true);


                        // isCustomConfigRequired goes back to true whether or not the branch above
                        // cleared it, and whether or not the contract succeeded.
                        objHelper.isCustomConfigRequired = true;
                        // On failure the result is Failed with a fixed description, and
                        // IsVDM3AConfig is cleared and the service stopped here before returning
                        // false.
                        if (!returnStatus.Status)
                        {
                            testInfo.TestResultObject.UpdateTestResult(TestResult.Failed);
                            testInfo.TestResultObject.UpdateTestDesc("PD Contract is not negotiated", -1);
                            objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
                            objHelper.IsVDM3AConfig = false;
                            return returnStatus.Status;
                        }
                        // The overall result is set to Passed once the contract is up, and the PDO
                        // check below then overwrites it.
                        testInfo.TestResultObject.UpdateTestResult(TestResult.Passed);
                        // PDOs are parsed from the whole captured CC message list, not from a
                        // window after a message-count marker.
                        List<PsTestSelection> PDOList = objHelper.objHelper.GetPDOList_SrcPkt(objHelper.m_StrmSrv.GetCCLineMsg);

                        bool flagp = false;
                        // The scan stops at the first PDO whose current is above 3 or whose
                        // voltage is above 20, using strict comparisons. A fixed 20 V / 3 A PDO
                        // passes, while 20 V / 5 A or 28 V / 3 A sets flagp. Programmable PDOs
                        // have their voltage passed through ModuleHelper.getProgVolt before the
                        // compare. An empty list leaves flagp false, so the test passes.
                        for (int x = 0; x < PDOList.Count; x++)
                        {
                            if (PDOList[x].supplytype != PowerSupplyType.Programmable)
                            {
                                if ((PDOList[x].Current > 3) || (PDOList[x].Voltage > 20))
                                {
                                    flagp = true;
                                    break;
                                }
                            }
                            else
                            {
                                if (PDOList[x].Current > 3 || ModuleHelper.getProgVolt(PDOList[x].Voltage) > 20)
                                {
                                    flagp = true;
                                    break;
                                }
                            }
                        }
                        if (!flagp)
                            testInfo.TestResultObject.TestResult = TestResult.Passed;
                        else
                        {
                            testInfo.TestResultObject.TestResult = TestResult.Failed;
                            testInfo.TestResultObject.UpdateTestDesc("DUT Sent capabilities more then 3A/20V with Unmarked cables.", -1);
                        }

                    }
                    else
                    {
                        testInfo.TestResultObject.UpdateTestResult(TestResult.Skipped);
                        testInfo.TestResultObject.UpdateTestDesc("Test is not applicable to " + DUTType.DeclaredName() + " DUT's.", -1);
                    }
                }
                else
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.Skipped);
                    testInfo.TestResultObject.UpdateTestDesc("Test is not applicable to for captive cable DUT's.", -1);
                }
            }
            catch (Exception exception)
            {
                // The exception is logged and turned into a false return; the finally block then
                // resets IsVDM3AConfig and stops the service as on any other exit.
                bStatus = false;
               
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionLog,
                "ComplianceTest : ProtocolTest_PT_13_12_2_BMC_PROT_SEQ_CHKCAP_P_PC() -> ",
                exception);
            }
            finally
            {
                objHelper.IsVDM3AConfig = false;
                objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
            }
            return bStatus;
        }

       


        /// <summary>
        /// Runs only for an unmarked, non-captive port with a MonitorC or Tablet DUT. After a
        /// contract in DUT_SINK configuration it adds up to three sub-tests: the DUT-initiated PR
        /// swap, a Discover Identity sent to SOP' after it, and the 3 A / 20 V PDO limit. Other DUT
        /// types fall through with no result change and return true after the cleanup at the end.
        /// </summary>
        public bool ProtocolTest_PT_13_12_4_BMC_PROT_SEQ_CHKCAB_CP_ACC(TestCaseHelper.TestCaseDetails testInfo)
        {
            bool bStatus = true;

            try
            {
                Status? emarkerPres = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CTS_FACTORY_STATIC_EMARKER_PRESENT);

                bool testResult = ModuleHelper.TryGetVIFElementStatus_New(emarkerPres, testInfo.TestResultObject, USB_PD_Module_C2_Enums.CTS_FACTORY_STATIC_EMARKER_PRESENT);

                if (!testResult)
                {
                    return false;
                }
                // This test skips when either the e-marker is Active or the port 1 cable is
                // Captive, a stricter gate than the other two unmarked-cable tests, and it returns
                // true for the skip.
                if (emarkerPres == Status.Active || ModuleHelper.TestCable_P1 == TestCable.Captive)
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.Skipped);
                    testInfo.TestResultObject.UpdateTestDesc("Test case is not applicable for Captive cable Devices.", -1);
                    return true;
                }
                if ((DUTType == USBPDDeviceType.MonitorC) ||
                                   (DUTType == USBPDDeviceType.Tablet))
                {
                    
                    DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.DUT_INIT_SINK);
                    DevPdCtrl.SendPRSwap();
                    DevPdCtrl.SendDRSwap();
                    // The VCONN swap is set with CABLE_DISABLED here, where the first test used
                    // the default call.
                    DevPdCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.CABLE_DISABLED);

                    // IsVDM3AConfig is set only after the skip checks, so the early returns above
                    // leave it untouched.
                    objHelper.IsVDM3AConfig = true;
                    
                    ControllerConfigEnum configuration = ControllerConfigEnum.DUT_SINK;

                    TestCaseHelper.ReturnStatus returnStatus = objHelper.SimulatePDContract(configuration, m_testerRpval, null, new Configure_PDC(1u, 0.5, 0.5), testInfo.DisplayName, false, null, true, 2, 8, false, false, true, false, false, true, true);

                    // Cleanup happens here because this return skips the cleanup placed after the
                    // catch block.
                    if (!returnStatus.Status)
                    {
                        testInfo.TestResultObject.UpdateTestResult(TestResult.Failed);
                        testInfo.TestResultObject.UpdateTestDesc("PD Contract is not negotiated", -1);
                        objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
                        objHelper.IsVDM3AConfig = false;
                        return returnStatus.Status;
                    }
                    testInfo.TestResultObject.UpdateTestResult(TestResult.Passed);

                    // Sub-tests are numbered 1 to 3 by the second constructor argument; their
                    // names are fixed strings, not built from testInfo.
                    PDTestResult subTest1 = new PDTestResult("BMC_PROT_SEQ_CHKCAB_ " + "CP_ACC _1(PRSwap)", 1);
                    PDTestResult subTest2 = new PDTestResult("BMC_PROT_SEQ_CHKCAB_CP_ACC_2_DISC(SOP1)", 2);
                    PDTestResult subTest3 = new PDTestResult("BMC_PROT_SEQ_CHKCAB_CP_ACC_3_(>3A)", 3);

                    // GetMsgCount(1) is called just before the PR swap. The Discover Identity scan
                    // below starts at objHelper.m_PrevMsgind rather than zero, so its window
                    // depends on that index.
                    objHelper.GetMsgCount(1);

                    // The DUT-initiated PR swap is followed by a fixed wait of 5 * 1000, so the
                    // swap traffic is in GetCCLineMsg before ValidatePRSwap_TesterInit reads it
                    // with DUT_SINK as the configuration.
                    DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.DUT_INIT);
                    objHelper.WaitFor(5 * 1000);
                    ValidatePRSwap_TesterInit(objHelper.m_StrmSrv.GetCCLineMsg, subTest1, configuration);
                    testInfo.TestResultObject.AddTest(subTest1);

                    // Sub-tests 2 and 3 are run and added only while the overall result is still
                    // Passed, as set after the contract. If it has changed since then, the report
                    // holds only subTest1.
                    if (testInfo.TestResultObject.TestResult == TestResult.Passed)
                    {
                        bool isSop1DiscoverIdSeen = false;

                        // The scan ends at the first match; if none is found, subTest2 is marked
                        // Failed below.
                        for (int i = objHelper.m_PrevMsgind; i < objHelper.m_StrmSrv.GetCCLineMsg.Count; i++)
                        {
                            if (objHelper.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.VDM)
                            {
                                // A VDM passes the check only when it is Discover Identity
                                // addressed to SOP'. Both conditions are required.
                                if ((objHelper.m_StrmSrv.GetCCLineMsg[i].vdmCmd == VDM_CMD.DISCOVER_IDENTITY) && (objHelper.m_StrmSrv.GetCCLineMsg[i].sopType == SOP_TYPE.SOP1))
                                {
                                    isSop1DiscoverIdSeen = true;
                                    subTest2.UpdateTestResult(TestResult.Passed);
                                    break;
                                }
                            }
                        }

                        if (!isSop1DiscoverIdSeen)
                        {
                            subTest2.TestResult = TestResult.Failed;
                            subTest2.UpdateTestDesc("DUT did not send DISCOVER-ID-INITIATER to cable", -1);
                        }

                        testInfo.TestResultObject.AddTest(subTest2);


                        // This applies the same 3 A / 20 V PDO limit as the first test, recorded
                        // on subTest3 instead of on the overall result.
                        List<PsTestSelection> PDOList = objHelper.objHelper.GetPDOList_SrcPkt(objHelper.m_StrmSrv.GetCCLineMsg);
                        bool flagp = false;
                        for (int x = 0; x < PDOList.Count; x++)
                        {
                            if (PDOList[x].supplytype != PowerSupplyType.Programmable)
                            {
                                if ((PDOList[x].Current > 3) || (PDOList[x].Voltage > 20))
                                {
                                    flagp = true;
                                    break;
                                }
                            }
                            else
                            {
                                if (PDOList[x].Current > 3 || ModuleHelper.getProgVolt(PDOList[x].Voltage) > 20)
                                {
                                    flagp = true;
                                    break;
                                }
                            }
                        }
                        if (!flagp)
                            subTest3.TestResult = TestResult.Passed;
                        else
                        {
                            subTest3.TestResult = TestResult.Failed;
                            subTest3.UpdateTestDesc("DUT Sent capabilities more then 3A/20V with Unmarked cables.", -1);
                        }

                        testInfo.TestResultObject.AddTest(subTest3);
                    }
                }
            }
            catch (Exception exception)
            {
                bStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionLog,
                "ComplianceTest : ProtocolTest_PT_13_12_4_BMC_PROT_SEQ_CHKCAB_CP_ACC() -> ",
                exception);
            }
            // This cleanup sits after the try/catch rather than in a finally, so it covers normal
            // completion and caught exceptions. Returns inside the try skip it, which is why the
            // contract-failure path does its own Stop_Service and flag reset.
            objHelper.IsVDM3AConfig = false;
            objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
            return bStatus;
        }

        /// <param name="testInfo">test details</param>
        /// <returns>true if success else false</returns>
        public bool ProtocolTest_PT_13_12_5_BMC_PROT_SEQ_NOMRK_CP_ACC(TestCaseHelper.TestCaseDetails testInfo)
        {
            // Uses the first test's captive gating but, like the accessory cable test, runs only
            // for MonitorC or Tablet DUTs, with the VCONN swap set to CABLE_DISABLED and DUT_SINK
            // as the configuration. There is no Discover Identity step: after the DUT-initiated PR
            // swap it checks only the 3 A / 20 V PDO limit.
            bool bStatus = true;

            try
            {

                Status? emarkerPres = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CTS_FACTORY_STATIC_EMARKER_PRESENT);

                bool testResult = ModuleHelper.TryGetVIFElementStatus_New(emarkerPres, testInfo.TestResultObject, USB_PD_Module_C2_Enums.CTS_FACTORY_STATIC_EMARKER_PRESENT);

                if (!testResult)
                {
                    return false;
                }
                if (emarkerPres == Status.Inactive || ModuleHelper.TestCable_P1 != TestCable.Captive)
                {
                    if ((DUTType == USBPDDeviceType.MonitorC) ||
                                    (DUTType == USBPDDeviceType.Tablet))
                    {

                        DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.DUT_INIT_SINK);
                        DevPdCtrl.SendPRSwap();
                        DevPdCtrl.SendDRSwap();
                        DevPdCtrl.SendVCONNSwap(VCONN_SWAP_ENUM.CABLE_DISABLED);
                        objHelper.IsVDM3AConfig = true;

                        ControllerConfigEnum configuration = ControllerConfigEnum.DUT_SINK;
                        // Six LSADC channels, the 10K, 3A and Cs_SOP1 points on each of CC1 and
                        // CC2, are handed to SimulatePDContract; every other contract call here
                        // passes null in this position.
                        List<LSADC_Channel> lstCCIDsToMeasure = new List<LSADC_Channel> { LSADC_Channel.CC1_10K, LSADC_Channel.CC1_3A, LSADC_Channel.CC1_Cs_SOP1, LSADC_Channel.CC2_10K, LSADC_Channel.CC2_3A, LSADC_Channel.CC2_Cs_SOP1 };

                        TestCaseHelper.ReturnStatus returnStatus = objHelper.SimulatePDContract(configuration, m_testerRpval, null, new Configure_PDC(1u, 0.5, 0.5), testInfo.DisplayName, false, lstCCIDsToMeasure, true, 2, 8, false, false, true, false, false, true, true);

                        // Cleanup is done here because this return bypasses the cleanup after the
                        // catch block.
                        if (!returnStatus.Status)
                        {
                            testInfo.TestResultObject.UpdateTestResult(TestResult.Failed);
                            testInfo.TestResultObject.UpdateTestDesc("PD Contract is not negotiated", -1);
                            objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
                            objHelper.IsVDM3AConfig = false;
                            return returnStatus.Status;
                        }
                        testInfo.TestResultObject.UpdateTestResult(TestResult.Passed);

                        PDTestResult subTest1 = new PDTestResult("BMC_PROT_SEQ_CHKCAB_ " + "CP_ACC _1(PRSwap)", 1);
                        PDTestResult subTest3 = new PDTestResult("BMC_PROT_SEQ_CHKCAB_CP_ACC_2_(>3A)", 3);

                        // The PR swap and its validation follow the same sequence and wait as in
                        // the accessory cable test.
                        DevPdCtrl.SendPRSwap(PR_SWAP_ENUM.DUT_INIT);
                        objHelper.WaitFor(5 * 1000);
                        ValidatePRSwap_TesterInit(objHelper.m_StrmSrv.GetCCLineMsg, subTest1, configuration);
                        testInfo.TestResultObject.AddTest(subTest1);

                        // As in the previous test, the PDO check runs only while the overall
                        // result is still Passed after the PR swap validation.
                        if (testInfo.TestResultObject.TestResult == TestResult.Passed)
                        {
                            List<PsTestSelection> PDOList = objHelper.objHelper.GetPDOList_SrcPkt(objHelper.m_StrmSrv.GetCCLineMsg);
                            bool flagp = false;
                            for (int x = 0; x < PDOList.Count; x++)
                            {
                                if (PDOList[x].supplytype != PowerSupplyType.Programmable)
                                {
                                    if ((PDOList[x].Current > 3) || (PDOList[x].Voltage > 20))
                                    {
                                        flagp = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    if (PDOList[x].Current > 3 || ModuleHelper.getProgVolt(PDOList[x].Voltage) > 20)
                                    {
                                        flagp = true;
                                        break;
                                    }
                                }
                            }
                            if (!flagp)
                                subTest3.TestResult = TestResult.Passed;
                            else
                            {
                                subTest3.TestResult = TestResult.Failed;
                                subTest3.UpdateTestDesc("DUT Sent capabilities more then 3A/20V with Unmarked cables.", -1);
                            }

                            testInfo.TestResultObject.AddTest(subTest3);
                        }
                    }
                    else
                    {
                        testInfo.TestResultObject.UpdateTestResult(TestResult.Skipped);
                        testInfo.TestResultObject.UpdateTestDesc("Test case is not applicable to " + DUTType.DeclaredName() + "'s. ", -1);
                    }
                }
                else
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.Skipped);
                    testInfo.TestResultObject.UpdateTestDesc("Test is not applicable for captive cable DUT's.", -1);
                }
            }
            catch (Exception exception)
            {
                bStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionLog,
                "ComplianceTest : ProtocolTest_PT_13_12_5_BMC_PROT_SEQ_NOMRK_CP_ACC() -> ",
                exception);
            }
            // This is the same post-catch cleanup as in the previous test; returns inside the try
            // bypass it.
            objHelper.IsVDM3AConfig = false;
            objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
            return bStatus;
        }

        /// <summary>
        /// Validates DUT-initiated DR swaps in two sections. The tester first works in DUT_SOURCE
        /// configuration for DockUperTypeC, DockUperTypeA and MonitorC, then in DUT_SINK
        /// configuration for Notebook, Tablet and MonitorC, so a MonitorC DUT goes through both.
        /// Each section does one swap and, only if an Accept for a DR_Swap is found on SOP, a
        /// second swap back. The expected outcome of each swap comes from the cable and e-marker
        /// fake DR swap VIF elements.
        /// </summary>
        public bool ProtocolTest_PT_13_12_6_BMC_PROT_SEQ_DRSWAP(TestCaseHelper.TestCaseDetails testInfo)
        {
            bool bStatus = true;

            try
            {
                // Unlike the other tests, no applicability gate comes first: the controller is set
                // to DUT_INIT_SWAP and the swap calls are made with default arguments before the
                // VIF reads.
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.DUT_INIT_SWAP);


                DevPdCtrl.SendPRSwap();
                DevPdCtrl.SendDRSwap();
                DevPdCtrl.SendVCONNSwap();

                bool strStatusH = false;
                bool strStatusD = false;

                Status? cFakeDRSwap=ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CTS_FACTORY_STATIC_CABLE_FAKE_DR_SWAP_SUPPORTED);
                Status? eFakeDRSwap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.CTS_FACTORY_STATIC_EMARKER_FAKE_DR_SWAP_SUPPORTED);

                // Both reads pass an extra true argument. If either returns false, the test ends
                // here before any contract is made.
                bool strStatusHext = ModuleHelper.TryGetVIFElementStatus_New(cFakeDRSwap, testInfo.TestResultObject, USB_PD_Module_C2_Enums.CTS_FACTORY_STATIC_CABLE_FAKE_DR_SWAP_SUPPORTED, true);
                bool strStatusDext = ModuleHelper.TryGetVIFElementStatus_New(eFakeDRSwap, testInfo.TestResultObject, USB_PD_Module_C2_Enums.CTS_FACTORY_STATIC_EMARKER_FAKE_DR_SWAP_SUPPORTED, true);

                
                if(!strStatusHext || !strStatusDext) return false;
                 
                // strStatusH mirrors the cable element and strStatusD the e-marker element. Each
                // is true only for Active, so Inactive and NotAvailable both give false.
                if (cFakeDRSwap == Status.Active)
                {
                    strStatusH = true;
                }

                if ((eFakeDRSwap == Status.Active)
                    )
                {
                    strStatusD = true;
                }

                #region DUT Source
                // The source section uses strStatusD as the expectation for the first swap and
                // strStatusH for the second; the sink section uses them in the opposite order.
                if ((DUTType == USBPDDeviceType.DockUperTypeC) || (DUTType == USBPDDeviceType.DockUperTypeA) ||
                   (DUTType == USBPDDeviceType.MonitorC))
                {
                    ControllerConfigEnum configuration = ControllerConfigEnum.DUT_SOURCE;
                    objHelper.isCustomConfigRequired = false;
                    // Packet error masking is applied only before the source contract, and
                    // isCustomConfigRequired is cleared just around that contract.
                    DevPdCtrl.packet_Error_masking();

                    TestCaseHelper.ReturnStatus returnStatus = objHelper.SimulatePDContract(configuration, m_testerRpval, null, new Configure_PDC(1u, 0.5, 0.5), testInfo.DisplayName,
                        false, null, true, 2, 8, false, false, true, false, false, true, true);

                    objHelper.isCustomConfigRequired = true;
                    // This return skips the DR swap timing reset, which has not yet been changed
                    // on this path.
                    if (!returnStatus.Status)
                    {
                        testInfo.TestResultObject.UpdateTestResult(TestResult.Failed);
                        testInfo.TestResultObject.UpdateTestDesc("PD Contract is not negotiated", -1);
                        objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
                        return returnStatus.Status;
                    }

                    // Both source sub-tests have id 0 and take their names from
                    // testInfo.DisplayName.
                    PDTestResult resultTest1 = new PDTestResult(testInfo.DisplayName + "_DR-SwapDUTSrc_1_2", 0);
                    PDTestResult resultTest2 = new PDTestResult(testInfo.DisplayName + "_DRSwapDUTSrc_3_4", 0);

                    // The DR swap timing is set to (100, 100, false) before the first source swap.
                    // Every later exit resets it to (100, 3, true): the sink section's early
                    // returns, the catch block and the end of the method.
                    DevPdCtrl.ConfigureTimeDelay_RetryCntAndInitiateDRswap(100, 100, false);
                    objHelper.GetMsgCount(1);
                    // The test waits 1 * 1000 after GetMsgCount(1), then 20 * 1000 after the swap,
                    // before GetUpdatedMsgs refreshes m_msgList for Validate_DR_swap.
                    objHelper.WaitFor(1 * 1000);

                    DevPdCtrl.SendDRSwap(DR_SWAP_ENUM.DUT_INIT);

                    objHelper.WaitFor(20 * 1000);
                    GetUpdatedMsgs();
                    Validate_DR_swap(resultTest1, m_msgList, strStatusD);
                    testInfo.TestResultObject.AddTest(resultTest1);

                    ValidateMsgSeq vr = new ValidateMsgSeq(MsgType.ACCEPT, true);
                    ValidateMsgSeq vs = new ValidateMsgSeq(MsgType.DR_SWAP, false);

                    // msg2 is non-null only when Get_PDMessage finds the Accept and DR_Swap
                    // pairing on SOP in m_msgList. Without it the second swap and resultTest2 are
                    // skipped, and the report has only resultTest1.
                    PDMessage msg2 = objHelper.objHelper.Get_PDMessage(m_msgList, vr, SOP_TYPE.SOP, vs);
                    if (msg2 != null)
                    {
                        // The second source swap gets a longer lead-in, with 15 * 1000 both before
                        // and after it.
                        objHelper.GetMsgCount(1);
                        objHelper.WaitFor(15 * 1000);
                        DevPdCtrl.SendDRSwap(DR_SWAP_ENUM.DUT_INIT);
                        objHelper.WaitFor(15 * 1000);
                        GetUpdatedMsgs();
                        Validate_DR_swap(resultTest2, m_msgList, strStatusH);

                        testInfo.TestResultObject.AddTest(resultTest2);
                    }
                }
                #endregion

                #region DUT Sink
                if ((DUTType == USBPDDeviceType.Notebook) ||
                                   (DUTType == USBPDDeviceType.Tablet) || (DUTType == USBPDDeviceType.MonitorC))
                {
                    // Reaching here means both VIF reads above returned true, so a NotAvailable
                    // cable element is caught here instead. The result becomes Skipped, the DR
                    // swap timing is reset and the method returns false.
                    if (cFakeDRSwap == Status.NotAvailable)
                    {
                        testInfo.TestResultObject.UpdateTestResult(TestResult.Skipped);
                        testInfo.TestResultObject.UpdateTestDesc("Vendor Info is not imported", -1);
                        DevPdCtrl.ConfigureTimeDelay_RetryCntAndInitiateDRswap(100, 3, true);
                        // Only MonitorC has a session running here, from the source section.
                        if (DUTType == USBPDDeviceType.MonitorC)
                            objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
                        return false;
                    }
                    // MonitorC has already gone through the source section; for it the
                    // ignored-message flag is false, while Notebook and Tablet use true.
                    bool bSwitchToAcksForIgnoredMsgs = true;
                    if (DUTType == USBPDDeviceType.MonitorC)
                        bSwitchToAcksForIgnoredMsgs = false;

                    ControllerConfigEnum configuration = ControllerConfigEnum.DUT_SINK;
                    objHelper.isCustomConfigRequired = false;
                    objHelper.WaitFor(400);
                    // A fixed source profile is built from configurePDC's dVoltage and
                    // OperCurrent, with the data role swap and USB communications capable bits
                    // cleared. It is appended to objHelper.Src_PDOs before the sink contract.
                    Configure_PDC configurePDC = new Configure_PDC(1u, 0.5, 0.5);
                    SelvaDex.PowerProfile profile = new SelvaDex.PowerProfile(configurePDC.dVoltage, configurePDC.OperCurrent, true, PowerSupplyType.Fixed, 0, ProgrammablePowerSupplyType.Undefined, 0);

                    profile.dataRoleSwapbitCleared = true;
                    profile.USBCommCapbitCleared = true;
                    objHelper.Src_PDOs.Add(profile);
                    ReturnStatus returnStatus = objHelper.SimulatePDContract(configuration, m_testerRpval, null, configurePDC, testInfo.DisplayName,false, null, bSwitchToAcksForIgnoredMsgs,
                                                                              2, 8, false, false, true, false, false, true, true);
                    objHelper.isCustomConfigRequired = true;
                    if (!returnStatus.Status)
                    {
                        testInfo.TestResultObject.UpdateTestResult(TestResult.Failed);
                        testInfo.TestResultObject.UpdateTestDesc("PD Contract is not negotiated", -1);
                        // The failure path resets the DR swap timing and stops the service itself,
                        // because this return skips the cleanup at the end.
                        DevPdCtrl.ConfigureTimeDelay_RetryCntAndInitiateDRswap(100, 3, true);
                        objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
                        return returnStatus.Status;
                    }

                    PDTestResult resultTest3 = new PDTestResult("PT_" + testInfo.DisplayName + "_DRSwapDUTSnk_5_6", 0);
                    PDTestResult resultTest4 = new PDTestResult("PT_" + testInfo.DisplayName + "_DRSwapDUTSnk_7_8", 0);

                    // No timing call precedes the sink swap. For MonitorC the (100, 100, false)
                    // setting from the source section is still in force, while for Notebook and
                    // Tablet this method has made no timing call at all.
                    objHelper.GetMsgCount(1);

                    DevPdCtrl.SendDRSwap(DR_SWAP_ENUM.DUT_INIT);

                    objHelper.WaitFor(20 * 1000);
                    GetUpdatedMsgs();
                    Validate_DR_swap(resultTest3, m_msgList, strStatusH);

                    testInfo.TestResultObject.AddTest(resultTest3);

                    ValidateMsgSeq vr = new ValidateMsgSeq(MsgType.ACCEPT, true);
                    ValidateMsgSeq vs = new ValidateMsgSeq(MsgType.DR_SWAP, false);

                    // This is the same Accept and DR_Swap gate as in the source section, but the
                    // second sink swap waits only 1 * 1000 before it is sent.
                    PDMessage msg2 = objHelper.objHelper.Get_PDMessage(m_msgList, vr, SOP_TYPE.SOP, vs);
                    if (msg2 != null)
                    {

                        objHelper.GetMsgCount(1);
                        objHelper.WaitFor(1 * 1000);
                        DevPdCtrl.SendDRSwap(DR_SWAP_ENUM.DUT_INIT);

                        objHelper.WaitFor(15 * 1000);
                        GetUpdatedMsgs();
                        Validate_DR_swap(resultTest4, m_msgList, strStatusD);
                        testInfo.TestResultObject.AddTest(resultTest4);
                    }
                }
                #endregion
            }
            catch (Exception exception)
            {
                DevPdCtrl.ConfigureTimeDelay_RetryCntAndInitiateDRswap(100, 3, true); 
                // The exception becomes a false return; the timing reset and Stop_Service after
                // the catch still run.
                bStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ExceptionLog,
                    "ComplianceTest : ProtocolTest_PT_13_12_6_BMC_PROT_SEQ_DRSWAP() -> ",
                    exception);
            }
            // Normal completion and caught exceptions both end here, with the DR swap timing back
            // at (100, 3, true) and the service stopped.
            DevPdCtrl.ConfigureTimeDelay_RetryCntAndInitiateDRswap(100, 3, true);
            objHelper.Stop_Service(testInfo.DisplayName, true, testInfo);
            return bStatus;
        }


    }


}
