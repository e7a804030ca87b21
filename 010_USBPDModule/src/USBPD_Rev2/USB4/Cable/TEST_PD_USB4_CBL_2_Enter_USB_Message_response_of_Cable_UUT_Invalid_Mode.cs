/*
 * Checks how a USB4 cable under test answers Enter_USB messages on SOP' and, only when the cable
 * reports an SOP'' controller, also on SOP''. The constructor fixes the PD version to PD3 and
 * creates one USB4_Helper. PreConfigure reads VIF data through that helper. ValidateFWConfig later
 * reads the helper's Enter_USB_Supported and ProdType values. Validate runs ValidateFWConfig once
 * per test condition and adds one child result for each. Within each condition, the Discover
 * Identity exchange on SOP' decides whether the SOP'' Enter_USB check runs. Every stage catches
 * and logs its own exceptions, so a failure shows up as a false return or a partial result tree
 * instead of propagating.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.USB4.Cable
{
    class TEST_PD_USB4_CBL_2_Enter_USB_Message_response_of_Cable_UUT_Invalid_Mode : USBPD_2_TestCase
    {
        /// <summary>
        /// Created in the constructor and shared by PreConfigure and ValidateFWConfig, so VIF data
        /// read in PreConfigure is what the validation step sees.
        /// </summary>
        USB4_Helper uSB4_Helper;
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        public TEST_PD_USB4_CBL_2_Enter_USB_Message_response_of_Cable_UUT_Invalid_Mode(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Pinned to PD3, whatever the base class would choose.
            m_SupportedPDVersion = SupportedPDMode.PD3;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;            
            uSB4_Helper = new USB4_Helper(tstrUtil, valHelper);
        }

        public override bool ConstructAfterPDCMessageGroup()
        {
            bool retValue = false;
            try
            {
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return retValue;
        }
        /// <summary>
        /// ReadVIFData runs before base.PreConfigure; if it throws, the base step is skipped and
        /// false is returned.
        /// </summary>
        public override bool PreConfigure()
        {
            bool retValue = false;
            try
            {
                uSB4_Helper.ReadVIFData();
                retValue = base.PreConfigure();
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return retValue;
        }
        public override bool Configure()
        {
            bool retValue = false;
            try
            {
                retValue = base.Configure();
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return retValue;
        }
        /// <summary>
        /// Builds one top-level result with a child per test condition; each child is filled by
        /// ValidateFWConfig for the matching condition index.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult valTestResult = new PDTestResult("Verify Cable UUT response for Enter_USB PD Message", "");
            try
            {
                base.Validate();
                Dictionary<int, PDModeDetails> dictPdModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                // Indexes the dictionary by loop counter, so keys must run 0..Count-1; a missing
                // key throws, is logged, and the remaining conditions are not added.
                for (int i = 0; i < dictPdModes.Count; i++)
                {
                    PDTestResult testCondResult = new PDTestResult("PD3 Mode", "");
                    testCondResult.TestName = dictPdModes[i].TestConditionName;
                    ValidateFWConfig(testCondResult, i);
                    valTestResult.AddTest(testCondResult);
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return valTestResult;
        }

        public void ValidateFWConfig(PDTestResult valTestResult, int testCondition)
        {
            try
            {
                // Both lists come from the Port A stream; the AMS list and the raw message list
                // are narrowed to this condition's range below.
                List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> totalMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                int index; int index1;
                int assertStIndex; int assertSpIndex;


                #region InvalidMode
                // When the VIF does not report Enter_USB support, Not_Supported messages are added
                // to the helper's ignore list before the ranges are evaluated.
                if (uSB4_Helper.Enter_USB_Supported != Status.Success)
                {
                    ComValIgnMod IgnMod = new ComValIgnMod(-1, true, CommonValTypeEn.MessageType, false, null, false, AMSName.None, MsgType.Not_Supported);
                    m_ObjPD2Helper.IgnoreList.Add(IgnMod);
                }
                // Gets the AMS start/stop indices and the assertion packet start/stop indices for
                // this condition; together they scope every search that follows.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(testCondition, out index, out index1, amsList, false);
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(testCondition, out assertStIndex, out assertSpIndex, totalMsgList, false);
                CurrentIterationDetails iterationDetails = new CurrentIterationDetails(totalMsgList, assertStIndex, assertSpIndex, amsList, index, index1);

                // The two results map to check IDs #1 (SOP') and #3 (SOP''), matching the checkId
                // values 1 and 3 used further down.
                PDTestResult currentIterationResult = new PDTestResult($"{SOP_TYPE.SOP_P.DeclaredName()} : {MsgType.Enter_USB.DeclaredName()} PD Message response check", "TEST.PD. USB4.CBL.2#1");
                PDTestResult sopDoublePrimeResult = new PDTestResult($"{SOP_TYPE.SOP_PP.DeclaredName()} : {MsgType.Enter_USB.DeclaredName()} PD Message response check", "TEST.PD. USB4.CBL.2#3");
                // Becomes true only for an active cable whose Discover Identity ACK has
                // SOP_DP_Controller_Present equal to 1; everything else leaves SOP'' untested,
                // with a result already set here.
                bool isSopDoublePrimeSupported = false;

                // Discover Identity response decides whether SOP'' is checked
                GetDesiredAMS_Param discIdParam = new GetDesiredAMS_Param(iterationDetails.iStAmsList, iterationDetails.iSPAmsList, AMSName.Discover_Identity, SOP_TYPE.SOP_P, false, false, false);
                AtomicMessageSequence discIdAMS = m_ObjPD2Helper.GetDesiredAMS(discIdParam, true, 0, AMSStatus.Success, false, true, AMSStatus_Secondary.None);
                if (discIdAMS != null)
                {
                    // A count above 1 means at least one element follows the request; with only
                    // the request there is no response, which counts as Fail.
                    if (discIdAMS.ExpAMS.AmsElement.Count > 1)
                    {
                        int reqMsgIndex = discIdAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // A negative ObtainedPDMsgIndex means the request was never matched to a
                        // captured message, so reqMsg stays null and the result becomes
                        // Incomplete.
                        PDMessage reqMsg = reqMsgIndex >= 0 ? m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(reqMsgIndex) : null;
                        if (reqMsg != null && reqMsg.IsTesterMsg && reqMsg.msgType == MsgType.Discover_Identity && reqMsg.vdmCmdType == VDM_CMD_Type.REQ)
                        {
                            bool busyCountFailed = false;
                            // Returns the cable's response, or null if there is none, and reports
                            // a busy-count problem through the ref flag; that flag is applied
                            // below once the response type is judged.
                            PDMessage respMsg = m_ObjPD2Helper.ValidateDiscoverID_nBusyCount(iterationDetails.msgList, iterationDetails.iStAmsList, iterationDetails.iSPAmsList, AMSName.Discover_Identity, SOP_TYPE.SOP_P, true, false, ref busyCountFailed);
                            if (respMsg != null)
                            {
                                if (respMsg.msgType == MsgType.Discover_Identity && respMsg.vdmCmdType == VDM_CMD_Type.ACK)
                                {
                                    if (uSB4_Helper.ProdType == VDM_PRODUCT_Type_Cable.Active_Cable)
                                    {
                                        // The flag is read from the fifth PDO entry (index 4), so
                                        // at least five entries are needed; fewer is treated as
                                        // Fail.
                                        if (respMsg.PdoList.Count > 4)
                                        {
                                            PDOElement sopDPElement = respMsg.PdoList[4].GetPDOElement(PDOEnum.SOP_DP_Controller_Present, "");
                                            // Exactly 1 enables the SOP'' check; any other value,
                                            // such as 0, marks the SOP'' result NotApplicable.
                                            if (sopDPElement.ParamValue == 1)
                                            {
                                                isSopDoublePrimeSupported = true;
                                            }
                                            else
                                            {
                                                sopDoublePrimeResult.UpdateTestResult(TestResult.NotApplicable);
                                                sopDoublePrimeResult.UpdateTestDesc($"[{sopDoublePrimeResult.TestResult.DeclaredName()}]: {PDOEnum.SOP_DP_Controller_Present.DeclaredName()} value is {sopDPElement.ParamValue}", -1);
                                            }
                                        }
                                        else
                                        {
                                            sopDoublePrimeResult.UpdateTestResult(TestResult.Fail);
                                            sopDoublePrimeResult.UpdateTestDesc($"[{sopDoublePrimeResult.TestResult.DeclaredName()}]: No {uSB4_Helper.ProdType?.DeclaredName()} VDO found. Check the capture and confirm the failure", -1);
                                        }
                                    }
                                    else
                                    {
                                        // Any product type other than Active_Cable makes the SOP''
                                        // check NotApplicable.
                                        sopDoublePrimeResult.UpdateTestResult(TestResult.NotApplicable);
                                        sopDoublePrimeResult.UpdateTestDesc($"[{sopDoublePrimeResult.TestResult.DeclaredName()}]: UUT is {uSB4_Helper.ProdType?.DeclaredName()}", -1);
                                    }
                                }
                                else
                                {
                                    sopDoublePrimeResult.UpdateTestResult(TestResult.Fail);
                                    sopDoublePrimeResult.UpdateTestDesc($"[{sopDoublePrimeResult.TestResult.DeclaredName()}]: UUT respond {MsgType.Discover_Identity.DeclaredName()}-{respMsg.vdmCmdType.DeclaredName()} to {MsgType.Discover_Identity.DeclaredName()}-{reqMsg.vdmCmdType.DeclaredName()} PD Message", -1);
                                }
                                // Runs for any response, ACK or not, so a busy-count failure can
                                // still change a result set above.
                                m_ObjPD2Helper.HandleBusyCountFailure(busyCountFailed, sopDoublePrimeResult, respMsg);
                            }
                            else
                            {
                                // Only the description changes here; the result status stays at
                                // whatever sopDoublePrimeResult was created with.
                                sopDoublePrimeResult.UpdateTestDesc($"UUT failed to respond {MsgType.Discover_Identity.DeclaredName()}-{reqMsg.vdmCmdType.DeclaredName()} PD Message", -1);
                            }
                        }
                        else
                        {
                            sopDoublePrimeResult.UpdateTestDesc("Check the Tester initiated PD Message and confirm the failure", -1);
                            sopDoublePrimeResult.UpdateTestResult(TestResult.Incomplete);
                        }
                    }
                    else
                    {
                        sopDoublePrimeResult.UpdateTestDesc($"UUT failed to respond {MsgType.Discover_Identity.DeclaredName()}-{VDM_CMD_Type.REQ.DeclaredName()} PD Message", -1);
                        sopDoublePrimeResult.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    sopDoublePrimeResult.UpdateTestResult(TestResult.Incomplete);
                    sopDoublePrimeResult.UpdateTestDesc($"Tester failed to initiate {MsgType.Discover_Identity.DeclaredName()}-{VDM_CMD_Type.REQ.DeclaredName()} PD Message", -1);
                }

                // For SOP'
                int checkId = 1;
                int amsStIndex = 0;
                int amsSpIndex = 0;
                AtomicMessageSequence enterUsbAMS = m_ObjPD2Helper.FindAMSForCheckID(valTestResult, checkId, iterationDetails, out amsStIndex, out amsSpIndex, AMSName.Enter_USB);
                if (enterUsbAMS != null && enterUsbAMS.ExpAMS != null)
                {
                    // Outcomes: AMS with a response element is passed to the helper for
                    // validation; request only is Fail; no AMS at all is Incomplete.
                    if (enterUsbAMS.ExpAMS.AmsElement.Count > 1)
                    {
                        uSB4_Helper.Validate_CableUUT_EnterUSB_InvalidCase(iterationDetails.msgList, enterUsbAMS, currentIterationResult, checkId, SOP_TYPE.SOP_P);
                    }
                    else
                    {
                        currentIterationResult.UpdateTestResult(TestResult.Fail);
                        currentIterationResult.UpdateTestDesc($"[{currentIterationResult.TestResult.DeclaredName()}]:UUT failed to respond {MsgType.Enter_USB.DeclaredName()} PD Message", -1);
                    }
                }
                else
                {
                    currentIterationResult.UpdateTestResult(TestResult.Incomplete);
                    currentIterationResult.UpdateTestDesc($"[{currentIterationResult.TestResult.DeclaredName()}]:Tester failed to initiate {MsgType.Enter_USB.DeclaredName()} PD Message", -1);
                }

                // For SOP''
                checkId = 3;
                // When false, sopDoublePrimeResult keeps the NotApplicable, Fail or Incomplete
                // status set during the Discover Identity step.
                if (isSopDoublePrimeSupported)
                {
                    enterUsbAMS = m_ObjPD2Helper.FindAMSForCheckID(valTestResult, checkId, iterationDetails, out amsStIndex, out amsSpIndex, AMSName.Enter_USB);
                    if (enterUsbAMS != null && enterUsbAMS.ExpAMS != null)
                    {
                        if (enterUsbAMS.ExpAMS.AmsElement.Count > 1)
                        {
                            uSB4_Helper.Validate_CableUUT_EnterUSB_InvalidCase(iterationDetails.msgList, enterUsbAMS, sopDoublePrimeResult, checkId, SOP_TYPE.SOP_PP);
                        }
                        else
                        {
                            sopDoublePrimeResult.UpdateTestResult(TestResult.Fail);
                            sopDoublePrimeResult.UpdateTestDesc($"[{sopDoublePrimeResult.TestResult.DeclaredName()}]:UUT failed to respond {MsgType.Enter_USB.DeclaredName()} PD Message", -1);
                        }
                    }
                    else
                    {
                        sopDoublePrimeResult.UpdateTestResult(TestResult.Incomplete);
                        sopDoublePrimeResult.UpdateTestDesc($"[{sopDoublePrimeResult.TestResult.DeclaredName()}]:Tester failed to initiate {MsgType.Enter_USB.DeclaredName()} PD Message", -1);
                    }
                }

                // Both results are added every time, including SOP'' when it was not applicable.
                // An exception before this point adds neither.
                m_ObjPD2Helper.AddTestResult(valTestResult, currentIterationResult);
                m_ObjPD2Helper.AddTestResult(valTestResult, sopDoublePrimeResult);
                #endregion
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
        }

    }
}
