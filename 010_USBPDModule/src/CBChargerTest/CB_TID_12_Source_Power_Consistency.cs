/*
 * Checks that the source advertises the same capabilities in two separate contracts. Validate
 * takes the first Source_Capabilities captured from Configure's negotiation. It then sets a
 * Discover_Identity ACK reply built from fixed constants, negotiates again, and takes the first
 * Source_Capabilities seen after that point. CBHelper.Validate_Source_Caps compares the pair and
 * fills the result entry.
 */
using AppFrameWork;
using NorveVo;
using SelvaDex;
using System;
using System.Windows.Forms;

namespace USB_PDModule.CBChargerTest
{
    internal class CB_TID_12_Source_Power_Consistency : CBChargerTests
    {
        string strTestname = "CB_TID_13_Source_Power_Consistency";
        public CB_TID_12_Source_Power_Consistency(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, CBHelper objHelper)
            : base(objTestCaseDetails, objCommonConfi, objHelper)
        { }
        public override bool Configure()
        {
            bool retVal = true;

            try
            {
                // VDM revision is set before the first contract. A failed contract marks the
                // result failed and returns false.
                ObjCommonConfi.objTester.SetVDMRevNum(0, true);
                TestCaseHelper.ReturnStatus ConfigurePDStatus = ObjCommonConfi.SimulatePDContract(Configurations.TypeC_Current_1_5A, Configurations.RoleSwap_Enable, null,
                    new Configure_PDC(MsgType.PS_RDY), strTestname, false, ChannelList);
                if (ConfigurePDStatus.Status)
                {

                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("PD contract negotiation error");
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Failed);
                    retVal = false;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $" CBC.TID.13.Configure() -->> {ex}");
            }
            return retVal;
        }

        public override TestCaseHelper.PDTestResult Validate()
        {
            try
            {
                PDMessage sourceCapPdMsg1 = null;

                // If no Source_Capabilities is captured, sourceCapPdMsg1 stays null and is passed
                // on as null.
                for (int i = 0; i < ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count; i++)
                {
                    if (ObjCommonConfi.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Source_Capabilities)
                    {
                        sourceCapPdMsg1 = ObjCommonConfi.m_StrmSrv.GetCCLineMsg[i];
                        break;
                    }
                }

                // Boundary taken before renegotiating so the second search skips the first
                // contract's messages.
                int msgCount = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                var vdm = new VendorDefinedMessage();
                vdm.AddID_HeaderVDO(0x5AC, 0x00, 0x02, true, true, true);
                vdm.AddCertStatVDO(0x00000000);
                vdm.AddProductVDO(0x582, 0x1668);
                vdm.AddStructuredVDMHeader(0x01, 0x01, 0x00, 0x00, 0xFF00, 0x01);

                // The reply must be configured before the second negotiation, which is run after
                // it.
                ObjCommonConfi.objTester.Configure_VDM_Response_GENERIC(VDM_CMD.Discover_Identity_ReplyAck, vdm);

                PDMessage sourceCapPdMsg2 = null;

                TestCaseHelper.ReturnStatus ConfigurePDStatus = ObjCommonConfi.SimulatePDContract(Configurations.TypeC_Current_1_5A, Configurations.RoleSwap_Enable, null,
                    new Configure_PDC(MsgType.PS_RDY), strTestname, false, ChannelList, false);

                // A failed second negotiation fails the overall result without comparing
                // capabilities.
                if (ConfigurePDStatus.Status)
                {
                    for (int i = msgCount; i < ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count; i++)
                    {
                        if (ObjCommonConfi.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.Source_Capabilities)
                        {
                            sourceCapPdMsg2 = ObjCommonConfi.m_StrmSrv.GetCCLineMsg[i];
                            break;
                        }
                    }

                    TestCaseHelper.PDTestResult checkSrcCapMatch = new TestCaseHelper.PDTestResult("Validate Source Capability message", "");
                    ObjCBHelper.Validate_Source_Caps(sourceCapPdMsg1, sourceCapPdMsg2, checkSrcCapMatch);

                    ObjTestCaseDetails.TestResultObject.AddTest(checkSrcCapMatch);
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("PD contract negotiation error");
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.Failed);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the result object is returned as it stands.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"CBC.TID.13. Validate()  -->> {ex}");
            }

            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
