using System;
using System.Collections.Generic;
using SelvaDex;
using TestCaseHelper;
using AppFrameWork;

namespace USB_PDModule.QCTestCases
{
    /// <summary>
    /// QC4.IOP.00 bring-up: the tester takes the sink role, the DUT's PD contract is established,
    /// and the source PDOs the DUT advertised are kept in QC4_IOP_Helper.SrcPDOList for the IOP
    /// cases that follow. The result passes only when the contract came up and PDOs were read.
    /// </summary>
    class QC4_IOP_00_BringUpProcedure_PDContract : TestCase
    {
        QC4_0_Factory ObjQC4 = null;

        public QC4_IOP_00_BringUpProcedure_PDContract(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            ObjQC4 = new QC4_0_Factory(ObjCommonConfi);
        }

        public override bool Configure()
        {
            return true;
        }

        public override PDTestResult Validate()
        {
            try
            {
                ReturnStatus objRetPortReady = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.CC1,
                                                                                 RpValue.Rp1_5A,
                                                                                 null,
                                                                                 new Configure_PDC(MsgType.SOP_Source_Capabilities),
                                                                                 ObjTestCaseDetails.DisplayName,
                                                                                 true,
                                                                                 new List<LSADC_Channel>() { LSADC_Channel.VBUS_Voltage }, true, 2, 8, false);
                if (objRetPortReady.Status)
                {
                    QC4_IOP_Helper.SrcPDOList.AddRange(ObjCommonConfi.objHelper.GetPDOListFromLastSrcPkt(ObjCommonConfi.m_StrmSrv.GetCCLineMsg));
                }

                if (QC4_IOP_Helper.SrcPDOList.Count > 0)
                {
                    ObjTestResults.UpdateTestResult(TestResult.Pass);
                }
                else
                {
                    ObjTestResults.UpdateTestResult(TestResult.Fail);
                    ObjTestResults.UpdateTestDesc("PD contract with the DUT was not established or no source PDO was received", -1, false);
                }
            }
            catch (Exception ex)
            {
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.Validate);
            }
            return ObjTestResults;
        }
    }
}
