/*
 * Runs DisplayPort Alternate Mode and VCONN checks against a device under test. Each check sends
 * PD commands through objTester, waits, and then searches the captured CC-line list
 * objTestComm.m_StrmSrv.GetCCLineMsg for the tester's request and the DUT's reply. The TC_10_2_x
 * entry points first read VIF fields to decide whether the test applies. If it does not, they
 * record Info and skip; otherwise they bring up the UFP, send a DisplayPort_Status VDO, and pass
 * the capture to ProperpinAssignmentTestVIFValidation or to the m_DpTestEngine field. Several
 * methods snapshot the capture count before sending so that later searches only see newer packets.
 * Verdicts go into the test result object passed in, and exceptions are caught and logged.
 */
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static SelvaDex.PDOEnum;
using static SelvaDex.USB_PD_Module_C2_Enums;
using VDM_CMD = SelvaDex.VDM_CMD;
using MsgType = SelvaDex.MsgType;
using MsgTypeSec = SelvaDex.MsgTypeSec;
using Status = SelvaDex.Status;
using DP_Alt_Mode_Device_Type = SelvaDex.DP_Alt_Mode_Device_Type;
using SOP_DP_Capability = SelvaDex.SOP_DP_Capability;

namespace USB_PDModule
{
    public partial class DPAltModeFactory
    {
        /// <summary>
        /// Checks the DUT's Discover Identity reply. It finds the tester-initiated Discover_Id
        /// first, then the responder reply, and passes when UFP_D_Pin_Assignment is nonzero. With
        /// captiveCableCheck it also compares the VIF Captive_Cable_Support value with the reply's
        /// Connector_Type. Any failed step sets the return to false. An exception is only logged,
        /// so the return then reflects only the steps finished before the throw, which is true if
        /// none had failed.
        /// </summary>
        public bool ProperpinAssignmentTestVIFValidation(TestCaseHelper.TestCaseDetails SubTestObj, bool captiveCableCheck = false)
        {
            bool returnVal = true;
            try
            {

                // Declared outside the first branch because the captive cable check below reuses
                // the same reply. It stays null when either search fails.
                PDMessage ufpDiscoverIDMsg = null;

                // Both patterns match SOP Discover_Id VDMs and differ only in Initiator versus
                // Responder and in the boolean argument.
                ValidateMsgSeq ufp_D_valdMsgSeq = new ValidateMsgSeq(VDM_CMD.Discover_Id, VDM_CMD_Type.Initiator, true, 0, SOP_TYPE.SOP, 0, MsgType.VDM);
                ValidateMsgSeq sop_valdMsgSeq = new ValidateMsgSeq(VDM_CMD.Discover_Id, VDM_CMD_Type.Responder, false, 0, SOP_TYPE.SOP, 0, MsgType.VDM);

                // The whole capture is searched rather than a slice taken after a snapshot, so any
                // matching exchange already in the capture may be the one found.
                PDMessage PDMsg = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, ufp_D_valdMsgSeq);
                if (PDMsg != null)
                {
                    SubTestObj.TestResultObject.MapPacketDetails(PDMsg, SubTestObj.TestResultObject);
                    ufpDiscoverIDMsg = objTestComm.objHelper.Get_VDM_Message(objTestComm.m_StrmSrv.GetCCLineMsg, sop_valdMsgSeq);
                    if (ufpDiscoverIDMsg != null)
                    {
                        SubTestObj.TestResultObject.MapPacketDetails(ufpDiscoverIDMsg, SubTestObj.TestResultObject);
                        // PdoList[1] is read as the first data object after the header. If
                        // TryGetHeaderMsgElement finds no UFP_D_Pin_Assignment field, the result is
                        // recorded as Fail.
                        if (UsbPDHelper.TryGetHeaderMsgElement(ufpDiscoverIDMsg.PdoList[1], UFP_D_Pin_Assignment, out PDOElement UFP_D_Pin_Assignmentpdoel))
                        {
                            // Zero fails and any nonzero value passes. Either way the value is
                            // echoed in the description, e.g. a value of 12 gives
                            // "UFP_D_PinAssignment :12".
                            if (UFP_D_Pin_Assignmentpdoel.ParamValue != 0)
                            {
                                SubTestObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                                SubTestObj.TestResultObject.UpdateTestDesc("UFP_D_PinAssignment :" + UFP_D_Pin_Assignmentpdoel.ParamValue.ToString());
                            }
                            else
                            {
                                SubTestObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                                SubTestObj.TestResultObject.UpdateTestDesc("UFP_D_PinAssignment :" + UFP_D_Pin_Assignmentpdoel.ParamValue.ToString());
                                returnVal = false;
                            }
                        }
                        else
                        {
                            SubTestObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                            SubTestObj.TestResultObject.UpdateTestDesc("UFP_D_PinAssignment : not found in the Discover Identity response");
                            returnVal = false;
                        }
                        // UFP_D_Pin_Assignmentpdoel is null here when TryGetHeaderMsgElement
                        // returned false.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, " UFP_D_PinAssignment: " + UFP_D_Pin_Assignmentpdoel?.ParamValue.ToString());
                    }
                    else
                    {
                        SubTestObj.TestResultObject.UpdateTestDesc("[FAIL] :: Check the Disc Mode response from the DUT");
                        SubTestObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                        returnVal = false;
                    }
                }
                else
                {
                    // NI marks that the tester's own request was not seen, as distinct from a DUT
                    // failure.
                    SubTestObj.TestResultObject.UpdateTestDesc("Check the Disc Mode Initiated by the Tester");
                    SubTestObj.TestResultObject.UpdateTestResult(TestResult.NI);
                    returnVal = false;
                }
                // This check runs even when the pin assignment step failed. In that case
                // ufpDiscoverIDMsg may be null and CaptiveStatus stays 0.
                if (captiveCableCheck)
                {
                    PDOElement paramElementsToValidateSOP = new PDOElement();
                    int CaptiveStatus = 0;
                    Status? Captive_Cable_Support_VIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(Captive_Cable_Support);
                    // Maps Enable to 1, Disable to 0, and anything else, including null, to -1.
                    // Because CaptiveStatus is only ever 0 or 1, a -1 can never match, so an unset
                    // VIF value fails this check.
                    int type_C_cable_status = Captive_Cable_Support_VIF == Status.Enable ? 1 : (Captive_Cable_Support_VIF == Status.Disable ? 0 : -1);
                    if (ufpDiscoverIDMsg != null)
                    {
                        SubTestObj.TestResultObject.MapPacketDetails(ufpDiscoverIDMsg, SubTestObj.TestResultObject);
                        if (UsbPDHelper.TryGetHeaderMsgElement(ufpDiscoverIDMsg.PdoList[1], PDOEnum.Connector_Type, out paramElementsToValidateSOP))
                        {
                            // Connector_Type 0 maps to 1 and 1 maps to 0; any other value leaves
                            // 0. Example: VIF Enable gives 1 and Connector_Type 0 gives 1, so the
                            // check passes, while VIF Enable with Connector_Type 1 fails.
                            if (paramElementsToValidateSOP.DecValue == 0) CaptiveStatus = 1;
                            else if (paramElementsToValidateSOP.DecValue == 1) CaptiveStatus = 0;
                        }
                    }

                    // When no reply was found, CaptiveStatus remains 0, so a VIF value of Disable
                    // still passes here.
                    if (type_C_cable_status == CaptiveStatus)
                    {
                        SubTestObj.TestResultObject.UpdateTestDesc("[PASS] : Captive Cable Check");
                        SubTestObj.TestResultObject.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        SubTestObj.TestResultObject.UpdateTestDesc("[FAIL] : Captive Cable Check");
                        SubTestObj.TestResultObject.UpdateTestResult(TestResult.Fail);
                        returnVal = false;
                    }
                }
            }
            catch (Exception e)
            {
                // Logs the method name and exception, but returnVal is left as it was at the
                // throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e.ToString());
            }
            return returnVal;
        }

        /// <summary>
        /// Copies CCLinePackets from startIndex to the end into a new list; for example, startIndex
        /// 3 with 5 packets gives packets 3 and 4. A startIndex at or beyond Count yields an empty
        /// list. A negative startIndex throws on the first index, and a null list throws on Count.
        /// Both exceptions are caught and logged, so the method still returns an empty list.
        /// </summary>
        public List<PDMessage> GetRangeCCLinePacketsBetweenRange(int startIndex, List<PDMessage> CCLinePackets)
        {
            List<PDMessage> messages = new List<PDMessage>();
            try
            {
                for (int i = startIndex; i < CCLinePackets.Count; i++)
                {
                    messages.Add(CCLinePackets[i]);
                }
            }
            catch (Exception)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "CBHelper -->> GetRangeCCLinePacketsBetweenRange()");
            }
            return messages;
        }

        /// <summary>
        /// Sends a DisplayPort_Status VDM from the tester and searches only the packets captured
        /// after the send. If the tester's request is there but no responder reply is found, the
        /// result is marked Info; every other outcome leaves the result untouched. Returns false
        /// only when an exception is thrown.
        /// </summary>
        public bool ValidateInfoOnlyTestCase(TestCaseHelper.TestCaseDetails testobj)
        {
            bool result = true;
            try
            {
                // The snapshot is taken before sending so that the range built below excludes
                // earlier traffic.
                int oldMsgCount = objTestComm.m_StrmSrv.GetCCLineMsg.Count;
                uint val = objTester.GetVdoDpAltModeStatus_Response_UFP(0xFF01, 1, 0, 1, 0, 0, 0, 1, 0);
                // BitConverter.GetBytes turns the 32-bit VDO into four bytes in the machine's byte
                // order, which is little-endian on common hardware.
                byte[] statusMsg = BitConverter.GetBytes(val);
                objTester.SendRuntimeCommand(VDM_CMD.DisplayPort_Status, statusMsg, SOP_TYPE.SOP);
                // The capture is read right after this wait, so a reply counts only if it is
                // captured by then.
                objTestComm.WaitFor(4000);

                List<PDMessage> CCmsgsRange = objTestComm.m_StrmSrv.GetCCLineMsg;
                List<PDMessage> rangeCCLineMsg = GetRangeCCLinePacketsBetweenRange(oldMsgCount, CCmsgsRange);

                ValidateMsgSeq initiatorStatus = new ValidateMsgSeq(VDM_CMD.DisplayPort_Status, VDM_CMD_Type.Initiator, true, 0, SOP_TYPE.SOP, 0, MsgType.VDM);
                ValidateMsgSeq responderStatus = new ValidateMsgSeq(VDM_CMD.DisplayPort_Status, VDM_CMD_Type.Responder, true, 0, SOP_TYPE.SOP, 0, MsgType.VDM);

                PDMessage initiator = objTestComm.objHelper.Get_VDM_Message(rangeCCLineMsg, initiatorStatus);

                // If the tester's request itself is missing, nothing is recorded and the result
                // stays as earlier steps left it.
                if (initiator != null)
                {
                    PDMessage responder = objTestComm.objHelper.Get_VDM_Message(rangeCCLineMsg, responderStatus);
                    if (responder == null)
                    {
                        testobj.TestResultObject.UpdateTestDesc("DUT failed to respond with ACK for the Status Update message initiated by the tester");
                        testobj.TestResultObject.UpdateTestResult(TestResult.Info);
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DPAltModeFactory -->> ValidateInfoOnlyTestCase() " + e.ToString());
                result = false;
            }
            return result;
        }

        /// <summary>
        /// The return reflects only the UFP bring-up. The Boolean from ValidateInfoOnlyTestCase is
        /// ignored; its only effect is a possible Info result written into testObj.
        /// </summary>
        public bool TC_10_2_4_Time_from_HPD_Event_to_PD_Message(TestCaseHelper.TestCaseDetails testObj)
        {
            bool result = true;
            try
            {
                result = TC_10_1_1_Bring_Up_UFP(testObj.TestResultObject, null, true, false);
                if (result)
                {
                    ValidateInfoOnlyTestCase(testObj);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DPAltModeFactory -->> TC_10_2_4_Time_from_HPD_Event_to_PD_Message()" + e.ToString());
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Runs only for a DUT whose VIF device type is Device or Both and whose capability is
        /// DP_v1p3_Multi_Function or USB_v_2p0_Multi_Function. Any other combination records Info
        /// with the reason and returns false.
        /// </summary>
        public bool TC_10_2_5_Proper_Pin_Assignment_Support_for_Recep(TestCaseHelper.TestCaseDetails testObj)
        {
            bool result = false;
            try
            {
                USBPD_Rev2.PDValidationHelper pdValidationHelper = new USBPD_Rev2.PDValidationHelper(objConfigHelp);
                pdValidationHelper.GetApplicableVIFFields(out DP_Alt_Mode_Device_Type dp_Alt_Mode_Device_Type, out SOP_DP_Capability dp_Capability, out DPAM_Version dpam_Version);
                if (dp_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.Device || dp_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.Both)
                {
                    if (dp_Capability == SOP_DP_Capability.DP_v1p3_Multi_Function || dp_Capability == SOP_DP_Capability.USB_v_2p0_Multi_Function)
                    {
                        Status? Captive_Cable_Support_VIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Captive_Cable_Support);
                        // If the Captive_Cable_Support value cannot be used, the method returns
                        // false at once, and this path does not reach the Stop_Service call at the
                        // end.
                        if (!ModuleHelper.TryGetVIFElementStatus_New(Captive_Cable_Support_VIF, testObj.TestResultObject, USB_PD_Module_C2_Enums.Captive_Cable_Support, true))
                        {
                            return false;
                        }
                        // A captive cable makes this test Info and leaves result as false.
                        if (Captive_Cable_Support_VIF == Status.Enable)
                        {
                            testObj.TestResultObject.UpdateTestDesc("UUT has a Captive Cable, test skipped ");
                            testObj.TestResultObject.UpdateTestResult(TestResult.Info);
                        }
                        else
                        {
                            // The DisplayPort_Status message is sent whether or not bring-up
                            // succeeded; only the validation steps below depend on result.
                            result = TC_10_1_1_Bring_Up_UFP(testObj.TestResultObject, null, true, false);
                            uint val = objTester.GetVdoDpAltModeStatus_Response_UFP(0xFF01, 0, 0, 1, 0, 0, 0, 1, 0);
                            byte[] statusMsg = BitConverter.GetBytes(val);
                            objTester.SendRuntimeCommand(VDM_CMD.DisplayPort_Status, statusMsg, SOP_TYPE.SOP);
                            objTestComm.WaitFor(4000);
                            if (result == true)
                            {
                                bool subtestResult = true;

                                // Passing true adds the captive cable comparison, and the engine
                                // check runs only if all of that passes. The new engine is stored
                                // in m_DpTestEngine, the field TC_10_2_6 and TC_10_2_7 also call
                                // into. The returned value stays the bring-up result; these
                                // verdicts appear only in the test result object.
                                subtestResult = ProperpinAssignmentTestVIFValidation(testObj, true);
                                if (subtestResult)
                                {
                                    m_DpTestEngine = new DisplayportTestEngine();
                                    m_DpTestEngine.TC_10_2_5_UFP(testObj.TestResultObject, objTestComm.m_StrmSrv.GetCCLineMsg);
                                }
                            }
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Info);
                        testObj.TestResultObject.UpdateTestDesc($"This test case is not applicable for DP_Capability : {dp_Capability.DeclaredName()}");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Info);
                    testObj.TestResultObject.UpdateTestDesc($"This test case is not applicable for DP_Alt_Mode_Device_Type : {dp_Alt_Mode_Device_Type.DeclaredName()}");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DPAltModeFactory-> TC_10_2_5_Proper_Pin_Assignment_Support_for_Recept()" + ex.ToString());
            }
            // Runs on every path that reaches the end, including after a caught exception.
            objTestComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            return result;
        }

        /// <summary>
        /// Applies only when the VIF device type is Reserved and the capability is
        /// USB_v_2p0_Multi_Function; otherwise Info is recorded. After a successful bring-up it
        /// sends the same status VDO as TC_10_2_5 and validates the Discover Mode ACK pin
        /// assignments with 16 and 16 as arguments. It uses m_DpTestEngine as currently assigned
        /// and does not create it.
        /// </summary>
        public bool TC_10_2_6_Proper_Pin_Assignment_Supp(TestCaseHelper.TestCaseDetails testObj)
        {
            bool result = false;
            try
            {
                USBPD_Rev2.PDValidationHelper pdValidationHelper = new USBPD_Rev2.PDValidationHelper(objConfigHelp);
                pdValidationHelper.GetApplicableVIFFields(out DP_Alt_Mode_Device_Type dp_Alt_Mode_Device_Type, out SOP_DP_Capability dp_Capability, out DPAM_Version dpam_Version);

                if (dp_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.Reserved)
                {
                    if (dp_Capability == SOP_DP_Capability.USB_v_2p0_Multi_Function)
                    {
                        result = TC_10_1_1_Bring_Up_UFP(testObj.TestResultObject, null, true, false);
                        if (result == true)
                        {
                            uint val = objTester.GetVdoDpAltModeStatus_Response_UFP(0xFF01, 0, 0, 1, 0, 0, 0, 1, 0);
                            byte[] statusMsg = BitConverter.GetBytes(val);
                            objTester.SendRuntimeCommand(VDM_CMD.DisplayPort_Status, statusMsg, SOP_TYPE.SOP);
                            objTestComm.WaitFor(4000);
                            m_DpTestEngine.TG_DiscoverModeAckMsg_PinAssignment_Validation(testObj.TestResultObject, objTestComm.m_StrmSrv.GetCCLineMsg, 16, 16);
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Info);
                        testObj.TestResultObject.UpdateTestDesc($"This test case is not applicable for DP_Capability : {dp_Capability.DeclaredName()}");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Info);
                    testObj.TestResultObject.UpdateTestDesc($"This test case is not applicable for DP_Alt_Mode_Device_Type : {dp_Alt_Mode_Device_Type.DeclaredName()}");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DPAltModeFactory-> TC_10_2_5_Proper_Pin_Assignment_Support_for_Recept()" + ex.ToString());
            }
            objTestComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            return result;
        }

        /// <summary>
        /// Applies only to a Device with DP_v1p3_Multi_Function. Bring-up runs before the captive
        /// cable query, so a DUT without a captive cable is brought up and then skipped as Info. In
        /// that case the method still returns the bring-up result.
        /// </summary>
        public bool TC_10_2_7_Proper_Pin_Assignment_Support_for_Adap(TestCaseHelper.TestCaseDetails testObj, bool Type_C_DP = false)
        {
            bool result = false;
            try
            {
                USBPD_Rev2.PDValidationHelper pdValidationHelper = new USBPD_Rev2.PDValidationHelper(objConfigHelp);
                pdValidationHelper.GetApplicableVIFFields(out DP_Alt_Mode_Device_Type dp_Alt_Mode_Device_Type, out SOP_DP_Capability dp_Capability, out DPAM_Version dpam_Version);
                if (dp_Alt_Mode_Device_Type == DP_Alt_Mode_Device_Type.Device)
                {
                    if (dp_Capability == SOP_DP_Capability.DP_v1p3_Multi_Function)
                    {
                        result = TC_10_1_1_Bring_Up_UFP(testObj.TestResultObject, null, true, false);
                        bool captiveCableCheck = ValidateCativeCableSupportCaps(testObj);
                        if (!captiveCableCheck)
                        {
                            testObj.TestResultObject.UpdateTestDesc("UUT does not have Captive Cable, test skipped");
                            testObj.TestResultObject.UpdateTestResult(TestResult.Info);
                        }
                        else if (result == true)
                        {
                            // Unlike TC_10_2_5, the status VDO here is sent only after a
                            // successful bring-up and a confirmed captive cable.
                            uint val = objTester.GetVdoDpAltModeStatus_Response_UFP(0xFF01, 0, 0, 1, 0, 0, 0, 1, 0);
                            byte[] statusMsg = BitConverter.GetBytes(val);
                            objTester.SendRuntimeCommand(VDM_CMD.DisplayPort_Status, statusMsg, SOP_TYPE.SOP);
                            objTestComm.WaitFor(4000);

                            if (captiveCableCheck)
                            {
                                m_DpTestEngine.TG_DiscoverModeAckMsg_PinAssignment_Validation(testObj.TestResultObject, objTestComm.m_StrmSrv.GetCCLineMsg, 0, 4);
                            }
                            else
                            {
                                m_DpTestEngine.TG_DiscoverModeAckMsg_PinAssignment_Validation(testObj.TestResultObject, objTestComm.m_StrmSrv.GetCCLineMsg, 4, 0);
                            }
                        }
                    }
                    else
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Info);
                        testObj.TestResultObject.UpdateTestDesc($"This test case is not applicable for DP_Capability : {dp_Capability.DeclaredName()}");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.Info);
                    testObj.TestResultObject.UpdateTestDesc($"This test case is not applicable for DP_Alt_Mode_Device_Type : {dp_Alt_Mode_Device_Type.DeclaredName()}");
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DPAltModeFactory-> TC_10_2_5_Proper_Pin_Assignment_Support_for_Recept()" + ex.ToString());
            }
            objTestComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            return result;
        }

        /// <summary>
        /// Read Type_C_State_Machine
        /// </summary>
        public bool Read_Type_C_State_Machine()
        {
            bool isstateMachine = false;
            try
            {

                // Returns true only when the TYPE_C_STATE_MACHINE VIF value equals 2. The unboxing
                // cast requires the stored object to be a uint, so any other boxed type or a null
                // value throws, and the catch leaves the result false.
                object vif_Value = ModuleHelper.VIFInfo_VIF_Port1.GetVIFValueFromElement(PDVendorInfoFields.TYPE_C_STATE_MACHINE).VIFSpecValue;
                uint Type_C_State_Machine = (uint)vif_Value;
                if (Type_C_State_Machine == 2)
                {
                    isstateMachine = true;
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DP -- _10_2_8_Step_2 -->> " + e.ToString());
            }
            return isstateMachine;
        }

        /// <summary>
        /// Has the tester send Get_Sink_Caps, expects a Not_Supported reply from the DUT, and reads
        /// an extracted information field from that reply. A DecValue of 1 sets
        /// IsPotentialVconnSource to true, and any other value sets it to false. Returns true only
        /// when the field is found. On every failure path IsPotentialVconnSource keeps the caller's
        /// value, so callers should initialise it.
        /// </summary>
        public bool GetSinkCaps_and_Capture_UUT_response(TestCaseHelper.PDTestResult testobj, ref bool IsPotentialVconnSource)
        {
            bool result = false;
            try
            {
                // The tester-request search below starts at oldCount - 1, one entry before this
                // snapshot, while the DUT-reply search starts at oldCount.
                int oldCount = objTestComm.m_StrmSrv.GetCCLineMsg.Count;
                objTester.SendCommand(new NorveVo.PDCommandParameter(MsgType.Get_Sink_Caps, SOP_TYPE.SOP, VDM_CMD.Vconn_Swap));
                objTestComm.WaitFor(1000);
                Read_All_Packets_Dynamic_Delay(360, 2);
                Read_All_Packets_Dynamic_Delay(360, 2);
                ValidateMsgSeq tester2TypeCGetSinkCaps = new ValidateMsgSeq(MsgType.Get_Sink_Caps, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Vconn_Swap_Request);
                // The reply pattern matches only Not_Supported, so any other DUT reply to
                // Get_Sink_Caps fails at the next step.
                ValidateMsgSeq uutResp2TestercmdGetSinkCaps = new ValidateMsgSeq(MsgType.Not_Supported, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Vconn_Swap_Request);

                PDMessage tester2TypeCGetSinkCapsMsg = objTestComm.objHelper.GetPDMsgFromList(objTestComm.m_StrmSrv.GetCCLineMsg, tester2TypeCGetSinkCaps, oldCount - 1, true);
                if (tester2TypeCGetSinkCapsMsg != null)
                {
                    PDMessage uutResp2TestercmdGetSinkCapsMsg = objTestComm.objHelper.GetPDMsgFromList(objTestComm.m_StrmSrv.GetCCLineMsg, uutResp2TestercmdGetSinkCaps, oldCount, false);
                    if (uutResp2TestercmdGetSinkCapsMsg != null)
                    {

                        if (UsbPDHelper.TryGetHeaderMsgElement(uutResp2TestercmdGetSinkCapsMsg.PdoList[0], Experimental_Message_Information_Field_Extracted_from_PD_Message, out PDOElement Experimental_Message_Information_Field_Extracted_from_PD_Messagepdoel))
                        {
                            result = true;
                            if (Experimental_Message_Information_Field_Extracted_from_PD_Messagepdoel.DecValue == 1)
                            {
                                IsPotentialVconnSource = true;
                            }
                            else
                            {
                                IsPotentialVconnSource = false;
                            }
                        }
                        else
                        {
                            // The reply was found but lacks the extracted information field, so
                            // this is treated as a DUT failure rather than NI.
                            testobj.UpdateTestDesc("Invalid response from the DUT [For Tester Initiated 'Get_Sink_Cap' ], Check the protocol capture and confirm the failure");
                            testobj.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestDesc("DUT failed to response for the Get_Sink_Cap");
                        testobj.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    testobj.UpdateTestDesc("Tester failed to initiate the Get_Sink_Cap");
                    // NI marks that the tester's own request was not seen in the capture.
                    testobj.UpdateTestResult(TestResult.NI);
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DP -- _10_2_8_Step_3 -->> " + e.ToString());
            }
            return result;
        }

        /// <summary>
        /// Configure the Vconn_Swap
        /// </summary>
        public void Configure_Vconn_Swap(TestCaseHelper.PDTestResult testObj)
        {
            try
            {

                // Sends the tester's Vconn_Swap request without checking any reply.
                // Potential_Vconn_Source searches the capture for this request and for the DUT's
                // response. Exceptions here are only logged.
                objTester.SendCommand(new NorveVo.PDCommandParameter(MsgType.Vconn_Swap, SOP_TYPE.SOP, VDM_CMD.Vconn_Swap));
                objTestComm.WaitFor(1000);
                Read_All_Packets_Dynamic_Delay(360, 6);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DP -- _10_2_8_Step_4 -->> " + e.ToString());
            }
        }

        /// <summary>
        /// Checks how the DUT handles a tester Vconn_Swap found from MsgIndex - 1 onward. No DUT
        /// Accept from MsgIndex on counts as Pass, and an Accept without a later PS_RDY fails. An
        /// Accept followed by PS_RDY leads to a VCONN voltage measurement under load. maxCurrent
        /// sets the loaded step, and enVbus is passed to both loading calls.
        /// </summary>
        public void Potential_Vconn_Source(TestCaseHelper.PDTestResult testObj, int MsgIndex, double maxCurrent, bool enVbus = true)
        {
            try
            {
                bool MsgRecieved = false;
                bool AcceptMsgRecieved = false;
                int AcceptMsgIndex = 0;
                ValidateMsgSeq testerVconn_Swap = new ValidateMsgSeq(MsgType.Vconn_Swap, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Vconn_Swap_Request);
                PDMessage obj_Group_Msg_VConnSwap = objTestComm.objHelper.GetPDMsgFromList(objTestComm.m_StrmSrv.GetCCLineMsg, testerVconn_Swap, MsgIndex - 1, false);
                if (obj_Group_Msg_VConnSwap != null)
                {
                    for (int i = MsgIndex; i < objTestComm.m_StrmSrv.GetCCLineMsg.Count; i++)
                    {
                        // Only a DUT-sent Accept counts; Accept messages from the tester are
                        // skipped.
                        if (objTestComm.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Accept && objTestComm.m_StrmSrv.GetCCLineMsg[i].IsTesterMsg == false)
                        {
                            MsgRecieved = true;
                            AcceptMsgIndex = MsgIndex;
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("VCONN_SwapMsg {0} / MsgIndex {1}", obj_Group_Msg_VConnSwap, MsgIndex));
                            break;
                        }
                    }
                    if (MsgRecieved == true)
                    {
                        // The PS_RDY search starts from MsgIndex and accepts a PS_RDY from either
                        // side.
                        for (int i = AcceptMsgIndex; i < objTestComm.m_StrmSrv.GetCCLineMsg.Count; i++)
                        {
                            if (objTestComm.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.PS_RDY)
                            {
                                AcceptMsgRecieved = true;
                                break;
                            }
                        }
                        if (AcceptMsgRecieved == true)
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PS_Rdy Check -->> Entered :: ");
                            objTester.SetControllerConfiguration(ControllerConfigEnum.VBUS_Discharge);

                            // The first call uses 0 and 0 and the second uses maxCurrent and 1.4.
                            // Only the second message's stop time is used for the measurement.
                            PDMessage Pmin = ExecuteGrpMsg_Vconnloading(true, 0, 0, enVbus);
                            PDMessage Pmax = ExecuteGrpMsg_Vconnloading(true, maxCurrent, 1.4, enVbus);
                            double Lmin = 3;
                            double Lmax = 5.5;
                            LSADC_Channel channel = LSADC_Channel.VCHK1;
                            // Measures VCHK1 unless objTestComm.VconnChnl is VCHK2; any other
                            // channel value still measures VCHK1.
                            if (objTestComm.VconnChnl == LSADC_Channel.VCHK2) channel = LSADC_Channel.VCHK2;
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("Active CCLine Index {0}", objTestComm.VconnChnl.DeclaredName()));
                            if (Pmax != null)
                            {
                                // Averages the channel at Pmax.dStopTime with 0.05 as the window
                                // argument. The check passes when the average is within 3 to 5.5
                                // inclusive: 4.9 passes, while 2.95 and 5.6 fail. If Pmax is null,
                                // no verdict or description is recorded.
                                double V_Down = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)channel, Pmax.dStopTime, 0.05, true);
                                if (V_Down >= Lmin && V_Down <= Lmax)
                                    testObj.UpdateTestResult(TestResult.Pass);
                                else
                                    testObj.UpdateTestResult(TestResult.Fail);
                                testObj.UpdateTestDesc("Vconn voltage :" + V_Down.ToString() + " V, Limit [" + Lmin.ToString() + "~" + Lmax.ToString() + "]V at time " + Pmax.dStopTime);
                            }

                        }
                        else
                        {
                            testObj.UpdateTestDesc("Check the PS_Rdy message after the accept in the Vconn Swap sequence");
                            testObj.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        // Any DUT response other than an Accept, including no response at all, is
                        // recorded as Pass.
                        testObj.UpdateTestDesc("UUT is a Potential Vconn Source and UUT response to Vconn Swap is not Accept");
                        testObj.UpdateTestResult(TestResult.Pass);
                    }
                }
                else
                {
                    testObj.UpdateTestDesc("Tester failed to initiate the Vconn_Swap");
                    // NI marks that the tester's own Vconn_Swap was not found from MsgIndex - 1
                    // onward.
                    testObj.UpdateTestResult(TestResult.NI);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DP -- _10_2_8_Potential_Vconn_Source -->> " + e.ToString());
            }
        }
    }
}
