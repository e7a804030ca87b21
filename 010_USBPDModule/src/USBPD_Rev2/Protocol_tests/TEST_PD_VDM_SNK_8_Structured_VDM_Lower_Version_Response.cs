/*
 * Runs a USB PD sink check on how the unit under test answers Structured VDMs across revisions.
 * Configuration matches the Unstructured VDM test: the firmware path calls base.Configure alone,
 * and the other path prepares message groups and tester fields first. Validate runs the base
 * validation, returns early on a PC/CP assertion, then for each supported PD mode builds the trace
 * and AMS windows. It passes them, with a Discover ID step and a Structured VDM step, to a shared
 * helper validator. A revision-dependent checkID (2 for REV_30, 1 for REV_20) selects what that
 * helper checks.
 */
using System;
using NorveVo;
using TestCaseHelper;
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using System.Linq;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    public class TEST_PD_VDM_SNK_8_Structured_VDM_Lower_Version_Response : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        private Status? _isDiscoverUfpVal = Status.EMPTY;
        private Status? _isDiscoverDfpVal = Status.EMPTY;
        private Status? _isAttemptsDiscoverVal = Status.EMPTY;
        private bool _supportedStructureVDM = false;

        public TEST_PD_VDM_SNK_8_Structured_VDM_Lower_Version_Response(TestCaseHelper.TestCaseDetails objtstCaseDetails,
                                                                       USBPDConfigHelper tstrUtil,
                                                                       PDValidationHelper valHelper)
                                                            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.TypePD3;
            IsFWImple = AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl;
        }
        /// <summary>
        /// Returns false only when an exception escapes; the non-firmware path must build the
        /// message groups before the tester fields read m_iDualRolePower.
        /// </summary>
        public override bool Configure()
        {
            var retVal = true;

            try
            {
                if (IsFWImple)
                {
                    retVal = base.Configure();

                }
                else
                {
                    ConstructAfterPDCMessageGroup();

                    var objTesterFields = new TesterFields_Validation(0, m_ObjConfHelp.m_iDualRolePower, 0);
                    m_ObjPD2Helper.UpdateTesterField_BU_Validation(objTesterFields);

                    retVal = base.Configure();
                }
            }
            catch (Exception e)
            {
                retVal = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }

            return retVal;
        }

        /// <summary>
        /// Builds one result per supported PD mode, and only when IsFWImple is set. Exceptions are
        /// logged and the partial parent result is returned.
        /// </summary>
        public override PDTestResult Validate()
        {
            var objPD_Tst = new PDTestResult(TestCaseHelper.TestValidationPriority.PDHigh);


            try
            {
                base.Validate();
                // A true return from the assertion check ends validation with no per-mode results.
                if (m_ObjPD2Helper.Check_PC_CP_Assertion(objPD_Tst))
                {
                    return objPD_Tst;
                }

                var amsListA = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                var PDModeDetails = m_ObjPD2Helper
                                    .m_SupportedPDModes_Details.DictPDModeIndex.ToList();


                // All result objects are recreated per mode. The two step results carry "PD2"
                // names but are used for both revisions.
                for (int iPDMIndex = 0; iPDMIndex < PDModeDetails.Count; iPDMIndex++)
                {
                    TestCaseHelper.PDTestResult ObjPD2_Tst = new TestCaseHelper.PDTestResult("PD2 Mode", "");  //create object of sink results
                    TestCaseHelper.PDTestResult ObjPD3_Tst = new TestCaseHelper.PDTestResult("PD3 Mode", "");  //create object of sink results
                    TestCaseHelper.PDTestResult st1_PD2_Response = new TestCaseHelper.PDTestResult("Discover ID Response Check", "TEST.PD.VDM.SNK.8#1");
                    TestCaseHelper.PDTestResult st2_PD2_Response = new TestCaseHelper.PDTestResult("Structured VDM Response Check", "TEST.PD.VDM.SNK.8#2");


                    var rev = PDModeDetails[iPDMIndex].Value.rev;

                    int iStartIndex_Full, iStopIndex_Full;
                    m_ObjPD2Helper.m_SupportedPDModes_Details
                                    .GetAMSStSpInd(iPDMIndex, out iStartIndex_Full,
                                                out iStopIndex_Full, amsListA, false);

                    int AssertionStartIndex = 0, AssertionSpIndex = 0;
                    var AssertCCLineList = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(iPDMIndex, out AssertionStartIndex,
                                                                               out AssertionSpIndex, AssertCCLineList, false);
                    var objICD = new CurrentIterationDetails(AssertCCLineList, AssertionStartIndex, AssertionSpIndex, amsListA, 
                        iStartIndex_Full, iStopIndex_Full);

                    // Defaults to 1 for REV_20 and is raised to 2 only for REV_30 before being
                    // passed to the helper validator.
                    int checkID = 1;
                    if (IsFWImple)
                    {
                        if (rev == PD_Spec_Revision.REV_30)
                        {
                            checkID = 2;
                            ObjPD3_Tst.TestName = PDModeDetails[iPDMIndex].Value.TestConditionName;
                            ObjPD3_Tst = Validation_FW_Implemented_Config(ObjPD3_Tst,
                                           st1_PD2_Response, st2_PD2_Response, rev, objICD, checkID);
                            objPD_Tst.AddTest(ObjPD3_Tst);
                        }
                        else if (rev == PD_Spec_Revision.REV_20)
                        {
                            ObjPD2_Tst.TestName = PDModeDetails[iPDMIndex].Value.TestConditionName;
                            ObjPD2_Tst = Validation_FW_Implemented_Config(ObjPD2_Tst,
                                            st1_PD2_Response, st2_PD2_Response, rev, objICD, checkID);
                            objPD_Tst.AddTest(ObjPD2_Tst);
                        }
                        else
                        {
                            // An unknown revision marks the top-level result NotExecuted rather
                            // than a per-mode result, so one such mode changes the whole test's
                            // outcome.
                            objPD_Tst.UpdateTestDesc("Invalid PD Spec Revision", -1);
                            objPD_Tst.UpdateTestResult(AppFrameWork.TestResult.NotExecuted);
                        }

                    }
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }

            return objPD_Tst;
        }
        /// <summary>
        /// Wraps the helper validator for one mode and returns objTst whether or not the helper
        /// succeeds or throws.
        /// </summary>
        private PDTestResult Validation_FW_Implemented_Config(PDTestResult objTst,
            PDTestResult st1DiscoverID,
            PDTestResult st2RevisionCheck,
            PD_Spec_Revision rev, CurrentIterationDetails objCurrentIterationDetail, int checkID)
        {
            try
            {
                var retVal = m_ObjPD2Helper.ValidateStructuredVDM_RevisionFwVal
                                                      (st1DiscoverID, st2RevisionCheck, rev, objCurrentIterationDetail, checkID);
                // The helper may return null; in that case nothing is nested and objTst is
                // returned with only its name set.
                if (retVal != null)
                {
                    objTst.AddTest(retVal);
                }
            }
            catch (Exception e)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(e);
            }
            return objTst;
        }
    }
}
