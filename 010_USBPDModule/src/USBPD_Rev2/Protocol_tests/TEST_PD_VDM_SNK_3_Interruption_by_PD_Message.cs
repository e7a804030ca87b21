/*
 * Runs a USB PD VDM sink test in one of two ways, chosen by the IsFWImple flag that the
 * constructor reads from the host. In the software path, Configure first fills the shared message
 * groups: a DR swap goes before bring-up, and VDMs alternate with packets from the interruption
 * helper. Validate then walks each supported PD mode in the captured trace. For each mode it looks
 * for a Discover ID exchange and then a Discover SVID exchange, and checks that the DUT's reply
 * after the final acknowledge is a Capabilities message. Configure_Mode is a separate builder that
 * returns a message list for any caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using NorveVo.AMS_validation;
using SelvaDex;
using BeltaRex;
using TestCaseHelper;
using NorveVo;


#pragma warning disable IDE0079 // Remove unnecessary suppression
#pragma warning disable MWU1003 // Do not call potentially blocking methods in the Dispatcher thread
#pragma warning restore IDE0079 // Remove unnecessary suppression   

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// Test case for the VDM sink interruption scenario. Its results are grouped per PD mode, with
    /// a Discover ID check and a Discover SVID check in each group.
    /// </summary>
    class TEST_PD_VDM_SNK_3_Interruption_by_PD_Message : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// Fixes the supported version at USB PD 2.0 and captures the firmware-implementation flag
        /// once. Both Configure and Validate branch on that flag later, so it must be set before
        /// either runs.
        /// </summary>
        public TEST_PD_VDM_SNK_3_Interruption_by_PD_Message(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
        : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.USBPD_2_0;
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }



        /// <summary>
        /// Returns false only when an exception escapes. In the firmware path the return value of
        /// base.Configure is discarded and true is returned.
        /// </summary>
        public override bool Configure()
        {
            bool retVal = true;

            try
            {
                if (IsFWImple)
                {
                    retVal = true;
                    base.Configure();

                }
                else
                {
                    // Must run before the tester field is built. It resets m_iDualRolePower to 0,
                    // and the next line reads that field. Its own success result is not checked
                    // here.
                    ConstructAfterPDCMessageGroup();
                    // Passes the dual-role power value just reset to 0 by
                    // ConstructAfterPDCMessageGroup, with zeros in the other two arguments.
                    TesterFields_Validation tempTester = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(tempTester);
                    // Base configuration runs last, after the message groups and the tester field
                    // have been prepared.
                    retVal = base.Configure();

                }

            }
            catch (Exception exp)
            {
                retVal = false;

                // Log Exception Details into the Debug Logger
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }

            return retVal;
        }

        /// <summary>
        /// To Create Message to Send From PD Controller.
        /// </summary>
        /// <returns></returns>
        public List<FwMsgCfg> Configure_Mode(List<uint> SVIDList, SOP_TYPE soptype, int iItrCount = 1, Boolean bConfigurePktInterruption_PD = false, Boolean bPktInterruption_VDM = false, Boolean bEnVDM = true)
        {

            List<FwMsgCfg> msgList = new List<FwMsgCfg>();


            try
            {
                // Tester communication is turned off while the PD controller helper fills its
                // shared buffer. It is turned back on both after the loop and in the catch block,
                // so it is not left off either way.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                FwMsgCfg objDpAltmod = null;
                FwMsgCfg objDpAltModeItrPC = null;
                FwMsgCfg objDpAltModeItrVDM = null;
                FwMsgCfg objDpAltModeVDM = null;
                //--------------Interruption by PD Control message

                objDpAltModeItrPC = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);

                // Each Config_* or Configure_* call overwrites m_databuffer_PDC. The bytes must
                // therefore be copied with AddRange right after each call, before the next call
                // replaces them.
                m_ObjConfHelp.m_objPDCtrl.Config_InterFrameGap_PktInterruption_PD();
                objDpAltModeItrPC.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);


                //--------------Interruption by PD VDM message
                objDpAltModeItrVDM = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);

                // Built once before the loops. The same objDpAltModeItrPC and objDpAltModeItrVDM
                // instances are then added to the list again on every pass, so each list entry for
                // a given kind shares one object.
                m_ObjConfHelp.m_objPDCtrl.Config_InterFrameGap_PktInterruption_VDM(false);
                objDpAltModeItrVDM.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);




                // Produces iItrCount × SVIDList.Count groups. For example, 2 iterations over 3
                // SVIDs with both interruption flags set gives 2 × 3 × 4 = 24 entries. An empty
                // SVID list or a count of 0 returns an empty list.
                for (int iItr = 0; iItr < iItrCount; iItr++)
                {
                    for (int svidIndex = 0; svidIndex < SVIDList.Count; svidIndex++)
                    {
                        //--------------Interruption by PD Control message
                        if (bConfigurePktInterruption_PD)
                        {
                            // The control-message interruption goes in front of this SVID's VDMs
                            // when bConfigurePktInterruption_PD is set.
                            msgList.Add(objDpAltModeItrPC);

                        }


                        //--------------Interruption by PD VDM message
                        if (bPktInterruption_VDM)
                        {
                            // With bPktInterruption_VDM set, each SVID gets the VDM interruption
                            // followed by a freshly built Discover Mode initiation for that SVID.
                            // A new object is needed here because the payload differs per SVID.
                            msgList.Add(objDpAltModeItrVDM);



                            objDpAltModeVDM = new FwMsgCfg(false, false, soptype, true);
                            m_ObjConfHelp.m_objPDCtrl.Configure_DpAltMode_VDM_DISCOV_MODE_INIT(SVIDList[svidIndex], bEnVDM, false);
                            objDpAltModeVDM.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                            msgList.Add(objDpAltModeVDM);
                        }


                        //--------------VDM DISCOV_MODE_RSP--------------------------//
                        objDpAltmod = new FwMsgCfg(true, false, soptype, false);


                        // Uses the same header arguments as the fixed VDMs in
                        // ConstructAfterPDCMessageGroup. Only the payload varies per SVID.
                        objDpAltmod.UpdateHeader(0x104F, 1, 1, false);

                        // Puts the SVID in the upper 16 bits over a fixed low half. For example,
                        // SVID 0xFF01 gives (0xFF01 << 16) | 0x8003 = 0xFF018003. SVID bits above
                        // 16 are shifted out of the 32-bit value.
                        UInt32 finalval = (SVIDList[svidIndex] << 16) | 0x8003u;
                        List<uint> uctemp = new List<uint> { finalval };
                        objDpAltmod.UpdatePayload(uctemp);

                        msgList.Add(objDpAltmod);
                        //-------------------------------------------------------------
                    }
                }
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            catch (Exception exp)
            {
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
                // On any failure the partly built list is dropped, so callers receive an empty
                // list rather than a truncated sequence.
                msgList = new List<FwMsgCfg>();

                // Log Exception Details into the Debug Logger
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }


            return msgList;
        }

        /// <summary>
        /// Software-path check. It finds the amsName sequence in [iStAMS, iSpAMS], then the next
        /// Final_Ack_Rcv sequence after it, then inspects the DUT message recorded as that
        /// sequence's second element. It returns false only when the first sequence is missing, so
        /// the caller can skip the dependent check. The rev parameter is not read.
        /// </summary>
        private Boolean InterruptByPD(int iStAMS, int iSpAMS, PDTestResult objTestCase, AMSName amsName, int occrIndex, PD_Spec_Revision rev, out int previousAMSIndex)
        {
            // Receives the index of the last sequence found. The caller passes it as the start of
            // the next search, so the SVID check begins where the ID check ended.
            previousAMSIndex = 0;

            Boolean retVal = true;

            try
            {


                GetDesiredAMS_Param getDesiredAMS = new GetDesiredAMS_Param(iStAMS, iSpAMS, amsName, SOP_TYPE.SOP, false, false, false);
                // Passing occrIndex selects which occurrence of amsName inside the range is used.
                // Callers here pass 0.
                AtomicMessageSequence objLastAMS = m_ObjPD2Helper.GetDesiredAMS(getDesiredAMS, true, occrIndex);


                if (objLastAMS != null)
                {
                    // PASS is set as soon as the sequence is found. It stays PASS if the
                    // Final_Ack_Rcv sequence has one element or fewer, because no branch below
                    // then changes it.
                    objTestCase.UpdateTestResult(TestResult.PASS);
                    previousAMSIndex = objLastAMS.AmsIndex;

                    // The search starts at the found sequence's index, so only an acknowledge at
                    // or after it is taken.
                    getDesiredAMS = new GetDesiredAMS_Param(objLastAMS.AmsIndex, iSpAMS, AMSName.Final_Ack_Rcv, SOP_TYPE.SOP, false, false, false);

                    AtomicMessageSequence objDiscoverID = m_ObjPD2Helper.GetDesiredAMS(getDesiredAMS, true, 0);

                    if (objDiscoverID != null)
                    {
                        previousAMSIndex = objDiscoverID.AmsIndex;
                        if (objDiscoverID.ExpAMS.AmsElement.Count > 1)
                        {
                            // Element [1] is expected to hold the DUT's reply, and
                            // ObtainedPDMsgIndex points into the Port A message list.
                            int index = objDiscoverID.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;

                            // Index 0 and any index past the end of the list are treated as no
                            // reply, so the check FAILs instead of indexing out of range.
                            if (index > 0 && index < m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count)
                            {
                                PDMessage objMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index];

                                if (objMsg.msgType == MsgType.CAPABILITIES)
                                {
                                    objTestCase.UpdateTestResult(TestResult.PASS);
                                    objTestCase.UpdateTestDesc("DUT responded with Sink Capabilities message for the Tester initiated Get_Sink_Capabilities");
                                }
                                else
                                {
                                    objTestCase.UpdateTestResult(TestResult.FAIL);
                                    objTestCase.UpdateTestDesc("DUT not responded with Sink Capabilities message for the Tester initiated Get_Sink_Capabilities");
                                }

                            }
                            else
                            {
                                objTestCase.UpdateTestResult(TestResult.FAIL);
                                objTestCase.UpdateTestDesc("DUT not responded with Sink Capabilities message for the Tester initiated Get_Sink_Capabilities");
                            }
                        }
                    }
                    else
                    {
                        // With no Final_Ack_Rcv after the sequence, the description reports the
                        // packet number of the first element of the sequence found earlier.
                        objTestCase.UpdateTestResult(TestResult.FAIL);
                        objTestCase.UpdateTestDesc(string.Format("UUT responded for VDM Message instead of Get_Sink_cap message.Response Packet #{0}", objLastAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex));
                    }
                }
                else
                {
                    // INCOMPLETE rather than FAIL, because the tester never produced the expected
                    // sequence, so the DUT could not be judged.
                    objTestCase.UpdateTestResult(TestResult.INCOMPLETE);
                    objTestCase.UpdateTestDesc("Tester failed to initiated the Discover ID message");
                    retVal = false;
                }
            }
            catch (Exception exp)
            {
                // Log Exception Details into the Debug Logger
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "InterruptByPD -->>" + exp, DebLogIdentifier.DebLogDefault);
            }
            // Exceptions are logged and do not change retVal, so the caller still sees the value
            // it had when the exception was thrown.
            return retVal;
        }


        /// <summary>
        /// Called only in the firmware path, before base.Validate. It registers step ID "1" as the
        /// step condition for each supported PD mode key.
        /// </summary>
        public void PreVal()
        {
            try
            {
                foreach (KeyValuePair<int, PDModeDetails> iteredPDMODE in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(iteredPDMODE.Key, new PDMStepID("1"));
                }
            }
            catch (Exception exc)
            {
                // Log Exception Details into the Debug Logger
                PDValidationHelper.LogExceptionIntoDebugLogger(exc);
            }
        }

        /// <summary>
        /// Result order in the firmware path is PreVal, then base.Validate, then the assertion
        /// check, then the per-mode checks.
        /// </summary>
        public override PDTestResult Validate()
        {

            PDTestResult RetVal = new PDTestResult(TestCaseHelper.TestValidationPriority.High);

            try
            {
                if (IsFWImple) PreVal();

                base.Validate();
                // When Check_PC_CP_Assertion returns true, validation stops and RetVal is returned
                // with whatever that check wrote into it, without any per-mode results.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(RetVal))
                {
                    return RetVal;
                }
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(RetVal);
                }
                else
                {
                    ValidationChanges_SoftwareConfig(RetVal);
                }



            }
            catch (Exception exp)
            {
                // Log Exception Details into the Debug Logger
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }

            return RetVal;
        }

        /// <summary>
        /// Firmware-path validation. Each supported PD mode is handled with InterruptByPDFWConfig.
        /// Any revision other than PD_Rev2 takes the PD3 branch.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(PDTestResult retVal)
        {
            try
            {
                // These six results are created once, before the loop. Every mode of the same
                // revision branch updates and re-adds these same instances instead of getting
                // fresh ones.
                PDTestResult PD3Result = new PDTestResult("PD3 Mode", string.Empty);
                PDTestResult DiscoverIDResult_PD3 = new PDTestResult("Discover ID Check", "TEST.PD.VDM.SNK.3#1");
                PDTestResult DiscoverSVIDResult_PD3 = new PDTestResult("Discover SVID Check", "TEST.PD.VDM.SNK.3#2");

                PDTestResult PD2Result = new PDTestResult("PD2 Mode", string.Empty);
                PDTestResult DiscoverIDResult_PD2 = new PDTestResult("Discover ID Check", "TEST.PD.VDM.SNK.3#1");
                PDTestResult DiscoverSVIDResult_PD2 = new PDTestResult("Discover SVID Check", "TEST.PD.VDM.SNK.3#2");

                SOP_TYPE soptype = SOP_TYPE.SOP;
                if (ModuleHelper.DUTType == USBPDDeviceType.Cable)
                    soptype = SOP_TYPE.SOP1;
                else
                    soptype = SOP_TYPE.SOP;

                List<AtomicMessageSequence> LstMessages = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<KeyValuePair<int, PDModeDetails>> LstPDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                int iStAmsList = 0;
                int iSpAmsList = 0;
                PD_Spec_Revision rev = PD_Spec_Revision.UNDEFINED;

                // For mode i, the loop derives both the AMS index range and the raw message index
                // range of the capture. Both ranges go into CurrentIterationDetails so that
                // InterruptByPDFWConfig searches only this mode's part of the trace.
                for (int i = 0; i < LstPDModes.Count; i++)
                {
                    iStAmsList = -1;
                    iSpAmsList = -1;

                    rev = LstPDModes[i].Value.rev;

                    //Find Pair 1
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAmsList, out iSpAmsList, LstMessages);

                    //Packet Index of the source asserted message
                    List<PDMessage> lstMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int iStMsgInd, iSpMsgInd;
                    // Finds the start and stop packet indices in the full Port A message list for
                    // mode i. These bound the messages the checks may look at.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out iStMsgInd, out iSpMsgInd, lstMsg);

                    CurrentIterationDetails instCurrentIterDetails = new CurrentIterationDetails(lstMsg, iStMsgInd, iSpMsgInd, LstMessages, iStAmsList, iSpAmsList);
                    int expCheckID = 1;
                    // expCheckID starts at 1 (Discover ID) for each mode and becomes 2 (Discover
                    // SVID) only after the first check succeeds.
                    if (rev != PD_Spec_Revision.PD_Rev2)
                    {
                        PD3Result.TestName = LstPDModes[i].Value.TestConditionName;

                        Boolean valRetVal = false;
                        // Takes the start index back from CurrentIterationDetails, which holds the
                        // value GetAMSStSpInd produced.
                        iStAmsList = instCurrentIterDetails.iStAmsList;
                        int iAMSIndex;

                        valRetVal = InterruptByPDFWConfig(iStAmsList, DiscoverIDResult_PD3, out iAMSIndex, instCurrentIterDetails, expCheckID, retVal);
                        PD3Result.AddTest(DiscoverIDResult_PD3);

                        // The SVID check runs only when the Discover ID sequence was found.
                        // Otherwise it inherits the ID check's result, which is INCOMPLETE in that
                        // case, so the report shows why it was not run.
                        if (valRetVal)
                        {
                            expCheckID = 2;
                            valRetVal = InterruptByPDFWConfig(iAMSIndex, DiscoverSVIDResult_PD3, out iAMSIndex, instCurrentIterDetails, expCheckID, retVal);
                            PD3Result.AddTest(DiscoverSVIDResult_PD3);
                        }
                        else
                        {
                            DiscoverSVIDResult_PD3.UpdateTestResult(DiscoverIDResult_PD3.TestResult);
                            PD3Result.AddTest(DiscoverSVIDResult_PD3);
                        }

                        retVal.AddTest(PD3Result);

                    }
                    else
                    {
                        // Unlike the PD3 branch, the PD2 branch also renames the Discover ID
                        // result after the mode's test condition.
                        PD2Result.TestName = LstPDModes[i].Value.TestConditionName;

                        Boolean valRetVal = false;
                        DiscoverIDResult_PD2.TestName = LstPDModes[i].Value.TestConditionName;
                        int iAMSIndex;

                        valRetVal = InterruptByPDFWConfig(iStAmsList, DiscoverIDResult_PD2, out iAMSIndex, instCurrentIterDetails, expCheckID, retVal);
                        PD2Result.AddTest(DiscoverIDResult_PD2);


                        if (valRetVal)
                        {
                            expCheckID = 2;
                            valRetVal = InterruptByPDFWConfig(iAMSIndex, DiscoverSVIDResult_PD2, out iAMSIndex, instCurrentIterDetails, expCheckID, retVal);
                            PD2Result.AddTest(DiscoverSVIDResult_PD2);
                        }
                        else
                        {
                            DiscoverSVIDResult_PD2.UpdateTestResult(DiscoverIDResult_PD2.TestResult);
                            PD2Result.AddTest(DiscoverSVIDResult_PD2);
                        }

                        retVal.AddTest(PD2Result);
                    }
                }


            }
            catch (Exception exp)
            {
                // Log Exception Details into the Debug Logger
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
        }

        /// <summary>
        /// Firmware-path counterpart of InterruptByPD. The first sequence is located by
        /// FindAMSForCheckID using the check ID and AMSName.VDM_Response, instead of by a start
        /// index. The DUT reply is read from the message list of the current iteration instead of
        /// the full Port A list. iStAMS is not read.
        /// </summary>
        private Boolean InterruptByPDFWConfig(int iStAMS, PDTestResult objTestCase, out int previousAMSIndex,
         CurrentIterationDetails objCurentIterationDetail, int expCheckID, PDTestResult ObjTestResult)
        {
            //Find AMS for DISCOV_ID request
            //Find AMS for Discover_Std_SVID

            previousAMSIndex = 0;

            Boolean retVal = true;

            try
            {
                // The upper bound of the Final_Ack_Rcv search comes from the iteration details,
                // not from a parameter.
                int iSpAMS = objCurentIterationDetail.iSPAmsList;
                List<PDMessage> deviceMsg = objCurentIterationDetail.msgList;
                int iCheckID = expCheckID;//1-Discover ID;2-Discover SVID

                int iSt;
                int iSp;
                // ObjTestResult is the overall result, handed to the helper together with the
                // check ID. iSt and iSp are out values that are not used afterwards.
                AtomicMessageSequence objLastAMS = m_ObjPD2Helper.FindAMSForCheckID(ObjTestResult, iCheckID, objCurentIterationDetail
                    , out iSt, out iSp, AMSName.VDM_Response);


                if (objLastAMS != null)
                {
                    objTestCase.UpdateTestResult(TestResult.PASS);
                    previousAMSIndex = objLastAMS.AmsIndex;

                    GetDesiredAMS_Param getDesiredAMS = new GetDesiredAMS_Param(objLastAMS.AmsIndex, iSpAMS,
                    AMSName.Final_Ack_Rcv, SOP_TYPE.SOP, false, false, false);

                    // Passes AMSStatus.default_ams and false as extra arguments that InterruptByPD
                    // does not pass. Otherwise the search is the same: from the found sequence up
                    // to iSpAMS.
                    AtomicMessageSequence objDiscoverID = m_ObjPD2Helper.GetDesiredAMS(getDesiredAMS, true, 0, AMSStatus.default_ams, false);

                    if (objDiscoverID != null)
                    {
                        previousAMSIndex = objDiscoverID.AmsIndex;
                        if (objDiscoverID.ExpAMS.AmsElement.Count > 1)
                        {
                            int index = objDiscoverID.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;

                            // The index is checked against the iteration's message list. 0 and
                            // out-of-range values are reported as FAIL.
                            if (index > 0 && index < deviceMsg.Count)
                            {
                                PDMessage objMsg = deviceMsg[index];

                                if (objMsg.msgType == MsgType.CAPABILITIES)
                                {
                                    objTestCase.UpdateTestResult(TestResult.PASS);
                                    objTestCase.UpdateTestDesc("DUT responded with Sink Capabilities message for the Tester initiated Get_Sink_Capabilities");
                                }
                                else
                                {
                                    objTestCase.UpdateTestResult(TestResult.FAIL);
                                    objTestCase.UpdateTestDesc("DUT not responded with Sink Capabilities message for the Tester initiated Get_Sink_Capabilities");

                                }

                            }
                            else
                            {
                                objTestCase.UpdateTestResult(TestResult.FAIL);
                                objTestCase.UpdateTestDesc("DUT not responded with Sink Capabilities message for the Tester initiated Get_Sink_Capabilities");
                            }
                        }
                    }
                    else
                    {
                        objTestCase.UpdateTestResult(TestResult.FAIL);
                        objTestCase.UpdateTestDesc(string.Format("UUT responded for VDM Message instead of Get_Sink_cap message.Response Packet #{0}", objLastAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex));
                    }
                }
                else
                {
                    // As in InterruptByPD, a missing first sequence gives INCOMPLETE and false,
                    // and the caller then copies this result to the SVID check.
                    objTestCase.UpdateTestResult(TestResult.INCOMPLETE);
                    objTestCase.UpdateTestDesc("Tester failed to initiated the Discover ID message");
                    retVal = false;
                }
            }
            catch (Exception exp)
            {
                // Log Exception Details into the Debug Logger
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "InterruptByPD -->>" + exp, DebLogIdentifier.DebLogDefault);


            }
            return retVal;
        }
        /// <summary>
        /// Software-path validation. Only PD_Rev3 takes the PD3 branch, and every other revision
        /// uses the PD2 results. Each mode gets its own group result, but the per-check results are
        /// shared across modes of the same revision.
        /// </summary>
        private void ValidationChanges_SoftwareConfig(PDTestResult retVal)
        {
            try
            {
                List<PDMessage> msgs = m_ObjConfHelp.StrmServ.GetCCLineMsg;

                PDTestResult DiscoverIDResult_PD3 = new PDTestResult("Discover ID Check", "TEST.PD.VDM.SNK.3#1");
                PDTestResult DiscoverSVIDResult_PD3 = new PDTestResult("Discover SVID Check", "TEST.PD.VDM.SNK.3#2");

                PDTestResult DiscoverIDResult_PD2 = new PDTestResult("Discover ID Check", "TEST.PD.VDM.SNK.3#1");
                PDTestResult DiscoverSVIDResult_PD2 = new PDTestResult("Discover SVID Check", "TEST.PD.VDM.SNK.3#2");

                SOP_TYPE soptype = SOP_TYPE.SOP;
                if (ModuleHelper.DUTType == USBPDDeviceType.Cable)
                    soptype = SOP_TYPE.SOP1;
                else
                    soptype = SOP_TYPE.SOP;

                // The AMS list is indexed by the start/stop values GetAMSStSpInd returns for each
                // mode.
                List<AtomicMessageSequence> LstMessages = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<KeyValuePair<int, PDModeDetails>> LstPDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                int iStAmsList = 0;
                int iSpAmsList = 0;
                PD_Spec_Revision rev = PD_Spec_Revision.UNDEFINED;

                for (int i = 0; i < LstPDModes.Count; i++)
                {
                    // Created inside the loop, so each mode's group is separate even though the
                    // check results it holds are shared.
                    PDTestResult objPDtstResult = new PDTestResult(TestValidationPriority.High);
                    objPDtstResult.TestName = LstPDModes[i].Value.TestConditionName;

                    iStAmsList = -1;
                    iSpAmsList = -1;

                    rev = LstPDModes[i].Value.rev;

                    //Find Pair 1
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAmsList, out iSpAmsList, LstMessages);
                    // The branches differ only in which pair of result objects they fill. The two
                    // InterruptByPD calls and their order are the same in both.
                    if (rev == PD_Spec_Revision.PD_Rev3)
                    {
                        Boolean valRetVal = false;
                        int iPreviousAMS = 0;


                        // The search looks for the first Initiator_Discovery_ID sequence in this
                        // mode's range. iPreviousAMS then marks where the ID exchange ended.
                        valRetVal = InterruptByPD(iStAmsList, iSpAmsList, DiscoverIDResult_PD3, AMSName.Initiator_Discovery_ID, 0, rev, out iPreviousAMS);
                        objPDtstResult.AddTest(DiscoverIDResult_PD3);

                        if (valRetVal)
                        {


                            // The SVID search starts at iPreviousAMS, so a Disc_Std_SID_resp
                            // sequence that came before the Discover ID exchange is not matched.
                            valRetVal = InterruptByPD(iPreviousAMS, iSpAmsList, DiscoverSVIDResult_PD3, AMSName.Disc_Std_SID_resp, 0, rev, out iPreviousAMS);
                            objPDtstResult.AddTest(DiscoverSVIDResult_PD3);
                        }
                        else
                        {
                            // The ID check failed to find its sequence, so the SVID check copies
                            // its result instead of searching.
                            DiscoverSVIDResult_PD3.UpdateTestResult(DiscoverIDResult_PD3.TestResult);
                            objPDtstResult.AddTest(DiscoverSVIDResult_PD3);
                        }
                        retVal.AddTest(objPDtstResult);


                    }
                    else
                    {
                        Boolean valRetVal = false;
                        int iPreviousAMS = 0;

                        // Same chain as the PD3 branch, writing into the PD2 result objects.
                        valRetVal = InterruptByPD(iStAmsList, iSpAmsList, DiscoverIDResult_PD2, AMSName.Initiator_Discovery_ID, 0, rev, out iPreviousAMS);
                        objPDtstResult.AddTest(DiscoverIDResult_PD2);


                        if (valRetVal)
                        {
                            valRetVal = InterruptByPD(iPreviousAMS, iSpAmsList, DiscoverSVIDResult_PD2, AMSName.Disc_Std_SID_resp, 0, rev, out iPreviousAMS);
                            objPDtstResult.AddTest(DiscoverSVIDResult_PD2);
                        }
                        else
                        {
                            DiscoverSVIDResult_PD2.UpdateTestResult(DiscoverIDResult_PD2.TestResult);
                            objPDtstResult.AddTest(DiscoverSVIDResult_PD2);
                        }


                        retVal.AddTest(objPDtstResult);

                    }
                }


            }
            catch (Exception exp)
            {
                // Log Exception Details into the Debug Logger
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
        }
        /// <summary>
        /// Appends messages to the shared before-bring-up and after-PDC groups of m_ObjConfHelp
        /// rather than replacing them. Calling it twice adds the messages twice. Tester
        /// communication is off while m_databuffer_PDC is filled.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool retVal = true;

            try
            {
                // Configure reads this field right after this method returns, to build the tester
                // field.
                m_ObjConfHelp.m_iDualRolePower = 0;
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

                FwMsgGrp afterPDCMsgGrp = m_ObjConfHelp.MessageGroup_AfterPDC;

                FwMsgGrp beforeBUMsgGrp = m_ObjConfHelp.MessageGroup_Before_BU;


                //To Start the MessageLine.
                FwMsgCfg objDRSwap = new FwMsgCfg(false, true, SOP_TYPE.SOP, true);
                // This DR swap entry has a TxTimer of 5, while every after-PDC entry uses 500 for
                // both TxTimer and RxExpTimer.
                objDRSwap.TxTimer = 5;

                // SendDRSwap fills m_databuffer_PDC, which is copied into the before-bring-up
                // message on the next lines.
                m_ObjConfHelp.m_objPDCtrl.SendDRSwap(DR_SWAP_ENUM.PORT_READY);
                objDRSwap.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                beforeBUMsgGrp.msgList.Add(objDRSwap);

                SOP_TYPE objSop = SOP_TYPE.SOP;

                // The after-PDC group alternates interruption packet, VDM, interruption packet,
                // VDM, so each VDM is preceded by an interruption.
                FwMsgCfg objAfterPDCMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                objAfterPDCMsg.TxTimer = 500;
                objAfterPDCMsg.RxExpTimer = 500;
                // This refills the shared buffer for the interruption packet. It must come after
                // the DR swap bytes have already been copied.
                m_ObjConfHelp.m_objPDCtrl.Config_InterFrameGap_PktInterruption_PD();
                objAfterPDCMsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                afterPDCMsgGrp.msgList.Add(objAfterPDCMsg);


                // Built with the fourth constructor argument false and an explicit header and
                // payload. The interruption messages are built with true and the helper's buffer
                // instead.
                objAfterPDCMsg = new FwMsgCfg(false, false, objSop, false);
                objAfterPDCMsg.TxTimer = 500;
                objAfterPDCMsg.RxExpTimer = 500;
                objAfterPDCMsg.UpdateHeader(0x104F, 1, 1, false);
                // The two VDMs share this header. Their fixed payloads differ only in the last hex
                // digit, 0xFF008001 here and 0xFF008002 below.
                objAfterPDCMsg.UpdatePayload(new List<uint>() { 0xFF008001u });
                afterPDCMsgGrp.msgList.Add(objAfterPDCMsg);


                objAfterPDCMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                objAfterPDCMsg.TxTimer = 500;
                objAfterPDCMsg.RxExpTimer = 500;
                // The helper is called again instead of reusing the first interruption's bytes, so
                // this entry gets a freshly built buffer.
                m_ObjConfHelp.m_objPDCtrl.Config_InterFrameGap_PktInterruption_PD();
                objAfterPDCMsg.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                afterPDCMsgGrp.msgList.Add(objAfterPDCMsg);


                objAfterPDCMsg = new FwMsgCfg(false, false, objSop, false);
                objAfterPDCMsg.TxTimer = 500;
                objAfterPDCMsg.RxExpTimer = 500;
                objAfterPDCMsg.UpdateHeader(0x104F, 1, 1, false);
                objAfterPDCMsg.UpdatePayload(new List<uint>() { 0xFF008002u });
                afterPDCMsgGrp.msgList.Add(objAfterPDCMsg);




                // Assigns the group back to the property. The entries were added to the same
                // object read from it earlier.
                m_ObjConfHelp.MessageGroup_AfterPDC = afterPDCMsgGrp;
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            catch (Exception exp)
            {
                // On failure the method returns false, which Configure does not check. Any entries
                // added before the exception stay in the groups.
                retVal = false;

                // Log Exception Details into the Debug Logger
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }

            return retVal;
        }
    }
}
