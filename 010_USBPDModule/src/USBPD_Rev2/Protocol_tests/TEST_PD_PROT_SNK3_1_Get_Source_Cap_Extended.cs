
/*
 * Checks the DUT's reply to a Get_Source_Cap_Extended that the tester sends after the power
 * contract. In the non-firmware path, Configure replaces the after-contract message group with
 * that single request, marks the first source PDO unchunked, and runs base.Configure twice: first
 * with the bring-up unchunked field 0, then with 1. In the firmware path, Validate goes through
 * each supported PD mode and locates the Unchunked_Extended_message_support and Source_Caps AMSs
 * in that mode's range. From the Source_Caps start it searches for the request and then the DUT's
 * reply.
 */
using NorveVo;
using NorveVo.AMS_validation;
using System.Collections.Generic;
using BeltaRex;
using static USB_PDModule.USBPD_Rev2.PDValidationHelper;
using SelvaDex;
using static USB_PDModule.USBPD_Rev2.PDModeDetails;
using System;
using System.Linq;

using AppFrameWork;
namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{

    /// <summary>
    /// Sends Get_Source_Cap_Extended after the contract and expects Source_Capabilities_Extended or Not_Supported; it
    /// runs in PD 3.0 mode.
    /// </summary>
    class TEST_PD_PROT_SNK3_1_Get_Source_Cap_Extended : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        #region CONSTRUCTORS


        /// <summary>
        /// <see cref="USBPD_TestCase.USBPD_TestCase(TestCaseHelper.TestCaseDetails, USBPDConfigHelper, PDValidationHelper)"/>
        /// </summary>
        public TEST_PD_PROT_SNK3_1_Get_Source_Cap_Extended
            (TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            // Fixes the PD revision to 3.0 for this test. IsFWImple then picks the firmware or
            // non-firmware path in Configure and Validate.
            m_SupportedPDVersion = SupportedPDMode.Rev3_0;
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        #endregion
        #region CONFIGURATION/PROCEDURE


        /// <summary>
        /// <see cref="USBPD_TestCase.Configure"/>
        /// </summary>
        /// <returns>returns Boolean true/false</returns>
        public override bool Configure()
        {
            bool bResult = false;
            try

            {
                if (IsFWImple)
                {
                    // bResult is set before base.Configure and that call's return value is not
                    // read, so the firmware path returns true.
                    bResult = true;
                    base.Configure();
                    
                }
                else
                {
                    // The group is replaced before either base.Configure call, so both runs send
                    // the same Get_Source_Cap_Extended.
                    ConstructAfterPDCMessageGroup();
                    // The first base.Configure runs with the bring-up unchunked field set to 0.
                    TesterFields_Validation BUValidation = new TesterFields_Validation(0, 0, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(BUValidation);
                    bResult = base.Configure();
                    bool result = m_ObjPD2Helper.CheckUnchunkedExtendedMessageSupported();
                    // Between the two runs, the first source PDO is marked unchunked and, for a
                    // Source DUT only, a request message is stored.
                    m_ObjConfHelp.Src_PDO[0].Isunchunked = true;


                    if (ModuleHelper.DUTType == USBPDDeviceType.Source)
                    {
                        RequestMessage ReqMsg = new RequestMessage();
                        //Port B is sink
                        ReqMsg.AddFixedVariableRequestDataObj(10, 10, 1, true, false, false, false, false, false);
                        m_ObjConfHelp.ReqMsg = ReqMsg;
                    }
                    // The second run uses unchunked field 1. Its result alone becomes bResult,
                    // overwriting the first run's.
                    BUValidation = new TesterFields_Validation(0, 0, 1);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(BUValidation);
                    bResult = base.Configure();

                }

            }
            catch (System.Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
            return bResult;
        }


        /// <summary>
        /// <see cref="USBPD_TestCase.ConstructAfterPDCMessageGroup"/>
        /// </summary>
        /// <returns> returns true</returns>
        //4.9.1 Get_Source_Cap_Extended for U Unchunked Extended Messages Not Supported
        public override bool ConstructAfterPDCMessageGroup()
        {
            // Builds a new group, so any messages previously in MessageGroup_AfterPDC are dropped.
            // Tester communication is off while the group is swapped in, and the method always
            // returns true.
            FwMsgGrp MsgGrp = new FwMsgGrp();
            MsgGrp.cfgType = FwMsgCfgType.msgGrpNoneAllowed;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
            FwMsgCfg mosfetfet = new FwMsgCfg(true, false);
            // The header arguments 2 and 0 are passed as they stand.
            mosfetfet.UpdateHeader(MsgType.GetSourceCapExtended, 2, 0);
            MsgGrp.msgList.Add(mosfetfet);
            m_ObjConfHelp.MessageGroup_AfterPDC = MsgGrp;
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            return true;
        }


        /// <summary>
        /// <see cref="USBPD_TestCase.Validate"/>
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            //Validates the AMS Seuquence Present In PD Message List
            base.Validate();
            // base.Validate runs before this result exists. If Check_PC_CP_Assertion returns true,
            // the result is returned with no mode checks, and the non-firmware path adds nothing
            // either.
            TestCaseHelper.PDTestResult testCaseResult = new TestCaseHelper.PDTestResult("Get_Source_Cap_Extended check", "");
            if (m_ObjPD2Helper.Check_PC_CP_Assertion(testCaseResult))
            {
                return testCaseResult;
            }

            try

            {
                if (IsFWImple)
                {

                    ValidationChanges_FirmwareConfig(testCaseResult);

                }
                else
                {

                }
            }
            catch (System.Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return testCaseResult;
        }



        /// <summary>
        /// For each entry in DictPDModeIndex, builds a result named after that mode's
        /// TestConditionName and adds it to baseTestResult. The result is added even when it stays
        /// empty, which happens when no Unchunked_Extended_message_support AMS with id 1 is found
        /// in the mode's range.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(TestCaseHelper.PDTestResult baseTestResult)
        {
            try

            {

                List<AtomicMessageSequence> amsList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<KeyValuePair<int, PDModeDetails>> PD3S = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                int AmsStartInd = 0, AMSEndInd = 0;
                PD_Spec_Revision rev = PD_Spec_Revision.Rev1_0;

                TestCaseHelper.PDTestResult testCaseResult = new TestCaseHelper.PDTestResult("", "");
                for (int i = 0; i < PD3S.Count; i++)
                {
                    AmsStartInd = -1;
                    rev = PD3S[i].Value.rev;
                    AMSEndInd = -1;
                    testCaseResult = new TestCaseHelper.PDTestResult("", "");


                    List<PDMessage> totalList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out AmsStartInd, out AMSEndInd, amsList);
                    int searchStartPktIndx = 0, searchEndPktIndx = 0;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out searchStartPktIndx, out searchEndPktIndx, totalList);

                    var currentIterationDetails = new CurrentIterationDetails(totalList, //pdMsgTotallist     
                        searchStartPktIndx, //iPktStartInd           
                        searchEndPktIndx, //iPktEndlInd            
                        amsList, //amsList                
                        AmsStartInd, //iStamsList             
                        AMSEndInd //iSPAmsList  
                    );
                    var subTestCaseResult = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.Low);
                    testCaseResult.TestName = PD3S[i].Value.TestConditionName;

                    int amsIdOptional = 1;
                    int nextStartId = 0;
                    int NextEndId = 0;
                    // FindAMSForCheckID is passed baseTestResult, not the per-mode result.
                    AtomicMessageSequence ams = m_ObjPD2Helper.FindAMSForCheckID(baseTestResult,
                                    amsIdOptional,
                                    currentIterationDetails,
                                    out nextStartId,
                                    out NextEndId,
                                    NorveVo.AMS_validation.AMSName.Unchunked_Extended_message_support);
                    if (ams != null)
                    {
                        // The Source_Caps AMS is looked up on SOP within the same AMS range. Its
                        // first element's packet index is where the Get_Source_Cap_Extended search
                        // starts.
                        GetDesiredAMS_Param param = new GetDesiredAMS_Param(currentIterationDetails.iStAmsList, currentIterationDetails.iSPAmsList, NorveVo.AMS_validation.AMSName.Source_Caps, SOP_TYPE.SOP);
                        AtomicMessageSequence amsSourceCap = m_ObjPD2Helper.GetDesiredAMS(param);
                        if (amsSourceCap != null)
                        {
                            int packetIndex = amsSourceCap.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            subTestCaseResult = validate_getSrcCapExtended(currentIterationDetails.msgList, packetIndex, i);

                            testCaseResult.AddTest(subTestCaseResult);
                        }
                        else
                        {
                            // Without a Source_Caps AMS there is no start point, so the mode gets
                            // a FailedFatal result asking for a rerun.
                            subTestCaseResult.UpdateTestResult(AppFrameWork.TestResult.FailedFatal);
                            subTestCaseResult.UpdateTestDesc("Could not find expected message. Please rerun the test case", -1);
                            testCaseResult.AddTest(subTestCaseResult);
                        }

                    }
                    else
                    {

                    }
                    baseTestResult.AddTest(testCaseResult);

                }

            }
            catch (System.Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }


        }



        /// <summary>
        /// Finds the tester's Get_Source_Cap_Extended by searching from stInd, then looks for the
        /// reply starting one past the request's ActualGlobalIndex. runCnt 0 and 1 give titled
        /// results tagged TEST.PD.PROT.SNK3.1#1, naming unchunked values 0 and 1, the two values
        /// Configure uses; any higher runCnt keeps an untitled Low-priority result.
        /// </summary>
        private TestCaseHelper.PDTestResult validate_getSrcCapExtended(List<PDMessage> msglist, int stInd, int runCnt)
        {
            TestCaseHelper.PDTestResult testResult = new TestCaseHelper.PDTestResult(TestCaseHelper.TestValidationPriority.Low);

            if (runCnt == 0)
                testResult = new TestCaseHelper.PDTestResult($"Get_Source_Cap_Extended - Unchunked Extended Support 0", "TEST.PD.PROT.SNK3.1#1");
            else if (runCnt == 1)
                testResult = new TestCaseHelper.PDTestResult($"Get_Source_Cap_Extended - Unchunked Extended Support 1", "TEST.PD.PROT.SNK3.1#1");

            try
            {
                ValidateMsgSeq VMS = new ValidateMsgSeq(MsgType.GetSourceCapExtended, true, 0, SOP_TYPE.SOP, stInd, MsgTypeSec.Get_Source_Cap_Extended);
                PDMessage pdMsg = m_ObjPD2Helper.objHelper.Get_PDMessage(msglist, VMS, SOP_TYPE.SOP, null, stInd);
                if (pdMsg != null)
                {
                    PDMessage msg;
                    int iIndx;
                    msg = m_ObjPD2Helper.GetPDMsgResponseFromList(msglist, pdMsg.ActualGlobalIndex + 1, VMS, out iIndx);
                    if (msg != null)
                    {
                        // Both Source_Capabilities_Extended and Not_Supported count as valid replies; anything else
                        // fails.
                        if (msg.msgType == MsgType.SourceCapExtended || msg.msgType == MsgType.NotSupported)
                        {
                            testResult.UpdateTestResult(AppFrameWork.TestResult.Passed);
                            testResult.UpdateTestDesc($"{msg.msgType.DeclaredName()} {UsbPDHelper.PacketDesc}{msg.ActualGlobalIndex}", -1);
                        }
                        else
                        {
                            testResult.UpdateTestResult(AppFrameWork.TestResult.Failed);
                            testResult.UpdateTestDesc($"DUT responded with {msg.msgType.DeclaredName()} for Get_Source_Cap_Extended message at protocol index {pdMsg.ActualGlobalIndex }", -1);
                        }

                    }
                    else
                    {
                        // A request with no reply after it fails the check with plain Failed.
                        testResult.UpdateTestResult(AppFrameWork.TestResult.Failed);
                        testResult.UpdateTestDesc($"DUT failed to respond for Get_Source_Cap_Extended at protocol index#{pdMsg.ActualGlobalIndex}", -1);
                    }
                }
                else
                {
                    // No request found means the tester, not the DUT, did not send it, so the
                    // result is FailedFatal.
                    testResult.UpdateTestResult(AppFrameWork.TestResult.FailedFatal);
                    testResult.UpdateTestDesc($"Tester failed to initiate Get_Source_Cap_Extended message", -1);
                }

            }
            catch (System.Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return testResult;
        }


        #endregion

    }
}
