/*
 * Runs three vendor-defined and extended message compliance test cases (E3, E4, E5) against the
 * device under test, and builds the message groups that the tester sends in a loop while traffic
 * is captured. Each test picks a tester role from DUTType. Cable DUTs are run on SOP0P after a
 * simulated cable attach and Start_Service; other DUTs first get a contract from
 * SimulatePDContract. The test then loads a Looped group from a Config_VNDI_Tests helper, switches
 * the controller to USB_UNSTRD_VDM_2, waits and calls VerifyChangeInMsgCount. Finally it judges
 * the captured CC-line messages, either through SourceTestsRev3 or, for E5, in this file. Tests
 * that get past their opening checks finish with a cable detach when needed and Stop_Service.
 * Every group builder sets objTester.IsTesterCommEn back to true before it returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Threading;

using AppFrameWork;
using SelvaDex;
using BeltaRex;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class PD3_CTS_Factory
    {
        //***********************************
        // VNDI-3 Unstructured Message Extension Tests
        //***********************************
        //***********************************
        //VNDI3-E3-VDM Identity
        public void VNDI3_E3_VDM_Identity(TestCaseDetails testObj)
        {
            // Stimulus and capture run in this method; the pass/fail decision comes from
            // SourceTestsRev3 and only runs when isPass was set.
            try
            {
                // Asks the component VIF model for the status of the R_VendorInfoFileIDInfo port
                // element.
                Status? vendorinfcheck = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.R_VendorInfoFileIDInfo);
                // The test stops with DEFAULT only when the helper accepts the element and its
                // status is CheckVIF. Nothing has been started yet, so returning here skips
                // Stop_Service.
                if (ModuleHelper.TryGetVIFElementStatus_New(vendorinfcheck, testObj.TestResultObject, USB_PD_Module_C2_Enums.R_VendorInfoFileIDInfo, true) && vendorinfcheck == Status.CheckVIF)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.DEFAULT);
                    testObj.TestResultObject.UpdateTestDesc("Could not find Vendor Info file, please load Vendor info file and try again");
                    return;
                }
                SourceTestsRev3 objSourceTestsPDrev3 = new SourceTestsRev3();
                bool isPass = false;

                // SOP0 is the default. Only the cable branch changes it to SOP0P.
                SOP_TYPE soptype = SOP_TYPE.SOP0;

                ControllerConfigEnum modetester = ControllerConfigEnum.SOURCE_TESTER;

                // A cable DUT gets a simulated attach and no contract. Every other DUT type gets a
                // simulated contract first.
                if (DUTType != USBPDDeviceType.CABLE) //Not Detected Cable  as expected in Documentation
                {
                    // For a sink or source DUT the tester switches to SINK_TESTER and requests a
                    // DR swap to UFP. Any other non-cable DUTType keeps SOURCE_TESTER and no swap
                    // is sent.
                    if (DUTType == USBPDDeviceType.SINK || DUTType == USBPDDeviceType.SOURCE)
                    {
                        modetester = ControllerConfigEnum.SINK_TESTER;
                        objTester.SendDRSwap(DR_SWAP_ENUM.DR_SWAP_UFP);
                        // Holds a fixed 200 ms after the swap request, before the controller mode
                        // is changed.
                        Thread.Sleep(200);
                    }
                    ObjCommunication.ControllerMode = modetester;

                    // The group is built before the contract is simulated, but it is only loaded
                    // into the tester once the contract succeeds.
                    FwMsgGrp lastgroup = Config_VNDI_Tests3(modetester, soptype);

                    // Returns an object carrying Status, PDCtestRes and an error text. The test
                    // result is copied from it only on failure.
                    var rtval = ObjCommunication.SimulatePDContract(modetester, RpValue.Rp0_5A, null, new Configure_PDC(MsgType.Unstructured16), testObj.DisplayName);


                    // On failure, isPass stays false, so validation is skipped, but the cleanup
                    // after the catch still stops the service.
                    if (rtval.Status == false)
                    {
                        // Test Fail, Already Updated
                        testObj.TestResultObject.UpdateTestResult(rtval.PDCtestRes);
                        testObj.TestResultObject.UpdateTestDesc(rtval.GetError());

                    }
                    else
                    {
                        isPass = true;
                        // The cfgType is set to Looped only after a successful contract, so the
                        // tester repeats the group for the capture window.
                        lastgroup.cfgType = FwMsgCfgType.Looped;
                        // GetMsgCount(1) is called before the group is loaded, and
                        // VerifyChangeInMsgCount only after the capture delay; keep this order
                        // around the stimulus.
                        ObjCommunication.GetMsgCount(1);
                        objTester.ConfigGroupMsgs(lastgroup, FwMsgGroupCategory.PDMessage);
                        
                        // The controller configuration changes only after the group is in place.
                        objTester.SetControllerConfiguration(ControllerConfigEnum.USB_UNSTRD_VDM_2);

                        ObjCommunication.WaitFor(m_captureDelay);
                        // The arguments differ per test and branch: (1,4,2) here and (2,4,1) in
                        // the cable branch below.
                        ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);
                    }

                }
                else if (DUTType == USBPDDeviceType.CABLE)
                {

                    // The cable branch has no contract step. The tester plays the sink, traffic
                    // goes on SOP0P and the service is started directly.
                    modetester = ControllerConfigEnum.SINK_TESTER;
                    soptype = SOP_TYPE.SOP0P;
                    CableTesterModeSimulate_Attach();
                    ObjCommunication.Start_Service(testObj.DisplayName);

                    FwMsgGrp lastgroup = Config_VNDI_Tests3(ControllerConfigEnum.SINK_TESTER, soptype);
                    lastgroup.cfgType = FwMsgCfgType.Looped;
                    objTester.ConfigGroupMsgs(lastgroup, FwMsgGroupCategory.PDMessage);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.USB_UNSTRD_VDM_2);

                    // Unlike the non-cable branch, this path does not call WaitFor before counting
                    // messages.
                    ObjCommunication.VerifyChangeInMsgCount(2, 4, 1);

                    // In the cable path isPass is set without any status check, so validation
                    // always runs.
                    isPass = true;

                }

                // Passes the captured CC-line list together with DUTType and the tester role, so
                // validation can tell which side sent each message.
                if (isPass == true)
                    objSourceTestsPDrev3.VNDI3_E3_VDM_Identity(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, DUTType, modetester);


            }
            catch (Exception ex)
            {
                // A caught exception is only logged and the test result is left as it was. The
                // cable detach and Stop_Service below still run.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FactoryDetail, "ComplianceFactoryRev3-> VNDI3_E3_VDM_Identity()" + ex);
            }
            // Cleanup shared by the normal path and the exception path.
            if (DUTType == USBPDDeviceType.CABLE)
                CableTesterModeSimulate_Detach();
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
        }
        /// <summary>
        /// Builds a two-entry group. The first entry is a response-style packet whose bytes are
        /// copied from m_databuffer_PDC. The second is a VendorDefined packet carrying one payload
        /// word. The modetester argument is not read.
        /// </summary>
        private FwMsgGrp Config_VNDI_Tests4(ControllerConfigEnum modetester, SOP_TYPE soptype)
        {

            FwMsgGrp objGrp = new FwMsgGrp();
            try
            {

                // Tester communication is disabled while the group is built. It is set back to
                // true at the end on both the normal and the exception path.
                objTester.IsTesterCommEn = false;

                FwMsgCfg corresponsepkt = new FwMsgCfg(false, false, soptype, true);
                //---
                objTester.SendDRSwap(DR_SWAP_ENUM.DR_SWAP_NONE);
                // The bytes are copied from m_databuffer_PDC right after SendDRSwap(DR_SWAP_NONE),
                // so the packet holds whatever that buffer contains at that moment.
                corresponsepkt.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                objGrp.msgList.Add(corresponsepkt);


                FwMsgCfg newpkt = new FwMsgCfg(true, true, soptype);
                // Sets the header from MsgType.VendorDefined with the counts 2 and 1.
                newpkt.UpdateHeader(MsgType.VendorDefined, 2, 1, true);
                // The word is 0x0002 only for a non-cable DUT with IsDUTUnChunked true. A cable
                // DUT, or a DUT with IsDUTUnChunked false, gets 0x8002, which differs only in bit
                // 15 (0x8000).
                uint payoadbyte = 0x0002;

                if (DUTType == USBPDDeviceType.CABLE)
                {
                    payoadbyte = 0x8002;
                }
                else if (ObjCommunication.IsDUTUnChunked == false)
                    payoadbyte = 0x8002;
                newpkt.UpdatePayload(new List<uint>() { payoadbyte });
                objGrp.msgList.Add(newpkt);

            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                // On an exception the caller gets an empty group and still loads it as a Looped
                // group.
                objGrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FactoryDetail, "PD3_CTS_Factory-> Config_VNDI_Tests4()" + ex);

            }

            objTester.IsTesterCommEn = true;
            return objGrp;

        }

        /// <summary>
        /// Same flow as E3, except that no 200 ms wait is used, the DR swap is NONE for every DUT
        /// type, and the VIF check runs after capture.
        /// </summary>
        public void VNDI3_E4_Manufacturer_Info(TestCaseDetails testObj)
        {
            try
            {
                SourceTestsRev3 objSourceTestsPDrev3 = new SourceTestsRev3();
                // The swap request here is DR_SWAP_NONE for every DUT type, unlike E3's UFP swap
                // for sink and source DUTs.
                objTester.SendDRSwap(DR_SWAP_ENUM.DR_SWAP_NONE);
                SOP_TYPE soptype = SOP_TYPE.SOP0;
                bool isPass = false;

                if (DUTType != USBPDDeviceType.CABLE) //Not Detected Cable  as expected in Documentation
                {
                    ControllerConfigEnum modetester = ControllerConfigEnum.SOURCE_TESTER;

                    // Sink and source DUTs get SINK_TESTER, as in E3, but no swap is requested
                    // here.
                    if (DUTType == USBPDDeviceType.SINK || DUTType == USBPDDeviceType.SOURCE)
                    {
                        modetester = ControllerConfigEnum.SINK_TESTER;
                    }
                    ObjCommunication.ControllerMode = modetester;

                    FwMsgGrp lastgroup = Config_VNDI_Tests4(modetester, soptype);
                    var rtval = ObjCommunication.SimulatePDContract(modetester, RpValue.Rp0_5A, null, new Configure_PDC(MsgType.Unstructured16), testObj.DisplayName);



                    // This failure path calls Stop_Service and returns itself, so the shared
                    // cleanup at the end of the method does not run for it.
                    if (rtval.Status == false)
                    {
                        // Test Fail, Already Updated
                        testObj.TestResultObject.UpdateTestResult(rtval.PDCtestRes);
                        testObj.TestResultObject.UpdateTestDesc(rtval.GetError());
                        ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                        return;
                    }
                    else
                    {
                        isPass = true;
                        lastgroup.cfgType = FwMsgCfgType.Looped;

                        ObjCommunication.GetMsgCount(1);
                        objTester.ConfigGroupMsgs(lastgroup, FwMsgGroupCategory.PDMessage);
                        objTester.SetControllerConfiguration(ControllerConfigEnum.USB_UNSTRD_VDM_2);

                        ObjCommunication.WaitFor(m_captureDelay);
                        // The count check uses (2,4,2) here, compared with (3,4,3) in the cable
                        // branch.
                        ObjCommunication.VerifyChangeInMsgCount(2, 4, 2);


                    }

                }
                else if (DUTType == USBPDDeviceType.CABLE)
                {

                    // Cable DUTs use SOP0P with the tester in SINK_TESTER, after a simulated
                    // attach and a direct service start.
                    soptype = SOP_TYPE.SOP0P;
                    CableTesterModeSimulate_Attach();
                    ObjCommunication.Start_Service(testObj.DisplayName);

                    FwMsgGrp lastgroup = Config_VNDI_Tests4(ControllerConfigEnum.SINK_TESTER, soptype);
                    lastgroup.cfgType = FwMsgCfgType.Looped;
                    objTester.ConfigGroupMsgs(lastgroup, FwMsgGroupCategory.PDMessage);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.USB_UNSTRD_VDM_2);
                    ObjCommunication.WaitFor(m_captureDelay);
                    ObjCommunication.VerifyChangeInMsgCount(3, 4, 3);
                    isPass = true;

                }

                // The VIF check comes after the stimulus, so the messages are still sent and
                // captured when no VIF is loaded. The result is then DEFAULT, and this path does
                // its own cleanup and returns.
                if (ModuleHelper.IsVIFLoaded == false)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.DEFAULT);
                    testObj.TestResultObject.UpdateTestDesc("Could not find Vendor-info File, please load Vendor info file and try again");
                    if (DUTType == USBPDDeviceType.CABLE)
                        CableTesterModeSimulate_Detach();
                    ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                    return;
                }

                // Unlike the E3 call, no tester role is passed to this validation.
                if (isPass == true)
                    objSourceTestsPDrev3.VNDI3_E4_Manufacturer_Info(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, DUTType);

            }
            catch (Exception ex)
            {
                // A caught exception is only logged; the cable detach and Stop_Service below still
                // run.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FactoryDetail, "ComplianceFactoryRev3-> VNDI3_E4_Manufacturer_Info()" + ex);

            }
            if (DUTType == USBPDDeviceType.CABLE)
                CableTesterModeSimulate_Detach();
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
        }

        /// <summary>
        /// Builds the group for the chunking test. It also configures the tester's extended-message
        /// response from a 264-byte buffer, and the group's sent packet carries only the buffer's
        /// first 30 bytes.
        /// </summary>
        private FwMsgGrp Config_VNDI_Tests5(ControllerConfigEnum testermode, SOP_TYPE soptype)
        {

            FwMsgGrp objGrp = new FwMsgGrp();
            try
            {
                if (testermode == ControllerConfigEnum.SINK_TESTER)
                {
                    // Only in SINK_TESTER mode does the group start with a response-style packet,
                    // whose header is set from 282 with zero counts.
                    FwMsgCfg corresponsepkt = new FwMsgCfg(false, false, soptype, true);
                    //---

                    corresponsepkt.UpdateHeader(282, 0, 0, false);
                    objGrp.msgList.Add(corresponsepkt);
                }

                // 264 bytes are 4 fixed leading bytes plus 260 counting bytes.
                byte[] testdata = new byte[264];//max msg size


                // Bytes 0 to 3 are fixed. Byte 1 is 0xF1 for a sink tester and 0xF0 for a source
                // tester, which differ only in the lowest bit.
                testdata[0] = 0x9F;
                testdata[1] = 0xF1;
                if (testermode == ControllerConfigEnum.SOURCE_TESTER)
                    testdata[1] = 0xF0;

                testdata[2] = 0x04;
                testdata[3] = 0x81;
                // Fills testdata[4+i] with i mod 256. For example, index 259 gets 0xFF, index 260
                // wraps to 0x00, and the last index, 263, gets 0x03.
                int count = 0;
                for (int i = 0; i < 260; i++)
                {
                    testdata[i + 4] = (byte)count;
                    count++;
                    if (count == 256)
                        count = 0;

                }
                // The same 0x1F is the value E5 looks for in the low five header bits when it
                // searches the capture.
                objTester.ConfigExdMsgSettings(0x1F, testdata, true);//runtime chunk response


                // The sent packet gets the 4 fixed bytes followed by the values 0 to 25.
                byte[] payload = new byte[30];//max msg size

                for (int i = 0; i < 30; i++)
                {
                    payload[i] = testdata[i];
                }

                FwMsgCfg newpkt = new FwMsgCfg(true, true, soptype);
                newpkt.MsgHdrPld.AddRange(payload);
                objGrp.msgList.Add(newpkt);

            }
            catch (Exception ex)
            {
                // On an exception an empty group is returned, after communication is re-enabled.
                objTester.IsTesterCommEn = true;
                objGrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FactoryDetail, "PD3_CTS_Factory-> Config_VNDI_Tests5()" + ex);



            }

            objTester.IsTesterCommEn = true;
            return objGrp;

        }

        /// <summary>
        /// Unlike E3 and E4, this test judges the DUT's reply in place, by combining the captured
        /// reply with the chunking value read from the VIF.
        /// </summary>
        public void VNDI3_E5_Chunking_Implemented(TestCaseDetails testObj)
        {
            try
            {


                // Without a loaded VIF the test returns before any tester setting is changed, so
                // no restore is needed.
                if (ModuleHelper.IsVIFLoaded == false)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.DEFAULT);
                    testObj.TestResultObject.UpdateTestDesc("Could not find Vendor-info File, please load Vendor info file and try again");
                    return;
                }
                // The tester role is chosen once for both branches. A cable DUT keeps
                // SOURCE_TESTER, which Config_VNDI_Tests5 later receives in the cable branch.
                ControllerConfigEnum modetester = ControllerConfigEnum.SOURCE_TESTER;
                if (DUTType == USBPDDeviceType.SINK || DUTType == USBPDDeviceType.SOURCE)
                    modetester = ControllerConfigEnum.SINK_TESTER;


                ObjCommunication.ControllerMode = modetester;
                bool isPass = false;
                // Changes the tester's unchunked extended-message support for this test. Every
                // exit after this point calls SetTesterUnChkExdMsgSupport(0, true, false), and on
                // the normal path it is called twice.
                objTester.SetTesterUnChkExdMsgSupport(0, false, true);

                SOP_TYPE soptype = SOP_TYPE.SOP0;

                if (DUTType != USBPDDeviceType.CABLE) //Not Detected Cable  as expected in Documentation
                {

                    FwMsgGrp lastgroup = Config_VNDI_Tests5(modetester, soptype);
                    // This test uses a numeric Configure_PDC instead of the MsgType-based one used
                    // by E3 and E4.
                    Configure_PDC pdcpval = new Configure_PDC(1u, 0.5, 0.5, 5);
                    bool flg = false;
                    // The same false flag goes into the contract settings and, for a sink tester,
                    // into ConfigSRCPDO, so both carry the same unchunked setting.
                    pdcpval.SetUnchunkedExtnSupp = flg;
                    //Send this before SimulatePd
                    if (modetester == ControllerConfigEnum.SINK_TESTER)
                        ConfigSRCPDO(flg);

                    var rtval = ObjCommunication.SimulatePDContract(modetester, RpValue.Rp0_5A, null, pdcpval, testObj.DisplayName);

                    if (rtval.Status == false)
                    {
                        // Test Fail, Already Updated
                        testObj.TestResultObject.UpdateTestResult(rtval.PDCtestRes);
                        testObj.TestResultObject.UpdateTestDesc(rtval.GetError());

                        // The tester support setting is restored before this early return, because
                        // the shared cleanup is skipped.
                        objTester.SetTesterUnChkExdMsgSupport(0, true, false);
                        ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
                        return;
                    }
                    else
                    {
                        isPass = true;
                        lastgroup.cfgType = FwMsgCfgType.Looped;
                        ObjCommunication.GetMsgCount(1);
                        objTester.ConfigGroupMsgs(lastgroup, FwMsgGroupCategory.PDMessage);
                        objTester.SetControllerConfiguration(ControllerConfigEnum.USB_UNSTRD_VDM_2);

                        ObjCommunication.WaitFor(m_captureDelay);
                        // The same count check, (1,4,2), is used in both branches of this test.
                        ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);


                    }

                }
                else if (DUTType == USBPDDeviceType.CABLE)
                {

                    soptype = SOP_TYPE.SOP0P;

                    CableTesterModeSimulate_Attach();
                    ObjCommunication.Start_Service(testObj.DisplayName);

                    // For a cable DUT, modetester is still SOURCE_TESTER here, so the group has no
                    // response packet and byte 1 is 0xF0.
                    FwMsgGrp lastgroup = Config_VNDI_Tests5(modetester, soptype);
                    lastgroup.cfgType = FwMsgCfgType.Looped;
                    objTester.ConfigGroupMsgs(lastgroup, FwMsgGroupCategory.PDMessage);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.USB_UNSTRD_VDM_2);

                    ObjCommunication.WaitFor(m_captureDelay);
                    ObjCommunication.VerifyChangeInMsgCount(1, 4, 2);

                    isPass = true;

                }

                if (isPass == true)
                {
                    // chunkimpledsopval stays 0 when the VIF element is not accepted, and 0 is
                    // then handled like a VIF value of zero in every check below.
                    int chunkimpledsopval = 0, chunkval;
                    if (ModuleHelper.DUTType == USBPDDeviceType.CABLE)
                    {
                        // Cable DUTs read C_ChunkingCTS as a ChunkEnum; other DUTs read
                        // S_ChunkingCTS as a Status. Both are cast to int.
                        ChunkEnum? vifval = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.C_ChunkingCTS);
                        bool isVIF = ModuleHelper.TryGetVIFElementStatus_New(vifval, testObj.TestResultObject, USB_PD_Module_C2_Enums.C_ChunkingCTS, true);//which ever is passed
                        if (isVIF)
                            chunkimpledsopval = (int)vifval.Value;

                    }
                    else
                    {
                        Status? vifval = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.S_ChunkingCTS);
                        bool isVIF = ModuleHelper.TryGetVIFElementStatus_New(vifval, testObj.TestResultObject, USB_PD_Module_C2_Enums.S_ChunkingCTS, true);//which ever is passed
                        if (isVIF)
                            chunkimpledsopval = (int)vifval.Value;

                    }

                    chunkval = chunkimpledsopval;

                    // Searches for a tester-sent VendorDefined4 message on soptype whose low five
                    // header bits are all set. The reply is the message after the following type-0
                    // entry. For example, a tester request at index 10, a GoodCRC at 11 and a DUT
                    // message at 12 gives newmsg = entry 12.
                    bool isMatchFound = false;
                    PDMessage newmsg = null;
                    for (int i = 0; i < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count; i++)
                    {
                        if (ObjCommunication.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.VendorDefined4 && ObjCommunication.m_StrmSrv.GetCCLineMsg[i].IsTesterMsg == true
                            && (ObjCommunication.m_StrmSrv.GetCCLineMsg[i].Header & 0x001F) == 0x1F && ObjCommunication.m_StrmSrv.GetCCLineMsg[i].sopType == soptype)
                        {
                            isMatchFound = true;
                            // If the next entry is not type 0, or the list ends, the loop moves on
                            // to later matches while isMatchFound stays true.
                            int pos = i + 1;
                            if (pos < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count)
                            {
                                //0x00->goodcrc
                                if (ObjCommunication.m_StrmSrv.GetCCLineMsg[pos].msgType == 0x00)
                                {
                                    pos++;
                                    if (pos < ObjCommunication.m_StrmSrv.GetCCLineMsg.Count)
                                    {
                                        newmsg = ObjCommunication.m_StrmSrv.GetCCLineMsg[pos];
                                        break;
                                    }


                                }
                            }

                        }
                    }

                    // validateMsgSeq describes the tester's request and capmsg the DUT's reply.
                    // The response-time helper gets both, with a limit of 15 or 50.
                    ValidateMsgSeq validateMsgSeq = new ValidateMsgSeq(MsgType.VendorDefined4, true, 0, soptype, 0, MsgTypeSec.Chunked);
                    if (newmsg != null) //that means DUT responded with message.
                    {
                        // Only a VendorDefined4 reply or an UnChunkedRes reply counts. Any other
                        // reply fails with its declared name.
                        if (newmsg.msgType == MsgType.VendorDefined4 || newmsg.msgType == MsgType.UnChunkedRes) // Received Chunk Response or Unchunked response
                        {
                            ValidateMsgSeq capmsg = new ValidateMsgSeq(newmsg.msgType, false, 0, soptype, 0, MsgTypeSec.Chunked);

                            if (DUTType != USBPDDeviceType.CABLE)
                            {
                                // For a non-cable DUT: UnChunkedRes gives Fail when chunkval is
                                // nonzero and CommentQuestion when it is 0. VendorDefined4 first
                                // gets a response-time check, then gives Fail when chunkval is 0
                                // and CommentQuestion otherwise.
                                if (newmsg.msgType == MsgType.UnChunkedRes)
                                {
                                    //Fail
                                    if (chunkval != 0)// 0 for false,else if true
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("DUT sent " + newmsg.msgType.DeclaredName() + " to Chunking message,VI File chunking Implemented SOP mismatch");
                                    }

                                    else
                                        testObj.TestResultObject.UpdateTestResult(TestResult.CommentQuestion);

                                }
                                else
                                {
                                    objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, validateMsgSeq, capmsg, 15);
                                    if (chunkval == 0)
                                    {// Fail
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("DUT responded to chunking message, VI File chunking Implemented SOP mismatch");
                                    }
                                    else
                                        //Q
                                        testObj.TestResultObject.UpdateTestResult(TestResult.CommentQuestion);

                                }

                            }
                            else
                            { // DUTType == USBPDDeviceType.CABLE:
                                // For a cable DUT there is only the response-time check: 15 when
                                // the VIF value is nonzero, or 50 with the extra arguments -1 and
                                // false when it is 0.
                                if (chunkval != 0)
                                {
                                    objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, validateMsgSeq, capmsg, 15);

                                }
                                else
                                {
                                    objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, ObjCommunication.m_StrmSrv.GetCCLineMsg, validateMsgSeq, capmsg, 50, -1, false);
                                }
                            }

                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("DUT responded with " + newmsg.msgType.DeclaredName());
                        }
                    }
                    else //that means DUT failed to respond with a vendor or unchunk message
                    {
                        // With no captured reply, a nonzero VIF value gives Fail and zero gives
                        // CommentQuestion.
                        if (chunkval != 0)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to respond Chunking message,VI File chunking Implemented SOP mismatch");
                        }
                        else
                            testObj.TestResultObject.UpdateTestResult(TestResult.CommentQuestion);

                    }

                    // This runs after the updates above, so when the tester's request was never
                    // captured, the DEFAULT update is the last one applied.
                    if (isMatchFound == false)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.DEFAULT);
                        testObj.TestResultObject.UpdateTestDesc("Could not able to capture the signal, please verify setup and try again");
                    }

                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.DEFAULT);
                    testObj.TestResultObject.UpdateTestDesc("Could not capture expected messages, verify protocol capture and re-run if required.");
                }
                // Restores the tester support setting on the normal path. It is set again after
                // Stop_Service.
                objTester.SetTesterUnChkExdMsgSupport(0, true, false);


            }
            catch (Exception ex)
            {
                // The exception path also restores the support setting before logging.
                objTester.SetTesterUnChkExdMsgSupport(0, true, false);

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FactoryDetail, "ComplianceFactoryRev3-> VNDI3_E5_Chunking_Implemented()" + ex);

            }
            // Cleanup shared by the normal path and the exception path.
            if (DUTType == USBPDDeviceType.CABLE)
                CableTesterModeSimulate_Detach();
            ObjCommunication.Stop_Service(testObj.DisplayName, true, testObj);
            // A final restore, made after the service has stopped.
            objTester.SetTesterUnChkExdMsgSupport(0, true, false);
        }

        /// <summary>
        /// Builds the same kind of group as Config_VNDI_Tests5, with byte 1 set to 0x81 or 0x80 and
        /// byte 3 to 0x01. The group's packet carries all 264 bytes of testdata instead of 30.
        /// </summary>
        private FwMsgGrp Config_VNDI_Tests6(ControllerConfigEnum testermode, SOP_TYPE soptype)
        {

            FwMsgGrp objGrp = new FwMsgGrp();
            try
            {
                if(testermode==ControllerConfigEnum.SINK_TESTER)
                {
                    FwMsgCfg corresponsepkt = new FwMsgCfg(false, false, soptype, true);
                    //---

                    corresponsepkt.UpdateHeader(282, 0, 0,false);
                    objGrp.msgList.Add(corresponsepkt);
                }

                // Uses the same layout as Config_VNDI_Tests5: 4 fixed leading bytes followed by
                // 260 bytes that count from 0 and wrap at 256.
                byte[] testdata = new byte[264];//max msg size


                testdata[0] = 0x9F;
                testdata[1] = 0x81;
                if (testermode == ControllerConfigEnum.SOURCE_TESTER)
                    testdata[1] = 0x80;

                testdata[2] = 0x04;
                testdata[3] = 0x01;
                int count = 0;
                for (int i = 0; i < 260; i++)
                {
                    testdata[i + 4] = (byte)count;
                    count++;
                    if (count == 256)
                        count = 0;

                }
                //invalidate chunk responses from tester
                objTester.ConfigExdMsgSettings(0x1F, testdata, true);


                byte[] payload = new byte[30];//max msg size

                for (int i = 0; i < 30; i++)
                {
                    payload[i] = testdata[i];
                }

                FwMsgCfg newpkt = new FwMsgCfg(true, true, soptype);
                newpkt.MsgHdrPld.AddRange(testdata);
                objGrp.msgList.Add(newpkt);

            }
            catch (Exception ex)
            {
                // On an exception the tester communication flag is re-enabled and an empty group
                // is returned.
                objTester.IsTesterCommEn = true;
                objGrp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FactoryDetail, "PD3_CTS_Factory-> Config_VNDI_Tests5()" + ex);



            }

            objTester.IsTesterCommEn = true;
            return objGrp;

        }
    }
}
