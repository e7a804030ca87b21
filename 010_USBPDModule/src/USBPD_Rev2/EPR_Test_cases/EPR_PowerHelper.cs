/*
 * Runs checks on a captured USB PD trace and on sampled VBUS and IBUS channels, and writes Pass,
 * Fail, Incomplete or Manual outcomes with descriptions into PDTestResult objects. The message
 * checks find an atomic message sequence in an AMS index range through
 * PDValidationHelper.GetDesiredAMS. They then read the message at each expected element's
 * ObtainedPDMsgIndex, either from the port A stream's TotalmsgList or from a caller's list, and
 * test its fields. The VBUS checks take voltage limits from Find_vSrcNew_Min_Voltage and
 * Find_vSrcNew_Max_Voltage, find where VBUS crosses one of them, and average the channel over a
 * window. PrimaryCheck needs updateLastSrcCapMsg to return a message before it walks the
 * EPR_Request sequences, and it calls CurrentCheck last. Most methods catch and log exceptions,
 * and then return whatever their result variable held at that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TestCaseHelper;
using NorveVo.AMS_validation;
using SelvaDex;
using USB_PDModule.USBPD_Rev2.Common_procedure;
using AppFrameWork;
using PDChannels = AppFrameWork.LSADC_Channel;

namespace USB_PDModule.USBPD_Rev2.EPR_Test_cases
{
    /// <summary>
    /// Keeps no state of its own beyond the two helper references set by the constructor, so every
    /// method works only from its arguments, those helpers and the FWAppObj.FWHost data manager.
    /// </summary>
    public class EPR_PowerHelper
    {
        /// <summary>
        /// Used for AMS lookup, incomplete-sequence reporting, PDO element checks, message searches
        /// in lists and the voltage checks during Accept and PS_RDY.
        /// </summary>
        public PDValidationHelper m_ObjPD2Helper = null;
        /// <summary>
        /// Supplies StrmServ, whose port A TotalmsgList is indexed by obtained message indices in
        /// EPR_EnterMessageCheck and PrimaryCheck. It is also handed to the common procedure built
        /// in CP3_5.
        /// </summary>
        public USBPDConfigHelper m_ObjConfHelp = null;
        /// <summary>
        /// Neither argument is checked for null, so a null helper shows up later as an exception
        /// caught inside the method that uses it.
        /// </summary>
        public EPR_PowerHelper(PDValidationHelper objValHelper, USBPDConfigHelper objConfigHelper)
        {
            m_ObjPD2Helper = objValHelper;
            m_ObjConfHelp = objConfigHelper;
        }

        /// <summary>
        /// Finds the EPR_Mode_Enter sequence in the range, then its Ext_Src_Cap_Check child, and
        /// returns the message that ConsiderTheLastChunkMessage picks from the child's chunk
        /// details. Each failure along that path records a result on objTestCase and falls through
        /// to return null. PrimaryCheck treats null as the signal to skip all EPR_Request checks.
        /// </summary>
        public PDMessage updateLastSrcCapMsg(int iStAMS, int iSpAMS, PDTestResult objTestCase)
        {
            PDMessage objSrcCap = null;
            try
            {
                GetDesiredAMS_Param param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_Enter, SOP_TYPE.SOP);
                // The true flag is passed through to GetDesiredAMS, which decides its meaning, as
                // is the false passed by the Power_negotiation lookups below.
                AtomicMessageSequence amsPwrNego = m_ObjPD2Helper.GetDesiredAMS(param, true);
                if (amsPwrNego != null)
                {
                    // Only a Complete parent is searched for the child. Any other status is
                    // reported by UpdateInComplete_Seq, which writes its own description.
                    if (amsPwrNego.AMSCompletionStatus == AMSStatus.Complete)
                    {
                        GetDesiredAMS_Param param1 = new GetDesiredAMS_Param(AMSName.Ext_Src_Cap_Check, SOP_TYPE.SOP);
                        AtomicMessageSequence amsExtSrcCap = amsPwrNego.GetDesiredChildList(param1);
                        if (amsExtSrcCap != null)
                        {
                            // Here an index of 0 is handled with the negatives as "not captured",
                            // because the test is > 0. The other methods in this class treat only
                            // negative indices that way.
                            int iObtdSrcCap = amsExtSrcCap.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            if (iObtdSrcCap > 0)
                            {
                                PDMessage objChunkMsg = null;
                                // Extended source capabilities can span several chunks. The helper
                                // fills objChunkMsg from ChunkDetails, and whatever it leaves
                                // there is returned with no further check.
                                m_ObjPD2Helper.ConsiderTheLastChunkMessage(amsExtSrcCap.ExpAMS.AmsElement[0].ChunkDetails, ref objChunkMsg);
                                return objChunkMsg;
                            }
                            else
                            {
                                objTestCase.UpdateTestResult(TestResult.Fail);
                                objTestCase.UpdateTestDesc(string.Format("Check the packet index for {0} message in {1} sequence and confirm the failure", MsgType.Ext_Src_Cap.DeclaredName(), AMSName.Ext_Src_Cap_Check.DeclaredName()), -1);
                            }
                        }
                        else
                        {
                            objTestCase.UpdateTestResult(TestResult.Fail);
                            objTestCase.UpdateTestDesc(string.Format("Check the {0} sequence and confirm the failure", AMSName.Ext_Src_Cap_Check.DeclaredName()), -1);
                        }
                    }
                    else
                    {
                        m_ObjPD2Helper.UpdateInComplete_Seq(objTestCase, amsPwrNego);
                    }
                }
                else
                {
                    objTestCase.UpdateTestResult(TestResult.Fail);
                    objTestCase.UpdateTestDesc(string.Format("Check the {0} sequence and confirm the failure", AMSName.EPR_Mode_Enter.DeclaredName()), -1);
                }

            }
            catch (Exception ex)
            {
                // Only logged, so objTestCase gets no failure entry from an exception and the
                // caller simply receives null.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // objSrcCap is never reassigned, so every path other than the early return in the
            // success branch yields null.
            return objSrcCap;
        }

        /// <summary>
        /// Method to validate the EPR Mode Capable field in the Source Capabilities message sent by the DUT
        /// </summary>
        /// <param name="objTestCase_Check1"></param>
        /// <param name="iStAMS"></param>
        /// <param name="iSpAMS"></param>
        /// <param name="msgList"></param>
        /// <returns></returns>
        public bool EPR_Mode_CapableCheck(PDTestResult objTestCase_Check1, int iStAMS, int iSpAMS, List<PDMessage> msgList)
        {
            // Becomes true only when a Src_Cap sent by the UUT is found and its IsEPRModeSupported
            // field is nonzero.
            bool bEPRModeCapable = false;
            try
            {
                GetDesiredAMS_Param param = null;
                AtomicMessageSequence amsEPRCapableCheck = null;
                // The sequence searched depends on the DUT role. A Source DUT needs an
                // EPR_Get_Sink_Cap message in msgList, and that message's IsTesterMsg is passed as
                // the lookup flag. Without such a message the sequence stays null and the generic
                // "Check the AMS" failure is recorded. Every other DUT type looks for
                // Power_negotiation with the flag false.
                if (ModuleHelper.DUTType == USBPDDeviceType.Source)
                {
                    // List.Find returns the first match in list order, so only the earliest
                    // EPR_Get_Sink_Cap in msgList decides the flag.
                    PDMessage objStsReq = msgList.Find(x => x.msgType == MsgType.EPR_Get_Sink_Cap);
                    if (objStsReq != null)
                    {
                        param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Src_Cap_Check, SOP_TYPE.SOP);
                        amsEPRCapableCheck = m_ObjPD2Helper.GetDesiredAMS(param, objStsReq.IsTesterMsg);
                    }
                }
                else
                {
                    param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.Power_negotiation, SOP_TYPE.SOP);
                    amsEPRCapableCheck = m_ObjPD2Helper.GetDesiredAMS(param, false);
                }
                if (amsEPRCapableCheck != null)
                {
                    if (amsEPRCapableCheck.AMSCompletionStatus == AMSStatus.Complete)
                    {
                        // This index marks where the sequence begins in the capture. It becomes
                        // the lower bound for the Src_Cap search below.
                        int iMsgInd = amsEPRCapableCheck.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        if (iMsgInd < 0)
                        {
                            objTestCase_Check1.UpdateTestResult(TestResult.Fail);
                            objTestCase_Check1.UpdateTestDesc(string.Format("Couldn't capture {0} {1} sequence", OriginType.TX.DeclaredName(), AMSName.Power_negotiation.DeclaredName()), -1);
                        }
                        else
                        {
                            // A Nak_Rcvd secondary status is reported as a Not_Supported reply and
                            // fails before any voltage or field check runs.
                            if (amsEPRCapableCheck.SecAMSStat == AMSStatus_Secondary.Nak_Rcvd)
                            {
                                objTestCase_Check1.UpdateTestResult(TestResult.Fail);
                                objTestCase_Check1.UpdateTestDesc(string.Format("{0} respond with {1} message", OriginType.TX.DeclaredName(), MsgType.Not_Supported.DeclaredName()), -1);
                            }
                            else
                            {
                                // The helper's voltage check writes to the same result object
                                // before the field check adds its own result and description.
                                m_ObjPD2Helper.CheckVoltageValueForAMS(amsEPRCapableCheck, objTestCase_Check1);

                                // Takes the first Src_Cap not sent by the tester whose
                                // ActualGlobalIndex is at or after iMsgInd. For example, with
                                // iMsgInd 40 and UUT Src_Cap messages at 12 and 45, the one at 45
                                // is used.
                                PDMessage msg = msgList.Find(x => x.msgType == MsgType.Src_Cap && x.ActualGlobalIndex >= iMsgInd && !x.IsTesterMsg);
                                if (msg != null && msg.msgType == MsgType.Src_Cap)
                                {
                                    objTestCase_Check1.MapPacketDetails(msg, objTestCase_Check1);
                                    // Only the first PDO of the Src_Cap is examined. An empty
                                    // PdoList throws, the catch logs it, and the method returns
                                    // false without a result for this check.
                                    uint value = msg.PdoList[0].GetPDOElement(PDOEnum.IsEPRModeSupported).ParamValue;
                                    // A zero fails. Any nonzero value passes and is the only way
                                    // this method returns true. The raw value is written into the
                                    // description in both cases.
                                    if (value == 0) // CP3_3 check
                                    {
                                        objTestCase_Check1.UpdateTestResult(TestResult.Fail);
                                    }
                                    else
                                    {
                                        objTestCase_Check1.UpdateTestResult(TestResult.Pass);
                                        bEPRModeCapable = true;
                                    }
                                    objTestCase_Check1.UpdateTestDesc(string.Format("EPR Mode capable set to {0} in {1} message sent by {2} at protocol index {3}", value, msg.msgType.DeclaredName(), OriginType.TX.DeclaredName(), msg.ActualGlobalIndex), -1);
                                }
                                else
                                {
                                    objTestCase_Check1.UpdateTestResult(TestResult.Fail);
                                    objTestCase_Check1.UpdateTestDesc(string.Format("{0} failed to send the {1} message", OriginType.TX.DeclaredName(), MsgType.Src_Cap.DeclaredName()), -1);
                                }
                            }
                        }
                    }
                    else
                        m_ObjPD2Helper.UpdateInComplete_Seq(objTestCase_Check1, amsEPRCapableCheck);
                }
                else
                {
                    objTestCase_Check1.UpdateTestResult(TestResult.Fail);
                    objTestCase_Check1.UpdateTestDesc("Check the AMS and confirm the failure", -1);
                }
            }
            catch (Exception ex)
            {
                // Logged only. The returned flag is whatever it was when the exception was thrown.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bEPRModeCapable;
        }

        /// <summary>
        /// Method to Validate Power Negotiation AMS to verify the Request message contains EPR Mode capable field set to 0 or 1.
        /// </summary>
        /// <param name="objtestCase_Check1"></param>
        /// <param name="iStAMS"></param>
        /// <param name="iSpAMS"></param>
        /// <param name="totalMsgListCount"></param>
        /// <returns></returns>
        public bool EPR_Mode_Request(PDTestResult objtestCase_Check1, int iStAMS, int iSpAMS, int totalMsgListCount)
        {
            // Set to true only when the Request's bit test below yields 1.
            bool bEPRModeEnable = false;
            try
            {
                GetDesiredAMS_Param param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.Power_negotiation, SOP_TYPE.SOP);
                AtomicMessageSequence amsTSTEPRModeCheckRxRequest = m_ObjPD2Helper.GetDesiredAMS(param, false);
                if (amsTSTEPRModeCheckRxRequest != null)
                {
                    if (amsTSTEPRModeCheckRxRequest.AMSCompletionStatus == AMSStatus.Complete)
                    {
                        int iMsgInd = amsTSTEPRModeCheckRxRequest.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        // A missing first element is reported as Incomplete here, whereas
                        // EPR_Mode_CapableCheck records Fail for the same condition.
                        if (iMsgInd < 0)
                        {
                            objtestCase_Check1.UpdateTestResult(TestResult.Incomplete);
                            objtestCase_Check1.UpdateTestDesc(string.Format("Couldn't capture Tester's {0} sequence", AMSName.Power_negotiation.DeclaredName()), -1);
                        }
                        else
                        {
                            m_ObjPD2Helper.CheckVoltageValueForAMS(amsTSTEPRModeCheckRxRequest, objtestCase_Check1);
                            // The Request is taken as the second expected element of the
                            // Power_negotiation sequence, and its obtained index addresses the
                            // port A TotalmsgList directly.
                            int iReqInd = amsTSTEPRModeCheckRxRequest.ExpAMS.AmsElement[1].ObtainedPDMsgIndex; 
                            PDMessage msg = m_ObjPD2Helper.DataStrmService.ObjCClinestreamer_PortA.TotalmsgList[iReqInd];
                            if (msg != null)
                            {
                                // Packet details are mapped before the result is decided, so they
                                // are attached whether the check passes or fails.
                                objtestCase_Check1.MapPacketDetails(msg, objtestCase_Check1);
                                // Here check the RDO in the Request packet
                                uint value = (msg.PdoList[0].PdoRawData >> 22) & 0x01;
                                // The shift and mask above isolate bit 22 of the first data
                                // object's raw word. For example, raw 0x00400000 gives 1 and
                                // passes, while raw 0x003FFFFF gives 0 and fails.
                                if (value == 0) // CP3_4 check
                                {
                                    objtestCase_Check1.UpdateTestResult(TestResult.Fail);
                                    objtestCase_Check1.UpdateTestDesc("Check failed since the EPR mode capable field is set to 0 in the Request message sent by UUT at the protocol index" + msg.ActualGlobalIndex, -1);
                                }
                                else
                                {
                                    objtestCase_Check1.UpdateTestResult(TestResult.Pass);
                                    objtestCase_Check1.UpdateTestDesc(string.Format("EPR Mode capable set to 1 in Request message at protocol index {0}", msg.ActualGlobalIndex), -1);
                                    bEPRModeEnable = true;
                                }
                            }
                            else
                            {
                                objtestCase_Check1.UpdateTestResult(TestResult.Fail);
                                objtestCase_Check1.UpdateTestDesc("DUT failed to send the Request message", -1);
                            }
                        }
                    }
                    else
                        m_ObjPD2Helper.UpdateInComplete_Seq(objtestCase_Check1, amsTSTEPRModeCheckRxRequest);
                }
                else
                {
                    // A missing Power_negotiation sequence is recorded as Incomplete rather than
                    // Fail.
                    objtestCase_Check1.UpdateTestResult(TestResult.Incomplete);
                    objtestCase_Check1.UpdateTestDesc("Check the Power Negotiation AMS and confirm the failure", -1);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bEPRModeEnable;
        }

        /// <summary>
        /// CP4.1, EPR_Enter Message verification Method
        /// </summary>
        /// <param name="objAssertion"></param>
        /// <param name="msgList"></param>
        /// <returns></returns>
        public bool EPR_EnterMessageCheck(int iStAMS, int iSpAMS, List<PDMessage> msgList, PDTestResult objAssertion, bool isPass, bool isPowerAsSourceSet = false, bool isPriority = false)
        {
            // The isPass argument that comes in is always overwritten, so the caller's value never
            // affects the result. It is only set to false on the two "sequence missing" paths.
            isPass = true;
            try
            {
                int AMSIndex = -1;
                GetDesiredAMS_Param param = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.EPR_Mode_Enter, SOP_TYPE.SOP);
                // Finds the EPR_Mode_Enter sequence in the range. Both exits below that set isPass
                // to false concern this sequence or its first element.
                AtomicMessageSequence amsEPRMode1 = m_ObjPD2Helper.GetDesiredAMS(param, true);
                if (amsEPRMode1 != null)
                {
                    AMSIndex = amsEPRMode1.AmsIndex;
                    int indexEPRMode = amsEPRMode1.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    // A negative index, or one not less than the count, means the first element
                    // was not captured, and the sequence is reported as Incomplete.
                    if (indexEPRMode < 0 || !(indexEPRMode < msgList.Count))
                    {
                        isPass = false;
                        objAssertion.UpdateTestResult(TestResult.Incomplete);
                        objAssertion.UpdateTestDesc("Check the EPR_Mode_Enter AMS sequence and confirm the failure", -1);
                    }
                    else
                    {
                        // The range check above uses msgList.Count, but the message comes from the
                        // stream's TotalmsgList, so the caller's msgList is expected to share that
                        // list's indexing.
                        PDMessage msg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[indexEPRMode];
                        // Checks run only for a tester-sent EPR_Mode message whose secondary type
                        // equals 0xA7. Any other message leaves isPass true and records nothing.
                        if (msg.msgType == MsgType.EPR_Mode && (int)msg.msgTypeSec == 0xA7 && msg.IsTesterMsg)
                        {
                            // 140 W is the default target. It is replaced only when
                            // isPowerAsSourceSet is true and the VIF element is found.
                            double requiredPDP = 140d;
                            if (isPowerAsSourceSet)
                            {
                                // Reads the mPPS1_TarPWR static port element from the VIF model.
                                // The false argument is passed through to
                                // GetVIFComponentModel_CTS.
                                VIFElementClass objVIFElementClass = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.mPPS1_TarPWR);

                                if (objVIFElementClass != null) // requiredPDP ranges in Watts
                                {
                                    // SpecVal is divided by PDSpecLimits.Thousand, and the
                                    // quotient becomes the expected Data field value.
                                    requiredPDP = objVIFElementClass.SpecVal / PDSpecLimits.Thousand;
                                }
                                else
                                {
                                    // Recording Fail does not stop the method. Both field checks
                                    // below still run, comparing the Data field against the 140
                                    // default.
                                    objAssertion.UpdateTestDesc($"{USB_PD_Module_C2_Enums.mPPS1_TarPWR.DeclaredName()} not found in VIF file");
                                    objAssertion.UpdateTestResult(TestResult.Fail);
                                }
                            }

                            /////check epr_mode message action is equal to 1
                            m_ObjPD2Helper.CheckPDOElement(objAssertion, PDOEnum.EPR_MODE_ACTION, 1, msg, 0, true,
                                string.Format("Action field set to 1(Enter) at protocol index {0}", msg.ActualGlobalIndex));

                            ////check epr_mode message data is equal to the required PDP
                            m_ObjPD2Helper.CheckPDOElement(objAssertion, PDOEnum.EPR_MODE_DATA, requiredPDP, msg, 0, true,
                                string.Format("Data field set to 140W at protocol index {0}", msg.ActualGlobalIndex));

                            // The second expected element's message is what CP3_5 receives as the
                            // tester's EPR enter message. CP3_5 runs after both field checks, so
                            // its result is applied to objAssertion last.
                            int iEREnterInd = amsEPRMode1.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                            PDMessage EREnterGoodCRCmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iEREnterInd];

                            CP3_5(iStAMS, iSpAMS, objAssertion, amsEPRMode1, EREnterGoodCRCmsg);
                        }
                    }
                }
                else
                {
                    isPass = false;
                    // Reached only when no sequence was found, so the helper is handed a null
                    // sequence.
                    m_ObjPD2Helper.UpdateInComplete_Seq(objAssertion, amsEPRMode1);
                }
            }
            catch (Exception ex)
            {
                // Logged only. isPass keeps the value it had when the exception was thrown, which
                // is usually true.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // The return value says only whether the sequence and its first element were present.
            // The field checks and CP3_5 report solely through objAssertion, so true does not
            // imply that objAssertion passed.
            return isPass;
        }

        /// <summary>
        /// Gives the lower VBUS limit. Fixed and EPR_AVS use 95% of actVoltage, so 20 V gives 19 V.
        /// AVS and Programmable use pdoMinVoltage unchanged. Any other supply type returns 0, as
        /// does an exception.
        /// </summary>
        public double Find_vSrcNew_Min_Voltage(PowerSupplyType supplyType, double actVoltage, double pdoMinVoltage)
        {
            double dVoltageMin = 0;
            try
            {
                if (supplyType == PowerSupplyType.Fixed)
                {
                    dVoltageMin = (actVoltage) * 0.95;
                }
                else if (supplyType == PowerSupplyType.AVS)
                {
                    dVoltageMin = pdoMinVoltage;
                }
                else if (supplyType == PowerSupplyType.Programmable)
                {
                    dVoltageMin = pdoMinVoltage;
                }
                else if (supplyType == PowerSupplyType.EPR_AVS)
                {
                    dVoltageMin = (actVoltage) * 0.95;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return dVoltageMin;
        }

        /// <summary>
        /// Gives the upper VBUS limit. Fixed and EPR_AVS use 105% of actVoltage, so 28 V gives 29.4
        /// V. AVS and Programmable use pdoMaxVoltage unchanged. Any other supply type returns 0.
        /// </summary>
        public double Find_vSrcNew_Max_Voltage(PowerSupplyType supplyType, double actVoltage, double pdoMaxVoltage)
        {
            double dVoltageMax = 0;
            try
            {
                if (supplyType == PowerSupplyType.Fixed)
                {
                    dVoltageMax = (actVoltage) * 1.05;
                    // The 5 V exception applies to Fixed only and needs an exact 5, so 5.0 gives
                    // 5.5 V instead of 5.25 V. EPR_AVS at 5 V stays at 5.25 V.
                    if (actVoltage == 5)
                    {
                        dVoltageMax = 5.5;
                    }
                }
                else if (supplyType == PowerSupplyType.AVS)
                {
                    dVoltageMax = pdoMaxVoltage;
                }
                else if (supplyType == PowerSupplyType.Programmable)
                {
                    dVoltageMax = pdoMaxVoltage;
                }
                else if (supplyType == PowerSupplyType.EPR_AVS)
                {
                    dVoltageMax = (actVoltage) * 1.05;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return dVoltageMax;
        }

        /// <summary>
        /// Checks that the average VBUS over the interval window lies strictly between the
        /// supply-type limits. The window starts where VBUS first crosses a limit after startTime,
        /// or at startTime when no crossing is found or the voltage did not change. prevVolt and
        /// presVolt decide only whether a crossing is searched for.
        /// </summary>
        public void ValidateVBUSWithIn_tSrcSettle(PDTestResult valTestResult, double prevVolt, double presVolt, double startTime, double interval,
                                                                                        bool isHighPDO, PowerSupplyType supplyType, double voltage, double minVoltage)
        {
            try
            {
                double dMinVol = 0;
                double dMaxVol = 0;

                double dVoltageMin = Find_vSrcNew_Min_Voltage(supplyType, voltage, minVoltage);
                // voltage is passed as pdoMaxVoltage, so for AVS and Programmable supplies the
                // upper bound equals the target voltage while the lower bound comes from
                // minVoltage.
                double dVoltageMax = Find_vSrcNew_Max_Voltage(supplyType, voltage, voltage);

                // Appears only in the result text. The length of the averaging window is set by
                // interval.
                double tSrcRdyMaxTime = 700; // ms
                double dVolatageInv = dVoltageMax;
                long dClockTick = 0;
                double dValueToCheck = 0;

                // A rising transition (isHighPDO) searches for VBUS passing upward through the
                // lower limit. A falling one searches for VBUS dropping through the upper limit.
                // Both searches use the span argument 390 from startTime.
                if (prevVolt != presVolt)
                {
                    if (isHighPDO)
                    {
                        dClockTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(PDChannels.PD_VBUS_Chl, startTime, 390, dVoltageMin, true);// startTime + 390 for CP4.1((vSrcValid)
                    }
                    else
                    {
                        //CP4.3, 5V Transition
                        dClockTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(PDChannels.PD_VBUS_Chl, startTime, 390, dVolatageInv, false);// startTime + 390 for CP4.1((vSrcValid)
                    }
                    dValueToCheck = startTime;
                    // -1 means no crossing was found, and the window then starts at startTime.
                    if (dClockTick != -1)
                        dValueToCheck = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(dClockTick);
                }
                else
                {
                    // With no voltage change there is no edge to find, so measurement starts at
                    // startTime.
                    dValueToCheck = startTime;
                }

                // A zero time from the tick conversion is replaced by startTime, and the log line
                // records which edge and threshold were sought.
                if (dValueToCheck == 0)
                {
                    dValueToCheck = startTime;
                    if (isHighPDO)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE_INFO, $"vSrcReadyCrossInTime == 0 - assigned value {startTime} value to check {dVoltageMin} Rising edge");
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE_INFO, $"vSrcReadyCrossInTime == 0 - assigned value {startTime} value to check {dVolatageInv} Falling edge");
                    }
                }

                // Returns the window average and, through the out parameters, the smallest and
                // largest samples. Both extremes are used in the pass decision below.
                double vBusDuring_tSrcsettle = FWAppObj.FWHost.RTDataManager.GetAverageValue(LSADC_Channel.PD_VBUS_Chl, dValueToCheck, interval, out dMinVol, out dMaxVol, true);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE_INFO, $"startTime:{dValueToCheck},vbus_during_tSrcsettle:{vBusDuring_tSrcsettle},presVolt:{presVolt},vBusMin:{dMinVol},vBusMax:{dMaxVol}");

                // Both bounds are strict, so an average exactly on a limit fails. For example, a
                // Fixed 20 V target gives 19 and 21, and an average of 20.3 V is in range.
                if (vBusDuring_tSrcsettle < dVoltageMax && vBusDuring_tSrcsettle > dVoltageMin)
                {
                    // Beyond the average, a rising transition passes only if the window's largest
                    // sample is positive, and a falling one only if its smallest sample is
                    // positive.
                    if (isHighPDO)
                    {
                        if (dMaxVol > 0)
                        {
                            valTestResult.UpdateTestResult(TestResult.Pass);
                            valTestResult.UpdateTestDesc($"[PASS]:vSrcValid limits until tSrcSettle_Max({tSrcRdyMaxTime}ms): Obtained voltage = {vBusDuring_tSrcsettle.ToString("#.####")}V, Expected voltage limit[{dVoltageMin}~{dVoltageMax}].vSrcValid Measured from {dValueToCheck}s");
                        }
                        else
                        {
                            valTestResult.UpdateTestResult(TestResult.Fail);
                            valTestResult.UpdateTestDesc($"[FAIL]:vSrcValid limits until tSrcSettle_Max({tSrcRdyMaxTime}ms): Obtained voltage = {vBusDuring_tSrcsettle.ToString("#.####")}V, Expected voltage limit[{dVoltageMin}~{dVoltageMax}].vSrcValid Measured from {dValueToCheck}s");
                        }
                    }
                    else
                    {
                        if (dMinVol > 0)
                        {
                            valTestResult.UpdateTestResult(TestResult.Pass);
                            valTestResult.UpdateTestDesc($"[PASS]:vSrcValid limits until tSrcSettle_Max({tSrcRdyMaxTime}ms): Obtained voltage = {vBusDuring_tSrcsettle.ToString("#.####")}V, Expected voltage limit[{dVoltageMin}~{dVoltageMax}].vSrcValid Measured from {dValueToCheck}s");
                        }
                        else
                        {
                            valTestResult.UpdateTestResult(TestResult.Fail);
                            valTestResult.UpdateTestDesc($"[FAIL]:vSrcValid limits until tSrcSettle_Max({tSrcRdyMaxTime}ms): Obtained voltage = {vBusDuring_tSrcsettle.ToString("#.####")}V, Expected voltage limit[{dVoltageMin}~{dVoltageMax}].vSrcValid Measured from {dValueToCheck}s");
                        }

                    }
                }
                else
                {

                    valTestResult.UpdateTestResult(TestResult.Fail);
                    valTestResult.UpdateTestDesc($"[FAIL]:vSrcValid limits until tSrcSettle_Max({tSrcRdyMaxTime}ms): Obtained voltage = {vBusDuring_tSrcsettle.ToString("#.####")}V, Expected voltage limit[{dVoltageMin}~{dVoltageMax}].vSrcValid Measured from {dValueToCheck}s");
                }


            }
            catch (Exception ex)
            {
                // Logged with the method name. valTestResult gets no entry when an exception
                // occurs.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE_INFO, "ValidateVBUSWithIn_tSrcSettle" + ex);
            }

        }

        /// <summary>
        /// Works like ValidateVBUSWithIn_tSrcSettle: same limits, crossing search, fallback start
        /// and strict range test. The differences are the vSrcNew wording and that the sample test
        /// on the extremes is swapped between rising and falling transitions.
        /// </summary>
        public void ValidateVBUSAfter_tSrcSettle(PDTestResult valTestResult, double prevVolt, double presVolt, double startTime, double interval,
                                                                                        bool isHighPDO, PowerSupplyType supplyType, double voltage, double minVoltage)
        {
            try
            {
                double dMinVol = 0;
                double dMaxVol = 0;

                double dVoltageMin = Find_vSrcNew_Min_Voltage(supplyType, voltage, minVoltage);
                double dVoltageMax = Find_vSrcNew_Max_Voltage(supplyType, voltage, voltage);

                double tSrcRdyMaxTime = 700; // ms
                double dValInv = dVoltageMax;
                long dClockTick = 0;
                double dValueToCheck = 0;

                // Same edge search as the within-tSrcSettle check. Only the window placement
                // changes, through the caller's startTime and interval.
                if (prevVolt != presVolt)
                {
                    if (isHighPDO)
                    {
                        dClockTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(PDChannels.PD_VBUS_Chl, startTime, 390, dVoltageMin, true);// startTime + 390 for CP4.1((vSrcValid)

                    }
                    else
                    {
                        //CP4.3, 5V Transition
                        dClockTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(PDChannels.PD_VBUS_Chl, startTime, 390, dValInv, false);// startTime + 390 for CP4.1((vSrcValid)
                    }
                    dValueToCheck = startTime;
                    if (dClockTick != -1)
                        dValueToCheck = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(dClockTick);
                }
                else
                {
                    dValueToCheck = startTime;
                }

                // A zero crossing time falls back to startTime, matching the other VBUS checks.
                if (dValueToCheck == 0)
                {
                    dValueToCheck = startTime;
                    if (isHighPDO)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE_INFO, $"vSrcReadyCrossInTime == 0 - assigned value {startTime} value to check {dVoltageMin} Rising edge");
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE_INFO, $"vSrcReadyCrossInTime == 0 - assigned value {startTime} value to check {dValInv} Falling edge");
                    }
                }

                double vBusDuring100ms = FWAppObj.FWHost.RTDataManager.GetAverageValue(LSADC_Channel.PD_VBUS_Chl, dValueToCheck, interval, out dMinVol, out dMaxVol, true);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE_INFO, $"startTime:{dValueToCheck},vbus_after_100ms:{vBusDuring100ms},presVolt:{presVolt},vBusMin:{dMinVol},vBusMax:{dMaxVol}");

                // Strict bounds again. With Fixed 9 V, for example, the limits are 8.55 and 9.45,
                // and an average of 9.45 fails.
                if (vBusDuring100ms > dVoltageMin && vBusDuring100ms < dVoltageMax)
                {
                    // Here a rising transition needs a positive smallest sample and a falling one
                    // needs a positive largest sample, the reverse of the within-tSrcSettle check.
                    if (isHighPDO)
                    {
                        if (dMinVol > 0)
                        {
                            valTestResult.UpdateTestResult(TestResult.Pass);
                            valTestResult.UpdateTestDesc($"[PASS]:vSrcNew limits between tSrcSettle_Max({tSrcRdyMaxTime}ms) and tSrcSettle_Max+100ms: Obtained voltage = {vBusDuring100ms.ToString("#.####")}V, Expected voltage limit[{dVoltageMin}~{dVoltageMax}].vSrcNew Measured from {dValueToCheck}s");
                        }
                        else
                        {
                            valTestResult.UpdateTestResult(TestResult.Fail);
                            valTestResult.UpdateTestDesc($"[FAIL]:vSrcNew limits between tSrcSettle_Max({tSrcRdyMaxTime}ms) and tSrcSettle_Max+100ms: Obtained voltage = {vBusDuring100ms.ToString("#.####")}V, Expected voltage limit[{dVoltageMin}~{dVoltageMax}].vSrcNew Measured from {dValueToCheck}s");
                        }
                    }
                    else
                    {
                        if (dMaxVol > 0)
                        {
                            valTestResult.UpdateTestResult(TestResult.Pass);
                            valTestResult.UpdateTestDesc($"[PASS]:vSrcNew limits between tSrcSettle_Max({tSrcRdyMaxTime}ms) and tSrcSettle_Max+100ms: Obtained voltage = {vBusDuring100ms.ToString("#.####")}V, Expected voltage limit[{dVoltageMin}~{dVoltageMax}].vSrcNew Measured from {dValueToCheck}s");
                        }
                        else
                        {
                            valTestResult.UpdateTestResult(TestResult.Fail);
                            valTestResult.UpdateTestDesc($"[FAIL]:vSrcNew limits between tSrcSettle_Max({tSrcRdyMaxTime}ms) and tSrcSettle_Max+100ms: Obtained voltage = {vBusDuring100ms.ToString("#.####")}V, Expected voltage limit[{dVoltageMin}~{dVoltageMax}].vSrcNew Measured from {dValueToCheck}s");
                        }

                    }
                }
                else
                {

                    valTestResult.UpdateTestResult(TestResult.Fail);
                    valTestResult.UpdateTestDesc($"[FAIL]:vSrcNew limits between tSrcSettle_Max({tSrcRdyMaxTime}ms) and tSrcSettle_Max+100ms: Obtained voltage = {vBusDuring100ms.ToString("#.####")}V, Expected voltage limit[{dVoltageMin}~{dVoltageMax}].vSrcNew Measured from {dValueToCheck}s");
                }


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE_INFO, "ValidateVBUSAfter_tSrcSettle" + ex);
            }

        }

        /// <summary>
        /// Same measurement steps as the two tSrcSettle checks. The result text uses the 720 ms
        /// figure, and isAfterTSrcSettle changes only the wording, not the window or the limits.
        /// </summary>
        public void ValidateVBUS_tSrcReady(PDTestResult valTestResult, double prevVolt, double presVolt, double startTime, double interval,
                                                        bool isHighPDO, PowerSupplyType supplyType, double voltage, double minVoltage, bool isAfterTSrcSettle = false)
        {
            try
            {
                double dMinVol = 0;
                double dMaxVol = 0;

                double dVoltageMin = Find_vSrcNew_Min_Voltage(supplyType, voltage, minVoltage);
                double dVoltageMax = Find_vSrcNew_Max_Voltage(supplyType, voltage, voltage);

                double tSrcReadyMaxTime = 720; // ms
                double dVoltageInv = dVoltageMax;
                long dClockTick = 0;
                double dValueToCheck = 0;

                // The edge search and the fallbacks match the other VBUS checks, so the same
                // startTime and interval give the same window.
                if (prevVolt != presVolt)
                {
                    if (isHighPDO)
                    {
                        dClockTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(PDChannels.PD_VBUS_Chl, startTime, 390, dVoltageMin, true);// startTime + 390 for vSrcValid)
                    }
                    else
                    {
                        //CP4.3, 5V Transition
                        dClockTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(PDChannels.PD_VBUS_Chl, startTime, 390, dVoltageInv, false);// startTime + 390 for vSrcValid)
                    }

                    dValueToCheck = startTime;
                    if (dClockTick != -1)
                        dValueToCheck = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(dClockTick);
                }
                else
                {
                    dValueToCheck = startTime;
                }

                if (dValueToCheck == 0)
                {
                    dValueToCheck = startTime;
                    if (isHighPDO)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE_INFO, $"vSrcReadyCrossInTime == 0 - assigned value {startTime} value to check {dVoltageMin} Rising edge");
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE_INFO, $"vSrcReadyCrossInTime == 0 - assigned value {startTime} value to check {dVoltageInv} Falling edge");
                    }
                }


                double vBusDuring_tSrcReadyTime = FWAppObj.FWHost.RTDataManager.GetAverageValue(LSADC_Channel.PD_VBUS_Chl, dValueToCheck, interval, out dMinVol, out dMaxVol, true);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE_INFO, $"startTime:{dValueToCheck},vbusValue:{vBusDuring_tSrcReadyTime},presVolt:{presVolt},vBusMin:{dMinVol},vBusMax:{dMaxVol}");

                bool isVoltageInRange = vBusDuring_tSrcReadyTime > dVoltageMin && vBusDuring_tSrcReadyTime < dVoltageMax;
                // Follows the within-tSrcSettle rule: a rising transition checks the largest
                // sample and a falling one the smallest. A pass needs this and the strict range
                // test.
                bool isLimitReached = isHighPDO ? (dMinVol > 0) : (dMaxVol > 0);

                // Only the label changes with isAfterTSrcSettle. The measurement itself is
                // identical either way.
                string sourceType = isAfterTSrcSettle ? "vSrcNew or vAvsNew" : "vSrcValid";

                string limitsCheck = isAfterTSrcSettle
                    ? $"between tSrcReady_Max_EPRMode({tSrcReadyMaxTime}ms) and tSrcReady_Max_EPRMode+100ms"
                    : $"until tSrcReady_Max_EPRMode({tSrcReadyMaxTime}ms)";

                string measuredFrom = isAfterTSrcSettle
                    ? $"Measured from {dValueToCheck}s"
                    : $"Measured from {dValueToCheck}s";

                if (isVoltageInRange && isLimitReached)
                {
                    valTestResult.UpdateTestResult(TestResult.Pass);
                    // The average is rounded to five decimals in the text only. The pass decision
                    // above used the unrounded value.
                    valTestResult.UpdateTestDesc($"[PASS]:{sourceType} limits {limitsCheck}: Obtained voltage = {Math.Round(vBusDuring_tSrcReadyTime,5)}V, Expected voltage limit[{dVoltageMin}~{dVoltageMax}].{sourceType} {measuredFrom}");
                }
                else
                {
                    valTestResult.UpdateTestResult(TestResult.Fail);
                    valTestResult.UpdateTestDesc($"[FAIL]:{sourceType} limits {limitsCheck}: Obtained voltage = {Math.Round(vBusDuring_tSrcReadyTime,5)}V, Expected voltage limit[{dVoltageMin}~{dVoltageMax}].{sourceType} {measuredFrom}");
                }
            }
            catch (Exception ex)
            {
                // Logged with the method name taken through reflection. No result is written.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE_INFO, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Derives the previous voltage and a ±5% window from an earlier request. A null message
        /// means 5 V, giving limits of 4.75 V and 5.5 V. A request at 20 V gives 19 V and 21 V.
        /// </summary>
        public void UpdatePreviousVoltage_Requested(PDMessage prevRequestMsg, out double dMinlimit, out double dMaxLimit, out double dPrevVolt)
        {
            dMinlimit = 0;
            dMaxLimit = 0;
            dPrevVolt = 0;

            try
            {
                if (prevRequestMsg == null)
                {
                    dPrevVolt = 5;
                }
                else
                {
                    PDOElement pdoIndexElement;
                    UsbPDHelper.TryGetPayloadMsgElement(prevRequestMsg.PdoList, PDOEnum.SrcCap_PDO_Index, out pdoIndexElement);

                    //Selection of valid last source PDO and extracting voltage value
                    PDOEnum pdoEnum = PDOEnum.FixedV_Min;
                    // A missing index element is tolerated here and simply keeps FixedV_Min.
                    if (pdoIndexElement != null && (int)pdoIndexElement.DecValue != 0)
                        pdoEnum = PDOEnum.FixedVAVS_Max;
                    PDOElement pdoVoltageElement = new PDOElement();
                    UsbPDHelper.TryGetPayloadMsgElement(prevRequestMsg.PdoList, pdoEnum, out pdoVoltageElement);
                    // A nonzero SrcCap_PDO_Index selects the AVS maximum voltage in place of
                    // FixedV_Min. A missing element throws, and then all three outputs stay 0.
                    dPrevVolt = pdoVoltageElement.DecValue;

                }
                dMinlimit = dPrevVolt - (dPrevVolt * 0.05);
                dMaxLimit = dPrevVolt + (dPrevVolt * 0.05);

                // An exact 5 V raises the upper limit from 5.25 V to 5.5 V. The lower limit stays
                // at 95%.
                if (dPrevVolt == 5)
                    dMaxLimit = 5.5;


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE_INFO, $"UpdatePreviousVoltage_Requested --> {ex}");
            }

        }

        /// <summary>
        /// Same computation as UpdatePreviousVoltage_Requested but without a try/catch, so any
        /// exception from the element lookups reaches the caller. pdoIndexElement is used here
        /// without a null test.
        /// </summary>
        public void UpdatePreviousVoltage(PDMessage prevRequestMsg, out double dMinlimit, out double dMaxLimit, out double dPrevVolt)
        {
            if (prevRequestMsg == null)
            {
                dPrevVolt = 5;
            }
            else
            {
                PDOElement pdoIndexElement;
                UsbPDHelper.TryGetPayloadMsgElement(prevRequestMsg.PdoList, PDOEnum.SrcCap_PDO_Index, out pdoIndexElement);

                //Selection of valid last source PDO and extracting voltage value
                PDOEnum pdoEnum = PDOEnum.FixedV_Min;
                if ((int)pdoIndexElement.DecValue != 0)
                    pdoEnum = PDOEnum.FixedVAVS_Max;
                // The out parameter replaces this new instance, so the voltage always comes from
                // whatever TryGetPayloadMsgElement assigns.
                PDOElement pdoVoltageElement = new PDOElement();
                UsbPDHelper.TryGetPayloadMsgElement(prevRequestMsg.PdoList, pdoEnum, out pdoVoltageElement);
                dPrevVolt = pdoVoltageElement.DecValue;
            }
            // For example, a previous 15 V gives limits of 14.25 V and 15.75 V. Only an exact 5 V
            // gets the 5.5 V upper limit below.
            dMinlimit = dPrevVolt - (dPrevVolt * 0.05);
            dMaxLimit = dPrevVolt + (dPrevVolt * 0.05);

            if (dPrevVolt == 5)
                dMaxLimit = 5.5;
        }

        /// <summary>
        /// Checks VBUS at the end of the Accept's GoodCRC against limits the caller supplies,
        /// usually from UpdatePreviousVoltage. pdoIndexElement only adds a PDO number to the text.
        /// </summary>
        public void Validate_VSrcNew_VAVSNew(PDTestResult objCheck5, PDMessage acceptGoodCRCPDMsg, double dMinlimit, double dMaxLimit, PDOElement pdoIndexElement)
        {
            try
            {
                double dMinVolt, dMaxVolt;
                // Averages a 1 ms window starting at the message's stop time.
                double dacceptVolt = FWAppObj.FWHost.RTDataManager.GetAverageValue(LSADC_Channel.PD_VBUS_Chl, acceptGoodCRCPDMsg.dStopTime,
                    0.001, out dMinVolt, out dMaxVolt, true);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE_INFO, "Voltage at Accept GoodCRC message :" + dacceptVolt.ToString() + " V");
                // Rounding to two decimals happens before the comparison. Limits 19–21 with a
                // reading of 21.004 become 21.00, which passes because the bounds are inclusive
                // here.
                dacceptVolt = Math.Round(dacceptVolt, 2);
                if (dacceptVolt < dMinlimit || dacceptVolt > dMaxLimit)
                {
                    objCheck5.UpdateTestResult(TestResult.Fail);

                    if (pdoIndexElement != null)
                    {
                        objCheck5.UpdateTestDesc(string.Format("[FAIL] PDO #{0}: Measured VBUS voltage at {1} message: {2}V at time {3}S. Expected range[{4}V ~ {5}V]",
                        pdoIndexElement.DecValue, MsgType.Accept.DeclaredName(), dacceptVolt.ToString(), acceptGoodCRCPDMsg.dStopTime, dMinlimit, dMaxLimit), -1);
                    }
                    else
                    {
                        objCheck5.UpdateTestDesc(string.Format("[FAIL] Measured VBUS voltage at {0} message: {1}V at time {2}S. Expected range[{3}V ~ {4}V]",
                        MsgType.Accept.DeclaredName(), dacceptVolt.ToString(), acceptGoodCRCPDMsg.dStopTime, dMinlimit, dMaxLimit), -1);
                    }
                }
                else
                {
                    objCheck5.UpdateTestResult(TestResult.Pass);

                    if (pdoIndexElement != null)
                    {
                        objCheck5.UpdateTestDesc(string.Format("PDO #{0}: Measured VBUS voltage at {1} message: {2}V at time {3}S. Expected range[{4}V ~ {5}V]",
                        pdoIndexElement.DecValue, MsgType.Accept.DeclaredName(), dacceptVolt.ToString(), acceptGoodCRCPDMsg.dStopTime, dMinlimit, dMaxLimit), -1);
                    }
                    else
                    {
                        objCheck5.UpdateTestDesc(string.Format("Measured VBUS voltage at {0} message: {1}V at time {2}S. Expected range[{3}V ~ {4}V]",
                        MsgType.Accept.DeclaredName(), dacceptVolt.ToString(), acceptGoodCRCPDMsg.dStopTime, dMinlimit, dMaxLimit), -1);
                    }
                }


            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Measures the VBUS slew rate from the Request's start to the PS_RDY's stop and fails
        /// rates above 30. Exactly 30 passes. acceptPdMsg only supplies the description text.
        /// </summary>
        public void ValidateSlewRate(PDTestResult objCheck6, PDMessage requestPDMsg, PDMessage acceptPdMsg, PDMessage psRdyPDMsg)
        {
            try
            {
                double dMinTime = 0;
                double dMaxTime = 0;
                double dVBUSFall = 0;
                // The first attempt uses the averaged slew-rate helper, with dVBUSFall passed as
                // 0.
                double slewRate = ModuleHelper.Get_Avg_SlewRate(LSADC_Channel.PD_VBUS_Chl, requestPDMsg.dStartTime,
                    psRdyPDMsg.dStopTime - requestPDMsg.dStartTime, dVBUSFall, ref dMinTime, ref dMaxTime);

                //If slewRate is NaN (or) Infinity(or) less than zero, then do the manual validation by running the slew rate algorithm.
                if (double.IsInfinity(slewRate) || double.IsNaN(slewRate) || slewRate <= 0)
                {
                    // The fallback's out flag is received here but does not affect the decision
                    // below.
                    bool isSlewRateTimeingNotInFiles = false;

                    // The fallback reads 50 ms past PS_RDY. For example, a Request starting at
                    // 1.200 s and a PS_RDY ending at 1.450 s give a fetch of 0.30 s.
                    double dSecondsToFetch = (psRdyPDMsg.dStopTime - requestPDMsg.dStartTime) + 0.05;

                    slewRate = FWAppObj.FWHost.RTDataManager.GetSlewRateTimingUsingLSADC(requestPDMsg.dStartTime, dSecondsToFetch, out dMinTime, out dMaxTime, out isSlewRateTimeingNotInFiles);

                    if (double.IsInfinity(slewRate) || double.IsNaN(slewRate) || slewRate <= 0)
                    {
                        // When neither method yields a finite positive rate, the result is Manual
                        // rather than Fail.
                        objCheck6.UpdateTestResult(TestResult.Manual);
                        objCheck6.UpdateTestDesc("Validate the slew rate manually", -1);
                    }
                    else
                    {
                        if (slewRate > 30) //30mv/us is the Max (or) SPminVBUSSlewRate_VSrcNew
                            objCheck6.UpdateTestResult(TestResult.Fail);
                        else
                            objCheck6.UpdateTestResult(TestResult.Pass);

                        if (slewRate > 0)
                            objCheck6.UpdateTestDesc($"VBUS max measured slew rate for {acceptPdMsg.MsgDesc} is {slewRate.ToString("##.##")}mv/μs expected to be < 30 mv/μs", -1);
                    }
                }
                else
                {
                    // The same 30 threshold is applied to a valid first-attempt rate, so both
                    // paths grade alike.
                    if (slewRate > 30) //30mv/us is the Max (or) SPminVBUSSlewRate_VSrcNew
                        objCheck6.UpdateTestResult(TestResult.Fail);
                    else
                        objCheck6.UpdateTestResult(TestResult.Pass);

                    if (slewRate > 0)
                        objCheck6.UpdateTestDesc($"VBUS max measured slew rate for {acceptPdMsg.MsgDesc} is {slewRate.ToString("##.##")}mv/μs expected to be < 30 mv/μs", -1);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Averages VBUS over 1.5 ms starting 50 ms after PS_RDY ends and compares it with ±5% of
        /// pdoVoltageElement's value, or 5.5 V at exactly 5 V. The limits are returned through the
        /// out parameters. If an exception is thrown before they are computed, they stay 0.
        /// </summary>
        public void CheckVbusVoltageDuringPSRdy(PDTestResult objCheck9, PDMessage psRdyPDMsg, out double dMinlimit, out double dMaxLimit, double dPrevVolt, PDOElement pdoIndexElement, PDOElement pdoVoltageElement)
        {
            dMinlimit = 0;
            dMaxLimit = 0;
            try
            {
                //As per SPEC, Need to measure VBUS voltage for after PS_RDY plus 0.05 sec.
                double dStartTime = psRdyPDMsg.dStopTime + 0.05;
                double dMinVBUS = 0;
                double dMaxVBUS = 0;
                double dPSRdyVolt = FWAppObj.FWHost.RTDataManager.GetAverageValue(LSADC_Channel.PD_VBUS_Chl, dStartTime, 0.0015, out dMinVBUS, out dMaxVBUS, true);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE_INFO, "Voltage at psRDY message :" + dPSRdyVolt.ToString() + " V");

                dMinlimit = pdoVoltageElement.DecValue * (1 - 0.05);  //0.95;
                dMaxLimit = pdoVoltageElement.DecValue * (1 + 0.05);//1.05;

                if (pdoVoltageElement.DecValue == 5)
                    dMaxLimit = 5.5;

                // Rounded to two decimals before an inclusive comparison, as in
                // Validate_VSrcNew_VAVSNew.
                dPSRdyVolt = Math.Round(dPSRdyVolt, 2);

                string prefix = "";
                if (dPSRdyVolt < dMinlimit || dPSRdyVolt > dMaxLimit)
                {
                    objCheck9.UpdateTestResult(TestResult.Fail);
                    prefix = "[FAIL] ";
                }
                else
                {
                    objCheck9.UpdateTestResult(TestResult.Pass);
                }

                if (pdoIndexElement != null)
                {
                    objCheck9.UpdateTestDesc(string.Format("{0}PDO #{1}: Measured VBUS voltage at PS_RDY is {2}V at time {3}s and protocol index {4}. Expected range[{5}V ~ {6}V]", prefix,
                        pdoIndexElement.DecValue, dPSRdyVolt.ToString(), psRdyPDMsg.dStopTime + 0.05, psRdyPDMsg.ActualGlobalIndex, dMinlimit, dMaxLimit), -1);
                }
                else
                {
                    // This text has no prefix, so only the recorded result tells a pass from a
                    // failure.
                    objCheck9.UpdateTestDesc(string.Format("Measured VBUS voltage at PS_RDY {0}V at time {1} Expected range[{2}V ~ {3}V]", dPSRdyVolt.ToString(),
                        (psRdyPDMsg.dStopTime + 0.05), dMinlimit, dMaxLimit), -1);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        // For Reference To Test Cases
        public int PrimaryCheck(int iSpAMS, List<PDMessage> msgList, int iStAMS, int stopIndex, PDTestResult primarycheck, ref bool status)
        {
            int iStartAMSIndex = iStAMS;
            GetDesiredAMS_Param param = null;
            AtomicMessageSequence amsEPRChildCheck = null;
            PDMessage objReqMsg = null;
            PDMessage prevMsg1 = null;
            int iChildAMSCnt = 0;
            // Only used when no EPR_Request sequence is ever found. Each found sequence gets its
            // own fresh result object.
            PDTestResult primary = new PDTestResult("", "");
            PDTestResult subLoadCheck = new PDTestResult("Load Current Check", "");
            try
            {
                // The returned source capabilities are later passed to both voltage checks during
                // Accept and PS_RDY. A null result skips the loop entirely.
                PDMessage lastSrcCap = updateLastSrcCapMsg(iStartAMSIndex, iSpAMS, primarycheck);
                if (lastSrcCap != null)
                {
                    for (int i = iStartAMSIndex; i < stopIndex; i++)
                    {
                        param = new GetDesiredAMS_Param(iStartAMSIndex, iSpAMS, AMSName.EPR_Request, SOP_TYPE.SOP);
                        amsEPRChildCheck = m_ObjPD2Helper.GetDesiredAMS(param, true);
                        if (amsEPRChildCheck != null)
                        {
                            iChildAMSCnt++;
                            primary = new PDTestResult(string.Format("{0} sequence check at AMS index {1}",
                                amsEPRChildCheck.m_AMSName.DeclaredName(), amsEPRChildCheck.AmsIndex), "");
                            // Moving the start past this sequence keeps the next lookup from
                            // finding the same one again.
                            iStartAMSIndex = amsEPRChildCheck.AmsIndex + 1;
                            objReqMsg = null;
                            PDMessage prevMsg = null;
                            PDMessage objPsRdy = null;
                            PDMessage goodCRC_Req_pdMsg = null;
                            PDMessage goodCRC_Accept_pdMsg = null;
                            // This index selects the Request message from the stream's
                            // TotalmsgList, but it is range-checked against msgList.Count.
                            int index = amsEPRChildCheck.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;

                            // A negative or out-of-range index means the first element was not
                            // captured, as in EPR_EnterMessageCheck.
                            if (index < 0 || !(index < msgList.Count))
                            {
                                primary.UpdateTestResult(TestResult.Incomplete);
                                primary.UpdateTestDesc(string.Format("Check the EPR_Request AMS at the AMS index {0} sequence and confirm the failure", amsEPRChildCheck.AmsIndex), -1);
                            }
                            else
                            {
                                // Validating EPR Request Mesasge..
                                int iRespInd = 0;
                                objReqMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[index];
                                PDOElement pdoNumber;
                                // The object position is used only to label the result with a PDO
                                // number.
                                UsbPDHelper.TryGetPayloadMsgElement(objReqMsg.PdoList, PDOEnum.RDO_Object_Position, out pdoNumber);

                                int pdoNo = (int)pdoNumber.ParamValue;
                                PDOElement pdoIndexElement;
                                UsbPDHelper.TryGetPayloadMsgElement(objReqMsg.PdoList, PDOEnum.SrcCap_PDO_Index, out pdoIndexElement);

                                PDOEnum pdoEnum = PDOEnum.FixedV_Min;
                                // A nonzero SrcCap_PDO_Index reads the AVS maximum voltage instead
                                // of FixedV_Min, the same rule as UpdatePreviousVoltage.
                                if ((int)pdoIndexElement.DecValue != 0)
                                    pdoEnum = PDOEnum.FixedVAVS_Max;
                                PDOElement pdoVoltageElement;
                                UsbPDHelper.TryGetPayloadMsgElement(objReqMsg.PdoList, pdoEnum, out pdoVoltageElement);
                                double vBUS = pdoVoltageElement.DecValue;

                                PDOElement pdoCurrentElement;
                                UsbPDHelper.TryGetPayloadMsgElement(objReqMsg.PdoList, PDOEnum.MaxCurrent, out pdoCurrentElement);
                                double Current = pdoCurrentElement.DecValue;

                                // The result is recreated with the PDO number, voltage and current
                                // in its name, replacing the label made above.
                                primary = new PDTestResult(string.Format("{0} sequence - PDO#{1}[Voltage:{2} at Current:{3}] check at AMS index {4}", amsEPRChildCheck.m_AMSName.DeclaredName(),
                                    pdoNo, vBUS, Current, amsEPRChildCheck.AmsIndex), "");

                                // The Request must have a GoodCRC. Without one the sequence fails
                                // before any response is looked for.
                                goodCRC_Req_pdMsg = PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList,
                                    objReqMsg.msgType, objReqMsg.ActualGlobalIndex, objReqMsg.IsTesterMsg, out int retInd, out bool bTestCase);
                                if (goodCRC_Req_pdMsg == null)
                                {
                                    primary.UpdateTestResult(TestResult.Fail);
                                    primary.UpdateTestDesc(string.Format("Check the {0} for the {1} at the protocol index {2}", MsgType.GoodCRC.DeclaredName(), objReqMsg.msgType.DeclaredName(), objReqMsg.ActualGlobalIndex), -1);
                                }
                                else
                                {
                                    // The response search starts one past the Request, so prevMsg
                                    // is the first reply found after the Request's GoodCRC,
                                    // expected to be the Accept.
                                    ValidateMsgSeq objGDNDPwrRes = new ValidateMsgSeq(MsgType.Request, objReqMsg.IsTesterMsg, 0, SOP_TYPE.SOP,
                                        objReqMsg.ActualGlobalIndex, MsgTypeSec.GoodCRC);
                                    prevMsg = m_ObjPD2Helper.GetPDMsgResponseFromList(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList,
                                        objReqMsg.ActualGlobalIndex + 1, objGDNDPwrRes, out iRespInd, true);
                                    if (prevMsg != null)
                                    {
                                        // Voltage is checked while the Accept is on the line,
                                        // against the last source capabilities and the Request.
                                        m_ObjPD2Helper.VoltageCheckDuringAccept_PdRdy(primary, prevMsg, lastSrcCap, objReqMsg);

                                        goodCRC_Accept_pdMsg = PDStateMachine.VerifyGoodCRCresponse(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList,
                                            prevMsg.msgType, prevMsg.ActualGlobalIndex, prevMsg.IsTesterMsg, out retInd, out bTestCase);
                                        if (goodCRC_Accept_pdMsg == null)
                                        {
                                            // A missing GoodCRC for the Accept is Incomplete,
                                            // whereas a missing GoodCRC for the Request above is
                                            // Fail.
                                            primary.UpdateTestResult(TestResult.Incomplete);
                                            primary.UpdateTestDesc(string.Format("Check the {0} for the {1} at the protocol index {2}",
                                                MsgType.GoodCRC.DeclaredName(), prevMsg.msgType.DeclaredName(), prevMsg.ActualGlobalIndex), -1);
                                        }
                                        else
                                        {
                                            ValidateMsgSeq objGd = new ValidateMsgSeq(MsgType.Accept, false, 0, SOP_TYPE.SOP, prevMsg.ActualGlobalIndex, MsgTypeSec.GoodCRC);
                                            int locIndex;
                                            // PS_RDY is searched for after objGd.iPktIndex. The
                                            // flag is false here but true in the Accept search
                                            // above.
                                            objPsRdy = m_ObjPD2Helper.GetPDMsgResponseFromList(m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, objGd.iPktIndex + 1, objGd, out locIndex, false);
                                            if (objPsRdy != null)
                                            {
                                                // Pass is recorded before the PS_RDY voltage check,
                                                // which may then add its own outcome to the same
                                                // result.
                                                primary.UpdateTestResult(TestResult.Pass);
                                                m_ObjPD2Helper.VoltageCheckDuringAccept_PdRdy(primary, objPsRdy, lastSrcCap, objReqMsg);
                                            }
                                            else
                                            {
                                                primary.UpdateTestResult(TestResult.Fail);
                                                primary.UpdateTestDesc(string.Format("Check the {0} for the {1} at the protocol index {2}",
                                                    MsgType.PS_RDY.DeclaredName(), prevMsg.msgType.DeclaredName(), prevMsg.ActualGlobalIndex), -1);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        primary.UpdateTestResult(TestResult.Fail);
                                        primary.UpdateTestDesc(string.Format("Check the {0} for the {1} at the protocol index {2}",
                                                                            MsgType.Accept.DeclaredName(), objReqMsg.msgType.DeclaredName(), objReqMsg.ActualGlobalIndex), -1);
                                    }
                                }
                            }
                            // Every found sequence adds exactly one child result, whatever its
                            // outcome.
                            primarycheck.AddTest(primary);
                        }
                        else
                        {
                            // A missing sequence is reported only when none was found yet. Once
                            // one has been found, later empty lookups in the loop add nothing.
                            if (!(iChildAMSCnt > 0))
                            {
                                if (amsEPRChildCheck == null)
                                {
                                    primary.UpdateTestDesc(string.Format("Check the {0} sequence after the index {1} in AMS list and confirm the failure", AMSName.EPR_Request.DeclaredName(), iStartAMSIndex), -1);
                                    primary.UpdateTestResult(TestResult.Fail);
                                }
                                else
                                    m_ObjPD2Helper.UpdateInComplete_Seq(primary, amsEPRChildCheck);

                                primarycheck.AddTest(primary);

                            }
                        }
                        prevMsg1 = objReqMsg;
                    }

                }
                else
                {
                    primarycheck.UpdateTestResult(TestResult.Incomplete);
                    primarycheck.UpdateTestDesc(string.Format("Check the {0} in the AMS or Child AMS and confirm the failure", AMSName.Ext_Src_Cap_Check.DeclaredName()), -1);
                }

                // Load current checks run whether or not lastSrcCap was found, and they add their
                // own children to primarycheck.
                subLoadCheck = CurrentCheck(msgList, primarycheck, subLoadCheck);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return iChildAMSCnt;
        }

        /// <summary>
        /// For each eLoadCurrentRequest in msgList, compares the average IBUS with a window around
        /// the configured load. When IBUS is out of range, it looks for a DUT-initiated
        /// EPR_Get_Source_Cap or a Hard_Reset alert before the next request to explain the failure.
        /// The last result object is returned.
        /// </summary>
        private PDTestResult CurrentCheck(List<PDMessage> msgList, PDTestResult primarycheck,
            PDTestResult objSubLoadCheck)
        {
            try
            {
                List<PDMessage> eLoadCurrReq = msgList.FindAll(x => x.msgTypeSec == MsgTypeSec.eLoadCurrentRequest);
                if (eLoadCurrReq.Count > 0)
                {
                    double dMeasCurrsnt = 0;
                    for (int emsgIdx = 0; emsgIdx < eLoadCurrReq.Count; emsgIdx++)
                    {
                        objSubLoadCheck = new PDTestResult("Load Check", "");
                        double dConfiguredCurrent = eLoadCurrReq[emsgIdx].EloadConfiguredLoad;
                        // Loads under 0.1 A are skipped. The fresh result object created for them
                        // is not added, so 0.05 A produces no child.
                        if (dConfiguredCurrent < 0.1)
                        {
                            continue;
                        }
                        double lowerCurrLimit = 0,
                               upperCurrLimit = 0;

                        // The limits come from the configured current with 0.1 passed as the
                        // helper's second argument.
                        ModuleHelper.GetLoadCurrentMinMaxLimit(dConfiguredCurrent, 0.1, out lowerCurrLimit, out upperCurrLimit);
                        int startIndex = eLoadCurrReq[emsgIdx].ActualGlobalIndex;
                        // Each request's search window ends at the next request's index, or at
                        // msgList.Count for the last. For example, requests at 100 and 180 give a
                        // first window of 100 to 180.
                        int stopIndex = msgList.Count;
                        if (emsgIdx < eLoadCurrReq.Count - 1)
                            stopIndex = eLoadCurrReq[emsgIdx + 1].ActualGlobalIndex;
                        // Averages 100 ms of IBUS starting 0.5 s after the request began.
                        dMeasCurrsnt = FWAppObj.FWHost.RTDataManager.GetAverageValue(LSADC_Channel.PD_IBUS_Chl, eLoadCurrReq[emsgIdx].dStartTime + 0.5, 0.1, true);
                        if (dMeasCurrsnt >= lowerCurrLimit && dMeasCurrsnt <= upperCurrLimit)// Eload Check
                        {
                            objSubLoadCheck.UpdateTestResult(TestResult.Pass);
                            objSubLoadCheck.UpdateTestDesc($"Configured Eload value is {eLoadCurrReq[emsgIdx].EloadConfiguredLoad} A at packet index {eLoadCurrReq[emsgIdx].ActualGlobalIndex} and measured is {Math.Round(dMeasCurrsnt, 4)} A at time {eLoadCurrReq[emsgIdx].dStartTime}s");
                        }
                        else
                        {
                            // Searches from the request index, bounded by stopIndex, for an
                            // EPR_Get_Source_Cap in any SOP type.
                            ValidateMsgSeq objTstPDR = new ValidateMsgSeq(MsgType.EPR_Get_Source_Cap, false, 0, SOP_TYPE.ALL, startIndex, MsgTypeSec.GoodCRC);
                            PDMessage tstRespMsg = m_ObjPD2Helper.GetPDMsgFromList(msgList, objTstPDR, objTstPDR.iPktIndex, false, stopIndex);
                            if (tstRespMsg != null && tstRespMsg.msgType == MsgType.EPR_Get_Source_Cap)
                            {
                                objSubLoadCheck.UpdateTestResult(TestResult.Fail);
                                objSubLoadCheck.UpdateTestDesc($"DUT initiated {tstRespMsg.msgType.DeclaredName()} message at protocol index {tstRespMsg.ActualGlobalIndex}");
                            }
                            else
                            {
                                // An Alert whose present or previous state is Hard_Reset, strictly
                                // between the two request indices, turns the failure into a
                                // reported Hard_Reset.
                                PDMessage tstAlertPDMsg = msgList.Find(x => x.msgType == MsgType.Alert && x.ActualGlobalIndex > startIndex && x.ActualGlobalIndex < stopIndex && (x.fsmState_Present == MsgTypeSec.Hard_Reset || x.fsmState_Previous == MsgTypeSec.Hard_Reset));
                                if (tstAlertPDMsg != null)
                                {
                                    objSubLoadCheck.UpdateTestResult(TestResult.Fail);
                                    objSubLoadCheck.UpdateTestDesc($"DUT went to {MsgType.Hard_Reset.DeclaredName()} at protocol index {tstAlertPDMsg.ActualGlobalIndex}");
                                }
                                else
                                {
                                    // With no explanation found, an out-of-range current is
                                    // Incomplete rather than Fail.
                                    objSubLoadCheck.UpdateTestResult(TestResult.Incomplete);
                                    objSubLoadCheck.UpdateTestDesc($"Configured Eload value is {eLoadCurrReq[emsgIdx].EloadConfiguredLoad} A at packet index {eLoadCurrReq[emsgIdx].ActualGlobalIndex} but measured is {Math.Round(dMeasCurrsnt, 4)} A at time {eLoadCurrReq[emsgIdx].dStartTime}s");
                                }
                            }
                        }
                        // Each request that was not skipped adds exactly one child to
                        // primarycheck.
                        primarycheck.AddTest(objSubLoadCheck);
                    }

                }
                else
                {
                    // This Incomplete result sits only on the returned object. Nothing is added to
                    // primarycheck in this case.
                    objSubLoadCheck.UpdateTestResult(TestResult.Incomplete);
                    objSubLoadCheck.UpdateTestDesc($"Check the Tester initiated {MsgTypeSec.eLoadCurrentRequest.DeclaredName()} and confirm the failure");
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return objSubLoadCheck;
        }

        /// <summary>
        /// Runs the tester-sent EPR mode enter common procedure on the given sequence and message,
        /// then copies its overall result onto asrt2Res. The procedure's description is copied only
        /// when that result is not Pass.
        /// </summary>
        public void CP3_5(int istAMS, int iSpAMS, PDTestResult asrt2Res, AtomicMessageSequence amsCurr, PDMessage TstEPREnterMsg)
        {
            COMMON_PROC_PD3_5_Tester_Sent_EPR_Mode_Enter priorCP3_5 =
                     new COMMON_PROC_PD3_5_Tester_Sent_EPR_Mode_Enter(m_ObjConfHelp, m_ObjPD2Helper);

            // Called in this order: results initialised, validation run, common description built
            // from it, then attached to the main result, before the outcome is read.
            priorCP3_5.InitTestRes();
            priorCP3_5.validateCommonProc3_5(istAMS, iSpAMS, amsCurr, TstEPREnterMsg);
            priorCP3_5.UpdateCommonTestDesc();
            priorCP3_5.AddTesttoMain();
            asrt2Res.UpdateTestResult(priorCP3_5.ValidationResult.TestResult);
            // A passing procedure leaves asrt2Res's description untouched. Any other outcome
            // appends the procedure's description.
            if (!(asrt2Res.TestResult == TestResult.Pass))
            {
                asrt2Res.UpdateTestDesc(priorCP3_5.ValidationResult.TestDesc, -1);
            }

        }
    }
}
