/*
 * Validates a USB PD physical-layer collision-avoidance test against the captured message list and
 * two stored high-speed ADC captures. For each supported PD mode, Validate finds the mode's packet
 * window and calls VerifySubSeq three times in a chain: each call returns the index just past the
 * BIST message (or its response) it found, and the next call searches from there. The first BIST
 * is expected to get a GoodCRC; the next two are expected to get none. Validate then registers
 * those two BIST messages and their AMSs in the helper's ignore list, checks bit patterns in the
 * stream, and decodes the ADC captures for the alternating-bits and continuous-zeros checks. Each
 * mode's results are nested under one main result, and the finally block switches off the tester's
 * noise and alternating-pattern settings.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TestCaseHelper;
using SelvaDex;
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;


using Flir.Atlas.Image;
using Flir.Atlas.Live;


using USB_PDModule.USBPD_Rev2;
namespace USB_PDModule.USBPD_Rev2.Phylayer_Test_cases
{
    class TEST_PD_PHY_ALL_3_Collision_Avoidance : USBPD_2_TestCase
    {
        /// <summary>
        /// Holds the test condition of the mode currently being validated; Validate overwrites it
        /// on each loop pass before using it.
        /// </summary>
        PDM_TestConditions currentTestCondition;
        #region Parameters
        #region Property
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        #endregion
        #region Variable
        SOP_TYPE soptyp = SOP_TYPE.STT_SOP;
        /// <summary>
        /// Pairs of mode index and mode details, refilled from the helper at the start of Validate;
        /// VerifySubSeq reads the spec revision from it by mode index.
        /// </summary>
        List<KeyValuePair<int, PDModeDetails>> ModeDetails = null;
        List<AtomicMessageSequence> AMSList = null;
        /// <summary>
        /// The whole captured message list for port A, which Validate and the search helpers index
        /// by global message index.
        /// </summary>
        List<PDMessage> MsgLst = null;
        #endregion

        #region Constructor
        /// <summary>
        /// Fixes the PD version check to PD2X and reads from the host whether the current test's
        /// firmware implementation is active, which Configure relies on.
        /// </summary>
        public TEST_PD_PHY_ALL_3_Collision_Avoidance(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            this.m_SupportedPDVersion = SupportedPDMode.PD2X_CHECK;
            this.soptyp = SOP_TYPE.STT_SOP;
            this.ModeDetails = new List<KeyValuePair<int, PDModeDetails>>();
            this.AMSList = new List<AtomicMessageSequence>();
            this.MsgLst = new List<PDMessage>();
            this.IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        #endregion
        #endregion
        #region Pre-Config
        public override bool PreConfigure()
        {
            return base.PreConfigure();

        }
        #endregion

        #region Configration
        /// <summary>
        /// Runs the base configuration only when the firmware implementation flag is set; it
        /// returns true whether or not that branch runs, and an exception is logged rather than
        /// rethrown.
        /// </summary>
        public override bool Configure()
        {
            bool retval = true;
            try
            {
                if (IsFWImple)
                {
                    retval = true;
                    base.Configure();
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retval;
        }
        #endregion

        #region ConstructAfterPDCMessageGroup
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool retVal = false;
            try
            {

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }
        #endregion

        #region Validation
        /// <summary>
        /// Builds one child result per supported mode under a "Main Test" result and returns the
        /// main result even after an exception, so callers always get an object back.
        /// </summary>
        public override PDTestResult Validate()
        {
            PDTestResult PD_Result_data = new PDTestResult("Main Test", "");
            #region Var
            PDTestResult PD3Result, BadGoodCRCCap, BadGoodCRCTran;
            PD_PORT_Type PDPort_Type = PD_PORT_Type.PORT_TYPE_A;
            SOP_TYPE sop = SOP_TYPE.STT_SOP;
            HSADCDUTType DUTType = HSADCDUTType.PD;
            HSADCVcVltLev vc = HSADCVcVltLev.VC_2_7V;
            int StartIndex = 0;
            #endregion
            // Any exception inside the mode loop ends validation of all remaining modes; results
            // added so far are still returned, and the finally block still runs.
            try
            {
                base.Validate();
                ModeDetails = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                AMSList = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                PD3Result = new PDTestResult("PD3 Mode", "");
                BadGoodCRCCap = new PDTestResult("Alternating 0's and 1's for 200us", "TEST.PD.PHY.ALL.3#1");
                BadGoodCRCTran = new PDTestResult("Continuous 0's for 195us", "TEST.PD.PHY.ALL.3#2");
                MsgLst = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                PDPort_Type = PD_PORT_Type.PORT_TYPE_A;
                sop = SOP_TYPE.STT_SOP;
                DUTType = HSADCDUTType.PD;
                // This default is only a starting value; SetHSADCUUTType assigns vc through its
                // out parameter for each mode.
                vc = HSADCVcVltLev.VC_3_3V;
                for (int icnt = 0; icnt < ModeDetails.Count; icnt++)
                {
                    currentTestCondition = ModeDetails[icnt].Value.TestCondition;
                    sop = SOP_TYPE.STT_SOP;
                    if (!(m_ObjPD2Helper.ExecuteOnTestCondition(currentTestCondition)))
                    {
                        // sop is reset for each mode, so STT_SOP1 applies only to this mode.
                        sop = SOP_TYPE.STT_SOP1;
                    }
                    // PDPort_Type and DUTType are passed by ref, so a mode starts from the values
                    // the previous mode left behind before the helper adjusts them; all three
                    // values select and decode the ADC captures further down.
                    m_ObjPD2Helper.SetHSADCUUTType(currentTestCondition, ref PDPort_Type, ref DUTType, out vc);
                    // The result is named after the mode's test condition, and a null name becomes
                    // an empty string.
                    PD3Result = new PDTestResult(ModeDetails[icnt].Value.TestConditionName ?? "", "");
                    BadGoodCRCCap = new PDTestResult("Alternating 0's and 1's for 200us", "TEST.PD.PHY.ALL.3#1");
                    BadGoodCRCTran = new PDTestResult("Continuous 0's for 195us", "TEST.PD.PHY.ALL.3#2");

                    // The search bounds come from the mode's assertion packet window in the
                    // message list; an index of zero is treated below as not found, the same as a
                    // negative one.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(icnt, out int globalStInd, out int glbSpInd, MsgLst, false);
                    if (globalStInd > 0 && glbSpInd > 0)
                    {
                        #region Tester's BIST message
                        StartIndex = globalStInd;
                        // Chains the start index: if the BIST is at index 10 and its GoodCRC at
                        // 11, the call returns 12, and the next search begins there. If it returns
                        // -1, the following calls fail with "Tester's BIST message is missing."
                        StartIndex = VerifySubSeq(icnt, StartIndex, PD3Result, true, MsgLst, glbSpInd, sop, out PDMessage BistInit);
                        #endregion

                        // For this second BIST no GoodCRC is expected, so a response found after
                        // it gives a warning rather than a pass.
                        StartIndex = VerifySubSeq(icnt, StartIndex, BadGoodCRCCap, false, MsgLst, glbSpInd, sop, out PDMessage BistInitAlt);
                        // When no BIST was found, BistInitAlt holds a fresh PDMessage, not null,
                        // so this type check is what separates a real BIST from the placeholder.
                        if (BistInitAlt.msgType == MsgType.MSGTYP_BIST)
                        {
                            #region Ignore List for DUT GoodCRC for BIST-1s and 0s
                            // Registers the BIST message by its global index (INDEX) and, next,
                            // the AMS that contains it (ORDERMATCH by AMS index) in the helper's
                            // ignore list.
                            ComValIgnMod GC1 = new ComValIgnMod(BistInitAlt.ActualGlobalIndex, false
                             , CommonValTypeEn.INDEX, false, null, false, AMSName.OTHER, MsgType.MSGTYP_NONE, VDM_CMD.VDM_CMD_ERR, VDM_CMD_Type.INIT);
                            m_ObjPD2Helper.IgnoreList.Add(GC1);
                            // If the lookup returns null, reading AmsIndex throws, and the outer
                            // catch ends validation of every remaining mode.
                            AtomicMessageSequence atomicMessage1 = AMSList.GetAMSForMsg(BistInitAlt.ActualGlobalIndex, false);//Device Policy Manager requests Protocol Layer Message Reception with GoodCRC AMS 
                            ComValIgnMod GC1_1 = new ComValIgnMod(atomicMessage1.AmsIndex, true,
                            CommonValTypeEn.ORDERMATCH, false, null, false, AMSName.OTHER, MsgType.MSGTYP_NONE, VDM_CMD.VDM_CMD_ERR, VDM_CMD_Type.INIT);
                            m_ObjPD2Helper.IgnoreList.Add(GC1_1);
                            #endregion
                        }

                        // Third search in the chain, starting where the previous call left off;
                        // again a GoodCRC from the DUT gives a warning.
                        StartIndex = VerifySubSeq(icnt, StartIndex, BadGoodCRCTran, false, MsgLst, glbSpInd, sop, out PDMessage BistInitCont0);
                        if (BistInitCont0.msgType == MsgType.MSGTYP_BIST)
                        {
                            #region Ignore List for DUT GoodCRC for BIST-1s and 0s
                            ComValIgnMod GC2 = new ComValIgnMod(BistInitCont0.ActualGlobalIndex, false
                             , CommonValTypeEn.INDEX, false, null, false, AMSName.OTHER, MsgType.MSGTYP_NONE, VDM_CMD.VDM_CMD_ERR, VDM_CMD_Type.INIT);
                            m_ObjPD2Helper.IgnoreList.Add(GC2);
                            AtomicMessageSequence atomicMessage2 = AMSList.GetAMSForMsg(BistInitCont0.ActualGlobalIndex, false);//Device Policy Manager requests Protocol Layer Message Reception with GoodCRC AMS 
                            ComValIgnMod GC2_1 = new ComValIgnMod(atomicMessage2.AmsIndex, true,
                            CommonValTypeEn.ORDERMATCH, false, null, false, AMSName.OTHER, MsgType.MSGTYP_NONE, VDM_CMD.VDM_CMD_ERR, VDM_CMD_Type.INIT);
                            m_ObjPD2Helper.IgnoreList.Add(GC2_1);
                            #endregion
                            #region Cont 0's Missing Capture
                            // Counts the zero-valued entries in the bits captured with the third
                            // BIST. Fewer than 56 fails the sub-result: for example, 40 zeros
                            // fails, while 56 or more leaves the result from VerifySubSeq
                            // unchanged.
                            List<short> listCont0Def = BistInitCont0.AdditionalBits.FindAll(x => x == 0);
                            if (listCont0Def.Count < 56)
                            {
                                BadGoodCRCTran.UpdateTestResult(AppFrameWork.TestResult.fail);
                                BadGoodCRCTran.UpdateTestDesc("Tester capture is missing", -1);
                            }
                            #endregion
                        }

                        // The bit-pattern check needs both BIST messages, because the stream
                        // message it inspects must lie between their global indices; if either is
                        // missing, the mode is marked as an incomplete capture.
                        if (BistInitCont0.msgType == MsgType.MSGTYP_BIST && BistInitAlt.msgType == MsgType.MSGTYP_BIST)
                        {
                            // Takes the first message of unknown type strictly between the two
                            // BIST messages, for example index 15 when the BISTs sit at 12 and 20.
                            PDMessage GoodCRCMessage = MsgLst.Find(x => x.msgType == MsgType.MSGTYP_UNKNOWN && x.ActualGlobalIndex > BistInitAlt.ActualGlobalIndex && x.ActualGlobalIndex < BistInitCont0.ActualGlobalIndex);
                            #region Validate BIST-1s and 0s
                            if (GoodCRCMessage != null)
                            {
                                int Length = 0,Consecutive_Length = 0;
                                // Walks adjacent bit pairs. A pair counts as alternating when its
                                // AND is 0 and its OR is 1, which holds for (0,1) and (1,0) but
                                // not for (0,0), (1,1), or a pair like (2,0).
                                for (int i = 0; i < GoodCRCMessage.AdditionalBits.Count - 1; i++)
                                {
                                    int and_op = GoodCRCMessage.AdditionalBits[i] & GoodCRCMessage.AdditionalBits[i + 1];
                                    int or_op = GoodCRCMessage.AdditionalBits[i] | GoodCRCMessage.AdditionalBits[i + 1];

                                    if ((and_op == 0) && (or_op == 1))
                                    {
                                        Length = Length + 1;
                                        // The 51st alternating pair passes the sub-result and
                                        // stops the scan at once.
                                        if (Length > 50)
                                        {
                                            BadGoodCRCCap.UpdateTestResult(AppFrameWork.TestResult.pass);
                                            break;
                                        }

                                    }
                                    else
                                    {
                                        // Non-alternating pairs are counted across the whole scan,
                                        // not in a run, and the count is never reset. From the
                                        // fourth such pair on, each one marks a fail and adds a
                                        // description, and this can happen before the scan later
                                        // reaches the pass branch.
                                        Consecutive_Length = Consecutive_Length + 1;
                                        if (Consecutive_Length > 3)
                                        {
                                            BadGoodCRCCap.UpdateTestResult(AppFrameWork.TestResult.fail);
                                            BadGoodCRCCap.UpdateTestDesc("Expected Sequence is missing", -1);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // No message of unknown type lay between the two BIST messages, so
                                // the alternating-bits sub-result fails.
                                BadGoodCRCCap.UpdateTestResult(AppFrameWork.TestResult.fail);
                            }
                            #endregion
                        }
                        else
                        {
                            PD3Result.UpdateTestResult(AppFrameWork.TestResult.fail);
                            PD3Result.UpdateTestDesc("Incomplete capture", -1);
                        }

                    }
                    else
                    {
                        // The mode's packet window was not found, so all three searches are
                        // skipped; the ADC capture checks below still run for this mode.
                        PD3Result.UpdateTestResult(AppFrameWork.TestResult.fail);
                        PD3Result.UpdateTestDesc("Incomplete capture. Please check the setup and re-run the test case", -1);
                    }

                    #region Validate BIST-1s and 0s
                    bool retflag;
                    // Fetches the stored ADC capture for the alternating-bits case, selected by
                    // DUT type and voltage level; retflag reports whether one was found.
                    string dsFile = AppFrameWork.FWAppObj.FWHost.RTDataManager.HSADCCfg.GetCapture(HSADCUserDat.Bad_BIST_75, DUTType, vc, out retflag);
                    if (retflag)
                    {
                        AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Info, "Referred : " + dsFile + " for validation", AppFrameWork.DebLogIdentifier.Validation);
                        PDProtocolDecode protocol = new PDProtocolDecode(PDPort_Type);

                        // Decodes the capture file into protocol messages for the port type chosen
                        // above before the helper checks the alternating 0s and 1s.
                        protocol.Init_Msg(dsFile, true, false);
                        m_ObjPD2Helper.ValidateCollisionAvoidance_Alt_1s_0s(BadGoodCRCCap, protocol, sop);
                    }
                    else
                    {
                        // A missing capture fails the overall test case result rather than the
                        // alternating-bits sub-result, and the loop goes on to the
                        // continuous-zeros check.
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.fail);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Incomplete capture. Please run the test case again", -1);
                        AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Info, "Capture for alternating 0's and 1's is missing", AppFrameWork.DebLogIdentifier.Validation);
                    }
                    #endregion

                    #region Validate Cont. 0's
                    // Same lookup as above, but for the continuous-zeros capture; retflag is
                    // reused and overwritten here.
                    string dsFileCont0 = AppFrameWork.FWAppObj.FWHost.RTDataManager.HSADCCfg.GetCapture(HSADCUserDat.Bad_BIST_50, DUTType, vc, out retflag);
                    if (retflag)
                    {
                        AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Info, "Referred : " + dsFileCont0 + " for validation", AppFrameWork.DebLogIdentifier.Validation);
                        PDProtocolDecode protocol = new PDProtocolDecode(PDPort_Type);
                        protocol.Init_Msg(dsFileCont0, true, false);
                        // These numbers are passed to the bus-idle check exactly as written.
                        NoiseValidationParam det = new NoiseValidationParam(210, false, 250);
                        m_ObjPD2Helper.ValidateBIST_BusIdle3(BadGoodCRCTran, protocol, sop, det);
                    }
                    else
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.fail);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Incomplete capture. Please run the test case again", -1);
                        AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Info, "Capture for continuous 0's is missing", AppFrameWork.DebLogIdentifier.Validation);
                    }
                    #endregion

                    // Both sub-results are nested under the mode result whatever state they
                    // reached, including when the searches above were skipped.
                    PD3Result.AddTest(BadGoodCRCCap);
                    PD3Result.AddTest(BadGoodCRCTran);

                    PD_Result_data.AddTest(PD3Result);
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            finally
            {
                // Runs whether validation finished or threw, so after every run the bus-idle noise
                // is disabled and the alternating 0/1 BIST configuration is switched off.
                m_ObjConfHelp.m_objPDCtrl.DisableBusIdleNoise(true);
                m_ObjConfHelp.m_objPDCtrl.Config_BIST_Alternate_0_1(false, false);
            }
            return PD_Result_data;
        }

        /// <summary>
        /// Maps the module-wide device type to the matching ADC DUT type, for example HUB to HUB
        /// and PERIPHERAL2 to PPM2; for any device type not listed, the argument is returned
        /// unchanged.
        /// </summary>
        private static HSADCDUTType MapDUTType(HSADCDUTType DUTTy)
        {

            if (ModuleHelper.DUTType == USBPDDeviceType.AUDIOADAPTER)
            {
                DUTTy = HSADCDUTType.ADPT;
            }
            else if (ModuleHelper.DUTType == USBPDDeviceType.CABLE)
            {
                DUTTy = HSADCDUTType.CBL;
            }
            else if (ModuleHelper.DUTType == USBPDDeviceType.HUB)
            {
                DUTTy = HSADCDUTType.HUB;
            }
            else if (ModuleHelper.DUTType == USBPDDeviceType.NBPD)
            {
                DUTTy = HSADCDUTType.NBPD;
            }
            else if (ModuleHelper.DUTType == USBPDDeviceType.PERIPHERAL)
            {
                DUTTy = HSADCDUTType.PPM;
            }
            else if (ModuleHelper.DUTType == USBPDDeviceType.PERIPHERAL2)
            {
                DUTTy = HSADCDUTType.PPM2;
            }

            return DUTTy;
        }

        /// <summary>
        /// Searches the message list between the given indices for a BIST message received on SOP
        /// and records the result on the overall test case. A match passes, with its packet index
        /// and details attached; no match fails; an exception is only logged.
        /// </summary>
        private void ValidateFirstBISTMsg(int stInd, int spInd)
        {
            try
            {
                ValidateMsgSeq SourceCapsMsg = new ValidateMsgSeq(MsgType.MSGTYP_BIST, true, 0, SOP_TYPE.STT_SOP, 0, MsgTypeSec.BUFINDrx);
                PDMessage BistMessage = m_ObjPD2Helper.GetPDMsgFromList(MsgLst, SourceCapsMsg, stInd, false, spInd);
                if (BistMessage == null)
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.fail);
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Couldn't capture Tester's BIST message", -1);
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc(SelvaDex.UsbPDHelper.PacketDesc + BistMessage.ActualGlobalIndex, -1);
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.pass);
                    ObjTestCaseDetails.TestResultObject.MapPacketDetails(BistMessage);
                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Finds the tester's message of the given type and SOP that comes after skipping iOccurInd
        /// earlier matches, and checks only the list entry right after it. A GoodCRC passes when
        /// the message is supported and warns when it is not; a missing or different reply does the
        /// reverse. A null isSup leaves the result unchanged, and no matching tester message at all
        /// fails.
        /// </summary>
        public void VerifyGoodCRCResponse(List<PDMessage> msgList, MsgType msg, SOP_TYPE sop, Status? isSup, PDTestResult pdtest, int iOccurInd)
        {
            try
            {
                bool blnFound = false;
                int iOccur = 0;
                for (int i = 0; i < msgList.Count; i++)
                {
                    if (msgList[i].sopType == sop && msgList[i].msgType == msg && msgList[i].IsTesterMsg == true)
                    {
                        // Skips the earlier matches, so iOccurInd is zero-based: 0 checks the
                        // first tester message of this type, and 1 checks the second.
                        if (iOccur < iOccurInd)
                        {
                            iOccur++;
                            continue;
                        }
                        blnFound = true;
                        int resnextAddress = (i + 1);
                        bool ispacketmiss = false;
                        bool isGoodCRC = false;
                        if (resnextAddress < msgList.Count)
                        {
                            // A reply must come from the DUT; if the next entry is another tester
                            // message, or there is no next entry, the response counts as missing.
                            if (msgList[resnextAddress].IsTesterMsg == false)
                            {
                                if ((msgList[resnextAddress].msgType == MsgType.MSGTYP_GOOD_CRC))
                                {
                                    isGoodCRC = true;
                                }
                                else
                                {
                                    ispacketmiss = true;

                                    // Only Reject/Wait and NotSupported replies add a description;
                                    // any other non-GoodCRC reply is just counted as missing.
                                    if ((msgList[resnextAddress].msgType == MsgType.MSGTYP_REJECT_WAIT) || (msgList[resnextAddress].msgType == MsgType.MSGTYP_NOTSUPPT))
                                    {
                                        pdtest.UpdateTestDesc("Received unexpected message " + msgList[resnextAddress].msgType.DeclaredName(), -1);
                                    }
                                }
                            }
                            else
                                ispacketmiss = true;
                        }
                        else
                        {
                            ispacketmiss = true;
                        }

                        if (isGoodCRC == true)
                        {
                            if (isSup == Status.supported)
                                pdtest.UpdateTestResult(AppFrameWork.TestResult.pass);
                            else if (isSup == Status.notsupported)
                            {
                                pdtest.UpdateTestResult(TestResult.warning);
                                pdtest.UpdateTestDesc("DUT responded with GoodCRC for " + msg.ToString() + " Message", -1);
                            }
                        }
                        if (ispacketmiss == true)
                        {
                            if (isSup == Status.supported)
                            {
                                pdtest.UpdateTestResult(TestResult.warning);
                                pdtest.UpdateTestDesc("DUT failed to respond with GoodCRC for " + msg.ToString() + " Message", -1);
                            }
                            else if (isSup == Status.notsupported)
                                pdtest.UpdateTestResult(TestResult.pass);
                        }
                        break;
                    }
                }
                if (!blnFound)
                {
                    pdtest.UpdateTestResult(AppFrameWork.TestResult.fail);
                    pdtest.UpdateTestDesc("Tester could not send " + msg.ToString() + " Message.", -1);
                }
            }
            catch (Exception exp)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "ComplianceTest : VerifyGoodCRCResponse() -> ", exp);
            }
        }

        /// <summary>
        /// Finds the next BIST message on the given SOP from prevInd up to glbSpInd, records its
        /// index on testRes, and returns the position where the next search should start. That
        /// position is just past the BIST, or just past its response when one is found, and -1 when
        /// no BIST is found, prevInd is negative, or an exception occurs.
        /// </summary>
        public int VerifySubSeq(int modeInd, int prevInd, PDTestResult testRes, bool isGCExp, List<PDMessage> MsgLst, int glbSpInd, SOP_TYPE sop, out PDMessage BISTInit)
        {
            // Given a value up front so that callers can read msgType even when no BIST is found
            // or an exception is thrown.
            BISTInit = new PDMessage();
            int retVal = -1;
            try
            {
                if (prevInd >= 0)
                {
                    // Read from the mode details; it is not used later in this method.
                    PD_Spec_Revision reqRev = ModeDetails[modeInd].Value.rev;

                    ValidateMsgSeq SourceCapsMsg = new ValidateMsgSeq(MsgType.MSGTYP_BIST, true, 0, sop, 0, MsgTypeSec.BUFINDrx);
                    PDMessage BistMessage = m_ObjPD2Helper.GetPDMsgFromList(MsgLst, SourceCapsMsg, prevInd, true, glbSpInd);
                    if (BistMessage != null)
                    {
                        int BISTMsgInd = BistMessage.ActualGlobalIndex;
                        retVal = BISTMsgInd + 1;
                        testRes.ProtCaptureIndex = BISTMsgInd;
                        testRes.UpdateTestDesc(UsbPDHelper.PacketDesc + BISTMsgInd, -1);
                        // Reads the message by using its global index as a position in the list,
                        // which relies on the list position matching ActualGlobalIndex.
                        BISTInit = MsgLst[BISTMsgInd];

                        int goodCRCInd = -1;
                        // Searches for the DUT's response from just after the BIST; an index of 0
                        // or less counts as no response.
                        m_ObjPD2Helper.GetPDMsgResponseFromList(MsgLst, retVal, SourceCapsMsg, out goodCRCInd, true, true);
                        if (goodCRCInd > 0)
                        {
                            retVal = goodCRCInd + 1;
                            // When no GoodCRC is expected, any response at all gives a warning,
                            // even one that is not a GoodCRC.
                            if (!isGCExp)
                            {
                                testRes.UpdateTestResult(TestResult.warning);
                                testRes.UpdateTestDesc("DUT responds with GoodCRC message", -1);
                            }
                            else
                            {
                                // When a GoodCRC is expected, the response must be of that type to
                                // pass; any other reply gives a warning.
                                PDMessage GCMsgInp = MsgLst[goodCRCInd];
                                if (GCMsgInp.msgType != MsgType.MSGTYP_GOOD_CRC)
                                {
                                    testRes.UpdateTestResult(TestResult.warning);
                                    testRes.UpdateTestDesc("DUT GoodCRC is missing", -1);
                                }
                                else
                                {
                                    testRes.UpdateTestResult(TestResult.pass);
                                }
                            }
                        }
                        else
                        {
                            // With no response found, the result is a pass only when no GoodCRC
                            // was expected.
                            if (isGCExp)
                            {
                                testRes.UpdateTestResult(TestResult.warning);
                                testRes.UpdateTestDesc("DUT goodCRC is missing", -1);
                            }
                            else
                            {
                                testRes.UpdateTestResult(TestResult.pass);
                            }

                        }
                    }
                    else
                    {
                        testRes.UpdateTestResult(AppFrameWork.TestResult.fail);
                        testRes.UpdateTestDesc("Tester's BIST message is missing", -1);
                    }
                }
                else
                {
                    testRes.UpdateTestResult(AppFrameWork.TestResult.fail);
                    testRes.UpdateTestDesc("Tester's BIST message is missing.", -1);
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return retVal;
        }

        #endregion

    }
}
