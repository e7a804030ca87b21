/*
 * Runs deterministic USB PD VDM tests in which the tester plays scripted Vendor Defined Messages
 * to a device acting as UFP, then checks what was captured on the CC line. The E13, E14 and E15
 * entry methods share one flow. First they bring up the link: a cable test fixture gets cable
 * tester mode and SOP', and any other device gets a simulated PD3 5 V source contract over SOP.
 * Next they record how many CC-line messages are already captured, have a Config method load and
 * play a transmit-only message group through objTester, and pass that starting index to a Validate
 * method, which searches objTstrComm's captured list and writes verdicts into the PDTestResult.
 * IsTesterCommEn is switched off while each group is assembled and switched back on before the
 * group is handed to the tester. The Test16 method does only setup and pattern playback, returning
 * the starting index and a proceed flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        /// <summary>
        /// Addresses the cable plug with SOP' on the cable fixture and the port partner with SOP
        /// otherwise, runs the E13 pattern and validation, and reports its outcome through
        /// testObj.TestResultObject.
        /// </summary>
        public bool TD_PD_VDMU_E13_Incorrect_SVID_Enter_Mode(TestCaseDetails testObj)
        {
            bool bResult = false;
            SOP_TYPE sopType = SOP_TYPE.NA;
            try
            {
                ReturnStatus rtnStatus = null;
                // iPrevInd starts at iPDCDelay but is replaced by the captured-message count
                // before any validation uses it; iStatVar is only passed through to
                // SimulatePDContract.
                int iStatVar = 1, iPrevInd = iPDCDelay;
                List<LSADC_Channel> chCCLines = new List<LSADC_Channel>();

                // The cable fixture branch negotiates no contract, so a successful status is built
                // by hand and the VDM steps always run after cable setup.
                if (UUTtype == USBPDDeviceType.C2C_Cable_Test_Fixture)
                {
                    sopType = SOP_TYPE.SOP_P;
                    objTester.PrepareCableTesterMode(m_dVConn);
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable, false, false, false);
                    Config_Cable_PreRequisites();
                    rtnStatus = new ReturnStatus(true);
                    rtnStatus.Status = true;
                }
                else
                {
                    sopType = SOP_TYPE.SOP;
                    // Outside the fixture, the tester simulates a PD3 5 V source contract using
                    // m_RpValue, and the returned Status decides whether the VDM pattern is played
                    // at all.
                    rtnStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.PD3_AD_SRC_5V, m_RpValue,
                        null, new Configure_PDC(), testObj.DisplayName, false, chCCLines, true, iStatVar);
                }

                if (rtnStatus.Status)
                {
                    //Multi step VDM- Enter Mode : UFP
                    iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    // The count read just before this call marks where pattern traffic begins, so
                    // the validator can skip messages captured during contract setup.
                    Config_VDM_UFP_E13(sopType);
                    Validate_TD_PD_VDMU_E13_Incorrect_SVID_Enter_Mode(testObj.TestResultObject, iPrevInd, sopType);
                }
                else
                {
                    // When the contract fails, its own result and error text become the test
                    // verdict, and no VDM is sent.
                    testObj.TestResultObject.UpdateTestResult(rtnStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(rtnStatus.GetError());
                }
            }
            catch (Exception exp)
            {
                bResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General1, "DeterministicTestEngine->TD_PD_VDMU_E10_Incorrect_SVID_Discover_Identity() " + exp);
            }
            // Sits outside the try block, so the stream service is stopped even when setup or
            // validation throws.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return bResult;
        }

        /// <summary>
        /// Builds a transmit-only group of two messages with the same header and one payload word
        /// each, 0xFF008001 then 0xFF008105, plays it in pattern-player mode and checks that
        /// captured traffic changed. On an exception it re-enables tester communication and returns
        /// an empty group, not a partly built one.
        /// </summary>
        public FwMsgGrp Config_VDM_UFP_E14(SOP_TYPE soptype)
        {
            FwMsgGrp fwMsgGrpTmp = new FwMsgGrp();
            try
            {
                // Tester communication stays off while the messages are assembled and is turned
                // back on before the group is passed to ConfigGroupMsgs; the catch block restores
                // it too, so a failure cannot leave it disabled.
                objTester.IsTesterCommEn = false;

                fwMsgGrpTmp.cfgType = FwMsgCfgType.TxOnly;
                FwMsgCfg fwCfg = new FwMsgCfg(true, true, soptype);
                fwCfg.UpdateHeader(0x104F, 1, 1, false);
                fwCfg.UpdatePayload(new List<uint>() { 0xFF008001 });
                fwMsgGrpTmp.msgList.Add(fwCfg);
                FwMsgCfg fwCfg1 = new FwMsgCfg(true, true, soptype);
                fwCfg1.UpdateHeader(0x104F, 1, 1, false);
                fwCfg1.UpdatePayload(new List<uint>() { 0xFF008105 });
                fwMsgGrpTmp.msgList.Add(fwCfg1);
                objTester.IsTesterCommEn = true;

                objTester.ConfigGroupMsgs(fwMsgGrpTmp, FwMsgGroupCategory.TestPattern);
                objTester.SetControllerConfiguration(ControllerConfigEnum.PatternPlayer);
                // Waits for the group's total transmit/receive time so the whole pattern has
                // finished before the message count is checked.
                objTstrComm.WaitFor(fwMsgGrpTmp.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(1);
            }
            catch (Exception exp)
            {
                objTester.IsTesterCommEn = true;
                fwMsgGrpTmp = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General1, "DeterministicTestEngine->Config_VDM_UFP_E10_E14() " + exp);
            }
            return fwMsgGrpTmp;
        }

        /// <summary>
        /// Works in two stages. It first looks for the tester's Discover Identity request after
        /// iPrevInd and the device's reply to it. It then looks for the Exit Mode request and
        /// grades the reply: ACK fails, NAK is checked for SVID and object position, and no reply
        /// at all passes.
        /// </summary>
        public void Validate_TD_PD_VDMU_E14_Incorrect_SVID_Exit_Mode(PDTestResult testObj, int iPrevInd, SOP_TYPE sopType)
        {
            try
            {
                VDM_CMD vdmCmd = VDM_CMD.DiscoverID;
                ValidateMsgSeq valMsgSeq1 = new ValidateMsgSeq(vdmCmd, VDM_CMD_Type.InitiatorREQ, true, 0, sopType, 0, MsgType.PROT_GOODCRC);

                List<PDMessage> lstPDMessages = objTstrComm.m_StrmSrv.GetCCLineMsg;
                // Searches from iPrevInd, so only messages captured after the pattern started are
                // considered.
                PDMessage pdMsgVdm = null, pdMsgVdmRes1 = objHelperclass.Get_VDM_Message(lstPDMessages, valMsgSeq1, sopType, null, iPrevInd);
                int iNewInd = 0;
                if (pdMsgVdmRes1 != null)
                {
                    testObj.MapPacketDetails(pdMsgVdmRes1, testObj);
                    // Searches for the reply from the message just after the request, and reports
                    // the index where the search stopped through iNewInd.
                    pdMsgVdm = objHelperclass.GetPDMsgResponseFromList(lstPDMessages, pdMsgVdmRes1.MsgInd + 1, valMsgSeq1, out iNewInd);

                    if (pdMsgVdm == null)
                    {
                        // When the helper returns -1 as the index, the request is treated as never
                        // acknowledged with GoodCRC and reported as Fail; any other index with no
                        // reply becomes NoResponse. Both cases end validation.
                        if (iNewInd == -1)
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("DUT didnot respond with goodCRC for VDM");
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.NoResponse);
                            testObj.UpdateTestDesc("No response for Discover ID");
                        }
                        return;
                    }
                }
                else
                {
                    // There is no return here, so the Exit Mode check below still runs after the
                    // Discover Identity request is missing.
                    testObj.UpdateTestResult(TestResult.NAK);
                    testObj.UpdateTestDesc("Tester failed to initiate Discover mode");
                }

                //Validate Exit Mode
                vdmCmd = VDM_CMD.ExitMode;
                valMsgSeq1 = new ValidateMsgSeq(vdmCmd, VDM_CMD_Type.InitiatorREQ, true, 0, sopType, 0, MsgType.PROT_GOODCRC);
                // This search starts at index 0, not iPrevInd, so an Exit Mode request anywhere in
                // the captured list can match.
                pdMsgVdmRes1 = objHelperclass.Get_VDM_Message(lstPDMessages, valMsgSeq1, sopType, null, 0);
                iNewInd = 0;
                if (pdMsgVdmRes1 != null)
                {
                    testObj.MapPacketDetails(pdMsgVdmRes1, testObj);
                    pdMsgVdm = objHelperclass.GetPDMsgResponseFromList(lstPDMessages, pdMsgVdmRes1.MsgInd + 1, valMsgSeq1, out iNewInd);

                    if (pdMsgVdm != null)
                    {
                        testObj.MapPacketDetails(pdMsgVdm, testObj);
                        // An ACK to Exit Mode is graded Fail.
                        if (pdMsgVdm.vdmCmd == vdmCmd && pdMsgVdm.vdmCmdType == VDM_CMD_Type.ACK)
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("DUT responded with ACK for Exit mode");
                        }
                        else if (pdMsgVdm.vdmCmd == vdmCmd && pdMsgVdm.vdmCmdType == VDM_CMD_Type.NAK)
                        {
                            // On a NAK, the SVID and object-position fields are read from the
                            // first data object of the reply.
                            PDOData pdMsg = pdMsgVdm.PdoList[0];
                            PDOElement pdElem = pdMsg.GetPDOElement(PDOEnum.SVID, "");
                            PDOElement pdElemDOP = pdMsg.GetPDOElement(PDOEnum.ObjPos, "");

                            uint uiParamVal = pdElem.ParamValue;
                            // The combined mask equals 0xFFFF and keeps the low 16 bits. For
                            // example, a ParamValue of 0x1FF00 becomes 0xFF00 and passes.
                            uint uiSVID = (uiParamVal & (0x00FF | 0xFF00));
                            if (uiSVID == 0xFF00)
                                testObj.UpdateTestResult(TestResult.Pass);
                            else
                            {
                                testObj.UpdateTestResult(TestResult.Fail);
                                testObj.UpdateTestDesc("DUT replied with SVID : " + uiSVID + ". Expected : 0xEEEE");
                            }
                            // The object-position check runs even after an SVID failure, and its
                            // result update comes after the SVID one; only a position of 1 passes.
                            if (pdElemDOP.ParamValue == 1)
                                testObj.UpdateTestResult(TestResult.Pass);
                            else
                            {
                                testObj.UpdateTestResult(TestResult.Fail);
                                testObj.UpdateTestDesc("Mismatch in Object position");
                            }
                        }
                    }
                    else
                    {
                        // No reply to the Exit Mode request counts as Pass.
                        testObj.UpdateTestResult(TestResult.Pass);
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.NAK);
                    testObj.UpdateTestDesc("Tester failed to initiate Exit mode");
                }

            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General1, "DeterministicTestEngine->Validate_TD_PD_VDMU_E10_Incorrect_SVID_Discover_Identity() " + exp);
            }
        }

        /// <summary>
        /// Same setup and flow as the E13 method, using the E14 pattern and the Exit Mode
        /// validation.
        /// </summary>
        public bool TD_PD_VDMU_E14_Incorrect_SVID_Exit_Mode(TestCaseDetails testObj)
        {
            bool bResult = false;
            SOP_TYPE sopType = SOP_TYPE.NA;
            try
            {
                ReturnStatus rtnStatus = null;
                int iStatVar = 1, iPrevInd = iPDCDelay;
                List<LSADC_Channel> chCCLines = new List<LSADC_Channel>();


                if (UUTtype == USBPDDeviceType.C2C_Cable_Test_Fixture)
                {
                    sopType = SOP_TYPE.SOP_P;
                    objTester.PrepareCableTesterMode(m_dVConn);
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable, false, false, false);
                    Config_Cable_PreRequisites();
                    rtnStatus = new ReturnStatus(true);
                    rtnStatus.Status = true;
                }
                else
                {
                    sopType = SOP_TYPE.SOP;
                    rtnStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.PD3_AD_SRC_5V,
                        m_RpValue, null, new Configure_PDC(), testObj.DisplayName, false, chCCLines, true, iStatVar);
                }

                if (rtnStatus.Status)
                {
                    //Multi step VDM- Enter Mode : UFP
                    iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    Config_VDM_UFP_E14(sopType);
                    Validate_TD_PD_VDMU_E14_Incorrect_SVID_Exit_Mode(testObj.TestResultObject, iPrevInd, sopType);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(rtnStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(rtnStatus.GetError());
                }
            }
            catch (Exception exp)
            {
                bResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General1, "DeterministicTestEngine->TD_PD_VDMU_E10_Incorrect_SVID_Discover_Identity() " + exp);
            }
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return bResult;
        }

        /// <summary>
        /// Builds the same two-message transmit-only pattern as E14 but with 0xFF008002 as the
        /// second payload. Communication is disabled before the try and re-enabled after the catch,
        /// so it is restored on every path; after an exception the partly built group is returned.
        /// </summary>
        public FwMsgGrp Config_VDM_UFP_E15(SOP_TYPE soptype)
        {
            objTester.IsTesterCommEn = false;
            FwMsgGrp fwMsgGrpTmp = new FwMsgGrp();
            try
            {
                fwMsgGrpTmp.cfgType = FwMsgCfgType.TxOnly;
                FwMsgCfg fwCfg = new FwMsgCfg(true, true, soptype);
                fwCfg.UpdateHeader(0x104F, 1, 1, false);
                fwCfg.UpdatePayload(new List<uint>() { 0xFF008001 });
                fwMsgGrpTmp.msgList.Add(fwCfg);
                FwMsgCfg fwCfg1 = new FwMsgCfg(true, true, soptype);
                fwCfg1.UpdateHeader(0x104F, 1, 1, false);
                fwCfg1.UpdatePayload(new List<uint>() { 0xFF008002 });
                fwMsgGrpTmp.msgList.Add(fwCfg1);
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(fwMsgGrpTmp, FwMsgGroupCategory.TestPattern);
                objTester.SetControllerConfiguration(ControllerConfigEnum.PatternPlayer);
                objTstrComm.WaitFor(fwMsgGrpTmp.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(1);
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General1, "DeterministicTestEngine->Config_VDM_UFP_E15() " + exp);
            }
            objTester.IsTesterCommEn = true;

            return fwMsgGrpTmp;
        }

        /// <summary>
        /// Checks a chain of VDM exchanges. It first looks at Discover Identity, whose ACK decides
        /// whether later replies must be ACK or NAK. It then checks Discover SVIDs, plays Discover
        /// Mode requests for every reported SVID, and for each SVID plays Enter Mode and Exit Mode
        /// requests that must be NAKed.
        /// </summary>
        public void Validate_TD_PD_VDMU_E15_Applicability(PDTestResult testObj, int iPrevInd, SOP_TYPE sopType)
        {
            try
            {
                ValidateMsgSeq valMsgSeq = null; PDMessage pdMsgVdmHeader = null, pdMsgVdmRes = null;
                List<PDMessage> lstPDMessages = objTstrComm.m_StrmSrv.GetCCLineMsg;
                int iNewInd = 0;
                //Discover Identity.
                valMsgSeq = new ValidateMsgSeq(VDM_CMD.DiscoverID, VDM_CMD_Type.InitiatorREQ, true, 0, sopType, 0, MsgType.PD_VDM);
                // Looks for the Discover Identity request itself as a VDM message, starting from
                // iPrevInd.
                pdMsgVdmHeader = objHelperclass.GetPDMsgFromList(lstPDMessages, valMsgSeq, iPrevInd);

                if (pdMsgVdmHeader != null)
                {
                    testObj.MapPacketDetails(pdMsgVdmHeader, testObj);
                    pdMsgVdmRes = objHelperclass.GetPDMsgResponseFromList(lstPDMessages, pdMsgVdmHeader.MsgInd + 1, valMsgSeq, out iNewInd);

                    if (pdMsgVdmRes != null)
                    {
                        testObj.MapPacketDetails(pdMsgVdmRes, testObj);
                        // A cable fixture must ACK Discover Identity, while any other device
                        // passes with either ACK or NAK.
                        if (UUTtype == USBPDDeviceType.C2C_Cable_Test_Fixture)
                        {
                            if (pdMsgVdmRes.vdmCmd == VDM_CMD.DiscoverID && pdMsgVdmRes.vdmCmdType == VDM_CMD_Type.ACK)
                                testObj.UpdateTestResult(TestResult.Pass);
                            else
                            {
                                testObj.UpdateTestResult(TestResult.Fail);
                                testObj.UpdateTestDesc("DUT responded with NAK for Discover ID");
                            }
                        }
                        else
                        {
                            if ((pdMsgVdmRes.vdmCmd == VDM_CMD.DiscoverID && pdMsgVdmRes.vdmCmdType == VDM_CMD_Type.NAK)
                                ||
                                (pdMsgVdmRes.vdmCmd == VDM_CMD.DiscoverID && pdMsgVdmRes.vdmCmdType == VDM_CMD_Type.ACK))
                                testObj.UpdateTestResult(TestResult.Pass);
                            else
                            {
                                testObj.UpdateTestResult(TestResult.Fail);
                                testObj.UpdateTestDesc("Unexpected response from DUT for Discover ID");
                            }
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.NoResponse);
                        testObj.UpdateTestDesc("DUT did not responded for Discover ID");
                        // A missing reply ends validation; a missing request, below, only records
                        // NAK and continues.
                        return;
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.NAK);
                    testObj.UpdateTestDesc("Tester failed to send Discover ID");
                }

                //Discover SVID.
                bool bDiscoverID_SUCC = false;
                // Looks for a Discover Identity ACK from iPrevInd. Its BITS0_2 field equal to 1
                // marks identity discovery as successful.
                valMsgSeq = new ValidateMsgSeq(VDM_CMD.DiscoverID, VDM_CMD_Type.ACK, false, 0, sopType, 0, MsgType.PD_VDM);
                pdMsgVdmHeader = objHelperclass.Get_VDM_Message(lstPDMessages, valMsgSeq, sopType, null, iPrevInd);
                if (pdMsgVdmHeader != null)
                {
                    testObj.MapPacketDetails(pdMsgVdmHeader, testObj);
                    PDOElement reqDeviceCapabilityType = null;
                    UsbPDHelper.TryGetPayloadMsgElement(pdMsgVdmHeader.PdoList, PDOEnum.BITS0_2, out reqDeviceCapabilityType);
                    if (reqDeviceCapabilityType.ParamValue == 1)
                        bDiscoverID_SUCC = true;
                }
                ValidateMsgSeq valMsgSeq2 = new ValidateMsgSeq(VDM_CMD.DiscoverSVID, VDM_CMD_Type.InitiatorREQ, true, 0, sopType, 0, MsgType.PROT_GOODCRC);
                ValidateMsgSeq valMsgSeq3 = new ValidateMsgSeq(VDM_CMD.DiscoverSVID, VDM_CMD_Type.ACK, false, 0, sopType, 0, MsgType.PROT_GOODCRC);
                // Without a successful identity ACK, the Discover SVIDs reply, and later the
                // Discover Mode replies, are expected to be NAK rather than ACK.
                if (!bDiscoverID_SUCC)
                    valMsgSeq3 = new ValidateMsgSeq(VDM_CMD.DiscoverSVID, VDM_CMD_Type.NAK, false, 0, sopType, 0, MsgType.PROT_GOODCRC);
                if (objHelperclass.ValidatePDmsg_VDMmsgSeq(testObj, lstPDMessages, valMsgSeq2, valMsgSeq3, true))
                {
                    // Fetches the matched Discover SVIDs reply, searching from index 0, to read
                    // the SVID list from it.
                    pdMsgVdmRes = objHelperclass.Get_VDM_Message(lstPDMessages, valMsgSeq3, sopType, null, 0);

                    List<uint> lstSVIDs = new List<uint>();
                    if (pdMsgVdmRes != null)
                    {
                        testObj.MapPacketDetails(pdMsgVdmRes, testObj);
                        lstSVIDs = GetSVIDList(pdMsgVdmRes);
                    }
                    // An empty list gets 0xFF00 added, so the Discover Mode and Enter/Exit steps
                    // still run once.
                    if (lstSVIDs.Count == 0)
                        lstSVIDs.Add(0xFF00);
                    //Send proper request for every SVID supported by DUT.
                    FwMsgGrp txfwMsgGrpTmp = Configure_Mode(lstSVIDs, sopType, 1, false, false, true);
                    // The group from Configure_Mode is built from lstSVIDs, loaded and played like
                    // the single-step patterns, then capture is checked with
                    // VerifyChangeInMsgCount(2, 250, 0).
                    objTester.ConfigGroupMsgs(txfwMsgGrpTmp, FwMsgGroupCategory.TestPattern);
                    objTester.SetControllerConfiguration(ControllerConfigEnum.PatternPlayer);
                    objTstrComm.WaitFor(txfwMsgGrpTmp.GetTotalTime_TxRx());
                    objTstrComm.VerifyChangeInMsgCount(2, 250, 0);

                    // iSVIDInd is handed to ValidateMsgSeq as the position of the request and
                    // reply to match for this SVID.
                    for (int iSVIDInd = 0; iSVIDInd < lstSVIDs.Count; iSVIDInd++)//The function calls w.r.t all SVID supported by DUT
                    {
                        valMsgSeq2 =
                            new ValidateMsgSeq(VDM_CMD.DiscoverMode, VDM_CMD_Type.InitiatorREQ, true, iSVIDInd, sopType, 0, MsgType.PROT_GOODCRC);
                        valMsgSeq3 =
                            new ValidateMsgSeq(VDM_CMD.DiscoverMode, VDM_CMD_Type.ACK, false, iSVIDInd, sopType, 0, MsgType.PROT_GOODCRC);
                        if (!bDiscoverID_SUCC)
                            valMsgSeq3 = new ValidateMsgSeq(VDM_CMD.DiscoverMode, VDM_CMD_Type.NAK, false, iSVIDInd, sopType, 0, MsgType.PROT_GOODCRC);
                        if (objHelperclass.ValidatePDmsg_VDMmsgSeq(testObj, lstPDMessages, valMsgSeq2, valMsgSeq3, true))
                        {
                            PDMessage pdMsgVdmRes1 = objHelperclass.Get_VDM_Message(lstPDMessages, valMsgSeq3, sopType, null, iPrevInd);
                            if (pdMsgVdmRes1 != null)
                            {
                                testObj.MapPacketDetails(pdMsgVdmRes1, testObj);
                                // Moves the search start to this reply, so the next SVID's
                                // Discover Mode reply is searched for from here on.
                                iPrevInd = pdMsgVdmRes1.MsgInd;

                                // The repeat count argument is 6, and the reply's data-object
                                // count minus one is passed as well. The same difference sets the
                                // loop length below.
                                txfwMsgGrpTmp = Configure_Enter_Exit_Mode(6, lstSVIDs[iSVIDInd], 1, true, false, pdMsgVdmRes1.PdoList.Count - 1,
                                    false, true);
                                objTester.ConfigGroupMsgs(txfwMsgGrpTmp, FwMsgGroupCategory.TestPattern);
                                objTester.SetControllerConfiguration(ControllerConfigEnum.PatternPlayer);
                                objTstrComm.WaitFor(txfwMsgGrpTmp.GetTotalTime_TxRx());
                                objTstrComm.VerifyChangeInMsgCount(1, 250, 2);

                                // Runs 6 minus (PdoList.Count - 1) times. For a reply with 3 data
                                // objects, that is 6 - 2 = 4 passes, with iRepeat from 0 to 3.
                                for (int iRepeat = 0; iRepeat < 6 - (pdMsgVdmRes1.PdoList.Count - 1); iRepeat++)
                                {
                                    valMsgSeq2 = new ValidateMsgSeq(VDM_CMD.EnterMode, VDM_CMD_Type.InitiatorREQ, true, iRepeat, sopType, 0, MsgType.PROT_GOODCRC);
                                    valMsgSeq3 = new ValidateMsgSeq(VDM_CMD.EnterMode, VDM_CMD_Type.NAK, false, iRepeat, sopType, 0, MsgType.PROT_GOODCRC);

                                    // Exit Mode is validated only after the matching Enter Mode
                                    // request drew a NAK, and Pass is recorded only when both
                                    // exchanges validate.
                                    if (objHelperclass.ValidatePDmsg_VDMmsgSeq(testObj, lstPDMessages, valMsgSeq2, valMsgSeq3, true))
                                    {
                                        valMsgSeq2 = new ValidateMsgSeq(VDM_CMD.ExitMode, VDM_CMD_Type.InitiatorREQ, true, iRepeat, sopType, 0, MsgType.PROT_GOODCRC);
                                        valMsgSeq3 = new ValidateMsgSeq(VDM_CMD.ExitMode, VDM_CMD_Type.NAK, false, iRepeat, sopType, 0, MsgType.PROT_GOODCRC);
                                        if (objHelperclass.ValidatePDmsg_VDMmsgSeq(testObj, lstPDMessages, valMsgSeq2, valMsgSeq3, true))
                                        { testObj.UpdateTestResult(TestResult.Pass); }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General1, "DeterministicTestEngine->Validate_TD_PD_VDMU_E15_Applicability() " + exp); }
        }

        /// <summary>
        /// Same setup shape as E13 and E14, with the E15 pattern and applicability validation. Here
        /// iPDCDelay, held in iPrevInd, is the last argument to SimulatePDContract.
        /// </summary>
        public bool TD_PD_VDMU_E15_Applicability(TestCaseDetails testObj)
        {
            bool bResult = false;
            try
            {
                PDTestResult DiscID = new PDTestResult(testObj.DisplayName + " -DiscId", 0);
                PDTestResult DiscSVId = new PDTestResult(testObj.DisplayName + " -DiscSVId", 0);
                PDTestResult DiscMode = new PDTestResult(testObj.DisplayName + " -DiscMode", 0);
                PDTestResult DiscEnterMode = new PDTestResult(testObj.DisplayName + " -DiscEnterMode", 0);
                PDTestResult DiscExitMode = new PDTestResult(testObj.DisplayName + " -DiscExitMode", 0);

                SOP_TYPE sopType = SOP_TYPE.NA;
                ReturnStatus rtnStatus = null;
                int iPrevInd = iPDCDelay;
                List<LSADC_Channel> chCCLines = new List<LSADC_Channel>();

                if (UUTtype == USBPDDeviceType.C2C_Cable_Test_Fixture)
                {
                    sopType = SOP_TYPE.SOP_P;
                    objTester.PrepareCableTesterMode(m_dVConn);
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable, false, false, false);
                    Config_Cable_PreRequisites();
                    rtnStatus = new ReturnStatus(true);
                    rtnStatus.Status = true;
                }
                else
                {
                    sopType = SOP_TYPE.SOP;
                    rtnStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.PD3_AD_SRC_5V, m_RpValue,
                        null, new Configure_PDC(), testObj.DisplayName, false, chCCLines, true, iPrevInd);
                }

                // The starting index is read before the status check, so it is taken whether or
                // not the contract succeeded.
                iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                if (rtnStatus.Status)
                {
                    //Multi step VDM- Enter Mode : UFP
                    Config_VDM_UFP_E15(sopType);
                    Validate_TD_PD_VDMU_E15_Applicability(testObj.TestResultObject, iPrevInd, sopType);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(rtnStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(rtnStatus.GetError());
                }
            }
            catch (Exception exp)
            {
                bResult = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General1, "DeterministicTestEngine->TD_PD_VDMU_E15_Applicability() " + exp);
            }
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return bResult;
        }

        /// <summary>
        /// Sets up the link, disables the GoodCRC delay through the tester and plays the E16
        /// pattern, without validating anything here. It returns the captured-message count taken
        /// before the pattern, or 0 when setup fails or throws. bProceed becomes true only on the
        /// cable fixture path or a successful contract.
        /// </summary>
        int Exe_TD_VDM_UFP_Test16(TestCaseDetails testObj, ref bool bProceed)
        {
            int iPrevInd = 0;
            FwMsgGrp fwMsgGrpTmp = new FwMsgGrp();
            try
            {
                SOP_TYPE soptype = SOP_TYPE.SOP;
                if (UUTtype == USBPDDeviceType.C2C_Cable_Test_Fixture)
                    soptype = SOP_TYPE.SOP_P;

                ReturnStatus rtnStatus = null;
                int iDelay = iPDCDelay;
                List<LSADC_Channel> chCCLines = new List<LSADC_Channel>();

                if (UUTtype == USBPDDeviceType.C2C_Cable_Test_Fixture)
                {
                    objTester.PrepareCableTesterMode(m_dVConn);
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable, false, false, false);
                    Config_Cable_PreRequisites();
                    // Both branches enable tester communication and call
                    // GoodCRCDelay_Disable_Register_API after setup, before the pattern is
                    // configured.
                    objTester.IsTesterCommEn = true;
                    objTester.GoodCRCDelay_Disable_Register_API();
                    rtnStatus = new ReturnStatus(true);
                    rtnStatus.Status = true;
                    bProceed = true;
                }
                else
                {
                    rtnStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.PD3_AD_SRC_5V, m_RpValue, null, new Configure_PDC(), testObj.DisplayName, false, chCCLines, true, iDelay);
                    objTester.IsTesterCommEn = true;
                    objTester.GoodCRCDelay_Disable_Register_API();
                }
                if (rtnStatus.Status)
                {
                    bProceed = true;
                    iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    // The count is taken right before the pattern is configured and played, so it
                    // marks where E16 traffic starts in the capture.
                    fwMsgGrpTmp = Config_VDM_UFP_E16(soptype);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(rtnStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(rtnStatus.GetError());
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General1, "DeterministicTestEngine-> Exe_TD_VDM_UFP_Tests8_9()" + exp);
                return iPrevInd;
            }
            return iPrevInd;
        }

        /// <summary>
        /// Switches the controller to ADDC_SNK_DRP_5V while communication is enabled, then disables
        /// communication to build a group. The group holds two pairs, each a message with payload
        /// 0xFF008001 followed by an interruption packet, and then two messages with payload
        /// 0xFF008002. Each payload message has TxTimer set to 200.
        /// </summary>
        public FwMsgGrp Config_VDM_UFP_E16(SOP_TYPE soptype)
        {
            //disable C2 chip for configuring Tester
            objTester.IsTesterCommEn = true;
            objTester.SetControllerConfiguration(ControllerConfigEnum.ADDC_SNK_DRP_5V);
            objTester.IsTesterCommEn = false;
            FwMsgGrp fwMsgGrpTmp = new FwMsgGrp();
            try
            {
                fwMsgGrpTmp.cfgType = FwMsgCfgType.TxOnly;

                FwMsgCfg fwCfg = new FwMsgCfg(false, false, soptype);
                fwCfg.TxTimer = 200;
                fwCfg.UpdateHeader(0x104F, 1, 1, false);
                fwCfg.UpdatePayload(new List<uint>() { 0xFF008001 });
                fwMsgGrpTmp.msgList.Add(fwCfg);
                // Each interruption packet is a raw message on SOP, whatever soptype is, filled
                // from the tester's PDC data buffer.
                FwMsgCfg fwCfg1 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // Called before each copy, so each interruption packet takes the buffer contents
                // as they stand right after this configuration call.
                objTester.Config_InterFrameGap_PktInterruption_PD();
                fwCfg1.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                fwMsgGrpTmp.msgList.Add(fwCfg1);

                fwCfg = new FwMsgCfg(false, false, soptype);
                fwCfg.TxTimer = 200;
                fwCfg.UpdateHeader(0x104F, 1, 1, false);
                fwCfg.UpdatePayload(new List<uint>() { 0xFF008001 });
                fwMsgGrpTmp.msgList.Add(fwCfg);
                fwCfg1 = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                objTester.Config_InterFrameGap_PktInterruption_PD();
                fwCfg1.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                fwMsgGrpTmp.msgList.Add(fwCfg1);

                FwMsgCfg fwCfg2 = new FwMsgCfg(false, false, soptype);
                fwCfg2.TxTimer = 200;
                fwCfg2.UpdateHeader(0x104F, 1, 1, false);
                fwCfg2.UpdatePayload(new List<uint>() { 0xFF008002 });
                fwMsgGrpTmp.msgList.Add(fwCfg2);

                fwCfg2 = new FwMsgCfg(false, false, soptype);
                fwCfg2.TxTimer = 200;
                fwCfg2.UpdateHeader(0x104F, 1, 1, false);
                fwCfg2.UpdatePayload(new List<uint>() { 0xFF008002 });
                fwMsgGrpTmp.msgList.Add(fwCfg2);

                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(fwMsgGrpTmp, FwMsgGroupCategory.TestPattern);
                objTester.SetControllerConfiguration(ControllerConfigEnum.PatternPlayer);
                objTstrComm.WaitFor(fwMsgGrpTmp.GetTotalTime_TxRx());
                // The playback check here passes 250 and 2 along with the expected change of 1, as
                // the E15 Enter/Exit step does.
                objTstrComm.VerifyChangeInMsgCount(1, 250, 2);
            }
            catch (Exception exp)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General1, "DeterministicTestEngine->Config_VDM_UFP_E16() " + exp); }
            // Runs after the try/catch, so communication is re-enabled even when building or
            // playing the group throws.
            objTester.IsTesterCommEn = true;
            return fwMsgGrpTmp;
        }
    }
}
