/*
 * Checks how a cable under test answers an Enter_USB request, once per entry in the supported-mode
 * dictionary, using the port A capture. Validate walks the mode entries and hands each index to
 * ValidateFWConfig. ValidateFWConfig cuts the captured AMS list and message list down to that
 * condition's start and stop positions, then runs the checks. The SOP' Discover_Identity exchange
 * is read first; for a passive cable, its VDO decides whether the SOP'' Enter_USB check must also
 * run. The SOP' Enter_USB response is judged next, and the SOP'' one only when that flag is set.
 * PreConfigure must run before Validate, because validation reads VIF-derived values from the
 * USB4_Helper field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using SelvaDex;
using AppFrameWork;
using NorveVo.AMS_validation;

namespace USB_PDModule.USBPD_Rev2.USB4.Cable
{
    class TEST_PD_USB4_CBL_1_Enter_USB_Message_response_of_cable_UUT_Valid_Mode : USBPD_2_TestCase
    {
        /// <summary>
        /// Test sequence and register levels
        /// </summary>
        //Test Criteria
        USB4_Helper uSB4_Helper;

        //Test properties
        public override SupportedPDMode m_SupportedPDVersion
        {
            get;
            set;
        }

        #region Constructor
        /// <summary>
        /// Fixes the test to PD3 and builds one USB4_Helper from the same tstrUtil and valHelper
        /// objects given to the base constructor.
        /// </summary>
        public TEST_PD_USB4_CBL_1_Enter_USB_Message_response_of_cable_UUT_Valid_Mode(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Enter_USB exists only in PD3, as the child result labels ("PD3 Mode") say.
            m_SupportedPDVersion = SupportedPDMode.PD3;
            // The firmware-implementation flag is read from the host once, when the test is
            // constructed.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
            uSB4_Helper = new USB4_Helper(tstrUtil, valHelper);
        }
        #endregion
        #region  Overridden Methods

        /// <summary>
        /// This function will combined with after message group function-
        /// only for use case of test case to finding message seq & constructing message sequence
        /// </summary>
        /// <returns></returns>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool functionReturnStatus = false;
            try
            {
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return functionReturnStatus;
        }
        public override bool PreConfigure()
        {
            bool functionReturnStatus = false;
            try
            {
                // VIF data is read before the base pre-configuration, and Enter_USB_Supported and
                // ProdType are read from this helper later in ValidateFWConfig. If ReadVIFData
                // throws, base.PreConfigure never runs and false is returned.
                uSB4_Helper.ReadVIFData();
                functionReturnStatus = base.PreConfigure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return functionReturnStatus;
        }
        public override bool Configure()
        {
            bool functionReturnStatus = false;
            try
            {
                // Any exception from the base configuration is logged and turned into a false
                // return.
                functionReturnStatus = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

            return functionReturnStatus;
        }

        /// <summary>
        /// This function is used to only declare the message/element stuff - use base class structure by 
        /// using the predefined methods
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            PDTestResult functionReturnStatus = new PDTestResult("Verify Cable UUT response for Enter_USB PD Message", "");
            try
            {

                // The base validation result is not kept; only the per-condition results built
                // below are returned.
                base.Validate();
                //PD revision specific handling
                Dictionary<int, PDModeDetails> DictPDModeIndex = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;

                // Mode entries are looked up by index 0 to Count-1, so the dictionary keys must
                // run from 0 without gaps. A missing key throws, the catch logs it, and the
                // results added so far are still returned.
                for (int strmItemIndex = 0; strmItemIndex < DictPDModeIndex.Count; strmItemIndex++)
                {
                    PDTestResult iterationResult = new PDTestResult("PD3 Mode", "");
                    // The "PD3 Mode" label given to the constructor is replaced here by the
                    // entry's test-condition name.
                    iterationResult.TestName = DictPDModeIndex[strmItemIndex].TestConditionName;
                    // ValidateFWConfig adds its child results into iterationResult before the
                    // iteration is attached to the parent.
                    ValidateFWConfig(iterationResult, strmItemIndex);
                    functionReturnStatus.AddTest(iterationResult);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return functionReturnStatus;
        }

        public void ValidateFWConfig(PDTestResult valTestResult, int testCondition)
        {
            try
            {
                // Both lists come from port A: the AMS list feeds the sequence searches, and the
                // total message list is the raw capture used for message lookups.
                List<AtomicMessageSequence> ObjLstStreamerAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<PDMessage> capture_msg_Ale = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                //PD revision specific handling
                int iSPAmsList = -1;
                int iStAmsList = -1;
                // Start and stop positions for this condition are computed into the AMS list here
                // and into the message list on the next call. CurrentIterationDetails bundles all
                // four, so every later search receives this condition's window.
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(testCondition, out iSPAmsList, out iStAmsList, ObjLstStreamerAMS);

                //PD Positions
                int stPdStmIndx, spPdStmIndx;
                m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(testCondition, out stPdStmIndx, out spPdStmIndx, capture_msg_Ale);

                //Base case Handling
                CurrentIterationDetails objCurrentIterationDetail = new CurrentIterationDetails
                                                                        (capture_msg_Ale,
                                                                        stPdStmIndx,
                                                                        spPdStmIndx,
                                                                        ObjLstStreamerAMS,
                                                                        iSPAmsList,
                                                                        iStAmsList);

                //PD version specific handling
                PDTestResult sopCommResult = new PDTestResult($"{SOP_TYPE.SOP_P.DeclaredName()} : {MsgType.Enter_USB.DeclaredName()} PD Message response check", "TEST.PD. USB4.CBL.1#1");
                // Two results are built: check #1 for the SOP' Enter_USB response and check #4 for
                // SOP''. The S1 Discover_Identity outcome below is written into the #4 result,
                // which S4 may then overwrite.
                PDTestResult sopCommPrmResult = new PDTestResult($"{SOP_TYPE.SOP_PP.DeclaredName()} : {MsgType.Enter_USB.DeclaredName()} PD Message response check", "TEST.PD. USB4.CBL.1#4");

                // When the VIF does not report Enter_USB support as Enabled, an ignore entry is
                // registered. It ties the ENTER_USB_NOT_SUPPORTED_BY_CABLE2 common check to the
                // ENTER_USB_by_CBL2 AMS and an Enter_USB RESPONDER_NAK.
                if (uSB4_Helper.Enter_USB_Supported != Status.Enabled)
                {
                    ComValIgnMod newIgnMod = new ComValIgnMod(
                        index: -1,
                        isAMS: true, //NOTE: By default is set as 'true'. Change it to 'false' if the case being true requires that all the messages be received and not just any
                        commonCheck: CommonValTypeEn.ENTER_USB_NOT_SUPPORTED_BY_CABLE2,
                        ignElements: null,
                        skipAMS: AMSName.ENTER_USB_by_CBL2,
                        skipMsg: MsgType.Unknown,
                        vdmCmd: VDM_CMD.Enter_USB,
                        vdmCmdTy: VDM_CMD_Type.RESPONDER_NAK
                        );
                    m_ObjPD2Helper.IgnoreList.Add(newIgnMod);
                }

                // Set only when a passive cable's VDO reports the USB-PD logic-connection
                // attribute as 1. It makes a missing SOP' Enter_USB response a failure and turns
                // on the SOP'' check in S4.
                bool skipEntryCheck = false;
                #region S1. Verify_SOP_P_Discover_Id_Enter_USB_Command
                // Searches the condition's AMS window for a SOP' Discover_ID sequence with
                // ValidateResult off and no stop on failure; the sequence found only drives the
                // checks below.
                GetDesiredAMS_Param objAMSParam1 = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList, objCurrentIterationDetail.iSPAmsList, AMSName.Discover_ID, SOP_TYPE.SOP_P, ValidateResult: false, getFailed: false, iStopProcess: false);

                AtomicMessageSequence ObjAMS_SOP = m_ObjPD2Helper.GetDesiredAMS(objAMSParam1, true, 0, AMSStatus.None, false, true, AMSStatus_Secondary.Any);
                if (ObjAMS_SOP != null)
                {
                    // At least two elements are needed. Element 0 is the tester's request, and its
                    // obtained message index locates it in the capture; a negative index means it
                    // was not matched and gives Incomplete.
                    if (ObjAMS_SOP.ExpAMS.AmsElement.Count > 1)
                    {
                        int iEleIndex1 = ObjAMS_SOP.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        if (iEleIndex1 >= 0)
                        {
                            PDMessage ObjActPDMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(iEleIndex1);

                            // Element 0 must be a tester-sent VDM initiator; otherwise #4 is
                            // Incomplete, because the tester side of the exchange cannot be
                            // confirmed.
                            if (ObjActPDMsg != null && ObjActPDMsg.IsTesterMsg)
                            {
                                if (ObjActPDMsg.msgType == MsgType.VDM_Response && ObjActPDMsg.vdmCmdType == VDM_CMD_Type.INITIATOR)
                                {
                                    var retStatus = false;
                                    // Finds the cable's reply to Discover_Identity in the same
                                    // window with validation on. retStatus is passed by ref and
                                    // later handed to HandleBusyCountFailure together with the
                                    // reply.
                                    PDMessage ObjCableVDOMsg = m_ObjPD2Helper.ValidateDiscoverID_nBusyCount(
                                                                    objCurrentIterationDetail.msgList,
                                                                    objCurrentIterationDetail.iStAmsList,
                                                                    objCurrentIterationDetail.iSPAmsList,
                                                                    AMSName.Discover_ID,
                                                                    SOP_TYPE.SOP_P,
                                                                    ValidateResult: true,
                                                                    false,
                                                                    ref retStatus);
                                    if (ObjCableVDOMsg != null)
                                    {
                                        if (ObjCableVDOMsg.msgType == MsgType.VDM_Response && ObjCableVDOMsg.vdmCmdType == VDM_CMD_Type.RESPONDER_ACK)
                                        {
                                            if (uSB4_Helper.ProdType == VDM_PRODUCT_Type_Cable.PASSIVE_CABLE)
                                            {
                                                // The passive-cable VDO is taken from PdoList index
                                                // 4, so the list needs at least five entries; with
                                                // four or fewer, #4 fails.
                                                if (ObjCableVDOMsg.PdoList.Count > 4)
                                                {
                                                    PDOData casbleVdo = ObjCableVDOMsg.PdoList[4];
                                                    PDOElement ObjNOFUSBPDPElement = casbleVdo.GetPDOElement(PDOEnum.LogicConn_AttribNo_USBPD, "USB-PD");
                                                    // Example: a ParamValue of 1 sets skipEntryCheck and
                                                    // leaves #4 to S4. Any other value, say 0, passes #4
                                                    // now and puts that value in the description.
                                                    if (ObjNOFUSBPDPElement.ParamValue == 1)
                                                    {
                                                        skipEntryCheck = true;
                                                    }
                                                    else
                                                    {
                                                        sopCommPrmResult.UpdateTestResult(TestResult.Pass);
                                                        sopCommPrmResult.UpdateTestDesc($"[{sopCommPrmResult.TestResult.DeclaredName()}]: {PDOEnum.LogicConn_AttribNo_USBPD.DeclaredName()} value is {ObjNOFUSBPDPElement.ParamValue}");
                                                    }

                                                }
                                                else
                                                {
                                                    sopCommPrmResult.UpdateTestResult(TestResult.Fail);
                                                    sopCommPrmResult.UpdateTestDesc($"[{sopCommPrmResult.TestResult.DeclaredName()}]: No {uSB4_Helper.ProdType?.DeclaredName()} VDO found. Check the capture and confirm the failure");
                                                }
                                            }
                                            else
                                            {
                                                // A product type other than passive cable passes #4
                                                // without reading any VDO.
                                                sopCommPrmResult.UpdateTestResult(TestResult.Pass);
                                                sopCommPrmResult.UpdateTestDesc($"[{sopCommPrmResult.TestResult.DeclaredName()}]: UUT is {uSB4_Helper.ProdType?.DeclaredName()}");
                                            }
                                        }
                                        else
                                        {
                                            // A reply that is not an ACK, such as RESPONDER_NAK,
                                            // fails #4, and the description names both the reply's
                                            // and the request's command types.
                                            sopCommPrmResult.UpdateTestResult(TestResult.Fail);
                                            sopCommPrmResult.UpdateTestDesc($"[{sopCommPrmResult.TestResult.DeclaredName()}]: UUT respond {MsgType.VDM_Response.DeclaredName()}-{ObjCableVDOMsg.vdmCmdType.DeclaredName()} to {MsgType.VDM_Response.DeclaredName()}-{ObjActPDMsg.vdmCmdType.DeclaredName()} PD Message");
                                        }
                                    }
                                    else
                                    {
                                        // With no reply, only the description is written in this
                                        // branch; the result value is not set here.
                                        sopCommPrmResult.UpdateTestDesc($"UUT failed to respond {MsgType.VDM_Response.DeclaredName()}-{ObjActPDMsg.vdmCmdType.DeclaredName()} PD Message");
                                    }

                                    // Runs for every reply outcome in this branch, including a
                                    // null reply.
                                    m_ObjPD2Helper.HandleBusyCountFailure(retStatus, sopCommPrmResult, ObjCableVDOMsg);
                                }
                                else
                                {
                                    sopCommPrmResult.UpdateTestDesc($"Check the Tester initiated PD Message and confirm the failure");
                                    sopCommPrmResult.UpdateTestResult(TestResult.Incomplete);
                                }
                            }
                            else
                            {
                                sopCommPrmResult.UpdateTestDesc($"Check the Tester initiated PD Message and confirm the failure");
                                sopCommPrmResult.UpdateTestResult(TestResult.Incomplete);
                            }

                        }
                        else
                        {
                            sopCommPrmResult.UpdateTestDesc($"Check the Tester initiated PD Message and confirm the failure");
                            sopCommPrmResult.UpdateTestResult(TestResult.Incomplete);
                        }
                    }
                    else
                    {
                        sopCommPrmResult.UpdateTestDesc($"UUT failed to respond {MsgType.VDM_Response.DeclaredName()}-{VDM_CMD_Type.INITIATOR.DeclaredName()} PD Message");
                        sopCommPrmResult.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    // No SOP' Discover_ID sequence was found in the window, so the tester's
                    // request cannot be confirmed and #4 is Incomplete.
                    sopCommPrmResult.UpdateTestDesc($"Check the Tester initiated PD Message and confirm the failure");
                    sopCommPrmResult.UpdateTestResult(TestResult.Incomplete);
                }
                #endregion

                // Check #1 searches for the Enter_USB exchange recorded under the
                // PD_UFP_EntryVDOResponse_PD3 sequence name.
                int checkID = 1;
                int actualMsgIndex = 0;
                int NoOfTryNAK = 0;
                AtomicMessageSequence amsData = m_ObjPD2Helper.FindAMSForCheckID(valTestResult, checkID, objCurrentIterationDetail, out actualMsgIndex, out NoOfTryNAK, amsName: AMSName.PD_UFP_EntryVDOResponse_PD3);

                if (amsData != null)
                {
                    if (amsData.ExpAMS != null)
                    {
                        // More than one element runs the full SOP' valid-case check; with one or
                        // fewer, the outcome depends on skipEntryCheck. Example: skipEntryCheck
                        // true with a single element fails #1, while skipEntryCheck false with a
                        // single element passes #1 as an ignored request.
                        if (amsData.ExpAMS.AmsElement.Count > 1)
                        {
                            uSB4_Helper.ValidateEnterUSB_ValidCase(objCurrentIterationDetail.msgList, amsData, sopCommResult, checkID, SOP_TYPE.SOP_P, false);
                        }
                        else if (skipEntryCheck)
                        {
                            sopCommResult.UpdateTestResult(TestResult.Fail);
                            sopCommResult.UpdateTestDesc($"[{sopCommResult.TestResult.DeclaredName()}]:UUT failed to respond {MsgType.Enter_USB.DeclaredName()} PD Message");
                        }
                        else
                        {
                            sopCommResult.UpdateTestResult(TestResult.Pass);
                            sopCommResult.UpdateTestDesc($"[{sopCommResult.TestResult.DeclaredName()}]:UUT ignored to respond {MsgType.Enter_USB.DeclaredName()} PD Message");
                        }
                    }
                    else
                    {
                        // A null expected sequence, like no sequence at all, marks #1 Incomplete
                        // and puts the failure on the tester side.
                        sopCommResult.UpdateTestResult(TestResult.Incomplete);
                        sopCommResult.UpdateTestDesc($"[{sopCommResult.TestResult.DeclaredName()}]:Tester failed to initiate {MsgType.Enter_USB.DeclaredName()} PD Message");
                    }
                }
                else
                {
                    sopCommResult.UpdateTestResult(TestResult.Incomplete);
                    sopCommResult.UpdateTestDesc($"[{sopCommResult.TestResult.DeclaredName()}]:Tester failed to initiate {MsgType.Enter_USB.DeclaredName()} PD Message");
                }

                #region S4.Verify_SOP_P_P_Discover_Id_Enter_USB_Command
                // S4 reuses amsData and the out variables. It runs only when skipEntryCheck was
                // set in S1; otherwise #4 keeps the S1 outcome.
                checkID = 4;

                if (skipEntryCheck)
                {
                    amsData = m_ObjPD2Helper.FindAMSForCheckID(valTestResult, checkID, objCurrentIterationDetail, out actualMsgIndex, out NoOfTryNAK, amsName: AMSName.PD_UFP_EntryVDOResponse_PD3);
                    if (amsData != null)
                    {
                        if (amsData.ExpAMS != null)
                        {
                            // Unlike check #1, there is no ignored-request pass here: one element
                            // or fewer fails #4.
                            if (amsData.ExpAMS.AmsElement.Count > 1)
                            {
                                uSB4_Helper.ValidateEnterUSB_ValidCase(objCurrentIterationDetail.msgList, amsData, sopCommPrmResult, checkID, SOP_TYPE.SOP_PP, false);
                            }
                            else
                            {
                                sopCommPrmResult.UpdateTestResult(TestResult.Fail);
                                sopCommPrmResult.UpdateTestDesc($"[{sopCommPrmResult.TestResult.DeclaredName()}]:UUT failed to respond {MsgType.Enter_USB.DeclaredName()} PD Message");
                            }
                        }
                        else
                        {
                            sopCommPrmResult.UpdateTestResult(TestResult.Incomplete);
                            sopCommPrmResult.UpdateTestDesc($"[{sopCommPrmResult.TestResult.DeclaredName()}]:Tester failed to initiate {MsgType.Enter_USB.DeclaredName()} PD Message");
                        }

                    }
                    else
                    {
                        sopCommPrmResult.UpdateTestResult(TestResult.Incomplete);
                        sopCommPrmResult.UpdateTestDesc($"[{sopCommPrmResult.TestResult.DeclaredName()}]:Tester failed to initiate {MsgType.Enter_USB.DeclaredName()} PD Message");
                    }
                }
                #endregion
                // Both child results are attached in a fixed order, #1 then #4, after every branch
                // above has set them.
                m_ObjPD2Helper.AddTestResult(valTestResult, sopCommResult);
                m_ObjPD2Helper.AddTestResult(valTestResult, sopCommPrmResult);
            }
            catch (Exception ex)
            {
                // An exception anywhere above skips both AddTestResult calls, so valTestResult is
                // left without either child for this condition.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        #endregion
    }

}
