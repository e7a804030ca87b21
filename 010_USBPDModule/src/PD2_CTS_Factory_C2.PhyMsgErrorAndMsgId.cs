/*
 * Runs four BMC PHY message compliance steps against a USB PD device, each building one FwMsgGrp
 * of frames, sending it in one run and grading the captured traffic. Frames are either
 * header-built from a message type or raw copies of DevPdCtrl.m_databuffer_PDC taken right after a
 * tester call that changes its configuration, sends a command or sets noise. Each method clears
 * DevPdCtrl.IsTesterCommEn while it assembles the group and sets it again afterwards. It then
 * calls ConfigGroupMsgs and SendTestMsg, waits for the group's TxRx time plus a margin, and calls
 * GetUpdatedMsgs(0), which leaves the capture in the shared m_msgList. Checks find replies by
 * counting occurrences of a message type in m_msgList and record them in PDSecTest subtests, which
 * are folded into the PDTestResult. An exception is caught, logged to the debug logger, and
 * bRetVal is set to false.
 */
using AppFrameWork;
using DPAuxDecoder;
using Flir.Atlas.Image;
using SelvaDex;
using NorveVo;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class PD2_CTS_Factory_C2
    {
        /// <summary>
        /// Builds one group of frames that the controller sends in a single run: valid msgType
        /// frames alternate with malformed ones, then two VDMs, then a final msgType. The captured
        /// replies are then matched to those valid frames by their order of appearance.
        /// </summary>
        public bool PHY_MSG_PT_13_9_2_BMC_PHY_MSG_Phy_Error_2(PDTestResult testObj, ControllerConfigEnum testerMode, MsgType msgType)
        {
            // Stays true unless the capture is empty, which returns false directly, or an
            // exception is caught and sets it to false.
            bool bRetVal = true;

            try
            {               
                uint RxMsgCount = (uint)objHelper.GetMsgCount(1);

                // The flag stays false for the whole group build, including the tester calls that
                // precede each buffer copy, and is set back to true only once the last frame has
                // been added.
                DevPdCtrl.IsTesterCommEn = false;
                FwMsgGrp GrMsgs = new FwMsgGrp();
                GrMsgs.cfgType = FwMsgCfgType.NormalPDMsging;

                // Header-built frames use the three-argument constructor with true first. Raw
                // frames use the four-argument form with false first and true last, and take their
                // bytes from the buffer instead of from UpdateHeader.
                FwMsgCfg objFWMsgCfg = new FwMsgCfg(true, false, SOP_TYPE.SOP);
                objFWMsgCfg.UpdateHeader(msgType, 1, 0);
                GrMsgs.msgList.Add(objFWMsgCfg);

                objFWMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // The raw frame copies m_databuffer_PDC as it stands right after this
                // configuration call. The call and the AddRange below must stay paired and in this
                // order, or a frame would carry another configuration's bytes.
                objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.UseThisConfigForTXTestingINVLD);
                objFWMsgCfg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                GrMsgs.msgList.Add(objFWMsgCfg);

                // A valid msgType follows each malformed frame. The device should discard the bad
                // frame and still answer this one, which is what subtests 7 and 8 check.
                objFWMsgCfg = new FwMsgCfg(true, false, SOP_TYPE.SOP);
                objFWMsgCfg.UpdateHeader(msgType, 1, 0);
                GrMsgs.msgList.Add(objFWMsgCfg);

                //Create incomplete message 
                objFWMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);             
                // This is the second malformed frame, copied the same way but after the
                // IncompleteMsgINVLD configuration.
                objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.IncompleteMsgINVLD);
                objFWMsgCfg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                GrMsgs.msgList.Add(objFWMsgCfg);

                // This third msgType frame is the one checked at occurrence 2.
                objFWMsgCfg = new FwMsgCfg(true, false, SOP_TYPE.SOP);
                objFWMsgCfg.UpdateHeader(msgType, 1, 0);
                GrMsgs.msgList.Add(objFWMsgCfg);

                /// Tester TX Rcv_Error
                /// 
                objFWMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.Tester_TX_INVLD);
                objFWMsgCfg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC); /// Manipulation test for Verify the Message
                GrMsgs.msgList.Add(objFWMsgCfg);

                objFWMsgCfg = new FwMsgCfg(true, false, SOP_TYPE.SOP);
                // The VDM header gets 1 as its third argument where the msgType frames get 0, and
                // a single payload word is set next. This frame is Vendor_Defined_Message
                // occurrence 0 in the checks.
                objFWMsgCfg.UpdateHeader(MsgType.Vendor_Defined_Message, 1, 1);
                objFWMsgCfg.UpdatePayload(new List<uint> { 0x80000000 }); // it sets bit-31
                GrMsgs.msgList.Add(objFWMsgCfg);

                /// Send Test Command
                /// 
                objFWMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // This raw frame is copied after the GetCbl_Dispaly_Port_Disc_AM_RspCfg
                // configuration and sits between the two VDMs.
                objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.GetCbl_Dispaly_Port_Disc_AM_RspCfg);
                objFWMsgCfg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                GrMsgs.msgList.Add(objFWMsgCfg);

                objFWMsgCfg = new FwMsgCfg(true, false, SOP_TYPE.SOP);
                // The second VDM is identical to the first and is checked as
                // Vendor_Defined_Message occurrence 1.
                objFWMsgCfg.UpdateHeader(MsgType.Vendor_Defined_Message, 1, 1);
                objFWMsgCfg.UpdatePayload(new List<uint> { 0x80000000 });               
                GrMsgs.msgList.Add(objFWMsgCfg);

                /// Send Test Command
                /// 
                objFWMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // The RspCfg1 variant supplies the raw frame that sits between the second VDM and
                // the last msgType frame.
                objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.GetCbl_Dispaly_Port_Disc_AM_RspCfg1);
                objFWMsgCfg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                GrMsgs.msgList.Add(objFWMsgCfg);

                // This is the fourth msgType frame in the group. Its reply is checked with index 3
                // for BMC_PHY_MSG_11.
                objFWMsgCfg = new FwMsgCfg(true, false, SOP_TYPE.SOP );
                objFWMsgCfg.UpdateHeader(msgType, 1, 0);
                GrMsgs.msgList.Add(objFWMsgCfg);

                // ConfigGroupMsgs receives the finished group before SendTestMsg is set, and all
                // four methods keep that order.
                DevPdCtrl.IsTesterCommEn = true;
                DevPdCtrl.ConfigGroupMsgs(GrMsgs, FwMsgGroupCategory.Raw_TCPF_Msgs);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SendTestMsg);
                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject("Sent Error messages.", StatusType.NORMAL)); ;

                // The wait is the group's computed TxRx time plus a margin of 5000.
                // GetUpdatedMsgs(0) then refreshes m_msgList, which every check below reads.
                objHelper.WaitFor(GrMsgs.GetTotalTime_TxRx() + 5000);
                GetUpdatedMsgs(0);

                // This reset runs before the empty-capture check, so the tester is set back to
                // SrcCap_VLD even when the method returns early.
                objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.SrcCap_VLD);

                //Verify testing results
                if (m_msgList.Count <= 0)
                {
                    // An empty capture marks the whole test Unknown and returns false without
                    // creating or attaching any subtest.
                    testObj.UpdateTestResult(TestResult.Unknown);
                    testObj.UpdateTestDesc("Could not capture messages. Please verify the test setup and try again", -1, false);
                    return false;
                }

                // Each subtest starts as NoTestResult, and in this method only the Verify calls
                // below receive it.
                PDSecTest subtestObj1 = new PDSecTest("BMC_PHY_MSG_6", "", TestResult.NoTestResult);
                PDSecTest subtestObj2 = new PDSecTest("BMC_PHY_MSG_7", "", TestResult.NoTestResult);
                PDSecTest subtestObj3 = new PDSecTest("BMC_PHY_MSG_8", "", TestResult.NoTestResult);
              
                PDSecTest subtestObj4 = new PDSecTest("BMC_PHY_MSG_9", "", TestResult.NoTestResult);
                PDSecTest subtestObj5 = new PDSecTest("BMC_PHY_MSG_10", "", TestResult.NoTestResult);
                PDSecTest subtestObj6 = new PDSecTest("BMC_PHY_MSG_11", "", TestResult.NoTestResult);

                // The index argument counts occurrences of the given message type within
                // m_msgList. Index 0 is the first msgType and is checked for an accepted reply.
                // Indexes 1 and 2 are the msgType frames sent after a malformed frame, and those
                // only need a GoodCRC.
                VerifyMsgResponse(m_msgList, msgType, SOP_TYPE.SOP, SelectStatus.Accepted, subtestObj1, 0);
                VerifyGoodCRCResponse(m_msgList, msgType, SOP_TYPE.SOP, Status.NOERROR, subtestObj2, 1);
                VerifyGoodCRCResponse(m_msgList, msgType, SOP_TYPE.SOP, Status.NOERROR, subtestObj3, 2);

                // Both VDMs, occurrences 0 and 1, only need a GoodCRC. The last check uses msgType
                // occurrence 3, the frame sent last in the group.
                VerifyGoodCRCResponse(m_msgList, MsgType.Vendor_Defined_Message, SOP_TYPE.SOP, Status.NOERROR, subtestObj4, 0);
                VerifyGoodCRCResponse(m_msgList, MsgType.Vendor_Defined_Message, SOP_TYPE.SOP, Status.NOERROR, subtestObj5, 1);
                VerifyGoodCRCResponse(m_msgList, msgType, SOP_TYPE.SOP, Status.NOERROR, subtestObj6, 3);

                // The six results are applied to testObj one after another, first through sixth.
                testObj.UpdateTestResult(subtestObj1.GetTestResult());
                testObj.UpdateTestResult(subtestObj2.GetTestResult());
                testObj.UpdateTestResult(subtestObj3.GetTestResult());

                testObj.UpdateTestResult(subtestObj4.GetTestResult());
                testObj.UpdateTestResult(subtestObj5.GetTestResult());
                testObj.UpdateTestResult(subtestObj6.GetTestResult());

                // Only a failed subtest passes its description up. A Pass or Unknown subtest
                // leaves testObj's description unchanged.
                if (subtestObj1.GetTestResult() == TestResult.Fail)
                    testObj.UpdateTestDesc(subtestObj1.GetTestDesc(), -1, false);

                if (subtestObj2.GetTestResult() == TestResult.Fail)
                    testObj.UpdateTestDesc(subtestObj2.GetTestDesc(), -1, false);


                if (subtestObj3.GetTestResult() == TestResult.Fail)
                    testObj.UpdateTestDesc(subtestObj3.GetTestDesc(), -1, false);


                if (subtestObj4.GetTestResult() == TestResult.Fail)
                    testObj.UpdateTestDesc(subtestObj4.GetTestDesc(), -1, false);

                if (subtestObj5.GetTestResult() == TestResult.Fail)
                    testObj.UpdateTestDesc(subtestObj5.GetTestDesc(), -1, false);


                if (subtestObj6.GetTestResult() == TestResult.Fail)
                    testObj.UpdateTestDesc(subtestObj6.GetTestDesc(), -1, false);


                // Subtests are attached only after their results and descriptions have been folded
                // into testObj.
                testObj.AddSecTest(subtestObj1, true);
                testObj.AddSecTest(subtestObj2, true);
                testObj.AddSecTest(subtestObj3, true);

                testObj.AddSecTest(subtestObj4, true);
                testObj.AddSecTest(subtestObj5, true);
                testObj.AddSecTest(subtestObj6, true);
            }
            catch (Exception ex)
            {
                // Any exception thrown by the build, the send or the checks lands here, and
                // subtests not yet attached are not added to testObj.
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceTest : PHY_MSG_PT_13_9_2_BMC_PHY_MSG_Phy_Error_2() -> ", ex);
            }

            return bRetVal;
        }

        /// <summary>
        /// Sends two identical msgType frames and checks the MessageID of the device's replies. The
        /// first reply's ID must be one more than the device's last SOP MessageID seen before this
        /// step. The second reply's ID must be one more again.
        /// </summary>
        public bool PHY_MSG_PT_13_9_2_BMC_PHY_MSG_MsgID_Init_3(PDTestResult testObj, List<PDMessage> msglist, MsgType msgType)
        {
            bool bRetVal = false;
            try
            {
                uint RxMsgCount = (uint)objHelper.GetMsgCount(1);

                // The build follows the same pattern as the other methods but has no raw frames,
                // only two header-built msgType frames with identical header arguments.
                DevPdCtrl.IsTesterCommEn = false;
                FwMsgGrp GrMsgs = new FwMsgGrp();
                GrMsgs.cfgType = FwMsgCfgType.NormalPDMsging;

                /// Request 1st GoodCRC Msg
                /// 
                FwMsgCfg objFWMsgCfg = new FwMsgCfg(true, false, SOP_TYPE.SOP);
                objFWMsgCfg.UpdateHeader(msgType, 1, 0);
                GrMsgs.msgList.Add(objFWMsgCfg);

                /// Request 2nd GoodCRC Msg
                /// 
                objFWMsgCfg = new FwMsgCfg(true, false, SOP_TYPE.SOP);
                objFWMsgCfg.UpdateHeader(msgType, 1, 0);
                GrMsgs.msgList.Add(objFWMsgCfg);

                DevPdCtrl.IsTesterCommEn = true;
                DevPdCtrl.ConfigGroupMsgs(GrMsgs, FwMsgGroupCategory.Raw_TCPF_Msgs);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SendTestMsg);
                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject("Sent " + msgType.DeclaredName() + " messages...", StatusType.NORMAL)); ;

                // The margin here is 2000, smaller than the 5000 the other methods add.
                objHelper.WaitFor(GrMsgs.GetTotalTime_TxRx() + 2000);
                GetUpdatedMsgs(0);

                PDSecTest subtestObj1 = new PDSecTest("BMC_PHY_MSG_12", "", TestResult.NoTestResult);
                PDSecTest subtestObj2 = new PDSecTest("BMC_PHY_MSG_13", "", TestResult.NoTestResult);

                // ValMsg1 marks the tester's first msgType, occurrence 0. Every ValidateMsgSeq
                // here gets msglist.Count, which is the index in combinedList where the new
                // capture begins.
                ValidateMsgSeq ValMsg1 = new ValidateMsgSeq(msgType, true, 0, SOP_TYPE.SOP, msglist.Count, MsgTypeSec.Tester);
                MsgType type = MsgType.Accept;
                // Source_Capabilities is expected to be answered with Reject; any other msgType is
                // expected to get Accept.
                if (msgType == MsgType.Source_Capabilities)
                    type = MsgType.Reject;

                ValidateMsgSeq ValMsg2 = new ValidateMsgSeq(type, false, 0, SOP_TYPE.SOP, msglist.Count, MsgTypeSec.Tester);

                // msglist comes first so that the backward walk below can reach device messages
                // captured before this step. ResObjMsg1.MsgInd is therefore an index into
                // combinedList.
                List<PDMessage> combinedList = new List<PDMessage>();
                combinedList.AddRange(msglist);
                combinedList.AddRange(m_msgList);

                PDMessage ResObjMsg1 = objHelper.objHelper.Get_PDMessage(combinedList, ValMsg1);
                if (ResObjMsg1 != null)
                {
                    // The reply is searched in m_msgList only and is anchored on ValMsg1.
                    PDMessage ResObjMsg2 = objHelper.objHelper.Get_PDMessage(m_msgList, ValMsg2, SOP_TYPE.SOP, ValMsg1);

                    int first = 0;
                    // Walks backwards from the sent msgType to the last SOP message the device
                    // sent. The walk stops before index 0, so entry 0 is never checked. If no
                    // device message is found, first stays 0.
                    for (int lp = ResObjMsg1.MsgInd; lp > 0; lp--)
                    {
                        if (combinedList[lp].msgType != MsgType.Message_Type_Reserved_0 
                            && combinedList[lp].IsTesterMsg == false
                            && combinedList[lp].sopType == SOP_TYPE.SOP)
                        {                           
                            // If the latest device SOP message is a GoodCRC or Soft_Reset, first
                            // is set to 0, so the expected first reply ID becomes 1.
                            if(combinedList[lp].msgType ==MsgType.GoodCRC || combinedList[lp].msgType ==MsgType.Soft_Reset)
                            {
                                first = 0;
                            }
                            else
                            {
                                first = combinedList[lp].msgID;
                            }
                            
                            break;
                        }
                    }

                    int firstID = 0, secID = 0;
                    // IDs wrap from 7 to 0, so they stay in the range 0 to 7. For example, first 3
                    // gives firstID 4 and secID 5, first 6 gives 7 and 0, and first 7 gives 0 and
                    // 1.
                    if (first == 7)
                        firstID = 0;
                    else
                        firstID = first + 1;

                    if (firstID == 7)
                        secID = 0;
                    else
                        secID = firstID + 1;                    

                    // When no Accept or Reject reply is found, SoftReset is tried and then
                    // Not_Supported. type keeps the last type tried, so after two misses it is
                    // Not_Supported even if that search also fails.
                    if (ResObjMsg2 == null)
                    {
                        type = MsgType.SoftReset;
                        ValMsg2 = new ValidateMsgSeq(type, false, 0, SOP_TYPE.SOP, msglist.Count, MsgTypeSec.Tester);
                        ResObjMsg2 = objHelper.objHelper.Get_PDMessage(m_msgList, ValMsg2, SOP_TYPE.SOP, ValMsg1);
                        if (ResObjMsg2 == null)
                        {
                            type = MsgType.Not_Supported;
                            ValMsg2 = new ValidateMsgSeq(type, false, 0, SOP_TYPE.SOP, msglist.Count, MsgTypeSec.Tester);
                            ResObjMsg2 = objHelper.objHelper.Get_PDMessage(m_msgList, ValMsg2, SOP_TYPE.SOP, ValMsg1);
                        }
                    }


                    if (ResObjMsg2 != null)
                    {
                        // Only the ID is compared, so which fallback reply type matched does not
                        // change the verdict.
                        if (ResObjMsg2.msgID == firstID)
                        {
                            subtestObj1.UpdateTestResult(TestResult.Pass);
                            subtestObj1.UpdateTestDesc("Message-ID initialization for " + msgType.DeclaredName() + " is incremented.");

                            // A found reply is attached with its packet details through
                            // MapPacetDetails_PD2, whether it passed or failed.
                            testObj.AddSecTest(testObj.MapPacetDetails_PD2(subtestObj1, ResObjMsg2), true);

                        }
                        else
                        {
                            subtestObj1.UpdateTestResult(TestResult.Fail);
                            subtestObj1.UpdateTestDesc("Message-ID initialization for " + msgType.DeclaredName() + " is not incremented.");
                            testObj.AddSecTest(testObj.MapPacetDetails_PD2(subtestObj1, ResObjMsg2), true);
                        }
                    }
                    else
                    {
                        // With no reply at all, the subtest is Unknown and goes through
                        // AddSubtestToMaintestObj instead, because there is no packet to map.
                        subtestObj1.UpdateTestResult(TestResult.Unknown);
                        subtestObj1.UpdateTestDesc("Could not able to capture message, verify protocol capture and re-run if required.");
                        testObj.AddSecTest(testObj.AddSubtestToMaintestObj(subtestObj1), true);
                    }

                    // Occurrence 1 selects the reply that follows the second msgType. The fallback
                    // lookups below use occurrence 0 for ValMsg2, which is the same setting as the
                    // first lookup.
                    ValMsg1 = new ValidateMsgSeq(msgType, true, 1, SOP_TYPE.SOP, msglist.Count, MsgTypeSec.Tester);
                    // type still holds the reply type the first check ended on. If that check fell
                    // back, this search starts with SoftReset or Not_Supported rather than with
                    // Accept or Reject.
                    ValMsg2 = new ValidateMsgSeq(type, false, 1, SOP_TYPE.SOP, msglist.Count, MsgTypeSec.Tester);
                    PDMessage ResObjMsg3 = objHelper.objHelper.Get_PDMessage(m_msgList, ValMsg2, SOP_TYPE.SOP, ValMsg1);

                    if (ResObjMsg3 == null)
                    {
                        type = MsgType.SoftReset;
                        ValMsg2 = new ValidateMsgSeq(type, false, 0, SOP_TYPE.SOP, msglist.Count, MsgTypeSec.Tester);
                        ResObjMsg3 = objHelper.objHelper.Get_PDMessage(m_msgList, ValMsg2, SOP_TYPE.SOP, ValMsg1);
                        if (ResObjMsg3 == null)
                        {
                            type = MsgType.Not_Supported;
                            ValMsg2 = new ValidateMsgSeq(type, false, 0, SOP_TYPE.SOP, msglist.Count, MsgTypeSec.Tester);
                            ResObjMsg3 = objHelper.objHelper.Get_PDMessage(m_msgList, ValMsg2, SOP_TYPE.SOP, ValMsg1);
                        }
                    }

                    if (ResObjMsg3 != null)
                    {
                        // The second reply must carry secID, one past firstID with the same 7-to-0
                        // wrap.
                        if (ResObjMsg3.msgID == secID)
                        {
                            subtestObj2.UpdateTestResult(TestResult.Pass);
                            subtestObj2.UpdateTestDesc("Message-ID initialization for " + msgType.DeclaredName() + " is incremented.");
                            testObj.AddSecTest(testObj.MapPacetDetails_PD2(subtestObj2, ResObjMsg3), true);
                        }
                        else
                        {
                            subtestObj2.UpdateTestResult(TestResult.Fail);
                            subtestObj2.UpdateTestDesc("Message-ID initialization for " + msgType.DeclaredName() + " is not incremented.");
                            testObj.AddSecTest(testObj.MapPacetDetails_PD2(subtestObj2, ResObjMsg3), true);
                        }
                    }
                    else
                    {
                        subtestObj2.UpdateTestResult(TestResult.Unknown);
                        subtestObj2.UpdateTestDesc("Could not able to capture message, verify protocol capture and re-run if required.");
                        testObj.AddSecTest(testObj.AddSubtestToMaintestObj(subtestObj2), true);
                    }
                }
                else
                {
                    // If the tester's own first msgType is not found in combinedList, no reply can
                    // be anchored, so neither subtest is attached and only testObj is marked
                    // Unknown.
                    testObj.UpdateTestResult(TestResult.Unknown);
                    testObj.UpdateTestDesc("Tester could not able to send " + msgType.DeclaredName() + " .", -1, false);
                }
            }
            catch (Exception ex)
            {
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceTest : PHY_MSG_PT_13_9_2_BMC_PHY_MSG_MsgID_Init() -> ", ex);
            }

            return bRetVal;
        }

        /// <summary>
        /// Sends msgType twice, then a raw frame taken after a Hard_Reset tester command, then
        /// msgType, a second such raw frame and a last msgType, and checks the four msgType
        /// occurrences for an accepted reply. An AudioAdapterC2C device skips the sequence and gets
        /// a single passing BMC_PHY_MSG_15.
        /// </summary>
        public bool PHY_MSG_PT_13_9_2_BMC_PHY_MSG_MsgID_CableRst_4(PDTestResult testObj, ControllerConfigEnum testerMode, MsgType msgType)
        {
            bool bRetVal = true;

            try
            {

                if (DUTType != USBPDDeviceType.AudioAdapterC2C)
                {
                    uint RxMsgCount = (uint)objHelper.GetMsgCount(1);

                    DevPdCtrl.IsTesterCommEn = false;
                    FwMsgGrp GrMsgs = new FwMsgGrp();
                    GrMsgs.cfgType = FwMsgCfgType.NormalPDMsging;

                    FwMsgCfg objFWMsgCfg = new FwMsgCfg(true, false, SOP_TYPE.SOP);
                    objFWMsgCfg.UpdateHeader(msgType, 1, 0);
                    GrMsgs.msgList.Add(objFWMsgCfg);

                    objFWMsgCfg = new FwMsgCfg(true, false, SOP_TYPE.SOP);
                    objFWMsgCfg.UpdateHeader(msgType, 1, 0);
                    GrMsgs.msgList.Add(objFWMsgCfg);

                    objFWMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    // The Hard_Reset command goes through the tester before the buffer copy, so
                    // the raw frame takes m_databuffer_PDC as it stands after that command, and
                    // the two lines must stay together.
                    objHelper.objTester.SendCommand(new PDCommandParameter(MsgType.Hard_Reset));
                    objFWMsgCfg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                    GrMsgs.msgList.Add(objFWMsgCfg);

                    objFWMsgCfg = new FwMsgCfg(true, false, SOP_TYPE.SOP);
                    objFWMsgCfg.UpdateHeader(msgType, 1, 0);
                    GrMsgs.msgList.Add(objFWMsgCfg);

                    objFWMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                    // The second Hard_Reset command is paired with the second raw frame in the
                    // same way, and a last msgType frame follows it.
                    objHelper.objTester.SendCommand(new PDCommandParameter(MsgType.Hard_Reset));
                    objFWMsgCfg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                    GrMsgs.msgList.Add(objFWMsgCfg);

                    objFWMsgCfg = new FwMsgCfg(true, false, SOP_TYPE.SOP);
                    objFWMsgCfg.UpdateHeader(msgType, 1, 0);
                    GrMsgs.msgList.Add(objFWMsgCfg);


                    DevPdCtrl.IsTesterCommEn = true;
                    DevPdCtrl.ConfigGroupMsgs(GrMsgs, FwMsgGroupCategory.Raw_TCPF_Msgs);
                    DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SendTestMsg);
                    FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject("Sent Cable reset", StatusType.NORMAL)); ;

                    // The margin is 5000, the same as for the error-frame group.
                    objHelper.WaitFor(GrMsgs.GetTotalTime_TxRx() + 5000);
                    GetUpdatedMsgs(0);

                    //Verify testing results
                    if (m_msgList.Count <= 0)
                    {
                        // The method returns false before the Hard_Reset scan, so an empty capture
                        // is reported as Unknown with no subtest attached.
                        testObj.UpdateTestResult(TestResult.Unknown);
                        testObj.UpdateTestDesc("Could not capture messages. Please verify the test setup and try again", -1, false);
                        return false;
                    }

                    PDSecTest subtestObj1 = new PDSecTest("BMC_PHY_MSG_15", "", TestResult.NoTestResult);
                    
                    // All five checks write to the same subtest, so the last check to run may
                    // overwrite the earlier results. Occurrences 0 to 3 cover the four msgType
                    // frames in the group.
                    VerifyMsgIdIncWithCableRest(m_msgList, msgType, SOP_TYPE.SOP, SelectStatus.Accepted, subtestObj1, 0);
                    VerifyMsgResponse(m_msgList, msgType, SOP_TYPE.SOP, SelectStatus.Accepted, subtestObj1, 0);
                    VerifyMsgResponse(m_msgList, msgType, SOP_TYPE.SOP, SelectStatus.Accepted, subtestObj1, 1);
                    VerifyMsgResponse(m_msgList, msgType, SOP_TYPE.SOP, SelectStatus.Accepted, subtestObj1, 2);
                    VerifyMsgResponse(m_msgList, msgType, SOP_TYPE.SOP, SelectStatus.Accepted, subtestObj1, 3);
                    
                    // Only the single combined BMC_PHY_MSG_15 result reaches testObj.
                    testObj.UpdateTestResult(subtestObj1.GetTestResult());

                    if (subtestObj1.GetTestResult() == TestResult.Fail)
                        testObj.UpdateTestDesc(subtestObj1.GetTestDesc(), -1, false);

                    testObj.AddSecTest(subtestObj1, true);

                    // The loop scans the whole capture for any Hard_Reset. One is enough, and its
                    // position and sender are not checked.
                    bool state = false;
                    for (int lp = 0; lp < m_msgList.Count; lp++)
                    {
                        if (m_msgList[lp].msgType == MsgType.Hard_Reset)
                        {
                            state = true;
                            break;
                        }
                    }

                    if (!state)
                    {
                        // This runs after the subtest is already attached. testObj gets Unknown on
                        // top of what BMC_PHY_MSG_15 reported, while the subtest keeps its own
                        // result.
                        testObj.UpdateTestResult(TestResult.Unknown);
                        testObj.UpdateTestDesc(ERR_STR_NoCap_Rerun, -1, false);
                    }
                }
                else //Not applicale hence mark as pass as default.
                {
                    // The subtest is created directly as Pass, so for this device type no frames
                    // are sent and m_msgList is not read.
                    PDSecTest subtestObj1 = new PDSecTest("BMC_PHY_MSG_15", "", TestResult.Pass);
                    testObj.UpdateTestResult(subtestObj1.GetTestResult());
                    testObj.AddSecTest(subtestObj1, true);
                }
            }
            catch (Exception ex)
            {
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceTest : PHY_MSG_PT_13_9_2_BMC_PHY_MSG_MsgID_CableRst_3() -> ", ex);
            }

            return bRetVal;
        }

        /// <summary>
        /// Sends msgType twice with the same MessageID while ForceSent noise mode is active. The
        /// device has to treat the second copy as a repeat, so occurrence 1 is expected to be
        /// rejected.
        /// </summary>
        public bool PHY_MSG_PT_13_9_2_BMC_PHY_MSG_MsgID_Repeated_5(PDTestResult testObj, ControllerConfigEnum testerMode, MsgType msgType)
        {
            bool bRetVal = true;

            try
            {
                uint RxMsgCount = (uint)objHelper.GetMsgCount(1);

                DevPdCtrl.IsTesterCommEn = false;
                FwMsgGrp GrMsgs = new FwMsgGrp();
                GrMsgs.cfgType = FwMsgCfgType.NormalPDMsging;

                // The first raw frame is copied after the noise mode is set to ForceSent and the
                // last one after it is set back to Normal, so the two msgType frames sit between
                // those two settings.
                FwMsgCfg objFWMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                objHelper.objTester.Set_NoiseParameters(NoiseControlEnum.ForceSent, false);
                objFWMsgCfg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                // Every frame in this group uses 300 for both its transmit timer and its
                // receive-expect timer, which keeps the two msgType frames close together.
                objFWMsgCfg.TxTimer = 300;
                objFWMsgCfg.RxExpTimer = 300;
                GrMsgs.msgList.Add(objFWMsgCfg);

                objFWMsgCfg = new FwMsgCfg(true, false, SOP_TYPE.SOP);
                // Both msgType frames use the same UpdateHeader arguments, so nothing in their
                // construction here sets them apart.
                objFWMsgCfg.UpdateHeader(msgType, 1, 0);
                objFWMsgCfg.TxTimer = 300;
                objFWMsgCfg.RxExpTimer = 300;
                GrMsgs.msgList.Add(objFWMsgCfg);

                objFWMsgCfg = new FwMsgCfg(true, false, SOP_TYPE.SOP);
                objFWMsgCfg.UpdateHeader(msgType, 1, 0);
                objFWMsgCfg.TxTimer = 300;
                objFWMsgCfg.RxExpTimer = 300;
                GrMsgs.msgList.Add(objFWMsgCfg);

                objFWMsgCfg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
                // The switch back to Normal happens during the group build, before IsTesterCommEn
                // is set again, so no separate noise reset follows the capture.
                objHelper.objTester.Set_NoiseParameters(NoiseControlEnum.Normal, false);
                objFWMsgCfg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                objFWMsgCfg.TxTimer = 300;
                objFWMsgCfg.RxExpTimer = 300;
                GrMsgs.msgList.Add(objFWMsgCfg);


                DevPdCtrl.IsTesterCommEn = true;
                DevPdCtrl.ConfigGroupMsgs(GrMsgs, FwMsgGroupCategory.Raw_TCPF_Msgs);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.SendTestMsg);
                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject("Sent " + msgType.DeclaredName() + " message with message ID disabled. ", StatusType.NORMAL)); ;

                // The group has four frames with timers of 300 each, and it still gets the full
                // 5000 margin.
                objHelper.WaitFor(GrMsgs.GetTotalTime_TxRx() + 5000);
                GetUpdatedMsgs(0);

                //Verify testing results
                if (m_msgList.Count <= 0)
                {
                    testObj.UpdateTestResult(TestResult.Unknown);
                    testObj.UpdateTestDesc("Could not capture messages. Please verify the test setup and try again", -1, false);
                    return false;
                }

                PDSecTest subtestObj1 = new PDSecTest("BMC_PHY_MSG_18", "", TestResult.NoTestResult);

                // Only occurrence 1, the second copy, is checked, and it must be Rejected. The
                // response to the first copy is not graded here.
                VerifyMsgResponse(m_msgList, msgType, SOP_TYPE.SOP, SelectStatus.Rejected, subtestObj1, 1);

                testObj.UpdateTestResult(subtestObj1.GetTestResult());

                // As in the other methods, the description is passed up only on Fail.
                if (subtestObj1.GetTestResult() == TestResult.Fail)
                    testObj.UpdateTestDesc(subtestObj1.GetTestDesc(), -1, false);

                testObj.AddSecTest(subtestObj1, true);

            }
            catch (Exception ex)
            {
                bRetVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ComplianceTest : PHY_MSG_PT_13_9_2_BMC_PHY_MSG_MsgID_Repeated_4() -> ", ex);
            }

            return bRetVal;
        }

        
    }
}
