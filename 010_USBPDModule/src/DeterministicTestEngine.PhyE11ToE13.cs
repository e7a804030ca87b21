/*
 * Drives and checks USB Power Delivery physical-layer framing tests built on BIST test-data
 * messages sent with SOP, SOP' and SOP'' start-of-packet types. The E11 and E12 controller methods
 * set up a simulated contract, or cable tester mode for a cable DUT, and then call a configuration
 * step and a validation step. The configuration step loads a group of BIST frames into the
 * tester's transmit buffer and waits for them to go out; the E12 and E13 groups mix deliberately
 * corrupted frames with ideal ones. Validation searches the shared captured CC-line list,
 * objTstrComm.m_StrmSrv.GetCCLineMsg, for the expected frames and GoodCRC replies. Message counts
 * read before or between transmissions become the start index or the range bound for that search,
 * so they must be read before the frames are sent. Outcomes are written into PDTestResult objects
 * as Pass, Fail or Warning with a description.
 */
using AppFrameWork;
using System.Collections.Generic;
using TestCaseHelper;
using SelvaDex;
using System;
using BeltaRex;
using System.Linq;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        /// <summary>
        /// Method to validate TD_PD_PHY_E11_Valid_SOP_P_Framing
        /// </summary>
        public void Validate_TD_PD_PHY_E11_Valid_SOP_P_Framing(PDTestResult testObj,
             SOP_TYPE soptype, int iPrevInd, int iMsgCount)
        {
            // Counts the SOP' BIST frames accepted in the loop below; the test passes only when it
            // reaches exactly 10.
            int numBISTpkts = 0;
            try
            {
                List<PDMessage> lsMessage = objTstrComm.m_StrmSrv.GetCCLineMsg;

                // First locate the leading BIST frame with the requested SOP type, searching from
                // iPrevInd; if none is found the method records Fail at its end.
                ValidateMsgSeq tempObj = new ValidateMsgSeq(MsgType.BIST, true, 0, soptype, 0);
                PDMessage ReqObj = objHelperclass.GetPDMsgFromList(lsMessage, tempObj, iPrevInd, true);

                if (ReqObj != null)
                {
                    testObj.MapPacketDetails(ReqObj, testObj);
                    iPrevInd = ReqObj.MsgInd;

                    // The DUT must acknowledge the leading BIST with a GoodCRC; without one the
                    // result is a Warning rather than a Fail, and the SOP' frames are not
                    // examined.
                    PDMessage goodcrc = objHelperclass.VerifyGoodCRCresponse(testObj, lsMessage, MsgType.BIST, soptype, 0, true, true, iPrevInd);
                    if (goodcrc != null)
                    {
                        testObj.MapPacketDetails(goodcrc, testObj);

                        // From here the search looks for BIST frames framed with SOP', whatever
                        // soptype the caller passed.
                        tempObj = new ValidateMsgSeq(MsgType.BIST, true, 0, SOP_TYPE.SOP_P, iPrevInd);
                        PDMessage ReqObj2 = null;

                        // Only the first iMsgCount captured messages are searched, so frames
                        // logged after that bound are ignored; GetRange throws if iMsgCount
                        // exceeds the list length, which lands in the catch and leaves the result
                        // as it was.
                        List<PDMessage> lsMessageTemp = objTstrComm.m_StrmSrv.GetCCLineMsg.GetRange(0, iMsgCount);
                        int iCntr = 0;
                        // Up to ten SOP' frames are sought in sequence, each search starting after
                        // the previous hit.
                        while (iCntr < 10)
                        {
                            iCntr++;
                            ReqObj2 = objHelperclass.GetPDMsgFromList(lsMessageTemp, tempObj, iPrevInd, true);
                            // A gap ends the loop with Fail; the count check after the loop then
                            // records Fail again with its own description.
                            if (ReqObj2 == null)
                            {
                                testObj.UpdateTestResult(TestResult.Fail);
                                testObj.UpdateTestDesc("Tester failed to send BIST with SOP'", -1);
                                break;
                            }

                            testObj.MapPacketDetails(ReqObj2, testObj);

                            // For a cable DUT a frame counts only when a GoodCRC follows it in the
                            // full capture; otherwise the search moves one message past the frame,
                            // so the loop can finish all ten passes with fewer than ten counted.
                            if (UUTtype == USBPDDeviceType.CableDevice)
                            {
                                goodcrc = objHelperclass.VerifyGoodCRCresponse(testObj, lsMessage, MsgType.BIST, soptype, 0, true, true, ReqObj2.MsgInd);
                                if (goodcrc != null)
                                {
                                    testObj.MapPacketDetails(goodcrc, testObj);
                                    numBISTpkts++;                                  
                                    // Resuming from the GoodCRC's index keeps the next search from
                                    // matching the same frame.
                                    iPrevInd = goodcrc.MsgInd;
                                }
                                else
                                    iPrevInd = ReqObj2.MsgInd + 1;
                            }
                            else
                            {
                                // For a port DUT finding the frame is enough; stepping one past it
                                // avoids finding it again.
                                iPrevInd = ReqObj2.MsgInd + 1;
                                numBISTpkts++;
                            }

                        }

                        // Example: a cable DUT that acknowledges 9 of the 10 frames ends with
                        // numBISTpkts at 9 and fails.
                        if (numBISTpkts == 10)
                            testObj.UpdateTestResult(TestResult.Pass);
                        else
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("Number of BIST packets with SOP' is less than 10", -1);
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Warning);
                        testObj.UpdateTestDesc("DUT failed to send goodCRC for BIST with proper SOP", -1);

                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Tester failed to send BIST Test Data object with SOP*.", -1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; testObj keeps whatever result was last set.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->"
                          + "Validate_TD_PD_PHY_E11_Valid_SOP_P_Framing() " + ex);
            }


        }

        /// <summary>
        /// Test ID: TD.PD.PHY.E11: Valid_SOP_P_Framing
        /// Test controller function is added to send BIST Test Data to the DUT.
        /// </summary>
        public bool TD_PD_PHY_E11_Valid_SOP_P_Framing(TestCaseDetails testObj)
        {
            // The outcome lives in the result objects added to testObj; this flag is never set to
            // true in this method.
            bool bReturn = false;
            // Cable DUTs keep SOP'; every other device type switches to plain SOP below.
            SOP_TYPE soptype = SOP_TYPE.SOP_P;
            ReturnStatus contract = null;

            PDTestResult resObj = null, resObj2 = null;
            try
            {
                // resObj receives the first run and resObj2 the second run, which is made only for
                // a DRD DUT.
                resObj = new PDTestResult(testObj.DisplayName + "_UFP", 1);
                resObj2 = new PDTestResult(testObj.DisplayName + "_DFP", 1);
                int imsgListCount = 0, prevInd = 0, PDCVoltage = iPDCDelay;


                if (UUTtype != USBPDDeviceType.CableDevice)
                {
                    soptype = SOP_TYPE.SOP;

                    // The partner configuration defaults to CONFIG_FRS_SINK and is switched to
                    // CONFIG_FRS_SRC for DRP, DFP and DRD DUTs.
                    ControllerConfigEnum Portpartner = ControllerConfigEnum.CONFIG_FRS_SINK;
                    if ((UUTtype == USBPDDeviceType.DRP) || (UUTtype == USBPDDeviceType.DFP) ||
                        (UUTtype == USBPDDeviceType.DRD))
                        Portpartner = ControllerConfigEnum.CONFIG_FRS_SRC;

                    // The contract is set up with a BIST Configure_PDC; if it fails, its result
                    // and error text become resObj's outcome.
                    contract = objTstrComm.SimulatePDContract(Portpartner, m_RpValue, null, new Configure_PDC(MsgType.BIST), testObj.DisplayName, false,
                    null, true, PDCVoltage, 10);

                    if (contract.Status)
                    {

                        // The capture length before transmission is passed as the validation index
                        // argument, and the out value from Config_PHY_TestE11 as the range bound.
                        imsgListCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        /*config PD controller to transmit PD Messages with BIST Frames*/
                        Config_PHY_TestE11(soptype, out prevInd);

                        /*Validate from logs*/
                        Validate_TD_PD_PHY_E11_Valid_SOP_P_Framing(resObj, soptype, imsgListCount, prevInd);

                        // Tester communication and the SOP configuration are restored right after
                        // validation, before any DRD second run starts.
                        objTester.IsTesterCommEn = true;
                        objTester.Configure_SOP(true, 0);
                        testObj.TestResultObject.AddTest(resObj);

                        if (UUTtype == USBPDDeviceType.DRD)
                        {
                            // For DRD the role is swapped and a second contract is made with the
                            // sink partner configuration, its outcome going to resObj2.
                            objTester.SetControllerConfiguration(ControllerConfigEnum.CONFIG_ROLESWAP);
                            Portpartner = ControllerConfigEnum.CONFIG_FRS_SINK;

                            contract = objTstrComm.SimulatePDContract(Portpartner, m_RpValue, null, new Configure_PDC(MsgType.BIST), testObj.DisplayName, false,
                           null, false, PDCVoltage, 10);

                            if (contract.Status)
                            {

                                imsgListCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                                Config_PHY_TestE11(soptype, out prevInd);

                                Validate_TD_PD_PHY_E11_Valid_SOP_P_Framing(resObj2, soptype, imsgListCount, prevInd);
                            }
                            else
                            {
                                resObj2.UpdateTestResult(contract.PDCtestRes);
                                resObj2.UpdateTestDesc(contract.GetError(), -1);
                            }
                            
                            // resObj2 is added whether or not the second contract succeeded.
                            testObj.TestResultObject.AddTest(resObj2);
                        }
                    }
                    else
                    {
                        resObj.UpdateTestResult(contract.PDCtestRes);
                        resObj.UpdateTestDesc(contract.GetError(), -1);
                        testObj.TestResultObject.AddTest(resObj);
                    }
                }
                else
                {
                    /*cable device*/
                        /* configure controller registers for cable collateral testing*/
                        objTester.PrepareCableTesterMode(m_dVConn,false, true, true);

                        /*Start PD service and ADC service*/
                        objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable);

                        Config_Cable_PreRequisites();

                        /*Contract taken care by Start Service*/
                        contract = new ReturnStatus(true);
                        contract.Status = true;

                        soptype = SOP_TYPE.SOP_P;
                        /*config PD controller to transmit PD Messages with BIST Frames*/
                        Config_PHY_TestE11(soptype, out prevInd);

                        // The cable run reports into testObj.TestResultObject directly, and
                        // imsgListCount is still 0 here, so validation searches from the start of
                        // the capture.
                        Validate_TD_PD_PHY_E11_Valid_SOP_P_Framing(testObj.TestResultObject, soptype, imsgListCount, prevInd);
                }
            }
            catch (Exception ex)
            {
                bReturn = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->" + "TD_PD_PHY_E11_Valid_SOP_P_Framing() " + ex);
            }

            // This cleanup runs after both the normal and the exception path: tester comm on, SOP
            // configuration restored, service stopped, then the reset-policy and role-swap
            // configurations applied.
            objTester.IsTesterCommEn = true;
            objTester.Configure_SOP(true, 0);
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

            objTester.SetControllerConfiguration(ControllerConfigEnum.CONFIG_RESETPOLICY);
            objTester.SetControllerConfiguration(ControllerConfigEnum.CONFIG_ROLESWAP);
            return bReturn;
        }

        /// <summary>
        /// Method to configure controller for TD_PD_PHY_E12_Invalid_SOP_P_Framing
        /// </summary>
        public FwMsgGrp Config_PHY_TestE12(SOP_TYPE soptype)
        {
            // grp is returned to the caller, or null if building or sending threw.
            FwMsgGrp grp = null;
            List<uint> BISTHeader = null;
            try
            {
                grp = new FwMsgGrp();
                grp.cfgType = FwMsgCfgType.SOP_CFG;
                // Tester communication stays off while the group is assembled; the Configure_SOP
                // calls below fill m_databuffer_PDC, which is copied into each error frame.
                objTester.IsTesterCommEn = false;

                // The leading BIST uses SOP for port DUTs and SOP' for cables, matching the SOP
                // that Validate_TD_PD_PHY_E12_Invalid_SOP_P_Framing looks for.
                SOP_TYPE prevsoptype = SOP_TYPE.SOP;
                if (UUTtype == USBPDDeviceType.CableDevice)
                    prevsoptype = SOP_TYPE.SOP_P;

                FwMsgCfg fwMsg = new FwMsgCfg(true, false, prevsoptype, false);
                // Seven 32-bit words form the BIST payload, and that count of 7 goes into the
                // header.
                BISTHeader = new List<uint>() { 0x80000000, 0x00000002, 0x00000003, 0x00000004, 0x00000005, 0x00000006, 0x00000007 };
                fwMsg.UpdateHeader(MsgType.BIST, m_iSpecRev, BISTHeader.Count, false);
                fwMsg.UpdatePayload(BISTHeader);
                grp.msgList.Add(fwMsg);

                // idealFrame is one object added many times, so a later change to it would alter
                // every slot that holds it.
                FwMsgCfg idealFrame = new FwMsgCfg(false, false, SOP_TYPE.SOP_P, false);
                idealFrame.UpdateHeader(MsgType.BIST, m_iSpecRev, BISTHeader.Count, false);
                idealFrame.UpdatePayload(BISTHeader);

                long value = 540870;
                // An error frame's body comes from the tester buffer filled by
                // Configure_SOP(false, value), copied with AddRange right after the call, not from
                // UpdateHeader and UpdatePayload.
                FwMsgCfg errorFrame = new FwMsgCfg(false, false, SOP_TYPE.SOP_P, true);
                objTester.Configure_SOP(false, value);
                errorFrame.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                grp.msgList.Add(errorFrame);

                // Sequence so far: leading BIST, one error frame, then ten ideal frames; with the
                // five error values below, each followed by ten ideal frames, the group holds 67
                // messages, 60 of them ideal SOP' frames, the figure the validator checks.
                for (int i = 0; i < 10; i++)
                {
                    grp.msgList.Add(idealFrame);
                }

                //Send more frames with an invalid CRC
                long[] lsErrorValue = new long[] { 548934, 549058, 802897, 803586, 811074 };
                for (int j = 0; j < lsErrorValue.Length; j++)
                {
                    // A fresh FwMsgCfg per error value is needed because the buffer content is
                    // appended into its MsgHdrPld.
                    errorFrame = new FwMsgCfg(false, false, SOP_TYPE.SOP_P, true);
                    objTester.Configure_SOP(false, lsErrorValue[j]);
                    errorFrame.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    grp.msgList.Add(errorFrame);

                    for (int i = 0; i < 10; i++)
                    {
                        grp.msgList.Add(idealFrame);
                    }
                }

                objTester.IsTesterCommEn = true;
                // Sending starts only after comm is re-enabled: the group is loaded into the TX
                // buffer, the 10s-wait configuration is applied, and the method waits the group's
                // computed Tx/Rx time before checking the message count.
                objTester.ConfigGroupMsgs(grp, FwMsgGroupCategory.TX_BUFFER);
                objTester.SetControllerConfiguration(ControllerConfigEnum.CONFIG_TX_BUFFER_10s_WAIT);
                objTstrComm.WaitFor(grp.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(2, iExpPktCnt: 200);

            }
            catch (Exception ex)
            {
                // On failure comm is restored and null is returned.
                objTester.IsTesterCommEn = true;
                grp = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->"
                       + "Config_PHY_TestE10() " + ex);
            }

            objTester.IsTesterCommEn = true;
            return grp;
        }

        /// <summary>
        /// Method to validate TD_PD_PHY_E12_Invalid_SOP_P_Framing
        /// </summary>
        public void Validate_TD_PD_PHY_E12_Invalid_SOP_P_Framing(PDTestResult testObj, int iPrevInd,
             SOP_TYPE soptype)
        {
            try
            {
                List<PDMessage> lsMessage = objTstrComm.m_StrmSrv.GetCCLineMsg;

                //Look for BIST with proper start of packet
                SOP_TYPE nIdealSOP = SOP_TYPE.SOP;
                // The leading BIST is expected with SOP for port DUTs and SOP' for cable DUTs,
                // matching how Config_PHY_TestE12 framed it.
                if (UUTtype == USBPDDeviceType.CableDevice)
                    nIdealSOP = SOP_TYPE.SOP_P;

                ValidateMsgSeq tempObj = new ValidateMsgSeq(MsgType.BIST, true, 0, nIdealSOP, 0);
                PDMessage ReqObj = objHelperclass.GetPDMsgFromList(lsMessage, tempObj, iPrevInd, false);

                if (ReqObj != null)
                {
                    testObj.MapPacketDetails(ReqObj, testObj);
                    iPrevInd = ReqObj.MsgInd;

                    // GoodCRC is checked with the caller's soptype; a miss gives a Warning and
                    // skips the count.
                    PDMessage goodcrc = objHelperclass.VerifyGoodCRCresponse(testObj, objTstrComm.m_StrmSrv.GetCCLineMsg,
                        MsgType.BIST, soptype, 0, true, true, iPrevInd);
                    if (goodcrc != null)
                    {
                        testObj.MapPacketDetails(goodcrc, testObj);
                        iPrevInd = goodcrc.MsgInd;

                        //Count the BIST packets received after the GoodCRC
                        iPrevInd++;
                        // Counting starts one past the GoodCRC index and covers every BIST to the
                        // end of the capture, whatever its SOP type.
                        int iBISTcnt = 0;
                        for (int iCnt = iPrevInd; iCnt < lsMessage.Count; iCnt++)
                        {
                            if (lsMessage[iCnt].msgType == MsgType.BIST)
                            {
                                testObj.MapPacketDetails(lsMessage[iCnt], testObj);
                                iBISTcnt++;
                            }
                        }

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, $"#BIST count validation change - {testObj.TestName} - BIST:{iBISTcnt}");

                        int count = 60;

                        // Example: with m_IBISTPktTolerance at 3 the threshold is 57, so 57 or
                        // more BIST frames pass and 56 fails.
                        if (iBISTcnt >= (count - m_IBISTPktTolerance))
                        {
                            testObj.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.Fail);
                            testObj.UpdateTestDesc("Number of BIST packets with SOP flip is less than 60", -1);
                        }

                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Warning);
                        testObj.UpdateTestDesc("DUT failed to send GoodCRC for BIST with SOP'", -1);
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Tester failed to send BIST with SOP'", -1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged and leave testObj's result as last set.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->"
                  + "Validate_TD_PD_PHY_E12_Invalid_SOP_P_Framing() " + ex);
            }
        }

        /// <summary>
        /// Test ID: TD.PD.PHY.E12: Invalid_SOP_P_Framing
        /// Test Objective: This test validates DUT's response for invalid SOP' messages sent by tester
        /// </summary>
        public bool TD_PD_PHY_E12_Invalid_SOP_P_Framing(TestCaseDetails testObj)
        {
            bool bReturn = false;
            SOP_TYPE soptype = SOP_TYPE.SOP_P;
            ReturnStatus contract = null;

            int imsgListCount = 0, PDCVoltage = iPDCDelay;
            PDTestResult resObj = null, resObj2 = null;

            try
            {
                resObj = new PDTestResult(testObj.DisplayName + "_UFP", 1);
                // resObj2 is filled only in the DRD second run.
                resObj2 = new PDTestResult(testObj.DisplayName + "_DFP", 1);
              
                if (UUTtype != USBPDDeviceType.CableDevice)
                {
                    soptype = SOP_TYPE.SOP;

                    ControllerConfigEnum Portpartner = ControllerConfigEnum.CONFIG_FRS_SINK;
                    if ((UUTtype == USBPDDeviceType.DRP) || (UUTtype == USBPDDeviceType.DFP) ||
                        (UUTtype == USBPDDeviceType.DRD))
                        Portpartner = ControllerConfigEnum.CONFIG_FRS_SRC;

                    contract = objTstrComm.SimulatePDContract(Portpartner, m_RpValue, null, new Configure_PDC(MsgType.BIST), testObj.DisplayName, false,
                                null, true, PDCVoltage, 10);

                    if (contract.Status)
                    {

                        // The capture length before Config_PHY_TestE12 becomes the validation
                        // start index, so only traffic from this run is examined.
                        imsgListCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                        // The returned FwMsgGrp is not kept; validation relies only on the
                        // captured list.
                        Config_PHY_TestE12(soptype);
                        Validate_TD_PD_PHY_E12_Invalid_SOP_P_Framing(resObj, imsgListCount, soptype);

                        objTester.IsTesterCommEn = true;
                        objTester.Configure_SOP(true, 0);
                        testObj.TestResultObject.AddTest(resObj);

                        if (UUTtype == USBPDDeviceType.DRD)
                        {
                            Portpartner = ControllerConfigEnum.CONFIG_FRS_SINK;
                            // For DRD a second contract is made with the sink partner
                            // configuration; its outcome goes to resObj2, which is added whether
                            // or not the contract succeeded.
                            contract = objTstrComm.SimulatePDContract(Portpartner, m_RpValue, null, new Configure_PDC(MsgType.BIST), testObj.DisplayName, false,
                                 null, false, PDCVoltage, 10);                            

                            if (contract.Status)
                            {

                                imsgListCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                                Config_PHY_TestE12(soptype);

                                Validate_TD_PD_PHY_E12_Invalid_SOP_P_Framing(resObj2, imsgListCount, soptype);
                            }
                            else
                            {
                                resObj2.UpdateTestResult(contract.PDCtestRes);
                                resObj2.UpdateTestDesc(contract.GetError(), -1);
                            }

                            testObj.TestResultObject.AddTest(resObj2);
                        }
                    }
                    else
                    {
                        resObj.UpdateTestResult(contract.PDCtestRes);
                        resObj.UpdateTestDesc(contract.GetError(), -1);
                        testObj.TestResultObject.AddTest(resObj);
                    }
                }
                else
                {
                    /*cable device*/
                    objTester.PrepareCableTesterMode(m_dVConn,false, true, true);

                    /*Start PD service and ADC service*/
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable);

                    Config_Cable_PreRequisites();

                    /*Contract taken care by Start Service*/
                    contract = new ReturnStatus(true);
                    contract.Status = true;

                    soptype = SOP_TYPE.SOP_P;
                    // The count is read before sending so that validation begins at this run's
                    // frames.
                    imsgListCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    Config_PHY_TestE12(soptype);
                    // The cable run writes into testObj.TestResultObject directly rather than into
                    // resObj.
                    Validate_TD_PD_PHY_E12_Invalid_SOP_P_Framing(testObj.TestResultObject, imsgListCount, soptype);
                }
            }
            catch (Exception ex)
            {
                bReturn = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->"
                         + "TD_PD_PHY_E10_Invalid_SOP_Framing() " + ex);
            }

            // Runs on both the normal and the exception path: service stopped, then SOP
            // configuration restored.
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);

            objTester.Configure_SOP(true, 0);
            return bReturn;
        }

        /// <summary>
        /// Method to configure controller for TD_PD_PHY_E13_Valid_SOP_PP_Framing
        /// </summary>
        public FwMsgGrp Config_PHY_TestE13(SOP_TYPE soptype, out int imsgListCount)
        {
            // Comm is disabled before the try; every exit path below turns it back on.
            objTester.IsTesterCommEn = false;
            FwMsgGrp grp = null;
            List<uint> BISTHeader;
            imsgListCount = 0;
            try
            {
                grp = new FwMsgGrp();
                grp.cfgType = FwMsgCfgType.SOP_CFG;
                // Phase one: one BIST framed with soptype, then ten SOP'' frames, sent and waited
                // on before the capture length is read.
                FwMsgCfg fwMsg = new FwMsgCfg(false, false, soptype, false);

                BISTHeader = new List<uint>() { 0x80000000, 0x00000002, 0x00000003, 0x00000004, 0x00000005, 0x00000006, 0x00000007 };
                fwMsg.UpdateHeader(MsgType.BIST, m_iSpecRev, BISTHeader.Count, false);
                fwMsg.UpdatePayload(BISTHeader);
                grp.msgList.Add(fwMsg);

                FwMsgCfg idealFrame = new FwMsgCfg(false, false, SOP_TYPE.SOP_PP, false);
                idealFrame.UpdateHeader(MsgType.BIST, m_iSpecRev, BISTHeader.Count, false);
                idealFrame.UpdatePayload(BISTHeader);

                for (int i = 0; i < 10; i++)
                    grp.msgList.Add(idealFrame);

                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(grp, FwMsgGroupCategory.TX_BUFFER);
                objTester.SetControllerConfiguration(ControllerConfigEnum.CONFIG_TX_BUFFER_10s_WAIT);
                objTstrComm.WaitFor(grp.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(3, iExpPktCnt: 200);

                // imsgListCount marks the end of the capture after phase one;
                // Validate_TD_PD_PHY_E13_Valid_SOP_PP_Framing searches only that prefix for the
                // ten SOP'' frames.
                imsgListCount = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;

                /*inducing errors*/
                objTester.IsTesterCommEn = false;
                // Phase two is a new group of corrupted SOP'' frames, so the ideal frames sent
                // with it fall after imsgListCount and outside the validated range.
                grp = new FwMsgGrp();
                grp.cfgType = FwMsgCfgType.SOP_CFG;

                /*Update the in-valid value only 20 bits*/
                long iValue = 0x360D8;
                int iBitPos = 0;
                FwMsgCfg errorFrame = null;
                for (int i = 0; i < 20; i++)
                {
                    // Each pass flips one bit of iValue, covering bit positions 0 through 19: i at
                    // 0 XORs with 1, at 3 with 8, at 19 with 0x80000.
                    long iTemp = iValue ^ (1 << iBitPos);

                    errorFrame = new FwMsgCfg(false, false, SOP_TYPE.SOP_PP, true);
                    objTester.Configure_SOP(false, iTemp);
                    errorFrame.MsgHdrPld.AddRange(objTester.m_databuffer_PDC);
                    // Each error frame is followed by the same ten ideal frames, giving 20 × 11 =
                    // 220 messages in the group.
                    grp.msgList.Add(errorFrame);

                    for (int j = 0; j < 10; j++)
                        grp.msgList.Add(idealFrame);
                    iBitPos++;
                }

                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(grp, FwMsgGroupCategory.TX_BUFFER);
                objTester.SetControllerConfiguration(ControllerConfigEnum.CONFIG_TX_BUFFER_10s_WAIT);
                objTstrComm.WaitFor(grp.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(3, iExpPktCnt: 200);
            }
            catch (Exception ex)
            {
                // On failure grp becomes null and the out count keeps its last value, 0 if phase
                // one did not reach the count read.
                objTester.IsTesterCommEn = true;
                grp = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->"
                  + "Config_PHY_TestE9() " + ex);
            }
            objTester.IsTesterCommEn = true;
            return grp;
        }


        /// <summary>
        /// Method to validate TD_PD_PHY_E13_Valid_SOP_PP_Framing
        /// </summary>
        public void Validate_TD_PD_PHY_E13_Valid_SOP_PP_Framing(PDTestResult testObj, int iPrevInd,
              SOP_TYPE soptype, int iMsgListCount)
        {
            try
            {
                int iBISTcnt = 0;

                List<PDMessage> lsMessage = objTstrComm.m_StrmSrv.GetCCLineMsg;

                // Searches from iPrevInd for the leading BIST with the caller's soptype.
                ValidateMsgSeq tempObj = new ValidateMsgSeq(MsgType.BIST, true, 0, soptype, iPrevInd);
                PDMessage ReqObj = objHelperclass.GetPDMsgFromList(lsMessage, tempObj, iPrevInd, false);

                int goodcrcsop_check = 0;
                bool bsop2 = false;

                if (ReqObj != null)
                {
                    testObj.MapPacketDetails(ReqObj, testObj);
                    iPrevInd = ReqObj.MsgInd;

                    // This GoodCRC overload takes the full capture and the leading BIST's index; a
                    // missing GoodCRC gives a Warning.
                    PDMessage goodcrc = objHelperclass.VerifyGoodCRCresponse(objTstrComm.m_StrmSrv.GetCCLineMsg, MsgType.BIST, iPrevInd, true, out goodcrcsop_check, out bsop2, true);
                    if (goodcrc != null)
                    {
                        testObj.MapPacketDetails(goodcrc, testObj);

                        // SOP'' frames are then sought one after another, starting from the
                        // leading BIST's index.
                        tempObj = new ValidateMsgSeq(MsgType.BIST, true, 0, SOP_TYPE.SOP_PP, iPrevInd);
                        PDMessage ReqObj2 = null;

                        // Only the first iMsgListCount messages are searched; GetRange throws if
                        // the bound exceeds the list length, and the catch only logs it.
                        List<PDMessage> lsMessageTemp = lsMessage.GetRange(0, iMsgListCount);

                        for (int iCntr = 0; iCntr < 10; iCntr++)
                        {
                            ReqObj2 = objHelperclass.GetPDMsgFromList(lsMessageTemp, tempObj, iPrevInd, true);
                            if (ReqObj2 == null)
                            {
                                testObj.UpdateTestResult(TestResult.Fail);
                                testObj.UpdateTestDesc("Tester failed to send BIST with SOP'", -1);
                                break;
                            }
                            testObj.MapPacketDetails(ReqObj2, testObj);

                            // The next search starts one past the frame just found, so each hit is
                            // distinct.
                            iPrevInd = ReqObj2.MsgInd;
                            iPrevInd++;

                            iBISTcnt++;
                        }
                        // iBISTcnt falls short of 10 only through the break above, which has
                        // already set Fail, so no else branch follows.
                        if (iBISTcnt == 10)
                        {
                            testObj.UpdateTestResult(TestResult.Pass);
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.Warning);
                        testObj.UpdateTestDesc("DUT failed to send good CRC for BIST Test Data object with SOP*.", -1);
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.Fail);
                    testObj.UpdateTestDesc("Tester failed to send BIST Test Data object with SOP*.", -1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged and leave testObj's result as last set.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->"
                         + "Validate_TD_PD_PHY_E13_Valid_SOP_PP_Framing() " + ex);
            }
        }
    }
}
