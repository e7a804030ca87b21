/*
 * Holds the per-test state of a USB PD validation run and the checks that read it. The state
 * covers the DUT spec revision, the AMS generator and list, the bring-up and common result
 * objects, the ignore list and the HSADC test list. The constructor builds all of it and reads the
 * spec revision once, and ResetTestSpecificChanges rebuilds most of it between tests. The
 * validation methods find an atomic message sequence (AMS) in a captured window with GetDesiredAMS
 * or FindAMSForCheckID, then check its elements with IsAMSElementPresentCheck and
 * ValidateVDMMessagePDElementValue, writing the outcome into a PDTestResult. Nearly every method
 * catches its own exceptions and logs them, so a failure shows up as a default return value, not a
 * thrown error.
 */
using System;
using SelvaDex;
using System.Collections.Generic;
using System.Linq;
using BeltaRex;
using NorveVo;
using SelvaDex.ReportHelpers;
using TestCaseHelper;
using static TestCaseHelper.ComplianceTestEnum;
using static TestCaseHelper.PDTestResult;
using static NorveVo.AMS_validation.AMSGenerator;
using static TestCaseHelper.TestValidationPriority;
using static NorveVo.AMS_validation.AMSName;
using static NorveVo.AMS_validation.GetDesiredAMS_Param;
using static NorveVo.AMS_validation.AMSStatus;
using static NorveVo.AMS_validation.AMSStatus_Secondary;
using static SelvaDex.UsbPDHelper;
using static SelvaDex.OriginType;
using static SelvaDex.SOP_TYPE;
using static SelvaDex.VDM_CMD;
using static SelvaDex.MsgType;
using static SelvaDex.MsgTypeSec;
using static SelvaDex.VDM_CMD_Type;
using static SelvaDex.PDOEnum;
using static AppFrameWork.DebugModeType;
using static SelvaDex.SOPP_DPAM_Version;
using static SelvaDex.USB_PD_Module_C2_Enums;
using static SelvaDex.Port_Power_Role;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using AppFrameWork;
using USB_PDModule.DisplayPortTests;
using System.IO;
using NorveVo.AMS_validation;
using File = System.IO.File;
using VDM_CMD = SelvaDex.VDM_CMD;
using MsgType = SelvaDex.MsgType;
using MsgTypeSec = SelvaDex.MsgTypeSec;
using SOP_TYPE = SelvaDex.SOP_TYPE;
using PD_Spec_Revision = SelvaDex.PD_Spec_Revision;

namespace USB_PDModule.USBPD_Rev2
{
    /// <summary>
    /// ClassName   - PDValidationHelper.
    /// Description - This Class contains the methods and properties required for PDControllers.     
    /// </summary>
    public partial class PDValidationHelper
    {
        /// <summary>
        /// ResetTestSpecificChanges puts this back to 30, so a value changed for one test does not
        /// carry into the next.
        /// </summary>
        public int iMaxTimer = 30; // To wait till 30 sec

        #region Properties

        /// <summary>
        /// Stays NONE until UpdateRequiredVIFValues assigns it; if that read throws, the property
        /// keeps reporting NONE.
        /// </summary>
        private PD_Spec_Revision m_DUTSpecRev_VIF = PD_Spec_Revision.NONE;

        /// <summary>
        /// Read Only Property. Spec revision of the DUT obtained from the VIF or the capabilities.
        /// </summary>
        public PD_Spec_Revision SpecRev_DUT_VIF
        {
            get { return m_DUTSpecRev_VIF; }
        }

        /// <summary>
        /// Read Only Property. To obtain the Data Streamer Object. 
        /// If the Data Streamer Service needs to share from the Current DataStreamService, Read from Local DataStreamService Read Only Property
        /// => DataStrmService 
        /// </summary>
        public DataStreamService DataStrmService 
        {
            // Returns the service the constructor obtained with getDatastreamerServiceObj(false);
            // nothing in this part assigns it again.
            get { return m_StrmServ; }
        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cfgHelper"></param>
        public PDValidationHelper(USBPDConfigHelper cfgHelper)
        {
            // Set to NONE before UpdateRequiredVIFValues runs further down, so a failed read there
            // leaves NONE rather than an older value.
            m_DUTSpecRev_VIF = PD_Spec_Revision.NONE;
            // The stream service is fetched once per helper instance and shared with callers
            // through DataStrmService.
            m_StrmServ = DataStreamService.getDatastreamerServiceObj(false);
            IsOffLineValidation = false;
            _AMSGenerator = new AMS_validation.AMSGenerator();
            _AMSList = new List<AMS_validation.AtomicMessageSequence>();
            m_SupportedPDModes_Details = new ConfiguredPacketDetails();
            // Each object created here starts empty, so the validation methods can add to the
            // lists without null checks on a new instance.
            objHelper = new Rev3Helper();
            tstrBU_ValidationFields = new TesterFields_Validation(0, 0, 0);
            testResBringUp = new PDTestResult("Bring up", "");
            testResCommonProc = new PDTestResult("Common procedure", "");
            testResCommonCheck = new PDTestResult("Common check", "");
            // Reads the DUT spec revision from the VIF or from the capabilities. It depends only
            // on ModuleHelper, so its place among these assignments does not matter.
            UpdateRequiredVIFValues();
            initial_PowerNegotiation = new List<AMS_validation.AtomicMessageSequence>();
            Porttype = null;
            PDDevType = null;
            IgnoreList = new List<ComValIgnMod>();
            HSADCCapReq = new List<ComplianceTestEnum>();
            FwImpTestCases = new List<ComplianceTestEnum>();
            // -1 means no test condition count has been set; GetHSADCCaptureCount then treats the
            // count as one capture.
            TestConditionCount = -1;
            // Not checked for null here; ValidateExecutionStatus and the Handle methods reach the
            // controller through m_ObjConfHelp.m_objPDCtrlGen2.
            m_ObjConfHelp = cfgHelper;
            reportGraph = new ReportGraph();
        }

        /// <summary>
        /// Function responsible to validate attention AMS,Since Count variations for different TCs
        /// </summary>
        /// <param name="valAttentionSOP"> Sop attention Test Result</param>
        /// <param name="stAMS"></param>
        /// <param name="spAMS"></param>
        /// <param name="iOccurrence"></param>
        /// <param name="dpSinkDevice"></param>
        /// <param name="iHPDStateValue"></param>
        /// <returns></returns>
        public bool ValidateAttentionMessage(PDTestResult valAttentionSOP, AMS_validation.AtomicMessageSequence stAMS, AMS_validation.AtomicMessageSequence spAMS, int iOccurrence, List<int> dpSinkDevice, List<int> iHPDStateValue)
        {
            // Becomes true only when the ATTN element is found. The HPD state and command type
            // checks further down report into valAttentionSOP and do not change this value.
            bool retIsPktPresent = false;
            try
            {
                // A null start or stop AMS is reported with the same failure text as an ATTN AMS
                // that was never found.
                if (stAMS != null && spAMS != null)
                {
                    // Searches only the AMS range between stAMS.AmsIndex and spAMS.AmsIndex for an
                    // ATTN sequence on SOP.
                    var getATTN_AMS_Para = new AMS_validation.GetDesiredAMS_Param(stAMS.AmsIndex, spAMS.AmsIndex, AMSName.ATTN, SOP_TYPE.SOP, false, false, false);
                    // iOccurrence picks which matching occurrence to return, and only sequences
                    // with SUCCESSFUL status are considered.
                    AMS_validation.AtomicMessageSequence attn_AMS = GetDesiredAMS(getATTN_AMS_Para, false, iOccurrence, AMSStatus.SUCCESSFUL);
                    if (attn_AMS != null && attn_AMS.m_AMSName == AMSName.ATTN)
                    {
                        // Element 0 is checked next, so an ATTN AMS with no expected elements is
                        // failed here instead.
                        if (attn_AMS.ExpAMS.AmsElement.Count >= 1)
                        {
                            ValidateMsgSeq validateRDObjSeq = new ValidateMsgSeq(VDM_CMD.ATTENTION, false, iOccurrence, SOP_TYPE.SOP);
                            // Index 0 is the first element of the ATTN AMS, which is the Attention
                            // VDM itself.
                            int pdoIndex = 0;
                            PDMessage GetPDMessageObj;
                            // On success, GetPDMessageObj holds the matched message whose payload
                            // fields are compared below.
                            retIsPktPresent = IsAMSElementPresentCheck(attn_AMS, pdoIndex, valAttentionSOP, validateRDObjSeq, out GetPDMessageObj);
                            if (retIsPktPresent)
                            {
                                int obtIndex;
                                // Compares the DP Status HPD state field with the allowed values
                                // in iHPDStateValue. The command type bits 3..0 are then compared
                                // with dpSinkDevice.
                                ValidateVDMMessagePDElementValue(valAttentionSOP, GetPDMessageObj, iHPDStateValue, false, out obtIndex, PDOEnum.Payload_AttntnMsg_DP_Status_HpdState_Status, isUpdateRslt: false);
                                ValidateVDMMessagePDElementValue(valAttentionSOP, GetPDMessageObj, dpSinkDevice, false, out obtIndex, PDOEnum.PDOBits_3_0_UnstructVDM_CmdType, isUpdateRslt: false);

                            }//End of if Rturned True for Exists
                        }//End of AMS Element Count
                        else
                        {
                            valAttentionSOP.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to initiate {AMSName.ATTN.DeclaredName()} AMS", -1, false);
                            valAttentionSOP.UpdateTestResult(TestResult.FAILED);
                        }
                    }
                    else
                    {
                        valAttentionSOP.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to initiate {AMSName.ATTN.DeclaredName()} AMS", -1, false);
                        valAttentionSOP.UpdateTestResult(TestResult.FAILED);
                    }
                }
                else
                {
                    valAttentionSOP.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} failed to initiate {AMSName.ATTN.DeclaredName()} AMS", -1, false);
                    valAttentionSOP.UpdateTestResult(TestResult.FAILED);
                }
            }
            catch (Exception Ex)
            {
                // After a logged exception the method returns whatever retIsPktPresent held when
                // the exception was thrown.
                LogExceptionIntoDebugLogger(Ex);
            }
            return retIsPktPresent;
        }

        /// <summary>
        /// Function responsible to log exception to Debuglogger
        /// </summary>
        /// <param name="ex"></param>
        internal static void LogExceptionIntoDebugLogger(Exception ex)
        {
            // Environment.StackTrace is the stack at this logging call, added alongside the
            // exception's own trace.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, $"{DebugLogErrDesc} Error: {ex} at: {Environment.StackTrace} ###  ###");
        }

        internal static void LogExceptionIntoDebugLogger(String error)
        {
            // A null message is logged as an empty string instead of being passed on as null.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, error ?? "");
        }

        /// <summary>
        /// Reads the test case execution status from the controller, optionally polling until the execution is completed
        /// </summary>
        /// <param name="waitForExecutionStatus"></param>
        /// <returns></returns>
        public PDMTestExecutionStatus ValidateExecutionStatus(bool waitForExecutionStatus = true)
        {
            // Returned unchanged if the first status read throws before assigning it.
            PDMTestExecutionStatus execStatus = PDMTestExecutionStatus.Unknown;
            try
            {
                int statusCode = 0;
                long dataIndex = 0;
                if (!waitForExecutionStatus)
                {
                    // Without waiting, the controller is read exactly once and its status is
                    // returned as it is, completed or not.
                    m_ObjConfHelp.m_objPDCtrlGen2.PDMTestCaseStatus(out execStatus, out statusCode, out dataIndex);
                    if (execStatus == PDMTestExecutionStatus.Completed)
                    {
                        // On completion the host is flagged and the ADC data read is checked
                        // against the data index the controller reported.
                        FWAppObj.FWHost.PDMTestCaseExecutionStatus = true;
                        FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(dataIndex);
                    }
                }
                else
                {
                    // Polls at most 500 times, with WaitFor(1000) before each read. If the status
                    // never reaches Completed, the last status read is returned.
                    for (int retry = 0; retry < 500; retry++)
                    {
                        WaitFor(1000);
                        m_ObjConfHelp.m_objPDCtrlGen2.PDMTestCaseStatus(out execStatus, out statusCode, out dataIndex);
                        if (execStatus == PDMTestExecutionStatus.Completed)
                        {
                            FWAppObj.FWHost.PDMTestCaseExecutionStatus = true;
                            FWAppObj.FWHost.RTDataManager.CheckIfADCDataRead(dataIndex);
                            break;
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                LogExceptionIntoDebugLogger(Ex);
            }
            return execStatus;
        }
        
        #region Validate DP Configure Message 
        /// <summary>
        /// Function responsible to Validate DP Configure Message since Count variations for different TCs
        /// </summary>
        /// <param name="valDPConfigureTestResult">Dp Cnfig Test Result</param>
        /// <param name="objCurrentIterationDetails"></param>
        /// <param name="checkID"></param>
        /// <param name="selectConfig"></param>
        /// <param name="valDPConfigVDO"></param>
        /// <returns></returns>
        public bool ValidateDPConfigureMessage(PDTestResult valDPConfigureTestResult, CurrentIterationDetails objCurrentIterationDetails, int checkID, List<int> selectConfig, bool valDPConfigVDO = false)
        {
            bool retIsPktPresent = false;
            try
            {
                int iStAMsList;
                int iSPAMsList;
                // Finds the DISPLAYPORT_CONFIGURE AMS tied to checkID in the current iteration.
                // The start and end indexes it returns are not used further here.
                AMS_validation.AtomicMessageSequence DPConfigure_AMS = FindAMSForCheckID(valDPConfigureTestResult, checkID, objCurrentIterationDetails, out iStAMsList, out iSPAMsList, AMSName.DISPLAYPORT_CONFIGURE);
                if (DPConfigure_AMS != null)
                {
                    // Element 0 of the sequence must be the Configure command on SOP; element 1 is
                    // expected to be its Ack, checked further down.
                    ValidateMsgSeq validateRDObjSeq = new ValidateMsgSeq(VDM_CMD.DISPLAYPORT_CONFIGURE, VDM_CMD_Type.Command, true, 0, SOP_TYPE.SOP, 0, SelvaDex.MsgType.VDM);
                    PDMessage GetPDMessageObj;
                    retIsPktPresent = IsAMSElementPresentCheck(DPConfigure_AMS, 0, valDPConfigureTestResult, validateRDObjSeq, out GetPDMessageObj);
                    if (retIsPktPresent)
                    {
                        if (valDPConfigVDO)
                        {
                            int obtPayloadIndex;
                            // Only when valDPConfigVDO is set is the VDO checked: the Select
                            // Configuration field against selectConfig, then the UFP pin
                            // assignment against one allowed value.
                            ValidateVDMMessagePDElementValue(valDPConfigureTestResult, GetPDMessageObj, selectConfig, true, out obtPayloadIndex, DP_Cfg_Select_Conf);
                            List<int> value_ForDP_PinAssignment = new List<int>() { 0b0000010000 };
                            ValidateVDMMessagePDElementValue(valDPConfigureTestResult, GetPDMessageObj, value_ForDP_PinAssignment, true, out obtPayloadIndex, DP_Cfg_UFP_Pin_Assignment);
                        }

                        ValidateMsgSeq validateRDObjSeq1 = new ValidateMsgSeq(VDM_CMD.DISPLAYPORT_CONFIGURE, VDM_CMD_Type.Ack, false, 0, SOP_TYPE.SOP, 0, SelvaDex.MsgType.VDM);
                        PDMessage GetPDMessageObj1;
                        // Overwrites the result of the command check, so the method returns true
                        // only when both the command and the Ack are present.
                        retIsPktPresent = IsAMSElementPresentCheck(DPConfigure_AMS, 1, valDPConfigureTestResult, validateRDObjSeq1, out GetPDMessageObj1);
                    }//End of if Rturned True for Exists
                }//End of AMS Null check
            }
            catch (Exception Ex)
            {
                LogExceptionIntoDebugLogger(Ex);
            }
            return retIsPktPresent;
        }
        #endregion

        #region Common Group Cmd Helper methods
        /// <summary>
        /// Function responsible to Get Group Cmd Packet For DP8.7
        /// </summary>
        /// <param name="objCurrentIterationDetails"></param>
        /// <param name="checkID"></param>
        /// <returns></returns>
        public PDMessage GetGroupCmdPktForCheckID(CurrentIterationDetails objCurrentIterationDetails, int checkID)
        {
            // Holds an empty message only if an exception hits before the search. When no packet
            // matches, Find returns null and so does this method.
            PDMessage GroupCmd = new PDMessage();
            try
            {
                // Both bounds are inclusive: a message at iStMsgList or iSpMsgList is part of the
                // search.
                var PDMessageObjList = objCurrentIterationDetails.msgList.FindAll(x => x.ActualGlobalIndex >= objCurrentIterationDetails.iStMsgList && x.ActualGlobalIndex <= objCurrentIterationDetails.iSpMsgList); //The current group cmd is present between the start and end position of AMS list 
                // checkID is compared with the message's msgID, and only PE_GiveBIST group command
                // messages qualify.
                GroupCmd = PDMessageObjList.Find(x => x.msgType == MsgType.PE_GiveBIST && x.msgTypeSec == MsgTypeSec.Group_commandtype_msg && x.msgID == checkID);
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return GroupCmd;
        }
        #endregion


        /// <summary>
        /// This function handles polling data missing for the message
        /// </summary>
        /// <param name="retTestRes"></param>
        /// <param name="lastIndex"></param>
        public void HandlePollingDataMissing(PDTestResult retTestRes, int lastIndex)
        {
            // Marked as a WARNING, not a failure, because the missing BiStatus may be a capture
            // gap; the text asks for a re-run.
            retTestRes.UpdateTestResult(TestResult.WARNING);
            retTestRes.UpdateTestDesc($"{MsgTypeSec.BiStatus.DeclaredName()} assertion is missing. Kindly re-run and check the capture to confirm the failure", -1, false);
            // Logs where the last BiStatus was seen, so the gap can be found in the capture.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, $"Last {MsgTypeSec.BiStatus.DeclaredName()} message present at protocol index {lastIndex}");
            // Firmware streaming is stopped only after the result is recorded.
            m_ObjConfHelp.m_objPDCtrlGen2.DisableFWExecuteStreamer();
        }

        /// <summary>
        /// This function handles test operator declining to make some connections
        /// </summary>
        /// <param name="retTestRes"></param>
        public void HandleTestOperatorDeclined(PDTestResult retTestRes)
        {
            // The operator's refusal fails the test outright, and the firmware streamer is stopped
            // as in HandlePollingDataMissing.
            retTestRes.UpdateTestResult(TestResult.FAILED);
            retTestRes.UpdateTestDesc($"Test operator declined to make external connections on the DP end of the Adapter", -1, false);
            m_ObjConfHelp.m_objPDCtrlGen2.DisableFWExecuteStreamer();

        }

        #region Load current profile
        /// <summary>
        /// This method returns the message for the load current..
        /// </summary>
        /// <returns></returns>
        public PDMessage GetLoadCurrentAssertion(List<PDMessage> totalMessageList, int stIndex, double eloadCurrent)
        {
            PDMessage retMsg = null;
            try
            {
                // Returns the first device (non-tester) Rx_PDStatus message strictly after stIndex
                // whose configured eload equals eloadCurrent exactly. For example, with stIndex
                // 100, a match at index 100 is skipped. Returns null if nothing matches.
                retMsg = totalMessageList.Find(x => !x.IsTesterMsg && x.msgTypeSec == MsgTypeSec.Rx_PDStatus && x.ActualGlobalIndex > stIndex && x.EloadConfiguredLoad == eloadCurrent);
            }
            catch (Exception Ex)
            {
                LogExceptionIntoDebugLogger(Ex);
            }
            return retMsg;
        }
        #endregion

        #region CommonMethodsForTestCase

        /// <summary>
        /// Function for reading the DUT spec revision from the VIF or from the capabilities
        /// </summary>        
        private void UpdateRequiredVIFValues()
        {
            try
            {
                // To Fetch DUT SpecRev from VIF
                if (ModuleHelper.IsVIFLoaded)
                {
                    // With a VIF loaded, the revision comes from the port's
                    // PD_SPECIFICATION_REVISION element in the VIF model.
                    m_DUTSpecRev_VIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(PD_SPECIFICATION_REVISION).GetBRIVATRASharedElementSpecRev();
                }
                // To Fetch DUT SpecRev from GetCaps
                else
                {
                    // Without a VIF, the revision is taken from the capabilities-based VIF info
                    // for port 1.
                    int specVerNo = ModuleHelper.VIFInfo_GetCaps_Port1.GetVIFValueFromElement(PDVendorInfoFields.PD_SPECIFICATION_REVISION).VIFSpecValue;                    
                    // The integer is cast straight to the enum; a number with no matching member
                    // is still stored as that value.
                    m_DUTSpecRev_VIF = (PD_Spec_Revision)specVerNo;
                }
            }
            catch (Exception Ex)
            {
                LogExceptionIntoDebugLogger(Ex);
            }
        }

        //START_VERSION_VALIDATION

        /// <summary>
        /// Function for validating UUT sends EnterMode Response or not
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="totalMsgList"></param>
        /// <param name="iOccurance"></param>
        public void Validate_UUT_EnterMode_Resp(PDTestResult valTestResult, List<PDMessage> totalMsgList, int iOccurance, CurrentIterationDetails objCurentIterationDetail)
        {
            try
            {
                // Searches the AMS range of the current iteration for a successful Enter Mode
                // sequence on SOP.
                var GetENTMODE_Para = new AMS_validation.GetDesiredAMS_Param(objCurentIterationDetail.iStAmsList, objCurentIterationDetail.iSPAmsList, AMSName.ENTERMODE, SOP_TYPE.SOP, false, false, false);
                AMS_validation.AtomicMessageSequence ENT_MODE_Resp_AMS = GetDesiredAMS(GetENTMODE_Para, false, iOccurance, AMSStatus.SUCCESSFUL);

                if (ENT_MODE_Resp_AMS != null)
                {
                    // Takes the capture index of the message matched by the AMS's first element.
                    int idx = ENT_MODE_Resp_AMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    valTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()}  sends an Enter Mode message at protocol index {idx}", -1, false);
                    // Finding an Enter Mode sequence fails the check; when there is none, the
                    // result is set to Non_Executed below.
                    valTestResult.UpdateTestResult(TestResult.FAILED);

                    // Index 0 is skipped, so a message at the very start of the list is not
                    // attached to the result. idx is used directly as a position in totalMsgList.
                    if (idx > 0)
                    {
                        PDMessage packet = totalMsgList[idx];
                        valTestResult.MapPacketDetails(packet);
                    }

                }
                else
                {
                    valTestResult.UpdateTestDesc($"{OriginType.UUT.DeclaredName()} not initiated an Enter Mode message ", -1, false);
                    valTestResult.UpdateTestResult(TestResult.Non_Executed);
                }
            }
            catch (Exception Ex)
            {
                LogExceptionIntoDebugLogger(Ex);
            }
        }

        /// <summary>
        /// Function for validating UUT sends DPConfigure
        /// </summary>
        /// <param name="valTestResult"></param>
        /// <param name="iOccurrence"></param>
        /// <param name="objCurrentIterationDetail"></param>
        /// <param name="isSVDM2_1"></param>
        /// <param name="dpStatusAmsSeq"></param>
        /// <param name="dpamVersion"></param>
        public void ValidateDPConfigureAMS(PDTestResult valTestResult, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, bool isSVDM2_1, AMS_validation.AtomicMessageSequence dpStatusAmsSeq, SOPP_DPAM_Version dpamVersion)            
        {
            try
            {
                // Filled by the overload of ValidateDPConfigureAMS through ref. If it stays null,
                // the next line throws and the catch only logs, with no result update.
                VDMFieldsDataModel DPConfigAMSRefDS = null;

                // DPAM 2.0 builds the reference model without a Discover Mode message. DPAM 2.1
                // first needs a Discover Mode response and passes it to the overload.
                if (dpamVersion == DPAM_V2_0)
                {
                    ValidateDPConfigureAMS(objCurrentIterationDetail, ref DPConfigAMSRefDS, dpamVersion, null, isSVDM2_1);
                    DPConfigAMSRefDS.isDPConfig = true;
                    ValidateDpConfiguration(valTestResult, iOccurrence, objCurrentIterationDetail, DPConfigAMSRefDS, dpStatusAmsSeq);
                }
                else if (dpamVersion == DPAM_V2_1)
                {
                    PDMessage discModeRespPdMsgSOP1 = null;
                    // If no usable response is found, nothing more is done here;
                    // GetDiscover_Mode_Response has already written into the result.
                    if (GetDiscover_Mode_Response(valTestResult, iOccurrence, objCurrentIterationDetail, ref discModeRespPdMsgSOP1))
                    {
                        ValidateDPConfigureAMS(objCurrentIterationDetail, ref DPConfigAMSRefDS, dpamVersion, discModeRespPdMsgSOP1, isSVDM2_1);
                        DPConfigAMSRefDS.isDPConfig = true;
                        ValidateDpConfiguration(valTestResult, iOccurrence, objCurrentIterationDetail, DPConfigAMSRefDS, dpStatusAmsSeq);
                    }                    
                }
                else
                {
                    // Any other DPAM version fails the check and names the version in the
                    // description.
                    valTestResult.UpdateTestResult(TestResult.FAILED);
                    valTestResult.UpdateTestDesc($"Invalid DPAM Version - {dpamVersion.DeclaredName()} ", -1, false);
                }
            }
            catch (Exception Ex)
            {
                LogExceptionIntoDebugLogger(Ex);
            }
        }
        

        public bool GetDiscover_Mode_Response(PDTestResult objDiscIDSOP1, int iOccurrence, CurrentIterationDetails objCurrentIterationDetail, ref PDMessage discModeRespPdMsgSOP1) 
        {
            //Validation of the Discover Mode response
            bool discModeResponse = false;
            try
            {
                PDOElement objElement = null;
                AMS_validation.AtomicMessageSequence validAMSObj = null;
                // The first search uses the default options of Validate_Alt_Mode_Sequence; the
                // matched response comes back through discModeRespPdMsgSOP1.
                bool retIsPktPresent = Validate_Alt_Mode_Sequence(objDiscIDSOP1, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList,
                                                                       objCurrentIterationDetail.iSPAmsList, AMSName.DISCOVER_MODE, VDM_CMD.DISCOVER_MODE, VDM_CMD_Type.Response, ref discModeRespPdMsgSOP1, ref validAMSObj);
                // If a response was found but its payload has no SVID element, the search runs
                // again with isNotToValidCRC false and SOP given explicitly.
                if (retIsPktPresent && !TryGetPayloadMsgElement(discModeRespPdMsgSOP1.PdoList, PDOEnum.Payload_VDMStructured_Svid_UnstructVDMID_Svid, out objElement)) //UPD-ALT-6.10
                {
                    retIsPktPresent = Validate_Alt_Mode_Sequence(objDiscIDSOP1, objCurrentIterationDetail.msgList, iOccurrence, objCurrentIterationDetail.iStAmsList,
                                                                     objCurrentIterationDetail.iSPAmsList, AMSName.DISCOVER_MODE, VDM_CMD.DISCOVER_MODE, VDM_CMD_Type.Response, ref discModeRespPdMsgSOP1, ref validAMSObj, isNotToValidCRC: false, sopType: SOP_TYPE.SOP);
                }
                // Reads the SVID from whichever message is now held. A null message throws here,
                // and the catch returns false.
                TryGetPayloadMsgElement(discModeRespPdMsgSOP1.PdoList, PDOEnum.Payload_VDMStructured_Svid_UnstructVDMID_Svid, out objElement);

                // True only when a response was found and it carries an SVID element.
                discModeResponse = (retIsPktPresent && objElement != null) ? true : false;
            }
            catch (Exception Ex)
            {
                LogExceptionIntoDebugLogger(Ex);
                return false;
            }
            return discModeResponse;
        }
        //END_VERSION_VALIDATION

        #endregion

        #region PD3.0 IDAMS
        public int ActualTCStGlobalInd = 0;

        /// <summary>
        /// The constructor replaces null with an empty list.
        /// </summary>
        public List<AMS_validation.AtomicMessageSequence> initial_PowerNegotiation = null;        
        /// <summary>
        /// Holds entries added by AddIgnoreList; ResetTestSpecificChanges replaces it with an empty
        /// list for each test.
        /// </summary>
        public List<ComValIgnMod> IgnoreList = null;
        #endregion

        /// <summary>
        /// Created by the constructor; public, so a caller can replace it.
        /// </summary>
        public AMS_validation.AMSGenerator _AMSGenerator = null;
        /// <summary>
        /// Created empty by the constructor; this part does not add to it.
        /// </summary>
        private List<AMS_validation.AtomicMessageSequence> _AMSList = null;
        /// <summary>
        /// These DUT profile and SVID lists start empty; this part creates them but never fills
        /// them.
        /// </summary>
        public List<PowerProfile> srcPowProf_DUT = new List<PowerProfile>();
        public List<PowerProfile> snkPowProf_DUT = new List<PowerProfile>();
        public List<PD_VI_SVIDInfo> SVID_Info = new List<PD_VI_SVIDInfo>();
        public List<uint> uiSVIDLst_Cable = new List<uint>();
        public List<uint> uiSVIDLst = new List<uint>();

        public Generate_BRIVATRA_Report_Module ReportHelper = null;
        /// <summary>
        /// Set from the constructor argument; the controller calls in this part go through its
        /// m_objPDCtrlGen2.
        /// </summary>
        public USBPDConfigHelper m_ObjConfHelp = null;

        /// <summary>
        /// Read-only views; the Update methods below replace the objects behind them.
        /// </summary>
        public TesterFields_Validation TstrBU_ValidationFields { get => tstrBU_ValidationFields; }
        public PDTestResult TestResBringUp { get => testResBringUp; }
        public PDTestResult TestResCommonProc { get => testResCommonProc; }
        public PDTestResult TestResCommonCheck { get => testResCommonCheck; }
        public TesterPowerRole TstrPowerRole { get => powerRole;}

        /// <summary>
        /// Cleared to null in the constructor; the private setters mean only this class can assign
        /// these.
        /// </summary>
        public VIF_Product_Type? Porttype { get; private set; }
        public USBPDDeviceType? PDDevType { get; private set; }
        public VDM_PRODUCT_Type_UFP? ProdTyUFP { get; private set; }
        public SelvaDex.Status? IscaptiveCable { get; private set; }

        private TesterFields_Validation tstrBU_ValidationFields = null;
        private PDTestResult testResBringUp = null; //TC40
        private PDTestResult testResCommonProc = null;
        private PDTestResult testResCommonCheck = null;
        /// <summary>
        /// Starts as POWROLE_UNKNOWN and changes only through
        /// UpdateTesterPowerRole_TestCaseSpecific.
        /// </summary>
        TesterPowerRole powerRole = TesterPowerRole.POWROLE_UNKNOWN;

        public void UpdateTesterField_BU_Validation(TesterFields_Validation val)
        {
            // Stores the caller's object itself, so later changes the caller makes are seen
            // through TstrBU_ValidationFields.
            tstrBU_ValidationFields = val;
        }

        public void Update_BU_Testresult(PDTestResult val)
        {
            // Replaces the bring-up result object; later calls to TestResBringUp return this
            // instance.
            testResBringUp = val;
        }

        public void Update_CommonProc_Testresult(PDTestResult val)
        {
            testResCommonProc = val;
        }

        public void Update_CommonCheck_Testresult(PDTestResult val)
        {
            testResCommonCheck = val;
        }

        /// <summary>
        /// Test Tester PowerRole -- Add Rev-3 changes
        /// </summary>
        /// <param name="rle"></param>
        public void UpdateTesterPowerRole_TestCaseSpecific(TesterPowerRole rle)
        {
            // DecidePowerRole does not read or update this value.
            powerRole = rle;
        }

        /// <summary>
        /// Power Role Decision based on Added/Constructed AMS
        /// </summary>
        /// <param name="messageSequence"></param>
        /// <returns></returns>
        public TesterPowerRole DecidePowerRole(AMS_validation.AtomicMessageSequence messageSequence = null)
        {
            TesterPowerRole ret_pwr_Role = TesterPowerRole.POWROLE_UNKNOWN;

            try
            {
                // The tester takes the opposite role from the one the AMS requests: a sink request
                // makes the tester the source. With the default null argument this throws, is
                // logged, and POWROLE_UNKNOWN is returned.
                if (messageSequence.PwrRole == Request_PowerSink)
                {
                    ret_pwr_Role = TesterPowerRole.POWROLE_SOURCE;
                }
                else if (messageSequence.PwrRole == Request_PowerSource)
                {
                    ret_pwr_Role = TesterPowerRole.POWROLE_SINK;
                }
            }
            catch (Exception Ex)
            {
                LogExceptionIntoDebugLogger(Ex);
            }
            return ret_pwr_Role;
        }

        /// <summary>
        /// Applies the test specific changes
        /// </summary>
        public void SetTestSpecificChanges()
        {
        }

        /// <summary>
        /// Resets the test specific changes
        /// </summary>
        public void ResetTestSpecificChanges()
        {
            // Restores the validation fields and supported-mode details to the values the
            // constructor gave them.
            tstrBU_ValidationFields = new TesterFields_Validation(0, 0, 0);
            m_SupportedPDModes_Details = new ConfiguredPacketDetails();
            // Clears AMS state kept from the previous test before the result objects are rebuilt.
            ResetAMSChanges();
            // Unlike the constructor, the result objects are rebuilt with High priority and no
            // name.
            testResBringUp = new PDTestResult(TestValidationPriority.High);
            testResCommonProc = new PDTestResult(TestValidationPriority.High);
            testResCommonCheck = new PDTestResult(TestValidationPriority.High);
            IgnoreList = new List<ComValIgnMod>();
            // Only iMaxTimer is reset among the public fields; TestConditionCount, HSADCCapReq and
            // FwImpTestCases keep their values across this reset.
            iMaxTimer = 30;
        }

        /// <summary>
        /// Null until PDMBUJsonParser reads the file successfully; after that it keeps the last
        /// data read.
        /// </summary>
        public List<TestCaseParam> bUData = null;

        /// <summary>
        /// This method json parser for Bring up TC
        /// </summary>
        /// <returns></returns>
        public List<TestCaseParam> PDMBUJsonParser()
        {
            try
            {
                // The path is built from the process's current working directory, so a different
                // working directory means the file is not found.
                string filepath = System.IO.Directory.GetCurrentDirectory() + "\\Resource\\PDM Resource\\PDM JSON SW Implementation\\PDMBUDet.json";
                if (File.Exists(filepath))
                {
                    using (StreamReader r = File.OpenText(filepath))
                    {
                        // The file's top level must be a JSON array; any other content throws, the
                        // catch logs it, and bUData is left as it was.
                        JArray obtVal = JArray.Parse(r.ReadToEnd());
                        if (obtVal != null)
                        {
                            bUData = obtVal.ToObject<List<TestCaseParam>>();
                        }                        
                    }
                }
                else
                {
                    // A missing file is only logged; the method returns whatever bUData held
                    // before, which may be null.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, $"PDMBUDet Json file is missing " + filepath);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical_UnhandledError, $"USB_PD_Engine: PDMBUJsonParser() - " + ex);
            }
            return bUData;
        }

        public List<TestCaseParamNew> bUDataNew = null;
        public List<TestCaseParamNew> bUData_AllSections = null;

        public List<TestCaseParamNew> PDMBUJsonParserNew()
        {
            try
            {
                // Same flow as PDMBUJsonParser, reading PDMBUDetNew.json into bUDataNew.
                string filepath = System.IO.Directory.GetCurrentDirectory() + "\\Resource\\PDM Resource\\PDM JSON SW Implementation\\PDMBUDetNew.json";
                if (File.Exists(filepath))
                {
                    using (StreamReader r = File.OpenText(filepath))
                    {
                        JArray obtVal = JArray.Parse(r.ReadToEnd());
                        if (obtVal != null)
                        {
                            bUDataNew = obtVal.ToObject<List<TestCaseParamNew>>();
                        }
                    }
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, $"PDMBUDet Json file is missing " + filepath);
                }
            }
            catch (Exception ex)
            {
                // Logged under the PDMBUJsonParser() name, so the log text does not tell the two
                // parsers apart.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical_UnhandledError, $"USB_PD_Engine: PDMBUJsonParser() - " + ex);
            }
            return bUDataNew;
        }

        /// <summary>
        /// Both lists are rebuilt by each PDMBUJsonParserNew_AllTestCase call and filled as it
        /// runs.
        /// </summary>
        List<string> JsonFiles = null;
        List<JArray> lsJarray = null;
        private void DirSearch(string sDir)
        {
            try
            {
                // Collects every file, of any extension, from each subdirectory at any depth,
                // going depth-first. Files directly inside sDir itself are not collected.
                foreach (string d in Directory.GetDirectories(sDir))
                {
                    foreach (string f in Directory.GetFiles(d))
                    {
                        JsonFiles.Add(f);
                    }
                    DirSearch(d);
                }
            }
            catch (Exception ex)
            {
                // An exception stops the scan of the current directory level; files already added
                // stay in JsonFiles.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical,$"{System.Reflection.MethodBase.GetCurrentMethod().Name.ToString()} -> {ex}");
            }
        }

        public List<TestCaseParamNew> PDMBUJsonParserNew_AllTestCase()
        {
            try
            {

                // Fresh lists on each call, so files from an earlier call are not parsed twice.
                JsonFiles = new List<string>();
                lsJarray = new List<JArray>();
                string filepath = System.IO.Directory.GetCurrentDirectory() + "\\Resource\\PDM Resource\\PDM JSON\\";                
                DirSearch(filepath);
                // Every collected file must parse as a JSON array. One file that does not throws,
                // ending the whole load and leaving bUData_AllSections as it was.
                foreach(string file in JsonFiles)
                {
                    if (File.Exists(file))
                    {
                        using (StreamReader r = File.OpenText(file))
                        {
                            JArray objJArray = JArray.Parse(r.ReadToEnd());
                            lsJarray.Add(objJArray);
                        }
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, $"PDMBUDet Json file is missing " + file);
                    }
                }

                JArray parsedJson = new JArray();
                if (lsJarray != null)
                {
                    if (lsJarray.Count > 0)
                    {
                        // Arrays are folded in file order: with files A, B and C the result is A,
                        // then A∪B, then (A∪B)∪C.
                        parsedJson = lsJarray[0];
                        for (int i = 1; i < lsJarray.Count; i++)
                        {
                            parsedJson = new JArray(parsedJson.Union(lsJarray[i]));
                        }
                    }
                }
                if (parsedJson != null)
                {
                    // With no files found, parsedJson is still the empty array, giving an empty
                    // list rather than null.
                    bUData_AllSections = parsedJson.ToObject<List<TestCaseParamNew>>();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical_UnhandledError, $"USB_PD_Engine: PDMBUJsonParser() - " + ex);
            }
            return bUData_AllSections;
        }

        /// <summary>
        /// Stays -1 until set elsewhere; GetHSADCCaptureCount counts any value of zero or below as
        /// one test condition.
        /// </summary>
        public int TestConditionCount = -1;

        /// <summary>
        /// Gets first index of the capture window
        /// </summary>
        /// <returns></returns>
        public int GetProtCaptureIndex()
        {         
            int index = -1;
            try
            {
                // The next capture starts one past the current row count: with 250 rows the result
                // is 251. With no PacketList table the result is 0, and with an exception it is
                // -1.
                IResultsTable resTbl = FWAppObj.FWHost.ResultsKeeper.GetTable("PacketList");
                if(resTbl != null)
                    index = (int)resTbl.GetTotalRows() + 1;
                else
                    index = 0;
            }
            catch (Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }            
            return index;
        }

        #region Test Case Specific Changes

        /// <summary>
        /// Created empty by the constructor. Only tests in this list get a non-zero count from
        /// GetHSADCCaptureCount.
        /// </summary>
        public List<ComplianceTestEnum> HSADCCapReq = null;

        /// <summary>
        /// HSADC captures the engine waits for in a test: one per test condition (at least one) for
        /// a test in HSADCCapReq, none otherwise. expDataCnt is the buffered data count at which
        /// the capture counts as complete: the sample count StartHsadcRead is given (10000000).
        /// </summary>
        public int GetHSADCCaptureCount(ComplianceTestEnum testCase, out double expDataCnt)
        {
            expDataCnt = 0;
            if (HSADCCapReq == null || !HSADCCapReq.Contains(testCase))
                return 0;
            expDataCnt = 10000000;
            // For example, a TestConditionCount of 3 gives 3, while -1 or 0 gives 1.
            return TestConditionCount > 0 ? TestConditionCount : 1;
        }

        /// <summary>
        /// Name of a test condition as reports show it: the Description of the PDM_TestConditions member.
        /// </summary>
        public static string GetTestConditionName(PDM_TestConditions testCondition)
        {
            return testCondition.GetEnumDescription();
        }

        /// <summary>
        /// Marks a device message the test has already judged, so the unexpected-message common
        /// check (Common_Check_PD_5) skips it.
        /// </summary>
        public void AddIgnoreList(PDMessage msg, CurrentIterationDetails objCurrentIterationDetail)
        {
            // A null message is ignored. The same index is not checked for duplicates, so it can
            // be added more than once.
            if (msg != null)
                IgnoreList.Add(new ComValIgnMod(msg.ActualGlobalIndex, false, CommonValTypeEn.Common_Check_PD_5_Check_Unexpected_Messages_and_Signals));
        }
        /// <summary>
        /// Created empty by the constructor and kept through ResetTestSpecificChanges.
        /// </summary>
        public List<ComplianceTestEnum> FwImpTestCases = null;
        #endregion
    }
}
