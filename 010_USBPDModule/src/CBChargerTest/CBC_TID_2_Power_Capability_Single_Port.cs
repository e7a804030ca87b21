/*
 * Checks a DUT's advertised source power against its VIF power value and fixed thresholds.
 * Configure negotiates a contract with the tester at message revision 2 and succeeds only if the
 * captured Get_Sink_Cap shows PD3.0 or higher. Validate parses the source PDOs from the captured
 * CC-line messages and reads Port1_PD_Power_As_Source from the VIF. When that element is
 * available, it grades the maximum PDO power, lists every PDO, and checks for an APDO, a 5V@3A PDO
 * and an optional 12V, 20V or 45W level. Results go into the test case result object as two main
 * cases plus one top-level sub case.
 */
using System;
using System.Collections.Generic;


using AppFrameWork;

using BeltaRex;

using SelvaDex;
using TestCaseHelper;

namespace USB_PDModule.CBChargerTest
{
    class CBC_TID_2_Power_Capability_Single_Port : CBChargerTests
    {
        /// <summary>
        /// Power read from the VIF in Validate; it appears in the PASS and FAIL report text of
        /// capability 1.
        /// </summary>
        double dSrcPDP = 0;

        public CBC_TID_2_Power_Capability_Single_Port(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, CBHelper objHelper)
            : base(objTestCaseDetails, objCommonConfi, objHelper)
        {
        }

        /// <summary>
        /// The test case name passed to the contract simulation is the runtime class name. An
        /// exception is logged with its stack trace only and leaves the return value false.
        /// </summary>
        override public bool Configure()
        {
            var bStatus = false;
            try
            {
                if (!base.PreConfig())
                    return bStatus;
                String strTestCaseName = GetType().Name.Trim();
                ObjCommonConfi.objTester.SetTesterMsgRevNum(2, true);
                ReturnStatus objReturnStatus = ObjCommonConfi.SimulatePDContract(SelvaDex.ControllerConfigEnum.Adaptive_Présence_Sensation_contrôleurs, RpValue.Rp_3A_0, null,
                                            new Configure_PDC(MsgType.SOP), strTestCaseName, false , ChannelList, true, iEstMsgCnt: 2);
                if (objReturnStatus.Status)
                {
                    // A revision below PD30 fails the test case and makes Configure return false
                    // even though the contract itself succeeded.
                    var dResult = ObjCBHelper.ValidtePDSpecRev(ObjCommonConfi.m_StrmSrv.GetCCLineMsg, ObjTestCaseDetails.TestResultObject, MsgType.Get_Sink_Cap);
                    if (dResult < (int)PD_Spec_Revision.PD30)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("DUT failed to establish PD contract negotiataion in PD3.0 mode ");
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    }
                    else
                        bStatus = true;
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc(objReturnStatus.GetError());
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(objReturnStatus.PDCtestRes);
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, exp.StackTrace, DebLogIdentifier.PDM);
            }
            return bStatus;
        }

        /// <summary>
        /// All results are written to ObjTestCaseDetails.TestResultObject; an exception is logged
        /// and whatever had been added before it is returned.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {
                var objMainTestCase1 = new PDTestResult("Capability #1: Verify power level at 27W", "");
                var objSubTestCase1 = new PDTestResult("Capability #1(iii): Verify electronic PD Power level", "");
                var objMainTestCase2 = new PDTestResult("Capability #2: Verify optional power 12V or 20V (45W)", "");
                var objSubTestCase12 = new PDTestResult("Capability #4: Verify mandatory power 5V@3A", "");
                var lstPDMsgsTemp = ObjCommonConfi.m_StrmSrv.GetCCLineMsg;
                // PDO list parsed from the source capabilities in the capture left by Configure.
                var lstPDOs = ObjCommonConfi.objHelper.GetPDOList_SrcPkt(lstPDMsgsTemp);

                SelvaDex.VIFElementClass ObjVifEle = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Port1_PD_Power_As_Source);
                // When the VIF element is not available, no power checks run and the overall
                // result becomes ERROR.
                bool IsVifAllow = ModuleHelper.TryGetVIFElementStatus_New(ObjVifEle, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.Port1_PD_Power_As_Source);

                if (IsVifAllow)
                {

                    // Divides the VIF value by 1000 for the W figure in the report, e.g. 45000
                    // gives 45.
                    dSrcPDP = ObjVifEle.SpecVal / 1000;
                    //-- Validate Max Power
                    var dPDpower = ObjCBHelper.MaxPowerFromPDOLits(lstPDOs);
                    // Grades the maximum PDO power: 0 or less fails as invalid, above 60 warns, 27
                    // to 60 passes, anything else fails; e.g. 65 W warns, 45 W passes, 18 W fails.
                    // The warning text shows the measured maximum, while the PASS and FAIL texts
                    // show dSrcPDP.
                    if (dPDpower <= 0)
                    {
                        objMainTestCase1.UpdateTestResult(TestResult.FAIL);
                        objMainTestCase1.UpdateTestDesc("This DUT has invalid power profiles.");
                    }
                    else
                    {
                        if (dPDpower > 60)
                        {
                            objMainTestCase1.UpdateTestResult(TestResult.Warn);
                            objMainTestCase1.UpdateTestDesc("[Warning] : DUT Max Power Profile is " + dPDpower.ToString() + "W, Recommended range : [27 ~ 60]W ");
                        }
                        else if (dPDpower >= 27)
                        {
                            objMainTestCase1.UpdateTestResult(TestResult.PASS);
                            objMainTestCase1.UpdateTestDesc("[PASS] : DUT Power Profile is " + dSrcPDP.ToString() + "W, Recommended range : [27 ~ 60]W ");
                        }
                        else
                        {
                            objMainTestCase1.UpdateTestResult(TestResult.FAIL);
                            objMainTestCase1.UpdateTestDesc("[FAIL] : DUT Power Profile is " + dSrcPDP.ToString() + "W, Recommended range : [27 ~ 60]W ");
                        }
                    }

                    //-- Adding cpability to Test report
                    bool bPpsSupported = false;
                    // Each PDO adds one line to the sub case and sets it PASS, labelling APDOs as
                    // PPS, fixed supplies as FS and others by declared name. An empty list adds
                    // nothing and falls through to the APDO warning.
                    for (int i = 0; i < lstPDOs.Count; i++)
                    {
                        var supp_type = lstPDOs[i].supplytype.DeclaredName();
                        if (lstPDOs[i].supplytype == PowerSupplyType.AugmentedPowerDataObject)
                        {
                            supp_type = "PPS";
                            bPpsSupported = true;
                        }
                        else if (lstPDOs[i].supplytype == PowerSupplyType.FIXED_SUPPLY)
                            supp_type = "FS";
                        objSubTestCase1.UpdateTestDesc("PDO[" + (i + 1) + "] - " + supp_type + " :" + lstPDOs[i].Current + "A @ " + lstPDOs[i].Voltage + "V");
                        objSubTestCase1.UpdateTestResult(TestResult.PASS);
                    }
                    //-- APDO check
                    if (!bPpsSupported)
                    {
                        objSubTestCase1.UpdateTestResult(TestResult.Warn);
                        objSubTestCase1.UpdateTestDesc("This DUT is not have APDO. So DUT doesn't support PD3.0 PPS");
                    }
                    objMainTestCase1.AddTest(objSubTestCase1);

                    //-- Validate Power levels
                    double iMinVoltage = 3, iMaxVoltage = 5;
                    // The helper gets 3 and 5 as its two bounds; its answer is reported as the
                    // 5V@3A check.
                    if (ObjCBHelper.IsValidDefaultPowerPDO(lstPDOs, iMinVoltage, iMaxVoltage))
                    {
                        objSubTestCase12.UpdateTestDesc("This DUT supports 5V@3A PDO in its power profile");
                        objSubTestCase12.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        objSubTestCase12.UpdateTestDesc("This DUT does not support 5V@3A PDO in its power profile");
                        objSubTestCase12.UpdateTestResult(TestResult.FAIL);
                    }

                    //-- Validate optional power levels
                    if (CheckOptionalVoltages(lstPDOs, 12, 20, 45))
                    {
                        objMainTestCase2.UpdateTestDesc("This DUT supports optional (12V,20V,45W) power/voltage level");
                        objMainTestCase2.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        objMainTestCase2.UpdateTestDesc("This DUT doesn't support optional (12V,20V,45W) power/voltage level");
                        objMainTestCase2.UpdateTestResult(TestResult.FAIL);
                    }

                    ObjTestCaseDetails.TestResultObject.AddTest(objMainTestCase1);
                    ObjTestCaseDetails.TestResultObject.AddTest(objMainTestCase2);
                    // objSubTestCase12 is added at top level, not nested under a main case like
                    // objSubTestCase1.
                    ObjTestCaseDetails.TestResultObject.AddTest(objSubTestCase12);
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc("PD_Power_As_Source field is not available in loaded VIF file.");
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.ERROR);
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, exp.StackTrace, DebLogIdentifier.PDM);
            }

            return ObjTestCaseDetails.TestResultObject;
        }

        /// <summary>
        /// Returns true at the first PDO whose voltage is exactly optVoltOne or optVoltTwo, or
        /// whose voltage times current equals optPower exactly; e.g. 9 V at 3 A gives 27 and is
        /// skipped, while 15 V at 3 A gives 45 and matches. A null or empty list, or an exception,
        /// gives false.
        /// </summary>
        bool CheckOptionalVoltages(List<PsTestSelection> pdoList, double optVoltOne = 12, double optVoltTwo = 20, double optPower = 45)
        {
            bool Status = false;
            try
            {
                if (pdoList != null && pdoList.Count > 0)
                {
                    for (int i = 0; i < pdoList.Count; i++)
                    {
                        var pdPower = (pdoList[i].Voltage * pdoList[i].Current);
                        if (pdoList[i].Voltage == optVoltOne || pdoList[i].Voltage == optVoltTwo || pdPower == optPower)
                        {
                            Status = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, exp.StackTrace, DebLogIdentifier.PDM);
            }
            return Status;
        }
    }
}
