/*
 * Checks recorded PD message traces for three cable tests on SOP' traffic and records verdicts in
 * the PDTestResult passed in. Each test method sets up the expected message steps and uses the
 * shared Rev3Helper to find and validate messages in the trace. Where its own checks fail, it
 * writes FAIL or NOT_ATTEMPTED, with a description for FAIL. Exceptions are only logged; the
 * result stays as the helper calls left it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using AppFrameWork;
using TestCaseHelper;
using SelvaDex;

namespace USB_PDModule
{
    class CableTestsRev3
    {
        /// <summary>
        /// Created once per instance and shared by all three test methods for their sequence,
        /// header and timing checks.
        /// </summary>
        Rev3Helper objHelper = null;
        public CableTestsRev3()
        {
            objHelper = new Rev3Helper();
        }

        /*
      * Function Name: CBL3_E3_Manufacturer_Info_Fields_Checks
      * Arguments: PDTestResult, List<PdMessages>
      * Return:  NA
      * Description: CBL3-E3: Verify the Manufacturer_Info fields     
      */
        public void CBL3_E3_Manufacturer_Info_Fields_Checks(PDTestResult testObj, List<PDMessage> msglist)
        {
            try
            {

                // Both steps of the exchange are on SOP'; the same pair feeds the sequence check
                // and the lookup of the reply message.
                ValidateMsgSeq oValidateMsgSeq1 = new ValidateMsgSeq(MsgType.GET_MANUFACTURER_INFO, true, 0, SOP_TYPE.SOP_PRIME, 0, MsgTypeSec.STATUS_KEEP_ALIVE);
                ValidateMsgSeq oValidateMsgSeq2 = new ValidateMsgSeq(MsgType.MANUFACTURER_INFO, false, 0, SOP_TYPE.SOP_PRIME, 0, MsgTypeSec.STATUS_KEEP_ALIVE);
                //Get_Manufacturer_Info->Manufacturer_Info
                if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj, msglist, oValidateMsgSeq1, oValidateMsgSeq2, false, true, true, false))
                {
                    PDMessage objPdMsg = objHelper.Get_PDMessage(msglist, oValidateMsgSeq2, SOP_TYPE.SOP_PRIME, oValidateMsgSeq1, 0);

                    if (objPdMsg != null)
                    {
                        // Stays null when the reply has no first payload element, which the branch
                        // below treats as a FAIL. Otherwise the element's value feeds the extended
                        // header check twice: directly, and as (value + 5) / 4 truncated. For
                        // example, 18 gives 23 / 4 = 5, the same pair E4 passes as fixed numbers.
                        PDOElement objPdo = null;
                        //number of byte
                        UsbPDHelper.TryGetPayloadMsgElement(objPdMsg.PdoList, PDOEnum.PD_PROTO_PAYLOAD_0, out objPdo);

                        //Check message header
                        objHelper.Validate_MsgHeader(testObj, objPdMsg, Port_Power_Role.SRC, PD_PORT_Type.PD_Responder, true, false, true);
                        //Check extended message header
                        if (objPdo != null)
                            objHelper.Validate_ExtendedHeader(testObj, objPdMsg, (int)((objPdo.ParamValue + 5) / 4), Request_chk.NOT_CHECK, 0, (int)objPdo.ParamValue, true, false, -1);
                        else
                        {
                            // A missing length element fails the test outright, because the
                            // extended header cannot be checked without it.
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("DUT sent Manufacturer Info message without payload length");
                        }
                    }
                    else
                    {
                        // Reached when the sequence check passed but the reply could not be
                        // fetched from the trace.
                        testObj.UpdateTestResult(TestResult.FAIL);
                        testObj.UpdateTestDesc("DUT failed to send Manufacturer Info message");
                    }
                }
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "CableTestsRev3-> " + "CBL3_E3_Manufacturer_Info_Fields_Checks()" + ex);

            }
        }

          /*
        * Function Name: CBL3_E4_Manufacturer_Info_Fields_Checks_Invalid_Manufacturer_Info_Target
        * Arguments: PDTestResult, List<PdMessages>
        * Return:  NA
        * Description: CBL3-E4: Verify the Manufacturer_Info fields and Invalid Manufacturer_Info Target     
        */
        public void CBL3_E4_Manufacturer_Info_Fields_Checks_Invalid_Manufacturer_Info_Target(PDTestResult testObj, List<PDMessage> msglist)
        {
            try
            {

                ValidateMsgSeq oValidateMsgSeq1 = new ValidateMsgSeq(MsgType.GET_MANUFACTURER_INFO, true, 0, SOP_TYPE.SOP_PRIME, 0, MsgTypeSec.STATUS_KEEP_ALIVE);
                ValidateMsgSeq oValidateMsgSeq2 = new ValidateMsgSeq(MsgType.MANUFACTURER_INFO, false, 0, SOP_TYPE.SOP_PRIME, 0, MsgTypeSec.STATUS_KEEP_ALIVE);
                // Holds the character of the byte read last in the loop below, so it ends with the
                // character of byte 18.
                String strByte = "";
                //Get_Manufacturer_Info->Manufacturer_Info
                if (objHelper.ValidatePDmsg_VDMmsgSeq(testObj, msglist, oValidateMsgSeq1, oValidateMsgSeq2, false, true, true, false))
                {
                    PDMessage objPdMsg = objHelper.Get_PDMessage(msglist, oValidateMsgSeq2, SOP_TYPE.SOP_PRIME, oValidateMsgSeq1, 0);
                   
                    if (objPdMsg != null)
                    {
                        objHelper.Validate_MsgHeader(testObj, objPdMsg, Port_Power_Role.SRC, PD_PORT_Type.PD_Responder, true, false, true);

                        //Check extended message header
                        objHelper.Validate_ExtendedHeader(testObj, objPdMsg, 5, Request_chk.NOT_CHECK, 0, 18, true, false, -1);

                        //check to know buttom list is grater than 18
                        if (objPdMsg.PdoByteList.Count > 18)
                        {
                            // The list needs more than 18 bytes so that index 18, the last one
                            // read, exists; bytes 4 through 18 are each converted to a character.
                            for (int i = 4; i <= 18; i++)
                            {
                                strByte = Convert.ToChar(objPdMsg.PdoByteList[i]).ToString();
                            }
                        }
                        else
                        {
                            // A shorter byte list fails the test, after the header checks above
                            // have already run.
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("DUT sent Invalid Byte List");
                        }
                            
                        

                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.FAIL);
                        testObj.UpdateTestDesc("DUT failed to send Manufacturer Info message");
                    }

                }

            }

            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "CableTestsRev3-> " + "CBL3_E4_Manufacturer_Info_Fields_Checks_Invalid_Manufacturer_Info_Target()" + ex);

            }
        }

        /*
          * Function Name: CBL3_E5_Unrecognized_Message_Received
          * Arguments: PDTestResult, List<PDMessage>
          * Return: NA
          * Description: CBL3-E5: Verify the Unrecognized Message Received
          */
        public void CBL3_E5_Unrecognized_Message_Received(PDTestResult testObj, List<PDMessage> msglist)
        {
            try
            {
                ValidateMsgSeq oValidateMsgSeq1 = new ValidateMsgSeq(MsgType.SOFTRESET, true, 0, SOP_TYPE.SOP_PRIME, 0, MsgTypeSec.STATUS_KEEP_ALIVE);
                ValidateMsgSeq oValidateMsgSeq2 = new ValidateMsgSeq(MsgType.ACCEPT, false, 0, SOP_TYPE.SOP_PRIME, 0, MsgTypeSec.STATUS_KEEP_ALIVE);
             
                // Anchor message for the timing check, looked up from the soft-reset step alone,
                // with no preceding step given.
                PDMessage pdMsg = objHelper.Get_PDMessage(msglist, oValidateMsgSeq1, SOP_TYPE.SOP_PRIME, null, 0);

                Boolean bool_match = false;

                // Message that follows the DUT's reply to the tester's soft reset; it stays null
                // when no such sequence exists.
                PDMessage pdMsg_ = null;
                // Scans for the first tester SOFTRESET directly followed by a DUT CONTROL message
                // and takes the message after that one; for a reset at index 3 it takes index 5.
                // The j + 1 and j + 2 bounds checks keep a reset near the end of the trace from
                // reading past it.
                for (int j = 0; j < msglist.Count; j++)
                {
                    if (msglist[j].msgType == MsgType.SOFTRESET && msglist[j].IsTesterMsg)
                    {
                        if (j + 1 < msglist.Count)
                        {
                            if (msglist[j + 1].msgType == MsgType.CONTROL && !msglist[j + 1].IsTesterMsg)
                            {
                                if (j + 2 < msglist.Count)
                                {
                                    pdMsg_ = msglist[j + 2];
                                    break;
                                }
                            }
                        }
                    }
                }

                // With no anchor reset found, nothing is written, and the result stays as it was.
                if (pdMsg != null)
                {
                    if (pdMsg_ != null)
                    {
                        // The helper measures the response from the anchor reset to the taken
                        // message, with 15 and -1 passed to it.
                        objHelper.ValidateResponseTime_Msgpck(testObj, pdMsg, pdMsg_, 15, -1);
                    }

                    else
                        testObj.UpdateTestResult(TestResult.NOT_ATTEMPTED);
                }
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "CableTestsRev3-> " + "CBL3_E5_Unrecognized_Message_Received()" + ex);
            }
        }
    }
    }
