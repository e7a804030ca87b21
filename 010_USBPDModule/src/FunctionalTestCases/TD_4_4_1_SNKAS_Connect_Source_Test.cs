/*
 * Checks that a sink port advertising audio or VConn-powered accessory support still negotiates a
 * normal contract when connected to a source. Configure accepts the test only for a sink state
 * machine with at least one of those VIF fields set to YES. On that path it turns on data-line
 * checks and runs the base setup; otherwise it marks the result ERROR or NOT_APPLICABLE. Validate
 * lists the expected message pairs, adding an extended sink-capability step only in one
 * configuration, and verifies them. It then appends a separate Discover Identity VDM result to the
 * shared TestResultObject that it returns.
 */
using System;
using System.Collections.Generic;
using TestCaseHelper;
using AppFrameWork;
using SelvaDex;



namespace USB_PDModule.FunctionalTestCases
{
    class TD_4_4_1_SNKAS_Connect_Source_Test : FunctionalTests
    {


        public TD_4_4_1_SNKAS_Connect_Source_Test(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, FunctionalHelper objFunHelper) :
            base(objTestCaseDetails, objCommonConfi, objFunHelper)
        {
            // Only the sampling ratio is set here; the data-line flags are set in Configure, and
            // only when the test applies.
            uiSubSamplingRatio = ModuleHelper.SetSamplingRatio(500, false, 100);            
        }



        public override bool Configure()
        {
            bool bRetStatus = true;
            
            try
            {
                // The second field read is TYPE_C_SUPPORTS_VCONN_POWERED_ACCESSORY, not the
                // IS_VCONN_POWERED field used by the other two files here.
                var cc1 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_AUDIO_ACCESSORY);
                var cc2 = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS(false).GetStaticPortElement(USB_PD_Module_C2_Enums.TYPE_C_SUPPORTS_VCONN_POWERED_ACCESSORY);

                // A missing field becomes DONT_CARE, so it never counts as YES.
                var audioAccess = cc1 ?? Status.DONT_CARE;
                var vCOnnPowered = cc2  ?? Status.DONT_CARE;

                // One YES is enough: for example, audio YES with VConn-powered NO is accepted.
                if (ModuleHelper.DUT_Type_C_State_Machine == Type_C_State_Machine.sink &&
                    (audioAccess == Status.yes || vCOnnPowered == Status.yes))
                {
                    bEnDataLinesValidation = true;
                    bEnDataLineCease_Validation = true;

                    base.Configure();
                }
                else
                {
                    // The else branch is reached when the state machine is not sink or when
                    // neither field is YES.
                    bRetStatus = false;

                    // An unloaded VIF is reported as ERROR with a fixed text instead of
                    // NOT_APPLICABLE.
                    if (ModuleHelper.IsVIFLoaded == false)
                    {
                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.ERROR);
                        ObjTestCaseDetails.TestResultObject.UpdateTestDesc("VIF file is not loaded");
                    }
                    else
                    {

                        if (ModuleHelper.DUT_Type_C_State_Machine != Type_C_State_Machine.sink)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("Type_C_State machine is not set to SNK");
                        }

                        // Each field that is not YES adds a line, so a non-sink port with one YES
                        // field gets only the state machine line and one field line.
                        if (audioAccess != Status.yes)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_SUPPORTS_AUDIO_ACCESSORY is not set to YES");
                        }

                        if (vCOnnPowered != Status.yes)
                        {
                            ObjTestCaseDetails.TestResultObject.UpdateTestDesc("TYPE_C_SUPPORTS_VCONN_POWERED_ACCESSORY is not set to YES");
                        }

                        ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NOT_APPLICABLE);
                    }
                }
            }
            catch (Exception ex)
            {
                bRetStatus = false;
                throw;
            }

            return bRetStatus;
        }


        public override PDTestResult Validate()
        {
            // Every entry uses an empty label and step number -1, so no step numbers are reported
            // for this test.
            List<ValidationParameters> lstAllTestPortions = new List<ValidationParameters>();

            ProtocolParameters PPMSGCheckAccessoryMode = new ProtocolParameters(
                MsgType.SOP_,
                MsgTypeSec.Discover_Identity,
                MsgTypeSec.Source_Capabilities,
                -1,
                -1,
                false,
                MsgTypeSec.None);



            ValidationParameters VPMSGCheckAccessoryMode = new ValidationParameters(
                PPMSGCheckAccessoryMode,
                new List<VoltageParameters>(),
                true,
                "",
                -1);

            lstAllTestPortions.Add(VPMSGCheckAccessoryMode);


            // The extended sink-capability entry is added only when IsPut_C is NO and Enable_Ra is
            // true; otherwise the list goes straight from Discover_Identity to the capabilities
            // pair.
            if (IsPut_C == Status.no && ModuleHelper.Enable_Ra == true)
            {
                ProtocolParameters PPMSGCheckExtendedCapa = new ProtocolParameters(
                    MsgType.Get_Sink_Cap_Ext,
                    MsgTypeSec.None,
                    MsgTypeSec.None,
                    -1,
                    -1,
                    false,
                    MsgTypeSec.None);

                ValidationParameters VPMSGCheckExtendedCapa = new ValidationParameters(
                    PPMSGCheckExtendedCapa,
                    new List<VoltageParameters>(),
                    true,
                    "",
                    -1);

                lstAllTestPortions.Add(VPMSGCheckExtendedCapa);
            }


            ProtocolParameters PPMSGCheckCapa = new ProtocolParameters(
                MsgType.SOP_,
                MsgTypeSec.Source_Capabilities,
                MsgTypeSec.Request,
                -1,
                -1,
                false,
                MsgTypeSec.None);


            ValidationParameters VPMSGCheckCapa = new ValidationParameters(
                PPMSGCheckCapa,
                new List<VoltageParameters>(),
                true,
                "",
                -1);

            lstAllTestPortions.Add(VPMSGCheckCapa);


            ProtocolParameters PPMSGCheckAcceptance = new ProtocolParameters(
                MsgType.SOP_,
                MsgTypeSec.Request,
                MsgTypeSec.PS_RDY,
                -1,
                -1,
                false,
                MsgTypeSec.None);


            ValidationParameters VPMSGCheckAcceptance = new ValidationParameters(
                  PPMSGCheckAcceptance,
                  new List<VoltageParameters>(),
                  true,
                  "",
                  -1);

            lstAllTestPortions.Add(VPMSGCheckAcceptance);


            ProtocolParameters PPMSGCheckPSRDY = new ProtocolParameters(
                MsgType.SOP_,
                MsgTypeSec.PS_RDY,
                MsgTypeSec.Discover_Identity,
                -1,
                -1,
                false,
                MsgTypeSec.None);


            ValidationParameters VPMSGCheckPSRDY = new ValidationParameters(
                  PPMSGCheckPSRDY,
                  new List<VoltageParameters>(),
                  true,
                  "",
                  -1);

            lstAllTestPortions.Add(VPMSGCheckPSRDY);



            // This final entry is a lone PS_RDY with bounds from 0 to tVBUSOFF_Max, passed without
            // the division by 1000 used for voltage durations elsewhere.
            ProtocolParameters PPMSGPSRDY = new ProtocolParameters(
                MsgType.PS_RDY,
                MsgTypeSec.None,
                MsgTypeSec.None,
                0,
                PDSpecLimits.tVBUSOFF_Max,
                false,
                MsgTypeSec.None);


            // It is the only entry with false as its third argument.
            ValidationParameters VPMSGPSRDY = new ValidationParameters(
                  PPMSGPSRDY,
                  new List<VoltageParameters>(),
                  false,
                  "",
                  -1);

            lstAllTestPortions.Add(VPMSGPSRDY);


            // All message entries are verified first; the VDM result below is attached afterwards
            // as a separate test.
            ObjFuncHelper.VerifyTestCase(ObjTestCaseDetails.TestResultObject, lstAllTestPortions, true, 0, 0);

            // The Discover Identity VDM check runs on its own and its result is added under the
            // main result object.
            PDTestResult ObjVDMResult = ObjFuncHelper.Validate_VDM_DiscoverID();
            ObjTestCaseDetails.TestResultObject.AddTest(ObjVDMResult);


            return ObjTestCaseDetails.TestResultObject;
        }

    }
}
