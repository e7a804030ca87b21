/*
 * Searches a captured list of USB PD messages for a message from a given side (tester or DUT), of
 * a given type and occurrence, and for the reply that follows it. Several compliance checks are
 * built on these searches: a BIST check that a cable-capabilities request was acknowledged by
 * GoodCRC, a CC-line voltage check, and a source power-rule check against the vendor-declared
 * rating. The message search writes each found message's position into its MsgInd, and the reply
 * search starts just after that position, so the two are called in that order. GetUpdatedMsgs
 * refills the shared m_msgList from the stream's CC-line capture and must run before any search
 * over m_msgList. Verdicts and descriptions go into the PDTestResult passed in, and exceptions are
 * logged without being rethrown.
 */
using AppFrameWork;
using CalibLibrary;
using DPAuxDecoder;
using Flir.Atlas.Image;
using BeltaRex;
using PelvoTec;
using Brivatra.Core.FilesManager;
using SelvaDex;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows;
using TestCaseHelper;

namespace USB_PDModule
{
    public partial class PD2_CTS_Factory_C2
    {
        #region Helper Functions


        /// <summary>
        /// Decides the verdict in stages: an empty capture is Incomplete, then a Hard Reset check,
        /// then a search for a cable-capabilities request acknowledged by GoodCRC. isPCDCapture
        /// only affects the case where no such request was captured at all.
        /// </summary>
        private void Validate_BIST_testData(PDTestResult testObj, List<PDMessage> msgList, bool isPCDCapture = false)
        {
            try
            {
                // A null msgList throws here, and the catch below only logs it, so testObj is left
                // unchanged.
                if (msgList.Count <= 0)
                {
                    testObj.UpdateTestResult(TestResult.Incomplete);
                    testObj.UpdateTestDesc("Could not capture the message, Re-run the test.");
                    return;
                }
                // GetPDMsgFromList counts occurrences from 1, so 1 asks for the first DUT
                // Not_Supported and, below, the first DUT Hard Reset.
                ValidateMsgSeq val_TestData = new ValidateMsgSeq(MsgType.NOT_SUPPORTED,false,1,SOP_TYPE.NONE);
                // If the DUT sent no Not_Supported, the Hard Reset requirement is skipped entirely
                // and the method goes straight to the GoodCRC search.
                PDMessage objPDMsg = GetPDMsgFromList(msgList, val_TestData);
                if (objPDMsg != null)
                {
                    //Check for Hard Reset Complete
                    ValidateMsgSeq val_HRComp = new ValidateMsgSeq(MsgType.SOP_HARD_RESET, false, 1, SOP_TYPE.SOP);
                    // The Hard Reset is searched from the start of the list, not after the
                    // Not_Supported. GetPDMsgFromList compares only sender, type and VDM command,
                    // so the SOP type given here plays no part.
                    PDMessage objHRComp = GetPDMsgFromList(msgList, val_HRComp);

                    if (objHRComp == null)
                    {
                        testObj.UpdateTestResult(TestResult.Fail);
                        testObj.UpdateTestDesc("DUT failed to initiate Source_Cap after HardReset.");
                        return;
                    }
                }                

                bool bIsGCFound = false;
                bool bIsGCRCFnd = false;
                int iInd = 0;
                PDMessage objPDMsg_redi = null;
                PDMessage iGoodCRCInd = null;

                // Looks for the first Get_Cable_Capabilities directly followed by a GoodCRC; a
                // back-to-back request is rechecked on the next pass.
                for (int h = 0; h < msgList.Count; h++)
                {
                    // The request is matched on type alone, whichever side sent it.
                    if (msgList[h].msgType == MsgType.GET_CABLE_CAPABILITIES)
                    {
                        bIsGCFound = true;
                        objPDMsg_redi = msgList[h];
                        // h now points at the message after the request. If that message is
                        // neither a GoodCRC nor another request, the loop's own increment then
                        // skips past it.
                        h++;
                        iInd = h;
                        if (h < msgList.Count)
                        {
                            if (msgList[h].msgType == MsgType.GOODCRC)
                            {
                                bIsGCRCFnd = true;
                                iGoodCRCInd = msgList[h];
                                break;
                            }
                            if (msgList[h].msgType == MsgType.GET_CABLE_CAPABILITIES)
                            {
                                // Stepping back makes the loop's increment land on the second
                                // request, which becomes the new candidate. For example, [request,
                                // request, GoodCRC] passes on the second request.
                                h--;
                                continue;
                            }
                        }
                    }
                }

                string result = "";
                // Finding a request with no acknowledgement at any point is a Fail. Finding no
                // request at all is Incomplete, unless isPCDCapture is set.
                if (bIsGCFound)
                {
                    if (bIsGCRCFnd)
                    {
                        testObj.UpdateTestResult(TestResult.Pass);
                    }
                    else
                    {
                        result = "No GoodCRC received from DUT for BIST Test Data message from Tester";
                        // The Fail detail is attached to the last request seen, because
                        // objPDMsg_redi is overwritten by every request the loop passes.
                        testObj.AddTest(testObj.MapPacketDetail_PD3(objPDMsg_redi, result, TestResult.Fail));
                    }
                }
                else if(!isPCDCapture)
                {
                    // With isPCDCapture set and no request found, no verdict is written here and
                    // only the empty description below is applied.
                    testObj.UpdateTestResult(TestResult.Incomplete);
                    result = "BIST Test Data message from Tester is not captured. Re-run the test";
                }
                // Runs for all three outcomes above, so on Pass the description becomes the empty
                // result.
                testObj.UpdateTestDesc(result);
            }
            catch (Exception ex)
            {
                // Any exception leaves whatever verdict was already written and only logs.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogging, "ComplianceTest : CheckBistTestData_WithOutNoise() -> ", ex);
            }
        }

        /// <summary>
        /// Checks that the message described by valMsg1 was sent and then answered. A missing
        /// request gives Incomplete, a missing reply gives Fail, and a reply without a GoodCRC
        /// gives Incomplete. Status is true only when both the reply and a GoodCRC index were
        /// found.
        /// </summary>
        private ReturnStatus GetPDMsgSEQFromList(List<PDMessage> msgList, ValidateMsgSeq valMsg1)
        {
            ReturnStatus retObj = new ReturnStatus(false);
            try
            {
                PDMessage objTXMSG = null;
                PDMessage objGCMSG = null;
                PDMessage objRXMSG = null;

                objTXMSG = GetPDMsgFromList(msgList, valMsg1);
                if (objTXMSG == null)
                {
                    retObj.UpdateError("Invalid CCline message capture. Please verify the protocol capture and re-run");
                    retObj.PDCtestRes = TestResult.Incomplete;
                    retObj.Status = false;
                    return retObj;
                }

                // MsgInd was just written by GetPDMsgFromList and is an index into this same
                // msgList, so the reply search begins right after the request.
                int stInd = (objTXMSG.MsgInd + 1);
                int gcrcInd = -1;
                // Uses the default flags, so the reply must come from the other side and must
                // follow a GoodCRC, except for Not_Supported or Vendor_Defined replies.
                objGCMSG = GetPDMsgResponseFromList(msgList, stInd, valMsg1, out gcrcInd);

                if (objGCMSG == null)
                {
                    retObj.UpdateError("DUT failed to respond for Tester message");
                    retObj.PDCtestRes = TestResult.Fail;
                    retObj.Status = false;
                    return retObj;
                }

                // gcrcInd is set whenever a GoodCRC from the other side was passed, even if the
                // scan stopped afterwards.
                if (gcrcInd >= 0)
                {
                    objRXMSG = msgList[gcrcInd];
                    retObj.Status = true;
                }
                else
                {
                    retObj.UpdateError( "DUT failed to respond with GoodCRC message");
                    retObj.PDCtestRes = TestResult.Incomplete;
                    retObj.Status = false;
                    return retObj;
                }
            }
            catch (Exception ex)
            {
                // PDCtestRes is not set on this path, so callers see only Status false and the
                // error text.
                retObj.Status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogging, "ComplianceTest : GetPDMsgSEQFromList() -> ", ex);
            }
            return retObj;
        }

        /// <summary>
        /// Returns the Nth message (N = iOccurnInd, counted from 1) whose sender flag and type
        /// match msgDetail, or null. The found message's MsgInd is set to its index in msgList.
        /// </summary>
        public PDMessage GetPDMsgFromList(List<PDMessage> msgList, ValidateMsgSeq msgDetail)
        {
            PDMessage objPDMsg = null;
            try
            {
                int occurance = 1;
                for (int s = 0; s < msgList.Count; s++)
                {
                    PDMessage pDMessage = msgList[s];
                    if (pDMessage.IsTesterMsg == msgDetail.IstesterMsg)
                    {
                        if (pDMessage.msgType == msgDetail.MsgTyp)
                        {
                            // With VDM validation on, only VDM messages carrying the requested
                            // command count. Entries filtered out here do not advance the
                            // occurrence counter.
                            if (msgDetail.IsVDMmsg_Validating && (pDMessage.msgType != MsgType.VDM || msgDetail.VdmInt != pDMessage.vdmCmd))
                            {
                                continue;
                            }
                            // Because counting starts at 1, an iOccurnInd of 0 or less never
                            // matches and the method returns null.
                            if (occurance == msgDetail.iOccurnInd)
                            {
                                // This writes into the shared message object, so its MsgInd
                                // reflects the last list it was found in. A later search over a
                                // sub-list overwrites it.
                                pDMessage.MsgInd = s;
                                objPDMsg = pDMessage;
                                break;
                            }
                            occurance++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception, even a match already found is discarded and null is returned.
                objPDMsg = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogging, "ComplianceTest : GetPDMsgFromList() -> ", ex);
            }
            return objPDMsg;
        }

        /// <summary>
        /// Scans forward from iStInd for the reply to the message described by msgDetail. Accept
        /// and Reject are skipped. A GoodCRC from the other side is recorded in iGcrcInd, and the
        /// first other message decides the outcome. Example: tester request at 5, DUT GoodCRC at 6,
        /// DUT Sink_Cap at 7 gives iGcrcInd 6 and the Sink_Cap with MsgInd 7.
        /// </summary>
        public PDMessage GetPDMsgResponseFromList(List<PDMessage> msgList, int iStInd, ValidateMsgSeq msgDetail, out int iGcrcInd, bool IsPeerResponseExp = true, bool bIsGodCRCExp = true )
        {
            PDMessage objPDMsg = null;
            iGcrcInd = -1;

            try
            {
                int reCnt = 0;
                bool bIsRe = false;
                bool bIsGoodCRC = false;
                // expctdResponseType holds the side treated as "same side" in the branch below. By
                // default it equals the request's sender; with IsPeerResponseExp false the two
                // sides swap roles.
                bool expctdResponseType = msgDetail.IstesterMsg;
                if (!IsPeerResponseExp)
                {
                    expctdResponseType = !msgDetail.IstesterMsg;
                }

                for (int s = iStInd; s < msgList.Count; s++)
                {
                    PDMessage pDMessage = msgList[s];
                    if (pDMessage.msgType == MsgType.ACCEPT || pDMessage.msgType == MsgType.REJECT)
                        continue;

                    // Only a GoodCRC sent opposite to the request's sender counts. A GoodCRC from
                    // the request's own side falls through to the branches below.
                    if(pDMessage.msgType == MsgType.GOODCRC && pDMessage.IsTesterMsg != msgDetail.IstesterMsg)
                    {
                        bIsGoodCRC = true;
                        iGcrcInd = s;
                        continue;
                    }

                    if (pDMessage.IsTesterMsg == expctdResponseType)
                    {
                        // A same-side message after the GoodCRC ends the scan with null, because
                        // the peer did not answer before it.
                        if(bIsGoodCRC)
                        {
                            break;
                        }

                        if(msgDetail.IsMsgRetryEn)
                        {
                            bIsRe = true;
                            reCnt++;
                            // With retries enabled, up to m_TstrMsgRetryCnt - 1 same-side messages
                            // are skipped before giving up. For example, a count of 3 tolerates
                            // two repeats.
                            if (reCnt < m_TstrMsgRetryCnt) continue;
                            break;
                        }
                        else
                        {
                            break;
                        }                        
                        
                    }
                    else
                    {
                        // Not_Supported and Vendor_Defined are accepted as the answer even when no
                        // GoodCRC came before them.
                        if(pDMessage.msgType == MsgType.NOT_SUPPORTED || pDMessage.msgType == MsgType.VENDOR_DEFINED)
                        {
                            pDMessage.MsgInd = s;
                            objPDMsg = pDMessage;
                            break;
                        }
                        if (bIsGoodCRC && (pDMessage.IsTesterMsg != expctdResponseType))
                        {
                            pDMessage.MsgInd = s;
                            objPDMsg = pDMessage;
                            break;
                        }
                        // With bIsGodCRCExp false, the first other-side message is the answer even
                        // without a GoodCRC.
                        if (!bIsGodCRCExp)
                        {
                            pDMessage.MsgInd = s;
                            objPDMsg = pDMessage;
                        }

                        // Any other message stops the scan, so only the first candidate after the
                        // skipped ones is ever judged.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                objPDMsg = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogging, "ComplianceTest : GetPDMsgResponseFromList() -> ", ex);
            }
            return objPDMsg;
        }

        /// <summary>
        /// Collects every nonzero ParamValue from each element of pdmsg's PdoList, skipping the
        /// entry at index 0. Duplicates are kept. A null message or empty list gives an empty list.
        /// </summary>
        public List<uint> GetSVIDList(PDMessage pdmsg)
        {
            List<uint> SVIDList = new List<uint>();
            try
            {
                if (pdmsg != null)
                {
                    if (pdmsg.PdoList.Count > 0)
                    {
                        // Starting at 1 leaves PdoList[0] out. For example, entries 1 and 2 with
                        // element values [5, 0] and [7] yield [5, 7].
                        for (int j = 1; j < pdmsg.PdoList.Count; j++)
                        {
                            for (int k = 0; k < pdmsg.PdoList[j].ElementList.Count; k++)
                            {
                                uint svidval = pdmsg.PdoList[j].ElementList[k].ParamValue;
                                if (svidval != 0)
                                {
                                    SVIDList.Add(svidval);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Values collected before the exception are still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogging, "PD2_CTS_Factory_C1->GetSVIDList() " + ex, DebLogIdentifier.NA);
                return SVIDList;
            }
            return SVIDList;
        }
        
        /// <summary>
        /// Measures the CC-line voltage shortly after the GoodCRC to a tester
        /// Get_Cable_Capabilities and grades it into testobj. The returned value stays false on
        /// every path, so callers must read the verdict from testobj.
        /// </summary>
        public bool GetRpAssertionValue(  PDTestResult testobj, ControllerConfigEnum modeTester, SOP_TYPE soptype)
        {
            bool retval = false;

            try
            {
                ControllerConfigEnum CCrp = ControllerConfigEnum.PD3_0_1A5;
                ValidateMsgSeq val_cclnmsg = new ValidateMsgSeq(MsgType.GET_CABLE_CAPABILITIES, true,0, soptype);
                // Occurrence 0 is passed to the other helper's Get_PDMessage, not to
                // GetPDMsgFromList in this file, so it is that helper's rule that applies.
                PDMessage iInd_ccline = objHelper.objHelper.Get_PDMessage(objHelper.m_StrmSrv.GetCCLineMsg, val_cclnmsg);

                PDMessage goodcrc = objHelper.objHelper.VerifyGoodCRCresponse(testobj, objHelper.m_StrmSrv.GetCCLineMsg, MsgType.GET_CABLE_CAPABILITIES, soptype, 0);

                // If either the request or its GoodCRC is missing, testobj is left untouched.
                if (iInd_ccline != null && goodcrc != null)
                {
                    LSADC_Channel cc_Line = LSADC_Channel.CC_VCONN1;
                    // Only a value of 2 selects the second CC/VCONN channel; any other value keeps
                    // the first.
                    int PhysicalLine = DevPdCtrl.GetCCLineActive();
                    if (PhysicalLine == 2)
                        cc_Line = LSADC_Channel.CC_VCONN2;

                    // The sample window opens 0.1 after the GoodCRC ends, in the stream's time
                    // base, and spans 0.010.
                    double time = goodcrc.dStopTime + 0.1;

                    double dummy1 = 0.0;
                    double dummy2 = 0.0;
                    double CCline = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)cc_Line, time, 0.010, out dummy1, out dummy2, true);

                    double LoVal = 0.250;
                    double HiVal = 1.50;

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogging, "CC-line voltage = " + CCline.ToString("#0.###") + "V ");

                    // CCrp is fixed here, so every branch below leaves LoVal 0.250 and HiVal 2.45,
                    // and the 1.50 set above is never used.
                    CCrp = ControllerConfigEnum.PD3_0_DFP_5V_3A;
                    if (modeTester == ControllerConfigEnum.NONE)
                    {
                        // get from USB tester
                        if (CCrp == ControllerConfigEnum.PD3_0_DFP_5V_0_9A)
                        {
                            LoVal = 0.250;
                        }
                        if (CCrp == ControllerConfigEnum.PD3_0_DFP_5V_3A)
                        {
                            LoVal = 0.250;
                            HiVal = 2.45;
                        }
                    }
                    else if (modeTester == ControllerConfigEnum.QC2_0)
                    {
                        LoVal = 0.250;
                        HiVal = 2.45;
                    }
                    else
                    {
                        LoVal = 0.250;
                        HiVal = 2.45;
                    }


                    // Readings of 0.1 or less are Incomplete with no description. Otherwise the
                    // bounds are inclusive: 1.68 passes and 2.6 fails.
                    if (CCline > 0.1)
                    {
                        if (CCline >= LoVal && CCline <= HiVal)
                        {
                            testobj.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Fail);
                        }
                        string desc = "CC-line voltage = " + CCline.ToString("#0.###") + "V ";
                        testobj.UpdateTestDesc(desc);
                    }
                    else testobj.UpdateTestResult(TestResult.Incomplete);

                }
            }
            catch (Exception ex)
            {
                retval = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogging, "ComplianceTest : GetRpAssertionValue() -> ", ex);
            }
            return retval;
        }

        /// <summary>
        /// Caches the VIF's five SOP-family capability flags and decides whether the DUT is
        /// tethered. Missing flags become NA.
        /// </summary>
        public void UpdateVI_Vars()
        {
            try
            {
                m_viSopCap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS_Factory_14_SOP_Caps_Exists).DecodedStatus;
                m_viSopPCap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS_Factory_15_SOPPrime_Caps_Exists).DecodedStatus;
                m_viSopDPCap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS_Factory_17_SOPDoublePrime_Caps_Exists).DecodedStatus;
                m_viSopDebPCap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS_Factory_16_SOPDbgPrime_Caps_Exists).DecodedStatus;
                m_viSopDebDPCap = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS_Factory_18_SOPDbgDoublePrime_Caps_Exists).DecodedStatus;
                // Each lookup may yield null, so NA is substituted to keep later comparisons on a
                // defined value.
                if(m_viSopCap == null) m_viSopCap = Status.NA;
                if (m_viSopPCap == null) m_viSopPCap = Status.NA;
                if (m_viSopDPCap == null) m_viSopDPCap = Status.NA;
                if (m_viSopDebPCap == null) m_viSopDebPCap = Status.NA;
                if (m_viSopDebDPCap == null) m_viSopDebDPCap = Status.NA;

                // Reset first, so an exception in the lookup below leaves the device treated as
                // not tethered.
                m_isTetheredDev = false;
                Status? tether = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS_Factory_3_Tethered_Device);
                if (tether == null) tether = Status.NA;
                if (tether == Status.Yes) m_isTetheredDev = true;
                else if (tether == Status.No) m_isTetheredDev = false;
                // When the VIF does not say, a cable-terminated test cable marks the device as
                // tethered.
                if (tether == Status.NA)
                {
                    if (ModuleHelper.TestCable_P1 == TestCable.TypeC_CableTerminated) m_isTetheredDev = true;
                    else m_isTetheredDev = false;
                }
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogging, "ComplianceTest : UpdateVI_Vars() -> ", ex);
            }
        }


        /// <summary>
        /// Copies the stream's CC-line messages from PreviousInd to the end into a new list and
        /// into m_msgList. Both hold the same elements, and MsgInd values found later are relative
        /// to this slice.
        /// </summary>
        public List<PDMessage> GetUpdatedMsgs(int PreviousInd = 0)
        {
            List<PDMessage> objList = new List<PDMessage>();
            try
            {
                // 0 means "use objHelper.m_PrevMsgind", so an explicit start at index 0 cannot be
                // requested. For example, m_PrevMsgind 40 and 55 captured messages copy indices 40
                // to 54.
                if (PreviousInd == 0) PreviousInd = objHelper.m_PrevMsgind;
                // Cleared before copying, so an exception in the loop leaves m_msgList empty, not
                // stale.
                m_msgList.Clear();

                for (int s = PreviousInd; s < objHelper.m_StrmSrv.GetCCLineMsg.Count; s++)
                {
                    objList.Add(objHelper.m_StrmSrv.GetCCLineMsg[s]);
                }
                m_msgList.AddRange(objList);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogging, "ComplianceTest : GetUpdatedMsgs() -> ", ex);
            }
            return objList;
        }

        #endregion

        #region Power Rules Test
        /// <summary>
        /// Runs each selected power-rule test case in list order, checking for a user stop before
        /// each one. The source case only logs its start and end. The DUT case sends Get_Sink_Cap
        /// over SOP and reads the Sink_Cap reply.
        /// </summary>
        public void Execute_PowerRulesTest()
        {
            try
            {
                ReturnStatus retObj = null;
                //Device Configuration
                ControllerConfigEnum modeTester = ControllerConfigEnum.NONE;

                if (DUTType == USBPDDeviceType.DFP || DUTType == USBPDDeviceType.Cable)
                {
                    modeTester = ControllerConfigEnum.PD3_0_UFP;
                    
                }
                // The fixed wait happens once, before any test case runs.
                objHelper.WaitFor(5000);
                for (int i = 0; i < ModuleHelper.TestCaseList.Count; i++)
                {
                    TestCaseDetails itm_Test = ModuleHelper.TestCaseList[i];

                    if (itm_Test.IsSelected == false) continue;
                    // A stop request returns immediately, so the remaining test cases are not
                    // logged.
                    if (objHelper.IsuserStopped()) return;
                    if (itm_Test.TestCaseEnum == ComplianceTestEnum.PowerRuleSource)
                    {
                        #region Power Rules-Source

                        objHelper.DebugLogging(itm_Test.DisplayName, true, DateTime.Now.ToLongTimeString(), itm_Test);

                        #region Test-1: Get Source Capability after HardReset

                        objHelper.DebugLogging(itm_Test.DisplayName, false, DateTime.Now.ToLongTimeString(), itm_Test);
                        #endregion
                        #endregion
                    }
                    else if (itm_Test.TestCaseEnum == ComplianceTestEnum.PowerRuleDUT)
                    {
                        #region Power Rules- DUT
                        objHelper.DebugLogging(itm_Test.DisplayName, true, DateTime.Now.ToLongTimeString(), itm_Test);
                        List<PsTestSelection> PDOs = new List<PsTestSelection>();
                        objHelper.GetMsgCount(1);

                        //Send Get_Sink_CAP

                        FwMsgGrp myCmdList1 = new FwMsgGrp();
                        // The group holds a single tester Get_Sink_Cap on SOP, sent table-driven.
                        myCmdList1.cfgType = FwMsgCfgType.useTableDriven;

                        FwMsgCfg tempMsg1 = new FwMsgCfg(true, true, SOP_TYPE.SOP);
                        tempMsg1.UpdateHeader(MsgType.GET_SINK_CAP, 1, 0, false);

                        myCmdList1.msgList.Add(tempMsg1);
                        DevPdCtrl.ConfigGroupMsgs(myCmdList1, FwMsgGroupCategory.PDOec_Custom_MsgSeq);
                        // The group is configured first, and only then is the controller switched
                        // to transmit and receive.
                        DevPdCtrl.SetControllerConfiguration(ControllerConfigEnum.PD3_0_TXandRX);
                        // The wait is the group's computed exchange time plus 2000 in the same
                        // unit, so the capture can include the reply before it is read.
                        objHelper.WaitFor(myCmdList1.GetTotalTime_TxRx() + 2000);
                        // Refreshes m_msgList with only the messages captured since the previous
                        // index, so the search below does not see older traffic.
                        GetUpdatedMsgs();

                        #region GetSinkCap
                        ValidateMsgSeq val_GSCap = new ValidateMsgSeq(MsgType.GET_SINK_CAP, true, 0, SOP_TYPE.SOP);
                        ValidateMsgSeq val_Sinkcap = new ValidateMsgSeq(MsgType.SinkCap, false, 0, SOP_TYPE.SOP);
                        // Looks for the DUT Sink_Cap that follows the tester Get_Sink_Cap within
                        // the refreshed slice.
                        PDMessage pdInd = objHelper.objHelper.Get_PDMessage(m_msgList, val_Sinkcap, SOP_TYPE.SOP, val_GSCap );
                        if (pdInd != null)
                        {
                            PDOs = ModuleHelper.GetOnlyPDOs(pdInd);
                        }
                        #endregion
                        objHelper.DebugLogging(itm_Test.DisplayName, false, DateTime.Now.ToLongTimeString(), itm_Test);
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogging, "PD2_CTS_Factory_C1 : Execute_PowerRulesTest() -> ", ex);
            }
        }

        /// <summary>
        /// Compares the power in the DUT's source PDOs with the VIF source power rating, then
        /// checks that the current of the highest-power PDO fits that rating. A final Pass receives
        /// a summary description.
        /// </summary>
        public void Execute_PowerRuleSourceTest(PDTestResult testInfo, List<PsTestSelection> PDOlist)
        {
            try
            {
                // Execution continues without the VIF, and source_power then depends on the
                // element status check below.
                if (ModuleHelper.IsVIFLoaded == false)
                {
                    testInfo.UpdateTestResult(TestResult.Incomplete);
                    testInfo.UpdateTestDesc("Could not find vendor Info File,Load Vendor Info File and try again.");
                }
                double source_power = 0;
                VIFElementClass viRtype2 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.CTS_Factory_92_Source_Power_rating);
                bool bStusPwr = ModuleHelper.TryGetVIFElementStatus_New(viRtype2, testInfo, USB_PD_Module_C2_Enums.CTS_Factory_92_Source_Power_rating, true);
                // Without a valid rating, source_power stays 0, the per-PDO check is skipped and
                // only the second block runs.
                if (bStusPwr) source_power = viRtype2.DecodedVal;

                double maxPwrOffered = 0.0;
                double voltage = 0;

                if (source_power > 0)
                {
                    if (PDOlist.Count > 0)
                    {
                        for (int i = 0; i < PDOlist.Count; i++)
                        {

                            PsTestSelection test = PDOlist[i];

                            double vPDO = 0;
                            double aPDO = 0;
                            double source_Pwr = 0;
                            // Fixed and Battery PDOs both use voltage times current as their
                            // power.
                            if (test.supplytype == PowerSupplyType.Fixed)
                            {
                                vPDO = test.Voltage;
                                aPDO = test.Current;
                                source_Pwr = vPDO * aPDO;

                            }
                            else if (test.supplytype == PowerSupplyType.Battery)
                            {

                                vPDO = test.Voltage;
                                aPDO = test.Current;
                                source_Pwr = vPDO * aPDO;
                            }
                            else if (test.supplytype != PowerSupplyType.Variable)
                            {
                                // Only Variable PDOs get past this point without a power of their
                                // own, so they enter the checks with power 0 and voltage 0.
                                continue;
                            }

                            // Truncates, rather than rounds, to three decimals: 27.0049 becomes
                            // 27004 and then 27.004.
                            int inPwrm = (int)(source_Pwr * 1000);
                            source_Pwr = inPwrm / 1000.0;

                            maxPwrOffered = Math.Max(maxPwrOffered, source_Pwr);
                            // The running maximum is published after every PDO, so after the loop
                            // it holds the highest truncated power.
                            ModuleHelper.DUTMAxPowerOffered = maxPwrOffered;
                            voltage = Math.Max(voltage, vPDO);

                            // && binds tighter than ||, so any power up to source_power + 0.2
                            // passes. With a rating of 45, a PDO of 45.15 passes and 60 fails.
                            if ((source_Pwr <= source_power) || (source_Pwr >= (source_power - 0.2)) && (source_Pwr <= (source_power + 0.2)))
                                testInfo.UpdateTestResult(TestResult.Pass);
                            else if (source_Pwr > source_power)
                            {
                                // Reached only for power above source_power + 0.2, because
                                // everything lower passed above.
                                testInfo.UpdateTestResult(TestResult.Fail);

                                testInfo.UpdateTestDesc("DUT advertised source power profile (PDP) : (" + source_Pwr.ToString() + ") was higher than the claimed source power(" + source_power.ToString() + " W )");
                            }
                        }
                    }
                    else
                    {
                        // An empty PDO list with a valid rating is treated as missing Source
                        // Capabilities.
                        testInfo.UpdateTestResult(TestResult.Fail);
                        testInfo.UpdateTestDesc("DUT Failed to send Source Capabilities. Try Get_Capabilities and re-run the test");
                    }
                }
                // Runs even when no valid rating was read, in which case maxPwrOffered is 0 and
                // source_power is 0.
                if (PDOlist.Count > 0)
                {
                    bool currentVal = false;
                    for (int i = 0; i < PDOlist.Count; i++)
                    {
                        PsTestSelection test = PDOlist[i];
                        double tmpVal = 0;
                        double maxcurrent = 0;
                        if (test.supplytype == PowerSupplyType.Fixed || test.supplytype == PowerSupplyType.Battery)
                        {
                            tmpVal = (test.Voltage * test.Current);
                            // Exact equality against the truncated maximum, so only a PDO whose
                            // product needs at most three decimals can match. The first match ends
                            // the search.
                            if (tmpVal == maxPwrOffered)
                            {
                                // The allowed current is the rating divided by this PDO's voltage.
                                // For example, 100 at 15 V gives 6.6667, so currents from 6.66 to
                                // 6.67 are accepted.
                                maxcurrent = source_power / test.Voltage;
                                if (maxcurrent != test.Current)
                                {
                                    // The PDO current is accepted when it lies between the
                                    // round-up and round-down of maxcurrent to two decimals.
                                    double cureroundout = maxcurrent.RoundUp(2);
                                    double curreroundin = maxcurrent.RoundDown(2);
                                    if (test.Current <= cureroundout && test.Current >= curreroundin)
                                    {
                                        currentVal = true;
                                    }
                                    else
                                    {
                                        currentVal = false;
                                    }
                                }
                                else if (maxcurrent == test.Current) currentVal = true;
                                else currentVal = false;
                                // The loop stops at the first matching PDO, so later PDOs with the
                                // same power are never checked.
                                break;
                            }
                        }
                        else 
                        {
                            continue;
                        }
                    }

                    // Above the rating, the verdict depends only on the current check. When the
                    // maximum equals the rating exactly, neither branch runs.
                    if (maxPwrOffered > source_power)
                    {
                        if (!currentVal) testInfo.UpdateTestResult(TestResult.Fail);
                        else testInfo.UpdateTestResult(TestResult.Pass);
                        testInfo.UpdateTestDesc("Maximum offered power by DUT (" + maxPwrOffered.ToString("##0.####") + " W) is higher than the maximum power claimed by vendor in VIF(" + source_power.ToString("##0.####") + " w)");
                    }
                    else if (maxPwrOffered < source_power)
                    {
                        // Offering less than the rating is always a Pass here, even if the per-PDO
                        // loop had failed.
                        testInfo.UpdateTestResult(TestResult.Pass);
                        testInfo.UpdateTestDesc("Maximum offered power by DUT (" + maxPwrOffered.ToString("##0.####") + " W) is lesser than the maximum power claimed by vendor in VIF(" + source_power.ToString("##0.####") + " w)");

                    }
                }
                // The summary description is written only when the verdict at this point is Pass.
                if (testInfo.TestResult == TestResult.Pass)
                {
                    testInfo.UpdateTestDesc("All PDO's advertised by DUT in Source Capability message follows PD Source power rules as per the specification");

                }
            }
            catch (Exception ex)
            {
                // An exception keeps whatever verdict and description were already written and is
                // only logged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogging, "ComplianceTest : Execute_PowerRuleSourceTest() -> ", ex);
            }
        }

        #endregion
      
    }
}
