/*
 * Sets up a run in which the tester sends a PR_Swap once the power contract is in place, then
 * checks how the device answered it. Configure builds the post-contract message group before
 * base.Configure runs, so the group already exists when the base setup uses it. Validate walks
 * each supported PD mode and finds the PR_Swap AMS within that mode's AMS range. It hands the
 * message index of that AMS to ValidatePRSwapResp, which reads the reply in the captured message
 * list. All per-mode checks gather under one child result, which is added to the returned result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using SelvaDex;
using BeltaRex;
using NorveVo.AMS_validation;
using TestCaseHelper;

namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    class TEST_PD_PROT_SNK3_6_Collision_Avoidance_after_PR_Swap : USBPD_2_TestCase
    {
        public override SupportedPDMode m_SupportedPDVersion { get; set; }

        #region Constructor
        public TEST_PD_PROT_SNK3_6_Collision_Avoidance_after_PR_Swap(TestCaseDetails objtstCaseDetails, USBPDConfigHelper tstrUtil, PDValidationHelper valHelper) : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            this.m_SupportedPDVersion = SupportedPDMode.PD20;
        }
        #endregion Constructor

        public override bool Configure()
        {
            bool configure = false;
            try
            {
                // The PR_Swap group is built first so that base.Configure below sees the new
                // MessageGroup_AfterPDC.
                ConstructAfterPDCMessageGroup();
                this.m_ObjConfHelp.m_iDualRolePower = 1;
                var objTempTstrConfFldVal = new TesterFields_Validation(0, 1, 0);
                // The tester field values must reach the helper before base.Configure, because
                // that call runs the configuration.
                this.m_ObjPD2Helper.UpdateTesterField_BU_Validation(objTempTstrConfFldVal);

                // configure stays false if anything above throws, because the catch only logs.
                configure = base.Configure();
            }
            catch (Exception exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }
            return configure;
        }

        public override bool ConstructAfterPDCMessageGroup()
        {
            //set Tester to listen for messages
            FwMsgGrp group = new FwMsgGrp();
            group.cfgType = FwMsgCfgType.Both;
            this.m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;

            FwMsgCfg msg = new FwMsgCfg(false, false, SOP_TYPE.SOP, true);
            // SendPRSwap fills the shared m_databuffer_PDC, and the AddRange on the next line
            // copies it. The two calls must keep this order, or the message would carry the
            // previous buffer contents.
            this.m_ObjConfHelp.m_objPDCtrl.SendPRSwap(PR_SWAP_ENUM.PR_SWAP, false, false);
            msg.MsgHdrPld.AddRange(this.m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
            group.msgList.Add(msg);


            this.m_ObjConfHelp.MessageGroup_AfterPDC = group;
            // Tester communication is enabled again only after the group is stored, so it stays
            // off for the whole build.
            this.m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            return true;
        }

        #region Test Validation
        /// <summary>
        /// Validation for test 
        /// </summary>
        /// <returns></returns>
        public override PDTestResult Validate()
        {
            base.Validate();
            PDTestResult PRTest = new PDTestResult("Collision Avoidance after PR_Swap check", "");
            // When the PC/CP assertion check returns true, PRTest is returned at once and no
            // PR_Swap check runs.
            if (this.m_ObjPD2Helper.Check_PC_CP_Assertion(PRTest))
            {
                return PRTest;
            }

            try
            {
                List<AtomicMessageSequence> amsList = this.m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                List<KeyValuePair<int, PDModeDetails>> supportedPDModes_Details = this.m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex.ToList();

                int iStAmsList = 0, iSPAmsList = 0;
                PD_Spec_Revision currSpecRev = PD_Spec_Revision.PD3_0;

                #region PD20
                PDTestResult PRSITest = new PDTestResult("Collision Avoidance after PR_Swap PD3 mode", "");

                for (int i = 0; i < supportedPDModes_Details.Count; i++)
                {
                    // The start and stop indices are reset to -1 on each pass, so no mode reuses
                    // the previous mode's range.
                    iStAmsList = -1;
                    currSpecRev = supportedPDModes_Details[i].Value.rev;
                    iSPAmsList = -1;
                    // This gets the slice of amsList that belongs to mode i. The PR_Swap search
                    // below is limited to that slice.
                    this.m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(i, out iStAmsList, out iSPAmsList, amsList, false);
                    GetDesiredAMS_Param param = new GetDesiredAMS_Param(iStAmsList, iSPAmsList, AMSName.PR_SWAP_Src_UUT, SOP_TYPE.SOP, false, false, false);

                    //here IgnoreList.Clear() is false as all unordered rule are validated in the end
                    AtomicMessageSequence desiredAMS = this.m_ObjPD2Helper.GetDesiredAMS(param, true, 0, AMSStatus.Normal);

                    List<PDMessage> totalmsgList = this.m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;

                    if (desiredAMS != null)
                    {
                        // The first AMS element's obtained index points into TotalmsgList at the
                        // PR_Swap itself. ValidatePRSwapResp reads its reply from that point.
                        int stInd = desiredAMS.ExpAMS.AmsElement[0].ObtainedPDMsgIndex;
                        PDTestResult test1, test2;
                        this.ValidatePRSwapResp(totalmsgList, stInd, out test1, out test2);
                        PRSITest.AddTest(test1);
                        // test2 is set only when the message at stInd is null. Otherwise it keeps
                        // its constructed state and is left out when that state is NotExecuted.
                        if (test2.TestResult != TestResult.NotExecuted)
                            PRSITest.AddTest(test2);
                    }
                    else
                    {
                        // A mode with no PR_Swap AMS marks the shared PRSITest as a validation
                        // error, which affects the whole group and not just that mode.
                        PRSITest.UpdateTestResult(TestResult.ValidationExeErr);
                        PRSITest.UpdateTestDesc("Could not found expected message. Please Rerun the test case");
                    }


                }

                // PRSITest is added once, after all modes, and holds the results of every
                // iteration.
                PRTest.AddTest(PRSITest);
                #endregion
                
            }
            catch (Exception exp)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(exp);
            }


            return PRTest;
        }

        /// <summary>
        /// Looks at the message two places after PR_Swap, for example stInd 10 gives index 12,
        /// which skips the GoodCRC for PR_Swap. Accept, Reject and NotSupported pass.
        /// Any other type fails check 1.
        /// </summary>
        private void ValidatePRSwapResp(List<PDMessage> msglist, int stInd, out PDTestResult prSwapRespCheck1, out PDTestResult prSwapRespCheck2)
        {
            prSwapRespCheck1 = new PDTestResult("Collision Avoidance after PR_Swap", "[TEST.PD.PROT.SNK3.6#1]");
            prSwapRespCheck2 = new PDTestResult("Collision Avoidance after PR_Swap", "[TEST.PD.PROT.SNK3.6#2]");
            try
            {
                // An stInd beyond the list throws here. The catch logs it and leaves both results
                // as they were constructed.
                PDMessage PRSwapMsg = msglist[stInd];
                PDMessage objPDM = null;
                // The reply is read only if it exists. For example, stInd 10 needs at least 13
                // messages, and with fewer objPDM stays null and check 1 fails.
                if(msglist.Count > stInd + 2)
                    objPDM = msglist[stInd + 2];

                if (PRSwapMsg != null)
                {
                    if (objPDM != null)
                    {
                        if (objPDM.msgType == MsgType.Accept)
                        {
                            prSwapRespCheck1.UpdateTestResult(TestResult.Pass);
                        }
                        else if (objPDM.msgType == MsgType.Reject || objPDM.msgType == MsgType.NotSupported)
                        {
                            prSwapRespCheck1.UpdateTestResult(TestResult.Pass);
                        }
                        else
                        {
                            prSwapRespCheck1.UpdateTestDesc("Unexpected DUT response to PR_Swap");
                            prSwapRespCheck1.UpdateTestResult(TestResult.Fail);
                        }
                    }
                    else
                    {
                        prSwapRespCheck1.UpdateTestDesc("DUT response not found");
                        prSwapRespCheck1.UpdateTestResult(TestResult.Fail);
                    }
                }
                else
                {
                    prSwapRespCheck2.UpdateTestResult(TestResult.ValidationExeErr);
                    prSwapRespCheck2.UpdateTestDesc("Tester initiated PR_Swap not found");
                }
            }
            catch (Exception exp) { PDValidationHelper.LogExceptionIntoDebugLogger(exp); }
        }
        #endregion
    }
}
