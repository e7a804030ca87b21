/*
 * Defines a USB PD cable VDM test that configures the tester, then grades the captured traffic for
 * each PD mode. The constructor fixes PD2 and a 50-second packet read wait. When the firmware flag
 * is off, Configure builds an after-PDC message group through ConstructAfterPDCMessageGroup, then
 * applies base configuration twice, first at low Vconn and then at normal Vconn. Validate walks
 * the supported-mode dictionary, finds each mode's AMS and packet ranges in the port A capture,
 * and hands them to PD2_0_rev or PD3_0_rev according to the spec revision. Those two methods chain
 * six checks (Discover ID, Discover SVID, SVID ACK, Discover Mode, Enter Mode and Attention),
 * where a failed step decides whether the later ones are graded, marked Fail or marked NotExec.
 */
#region usage
using System;
using System.Collections.Generic;
using AppFrameWork;
using NorveVo;
using NorveVo.AMS_validation;
using BeltaRex;
using SelvaDex;
using TestCaseHelper;
#endregion
namespace USB_PDModule.USBPD_Rev2.Protocol_tests
{
    partial class TEST_PD_VDM_CBL_1_Discovery_Process_and_Enter_Mode : USBPD_2_TestCase
    {
        /// <summary>
        /// Overridden property naming the PD mode this test targets; the constructor sets it to
        /// PD2, although Validate also grades PD3 modes taken from the mode dictionary.
        /// </summary>
        public override SupportedPDMode m_SupportedPDVersion { get; set; }
        /// <summary>
        /// Packet and AMS window for the mode being validated; it is null until Validate runs and
        /// is replaced on every loop pass, so after Validate returns it describes only the last
        /// mode.
        /// </summary>
        CurrentIterationDetails objCurrentIterationDetail = null;
        #region Constructor

        /// <summary>
        /// Passes the test details and helpers to the base class, then adjusts settings that
        /// Configure and Validate depend on.
        /// </summary>
        public TEST_PD_VDM_CBL_1_Discovery_Process_and_Enter_Mode(TestCaseDetails objtstCaseDetails,
                                                                  USBPDConfigHelper tstrUtil,
                                                                  PDValidationHelper valHelper)
            : base(objtstCaseDetails, tstrUtil, valHelper)
        {
            m_SupportedPDVersion = SupportedPDMode.PD2;
            // Sets the packet read wait on the shared config helper to 50 seconds before Configure
            // runs.
            m_ObjConfHelp.PacketReadWaitTimer_Sec = 50;
            // Read once at construction, so Configure uses this value even if the host flag
            // changes later.
            IsFWImple = (AppFrameWork.FWAppObj.FWHost.PDMCurrentTestFWImpl);
        }
        #endregion

        // No need to extend unless special configuration in needed
        #region Configuration
        public override bool Configure()
        {
            // Starts true, so the firmware branch reports success; the other branch overwrites it
            // with the results of the configure passes.
            bool bRetVal = true;
            try
            {
                // With the firmware implementation flag set, only the base configuration runs, and
                // both the message group and the Vconn sequence are skipped.
                if (IsFWImple)
                {
                    base.Configure();
                    bRetVal = true;
                }
                else
                {
                    /*******RESET_TO_LOW_TO_NORMAL八萐tup sequence******/
                    m_ObjConfHelp.dVconn_Volt = VconnVoltage.low;

                    // The after-PDC group is built before the first base.Configure call, so it is
                    // already filled for both Vconn passes; it is built once and not rebuilt for
                    // the normal-Vconn pass.
                    ConstructAfterPDCMessageGroup();

                    // First pass at low Vconn; its result seeds bRetVal.
                    bRetVal = base.Configure();

                    /*******RESET_TO_LOW_TO_NORMAL八萐tup sequence******/
                    m_ObjConfHelp.dVconn_Volt = VconnVoltage.normal;

                    // Second pass at normal Vconn; the &= keeps a low-Vconn failure, so Configure
                    // returns true only when both passes succeed. Example: true and then false
                    // gives false.
                    bRetVal &= base.Configure();

                    /******End of RESET_TO_LOW_TO_NORMAL八萐tup sequence**/
                }
            }
            catch (Exception ex)
            {
                // An exception in either pass or while building the group makes Configure return
                // false after it is logged.
                bRetVal = false;
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            return bRetVal;
        }

        /*
         *** Business Steps ***
        * 1) PDC - Prepare Cable to with valid configuration and VDM support to respond to Discover SVID & Mode Requests from SRC and SNK
        * 2) WIN Tester - Prepare Src and Snk to Enable VDM support for PDC initiation 
        * 3) PDC - Send Discover ID request to SRC with VDO configuration to create Rsp. message from Cable
        * 4) [within Step-3] - SRC or SNK - Send Discover ID Acknowledge message to PDC
        * 5) PDC - Send Discover SVID Request to SRC/SNK
        * 6) SRC OR SNK - Send Discover SVID ACK
        * 7) PDC - Send Discover Mode Request using specific SVD received in 5).
        * 8) SRC/SNK sends Discover Mode ACK, after which SRC/SNK also sends Enter Mode Request 
        * 9) PDC  sends Enter Mode ACK once Tester profile is matched with PDC sent CablePlugVDO's SVD and VDM mode", since No SUPPORT for MULTIPLE SVID and VDM Discovery
        * 10) Attention Message from SRC/SNK as per Enter Mode
        */

        public override PDTestResult Validate()
        {
            // Parent result with MAX priority that receives one child result per PD mode; it is
            // returned even when an exception stops the loop early.
            PDTestResult objPDTestResult = new PDTestResult(TestValidationPriority.MAX);
            try
            {


                // Base validation runs first; its return value is not used here.
                base.Validate();

                // Create Test Names and UniqueId
                // for 2.75V response and 5.75 V response
                /*Vconn = 2.7V*/PDTestResult Vconn2_75V_pd2_DiscoverIDCheck = new PDTestResult("Discover ID Check - Vconn_2.75", "TEST.PD.VDM.CBL.1#1");
                /*Vconn = 2.7V*/ PDTestResult Vconn2_75V_pd2_DiscoverSVIDCheck = new PDTestResult("Discover SVID Check - Vconn_2.75", "TEST.PD.VDM.CBL.1#2");
                /*Vconn = 2.7V*/ PDTestResult Vconn2_75V_pd2_DiscoverSVID_Ack_Check = new PDTestResult("Discover SVID ACK Check - Vconn_2.75", "TEST.PD.VDM.CBL.1#3");
                /*Vconn = 2.7V*/ PDTestResult Vconn2_75V_pd2_DiscoverModeCheck = new PDTestResult("Discover Mode Check - Vconn_2.75", "TEST.PD.VDM.CBL.1#4");
                /*Vconn = 2.7V*/ PDTestResult Vconn2_75V_pd2_Enter_Mode_Check = new PDTestResult("Enter Mode Check - Vconn_2.75", "TEST.PD.VDM.CBL.1#5");
                /*Vconn = 2.7V*/ PDTestResult Vconn2_75V_pd2_Attention_check = new PDTestResult("Attention - Vconn_2.75", "TEST.PD.VDM.CBL.1#6");

                // for 5.75V response
                /*Vconn = 5.7V*/ PDTestResult Vconn5_75V_pd2_DiscoverIDCheck = new PDTestResult("Discover ID Check - Vconn_5.75", "TEST.PD.VDM.CBL.1#1");
                /*Vconn = 5.7V*/ PDTestResult Vconn5_75V_pd2_DiscoverSVIDCheck = new PDTestResult("Discover SVID Check - Vconn_5.75", "TEST.PD.VDM.CBL.1#2");
                /*Vconn = 5.7V*/ PDTestResult Vconn5_75V_pd2_DiscoverSVID_Ack_Check = new PDTestResult("Discover SVID ACK Check - Vconn_5.75", "TEST.PD.VDM.CBL.1#3");
                /*Vconn = 5.7V*/ PDTestResult Vconn5_75V_pd2_DiscoverModeCheck = new PDTestResult("Discover Mode Check - Vconn_5.75", "TEST.PD.VDM.CBL.1#4");
                /*Vconn = 5.7V*/ PDTestResult Vconn5_75V_pd2_Enter_Mode_Check = new PDTestResult("Enter Mode Check - Vconn_5.75", "TEST.PD.VDM.CBL.1#5");
                /*Vconn = 5.7V*/ PDTestResult Vconn5_75V_pd2_Attention_check = new PDTestResult("Attention - Vconn_5.75", "TEST.PD.VDM.CBL.1#6");

                // for 2.75V response
                /*Vconn = 2.7V*/ PDTestResult Vconn2_75V_pd3_DiscoverIDCheck = new PDTestResult("Discover ID Check - Vconn_2.75", "TEST.PD.VDM.CBL.1#1");
                /*Vconn = 2.7V*/ PDTestResult Vconn2_75V_pd3_DiscoverSVIDCheck = new PDTestResult("Discover SVID Check - Vconn_2.75", "TEST.PD.VDM.CBL.1#2");
                /*Vconn = 2.7V*/ PDTestResult Vconn2_75V_pd3_DiscoverSVID_Ack_Check = new PDTestResult("Discover SVID ACK Check - Vconn_2.75", "TEST.PD.VDM.CBL.1#3");
                /*Vconn = 2.7V*/ PDTestResult Vconn2_75V_pd3_DiscoverModeCheck = new PDTestResult("Discover Mode Check - Vconn_2.75", "TEST.PD.VDM.CBL.1#4");
                /*Vconn = 2.7V*/ PDTestResult Vconn2_75V_pd3_Enter_Mode_Check = new PDTestResult("Enter Mode Check - Vconn_2.75", "TEST.PD.VDM.CBL.1#5");
                /*Vconn = 2.7V*/ PDTestResult Vconn2_75V_pd3_Attention_check = new PDTestResult("Attention - Vconn_2.75", "TEST.PD.VDM.CBL.1#6");

                // for 5.75V response
                /*Vconn = 5.7V*/ PDTestResult Vconn5_75V_pd3_DiscoverIDCheck = new PDTestResult("Discover ID Check - Vconn_5.75", "TEST.PD.VDM.CBL.1#1");
                /*Vconn = 5.7V*/ PDTestResult Vconn5_75V_pd3_DiscoverSVIDCheck = new PDTestResult("Discover SVID Check - Vconn_5.75", "TEST.PD.VDM.CBL.1#2");
                /*Vconn = 5.7V*/ PDTestResult Vconn5_75V_pd3_DiscoverSVID_Ack_Check = new PDTestResult("Discover SVID ACK Check - Vconn_5.75", "TEST.PD.VDM.CBL.1#3");
                /*Vconn = 5.7V*/ PDTestResult Vconn5_75V_pd3_DiscoverModeCheck = new PDTestResult("Discover Mode Check - Vconn_5.75", "TEST.PD.VDM.CBL.1#4");
                /*Vconn = 5.7V*/ PDTestResult Vconn5_75V_pd3_Enter_Mode_Check = new PDTestResult("Enter Mode Check - Vconn_5.75", "TEST.PD.VDM.CBL.1#5");
                /*Vconn = 5.7V*/ PDTestResult Vconn5_75V_pd3_Attention_check = new PDTestResult("Attention - Vconn_5.75", "TEST.PD.VDM.CBL.1#6");

                // The port A AMS list, the mode dictionary and the raw message list are read once
                // and shared by every loop pass; each mode gets only start and stop indexes into
                // them.
                List<AtomicMessageSequence> objAMSListPORT_A = m_ObjConfHelp.StrmServ.GetAMSList_PortA;
                Dictionary<int, PDModeDetails> dctPDModes = m_ObjPD2Helper.m_SupportedPDModes_Details.DictPDModeIndex;
                List<SelvaDex.PDMessage> lstPDMsg = m_ObjConfHelp.StrmServ.ObjCClinestreamer_PortA.TotalmsgList;


                int iStAMS, iSpAMS;
                // The PD3 starting value is never used, because each pass overwrites it from the
                // mode entry before branching.
                PD_Spec_Revision dctSpecRevType = PD_Spec_Revision.PD3;
                // Per-revision flags that pick the Vconn group. The first PD2 mode and the first
                // PD3 mode get the 2.75 V group, and every later mode of the same revision gets
                // the 5.75 V group. Example: modes PD2, PD3, PD2 give indexes 0 and 1 the 2.75 V
                // groups and index 2 the PD2 5.75 V group.
                int vconnVoltageFirstIteration = 0;
                int vconnVoltageFirstIterationPD3 = 0;

                // Indexes the dictionary by 0 to Count-1, so keys must be contiguous from 0. A
                // missing key throws KeyNotFoundException, which the catch below logs, leaving the
                // parent with only the modes added so far.
                for (int index = 0; index < dctPDModes.Count; index++)
                {
                        // Named pd2 but holds the child result for either revision; its name comes
                        // from the mode's test condition.
                        PDTestResult pd2 = new PDTestResult(TestValidationPriority.MAX);
                        pd2.TestName = dctPDModes[index].TestConditionName;
                    
                    iStAMS = -1; iSpAMS = -1;
                    dctSpecRevType = dctPDModes[index].rev;
                    // Finds the start and stop AMS indexes for this mode in the port A AMS list;
                    // both values are passed to every step check.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAMSStSpInd(index, out iStAMS, out iSpAMS, objAMSListPORT_A, false);

                    int iStPacket, iSpPacket;
                    // Finds the matching start and stop indexes in the raw message list; they are
                    // used only to build the iteration details below.
                    m_ObjPD2Helper.m_SupportedPDModes_Details.GetAssertionPacketStSpInd(index, out iStPacket, out iSpPacket, lstPDMsg, false);

                    // Bundles both windows into the field so other members can read the current
                    // mode's slice; it is rebuilt on each pass.
                    objCurrentIterationDetail = new CurrentIterationDetails(lstPDMsg, iStPacket, iSpPacket, objAMSListPORT_A, iStAMS, iSpAMS);

                    // Separate out verification of PD2.0 and PD3.0 tests

                    // Only for PD2 
                    if (dctSpecRevType == PD_Spec_Revision.PD2)
                    {
                        // The first PD2 mode uses the 2.75 V group and flips the flag, so later
                        // PD2 modes use the 5.75 V group; with three PD2 modes, the second and
                        // third share the same 5.75 V result objects.
                        if (vconnVoltageFirstIteration == 0)
                        {
                             PD2_0_rev(pd2,
                                     Vconn2_75V_pd2_DiscoverIDCheck, Vconn2_75V_pd2_DiscoverSVIDCheck, Vconn2_75V_pd2_DiscoverSVID_Ack_Check,
                                     Vconn2_75V_pd2_DiscoverModeCheck, Vconn2_75V_pd2_Enter_Mode_Check, Vconn2_75V_pd2_Attention_check,iStAMS,iSpAMS,dctSpecRevType);
                    
                                     vconnVoltageFirstIteration = 1;

                                     // The child is added after the step chain has filled it, so
                                     // it already holds every step entry when the parent receives
                                     // it.
                                     objPDTestResult.AddTest(pd2);
                        }
                        else
                        {
                          PD2_0_rev(pd2,
                                     Vconn5_75V_pd2_DiscoverIDCheck, Vconn5_75V_pd2_DiscoverSVIDCheck, Vconn5_75V_pd2_DiscoverSVID_Ack_Check,
                                     Vconn5_75V_pd2_DiscoverModeCheck, Vconn5_75V_pd2_Enter_Mode_Check, Vconn5_75V_pd2_Attention_check, iStAMS, iSpAMS, dctSpecRevType);

                           objPDTestResult.AddTest(pd2);
                        }
                    }

                    // Only for PD3
                    else if (dctSpecRevType == PD_Spec_Revision.PD3)
                    {
                        // Same first-versus-later split as for PD2, tracked by its own flag so PD2
                        // modes do not push PD3 into the 5.75 V group.
                        if (vconnVoltageFirstIterationPD3 == 0)
                        {
                            PD3_0_rev(pd2,
                                    Vconn2_75V_pd3_DiscoverIDCheck, Vconn2_75V_pd3_DiscoverSVIDCheck, Vconn2_75V_pd3_DiscoverSVID_Ack_Check,
                                    Vconn2_75V_pd3_DiscoverModeCheck, Vconn2_75V_pd3_Enter_Mode_Check, Vconn2_75V_pd3_Attention_check, iStAMS, iSpAMS, dctSpecRevType);
                    
                            objPDTestResult.AddTest(pd2);
                            vconnVoltageFirstIterationPD3 = 1;
                        }
                        else
                        {
                              PD3_0_rev(pd2,
                                    Vconn5_75V_pd3_DiscoverIDCheck, Vconn5_75V_pd3_DiscoverSVIDCheck, Vconn5_75V_pd3_DiscoverSVID_Ack_Check,
                                    Vconn5_75V_pd3_DiscoverModeCheck, Vconn5_75V_pd3_Enter_Mode_Check, Vconn5_75V_pd3_Attention_check, iStAMS, iSpAMS, dctSpecRevType);

                              objPDTestResult.AddTest(pd2);
                        }
                    }

                    else
                    {
                        // A revision other than PD2 or PD3 adds no child; instead the parent gets
                        // a description and is set to Pass.
                        objPDTestResult.UpdateTestDesc("Invalid Spec Revision", -1, false);
                        objPDTestResult.UpdateTestResult(TestResult.Pass);
                    }

                }

            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // Returned after normal completion or after a logged exception; in the second case it
            // holds only the children added before the throw.
            return objPDTestResult;
        }

        /// <summary>
        /// Grades one PD3 mode by running the checks in order and adding each step result to pd3 as
        /// it is decided. A Discover ID failure marks steps 2 to 5 NotExec, a Discover SVID failure
        /// marks steps 3 to 6 Fail, a Discover Mode failure marks Enter Mode and Attention Fail,
        /// and an Enter Mode failure marks Attention NotExec. The SVID ACK result is recorded but
        /// does not gate later steps. Every check uses the same AMS window passed in.
        /// </summary>
        private void PD3_0_rev(PDTestResult pd3,
                             PDTestResult s1_pd3_DiscoverIDCheck, PDTestResult s2_pd3_DiscoverSVIDCheck, PDTestResult s3_pd3_DiscoverSVID_Ack_Check,
                             PDTestResult s4_pd3_DiscoverModeCheck, PDTestResult s5_pd3_Enter_Mode_Check, PDTestResult s6_pd2_Attention_check,
                int iStAMS, int iSpAMS,PD_Spec_Revision pdSpecRev)
        {
            // Unlike the later checks here, the Discover ID check also takes the spec revision.
            bool TestStep1 = Validate_DiscoverIDCheck(s1_pd3_DiscoverIDCheck, iStAMS, iSpAMS, pdSpecRev);
            pd3.AddTest(s1_pd3_DiscoverIDCheck);

            // [Validation Step-1] :
            if (TestStep1)
            {
                // Passed by ref so the SVID check can hand back the captured message, which the
                // ACK check and the SVID list below then read.
                SelvaDex.PDMessage Stp2_CAP_PDMessage = new SelvaDex.PDMessage();
                TestStep1 = Validate_DiscoverSVIDCheck(s2_pd3_DiscoverSVIDCheck, iStAMS, iSpAMS, ref Stp2_CAP_PDMessage);
                pd3.AddTest(s2_pd3_DiscoverSVIDCheck);
                // [Validation Step-2] :
                // If Discover SVID Check is success, implies CBL version(1st) matched BRIVATRA version(1)
                if (TestStep1)
                {
                    // Writes the responder ACK outcome into the step-3 result; no return value is
                    // used, so a failure here still lets Discover Mode run.
                    m_ObjPD2Helper.Validate_SVID_Responder_ACK(s3_pd3_DiscoverSVID_Ack_Check, Stp2_CAP_PDMessage, true);
                    pd3.AddTest(s3_pd3_DiscoverSVID_Ack_Check);

                    // [Validation Step-3] :
                    // If Discover Mode Check is success, implied the optional VDD 
                    System.Collections.Generic.List<uint> lstSVIDs = m_ObjPD2Helper.GetSVIDList(Stp2_CAP_PDMessage);
                    // The out value from the mode check is passed on to Validate_EnterMode.
                    int iModeIndex = 0;
                    TestStep1 = Validate_Discover_Mode_ForEach_SVID_Sink(s4_pd3_DiscoverModeCheck, iStAMS,
                    iSpAMS, out iModeIndex);
                    // Runs even when the mode check failed and writes into the same step-4 result.
                    ValidateMode_Discovered_Match(iStAMS, iSpAMS, s4_pd3_DiscoverModeCheck);
                    pd3.AddTest(s4_pd3_DiscoverModeCheck);

                    // [Validation Step-4] :
                    if (TestStep1)
                    {
                        // Reached only when Discover Mode passed; its boolean decides whether
                        // Attention is graded.
                        bool TestStep5 = Validate_EnterMode(s5_pd3_Enter_Mode_Check, iStAMS, iSpAMS, iModeIndex);
                        pd3.AddTest(s5_pd3_Enter_Mode_Check);
                        // [Validation Step-5] :
                        if (TestStep5)
                        {
                            // Attention is graded only after a successful Enter Mode.
                            ValidateAttentionMsg(iStAMS, iSpAMS,s6_pd2_Attention_check);
                            pd3.AddTest(s6_pd2_Attention_check);
                        }
                        else
                        {
                            // Enter Mode failed, so Attention is marked NotExec rather than Fail.
                            s6_pd2_Attention_check.UpdateTestResult(TestResult.NotExec);
                            pd3.AddTest(s6_pd2_Attention_check);
                        }
                    }
                    else
                    {
                        
                        // Discover Mode failed, so Enter Mode and Attention are marked Fail, not
                        // NotExec.
                        s5_pd3_Enter_Mode_Check.UpdateTestResult(TestResult.Fail);

                        pd3.AddTest(s5_pd3_Enter_Mode_Check);
                        s6_pd2_Attention_check.UpdateTestResult(TestResult.Fail);
                        pd3.AddTest(s6_pd2_Attention_check);
                        
                    }

                }
                else
                {
                   
                    // Discover SVID failed, so steps 3 to 6 are marked Fail without running and
                    // are added in step order.
                    s3_pd3_DiscoverSVID_Ack_Check.UpdateTestResult(TestResult.Fail);
                    s4_pd3_DiscoverModeCheck.UpdateTestResult(TestResult.Fail);
                    s5_pd3_Enter_Mode_Check.UpdateTestResult(TestResult.Fail);
                    s6_pd2_Attention_check.UpdateTestResult(TestResult.Fail);

                    pd3.AddTest(s3_pd3_DiscoverSVID_Ack_Check);
                    pd3.AddTest(s4_pd3_DiscoverModeCheck);
                    pd3.AddTest(s5_pd3_Enter_Mode_Check);
                    pd3.AddTest(s6_pd2_Attention_check);
                }
            }
            else
            {
                // Discover ID failed, so steps 2 to 5 are marked NotExec; the Attention result is
                // neither updated nor added on this path.
                s2_pd3_DiscoverSVIDCheck.UpdateTestResult(TestResult.NotExec);
                s3_pd3_DiscoverSVID_Ack_Check.UpdateTestResult(TestResult.NotExec);
                s4_pd3_DiscoverModeCheck.UpdateTestResult(TestResult.NotExec);
                s5_pd3_Enter_Mode_Check.UpdateTestResult(TestResult.NotExec);

                pd3.AddTest(s2_pd3_DiscoverSVIDCheck);
                pd3.AddTest(s3_pd3_DiscoverSVID_Ack_Check);
                pd3.AddTest(s4_pd3_DiscoverModeCheck);
                pd3.AddTest(s5_pd3_Enter_Mode_Check);
            }   
        }

        /// <summary>
        /// PD2 counterpart of PD3_0_rev, with the same step order and gating. The one difference is
        /// that a Discover ID failure also marks the Attention result NotExec and adds it, so pd2
        /// ends with six step entries on every branch.
        /// </summary>
        private void PD2_0_rev(PDTestResult pd2,
                                PDTestResult s1_pd2_DiscoverIDCheck, PDTestResult s2_pd2_DiscoverSVIDCheck, PDTestResult s3_pd2_DiscoverSVID_Ack_Check,
                                PDTestResult s4_pd2_DiscoverModeCheck, PDTestResult s5_pd2_Enter_Mode_Check, PDTestResult s6_pd2_Attention_check,
                                int iStAMS, int iSpAMS,PD_Spec_Revision pdspecRev)
        {
            // Same Discover ID check as the PD3 path, given this mode's revision.
            bool TestStep1 = Validate_DiscoverIDCheck(s1_pd2_DiscoverIDCheck, iStAMS, iSpAMS,pdspecRev);
            pd2.AddTest(s1_pd2_DiscoverIDCheck);

            // [Validation Step-1] :
            if (TestStep1)
            {
                // Handed by ref to the SVID check; the ACK check and the SVID list below read
                // whatever message it holds afterwards.
                SelvaDex.PDMessage Stp2_CAP_PDMessage = new SelvaDex.PDMessage();
                TestStep1 = Validate_DiscoverSVIDCheck(s2_pd2_DiscoverSVIDCheck, iStAMS, iSpAMS, ref Stp2_CAP_PDMessage);
                
                pd2.AddTest(s2_pd2_DiscoverSVIDCheck);
                // [Validation Step-2] :
                // If Discover SVID Check is success, implies CBL version(1st) matched BRIVATRA version(1)
                if (TestStep1)
                {
                    // The ACK result is recorded, but only the mode check below decides whether
                    // Enter Mode runs.
                    m_ObjPD2Helper.Validate_SVID_Responder_ACK(s3_pd2_DiscoverSVID_Ack_Check, Stp2_CAP_PDMessage, true);
                    pd2.AddTest(s3_pd2_DiscoverSVID_Ack_Check);

                    // [Validation Step-3] :
                    // If Discover Mode Check is success, implied the optional VDD 
                    System.Collections.Generic.List<uint> lstSVIDs = m_ObjPD2Helper.GetSVIDList(Stp2_CAP_PDMessage);
                    int iModeIndex = 0;
                    // Its boolean gates Enter Mode, and its out index is the mode passed to the
                    // Enter Mode check.
                    TestStep1 = Validate_Discover_Mode_ForEach_SVID_Sink(s4_pd2_DiscoverModeCheck, iStAMS, iSpAMS, out iModeIndex);
                    ValidateMode_Discovered_Match(iStAMS, iSpAMS,s4_pd2_DiscoverModeCheck);
                    pd2.AddTest(s4_pd2_DiscoverModeCheck);

                    // [Validation Step-4] :
                    if (TestStep1)
                    {
                        // Its boolean decides whether Attention is graded or marked NotExec.
                        bool s5 = Validate_EnterMode(s5_pd2_Enter_Mode_Check, iStAMS, iSpAMS, iModeIndex);
                        pd2.AddTest(s5_pd2_Enter_Mode_Check);
                        // [Validation Step-5] :
                        if (s5)
                        {
                            ValidateAttentionMsg(iStAMS, iSpAMS,s6_pd2_Attention_check);
                            pd2.AddTest(s6_pd2_Attention_check);
                        }
                        else
                        {
                            // Enter Mode failed, so Attention is NotExec rather than Fail.
                            s6_pd2_Attention_check.UpdateTestResult(TestResult.NotExec);
                            pd2.AddTest(s6_pd2_Attention_check);
                        }
                    }
                    else
                    {
                        // Discover Mode failed, so both remaining steps are marked Fail.
                        s5_pd2_Enter_Mode_Check.UpdateTestResult(TestResult.Fail);
                        pd2.AddTest(s5_pd2_Enter_Mode_Check);
                        s6_pd2_Attention_check.UpdateTestResult(TestResult.Fail);
                        pd2.AddTest(s6_pd2_Attention_check);
                    }

                }
                else
                {
                    // Discover SVID failed, so steps 3 to 6 are marked Fail and added in step
                    // order.
                    s3_pd2_DiscoverSVID_Ack_Check.UpdateTestResult(TestResult.Fail);
                    s4_pd2_DiscoverModeCheck.UpdateTestResult(TestResult.Fail);
                    s5_pd2_Enter_Mode_Check.UpdateTestResult(TestResult.Fail);
                    s6_pd2_Attention_check.UpdateTestResult(TestResult.Fail);

                    pd2.AddTest(s3_pd2_DiscoverSVID_Ack_Check);
                    pd2.AddTest(s4_pd2_DiscoverModeCheck);
                    pd2.AddTest(s5_pd2_Enter_Mode_Check);
                    pd2.AddTest(s6_pd2_Attention_check);
                }
            }
            else
            {
                // Discover ID failed, so steps 2 to 6 are all marked NotExec and added.
                s2_pd2_DiscoverSVIDCheck.UpdateTestResult(TestResult.NotExec);
                s3_pd2_DiscoverSVID_Ack_Check.UpdateTestResult(TestResult.NotExec);
                s4_pd2_DiscoverModeCheck.UpdateTestResult(TestResult.NotExec);
                s5_pd2_Enter_Mode_Check.UpdateTestResult(TestResult.NotExec);
                s6_pd2_Attention_check.UpdateTestResult(TestResult.NotExec);

                pd2.AddTest(s2_pd2_DiscoverSVIDCheck);
                pd2.AddTest(s3_pd2_DiscoverSVID_Ack_Check);
                pd2.AddTest(s4_pd2_DiscoverModeCheck);
                pd2.AddTest(s5_pd2_Enter_Mode_Check);
                pd2.AddTest(s6_pd2_Attention_check);
            }
        }
        #endregion

        #region Construct

        /// <summary>
        /// Appends five messages to the after-PDC group in a fixed order: source VDM config, a
        /// fixed one-word message, sink VDM config, the same fixed message, and a sink config with
        /// every flag false and zero counts. Each Configure*_VDMPackets call refills the PDC
        /// control's shared data buffer, so each copy must directly follow its configure call.
        /// Because it appends to the existing group, calling it twice adds the messages twice.
        /// </summary>
        public override bool ConstructAfterPDCMessageGroup()
        {
            bool bRetVal = true;
            try
            {
                // Tester communication stays off while the group is built and is switched back on
                // at the end; an exception skips the re-enable.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = false;
                // Works on the group held by the config helper, and the same reference is written
                // back at the end.
                BeltaRex.FwMsgGrp objFwMsgGrp = m_ObjConfHelp.MessageGroup_AfterPDC;
                // Config-style message whose header and payload come from the PDC buffer; the
                // third argument is PortState.PORTA cast to the SOP type.
                BeltaRex.FwMsgCfg msgPDCCf2 = new FwMsgCfg(true, false,
                                         (SelvaDex.SOP_TYPE)(PortState.PORTA),
                                         true);

                // Fills the PDC buffer with source VDM settings; the helper's SVID count is passed
                // for both count arguments.
                m_ObjConfHelp.m_objPDCtrl.ConfigureSource_VDMPackets(true, true, true, true, true,
                                false, false, false, m_ObjPD2Helper.SVID_Info.Count, m_ObjPD2Helper.SVID_Info.Count);

                // Copies the buffer now, before the sink configure call overwrites it.
                msgPDCCf2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objFwMsgGrp.msgList.Add(msgPDCCf2);

                // Built from an explicit header and payload rather than the PDC buffer; its second
                // and fourth constructor flags differ from those of the config messages.
                BeltaRex.FwMsgCfg fwMsgCfg10 = new FwMsgCfg(true, true,
                                                               (SelvaDex.SOP_TYPE)(PortState.PORTA),
                                                                false);
                // The header is parsed from one hex string and the one-element payload from
                // another; the same pair is used again after the sink config.
                fwMsgCfg10.UpdateHeader(UInt16.Parse("104F", System.Globalization.NumberStyles.HexNumber), 1, 1, false);
                List<UInt32> payload = new List<UInt32>();
                UInt32 value = UInt32.Parse("ff008001", System.Globalization.NumberStyles.HexNumber);
                payload.Add(value);
                fwMsgCfg10.UpdatePayload(payload);

                objFwMsgGrp.msgList.Add(fwMsgCfg10);

                // A new instance, so the sink contents do not alter the source message already in
                // the list.
                msgPDCCf2 = new FwMsgCfg(true, false,
                 (SelvaDex.SOP_TYPE)(PortState.PORTA),
                 true);

                // Same flag pattern and counts as the source call, applied to the sink side.
                m_ObjConfHelp.m_objPDCtrl.ConfigureSink_VDMPackets(true, true, true, true, true,
                false, false, false, m_ObjPD2Helper.SVID_Info.Count, m_ObjPD2Helper.SVID_Info.Count);

                msgPDCCf2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objFwMsgGrp.msgList.Add(msgPDCCf2);

                fwMsgCfg10 = new FwMsgCfg(true, true,
                 (SelvaDex.SOP_TYPE)(PortState.PORTA),
                 false);

                fwMsgCfg10.UpdateHeader(UInt16.Parse("104F", System.Globalization.NumberStyles.HexNumber), 1, 1, false);
                payload = new List<UInt32>();
                value = UInt32.Parse("ff008001", System.Globalization.NumberStyles.HexNumber);
                payload.Add(value);
                fwMsgCfg10.UpdatePayload(payload);

                objFwMsgGrp.msgList.Add(fwMsgCfg10);


                // The final message carries a sink configuration with every flag false and both
                // counts 0.
                BeltaRex.FwMsgCfg otherMsgPDCCf2 = new FwMsgCfg(true, false,
                                                       (SelvaDex.SOP_TYPE)(PortState.PORTA),
                                                       true);

                m_ObjConfHelp.m_objPDCtrl.ConfigureSink_VDMPackets(false, false, false, false, false, false,
                                                                false, false, 0, 0);
                otherMsgPDCCf2.MsgHdrPld.AddRange(m_ObjConfHelp.m_objPDCtrl.m_databuffer_PDC);
                objFwMsgGrp.msgList.Add(otherMsgPDCCf2);

                // Writes the extended group back to the helper.
                m_ObjConfHelp.MessageGroup_AfterPDC = objFwMsgGrp;

                // Reached only when no exception occurred above.
                m_ObjConfHelp.m_objPDCtrl.IsTesterCommEn = true;
            }
            catch (Exception ex)
            {
                PDValidationHelper.LogExceptionIntoDebugLogger(ex);
            }
            // bRetVal is never set to false, so callers get true even when the catch ran.
            return bRetVal;
        }

        #endregion
    }
}
