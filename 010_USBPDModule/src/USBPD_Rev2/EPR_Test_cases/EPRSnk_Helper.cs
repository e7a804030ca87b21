/*
 * Evaluates captured USB Power Delivery traffic for EPR sink test cases and writes pass, fail,
 * skip or error verdicts with descriptions into PDTestResult objects. The EPR, Discover Identity
 * and Hard Reset checks locate an atomic message sequence (AMS) through the validation helper.
 * They turn each element's ObtainedPDMsgIndex into a PDMessage from the port A capture list, then
 * test message types, bit fields, VIF settings or timestamps. Timing checks share
 * ValidateTimeDiff, and the CP methods hand whole sequences to common-procedure classes and copy
 * their outcome back. Methods with a try block log and swallow exceptions, except
 * CheckEPRModeCapable, which rethrows to its caller.
 */
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Timers;
using USB_PDModule.USBPD_Rev2.Common_procedure;
using SelvaDex;
using DUTType = SelvaDex.USBPDDeviceType;
using System.Windows.Forms;
using TestCaseHelper;


namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases
{
    /// <summary>
    /// Keeps no state beyond the two helpers passed to the constructor; every check reads the
    /// capture through them, so both must refer to the current capture before any method here is
    /// called.
    /// </summary>
    public class EPRSnk_Helper
    {
        /// <summary>
        /// Supplies AMS lookups (GetDesiredAMS, GetEPRModeSuccessMsg), the port A capture list
        /// through DataStrmService, voltage and PDO element checks, and the IgnoreList that
        /// SourceCap_HardReset_Validation and HardResetAfterSourceCap append to.
        /// </summary>
        public PDValidationHelper m_ObjPD2Helper = null;
        /// <summary>
        /// Gives Discover_ID and EPR_Mode_Enter their view of the captured messages through
        /// StrmServ, and is passed on to each common-procedure object created in the CP methods.
        /// </summary>
        public USBPDConfigHelper m_ObjConfHelp = null;

        /// <summary>
        /// Stores both helpers as given; a null argument is not rejected here and only surfaces as
        /// a NullReferenceException once a method uses it.
        /// </summary>
        public EPRSnk_Helper(PDValidationHelper objValHelper, USBPDConfigHelper objConfigHelper)
        {
            m_ObjPD2Helper = objValHelper;
            m_ObjConfHelp = objConfigHelper;
        }

        /// <summary>
        /// Returns the enum's description text from GetEnumDescription; any exception is logged and
        /// yields an empty string, so callers get "" rather than a throw.
        /// </summary>
        public string GetTestCond_Name(PDM_TestConditions testCondtionName)
        {
            string testCondName = "";

            try
            {
                testCondName = testCondtionName.GetEnumDescription();
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
                testCondName = "";
            }

            return testCondName;
        }

        /// <summary>
        /// Asks the operator a yes/no question prefixed with the test case's declared name and
        /// returns true only for Yes. When the host runs as the AEM_Report application type no
        /// dialog is shown and true is returned at once. An exception while showing the dialog is
        /// logged and gives false.
        /// </summary>
        public bool ShowMessgeBox(TestCaseDetails ObjTestCaseDetails, string desc_MessageBox)
        {
            bool retVal = false;
            try
            {
                if (FWAppObj.FWHost.ApplicationType == AppType.AEM_Report)
                {
                    retVal = true;
                    return retVal;
                }
                // The shown text is the test case's declared name, one space, then
                // desc_MessageBox; MessageBoxDefaultButton.Button1 makes Yes the default answer of
                // the YesNo pair.
                DialogResult res = FWAppObj.FWHost.ShowMessage(string.Format("{0} ", ObjTestCaseDetails.TestCaseEnum.DeclaredName()) + desc_MessageBox, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                if (res == System.Windows.Forms.DialogResult.Yes)
                    retVal = true;
                else
                    retVal = false;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Builds a fixed, numbered list of voltage transitions for operator text. The chunked
        /// block holds items 1 to 5 and the unchunked block items 6 to 10, and the numbering does
        /// not shift when a block is left out: with chunkMode false and unChunkMode true the text
        /// starts with two newlines and its first item is numbered 6. With both flags false the
        /// result is an empty string.
        /// </summary>
        public string PossibleVoltageTransitions(bool chunkMode = true, bool unChunkMode = true)
        {
            string Str = "";
            if (chunkMode)
                Str = "\nPossible Voltage Transitions : \n" +
                        "\nFor Chunked Mode " +
                        "\n1. Voltage transition from 0V to 5V " +
                            "\n2. Voltage transition from 5V to 28V  " +
                            "\n3. Voltage transition from 28V to 5V  " +
                            "\n4. Voltage transition from 5v to 5V  " +
                            "\n5. Voltage transition from 5V to 0V  ";

            // Appending to Str keeps the chunked block first when both blocks are requested.
            if (unChunkMode)
                Str = Str + "\n\nFor Unchunked Mode " +
                        "\n6. Voltage transition from 0V to 5V " +
                            "\n7. Voltage transition from 5V to 28V  " +
                            "\n8. Voltage transition from 28V to 5V  " +
                            "\n9. Voltage transition from 5v to 5V  " +
                            "\n10. Voltage transition from 5V to 0V  ";

            return Str;
        }

        /// <summary>
        /// EPR_Mode (Request) - Check Request EPR Mode Capable bit
        /// </summary>
        /// <param name="objTestCase_Check1"></param>
        /// <param name="objCurrentIteration"></param>
        /// <param name="VIFCheck"></param>
        /// <returns></returns>
        public bool EPR_Mode_Request(PDTestResult objTestCase_Check1, CurrentIterationDetails objCurrentIteration, bool VIFCheck = false)
        {
            // True is returned whenever the examined Request carries the EPR Mode Capable bit as
            // 1, whatever the VIF comparison records; the pass, fail or error outcome is read from
            // objTestCase_Check1. Paths that find no usable sequence or message, and any logged
            // exception, return false.
            bool retVal = false;
            try
            {
                // Both iteration bounds must be known; -1 in either is treated as no range, and
                // the check is recorded as SKIP.
                if (objCurrentIteration.iStAmsList != -1 && objCurrentIteration.iSPAmsList != -1)
                {
                    // Searches for AMS_02 between the iteration's start and stop AMS indices.
                    GetDesiredAMS_Param paramAMS_Type = new GetDesiredAMS_Param(objCurrentIteration.iStAmsList, objCurrentIteration.iSPAmsList, AMSName.AMS_02);
                    var nextAMS = m_ObjPD2Helper.GetDesiredAMS(paramAMS_Type);
                    PDMessage requestMsg = null;
                    int reqMsgInd = 0;
                    if (nextAMS != null)
                    {
                        // ValidateAMSStatus may swap the found AMS for a completed AMS_02, or one
                        // whose second element is a Request, lying before the Test_Proc_Start
                        // marker; requestMsg and reqMsgInd are still null and 0 at this call.
                        nextAMS = ValidateAMSStatus(reqMsgInd, requestMsg, nextAMS);
                        // Element 0 of the AMS must have been matched to a captured message; a
                        // negative index means the tester's part of the sequence was not seen,
                        // giving SKIP.
                        int reqPdMsgInd = nextAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                        if (reqPdMsgInd < 0)
                        {
                            objTestCase_Check1.UpdateTestResult(TestResult.TC_SKIP);
                            objTestCase_Check1.UpdateTestDesc(string.Format("Couldn't capture Tester's {0} sequence", AMSName.AMS_02.DeclaredName()));
                        }
                        else
                        {
                            m_ObjPD2Helper.CheckVoltageValueForAMS(nextAMS, objTestCase_Check1);
                            // Element 1 holds the UUT's Request; its ObtainedPDMsgIndex indexes
                            // the port A capture list directly, so an out-of-range value throws
                            // and is logged by the outer catch.
                            reqMsgInd = nextAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            requestMsg = m_ObjPD2Helper.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[reqMsgInd];
                            if (requestMsg != null)
                            {
                                objTestCase_Check1.MapPacketDetails(requestMsg, objTestCase_Check1, null);

                                // Reads bit 22 of the first data object, the EPR Mode Capable bit
                                // of a Request Data Object. Example: raw 0x00400000 gives
                                // (0x00400000 >> 22) & 1 = 1; raw 0x00032096 gives 0.
                                uint isEPRModeCapable = ((requestMsg.PdoList[0].PdoRawData >> 22) & 0x1);

                                // A cleared bit is not failed outright: CheckEPRModeCapable looks
                                // for a later Request sent after the VIF's next-request time,
                                // replaces requestMsg through the ref argument with it (or with
                                // null when none exists), and returns that Request's bit.
                                if (isEPRModeCapable == 0)
                                {
                                    isEPRModeCapable = CheckEPRModeCapable(objTestCase_Check1, requestMsg, objCurrentIteration, ref requestMsg);
                                }

                                // requestMsg is null here only when the fallback found no later
                                // Request; CheckEPRModeCapable has already written FAILED for that
                                // case, so nothing more is recorded.
                                if (requestMsg != null)
                                {
                                    // With VIFCheck, the bit is judged against the VIF field
                                    // uEPR_Mode_Capable_Request; without it a 0 bit is a failure.
                                    if (isEPRModeCapable == 0)
                                    {
                                        if (VIFCheck)
                                        {
                                            // A null status gives ERROR with a pointer to the VIF
                                            // field, rather than a protocol verdict.
                                            Nullable<Status> statusValue = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.uEPR_Mode_Capable_Request);

                                            if (statusValue == null)
                                            {
                                                retVal = false;
                                                objTestCase_Check1.UpdateTestResult(TestResult.TC_ERROR);
                                                objTestCase_Check1.UpdateTestDesc(string.Format("Check the {0} in VIF", USB_PD_Module_C2_Enums.uEPR_Mode_Capable_Request.DeclaredName()));

                                            }
                                            else if (statusValue == SelvaDex.Status.COMPLIED)
                                            {
                                                // The VIF declares the field as COMPLIED while the
                                                // UUT sent 0, so the mismatch fails; any other
                                                // non-null status accepts the 0 bit as a pass.
                                                objTestCase_Check1.UpdateTestResult(TestResult.TC_FAILED);
                                                objTestCase_Check1.UpdateTestDesc("Check failed since the EPR mode capable field is set to 0 in the Request message sent by UUT at the protocol index " +
                                                    requestMsg.ActualGlobalIndex + string.Format(", VIF field {0} is set to {1}", USB_PD_Module_C2_Enums.uEPR_Mode_Capable_Request.DeclaredName(), statusValue?.DeclaredName()));
                                            }
                                            else
                                            {
                                                objTestCase_Check1.UpdateTestResult(TestResult.TC_PASS);
                                                objTestCase_Check1.UpdateTestDesc("EPR mode capable field is set to 0 in the Request message sent by UUT at the protocol index " + requestMsg.ActualGlobalIndex +
                                                    string.Format(", VIF field {0} is set to {1}", USB_PD_Module_C2_Enums.uEPR_Mode_Capable_Request.DeclaredName(), statusValue?.DeclaredName()));
                                            }

                                        }
                                        else
                                        {
                                            objTestCase_Check1.UpdateTestResult(TestResult.TC_FAILED);
                                            objTestCase_Check1.UpdateTestDesc("Check failed since the EPR mode capable field is set to 0 in the Request message sent by UUT at the protocol index " +
                                                requestMsg.ActualGlobalIndex);
                                        }
                                    }
                                    else
                                    {
                                        // Mirrors the branch above for a bit of 1: COMPLIED in the
                                        // VIF passes, any other non-null status fails, and null
                                        // gives ERROR.
                                        if (VIFCheck)
                                        {
                                            Nullable<Status> statusValue = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.uEPR_Mode_Capable_Request);
                                            if (statusValue == null)
                                            {
                                                retVal = false;
                                                objTestCase_Check1.UpdateTestResult(TestResult.TC_ERROR);
                                                objTestCase_Check1.UpdateTestDesc(string.Format("Check the {0} in VIF", USB_PD_Module_C2_Enums.uEPR_Mode_Capable_Request.DeclaredName()));
                                            }
                                            else
                                            {
                                                if (statusValue == SelvaDex.Status.COMPLIED)
                                                {
                                                    objTestCase_Check1.UpdateTestResult(TestResult.TC_PASS);
                                                    objTestCase_Check1.UpdateTestDesc("EPR mode capable field is set to 1 in the Request message sent by UUT at the protocol index " +
                                                        requestMsg.ActualGlobalIndex + string.Format(", VIF field {0} is set to {1}", USB_PD_Module_C2_Enums.uEPR_Mode_Capable_Request.DeclaredName(), statusValue?.DeclaredName()));
                                                }
                                                else
                                                {
                                                    objTestCase_Check1.UpdateTestResult(TestResult.TC_FAILED);
                                                    objTestCase_Check1.UpdateTestDesc("Check failed since the EPR mode capable field is set to 1 in the Request message sent by UUT at the protocol index" +
                                                        requestMsg.ActualGlobalIndex + string.Format(" VIF field {0} is set to {1}", USB_PD_Module_C2_Enums.uEPR_Mode_Capable_Request.DeclaredName(), statusValue?.DeclaredName()));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            objTestCase_Check1.UpdateTestResult(TestResult.TC_PASS);
                                            objTestCase_Check1.UpdateTestDesc("EPR Mode capable set to 1 in Request message at protocol index " + requestMsg.ActualGlobalIndex);
                                        }
                                        // Set for every outcome in this branch, including the VIF
                                        // ERROR and FAILED results, so the return only tells the
                                        // caller the bit was seen as 1.
                                        retVal = true;
                                    }
                                }

                            }
                            else
                            {
                                // The capture list held null at element 1's index, so the Request
                                // is treated as not sent.
                                objTestCase_Check1.UpdateTestResult(TestResult.TC_FAILED);
                                objTestCase_Check1.UpdateTestDesc("DUT failed to send the Request message");
                            }
                        }
                    }
                    else
                    {
                        // No AMS_02 was found inside the iteration range.
                        objTestCase_Check1.UpdateTestResult(TestResult.TC_SKIP);
                        objTestCase_Check1.UpdateTestDesc("Check the Power Negotiation AMS and confirm the failure");
                    }
                }
                else
                {
                    objTestCase_Check1.UpdateTestResult(TestResult.TC_SKIP);
                    objTestCase_Check1.UpdateTestDesc("Check the Test Case condition assertion and the AMS sequence and confirm the failure");
                }
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
            return retVal;
        }

        /// <summary>
        /// To get the AMS based on request msg
        /// </summary>
        /// <param name="reqMsgInd"></param>
        /// <param name="requestMsg"></param>
        /// <param name="currentAMS"></param>
        /// <returns></returns>
        public AtomicMessageSequence ValidateAMSStatus(int reqMsgInd, PDMessage requestMsg, AtomicMessageSequence currentAMS)
        {
            // Getting the prot test first message 
            PDMessage testProcStMsg = null;
            // Narrows the AMS_02 choice: collects every AMS_02 starting between currentAMS and the
            // first Test_Proc_Start message after it, prefers the first completed one, and failing
            // that takes the first whose second element maps to a Data_Request. When neither is
            // found, or no Test_Proc_Start follows, currentAMS is returned unchanged. Example:
            // AMS_02 starting at global indices 40 (incomplete) and 55 (complete) with
            // Test_Proc_Start at 70 returns the one at 55.
            List<AtomicMessageSequence> positionAdorsAMSList = new List<AtomicMessageSequence>();

            try
            {
                // Only messages after the current AMS's start index count, so a Test_Proc_Start
                // captured before currentAMS is ignored.
                testProcStMsg = m_ObjPD2Helper.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList.Find(x => x.msgTypeSec == MsgTypeSec.Test_Proc_Start && x.ActualGlobalIndex > currentAMS.GlobalStIndex);
                if (testProcStMsg != null)
                {
                    // Bounds are inclusive at both ends, so currentAMS itself is in the list when
                    // it is an AMS_02 starting before the marker.
                    positionAdorsAMSList = m_ObjPD2Helper.DataStrmService.GetAMSList_PortA.FindAll(x => x.m_AMSName == AMSName.AMS_02 && x.GlobalStIndex <= testProcStMsg.ActualGlobalIndex && x.GlobalStIndex >= currentAMS.GlobalStIndex);
                    if (positionAdorsAMSList.Count > 0)
                    {
                        bool reqAMS = positionAdorsAMSList.Any(x => x.AMSCompletionStatus == AMSStatus.Complete);
                        if (reqAMS)
                        {
                            currentAMS = positionAdorsAMSList.Find(x => x.AMSCompletionStatus == AMSStatus.Complete);
                        }
                        else
                        {
                            foreach (AtomicMessageSequence ams in positionAdorsAMSList)
                            {
                                if (ams.ExpAMS.AmsElement.Count > 1)
                                {
                                    // An unmatched index (0 or below) falls back to 0, so the
                                    // first captured message is examined and the AMS is kept only
                                    // if that message is a Data_Request.
                                    reqMsgInd = ams.ExpAMS.AmsElement[1].ObtainedPDMsgIndex > 0 ? ams.ExpAMS.AmsElement[1].ObtainedPDMsgIndex : 0;
                                    requestMsg = m_ObjPD2Helper.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[reqMsgInd];

                                    if (requestMsg != null && requestMsg.msgType == MsgType.Data_Request)
                                    {
                                        currentAMS = ams;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Any exception, such as an index beyond the capture list, is logged and the last
                // assigned currentAMS is returned.
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }

            return currentAMS;
        }

        /// <summary>
        /// Extracts one bit from one data object of pdMsg, compares it with expectedEPRVal, writes
        /// PASS or FAILED, and returns true on a match; on a mismatch the incoming retVal is
        /// returned unchanged, so a caller passing true gets true back. Example from Discover_ID:
        /// bitIndex 17, pdoIndex 4, expected 1 reads bit 17 of the fifth data object. A null
        /// message is recorded as a failure.
        /// </summary>
        public bool ValidateEPRmodeCapableBit(PDTestResult objTestCase1, bool retVal, PDMessage pdMsg, int bitIndex, int pdoIndex, int expectedEPRVal)
        {
            try
            {

                if (pdMsg != null)
                {
                    // PdoList[pdoIndex] is used without a bounds check; a shorter list throws, the
                    // catch below logs it, and MapPacketDetails is then skipped.
                    uint isEPRModeCapable = ((pdMsg.PdoList[pdoIndex].PdoRawData >> bitIndex) & 0x1);
                    if (isEPRModeCapable != expectedEPRVal)
                    {
                        objTestCase1.UpdateTestResult(TestResult.TC_FAILED);
                        objTestCase1.UpdateTestDesc(string.Format("Check failed since the EPR mode capable field is not set to 1 at protocol index {0}",
                            pdMsg.ActualGlobalIndex));
                    }
                    else
                    {
                        retVal = true;
                        objTestCase1.UpdateTestResult(TestResult.TC_PASS);
                        objTestCase1.UpdateTestDesc(string.Format("EPR mode capable field is set to 1 in the Discover ID message sent by UUT at protocol index {0}", pdMsg.ActualGlobalIndex));
                    }
                }
                else
                {
                    objTestCase1.UpdateTestResult(TestResult.TC_FAILED);
                    objTestCase1.UpdateTestDesc("SourceCap message is missing in the test case Bringup sequence");
                }
                // Runs for the null case too, passing null on to MapPacketDetails.
                objTestCase1.MapPacketDetails(pdMsg, null, null, true);

            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }

            return retVal;

        }

        /// <summary>
        /// Checks the tester-initiated SOP' Discover Identity exchange found as an AMS_20 child of
        /// currentAMS. A DUT whose VIF marks Is_PDUT_SOP_Capable as NOTCOMPLIED passes at once as
        /// not applicable. Otherwise an ACK response is passed to the PDO checks for VDM version 2
        /// and product type 3 in data object 4, and bit 17 of object 4 must be 1; any non-ACK
        /// response fails. totalMsgListCount bounds only the initiator's index.
        /// </summary>
        public void Discover_ID(PDTestResult objtestCase_Check3, AtomicMessageSequence currentAMS, int totalMsgListCount)
        {
            try
            {
                Nullable<SelvaDex.Status> itemStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Is_PDUT_SOP_Capable);
                // TryGetVIFElementStatus_New is evaluated first, so the NOTCOMPLIED shortcut
                // applies only when it returns true; when it returns false the check continues to
                // the message sequence.
                if (ModuleHelper.TryGetVIFElementStatus_New(itemStatus, objtestCase_Check3, USB_PD_Module_C2_Enums.Is_PDUT_SOP_Capable, true)
                    && itemStatus == SelvaDex.Status.NOTCOMPLIED)
                {
                    objtestCase_Check3.UpdateTestResult(TestResult.TC_PASS);
                    objtestCase_Check3.UpdateTestDesc(string.Format("This step is not applicable for the DUT which {0} value is set to {1}", USB_PD_Module_C2_Enums.Is_PDUT_SOP_Capable.DeclaredName(), itemStatus?.DeclaredName()));
                    return;
                }

                AtomicMessageSequence amsDiscoverId = currentAMS.GetDesiredChildList(AMSName.AMS_20, SOP_TYPE.SOP_PRIME);
                if (amsDiscoverId != null)
                {
                    // PASS is set before any message is examined; the element checks and failure
                    // branches below then update it.
                    objtestCase_Check3.UpdateTestResult(TestResult.TC_PASS);
                    int tstrDiscoverIdInitiatorMsgIndex = amsDiscoverId.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    // The initiator index must fall inside the capture list; a negative index
                    // means element 0 was never matched.
                    if (tstrDiscoverIdInitiatorMsgIndex >= 0 && tstrDiscoverIdInitiatorMsgIndex < totalMsgListCount)
                    {
                        PDMessage tstrDiscoverIdInitiatorMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[tstrDiscoverIdInitiatorMsgIndex];
                        objtestCase_Check3.UpdateTestDesc(string.Format("Tester sends SOP' Discover Identity message at protcol index {0}", tstrDiscoverIdInitiatorMsg.ActualGlobalIndex));
                        if (amsDiscoverId.ExpAMS.AmsElement.Count > 1)
                        {
                            int discoverIdInitiatorResponderMsgIndex = amsDiscoverId.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            // Only a positive index counts as a captured response here.
                            if (discoverIdInitiatorResponderMsgIndex > 0)
                            {
                                PDMessage discoverIdInitiatorResponsePdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[discoverIdInitiatorResponderMsgIndex];
                                if (discoverIdInitiatorResponsePdMsg.vdmCmdType == VDM_CMD_Type.RESPONDER_ACK)
                                {
                                    // Each call passes one named field, its expected value (2,
                                    // then 3), the response message and data object index 4 to the
                                    // shared PDO element check, which records into the same
                                    // result.
                                    m_ObjPD2Helper.CheckPDOElement(objtestCase_Check3, PDOEnum.UFP_VDO_VDM_Version, 2, discoverIdInitiatorResponsePdMsg, 4, true);
                                    m_ObjPD2Helper.CheckPDOElement(objtestCase_Check3, PDOEnum.SOP_Product_Type_UFP, 3, discoverIdInitiatorResponsePdMsg, 4, true);

                                    // The boolean result is discarded; the verdict reaches the
                                    // caller only through objtestCase_Check3.
                                    ValidateEPRmodeCapableBit(objtestCase_Check3, true, discoverIdInitiatorResponsePdMsg, 17, 4, 1);
                                }
                                else
                                    objtestCase_Check3.UpdateTestResult(TestResult.TC_FAILED);

                                // The response packet is mapped with a note naming it, whether or
                                // not it was an ACK.
                                string additionalDescMapping = "Tester responded with " + discoverIdInitiatorResponsePdMsg.ToString();
                                objtestCase_Check3.MapPacketDetails(discoverIdInitiatorResponsePdMsg, objtestCase_Check3, null, true, additionalDescMapping);
                            }
                            else
                            {
                                objtestCase_Check3.UpdateTestResult(TestResult.TC_SKIP);
                                objtestCase_Check3.UpdateTestDesc("Couldn't capture VDM discover Id response");
                            }
                        }
                        else
                        {
                            // With one element or fewer the sequence holds no response slot, which
                            // is recorded as the DUT not responding.
                            objtestCase_Check3.UpdateTestResult(TestResult.TC_FAILED);
                            objtestCase_Check3.UpdateTestDesc(string.Format("Dut not responed for Discover ID SOP'message at protocol index {0}", tstrDiscoverIdInitiatorMsg.ActualGlobalIndex));
                        }
                    }
                    else
                    {
                        objtestCase_Check3.UpdateTestResult(TestResult.TC_FAILED);
                        objtestCase_Check3.UpdateTestDesc("Tester did not send Discover ID initiator message");
                    }
                }
                else
                {
                    // No SOP' AMS_20 child was found under currentAMS.
                    objtestCase_Check3.UpdateTestResult(TestResult.TC_SKIP);
                    objtestCase_Check3.UpdateTestDesc("Tester failed to send SOP' Discover Identity message");
                }
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
        }

        /// <summary>
        /// To check DUT sent EPRMode Enter and tester sent EPRMode (Ack)
        /// </summary>
        /// <param name="objtestCase_Check2"></param>
        /// <param name="currentAMS"></param>
        /// <param name="iStAMS"></param>
        /// <param name="iSpAMS"></param>
        /// <param name="totalMsgListCount"></param>
        /// <returns></returns>
        public bool EPR_Mode_Enter(PDTestResult objtestCase_Check2, AtomicMessageSequence currentAMS, int iStAMS, int iSpAMS, int totalMsgListCount)
        {
            // Starts true; besides the case handled below for an unexpected first message,
            // incomplete sequences, bad indices, tester-side problems and logged exceptions record
            // their verdict but still return true. The walk is element 0 (UUT Enter), element 1
            // (tester Ack with data field 0), then the AMS_31 child on SOP carrying Enter
            // Succeeded.
            bool retVal = true;
            try
            {
                if (currentAMS != null)
                {
                    // An incomplete EPR entry sequence is reported through UpdateInComplete_Seq
                    // and no message in it is checked.
                    if (currentAMS.AMSCompletionStatus == AMSStatus.Complete)
                    {
                        int uutEPRModeEntryInd = currentAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // totalMsgListCount is the caller's size of the capture list and bounds
                        // element 0's index.
                        if (uutEPRModeEntryInd >= 0 && uutEPRModeEntryInd < totalMsgListCount)
                        {
                            PDMessage uutEPRModeEntryMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[uutEPRModeEntryInd];
                            // All three conditions are needed: an EPR_Mode message, of Enter
                            // subtype, that was not sent by the tester.
                            if (uutEPRModeEntryMsg.msgType == MsgType.EPR_Mode && uutEPRModeEntryMsg.msgTypeSec == MsgTypeSec.Enter && uutEPRModeEntryMsg.IsTesterMsg == false)
                            {
                                objtestCase_Check2.UpdateTestResult(TestResult.TC_PASS);
                                objtestCase_Check2.UpdateTestDesc(string.Format("UUT sent the EPR_Mode(Enter) at protocol index {0}", uutEPRModeEntryMsg.ActualGlobalIndex));
                                objtestCase_Check2.MapPacketDetails(uutEPRModeEntryMsg, objtestCase_Check2, null);
                                if (currentAMS.ExpAMS.AmsElement.Count > 1)
                                {
                                    int tstrEPRModeAckInd = currentAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                    // Element 1 is the tester's reply to the UUT's Enter message.
                                    PDMessage tstrEPRModeAckMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[tstrEPRModeAckInd];
                                    if (tstrEPRModeAckMsg.msgType == MsgType.EPR_Mode && tstrEPRModeAckMsg.msgTypeSec == MsgTypeSec.EPR_Mode_Ack)
                                    {
                                        objtestCase_Check2.UpdateTestResult(TestResult.TC_PASS);
                                        objtestCase_Check2.UpdateTestDesc(string.Format("Tester initiated EPR_Mode(Ack) at protocol index {0}", tstrEPRModeAckMsg.ActualGlobalIndex));
                                        // The Ack's data field (PDOEnum.EPR_Mode_Data in data
                                        // object 0) is expected to be 0.
                                        m_ObjPD2Helper.CheckPDOElement(objtestCase_Check2, PDOEnum.EPR_Mode_Data, 0, tstrEPRModeAckMsg, 0, true, string.Format("Data field set to 0 at protocol index {0}", tstrEPRModeAckMsg.ActualGlobalIndex));
                                        objtestCase_Check2.MapPacketDetails(tstrEPRModeAckMsg, objtestCase_Check2, null);

                                        // Enter Succeeded is looked up as an AMS_31 child of this
                                        // AMS on SOP, not as a further element of it.
                                        AtomicMessageSequence eprModeSuccessAMS = currentAMS.GetDesiredChildList(AMSName.AMS_31, SOP_TYPE.SOP);
                                        if (eprModeSuccessAMS != null)
                                        {
                                            if (eprModeSuccessAMS.AMSCompletionStatus == AMSStatus.Complete)
                                            {
                                                int tstrEPRModeEntrySuccess = eprModeSuccessAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                                                PDMessage tstrEPRModeEntrySuccessMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[tstrEPRModeEntrySuccess];
                                                if (tstrEPRModeEntrySuccessMsg.msgType == MsgType.EPR_Mode && tstrEPRModeEntrySuccessMsg.msgTypeSec == MsgTypeSec.EPR_Mode_Enter_Success)
                                                {
                                                    objtestCase_Check2.UpdateTestDesc(string.Format("Tester sent Enter_Mode(Enter "
                                                     + "Succeeded) message at protocol index {0}", tstrEPRModeEntrySuccessMsg.ActualGlobalIndex));
                                                    objtestCase_Check2.UpdateTestResult(TestResult.TC_PASS);
                                                }
                                                else
                                                {
                                                    // A tester message of another subtype is named in
                                                    // the description and marks the step SKIP.
                                                    objtestCase_Check2.UpdateTestDesc(string.Format("Tester sent {0} - {1} at protocol index {2}", tstrEPRModeEntrySuccessMsg.msgType.DeclaredName(), tstrEPRModeEntrySuccessMsg.msgTypeSec.DeclaredName(), tstrEPRModeEntrySuccessMsg.ActualGlobalIndex));
                                                    objtestCase_Check2.UpdateTestResult(TestResult.TC_SKIP);
                                                }
                                            }
                                            else
                                            {
                                                m_ObjPD2Helper.UpdateInComplete_Seq(objtestCase_Check2, eprModeSuccessAMS);
                                            }
                                        }
                                        else
                                        {
                                            objtestCase_Check2.UpdateTestDesc(string.Format("Tester failed to send the Enter_Mode(Enter "
                                                 + "Succeeded) message for the DUT initiated EPR_Mode(Ack) at protocol index {0}", tstrEPRModeAckMsg.ActualGlobalIndex));
                                            objtestCase_Check2.UpdateTestResult(TestResult.TC_SKIP);
                                        }
                                    }
                                    else
                                    {
                                        objtestCase_Check2.UpdateTestResult(TestResult.TC_SKIP);
                                        objtestCase_Check2.UpdateTestDesc(string.Format("Tester initiated {0} - {1} at protocol index {2}", tstrEPRModeAckMsg.msgType.DeclaredName(), tstrEPRModeAckMsg.msgTypeSec.DeclaredName(), tstrEPRModeAckMsg.ActualGlobalIndex));
                                    }
                                }
                                else
                                {
                                    objtestCase_Check2.UpdateTestResult(TestResult.TC_SKIP);
                                    objtestCase_Check2.UpdateTestDesc(string.Format("Tester failed to initiate the EPR_Mode(Ack) for the UUT's EPR_Mode(Enter) at protocol index {0}", uutEPRModeEntryMsg.ActualGlobalIndex));
                                }
                            }
                            else
                            {
                                // An unexpected first message is recorded as a failure, and the
                                // false return value signals it to the caller.
                                objtestCase_Check2.UpdateTestResult(TestResult.TC_FAILED);
                                objtestCase_Check2.UpdateTestDesc(string.Format("DUT sent {0} at protocol index {1} but expected is EPR_Mode(Enter)", uutEPRModeEntryMsg.msgType.DeclaredName(), uutEPRModeEntryMsg.ActualGlobalIndex));
                                retVal = false;
                            }
                        }
                        else
                        {
                            objtestCase_Check2.UpdateTestResult(TestResult.TC_FAILED);
                            // Element 0's index lay outside the capture list.
                            objtestCase_Check2.UpdateTestDesc(string.Format("Couldn't capture Tester's {0} sequence", AMSName.AMS_30.DeclaredName()));
                        }
                    }
                    else
                    {
                        m_ObjPD2Helper.UpdateInComplete_Seq(objtestCase_Check2, currentAMS);
                    }
                }
                else
                {
                    objtestCase_Check2.UpdateTestResult(TestResult.TC_FAILED);
                    objtestCase_Check2.UpdateTestDesc("UUT failed to initiate EPR Enter message");
                }
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
            return retVal;
        }

        /// <summary>
        /// After EPR entry, finds a Source Capabilities sequence (AMS_02, searched with isTester)
        /// and a Hard Reset sequence (AMS_03 on RESET) between eprEnter and iSpAMS. asrt3Res gets
        /// the Source Capabilities timing, 0 to 50 ms after the EPR entry-success message; asrt4Res
        /// gets the Hard Reset, its voltage check and its timing, 0 to tProtErrHardReset_ms after
        /// Source Capabilities, once a GoodCRC following Source Capabilities is found. Returns the
        /// Source Capabilities AMS, or null when it was not found.
        /// </summary>
        public AtomicMessageSequence SourceCap_HardReset_Validation(
            int iStAMS,
            int iSpAMS,
            PDTestResult asrt3Res,
            PDTestResult asrt4Res,
            AtomicMessageSequence eprEnter,
            bool isTester,
            bool checkAMSCompletionstaus = false
            )
        {
            // Stays null when AMS_02 is not found, when eprEnter is null, or when an exception is
            // thrown before the search returns.
            AtomicMessageSequence srcCapsAMS = null; //src caps tester
            try
            {

                if (eprEnter != null)
                {
                    // The search starts from eprEnter's AMS index, so sequences before EPR entry
                    // are not considered.
                    GetDesiredAMS_Param paramAMS_Type = new GetDesiredAMS_Param(eprEnter.AmsIndex, iSpAMS, AMSName.AMS_02);
                    srcCapsAMS = m_ObjPD2Helper.GetDesiredAMS(paramAMS_Type, isTester);
                    if (srcCapsAMS != null)
                    {

                        // Registers the Source Capabilities AMS in IgnoreList as an AMS-type entry
                        // keyed by its AmsIndex.
                        ComValIgnMod item = new ComValIgnMod(srcCapsAMS.AmsIndex, true, CommonValTypeEn.AMS, false);
                        m_ObjPD2Helper.IgnoreList.Add(item);

                        int srcCapsElementCount = srcCapsAMS.ExpAMS.AmsElement.Count;
                        if (srcCapsElementCount > 0)
                        {
                            // Element 0's ObtainedPDMsgIndex is used directly; an unmatched
                            // negative index throws and is logged below, leaving asrt3Res as it
                            // was.
                            PDMessage srcCapMsg = m_ObjPD2Helper.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[srcCapsAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex];
                            asrt3Res.MapPacketDetails(srcCapMsg, null, null, true, "Source capabilities");

                            // The entry-success message comes from GetEPRModeSuccessMsg; if it is
                            // null, ValidateTimeDiff records SKIP for an incomplete capture.
                            PDMessage eprEntryMsg = m_ObjPD2Helper.GetEPRModeSuccessMsg(eprEnter, isTester);

                            // Example: Enter Succeeded stops at 2.4100 s and Source Capabilities
                            // at 2.4420 s, giving 32 ms, inside 0 to 50 ms, so asrt3Res gets PASS.
                            ValidateTimeDiff(asrt3Res, eprEntryMsg, srcCapMsg, 0.0, 50.0, true);

                            GetDesiredAMS_Param paramAMS_Type1 = new GetDesiredAMS_Param(eprEnter.AmsIndex, iSpAMS, AMSName.AMS_03, SOP_TYPE.RESET);
                            // The Hard Reset search passes false where the Source Capabilities
                            // search passed isTester.
                            var hardRstAMS = m_ObjPD2Helper.GetDesiredAMS(paramAMS_Type1, false);
                            if (hardRstAMS != null)
                            {
                                int hrstAMSelcnt = hardRstAMS.ExpAMS.AmsElement.Count;
                                if (hrstAMSelcnt > 0)
                                {
                                    PDMessage nextMsg0 = m_ObjPD2Helper.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[hardRstAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex];
                                    if (nextMsg0 != null && nextMsg0.msgType == MsgType.Hard_Reset)
                                    {
                                        // The Hard Reset is added to IgnoreList too, keyed by its
                                        // global index as a CommandType entry for
                                        // MsgType.Hard_Reset.
                                        ComValIgnMod goodCRCcheckingNeededMsg = new ComValIgnMod(nextMsg0.ActualGlobalIndex, false, CommonValTypeEn.CommandType, false, null, false, AMSName.None, MsgType.Hard_Reset);
                                        m_ObjPD2Helper.IgnoreList.Add(goodCRCcheckingNeededMsg);

                                        // PASS is written first; the voltage and timing checks
                                        // that follow update the same result.
                                        asrt4Res.UpdateTestResult(TestResult.TC_PASS);
                                        asrt4Res.UpdateTestDesc(string.Format("UUT sends a HardReset message at the protocol index {0}", nextMsg0.ActualGlobalIndex));
                                        m_ObjPD2Helper.CheckVoltageValueForAMS(hardRstAMS, asrt4Res);

                                        ValidateMsgSeq msgSeq = new ValidateMsgSeq(MsgType.Control_Msg, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.GOODCRC);
                                        // Searches the capture list from the Source Capabilities
                                        // global index for an SOP GoodCRC control message; only
                                        // its presence matters, since the timing below is measured
                                        // from Source Capabilities itself.
                                        PDMessage goodCRCMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(m_ObjPD2Helper.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList, msgSeq, SOP_TYPE.SOP, null, srcCapMsg.ActualGlobalIndex);
                                        if (goodCRCMsg != null)
                                        {
                                            // Example: Source Capabilities at 3.0000 s and Hard
                                            // Reset at 3.0120 s give 12 ms, which passes when
                                            // tProtErrHardReset_ms is at least 12.
                                            ValidateTimeDiff(asrt4Res, srcCapMsg, nextMsg0, 0.0, PDSpecLimits.tProtErrHardReset_ms, true);
                                        }
                                        else
                                        {
                                            asrt4Res.UpdateTestResult(TestResult.TC_FAILED);
                                            asrt4Res.UpdateTestDesc(string.Format("Check the GoodCRC message for the {0} at the protocol index {1}", srcCapMsg.msgType.DeclaredName(), srcCapMsg.ActualGlobalIndex));
                                        }
                                    }
                                    else
                                    {
                                        asrt4Res.UpdateTestResult(TestResult.TC_FAILED);
                                        asrt4Res.UpdateTestDesc("HardReset packet is missing");
                                    }
                                }
                                else
                                {
                                    asrt4Res.UpdateTestResult(TestResult.TC_FAILED);
                                    asrt4Res.UpdateTestDesc("HardReset packet is missing");
                                }
                            }
                            else
                            {
                                asrt4Res.UpdateTestResult(TestResult.TC_FAILED);
                                asrt4Res.UpdateTestDesc("Check the HardReset message sequence and confirm the failure");
                            }
                        }
                        else
                        {
                            asrt3Res.UpdateTestResult(TestResult.TC_SKIP);
                            asrt3Res.UpdateTestDesc("Source capabilities packet is missing");
                        }

                    }
                    else
                    {
                        // A missing Source Capabilities counts as SKIP when searching with
                        // isTester and as FAILED otherwise.
                        if (isTester)
                            asrt3Res.UpdateTestResult(TestResult.TC_SKIP);
                        else
                            asrt3Res.UpdateTestResult(TestResult.TC_FAILED);
                        asrt3Res.UpdateTestDesc("Source capabilities is missing");
                    }
                }
                else
                {
                    // A null eprEnter fails both assertions without writing a description.
                    asrt3Res.UpdateTestResult(TestResult.TC_FAILED);
                    asrt4Res.UpdateTestResult(TestResult.TC_FAILED);
                }
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }

            return srcCapsAMS;
        }

        /// <summary>
        /// To checks the HardReset between Src_Cap and GoodCRC
        /// </summary>
        /// <param name="spAMS"></param>
        /// <param name="testCond"></param>
        /// <param name="stInd"></param>
        /// <param name="spInd"></param>
        /// <param name="checkIdInd"></param>
        public void HardResetAfterSourceCap(int spAMS, PDTestResult testCond, int stInd, int spInd, int checkIdInd = -1)
        {
            try
            {
                // Expects the UUT to answer Source Capabilities with a Hard Reset instead of
                // completing it: a completed AMS_02 fails as an SPR contract, and otherwise the
                // time from the GoodCRC for Source Capabilities to the Hard Reset must lie within
                // 0 to tProtErrHardReset_ms. Each early exit writes its own verdict and returns.
                // spAMS limits both AMS searches; stInd, spInd and checkIdInd bound the message
                // search.
                List<PDMessage> capturedData = m_ObjPD2Helper.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList;
                // Finds the next Source Capabilities assertion message between stInd and spInd;
                // checkIdInd defaults to -1 and is handed on unchanged.
                PDMessage srcCapEndMsg = LibExtension.GetNextAssertionMessage(capturedData, stInd, MsgTypeSec.Source_Capabilities, spInd, checkIdInd);
                if (srcCapEndMsg == null)
                {
                    testCond.UpdateTestResult(TestResult.TC_SKIP);
                    testCond.UpdateTestDesc("Incomplete capture. Please check the setup and re-run the test case");
                    return;
                }

                // Maps that message to the AMS that GetNextAMS returns for its global index, whose
                // AmsIndex is the start of the searches below.
                AtomicMessageSequence srcCapAMS = LibExtension.GetNextAMS(m_ObjPD2Helper.DataStrmService.GetAMSList_PortA, srcCapEndMsg.ActualGlobalIndex);
                if (srcCapAMS == null)
                {
                    testCond.UpdateTestResult(TestResult.TC_SKIP);
                    testCond.UpdateTestDesc("Incomplete capture, AMS is missing. Please check the setup and re-run the test case");
                    return;
                }

                int iAMSIndex = srcCapAMS.AmsIndex;

                // Searches for AMS_02 from that AMS index up to spAMS.
                GetDesiredAMS_Param paramAMS_Type1 = new GetDesiredAMS_Param(iAMSIndex, spAMS, AMSName.AMS_02);
                var srcCapItem = m_ObjPD2Helper.GetDesiredAMS(paramAMS_Type1);
                if (srcCapItem != null)
                {
                    // The Source Capabilities AMS is added to IgnoreList before its completion is
                    // judged, so it is registered even when the check fails below.
                    ComValIgnMod item = new ComValIgnMod(srcCapItem.AmsIndex, true, CommonValTypeEn.AMS, false);
                    m_ObjPD2Helper.IgnoreList.Add(item);

                    // A completed Source Capabilities sequence means a contract was made, which
                    // this check records as a failure.
                    if (srcCapItem.AMSCompletionStatus == AMSStatus.Complete)
                    {
                        testCond.UpdateTestResult(TestResult.TC_FAILED);
                        testCond.UpdateTestDesc("PUT establish SPR contract");
                        return;
                    }

                    AMSName nextAMSName = AMSName.AMS_03;

                    GetDesiredAMS_Param paramAMS_Type = new GetDesiredAMS_Param(srcCapItem.AmsIndex, spAMS, nextAMSName, SOP_TYPE.RESET);
                    // The Hard Reset search starts at the Source Capabilities AMS and passes false
                    // as the tester flag.
                    var hradRstItem = m_ObjPD2Helper.GetDesiredAMS(paramAMS_Type, false);
                    if (hradRstItem != null)
                    {
                        // GoodCRCInd of element 0 must be positive; 0 or below means no GoodCRC
                        // was matched and the UUT is failed.
                        if (srcCapItem.ExpAMS.AmsElement[0].GoodCRCInd > 0)
                        {
                            PDMessage goodCRCMsg = capturedData[srcCapItem.ExpAMS.AmsElement[0].GoodCRCInd];
                            // The Hard Reset is taken from FirstObtainedPDMsgIndex of element 0,
                            // not from ObtainedPDMsgIndex as elsewhere in this class.
                            PDMessage nextMsg0 = capturedData[hradRstItem.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex];
                            ComValIgnMod hardReset = new ComValIgnMod(nextMsg0.ActualGlobalIndex, false, CommonValTypeEn.CommandType, false, null, false, AMSName.None, MsgType.Hard_Reset);
                            m_ObjPD2Helper.IgnoreList.Add(hardReset);

                            // Timing here starts at the GoodCRC, not at Source Capabilities as in
                            // SourceCap_HardReset_Validation. Example: GoodCRC at 5.0010 s and
                            // Hard Reset at 5.0200 s give 19 ms.
                            ValidateTimeDiff(testCond, goodCRCMsg, nextMsg0, 0.0, PDSpecLimits.tProtErrHardReset_ms, true);
                            testCond.MapPacketDetails(nextMsg0, null, null, true);
                            // The voltage check runs after timing and records into the same
                            // testCond.
                            m_ObjPD2Helper.CheckVoltageValueForAMS(hradRstItem, testCond);
                        }
                        else
                        {
                            testCond.UpdateTestResult(TestResult.TC_FAILED);
                            testCond.UpdateTestDesc("PUT failed to respond with GoodCRC for Source capabilities message");
                            return;
                        }
                    }
                    else
                    {
                        testCond.UpdateTestResult(TestResult.TC_FAILED);
                        testCond.UpdateTestDesc("PUT failed to initiate Hard Reset");
                        return;
                    }
                }
                else
                {
                    testCond.UpdateTestResult(TestResult.TC_SKIP);
                    testCond.UpdateTestDesc("Couldn't capture Tester's Source capabilities");
                }
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }

        }

        /// <summary>
        /// Measures msgSpPkt.dStopTime minus msgStPkt.dStopTime, scaled by 1000 to milliseconds,
        /// and passes when min ≤ time ≤ max, both ends inclusive. Example: stop times 1.2000 and
        /// 1.2350 give 35 ms, which passes 0 to 50; 1.2600 would give 60 ms and fail. A negative
        /// difference fails any range starting at 0. Out of range yields FAILED, or SKIP when
        /// bUpdateFail is false; a null message yields SKIP. With tstObj null, a pass goes only to
        /// the debug log.
        /// </summary>
        public bool ValidateTimeDiff(PDTestResult tstObj, PDMessage msgStPkt, PDMessage msgSpPkt, double dExpTimeMin_ms, double dExpTimeMax_ms, bool bUpdateFail = true, string strErrDesc = "", string strPass_Desc = "")
        {
            bool retVal = false;
            try
            {
                if ((msgStPkt != null) && (msgSpPkt != null))
                {
                    // Both timestamps are stop times, so the measure runs from the end of the
                    // first packet to the end of the second.
                    double time = msgSpPkt.dStopTime - msgStPkt.dStopTime;
                    time *= 1000;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Fine, "StartTime :" + msgSpPkt.dStopTime.ToString() + ", StopTime :" + msgStPkt.dStopTime.ToString() + "ObtainedTime :" + time.ToString());

                    if ((dExpTimeMin_ms <= time) && (dExpTimeMax_ms >= time))
                    {
                        string strValidationDesc = " Obtained time difference is " + time.ToString("#0.###") + "ms, Expected time limit " +
                                                            dExpTimeMin_ms.ToString("#0.###") + "ms to " + dExpTimeMax_ms.ToString("#0.###") + "ms";

                        if (tstObj != null)
                        {
                            // strPass_Desc is prefixed to the range text with a space, even when
                            // it is empty.
                            tstObj.UpdateTestDesc(strPass_Desc + " " + strValidationDesc);
                            tstObj.UpdateTestResult(TestResult.TC_PASS);
                        }
                        else
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FineTune, "Obtained time difference is " + time.ToString("#0.###") + "ms, Expected time limit " +
                                                            dExpTimeMin_ms.ToString("#0.###") + "ms to " + dExpTimeMax_ms.ToString("#0.###") + "ms");

                        retVal = true;
                    }
                    else
                    {
                        // On failure, a non-empty strErrDesc is written as its own description
                        // entry first, followed by the range text.
                        string strFailDesc = "";

                        strFailDesc += " Should be obtained between " + dExpTimeMin_ms.ToString("#0.###") + "ms - " + dExpTimeMax_ms.ToString("#0.###") + "ms. Obtained time difference is " + time.ToString("#0.###") + "ms";

                        if (tstObj != null)
                        {
                            if (strErrDesc != "")
                                tstObj.UpdateTestDesc(strErrDesc);

                            tstObj.UpdateTestDesc(strFailDesc);
                            if (bUpdateFail == true)
                                tstObj.UpdateTestResult(TestResult.TC_FAILED);
                            else
                                tstObj.UpdateTestResult(TestResult.TC_SKIP);
                        }
                    }

                    if (tstObj != null)
                    {
                        // Set for both pass and fail: the helper's base capture index plus the
                        // start packet's global index.
                        tstObj.ProtCaptureIndex = m_ObjPD2Helper.GetProtCaptureIndex() + msgStPkt.ActualGlobalIndex;
                    }

                }
                else
                {
                    // Either missing message gives SKIP and false; with tstObj null nothing is
                    // recorded.
                    if (tstObj != null)
                    {
                        tstObj.UpdateTestResult(TestResult.TC_SKIP);
                        tstObj.UpdateTestDesc("Incomplete capture, please re-run the test case");
                    }
                }
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }

            return retVal;
        }

        /// <summary>
        /// Runs common procedure PD 10 (UUT sent Request) over the AMS range from amsCurr to
        /// iSpAMS, calls AddTesttoMain, and applies its result to asrt7Res, which is preset to
        /// PASS. There is no try block, so a null amsCurr or an exception from the procedure
        /// reaches the caller.
        /// </summary>
        public void CP10(
            int iSpAMS,
            PDTestResult asrt7Res,
            AtomicMessageSequence amsCurr
            )
        {
            asrt7Res.UpdateTestResult(TestResult.TC_PASS);

            COMMON_PROC_PD_10_UUT_Sent_Request cp10 = new COMMON_PROC_PD_10_UUT_Sent_Request(m_ObjConfHelp, m_ObjPD2Helper);

            cp10.Validate(true, amsCurr.AmsIndex, iSpAMS);
            cp10.UpdateCommonTestDesc();

            cp10.AddTesttoMain();
            asrt7Res.UpdateTestResult(cp10.ValidationResult.TestResult);
            // The check follows the update: the procedure's description is copied only when
            // asrt7Res ends up other than PASS.
            if (asrt7Res.TestResult != TestResult.TC_PASS)
            {
                asrt7Res.UpdateTestDesc(cp10.ValidationResult.TestDesc);
            }
        }

        /// <summary>
        /// Same pattern as CP10 for procedure 3.3 (UUT sent EPR Get Source Cap), with InitTestRes
        /// called before Validate and asrt3Res preset to PASS.
        /// </summary>
        public void CP3_3(
            int iSpAMS,
            PDTestResult asrt3Res,
            AtomicMessageSequence amsCurr
            )
        {
            asrt3Res.UpdateTestResult(TestResult.TC_PASS);
            Common_PROC_PD3_3_UUT_Sent_EPR_Get_Source_Cap cp03_3 = new Common_PROC_PD3_3_UUT_Sent_EPR_Get_Source_Cap(m_ObjConfHelp, m_ObjPD2Helper);
            cp03_3.InitTestRes();
            cp03_3.Validate(true, amsCurr.AmsIndex, iSpAMS);
            cp03_3.UpdateCommonTestDesc();
            cp03_3.AddTesttoMain();
            asrt3Res.UpdateTestResult(cp03_3.ValidationResult.TestResult);
            if (asrt3Res.TestResult != TestResult.TC_PASS)
            {
                asrt3Res.UpdateTestDesc(cp03_3.ValidationResult.TestDesc);
            }

        }

        /// <summary>
        /// Same pattern for procedure 3.4 (UUT sent EPR Request); unlike CP10 and CP3_3, asrt6Res
        /// is not preset to PASS before the procedure's result is applied.
        /// </summary>
        public void CP3_4(
            int iSpAMS,
            PDTestResult asrt6Res,
            AtomicMessageSequence amsCurr
            )
        {
            Common_PROC_PD3_4_UUT_Sent_EPR_Request cp03_4 = new Common_PROC_PD3_4_UUT_Sent_EPR_Request(m_ObjConfHelp, m_ObjPD2Helper);
            cp03_4.InitTestRes();
            cp03_4.Validate(true, amsCurr.AmsIndex, iSpAMS);
            cp03_4.UpdateCommonTestDesc();
            cp03_4.AddTesttoMain();
            asrt6Res.UpdateTestResult(cp03_4.ValidationResult.TestResult);
            if (asrt6Res.TestResult != TestResult.TC_PASS)
            {
                asrt6Res.UpdateTestDesc(cp03_4.ValidationResult.TestDesc);
            }
        }

        /// <summary>
        /// Runs procedure 3.6 (UUT sent EPR_Mode Enter) through ValidateCommonProc3_6, which takes
        /// the mode list, AMS and message lists, the AMS range, iteration index i, amsCurr and the
        /// UUT's Enter message in place of Validate; asrt2Res then gets its result like the other
        /// CP methods, with no PASS preset.
        /// </summary>
        public void CP3_6(
            List<KeyValuePair<int, PDModeDetails>> val,
           List<AtomicMessageSequence> amsList,
           List<PDMessage> msgList,
           int istAMS,
           int iSpAMS,
           int i,
           PDTestResult asrt2Res,
           AtomicMessageSequence amsCurr,
           PDMessage uutEPREnterMsg
            )
        {
            COMMON_PROC_PD3_6_UUT_Sent_EPR_Mode_Enter cP3_6 = new COMMON_PROC_PD3_6_UUT_Sent_EPR_Mode_Enter(m_ObjConfHelp, m_ObjPD2Helper);
            cP3_6.InitTestRes();
            cP3_6.ValidateCommonProc3_6(val, amsList, msgList, istAMS, iSpAMS, i, amsCurr, uutEPREnterMsg);
            cP3_6.UpdateCommonTestDesc();
            cP3_6.AddTesttoMain();
            asrt2Res.UpdateTestResult(cP3_6.ValidationResult.TestResult);
            if (asrt2Res.TestResult != TestResult.TC_PASS)
            {
                asrt2Res.UpdateTestDesc(cP3_6.ValidationResult.TestDesc);
            }
        }

        /// <summary>
        /// To check EPR get snk cap resp based on DUT type
        /// </summary>
        /// <param name="ObjCheck"></param>
        /// <param name="isEPRSupportedSrc"></param>
        /// <param name="isEPRSupportedSnk"></param>
        /// <param name="eprGetsnkcapResp"></param>
        public void ValidateEPRGetSnkCapResponse(PDTestResult ObjCheck, Nullable<Status> isEPRSupportedSrc, Nullable<Status> isEPRSupportedSnk, SelvaDex.PDMessage eprGetsnkcapResp)
        {

            // For a DUT other than a source, the accepted reply depends on both VIF fields: with
            // neither EPR source nor EPR sink support only Snk_Capabilities_Extended passes; with
            // EPR source but not EPR sink, Source_Capabilities or Snk_Capabilities_Extended pass;
            // every other combination, including either field null or EPR sink support COMPLIED,
            // fails. For a source DUT, Snk_Capabilities_Extended passes only when EPR sink support
            // is NOTCOMPLIED.
            if (ModuleHelper.DUTType != DUTType.SRC)
            {
                if ((isEPRSupportedSrc == Status.NOTCOMPLIED && isEPRSupportedSnk == Status.NOTCOMPLIED))
                {
                    if (eprGetsnkcapResp.msgType == MsgType.Snk_Capabilities_Extended)
                    {
                        ObjCheck.UpdateTestResult(TestResult.TC_PASS);
                    }
                    else
                    {
                        ObjCheck.UpdateTestResult(TestResult.TC_FAILED);
                    }
                }
                else if (isEPRSupportedSrc == Status.COMPLIED && isEPRSupportedSnk == Status.NOTCOMPLIED)
                {
                    if (eprGetsnkcapResp.msgType == MsgType.Source_Capabilities || eprGetsnkcapResp.msgType == MsgType.Snk_Capabilities_Extended)
                    {
                        ObjCheck.UpdateTestResult(TestResult.TC_PASS);
                    }
                    else
                    {
                        ObjCheck.UpdateTestResult(TestResult.TC_FAILED);
                    }
                }
                else
                {
                    ObjCheck.UpdateTestResult(TestResult.TC_FAILED);
                }

                // The description names the response type, the DUT type, both VIF statuses and the
                // response's global index; eprGetsnkcapResp must be non-null, as this method has
                // no try block.
                ObjCheck.UpdateTestDesc(string.Format("{0} responded with {1}.{2} is {3} ,", OriginType.UUT.DeclaredName(), eprGetsnkcapResp.msgType.DeclaredName(), OriginType.UUT.DeclaredName(), ModuleHelper.DUTType.DeclaredName()) +
                     string.Format(" VIF field {0} is {1} and VIF field {2} is {3} at protocol index {4}.", USB_PD_Module_C2_Enums.uSupportEPRSource.DeclaredName(), isEPRSupportedSrc?.DeclaredName(),
                     USB_PD_Module_C2_Enums.uSnkEprCapabilities.DeclaredName(), isEPRSupportedSnk?.DeclaredName(), eprGetsnkcapResp.ActualGlobalIndex));
            }
            else
            {
                // A source DUT is judged on the sink field alone; isEPRSupportedSrc is not
                // consulted in this branch.
                if (isEPRSupportedSnk == Status.NOTCOMPLIED && eprGetsnkcapResp.msgType == MsgType.Snk_Capabilities_Extended)
                {
                    ObjCheck.UpdateTestResult(TestResult.TC_PASS);
                }
                else
                {
                    ObjCheck.UpdateTestResult(TestResult.TC_FAILED);
                }

                ObjCheck.UpdateTestDesc(string.Format("{0} responded with {1}.{2} is {3}  and VIF field {4} is {5} at protocol index {6}.", OriginType.UUT.DeclaredName(), eprGetsnkcapResp.msgType.DeclaredName(), OriginType.UUT.DeclaredName(), ModuleHelper.DUTType.DeclaredName(),
                     USB_PD_Module_C2_Enums.uSnkEprCapabilities.DeclaredName(), isEPRSupportedSnk?.DeclaredName(), eprGetsnkcapResp.ActualGlobalIndex));
            }
        }

        /// <summary>
        /// To check EPR request message EPR capable bit set to zero when UUT not ready
        /// </summary>
        /// <param name="objTestCase_Check"></param>
        /// <param name="requestMsg"></param>
        /// <param name="objCurrentIterationDetails"></param>
        /// <param name="nextRequestMsg"></param>
        /// <returns></returns>
        private uint CheckEPRModeCapable(PDTestResult objTestCase_Check, PDMessage requestMsg, CurrentIterationDetails objCurrentIterationDetails, ref PDMessage nextRequestMsg)
        {
            // Returns 0 unless a qualifying later Request has the bit set. Through the ref
            // parameter it replaces the caller's Request with the next Data_Request after
            // requestMsg, limited to messages before the iteration's Test_Proc_Start vendor
            // message when one exists, or with null when none follows.
            uint isEPRModeCapable = 0;
            try
            {
                // The gap is measured between the stop times of the two Requests, without scaling,
                // and compared directly with the VIF element's SpecVal.
                double currEPRReqMsgInitiatorTimeStamp = requestMsg.dStopTime;

                PDMessage testProcStMsg = objCurrentIterationDetails.msgList.Find(x => x.msgType == MsgType.Vendor_Specific && x.msgTypeSec == MsgTypeSec.Test_Proc_Start);
                // FirstOrDefault yields null when nothing matches, and that null reaches the
                // caller through ref.
                nextRequestMsg = testProcStMsg != null ? objCurrentIterationDetails.msgList.FirstOrDefault(x => x.msgType == MsgType.Data_Request && x.ActualGlobalIndex > requestMsg.ActualGlobalIndex && x.ActualGlobalIndex < testProcStMsg.ActualGlobalIndex)
                    : objCurrentIterationDetails.msgList.FirstOrDefault(x => x.msgType == MsgType.Data_Request && x.ActualGlobalIndex > requestMsg.ActualGlobalIndex);
                if (nextRequestMsg != null)
                {
                    double nextEprreSquuOutTimeStamp = nextRequestMsg.dStopTime;
                    double obtainedDiff = nextEprreSquuOutTimeStamp - currEPRReqMsgInitiatorTimeStamp;
                    VIFElementClass eprNextRequestTime = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.uEPRNextRequestTime);
                    // The later Request counts only if it came at least uEPRNextRequestTime after
                    // the first; a missing VIF element or a shorter gap gives SKIP and returns 0.
                    // Example: with SpecVal 3 and stop times 10.0 and 13.5, the gap of 3.5
                    // qualifies.
                    if (eprNextRequestTime != null && obtainedDiff >= eprNextRequestTime.SpecVal)
                    {
                        // Reads the same bit 22 of the first data object as EPR_Mode_Request.
                        isEPRModeCapable = (nextRequestMsg.PdoList[0].PdoRawData >> 22) & 0x1;
                        objTestCase_Check.UpdateTestDesc(string.Format("{0} responded with {1} with EPR Mode Capable field set to {2} at protocol index {3}", OriginType.UUT.DeclaredName(), nextRequestMsg.msgType.DeclaredName(), isEPRModeCapable, nextRequestMsg.ActualGlobalIndex));
                        // This verdict is written before the caller's own verdict, which then
                        // updates the same result object.
                        objTestCase_Check.UpdateTestResult(isEPRModeCapable == 1 ? TestResult.TC_PASS : TestResult.TC_FAILED);
                    }
                    else
                    {
                        objTestCase_Check.UpdateTestResult(TestResult.TC_SKIP);
                        objTestCase_Check.UpdateTestDesc(string.Format("{0} didn't waits for another {1} Message for {2} at protocol index {3}",
                            OriginType.Tester.DeclaredName(), nextRequestMsg.msgType.DeclaredName(), USB_PD_Module_C2_Enums.uEPRNextRequestTime.DeclaredName(), nextRequestMsg.ActualGlobalIndex));
                    }
                }
                else
                {
                    // No later Request within the bounds gives FAILED, and the caller's requestMsg
                    // is now null.
                    objTestCase_Check.UpdateTestResult(TestResult.TC_FAILED);
                    objTestCase_Check.UpdateTestDesc(string.Format(" {0} didn't sent Next {1} message at protocol index {2}", OriginType.UUT.DeclaredName(), MsgType.Data_Request.DeclaredName(), requestMsg.ActualGlobalIndex));
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, so the exception reaches EPR_Mode_Request's handler and is
                // logged there.
                throw;
            }

            return isEPRModeCapable;
        }
    }

}
