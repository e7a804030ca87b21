/*
 * Checks whether a source qualifies as a Class A adapter. The Source PDP in the VIF must be at
 * most 27 W, the first PDO must be a fixed 5 V, a 9 V offer must exist, advertised power must stay
 * within the PDP, and the PPS range must reach 11 V. Configure negotiates a contract, switches the
 * tester to the QC mode-transition configuration and runs the PDO-shape checks as sub-test _1.
 * Those checks fill dSrcPDP and PDOlist, which Validate reuses for sub-test _2 on power and APDO
 * voltage. A PDP above 27 W clears the shared bStatus field in either step.
 */
using System;
using System.Collections.Generic;
using TestCaseHelper;
using SelvaDex;
using AppFrameWork;
using NorveVo;
using System.Windows.Forms;
using BeltaRex;


namespace USB_PDModule.QCTestCases
{
    class QC4_TID_1_Class_A_Adapter_Test : TestCase
    {
        /// <summary>
        /// Source PDP in watts, converted from the VIF value in milliwatts; it stays 0 when the VIF
        /// element is not read.
        /// </summary>
        double dSrcPDP;
        int onlyAPDOs;
        int iEloadInd = 1;
        Rev3Helper objHelper = null;
        QC4_0_Factory ObjQC4 = null;

        List<PsTestSelection> PDOlist = null;

        /// <summary>
        /// Voltages in volts. They serve the first-PDO and 9 V/15 V checks, and Validate also uses
        /// them as power buckets for APDOs.
        /// </summary>
        uint vSafe = 5;
        uint vSafe9 = 9;
        uint vSafe15 = 15;

        bool bPdo9V = false;
        bool bPdo15V = false;
        /// <summary>
        /// Shared gate that stays true until a PDP above 27 W is seen. Configure declares a local
        /// of the same name, so only ClassA_AdaptorTst and Validate use this field.
        /// </summary>
        bool bStatus=true;

        PDMessage Src_Cap_Msg = null;

        public QC4_TID_1_Class_A_Adapter_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            objHelper = new Rev3Helper();
            ObjQC4 = new QC4_0_Factory(ObjCommonConfi);
            // Starts empty, so Validate's loop can run even when the PDO checks never filled the
            // list.
            PDOlist = new List<PsTestSelection>();
        }

        /// <summary>
        /// Configures test case
        /// </summary>
        /// <returns>test configuration status</returns>
        public override bool Configure()
        {
            bool bStatus = false;
            string sName = "QC4_TID_1_Class_A_Adapter_Test";
            try
            {
                //Enebling path
                var lsAdcPath = new List<LSADC_Channel>() { LSADC_Channel.LSADC_D};

                ReturnStatus status = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.Sink, RpValue.Rp_Level_Default, null,
                         new Configure_PDC(MsgType.PD_SRC_CAP), sName, true, lsAdcPath,true,2,8,false,false,true,false,false,true);

                if (status.Status)
                {
                    ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.iQCModeTansition);

                    // The helper's return value is ignored; Configure returns true whenever the
                    // contract succeeded.
                    ClassA_AdaptorTst(ObjTestCaseDetails, ObjCommonConfi.m_StrmSrv.GetCCLineMsg, true);
                    bStatus = true;
                }
                else
                {
                    ObjQC4.UpdateQCPDC_Fail(ComplianceTestEnum.PD3_0_PPS_TID_17_16_PD_Limited_Powercheck, status);
                }
            }
            catch (Exception ex)
            {
                bStatus = false;
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.Configuration);
            }

            return bStatus;
        }

        /// <summary>
        /// Reads the Source PDP from the VIF, applies the Class A limit, then checks the PDOs of
        /// the first Source_Capabilities in msglist. retVal is never set to true, so the method
        /// returns false; verdicts go to testObj.
        /// </summary>
        private bool ClassA_AdaptorTst(TestCaseDetails testObj, List<PDMessage> msglist, bool IsClassA)
        {
            bool retVal = false;

            try
            {
                VIFElementClass SPDP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.SourcePD);

                bool adaptorValue = ModuleHelper.TryGetVIFElementStatus_New(SPDP, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.SourcePD, true);

                if (adaptorValue)
                {
                    //SrcPDP from Vendor Info in mW
                    dSrcPDP = SPDP.SpecVal;

                    //Convert to W
                    dSrcPDP /= 1000;

                    // A PDP of zero or less is treated as an unloaded VIF: the result is
                    // Inconsistent and no PDO checks run.
                    if (dSrcPDP <= 0)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.Inconsistent);
                        testObj.TestResultObject.UpdateTestDesc("Vendor info file was not loaded", -1);

                    }
                    else
                    {
                        if (IsClassA)
                        {
                            // Above 27 W the adapter is out of range. The result is NA and bStatus
                            // is cleared, so the PDO checks below are skipped.
                            if (dSrcPDP > 27)
                            {
                                testObj.TestResultObject.UpdateTestDesc("Source PDP is out of Class A Adaptor range", -1);
                                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                                bStatus = false;
                            }
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Formal, "ComplianceTest : The Value of the dSRCPDP is <= 27.0");
                        }

                        if (bStatus)
                        {

                            PDOlist = objHelper.GetPDOList_SrcPkt(msglist);
                            onlyAPDOs = ModuleHelper.GetOnlyAPDOs(PDOlist);
                            if (PDOlist.Count > 0)
                            {
                                PDTestResult Res = new PDTestResult(testObj.DisplayName + "_1", 1);

                                ValidateMsgSeq src_cap = new ValidateMsgSeq(MsgType.PD_SRC_CAP);

                                Src_Cap_Msg = ObjCommonConfi.objHelper.GetPDMsgFromList(msglist, src_cap);

                                Res.MapPacketDetails(Src_Cap_Msg, Res, null);

                                if (Src_Cap_Msg != null)
                                {
                                    Res.MapPacketDetails(Src_Cap_Msg, null, null);
                                }

                                #region 1st PDO
                                // Each check calls UpdateTestResult in turn; only the failing
                                // checks add a description.
                                if (PDOlist[0].supplytype != PowerSupplyType.FixedSupply)
                                {
                                    Res.UpdateTestResult(TestResult.Fail);
                                    Res.UpdateTestDesc("First PDO is not Fixed PDO", -1);
                                }
                                else
                                    Res.UpdateTestResult(TestResult.Pass);


                                // An exact comparison: the parsed first-PDO voltage must equal 5.
                                if (PDOlist[0].Voltage != vSafe)
                                {
                                    Res.UpdateTestResult(TestResult.Fail);
                                    Res.UpdateTestDesc("First PDO was not in vSafe5V range", -1);
                                }
                                else
                                {
                                    Res.UpdateTestResult(TestResult.Pass);
                                }
                                #endregion
                                #region 9V PDO
                                // Any PDO of any supply type whose voltage is exactly 9 or 15 sets
                                // the flags. They are fields and are not reset between calls.
                                for (int j = 0; j < PDOlist.Count; j++)
                                {
                                    if (PDOlist[j].Voltage == vSafe9)
                                        bPdo9V = true;

                                    if (PDOlist[j].Voltage == vSafe15)
                                        bPdo15V = true;
                                }

                                if (!bPdo9V)
                                {
                                    Res.UpdateTestResult(TestResult.Fail);
                                    Res.UpdateTestDesc("DUT does not offer 9V fixed supply", -1);
                                }
                                else
                                    Res.UpdateTestResult(TestResult.Pass);
                                #endregion

                                #region 15V PDO
                                // 15 V is required only when IsClassA is false; Configure passes
                                // true, so this check is skipped there.
                                if (!IsClassA)
                                {
                                    if (!bPdo15V)
                                    {
                                        Res.UpdateTestResult(TestResult.Fail);
                                        Res.UpdateTestDesc("DUT does not offer 15V fixed supply", -1);
                                    }
                                    else
                                        Res.UpdateTestResult(TestResult.Pass);
                                }
                                #endregion
                                testObj.TestResultObject.AddTest(Res);
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.Inconsistent);
                                testObj.TestResultObject.UpdateTestDesc("Could not able to capture signal, please re-run again", -1);
                                return false;
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                retVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Formal, "ComplianceTest :QC4_TID_1_ClassA_AdaptorTst() -> ", exp);
            }
            return retVal;
        }

        //Validation step after all commands
        public override PDTestResult Validate()
        {

            PDTestResult Res = new PDTestResult(ObjTestCaseDetails.DisplayName + "_2", 2);
            try
            {
                Res.MapPacketDetails(Src_Cap_Msg, Res, null);

                // Uses the PDP read in Configure. A value above 27 W repeats the NA verdict and
                // adds no sub-test.
                if (dSrcPDP > 27)
                {
                    Res.UpdateTestDesc("Source PDP is out of Class A Adaptor range", -1);
                    Res.UpdateTestResult(TestResult.NA);
                    bStatus = false;
                }
                else
                {
                    double dMax = 0, dMax11V = 0;
                    double dMinVoltage = 20;
                    bool b11V = true;

                    uint a15v = 15;
                    uint a20V = 20;
                    for (int j = 0; j < PDOlist.Count; j++)
                    {
                        // A non-APDO object counts as voltage times current. For example, 9 V at 3
                        // A gives 27 W.
                        if (PDOlist[j].supplytype != PowerSupplyType.APDO)
                        {
                            double dP = (PDOlist[j].Voltage * PDOlist[j].Current);
                            dMax = Math.Max(dMax, dP);
                        }
                        else
                        {
                            // An APDO's power uses a voltage bucket taken from its maximum: below
                            // 9 gives 5, below 15 gives 9, below 20 gives 15, and above 20 gives
                            // 20. Exactly 20 matches no branch and leaves 0. Example: an 11 V, 3 A
                            // APDO counts as 9 × 3 = 27 W.
                            double dMaxVolt = 0;
                            if (PDOlist[j].Voltage < 9)
                                dMaxVolt = vSafe;
                            else if (PDOlist[j].Voltage < 15)
                                dMaxVolt = vSafe9;
                            else if (PDOlist[j].Voltage < 20)
                                dMaxVolt = a15v;
                            else if (PDOlist[j].Voltage > 20)
                                dMaxVolt = a20V;


                            double dP = (dMaxVolt * PDOlist[j].Current);

                            dMax = Math.Max(dMax, dP);
                            // Tracks the highest APDO voltage; with no APDO it stays 0 and the 11
                            // V check fails.
                            dMax11V = Math.Max(dMax11V, PDOlist[j].Voltage);
                            dMinVoltage = Math.Min(dMinVoltage, ModuleHelper.ValidateMinVoltage_BasedOnFRAM(PDOlist[j].MinVoltage));
                        }

                    }

                    // Only a strictly greater value fails: 27 W advertised against a 27 W PDP
                    // passes.
                    if (dMax > dSrcPDP)
                    {
                        Res.UpdateTestResult(TestResult.Fail);
                        Res.UpdateTestDesc("Maximum power(" + dMax + "W) advertised by DUT exceeds Source PDP(" + dSrcPDP + "W) in VIF", -1);
                    }
                    else
                        Res.UpdateTestResult(TestResult.Pass);

                    // b11V is set to true above, so the highest APDO voltage is checked against 11
                    // V.
                    if (b11V)
                    {
                        if (dMax11V < 11)
                        {
                            Res.UpdateTestResult(TestResult.Fail);
                            Res.UpdateTestDesc("PPS APDO maximum voltage(" + dMax11V + "V) advertised by DUT was less than the expected range(11V)", -1);
                        }
                        else
                            Res.UpdateTestResult(TestResult.Pass);


                    }
                    else
                    {
                        if (dMax11V < 16)
                        {
                            Res.UpdateTestResult(TestResult.Fail);
                            Res.UpdateTestDesc("PPS APDO maximum voltage(" + dMax11V + "V) advertised by DUT was less than the expected range(16V)", -1);
                        }
                        else
                            Res.UpdateTestResult(TestResult.Pass);

                    }
                    // The sub-test is added only in the branch where the PDP is 27 W or less. On
                    // an exception, Res is still returned.
                    ObjTestCaseDetails.TestResultObject.AddTest(Res);
                }
            }
            catch (Exception ex)
            {
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.Validation);
            }

            return Res;
        }


    }//Class ends here
}
