/*
 * Checks captured USB Power Delivery revision 3 traces for how a source answers status and battery
 * queries. Each method takes a PDTestResult and the captured message list, and uses objHelper to
 * find a triggering message and the reply expected after it. It then checks headers, payload
 * fields or reply timing and writes Pass, Fail or Skip verdicts to the result object through
 * AddTest, UpdateTestResult and UpdateTestDesc. Some methods take a start index so the search
 * begins later in the trace, and E15 also reads battery counts from the loaded vendor info file.
 * Exceptions are caught and written to the host debug logger, not passed to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvaDex;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AppFrameWork;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class SourceTestsRev3
    {
       /// <summary>
       /// Looks for a Get_Status sent by the DUT after an Alert found on SOP from the start of the
       /// trace, checks its timing against the Alert, then checks its header; when no Get_Status
       /// follows the Alert the test is reported as Pass with a description.
       /// </summary>
       public bool SRC3_E11_Get_Status_Checks(PDTestResult testobj, List<PDMessage> msglist)
        {
            bool bretVal = false;
            try
            {


                ValidateMsgSeq expectopcode = null;
                ValidateMsgSeq response = null;
                PDMessage retmsg = null;
        // The first ValidateMsgSeq is the anchor (the Alert) and the second is the reply searched
        // for after it; both helpers below take this same pair.
        expectopcode = new ValidateMsgSeq(MsgType.Alert_Message, true, 0, SOP_TYPE.SOP, 0,MsgTypeSec.Rev3);
        response = new ValidateMsgSeq(MsgType.Get_Status, false, 0);
        retmsg = objHelper.Get_PDMessage(msglist, response, SOP_TYPE.SOP, expectopcode);
        if (retmsg != null)
        {
            if (objHelper.ValidateResponseTime_Msgpck(testobj, msglist, expectopcode, response, 500 /*tDRSendInit*/, -1, false,0,false))
            {
                // The reply is fetched again with a null anchor, so the lookup is no longer tied
                // to the Alert position for the header check that follows.
                retmsg = objHelper.Get_PDMessage(msglist, response, SOP_TYPE.SOP, null);
                // The header is expected to show the Sink power role on a DRP port. A packet entry
                // is added only when this check passes, and it carries the current overall result
                // rather than a fixed Pass.
                bool cbRes = objHelper.Validate_MsgHeader(testobj, retmsg, Port_Power_Role.Sink, PD_PORT_Type.DRP, false, true, true);
                if (cbRes) testobj.AddTest(testobj.MapPacketDetail_PD3(retmsg, "DUT responded with " + retmsg.msgType.DeclaredName(), testobj.TestResult));
            }
        }
        else
        {
            testobj.UpdateTestResult(TestResult.Pass);
            testobj.UpdateTestDesc("DUT not responded for Alert message.");
        }
            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SourceTestsRev3->SRC3_E11_Get_Status_Checks()" + ex);

            }
            return bretVal;
        }
        /// <summary>
        /// Same Alert-driven flow as E11, but expects Get_Battery_Status and starts every search at
        /// StartInd; if that request is absent, a Get_Status after the Alert is accepted instead.
        /// </summary>
        public bool SRC3_E12_Get_Battery_Status_Checks(PDTestResult testobj, List<PDMessage> msglist, int StartInd, bool IsUnchunkedSupp)
       
        {
       bool bretval = false;
       try
       {
        ValidateMsgSeq expectopcode = null;
        ValidateMsgSeq response = null;
        PDMessage retmsg = null;
        
        expectopcode = new ValidateMsgSeq(MsgType.Alert_Message, true, 0, SOP_TYPE.SOP, StartInd,MsgTypeSec.Rev3);
        response = new ValidateMsgSeq(MsgType.Get_Battery_Status, false, 0);
        // StartInd goes both into the anchor sequence and into the search, so earlier Alerts in
        // the trace are not matched.
        retmsg = objHelper.Get_PDMessage(msglist, response, SOP_TYPE.SOP, expectopcode, StartInd);
        if (retmsg != null)
        {
            if (objHelper.ValidateResponseTime_Msgpck(testobj, msglist, expectopcode, response, 500 /*tDRSendInit*/, -1, false, StartInd, false))
            {
                retmsg = objHelper.Get_PDMessage(msglist, response, SOP_TYPE.SOP, expectopcode, StartInd);
                objHelper.Validate_MsgHeader(testobj, retmsg, Port_Power_Role.Sink, PD_PORT_Type.DRP, true);
               
                // The extended header is checked with the expected values passed here;
                // IsUnchunkedSupp is forwarded so the helper knows whether the DUT declared
                // unchunked extended message support.
                objHelper.Validate_ExtendedHeader(testobj, retmsg,1,Request_chk.OrDefault,0,1,true,IsUnchunkedSupp);

                // The reference field is read only when the payload was decoded into at least one
                // element.
                if (retmsg.PdoList.Count > 0)
                {
                    PDOElement BSRPDO = null;
                    UsbPDHelper.TryGetPayloadMsgElement(retmsg.PdoList, PDOEnum.TL7121_FW_prt_Batt_StatReference, out BSRPDO);

                    // Any Battery Status Reference other than 0 is logged as a Fail entry; a value
                    // of 0 adds no entry.
                    if (BSRPDO.ParamValue != 0)
                    {
                        testobj.AddTest(testobj.MapPacketDetail_PD3(retmsg, "Invalid Battery Status Reference", TestResult.Fail));
                    }

                }
            }
            else
            {
                testobj.UpdateTestResult(TestResult.Pass);
            }

        }
        else
        {
            // The Get_Status lookup reuses the Alert anchor and StartInd, so only a Get_Status
            // after that same Alert counts.
            response = new ValidateMsgSeq(MsgType.Get_Status, false, 0);
            PDMessage getstatusreq = objHelper.Get_PDMessage(msglist, response, SOP_TYPE.SOP, expectopcode, StartInd);

            if (getstatusreq != null)
            {

                testobj.AddTest(testobj.MapPacketDetail_PD3(getstatusreq, "DUT responded with Get status message.", TestResult.Pass));
            }

            else
            {
                testobj.UpdateTestResult(TestResult.Pass);
                testobj.UpdateTestDesc("DUT not responded for Alert message.");
            }
        }
       }



       catch (Exception ex)
       {

           FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SourceTestsRev3->SRC3_E12_Get_Battery_Status_Checks()" + ex);

       }
        return  bretval;
    }

        
       /// <summary>
       /// Finds the first Get_Status at or after prevind, takes the next message after it as the
       /// reply, and requires Status or Not_Supported within 15 ms.
       /// </summary>
       public bool SRC3_E13_Status_sentTimely(PDTestResult testobj, List<PDMessage> msglist, int prevind)
        {
        bool bretval = false;
        try
        {

            ValidateMsgSeq expectopcode = null;

            PDMessage retmsg = null;
            PDMessage reqStatusMsg = null;

            expectopcode = new ValidateMsgSeq(MsgType.Get_Status, true, 0);
            retmsg = objHelper.GetPDMsgFromList(msglist, expectopcode, prevind, false);

            if (retmsg != null)
            {
                int indFound;
                // The search starts at MsgInd + 1 so the request itself is never returned as its
                // own reply; indFound receives the reply position but is not used afterwards.
                reqStatusMsg = objHelper.GetPDMsgResponseFromList(msglist, retmsg.MsgInd + 1, expectopcode, out indFound, true, true);
                if (reqStatusMsg != null)
                {
                    if (reqStatusMsg.msgType == MsgType.Status || reqStatusMsg.msgType == MsgType.Not_Supported)
                    {
                        // Times are in seconds and measured from the end of the request to the
                        // start of the reply. Example: request stops at 1.200 and reply starts at
                        // 1.212, giving 0.012, which is below 0.015 and passes; a start at 1.216
                        // gives 0.016 and fails.
                        if (reqStatusMsg.dStartTime - retmsg.dStopTime < 0.015)
                            testobj.AddTest(testobj.MapPacketDetail_PD3(reqStatusMsg, "DUT responded with " + reqStatusMsg.msgType.DeclaredName(), TestResult.Pass));
                        else
                            testobj.AddTest(testobj.MapPacketDetail_PD3(reqStatusMsg, "DUT response for Get Status message is more than tReceiverResponse. [Limit = 15ms]", TestResult.Fail));
                    }
                    else
                        testobj.AddTest(testobj.MapPacketDetail_PD3(reqStatusMsg, "DUT sent unexpected response for Get Status message " + reqStatusMsg.msgType.DeclaredName(), TestResult.Fail));

                }
                else
                    testobj.AddTest(testobj.MapPacketDetail_PD3(retmsg, "DUT failed to send response for Get Status message.", TestResult.Fail));
            }
            else
            {
                // Without the tester's Get_Status there is nothing to time, so the test is Skip
                // rather than Fail.
                testobj.UpdateTestResult(TestResult.Skip);
                testobj.UpdateTestDesc("Tester failed to initiate Get Status message.");
            }
        }
        catch (Exception ex)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SourceTestsRev3->SRC3_E13_Status_sentTimely()" + ex);

        };
    return  bretval;
        }

       /// <summary>
       /// Checks the Status reply to a Get_Status found from startInd: sequence, header for the
       /// given port type, extended header, then data size and reserved bits of the Status Data
       /// Block fields. Each violation adds its own Fail entry, so one message can log several
       /// failures.
       /// </summary>
       public bool SRC3_E14_Status_Checks(PDTestResult testobj, List<PDMessage> msglist, bool IsUnchunkedSupp, PD_PORT_Type PortType = PD_PORT_Type.DRP,int startInd = 0)
        {
            bool bretval = false;
            try
            {
                ValidateMsgSeq expectopcode = null;
                ValidateMsgSeq response = null;

                expectopcode = new ValidateMsgSeq(MsgType.Get_Status, true, 0, SOP_TYPE.SOP, startInd);
                response = new ValidateMsgSeq(MsgType.Status, false, 0);

                // Field checks run only if this sequence check passes; if it fails, this method
                // adds nothing further.
                if (objHelper.ValidatePDmsg_VDMmsgSeq(testobj, msglist, expectopcode, response,false,false,true))
                {
                    // The Status message is looked up from startInd with no anchor, so the first
                    // Status on SOP from that point is checked.
                    PDMessage retmsg = objHelper.Get_PDMessage(msglist, response, SOP_TYPE.SOP, null,startInd);

                    if (retmsg != null)
                    {
                        objHelper.Validate_MsgHeader(testobj, retmsg, Port_Power_Role.Sink, PortType, true);
                        objHelper.Validate_ExtendedHeader(testobj, retmsg, 3, Request_chk.OrDefault, 0, 7,true,IsUnchunkedSupp);
                       
                        // Data size is read from element 0 and all SDB fields from element 1, so
                        // the payload is expected to decode with that order.
                        if (retmsg.PdoList.Count > 0)
                        {
                            //To check Data size = 7
                            PDOElement BSDataObj = retmsg.PdoList[0].GetPDOElement(PDOEnum.FW_prot_Data_Size, "");

                            if (BSDataObj.ParamValue != 7)
                            {
                                testobj.AddTest(testobj.MapPacketDetail_PD3(retmsg, string.Format("Expected Data Size is 7 but obtained is {0}", BSDataObj.ParamValue), TestResult.Fail));
                                bretval = false;
                            }
                            //To check if none of the reserved bits were set in Present_Input element of SDB


                            PDOElement PresentInputObj = retmsg.PdoList[1].GetPDOElement(PDOEnum.FW_prot_SDB_Present_Input, "");

                            // Bit 0 of Present Input must be clear; bits 5 to 7 are tested next.
                            // Example: 0x22 shifted right by 5 and masked with 0x7 gives 1, so it
                            // fails.
                            if ((PresentInputObj.ParamValue & 0x01) != 0)
                            {
                                testobj.AddTest(testobj.MapPacketDetail_PD3(retmsg, "Invalid present input field in Status Data Block(SDB) message", TestResult.Fail));
                                bretval = false;
                            }
                            if (((PresentInputObj.ParamValue >> 5 & 0x7)) != 0)        // If not equal to 0  -->fail  Reserved << 5
                            {
                                testobj.AddTest(testobj.MapPacketDetail_PD3(retmsg, "Invalid present input field in Status Data Block(SDB) message", TestResult.Fail));
                                bretval = false;
                            }


                            // When bit 3 of Present Input is clear, Present Battery Input must be
                            // 0. Example: Present Input 0x02 with Present Battery Input 0x01
                            // fails.
                            if (((PresentInputObj.ParamValue >> 3 & 0x1)) == 0)
                            {

                                PDOElement PresntBatteryObj = retmsg.PdoList[1].GetPDOElement(PDOEnum.FW_prot_SDB_Present_Battery_Input, "");
                                if (PresntBatteryObj.ParamValue != 0)
                                {
                                    testobj.AddTest(testobj.MapPacketDetail_PD3(retmsg, "Present input field is 0 but present battery input field is non zero.", TestResult.Fail));
                                    bretval = false;
                                }

                            }

                            //Event flags 
                            PDOElement EventFlagsObj = retmsg.PdoList[1].GetPDOElement(PDOEnum.FW_prot_SDB_Event_Flags, "");

                            // Event Flags bit 0 and bits 5 to 7 must be clear, and bit 3 is
                            // checked separately below. Example: 0x08 passes this test but fails
                            // the next one.
                            if (((EventFlagsObj.ParamValue & 0x01)) != 0 || ((EventFlagsObj.ParamValue >> 5 & 0x07)) != 0)
                            {
                                testobj.AddTest(testobj.MapPacketDetail_PD3(retmsg, "Invalid Event flags field in Status Data Block(SDB) message", TestResult.Fail));
                                bretval = false;
                            }
                            if (((EventFlagsObj.ParamValue >> 3 & 0x1) != 0))
                            {
                                testobj.AddTest(testobj.MapPacketDetail_PD3(retmsg, "Invalid Event flags field in Status Data Block(SDB) message", TestResult.Fail));
                                bretval = false;
                            }

                            //temperature state
                            PDOElement TempStat = retmsg.PdoList[1].GetPDOElement(PDOEnum.FW_prot_SDB_Temperature_Status, "");

                            // Temperature Status may only use bits 1 and 2, because bit 0 is
                            // tested and the 0x1F mask after shifting by 3 covers bits 3 to 7.
                            // Example: 0x04 passes and 0x08 fails.
                            if (((TempStat.ParamValue & 0x01) != 0) || ((TempStat.ParamValue >> 3 & 0x1F) != 0))
                            {
                                testobj.AddTest(testobj.MapPacketDetail_PD3(retmsg, "Invalid Temperature status field in Status Data Block(SDB) message", TestResult.Fail));
                                bretval = false;
                            }

                        }
                        else
                        {
                            // An empty payload means the message was captured but not decoded, so
                            // the test is Skip with a request to re-run.
                            testobj.UpdateTestResult(TestResult.Skip);
                            testobj.UpdateTestDesc("Status Message data not updated, please re-run test again");
                            bretval = false;
                        }
                    }

                    else
                    {
                        testobj.UpdateTestResult(TestResult.Skip);
                        testobj.UpdateTestDesc("Could not able to Capture Status message, please re-run test again");
                        bretval = false;
                    }

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SourceTestsRev3->SRC3_E14_Status_Checks()" + ex);

            }
        return  bretval;
    }
        
        /// <summary>
        /// Checks the DUT's reply to Get_Source_Cap_Extended and, when batteries are expected, the
        /// timing of a Get_Battery_Cap to Battery_Capabilities exchange. Battery counts come from
        /// the extended capabilities payload, or from the vendor info file when the DUT answered
        /// Not_Supported.
        /// </summary>
        public bool SRC3_E15_Battery_Caps_sentTimely(PDTestResult testobj, List<PDMessage> msglist)
        {
        bool bretval = false;
        try
        {

            ValidateMsgSeq expectopcode = null;
            ValidateMsgSeq response = null;

            PDMessage retmsg = null;
            PDMessage notSupportedMsg = null;

            expectopcode = new ValidateMsgSeq(MsgType.Get_Source_Cap_Extended, true, 0);
            response = new ValidateMsgSeq(MsgType.Source_Capabilities_Extended, false, 0);
            retmsg = objHelper.Get_PDMessage(msglist, response, SOP_TYPE.SOP, expectopcode);

            PDOElement bat_Fixed = null;
            PDOElement bat_Swapable = null;

            // No Source_Capabilities_Extended was found, so Not_Supported is tried as the reply;
            // response is replaced here and the sequence check below uses whichever reply type was
            // chosen.
            if (retmsg == null)
            {
                response = new ValidateMsgSeq(MsgType.Not_Supported, false, 0);
                notSupportedMsg = objHelper.Get_PDMessage(msglist, response, SOP_TYPE.SOP, expectopcode);

                // Neither reply was found, so the method reports Fail and returns at once.
                if (notSupportedMsg == null)
                {
                    testobj.UpdateTestDesc("DUT not responded for Source capabilities Extended Message.");
                    testobj.UpdateTestResult(TestResult.Fail);
                    return bretval;
                }


                // On the Not_Supported path the battery counts can only come from the vendor info
                // file, so the test is skipped when none is loaded.
                if (!ModuleHelper.IsVIFLoaded)
                {
                    testobj.UpdateTestResult(TestResult.Skip);
                    testobj.UpdateTestDesc("Vendor Info file was not loaded, Load vendor info file and re-run");
                    bretval = false;
                    return bretval;
                }



                bat_Fixed = new PDOElement();
                bat_Swapable = new PDOElement();


                // The fixed and swappable battery slot counts are read from the port's static VIF
                // elements, and their SpecVal values are copied into the two count holders.
                VIFElementClass bat_status = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.NUM_OF_FIX_BATT_SLOTS);
                var retval1 = ModuleHelper.TryGetVIFElementStatus_New(bat_status, testobj, USB_PD_Module_C2_Enums.NUM_OF_FIX_BATT_SLOTS);

                VIFElementClass bats_dyn = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.NUM_SWAP_BATTS);
                var retval2 = ModuleHelper.TryGetVIFElementStatus_New(bats_dyn, testobj, USB_PD_Module_C2_Enums.NUM_SWAP_BATTS);


                bat_Fixed.ParamValue = bat_status.SpecVal;
                bat_Fixed.ParamValue = bat_status.SpecVal;
                bat_Swapable.ParamValue = bats_dyn.SpecVal;
              

            }
            else
            {
                // On the extended capabilities path, the fixed and dynamic slot counts are
                // sub-elements of the Battery Info Reference element; if that element is not
                // found, both count holders stay null.
                PDOElement TempBattOBj = null;
                UsbPDHelper.TryGetPayloadMsgElement(retmsg.PdoList, PDOEnum.TL7121_FW_prot_Battery_Info_Refrence, out TempBattOBj);

                if (TempBattOBj != null)
                {
                    bat_Fixed = TempBattOBj.GetPDOSub_Element(PDOEnum.TL7121_FW_prot_Fixed_Num_Battery_Slots, "");
                    bat_Swapable = TempBattOBj.GetPDOSub_Element(PDOEnum.TL7121_FW_prot_Dynamic_Num_Battery_Slots, "");
                }
            }


        
            // The sequence check pairs the Get_Source_Cap_Extended anchor with
            // Source_Capabilities_Extended or Not_Supported, depending on the branch taken above.
            if (objHelper.ValidatePDmsg_VDMmsgSeq(testobj, msglist, expectopcode, response, false,false,true))
            {
                // A null notSupportedMsg means the DUT sent extended capabilities, so the battery
                // counts come from its payload.
                if (notSupportedMsg == null)
                {
                    PDMessage batCapext = objHelper.Get_PDMessage(msglist, response, SOP_TYPE.SOP);
                    
                    if(batCapext.PdoList.Count >0)
                    {
                        PDOElement BatCapsRefObj = null;
                        UsbPDHelper.TryGetPayloadMsgElement(batCapext.PdoList, PDOEnum.TL7121_FW_prot_Battery_Info_Refrence, out BatCapsRefObj);
                        // Example: 1 fixed and 0 swappable slots give 1, so a Get_Battery_Cap
                        // exchange must be found and its reply timed against the 15 limit.
                        if (bat_Fixed.ParamValue + bat_Swapable.ParamValue !=0) // if 0 --> spec did not indicate any batteries --> no need to send battering query
                        {
                            // The Get_Battery_Cap anchor is searched on SOP from index 0.
                            expectopcode = new ValidateMsgSeq(MsgType.Get_Battery_Cap, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Rev3);
                            response = new ValidateMsgSeq(MsgType.Battery_Capabilities, false, 0);
                            if (objHelper.ValidatePDmsg_VDMmsgSeq(testobj, msglist, expectopcode, response, false, false, false))
                            {
                                objHelper.ValidateResponseTime_Msgpck(testobj, msglist, expectopcode, response, 15/*tReceiverResponse*/, -1, false);
                            }
                        }
                        else
                        {
                            testobj.AddTest(testobj.MapPacketDetail_PD3(retmsg, "DUT sent (0) batteries in Source capabilities Extended message", TestResult.Pass));
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Skip);
                        testobj.UpdateTestDesc("invalid Source cap extended message");
                    }
                }
                else
                {
                    // On the Not_Supported path the counts are read again from the vendor info
                    // file, this time from DecodedVal, and the Get_Battery_Cap exchange is checked
                    // without testing whether the counts are zero.
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        testobj.UpdateTestResult(TestResult.Skip);
                        testobj.UpdateTestDesc("Vendor Info file was not loaded, Load vendor info file and re-run");
                        bretval = false;
                    }
                    else
                    {
                        bat_Fixed = null;
                        bat_Swapable = null;

                        bat_Fixed = new PDOElement();
                        bat_Swapable = new PDOElement();


                        VIFElementClass bat_status = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.NUM_OF_FIX_BATT_SLOTS);
                        var retval1 = ModuleHelper.TryGetVIFElementStatus_New(bat_status, testobj, USB_PD_Module_C2_Enums.NUM_OF_FIX_BATT_SLOTS);

                        VIFElementClass bats_dyn = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.NUM_SWAP_BATTS);
                        var retval2 = ModuleHelper.TryGetVIFElementStatus_New(bats_dyn, testobj, USB_PD_Module_C2_Enums.NUM_SWAP_BATTS);


                        // The result is set to Pass before the exchange checks, and the helpers
                        // called after it receive testobj to record their own findings.
                        if(bat_status!=null || bats_dyn!=null)
                        {
                            testobj.UpdateTestResult( TestResult.Pass);
                            bat_Fixed.DecValue = bat_status.DecodedVal;
                            bat_Fixed.ParamValue = (uint)bat_status.DecodedVal;
                            bat_Swapable.ParamValue = (uint)bats_dyn.DecodedVal;
                           

                            ValidateMsgSeq expectopcode1 = new ValidateMsgSeq(MsgType.Get_Battery_Cap, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.Rev3);
                            ValidateMsgSeq response1 = new ValidateMsgSeq(MsgType.Battery_Capabilities, false, 0);
                            if (objHelper.ValidatePDmsg_VDMmsgSeq(testobj, msglist, expectopcode1, response1, false, false, false))
                            {
                                objHelper.ValidateResponseTime_Msgpck(testobj, msglist, expectopcode1, response1, 15/*tReceiverResponse*/, -1, false);
                            }
                        }
                        else
                        {
                            // Reached only when neither VIF battery element was returned, so the
                            // counts cannot be read.
                            testobj.UpdateTestResult(TestResult.Fail);
                            testobj.UpdateTestDesc("Vendor Info fields Num_Fixed_Batteries/Num_Swappable_Battery_Slots is not updated");
                        }
                    }
                }

            }
        }
        catch (Exception ex)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SourceTestsRev3->SRC3_E15_Battery_Caps_sentTimely()" + ex);

        }
        return  bretval;
    }

    }
}
