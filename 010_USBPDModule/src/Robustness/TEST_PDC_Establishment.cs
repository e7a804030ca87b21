/*
 * Runs a USB PD robustness check in which the tester sets up a contract with a DRD or Hub device
 * and the test then grades the captured message exchange. PreConfigure stops the run for any other
 * port type, and Configure sets nothing up. Validate simulates the contract, reads the port A
 * capture, and builds the expected Atomic Message Sequences. It then walks AMS elements 0 to 3,
 * expected to be Source_Capabilities, Request, Accept and PS_RDY, filling five result rows.
 * Afterwards the controller is put back to its generic setting.
 */
using AppFrameWork;
using SelvaDex;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using System;
using System.Collections.Generic;
using System.Windows;
using TestCaseHelper;
using USB_PDModule.USBPD_Rev2;

namespace USB_PDModule.Robustness
{
    /// <summary>
    /// A robustness test case whose framework hooks are overridden here: PreConfigure, Configure
    /// and Validate.
    /// </summary>
    public class TEST_PDC_Establishment : TestCase
    {
        Rev3Helper objHelper = null;
        PD_Controller objTester = null;
        FwMsgGrp fwMsgGrp = null;
        public TEST_PDC_Establishment(TestCaseDetails objTestCaseDetails, USBPDConfigHelper ObjTstrUtil, PDValidationHelper objValHelper, PD_TesterCommCfg objCommonConfig)
            : base(objTestCaseDetails, ObjTstrUtil, objValHelper, objCommonConfig)
        {
            // The helper and controller come from the shared config object, which is also passed
            // to the base constructor, rather than being created here.
            objHelper = objCommonConfig.objHelper;
            objTester = objCommonConfig.objTester;
            fwMsgGrp = new FwMsgGrp();
        }

        public override bool PreConfigure()
        {
            bool status = true;
            try
            {
                // Only DRD and Hub port types go ahead; any other port type gets a NotApplicable
                // result, and false is returned.
                if ((ModuleHelper.DUTType != USBPDDeviceType.DRD) && (ModuleHelper.DUTType != USBPDDeviceType.Hub))
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc(string.Format("VIF PD_Port_Type is set to {0}. This test is not applicable.", ModuleHelper.DUTType.DeclaredName()), -1);
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(TestResult.NotApplicable);
                    return false;
                }


                status = true;
            }
            catch (Exception e)
            {
                status = false;
                // Failures are rethrown to the caller after status is cleared.
                throw e;
            }
            return status;
        }

        public override bool Configure()
        {
            bool status = true;
            try
            {
                #region updated as part of new test case arch
                // No device setup is done here, so Configure always returns true.
                status = true;
                #endregion
            }
            catch (Exception e)
            {
                status = false;
                throw e;
            }
            return status;
        }

        public override PDTestResult Validate()
        {
           
            try
            {
                // Drives the tester through the VIF-based contract setup with default Rp, no
                // message config group, and a PDC config of MsgType.NONE. Rstatus.Status decides
                // whether any message checks run.
                ReturnStatus Rstatus = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.VIFSETUP, tstrRP: RpValue.rpValueDefault, msgCfgGrp: null, cfgPDC: new Configure_PDC(MsgType.NONE), Testname: ObjTestCaseDetails.DisplayName);
                // Result rows are numbered 0 to 4 and are added to ObjTestResults in that order at
                // the end.
                PDTestResult establish_pdc = new PDTestResult("Initial PDC", 0);
                PDTestResult res_tFSC = new PDTestResult("First source capability timer", 1);
                PDTestResult res_reqin = new PDTestResult("Tester Request", 2);
                PDTestResult res_valdreqin = new PDTestResult("DUT response accept message", 3);
                PDTestResult res_tSrcTransReq = new PDTestResult("tSrcTransReq timer check", 4);
                PDTestResult res_measPDOLim = new PDTestResult("PDO Measurment limit", 4);
                if (Rstatus.Status)
                {
                    establish_pdc.UpdateTestResult(TestResult.Pass);

                    #region capture the messages

                    int IndexToBeginCalculation = 0;
                    int IndexToEndCalculation = 0;
                    // A null capture list is swapped for an empty one, so the bounds checks below
                    // give null messages rather than throwing.
                    List<PDMessage> capmsglst = ObjCommonConfi.m_StrmSrv.ObjCClinestreamer_PortA.TotalmsgList;
                    if (capmsglst == null)
                        capmsglst = new List<PDMessage>();

                    #endregion capture the messages

                    #region construct the Expected AMS

                    // The generated AMS list is stored back on the stream service before being
                    // read, and a null list becomes empty.
                    ObjTstrUtil.StrmServ.GetAMSList_PortA = ObjValHelp.Generate_And_ValidateAMS(ObjTestResults);
                    List<AtomicMessageSequence> AMSlst = ObjTstrUtil.StrmServ.GetAMSList_PortA ?? new List<AtomicMessageSequence>();

                    // With 4 AMS entries the search range is 0 to 3; with none it is 0 to -1.
                    IndexToEndCalculation = AMSlst.Count - 1; //to make it zero based
                    #endregion

                    #region Message parameter validations


                    // Picks the AMS to inspect from the begin/end range. Its ExpAMS elements index
                    // into the capture list.
                    GetDesiredAMS_Param param = new GetDesiredAMS_Param(IndexToBeginCalculation, IndexToEndCalculation);
                    AtomicMessageSequence opAMS = ObjValHelp
                        .GetDesiredAMS(param);

                    // Element 0 should map to Source_Capabilities; without at least one element,
                    // every later check is marked NotApplicable.
                    if (opAMS != null && opAMS.ExpAMS?.AmsElement?.Count >= 1) //CHECK: Source_Capabalities
                    {
                        #region Check Timer
                        // Element 0 uses FirstObtainedPDMsgIndex, while the later elements use
                        // ObtainedPDMsgIndex.
                        int obtIndex1 = opAMS.ExpAMS.AmsElement[0].FirstObtainedPDMsgIndex;
                        // A negative or too-large index yields null, which sends control to the
                        // failure branch near the end.
                        PDMessage pd1 = obtIndex1 >= 0 && obtIndex1 < capmsglst.Count ? capmsglst[obtIndex1] : null; //Source_Capabilities



                        if (pd1 != null)
                        {
                            //tFirstSourceCap check logging
                            double tVSafe0V = PDSpecLimits.tSafe0V_Max;
                            // Searches back from the Source_Capabilities start time, within
                            // tFirstSourceCap_Max plus 0.05, for the clock tick tied to
                            // vSafe5V_Min. The description below reports that time as the Vbus up
                            // time.
                            long tVSafe0V_Tick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue_InReverse(3, pd1.dStartTime, PDSpecLimits.tFirstSourceCap_Max + 0.05, PDSpecLimits.vSafe5V_Min);

                            double newtVSafe0V = ObjValHelp.GetTimeForTicks(tVSafe0V_Tick); 
                            // Example: Vbus up at 1.200 s and Source_Capabilities starting at
                            // 1.350 s gives 0.150 s.
                            double tFirstSourceCap = pd1.dStartTime - newtVSafe0V;
                            res_tFSC.UpdateTestDesc(string.Format("Vbus up time: {0:#0.###}s and {1} time: {2:#0.###}s at protocol index #{3}", newtVSafe0V, MsgType.Source_Capabilities.DeclaredName(), pd1.dStartTime, pd1.ActualGlobalIndex));
                            // Checks the measured gap against a window from 0 to
                            // tFirstSourceCap_Max scaled by 1000.
                            ObjValHelp.ValidateTimeDiff(res_tFSC, 0, PDSpecLimits.tFirstSourceCap_Max * 1000, tFirstSourceCap);

                            #endregion

                            #region Check AMS1-->3
                            // Element 1 must exist and its captured message must be a Request for
                            // the tester request row to pass.
                            if (opAMS.ExpAMS.AmsElement.Count > 1) //AMS1: Contains Request
                            {
                                int obtIndex2 = opAMS.ExpAMS.AmsElement[1].ObtainedPDMsgIndex;
                                PDMessage ams = obtIndex2 >= 0 && obtIndex2 < capmsglst.Count ? capmsglst[obtIndex2] : null;

                                if (ams?.msgType == MsgType.Request)
                                {
                                    res_reqin.UpdateTestDesc("Tester initiated request");
                                    res_reqin.UpdateTestResult(TestResult.Pass);
                                }
                                else
                                {
                                    res_reqin.UpdateTestResult(TestResult.Incomplete);
                                    res_reqin.UpdateTestDesc("Tester failed to initiate request");
                                    // Without a Request, the Accept and tSrcTransReq rows are
                                    // marked NotApplicable.
                                    ObjValHelp.updatePDTestResult_usingParams(TestResult.NotApplicable,
                                        res_valdreqin, res_tSrcTransReq);
                                }
                            }
                            else
                            {
                                res_reqin.UpdateTestResult(TestResult.Incomplete);
                                res_reqin.UpdateTestDesc("Tester failed to initiate request");
                                ObjValHelp.updatePDTestResult_usingParams(TestResult.NotApplicable,
                                    res_valdreqin, res_tSrcTransReq);
                            }

                            // A missing element 2 gives index -1, so accWaitRejMsg becomes null.
                            int obtIndex3 = opAMS.ExpAMS.AmsElement.Count > 2 ? opAMS.ExpAMS.AmsElement[2].ObtainedPDMsgIndex : -1; //AMS2: Contains Accept/Wait/Reject
                            PDMessage accWaitRejMsg = obtIndex3 >= 0 && obtIndex3 < capmsglst.Count ? capmsglst[obtIndex3] : null;
                            bool IsDutToDie = false;
                            // A Wait or Reject in place of Accept is handed to
                            // ValidateWaitMessage. It may return a different message and sets
                            // IsDutToDie through the ref argument.
                            if (accWaitRejMsg != null && accWaitRejMsg.msgType != MsgType.Accept)//re init and take the new accept message                  
                                accWaitRejMsg = ObjValHelp.ValidateWaitMessage(capmsglst, IndexToBeginCalculation, IndexToEndCalculation, AMSName.Request_Received_PDSrc_AMS, ref IsDutToDie, false, 2); //verify accept/reject and take appropriate actions

                            // Pass requires a message, no IsDutToDie flag, and a final type of
                            // Accept, so a Reject or a still-pending Wait fails.
                            if (accWaitRejMsg != null && (!IsDutToDie) && (accWaitRejMsg.msgType == MsgType.Accept))
                            {
                                res_valdreqin.UpdateTestResult(TestResult.Pass);
                                res_valdreqin.UpdateTestDesc(string.Format("{0} sent {1} message.", OriginType.AMS_Responder.DeclaredName(), MsgType.Accept.DeclaredName()));
                            }
                            else
                            {
                                res_valdreqin.UpdateTestResult(TestResult.Fail);
                                res_valdreqin.UpdateTestDesc(string.Format("{0} didn't send the {1} message.", OriginType.AMS_Responder.DeclaredName(), MsgType.Accept.DeclaredName()));
                                // Without an Accept, the tSrcTransReq timing cannot be measured
                                // and is marked NotApplicable.
                                ObjValHelp.updatePDTestResult_usingParams(TestResult.NotApplicable, res_tSrcTransReq);
                            }


                            // Element 3 should hold PS_RDY, which closes the contract.
                            if (opAMS.ExpAMS.AmsElement.Count > 3) //AMS3: Contains PS ready
                            {

                                int obtIndex4 = opAMS.ExpAMS.AmsElement[3].ObtainedPDMsgIndex;

                                PDMessage accPSRdy = obtIndex4 >= 0 && obtIndex4 < capmsglst.Count ? capmsglst[obtIndex4] : null;

                                if (accPSRdy?.msgType == MsgType.PS_RDY)
                                {
                                    // Receives both the accepted message and PS_RDY along with the
                                    // full capture to grade the tSrcTransReq timer.
                                    ObjValHelp.ValidatetSrcTransReqTimer(res_tSrcTransReq, capmsglst, accWaitRejMsg, accPSRdy);
                                }
                                else
                                {
                                    res_tSrcTransReq.UpdateTestDesc(string.Format("UUT failed to send {0} message", MsgType.PS_RDY.DeclaredName()));
                                    res_tSrcTransReq.UpdateTestResult(TestResult.Fail);
                                }
                            }
                            else
                            {
                                // A missing element 3 is treated the same as a wrong message type:
                                // the tSrcTransReq row fails.
                                res_tSrcTransReq.UpdateTestDesc(string.Format("UUT failed to send {0} message", MsgType.PS_RDY.DeclaredName()));
                                res_tSrcTransReq.UpdateTestResult(TestResult.Fail);
                            }


                            #endregion Check AMS
                        }
                        else
                        {
                            // Element 0 exists but has no captured message, so the DUT is taken
                            // not to have sent Source_Capabilities and the later rows are
                            // NotApplicable.
                            res_tFSC.UpdateTestResult(TestResult.Fail);
                            res_tFSC.UpdateTestDesc("DUT failed to initiate source capability packet");
                            ObjValHelp.updatePDTestResult_usingParams(TestResult.NotApplicable,
                                res_reqin, res_valdreqin, res_tSrcTransReq);
                        }
                    }
                    else
                    {
                        // A null AMS or one with no elements marks the timer row Incomplete rather
                        // than Fail.
                        res_tFSC.UpdateTestResult(TestResult.Incomplete);
                        res_tFSC.UpdateTestDesc("AMS is missing");
                        ObjValHelp.updatePDTestResult_usingParams(TestResult.NotApplicable, res_reqin,
                              res_valdreqin, res_tSrcTransReq);
                    }

                    #endregion Message parameter validations
                }
                else
                {
                    // A failed contract setup copies its result and error text from Rstatus, and
                    // all message rows become NotApplicable.
                    establish_pdc.UpdateTestResult(Rstatus.PDCtestRes);
                    establish_pdc.UpdateTestDesc(Rstatus.GetError());
                    ObjValHelp.updatePDTestResult_usingParams(TestResult.NotApplicable, res_tFSC, res_reqin,
                                   res_valdreqin, res_tSrcTransReq);
                }

                // These rows are only added if no exception occurs earlier in the try block.
                ObjTestResults.AddTest(establish_pdc);
                ObjTestResults.AddTest(res_tFSC);
                ObjTestResults.AddTest(res_reqin);
                ObjTestResults.AddTest(res_valdreqin);
                ObjTestResults.AddTest(res_tSrcTransReq);

            }
            catch (Exception Validate_Excep)
            {
                // Exceptions are logged and not rethrown, so the method still returns whatever
                // ObjTestResults holds.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Validate() " + Validate_Excep);
            }
            finally
            {
                
                // Runs on both success and exception, so the controller always leaves this test in
                // GENERIC_SETTING.
                ObjCommonConfi.objTester.SetControllerConfiguration(ControllerConfigEnum.GENERIC_SETTING);
            }
            // Returns the shared ObjTestResults aggregate, not one of the local result rows.
            return ObjTestResults;
        }
    }
    }
