/*
 * Checks captured port A traffic for Ping messages sent by the device under test and records
 * errors against each Ping sequence. InitTestRes creates the result objects and three error
 * elements. Validate walks each PD mode's sequence range and fills those elements,
 * UpdateCommonTestDesc sets the assertion from them, and AddTesttoMain registers them. The other
 * methods use the fields that InitTestRes sets, so it runs first. When the DUT sent no Ping at
 * all, Validate marks ValidationResult as passed and examines no sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorveVo;
using TestCaseHelper;
using SelvaDex;
using USB_PDModule.USBPD_Rev2;
using AppFrameWork;

namespace USB_PDModule.USBPD_Rev2.Common_procedure
{
    /// <summary>
    /// test procedure class
    /// </summary>
    class COMMON_PROC_PD_4_UUT_Sent_Ping : CommonProcedure
    {

        #region Public_Consvariable

        /// <summary>
        /// Passes only when BefBU, InNonInterruptible and SinkInit are all empty.
        /// </summary>
        PDTestResult Assertion_1 = null;


        PD_Error_Element BefBU = null;
        PD_Error_Element InNonInterruptible = null;
        /// <summary>
        /// Collects the message index of every DUT Ping whose first message carries the sink power
        /// role.
        /// </summary>
        PD_Error_Element SinkInit = null;

        #endregion Public_Consvariable

        /// <summary>
        /// Constructor of COMMON_PROC_PD_4_UUT_Sent_Ping
        /// </summary>
        public COMMON_PROC_PD_4_UUT_Sent_Ping(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper)
            : base(objConfigHelper, objValHelper)
        {
          
        }

        public override PDTestResult ValidationResult { get; set; }
        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }


        public override void InitTestRes()
        {
            try
            {
                this.ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.CP4_UUT_SENT_PING);
                this.ValidationResult = new PDTestResult(CommonValTypeEn.CP4_UUT_SENT_PING.DeclaredName(), "");
                Assertion_1 = new PDTestResult("Ping message initiated by DUT", "");
                Assertion_1.TestAssertionDesc = "COMMON.PROC.PD.4#1";

                BefBU = new PD_Error_Element("");
                BefBU.UpdateDescriptionID(CommonProcedure_PD_Error.BeforePowerContractError);
                InNonInterruptible = new PD_Error_Element("");
                InNonInterruptible.UpdateDescriptionID(CommonProcedure_PD_Error.NonInterruptibleAMSError);
                SinkInit = new PD_Error_Element("Initiated by Sink");
                SinkInit.UpdateDescriptionID(CommonProcedure_PD_Error.SinkInit_Error);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }


        public override void Validate(bool isTestCaseVal = false, int stInd = 0, int spInd = 0)
        {
            try
            {


                bool message = false;
                // Sets message when a Ping is present; it feeds UpdateTestRes only, while IsMsgFnd
                // below decides whether any sequence is examined.
                m_ObjValHelper.IsSpecificMsgFound(ref message, MsgType.Ping, false, VDM_CMD.Unknow, VDM_CMD_Type.Unknown, MsgTypeSec.AnyDataMsg);//to check if particular message is found in port

                UpdateTestRes = message;

                List<KeyValuePair<int, PDModeDetails>> lstDict = m_ObjValHelper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();
                List<AMS_validation.AtomicMessageSequence> amsList = m_ObjConfigHelper.StrmServ.GetAMSList_PortA;

                bool MsgFnd = false;
                // Only Pings not sent by the tester count, so a capture in which only the tester
                // pinged passes.
                MsgFnd = IsMsgFnd(m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList, MsgFnd);

                if (MsgFnd)
                {
                    int stAMSIndex = -1;
                    int spAMSIndex = -1;
                    for (int i = 0; i < lstDict.Count; i++)
                    {
                        m_ObjValHelper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out stAMSIndex, out spAMSIndex, amsList);
                        // A missing range logs an error at message index 0 and skips this mode.
                        if (stAMSIndex < 0 || spAMSIndex < 0)
                        {

                            this.BefBU.AddMessageInd(0);
                            this.BefBU.AddErrorDescription("Message sequence is missing");
                            continue;
                        }

                        for (int j = stAMSIndex; j <= spAMSIndex; j++)
                        {
                            AMS_validation.AtomicMessageSequence NxtEstcbePD = null;
                            // Finds the next Ping sequence on SOP between j and spAMSIndex; null
                            // ends the search for this mode.
                            NxtEstcbePD = m_ObjValHelper.GetDesiredAMS(new AMS_validation.GetDesiredAMS_Param(j, spAMSIndex, AMS_validation.AMSName.Ping, SOP_TYPE.SOP, false, false, false));
                            if (NxtEstcbePD == null)
                            {
                                break;
                            }

                            //Check for before power contract and Non-interrupt AMS
                            j = m_ObjValHelper.BeforePDCandInterruptibleCheck(amsList, i, NxtEstcbePD, this.BefBU, this.InNonInterruptible, stAMSIndex, lstDict[i].Value);

                            // j now holds the index returned by BeforePDCandInterruptibleCheck,
                            // and the loop's increment continues the search after it.
                            int ObtPDMsgInd = NxtEstcbePD.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                            PDMessage objPDMsg = m_ObjConfigHelper.StrmServ.ObjCClinestreamer_PortA.TotalmsgList[ObtPDMsgInd];

                            // Element 0 is the Ping itself; if it was sent in the sink power role
                            // it counts as a sink-initiated error.
                            if (objPDMsg.msgPwrRole == Port_Power_Role.SINK)
                            {
                                this.SinkInit.AddMessageInd(NxtEstcbePD.ExpAMS.AmsElement[0].ObtainedPDMsgIndex);
                            }
                        }
                    }
                }
                else
                {
                    ValidationResult.UpdateTestResult(AppFrameWork.TestResult.Pass);

                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        public override void UpdateCommonTestDesc()
        {
            try
            {
                // Any recorded index in the three elements fails the assertion.
                if (this.BefBU.MsgInd.Count == 0 && this.InNonInterruptible.MsgInd.Count == 0 && this.SinkInit.MsgInd.Count == 0)
                {
                    this.Assertion_1.UpdateTestResult(AppFrameWork.TestResult.Pass);
                }
                else
                {
                    this.Assertion_1.UpdateTestResult(AppFrameWork.TestResult.Fail);
                }

                MapPDPacketandErrorDescToTestResult(this.Assertion_1, this.BefBU);
                MapPDPacketandErrorDescToTestResult(this.Assertion_1, this.InNonInterruptible);
                MapPDPacketandErrorDescToTestResult(this.Assertion_1, this.SinkInit);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        public override void AddTesttoMain()
        {
            try
            {
                // Each element is registered on its own, with no shared list as in the
                // Get_Sink_Cap check.
                ObjErrResults_EleLst.AddCommChkElement(this.BefBU);
                ObjErrResults_EleLst.AddCommChkElement(this.InNonInterruptible);
                ObjErrResults_EleLst.AddCommChkElement(this.SinkInit);
                ValidationResult.AddTest(Assertion_1);
            }

            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Returns true when the list holds a Ping not sent by the tester; otherwise returns the
        /// passed value, which the caller sets to false, and the same holds after a logged
        /// exception.
        /// </summary>
        private static bool IsMsgFnd(List<PDMessage> msgList, bool MsgFnd)
        {
            try
            {
                PDMessage PingMsg = msgList.Find(x => x.msgType == MsgType.Ping && !x.IsTesterMsg);
                if (PingMsg != null)
                {
                    MsgFnd = true;
                }
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return MsgFnd;
        }
    }
}
