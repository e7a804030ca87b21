/*
 * Checks how a device under test answers a Get_Sink_Cap message that the tester sends once a PD
 * contract is in place. Configure takes one of two paths chosen by IsFWImple. When IsFWImple is
 * false it queues a message group holding a single Get_Sink_Cap before the base configuration
 * runs. Validate runs the shared assertion check first. Only when IsFWImple is true does it walk
 * each supported PD mode: it finds that mode's AMS and packet windows, locates the Get_Sink_Cap
 * exchange, and grades whether the reply is a Sink_Cap. Results nest in three levels: the caller's
 * top result, one result per mode, and one check result. ValidateGetSinkCap_response,
 * Checksinkpowerrules and GetOnlyPDOs compare a Sink_Cap message's PDOs field by field against the
 * VIF model.
 */
using System;
using System.Linq;
using BeltaRex;
using System.Collections.Generic;
using SelvaDex;
using NorveVo.AMS_validation;
using TestCaseHelper;
using AppFrameWork;
using AMSName = NorveVo.AMS_validation.AMSName;
using USB_PD_Module_C2_Enums = SelvaDex.USB_PD_Module_C2_Enums;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// Test case for the PD protocol check named in the class. The per-mode results it builds carry
    /// the check ID "TEST.PD.PROT.SNK.1#1".
    /// </summary>
    class TEST_PD_PROT_SNK_1_Get_Sink_Cap_Response : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// The three helpers are handed to the base class, which exposes them to this class as
        /// m_ObjPD2Helper and m_ObjConfHelp.
        /// </summary>
        public TEST_PD_PROT_SNK_1_Get_Sink_Cap_Response(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // The test is declared for both source and sink PD modes.
            m_SupportedPDVersion = SupportedPDMode.SourceSinkbothPDModes;
            // Read once at construction from the host's current firmware setting. Configure and
            // Validate both branch on it, so it must not change between those calls.
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Returns the flag set in the chosen branch. On the firmware path that flag is set before
        /// base.Configure runs, so an exception there is logged and true is still returned. On the
        /// other path the result is whatever base.Configure returns, or false if anything throws
        /// first.
        /// </summary>
        public override bool Configure()
        {
            bool bRetValue = false;
            try
            {
                if (IsFWImple)
                {
                    bRetValue = true;
                    base.Configure();
                }
                else
                {
                    // Runs before base.Configure, so MessageGroup_AfterPDC is already stored on
                    // m_ObjConfHelp when the base configuration executes.
                    ConstructAfterPDCMessageGroup();
                    TesterFields_Validation updateTesterField = new TesterFields_Validation(0, 0, 0);
                    // Sends a tester-field object built with three zero arguments to the PD2
                    // helper before base configuration.
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(updateTesterField);
                    bRetValue = base.Configure();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return bRetValue;
        }

        /// <summary>
        /// base.Validate is called for its side effects, and its return value is discarded. A fresh
        /// top-level result named for the Get_Sink_Cap check then gathers every per-mode result.
        /// </summary>
        public override PDTestResult Validate()
        {
            base.Validate();
            PDTestResult testResult = new PDTestResult("Get_Sink_Cap Response Check");
            // When the helper's assertion check returns true, the result is handed back at once,
            // holding only what that helper recorded. None of the per-mode checks run in that
            // case.
            if (m_ObjPD2Helper.Check_PC_CP_Assertion(testResult))
            {
                return testResult;
            }

            try
            {
                // On the non-firmware path no further checks are added, so the result holds only
                // the assertion outcome.
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(testResult);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return testResult;
        }
        /// <summary>
        /// Makes one pass per entry of the supported-mode dictionary. Each pass narrows the
        /// captured traffic to that mode's window, then grades the Get_Sink_Cap response inside it.
        /// Every per-mode result is attached to testResult, even when no exchange is found.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(PDTestResult testResult)
        {
            try
            {
                // The port A AMS list is fetched once and shared by every iteration. Only the
                // start and stop indices differ from one mode to the next.
                List<AtomicMessageSequence> AMSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                // The dictionary is copied to a list so that position i can serve both as the mode
                // index passed to the helpers and as the index used to read the condition name.
                List<KeyValuePair<int, PDModeDetails>> dict = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                int iStAMS = -1;
                int iSPAMS = -1;
                PDTestResult st1SinkCapResp = new PDTestResult("");


                for (int i = 0; i < dict.Count; i++)
                {
                    // The indices are reset at the start of each pass so that values from the
                    // previous mode cannot leak into this one.
                    iStAMS = -1;
                    iSPAMS = -1;

                    st1SinkCapResp = new PDTestResult("");
                    // Re-read on every pass from the port A streamer's total message list, and
                    // used for the packet window of the current mode.
                    var PktList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    // Sets iStAMS and iSPAMS to the first and last AMS positions that belong to
                    // mode i in AMSList.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAMS, out iSPAMS, AMSList, false);

                    int stAssrtPkt = 0;
                    int spAssrtPkt = 0;
                    // Sets the assertion packet window for mode i in the same way, but over the
                    // raw packet list.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out stAssrtPkt, out spAssrtPkt, PktList, false);

                    // Packs both windows into one object, which the search helpers below read.
                    CurrentIterationDetails currItrDetails = new CurrentIterationDetails(PktList, stAssrtPkt, spAssrtPkt, AMSList, iStAMS, iSPAMS);

                    // This inner result is the one that receives the Passed or Failed verdict for
                    // the response itself.
                    PDTestResult st2SinkCapResp = new PDTestResult("Get_Sink_Cap Response Check", "TEST.PD.PROT.SNK.1#1");
                    // The outer result for this pass takes the mode's TestConditionName, so each
                    // mode appears as its own entry.
                    st1SinkCapResp.TestName = dict[i].Value.TestConditionName;

                    int iCheckID1 = 1;
                    int currIterStAMSIndex = 0;
                    int currIterSpAMSIndex = 0;

                    // Looks for the Get_Sink_Cap AMS tied to check 1 inside the current window.
                    // testResult is passed in as well, so the helper has access to the top-level
                    // result. The index out-parameters are not read afterwards.
                    AtomicMessageSequence outAMS = m_ObjPD2Helper.FindAMSForCheckID(testResult, iCheckID1, currItrDetails, out currIterStAMSIndex, out currIterSpAMSIndex, NorveVo.AMS_validation.AMSName.GetSinkCap_IDX_58);

                    // When no AMS is found, the per-mode entry is still added below, but it has no
                    // child check.
                    if (outAMS != null)
                    {
                        // The search range passed on is the whole AMS window of the mode taken
                        // from currItrDetails, not the narrower indices returned by
                        // FindAMSForCheckID.
                        GetSnkCap_Response_validation(testResult, currItrDetails.iStAmsList, currItrDetails.iSPAmsList, st2SinkCapResp);
                        st1SinkCapResp.AddTest(st2SinkCapResp);
                    }

                    testResult.AddTest(st1SinkCapResp);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// The last parameter receives the caller's inner check result. Failures tied to the
        /// tester's own request, or to a missing response element, are written to testResult
        /// instead. Verdicts about the DUT's reply go to the inner result.
        /// </summary>
        private void GetSnkCap_Response_validation(PDTestResult testResult, int iStAMS, int iSpAMS, PDTestResult st1SinkCapResp)
        {
            try
            {
                // Asks for a GetSinkCap_IDX_7 AMS on SOP between iStAMS and iSpAMS. The three
                // trailing false flags are passed as they are.
                GetDesiredAMS_Param reqParam = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.GetSinkCap_IDX_7, SOP_TYPE.SOP, false, false, false);

                AtomicMessageSequence sinkCapAMS = m_ObjPD2Helper.GetDesiredAMS(reqParam);

                int sinkmsgIndex = 0;

                //Sink_Cap Req validation
                if (sinkCapAMS == null)
                {
                    // Without the tester's Get_Sink_Capability the check cannot be graded, so the
                    // top result is marked Halted rather than Failed.
                    testResult.UpdateTestResult(TestResult.Halted);
                    testResult.UpdateTestDesc("Tester initiated Get_Sink_Capability not found");
                }
                else
                {


                    // The AMS must hold at least two elements. Element 1 is read as the DUT's
                    // reply to the request, so a one-element AMS means no reply was matched.
                    if (sinkCapAMS.ExpAMS.AmsElement.Count > 1)
                    {
                        // ObtainedPDMsgIndex is a position in the streamer's total message list,
                        // and that position is used for the lookup below.
                        sinkmsgIndex = sinkCapAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        PDMessage sinkMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(sinkmsgIndex);

                        // A null lookup means no message sits at that position, which is reported
                        // as the DUT not responding.
                        if (sinkMsg != null)
                        {
                            // Only a Sink_Cap passes. Any other message type fails, and the
                            // description includes that message's declared name.
                            if (sinkMsg.msgType == MsgType.SinkCap)
                            {
                                st1SinkCapResp.UpdateTestResult(TestResult.Passed);
                                // ActualGlobalIndex is quoted so the reply can be located in the
                                // protocol trace.
                                st1SinkCapResp.UpdateTestDesc(string.Format("DUT sent Sink_Cap message at protocol index {0}", sinkMsg.ActualGlobalIndex));
                            }
                            else
                            {
                                st1SinkCapResp.UpdateTestResult(TestResult.Failed);
                                st1SinkCapResp.UpdateTestDesc("UUT sent unexpected [" + sinkMsg.msgType.DeclaredName() + "] response for Get_Sink_Capability");
                            }
                        }
                        else
                        {
                            st1SinkCapResp.UpdateTestResult(TestResult.Failed);
                            st1SinkCapResp.UpdateTestDesc("DUT failed to respond for Get_Sink_Cap message");
                        }
                    }
                    else
                    {
                        // This case is recorded on the top-level result, not on the per-check
                        // result.
                        testResult.UpdateTestResult(TestResult.Failed);
                        testResult.UpdateTestDesc("UUT response for Get_Sink_Capability is not found");
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Builds the message group the tester sends after the PD contract. It holds one
        /// Get_Sink_Cap on SOP with a revision 2 header, and is sent on a timer. Always returns
        /// true.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            FwMsgGrp FirstMessageGroup_1 = new FwMsgGrp();

            FirstMessageGroup_1.cfgType = FwMsgCfgType.Timer;
            // Tester communication is disabled while the group is built and assigned, then
            // re-enabled after. Keep new steps between these two assignments.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

            // The constructor flags are passed as they are. Only the header set on the next line
            // makes this message a Get_Sink_Cap.
            FwMsgCfg msg1_Grp1 = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
            msg1_Grp1.UpdateHeader(MsgType.GetSinkCap, rev: 2);
            FirstMessageGroup_1.msgList.Add(msg1_Grp1);
            // Replaces whatever group was stored earlier. Only this single-message group is held
            // after this call.
            m_ObjConfHelp.MessageGroup_AfterPDC = FirstMessageGroup_1;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            return true;
        }
        /// <summary>
        /// Grades respMsg against the VIF model in a fixed order: data-object count, first-PDO bit
        /// fields, first-PDO voltage and current, per-PDO comparison, total sink power, and power
        /// rules. Each step calls UpdateTestResult and, on failure, UpdateTestDesc on
        /// st2SinkCapResp. Any exception is logged by the catch at the end, and the result is
        /// returned with whatever was recorded up to that point.
        /// </summary>
        private PDTestResult ValidateGetSinkCap_response(PDMessage respMsg, PDTestResult st2SinkCapResp, PD_Spec_Revision rev)
        {
            try
            {
                // The number of data objects taken from the message header. It is compared below
                // against two different VIF counts, depending on the revision.
                int noOfobjFromHeader = respMsg.iDataObjCnt;

                var port = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Module_Active_Port);

                // The count checks run only when the status helper accepts the active-port VIF
                // element. The PDO field checks after this block run either way.
                if (ModuleHelper.TryGetVIFElementStatus_New(port, st2SinkCapResp, USB_PD_Module_C2_Enums.Module_Active_Port, true))
                {
                    if (respMsg.iDataObjCnt >= 1)
                    {
                        // Counts the VIF sink PDOs that have a supply type which is not APDO. For
                        // example, two fixed PDOs plus one APDO give 2.
                        int validatetoSkipPPS = GetOnlyPDOs();

                        // APDOs do not exist in PD 2.0, so a Rev 2.0 header is compared with the
                        // non-APDO count. With the VIF above, a Rev 2.0 header showing 2 passes
                        // and one showing 3 fails.
                        if (rev == PD_Spec_Revision.Rev_2_0)
                        {
                            if (noOfobjFromHeader == validatetoSkipPPS)
                            {
                                st2SinkCapResp.UpdateTestResult(TestResult.Passed);
                            }
                            else
                            {
                                st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                                st2SinkCapResp.UpdateTestDesc("Number of Data objects in SinkCap header value is not matched with VIF Num_Snk_PDO count");
                            }
                        }
                        else
                        {
                            // For later revisions the header count must equal the VIF element's
                            // SpecVal exactly.
                            if (port.SpecVal == noOfobjFromHeader)
                            {
                                st2SinkCapResp.UpdateTestResult(TestResult.Passed);
                            }
                            else
                            {
                                st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                                st2SinkCapResp.UpdateTestDesc("Number of Data objects in SinkCap header value is not matched with VIF Num_Snk_PDO count");
                            }
                        }

                        // An extra check for a one-object reply: if SpecVal is 2 and the header
                        // shows 1, the result fails here too, even after the comparison above has
                        // run.
                        if (respMsg.iDataObjCnt == 1)
                        {
                            if (port.SpecVal > respMsg.iDataObjCnt)
                            {
                                st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                                st2SinkCapResp.UpdateTestDesc("Number data objects in sinkCap header mis-matches with VIF NumSnkCapPDOs count");
                            }
                        }
                    }
                    else
                    {
                        // A header count of zero means no PDOs were reported, which is a failure.
                        st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                        st2SinkCapResp.UpdateTestDesc("Number of Data objects in SinkCap header was not updated");
                    }
                }

                // Every field below is read from the first PDO. The first PDO is the one the USB
                // PD standard requires to be the vSafe5V fixed supply.
                PDOElement parse_fixedsupplyType = respMsg.PdoList[0].GetPDOElement(PDOEnum.Type, "");
                PDOElement parse_DuateData = respMsg.PdoList[0].GetPDOElement(PDOEnum.DR_Power, "");
                PDOElement parse_UsbComms = respMsg.PdoList[0].GetPDOElement(PDOEnum.Unchunk, "");
                PDOElement parse_DReps = respMsg.PdoList[0].GetPDOElement(PDOEnum.DR_Data, "");
                PDOElement parse_FRS = respMsg.PdoList[0].GetPDOElement(PDOEnum.FRSwapReqd, "");
                PDOElement parse_Reserved = respMsg.PdoList[0].GetPDOElement(PDOEnum.Rsvd, "");
                PDOElement parse_voltage = respMsg.PdoList[0].GetPDOElement(PDOEnum.Voltage, "");
                PDOElement parse_maximumcurrent = respMsg.PdoList[0].GetPDOElement(PDOEnum.MaxCurr, "");

                // A raw supply-type value of 0 marks a fixed supply, so any other type in the
                // first PDO fails.
                if (parse_fixedsupplyType.ParamValue == 0)
                {
                    st2SinkCapResp.UpdateTestResult(TestResult.Passed);
                }
                else
                {
                    st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                    st2SinkCapResp.UpdateTestDesc("DUT 1st PDO Supply type mismatches with vendor info file");
                }


                var port1 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PDO1_DR_Power_Role_Ptr_2);
                var port2 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PDO1_DR_Data_Role_Ptr_1);
                var port3 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PDO1_USB_Comm_Capable_Ptr_111);
                var port4 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PDO1_Unchunk_Extended_Ptr_112);

                // If any one of these four VIF elements has Valid status, the DR_Power field read
                // above must be 1. If none of them is Valid, the field is not checked.
                if (port1.Value == Status.Valid || port2.Value == Status.Valid || port3.Value == Status.Valid || port4.Value == Status.Valid)
                {
                    if (parse_DuateData.ParamValue == 1)
                    {
                        st2SinkCapResp.UpdateTestResult(TestResult.Passed);
                    }
                    else
                    {
                        st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                        st2SinkCapResp.UpdateTestDesc("Sink Cap Dual-Role Data bit was not updated as 1");
                    }
                }

                var port5 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Pdo1_USB_Comms_Capable_192);
                // The raw Unchunk field of the first PDO is compared with the numeric value of the
                // Pdo1_USB_Comms_Capable_192 element, cast to uint.
                if (parse_UsbComms.ParamValue == (uint)port5.Value)
                {
                    st2SinkCapResp.UpdateTestResult(TestResult.Passed);
                }
                else
                {
                    st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                    st2SinkCapResp.UpdateTestDesc("Sink Capability USB communication capable mismatches with VIF's USB_Comms_Capable field");
                }

                var port6 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Pdo1_Dual_Role_Data_45);
                var port7 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Pdo1_Dual_Role_Power_44);

                // If either dual-role VIF element is Valid, the DR_Data field must be 1.
                if (port6.Value == Status.Valid || port7.Value == Status.Valid)
                {
                    if (parse_DReps.ParamValue == 1)
                        st2SinkCapResp.UpdateTestResult(TestResult.Passed);
                    else
                    {
                        st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                        st2SinkCapResp.UpdateTestDesc("DUT sent sink capabilities DUal role data bit not updated as 1");
                    }
                }

                // The Fast Role Swap field of a sink PDO was added after PD 2.0, so a Rev 2.0
                // reply skips this comparison.
                if (rev != PD_Spec_Revision.Rev_2_0)
                {
                    var port8 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Pdo1_FRSwap_Type_C_Initial_Source_50);

                    if (ModuleHelper.TryGetVIFElementStatus_New(port8, st2SinkCapResp, USB_PD_Module_C2_Enums.Pdo1_FRSwap_Type_C_Initial_Source_50, true))
                    {
                        // The parsed field is compared with the VIF element's Value cast to int.
                        // This comparison runs only when the status helper has accepted that
                        // element.
                        if (parse_FRS.ParamValue == (int)port8.Value)
                            st2SinkCapResp.UpdateTestResult(TestResult.Passed);
                        else
                        {
                            st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                            st2SinkCapResp.UpdateTestDesc("Fast Role Swap required USB Type-C Current in sink cap message is mis-matches with VIF field FR_Swap_Reqd_Type_C_Current_As_Initial_Source " );
                        }

                    }
                }


                // The reserved field must read 0.
                if (parse_Reserved.ParamValue == 0)
                    st2SinkCapResp.UpdateTestResult(TestResult.Passed);
                else
                {
                    st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                    st2SinkCapResp.UpdateTestDesc("Sink Cap reserved bit is not updated as 0");
                }

                // An exact comparison with 5.0: a decoded 5.0 passes, while 4.99 or 5.05 fails.
                if (parse_voltage.DecValue == Math.Round(5.00f, 2))
                {
                    st2SinkCapResp.UpdateTestResult(TestResult.Passed);
                }
                else
                {
                    st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                    st2SinkCapResp.UpdateTestDesc("Sink Cap 1st PDO voltage not in 5V range");
                }

                // The VIF model is fetched again here. The loop compares only the first sink PDO:
                // the break ends it after one item.
                var _snkCapOPCurrentVif = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false);
                if (_snkCapOPCurrentVif != null)
                {
                    //Taking the 1st value here for validation
                    var ele = _snkCapOPCurrentVif.SinkPDOs;
                    foreach (var item2 in ele)
                    {
                        var _Iop_vif = item2.Value.GetVifElement(USB_PD_Module_C2_Enums.Snk_PDO_Op_Current1_Ptr_122);
                        // The raw MaxCurr field of the first PDO is compared with the SpecVal of
                        // that PDO's operating-current element.
                        if (parse_maximumcurrent.ParamValue == _Iop_vif.SpecVal)
                        {
                            st2SinkCapResp.UpdateTestResult(TestResult.Passed);
                        }
                        else
                        {
                            st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                            st2SinkCapResp.UpdateTestDesc("Sink Cap Op Current mismatches with VIF field Snk_PDO_Op_Current1 value");
                        }
                        break;
                    }
                }

                var list = _snkCapOPCurrentVif.SinkPDOs.ToList();
                // Each PDO branch below overwrites this value, so after the loop it holds the
                // power of the last PDO that set it. A fixed 9 V, 3 A PDO gives 27.
                double apvh_PowrAsSnk = 0;
                // The per-PDO comparison pairs reply PDO i with VIF sink PDO i, so it runs only
                // when both lists have the same length. A different length is a failure.
                if (respMsg.PdoList.Count == list.Count)
                {
                    for (int i = 0; i < respMsg.PdoList.Count; i++)
                    {
                        PDOElement parse_fixedSupplyType = respMsg.PdoList[i].GetPDOElement(PDOEnum.Type, "");
                        _snkCapOPCurrentVif = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false);
                        bool chk = false;
                        if (_snkCapOPCurrentVif != null)
                        {
                            var variable1 = list[i].Value.GetVifElement(USB_PD_Module_C2_Enums.Port_Partner__Supply_Type_1_Ptr__124);

                            // The status helper is applied to the parsed supply-type element. A
                            // false result skips every comparison for this PDO and records that
                            // the VIF supply type is missing.
                            chk = ModuleHelper.TryGetVIFElementStatus_New(parse_fixedSupplyType, st2SinkCapResp, USB_PD_Module_C2_Enums.Port_Partner__Supply_Type_1_Ptr__124, true);

                            if (chk)
                            {
                                // The raw supply type is cast to int and compared with the VIF's
                                // supply type for the same position. A mismatch stops the detailed
                                // comparison for this PDO.
                                if ((int)parse_fixedSupplyType.ParamValue != variable1.Value)
                                {
                                    st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                                    st2SinkCapResp.UpdateTestDesc("Dut Supply type mismatch with VI file");
                                }
                                else
                                {
                                    if (parse_fixedSupplyType.ParamValue == 0)  //Fixed Supply PDO
                                    {
                                        var parse_voltage1 = respMsg.PdoList[i].GetPDOElement(PDOEnum.Voltage, "");
                                        var parse_iop = respMsg.PdoList[i].GetPDOElement(PDOEnum.MaxCurr, "");
                                        // Power in watts is voltage times operating current: 20 V
                                        // at 2.25 A gives 45.
                                        double powerAsSnk = parse_voltage1.DecValue * parse_iop.DecValue;
                                        var port12 = list[i].Value.GetVifElement(USB_PD_Module_C2_Enums.Pdo1_Voltage_Ptr_125);
                                        var port13 = list[i].Value.GetVifElement(USB_PD_Module_C2_Enums.Pdo1_Op_Current_Ptr_122);
                                        // Voltage and current are compared only when both VIF
                                        // elements exist. Otherwise this PDO is skipped without a
                                        // failure, but its power has still been computed.
                                        if (port12 != null && port13 != null)
                                        {
                                            apvh_PowrAsSnk = powerAsSnk;
                                            // Both comparisons use exact equality between the
                                            // decoded reply value and the VIF's DecodedVal.
                                            if (parse_voltage1.DecValue != port12.DecodedVal)
                                            {
                                                st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                                                st2SinkCapResp.UpdateTestDesc("Fixed supply voltage mismatch with respect to VI file, DUT sent"
                                                    + parse_voltage1.DecValue.ToString("##.###") + "~ VIF file" + port12.DecodedVal.ToString("#0.0##"));
                                            }

                                            if (parse_iop.DecValue != port13.DecodedVal)
                                            {
                                                st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                                                st2SinkCapResp.UpdateTestDesc("Fixed supply Operating current mismatch with respect to VI file, DUT sent"
                                                    + parse_iop.DecValue.ToString("##.###") + "~ VIF file" + port13.DecodedVal.ToString("#0.0##"));
                                            }
                                        }
                                    }
                                    else if (parse_fixedSupplyType.ParamValue == 1)  //Battery PDO
                                    {
                                        // A battery PDO carries operating power directly, so that
                                        // value is stored as the sink power without any
                                        // multiplication.
                                        var parse_minVoltage = respMsg.PdoList[i].GetPDOElement(PDOEnum.MinVoltage, "");
                                        var parse_maxVoltage = respMsg.PdoList[i].GetPDOElement(PDOEnum.Voltage, "");
                                        var parse_operPower = respMsg.PdoList[i].GetPDOElement(PDOEnum.OperPower, "");
                                        apvh_PowrAsSnk = parse_operPower.DecValue;

                                        var ChosenElement_22 = list[i].Value.GetVifElement(USB_PD_Module_C2_Enums.Pdo1_MinVoltage_Ptr_121);
                                        var ChosenElement_23 = list[i].Value.GetVifElement(USB_PD_Module_C2_Enums.Pdo1_Voltage_Ptr_122);
                                        if (ChosenElement_22 != null && ChosenElement_23 != null)
                                        {
                                            if (parse_minVoltage.DecValue != ChosenElement_22.DecodedVal)
                                            {
                                                st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                                                st2SinkCapResp.UpdateTestDesc("Battery supply min-voltage mismatch with respect to VI file, DUT sent"
                                                    + parse_minVoltage.DecValue.ToString("##.###") + "~ VIF file" + ChosenElement_22.DecodedVal.ToString("#0.0##"));
                                            }

                                            if (parse_maxVoltage.DecValue != ChosenElement_23.DecodedVal)
                                            {
                                                st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                                                st2SinkCapResp.UpdateTestDesc("Battery supply max-voltage mismatch with respect to VI file, DUT sent" +
                                                parse_maxVoltage.DecValue.ToString("##.###") + "~ VIF file" + ChosenElement_23.DecodedVal.ToString("#0.0##"));
                                            }
                                        }
                                    }
                                    else if (parse_fixedSupplyType.ParamValue == 2) //Variable supply PDO
                                    {
                                        var parse_minVoltage = respMsg.PdoList[i].GetPDOElement(PDOEnum.MinVoltage, "");
                                        var parse_maxVoltage = respMsg.PdoList[i].GetPDOElement(PDOEnum.Voltage, "");
                                        var parse_maxCurrent = respMsg.PdoList[i].GetPDOElement(PDOEnum.MaxCurr, "");
                                        // For a variable supply the power is the maximum voltage
                                        // times the maximum current. For example, 12 V at 3 A
                                        // gives 36.
                                        double powerAsSnk = parse_maxVoltage.DecValue * parse_maxCurrent.DecValue;
                                        apvh_PowrAsSnk = powerAsSnk;

                                        var port15 = list[i].Value.GetVifElement(USB_PD_Module_C2_Enums.Pdo1_MinVoltage_Ptr_121);
                                        var port16 = list[i].Value.GetVifElement(USB_PD_Module_C2_Enums.Pdo1_Voltage_Ptr_122);
                                        var port17 = list[i].Value.GetVifElement(USB_PD_Module_C2_Enums.Pdo1_UC_Extended_Power_120);
                                        var port18 = list[i].Value.GetVifElement(USB_PD_Module_C2_Enums.Pdo1_Op_Current_Ptr_122);
                                        // Port17 is read but takes no part in the checks. Only the
                                        // min-voltage, max-voltage and current elements are
                                        // required to be present.
                                        if (port15 != null && port16 != null && port18 != null)
                                        {
                                            if (parse_minVoltage.DecValue != port15.DecodedVal)
                                            {
                                                st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                                                st2SinkCapResp.UpdateTestDesc("Variable supply min-voltage mismatch with respect to VI file, DUT sent" +
                                                parse_minVoltage.DecValue.ToString("##.###") + "~ VIF file" + port15.DecodedVal.ToString("#0.0##"));
                                            }

                                            if (parse_maxVoltage.DecValue != port16.DecodedVal)
                                            {
                                                st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                                                st2SinkCapResp.UpdateTestDesc("Variable supply max-voltage mismatch with respect to VI file, DUT sent" +
                                                parse_maxVoltage.DecValue.ToString("##.###") + "~ VIF file" + port16.DecodedVal.ToString("#0.0##"));
                                            }

                                            if (parse_maxCurrent.DecValue != port18.DecodedVal)
                                            {
                                                st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                                                st2SinkCapResp.UpdateTestDesc("Variable supply Max power mismatch with respect to VI file, DUT sent" +
                                                parse_maxCurrent.DecValue.ToString("##.###") + "~ VIF file" + port18.DecodedVal.ToString("#0.0##"));
                                            }
                                        }
                                    }
                                    else if (parse_fixedSupplyType.ParamValue == 3) //APDO PDO
                                    {
                                        var parse_minVoltage = respMsg.PdoList[i].GetPDOElement(PDOEnum.MinVoltage, "");
                                        var parse_maxVoltage = respMsg.PdoList[i].GetPDOElement(PDOEnum.Voltage, "");
                                        var parse_maxCurrent = respMsg.PdoList[i].GetPDOElement(PDOEnum.MaxCurr, "");

                                        // APDO values go through ModuleHelper.RoundOff3digits
                                        // before the comparison, while the VIF side is used as
                                        // decoded.
                                        var port19 = list[i].Value.GetVifElement(USB_PD_Module_C2_Enums.Pdo1_MinVoltage_Ptr_121);
                                        var port20 = list[i].Value.GetVifElement(USB_PD_Module_C2_Enums.Pdo1_Voltage_Ptr_122);
                                        var port21 = list[i].Value.GetVifElement(USB_PD_Module_C2_Enums.Pdo1_Iop_Max_Ptr_120);
                                        if (port19 != null && port20 != null && port21 != null)
                                        {
                                            // The APDO power is computed only when the three VIF
                                            // elements exist. Otherwise the power from the
                                            // previous PDO stays in apvh_PowrAsSnk.
                                            double powerAsSnk = parse_maxVoltage.DecValue * parse_maxCurrent.DecValue;
                                            apvh_PowrAsSnk = powerAsSnk;

                                            if (ModuleHelper.RoundOff3digits(parse_minVoltage.DecValue) != port19.DecodedVal)
                                            {
                                                st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                                                st2SinkCapResp.UpdateTestDesc("APDO supply Min Voltage mismatch with respect to VI file, DUT sent" +
                                                parse_minVoltage.DecValue.ToString("##.###") + "~ VIF file" + port19.DecodedVal.ToString());
                                            }

                                            if (ModuleHelper.RoundOff3digits(parse_maxVoltage.DecValue) != port20.DecodedVal)
                                            {
                                                st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                                                st2SinkCapResp.UpdateTestDesc("APDO supply Max Voltage mismatch with respect to VI file, DUT sent" +
                                                parse_maxVoltage.DecValue.ToString("##.###") + "~ VIF file" + port20.DecodedVal.ToString("#0.0##"));
                                            }

                                            if (ModuleHelper.RoundOff3digits(parse_maxCurrent.DecValue) != port21.DecodedVal)
                                            {
                                                st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                                                st2SinkCapResp.UpdateTestDesc("APDO supply Max Current mismatch with respect to VI file, DUT sent" +
                                                parse_maxCurrent.DecValue.ToString("##.###") + "~ VIF file" + port21.DecodedVal.ToString("#0.0##"));
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                                st2SinkCapResp.UpdateTestDesc("VIF Supply type info not updated");
                            }
                        }
                    }
                }
                else
                {
                    st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                    st2SinkCapResp.UpdateTestDesc("Sink cap PDO mismatches with VIF number of sink PDO's");
                }
                // The VIF's PD power-as-sink figure is the upper limit for the power computed in
                // the loop above.
                var port22 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PD_Power_As_Sink_curr_External_Power);

                var chk1 = ModuleHelper.TryGetVIFElementStatus_New(port22, st2SinkCapResp, USB_PD_Module_C2_Enums.PD_Power_As_Sink_curr_External_Power, true);
                // The comparison runs whenever the element is non-null, whatever the status helper
                // returned just before.
                if (port22 != null)
                {
                    // For example, 27 W computed against a VIF figure of 45 passes, while 60 W
                    // would fail.
                    if (apvh_PowrAsSnk > port22.DecodedVal)
                    {
                        st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                        st2SinkCapResp.UpdateTestDesc("PD power as sink mismatch with VIF");
                    }
                    else
                        st2SinkCapResp.UpdateTestResult(TestResult.Passed);
                }
                else
                {
                    st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                    st2SinkCapResp.UpdateTestDesc("VIF info not updated for PD_Power_As_Sink field");
                }
                //check Power rules 
                bool power_succ = Checksinkpowerrules(respMsg);
                // The power-rule verdict is the last result applied to the check.
                if (power_succ)
                {
                    st2SinkCapResp.UpdateTestResult(TestResult.Passed);
                }
                else
                {
                    st2SinkCapResp.UpdateTestResult(TestResult.Failed);
                    st2SinkCapResp.UpdateTestDesc("DUT failed in power rules check");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return st2SinkCapResp;
        }
        /// <summary>
        /// Maps a missing status to NotSupported and passes any other status through unchanged. For
        /// example, null becomes NotSupported and Valid stays Valid.
        /// </summary>
        private static Status? GetNotNullRef(Status? accPR_SRC)
        {
            if (accPR_SRC == null) accPR_SRC = Status.NotSupported;
            return accPR_SRC;
        }

        /// <summary>
        /// Sorts one voltage per PDO into three lists by raw supply type: 0 takes Voltage, while 1
        /// and 2 take MinVoltage. Type 3 is left out. Each list is then scanned in order, and the
        /// flag is overwritten at every step. The flag therefore ends with the last comparison
        /// made, from the last non-empty list among fixed, variable and battery. If every list is
        /// empty, the result is false.
        /// </summary>
        private bool Checksinkpowerrules(PDMessage sinkMsg)
        {
            bool doesitmeetpowerrules = false;

            try
            {
                List<double> fixedpower = new List<double>();
                List<double> variablepower = new List<double>();
                List<double> batterypower = new List<double>();
                for (int i = 0; i < sinkMsg.PdoList.Count; i++)
                {
                    PDOElement supplytype = sinkMsg.PdoList[i].GetPDOElement(PDOEnum.Type, "");
                    if (supplytype.ParamValue == 0)
                    {
                        PDOElement voltage = sinkMsg.PdoList[i].GetPDOElement(PDOEnum.Voltage, "");
                        fixedpower.Add(voltage.DecValue);
                    }
                    else if (supplytype.ParamValue == 1)
                    {
                        PDOElement voltage = sinkMsg.PdoList[i].GetPDOElement(PDOEnum.MinVoltage, "");
                        variablepower.Add(voltage.DecValue);
                    }
                    else if (supplytype.ParamValue == 2)
                    {
                        PDOElement voltage = sinkMsg.PdoList[i].GetPDOElement(PDOEnum.MinVoltage, "");
                        batterypower.Add(voltage.DecValue);
                    }
                }

                double prvpower = 0;
                double toComparewith = 0;

                // prvpower starts at 0, so the first entry always compares as greater. For [5, 9,
                // 15] the last step is 9 < 15, giving true. For [5, 15, 9] the last step is 15 <
                // 9, giving false.
                for (int fix = 0; fix < fixedpower.Count; fix++)
                {
                    toComparewith = fixedpower[fix];
                    if (prvpower < toComparewith)
                        doesitmeetpowerrules = true;
                    else
                        doesitmeetpowerrules = false;

                    prvpower = fixedpower[fix];
                }
                // The reset lets the next list start its comparison from 0 again instead of from
                // the previous list's last voltage.
                prvpower = 0;
                toComparewith = 0;

                for (int fix = 0; fix < variablepower.Count; fix++)
                {
                    toComparewith = variablepower[fix];
                    if (prvpower < toComparewith)
                        doesitmeetpowerrules = true;
                    else
                        doesitmeetpowerrules = false;

                    prvpower = variablepower[fix];
                }
                // Reset again so that the battery list also starts its comparison from 0.
                prvpower = 0;
                toComparewith = 0;

                for (int fix = 0; fix < batterypower.Count; fix++)
                {
                    toComparewith = batterypower[fix];
                    if (prvpower < toComparewith)
                        doesitmeetpowerrules = true;
                    else
                        doesitmeetpowerrules = false;

                    prvpower = batterypower[fix];
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return doesitmeetpowerrules;
        }

        /// <summary>
        /// Counts the VIF sink PDOs whose supply type is set and is not APDO. This count is the
        /// expected number of objects in a Rev 2.0 reply. A null VIF model, or any exception,
        /// leaves the count at 0.
        /// </summary>
        private int GetOnlyPDOs()
        {
            int noOfPDOs = 0;
            try
            {
                var _snkCapOPCurrentVif = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false);
                if (_snkCapOPCurrentVif != null)
                {
                    var ele = _snkCapOPCurrentVif.SinkPDOs;
                    foreach (var pdoCurrVal in ele)
                    {
                        PowerSupplyType? supplyType = pdoCurrVal.Value.GetVifElement(USB_PD_Module_C2_Enums.Port_Partner__Supply_Type_1_Ptr__124);
                        // A PDO with no supply type is not counted, and neither is an APDO. Supply
                        // types Fixed, Fixed, APDO and none therefore give 2.
                        if (supplyType != PowerSupplyType.APDO && supplyType.HasValue)
                            noOfPDOs++;
                    }
                }
            }
            catch (Exception)
            { }
            return noOfPDOs;
        }
    }
}
