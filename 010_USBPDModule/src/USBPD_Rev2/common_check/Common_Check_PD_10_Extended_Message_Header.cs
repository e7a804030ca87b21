/*
 * Checks the Extended Message Header of every extended message the UUT sends on the CC line: the
 * chunked bit, zero padding, chunk number, reserved bits and the data-size field. InitTestRes
 * builds six error elements and one assertion, and must run before the other methods, because they
 * use those objects. Validate walks the message stream in order and records failing message
 * indices in the error elements, calling Valdiate_3C_DataSize for the size check.
 * UpdateCommonTestDesc then turns the collected errors into Pass or Fail, and AddTesttoMain
 * publishes the errors and the assertion. Each public method catches any exception and logs it to
 * the debug logger, so a failure ends that method early without being rethrown.
 */
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using SelvaDex;
using NorveVo.AMS_validation;
using NorveVo;
using TestCaseHelper;
using System;

namespace USB_PDModule.USBPD_Rev2.common_check
{
    /// <summary>
    /// COMMON.CHECK.PD.10.EXTENDED.MESSAGE.HEADER
    /// </summary>
    /// <seealso cref="USB_PDModule.USBPD_Rev2.common_check.CommonCheck" />
    class Common_Check_PD_10_Extended_Message_Header : CommonCheck
    {
        /// <summary>
        /// Created fresh in InitTestRes and filled with ErrLst in AddTesttoMain.
        /// </summary>
        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }
        /// <summary>
        /// Overall result for this check. Validate also writes a Warning into it when an extended
        /// UUT message has no parsed PDO data.
        /// </summary>
        public override PDTestResult ValidationResult { get; set; }

        /// <summary>
        /// One error element per sub-check. Each collects the global indices of failing messages
        /// and may also collect text descriptions. All six are null until InitTestRes runs.
        /// </summary>
        PD_Error_Element Err_1A = null;
        PD_Error_Element Err_2A = null;
        PD_Error_Element Err_2B = null;
        PD_Error_Element Err_3A = null;
        PD_Error_Element Err_3B = null;
        PD_Error_Element Err_3C = null;
        /// <summary>
        /// Created once in the constructor, so each call to InitTestRes appends another six
        /// elements to the same list.
        /// </summary>
        List<PD_Error_Element> ErrLst = null;

        /// <summary>
        /// Single assertion whose Pass or Fail comes only from whether any element in ErrLst holds
        /// message indices.
        /// </summary>
        PDTestResult Assertion1 = null;

        public Common_Check_PD_10_Extended_Message_Header(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper)
                : base(objConfigHelper, objValHelper)
        {
            ErrLst = new List<PD_Error_Element>();
        }

        public override void Validate(bool IsTestCaseVal = false, int StInd = 0, int SpInd = 0)
        {
            try
            {
                // A matching ignore-list entry marks the assertion as passed and skips the whole
                // message walk.
                if (m_ObjValHelper.IgnoreList.GetMatchingElement(-1, false, CommonValTypeEn.Common_Check_PD_10_Extended_Message_Header, false, PDOEnum.Begin, false, AMS_validation.AMSName.PR_Swap, MsgType.None, MsgType.None) != null)
                {
                    Assertion1.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    PDMessage Msg = null;
                    // Messages are processed in stream order. The mode values below therefore
                    // reflect only Request and Sink_Capabilities messages seen earlier than, or
                    // at, the current message.
                    List<PDMessage> PDMsgLst = m_ObjConfigHelper.StrmServ.GetCCLineMsg;
                    // Both modes start at 0, so any extended message that comes before a Request
                    // or Sink_Capabilities from either side is expected to have bit 15 set to 1.
                    uint TesterMode = 0, UUTMode = 0;

                    for (int i = 0; i < PDMsgLst.Count; i++)
                    {
                        Msg = PDMsgLst[i];
                        // GoodCRC and GotoMin messages play no part in either the mode tracking or
                        // the header checks.
                        if (Msg.msgType == MsgType.GoodCRC || Msg.msgType == MsgType.GotoMin)
                            continue;

                        // The tester's latest Request or Sink_Capabilities sets TesterMode from
                        // the USB_PD_supported field of its first PDO. A message with an empty PDO
                        // list leaves the previous value in place.
                        if (Msg.IsTesterMsg && (Msg.msgType == MsgType.Request || Msg.msgType == MsgType.Sink_Capabilities))
                        {
                            PDOElement extndedPDOMode = new PDOElement();
                            if (Msg.PdoList.Count > 0)
                            {
                                extndedPDOMode = Msg.PdoList[0].GetPDOElement(PDOEnum.USB_PD_supported, "");
                                TesterMode = extndedPDOMode.ParamValue;
                            }
                        }
                        else if (!Msg.IsTesterMsg && (Msg.msgType == MsgType.Request || Msg.msgType == MsgType.Sink_Capabilities))
                        {
                            PDOElement extendedPDOMode = new PDOElement();
                            if (Msg.PdoList.Count > 0)
                            {
                                extendedPDOMode = Msg.PdoList[0].GetPDOElement(PDOEnum.USB_PD_supported, "");
                                UUTMode = extendedPDOMode.ParamValue;
                            }
                        }

                        // The Extended flag is decoded from the raw header. Only extended messages
                        // sent by the UUT go on to the checks below.
                        double isExtendedMsg = UsbPDHelper.GetHeaderDetails(Msg.Header, Msg.sopType, Msg.msgType).GetPDOElement(PDOEnum.Extended, "").ParamValue;
                        if (isExtendedMsg == 1 && !Msg.IsTesterMsg)
                        {
                            // Sets the inherited UpdateTestRes flag once a UUT extended message
                            // has been found.
                            this.UpdateTestRes = true;

                            // The expected bit 15 value comes from the two modes. Both at 1 on SOP
                            // gives 0. Both at 1 on SOP' or SOP'' gives 1. Either at 0 gives 1.
                            // Any other pair, such as 1 and 2, leaves -1, and such a message is
                            // then recorded under both 1A and 2A.
                            int Bit15Val = -1;
                            if ((TesterMode == 1) && (UUTMode == 1))
                            {
                                if (Msg.sopType == SOP_TYPE.SOP)
                                    Bit15Val = 0;
                                else
                                    Bit15Val = 1;
                            }
                            else if ((TesterMode == 0) || (UUTMode == 0))
                            {
                                Bit15Val = 1;
                            }

                            if (Msg.PdoList.Count > 0)
                            {
                                PDOData pdoData = Msg.PdoList[0];
                                PDOElement bit15Ele = pdoData.GetPDOElement(PDOEnum.Chunked, "");
                                // A Begin PdoType for the chunked element is treated as a missing
                                // field and reported in the same way as a wrong value.
                                if (bit15Ele.PdoType == PDOEnum.Begin || bit15Ele.ParamValue != Bit15Val)
                                {
                                    if (Bit15Val == 0)
                                    {
                                        Err_1A.AddMessageInd(Msg.ActualGlobalIndex);
                                        Err_1A.AddErrorDescription(string.Format("Bit[15]: Expected val: {0} , Obtained val:{1}", Bit15Val, bit15Ele.ParamValue));
                                    }
                                    else if (Bit15Val == 1)
                                    {
                                        Err_2A.AddMessageInd(Msg.ActualGlobalIndex);
                                        Err_2A.AddErrorDescription(string.Format("Bit[15]: Expected val: {0} , Obtained val:{1}", Bit15Val, bit15Ele.ParamValue));
                                    }
                                    else
                                    {
                                        Err_1A.AddMessageInd(Msg.ActualGlobalIndex);
                                        Err_2A.AddMessageInd(Msg.ActualGlobalIndex);
                                    }
                                }
                                // These counts build up across all messages. Once any message has
                                // been recorded under 1A or 2A, the padding and chunk-number
                                // checks are skipped for every later message.
                                if ((Err_1A.MsgInd.Count == 0) && (Err_2A.MsgInd.Count == 0))
                                {
                                    if (Bit15Val == 1)
                                    {
                                        // Example: a payload of 6 bytes gives 6 % 4 = 2, so it is
                                        // reported as not padded. A payload of 3 bytes is reported
                                        // as too short. A payload of 8 bytes passes.
                                        int PadMod4 = Msg.PdoByteList.Count % 4;
                                        if (Msg.PdoByteList.Count < 4)
                                        {
                                            Err_2B.AddMessageInd(Msg.ActualGlobalIndex);
                                            Err_2B.AddErrorDescription("Insufficient payload data");
                                        }
                                        else if (PadMod4 != 0)
                                        {
                                            Err_2B.AddMessageInd(Msg.ActualGlobalIndex);
                                            Err_2B.AddErrorDescription("Payload is not padded with Zeros");
                                        }
                                    }

                                    PDOElement chunkNo = pdoData.GetPDOElement(PDOEnum.Request_Chunk, "");
                                    // Uses the obtained bit 15 value here, not the expected one.
                                    // When it is 0, the Request_Chunk field must be present and
                                    // equal to 0.
                                    if (bit15Ele.ParamValue == 0)
                                    {
                                        if (chunkNo.PdoType == PDOEnum.Begin || chunkNo.ParamValue != 0)
                                        {
                                            Err_3A.AddMessageInd(Msg.ActualGlobalIndex);
                                        }
                                    }
                                }

                                // The Reserved field must be present and 0. This runs even when
                                // the bit 15 errors above have already been logged.
                                PDOElement reservedEle = pdoData.GetPDOElement(PDOEnum.Reserved, "");
                                if (reservedEle.ParamValue != 0 || reservedEle.PdoType == PDOEnum.Begin)
                                {
                                    Err_3B.AddMessageInd(Msg.ActualGlobalIndex);
                                }

                                PDOElement dataSize = pdoData.GetPDOElement(PDOEnum.Extended_Data_Size, "");
                                // The data-size check runs for every UUT extended message that has
                                // PDO data, whatever the earlier results were.
                                Valdiate_3C_DataSize(Msg, dataSize);
                            }
                            else
                            {
                                // An extended UUT message with no parsed PDO list is not checked
                                // further. It only downgrades ValidationResult to a Warning and
                                // adds a description naming the message.
                                ValidationResult.UpdateTestResult(TestResult.Warning);
                                ValidationResult.UpdateTestDesc(string.Format("Extended header for {0} #{1} is not updated properly", Msg.msgType.DeclaredName(), Msg.ActualGlobalIndex));
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Works out the expected Extended_Data_Size for certain extended message types and records
        /// a 3C error when the header value differs. For Get_Manufacturer_Info, the expected size
        /// is derived from the payload of the current message and from the Manufacturer_Info
        /// request found in its atomic message sequence.
        /// </summary>
        private void Valdiate_3C_DataSize(PDMessage msgCurrent, PDOElement eleDataSize)
        {
            try
            {
                bool isInvalidMsg = false;
                int expectedDataSize = 0;
                int actualDataSize = 0;

                //Calculate actual data size
                PDOData pdoDataElements = msgCurrent.PdoList.Last();
                if (pdoDataElements != null)
                {
                    int actualEleCount = pdoDataElements.ElementList.Count;
                    for (int i = 0; i < actualEleCount; i++)
                    {
                        actualDataSize += msgCurrent.PdoList.Last().ElementList[i].NumberOfBits;
                    }
                    actualDataSize = actualDataSize / 8;
                }

                // Fixed expected sizes are 25 for SourceInfo, 7 (SOP) or 2 (SOP' and SOP'') for
                // PPSStatus, 1 for SinkInfo and 9 for ManufacturerInfo. A PPSStatus on any other
                // SOP type keeps an expected size of 0.
                if (msgCurrent.msgType == MsgType.SourceInfo)
                {
                    expectedDataSize = 25;
                }
                else if (msgCurrent.msgType == MsgType.PPSStatus)
                {
                    //33 (0x21)- PPS Status
                    if (msgCurrent.sopType == SOP_TYPE.SOP)
                        expectedDataSize = 7;
                    if (msgCurrent.sopType == SOP_TYPE.SOP1 || msgCurrent.sopType == SOP_TYPE.SOP2)
                        expectedDataSize = 2;
                }
                else if (msgCurrent.msgType == MsgType.SinkInfo)
                {
                    //35 (0x23)- Sink Info
                    expectedDataSize = 1;
                }
                else if (msgCurrent.msgType == MsgType.ManufacturerInfo)
                {
                    //36 (0x24)- Manufacturer Info
                    expectedDataSize = 9;

                }
                else if (msgCurrent.msgType == MsgType.GetManufacturerInfo)
                {
                    // 38 - Get_Manufacturer_Info
                    expectedDataSize = 0;
                    List<AtomicMessageSequence> AMSLst = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;
                    // Looks up the atomic message sequence on port A that contains this message.
                    // Without it there is no Manufacturer_Info request to compare against.
                    AtomicMessageSequence Get_Manu_Ams = AMSLst.GetAMSForMsg(msgCurrent.ActualGlobalIndex);
                    if (Get_Manu_Ams == null)
                    {
                        // With no sequence found, expectedDataSize stays 0, and the final header
                        // comparison below still runs against that 0.
                        Err_3C.AddMessageInd(msgCurrent.ActualGlobalIndex);
                        Err_3C.AddErrorDescription("Couldn't get expected message sequence");
                    }
                    else
                    {
                        // The first element of the expected sequence points into port A's full
                        // message list. The last PDO of that message supplies the
                        // Manufacturer_Info_Target and Manufacturer_Info_Ref fields.
                        PDMessage Manu_Msg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[Get_Manu_Ams.ExpAMS.AmsElement[0].ObtainedPDMsgIndex];
                        PDOElement manuInfoTargParam = Manu_Msg.PdoList.Last().GetPDOElement(PDOEnum.Manufacturer_Info_Target, "");
                        PDOElement ManuInfoReferParam = Manu_Msg.PdoList.Last().GetPDOElement(PDOEnum.Manufacturer_Info_Ref, "");
                        string manuStr = "";
                        // Either field being present is enough to go on. If neither is found, a 3C
                        // error is recorded and the expected size stays 0.
                        if (manuInfoTargParam.PdoType == PDOEnum.Manufacturer_Info_Target || ManuInfoReferParam.PdoType == PDOEnum.Manufacturer_Info_Ref)
                        {
                            int dataSize = 0;
                            string manuString = "";
                            bool isbufferDetected = false;
                            // Collects the string bytes from byte index 6 onward. Each byte,
                            // including a terminating 0, is appended and counted, and the loop
                            // stops at the first 0 byte.
                            for (int k = 6; k < msgCurrent.PdoByteList.Count; k++)
                            {
                                char ch = Convert.ToChar(msgCurrent.PdoByteList[k]);
                                manuString += ch.ToString();
                                dataSize++;
                                if (msgCurrent.PdoByteList[k] == 0)
                                {
                                    isbufferDetected = false;
                                    break;
                                }
                                if (msgCurrent.PdoByteList[k] != 0x20 || msgCurrent.PdoByteList[k] != 0x00)
                                {
                                    isbufferDetected = true;
                                }

                            }
                            // The flag is left true only when the loop ran out of bytes without
                            // reaching a 0 byte.
                            if (isbufferDetected)
                            {
                                Err_3C.AddMessageInd(msgCurrent.ActualGlobalIndex);
                                Err_3C.AddErrorDescription("Null termination String character is missing in Manufacturer info");
                            }
                            // Example: string bytes 'A', 'B', 0 give dataSize 3, and the two added
                            // 2s bring the expected size to 7.
                            dataSize = dataSize + 2 + 2;

                            expectedDataSize = dataSize;
                            // A target value of 1 or 2 fixes the expected size at 18. The
                            // collected string, with its terminating 0, must also equal "Not
                            // Supported" followed by a 0 character. That is 14 characters, and 14
                            // + 4 gives 18.
                            if (manuInfoTargParam.ParamValue == 0x02 || manuInfoTargParam.ParamValue == 0x01)
                            {

                                expectedDataSize = 18;
                                manuStr = "Not Supported\0";
                                if (!manuStr.Equals(manuString))
                                {
                                    Err_3C.AddMessageInd(msgCurrent.ActualGlobalIndex);
                                    Err_3C.AddErrorDescription("Unexpected Manufacturer String");
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.HexMessage, "Manufacturer string " + (manuString), DebLogIdentifier.Misc);
                                }
                            }
                            else
                            {
                                // For other target values, the size derived from the string must
                                // fall within 5 to 26 (0x05 to 0x1A) inclusive.
                                if (expectedDataSize > 0x1A || expectedDataSize < 0x05)
                                {
                                    Err_3C.AddMessageInd(msgCurrent.ActualGlobalIndex);
                                    Err_3C.AddErrorDescription(string.Format("Data size is {0}. Max: 26", expectedDataSize));
                                }
                            }
                        }
                        else
                        {
                            Err_3C.AddMessageInd(msgCurrent.ActualGlobalIndex);
                            Err_3C.AddErrorDescription("PDO element Manufacturer_info_Target is missing");
                        }
                    }
                }
                else
                {
                    // Extended message types not listed above get no data-size check.
                    return;
                }

                // Compares the header's Extended_Data_Size with the expected value. For
                // Get_Manufacturer_Info this value may be the one derived from the string, so the
                // same size mismatch can be reported along with a range or string error.
                if (eleDataSize.ParamValue != expectedDataSize && !isInvalidMsg)
                {
                    Err_3C.AddMessageInd(msgCurrent.ActualGlobalIndex);
                    Err_3C.AddErrorDescription(string.Format("{0} message: Expected value:{1},", msgCurrent.msgType.DeclaredName(), expectedDataSize)
                        + string.Format(" Header value:{0}", eleDataSize.ParamValue));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Must run before Validate. It creates the result containers and the assertion, and
        /// appends the six error elements to ErrLst in the order 1A, 2A, 2B, 3A, 3B, 3C.
        /// </summary>
        public override void InitTestRes()
        {
            try
            {
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.Common_Check_PD_10_Extended_Message_Header);
                ValidationResult = new PDTestResult(CommonValTypeEn.Common_Check_PD_10_Extended_Message_Header.DeclaredName(), "");

                Assertion1 = new PDTestResult("Check Extended Message Header", "");
                Assertion1.TestAssertionDesc = "COMMON.CHECK.PD.10#1";

                Err_1A = new PD_Error_Element("Unchunked Ext Message - Tester and UUT");
                Err_1A.UpdateDescriptionID(CommonCheck_PD_Error.SS_1A);
                Err_2A = new PD_Error_Element("Unchunked Ext Message - Tester or UUT");
                Err_2A.UpdateDescriptionID(CommonCheck_PD_Error.SS_2A);
                Err_2B = new PD_Error_Element("Zero Padding");
                Err_2B.UpdateDescriptionID(CommonCheck_PD_Error.SS_2B);
                Err_3A = new PD_Error_Element("Chunk Number");
                Err_3A.UpdateDescriptionID(CommonCheck_PD_Error.SS_3A);
                Err_3B = new PD_Error_Element("Reserved");
                Err_3B.UpdateDescriptionID(CommonCheck_PD_Error.SS_3B);
                Err_3C = new PD_Error_Element("Data Size");
                Err_3C.UpdateDescriptionID(CommonCheck_PD_Error.SS_3C);

                ErrLst.Add(Err_1A);
                ErrLst.Add(Err_2A);
                ErrLst.Add(Err_2B);
                ErrLst.Add(Err_3A);
                ErrLst.Add(Err_3B);
                ErrLst.Add(Err_3C);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        public override void UpdateCommonTestDesc()
        {
            try
            {
                // Only message indices count. An element that holds descriptions but no indices
                // does not make the assertion fail.
                PD_Error_Element tempErr = ErrLst.Find(x => x.MsgInd.Count > 0);
                if (tempErr == null)
                {
                    Assertion1.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    Assertion1.UpdateTestResult(TestResult.Fail);
                }

                // Passes the assertion and all six error elements, including empty ones, to
                // MapPDPacketandErrorDescToTestResult, so their packets and descriptions are
                // attached to Assertion1.
                MapPDPacketandErrorDescToTestResult(Assertion1, ErrLst);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Publishes the error elements and the assertion. It is meant to run after
        /// UpdateCommonTestDesc has set the assertion's Pass or Fail.
        /// </summary>
        public override void AddTesttoMain()
        {
            try
            {
                ObjErrResults_EleLst.AddCommChkElement(ErrLst);
                this.ValidationResult.AddTest(Assertion1);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
    }
}
