/*
 * Checks that the device under test answers a tester-sent Get_Source_Cap on SOP. When firmware
 * implementation is off, Configure builds a post-contract message group holding a single
 * Get_Source_Cap, then passes a zeroed tester-field set to the helper before running the base
 * configuration. Validate stops early if the PC/CP assertion check returns true. Otherwise, on the
 * firmware path, it walks each supported PD mode, finds that mode's AMS and message windows, and
 * judges the second element of the Get_Source_Cap AMS against the VIF port type and the mode's
 * spec revision.
 */
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_SNK_2_Get_Source_Cap_Response : USBPD_2_TestCase
    {
       
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Pins the executed version to PD2_0 and copies the host's firmware-implementation flag
        /// into IsFWImple, which later chooses both the Configure branch and the Validate branch.
        /// </summary>
        public TEST_PD_PROT_SNK_2_Get_Source_Cap_Response(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
        : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            this.m_SupportedPDVersion = TCaseExecutionlVersion.PD2_0;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        public override bool Configure()
        { 
            // Stays false if an exception is thrown before either branch assigns it, so a failed
            // configuration reports false after the exception is logged.
            bool result = false;
            try
            {
                if (IsFWImple)
                {
                    // On the firmware path the result is set to true before base.Configure runs,
                    // and that call's return value is discarded.
                    result = true;
                    base.Configure();
                }
                else
                {
                    // The message group must be built before base.Configure runs, which suggests
                    // the base configuration reads MessageGroup_AfterPDC.
                    ConstructAfterPDCMessageGroup();

                    TesterFields_Validation objTesterFields_Validation = new TesterFields_Validation(0, 0, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(objTesterFields_Validation);
                    result = base.Configure();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }

        public override bool ConstructAfterPDCMessageGroup()
        {
            FwMsgGrp objMessageGroupAfterPDC = new FwMsgGrp();
            objMessageGroupAfterPDC.cfgType = FwMsgCfgType.MSGS_NO_RESPONSE;
            // Tester communication is turned off while the command is built and turned back on at
            // the end. The header and payload bytes are read from m_databuffer_PDC after
            // SendCommand, so that call has to come before the AddRange.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            bool validNotify = true;

            FwMsgCfg objPDMsgCfg = new FwMsgCfg(validNotify, true, SOP_TYPE.SOP_TYPE_SOP_MSG,true);

            m_ObjConfHelp.m_objPDCtrl.SendCommand(new PDCommandParameter(MsgType.GET_SOURCE_CAP));
            objPDMsgCfg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            // The group holds exactly one entry: the Get_Source_Cap message configured for SOP.
            objMessageGroupAfterPDC.msgList.Add(objPDMsgCfg);

            // Replaces any group stored earlier on the shared config helper.
            m_ObjConfHelp.MessageGroup_AfterPDC = objMessageGroupAfterPDC;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;

            // Always returns true. The return value does not reflect whether the command was
            // built.
            return true; ;
        }

        public override PDTestResult Validate()
        {
            // The base result is ignored. This method builds its own top-level result, which
            // collects one child result per PD mode.
            base.Validate();
            PDTestResult testResult = new PDTestResult("Get_Source_Cap Response Check", "");
            // When the PC/CP assertion check returns true, the result is returned with only what
            // that check recorded and no per-mode checks run.
            bool result = m_ObjPD2Helper.Check_PC_CP_Assertion(testResult);
            if (result)
            {
                return testResult;
            }
            try
            {

                // Only the firmware path adds per-mode results. The other branch is empty, so
                // testResult keeps no child tests there.
                if (IsFWImple)
                    ValidationChanges_FirmwareConfig(testResult);
                else
                {

                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return testResult;

        }

        private void ValidationChanges_FirmwareConfig(PDTestResult testResult)
        {
            try
            {
                List<AtomicMessageSequence> lstAms = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // The dictionary is turned into a list so that position k matches the index passed
                // to GetAMSStSpInd and GetAssertionPacketStSpInd for the same mode.
                List<KeyValuePair<int, PDModeDetails>> lstPDModeIndex = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                int iStAMS = -1;
                int iSpAMS = -1;
                PD_Spec_Revision rev = PD_Spec_Revision.LASTONE;
                PDTestResult st1SrcCapResp = new PDTestResult("", "");
                for (int k = 0; k < lstPDModeIndex.Count; k++)
                {
                    iStAMS = -1;
                    rev = lstPDModeIndex[k].Value.rev;
                    iSpAMS = -1;
                    // A fresh container is made for each mode and named after that mode's test
                    // condition. It is added to testResult even when no AMS is found, in which
                    // case it holds no checks.
                    st1SrcCapResp = new PDTestResult("", "");
                    List<PDMessage> TotalmsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(k, out iStAMS, out iSpAMS, lstAms);
                    int iStMsg = 0;
                    int iSpMsg = 0;
                    // Gets the start and stop message indices for mode k in the full message list.
                    // Together with the AMS bounds, these limit every later search to this mode's
                    // capture.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(k, out iStMsg, out iSpMsg, TotalmsgList);
                    CurrentIterationDetails objCurrentIterInd = new CurrentIterationDetails(TotalmsgList, iStMsg, iSpMsg, lstAms, iStAMS, iSpAMS);
                    // The interpolation {1} produces the check ID "TEST.PD.PROT.SNK.2#1".
                    PDTestResult getSrcCapResp = new PDTestResult("Get_Source_Cap Response Check", $"TEST.PD.PROT.SNK.2#{1}");
                    st1SrcCapResp.TestName = lstPDModeIndex[k].Value.TestConditionName;
                    int iAssertion = 1;
                    int iReference = 0;
                    int iImplementation = 0;
                    // Looks for the tester Get_Source_Cap AMS for assertion 1 inside this mode's
                    // window. iReference and iImplementation are filled in but not used
                    // afterwards.
                    AtomicMessageSequence ams = m_ObjPD2Helper.FindAMSForCheckID(testResult, iAssertion,
                       objCurrentIterInd, out iReference, out iImplementation, AMSName.TesterGET_SOURCE_CAP);
                    if (ams != null)
                    {
                        ///TEST.PD.PROT.SNK.2#1
                        GetSRcCap_Response_Validation(lstPDModeIndex, objCurrentIterInd.iStAmsList, objCurrentIterInd.iSPAmsList, k, getSrcCapResp);
                        st1SrcCapResp.AddTest(getSrcCapResp);
                    }
                    testResult.AddTest(st1SrcCapResp);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        private void GetSRcCap_Response_Validation(List<KeyValuePair<int, PDModeDetails>> val, int iStAMS, int iSpAMS, int i, PDTestResult st1SrcCapResp)
        {
            try
            {
                // Searches for a GET_SOURCE_CAP AMS between the given start and stop AMS indices.
                GetDesiredAMS_Param objGetDesiredAMS_Param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.GET_SOURCE_CAP);
                AtomicMessageSequence ams = m_ObjPD2Helper.GetDesiredAMS(objGetDesiredAMS_Param, true);
                int indexMsgGlobal = 0;
                if (ams is null)
                {
                    // If no matching AMS is found, the result is Not_Tested rather than Fail,
                    // because the request itself is missing.
                    st1SrcCapResp.UpdateTestResult(TestResult.Not_Tested);
                    st1SrcCapResp.UpdateTestDesc("Tester initiated Get_Source_Capability not found");
                    return;
                }
                // Element 0 is the request and element 1 is taken as the device's reply, so a
                // count of 0 or 1 means no reply was recorded.
                if (ams.ExpAMS.AmsElement.Count <= 1)
                {
                    st1SrcCapResp.UpdateTestResult(TestResult.Fail);
                    st1SrcCapResp.UpdateTestDesc("UUT response for Get_Source_Capability is not found");
                    return;
                }
                else
                {
                    // ObtainedPDMsgIndex is a global index into the full message list, and it is
                    // resolved through GetMessageFromTotallist.
                    indexMsgGlobal = ams.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                    PDMessage pdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(indexMsgGlobal);
                    if (pdMsg != null)

                        ValidateGetSourceCap_response(pdMsg, st1SrcCapResp, val[i].Value.rev);
                    else
                    {
                        st1SrcCapResp.UpdateTestResult(TestResult.Fail);
                        st1SrcCapResp.UpdateTestDesc("DUT failed to respond for Get_Source_Cap message");
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        public void ValidateGetSourceCap_response(PDMessage responseMsg, PDTestResult result, PD_Spec_Revision rev)
        {
            try
            {
                // Reads PD_Port_Type from the VIF model. The value is nullable, so a missing entry
                // cannot equal SINK and falls to the non-sink branch.
                Nullable<USBPDDeviceType> vif = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Pd_Port_Type);
                bool checkVal = ModuleHelper.TryGetVIFElementStatus_New(vif, result, USB_PD_Module_C2_Enums.Pd_Port_Type);
                // When the VIF lookup reports failure, the result is Fail and no message check
                // runs.
                if (!checkVal)
                {
                    result.UpdateTestResult(TestResult.Fail);
                    result.UpdateTestDesc("Vendor info PD_Port_Type field not updated");
                }
                else
                {
                    // For a sink, a Rev_20 mode expects GoodCRC and any other revision expects
                    // SNK_CP. For a non-sink, SRC_CAP is expected. For example, a sink in a
                    // non-Rev_20 mode that replies with SNK_CP is recorded as NO_Validate along
                    // with the reply's global index.
                    if (vif == USBPDDeviceType.SINK)
                    {
                        if (rev == PD_Spec_Revision.Rev_20)
                        {
                            if (responseMsg.msgType != MsgType.GoodCRC)
                            {
                                result.UpdateTestResult(TestResult.Fail);
                                result.UpdateTestDesc("DUT responded with unexpected message: " + responseMsg.msgType.DeclaredName() + " message ");
                                return;
                            }
                            else
                            {
                                result.UpdateTestResult(TestResult.NO_Validate);
                                result.UpdateTestDesc($"DUT responded with {responseMsg.msgType.DeclaredName()} message at protocol index{responseMsg.ActualGlobalIndex}");
                                return;
                            }
                        }
                        else
                        {
                            if (responseMsg.msgType != MsgType.SNK_CP)
                            {
                                result.UpdateTestResult(TestResult.Fail);
                                result.UpdateTestDesc("DUT responded with unexpected message: " + responseMsg.msgType.DeclaredName() + " message ");
                                return;
                            }
                            else
                            {
                                result.UpdateTestResult(TestResult.NO_Validate);
                                result.UpdateTestDesc($"DUT responded with {responseMsg.msgType.DeclaredName()} message at protocol index{responseMsg.ActualGlobalIndex}");
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Every accepting branch writes NO_Validate instead of a pass value and
                        // adds the reply's global protocol index to the description.
                        if (responseMsg.msgType == MsgType.SRC_CAP)
                        {
                            result.UpdateTestResult(TestResult.NO_Validate);
                            result.UpdateTestDesc($"DUT responded with {responseMsg.msgType.DeclaredName()} message at protocol index" +
                            $"{responseMsg.ActualGlobalIndex}");
                            return;
                        }
                        else
                        {
                            result.UpdateTestResult(TestResult.Fail);
                            result.UpdateTestDesc("DUT not responded with SourceCap message ");
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
