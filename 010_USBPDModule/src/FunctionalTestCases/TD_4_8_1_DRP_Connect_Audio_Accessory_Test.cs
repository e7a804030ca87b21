/*
 * Runs test 4.8.1, attaching an audio accessory to a DRP-only port (not PUT_C) and checking the
 * port's response according to the VIF's TYPE_C_IMPLEMENTS_AUDIO_ACCESSORY value. With YES, the
 * attach step carries three voltage checks. With NO, VBUS must stay at vSafe0V for the
 * accessory-mode timeout plus 200 ms. Any other value records an Error entry. Detach is always
 * checked, and for YES a switch-line status step follows, before VerifyTestCase evaluates the
 * list.
 */
using System;
using System.Collections.Generic;
using SelvaDex;
using TestCaseHelper;
using System.Windows.Forms;
using AppFrameWork;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Documents;

namespace USB_PDModule.FunctionalTestCases
{
    /// <summary>
    /// 4.8.1 DRP - Connect Audio Accessory
    /// </summary>
    class TD_4_8_1_DRP_Connect_Audio_Accessory_Test : FunctionalTests
    {
        /// <summary>
        /// A sampling ratio of 500 is requested, so capture is coarser than in the Try.SRC test.
        /// </summary>
        public TD_4_8_1_DRP_Connect_Audio_Accessory_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper)
            : base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {

            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500,false);
            
        }

        /// <summary>
        /// base.Configure runs only for a DRP port whose IsPut_C is NO. When no VIF is loaded the
        /// result is Error. Otherwise it is NA, and both reasons are appended when both conditions
        /// fail.
        /// </summary>
        public override bool Configure()
        {
            bool bRetFlag = true;
            try
            {
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.DRP && IsPut_C == Status.NO)
                {
                    base.Configure();
                }
                else
                {
                    bRetFlag = false;
                    if (!ModuleHelper.IsVIFLoaded)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Error);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF file is not loaded", -1, false);
                    }
                    else
                    {
                        if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.DRP)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State machine is not set to DRP", -1, false);
                        }
                        if (IsPut_C == Status.YES)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("PUT is not PUT_R", -1, false);
                        }
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Na);
                    }
                    
                }
            }
            catch (Exception)
            {
                bRetFlag = false;
                throw;
            }
            return bRetFlag;
        }
        /// <summary>
        /// If the VIF value cannot be read, no step is queued and the result object is returned as
        /// the read left it. There is no try/catch, so exceptions reach the caller.
        /// </summary>
        public override TestCaseHelper.PDTestResult Validate()
        {
            SelvaDex.Status? objConVCC = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_AUDIO_ACCESSORY);
            bool bRetVal = ModuleHelper.TryGetVIFElementStatus_New(objConVCC, ObjTestCaseDetails.TestResultObject, USB_PD_Module_C2_Enums.TYPE_C_IMPLEMENTS_AUDIO_ACCESSORY);

            if (bRetVal)
            {
                List<ValidationParameters> ObjValParam = new List<ValidationParameters>();

                ProtocolParameters ObjPPCurValidation = new ProtocolParameters(MsgType.SWITCH_ONSET_AUDIO_ACCESSORY, MsgTypeSec.UNDEFINED, MsgTypeSec.UNDEFINED);
                if (objConVCC == SelvaDex.Status.YES)
                {
                    List<VoltageParameters> ObjVolPar = new List<VoltageParameters>();
                    // The same value 4 is passed in the slot that the NO branch fills with a time
                    // in seconds.
                    int nMargin = 4;
                    //Step - 3 - (ii)PUT should not source Vbus
                    TestCaseHelper.PDSecTest ObjSubTest1 = new TestCaseHelper.PDSecTest("Step - 3(ii): PUT should not source vbus", "", TestResult.Blocked);
                    VoltageParameters Obj1;
                    Obj1 = new VoltageParameters(LSADC_Channel.LSADC_35, ObjSubTest1, 0, nMargin, PDSpecLimits.vSafe0V_Min, PDSpecLimits.vSafe0V_Max);
                    ObjVolPar.Add(Obj1);

                    //Step - 3 - (ii)PUT should not drive VCONN
                    TestCaseHelper.PDSecTest ObjSubTest2 = new TestCaseHelper.PDSecTest("Step - 3(ii): PUT should not source vconn", "", TestResult.Blocked);
                    LSADC_Channel objActiveChannel = ObjFuncHelper.GetVconn_or_ActiveCC_Line(false);
                    VoltageParameters Obj2;
                    // The VCONN or active CC channel chosen by the helper must stay between 0 and
                    // the minimum VCONN voltage. The fixed LSADC_32 channel below is held between
                    // 0 and 0.5 V.
                    Obj2 = new VoltageParameters(objActiveChannel, ObjSubTest2, 0, nMargin, 0, PDSpecLimits.VConn_Min_V);
                    ObjVolPar.Add(Obj2);

                    //Step - 3 - (ii)PUT should not source active cc
                    TestCaseHelper.PDSecTest ObjSubTest3 = new TestCaseHelper.PDSecTest("Step - 3(ii): PUT should not source vconn", "", TestResult.Blocked);
                    LSADC_Channel objNonActiveChannel = LSADC_Channel.LSADC_32;
                    VoltageParameters Obj3;
                    Obj3 = new VoltageParameters(objNonActiveChannel, ObjSubTest3, 0, nMargin, 0, 0.5);
                    ObjVolPar.Add(Obj3);
                    ObjValParam.Add(new ValidationParameters(ObjPPCurValidation, ObjVolPar, true, "Step - 1", 1));

                    
                }
                else if (objConVCC == SelvaDex.Status.NO)
                {
                    List<VoltageParameters> ObjVolPar = new List<VoltageParameters>();
                    TestCaseHelper.PDSecTest ObjSubTest1 = new TestCaseHelper.PDSecTest("Step - 4: PUT should not reach any attached state", "", TestResult.Blocked);
                    //02/7/2018: Time extended to 200ms more based on hardware delay over a period
                    int AditionalHardwareDelay = 200; //In ms
                    VoltageParameters Obj1;
                    // The timeout is converted from milliseconds to seconds after adding the
                    // hardware delay. A 900 ms timeout, for example, would give (900 + 200) / 1000
                    // = 1.1 s.
                    Obj1 = new VoltageParameters(LSADC_Channel.LSADC_35, ObjSubTest1, 0, (PDSpecLimits.tAMETimeout_ms + AditionalHardwareDelay)/ 1000.0 , PDSpecLimits.vSafe0V_Min, PDSpecLimits.vSafe0V_Max);
                    ObjVolPar.Add(Obj1);
                    ObjValParam.Add(new ValidationParameters(ObjPPCurValidation, ObjVolPar, true, "Step - 1", 1));
                }
                else
                {
                    // A status that is neither YES nor NO, for example null, replaces the attach
                    // step with a ready-made Error result.
                    TestCaseHelper.PDTestResult ObjResult = new TestCaseHelper.PDTestResult(TestValidationPriority.Error);
                    ObjResult.TestName = "Vbus and Rp/Rd validation";
                    ObjResult.UpdateTestResult(TestResult.Error);
                    ObjResult.UpdateTestDesc("Type_C_Supports_Audio_Accessory is not updated properly");
                    ObjValParam.Add(new ValidationParameters(ObjResult, "Step 3 and 4", 3));
                }
                int StepIdxVBUScheck = ObjValParam.Count - 1;

                //Step - 5
                ObjPPCurValidation = new ProtocolParameters(MsgType.SWITCH_OFFSET_AUDIO_ACCESSORY, MsgTypeSec.UNDEFINED, MsgTypeSec.UNDEFINED);
                ObjValParam.Add(new ValidationParameters(ObjPPCurValidation, new List<VoltageParameters>(), true, "Step - 5", 5));
                int StepIdxSOA = ObjValParam.Count - 1;

                if (objConVCC == SelvaDex.Status.YES)
                {
                    ObjPPCurValidation = new ProtocolParameters(MsgType.SWITCHES_LINE_STATUS, MsgTypeSec.UNDEFINED, MsgTypeSec.UNDEFINED);
                    // The switch-line status step is queued only when audio accessory support is
                    // YES, and it passes false where the other protocol steps pass true.
                    ObjValParam.Add(new ValidationParameters(ObjPPCurValidation, new List<VoltageParameters>(), false, "Step - 6", 6));
                }
                // Update Test Result
                ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, ObjValParam, true);
            }    
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
