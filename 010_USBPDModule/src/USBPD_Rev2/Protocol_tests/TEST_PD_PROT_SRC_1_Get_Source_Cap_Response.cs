/*
 * Checks, for each configured PD mode, that the unit under test answers a tester-sent
 * Get_Source_Cap with a Source_Capabilities message. Configure either relies on the firmware
 * implementation or first queues an SOP Get_Source_Cap in the after-PDC message group. Validate
 * works on the captured AMS list and total message list of port A. Each mode dictionary entry gets
 * one sub-result. A Source_Capabilities check runs only when the invariant-PDO check and, where
 * needed, CP18 succeed. A passing response is then cross-checked with the CP11 common procedure.
 */
using AppFrameWork;
using NorveVo.AMS_validation;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using static AppFrameWork.TestResult;
using USB_PDModule.USBPD_Rev2.Common_procedure;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_SRC_1_Get_Source_Cap_Response : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        public TEST_PD_PROT_SRC_1_Get_Source_Cap_Response(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) :
                base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // The PD mode is fixed to PDMode2 here, while IsFWImple is read from the host for the
            // current test. Configure and Validate branch on IsFWImple.
            m_SupportedPDVersion = SupportedPDMode.PDMode2;
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool bRetValue = false;
            try
            {
                // Tester communication is turned off while the shared after-PDC group is edited,
                // and back on once the message is queued.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                FwMsgGrp objPDMsgGrp = m_ObjConfHelp.MessageGroup_AfterPDC;
                // This builds the SOP message that the tester transmits. After header setup it is
                // appended to the end of the group's msgList.
                FwMsgCfg objCPassupstream = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                objCPassupstream.UpdateHeader(MsgType.Get_Source_Cap, 2, 0, false);
                objCPassupstream.TxTimer = 50;
                objPDMsgGrp.msgList.Add(objCPassupstream);

                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
                // True is reached only when every step above ran without throwing; an exception
                // leaves false and is only logged.
                bRetValue = true;
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
            return bRetValue;
        }
        public override bool PreConfigure()
        {
            bool bRetValue = false;
            try
            {
                // Only delegates to the base class; an exception is logged and reported as false.
                bRetValue = base.PreConfigure();
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
            return bRetValue;
        }
        public override bool Configure()
        {
            bool bRetValue = false;
            try
            {
                // In the firmware path the return of base.Configure is not used, so this branch
                // reports true whenever nothing throws.
                if (this.IsFWImple)
                {
                    bRetValue = true;
                    base.Configure();
                }
                else
                {
                    // The message group must be built before base.Configure, which runs only if
                    // that succeeded.
                    if (this.ConstructAfterPDCMessageGroup())
                    {
                        bRetValue = base.Configure();
                    }
                }
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
            return bRetValue;
        }
        public override PDTestResult Validate()
        {
            // This is the aggregate result; each PD mode iteration adds its own sub-result to it.
            PDTestResult testResult = new PDTestResult("PD2 and PD3 Mode", "");
            try
            {
                base.Validate();
                // When the helper reports this condition, the result is returned as the helper
                // left it, with no per-mode checks.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(testResult))
                {
                    //we are not able to test this case because we have not received source cap from UUT in iterations
                    return testResult;
                }
                // Only the firmware path adds per-mode checks; the other branch returns testResult
                // without sub-results.
                if (this.IsFWImple)
                {
                    #region Changes for Firmware Configuration
                    this.ValidationChanges_FirmwareConfig(testResult);
                    #endregion
                }
                else
                {
                   
                }
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
            return testResult;
        }
        #region Changes for Firmware Configuration
        private void ValidationChanges_FirmwareConfig(PDTestResult testResult)
        {
            try
            {
                // The -1 starting values are overwritten by the out parameters of the index
                // lookups for each iteration.
                int SendPacketIstIndex = 0, SendPacketSpIndex = 0, CurrentPacketIstIndex = -1, CurrentPacketSpIndex = -1;
                List<AtomicMessageSequence> lstAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                Dictionary<int, PDModeDetails> dictPDModeDetails = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                List<PDMessage> lstTotalMessages = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                // The dictionary is indexed with i, so its keys must run 0..Count-1. A missing key
                // throws KeyNotFoundException, which the catch below logs, and the remaining modes
                // are skipped.
                for (int i = 0; i < dictPDModeDetails.Count; i++)
                {
                    bool bIngoreCheck = false;
                    PDTestResult valOneTestResult = new PDTestResult("", "");
                    // These calls give this mode's window into the AMS list and into the total
                    // message list. The iteration details below bundle the two windows.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out CurrentPacketIstIndex, out CurrentPacketSpIndex, lstAMS);
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out SendPacketIstIndex, out SendPacketSpIndex, lstTotalMessages);

                    CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails(lstTotalMessages, SendPacketIstIndex, SendPacketSpIndex,
                                                                                                    lstAMS, CurrentPacketIstIndex, CurrentPacketSpIndex);
                    valOneTestResult.TestName = dictPDModeDetails[i].TestConditionName;

                    // isTesterPD3 is true only for a Dock DUT. The same flag is passed to the
                    // Source_Capabilities lookup and to the PDO check.
                    bool isTesterPD3 = false;
                    if (ModuleHelper.DUTType == USBPDDeviceType.Dock)
                    {
                        isTesterPD3 = true;
                    }

                    PDMessage sourceCap = m_ObjPD2Helper.FindLatestSourceCap(objCurrentIterationDetail, isTesterPD3);
                    // If this returns false, nothing more is checked, and the sub-result keeps
                    // only what this call recorded.
                    if (objProtocolHelper.ValidateUUTSourceCap_HasInvariantPDO(valOneTestResult, ref bIngoreCheck, dictPDModeDetails[i], sourceCap, isTesterPD3))
                    {
                        // The PDO check sets bIngoreCheck by ref; when true, the response check
                        // runs without the CP18 occurrence requirement.
                        if (bIngoreCheck)
                        {
                            ValidateGetSourceCapResponse(objCurrentIterationDetail, valOneTestResult);
                        }
                        else
                        {
                            int minimumOccurrenceCount = 2; //As per the specification we should receive the Source_Capabilities messages at least 2 times
                            // The response check runs only when CP18 succeeds with the minimum
                            // count of 2 and this mode's revision.
                            if(objProtocolHelper.CP18(objCurrentIterationDetail, valOneTestResult, minimumOccurrenceCount,rev : dictPDModeDetails[i].rev))
                                ValidateGetSourceCapResponse(objCurrentIterationDetail, valOneTestResult);
                        }
                    }
                    else { }
                    // The sub-result is added whatever the outcome, so each mode appears in the
                    // aggregate result.
                    testResult.AddTest(valOneTestResult);
                }
            }
            catch (Exception Ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(Ex);
            }
        }//ValidationChanges_FirmwareConfig()
        /// <summary>
        /// This first requires the Source_Cap AMS for check ID 1, then looks for an accepted SOP
        /// Get_Source_Cap AMS within the iteration's AMS start and stop indices. If the Source_Cap
        /// AMS is not found, nothing is added to testCaseResult.
        /// </summary>
        private void ValidateGetSourceCapResponse(CurrentIterationDetails objCurentIterationDetailint, PDTestResult testCaseResult)
        {
            int iStAmsList = objCurentIterationDetailint.iStAmsList;
            int iSPAmsList = objCurentIterationDetailint.iSPAmsList;

            PDTestResult valOneTestResult = new PDTestResult("Source_Cap message check", "TEST.PD.PROT.SRC.1#1");
            int CH_ID_OF_ATMSEQ = 1;
            int outIndOfDesrdChId = 0, outIndOfSpList = 0;
            AtomicMessageSequence objDesiredAMSforcheck = m_ObjPD2Helper.FindAMSForCheckID(testCaseResult, CH_ID_OF_ATMSEQ,
                                                            objCurentIterationDetailint, out outIndOfDesrdChId, out outIndOfSpList, AMSName.Source_Cap);
            if (objDesiredAMSforcheck != null)
            {
                GetDesiredAMS_Param objGetAmsParam = new GetDesiredAMS_Param(iStAmsList, iSPAmsList, AMSName.Get_Source_Cap, SOP_TYPE.SOP,false, false);
                AtomicMessageSequence objDesiredAMS2forcheck = m_ObjPD2Helper.GetDesiredAMS(objGetAmsParam, true, 0, skipNodeData:true,sttype: AMSStatus_Secondary.AMS_Accept);
                if (objDesiredAMS2forcheck != null)
                {
                    // Element 1 of the Get_Source_Cap AMS holds the response. Its obtained index
                    // points into the total message list, and the AMS must have at least two
                    // elements.
                    int SpCapListIndex = objDesiredAMS2forcheck.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                    PDMessage objMessageRecvd = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(SpCapListIndex);   //Intiator = UUT
                    if (objMessageRecvd != null)
                    {
                        valOneTestResult.MapPacketDetails(objMessageRecvd);
                        // Only Source_Capabilities passes; any other message type at that index
                        // fails.
                        if (objMessageRecvd.msgType == MsgType.Source_Capabilities)
                        {
                            valOneTestResult.UpdateTestResult(Pass);
                            valOneTestResult.UpdateTestDesc($"UUT is successfully respond to Get_Source_Cap message.Protocol index #{objMessageRecvd.ActualGlobalIndex}");

                            // CP11 runs only after a pass. It can still turn this sub-result into
                            // a non-pass.
                            CP11(iSPAmsList, valOneTestResult,objDesiredAMS2forcheck);
                        }
                        else
                        {
                            valOneTestResult.UpdateTestResult(Fail);
                            valOneTestResult.UpdateTestDesc($"UUT not respond to Get_Source_Cap message.");
                        }
                    }
                    else
                    {
                        valOneTestResult.UpdateTestResult(Fail);
                        valOneTestResult.UpdateTestDesc($"UUT not respond to Get_Source_Cap message.");
                    }
                    // This is added in all three outcomes above (pass, wrong type, missing
                    // message).
                    testCaseResult.AddTest(valOneTestResult);
                }
                else
                {
                    // For a UFP or DRP tester role, a missing Get_Source_Cap AMS goes to
                    // ValidateRpPackets with the mode at key 1. TryGetValue leaves null if that
                    // key is absent. Any other role marks the whole test Blocked.
                    if ((objBringUp.PowerRole == TesterPowerRole.UFP || objBringUp.PowerRole == TesterPowerRole.DRP))
                    {
                        PDModeDetails objPDModeDetailsPD2 = null;
                        m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.TryGetValue(1, out objPDModeDetailsPD2);
                        m_ObjPD2Helper.ValidateRpPackets(objPDModeDetailsPD2, testCaseResult);
                    }
                    else
                    {
                        testCaseResult.UpdateTestDesc("Tester initiated message is missing", -1);
                        testCaseResult.UpdateTestResult(Blocked);
                    }
                }
            }
        }
        /// <summary>
        /// This runs the CP11 common procedure over the AMS range from amsCurr's index to iSpAMS
        /// and adds its result to the main result. Its outcome is copied onto objtestCase. The
        /// procedure's description is copied only when that outcome is not Pass, so the caller's
        /// pass text is kept on success.
        /// </summary>
        private void CP11(int iSpAMS, PDTestResult objtestCase, AtomicMessageSequence amsCurr)
        {
            COMMON_PROC_PD_11_UUT_Sent_Source_Capabilities objCommonProcCP11 
                = new COMMON_PROC_PD_11_UUT_Sent_Source_Capabilities(m_ObjConfHelp, m_ObjPD2Helper);
            objCommonProcCP11.InitTestRes();
            objCommonProcCP11.Validate(true, amsCurr.AmsIndex, iSpAMS);
            objCommonProcCP11.UpdateCommonTestDesc();
            objCommonProcCP11.AddTesttoMain();
            objtestCase.UpdateTestResult(objCommonProcCP11.ValidationResult.TestResult);
            if (!(objtestCase.TestResult == AppFrameWork.TestResult.Pass))
            {
                objtestCase.UpdateTestDesc(objCommonProcCP11.ValidationResult.TestDesc);
            }
        }
        #endregion
    }
}
