/*
 * Runs a source-side USB PD test that checks how the module answers a tester-initiated structured
 * VDM. Configure follows the same two paths as the Discover Identity test. The non-firmware path
 * calls a ConstructAfterPDCMessageGroup this class does not define, so the inherited one builds
 * the post-contract messages. In firmware-implemented mode, validation walks each supported PD
 * mode. For each mode it first checks on the top-level result that the tester sent a No_Response
 * with B25 set to 1. It then passes a shared helper the two check results and a check ID of 1 for
 * PD 2.0 or 2 for PD 3.0, and attaches the result under a "PD2 Mode" or "PD3 Mode" node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using SelvaDex;
using TestCaseHelper;
using BeltaRex;
using NorveVo;
using NorveVo.AMS_validation;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    public class TEST_PD_VDM_SRC_3_Structured_VDM_Lower_Version_Response : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        /// <summary>
        /// class for PD Test- Structured VDM lower version response - SRC
        /// </summary>
        /// <param name="objtstCaseDetails"></param>
        /// <param name="tstrUtil"></param>
        /// <param name="valHelper"></param>
        public TEST_PD_VDM_SRC_3_Structured_VDM_Lower_Version_Response(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Both revisions are allowed, so the per-mode loop can meet PD 2.0 and PD 3.0 entries.
            m_SupportedPDVersion = SupportedPDMode.Both;
            IsFWImple = (AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl);
        }
        /// <summary>
        /// Function to implement the Configure
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            bool retVal = true;
            try
            {
                // Registered before the branch so both configuration paths carry the same
                // tester-field settings.
                TesterFields_Validation objvalFld = new TesterFields_Validation(1, m_ObjConfHelp.m_iDualRolePower, 0);
                m_ObjPD2Helper.UpdateTesterField_BU_Validation(objvalFld);

                // In this path nothing is built here, and retVal stays true.
                if (this.IsFWImple)
                {
                    retVal = true;
                    base.Configure();
                }
                else
                {
                    RequestMessage objMsg = new RequestMessage(false);
                    objMsg.AddFixedVariableRequestDataObj(10u, 10u, 1u, false, true, true, false, false, false);
                    m_ObjConfHelp.ReqMsg = objMsg;

                    // No override exists in this class, so this call resolves to the inherited
                    // message-group builder. It must run before base.Configure.
                    this.ConstructAfterPDCMessageGroup();
                    retVal = base.Configure();
                }
            }
            catch (Exception ex)
            {
                retVal = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }
        public override PDTestResult Validate()
        {
            //Create Test Case Result Container
            PDTestResult retVal = new PDTestResult(TestValidationPriority.NA);
            try
            {
                base.Validate();

                // When the common assertion check returns true, validation ends there with only
                // what that check recorded.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(retVal))
                {
                    return retVal;
                }

                if (this.IsFWImple)
                {
                    this.ValidationChanges_FWConfig(retVal);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        /// <summary>
        /// The mode dictionary is turned into a list and read by position, so its keys need not be
        /// contiguous. The same position cnt is still passed as the mode index to the index-lookup
        /// helpers.
        /// </summary>
        private void ValidationChanges_FWConfig(PDTestResult retVal)
        {
            try
            {
                base.Validate();

                List<AtomicMessageSequence> amsLstA = this.m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<KeyValuePair<int, PDModeDetails>> dicPDIndexVal = this.m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList(); ;
                for (int cnt = 0; cnt < dicPDIndexVal.Count; cnt++)
                {
                    // Fresh result objects are made on each pass; only the one matching the
                    // revision is filled and attached.
                    PDTestResult objPD2Compliance = new PDTestResult("PD2 Mode", "");
                    PDTestResult objPD3Compliance = new PDTestResult("PD3 Mode", "");

                    PDTestResult st1_Intruppt = new PDTestResult("Discover ID Response Check", "TEST.PD.VDM.SRC.3#1");
                    PDTestResult st2_Abrt = new PDTestResult("Structured VDM Response Check", "TEST.PD.VDM.SRC.3#2");

                    PD_Spec_Revision rev = dicPDIndexVal[cnt].Value.rev;
                    int iStAMS, iSpAMS;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(cnt, out iStAMS, out iSpAMS, amsLstA);

                    ////Get packet st and sp Indx
                    int iStPkt, iSpPkt;
                    List<PDMessage> msgLst = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(cnt, out iStPkt, out iSpPkt, msgLst);

                    ////Create Current iteration details based on assertion
                    CurrentIterationDetails objCurrentIterationData = new CurrentIterationDetails(msgLst, iStPkt, iSpPkt, amsLstA, iStAMS, iSpAMS);
                    
                    int checkID = 1;
                    ////Validate Request Message for C2 Assertation
                    ValidateRequestMessage(retVal, objCurrentIterationData, rev);

                    // PD 3.0 switches the helper to check ID 2; PD 2.0 keeps ID 1.
                    if (rev == PD_Spec_Revision.PD_Rev_3_0)
                    {
                        checkID = 2;
                        objPD3Compliance.TestName = dicPDIndexVal[cnt].Value.TestConditionName;
                        objPD3Compliance = Validation_FW_Implemented_Config(objPD3Compliance, st1_Intruppt, st2_Abrt, rev, objCurrentIterationData, checkID);
                        retVal.AddTest(objPD3Compliance);
                    }
                    else if (rev == PD_Spec_Revision.PD_Rev_2_0)
                    {
                        objPD2Compliance.TestName = dicPDIndexVal[cnt].Value.TestConditionName;
                        objPD2Compliance =  Validation_FW_Implemented_Config(objPD2Compliance, st1_Intruppt, st2_Abrt,  rev, objCurrentIterationData, checkID);
                        retVal.AddTest(objPD2Compliance);
                    }
                    else
                    {
                        // Any revision other than 2.0 or 3.0 fails the whole test and records no
                        // per-mode node.
                        retVal.UpdateTestDesc("Invalid PD Spec Revision", -1, false);
                        retVal.UpdateTestResult(TestResult.Fail);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Validate message Request message sequence for C2 assertation
        /// </summary>
        /// <param name="objTst"></param>
        /// <param name="objCurrentIterationDetail"></param>
        private void ValidateRequestMessage(PDTestResult objTst, CurrentIterationDetails objCurrentIterationDetail, PD_Spec_Revision currentRev)
        {
            // Nothing is recorded when no vendor-defined message with secondary type 157 is in the
            // iteration's list. The first such message marks where the tester's structured VDM AMS
            // must begin.
            try
            {
                PDMessage testStart = objCurrentIterationDetail.msgList.Find(x => x.msgType == MsgType.Vendor_Defined &&
                                (int)x.msgTypeSec == 157);

                if (testStart != null)
                {
                    // Takes the first tester-initiated structured VDM AMS that starts at or after
                    // the marker message's global index.
                    AtomicMessageSequence ams2 = objCurrentIterationDetail.amsList.Find(x => x.m_AMSName == AMSName.StructuredVDM
                    && x.BIsTesterInit == true && x.GlobalStIndex >= testStart.ActualGlobalIndex);

                    if (ams2 != null)
                    {
                        ValidateMsgSeq msgValid = new ValidateMsgSeq(MsgType.No_Response);
                        int seqIndx = 0;
                        bool bResult;
                        PDMessage tstpktNoResp;
                        // Expects a No_Response at element 0 of that AMS. When the helper returns
                        // false, this method records nothing further itself.
                        bResult = m_ObjPD2Helper.IsAMSElementPresentCheck(ams2, seqIndx, objTst, msgValid, out tstpktNoResp);
                        if (bResult)
                        {
                            if ((tstpktNoResp != null) && (tstpktNoResp.msgType == MsgType.No_Response) && (tstpktNoResp.IsTesterMsg))
                            {
                                // B25 is read from the first data object only when one exists;
                                // otherwise it is treated as missing.
                                PDOElement objB25 = (tstpktNoResp.PdoList.Count > 0) ? tstpktNoResp.PdoList[0].GetPDOElement(PDOEnum.StdVDM_NoResponseTimer_ResponseType_B25, "") : null;

                                // Passes only when B25 decodes to exactly 1. A value of 0 fails
                                // with "Expected 1b, Obtained 0b", and a missing element reports
                                // "Missed".
                                if ((objB25 == null) || (objB25.DecValue != 1))
                                {
                                    objTst.UpdateTestResult(TestResult.Fail);
                                    objTst.UpdateTestDesc(string.Format("B25 ({0}): Expected {1}b, ", PDOEnum.StdVDM_NoResponseTimer_ResponseType_B25.DeclaredName(), 1) + "Obtained " + ((objB25 == null) ? "Missed" : objB25.DecValue.ToString()) + "b", -1, false);
                                    
                                }
                                else
                                {
                                    objTst.UpdateTestResult(TestResult.Pass);
                                }
                            }
                            else
                            {
                                // Reached when the matched element is null, is not a No_Response,
                                // or was not sent by the tester.
                                objTst.UpdateTestResult(TestResult.Fail);
                                objTst.UpdateTestDesc(string.Format(" {0} failed to send {1} message.", OriginType.Tester.DeclaredName(), MsgType.No_Response.DeclaredName()), -1, false);
                            }
                        }
                    }
                    else
                    {
                        objTst.UpdateTestResult(TestResult.Fail);
                        objTst.UpdateTestDesc(string.Format(" {0} failed to send {1} AMS.", OriginType.Tester.DeclaredName(), AMSName.StructuredVDM.DeclaredName()), -1, false);
                    }
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Delegates the Discover ID and revision checks to the shared helper and attaches its
        /// result when it is not null. It returns the same objTst it was given, so callers can
        /// reassign without losing earlier children.
        /// </summary>
        private PDTestResult Validation_FW_Implemented_Config(PDTestResult objTst, PDTestResult st1DiscoverID, PDTestResult st2RevisionCheck,  PD_Spec_Revision rev, CurrentIterationDetails objCurrentIterationDetail, int checkID)
        {
            try
                {
                    PDTestResult stVDMRevRes = m_ObjPD2Helper.ValidateStructuredVDM_RevisionFwVal(st1DiscoverID, st2RevisionCheck, rev, objCurrentIterationDetail, checkID);
                    if (stVDMRevRes != null)
                    {
                        objTst.AddTest(stVDMRevRes);
                    }
                }
                catch (Exception ex)
                {
                    // On an exception the node is still returned and attached by the caller,
                    // without the helper's result.
                    PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                }
            return objTst;
        }
    }
}
