/*
 * Runs three USB PD physical-layer tests that send the device under test a message the validators
 * look up as BIST, then follow it with valid, corrupted or prematurely ended frames, and judge the
 * device by its GoodCRC replies in the CC-line log. Each TD_PD_PHY_ method sets the tester to
 * NoPRSwap and NoDRSwap and sets up a contract or cable mode. It then records where to start
 * reading the log, calls its Config_PHY_TestE method to load and run a tester message group, and
 * calls its Validate method to scan the log from that index. Results go into PDTestResult objects
 * added to the test case, and exceptions are logged, not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO.Ports;
using System.Net.Sockets;
using Microsoft.Win32;
using System.Diagnostics.Eventing;
using System.Linq;
using Newtonsoft.Json;
using MigraDocCore.DocumentObjectModel.Tables;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Security;
using System.Xml.XPath;
using System.Net.Configuration;
using System.Diagnostics.Tracing;
using System.Security.Principal;
using System.Security.Permissions;
using System.Windows;
using System.Runtime.Serialization.Json;
using USB_PDModule;
using AppFrameWork;

using System.Runtime.CompilerServices;

namespace USB_PDModule
{
    // This class is a Place holder and Skeletion for TD_PD_PHY_E18 & E19 Threshold TestCases.
    public partial class DeterministicTestEngine
    {
        /// <summary>
        /// Responsible to configure TD.PD.PHY BIST Config with valid Cable Reset framing
        /// </summary>
        /// <param name="testerMode"></param>
        /// <returns></returns>
        public BeltaRex.FwMsgGrp Config_PHY_TestE18(SelvaDex.ControllerConfigEnum testerMode)
        {
            // Communication stays off while the group is assembled and is turned on just before
            // ConfigGroupMsgs. The finally block also turns it back on, so an exception cannot
            // leave it off.
            objTester.IsTesterCommEn = false;
            BeltaRex.FwMsgGrp msggrp = null;

            try
            {
                msggrp = new BeltaRex.FwMsgGrp();
                msggrp.cfgType = BeltaRex.FwMsgCfgType.Hard_Rst;
                SelvaDex.SOP_TYPE soptype = SelvaDex.SOP_TYPE.SOP;

                 // A cable under test is addressed with SOPPrime. Every other device type keeps
                 // SOP.
                 if (UUTtype == SelvaDex.USBPDDeviceType.USBCable) soptype = SelvaDex.SOP_TYPE.SOPPrime;

                // The list holds seven words, and txDobjLst.Count (7) goes into the header as the
                // object count, so the header and the payload agree on length.
                List<uint> txDobjLst = new List<uint>() { 0x80000000, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, };

                BeltaRex.FwMsgCfg txMsg = new BeltaRex.FwMsgCfg(false, true, soptype, false);
                // The header carries MsgType.PRSwap. The validator later searches for PRSwap with
                // secondary type BIST, so the two must stay in step.
                txMsg.UpdateHeader(SelvaDex.MsgType.PRSwap, m_iSpecRev, txDobjLst.Count, false);
                txMsg.UpdatePayload(txDobjLst);
                msggrp.msgList.Add(txMsg);

                // The same FwMsgCfg instance is added a second time, so both entries refer to one
                // object. Any later change to that object's fields would show in both entries.
                msggrp.msgList.Add(txMsg);      // Tester Config/Collect MEssages

                // txMsg now points to a new object, so the two entries already in the list keep
                // the first message.
                txMsg = new BeltaRex.FwMsgCfg(true, true, soptype, true);

                // The bytes copied on the next line are whatever m_databuffer_PDC holds after this
                // call, so nothing may write that buffer between the two statements.
                objTester.SendCommand(new NorveVo.PDCommandParameter(SelvaDex.MsgType.BIST, SelvaDex.SOP_TYPE.SOP, SelvaDex.VDM_CMD.Attention, 0x0));
                txMsg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                msggrp.msgList.Add(txMsg);

                // Only for a cable does a further entry go in, with a 1500 TxTimer, a raw header
                // value and one data object. That gives four group entries instead of three.
                if (UUTtype == SelvaDex.USBPDDeviceType.USBCable)
                {
                    BeltaRex.FwMsgCfg txMsg2 = new BeltaRex.FwMsgCfg(true, true, SelvaDex.SOP_TYPE.SOPPrime, false);
                    txMsg2.TxTimer = 1500;
                    txMsg2.UpdateHeader(0x104F, 0x01, 0x01, false);
                    txMsg2.UpdatePayload(new List<uint>() { 0xFF008001 });
                    msggrp.msgList.Add(txMsg2);
                }

                objTester.IsTesterCommEn = true;
                // The group is handed to the tester only after communication is re-enabled, and
                // Cmd_Rst follows it.
                objTester.ConfigGroupMsgs(msggrp, BeltaRex.FwMsgGroupCategory.Tester);
                objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.Cmd_Rst);


                // The wait length comes from the group's own total Tx/Rx time, so adding entries
                // lengthens the wait automatically.
                objTstrComm.WaitFor(msggrp.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(1, 0x14, 0x1);
                // Only a DFP tester issues Cmd_Start and a second count check. UFP and Cable modes
                // return after the reset run.
                if (testerMode == SelvaDex.ControllerConfigEnum.DFP)
                {
                    objTester.IsTesterCommEn = true;
                    objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.Cmd_Start);
                    objTstrComm.VerifyChangeInMsgCount(1, 30, 1);
                }
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                // On failure the method returns null. The callers in this file ignore the return
                // value, so a failed setup surfaces only through the validation results.
                msggrp = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log_Msg, "DeterministicTestEngine->Config_PHY_TestE10() " + ex, DebLogIdentifier.CR_PD);
            }
            finally
            {
                objTester.IsTesterCommEn = true;

            }
            return msggrp;
        }

        /// <summary>
        /// Verify BIST Response Header, BIST Data Object and further Cable Reset Resposne packets sequence.
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="iPrevInd"></param>
        /// <param name="soptype"></param>
        /// <param name="testermode"></param>
        public void Validate_TD_PD_PHY_E18_Valid_Cable_Reset_Framing(TestCaseHelper.PDTestResult testObj, int iPrevInd, SelvaDex.SOP_TYPE soptype, SelvaDex.ControllerConfigEnum testermode)
        {
            try
            {
                // Every search below indexes into this one list, so iPrevInd and MsgInd values are
                // positions within it.
                var dashFWmsglog = objTstrComm.m_StrmSrv.GetCCLineMsg;
                SelvaDex.PDMessage TxMsg = null;
                SelvaDex.PDMessage RxMsg = null;
                ValidateMsgSeq ValMsgSeqObj = null;
                int refSig = 0;
                bool bIsEmarkerMsg = false;


                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log_Msg, testObj.TestName + " Validation " + DateTime.Now.ToString(), DebLogIdentifier.CR_PD);
                // Two passes match the two PRSwap entries that Config_PHY_TestE18 places in the
                // group. After each match, iPrevInd moves forward to the last message found, so
                // the next search begins there.
                for (int index = 0; index < 2; index++)
                {
                    ValMsgSeqObj = new ValidateMsgSeq(SelvaDex.MsgType.PRSwap, true, 0, soptype, 0, SelvaDex.MsgTypeSec.BIST);
                    TxMsg = objHelperclass.GetPDMsgFromList(dashFWmsglog, ValMsgSeqObj, iPrevInd);

                    if (TxMsg != null)
                    {

                        //response for BIST Mode
                        iPrevInd = TxMsg.MsgInd;
                        // This looks for the device's GoodCRC reply to the frame just found.
                        // refSig and bIsEmarkerMsg are filled but not read in this method.
                        RxMsg = objHelperclass.VerifyGoodCRCresponse(dashFWmsglog, TxMsg.msgType, TxMsg.MsgInd, TxMsg.IsTesterMsg, out refSig, out bIsEmarkerMsg);
                        if (RxMsg != null)
                        {
                            iPrevInd = RxMsg.MsgInd;
                            testObj.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        }
                        else
                        {
                            // A missing reply is recorded as Fail and blamed on the device. A
                            // missing tester frame below is recorded as Error, which keeps device
                            // faults apart from setup faults.
                            testObj.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            testObj.UpdateTestDesc("DUT failed to send goodCRC for BIST");
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(AppFrameWork.TestResult.Error);
                        testObj.UpdateTestDesc("Tester failed to send BIST packet");
                    }
                }
                // RxMsg holds only the last pass's reply. It may be null when that pass found no
                // frame or no reply, and it is passed on as it is.
                testObj.MapPacketDetails(RxMsg, testObj, null, false, "");
                //Cable_Reset

                iPrevInd++;
                // The search starts one past the last matched message and looks for a BIST-type
                // message on CablePrime. Finding it sets Pass; not finding it sets Error.
                ValMsgSeqObj = new ValidateMsgSeq(SelvaDex.MsgType.BIST, true, 0, SelvaDex.SOP_TYPE.CablePrime, iPrevInd, SelvaDex.MsgTypeSec.BIST);
                TxMsg = objHelperclass.GetPDMsgFromList(dashFWmsglog, ValMsgSeqObj, iPrevInd);
                if (TxMsg == null)
                {
                    testObj.UpdateTestResult(AppFrameWork.TestResult.Error);
                    testObj.UpdateTestDesc("Tester failed to send Cable reset");
                }
                else
                {
                    testObj.UpdateTestResult(AppFrameWork.TestResult.Pass);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log_Msg, "DeterministicTestEngine->Validate_TD_PD_PHY_E18_Valid_Cable_Reset_Framing() " + ex, DebLogIdentifier.CR_PD);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Contract Establishment and Re - Configure TD PD PHY Valid Cable Reset framing
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool TD_PD_PHY_E18_Valid_Cable_Reset_Framing(TestCaseHelper.TestCaseDetails testObj)
        {
            // bStatus is not set to true on any path shown, so callers read the outcome from
            // testObj.TestResultObject.
            bool bStatus = false;
            TestCaseHelper.ReturnStatus rs = null;
            SelvaDex.SOP_TYPE soptype = SelvaDex.SOP_TYPE.SOPPrime;
            TestCaseHelper.PDTestResult testObjUfp = null, testObjDfp = null;
            // These calls sit outside the try block, so an exception from them is not caught by
            // this method.
            objTester.SendPRSwap(BeltaRex.PR_SWAP_ENUM.NoPRSwap, false, false);
            objTester.SendDRSwap(BeltaRex.DR_SWAP_ENUM.NoDRSwap);

            int iPrevInd = 0;
            int iDelay = iPDCDelay;

            try
            {
                // Both result objects are created up front, but the _DFP one is added to the test
                // case only for chrgrDFP.
                testObjUfp = new TestCaseHelper.PDTestResult(testObj.DisplayName + "_UFP");
                testObjDfp = new TestCaseHelper.PDTestResult(testObj.DisplayName + "_DFP");

                // This snapshot is replaced on every path before it is used. The contract path
                // takes a fresh count, and the cable path resets it to 0.
                iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;

                SelvaDex.ControllerConfigEnum testermode = SelvaDex.ControllerConfigEnum.UFP;

                if (UUTtype != SelvaDex.USBPDDeviceType.USBCable)
                {
                    soptype = SelvaDex.SOP_TYPE.SOP;
                    // For example, UUTtype Charger gives a DFP tester, while any other non-cable
                    // type leaves the tester as UFP.
                    if (UUTtype == SelvaDex.USBPDDeviceType.UFP || UUTtype == SelvaDex.USBPDDeviceType.Charger || UUTtype == SelvaDex.USBPDDeviceType.chrgrDFP)
                        testermode = SelvaDex.ControllerConfigEnum.DFP;

                    // The chrgrDFP call below passes the same arguments except the eighth, which
                    // is false there instead of true.
                    rs = objTstrComm.SimulatePDContract(testermode, m_RpValue, null, new Configure_PDC(SelvaDex.MsgType.SourceCapabilities), testObj.DisplayName,
                                                             false, null, true, iDelay, 10, false, false, true, false, false, true);
                    if (rs.Status)
                    {
                        // Counting the log after the contract makes validation skip every message
                        // exchanged while the contract was set up.
                        iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;

                        //Config DFP as Tester to Send BIST Commnad
                        Config_PHY_TestE18(testermode);

                        // Validate BIST and all cable rest response.
                        Validate_TD_PD_PHY_E18_Valid_Cable_Reset_Framing(testObjUfp, iPrevInd, soptype, testermode);
                        // The UFP result is added whatever its outcome.
                        testObj.TestResultObject.AddTest(testObjUfp);

                        // Only chrgrDFP runs a second contract and pass, recorded as the _DFP
                        // result. iPrevInd is refreshed after that contract, so its search starts
                        // after the second contract's messages.
                        if (UUTtype == SelvaDex.USBPDDeviceType.chrgrDFP)
                        {
                            // testermode is unchanged here, so chrgrDFP, which maps to DFP above,
                            // runs its second pass as DFP again. The E19 test switches to UFP at
                            // this point instead.
                            rs = objTstrComm.SimulatePDContract(testermode, m_RpValue, null, new Configure_PDC(SelvaDex.MsgType.SourceCapabilities), testObj.DisplayName,
                                                                     false, null, false, iDelay, 10, false, false, true, false, false, true);
                            if (rs.Status)
                            {
                                iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                                Config_PHY_TestE18(testermode);
                                Validate_TD_PD_PHY_E18_Valid_Cable_Reset_Framing(testObjDfp, iPrevInd, soptype, testermode);
                            }
                            else
                            {
                                testObjDfp.UpdateTestResult(rs.PDCtestRes);
                                testObjDfp.UpdateTestDesc(rs.GetError());
                            }
                            testObj.TestResultObject.AddTest(testObjDfp);
                        }
                    }
                    else
                    {
                        // When the contract fails, its result and error text are recorded on the
                        // UFP object, and no configuration or validation runs.
                        testObjUfp.UpdateTestResult(rs.PDCtestRes);
                        testObjUfp.UpdateTestDesc(rs.GetError());
                        testObj.TestResultObject.AddTest(testObjUfp);
                    }
                }
                else  // CABLE
                {
                    // The cable path sets up no contract. Instead it prepares the tester with
                    // m_dVConn and starts the service with the three channels in chLst.
                    objTester.PrepareCableTesterMode(m_dVConn);
                    List<AppFrameWork.LSADC_Channel> chLst = new List<AppFrameWork.LSADC_Channel>();
                    chLst.Add(AppFrameWork.LSADC_Channel.VBUS_CURRENT);
                    chLst.Add(AppFrameWork.LSADC_Channel.VBUS_VOLTAGE);
                    chLst.Add(AppFrameWork.LSADC_Channel.VCONN_CURRENT);
                    objTstrComm.Start_Service(testObj.DisplayName, chLst, false,false,false);



                    Config_Cable_PreRequisites();
                    // rs is set to success here but is not read again on this path.
                    rs = new TestCaseHelper.ReturnStatus(true);
                    rs.Status = true;

                    soptype = SelvaDex.SOP_TYPE.SOPPrime;
                    //Config DFP as Tester to Send BIST Commnad
                    Config_PHY_TestE18(SelvaDex.ControllerConfigEnum.Cable);

                    // Validate BIST and all cable rest response.
                    iPrevInd = 0;
                    // On this path results go straight into testObj.TestResultObject rather than
                    // into the _UFP or _DFP objects.
                    Validate_TD_PD_PHY_E18_Valid_Cable_Reset_Framing(testObj.TestResultObject, iPrevInd, soptype, testermode);

                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed, so Stop_Service below still runs after a failure.
                bStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log_Msg, "DeterministicTestEngine->TD_PD_PHY_E18_Valid_Cable_Reset_Framing() " + ex, DebLogIdentifier.CR_PD);
            }
            finally
            {
            }

           // Stop_Service is called on both paths, including the contract path, where this method
           // itself made no Start_Service call.
           objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);

            return bStatus;
        }


        /// <summary>
        /// Responsible to configure TD.PD.PHY BIST Config with Invalid Cable Reset Framing
        /// </summary>
        /// <param name="testerMode"></param>
        /// <returns></returns>
        public BeltaRex.FwMsgGrp Config_PHY_TestE19(SelvaDex.SOP_TYPE soptype, SelvaDex.ControllerConfigEnum testerMode)
        {
            BeltaRex.FwMsgGrp msggrp = null;
            // The payload list is built outside the try block and is used only by the first stage.
            List<uint> txDobjLst = new List<uint>() { 0x80000000, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, };
            try
            {
                msggrp = new BeltaRex.FwMsgGrp();
                msggrp.cfgType = BeltaRex.FwMsgCfgType.Hard_Rst;
                // The first stage uses the same two-entry PRSwap group as E18, without the BIST
                // command.
                objTester.IsTesterCommEn = false;

                BeltaRex.FwMsgCfg txMsg = new BeltaRex.FwMsgCfg(false, true, soptype, false);
                txMsg.UpdateHeader(SelvaDex.MsgType.PRSwap, m_iSpecRev, txDobjLst.Count, false);
                txMsg.UpdatePayload(txDobjLst);
                msggrp.msgList.Add(txMsg);

                msggrp.msgList.Add(txMsg);      // Tester Config/Collect MEssages

                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(msggrp, BeltaRex.FwMsgGroupCategory.Tester);
                objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.Cmd_Rst);


                objTstrComm.WaitFor(msggrp.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(1, 30, 1);

                // The second stage reuses the same group object after clearing it. The msggrp
                // returned therefore holds only second-stage entries.
                objTester.IsTesterCommEn = false;
                msggrp.msgList.Clear();

                long trueCRCCode = 0x1C0E6;     // Golden UFP BIST response
                // The SOP frame's bytes are taken from m_databuffer_PDC after Configure_SOP is
                // called with trueCRCCode.
                txMsg = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);

                objTester.Configure_SOP(false, trueCRCCode);
                txMsg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                msggrp.msgList.Add(txMsg);

                BeltaRex.FwMsgCfg txMsg2 = new BeltaRex.FwMsgCfg(false, false, soptype, true);
                // The BIST command is built once, and txMsg2 is re-added after every SOP frame
                // below.
                objTester.SendCommand(new NorveVo.PDCommandParameter(SelvaDex.MsgType.BIST, SelvaDex.SOP_TYPE.SOP, SelvaDex.VDM_CMD.Attention, 0x0));
                txMsg2.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                msggrp.msgList.Add(txMsg2);

                long[] sopheader = new long[] { 0x1E066, 0x1E0E2, 0x3C066, 0x3C0E2, 0x3E062 };

                // Each of the five header values adds a pair made of the altered SOP frame and
                // then the BIST entry. With the leading pair and the closing entry, that is 2 + 10
                // + 1 = 13 entries, or 14 for a cable.
                for (int var = 0; var < sopheader.Length; var++)
                {
                    txMsg = new BeltaRex.FwMsgCfg(false, false, SelvaDex.SOP_TYPE.SOP, true);
                    objTester.Configure_SOP(false, sopheader[var]);
                    txMsg.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    msggrp.msgList.Add(txMsg);

                    msggrp.msgList.Add(txMsg2);
                }


                BeltaRex.FwMsgCfg txMsg3 = new BeltaRex.FwMsgCfg(false, false, soptype, true);
                // This is the same Configure_SOP(true, 0) call that the catch block and the
                // calling test issue after a run.
                objTester.Configure_SOP(true, 0x00);
                txMsg3.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                msggrp.msgList.Add(txMsg3);

                if (UUTtype == SelvaDex.USBPDDeviceType.USBCable)
                {
                    BeltaRex.FwMsgCfg txMsg4 = new BeltaRex.FwMsgCfg(true, true, SelvaDex.SOP_TYPE.SOPPrime, false);
                    txMsg4.TxTimer = 1500;
                    txMsg4.UpdateHeader(0x104F, 0x01, 0x01, false);
                    txMsg4.UpdatePayload(new List<uint>() { 0xFF008001 });

                    msggrp.msgList.Add(txMsg4);
                }

                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(msggrp, BeltaRex.FwMsgGroupCategory.Tester);
                objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.Cmd_Rst);

                objTstrComm.WaitFor(msggrp.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(1, 30, 1);

            }
            catch (Exception ex)
            {
                // On an exception the SOP setting is put back with the same call before
                // communication is re-enabled.
                objTester.Configure_SOP(true, 0x00);
                objTester.IsTesterCommEn = true;
                msggrp = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log_Msg, "DeterministicTestEngine->Config_PHY_TestE10() " + ex, DebLogIdentifier.CR_PD);
            }
            finally
            {
                objTester.IsTesterCommEn = true;

            }
            // The method returns null on failure. Its callers ignore the return value.
            return msggrp;
        }

        /// <summary>
        /// Verify BIST Response Header, BIST Data Object and further Cable Reset Resposne packets sequence.
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="iPrevInd"></param>
        /// <param name="soptype"></param>
        /// <param name="testermode"></param>
        public void Validate_TD_PD_PHY_E19_Invalid_Cable_Reset_Framing(TestCaseHelper.PDTestResult testObj, int iPrevInd, SelvaDex.SOP_TYPE soptype, SelvaDex.ControllerConfigEnum testermode)
        {
            try
            {
                var dashFWmsglog = objTstrComm.m_StrmSrv.GetCCLineMsg;
                SelvaDex.PDMessage TxMsg = null, RxMsg = null;
                ValidateMsgSeq ValMsgSeqObj = null;
                int refSig = 0;
                bool bIsEmarkerMsg = false;

                // Unlike the E18 and E20 validators, this one records both the sent frame and the
                // reply inside each pass. It checks nothing after the two BIST exchanges.
                for (int index = 0; index < 2; index++)
                {

                    ValMsgSeqObj = new ValidateMsgSeq(SelvaDex.MsgType.PRSwap, true, 0, soptype, 0, SelvaDex.MsgTypeSec.BIST);
                    TxMsg = objHelperclass.GetPDMsgFromList(dashFWmsglog, ValMsgSeqObj, iPrevInd);
                    if (TxMsg != null)
                    {
                        testObj.MapPacketDetails(TxMsg, testObj, null, false, "");
                        iPrevInd = TxMsg.MsgInd;

                        RxMsg = objHelperclass.VerifyGoodCRCresponse(dashFWmsglog, TxMsg.msgType, TxMsg.MsgInd, TxMsg.IsTesterMsg, out refSig, out bIsEmarkerMsg);
                        if (RxMsg != null)
                        {
                            testObj.MapPacketDetails(RxMsg, testObj, null, false, "");
                            iPrevInd = RxMsg.MsgInd;
                            testObj.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        }
                        else
                        {
                            testObj.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            testObj.UpdateTestDesc("DUT failed to send goodCRC for BIST");
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(AppFrameWork.TestResult.Error);
                        testObj.UpdateTestDesc("Tester failed to send BIST packet");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log_Msg, "DeterministicTestEngine->Validate_TD_PD_PHY_E19_Invalid_Cable_Reset_Framing() " + ex, DebLogIdentifier.CR_PD);
            }
            finally
            {
            }
        }


        /// <summary>
        /// Contract Establishment and Re - Configure TD PD PHY Invalid Cable Reset framing
        /// </summary>
        /// <param name="testObj"></param>
        /// <returns></returns>
        public bool TD_PD_PHY_E19_Invalid_Cable_Reset_Framing(TestCaseHelper.TestCaseDetails testObj)
        {
            bool bStatus = false;
            TestCaseHelper.ReturnStatus rs = null;

            SelvaDex.SOP_TYPE soptype = SelvaDex.SOP_TYPE.SOPPrime;

            objTester.SendPRSwap(BeltaRex.PR_SWAP_ENUM.NoPRSwap, false, false);
            objTester.SendDRSwap(BeltaRex.DR_SWAP_ENUM.NoDRSwap);

            TestCaseHelper.PDTestResult testObjUfp = null, testObjDfp = null;
            // iDelay applies to the first contract only. The chrgrDFP contract below passes 0x05
            // in that position.
            int iDelay = iPDCDelay, iPrevInd = 0;

            try
            {
                testObjUfp = new TestCaseHelper.PDTestResult(testObj.DisplayName + "_UFP");
                testObjDfp = new TestCaseHelper.PDTestResult(testObj.DisplayName + "_DFP");

                SelvaDex.ControllerConfigEnum testermode = SelvaDex.ControllerConfigEnum.UFP;
                if (UUTtype != SelvaDex.USBPDDeviceType.USBCable)
                {
                    soptype = SelvaDex.SOP_TYPE.SOP;
                    if (UUTtype == SelvaDex.USBPDDeviceType.UFP || UUTtype == SelvaDex.USBPDDeviceType.Charger || UUTtype == SelvaDex.USBPDDeviceType.chrgrDFP)
                        testermode = SelvaDex.ControllerConfigEnum.DFP;

                    rs = objTstrComm.SimulatePDContract(testermode, m_RpValue, null, new Configure_PDC(SelvaDex.MsgType.SourceCapabilities), testObj.DisplayName,
                                                                false, null, true, iDelay, 10, false, false, true, false, false, true);
                    if (rs.Status)
                    {
                        // The log count is taken after the contract, so validation skips the
                        // contract messages.
                        iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;

                        //Config testmode as Tester to Send BIST Commnad with INvalid Cable Reset//DFP/UFP Config
                        Config_PHY_TestE19(soptype, testermode);

                        // Validate BIST and all cable rest response.
                        Validate_TD_PD_PHY_E19_Invalid_Cable_Reset_Framing(testObjUfp, iPrevInd, soptype, testermode);

                        // Communication and the SOP setting are restored between passes, before
                        // any second contract is set up.
                        objTester.IsTesterCommEn = true;
                        objTester.Configure_SOP(true, 0x00);

                        testObj.TestResultObject.AddTest(testObjUfp);
                        if (UUTtype == SelvaDex.USBPDDeviceType.chrgrDFP)
                        {
                            // The chrgrDFP second pass switches the tester to UFP. Its contract
                            // call also passes false as the eighth argument, where the first call
                            // passes true.
                            testermode = SelvaDex.ControllerConfigEnum.UFP;


                            rs = objTstrComm.SimulatePDContract(testermode, m_RpValue, null, new Configure_PDC(SelvaDex.MsgType.SourceCapabilities), testObj.DisplayName,
                                                                     false, null, false, 0x05, 10, false, false, true, false, false, true);
                            if (rs.Status)
                            {
                                iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;

                                //Config DFP as Tester to Send BIST Commnad with INvalid Cable Reset Frame
                                Config_PHY_TestE19(soptype, testermode);

                                // Validate BIST and all cable rest response.
                                Validate_TD_PD_PHY_E19_Invalid_Cable_Reset_Framing(testObjDfp, iPrevInd, soptype, testermode);
                            }
                            else
                            {
                                testObjDfp.UpdateTestResult(rs.PDCtestRes);
                                testObjDfp.UpdateTestDesc(rs.GetError());
                            }
                            testObj.TestResultObject.AddTest(testObjDfp);
                        }
                    }
                    else
                    {
                        testObjUfp.UpdateTestResult(rs.PDCtestRes);
                        testObjUfp.UpdateTestDesc(rs.GetError());
                        testObj.TestResultObject.AddTest(testObjUfp);
                    }
                }
                else  // CABLE
                {
                    objTester.PrepareCableTesterMode(m_dVConn);
                    // The cable path here uses the lsadcChCable field for its channels instead of
                    // a local list.
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable, false, false, false);



                    Config_Cable_PreRequisites();
                    rs = new TestCaseHelper.ReturnStatus(true);
                    rs.Status = true;

                    soptype = SelvaDex.SOP_TYPE.SOPPrime;
                    //Config DFP as Tester to Send BIST Commnad
                    Config_PHY_TestE19(soptype, testermode);

                    // Validate BIST and all cable rest response.
                    iPrevInd = 0;
                    Validate_TD_PD_PHY_E19_Invalid_Cable_Reset_Framing(testObj.TestResultObject, iPrevInd, soptype, testermode);
                }

            }
            catch (Exception ex)
            {
                bStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log_Msg, "DeterministicTestEngine->TD_PD_PHY_E18_Valid_Cable_Reset_Framing() " + ex, DebLogIdentifier.CR_PD);
            }
            finally
            {
            }
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj, false, null);
            // Restoring the SOP again after Stop_Service covers runs where an exception skipped
            // the restore between passes.
            objTester.Configure_SOP(true, 0x00);
            return bStatus;
        }



        /// <summary>
        /// Responsible to configure TD.PD.PHY BIST Config with Premature Cable Reset Framing framing
        /// </summary>
        /// <param name="soptype"></param>
        /// <returns></returns>
        public BeltaRex.FwMsgGrp Config_PHY_TestE20(SelvaDex.SOP_TYPE soptype)
        {
            // Communication stays off while the groups are built. The finally block turns it back
            // on on every path.
            objTester.IsTesterCommEn = false;
            BeltaRex.FwMsgGrp msggrp = null;
            try
            {
                msggrp = new BeltaRex.FwMsgGrp();

                msggrp.cfgType = BeltaRex.FwMsgCfgType.Hard_Rst;

                List<uint> txDobjLstLocal = new List<uint>() { 0x80000000, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, };
                BeltaRex.FwMsgCfg txMsg = new BeltaRex.FwMsgCfg(true, true, soptype, false);
                txMsg.UpdateHeader(SelvaDex.MsgType.PRSwap, m_iSpecRev, txDobjLstLocal.Count, false);
                txMsg.UpdatePayload(txDobjLstLocal);
                msggrp.msgList.Add(txMsg);
                // As in the other tests, one object is listed twice for the first-stage exchange.
                msggrp.msgList.Add(txMsg);      // Tester Config Rx Messages

                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(msggrp, BeltaRex.FwMsgGroupCategory.Tester);
                objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.Cmd_Rst);


                objTstrComm.WaitFor(msggrp.GetTotalTime_TxRx());
                // Both group runs in this method pass 200 as the second argument to the count
                // check, where the E18 and E19 configs use 0x14 or 30.
                objTstrComm.VerifyChangeInMsgCount(1, 200, 1);

                objTester.IsTesterCommEn = false;
                msggrp.msgList.Clear();

                // This is a clean PRSwap frame that follows each frame with altered EOP bits in
                // the group below.
                txMsg = new BeltaRex.FwMsgCfg(true, false, soptype, false);
                txMsg.UpdateHeader(SelvaDex.MsgType.PRSwap, m_iSpecRev, txDobjLstLocal.Count, false);
                txMsg.UpdatePayload(txDobjLstLocal);

                BeltaRex.FwMsgCfg txMsg2 = null;

                //bug fxing for flip bit errors at all the positions
                int ptval = Convert.ToInt32("1101", 2);
                int left = 0x01;
                int step = 0x00;
                int shift = 0x00;

                // Each pass flips one bit of the 1101 pattern (13). Steps 0 to 4 give shift values
                // 13^1=12, 13^2=15, 13^4=9, 13^8=5 and 13^16=29.
                for (int var = 0; var < 5; var++)
                {
                    shift = (ptval) ^ (left << step);

                    txMsg2 = new BeltaRex.FwMsgCfg(false, false, soptype, true);

                    // The altered frame's bytes are taken from m_databuffer_PDC after
                    // Flip_EOP_Bits, and the clean frame follows each one.
                    objTester.Flip_EOP_Bits(false, shift);
                    txMsg2.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    msggrp.msgList.Add(txMsg2);
                    msggrp.msgList.Add(txMsg);

                    step++;
                }
                // This closing entry uses flip value 0 and a TxTimer of 1000, bringing the group
                // to 5 × 2 + 1 = 11 entries.
                txMsg2 = new BeltaRex.FwMsgCfg(false, false, soptype, true);
                objTester.Flip_EOP_Bits(false, 0x00);
                txMsg2.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                txMsg2.TxTimer = 1000;
                msggrp.msgList.Add(txMsg2);


                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(msggrp, BeltaRex.FwMsgGroupCategory.Tester);
                objTester.SetControllerConfiguration(SelvaDex.ControllerConfigEnum.Cmd_Rst);

                objTstrComm.WaitFor(msggrp.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(1, 200, 1);

                // After the loop, shift still holds the last value, 29, and that is the value
                // passed here.
                objTester.Flip_EOP_Bits(false, shift);
                objTester.IsTesterCommEn = false;
                // The list is cleared between turning communication off and on, so the msggrp
                // returned holds no entries.
                msggrp.msgList.Clear();
                objTester.IsTesterCommEn = true;


                //Sending Premature EOP to Tester.
                int loop;
                // loop evaluates to 34.
                loop = (29 * 1) + 5;

                // This counts down from 34 to 1, making one Configure_Premature_EOP call per value
                // with a WaitFor(1000) after each: 34 calls and 34 waits in total. The message
                // group plays no part in this stage.
                for (int var = loop; var > 0; var--)
                {
                    objTester.Configure_Premature_EOP(false, var);
                    objTstrComm.WaitFor(1000);       
                }

                // The premature-EOP setting is cleared before the final count check.
                objTester.Configure_Premature_EOP(true, 0);
                objTstrComm.VerifyChangeInMsgCount(1, 200, 1);
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                // The method returns null on failure. The caller ignores the return value.
                msggrp = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log_Msg, "DeterministicTestEngine->Config_PHY_TestE10() " + ex, DebLogIdentifier.CR_PD);
            }
            finally
            {
                objTester.IsTesterCommEn = true;

            }
            return msggrp;
        }



        /// <summary>
        /// Verify BIST Response Header, BIST Data Object and further Cable Reset Resposne packets sequence.
        /// </summary>
        /// <param name="testObj"></param>
        /// <param name="iPrevInd"></param>
        /// <param name="soptype"></param>
        public void Validate_TD_PD_PHY_E20_EOP_Framing(TestCaseHelper.PDTestResult testObj, int iPrevInd, SelvaDex.SOP_TYPE soptype)
        {
            try
            {
                var dashFWmsglog = objTstrComm.m_StrmSrv.GetCCLineMsg;
                SelvaDex.PDMessage TxMsg = null;
                ValidateMsgSeq ValMsgSeqObj = null;

                int refSig = 0;
                SelvaDex.PDMessage RxMsg = null;
                bool bIsEmarkerMsg = false;

                // This first part repeats the E18 BIST check: two passes, each finding a PRSwap
                // BIST frame and its GoodCRC reply.
                for (int index = 0; index < 2; index++)
                {
                    ValMsgSeqObj = new ValidateMsgSeq(SelvaDex.MsgType.PRSwap, true, 0, soptype, 0, SelvaDex.MsgTypeSec.BIST);
                    TxMsg = objHelperclass.GetPDMsgFromList(dashFWmsglog, ValMsgSeqObj, iPrevInd);
                    if (TxMsg != null)
                    {
                        iPrevInd = TxMsg.MsgInd;
                        //response for BIST Mode
                        RxMsg = objHelperclass.VerifyGoodCRCresponse(dashFWmsglog, TxMsg.msgType, TxMsg.MsgInd, TxMsg.IsTesterMsg, out refSig, out bIsEmarkerMsg);
                        if (RxMsg != null)
                        {
                            iPrevInd = RxMsg.MsgInd;
                            testObj.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        }
                        else
                        {
                            testObj.UpdateTestResult(AppFrameWork.TestResult.Fail);
                            testObj.UpdateTestDesc("DUT failed to send goodCRC for BIST");
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(AppFrameWork.TestResult.Error);
                        testObj.UpdateTestDesc("Tester failed to send BIST packet");
                    }
                }
                // RxMsg comes from the last pass and may be null.
                testObj.MapPacketDetails(RxMsg, testObj, null, false, "");

                iPrevInd++;

                // In the loop below, this counter holds errored frames that were not followed by
                // GoodCRC.
                int iGoodCrcResponseCnt = 0;
                SelvaDex.PDMessageErrorDetails pdMsgErrRes = null;
                int iIndCurrMsg = 0;

                // The scan starts one past the last BIST exchange and runs to the end of the log
                // unless a break ends it first.
                for (int lpvar = iPrevInd; lpvar < dashFWmsglog.Count; lpvar++)
                {
                    SelvaDex.PDMessage tempmsg = dashFWmsglog[lpvar];

                    if (dashFWmsglog[lpvar].msgType == SelvaDex.MsgType.PRSwap)   ///BIST TESTER Bist Data reset Message
                    {
                        // The frame is treated as rejected only when its error list contains a
                        // protocol framing error.
                        pdMsgErrRes = msgError.GetPDMsgError(tempmsg.msgErrorLst, SelvaDex.PDErrorType.e_ProtFramingErr);

                        // Frames without a framing error are not counted, so only rejected
                        // flipped frames count toward the limit of 5.
                        if (pdMsgErrRes == null) iPrevInd = lpvar;
                        else
                        {
                            iIndCurrMsg = lpvar + 1;
                            // If the errored frame is the last log entry, there is no following
                            // message to check, and nothing is recorded for that frame.
                            if (iIndCurrMsg < dashFWmsglog.Count)
                            {
                                // The first GoodCRC found right after an errored frame sets Fail
                                // and ends the scan.
                                if (dashFWmsglog[iIndCurrMsg].msgType == SelvaDex.MsgType.GoodCRC)
                                {
                                    lpvar = iIndCurrMsg;
                                    testObj.UpdateTestResult(AppFrameWork.TestResult.Fail);
                                    testObj.UpdateTestDesc("DUT responded with goodCRC for BIST with EOP flip");
                                    iPrevInd = lpvar;
                                    break;
                                }
                                else
                                {
                                    // Each errored frame not followed by GoodCRC sets Pass. For
                                    // example, five such frames in a row bring the count to 5 and
                                    // stop the scan at the fifth frame.
                                    testObj.UpdateTestResult(AppFrameWork.TestResult.Pass);

                                    iGoodCrcResponseCnt++;
                                    iPrevInd = lpvar;
                                    if (iGoodCrcResponseCnt >= 5)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // iPrevInd tracks the last index scanned, so the next loop starts after it.
                    // The break paths set it themselves before leaving.
                    iPrevInd = lpvar;
                }


                // The counter is reused to count messages in the second loop, not rejected frames.
                iGoodCrcResponseCnt = 0;
                // This counts PRSwap or SourceCapabilities entries after the first scan and marks
                // Pass for each one. It stops at 34, the same count as the premature-EOP loop in
                // Config_PHY_TestE20. If none are found, this loop records nothing.
                for (int lpvar = iPrevInd + 1; lpvar < dashFWmsglog.Count; lpvar++)
                {
                    if (dashFWmsglog[lpvar].msgType == SelvaDex.MsgType.PRSwap ||  ///BIST TESTER Bist Data reset Message
                        dashFWmsglog[lpvar].msgType == SelvaDex.MsgType.SourceCapabilities)
                    {
                        testObj.UpdateTestResult(AppFrameWork.TestResult.Pass);
                        iGoodCrcResponseCnt++;

                        if (iGoodCrcResponseCnt >= 34) break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log_Msg, "DeterministicTestEngine->Validate_TD_PD_PHY_E20_EOP_Framing() " + ex, DebLogIdentifier.CR_PD);
            }
            finally
            {
            }
        }
    }
}
