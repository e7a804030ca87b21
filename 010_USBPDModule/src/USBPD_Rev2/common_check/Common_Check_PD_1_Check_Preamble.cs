using System;
using System.Linq;
using SelvaDex;
using TestCaseHelper;
using AppFrameWork;

namespace USB_PDModule.USBPD_Rev2.common_check
{
    /// <summary>
    /// Class to validate the Preamble from the PD packet
    /// </summary>
    public class Common_Check_PD_1_Check_Preamble : CommonCheck
    {
        #region Public Members

        public override Common_Check_PD_Element_List ObjErrResults_EleLst { get; set; }
        public override PDTestResult ValidationResult { get; set; }

        #endregion

        #region Private Members
        /// <summary>
        /// Member to hold the result of first assertion.
        /// </summary>
        private PDTestResult Assertion_1 = null;

        /// <summary>
        /// Member to hold the result of first known bad value.
        /// </summary>
        private PD_Error_Element ErrorEle_1 = null;

        /// <summary>
        /// Determines if there are preamble missing in the Tester Packet.
        /// </summary>
        private bool bIsTesterPacketMissing = false;

        /// <summary>
        /// Determines if there are preamble missing in the DUT Packet.
        /// </summary>
        private bool bIsDUTPacketMissing = false;

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor for the validation of preamble Sequence and Count.
        /// </summary>
        /// <param name="objConfigHelper">Reference for global configuration helper.</param>
        /// <param name="objValHelper">Reference for Validation Helper.</param>
        public Common_Check_PD_1_Check_Preamble(USBPDConfigHelper objConfigHelper, PDValidationHelper objValHelper)
            : base(objConfigHelper, objValHelper)
        { }

        #endregion
        #region Public Methods

        /// <summary>
        /// Perfoms the Preamble validation and updates the result in TestRes
        /// </summary>
        public override void Validate(bool IsTestCaseVal = false, int StInd = 0, int SpInd = 0)
        {
            try
            {
                // Clear both flags on every run so that a previous capture's failures do not carry
                // into this result.
                bIsTesterPacketMissing = false;
                bIsDUTPacketMissing = false;
                bool IsValidate = false;

                // The helper sets IsValidate. When it stays false, the loop is skipped, both flags
                // stay false, and the assertion later reports NOT_TESTED.
                m_ObjValHelper.IsCCLineMsgPresent(ref IsValidate);

                UpdateTestRes = IsValidate;
                if (IsValidate)
                {
                    for (int iPacketCount = 0; iPacketCount < m_ObjConfigHelper.StrmServ.GetCCLineMsg.Count; iPacketCount++)
                    {
                        PDMessage msgCurrent = m_ObjConfigHelper.StrmServ.GetCCLineMsg[iPacketCount];
                        // Cable resets and hard resets are skipped, so they are neither counted
                        // nor checked for sync errors.
                        if (((msgCurrent.msgType == MsgType.MSG_TYPE_SOP_CABLE_RESET) ||
                            (msgCurrent.msgType == MsgType.MSG_TYPE_SOP_P_CABLE_RESET)) ||
                            msgCurrent.msgType == MsgType.MSG_TYPE_SOP_HARD_RESET)
                            continue;
                        // Every non-reset message is counted before its error list is searched, so
                        // the total includes messages that pass.
                        ObjErrResults_EleLst.TotalMsgsValidated += 1;

                        //Check if there are any error descriptor with this index currently.
                        PDMessageErrorDetails PDMsgErrorDet = msgCurrent.msgErrorLst.Find(x => x.PDErrType == PDErrorType.AQM_PD_SYNC_ERROR);


                        // Only a message carrying a sync error descriptor adds its global index to
                        // the known bad value list and sets a flag.
                        if (PDMsgErrorDet != null)
                        {
                            // ErrorEle_1 is created in InitTestRes, which must run before
                            // Validate. Otherwise this throws, the catch logs it, and the counts
                            // stay partial.
                            ErrorEle_1.AddMessageInd(msgCurrent.ActualGlobalIndex);
                            if (msgCurrent.IsTesterMsg)
                            { bIsTesterPacketMissing = true; }
                            else
                            { bIsDUTPacketMissing = true; }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown. The flags and counts reached so far
                // remain and feed UpdateCommonTestDesc.
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        public override void InitTestRes()
        {
            try
            {
                // Each call replaces the element list, result, assertion and error element, so a
                // new run starts with zero counts and no indexes.
                ObjErrResults_EleLst = new Common_Check_PD_Element_List(CommonValTypeEn.COMM_PD_CHK_1);

                ValidationResult = new PDTestResult(CommonValTypeEn.COMM_PD_CHK_1.DeclaredName(), "");

                Assertion_1 = new PDTestResult("Check Preamble sequence and count", "");
                Assertion_1.TestAssertionDesc = "COMMON.CHECK.PD.1#1";

                ErrorEle_1 = new TestCaseHelper.PD_Error_Element("Mismatch in Preamble");
                ErrorEle_1.UpdateDescriptionID(CommonCheck_PD_Error.KBV_PRE_MATCH);


            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Updates the common test description for the current test case.
        /// </summary>
        public override void UpdateCommonTestDesc()
        {
            try
            {
                // A tester-side error takes precedence and gives FAIL. A device-only error gives
                // NA. Both descriptions list the collected message indexes.
                if (bIsTesterPacketMissing)
                {
                    Assertion_1.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                    Assertion_1.UpdateTestDesc(TestId + ": Preamble Error " + ErrorEle_1.IndexDescription);
                }
                else if (bIsDUTPacketMissing)
                {
                    Assertion_1.UpdateTestResult(AppFrameWork.TestResult.NA);
                    Assertion_1.UpdateTestDesc(TestId + ": Preamble Error " + ErrorEle_1.IndexDescription);
                }
                else
                    Assertion_1.UpdateTestResult(AppFrameWork.TestResult.NOT_TESTED);

                // The stored indexes are cleared only after IndexDescription has been copied into
                // the assertion description.
                ErrorEle_1.ClearDescMsgId();
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }

        /// <summary>
        /// Adds the current test assertions to the PDTestResult object
        /// </summary>
        public override void AddTesttoMain()
        {
            try
            {
                // The assertion is attached first, so the result's TestDesc reflects it before
                // that text is copied into the error element.
                ValidationResult.AddTest(Assertion_1);
                // A null TestDesc becomes an empty string so that no null is added as a
                // description.
                ErrorEle_1.AddErrorDescription(ValidationResult.TestDesc ?? "");
                ObjErrResults_EleLst.AddCommChkElement(ErrorEle_1);
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
        }
        #endregion
    }
}
