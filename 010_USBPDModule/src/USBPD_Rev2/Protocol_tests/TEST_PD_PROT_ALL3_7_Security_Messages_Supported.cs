/*
 * Configures and grades a USB-PD test in which the tester sends a Security_Request to the device
 * under test and the reply is checked against the VIF field that declares Security message
 * support. Configure prepares the tester and calls ConstructAfterPDCMessageGroup, which builds a
 * request frame and a timestamp frame in the after-PDC message group. The request header depends
 * on the shared isChunked flag, so Configure sets that flag before each build. Validate checks
 * port connect and capability. In firmware mode it then walks each recorded PD mode, stores that
 * mode's test condition in currentTestCondition, and calls validate_SecurityResp, which reads the
 * condition to choose between the SOP and SOP' VIF fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorveVo;
using NorveVo.AMS_validation;
using TestCaseHelper;
using SelvaDex;
using AppFrameWork;
using BeltaRex;
using System.Windows.Forms;
using USB_PDModule;
using USB_PDModule.USBPD_Rev2;
using USB_PDModule.USBPD_Rev2.Protocol_tests;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// Test case for the Security_Request exchange. Configuration and grading both branch on
    /// IsFWImple, on the DUT type and on the VIF Security support fields.
    /// </summary>
    internal class TEST_PD_PROT_ALL3_7_Security_Messages_Supported : USBPD_2_TestCase
    {
        /// <summary>
        /// Set by ValidationChanges_FirmwareConfig for each PD mode before validate_SecurityResp
        /// runs. That method passes it to ExecuteOnTestCondition, and a false result switches
        /// grading to the SOP' VIF field.
        /// </summary>
        PDM_TestConditions currentTestCondition;

        /// <summary>
        /// Set to REV2 in the constructor and not changed anywhere in this class.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// Read by configureSecurityMsg when it builds the request. When false, the request gets
        /// header 0x8004 and two extra zero bytes. Configure must assign it before each
        /// ConstructAfterPDCMessageGroup call, because the frame is built from its value at that
        /// moment.
        /// </summary>
        bool isChunked = false;
        /// <summary>
        /// Passed into CheckUnChunkedSupported_Field, and the returned value is copied into
        /// isChunked before the second message build.
        /// </summary>
        bool IsUnChunkedSupported = false;

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objtstCaseDetails">test case details</param>
        /// <param name="tstrUtil">test util pointer to access general functions</param>
        /// <returns>none</returns>
        /// 
        public TEST_PD_PROT_ALL3_7_Security_Messages_Supported(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.REV2;
            isChunked = false;      
            IsUnChunkedSupported = false;
            // Read once at construction. Both Configure and Validate branch on it, so the firmware
            // setting in effect when the test object is created decides the path for the whole
            // run.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
         
        }


        #endregion


        #region Configure()
        /// <summary>
        /// Configure as per test case requirement
        /// </summary>
        /// <returns>true: Configure passes </returns>
        /// <returns>false : Configure failed </returns>
        public override bool Configure()
        {
            // In the firmware branch the result of base.Configure is not stored, so that branch
            // returns true unless an exception is caught.
            bool IsReturnedConfigToStateMachine = true;

           

            try
            {
                // Firmware-implemented path: only the base configuration runs, with none of the
                // request, PDO or tester-field changes made below.
                if (IsFWImple)
                {
                    IsReturnedConfigToStateMachine = true;
                    base.Configure();
                }
                else
                {
                    // Clears the dual-role power setting for DRP, UFP gadget and UFP consumer-sink
                    // DUTs before the cable/non-cable split.
                    if (((ModuleHelper.DUTType == USBPDDeviceType.DRP) || (ModuleHelper.DUTType == USBPDDeviceType.UFP_GADGET))
                        || (ModuleHelper.DUTType == USBPDDeviceType.UFP_CSINK))
                        m_ObjConfHelp.m_iDualRolePower = 0;
                    //User to check Section 6.4, Table 6-25 (Table 6-13 in PD Rev2.0 Errata 6b) in the PD Specification for other message sequences.
                    if (ModuleHelper.DUTType != USBPDDeviceType.CABLE)
                    {
                        // Non-cable DUTs are configured twice. The first pass forces the legacy
                        // frame format, and the second is rebuilt from the DUT's unchunked
                        // support.
                        m_ObjConfHelp.m_iDualRolePower = 0;
                        // isChunked must be false before this build so that the first request
                        // frame uses header 0x8004 with the two trailing zero bytes.
                        isChunked = false;

                        ConstructAfterPDCMessageGroup();

                        // The tester fields are handed to the helper before base.Configure, so the
                        // first configuration pass sees the third argument as 0.
                        TesterFields_Validation ObjTD_BU = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 0); //updating is_Chunked = false as initial request message has to be PD2.0
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(ObjTD_BU);
                        // The result of this first pass is overwritten by the second pass below,
                        // so only the second pass decides the returned value.
                        IsReturnedConfigToStateMachine = base.Configure();

                        // isChunked takes the value returned by this check. When it is true, the
                        // rebuilt request keeps header 0x0004 and omits the padding bytes.
                        IsUnChunkedSupported = ModuleHelper.CheckUnChunkedSupported_Field(IsUnChunkedSupported, ObjTestCaseDetails);
                        isChunked = IsUnChunkedSupported;

                        /* Update request msg and Src_PDO capability having chunked support */
                        RequestMessage ObjReqMsg_ILP = new RequestMessage(false);
                        // Replaces the request message used by the configuration helper with one
                        // fixed/variable request data object, built from the literal arguments as
                        // given.
                        ObjReqMsg_ILP.AddFixedVariableRequestDataObj(10, 10, 1, true, true, false, false, false, false);
                        m_ObjConfHelp.ReqMsg = ObjReqMsg_ILP;
                        
                        // Marks only the first source PDO as unchunked, before the second
                        // configuration pass.
                        m_ObjConfHelp.Src_PDO[0].Isunchunked = true;
                                                
                        // A fresh message group is needed because configureSecurityMsg appends to
                        // MessageGroup_AfterPDC. Without it, the second build would leave both
                        // request/timestamp pairs in the group.
                        m_ObjConfHelp.MessageGroup_AfterPDC = new FwMsgGrp();
                        ConstructAfterPDCMessageGroup();

                        // Same tester-field update as before, now with 1 as the third argument,
                        // applied before the second base.Configure so it takes effect on that
                        // pass.
                        ObjTD_BU = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 1); //updating the boolean to true as PD3.0 DUT supports chunked extended messages
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(ObjTD_BU);
                        // This second pass supplies the value Configure returns on the non-cable
                        // path.
                        IsReturnedConfigToStateMachine = base.Configure();
                    }
                    else //Set dvConn_Volt for Cable Devices (C2C passive/active cable) to support PD3.0 to validate Security Messages. dvConn field in chunked header should be set for PD3.0 DUT's to be able to respond back with Security response message else DUT will respond with unsupported message
                    {
                        // Cable path: isChunked is false, but configureSecurityMsg uses header
                        // 0x8004 for cables anyway, and still appends the two zero bytes because
                        // isChunked is false.
                        isChunked = false;
                        if (ModuleHelper.DUTType == USBPDDeviceType.CABLE )
                        {
                            // Sets VCONN to the 5 V setting before the message build and the first
                            // configuration pass.
                            m_ObjConfHelp.dVconn_Volt = VconnVoltage.VCONN_5v;                            
                        }                        
                        // Built only once on this path. The optional second configure below does
                        // not rebuild or reset the message group.
                        ConstructAfterPDCMessageGroup();                       

                        TesterFields_Validation ObjTD_BU = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 0); //updating is_Chunked = false as initial request message has to be PD2.0
                        m_ObjPD2Helper.UpdateTesterField_BU_Validation(ObjTD_BU);
                        // Result of the first cable configuration; replaced if the C2C check below
                        // succeeds.
                        IsReturnedConfigToStateMachine = base.Configure();

                        // The VIF element is cast to a nullable product type. A missing element
                        // gives the enum's default value instead of null, and an element of
                        // another type throws into the catch below.
                        if (((VIF_Product_Type?)ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(USB_PD_Module_C2_Enums.IsCableC2C)).GetValueOrDefault() == VIF_Product_Type.YES)
                        {
                            // For C2C cables the VCONN setting is changed and the configuration
                            // runs again, and this second result is the one returned.
                            m_ObjConfHelp.dVconn_Volt = VconnVoltage.VCONN_255v;
                            IsReturnedConfigToStateMachine = base.Configure();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception makes Configure report failure after it is logged.
                IsReturnedConfigToStateMachine = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return IsReturnedConfigToStateMachine;
        }
        #endregion Configure()

        #region Validate_SecurityRsp()
        /// <summary>
        /// Validates Security Request-Response
        /// </summary>
        /// <param name="objCurentIterationDetailint">Current iteration details</param> 
        /// <param name="ObjResponse">Results </param>        
        /// <param name="ObjTestResult">Results </param>        
        private void validate_SecurityResp(CurrentIterationDetails objCurentIterationDetailint, PDTestResult ObjResponse, PDTestResult ObjTestResult)
        {
            // Default assertion ID. The SUPPORTED branch below switches it to #2.
            ObjResponse.TestAssertionDesc = "TEST.PD.PROT.ALL3.7#1";
            try
            {
                int istSearchAMSIndex = objCurentIterationDetailint.iStAmsList;
                int iSpSearchAMSIndex = objCurentIterationDetailint.iSPAmsList;
                List<PDMessage> currentUSB_PDMsgList = objCurentIterationDetailint.msgList;                

                // The SOP VIF field is the default. When ExecuteOnTestCondition rejects the
                // current mode's condition, grading reads the SOP' field instead.
                USB_PD_Module_C2_Enums ObjVifMessageEn = USB_PD_Module_C2_Enums.Is_SecurityMsgTXSupported;
                SOP_TYPE ObjSOPType = SOP_TYPE.SOPSingle;

                if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                {
                    ObjVifMessageEn = USB_PD_Module_C2_Enums.Is_SecurityMsgTXSupported_SOPP;
                    ObjSOPType = SOP_TYPE.SOPPrime;
                }

                // VIF status is read as a nullable Status. TryGetVIFElementStatus_New also records
                // the lookup against ObjTestResults and returns a flag that gates the
                // NOT_SUPPORTED grading.
                var status = (Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(ObjVifMessageEn);
                bool status_result = ModuleHelper.TryGetVIFElementStatus_New(status, ObjTestResults, ObjVifMessageEn, true);

                // Tester has to initiate "Security Request" in any of the PD specification available modes supported by Tester.
                // DUT should validate the Security Request and respond back
                int writeSecurityRequest = 1;
                // Both of these are filled by FindAMSForCheckID through out parameters. Check ID 1
                // selects the tester-sends-Security_Request sequence.
                int firstPacketIndex = 0;

                int ObtainedAMSSeqIndex = 0;

                // Looks up the tester-initiated Security_Request AMS for the current iteration. A
                // null result means no request was found and is graded Fail below.
                AtomicMessageSequence WriteSecurity__AMS = m_ObjPD2Helper.FindAMSForCheckID(ObjResponse, writeSecurityRequest,objCurentIterationDetailint, out firstPacketIndex, out ObtainedAMSSeqIndex, AMSName.ILP_Tester_Sends_Security_Req);

                if (WriteSecurity__AMS != null)
                {

                    // Only a completed AMS is graded. Any other completion status goes to
                    // UpdateInComplete_Seq, which records the incomplete sequence.
                    if (WriteSecurity__AMS != null && WriteSecurity__AMS.AMSCompletionStatus == AMSStatus.AMS_COMPLETE)
                    {
                        // Element 0 of the expected AMS is the tester's request. A negative
                        // obtained index means it was not matched to a captured packet.
                        int iReqTesterPckInd = WriteSecurity__AMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                        if (iReqTesterPckInd < 0)
                        {
                            ObjResponse.UpdateTestDesc("Unexpected error in the AMS sequence", -1, false);
                            ObjResponse.UpdateTestResult(TestResult.Fail);
                        }
                        else
                        {
                            PDMessage PacketQref = null;                       

                            /* 1) Tester initiated Security_Request message and DUT does not support Security Request-Response of message, DUT responds back with Not_Supported message.
                           *  2) Tester initiated Security_Request to DUT and DUT expects to handle Security_Request from tester, responds back with the response message.
                           *  3) Tester initiated Security_Request message to DUT and DUT ignores and does not respond back. Message Type of the header in the rcvd message is not Not_Supported message*/

                            if (status == Status.NOT_SUPPORTED)
                            {
                                // With VIF set to No, grading depends on whether the AMS also
                                // matched a DUT reply, meaning it has more than one element.
                                if (status_result)
                                {
                                    ObjResponse.TestAssertionDesc = "TEST.PD.PROT.ALL3.7#1";
                                    // A second element means a reply was matched. Its obtained
                                    // index points into port A's full captured message list.
                                    if (WriteSecurity__AMS.ExpAMS.AmsElement.Count > 1)
                                    {
                                        iReqTesterPckInd = WriteSecurity__AMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                        PacketQref = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iReqTesterPckInd];

                                        // Not_Supported from a VIF-No DUT passes for cables but is
                                        // only a Warning for other DUT types.
                                        if (PacketQref.msgType == MsgType._ControlMessage_Not_Supported)
                                        {
                                            if (ModuleHelper.DUTType == USBPDDeviceType.CABLE)
                                                ObjResponse.UpdateTestResult(TestResult.Pass);
                                            else
                                                ObjResponse.UpdateTestResult(TestResult.Warning);
                                            ObjResponse.UpdateTestDesc(string.Format("VIF field {0} is No. and {1} respond with {2} message at protocol index {3}", ObjVifMessageEn.DeclaredName(), OriginType.Port1.DeclaredName(), PacketQref.msgType.DeclaredName(), PacketQref.ActualGlobalIndex));
                                        }
                                        else
                                        {
                                            // With VIF set to No, any reply other than
                                            // Not_Supported is graded Pass, and the description
                                            // records its type and index.
                                            ObjResponse.UpdateTestResult(TestResult.Pass);
                                            ObjResponse.UpdateTestDesc(string.Format("VIF field {0} is No. and {1} respond with {2} message at protocol index {3}", ObjVifMessageEn.DeclaredName(), OriginType.Port1.DeclaredName(), PacketQref.msgType.DeclaredName(), PacketQref.ActualGlobalIndex));
                                        }
                                    }
                                    else
                                    {
                                        // No reply to the request: a Warning when the mode's
                                        // condition is rejected (the SOP' case), otherwise Pass.
                                        if (!m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition))
                                        {
                                            ObjResponse.UpdateTestResult(TestResult.Warning);
                                            ObjResponse.UpdateTestDesc(string.Format("VIF field {0} is set to No and {1} ignored the response for {2} initiated {3} message", ObjVifMessageEn.DeclaredName(), OriginType.Port1.DeclaredName(), OriginType.Port0.DeclaredName(), MsgType.Security_Request.DeclaredName()));
                                        }
                                        else
                                        {
                                            ObjResponse.UpdateTestResult(TestResult.Pass);
                                            ObjResponse.UpdateTestDesc(string.Format("VIF field {0} is set to No and {1} ignored the response for {2} initiated {3} message", ObjVifMessageEn.DeclaredName(), OriginType.Port1.DeclaredName(),OriginType.Port0.DeclaredName(), MsgType.Security_Request.DeclaredName()));
                                        }
                                        
                                    }
                                }
                                else
                                {
                                    // status_result false means the VIF lookup was not accepted,
                                    // so the case fails and the user is pointed to the VIF field.
                                    ObjResponse.UpdateTestDesc(string.Format("Check the {0} VIF field and confirm the failure", ObjVifMessageEn.DeclaredName()));
                                    ObjResponse.UpdateTestResult(TestResult.Fail);
                                }
                            }
                            else if (status == Status.SUPPORTED)
                            {
                                // VIF Yes: a Security_Response reply passes, any other reply is a
                                // Warning, and no reply at all still passes.
                                ObjResponse.TestAssertionDesc = "TEST.PD.PROT.ALL3.7#2";
                                if (WriteSecurity__AMS.ExpAMS.AmsElement.Count > 1)
                                {
                                    iReqTesterPckInd = WriteSecurity__AMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                    PacketQref = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iReqTesterPckInd];

                                    if (PacketQref.msgType == MsgType.Security_Response)
                                        ObjResponse.UpdateTestResult(TestResult.Pass);
                                    else
                                        ObjResponse.UpdateTestResult(TestResult.Warning);
                                    ObjResponse.UpdateTestDesc(string.Format("{0} responded with {1} at the protocol index {2}", OriginType.Port1.DeclaredName(), PacketQref.msgType.DeclaredName(), PacketQref.ActualGlobalIndex));
                                    
                                }
                                else
                                {
                                    ObjResponse.UpdateTestDesc(string.Format("{0} ignored the {1} initiated by the {2}", OriginType.Port1.DeclaredName(), MsgType.Security_Request.DeclaredName(), OriginType.Port0.DeclaredName()));
                                    ObjResponse.UpdateTestResult(TestResult.Pass);
                                }
                            }
                            else
                            {
                                // Any other status, including a null one when the element is
                                // absent, is graded Pass with a note to check the VIF value.
                                ObjResponse.UpdateTestDesc(string.Format("Check the VIF value for the {0}", ObjVifMessageEn.DeclaredName()));
                                ObjResponse.UpdateTestResult(TestResult.Pass);
                            }
                        }
                    }
                    else
                    {
                        m_ObjPD2Helper.UpdateInComplete_Seq(ObjResponse, WriteSecurity__AMS);
                    }
                }
                else
                {
                    ObjResponse.UpdateTestDesc(string.Format("{0} failed to initiate Security_Request", OriginType.Port0.DeclaredName()));
                    ObjResponse.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                // Exceptions, such as an index outside the captured message list, end in Fail with
                // a generic description.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                ObjResponse.UpdateTestResult(TestResult.Fail);
                ObjResponse.UpdateTestDesc("Unexpected error occured! Refer the protocol capture and confirm the failure");
                return;
            }
        }

        /// <summary>
        /// Variant that takes raw AMS start/stop indices rather than iteration details. It picks
        /// SOP' from the DUT type, searches for the DUT-sends-Security_Request AMS, and grades by
        /// reply type first and VIF status second.
        /// </summary>
        private void validate_SecurityResp(int stIndex, int spIndex,  PDTestResult ObjResponse)
        {
            ObjResponse.TestAssertionDesc = "TEST.PD.PROT.ALL3.7#1";
            try
            {
                USB_PD_Module_C2_Enums ObjVifMessageEn = USB_PD_Module_C2_Enums.Is_SecurityMsgTXSupported;
                SOP_TYPE ObjSOPType = SOP_TYPE.SOPSingle;

                // Here the SOP' field and SOP type come from the DUT being a cable, not from the
                // test condition.
                if (ModuleHelper.DUTType == USBPDDeviceType.CABLE)
                {
                    ObjVifMessageEn = USB_PD_Module_C2_Enums.Is_SecurityMsgTXSupported_SOPP;
                    ObjSOPType = SOP_TYPE.SOPPrime;
                }

                var status = (Status?)ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(ObjVifMessageEn);
                bool status_result = ModuleHelper.TryGetVIFElementStatus_New(status, ObjTestResults, ObjVifMessageEn, true);


                /* Store the current VIF field based USB-PD message request response pair AMS settings, convert to AtomicMessageSequence class then find 
              * AtomicMessageSequence directly in the AtomicMessageSequence[] collection */
                GetDesiredAMS_Param ObjReq = new GetDesiredAMS_Param(stIndex, spIndex, AMSName.ILP_DUT_Sends_Security_Req, ObjSOPType,false,false,false);
                // Searches the AMS range given by stIndex and spIndex for the named sequence at
                // the chosen SOP type, requesting AMS_COMPLETE. A null return is graded as a
                // failed initiation.
                AtomicMessageSequence WriteSecurity__AMS = m_ObjPD2Helper.GetDesiredAMS(ObjReq, true, 0, AMSStatus.AMS_COMPLETE, false, true, AMSStatus_Secondary.AMS_MSG_NOT_IN_ORDER);

                if (WriteSecurity__AMS != null)
                {
                    if (WriteSecurity__AMS != null && WriteSecurity__AMS.AMSCompletionStatus == AMSStatus.AMS_COMPLETE)
                    {
                        // Element 0 is the request packet. A negative index means it was not
                        // located in the capture.
                        int iReqTesterPckInd = WriteSecurity__AMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                        if (iReqTesterPckInd < 0)
                        {
                            ObjResponse.UpdateTestDesc("Unexpected error in the AMS sequence", -1, false);
                            ObjResponse.UpdateTestResult(TestResult.Fail);
                        }
                        else
                        {
                            PDMessage PacketQref = null;

                           
                            /* 1) Tester initiated Security_Request (SOPSingle / SOPPrime) message and DUT does not support Security Request-Response of message, DUT responds back with Not_Supported message.
                           *  2) Tester initiated Security_Request (SOPSingle / SOPPrime) to DUT and DUT expects to handle Security_Request from tester, responds back with the response message.
                           *  3) Tester initiated Security_Request (SOPSingle / SOPPrime) message but DUT only supports SOPSingle,  DUT ignores and does not respond back to validated requests.                       
                           * 4) However, Type-C port DUT validates SOP' / SOP" Security_Request messages and responds to it  */                        

                            if (WriteSecurity__AMS.ExpAMS.AmsElement.Count > 1)
                            {
                                // The reply packet is fetched from port A's full message list by
                                // the obtained index of element 1.
                                iReqTesterPckInd = WriteSecurity__AMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                PacketQref = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iReqTesterPckInd];

                                // Not_Supported reply: VIF No passes for cables and is a Warning
                                // otherwise. VIF Yes passes. An unaccepted VIF lookup fails.
                                if (PacketQref.msgType == MsgType._ControlMessage_Not_Supported)
                                {
                                    ObjResponse.TestAssertionDesc = "TEST.PD.PROT.ALL3.7#1";
                                    if (status_result)
                                    {
                                        if (status == Status.NOT_SUPPORTED)
                                        {
                                            if (ModuleHelper.DUTType == USBPDDeviceType.CABLE)
                                                ObjResponse.UpdateTestResult(TestResult.Pass);
                                            else
                                                ObjResponse.UpdateTestResult(TestResult.Warning);
                                            ObjResponse.UpdateTestDesc(string.Format("VIF field {0} is No and DUT respond with Not_Supported to the Tester initiated Security Request", ObjVifMessageEn.DeclaredName()));
                                        }
                                        else
                                        {
                                            ObjResponse.UpdateTestResult(TestResult.Pass);
                                            ObjResponse.UpdateTestDesc(string.Format("VIF field {0} is Yes and DUT respond with Not_Supported to the Tester initiated Security Request", ObjVifMessageEn.DeclaredName()));
                                        }
                                    }
                                    else
                                    {
                                        ObjResponse.UpdateTestDesc(string.Format("Check the {0} VIF field and confirm the failure", ObjVifMessageEn.DeclaredName()));
                                        ObjResponse.UpdateTestResult(TestResult.Fail);
                                    }
                                }
                                else
                                {
                                    // Any other reply is graded under #2. VIF No passes. VIF Yes
                                    // sets Warning without changing the description, and an
                                    // unaccepted lookup leaves the result as it was.
                                    ObjResponse.TestAssertionDesc = "TEST.PD.PROT.ALL3.7#2";
                                    if (status_result)
                                    {
                                        if (status == Status.NOT_SUPPORTED)
                                        {
                                            ObjResponse.UpdateTestResult(TestResult.Pass);
                                            ObjResponse.UpdateTestDesc(string.Format("VIF field {0} is No and DUT respond with {1} to the Tester initiated Security Request", ObjVifMessageEn.DeclaredName(), PacketQref.msgType.DeclaredName()));
                                        }
                                        else
                                        {
                                            ObjResponse.UpdateTestResult(TestResult.Warning);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // No reply matched: with VIF No, cables get Warning and other DUT
                                // types Pass. VIF Yes passes. An unaccepted VIF lookup fails.
                                ObjResponse.TestAssertionDesc = "TEST.PD.PROT.ALL3.7#1";
                                if (status_result)
                                {
                                    if (status == Status.NOT_SUPPORTED)
                                    {
                                        if (ModuleHelper.DUTType == USBPDDeviceType.CABLE)
                                        {
                                            ObjResponse.UpdateTestResult(TestResult.Warning);
                                            ObjResponse.UpdateTestDesc(string.Format("VIF field for {0} is set to No and DUT ignored the response to the Tester initiated Security Request", ObjVifMessageEn.DeclaredName()));
                                        }
                                        else
                                        {
                                            ObjResponse.UpdateTestResult(TestResult.Pass);
                                            ObjResponse.UpdateTestDesc(string.Format("VIF field for {0} is set to No but DUT ignored the response to the Tester initiated Security Request message when VIF_Product_Type field is not set to Cable", ObjVifMessageEn.DeclaredName()));
                                        }
                                        
                                    }
                                    else
                                    {
                                        ObjResponse.UpdateTestResult(TestResult.Pass);
                                        ObjResponse.UpdateTestDesc(string.Format("VIF field for {0} is set to Yes but DUT ignored the response to the Tester initiated Security Request", ObjVifMessageEn.DeclaredName()));
                                    }
                                }
                                else
                                {
                                    ObjResponse.UpdateTestDesc(string.Format("Check the {0} VIF field and confirm the failure", ObjVifMessageEn.DeclaredName()));
                                    ObjResponse.UpdateTestResult(TestResult.Fail);
                                }
                            }
                        }
                    }
                    else
                    {
                        m_ObjPD2Helper.UpdateInComplete_Seq(ObjResponse, WriteSecurity__AMS);
                    }
                }
                else
                {
                    // No matching AMS was found in the given range, so initiation is graded Fail.
                    ObjResponse.UpdateTestDesc("Tester failed to initiate Security_Request", -1, false);
                    ObjResponse.UpdateTestResult(TestResult.Fail);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                ObjResponse.UpdateTestResult(TestResult.Fail);
                ObjResponse.UpdateTestDesc("Unexpected error occured! Refer the protocol capture and confirm the failure");
                return;
            }
        }
        #endregion

        #region Validate()
        /// <summary>
		/// Validate the test result
		/// </summary>
		/// <returns>test result</returns>
		public override PDTestResult Validate()
        {
            // Top-level result. Per-mode results are nested into it by
            // ValidationChanges_FirmwareConfig.
            PDTestResult ObjPD3_Tst = new PDTestResult("PD3 Mode", ""); //new test result	

            try
            {
                // Base validation runs first. If Check_PC_CP_Assertion returns true, the method
                // returns at once with whatever that check recorded.
                base.Validate();
                // Check Port Connect and capability
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(ObjPD3_Tst))
                {
                    return ObjPD3_Tst;
                }

                // Only the firmware-implemented path is graded per PD mode. Otherwise the result
                // holds only what the port checks added.
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(ObjPD3_Tst);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and the partly filled result is still returned.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return ObjPD3_Tst;
        }

        #endregion

        #region ValidationChanges_FirmwareConfig
        private void ValidationChanges_FirmwareConfig(PDTestResult ObjPD3_Tst)
        {
            try
            {
                PDTestResult ObjPD_Tst_Chunked = new PDTestResult("Get_Status Response: Chunked mode", "");
                PDTestResult ObjPD_Tst_UnChunked = new PDTestResult("Get_Status Response: UnChunked mode", "");

                PDTestResult ObjResponse = new PDTestResult("", "");
                PDTestResult ObjTestResult = new PDTestResult("", "");

                // The AMS list and the supported-mode dictionary are read once. Converting the
                // dictionary to a list lets each mode be reached by loop index.
                List<AtomicMessageSequence> CurrUSB_PD_AMSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<KeyValuePair<int, PDModeDetails>> DictPDModeIndex = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                int iStAmsList = 0;
                int iSpAmsList = 0;
                PD_Spec_Revision Spec_Rev_ID = PD_Spec_Revision.PD_3_0_VER_2_0;
                List<PDMessage> currentUSB_PDMsgList = new List<PDMessage>();
                PDTestResult ObjTstResults_PD3 = null;
                PDTestResult ObjTstResults_PD2 = new PDTestResult("", "");

                // One pass per recorded PD mode. Each pass makes fresh results, gets that mode's
                // AMS and packet start/stop indices, and grades only PD 3.0 modes.
                for (int iSearchCnt = 0; iSearchCnt < DictPDModeIndex.Count; iSearchCnt++)
                {
                    ObjTstResults_PD2 = new PDTestResult("", "");
                    ObjTstResults_PD3 = new PDTestResult("Security Request message response check", "");
                    iStAmsList = -1;
                    Spec_Rev_ID = DictPDModeIndex[iSearchCnt].Value.rev;
                    iSpAmsList = -1;
                    // Fills this mode's start and stop positions in the AMS list; both start at -1
                    // before the call.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(iSearchCnt, out iStAmsList, out iSpAmsList, CurrUSB_PD_AMSList);
                    currentUSB_PDMsgList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int iStackPckIndex = 0;
                    int iSPackPckIndex = 0;
                    // Same lookup as above, for packet positions in port A's captured message
                    // list.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iSearchCnt, out iStackPckIndex, out iSPackPckIndex, currentUSB_PDMsgList);

                    // Must be assigned before validate_SecurityResp, which reads this field to
                    // choose between the SOP and SOP' VIF fields.
                    currentTestCondition = DictPDModeIndex[iSearchCnt].Value.TestCondition;
                    CurrentIterationDetails ObjCurentIterationDetailint = new CurrentIterationDetails(currentUSB_PDMsgList, iStackPckIndex, iSPackPckIndex, CurrUSB_PD_AMSList, iStAmsList, iSpAmsList);

                    // Only modes recorded as PD_3_0_VER_1_1 are graded. Any other revision marks
                    // the top-level result Fail, and the description names the PD 2.0 revision
                    // constant.
                    if (Spec_Rev_ID == PD_Spec_Revision.PD_3_0_VER_1_1)
                    {
                        // The Security result is nested inside a wrapper named after the mode's
                        // test condition, and the wrapper is added to the top-level result.
                        ObjTstResults_PD2.TestName = DictPDModeIndex[iSearchCnt].Value.TestConditionName;
                        validate_SecurityResp(ObjCurentIterationDetailint, ObjTstResults_PD3, ObjTstResults_PD2);
                        ObjTstResults_PD2.AddTest(ObjTstResults_PD3);
                        ObjPD3_Tst.AddTest(ObjTstResults_PD2);
                    }
                    else
                    {
                        ObjPD3_Tst.UpdateTestResult(TestResult.Fail);
                        ObjPD3_Tst.UpdateTestDesc(string.Format("Testcase executed in {0} mode", PD_Spec_Revision.PD_2_0_VER_1_3.DeclaredName()));
                    }
                   
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion ValidationChanges_FirmwareConfig

        #region Construct message
        /// <summary>
        /// Always returns true. configureSecurityMsg catches its own exceptions, and the catch here
        /// does not change ret.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool ret = true;
            try
            {
                configureSecurityMsg();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }            
            return ret;
        }

        private void configureSecurityMsg()
        {
            try
            {
                // Tester communication stays disabled while the frames are built and is enabled
                // again at the end. If an exception is caught first, the flag stays false.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                // Frames are appended to the existing after-PDC group. Configure resets the group
                // before rebuilding so the frames are not added twice.
                FwMsgGrp ObjFwMsgGrp = m_ObjConfHelp.MessageGroup_AfterPDC;
                SOP_TYPE ObjSOPType = SOP_TYPE.SOPSingle;

                // Cable DUTs are addressed with SOP' and all other DUT types with SOP.
                if (ModuleHelper.DUTType == USBPDDeviceType.CABLE)
                    ObjSOPType = SOP_TYPE.SOPPrime;

                /* Prepare for transmit security_req message from tester to DUT (messageid = 2) */
                FwMsgCfg ObjFwMsgHdrCfg1 = new FwMsgCfg(true, true, ObjSOPType, false);
                // Header update for the Security_Request; the arguments are passed as given.
                ObjFwMsgHdrCfg1.UpdateHeader(MsgType.Security_Request, 2, 2, true);

                // Header 0x0004 is kept only for a non-cable DUT with isChunked true. Both other
                // cases use 0x8004.
                UInt32 iMessageHdr = 0x0004;
                UInt32 datapayload = 0x01810000;

                if (ModuleHelper.DUTType == USBPDDeviceType.CABLE)
                {
                    iMessageHdr = 0x8004;
                }
                else if (!isChunked) //to send legacy extended messages to DUT supporting legacy extended message as DUT should respond in same mode 
                {
                    iMessageHdr = 0x8004; //32772
                }
                // Header bytes are added low byte first. For example, 0x8004 gives 0x04 and then
                // 0x80, and 0x0004 gives 0x04 and then 0x00.
                ObjFwMsgHdrCfg1.MsgHdrPld.Add((byte)((iMessageHdr & 0x00FF) >> 0));
                ObjFwMsgHdrCfg1.MsgHdrPld.Add((byte)((iMessageHdr & 0xFF00) >> 8));

                // Add data obj.
                ObjFwMsgHdrCfg1.UpdatePayload(new List<uint>() { datapayload });
                                
                // When isChunked is false, which includes every cable DUT, two zero bytes are
                // appended to MsgHdrPld after the header bytes.
                if (!isChunked)
                {
                    ObjFwMsgHdrCfg1.MsgHdrPld.Add(0x00);
                    ObjFwMsgHdrCfg1.MsgHdrPld.Add(0x00);
                }
                // The request frame is added before the timestamp frame, so the group keeps the
                // request first.
                ObjFwMsgGrp.msgList.Add(ObjFwMsgHdrCfg1);
              
                /* Get Timestamp data bytes */
                FwMsgCfg ObjFwMsgHdrCfg2 = new FwMsgCfg(false, false, SOP_TYPE.SOPSingle, true);
                // Timer value for the second frame, used as given.
                ObjFwMsgHdrCfg2.TxTimer = 60;
                // Fills m_databuffer_PDC, so this call must come before the AddRange below copies
                // that buffer into the frame's bytes.
                m_ObjConfHelp.m_objPDCtrl.InsertAssertionMessageListTimestamp(1, 1);
                ObjFwMsgHdrCfg2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                ObjFwMsgGrp.msgList.Add(ObjFwMsgHdrCfg2);

                // Re-enables tester communication once both frames are in the group.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion
    }
}
