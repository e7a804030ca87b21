/*
 * Runs two factory test cases against a device through a tester: a discovery test that checks the
 * Discover Identity, Discover SVID, Discover Modes and Enter Mode exchanges and records up to six
 * sub-results, and a chunking test that sends an extended security request and grades how the
 * device answers. Both read PD_SPECIFICATION_REVISION from the Vendor Info File model, start the
 * capture service, attach the cable tester simulation and load a message group. They then set the
 * controller to Config_12_DRP_Rp_3A, wait for the group's total Tx/Rx time plus a margin, and
 * search objHelper.m_StrmSrv.GetCCLineMsg. Validate_VDM_Msgs is the discovery test's helper for
 * checking the spec revision in a response header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using TestCaseHelper;
using NorveVo;
using SelvaDex;
using BeltaRex;
using CalibLibrary;
using System.ComponentModel;
using Microsoft.CSharp.RuntimeBinder;

namespace USB_PDModule
{
    public partial class PD2_CTS_Factory_C2
    {
        #region TCID-PT_3_6_1_CAB_PROT_DISCOV
        public bool PT_3_6_1_CAB_PROT_DISCOV(TestCaseDetails testInfo, SOP_TYPE sopType = SOP_TYPE.SOP_1)
        {
            bool TestCaseResult = false;
            // Six sub-results get ordinals 0 to 5. TC1Res is added as soon as the capture is known
            // to be empty or not. TC2Res to TC6Res are added only at the end, and only when their
            // IsTCnExecuted flag was set.
            PDTestResult TC1Res = new PDTestResult(testInfo.DisplayName + "_DISC-SpecRev_1", 0);
            PDTestResult TC2Res = new PDTestResult(testInfo.DisplayName + "_DISC-ID_1", 1);
            PDTestResult TC3Res = new PDTestResult(testInfo.DisplayName + "_DISC-SVID_2", 2);
            PDTestResult TC4Res = new PDTestResult(testInfo.DisplayName + "_DISC-Mode_3", 3);
            PDTestResult TC5Res = new PDTestResult(testInfo.DisplayName + "_DISC-EnterMode_4", 4);
            PDTestResult TC6Res = new PDTestResult(testInfo.DisplayName + "_DISC-ExitMode_5", 5);
            try
            {
                // This return comes before Start_Service and inside the try, so the detach and
                // Stop_Service calls at the end of the method are not reached.
                if (!ModuleHelper.IsVIFLoaded)
                {
                    testInfo.TestResultObject.UpdateTestResult(TestResult.Not_Implemented);
                    testInfo.TestResultObject.UpdateTestDesc("Could not find Vendor Info File.", -1, false);
                    return false;
                }
                // SpecRevNum stays 0 when the element cannot be read, and 0 later takes the branch
                // that fails TC1Res with the VIF message.
                int SpecRevNum = 0;
                SpecRevision? SPR_Val = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PD_SPECIFICATION_REVISION);
                if (ModuleHelper.TryGetVIFElementStatus_New(SPR_Val, testInfo.TestResultObject, USB_PD_Module_C2_Enums.PD_SPECIFICATION_REVISION, true))
                    SpecRevNum = (int)SPR_Val.Value;

                bool IsTC2Executed = false;
                bool IsTC3Executed = false;
                bool IsTC4Executed = false;
                bool IsTC5Executed = false;
                bool IsTC6Executed = false;
                // The tester starts in Config_3_DFP_Rp3A with no power-role, data-role or VCONN
                // swap requested, before the cable simulation is attached and the discovery group
                // is loaded.
                objHelper.Start_Service(testInfo.TestResultObject.TestName, null, false, false, false);
                objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.Config_3_DFP_Rp3A);
                objHelper.objTester.SendPRSwap(PR_SWAP_ENUM.NO_SWAP, false, false);
                objHelper.objTester.SendDRSwap(DR_SWAP_ENUM.NO_SWAP);
                objHelper.objTester.SendVCONNSwap(VCONN_SWAP_ENUM.NO_SWAP, false, false);
                List<PD_VI_SVIDInfo> lstSVIDs = new List<PD_VI_SVIDInfo>();
                CableTesterModeSimulate_Attach();
                // The group is built from SpecRevNum, marked Factory and loaded before the
                // controller switch on the next lines. The wait is the group's Tx/Rx time plus
                // 5000 ms, so a 1200 ms group waits 6200 ms.
                FwMsgGrp AllMsgsGroup = Config_CAB_PROT_DISCOV(SpecRevNum);
                AllMsgsGroup.cfgType = FwMsgCfgType.Factory;
                objHelper.objTester.ConfigGroupMsgs(AllMsgsGroup, FwMsgGroupCategory.PdMsgNormal);
                objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.Config_12_DRP_Rp_3A);
                objHelper.WaitFor(AllMsgsGroup.GetTotalTime_TxRx() + 5000);
                // With an empty capture, only TC1Res is reported as not_captured, because none of
                // the IsTCnExecuted flags get set.
                if (objHelper.m_StrmSrv.GetCCLineMsg.Count == 0)
                {
                    TC1Res.UpdateTestDesc("Could not capture the CCline messages. Please verify the test setup and re-run", -1, false);
                    TC1Res.UpdateTestResult(TestResult.not_captured);
                    testInfo.TestResultObject.AddTest(TC1Res);
                    TestCaseResult = false;
                }
                else
                {
                    int msgInd = 1;
                    // For SpecRevNum 1, two Discover Identity request/ACK pairs are checked in
                    // turn, with request descriptors built with 0 and then 1. Both must carry
                    // header revision 1, and a failure in the first skips the second.
                    if (SpecRevNum == 1)
                    {
                        ValidateMsgSeq vdr_ms1 = new ValidateMsgSeq(VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.REQ_CMD, true, 0, SOP_TYPE.SOP_1);
                        ValidateMsgSeq vda_ms1 = new ValidateMsgSeq(VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.ACK, false, 0, SOP_TYPE.SOP_1);
                        ReturnStatus ResVal = Validate_VDM_Msgs(vdr_ms1, vda_ms1, msgInd);
                        if (ResVal.Status)
                        {
                            vdr_ms1 = new ValidateMsgSeq(VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.REQ_CMD, true, 1, SOP_TYPE.SOP_1);
                            vda_ms1 = new ValidateMsgSeq(VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.ACK, false, 0, SOP_TYPE.SOP_1);
                            ResVal = Validate_VDM_Msgs(vdr_ms1, vda_ms1, msgInd);
                            if (ResVal.Status)
                            {
                                TC1Res.UpdateTestResult(ResVal.PDCtestRes);
                            }
                            else
                            {
                                TC1Res.UpdateTestResult(ResVal.PDCtestRes);
                                TC1Res.UpdateTestDesc(ResVal.GetError(), -1, false);
                            }
                        }
                        else
                        {
                            TC1Res.UpdateTestResult(ResVal.PDCtestRes);
                            TC1Res.UpdateTestDesc(ResVal.GetError(), -1, false);
                        }
                    }
                    else if (SpecRevNum == 2)
                    {
                        // For SpecRevNum 2, only the pair whose request descriptor is built with 1
                        // is checked, and the literal 2 is the header revision it must carry.
                        ValidateMsgSeq vdr_ms1 = new ValidateMsgSeq(VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.REQ_CMD, true, 1, SOP_TYPE.SOP_1);
                        ValidateMsgSeq vda_ms1 = new ValidateMsgSeq(VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.ACK, false, 0, SOP_TYPE.SOP_1);
                        ReturnStatus ResVal = Validate_VDM_Msgs(vdr_ms1, vda_ms1, 2);
                        if (ResVal.Status)
                        {
                            TC1Res.UpdateTestResult(ResVal.PDCtestRes);
                        }
                        else
                        {
                            TC1Res.UpdateTestResult(ResVal.PDCtestRes);
                            TC1Res.UpdateTestDesc(ResVal.GetError(), -1, false);
                        }
                    }
                    else if (SpecRevNum == 0)
                    {
                        TC1Res.UpdateTestResult(TestResult.Fail);
                        TC1Res.UpdateTestDesc("PD_SPECIFICATION_REVISION field in VIF file was not updated", -1, false);
                    }


                    // A SpecRevNum other than 0, 1 or 2 leaves TC1Res as constructed when it is
                    // added here.
                    testInfo.TestResultObject.AddTest(TC1Res);
                    ProtSecondaryChecks Protsecondarychk = new ProtSecondaryChecks();

                    // Get_VDM_Message gets the ACK descriptor first and the request as its fourth
                    // argument, the order Validate_VDM_Msgs uses to fetch a response. The message
                    // held here is therefore the ACK matched to the request built with 2. A null
                    // result skips every check from TC2 to TC6.
                    ValidateMsgSeq disc = new ValidateMsgSeq(VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.REQ_CMD, true, 2, SOP_TYPE.SOP_1);
                    ValidateMsgSeq acr = new ValidateMsgSeq(VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.ACK, false, 0, SOP_TYPE.SOP_1);
                    PDMessage discover_identity_req = objHelper.objHelper.Get_VDM_Message(objHelper.m_StrmSrv.GetCCLineMsg, acr, SOP_TYPE.SOP_1, disc, 0);
                    if (discover_identity_req != null)
                    {
                        PDOElement vdmHeaderVDO = null;
                        // The VDM header VDO of that ACK is kept in vdmHeaderVDO. Its value
                        // decides the TC3 outcome in both the SVID ACK and the SVID failure
                        // branches.
                        UsbPDHelper.TryGetPayloadMsgElement(discover_identity_req.PdoList, PDOEnum.VDM_Header_VDO, out vdmHeaderVDO);
                        // The sequence check writes into TC2Res. Timing, the secondary check and
                        // every later step run only when it returns true, but IsTC2Executed is set
                        // either way.
                        if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(TC2Res, objHelper.m_StrmSrv.GetCCLineMsg, disc, acr, 
                            true, false, false))
                        {
                            // The response-time limit here and for Discover SVID is 15. The
                            // Discover Modes and Enter Mode checks below use 25.
                            objHelper.objHelper.ValidateResponseTime_VDMmsg(TC2Res, objHelper.m_StrmSrv.GetCCLineMsg, 
                                disc, acr, 15, -1);
                            // Each secondary check starts as not_checked, is filled in by
                            // Verify_SecondayMsg_SOP1_Check and is attached to its sub-result. Any
                            // result other than Pass forces that sub-result to Fail and copies in
                            // the secondary description.
                            PDSecTest SecTest = new PDSecTest("PROT_MSG_DATA_VDM_ID_ACK", "", TestResult.not_checked);
                            Protsecondarychk.Verify_SecondayMsg_SOP1_Check(SecTest, objHelper.m_StrmSrv.GetCCLineMsg, MsgType.VENDOR_DEFINED_MESSAGE, false,
                                SOP_TYPE.SOP_1, VDM_CMD.DISCOVER_IDENTITY, VDM_CMD_Type.ACK);
                            TC2Res.AddSecTest(SecTest);
                            if (SecTest.GetTestResult() != TestResult.Pass)
                            {
                                TC2Res.UpdateTestResult(TestResult.Fail);
                                TC2Res.UpdateTestDesc(SecTest.GetTestDesc(), -1, false);
                            }
                            disc = new ValidateMsgSeq(VDM_CMD.DISCOVER_SVID, VDM_CMD_Type.REQ_CMD, true, 0, SOP_TYPE.SOP_1);
                            acr = new ValidateMsgSeq(VDM_CMD.DISCOVER_SVID, VDM_CMD_Type.ACK, false, 0, SOP_TYPE.SOP_1);

                            if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(TC3Res, objHelper.m_StrmSrv.GetCCLineMsg, disc, acr, true, true, true))
                            {
                                // A header VDO value of 0 is read as modal operation not
                                // supported. An SVID ACK in that state is a contradiction, so
                                // TC2Res and TC3Res are recorded, the tester is detached, the
                                // service is stopped and the method returns at once.
                                if (vdmHeaderVDO.ParamValue == 0)
                                {
                                    TC3Res.UpdateTestResult(TestResult.Fail);
                                    TC3Res.UpdateTestDesc("DUT responded with Discover SVID ACk, but in Discover-ID ACK DUT responded with modal opertaion" +
                                                " not supported", -1, false);
                                    testInfo.TestResultObject.AddTest(TC2Res);
                                    testInfo.TestResultObject.AddTest(TC3Res);
                                    CableTesterModeSimulate_Detach();
                                    objHelper.Stop_Service(testInfo.TestResultObject.TestName, true, testInfo, false, null);
                                    return false;
                                }
                                // Same timing and secondary-check pattern as TC2, applied to the
                                // Discover SVID exchange and recorded in TC3Res.
                                objHelper.objHelper.ValidateResponseTime_VDMmsg(TC3Res, objHelper.m_StrmSrv.GetCCLineMsg, 
                                    disc, acr, 15, -1);
                                SecTest = new PDSecTest("PROT_MSG_DATA_VDM_SVID_ACK", "", TestResult.not_checked);
                                Protsecondarychk.Verify_SecondayMsg_SOP1_Check(SecTest, objHelper.m_StrmSrv.GetCCLineMsg, 
                                    MsgType.VENDOR_DEFINED_MESSAGE, false, 
                                    SOP_TYPE.SOP_1, VDM_CMD.DISCOVER_SVID, VDM_CMD_Type.ACK);
                                TC3Res.AddSecTest(SecTest);
                                if (SecTest.GetTestResult() != TestResult.Pass)
                                {
                                    TC3Res.UpdateTestResult(TestResult.Fail);
                                    TC3Res.UpdateTestDesc(SecTest.GetTestDesc(), -1, false);
                                }
                                // The variable is reused for the Discover SVID ACK. GetSVIDList
                                // reads the SVIDs from that message, and Configure_Mode builds a
                                // second group for them on SOP_1, which is loaded through
                                // DevPdCtrl.
                                discover_identity_req = objHelper.objHelper.Get_VDM_Message(objHelper.m_StrmSrv.GetCCLineMsg, acr, SOP_TYPE.SOP_1, disc, 0);
                                objHelper.GetMsgCount(1);
                                List<uint> svidList = GetSVIDList(discover_identity_req);
                                FwMsgGrp AllMsgsGroup1 = Configure_Mode(svidList, SOP_TYPE.SOP_1);
                                AllMsgsGroup1.cfgType = FwMsgCfgType.Factory;
                                DevPdCtrl.ConfigGroupMsgs(AllMsgsGroup1, FwMsgGroupCategory.PdMsgNormal);
                                objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.Config_12_DRP_Rp_3A);
                                // The second group is timed the same way as the first: its total
                                // Tx/Rx time plus 5000 ms.
                                objHelper.WaitFor(AllMsgsGroup1.GetTotalTime_TxRx() + 5000);
                                // LstMsgTmp takes the messages from objHelper.m_PrevMsgind to the
                                // end of the capture. With m_PrevMsgind 40 and 95 messages, it
                                // holds indices 40 to 94. Discover Modes request/ACK pairs are
                                // searched only in this range.
                                List<PDMessage> LstMsgTmp = objHelper.m_StrmSrv.GetCCLineMsg.GetRange(objHelper.m_PrevMsgind, objHelper.m_StrmSrv.GetCCLineMsg.Count - objHelper.m_PrevMsgind);
                                // Each SVID's index cnt is used in both the Discover Modes and the
                                // Enter Mode descriptors. An empty SVID list runs no iterations,
                                // yet TC4Res to TC6Res are still marked executed after the loop.
                                for (int cnt = 0; cnt < svidList.Count; cnt++)
                                {
                                    disc = new ValidateMsgSeq(VDM_CMD.DISCOVER_MODES, VDM_CMD_Type.REQ_CMD, true, cnt, SOP_TYPE.SOP_1);
                                    acr = new ValidateMsgSeq(VDM_CMD.DISCOVER_MODES, VDM_CMD_Type.ACK, false, cnt, SOP_TYPE.SOP_1);
                                    if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(TC4Res, LstMsgTmp, disc, acr, true, false, false))
                                    {
                                        PDMessage Get_VDM_Msg = objHelper.objHelper.Get_VDM_Message(LstMsgTmp, acr, SOP_TYPE.SOP_1, disc, 0);
                                        if (Get_VDM_Msg != null)
                                        {
                                            // The Discover Modes timing and its secondary check go
                                            // into TC5Res, and the secondary check reads the full
                                            // capture rather than LstMsgTmp.
                                            objHelper.objHelper.ValidateResponseTime_VDMmsg(TC5Res, LstMsgTmp, disc, acr, 25, -1);
                                            SecTest = new PDSecTest("PROT_MSG_DATA_VDM_MODES_ACK", "", TestResult.not_checked);
                                            Protsecondarychk.Verify_SecondayMsg_SOP1_Check(SecTest, objHelper.m_StrmSrv.GetCCLineMsg, 
                                                MsgType.VENDOR_DEFINED_MESSAGE, false, SOP_TYPE.SOP_1,
                                                VDM_CMD.DISCOVER_MODES, VDM_CMD_Type.ACK);
                                            TC5Res.AddSecTest(SecTest);
                                            if (SecTest.GetTestResult() != TestResult.Pass)
                                            {
                                                TC5Res.UpdateTestResult(TestResult.Fail);
                                                TC5Res.UpdateTestDesc(SecTest.GetTestDesc(), -1, false);
                                            }
                                            ValidateMsgSeq disc1 = new ValidateMsgSeq(VDM_CMD.ENTER_MODE, VDM_CMD_Type.REQ_CMD, true, cnt, SOP_TYPE.SOP_1);
                                            ValidateMsgSeq acr1 = new ValidateMsgSeq(VDM_CMD.ENTER_MODE, VDM_CMD_Type.ACK, false, cnt, SOP_TYPE.SOP_1);
                                            // The Enter Mode pair for the same cnt is searched in
                                            // the full capture, and its sequence and timing
                                            // results go into TC6Res.
                                            if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(TC6Res, objHelper.m_StrmSrv.GetCCLineMsg, disc1, acr1, true, false, false))
                                            {
                                                objHelper.objHelper.ValidateResponseTime_VDMmsg(TC6Res, objHelper.m_StrmSrv.GetCCLineMsg, disc1, acr1, 25, -1);
                                                disc1 = new ValidateMsgSeq(VDM_CMD.ENTER_MODE, VDM_CMD_Type.REQ_CMD, true, cnt, SOP_TYPE.SOP_1);
                                                acr1 = new ValidateMsgSeq(VDM_CMD.ENTER_MODE, VDM_CMD_Type.ACK, false, cnt, SOP_TYPE.SOP_1);
                                                objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(TC6Res, objHelper.m_StrmSrv.GetCCLineMsg, disc1, acr1, true, false, false);
                                            }
                                        }
                                    }
                                }
                                IsTC4Executed = true;
                                IsTC5Executed = true;
                                IsTC6Executed = true;
                            }
                            else
                            {
                                // This branch runs when the SVID sequence check fails. TC3 passes
                                // if the header VDO value is 0 and fails if it is not.
                                if (discover_identity_req != null)
                                {
                                    if (vdmHeaderVDO.ParamValue == 0)
                                    {
                                        TC3Res.UpdateTestResult(TestResult.Pass);
                                    }
                                    else
                                    {
                                        TC3Res.UpdateTestResult(TestResult.Fail);
                                        TC3Res.UpdateTestDesc("DUT responded with Discover SVID NACK, but in Discover-ID ACK DUT " +
                                            "responded with modal opertaion supported", -1, false);
                                    }
                                }
                            }
                            IsTC3Executed = true;
                        }
                        IsTC2Executed = true;
                    }
                }
                // The remaining sub-results are added in order TC2 to TC6. The early return inside
                // the SVID branch adds TC2Res and TC3Res itself and never reaches this point.
                if (IsTC2Executed)
                    testInfo.TestResultObject.AddTest(TC2Res);
                if (IsTC3Executed)
                    testInfo.TestResultObject.AddTest(TC3Res);
                if (IsTC4Executed)
                    testInfo.TestResultObject.AddTest(TC4Res);
                if (IsTC5Executed)
                    testInfo.TestResultObject.AddTest(TC5Res);
                if (IsTC6Executed)
                    testInfo.TestResultObject.AddTest(TC6Res);
            }
            catch (Exception ex)
            {
                // After an exception, the streamer is stopped with 60000 as its argument and the
                // error is logged. Execution then falls through to the detach and Stop_Service
                // calls below.
                objHelper.m_StrmSrv.StopStreamer(60000, false);
                TestCaseResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "PD2_CTS_Factory_C1-> PT_3_6_1_CAB_PROT_DISCOV()" + ex);
            }
            CableTesterModeSimulate_Detach();
            objHelper.Stop_Service(testInfo.TestResultObject.TestName, true, testInfo, false, null);
            return TestCaseResult;
        }

        /// <summary>
        /// Finds the request described by initmsg on respmsg's SOP, then the response matched to
        /// it, and compares the response header's HDR_SPEC_REVISION field with specrev. Status
        /// becomes true only when they match. PDCtestRes and the error text record which step
        /// failed.
        /// </summary>
        public ReturnStatus Validate_VDM_Msgs(ValidateMsgSeq initmsg, ValidateMsgSeq respmsg, int specrev)
        {
            ReturnStatus ResValue = new ReturnStatus(false);
            try
            {
                PDMessage discover_identity_req = objHelper.objHelper.Get_VDM_Message(objHelper.m_StrmSrv.GetCCLineMsg, initmsg, respmsg.soptype);
                if (discover_identity_req != null)
                {
                    PDMessage discover_identity_resp = objHelper.objHelper.Get_VDM_Message(objHelper.m_StrmSrv.GetCCLineMsg, respmsg, respmsg.soptype, initmsg);
                    if (discover_identity_resp != null)
                    {
                        var headerDetails = UsbPDHelper.GetHeaderDetails(discover_identity_resp.Header, discover_identity_resp.sopType, discover_identity_resp.msgType);
                        var headerEle = headerDetails.GetPDOElement(PDOEnum.HDR_SPEC_REVISION);
                        // The error text shows both values plus one. A raw field of 2 against an
                        // expected 1 reads "Rev: 3" with "Expected: {2}".
                        if (headerEle.ParamValue != specrev)
                        {
                            ResValue.PDCtestRes = TestResult.Fail;
                            ResValue.UpdateError("DUT Sent response ACK with invalid Spec Revision," +
                                "{Rev: " + (headerEle.ParamValue + 1).ToString() + ", ,Expected: {" + (specrev + 1).ToString() + "}.");
                        }
                        else
                        {
                            ResValue.PDCtestRes = TestResult.Pass;
                            ResValue.Status = true;
                        }
                    }
                    else
                    {
                        ResValue.PDCtestRes = TestResult.Fail;
                        ResValue.UpdateError("DUT failed to respond ACK for Discover-ID message.");
                    }
                }
                else
                {
                    // A missing request is reported as not_captured, so it is told apart from the
                    // Fail recorded when the request is present but the ACK is not.
                    ResValue.PDCtestRes = TestResult.not_captured;
                    ResValue.UpdateError("Could not find Discover-ID message, please verify capture and re-run if required.");
                }
            }
            catch (Exception ex)
            {
                // An exception replaces ResValue with a new ReturnStatus(false), dropping any
                // result or error set before the throw.
                ResValue = new ReturnStatus(false);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "PD2_CTS_Factory_C1-> Validate_VDM_Msgs()" + ex);
            }
            return ResValue;
        }
        #endregion

        #region Test Case ID CABR3.CAB.PROT.CHUNK/CAB.PROT.CHUNK
        private void CABR3_CAB_PROT_CHUNK(TestCaseDetails testObj)
        {
            try
            {
                int SpecRevNum = 0;
                SpecRevision? SPR_Val = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PD_SPECIFICATION_REVISION);
                if (ModuleHelper.TryGetVIFElementStatus_New(SPR_Val, testObj.TestResultObject, USB_PD_Module_C2_Enums.PD_SPECIFICATION_REVISION, true))
                    SpecRevNum = (int)SPR_Val.Value;
                int Chunking_Implmented = 0;
                ChunkEnum? Chk_Val = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Chunking_Implemented);
                // IsChunkFound records whether Chunking_Implemented could be read. When it could
                // not, Chunking_Implmented stays 0.
                bool IsChunkFound = ModuleHelper.TryGetVIFElementStatus_New(Chk_Val, null, 0, true);
                if (IsChunkFound)
                    Chunking_Implmented = (int)Chk_Val.Value;

                // SpecRevNum 1 returns before the tester revision is changed, so this path needs
                // no restore.
                if (SpecRevNum == 1)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Not_Implemented);
                    testObj.TestResultObject.UpdateTestDesc("This test is Not applicable to Rev 2.0 DUT's", -1, false);
                    return;
                }
                // The tester is switched to revision value 2 and GoodCRC revision value 0 before
                // testObj.Reset(). The two early returns below restore them before leaving.
                DevPdCtrl.SetTesterMsgRevNum(2, true);
                DevPdCtrl.Configure_GoodCRC_SpecRev(0);
                testObj.Reset();
                if (!IsChunkFound)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Not_Implemented);
                    testObj.TestResultObject.UpdateTestDesc("Could not find Chunking Field in Vendor Info file, please upload" +
                        " Latest VI file and try", -1, false);
                    DevPdCtrl.SetTesterMsgRevNum(1, true);
                    DevPdCtrl.Configure_GoodCRC_SpecRev(1);
                    return;
                }
                // Only SpecRevNum 2 continues past this check. A value of 0, or any other value,
                // takes this return after the revisions are restored.
                if (SpecRevNum != 2)
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Not_Implemented);
                    testObj.TestResultObject.UpdateTestDesc("This test is not applicable for Rev2.0 DUT's", -1, false);
                    DevPdCtrl.SetTesterMsgRevNum(1, true);
                    DevPdCtrl.Configure_GoodCRC_SpecRev(1);
                    return;
                }
                // The service is started and the cable simulation attached, with a 100 ms pause,
                // only after all the applicability checks have passed.
                objHelper.Start_Service(testObj.DisplayName, null, false, false, false);
                CableTesterModeSimulate_Attach();
                System.Threading.Thread.Sleep(100);
                // The 264-byte buffer is four control bytes followed by 260 payload bytes.
                byte[] buffer = new byte[264];
                buffer[0] = 0x8A; // Rd chunking data buffer
                buffer[1] = 0xF1; // Wr chunking data buffer
                buffer[2] = 0x04; // Total number of packets X 0x0040 = 0x0400  bytes
                buffer[3] = 0x81; // Start a new chunking sequence
                byte val = 0;
                // Because val is a byte, the payload repeats 0 to 255. buffer[4] is 0, buffer[259]
                // is 255, buffer[260] is 0 again and buffer[263] is 3.
                for (int cnt = 0; cnt < 260; cnt++)
                {
                    buffer[cnt + 4] = val;
                    val++;
                    if (val == 0xFF + 1)
                        val = 0;
                }
                DevPdCtrl.IsTesterCommEn = false; //For Debug puropose
                FwMsgGrp AllMsgsGroup1 = new FwMsgGrp();
                AllMsgsGroup1.cfgType = FwMsgCfgType.Factory;
                // The first group entry uses the Default SOP. Its header and payload are copied
                // from DevPdCtrl.m_databuffer_PDC just after SetTesterMsgRevNum(2, true) is called
                // again.
                FwMsgCfg fwmsg1 = new FwMsgCfg(false, false, SOP_TYPE.Default, true);
                DevPdCtrl.SetTesterMsgRevNum(2, true);
                fwmsg1.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                AllMsgsGroup1.msgList.Add(fwmsg1);
                // The second entry uses SOP_1. ConfigExdMsgSettings receives 10 and the whole
                // buffer, but the entry's own bytes are only the first 30 bytes of buffer.
                FwMsgCfg fwmsg2 = new FwMsgCfg(true, true, SOP_TYPE.SOP_1, false);
                uint extMsgHeader = 10;
                DevPdCtrl.ConfigExdMsgSettings(extMsgHeader, buffer);
                // The 30 bytes copied are the four control bytes and payload values 0 to 25.
                byte[] SNADSCAP_req = new byte[30];
                for (int cnt = 0; cnt < 30; cnt++)
                {
                    SNADSCAP_req[cnt] = buffer[cnt];
                }
                fwmsg2.MsgHdrPld.AddRange(SNADSCAP_req);
                AllMsgsGroup1.msgList.Add(fwmsg2);
                DevPdCtrl.IsTesterCommEn = true; //For Debug puropose
                DevPdCtrl.ConfigGroupMsgs(AllMsgsGroup1, FwMsgGroupCategory.PdMsgNormal);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.Config_12_DRP_Rp_3A);
                // The wait is the group's total Tx/Rx time plus 6000 ms.
                objHelper.WaitFor(AllMsgsGroup1.GetTotalTime_TxRx() + 6000);
                bool IsExtdCaptured = false;
                PDMessage ExtdResp = null;
                // The loop finds a tester-sent SecurityRequest whose next message is an
                // ExtendedHeader, and takes the message after that as ExtdResp. With the request
                // at index 5 and the header at 6, ExtdResp is message 7. IsExtdCaptured is set by
                // any tester SecurityRequest, even when no ExtdResp follows, and scanning
                // continues until a full match is found.
                for (int cnt = 0; cnt < objHelper.m_StrmSrv.GetCCLineMsg.Count; cnt++)
                {
                    if (objHelper.m_StrmSrv.GetCCLineMsg[cnt].msgType == MsgType.SecurityRequest && objHelper.m_StrmSrv.GetCCLineMsg[cnt].IsTesterMsg)
                    {
                        IsExtdCaptured = true;
                        var cntadd = cnt + 1;
                        if (cntadd < objHelper.m_StrmSrv.GetCCLineMsg.Count)
                        {
                            if (objHelper.m_StrmSrv.GetCCLineMsg[cntadd].msgType == MsgType.ExtendedHeader)
                            {
                                int cntadd1 = cntadd + 1;
                                if (cntadd1 < objHelper.m_StrmSrv.GetCCLineMsg.Count)
                                {
                                    ExtdResp = objHelper.m_StrmSrv.GetCCLineMsg[cntadd1];
                                    break;
                                }
                            }
                        }
                    }
                }
                // validmsgsec describes the first tester SecurityRequest. The matching response
                // descriptor takes ExtdResp's own message type.
                ValidateMsgSeq validmsgsec = new ValidateMsgSeq(MsgType.SecurityRequest, true, 0, sectype: MsgTypeSec.MANUFACTURER_INFO_SNADSCAP);
                if (ExtdResp != null)
                {
                    ValidateMsgSeq validmsgsec1 = new ValidateMsgSeq(ExtdResp.msgType, false, 0, sectype: MsgTypeSec.MANUFACTURER_INFO_SNADSCAP);
                    if (objHelper.objHelper.ValidatePDmsg_VDMmsgSeq(testObj.TestResultObject, objHelper.m_StrmSrv.GetCCLineMsg, validmsgsec, validmsgsec1, false, false, false))
                    {
                        // When the reply after the extended header is a CHUNK_MSG, the test is
                        // marked Not_Implemented and no per-message checks run.
                        if (ExtdResp.msgType == MsgType.CHUNK_MSG)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Not_Implemented);
                        }
                        else
                        {
                            // Otherwise each SecurityRequest or SecurityResponse sent by the
                            // device is checked in capture order. msgCnt counts them and gives the
                            // index for the response descriptor.
                            int msgCnt = 0;
                            for (int cnt = 0; cnt < objHelper.m_StrmSrv.GetCCLineMsg.Count; cnt++)
                            {
                                if ((objHelper.m_StrmSrv.GetCCLineMsg[cnt].msgType == MsgType.SecurityRequest || objHelper.m_StrmSrv.GetCCLineMsg[cnt].msgType == MsgType.SecurityResponse)
                                    && objHelper.m_StrmSrv.GetCCLineMsg[cnt].IsTesterMsg == false)
                                {
                                    PDMessage resp = objHelper.m_StrmSrv.GetCCLineMsg[cnt];
                                    validmsgsec1 = new ValidateMsgSeq(ExtdResp.msgType, false, msgCnt, sectype: MsgTypeSec.MANUFACTURER_INFO_SNADSCAP);
                                    if (resp != null)
                                    {
                                        // Header and extended-header checks run only when the
                                        // response-time check, with limit 15, returns true for the
                                        // current request/response pair.
                                        if (objHelper.objHelper.ValidateResponseTime_Msgpck(testObj.TestResultObject, objHelper.m_StrmSrv.GetCCLineMsg, validmsgsec, validmsgsec1, 15, -1, false, 0, false))
                                        {
                                            objHelper.objHelper.Validate_MsgHeader(testObj.TestResultObject, resp, Port_Power_Role.Source_DFP, PD_PORT_Type.TypeC,
                                                true, false, true);
                                            // msgCnt + 1 is passed to the extended-header check,
                                            // so the first device message is checked with 1 and
                                            // the second with 2.
                                            objHelper.objHelper.Validate_ExtendedHeader(testObj.TestResultObject, resp, 1, Request_chk.REQ_NONE, msgCnt + 1, 0,
                                                true, false, -1);
                                        }
                                    }
                                    else
                                    {
                                        if (IsChunkFound && Chunking_Implmented != 1)
                                        {
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                            testObj.TestResultObject.UpdateTestDesc("Dut failed to Request all 10 chunks", -1, false);
                                        }
                                    }
                                    // After each device message, the request descriptor is rebuilt
                                    // with the next index and false as its second argument, unlike
                                    // the initial tester descriptor.
                                    msgCnt++;
                                    validmsgsec = new ValidateMsgSeq(MsgType.SecurityRequest, false, msgCnt,
                                        sectype: MsgTypeSec.MANUFACTURER_INFO_SNADSCAP);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without ExtdResp, the outcome is not_captured when no tester SecurityRequest
                    // was seen at all. Otherwise it is Fail when Chunking_Implemented was read as
                    // above 0, and Pass when it is 0 or was not found.
                    if (!IsExtdCaptured)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.not_captured);
                        testObj.TestResultObject.UpdateTestDesc("Could not able to capture the signal, please verify setup and try again", -1, false);
                    }
                    else
                    {
                        if (IsChunkFound && Chunking_Implmented > 0)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("DUT not responded for Chunk msg", -1, false);
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                            testObj.TestResultObject.UpdateTestDesc("DUT ignores chunk messages and VIF parameter Chunking_Implemented value is NO", -1, false);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged. Control then reaches the revision restore and
                // Stop_Service below.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "PD2_CTS_Factory_C2 : CABR3_CAB_PROT_CHUNK() -> " + ex);
            }
            // The tester and GoodCRC revisions are restored here on paths that got past the early
            // returns. The exception path also reaches this restore.
            DevPdCtrl.SetTesterMsgRevNum(1, true);
            DevPdCtrl.Configure_GoodCRC_SpecRev(1);
            // Every early return comes before Start_Service and the attach, so only runs that
            // started the service reach this detach and stop.
            CableTesterModeSimulate_Detach();
            objHelper.Stop_Service(testObj.TestResultObject.TestName, true, testObj, false, null);
        }
        #endregion
    }
}
