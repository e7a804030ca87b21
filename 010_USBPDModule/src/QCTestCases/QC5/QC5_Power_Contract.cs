using AppFrameWork;
using BeltaRex;
using SelvaDex;
using System.Collections.Generic;
using TestCaseHelper;

namespace USB_PDModule.QCTestCases.QC5
{
    /// <summary>
    /// QC5_Power_Contract.
    /// </summary>
    /// <seealso cref="TestCase" />
    public class QC5_Power_Contract : TestCase
    {
        /// <summary>
        /// The object helper
        /// </summary>
        private Rev3Helper objHelper = null;
        /// <summary>
        /// The object tester
        /// </summary>
        private PD_Controller objTester = null;
        /// <summary>
        /// The fw MSG group
        /// </summary>
        private FwMsgGrp fwMsgGrp = null;
        /// <summary>
        /// Initializes a new instance of the <see cref="QC5_Power_Contract"/> class.
        /// </summary>
        /// <param name="objTestCaseDetails">The object test case details.</param>
        /// <param name="objCommonConfi">The object common configi.</param>
        public QC5_Power_Contract(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi) : base(objTestCaseDetails, objCommonConfi)
        {
            // Shares the helper and tester objects from the common configuration instead of
            // creating its own, so this case drives the same hardware session as the factory that
            // built it.
            this.objHelper = objCommonConfi.objHelper;
            this.objTester = objCommonConfi.objTester;
            this.fwMsgGrp = new FwMsgGrp();
        }

        /// <summary>
        /// Prepares this instance.
        /// </summary>
        /// <returns></returns>
        public override bool PreConfigure()
        {
            // No pre-configuration step exists for this case; it always reports false.
            return false;
        }

        /// <summary>
        /// Configures this instance.
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            bool result = false;
            try
            {
                // First message of the group: a Source Capabilities offer on SOP. Its payload is
                // not set here, so the offer carries no explicit power data objects.
                FwMsgCfg fw = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                fw.TxTimer = 300;
                // Header arguments are message type, a value of 2 and a value of 0; the Request
                // below uses 1 in the last position, so the two messages differ there.
                fw.UpdateHeader(MsgType.SOURCE_Capabilities, 2, 0);
                fwMsgGrp.msgList.Add(fw);
                FwMsgCfg fwReq = new FwMsgCfg(true, true, SOP_TYPE.SOP, false);
                fwReq.UpdateHeader(MsgType.Request, 2, 1);
                // Single 32-bit request data object sent unchanged as the Request payload.
                fwReq.UpdatePayload(new List<uint>() { 0x05c60e03 });
                // The order in the list sets the send order: the offer goes first and the matching
                // request follows it.
                fwMsgGrp.msgList.Add(fwReq);
                // Any exception while building or sending the group makes Configure return false.
                // The caller in the factory ignores that return value.
                ObjCommonConfi.objTester.ConfigGroupMsgs(fwMsgGrp);
                result = true;
            }
            catch (System.Exception)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <returns></returns>
        public override TestCaseHelper.PDTestResult Validate()
        {
            // Returns the stored result object without checking any captured traffic, so the
            // verdict is whatever the runner or earlier code put there.
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
