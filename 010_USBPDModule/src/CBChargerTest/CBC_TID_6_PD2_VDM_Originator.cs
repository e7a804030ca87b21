/*
 * Checks whether the device under test sends a Discover Identity VDM. First the tester is set up
 * as a PD 2.0 sink and a contract is made, and the result is compared against the
 * Attempt_Discov_SOP field of the VIF. Then the data role is swapped and a second contract is
 * made, and any Discover Identity request the device still originates counts as a failure.
 * Configure sets the tester's message revision, requests a data-role swap and simulates the
 * contract. Validate reads the CC-line capture held by the shared stream server, swaps roles
 * again, simulates a new contract and inspects the traffic. Failures are written into result
 * objects, and exceptions only reach the debug log.
 */
using AppFrameWork;
using BeltaRex;
using SelvaDex;
using System;
using System.Collections.Generic;
using TestCaseHelper;

namespace USB_PDModule.CBChargerTest
{
    class CBC_TID_6_PD2_VDM_Originator : CBChargerTests
    {
        /// <summary>
        /// The test name passed to both SimulatePDContract calls. The log messages carry their own
        /// literal text instead.
        /// </summary>
        private string strTestname = "CBC_TID_6_PD2_VDM_Originator";

        public CBC_TID_6_PD2_VDM_Originator(TestCaseDetails objTestCaseDetails, PD_TesterCommCfg objCommonConfi, CBHelper objHelper) : base(objTestCaseDetails, objCommonConfi, objHelper)
        {
        }

        #region Configure

        /// <summary>
        /// Targeted Function Verification.
        /// </summary>
        /// <returns></returns>
        public override bool Configure()
        {
            // Becomes true only when the simulated contract reports success. On failure, the
            // contract's error text and result are written onto the test case result. On an
            // exception, false is returned and the failure appears only in the debug log.
            bool blnReturnVal = false;

            try
            {
                // Set before the swap and the contract so that the messages they produce use this
                // revision setting.
                ObjCommonConfi.objTester.SetTesterMsgRevNum(1, true);

                //Swap to make the dut has to initiate VDM Initiator
                ObjCommonConfi.objTester.SendDRSwap(DR_SWAP_ENUM.PD2_NORM_DRSWAP);

                // Uses PRL_AS_SNK_6 at Rp_3_0A_5V and waits on Source_Capabilities. Validate
                // repeats this call with only the eighth argument changed from true to false.
                ReturnStatus returnStatus = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.PRL_AS_SNK_6, RpValue.Rp_3_0A_5V, null, new Configure_PDC(MsgType.Source_Capabilities),
                                                                                strTestname, false, ChannelList, true, 2, 8, false, false, true, false, false, true, true);
                if (returnStatus.Status)
                {
                    blnReturnVal = true;
                }
                else
                {
                    ObjTestCaseDetails.TestResultObject.UpdateTestDesc(returnStatus.GetError());
                    ObjTestCaseDetails.TestResultObject.UpdateTestResult(returnStatus.PDCtestRes);
                }
            }
            catch (Exception ex)
            {
                blnReturnVal = false;
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.NORMAL, "CBC_TID_6_PD2_VDM_Originator  -->> Configure() -->> " + ex.ToString());
            }
            return blnReturnVal;
        }

        #endregion Configure

        /// <summary>
        /// The step 2 and step 6 results are added only after all checks finish. An exception in
        /// between therefore leaves only step 1 recorded. TestResultObject is returned whether or
        /// not the method threw.
        /// </summary>
        public override PDTestResult Validate()
        {
            try
            {

                #region Step [1] : PD specification revision check - Tester as PD2.0 Sink

                // Step 1 is marked PASS without inspecting any captured message.
                PDTestResult testPDNegotiation = new PDTestResult("Step [1] : PD specification revision check - Tester as PD2.0 Sink", 1);

                //update the test result
                testPDNegotiation.UpdateTestDesc("[PASS] : DUT established PD contract negotiation in PD2.0 mode");
                testPDNegotiation.UpdateTestResult(TestResult.PASS);
                ObjTestCaseDetails.TestResultObject.AddTest(testPDNegotiation);

                #endregion Step [1] : PD specification revision check - Tester as PD2.0 Sink

                #region Step [2-5] : Attempt_Discov_SOP check

                PDTestResult testDiscvSOP = new PDTestResult("Step [2-5] : Attempt_Discov_SOP check", 2);
                List<PDMessage> listPackets = new List<PDMessage>();
                // Takes the stream server's CC-line capture as it stands after Configure. The list
                // allocated on the previous line is replaced here.
                listPackets = ObjCommonConfi.m_StrmSrv.GetCCLineMsg;

                // Describes a Discover Identity initiator request on SOP. A null result from
                // Get_VDM_Message is treated as "not sent" by every branch below.
                ValidateMsgSeq objSOPVerification = new ValidateMsgSeq(VDM_CMD.DISCOV_ID, VDM_CMD_Type.INITIATOR, false, 0, SOP_TYPE.SOP_PKT, 0, MsgType.Source_Capabilities);
                PDMessage packetVDM_Id_Init = ObjCommonConfi.objHelper.Get_VDM_Message(listPackets, objSOPVerification);

                // ENABLED expects the request and DISABLED expects it to be absent. Any other
                // status fails the step with a prompt to check the VIF.
                Status statusAttemptDiscovSOP = ModuleHelper.GetVIFNewModel_P1.GetVIFComponentModel_CTS().GetStaticPortElement(USB_PD_Module_C2_Enums.Attempt_Discov_SOP);

                if (statusAttemptDiscovSOP == Status.ENABLED)
                {
                    if (packetVDM_Id_Init != null)
                    {
                        testDiscvSOP.UpdateTestResult(TestResult.PASS);
                        testDiscvSOP.UpdateTestDesc("DUT should initiated VDM Discover ID initiator message if [Attempt_Discov_SOP] field in VIF is YES");
                    }
                    else
                    {
                        testDiscvSOP.UpdateTestResult(TestResult.FAIL);
                        testDiscvSOP.UpdateTestDesc("[FAIL] DUT should initiated VDM Discover ID initiator message if [Attempt_Discov_SOP] field in VIF is YES");
                    }
                }
                else if (statusAttemptDiscovSOP == Status.DISABLED)
                {
                    if (packetVDM_Id_Init == null)
                    {
                        testDiscvSOP.UpdateTestResult(TestResult.PASS);
                        testDiscvSOP.UpdateTestDesc("DUT should not initiated VDM Discover ID initiator message if [Attempt_Discov_SOP] field in VIF is NO");
                    }
                    else
                    {
                        testDiscvSOP.UpdateTestResult(TestResult.FAIL);
                        testDiscvSOP.UpdateTestDesc("[FAIL] DUT initiated VDM Discover ID initiator message but [Attempt_Discov_SOP] field in VIF is NO");
                    }
                }
                else
                {
                    testDiscvSOP.UpdateTestDesc("Check the [Attempt_Discov_SOP] field in VIF");
                    testDiscvSOP.UpdateTestResult(TestResult.FAIL);
                }

                testDiscvSOP.MapPacketDetails(packetVDM_Id_Init, testDiscvSOP);

                #endregion Step [2-5] : Attempt_Discov_SOP check

                #region Step [6-8] : Check DUT initiates 'VDM Initiator' message

                //It is expected DUT class [UFP] will initiate Initiator message, for which Tester class need to swap refer spec : 8.2.10 : Vendor Defined Messages
                ObjCommonConfi.objTester.SendDRSwap(DR_SWAP_ENUM.PD2_DFP2UFP);
                // Gives the swap 500 ms before the contract is simulated again.
                ObjCommonConfi.WaitFor(500);

                PDTestResult testVDMInitiatorMessage = new PDTestResult("Step [6] : Check DUT initiates 'VDM Initiator' message", 3);

                // Filled by ValidateDR_Swap_Check in the fallback path below, and read back there
                // when the swap does not succeed.
                PDTestResult testDRSwap = new PDTestResult("Step [7] : Validate DR_Swap Check", "");

                // Differs from Configure's call only in the eighth argument, which is false here
                // instead of true.
                ReturnStatus returnStatus = ObjCommonConfi.SimulatePDContract(ControllerConfigEnum.PRL_AS_SNK_6, RpValue.Rp_3_0A_5V, null, new Configure_PDC(MsgType.Source_Capabilities),
                                                                                strTestname, false, ChannelList, false, 2, 8, false, false, true, false, false, true, true);
                if (returnStatus.Status)
                {
                    bool blnIsDutInitaited = false;
                    bool blnIsTestInitited = false;

                    // Looks at every captured message for a DR_Swap sent by the DUT. The loop does
                    // not stop at the first match, so if the DUT sent several swaps, the verdict
                    // from the last one processed stands.
                    for (int i = 0; i < ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count; i++)
                    {
                        if (ObjCommonConfi.m_StrmSrv.GetCCLineMsg[i].msgType == MsgType.DR_Swap && !ObjCommonConfi.m_StrmSrv.GetCCLineMsg[i].IsTesterMsg)
                        {
                            blnIsDutInitaited = true;
                            testVDMInitiatorMessage.MapPacketDetails(ObjCommonConfi.m_StrmSrv.GetCCLineMsg[i], testVDMInitiatorMessage);

                            // Every message after the DR_Swap and before a tester Accept
                            // overwrites the result with WARN. The search stops at the first
                            // Accept, so its PASS or FAIL verdict is kept.
                            for (int k = (i + 1); k < ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count; k++)
                            {
                                // Only an Accept sent by the tester counts here. Once it is found,
                                // Discover Identity is searched for again over the whole current
                                // capture, not just the messages after the swap. Finding one fails
                                // the step.
                                if (ObjCommonConfi.m_StrmSrv.GetCCLineMsg[k].msgType == MsgType.Accept && ObjCommonConfi.m_StrmSrv.GetCCLineMsg[k].IsTesterMsg)
                                {
                                    blnIsTestInitited = true;
                                    listPackets = ObjCommonConfi.m_StrmSrv.GetCCLineMsg;
                                    objSOPVerification = new ValidateMsgSeq(VDM_CMD.DISCOV_ID, VDM_CMD_Type.INITIATOR, false, 0, SOP_TYPE.SOP_PKT, 0, MsgType.Source_Capabilities);
                                    packetVDM_Id_Init = ObjCommonConfi.objHelper.Get_VDM_Message(listPackets, objSOPVerification);

                                    if (packetVDM_Id_Init == null)
                                    {
                                        testVDMInitiatorMessage.UpdateTestDesc("DUT does not initiate VDM Initiator message");
                                        testVDMInitiatorMessage.UpdateTestResult(TestResult.PASS);
                                    }
                                    else
                                    {
                                        testVDMInitiatorMessage.UpdateTestDesc("DUT initiates VDM Initiator message");
                                        testVDMInitiatorMessage.UpdateTestResult(TestResult.FAIL);
                                    }
                                    break;
                                }
                                else
                                {
                                    testVDMInitiatorMessage.UpdateTestDesc("Tester failed to respond with Accept for the DR_Swap ");
                                    testVDMInitiatorMessage.UpdateTestResult(TestResult.WARN);
                                }
                            }
                        }
                    }

                    // Covers a DUT DR_Swap with no tester Accept after it. This includes a swap
                    // that is the last captured message: there the inner loop never runs, so no
                    // WARN was set inside it.
                    if (blnIsDutInitaited)
                    {
                        if (!blnIsTestInitited)
                        {
                            testVDMInitiatorMessage.UpdateTestDesc("After PD contract, DUT initiate DR_Swap, but tester failed to send Accept ");
                            testVDMInitiatorMessage.UpdateTestResult(TestResult.WARN);
                        }
                    }

                    // Fallback for when the DUT never sent a DR_Swap: the tester requests the swap
                    // itself.
                    if (!blnIsDutInitaited)
                    {
                        // The capture count taken before the swap. The range helper uses it to
                        // separate the traffic recorded during the swap from earlier messages.
                        int intLastPacketIndex = ObjCommonConfi.m_StrmSrv.GetCCLineMsg.Count;

                        //If DUT not initiate the DRSwap pkt, try testr initiating the DRSwap
                        ObjCommonConfi.objTester.SendDRSwap(DR_SWAP_ENUM.PD2_UFP2DFP);

                        // wait for the DRSwap complete
                        ObjCommonConfi.WaitFor(1000);

                        List<PDMessage> listPacketDuringDR_Swap = ObjCBHelper.GetRangeCCLinePacketsBetweenRange(intLastPacketIndex, ObjCommonConfi.m_StrmSrv.GetCCLineMsg);

                        // Returns whether the swap succeeded and writes its own verdict and
                        // description into testDRSwap.
                        bool blnIsSuccessDRSwap = ObjCBHelper.ValidateDR_Swap_Check(listPacketDuringDR_Swap, testDRSwap, true);

                        if (blnIsSuccessDRSwap)
                        {
                            objSOPVerification = new ValidateMsgSeq(VDM_CMD.DISCOV_ID, VDM_CMD_Type.INITIATOR, false, 0, SOP_TYPE.SOP_PKT, 0, MsgType.Source_Capabilities);
                            // Searches listPackets, the list taken earlier in this method. Finding
                            // a Discover Identity request fails the step.
                            packetVDM_Id_Init = ObjCommonConfi.objHelper.Get_VDM_Message(listPackets, objSOPVerification);

                            if (packetVDM_Id_Init == null)
                            {
                                testVDMInitiatorMessage.UpdateTestDesc("DUT does not initiate structured VDM Initiator message in UFP mode");
                                testVDMInitiatorMessage.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                testVDMInitiatorMessage.UpdateTestDesc("DUT initiates structured VDM Initiator message in UFP mode");
                                testVDMInitiatorMessage.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {
                            // If the swap did not succeed and its check reported FAIL, the step
                            // copies the swap's description and is marked PASS. Any other swap
                            // outcome leaves the step unchanged.
                            if (testDRSwap.TestResult == TestResult.FAIL)
                            {
                                testVDMInitiatorMessage.UpdateTestDesc(testDRSwap.TestDesc);
                                testVDMInitiatorMessage.UpdateTestResult(TestResult.PASS);
                            }
                        }
                    }
                }
                else
                {
                    // A failed second contract is reported on the step 6 result, using the
                    // status's own error text and result.
                    testVDMInitiatorMessage.UpdateTestDesc(returnStatus.GetError());
                    testVDMInitiatorMessage.UpdateTestResult(returnStatus.PDCtestRes);
                }

                // Steps 2 and 6 go to ObjTestResults in that order. Step 1 was added to the test
                // case result object directly.
                ObjTestResults.AddTest(testDiscvSOP);
                ObjTestResults.AddTest(testVDMInitiatorMessage);

                #endregion Step [6-8] : Check DUT initiates 'VDM Initiator' message
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.NORMAL, "CBC_TID_6_PD2_VDM_Originator  -->> Validation () -->> " + ex.ToString());
            }
            return ObjTestCaseDetails.TestResultObject;
        }
    }
}
