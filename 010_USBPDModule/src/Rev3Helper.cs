/*
 * Checks captured USB Power Delivery messages against what a test expects, and records each
 * mismatch on the PDTestResult it is given. Most methods decode the fields they need through
 * UsbPDHelper.GetHeaderDetails, or through DecodePayload.GetExtendedHeaderDetails for the extended
 * header. They compare those fields with the caller's expected values, and on a mismatch call
 * UpdateTestResult(Failed) and UpdateTestDesc with a readable reason. Several methods take an
 * update flag that turns an Unknown or Undefined result into Passed at the end, so a caller can
 * run several checks on one result object and let the last call settle it. GetChunkedType only
 * reads a field and returns it. Exceptions are caught and written to the framework debug logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppFrameWork;
using SelvaDex;
using TestCaseHelper;
namespace USB_PDModule
{
    public partial class Rev3Helper
    {
        #region Members
        private int m_TstrMsgRetryCnt = 3;
        #endregion Members

        #region Constructor
        public Rev3Helper()
        {
            try
            {
              
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugInfo, "Rev3Helper->Rev3Helper()" + ex, DebLogIdentifier.None);
            }
        }
        #endregion Constructor

        #region Helper Methods

        /// <summary>
        /// Validate the  Rp - Using for CTS
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="pdlist"></param>
        /// <param name="pdmsg"></param>
        /// <param name="rpValue"></param>
        /// <param name="testermode"></param>
        /// <returns></returns>
        public bool Validate_Rp(PDTestResult testobj, List<PDMessage> pdlist,
            MsgType pdmsg, MsgTypeSec rpValue,ControllerConfigEnum testermode)
        {
            // Starts false. It becomes true only when the property flag is off, or in source mode
            // when the DR_Swap's secondary type equals rpValue.
            bool blvalidtest = false;
            bool b_APPLICATION_RESP_ERR_RESP_FLAG;
            try
            {
                // The flag comes from the framework property bag. bool.TryParse leaves it false
                // when the value is missing or is neither "true" nor "false" (in any letter case),
                // and a false flag skips the whole check.
                string propvalue = FWAppObj.FWHost.PropertyBag.GetValue(PropertyItem.APPLICATION_RESP_ERR_RESP_FLAG.DeclaredName());
                bool.TryParse(propvalue, out b_APPLICATION_RESP_ERR_RESP_FLAG);
                if (b_APPLICATION_RESP_ERR_RESP_FLAG)
                {
                    // The loop has no break, so index ends on the last message of type pdmsg. For
                    // example, with [DR_SWP, X, pdmsg, Y, pdmsg] it ends at 4. If no message
                    // matches, index stays 0, the backward loop starts at -1 and never runs, and
                    // the method returns false without touching testobj.
                    int index = 0;
                    for (int i = 0; i < pdlist.Count(); i++)
                    {
                        if (pdlist[i].msgType == pdmsg)
                        {
                            index = i;
                        }
                    }
                    // Walks back from just before that message to the nearest earlier DR_SWP. In
                    // source or sink mode every branch breaks, so only that nearest DR_SWP is
                    // judged. In any other mode nothing happens and the loop runs on to index 0.
                    for (int i = (index - 1); i >= 0; i--)
                    {
                        if (pdlist[i].msgType == MsgType.CTRLMSG_DR_SWP)
                        {
                            // Source mode: a secondary type equal to rpValue passes the test and
                            // returns true; any other value fails it.
                            if (testermode == ControllerConfigEnum.Testpoint_source)
                            {
                                if (pdlist[i].msgTypeSec == rpValue)
                                {
                                    blvalidtest = true;
                                    testobj.UpdateTestResult(TestResult.Passed);
                                    break;
                                }
                                else
                                {
                                    blvalidtest = false;
                                    testobj.UpdateTestResult(TestResult.Failed);
                                    break;
                                }
                            }
                            // Sink mode: an equal secondary type sets the result to Unknown and
                            // returns false, and a different one fails the test.
                            if (testermode == ControllerConfigEnum.Testpoint_sink)
                            {
                                if (pdlist[i].msgTypeSec == rpValue)
                                {
                                    blvalidtest = false;
                                    testobj.UpdateTestResult(TestResult.Unknown);
                                    break;
                                }
                                else
                                {
                                    blvalidtest = false;
                                    testobj.UpdateTestResult(TestResult.Failed);
                                    break;
                                }
                            }
                        }                        
                    }
                }
                else
                {
                    // With the flag off the check is not applied. The method reports valid and
                    // leaves testobj unchanged.
                    blvalidtest = true;
                }
                
            }
            catch (Exception ex)
            {
                // blvalidtest keeps whatever value it had when the exception was thrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugInfo, "Rev3Helper->Validate_Rp()" + ex, DebLogIdentifier.None);
            }
            return blvalidtest;
        }


        /// <summary>
        /// Checks a Rev3 header in this order: the data-object count against the extended, chunked
        /// and control rules, then the power role, the data role, the revision and the Extended bit
        /// against IsExtended. Each mismatch is recorded on objtest.
        /// </summary>
        public bool Validate_MsgHeader(PDTestResult objtest, PDMessage pdmsg, Port_Power_Role portRl, PD_PORT_Type datarole,bool IsExtended = false,bool IsControlmsg = false, bool IsUpdateResult = false)
        {
            bool bretValue = false;
            try
            {
                // numofdataobjects is filled from PDOEnum.RevisionID below and is compared with
                // PDRevEnum.Ver3 further down. chunked is only filled when the Extended bit is
                // set.
                PDOElement numofdataobjects = null;
                PDOElement eh = null;                
                PDOElement chunked = null;
                // Decodes the 16-bit message header using its SOP type and message type. The
                // TryGetHeaderMsgElement results are not checked.
                PDOData pdodata = UsbPDHelper.GetHeaderDetails(pdmsg.Header, pdmsg.sopType, pdmsg.msgType);
                UsbPDHelper.TryGetHeaderMsgElement(pdodata, PDOEnum.RevisionID, out numofdataobjects);
                UsbPDHelper.TryGetHeaderMsgElement(pdodata, PDOEnum.Extended, out eh);

                if (eh.ParamValue != 0) //Extended Header available
                {
                    // When Extended is set, the first two payload bytes hold the extended header,
                    // with byte 1 as the high byte. For example, bytes 0x1A, 0x80 give 0x801A. The
                    // Chunked element is then read from that decode.
                    DecodePayload dpayload = new DecodePayload();
                    var value = (((uint)pdmsg.PdoByteList[1] << 8) | (pdmsg.PdoByteList[0])) & (0xFFFF);
                    PDOData exthdr= dpayload.GetExtendedHeaderDetails(value);

                    UsbPDHelper.TryGetHeaderMsgElement(exthdr, PDOEnum.Chunked, out chunked);
                }
                // Tested again so that chunked is only read on the path where it was assigned.
                if (eh.ParamValue != 0) //Extended Header available
                {
                    // A chunked extended message must report data objects in its header count. An
                    // unchunked one must report zero, even though it carries payload bytes.
                    if (chunked.ParamValue != 0) // Chunked bit is set
                    {
                        if (pdmsg.iDataObjCnt == 0)
                        {
                            objtest.UpdateTestResult(TestResult.Failed);
                            objtest.UpdateTestDesc("For chunked extended message DUT sent 0 data objects", -1, false);
                            bretValue = false;

                        }
                        else
                        {
                            bretValue = true;
                        }                        

                    }
                    else // Dut Sent Unchunked Extended Message
                    {
                        if (pdmsg.iDataObjCnt != 0)
                        {
                            objtest.UpdateTestResult(TestResult.Failed);
                            objtest.UpdateTestDesc("For unchunked extended message DUT sent non-zero data objects", -1, false);
                            bretValue = false;

                        }
                        else
                        {
                            bretValue = true;
                        }
                    }                  

                }
                else
                {
                    // Without an extended header, IsControlmsg decides the rule. A control message
                    // needs a count of zero and a data message a non-zero count.
                    if (IsControlmsg)
                    {
                        if (pdmsg.iDataObjCnt != 0)
                        {
                            objtest.UpdateTestResult(TestResult.Failed);
                            objtest.UpdateTestDesc("DUT sent No.of Data objects filled as non-zero for Control message", -1, false);
                            bretValue = false;
                        }
                        else
                        {
                            bretValue = true;
                        }
                    }
                    else
                    {
                        if (pdmsg.iDataObjCnt == 0)
                        {
                            objtest.UpdateTestResult(TestResult.Failed);
                            objtest.UpdateTestDesc("DUT sent No.of Data objects filled as zero for Data message", -1, false);
                            bretValue = false;
                        }
                        else
                        {
                            bretValue = true;
                        }
                    }        
                }
                // The checks below only clear bretValue: a check that passes keeps the result of
                // the data-object count check and of the checks before it.
                // Port power role
                if (pdmsg.msgPwrRole != portRl)
                {
                    objtest.UpdateTestResult(TestResult.Failed);
                    objtest.UpdateTestDesc("Port power role mismatch: Dut port power Role was " + pdmsg.msgPwrRole.DeclaredName() + " but expected " + portRl.DeclaredName(), -1, false);
                    bretValue = false;
                }
                // Port data role
                if (pdmsg.msgDataRole != datarole)
                {
                    objtest.UpdateTestResult(TestResult.Failed);
                    objtest.UpdateTestDesc("Port Data role mismatch: Dut port data Role was " + pdmsg.msgDataRole.DeclaredName() + " but expected " + datarole.DeclaredName(), -1, false);
                    bretValue = false;
                }
                // check for validation- Rev2 or Rev3 ...it should be Ver3 for Rev3.
                if (numofdataobjects.ParamValue != (uint)PDRevEnum.Ver3)
                {
                    objtest.UpdateTestResult(TestResult.Failed);
                    objtest.UpdateTestDesc(pdmsg.msgType.DeclaredName() + " is not Rev3", -1, false);
                    bretValue = false;
                }
                // check for validation- Extended header..
                if (IsExtended)
                {
                    // IsExtended states what the caller expects. The Extended bit must equal
                    // value_enable when it is true and value_disable when it is false.
                    if (eh.ParamValue != (uint)PDExtendedMsg.value_enable)
                    {
                        objtest.UpdateTestResult(TestResult.Failed);
                        objtest.UpdateTestDesc("DUT failed to set " + pdmsg.msgType.DeclaredName() + " message as Extended message", -1, false);
                        bretValue = false;
                    }

                }
                else
                {
                    if (eh.ParamValue != (uint)PDExtendedMsg.value_disable)
                    {
                        objtest.UpdateTestResult(TestResult.Failed);
                        objtest.UpdateTestDesc("DUT sent " + pdmsg.msgType.DeclaredName() + " message as Extended message", -1, false);
                        bretValue = false;
                    }

                }
                // Only Unknown or Undefined becomes Passed. A Failed result, set here or by an
                // earlier check on the same objtest, stays Failed.
                if (IsUpdateResult)
                {
                    if (objtest.TestResult == TestResult.Unknown || objtest.TestResult == TestResult.Undefined)
                        objtest.TestResult = TestResult.Passed;
                }

            }
            catch (Exception ex)
            {
                // Any exception counts as a failed header check.
                bretValue = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugInfo, "Rev3Helper->Validate_MsgHeader()" + ex, DebLogIdentifier.None);
            }
            return bretValue;
        }

        /// <summary>
        /// Checks an extended message's header and its extended header against the expected
        /// data-object count, Request Chunk, chunk number and data size. It also checks chunk
        /// padding and one reserved bit. A mindataSize of -1 demands exactly maxdataSize; any other
        /// value allows a range.
        /// </summary>
        public bool Validate_ExtendedHeader(PDTestResult objtest, PDMessage pdmg, int No_of_data_objts, Request_chk reqchk, int chunkNO, int maxdataSize, bool isupdateRst = false, bool IsUnchunkedSupp = false, int mindataSize = -1)
        {
            bool bretValue = false;
            try
            {
                DecodePayload decPayload = new DecodePayload();  
                PDOElement request_chunk_element = null;
                PDOElement data_size = null;
                PDOElement numofdataobjects = null;
                PDOData pdodata = UsbPDHelper.GetHeaderDetails(pdmg.Header, pdmg.sopType, pdmg.msgType);
                // request_chunk_element is filled from the header's Extended field, not from the
                // extended header. It is used in the "Extended bit not set" check further down.
                UsbPDHelper.TryGetHeaderMsgElement(pdodata, PDOEnum.Extended, out request_chunk_element);
                UsbPDHelper.TryGetHeaderMsgElement(pdodata, PDOEnum.NumDataObj, out numofdataobjects);
                // Making Extended Header Bytestream to bits data
                var value = (((uint)pdmg.PdoByteList[1] << 8) | (pdmg.PdoByteList[0])) & (0xFFFF);

                // value is the 16-bit extended header built from payload bytes 0 and 1. It is
                // split into DataSize, ChunkNo, RequestChunk and Chunked, and value is reused
                // below for the reserved-bit test.
                PDOData pdodataext = decPayload.GetExtendedHeaderDetails(value);

                PDOElement ExtendedData_Element = null;
                PDOElement Chunkno_data = null;
                PDOElement requestchunk_Data = null;
                PDOElement Chunked = null;
                UsbPDHelper.TryGetHeaderMsgElement(pdodataext, PDOEnum.DataSize, out ExtendedData_Element);
                UsbPDHelper.TryGetHeaderMsgElement(pdodataext, PDOEnum.ChunkNo, out Chunkno_data);
                UsbPDHelper.TryGetHeaderMsgElement(pdodataext, PDOEnum.RequestChunk, out requestchunk_Data);
                UsbPDHelper.TryGetHeaderMsgElement(pdodataext, PDOEnum.Chunked, out Chunked);

                // Device is saying that it doesn't support chunking, yet it sets the Chunk bit
                if (IsUnchunkedSupp)
                {
                    // With IsUnchunkedSupp the message must be unchunked: the Chunked bit clear
                    // and a header data-object count of zero.
                    if (Chunked.ParamValue != 0)
                    {
                        objtest.UpdateTestResult(TestResult.Failed);
                        objtest.UpdateTestDesc("DUT supported Unchunked extended messages, but Chunked bit is enabled", -1, false);
                        bretValue = false;
                    }
                    if (numofdataobjects.ParamValue != 0)
                    {
                        objtest.UpdateTestResult(TestResult.Failed);
                        objtest.UpdateTestDesc("No.of data objects field was non-zero for DUT supported Unchunked.", -1, false);
                        bretValue = false;
                    }
                }
                else
                {
                    // Otherwise a chunked transfer is expected, so the Chunked bit must be set and
                    // the header count must equal No_of_data_objts.
                    if (Chunked.ParamValue ==0)
                    {

                        objtest.UpdateTestResult(TestResult.Failed);
                        objtest.UpdateTestDesc("DUT/Tester not supported Unchunked extended messages, but Chunked bit is disabled {" + Chunked.ParamValue.ToString() + "}", -1, false);
                        bretValue = false;

                    }
                    if (numofdataobjects.ParamValue != No_of_data_objts)
                    {
                        objtest.UpdateTestResult(TestResult.Failed);
                        objtest.UpdateTestDesc("No.of data objects was " + numofdataobjects.ParamValue.ToString() +
                                        " but expected " + No_of_data_objts.ToString(), -1, false);
                        bretValue = false;
                    }

                    // A chunk holds the 2-byte extended header plus the data, packed into 4-byte
                    // data objects. When maxdataSize + 2 is not a multiple of 4, the tail must be
                    // zero padding. For example, maxdataSize 7 gives 9 bytes, so diffvalue is 1.
                    int diffvalue = (maxdataSize + 2) % 4;
                    if(diffvalue != 0)
                    {
                        // A byte count that is not a multiple of 4 means the padding is missing.
                        // This failure updates objtest only.
                        if(pdmg.PdoByteList.Count % 4 != 0) // not multiple of 4 - not padded with 0s
                        {
                            objtest.UpdateTestResult(TestResult.Failed);
                            objtest.UpdateTestDesc("DUT not Padded with extra zeros, incase of Chunking", -1, false);
                        }
                        else
                        {
                            // beginprint works out to maxdataSize + 2, the first byte after header
                            // and data. With No_of_data_objts 3 and maxdataSize 7, remaining = 12
                            // - 9 = 3, so bytes 9 to 11 must be 0x00. The loop expects PdoByteList
                            // to hold at least No_of_data_objts * 4 bytes.
                            int remaining = (No_of_data_objts * 4) - (maxdataSize + 2);
                            int beginprint = (No_of_data_objts * 4) - remaining;
                            for (int i = beginprint; i < beginprint+remaining; i++)
                            {
                                if(pdmg.PdoByteList[i] != 0x00)
                                {
                                    objtest.UpdateTestResult(TestResult.Failed);
                                    objtest.UpdateTestDesc("DUT Padded with invalid data 0x" + pdmg.PdoByteList[i].ToString("X") + ", incase of Chunking", -1, false);
                                    bretValue = false;
                                }
                            }
                        }
                    }
                }
                // Extended bit not set
                if (request_chunk_element.ParamValue == 0)
                {
                    // With the header's Extended bit clear, the header data-object count must be
                    // zero.
                    if (numofdataobjects.ParamValue != 0)
                    {
                        objtest.UpdateTestResult(TestResult.Failed);
                        objtest.UpdateTestDesc("No.of data objects not matching", -1, false);
                        bretValue = false;
                    }
                }

                // The received RequestChunk must equal reqchk. The raw value is cast back to
                // Request_chk only to name it in the description.
                if (requestchunk_Data.ParamValue != (uint)reqchk)
                {
                    objtest.UpdateTestResult(TestResult.Failed);
                    objtest.UpdateTestDesc("DUT sent " + ((Request_chk)requestchunk_Data.ParamValue).DeclaredName() + " but expected " + reqchk.DeclaredName(), -1, false);
                    bretValue = false;
                }
                // When reqchk has numeric value 1 and chunkNO is non-zero, the Chunked field must
                // be exactly 1. A mismatch here updates objtest only.
                if (((int)reqchk == 1) && (chunkNO != 0))
                {
                    if (Chunked.ParamValue != 1)
                    {
                        objtest.UpdateTestResult(TestResult.Failed);
                        objtest.UpdateTestDesc("DUT Failed to send Chunked Extended Message", -1, false);
                    }
                }

                // The chunk number must match chunkNO exactly, including chunk 0.
                if (Chunkno_data.ParamValue != chunkNO)
                {
                    objtest.UpdateTestResult(TestResult.Failed);
                    objtest.UpdateTestDesc("DUT sent Chunk Number was: " + Chunkno_data.ParamValue.ToString() + " but expected Chunk Number was " + chunkNO.ToString(), -1, false);
                    bretValue = false;
                }
                // Data Size
                string valuemsg;
                // The default -1 asks for an exact DataSize. Any other mindataSize makes an
                // inclusive range: for example, 10 to 26 accepts both 10 and 26.
                if (mindataSize == -1)
                {
                    if (ExtendedData_Element.ParamValue != maxdataSize)
                    {
                        objtest.UpdateTestResult(TestResult.Failed);
                        valuemsg = "DataSize was " + ExtendedData_Element.ParamValue.ToString() + " bytes but expected " + maxdataSize.ToString() + " bytes";
                        objtest.UpdateTestDesc(valuemsg, -1, false);
                        bretValue = false;
                    }
                }
                else
                {
                    if ((ExtendedData_Element.ParamValue >= mindataSize) && (ExtendedData_Element.ParamValue <= maxdataSize))
                    {
                        // An in-range size calls UpdateTestResult(Passed) directly. Whether this
                        // can replace an earlier Failed depends on UpdateTestResult.
                        objtest.UpdateTestResult(TestResult.Passed);
                    }
                    else
                    {
                        objtest.UpdateTestResult(TestResult.Failed);
                        valuemsg = "DataSize was " + (ExtendedData_Element.ParamValue).ToString() + " bytes but expected is " + mindataSize.ToString() + " - " + maxdataSize.ToString() + " bytes";
                        objtest.UpdateTestDesc(valuemsg, -1, false);
                        bretValue = false;
                    }
                }

                // Bit 9 of the extended header must be zero. For example, value 0x0200 fails while
                // 0x01FF passes this test.
                uint reserved_1 = (value >> 9) & 0x01;
                if (reserved_1 != 0x00)
                {
                    objtest.UpdateTestResult(TestResult.Failed);
                    objtest.UpdateTestDesc("Invalid Extended Header message", -1, false);
                    bretValue = false;
                }

                //Report Test result
                if (isupdateRst)
                {
                    // Same promotion rule as in the other checks: only Unknown or Undefined
                    // becomes Passed.
                    if (objtest.TestResult == TestResult.Unknown || objtest.TestResult == TestResult.Undefined)
                        objtest.TestResult = TestResult.Passed;
                }
            }
            catch (Exception ex)
            {
                // An exception during decoding or byte indexing counts as a failed check.
                bretValue = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugInfo, "Rev3Helper->Validate_MsgHeader()" + ex, DebLogIdentifier.None);
            }
            return bretValue;
        }


        /// <summary>
        /// Returns true when the Chunked element from the decoded message header is non-zero. It
        /// returns false when that element is zero or when any exception occurs, and it never
        /// touches a test result.
        /// </summary>
        public bool GetChunkedType(PDMessage pdmsgt)
        {
            bool blUnchunked = false;
            try
            {
                PDOElement chunked = null;
                PDOData pdodata = UsbPDHelper.GetHeaderDetails(pdmsgt.Header, pdmsgt.sopType, pdmsgt.msgType);
                UsbPDHelper.TryGetHeaderMsgElement(pdodata, PDOEnum.Chunked, out chunked);
                if (chunked.ParamValue != 0)
                    blUnchunked = true;
            }
            catch (Exception ex)
            {
                blUnchunked = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugInfo, "Rev3Helper->GetChunkedType()" + ex, DebLogIdentifier.None);
            }
            return blUnchunked;
        }

        /// <summary>
        /// Checks four header properties: the data-object count and the Message ID, each against
        /// exact expected values, then the message's power role and data role. Each mismatch is
        /// recorded on objtest with the sent and expected values.
        /// </summary>
        public bool Validate_MsgHeader_Rev2(PDTestResult objtest, PDMessage pdmsg, int No_of_DataObjts, int msgID, Port_Power_Role portRl, PD_PORT_Type datarole, bool IsUpdateResult = false)
        {
            bool bretValue = false;
            try
            {
                PDOData pdodata = UsbPDHelper.GetHeaderDetails(pdmsg.Header, pdmsg.sopType, pdmsg.msgType);
                // GetPDOElement is called with an empty second argument to fetch each element from
                // the decoded header.
                PDOElement numofdataobjects = pdodata.GetPDOElement(PDOEnum.NumDataObj,"");
                PDOElement MsgID = pdodata.GetPDOElement(PDOEnum.MessageID,"");
                PDOElement revId = pdodata.GetPDOElement(PDOEnum.RevisionID,"");                

                // Check for Invalid Data Objects //
                if (numofdataobjects.ParamValue != No_of_DataObjts)
                {
                    objtest.UpdateTestResult(TestResult.Failed);
                    objtest.UpdateTestDesc("DUT sent invalid No.of Data objects in header message, [Sent:"
                                        + numofdataobjects.ParamValue.ToString() + " - Expected:" + No_of_DataObjts.ToString() + "] for"
                                        + pdmsg.msgType.DeclaredName() + " message", -1, false);
                    bretValue = false;
                }
                else
                {
                    bretValue = true;
                }
                // Check for Message_ID //
                if (MsgID.ParamValue != msgID)
                {
                    objtest.UpdateTestResult(TestResult.Failed);
                    objtest.UpdateTestDesc("DUT sent invalid Message-ID in header message, [Sent:"
                                        + MsgID.ParamValue.ToString() + " - Expected:" + msgID.ToString() + "] for "
                                        + pdmsg.msgType.DeclaredName() + " message", -1, false);
                    bretValue = false;
                }
                else
                {
                    bretValue = true;
                }
                // Port Power Role //
                if (pdmsg.msgPwrRole != portRl)
                {
                    objtest.UpdateTestResult(TestResult.Failed);
                    objtest.UpdateTestDesc("Port power role mismatch: Dut port power Role was " + pdmsg.msgPwrRole.DeclaredName() + " but expected " + portRl.DeclaredName(), -1, false);
                    bretValue = false;
                }
                else
                {
                    bretValue = true;
                }
                // port data role	
                if (pdmsg.msgDataRole != datarole)
                {
                    objtest.UpdateTestResult(TestResult.Failed);
                    objtest.UpdateTestDesc("Port Data role mismatch: Dut port data Role was " + pdmsg.msgDataRole.DeclaredName() + " but expected " + datarole.DeclaredName(), -1, false);
                    bretValue = false;
                }
                else
                {
                    bretValue = true;
                }

                //Report Test result
                if (IsUpdateResult)
                {
                    // As elsewhere, this only promotes Unknown or Undefined to Passed, so any
                    // failure recorded above survives.
                    if (objtest.TestResult == TestResult.Unknown || objtest.TestResult == TestResult.Undefined)
                        objtest.TestResult = TestResult.Passed;
                }

            }
            catch (Exception ex)
            {
                bretValue = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugInfo, "Rev3Helper->Validate_MsgHeader()" + ex, DebLogIdentifier.None);
            }
            return bretValue;
        }

        /// <summary>
        /// Like Validate_MsgHeader_Rev2 with three differences: the Message ID check is optional,
        /// the revision may be Ver2 or Ver3, and a Ver2 header must have two specific header bits
        /// at zero.
        /// </summary>
        public bool Validate_MsgHeader_Rev2_Deterministic(PDTestResult objtest, PDMessage pdmsg, int No_of_DataObjts, int msgID, Port_Power_Role portRl, PD_PORT_Type datarole, bool IsUpdateResult = false, bool bValMsgId = true)
        {
            bool bretValue = false;
            try
            {
                PDOData pdodata = UsbPDHelper.GetHeaderDetails(pdmsg.Header, pdmsg.sopType, pdmsg.msgType);
                PDOElement numofdataobjects = pdodata.GetPDOElement(PDOEnum.NumDataObj, "");
                PDOElement MsgID = pdodata.GetPDOElement(PDOEnum.MessageID, "");
                PDOElement revId = pdodata.GetPDOElement(PDOEnum.RevisionID, "");

                // Check for Invalid Data Objects //
                if (numofdataobjects.ParamValue != No_of_DataObjts)
                {
                    objtest.UpdateTestResult(TestResult.Failed);
                    objtest.UpdateTestDesc("DUT sent invalid No.of Data objects in header message, [Sent:"
                                        + numofdataobjects.ParamValue.ToString() + " - Expected:" + No_of_DataObjts.ToString() + "] for"
                                        + pdmsg.msgType.DeclaredName() + " message", -1, false);
                    bretValue = false;
                }
                else
                {
                    bretValue = true;
                }
                // Check for Message_ID //
                if (bValMsgId)
                {
                    if (MsgID.ParamValue != msgID)
                    {
                        objtest.UpdateTestResult(TestResult.Failed);
                        objtest.UpdateTestDesc("DUT sent invalid Message-ID in header message, [Sent:"
                                            + MsgID.ParamValue.ToString() + " - Expected:" + msgID.ToString() + "] for "
                                            + pdmsg.msgType.DeclaredName() + " message", -1, false);
                        bretValue = false;
                    }
                    else
                    {
                        bretValue = true;
                    }
                }
                // Port Power Role //
                if (pdmsg.msgPwrRole != portRl)
                {
                    objtest.UpdateTestResult(TestResult.Failed);
                    objtest.UpdateTestDesc("Port power role mismatch: Dut port power Role was " + pdmsg.msgPwrRole.DeclaredName() + " but expected " + portRl.DeclaredName(), -1, false);
                    bretValue = false;
                }
                else
                {
                    bretValue = true;
                }
                // port data role	
                if (pdmsg.msgDataRole != datarole)
                {
                    objtest.UpdateTestResult(TestResult.Failed);
                    objtest.UpdateTestDesc("Port Data role mismatch: Dut port data Role was " + pdmsg.msgDataRole.DeclaredName() + " but expected " + datarole.DeclaredName(), -1, false);
                    bretValue = false;
                }
                else
                {
                    bretValue = true;
                }
                // Accepts Ver2 or Ver3; any other revision value fails.
                if (revId.ParamValue != (uint)PDRevEnum.Ver2 && revId.ParamValue != (uint)PDRevEnum.Ver3)
                {
                    objtest.UpdateTestResult(TestResult.Failed);
                    objtest.UpdateTestDesc(pdmsg.msgType.DeclaredName() + " is not Rev2 or 3", -1, false);
                    bretValue = false;
                }
                else
                {
                    bretValue = true;
                }

                // For a Ver2 header, bits 4 and 15 of the 16-bit header must both be zero. For
                // example, a header of 0x8000 has bit 15 set and fails. This test updates objtest
                // only.
                if (revId.ParamValue == (uint)PDRevEnum.Ver2)
                {
                    uint revnewIdReserved = (pdmsg.Header >> 4) & 0x01;
                    uint revnewIdOneReserved = (pdmsg.Header >> 15) & 0x01;
                    if (revnewIdReserved != 0x00 || revnewIdOneReserved != 0x00)
                    {
                        objtest.UpdateTestResult(TestResult.Failed);
                        objtest.UpdateTestDesc("Reserved fields are not zero", -1, false);
                    }
                }

                //Report Test result
                if (IsUpdateResult)
                {
                    // Only Unknown or Undefined is promoted to Passed.
                    if (objtest.TestResult == TestResult.Unknown || objtest.TestResult == TestResult.Undefined)
                        objtest.TestResult = TestResult.Passed;
                }


            }
            catch (Exception ex)
            {
                bretValue = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugInfo, "Rev3Helper->Validate_MsgHeader()" + ex, DebLogIdentifier.None);
            }
            return bretValue;
        }


        /// <summary>
        /// Checks only the Message ID, and only when bValMsgId is true. With bValMsgId false the
        /// method returns false and changes objtest only if IsUpdateResult asks for promotion.
        /// </summary>
        public bool Validate_MsgHeader_Rev2_PD2(PDTestResult objtest, PDMessage pdmsg, int msgID, bool IsUpdateResult = false, bool bValMsgId = true)
        {
            bool bretValue = false;
            try
            {
                PDOData pdodata = UsbPDHelper.GetHeaderDetails(pdmsg.Header, pdmsg.sopType, pdmsg.msgType);
                PDOElement numofdataobjects = pdodata.GetPDOElement(PDOEnum.NumDataObj, "");
                PDOElement MsgID = pdodata.GetPDOElement(PDOEnum.MessageID, "");
                PDOElement revId = pdodata.GetPDOElement(PDOEnum.RevisionID, "");

                if (bValMsgId)
                {
                    if (MsgID.ParamValue != msgID)
                    {
                        objtest.UpdateTestResult(TestResult.Failed);
                        objtest.UpdateTestDesc("DUT sent invalid Message-ID in header message, [Sent:"
                                            + MsgID.ParamValue.ToString() + " - Expected:" + msgID.ToString() + "] for "
                                            + pdmsg.msgType.DeclaredName() + " message", -1, false);
                        bretValue = false;
                        // A mismatch also sets objtest.RetStatus.Status to true besides failing
                        // the result.
                        objtest.RetStatus.Status = true;
                    }
                    else
                    {
                        bretValue = true;
                        // A matching ID forces IsUpdateResult on, so an Unknown or Undefined
                        // result becomes Passed even when the caller passed false.
                        IsUpdateResult = true;
                    }
                }



                //Report Test result
                if (IsUpdateResult)
                {
                    if (objtest.TestResult == TestResult.Unknown || objtest.TestResult == TestResult.Undefined)
                        objtest.TestResult = TestResult.Passed;
                }

            }
            catch (Exception ex)
            {
                bretValue = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugInfo, "Rev3Helper->Validate_MsgHeader_Rev2_PD2()" + ex, DebLogIdentifier.None);
            }
            return bretValue;
        }

        /// <summary>
        /// Checks the VDM header, taken as the first entry of PdoList, against the expected SVID,
        /// VDM type, VDM version and object position. It also checks two reserved bit fields in its
        /// raw value.
        /// </summary>
        public bool Validate_VDMHeader_Rev2(PDTestResult objtest, PDMessage pdmsg, uint uSVID, int VDMtype, uint VDMversion, int object_Position = 0, bool IsUpdateResult = false)
        {
            bool bretValue = false;
            try
            {
                // An empty PdoList fails the test with "insufficient VDOs" and returns false, and
                // no promotion to Passed happens on that path.
                if (pdmsg.PdoList.Count > 0)
                {
                    PDOData pdoheaderData = pdmsg.PdoList[0];
                    PDOElement SVID = pdoheaderData.GetPDOElement(PDOEnum.SVID, "");
                    PDOElement VDMType = pdoheaderData.GetPDOElement(PDOEnum.VDMType, "");
                    PDOElement VDMVersion = pdoheaderData.GetPDOElement(PDOEnum.VDMversion, "");
                    PDOElement ObjPosition = pdoheaderData.GetPDOElement(PDOEnum.ObjPosition, "");
                    // SVID check
                    if (SVID.ParamValue != uSVID)
                    {
                        objtest.UpdateTestResult(TestResult.Failed);
                        // The SVID is printed as at least four uppercase hex digits. For example,
                        // 0x1A is shown as 0x001A and 0xFF00 as 0xFF00.
                        objtest.UpdateTestDesc("DUT sent invalid SVID in VDO header message, [Sent:0x" + (SVID.ParamValue.ToString("X")).ToUpper().PadLeft(4, '0') +
                                            " - Expected: 0x" + (uSVID.ToString("X")).ToUpper().PadLeft(4, '0') + "] for" + pdmsg.vdmCmd.DeclaredName() + "-" + pdmsg.vdmCmdType.DeclaredName() + " message", -1, false);
                        bretValue = false;
                    }
                    else
                    {
                        bretValue = true;
                    }

                    // VDM Type check
                    if (VDMType.ParamValue != VDMtype)
                    {
                        objtest.UpdateTestResult(TestResult.Failed);
                        objtest.UpdateTestDesc("VDM type mismatch, [Sent:"
                                            + VDMType.ParamValue.ToString() + " - Expected:" + VDMtype.ToString() + "]", -1, false);
                        bretValue = false;
                    }
                    else
                    {
                        bretValue = true;
                    }
                    // VDM version check	
                    if (VDMVersion.ParamValue != VDMversion)
                    {
                        objtest.UpdateTestResult(TestResult.Failed);
                        objtest.UpdateTestDesc("VDM version mismatch, [Sent:"
                                            + VDMVersion.ParamValue.ToString() + " - Expected:" + VDMversion.ToString() + "]", -1, false);
                        bretValue = false;
                    }
                    else
                    {
                        bretValue = true;
                    }
                    // Object position check	
                    if (ObjPosition.ParamValue != object_Position)
                    {
                        objtest.UpdateTestResult(TestResult.Failed);
                        objtest.UpdateTestDesc("Object position mismatch in VDM header, [Sent:"
                                            + ObjPosition.ParamValue.ToString() + " - Expected:" + object_Position.ToString() + "]", -1, false);
                        bretValue = false;
                    }
                    else
                    {
                        bretValue = true;
                    }
                    // Bits 11 and 12 of the raw VDM header must be zero. For example, a raw value
                    // containing 0x1800 fails, since (0x1800 >> 11) & 0x03 is 3.
                    uint revnewIdReserved = (pdoheaderData.PdoRawData >> 11) & 0x03;
                    if (revnewIdReserved != 0x00)
                    {
                        objtest.UpdateTestResult(TestResult.Failed);
                        objtest.UpdateTestDesc("Invalid VDM Header", -1, false);
                        bretValue = false;
                    }
                    else
                    {
                        bretValue = true;
                    }
                    // Bit 5 of the raw VDM header must also be zero. For example, raw 0x20 fails.
                    revnewIdReserved = (pdoheaderData.PdoRawData >> 5) & 0x01;
                    if (revnewIdReserved != 0x00)
                    {
                        objtest.UpdateTestResult(TestResult.Failed);
                        objtest.UpdateTestDesc("Invalid VDM Header", -1, false);
                        bretValue = false;
                    }
                    else
                    {
                        bretValue = true;
                    }
                    //Report Test result
                    if (IsUpdateResult)
                    {
                        // Promotion happens only when a VDM header was present; it turns Unknown
                        // or Undefined into Passed.
                        if (objtest.TestResult == TestResult.Unknown || objtest.TestResult == TestResult.Undefined)
                            objtest.TestResult = TestResult.Passed;
                    }
                }
                else
                {
                    // Without a header VDO nothing can be decoded, so the message fails outright
                    // and bretValue stays false.
                    objtest.UpdateTestResult(TestResult.Failed);
                    objtest.UpdateTestDesc(pdmsg.vdmCmd.DeclaredName() + "-" + pdmsg.vdmCmdType.DeclaredName() + " has insufficient VDOs", -1, false);

                }
            }
            catch (Exception ex)
            {
                bretValue = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugInfo, "Rev3Helper->Validate_MsgHeader()" + ex, DebLogIdentifier.None);
            }
            return bretValue;
        }
        #endregion Helper Methods
    }
}
