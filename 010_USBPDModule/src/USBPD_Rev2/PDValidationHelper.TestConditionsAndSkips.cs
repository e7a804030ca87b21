/*
 * Helpers of the PD validation class that turn decoded PD captures into test verdicts. They pick
 * the reset or power negotiation sequence of each supported mode, copy verdicts into PDTestResult
 * objects, find ping packets, check Rp responses and PDO field values, and read source capability
 * PDOs into PowerProfile lists. The CheckPDOElement overload that fills a PD_Error_Element first
 * asks SkipValidation about IgnoreList, so the Skip methods must add their entries before those
 * checks run for the entries to suppress anything. UpdateVIFFields caches VIF settings into class
 * members, and the CC line queries read the message list of the stream service. Most methods catch
 * any exception and log it, keeping whatever they had done so far.
 */
namespace USB_PDModule.USBPD_Rev2
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using NorveVo.AMS_validation;
    using SelvaDex;
    using BeltaRex;
    using TestCaseHelper;
    using NorveVo;
    using AppFrameWork;

    /// <summary>
    /// PDValidationHelper
    /// </summary>
    public partial class PDValidationHelper
    {
        #region Methods

        /// <summary>
        /// GetInitialPowerNegotiationStatus
        /// </summary>
        /// <param name="amsList">amsList</param>
        /// <returns>Returns List of AtomicMessageSequence</returns>
        public List<AtomicMessageSequence> GetInitialPowerNegotiationStatus(List<AtomicMessageSequence> amsList)
        {
            // Result list. For a non-null amsList it gets one entry per supported PD mode, either
            // the found AMS or a MISSING placeholder, so its positions follow the mode order
            // unless an exception stops the loop. A null amsList returns it empty.
            List<AtomicMessageSequence> lstAMSPRS = new List<AtomicMessageSequence>();

            try
            {
                if(amsList != null)
                {
                    // The dictionary is copied to a list only for its count. The loop passes the
                    // position eachMode to GetAMSStSpInd, not the dictionary key.
                    List<KeyValuePair<int, PDModeDetails>> lstPDmodeKVP = m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                    int stInd = -1, spInd = -1;
                    for(int eachMode = 0; eachMode < lstPDmodeKVP.Count; eachMode++)
                    {
                        // GetAMSStSpInd gives the start and stop positions in amsList that belong
                        // to this mode, and both are passed on to each GetDesiredAMS search below.
                        m_SupportedPDModes_Details.GetAMSStSpInd(eachMode, out stInd, out spInd, amsList);

                        // A RESET sequence for the mode is taken first. Only when none is found
                        // does the method fall back to the power negotiation.
                        GetDesiredAMS_Param gd_param = new GetDesiredAMS_Param(stInd, spInd, AMSName.RESET);
                        AtomicMessageSequence amsRefRes = GetDesiredAMS(gd_param, true, 0, AMSStatus.ANY, true);
                        if(amsRefRes != null)
                        {
                            lstAMSPRS.Add(amsRefRes);
                        }
                        else
                        {
                            // The fallback only asks for a power negotiation on SOP.
                            gd_param = new GetDesiredAMS_Param(stInd, spInd, AMSName.PWR_NEGOT, SOP_TYPE.SOP);
                            amsRefRes = GetDesiredAMS(gd_param, true, 0, AMSStatus.ANY, true);

                            if(amsRefRes != null)
                            {
                                int expInd, pktInd;
                                // GetObtIndex looks up PS_RDY in the expected sequence of the
                                // found AMS. A result of 0 or below counts as no PS_RDY, so a
                                // negotiation without it is recorded as missing.
                                expInd = amsRefRes.ExpAMS.GetObtIndex(MsgType.PS_RDY, out pktInd);
                                if(expInd > 0)
                                {
                                    lstAMSPRS.Add(amsRefRes);
                                }
                                else
                                {
                                    // The placeholder has zero indexes, MISSING type and unknown
                                    // power role, which keeps the one-entry-per-mode order;
                                    // callers can tell it apart by its AMSType.
                                    lstAMSPRS.Add(new AtomicMessageSequence(0, 0, AMSType.MISSING, Port_Power_Role.UNKNOWN));
                                }
                            }
                            else
                            {
                                // The same placeholder is used when the mode's range holds no SOP
                                // power negotiation either.
                                lstAMSPRS.Add(new AtomicMessageSequence(0, 0, AMSType.MISSING, Port_Power_Role.UNKNOWN));
                            }
                        }
                    }
                }

            }
            catch(Exception ex)
            {
                // On an exception the list holds the entries of the modes handled so far, and it
                // is still returned.
                LogExceptionIntoDebugLogger(ex);
            }
            return lstAMSPRS;
        }

        /// <summary>
        /// updatePDTestResult_usingParams
        /// </summary>
        /// <param name="testResultToUpdate">testResultToUpdate</param>
        /// <param name="lsPDTestRstl">lsPDTestRstl</param>
        public void updatePDTestResult_usingParams(TestResult testResultToUpdate, params PDTestResult[] lsPDTestRstl)
        {
            try
            {
                // obj serves only as the source of the PDTestResult type for the comparison below.
                PDTestResult obj;
                obj = new PDTestResult();
                // Each entry is handled on its own, so a null or foreign entry doesn't stop the
                // rest.
                for(int count = 0; count < lsPDTestRstl.Length; count++)
                {
                    if(lsPDTestRstl[count] != null)
                    {
                        // This is an exact runtime type comparison: an instance of a class derived
                        // from PDTestResult does not match and is left untouched.
                        if(lsPDTestRstl[count].GetType() == obj.GetType())
                        {
                            lsPDTestRstl[count].UpdateTestResult(testResultToUpdate);
                        }
                        else
                        {
                            // skipping the update.
                        }
                    }
                    else
                    {
                        // A null slot is replaced inside the params array itself. The caller sees
                        // the new object only when it passed an array variable, not separate
                        // arguments.
                        lsPDTestRstl[count] = new PDTestResult();
                        // The Incomplete verdict and the description are set first, then
                        // testResultToUpdate is applied. UpdateTestResult decides what that second
                        // call does to the Incomplete value.
                        lsPDTestRstl[count].UpdateTestResult(TestResult.Incomplete);
                        lsPDTestRstl[count].UpdateTestDesc("Invalid Test Result, Please check the capture and confirm the failure");
                        lsPDTestRstl[count].UpdateTestResult(testResultToUpdate);
                    }
                }
            }
            catch(Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// addTestCases
        /// </summary>
        /// <param name="objMainTestResult">objMainTestResult</param>
        /// <param name="childTestResults">childTestResults</param>
        public void addTestCases(PDTestResult objMainTestResult, params PDTestResult[] childTestResults)
        {
            PDTestResult obj;
            obj = new PDTestResult();

            try
            {
                for(int count = 0; count < childTestResults.Length; count++)
                {
                    // Null children and children whose verdict is Review are left out, so a Review
                    // result never becomes part of the parent test. The others are added in
                    // argument order.
                    if(childTestResults[count] != null && childTestResults[count].TestResult != TestResult.Review)
                    {
                        objMainTestResult.AddTest(childTestResults[count]);
                    }
                }
            }
            catch(Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// TestConditionMapping
        /// </summary>
        /// <param name="objtestCase">objtestCase</param>
        /// <param name="msgList">msgList</param>
        /// <param name="startIndex">startIndex</param>
        /// <param name="stopIndex">stopIndex</param>
        /// <param name="testCondition">testCondition</param>
        public void TestConditionMapping(PDTestResult objtestCase, List<PDMessage> msgList, int startIndex, int stopIndex, int testCondition)
        {
            try
            {
                PDMessage packet = null;
                // A -1 for either bound skips the ranged search and goes straight to the
                // whole-list search below. The bounds are positions in msgList, with stopIndex
                // exclusive.
                if(startIndex != -1 && stopIndex != -1)
                {
                    // Find the Ping message
                    for(int i = startIndex; i < stopIndex; i++)
                    {
                        // Only the first EXTENDED message with secondary type RANDOM_PING inside
                        // the range is taken.
                        if(msgList[i].msgType == MsgType.EXTENDED)
                        {
                            if(msgList[i].msgTypeSec == MsgTypeSec.RANDOM_PING)
                            {
                                packet = msgList[i];
                                break;
                            }
                        }
                    }
                }
                // Nearest ping not found toperform search accross packet list
                if(packet != null)
                {
                    // Both branches describe and map the packet the same way. The description
                    // reports the packet's global capture index, not its position in msgList.
                    objtestCase.UpdateTestDesc(objtestCase.TestName + string.Format(" sequence starts from protocol index {0}", packet.ActualGlobalIndex));
                    objtestCase.MapPacketDetails(packet, objtestCase);
                }
                else
                {
                    // Counts RANDOM_PING packets over the whole list and stops at number
                    // testCondition + 1, so testCondition is a zero-based ping count. Example:
                    // testCondition 2 stops at the third ping; with only two pings, packet stays
                    // at the second one; with no pings nothing is mapped.
                    int counter = 0;
                    for(int i = 0; i < msgList.Count; i++)
                    {
                        if(msgList[i].msgType == MsgType.EXTENDED)
                        {
                            if(msgList[i].msgTypeSec == MsgTypeSec.RANDOM_PING)
                            {
                                // Because packet is assigned on every match, it is left at the
                                // last ping seen when the count is never reached, for instance
                                // when testCondition is negative.
                                packet = msgList[i];
                                counter++;
                                if(counter == testCondition + 1)
                                {
                                    packet = msgList[i];
                                    break;
                                }
                            }
                        }
                    }
                    if(packet != null)
                    {
                        objtestCase.UpdateTestDesc(objtestCase.TestName + string.Format(" sequence starts from protocol index {0}", packet.ActualGlobalIndex));
                        objtestCase.MapPacketDetails(packet, objtestCase);
                    }
                }
            }
            catch(Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// ValidateRpPackets
        /// </summary>
        /// <param name="pDMode">pDMode</param>
        /// <param name="testCaseResult">testCaseResult</param>
        public void ValidateRpPackets(PDModeDetails pDMode, PDTestResult testCaseResult)
        {
            try
            {
                if(pDMode != null)
                {
                    // Only a REV_3p0 mode gets a verdict. For any other revision, testCaseResult
                    // is left as it was.
                    if(pDMode.rev == PD_Spec_Revision.REV_3p0)
                    {
                        // The list count serves as a bound on ActualGlobalIndex. FindLast
                        // therefore returns the last GOTO_PARAM or GET_STATUS message whose global
                        // index is below the number of messages in the list.
                        int spPacket = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList.Count;
                        PDMessage msgSrcCap = m_StrmServ.ObjCClinestreamer_PortA.TotalmsgList
                            .FindLast(x => (x.msgType == MsgType.GOTO_PARAM || x.msgType == MsgType.GET_STATUS) && x.ActualGlobalIndex < spPacket);
                        if(msgSrcCap != null)
                        {
                            // The secondary type of that message chooses the verdict: TEST_REJECT
                            // or NOT_SUPPORTED fail, WAIT is incomplete, and any other type fails
                            // with a request to check the capture. No branch of this method sets
                            // Pass.
                            if(msgSrcCap.msgTypeSec == MsgTypeSec.TEST_REJECT || msgSrcCap.msgTypeSec == MsgTypeSec.NOT_SUPPORTED)
                            {
                                testCaseResult.UpdateTestResult(TestResult.Fail);
                                testCaseResult.UpdateTestDesc("DUT didn't change Rp to SinkTxOK(3A)");
                            }
                            else if(msgSrcCap.msgTypeSec == MsgTypeSec.WAIT)
                            {
                                testCaseResult.UpdateTestResult(TestResult.Incomplete);
                                testCaseResult.UpdateTestDesc("Tester packet is missing");
                            }
                            else
                            {
                                testCaseResult.UpdateTestResult(TestResult.Fail);
                                testCaseResult.UpdateTestDesc("DUT's Rp level is not in expected range. Please check the capture to confirm the failure");
                            }
                        }
                        else
                        {
                            // Having no matching message at all is also a Fail.
                            testCaseResult.UpdateTestResult(TestResult.Fail);
                            testCaseResult.UpdateTestDesc("DUT's Rp level is not in expected range");
                        }
                    }
                }
                else
                {
                    // A null mode gives Incomplete, not Fail.
                    testCaseResult.UpdateTestResult(TestResult.Incomplete);
                    testCaseResult.UpdateTestDesc("Mode detail is not updated");
                }
            }
            catch(Exception ex)
            {
                // Unlike the other methods here, this one writes only the exception's stack trace,
                // through the host debug logger.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, ex.StackTrace);
            }
        }

        /// <summary>
        /// CheckPDOElement
        /// </summary>
        /// <param name="res">res</param>
        /// <param name="reqPDOEle">reqPDOEle</param>
        /// <param name="reqDecValue">reqDecValue</param>
        /// <param name="msg">msg</param>
        /// <param name="pdoIndex">pdoIndex</param>
        /// <param name="isIncomplete">isIncomplete</param>
        /// <param name="desc">desc</param>
        public void CheckPDOElement(PDTestResult res, PDOEnum reqPDOEle, double reqDecValue, PDMessage msg, int pdoIndex = 0, bool isIncomplete = true,
                            string desc = "")
        { 
            try
            {
                if(res != null && msg != null)
                {
                    // pdoIndex is zero-based in this overload. An index at or past the PDO count
                    // gives Incomplete with a "Couldn't validate" description.
                    if(msg.PdoList.Count > pdoIndex)
                    {
                        PDOElement pdo = msg.PdoList[pdoIndex].GetPDOElement(reqPDOEle);
                        // The type of the element GetPDOElement returns is compared with the
                        // request. A mismatch means the PDO has no such field and gives
                        // Incomplete.
                        if(pdo.PdoType == reqPDOEle)
                        {
                            // Both sides go through RoundOff3digits before the equality test, so
                            // differences that it rounds away still pass. A match only sets Pass
                            // and adds no description.
                            if(pdo.DecValue.RoundOff3digits() == reqDecValue.RoundOff3digits())
                                res.UpdateTestResult(TestResult.Pass);
                            else
                            {
                                // isIncomplete defaults to true, so a wrong value yields
                                // Incomplete unless the caller asks for Fail.
                                if(isIncomplete)
                                    res.UpdateTestResult(TestResult.Incomplete);
                                else
                                    res.UpdateTestResult(TestResult.Fail);

                                // The caller's own description, when given, comes before the
                                // packet index line and the expected/obtained line.
                                if(!string.IsNullOrEmpty(desc))
                                    res.UpdateTestDesc(desc, -1, true);

                                res.UpdateTestDesc(string.Format("PDO Validation: {0}{1}", UsbPDHelper.PacketDesc, msg.ActualGlobalIndex), -1, true);
                                // The expected value is printed as requested. The obtained value
                                // is the element's ParamValue, not the DecValue used in the
                                // comparison.
                                res.UpdateTestDesc(string.Format("{0}: Expected val: {1} , Obtained val:{2}", reqPDOEle.DeclaredName(), reqDecValue,
                                    pdo.ParamValue), -1, true);
                            }
                        }
                        else
                        {
                            res.UpdateTestResult(TestResult.Incomplete);
                            res.UpdateTestDesc(string.Format("{0} is missing", reqPDOEle.DeclaredName()), -1, true);
                        }
                    }
                    else
                    {
                        res.UpdateTestResult(TestResult.Incomplete);
                        res.UpdateTestDesc(string.Format("Couldn't validate {0}", reqPDOEle.DeclaredName()));
                    }
                }
                else
                {
                    // A null res or msg gives only a debug log entry and no verdict.
                    LogExceptionIntoDebugLogger("PDM Warning: CheckPDOElement");
                }
            }
            catch(Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// CheckPDOElement
        /// </summary>
        /// <param name="errorEle">errorEle</param>
        /// <param name="reqPDOEle">reqPDOEle</param>
        /// <param name="reqDecValue">reqDecValue</param>
        /// <param name="msg">msg</param>
        /// <param name="pdoIndex">pdoIndex</param>
        /// <param name="errDesc">errDesc</param>
        /// <param name="pdoDesc">pdoDesc</param>
        public void CheckPDOElement(PD_Error_Element errorEle, PDOEnum reqPDOEle, double reqDecValue,
                PDMessage msg, int pdoIndex = 0, string errDesc = "", string pdoDesc = "")
        {
            try
            {
                // This flag stays true for every outcome except a match. Missing fields and wrong
                // values therefore both record the message index below.
                bool IsErrPkt = true;
                if(errorEle != null && msg != null)
                {
                    ComValIgnMod cvIgnMod = null;
                    // An ignore entry added earlier by a Skip method, matching this message and
                    // element, makes the method return without touching errorEle.
                    cvIgnMod = SkipValidation(reqPDOEle, msg);
                    if(cvIgnMod != null)
                        return;

                    PDOElement pdo = null;
                    // Unlike the other overload, pdoIndex is one-based here and 0 selects the
                    // decoded message header. Example: pdoIndex 2 reads msg.PdoList[1].
                    if(pdoIndex == 0)
                    {
                        // The header element is built from the raw header, SOP type and message
                        // type. pdoDesc is passed through to GetPDOElement in both branches.
                        pdo = UsbPDHelper.GetHeaderDetails(msg.Header, msg.sopType, msg.msgType).GetPDOElement(reqPDOEle, pdoDesc);
                    }
                    else
                    {
                        // pdoIndex is a value parameter, so the decrement doesn't reach the
                        // caller.
                        pdoIndex -= 1;
                        if(msg.PdoList.Count > pdoIndex && pdoIndex >= 0)
                        {
                            pdo = msg.PdoList[pdoIndex].GetPDOElement(reqPDOEle, pdoDesc);
                        }
                        else
                        {
                            // An index past the PDO list records a "Couldn't validate" description
                            // on the error element.
                            errorEle.AddErrorDescription(string.Format("Couldn't validate {0}", reqPDOEle.DeclaredName()));
                        }
                    }


                    if(pdo.PdoType == reqPDOEle)
                    {
                        // A value that is equal after RoundOff3digits clears IsErrPkt and adds
                        // nothing.
                        if(pdo.DecValue.RoundOff3digits() != reqDecValue.RoundOff3digits())
                        {
                            if(!string.IsNullOrEmpty(errDesc))
                                errorEle.AddErrorDescription(errDesc);

                            string PD_Ver = "";
                            // The revision tag stays empty for Rev_3x. For other revisions it is
                            // the enum's numeric value plus one, so a value of 1 would print "for
                            // PD2".
                            if(msg.SpecRevAlgn != SpecificationRevision_PD.Rev_3x)
                                PD_Ver = string.Format("for PD{0}", (int)msg.SpecRevAlgn + 1);

                            // For DATA_OBJ_COUNT the line also has a Header val field, which
                            // prints reqDecValue a second time.
                            if(pdo.PdoType == PDOEnum.DATA_OBJ_COUNT)
                            {
                                errorEle.AddErrorDescription(string.Format("Bit{0} {1} {2}: Expected val: {3} , Obtained val:{4}, Header val: {5}",
                                    pdo.BitIndexRange, reqPDOEle.DeclaredName(), PD_Ver, reqDecValue, pdo.DecValue, reqDecValue));
                            }
                            else
                            {
                                errorEle.AddErrorDescription(string.Format("Bit{0} {1} {2}: Expected val: {3} , Obtained val:{4}",
                                    pdo.BitIndexRange, reqPDOEle.DeclaredName(), PD_Ver, reqDecValue, pdo.DecValue));
                            }
                        }
                        else
                            IsErrPkt = false;
                    }
                    else
                    {
                        // A PDO that lacks the requested field is reported as missing, and its
                        // message is still marked below.
                        errorEle.AddErrorDescription(string.Format("{0} is missing", reqPDOEle.DeclaredName()));
                    }

                    if(IsErrPkt)
                    {
                        // Marks the message, by its global capture index, as one holding an error.
                        errorEle.AddMessageInd(msg.ActualGlobalIndex);
                    }
                }
                else
                {
                    // With msg null but errorEle present, the warning goes into the error element.
                    // With errorEle null it can only be logged.
                    if(errorEle != null)
                    {
                        errorEle.AddErrorDescription("PDM Warning: CheckPDOElement");
                    }
                    else
                        LogExceptionIntoDebugLogger("PDM Warning: CheckPDOElement");
                }
            }
            catch(Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// SkipValidation
        /// </summary>
        /// <param name="reqPDOEle">reqPDOEle</param>
        /// <param name="msg">msg</param>
        /// <returns>returns ComValIgnMod</returns>
        private ComValIgnMod SkipValidation(PDOEnum reqPDOEle, PDMessage msg)
        {
            ComValIgnMod commloop = null;

            try
            {
                // Returns the first ignore entry whose Index equals the message's global capture
                // index and whose ignored-element list contains reqPDOEle. Returns null when no
                // entry matches.
                commloop = IgnoreList.Find(x => x.Index == msg.ActualGlobalIndex && x.IgnPDOLst.Contains(reqPDOEle));
            }
            catch(Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }

            return commloop;
        }

        /// <summary>
        /// SkipCc_CpValidation
        /// </summary>
        public void SkipCc_CpValidation()
        {
            // Adds ignore entries keyed only by value type and skip condition, not by message. The
            // enum increment visits every integer between the bounds, whether or not it is a
            // declared member.
            CommonValTypeEn SearchFrom = CommonValTypeEn.Header;
            CommonValTypeEn serachEnds = CommonValTypeEn.CpData;
            for(CommonValTypeEn valLoop = SearchFrom; valLoop < serachEnds; valLoop++)
            {
                ComValIgnMod commloop = new ComValIgnMod(valLoop, SkipCondition.If_Port_A_PP); //The port param is redundant as CC line PP always Port A for this value
                IgnoreList.Add(commloop);
            }

            // The second range also starts at Header, so the types below CpData get a second entry
            // each. Each call appends again, since nothing here clears IgnoreList.
            SearchFrom = CommonValTypeEn.Header;
            serachEnds = CommonValTypeEn.PD3p0Multiple20VPPS;
            for(CommonValTypeEn valLoop = SearchFrom; valLoop < serachEnds; valLoop++)
            {
                ComValIgnMod commloop = new ComValIgnMod(valLoop, SkipCondition.If_Port_A_PP); //The port param is redundant as CC line PP always Port A for this value
                IgnoreList.Add(commloop);
            }
        }

        /// <summary>
        /// UpdateVIFFields
        /// <summary>
        /// Skips every CC and CP check (the ranges SkipCc_CpValidation uses) for the given AMS and
        /// for each message of msgList, from stMsgInd on, that lies inside that AMS.
        /// </summary>
        public void SkipAllCCandCPValidation(int stMsgInd, AtomicMessageSequence ams, List<PDMessage> msgList)
        {
            if (ams == null)
                return;
            // This is the same type range as the second loop of SkipCc_CpValidation, with the end
            // excluded.
            for (CommonValTypeEn valLoop = CommonValTypeEn.Header; valLoop < CommonValTypeEn.PD3p0Multiple20VPPS; valLoop++)
            {
                // Adds one entry per type for the AMS as a whole, with the flag true, keyed by
                // AmsIndex.
                IgnoreList.Add(new ComValIgnMod(ams.AmsIndex, true, valLoop));
                // For each type the message list is scanned again from stMsgInd, and a negative
                // start is clamped to 0. A null msgList adds only the AMS entries.
                for (int i = Math.Max(stMsgInd, 0); msgList != null && i < msgList.Count; i++)
                {
                    // Both ends of the AMS global index range are inclusive. Matching messages get
                    // per-message entries, with the flag false, keyed by ActualGlobalIndex, the
                    // same key SkipValidation looks up.
                    if (msgList[i].ActualGlobalIndex >= ams.GlobalStIndex && msgList[i].ActualGlobalIndex <= ams.GlobalSpIndex)
                        IgnoreList.Add(new ComValIgnMod(msgList[i].ActualGlobalIndex, false, valLoop));
                }
            }
        }

        /// <summary>
        /// Skips the CC and CP checks on the message that follows each BIST message of the list:
        /// in carrier mode the UUT answers with a carrier, not with a checked PD message.
        /// </summary>
        public void SkipCCandCPValBISTCMResponse(List<PDMessage> msgList)
        {
            // The test i + 1 < Count keeps the following message in range, so a BIST message at
            // the end of the list adds nothing. A null list adds nothing.
            for (int i = 0; msgList != null && i + 1 < msgList.Count; i++)
            {
                if (msgList[i].msgType != MsgType.BIST)
                    continue;
                // The entries go to the message after the BIST one, keyed by its global capture
                // index, not to the BIST message itself.
                for (CommonValTypeEn valLoop = CommonValTypeEn.Header; valLoop < CommonValTypeEn.PD3p0Multiple20VPPS; valLoop++)
                    IgnoreList.Add(new ComValIgnMod(msgList[i + 1].ActualGlobalIndex, false, valLoop));
            }
        }

        /// <summary>
        /// Bus idle check of a BIST capture: the same check as ValidateBusIdle.
        /// </summary>
        public void ValidateBIST_BusIdle3(PDTestResult testObj, PDProtocolDecode protDec, SOP_TYPE sopType, NoiseValidationParam validationParam)
        {
            ValidateBusIdle(testObj, protDec, sopType, validationParam);
        }

        /// <summary>
        /// Discover Mode response check for the given SOP: SOP goes to the SOP check, the others to the SOP' one.
        /// </summary>
        public void Validate_Tester_Discover_Mode_Configuration(PDTestResult valTestResult, PDMessage discModeRespPdMsg, DisplayPortTests.VDMFieldsDataModel vdmFieldsData, bool isTesterMsg, SOP_TYPE sopType)
        {
            if (sopType == SOP_TYPE.SOP)
                Validate_Tester_SOP_Discover_Mode_Configuration(valTestResult, discModeRespPdMsg, vdmFieldsData, isTesterMsg);
            else
                Validate_Tester_SOP1_Discover_Mode_Configuration(valTestResult, discModeRespPdMsg, vdmFieldsData, isTesterMsg);
        }

        /// </summary>
        public void UpdateVIFFields()
        {
            try
            {
                // Each VIF value is nullable, and an absent one is replaced by a default such as
                // NOT_PRESENT or Unknown. An exception partway through leaves the remaining
                // members with their previous values.
                Porttype = ModuleHelper.GetVIFNewModel_P1.GetNonComponentVIFElements(USB_PD_Module_C2_Enums.Port_Type);
                if(!Porttype.HasValue)
                {
                    Porttype = VIF_Product_Type.NOT_PRESENT;
                }

                // Device type, captive cable and UFP product type come from the static port
                // elements of the CTS component model. The port type comes from the non-component
                // elements.
                PDDevType = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Port_USB_PD_Device_Type);
                if(!PDDevType.HasValue)
                {
                    PDDevType = USBPDDeviceType.Not_Present;
                }

                IscaptiveCable = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Port_Is_Captive_Cable);
                if(!IscaptiveCable.HasValue)
                {
                    IscaptiveCable = Status.Unknown;
                }

                ProdTyUFP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.cPort_VDM_Product_Type_UFP);
                if(!ProdTyUFP.HasValue)
                {
                    ProdTyUFP = VDM_PRODUCT_Type_UFP.NOT_PRESENT;
                }
            }
            catch(Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// IsCCLineMsgPresent
        /// </summary>
        /// <param name="UpdTstRes">UpdTstRes</param>
        public void IsCCLineMsgPresent(ref bool UpdTstRes)
        {
            try
            {
                // Looks for any CC line message whose type is neither SET_PARAM nor GET_PARAM. The
                // flag is only ever set to true, so the caller must start it at false; it keeps
                // its value when nothing is found or an exception occurs.
                PDMessage PDAlertObj = m_StrmServ.GetCCLineMsg.Find(x => x.msgType != MsgType.SET_PARAM && (x.msgType != MsgType.GET_PARAM));
                if(PDAlertObj != null)
                    UpdTstRes = true;
            }
            catch(Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// IsSpecificMsgFound
        /// </summary>
        /// <param name="UpdTstRes">UpdTstRes</param>
        /// <param name="msgType">msgType</param>
        /// <param name="TesterMsg">TesterMsg</param>
        /// <param name="cmd">cmd</param>
        /// <param name="cmdTy">cmdTy</param>
        /// <param name="secMsgType">secMsgType</param>
        public void IsSpecificMsgFound(ref bool UpdTstRes, MsgType msgType, bool TesterMsg, VDM_CMD cmd = VDM_CMD.NOT_CHECK, VDM_CMD_Type cmdTy = VDM_CMD_Type.NOT_CHECK, MsgTypeSec secMsgType = MsgTypeSec.NOT_CHECK)
        {
            try
            {
                PDMessage PDAlertObj = null;
                // Each later Find replaces the result, so the last filter that applies decides.
                // cmdTy counts only when cmd is set. A secMsgType search filters by type, tester
                // flag and secondary type alone, without cmd or cmdTy.
                PDAlertObj = m_StrmServ.GetCCLineMsg.Find(x => x.msgType == msgType && x.IsTesterMsg == TesterMsg);

                if(cmd != VDM_CMD.NOT_CHECK)
                    PDAlertObj = m_StrmServ.GetCCLineMsg.Find(x => x.msgType == msgType && x.IsTesterMsg == TesterMsg && x.vdmCmd == cmd);

                if(cmd != VDM_CMD.NOT_CHECK && cmdTy != VDM_CMD_Type.NOT_CHECK)
                    PDAlertObj = m_StrmServ.GetCCLineMsg.Find(x => x.msgType == msgType && x.IsTesterMsg == TesterMsg && x.vdmCmd == cmd
                    && x.vdmCmdType == cmdTy);

                if(secMsgType != MsgTypeSec.NOT_CHECK)
                {
                    PDAlertObj = m_StrmServ.GetCCLineMsg.Find(x => x.msgType == msgType && x.IsTesterMsg == TesterMsg && x.msgTypeSec == secMsgType);
                }

                // As in IsCCLineMsgPresent, the flag is only set to true and is never cleared.
                if(PDAlertObj != null)
                    UpdTstRes = true;
            }
            catch(Exception ex)
            {
                LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// ConvertPDOEletoPowerProf
        /// </summary>
        /// <param name="srcPowProf">srcPowProf</param>
        /// <param name="srcCapMsg">srcCapMsg</param>
        public void ConvertPDOEletoPowerProf(List<PowerProfile> srcPowProf, PDMessage srcCapMsg)
        {
            try
            {
                if(srcCapMsg != null)
                {
                    // Each PDO is handled by its power supply type, and types other than the four
                    // handled here add nothing. Index is stored one-based, so the first PDO gets
                    // Index 1.
                    for(int pdoIndex = 0; pdoIndex < srcCapMsg.PdoList.Count; pdoIndex++)
                    {
                        PDOData pdo = srcCapMsg.PdoList[pdoIndex];
                        PDOElement pdoElem = pdo.GetPDOElement(PDOEnum.PowerSupType);
                        // The supply type element's ParamValue is compared with the enum values
                        // cast to uint.
                        if(pdoElem.ParamValue == (uint)PowerSupplyType.FIXED)
                        {
                            PowerProfile powpro = new PowerProfile();
                            powpro.supplyType = (PowerSupplyType)(int)pdoElem.ParamValue;
                            powpro.Index = pdoIndex + 1;
                            PDOElement PdoElem = pdo.GetPDOElement(PDOEnum.DREQpowerFlag);
                            bool.TryParse(PdoElem.ParamValue.ToString(), out powpro.DualRolePowerbitSet);
                            PDOElement PdoElemUC = pdo.GetPDOElement(PDOEnum.USBCSus);
                            bool.TryParse(PdoElemUC.ParamValue.ToString(), out powpro.USBSuspendedbitSet);
                            PDOElement PdoElemExtPow = pdo.GetPDOElement(PDOEnum.ExternallyPow);
                            bool.TryParse(PdoElemExtPow.ParamValue.ToString(), out powpro.IsExtPowered);
                            PDOElement PdoElemUsbCom = pdo.GetPDOElement(PDOEnum.USBCommCap);
                            bool.TryParse(PdoElemUsbCom.ParamValue.ToString(), out powpro.USBCommCapbitCleared);
                            PDOElement PdoElemDualRole = pdo.GetPDOElement(PDOEnum.DualRoleData);
                            bool.TryParse(PdoElemDualRole.ParamValue.ToString(), out powpro.DualRolePowerbitSet);
                            PDOElement PdoElemUncked = pdo.GetPDOElement(PDOEnum.UnchunkedEMSupport);
                            bool.TryParse(PdoElemUncked.ParamValue.ToString(), out powpro.Isunchunked);
                            // For a fixed PDO, Voltage is the fixed supply voltage and Current is
                            // the maximum current. PeakCurrent comes from the peak capability
                            // field.
                            PDOElement Elem = pdo.GetPDOElement(PDOEnum.FixedSupVoltage);
                            powpro.Voltage = Elem.DecValue;
                            PDOElement Elem2 = pdo.GetPDOElement(PDOEnum.MaxAmp);
                            powpro.Current = Elem2.DecValue;
                            PDOElement Elem3 = pdo.GetPDOElement(PDOEnum.FixedPeakCapability);
                            powpro.PeakCurrent = Elem3.DecValue;

                            srcPowProf.Add(powpro);
                        }
                        else if(pdoElem.ParamValue == (uint)PowerSupplyType.BATTERY)
                        {
                            PowerProfile powpro = new PowerProfile();
                            powpro.supplyType = (PowerSupplyType)(int)pdoElem.ParamValue;
                            powpro.Index = pdoIndex + 1;

                            // For a battery PDO the voltage range goes to MinVoltage and Voltage,
                            // and the operational power field goes to dpower. Current is not set.
                            PDOElement Elem = pdo.GetPDOElement(PDOEnum.MaxSinkVoltage);
                            PDOElement Elem1 = pdo.GetPDOElement(PDOEnum.MinSinkVoltage);
                            PDOElement Elem2 = pdo.GetPDOElement(PDOEnum.OperationalPower);
                            powpro.MinVoltage = Elem1.DecValue;
                            powpro.Voltage = Elem.DecValue;
                            powpro.dpower = Elem2.DecValue;
                            srcPowProf.Add(powpro);
                        }
                        else if(pdoElem.ParamValue == (uint)PowerSupplyType.VARIABLE)
                        {
                            PowerProfile powpro = new PowerProfile();
                            powpro.supplyType = (PowerSupplyType)(int)pdoElem.ParamValue;
                            powpro.Index = pdoIndex + 1;

                            // A variable PDO gets the same voltage range as a battery PDO, with
                            // the maximum current stored as Current.
                            PDOElement Elem = pdo.GetPDOElement(PDOEnum.MaxSinkVoltage);
                            PDOElement Elem1 = pdo.GetPDOElement(PDOEnum.MinSinkVoltage);
                            PDOElement Elem2 = pdo.GetPDOElement(PDOEnum.MaxAmp);
                            powpro.Current = Elem2.DecValue;
                            powpro.MinVoltage = Elem1.DecValue;
                            powpro.Voltage = Elem.DecValue;
                            srcPowProf.Add(powpro);
                        }
                        else if(pdoElem.ParamValue == (uint)PowerSupplyType.APDO)
                        {
                            // The APDO subtype is the DecValue of ProgPwrSupType cast to the enum.
                            // Subtypes other than PPS, AVS and REVISIT add nothing.
                            ProgrammablePowerSupplyType prgPwrSupType = (ProgrammablePowerSupplyType)(int)(pdo.GetPDOElement(PDOEnum.ProgPwrSupType).DecValue);
                            if(prgPwrSupType == ProgrammablePowerSupplyType.PPS)
                            {
                                PowerProfile powpro = new PowerProfile();
                                powpro.supplyType = (PowerSupplyType)(int)pdoElem.ParamValue;
                                powpro.PrgPwrSupplyType = prgPwrSupType;
                                powpro.Index = pdoIndex + 1;
                                PDOElement Elem = pdo.GetPDOElement(PDOEnum.MaxSinkVoltage);
                                PDOElement Elem1 = pdo.GetPDOElement(PDOEnum.MinSinkVoltage);
                                PDOElement Elem2 = pdo.GetPDOElement(PDOEnum.MaxAmp);
                                powpro.Current = Elem2.DecValue;
                                // PPS stores the maximum current as both Current and MaxCurrent.
                                powpro.MaxCurrent = Elem2.DecValue;
                                powpro.MinVoltage = Elem1.DecValue;
                                powpro.Voltage = Elem.DecValue;
                                srcPowProf.Add(powpro);
                            }
                            else if(prgPwrSupType == ProgrammablePowerSupplyType.AVS)
                            {
                                PowerProfile powpro = new PowerProfile();
                                powpro.supplyType = (PowerSupplyType)(int)pdoElem.ParamValue;
                                powpro.PrgPwrSupplyType = prgPwrSupType;
                                powpro.Index = pdoIndex + 1;
                                PDOElement Elem1 = pdo.GetPDOElement(PDOEnum.AVSMaxCurr_At15V);
                                PDOElement Elem2 = pdo.GetPDOElement(PDOEnum.AVSMaxCurr_At20V);
                                powpro.Max_Current_15V = Elem1.DecValue;
                                powpro.Max_Current_20V = Elem2.DecValue;
                                // No voltage fields are read for AVS. The range defaults to 9 to
                                // 15 and widens to 20 when the 20 V current limit is above zero.
                                // Example: limits 3 and 0 give 9 to 15, while limits 3 and 2.25
                                // give 9 to 20.
                                double minVol = 9;
                                double maxVol = 15;
                                if(Elem2.DecValue > 0)
                                {
                                    maxVol = 20;
                                }
                                powpro.MinVoltage = minVol;
                                powpro.Voltage = maxVol;

                                srcPowProf.Add(powpro);
                            }
                            else if(prgPwrSupType == ProgrammablePowerSupplyType.REVISIT)
                            {
                                PowerProfile powpro = new PowerProfile();
                                powpro.supplyType = (PowerSupplyType)(int)pdoElem.ParamValue;
                                powpro.PrgPwrSupplyType = prgPwrSupType;
                                powpro.Index = pdoIndex + 1;
                                PDOElement Elem = pdo.GetPDOElement(PDOEnum.MaxSinkVoltage);
                                PDOElement Elem1 = pdo.GetPDOElement(PDOEnum.MinSinkVoltage);
                                PDOElement Elem2 = pdo.GetPDOElement(PDOEnum.REVISIT_OperationalPower);
                                powpro.MinVoltage = Elem1.DecValue;
                                powpro.Voltage = Elem.DecValue; ;
                                // Current is derived as power divided by maximum voltage; for
                                // example, 60 and 20 give 3. Because this is double division, a
                                // zero voltage gives infinity or NaN rather than an exception.
                                powpro.Current = Elem2.DecValue / powpro.Voltage;
                                powpro.operationalPower = Elem2.DecValue;
                                srcPowProf.Add(powpro);
                            }
                        }
                    }
                }
            }
            catch( Exception ex )
            {
                // An exception stops the loop, and profiles added before it stay in srcPowProf.
                LogExceptionIntoDebugLogger( ex );
            }
        }

        #endregion Methods
    }
}
