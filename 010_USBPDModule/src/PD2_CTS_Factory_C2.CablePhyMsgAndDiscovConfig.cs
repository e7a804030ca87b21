/*
 * Drives cable-facing USB PD compliance checks and builds message groups for them, as members of
 * the PD2_CTS_Factory_C2 partial class. The MsgID cable-reset test loads SOP' bursts through
 * DevPdCtrl and sends them with PKT_SYNC_1. It waits for each group's computed time plus a margin,
 * and interleaves CABLE_RESET and trace toggles before scoring twelve sub-tests from m_msgList.
 * The CRC test sends one BIST message and grades the GoodCRC reply from the stream server's
 * CC-line capture. The two builders return FwMsgGrp objects for a caller to send: a discovery
 * sequence at two header revisions, and three VDMs per SVID. On an exception each builder hands
 * back an empty group instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AppFrameWork;
using SelvaDex;
using NorveVo;
using BeltaRex;
using TestCaseHelper;
namespace USB_PDModule
{
    public partial class PD2_CTS_Factory_C2
    {
        /// <summary>
        /// Sends three bursts of ten SOP' VDMs, a cable reset, then two bursts of four and another
        /// reset. Next come three groups mixing tester-built SOP' entries under MSGID_Inc and
        /// MSGID_Repeat noise with the shared VDM, a final reset and a four-entry group. It then
        /// scores CAB_PHY_MSG_12 to 23 from m_msgList. Returns false only when an exception escapes
        /// the body; failed checks are reported through testInfo, not through the return value.
        /// </summary>
        public bool PHY_MSG_Cab_PT_13_5_2_BMC_PHY_MSG_MsgID_CableRst_3(PDTestResult testInfo,
            VDM_CMD vdmcmd)
        {
            bool bRetVal = true;
            try
            {
                //Send groups of SOP' messages with cable resets in between and verify the MsgID behavior of the cable
                objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.STRM_ENBL_DISABL_CBLTRACES_ON);
                // IsTesterCommEn is held false while a group is assembled and set true just before
                // ConfigGroupMsgs. Every burst below repeats this order: false, build, true,
                // configure, trigger, wait.
                DevPdCtrl.IsTesterCommEn = false;
                objHelper.GetMsgCount(1);
                FwMsgGrp oFwMsgGrp = new FwMsgGrp();
                // The same group object, with this cfgType, is reused for every burst in the
                // method.
                oFwMsgGrp.cfgType = FwMsgCfgType.SYNC1_MSGCFG;
                // SOP' VDM sent in every group
                FwMsgCfg tempFWMsg = new FwMsgCfg(true, false, SOP_TYPE.SOP1_P, false);
                tempFWMsg.UpdateHeader(0x104F, 1, 1, false);
                tempFWMsg.UpdatePayload(new List<uint>() { 0x99998104 });
                for (int j = 0; j < 10; j++)
                    oFwMsgGrp.msgList.Add(tempFWMsg);
                DevPdCtrl.IsTesterCommEn = true;
                // ConfigGroupMsgs hands the group over under SYNC1_GROUP, and only after that is
                // PKT_SYNC_1 set on the controller; each burst keeps this order.
                DevPdCtrl.ConfigGroupMsgs(oFwMsgGrp, FwMsgGroupCategory.SYNC1_GROUP);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.PKT_SYNC_1);
                // The wait is derived from the group itself via GetTotalTime_TxRx plus a fixed
                // margin, so it follows the entry count. The margins are 6000, 4000, 1000 and 5000
                // for different bursts, and the last burst uses a flat 10 s sleep instead.
                objHelper.WaitFor(oFwMsgGrp.GetTotalTime_TxRx() + 6000);
                objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.STRM_ENBL_DISABL_PTTRACES_OFF);
                // Because oFwMsgGrp is reused, its list must be cleared before refilling, or
                // entries from the previous burst would be configured again.
                oFwMsgGrp.msgList.Clear();

                DevPdCtrl.IsTesterCommEn = false;
                for (int j = 0; j < 10; j++)
                    oFwMsgGrp.msgList.Add(tempFWMsg);

                DevPdCtrl.IsTesterCommEn = true;
                DevPdCtrl.ConfigGroupMsgs(oFwMsgGrp, FwMsgGroupCategory.SYNC1_GROUP);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.PKT_SYNC_1);
                objHelper.WaitFor(oFwMsgGrp.GetTotalTime_TxRx() + 6000);
                objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.STRM_ENBL_DISABL_PTTRACES_ON);
                oFwMsgGrp.msgList.Clear();
                DevPdCtrl.IsTesterCommEn = false;
                for (int j = 0; j < 10; j++)
                    oFwMsgGrp.msgList.Add(tempFWMsg);

                DevPdCtrl.IsTesterCommEn = true;
                DevPdCtrl.ConfigGroupMsgs(oFwMsgGrp, FwMsgGroupCategory.SYNC1_GROUP);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.PKT_SYNC_1);
                objHelper.WaitFor(oFwMsgGrp.GetTotalTime_TxRx() + 6000);
                //Reset MsgID
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.CABLE_RESET);
                objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.STRM_ENBL_DISABL_PTTRACES_OFF);
                //Send multiple SOP1' messags
                DevPdCtrl.IsTesterCommEn = false;
                oFwMsgGrp.msgList.Clear();
                oFwMsgGrp.msgList.Add(tempFWMsg);
                oFwMsgGrp.msgList.Add(tempFWMsg);
                oFwMsgGrp.msgList.Add(tempFWMsg);
                oFwMsgGrp.msgList.Add(tempFWMsg);
                DevPdCtrl.IsTesterCommEn = true;
                DevPdCtrl.ConfigGroupMsgs(oFwMsgGrp, FwMsgGroupCategory.SYNC1_GROUP);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.PKT_SYNC_1);
                objHelper.WaitFor(oFwMsgGrp.GetTotalTime_TxRx() + 4000);
                objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.STRM_ENBL_DISABL_PTTRACES_ON);
                //Send multiple SOP` messages
                oFwMsgGrp.msgList.Clear();
                DevPdCtrl.IsTesterCommEn = false;
                oFwMsgGrp.msgList.Add(tempFWMsg);
                oFwMsgGrp.msgList.Add(tempFWMsg);
                oFwMsgGrp.msgList.Add(tempFWMsg);
                oFwMsgGrp.msgList.Add(tempFWMsg);
                DevPdCtrl.IsTesterCommEn = true;
                DevPdCtrl.ConfigGroupMsgs(oFwMsgGrp, FwMsgGroupCategory.SYNC1_GROUP);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.PKT_SYNC_1);
                // The shortest margin in the method, and it is followed directly by the second
                // cable reset.
                objHelper.WaitFor(oFwMsgGrp.GetTotalTime_TxRx() + 1000);
                oFwMsgGrp.msgList.Clear();

                //Reset the cable
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.CABLE_RESET);

                //Verify MsgID behavior of DUT with SOP1 communication
                DevPdCtrl.IsTesterCommEn = false;
                oFwMsgGrp.msgList.Clear();
                // Tester-built entries get their bytes by copying DevPdCtrl.m_databuffer_PDC into
                // MsgHdrPld rather than through UpdateHeader and UpdatePayload. A new FwMsgCfg is
                // constructed for each such entry instead of reusing one.
                FwMsgCfg oSop1FWMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP1_P, true);
                // The noise mode is set on the tester immediately before each copy of
                // m_databuffer_PDC: MSGID_Inc for the first entry of a pair and MSGID_Repeat for
                // the second. Every pair below keeps that order.
                objHelper.objTester.Set_NoiseParameters(NoiseControlEnum.MSGID_Inc, true);
                oSop1FWMsg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                oFwMsgGrp.msgList.Add(oSop1FWMsg);
                oFwMsgGrp.msgList.Add(tempFWMsg);

                //Verify MsgID behavior of DUT with SOP1 communication by sending duplicate messages and see they are not replied by DUT
                oSop1FWMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP1_P, true);
                objHelper.objTester.Set_NoiseParameters(NoiseControlEnum.MSGID_Repeat, true);
                oSop1FWMsg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                oFwMsgGrp.msgList.Add(oSop1FWMsg);
                oFwMsgGrp.msgList.Add(tempFWMsg);

                // This group holds the Inc entry, VDM, Repeat entry, VDM, then seven more VDMs,
                // for 11 entries in all. The next two mixed groups end with eight VDMs, for 12
                // entries each.
                for (int i = 0; i < 7; i++)
                {
                    oFwMsgGrp.msgList.Add(tempFWMsg);
                }
                DevPdCtrl.IsTesterCommEn = true;
                DevPdCtrl.ConfigGroupMsgs(oFwMsgGrp, FwMsgGroupCategory.SYNC1_GROUP);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.PKT_SYNC_1);
                objHelper.WaitFor(oFwMsgGrp.GetTotalTime_TxRx() + 6000);
                oFwMsgGrp.msgList.Clear();
                objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.STRM_ENBL_DISABL_PTTRACES_OFF);
                //Verify MsgID behavior of DUT with SOP1 communication
                DevPdCtrl.IsTesterCommEn = false;
                oSop1FWMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP1_P, true);
                objHelper.objTester.Set_NoiseParameters(NoiseControlEnum.MSGID_Inc, true);
                oSop1FWMsg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                oFwMsgGrp.msgList.Add(oSop1FWMsg);
                oFwMsgGrp.msgList.Add(tempFWMsg);

                //Verify MsgID behavior of DUT with SOP1 communication by sending duplicate messages and see they are not replied by DUT
                oSop1FWMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP1_P, true);
                objHelper.objTester.Set_NoiseParameters(NoiseControlEnum.MSGID_Repeat, true);
                oSop1FWMsg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                oFwMsgGrp.msgList.Add(oSop1FWMsg);
                oFwMsgGrp.msgList.Add(tempFWMsg);

                // Eight trailing VDMs here, one more than in the first mixed group.
                for (int i = 0; i < 8; i++)
                {
                    oFwMsgGrp.msgList.Add(tempFWMsg);
                }
                DevPdCtrl.IsTesterCommEn = true;
                DevPdCtrl.ConfigGroupMsgs(oFwMsgGrp, FwMsgGroupCategory.SYNC1_GROUP);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.PKT_SYNC_1);
                objHelper.WaitFor(oFwMsgGrp.GetTotalTime_TxRx() + 6000);
                oFwMsgGrp.msgList.Clear();
                objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.STRM_ENBL_DISABL_PTTRACES_ON);
                //Verify MsgID behavior of DUT with SOP1 communication
                DevPdCtrl.IsTesterCommEn = false;
                oSop1FWMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP1_P, true);
                objHelper.objTester.Set_NoiseParameters(NoiseControlEnum.MSGID_Inc, true);
                oSop1FWMsg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                oFwMsgGrp.msgList.Add(oSop1FWMsg);
                oFwMsgGrp.msgList.Add(tempFWMsg);

                //Verify MsgID behavior of DUT with SOP1 communication by sending duplicate messages and see they are not replied by DUT
                oSop1FWMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP1_P, true);
                objHelper.objTester.Set_NoiseParameters(NoiseControlEnum.MSGID_Repeat, true);
                oSop1FWMsg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                oFwMsgGrp.msgList.Add(oSop1FWMsg);
                oFwMsgGrp.msgList.Add(tempFWMsg);

                for (int i = 0; i < 8; i++)
                {
                    oFwMsgGrp.msgList.Add(tempFWMsg);
                }
                DevPdCtrl.IsTesterCommEn = true;
                DevPdCtrl.ConfigGroupMsgs(oFwMsgGrp, FwMsgGroupCategory.SYNC1_GROUP);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.PKT_SYNC_1);
                objHelper.WaitFor(oFwMsgGrp.GetTotalTime_TxRx() + 5000);
                oFwMsgGrp.msgList.Clear();

                //Reset the cable
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.CABLE_RESET);
                // After the third cable reset the last group holds only the four entries Inc, VDM,
                // Repeat, VDM, with no trailing VDMs.
                DevPdCtrl.IsTesterCommEn = false;
                oSop1FWMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP1_P, true);

                //Verify MsgID behavior of DUT with SOP1 communication
                objHelper.objTester.Set_NoiseParameters(NoiseControlEnum.MSGID_Inc, true);
                oSop1FWMsg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                oFwMsgGrp.msgList.Add(oSop1FWMsg);
                oFwMsgGrp.msgList.Add(tempFWMsg);

                //Verify MsgID behavior of DUT with SOP1 communication by sending duplicate messages and see they are not replied by DUT
                oSop1FWMsg = new FwMsgCfg(false, false, SOP_TYPE.SOP1_P, true);
                objHelper.objTester.Set_NoiseParameters(NoiseControlEnum.MSGID_Repeat, true);
                oSop1FWMsg.MsgHdrPld.AddRange(DevPdCtrl.m_databuffer_PDC);
                oFwMsgGrp.msgList.Add(oSop1FWMsg);
                oFwMsgGrp.msgList.Add(tempFWMsg);
                DevPdCtrl.IsTesterCommEn = true;
                DevPdCtrl.ConfigGroupMsgs(oFwMsgGrp, FwMsgGroupCategory.SYNC1_GROUP);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.PKT_SYNC_1);
                // This last burst waits a fixed 10 s rather than its computed group time, and the
                // capture is read only after that.
                Thread.Sleep(10000);//Wait for the response
                // Every check below reads m_msgList and runs after this call and after the cable
                // traces are stopped.
                GetUpdatedMsgs(0);
                objHelper.objTester.SetControllerConfiguration
                    (ControllerConfigEnum.STRM_ENBL_DISABL_CBLTRACES_OFF);
                // Twelve sub-tests start as NotChecked. pdSecObj7 to 12 follow the pattern of 1 to
                // 6 on the same m_msgList, with different count and index arguments in the
                // DISCOVER_IDENTITY checks.
                PDSecTest pdSecObj1 = new PDSecTest("CAB_PHY_MSG_12", string.Empty, TestResult.NotChecked);
                PDSecTest pdSecObj2 = new PDSecTest("CAB_PHY_MSG_13", string.Empty, TestResult.NotChecked);
                PDSecTest pdSecObj3 = new PDSecTest("CAB_PHY_MSG_14", string.Empty, TestResult.NotChecked);
                PDSecTest pdSecObj4 = new PDSecTest("CAB_PHY_MSG_15", string.Empty, TestResult.NotChecked);
                PDSecTest pdSecObj5 = new PDSecTest("CAB_PHY_MSG_16", string.Empty, TestResult.NotChecked);
                PDSecTest pdSecObj6 = new PDSecTest("CAB_PHY_MSG_17", string.Empty, TestResult.NotChecked);
                PDSecTest pdSecObj7 = new PDSecTest("CAB_PHY_MSG_18", string.Empty, TestResult.NotChecked);
                PDSecTest pdSecObj8 = new PDSecTest("CAB_PHY_MSG_19", string.Empty, TestResult.NotChecked);
                PDSecTest pdSecObj9 = new PDSecTest("CAB_PHY_MSG_20", string.Empty, TestResult.NotChecked);
                PDSecTest pdSecObj10 = new PDSecTest("CAB_PHY_MSG_21", string.Empty, TestResult.NotChecked);
                PDSecTest pdSecObj11 = new PDSecTest("CAB_PHY_MSG_22", string.Empty, TestResult.NotChecked);
                PDSecTest pdSecObj12 = new PDSecTest("CAB_PHY_MSG_23", string.Empty, TestResult.NotChecked);
                // pdSecObj1 is judged first by VerifyTesterMsgID_Cable with a count of 10. Only
                // when that returns false are the DISCOVER_IDENTITY replies at index 0 and 1
                // checked, into pdSecObj1 and pdSecObj2. When it returns true, pdSecObj2 is passed
                // to no check and is reported in its initial NotChecked state.
                if (!VerifyTesterMsgID_Cable(m_msgList, MsgType.DISCOVER_IDENTITY, VDM_CMD_Type.INITIATOR, pdSecObj1, 10))
                {
                    //Cable repsonds with same MsgID. This is a failure condition
                    VerifyMsgResponse_CABLE(m_msgList, MsgType.DISCOVER_IDENTITY, SOP_TYPE.SOP1_P, SelectStatus.TxOKSelected, pdSecObj1, 0,
                    VDM_CMD_Type.RESPONDER_ACK);
                    VerifyMsgResponse_CABLE(m_msgList, MsgType.DISCOVER_IDENTITY, SOP_TYPE.SOP1_P, SelectStatus.TxOKSelected, pdSecObj2, 1,
                        VDM_CMD_Type.RESPONDER_ACK);
                }

                // This SOFT_RESET check uses SEND_TO_STRM_MON, while the later SOFT_RESET check
                // for pdSecObj6 goes through VerifyMsgIdIncWithCableRest_CABLE with RESPONDER_ACK.
                VerifyMsgResponse_CABLE(m_msgList, MsgType.SOFT_RESET, SOP_TYPE.SOP1_P, SelectStatus.TxOKSelected, pdSecObj3, 0,
                                        VDM_CMD_Type.SEND_TO_STRM_MON);

                //Verify the MsgID counter of the following messages
                VerifyMsgIdIncWithCableRest_CABLE(m_msgList,
                                                   MsgType.GET_SINK_CAP_EXT,
                                                   SOP_TYPE.SOP1_P,
                                                   SelectStatus.TxOKSelected,
                                                   pdSecObj4, 0,
                                                   VDM_CMD_Type.RESPONDER_ACK);
                VerifyMsgIdIncWithCableRest_CABLE(m_msgList,
                                                     MsgType.GET_BATTERY_STATUS,
                                                     SOP_TYPE.SOP1_P,
                                                     SelectStatus.TxOKSelected,
                                                     pdSecObj5, 0,
                                                     VDM_CMD_Type.RESPONDER_ACK);
                VerifyMsgIdIncWithCableRest_CABLE(m_msgList,
                                                     MsgType.SOFT_RESET,
                                                     SOP_TYPE.SOP1_P,
                                                     SelectStatus.TxOKSelected,
                                                     pdSecObj6, 0,
                                                     VDM_CMD_Type.RESPONDER_ACK);

                // pdSecObj7 checks the DISCOVER_IDENTITY reply at index 13. It sits outside any
                // branch, so it is evaluated on every run.
                VerifyMsgResponse_CABLE(m_msgList, MsgType.DISCOVER_IDENTITY, SOP_TYPE.SOP1_P, SelectStatus.TxOKSelected, pdSecObj7, 13,
                     VDM_CMD_Type.RESPONDER_ACK);
                // Same branch pattern as pdSecObj1 but with 5 as the count. On false only index 1
                // is checked, and the result goes into pdSecObj8 itself.
                if (!VerifyTesterMsgID_Cable(m_msgList, MsgType.DISCOVER_IDENTITY, VDM_CMD_Type.INITIATOR, pdSecObj8, 5))
                {
                    //Cable repsonds with same MsgID. This is a failure condition
                    VerifyMsgResponse_CABLE(m_msgList, MsgType.DISCOVER_IDENTITY, SOP_TYPE.SOP1_P, SelectStatus.TxOKSelected, pdSecObj8, 1,
                    VDM_CMD_Type.RESPONDER_ACK);
                }
                VerifyMsgResponse_CABLE(m_msgList, MsgType.SOFT_RESET, SOP_TYPE.SOP1_P, SelectStatus.TxOKSelected, pdSecObj9, 0,
                                                                VDM_CMD_Type.SEND_TO_STRM_MON);
                // pdSecObj10 to 12 repeat the message types and arguments of the pdSecObj4 to 6
                // checks on the same m_msgList, each writing into its own sub-test.
                VerifyMsgIdIncWithCableRest_CABLE(m_msgList,
                                                      MsgType.GET_SINK_CAP_EXT,
                                                      SOP_TYPE.SOP1_P,
                                                      SelectStatus.TxOKSelected,
                                                      pdSecObj10, 0,
                                                      VDM_CMD_Type.RESPONDER_ACK);
                VerifyMsgIdIncWithCableRest_CABLE(m_msgList,
                                                     MsgType.GET_BATTERY_STATUS,
                                                     SOP_TYPE.SOP1_P,
                                                     SelectStatus.TxOKSelected,
                                                     pdSecObj11, 0,
                                                     VDM_CMD_Type.RESPONDER_ACK);
                VerifyMsgIdIncWithCableRest_CABLE(m_msgList,
                                                    MsgType.SOFT_RESET,
                                                    SOP_TYPE.SOP1_P,
                                                    SelectStatus.TxOKSelected,
                                                    pdSecObj12, 0,
                                                    VDM_CMD_Type.RESPONDER_ACK);
                // Each sub-result is folded into testInfo before the pdSecObj1 and pdSecObj8
                // overrides below.
                testInfo.UpdateTestResult(pdSecObj1.GetTestResult());
                testInfo.UpdateTestResult(pdSecObj2.GetTestResult());
                testInfo.UpdateTestResult(pdSecObj3.GetTestResult());
                testInfo.UpdateTestResult(pdSecObj4.GetTestResult());
                testInfo.UpdateTestResult(pdSecObj4.GetTestResult());
                testInfo.UpdateTestResult(pdSecObj5.GetTestResult());
                testInfo.UpdateTestResult(pdSecObj6.GetTestResult());
                testInfo.UpdateTestResult(pdSecObj7.GetTestResult());
                testInfo.UpdateTestResult(pdSecObj8.GetTestResult());
                testInfo.UpdateTestResult(pdSecObj9.GetTestResult());
                testInfo.UpdateTestResult(pdSecObj10.GetTestResult());
                testInfo.UpdateTestResult(pdSecObj11.GetTestResult());
                testInfo.UpdateTestResult(pdSecObj12.GetTestResult());
                // pdSecObj1 takes priority over pdSecObj8: when both failed, the else-if means
                // only pdSecObj1's description is copied into testInfo.
                if (pdSecObj1.GetTestResult() == TestResult.Fail)
                {
                    testInfo.UpdateTestResult(TestResult.Fail);
                    testInfo.UpdateTestDesc(pdSecObj1.TestDesc);
                }
                else if (pdSecObj8.GetTestResult() == TestResult.Fail)
                {
                    testInfo.UpdateTestResult(TestResult.Fail);
                    testInfo.UpdateTestDesc(pdSecObj8.TestDesc);
                }
                // All twelve sub-tests are attached in order, including any still NotChecked.
                testInfo.AddSecTest(pdSecObj1, true);
                testInfo.AddSecTest(pdSecObj2, true);
                testInfo.AddSecTest(pdSecObj3, true);
                testInfo.AddSecTest(pdSecObj4, true);
                testInfo.AddSecTest(pdSecObj5, true);
                testInfo.AddSecTest(pdSecObj6, true);
                testInfo.AddSecTest(pdSecObj7, true);
                testInfo.AddSecTest(pdSecObj8, true);
                testInfo.AddSecTest(pdSecObj9, true);
                testInfo.AddSecTest(pdSecObj10, true);
                testInfo.AddSecTest(pdSecObj11, true);
                testInfo.AddSecTest(pdSecObj12, true);
                // When m_ExtVconnEn is false, PT traces are stopped and CBL_VDM_DEATTACH is sent,
                // with a 50 ms pause after each step.
                if (!m_ExtVconnEn)
                {
                    objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.STRM_ENBL_DISABL_PTTRACES_OFF);
                    System.Threading.Thread.Sleep(50);
                    objHelper.objTester.SetControllerConfiguration(ControllerConfigEnum.CBL_VDM_DEATTACH);
                    System.Threading.Thread.Sleep(50);
                }
                // Runs on every path that reaches the end of the try, whatever the sub-test
                // results; an exception anywhere above skips it.
                CableTesterModeSimulate_Detach();
            }
            catch (Exception)
            {
                // The exception is not logged here. The caller only sees false, and testInfo keeps
                // whatever was written to it before the throw.
                bRetVal = false;
            }
            return bRetVal;
        }
        /// <summary>
        /// Sends one BIST message and grades the reply. A Pass from VerifyGoodCRCResponse is
        /// reported as Warning with a fixed description, and any other outcome is copied through
        /// unchanged. Returns false when nothing was captured or when an exception occurs.
        /// </summary>
        public bool PHY_MSG_Cab_PT_13_5_2_BMC_PHY_MSG_CRC_Verify_4(PDTestResult testObj, VDM_CMD vdmCmd)
        {
            bool bRetVal = true;
            try
            {
                FwMsgGrp oFwMsgGrp = new FwMsgGrp();
                oFwMsgGrp.cfgType = FwMsgCfgType.SYNC1_MSGCFG;
                //Send BIST receiver test
                FwMsgCfg tempFWMsg = new FwMsgCfg(true, false, SOP_TYPE.SOP_P);
                // The byte array goes into MsgHdrPld as it stands, so header and payload bytes
                // must be laid out exactly as sent; this message gets no UpdateHeader or
                // UpdatePayload call.
                byte[] bytSource_BistMsgHdr = new byte[] { 0x00, 0x43, 0x10, 0, 0, 0, 0x80, 0, 0, 0 };
                tempFWMsg.MsgHdrPld.AddRange(bytSource_BistMsgHdr);//bistTest. with payload 0x80000000
                oFwMsgGrp.msgList.Add(tempFWMsg);//Send BIST message
                DevPdCtrl.ConfigGroupMsgs(oFwMsgGrp, FwMsgGroupCategory.SYNC1_GROUP);
                DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.PKT_SYNC_1);
                FWAppObj.FWHost.UpdateStatusDelegate(new StatusObject("Sent BIST message.", StatusType.OK));
                objHelper.WaitFor(oFwMsgGrp.GetTotalTime_TxRx() + 2000);
                // An empty CC-line capture ends the test early with Fail and returns false, so in
                // that case no sub-test is added to testObj.
                if (objHelper.m_StrmSrv.GetCCLineMsg.Count <= 0)
                {
                    //no message captured
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Could not capture messages. Please verify the test setup and try again", -1, false);
                    return false;
                }
                // pdTest1 only receives the result of VerifyGoodCRCResponse. pdObj, created under
                // the same name BMC_PHY_MSG_19, is the one reported.
                PDSecTest pdTest1 = new PDSecTest("BMC_PHY_MSG_19", string.Empty, TestResult.NotChecked);
                VerifyGoodCRCResponse(objHelper.m_StrmSrv.GetCCLineMsg, MsgType.BIST, SOP_TYPE.SOP1_P, Status.GoodCRC, pdTest1, 0);
                PDSecTest pdObj = new PDSecTest("BMC_PHY_MSG_19", string.Empty, TestResult.NotChecked);
                // Mapping by example: Pass becomes Warning, Fail stays Fail, and NotChecked stays
                // NotChecked.
                if (pdTest1.GetTestResult() == TestResult.Pass)
                {
                    pdObj.UpdateTestResult(TestResult.Warning);
                    pdObj.UpdateTestDesc(@"Tester message with error in payload was not acknowledged by DUT with a GoodCRC message");
                }
                else
                    pdObj.UpdateTestResult(pdTest1.GetTestResult());
                // This runs on both branches, so on the Pass branch it is applied after the
                // warning text set above.
                pdObj.UpdateTestDesc(pdTest1.TestDesc);
                testObj.UpdateTestResult(pdObj.GetTestResult());
                testObj.AddSecTest(pdObj, true);
            }
            catch (Exception ex)
            {
                bRetVal = false;
                // The exception is written to the debug logger in release mode, and testObj keeps
                // whatever it held before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release_Mode, "ComplianceTest : PHY_MSG_PT_13_9_2_BMC_PHY_MSG_CRC_Verify_7() -> ", ex);
            }
            return bRetVal;
        }
        /// <summary>
        /// Builds, without sending, a six-entry sequence: a tester-built control message at
        /// rev_num, two SOP' VDMs, a tester-built control message at revision 1, and two more SOP'
        /// VDMs. vifSpecRev picks the first revision: below 2 gives 2 (for example 1 gives 2), and
        /// 2 or above gives 3.
        /// </summary>
        public FwMsgGrp Config_CAB_PROT_DISCOV(int vifSpecRev)
        {
            FwMsgGrp oMsg = new FwMsgGrp();
            try
            {
                // IsTesterCommEn stays false on the tester while the entries are built. It is set
                // back to true on both the normal and the exception path before returning.
                objHelper.objTester.IsTesterCommEn = false;
                int rev_num = 2;
                if (vifSpecRev >= 2)
                {
                    rev_num = 3;
                }
                //Send control message with the selected revision
                FwMsgCfg FwMsgObj = new FwMsgCfg(false, false, SOP_TYPE.SOP_P, true);
                // The revision is set first and m_databuffer_PDC is copied right after. This
                // matters because the second control message reads the same buffer after
                // SetTesterMsgRevNum(1).
                objHelper.objTester.SetTesterMsgRevNum(rev_num);
                FwMsgObj.MsgHdrPld.AddRange(objHelper.objTester.m_databuffer_PDC);
                oMsg.msgList.Add(FwMsgObj);
                //Send SOP` VDM. Expect response from cable
                FwMsgCfg SOP_Prime_FwmSgCfg1 = new FwMsgCfg(true, true, SOP_TYPE.SOP1_P);
                // 4239 is 0x108F. The following VDMs use 4175, which is 0x104F, the header written
                // in hex in Configure_Mode and in the MsgID test.
                SOP_Prime_FwmSgCfg1.UpdateHeader(4239, 2, 1);
                SOP_Prime_FwmSgCfg1.UpdatePayload(new List<uint>() { 4278231041 }); //0xFF00A001
                oMsg.msgList.Add(SOP_Prime_FwmSgCfg1);
                //Send SOP` VDM. Expect response from cable
                SOP_Prime_FwmSgCfg1 = new FwMsgCfg(true, true, SOP_TYPE.SOP1_P);
                SOP_Prime_FwmSgCfg1.UpdateHeader(4175, 3, 1);
                SOP_Prime_FwmSgCfg1.UpdatePayload(new List<uint>() { 4278231041 });//0xFF00A001
                oMsg.msgList.Add(SOP_Prime_FwmSgCfg1);
                //Send control message with revision 1
                rev_num = 1;
                FwMsgObj = new FwMsgCfg(false, false, SOP_TYPE.SOP_P, true);
                objHelper.objTester.SetTesterMsgRevNum(rev_num);
                FwMsgObj.MsgHdrPld.AddRange(objHelper.objTester.m_databuffer_PDC);
                oMsg.msgList.Add(FwMsgObj);
                //Send SOP` VDM. Expect response from cable
                SOP_Prime_FwmSgCfg1 = new FwMsgCfg(true, true, SOP_TYPE.SOP1_P);
                // The last two VDMs share the header arguments (4175, 1, 1) and differ only in
                // payload: 0xFF008001, then 0xFF008002.
                SOP_Prime_FwmSgCfg1.UpdateHeader(4175, 1, 1);
                SOP_Prime_FwmSgCfg1.UpdatePayload(new List<uint>() { 4278222849 });//0xFF008001
                oMsg.msgList.Add(SOP_Prime_FwmSgCfg1);
                //Send SOP` VDM. Expect response from cable
                SOP_Prime_FwmSgCfg1 = new FwMsgCfg(true, true, SOP_TYPE.SOP1_P);
                SOP_Prime_FwmSgCfg1.UpdateHeader(4175, 1, 1);
                SOP_Prime_FwmSgCfg1.UpdatePayload(new List<uint>() { 4278222850 });//0xFF008002
                oMsg.msgList.Add(SOP_Prime_FwmSgCfg1);
            }
            catch (Exception ex)
            {
                //Before return with FwMsgGrp with all the correct serialized messages set IsTestCommEn back to correct state
                objHelper.objTester.IsTesterCommEn = true;
                // On any exception the partly built group is discarded and an empty FwMsgGrp is
                // returned, so callers get zero messages rather than a partial sequence.
                oMsg = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release_Mode, "PD2_CTS_Factory_C1-> Config_CAB_PROT_DISCOV()" + ex, DebLogIdentifier.DebugConsole);
            }
            //Before return with FwMsgGrp with all the correct serialized messages set IsTestCommEn back to correct state
            objHelper.objTester.IsTesterCommEn = true;
            return oMsg;
        }
        /// <summary>
        /// Builds a SYNC1 message group with the mode VDMs for every SVID in the list
        /// </summary>
        /// <param name="SVIDList">SVIDs to build the messages for</param>
        /// <param name="soptype">SOP type of the messages</param>
        /// <returns></returns>
        public FwMsgGrp Configure_Mode(List<uint> SVIDList, SOP_TYPE soptype)
        {
            // Produces three entries per SVID, in list order, with headers (0x104f,1,1),
            // (0x104f,2,1) and (0x104f,2,1). For N SVIDs the group holds 3N entries, and an empty
            // list yields a group with no messages. A null list throws inside the try and returns
            // an empty group.
            FwMsgGrp oMsg = null;
            try
            {
                oMsg = new FwMsgGrp();
                oMsg.cfgType = FwMsgCfgType.SYNC1_MSGCFG;
                FwMsgCfg FwMsgObj = null;
                for (int i = 0; i < SVIDList.Count; i++)
                {
                    FwMsgObj = new FwMsgCfg(true, true, soptype);
                    FwMsgObj.UpdateHeader(0x104f, 1, 1);
                    // The SVID is shifted into the upper 16 bits and OR'ed with the low code: SVID
                    // 0x1234 gives 0x12348003. A uint shift drops bits above bit 31, so 0x12345
                    // yields 0x23458003.
                    uint uintSVIDPayload = (SVIDList[i] << 16) | 0x00008003;
                    FwMsgObj.UpdatePayload(new List<uint>() { uintSVIDPayload });//SVID and 0x8003 payload uint
                    oMsg.msgList.Add(FwMsgObj);
                    FwMsgObj = new FwMsgCfg(true, true, soptype);
                    FwMsgObj.UpdateHeader(0x104f, 2, 1);
                    // Built the same way with 0x8104 here and 0x8105 below; SVID 0x1234 gives
                    // 0x12348104 and 0x12348105.
                    uint uintModePayload = (SVIDList[i] << 16) | 0x00008104;
                    FwMsgObj.UpdatePayload(new List<uint>() { uintModePayload });//SVID and 0x8104 payload uint
                    oMsg.msgList.Add(FwMsgObj);
                    FwMsgObj = new FwMsgCfg(true, true, soptype);
                    FwMsgObj.UpdateHeader(0x104f, 2, 1);
                    uintModePayload = (SVIDList[i] << 16) | 0x00008105;
                    FwMsgObj.UpdatePayload(new List<uint>() { uintModePayload });//SVID and 0x8105 payload uint
                    oMsg.msgList.Add(FwMsgObj);
                }
                oMsg.cfgType = FwMsgCfgType.SYNC1_MSGCFG;//back to SYNC1 capture after mode entry
            }
            catch (Exception ex)
            {
                // On failure the caller gets a fresh group with no entries and without the
                // SYNC1_MSGCFG assignment made above.
                oMsg = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release_Mode, "DeterministicTestEngine->Configure_DiscoverMode() " + ex, DebLogIdentifier.DebugConsole);
            }
            return oMsg;
        }
    }
}
