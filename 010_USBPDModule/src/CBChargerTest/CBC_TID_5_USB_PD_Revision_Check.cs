/*
 * Checks that a DUT negotiates PD3.0 and advertises an APDO. Configure sets the tester's message
 * revision to 2 and simulates a contract, copying the ReturnStatus error and result into the test
 * case if it fails. Validate reads the revision from the captured Get_Sink_Cap, then looks for an
 * APDO among the parsed source PDOs, and records one step result.
 */
using System;
using System.Collections.Generic;


using SelvaDex;
using BeltaRex;
using PelvoTec;

using TestCaseHelper;
using AppFrameWork;

namespace USB_PDModule.CBChargerTest
{
    internal class CBC_TID_5_USB_PD_Revision_Check : CBChargerTests
    {
        /// <summary>
        /// Filled by Validate from the captured source capabilities; null until then.
        /// </summary>
        List<TestCaseHelper.PsTestSelection> PDOlist = null;
        public CBC_TID_5_USB_PD_Revision_Check(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, CBHelper objHelper)
            : base(objTestCaseDetails, objCommonConfi, objHelper)
        {
        }

        public override bool Configure()
        {
            bool bStatus = false;
            try
            {
                String strTestCaseName = "CBC_TID_5_USB_PD_Revision_Check";
                List<PDMessage> lstPDMsgsTemp = new List<PDMessage>();

                ObjCommonConfi.objTester.SetTesterMsgRevNum(2, false);
                ReturnStatus objReturnStatus = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.Adaptive_Présence_Sensation_contrôleurs,
                    RpValue.Rp_3A_0, null, new Configure_PDC(MsgType.SOP),
                    strTestCaseName, false, ChannelList, true, iEstMsgCnt: 2);
                // Success here only means the contract was simulated; the revision itself is
                // checked in Validate.
                if (objReturnStatus.Status)
                {
                    bStatus = true;
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc(objReturnStatus.GetError());
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(objReturnStatus.PDCtestRes);
                }
            }
            catch (System.Exception exp)
            {
                // Exceptions are logged with the runtime class name and make Configure return
                // false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.GetType().Name + " -->> Exception :: Configuration :: " + exp, DebLogIdentifier.PDM);
                bStatus = false;
            }
            return bStatus;
        }

        public override PDTestResult Validate()
        {
            var objMainTestCase1 = new PDTestResult("Step [1-5] : USB PD Revision check", 1);
            try
            {
                var lstPDMsgsTemp = ObjCommonConfi.m_StrmSrv.GetCCLineMsg;

                //-- Validating PD-REV
                var dPDRev = ObjCBHelper.ValidtePDSpecRev(lstPDMsgsTemp, objMainTestCase1, MsgType.Get_Sink_Cap);
                // A revision below PD30 fails the step without parsing the PDOs.
                if (dPDRev < (int)PD_Spec_Revision.PD30)
                {
                    objMainTestCase1.UpdateTestDesc("DUT established PD contract negotiation in UDB PD2.0");
                    objMainTestCase1.UpdateTestResult(TestResult.FAIL);
                }
                else
                {
                    PDOlist = ObjCommonConfi.objHelper.GetPDOList_SrcPkt(lstPDMsgsTemp);
                    // An empty PDO list fails; otherwise an APDO gives PASS and its absence only
                    // Warn.
                    if (PDOlist.Count > 0)
                    {
                        var N = PDOlist.Find(x => x.supplytype == PowerSupplyType.AugmentedPowerDataObject);
                        if (N != null)
                        {
                            objMainTestCase1.UpdateTestResult(TestResult.PASS);
                            objMainTestCase1.UpdateTestDesc("DUT established PD contract negotiation in PD3.0 and supports PPS [APDO]");
                        }
                        else
                        {
                            objMainTestCase1.UpdateTestResult(TestResult.Warn);
                            objMainTestCase1.UpdateTestDesc("DUT doesn't support PD3.0 PPS");
                        }
                    }
                    else
                    {
                        objMainTestCase1.UpdateTestDesc("Check the number of PDO in Source Cap and confirm the failure");
                        objMainTestCase1.UpdateTestResult(TestResult.FAIL);
                    }
                }
            }
            catch (System.Exception exp)
            {
                // On exception the overall result becomes INCOMPLETE, yet step 1-5 is still added
                // below with whatever it held.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.GetType().Name + " -->> Exception :: Validation :: " + exp, DebLogIdentifier.PDM);
                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Unknown exception, re-run and confirm the failure");
                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
            }
            // Placed after the try and catch so the step is added to the result on every path.
            ObjTestCaseDetails.TestResultObject.AddTest(objMainTestCase1);
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
