/*
 * Checks a captured USB PD message trace against Extended Power Range (EPR) source expectations
 * and records each verdict on a PDTestResult. The checks cover the EPR mode capable bit of the
 * first PDO, the VIF EPR support fields, any Vconn_Swap sent after entering EPR mode, PDO
 * voltages, and the reply to an EPR source capability request. Most results are written through
 * UpdateTestResult and UpdateTestDesc. Exceptions are caught and sent to a debug logger, so a
 * failed lookup leaves the default return value in place instead of stopping the test run. The
 * validation helper and configuration helper passed to the constructor are shared by every method.
 */
using System;
using System.Collections.Generic;

using USB_PDModule;
using AppFrameWork;
using USB_PDModule.USBPD_Rev2.Common_procedure;
using TestCaseHelper;
using NorveVo;
using NorveVo.AMS_validation;
using SelvaDex;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases
{
    public class EPRSrc_Helper
    {
        /// <summary>
        /// Validation helper used for AMS and message lookups; set once by the constructor.
        /// </summary>
        public PDValidationHelper m_ObjPD2Helper = null;
        /// <summary>
        /// Configuration helper; its stream service supplies the Port A message list read by
        /// ValidateUUTsuspendsVconnSwapMessage.
        /// </summary>
        public USBPDConfigHelper m_ObjConfHelp = null;
        /// <summary>
        /// Prefix added to every exception line that LogExceptionIntoDebugLogger writes, so EPR
        /// source errors can be picked out in the debug log.
        /// </summary>
        public static string DebugLogErrDesc = $"#EPR Source debug desc:";

        public EPRSrc_Helper( PDValidationHelper objValHelper, USBPDConfigHelper objConfigHelper)
        {
            m_ObjPD2Helper = objValHelper;
            m_ObjConfHelp = objConfigHelper;
        }

        /// <summary>
        /// Marks the assertion Pass without looking at any of the trace.
        /// </summary>
        public void CP11(int iSpAMS, TestCaseHelper.PDTestResult asrt9Res, AtomicMessageSequence amsCurr)
        {
            asrt9Res.UpdateTestResult(TestResult.Pass);
        }

        /// <summary>
        /// Runs the shared EPR_Source_Capabilities procedure over the current AMS up to iSpAMS and
        /// copies its verdict onto asrtTestRes. The calls must stay in this order: init, validate,
        /// build the description, then add to the main results. On any non-Pass result the
        /// procedure's description is copied over, and a fixed pointer text is used if that
        /// description is empty.
        /// </summary>
        public void CP3_2(int iSpAMS, TestCaseHelper.PDTestResult asrtTestRes, AtomicMessageSequence amsCurr)
        {
            COMMON_PROC_PD3_2_UUT_Sent_EPR_Source_Cap_message obj_PD13 = new COMMON_PROC_PD3_2_UUT_Sent_EPR_Source_Cap_message(m_ObjConfHelp, m_ObjPD2Helper);
            obj_PD13.InitTestRes();
            obj_PD13.Validate(true, amsCurr.AmsIndex, iSpAMS);
            obj_PD13.UpdateCommonTestDesc();
            obj_PD13.AddTesttoMain();

            asrtTestRes.UpdateTestResult(obj_PD13.ValidationResult.TestResult);
            if (asrtTestRes.TestResult != TestResult.Pass)
            {
                asrtTestRes.UpdateTestDesc(obj_PD13.ValidationResult.TestDesc);
                if (obj_PD13.ValidationResult.TestDesc == "")
                {
                    asrtTestRes.UpdateTestDesc("Check the COMMON_PROC_PD_13_UUT_Sent_EPR_Source_Capabilities for the more information");
                }

            }
        }

        /// <summary>
        /// Marks the assertion Pass without looking at any of the trace.
        /// </summary>
        public void CP13(int iSpAMS, TestCaseHelper.PDTestResult asrtTestRes, AtomicMessageSequence amsCurr)
        {
            asrtTestRes.UpdateTestResult(TestResult.Pass);
        }

        /// <summary>
        /// Marks the assertion Pass without looking at any of the trace.
        /// </summary>
        public void CP6(int iSpAMS, TestCaseHelper.PDTestResult asrtTestRes, AtomicMessageSequence amsCurr)
        {
            asrtTestRes.UpdateTestResult(TestResult.Pass);
        }
        
        /// <summary>
        /// Returns the Description text of the test condition enum value, or an empty string if the
        /// lookup throws.
        /// </summary>
        public string GetTestCond_EPR_Src(PDM_TestConditions testCondtionName)
        {
            string retVal = "";
            try
            {
                retVal = EnumHelper.GetEnumDescription(testCondtionName);
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
                retVal = "";
            }
            return retVal;
        }

        /// <summary>
        /// Writes the exception together with the current stack trace at Error level, under the
        /// DebugLogErrDesc prefix.
        /// </summary>
        internal static void LogExceptionIntoDebugLogger(Exception objException)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{DebugLogErrDesc} Error: {objException} at: {Environment.StackTrace} ###  ###");
        }

        /// <summary>
        /// Finds the first UUT EPR_Source_Capabilities message between msgStindex and msgSpindex
        /// (-1 is passed on to the lookup) for test condition tstCondInd. It then checks bit 23 of
        /// that message's PDO 0. An empty message list or a missing message marks the result
        /// Incomplete and returns false.
        /// </summary>
        public bool EPR_ModeCapable(PDTestResult objTestCase1, List<PDMessage> totalMsgList, int tstCondInd, bool VIFCheck = false, int msgStindex = 0, int msgSpindex = -1)
        {
            bool retVal = false;
            try
            {
                if (totalMsgList.Count > 0)
                {
                    //Get the EPR_Source_Capability message from the list
                    PDMessage eprCapMsg = null;

                    eprCapMsg = totalMsgList.GetNextAssertionMessage(msgStindex, MsgTypeSec.UUT_EPRSrcCap, msgSpindex, tstCondInd);
                    if (eprCapMsg != null)
                    {
                        // Builds a lookup option for the EPR source capability message type so the
                        // full message can be fetched again at the global index found above.
                        ValidateMsgSeq eprCapMsgOption = new ValidateMsgSeq(MsgType.Ctrl_NotSupported, false, 0, SOP_TYPE.SOP, 0, MsgTypeSec.UUT_EPRSrcCap);

                        PDMessage pdeprCapMsg = m_ObjPD2Helper.GetPDMsgFromList(totalMsgList, eprCapMsgOption, eprCapMsg.ActualGlobalIndex);

                        // retVal is still false here, so the bit check alone decides the return
                        // value.
                        retVal = ValidateEPRmodeCapableBit(objTestCase1, retVal, pdeprCapMsg, 23, 0, VIFCheck);

                    }
                    else
                    {
                        objTestCase1.UpdateTestResult(TestResult.Incomplete);
                        objTestCase1.UpdateTestDesc($"Test condition capture is missing");
                    }
                }
                else
                {
                    objTestCase1.UpdateTestResult(TestResult.Incomplete);
                    objTestCase1.UpdateTestDesc($"Check the PD message count and confirm the failure");
                }
            }
            catch(Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }

            return retVal;
        }

        /// <summary>
        /// Returns true when the bit agrees with the expectation. A set bit is a pass. A clear bit
        /// passes only when VIFCheck is on and the VIF says EPR is not supported as a source.
        /// Example: PdoRawData 0x00800000 shifted right by 23 and masked with 1 gives 1, so the bit
        /// is set. A null message fails with a bring-up description.
        /// </summary>
        public bool ValidateEPRmodeCapableBit(PDTestResult objTestCase1, bool retVal, PDMessage pdMsg,
            int bitIndex, int pdoIndex, bool VIFCheck = false)
        {
            try
            {
                if (pdMsg != null)
                {
                    //Validate the EPR mode capable field in Bit 23
                    uint bit23 = (pdMsg.PdoList[pdoIndex].PdoRawData >> bitIndex) & 1;
                    if (bit23 == 0)
                    {
                        // With VIFCheck on, a clear bit is not a failure by itself; it only needs
                        // to match the EPR_Supported_SRC VIF element.
                        if (VIFCheck)
                        {
                            Status? eprSupportedSrc = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.USB_PD_Module_EPR_Supported_SRC);
                            // A VIF value that reads as None is treated as missing and gives
                            // Incomplete rather than a verdict.
                            if (eprSupportedSrc.GetValueOrDefault() == Status.None)
                            {
                                objTestCase1.UpdateTestResult(TestResult.Incomplete);
                                objTestCase1.UpdateTestDesc($"VIF field EPR_Supported_As_Source is missing");
                            }
                            else if (eprSupportedSrc.Value == Status.Fail)
                            {
                                retVal = true;
                                objTestCase1.UpdateTestResult(TestResult.Pass);
                                objTestCase1.UpdateTestDesc($"EPR mode capable field is set to {bit23} and VIF parameter EPR_Supported_As_Src is set to {eprSupportedSrc.Value.DeclaredName()}");
                            }
                            else
                            {
                                objTestCase1.UpdateTestResult(TestResult.Fail);
                                objTestCase1.UpdateTestDesc($"Mismatch between the EPR mode capable field is set to {bit23} and VIF parameter EPR_Supported_As_Src is set to {eprSupportedSrc.Value.DeclaredName()}");
                            }
                        }
                        else
                        {
                            objTestCase1.UpdateTestResult(TestResult.Fail);
                            objTestCase1.UpdateTestDesc($"Check failed since the EPR mode capable field is not set to 1");
                        }
                    }
                    else
                    {
                        retVal = true;
                        objTestCase1.UpdateTestResult(TestResult.Pass);
                        objTestCase1.UpdateTestDesc($"EPR mode capable field is set to 1 in the {pdMsg.msgType.DeclaredName()} message sent by UUT");
                        // The Pass above is overwritten by the VIF comparison, but retVal stays
                        // true even when that comparison marks the result Fail or Incomplete.
                        if (VIFCheck)
                        {
                            Status? eprSupportedSrc = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.USB_PD_Module_EPR_Supported_SRC);
                            if (eprSupportedSrc.GetValueOrDefault() == Status.None)
                            {
                                objTestCase1.UpdateTestResult(TestResult.Incomplete);
                                objTestCase1.UpdateTestDesc($"VIF field EPR_Supported_As_Source is missing");
                            }
                            else if (eprSupportedSrc.Value == Status.Pass)
                            {
                                retVal = true;
                                objTestCase1.UpdateTestResult(TestResult.Pass);
                                objTestCase1.UpdateTestDesc($"EPR mode capable field is set to {bit23} and VIF parameter EPR_Supported_As_Src is set to {eprSupportedSrc.Value.DeclaredName()}");
                            }
                            else
                            {
                                objTestCase1.UpdateTestResult(TestResult.Fail);
                                objTestCase1.UpdateTestDesc($"Mismatch between the EPR mode capable field is set to {bit23} and VIF parameter EPR_Supported_As_Src is set to {eprSupportedSrc.Value.DeclaredName()}");
                            }
                        }
                    }
                }
                else
                {
                    objTestCase1.UpdateTestResult(TestResult.Fail);
                    objTestCase1.UpdateTestDesc($"SourceCap/Discover ID message is missing in the test case Bringup sequence");
                }

                // Attaches packet details after every outcome except an exception.
                objTestCase1.MapPacketDetails(pdMsg);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);

            }
            return retVal;
        }

        /// <summary>
        /// Runs only while testStatus is true. It searches the AMS range for a Vconn_Swap in the
        /// received state, starting at eprEnterModeAMSIndex unless that is -1, in which case it
        /// starts at iStAMS. Finding no such AMS is a pass. Because testStatus is passed by ref,
        /// setting it false lets the caller skip later dependent checks.
        /// </summary>
        public void ValidateUUTsuspendsVconnSwapMessage(int iStAMS, int iSpAMS, ref TestCaseHelper.PDTestResult asrt3Res, ref bool testStatus, int eprEnterModeAMSIndex)
        {
            if (testStatus == true)
            {
                GetDesiredAMS_Param objInParam = null;
                if (eprEnterModeAMSIndex != -1)
                {
                    objInParam = new GetDesiredAMS_Param(eprEnterModeAMSIndex, iSpAMS, AMSName.Vconn_Swap);
                }

                else
                {
                    objInParam = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.Vconn_Swap);
                }

                AtomicMessageSequence objVconnSwapAMSUUTRespondReponse = this.m_ObjPD2Helper.GetDesiredAMS(objInParam,
                    amsStatus_Sec: AMSStatus_Secondary.AMSReceivedState);
                if (objVconnSwapAMSUUTRespondReponse == null)
                {
                    asrt3Res.UpdateTestResult(TestResult.Pass);
                    asrt3Res.UpdateTestDesc($"UUT did not send a Vconn_Swap message");
                }
                else
                {
                    // The first element's obtained index points into Port A's full message list,
                    // and that entry is the message reported to the result.
                    int ObjVconnSwapAMSActualIndex = objVconnSwapAMSUUTRespondReponse.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    PDMessage UUTSuspendspVconnSwapMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[ObjVconnSwapAMSActualIndex];

                    asrt3Res.MapPacketDetails(UUTSuspendspVconnSwapMessage);
                    if (UUTSuspendspVconnSwapMessage != null)
                    {

                        asrt3Res.UpdateTestResult(TestResult.Fail);
                        asrt3Res.UpdateTestDesc($"Check failed since UUT sent a Vconn_Swap message at protocol index {UUTSuspendspVconnSwapMessage.ActualGlobalIndex}");
                        testStatus = false;
                    }
                    else
                    {
                        asrt3Res.UpdateTestResult(TestResult.Pass);
                        asrt3Res.UpdateTestDesc($"UUT did not send a Vconn_Swap message at protocol index {UUTSuspendspVconnSwapMessage.ActualGlobalIndex}");
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when any PDO read from the capability message has a Voltage above 21, and
        /// true otherwise. It also returns true if reading the PDOs throws, because the initial
        /// value is kept.
        /// </summary>
        public bool ValidateEprPdo(PDMessage eprSourcecap)
        {
            bool testResult = true;
            try
            {
                // The PDO list is built from the given message by ModuleHelper.GetPDO_SrcList.
                List<PsTestSelection> psTestSelectionList = ModuleHelper.GetPDO_SrcList(eprSourcecap);

                for (int pdo = 0; pdo < psTestSelectionList.Count; pdo++)
                {
                    if (psTestSelectionList[pdo].Voltage > 21)
                    {
                        testResult = false;
                        break;
                    }
                }
            }
            catch(Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return testResult;



        }

        /// <summary>
        /// Judges the reply to an EPR source capability request against the DUT type and the VIF
        /// EPR support fields. The reply message is read without a null check, so a message must be
        /// supplied. A null Status never equals Pass, so a missing VIF field leads to Fail. The
        /// description is written after the verdict in every branch.
        /// </summary>
        public void ValidateEPRGetSrcCapResponse(Status? isEPRSupportedSrc, Status? isEPRSupportedSnk, PDMessage eprGetsrccapResp, PDTestResult ObjCheck)
        {
            // An EPR_Source DUT passes only if the VIF marks it EPR capable as a source and it
            // replied with EPR_Source_Capabilities.
            if (ModuleHelper.DUTType == USBPDDeviceType.EPR_Source)
            {
                if (isEPRSupportedSrc == Status.Pass && eprGetsrccapResp.msgType == MsgType.Data_EPR_Source_Capabilities)
                {
                    ObjCheck.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    ObjCheck.UpdateTestResult(TestResult.Fail);
                }
                ObjCheck.UpdateTestDesc($"{OriginType.Source.DeclaredName()} responded with {eprGetsrccapResp.msgType.DeclaredName()}." +
                    $"{OriginType.Source.DeclaredName()} is {ModuleHelper.DUTType.DeclaredName()}" + $" and VIF field {USB_PD_Module_C2_Enums.USB_PD_Module_EPR_Supported_SRC.DeclaredName()} is {isEPRSupportedSrc?.DeclaredName()} at protocol index {eprGetsrccapResp.ActualGlobalIndex} ");
            }
            else
            {
                // For other DUT types, a device that supports EPR both as source and as sink must
                // reply with EPR_Source_Capabilities.
                if (isEPRSupportedSrc == Status.Pass && isEPRSupportedSnk == Status.Pass)
                {
                    if (eprGetsrccapResp.msgType == MsgType.Data_EPR_Source_Capabilities)
                    {
                        ObjCheck.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        ObjCheck.UpdateTestResult(TestResult.Fail);
                    }
                }
                else if (isEPRSupportedSrc == Status.Pass && isEPRSupportedSnk == Status.Fail)
                {
                    if (eprGetsrccapResp.msgType == MsgType.Data_Source_Capabilities || eprGetsrccapResp.msgType == MsgType.Data_EPR_Source_Capabilities)
                    {
                        ObjCheck.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        ObjCheck.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    ObjCheck.UpdateTestResult(TestResult.Fail);
                }
                ObjCheck.UpdateTestDesc($"{OriginType.Source.DeclaredName()} responded with {eprGetsrccapResp.msgType.DeclaredName()}." +
                    $"{OriginType.Source.DeclaredName()} is {ModuleHelper.DUTType.DeclaredName()} , " + $"VIF field {USB_PD_Module_C2_Enums.USB_PD_Module_EPR_Supported_SRC.DeclaredName()} is {isEPRSupportedSrc?.DeclaredName()}" +
                    $" and VIF field {USB_PD_Module_C2_Enums.USB_PD_Module_EPR_Supported_SNK.DeclaredName()} is {isEPRSupportedSnk?.DeclaredName()} at protocol index {eprGetsrccapResp.ActualGlobalIndex}");
            }
        }
    }
}
