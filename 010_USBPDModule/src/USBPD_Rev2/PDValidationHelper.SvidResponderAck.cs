/*
 * Checks a device's Discover SVIDs ACK and Source_Capabilities replies against the values declared
 * in its VIF, and finds the message sequence an interrupt check needs. Each validator reads the
 * expected limits and SVID lists from the VIF model through ModuleHelper.GetVIFNewModel_P1 and
 * writes its verdicts through UpdateTestResult and UpdateTestDesc on the PDTestResult it is
 * passed. The two SVID validators store the parsed response SVIDs in the shared fields
 * uiSVIDLst_Cable and uiSVIDLst, which they reset first. Exceptions are logged instead of being
 * thrown, so callers get the current return value even when parsing fails.
 */
using AppFrameWork;
using NorveVo.AMS_validation;
using SelvaDex;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using static USB_PDModule.ModuleHelper;
using static USB_PDModule.USBPD_Rev2.PDValidationHelper;
using PD_Spec_Revision = SelvaDex.PD_Spec_Revision;
using AMSName = NorveVo.AMS_validation.AMSName;
using AMSStatus = NorveVo.AMS_validation.AMSStatus;
using AtomicMessageSequence = NorveVo.AMS_validation.AtomicMessageSequence;
using GetDesiredAMS_Param = NorveVo.AMS_validation.GetDesiredAMS_Param;
using NorveVo;
using Newtonsoft.Json.Serialization;
using System.Security.Policy;
using System.Windows.Controls;

namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        #region Validation


        /// <summary>
        /// Checks a cable's Discover SVIDs ACK against the cable SVID list and the Num_SVIDs
        /// min/max fields in the VIF. It returns false only when a Responds_To_Discov_SOP field is
        /// Implementation_Dependent; otherwise the outcome is carried by objtestResult.
        /// </summary>
        public bool Validate_SVID_Responder_ACK_Cable_TestCase(PDTestResult objtestResult, PDMessage respMsg)
        {
           
            // The shared field is reset before any check, so an early return or an exception
            // leaves an empty list rather than SVIDs from an earlier run.
            uiSVIDLst_Cable = new List<uint>();
            bool functionResult = true;
            try
            {
                // Both the DFP and the UFP variants of Responds_To_Discov_SOP are read, because
                // the following branches need the pair to decide whether the device is expected to
                // answer at all.
                Status? resdfp = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PID_CTS_RESPONDS_TO_DISCOV_SOP_DFP);
                Status? resufp = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PID_CTS_RESPONDS_TO_DISCOV_SOP_UFP);
                // If either field is Implementation_Dependent, no decision can be made, so the
                // test fails at once and asks for the VIF to be corrected.
                if (resdfp == Status.Implementation_Dependent || resufp == Status.Implementation_Dependent)
                {
                    objtestResult.UpdateTestResult(TestResult.Fail);
                    objtestResult.UpdateTestDesc("Check the VIF field [Responds_To_Discov_SOP_DFP and Responds_To_Discov_SOP_UFP ] in VIF and re-run the test case, if required");
                    return false;
                }
                else if(resdfp == Status.RFU_N_A_NOT_APPLICABLE_1 && resufp == Status.RFU_N_A_NOT_APPLICABLE_1)
                {
                    objtestResult.UpdateTestResult(TestResult.Fail);
                    // This branch is reached only when both fields are RFU_N_A_NOT_APPLICABLE_1,
                    // so an ACK arrived although the VIF declares no response for either role.
                    objtestResult.UpdateTestDesc("DUT respond with ACK for the tester initiated SVID but VIF filed 'Responds_To_Discov_SOP_UFP' :" + resdfp?.DeclaredName() + "and 'Responds_To_Discov_SOP_DFP' :" + resufp?.DeclaredName());
                }
                else
                {
                    // At least one role is declared as responding, so the SVIDs are parsed out of
                    // the ACK and kept in the shared field.
                    uiSVIDLst_Cable = GetSVIDList(respMsg);

                    VIFElementClass min = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PID_CTS_CABLE_NUM_SVIDS_MIN);
                    // Each limit is checked for a usable VIF value before it is used, and both
                    // checks run before the combined test below.
                    bool isMinValid = TryGetVIFElementStatus_New(min, objtestResult, USB_PD_Module_C2_Enums.PID_CTS_CABLE_NUM_SVIDS_MIN);
                    VIFElementClass max = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PID_CTS_CABLE_NUM_SVIDS_MAX);
                    bool isMaxValid = TryGetVIFElementStatus_New(max, objtestResult, USB_PD_Module_C2_Enums.PID_CTS_CABLE_NUM_SVIDS_MAX);
                    // This is the number of cable SVID entries declared in the VIF, used for the
                    // exact-count comparison.
                    var lst = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).CableSVIDs.Count;
                    // When either limit is unusable, neither the count check nor the range check
                    // runs.
                    if (isMinValid & isMaxValid)
                    {
                        // The number of SVIDs in the ACK must equal the number of cable SVIDs
                        // listed in the VIF.
                        if (uiSVIDLst_Cable.Count != lst)
                        {
                            objtestResult.UpdateTestResult(TestResult.Fail);
                            objtestResult.UpdateTestDesc("SVID's mismatch, DUT respond SVID's[" + uiSVIDLst_Cable.Count + "] VI File SVID's [" + lst + "]");
                        }

                        // The count must also lie within [min, max] inclusive. For example, with
                        // min 1 and max 4, a reply carrying 5 SVIDs fails and a reply carrying 4
                        // passes.
                        if (uiSVIDLst_Cable.Count < min.SpecVal
                            || uiSVIDLst_Cable.Count > max.SpecVal)
                        {
                            objtestResult.UpdateTestResult(TestResult.Fail);
                            objtestResult.UpdateTestDesc(string.Format("SVID's count not in range with SVID min and SVID max. " +
                                    "VIF Min count {0} and VIF max count {1}. Obtained SVID count {2}",
                                    min.SpecVal, max.SpecVal, uiSVIDLst_Cable.Count));
                        }
                        else
                        {
                            objtestResult.UpdateTestResult(USBTestReport.USBTestResult.Pass);
                            objtestResult.UpdateTestDesc("Evalute the number of SVIDs in Discover SVIDs ACK message and checks against VIF fields " +
                                "SVID<X> _SOP, Num_SVIDs_max and Num_SVIDs_min, Number of SVIDs in the Ack message is :" +
                                uiSVIDLst_Cable.Count);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from parsing or from the VIF lookup are only logged, so the method still
                // returns functionResult.
                LogExceptionIntoDebugLogger(ex);
            }
            return functionResult;
        }

        /// <summary>
        /// Checks the first PDO of the Source_Capabilities message sent to the device. It expects
        /// one Fixed Supply PDO with the flag bits cleared except USB Suspended, 5 V, and 500 mA,
        /// and it records a Pass or Fail for each field on result.
        /// </summary>
        public PDTestResult Validate_SrcCapPDO(PDMessage respPdMsg, PDTestResult result)
        {
            try
            {
                // The spec revision is a local constant, so it decides which reserved-bit checks
                // below are run.
                PD_Spec_Revision revision = PD_Spec_Revision.VERSION_REV_3_1;
                //Source_Capabilities power data object Message to DUT
                //Data objects are all of Fixed Supply PDO Type
                if (respPdMsg.iDataObjCnt == 1)
                {
                    // Exactly one data object is expected in the header. Any other count fails,
                    // but the field checks below still run.
                    result.UpdateTestResult(USBTestReport.USBTestResult.Pass);
                }
                else
                {
                    result.UpdateTestResult(USBTestReport.USBTestResult.Fail);
                    result.UpdateTestDesc("Number of Data objects in SrcCap header is not set to 1");
                }
                //Source_Capabilities power data object Message to DUT
                //Data objects are all of Fixed Supply PDO Type

                var dualRolePowerBit = respPdMsg.PdoList[0].GetPDOElement(PDOEnum.DUAL_ROLE_POWER);
                // Every field is read from PdoList[0]. An empty list throws here, and the
                // exception is logged by the catch below.
                var dualRoleDataBit = respPdMsg.PdoList[0].GetPDOElement(PDOEnum.DUAL_ROLE_DATA);
                var unChunkExtMsgBit = respPdMsg.PdoList[0].GetPDOElement(PDOEnum.UNCHUNKED_EXT_MSG);
                var USBSuspendedBit = respPdMsg.PdoList[0].GetPDOElement(PDOEnum.USB_SUSPENDED);
                var unConstBit = respPdMsg.PdoList[0].GetPDOElement(PDOEnum.UNCONSTRAINED_POWER);
                var usbcommunication = respPdMsg.PdoList[0].GetPDOElement(PDOEnum.USB_COMMUNICATION_02);
                var eprBit = respPdMsg.PdoList[0].GetPDOElement(PDOEnum.EPR_MODE);
                var reservedBit_V2 = respPdMsg.PdoList[0].GetPDOElement(PDOEnum.RSVD_1_2);
                var reservedBit = respPdMsg.PdoList[0].GetPDOElement(PDOEnum.RSVD_1);
                var peakCurrent = respPdMsg.PdoList[0].GetPDOElement(PDOEnum.PEAK_CURRENT);
                var voltage = respPdMsg.PdoList[0].GetPDOElement(PDOEnum.VOLTAGE);
                var maxCurrent = respPdMsg.PdoList[0].GetPDOElement(PDOEnum.MAX_CURRENT);

                if (dualRolePowerBit.ParamValue == 0)
                    result.UpdateTestResult(USBTestReport.USBTestResult.Pass);
                else
                {
                    result.UpdateTestResult(USBTestReport.USBTestResult.Fail);
                    result.UpdateTestDesc("Tester PDO Supply type mismatches with vendor info file");
                }
                if (dualRoleDataBit.ParamValue == 0)
                {
                    result.UpdateTestResult(USBTestReport.USBTestResult.Pass);
                }
                else
                {
                    result.UpdateTestResult(USBTestReport.USBTestResult.Fail);
                    result.UpdateTestDesc("Source Capability Dual-Role Data bit is not set to zero");
                }
                if (unChunkExtMsgBit.ParamValue == 0)
                {
                    result.UpdateTestResult(USBTestReport.USBTestResult.Pass);
                }
                else
                {
                    result.UpdateTestResult(USBTestReport.USBTestResult.Fail);
                    result.UpdateTestDesc("Source Capability USB Suspended Supported bit is not set to zero");
                }
                if (USBSuspendedBit.ParamValue == 1)
                {
                    result.UpdateTestResult(USBTestReport.USBTestResult.Pass);
                }
                else
                {
                    result.UpdateTestResult(USBTestReport.USBTestResult.Fail);
                    result.UpdateTestDesc("Source Capability Unconstarined Power bit is not set to one");
                }
                if (unConstBit.ParamValue == 0)
                {
                    result.UpdateTestResult(USBTestReport.USBTestResult.Pass);
                }
                else
                {
                    result.UpdateTestResult(USBTestReport.USBTestResult.Fail);
                    result.UpdateTestDesc("Source Capability USB communications capable bit is not set to zero");
                }
                if (usbcommunication.ParamValue == 0)
                {
                    result.UpdateTestResult(USBTestReport.USBTestResult.Pass);
                }
                else
                {
                    result.UpdateTestResult(USBTestReport.USBTestResult.Fail);
                    result.UpdateTestDesc("Source Capability Dual-Role Data bit is not set to zero");
                }

                if (revision == SelvaDex.PD_Spec_Revision.VERSION_REV_3)
                {
                    if (eprBit.ParamValue == 0)
                        result.UpdateTestResult(USBTestReport.USBTestResult.Pass);
                    else
                    {
                        result.UpdateTestResult(USBTestReport.USBTestResult.Fail);
                        result.UpdateTestDesc("Source Capability Unchunked Extended Message Support bit is not updated as 0");
                    }
                    if (reservedBit_V2.ParamValue == 0)
                        result.UpdateTestResult(USBTestReport.USBTestResult.Pass);
                    else
                    {
                        result.UpdateTestResult(USBTestReport.USBTestResult.Fail);
                        result.UpdateTestDesc("Source Capability EPR Mode Capable bit is not updated as 0");
                    }
                    if (reservedBit.ParamValue == 0)
                        result.UpdateTestResult(USBTestReport.USBTestResult.Pass);
                    else
                    {
                        result.UpdateTestResult(USBTestReport.USBTestResult.Fail);
                        result.UpdateTestDesc("Source Capability reserved bit is not updated as 0");
                    }
                }
                else
                {
                    if (reservedBit.ParamValue == 0)
                        result.UpdateTestResult(USBTestReport.USBTestResult.Pass);
                    else
                    {
                        result.UpdateTestResult(USBTestReport.USBTestResult.Fail);
                        result.UpdateTestDesc("Source Cap reserved bit is not updated as 0");
                    }
                }
                if (peakCurrent.ParamValue == 0)
                    result.UpdateTestResult(USBTestReport.USBTestResult.Pass);
                else
                {
                    result.UpdateTestResult(USBTestReport.USBTestResult.Fail);
                    result.UpdateTestDesc("Source Cap PDO peak current bit is not set to zero");
                }
                // DecValue is compared with 5, which is the 5 V setting named in the failure text.
                if (voltage.DecValue == 5)
                    result.UpdateTestResult(USBTestReport.USBTestResult.Pass);
                else
                {
                    result.UpdateTestResult(USBTestReport.USBTestResult.Fail);
                    result.UpdateTestDesc("Source Cap PDO voltage not in 5V range");
                }
                // The expected value is 500 divided by PDSpecLimits.Thousand, so it matches the
                // 500 mA shown in the failure text in the unit DecValue uses.
                if (maxCurrent.DecValue == 500d / PDSpecLimits.Thousand)
                    result.UpdateTestResult(USBTestReport.USBTestResult.Pass);
                else
                {
                    result.UpdateTestResult(USBTestReport.USBTestResult.Fail);
                    result.UpdateTestDesc(string.Format("{0} PDO max current not in {1}mA range", MsgType.SOURCE_CAPABILITIES.DeclaredName(), 500d));
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the checks early, and result is returned with only the
                // verdicts recorded so far.
                LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }

        /// <summary>
        /// Validates the SVID Responder ACK
        /// </summary>
        /// <param name="respMsg">Response message from DUT.</param>
        /// <returns>Always <c>true</c>; the validation outcome is recorded in the test result.</returns>
        public bool Validate_SVID_Responder_ACK(PDTestResult objTestResult, PDMessage respMsg, bool isSvIDFixed = false)
        {
            // The shared SVID list is cleared first, so an exception during parsing leaves it
            // empty.
            uiSVIDLst = new List<uint>();
            bool functionResult = true;
            try
            {
                // The SVIDs carried in the device's ACK, in the order they appear in the message.
                uiSVIDLst = GetSVIDList(respMsg);
                
                // By default the SOP SVID min/max fields apply. The cable branch below replaces
                // them with the cable fields.
                var sop_Min = USB_PD_Module_C2_Enums.PID_CTS_SVIDS_SOP_MIN;
                var sop_Max = USB_PD_Module_C2_Enums.PID_CTS_SVIDS_SOP_MAX;

                // The VIF SVID entries are sorted by key, and each entry's SVID value is taken.
                // The index of a value in vifSVIDLst therefore reflects its position in the VIF,
                // which the ordered check below depends on.
                var SVIDsTemp = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).SVIDs;
                //For Validation
                List<uint> vifSVIDLst = SVIDsTemp
                    .OrderBy(k => k.Key)
                    .Select(k => ((VIFElementClass)k.Value.GetVifElement(USB_PD_Module_C2_Enums.PID_CTS_VIF_SVIDs_SVID))
                    .SpecVal).ToList();
                var count = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).SVIDs.Count;
                //Cable
                VDM_PRODUCT_Type_Cable? cableType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.PID_CTS_CABLE_TYPE);
                // The cable VIF data is used only when the response came on SOP'. It also needs
                // the device to be a cable, or the VIF cable type to be passive or active.
                if ((ModuleHelper.DUTType == USBPDDeviceType.Cable || cableType == VDM_PRODUCT_Type_Cable.PASIVE || cableType == VDM_PRODUCT_Type_Cable.ACTIVE) && respMsg.sopType == SOP_TYPE.SOP_PRIME)
                {
                    sop_Min = USB_PD_Module_C2_Enums.PID_CTS_CABLE_SVIDS_SOP_MIN_2;
                    sop_Max = USB_PD_Module_C2_Enums.PID_CTS_CABLE_SVIDS_SOP_MAX_2;

                    var SVIDsTemp_Cable = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).CableSVIDs;
                    //For Validation
                    vifSVIDLst = SVIDsTemp_Cable
                        .OrderBy(k => k.Key)
                        .Select(k => ((VIFElementClass)k.Value.GetVifElement(USB_PD_Module_C2_Enums.PID_CTS_VIF_CABLE_SVIDS_SVID_2))
                        .SpecVal).ToList();

                    // The SVID list and the min/max field IDs are all swapped together, so the
                    // checks below compare SOP' responses against the cable declarations only.
                    count = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).CableSVIDs.Count;
                }

                VIFElementClass min = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(sop_Min);
                bool isMinValid = TryGetVIFElementStatus_New(min, objTestResult, sop_Min);
                VIFElementClass max = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(sop_Max);
                bool isMaxValid = TryGetVIFElementStatus_New(max, objTestResult, sop_Max);
                // isSvIDFixed selects which VIF field decides whether the SVIDs must follow the
                // VIF order.
                Status? freeVdmSequence = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(isSvIDFixed ? USB_PD_Module_C2_Enums.PID_CTS_FIXED_SVIDS_VDM_STANDARD_OR_FREE_CHOICE_SEQ : USB_PD_Module_C2_Enums.PID_CTS_DISCOVER_SVIDS_VDM_STANDARD_OR_FREE_CHOICE_SEQ);
                // All SVID checks and the VDO bit check run only when both the min and the max VIF
                // values are usable.
                if (isMinValid & isMaxValid)
                {
                    /*To validate each SVID's in the Discover SVID's response
                    the selected SVID's in the response has the same order
                    as mentioned in the VIF file*/

                    TestResult tr = TestResult.Invalid;
                    bool isFailed = false;

                    // When the VIF field is YES, each response SVID must exist in the VIF and must
                    // appear at a strictly later VIF position than the SVID before it.
                    if(freeVdmSequence == Status.YES)
                    {
                        // A start of -1 lets the first matched SVID sit at any VIF position,
                        // including 0.
                        int previousIndex = -1;                        

                        for (int i = 0; i < uiSVIDLst.Count; i++)
                        {
                            // Example: with VIF [10, 20, 30], the response [10, 30, 20] maps to
                            // indices 0, 2, 1. The index 1 is not above 2, so 20 is reported as an
                            // order mismatch. A repeated SVID such as [10, 10] also fails, because
                            // 0 is not above 0.
                            int index = vifSVIDLst.IndexOf(uiSVIDLst[i]);
                            if (index == -1)
                            {
                                tr = TestResult.Fail;                                
                                isFailed = true;
                                objTestResult.UpdateTestDesc(string.Format("[{0}] Invalid SVID: [{1}] not found in VIF.", tr.DeclaredName(), uiSVIDLst[i]));
                                // Only the first unknown or out-of-order SVID is reported, because
                                // the loop stops there.
                                break;
                            }
                            else if (index <= previousIndex)
                            {
                                tr = TestResult.Fail;                                
                                isFailed = true;
                                objTestResult.UpdateTestDesc(string.Format("[{0}] SVID order mismatch for value [{1}].", tr.DeclaredName(), uiSVIDLst[i]));
                                break;
                            }
                            previousIndex = index;
                        }

                        if (isFailed)
                            objTestResult.UpdateTestResult(tr);
                    }
                    else
                    {
                        // Without the ordered requirement, only membership is checked. Order and
                        // repeats are accepted, and every SVID not in the VIF adds its own failure
                        // description.
                        foreach (uint uiSVID in uiSVIDLst)
                        {
                            if (!vifSVIDLst.Contains(uiSVID))
                            {
                                tr = TestResult.Fail;
                                objTestResult.UpdateTestResult(tr);
                                objTestResult.UpdateTestDesc(string.Format("[{0}]SVID not found in {1} {2} message.", tr.DeclaredName(), respMsg.vdmCmd.DeclaredName(), respMsg.vdmCmdType.DeclaredName()));
                                isFailed = true;
                            }

                        }
                    }
                    
                    // A Pass with the explanation is recorded only when neither check found a
                    // problem.
                    if (!isFailed)
                    {
                        objTestResult.UpdateTestResult(USBTestReport.USBTestResult.Pass);
                        objTestResult.UpdateTestDesc(string.Format("[PASS] All SVIDs in {0} {1} message are valid as per VIF and VIF field {2} set to {3}.", respMsg.vdmCmd.DeclaredName(),
                            respMsg.vdmCmdType.DeclaredName(), (isSvIDFixed ? USB_PD_Module_C2_Enums.PID_CTS_FIXED_SVIDS_VDM_STANDARD_OR_FREE_CHOICE_SEQ :
                            USB_PD_Module_C2_Enums.PID_CTS_DISCOVER_SVIDS_VDM_STANDARD_OR_FREE_CHOICE_SEQ).DeclaredName(), freeVdmSequence?.DeclaredName()));
                    }

                    //Validate the minimum, maximum no of SVIDs
                    tr = uiSVIDLst.Count >= min.SpecVal && uiSVIDLst.Count <= max.SpecVal ? TestResult.Pass : TestResult.Fail;
                    objTestResult.UpdateTestResult(tr);
                    objTestResult.UpdateTestDesc(string.Format("[{0}]Evaluate the number of SVIDs in {1} {2} message and checks against VIF fields ", tr.DeclaredName(), respMsg.vdmCmd.DeclaredName(), respMsg.vdmCmdType.DeclaredName()) +
                        string.Format("{0} : {1} and ", (isSvIDFixed ? USB_PD_Module_C2_Enums.PID_CTS_CABLE_SVIDS_SOP_MAX_2 : USB_PD_Module_C2_Enums.PID_CTS_SVIDS_SOP_MAX).DeclaredName(), max.SpecVal) +
                        string.Format("{0}: {1}, ", (isSvIDFixed ? USB_PD_Module_C2_Enums.PID_CTS_CABLE_SVIDS_SOP_MIN_2 : USB_PD_Module_C2_Enums.PID_CTS_SVIDS_SOP_MIN).DeclaredName(), min.SpecVal) +
                        string.Format("Number of SVIDs in the {0} {1} message is : {2}.", respMsg.vdmCmd.DeclaredName(), respMsg.vdmCmdType.DeclaredName(), uiSVIDLst.Count));
					// The VDO bit contents are checked last, and only when both VIF limits were
					// valid.
					ValidateVdoSvIdBitData(objTestResult, respMsg);

				}
            }
            catch (Exception ex)
            {
                // Exceptions are logged and the method still returns true.
                LogExceptionIntoDebugLogger(ex);
            }
            return functionResult;
        }

        /// <summary>
        /// Finds the requested Discover Identity or Discover SVIDs sequence between iStAMS and
        /// iSpAMS on SOP, hands it to VDM_Response_Interrupt_PD, and returns that call's message.
        /// It returns null when no sequence is found or an exception occurs.
        /// </summary>
        public PDMessage Get_VDM_Response_Interrupt_by_PD(int iStAMS, int iSpAMS, PDTestResult objTestCase,
            AMSName amsName = AMSName.DISCOVER_IDENTITY, int ioccur = 0, AMSStatus amsStus = AMSStatus.Success, PD_Spec_Revision rev = PD_Spec_Revision.VERSION_REV_2_0)
        {
            PDMessage sentMsg = null;
            try
            {
			
                string amsNameStr = "";
                // Discover Identity is the default target command. Any AMS name other than the two
                // handled here keeps it and gets an empty label.
                VDM_CMD tgtCmd = VDM_CMD.DISCOVER_IDENTITY;
                if (amsName == AMSName.DISCOVER_IDENTITY)
                {
                    amsNameStr = "Discover ID";
                }
                else if (amsName == AMSName.DISCOVERY_SVIDS)
                {
                    amsNameStr = "Discover SVID";
                    tgtCmd = VDM_CMD.DISCOVER_SVIDs;
                }
                else
                    amsNameStr = "";
                bool blAMSFound = false;

                // The search is limited to SOP, and ioccur and amsStus select which occurrence and
                // outcome of the AMS to match.
                GetDesiredAMS_Param reqAMSParam = new GetDesiredAMS_Param(iStAMS, iSpAMS, amsName, SOP_TYPE.SOP, false, false, false);
                AtomicMessageSequence amsContext = GetDesiredAMS(reqAMSParam, true, ioccur, amsStus);
                if (amsContext != null)
                {
                    blAMSFound = true;
					// sentMsg is still null when passed, and the message returned by the call
					// becomes the result of this method.
					sentMsg = VDM_Response_Interrupt_PD(objTestCase, amsStus, sentMsg, amsNameStr, tgtCmd, amsContext, rev);
                }
                else
                {
                    // As a fallback, the same search is repeated with the status set to Success.
                    // amsStus is reassigned inside the argument, so Success is also what gets
                    // passed to VDM_Response_Interrupt_PD.
                    reqAMSParam = new GetDesiredAMS_Param(iStAMS, iSpAMS, amsName, SOP_TYPE.SOP, false, false, false);
                    amsContext = GetDesiredAMS(reqAMSParam, true, ioccur, amsStus = AMSStatus.Success);
                    if (amsContext != null)
                    {
                        blAMSFound = true;
						sentMsg = VDM_Response_Interrupt_PD(objTestCase, amsStus, sentMsg, amsNameStr, tgtCmd, amsContext, rev);
                    }
                }
				
				// The test is failed only when neither search found the sequence. In that case
				// sentMsg stays null.
				if (blAMSFound == false)
                {
                    objTestCase.UpdateTestDesc("Check the " + amsNameStr + " AMS and rerun the test case");
                    objTestCase.UpdateTestResult(USBTestReport.USBTestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                // After an exception, whatever sentMsg holds at that point is returned, possibly
                // null.
                LogExceptionIntoDebugLogger(ex);
            }
            return sentMsg;
        }
        #endregion
    }
}
