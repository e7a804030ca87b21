/*
 * Runs four USB PD structured-VDM negative tests, E10 to E13. In each one the tester sends
 * requests that carry an unexpected SVID, and the code checks how the device under test answers.
 * Each TD_ method calls three steps in order: it brings up the link, pushes a fixed group of VDM
 * messages through a Config_VDM_UFP_ method, and passes the captured CC-line message list to a
 * Validate_ method. A validator finds the tester's request in the capture, then looks for the
 * reply just after it. It turns ACK, NAK, silence or a missing GoodCRC into PASS, FAIL, WARN or
 * ERROR on the shared PDTestResult.
 */
using System;
using System.Collections.Generic;

using AppFrameWork;
using System.Windows.Forms;
using BeltaRex;
using System.Windows;
using System.Windows.Diagnostics;
using System.Windows.Controls;
using System.Net.Http;
using Flir.Atlas.Image;
using Flir.Atlas.Image.Palettes;
using Flir.Atlas.Live;
using System.IO.Ports;
using Flir.Atlas.Live.Device;
using System.Xml.Serialization;
using Microsoft.Win32;





using System.Runtime.Serialization.Formatters.Binary;

using Brivatra.Core.FilesManager;
using System.Management;
using Newtonsoft.Json;
using DPAuxDecoder;
using System.IO.Ports;
using SelvaDex;
using System.Security.Principal;

using Brivatra.Core.FilesManager;
using System.IO.Compression;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class DeterministicTestEngine
    {
        /// <summary>
        /// Grades E10. It finds the tester's Discover Identity request for the given SOP type and
        /// reads the reply that follows it. An ACK fails the test, and a NAK passes only if its
        /// SVID field, masked to 16 bits, is 0xEEEE. When no reply is found, errorRes decides: -1
        /// fails with the GoodCRC text and any other value passes, so no reply at all counts as a
        /// pass. This method does not read iPrevInd. Exceptions are only logged, so the result
        /// keeps whatever state it had when the throw happened.
        /// </summary>
        public void Validate_TD_PD_VDMU_E10_Incorrect_SVID_Discover_Identity(PDTestResult testObj, int iPrevInd, SOP_TYPE sopType)
        {
            try
            {
                List<PDMessage> lstCCLinePdMsg = objTstrComm.m_StrmSrv.GetCCLineMsg;
                // Describes the message to look for: a Discover Identity request (REQ) on sopType.
                // The same descriptor is reused below for the response search.
                ValidateMsgSeq objVDMSeqDiId = new ValidateMsgSeq(VDM_CMD.DiscoverIdentity, VDM_CMD_Type.REQ, true, 0, sopType);
                PDMessage requestMsg = objHelperclass.Get_VDM_Message(lstCCLinePdMsg, objVDMSeqDiId, sopType);
                int errorRes = 0;
                if (requestMsg != null)
                {
                    testObj.MapPacketDetails(requestMsg, testObj, IsSOP: false);
                    // The search starts at MsgInd + 1, the entry right after the request. errorRes
                    // comes back as an out value, and -1 is the value the else branch below treats
                    // as a missing GoodCRC.
                    PDMessage responseMsg = objHelperclass.GetPDMsgResponseFromList(lstCCLinePdMsg, requestMsg.MsgInd + 1, objVDMSeqDiId, out errorRes);
                    if (responseMsg != null)
                    {
                        testObj.MapPacketDetails(responseMsg, testObj, IsSOP: false);
                        // A reply whose command is not Discover Identity, or whose type is neither
                        // ACK nor NAK, matches neither branch and leaves the result unchanged.
                        if ((responseMsg.vdmCmd == VDM_CMD.DiscoverIdentity) && (responseMsg.vdmCmdType == VDM_CMD_Type.ACK))
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("DUT responded with ACK for Discover Id");
                        }
                        else if ((responseMsg.vdmCmd == VDM_CMD.DiscoverIdentity) && (responseMsg.vdmCmdType == VDM_CMD_Type.NAK))
                        {
                            PDOElement objPDOSvids = responseMsg.PdoList[0].GetPDOElement(PDOEnum.DP_SVID_0);                            
                            // Only the low 16 bits of the SVID element are compared. For example,
                            // a ParamValue of 0x0001EEEE masks to 0xEEEE and passes.
                            uint svids = ((objPDOSvids.ParamValue) &0xFFFF);
                            if(svids == 0xEEEE)
                                testObj.UpdateTestResult(TestResult.PASS);
                            else
                            {
                                testObj.UpdateTestResult(TestResult.FAIL);
                                // svids.ToString() prints in decimal, so a reply of 0xEEEE would
                                // read as 61166 in this text. Any other value is shown in the same
                                // decimal form.
                                testObj.UpdateTestDesc("DUT replied with SVID : "+svids.ToString()+". Expected : 0xEEEE");
                            }

                        }
                    }
                    else
                    {
                        if (errorRes == -1)
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("DUT didn't respond with GoodCRC for Discover Id initiator");
                        }
                        
                        else testObj.UpdateTestResult(TestResult.PASS);

                    }

                }
                else
                {
                    // ERROR rather than FAIL is used here because no request was found in the
                    // capture, so the device was never exercised. The description puts the failure
                    // on the tester side.
                    testObj.UpdateTestResult(TestResult.ERROR);
                    testObj.UpdateTestDesc("Tester failed to initiate Discover ID");

                }
               
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Validate_TD_PD_VDMU_E10_Incorrect_SVID_Discover_Identity() " + ex, DebLogIdentifier.Internal);
            }
        }
        /// <summary>
        /// Entry point for E10. Ordinary devices run on SOP with a simulated PD contract. A
        /// Cable_E_Marker runs on SOP1, where cable tester mode is set up and the status is forced
        /// to true. Only a true status leads to recording the capture length, sending the E10
        /// messages and validating. Otherwise the contract's result and error text are copied into
        /// the test result. Stop_Service sits after the try/catch, so the stream service is stopped
        /// even after an exception. The outcome is carried by testObj.TestResultObject.
        /// </summary>
        public bool TD_PD_VDMU_E10_Incorrect_SVID_Discover_Identity(TestCaseDetails testObj)
        {
            bool res = false;
            SOP_TYPE sopType = SOP_TYPE.getInvalid;
            try
            {
                ReturnStatus rtnStatus = null;
                int cmdRetry = 1;
                int iPrevInd = iPDCDelay;
                List<LSADC_Channel> lstchList = new List<LSADC_Channel>();
                // Every device type other than Cable_E_Marker takes the contract path.
                if (!(UUTtype == USBPDDeviceType.Cable_E_Marker))
                {
                    sopType = SOP_TYPE.SOP;
                    // Negotiates a PD contract on tester configuration PDC1_TSTR1, using the
                    // current Rp value and a Configure_PDC that covers all message types. The
                    // Status of the returned ReturnStatus decides whether the test goes on.
                    rtnStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.PDC1_TSTR1, m_RpValue, null, new Configure_PDC(MsgType.AllMessages), testObj.DisplayName, false, lstchList, true,cmdRetry,10,false,false,true,false,false,true,true);
                }
                else
                {
                    sopType = SOP_TYPE.SOP1;
                    objTester.PrepareCableTesterMode(m_dVConn);
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable);
                    Config_Cable_PreRequisites();
                    // The cable path has no contract to check, so its status is set by hand.
                    // Validation therefore runs unless one of the setup calls above throws.
                    rtnStatus = new ReturnStatus(true);
                    rtnStatus.Status = true;
                }
                if (rtnStatus.Status)
                {
                    // Taken just before the stimulus is sent, this count marks where the test's
                    // own traffic starts in the capture.
                    iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    Config_VDM_UFP_E10(sopType);
                    Validate_TD_PD_VDMU_E10_Incorrect_SVID_Discover_Identity(testObj.TestResultObject, iPrevInd, sopType);
                }
                else
                {
                    // The contract's own result code is copied rather than a fixed FAIL, so a
                    // setup problem keeps the classification that SimulatePDContract chose.
                    testObj.TestResultObject.UpdateTestResult(rtnStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(rtnStatus.GetError());

                }
            }
            catch (Exception ex)
            {
                res = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_VDMU_E10_Incorrect_SVID_Discover_Identity() " + ex, DebLogIdentifier.Internal);
            }
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
            
            return res;
        }

        /// <summary>
        /// Builds and sends the E11 stimulus: one fixed message with header 0x104F whose payload's
        /// upper 16 bits are 0xEEEE, the same SVID the E11 validator expects back in the NAK. The
        /// group is configured on the tester and the controller is switched to PDC1_TSTR1_GroupMsg.
        /// The method then waits the group's total transmit/receive time and calls
        /// VerifyChangeInMsgCount(1, 20). On an exception it restores the comm flag and returns an
        /// empty group. The TD_ callers here discard the returned group.
        /// </summary>
        public FwMsgGrp Config_VDM_UFP_E11(SOP_TYPE soptype)
        {
            FwMsgGrp controllerMsgGroup = new FwMsgGrp();
            try
            {

                // Tester communication is off while the group is built and is switched back on
                // just before the group is pushed. The catch also sets it back to true, so an
                // exception cannot leave it off.
                objTester.IsTesterCommEn = false;
                controllerMsgGroup.cfgType = FwMsgCfgType.Fixed;
                // The message is built for the caller's SOP type, so the same config serves both
                // device runs on SOP and cable runs on SOP1.
                FwMsgCfg msgDiD = new FwMsgCfg(txEn: true, true, soptype);
                msgDiD.UpdateHeader(0x104F, 1, 1, false);
                msgDiD.UpdatePayload(new List<uint> { 0xEEEE8002 });
                controllerMsgGroup.msgList.Add(msgDiD);
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(controllerMsgGroup);
                objTester.SetControllerConfiguration(ControllerConfigEnum.PDC1_TSTR1_GroupMsg);
                // Waiting the group's computed TxRx time before returning gives the device's reply
                // time to reach the CC-line capture that the validator reads next.
                objTstrComm.WaitFor(controllerMsgGroup.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(1, 20);
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                controllerMsgGroup = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Config_VDM_UFP_E10_E14() " + ex, DebLogIdentifier.Internal);
            }
            return controllerMsgGroup;
        }

        /// <summary>
        /// Grades E11 the same way as E10, but for Discover SVIDs. It finds the tester's Discover
        /// SVIDs request, then its reply. An ACK fails, and a NAK passes only with 0xEEEE in the
        /// low 16 bits of the SVID field. No reply passes unless errorRes is -1.
        /// </summary>
        public void Validate_TD_PD_VDMU_E11_Incorrect_SVID_Discover_SVIDs(PDTestResult testObj, int iPrevInd, SOP_TYPE sopType)
        {
            try
            {
                VDM_CMD vdmType = VDM_CMD.DiscoverSVIDs;
                List<PDMessage> lstCCLinePdMsg = objTstrComm.m_StrmSrv.GetCCLineMsg;
                ValidateMsgSeq objVDMSeqDiId = new ValidateMsgSeq(vdmType, VDM_CMD_Type.REQ, true, 0, sopType);
                PDMessage requestMsg = objHelperclass.Get_VDM_Message(lstCCLinePdMsg, objVDMSeqDiId, sopType);
               
                int errorRes = 0;
                if (requestMsg != null)
                {
                    testObj.MapPacketDetails(requestMsg, testObj, IsSOP: false);
                    PDMessage responseMsg = objHelperclass.GetPDMsgResponseFromList(lstCCLinePdMsg, requestMsg.MsgInd + 1, objVDMSeqDiId, out errorRes);
                    if (responseMsg != null)
                    {
                        testObj.MapPacketDetails(responseMsg, testObj, IsSOP: false);
                        // Replies for another command, or of a type other than ACK or NAK, fall
                        // through without changing the result.
                        if ((responseMsg.vdmCmd == vdmType) && (responseMsg.vdmCmdType == VDM_CMD_Type.ACK))
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("DUT responded with NAK for Discover Id");
                        }
                        else if((responseMsg.vdmCmd==vdmType)&&(responseMsg.vdmCmdType==VDM_CMD_Type.NAK))
                        {
                            PDOElement objPDOSvids = responseMsg.PdoList[0].GetPDOElement(PDOEnum.DP_SVID_0);
                            // Same 16-bit mask as in E10, so for example 0x1234EEEE would still
                            // pass.
                            uint svids = ((objPDOSvids.ParamValue) & 0xFFFF);
                            if (svids == 0xEEEE)
                                testObj.UpdateTestResult(TestResult.PASS);
                            else
                            {
                                testObj.UpdateTestResult(TestResult.FAIL);
                                testObj.UpdateTestDesc("DUT replied with SVID : " + svids.ToString() + ". Expected : 0xEEEE");
                            }


                        }
                    }
                    else
                    {
                        // A -1 from the response search is the only case treated as a failed
                        // handshake. Any other value with no reply passes.
                        if (errorRes == -1)
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("DUT didnot respond with goodCRC for VDM");
                        }
                        else
                        { 
                            testObj.UpdateTestResult(TestResult.PASS); 
                        }
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.ERROR);
                    testObj.UpdateTestDesc("Tester failed to initiate Discover ID");

                }
                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Validate_TD_PD_VDMU_E10_Incorrect_SVID_Discover_Identity() " + ex, DebLogIdentifier.Internal);   
            }

        }
        /// <summary>
        /// Entry point for E11. Link setup, capture marking and status handling match E10, but the
        /// stimulus comes from Config_VDM_UFP_E11 and the Discover SVIDs validator grades it.
        /// </summary>
        public bool TD_PD_VDMU_E11_Incorrect_SVID_Discover_SVIDs(TestCaseDetails testObj)
        {
            
            bool res = false;
            SOP_TYPE sopType = SOP_TYPE.getInvalid;
            try
            {
                ReturnStatus rtnStatus = null;
                int cmdRetry = 1;
                int iPrevInd = iPDCDelay;
                List<LSADC_Channel> lstchList = new List<LSADC_Channel>();
                if (!(UUTtype == USBPDDeviceType.Cable_E_Marker))
                {
                    sopType = SOP_TYPE.SOP;
                    rtnStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.PDC1_TSTR1, m_RpValue, null, new Configure_PDC(MsgType.AllMessages), testObj.DisplayName, false, lstchList, true,cmdRetry,10,false,false,true,false,false,true,true);
                }
                else
                {
                    sopType = SOP_TYPE.SOP1;
                    objTester.PrepareCableTesterMode(m_dVConn);
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable);
                    Config_Cable_PreRequisites();
                    rtnStatus = new ReturnStatus(true);
                    rtnStatus.Status = true;
                }
                
                if (rtnStatus.Status)
                {
                    iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    Config_VDM_UFP_E11(sopType);
                    Validate_TD_PD_VDMU_E11_Incorrect_SVID_Discover_SVIDs(testObj.TestResultObject, iPrevInd, sopType);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(rtnStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(rtnStatus.GetError());

                }

                

            }
            catch (Exception ex)
            {
                res = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_VDMU_E10_Incorrect_SVID_Discover_Identity() " + ex, DebLogIdentifier.Internal);
            }
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);
             return res;
        }
        /// <summary>
        /// Sends two fixed messages in one group, both with header 0x104F and 0xFF00 in the upper
        /// 16 bits of the payload: first 0xFF008001, then 0xFF008003, in list order. The two words
        /// differ only in their lowest byte. The E12 validator expects a Discover Identity exchange
        /// first and then a Discover Modes request with SVID 0xFF00. Timing, the message-count
        /// check and exception handling are the same as in Config_VDM_UFP_E11.
        /// </summary>
        public FwMsgGrp Config_VDM_UFP_E12(SOP_TYPE soptype)
        {
            FwMsgGrp controllerMsgGroup = new FwMsgGrp();
            try
            {

                objTester.IsTesterCommEn = false;
                controllerMsgGroup.cfgType = FwMsgCfgType.Fixed;
                FwMsgCfg msgDiD = new FwMsgCfg(txEn: true, true, soptype);
                msgDiD.UpdateHeader(0x104F, 1, 1, false);
                msgDiD.UpdatePayload(new List<uint> { 0xFF008001 });
                controllerMsgGroup.msgList.Add(msgDiD);
                FwMsgCfg msgDm = new FwMsgCfg(txEn: true, true, soptype);
                msgDm.UpdateHeader(0x104F, 1, 1, false);
                msgDm.UpdatePayload(new List<uint> { 0xFF008003 });
                controllerMsgGroup.msgList.Add(msgDm);
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(controllerMsgGroup);
                objTester.SetControllerConfiguration(ControllerConfigEnum.PDC1_TSTR1_GroupMsg);
                objTstrComm.WaitFor(controllerMsgGroup.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(1, 20);
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                controllerMsgGroup = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Config_VDM_UFP_E10_E14() " + ex, DebLogIdentifier.Internal);
            }
            return controllerMsgGroup;
        }
        /// <summary>
        /// Two-stage check for E12. Stage one only needs some reply to the Discover Identity
        /// request; if there is none, the method ends early with FAIL (errorRes -1) or WARN. Stage
        /// two scans for a Discover Modes request with SVID 0xFF00 and grades its reply: an ACK
        /// fails, a NAK passes only with SVID 0xFF00, and no reply passes unless errorRes is -1.
        /// The content of the Discover Identity reply is not graded.
        /// </summary>
        public void Validate_TD_PD_VDMU_E12_Incorrect_SVID_Discover_Modes(PDTestResult testObj, int iPrevInd, SOP_TYPE sopType)
        {
            try
            {
                VDM_CMD vdmType = VDM_CMD.DiscoverIdentity;
                List<PDMessage> lstCCLinePdMsg = objTstrComm.m_StrmSrv.GetCCLineMsg;
                ValidateMsgSeq objVDMSeqDiId = new ValidateMsgSeq(vdmType, VDM_CMD_Type.REQ, true, 0, sopType);
                PDMessage requestMsg = null;
                PDMessage responseMsg = null;


                requestMsg = objHelperclass.Get_VDM_Message(lstCCLinePdMsg, objVDMSeqDiId, sopType);
                int errorRes = 0;
                if (requestMsg != null)
                {
                    testObj.MapPacketDetails(requestMsg,testObj,IsSOP:false);
                    responseMsg = objHelperclass.GetPDMsgResponseFromList(lstCCLinePdMsg, requestMsg.MsgInd + 1, objVDMSeqDiId, out errorRes);
                    if (responseMsg == null)
                    {
                        if (errorRes == -1)
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("DUT didnot respond with goodCRC for VDM");
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.WARN);
                            testObj.UpdateTestDesc("No response for Discover ID");

                        }
                        // Returning here skips the Discover Modes stage, so the WARN or FAIL from
                        // stage one is the final result.
                        return;
                    }

                }
                else
                {
                    // A missing Discover Identity request does not return, unlike the no-reply
                    // case. The method still goes on to the Discover Modes stage below.
                    testObj.UpdateTestResult(TestResult.ERROR);
                    testObj.UpdateTestDesc("Tester failed to initiate Discover Id");
                    
                }
                // vdmType and the descriptor are reused for stage two and now target Discover
                // Modes requests.
                vdmType = VDM_CMD.DiscoverModes;
                objVDMSeqDiId = new ValidateMsgSeq(vdmType, VDM_CMD_Type.REQ, true, 0, sopType);
                
                // Keeps only a Discover Modes request whose SVID field masks to 0xFF00. Any other
                // lookup result is set back to null, so after at least one pass without a match
                // requestMsg is null and the check below reports ERROR.
                for (int i = iPrevInd; i < lstCCLinePdMsg.Count; i++)
                {
                    // The trailing arguments are null and iPrevInd, the capture length recorded
                    // before the stimulus was sent.
                    requestMsg = objHelperclass.Get_VDM_Message(lstCCLinePdMsg, objVDMSeqDiId, sopType,null,iPrevInd);
                    if (requestMsg != null)
                    {
                        testObj.MapPacketDetails(requestMsg, testObj, IsSOP: false);
                        PDOElement objPDOSvids = requestMsg.PdoList[0].GetPDOElement(PDOEnum.DP_SVID_0);
                        uint svids = ((objPDOSvids.ParamValue) & 0xFFFF);
                        if (svids == 0xFF00)
                        {
                            break;
                        }
                    }
                    requestMsg = null;
                }
                errorRes = 0;
                if (requestMsg != null)
                {
                    testObj.MapPacketDetails(requestMsg, testObj, IsSOP: false);
                    // The reply search starts at the entry after the matched Discover Modes
                    // request and uses the Discover Modes descriptor.
                    responseMsg = objHelperclass.GetPDMsgResponseFromList(lstCCLinePdMsg, requestMsg.MsgInd + 1, objVDMSeqDiId, out errorRes);
                    if (responseMsg != null)
                    {
                        testObj.MapPacketDetails(responseMsg, testObj, IsSOP: false);
                        if ((responseMsg.vdmCmd == vdmType) && (responseMsg.vdmCmdType == VDM_CMD_Type.ACK))
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("DUT responded with ACK for Discover Mode");
                        }
                        else if ((responseMsg.vdmCmd == vdmType) && (responseMsg.vdmCmdType == VDM_CMD_Type.NAK))
                        {
                            PDOElement objPDOSvids = responseMsg.PdoList[0].GetPDOElement(PDOEnum.DP_SVID_0);
                            uint svids = ((objPDOSvids.ParamValue) & 0xFFFF);
                            // 0xFF00 equals the upper 16 bits of both payload words that
                            // Config_VDM_UFP_E12 sends.
                            if (svids == 0xFF00)
                                testObj.UpdateTestResult(TestResult.PASS);
                            else
                            {
                                testObj.UpdateTestResult(TestResult.FAIL);
                                testObj.UpdateTestDesc("DUT replied with SVID : " + svids.ToString() + ". Expected : 0xFF00");
                            }


                        }
                    }
                    else
                    {
                        if (errorRes == -1)
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("DUT didnot respond with goodCRC for VDM");
                        }
                        else
                        {
                            // As in E10 and E11, no reply after the Discover Modes request passes
                            // unless errorRes is -1.
                            testObj.UpdateTestResult(TestResult.PASS);
                        }
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.ERROR);
                    testObj.UpdateTestDesc("Tester failed to initiate Discover Mode");

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so the result keeps whatever either stage
                // had set before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Validate_TD_PD_VDMU_E10_Incorrect_SVID_Discover_Identity() " + ex, DebLogIdentifier.Internal);
            }
        }

        /// <summary>
        /// Entry point for E12. Setup and status handling match E10. Config_VDM_UFP_E12 then sends
        /// the two-message group, and the Discover Modes validator runs on the capture, with
        /// iPrevInd marking where the stimulus began.
        /// </summary>
        public bool TD_PD_VDMU_E12_Incorrect_SVID_Discover_Modes(TestCaseDetails testObj)
        {
      
               bool res = false;
            SOP_TYPE sopType = SOP_TYPE.getInvalid;
            try
            {
                ReturnStatus rtnStatus = null;
                int cmdRetry = 1;
                int iPrevInd = iPDCDelay;
                List<LSADC_Channel> lstchList = new List<LSADC_Channel>();
                if (!(UUTtype == USBPDDeviceType.Cable_E_Marker))
                {
                    sopType = SOP_TYPE.SOP;
                    rtnStatus = objTstrComm.SimulatePDContract(ControllerConfigEnum.PDC1_TSTR1, m_RpValue, null, new Configure_PDC(MsgType.AllMessages), testObj.DisplayName, false, lstchList, true,cmdRetry,10,false,false,true,false,false,true,true);
                }
                else
                {
                    sopType = SOP_TYPE.SOP1;
                    objTester.PrepareCableTesterMode(m_dVConn);
                    objTstrComm.Start_Service(testObj.DisplayName, lsadcChCable);
                    Config_Cable_PreRequisites();
                    rtnStatus = new ReturnStatus(true);
                    rtnStatus.Status = true;
                }

                if (rtnStatus.Status)
                {
                    iPrevInd = objTstrComm.m_StrmSrv.GetCCLineMsg.Count;
                    Config_VDM_UFP_E12(sopType);
                    Validate_TD_PD_VDMU_E12_Incorrect_SVID_Discover_Modes(testObj.TestResultObject, iPrevInd, sopType);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(rtnStatus.PDCtestRes);
                    testObj.TestResultObject.UpdateTestDesc(rtnStatus.GetError());

                }

                

            }
            catch (Exception ex)
            {
                res = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->TD_PD_VDMU_E10_Incorrect_SVID_Discover_Identity() " + ex, DebLogIdentifier.Internal);
            }
            objTstrComm.Stop_Service(testObj.DisplayName, true, testObj);  
            return res;
            
        }
        /// <summary>
        /// Same shape as Config_VDM_UFP_E12, but the low 16 bits of the second word are 0x8104
        /// instead of 0x8003. The E13 validator expects a NAK to an Enter Mode request that carries
        /// SVID 0xFF00 and an object position of 0x01.
        /// </summary>
        public FwMsgGrp Config_VDM_UFP_E13(SOP_TYPE soptype)
        {
            FwMsgGrp controllerMsgGroup = new FwMsgGrp();
            try
            {

                objTester.IsTesterCommEn = false;
                controllerMsgGroup.cfgType = FwMsgCfgType.Fixed;
                FwMsgCfg msgDiD = new FwMsgCfg(txEn: true, true, soptype);
                msgDiD.UpdateHeader(0x104F, 1, 1, false);
                msgDiD.UpdatePayload(new List<uint> { 0xFF008001 });
                controllerMsgGroup.msgList.Add(msgDiD);
                FwMsgCfg msgDm = new FwMsgCfg(txEn: true, true, soptype);
                msgDm.UpdateHeader(0x104F, 1, 1, false);
                msgDm.UpdatePayload(new List<uint> { 0xFF008104 });
                controllerMsgGroup.msgList.Add(msgDm);
                objTester.IsTesterCommEn = true;
                objTester.ConfigGroupMsgs(controllerMsgGroup);
                objTester.SetControllerConfiguration(ControllerConfigEnum.PDC1_TSTR1_GroupMsg);
                objTstrComm.WaitFor(controllerMsgGroup.GetTotalTime_TxRx());
                objTstrComm.VerifyChangeInMsgCount(1, 20);
            }
            catch (Exception ex)
            {
                objTester.IsTesterCommEn = true;
                controllerMsgGroup = new FwMsgGrp();
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Config_VDM_UFP_E10_E14() " + ex, DebLogIdentifier.Internal);
            }
            return controllerMsgGroup;
        }
        /// <summary>
        /// Two-stage check for E13. Stage one works as in E12: if the Discover Identity reply is
        /// missing, the method ends with FAIL or WARN, and a reply that is found is mapped into the
        /// result but not graded. Stage two finds an Enter Mode request and grades its reply. An
        /// ACK fails, a NAK must carry SVID 0xFF00 and object position 0x01, and no reply passes
        /// unless errorRes is -1.
        /// </summary>
        public void Validate_TD_PD_VDMU_E13_Incorrect_SVID_Enter_Mode(PDTestResult testObj, int iPrevInd, SOP_TYPE sopType)
        {
            try
            {
                VDM_CMD vdmType = VDM_CMD.DiscoverIdentity;
                List<PDMessage> lstCCLinePdMsg = objTstrComm.m_StrmSrv.GetCCLineMsg;

                ValidateMsgSeq objVDMSeqDiId = new ValidateMsgSeq(vdmType, VDM_CMD_Type.REQ, true, 0, sopType);
                PDMessage requestMsg = null;
                PDMessage responseMsg = null;

                // Called without the null and iPrevInd arguments that E12 passes for its Discover
                // Modes search.
                requestMsg = objHelperclass.Get_VDM_Message(lstCCLinePdMsg, objVDMSeqDiId, sopType);
                int errorRes = 0;
                if (requestMsg != null)
                {
                    testObj.MapPacketDetails(requestMsg,testObj,IsSOP:false);
                    responseMsg = objHelperclass.GetPDMsgResponseFromList(lstCCLinePdMsg, requestMsg.MsgInd + 1, objVDMSeqDiId, out errorRes);
                    if (responseMsg == null)
                    {
                        if (errorRes == -1)
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("DUT didn't respond with GoodCRC for Discover Id initiator");
                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.WARN);
                            testObj.UpdateTestDesc("No response for Discover ID");
                        }
                        return;
                    }
                    // Unlike E12, the Discover Identity reply is mapped into the result here
                    // before stage two begins.
                    testObj.MapPacketDetails(responseMsg,testObj,IsSOP:false);
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.ERROR);
                    // As in E12, the method does not return here and continues to the Enter Mode
                    // stage.
                    testObj.UpdateTestDesc("Tester failed to initiate Discover mode");

                }
                vdmType = VDM_CMD.EnterMode;
                objVDMSeqDiId = new ValidateMsgSeq(vdmType, VDM_CMD_Type.REQ, true, 0, sopType);
                // A single lookup with no SVID filter, unlike E12's loop. Whatever Enter Mode
                // request the helper returns is graded without first checking its SVID.
                requestMsg = objHelperclass.Get_VDM_Message(lstCCLinePdMsg, objVDMSeqDiId, sopType);
                errorRes = 0;
                if (requestMsg != null)
                {
                    testObj.MapPacketDetails(requestMsg, testObj, IsSOP: false);
                    responseMsg = objHelperclass.GetPDMsgResponseFromList(lstCCLinePdMsg, requestMsg.MsgInd + 1, objVDMSeqDiId, out errorRes);
                    if (responseMsg != null)
                    {
                        testObj.MapPacketDetails(responseMsg, testObj, IsSOP: false);
                        // Replies for another command, or of a type other than ACK or NAK, match
                        // neither branch and leave the result unchanged.
                        if ((responseMsg.vdmCmd == vdmType) && (responseMsg.vdmCmdType == VDM_CMD_Type.ACK))
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("DUT responded with ACK for Discover Id");
                        }
                        else if ((responseMsg.vdmCmd == vdmType) && (responseMsg.vdmCmdType == VDM_CMD_Type.NAK))
                        {
                            PDOElement objPDOSvids = responseMsg.PdoList[0].GetPDOElement(PDOEnum.DP_SVID_0);
                            // Both elements are read from the first PDO of the NAK. The SVID is
                            // masked to 16 bits, but the object position is compared unmasked with
                            // 0x01.
                            PDOElement objPDOSOPos = responseMsg.PdoList[0].GetPDOElement(PDOEnum.DP_Obj_Pos);
                            uint svids = ((objPDOSvids.ParamValue) & 0xFFFF);
                            if (svids == 0xFF00)
                                testObj.UpdateTestResult(TestResult.PASS);
                            else
                            {
                                testObj.UpdateTestResult(TestResult.FAIL);
                                testObj.UpdateTestDesc("DUT replied with SVID : " + svids.ToString() + ". Expected : 0xFF00");
                            }
                            // The object position check runs after the SVID check. Its PASS
                            // does not replace a FAIL from the SVID check, because
                            // UpdateTestResult keeps a FAIL.
                            if (objPDOSOPos.ParamValue == 0x01)
                                testObj.UpdateTestResult(TestResult.PASS);
                            else
                            {
                                testObj.UpdateTestResult(TestResult.FAIL);
                                testObj.UpdateTestDesc("Mismatch in object position");
                            }

                        }
                    }
                    else
                    {
                        // A -1 from the Enter Mode response search is graded as a failed GoodCRC
                        // handshake.
                        if (errorRes == -1)
                        {
                            testObj.UpdateTestResult(TestResult.FAIL);
                            testObj.UpdateTestDesc("DUT didnot respond with goodCRC for VDM");
                        }
                        else
                        {
                            // No reply after the Enter Mode request counts as a pass when the
                            // response search did not report -1.
                            testObj.UpdateTestResult(TestResult.PASS);
                        }
                    }
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.ERROR);
                    testObj.UpdateTestDesc("Tester failed to initiate Discover ID");

                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed. The result keeps whatever had been set
                // before the throw, and the TD_ caller reports it as it stands.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "DeterministicTestEngine->Validate_TD_PD_VDMU_E10_Incorrect_SVID_Discover_Identity() " + ex, DebLogIdentifier.Internal);
            }
        }
    }
}
