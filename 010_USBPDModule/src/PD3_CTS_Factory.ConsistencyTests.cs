/*
 * Runs USB PD vendor-information consistency tests and one vendor-defined-message test against the
 * device under test. It drives the tester hardware through objTester and the capture and contract
 * service through ObjCommunication. ConsistancyTestCases goes through the selected test list and
 * sends each test to its method, writing a debug-log entry before and after it. Each test method
 * sets a controller mode, simulates a PD contract or a cable setup, then judges the captured
 * CC-line messages (ObjCommunication.m_StrmSrv.GetCCLineMsg) and writes its verdict to the test's
 * TestResultObject. The Config_* helpers build FwMsgGrp message groups and return an empty group
 * if building fails. ObjCommunication.configvdm, ControllerMode and objTester.IsTesterCommEn are
 * shared between tests, so each method sets or clears them around its own run.
 */
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class PD3_CTS_Factory
    {
        /// <summary>
        /// Checks the product-type VDOs of an identity response against the DFP and UFP
        /// product-type values taken from VDO_2, a separate object from the message's PdoList. It
        /// returns nothing and adds a FAIL and a description to testObj for each rule that breaks,
        /// so one message can add several failures. An exception ends the checks early and is only
        /// logged, which leaves any verdicts already written in place.
        /// </summary>
        private static void ValdidateDFP_UFP_ProductType(TestCaseDetails testObj, PDMessage VDO_data, PDOData VDO_2)
        {
            try
            {
                // The header is decoded only to read ID_CNT, the object count that the later
                // checks compare against 4, 5 or 7.
                PDOData HeaderObj = UsbPDHelper.GetHeaderDetails(VDO_data.Header, VDO_data.sopType, VDO_data.msgType);
                PDOElement NumDataobjcts = HeaderObj.GetPDOElement(PDOEnum.ID_CNT, "");
                bool vdo2_flag = false;
                PDOElement VDO2_DFPProdType = VDO_2.GetPDOElement(PDOEnum.DFP_PRODUCT_TYPE_VDO_2, "");
                PDOElement VDO2_UFPProdType = VDO_2.GetPDOElement(PDOEnum.UFP_PRODUCT_TYPE_VDO_2, "");

                // Index 4 is the first product-type VDO after the VDM header, ID header, cert stat
                // and product VDO; when it is null, only four data objects are expected. A list
                // with fewer than five entries is treated the same as a null entry at index 4.
                if (VDO_data.PdoList.Count > 4 && VDO_data.PdoList[4] != null)
                {
                    // A DFP product type of 1 or 2 means the object at index 4 is read as a UFP
                    // VDO. Its checks run on their own and also come before the DFP-VDO branch
                    // below.
                    if ((int)VDO2_DFPProdType.DecValue == 1 || (int)VDO2_DFPProdType.DecValue == 2)
                    {
                        PDOData VDO_3 = VDO_data.PdoList[4];
                        PDOElement VDO3_UFPVDOVersion = VDO_3.GetPDOElement(PDOEnum.UFP_VDO_VERSION_VDO3, "");
                        // The version field must be exactly 3. Any other value fails, and the
                        // description reports that value.
                        if (VDO3_UFPVDOVersion.ParamValue != 0x3)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testObj.TestResultObject.UpdateTestDesc(string.Format("(UFP VDO) : Dut sent Invalid message: VDO version field : {0}", VDO3_UFPVDOVersion.ParamValue), -1);
                        }
                        // Bit 28 must be clear. For example, a raw value of 0x10000000 shifts to
                        // 1, is masked to 1, and fails.
                        if ((VDO_3.PdoRawData >> 28 & 0x01) != 0)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testObj.TestResultObject.UpdateTestDesc("(UFP VDO) : Dut sent Invalid message: B28", -1);
                        }
                        // The value is shifted right by 11 and masked with 0x7FF, which gives 11
                        // bits, B11 through B21. Any set bit among them fails, for example a raw
                        // value of 0x00000800.
                        if ((VDO_3.PdoRawData >> 11 & 0x7FF) != 0)// B11:21
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testObj.TestResultObject.UpdateTestDesc("(UFP VDO) : Dut sent Invalid message: B11 : B21", -1);
                        }
                        // A UFP product type outside 1 to 3 means no DFP VDO follows, so the
                        // header must count exactly 5 objects.
                        if ((int)VDO2_UFPProdType.DecValue != 1
                            && (int)VDO2_UFPProdType.DecValue != 2
                            && (int)VDO2_UFPProdType.DecValue != 3)
                        {
                            vdo2_flag = true;

                            HeaderObj = UsbPDHelper.GetHeaderDetails(VDO_data.Header, VDO_data.sopType, VDO_data.msgType);
                            NumDataobjcts = HeaderObj.GetPDOElement(PDOEnum.ID_CNT, "");

                            if (NumDataobjcts.ParamValue != 5)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                testObj.TestResultObject.UpdateTestDesc(string.Format("Number of data object in VDM header was updated as {0}. Expected value 5", NumDataobjcts.ParamValue), -1);
                            }
                        }
                    }

                    // A UFP product type from 1 to 3 means a DFP VDO is present. This branch runs
                    // whatever the DFP product type is.
                    if ((int)VDO2_UFPProdType.DecValue == 1
                        || (int)VDO2_UFPProdType.DecValue == 2
                        || (int)VDO2_UFPProdType.DecValue == 3)
                    {
                        // The DFP VDO is taken from index 4 by default. With seven or more entries
                        // it moves to index 6, so the layout is UFP VDO at 4, padding at 5 and DFP
                        // VDO at 6.
                        PDOData VDO_4 = VDO_data.PdoList[4];
                        if (VDO_data.PdoList.Count > 6)
                        {
                            VDO_4 = VDO_data.PdoList[6];
                        }
                        // The same version element enum is read from the DFP VDO, but here the
                        // value must be 2.
                        PDOElement VDO4_DFPType = VDO_4.GetPDOElement(PDOEnum.UFP_VDO_VERSION_VDO3, "");
                        if (VDO4_DFPType.ParamValue != 0x2)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            // uint.MaxValue is the value GetPDOElement gives when the field is
                            // absent, so a missing field gets its own message rather than the
                            // invalid-value text.
                            if (VDO4_DFPType.ParamValue == uint.MaxValue)
                            {
                                testObj.TestResultObject.UpdateTestDesc(string.Format("(DFP VDO) {0} field is missing in the protocol trace", PDOEnum.UFP_VDO_VERSION_VDO3.DeclaredName()), -1);
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestDesc(string.Format("(DFP VDO) : Dut sent Invalid message: {0} field : {1}", PDOEnum.UFP_VDO_VERSION_VDO3.DeclaredName(), VDO4_DFPType.ParamValue), -1);
                            }
                        }
                        // The mask 0x03 after a shift of 27 covers B27 and B28. For example,
                        // 0x08000000 gives 1 and fails.
                        if ((VDO_4.PdoRawData >> 27 & 0x03) != 0)// B27:28
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testObj.TestResultObject.UpdateTestDesc("(DFP VDO) : Dut sent Invalid message: B27 : B28", -1);
                        }


                        // 0x1FFFF is 17 bits, so B5 through B21 must all be zero. For example,
                        // 0x00000020 gives 1 and fails.
                        if ((VDO_4.PdoRawData >> 5 & 0x1FFFF) != 0)// B5:21
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testObj.TestResultObject.UpdateTestDesc("(DFP VDO) : Dut sent Invalid message: B5 : B21", -1);
                        }

                        // With fewer than six entries the message stops after a single
                        // product-type VDO, so the expected count is 5.
                        if (VDO_data.PdoList.Count < 6)
                        {
                            if (NumDataobjcts.ParamValue != 5)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                testObj.TestResultObject.UpdateTestDesc(string.Format("Number of data object in VDM header was updated as {0}. Expected value 5", NumDataobjcts.ParamValue), -1);
                            }
                        }
                        else
                        {
                            // Data object #6 is required to be 0000 0000h
                            PDOData VDO_5 = VDO_data.PdoList[5];
                            // The whole 32-bit word must be zero. Any set bit fails, and the
                            // expected header count becomes 7.
                            if (VDO_5.PdoRawData != 0x00000000u)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                testObj.TestResultObject.UpdateTestDesc("Data object - 6 shall be 0", -1);
                            }
                            vdo2_flag = true;
                            if (NumDataobjcts.ParamValue != 7)
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                testObj.TestResultObject.UpdateTestDesc(string.Format("Number of data object in VDM header was updated as {0}. Expected value 7", NumDataobjcts.ParamValue), -1);
                            }
                        }
                    }
                }
                else
                {
                    // This branch runs when index 4 is missing or null. The flag is still false
                    // here, so the header must count exactly 4 objects.
                    if (!vdo2_flag)
                    {
                        if (NumDataobjcts.ParamValue != 4)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testObj.TestResultObject.UpdateTestDesc(string.Format("Number of data object in VDM header was updated as {0}. Expected value 4", NumDataobjcts.ParamValue), -1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures such as a short list or a null element end up here. They are logged but
                // not written to the test result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "ValdidateDFP_UFP_ProductType -->>" + ex, DebLogIdentifier.TestPlan);
            }
        }

        /// <summary>
        /// Builds a two-message group. The first message is always on SOP with header 0x11A and no
        /// payload. The second is on the given SOP type with header 0x108F and the one-word payload
        /// 0x227F2001. If building throws, an empty group is returned instead of a partly built
        /// one.
        /// </summary>
        private FwMsgGrp Config_VDM_Tests2(SOP_TYPE soptype)
        {
            FwMsgGrp grplist = new FwMsgGrp();
            try
            {
                // This first message stays on SOP even when soptype is SOP', which the cable path
                // passes in.
                FwMsgCfg BRIVATRAMsgCfg_SOP = new FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP, true);
                BRIVATRAMsgCfg_SOP.UpdateHeader(0x11A, 0x00, 0x00, false);
                grplist.msgList.Add(BRIVATRAMsgCfg_SOP);
                FwMsgCfg BRIVATRAMsgCfg = new FwMsgCfg(true, true, soptype, false);
                BRIVATRAMsgCfg.UpdateHeader(0x108F, 0x02, 0x01, false);
                // The payload is a single 32-bit data object, which matches the one-object header
                // value passed just above.
                BRIVATRAMsgCfg.UpdatePayload(new List<UInt32>() { 0x227F2001 });
                grplist.msgList.Add(BRIVATRAMsgCfg);
            }
            catch (Exception ex)
            {
                grplist = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "PD3_CTS_Factory-> Config_VDM_Tests2()" + ex, DebLogIdentifier.TestPlan);
            }
            return grplist;
        }

        /// <summary>
        /// Checks that the device answers the tester's VDM with Not_Supported within 15 ms.
        /// Non-cable devices are set up through a data-role swap and a simulated contract, and
        /// cables through cable tester mode. The capture is then searched for the tester's VDM on
        /// SOP, or on SOP' for a cable. The verdict is written to testObj, and RetResult stays
        /// false on every path shown.
        /// </summary>
        public bool VDM3_E2_Unrecognized_VID_in_Unstructured_VDM(TestCaseDetails testObj)
        {
            bool RetResult = false;
            try
            {
                if (DUTType != USBPDDeviceType.CABLE)
                {
                    FwMsgGrp configMsgGrp = Config_VDM_Tests2(SOP_TYPE.SOP_TYPE_SOP);
                    ControllerConfigEnum modetester = ControllerConfigEnum.HOSTCONSUMMINGPOWER;
                    // DRP, SOURCEDRP and UFP_WITH_ACC devices get the NONDisplayport tester mode
                    // and a swap to UFP, followed by a 200 ms pause. Every other device keeps
                    // HOSTCONSUMMINGPOWER and is swapped to DFP with no pause.
                    if (DUTType == USBPDDeviceType.DRP || DUTType == USBPDDeviceType.SOURCEDRP || DUTType == USBPDDeviceType.UFP_WITH_ACC)
                    {
                        modetester = ControllerConfigEnum.NONDisplayport;
                        objTester.SendDRSwap(DR_SWAP_ENUM.DR_SWAP_TO_UFP);
                        Thread.Sleep(200);
                    }
                    else
                    {
                        objTester.SendDRSwap(DR_SWAP_ENUM.DR_SWAP_TO_DFP);
                    }
                    ObjCommunication.ControllerMode = modetester;
                    // Clearing configvdm keeps a Discover Identity response set by another test,
                    // such as VNDI3_E1, from being applied to this contract.
                    ObjCommunication.configvdm = null;
                    objTester.SetControllerConfiguration(ControllerConfigEnum.STD);
                    bool CheckUnchunkedExtended = IsUnchunkedExtendedSupported();
                    // The message group built above is passed in here, so the tester's messages go
                    // out during the simulated contract.
                    var recet = ObjCommunication.SimulatePDContract(modetester, RpValue.Rp_1P5A, configMsgGrp, new Configure_PDC(CheckUnchunkedExtended), testObj.DisplayName, true, null, true, 2, 8, false, false, true, false, false, true, true);
                    // On a failed contract the method records the contract's own result, stops the
                    // service and returns early. This means the service stop at the end is not run
                    // a second time.
                    if (!recet.Status)
                    {
                        testObj.TestResultObject.UpdateTestResult(recet.PDCtestRes);
                        testObj.TestResultObject.UpdateTestDesc(recet.GetError(), -1);
                        ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                        return false;
                    }
                }
                else
                {
                    // For a cable there is no contract simulation. The service is started directly
                    // and the tester is set to the NONDisplayport and next-message-timing
                    // configurations before the message counts are checked.
                    objTester.PrepareCableTesterMode(5.0, false, true, true);
                    ObjCommunication.Start_Service(testObj.DisplayName, null, false, false, false);
                    FwMsgGrp configMsgGrp = Config_VDM_Tests2(SOP_TYPE.SOP_TYPE_SOP_P);
                    configMsgGrp.cfgType = FwMsgCfgType.AllMessages;
                    objTester.SetControllerConfiguration(ControllerConfigEnum.NONDisplayport);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.SETTINGNEXTMESSAGETXTIME);
                    ObjCommunication.VerifyChangeInMsgCount(3, 4, 2);
                }


                bool TestMsg_Found = false;
                PDMessage refmessage_SOP_P = null;
                PDMessage refmessage_tx_SOP_P = null;
                // The loop searches the whole capture from the start. When a match has no
                // Not_Supported reply, the reference keeps moving to later tester VDMs, so the
                // last match wins.
                for (int i = 0; i < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count;i++)
                {
                    PDMessage temp_msg = ObjCommunication.m_StrmSrv.GetCCLineMsg[i];
                    // A match needs all three conditions: a vendor-defined message, on the SOP
                    // type used for this device, that the tester itself sent.
                    if (temp_msg.msgType==MsgType.VENDOR_DEFINED_MESSAGE && temp_msg.sopType == (DUTType == USBPDDeviceType.CABLE ? SOP_TYPE.SOP_TYPE_SOP_P : SOP_TYPE.SOP_TYPE_SOP) && temp_msg.IsTesterMsg)
                    {
                        TestMsg_Found = true;
                        refmessage_SOP_P = ObjCommunication.m_StrmSrv.GetCCLineMsg[i];
                        // The reply is looked for exactly two entries later, which skips the one
                        // entry in between. The bounds check stops an index error when the match
                        // is near the end of the capture.
                        if (i+2<ObjCommunication.m_StrmSrv.GetCCLineMsg.Count)
                        {
                            if (TestMsg_Found && ObjCommunication.m_StrmSrv.GetCCLineMsg[i+2].msgType == MsgType.NOT_SUPPORTED_MESSAGE)
                            {
                                refmessage_tx_SOP_P = ObjCommunication.m_StrmSrv.GetCCLineMsg[i + 2];
                                break;
                            }
                        }
                    }
                }
                if (refmessage_SOP_P!=null)
                {
                    if (refmessage_tx_SOP_P != null)
                    {
                        // The time is measured in seconds from the end of the tester's VDM to the
                        // start of Not_Supported. For example, a stop at 1.2000 and a start at
                        // 1.2180 give 0.018, which is more than 0.015 and fails.
                        double dTimeDiff = refmessage_tx_SOP_P.dStartTime - refmessage_SOP_P.dStopTime;
                        if (dTimeDiff > 0.015)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                            testObj.TestResultObject.UpdateTestDesc("DUT respond with Not_Supported message after"+ModuleHelper.FormatTime(dTimeDiff, Units.ms), -1);
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                        }
                    }
                    else
                    {
                        // The tester's VDM was seen but no Not_Supported came two entries after
                        // it, so this is a FAIL.
                        testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        testObj.TestResultObject.UpdateTestDesc("DUT failed to respond with Not_Supported message.", -1);
                    }
                }
                else
                {
                    // No tester VDM was found at all, so the capture cannot be judged. This gives
                    // a WARNING instead of a FAIL.
                    testObj.TestResultObject.UpdateTestResult(TestResult.WARNING);
                    testObj.TestResultObject.UpdateTestDesc("Could not find expected messages, verify capture and re-run if required.", -1);
                }

            }
            catch (Exception ex)
            {
                RetResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "CableTestsRev3-> VDM3_E2_Unrecognized_VID_in_Unstructured_VDM()" + ex, DebLogIdentifier.TestPlan);
            }
            // The service stop runs after both a normal finish and an exception, but not after the
            // early return on a failed contract.
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            return RetResult;
        }



        /// <summary>
        /// Runs every selected vendor-information consistency test in list order. A test is skipped
        /// when no VIF is found for it, and the whole run stops at once if the user stops it. The
        /// method returns true when the loop completes, and false on a stop or an exception.
        /// </summary>
        public bool ConsistancyTestCases()
        {
            bool ConsistancyFactory_CreateTest = false;
            try
            {
                SourceTestsRev3 source_obj = new SourceTestsRev3();

                // Tests run in list order. A selected test whose enum has no branch below does
                // nothing beyond the VIF check.
                for (int cnt = 0; cnt < ModuleHelper.TestCaseList.Count; cnt++)
                {
                    TestCaseDetails testObj = ModuleHelper.TestCaseList[cnt];
                    if (testObj.IsSelected)
                    {
                        // The VIF check uses the test's own result object, and a test without a
                        // VIF is skipped with no debug-log entries.
                        bool VIFPresent = PD3_VIF_Check(testObj.TestResultObject);
                        if (!VIFPresent)
                        {
                            continue;
                        }
                        // The stop request is checked only for selected tests that passed the VIF
                        // check. Returning here skips the success flag, so the method returns
                        // false.
                        if (ObjCommunication.IsuserStopped() == true)
                        {
                            return false;
                        }
                        else if (testObj.TestCaseEnum == ComplianceTestEnum.TEST_3_E1)
                        {
                            // Each branch writes a start entry and an end entry with the current
                            // time around its test, so the log shows how long each test took.
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            VNDI3_E1_Source_Capabilities(testObj);
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                        else if (testObj.TestCaseEnum == ComplianceTestEnum.TEST_3_E2)
                        {
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            // Only the Request test sets up the source PDOs first, with
                            // ConfigSRCPDO(true), before it runs.
                            ConfigSRCPDO(true);
                            VNDI3_E2_Request(testObj);
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                        else if (testObj.TestCaseEnum == ComplianceTestEnum.TEST_3_E3)
                        {
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            VNDI3_E3_VDM_Identity(testObj);
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                        else if (testObj.TestCaseEnum == ComplianceTestEnum.TEST_3_E4)
                        {
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            VNDI3_E4_Manufacturer_Info(testObj);
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                        else if (testObj.TestCaseEnum == ComplianceTestEnum.TEST_3_E5)
                        {
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            VNDI3_E5_Chunking_Implemented(testObj);
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                        else if (testObj.TestCaseEnum == ComplianceTestEnum.TEST_3_E6)
                        {
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            VNDI3_E6_Unchunked_Extended_Messages_Supported(testObj);
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                        else if (testObj.TestCaseEnum == ComplianceTestEnum.TEST_3_E7)
                        {
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            VNDI3_E7_Security_Msgs_Supported(testObj);
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                        else if (testObj.TestCaseEnum == ComplianceTestEnum.TEST_3_E8)
                        {
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            VNDI3_E8_Sink_Capabilities(testObj);
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                        else if (testObj.TestCaseEnum == ComplianceTestEnum.TEST_3_E9)
                        {
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            VNDI3_E9_Source_Capabilities_Extended(testObj);
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                        else if (testObj.TestCaseEnum == ComplianceTestEnum.TEST_3_E10)
                        {
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            VNDI3_E10_PR_SWAP_SOURCE(testObj);
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                        else if (testObj.TestCaseEnum == ComplianceTestEnum.TEST_3_E11)
                        {
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            VNDI3_E11_PR_Swap_Sink(testObj);
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                        else if (testObj.TestCaseEnum == ComplianceTestEnum.TEST_3_E12)
                        {
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            VNDI3_E12_FR_Swap_Without_Signaling_Source(testObj);
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                    }
                }
                // This line is reached only when every list entry has been visited with no stop
                // and no exception.
                ConsistancyFactory_CreateTest = true;
            }
            catch (Exception ex)
            {
                ConsistancyFactory_CreateTest = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "ComplianceFactoryRev3-> ConsistancyTestCases()" + ex, DebLogIdentifier.TestPlan);
            }
            return ConsistancyFactory_CreateTest;
        }

        /// <summary>
        /// Sets up the tester's DisplayPort alt-mode defaults and a SOP' Discover Identity response
        /// made from five data objects, then loads it as a DPAltMode group. The setup is applied to
        /// objTester as a side effect. The group returned is the empty one created at the top and
        /// is never filled.
        /// </summary>
        private FwMsgGrp Config_VNDI_Tests1()
        {
            FwMsgGrp grplist = new FwMsgGrp();
            try
            {
                objTester.SetControllerConfiguration(ControllerConfigEnum.DP_DEFAULT_VAL);

                objTester.SetControllerConfiguration(ControllerConfigEnum.DPAltModenDisplayPort);

                List<UInt32> FWDISCOVERVDO = new List<UInt32>();
                // The five words, in order, are the VDM header, the ID header, cert stat, the
                // product VDO and one product-type VDO. Their order must match what
                // ConfigureDpAltModeVDM_DiscoverID_Response expects.
                FWDISCOVERVDO.Add(0xFF008041);                                              /* VDM Header */
                FWDISCOVERVDO.Add(0x58000000);                                              /* ID Header VDO */
                FWDISCOVERVDO.Add(0);/* Cert Stat */
                FWDISCOVERVDO.Add(0x10130659);   /* Product VDO */
                FWDISCOVERVDO.Add(0x51000039);                                              /* Prod_Type_1 */


                // Tester communication is turned off while the response buffer is built. It is
                // turned back on in the catch block and again after it, so the flag always ends
                // true.
                objTester.IsTesterCommEn = false;
                FwMsgGrp grplist1 = new FwMsgGrp();
                grplist1.cfgType = FwMsgCfgType.AllMessages;
                FwMsgCfg BrivatraMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP_TYPE_SOP_P, true);
                // This call fills objTester.m_databuffer_PDC, and the next line copies that
                // buffer. This is why the configure call has to come first.
                objTester.ConfigureDpAltModeVDM_DiscoverID_Response(SOP_TYPE.SOP_TYPE_SOP_P, FWDISCOVERVDO);
                BrivatraMsgCfg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                // The copied buffer's second byte is overwritten with 0x0A before the config is
                // added to the group.
                BrivatraMsgCfg.MsgHdrPld[1] = 0x0A;
                grplist1.msgList.Add(BrivatraMsgCfg);
                objTester.IsTesterCommEn = true;

                // The group is loaded only once communication is back on. The next-message timing
                // configuration is then applied on top of it.
                objTester.ConfigGroupMsgs(grplist1, FwMsgGroupCategory.DPAltMode);
                objTester.SetControllerConfiguration(ControllerConfigEnum.SETTINGNEXTMESSAGETXTIME);
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                grplist = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "PD3_CTS_Factory-> Config_VNDI_Tests1()" + ex, DebLogIdentifier.TestPlan);
            }
            objTester.IsTesterCommEn = true;
            return grplist;
        }

        /// <summary>
        /// Simulates a contract as host consuming power while the tester answers Discover Identity
        /// on SOP' with the VDOs below. The captured messages are then handed to SourceTestsRev3 to
        /// be judged. After the try block the method clears configvdm, resets the tester to STD and
        /// stops the service.
        /// </summary>
        public void VNDI3_E1_Source_Capabilities(TestCaseDetails testObj)
        {
            try
            {
                // The mode and the STD configuration are set before the VIF check, so they change
                // even when the test stops with a warning.
                ObjCommunication.ControllerMode = ControllerConfigEnum.HOSTCONSUMMINGPOWER;
                objTester.SetControllerConfiguration(ControllerConfigEnum.STD);
                if (!ModuleHelper.IsVIFLoaded)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.WARNING);
                    testObj.TestResultObject.UpdateTestDesc("Could not find Vendor Info file, please load Vendor info file and try again", -1);
                    // This return leaves the method before the cleanup after the catch block, so
                    // on this path configvdm is not cleared and the service is not stopped.
                    return;
                }

                SourceTestsRev3 source_obj = new SourceTestsRev3();

                List<UInt32> FWDISCOVERVDO = new List<UInt32>
                        {
                            0xFF008041,                                               /* VDM Header */
                            0x58000000,                                               /* ID Header VDO */
                            0,                                                        /* Cert Stat */
                            0x30000,                                                  /* Product VDO */
                            0x82E42                                                   /* Prod_Type_1 */
                        };

                // A fresh ConfigVDMonPDC replaces any earlier one. It enables the SOP' Discover
                // Identity response on all SOP types with the five objects from the list.
                ObjCommunication.configvdm = new ConfigVDMonPDC();
                ObjCommunication.configvdm.bconfigDiscIDSOP_P = true;
                ObjCommunication.configvdm.bEnAllSOP = true;
                ObjCommunication.configvdm.DiscIDPDOlst.AddRange(FWDISCOVERVDO);
                var recet = ObjCommunication.SimulatePDContract(ControllerConfigEnum.HOSTCONSUMMINGPOWER,
                               RpValue.Rp_1P5A, null, new Configure_PDC(MsgType.DISCOVER_IDENTITY),
                               testObj.DisplayName);
                // When the contract fails, its result and error are recorded and the capture is
                // not analysed.
                if (!recet.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(recet.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(recet.GetError(), -1);
                }
                else
                {
                    // The whole CC-line capture is passed in, so SourceTestsRev3 picks out the
                    // messages it needs itself.
                    source_obj.VNDI3_E1_Source_Capabilities(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "ComplianceFactoryRev3-> VNDI3_E1_Source_Capabilities()" + ex, DebLogIdentifier.TestPlan);
            }
            // configvdm is reset to null so the Discover Identity response set up here does not
            // carry over into the next test's contract.
            ObjCommunication.configvdm = null;
            objTester.SetControllerConfiguration(ControllerConfigEnum.STD);
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
        }

        /// <summary>
        /// Simulates a NONDisplayport contract and passes the captured messages to SourceTestsRev3
        /// to judge the Request. Unlike E1, it does not set up a VDM response.
        /// </summary>
        public void VNDI3_E2_Request(TestCaseDetails testObj)
        {
            try
            {
                if (!ModuleHelper.IsVIFLoaded)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.WARNING);
                    testObj.TestResultObject.UpdateTestDesc("Could not find Vendor Info file, please load Vendor info file and try again", -1);
                    // As in E1, returning here skips the service stop after the catch block.
                    return;
                }
                // ControllerMode is set only after the VIF check, so a missing VIF leaves the mode
                // unchanged.
                ObjCommunication.ControllerMode = ControllerConfigEnum.NONDisplayport;

                SourceTestsRev3 source_obj = new SourceTestsRev3();

                var recet = ObjCommunication.SimulatePDContract(ControllerConfigEnum.NONDisplayport,
                                RpValue.Rp_1P5A, null, new Configure_PDC(MsgType.DISCOVER_IDENTITY),
                                testObj.DisplayName);
                if (!recet.Status)
                {
                    testObj.TestResultObject.UpdateTestResult(recet.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(recet.GetError(), -1);
                }
                else
                {
                    source_obj.VNDI3_E2_Request(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "ComplianceFactoryRev3-> VNDI3_E2_Request()" + ex, DebLogIdentifier.TestPlan);
            }
            // This stop runs after a finished contract, a failed contract or an exception, but not
            // after the missing-VIF return.
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
        }

        /// <summary>
        /// Builds one or two messages on the given SOP type. The 0x11A header-only message comes
        /// first only in NONDisplayport mode. The 0x108F message with the one-word payload
        /// 0xFF00A001 is always added last. If building throws, an empty group is returned.
        /// </summary>
        private FwMsgGrp Config_VNDI_Tests3(ControllerConfigEnum modetester, SOP_TYPE soptype)
        {
            FwMsgGrp grplist = new FwMsgGrp();
            try
            {
                if (modetester == ControllerConfigEnum.NONDisplayport)
                {
                    // Unlike Config_VDM_Tests2, this first message uses the SOP type that is
                    // passed in instead of always SOP.
                    FwMsgCfg BRIVATRAMsgCfg_SOP = new FwMsgCfg(false, false, soptype, true);
                    BRIVATRAMsgCfg_SOP.UpdateHeader(0x11A, 0x00, 0x00, false);
                    grplist.msgList.Add(BRIVATRAMsgCfg_SOP);
                }

                FwMsgCfg BRIVATRAMsgCfg = new FwMsgCfg(true, true, soptype, false);
                BRIVATRAMsgCfg.UpdateHeader(0x108F, 0x02, 0x01, false);
                // The only difference from the second message in Config_VDM_Tests2 is this payload
                // word.
                BRIVATRAMsgCfg.UpdatePayload(new List<UInt32>() { 0xFF00A001 });
                grplist.msgList.Add(BRIVATRAMsgCfg);

            }
            catch (Exception ex)
            {
                grplist = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "PD3_CTS_Factory-> Config_VNDI_Tests3()" + ex, DebLogIdentifier.TestPlan);
            }
            return grplist;
        }



    }
}
