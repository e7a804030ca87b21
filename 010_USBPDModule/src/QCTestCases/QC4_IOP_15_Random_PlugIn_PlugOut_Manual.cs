/*
 * Checks a manual random plug-in and plug-out session. The user is asked to disconnect and
 * reconnect the device several times, and then the captured CC line messages are scanned. Every
 * VBUS_SRC message starts an iteration that Rev3Helper.Validate_PDC_Tester checks. Iteration
 * results collect under an intermediate result, whose outcome is copied into the single summary
 * result added to the test case. An empty capture, or one with no VBUS_SRC message, fails the
 * case.
 */
using System;
using AppFrameWork;
using BeltaRex;
using TestCaseHelper;
using USB_PDModule;
using System.Collections.Generic;
using System.Windows.Forms;
using SelvaDex;

namespace USB_PDModule.QCTestCases
{
    class QC4_IOP_15_Random_PlugIn_PlugOut_Manual : TestCase
    {
        /// <summary>
        /// count and IsAttachMsgFound belong to the instance and are not reset in Validate. A
        /// second Validate on the same object therefore continues the numbering and keeps a flag
        /// that was set true earlier.
        /// </summary>
        int count = 0;
        Rev3Helper objHelper = null;
        QC4_0_Factory ObjQC4 = null;
        PD_Controller objTester = null;
        Random_PlugIn_PlugOut_Manual_check ObjRandomForm = null;
        PDTestResult PluginPlugoutIteration = null;
        bool IsAttachMsgFound = false;
        /// <summary>
        /// The controller configuration passed to every iteration's validation.
        /// </summary>
        ControllerConfigEnum CtrlCfg = ControllerConfigEnum.DRD;
               

        public QC4_IOP_15_Random_PlugIn_PlugOut_Manual(TestCaseHelper.TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {

            objHelper = new Rev3Helper();
            objTester = new PD_Controller();
            ObjQC4 = new QC4_0_Factory(ObjCommonConfi);
            ObjRandomForm = new Random_PlugIn_PlugOut_Manual_check(ObjCommonConfi);
         
        }
        public override bool Configure()
        {

            bool bRetVal = true;
            try
            {
               
                bRetVal = true;

            }
            catch (Exception ex)
            {
                bRetVal = false;
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.Configure);
            }
            return bRetVal;

        }

        /// <summary>
        /// Walks the captured messages and treats each VBUS_SRC entry as a new attach, validated
        /// with that index and CCLineMsg.Count as its bounds. For example, VBUS_SRC at indices 4
        /// and 37 gives iterations 1 and 2, validated from 4 and from 37. Each iteration that does
        /// not pass copies its description and result onto MainTestPluginPlugout.
        /// </summary>
        public void ValidateRandomPlugInPlugOut(PDTestResult MainTestPluginPlugout, List<SelvaDex.PDMessage> CCLineMsg)
        {
            for (int Sno_PD = 0; Sno_PD < ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count; Sno_PD++)
            {
                if (ObjCommonConfi.m_StrmSrv.GetCCLineMsg[Sno_PD].msgType == MsgType.VBUS_SRC)
                {
                    IsAttachMsgFound = true;
                    count = count + 1;
                    PluginPlugoutIteration = new PDTestResult("Fast PlugIn PlugOut - " + count, count);
                    objHelper.Validate_PDC_Tester(PluginPlugoutIteration, CCLineMsg, CtrlCfg, Sno_PD, CCLineMsg.Count, true);
                    MainTestPluginPlugout.AddTest(PluginPlugoutIteration);
                    if (PluginPlugoutIteration.TestResult != TestResult.Passed)
                    {
                        MainTestPluginPlugout.UpdateTestDesc(PluginPlugoutIteration.TestDesc, -1, false);
                        MainTestPluginPlugout.UpdateTestResult(PluginPlugoutIteration.TestResult);
                    }
                }
            }
            
        }
        
        public override PDTestResult Validate()
        {
            try
            {
                PDTestResult MainTestValidation = new PDTestResult(ObjTestCaseDetails.TestCaseEnum, "MainTestValidation");

                PDTestResult Random_PlugIn_PlugOut_Manual_Case = new PDTestResult(ObjTestCaseDetails.TestCaseEnum, "Random_PlugIn_PlugOut_Manual_Case");

                FWAppObj.FWHost.ShowMessage(" Disconnect the DUT from the power strip and reconnect randomly for several times and observe that DUT recovers VBUS voltage for every re-connect and performs PD Contract negotiation successfully ");

                int MaxCount = ObjRandomForm.FinalCount;
                string CheckResult = ObjRandomForm.TestResultDesc;

                // The capture is read once here. An empty list fails the case with a hint to check
                // the connection, instead of running the scan.
                List<PDMessage> CCLineMsg = ObjCommonConfi.m_StrmSrv.GetCCLineMsg;

                if (CCLineMsg.Count == 0)
                {
                    Random_PlugIn_PlugOut_Manual_Case.UpdateTestDesc("Check the Connection and rerun if required, Packet Count is Zero", -1, false);
                    Random_PlugIn_PlugOut_Manual_Case.UpdateTestResult(TestResult.Failed);
                }
                else
                {
                    ValidateRandomPlugInPlugOut(MainTestValidation, CCLineMsg);

                    // If no VBUS_SRC message appears anywhere in the capture, the case fails with
                    // a hint to detach and re-attach the device.
                    if (!IsAttachMsgFound)
                    {
                        Random_PlugIn_PlugOut_Manual_Case.UpdateTestDesc("Expected message is not found, Re-run the test case by Detach-Attach the DUT from tester", -1, false);
                        Random_PlugIn_PlugOut_Manual_Case.UpdateTestResult(TestResult.Failed);
                    }
                    else
                    {
                        string TestOne = "User performed Random Plugin Plugout manually";

                        Random_PlugIn_PlugOut_Manual_Case.UpdateTestDesc(TestOne, -1, false);
                        // The summary keeps the generic description only when MainTestValidation's
                        // result is Passed. Otherwise it takes the description copied from a
                        // failing iteration. MainTestValidation itself is not added to the test
                        // case result, so only this summary reaches the report.
                        if (MainTestValidation.TestResult != TestResult.Passed)
                        {
                            Random_PlugIn_PlugOut_Manual_Case.UpdateTestDesc(MainTestValidation.TestDesc, -1, false);
                        }
                        Random_PlugIn_PlugOut_Manual_Case.UpdateTestResult(MainTestValidation.TestResult);
                    }
                }

                ObjTestCaseDetails.TestResultObject.AddTest(Random_PlugIn_PlugOut_Manual_Case);
            }
            catch(Exception ex)
            {
                // Exceptions are only reported, and nothing is sent to the tester.
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.Validate);
            }
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
