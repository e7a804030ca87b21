/*
 * Runs a robustness check for a SinkPD2 device under test over a captured Port A message stream,
 * once per entry in the supported PD mode table. Each iteration narrows the shared AMS list and
 * packet list to that iteration's start and stop indices and checks four things in order: the
 * initial contract and the UUT's reply to the tester's Get_Source_Cap, the delay from that reply
 * to a UUT Hard Reset, the Source_Cap/Request/Accept/PS_RDY sequence after the reset, and the VBUS
 * level after PS_RDY. Each step passes what it found (a message or an AMS, possibly null) to the
 * next step. Results for each iteration are grouped under one child result. Exceptions are logged
 * and the results built so far are returned.
 */
using AppFrameWork;
using TestCaseHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using NorveVo.AMS_validation;
using SelvaDex;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.Robustness
{
    /// <summary>
    /// TC_4_Verifying_response_of_No_request_and_Stability_check
    /// </summary>
   public class TC_4_Verifying_response_of_No_request_and_Stability_check : RobustnessTestcase
    {
        /// <summary>  
        /// Constructor  
        /// </summary>  
        /// <param name="objTestCaseDetails">test case details instance </param>       
        public TC_4_Verifying_response_of_No_request_and_Stability_check(TestCaseDetails objTestCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objTestCaseDetails, tstrUtil, valHelper)
        {
            
        }
        /// <summary>
        /// PreConfigure function
        /// </summary>
        /// <returns></returns>
        public override bool PreConfigure()
        {
            // Stays false for every DUT type other than SinkPD2, so those runs report failure to
            // configure after being marked not applicable.
            bool blnRes = false;
            try
            {
                // Only a SinkPD2 DUT goes on to the base preconfiguration; every other type is
                // only marked not applicable.
                if (ModuleHelper.DUTType == USBPDDeviceType.SinkPD2)
                {
                    blnRes = base.PreConfigure();
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.TR_NOT_APPLICABLE);
                    ObjTestResults.UpdateTestDesc(string.Format("This test case is not applicable for DUTType - {0} ", ModuleHelper.DUTType.DeclaredName()));
                }
            }
            catch (Exception ex)
            {
                // An exception here is logged and the method returns false, or the base result if
                // that was already assigned.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return blnRes;
        }

        /// <summary>
        /// Configure function
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            bool blnRes = false;
            try
            {
                // All configuration is left to the base class; an exception is logged and reported
                // as false.
                blnRes = base.Configure();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return blnRes;
        }


       

        /// <summary>
        /// Validate function
        /// </summary>
        /// <returns>PDTestResult object</returns>
        public override PDTestResult Validate()
        {
            // The base validation runs first and its return value is not used; this method builds
            // its own result tree.
            base.Validate();
           
            // The top-level result holds one child result per iteration, added at the end of each
            // loop pass.
            PDTestResult retTestRes = new PDTestResult("Response of No request and Stability check", "");
            try
            {
                Dictionary<int, PDModeDetails> dictPDModeIndex = ObjValHelp.m_SupportedPDModes_Details.DictPDModeIndex;
                // The loop counter is used as the iteration index for the range lookups and as
                // pdoIndex for the post-reset check. It is not used as a key into the dictionary,
                // which is only read for its Count.
                for (int i = 0; i < dictPDModeIndex.Count; i++)
                {
                    #region create Iteration test results
                    // Fresh result objects are made for each iteration, so no verdict carries over
                    // from one iteration to the next; the sub-assertion IDs run TC_4#1 to TC_4#5.
                    PDTestResult m_Iteration = new PDTestResult(string.Format("Test Procedure Iteration {0}", i), "");
                    PDTestResult m_SubAssertion1 = new PDTestResult(string.Format("PD contract and {0} Response Verification without Request", MsgType.PD_CTRL_MSG_GET_SRC_CAP.DeclaredName()), "TC_4#1");
                    PDTestResult m_SubAssertion2 = new PDTestResult("Hard Reset Timing Verification", "TC_4#2");
                    PDTestResult m_SubAssertion3 = new PDTestResult("Post-Hard Reset PD Contract Verification", "TC_4#3");
                    PDTestResult m_SubAssertion4 = new PDTestResult("Post-Recovery VBUS Stability Verification", "TC_4#4");
                    PDTestResult m_SubAssertion5 = new PDTestResult("Repetitive Attach/Detach Stability Verification", "TC_4#5");
                    #endregion

                    // Both lists cover the whole capture and are shared by every iteration; only
                    // the start and stop indices computed below limit each iteration to its own
                    // part.
                    List<AtomicMessageSequence> currentList = ObjTstrUtil.StrmServ.GetAMSList_PortA;
                    List<PDMessage> packetListInStream = ObjTstrUtil.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    int stAmsIndex = -1, spAmsIndex = -1;
                    int pdoIndex = 0;
                    int packetLstStIndex, packetLstSpIndex;
                    //get start and stop index for getting uut source caps 
                    ObjValHelp.m_SupportedPDModes_Details.GetAMSStSpInd(i, out stAmsIndex, out spAmsIndex, currentList);
                    //get the pd packet list start and stop index 
                    ObjValHelp.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(i, out packetLstStIndex, out packetLstSpIndex, packetListInStream);

                    // Bundles the message list, the AMS list and their ranges so that every helper
                    // below searches only this iteration's part of the capture.
                    CurrentIterationDetails objCurrentIterationDetail =
                        new CurrentIterationDetails(packetListInStream, packetLstStIndex, packetLstSpIndex, currentList, stAmsIndex, spAmsIndex);
                    #region validate PD Contract check
                    AtomicMessageSequence currentGetSourceCapAMS;
                    ObjValHelp.Validate_UUT_PDC_Check(m_SubAssertion1, objCurrentIterationDetail, out currentGetSourceCapAMS);
                    #endregion

                    #region Get Source Cap message
                    // Returns the message the UUT sent in reply to Get_Source_Cap, or null. It is
                    // the reference point for the Hard Reset timing.
                    PDMessage srcCapMsg = ValidateGetSrcCapMessage(m_Iteration, m_SubAssertion1, objCurrentIterationDetail);
                    #endregion

                    #region Hard Reset message Validations
                    // The Hard Reset AMS found here, or null, is where the post-reset contract
                    // search starts; with null, assertions 3 and 4 are left as created.
                    AtomicMessageSequence HardRstMsgInd = HardResetAfterSrcCapMsg(m_SubAssertion2, objCurrentIterationDetail, srcCapMsg);
                    #endregion

                    #region PD contract initation after Hard Reset
                    // The iteration index i is passed as pdoIndex. Iterations 0 to 15 expect a
                    // Request for the first PDO, and later iterations expect one for the last PDO.
                    Validate_UUT_PDC_Check(m_SubAssertion3,m_SubAssertion4, objCurrentIterationDetail, HardRstMsgInd, i);
                    #endregion

                    // Sub-assertions are attached in a fixed order, 1 to 5, under the iteration
                    // result.
                    ObjValHelp.AddTestResult(m_Iteration, m_SubAssertion1);
                    ObjValHelp.AddTestResult(m_Iteration, m_SubAssertion2);
                    ObjValHelp.AddTestResult(m_Iteration, m_SubAssertion3);
                    ObjValHelp.AddTestResult(m_Iteration, m_SubAssertion4);
                    ObjValHelp.AddTestResult(m_Iteration, m_SubAssertion5);
                    retTestRes.AddTest(m_Iteration);
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining iterations; iterations already added stay in
                // the returned result.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retTestRes;
        }

        /// <summary>
        /// PD contract validation after Hard Reset
        /// </summary>
        /// <param name="retTestRes">PD contract assertion result</param>
        /// <param name="valAssertion4">VBUS stability assertion result</param>
        /// <param name="objCurrentIterationDetail">current ieration details object</param>
        /// <param name="currentAMS">current atomic message sequence object</param>
        /// <param name="pdoIndex">PDO index</param>
        public void Validate_UUT_PDC_Check(PDTestResult retTestRes,PDTestResult valAssertion4, CurrentIterationDetails objCurrentIterationDetail, AtomicMessageSequence currentAMS, int pdoIndex)
        {
            try
            {
                // Set only when a separate Source_Cap AMS has to be searched for; it supplies the
                // packet index in the failure text when that search finds nothing.
                AtomicMessageSequence searchAMS = null;
                // Position within the AMS elements where the Source_Cap sits; the three following
                // positions must hold Request, Accept and PS_RDY.
                int elemIndex = 0;
                // With no Hard Reset AMS, neither result object is updated.
                if (currentAMS == null)
                    return;

                // If the Hard Reset AMS itself holds more than four elements, the whole post-reset
                // exchange is taken from it. The first element whose message is Source_Cap marks
                // the start. For example, with elements [HardReset, Source_Cap, Request, Accept,
                // PS_RDY], elemIndex becomes 1 and elements 2, 3 and 4 are checked next. If no
                // Source_Cap is found, elemIndex stays 0.
                if(currentAMS.m_AMSName ==AMSName.UUT_HR_TX && currentAMS.ExpAMS.AmsElement.Count>4)
                {                   
                    for (int i = 0; i < currentAMS.ExpAMS.AmsElement.Count; i++)
                    {
                        int index = currentAMS.ExpAMS.AmsElement[i].ObtainedPDMsgIndex;
                        PDMessage tmpMsg = objCurrentIterationDetail.msgList[index];
                        if(tmpMsg.msgType==MsgType.PD_DATA_MSG_SRC_CAP)
                        {
                            elemIndex = i;
                            break;
                        }
                    }
                }
                else
                {
                    // Otherwise the next UUT Source_Cap AMS on SOP is searched for, from the Hard
                    // Reset AMS's index up to the iteration's stop index. The Hard Reset AMS is
                    // kept for the failure message.
                    searchAMS = currentAMS;
                    //Get source cap after  completition of hard reset
                    GetDesiredAMS_Param getDesiredAMSParam = new GetDesiredAMS_Param(currentAMS.AmsIndex,
                    objCurrentIterationDetail.iSPAmsList, AMSName.UUT_SRCCAP_TX,  SOP_TYPE.SOP);
                    currentAMS = ObjValHelp.GetDesiredAMS(getDesiredAMSParam);
                }
                if (currentAMS != null)
                {

                    // The elements are read at elemIndex, +1, +2 and +3. An AMS with fewer
                    // elements throws at the first missing position, and the catch at the end logs
                    // it, leaving the results as last updated.
                    int packetIndex = currentAMS.ExpAMS.AmsElement[elemIndex].FirstObtainedPDMsgIndex;
                    PDMessage srcCapPDMessageObj = objCurrentIterationDetail.msgList[packetIndex];
                    if (srcCapPDMessageObj != null && srcCapPDMessageObj.msgType == MsgType.PD_DATA_MSG_SRC_CAP)
                    {
                        // Expected VBUS after the contract; the 5.0 default is replaced from the
                        // chosen PDO below.
                        double vSafe5V = 5.0;
                        double idx = 1;
                        // For pdoIndex below 16, the first PDO is expected, so the Request must
                        // carry object position 1 and the expected voltage is that PDO's fixed
                        // voltage. Otherwise the last PDO is expected. For example, with 4 PDOs
                        // idx is 4. Its voltage is the fixed voltage for a fixed supply or the
                        // APDO maximum for PPS; any other type keeps 5.0.
                        if (pdoIndex < 16)
                        {
                            idx = 1;//the first
                            vSafe5V = srcCapPDMessageObj.PdoList[0].GetPDOElement(PDOEnum.FixSupply_Voltage).DecValue;
                        }
                        else
                        {
                            idx = srcCapPDMessageObj.PdoList.Count;//the last
                            PowerSupplyType pst = (PowerSupplyType)srcCapPDMessageObj.PdoList[srcCapPDMessageObj.PdoList.Count - 1].GetPDOElement(PDOEnum.PowerSupplyType).ParamValue;
                            //Fix supply
                            if (pst == PowerSupplyType.fixedSupply)
                            {
                                vSafe5V = srcCapPDMessageObj.PdoList[srcCapPDMessageObj.PdoList.Count - 1].GetPDOElement(PDOEnum.FixSupply_Voltage).DecValue;
                            }
                            else
                            {
                                ProgrammablePowerSupplyType ppst = (ProgrammablePowerSupplyType)srcCapPDMessageObj.PdoList[srcCapPDMessageObj.PdoList.Count - 1].GetPDOElement(PDOEnum.ProgrammablePowerSupplyType).ParamValue;
                                if (ppst == ProgrammablePowerSupplyType.PPS)
                                    vSafe5V = srcCapPDMessageObj.PdoList[srcCapPDMessageObj.PdoList.Count - 1].GetPDOElement(PDOEnum.APDO_Maximum_Voltage).DecValue;
                            }
                        }

                        // Each step that matches writes PASS again; a later mismatch writes FAIL
                        // or INCOMPLETE to the same result.
                        retTestRes.UpdateTestResult(TestResult.TR_PASS);

                        elemIndex+= 1;
                        packetIndex = currentAMS.ExpAMS.AmsElement[elemIndex].FirstObtainedPDMsgIndex;
                        PDMessage reqPDMessageObj = objCurrentIterationDetail.msgList[packetIndex];
                        if (reqPDMessageObj != null && reqPDMessageObj.msgType == MsgType.PD_CTRL_MSG_REQ)
                        {
                            // The object position is read from the Request's first data object and
                            // compared as a number with idx, the position chosen above.
                            double selObjPos = reqPDMessageObj.PdoList[0].GetPDOElement(PDOEnum.ObjectPosition).DecValue;
                            if (selObjPos == idx)
                            {
                                retTestRes.UpdateTestResult(TestResult.TR_PASS);

                                elemIndex += 1;
                                packetIndex = currentAMS.ExpAMS.AmsElement[elemIndex].FirstObtainedPDMsgIndex;
                                PDMessage AcceptmsgObj = objCurrentIterationDetail.msgList[packetIndex];
                                if (AcceptmsgObj != null && AcceptmsgObj.msgType == MsgType.PD_CTRL_MSG_ACCEPT)
                                {
                                    retTestRes.UpdateTestResult(TestResult.TR_PASS);

                                    elemIndex += 1;
                                    packetIndex = currentAMS.ExpAMS.AmsElement[elemIndex].FirstObtainedPDMsgIndex;
                                    PDMessage psRdyMsgObj = objCurrentIterationDetail.msgList[packetIndex];
                                    if (psRdyMsgObj != null && psRdyMsgObj.msgType == MsgType.PD_CTRL_MSG_PS_RDY)
                                    {
                                        retTestRes.UpdateTestResult(TestResult.TR_PASS);
                                        double vBusValue = 0;
                                        double minVBus = 0;
                                        double maxVBus = 0;
                                        // VBUS is averaged over a window that starts at the end of
                                        // PS_RDY and lasts 0.275 in the capture's time units,
                                        // which the result text reports as 275ms.
                                        vBusValue = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((int)CollectType.VOLTAGE, psRdyMsgObj.dStopTime, 0.275, out minVBus, out maxVBus, true);
                                        // The accepted band is 95% to 110% of the expected
                                        // voltage, both ends included. For example, 5.0 V accepts
                                        // 4.75 V to 5.5 V, and a 9.0 V PDO accepts 8.55 V to 9.9
                                        // V.
                                        double vSafeMax5V = 1.1 * vSafe5V;
                                        double vSafeMin5V = 0.95 * vSafe5V;

                                        if ((vBusValue >= vSafeMin5V) && (vBusValue <= vSafeMax5V))
                                        {
                                            valAssertion4.UpdateTestResult(TestResult.TR_PASS);
                                            valAssertion4.UpdateTestDesc(string.Format("VBUS voltage {0}V is within vSafe range for 275ms", vBusValue));
                                        }
                                        else
                                        {
                                            valAssertion4.UpdateTestResult(TestResult.TR_FAIL);
                                            valAssertion4.UpdateTestDesc(string.Format("VBUS voltage {0}V is NOT within vSafe range for 275ms", vBusValue));
                                        }

                                        // The description names the AMS that carried the contract,
                                        // either the Hard Reset AMS or the Source_Cap AMS found
                                        // after it.
                                        retTestRes.UpdateTestDesc(string.Format("PD contract establishment after {0}", currentAMS.m_AMSName.DeclaredName()));
                                    }
                                    else
                                    {
                                        // The packet index reported is that of the Accept, the
                                        // last message that matched, because the expected PS_RDY
                                        // slot did not hold one.
                                        retTestRes.UpdateTestResult(TestResult.TR_FAIL);
                                        retTestRes.UpdateTestDesc(string.Format("UUT failed to send {0} mesaage at packet index {1}",
                                         MsgType.PD_CTRL_MSG_PS_RDY.DeclaredName(), AcceptmsgObj.ActualGlobalIndex));
                                        retTestRes.MapPacketDetails(AcceptmsgObj);
                                    }
                                }
                                else
                                {
                                    // A missing Accept is the UUT's fault, so it is a FAIL,
                                    // reported at the Request's packet index.
                                    retTestRes.UpdateTestResult(TestResult.TR_FAIL);
                                    retTestRes.UpdateTestDesc(string.Format("UUT failed to send {0} mesaage at packet index {1}",
                                         MsgType.PD_CTRL_MSG_ACCEPT.DeclaredName(), reqPDMessageObj.ActualGlobalIndex));
                                    retTestRes.MapPacketDetails(reqPDMessageObj);
                                }
                            }
                            else
                            {
                                // A Request for the wrong object position is on the tester's side,
                                // so the contract check is marked incomplete rather than failed.
                                retTestRes.UpdateTestResult(TestResult.TR_INCOMPLETE);
                                retTestRes.MapPacketDetails(srcCapPDMessageObj);
                                if (pdoIndex < 16)
                                {
                                    retTestRes.UpdateTestDesc(string.Format("Tester failed to send {0} mesaage with PDO#1 at packet index {1}",
                                     MsgType.PD_CTRL_MSG_REQ.DeclaredName(), srcCapPDMessageObj.ActualGlobalIndex));
                                }
                                else
                                {
                                    retTestRes.UpdateTestDesc(string.Format("Tester failed to send {0} mesaage with highest PDO at packet index {1}",
                                     MsgType.PD_CTRL_MSG_REQ.DeclaredName(), srcCapPDMessageObj.ActualGlobalIndex));
                                }
                            }
                        }
                        else
                        {
                            // With no Request after the Source_Cap, the exchange cannot be judged,
                            // so the result is incomplete.
                            retTestRes.UpdateTestResult(TestResult.TR_INCOMPLETE);
                            retTestRes.UpdateTestDesc(string.Format("Tester failed to send {0} mesaage at packet index{1}",
                             MsgType.PD_CTRL_MSG_REQ.DeclaredName(), srcCapPDMessageObj.ActualGlobalIndex));
                            retTestRes.MapPacketDetails(srcCapPDMessageObj);
                        }
                    }
                    else
                    {
                        // The slot that should hold the Source_Cap holds another message type, or
                        // none, so the UUT did not advertise its capabilities.
                        retTestRes.UpdateTestResult(TestResult.TR_FAIL);
                        retTestRes.UpdateTestDesc(string.Format("UUT failed to send {0} mesaage.",
                         MsgType.PD_DATA_MSG_SRC_CAP.DeclaredName()));
                    }
                }
                else
                {
                    // No Source_Cap AMS was found after the Hard Reset; the Hard Reset AMS's stop
                    // index is reported.
                    retTestRes.UpdateTestResult(TestResult.TR_FAIL);
                    retTestRes.UpdateTestDesc(string.Format("UUT failed to intiate PD contract after HardReset at packet index {0}",searchAMS.GlobalSpIndex));
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Hard ResetTiming validation function
        /// </summary>
        /// <param name="valHR">Hard reset assertion result</param>
        /// <param name="objCurrentIterationDetail">current ieration details object</param>
        /// <param name="srcCapMsg">source cap</param>
        public AtomicMessageSequence HardResetAfterSrcCapMsg(PDTestResult valHR, CurrentIterationDetails objCurrentIterationDetail, PDMessage srcCapMsg)
        {
            // Returned whatever the verdict. It is null when no Hard Reset AMS exists in the
            // iteration's range.
            AtomicMessageSequence hardRstElem = null;
            try
            {
                //get the hard reset packet
                GetDesiredAMS_Param getDesiredAMSParam = new GetDesiredAMS_Param(objCurrentIterationDetail.iStAmsList,
                      objCurrentIterationDetail.iSPAmsList, AMSName.UUT_HR_TX, SOP_TYPE.HardReset);
                // Searches the whole iteration window for a UUT Hard Reset AMS sent as Hard Reset
                // signaling, not as an SOP message.
                hardRstElem = m_ObjPD2Helper.GetDesiredAMS(getDesiredAMSParam);
                if (hardRstElem != null)
                {
                    // The first element of the Hard Reset AMS is taken as the Hard Reset signal
                    // itself.
                    PDMessage HardRstMsgInd = objCurrentIterationDetail.msgList[hardRstElem.ExpAMS.AmsElement[0].ObtainedPDMsgIndex];
                    // A null srcCapMsg, for example when the Get_Source_Cap step found no reply,
                    // fails this check even if a Hard Reset is present.
                    if (HardRstMsgInd != null && HardRstMsgInd.msgType == MsgType.HRESET && srcCapMsg != null)
                    {
                        // The gap runs from the end of the UUT's Source_Cap to the start of the
                        // Hard Reset and must lie strictly between 0.027 and 0.055, reported as
                        // 27ms to 55ms. For example, a stop at 1.000 and a start at 1.040 gives
                        // 0.040, which passes; exactly 0.027 fails.
                        double val = HardRstMsgInd.dStartTime - srcCapMsg.dStopTime;
                        if (val > 0.027 && val < 0.055)
                        {
                            valHR.UpdateTestResult(TestResult.TR_PASS);
                            valHR.UpdateTestDesc(string.Format("UUT initiated Hard Reset message within 27ms to 55ms at packet index {0}",
                             HardRstMsgInd.ActualGlobalIndex));
                            valHR.MapPacketDetails(HardRstMsgInd);
                        }
                        else
                        {
                            valHR.UpdateTestResult(TestResult.TR_FAIL);
                            valHR.UpdateTestDesc(string.Format("UUT failed to initiate Hard Reset message within 27ms to 55ms at packet index {0}",
                             HardRstMsgInd.ActualGlobalIndex));
                            valHR.MapPacketDetails(HardRstMsgInd);
                        }
                    }
                    else
                    {
                        valHR.UpdateTestResult(TestResult.TR_FAIL);
                        valHR.UpdateTestDesc("UUT failed to initiate Hard Reset message");
                    }
                }
                else
                {
                    valHR.UpdateTestResult(TestResult.TR_FAIL);
                    valHR.UpdateTestDesc("UUT failed to initiate Hard Reset message");
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return hardRstElem;
        }
        #region Helper functions
        /// <summary>
        /// function to validate get source caps message
        /// </summary>
        /// <param name="valTestResult">Test case result object</param>
        /// <param name="valassertion1">validation assertion objcect to update current st</param>
        /// <param name="objCurrentIterationDetail">current iteration details object</param>       
        private PDMessage ValidateGetSrcCapMessage(PDTestResult valTestResult, PDTestResult valassertion1, CurrentIterationDetails objCurrentIterationDetail)
        {
            // Holds the message in the AMS's second element whenever one is found, even if it is
            // not a Source_Cap; that message is what the Hard Reset timing is measured from.
            PDMessage uutPDMsg = null;
            try
            {
                // Only one AMS of the tester's Get_Source_Cap type is looked for within the
                // iteration.
                int lookupAMScount = 1;
                int matchedAMSIndex;
                int firstpdMessageindexInPackets;
                AtomicMessageSequence srchAms = m_ObjPD2Helper.FindAMSForCheckID(valTestResult, lookupAMScount, objCurrentIterationDetail, out matchedAMSIndex, out firstpdMessageindexInPackets, AMSName.PORTA_TX_GET_SRCCAP);
                // Both a found AMS and a matching name are required; otherwise the tester is
                // judged not to have sent Get_Source_Cap.
                if (srchAms != null && srchAms.m_AMSName == AMSName.PORTA_TX_GET_SRCCAP)
                {

                    //the first ele obtain index is the uut source cap message index
                    int firstPDMindex = srchAms.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    // The first element's message is only used to give a packet index when the
                    // second element's message is missing.
                    PDMessage UUtsourcecap = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(firstPDMindex);
                    // Expected layout: element 0 is the UUT's earlier Source_Cap, element 1 is the
                    // UUT's reply to Get_Source_Cap, and element 2, if present, is the tester's
                    // next message.
                    if (srchAms.ExpAMS.AmsElement.Count > 1)
                    {
                        //the second is the uut response for tester-send-get-sourcecap
                        int secondPDMindex = srchAms.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                        uutPDMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(secondPDMindex);
                        if (uutPDMsg != null)
                        {
                            // A pass requires the reply to be a Source_Cap that the UUT sent, not
                            // one the tester sent.
                            if (uutPDMsg.msgType == MsgType.PD_DATA_MSG_SRC_CAP && (!uutPDMsg.IsTesterMsg))
                            {
                                valassertion1.UpdateTestResult(TestResult.TR_PASS);
                                if (srchAms.ExpAMS.AmsElement.Count > 2)
                                {
                                    //the third is the resp message sent from tester
                                    int thirdPDMindex = srchAms.ExpAMS.AmsElement[2].ObtainedPDMsgIndex;
                                    PDMessage testmsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.GetMessageFromTotallist(thirdPDMindex);
                                    if (testmsg != null)
                                    {
                                        // A tester Request after the reply breaks the "no request"
                                        // condition this test depends on, so the result is
                                        // incomplete. If a third message exists but is not a
                                        // tester Request, the PASS set above stands without a
                                        // description.
                                        if (testmsg.msgType == MsgType.PD_CTRL_MSG_REQ && testmsg.IsTesterMsg)
                                        {
                                            valassertion1.UpdateTestResult(TestResult.TR_INCOMPLETE);
                                            valassertion1.UpdateTestDesc(string.Format("Tester sent {0} message for UUT's {1} message at packet index {2}",
                                           MsgType.PD_CTRL_MSG_REQ.DeclaredName(), MsgType.PD_DATA_MSG_SRC_CAP.DeclaredName(), testmsg.ActualGlobalIndex));
                                            valassertion1.MapPacketDetails(testmsg);
                                        }
                                    }
                                    else
                                    {
                                        // A third element without a message counts as the tester
                                        // not sending a Request, so the check passes.
                                        valassertion1.UpdateTestResult(TestResult.TR_PASS);
                                        valassertion1.UpdateTestDesc(string.Format("After receiving {0} for tester's {1} message, tester did not initiate request message at packet index {2}",
                                       MsgType.PD_DATA_MSG_SRC_CAP.DeclaredName(), MsgType.PD_CTRL_MSG_GET_SRC_CAP.DeclaredName(), uutPDMsg.ActualGlobalIndex));
                                        valassertion1.MapPacketDetails(uutPDMsg);
                                    }

                                }
                                else
                                {
                                    // With only two elements there is no follow-up from the
                                    // tester, so the check passes.
                                    valassertion1.UpdateTestResult(TestResult.TR_PASS);
                                    valassertion1.UpdateTestDesc(string.Format("After receiving {0} message, tester did not initiate request message at packet index {1}",
                                   MsgType.PD_DATA_MSG_SRC_CAP.DeclaredName(), uutPDMsg.ActualGlobalIndex));
                                    valassertion1.MapPacketDetails(uutPDMsg);
                                }
                            }
                            else
                            {
                                // The UUT answered Get_Source_Cap with some other message type;
                                // the type it sent is named in the description.
                                valassertion1.UpdateTestDesc(string.Format("UUT responded with {0} message for Tester's {1} messageat packet index {2}",
                              uutPDMsg.msgType.DeclaredName(), MsgType.PD_CTRL_MSG_GET_SRC_CAP.DeclaredName(), uutPDMsg.ActualGlobalIndex));
                                valassertion1.UpdateTestResult(TestResult.TR_FAIL);
                                valassertion1.MapPacketDetails(uutPDMsg);
                            }
                        }
                        else
                        {
                            // The reply slot exists but holds no message; the failure is reported
                            // at the first element's packet index.
                            valassertion1.UpdateTestDesc(string.Format("UUT failed to respond {0} for Tester's {1} message at packet index {2}",
                              MsgType.PD_DATA_MSG_SRC_CAP.DeclaredName(), MsgType.PD_CTRL_MSG_GET_SRC_CAP.DeclaredName(), UUtsourcecap.ActualGlobalIndex));
                            valassertion1.UpdateTestResult(TestResult.TR_FAIL);
                            valassertion1.MapPacketDetails(UUtsourcecap);

                        }
                    }
                    else
                    {
                        valassertion1.UpdateTestDesc(string.Format("UUT failed to respond for Tester's {0} message",
                          MsgType.PD_CTRL_MSG_GET_SRC_CAP.DeclaredName()));
                        valassertion1.UpdateTestResult(TestResult.TR_FAIL);
                    }
                }
                else
                {
                    // Without the tester's Get_Source_Cap the check cannot run, so it is marked
                    // incomplete rather than failed.
                    valassertion1.UpdateTestDesc(string.Format("Tester failed to initiate {0} message",
                       MsgType.PD_CTRL_MSG_GET_SRC_CAP.DeclaredName()));
                    valassertion1.UpdateTestResult(TestResult.TR_INCOMPLETE);
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and whatever uutPDMsg holds at that point is returned.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return uutPDMsg;
        }
        #endregion
    }
}
