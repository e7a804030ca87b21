/*
 * Checks how a USB PD source answers a Get_PPS_Status request. PreConfigure skips the test unless
 * the captured source capabilities hold a PPS APDO. Configure makes the firmware or the tester
 * send Get_PPS_Status after the contract and sets up a programmable Request for the APDO. In
 * firmware mode, Validate walks every supported PD mode, finds the Get_PPS_Status exchange in the
 * captured traffic, and pairs the PPS_Status reply with the latest Request before it. Validate_SBD
 * then checks the reply's voltage, current and flag fields against that Request. IsFWImple picks
 * the path in Configure and Validate, and the captured message list is shared by all checks.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using System;
using System.Collections.Generic;
using USB_PDModule;
using TestCaseHelper;
using System.Linq;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_SRC_3_7_Get_PPS_Status_Response : USBPD_2_TestCase
    {
        /// <summary>
        /// Set to PD3_0 in the constructor, so this case only targets PD 3.0 behaviour.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        public TEST_PD_PROT_SRC_3_7_Get_PPS_Status_Response(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3_0;
            // Cached once at construction; Configure and Validate both branch on this flag, so it
            // must not change between the two phases.
            IsFWImple = FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }

        /// <summary>
        /// Returns true only when the DUT's captured source capabilities contain a programmable
        /// supply of type PPS APDO; only then does base.PreConfigure run, and its return value is
        /// not used.
        /// </summary>
        public override bool PreConfigure()
        {
            bool retVal = false;
            PowerProfile pw;
            try
            {
                pw = m_ObjPD2Helper.srcPowProf_DUT.Find(x => x.supplyType == PowerSupplyType.PROGRAMMABLE_POWER_SUPPLY && x.PrgPwrSupplyType == ProgrammablePowerSupplyType.PPS_APDO);
                if (pw == null)
                {
                    retVal = false;
                    // An empty capability list means nothing was captured, so the result is
                    // Incomplete and the run should be repeated; a non-empty list without a PPS
                    // APDO means the DUT lacks the feature, so the result is NotApplicable.
                    if (m_ObjPD2Helper.srcPowProf_DUT.Count > 0)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(String.Format("{0} does not support PPS APDO in Source Caps", OriginType.DUT.DeclaredName()), -1);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Incomplete);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc(String.Format("{0} failed to capture {1} Source Caps, re-run the test", OriginType.Teller.DeclaredName(), OriginType.DUT.DeclaredName()), -1);
                    }
                }
                else
                {
                    retVal = true;
                    base.PreConfigure();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }
        /// <summary>
        /// In firmware mode the base class does the whole set-up and true is returned whatever
        /// base.Configure reports. Otherwise base.Configure runs twice, and the first result is
        /// overwritten by the second.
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
                    // Each call appends one more Get_PPS_Status entry to the after-PDC message
                    // group, so this path adds two entries in total.
                    ConstructAfterPDCMessageGroup();

                    // The third argument is 0 here and 1 before the second base.Configure call;
                    // the other two arguments stay the same.
                    TesterFields_Validation testerFieldValidation = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(testerFieldValidation);
                    retVal = base.Configure();


                    bool isUnChunExtendedMsgSupp = m_ObjPD2Helper.CheckUnchunkedExtendedMessageSupported();
                    RequestMessage ReqMsg = new RequestMessage(false);
                    // The programmable Request targets the APDO at m_ObjConfHelp.APDOIndex.
                    // Storing it in m_ObjConfHelp.ReqMsg makes it available to the later
                    // configuration.
                    ReqMsg.AddProgramRequestDataObj(20, 200, (uint)m_ObjConfHelp.APDOIndex, true, true, false, false, false);
                    m_ObjConfHelp.ReqMsg = ReqMsg;



                    testerFieldValidation = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 1);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(testerFieldValidation);
                    ConstructAfterPDCMessageGroup();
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

        /// <summary>
        /// Starts the check at Neutral, and each field rule that fails sets it to False. A null
        /// request gives Incomplete. Any exception, such as a null ppsStatus, is caught and only
        /// logged.
        /// </summary>
        public  void Validate_SBD(PDTestResult testobj, PDMessage ppsStatus, PDMessage reqmsg)
        {
            try
            {
                testobj.UpdateTestResult(TestResult.Neutral);
                PDMessage pdmsg = reqmsg;
                if (pdmsg != null)
                {
                    PDOElement requestvoltage = null;
                    PDOElement requestCurrent = null;
                    // The Try helpers leave the out element null when the field is absent, and
                    // every later rule is skipped for a missing field.
                    UsbPDHelper.TryGetPayloadMsgElement(pdmsg.PdoList, PDOEnum.RequestVoltage_Mv, out requestvoltage);
                    UsbPDHelper.TryGetPayloadMsgElement(pdmsg.PdoList, PDOEnum.OprCurrent_10mA, out requestCurrent);

                    string strparam = "";


                    if (requestvoltage != null)

                        strparam = "requestVolt : " + requestvoltage.ParamValue.ToString();

                    if (requestCurrent != null)
                        strparam = "requestCurrent : " + requestCurrent.ParamValue.ToString();


                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, strparam);




                    
                    PDOElement OutputVolt = null;
                    PDOElement outputCurrrent = null;
                    PDOElement RealTimeFlag = null;

                    // Reads the output voltage, output current and real-time flags from the
                    // PPS_Status payload so they can be compared with the Request that came before
                    // it.
                    UsbPDHelper.TryGetPayloadMsgElement(ppsStatus.PdoList, PDOEnum.OutputVoltage_20Mv, out OutputVolt);
                    UsbPDHelper.TryGetPayloadMsgElement(ppsStatus.PdoList, PDOEnum.OutputCurrent_50Ma, out outputCurrrent);
                    UsbPDHelper.TryGetPayloadMsgElement(ppsStatus.PdoList, PDOEnum.RealTimeFlag, out RealTimeFlag);
                    strparam = "";
                    if (OutputVolt != null)
                        strparam = "requestVolt : " + OutputVolt.ParamValue.ToString();

                    if (outputCurrrent != null)
                        strparam = "requestCurrent : " + outputCurrrent.ParamValue.ToString();

                    if (RealTimeFlag != null)
                        strparam = "realtimeflag : " + RealTimeFlag.ParamValue.ToString();

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, strparam);

                  


                    // The voltage rule needs both the measured and the requested voltage. It
                    // builds a window of 97% to 103% of the requested value and compares the
                    // reported value with it.
                    if(OutputVolt != null && requestvoltage != null)
                    {
                        double reqvoltageupper = requestvoltage.ParamValue * 1.03;
                        double reqvoltagelower = requestvoltage.ParamValue * 0.97;
                       
                        // A value of 65535 (0xFFFF) means the source reports this field as not
                        // supported, so the result is Neutral with a note instead of a range
                        // check.
                        if(OutputVolt.ParamValue != 65535)
                        {
                            // Worked example: a request of 5000 gives bounds of about 5150 and
                            // 4850. Each has a remainder of 10 modulo 20, so the upper bound rises
                            // to about 5160 and the lower bound falls to about 4840.
                            if(reqvoltageupper%20!=0)
                            {
                                reqvoltageupper += reqvoltageupper % 20;
                            }
                            if (reqvoltagelower % 20 != 0)
                            {
                                reqvoltagelower -= (reqvoltagelower % 20);
                            }
                            if (OutputVolt.ParamValue > reqvoltageupper || OutputVolt.ParamValue < reqvoltagelower)
                            {
                                testobj.UpdateTestDesc("Invalid PPS Status message, DUT sent Invalid output voltage field", -1);
                                testobj.UpdateTestResult(TestResult.False);
                            }
                        }
                        else
                        {
                            testobj.UpdateTestDesc("DUT sent Not Supported Field [0xFFFF] of output Voltage.", -1);
                            testobj.UpdateTestResult(TestResult.Neutral);
                        }
                    }
                    // The current field is checked only when the Request also carried an operating
                    // current. The value 255 is treated as not supported, and any other value
                    // above 4 fails.
                    if (outputCurrrent != null && requestCurrent != null)
                    {
                        if(outputCurrrent.ParamValue != 255)
                        {
                            if(outputCurrrent.ParamValue > 4)
                            {
                                testobj.UpdateTestDesc("Invalid PPS Status message, DUT sent Invalid output Current field", -1);
                                testobj.UpdateTestResult(TestResult.False);
                            }
                        }
                        else
                        {
                            testobj.UpdateTestDesc("DUT sent Not Supported Field [0xFFFF] of output Current", -1);
                            testobj.UpdateTestResult(TestResult.Neutral);
                        }
                    }
                    // Checks the real-time flags byte. The Output_Limited sub-element is read
                    // first, and then each reserved or disallowed bit is tested on its own.
                    if(RealTimeFlag!=null)
                    {
                        PDOElement ele = RealTimeFlag.GetPDOSub_Element(PDOEnum.Output_Limited, "");
                        if(ele != null)
                        {
                            if(ele.ParamValue == 0 && ele.ParamValue == 1 )
                            {
                                testobj.UpdateTestDesc("Invalid PPS Status message, DUT sent Invalid Real time flag field", -1);
                                testobj.UpdateTestResult(TestResult.False);
                            }
                        }
                        // A set bit 0 fails the check; for example, a flags value of 0x01 fails
                        // here.
                        if((RealTimeFlag.ParamValue & (1<<0)) != 0)
                        {
                            testobj.UpdateTestDesc("Invalid PPS Status bit 0, DUT sent Invalid Real time flag field", -1);
                            testobj.UpdateTestResult(TestResult.False);
                        }
                        // Bit 3 has the mask 0x08; a flags value of 0x08 or 0x0A is reported as an
                        // invalid OMF bit.
                        if((RealTimeFlag.ParamValue &(1<<3)) != 0)
                        {
                            testobj.UpdateTestDesc("Invalid PPS Status bit 3(OMF), DUT sent Invalid Real time flag field", -1);
                            testobj.UpdateTestResult(TestResult.False);
                        }
                        // 15<<4 is the mask 0xF0, so any bit from 4 to 7 being set fails. For
                        // example, 0x10 fails and 0x06 passes this rule.
                        if ((RealTimeFlag.ParamValue & (15<<4)) != 0)
                        {
                            testobj.UpdateTestDesc("Invalid PPS Status (bit 4-7),DUT sent Invalid Real time flag field", -1);
                            testobj.UpdateTestResult(TestResult.False);
                        }
                    }

                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Incomplete);
                    testobj.UpdateTestDesc("Could not find PPS_Status message, verify setup and re-run.", -1);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }

        }

        /// <summary>
        /// Finds the Get_PPS_Status atomic message sequence inside the current iteration's range.
        /// Element 0 of that sequence holds the index of the request and element 1 the index of the
        /// reply in the captured message list. ObjResponse records whether a reply arrived, and
        /// ObjAddCheck records the field checks.
        /// </summary>
        public void Get_PPS_StatusValidationFwCfg(CurrentIterationDetails objCurentIterationDetail, PDTestResult ObjResponse, PDTestResult ObjAddCheck)
        {
            try
            {
                int ExpSOPIndex = 1;
                int StSP = 0, EdSP = 0;
                AtomicMessageSequence obtAMS = m_ObjPD2Helper.FindAMSForCheckID(ObjResponse, ExpSOPIndex, objCurentIterationDetail, out StSP, out EdSP, AMSName.Get_PPS_Status);
                if (obtAMS != null)
                {
                    var operatedinstage = obtAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    // A negative index for the first element means the sequence matcher did not
                    // place the request, so both results are Incomplete rather than False.
                    if (operatedinstage < 0)
                    {
                        ObjResponse.UpdateTestDesc("Unexpected error in the AMS sequence", -1);
                        ObjResponse.UpdateTestResult(TestResult.Incomplete);
                        ObjAddCheck.UpdateTestResult(TestResult.Incomplete);
                    }
                    else
                    {
                        var packetdetails = obtAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        // A reply index of 0 or less is treated as no PPS_Status reply, which
                        // fails both checks.
                        if (packetdetails <= 0)
                        {
                            ObjResponse.UpdateTestDesc("DUT failed to send PPS_Status message", -1);
                            ObjResponse.UpdateTestResult(TestResult.False);
                            ObjAddCheck.UpdateTestResult(TestResult.False);
                        }
                        else
                        {
                            var obj = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[packetdetails];
                            PDMessage ReqMsg = null;
                            if (obj != null)
                            {
                                // Walks backwards from the reply, looking at index j-1 down to
                                // index 0, and stops at the first Request. That Request is the one
                                // whose voltage and current the reply is checked against.
                                for (int j = packetdetails; j > 0; j--)
                                {
                                    var prevMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[j - 1];
                                    if (prevMsg.msgType == MsgType.Request)
                                    {
                                        ReqMsg = prevMsg;
                                        break;
                                    }
                                }

                                if (ReqMsg == null)
                                {
                                    ObjResponse.UpdateTestDesc("Tester failed to send Request message ", -1);
                                    ObjResponse.UpdateTestResult(TestResult.Incomplete);
                                }
                                else
                                {
                                    // The message at the reply index must really be a PPS_Status.
                                    // Only then are the field checks run; otherwise only
                                    // ObjResponse fails and ObjAddCheck is left as it was.
                                    if (obj.msgType == MsgType.PPS_Status)
                                    {
                                        ObjResponse.UpdateTestDesc("DUT sent PPS_Status message", -1);
                                        ObjResponse.UpdateTestResult(TestResult.Neutral);
                                        Validate_SBD(ObjAddCheck, obj, ReqMsg);
                                    }
                                    else
                                    {
                                        ObjResponse.UpdateTestDesc("DUT failed send PPS_Status message", -1);
                                        ObjResponse.UpdateTestResult(TestResult.False);
                                    }
                                }
                            }
                            else
                            {
                                ObjResponse.UpdateTestDesc("DUT failed send PPS_Status message", -1);
                                ObjResponse.UpdateTestResult(TestResult.False);
                            }
                        }
                    }
                }
                else
                {
                    ObjResponse.UpdateTestDesc("Tester failed to send Get_PPS_Status, Check the AMS sequence and confirm the failure", -1);
                    ObjResponse.UpdateTestResult(TestResult.Incomplete);
                    ObjAddCheck.UpdateTestResult(TestResult.Incomplete);
                }
            }

            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// In firmware mode PreVal registers the step IDs before base.Validate runs. If the PC/CP
        /// assertion check reports a problem, that result is returned right away. In the
        /// non-firmware path no further checks run here after base.Validate.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult ObjFinalResult = new PDTestResult(TestValidationPriority.PARAMETER_CHECK_FAILURE);
            PDTestResult ObjPD3_Tst = new PDTestResult("PD3 Mode");
            try
            {
                if (IsFWImple) PreVal();
                base.Validate();
                 if (m_ObjPD2Helper.Check_PC_CP_Assertion(ObjPD3_Tst))
                {
                   
                    return ObjPD3_Tst;
                }
                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(ObjPD3_Tst);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return ObjPD3_Tst;
        }
        /// <summary>
        /// Indexes the mode dictionary by the loop counter, so it relies on keys 0 to Count-1. A
        /// missing key throws, and the catch ends the loop for all remaining modes. For each mode
        /// it finds that mode's message-sequence and packet index ranges and adds one child result.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(PDTestResult ObjPD3_Tst)
        {
            try
            {
                Dictionary<int, PDModeDetails> dictsuppspec = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                for (int i = 0; i < dictsuppspec.Count; i++)
                {
                    PDTestResult ObjResponse = new PDTestResult("Get_Status request");
                    ObjResponse.TestName = dictsuppspec[i].TestConditionName;
                    List<AtomicMessageSequence> ObtainedList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                    List<PDMessage> totalpdmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    int fwStageSt = -1;
                    int fwStageSp = -1;
                    // The sequence range and the packet range are found separately, and
                    // CurrentIterationDetails bundles them so the later searches stay inside this
                    // mode's traffic.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out fwStageSt, out fwStageSp, ObtainedList, false);

                    int assPckStageSt, assPckStageSp;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out assPckStageSt, out assPckStageSp, totalpdmsg, false);

                    CurrentIterationDetails objCurentIterationDetail = new CurrentIterationDetails(totalpdmsg, assPckStageSt, assPckStageSp, ObtainedList, fwStageSt, fwStageSp);

                    ValidateGetStatusRequestFwCfg(ObjResponse, objCurentIterationDetail, i);

                    ObjPD3_Tst.AddTest(ObjResponse);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        //Firmware
        private void ValidateGetStatusRequestFwCfg(PDTestResult rev3TestResult, CurrentIterationDetails objCurentIterationDetail, int i)
        {
            try
            {
                List<KeyValuePair<int, PDModeDetails>> lstPDmodes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                PDTestResult ObjPD_3_7_1 = new PDTestResult("Response Check", "TEST.PD.PROT.SRC3.7#1");
                PDTestResult ObjAddCheck = new PDTestResult("Response Check", "TEST.PD.PROT.SRC3.7#2");
                ComValIgnMod VBus = new ComValIgnMod(CommonValTypeEn.VBus);
                // A VBus ignore entry is added for each mode processed, so the list gains one
                // entry per iteration.
                m_ObjPD2Helper.IgnoreList.Add(VBus);
                PD_Spec_Revision objSpecRev = lstPDmodes[i].Value.rev;
                if (objSpecRev == PD_Spec_Revision.PD_Rev_30)
                {
                    Get_PPS_StatusValidationFwCfg(objCurentIterationDetail, ObjPD_3_7_1, ObjAddCheck);
                    rev3TestResult.AddTest(ObjPD_3_7_1);
                    rev3TestResult.AddTest(ObjAddCheck);
                }
                else
                {
                    rev3TestResult.UpdateTestResult(TestResult.Incomplete);
                    rev3TestResult.UpdateTestDesc("Invalid Spec Revision", -1);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Gives every supported PD mode key the step ID "1" in the test step metadata. It is
        /// called from Validate only in firmware mode and before base.Validate.
        /// </summary>
        public void PreVal()
        {
            try
            {
                foreach (KeyValuePair<int, PDModeDetails> item in m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex)
                {
                    objPDMTestStepMetaData.pdmTestStepConditions.Add(item.Key, new PDMStepID("1"));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        /// <summary>
        /// Turns off tester-driven communication and appends one SOP Get_PPS_Status message to the
        /// firmware's after-PDC group. It returns true even when an exception was logged.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool retVal = true;
            try
            {
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                FwMsgGrp msgGrp = m_ObjConfHelp.MessageGroup_AfterPDC;
                FwMsgCfg msgCfg = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                // The header sets the message type to Get_PPS_Status. The arguments 2 and 0 are
                // passed as given, and the message is not marked extended.
                msgCfg.UpdateHeader(MsgType.Get_PPS_Status, 2, 0, false);

                msgGrp.msgList.Add(msgCfg);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }
    }
}
