/*
 * Repeats a fast unplug and replug of the tester's CC connection for a number of cycles and checks
 * the protocol traffic after each reconnect. Each cycle records the captured CC-line message
 * count, locks the port, applies the flip and VBUS-off settings, disables one CC line, switches to
 * DRD and reconnects. It then validates only the messages captured during that cycle with
 * Validate_PDC_Tester. Per-cycle results are added as children of one parent result, and CC1 is
 * disabled after the last cycle. Validate runs ten cycles inline and adds the parent to the case
 * result, while Random_PlugIn_PlugOut_Process runs the same cycle with a caller-chosen count.
 */
using System;
using System.Collections.Generic;
using TestCaseHelper;
using BeltaRex;
using System.Windows.Forms;
using SelvaDex;
using AppFrameWork;


namespace USB_PDModule.QCTestCases
{
    class QC4_IOP_12_Random_Fast_PlugIn_PlugOut : TestCase
    {
        /// <summary>
        /// Runs the per-cycle sequence validation.
        /// </summary>
        Rev3Helper objHelper = null;
        bool IsTesterUFP = true;
        /// <summary>
        /// Reports exceptions from Configure and Validate.
        /// </summary>
        QC4_0_Factory ObjQC4 = null;
        PD_Controller objTester = null;
        FwMsgGrp msggrp = null;
        List<PDMessage> msglist = null;

        public QC4_IOP_12_Random_Fast_PlugIn_PlugOut(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi)
            : base(objTestCaseDetails, objCommonConfi)
        {
            objHelper = new Rev3Helper();
            objTester = new PD_Controller();
            msggrp = new FwMsgGrp();
            msglist = new List<PDMessage>();
            ObjQC4 = new QC4_0_Factory(ObjCommonConfi);
        }

        /// <summary>
        /// This method repeats the loop in Validate. The AddPluginPlugoutSec argument collects
        /// the cycle results; a new object is created only when it is null. The intMsgCnt argument
        /// is overwritten on each iteration.
        /// </summary>
        public void Random_PlugIn_PlugOut_Process(int intMsgCnt, PDTestResult AddPluginPlugoutSec, int IterationCount = 11)
        {
            // Message count at the end of the current cycle; together with intMsgCnt it bounds the
            // range that is validated.
            int endCnt = 0;
            if (AddPluginPlugoutSec == null)
                AddPluginPlugoutSec = new PDTestResult("Validate PlugIn PluOut");
            PDTestResult addpluginoutsec = null;

            // Cycles are numbered from 1, so an IterationCount of 11 runs 10 cycles, named 1 to 10
            // in the child results.
            for (int i = 1; i < IterationCount; i++)
            {
                addpluginoutsec = new PDTestResult("Fast PlugIn PlugOut - " + i.ToString(), i);

                // A fresh start count for each cycle keeps earlier cycles' messages out of this
                // cycle's validation.
                intMsgCnt = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;

                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.ePortLock);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.eConfigFlip_O);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.eInitVbusoff);//VBUS OFF
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.ePortLock);
                ObjCommonConfi.WaitFor(500);
                // Odd cycles disable CC2 when the port-1 test cable is one of the four e-marked
                // types listed, and CC1 otherwise; even cycles always disable CC1. For example,
                // cycle 3 with an Active_eMarker cable disables CC2, and cycle 4 disables CC1.
                if (i % 2 > 0)
                {
                    if (QC4_IOP_Helper.m_TestCabType_P1 == TestCable.Powered_eMarker_EPR ||
                    QC4_IOP_Helper.m_TestCabType_P1 == TestCable.Powered_eMarker_SPR ||
                    QC4_IOP_Helper.m_TestCabType_P1 == TestCable.Powered_eMarker_USB32 ||
                    QC4_IOP_Helper.m_TestCabType_P1 == TestCable.Active_eMarker)
                    {
                        ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DisableCC2);
                    }
                    else
                        ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DisableCC1);
                }
                else
                    ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DisableCC1);

                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DRD);
                ObjCommonConfi.WaitFor(500);
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.eCCLineConnected);
                // Waits for the DUT to finish negotiating before the end count is taken; messages
                // that arrive later fall into the next cycle's range.
                ObjCommonConfi.WaitFor(5000);

                endCnt = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;

                //Validate the current sequence
                objHelper.Validate_PDC_Tester(addpluginoutsec, ObjCommonConfi.m_StrmSrv.GetCCLineMsg, ControllerConfigEnum.DRD, intMsgCnt, endCnt, true);
                // Results other than Pass or Fail keep whatever description the validator set.
                if (addpluginoutsec.TestResult == TestResult.Pass)
                {
                    addpluginoutsec.UpdateTestDesc("PlugIn PlugOut for: " + i.ToString() + " is in the expected sequence");
                }
                else if (addpluginoutsec.TestResult == TestResult.Fail)
                {
                    addpluginoutsec.UpdateTestDesc("PlugIn PlugOut for: " + i.ToString() + " is not in the expected sequence, Please refer the protocol sequence");
                }
                AddPluginPlugoutSec.AddTest(addpluginoutsec);
                intMsgCnt = endCnt + 1; //To Eliminate previous process messages.
            }
            // Leaves CC1 disabled once all cycles are done.
            ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DisableCC1);
        }

        /// <summary>
        /// Always returns true; all tester setup happens inside the cycles.
        /// </summary>
        public override bool Configure()
        {
            bool bRet = true;

            try
            {
                bRet = true;
            }
            catch (Exception ex)
            {
                bRet = false;
                ObjQC4.ExceptionHandle(ex.Message, ObjTestCaseDetails, MethodCategory.Configure);
            }
            return bRet;
        }

        public override PDTestResult Validate()
        {
            bool bRet = false;

            try
            {
                bRet = true;

                int intMsgCnt = 0;
                int endCnt = 0; ;
                PDTestResult AddPluginPlugoutSec = new PDTestResult("Validate PlugIn PluOut");
                PDTestResult addpluginoutsec = null;


                intMsgCnt = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;
                
                int IterationCount = 11;
                // Ten cycles, each validated only over the messages captured since its own start
                // count.
                for (int i = 1; i < IterationCount; i++)
                {
                    addpluginoutsec = new PDTestResult("Fast PlugIn PlugOut - " + i.ToString(), i);

                    intMsgCnt = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;

                    ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.ePortLock);
                    ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.eConfigFlip_O);
                    ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.eInitVbusoff);//VBUS OFF
                    ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.ePortLock);
                    ObjCommonConfi.WaitFor(500);
                    // Same CC selection: odd cycles with an e-marked cable on port 1 disable CC2,
                    // and all other cycles disable CC1.
                    if (i % 2 > 0)
                    {
                        if (QC4_IOP_Helper.m_TestCabType_P1 == TestCable.Powered_eMarker_EPR ||
                        QC4_IOP_Helper.m_TestCabType_P1 == TestCable.Powered_eMarker_SPR ||
                        QC4_IOP_Helper.m_TestCabType_P1 == TestCable.Powered_eMarker_USB32 ||
                        QC4_IOP_Helper.m_TestCabType_P1 == TestCable.Active_eMarker)
                        {
                            ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DisableCC2);
                        }
                        else
                            ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DisableCC1);
                    }
                    else
                        ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DisableCC1);

                    ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DRD);
                    ObjCommonConfi.WaitFor(500);
                    ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.eCCLineConnected);
                    ObjCommonConfi.WaitFor(5000);

                    endCnt = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;

                    //Validate the current sequence
                    objHelper.Validate_PDC_Tester(addpluginoutsec, ObjCommonConfi.m_StrmSrv.GetCCLineMsg, ControllerConfigEnum.DRD, intMsgCnt, endCnt, true);
                    if (addpluginoutsec.TestResult == TestResult.Pass)
                    {
                        addpluginoutsec.UpdateTestDesc("PlugIn PlugOut for: " + i.ToString() + " is in the expected sequence");
                    }
                    else if (addpluginoutsec.TestResult == TestResult.Fail)
                    {
                        addpluginoutsec.UpdateTestDesc("PlugIn PlugOut for: " + i.ToString() + " is not in the expected sequence, Please refer the protocol sequence");
                    }
                    AddPluginPlugoutSec.AddTest(addpluginoutsec);
                    intMsgCnt = endCnt + 1; //To Eliminate previous process messages.
                }
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.DisableCC1);
                // The parent is added only after every cycle finishes, so an exception part way
                // through leaves no cycle results in the case result, and ExceptionHandle reports
                // the error instead.
                ObjTestCaseDetails.TestResultObject.AddTest(AddPluginPlugoutSec);


            }
            catch (Exception e)
            {
                bRet = false;
                ObjQC4.ExceptionHandle(e.Message, ObjTestCaseDetails, MethodCategory.Validate);
            }

            // Returns the shared case result.
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
