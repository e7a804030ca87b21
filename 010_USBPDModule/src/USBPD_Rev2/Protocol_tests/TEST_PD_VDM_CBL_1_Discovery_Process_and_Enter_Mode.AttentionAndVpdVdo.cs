/*
 * Grades a Tester-sent Attention AMS for a cable discovery test. It compares the DUT's Discover
 * SVIDs and Discover Modes replies with the cable SVID data in the VIF, and checks single fields
 * of the passive cable VDO and the VPD VDO. Each helper reports by calling UpdateTestResult and
 * UpdateTestDesc on the PDTestResult it is given, always with addToReport set to false. Captured
 * traffic comes from the Port A AMS and message lists held by m_ObjConfHelp and m_ObjPD2Helper,
 * and expected values come from ModuleHelper's VIF model. Four helpers catch and log exceptions,
 * Validate_VPD_VDO logs and rethrows, and the three VPD field checks have no handler of their own.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using System;
using System.Collections.Generic;
using System.Linq;
using Flir.Atlas.Image;
using USB_PDModule;
using TestCaseHelper;
using System.Runtime.ConstrainedExecution;
using System.Diagnostics;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    /// <summary>
    /// 
    /// </summary>
    /// <paramref name="TestcaseID"> TEST_PD_VDM_CBL_1</paramref>
    /// <paramref name="TestCaseDescription"> Cable Discovery Process and Enter Mode
    /// Purpose
    /// Check to see if a Cable supports Alternate Modes.
    /// Note: The Cable Reset from VCONN Source in TEST_PD_VDM_CBL_1 will be done
    /// separately in a separate test.

    /// References:
    /// [PD3.0 V2.0] 8.3.2.12
    /// [PD3.0 V2.0] 8.3.11.16.4

    /// General
    /// 1) Based on the highest revision of USB-PD that the DUT is capable of,
    /// connect the DCI cable to the DUT's na-1 port.
    /// 2) For devices that have multiple USB Type-C connectors, test each connector
    /// separately.
    /// 3) For devices that have Hub functionality, internal side of the Hub shall be
    /// used for compliance (C-C) testing.

    /// Procedure
    /// 1) Attach DCI to the DUT and verify that a Cable Reset is detected.
    /// 2) Send DiscoverIdentity and verify that a DiscoverIdentity ACK is returned.
    /// 3) Verify that the contents of the Discover Identity ACK are valid
    /// </paramref>
    /// 
    /// </summary>
    partial class TEST_PD_VDM_CBL_1_Discovery_Process_and_Enter_Mode : USBPD_2_TestCase
    {
        /// <summary>
        /// Looks for an Attention AMS on SOP within AMS indices iStAMS..iSpAMS and grades
        /// objtestCase from it. Returns false when no such AMS is found or an exception is raised,
        /// and true otherwise, whether Pass or Fail was recorded.
        /// </summary>
        private bool ValidateAttentionMsg(int iStAMS, int iSpAMS, PDTestResult objtestCase)
        {
            bool bResult = true;
            try
            {
                GetDesiredAMS_Param getDesiredAMSparam = new GetDesiredAMS_Param(iStAMS, iSpAMS, AMSName.Attention, SOP_TYPE.SOP, false, false, false);
                // A null result means no matching Attention sequence exists in the range, which
                // leads to the NoResp branch below.
                AtomicMessageSequence tAtmAMS = m_ObjPD2Helper.GetDesiredAMS(getDesiredAMSparam, true, 0, AMSStatus.Success, false, true, AMSStatus_Secondary.Not_Applicable);
                if (tAtmAMS != null)
                {
                    int iIndex = tAtmAMS.AmsIndex;
                    // ObjtainedPDMsgIndex of the first expected element is a position in the Port
                    // A TotalmsgList, so the message can be fetched directly and its packet
                    // details mapped onto the result.
                    int iStGIndex = tAtmAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                    SelvaDex.PDMessage tPdMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iStGIndex];
                    objtestCase.MapPacketDetails(tPdMsg);
                    PDMessage secondAttnMsg = null;
                    // A sequence with more than one element sets secondAttnMsg and so turns the
                    // result into Fail. A single-element sequence leaves it null and passes.
                    if (tAtmAMS.ExpAMS.AmsElement.Count > 1)
                    {
                        int iSNGIndex = tAtmAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        secondAttnMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[iSNGIndex];
                    }
                    if (secondAttnMsg != null)
                        objtestCase.UpdateTestResult(TestResult.Fail);
                    else
                        objtestCase.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    // No Attention found: the result is NoResp, the description names the Tester
                    // as the side that did not initiate, and the method returns false.
                    objtestCase.UpdateTestResult(TestResult.NoResp);
                    objtestCase.UpdateTestDesc(string.Format("{0} failed to initiate Attention", OriginType.Tester.DeclaredName()), addToReport: false);
                    bResult = false;
                }
            }
            catch (Exception err)
            {
                // Any exception ends validation with false after logging. The result object keeps
                // whatever was written before the throw.
                bResult = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(ex: err);
            }
            return bResult;
        }

        /// <summary>
        /// Compares Discover SVIDs and Discover Modes replies captured on Port A between AMS
        /// indices iStAMS and iSpAMS with the cable SVID list and mode data in the VIF. All
        /// outcomes are written into obj4TestCase. bResult starts false and is what the method
        /// returns.
        /// </summary>
        public bool ValidateMode_Discovered_Match(int iStAMS, int iSpAMS, PDTestResult obj4TestCase)
        {
            bool bResult = false;
            try
            {
                //VIF
                List<PD_VI_SVIDInfo> listSVIDInfo = ModuleHelper.GetCableSvidList_VIFNew_P1;
                //Modes 
                List<uint> listModesFromPD = m_ObjPD2Helper.uiSVIDLst;

                //Check SVIDs Count
                if (listSVIDInfo.Count != listModesFromPD.Count)
                {
                    // The SVID count in the VIF must equal the number of SVIDs held in uiSVIDLst.
                    // A mismatch fails at once, and no Discover Modes reply is examined.
                    obj4TestCase.UpdateTestResult(TestResult.Fail);
                    obj4TestCase.UpdateTestDesc(string.Format("SVID count VIF : {0} and PD packet : {1}", listSVIDInfo.Count, listModesFromPD.Count), addToReport: false);
                    bResult = false;
                }
                else
                {
                    //VIF model and get svids
                    Dictionary<int, VIFComplexType> dicVIFSvids = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetSVIDs();
                    // listAtmpSeqDisMode becomes a flat list: each Discover SVIDs AMS followed by
                    // the Discover Modes AMSs that came after it, up to the next Discover SVIDs.
                    // AMSs of any other kind are left out.
                    List<AtomicMessageSequence> listAtmpSeqDisMode = new List<AtomicMessageSequence>();
                    AtomicMessageSequence nextAtmAMS = null;
                    AtomicMessageSequence tAtmAMS;
                    // Example with iSpAMS 15: SVIDs at 10, Modes at 11 and 12, SVIDs at 13, Modes
                    // at 14. The list becomes 10, 11, 12, 13, 14, in two groups.
                    for (int index = iStAMS; index <= iSpAMS; index++)
                    {
                        tAtmAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA[index];
                        if (tAtmAMS.m_AMSName == AMSName.Discover_SVIDS)
                        {
                            listAtmpSeqDisMode.Add(tAtmAMS);//add
                            // The scan starts just after the SVIDs AMS's own AmsIndex and stops
                            // before iSpAMS. An AMS sitting at iSpAMS itself is therefore never
                            // collected by this inner loop.
                            for (int i = tAtmAMS.AmsIndex + 1; i < iSpAMS; i++)
                            {
                                // Advancing the outer index here makes the outer loop skip the
                                // Modes AMSs already collected instead of visiting them again.
                                index = i;
                                nextAtmAMS = m_ObjConfHelp.StrmServ.GetAMSList_PortA[i];
                                if (nextAtmAMS.m_AMSName == AMSName.Discover_SVIDS)
                                {
                                    // Setting index to i - 1 lets the outer loop's index++ land
                                    // exactly on this next Discover SVIDs, which then starts its
                                    // own group.
                                    index = i - 1;
                                    break;
                                }
                                else if (nextAtmAMS.m_AMSName == AMSName.Discover_Modes)
                                {
                                    listAtmpSeqDisMode.Add(nextAtmAMS);//add
                                }
                            }
                        }
                    }

                    // Takes the first cable SVID entry in the VIF that carries both the minimum
                    // and maximum number of cable SVIDs, so both limits come from the same entry.
                    // bminmaxSVIDAvail records whether such an entry was found.
                    VIFElementClass vifmaxSVID = null;
                    VIFElementClass vifminSVID = null;
                    bool bminmaxSVIDAvail = false;
                    Dictionary<int, VIFComplexType> vifSVIDList = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().CableSVIDs;
                    foreach (var item in vifSVIDList)
                    {
                        vifminSVID = item.Value.GetVifElement(USB_PD_Module_C2_Enums.minNoOfCableSVIDs);
                        vifmaxSVID = item.Value.GetVifElement(USB_PD_Module_C2_Enums.maxNoOfCableSVIDs);
                        if (vifminSVID != null && vifmaxSVID != null)
                        {
                            bminmaxSVIDAvail = true;
                            break;
                        }
                    }


                    //check modes
                    int testcount = 0;
                    int actoBjCount = 0;
                    // Walks the grouped list. Only Discover SVIDs entries start work here; each
                    // one evaluates its own Discover Modes entries in the inner loop below.
                    for (int i = 0; i < listAtmpSeqDisMode.Count; i++)
                    {
                        // testcount is 1-based and counts the Discover SVIDs groups seen so far.
                        // actoBjCount restarts with each group and counts its Discover Modes
                        // replies, so the n-th reply is checked against listSVIDInfo[n - 1].
                        if (listAtmpSeqDisMode[i].m_AMSName == AMSName.Discover_SVIDS)
                        {
                            testcount++;
                            actoBjCount = 0;
                            AtomicMessageSequence tistAtMP = listAtmpSeqDisMode[i];
                            // A null or unsuccessful SVIDs AMS goes to UpdateInComplete_Seq, and
                            // the Modes entries of its group are not examined.
                            if (tistAtMP != null && tistAtMP.AMSCompletionStatus == AMSStatus.Success)
                            {
                                // More than one expected element is taken to mean the DUT answered
                                // the Discover SVIDs request. Otherwise the group fails with a
                                // no-response description.
                                if (tistAtMP.ExpAMS.AmsElement.Count > 1)
                                {
                                    // Every successful Discover Modes AMS of this group, up to the
                                    // next Discover SVIDs, is evaluated. Sequences that did not
                                    // complete go to UpdateInComplete_Seq and are not scored here.
                                    for (int modeIdx = i + 1; modeIdx < listAtmpSeqDisMode.Count && listAtmpSeqDisMode[modeIdx].m_AMSName != AMSName.Discover_SVIDS; modeIdx++)
                                    {
                                        AtomicMessageSequence modeAMS = listAtmpSeqDisMode[modeIdx];
                                        if (modeAMS.AMSCompletionStatus == AMSStatus.Success)
                                        {
                                            //Discover Mode 
                                            int respIndexMP = (modeAMS.ExpAMS.AmsElement.Count > 1) ? modeAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex : -1;
                                            // Element 1 holds the reply index. When the Modes AMS
                                            // has only one element, -1 is passed to
                                            // GetMessageFromTotallist.
                                            PDMessage VDisModePDMsg = m_ObjPD2Helper.DataStrmService.ObjCClinestreamer_PortA.GetMessageFromTotallist(respIndexMP);

                                            // A null reply leads to the failed-to-respond Fail
                                            // below. That message quotes the AMS index of the
                                            // group's Discover SVIDs, not the Modes AMS.
                                            if (VDisModePDMsg != null)
                                            {
                                                obj4TestCase.UpdateTestDesc(string.Format("{0} responded with {1} {2} {3} at protocol index {4}.", OriginType.DUT.DeclaredName(), VDisModePDMsg.msgType.DeclaredName(), VDisModePDMsg.vdmCmd.DeclaredName(), VDisModePDMsg.vdmCmdType.DeclaredName(), VDisModePDMsg.ActualGlobalIndex), addToReport: false);
                                                //Get VDO
                                                int iLeength = 0;
                                                // PdoList[0] is the header carrying
                                                // Data_Object_Count, and each later entry is one
                                                // VDO. A list of 3 entries gives iLeength 2; without
                                                // that header element iLeength stays 0.
                                                if (UsbPDHelper.TryGetHeaderMsgElement(VDisModePDMsg.PdoList[0], PDOEnum.Data_Object_Count, out _))
                                                {
                                                    iLeength = VDisModePDMsg.PdoList.Count - 1;
                                                }

                                                //UPadate status
                                                TestResult testDiscMode = (bminmaxSVIDAvail && (iLeength >= vifminSVID.SpecVal && iLeength <= vifmaxSVID.SpecVal)) ? TestResult.Pass : TestResult.Fail;
                                                string desc;
                                                if (bminmaxSVIDAvail)
                                                {
                                                    desc = $"[{testDiscMode.DeclaredName()}] Evaluate the number of Cable SVIDs in VIF fields " +
                                                                $"{USB_PD_Module_C2_Enums.minNoOfCableSVIDs.DeclaredName()}: {vifminSVID.SpecVal} and " +
                                                                $"{USB_PD_Module_C2_Enums.maxNoOfCableSVIDs.DeclaredName()}: {vifmaxSVID.SpecVal}.";
                                                }
                                                else
                                                {
                                                    desc = $"[{testDiscMode.DeclaredName()}] Cable SVID not found in VIF file. Check and confirm the failure.";
                                                }
                                                obj4TestCase.UpdateTestResult(testDiscMode);
                                                obj4TestCase.UpdateTestDesc(desc, addToReport: false);

                                                //Mode
                                                actoBjCount++;
                                                switch (listSVIDInfo[actoBjCount - 1].IsModeFixed)
                                                {
                                                    // Fixed modes: the reply must carry exactly as many
                                                    // VDOs as ModeList has entries. Then VDO n is
                                                    // compared with ModeList[n - 1], and each comparison
                                                    // adds its own Pass or Fail.
                                                    case SelectStatus.Yes:
                                                        {
                                                            if (VDisModePDMsg.PdoList.Count > 1)
                                                            {
                                                                //Mode matched
                                                                if ((VDisModePDMsg.PdoList.Count - 1) != listSVIDInfo[actoBjCount - 1].ModeList.Count)
                                                                {
                                                                    obj4TestCase.UpdateTestResult(TestResult.Fail);
                                                                    obj4TestCase.UpdateTestDesc(string.Format("Mode list in VIF {0} and", listSVIDInfo[actoBjCount - 1].ModeList.Count) +
                                                                                                string.Format(" Mode list in Packet {0}", VDisModePDMsg.PdoList.Count - 1), addToReport: false);
                                                                }
                                                                else
                                                                {
                                                                    //Model check
                                                                    for (int i2 = 1; i2 < VDisModePDMsg.PdoList.Count; i2++)
                                                                    {
                                                                        uint modeInPacket = VDisModePDMsg.PdoList[i2].PdoRawData;
                                                                        uint modeInVIF = listSVIDInfo[actoBjCount - 1].ModeList[i2 - 1].uiModeValue;
                                                                        if (modeInVIF >= 0)
                                                                        {
                                                                            testDiscMode = (modeInPacket == modeInVIF) ? TestResult.Pass : TestResult.Fail;
                                                                            obj4TestCase.UpdateTestResult(testDiscMode);
                                                                            obj4TestCase.UpdateTestDesc(string.Format($"[{testDiscMode.DeclaredName()}] {USB_PD_Module_C2_Enums.Mode_value_VDO_VDO.DeclaredName()} value in VIF {modeInVIF} ") +
                                                                                                        string.Format("and VDO value {0}.", modeInPacket), addToReport: false);
                                                                        }
                                                                        else
                                                                        {
                                                                            obj4TestCase.UpdateTestResult(TestResult.Fail);
                                                                            obj4TestCase.UpdateTestDesc(string.Format("Check the " +
                                                                                $"{USB_PD_Module_C2_Enums.Mode_value_VDO_VDO.DeclaredName()} value in VIF"), addToReport: false);
                                                                        }
                                                                    }
                                                                }


                                                            }
                                                            else
                                                            {
                                                                // A reply with only the header and no VDOs cannot
                                                                // match any fixed mode, so it fails.
                                                                obj4TestCase.UpdateTestResult(TestResult.Fail);
                                                                obj4TestCase.UpdateTestDesc(string.Format("Check the VDO in Discover Mode Ack at protocol index " +
                                                                    $"{VDisModePDMsg.ActualGlobalIndex}"), addToReport: false);
                                                            }
                                                            break;
                                                        }
                                                    // Non-fixed modes: each VDO is masked with every
                                                    // mode mask of every VIF SVID, not only the SVID
                                                    // matched to this reply. One VDO therefore receives
                                                    // a result per nonzero mask.
                                                    case SelectStatus.No:
                                                        {
                                                            //Mode Present Test


                                                            if (VDisModePDMsg.PdoList.Count > 1)
                                                            {
                                                                for (int nCnt = 1; nCnt < VDisModePDMsg.PdoList.Count; nCnt++)
                                                                {
                                                                    uint modeInPacket = VDisModePDMsg.PdoList[nCnt].PdoRawData;
                                                                    for (int svidIdx = 0; svidIdx < listSVIDInfo.Count; svidIdx++)
                                                                    {
                                                                        PD_VI_SVIDInfo svidInfo = listSVIDInfo[svidIdx];
                                                                        for (int i2 = 0; i2 < svidInfo.ModeList.Count; i2++)
                                                                        {
                                                                            //Check mask field
                                                                            if (svidInfo.ModeList[i2].uiModeMask != 0)
                                                                            {
                                                                                //check
                                                                                uint modeled = modeInPacket & svidInfo.ModeList[i2].uiModeMask;
                                                                                // Pass requires every mask bit to be set in the VDO.
                                                                                // Mask 0x0C with VDO 0x0D gives 0x0C and passes; VDO
                                                                                // 0x09 gives 0x08 and fails.
                                                                                if (modeled == (svidInfo.ModeList[i2].uiModeMask))
                                                                                {
                                                                                    obj4TestCase.UpdateTestResult(TestResult.Pass);
                                                                                }
                                                                                else
                                                                                {
                                                                                    obj4TestCase.UpdateTestDesc(string.Format("Bitwise AND of VDO {0} and {1} {2} Value is {3} is not matched",
                                                                                            modeInPacket, USB_PD_Module_C2_Enums.Mode_Mask.DeclaredName(), svidInfo.ModeList[i2].uiModeMask, modeled), addToReport: false);
                                                                                    obj4TestCase.UpdateTestResult(TestResult.Fail);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                // A zero mask would match any VDO, so it is only
                                                                                // reported as a VIF problem and no result is
                                                                                // recorded for it.
                                                                                obj4TestCase.UpdateTestDesc(string.Format("Check the {0} value in the VIF, expected 1h -FFFFFFFFh", USB_PD_Module_C2_Enums.Mode_Mask.DeclaredName()), addToReport: false);
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Unlike the fixed-mode case, a reply without VDOs
                                                                // only adds a description here and records no
                                                                // result.
                                                                obj4TestCase.UpdateTestDesc(string.Format("Check the VDO in Discover Mode Ack, Protcol index {0}", VDisModePDMsg.ActualGlobalIndex), addToReport: false);
                                                            }
                                                            break;
                                                        }
                                                    default:
                                                        {
                                                            // Any IsModeFixed value other than Yes or No fails
                                                            // this reply as a VIF setting problem.
                                                            obj4TestCase.UpdateTestDesc(string.Format($"Check the {USB_PD_Module_C2_Enums.Mode_Status_Resp.DeclaredName()} value in VIF"), addToReport: false);
                                                            obj4TestCase.UpdateTestResult(TestResult.Fail);
                                                            break;
                                                        }
                                                }

                                            }
                                            else
                                            {
                                                obj4TestCase.UpdateTestDesc(string.Format("{0} failed to respond for the Tester initiated " +
                                                    "Discover Mode, AMS Index {1}", OriginType.DUT.DeclaredName(), tistAtMP.AmsIndex), addToReport: false);
                                                obj4TestCase.UpdateTestResult(TestResult.Fail);
                                            }
                                        }
                                        else
                                        {
                                            m_ObjPD2Helper.UpdateInComplete_Seq(obj4TestCase, modeAMS);
                                        }
                                    }
                                }
                                else
                                {
                                    obj4TestCase.UpdateTestDesc(string.Format("{0} failed to respond for the Tester initiated " +
                                        "Discover SVID, AMS Index {1}", OriginType.DUT.DeclaredName(), tistAtMP.AmsIndex), addToReport: false);
                                    obj4TestCase.UpdateTestResult(TestResult.Fail);
                                }
                            }
                            else
                            {
                                m_ObjPD2Helper.UpdateInComplete_Seq(obj4TestCase, tistAtMP);
                            }
                        }
                    }
                }

            }
            catch (Exception err)
            {
                // Exceptions, including the out-of-range SVID lookup above, are logged, and the
                // method returns bResult as it stands.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex: err);
            }
            return bResult;
        }

        /// <summary>
        /// Checks bits 6..5 of the cable VDO. For revision 1.0 the expected value depends on
        /// vbudThroughCable and proceed; for revision 2.0 the field must equal the VIF
        /// Cable_VBUS_Current value. The incoming bVIFAvail is overwritten for 2.0 and not read for
        /// 1.0. Any other revision records nothing.
        /// </summary>
        private void Validate_VBUS_Current_Handling_Capability(PDTestResult subTestCase_5, bool vbudThroughCable, PDOData cableVDO,
                                                                    bool proceed, PD_Spec_Revision pdSpecRev, uint eprModeOrRes,
                                                                    bool bVIFAvail, PDMessage resMsg)
        {
            // ele is fetched before the try, so a failure in this lookup is not handled by the
            // catch below.
            PDOElement ele = cableVDO.GetPDOElement(PDOEnum.Cable_VBUS_Current);
            try
            {

                if (pdSpecRev == PD_Spec_Revision.RevsionStr_1_0)
                {
                    if (proceed)
                    {
                        if (ele != null)
                        {
                            if (vbudThroughCable)
                            {
                                // (raw >> 5) & 0x03 isolates bits 6..5. Raw 0x40 gives 2 and raw
                                // 0x20 gives 1, and both pass. A value of 0 or 3 records nothing
                                // in this branch.
                                if (((cableVDO.PdoRawData >> 5) & 0x03) == 0x1 || ((cableVDO.PdoRawData >> 5) & 0x03) == 0x2)
                                {
                                    subTestCase_5.UpdateTestResult(TestResult.Pass);
                                    subTestCase_5.UpdateTestDesc(string.Format("[{0}]B6..5:{1} is YES, {2} is {3} at protocol index {4}",
                                                                                TestResult.Pass.DeclaredName(), PDOEnum.B6_5_VBUS_current_handling_capability.DeclaredName(), USB_PD_Module_C2_Enums.VbusThroughCable.DeclaredName(),
                                                                                ele.Desc, resMsg.ActualGlobalIndex), addToReport: false);
                                }
                            }
                            else
                            {
                                // Without VBUS through the cable, the field must read 00b. A zero
                                // field records nothing.
                                if (((cableVDO.PdoRawData >> 5) & 0x03) != 0x00)
                                {
                                    subTestCase_5.UpdateTestResult(TestResult.Fail);
                                    subTestCase_5.UpdateTestDesc(string.Format("[{0}]B6..5:{1} is NO,but Reserved not set to 00b at protocol index {2}",
                                                                        TestResult.Fail.DeclaredName(), PDOEnum.B6_5_VBUS_current_handling_capability.DeclaredName(), resMsg.ActualGlobalIndex), addToReport: false);
                                }
                            }
                        }
                        else
                        {
                            // With proceed set, a missing Cable_VBUS_Current element fails the
                            // field.
                            subTestCase_5.UpdateTestResult(TestResult.Fail);
                            subTestCase_5.UpdateTestDesc(string.Format("[{0}]B6..5:Invalid {1} sent by DUT", TestResult.Fail.DeclaredName(), PDOEnum.Cable_VBUS_Current.DeclaredName()), addToReport: false);
                        }
                    }
                    else
                    {
                        // When proceed is false, this field fails without being read.
                        subTestCase_5.UpdateTestResult(TestResult.Fail);
                        subTestCase_5.UpdateTestDesc(string.Format("[{0}]B6..5:Invalid value in {1}", TestResult.Fail.DeclaredName(), PDOEnum.B6_5_VBUS_current_handling_capability.DeclaredName()), addToReport: false);
                    }
                }

                if (pdSpecRev == PD_Spec_Revision.RevsionStr_2_0)
                {
                    // The VIF value is read as a nullable Cable_VBUS_Current. A missing element,
                    // or a value of another type, ends up null, and TryGetVIFElementStatus_New
                    // then decides availability.
                    Cable_VBUS_Current? cableVbusCurrent_VIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().
                                                                        GetStaticPortElement(USB_PD_Module_C2_Enums.Cable_VBUS_Current)?.
                                                                        SpecVal as Cable_VBUS_Current?;
                    bVIFAvail = ModuleHelper.TryGetVIFElementStatus_New(cableVbusCurrent_VIF, subTestCase_5, USB_PD_Module_C2_Enums.Cable_VBUS_Current);
                    if (bVIFAvail)
                    {
                        // desc is built once and shared by the EPR and SPR mismatch branches.
                        string desc = $"[{TestResult.Fail.DeclaredName()}]B6..5:Mismatch in Cable_VBUS_Current parameter. VIF value = {(int)cableVbusCurrent_VIF.Value}, " +
                                        $"PD message value {ele.Desc} at protocol index {resMsg.ActualGlobalIndex}";
                        // eprModeOrRes 1 (EPR) and 0 (SPR) run the same comparison of bits 6..5
                        // against the integer value of the VIF enum; for example, raw 0x40 matches
                        // a VIF value of 2. Any other eprModeOrRes is reported as an invalid EPR
                        // Mode Capable value.
                        if (eprModeOrRes == 1)
                        {
                            //EPR mode
                            if ((((cableVDO.PdoRawData >> 5) & 0x03) != (int)cableVbusCurrent_VIF.Value))
                            {
                                subTestCase_5.UpdateTestResult(TestResult.Fail);
                                subTestCase_5.UpdateTestDesc(desc, addToReport: false);
                            }
                        }
                        else if (eprModeOrRes == 0) //spr
                        {
                            //SPR mode
                            if ((((cableVDO.PdoRawData >> 5) & 0x03) != (int)cableVbusCurrent_VIF.Value))
                            {
                                subTestCase_5.UpdateTestResult(TestResult.Fail);
                                subTestCase_5.UpdateTestDesc(desc, addToReport: false);
                            }
                        }
                        else
                        {
                            subTestCase_5.UpdateTestResult(TestResult.Fail);
                            subTestCase_5.UpdateTestDesc($"Invalid 'EPR Mode Capable' value sent by {OriginType.DUT.DeclaredName()}", addToReport: false);
                        }

                        //End of if (bVIFAvail)
                    }





                }

            }
            catch (Exception err)
            {
                // The exception is logged and not rethrown. Results recorded before it stay in
                // place.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex: err);
            }
        }

        /// <summary>
        /// Checks bit 4 of the cable VDO. For revision 1.0 it is the VBUS-through-cable flag,
        /// compared with the VIF VbusThroughCable status; for 2.0 it must be 0. Returns true only
        /// when the flag is 1 and the VIF says Yes. proceed is cleared only on a flag value other
        /// than 0 or 1, and is never set here.
        /// </summary>
        private bool ValidateS_VBUS_through_cable(ref bool proceed, PDOElement eleVbusThroughCable,
                                                    PDTestResult subTestCase_5, PD_Spec_Revision pdSpecRev, PDOData CableVDO, PDMessage resMsg)
        {
            bool vbuThroughCable = false;
            // The VIF lookup and availability check run before the try, so their failures are not
            // caught by this method. Only the 1.0 branch uses bVIFAvail.
            Status? vbusThroughCable_VIF = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().
                                                GetStaticPortElement(USB_PD_Module_C2_Enums.VbusThroughCable);
            bool bVIFAvail = ModuleHelper.TryGetVIFElementStatus_New(vbusThroughCable_VIF, subTestCase_5, USB_PD_Module_C2_Enums.VbusThroughCable);

            try
            {
                if (pdSpecRev == PD_Spec_Revision.RevsionStr_1_0)
                {
                    //Bit 4 Value = 1
                    if (bVIFAvail)
                    {
                        // A flag value of 1 returns true only when the VIF says Yes, and fails
                        // when it says No. Any other VIF status records nothing.
                        if (eleVbusThroughCable.ParamValue == 0x01)
                        {
                            if (vbusThroughCable_VIF == Status.Yes)
                            {
                                vbuThroughCable = true;
                            }
                            else if (vbusThroughCable_VIF == Status.No)
                            {
                                subTestCase_5.UpdateTestResult(TestResult.Fail);
                                subTestCase_5.UpdateTestDesc(string.Format($"[{TestResult.Fail.DeclaredName()}]B4:VIF field {USB_PD_Module_C2_Enums.VbusThroughCable.DeclaredName()} is {vbusThroughCable_VIF?.DeclaredName()}," +
                                                $"but {OriginType.DUT.DeclaredName()} {PDOEnum.VBUS_THROUGH_CABLE.DeclaredName()} sent Value {eleVbusThroughCable.ParamValue} at protocol index {resMsg.ActualGlobalIndex}"), addToReport: false);
                            }


                        }
                        else if (eleVbusThroughCable.ParamValue == 0x00)
                        {
                            //no vbus through cable
                            TestResult testResult = TestResult.NA;
                            // With a flag value of 0, VIF No passes and VIF Yes fails. Any other
                            // VIF status leaves NA, which is still recorded along with a
                            // description.
                            if (vbusThroughCable_VIF == Status.Yes)
                            {
                                testResult = TestResult.Fail;
                            }
                            else if (vbusThroughCable_VIF == Status.No)
                            {
                                testResult = TestResult.Pass;
                            }

                            subTestCase_5.UpdateTestResult(testResult);
                            subTestCase_5.UpdateTestDesc(string.Format($"[{testResult.DeclaredName()}]B4:VIF field {USB_PD_Module_C2_Enums.VbusThroughCable.DeclaredName()} is {vbusThroughCable_VIF?.DeclaredName()}," +
                                                $"{OriginType.DUT.DeclaredName()} {PDOEnum.VBUS_THROUGH_CABLE.DeclaredName()} sent Value {eleVbusThroughCable.ParamValue} at protocol index {resMsg.ActualGlobalIndex}"), addToReport: false);
                        }
                        else
                        {
                            // A value other than 0 or 1 fails and clears proceed for the caller.
                            subTestCase_5.UpdateTestResult(TestResult.Fail);
                            subTestCase_5.UpdateTestDesc(string.Format($"[{TestResult.Fail.DeclaredName()}]B4:Invalid value in {PDOEnum.VBUS_THROUGH_CABLE.DeclaredName()}"), addToReport: false);
                            proceed = false;
                        }
                    }
                }

                if (pdSpecRev == PD_Spec_Revision.RevsionStr_2_0)
                {
                    //Reserved field
                    if (((CableVDO.PdoRawData >> 4) & 0x01) != 0x00)
                    {
                        subTestCase_5.UpdateTestResult(TestResult.Fail);
                        subTestCase_5.UpdateTestDesc($"B4:(Passive Cable VDO): {OriginType.DUT.DeclaredName()} Sent Invalid message: Reserved bit :B4" +
                                                        $" at protocol index {resMsg.ActualGlobalIndex}", addToReport: false);
                    }

                }

            }
            catch (Exception err)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex: err);
            }

            // If an exception was logged, the flag keeps whatever value it held at that point.
            return vbuThroughCable;
        }

        /// <summary>
        /// For revision 2.0, checks the VPD VDO field by field. Any other revision is marked Pass
        /// without inspection. The sub-checks write into subTestCase_5 in a fixed order, and then
        /// one summary line is chosen from the resulting TestResult.
        /// </summary>
        private void Validate_VPD_VDO(PD_Spec_Revision pdSpecRev, PDTestResult subTestCase_5, PDOData CableVDO)
        {
            try
            {
                if (pdSpecRev != PD_Spec_Revision.RevsionStr_2_0)
                {
                    subTestCase_5.UpdateTestResult(TestResult.Pass);
                    return;
                }

                // The summary below reads subTestCase_5.TestResult after these checks, so it must
                // stay after the last of them.
                ValidateVPD_HW_Version(CableVDO, subTestCase_5);
                ValidateVPD_FW_Version(CableVDO, subTestCase_5);
                ValidateVPD_VDO_Version(CableVDO, subTestCase_5);
                ValidateVPD_Reserved_B20_17(CableVDO, subTestCase_5);
                ValidateVPD_Max_VBUS_Voltage(CableVDO, subTestCase_5);
                ValidateVPD_Reserved_B13(CableVDO, subTestCase_5);
                ValidateVPD_ChargeThroughFields(CableVDO, subTestCase_5);

                // Only Pass yields the valid-VDO line. Any other result, such as Fail, NA or
                // NoResp, yields the invalid-VDO line.
                subTestCase_5.UpdateTestDesc(subTestCase_5.TestResult == TestResult.Pass 
                                                ? $"{OriginType.DUT.DeclaredName()} sent valid VPD VDO." 
                                                : $"{OriginType.DUT.DeclaredName()} sent invalid VPD VDO.", addToReport: false);
            }
            catch (Exception ex)
            {
                // Unlike the other validators here, this one rethrows after logging, so the caller
                // receives the exception.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
                throw;
            }
        }

        /// <summary>
        /// A missing HW version element fails. Otherwise, when the VIF element is available, the
        /// element must equal the VIF cableVPD_HW_version value. A match adds nothing to the
        /// result.
        /// </summary>
        private void ValidateVPD_HW_Version(PDOData cableVDO, PDTestResult subTestCase_5)
        {
            PDOElement pDOElement = cableVDO.GetPDOElement(PDOEnum.Vendor_Defined_HW_version_of_the_VCONN_Powered_Device, "");
            if (pDOElement == null)
            {
                subTestCase_5.UpdateTestResult(TestResult.Fail);
                subTestCase_5.UpdateTestDesc($"{PDOEnum.Vendor_Defined_HW_version_of_the_VCONN_Powered_Device.DeclaredName()} is not present in PD message.", addToReport: false);
            }
            else
            {
                VIFElementClass VIFcableVPD_HW_version = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.cableVPD_HW_version);
                // When the VIF element is unavailable, TryGetVIFElementStatus_New receives
                // subTestCase_5 and no comparison is made here.
                if (ModuleHelper.TryGetVIFElementStatus_New(VIFcableVPD_HW_version, subTestCase_5, USB_PD_Module_C2_Enums.cableVPD_HW_version))
                {
                    if (pDOElement.ParamValue != VIFcableVPD_HW_version.SpecVal)
                    {
                        subTestCase_5.UpdateTestResult(TestResult.Fail);
                        subTestCase_5.UpdateTestDesc($"Mismatch in VPD HW version. VIF value = {VIFcableVPD_HW_version.SpecVal} , PD message = {pDOElement.ParamValue}", addToReport: false);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same pattern as the HW check, compared against the VIF cableVPD_FW_Version
        /// value: a missing element fails, a mismatch fails, and a match adds nothing.
        /// </summary>
        private void ValidateVPD_FW_Version(PDOData cableVDO, PDTestResult subTestCase_5)
        {
            PDOElement pDOElement = cableVDO.GetPDOElement(PDOEnum.Vendor_Defined_FW_version_of_the_VCONN_Powered_Device, "");
            if (pDOElement == null)
            {
                subTestCase_5.UpdateTestResult(TestResult.Fail);
                subTestCase_5.UpdateTestDesc($"{PDOEnum.Vendor_Defined_FW_version_of_the_VCONN_Powered_Device.DeclaredName()} is not present in PD message.", addToReport: false);
            }
            else
            {
                VIFElementClass VIFcableVPD_FW_Version = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.cableVPD_FW_Version);
                if (ModuleHelper.TryGetVIFElementStatus_New(VIFcableVPD_FW_Version, subTestCase_5, USB_PD_Module_C2_Enums.cableVPD_FW_Version))
                {
                    if (pDOElement.ParamValue != VIFcableVPD_FW_Version.SpecVal)
                    {
                        subTestCase_5.UpdateTestResult(TestResult.Fail);
                        subTestCase_5.UpdateTestDesc($"Mismatch in VPD FW version. VIF value = {VIFcableVPD_FW_Version.SpecVal} , PD message = {pDOElement.ParamValue}", addToReport: false);
                    }
                }
            }
        }

        /// <summary>
        /// Bits 23..21 must be 000b. Unlike the HW and FW checks, a missing element is not failed
        /// here.
        /// </summary>
        private void ValidateVPD_VDO_Version(PDOData cableVDO, PDTestResult subTestCase_5)
        {
            PDOElement pDOElement = cableVDO.GetPDOElement(PDOEnum.cableVPD_VDO_Version, "");
            if ((pDOElement != null) && (pDOElement.ParamValue != 0x00))
            {
                subTestCase_5.UpdateTestResult(TestResult.Fail);
                subTestCase_5.UpdateTestDesc($"B23…21: VDO Version must be 000b", addToReport: false);
            }
        }


    }
}
