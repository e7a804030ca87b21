/*
 * Runs the selected vendor-defined message compliance cases against a device under test. For the
 * Discover Identity case, it builds the request, has the tester send it, captures the CC-line
 * traffic and checks fields of the device's acknowledgement. VDMTestCases walks the shared
 * ModuleHelper.TestCaseList, gates each selected case through PD3_VIF_Check and the user-stop
 * flag, and dispatches by TestCaseEnum. VDM3_E1_Fields_Checks_Discover_Identity gets its message
 * group from Config_VDM_Tests1, then reads the messages collected in
 * ObjCommunication.m_StrmSrv.GetCCLineMsg. Case outcomes are written through each case's
 * TestResultObject rather than returned, while the tester's controller mode is switched between
 * PD_TEST_MODE, trigger mode and PD_CONTROLLER_MODE around each step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BeltaRex;
using SelvaDex;
using TestCaseHelper;
using AppFrameWork;
using System.Threading;
namespace USB_PDModule
{
    public partial class PD3_CTS_Factory
    {
        /// <summary>
        /// This Method is used to handle VDM Test cases
        /// </summary>
        /// <returns></returns>

        public bool VDMTestCases()
        {
            // The return value reports only whether the loop ran to the end without an exception
            // or user stop; pass or fail of individual cases never reaches it.
            bool retVal = false;

            try
            {
                // Test mode is set once for the whole loop; a dispatched test may change the mode
                // itself (the E1 test switches to controller mode and back), and
                // PD_CONTROLLER_MODE is restored after the try/catch.
                objTester.SetControllerConfiguration(ControllerConfigEnum.PD_TEST_MODE);

                // Cases run in list order, one at a time, each reading the shared list by index.
                for (int idx = 0; idx < ModuleHelper.TestCaseList.Count; idx++)
                {
                    TestCaseDetails objTestCase = ModuleHelper.TestCaseList[idx];

                    if (objTestCase.IsSelected == false)
                        continue;
                    else
                    {
                        // A case that fails PD3_VIF_Check is skipped without being dispatched or
                        // logged here.
                        bool bRet = PD3_VIF_Check(objTestCase.TestResultObject);
                        if (bRet == false)
                        { continue; }

                        // A user stop returns false at once, leaving the remaining cases unrun and
                        // bypassing the PD_CONTROLLER_MODE restore after the try block.
                        if (ObjCommunication.IsuserStopped())
                            return false;

                        // The two enum checks are separate ifs, not else-if; a selected case
                        // matching neither is only VIF-checked and stop-checked. Each dispatch is
                        // bracketed by start and end DebugLogging calls stamped with the local
                        // long time string.
                        if (objTestCase.TestCaseEnum == ComplianceTestEnum.VDM_Discover_ID_Fields_Check_E1)
                        {
                            ObjCommunication.DebugLogging(objTestCase.DisplayName, true, DateTime.Now.ToLongTimeString(), objTestCase, false);
                            VDM3_E1_Fields_Checks_Discover_Identity(objTestCase);
                            ObjCommunication.DebugLogging(objTestCase.DisplayName, false, DateTime.Now.ToLongTimeString(), objTestCase, false);
                        }

                        if (objTestCase.TestCaseEnum == ComplianceTestEnum.VDM_Unrecognized_VID_in_Unstructured_VDM_E2)
                        {
                            ObjCommunication.DebugLogging(objTestCase.DisplayName, true, DateTime.Now.ToLongTimeString(), objTestCase, false);
                            VDM3_E2_Unrecognized_VID_in_Unstructured_VDM(objTestCase);
                            ObjCommunication.DebugLogging(objTestCase.DisplayName, false, DateTime.Now.ToLongTimeString(), objTestCase, false);
                        }
                    }
                }
                // Reached only when every list entry has been visited; it says nothing about
                // whether the cases passed.
                retVal = true;
            }
            catch (Exception ex)
            {
                // An exception from any case ends the loop, so later cases are not run; it is
                // logged with the method name.
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> VDMTestCases()" + ex, DebLogIdentifier.BRIVATRA);
            }
            // Runs after normal completion and after a caught exception, but not after the early
            // user-stop return.
            objTester.SetControllerConfiguration(ControllerConfigEnum.PD_CONTROLLER_MODE);

            return retVal;
        }

        //==============================================================VDM Message Checks===================================

        private FwMsgGrp Config_VDM_Tests1(SOP_TYPE soptype, ControllerConfigEnum modetester)
        {
            // The returned group is marked Reconfig by the caller and loaded with ConfigGroupMsgs.
            FwMsgGrp ggMsgGrp1 = new FwMsgGrp();
            try
            {
                // Only in TESTER_MODE_DFP is an extra SOP message with header 282 placed first,
                // ahead of the Discover Identity request. The E1 test passes 0 as the mode for
                // non-DFP devices, so their group holds just the request.
                if (modetester == ControllerConfigEnum.TESTER_MODE_DFP)
                {
                    FwMsgCfg PRSwap = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    PRSwap.UpdateHeader(282);
                    ggMsgGrp1.msgList.Add(PRSwap);
                }

                {
                    // The request goes out on the caller's SOP type (SOP or PRIME). The upper 16
                    // bits of its single payload word, 0xFF00, are the SVID the response check
                    // later expects.
                    FwMsgCfg VDM_DiscID_Command = new FwMsgCfg(true, true, soptype, false);
                    VDM_DiscID_Command.UpdateHeader(4239, 2, 1);
                    VDM_DiscID_Command.UpdatePayload(new List<uint>() { 0xFF00A001 }); //USB PD SID This is Discover Id VDM header
                    ggMsgGrp1.msgList.Add(VDM_DiscID_Command);
                }
            }

            catch (Exception ex)
            {
                // On failure an empty group replaces the partly built one, so the caller still
                // gets a non-null group with no messages.
                ggMsgGrp1 = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PD3_CTS_Factory-> Config_VDM_Tests1()" + ex, DebLogIdentifier.BRIVATRA);
            }
            return ggMsgGrp1;

        }

        /// <summary>
        /// Discover Identity field check. A non-cable DUT is first brought into a PD contract with
        /// the tester as partner, and the request is then triggered on SOP. For an active-cable
        /// DUT, a cable attach is simulated and the request is triggered on SOP'. The DUT's ACK is
        /// then found in the captured CC-line list, and its VDM header, ID header and cable VDOs
        /// are checked. Fail, Info or Invalid is recorded with a description on the test object.
        /// </summary>
        public void VDM3_E1_Fields_Checks_Discover_Identity(TestCaseDetails testObj)
        {
            try
            {
                // SOP type used by the sequence checks below; only the cable branch changes it to
                // PRIME.
                SOP_TYPE SOP_TYPE_VAL = SOP_TYPE.SOP;
                // Controller mode is set for the contract simulation; the switch to PD_TEST_MODE
                // happens only after the contract succeeds.
                objTester.SetControllerConfiguration(ControllerConfigEnum.PD_CONTROLLER_MODE);
                if (DUTType != USBPDDeviceType.DUT_CBL_ACTIVE)
                {
                    // Stays 0 for non-DFP devices, so Config_VDM_Tests1 adds no leading message,
                    // and ControllerMode and SimulatePDContract receive 0 as the mode.
                    ControllerConfigEnum gtest = 0;
                    if (DUTType == USBPDDeviceType.DUT_DFP || DUTType == USBPDDeviceType.DFP_FLIPPED)
                    {
                        gtest = ControllerConfigEnum.TESTER_MODE_DFP;

                        // The tester issues a data-role swap toward the role named by the enum;
                        // the 200 ms sleep follows only the DFP swap.
                        objTester.SendDRSwap(DR_SWAP_ENUM.DRSWAP_ToDFP);
                        System.Threading.Thread.Sleep(200);
                    }
                    else
                    {
                        objTester.SendDRSwap(DR_SWAP_ENUM.DRSWAP_ToUFP);
                    }
                    ObjCommunication.ControllerMode = gtest;
                    FwMsgGrp objfw = Config_VDM_Tests1(SOP_TYPE.SOP, gtest);

                    // Establishes the contract using RpValue.USB3A and a VDM message
                    // configuration, named after the test case.
                    ReturnStatus retVal = ObjCommunication.SimulatePDContract(gtest, RpValue.USB3A, null, new Configure_PDC(MsgType.VDM), testObj.DisplayName, true);

                    // A failed contract ends the test here. The status's result and error text are
                    // copied to the test object, and the monitoring service is stopped before
                    // returning. The cleanup at the end of the method is bypassed, and no cable
                    // attach was simulated on this path.
                    if (retVal.Status == false)
                    {
                        testObj.TestResultObject.UpdateTestResult(retVal.PDCtestRes);
                        testObj.TestResultObject.UpdateTestDesc(retVal.GetError());
                        ObjCommunication.Stop_Service(testObj.DisplayName);
                        return;
                    }
                    ObjCommunication.GetMsgCount(1);

                    // Load sequence shared with the cable branch: enter PD_TEST_MODE, mark the
                    // group Reconfig, hand it to the tester, then set
                    // Controller_Mode_Trigger_Messages. WaitFor(3000) runs before the capture is
                    // examined.
                    objTester.SetControllerConfiguration(ControllerConfigEnum.PD_TEST_MODE);

                    objfw.cfgType = FwMsgCfgType.Reconfig;
                    objTester.ConfigGroupMsgs(objfw);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Controller_Mode_Trigger_Messages);
                    ObjCommunication.WaitFor(3000);
                }
                else
                {
                    // Cable path: all sequence matching below uses SOP' (PRIME).
                    SOP_TYPE_VAL = SOP_TYPE.PRIME;
                    CableTesterModeSimulate_Attach();

                    ObjCommunication.Start_Service(testObj.DisplayName); // for real time starting monitoringscreen
                    // TESTER_MODE_DFP is passed, so this group also carries the leading SOP
                    // message before the SOP' request.
                    FwMsgGrp objfw = Config_VDM_Tests1(SOP_TYPE.PRIME, ControllerConfigEnum.TESTER_MODE_DFP);

                    objTester.SetControllerConfiguration(ControllerConfigEnum.PD_TEST_MODE);

                    objfw.cfgType = FwMsgCfgType.Reconfig;
                    objTester.ConfigGroupMsgs(objfw);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.Controller_Mode_Trigger_Messages);
                    // Instead of a fixed wait, this path calls VerifyChangeInMsgCount(3, 4, 2)
                    // before the capture is examined.
                    ObjCommunication.VerifyChangeInMsgCount(3, 4, 2);
                }

                // disID matches a Discover Identity request and resID a Discover Identity ACK,
                // both as VDMs on SOP_TYPE_VAL; they are checked together as a sequence.
                ValidateMsgSeq disID = new ValidateMsgSeq(VDM_CMD.DISCOVER_ID, VDM_CMD_Type.INITIATOR, true, 0, SOP_TYPE_VAL, 0, MsgType.VDM);
                ValidateMsgSeq resID = new ValidateMsgSeq(VDM_CMD.DISCOVER_ID, VDM_CMD_Type.RESPONDER_ACK, false, 0, SOP_TYPE_VAL, 0, MsgType.VDM);

                // When the request/ACK sequence is found in the capture, the ACK's fields are
                // checked. Otherwise only a cable DUT gets a further diagnosis in the else branch.
                if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, disID, resID))
                {
                    PDMessage DisID_Ack = null;
                    // Go2nd becomes true at the first tester-sent Discover Identity request on the
                    // chosen SOP type and then stays true, so only ACKs at or after that point are
                    // accepted.
                    bool Go2nd = false;

                    // Ends up equal to SOP_TYPE_VAL in both branches.
                    SOP_TYPE SOP_TYPE_VAL1 = SOP_TYPE.SOP;
                    if (DUTType == USBPDDeviceType.DUT_CBL_ACTIVE)
                        SOP_TYPE_VAL1 = SOP_TYPE.PRIME;

                    // Example: for a capture of [DUT ACK, tester request, DUT ACK], the first ACK
                    // is ignored because Go2nd is still false. The request at index 1 sets Go2nd,
                    // and the ACK at index 2 is stored before the loop breaks. With no later ACK,
                    // DisID_Ack stays null.
                    for (int idx = 0; idx < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count; idx++)
                    {
                        if (ObjCommunication.m_StrmSrv.GetCCLineMsg[idx].vdmCmd == VDM_CMD.DISCOVER_ID && ObjCommunication.m_StrmSrv.GetCCLineMsg[idx].vdmCmdType == VDM_CMD_Type.INITIATOR && ObjCommunication.m_StrmSrv.GetCCLineMsg[idx].sopType == SOP_TYPE_VAL1 && ObjCommunication.m_StrmSrv.GetCCLineMsg[idx].IsTesterMsg == true)
                            Go2nd = true;

                        if (Go2nd == true && ObjCommunication.m_StrmSrv.GetCCLineMsg[idx].vdmCmd == VDM_CMD.DISCOVER_ID && ObjCommunication.m_StrmSrv.GetCCLineMsg[idx].vdmCmdType == VDM_CMD_Type.RESPONDER_ACK && ObjCommunication.m_StrmSrv.GetCCLineMsg[idx].sopType == SOP_TYPE_VAL1)
                        {
                            DisID_Ack = ObjCommunication.m_StrmSrv.GetCCLineMsg[idx];
                            break;
                        }
                    }

                    // Three outcomes: request and ACK both found leads to the field checks;
                    // request found without an ACK records Info; no tester request in the capture
                    // records Invalid.
                    if (Go2nd == true)
                    {
                        if (DisID_Ack != null)
                        {

                            //VDM Header validation
                            PDOData VDM_Header = DisID_Ack.PdoList[0];

                            // The first data object is read as the VDM header. VDMType holds the
                            // SVID element and Str_VDM_Frmt holds the VDM type element. Each check
                            // below is independent: a failure sets Fail and adds its text, and the
                            // later checks still run.
                            PDOElement VDMType = VDM_Header.GetPDOElement(PDOEnum.SVID);
                            PDOElement Str_VDM_Frmt = VDM_Header.GetPDOElement(PDOEnum.VDMType);
                            PDOElement Str_VDM_Version = VDM_Header.GetPDOElement(PDOEnum.Str_VDM_Version);
                            PDOElement VDMObjPos = VDM_Header.GetPDOElement(PDOEnum.VDMObjPos);
                            PDOElement CmdType = VDM_Header.GetPDOElement(PDOEnum.CommandType);

                            // 0xFF00 matches the upper 16 bits of the 0xFF00A001 word the tester
                            // sends, so the ACK must carry the same SVID.
                            if (VDMType.ParamValue != 0xFF00)
                            {
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("(VDM Header): Dut Sent with Invalid SVID");
                            }

                            // The VDM type field must be 1 and the structured version field must
                            // be 1.
                            if (Str_VDM_Frmt.ParamValue != 1)
                            {
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("(VDM Header): Dut Sent unstructured VDM");
                            }

                            if (Str_VDM_Version.ParamValue != 1)
                            {
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("(VDM Header): Invalid Structured VDM version");
                            }

                            // Object position must be 0.
                            if (VDMObjPos.ParamValue != 0)
                            {
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("(VDM Header): Object Position is invalid");
                            }

                            // Non-cable DUTs must answer with command type 1. Cable DUTs fail only
                            // on 0, so any non-zero command type passes for them.
                            if (DUTType != USBPDDeviceType.DUT_CBL_ACTIVE)
                            {
                                if (CmdType.ParamValue != 1)
                                {
                                    testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("(VDM Header): Dut Sent Invalid message : Command Type");
                                }
                            }
                            else
                            {
                                if (CmdType.ParamValue == 0)
                                {
                                    testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("(VDM Header): Dut Sent Invalid message : Command Type");
                                }
                            }

                            // Tests raw header bits 11–12. For example, raw 0x0800 gives (0x0800
                            // >> 11) & 0x03 = 1, which fails; bits outside 11–12 don't affect this
                            // check.
                            if (((VDM_Header.PdoRawData >> 11) & 0x03) != 0)
                            {
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("(VDM Header): Dut Sent Invalid message: Bit-11,12");
                            }

                            // Bit 5 alone must be clear.
                            if (((VDM_Header.PdoRawData >> 5) & 0x01) != 0)
                            {
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("(VDM Header): Dut Sent Invalid message: Bit-5");
                            }
                            
                            // Get ID Header details

                            PDOData ID_Header = DisID_Ack.PdoList[1];

                            // The second data object is the ID header. Product type values
                            // 0b1_0001_0000 and 0b1_0001_0001 are rejected, and any other value
                            // passes this check.
                            PDOElement ProductType = ID_Header.GetPDOElement(PDOEnum.ProductType);

                            if (ProductType.ParamValue == 0b1_0001_0000 || ProductType.ParamValue == 0b1_0001_0001)
                            {
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("(ID Header): Dut Sent Invalid Product type");
                            }

                            // Mask 0x1F after a shift by 16 covers the five bits 16 to 20, which
                            // must all be zero.
                            if (((ID_Header.PdoRawData >> 16) & 0x1F) != 0)
                            {
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("(ID Header): Dut Sent Invalid message : Reserved bits 16:20");
                            }

                            //capability checks starts here
                            PDOData dpHeaderExpected = UsbPDHelper.GetHeaderDetails(DisID_Ack.Header, DisID_Ack.sopType, DisID_Ack.msgType);
                            PDOElement NoDataObj_expected = dpHeaderExpected.GetPDOElement(PDOEnum.NoOfDoDetail);

                            // Logs the DUT type through the error-level debug logger on every run
                            // that reaches this point, whether or not anything failed.
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("DUTType : {0}", DUTType.DeclaredName()), DebLogIdentifier.BRIVATRA);

                            // Cable DUTs get cable-VDO checks chosen by product type; other DUTs
                            // are handed to ValdidateDFP_UFP_ProductType with the ACK and ID
                            // header.
                            if (DUTType == USBPDDeviceType.DUT_CBL_ACTIVE)
                            {

                                // The cable product type from the ID header selects one of three
                                // rule sets (3, 4 or 6); any other value fails.
                                PDOElement cableProductType = ID_Header.GetPDOElement(PDOEnum.CableProductType);

                                // The message header is decoded here to read the data-object count
                                // the DUT declared.
                                PDOData dpHeader = UsbPDHelper.GetHeaderDetails(DisID_Ack.Header, DisID_Ack.sopType, DisID_Ack.msgType);
                                PDOElement NoDataObj = dpHeader.GetPDOElement(PDOEnum.NoOfDataObject);
                                // Index 4 (the fifth data object) is read as the cable VDO for all
                                // three product types, so the ACK is expected to hold at least
                                // five objects. Its VDO version element is compared with a
                                // per-type value.
                                PDOData PassiveCable = DisID_Ack.PdoList[4];
                                PDOElement VDO_Ver = PassiveCable.GetPDOElement(PDOEnum.VDOVersion);

                                if (cableProductType.DecValue == 3)//Passive cable :
                                {

                                    // Product type 3 requires exactly 5 declared data objects, VDO
                                    // version 0, and a TpC_Plg_To_TpAB_C_Cap value of 0b10 or
                                    // 0b11.
                                    if (NoDataObj.ParamValue != 0b0101)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc(string.Format("Number of data object in VDM header was updated as {0}. Expected value 5", NoDataObj.ParamValue));
                                    }

                                    if (VDO_Ver.ParamValue != 0b000)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("(Passive Cable VDO): Dut sent Invalid message: VDO Version field");
                                    }

                                    PDOElement TypeC_Plg_Typ = PassiveCable.GetPDOElement(PDOEnum.TpC_Plg_To_TpAB_C_Cap);

                                    if ((TypeC_Plg_Typ.ParamValue != 0b10) && (TypeC_Plg_Typ.ParamValue != 0b11))
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("(Passive Cable VDO): Dut sent Invalid message: TypeC_Plug_To_TypeA_B_C_Captive field");
                                    }

                                    // Raw VDO reserved bits: bit 20 alone, bits 7–8 (shift 7, mask
                                    // 0x03) and bits 3–4 (shift 3, mask 0x03); any set bit fails.
                                    if (((PassiveCable.PdoRawData >> 20) & 0x01) != 0)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("(Passive Cable VDO): Dut sent Invalid message: Reserved bit :20");
                                    }

                                    if (((PassiveCable.PdoRawData >> 7) & 0x03) != 0)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("(Passive Cable VDO): Dut sent Invalid message: Reserved bit :7:8");
                                    }
                                    if (((PassiveCable.PdoRawData >> 3) & 0x03) != 0)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("(Passive Cable VDO): Dut sent Invalid message: Reserved bit :3:4");
                                    }

                                }

                                else if (cableProductType.DecValue == 4)//Active cable
                                {

                                    // Product type 4 requires 6 declared data objects and VDO
                                    // version 0b011.
                                    if (NoDataObj.ParamValue != 0b0110)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc(string.Format("Number of data object in VDM header was updated as {0}. Expected value 6", NoDataObj.ParamValue));
                                    }

                                    if (VDO_Ver.ParamValue != 0b011)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("(Active Cable VDO): Dut sent Invalid message: VDO Version field");
                                    }

                                    PDOElement TypeC_Plg_Typ = PassiveCable.GetPDOElement(PDOEnum.TpC_Plg_To_TpAB_C_Cap);

                                    // Besides the value being 2 or 3, the element's PdoType must
                                    // be TpC_Plg_To_TpAB_C_Cap. A pass records an Info entry with
                                    // the element name and value, so the obtained value appears in
                                    // the report either way.
                                    if (((TypeC_Plg_Typ.ParamValue != 2) && (TypeC_Plg_Typ.ParamValue != 3)) || (TypeC_Plg_Typ.PdoType != PDOEnum.TpC_Plg_To_TpAB_C_Cap))
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc(string.Format("(Active Cable VDO): {0} Obt value:{1} Dut sent Invalid message, USB Type-C plug to USB TypeC/Captive field", TypeC_Plg_Typ.PdoType.DeclaredName(), TypeC_Plg_Typ.ParamValue));
                                    }
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Info);
                                        testObj.TestResultObject.UpdateTestDesc(string.Format("(Active Cable VDO#1):{0} Obt Value:{1}", TypeC_Plg_Typ.PdoType.DeclaredName(), TypeC_Plg_Typ.ParamValue));
                                    }

                                    if (((PassiveCable.PdoRawData >> 20) & 0x01) != 0)
                                    {

                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("(Active Cable VDO): Dut sent Invalid message: Reserved bit :20");
                                    }

                                    // The second active-cable VDO sits at index 5. With fewer than
                                    // six objects, the test fails and returns at once. Because
                                    // this bypasses the shared cleanup at the end, it detaches the
                                    // simulated cable and stops the monitoring service itself.
                                    if (DisID_Ack.PdoList.Count < 6)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("Protocol error: DUT failed to set Active cable VDO-2 (VDO#6)");
                                        CableTesterModeSimulate_Detach();
                                        ObjCommunication.Stop_Service(testObj.DisplayName); //stoping for real time monitoring
                                        return;
                                    }

                                    // Notes that the sixth object is present without changing the
                                    // result.
                                    testObj.TestResultObject.UpdateTestDesc("DUT set Active cable VDO-2 (VDO#6)");

                                    PDOData PassiveCable2 = DisID_Ack.PdoList[5];
                                    // Mask 0x03 after a shift by 12 tests bits 12 and 13.
                                    if (((PassiveCable2.PdoRawData >> 12) & 0x03) != 0)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("(Active Cable VDO#2): Dut sent Invalid message: Reserved bit : 14:12");
                                    }

                                    // When the USB2_0_Hub_Hops_Consumed element is 0, the
                                    // USB2_0_Not_Sprt element must also be 0. For a non-zero hop
                                    // count, that element isn't checked.
                                    PDOElement USB2_Hub_Hups_Cnsd = PassiveCable2.GetPDOElement(PDOEnum.USB2_0_Hub_Hops_Consumed);

                                    if (USB2_Hub_Hups_Cnsd.DecValue == 0)
                                    {
                                        PDOElement USB2_0_Not_Sprt = PassiveCable2.GetPDOElement(PDOEnum.USB2_0_Not_Sprt);
                                        if (USB2_0_Not_Sprt.DecValue != 0)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc("(Active Cable VDO#2): Dut sent Invalid message : USB 2.0 Supported is (B5 = 0) but USB 2.0 Hub Hops Consumed field is not 0");
                                        }
                                    }

                                    // Bits 15 and 1 are each tested on their own and must be
                                    // clear.
                                    if (((PassiveCable2.PdoRawData >> 15) & 0x01) != 0)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("(Active Cable VDO#2): Dut sent Invalid message : Reserved bit : 15");
                                    }
                                    if (((PassiveCable2.PdoRawData >> 1) & 0x01) != 0)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("(Active Cable VDO#2): Dut sent Invalid message : Reserved bit : 1");
                                    }
                                }
                                else if (cableProductType.DecValue == 6)//VPD
                                {

                                    // Product type 6 requires 5 declared data objects and VDO
                                    // version 0.
                                    if (NoDataObj.ParamValue != 0b0101)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc(string.Format("Number of data object in VDM header was updated as {0}. Expected value 5", NoDataObj.ParamValue));
                                    }

                                    if (VDO_Ver.ParamValue != 0b000)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("(VPD): Dut sent Invalid message: VDO Version field");
                                    }

                                    // Only when the VBus element is 0 are raw bit 14 and the
                                    // CoaxTestOffVBusImpedance element required to be 0.
                                    PDOElement Vbus_Imped = PassiveCable.GetPDOElement(PDOEnum.VBus);
                                    if (Vbus_Imped.DecValue == 0b0)
                                    {
                                        if (((PassiveCable.PdoRawData >> 14) & 0x01) != 0)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc("(VPD): Dut sent Invalid message:Charge Through Current Support field shall be 0(Reserved)");
                                        }
                                        PDOElement Ctoff_Vbus_Imped = PassiveCable.GetPDOElement(PDOEnum.CoaxTestOffVBusImpedance);

                                        if (Ctoff_Vbus_Imped.DecValue != 0)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc("(VPD): Dut sent Invalid message: VBUS Impedance field shall be 0(Reserved) ");
                                        }
                                    }

                                    // Mask 0x0F after shift 17 covers bits 17–20; mask 0x03 after
                                    // shift 13 covers bits 13–14. So with VBus 0, a set bit 14
                                    // records two failures, once in the block above and once here.
                                    if (((PassiveCable.PdoRawData >> 17) & 0x0F) != 0)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("(VPD): Dut sent Invalid message: bit 20:17 is not Reserved");
                                    }
                                    if (((PassiveCable.PdoRawData >> 13) & 0x03) != 0)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("(VPD): Dut sent Invalid message: bit 14:13 is not Reserved");
                                    }
                                }
                                else
                                {
                                    // Any cable product type other than 3, 4 or 6 fails.
                                    testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("DUT type is cable but Cable Product Type is not as expected");
                                }

                            }
                            else
                            {
                                ValdidateDFP_UFP_ProductType(testObj, DisID_Ack, ID_Header);
                            }

                        }
                        else
                        {
                            // The tester's request was seen, but no later ACK on the same SOP type
                            // was found.
                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Info);
                            testObj.TestResultObject.UpdateTestDesc("DUT not responded for Discover-ID message");
                        }

                    }
                    else
                    {
                        // No tester-sent request was found in the capture, so the run can't be
                        // judged.
                        testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Invalid);
                        testObj.TestResultObject.UpdateTestDesc("Could not able to capture, please verify setup and re-run");
                    }
                }
                else
                {
                    // Without a matching request/ACK sequence, only a cable DUT gets a diagnosis;
                    // for other DUT types nothing more is recorded here.
                    if (DUTType == USBPDDeviceType.DUT_CBL_ACTIVE)
                    {
                        // Looks for a soft reset with secondary type PRIME on SOP_TYPE_VAL, using
                        // disID as the reference sequence in Get_PDMessage. A found soft reset
                        // sets Fail without a description.
                        ValidateMsgSeq softResetSeq = new ValidateMsgSeq(MsgType.SOFTRESET, false, 0, SOP_TYPE_VAL, 0, MsgTypeSec.PRIME);

                        PDMessage softResetMsg = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg, softResetSeq, SOP_TYPE_VAL, disID, 0);

                        if (softResetMsg != null )
                        {
                            testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                        }
                        else
                        {
                            // When no soft reset is found, a Discover Identity NAK and a missing
                            // response both fail, each with its own description.
                            ValidateMsgSeq nakID = new ValidateMsgSeq(VDM_CMD.DISCOVER_ID, VDM_CMD_Type.RESPONDER_NAK, false, 0, SOP_TYPE_VAL, 0, MsgType.VDM);
                            PDMessage DisID_NAK = objHelper.Get_PDMessage(ObjCommunication.m_StrmSrv.GetCCLineMsg, nakID, SOP_TYPE_VAL, disID, 0);
                            if(DisID_NAK != null)
                            {
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("DUT responded with NAK for Discovery ID message.");
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("DUT could not able to respond for Discovery ID message.");
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged, under a CableTestsRev3 prefix. The test result keeps
                // whatever was recorded before the throw, and the cleanup below still runs.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "CableTestsRev3-> VDM3_E1_Fields_Checks_Discover_Identity()" + ex, DebLogIdentifier.BRIVATRA);
            }

            // Shared cleanup: detaches the simulated cable for cable DUTs, then stops the
            // monitoring service for every DUT type. Every path reaches it except the two early
            // returns, which stop the service themselves.
            if (DUTType == USBPDDeviceType.DUT_CBL_ACTIVE)
                CableTesterModeSimulate_Detach();
            ObjCommunication.Stop_Service(testObj.DisplayName);
        }


    }
}
