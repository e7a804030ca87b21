/*
 * Grades a DUT's advertised source power and reports its source capabilities. Configure negotiates
 * a contract with the tester at message revision 2 and returns true only if it succeeds and the
 * captured Get_Sink_Cap shows PD3.0 or higher. Validate reads the source PDOs and the
 * Port1_PD_Power_As_Source VIF element. When the element is available and the maximum PDO power is
 * positive, it grades that power, examines the PDO list for the 5V@3A profile and runs the power
 * rule check. It also adds a list of every PDO, with a warning when no APDO is present.
 */
using System;
using System.Collections.Generic;


using AppFrameWork;

using BeltaRex;

using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule.CBChargerTest
{
    class CBC_TID_2_Power_Capability_Single_Port_old : CBChargerTests
    {
        /// <summary>
        /// VIF power divided by 1000, shown in the PASS and FAIL text of step 1-4.
        /// </summary>
        double dSrcPDP = 0;

        PDTestResult ObjMainTestCase = null;

        public CBC_TID_2_Power_Capability_Single_Port_old(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, CBHelper objHelper)
           : base(objTestCaseDetails, objCommonConfi, objHelper)
        {
            ObjMainTestCase = new PDTestResult("CBC_TID_2_Power_Capability_Single_Port", 1);
        }

        override public bool Configure()
        {
            // Starts true and is cleared on each failure path: PreConfig, the contract, the
            // revision check or an exception.
            bool bStatus = true;
            try
            {
                if (!base.PreConfig())
                    return false;
                String strTestCaseName = "CBC_TID_2_Power_Capability_Single_Port";

                List<PDMessage> lstPDMsgsTemp = new List<PDMessage>();

                ObjCommonConfi.objTester.SetTesterMsgRevNum(2, true);
                ReturnStatus objReturnStatus = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.Adaptive_Présence_Sensation_contrôleurs,
                                                    RpValue.Rp_3A_0, null, new Configure_PDC(MsgType.SOP),
                                            strTestCaseName, false, ChannelList, true, iEstMsgCnt: 2);
                if (objReturnStatus.Status)
                {
                    bStatus = true;
                    // The revision comes from the Get_Sink_Cap message in the whole capture; below
                    // PD30 the test case fails.
                    double iPDSpec = ObjCBHelper.ValidtePDSpecRev(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, ObjTestCaseDetails.TestResultObject, MsgType.Get_Sink_Cap);
                    if (iPDSpec < (int)PD_Spec_Revision.PD30)
                    {
                        bStatus = false;
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("DUT failed to establish PD contract negotiataion in PD3.0 mode ");
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    }
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc(objReturnStatus.GetError());
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(objReturnStatus.PDCtestRes);
                    bStatus = false;
                }
            }
            catch (System.Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "CBC_TID_2_Power_Capability_Single_Port -->> Exception :: Configuration :: " + exp, DebLogIdentifier.PDM);
                bStatus = false;
            }
            return bStatus;
        }

        /// <summary>
        /// Returns ObjTestCaseDetails.TestResultObject on every path; an exception is not logged
        /// but sets the overall result to FAIL with a re-run message.
        /// </summary>
        public override PDTestResult Validate()
        {

            PDTestResult objMainTestCase1 = new PDTestResult("Step [1-4] : DUT PD Power Check", 1);
            PDTestResult objMainTestCase2 = new PDTestResult("Step [5] : DUT PDO [5v @ 3A] check", 2);
            try
            {
                List<PDMessage> lstPDMsgsTemp = new List<PDMessage>();

                lstPDMsgsTemp = ObjCommonConfi.m_StrmSrv.GetCCLineMsg;
                var lstPDOs = ObjCommonConfi.objHelper.GetPDOList_SrcPkt(lstPDMsgsTemp);
                
                SelvaDex.VIFElementClass ObjVifEle = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Port1_PD_Power_As_Source);
                bool IsVifAllow = ModuleHelper.TryGetVIFElementStatus_New(ObjVifEle, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.Port1_PD_Power_As_Source);

                // When the VIF element is unavailable, this method adds no step results.
                if (IsVifAllow)
                {
                    dSrcPDP = ObjVifEle.SpecVal / 1000;

                    //-- Validate Max Power
                    var dPDpower = ObjCBHelper.MaxPowerFromPDOLits(lstPDOs);
                    // A non-positive maximum adds only step 1-4, with ERROR, and skips the PDO,
                    // power rule and capability steps.
                    if (dPDpower <= 0)
                    {
                        objMainTestCase1.UpdateTestResult(TestResult.ERROR);
                        objMainTestCase1.UpdateTestDesc("Vendor info file was not loaded");
                        ObjTestCaseDetails.TestResultObject.AddTest(objMainTestCase1);
                    }
                    else
                    {
                        // Thresholds match the 27 to 60 W range in the text; e.g. 61 W warns, 27 W
                        // passes, 26 W fails.
                        if (dPDpower > 60)
                        {
                            objMainTestCase1.UpdateTestResult(TestResult.Warn);
                            objMainTestCase1.UpdateTestDesc("[Warning] : DUT Max Power Profile is " +
                                dPDpower.ToString() + "W, Recommended range : [27 ~ 60]W ");
                        }
                        else if (dPDpower >= 27)
                        {
                            objMainTestCase1.UpdateTestResult(TestResult.PASS);
                            objMainTestCase1.UpdateTestDesc("[PASS] : DUT Power Profile is " +
                                dSrcPDP.ToString() + "W, Recommended range : [27 ~ 60]W ");
                        }
                        else
                        {
                            objMainTestCase1.UpdateTestResult(TestResult.FAIL);
                            objMainTestCase1.UpdateTestDesc("[FAIL] : DUT Power Profile is " +
                                dSrcPDP.ToString() + "W, Recommended range : [27 ~ 60]W ");
                        }

                        //-- Validate Power levels
                        double iMinVoltage = 3, iMaxVoltage = 5;
                        // The helper writes its findings for the 5V@3A check into step 5, using 3
                        // and 5 as its two bounds.
                        ObjCBHelper.Examine_Caps_in_PDOList(lstPDOs, objMainTestCase2, iMinVoltage, iMaxVoltage);

                        //-- Adding cpability to Test report
                        ObjTestCaseDetails.TestResultObject.AddTest(objMainTestCase1);
                        ObjTestCaseDetails.TestResultObject.AddTest(objMainTestCase2);

                        var objMainTestCase7 = new PDTestResult("Step [6] :Source Capability advertised by DUT follows 'PD Power Rule Section' in PD3.0 revision specification", "");
                        // The power rule check reads the whole CC-line log, not the parsed PDO
                        // list.
                        ObjCBHelper.ValidatePowerRuleSection(objMainTestCase7, ObjCommonConfi.m_StrmSrv.GetCCLineMsg);

                        //-- Step[5-2] : Adding cpability to Test report
                        PDSecTest pdSrCaps = new PDSecTest("DUT's source capabilities", "", TestResult.PASS);
                        for (int i = 0; i < lstPDOs.Count; i++)
                        {
                            var supp_type = lstPDOs[i].supplytype.DeclaredName();
                            if (lstPDOs[i].supplytype == PowerSupplyType.AugmentedPowerDataObject)
                                supp_type = "PPS";
                            else if (lstPDOs[i].supplytype == PowerSupplyType.FIXED_SUPPLY)
                                supp_type = "FS";
                            pdSrCaps.UpdateTestDesc("PDO[" + (i + 1) + "] - " + supp_type + " :" + lstPDOs[i].Current + "A @ " + lstPDOs[i].Voltage + "V");
                        }
                        //-- Step[4.5] : APDO check
                        var objPps = lstPDOs.Find(x => x.supplytype == PowerSupplyType.AugmentedPowerDataObject);
                        // No APDO downgrades the capability list to Warn; an empty PDO list also
                        // reaches this branch.
                        if (objPps == null)
                        {
                            pdSrCaps.UpdateTestResult(TestResult.Warn);
                            pdSrCaps.UpdateTestDesc("[Warning] : DUT doesn't support PD3.0 PPS");
                        }

                        //-- Step[5-1] : Adding result
                        objMainTestCase7.AddSecTest(pdSrCaps, true);
                        ObjTestCaseDetails.TestResultObject.AddTest(objMainTestCase7);
                    }
                }
            }catch(Exception)
            {
                ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Unknown error occured, re-run is required");
                ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
