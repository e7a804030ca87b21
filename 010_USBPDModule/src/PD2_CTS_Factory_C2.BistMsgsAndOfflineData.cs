/*
 * Helpers for PD2 compliance tests that read the captured CC-line message list in
 * objHelper.m_StrmSrv, change shared objHelper settings and pause execution. The message lookups
 * scan either that list or a list passed in, and return null when nothing matches, so callers must
 * check the result. Config_VDM_PriorTo_PDC replaces objHelper.configvdm and clears the
 * IsVDM3AConfig flag, so the flag must be set again before each call that needs it. Most methods
 * catch their own exceptions, logging some of them, and return whatever partial result they hold.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using TestCaseHelper;
using BeltaRex;
using SelvaDex;
using Flir.Atlas.Image;

namespace USB_PDModule
{
    /// <summary>
    /// 13.9.2 TDA_2_1_3_2_BMC_PHY_MSG
    /// </summary>
    public partial class PD2_CTS_Factory_C2
    {
        /// <summary>
        /// Scans forward from startind and returns the first BIST message whose secondary type
        /// equals valMsgtype, or null. nextmsgstartcnt is set to the list count after the scan
        /// whether or not a match was found, so a follow-up search resumes past every message
        /// captured so far rather than just past the match. It stays 0 if an exception is thrown
        /// before that point. A startind at or beyond the count skips the loop and returns null.
        /// </summary>
        private PDMessage GetBISTstart_stopmsg(int startind, MsgTypeSec valMsgtype, out int nextmsgstartcnt)
        {
            PDMessage findmsg = null;
            nextmsgstartcnt = 0;
            try
            {
                PDMessage tmpdata = null;
                for (int i = startind; i < objHelper.m_StrmSrv.GetCCLineMsg.Count; i++)
                {
                    tmpdata = objHelper.m_StrmSrv.GetCCLineMsg[i];
                    if (tmpdata.msgType == MsgType.BIST && tmpdata.msgTypeSec == valMsgtype)
                    {
                        findmsg = objHelper.m_StrmSrv.GetCCLineMsg[i];
                        break;
                    }

                }
                nextmsgstartcnt = objHelper.m_StrmSrv.GetCCLineMsg.Count;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Api, "ComplianceTest : getBISTstart_stopmsg() -> ", ex);
            }
            return findmsg;
        }

        /// <summary>
        /// Starting from the first PR swap message, chooses which message's reply counts. If the
        /// first reply is missing or is not a Reject, the first message itself is returned. After a
        /// Reject, the method checks up to ten further matches, requesting each one by passing i as
        /// the third ValidateMsgSeq argument. A Reject reply moves on to the next match, an Accept
        /// stores that match, and a missing or other reply returns the first message at once.
        /// </summary>
        public PDMessage CheckPRSwap_WaitResponse(List<PDMessage> msgList, PDMessage msgFisrtPRswap)
        {
            PDMessage result = null;
            try
            {
                ValidateMsgSeq validateMsgPR2 = new ValidateMsgSeq(MsgType.DATA, true, 0, SOP_TYPE.SOP, 0, MsgTypeSec.REJECT);
                int indexNext = 0;
                var msgNextUFPPSRDY = GetPDMsgResponseFromList(msgList, msgFisrtPRswap.ActualGlobalIndex, validateMsgPR2, out indexNext, true, true);

                if (msgNextUFPPSRDY != null)
                {
                    if (msgNextUFPPSRDY.msgType == MsgType.REJECT)
                    {
                        PDMessage lastPRMsg = null;
                        // An Accept does not end the loop, so a later Accept overwrites the stored
                        // message and the last one wins; matches that are not found are skipped.
                        // Example: the first reply is a Reject, the i = 1 match gets a Reject, the
                        // i = 2 match gets an Accept, and i = 3 to 10 are not found, so the i = 2
                        // message is returned. With no Accept at all the result is null.
                        for (int i = 1; i <= 10; i++)
                        {
                            validateMsgPR2 = new ValidateMsgSeq(MsgType.DATA, true, i, SOP_TYPE.SOP, 0, MsgTypeSec.REJECT);
                            lastPRMsg = GetPDMsgFromList(msgList, validateMsgPR2);
                            if (lastPRMsg != null)
                            {
                                var msgAfterCblPSRDY = GetPDMsgResponseFromList(msgList, lastPRMsg.ActualGlobalIndex, validateMsgPR2, out indexNext, true, true);
                                if (msgAfterCblPSRDY != null)
                                {
                                    if (msgAfterCblPSRDY.msgType == MsgType.REJECT)
                                    {
                                        continue;
                                    }
                                    else if (msgAfterCblPSRDY.msgType == MsgType.ACCEPT)
                                    {
                                        result = lastPRMsg;
                                    }
                                    else
                                    {
                                        return msgFisrtPRswap;
                                    }
                                }
                                else
                                {
                                    return msgFisrtPRswap;
                                }
                            }
                        }
                    }
                    else
                    {
                        return msgFisrtPRswap;
                    }
                }
                else
                {
                    return msgFisrtPRswap;
                }
            }
            catch (Exception)
            {

            }
            // Also reached after a swallowed exception, for example one caused by a null
            // msgFisrtPRswap; the stored result, or null, is then returned.
            return result;
        }


        /// <summary>
        /// Execute only offline ...
        /// </summary>
        public void ExecuteOfflineData_PD2()
        {
            // Runs only the BMC PHY message test case, built with fixed support flags and its test
            // group; a failure is logged and not rethrown.
            try
            {
                #region PD_2_1_3_2_BMC_PHY_MSG
                SupportedDevice deviceISupported2_1_3_2 = new SupportedDevice(false, true, true, true, true, true);
                TestCaseDetails ptTest_PD_2_1_3_2 = new TestCaseDetails(ComplianceTestEnum.PT_13_9_2_BMC_PHY_MSG, "TDA_2_1_3_2_BMC_PHY_MSG",
                                                        TestGroup.PT_13_9_2_BMC_PHY_MSG, deviceISupported2_1_3_2, "3", false);

                this.PHY_MSG_PT_13_9_2_BMC_PHY_MSG(ptTest_PD_2_1_3_2);
                #endregion
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Api, "ExecuteOfflineData_QC3Plus-->>" + ex,
                                                                                    DebLogIdentifier.USB_PDModule_PD2);
            }

        }



        public void Config_VDM_PriorTo_PDC(bool enableAllSOP = true)
        {
            try
            {
                // The new configuration object replaces any object set by an earlier call before
                // the identity words below are appended to it.
                objHelper.configvdm = new ConfigVDMonPDC();

                objHelper.objTester.IsTesterCommEn = true;

                uint id_Header = 0xFF008041;
                uint id_Header2 = 0x58000000;


                uint cable_id = 0x00000000;  // Cable vendor discovery 
                uint cable_rev = 0x00030000;  //Cable revision discovery
                uint CblPdoHeader = 0x00082E42;
                if (objHelper.IsVDM3AConfig)
                    CblPdoHeader = 0x00082822;

                // The words are appended in this fixed order; only the last one depends on
                // IsVDM3AConfig.
                List<uint> PDOlst = new List<uint>();
                PDOlst.Add(id_Header);
                PDOlst.Add(id_Header2);
                PDOlst.Add(cable_id);
                PDOlst.Add(cable_rev);
                PDOlst.Add(CblPdoHeader);

                objHelper.configvdm.bconfigDiscIDSOP_P = false;
                objHelper.configvdm.bEnAllSOP = enableAllSOP;
                objHelper.configvdm.bEnOnlySOP = true;
                objHelper.configvdm.DiscIDPDOlst.AddRange(PDOlst);

                // Clearing the flag means the alternate last word applies to this call only; a
                // later call uses 0x00082E42 unless the flag is set again.
                objHelper.IsVDM3AConfig = false;

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Api, "PD2-> Config_VDM_PriorTo_PDC()" + ex.ToString(), DebLogIdentifier.USB_PDModule_PD2);
            }
        }

        /// <summary>
        /// Maps SOP and the four cable SOP types to the declared names of specific module enum
        /// members; any other SOP type falls back to its own declared name. An exception leaves the
        /// result as an empty string.
        /// </summary>
        private string GetVIFDescriptionForSOPType(SOP_TYPE sopType)
        {
            string sopTypeVifDescription = string.Empty;

            try
            {
                switch (sopType)
                {
                    case SOP_TYPE.SOP:
                        sopTypeVifDescription = USB_PD_Module_C2_Enums.Message_DUT_SINK.DeclaredName();
                        break;
                    case SOP_TYPE.SOP1:
                        sopTypeVifDescription = USB_PD_Module_C2_Enums.Message_DFP_Cable.DeclaredName();
                        break;
                    case SOP_TYPE.SOP2:
                        sopTypeVifDescription = USB_PD_Module_C2_Enums.Message_UFP_Cable.DeclaredName();
                        break;
                    case SOP_TYPE.SOP1_DBG:
                        sopTypeVifDescription = USB_PD_Module_C2_Enums.Message_DFP_Cable_DBG.DeclaredName();
                        break;
                    case SOP_TYPE.SOP2_DBG:
                        sopTypeVifDescription = USB_PD_Module_C2_Enums.Message_UFP_Cable_DBG.DeclaredName();
                        break;
                    default:
                        sopTypeVifDescription = sopType.DeclaredName();
                        break;
                }
            }
            catch (Exception)
            { 
            }

            return sopTypeVifDescription;
        }

        public void SrcCapRedundancyDelay()
        {
            // The delay is 150 × 100 = 15000 passed to objHelper.WaitFor, or 200 × 100 = 20000
            // when the current spec revision is PD 3.0.
            int timeDelay = 150;
            if(PD_Controller.CurrentSpecRev == PD_Spec_Revision.PD_FW_REV_3_0)
            {
                timeDelay = 200;
            }
            objHelper.WaitFor(timeDelay * 100);
        }

        /// <summary>
        /// Wait for Few Seconds ...
        /// </summary>
        public void WaitForCCData(int timeDelayInSecs = 10)
        {
            // Polls the captured message count after each WaitFor(1000) pause and compares it with
            // the count from the previous poll.
            int preCnt = objHelper.m_StrmSrv.GetCCLineMsg.Count;
            int currCnt = objHelper.m_StrmSrv.GetCCLineMsg.Count;

            int waitTCount = 0;
            int sameCnt = 0;

            while (true)
            {
                ModuleHelper.WaitFor(1 * 1000);
                currCnt = objHelper.m_StrmSrv.GetCCLineMsg.Count;
                if (preCnt < currCnt)
                {
                    waitTCount = waitTCount + 1;
                    sameCnt = 0;
                }
                else if (preCnt == currCnt)
                {
                    sameCnt = sameCnt + 1;
                }

                // The loop stops after three consecutive polls without growth, or once
                // timeDelayInSecs polls have seen growth. Quiet polls do not reset waitTCount, so
                // growth polls add up across them. Example with the default of 10: steady traffic
                // exits after 10 polls, and no traffic exits after 3. A poll where the count drops
                // changes neither counter.
                if (sameCnt >= 3)
                {
                    break;
                }

                if (waitTCount >= timeDelayInSecs)
                {
                    break;
                }

                preCnt = currCnt;
            }
        }
    }
}
