/*
 * Helpers for USB PD validation tests. They read VIF fields through ModuleHelper's VIF model,
 * search captured PD message lists, choose the tester power role and tester flags from the DUT
 * type, bring-up procedure and test case, check shared-port power, pick timing limits by spec
 * revision and add an HSADC graph to a report. Most methods catch any exception, log it through
 * LogExceptionIntoDebugLogger and return whatever default they held. CheckSharedPort calls
 * CheckPortSrcPowerType first and prompts the operator only when that check passes; both write
 * into the same PDTestResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using AppFrameWork;
using TestCaseHelper;
using System.Windows.Forms;
using BeltaRex;
using NorveVo.AMS_validation;
using NorveVo;
using ReportHelpers = SelvaDex.ReportHelpers;
namespace USB_PDModule.USBPD_Rev2
{
    public partial class PDValidationHelper
    {
        /// <summary>
        /// Method to assign object value to ReportHelper object.
        /// If the input value is null then create a new object
        /// </summary>
        /// <param name="report_Module"></param>
        public void SetReportModuleObject(Generate_BRIVATRA_Report_Module report_Module)
        {
            try
            {
                // A null argument is replaced with a new report module, so ReportHelper points to
                // an object after a normal return. A failure is only written to the debug log,
                // with the method name joined directly to the exception text.
                if (report_Module != null)
                {
                    ReportHelper = report_Module;
                }
                else
                {
                    ReportHelper = new Generate_BRIVATRA_Report_Module();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogOnly, System.Reflection.MethodBase.GetCurrentMethod().Name + ex.ToString());
            }
        }
        public Status? GetVIFValue(USB_PD_Module_C2_Enums vifField, PDTestResult testResult)
        {
            Status? status = null;
            try
            {
                // Reads the requested static port field from the CTS component model of the VIF,
                // passing false to GetVIFComponentModel_CTS.
                var elementStatus = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(vifField);
                status = elementStatus;

                // The value is already stored in status before this call, so if
                // ModuleHelper.TryGetVIFElementStatus_New throws, the VIF value is still returned.
                // The method returns null only if the read itself fails.
                ModuleHelper.TryGetVIFElementStatus_New(status, testResult, vifField, true);
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return status;
        }
        public bool IsAugmentedPDO(int reqObjPos, List<PowerProfile> powerProfiles)
        {
            bool isAugmentedPDOResult = false;

            try
            {
                if (powerProfiles != null)
                {
                    // reqObjPos is 1-based, so only index reqObjPos - 1 is examined. For example,
                    // reqObjPos 3 checks powerProfiles[2]. A position of 0 or a value above Count
                    // matches no index and the result stays false, as it does for a null list.
                    for (int currentPdoIndex = 0; currentPdoIndex < powerProfiles.Count; currentPdoIndex++)
                    {
                        if (currentPdoIndex == (reqObjPos - 1))//check for requested PDO index only
                        {
                            if (powerProfiles[currentPdoIndex].supplyType == PowerSupplyType.AUGMENTED)
                            {
                                isAugmentedPDOResult = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

            return isAugmentedPDOResult;
        }
        public bool CheckIsNewPDORequested(PDMessage reqMsg, List<PDMessage> totalMsgList, ref PDMessage prevReqMsg, ref double prevReqObjPos, ref double currentReqObjPos)
        {
            bool isNewPDORequestedResult = false;

            try
            {
                /**
        Request in DPM may also be received as a result of a
        Source-related event (e.g. output voltage or current
        change), so we need to find out the new request from the
        former one.*/
                prevReqMsg = null;
                // Walks backwards from the packet just before reqMsg's global index in
                // totalMsgList. It stops at the nearest Request sent by the same side (tester or
                // DUT) as reqMsg. The Request test runs before the HardReset test for each packet.
                for (int iPkt = reqMsg.ActualGlobalIndex - 1; iPkt >= 0; iPkt--)
                {
                    if ((totalMsgList[iPkt].msgType == MsgType.Request) && (totalMsgList[iPkt].IsTesterMsg == reqMsg.IsTesterMsg))
                    {
                        prevReqMsg = totalMsgList[iPkt];
                        break;
                    }

                    /**if any packet after the reset is received then we will break the loop 
            as we do not need to compare the before reset request if any*/
                    if (totalMsgList[iPkt].msgTypeSec == MsgTypeSec.HardReset)
                        break;
                }
                // When no earlier Request exists before a HardReset or the start of the list, the
                // request counts as new. The two ref positions are then left unchanged.
                if (prevReqMsg != null)
                {
                    // Only the first PDO of each Request is read, and its Object_Position is
                    // compared. For example, previous 1 and current 2 gives true; both 2 gives
                    // false. Both positions are written back through the ref parameters in either
                    // case.
                    var prevReqObj = prevReqMsg.PdoList[0].GetPDOElement(PDOEnum.Object_Position, "");
                    var currentReqObj = reqMsg.PdoList[0].GetPDOElement(PDOEnum.Object_Position, "");
                    if (prevReqObj.DecValue == currentReqObj.DecValue)
                    {
                        isNewPDORequestedResult = false;
                    }
                    else
                    {
                        isNewPDORequestedResult = true;
                    }
                    prevReqObjPos = prevReqObj.DecValue;
                    currentReqObjPos = currentReqObj.DecValue;

                }
                else
                {
                    isNewPDORequestedResult = true;
                }

            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return isNewPDORequestedResult;
        }
        public bool Check_PC_CP_Assertion(PDTestResult testObj)
        {
            bool isAssertionPresent = false;
            PDMessage file = null;
            try
            {
                // Only DFP and DRP_DFP DUTs are checked. For any other DUT type the result is
                // false and testObj is not touched.
                if (ModuleHelper.DUTType == USBPDDeviceType.DRP_DFP || ModuleHelper.DUTType == USBPDDeviceType.DFP)
                {
                    // Searches the whole port A message list from the streamer for the first
                    // Accept whose secondary type is PR_Swap. Finding one marks the test FAIL,
                    // writes the description and returns true.
                    file = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Find(x => x.msgType == MsgType.Accept && x.msgTypeSec == MsgTypeSec.PR_Swap);
                    if (file != null)
                    {
                        testObj.UpdateTestResult(TestResult.FAIL);
                        testObj.UpdateTestDesc("UUT responds with Reject or Not_Supported and the test ends here");
                        isAssertionPresent = true;
                    }
                    else
                    {
                        isAssertionPresent = false;
                    }
                }
                else
                {
                    isAssertionPresent = false;
                }
            }
            catch (Exception ex)
            {
                // An exception leaves testObj as it was before the failing step and returns false.
                LogExceptionIntoDebugLogger(ex);
                isAssertionPresent = false;
            }
            return isAssertionPresent;
        }
        /// <summary>
        /// Method to get the tester power role
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public TesterPowerRole SetTesterPowerRole(TestCaseHelper.TestCaseDetails testObj, BringUpProcedure SetBringUp_ForConfiguration = BringUpProcedure.None)
        {
            TesterPowerRole testerPowerRole = TesterPowerRole.None;

            try
            {
                var DUTType = ModuleHelper.DUTType_P1;
                // PC_DRP_BU_Cond skips every rule and returns None. For any other bring-up the
                // rules below run in order, and each later match overwrites the role set earlier.
                // So a single DUT type, bring-up and test case can pass through several
                // assignments.
                if (SetBringUp_ForConfiguration != BringUpProcedure.PC_DRP_BU_Cond)
                {
                    // DRP appears in both of the first two conditions, but the bring-up procedure
                    // decides which one applies: WC_UFP_BU_Cond gives Sink and WC_DFP_DRP_BU_Cond
                    // gives Source.
                    if (((DUTType == USBPDDeviceType.DFP || DUTType == USBPDDeviceType.DRP_UFP || DUTType == USBPDDeviceType.DRP)
                          && SetBringUp_ForConfiguration == BringUpProcedure.WC_UFP_BU_Cond))
                    {
                        testerPowerRole = TesterPowerRole.Sink;
                    }
                    else if (((DUTType == USBPDDeviceType.UFP || DUTType == USBPDDeviceType.DRP_DFP || DUTType == USBPDDeviceType.DRP)
                         && SetBringUp_ForConfiguration == BringUpProcedure.WC_DFP_DRP_BU_Cond))
                    {
                        testerPowerRole = TesterPowerRole.Source;
                    }

                    // These four test cases override any role chosen above with DRP_Source,
                    // whatever the DUT type or bring-up.
                    List<ComplianceTestEnum> tstRole_SRC = new List<ComplianceTestEnum>
                    {
                        ComplianceTestEnum.TEST_SNK_REJECT_DROP_CBL_VBUS_110mV_PER_US,
                        ComplianceTestEnum.TEST_SNK_REJECT_DROP_CBL_VBUS_160mV_PER_US,
                        ComplianceTestEnum.TEST_SNK_REJECT_DROP_CBL_VBUS_276mV_PER_US,
                        ComplianceTestEnum.TEST_SRC_START_ACCEPT_REJECT_656mV_PER_US
                    };
                    if (tstRole_SRC.Contains(testObj.TestCaseEnum)) testerPowerRole = TesterPowerRole.DRP_Source;
                    // These four test cases override the role with DRP_Sink in the same way.
                    List<ComplianceTestEnum> tstRole_SNK = new List<ComplianceTestEnum>
                    {
                        ComplianceTestEnum.TEST_SRC_REJECT_RISE_CBL_VBUS_110mV_PER_US,
                        ComplianceTestEnum.TEST_SRC_REJECT_RISE_CBL_VBUS_160mV_PER_US,
                        ComplianceTestEnum.TEST_SNK_START_DROP_CBL_VBUS_276mV_PER_US,
                        ComplianceTestEnum.TEST_SNK_START_ACCEPT_REJECT_656mV_PER_US
                    };
                    if (tstRole_SNK.Contains(testObj.TestCaseEnum)) testerPowerRole = TesterPowerRole.DRP_Sink;

                    if (DUTType == USBPDDeviceType.DFP && SetBringUp_ForConfiguration == BringUpProcedure.PC_UFP_BU_Cond)
                    {
                        // The MIN/MAX enum members act as exclusive range markers, so any test
                        // enum strictly between them belongs to that group. BIST carrier mode,
                        // BIST test data and the PD3 source, sink and DRP ranges give DRP_Sink for
                        // a DFP DUT under PC_UFP_BU_Cond.
                        if (testObj.TestCaseEnum == ComplianceTestEnum.TEST_BIST_CARRIER_MODE
                            || testObj.TestCaseEnum == ComplianceTestEnum.TEST_BIST_TEST_DATA
                            || (testObj.TestCaseEnum > ComplianceTestEnum.TEST_MIN_PD3_SOURCE && testObj.TestCaseEnum < ComplianceTestEnum.TEST_MAX_PD3_SOURCE)
                            || (testObj.TestCaseEnum > ComplianceTestEnum.TEST_MIN_PD3_SINK && testObj.TestCaseEnum < ComplianceTestEnum.TEST_MAX_PD3_SINK)
                            || (testObj.TestCaseEnum > ComplianceTestEnum.TEST_MIN_PD3_DRP && testObj.TestCaseEnum < ComplianceTestEnum.TEST_MAX_PD3_DRP))
                        {
                            testerPowerRole = TesterPowerRole.DRP_Sink;
                        }
                    }
                    if (DUTType == USBPDDeviceType.DRP_DFP && SetBringUp_ForConfiguration == BringUpProcedure.PR_SWAP_DFP_UFP_COND)
                    {
                        // Same test set as above, but a DRP_DFP DUT under PR_SWAP_DFP_UFP_COND
                        // gets DRP_Source.
                        if (testObj.TestCaseEnum == ComplianceTestEnum.TEST_BIST_CARRIER_MODE
                            || testObj.TestCaseEnum == ComplianceTestEnum.TEST_BIST_TEST_DATA
                            || (testObj.TestCaseEnum > ComplianceTestEnum.TEST_MIN_PD3_SOURCE && testObj.TestCaseEnum < ComplianceTestEnum.TEST_MAX_PD3_SOURCE)
                            || (testObj.TestCaseEnum > ComplianceTestEnum.TEST_MIN_PD3_SINK && testObj.TestCaseEnum < ComplianceTestEnum.TEST_MAX_PD3_SINK)
                            || (testObj.TestCaseEnum > ComplianceTestEnum.TEST_MIN_PD3_DRP && testObj.TestCaseEnum < ComplianceTestEnum.TEST_MAX_PD3_DRP))
                        {
                            testerPowerRole = TesterPowerRole.DRP_Source;
                        }
                    }
                    // Runs after the block above with the same DUT and bring-up condition. A test
                    // enum inside the TBT WC range therefore ends as DRP_Sink even if the previous
                    // block had set DRP_Source.
                    if (DUTType == USBPDDeviceType.DRP_DFP && SetBringUp_ForConfiguration == BringUpProcedure.PR_SWAP_DFP_UFP_COND)
                    {
                        if (testObj.TestCaseEnum > ComplianceTestEnum.TEST_MIN_TBT_WC && testObj.TestCaseEnum < ComplianceTestEnum.TEST_MAX_TBT_WC)
                        {
                            testerPowerRole = TesterPowerRole.DRP_Sink;
                        }
                    }
                    // Under WC_UFP_BU_Cond, a TBT WC test replaces the Sink chosen at the top with
                    // DRP_Sink.
                    if ((DUTType == USBPDDeviceType.DFP || DUTType == USBPDDeviceType.DRP_UFP || DUTType == USBPDDeviceType.DRP)
                        && SetBringUp_ForConfiguration == BringUpProcedure.WC_UFP_BU_Cond)
                    {
                        if (testObj.TestCaseEnum > ComplianceTestEnum.TEST_MIN_TBT_WC && testObj.TestCaseEnum < ComplianceTestEnum.TEST_MAX_TBT_WC)
                        {
                            testerPowerRole = TesterPowerRole.DRP_Sink;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

            return testerPowerRole;
        }
        public bool UpdateFWConfigTestResult(TestCaseHelper.TestCaseDetails testObj)
        {
            bool isTestSkip = true;
            if (FWAppObj.FWHost.PDMCurrentTestFWImpl)//Update for v1.6.x only
            {

            }
            return isTestSkip;
        }
        public TesterFields_Validation SetTesterValFields(TestCaseHelper.TestCaseDetails testObj, PDModeDetails pDModeDetails)
        {
            bool confg_fwCurrentTest = false, complianceTest = false, testerSpecialMode = false;

            int VDM_RetryCount = 10;
            TesterFields_Validation result = null;
            BringUpProcedure eBringUp_Procedure = pDModeDetails.BuProc;
            try
            {
                var DUTType = ModuleHelper.DUTType_P1;
                /*Compliance tests*/
                if (DUTType == USBPDDeviceType.DFP && eBringUp_Procedure == BringUpProcedure.PC_UFP_BU_Cond)
                {
                    if (testObj.TestCaseEnum == ComplianceTestEnum.TEST_BIST_CARRIER_MODE
                        || testObj.TestCaseEnum == ComplianceTestEnum.TEST_BIST_TEST_DATA
                        || (testObj.TestCaseEnum > ComplianceTestEnum.TEST_MIN_PD3_SOURCE && testObj.TestCaseEnum < ComplianceTestEnum.TEST_MAX_PD3_SOURCE)
                        || (testObj.TestCaseEnum > ComplianceTestEnum.TEST_MIN_PD3_SINK && testObj.TestCaseEnum < ComplianceTestEnum.TEST_MAX_PD3_SINK)
                        || (testObj.TestCaseEnum > ComplianceTestEnum.TEST_MIN_PD3_DRP && testObj.TestCaseEnum < ComplianceTestEnum.TEST_MAX_PD3_DRP)
                        || (testObj.TestCaseEnum > ComplianceTestEnum.TEST_MIN_PD3_EPR && testObj.TestCaseEnum < ComplianceTestEnum.TEST_MAX_PD3_EPR))
                    {
                        complianceTest = true;
                    }
                }
                else if (DUTType == USBPDDeviceType.DRP_DFP && eBringUp_Procedure == BringUpProcedure.WC_DFP_DRP_BU_Cond)
                {
                    if (testObj.TestCaseEnum == ComplianceTestEnum.TEST_BIST_CARRIER_MODE
                        || testObj.TestCaseEnum == ComplianceTestEnum.TEST_BIST_TEST_DATA
                        || (testObj.TestCaseEnum > ComplianceTestEnum.TEST_MIN_PD3_SOURCE && testObj.TestCaseEnum < ComplianceTestEnum.TEST_MAX_PD3_SOURCE)
                        || (testObj.TestCaseEnum > ComplianceTestEnum.TEST_MIN_PD3_SINK && testObj.TestCaseEnum < ComplianceTestEnum.TEST_MAX_PD3_SINK)
                        || (testObj.TestCaseEnum > ComplianceTestEnum.TEST_MIN_PD3_DRP && testObj.TestCaseEnum < ComplianceTestEnum.TEST_MAX_PD3_DRP))
                    {
                        complianceTest = true;
                    }
                }
                else if (DUTType == USBPDDeviceType.DRP_DFP && eBringUp_Procedure == BringUpProcedure.PR_SWAP_DFP_UFP_COND)
                {
                    if (testObj.TestCaseEnum > ComplianceTestEnum.TEST_MIN_TBT_WC && testObj.TestCaseEnum < ComplianceTestEnum.TEST_MAX_TBT_WC)
                    {
                        complianceTest = true;
                    }
                }
                else if ((DUTType == USBPDDeviceType.DFP || DUTType == USBPDDeviceType.DRP_UFP || DUTType == USBPDDeviceType.DRP)
                    && eBringUp_Procedure == BringUpProcedure.WC_UFP_BU_Cond)
                {
                    if (testObj.TestCaseEnum > ComplianceTestEnum.TEST_MIN_TBT_WC && testObj.TestCaseEnum < ComplianceTestEnum.TEST_MAX_TBT_WC)
                    {
                        complianceTest = true;
                    }
                }

                // The special-mode flag depends only on the test condition being one of the two
                // alt mode manager conditions, independent of the DUT type.
                if (pDModeDetails.TestCondition == PDM_TestConditions.HIGH_ALT_MODE_MANAGER || pDModeDetails.TestCondition == PDM_TestConditions.LOW_ALT_MODE_MANAGER)
                {
                    testerSpecialMode = true;
                }
                // PD3_TBT_DFP_MODE sets the compliance flag whatever the DUT type or test case.
                if (eBringUp_Procedure == BringUpProcedure.PD3_TBT_DFP_MODE)
                {
                    complianceTest = true;
                }
                if (testObj.TestCaseEnum == ComplianceTestEnum.TEST_BUS_IDLE_USBPD_HSADC)
                {
                    confg_fwCurrentTest = true;
                }
                // Each flag is passed as 0 or 1, in the order current-test config, compliance,
                // special mode. An exception before this line makes the method return null.
                result = new TesterFields_Validation(Convert.ToInt32(confg_fwCurrentTest), Convert.ToInt32(complianceTest), Convert.ToInt32(testerSpecialMode));
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return result;
        }
        public bool CheckPortSrcPowerType(Nullable<ConnectorType> ConType, Nullable<Type_C_State_Machine> eleStateMachine, PDTestResult testResultObj)
        {
            bool isPortSrcPowerTypePresentInVIF = false;

            // This read is outside any try block, so an exception here goes to the caller. In
            // CheckSharedPort it is caught there.
            Port_SRC_Power_Type? element = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Port_Source_Power_Type);
            // Both Connector_Type and Type_C_State_Machine must be present to judge whether
            // Port_Source_Power_Type is needed.
            if (eleStateMachine != null && ConType != null)
            {
                // The field is required for any port that is not SRC_only and whose connector is
                // not fixed. If it is absent, the result is set to FAIL and false is returned.
                // SRC_only or fixed ports are marked NOT_TESTED and also return false.
                if (eleStateMachine != Type_C_State_Machine.SRC_only && ConType != ConnectorType.fixed_)
                {
                    if (element == null)
                    {
                        testResultObj.UpdateTestResult(TestResult.FAIL);
                        testResultObj.UpdateTestDesc($"{USB_PD_Module_C2_Enums.Port_Source_Power_Type.DeclaredName()} filed is missing in VIF File", -1);
                    }
                    else
                    {
                        isPortSrcPowerTypePresentInVIF = true;
                    }
                }
                else
                {
                    testResultObj.UpdateTestResult(TestResult.NOT_TESTED);
                }
            }
            else
            {

                // If either governing field is missing, a present Port_Source_Power_Type is
                // reported as a VIF violation. If it is absent too, testResultObj is left
                // unchanged. The return value is false in both cases.
                if (element != null)
                {
                    testResultObj.UpdateTestResult(TestResult.FAIL);
                    testResultObj.UpdateTestDesc("Violation detected in the VIF File: The Port_Source_Power_Type field is present without the Connector_Type/Type_C_State_Machine field.", -1);
                }
            }

            return isPortSrcPowerTypePresentInVIF;
        }
        /// <summary>
        /// return true if the test can be executed further 
        /// return false if we need to skip the test
        /// </summary>
        /// <returns></returns>
        public bool CheckSharedPort(PDTestResult testResultObj)
        {
            bool isSharedPort = false;

            try
            {
                ConnectorType? ConType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Connector_Type);
                Type_C_State_Machine? stateMachine = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Type_C_State_Machine);

                #region Check Port Source Power Type
               // The returned flag gates everything after the component scan. When it is false,
               // the result stays as CheckPortSrcPowerType left it and the method returns false
               // without prompting.
               bool checkPortSrcpowerTypeStatus= CheckPortSrcPowerType(ConType, stateMachine, testResultObj);
                #endregion Check Port Source Power Type
                var portSrcPowerType = default(Port_SRC_Power_Type?);
                // Scans every VIF component. SHARED stops the scan and wins. Otherwise the last
                // non-null value is kept. For example, if component 0 is non-shared and component
                // 1 is SHARED, SHARED is used; if no component is SHARED, the value from the
                // highest-indexed component that has one is used.
                for (int port = 0; port < ModuleHelper.GetVIFNewModel_P1.VifComponents.Count; port++)
                {
                    var component = ModuleHelper.GetVIFNewModel_P1.VifComponents[port];
                    Port_SRC_Power_Type? portType = component.GetStaticPortElement(USB_PD_Module_C2_Enums.Port_Source_Power_Type);
                    if (portType != null && portType == Port_SRC_Power_Type.SHARED)
                    {
                        portSrcPowerType = portType;
                        break;
                    }
                    else if (portType != null)
                    {
                        portSrcPowerType = portType;
                    }
                }
                if (checkPortSrcpowerTypeStatus)
                {
                    if (portSrcPowerType != null && portSrcPowerType == Port_SRC_Power_Type.SHARED)
                    {
                        // Allow_IUTO_Popup on the CTS component is checked first. When it is No,
                        // only Port 0 is offered. If the operator does not press OK there, the
                        // method returns false without setting a test result.
                        Status? isMasterUUTIutoPopupState = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.Allow_IUTO_Popup);
                        if (isMasterUUTIutoPopupState != null && isMasterUUTIutoPopupState == Status.No)
                        {
                            var msgResult = FWAppObj.FWHost.ShowMessage("Please connect Master Port 0 to Tester.", "", "Master Port Alert", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2, false, ResponseButton.No);
                            if (msgResult.ResponseButton == ResponseButton.Ok)
                            {
                                isSharedPort = true;
                            }
                        }
                        else
                        {
                            // When the CTS component does not give No, every component is tried in
                            // order. The operator is prompted for each one whose Allow_IUTO_Popup
                            // is No, and the first OK ends the search.
                            for (int port = 0; port < ModuleHelper.GetVIFNewModel_P1.VifComponents.Count; port++)
                            {
                                var component = ModuleHelper.GetVIFNewModel_P1.VifComponents[port];
                                Status? masterIutoStatus = component.GetStaticPortElement(USB_PD_Module_C2_Enums.Allow_IUTO_Popup);
                                if (masterIutoStatus != null && masterIutoStatus == Status.No)
                                {
                                    var msgResult = FWAppObj.FWHost.ShowMessage(string.Format("Please connect Master Port {0} to Tester.", port), "", "Master Port Alert", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2, false, ResponseButton.No);
                                    if (msgResult.ResponseButton == ResponseButton.Ok)
                                    {
                                        isSharedPort = true;
                                        break;
                                    }
                                }
                            }
                            // FAIL is recorded only on this path, when no prompt was accepted or
                            // no component had Allow_IUTO_Popup set to No.
                            if (!isSharedPort)
                            {
                                testResultObj.UpdateTestDesc("Unable to find Master Port in connected UUT", -1);
                                testResultObj.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                    }
                    else if (portSrcPowerType == null)
                    {
                        testResultObj.UpdateTestDesc($"{USB_PD_Module_C2_Enums.Port_Source_Power_Type.DeclaredName()} field is missing in VIF", -1);
                        testResultObj.UpdateTestResult(TestResult.FAIL);
                    }
                    else
                    {
                        // A present but non-shared power type makes the test NOT_APPLICABLE, with
                        // the declared name of the value in the description.
                        testResultObj.UpdateTestDesc($"{USB_PD_Module_C2_Enums.Port_Source_Power_Type.DeclaredName()} field is {portSrcPowerType.Value.DeclaredName()}", -1);
                        testResultObj.UpdateTestResult(TestResult.NOT_APPLICABLE);
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

            return isSharedPort;
        }
        public bool ValidateBISTSharedTestMode(PDTestResult testResultObj, List<PDMessage> pdMsgCollec)
        {
            bool isEnterExitMsgReceived = false;
            try
            {
                // The criteria ask for a BIST message on SOP whose secondary type is the shared
                // test mode entry/exit. objHelper.GetPDMsgFromList does the search, starting at
                // the packet index held in the criteria.
                ValidateMsgSeq valMsgType = new ValidateMsgSeq(MsgType.BIST, true, 0, SOP_TYPE.Sop, 0, MsgTypeSec.BIST_Share_Test_Mode_Entry_Exit);
                var file = objHelper.GetPDMsgFromList(pdMsgCollec, valMsgType, valMsgType.iPktIndex, true);
                if (file != null)
                {
                    isEnterExitMsgReceived = true;
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return isEnterExitMsgReceived;
        }
        public void GetSenderResponseMinAndMaxLimit(PD_Spec_Revision specRev, ref double minLimit, ref double maxLimit)
        {
            try
            {
                // The maximum is the same for every revision: the PD3 sender response maximum plus
                // the hard reset send maximum. Only the minimum depends on specRev.
                maxLimit = PDSpecLimits.tSenderResponse_Max_Sec_PD3 + PDSpecLimits.tSendHardResetMax_ms;
                // Only PD3_Spec selects the PD3 minimum; any other revision value gets the PD2
                // minimum. The two limit getters below test for PD2_Spec instead, so a third
                // revision value would fall on the PD3 side there.
                if (specRev == PD_Spec_Revision.PD3_Spec)
                {
                    minLimit = PDSpecLimits.tSenderResponse_Min_Sec_PD3;
                }
                else
                {
                    minLimit = PDSpecLimits.tSenderResponse_Min_Sec_PD2;
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }
        public double GetCtsSrcAcceptMaxLimit(PD_Spec_Revision specRev)
        {
            // The result starts at 0, so it stays 0 only if the assignment throws. Only PD2_Spec
            // selects the PD2 limit.
            double CtsSrcAccept_Max = 0;
            try
            {
                if (specRev == PD_Spec_Revision.PD2_Spec)
                {
                    CtsSrcAccept_Max = PDSpecLimits.tCtsSrcAccept_Max_PD2;
                }
                else
                {
                    CtsSrcAccept_Max = PDSpecLimits.tCtsSrcAccept_Max_PD3;
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return CtsSrcAccept_Max;
        }
        public double GetCtsSnkRequestMaxLimit(PD_Spec_Revision specRev)
        {
            // Same selection as GetCtsSrcAcceptMaxLimit. PD2_Spec gives the PD2 limit and every
            // other revision the PD3 limit.
            double CtsSnkRequest_Max = 0;
            try
            {
                if (specRev == PD_Spec_Revision.PD2_Spec)
                {
                    CtsSnkRequest_Max = PDSpecLimits.tCtsSnkRequest_Max_PD2;
                }
                else
                {
                    CtsSnkRequest_Max = PDSpecLimits.tCtsSnkRequest_Max_PD3;
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return CtsSnkRequest_Max;
        }
        /// <summary>
        /// Generating image for BUS_IDLE test
        /// </summary>
        private void GenerateAndAddHSADCImageToReport(PDTestResult testObj, List<double> yAxisPoints, double pktStartIndex, double pktStopIndex, double pktStartTime, double pktStopTime, int cableVcLev = 0)
        {
            try
            {
                if (yAxisPoints != null)
                {
                    ReportHelpers.ReportPictureData reportImage = null;
                    List<double> yPoint = new List<double>();

                    // The graph window is the packet's sample span plus 10000 samples, starting at
                    // the packet start. For example, start 5000 and stop 7000 give 12000 points
                    // from index 5000, which needs at least 17000 samples. A start index below 0
                    // or a window that would run past the end plots all points instead.
                    int offsetForComparionPoints = Math.Abs((int)(pktStopIndex - pktStartIndex)) + 10000;
                    if (pktStartIndex >= 0 && (pktStartIndex + offsetForComparionPoints) <= (yAxisPoints.Count))
                    {
                        // pktStartIndex is cast to int, so any fractional part is truncated before
                        // use as a list index.
                        yPoint = yAxisPoints.GetRange((int)pktStartIndex, offsetForComparionPoints);
                    }
                    else
                    {
                        yPoint = yAxisPoints;
                    }

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, ("HSADC image required data: " + testObj.TestName + " " + yAxisPoints.Count.ToString() + " " + yPoint.Count.ToString() + " " + pktStartIndex.ToString() + " " + pktStopIndex.ToString() + " " + pktStartTime.ToString() + " " + pktStopTime.ToString()));
                    // The image size is set on reportGraph before each graph is built. The graph
                    // name ends with the cable VC level, so images for different levels get
                    // distinct names.
                    reportGraph.SetImageSize(1200, 630);
                    reportImage = reportGraph.CreateReportGraph(testObj.TestName, yPoint, pktStartTime, pktStopTime, ("BUS_IDLE_HSADC_" + cableVcLev.ToString()));
                    // A null graph is skipped, so the report gets no image and no error is logged.
                    if (reportImage != null)
                    {
                        testObj.ReportPicCollec.Add(reportImage);
                    }
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, (System.Reflection.MethodBase.GetCurrentMethod().Name + " : There is no HSADC channel points"));
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }
        public bool ExecuteOnTestCondition(PDM_TestConditions testCondition)
        {
            bool executeTest = true;
            try
            {
                // Production, final, custom, debug and manual conditions return false. Every other
                // condition, including values not listed here, returns true.
                if (testCondition == PDM_TestConditions.FINAL_TEST ||
                        testCondition == PDM_TestConditions.CUSTOM_MODE ||
                        testCondition == PDM_TestConditions.PRODUCTION_TEST ||
                        testCondition == PDM_TestConditions.DEBUG_MODE ||
                        testCondition == PDM_TestConditions.MANUAL_MODE
                        )
                {
                    executeTest = false;
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return executeTest;
        }

        public PDMessage GetPrevPDmsgFromList(List<PDMessage> pdMsgCollec, ValidateMsgSeq valMsgType, int minIndex = 0)
        {
            // Returns null when the list is null or when iPktIndex is outside 1..Count. Inside
            // that range, pktId never reaches Count, so indexing stays within the list.
            if (!(pdMsgCollec != null && valMsgType.iPktIndex > 0) || valMsgType.iPktIndex > pdMsgCollec.Count)
                return null;
            try
            {
                // Searches backwards from just before iPktIndex down to minIndex inclusive and
                // returns the nearest match. For example, iPktIndex 5 and minIndex 0 check packets
                // 4, 3, 2, 1, 0. A minIndex at or above iPktIndex checks nothing.
                for (int pktId = (valMsgType.iPktIndex - 1); pktId >= minIndex; pktId--)//starting index of the packet list from where validation will start
                {
                    PDMessage msg = pdMsgCollec[pktId];
                    // Messages from the other side than the criteria's tester flag are skipped
                    // before any field comparison.
                    if (msg.IsTesterMsg != valMsgType.IstesterMsg)
                    {
                        continue;
                    }
                    // Vendor_Defined criteria match on the VDM command and command type. All other
                    // message types match on the secondary message type. Both also require the
                    // same message type and SOP type.
                    if (valMsgType.MsgTyp == MsgType.Vendor_Defined)
                    {
                        if (msg.msgType == valMsgType.MsgTyp && msg.sopType == valMsgType.soptype && msg.vdmCmd == valMsgType.VdmInt && msg.vdmCmdType == valMsgType.VdmResp)
                        {
                            return msg;
                        }
                    }
                    else
                    {
                        if (msg.msgType == valMsgType.MsgTyp && msg.sopType == valMsgType.soptype && msg.msgTypeSec == valMsgType.msgTypeSec)
                        {
                            return msg;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return null;
        }
    }
}
