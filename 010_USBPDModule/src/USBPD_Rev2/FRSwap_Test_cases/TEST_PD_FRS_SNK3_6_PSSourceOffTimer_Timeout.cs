/*
 * Tests a fast role swap case in which PS_RDY after Accept is held back and the device must answer
 * with Error_Recovery or Hard_Reset inside a timing window. PreConfigure decides from the port-1
 * device type and a VIF field whether the case runs. Configure builds a tester message group when
 * the case is not firmware-implemented. Validate walks captured Port A traffic for each supported
 * PD mode. IsFWImple is set once in the constructor and picks the path: Configure builds the group
 * only when it is false, and Validate runs the per-mode checks only when it is true.
 */
#region NameSpaces...

using AppFrameWork;
using SelvaDex;
using NorveVo;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using NorveVo.AMS_validation;
using TestCaseHelper;

#endregion NameSpaces...

namespace USB_PDModule.USBPD_Rev2.FRSwap_Test_cases
{
    /// <summary>
    /// Each lifecycle override calls the base implementation and adds this case's rules around it.
    /// </summary>
    internal class TEST_PD_FRS_SNK3_6_PSSourceOffTimer_Timeout : USBPD_2_TestCase
    {
        #region Overriden Properties

        /// <summary>
        /// Set to PD3_0 by the constructor.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        #endregion Overriden Properties

        #region Constructor.....

        private FRSwap? frSwapSinkCapabilities = null;

        /// <summary>
        /// IsFWImple is true only when this case's enum appears in the helper's FwImpTestCases
        /// list. It is fixed here and read by Configure and Validate.
        /// </summary>
        public TEST_PD_FRS_SNK3_6_PSSourceOffTimer_Timeout(TestCaseHelper.TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD3_0;
            IsFWImple = m_ObjPD2Helper.FwImpTestCases.Contains(ObjTestCaseDetails.TestCaseEnum);
        }
        #endregion Constructor.....

        #region Inherited Methods..........

        /// <summary>
        /// In the firmware-implemented branch no message group or tester field update is made, and
        /// true is returned once base.Configure() completes. Otherwise the group is built, tester
        /// field validation is updated with (0, 1, 0), and base.Configure() decides the result. Any
        /// exception yields false.
        /// </summary>
        public override bool Configure()
        {
            Boolean objConCaseConfigure = false;
            try
            {
                if (IsFWImple)
                {
                    objConCaseConfigure = true;
                    base.Configure();
                }
                else
                {
                    // MessageGroup_AfterPDC is assigned here, ahead of the base.Configure() call.
                    ConstructAfterPDCMessageGroup();
                    TesterFields_Validation objFieldInfo = new TesterFields_Validation(0, 1, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(objFieldInfo);
                    objConCaseConfigure = base.Configure();
                }
            }
            catch (Exception e)
            {
                objConCaseConfigure = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "Configure() -->>" + e, DebLogIdentifier.Tc);
            }
            return objConCaseConfigure;
        }

        public override bool PreConfigure()
        {
            Boolean objPreConfigure = false;

            try
            {
                // The condition reduces to this: the port 1 device type is Sink, EPRSink or
                // Source. Any other type is marked not applicable.
                if (!((ModuleHelper.DUTType_P1 != USBPDDeviceType.Sink) && (ModuleHelper.DUTType_P1 != USBPDDeviceType.EPRSink)) || ModuleHelper.DUTType_P1 == USBPDDeviceType.Source)
                {
                    FRSwap? frSwapCapability = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.FR_Swap_Type_C_Current_Capability_As_Initial_Sink);
                    // A missing field or NA records Pass with the 00b description but leaves
                    // objPreConfigure false, so the method returns false even though the result is
                    // Pass.
                    if (!frSwapCapability.HasValue || frSwapCapability == FRSwap.NA)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Pass);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF field FR_Swap_Type_C_Current_Capability_As_Initial_Sink set to 00b", -1);
                    }
                    else
                    {
                        objPreConfigure = base.PreConfigure();
                    }
                }
                else
                {
                    // Non-applicable types also return false.
                    m_ObjPD2Helper.UpdateUUTNonApplicababilityTestResult(ObjTestCaseDetails.TestResultObject);
                }
            }
            catch (Exception e)
            {
                // objPreConfigure starts false and only base.PreConfigure() can set it, so an
                // exception here returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "PreConfigure() -->>" + e, DebLogIdentifier.Tc);
            }

            return objPreConfigure;
        }

        /// <summary>
        /// base.Validate() runs first for its side effects. If Check_PC_CP_Assertion returns true,
        /// the result is returned at once with whatever that check added, and the per-mode checks
        /// are skipped.
        /// </summary>
        public override PDTestResult Validate()
        {
            // Container that receives one group of checks per supported mode.
            PDTestResult objMainTestResult = new PDTestResult("PD3 Mode", "");

            try
            {
                base.Validate();

                if (m_ObjPD2Helper.Check_PC_CP_Assertion(objMainTestResult))
                {
                    return objMainTestResult;
                }

                if (IsFWImple)
                {
                    ValidationChanges_FirmwareConfig(objMainTestResult);
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }

            return objMainTestResult;
        }



        /// <summary>
        /// For each supported mode, the captured AMS list and message list are bounded to that
        /// mode, and then two checks are graded. Check #1 covers the FR_Swap signal, its VBUS
        /// electrical steps and the FR_Swap message. Check #2 covers what the device does after
        /// Accept when no PS_RDY is found. Each exit path sets a result on one or both checks. An
        /// exception stops the loop, and the finally block still files the current mode's checks.
        /// </summary>
        private void ValidationChanges_FirmwareConfig(PDTestResult MainTestRes)
        {
            // Holds one mode's two checks and is replaced with a fresh instance each time a
            // previous mode's checks are filed.
            PDTestResult objSPRMain = new PDTestResult("", "");
            PDTestResult objValidationOne = null;
            PDTestResult objValidationTwo = null;

            try
            {
                List<AtomicMessageSequence> lstAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA;

                var dictFeature = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;

                List<PDMessage> lstMessage = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                int istAmsList;
                int istMsgList;

                int iSPAmsList;

                int iSpInd;

                PD_Spec_Revision SpecRev = PD_Spec_Revision.Rev2_0;

                // Runs once for each supported PD mode. Each pass adds the previous mode's checks;
                // the last mode's checks are added in finally.
                for (int iFtr = 0; iFtr < dictFeature.Count; iFtr++)
                {
                    // objValidationOne is null only on the first pass, so nothing is filed before
                    // the first mode has been checked.
                    if (objValidationOne != null)
                    {
                        objSPRMain.AddTest(objValidationOne);
                        objSPRMain.AddTest(objValidationTwo);
                        MainTestRes.AddTest(objSPRMain);
                        objSPRMain = new PDTestResult("", "");
                    }
                    objSPRMain.TestName = dictFeature[iFtr].TestConditionName;

                    istAmsList = -1;
                    SpecRev = dictFeature[iFtr].rev;

                    istMsgList = -1;

                    iSPAmsList = -1;
                    iSpInd = -1;

                    // Fills istAmsList and istMsgList for mode iFtr from lstAMS. The next call
                    // fills iSPAmsList and iSpInd, and iSpInd later bounds the
                    // Error_Recovery/Hard_Reset search.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(iFtr, out istAmsList, out istMsgList, lstAMS, true);

                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iFtr, out iSPAmsList, out iSpInd, lstMessage);

                    // Later calls take their indices and msgList from objItr rather than from the
                    // raw out values.
                    CurrentIterationDetails objItr = new CurrentIterationDetails(lstMessage, iSPAmsList, iSpInd, lstAMS, istAmsList, istMsgList);

                    Int32 iStAmsList = objItr.iStAmsList;
                    Int32 iSPAmsList1 = objItr.iSPAmsList;
                    Int32 iStMsgList = objItr.iStMsgList;
                    Int32 iSpMsgList1 = objItr.iSpMsgList;
                    List<PDMessage> msgList = objItr.msgList;

                    // Fresh check results are created for each mode. IDs #1 and #2 label them in
                    // the report.
                    objValidationOne = new PDTestResult("Check to verify DUT sends FR Swap message is sent by the UUT", "TEST.PD.FRS.SNK3.6#1");
                    objValidationTwo = new PDTestResult("Check to verify if PS_RDY message is recieved from the UUT", "TEST.PD.FRS.SNK3.6#2");

                    int iPrgTable = 1, iRow = 0, iCol = 0;//row and col are added for table 
                    // Looks for the TEST_FR_Swap_Signal sequence in this mode's range. A null
                    // result grades both checks NoResponse.
                    var ams_SrCap = m_ObjPD2Helper.FindAMSForCheckID(objSPRMain, iPrgTable, objItr, out iRow, out iCol, AMSName.TEST_FR_Swap_Signal);
                    if (ams_SrCap != null)
                    {
                        // Searches between iStAmsList and iSPAmsList1 for an FR_Swap_RX sequence
                        // on SOP whose secondary status is SUCCESS.
                        var tstrRdoSentRqst = new GetDesiredAMS_Param(iStAmsList, iSPAmsList1, AMSName.FR_Swap_RX, SOP_TYPE.SOP, false, false, false);
                        var ams_rdo = m_ObjPD2Helper.GetDesiredAMS(tstrRdoSentRqst, false, 0, AMSStatus.NONE, false, true, AMSStatus_Secondary.SUCCESS);
                        if (ams_rdo != null)
                        {
                            // Adds an IgnoreIfFailed entry for the matched AMS index to
                            // IgnoreList. The list lives on m_ObjPD2Helper, so entries accumulate
                            // there across modes.
                            m_ObjPD2Helper.IgnoreList.Add(new ComValIgnMod(ams_rdo.AmsIndex, true, CommonValTypeEn.IgnoreIfFailed, false, null, false, AMSName.TEST_FR_Swap_Signal, MsgType.VDM, VDM_CMD.StructuredVDM, VDM_CMD_Type.INITIATOR));
                            PDMessage FRSwapMsg = null;
                            // FRSwapMsg is filled by reference with the located signal message.
                            // When this returns false, check #1 keeps whatever the helper wrote,
                            // and check #2 gets no update on this pass.
                            if (m_ObjPD2Helper.ValidateFRSwapAssertedSignal(msgList, objValidationOne, true, ref FRSwapMsg))
                            {
                                m_ObjPD2Helper.ValidateFRSwapVBUSElectricalStepsOne(objValidationOne, FRSwapMsg);
                                m_ObjPD2Helper.ValidateFRSwapVBUSElectricalStepsTwo(objValidationOne, FRSwapMsg);

                                // A false result grades check #2 NoResponse.
                                if (m_ObjPD2Helper.ValidateFRSwapPDMessageStepTwo(FRSwapMsg, objValidationOne, ams_rdo))
                                {
                                    int iExpectedinAMS, iSeqNum;
                                    // iSeqNum receives the FR_Swap element's position in
                                    // ExpAMS.AmsElement, which the next line reads.
                                    iExpectedinAMS = ams_rdo.ExpAMS.GetObtIndex(MsgType.FR_Swap, out iSeqNum);
                                    AMSElement agrElement = ams_rdo.ExpAMS.AmsElement[iSeqNum];
                                    // This is the message at the FR_Swap element's
                                    // ObtainedPDMsgIndex. ElementAtOrDefault yields null for -1 or
                                    // an index past the end, which leads to the NoResponse branch.
                                    PDMessage GoodCRC = lstMessage.ElementAtOrDefault(agrElement.ObtainedPDMsgIndex);
                                    

                                    if (GoodCRC != null)
                                    {
                                        // A GoodCRCInd of -1 on the FR_Swap element fails check #2
                                        // with the Accept description.
                                        if (agrElement.GoodCRCInd != -1)
                                        {
                                            // iSeqNum is overwritten here and now points at the
                                            // Accept element.
                                            int iAccExpctd = ams_rdo.ExpAMS.GetObtIndex(MsgType.Accept, out iSeqNum, true, true);
                                            AMSElement acceptElement = ams_rdo.ExpAMS.AmsElement[iSeqNum];
                                            PDMessage acceptMsg = lstMessage.ElementAtOrDefault(acceptElement.ObtainedPDMsgIndex);
                                            PDMessage acceptGoodCRC = lstMessage.ElementAtOrDefault(agrElement.GoodCRCInd);
                                            if (acceptMsg != null)
                                            {
                                                //find ps rdy dut send
                                                int iPSRdy = ams_rdo.ExpAMS.GetObtIndex(MsgType.PS_Ready, out iSeqNum, true, true);
                                                // Unlike the Accept lookup, the returned index is
                                                // used directly as a message index. A value of -1 or
                                                // out of range gives null, meaning no PS_RDY was
                                                // found, and only that case goes on to the timing
                                                // check.
                                                PDMessage psRdyDut = lstMessage.ElementAtOrDefault(iPSRdy);
                                                if (psRdyDut == null)
                                                {
                                                    //find first error recovery or hard reset.
                                                    PDMessage psRdyTester = lstMessage.ElementAtOrDefault(acceptElement.GoodCRCInd);
                                                    // Find returns the first match in list order. The
                                                    // range runs from the Accept's ActualGlobalIndex up
                                                    // to iSpInd inclusive, and tester-sent messages are
                                                    // excluded, so only the device's answer counts.
                                                    PDMessage errRecOrHardReset = lstMessage.Find(x => (x.msgType == MsgType.Error_Recovery || x.msgType == MsgType.Hard_Reset) && x.ActualGlobalIndex >= acceptMsg.ActualGlobalIndex && x.ActualGlobalIndex <= iSpInd && !x.IsTesterMsg);
                                                    // There are three outcomes. If an answer is found
                                                    // but no message exists at the Accept element's
                                                    // GoodCRCInd, the result is NoResponse. If an answer
                                                    // is found and that message is present, the timing
                                                    // is checked. If no answer is found, the check
                                                    // fails.
                                                    if (errRecOrHardReset != null && psRdyTester == null)
                                                    {
                                                        objValidationTwo.UpdateTestDesc("GoodCRC message for the Accept message is not detected.", -1);
                                                        objValidationTwo.UpdateTestResult(TestResult.NoResponse);
                                                    }
                                                    else if (errRecOrHardReset != null)
                                                    {
                                                        // Gap runs from the end of the last message before
                                                        // the device's answer to the start of the device's
                                                        // Error_Recovery or Hard_Reset. psRdyTester is read
                                                        // from the Accept element's GoodCRC index, which
                                                        // is present on this branch.
                                                        var timeDiff = Math.Abs(errRecOrHardReset.dStartTime - psRdyTester.dStopTime);
                                                        // Both bounds are exclusive, and times are in
                                                        // seconds, as the *1000 for the report shows. For
                                                        // example, a gap of 0.85 s is reported as 850ms and
                                                        // passes only if it lies strictly between
                                                        // tPSSourceOff_Min and tPSSourceOff_Max; a gap equal
                                                        // to either limit fails.
                                                        if (timeDiff > PDSpecLimits.tPSSourceOff_Min && timeDiff < PDSpecLimits.tPSSourceOff_Max)
                                                        {
                                                            // The {0:#0.######} format prints up to six decimals
                                                            // and drops trailing zeros, so 850 ms prints as 850.
                                                            objValidationTwo.UpdateTestDesc(string.Format("Error Recovery message detected in the expected time 750ms to 920ms , obtained time {0:#0.######}ms", timeDiff * 1000), -1);
                                                            objValidationTwo.UpdateTestResult(TestResult.Pass);
                                                        }
                                                        else
                                                        {
                                                            objValidationTwo.UpdateTestDesc(string.Format("Error Recovery message is not detected in the expected time 750ms to 920ms , obtained time {0:#0.######}ms", timeDiff * 1000), -1);
                                                            objValidationTwo.UpdateTestResult(TestResult.Fail);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        objValidationTwo.UpdateTestDesc("Error Recovery message is not detected/sent from the tester", -1);
                                                        objValidationTwo.UpdateTestResult(TestResult.Fail);
                                                    }
                                                }
                                                else
                                                {
                                                    // Reached when a PS_RDY message index was found
                                                    // after Accept, which fails check #2.
                                                    objValidationTwo.UpdateTestDesc("Tester sends PS_RDY message which is not expected.", -1);
                                                    objValidationTwo.UpdateTestResult(TestResult.Fail);
                                                }
                                            }
                                            else
                                            {
                                                // Reached when no message exists at the Accept
                                                // element's ObtainedPDMsgIndex.
                                                objValidationTwo.UpdateTestDesc("Tester does not send PS_RDY message to UUT ", -1);
                                                objValidationTwo.UpdateTestResult(TestResult.Fail);
                                            }
                                        }
                                        else
                                        {
                                            objValidationTwo.UpdateTestDesc("Tester does not reply with Accept Msg to UUT ", -1);
                                            objValidationTwo.UpdateTestResult(TestResult.Fail);
                                        }
                                    }
                                    else
                                    {
                                        // Reached when the FR_Swap element's ObtainedPDMsgIndex
                                        // points at no message. It is graded NoResponse, not Fail.
                                        objValidationTwo.UpdateTestDesc("Tester does not reply with a GoodCRC message.", -1);
                                        objValidationTwo.UpdateTestResult(TestResult.NoResponse);
                                    }
                                }
                                else
                                {
                                    objValidationTwo.UpdateTestDesc("UUT fails to send FR_Swap Message.", -1);
                                    objValidationTwo.UpdateTestResult(TestResult.NoResponse);
                                }
                            }
                        }
                        else
                        {
                            // No FR_Swap_RX sequence with SUCCESS was found in range. Only check
                            // #1 gets a description.
                            objValidationOne.UpdateTestDesc("FR Swap sequence is missing.", -1);
                            objValidationOne.UpdateTestResult(TestResult.NoResponse);
                            objValidationTwo.UpdateTestResult(TestResult.NoResponse);
                        }
                    }
                    else
                    {
                        objValidationOne.UpdateTestDesc("FR Swap sequence is missing.", -1);
                        objValidationOne.UpdateTestResult(TestResult.NoResponse);
                        objValidationTwo.UpdateTestResult(TestResult.NoResponse);
                    }
                }

            }
            catch (Exception e)
            {
                // An exception ends the loop early, so modes after the failing one get no results.
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            finally
            {
                // The loop files each mode only on the following pass, so this files the last
                // mode's checks, or those of the mode that was interrupted.
                objSPRMain.AddTest(objValidationOne);
                objSPRMain.AddTest(objValidationTwo);
                MainTestRes.AddTest(objSPRMain);
            }


        }

        #endregion Inherited Methods..........

        #region Helper Methods.

        /// <summary>
        /// Builds the GeneralMsgCtrl message group stored in MessageGroup_AfterPDC. Each step asks
        /// m_objPDCtrl to encode one setting into m_databuffer_PDC and copies that buffer into a
        /// new FwMsgCfg entry, so the entries keep the order of the calls.
        /// </summary>
        public override Boolean ConstructAfterPDCMessageGroup()
        {
            FwMsgGrp objMsgGrp = new FwMsgGrp();
            objMsgGrp.cfgType = FwMsgCfgType.GeneralMsgCtrl;

            // IsTesterCommEn stays false while the entries are encoded and is set back to true at
            // the end, even when an exception cuts construction short.
            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;


            FwMsgCfg objMsgCondition = new FwMsgCfg();

            try
            {
                //Configure the PS_RDY after Accept with a 920ms delay
                m_ObjConfHelp.m_objPDCtrl.Config_PS_RDY(PS_RDY_Type.PS_RDY_AfterAccept, true, true, 920, true, true);
                // AddRange copies the buffer's current contents into this entry's list, so later
                // changes to the m_databuffer_PDC list leave entries already added unchanged.
                objMsgCondition.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objMsgGrp.msgList.Add(objMsgCondition);

                // A new FwMsgCfg per step keeps each setting in its own entry.
                objMsgCondition = new FwMsgCfg();
                // Disables the tester's PS_RDY message. The last entry calls the same method with
                // null and true.
                m_ObjConfHelp.m_objPDCtrl.ConfigureTesterDisableMessages(new List<TesterDisableMessages>()
                                {
               TesterDisableMessages.PS_RDY,
                                }, false, false);
                objMsgCondition.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objMsgGrp.msgList.Add(objMsgCondition);


                objMsgCondition = new FwMsgCfg();
                // PS_Ready is configured with a count of 1 as the third entry.
                m_ObjConfHelp.m_objPDCtrl.CfgCnt_Not_To_Send_Packet(1, MsgType.PS_Ready, VDM_CMD.StructuredVDM, false);
                objMsgCondition.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objMsgGrp.msgList.Add(objMsgCondition);



                objMsgCondition = new FwMsgCfg();
                // FRS_Signal_Init takes no arguments. Its buffer becomes the fourth entry, after
                // the three PS_RDY settings and before the 5-delay entry and the null disable
                // entry.
                m_ObjConfHelp.m_objPDCtrl.FRS_Signal_Init();
                objMsgCondition.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objMsgGrp.msgList.Add(objMsgCondition);


                //Configure the T_PSSourceOn_Timeout to Norm Value
                objMsgCondition = new FwMsgCfg();
                // Same call as the first entry, with a delay argument of 5 instead of 920.
                m_ObjConfHelp.m_objPDCtrl.Config_PS_RDY(PS_RDY_Type.PS_RDY_AfterAccept, true, true, 5, true, true);
                objMsgCondition.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objMsgGrp.msgList.Add(objMsgCondition);

                objMsgCondition = new FwMsgCfg();
                // Passing a null list with true is the counterpart of the earlier PS_RDY disable
                // entry.
                m_ObjConfHelp.m_objPDCtrl.ConfigureTesterDisableMessages(null, true, false);
                objMsgCondition.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objMsgGrp.msgList.Add(objMsgCondition);


            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }

            // Assigned outside the try block, so after an exception the group still holds the
            // entries added before it.
            m_ObjConfHelp.MessageGroup_AfterPDC = objMsgGrp;

            m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;

            // Returns true in every case, including after a caught exception.
            return true;

        }

        #endregion Helper Methods.
    }
}
