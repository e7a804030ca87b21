/*
 * Runs the Discover SVID test. For a port under test, the tester first makes a PD contract as UFP.
 * For a cable emulator, it puts the tester in cable mode and uses SOP' addressing. After the
 * identity step is configured, the captured CC-line messages are searched for the tester's
 * Discover SVID request and the next matching reply from the device. That reply is graded against
 * Vendor Info File fields. TD_PD_VNDI_E2_VDM_SVIDs drives the setup, the VIF-loaded check and
 * service start and stop, and hands cable emulators to Validate_TD_PD_VNDI_E2_VDM_SVIDs_Cable for
 * grading. Both methods read the shared objTstrComm capture, UUTtype, objHelperclass and the
 * ModuleHelper VIF model.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using NorveVo;
using BeltaRex;
using SelvaDex;
using TestCaseHelper;
using System.Windows;


namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        /// <summary>
        /// Grades a cable's Discover SVID reply from messages already captured. It writes only into
        /// testObj and stops no service, so the caller must stop the service afterwards. A NAK is
        /// graded on V_RESPONDS_TO_DISCOV_SOP_P1, and an ACK on its count of nonzero SVIDs against
        /// the VIF SVID list and the DP_ALT_SVID_MIN and DP_ALT_SVID_MAX range. Any exception is
        /// logged and swallowed, leaving whatever result had been written before it.
        /// </summary>
        public void Validate_TD_PD_VNDI_E2_VDM_SVIDs_Cable(PDTestResult testObj, int iPrevInd)
        {
            try
            {
                ValidateMsgSeq ExpVDMCmd = null, ExpVDMRevMsgCmd = null;
                // Plain SOP is the default, and only a cable emulator is addressed with SOP', so
                // the searches below match the packet type the cable answers on.
                SOP_TYPE sop_type = SOP_TYPE.SOP;
                if (UUTtype == USBPDDeviceType.CABLE_EMULATOR)
                    sop_type = SOP_TYPE.SOPp;
                ExpVDMCmd = new ValidateMsgSeq(VDM_CMD.DiscoverSVID, VDM_CMD_Type.Init, true, 0, sop_type);
                ExpVDMRevMsgCmd = new ValidateMsgSeq(VDM_CMD.DiscoverSVID, VDM_CMD_Type.ACK, false, 0, sop_type);
                PDMessage RevTstrVDMMsg = null;
                var objMessages = objTstrComm.m_StrmSrv.GetCCLineMsg;
                int iMsgInd;
                // Looks for the tester's own Discover SVID Init request in the capture. A null
                // result means the exchange never began, which is graded Blocked rather than Fail.
                RevTstrVDMMsg = objHelperclass.Get_VDM_Message(objMessages, ExpVDMCmd, sop_type);
                if (RevTstrVDMMsg != null)
                {
                    testObj.MapPacketDetails(RevTstrVDMMsg, testObj, null);
                    // The search for the reply starts one past the request's MsgInd, so only
                    // messages captured after the request can match. The out parameter receives
                    // the index of the matched message.
                    PDMessage RevPartnerVDMMsg = objHelperclass.GetPDMsgResponseFromList(objMessages, RevTstrVDMMsg.MsgInd + 1, ExpVDMCmd, out iMsgInd, true, true);
                    if (RevPartnerVDMMsg != null)
                    {

                        testObj.MapPacketDetails(RevPartnerVDMMsg, testObj, null);
                        // Only a reply that is itself a Discover SVID is graded as NAK or ACK. Any
                        // other message found here falls to the Unexpected response branch.
                        if (RevPartnerVDMMsg.vdmCmd == VDM_CMD.DiscoverSVID && RevPartnerVDMMsg.vdmCmdType == VDM_CMD_Type.NAK)
                        {
                            Status? respondsStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.V_RESPONDS_TO_DISCOV_SOP_P1);
                            // A NAK is correct only when the VIF says the cable does not respond
                            // to discovery on SOP'. If the element lookup fails, this method
                            // records nothing further for the NAK.
                            if (ModuleHelper.TryGetVIFElementStatus_New(respondsStatus, testObj, USB_PD_Module_C2_Enums.V_RESPONDS_TO_DISCOV_SOP_P1))
                            {
                                if (respondsStatus == Status.NO)
                                    testObj.UpdateTestResult(TestResult.Pass);
                                else
                                {
                                    testObj.UpdateTestResult(TestResult.Fail);
                                    testObj.UpdateTestDesc("DUT sent NAK for Discover SVID");
                                }
                            }
                        }
                        else if (RevPartnerVDMMsg.vdmCmd == VDM_CMD.DiscoverSVID && RevPartnerVDMMsg.vdmCmdType == VDM_CMD_Type.ACK)
                        {
                            List<PD_VI_SVIDInfo> listSVID_Info = null;
                            // The number of SVID entries in the VIF model is the count the reply
                            // must match.
                            int NoOfSVIDInVIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).SVIDs.Count;
                            // With an empty PdoList, this method records no result for the ACK.
                            if (RevPartnerVDMMsg.PdoList.Count > 0)
                            {
                                VIFElementClass objSVIDMin = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.DP_ALT_SVID_MIN);
                                // The range check below uses both limits, so it runs only when
                                // both elements were found.
                                bool bSVIDMinChk = ModuleHelper.TryGetVIFElementStatus_New(objSVIDMin, testObj, USB_PD_Module_C2_Enums.DP_ALT_SVID_MIN);
                                VIFElementClass objSVIDMax = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.DP_ALT_SVID_MAX);
                                bool bSVIDMaxChk = ModuleHelper.TryGetVIFElementStatus_New(objSVIDMax, testObj, USB_PD_Module_C2_Enums.DP_ALT_SVID_MAX);
                                List<uint> SVIDList = new List<uint>();
                                listSVID_Info = new List<PD_VI_SVIDInfo>();
                                // Entry 0 of PdoList is skipped, and every nonzero ParamValue in
                                // the later entries is kept. For example, entries 1 and 2 holding
                                // {0x1111, 0} and {0x2222, 0} give SVIDList {0x1111, 0x2222}, a
                                // count of 2.
                                for (int PDOCount = 1; PDOCount < RevPartnerVDMMsg.PdoList.Count; PDOCount++)
                                {
                                    for (int ElementCount = 0; ElementCount < RevPartnerVDMMsg.PdoList[PDOCount].ElementList.Count; ElementCount++)
                                    {
                                        uint iSVID = RevPartnerVDMMsg.PdoList[PDOCount].ElementList[ElementCount].ParamValue;
                                        if (iSVID != 0)
                                        {
                                            SVIDList.Add(iSVID);
                                        }
                                    }
                                }
                                if (bSVIDMinChk && bSVIDMaxChk)
                                {
                                    // The mismatch check does not return. The range check below
                                    // still runs after it and may write its own result and
                                    // description.
                                    if (SVIDList.Count != NoOfSVIDInVIF)
                                    {
                                        testObj.UpdateTestResult(TestResult.Fail);
                                        testObj.UpdateTestDesc("SVID's mismatch, DUT respond SVID's[" + SVIDList.Count + "] VI File SVID's [" + NoOfSVIDInVIF + "]");
                                    }

                                    // Both limits are inclusive. With SpecVal limits 1 and 4,
                                    // counts 1 to 4 reach the Pass branch, while 0 or 5 fail.
                                    if (SVIDList.Count < objSVIDMin.SpecVal || SVIDList.Count > objSVIDMax.SpecVal)
                                    {
                                        testObj.UpdateTestResult(TestResult.Fail);
                                        testObj.UpdateTestDesc(string.Format("SVID's count not in range with SVID min and SVID max. VIF Min count {0} and VIF max count {1}. Obtained SVID count {2}",
                                            objSVIDMin.SpecVal, objSVIDMax.SpecVal, SVIDList.Count));
                                    }
                                    else
                                        testObj.UpdateTestResult(TestResult.Pass);
                                }
                            }


                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("Unexpected response for DiscoverSVID");
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("DUT failed to respond for Discover SVID");
                    }

                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Blocked);
                    testObj.UpdateTestDesc("Tester failed to initiate Discover SVID");
                }
            }
            catch (Exception RunEx)
            {
                // Only logged; the caller still proceeds to stop the service.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Validate_TD_PD_VNDI_E2_VDM_SVIDs_Cable() " + RunEx);
            }
        }
        /// <summary>
        /// Dynamic test method for TD_PD_VNDI_E2_VDM_SVIDs
        /// </summary>
        public bool TD_PD_VNDI_E2_VDM_SVIDs(TestCaseDetails testObj)
        {
            // Returned to the caller and set false again in the catch.
            bool bRet = false;
            try
            {
                SOP_TYPE sop_type = SOP_TYPE.SOP;
                if (UUTtype == USBPDDeviceType.CABLE_EMULATOR)
                    sop_type = SOP_TYPE.SOPp;
                // Marks how many messages were captured before this test's exchange. It is taken
                // again after setup, so it points at where the Discover messages begin.
                int iCurrCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                bool IsTstFail = false, bErrFlag = false;
                ReturnStatus objStatus = null;
                int iPDOCount = 0;
                List<LSADC_Channel>Rlsadc = null;
                // A device under test gets a PD contract with the tester acting as UFP, using
                // m_RpValue and no LSADC channel list.
                if (UUTtype != USBPDDeviceType.CABLE_EMULATOR)
                    objStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.UFP_CONFIG, m_RpValue, null, new Configure_PDC(MsgType.UFP_ATTACHED), testObj.DisplayName, false, Rlsadc, true, iPDOCount);
                else
                {
                    // On the cable path, the tester is put into cable mode with m_dVConn and the
                    // service is started on lsadcChCable before the prerequisites are configured.
                    objTester.PrepareCableTesterMode(m_dVConn);
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable, false, false);
                    Config_Cable_PreRequisites();
                    // A successful status is built by hand so the shared Status check below lets
                    // the cable path through.
                    objStatus = new ReturnStatus(true);
                    objStatus.Status = true;
                    iCurrCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    // On the cable path, the identity step is configured before the VIF check. The
                    // count is taken just before it, then VerifyChangeInMsgCount is called with
                    // fixed arguments.
                    Config_TD_PD_VNDI_E2_VDM_Identity(sop_type);
                    objTstrComm.VerifyChangeInMsgCount(1, 30, 2);
                }
                // A failed contract skips all grading, and its PDCtestRes and error text become
                // the result.
                if (objStatus.Status)
                {
                    // Every later step reads the ModuleHelper VIF model, so without a loaded file
                    // the test is Blocked and the service is stopped before returning.
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Blocked);
                        testObj.TestResultObject.UpdateTestDesc("Could not find Vendor Info file, please load Vendor info file and try again");
                        objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                        return false;
                    }

                    iCurrCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    // A device under test gets its identity step configured only after the VIF
                    // check passes.
                    if (UUTtype != USBPDDeviceType.CABLE_EMULATOR)
                        Config_TD_PD_VNDI_E2_VDM_Identity(sop_type);

                    if (UUTtype == USBPDDeviceType.CABLE_EMULATOR)
                    {
                        // A cable emulator is graded by the method above, which does not stop the
                        // service, so Stop_Service is called here before returning.
                        Validate_TD_PD_VNDI_E2_VDM_SVIDs_Cable(testObj.TestResultObject, iCurrCount);
                        objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                        return bRet;
                    }

                    ValidateMsgSeq ExpVDMCmd = null, ExpVDMRevMsgCmd = null;
                    ExpVDMCmd = new ValidateMsgSeq(VDM_CMD.DiscoverSVID, VDM_CMD_Type.Init, true, 0, sop_type);
                    ExpVDMRevMsgCmd = new ValidateMsgSeq(VDM_CMD.DiscoverSVID, VDM_CMD_Type.ACK, false, 0, sop_type);
                    var objMessages = objTstrComm.m_StrmSrv.GetCCLineMsg;
                    // V_RESPONDS_TO_DISCOV_SOP set to NO makes the test NotApplicable. If the
                    // lookup fails, the test carries on to grade the exchange.
                    Status? respondsSopStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.V_RESPONDS_TO_DISCOV_SOP);
                    bool bRespondsSopChk = ModuleHelper.TryGetVIFElementStatus_New(respondsSopStatus, testObj.TestResultObject, USB_PD_Module_C2_Enums.V_RESPONDS_TO_DISCOV_SOP);
                    if (bRespondsSopChk)
                    {
                        if (respondsSopStatus == Status.NO)
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                            testObj.TestResultObject.UpdateTestDesc("V_Responds_To_Discov_SOP_UFP is set to NO");
                            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
                            return bRet;
                        }
                    }
                    int iPrevInd = 0;
                    // iPrevInd starts at 0 and is overwritten through the out parameter by the
                    // reply search.
                    PDMessage RevTstrVDMMsg = objHelperclass.Get_VDM_Message(objMessages, ExpVDMCmd, sop_type);
                    if (RevTstrVDMMsg != null)
                    {
                        testObj.TestResultObject.MapPacketDetails(RevTstrVDMMsg, testObj.TestResultObject, null);
                        PDMessage RevPartnerVDMMsg = objHelperclass.GetPDMsgResponseFromList(objMessages, RevTstrVDMMsg.MsgInd + 1, ExpVDMCmd, out iPrevInd, true, true);
                        if (RevPartnerVDMMsg != null)
                        {
                            testObj.TestResultObject.MapPacketDetails(RevPartnerVDMMsg, testObj.TestResultObject, null);
                            // V_RESPONDS_TO_DISCOV_SOP_UFP is read once here and used by both the
                            // NAK and the ACK branches.
                            Status? respondsUfpStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.V_RESPONDS_TO_DISCOV_SOP_UFP);

                            if (RevPartnerVDMMsg.vdmCmd == VDM_CMD.DiscoverSVID && RevPartnerVDMMsg.vdmCmdType == VDM_CMD_Type.NAK)
                            {
                                // In the NAK branch, a missing value is taken as NO before the
                                // lookup check. The NAK is then graded as if the VIF declared no
                                // discovery response.
                                if (!respondsUfpStatus.HasValue)
                                    respondsUfpStatus = Status.NO;
                                if (ModuleHelper.TryGetVIFElementStatus_New(respondsUfpStatus, testObj.TestResultObject, USB_PD_Module_C2_Enums.V_RESPONDS_TO_DISCOV_SOP_UFP))
                                {
                                    if (respondsUfpStatus == Status.NO)
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                    else
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc("DUT sent NAK for Discover SVID");
                                    }
                                }
                                else
                                {
                                    // When the lookup rejects the element, the description names
                                    // the missing V_RESPONDS_TO_DISCOV_SOP_UFP field.
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc(string.Format("Expected VIF field {0} is missing", USB_PD_Module_C2_Enums.V_RESPONDS_TO_DISCOV_SOP_UFP.DeclaredName()));
                                }

                            }
                            else if (RevPartnerVDMMsg.vdmCmd == VDM_CMD.DiscoverSVID && RevPartnerVDMMsg.vdmCmdType == VDM_CMD_Type.ACK)
                            {
                                List<PD_VI_SVIDInfo> listSVID_Info = null;

                                // Only a reply with no PDO entries at all reaches the zero-PDO
                                // branch. A reply with just entry 0 still enters here and yields
                                // an empty SVIDList.
                                if (RevPartnerVDMMsg.PdoList.Count > 0)
                                {
                                    List<uint> SVIDList = new List<uint>();
                                    listSVID_Info = new List<PD_VI_SVIDInfo>();
                                    // As in the cable method, entry 0 is skipped and each nonzero
                                    // ParamValue from later entries is kept.
                                    for (int PDOCount = 1; PDOCount < RevPartnerVDMMsg.PdoList.Count; PDOCount++)
                                    {
                                        for (int ElementCount = 0; ElementCount < RevPartnerVDMMsg.PdoList[PDOCount].ElementList.Count; ElementCount++)
                                        {
                                            uint iSVID = RevPartnerVDMMsg.PdoList[PDOCount].ElementList[ElementCount].ParamValue;
                                            if (iSVID != 0)
                                            {
                                                SVIDList.Add(iSVID);
                                            }

                                        }
                                    }
                                    // The ACK branch does not fill in a missing value. A null
                                    // status compares as not equal to YES, so an absent
                                    // V_RESPONDS_TO_DISCOV_SOP_UFP fails here, and so does NO.
                                    if (respondsUfpStatus != Status.YES)
                                    {
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                        testObj.TestResultObject.UpdateTestDesc(string.Format("{0} is not set to YES in VIF", USB_PD_Module_C2_Enums.V_RESPONDS_TO_DISCOV_SOP_P1.DeclaredName()));
                                    }
                                    else
                                    {

                                        // This path bounds the count with SVID_MIN and SVID_MAX,
                                        // while the cable method uses DP_ALT_SVID_MIN and
                                        // DP_ALT_SVID_MAX.
                                        VIFElementClass objSVIDMin = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SVID_MIN);
                                        bool bSVIDMinChk = ModuleHelper.TryGetVIFElementStatus_New(objSVIDMin, testObj.TestResultObject, USB_PD_Module_C2_Enums.SVID_MIN);
                                        VIFElementClass objSVIDMax = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.SVID_MAX);
                                        bool bSVIDMaxChk = ModuleHelper.TryGetVIFElementStatus_New(objSVIDMax, testObj.TestResultObject, USB_PD_Module_C2_Enums.SVID_MAX);
                                        int NoOfSVIDInVIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).SVIDs.Count;
                                        if (bSVIDMinChk && bSVIDMaxChk)
                                        {
                                            // Each check writes its own description, and the range
                                            // check still runs after a mismatch.
                                            if (SVIDList.Count != NoOfSVIDInVIF)
                                            {
                                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                                testObj.TestResultObject.UpdateTestDesc("SVID's mismatch, DUT respond SVID's[" + SVIDList.Count + "] VI File SVID's [" + NoOfSVIDInVIF + "]");
                                            }
                                            // The limits are inclusive, as in the cable method.
                                            // With limits 2 and 2, only a count of exactly 2
                                            // reaches Pass.
                                            if (SVIDList.Count < objSVIDMin.SpecVal || SVIDList.Count > objSVIDMax.SpecVal)
                                            {
                                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                                testObj.TestResultObject.UpdateTestDesc(string.Format("SVID's count not in range with SVID min and SVID max. VIF Min count {0} and VIF max count {1}. Obtained SVID count {2}",
                                                    objSVIDMin.SpecVal, objSVIDMax.SpecVal, SVIDList.Count));
                                            }
                                            else
                                                testObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                        }

                                        // The membership pass runs whether or not the count checks
                                        // found both limits. Each VIF SVID entry's DP_ALT_SVID_RES
                                        // value must appear among the SVIDs the device returned.
                                        var dictSVIDFromVIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).SVIDs;
                                        foreach (KeyValuePair<int, VIFComplexType> kvp1 in dictSVIDFromVIF)
                                        {
                                            VIFElementClass objSVIDRes = kvp1.Value.GetVifElement(USB_PD_Module_C2_Enums.DP_ALT_SVID_RES);
                                            bool bSVIDRes = ModuleHelper.TryGetVIFElementStatus_New(objSVIDRes, testObj.TestResultObject, USB_PD_Module_C2_Enums.DP_ALT_SVID_RES);
                                            // An entry without the SVID response element is
                                            // skipped, and the loop goes on to the next entry.
                                            if (bSVIDRes)
                                            {
                                                // DecodedVal is cast to uint so it compares with the
                                                // uint values collected from the reply.
                                                if (!SVIDList.Contains((uint)objSVIDRes.DecodedVal))
                                                {
                                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                                    // The value is printed as uppercase hex padded to
                                                    // four digits. For example, 26 becomes "1A", then
                                                    // "001A", giving "Couldnt find SVID: 0x001A".
                                                    testObj.TestResultObject.UpdateTestDesc("Couldnt find SVID: 0x" + (objSVIDRes.DecodedVal).ToString("X").PadLeft(4, '0'));
                                                }
                                            }
                                            else
                                                continue;
                                        }

                                    }
                                }
                                else
                                {
                                    // An ACK whose PdoList is empty fails outright, before any VIF
                                    // SVID field is read.
                                    testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                    testObj.TestResultObject.UpdateTestDesc("Discover SVID ACK by DUT has 0 PDO's");
                                }

                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                testObj.TestResultObject.UpdateTestDesc("Unexpected response for DiscoverSVID");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            testObj.TestResultObject.UpdateTestDesc("DUT failed to respond for Discover SVID");
                        }


                    }
                    else
                    {
                        // The tester never sent its Discover SVID request, so the device is not
                        // blamed and the result is Blocked.
                        testObj.TestResultObject.UpdateTestResult(TestResult.Blocked);
                        testObj.TestResultObject.UpdateTestDesc("Tester failed to initiate Discover SVID");
                    }
                }
                else
                {
                    // The contract's own result and error text are passed through unchanged.
                    testObj.TestResultObject.UpdateTestResult(objStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(objStatus.GetError());
                }
            }
            catch (Exception RunEx)
            {
                bRet = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_VNDI_E2_VDM_SVIDs() " + RunEx);
            }

            // Reached after normal grading and after the catch. The early-return paths above stop
            // the service themselves.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            return bRet;
        }
    }
}
